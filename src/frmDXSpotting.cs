/*
 * frmDXSpotting: the DX spotting setup (Settings > DX Spotting > Configure, Ctrl+D). It edits
 * DXSpottingSettings.xml, the file TelnetWorker.LoadTelnetSettings reads: spotting on or off,
 * the source of spots (the cluster or the network server), the cluster's host, port and login,
 * keep-alive, the continents, bands and modes listed, whether worked calls are listed, and the
 * alert sounds and speech.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Edits the DX spotting settings file given to the constructor. LoadValues fills the controls
    /// from two sources: host, port, login and keep-alive minutes come from the file, while the
    /// on/off switches, source, continents, alerts, hidden bands and modes and duplicate blocking
    /// come from the running TelnetWorker and DXFiltering, so they show what is in effect. OK
    /// checks the port, the minutes and, for an enabled cluster source, the host. It then writes
    /// every value into a new preferences object and saves it to the same path. A failed check or
    /// save keeps the dialog open.
    /// </summary>
    public class frmDXSpotting : Form
    {
        #region Fields

        /// <summary>
        /// The same path is read in LoadValues and written in btnOK_Click.
        /// </summary>
        private readonly string settingsFile;
        private CheckBox chkEnabled;
        private ComboBox cboSource;
        private TextBox txtHost;
        private TextBox txtPort;
        private TextBox txtLogin;
        private CheckBox chkKeepAlive;
        private TextBox txtKeepAliveMinutes;
        private CheckedListBox clbContinents;
        private CheckedListBox clbBands;
        private CheckedListBox clbModes;
        private CheckBox chkBlockDuplicates;
        private CheckedListBox clbAlerts;
        private Button btnOK;
        private Button btnCancel;

        // The keys of DXSpottingSettings.xml behind the continent and alert lists, in list order.
        private static readonly string[] continentKeys = { "DISPLAYAF", "DISPLAYAS", "DISPLAYEU", "DISPLAYNA", "DISPLAYOC", "DISPLAYSA" };
        private static readonly string[] alertKeys = { "PLAYDXAUDIO", "PLAYDXSPEAK", "PLAYNEEDEDAUDIO", "PLAYNEEDEDSPEAK" };
        /// <summary>
        /// These texts are the list items and also the values matched against
        /// DXFiltering.HiddenBands and stored in HIDEBANDS, so a band's check mark reflects its
        /// hidden state only if it is spelled the same in each place.
        /// </summary>
        private static readonly string[] bands = { "160", "80", "60", "40", "30", "20", "17", "15", "12", "10", "6", "2", "1.25", "70", "33", "23" };
        /// <summary>
        /// Mode texts are used the same way, for HiddenModes and HIDEMODES.
        /// </summary>
        private static readonly string[] modes = { "CW", "PH", "DIG" };

        #endregion

        public frmDXSpotting(string settingsFile)
        {
            this.settingsFile = settingsFile;
            InitializeComponent();
            LoadValues();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            chkEnabled = new CheckBox();
            cboSource = new ComboBox();
            txtHost = new TextBox();
            txtPort = new TextBox();
            txtLogin = new TextBox();
            chkKeepAlive = new CheckBox();
            txtKeepAliveMinutes = new TextBox();
            clbContinents = new CheckedListBox();
            clbBands = new CheckedListBox();
            clbModes = new CheckedListBox();
            chkBlockDuplicates = new CheckBox();
            clbAlerts = new CheckedListBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            chkEnabled.AutoSize = true;
            chkEnabled.Location = new Point(12, 12);
            chkEnabled.Name = "chkEnabled";
            chkEnabled.Text = "Enable DX spotting";

            cboSource.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSource.Items.AddRange(new object[] { "DX cluster (telnet)", "Network server" });
            AddRow("Spots from:", cboSource, "cboSource", 40);
            AddRow("Cluster host:", txtHost, "txtHost", 70);
            AddRow("Port:", txtPort, "txtPort", 100);
            AddRow("Login (empty: your call):", txtLogin, "txtLogin", 130);

            chkKeepAlive.AutoSize = true;
            chkKeepAlive.Location = new Point(12, 162);
            chkKeepAlive.Name = "chkKeepAlive";
            chkKeepAlive.Text = "Keep alive: send a blank line after minutes:";
            txtKeepAliveMinutes.Location = new Point(330, 160);
            txtKeepAliveMinutes.Name = "txtKeepAliveMinutes";
            txtKeepAliveMinutes.Size = new Size(60, 23);

            AddList("Continents listed:", clbContinents, "clbContinents", 12, new object[] { "AF", "AS", "EU", "NA", "OC", "SA" });
            AddList("Bands listed:", clbBands, "clbBands", 132, bands);
            AddList("Modes listed:", clbModes, "clbModes", 252, modes);
            AddList("Alerts:", clbAlerts, "clbAlerts", 372, new object[] { "DX sound", "DX speech", "Needed sound", "Needed speech" });
            clbAlerts.Width = 150;

            chkBlockDuplicates.AutoSize = true;
            chkBlockDuplicates.Location = new Point(12, 345);
            chkBlockDuplicates.Name = "chkBlockDuplicates";
            chkBlockDuplicates.Text = "Leave out calls already worked on the band and mode";

            btnOK.Location = new Point(342, 380);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(437, 380);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(534, 420);
            Controls.AddRange(new Control[] { chkEnabled, chkKeepAlive, txtKeepAliveMinutes, chkBlockDuplicates, btnOK, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmDXSpotting";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DX Spotting";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The caption goes on the left and the box at x 215 on the same row; the label sits 3
        /// pixels lower to line up with the box's text.
        /// </summary>
        private void AddRow(string caption, Control box, string name, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), Size = new Size(200, 20) });
            box.Name = name;
            box.Location = new Point(215, top);
            box.Size = new Size(175, 23);
            Controls.Add(box);
        }

        /// <summary>
        /// All four lists share one row at y 212, spaced across by left; CheckOnClick lets a single
        /// click toggle an item.
        /// </summary>
        private void AddList(string caption, CheckedListBox list, string name, int left, object[] items)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(left, 190), Size = new Size(115, 20) });
            list.CheckOnClick = true;
            list.Items.AddRange(items);
            list.Location = new Point(left, 212);
            list.Name = name;
            list.Size = new Size(110, 125);
            Controls.Add(list);
        }

        #endregion

        #region Load And Save

        private void LoadValues()
        {
            UserPreferencesGeneric pm = new UserPreferencesGeneric();
            // With no file, or when loading fails, the values read below fall back to the defaults
            // passed in (port 7300, 10 minutes).
            if (ApplicationPath.FileExists(settingsFile))
            {
                try
                {
                    pm.LoadSettingsFile(settingsFile);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error loading DX spotting settings.\r\n\r\n" + ex.Message, "Error Loading DX Spotting Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            TelnetWorker t = MainWorker.telnetWorker;
            chkEnabled.Checked = t.TelnetEnabled();
            // A source of 1 selects Network server; any other value shows the cluster.
            cboSource.SelectedIndex = t.TelnetDXDataSource() == 1 ? 1 : 0;
            txtHost.Text = pm.GetUserPerferences("HOST", "");
            txtPort.Text = pm.GetUserPerferences("PORT", "7300");
            txtLogin.Text = pm.GetUserPerferences("LOGIN", "");
            chkKeepAlive.Checked = t.TelnetKeepAliveEnabled();
            txtKeepAliveMinutes.Text = pm.GetUserPerferences("KEEPALIVEMINUTES", "10");
            // These arrays follow the list order, which matches continentKeys and alertKeys, so
            // index i sets the same item that btnOK_Click saves under key i.
            bool[] continents = { t.DisplayAF(), t.DisplayAS(), t.DisplayEU(), t.DisplayNA(), t.DisplayOC(), t.DisplaySA() };
            bool[] alerts = { t.PlayDXAudio(), t.PlayDXSpeak(), t.PlayNeededSpotAudio(), t.PlayNeededSpotSpeak() };
            for (int i = 0; i < continents.Length; i++)
            {
                clbContinents.SetItemChecked(i, continents[i]);
            }
            for (int i = 0; i < alerts.Length; i++)
            {
                clbAlerts.SetItemChecked(i, alerts[i]);
            }
            for (int i = 0; i < bands.Length; i++)
            {
                // A band is checked when it is not hidden.
                clbBands.SetItemChecked(i, !DXFiltering.HiddenBands.Contains(bands[i]));
            }
            for (int i = 0; i < modes.Length; i++)
            {
                clbModes.SetItemChecked(i, !DXFiltering.HiddenModes.Contains(modes[i]));
            }
            chkBlockDuplicates.Checked = DXFiltering.BlockDuplicates;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int port;
            int minutes;
            // The checks run in this order and stop at the first failure, putting the focus on
            // that field.
            if (!int.TryParse(txtPort.Text.Trim(), out port) || port < 1 || port > 65535)
            {
                MessageBox.Show("Please enter the cluster's port, a number from 1 to 65535.", "Port", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtPort.Focus();
                return;
            }
            if (!int.TryParse(txtKeepAliveMinutes.Text.Trim(), out minutes) || minutes < 1)
            {
                MessageBox.Show("Please enter the keep-alive minutes as a whole number of at least 1.", "Keep Alive", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtKeepAliveMinutes.Focus();
                return;
            }
            // A host is required only when spotting is enabled and the cluster is the source; a
            // network server setup can leave it empty.
            if (chkEnabled.Checked && cboSource.SelectedIndex == 0 && txtHost.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter the host name or address of the DX cluster.", "Cluster Host", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtHost.Focus();
                return;
            }

            UserPreferencesGeneric pm = new UserPreferencesGeneric();
            // Booleans are stored as "True" or "False", and the source as its list index: 0 for
            // the cluster, 1 for the network server.
            pm.UpdateUserPreferences("ENABLED", chkEnabled.Checked.ToString());
            pm.UpdateUserPreferences("DATASOURCE", cboSource.SelectedIndex.ToString());
            pm.UpdateUserPreferences("HOST", txtHost.Text.Trim());
            pm.UpdateUserPreferences("PORT", port.ToString());
            // The login is stored trimmed and upper-cased.
            pm.UpdateUserPreferences("LOGIN", txtLogin.Text.Trim().ToUpper());
            pm.UpdateUserPreferences("KEEPALIVE", chkKeepAlive.Checked.ToString());
            pm.UpdateUserPreferences("KEEPALIVEMINUTES", minutes.ToString());
            for (int i = 0; i < continentKeys.Length; i++)
            {
                pm.UpdateUserPreferences(continentKeys[i], clbContinents.GetItemChecked(i).ToString());
            }
            for (int i = 0; i < alertKeys.Length; i++)
            {
                pm.UpdateUserPreferences(alertKeys[i], clbAlerts.GetItemChecked(i).ToString());
            }
            // Example: with only 60 and 2 unchecked, HIDEBANDS becomes "60,2".
            pm.UpdateUserPreferences("HIDEBANDS", Unchecked(clbBands));
            pm.UpdateUserPreferences("HIDEMODES", Unchecked(clbModes));
            pm.UpdateUserPreferences("BLOCKDUPLICATES", chkBlockDuplicates.Checked.ToString());
            try
            {
                pm.SaveSettingsFile(settingsFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving DX spotting settings.\r\n\r\n" + ex.Message, "Error Saving DX Spotting Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // On a save error the dialog stays open and keeps the entries.
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        // The items left unchecked, comma separated: the file keeps what is filtered out.
        private static string Unchecked(CheckedListBox list)
        {
            string s = "";
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (!list.GetItemChecked(i))
                {
                    s += (s.Length > 0 ? "," : "") + list.Items[i];
                }
            }
            return s;
        }

        #endregion
    }
}
