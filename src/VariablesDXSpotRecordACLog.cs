/*
 * One DX cluster spot as parsed from the cluster line and completed from the country list.
 */
using System;

namespace ZalleDor
{
    public class VariablesDXSpotRecordACLog
    {
        // Text fields start empty, not null: the zones are not set by the spot parser but are
        // still handed to the spot filter.
        public string dxCall = "";
        // MHz, as text with four decimals.
        public string dxFrequency = "";
        public string dxBand = "";
        public string dxMode = "";
        public string dxComments = "";
        // The spotting station.
        public string dxFrom = "";
        // Country name, with " - " and the state added for USA spots.
        public string dxQTH = "";
        public string dxPrefix = "";
        public string dxContinent = "";
        public string dxCQZone = "";
        public string dxITUZone = "";
        public string dxBearing = "";
        public string dxDistance = "";
        // Worked status against the log, such as "New!" or "Confirmed".
        public string dxStatus = "";
        // The time text the cluster sent with the spot.
        public string dxDateTime2 = "";
        // When the spot arrived here.
        public DateTime dxDateTimeUTC;
    }
}
