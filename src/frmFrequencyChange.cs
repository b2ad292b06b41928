/*
 * frmFrequencyChange: types a frequency to tune the rig to (Ctrl+F, or at start when chosen).
 * Focus goes back to the given call field. The frequency is read as the call field reads one
 * (MainWorker.ChangeFrequencyFromCallField): kHz above 1799, MHz below. While the form is open
 * MainWorker.DisplayingFrequencyForm is set, so Ctrl+F opens no second one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// A non-modal tool window. Its Load and FormClosed handlers set and clear
    /// MainWorker.DisplayingFrequencyForm, and restore and save the window's position in
    /// frmFrequencyChange.xml under the settings folder.
    /// </summary>
    public class frmFrequencyChange : Form
    {
        #region Fields

        private readonly TextBox callField;
        private TextBox txtFrequency;
        private Label lblMessage;
        private Button btnTune;

        #endregion

        public frmFrequencyChange(TextBox call)
        {
            callField = call;
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtFrequency = new TextBox();
            lblMessage = new Label();
            btnTune = new Button();
            SuspendLayout();

            Controls.Add(new Label { Text = "Frequency (kHz or MHz):", Location = new Point(12, 15), AutoSize = true });
            txtFrequency.Location = new Point(190, 12);
            txtFrequency.Name = "txtFrequency";
            txtFrequency.Size = new Size(110, 26);
            txtFrequency.TabIndex = 0;

            btnTune.Location = new Point(308, 11);
            btnTune.Name = "btnTune";
            btnTune.Size = new Size(70, 28);
            btnTune.TabIndex = 1;
            btnTune.Text = "&Tune";
            btnTune.Click += btnTune_Click;

            lblMessage.AutoSize = true;
            lblMessage.Location = new Point(12, 48);
            lblMessage.Name = "lblMessage";

            AcceptButton = btnTune;
            ClientSize = new Size(390, 75);
            Controls.Add(txtFrequency);
            Controls.Add(btnTune);
            Controls.Add(lblMessage);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmFrequencyChange";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Frequency Change";
            Load += (s, e) =>
            {
                MainWorker.DisplayingFrequencyForm = true;
                FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmFrequencyChange.xml", true, true, false, false, 1);
            };
            FormClosed += (s, e) =>
            {
                MainWorker.DisplayingFrequencyForm = false;
                FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmFrequencyChange.xml", false);
            };
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Tune

        private void btnTune_Click(object sender, EventArgs e)
        {
            // The typed text is kept before the call so the messages show exactly what was
            // entered, whatever ChangeFrequencyFromCallField does with the box.
            string typed = txtFrequency.Text;
            // With no rig being polled, nothing is sent and the box keeps its text.
            if (!RigInterface.PollingRig)
            {
                lblMessage.Text = "No rig is connected (Settings > Rig Interface).";
            }
            else if (MainWorker.ChangeFrequencyFromCallField(txtFrequency))
            {
                lblMessage.Text = "Rig tuned to " + typed + ".";
                // Focus goes back to the call field only on success; on failure it stays here so
                // the entry can be corrected.
                callField.Focus();
            }
            else
            {
                lblMessage.Text = "\"" + typed + "\" is not a frequency.";
            }
        }

        #endregion
    }
}
