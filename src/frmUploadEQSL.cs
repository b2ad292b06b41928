/*
 * frmUploadEQSL: eQSL.cc upload and download (Online Log menu). Sets eQSL.NeedToOpenLogFile
 * when the log must be reloaded. Upload sends the records selected in the main list (all records
 * not yet sent when none is selected); Download Inbox marks the log's contacts that the inbox
 * confirms. The account and options are kept in the main settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Dialog whose fields mirror the eQSL account and option statics: the constructor copies them
    /// in, and SaveValues copies them back and saves the settings. Each button handler saves before
    /// it calls the service, so the statics hold what is on screen when the service runs.
    /// </summary>
    public class frmUploadEQSL : Form
    {
        #region Fields

        private TextBox txtUserName;
        private TextBox txtPassword;
        private TextBox txtNickname;
        private TextBox txtComment;
        private TextBox txtRcvdSince;
        private TextBox txtTimeWindow;
        private CheckBox chkUploadOnEntry;
        private CheckBox chkMarkConfirmed;
        private Button btnUpload;
        private Button btnDownload;
        private Button btnClose;
        private TextBox txtData;

        #endregion

        public frmUploadEQSL()
        {
            // The controls exist only after InitializeComponent, so it must run before the fields
            // are filled.
            InitializeComponent();
            txtUserName.Text = eQSL.UserName;
            txtPassword.Text = eQSL.Password;
            txtNickname.Text = eQSL.QTHNickname;
            txtRcvdSince.Text = eQSL.LastDownloadDate;
            txtTimeWindow.Text = eQSL.TimeWindow.ToString();
            chkUploadOnEntry.Checked = eQSL.UploadOnEntry;
            chkMarkConfirmed.Checked = eQSL.MarkConfirmed;
        }

        #region Component Setup

        /// <summary>
        /// Rows 0 to 7 are 30 pixels apart, so the buttons go at y 255 and the report below them at
        /// y 300. The FormClosing handler saves the fields however the form is closed.
        /// </summary>
        private void InitializeComponent()
        {
            txtUserName = new TextBox();
            txtPassword = new TextBox();
            txtNickname = new TextBox();
            txtComment = new TextBox();
            txtRcvdSince = new TextBox();
            txtTimeWindow = new TextBox();
            chkUploadOnEntry = new CheckBox();
            chkMarkConfirmed = new CheckBox();
            btnUpload = new Button();
            btnDownload = new Button();
            btnClose = new Button();
            txtData = new TextBox();
            SuspendLayout();

            AddRow(this, 0, "User name:", txtUserName, "txtUserName");
            AddRow(this, 1, "Password:", txtPassword, "txtPassword");
            AddRow(this, 2, "QTH nickname:", txtNickname, "txtNickname");
            AddRow(this, 3, "QSL message (upload):", txtComment, "txtComment");
            AddRow(this, 4, "Received since (yyyy/mm/dd):", txtRcvdSince, "txtRcvdSince");
            AddRow(this, 5, "Match time window (minutes):", txtTimeWindow, "txtTimeWindow");
            txtPassword.UseSystemPasswordChar = Variables.HidePasswordDisplay;

            AddCheck(this, 6, "Upload each new contact on entry", chkUploadOnEntry, "chkUploadOnEntry");
            AddCheck(this, 7, "Mark QSL sent / received Y", chkMarkConfirmed, "chkMarkConfirmed");

            AddButton(this, 12, "&Upload", btnUpload, "btnUpload").Click += btnUpload_Click;
            AddButton(this, 132, "&Download Inbox", btnDownload, "btnDownload").Click += btnDownload_Click;
            AddButton(this, 372, "&Close", btnClose, "btnClose").DialogResult = DialogResult.Cancel;

            AddOutput(this, txtData, "txtData", 300);

            CancelButton = btnClose;
            ClientSize = new Size(494, 565);
            FinishForm(this, "frmUploadEQSL", "eQSL.cc Upload and Download");
            FormClosing += delegate { SaveValues(); };
            ResumeLayout(false);
            PerformLayout();
        }

        // The services' dialogs share this look: a caption on the left, the field on the right,
        // 30 pixels a row, buttons under the rows and the service's report at the bottom.
        internal static void AddRow(Control parent, int row, string caption, TextBox box, string name)
        {
            // The label sits one pixel below its box: for row 3 the label is at y 105 and the box
            // at y 104.
            parent.Controls.Add(new Label { Text = caption, Location = new Point(12, 15 + row * 30), Size = new Size(200, 20), TextAlign = ContentAlignment.MiddleLeft });
            box.Name = name;
            box.Location = new Point(215, 14 + row * 30);
            box.Size = new Size(265, 22);
            box.TabIndex = row;
            parent.Controls.Add(box);
        }

        internal static void AddCheck(Control parent, int row, string caption, CheckBox box, string name)
        {
            box.Name = name;
            box.Text = caption;
            box.AutoSize = true;
            box.Location = new Point(12, 14 + row * 30);
            box.TabIndex = row;
            parent.Controls.Add(box);
        }

        internal static Button AddButton(Control parent, int left, string caption, Button button, string name)
        {
            button.Name = name;
            button.Text = caption;
            button.Location = new Point(left, 255);
            button.Size = new Size(110, 28);
            // Tab index is 20 plus the left edge, so Upload (32), Download (152) and Close (392)
            // come after the rows (0 to 7), in left-to-right order.
            button.TabIndex = 20 + left;
            parent.Controls.Add(button);
            return button;
        }

        internal static void AddOutput(Control parent, TextBox box, string name, int top)
        {
            box.Name = name;
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = ScrollBars.Vertical;
            box.Location = new Point(12, top);
            // Width uses the parent's client width at the time of the call. A width of 500 or less
            // gives 470, which in the 494-wide upload dialog leaves 12 pixels each side, and the
            // anchors then stretch the box with the form.
            box.Size = new Size(parent.ClientSize.Width > 500 ? parent.ClientSize.Width - 24 : 470, 250);
            box.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            parent.Controls.Add(box);
        }

        internal static void FinishForm(Form f, string name, string text)
        {
            f.FormBorderStyle = FormBorderStyle.Sizable;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            f.Name = name;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.Text = text;
        }

        #endregion

        #region Upload List

        /// <summary>
        /// The log positions of the records selected in the main list, or when none is selected
        /// of every record whose Sent Confirmed By field lacks the service's symbol.
        /// </summary>
        internal static List<int> RecordsToUpload(string symbol)
        {
            // Each entry's QSORecord is taken as a position in QSOList.QSOlist, in the main list's
            // order.
            List<int> list = new List<int>();
            foreach (VariablesSearchList s in SearchList.Searchlist)
            {
                list.Add(s.QSORecord);
            }
            if (list.Count == 0)
            {
                for (int i = 0; i < QSOList.QSOlist.Count; i++)
                {
                    // A record is taken when its Sent Confirmed By text has the symbol nowhere in
                    // it: with "E", a field of "LE" is skipped and one of "L" or empty is taken.
                    if (QSOList.QSOlist[i].fldQSLConfByS.IndexOf(symbol) == -1)
                    {
                        list.Add(i);
                    }
                }
            }
            return list;
        }

        #endregion

        #region Load And Save

        private void SaveValues()
        {
            eQSL.UserName = txtUserName.Text.Trim();
            eQSL.Password = txtPassword.Text.Trim();
            eQSL.QTHNickname = txtNickname.Text.Trim();
            eQSL.LastDownloadDate = txtRcvdSince.Text.Trim();
            // A non-number in the time window stores 0, since int.TryParse sets its out value to 0
            // when it fails.
            int.TryParse(txtTimeWindow.Text, out eQSL.TimeWindow);
            eQSL.UploadOnEntry = chkUploadOnEntry.Checked;
            eQSL.MarkConfirmed = chkMarkConfirmed.Checked;
            MainWorker.SaveSettings();
        }

        #endregion

        #region Event Handlers

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // Saving first puts what is on screen into the eQSL statics before the upload runs.
            SaveValues();
            // The list is rebuilt on each press, so it holds only the current selection or the
            // records still unsent.
            eQSL.listToUpload.Clear();
            eQSL.listToUpload.AddRange(RecordsToUpload("E"));
            txtData.Text = "Uploading " + eQSL.listToUpload.Count + " record(s) to eQSL.cc...\r\n\r\n";
            Cursor = Cursors.WaitCursor;
            eQSL.UploadEQSL(txtData, txtComment.Text.Trim());
            Cursor = Cursors.Default;
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            SaveValues();
            txtData.Text = "Downloading the eQSL.cc inbox...";
            Cursor = Cursors.WaitCursor;
            // The saved date loses its slashes, so a yyyy/mm/dd entry reaches the download as
            // yyyymmdd.
            eQSL.DownloadInBox(txtData, eQSL.LastDownloadDate.Replace("/", ""));
            Cursor = Cursors.Default;
            // The records changed or added are in the list and the file already; the next
            // download starts from today.
            if (txtData.Text.IndexOf("Download Complete!") > -1)
            {
                // Only a report containing "Download Complete!" moves the start date to today's
                // UTC date, in the field's own yyyy/MM/dd form. Any other outcome keeps the old
                // date for the next try.
                txtRcvdSince.Text = DateTime.UtcNow.ToString("yyyy/MM/dd");
                // Saved again because the save at the start of the handler ran before the date
                // changed.
                SaveValues();
            }
        }

        #endregion
    }
}
