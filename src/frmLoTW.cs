/*
 * frmLoTW: ARRL Logbook of The World upload and download (Online Log menu). Sets
 * LoTW.NeedToOpenLogFile when the log must be reloaded. The LoTW page signs and uploads the
 * records selected in the main list (all records LoTW has not yet confirmed as sent when none is
 * selected) through TQSL, downloads the confirmations or every contact since a date, and
 * downloads the LoTW users list. The Club Log page uploads the same way to Club Log. LoTW's
 * account is kept in the main settings, Club Log's in ClubLogSettings.xml.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmLoTW : Form
    {
        #region Fields

        private TabControl tabServices;
        private TabPage tabLoTW;
        private TabPage tabClubLog;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private TextBox txtStationLocation;
        private TextBox txtTQSLPath;
        private TextBox txtOwnCall;
        private TextBox txtQSLSince;
        private TextBox txtAllSince;
        private CheckBox chkUploadOnEntry;
        private CheckBox chkRequireEOF;
        private CheckBox chkOverwrite;
        private CheckBox chkShowRawData;
        private CheckBox chkNonUSA;
        private CheckBox chkDateRangeDialog;
        private CheckBox chkUsersInSpots;
        private CheckBox chkUsersOnCall;
        private Button btnUpload;
        private Button btnDownload;
        private Button btnDownloadAll;
        private Button btnUsers;
        private TextBox txtClubLogEmail;
        private TextBox txtClubLogPassword;
        private TextBox txtClubLogCall;
        private TextBox txtClubLogSymbol;
        private CheckBox chkClubLogUploadOnEntry;
        private CheckBox chkClubLogMarkConfirmed;
        private Button btnClubLogUpload;
        private Label lblClubLog;
        private TextBox txtCount;
        private TextBox txtData;
        /// <summary>
        /// This list is handed to LoTW.DownloadLoTW together with txtData and txtCount, and is set
        /// up with fifteen columns.
        /// </summary>
        private ListView lvRecords;

        #endregion

        public frmLoTW()
        {
            // Every LoTW, LoTW users and Club Log value is copied into the boxes here. SaveValues
            // copies them back on closing and before each action, so edits are kept however the
            // form closes.
            InitializeComponent();
            txtUserName.Text = LoTW.UserName;
            txtPassword.Text = LoTW.Password;
            txtStationLocation.Text = LoTW.StationLocation;
            txtTQSLPath.Text = LoTW.tQSLPath;
            txtOwnCall.Text = LoTW.OwnCall;
            txtQSLSince.Text = LoTW.LastDownloadDate;
            txtAllSince.Text = LoTW.LastDownloadDateAllSince;
            chkUploadOnEntry.Checked = LoTW.UploadOnEntry;
            chkRequireEOF.Checked = LoTW.RequireEOFDownloadTag;
            chkOverwrite.Checked = LoTW.OverwriteExistingData;
            chkShowRawData.Checked = LoTW.ShowRawData;
            chkNonUSA.Checked = LoTW.IncludeNonUSAStatesCounties;
            chkDateRangeDialog.Checked = LoTW.ShowDateRangeMessageBox;
            chkUsersInSpots.Checked = LoTWUsers.LoTWUsersListEnabled;
            chkUsersOnCall.Checked = LoTWUsers.LoTWUsersCallTabEnabled;
            txtClubLogEmail.Text = ClubLog.emailAddress;
            txtClubLogPassword.Text = ClubLog.Password;
            txtClubLogCall.Text = ClubLog.CallSign;
            txtClubLogSymbol.Text = ClubLog.ConfirmedBySymbol;
            chkClubLogUploadOnEntry.Checked = ClubLog.UploadOnEntry;
            chkClubLogMarkConfirmed.Checked = ClubLog.MarkConfirmed;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tabServices = new TabControl();
            tabLoTW = new TabPage("LoTW");
            tabClubLog = new TabPage("Club Log");
            txtUserName = new TextBox();
            txtPassword = new TextBox();
            txtStationLocation = new TextBox();
            txtTQSLPath = new TextBox();
            txtOwnCall = new TextBox();
            txtQSLSince = new TextBox();
            txtAllSince = new TextBox();
            chkUploadOnEntry = new CheckBox();
            chkRequireEOF = new CheckBox();
            chkOverwrite = new CheckBox();
            chkShowRawData = new CheckBox();
            chkNonUSA = new CheckBox();
            chkDateRangeDialog = new CheckBox();
            chkUsersInSpots = new CheckBox();
            chkUsersOnCall = new CheckBox();
            btnUpload = new Button();
            btnDownload = new Button();
            btnDownloadAll = new Button();
            btnUsers = new Button();
            txtClubLogEmail = new TextBox();
            txtClubLogPassword = new TextBox();
            txtClubLogCall = new TextBox();
            txtClubLogSymbol = new TextBox();
            chkClubLogUploadOnEntry = new CheckBox();
            chkClubLogMarkConfirmed = new CheckBox();
            btnClubLogUpload = new Button();
            lblClubLog = new Label();
            txtCount = new TextBox();
            txtData = new TextBox();
            lvRecords = new ListView();
            SuspendLayout();

            tabServices.Location = new Point(0, 0);
            tabServices.Size = new Size(820, 320);
            tabServices.Name = "tabServices";
            tabServices.TabPages.Add(tabLoTW);
            tabServices.TabPages.Add(tabClubLog);

            frmUploadEQSL.AddRow(tabLoTW, 0, "LoTW user name:", txtUserName, "txtUserName");
            frmUploadEQSL.AddRow(tabLoTW, 1, "LoTW password:", txtPassword, "txtPassword");
            frmUploadEQSL.AddRow(tabLoTW, 2, "TQSL station location:", txtStationLocation, "txtStationLocation");
            frmUploadEQSL.AddRow(tabLoTW, 3, "TQSL folder:", txtTQSLPath, "txtTQSLPath");
            frmUploadEQSL.AddRow(tabLoTW, 4, "Own call (blank = all):", txtOwnCall, "txtOwnCall");
            frmUploadEQSL.AddRow(tabLoTW, 5, "Confirmations since:", txtQSLSince, "txtQSLSince");
            frmUploadEQSL.AddRow(tabLoTW, 6, "All contacts since:", txtAllSince, "txtAllSince");
            txtPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            txtOwnCall.CharacterCasing = CharacterCasing.Upper;

            CheckBox[] options = { chkUploadOnEntry, chkRequireEOF, chkOverwrite, chkShowRawData, chkNonUSA, chkDateRangeDialog, chkUsersInSpots, chkUsersOnCall };
            string[] captions = { "Upload each new contact on entry", "Require the EOF tag", "Overwrite existing data", "Show raw data",
                "Include non-USA states and counties", "Let TQSL ask for the date range", "Mark LoTW users in DX spots", "Show LoTW users on call entry" };
            string[] names = { "chkUploadOnEntry", "chkRequireEOF", "chkOverwrite", "chkShowRawData", "chkNonUSA", "chkDateRangeDialog", "chkUsersInSpots", "chkUsersOnCall" };
            for (int i = 0; i < options.Length; i++)
            {
                frmUploadEQSL.AddCheck(tabLoTW, i, captions[i], options[i], names[i]);
                options[i].Left = 500;
            }

            Button[] buttons = { btnUpload, btnDownload, btnDownloadAll, btnUsers };
            string[] labels = { "&Upload via TQSL", "&Download Confirmations", "Download &All Since", "LoTW Users &List" };
            EventHandler[] clicks = { btnUpload_Click, btnDownload_Click, btnDownloadAll_Click, btnUsers_Click };
            string[] buttonNames = { "btnUpload", "btnDownload", "btnDownloadAll", "btnUsers" };
            for (int i = 0; i < buttons.Length; i++)
            {
                frmUploadEQSL.AddButton(tabLoTW, 12 + i * 195, labels[i], buttons[i], buttonNames[i]).Click += clicks[i];
                buttons[i].Width = 185;
            }

            frmUploadEQSL.AddRow(tabClubLog, 0, "Club Log email:", txtClubLogEmail, "txtClubLogEmail");
            frmUploadEQSL.AddRow(tabClubLog, 1, "Club Log password:", txtClubLogPassword, "txtClubLogPassword");
            frmUploadEQSL.AddRow(tabClubLog, 2, "Club Log call:", txtClubLogCall, "txtClubLogCall");
            frmUploadEQSL.AddRow(tabClubLog, 3, "Sent Confirmed By letter:", txtClubLogSymbol, "txtClubLogSymbol");
            txtClubLogPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;
            txtClubLogCall.CharacterCasing = CharacterCasing.Upper;
            txtClubLogSymbol.CharacterCasing = CharacterCasing.Upper;
            txtClubLogSymbol.MaxLength = 1;
            frmUploadEQSL.AddCheck(tabClubLog, 4, "Upload the last ten contacts on entry", chkClubLogUploadOnEntry, "chkClubLogUploadOnEntry");
            frmUploadEQSL.AddCheck(tabClubLog, 5, "Mark QSL sent Y", chkClubLogMarkConfirmed, "chkClubLogMarkConfirmed");
            frmUploadEQSL.AddButton(tabClubLog, 12, "&Upload to Club Log", btnClubLogUpload, "btnClubLogUpload").Click += btnClubLogUpload_Click;
            btnClubLogUpload.Width = 185;
            lblClubLog.Location = new Point(210, 260);
            lblClubLog.AutoSize = true;
            lblClubLog.Visible = false;
            tabClubLog.Controls.Add(lblClubLog);

            txtCount.Name = "txtCount";
            txtCount.ReadOnly = true;
            txtCount.Location = new Point(12, 325);
            txtCount.Size = new Size(796, 22);
            Controls.Add(txtCount);
            frmUploadEQSL.AddOutput(this, txtData, "txtData", 352);
            txtData.Size = new Size(796, 170);
            txtData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lvRecords.Name = "lvRecords";
            lvRecords.View = View.Details;
            lvRecords.FullRowSelect = true;
            lvRecords.Location = new Point(12, 528);
            lvRecords.Size = new Size(796, 180);
            lvRecords.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ListviewManager.SetHeaders(lvRecords, new[] { "#", "Call", "Band", "Mode", "Date", "Time", "QSL Rcvd", "QSL Date", "Country", "CQ", "ITU", "IOTA", "Grid", "State", "County" });

            Controls.Add(tabServices);
            Controls.Add(lvRecords);
            ClientSize = new Size(820, 720);
            frmUploadEQSL.FinishForm(this, "frmLoTW", "LoTW and Club Log");
            FormClosing += delegate { SaveValues(); };
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Load And Save

        /// <summary>
        /// Each box is copied back into its static setting, and both stores are then written:
        /// MainWorker.SaveSettings for LoTW and the users list, ClubLog.SaveClubLogSettings for
        /// Club Log.
        /// </summary>
        private void SaveValues()
        {
            LoTW.UserName = txtUserName.Text.Trim();
            LoTW.Password = txtPassword.Text.Trim();
            LoTW.StationLocation = txtStationLocation.Text.Trim();
            LoTW.tQSLPath = txtTQSLPath.Text.Trim();
            LoTW.OwnCall = txtOwnCall.Text.Trim();
            LoTW.LastDownloadDate = txtQSLSince.Text.Trim();
            LoTW.LastDownloadDateAllSince = txtAllSince.Text.Trim();
            LoTW.UploadOnEntry = chkUploadOnEntry.Checked;
            LoTW.RequireEOFDownloadTag = chkRequireEOF.Checked;
            LoTW.OverwriteExistingData = chkOverwrite.Checked;
            LoTW.ShowRawData = chkShowRawData.Checked;
            LoTW.IncludeNonUSAStatesCounties = chkNonUSA.Checked;
            LoTW.ShowDateRangeMessageBox = chkDateRangeDialog.Checked;
            LoTWUsers.LoTWUsersListEnabled = chkUsersInSpots.Checked;
            LoTWUsers.LoTWUsersCallTabEnabled = chkUsersOnCall.Checked;
            MainWorker.SaveSettings();

            ClubLog.emailAddress = txtClubLogEmail.Text.Trim();
            ClubLog.Password = txtClubLogPassword.Text.Trim();
            ClubLog.CallSign = txtClubLogCall.Text.Trim();
            // The letter is taken only when exactly one character remains after trimming, so an
            // empty box keeps the letter already stored.
            if (txtClubLogSymbol.Text.Trim().Length == 1)
            {
                ClubLog.ConfirmedBySymbol = txtClubLogSymbol.Text.Trim().ToUpper();
            }
            ClubLog.UploadOnEntry = chkClubLogUploadOnEntry.Checked;
            ClubLog.MarkConfirmed = chkClubLogMarkConfirmed.Checked;
            ClubLog.SaveClubLogSettings();
        }

        #endregion

        #region Event Handlers

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // Saving first puts the station location and TQSL folder just typed into LoTW before
            // they are passed on to TQSL.
            SaveValues();
            // The list is cleared and refilled on each press, so records chosen on an earlier
            // press are not carried into this batch.
            LoTW.listToUpload.Clear();
            LoTW.listToUpload.AddRange(frmUploadEQSL.RecordsToUpload("L"));
            txtData.Text = "Signing and uploading " + LoTW.listToUpload.Count + " record(s)...\r\n";
            // ADIF exports whatever listToExport refers to, so pointing it at LoTW's list makes
            // LoTW.adi hold exactly the records chosen above.
            ADIF.listToExport = LoTW.listToUpload;
            ADIF.ExportADIFFile(MainWorker.userPathSettings + "\\LoTW.adi", new ProgressBar(), false, false);
            // The wait cursor is set only around the TQSL step and is restored once that call
            // returns.
            Cursor = Cursors.WaitCursor;
            LoTW.SignRecordsWithTQSLSoftware(MainWorker.userPathSettings + "\\LoTW", LoTW.tQSLPath, LoTW.StationLocation, txtData);
            Cursor = Cursors.Default;
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // This asks for confirmations only (qso_qsl=yes, with details), counted from the date
            // in the "Confirmations since" box.
            Download(txtQSLSince, "&qso_qsl=yes&qso_qsldetail=yes&qso_qslsince=");
        }

        private void btnDownloadAll_Click(object sender, EventArgs e)
        {
            // qso_qsl=no asks for every contact received since the "All contacts since" date, not
            // only confirmed ones.
            Download(txtAllSince, "&qso_qsl=no&qso_qsldetail=yes&qso_qsorxsince=");
        }

        /// <summary>
        /// Asks LoTW for its report from the date in since on; a complete report moves that date
        /// to today for the next download.
        /// </summary>
        private void Download(TextBox since, string query)
        {
            SaveValues();
            // The user name, password and own call are escaped with Uri.EscapeDataString so that
            // characters such as & or spaces cannot split the query, and the own-call filter is
            // left out when that box is blank. The date goes last because each query string ends
            // with the parameter name waiting for it, and its slashes become dashes, so the
            // yyyy/MM/dd form stored below is sent as yyyy-MM-dd.
            string URL = LoTW.DownloadURL + Uri.EscapeDataString(LoTW.UserName) + "&password=" + Uri.EscapeDataString(LoTW.Password) + "&qso_query=1"
                + (LoTW.OwnCall.Length > 0 ? "&qso_owncall=" + Uri.EscapeDataString(LoTW.OwnCall) : "") + query + since.Text.Trim().Replace("/", "-");
            // The output box is cleared first so only this download's text is shown.
            txtData.Text = "";
            Cursor = Cursors.WaitCursor;
            LoTW.DownloadLoTW(txtData, txtCount, lvRecords, URL, LoTW.ShowRawData);
            Cursor = Cursors.Default;
            // Only a complete response moves the date forward; otherwise the box keeps its old
            // date and the next download asks for the same period again.
            if (LoTW.ProcessCompleteResponse)
            {
                // Today's UTC date is written in the same yyyy/MM/dd form the boxes use, then
                // saved at once rather than only on closing.
                since.Text = DateTime.UtcNow.ToString("yyyy/MM/dd");
                SaveValues();
            }
        }

        private void btnUsers_Click(object sender, EventArgs e)
        {
            SaveValues();
            // Saving first stores the two users-list options before the list is fetched.
            LoTWUsers.DownloadLoTWUsersList();
            // N0 adds group separators, so for example 123456 shows as 123,456 in an English
            // culture.
            txtData.Text = "LoTW users in the list: " + LoTWUsers.LoTWUsersList.Count.ToString("N0");
        }

        private void btnClubLogUpload_Click(object sender, EventArgs e)
        {
            SaveValues();
            ClubLog.listToUpload.Clear();
            // Club Log's records are chosen with its own Sent Confirmed By letter, where the LoTW
            // upload passes "L".
            ClubLog.listToUpload.AddRange(frmUploadEQSL.RecordsToUpload(ClubLog.ConfirmedBySymbol));
            txtData.Text = "Uploading " + ClubLog.listToUpload.Count + " record(s) to Club Log...";
            ADIF.listToExport = ClubLog.listToUpload;
            ADIF.ExportADIFFile(MainWorker.userPathSettings + "\\ClubLog.adi", new ProgressBar(), false, false);
            Cursor = Cursors.WaitCursor;
            // The file passed here is the ClubLog.adi written just above; lblClubLog starts hidden
            // and is handed to ClubLog.Upload along with the output box.
            ClubLog.Upload(MainWorker.userPathSettings + "\\ClubLog.adi", txtData, lblClubLog);
            Cursor = Cursors.Default;
            // The records Club Log took were rewritten, so the main list is reloaded on close.
            if (ClubLog.NeedToOpenLogFile)
            {
                // The Club Log flag is cleared so that a later upload raises it afresh, and the
                // need to reload is carried in LoTW.NeedToOpenLogFile, the flag the caller reads.
                ClubLog.NeedToOpenLogFile = false;
                LoTW.NeedToOpenLogFile = true;
            }
        }

        #endregion
    }
}
