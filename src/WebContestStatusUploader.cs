/*
 * Posts the station's running contest status to an online status page at a set interval. The
 * settings (Enabled, URL, IntervalMinutes) are read from WebContestStatus.xml in the settings
 * folder; without that file the uploader stays off. MinuteTick is driven by Form1's minute timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Windows.Forms;

namespace ZalleDor
{
    class WebContestStatusUploader
    {
        private static bool Enabled = false;
        private static string URL = "";
        private static int IntervalMinutes = 10;
        private static int MinutesSinceLastPost = 0;

        #region Load Preferences
        public static void LoadPreferences()
        {
            string path = MainWorker.userPathSettings + "\\WebContestStatus.xml";
            if (!ApplicationPath.FileExists(path))
            {
                return;
            }
            try
            {
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                settings.LoadSettingsFile(path);
                bool.TryParse(settings.GetUserPerferences("Enabled"), out Enabled);
                URL = settings.GetUserPerferences("URL");
                int minutes;
                // A missing or non-positive interval keeps the default.
                if (int.TryParse(settings.GetUserPerferences("IntervalMinutes"), out minutes) && minutes > 0)
                {
                    IntervalMinutes = minutes;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading the online status settings.\r\n\r\n" + ex.Message, "Error Loading Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region Minute Tick
        /// <summary>
        /// Counts the minutes and posts once the interval is reached; does nothing while off.
        /// </summary>
        public static void MinuteTick()
        {
            if (!Enabled || URL.Length == 0)
            {
                return;
            }
            MinutesSinceLastPost++;
            if (MinutesSinceLastPost >= IntervalMinutes)
            {
                MinutesSinceLastPost = 0;
                PostStatus();
            }
        }

        /// <summary>
        /// Posts the station's call, band, mode, contact count and points, and the time, as form
        /// fields, the way SendDiscord posts.
        /// </summary>
        private static void PostStatus()
        {
            Dictionary<string, string> status = new Dictionary<string, string>
            {
                { "call", Variables.userCall },
                { "band", Variables.currentBand },
                { "mode", Variables.currentMode },
                { "qsos", QSOList.QSOlist.Count.ToString(CultureInfo.InvariantCulture) },
                { "points", MainWorker.TotalContactPoints.ToString(CultureInfo.InvariantCulture) },
                { "time", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) }
            };
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    using (FormUrlEncodedContent content = new FormUrlEncodedContent(status))
                    {
                        httpClient.PostAsync(URL, content).Result.EnsureSuccessStatusCode();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error posting the online status to " + URL + ".\r\n\r\n" + (ex.InnerException ?? ex).Message, "Error Posting Status", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
    }
}
