/*
 * Odds and ends: the time conversion for world map pins, the About box and plotting cluster
 * spots on the world map.
 */
using System;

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

        public static void DisplayHelpAbout()
        {
            throw new NotImplementedException();
        }

        public static void PlotDXSpotsOnWorldMap(string call, string qth, string prefix, string frequency, string band, string mode, string status)
        {
            throw new NotImplementedException();
        }
    }
}
