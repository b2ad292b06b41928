/*
 * The program's own call data lookup (Settings > Callbook > ACLog Calldata). CallDataEnabled is
 * the menu choice; Form1 only calls LookupCall while it is set.
 */
using System;

namespace ZalleDor
{
    class CallData
    {
        public static bool CallDataEnabled = false;

        #region Lookup Call
        /// <summary>
        /// Fills name, grid and address for the call (in the given worked country) and returns
        /// true when found.
        /// </summary>
        public static bool LookupCall(string callsign, string countryWorked, ref string tFirstName, ref string tLastName,
            ref string tNickName, ref string tSuffix, ref string tGrid, ref string tAddress, ref string tCity, ref string tState,
            ref string tCountry)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
