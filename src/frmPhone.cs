/*
 * frmPhone: the voice keyer setup: the recorded F-key messages (Ctrl+P). A WAV file per F-key,
 * the PTT port and the F1 repeat delay. Save writes PHSettings.xml and loads it into
 * PhoneWaves; Cancel leaves them as they were.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Edits the voice keyer settings and hands them to PhoneWaves through PHSettings.xml. The
    /// constructor builds a table in which AddRow appends the port row, the delay row and eleven
    /// file rows. LoadValues then fills them from PhoneWaves and, for the delay, from the saved
    /// file. Each browse button carries its TextBox in Tag, so one handler serves every row. Save
    /// writes every field to the file, stops playback, closes the port and reloads PhoneWaves from
    /// that file. Only then does the form close; on an error it stays open with the entries intact.
    /// </summary>
    public class frmPhone : Form
    {
        #region Fields

        private TableLayoutPanel tblFields;
        private ComboBox cboPort;
        private NumericUpDown numRepeat;
        /// <summary>
        /// Index i is key "F" + (i + 1), F1 to F11, and the files array in LoadValues must list the
        /// same eleven.
        /// </summary>
        private TextBox[] txtFiles = new TextBox[11];
        private Button btnSave;
        private Button btnCancel;

        #endregion

        public frmPhone()
        {
            InitializeComponent();
            LoadValues();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            cboPort = new ComboBox();
            numRepeat = new NumericUpDown();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();

            tblFields.ColumnCount = 3;
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 36F));
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.Size = new Size(520, 400);

            // A port name may also be typed; empty means no PTT port.
            cboPort.Items.AddRange(SerialPort.GetPortNames());
            numRepeat.DecimalPlaces = 1;
            numRepeat.Increment = 0.5M;
            numRepeat.Maximum = 60;

            AddRow("PTT port:", cboPort, "cboPort", null);
            AddRow("F1 repeat delay (s):", numRepeat, "numRepeat", null);
            for (int i = 0; i < txtFiles.Length; i++)
            {
                txtFiles[i] = new TextBox();
                Button browse = new Button { Text = "...", Name = "btnF" + (i + 1), Tag = txtFiles[i] };
                browse.Click += btnBrowse_Click;
                AddRow("F" + (i + 1) + " wave file:", txtFiles[i], "txtF" + (i + 1), browse);
            }

            btnSave.Location = new Point(350, 420);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(85, 28);
            btnSave.Text = "&Save";
            btnSave.Click += btnSave_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(447, 420);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.Text = "&Cancel";
            btnCancel.Click += btnCancel_Click;

            AcceptButton = btnSave;
            CancelButton = btnCancel;
            ClientSize = new Size(544, 460);
            Controls.Add(tblFields);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmPhone";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Phone Setup";
            ResumeLayout(false);
            PerformLayout();
        }

        private void AddRow(string caption, Control box, string name, Button browse)
        {
            // RowCount starts at 0, so the port takes row 0, the delay row 1, and F1 to F11 rows 2
            // to 12.
            int row = tblFields.RowCount;
            tblFields.RowCount = row + 1;
            tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            box.Name = name;
            box.Dock = DockStyle.Fill;
            tblFields.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, row);
            tblFields.Controls.Add(box, 1, row);
            if (browse != null)
            {
                browse.Dock = DockStyle.Fill;
                tblFields.Controls.Add(browse, 2, row);
            }
        }

        #endregion

        #region Load And Save

        private void LoadValues()
        {
            cboPort.Text = PhoneWaves.comPortName ?? "";
            // PhoneWaves keeps its delay to itself, so the saved one is read back from its file.
            double delay = 2.0;
            string path = MainWorker.userPathSettings + "\\PHSettings.xml";
            if (ApplicationPath.FileExists(path))
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.LoadSettingsFile(path);
                // A value that does not parse leaves delay at 0, not 2, because TryParse zeroes
                // its out argument.
                double.TryParse(pm.GetUserPerferences("REPEATDELAY", "2"), out delay);
            }
            // NumericUpDown throws on a value outside its 0 to 60 range, so a stored 75 becomes 60
            // and -3 becomes 0.
            numRepeat.Value = (decimal)Math.Max(0, Math.Min(60, delay));
            string[] files = { PhoneWaves.F1String, PhoneWaves.F2String, PhoneWaves.F3String, PhoneWaves.F4String, PhoneWaves.F5String, PhoneWaves.F6String, PhoneWaves.F7String, PhoneWaves.F8String, PhoneWaves.F9String, PhoneWaves.F10String, PhoneWaves.F11String };
            for (int i = 0; i < txtFiles.Length; i++)
            {
                txtFiles[i].Text = files[i];
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            TextBox box = (TextBox)((Button)sender).Tag;
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Wave files (*.wav)|*.wav|All files (*.*)|*.*", FileName = box.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    box.Text = dialog.FileName;
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                UserPreferencesGeneric pm = new UserPreferencesGeneric();
                pm.UpdateUserPreferences("COMPORT", cboPort.Text.Trim());
                // The current culture matches the TryParse in LoadValues, so "2,5" written under a
                // comma-decimal culture reads back as 2.5.
                pm.UpdateUserPreferences("REPEATDELAY", numRepeat.Value.ToString(CultureInfo.CurrentCulture));
                for (int i = 0; i < txtFiles.Length; i++)
                {
                    pm.UpdateUserPreferences("F" + (i + 1), txtFiles[i].Text.Trim());
                }
                pm.SaveSettingsFile(MainWorker.userPathSettings + "\\PHSettings.xml");
                // The PTT port is closed so the next message opens the one now set.
                PhoneWaves.NAudioStop();
                PhoneWaves.ClosePort();
                // Reading the file just written gives PhoneWaves exactly what the form saved.
                PhoneWaves.LoadPhoneSettings(MainWorker.userPathSettings + "\\PHSettings.xml");
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving phone settings.\r\n\r\n" + ex.Message, "Error Saving Phone Settings", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close also ends the form when it is shown modeless, where the button's DialogResult
            // alone would not.
            Close();
        }

        #endregion
    }
}
