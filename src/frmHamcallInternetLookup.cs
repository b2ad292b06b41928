/*
 * frmHamcallInternetLookup: HamCall online callbook login and on/off (Callbook menu). It edits the
 * HamCall account (user name and password, sent with every lookup) and whether lookups are on. OK
 * stores them and saves the settings; Cancel leaves them as they were. The caller reads
 * HamCall.HamcallInternetEnabled afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmHamcallInternetLookup : Form
    {
        #region Fields

        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkEnabled;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmHamcallInternetLookup()
        {
            InitializeComponent();
            // The boxes are filled from HamCall's stored account and switch; Cancel closes through
            // its DialogResult without reading them back.
            txtUserName.Text = HamCall.UserName;
            txtPassword.Text = HamCall.Password;
            // The password is masked or shown according to the shared
            // Variables.HidePasswordDisplay setting.
            txtPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            chkEnabled.Checked = HamCall.HamcallInternetEnabled;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblUserName = new Label();
            txtUserName = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            chkEnabled = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblUserName.Location = new Point(20, 23);
            lblUserName.Size = new Size(130, 20);
            lblUserName.Text = "HamCall user name:";

            txtUserName.CharacterCasing = CharacterCasing.Upper;
            txtUserName.Location = new Point(160, 20);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new Size(200, 20);
            txtUserName.TabIndex = 0;

            lblPassword.Location = new Point(20, 53);
            lblPassword.Size = new Size(130, 20);
            lblPassword.Text = "Password:";

            txtPassword.Location = new Point(160, 50);
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new Size(200, 20);
            txtPassword.TabIndex = 1;

            chkEnabled.AutoSize = true;
            chkEnabled.Location = new Point(20, 85);
            chkEnabled.Name = "chkEnabled";
            chkEnabled.TabIndex = 2;
            chkEnabled.Text = "Enable HamCall lookup when leaving the Call field";

            btnOK.Location = new Point(160, 120);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(95, 28);
            btnOK.TabIndex = 3;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(265, 120);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(95, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(380, 165);
            Controls.Add(lblUserName);
            Controls.Add(txtUserName);
            Controls.Add(lblPassword);
            Controls.Add(txtPassword);
            Controls.Add(chkEnabled);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmHamcallInternetLookup";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "HamCall Internet Lookup";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The user name is trimmed, while the password keeps any spaces exactly as entered.
            HamCall.UserName = txtUserName.Text.Trim();
            HamCall.Password = txtPassword.Text;
            HamCall.HamcallInternetEnabled = chkEnabled.Checked;
            // The settings are saved here on OK, so the new values are on disk before the caller
            // checks HamcallInternetEnabled.
            MainWorker.SaveSettings("");
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
