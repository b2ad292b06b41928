/*
 * frmNetworkSettings: Settings > Network (Ctrl+M). Switches the network functions (band status,
 * chat, spot relay) on or off, names the server and this station, and chooses how contacts are
 * shared: by a shared log file or by TCP, as the server or as one of its clients. OK keeps them
 * in NetworkBandAndChat and NetworkLogging and saves them; the network service reads them when
 * the program starts.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Keeps the network settings in static fields of NetworkBandAndChat and NetworkLogging, and
    /// this dialog only edits them. The constructor copies the current values into the controls, so
    /// the dialog opens on what is in effect, and nothing changes until OK. btnOK_Click writes the
    /// controls back to the static fields first. It then saves the enable flag and the two names to
    /// NetworkDisplaySettings.xml and calls MainWorker.SaveSettings. If saving throws, a message is
    /// shown, but the fields keep their new values and the dialog still ends with OK. Cancel
    /// carries DialogResult.Cancel and writes nothing.
    /// </summary>
    public class frmNetworkSettings : Form
    {
        #region Fields

        private CheckBox chkNetworkFunctions;
        private TextBox txtServerName;
        private TextBox txtClientName;
        private RadioButton rdoFileShare;
        private RadioButton rdoTCP;
        /// <summary>
        /// It stays enabled and is stored whichever radio button is checked, so its value is kept
        /// while file share is chosen.
        /// </summary>
        private CheckBox chkTCPClient;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmNetworkSettings()
        {
            InitializeComponent();
            chkNetworkFunctions.Checked = NetworkBandAndChat.NetworkFunctionsEnabled;
            txtServerName.Text = NetworkBandAndChat.ServerName;
            txtClientName.Text = NetworkBandAndChat.thisClientName;
            rdoTCP.Checked = NetworkLogging.TCPNetworkLogging;
            // Both radio buttons are set from one flag, so exactly one of them starts checked.
            rdoFileShare.Checked = !NetworkLogging.TCPNetworkLogging;
            chkTCPClient.Checked = NetworkLogging.TCPNetworkClient;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            chkNetworkFunctions = new CheckBox { Text = "Enable network functions (band status, messages, spots)", Location = new Point(12, 12), Size = new Size(440, 24), Name = "chkNetworkFunctions" };
            Label lblServer = new Label { Text = "Server name (host name of the server PC):", Location = new Point(12, 46), Size = new Size(300, 22) };
            txtServerName = new TextBox { Location = new Point(316, 44), Size = new Size(136, 26), Name = "txtServerName" };
            Label lblClient = new Label { Text = "This station's name on the network:", Location = new Point(12, 80), Size = new Size(300, 22) };
            txtClientName = new TextBox { Location = new Point(316, 78), Size = new Size(136, 26), Name = "txtClientName" };
            rdoFileShare = new RadioButton { Text = "Log by file share (all PCs open the same log file)", Location = new Point(12, 116), Size = new Size(440, 24), Name = "rdoFileShare" };
            rdoTCP = new RadioButton { Text = "Log by TCP (the server keeps the log file)", Location = new Point(12, 144), Size = new Size(440, 24), Name = "rdoTCP" };
            chkTCPClient = new CheckBox { Text = "This PC is a TCP client (not the server)", Location = new Point(32, 172), Size = new Size(420, 24), Name = "chkTCPClient" };
            btnOK = new Button { Text = "&OK", Location = new Point(266, 210), Size = new Size(90, 30), Name = "btnOK" };
            btnCancel = new Button { Text = "&Cancel", DialogResult = DialogResult.Cancel, Location = new Point(362, 210), Size = new Size(90, 30), Name = "btnCancel" };
            btnOK.Click += btnOK_Click;

            SuspendLayout();
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(464, 252);
            Controls.AddRange(new Control[] { chkNetworkFunctions, lblServer, txtServerName, lblClient, txtClientName, rdoFileShare, rdoTCP, chkTCPClient, btnOK, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmNetworkSettings";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Network";
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            NetworkBandAndChat.NetworkFunctionsEnabled = chkNetworkFunctions.Checked;
            NetworkBandAndChat.ServerName = txtServerName.Text.Trim();
            // An empty name keeps the host name, as LoadNetworkDisplaySettings does.
            NetworkBandAndChat.thisClientName = txtClientName.Text.Trim().Length > 0 ? txtClientName.Text.Trim() : Dns.GetHostName();
            NetworkLogging.TCPNetworkLogging = rdoTCP.Checked;
            NetworkLogging.TCPNetworkClient = chkTCPClient.Checked;
            try
            {
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                // The flag is stored as bool.ToString, that is "True" or "False".
                settings.UpdateUserPreferences("NetworkFunctionsEnabled", NetworkBandAndChat.NetworkFunctionsEnabled.ToString());
                settings.UpdateUserPreferences("ServerName", NetworkBandAndChat.ServerName);
                settings.UpdateUserPreferences("ClientName", NetworkBandAndChat.thisClientName);
                settings.SaveSettingsFile(MainWorker.userPathSettings + "\\NetworkDisplaySettings.xml");
                MainWorker.SaveSettings();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving network settings.\r\n\r\n" + ex.Message, "Error Saving Network Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
