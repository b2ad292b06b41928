/*
 * Turns a frequency into the band the program logs, and tells a USA state from a Canadian
 * province by its two-letter code.
 */
using System;
using System.Globalization;

namespace ZalleDor
{
    public class BandSectionStateLookup
    {
        #region Band From Frequency
        // Band edges in MHz, widest of the three IARU regions, with the band text the band menu
        // writes for each.
        private static readonly double[] bandLowerEdge = { 1.8, 3.5, 5.06, 7.0, 10.1, 14.0, 18.068, 21.0, 24.89, 28.0, 50.0, 144.0, 219.0, 420.0, 902.0, 1240.0, 2300.0, 3300.0, 5650.0, 10000.0 };
        private static readonly double[] bandUpperEdge = { 2.0, 4.0, 5.45, 7.3, 10.15, 14.35, 18.168, 21.45, 24.99, 29.7, 54.0, 148.0, 225.0, 450.0, 928.0, 1300.0, 2450.0, 3500.0, 5925.0, 10500.0 };
        private static readonly string[] bandName = { "160", "80", "60", "40", "30", "20", "17", "15", "12", "10", "6", "2", "1.25", "70", "33", "23", "13", "9", "6cm", "3" };

        /// <summary>
        /// The band of a frequency given in MHz as text in the current culture ("14.025" gives
        /// "20", "432.1" gives "70"), or "" when the text is no number or lies outside every
        /// band.
        /// </summary>
        public static string BandFromFrequency(string frequency)
        {
            double mhz = 0;
            // Thousands separators are allowed because spot frequencies are formatted with "N4".
            if (frequency == null || !double.TryParse(frequency.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out mhz))
            {
                return "";
            }

            for (int i = 0; i < bandName.Length; i++)
            {
                if (mhz >= bandLowerEdge[i] && mhz <= bandUpperEdge[i])
                {
                    return bandName[i];
                }
            }

            return "";
        }
        #endregion

        #region State Or Province
        private static readonly string[] usaStates = { "AL", "AK", "AZ", "AR", "CA", "CO", "CT", "DE", "FL", "GA", "HI", "ID", "IL", "IN", "IA", "KS", "KY", "LA", "ME", "MD",
            "MA", "MI", "MN", "MS", "MO", "MT", "NE", "NV", "NH", "NJ", "NM", "NY", "NC", "ND", "OH", "OK", "OR", "PA", "RI", "SC",
            "SD", "TN", "TX", "UT", "VT", "VA", "WA", "WV", "WI", "WY" };
        private static readonly string[] canadianProvinces = { "AB", "BC", "MB", "NB", "NL", "NS", "NT", "NU", "ON", "PE", "QC", "SK", "YT" };

        /// <summary>
        /// 1 for one of the 50 USA states, 2 for a Canadian province or territory, 0 for anything
        /// else. The District of Columbia is a USA location but no state: it gives 1 only when
        /// IncludeDC is true, so award counts (which pass false) leave it out.
        /// </summary>
        public static int CheckIfStateOrProvince(string State, bool IncludeDC = true)
        {
            if (State == null)
            {
                return 0;
            }

            string code = State.Trim().ToUpper();

            if (Array.IndexOf(usaStates, code) > -1 || (IncludeDC && code == "DC"))
            {
                return 1;
            }

            if (Array.IndexOf(canadianProvinces, code) > -1)
            {
                return 2;
            }

            return 0;
        }
        #endregion
    }
}
