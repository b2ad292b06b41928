/*
 * DX cluster telnet client. MainWorker holds one instance (telnetWorker). It connects to the
 * cluster named in DXSpottingSettings.xml, answers the login prompt with the user's call, and
 * hands every received line, on the UI thread, to the handlers given to Subscribe. It also holds
 * the spotting options the form reads: data source (0 the cluster, 1 the network server),
 * keep-alive, which continents to show and which alerts to sound.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    public class TelnetWorker
    {
        #region Settings
        private bool telnetEnabled = false;
        private int dxDataSource = 0;
        private string host = "";
        private int port = 7300;
        // Empty means the user's call sign.
        private string loginCall = "";
        private bool keepAliveEnabled = false;
        private int keepAliveMinutes = 10;
        private bool displayAF = true;
        private bool displayAS = true;
        private bool displayEU = true;
        private bool displayNA = true;
        private bool displayOC = true;
        private bool displaySA = true;
        private bool playDXAudio = false;
        private bool playDXSpeak = false;
        private bool playNeededSpotAudio = false;
        private bool playNeededSpotSpeak = false;
        #endregion

        #region State
        private TcpClient client = null;
        private NetworkStream stream = null;
        private SynchronizationContext uiContext = null;
        private int keepAliveCounter = 0;
        private bool loggedIn = false;
        #endregion

        #region Events
        public delegate void TelnetDataArrived(string data);
        private event TelnetDataArrived DataArrived;

        /// <summary>
        /// Adds a handler that gets each line received from the cluster.
        /// </summary>
        public void Subscribe(TelnetDataArrived handler)
        {
            DataArrived += handler;
        }
        #endregion

        #region Settings File
        /// <summary>
        /// Reads DXSpottingSettings.xml. A value missing from the file keeps its current setting.
        /// </summary>
        public void LoadTelnetSettings(string filePath)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(filePath);

                bool.TryParse(pm.GetUserPerferences("ENABLED", telnetEnabled.ToString()), out telnetEnabled);
                int.TryParse(pm.GetUserPerferences("DATASOURCE", dxDataSource.ToString()), out dxDataSource);
                host = pm.GetUserPerferences("HOST", host);
                int.TryParse(pm.GetUserPerferences("PORT", port.ToString()), out port);
                loginCall = pm.GetUserPerferences("LOGIN", loginCall);
                bool.TryParse(pm.GetUserPerferences("KEEPALIVE", keepAliveEnabled.ToString()), out keepAliveEnabled);
                int.TryParse(pm.GetUserPerferences("KEEPALIVEMINUTES", keepAliveMinutes.ToString()), out keepAliveMinutes);
                bool.TryParse(pm.GetUserPerferences("DISPLAYAF", displayAF.ToString()), out displayAF);
                bool.TryParse(pm.GetUserPerferences("DISPLAYAS", displayAS.ToString()), out displayAS);
                bool.TryParse(pm.GetUserPerferences("DISPLAYEU", displayEU.ToString()), out displayEU);
                bool.TryParse(pm.GetUserPerferences("DISPLAYNA", displayNA.ToString()), out displayNA);
                bool.TryParse(pm.GetUserPerferences("DISPLAYOC", displayOC.ToString()), out displayOC);
                bool.TryParse(pm.GetUserPerferences("DISPLAYSA", displaySA.ToString()), out displaySA);
                bool.TryParse(pm.GetUserPerferences("PLAYDXAUDIO", playDXAudio.ToString()), out playDXAudio);
                bool.TryParse(pm.GetUserPerferences("PLAYDXSPEAK", playDXSpeak.ToString()), out playDXSpeak);
                bool.TryParse(pm.GetUserPerferences("PLAYNEEDEDAUDIO", playNeededSpotAudio.ToString()), out playNeededSpotAudio);
                bool.TryParse(pm.GetUserPerferences("PLAYNEEDEDSPEAK", playNeededSpotSpeak.ToString()), out playNeededSpotSpeak);
                // The spot filters live in DXFiltering, which PassFilter reads.
                DXFiltering.HiddenBands = new System.Collections.Generic.List<string>(pm.GetUserPerferences("HIDEBANDS", string.Join(",", DXFiltering.HiddenBands)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                DXFiltering.HiddenModes = new System.Collections.Generic.List<string>(pm.GetUserPerferences("HIDEMODES", string.Join(",", DXFiltering.HiddenModes)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                bool.TryParse(pm.GetUserPerferences("BLOCKDUPLICATES", DXFiltering.BlockDuplicates.ToString()), out DXFiltering.BlockDuplicates);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading DX spotting settings.\r\n\r\n" + ex.Message, "Error Loading DX Spotting Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Option Readers
        public bool TelnetEnabled()
        {
            return telnetEnabled;
        }

        public int TelnetDXDataSource()
        {
            return dxDataSource;
        }

        public bool TelnetKeepAliveEnabled()
        {
            return keepAliveEnabled;
        }

        public bool DisplayAF()
        {
            return displayAF;
        }

        public bool DisplayAS()
        {
            return displayAS;
        }

        public bool DisplayEU()
        {
            return displayEU;
        }

        public bool DisplayNA()
        {
            return displayNA;
        }

        public bool DisplayOC()
        {
            return displayOC;
        }

        public bool DisplaySA()
        {
            return displaySA;
        }

        public bool PlayDXAudio()
        {
            return playDXAudio;
        }

        public bool PlayDXSpeak()
        {
            return playDXSpeak;
        }

        public bool PlayNeededSpotAudio()
        {
            return playNeededSpotAudio;
        }

        public bool PlayNeededSpotSpeak()
        {
            return playNeededSpotSpeak;
        }
        #endregion

        #region Forms
        /// <summary>
        /// Called from Form1's load, on the UI thread: keeps that thread's context so lines read
        /// by the background reader reach the handlers on the thread that owns the controls.
        /// </summary>
        public void StartDXSpottingFormInvisibly()
        {
            uiContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Opens the spotting setup. After OK the settings are read back from the file, the
        /// connection is made again with them (or dropped when spotting is off) and the spot list
        /// on the main form is shown or hidden to match.
        /// </summary>
        public void ShowDXSpottingForm()
        {
            string file = MainWorker.userPathSettings + "\\DXSpottingSettings.xml";
            frmDXSpotting fr = new frmDXSpotting(file);
            if (fr.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            LoadTelnetSettings(file);
            CloseTelnet();
            if (telnetEnabled)
            {
                ResizeDXSpotting.ResizeForDXSpotting();
                OpenTelnet();
            }
            else if (ResizeDXSpotting.c != null)
            {
                ResizeDXSpotting.c.Visible = false;
            }
        }
        #endregion

        #region Connection
        /// <summary>
        /// Connects to the cluster when spotting is on with the cluster as its source. Does
        /// nothing if already connected.
        /// </summary>
        public void OpenTelnet()
        {
            if (!telnetEnabled || dxDataSource != 0 || client != null)
            {
                return;
            }
            try
            {
                client = new TcpClient();
                // A dead host should not hold the form for long.
                if (!client.ConnectAsync(host, port).Wait(10000))
                {
                    throw new TimeoutException("No answer from " + host + ":" + port + ".");
                }
                stream = client.GetStream();
                loggedIn = false;
                keepAliveCounter = 0;
                Thread reader = new Thread(ReadLoop);
                reader.IsBackground = true;
                reader.Start(client);
            }
            catch (Exception ex)
            {
                CloseTelnet();
                // ConnectAsync wraps the socket error, so the innermost message is shown.
                MessageBox.Show("Error connecting to DX cluster " + host + ":" + port + ".\r\n\r\n" + ex.GetBaseException().Message, "Error Connecting to DX Cluster", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Drops the cluster connection. Safe to call when not connected.
        /// </summary>
        public void CloseTelnet()
        {
            if (client == null)
            {
                return;
            }
            TcpClient c = client;
            client = null;
            stream = null;
            c.Close();
        }

        /// <summary>
        /// Sends text (a spot or command, with its own line end) to the cluster.
        /// </summary>
        public void TelnetWrite(string text)
        {
            if (stream == null)
            {
                MessageBox.Show("Not connected to a DX cluster, so this was not sent:\r\n\r\n" + text, "DX Cluster Not Connected", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(text);
                stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error sending to DX cluster.\r\n\r\n" + ex.Message, "Error Sending to DX Cluster", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Background reader: splits the stream into lines, skips telnet option bytes (IAC and
        /// the two after it), answers the login prompt once, and passes each line on.
        /// </summary>
        private void ReadLoop(object state)
        {
            TcpClient c = (TcpClient)state;
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[4096];
            int skip = 0;
            try
            {
                NetworkStream s = c.GetStream();
                while (true)
                {
                    int n = s.Read(buffer, 0, buffer.Length);
                    if (n == 0)
                    {
                        break;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        byte b = buffer[i];
                        if (skip > 0)
                        {
                            skip--;
                            continue;
                        }
                        if (b == 0xFF)
                        {
                            skip = 2;
                            continue;
                        }
                        if (b == '\n')
                        {
                            PassOn(line.ToString());
                            line.Clear();
                        }
                        else if (b != '\r' && b != 0)
                        {
                            line.Append((char)b);
                        }
                    }
                    // The prompt has no line end, so it is looked for in the unfinished line.
                    if (!loggedIn && IsLoginPrompt(line.ToString()))
                    {
                        loggedIn = true;
                        string call = loginCall.Length > 0 ? loginCall : Variables.userCall;
                        byte[] login = Encoding.ASCII.GetBytes(call + "\r\n");
                        s.Write(login, 0, login.Length);
                        PassOn(line.ToString());
                        line.Clear();
                    }
                }
            }
            catch (Exception)
            {
                // CloseTelnet closing the socket under a blocked Read ends the loop this way.
            }
            if (line.Length > 0)
            {
                PassOn(line.ToString());
            }
            // When the cluster hung up, the link is let go here so OpenTelnet can connect again.
            if (client == c)
            {
                CloseTelnet();
            }
        }

        private static bool IsLoginPrompt(string text)
        {
            string t = text.Trim().ToLower();
            return t.EndsWith("login:") || t.EndsWith("call:") || t.EndsWith("callsign:") || t.EndsWith("call sign:");
        }

        private void PassOn(string text)
        {
            TelnetDataArrived handlers = DataArrived;
            if (handlers == null)
            {
                return;
            }
            if (uiContext != null)
            {
                uiContext.Post(o => handlers((string)o), text);
            }
            else
            {
                handlers(text);
            }
        }
        #endregion

        #region Keep Alive
        /// <summary>
        /// Counts a quiet minute; after the set number of them a blank line is sent so the cluster
        /// does not drop the connection.
        /// </summary>
        public void IncrementKeepAliveCounter()
        {
            keepAliveCounter++;
            if (keepAliveCounter >= keepAliveMinutes && stream != null)
            {
                keepAliveCounter = 0;
                TelnetWrite("\r\n");
            }
        }

        public void ResetKeepAliveCounter()
        {
            keepAliveCounter = 0;
        }
        #endregion
    }
}
