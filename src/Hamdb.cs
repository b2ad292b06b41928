/*
 * Free callbook lookup in the HamDB database (USA, Canada and some other countries) over its XML
 * interface. HamdbEnabled is the menu choice; Form1 only calls LookupCallsign while it is set.
 */
using System;

namespace ZalleDor
{
    class Hamdb
    {
        public static bool HamdbEnabled = false;

        private const string HamdbURL = "http://api.hamdb.org/";

        #region Lookup Callsign
        /// <summary>
        /// Fills the fields from the database record and returns true; a call the database does
        /// not hold, or no answer, returns false and leaves them as they were.
        /// </summary>
        public static bool LookupCallsign(string callsign, ref string tName, ref string tFullName, ref string tAddress,
            ref string tCity, ref string tCountry, ref string tState, ref string tZip, ref string tLat, ref string tLong,
            ref string tLicense, ref string tGrid)
        {
            string data = WebData.GetWebDataString(HamdbURL + Uri.EscapeDataString(callsign.Trim()) + "/xml/ACLog", "UTF-8", true, 20000);

            // The answer's own status sits in <messages>; the <status> inside <callsign> is the
            // licence status. An unknown call gives NOT_FOUND.
            if (StringFunctions.ParseFieldInXMLRecord(StringFunctions.ParseFieldInXMLRecord(data, "messages"), "status").ToUpper() != "OK")
            {
                return false;
            }

            string record = StringFunctions.ParseFieldInXMLRecord(data, "callsign");
            string firstName = StringFunctions.ParseFieldInXMLRecord(record, "fname");
            tName = firstName;
            tFullName = string.Join(" ", new string[] { firstName, StringFunctions.ParseFieldInXMLRecord(record, "mi"),
                StringFunctions.ParseFieldInXMLRecord(record, "name"), StringFunctions.ParseFieldInXMLRecord(record, "suffix") }).Replace("  ", " ").Trim();
            tAddress = StringFunctions.ParseFieldInXMLRecord(record, "addr1");
            tCity = StringFunctions.ParseFieldInXMLRecord(record, "addr2");
            tState = StringFunctions.ParseFieldInXMLRecord(record, "state");
            tZip = StringFunctions.ParseFieldInXMLRecord(record, "zip");
            tCountry = StringFunctions.ParseFieldInXMLRecord(record, "country");
            tLat = StringFunctions.ParseFieldInXMLRecord(record, "lat");
            tLong = StringFunctions.ParseFieldInXMLRecord(record, "lon");
            tLicense = StringFunctions.ParseFieldInXMLRecord(record, "class");
            tGrid = StringFunctions.ParseFieldInXMLRecord(record, "grid");
            return true;
        }
        #endregion
    }
}
