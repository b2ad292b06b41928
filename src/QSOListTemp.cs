/*
 * The records the main list shows at the moment (the last few contacts, a search result, a
 * sorted view). Its count sizes the virtual ListView, so the list and the view change together.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class QSOListTemp
    {
        public static List<VariablesQSORecord> QSOlistTemp = new List<VariablesQSORecord>();
    }
}
