/*
 * frmQRZLogBook: QRZ Logbook upload (Online Log menu). Sets QRZ.NeedToOpenLogFile when the
 * log must be reloaded. Upload sends the records selected in the main list (all records not yet
 * sent when none is selected) with the account's API key; the key and options are kept in the
 * main settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmQRZLogBook : Form
    {
        #region Fields

        private TextBox txtApiKey;
        private TextBox txtComment;
        private CheckBox chkUploadOnEntry;
        private CheckBox chkMarkConfirmed;
        private Button btnUpload;
        private Button btnClose;
        private TextBox txtData;

        #endregion

        public frmQRZLogBook()
        {
            InitializeComponent();
            // The key and both switches come from QRZ; the QSL message box is neither loaded nor
            // saved, so it starts empty each time.
            txtApiKey.Text = QRZ.apiAccessKey;
            chkUploadOnEntry.Checked = QRZ.UploadOnEntry;
            chkMarkConfirmed.Checked = QRZ.MarkConfirmed;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtApiKey = new TextBox();
            txtComment = new TextBox();
            chkUploadOnEntry = new CheckBox();
            chkMarkConfirmed = new CheckBox();
            btnUpload = new Button();
            btnClose = new Button();
            txtData = new TextBox();
            SuspendLayout();

            frmUploadEQSL.AddRow(this, 0, "Logbook API key:", txtApiKey, "txtApiKey");
            frmUploadEQSL.AddRow(this, 1, "QSL message (upload):", txtComment, "txtComment");
            txtApiKey.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            frmUploadEQSL.AddCheck(this, 2, "Upload each new contact on entry", chkUploadOnEntry, "chkUploadOnEntry");
            frmUploadEQSL.AddCheck(this, 3, "Mark QSL sent Y", chkMarkConfirmed, "chkMarkConfirmed");
            frmUploadEQSL.AddButton(this, 12, "&Upload", btnUpload, "btnUpload").Click += btnUpload_Click;
            frmUploadEQSL.AddButton(this, 372, "&Close", btnClose, "btnClose").DialogResult = DialogResult.Cancel;
            frmUploadEQSL.AddOutput(this, txtData, "txtData", 300);

            CancelButton = btnClose;
            ClientSize = new Size(494, 565);
            frmUploadEQSL.FinishForm(this, "frmQRZLogBook", "QRZ Logbook Upload");
            FormClosing += delegate { SaveValues(); };
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Load And Save

        /// <summary>
        /// Runs on Upload and again on FormClosing, so the key and switches are kept even when the
        /// form is closed without uploading.
        /// </summary>
        private void SaveValues()
        {
            QRZ.apiAccessKey = txtApiKey.Text.Trim();
            QRZ.UploadOnEntry = chkUploadOnEntry.Checked;
            QRZ.MarkConfirmed = chkMarkConfirmed.Checked;
            MainWorker.SaveSettings();
        }

        #endregion

        #region Event Handlers

        private void btnUpload_Click(object sender, EventArgs e)
        {
            SaveValues();
            // Cleared first so records from an earlier upload are not sent again.
            QRZ.listToUpload.Clear();
            QRZ.listToUpload.AddRange(frmUploadEQSL.RecordsToUpload(QRZ.ConfirmedBySymbol));
            txtData.Text = "Uploading " + QRZ.listToUpload.Count + " record(s) to the QRZ Logbook...\r\n\r\n";
            // UploadQRZ runs on the form's thread and writes its progress into txtData below the
            // count line.
            Cursor = Cursors.WaitCursor;
            QRZ.UploadQRZ(txtData, txtComment.Text.Trim());
            Cursor = Cursors.Default;
        }

        #endregion
    }
}
