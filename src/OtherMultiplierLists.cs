/*
 * Holds one shared, initially empty list of strings that any code can fill or read.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    class OtherMultiplierLists
    {
        public static List<string> OtherMultipliers160 = new List<string>();
    }
}
