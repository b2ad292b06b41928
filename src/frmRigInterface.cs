/*
 * frmRigInterface: the rig interface setup for the given rig link (Ctrl+R). It edits the rig
 * settings that RigInterface keeps (which OmniRig rig, how often it is polled, what the rig hands
 * back to the entry fields, band changes and Ctrl key tuning). OK saves them to RigSettings.xml
 * and reopens the link, so the choice takes effect at once; Cancel leaves them as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmRigInterface : Form
    {
        #region Fields

        /// <summary>
        /// The rig settings themselves are static on RigInterface; this instance is used only to
        /// close and reopen the link.
        /// </summary>
        private readonly RigInterface rfi;
        private ComboBox cboRig;
        private NumericUpDown numPolling;
        private CheckBox chkReturnFrequency;
        private CheckBox chkReturnMode;
        private CheckBox chkChangeRigWithBand;
        private CheckBox chkCtrlKeyTuning;
        private Label lblStatus;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmRigInterface(RigInterface rig)
        {
            rfi = rig;
            InitializeComponent();
            cboRig.Text = RigInterface.RigName;
            // Clamped because a NumericUpDown throws when given a value outside 50 to 10000; a
            // stored 20 shows as 50, a stored 20000 as 10000.
            numPolling.Value = Math.Max(numPolling.Minimum, Math.Min(numPolling.Maximum, RigInterface.PollingInterval));
            chkReturnFrequency.Checked = RigInterface.ReturnFrequency;
            chkReturnMode.Checked = RigInterface.ReturnMode;
            chkChangeRigWithBand.Checked = RigInterface.ChangeRigWhenChangingBandFromSoftware;
            chkCtrlKeyTuning.Checked = RigInterface.EnableCtrlKeyTuning;
            // The status is read once when the form is built and is not updated while it is open.
            lblStatus.Text = RigInterface.PollingRig ? RigInterface.RigName + " is on-line." : "No rig is being polled.";
        }

        #region Component Setup

        private void InitializeComponent()
        {
            cboRig = new ComboBox();
            numPolling = new NumericUpDown();
            chkReturnFrequency = new CheckBox();
            chkReturnMode = new CheckBox();
            chkChangeRigWithBand = new CheckBox();
            chkCtrlKeyTuning = new CheckBox();
            lblStatus = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            Controls.Add(new Label { Text = "Rig:", Location = new Point(12, 15), AutoSize = true });
            cboRig.DropDownStyle = ComboBoxStyle.DropDownList;
            cboRig.Items.AddRange(new object[] { "None", "OmniRig Rig1", "OmniRig Rig2" });
            cboRig.Location = new Point(190, 12);
            cboRig.Name = "cboRig";
            cboRig.Size = new Size(200, 26);
            cboRig.TabIndex = 0;

            Controls.Add(new Label { Text = "Polling interval (ms):", Location = new Point(12, 49), AutoSize = true });
            numPolling.Location = new Point(190, 46);
            numPolling.Minimum = 50;
            numPolling.Maximum = 10000;
            numPolling.Increment = 50;
            numPolling.Name = "numPolling";
            numPolling.Size = new Size(100, 26);
            numPolling.TabIndex = 1;

            AddCheckBox(chkReturnFrequency, "chkReturnFrequency", "Frequency and band from the rig", 84, 2);
            AddCheckBox(chkReturnMode, "chkReturnMode", "Mode from the rig", 112, 3);
            AddCheckBox(chkChangeRigWithBand, "chkChangeRigWithBand", "Changing the band in the program tunes the rig", 140, 4);
            AddCheckBox(chkCtrlKeyTuning, "chkCtrlKeyTuning", "Ctrl (+Shift) + arrows and Page Up/Down tune the rig", 168, 5);

            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(12, 202);
            lblStatus.Name = "lblStatus";

            btnOK.Location = new Point(212, 232);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 6;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(305, 232);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "&Cancel";
            btnCancel.Click += (s, e) => Close();

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(404, 272);
            Controls.Add(cboRig);
            Controls.Add(numPolling);
            Controls.Add(lblStatus);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmRigInterface";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Rig Interface";
            Load += (s, e) => FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmRigInterface.xml", true, true, false, false, 1);
            FormClosing += (s, e) => FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmRigInterface.xml", false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Places a check box at the left edge at the given height; the four boxes sit 28 points
        /// apart.
        /// </summary>
        private void AddCheckBox(CheckBox box, string name, string text, int top, int tabIndex)
        {
            box.AutoSize = true;
            box.Location = new Point(12, top);
            box.Name = name;
            box.TabIndex = tabIndex;
            box.Text = text;
            Controls.Add(box);
        }

        #endregion

        #region Save

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty selection is stored as None.
            RigInterface.RigName = cboRig.Text.Length > 0 ? cboRig.Text : "None";
            RigInterface.PollingInterval = (int)numPolling.Value;
            RigInterface.ReturnFrequency = chkReturnFrequency.Checked;
            RigInterface.ReturnMode = chkReturnMode.Checked;
            RigInterface.ChangeRigWhenChangingBandFromSoftware = chkChangeRigWithBand.Checked;
            RigInterface.EnableCtrlKeyTuning = chkCtrlKeyTuning.Checked;
            // Saved before the link is touched, so the file holds the choice even if the rig then
            // fails to open.
            RigInterface.SaveRigInterfaceSettings(MainWorker.userPathSettings + "\\RigSettings.xml");

            // The link is reopened so the rig and polling interval chosen take effect now.
            rfi.ClosePort();
            // With None the link stays closed; when OpenPort returns false the link is closed
            // again.
            if (RigInterface.RigName != "None" && !rfi.OpenPort())
            {
                rfi.ClosePort();
            }
            Close();
        }

        #endregion
    }
}
