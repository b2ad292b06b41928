/*
 * The DXCC country list, read from arrlpre3.txt into parallel arrays with one row per prefix,
 * and the look-ups that find a call sign's country by its longest matching prefix.
 *
 * File format, one row a line: prefix,country,CQ zone,ITU zone,continent,latitude,longitude.
 * Latitude is positive to the north and longitude positive to the west, as the bearing and
 * distance math expects; numbers use a decimal point. A prefix written as =CALL matches only that
 * whole call (for entities that have no prefix of their own). Empty lines and lines starting
 * with # are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace ZalleDor
{
    public class CountryList
    {
        #region Country Table
        public static int countryCounter = 0;
        public static string[] countryPrefix = new string[0];
        public static string[] countryName = new string[0];
        public static string[] countryCQZone = new string[0];
        public static string[] countryITUZone = new string[0];
        public static string[] countryContinent = new string[0];
        public static double[] countryLatitude = new double[0];
        public static double[] countryLongitude = new double[0];
        // True for a row that matches one whole call instead of a prefix.
        private static bool[] countryWholeCall = new bool[0];

        // Each country name once, sorted, for the country box and its type-ahead.
        public static int countryCounterUnique = 0;
        public static string[] countryNameUnique = new string[0];

        // Endings after a slash that say how the station operates, not where it is.
        private static readonly string[] operatingSuffixes = { "P", "M", "A", "R", "B", "J", "QRP", "LH", "AE", "AG", "KT", "BCN" };
        #endregion

        #region Open Country List File
        public static void OpenCountryListFile(string filePath)
        {
            try
            {
                if (!ApplicationPath.FileExists(filePath))
                {
                    return;
                }

                List<string> prefixes = new List<string>();
                List<string> names = new List<string>();
                List<string> cqZones = new List<string>();
                List<string> ituZones = new List<string>();
                List<string> continents = new List<string>();
                List<double> latitudes = new List<double>();
                List<double> longitudes = new List<double>();
                List<bool> wholeCalls = new List<bool>();
                SortedSet<string> uniqueNames = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (string line in FileFunctions.ReadAsciiFile(filePath, true))
                {
                    string row = line.Trim();
                    if (row.Length == 0 || row.StartsWith("#"))
                    {
                        continue;
                    }

                    string[] f = row.Split(',');
                    if (f.Length < 7)
                    {
                        continue;
                    }

                    string prefix = f[0].Trim().ToUpper();
                    bool wholeCall = prefix.StartsWith("=");
                    prefixes.Add(wholeCall ? prefix.Substring(1) : prefix);
                    wholeCalls.Add(wholeCall);
                    names.Add(f[1].Trim());
                    cqZones.Add(f[2].Trim());
                    ituZones.Add(f[3].Trim());
                    continents.Add(f[4].Trim().ToUpper());
                    double lat = 0;
                    double lng = 0;
                    double.TryParse(f[5].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                    double.TryParse(f[6].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng);
                    latitudes.Add(lat);
                    longitudes.Add(lng);
                    uniqueNames.Add(f[1].Trim());
                }

                // The arrays are filled before the counters, so a look-up running meanwhile never
                // reads past the end.
                countryPrefix = prefixes.ToArray();
                countryName = names.ToArray();
                countryCQZone = cqZones.ToArray();
                countryITUZone = ituZones.ToArray();
                countryContinent = continents.ToArray();
                countryLatitude = latitudes.ToArray();
                countryLongitude = longitudes.ToArray();
                countryWholeCall = wholeCalls.ToArray();
                countryCounter = countryPrefix.Length;

                countryNameUnique = new string[uniqueNames.Count];
                uniqueNames.CopyTo(countryNameUnique);
                countryCounterUnique = countryNameUnique.Length;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to load the country list file " + filePath + ".\r\n\r\n" + ex.Message, "Error Loading Country List",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Country Lookup
        /// <summary>
        /// Finds the row of prefixList whose prefix is the longest one the call's location starts
        /// with. On success found is 1, index the row and prefixLength the length of the matched
        /// prefix; otherwise found is 0. A whole-call row wins over any prefix. For a portable
        /// call the location is the part before or after the slash that is a prefix ("VE3/K1ABC",
        /// "K1ABC/KH6"), a single digit replaces the call area ("K1ABC/4"), and /P, /M, /QRP and
        /// the like are ignored. Maritime and aeronautical mobile (/MM, /AM) are in no country.
        /// </summary>
        public static void CountryLookup(string call, string[] prefixList, int counter, ref int index, ref int prefixLength, ref byte found)
        {
            found = 0;
            index = 0;
            prefixLength = 0;

            if (call == null)
            {
                return;
            }

            call = call.Trim().ToUpper();
            if (call.Length == 0)
            {
                return;
            }

            List<string> parts = SplitCall(call);
            if (parts == null)
            {
                return;
            }

            string baseCall = string.Join("/", parts);
            for (int i = 0; i < counter; i++)
            {
                if (countryWholeCall.Length > i && countryWholeCall[i] && (prefixList[i] == call || prefixList[i] == baseCall))
                {
                    index = i;
                    prefixLength = prefixList[i].Length;
                    found = 1;
                    return;
                }
            }

            string location = LocationPart(parts);
            for (int i = 0; i < counter; i++)
            {
                if (countryWholeCall.Length > i && countryWholeCall[i])
                {
                    continue;
                }

                if (prefixList[i].Length > prefixLength && location.StartsWith(prefixList[i], StringComparison.Ordinal))
                {
                    index = i;
                    prefixLength = prefixList[i].Length;
                    found = 1;
                }
            }
        }
        #endregion

        #region Determine Prefix
        /// <summary>
        /// The call's prefix in the WPX sense: the location part up to and including its last
        /// digit ("DL5XYZ" gives "DL5", "VE3/K1ABC" gives "VE3", "K1ABC/4" gives "K4"). A
        /// location without a digit gets a 0 ("DL/K1ABC" gives "DL0").
        /// </summary>
        public static string DeterminePrefix(string call)
        {
            if (call == null)
            {
                return "";
            }

            call = call.Trim().ToUpper();
            if (call.Length == 0)
            {
                return "";
            }

            List<string> parts = SplitCall(call);
            if (parts == null)
            {
                // Maritime or aeronautical mobile: the prefix is still the home call's.
                parts = new List<string> { call.Substring(0, call.IndexOf('/')) };
            }

            string location = LocationPart(parts);
            int lastDigit = -1;
            for (int i = 0; i < location.Length; i++)
            {
                if (char.IsDigit(location[i]))
                {
                    lastDigit = i;
                }
            }

            if (lastDigit < 0)
            {
                return (location.Length > 2 ? location.Substring(0, 2) : location) + "0";
            }

            return location.Substring(0, lastDigit + 1);
        }
        #endregion

        #region Call Sign Parts
        // The slash-separated parts of the call without the operating suffixes, or null for
        // maritime or aeronautical mobile.
        private static List<string> SplitCall(string call)
        {
            List<string> parts = new List<string>();
            foreach (string part in call.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "MM" || part == "AM")
                {
                    return null;
                }

                if (Array.IndexOf(operatingSuffixes, part) < 0)
                {
                    parts.Add(part);
                }
            }

            if (parts.Count == 0)
            {
                parts.Add(call.Replace("/", ""));
            }

            return parts;
        }

        // The part that tells where the station is: a bare call, a call with its area digit
        // replaced, or the shorter of two parts (the prefix the operator signs with).
        private static string LocationPart(List<string> parts)
        {
            if (parts.Count == 1)
            {
                return parts[0];
            }

            string first = parts[0];
            string second = parts[parts.Count - 1];

            if (second.Length == 1 && char.IsDigit(second[0]))
            {
                // The call area is the first digit after the first character ("9A1AA" has it
                // at 2); a call without one gets the digit added.
                int area = first.IndexOfAny("0123456789".ToCharArray(), 1);
                if (area < 0)
                {
                    return first + second;
                }
                return first.Substring(0, area) + second + first.Substring(area + 1);
            }

            return first.Length <= second.Length ? first : second;
        }
        #endregion
    }
}
