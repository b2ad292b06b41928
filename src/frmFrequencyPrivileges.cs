/*
 * frmFrequencyPrivileges: the band plan for the licence class chosen (Ctrl+I). It lists the
 * segments of BandPlan.txt for the class kept in Variables.FrequencyPrivilegesLicenseClass, and
 * each second checks the rig's frequency and mode against them, warning when they are outside.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The plan list and the check both read Variables.FrequencyPrivilegesLicenseClass, not the
    /// combo box. So the combo's handler must store the choice before it calls ListPlan and
    /// CheckFrequency.
    /// </summary>
    public class frmFrequencyPrivileges : Form
    {
        #region Fields

        private ComboBox cboClass;
        private ListView lvPlan;
        private Label lblCheck;
        private Timer tmrCheck;

        #endregion

        public frmFrequencyPrivileges()
        {
            InitializeComponent();
            // The choices are the distinct licence classes in the loaded privilege list, in the
            // order they first appear.
            cboClass.Items.AddRange(FrequencyPrivilegeList.FrequencyprivilegeList.Select(f => f.fldLicenseClass).Distinct().ToArray());
            // On a DropDownList, setting Text selects a matching item, which may fire
            // SelectedIndexChanged and list the plan before the calls below. A class that isn't in
            // the list leaves nothing selected.
            cboClass.Text = Variables.FrequencyPrivilegesLicenseClass;
            ListPlan();
            // The check runs at once so the label isn't blank until the timer's first tick a
            // second later.
            CheckFrequency();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            cboClass = new ComboBox();
            lvPlan = new ListView();
            lblCheck = new Label();
            tmrCheck = new Timer();
            SuspendLayout();

            Controls.Add(new Label { Text = "Licence class:", Location = new Point(12, 15), AutoSize = true });
            cboClass.DropDownStyle = ComboBoxStyle.DropDownList;
            cboClass.Location = new Point(130, 12);
            cboClass.Name = "cboClass";
            cboClass.Size = new Size(150, 26);
            cboClass.SelectedIndexChanged += cboClass_SelectedIndexChanged;

            lblCheck.AutoSize = true;
            lblCheck.Location = new Point(12, 46);
            lblCheck.Name = "lblCheck";

            lvPlan.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvPlan.Columns.Add("Band", 70);
            lvPlan.Columns.Add("Mode", 70);
            lvPlan.Columns.Add("From (MHz)", 110);
            lvPlan.Columns.Add("To (MHz)", 110);
            lvPlan.FullRowSelect = true;
            lvPlan.Location = new Point(12, 72);
            lvPlan.Name = "lvPlan";
            lvPlan.Size = new Size(380, 360);
            lvPlan.View = View.Details;

            tmrCheck.Interval = 1000;
            tmrCheck.Enabled = true;
            tmrCheck.Tick += (s, e) => CheckFrequency();

            ClientSize = new Size(404, 444);
            Controls.Add(cboClass);
            Controls.Add(lblCheck);
            Controls.Add(lvPlan);
            Name = "frmFrequencyPrivileges";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Frequency Privileges (band plan of " + FrequencyPrivileges.LastUpdatedDate + ")";
            Load += (s, e) => FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmFrequencyPrivileges.xml", false, true, false, false, 1);
            FormClosing += (s, e) =>
            {
                tmrCheck.Enabled = false;
                FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmFrequencyPrivileges.xml", false);
            };
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region List And Check

        private void cboClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Kept in the settings (MainWorker.SaveSettings), so the class chosen stays chosen.
            Variables.FrequencyPrivilegesLicenseClass = cboClass.Text;
            ListPlan();
            CheckFrequency();
        }

        private void ListPlan()
        {
            // BeginUpdate and EndUpdate hold back repainting until every row is added.
            lvPlan.BeginUpdate();
            lvPlan.Items.Clear();
            // Only rows whose class equals the stored class exactly are listed; with no class
            // chosen, the list stays empty.
            foreach (VariablesFrequencyList f in FrequencyPrivilegeList.FrequencyprivilegeList.Where(f => f.fldLicenseClass == Variables.FrequencyPrivilegesLicenseClass))
            {
                // Limits are shown with four decimals, so 14.025 appears as "14.0250".
                lvPlan.Items.Add(new ListViewItem(new[] { f.fldBand, f.fldModePhCwAll, f.fldLowerLimit.ToString("0.0000"), f.fldUpperLimit.ToString("0.0000") }));
            }
            lvPlan.EndUpdate();
        }

        private void CheckFrequency()
        {
            // The cases are tried in order: no class chosen, then no rig frequency (numFrequency
            // is 0), then IsWithinPrivileges with the current mode. The label shows green when
            // inside and a red warning otherwise.
            if (Variables.FrequencyPrivilegesLicenseClass.Length == 0)
            {
                lblCheck.ForeColor = SystemColors.ControlText;
                lblCheck.Text = "Choose your licence class.";
            }
            else if (RigInterface.numFrequency == 0)
            {
                lblCheck.ForeColor = SystemColors.ControlText;
                lblCheck.Text = "No frequency from the rig.";
            }
            else if (FrequencyPrivileges.IsWithinPrivileges(RigInterface.numFrequency, Variables.FrequencyPrivilegesLicenseClass, Variables.currentMode))
            {
                lblCheck.ForeColor = Color.Green;
                lblCheck.Text = RigInterface.strFrequency + " MHz " + Variables.currentMode + " is within your privileges.";
            }
            else
            {
                lblCheck.ForeColor = Color.Red;
                lblCheck.Text = "Warning! " + RigInterface.strFrequency + " MHz " + Variables.currentMode + " is outside your " + Variables.FrequencyPrivilegesLicenseClass + " privileges!";
            }
        }

        #endregion
    }
}
