/*
 * Settings and upload list for the QRZ Logbook service (File > QRZ Logbook and upload on entry).
 * The index list works as for eQSL and Club Log: the caller fills listToUpload with QSOList
 * indexes and then calls UploadQRZ.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    class QRZ
    {
        public static string apiAccessKey = "";
        public static bool UploadOnEntry = false;
        public static string LastDownloadDate = "";
        public static bool MarkConfirmed = false;
        public static bool NeedToOpenLogFile = false;
        public static string URL = "https://logbook.qrz.com/api";
        // Added to the Sent Confirmed By field of each record the logbook has taken.
        public static string ConfirmedBySymbol = "Q";

        /// <summary>
        /// Indexes into QSOList.QSOlist of the records to upload.
        /// </summary>
        public static List<int> listToUpload = new List<int>();

        #region Upload QRZ
        /// <summary>
        /// Uploads the records in listToUpload; progress goes to txtData.
        /// </summary>
        public static void UploadQRZ(TextBox txtData, string comment)
        {
            try
            {
                foreach (int r in listToUpload)
                {
                    VariablesQSORecord v = QSOList.QSOlist[r];
                    if (v.fldQSLConfByS.IndexOf(ConfirmedBySymbol) > -1)
                    {
                        txtData.AppendText("Log record = " + (r + 1) + " " + v.fldCall + " already uploaded (remove the " + ConfirmedBySymbol + " in the QSL Sent Confirmed By field if you wish to upload the record again).\r\n\r\n");
                        continue;
                    }
                    // The logbook takes one record without a header: the eQSL record is the same
                    // ADIF, so its header is cut off.
                    string data = eQSL.CreateADIFeQSLRecord(r, comment);
                    data = data.Substring(data.IndexOf("<EOH>") + 5);

                    string S = WebData.GetWebDataString(URL, "ISO-8859-1", true, 200000, true,
                        "KEY=" + Uri.EscapeDataString(apiAccessKey) + "&ACTION=INSERT&ADIF=" + Uri.EscapeDataString(data));
                    txtData.AppendText(v.fldCall + "  " + v.fldDateStr + "  " + S.Trim() + "\r\n\r\nLog record = " + (r + 1) + "\r\n--------\r\n\r\n");
                    Application.DoEvents();

                    // A duplicate is already in the logbook, so it counts as uploaded too.
                    if (S.IndexOf("RESULT=OK") > -1 || S.IndexOf("duplicate") > -1)
                    {
                        if (MarkConfirmed) v.fldQSLS = "Y";
                        v.fldQSLConfByS = v.fldQSLConfByS + ConfirmedBySymbol;
                        MainWorker.EditExistingRecord(MainWorker.userPathFile, v, v.fldPrimaryKey);
                    }
                }
                txtData.AppendText("\r\n\r\nUpload Complete!");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error uploading to QRZ Logbook" + "\r\n\r\n" + ex.Message, "Error Uploading to QRZ Logbook", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion
    }
}
