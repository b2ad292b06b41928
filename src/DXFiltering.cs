/*
 * DX spot handling shared by the main form, the band map and the separate spot window: the
 * filter and display options, the table of current spots (one entry per call and band, newest
 * last, counterSpot pointing at the newest), the conversion of SH/DX lines into the "DX de"
 * layout, and the call-to-state list that adds USA states to spots and to the State field.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZalleDor
{
    class DXFiltering
    {
        #region Options
        public static bool BlockDuplicates = false;

        public static bool DisplayUSAStatesDXSpots = false;

        public static bool HideHVButton = false;

        public static bool HideLoTWUsers = false;

        public static bool ItalicForNewMult = true;

        public static bool JumpToNextDXSpotOnEntry = false;

        public static bool PauseDXSpotsScrolling = false;

        // Settings set this to true when no settings file exists and never store it, so true is
        // also the value every later start must see.
        public static bool ReturnSubSegmentModesOnDXSpots = true;

        /// <summary>
        /// The separate spot window while it is open, otherwise null.
        /// </summary>
        public static Form SeparateDXForm = null;

        /// <summary>
        /// Bands ("20") and mode groups ("CW", "PH", "DIG") whose spots are not listed; set from
        /// DXSpottingSettings.xml.
        /// </summary>
        public static List<string> HiddenBands = new List<string>();
        public static List<string> HiddenModes = new List<string>();
        #endregion

        #region Band Map Click
        public delegate void CompletedClickingHandler();

        /// <summary>
        /// Raised after a spot was clicked on the band map and its call placed in the entry field.
        /// </summary>
        public static event CompletedClickingHandler CompletedClicking;

        /// <summary>
        /// Raised by the band map and the spot windows once they have filled the entry fields.
        /// </summary>
        public static void OnCompletedClicking()
        {
            if (CompletedClicking != null)
            {
                CompletedClicking();
            }
        }

        /// <summary>
        /// Works a spot clicked in the band map, the spot window or the notes list: call,
        /// frequency, band and mode go to the entry fields (a spot without a mode gets the one of
        /// its frequency), the rig is tuned where it is polled, and CompletedClicking lets the
        /// main form finish the entry.
        /// </summary>
        public static void WorkSpot(TextBox txtCall, TextBox txtFrequency, ComboBox cboBand, ComboBox cboMode, string call, string frequency, string mode)
        {
            double freq = 0;
            double.TryParse(frequency, out freq);
            if (mode.Length == 0 && freq > 0)
            {
                mode = RigInterface.DetermineMode(freq, "SSB", ReturnSubSegmentModesOnDXSpots);
                if (mode == "USB" || mode == "LSB")
                {
                    mode = "SSB";
                }
            }
            string band = BandSectionStateLookup.BandFromFrequency(frequency);
            txtCall.Text = call;
            txtFrequency.Text = frequency;
            cboBand.Text = band;
            cboMode.Text = mode;
            // The main form's band and mode change actions, run on CompletedClicking, take the
            // band and mode from these.
            if (band.Length > 0)
            {
                Variables.currentBand = band;
            }
            if (mode.Length > 0)
            {
                Variables.currentMode = RigInterface.PH_CWorDig(mode);
            }
            if (RigInterface.PollingRig && freq > 0)
            {
                RigInterface.ChangeFrequency(freq, true, false);
            }
            OnCompletedClicking();
        }
        #endregion

        #region Spot Table
        private const int MaxSpots = 500;
        private static readonly object SpotLock = new object();

        /// <summary>
        /// Index of the newest spot; -1 while the table is empty.
        /// </summary>
        public static int counterSpot = -1;

        public static string[] Call = new string[MaxSpots];
        public static string[] Prefix = new string[MaxSpots];
        public static string[] Frequency = new string[MaxSpots];
        public static DateTime[] TimeUTC = new DateTime[MaxSpots];
        public static string[] Status = new string[MaxSpots];
        public static string[] LoTW = new string[MaxSpots];
        public static string[] QTH = new string[MaxSpots];
        public static string[] Band = new string[MaxSpots];
        public static string[] Mode = new string[MaxSpots];

        /// <summary>
        /// Adds a spot as the newest entry. An older spot of the same call on the same band is
        /// replaced, and when the table is full the oldest spot is dropped.
        /// </summary>
        public static void AddDXSpotToArray(string call, string prefix, string frequency, DateTime timeUTC, string status,
            string lotw, string qth, string band, string mode)
        {
            lock (SpotLock)
            {
                for (int i = counterSpot; i > -1; i--)
                {
                    if (Call[i] == call && Band[i] == band)
                    {
                        RemoveSpotAt(i);
                    }
                }
                if (counterSpot == MaxSpots - 1)
                {
                    RemoveSpotAt(0);
                }

                counterSpot++;
                Call[counterSpot] = call;
                Prefix[counterSpot] = prefix;
                Frequency[counterSpot] = frequency;
                TimeUTC[counterSpot] = timeUTC;
                Status[counterSpot] = status;
                LoTW[counterSpot] = lotw;
                QTH[counterSpot] = qth;
                Band[counterSpot] = band;
                Mode[counterSpot] = mode;
            }
        }

        /// <summary>
        /// Drops the spots of a call, on the band of the given frequency (MHz); a frequency of 0
        /// drops the call's spots on every band.
        /// </summary>
        public static void RemoveSpotFromList(string call, double frequency)
        {
            string band = "";
            if (frequency > 0)
            {
                band = BandSectionStateLookup.BandFromFrequency(frequency.ToString());
            }
            lock (SpotLock)
            {
                for (int i = counterSpot; i > -1; i--)
                {
                    if (Call[i] == call && (frequency <= 0 || Band[i] == band))
                    {
                        RemoveSpotAt(i);
                    }
                }
            }
        }

        // Moves the later entries down one place so the table stays in age order.
        private static void RemoveSpotAt(int index)
        {
            int count = counterSpot - index;
            Array.Copy(Call, index + 1, Call, index, count);
            Array.Copy(Prefix, index + 1, Prefix, index, count);
            Array.Copy(Frequency, index + 1, Frequency, index, count);
            Array.Copy(TimeUTC, index + 1, TimeUTC, index, count);
            Array.Copy(Status, index + 1, Status, index, count);
            Array.Copy(LoTW, index + 1, LoTW, index, count);
            Array.Copy(QTH, index + 1, QTH, index, count);
            Array.Copy(Band, index + 1, Band, index, count);
            Array.Copy(Mode, index + 1, Mode, index, count);
            Call[counterSpot] = null;
            Frequency[counterSpot] = null;
            counterSpot--;
        }

        // The frequency (MHz) of the spot Ctrl+Shift+Z last went to, so the next press goes on
        // from there while the entry is empty.
        private static double lastJumpFrequency = 0;

        /// <summary>
        /// Goes to the spot above the frequency in the entry (or above the last spot gone to) on
        /// the current band, wrapping round to the lowest, and works it as a band map click does.
        /// With no spot on the band nothing changes.
        /// </summary>
        public static void JumpToNextSpot(Form f, TextBox txtCall, TextBox txtFrequency)
        {
            double current;
            if (!double.TryParse(txtFrequency.Text, out current))
            {
                current = lastJumpFrequency;
            }
            int next = -1;
            int lowest = -1;
            double nextFreq = double.MaxValue;
            double lowestFreq = double.MaxValue;
            string call;
            string frequency;
            string mode;
            lock (SpotLock)
            {
                for (int i = 0; i <= counterSpot; i++)
                {
                    double freq;
                    if (Band[i] != Variables.currentBand || !double.TryParse(Frequency[i], out freq))
                    {
                        continue;
                    }
                    if (freq < lowestFreq)
                    {
                        lowest = i;
                        lowestFreq = freq;
                    }
                    if (freq > current + 0.00005 && freq < nextFreq)
                    {
                        next = i;
                        nextFreq = freq;
                    }
                }
                if (next == -1)
                {
                    next = lowest;
                    nextFreq = lowestFreq;
                }
                if (next == -1)
                {
                    return;
                }
                call = Call[next];
                frequency = Frequency[next];
                mode = Mode[next] ?? "";
            }
            lastJumpFrequency = nextFreq;
            // The band and mode boxes of the form are worked as a band map click fills them.
            Control[] band = f.Controls.Find("txtEntryBand", true);
            Control[] modeBox = f.Controls.Find("txtEntryMode", true);
            if (band.Length > 0 && modeBox.Length > 0)
            {
                WorkSpot(txtCall, txtFrequency, (ComboBox)band[0], (ComboBox)modeBox[0], call, frequency, mode);
            }
        }

        /// <summary>
        /// Whether a spot is listed: not when its band or its mode group is filtered out, nor,
        /// with BlockDuplicates, when the call is already in the log on that band and mode group.
        /// The continent filter is applied before this, by the caller.
        /// </summary>
        public static bool PassFilter(DateTime dxDateTimeUTC, string dxCall, string dxFrequency, string dxQTH, string dxStatus,
            string dxComments, string dxFrom, string dxPrefix, string dxDateTime2, string dxContinent, string dxBearing,
            string dxDistance, string dxCQZone, string dxITUZone, string dxBand, string dxMode)
        {
            if (dxBand.Length > 0 && HiddenBands.Contains(dxBand))
            {
                return false;
            }
            string group = RigInterface.PH_CWorDig(dxMode);
            if (group.Length > 0 && HiddenModes.Contains(group))
            {
                return false;
            }
            if (BlockDuplicates && QSOList.QSOlist.Find(c => c.fldCall.ToUpper() == dxCall.ToUpper() && c.fldBand == dxBand && RigInterface.PH_CWorDig(c.fldMode) == group) != null)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Convert SH/DX To DX
        // "  14025.0  K1ABC       12-Jan-2024 1234Z  comment   <W1XYZ>": frequency, call, date,
        // time, comment and spotter.
        private static readonly Regex ShowDXLine = new Regex(@"^\s*(\d+\.\d+)\s+(\S+)\s+\d{1,2}-\w{3}-\d{4}\s+(\d{4}Z)\s*(.*?)\s*<([^>]+)>\s*$");

        /// <summary>
        /// Rewrites a SH/DX line in the "DX de" column layout the spot parser reads: spotter and
        /// colon, frequency ending at column 24, call at 26, comment at 39 and time at 70. Any
        /// other line comes back unchanged.
        /// </summary>
        public static string ConvertShowDXToDX(string t)
        {
            Match m = ShowDXLine.Match(t);
            if (!m.Success)
            {
                return t;
            }

            string spotter = m.Groups[5].Value;
            string head = "DX de " + spotter + ":";
            // A long spotter call is cut so the frequency still fits before column 25.
            if (head.Length > 16)
            {
                head = "DX de " + spotter.Substring(0, 9) + ":";
            }
            string comment = m.Groups[4].Value;
            if (comment.Length > 30)
            {
                comment = comment.Substring(0, 30);
            }
            return head + m.Groups[1].Value.PadLeft(25 - head.Length) + " " + m.Groups[2].Value.PadRight(13) + comment.PadRight(31) + m.Groups[3].Value;
        }
        #endregion

        #region Call State List
        private const string CallStateListURL = "https://www.contactlog.example/downloads/CallStateList.txt";

        /// <summary>
        /// USA call to state abbreviation, from CallStateList.txt ("CALL|ST" per line).
        /// </summary>
        public static Dictionary<string, string> CallStateList = new Dictionary<string, string>();

        private static string CallStateListFile()
        {
            return MainWorker.userPathShared + "\\CallStateList.txt";
        }

        /// <summary>
        /// Downloads the list when the server's copy has changed since the last download or no
        /// copy is on disk.
        /// </summary>
        public static void CheckForNewCallStateList()
        {
            try
            {
                string lastUpdated = WebData.DetermineWhenLastUpdated(CallStateListURL, "ISO-8859-1", false, "");
                if (lastUpdated != Variables.LastCallStateListDownloadDate || !ApplicationPath.FileExists(CallStateListFile()))
                {
                    string list = WebData.GetWebDataString(CallStateListURL, "ISO-8859-1", false, 200000);
                    FileFunctions.WriteAsciiFile(list, CallStateListFile(), true);
                    Variables.LastCallStateListDownloadDate = lastUpdated;
                }
            }
            catch (Exception)
            {
                // Offline or server down: the list already on disk stays in use and the check is
                // made again at the next start.
            }
        }

        /// <summary>
        /// Reads the list from disk; without the file the list is empty and no states are added.
        /// </summary>
        public static void LoadCallStateListFile()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            if (ApplicationPath.FileExists(CallStateListFile()))
            {
                foreach (string line in FileFunctions.ReadAsciiFile(CallStateListFile(), true))
                {
                    string[] s = line.Split('|');
                    if (s.Length > 1 && s[0].Trim().Length > 0)
                    {
                        list[s[0].Trim().ToUpper()] = s[1].Trim().ToUpper();
                    }
                }
            }
            // Swapped in whole, so a spot being rated meanwhile sees either the old or the new list.
            CallStateList = list;
        }

        /// <summary>
        /// Returns the state of a USA call, or "". A portable call such as K1ABC/4 or W4/K1ABC is
        /// looked up by its longest part.
        /// </summary>
        public static string GetStateFromCall(string call)
        {
            string baseCall = "";
            foreach (string part in call.Trim().ToUpper().Split('/'))
            {
                if (part.Length > baseCall.Length)
                {
                    baseCall = part;
                }
            }
            string state;
            if (CallStateList.TryGetValue(baseCall, out state))
            {
                return state;
            }
            return "";
        }

        /// <summary>
        /// Turning the state display on fetches and loads the list if needed.
        /// </summary>
        public static void DisplayUSAStatesDXSpotsMenuClick()
        {
            if (DisplayUSAStatesDXSpots)
            {
                CheckForNewCallStateList();
                LoadCallStateListFile();
            }
        }
        #endregion

        #region State Status
        /// <summary>
        /// Rates a USA state the way spots are rated by country: 0 not worked, 1 worked but not
        /// confirmed (QSLR "Y"), 2 confirmed. The alert setting chooses the match: 1 state only,
        /// 2 state and band, 3 state and mode, 4 state, band and mode; without a mode, 3 and 4 fall
        /// back to state and band. With sub-segment modes the logged mode must match exactly,
        /// otherwise CW, phone and digital are compared.
        /// </summary>
        public static int StateStatus(string state, int NewAlertSetting, bool SubSegmentModes, string band, string mode)
        {
            bool matchBand = NewAlertSetting == 2 || NewAlertSetting == 4 || (mode.Length == 0 && NewAlertSetting > 2);
            bool matchMode = NewAlertSetting > 2 && mode.Length > 0;

            Predicate<VariablesQSORecord> worked = delegate (VariablesQSORecord c)
            {
                return c.fldCountryWorked.ToUpper() == "USA" && c.fldState.ToUpper() == state.ToUpper()
                    && (!matchBand || c.fldBand == band)
                    && (!matchMode || (SubSegmentModes ? c.fldMode == mode : RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(mode)));
            };

            if (QSOList.QSOlist.Find(worked) == null)
            {
                return 0;
            }
            if (QSOList.QSOlist.Find(c => worked(c) && c.fldQSLR == "Y") != null)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// The spot status text for a StateStatus value, as the spot list shows it.
        /// </summary>
        public static string StateStringStatus(int status)
        {
            if (status == 0)
            {
                return "New!";
            }
            if (status == 1)
            {
                return "Unconfirmed!";
            }
            return "Confirmed";
        }
        #endregion
    }
}
