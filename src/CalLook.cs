/*
 * Free callbook lookup of USA calls in Callook (FCC licence data) over its XML interface.
 * CalLookEnabled is the menu choice; Form1 only calls LookupCallsign while it is set.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalleDor
{
    class CalLook
    {
        public static bool CalLookEnabled = false;

        private const string CalLookURL = "https://callook.info/";

        #region Lookup Callsign
        /// <summary>
        /// Fills the fields from the licence record and returns true; a call that is not licensed
        /// (status other than VALID), or no answer, returns false and leaves them as they were.
        /// </summary>
        public static bool LookupCallsign(string callsign, ref string tName, ref string tFullName, ref string tAddress,
            ref string tCity, ref string tCountry, ref string tState, ref string tZip, ref string tLat, ref string tLong,
            ref string tLicense, ref string tGrid)
        {
            string data = WebData.GetWebDataString(CalLookURL + Uri.EscapeDataString(callsign.Trim()) + "/xml", "UTF-8", true, 20000);

            if (StringFunctions.ParseFieldInXMLRecord(data, "status").ToUpper() != "VALID")
            {
                return false;
            }

            // The trustee section, which comes first, has a <name> of its own.
            string fullName = StringFunctions.ParseFieldInXMLRecord(Regex.Replace(data, @"<trustee>.*?</trustee>|<trustee\s*/>", "", RegexOptions.Singleline), "name").Trim();
            tFullName = fullName;
            tName = fullName.Split(' ')[0];

            string address = StringFunctions.ParseFieldInXMLRecord(data, "address");
            tAddress = StringFunctions.ParseFieldInXMLRecord(address, "line1");
            // The second line reads "CITY, ST 12345".
            string line2 = StringFunctions.ParseFieldInXMLRecord(address, "line2");
            int comma = line2.LastIndexOf(',');
            if (comma > -1)
            {
                tCity = line2.Substring(0, comma).Trim();
                string[] stateAndZip = line2.Substring(comma + 1).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (stateAndZip.Length > 0)
                {
                    tState = stateAndZip[0];
                }
                if (stateAndZip.Length > 1)
                {
                    tZip = stateAndZip[1];
                }
            }
            else
            {
                tCity = line2.Trim();
            }
            // Callook holds FCC licences only.
            tCountry = "USA";

            string location = StringFunctions.ParseFieldInXMLRecord(data, "location");
            tLat = StringFunctions.ParseFieldInXMLRecord(location, "latitude");
            tLong = StringFunctions.ParseFieldInXMLRecord(location, "longitude");
            tGrid = StringFunctions.ParseFieldInXMLRecord(location, "gridsquare");
            // The current licence comes before the previous one and the trustee's.
            tLicense = StringFunctions.ParseFieldInXMLRecord(StringFunctions.ParseFieldInXMLRecord(data, "current"), "operClass");
            return true;
        }
        #endregion
    }
}
