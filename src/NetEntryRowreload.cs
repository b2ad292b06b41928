/*
 * Holds one entry row as plain public string fields with no logic; unset fields stay null.
 */
namespace ZalleDor
{
    public class NetEntryRowreload
    {
        public string call;
        public string timeon;
        public string RSTS;
        public string RSTR;
        public string NameR;
        public string State;
        public string CountryWorked;
        public string Comments;
        public string Order;
    }
}
