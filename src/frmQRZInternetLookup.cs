/*
 * frmQRZInternetLookup: QRZ.com callbook login and on/off (Callbook menu). It edits the QRZ XML
 * account (user name and password), whether lookups are on, and whether a looked-up call's
 * picture and biography window opens (picture only when "XML data only" is on). OK stores them
 * and saves the settings; Cancel leaves them as they were. The caller reads
 * QRZInternet.QRZInternetEnabled afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Copies the QRZInternet settings into the controls when it is built and writes them back only
    /// in btnOK_Click; closing any other way changes nothing.
    /// </summary>
    public class frmQRZInternetLookup : Form
    {
        #region Fields

        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkEnabled;
        private CheckBox chkGetBio;
        private CheckBox chkXMLOnly;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmQRZInternetLookup()
        {
            InitializeComponent();
            txtUserName.Text = QRZInternet.UserName;
            txtPassword.Text = QRZInternet.Password;
            // Whether the password shows as dots follows the program-wide setting.
            txtPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            chkEnabled.Checked = QRZInternet.QRZInternetEnabled;
            chkGetBio.Checked = QRZInternet.GetBioPage;
            chkXMLOnly.Checked = QRZInternet.XMLOnlyForFrmQRZImage;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblUserName = new Label();
            txtUserName = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            chkEnabled = new CheckBox();
            chkGetBio = new CheckBox();
            chkXMLOnly = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblUserName.Location = new Point(20, 23);
            lblUserName.Size = new Size(130, 20);
            lblUserName.Text = "QRZ user name:";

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
            chkEnabled.Text = "Enable QRZ XML lookup when leaving the Call field";

            chkGetBio.AutoSize = true;
            chkGetBio.Location = new Point(20, 110);
            chkGetBio.Name = "chkGetBio";
            chkGetBio.TabIndex = 3;
            chkGetBio.Text = "Show the picture and biography of the call looked up";

            chkXMLOnly.AutoSize = true;
            chkXMLOnly.Location = new Point(40, 135);
            chkXMLOnly.Name = "chkXMLOnly";
            chkXMLOnly.TabIndex = 4;
            chkXMLOnly.Text = "XML data only (picture, no biography page)";

            btnOK.Location = new Point(160, 170);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(95, 28);
            btnOK.TabIndex = 5;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(265, 170);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(95, 28);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(380, 215);
            Controls.Add(lblUserName);
            Controls.Add(txtUserName);
            Controls.Add(lblPassword);
            Controls.Add(txtPassword);
            Controls.Add(chkEnabled);
            Controls.Add(chkGetBio);
            Controls.Add(chkXMLOnly);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmQRZInternetLookup";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "QRZ Internet Lookup";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The user name is trimmed, but the password is stored exactly as typed, spaces
            // included.
            QRZInternet.UserName = txtUserName.Text.Trim();
            QRZInternet.Password = txtPassword.Text;
            QRZInternet.QRZInternetEnabled = chkEnabled.Checked;
            QRZInternet.GetBioPage = chkGetBio.Checked;
            QRZInternet.XMLOnlyForFrmQRZImage = chkXMLOnly.Checked;
            // The session key belongs to the account it was issued for, so the next lookup signs
            // in again with what was entered here.
            QRZInternet.QRZIntKey = "";
            // Settings are saved before the dialog closes, so the new account and switches last
            // beyond this run.
            MainWorker.SaveSettings("");
            // Lets a caller using ShowDialog tell OK from Cancel, whose button sets Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
