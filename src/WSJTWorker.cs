/*
 * WSJT-X link. Listens on WSJT-X's UDP port (WSJTip/WSJTport) for decodes and colors them:
 * dupes, and calls from countries, states or grids not yet worked in the alert scope that
 * Variables.NewAlertSetting picks. The worked lists behind those colors are rebuilt from the log
 * by Reindex and extended by EnterEvent after each contact. The options and colors are saved
 * with the main settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Sockets;

namespace ZalleDor
{
    public class WSJTWorker
    {
        #region Settings
        public static bool WSJTEnabled = false;
        public static string WSJTip = "127.0.0.1";
        public static int WSJTport = 2237;
        public static bool WSJTcolorDupes = true;
        public static bool WSJTcolorNewStates = true;
        public static bool WSJTcolorNewCountries = true;
        public static bool WSJTcolorNewGrids = true;
        public static bool WSJTColorWatchList = true;
        public static bool WSJTSpeakDecodedWatchList = false;
        // When true a call worked on FT8 is still new on FT4; otherwise dupes go by mode group.
        public static bool DupesAreDigitalModeSpecific = true;

        public static Color DupeForecolor = Color.DimGray;
        public static Color DupeBackcolor = Color.Gainsboro;
        public static Color CountryForecolor = Color.White;
        public static Color CountryBackcolor = Color.Red;
        public static Color StateForecolor = Color.Black;
        public static Color StateBackcolor = Color.Yellow;
        public static Color GridForecolor = Color.Black;
        public static Color GridBackcolor = Color.LightGreen;
        public static Color WatchlistForecolor = Color.White;
        public static Color WatchlistBackcolor = Color.Blue;
        #endregion

        #region State
        private static UdpClient udpClient = null;

        private static readonly object indexLock = new object();
        private static readonly HashSet<string> workedCalls = new HashSet<string>();
        private static readonly HashSet<string> workedCountries = new HashSet<string>();
        private static readonly HashSet<string> workedStates = new HashSet<string>();
        private static readonly HashSet<string> workedGrids = new HashSet<string>();
        #endregion

        #region Listening
        public static void StartListening(int port, string ip)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Closes the UDP listener. Safe to call when not listening.
        /// </summary>
        public static void StopListening()
        {
            if (udpClient == null)
            {
                return;
            }
            UdpClient u = udpClient;
            udpClient = null;
            u.Close();
        }
        #endregion

        #region Worked Index
        /// <summary>
        /// Rebuilds the worked lists from the whole log, after the log, an edit or the alert
        /// scope has changed.
        /// </summary>
        public static void Reindex()
        {
            lock (indexLock)
            {
                workedCalls.Clear();
                workedCountries.Clear();
                workedStates.Clear();
                workedGrids.Clear();
                foreach (VariablesQSORecord q in QSOList.QSOlist)
                {
                    AddToIndex(q);
                }
            }
        }

        /// <summary>
        /// Adds the contact just logged (the last in the log) to the worked lists.
        /// </summary>
        public static void EnterEvent()
        {
            if (QSOList.QSOlist.Count == 0)
            {
                return;
            }
            lock (indexLock)
            {
                AddToIndex(QSOList.QSOlist[QSOList.QSOlist.Count - 1]);
            }
        }

        private static void AddToIndex(VariablesQSORecord q)
        {
            string band = q.fldBand ?? "";
            string mode = q.fldMode ?? "";
            string dupeMode = DupesAreDigitalModeSpecific ? mode.ToUpper() : RigInterface.PH_CWorDig(mode);
            workedCalls.Add((q.fldCall ?? "").ToUpper() + "|" + band + "|" + dupeMode);

            string scope = AlertScope(band, mode);
            if (!string.IsNullOrEmpty(q.fldCountryWorked))
            {
                workedCountries.Add(q.fldCountryWorked.ToUpper() + scope);
            }
            if (!string.IsNullOrEmpty(q.fldState))
            {
                workedStates.Add(q.fldState.ToUpper() + scope);
            }
            // Decodes carry 4-character grids, so only the square is kept.
            if (!string.IsNullOrEmpty(q.fldGridR) && q.fldGridR.Length >= 4)
            {
                workedGrids.Add(q.fldGridR.Substring(0, 4).ToUpper() + scope);
            }
        }

        /// <summary>
        /// Key suffix for the alert scope: 2 by band, 3 by mode group, 4 by both, else none.
        /// </summary>
        private static string AlertScope(string band, string mode)
        {
            switch (Variables.NewAlertSetting)
            {
                case 2:
                    return "|" + band;
                case 3:
                    return "|" + RigInterface.PH_CWorDig(mode);
                case 4:
                    return "|" + band + "|" + RigInterface.PH_CWorDig(mode);
                default:
                    return "";
            }
        }
        #endregion
    }
}
