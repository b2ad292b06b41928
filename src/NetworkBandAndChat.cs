/*
 * Band status, chat, DX spot relay and TCP logging transactions between the stations of a
 * multi-operator network. One PC (ServerName) runs the service and the others connect to it;
 * Form1 subscribes to the four events to show messages, band overlaps, relayed spots and log
 * transactions. With NetworkFunctionsEnabled off (the default) no connection is made at all.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalleDor
{
    public class NetworkBandAndChat
    {
        #region Delegates and Events
        public delegate void NewMessageHandler(string message, string messageTo, string messageFrom);
        public delegate void NewBandOverlapHandler(string messageFrom);
        public delegate void NewDXSpotHandler(string spotLine);
        public delegate void NewNetworkTransactionHandler(string transactionFrom, string transaction, string data);

        /// <summary>
        /// A chat message for this station or for all.
        /// </summary>
        public event NewMessageHandler NewMessage;

        /// <summary>
        /// Another station reports the band this station is on.
        /// </summary>
        public event NewBandOverlapHandler NewBandOverlap;

        /// <summary>
        /// A DX cluster line relayed by the server.
        /// </summary>
        public event NewDXSpotHandler NewDXSpot;

        /// <summary>
        /// A TCP logging transaction (ADD, GET, CLEAR, LIST, CHECK, DELETE, EDIT).
        /// </summary>
        public event NewNetworkTransactionHandler NewNetworkTransaction;
        #endregion

        #region Settings
        public static bool NetworkFunctionsEnabled = false;

        /// <summary>
        /// Host name of the PC that runs the network service.
        /// </summary>
        public static string ServerName = "";

        /// <summary>
        /// The name this station goes by on the network; it is also stored as fldStation.
        /// </summary>
        public static string thisClientName = Dns.GetHostName();
        #endregion

        #region Connections
        // The server side listens for stations; a client holds one connection to the server.
        private TcpListener serverListener;
        private readonly List<TcpClient> connectedClients = new List<TcpClient>();
        private TcpClient serverConnection;

        // Every station, server and clients, uses this one port.
        public const int ServicePort = 1200;

        // Decided once at start, as Form1 decides it: the PC whose host name is the server name.
        private bool isServer;
        private bool stopping;

        // Log transactions are raised one after another, in the order they came, and never on
        // the thread that sent them: Form1's handler waits for the entry it may be called from
        // to finish (accessingDatabase).
        private Task lastTransaction = Task.FromResult(0);
        #endregion

        public NetworkBandAndChat()
        {
            // Nothing is opened unless the network functions are switched on.
            if (NetworkFunctionsEnabled)
            {
                StartService();
            }
        }

        #region Load Network Display Settings
        /// <summary>
        /// Reads the keys NetworkFunctionsEnabled, ServerName and ClientName. A missing client name
        /// keeps the host name.
        /// </summary>
        public static void LoadNetworkDisplaySettings(string path)
        {
            try
            {
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                settings.LoadSettingsFile(path);
                bool.TryParse(settings.GetUserPerferences("NetworkFunctionsEnabled"), out NetworkFunctionsEnabled);
                ServerName = settings.GetUserPerferences("ServerName");
                string clientName = settings.GetUserPerferences("ClientName");
                if (clientName.Trim().Length > 0)
                {
                    thisClientName = clientName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading network settings.\r\n\r\n" + ex.Message, "Error Loading Network Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region Service
        /// <summary>
        /// The server listens for stations on ServicePort; a client keeps one connection to the
        /// server, trying again every few seconds while the server is not there. Messages travel
        /// one to a line; each connection is read on its own thread, and the events are raised
        /// there (Form1's handlers reach their controls through FormFunctions).
        /// </summary>
        private void StartService()
        {
            stopping = false;
            isServer = Dns.GetHostName() == ServerName;
            if (isServer)
            {
                serverListener = new TcpListener(IPAddress.Any, ServicePort);
                serverListener.Start();
                TcpListener listener = serverListener;
                StartThread(() => AcceptStations(listener));
            }
            else
            {
                StartThread(KeepConnectedToServer);
            }
        }

        private static void StartThread(ThreadStart work)
        {
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }

        private void AcceptStations(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient station = listener.AcceptTcpClient();
                    lock (connectedClients)
                    {
                        connectedClients.Add(station);
                    }
                    // A station that joins learns the bands of those already on.
                    lock (NetworkList.Networklist)
                    {
                        foreach (VariablesNetworkRecord row in NetworkList.Networklist)
                        {
                            Write(station, StatusMessage(row.fldStationName, row.fldBand, ""));
                        }
                    }
                    StartThread(() => ReadStation(station));
                }
            }
            catch (Exception)
            {
                // StopService stopped the listener.
            }
        }

        private void ReadStation(TcpClient station)
        {
            // The name the station last gave in its band status.
            string name = null;
            try
            {
                StreamReader reader = new StreamReader(station.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("<BOR><STAT>", StringComparison.Ordinal))
                    {
                        name = StringFunctions.ParseFieldInXMLRecord(line, "FROM");
                    }
                    Process(line, station, false);
                }
            }
            catch (Exception)
            {
                // The station went away or the service stopped.
            }
            lock (connectedClients)
            {
                connectedClients.Remove(station);
            }
            station.Close();
            // A station that left is on no band: its row goes, here and at the other stations.
            if (name != null && !stopping)
            {
                Process(StatusMessage(name, "", ""), null, true);
            }
        }

        private void KeepConnectedToServer()
        {
            while (!stopping)
            {
                try
                {
                    TcpClient connection = new TcpClient(ServerName, ServicePort);
                    serverConnection = connection;
                    // The server and the other stations learn this station's band at once.
                    UpdateNetworkforBandAndMode();
                    StreamReader reader = new StreamReader(connection.GetStream(), Encoding.UTF8);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Process(line, null, false);
                    }
                }
                catch (Exception)
                {
                    // Server not there (yet) or gone: try again below.
                }
                if (serverConnection != null)
                {
                    serverConnection.Close();
                    serverConnection = null;
                }
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Closes whatever connections are open; with the network off there are none.
        /// </summary>
        public void StopService()
        {
            stopping = true;
            if (serverListener != null)
            {
                serverListener.Stop();
                serverListener = null;
            }
            lock (connectedClients)
            {
                foreach (TcpClient client in connectedClients)
                {
                    client.Close();
                }
                connectedClients.Clear();
            }
            if (serverConnection != null)
            {
                serverConnection.Close();
                serverConnection = null;
            }
        }

        /// <summary>
        /// The server is always "connected" to itself; a client only while its connection to the
        /// server is up.
        /// </summary>
        public bool ClientConnectionStatus()
        {
            if (!NetworkLogging.TCPNetworkClient)
            {
                return true;
            }
            return serverConnection != null && serverConnection.Connected;
        }
        #endregion

        #region Sending
        /// <summary>
        /// A client sends the message to the server. On the server itself the message is handled
        /// as one that came from a station, so what the server sends "to the server" (a chat
        /// line, the file-share warning) reaches the clients the same way.
        /// </summary>
        public void SendFromClientToServer(string message)
        {
            if (isServer)
            {
                Process(message, null, true);
                return;
            }
            TcpClient connection = serverConnection;
            if (connection != null)
            {
                Write(connection, message);
            }
        }

        /// <summary>
        /// The server sends the message to every station. A log transaction (ADD, EDIT, DELETE)
        /// is also carried out on the server itself, which keeps the log file: Form1 does not add,
        /// change or remove the record locally in TCP mode, it waits for the transaction.
        /// </summary>
        public void SendFromServerToClients(string message)
        {
            SendToStations(message, null);
            string transaction = StringFunctions.ParseFieldInXMLRecord(message, "TRANSACTION");
            if (transaction == "ADD" || transaction == "EDIT" || transaction == "DELETE")
            {
                RaiseTransaction(message);
            }
        }

        /// <summary>
        /// A cluster line this station received goes to the other stations, through the server.
        /// </summary>
        public void DistributeDXToOtherClients(string spotLine)
        {
            SendFromClientToServer("<BOR><DXSP>" + spotLine + "<EOR>");
        }

        /// <summary>
        /// Tells the other stations this station's band and mode, and keeps its own row in
        /// NetworkList.
        /// </summary>
        public void UpdateNetworkforBandAndMode()
        {
            UpdateNetworkList(thisClientName, Variables.currentBand);
            SendFromClientToServer(StatusMessage(thisClientName, Variables.currentBand, Variables.currentMode));
        }

        private static string StatusMessage(string station, string band, string mode)
        {
            return "<BOR><STAT><FROM>" + station + "</FROM><BAND>" + band + "</BAND><MODE>" + mode + "</MODE><EOR>";
        }

        private void SendToStations(string message, TcpClient except)
        {
            TcpClient[] stations;
            lock (connectedClients)
            {
                stations = connectedClients.ToArray();
            }
            foreach (TcpClient station in stations)
            {
                if (station != except)
                {
                    Write(station, message);
                }
            }
        }

        private static void Write(TcpClient connection, string message)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(message + "\n");
                lock (connection)
                {
                    connection.GetStream().Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
                // A dropped connection is noticed and closed by its reading thread.
            }
        }
        #endregion

        #region Receiving
        /// <summary>
        /// Handles one message: from a station's connection (server), from the server (client),
        /// or this station's own (own: the server sending "to the server").
        /// </summary>
        private void Process(string message, TcpClient from, bool own)
        {
            if (message.StartsWith("<BOR><NTWK>", StringComparison.Ordinal))
            {
                if (!isServer)
                {
                    RaiseTransaction(message);
                }
                else if (message.StartsWith("<BOR><NTWK><OPEN>", StringComparison.Ordinal))
                {
                    SendLog(from);
                }
                else if (message.StartsWith("<BOR><NTWK><CHECK>", StringComparison.Ordinal))
                {
                    Write(from, "<BOR><NTWK><FROM>" + Dns.GetHostName() + "</FROM><TRANSACTION>CHECK</TRANSACTION><XMLDATA><COUNT>" + MainWorker.ContactCounter +
                        "</COUNT><LAST>" + MainWorker.LastLoadedPrimaryKeyNumberIncrement + "</LAST></XMLDATA><EOR>");
                }
                else
                {
                    // A station's ADD, EDIT or DELETE goes to every station, its sender too: the
                    // ADD coming back is how the sender knows the server took it.
                    SendFromServerToClients(message);
                }
            }
            else if (message.StartsWith("<BOR><MESG>", StringComparison.Ordinal))
            {
                if (isServer)
                {
                    SendToStations(message, from);
                }
                string to = StringFunctions.ParseFieldInXMLRecord(message, "TO");
                if (!own && (to == thisClientName || to.ToUpper() == "ALL"))
                {
                    NewMessage?.Invoke(WebUtility.HtmlDecode(StringFunctions.ParseFieldInXMLRecord(message, "MSGTXT")), to, StringFunctions.ParseFieldInXMLRecord(message, "FROM"));
                }
            }
            else if (message.StartsWith("<BOR><STAT>", StringComparison.Ordinal))
            {
                if (isServer)
                {
                    SendToStations(message, from);
                }
                string station = StringFunctions.ParseFieldInXMLRecord(message, "FROM");
                string band = StringFunctions.ParseFieldInXMLRecord(message, "BAND");
                UpdateNetworkList(station, band);
                if (!own && station != thisClientName && band == Variables.currentBand)
                {
                    NewBandOverlap?.Invoke(station);
                }
            }
            else if (message.StartsWith("<BOR><DXSP>", StringComparison.Ordinal) && message.EndsWith("<EOR>", StringComparison.Ordinal))
            {
                if (isServer)
                {
                    SendToStations(message, from);
                }
                if (!own)
                {
                    NewDXSpot?.Invoke(message.Substring(11, message.Length - 16));
                }
            }
        }

        private void RaiseTransaction(string message)
        {
            lock (this)
            {
                lastTransaction = lastTransaction.ContinueWith(done => NewNetworkTransaction?.Invoke(StringFunctions.ParseFieldInXMLRecord(message, "FROM"),
                    StringFunctions.ParseFieldInXMLRecord(message, "TRANSACTION"),
                    StringFunctions.ParseFieldInXMLRecord(message, "XMLDATA")));
            }
        }

        /// <summary>
        /// The whole log to one station that asked for it: CLEAR, one GET per record, LIST.
        /// </summary>
        private void SendLog(TcpClient station)
        {
            string header = "<BOR><NTWK><FROM>" + Dns.GetHostName() + "</FROM><TRANSACTION>";
            Write(station, header + "CLEAR</TRANSACTION><XMLDATA></XMLDATA><EOR>");
            foreach (VariablesQSORecord qso in QSOList.QSOlist.ToArray())
            {
                Write(station, header + "GET</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(qso) + "</XMLDATA><EOR>");
            }
            Write(station, header + "LIST</TRANSACTION><XMLDATA></XMLDATA><EOR>");
        }

        private static void UpdateNetworkList(string station, string band)
        {
            lock (NetworkList.Networklist)
            {
                VariablesNetworkRecord row = NetworkList.Networklist.Find(r => r.fldStationName == station);
                // No band: the station left the network.
                if (band.Length == 0)
                {
                    NetworkList.Networklist.Remove(row);
                    return;
                }
                if (row == null)
                {
                    row = new VariablesNetworkRecord { fldStationName = station };
                    NetworkList.Networklist.Add(row);
                }
                row.fldBand = band;
            }
        }
        #endregion
    }
}
