/*
 * frmNetworkDisplay: the network status window (Settings > Network display, Ctrl+N). Form1
 * creates one at start for its NetworkBandAndChat link, shows and hides it once so the window
 * exists, and shows it again on request; closing it only hides it, because Form1 keeps reusing
 * the same instance until it disposes it on exit. It shows whether the network functions are on,
 * the server and this station's names, the role of this station and its connection, the band
 * each station of the network is on, and the chat: lines sent to one station or to ALL.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmNetworkDisplay : Form
    {
        #region Fields

        private readonly NetworkBandAndChat nbac;
        private TextBox txtStatus;
        private Button btnRefresh;
        private TextBox txtChat;
        private TextBox txtTo;
        private TextBox txtMessage;
        private Button btnSend;

        #endregion

        public frmNetworkDisplay(NetworkBandAndChat networkBandAndChat)
        {
            nbac = networkBandAndChat;
            InitializeComponent();
            nbac.NewMessage += nbac_NewMessage;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtStatus = new TextBox();
            btnRefresh = new Button();
            txtChat = new TextBox();
            txtTo = new TextBox();
            txtMessage = new TextBox();
            btnSend = new Button();
            SuspendLayout();

            txtStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtStatus.Location = new Point(12, 12);
            txtStatus.Multiline = true;
            txtStatus.Name = "txtStatus";
            txtStatus.ReadOnly = true;
            txtStatus.ScrollBars = ScrollBars.Vertical;
            txtStatus.Size = new Size(396, 170);
            txtStatus.TabStop = false;

            btnRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnRefresh.Location = new Point(318, 192);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new Size(90, 28);
            btnRefresh.Text = "&Refresh";
            btnRefresh.Click += btnRefresh_Click;

            txtChat.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtChat.Location = new Point(12, 228);
            txtChat.Multiline = true;
            txtChat.Name = "txtChat";
            txtChat.ReadOnly = true;
            txtChat.ScrollBars = ScrollBars.Vertical;
            txtChat.Size = new Size(396, 120);
            txtChat.TabStop = false;

            txtTo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            txtTo.Location = new Point(12, 356);
            txtTo.Name = "txtTo";
            txtTo.Size = new Size(80, 26);
            txtTo.Text = "ALL";

            txtMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtMessage.Location = new Point(98, 356);
            txtMessage.Name = "txtMessage";
            txtMessage.Size = new Size(214, 26);

            btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSend.Location = new Point(318, 355);
            btnSend.Name = "btnSend";
            btnSend.Size = new Size(90, 28);
            btnSend.Text = "&Send";
            btnSend.Click += btnSend_Click;

            AcceptButton = btnSend;
            ClientSize = new Size(420, 394);
            Controls.Add(txtStatus);
            Controls.Add(btnRefresh);
            Controls.Add(txtChat);
            Controls.Add(txtTo);
            Controls.Add(txtMessage);
            Controls.Add(btnSend);
            Name = "frmNetworkDisplay";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Network Status";
            VisibleChanged += frmNetworkDisplay_VisibleChanged;
            FormClosing += frmNetworkDisplay_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Window Style

        private const int WS_VISIBLE = 0x10000000;

        // Form1 sets ShowInTaskbar after hiding this window at start; Mono then recreates the
        // window and maps it although the form is hidden. A hidden form's window is made unmapped.
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (!Visible)
                {
                    cp.Style &= ~WS_VISIBLE;
                }
                return cp;
            }
        }

        #endregion

        #region Status

        private void ShowStatus()
        {
            if (!NetworkBandAndChat.NetworkFunctionsEnabled)
            {
                txtStatus.Text = "Network functions: Off\r\n\r\nThis station: " + NetworkBandAndChat.thisClientName;
                return;
            }
            // Form1 takes this PC for the server when its host name is the server name.
            bool isServer = Dns.GetHostName() == NetworkBandAndChat.ServerName;
            txtStatus.Text = "Network functions: On\r\n\r\n" +
                "Server: " + NetworkBandAndChat.ServerName + "\r\n" +
                "This station: " + NetworkBandAndChat.thisClientName + (isServer ? " (server)" : " (client)") + "\r\n" +
                "Logging method: " + (NetworkLogging.TCPNetworkLogging ? "TCP" : "File share") + "\r\n" +
                "Connection: " + (nbac.ClientConnectionStatus() ? "Connected" : "Not connected") + "\r\n\r\nStations:";
            lock (NetworkList.Networklist)
            {
                foreach (VariablesNetworkRecord row in NetworkList.Networklist)
                {
                    txtStatus.AppendText("\r\n" + row.fldStationName + "  " + row.fldBand);
                }
            }
        }

        #endregion

        #region Event Handlers

        private void frmNetworkDisplay_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                ShowStatus();
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ShowStatus();
        }

        /// <summary>
        /// The text is HTML-encoded so that a "<" typed in it cannot end the tag early.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            if (txtMessage.Text.Trim().Length == 0 || txtTo.Text.Trim().Length == 0)
            {
                return;
            }
            nbac.SendFromClientToServer("<BOR><MESG><TO>" + txtTo.Text.Trim() + "</TO><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><MSGTXT>" + WebUtility.HtmlEncode(txtMessage.Text.Trim()) + "</MSGTXT><EOR>");
            txtChat.AppendText(NetworkBandAndChat.thisClientName + " > " + txtTo.Text.Trim() + ": " + txtMessage.Text.Trim() + "\r\n");
            txtMessage.Clear();
        }

        // Raised on the network's thread.
        private void nbac_NewMessage(string message, string messageTo, string messageFrom)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() => txtChat.AppendText(messageFrom + " > " + messageTo + ": " + message + "\r\n")));
            }
        }

        private void frmNetworkDisplay_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Form1 shows this same window again later, so a user's close only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        #endregion
    }
}
