/*
 * K1EL Winkeyer link for CW keying option 3. Holds the keyer's serial port, its open state and
 * last status byte (WKStatus, 0 when idle), and raises events for the characters the keyer
 * echoes, speed-pot changes and the end of a message. Settings come from WinkeySettings.xml.
 */
using System;
using System.IO.Ports;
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

        public static void StartTimerForCompleteNotification()
        {
            throw new NotImplementedException();
        }
    }
}
