/*
 * frmCabrillo: writes the log as a Cabrillo contest file (Files menu). The header takes the
 * contest, categories, location and name the user enters (filled from the station setup); then
 * one QSO line a contact in log order, and END-OF-LOG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCabrillo : Form
    {
        #region Fields

        private TableLayoutPanel tblFields;
        private TextBox txtContest;
        private TextBox txtCallsign;
        private ComboBox cboOperator;
        private ComboBox cboPower;
        private TextBox txtLocation;
        private TextBox txtName;
        private TextBox txtOperators;
        private Button btnWrite;
        private Button btnCancel;

        // Cabrillo names the bands above 30 MHz instead of giving a frequency.
        private static readonly Dictionary<string, string> vhfBands = new Dictionary<string, string>
        {
            { "6", "50" }, { "2", "144" }, { "125", "222" }, { "70", "432" }, { "33", "902" },
            { "23", "1.2G" }, { "13", "2.3G" }, { "9", "3.4G" }, { "6cm", "5.7G" }, { "3", "10G" }
        };
        // Lower band edges in kHz, for a contact logged without a frequency.
        private static readonly Dictionary<string, string> hfBands = new Dictionary<string, string>
        {
            { "160", "1800" }, { "80", "3500" }, { "60", "5330" }, { "40", "7000" }, { "30", "10100" },
            { "20", "14000" }, { "17", "18068" }, { "15", "21000" }, { "12", "24890" }, { "10", "28000" }
        };

        #endregion

        /// <summary>
        /// The header boxes are filled from the station setup and can be edited before writing.
        /// </summary>
        public frmCabrillo()
        {
            InitializeComponent();
            txtCallsign.Text = Variables.userCall;
            // The section is used when one is set; otherwise the state is used.
            txtLocation.Text = Variables.userSection.Length > 0 ? Variables.userSection : Variables.userState;
            txtName.Text = Variables.userName;
            // With no operator list set, the own call is used.
            txtOperators.Text = Variables.userOperator.Length > 0 ? Variables.userOperator : Variables.userCall;
            // Both lists start at their first entry, SINGLE-OP and HIGH.
            cboOperator.SelectedIndex = 0;
            cboPower.SelectedIndex = 0;
            if (QSOList.QSOlist.Count > 0)
            {
                // The contest name comes from the first contact; an empty log leaves it blank.
                txtContest.Text = QSOList.QSOlist[0].fldContestID;
            }
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            txtContest = new TextBox();
            txtCallsign = new TextBox();
            cboOperator = new ComboBox();
            cboPower = new ComboBox();
            txtLocation = new TextBox();
            txtName = new TextBox();
            txtOperators = new TextBox();
            btnWrite = new Button();
            btnCancel = new Button();
            SuspendLayout();

            tblFields.ColumnCount = 2;
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.Size = new Size(420, 200);

            txtContest.CharacterCasing = CharacterCasing.Upper;
            txtCallsign.CharacterCasing = CharacterCasing.Upper;
            txtLocation.CharacterCasing = CharacterCasing.Upper;
            txtOperators.CharacterCasing = CharacterCasing.Upper;
            cboOperator.DropDownStyle = ComboBoxStyle.DropDownList;
            cboOperator.Items.AddRange(new object[] { "SINGLE-OP", "MULTI-OP", "CHECKLOG" });
            cboPower.DropDownStyle = ComboBoxStyle.DropDownList;
            cboPower.Items.AddRange(new object[] { "HIGH", "LOW", "QRP" });

            AddRow("Contest:", txtContest, "txtContest");
            AddRow("Callsign:", txtCallsign, "txtCallsign");
            AddRow("Category operator:", cboOperator, "cboOperator");
            AddRow("Category power:", cboPower, "cboPower");
            AddRow("Location:", txtLocation, "txtLocation");
            AddRow("Name:", txtName, "txtName");
            AddRow("Operators:", txtOperators, "txtOperators");

            btnWrite.Location = new Point(250, 222);
            btnWrite.Name = "btnWrite";
            btnWrite.Size = new Size(85, 28);
            btnWrite.TabIndex = 20;
            btnWrite.Text = "&Write File";
            btnWrite.Click += btnWrite_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(347, 222);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 21;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnWrite;
            CancelButton = btnCancel;
            ClientSize = new Size(444, 262);
            Controls.Add(tblFields);
            Controls.Add(btnWrite);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCabrillo";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Write Cabrillo File";
            ResumeLayout(false);
            PerformLayout();
        }

        private void AddRow(string caption, Control box, string name)
        {
            int row = tblFields.RowCount;
            tblFields.RowCount = row + 1;
            tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            box.Name = name;
            box.Dock = DockStyle.Fill;
            // TabIndex equals the row, so tabbing follows the AddRow order; the buttons get 20 and
            // 21 to come after all rows.
            box.TabIndex = row;
            tblFields.Controls.Add(new Label { Text = caption, AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, 0, row);
            tblFields.Controls.Add(box, 1, row);
        }

        #endregion

        #region Cabrillo

        /// <summary>
        /// One contact as a Cabrillo 3.0 QSO line: frequency in kHz below 30 MHz (the band name
        /// above), mode, date, time, then call, RST and exchange sent and received in fixed columns.
        /// The exchange is the serial number when one was logged, else the section, state or zone.
        /// </summary>
        public static string QSOLine(VariablesQSORecord qso, string myCall)
        {
            // The first non-empty value wins; for example, with no serial and no section logged
            // but a state of "WA", the exchange is "WA".
            string sentExchange = FirstOf(qso.fldSerialNoS, Variables.userSection, Variables.userState, Variables.userCQZone);
            string rcvdExchange = FirstOf(qso.fldSerialNoR, qso.fldSection, qso.fldState, qso.fldCQZone);
            // Slashes in the logged date become hyphens; other date formats pass through
            // unchanged.
            string date = (qso.fldDateStr ?? "").Replace('/', '-');
            string time = (qso.fldTimeOnStr ?? "").Replace(":", "");
            // The time loses its colons and any seconds; "14:32:10" becomes "143210" and then
            // "1432".
            time = time.Length > 4 ? time.Substring(0, 4) : time;
            // The frequency is right-aligned in 5 characters, and call, RST and exchange are
            // left-aligned in 13, 3 and 6. Longer values are not cut and push the later columns
            // right, and TrimEnd drops the padding left by an empty last column.
            return string.Format("QSO: {0,5} {1} {2} {3} {4,-13} {5,-3} {6,-6} {7,-13} {8,-3} {9,-6}",
                Frequency(qso), Mode(qso), date, time, myCall, qso.fldRstS ?? "", sentExchange,
                qso.fldCall ?? "", qso.fldRstR ?? "", rcvdExchange).TrimEnd();
        }

        /// <summary>
        /// The result is the first value that is neither null nor empty, trimmed; a value of only
        /// spaces counts as present and gives "". If every value is empty, the result is "".
        /// </summary>
        private static string FirstOf(params string[] values)
        {
            foreach (string v in values)
            {
                if (!string.IsNullOrEmpty(v))
                {
                    return v.Trim();
                }
            }
            return "";
        }

        private static string Frequency(VariablesQSORecord qso)
        {
            // The band is lower-cased so "6CM" matches the "6cm" key.
            string band = (qso.fldBand ?? "").Trim().ToLower();
            // A VHF band wins over any logged frequency; band "2" gives "144".
            if (vhfBands.ContainsKey(band))
            {
                return vhfBands[band];
            }
            double mhz;
            // The log may hold a comma as the decimal separator.
            if (double.TryParse((qso.fldFrequency ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out mhz) && mhz > 0 && mhz < 30)
            {
                return Math.Round(mhz * 1000).ToString(CultureInfo.InvariantCulture);
            }
            // Without a usable frequency, band "40" gives its edge "7000"; an unknown band is
            // passed through as it is, and an empty band gives "".
            return hfBands.ContainsKey(band) ? hfBands[band] : band;
        }

        private static string Mode(VariablesQSORecord qso)
        {
            string mode = (qso.fldMode ?? "").Trim().ToUpper();
            // PH_CWorDig sorts the mode: CW stays "CW", FM is kept as "FM", other phone modes
            // become "PH", RTTY becomes "RY", and everything else is "DG".
            switch (RigInterface.PH_CWorDig(mode))
            {
                case "CW":
                    return "CW";
                case "PH":
                    return mode == "FM" ? "FM" : "PH";
            }
            return mode == "RTTY" ? "RY" : "DG";
        }

        /// <summary>
        /// The whole file: header from the form, a QSO line a contact, END-OF-LOG.
        /// </summary>
        private string CabrilloText()
        {
            // Header lines and QSO lines all end in CR LF.
            StringBuilder c = new StringBuilder();
            c.Append("START-OF-LOG: 3.0\r\n");
            c.Append("CREATED-BY: FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion + "\r\n");
            c.Append("CONTEST: " + txtContest.Text.Trim() + "\r\n");
            c.Append("CALLSIGN: " + txtCallsign.Text.Trim() + "\r\n");
            c.Append("CATEGORY-OPERATOR: " + cboOperator.Text + "\r\n");
            c.Append("CATEGORY-POWER: " + cboPower.Text + "\r\n");
            c.Append("LOCATION: " + txtLocation.Text.Trim() + "\r\n");
            c.Append("NAME: " + txtName.Text.Trim() + "\r\n");
            c.Append("OPERATORS: " + txtOperators.Text.Trim() + "\r\n");
            // Every loaded contact is written in list order, whatever its contest ID.
            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                // The call in the form box, not the station setup, goes into every QSO line, so an
                // edit there applies to the whole file.
                c.Append(QSOLine(qso, txtCallsign.Text.Trim()) + "\r\n");
            }
            c.Append("END-OF-LOG:\r\n");
            return c.ToString();
        }

        #endregion

        #region Event Handlers

        private void btnWrite_Click(object sender, EventArgs e)
        {
            // The call is required because it fills every QSO line and names the default file.
            if (txtCallsign.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter the call sign the log was made under.", "Call Sign Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtCallsign.Focus();
                return;
            }
            // Each "/" in the call becomes "_" in the suggested file name, since a slash would
            // read as a folder separator.
            SaveFileDialog dlg = new SaveFileDialog
            {
                InitialDirectory = MainWorker.userPathSettings,
                FileName = txtCallsign.Text.Trim().Replace('/', '_') + ".log",
                Filter = "Cabrillo files (*.log)|*.log|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };
            // Cancelling the save dialog leaves this form open.
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                // The whole text is built first and then written in one call, replacing any file
                // of that name.
                File.WriteAllText(dlg.FileName, CabrilloText());
                MessageBox.Show("The Cabrillo file was written to:\r\n\r\n" + dlg.FileName, "Cabrillo File Complete.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // After a write error the form stays open, so the user can try again with another
                // path.
                MessageBox.Show("Error writing the Cabrillo file.\r\n\r\n" + dlg.FileName + "\r\n\r\n" + ex.Message, "Error Writing Cabrillo File", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion
    }
}
