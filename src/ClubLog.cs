/*
 * Uploads a log file to Club Log as a multipart HTTP post, using the credentials held in the
 * static fields. When Club Log accepts the file, every record whose index is in listToUpload gets
 * the confirmed-by symbol and, if enabled, a sent-QSL "Y", and is then saved back.
 * LoadClubLogSettings fills these fields from ClubLogSettings.xml and SaveClubLogSettings writes
 * them back. Callers fill listToUpload with indexes into QSOList.QSOlist before calling Upload.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace ZalleDor
{
    class ClubLog
    {
        public static string API = "YOUR_CLUBLOG_API_KEY";
        public static string CallSign = "";
        public static string Password = "";
        public static string emailAddress = "";
        public static bool UploadOnEntry = false;
        public static bool MarkConfirmed = false;
        /// <summary>
        /// One-character marker appended to fldQSLConfByS after an accepted upload;
        /// LoadClubLogSettings only replaces it with a value that is exactly one character long,
        /// upper-cased.
        /// </summary>
        public static string ConfirmedBySymbol = "B";
        public static string URL = "https://clublog.org/putlogs.php";
        /// <summary>
        /// Set to true only after an accepted upload.
        /// </summary>
        public static bool NeedToOpenLogFile = false;
        /// <summary>
        /// Indexes into QSOList.QSOlist for the records in the uploaded file; Upload reads them
        /// only after Club Log accepts the file.
        /// </summary>
        public static List<int> listToUpload = new List<int>();

        public static void Upload(String file, TextBox t, Label l)
        {
            // Makes the POST send its body at once instead of first waiting for an HTTP
            // 100-Continue reply.
            ServicePointManager.Expect100Continue = false;

            System.Collections.Specialized.NameValueCollection data = new System.Collections.Specialized.NameValueCollection();

            // Email, password and callsign are URI-escaped, while the API key is sent as it is.
            data["email"] = Uri.EscapeUriString(emailAddress);
            data["password"] = Uri.EscapeUriString(Password);
            data["callsign"] = Uri.EscapeUriString(CallSign);
            data["api"] = API;

            // Counts only records that actually change, so the label can stop short of the list
            // count, e.g. "Updating 7 of 10" when three records were already marked.
            double i = 0;
            t.AppendText("\r\n\r\nBeginning Upload!\r\n\r\n");

            try
            {
                string formResponse = HttpUploadHelper.Upload(URL, new UploadFile[] { new UploadFile(file, "file", "application/octet-stream") }, data);
                t.AppendText(formResponse);
                // Success is a case-insensitive match of "UPLOAD ACCEPTED" anywhere in the reply;
                // any other reply is only echoed and no record changes.
                if (formResponse.ToUpper().Contains("UPLOAD ACCEPTED"))
                {
                    NeedToOpenLogFile = true;
                    t.AppendText("\r\n\r\nClub Log Upload Complete!\r\n\r\n");
                    t.AppendText("Adding '" + ConfirmedBySymbol + "' to the Sent Confirmed by Field, updating and saving records...\r\n\r\n");
                    // Pumps the UI message queue so the text box and label repaint while the loop
                    // runs on the UI thread.
                    System.Windows.Forms.Application.DoEvents();

                    l.Visible = true;

                    foreach (int q in listToUpload)
                    {
                        // A record is skipped when it already has the symbol and needs no QSL
                        // change, e.g. fldQSLConfByS "LB" with symbol "B" and MarkConfirmed off.
                        if ((QSOList.QSOlist[q].fldQSLConfByS.IndexOf(ConfirmedBySymbol) == -1) || (MarkConfirmed && QSOList.QSOlist[q].fldQSLS != "Y"))
                        {
                            if (QSOList.QSOlist[q].fldQSLConfByS.IndexOf(ConfirmedBySymbol) == -1)
                            {
                                QSOList.QSOlist[q].fldQSLConfByS += ConfirmedBySymbol;
                            }

                            if (MarkConfirmed)
                            {
                                QSOList.QSOlist[q].fldQSLS = "Y";
                            }

                            VariablesQSORecord r = QSOList.QSOlist[q];
                            i += 1;
                            l.Text = "Updating " + i.ToString("N0") + " of " + listToUpload.Count.ToString("N0");
                            System.Windows.Forms.Application.DoEvents();
                            // Each changed record is saved to the user log file on its own,
                            // matched by its primary key.
                            MainWorker.EditExistingRecord(MainWorker.userPathFile, r, r.fldPrimaryKey);

                        }
                    }

                    t.AppendText("Done!\r\n\r\n");
                    l.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Errors from the upload or from saving are shown in the text box; records saved
                // before the error keep their changes.
                t.AppendText(ex.Message + "\r\n\r\n");
            }
        }

        static private void RealTimeUpload(TextBox t)
        {
        }

        static public void DownloadClubLog(TextBox t)
        {
        }

        public static void LoadClubLogSettings()
        {
            string filePath = MainWorker.userPathSettings + "\\ClubLogSettings.xml";

            try
            {
                if (ApplicationPath.FileExists(filePath))
                {
                    UserPreferencesGeneric pm = new UserPreferencesGeneric();

                    pm.LoadSettingsFile(filePath);

                    // Settings are applied only when the loaded preference data has more than one
                    // entry; otherwise the current static values stay.
                    if (pm.preferenceData.Length > 1)
                    {
                        emailAddress = pm.GetUserPerferences("EMAIL", "");
                        CallSign = pm.GetUserPerferences("CALL", "");
                        Password = pm.GetUserPerferences("PW", "");
                        // TryParse leaves false when the stored text is missing or does not parse.
                        Boolean.TryParse(pm.GetUserPerferences("MARKCONFIRMED", ""), out MarkConfirmed);
                        Boolean.TryParse(pm.GetUserPerferences("UPONENTRY", ""), out UploadOnEntry);
                        String symbol = pm.GetUserPerferences("SYMBOL", "");

                        // An empty or longer symbol is ignored, and the current symbol is kept.
                        if (symbol.Length == 1)
                        {
                            ConfirmedBySymbol = symbol.ToUpper();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public static void SaveClubLogSettings()
        {
            try
            {
                string filePath = MainWorker.userPathSettings + "\\ClubLogSettings.xml";

                UserPreferencesGeneric pm = new UserPreferencesGeneric();

                pm.UpdateUserPreferences("EMAIL", emailAddress);
                pm.UpdateUserPreferences("CALL", CallSign);
                pm.UpdateUserPreferences("PW", Password);
                // Booleans are stored as "True"/"False", which Boolean.TryParse in
                // LoadClubLogSettings reads back.
                pm.UpdateUserPreferences("MARKCONFIRMED", MarkConfirmed.ToString());
                pm.UpdateUserPreferences("UPONENTRY", UploadOnEntry.ToString());
                pm.UpdateUserPreferences("SYMBOL", ConfirmedBySymbol);

                pm.SaveSettingsFile(filePath);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
