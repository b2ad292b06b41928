/*
 * One station of the logging network in NetworkList: its name and the band it is on.
 */
namespace ZalleDor
{
    public class VariablesNetworkRecord
    {
        public string fldStationName = "";
        public string fldBand = "";
    }
}
