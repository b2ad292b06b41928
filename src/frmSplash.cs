/*
 * frmSplash: the registration window. Start-up shows it while the program is not registered
 * (Variables.userPasswordStatus is not "3.3"), and Help > Register shows it on request. It shows
 * the registration and trial status and takes a call sign and password. No password is accepted
 * here: Register always reports an invalid registration. Continue goes on unregistered
 * (DialogResult.OK); Exit returns DialogResult.Abort, on which start-up closes the program.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmSplash : Form
    {
        #region Fields

        private Label lblTitle;
        private Label lblStatus;
        private Label lblCall;
        private TextBox txtCall;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button btnRegister;
        private Button btnContinue;
        private Button btnExit;

        // True when a stored trial end date has passed: the program may then not be used
        // unregistered, so Continue is off and closing the window exits.
        private bool trialExpired = false;

        #endregion

        public frmSplash()
        {
            InitializeComponent();

            // Help > Register warns that going on places the program in unregistered status until
            // a new valid password is entered, so a registered status is dropped here.
            if (Variables.userPasswordStatus == "3.3")
            {
                Variables.userPasswordStatus = "";
            }

            lblTitle.Text = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion;
            txtCall.Text = Variables.RegistrationCall.Length > 0 ? Variables.RegistrationCall : Variables.userCall;
            txtPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            ShowStatus();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblTitle = new Label();
            lblStatus = new Label();
            lblCall = new Label();
            txtCall = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            btnRegister = new Button();
            btnContinue = new Button();
            btnExit = new Button();
            SuspendLayout();

            lblTitle.Font = new Font("Arial", 14F, FontStyle.Bold);
            lblTitle.Location = new Point(12, 12);
            lblTitle.Size = new Size(456, 30);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;

            lblStatus.Location = new Point(12, 50);
            lblStatus.Size = new Size(456, 70);
            lblStatus.TextAlign = ContentAlignment.MiddleCenter;

            lblCall.Location = new Point(40, 133);
            lblCall.Size = new Size(130, 20);
            lblCall.Text = "Call sign:";

            txtCall.CharacterCasing = CharacterCasing.Upper;
            txtCall.Location = new Point(180, 130);
            txtCall.Name = "txtCall";
            txtCall.Size = new Size(200, 20);
            txtCall.TabIndex = 0;

            lblPassword.Location = new Point(40, 163);
            lblPassword.Size = new Size(130, 20);
            lblPassword.Text = "Password:";

            txtPassword.Location = new Point(180, 160);
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new Size(200, 20);
            txtPassword.TabIndex = 1;

            btnRegister.Location = new Point(60, 205);
            btnRegister.Name = "btnRegister";
            btnRegister.Size = new Size(110, 28);
            btnRegister.TabIndex = 2;
            btnRegister.Text = "&Register";
            btnRegister.Click += btnRegister_Click;

            btnContinue.Location = new Point(185, 205);
            btnContinue.Name = "btnContinue";
            btnContinue.Size = new Size(110, 28);
            btnContinue.TabIndex = 3;
            btnContinue.Text = "&Continue";
            btnContinue.Click += btnContinue_Click;

            btnExit.Location = new Point(310, 205);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(110, 28);
            btnExit.TabIndex = 4;
            btnExit.Text = "E&xit";
            btnExit.Click += btnExit_Click;

            AcceptButton = btnRegister;
            ClientSize = new Size(480, 250);
            Controls.Add(lblTitle);
            Controls.Add(lblStatus);
            Controls.Add(lblCall);
            Controls.Add(txtCall);
            Controls.Add(lblPassword);
            Controls.Add(txtPassword);
            Controls.Add(btnRegister);
            Controls.Add(btnContinue);
            Controls.Add(btnExit);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSplash";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Registration";
            FormClosing += frmSplash_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Status

        private void ShowStatus()
        {
            string status = "Unregistered.";
            DateTime trialEnd;
            // The trial end date is the one the settings hold (key GC); none is made here.
            if (Variables.userTrialExpiration.Length > 0 &&
                DateTime.TryParse(Variables.userTrialExpiration, CultureInfo.InvariantCulture, DateTimeStyles.None, out trialEnd))
            {
                if (trialEnd.Date < DateTime.Today)
                {
                    trialExpired = true;
                    status += "\r\n\r\nYour trial period has expired.  Please enter your call sign and a valid password to continue using this program.";
                }
                else
                {
                    status += "\r\n\r\nTrial period ends " + trialEnd.ToString("d") + ".";
                }
            }
            else
            {
                status += "\r\n\r\nYou are using the trial version.  To register, enter your call sign and the password you received.";
            }
            lblStatus.Text = status;
            btnContinue.Enabled = !trialExpired;
        }

        #endregion

        #region Event Handlers

        private void btnRegister_Click(object sender, EventArgs e)
        {
            if (txtCall.Text.Trim().Length == 0 || txtPassword.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter your call sign and your password.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // No password is valid in this build; the status stays unregistered.
            MessageBox.Show("Invalid registration.  The password entered is not valid for " + txtCall.Text.Trim() + ".", "Invalid Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            txtPassword.Text = "";
            txtPassword.Focus();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void frmSplash_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With the trial over, closing the window by its title bar ends the program too.
            if (trialExpired && DialogResult != DialogResult.Abort)
            {
                DialogResult = DialogResult.Abort;
            }
        }

        #endregion
    }
}
