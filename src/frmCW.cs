/*
 * frmCW: the CW keyer setup: port, keying option, speed and F-key messages (Ctrl+W). Save
 * writes CWSettings.xml (and the port to WinkeySettings.xml, for keying option 3) and loads
 * them into CW and Winkey; Cancel leaves them as they were.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCW : Form
    {
        #region Fields

        private TableLayoutPanel tblFields;
        private ComboBox cboPort;
        private ComboBox cboKeying;
        private NumericUpDown numWPM;
        private NumericUpDown numRepeat;
        private CheckBox chkShowMini;
        /// <summary>
        /// Eleven boxes stand for F1 to F11; their order must match the messages array in
        /// LoadValues and the "F1".."F11" keys in btnSave_Click.
        /// </summary>
        private TextBox[] txtMessages = new TextBox[11];
        private Label lblMacros;
        private Button btnSave;
        private Button btnCancel;

        #endregion

        public frmCW()
        {
            InitializeComponent();
            // LoadValues runs after InitializeComponent because it writes into the controls
            // created there.
            LoadValues();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            cboPort = new ComboBox();
            cboKeying = new ComboBox();
            numWPM = new NumericUpDown();
            numRepeat = new NumericUpDown();
            chkShowMini = new CheckBox();
            lblMacros = new Label();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();

            tblFields.ColumnCount = 2;
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.Size = new Size(470, 450);

            // A port name may also be typed, e.g. a device path that is not listed.
            cboPort.Items.AddRange(SerialPort.GetPortNames());
            cboKeying.DropDownStyle = ComboBoxStyle.DropDownList;
            cboKeying.Items.AddRange(new object[] { "None", "DTR", "RTS", "Winkeyer", "Rig interface" });
            numWPM.Minimum = 5;
            numWPM.Maximum = 60;
            numRepeat.DecimalPlaces = 1;
            numRepeat.Increment = 0.5M;
            numRepeat.Maximum = 60;

            AddRow("Port:", cboPort, "cboPort");
            AddRow("Keying:", cboKeying, "cboKeying");
            AddRow("Speed (WPM):", numWPM, "numWPM");
            AddRow("F1 repeat delay (s):", numRepeat, "numRepeat");
            for (int i = 0; i < txtMessages.Length; i++)
            {
                txtMessages[i] = new TextBox { CharacterCasing = CharacterCasing.Upper };
                AddRow("F" + (i + 1) + ":", txtMessages[i], "txtF" + (i + 1));
            }

            chkShowMini.AutoSize = true;
            chkShowMini.Location = new Point(12, 470);
            chkShowMini.Name = "chkShowMini";
            chkShowMini.Text = "Show the CW mini window at start";

            lblMacros.Location = new Point(12, 495);
            lblMacros.Size = new Size(470, 34);
            lblMacros.Text = "* = call,  # = RST sent,  ! = log the contact when sent,  RI: at the start = a command for the rig's own keyer";

            btnSave.Location = new Point(300, 535);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(85, 28);
            btnSave.Text = "&Save";
            btnSave.Click += btnSave_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(397, 535);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.Text = "&Cancel";
            btnCancel.Click += btnCancel_Click;

            AcceptButton = btnSave;
            CancelButton = btnCancel;
            ClientSize = new Size(494, 575);
            Controls.Add(tblFields);
            Controls.Add(chkShowMini);
            Controls.Add(lblMacros);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCW";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CW Setup";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Each call appends one row to tblFields, with its caption in column 0 and the control in
        /// column 1.
        /// </summary>
        private void AddRow(string caption, Control box, string name)
        {
            // RowCount starts at 0, so the first call fills row 0 (Port), and each box's TabIndex
            // follows the order of the AddRow calls.
            int row = tblFields.RowCount;
            tblFields.RowCount = row + 1;
            tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            box.Name = name;
            box.Dock = DockStyle.Fill;
            box.TabIndex = row;
            tblFields.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, row);
            tblFields.Controls.Add(box, 1, row);
        }

        #endregion

        #region Load And Save

        private void LoadValues()
        {
            cboPort.Text = CW.comPortName ?? "";
            // The stored option is clamped to the five list entries, 0 to 4; for example, 7 shows
            // as index 4, "Rig interface".
            cboKeying.SelectedIndex = Math.Max(0, Math.Min(4, CW.KeyingOption));
            // NumericUpDown.Value throws outside Minimum..Maximum, so the stored speed is clamped
            // to 5..60 first; a stored 3 shows as 5.
            numWPM.Value = Math.Max(5, Math.Min(60, CW.WordsPerMinute));
            // The delay is clamped to 0..60 to fit numRepeat's range before the cast to decimal.
            numRepeat.Value = (decimal)Math.Max(0, Math.Min(60, CW.RepeatDelay));
            chkShowMini.Checked = CW.ShowMiniOnStartup;
            // Index i here fills txtMessages[i], so F1String lands in the F1 box.
            string[] messages = { CW.F1String, CW.F2String, CW.F3String, CW.F4String, CW.F5String, CW.F6String, CW.F7String, CW.F8String, CW.F9String, CW.F10String, CW.F11String };
            for (int i = 0; i < txtMessages.Length; i++)
            {
                txtMessages[i].Text = messages[i];
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                // The keying option is saved as the list index, the same 0..4 scale that
                // LoadValues clamps to.
                pm.UpdateUserPreferences("KEYINGOPTION", cboKeying.SelectedIndex.ToString());
                pm.UpdateUserPreferences("COMPORT", cboPort.Text.Trim());
                pm.UpdateUserPreferences("WPM", numWPM.Value.ToString());
                pm.UpdateUserPreferences("REPEATDELAY", numRepeat.Value.ToString());
                pm.UpdateUserPreferences("SHOWMINI", chkShowMini.Checked.ToString());
                for (int i = 0; i < txtMessages.Length; i++)
                {
                    pm.UpdateUserPreferences("F" + (i + 1), txtMessages[i].Text);
                }
                // The file is written before the reload below, because LoadCWSettings reads these
                // values back from the file rather than from the form.
                pm.SaveSettingsFile(MainWorker.userPathSettings + "\\CWSettings.xml");

                // This second file gets only the port, and it is written whatever keying option is
                // chosen.
                UserPreferencesGeneric wk = new UserPreferencesGeneric();
                wk.UpdateUserPreferences("COMPORT", cboPort.Text.Trim());
                wk.SaveSettingsFile(MainWorker.userPathSettings + "\\WinkeySettings.xml");

                // The keyer is closed so the next message opens it on the port now set.
                Winkey.CloseWinkey();
                // CW and Winkey reload only after the keyer has been closed, so the new port is
                // the one used next.
                CW.LoadCWSettings(MainWorker.userPathSettings + "\\CWSettings.xml");
                Winkey.LoadWinkeySettings(MainWorker.userPathSettings + "\\WinkeySettings.xml");
                // The form closes only when every step succeeded; after an error it stays open
                // with the entered values.
                Close();
            }
            catch (Exception ex)
            {
                // Any file written before the failure stays on disk.
                MessageBox.Show("Error saving CW settings.\r\n\r\n" + ex.Message, "Error Saving CW Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
