/*
 * ADIF submode-to-mode pairs (e.g. USB belongs to SSB, FT4 to MFSK), loaded from SubModeList.txt
 * by ADIF.LoadSubModeList. An export that meets a logged mode found here as a submode writes the
 * pair's MODE and SUBMODE fields instead of MODE alone.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    internal class SubModetoModeList
    {
        #region Fields
        public string SubMode = "";
        public string Mode = "";

        // Empty until first needed; the users load it when they find it empty.
        public static List<SubModetoModeList> SubModeToModelist = new List<SubModetoModeList>();
        #endregion
    }
}
