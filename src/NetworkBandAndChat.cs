/*
 * Band status, chat, DX spot relay and TCP logging transactions between the stations of a
 * multi-operator network. One PC (ServerName) runs the service and the others connect to it;
 * Form1 subscribes to the four events to show messages, band overlaps, relayed spots and log
 * transactions. With NetworkFunctionsEnabled off (the default) no connection is made at all.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ZalleDor
{
    public class NetworkBandAndChat
    {
        #region Delegates and Events
        public delegate void NewMessageHandler(string message, string messageTo, string messageFrom);
        public delegate void NewBandOverlapHandler(string messageFrom);
        public delegate void NewDXSpotHandler(string t);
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
        private void StartService()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Closes whatever connections are open; with the network off there are none.
        /// </summary>
        public void StopService()
        {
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
        public void SendFromClientToServer(string message)
        {
            throw new NotImplementedException();
        }

        public void SendFromServerToClients(string message)
        {
            throw new NotImplementedException();
        }

        public void DistributeDXToOtherClients(string t)
        {
            throw new NotImplementedException();
        }

        public void UpdateNetworkforBandAndMode()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
