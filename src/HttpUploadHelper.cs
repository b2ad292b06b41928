/*
 * Posts form fields and files to a web service as multipart/form-data (the Club Log log upload)
 * and returns the service's reply text. Errors are passed on to the caller, which reports them.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace ZalleDor
{
    /// <summary>
    /// Builds a multipart/form-data POST by hand. Upload writes each form field, then each file
    /// part with its headers and raw bytes, then the closing boundary, all as UTF-8 through
    /// WriteText. Only once the request stream is closed does it read the whole reply as text.
    /// </summary>
    class HttpUploadHelper
    {
        public static string Upload(string URL, UploadFile[] files, NameValueCollection form)
        {
            // The boundary comes from the current tick count in hex, so it differs between
            // uploads. Each part opens with "--" plus the boundary, and the closing line adds "--"
            // after it as well.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion;

            using (Stream requestStream = request.GetRequestStream())
            {
                foreach (string name in form.AllKeys)
                {
                    WriteText(requestStream, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + form[name] + "\r\n");
                }

                foreach (UploadFile file in files)
                {
                    // The header carries only the file's name, while the file itself is opened by
                    // its full path.
                    WriteText(requestStream, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.FieldName + "\"; filename=\"" +
                        Path.GetFileName(file.FileName) + "\"\r\nContent-Type: " + file.ContentType + "\r\n\r\n");
                    using (FileStream fileStream = File.OpenRead(file.FileName))
                    {
                        fileStream.CopyTo(requestStream);
                    }
                    // This CRLF ends the file's part, so the next boundary starts on its own line.
                    WriteText(requestStream, "\r\n");
                }

                WriteText(requestStream, "--" + boundary + "--\r\n");
            }

            // The using block above has already closed the request stream, which completes the
            // body. Without that, GetResponse would wait on an unfinished upload.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
