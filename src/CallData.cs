/*
 * The program's own call data lookup (Settings > Callbook > ACLog Calldata) on the program's web
 * site, which answers one <record> of XML fields. CallDataEnabled is the menu choice; Form1 only
 * calls LookupCall while it is set.
 */
using System;

namespace ZalleDor
{
    class CallData
    {
        public static bool CallDataEnabled = false;

        private const string CallDataURL = "https://www.contactlog.example/calldata/lookup";

        #region Lookup Call
        /// <summary>
        /// Fills name, grid and address for the call (in the given worked country) and returns
        /// true when found.
        /// </summary>
        public static bool LookupCall(string callsign, string countryWorked, ref string tFirstName, ref string tLastName,
            ref string tNickName, ref string tSuffix, ref string tGrid, ref string tAddress, ref string tCity, ref string tState,
            ref string tCountry)
        {
            string data = WebData.GetWebDataString(CallDataURL + "?call=" + Uri.EscapeDataString(callsign.Trim()) + "&country=" + Uri.EscapeDataString(countryWorked),
                "UTF-8", true, 20000);

            // A call not known in that country comes back as <error> with no <record>, and no
            // answer gives "": both leave the fields as they were.
            string record = StringFunctions.ParseFieldInXMLRecord(data, "record");
            if (record.Length == 0)
            {
                return false;
            }
            tFirstName = StringFunctions.ParseFieldInXMLRecord(record, "fname");
            tLastName = StringFunctions.ParseFieldInXMLRecord(record, "name");
            tNickName = StringFunctions.ParseFieldInXMLRecord(record, "nickname");
            tSuffix = StringFunctions.ParseFieldInXMLRecord(record, "suffix");
            tGrid = StringFunctions.ParseFieldInXMLRecord(record, "grid");
            tAddress = StringFunctions.ParseFieldInXMLRecord(record, "addr1");
            tCity = StringFunctions.ParseFieldInXMLRecord(record, "addr2");
            tState = StringFunctions.ParseFieldInXMLRecord(record, "state");
            tCountry = StringFunctions.ParseFieldInXMLRecord(record, "country");
            return true;
        }
        #endregion
    }
}
