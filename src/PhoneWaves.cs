/*
 * Voice keyer for phone modes. F1String..F11String name the WAV files played by the F-keys
 * (F1, the CQ message, repeats after RepeatDelay seconds until stopped). Playback goes through
 * NAudio; while a file plays, the PTT serial port, if one is set, has RTS and DTR raised so
 * either wiring keys the rig. Settings come from PHSettings.xml.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using NAudio.Wave;

namespace ZalleDor
{
    public class PhoneWaves
    {
        #region Settings
        public static string comPortName = null;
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
        private static double repeatDelay = 2.0;
        #endregion

        #region State
        public static bool PlayingAudioNow = false;
        public static bool RepeatOn = false;

        private static SerialPort comPort = new SerialPort();
        private static WaveOutEvent waveOut = null;
        private static WaveFileReader waveReader = null;
        private static Timer repeatTimer = null;
        private static string repeatFile = "";
        #endregion

        #region Settings File
        /// <summary>
        /// Reads PHSettings.xml. A value missing from the file keeps its current setting.
        /// </summary>
        public static void LoadPhoneSettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(filePath);

                string port = pm.GetUserPerferences("COMPORT", comPortName ?? "");
                // An empty entry means no PTT port.
                comPortName = port.Length > 0 ? port : null;
                double.TryParse(pm.GetUserPerferences("REPEATDELAY", repeatDelay.ToString()), out repeatDelay);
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
                MessageBox.Show("Error loading phone settings.\r\n\r\n" + ex.Message, "Error Loading Phone Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Playing
        /// <summary>
        /// Plays the file loaded on an F-key. Keys that are not F1..F11, or have no file, do
        /// nothing, so every key the form passes on can come here.
        /// </summary>
        public static void ProcessPHFKeys(string FKey, Form f, Label l)
        {
            string file;
            switch (FKey)
            {
                case "F1": file = F1String; break;
                case "F2": file = F2String; break;
                case "F3": file = F3String; break;
                case "F4": file = F4String; break;
                case "F5": file = F5String; break;
                case "F6": file = F6String; break;
                case "F7": file = F7String; break;
                case "F8": file = F8String; break;
                case "F9": file = F9String; break;
                case "F10": file = F10String; break;
                case "F11": file = F11String; break;
                default: return;
            }
            if (file.Length == 0)
            {
                return;
            }
            if (!ApplicationPath.FileExists(file))
            {
                FormFunctions.SetControlVisibility(f, l, true);
                FormFunctions.SetTextToControl(f, l, "Voice file not found: " + file, 0, true);
                return;
            }

            NAudioStop();
            RepeatOn = FKey == "F1" && repeatDelay > 0;
            repeatFile = file;
            Play(file);
        }

        /// <summary>
        /// Starts one playback with PTT keyed. Failures (no sound device, bad file) are reported
        /// and leave nothing keyed.
        /// </summary>
        private static void Play(string file)
        {
            try
            {
                waveReader = new WaveFileReader(file);
                waveOut = new WaveOutEvent();
                waveOut.PlaybackStopped += WaveOut_PlaybackStopped;
                waveOut.Init(waveReader);
                SetPTT(true);
                PlayingAudioNow = true;
                waveOut.Play();
            }
            catch (Exception ex)
            {
                NAudioStop();
                MessageBox.Show("Error playing voice file " + file + ".\r\n\r\n" + ex.Message, "Error Playing Voice File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// End of a file: unkey and, while F1 repeats, wait RepeatDelay seconds and play again.
        /// </summary>
        private static void WaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            ReleasePlayer();
            if (RepeatOn)
            {
                if (repeatTimer == null)
                {
                    repeatTimer = new Timer();
                    repeatTimer.Tick += RepeatTimer_Tick;
                }
                repeatTimer.Interval = Convert.ToInt32(repeatDelay * 1000);
                repeatTimer.Enabled = true;
            }
        }

        private static void RepeatTimer_Tick(object sender, EventArgs e)
        {
            repeatTimer.Enabled = false;
            if (RepeatOn && !PlayingAudioNow)
            {
                Play(repeatFile);
            }
        }

        /// <summary>
        /// Stops the playing file and any repeat, and unkeys.
        /// </summary>
        public static void NAudioStop()
        {
            RepeatOn = false;
            if (repeatTimer != null)
            {
                repeatTimer.Enabled = false;
            }
            ReleasePlayer();
        }

        private static void ReleasePlayer()
        {
            if (waveOut != null)
            {
                // Unhooked first, so a stop asked for here does not start a repeat.
                waveOut.PlaybackStopped -= WaveOut_PlaybackStopped;
                waveOut.Stop();
                waveOut.Dispose();
                waveOut = null;
            }
            if (waveReader != null)
            {
                waveReader.Dispose();
                waveReader = null;
            }
            PlayingAudioNow = false;
            SetPTT(false);
        }
        #endregion

        #region Port
        private static void SetPTT(bool transmit)
        {
            if (comPortName == null)
            {
                return;
            }
            try
            {
                if (transmit && !comPort.IsOpen)
                {
                    comPort.PortName = comPortName;
                    comPort.Open();
                }
                if (comPort.IsOpen)
                {
                    comPort.RtsEnable = transmit;
                    comPort.DtrEnable = transmit;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error switching PTT on port " + comPortName + ".\r\n\r\n" + ex.Message, "Error Switching PTT", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Unkeys and closes the PTT port. Safe to call when it is not open.
        /// </summary>
        public static void ClosePort()
        {
            if (!comPort.IsOpen)
            {
                return;
            }
            try
            {
                comPort.RtsEnable = false;
                comPort.DtrEnable = false;
                comPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error closing phone PTT port " + comPort.PortName + ".\r\n\r\n" + ex.Message, "Error Closing PTT Port", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion
    }
}
