/*
 * WSJT-X link. Listens on WSJT-X's UDP port (WSJTip/WSJTport) for decodes and colors them:
 * dupes, and calls from countries, states or grids not yet worked in the alert scope that
 * Variables.NewAlertSetting picks. The worked lists behind those colors are rebuilt from the log
 * by Reindex and extended by EnterEvent after each contact. The options and colors are saved
 * with the main settings. A contact WSJT-X logs is put in the entry fields and logged as the
 * Enter key logs it. WSJT-X's messages are Qt data streams: big-endian numbers, text as a
 * 32-bit byte count and UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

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
        public delegate void NewDecodeHandler(string time, int snr, double deltaTime, uint deltaFrequency, string message);

        /// <summary>
        /// A decode from WSJT-X, raised on the listening thread.
        /// </summary>
        public static event NewDecodeHandler NewDecode;

        // Dial frequency (MHz) and mode from WSJT-X's last status; decodes carry neither.
        public static string DialFrequency = "";
        public static string DialMode = "FT8";

        private const uint Magic = 0xadbccbda;

        private static UdpClient udpClient = null;

        private static readonly object indexLock = new object();
        private static readonly HashSet<string> workedCalls = new HashSet<string>();
        private static readonly HashSet<string> workedCountries = new HashSet<string>();
        private static readonly HashSet<string> workedStates = new HashSet<string>();
        private static readonly HashSet<string> workedGrids = new HashSet<string>();
        #endregion

        #region Listening
        /// <summary>
        /// Listens on the port WSJT-X sends to; a multicast address is joined. The messages are
        /// read on their own thread.
        /// </summary>
        public static void StartListening(int port, string ip)
        {
            try
            {
                StopListening();
                // The log is open by now; the decode colors start from what it holds.
                Reindex();
                UdpClient u = new UdpClient();
                u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                u.Client.Bind(new IPEndPoint(IPAddress.Any, port));
                IPAddress address;
                if (IPAddress.TryParse(ip, out address) && address.AddressFamily == AddressFamily.InterNetwork && (address.GetAddressBytes()[0] & 0xF0) == 224)
                {
                    u.JoinMulticastGroup(address);
                }
                udpClient = u;
                Thread listening = new Thread(() => Listen(u));
                listening.IsBackground = true;
                listening.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error listening for WSJT-X on " + ip + ":" + port + ".\r\n\r\n" + ex.Message, "Error Starting WSJT-X Link", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static void Listen(UdpClient u)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    byte[] datagram = u.Receive(ref from);
                    try
                    {
                        ReadMessage(datagram);
                    }
                    catch (Exception)
                    {
                        // A datagram that is not a whole WSJT-X message is passed over.
                    }
                }
            }
            catch (Exception)
            {
                // StopListening closed the socket.
            }
        }

        /// <summary>
        /// Header: magic, schema, type, client id. Types read: 1 status, 2 decode, 5 QSO logged.
        /// </summary>
        private static void ReadMessage(byte[] d)
        {
            int at = 0;
            if (ReadUInt32(d, ref at) != Magic)
            {
                return;
            }
            ReadUInt32(d, ref at);
            uint type = ReadUInt32(d, ref at);
            ReadText(d, ref at);
            if (type == 1)
            {
                DialFrequency = (ReadUInt64(d, ref at) / 1000000.0).ToString("0.000###", CultureInfo.CurrentCulture);
                DialMode = ReadText(d, ref at);
            }
            else if (type == 2)
            {
                at++;
                uint ms = ReadUInt32(d, ref at);
                int snr = (int)ReadUInt32(d, ref at);
                double deltaTime = BitConverter.Int64BitsToDouble((long)ReadUInt64(d, ref at));
                uint deltaFrequency = ReadUInt32(d, ref at);
                ReadText(d, ref at);
                string message = ReadText(d, ref at);
                string time = TimeSpan.FromMilliseconds(ms).ToString("hhmmss");
                if (WSJTSpeakDecodedWatchList && WatchList.SearchWatchListBool(CallOfDecode(message)))
                {
                    new SpeakText().SpeakASynchronously(CallOfDecode(message));
                }
                NewDecode?.Invoke(time, snr, deltaTime, deltaFrequency, message);
            }
            else if (type == 5)
            {
                DateTime off = ReadDateTime(d, ref at);
                string call = ReadText(d, ref at);
                string grid = ReadText(d, ref at);
                double mhz = ReadUInt64(d, ref at) / 1000000.0;
                string mode = ReadText(d, ref at);
                string rstSent = ReadText(d, ref at);
                string rstReceived = ReadText(d, ref at);
                string power = ReadText(d, ref at);
                string comments = ReadText(d, ref at);
                string name = ReadText(d, ref at);
                DateTime on = ReadDateTime(d, ref at);
                EnterLoggedContact(call, grid, mhz, mode, rstSent, rstReceived, power, comments, name, on);
            }
        }

        /// <summary>
        /// Fills the entry fields as an operator would, leaves the call field so its look-ups
        /// run, then logs the entry as the Enter key does.
        /// </summary>
        private static void EnterLoggedContact(string call, string grid, double mhz, string mode, string rstSent, string rstReceived, string power, string comments, string name, DateTime on)
        {
            N3FJPTCP.FormAction("<CMD><CLEAR></CMD>");
            SetField("txtEntryCall", call);
            N3FJPTCP.FormAction("<CMD><CALLTAB></CMD>");
            SetField("txtEntryDate", on.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
            SetField("txtEntryTimeOn", on.ToString("HH:mm", CultureInfo.InvariantCulture));
            SetField("txtEntryFrequency", mhz.ToString("0.000###", CultureInfo.CurrentCulture));
            SetField("txtEntryBand", BandSectionStateLookup.BandFromFrequency(mhz.ToString(CultureInfo.CurrentCulture)));
            SetField("txtEntryMode", mode);
            SetField("txtEntryRSTS", rstSent);
            SetField("txtEntryRSTR", rstReceived);
            SetField("txtEntryGrid", grid);
            SetField("txtEntryPower", power);
            SetField("txtEntryNameR", name);
            SetField("txtEntryComments", comments);
            N3FJPTCP.FormAction("<CMD><ENTER></CMD>");
        }

        // WSJT-X leaves a field it does not know empty; the field then keeps what the call's
        // look-ups put there.
        private static void SetField(string field, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                N3FJPTCP.FormAction("<CMD><" + field.ToUpper() + "><VALUE>" + value + "</VALUE></CMD>");
            }
        }

        private static uint ReadUInt32(byte[] d, ref int at)
        {
            uint v = (uint)(d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]);
            at += 4;
            return v;
        }

        private static ulong ReadUInt64(byte[] d, ref int at)
        {
            ulong high = ReadUInt32(d, ref at);
            return high << 32 | ReadUInt32(d, ref at);
        }

        // 0xffffffff is Qt's null text.
        private static string ReadText(byte[] d, ref int at)
        {
            uint length = ReadUInt32(d, ref at);
            if (length == 0xffffffff)
            {
                return "";
            }
            if (at + length > d.Length)
            {
                throw new FormatException("Text runs past the end of the message.");
            }
            string text = Encoding.UTF8.GetString(d, at, (int)length);
            at += (int)length;
            return text;
        }

        // Julian day, milliseconds since midnight, time spec (2 adds an offset in seconds).
        private static DateTime ReadDateTime(byte[] d, ref int at)
        {
            long julianDay = (long)ReadUInt64(d, ref at);
            uint ms = ReadUInt32(d, ref at);
            byte spec = d[at++];
            if (spec == 2)
            {
                at += 4;
            }
            return new DateTime(1970, 1, 1).AddDays(julianDay - 2440588).AddMilliseconds(ms);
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

        #region Decode Colors
        /// <summary>
        /// The station a decode is from: the call after CQ (and after a word such as DX or NA), or
        /// the second word of a reply.
        /// </summary>
        public static string CallOfDecode(string message)
        {
            string[] words = message.Trim().ToUpper().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1 && words[0] == "CQ")
            {
                if (words.Length > 2 && !HasDigit(words[1]))
                {
                    return words[2];
                }
                return words[1];
            }
            return words.Length > 1 ? words[1] : "";
        }

        /// <summary>
        /// The 4-character grid a decode ends with ("CQ K1ABC FN42"), or "" ("RR73" is none).
        /// </summary>
        public static string GridOfDecode(string message)
        {
            string[] words = message.Trim().ToUpper().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string last = words.Length > 0 ? words[words.Length - 1] : "";
            return last.Length == 4 && last != "RR73" && char.IsLetter(last[0]) && char.IsLetter(last[1]) && char.IsDigit(last[2]) && char.IsDigit(last[3]) ? last : "";
        }

        private static bool HasDigit(string word)
        {
            foreach (char c in word)
            {
                if (char.IsDigit(c))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The colors of a decode, by the options: a dupe on this band and mode, a call on the
        /// watch list, a new country, state or grid in the alert scope. False leaves the line in
        /// the list's own colors.
        /// </summary>
        public static bool DecodeColors(string message, out Color fore, out Color back)
        {
            fore = Color.Empty;
            back = Color.Empty;
            string call = CallOfDecode(message);
            if (call.Length < 3)
            {
                return false;
            }
            string band = BandSectionStateLookup.BandFromFrequency(DialFrequency);
            string grid = GridOfDecode(message);
            string scope = AlertScope(band, DialMode);
            int index = 0;
            int prefixLength = 0;
            byte found = 0;
            CountryList.CountryLookup(call, CountryList.countryPrefix, CountryList.countryCounter, ref index, ref prefixLength, ref found);
            string country = found == 1 ? CountryList.countryName[index] : "";
            string state = DXFiltering.GetStateFromCall(call);
            string dupeMode = DupesAreDigitalModeSpecific ? DialMode.ToUpper() : RigInterface.PH_CWorDig(DialMode);
            lock (indexLock)
            {
                if (WSJTcolorDupes && workedCalls.Contains(call + "|" + band + "|" + dupeMode))
                {
                    fore = DupeForecolor; back = DupeBackcolor;
                }
                else if (WSJTColorWatchList && WatchList.SearchWatchListBool(call))
                {
                    fore = WatchlistForecolor; back = WatchlistBackcolor;
                }
                else if (WSJTcolorNewCountries && country.Length > 0 && !workedCountries.Contains(country.ToUpper() + scope))
                {
                    fore = CountryForecolor; back = CountryBackcolor;
                }
                else if (WSJTcolorNewStates && state.Length > 0 && !workedStates.Contains(state.ToUpper() + scope))
                {
                    fore = StateForecolor; back = StateBackcolor;
                }
                else if (WSJTcolorNewGrids && grid.Length > 0 && !workedGrids.Contains(grid + scope))
                {
                    fore = GridForecolor; back = GridBackcolor;
                }
            }
            return back != Color.Empty;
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
