/*
 * Fetches text, bytes and the last-modified date of web pages for the callbook lookups, the
 * confirmation services, the country-file and program-list checks and the website settings. With
 * ShowErrorMessage true a failure is shown to the user and an empty result ("" or null) comes
 * back; with it false the exception is passed on to the caller, whose own catch decides what a
 * failure means (for example the settings cache marks itself "ERROR").
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    class WebData
    {
        // Used where the caller gives no timeout of its own.
        private const int DefaultTimeoutMilliseconds = 20000;

        static WebData()
        {
            // The services named in the code are reached over https, which needs TLS 1.2.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        #region Get Web Data String
        /// <summary>
        /// Returns the page body decoded with EncodingName. UsePost sends PostData as a form body
        /// instead of a plain GET.
        /// </summary>
        public static string GetWebDataString(string URL, string EncodingName, bool ShowErrorMessage, int TimeoutMilliseconds,
            bool UsePost = false, string PostData = "")
        {
            try
            {
                HttpWebRequest request = CreateRequest(URL, TimeoutMilliseconds);
                if (UsePost)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] body = Encoding.GetEncoding(EncodingName).GetBytes(PostData);
                    request.ContentLength = body.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(body, 0, body.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(EncodingName)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                if (!ShowErrorMessage)
                {
                    throw;
                }
                MessageBox.Show(ex.Message + "\r\n\r\n" + URL, "Error Retrieving Web Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return "";
            }
        }
        #endregion

        #region Get Web Data Bytes
        /// <summary>
        /// Returns the raw body, or null after a shown error. EncodingName is offered to the server
        /// as the wanted character set.
        /// </summary>
        public static byte[] GetWebDataBytes(string URL, string EncodingName, bool ShowErrorMessage)
        {
            try
            {
                HttpWebRequest request = CreateRequest(URL, DefaultTimeoutMilliseconds);
                request.Headers[HttpRequestHeader.AcceptCharset] = EncodingName;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                using (MemoryStream memory = new MemoryStream())
                {
                    responseStream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
            catch (Exception ex)
            {
                if (!ShowErrorMessage)
                {
                    throw;
                }
                MessageBox.Show(ex.Message + "\r\n\r\n" + URL, "Error Retrieving Web Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
        }
        #endregion

        #region Determine When Last Updated
        /// <summary>
        /// Returns the server's Last-Modified value for the page without downloading it. Callers
        /// only compare the text with the value they stored last time, so with DateFormat empty
        /// the header is returned exactly as sent; otherwise it is reformatted. A server that sends
        /// no date gives "".
        /// </summary>
        public static string DetermineWhenLastUpdated(string URL, string EncodingName, bool ShowErrorMessage, string DateFormat)
        {
            try
            {
                HttpWebRequest request = CreateRequest(URL, DefaultTimeoutMilliseconds);
                request.Method = "HEAD";
                request.Headers[HttpRequestHeader.AcceptCharset] = EncodingName;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // HttpWebResponse.LastModified falls back to the current time when the header
                    // is missing, so the header itself is read.
                    string lastModified = response.Headers[HttpResponseHeader.LastModified];
                    if (string.IsNullOrEmpty(lastModified))
                    {
                        return "";
                    }
                    if (DateFormat.Length == 0)
                    {
                        return lastModified;
                    }
                    return DateTime.Parse(lastModified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString(DateFormat, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                if (!ShowErrorMessage)
                {
                    throw;
                }
                MessageBox.Show(ex.Message + "\r\n\r\n" + URL, "Error Retrieving Web Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return "";
            }
        }
        #endregion

        #region Create Request
        private static HttpWebRequest CreateRequest(string URL, int TimeoutMilliseconds)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
            request.Timeout = TimeoutMilliseconds;
            request.ReadWriteTimeout = TimeoutMilliseconds;
            request.UserAgent = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion;
            return request;
        }
        #endregion
    }
}
