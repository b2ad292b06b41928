/*
 * Odds and ends: the time conversion for world map pins, the About box and plotting cluster
 * spots on the world map.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class MiscellaneousFunctions
    {
        /// <summary>
        /// Minutes (a pin duration setting) to whole milliseconds.
        /// </summary>
        public static int CalcMilliseconds(double minutes)
        {
            return (int)(minutes * 60000);
        }

        /// <summary>
        /// The About box: the program, its version and whom it is registered to.
        /// </summary>
        public static void DisplayHelpAbout()
        {
            string registration = Variables.userPasswordStatus == "3.3" ? "Registered to: " + Variables.RegistrationCall : "Unregistered (trial version)";
            MessageBox.Show("FENVIDEX's Amateur Contact Log\r\nVersion " + Constants.ProgramVersion + "\r\n\r\n" + registration + "\r\n\r\nwww.fenvidex.example",
                "About FENVIDEX's Amateur Contact Log", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Pins a spot on the open world map (purple, for the purple pin duration) at its
        /// country's position from the country list. Without an open map, or for a call of no
        /// known country, nothing is pinned.
        /// </summary>
        public static void PlotDXSpotsOnWorldMap(string call, string qth, string prefix, string frequency, string band, string mode, string status)
        {
            if (!TelvalinExtensions.IsWorldMapActive)
            {
                return;
            }
            int index = 0;
            int prefixLength = 0;
            byte found = 0;
            CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref index, ref prefixLength, ref found);
            if (found != 1)
            {
                return;
            }
            // The country list keeps longitudes west-positive; the map takes them east-positive.
            TelvalinExtensions.worldMap.AddMarker(CountryList.countryLatitude[index], CountryList.countryLongitude[index] * -1, call, true,
                CalcMilliseconds(Variables.WorldMapPurplePinMinutesDuration), false, false, true, "purple-pin.png", null, qth, frequency, band, mode, status);
        }
    }
}
