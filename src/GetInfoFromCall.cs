/*
 * Looks up a call sign's row in the shared country table and copies its continent, country, zones,
 * DXCC number, prefix, bearing and distance into the given controls. GetInfo does the work. The
 * MainForm and Setup variants pass throwaway text boxes for the controls their forms lack, so
 * those values are computed and discarded. The three Get…FromCall helpers run the same lookup but
 * return one string, which is empty when no prefix matches or the lookup throws. GetInfo also
 * leaves the last matched coordinates, bearing and distance in static fields for other code to
 * read.
 */
using System.Windows.Forms;

namespace ZalleDor
{
    class GetInfoFromCall
    {
        /// <summary>
        /// These hold the results of the last successful GetInfo lookup. A call with no matching
        /// prefix leaves the previous values unchanged.
        /// </summary>
        public static double LastRetrievedLat = 0;
        public static double LastRetrievedLong = 0;
        public static double LastRetrievedBearing = 0;
        public static double LastRetrievedDistance = 0;

        /// <summary>
        /// Every field except prefix follows the same two-step rule. It is filled when empty or
        /// when UpDateWithoutAskingEvenIfValueExists is true. Otherwise, if AskBeforeUpdating is
        /// set and its text differs from the table, the user is asked before it is overwritten.
        /// With the force flag set, the first step already writes the value, so no prompt appears.
        /// Nothing is touched when the lookup finds no prefix.
        /// </summary>
        public static void GetInfo(string call, Control cont, Control country, Control CQz, Control ITUz, Control DXCC, Control Prefix, Control Bearing, Control Miles, bool AskBeforeUpdating, bool UpDateWithoutAskingEvenIfValueExists)
        {
            int qCounter = 0;
            int qPrefixFieldLen = 0;
            byte qFoundPrefix = 0;

            // qCounter receives the matched row index into the parallel country arrays, and
            // qFoundPrefix is 1 on a match. The prefix length output is not used here.
            CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref qCounter, ref qPrefixFieldLen, ref qFoundPrefix);
            if (qFoundPrefix == 1)
            {
                if (cont.Text.Length == 0 || UpDateWithoutAskingEvenIfValueExists) cont.Text = CountryList.countryContinent[qCounter];
                if (AskBeforeUpdating && cont.Text != CountryList.countryContinent[qCounter] && MessageBox.Show("The continent field is currently " + cont.Text + ".  " + call + " is mapped to " + CountryList.countryContinent[qCounter] + ".\r\n\r\nWould you like to update the continent field to the new value?", "Continent Field Discrepancy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) cont.Text = CountryList.countryContinent[qCounter];
                if (country.Text.Length == 0 || UpDateWithoutAskingEvenIfValueExists) country.Text = CountryList.countryName[qCounter];
                if (AskBeforeUpdating && country.Text != CountryList.countryName[qCounter] && MessageBox.Show("The country field is currently " + country.Text + ".  " + call + " is mapped to " + CountryList.countryName[qCounter] + ".\r\n\r\nWould you like to update the country field to the new value?", "Country Field Discrepancy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) country.Text = CountryList.countryName[qCounter];
                string sCQ = CountryList.countryCQZone[qCounter];
                // Single-digit zones are padded to two characters, so "5" becomes "05", the same
                // form the prompt check below compares against.
                if (sCQ.Length == 1) sCQ = "0" + sCQ;
                if (CQz.Text.Length == 0 || UpDateWithoutAskingEvenIfValueExists) CQz.Text = sCQ;
                if (AskBeforeUpdating && CQz.Text != sCQ && MessageBox.Show("The CQ Zone field is currently " + CQz.Text + ".  " + call + " is mapped to " + sCQ + ".\r\n\r\nWould you like to update the CQ Zone field to the new value?", "CQ Zone Field Discrepancy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) CQz.Text = sCQ;
                sCQ = CountryList.countryITUZone[qCounter];
                if (sCQ.Length == 1) sCQ = "0" + sCQ;
                if (ITUz.Text.Length == 0 || UpDateWithoutAskingEvenIfValueExists) ITUz.Text = sCQ;
                if (AskBeforeUpdating && ITUz.Text != sCQ && MessageBox.Show("The ITU Zone field is currently " + ITUz.Text + ".  " + call + " is mapped to " + sCQ + ".\r\n\r\nWould you like to update the ITU Zone field to the new value?", "ITU Zone Field Discrepancy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) ITUz.Text = sCQ;
                // The DXCC number is derived from the country field's current text, not from the
                // table row, so it must run after the country field has been set or confirmed
                // above.
                if (DXCC.Text.Length == 0 || UpDateWithoutAskingEvenIfValueExists) DXCC.Text = ADIF.DetermineADIFNumber(country.Text);
                if (AskBeforeUpdating && DXCC.Text != ADIF.DetermineADIFNumber(country.Text) && MessageBox.Show("The DXCC ADIF country number field is currently " + DXCC.Text + ".  " + call + " is mapped to " + ADIF.DetermineADIFNumber(country.Text) + ".\r\n\r\nWould you like to update the DXCC ADIF country number field to the new value?", "DXCC ADIF Number Field Discrepancy", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) DXCC.Text = ADIF.DetermineADIFNumber(country.Text);
                // Prefix is written unconditionally, with no empty check and no prompt.
                Prefix.Text = CountryList.DeterminePrefix(call);
                // Bearing and distance are computed from the country's table coordinates to the
                // user's stored position. The labels show them rounded to whole numbers with group
                // separators.
                LastRetrievedBearing = MainWorker.CalculateBearing(CountryList.countryLatitude[qCounter], CountryList.countryLongitude[qCounter], Variables.userLatitude, Variables.userLongitude);
                LastRetrievedDistance = MainWorker.CalculateDistance(CountryList.countryLatitude[qCounter], CountryList.countryLongitude[qCounter], Variables.userLatitude, Variables.userLongitude);
                Bearing.Text = "Bearing: " + LastRetrievedBearing.ToString("N0");
                Miles.Text = "Miles: " + LastRetrievedDistance.ToString("N0");
                LastRetrievedLat = CountryList.countryLatitude[qCounter];
                LastRetrievedLong = CountryList.countryLongitude[qCounter];
            }
        }

        public static void GetInfoMainForm(string call, Control cont, Control country, Control CQz, Control ITUz, Control Prefix, Control Bearing, Control Miles, bool AskBeforeUpdating, bool UpDateWithoutAskingEvenIfValueExists)
        {
            // A hidden text box absorbs the DXCC value. It starts empty, so the first step of
            // GetInfo fills it.
            TextBox locDXCC = new TextBox();
            GetInfo(call, cont, country, CQz, ITUz, locDXCC, Prefix, Bearing, Miles, AskBeforeUpdating, UpDateWithoutAskingEvenIfValueExists);
        }

        public static void GetInfoSetupForm(string call, Control cont, Control country, Control CQz, Control ITUz, bool AskBeforeUpdating, bool UpDateWithoutAskingEvenIfValueExists)
        {
            // Only continent, country and the two zones reach the caller's controls. DXCC, prefix,
            // bearing and miles go to local boxes, though the static LastRetrieved fields are
            // still updated.
            TextBox locDXCC = new TextBox();
            TextBox locPrefix = new TextBox();
            TextBox locBearing = new TextBox();
            TextBox locMiles = new TextBox();
            GetInfo(call, cont, country, CQz, ITUz, locDXCC, locPrefix, locBearing, locMiles, AskBeforeUpdating, UpDateWithoutAskingEvenIfValueExists);
        }

        /// <summary>
        /// Returns the two-digit ITU zone for the call, or an empty string when no prefix matches
        /// or the lookup throws.
        /// </summary>
        public static string GetITUZoneFromCall(string call)
        {
            try
            {
                int qCounter = 0;
                int qPrefixFieldLen = 0;
                byte qFoundPrefix = 0;

                CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref qCounter, ref qPrefixFieldLen, ref qFoundPrefix);
                if (qFoundPrefix == 1)
                {
                    string sITU = CountryList.countryITUZone[qCounter];
                    if (sITU.Length == 1) sITU = "0" + sITU;
                    return sITU;
                }
                else return "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// Works the same way as GetITUZoneFromCall but for the CQ zone, so a stored "3" comes back
        /// as "03".
        /// </summary>
        public static string GetCQZoneFromCall(string call)
        {
            try
            {
                int qCounter = 0;
                int qPrefixFieldLen = 0;
                byte qFoundPrefix = 0;

                CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref qCounter, ref qPrefixFieldLen, ref qFoundPrefix);
                if (qFoundPrefix == 1)
                {
                    string sCQ = CountryList.countryCQZone[qCounter];
                    if (sCQ.Length == 1) sCQ = "0" + sCQ;
                    return sCQ;
                }
                else return "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns the matched country name unpadded, or an empty string on no match or error.
        /// </summary>
        public static string GetCountryFromCall(string call)
        {
            try
            {
                int qCounter = 0;
                int qPrefixFieldLen = 0;
                byte qFoundPrefix = 0;

                CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref qCounter, ref qPrefixFieldLen, ref qFoundPrefix);
                if (qFoundPrefix == 1) return CountryList.countryName[qCounter];
                else return "";
            }
            catch { return ""; }
        }
    }
}
