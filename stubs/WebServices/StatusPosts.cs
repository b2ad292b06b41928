/*
 * Stand-in for the on-air status posts the program sends: the Discord webhook
 * (canary.discordapp.com/api/webhooks/...) and an online contest status page (any POST whose
 * path ends in /status). Each post's form fields are appended, one post a line, to
 * run/posts.txt beside the data folder, with the time, host and path; Discord's answer is
 * 204 No Content, the status page's 200.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ZalleDor.WebServices
{
    static class StatusPosts
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// True when the request was a status post, now recorded and answered.
        /// </summary>
        public static bool Answer(string dataFolder, HttpListenerRequest request, HttpListenerResponse response)
        {
            string host = request.Url.Host.ToLowerInvariant();
            string path = request.Url.AbsolutePath;
            bool discord = host == "canary.discordapp.com" && path.StartsWith("/api/webhooks/", StringComparison.Ordinal);
            if (request.HttpMethod != "POST" || !(discord || path.EndsWith("/status", StringComparison.Ordinal)))
            {
                return false;
            }
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            // Form fields decoded, so a line reads as the text that was posted; line breaks are
            // kept visible as \n.
            StringBuilder fields = new StringBuilder();
            foreach (string pair in body.Split('&'))
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                string value = nameValue.Length > 1 ? WebUtility.UrlDecode(nameValue[1]) : "";
                fields.Append("\t" + WebUtility.UrlDecode(nameValue[0]) + "=" + value.Replace("\r", "").Replace("\n", "\\n"));
            }
            string runFolder = Path.Combine(Path.GetDirectoryName(dataFolder), "run");
            Directory.CreateDirectory(runFolder);
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(runFolder, "posts.txt"), DateTime.UtcNow.ToString("u") + "\t" + host + path + fields + "\n");
            }
            response.StatusCode = discord ? 204 : 200;
            return true;
        }
    }
}
