/*
 * Holds the stations of the logging network with the band each one is on, as the network's band
 * status reports them. The main form compares it with its own band to warn about overlaps.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class NetworkList
    {
        /// <summary>
        /// One row per station, this station's own row included.
        /// </summary>
        public static List<VariablesNetworkRecord> Networklist = new List<VariablesNetworkRecord>();
    }
}
