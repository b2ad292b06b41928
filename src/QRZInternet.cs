/*
 * Looks up amateur radio callsigns through the QRZ XML web service and returns the parsed fields
 * to the caller through ref parameters. A sign-in with UserName and Password yields a session key,
 * which is cached in the static QRZIntKey and reused for every later lookup until an error clears
 * it. LookupCallsign signs in on demand. On an error response it drops the key and calls itself
 * once, which forces a fresh sign-in before it gives up and shows the service's error text. All
 * state is static and shared by every caller.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    class QRZInternet
    {
        /// <summary>
        /// Credentials sent on sign-in. QRZInternetEnabled gates both sign-in and lookup, so
        /// nothing goes to the network while it is false.
        /// </summary>
        public static string UserName = "";
        public static string Password = "";
        public static bool QRZInternetEnabled = false;
        public static bool GetBioPage = true;

        /// <summary>
        /// Cached session key. An empty string means no key is held, and the next lookup signs in
        /// again.
        /// </summary>
        public static string QRZIntKey = "";
        /// <summary>
        /// The base endpoint ends with '?', so the request parameters are appended directly after
        /// it.
        /// </summary>
        public static string QRZIntURL = "https://xmldata.qrz.com/xml/current/?";
        public static bool XMLOnlyForFrmQRZImage = false;

        private static void GetQRZKey()
        {
            if (QRZInternetEnabled)
            {
                // The endpoint is reloaded on every sign-in from the "QRZLINK" setting, with the
                // current value passed as the second argument. A plain http scheme is then
                // rewritten to https, and the null check guards StartsWith.
                QRZIntURL = MainWorker.RetrieveWebsiteSettingsFunction("QRZLINK", QRZIntURL);
                if (QRZIntURL != null && QRZIntURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    QRZIntURL = "https://" + QRZIntURL.Substring("http://".Length);
                string ResultBodyText = WebData.GetWebDataString(QRZIntURL + "username=" + UserName + ";password=" + Uri.EscapeDataString(Password), "ISO-8859-1", true, 200000);
                // A reply of two characters or fewer shows no message and leaves the key empty, so
                // the calling lookup returns false.
                if (ResultBodyText.Length > 2)
                {
                    // ToUpper makes the test case-insensitive. Any "ERROR:" anywhere in the reply
                    // aborts the sign-in and leaves the key empty.
                    if (ResultBodyText.ToUpper().IndexOf("ERROR:") > -1)
                    {
                        MessageBox.Show("There was an error accessing the Premium QRZ Internet database.  Please verify your username and password and then try again.", "Premium QRZ Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    QRZIntKey = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "KEY");
                    // An empty KEY field is treated as a failed sign-in.
                    if (QRZIntKey.Length == 0)
                    {
                        MessageBox.Show("There was an error obtaining a key on signing into QRZ lookup.  Please verify that your system is on line and that you have entered the correct user name and password.", "QRZ Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Is 0 on a first attempt and 1 while the single retry runs, which limits the recursion in
        /// LookupCallsign to one level.
        /// </summary>
        private static byte QRZTryNumber = 0;

        /// <summary>
        /// Returns true only when a key is held and the reply contains no "&lt;ERROR" tag. Only
        /// then are all fourteen ref outputs overwritten. On every false path they keep the
        /// caller's values.
        /// </summary>
        public static bool LookupCallsign(string callsign, ref string tfnameAndInitial, ref string tLastName, ref string tAddress1,
            ref string tAddress2, ref string tAddress3, ref string tState, ref string tZip, ref string tCounty, ref string tGrid, ref string tLat, ref string tLong, 
            ref string tCountry, ref string tBioLink, ref string tImageLink, System.Windows.Forms.Label lbl=null)
        {
            // A callsign of two characters or fewer returns false without any request.
            if (QRZInternetEnabled && callsign.Length > 2)
            {
                // Runs on the first lookup and after any error has cleared the key.
                if (QRZIntKey.Length == 0)
                    GetQRZKey();
                if (QRZIntKey.Length > 0)
                {
                    string ResultBodyText = WebData.GetWebDataString(Uri.EscapeUriString(QRZIntURL + "s=" + QRZIntKey + ";callsign=" + callsign), "UTF-8", true, 20000);
                    // Checked before the general error test so that an unknown callsign returns
                    // false quietly, keeping the key and showing no message.
                    if (ResultBodyText.ToUpper().IndexOf("<ERROR>NOT FOUND:") > -1)
                        return false;
                    if (ResultBodyText.ToUpper().IndexOf("<ERROR") > -1)
                    {
                        // First failure: the key is cleared so the recursive call signs in again
                        // before repeating the lookup.
                        if (QRZTryNumber == 0 && QRZIntKey.Length > 0)
                        {
                            QRZTryNumber = 1;
                            QRZIntKey = "";
                            bool retried = LookupCallsign(callsign, ref tfnameAndInitial, ref tLastName, ref tAddress1,
                                ref tAddress2, ref tAddress3, ref tState, ref tZip, ref tCounty, ref tGrid, ref tLat, ref tLong, 
                                ref tCountry, ref tBioLink, ref tImageLink, lbl);
                            // Whatever the retry found, the next expired key is renewed silently
                            // again.
                            QRZTryNumber = 0;
                            return retried;
                        }
                        // Reached only inside the retry. For example, if both requests fail, the
                        // inner call shows one message and returns false, and the outer call
                        // resets the counter and returns that false.
                        QRZIntKey = "";
                        QRZTryNumber = 0;
                        MessageBox.Show("There was an error accessing the QRZ Internet database.\r\n\r\n" + StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "ERROR"), "QRZ Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                    // Resets the counter after a successful reply in case an earlier retry left it
                    // at 1.
                    QRZTryNumber = 0;
                    string strQRZMessage = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "MESSAGE");
                    // A server MESSAGE is shown only when a label was passed. Any exception from
                    // setting its text is ignored, so the fields below are still filled.
                    if (strQRZMessage.Length > 0 && lbl !=null)
                    {
                        try
                        {
                            lbl.Text = "QRZ Server message: " + strQRZMessage + " Please see: www.qrz.com/page/xml_data.html";
                        }
                        catch { }
                    }
                    // Each XML tag's value goes to the matching output. For example, "fname" fills
                    // the first name and initial, and "name" fills the last name.
                    tfnameAndInitial = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "fname");
                    tLastName = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "name");
                    tAddress1 = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "addr1");
                    tAddress2 = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "addr2");
                    tAddress3 = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "addr3");
                    tState = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "state");
                    tZip = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "zip");
                    tCounty = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "county");
                    tGrid = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "grid");
                    tLat = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "lat");
                    tLong = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "lon");
                    tCountry = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "country");
                    tBioLink = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "bio");
                    tImageLink = StringFunctions.ParseFieldInXMLRecord(ResultBodyText, "image");
                    
                    return true;
                }
                // Reached when sign-in produced no key.
                return false;
            }
            return false;
        }
    }




}
