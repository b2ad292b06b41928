/*
 * Holds a process-wide static list of state records, each pairing a state name with latitude and
 * longitude.
 */
using System.Collections.Generic;
using System.Speech.Synthesis;
using System.Media;

namespace ZalleDor
{
    public class StateList
    {
        public static List<VariablesStateRecords> Statelist = new List<VariablesStateRecords>();
    }

    public class VariablesStateRecords
    {
        public string state;
        public double lng;
        public double lat;
    }
}
