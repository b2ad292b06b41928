/*
 * Fetches one web page in the background (used for LoTW pages): SetURL starts the download, and
 * DownloadComplete is raised with the page in ReceivedHTML, or the error text if it failed.
 */
using System;
using System.Net;

namespace ZalleDor
{
    class Sourcer
    {
        public string ReceivedHTML = "";

        public event EventHandler DownloadComplete;

        public void SetURL(string URL)
        {
            WebClient client = new WebClient();
            client.DownloadStringCompleted += delegate (object sender, DownloadStringCompletedEventArgs e)
            {
                // The handler only shows the text, so an error is passed on as its message.
                ReceivedHTML = e.Error == null ? e.Result : e.Error.Message;
                client.Dispose();
                DownloadComplete?.Invoke(this, EventArgs.Empty);
            };
            client.DownloadStringAsync(new Uri(URL));
        }
    }
}
