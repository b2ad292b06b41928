/*
 * K1EL Winkeyer link for CW keying option 3. Holds the keyer's serial port, its open state and
 * last status byte (WKStatus, 0 when idle), and raises events for the characters the keyer
 * echoes, speed-pot changes and the end of a message. Settings come from WinkeySettings.xml.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    public class Winkey
    {
        #region Settings
        private static string comPortName = "";
        #endregion

        #region State
        public static bool WinkeyOpen = false;
        // Busy, break-in and wait bits of the last status byte; 0 when the keyer is idle.
        public static int WKStatus = 0;

        private static SerialPort comPort = new SerialPort();
        private static Thread readThread = null;
        // Set by the reader when the keyer reports busy, so the completion timer knows the
        // message has started before it waits for idle.
        private static volatile bool busySeen = false;
        private static System.Windows.Forms.Timer completeTimer = null;
        // Lowest speed of the speed pot; its reports are offsets from this (command 0x05).
        private const int PotMinimum = 5;
        private const int PotRange = 55;
        #endregion

        #region Events
        public delegate void WKSendingComplete();
        public static event WKSendingComplete CompletedWKSending;
        public delegate void WKByte(byte value);
        public static event WKByte WKEcho;
        public static event WKByte WKNewSpeedPot;
        #endregion

        /// <summary>
        /// Reads WinkeySettings.xml. A value missing from the file keeps its current setting.
        /// </summary>
        public static void LoadWinkeySettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(filePath);

                comPortName = pm.GetUserPerferences("COMPORT", comPortName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading Winkey settings.\r\n\r\n" + ex.Message, "Error Loading Winkey Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Ends host mode (admin command 0x00 0x03) and closes the port. Safe to call when the
        /// keyer is not open.
        /// </summary>
        public static void CloseWinkey()
        {
            WinkeyOpen = false;
            WKStatus = 0;
            if (!comPort.IsOpen)
            {
                return;
            }
            try
            {
                comPort.Write(new byte[] { 0x00, 0x03 }, 0, 2);
                comPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error closing Winkey port " + comPort.PortName + ".\r\n\r\n" + ex.Message, "Error Closing Winkey", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #region Open And Read
        /// <summary>
        /// Opens the keyer on its port (1200 baud, 8N2) in host mode: admin open (0x00 0x02), which
        /// the keyer answers with its version byte; serial echo on (mode 0x0E 0x04), the speed pot
        /// spanning 5 to 60 WPM (0x05) and the speed set (0x02). Returns WinkeyOpen.
        /// </summary>
        public static bool OpenWinkey()
        {
            if (WinkeyOpen)
            {
                return true;
            }
            try
            {
                comPort.PortName = comPortName;
                comPort.BaudRate = 1200;
                comPort.DataBits = 8;
                comPort.Parity = Parity.None;
                comPort.StopBits = StopBits.Two;
                comPort.ReadTimeout = 1000;
                comPort.Open();
                comPort.DiscardInBuffer();
                comPort.Write(new byte[] { 0x00, 0x02 }, 0, 2);
                // A keyer that does not answer with its version throws TimeoutException here.
                comPort.ReadByte();
                comPort.Write(new byte[] { 0x0E, 0x04, 0x05, PotMinimum, PotRange, 0x00 }, 0, 6);
                WKStatus = 0;
                WinkeyOpen = true;
                SetSpeed(CW.WordsPerMinute);
                readThread = new Thread(ReadKeyer) { IsBackground = true, Name = "Winkey" };
                readThread.Start();
            }
            catch (Exception ex)
            {
                WinkeyOpen = false;
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                MessageBox.Show("Error opening Winkey port " + comPortName + ".\r\n\r\n" + ex.Message, "Error Opening Winkey", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return WinkeyOpen;
        }

        /// <summary>
        /// Reads what the keyer sends while it is open: status bytes (11xxxxxx), speed-pot
        /// bytes (10xxxxxx) and the echo of each character as it is keyed.
        /// </summary>
        private static void ReadKeyer()
        {
            comPort.ReadTimeout = 200;
            while (WinkeyOpen)
            {
                int b;
                try
                {
                    b = comPort.ReadByte();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // The port was closed under the reader.
                    return;
                }
                if (b < 0)
                {
                    return;
                }
                if ((b & 0xC0) == 0xC0)
                {
                    WKStatus = b & 0x16;
                    if ((WKStatus & 0x04) != 0)
                    {
                        busySeen = true;
                    }
                }
                else if ((b & 0xC0) == 0x80)
                {
                    // The pot takes over the speed: the keyer sends at the host speed until told
                    // otherwise, so the new value is set as the host speed too.
                    int wpm = PotMinimum + (b & 0x3F);
                    CW.WordsPerMinute = wpm;
                    SetSpeed(wpm);
                    WKNewSpeedPot?.Invoke((byte)wpm);
                }
                else
                {
                    WKEcho?.Invoke((byte)b);
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Puts text in the keyer's buffer, upper case, as it keys it.
        /// </summary>
        public static void SendText(string text)
        {
            // Text added while the keyer is busy ends when it next goes idle.
            busySeen = (WKStatus & 0x04) != 0;
            byte[] data = System.Text.Encoding.ASCII.GetBytes(text.ToUpper());
            Write(data);
        }

        /// <summary>
        /// Sets the keying speed (command 0x02).
        /// </summary>
        public static void SetSpeed(int wpm)
        {
            Write(new byte[] { 0x02, (byte)wpm });
        }

        /// <summary>
        /// Stops keying and empties the keyer's buffer (command 0x0A).
        /// </summary>
        public static void ClearBuffer()
        {
            Write(new byte[] { 0x0A });
        }

        /// <summary>
        /// Holds the key down for tuning, or lets it up (command 0x0B).
        /// </summary>
        public static void KeyImmediate(bool down)
        {
            Write(new byte[] { 0x0B, (byte)(down ? 1 : 0) });
        }

        private static void Write(byte[] data)
        {
            if (!WinkeyOpen)
            {
                return;
            }
            try
            {
                comPort.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to Winkey port " + comPort.PortName + ".\r\n\r\n" + ex.Message, "Error Writing Winkey", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        /// <summary>
        /// Watches the keyer status and raises CompletedWKSending once the message just handed
        /// over has been keyed: the keyer reported busy and is idle again.
        /// </summary>
        public static void StartTimerForCompleteNotification()
        {
            if (completeTimer == null)
            {
                completeTimer = new System.Windows.Forms.Timer { Interval = 50 };
                completeTimer.Tick += CompleteTimer_Tick;
            }
            completeTimer.Enabled = true;
        }

        private static void CompleteTimer_Tick(object sender, EventArgs e)
        {
            if (!WinkeyOpen)
            {
                completeTimer.Enabled = false;
                return;
            }
            if (busySeen && WKStatus == 0)
            {
                completeTimer.Enabled = false;
                busySeen = false;
                CompletedWKSending?.Invoke();
            }
        }
    }
}
