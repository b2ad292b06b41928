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
            throw new NotImplementedException();
        }
        #endregion
    }
}
