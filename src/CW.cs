/*
 * CW keyer. Holds the F-key messages (F1String..F11String, with macros filled from CallField and
 * RSTSentField), the keying option (0 off, 1 DTR, 2 RTS on a serial port, 3 Winkeyer, 4 rig
 * interface), speed and repeat settings, and the serial port used for DTR/RTS keying.
 * Settings come from CWSettings.xml in the settings folder.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;

namespace ZalleDor
{
    public class CW
    {
        #region Settings
        public static int KeyingOption = 0;
        public static string comPortName = null;
        public static int WordsPerMinute = 25;
        // Seconds between repeats of the F1 message.
        public static double RepeatDelay = 2.0;
        public static bool ShowMiniOnStartup = false;
        public static string F1String = "";
        public static string F2String = "";
        public static string F3String = "";
        public static string F4String = "";
        public static string F5String = "";
        public static string F6String = "";
        public static string F7String = "";
        public static string F8String = "";
        public static string F9String = "";
        public static string F10String = "";
        public static string F11String = "";
        #endregion

        #region State
        public static SerialPort comPort = new SerialPort();
        // Text of the call and RST sent fields, for the message macros.
        public static string CallField = "";
        public static string RSTSentField = "";
        // Tab and Enter send F2 and F3 when on.
        public static bool GoAuto = false;
        public static bool RepeatOn = false;
        public static bool keyboardSending = false;
        public static bool processingCWBuffer = false;
        // Set when the message being sent should log the contact once it is finished.
        public static bool NeedToEnterContact = false;
        // 1 while the tune carrier is keyed down.
        public static int TuningKeydownState = 0;

        private static string winkeyEchoText = "";

        // Text waiting to be keyed on the DTR/RTS line, the number of the latest keying thread
        // (an older one stops) and the caller's thread, on which CompletedSending is raised.
        private static readonly StringBuilder sendText = new StringBuilder();
        private static int keyingGeneration = 0;
        private static SynchronizationContext senderContext = null;

        // Dots and dashes of each character the keyer sends; others are skipped.
        private static readonly Dictionary<char, string> morse = new Dictionary<char, string>
        {
            { 'A', ".-" }, { 'B', "-..." }, { 'C', "-.-." }, { 'D', "-.." }, { 'E', "." }, { 'F', "..-." },
            { 'G', "--." }, { 'H', "...." }, { 'I', ".." }, { 'J', ".---" }, { 'K', "-.-" }, { 'L', ".-.." },
            { 'M', "--" }, { 'N', "-." }, { 'O', "---" }, { 'P', ".--." }, { 'Q', "--.-" }, { 'R', ".-." },
            { 'S', "..." }, { 'T', "-" }, { 'U', "..-" }, { 'V', "...-" }, { 'W', ".--" }, { 'X', "-..-" },
            { 'Y', "-.--" }, { 'Z', "--.." }, { '0', "-----" }, { '1', ".----" }, { '2', "..---" },
            { '3', "...--" }, { '4', "....-" }, { '5', "....." }, { '6', "-...." }, { '7', "--..." },
            { '8', "---.." }, { '9', "----." }, { '/', "-..-." }, { '?', "..--.." }, { '.', ".-.-.-" },
            { ',', "--..--" }, { '=', "-...-" }, { '+', ".-.-." }, { '-', "-....-" }
        };
        #endregion

        #region Events
        public delegate void SendingComplete();
        public static event SendingComplete CompletedSending;
        #endregion

        #region Settings File
        /// <summary>
        /// Reads CWSettings.xml. A value missing from the file keeps its current setting.
        /// </summary>
        public static void LoadCWSettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(filePath);

                int.TryParse(pm.GetUserPerferences("KEYINGOPTION", KeyingOption.ToString()), out KeyingOption);
                string port = pm.GetUserPerferences("COMPORT", comPortName ?? "");
                // An empty entry means no port is chosen.
                comPortName = port.Length > 0 ? port : null;
                int.TryParse(pm.GetUserPerferences("WPM", WordsPerMinute.ToString()), out WordsPerMinute);
                double.TryParse(pm.GetUserPerferences("REPEATDELAY", RepeatDelay.ToString()), out RepeatDelay);
                bool.TryParse(pm.GetUserPerferences("SHOWMINI", ShowMiniOnStartup.ToString()), out ShowMiniOnStartup);
                F1String = pm.GetUserPerferences("F1", F1String);
                F2String = pm.GetUserPerferences("F2", F2String);
                F3String = pm.GetUserPerferences("F3", F3String);
                F4String = pm.GetUserPerferences("F4", F4String);
                F5String = pm.GetUserPerferences("F5", F5String);
                F6String = pm.GetUserPerferences("F6", F6String);
                F7String = pm.GetUserPerferences("F7", F7String);
                F8String = pm.GetUserPerferences("F8", F8String);
                F9String = pm.GetUserPerferences("F9", F9String);
                F10String = pm.GetUserPerferences("F10", F10String);
                F11String = pm.GetUserPerferences("F11", F11String);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading CW settings.\r\n\r\n" + ex.Message, "Error Loading CW Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Port
        /// <summary>
        /// Opens the keying port for DTR (1) or RTS (2) keying with both lines released.
        /// </summary>
        public static void OpenPort()
        {
            if (comPort.IsOpen || comPortName == null || KeyingOption < 1 || KeyingOption > 2)
            {
                return;
            }
            try
            {
                comPort.PortName = comPortName;
                comPort.Open();
                comPort.DtrEnable = false;
                comPort.RtsEnable = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening CW port " + comPortName + ".\r\n\r\n" + ex.Message, "Error Opening CW Port", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Releases the key lines and closes the port. Safe to call when it is not open.
        /// </summary>
        public static void ClosePort()
        {
            if (!comPort.IsOpen)
            {
                return;
            }
            try
            {
                comPort.DtrEnable = false;
                comPort.RtsEnable = false;
                comPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error closing CW port " + comPort.PortName + ".\r\n\r\n" + ex.Message, "Error Closing CW Port", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Sending
        /// <summary>
        /// Fills the message macros: * the call in the entry, # the RST sent; ! (log the contact
        /// when sent) is taken out.
        /// </summary>
        private static string FillMacros(string message)
        {
            return message.Replace("!", "").Replace("*", CallField.Trim().ToUpper()).Replace("#", RSTSentField.Trim());
        }

        /// <summary>
        /// Sends a message, or keyboard characters, with the macros filled: on the DTR or RTS
        /// line of the keying port (1, 2), through the Winkeyer (3), or as a rig command (4 and
        /// messages beginning "RI:"). With DTR/RTS keying a message holding ! logs the contact
        /// when it has been sent (CompletedSending); the Winkeyer's F-keys log it themselves.
        /// </summary>
        public static void SendBuffer(string message, Label l)
        {
            if ((message.Length > 2 && message.Substring(0, 3) == "RI:") || KeyingOption == 4)
            {
                APIProcessCWCommands(message);
                return;
            }
            string text = FillMacros(message);
            if (text.Length == 0)
            {
                return;
            }
            if (KeyingOption == 3)
            {
                if (Winkey.OpenWinkey())
                {
                    Winkey.SendText(text);
                }
                return;
            }
            if (KeyingOption != 1 && KeyingOption != 2)
            {
                return;
            }
            OpenPort();
            if (!comPort.IsOpen)
            {
                return;
            }
            if (message.IndexOf("!") > -1)
            {
                NeedToEnterContact = true;
            }
            if (!keyboardSending)
            {
                l.Text = text;
                l.Visible = true;
            }
            lock (sendText)
            {
                sendText.Append(text.ToUpper());
                if (processingCWBuffer)
                {
                    return;
                }
                processingCWBuffer = true;
            }
            senderContext = SynchronizationContext.Current;
            int generation = ++keyingGeneration;
            new Thread(() => KeyBuffer(generation)) { IsBackground = true, Name = "CW" }.Start();
        }

        /// <summary>
        /// Keys the waiting text character by character at WordsPerMinute (a dot is 1200/WPM ms)
        /// until it is empty, then raises CompletedSending; a stop ends it without the event.
        /// </summary>
        private static void KeyBuffer(int generation)
        {
            try
            {
                while (true)
                {
                    char c;
                    lock (sendText)
                    {
                        if (generation != keyingGeneration || !processingCWBuffer)
                        {
                            NeedToEnterContact = false;
                            return;
                        }
                        if (sendText.Length == 0)
                        {
                            processingCWBuffer = false;
                            break;
                        }
                        c = sendText[0];
                        sendText.Remove(0, 1);
                    }
                    int unit = 1200 / WordsPerMinute;
                    string code;
                    if (c == ' ')
                    {
                        // With the gap after the last character this makes the 7-unit word space.
                        Thread.Sleep(4 * unit);
                    }
                    else if (morse.TryGetValue(c, out code))
                    {
                        foreach (char element in code)
                        {
                            if (!processingCWBuffer)
                            {
                                break;
                            }
                            SetKeyLine(true);
                            Thread.Sleep(element == '-' ? 3 * unit : unit);
                            SetKeyLine(false);
                            Thread.Sleep(unit);
                        }
                        Thread.Sleep(2 * unit);
                    }
                }
            }
            catch (Exception ex)
            {
                processingCWBuffer = false;
                NeedToEnterContact = false;
                MessageBox.Show("Error keying CW on port " + comPortName + ".\r\n\r\n" + ex.Message, "Error Sending CW", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (senderContext != null)
            {
                senderContext.Post(delegate { CompletedSending?.Invoke(); }, null);
            }
            else
            {
                CompletedSending?.Invoke();
            }
        }

        private static void SetKeyLine(bool down)
        {
            // A port closed meanwhile (CW setup, mode change) has let its lines go.
            if (!comPort.IsOpen)
            {
                return;
            }
            if (KeyingOption == 1)
            {
                comPort.DtrEnable = down;
            }
            else
            {
                comPort.RtsEnable = down;
            }
        }

        /// <summary>
        /// Ends the message being sent: the buffer is dropped, the Winkeyer's emptied and a
        /// DTR/RTS key line released.
        /// </summary>
        public static void StopSendingNow()
        {
            processingCWBuffer = false;
            lock (sendText)
            {
                sendText.Clear();
            }
            Winkey.ClearBuffer();
            if (comPort.IsOpen && (KeyingOption == 1 || KeyingOption == 2))
            {
                try
                {
                    comPort.DtrEnable = false;
                    comPort.RtsEnable = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error releasing CW key line.\r\n\r\n" + ex.Message, "Error Stopping CW", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Sends a message to the rig's own keyer: the text after "RI:", macros filled, goes to
        /// the rig as its command (e.g. "RI:KY * 5NN;" on a rig that keys text given by KY).
        /// </summary>
        public static void APIProcessCWCommands(string message)
        {
            string command = message.Length > 2 && message.Substring(0, 3) == "RI:" ? message.Substring(3) : message;
            RigInterface.SendCustomCommand(FillMacros(command));
        }

        /// <summary>
        /// F-key messages that begin "RI:" go to the rig's own keyer when in CW mode with a polled
        /// rig. Returns true when the key was such a message and has been sent; F1 then repeats
        /// through the loop timer after RepeatDelay seconds.
        /// </summary>
        public static bool CWFKeyRigMessages(KeyEventArgs e, Label l, Timer loopTimer, Form f)
        {
            if (Variables.currentMode != "CW" || RigInterface.RigName == "None" || !RigInterface.PollingRig)
            {
                return false;
            }
            string message;
            switch (e.KeyCode)
            {
                case Keys.F1: message = F1String; break;
                case Keys.F2: message = F2String; break;
                case Keys.F3: message = F3String; break;
                case Keys.F4: message = F4String; break;
                case Keys.F5: message = F5String; break;
                case Keys.F6: message = F6String; break;
                case Keys.F7: message = F7String; break;
                case Keys.F8: message = F8String; break;
                case Keys.F9: message = F9String; break;
                case Keys.F10: message = F10String; break;
                case Keys.F11: message = F11String; break;
                default: return false;
            }
            if (message.Length < 3 || message.Substring(0, 3) != "RI:")
            {
                return false;
            }
            APIProcessCWCommands(message);
            if (e.KeyCode == Keys.F1 && RepeatDelay > 0)
            {
                RepeatOn = true;
                loopTimer.Interval = Convert.ToInt32(RepeatDelay * 1000);
                loopTimer.Enabled = true;
            }
            e.Handled = true;
            return true;
        }

        /// <summary>
        /// Shows the characters the Winkeyer echoes as it sends them, keeping the last 40.
        /// </summary>
        public static void DisplayWinkeyText(byte letter, Form f, Label l)
        {
            winkeyEchoText += ((char)letter).ToString();
            if (winkeyEchoText.Length > 40)
            {
                winkeyEchoText = winkeyEchoText.Substring(winkeyEchoText.Length - 40);
            }
            FormFunctions.SetControlVisibility(f, l, true);
            FormFunctions.SetTextToControl(f, l, winkeyEchoText, 0, true);
        }

        /// <summary>
        /// Ctrl+Shift+A: the first press holds the key down for tuning (DTR/RTS line or the
        /// Winkeyer's key-immediate), the next lets it up.
        /// </summary>
        public static void TuningKeyDown()
        {
            bool down = TuningKeydownState == 0;
            try
            {
                if (KeyingOption == 3)
                {
                    if (Winkey.OpenWinkey())
                    {
                        Winkey.KeyImmediate(down);
                        TuningKeydownState = down ? 1 : 0;
                    }
                    return;
                }
                OpenPort();
                if (comPort.IsOpen)
                {
                    SetKeyLine(down);
                }
                TuningKeydownState = down && comPort.IsOpen ? 1 : 0;
            }
            catch (Exception ex)
            {
                TuningKeydownState = 0;
                MessageBox.Show("Error keying CW on port " + comPortName + ".\r\n\r\n" + ex.Message, "Error Sending CW", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Speed
        /// <summary>
        /// Lowers the speed by step words per minute, not below 5.
        /// </summary>
        public static void CWSpeedSlower(int step)
        {
            WordsPerMinute = Math.Max(5, WordsPerMinute - step);
            Winkey.SetSpeed(WordsPerMinute);
        }

        /// <summary>
        /// Raises the speed by step words per minute, not above 60.
        /// </summary>
        public static void CWSpeedFaster(int step)
        {
            WordsPerMinute = Math.Min(60, WordsPerMinute + step);
            Winkey.SetSpeed(WordsPerMinute);
        }
        #endregion
    }
}
