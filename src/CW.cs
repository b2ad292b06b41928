/*
 * CW keyer. Holds the F-key messages (F1String..F11String, with macros filled from CallField and
 * RSTSentField), the keying option (0 off, 1 DTR, 2 RTS on a serial port, 3 Winkeyer, 4 rig
 * interface), speed and repeat settings, and the serial port used for DTR/RTS keying.
 * Settings come from CWSettings.xml in the settings folder.
 */
using System;
using System.IO.Ports;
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
        public static void SendBuffer(string message, Label l)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ends the message being sent: the buffer is dropped and a DTR/RTS key line released.
        /// </summary>
        public static void StopSendingNow()
        {
            processingCWBuffer = false;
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

        public static void APIProcessCWCommands(string message)
        {
            throw new NotImplementedException();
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

        public static void TuningKeyDown()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Speed
        /// <summary>
        /// Lowers the speed by step words per minute, not below 5.
        /// </summary>
        public static void CWSpeedSlower(int step)
        {
            WordsPerMinute = Math.Max(5, WordsPerMinute - step);
        }

        /// <summary>
        /// Raises the speed by step words per minute, not above 60.
        /// </summary>
        public static void CWSpeedFaster(int step)
        {
            WordsPerMinute = Math.Min(60, WordsPerMinute + step);
        }
        #endregion
    }
}
