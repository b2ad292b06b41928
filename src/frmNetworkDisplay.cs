/*
 * frmNetworkDisplay: the network status window (Settings > Network display, Ctrl+N). Form1
 * creates one at start for its NetworkBandAndChat link, shows and hides it once so the window
 * exists, and shows it again on request; closing it only hides it, because Form1 keeps reusing
 * the same instance until it disposes it on exit. It shows whether the network functions are on,
 * the server and this station's names, the role of this station and its connection.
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

        #endregion

        public frmNetworkDisplay(NetworkBandAndChat networkBandAndChat)
        {
            nbac = networkBandAndChat;
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtStatus = new TextBox();
            btnRefresh = new Button();
            SuspendLayout();

            txtStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtStatus.Location = new Point(12, 12);
            txtStatus.Multiline = true;
            txtStatus.Name = "txtStatus";
            txtStatus.ReadOnly = true;
            txtStatus.ScrollBars = ScrollBars.Vertical;
            txtStatus.Size = new Size(396, 170);
            txtStatus.TabStop = false;

            btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnRefresh.Location = new Point(318, 192);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new Size(90, 28);
            btnRefresh.Text = "&Refresh";
            btnRefresh.Click += btnRefresh_Click;

            ClientSize = new Size(420, 232);
            Controls.Add(txtStatus);
            Controls.Add(btnRefresh);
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
                "Connection: " + (nbac.ClientConnectionStatus() ? "Connected" : "Not connected");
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
