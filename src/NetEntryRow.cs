/*
 * Settings of the net manager (read from NetManagerSettings.xml on start) and the flag that tells
 * Form1 to reload the log after a net session changed it.
 */
namespace ZalleDor
{
    public class NetEntryRow
    {
        public static string NetName = "";
        public static string Band = "";
        public static string Mode = "";
        public static string Frequency = "";
        public static string Power = "";
        public static bool FullReport = false;
        public static bool NameToComments = false;
        // The loader turns any value below 2 into 30, the number of members shown by default.
        public static int NumberOfRows = 30;
        public static bool NeedToOpen = false;
    }
}
