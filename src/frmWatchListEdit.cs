/*
 * frmWatchListEdit: edits the watch list of calls and their notes (Tools menu), and how a match
 * is shown: the match window on a spot and on leaving the call field, how long it stays, and the
 * sound of each alert. OK saves the list to WatchList.txt and the options with the settings;
 * Cancel reads the list back from the file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmWatchListEdit : Form
    {
        #region Fields

        private ListView lvWatchList;
        private TextBox txtCall;
        private TextBox txtDescription;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnClearAll;
        private CheckBox chkShowOnDXSpot;
        private CheckBox chkShowOnCallTab;
        private TextBox txtDuration;
        private ComboBox cboSpotAlert;
        private ComboBox cboCallTabAlert;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmWatchListEdit()
        {
            InitializeComponent();
            chkShowOnDXSpot.Checked = WatchList.ShowWatchListFormOnDXSpot;
            chkShowOnCallTab.Checked = WatchList.ShowWatchListFormOnCallTab;
            txtDuration.Text = WatchList.WatchListFoundDuration.ToString();
            // For both alerts the combo index is the stored value, so a stored 3 or more shows as
            // Speak.
            cboSpotAlert.SelectedIndex = Math.Min((int)WatchList.WatchListAudioAlert, 2);
            cboCallTabAlert.SelectedIndex = Math.Min((int)WatchList.WatchListCallTabAudioAlert, 2);
            // The list view is filled from the in-memory records, which a close without OK later
            // restores from the file.
            ListItems();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lvWatchList = new ListView();
            txtCall = new TextBox();
            txtDescription = new TextBox();
            btnAdd = new Button();
            btnRemove = new Button();
            btnClearAll = new Button();
            chkShowOnDXSpot = new CheckBox();
            chkShowOnCallTab = new CheckBox();
            txtDuration = new TextBox();
            cboSpotAlert = new ComboBox();
            cboCallTabAlert = new ComboBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lvWatchList.Columns.Add("Call", 110);
            lvWatchList.Columns.Add("Description", 420);
            lvWatchList.FullRowSelect = true;
            lvWatchList.MultiSelect = false;
            lvWatchList.View = View.Details;
            lvWatchList.Location = new Point(12, 12);
            lvWatchList.Name = "lvWatchList";
            lvWatchList.Size = new Size(560, 250);
            lvWatchList.SelectedIndexChanged += lvWatchList_SelectedIndexChanged;

            txtCall.CharacterCasing = CharacterCasing.Upper;
            txtCall.Location = new Point(12, 272);
            txtCall.Name = "txtCall";
            txtCall.Size = new Size(110, 23);
            txtDescription.Location = new Point(130, 272);
            txtDescription.Name = "txtDescription";
            txtDescription.Size = new Size(442, 23);

            AddButton(btnAdd, "btnAdd", "&Add / Change", 12, 302, btnAdd_Click);
            AddButton(btnRemove, "btnRemove", "&Remove", 130, 302, btnRemove_Click);
            AddButton(btnClearAll, "btnClearAll", "C&lear All", 248, 302, btnClearAll_Click);

            chkShowOnDXSpot.AutoSize = true;
            chkShowOnDXSpot.Location = new Point(12, 342);
            chkShowOnDXSpot.Name = "chkShowOnDXSpot";
            chkShowOnDXSpot.Text = "Show the match window for a DX spot";
            chkShowOnCallTab.AutoSize = true;
            chkShowOnCallTab.Location = new Point(12, 368);
            chkShowOnCallTab.Name = "chkShowOnCallTab";
            chkShowOnCallTab.Text = "Show the match window on leaving the call field";

            Controls.Add(new Label { Text = "Seconds the window stays (0: until closed):", Location = new Point(12, 397), Size = new Size(300, 20) });
            txtDuration.Location = new Point(320, 394);
            txtDuration.Name = "txtDuration";
            txtDuration.Size = new Size(60, 23);

            // The index is the stored alert value: 0 beep, 1 none, 2 speak.
            object[] alerts = { "Beep", "None", "Speak" };
            Controls.Add(new Label { Text = "Alert for a DX spot:", Location = new Point(12, 427), Size = new Size(300, 20) });
            cboSpotAlert.DropDownStyle = ComboBoxStyle.DropDownList;
            cboSpotAlert.Items.AddRange(alerts);
            cboSpotAlert.Location = new Point(320, 424);
            cboSpotAlert.Name = "cboSpotAlert";
            Controls.Add(new Label { Text = "Alert on leaving the call field:", Location = new Point(12, 457), Size = new Size(300, 20) });
            cboCallTabAlert.DropDownStyle = ComboBoxStyle.DropDownList;
            cboCallTabAlert.Items.AddRange(alerts);
            cboCallTabAlert.Location = new Point(320, 454);
            cboCallTabAlert.Name = "cboCallTabAlert";

            btnOK.Location = new Point(392, 490);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(487, 490);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.Text = "&Cancel";

            CancelButton = btnCancel;
            ClientSize = new Size(584, 530);
            Controls.AddRange(new Control[] { lvWatchList, txtCall, txtDescription, chkShowOnDXSpot, chkShowOnCallTab, txtDuration, cboSpotAlert, cboCallTabAlert, btnOK, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmWatchListEdit";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Watch List";
            FormClosed += frmWatchListEdit_FormClosed;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Adds the button to Controls itself, which is why the three edit buttons are absent from
        /// the AddRange at the end of InitializeComponent.
        /// </summary>
        private void AddButton(Button b, string name, string text, int left, int top, EventHandler click)
        {
            b.Location = new Point(left, top);
            b.Name = name;
            b.Size = new Size(110, 28);
            b.Text = text;
            b.Click += click;
            Controls.Add(b);
        }

        #endregion

        #region Event Handlers

        private void ListItems()
        {
            // Rebuilt from the records after every change made here, so the view shows the
            // in-memory list, not the file.
            lvWatchList.Items.Clear();
            foreach (WatchList.VariablesWatchListRecords r in WatchList.WatchListRecords.WatchlistRecords)
            {
                lvWatchList.Items.Add(new ListViewItem(new[] { r.Call, r.Description }));
            }
        }

        private void lvWatchList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared, as when ListItems empties the
            // view, so nothing is read then.
            if (lvWatchList.SelectedItems.Count > 0)
            {
                // Copying the row into the boxes lets Add / Change and Remove act on that call.
                txtCall.Text = lvWatchList.SelectedItems[0].SubItems[0].Text;
                txtDescription.Text = lvWatchList.SelectedItems[0].SubItems[1].Text;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string call = txtCall.Text.Trim();
            if (call.Length == 0)
            {
                MessageBox.Show("Please enter the call to watch for.", "Call Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtCall.Focus();
                return;
            }
            // The match text is what the alert shows and speaks, so an empty one becomes the call.
            string description = txtDescription.Text.Trim().Length > 0 ? txtDescription.Text.Trim() : call;
            // The change is made in memory only; OK writes it to the file.
            WatchList.AddWatchListItem(call, description);
            ListItems();
            txtCall.Text = "";
            txtDescription.Text = "";
            txtCall.Focus();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Acts on whatever the call box holds, typed or copied from a selected row, not on the
            // list's selection.
            WatchList.RemoveWatchListItem(txtCall.Text.Trim());
            ListItems();
            txtCall.Text = "";
            txtDescription.Text = "";
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            // No confirmation is asked; closing without OK reads the file back and undoes the
            // clear.
            WatchList.ClearAllWatchListItems();
            ListItems();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int duration;
            // Rejects text such as "abc" and negatives such as -5. A value of 0 is accepted and
            // keeps the match window open until it is closed.
            if (!int.TryParse(txtDuration.Text.Trim(), out duration) || duration < 0)
            {
                MessageBox.Show("Please enter the seconds as a whole number, 0 or more.", "Seconds", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDuration.Focus();
                return;
            }
            // The options are set before the list is written. A save error shows a message and
            // returns with the form still open and DialogResult not OK.
            WatchList.ShowWatchListFormOnDXSpot = chkShowOnDXSpot.Checked;
            WatchList.ShowWatchListFormOnCallTab = chkShowOnCallTab.Checked;
            WatchList.WatchListFoundDuration = duration;
            // The drop-down lists allow only their three items and the constructor selects one, so
            // each stored alert is 0, 1 or 2.
            WatchList.WatchListAudioAlert = (byte)cboSpotAlert.SelectedIndex;
            WatchList.WatchListCallTabAudioAlert = (byte)cboCallTabAlert.SelectedIndex;
            try
            {
                WatchList.SaveWatchListItems();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving the watch list.\r\n\r\n" + ex.Message, "Error Saving Watch List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Settings are written only after the list file has saved.
            MainWorker.SaveSettings("");
            // An OK result is what stops the FormClosed handler from reloading the file.
            DialogResult = DialogResult.OK;
            Close();
        }

        // Changes made and then cancelled are dropped by reading the saved list again.
        private void frmWatchListEdit_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Any close but OK, whether Cancel, Esc or the title bar, reloads the saved list,
            // dropping every add, change, removal and clear made here.
            if (DialogResult != DialogResult.OK)
            {
                WatchList.OpenWatchListFile();
            }
        }

        #endregion
    }
}
