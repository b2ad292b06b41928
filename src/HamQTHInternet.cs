/*
 * Looks up callsigns through the HamQTH XML service, which needs a session id obtained with the
 * user's name and password. LookupCallsign asks GetHamQTHKey for a new id when none is stored or
 * the last request was 60 or more minutes ago. It then sends the callsign with that id and copies
 * twelve tag values into the ref strings. Any server error other than "callsign not found" clears
 * the stored id, so the next lookup signs in again.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    class HamQTHInternet
    {
        public static string UserName = "";

        public static string Password = "";

        public static bool HamQTHInternetEnabled = false;

        /// <summary>
        /// Holds the session id; an empty string means there is none.
        /// </summary>
        public static string HamQTHIntKey = "";

        public static string HamQTHIntURL = "https://www.hamqth.com";

        /// <summary>
        /// Starts in the past so that the first age check in LookupCallsign exceeds 59 minutes.
        /// </summary>
        public static DateTime HamQTHKeyDate = new DateTime(2012, 2, 29);

        /// <summary>
        /// Does nothing unless the service is enabled. Otherwise it requests a session id and
        /// stores it in HamQTHIntKey, showing a message on failure.
        /// </summary>
        public static void GetHamQTHKey()
        {
            if (HamQTHInternetEnabled)
            {
                // The time is stamped before the request, so a failed attempt also resets the age.
                // An empty key still forces a retry on the next lookup.
                HamQTHKeyDate = System.DateTime.Now;

                string webData = WebData.GetWebDataString(HamQTHIntURL + "/xml.php?u=" + UserName + "&p=" + Uri.EscapeDataString(Password), "ISO-8859-1", true, 200000, false, "");

                // Replies of two characters or fewer are ignored silently, and the previous key is
                // kept.
                if (webData.Length > 2)
                {
                    if (webData.ToUpper().IndexOf("<ERROR>") > -1)
                    {
                        MessageBox.Show("There was an error accessing the HamQTH Internet database.\r\n\r\n" + StringFunctions.ParseFieldInXMLRecord(webData, "ERROR"), "HamQTH Internet Database Access Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    HamQTHIntKey = StringFunctions.ParseFieldInXMLRecord(webData, "session_id");

                    // An empty session_id shows a message; the next lookup will try to sign in
                    // again.
                    if (HamQTHIntKey.Length == 0)
                    {
                        MessageBox.Show("There was an error obtaining a key on signing into HamQTH.  Please verify that your system is on line and that you have entered the correct user name and password.", "HamQTH Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without a request when the service is off or the callsign has two
        /// characters or fewer.
        /// </summary>
        public static bool LookupCallsign(string callsign, ref string tNickName, ref string tFullName, ref string tAddress1,
            ref string tCity, ref string tAddress3, ref string tState, ref string tZip, ref string tCounty,
            ref string tGrid, ref string tLat, ref string tLong, ref string tCountry)
        {
   	
            // Check for entry and connectivity
            if (HamQTHInternetEnabled && callsign.Length > 2)
            {
                TimeSpan elapsedSinceLogin = System.DateTime.Now - HamQTHKeyDate;
                // Total whole minutes, for example 1 day, 2 hours and 5 minutes gives 5 + 120 +
                // 1440 = 1565.
                int minutesSinceLogin = elapsedSinceLogin.Minutes + (elapsedSinceLogin.Hours * 60) + (elapsedSinceLogin.Days * 24 * 60);

                if (HamQTHIntKey.Length == 0 || minutesSinceLogin > 59)
                    GetHamQTHKey(); // Grab a new session ID.
            
                if (HamQTHIntKey.Length > 0) // If there is a session id
                {
                    // The whole URL is escaped at once, including the session id and the callsign.
                    string webData = WebData.GetWebDataString(Uri.EscapeUriString(HamQTHIntURL + "/xml.php?id=" + HamQTHIntKey + "&callsign=" + callsign + "&prg=ACLog"), "ISO-8859-1", true, 200000, false, "");

                    // Matches "<ERROR" without the closing bracket, in any letter case.
                    if (webData.ToUpper().IndexOf("<ERROR") > -1)
                    {
                        string parseError = StringFunctions.ParseFieldInXMLRecord(webData, "ERROR");

                        // An unknown callsign keeps the session id and shows nothing.
                        if (parseError.ToUpper().IndexOf("CALLSIGN NOT FOUND") > -1)
                            return false;

                        MessageBox.Show("There was an error accessing the HamQTH Internet database.\r\n\r\n" + parseError, "HamQTH Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // Clearing the id makes the next lookup request a fresh session.
                        HamQTHIntKey = "";
                        return false;
                    }

                    tNickName = StringFunctions.ParseFieldInXMLRecord(webData, "nick");
                    tFullName = StringFunctions.ParseFieldInXMLRecord(webData, "adr_name");
                    tAddress1 = StringFunctions.ParseFieldInXMLRecord(webData, "adr_street1");
                    tCity = StringFunctions.ParseFieldInXMLRecord(webData, "adr_city");
                    tAddress3 = StringFunctions.ParseFieldInXMLRecord(webData, "addr3");
                    tState = StringFunctions.ParseFieldInXMLRecord(webData, "us_state");
                    tZip = StringFunctions.ParseFieldInXMLRecord(webData, "adr_zip");
                    tCounty = StringFunctions.ParseFieldInXMLRecord(webData, "us_county");
                    tGrid = StringFunctions.ParseFieldInXMLRecord(webData, "grid");
                    tLat = StringFunctions.ParseFieldInXMLRecord(webData, "latitude");
                    tLong = StringFunctions.ParseFieldInXMLRecord(webData, "longitude");
                    tCountry = StringFunctions.ParseFieldInXMLRecord(webData, "adr_country");
                    return true;

                }
                else
                    return false;
            }
            else
            {
                return false;
            }

        }
    }
}
