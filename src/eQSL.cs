/*
 * Exchanges QSO log records with the eQSL service: it uploads selected log entries as ADIF and
 * downloads ADIF records (the inbox or a file named after the user) to match against the in-memory
 * log. Upload walks listToUpload, builds one ADIF record per index with CreateADIFeQSLRecord,
 * AddField and CheckForSubModeExport, and sends it with the credentials in a query string. On a
 * success or duplicate reply it marks the entry and saves it through
 * MainWorker.EditExistingRecord. Downloads pass the fetched text to ProcessADIFImport, which
 * splits it at <EOR>; ProcessRecord parses each record's fields, and DetermineAddorUpdate either
 * flags the matching log entry or adds a new one. The static fields hold settings and per-import
 * state shared by all these calls, and progress is written to the caller's TextBox with
 * Application.DoEvents between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Media; 

namespace ZalleDor
{ 
    /// <summary>
    /// All members are static, so settings such as UserName, Password and MarkConfirmed must be set
    /// before any upload or download, and every call shares the same prompt state.
    /// </summary>
    class eQSL
    {
        public static string UserName = "";
        public static string Password = "";
        public static string QTHNickname = "";
        public static bool UploadOnEntry = false;
        public static bool NeedToOpenLogFile = false;
        public static string LastDownloadDate = "";
        /// <summary>
        /// DateTimeCompare uses this as an inclusive bound: with 10, a downloaded QSO matches a log
        /// entry whose start time is anywhere from 10 minutes before to 10 minutes after it.
        /// </summary>
        public static int TimeWindow = 10; //+/- minutes when checking for matching contacts when downloadin eQSL's
        /// <summary>
        /// Holds the user's answer to the add-records prompt, so it is reused for every unmatched
        /// record in the same import.
        /// </summary>
        private static bool AddRecords = false;
        /// <summary>
        /// Makes the add-records question appear at most once per import; ProcessADIFImport clears
        /// it together with AddRecords at the start of each import.
        /// </summary>
        private static bool AskedAboutAdding = false;
        /// <summary>
        /// When true, an upload sets fldQSLS to "Y" and a download sets fldQSLR to "Y", in addition
        /// to the "E" markers those paths always add.
        /// </summary>
        public static bool MarkConfirmed = false;
        /// <summary>
        /// Holds zero-based indexes into QSOList.QSOlist; they are shown to the user as index + 1.
        /// </summary>
        public static List<int> listToUpload = new List<int>();

        //---- Upload QSL records to eQSL.cc
        public static void UploadEQSL(TextBox txtData, string comment)
        {
            // Past 100 selected records the user must confirm, and answering No returns before
            // anything is sent.
            if (listToUpload.Count > 100)
            {
                DialogResult excessRecordsDialogResult = MessageBox.Show("You have selected " + listToUpload.Count + " records to upload to eQSL.  eQSL uploads can take some time to complete and bulk uploads can be performed more efficiently by exporting your records in ADIF and uploading to eQSL via their website.\r\n\r\nAre you sure that you would like to continue?",
                   "Are You Sure?",
                   MessageBoxButtons.YesNo,
                   MessageBoxIcon.Question);
                if (excessRecordsDialogResult == DialogResult.No) return;
            }

            
            try
            {
                foreach (int r in listToUpload)
                {
                    // The upload marker is an "E" anywhere in fldQSLConfByS, so other confirmation
                    // letters in that field do not block an upload.
                    if (QSOList.QSOlist[r].fldQSLConfByS.IndexOf("E") == -1) //only upload if not already uploaded
                    {
                        string data = CreateADIFeQSLRecord(r, comment);

                        string nicknameField = "";
                        // The length in the ADIF tag is taken from the unescaped nickname, which
                        // is the length the server sees after decoding.
                        if (QTHNickname.Length > 0)
                            nicknameField = Uri.EscapeUriString("<EQSL_QTHNickName:" + QTHNickname.Length + ">" + QTHNickname);

                        // Tags and user name go through EscapeUriString, but the password and the
                        // record go through EscapeDataString, which also encodes reserved
                        // characters such as & and =, so their contents cannot split the query
                        // string.
                        string S = WebData.GetWebDataString("https://www.eqsl.cc/qslcard/importADIF.cfm?ADIFData=" +

                            Uri.EscapeUriString("<EQSL_USER:" + UserName.Length + ">" + UserName +
                            "<EQSL_PSWD:" + Password.Length + ">") + Uri.EscapeDataString(Password) + nicknameField + " <EOH>" +

                            Uri.EscapeDataString(data), "ISO-8859-1", true, 200000, false, "");

                        // Only the BODY part of the reply is kept, with <BR> turned into blank
                        // lines, both to display it and to search it for the result text below.
                        S = StringFunctions.ParseFieldInXMLRecord(S, "BODY");
                        S = S.Replace("<BR>", "\r\n\r\n");
                        S = S.Replace("</CENTER>", " ");
                        txtData.AppendText(S.Trim() + "\r\n\r\nLog record = " + (r + 1) + "\r\n--------\r\n\r\n");
                        Application.DoEvents();
                        // A duplicate reply means the server already holds the QSO, so it is
                        // handled like a success and the record is marked as uploaded.
                        if (S.IndexOf("Result: 1 out of 1 records added") > -1 || S.IndexOf("Bad record: Duplicate") > -1) //if success or bad record (duplicate), mark as confirmed
                        {
                            if (MarkConfirmed) QSOList.QSOlist[r].fldQSLS = "Y";

                            //update original record with uploaded indicator
                            if (QSOList.QSOlist[r].fldQSLConfByS.IndexOf("E") == -1) QSOList.QSOlist[r].fldQSLConfByS = QSOList.QSOlist[r].fldQSLConfByS + "E";

                            // The new instance is replaced at once by the list entry, and that
                            // entry is saved under its own primary key so the stored log matches
                            // the in-memory change.
                            VariablesQSORecord v = new VariablesQSORecord();
                            v = QSOList.QSOlist[r];
                            MainWorker.EditExistingRecord(MainWorker.userPathFile, v, v.fldPrimaryKey);
                        }
                    }
                    else
                    {
                        // Records already marked are skipped with this message and nothing is sent
                        // for them.
                        txtData.AppendText("\r\n\r\nLog record = " + (r + 1) + " " + QSOList.QSOlist[r].fldCall + " already uploaded (remove the E in the QSL Sent Confirmed By field if you wish to upload the record again)." + "\r\n\r\n");
                        Application.DoEvents();
                    }
                }
                txtData.AppendText("\r\n\r\nUpload Complete!");
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so the records after the failing one are not sent,
                // while those already handled stay marked and saved.
                MessageBox.Show("Error uploading to eQSL" + "\r\n\r\n" + ex.Message, "Error Uploading to eQSL", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        //---- Create ADIF field for QSL record
        public static string CreateADIFeQSLRecord(int record, string comment)
        {
            // Each record string carries its own program fields and <EOH> ahead of the QSO fields.
            string exportRecord = "";
            try
            {
                exportRecord = exportRecord + AddField("LOG_PGM", "FENVIDEX's Amateur Contact Log");
                exportRecord = exportRecord + AddField("PROGRAMID", "FENVIDEX's Amateur Contact Log");
                exportRecord = exportRecord + "<EOH>\r\n";

                exportRecord = exportRecord + AddField("Call", QSOList.QSOlist[record].fldCall);

                // The stored date and times are turned into ADIF form by the ADIF helpers before
                // being written.
                string date = ADIF.ADIFDateFormat(QSOList.QSOlist[record].fldDateStr);
                exportRecord = exportRecord + AddField("Qso_Date", date);
                exportRecord = exportRecord + AddField("Band", ADIF.BandFormatForExport(QSOList.QSOlist[record].fldBand));
                // An empty or null mode writes no mode at all; otherwise it may become a MODE plus
                // SUBMODE pair.
                if (QSOList.QSOlist[record].fldMode != null && QSOList.QSOlist[record].fldMode.Length > 0)
                    exportRecord = exportRecord + CheckForSubModeExport(QSOList.QSOlist[record].fldMode);

                string freq = QSOList.QSOlist[record].fldFrequency;
                // Decimal commas become periods, so a stored "14,074" is sent as "14.074".
                freq = freq.Replace(",", ".");
                exportRecord = exportRecord + AddField("Freq", freq);

                exportRecord = exportRecord + AddField("Tx_Pwr", QSOList.QSOlist[record].fldPower);
                exportRecord = exportRecord + AddField("Time_On", ADIF.ADIFTimeFormat(QSOList.QSOlist[record].fldTimeOnStr));
                exportRecord = exportRecord + AddField("RST_Sent", QSOList.QSOlist[record].fldRstS);
                exportRecord = exportRecord + AddField("RST_Rcvd", QSOList.QSOlist[record].fldRstR);
                exportRecord = exportRecord + AddField("Time_Off", ADIF.ADIFTimeFormat(QSOList.QSOlist[record].fldTimeOffStr));
                exportRecord = exportRecord + AddField("Prop_Mode", QSOList.QSOlist[record].fldPropMode);
                exportRecord = exportRecord + AddField("SAT_NAME", QSOList.QSOlist[record].fldSatName);
                exportRecord = exportRecord + AddField("DXCC", QSOList.QSOlist[record].fldCountryDXCC);

                exportRecord = exportRecord + AddField("STATE", QSOList.QSOlist[record].fldState);
                // The user's own state is taken from fldSPC.
                exportRecord = exportRecord + AddField("MY_STATE", QSOList.QSOlist[record].fldSPC);
                // The county field is only written when the user's country is USA, Alaska or
                // Hawaii, fldSPC has exactly two characters and a county is present.
                if (Variables.userCountry.ToUpper() == "USA" || Variables.userCountry.ToUpper() == "ALASKA" || Variables.userCountry.ToUpper() == "HAWAII")
                    if (QSOList.QSOlist[record].fldSPC != null && QSOList.QSOlist[record].fldSPC.Length == 2 && QSOList.QSOlist[record].fldCountyS != null && QSOList.QSOlist[record].fldCountyS.Length > 0)
                        exportRecord = exportRecord + AddField("My_Cnty", ADIF.ProcessCountyForExport(QSOList.QSOlist[record].fldSPC, QSOList.QSOlist[record].fldCountyS));
                exportRecord = exportRecord + AddField("Gridsquare", QSOList.QSOlist[record].fldGridR);
                exportRecord = exportRecord + AddField("My_Gridsquare", QSOList.QSOlist[record].fldGridS);

                //--- custom fields
                if (Variables.UserOther1Title.ToUpper() != "OTHER") exportRecord = exportRecord + AddField(Variables.UserOther1Title, QSOList.QSOlist[record].fldOther1);
                // As with Other1 above, a custom field is exported under the user's title only
                // when that title differs from its default name, compared case-insensitively, and
                // AddField still drops it when the value is empty.
                if (Variables.UserOther2Title.ToUpper() != "OTHER2") exportRecord = exportRecord + AddField(Variables.UserOther2Title, QSOList.QSOlist[record].fldOther2);
                if (Variables.UserOther3Title.ToUpper() != "OTHER3") exportRecord = exportRecord + AddField(Variables.UserOther3Title, QSOList.QSOlist[record].fldOther3);
                if (Variables.UserOther4Title.ToUpper() != "OTHER4") exportRecord = exportRecord + AddField(Variables.UserOther4Title, QSOList.QSOlist[record].fldOther4);
                if (Variables.UserOther5Title.ToUpper() != "OTHER5") exportRecord = exportRecord + AddField(Variables.UserOther5Title, QSOList.QSOlist[record].fldOther5);
                if (Variables.UserOther6Title.ToUpper() != "OTHER6") exportRecord = exportRecord + AddField(Variables.UserOther6Title, QSOList.QSOlist[record].fldOther6);
                if (Variables.UserOther7Title.ToUpper() != "OTHER7") exportRecord = exportRecord + AddField(Variables.UserOther7Title, QSOList.QSOlist[record].fldOther7);
                if (Variables.UserOther8Title.ToUpper() != "OTHER8") exportRecord = exportRecord + AddField(Variables.UserOther8Title, QSOList.QSOlist[record].fldOther8);

                // The caller's comment becomes the card message and is omitted when it is empty.
                exportRecord = exportRecord + AddField("QSLMSG", comment);

                exportRecord = exportRecord + "<eor>";

                return exportRecord;
            }
            catch
            {
                //---- if error occurs make sure that we just output the whole record up until now
                if (!exportRecord.Contains("<eor>")) exportRecord = exportRecord + "<eor>";
                // On any error the fields built so far are still returned, closed with <eor> so
                // the record stays well formed.
                return exportRecord;
            }
        }

        //---- Write field
        private static string AddField(string field, string value)
        {
            // Produces the ADIF form <name:length>value plus a line break, for example
            // AddField("Band", "20m") gives "<Band:3>20m\r\n"; null or empty values yield "" so
            // the field is left out.
            if (value != null && value.Length > 0) return "<" + field + ":" + value.Length + ">" + value + "\r\n";
            else return "";
        }

        //---- Check for submode and create mode/submode ADIF entry if necessary
        public static string CheckForSubModeExport(string mode)
        {
            string m = "";
            try
            {
                // The submode table is loaded lazily on first use, when it is still empty.
                if (SubModetoModeList.SubModeToModelist.Count == 0) ADIF.LoadSubModeList();
                for (int index = 0; index < SubModetoModeList.SubModeToModelist.Count; index++)
                {
                    // The comparison is exact and case-sensitive, and the first matching entry
                    // supplies the parent Mode, followed by the submode itself.
                    if (mode == SubModetoModeList.SubModeToModelist[index].SubMode)
                    {
                        m = m + AddField("Mode", SubModetoModeList.SubModeToModelist[index].Mode);
                        m = m + AddField("Submode", SubModetoModeList.SubModeToModelist[index].SubMode);
                        return m;
                    }
                }
                // A mode not found as a submode is written as a plain MODE field.
                return AddField("Mode", mode);
            }
            catch
            {
                // Any error yields an empty string, so the record is sent without a mode.
                return "";
            }
        }

        //---- Download eQSL release file
        public static string DownloadOutBox(TextBox t)
        {
            // The outbox file is fetched from a path built from the user name, then imported like
            // the inbox data; the method always returns an empty string.
            string data = WebData.GetWebDataString("http://www.eqsl.cc/QSLCard/downloadedfiles/" + eQSL.UserName + ".adi", "ISO-8859-1", true, 200000, false, "");
            t.AppendText("\r\n\r\nProcessing download, please wait...\r\n\r\n");
            Application.DoEvents();
            ProcessADIFImport(data, t);
            // The database connection is closed after the whole import, once all records are added
            // or updated.
            AccessDatabaseManager.CloseMDBConnection();

            return "";
        }

        //---- Download eQSL inbox
        public static void DownloadInBox(TextBox t, string RcvdSince)
        {
            string nickParam = "";
            // Like the password, the nickname is encoded with EscapeDataString so its characters
            // cannot break the parameter list.
            if (QTHNickname.Length > 0) nickParam = "&QTHNickName=" + Uri.EscapeDataString(QTHNickname);

            string a = "https://www.eqsl.cc/qslcard/DownloadInBox.cfm?UserName=" + Uri.EscapeUriString(eQSL.UserName + "&Password=") + Uri.EscapeDataString(eQSL.Password) + nickParam;
            // The RcvdSince value, when given, limits the request to records received since that
            // value and is appended as it was passed.
            if (RcvdSince.Length > 0) a = "https://www.eqsl.cc/qslcard/DownloadInBox.cfm?UserName=" + Uri.EscapeUriString(eQSL.UserName + "&Password=") + Uri.EscapeDataString(eQSL.Password) + nickParam + "&RcvdSince=" + RcvdSince;

            string s = WebData.GetWebDataString(a, "ISO-8859-1", true, 200000, false, "");
            // The reply is a page, not ADIF; the file link is found by this marker text, then "<A
            // HREF=" and ".adi". Without the marker the page is shown with a hint; if the marker
            // is there but no link or ".adi" follows, the method returns without any message.
            int i = s.IndexOf("Your ADIF log file has been built");
            if (i > -1)
            {
                i = s.IndexOf("<A HREF=", i);
                if (i > -1)
                {
                    // Skips the 8 characters of "<A HREF=" plus the opening quote, so i points at
                    // the first character of the relative path.
                    i = i + 9;
                    int j = s.IndexOf(".adi", i);
                    if (j > -1)
                    {
                        // Moves past ".adi" so the substring includes the extension, giving a
                        // relative path that is appended to the base address.
                        j = j + 4;
                        string adiFile = "http://www.eqsl.cc/qslcard/" + s.Substring(i, j - i);
                        s = "";
                        s = WebData.GetWebDataString(adiFile, "ISO-8859-1", true, 200000, false, "");
                        t.AppendText("\r\n\r\nDownload Complete!\r\n\r\nProcessing download, please wait...\r\n\r\n");
                        Application.DoEvents();
                        ProcessADIFImport(s, t);
                        AccessDatabaseManager.CloseMDBConnection();
                        return;
                    }
                }
            }
            else t.AppendText("\r\n\r\n" + s + "\r\n\r\nUnable to find the 'Your ADIF log file has been built' tag.  Please be sure your user name and password are correct, that you have entered a date old enough to include at least one eQSL inbox record and try again.\r\n\r\n");
        }

        //---- Process ADIF import
        private static void ProcessADIFImport(string ADIFData, TextBox t)
        {
            try
            {
                // Clearing these per import makes the add-records prompt appear again for each new
                // download.
                AskedAboutAdding = false;
                AddRecords = false;

                // Data with no <EOR> is treated as holding no records, and nothing is processed or
                // reported.
                if (ADIFData.ToUpper().IndexOf("<EOR>") > -1)
                {
                    bool done = false;
                    int j = 0;
                    int i = 0;
                    // Records are searched for after "<EOH>" (5 characters); without a header the
                    // search starts at the beginning.
                    j = ADIFData.ToUpper().IndexOf("<EOH>");
                    if (j < 0) j = 0;

                    if (j > 0) j = j + 5;

                    while (done == false)
                    {
                        // The next '<' is the first tag of the next record; when none is left, the
                        // import ends.
                        i = ADIFData.IndexOf("<", j);
                        if (i == -1)
                        {
                            done = true;
                            return;
                        }
                        // Case is ignored by searching an upper-cased copy, and the index is then
                        // used on the original text.
                        j = ADIFData.ToUpper().IndexOf("<EOR>", i);
                        if (j == -1)
                        {
                            done = true;
                            return;
                        }

                        // The record passed on runs from its first tag up to, but not including,
                        // <EOR>.
                        ProcessRecord(ADIFData.Substring(i, j - i), t);
                        // The text is cut just after the '<' of <EOR> and j is reset, so the next
                        // search starts in the remainder, which begins with "EOR>" and therefore
                        // leads to the next record's first tag.
                        if (ADIFData.Length > j + 1) ADIFData = ADIFData.Substring(j + 1);
                        j = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error importing eQSL ADIF data."+"\r\n\r\n"+ex.Message, "Error Importing Data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
        }

        //---- Process a record that has been imported
        private static void ProcessRecord(string record, TextBox t)
        {
            string QSLMSG = "";
            bool done = false;

            int i = 0;
            VariablesQSORecord v = new VariablesQSORecord();
            while (done == false)
            {
                // When no tag is left, the record is complete and goes to DetermineAddorUpdate
                // before returning.
                i = record.IndexOf("<", i);
                if (i == -1)
                {
                    DetermineAddorUpdate(v, t, QSLMSG);
                    done = true;
                    return;
                }

                // A '<' with no ':' after it ends parsing, but the fields read so far are still
                // matched.
                int j = record.IndexOf(":", i);
                if (j == -1)
                {
                    DetermineAddorUpdate(v, t, QSLMSG); //check before returning
                    done = true;
                    return;
                }

                // The field name is the text between '<' and ':'.
                string field = record.Substring(i + 1, j - i - 1);
                string l = "";
                int length = 0;

                string c = "";
                int n = 0;
                // Digits are collected until the first non-digit, so "<CALL:5>" gives "5" and
                // "<QSO_DATE:8:D>" gives "8", ignoring the type letter.
                for (int m = j + 1; m < record.Length; m++)
                {
                    c = record.Substring(m, 1);
                    if (int.TryParse(c, out n) == false) break;
                    l = l + c;
                }
                // With no digits the length stays 0 and the value is empty.
                int.TryParse(l, out length);

                i = record.IndexOf(">", j) + 1;
                // If the stated length runs past the end of the record, Substring throws, and the
                // error is reported by ProcessADIFImport's handler.
                string data = record.Substring(i, length);
                // The next field is looked for after the value, which may itself hold a '<'.
                i += length;
                // Only the fields below are read; any other tag is skipped.
                switch (field.ToUpper())
                {
                    case "CALL":
                        v.fldCall = data;
                        break;
                    case "BAND":
                        v.fldBand = ADIF.BandFormatForImport(data);
                        break;
                    case "MODE":
                        // MODE is only taken when SUBMODE has not already set the mode, so a
                        // submode wins whatever order the two arrive in.
                        if (v.fldMode == null || v.fldMode.Length == 0) v.fldMode = data;
                        break;
                    case "SUBMODE":
                        if (data.Length > 0) v.fldMode = data;
                        break;
                    case "QSO_DATE":
                        v.fldDateStr = data;
                        if (v.fldDateStr != null && v.fldDateStr.Length > 0) v.fldDateStr = ADIF.RegularDateFormat(v.fldDateStr);
                        break;
                    case "TIME_ON":
                        v.fldTimeOnStr = data;
                        if (v.fldTimeOnStr != null && v.fldTimeOnStr.Length > 0) v.fldTimeOnStr = ADIF.RegularTimeFormat(v.fldTimeOnStr);
                        break;
                    case "QSLMSG":
                        QSLMSG = data;
                        // The message is wrapped in line breaks so it shows on its own lines in
                        // the progress text.
                        if (QSLMSG.Length > 0) QSLMSG = "\r\n" + QSLMSG + "\r\n";
                        break;
                }
            }
        }

        private static bool DateTimeCompare(VariablesQSORecord qso, string logDateTimeText)
        {
            DateTime logDateTime = Convert.ToDateTime("1099/01/01");
            DateTime eQSLDateTime = Convert.ToDateTime("1199/01/01");
            DateTime.TryParse(logDateTimeText, out logDateTime);
            DateTime.TryParse(qso.fldDateStr + " " + qso.fldTimeOnStr, out eQSLDateTime);
            // The difference is log time minus downloaded time, in minutes; for example, 14:05 in
            // the log against 14:12 from eQSL gives -7, which is within a 10-minute window.
            double timeDifference = logDateTime.Subtract(eQSLDateTime).TotalMinutes;
            if (timeDifference <= TimeWindow && timeDifference >= (TimeWindow * -1)) return true; else return false;
        }

        //---- Determine if record is new or update
        private static void DetermineAddorUpdate(VariablesQSORecord qso, TextBox t, string QSLMSG)
        {
            // Find returns the first log entry with the same call and band strings and a start
            // time within TimeWindow, or null when none matches.
            VariablesQSORecord v = QSOList.QSOlist.Find(
                delegate(VariablesQSORecord c)
                {
                    return c.fldCall == qso.fldCall &&
                        c.fldBand == qso.fldBand &&
                        DateTimeCompare(qso, (c.fldDateStr + " " + c.fldTimeOnStr));
                });

            if (v != null)
            {
                bool update = false;
                // A received confirmation is set to "Y" only when MarkConfirmed is on.
                if (v.fldQSLR != "Y")
                    if (MarkConfirmed)
                    {
                        v.fldQSLR = "Y";
                        update = true;
                    }

                if (v.fldQSLConfByR.IndexOf("E") == -1)
                {
                    v.fldQSLConfByR = v.fldQSLConfByR + "E";
                    update = true;
                }

                // The entry is saved and reported only if something changed, so entries already
                // carrying these marks produce no output.
                if (update == true)
                {
                    MainWorker.EditExistingRecord(MainWorker.userPathFile, v, v.fldPrimaryKey);
                    if (QSLMSG.Length > 0) t.AppendText("\r\n");
                    t.AppendText("\r\n" + v.fldCall + "  " + qso.fldDateStr + " - Updated!   " + QSLMSG);
                }
            }
            else
            {
                // The question is asked at the first unmatched record of the import, and the
                // answer applies to every later one.
                if (AskedAboutAdding == false)
                {
                    AskedAboutAdding = true;

                    SystemSounds.Beep.Play();
                    DialogResult addRecordsDialogResult = MessageBox.Show("You have downloaded one or more records that are not currently in your log.  Would you like to add them?",
                        "Add Additional Record(s)?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (addRecordsDialogResult == DialogResult.Yes) AddRecords = true; else AddRecords = false;
                }

                if (AddRecords == true)
                {
                    // Tells code outside this file that the log has gained records.
                    NeedToOpenLogFile = true;

                    if (MarkConfirmed) qso.fldQSLR = "Y";

                    // Sets rather than appends, since the downloaded record starts with no
                    // confirmation letters.
                    qso.fldQSLConfByR = "E";

                    ADIF.FinalCheckBeforeAdding(ref qso);

                    MainWorker.AddRecord(qso, 1);
                    // Adding it to the in-memory list lets later records in the same download
                    // match it rather than be added again.
                    QSOList.QSOlist.Add(qso);
                    if (QSLMSG.Length > 0) t.AppendText("\r\n");
                    t.AppendText("\r\n" + qso.fldCall + "  " + qso.fldDateStr + " - added!   " + QSLMSG);
                    Application.DoEvents();
                }
                else
                {
                    if (QSLMSG.Length > 0) t.AppendText("\r\n");
                    // Records the user chose not to add are only listed, and the log is left
                    // unchanged.
                    t.AppendText("\r\n" + qso.fldCall + "  " + qso.fldDateStr + " - ignored.   " + QSLMSG);
                    Application.DoEvents();
                }
            }
        }
    }
}
