/*
 * frmListDuplicates: chooses what makes two records possible duplicates. The caller reads the
 * four match flags and the time window (in minutes) after the dialog closes. The flags are
 * taken from the boxes however the window closes, as the caller lists on whatever it reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmListDuplicates : Form
    {
        #region Fields

        /// <summary>
        /// These defaults are replaced by the FormClosing handler, so only the values read after
        /// the dialog closes count; the boxes themselves start with call, band and mode ticked.
        /// </summary>
        public bool call = false;
        public bool dateTime = false;
        public bool band = false;
        public bool mode = false;
        // Minutes; the caller turns it into seconds.
        public int timeWindow = 0;

        private CheckBox chkCall;
        private CheckBox chkDateTime;
        private NumericUpDown numMinutes;
        private Label lblMinutes;
        private CheckBox chkBand;
        private CheckBox chkMode;
        private Button btnOK;

        #endregion

        public frmListDuplicates()
        {
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            chkCall = new CheckBox();
            chkDateTime = new CheckBox();
            numMinutes = new NumericUpDown();
            lblMinutes = new Label();
            chkBand = new CheckBox();
            chkMode = new CheckBox();
            btnOK = new Button();
            SuspendLayout();

            chkCall.AutoSize = true;
            chkCall.Checked = true;
            chkCall.Location = new Point(12, 12);
            chkCall.Name = "chkCall";
            chkCall.TabIndex = 0;
            chkCall.Text = "Same call";

            chkDateTime.AutoSize = true;
            chkDateTime.Location = new Point(12, 40);
            chkDateTime.Name = "chkDateTime";
            chkDateTime.TabIndex = 1;
            chkDateTime.Text = "Date and time within";

            numMinutes.Location = new Point(170, 38);
            numMinutes.Maximum = 100000;
            numMinutes.Name = "numMinutes";
            numMinutes.Size = new Size(70, 20);
            numMinutes.TabIndex = 2;
            numMinutes.Value = 10;

            lblMinutes.Location = new Point(245, 41);
            lblMinutes.Size = new Size(60, 20);
            lblMinutes.Text = "minutes";

            chkBand.AutoSize = true;
            chkBand.Checked = true;
            chkBand.Location = new Point(12, 68);
            chkBand.Name = "chkBand";
            chkBand.TabIndex = 3;
            chkBand.Text = "Same band";

            chkMode.AutoSize = true;
            chkMode.Checked = true;
            chkMode.Location = new Point(12, 96);
            chkMode.Name = "chkMode";
            chkMode.TabIndex = 4;
            chkMode.Text = "Same mode";

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(215, 125);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 5;
            btnOK.Text = "&List";

            AcceptButton = btnOK;
            ClientSize = new Size(312, 165);
            Controls.Add(chkCall);
            Controls.Add(chkDateTime);
            Controls.Add(numMinutes);
            Controls.Add(lblMinutes);
            Controls.Add(chkBand);
            Controls.Add(chkMode);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmListDuplicates";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "List Possible Duplicates";
            FormClosing += frmListDuplicates_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// This handler runs however the window closes, including through the close box, since the
        /// form has neither a Cancel button nor a CancelButton.
        /// </summary>
        private void frmListDuplicates_FormClosing(object sender, FormClosingEventArgs e)
        {
            call = chkCall.Checked;
            dateTime = chkDateTime.Checked;
            band = chkBand.Checked;
            mode = chkMode.Checked;
            // The box allows 0 to 100000, so the cast to int always fits.
            timeWindow = (int)numMinutes.Value;
        }
    }
}
