/*
 * Rig control through OmniRig. The settings (which OmniRig rig, how often to poll, what the rig
 * may hand back to the entry fields) are static, as are the last polled frequency and the
 * commands that tune and key the rig. Form1 holds one instance (RFI): opening its port starts
 * a polling timer that raises FrequencyData with the rig's frequency and mode text.
 * Also holds the mode helpers: PH_CWorDig groups a mode, DetermineMode reads a mode from a
 * frequency.
 */
using System;
using System.Media;
using System.Windows.Forms;

namespace ZalleDor
{
    public class RigInterface
    {
        #region Settings
        // "None", "OmniRig Rig1" or "OmniRig Rig2".
        public static string RigName = "None";
        public static int PollingInterval = 500;
        public static bool ReturnFrequency = true;
        public static bool ReturnMode = true;
        public static bool ChangeRigWhenChangingBandFromSoftware = false;
        public static bool EnableCtrlKeyTuning = false;
        #endregion

        #region State
        public static bool PollingRig = false;
        // Set while a spot's frequency is being put in the entry fields, so polled values do not
        // overwrite it.
        public static bool TemporarilyDisableRigInterface = false;
        public static bool TransmittingNowToggle = false;
        // Last polled frequency, in MHz and as the text shown on the form.
        public static double numFrequency = 0;
        public static string strFrequency = "";

        private static OmniRigX.RigX rig = null;
        private Timer pollTimer = null;
        #endregion

        #region Events
        public delegate void FrequencyDataHandler(string frequency, string mode);
        public event FrequencyDataHandler FrequencyData;
        #endregion

        #region Settings Files
        /// <summary>
        /// Puts every rig setting back to its default (no rig), so a profile without
        /// RigSettings.xml starts with rig control off.
        /// </summary>
        public static void LoadRigSettings()
        {
            RigName = "None";
            PollingInterval = 500;
            ReturnFrequency = true;
            ReturnMode = true;
            ChangeRigWhenChangingBandFromSoftware = false;
            EnableCtrlKeyTuning = false;
        }

        /// <summary>
        /// Reads the rig settings file. A value missing from the file keeps its current setting.
        /// </summary>
        public static void LoadRigInterfaceSettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(filePath);

                RigName = pm.GetUserPerferences("RIGNAME", RigName);
                if (RigName.Length == 0)
                {
                    RigName = "None";
                }
                int.TryParse(pm.GetUserPerferences("POLLINGINTERVAL", PollingInterval.ToString()), out PollingInterval);
                // Polling much faster than this only floods OmniRig, so a smaller value falls back
                // to the default.
                if (PollingInterval < 50)
                {
                    PollingInterval = 500;
                }
                bool.TryParse(pm.GetUserPerferences("RETURNFREQUENCY", ReturnFrequency.ToString()), out ReturnFrequency);
                bool.TryParse(pm.GetUserPerferences("RETURNMODE", ReturnMode.ToString()), out ReturnMode);
                bool.TryParse(pm.GetUserPerferences("CHANGERIGWITHBAND", ChangeRigWhenChangingBandFromSoftware.ToString()), out ChangeRigWhenChangingBandFromSoftware);
                bool.TryParse(pm.GetUserPerferences("CTRLKEYTUNING", EnableCtrlKeyTuning.ToString()), out EnableCtrlKeyTuning);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading rig interface settings.\r\n\r\n" + ex.Message, "Error Loading Rig Interface Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Writes the rig settings under the keys LoadRigInterfaceSettings reads.
        /// </summary>
        public static void SaveRigInterfaceSettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.UpdateUserPreferences("RIGNAME", RigName);
                pm.UpdateUserPreferences("POLLINGINTERVAL", PollingInterval.ToString());
                pm.UpdateUserPreferences("RETURNFREQUENCY", ReturnFrequency.ToString());
                pm.UpdateUserPreferences("RETURNMODE", ReturnMode.ToString());
                pm.UpdateUserPreferences("CHANGERIGWITHBAND", ChangeRigWhenChangingBandFromSoftware.ToString());
                pm.UpdateUserPreferences("CTRLKEYTUNING", EnableCtrlKeyTuning.ToString());
                pm.SaveSettingsFile(filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving rig interface settings.\r\n\r\n" + ex.Message, "Error Saving Rig Interface Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Port
        /// <summary>
        /// Connects to the configured OmniRig rig and starts polling it. Returns false when no rig
        /// is configured or the rig is not on-line.
        /// </summary>
        public bool OpenPort()
        {
            try
            {
                OmniRigX.OmniRigX omniRig;
                switch (RigName)
                {
                    case "OmniRig Rig1":
                        omniRig = new OmniRigX.OmniRigX();
                        rig = omniRig.Rig1;
                        break;
                    case "OmniRig Rig2":
                        omniRig = new OmniRigX.OmniRigX();
                        rig = omniRig.Rig2;
                        break;
                    default:
                        // "None" or a name this program does not drive: nothing to open.
                        return false;
                }

                if (rig.Status != OmniRigX.RigStatusX.ST_ONLINE)
                {
                    MessageBox.Show(RigName + ": " + rig.StatusStr + ".\r\n\r\nPlease check the rig and its OmniRig settings.", "Rig Not On-line", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    rig = null;
                    return false;
                }

                if (pollTimer == null)
                {
                    pollTimer = new Timer();
                    pollTimer.Tick += PollTimer_Tick;
                }
                pollTimer.Interval = PollingInterval;
                pollTimer.Enabled = true;
                PollingRig = true;
                return true;
            }
            catch (Exception ex)
            {
                rig = null;
                MessageBox.Show("Error opening the rig interface.\r\n\r\n" + ex.Message, "Error Opening Rig Interface", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        /// <summary>
        /// Stops polling and lets go of the rig. Safe to call when nothing is open.
        /// </summary>
        public void ClosePort()
        {
            if (pollTimer != null)
            {
                pollTimer.Enabled = false;
            }
            PollingRig = false;
            rig = null;
            numFrequency = 0;
            strFrequency = "";
        }

        /// <summary>
        /// Reads the rig and hands its frequency (MHz text) and mode on to the subscribers.
        /// </summary>
        private void PollTimer_Tick(object sender, EventArgs e)
        {
            if (rig == null)
            {
                return;
            }
            numFrequency = rig.Freq / 1000000.0;
            strFrequency = numFrequency.ToString("0.00000");
            FrequencyData?.Invoke(strFrequency, ModeText(rig.Mode));
        }

        /// <summary>
        /// Mode text for an OmniRig mode value; both sidebands are logged as SSB.
        /// </summary>
        private static string ModeText(OmniRigX.RigParamX mode)
        {
            switch (mode)
            {
                case OmniRigX.RigParamX.PM_CW_U:
                case OmniRigX.RigParamX.PM_CW_L:
                    return "CW";
                case OmniRigX.RigParamX.PM_SSB_U:
                case OmniRigX.RigParamX.PM_SSB_L:
                    return "SSB";
                case OmniRigX.RigParamX.PM_DIG_U:
                case OmniRigX.RigParamX.PM_DIG_L:
                    return "RTTY";
                case OmniRigX.RigParamX.PM_AM:
                    return "AM";
                case OmniRigX.RigParamX.PM_FM:
                    return "FM";
                default:
                    return "";
            }
        }
        #endregion

        #region Rig Commands
        /// <summary>
        /// Tunes the rig. frequency is in MHz when inMHz is true, else in kHz. With setMode the
        /// rig also takes the mode that the band plan gives for the new frequency.
        /// </summary>
        public static void ChangeFrequency(double frequency, bool inMHz, bool setMode = true)
        {
            if (!PollingRig || rig == null)
            {
                return;
            }
            double mhz = inMHz ? frequency : frequency / 1000;
            rig.Freq = (int)Math.Round(mhz * 1000000);
            if (setMode)
            {
                switch (DetermineMode(mhz, "", false))
                {
                    case "CW":
                        rig.Mode = OmniRigX.RigParamX.PM_CW_U;
                        break;
                    case "USB":
                        rig.Mode = OmniRigX.RigParamX.PM_SSB_U;
                        break;
                    case "LSB":
                        rig.Mode = OmniRigX.RigParamX.PM_SSB_L;
                        break;
                }
            }
        }

        /// <summary>
        /// Keys the rig. A user's request (quiet false) beeps when there is no rig to key.
        /// </summary>
        public static void SetRigToTransmit(bool quiet)
        {
            if (!PollingRig || rig == null)
            {
                if (!quiet)
                {
                    SystemSounds.Beep.Play();
                }
                return;
            }
            rig.Tx = OmniRigX.RigParamX.PM_TX;
        }

        /// <summary>
        /// Unkeys the rig. A user's request (quiet false) beeps when there is no rig.
        /// </summary>
        public static void SetRigToReceive(bool quiet)
        {
            if (!PollingRig || rig == null)
            {
                if (!quiet)
                {
                    SystemSounds.Beep.Play();
                }
                return;
            }
            rig.Tx = OmniRigX.RigParamX.PM_RX;
        }

        /// <summary>
        /// Hands the rig a command of its own (the CW keyer's "RI:" messages). Beeps when there
        /// is no rig.
        /// </summary>
        public static void SendCustomCommand(string command)
        {
            if (!PollingRig || rig == null)
            {
                SystemSounds.Beep.Play();
                return;
            }
            rig.SendCustomCommand(command, 0, "");
        }

        /// <summary>
        /// Ctrl+arrow tuning: Right/Up/PageUp tune up, Left/Down/Next tune down by 100 Hz, 1 kHz
        /// and 10 kHz (Mono names Page Up "Prior"). Shift (fine) divides the step by ten.
        /// </summary>
        public static void TuneVFOFromKeypress(string key, bool fine)
        {
            if (!PollingRig || rig == null)
            {
                return;
            }
            int step;
            switch (key)
            {
                case "Right":
                    step = 100;
                    break;
                case "Left":
                    step = -100;
                    break;
                case "Up":
                    step = 1000;
                    break;
                case "Down":
                    step = -1000;
                    break;
                case "PageUp":
                case "Prior":
                    step = 10000;
                    break;
                case "Next":
                    step = -10000;
                    break;
                default:
                    return;
            }
            if (fine)
            {
                step /= 10;
            }
            rig.Freq += step;
        }

        /// <summary>
        /// Ctrl+X: moves control between OmniRig's Rig1 and Rig2. The entry's frequency, band and
        /// mode are blanked so the next poll fills them from the other rig; the Band and Mode
        /// labels keep the current band and mode, which that poll changes only when they differ. Only the two OmniRig
        /// rigs can be swapped; otherwise the user hears a beep and is told why.
        /// </summary>
        public static void SwapRigs(RigInterface rfi, ComboBox band, ComboBox mode, TextBox frequency, Label lblBand, Label lblMode, Label lblUserFrequency, Label lblDialogue)
        {
            if (RigName != "OmniRig Rig1" && RigName != "OmniRig Rig2")
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Swapping rigs needs OmniRig Rig1 or Rig2 in the rig interface.";
                return;
            }
            rfi.ClosePort();
            RigName = RigName == "OmniRig Rig1" ? "OmniRig Rig2" : "OmniRig Rig1";
            frequency.Text = "";
            band.Text = "";
            mode.Text = "";
            lblUserFrequency.Text = "";
            lblDialogue.Text = rfi.OpenPort() ? "Now controlling " + RigName + "." : RigName + " could not be opened.";
        }
        #endregion

        #region Mode Helpers
        /// <summary>
        /// Groups a mode as "CW", "PH" (voice) or "DIG" (every other mode). An empty mode has no
        /// group and gives "".
        /// </summary>
        public static string PH_CWorDig(string mode)
        {
            if (string.IsNullOrEmpty(mode))
            {
                return "";
            }
            string m = mode.Trim().ToUpper();
            if (m.StartsWith("CW"))
            {
                return "CW";
            }
            switch (m)
            {
                case "PH":
                case "PHONE":
                case "SSB":
                case "USB":
                case "LSB":
                case "AM":
                case "FM":
                case "DV":
                case "DIGITALVOICE":
                case "C4FM":
                case "DSTAR":
                case "DMR":
                case "FREEDV":
                case "M17":
                    return "PH";
            }
            return "DIG";
        }

        /// <summary>
        /// Reads the mode from a frequency in MHz by the usual band plan: the CW end of each HF/6m/2m
        /// band gives "CW", the phone end "LSB" below 10 MHz and "USB" above. With subSegments the
        /// FT8 and FT4 watering holes give their digital mode first. Outside any known segment the
        /// mode passed in is returned.
        /// </summary>
        public static string DetermineMode(double frequency, string mode, bool subSegments)
        {
            if (subSegments)
            {
                // Dial frequencies; the signals sit up to 3 kHz above.
                double[] ft8 = { 1.840, 3.573, 5.357, 7.074, 10.136, 14.074, 18.100, 21.074, 24.915, 28.074, 50.313, 144.174 };
                double[] ft4 = { 3.575, 7.0475, 10.140, 14.080, 18.104, 21.140, 24.919, 28.180, 50.318 };
                foreach (double f in ft8)
                {
                    if (frequency >= f && frequency <= f + 0.003)
                    {
                        return "FT8";
                    }
                }
                foreach (double f in ft4)
                {
                    if (frequency >= f && frequency <= f + 0.003)
                    {
                        return "FT4";
                    }
                }
            }

            // Band edges in MHz: lower edge, end of the CW segment, upper edge.
            double[,] plan =
            {
                { 1.800, 1.843, 2.000 },
                { 3.500, 3.600, 4.000 },
                { 5.330, 5.330, 5.410 },
                { 7.000, 7.125, 7.300 },
                { 10.100, 10.150, 10.150 },
                { 14.000, 14.150, 14.350 },
                { 18.068, 18.110, 18.168 },
                { 21.000, 21.200, 21.450 },
                { 24.890, 24.930, 24.990 },
                { 28.000, 28.300, 29.700 },
                { 50.000, 50.100, 54.000 },
                { 144.000, 144.100, 148.000 }
            };
            for (int i = 0; i < plan.GetLength(0); i++)
            {
                if (frequency >= plan[i, 0] && frequency <= plan[i, 2])
                {
                    if (frequency < plan[i, 1] || plan[i, 1] == plan[i, 2])
                    {
                        return "CW";
                    }
                    // Phone is lower sideband below 10 MHz (60 m excepted) and upper above.
                    return frequency < 10 && plan[i, 0] != 5.330 ? "LSB" : "USB";
                }
            }
            return mode;
        }
        #endregion
    }
}
