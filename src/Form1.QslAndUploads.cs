/*
 * Menu, button and focus-leave handlers on the main form run the log's QSL and upload dialogs,
 * printing, ADIF export, bulk QSL marking, the fill-from-callsign pass and the match listings for
 * the entry boxes. Most handlers that touch the log first refuse to start while progressBar1 is
 * visible or accessingDatabase is set, and many also refuse under TCP network logging. Each
 * dialog-opening handler stops fileTimer before ShowDialog and restarts it afterwards. The upload
 * handlers reset a NeedToOpenLogFile flag, let the dialog set it, and reload the log and its
 * derived displays when it comes back true. Record edits find a QSOList.QSOlist entry by
 * fldPrimaryKey, change it, save it with MainWorker.EditExistingRecord, then reopen the log and
 * relist listView1.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using CefSharp;
using NAudio.CoreAudioApi;

namespace ZalleDor
    {
    public partial class Form1 : Form
        {
        #region MenuStrip1

        //Callsign Database
        private void QRZInternetLookupToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The timer stays off for the whole modal dialog and is turned back on only after
            // ShowDialog returns, so its handler cannot run while the settings form is open.
            fileTimer.Enabled = false;
            frmQRZInternetLookup dlg1 = new frmQRZInternetLookup();

            dlg1.ShowDialog();
            fileTimer.Enabled = true;
            // The check mark mirrors the enabled flag as the dialog left it, not as it was before.
            // When the source ends up enabled, its own key string is passed to
            // CallbookOptionsSetFalse.
            QRZInternetLookupToolStripMenuItem.Checked = ZalleDor.QRZInternet.QRZInternetEnabled;
            if (QRZInternet.QRZInternetEnabled)
                {
                CallbookOptionsSetFalse("QRZInternet");
                }
            }
        private void qRZCallDatabaseCDToolStripMenuItem_Click(object sender, EventArgs e)
            {
            }

        //Web Services
        private void hamQTHInternetLookupToolStripMenuItem_Click(object sender, EventArgs e)
            {
            fileTimer.Enabled = false;

            frmHamQTHInternet dlg1 = new frmHamQTHInternet();

            dlg1.ShowDialog();
            fileTimer.Enabled = true;
            // The same pattern as the QRZ item, with the HamQTH flag driving both the check mark
            // and the key passed to CallbookOptionsSetFalse.
            hamQTHInternetLookupToolStripMenuItem.Checked = ZalleDor.HamQTHInternet.HamQTHInternetEnabled;
            if (HamQTHInternet.HamQTHInternetEnabled)
                {
                CallbookOptionsSetFalse("HamQTHInternet");
                }
            }

        //eQSL.cc
        private void eQSLToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The menu item and btnEqsl both route here, so the guards and the reload logic in
            // eQSLUpload apply to either entry point.
            eQSLUpload();
            }
        private void eQSLUpload()
            {
            // progressBar1.Visible serves as a busy flag. FillFieldsDeterminedByCall shows the bar
            // for its whole loop and calls Application.DoEvents, so clicks can arrive mid-run;
            // this check beeps and returns instead of starting a second job.
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            // Under TCP network logging the user is told to switch to file sharing. The method
            // returns before fileTimer or any upload state is touched.
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            fileTimer.Enabled = false;
            // The flag is cleared before the dialog so that only a change made during this dialog
            // triggers the reload below. The upload list is emptied so entries from an earlier run
            // cannot be sent again.
            eQSL.NeedToOpenLogFile = false;
            eQSL.listToUpload.Clear();


            // The search key list is rebuilt from listView1 as it stands at the moment of the
            // click, before the dialog is created.
            SearchACLog.PopulateSearchKeyList(listView1);

            frmUploadEQSL dlg1 = new frmUploadEQSL();

            dlg1.ShowDialog();
            // Reload happens only when the dialog set the flag. The multiplier, section-colour and
            // score refreshes follow OpenLogFile so they run against the freshly opened log.
            if (eQSL.NeedToOpenLogFile)
                {
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                }
            // Relisting and the count label run on every path past the guards, whether or not the
            // log was reopened.
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
            // WriteEditDeleteFile is the last step, after the timer is running again and focus is
            // back on the call box.
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            }

        // QRZLog//
        private void QRZLogbookForm()
            {
            // The same guards and flow as eQSLUpload, but with the QRZ flag and upload list reset
            // before the frmQRZLogBook dialog.
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            fileTimer.Enabled = false;
            // The flag is reset so the reload below reflects only what this dialog did; the upload
            // list is cleared so older entries are not resent.
            QRZ.NeedToOpenLogFile = false;
            QRZ.listToUpload.Clear();


            SearchACLog.PopulateSearchKeyList(listView1);

            frmQRZLogBook dlg1 = new frmQRZLogBook();

            dlg1.ShowDialog();
            if (QRZ.NeedToOpenLogFile)
                {
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                }
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            }

        //LoTW
        private void loTWToolStripMenuItem_Click(object sender, EventArgs e)
            {
            DisplayLoTWForm();
            }
        private void DisplayLoTWForm()
            {
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            fileTimer.Enabled = false;
            // LoTW is the only upload path here that shows a wait cursor around its dialog. The
            // cursor goes back to Default further down, after the timer is restarted.
            this.Cursor = Cursors.WaitCursor;
            LoTW.NeedToOpenLogFile = false;
            // Unlike the eQSL and QRZ paths, no upload list is cleared here; only the reload flag
            // is reset.
            SearchACLog.PopulateSearchKeyList(listView1);
            frmLoTW dlg1 = new frmLoTW();
            dlg1.ShowDialog();

            if (LoTW.NeedToOpenLogFile)
                {
                // Besides the shared reload steps, the LoTW path also calls WSJTWorker.Reindex
                // after a reload.
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                WSJTWorker.Reindex();
                }
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            fileTimer.Enabled = true;
            this.Cursor = Cursors.Default;
            txtEntryCall.Focus();
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            }

        //Show
        private void mnuCopyCurrentListToClipboard_Click(object sender, EventArgs e)
            {
            // The whole list and the selected rows go through separate ListviewManager calls; each
            // shows the same paste instructions afterwards.
            ListviewManager.CopyListViewToClipboard(listView1);
            MessageBox.Show("The listed items have been copied to your Windows clipboard.  Start your spreadsheet or word processsing program and from the menu items in that program click Edit > Paste.", "Copy Successful.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        private void mnuCopySelectedRecordsToClipboard_Click(object sender, EventArgs e)
            {
            ListviewManager.CopyListViewSelectedToClipboard(listView1);
            MessageBox.Show("The selected items have been copied to your Windows clipboard.  Start your spreadsheet or word processsing program and from the menu items in that program click Edit > Paste.", "Copy Successful.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        //Top Level
        private void OnLineLogToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The top-level online-log item opens the same LoTW form, with the same guards and
            // reload.
            DisplayLoTWForm();
            }
        private void btnQSLStrip_Click(object sender, EventArgs e)
            {
            // QSL-strip printing checks only the busy state, not TCP networking. It pauses the
            // timer and rebuilds the search keys, but never reloads the log afterwards.
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            fileTimer.Enabled = false;

            SearchACLog.PopulateSearchKeyList(listView1);

            frmPrintQSLStrip dlg1 = new frmPrintQSLStrip();

            dlg1.ShowDialog();
            txtEntryCall.Focus();
            fileTimer.Enabled = true;
            }

        //Print
        private void mnuPrintLog_Click(object sender, EventArgs e)
            {
            // Log printing mirrors the QSL-strip flow: busy guard, paused timer, search keys from
            // listView1, then the dialog.
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            fileTimer.Enabled = false;

            SearchACLog.PopulateSearchKeyList(listView1);

            frmPrintLog dlg1 = new frmPrintLog();

            dlg1.ShowDialog();
            txtEntryCall.Focus();
            fileTimer.Enabled = true;
            }

        //eQSL Button
        private void btnEqsl_Click(object sender, EventArgs e)
            {
            // The toolbar button shares eQSLUpload with the menu item.
            eQSLUpload();
            }

        #endregion

        #region MenuStrip2

        //ADIF
        private void wholeLogToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The export list holds positions in QSOList.QSOlist, not primary keys. A log of three
            // QSOs gives listToExport = {0, 1, 2}, in log order.
            fileTimer.Enabled = false;
            ADIF.listToExport.Clear();
            for (int i = 0; i < QSOList.QSOlist.Count; ++i)
                {
                ADIF.listToExport.Add(i);
                }
            ExportADIF();
            fileTimer.Enabled = true;
            }
        private void selectedRecordsToolStripMenuItem_Click(object sender, EventArgs e)
            {
            fileTimer.Enabled = false;
            ADIF.listToExport.Clear();
            // Rows are walked bottom-up, so the last selected row is exported first. Column 0 is
            // parsed as the primary key, the matching record is found, and its list position is
            // stored. For example, a row showing 17 whose record sits at position 12 adds 12.
            for (int i = (listView1.Items.Count - 1); i > -1; i--)
                {
                if (listView1.Items[i].Selected)
                    {
                    int qRecord = int.Parse(listView1.Items[i].SubItems[0].Text);
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });
                    // When no record carries the key, Find gives null and IndexOf returns -1, so
                    // the row is skipped instead of adding a bad position.
                    int recordNumToAdd = QSOList.QSOlist.IndexOf(r);
                    if (recordNumToAdd > -1)
                        {
                        ADIF.listToExport.Add(recordNumToAdd);
                        }
                    }
                }
            ExportADIF();
            fileTimer.Enabled = true;
            }

        //Tools
        private void mnuWatchList_Click(object sender, EventArgs e)
            {
            // The watch list is edited in a modal form; WSJTWorker.Reindex runs afterwards whether
            // or not anything changed.
            frmWatchListEdit frmWatchListEdit = new frmWatchListEdit();
            frmWatchListEdit.ShowDialog();
            WSJTWorker.Reindex();
            }
        private bool CheckForSequenceOkay()
            {
            // Keys are dense when the last record's key equals the record count. For example, 50
            // records ending at key 50 pass silently, while 50 records ending at 53 prompt the
            // user. The list must hold at least one record for the last-index read.
            if ((QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldPrimaryKey == QSOList.QSOlist.Count)) // true if no unwanted gaps remain in the sequencing
                {
                return true;
                }
            // A Yes answer only returns true; no resequencing happens inside this method.
            if ((MessageBox.Show("This function requires a resequencing of your log to remove eliminated record numbers.  Do you wish to proceed?", "Resequence Required", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.Yes)
                {
                return true;
                }
            return false;
            }

        private void mnuMarkQSLSent_Click(object sender, EventArgs e)
            {
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            // The selected indices are taken before the prompt. An empty selection returns here,
            // before the timer is stopped or a backup is made.
            ListView.SelectedIndexCollection collectedIndexes = listView1.SelectedIndices;
            if (collectedIndexes.Count == 0)
                {
                return;
                }

            fileTimer.Enabled = false;
            VariablesQSORecord r;
            string inputValue = "C";
            SystemSounds.Beep.Play();
            // The box opens pre-filled with C and writes the user's entry back into inputValue
            // through the ref parameter. The value is upper-cased so that c and C count as the
            // same code.
            InputBox.Display("Please Enter Confirmed By Letter Code", "Please enter any value you would like to add to the Confirmed By field such as C for Card or L for LoTW." + "\r\n\r\n" + "This value is used to determine how the QSL was confirmed.", ref inputValue);
            inputValue = inputValue.ToUpper();

            // The backup is made after the prompt but before the first record changes, so it
            // captures the log as it was before this batch.
            Backup.BackupNow();
            this.Cursor = Cursors.WaitCursor;
            int qRecord = 0;
            for (int i = 0; i < collectedIndexes.Count; i++)
                {
                // Items[...].Text is the first column, the same primary key the ADIF export parses
                // from SubItems[0].
                qRecord = int.Parse(listView1.Items[collectedIndexes[i]].Text);
                r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });
                if (r != null)
                    {
                    // The sent flag becomes Y on every matched record. The code is appended only
                    // when the field does not already contain it. For example, L plus C gives LC,
                    // and a second C leaves LC unchanged. An emptied input box sets the flag
                    // alone.
                    r.fldQSLS = "Y";
                    if (inputValue.Length > 0)
                        {
                        if (r.fldQSLConfByS.IndexOf(inputValue) == -1)
                            {
                            r.fldQSLConfByS += inputValue;
                            }
                        }
                    // Each record is saved by key as soon as it is changed. Rows whose key no
                    // longer matches a record are skipped without a message.
                    MainWorker.EditExistingRecord(MainWorker.userPathFile, r, qRecord);
                    }
                }

            // After all edits, the edit/delete file is written, the log is reopened and listView1
            // is relisted, so the grid shows the new values.
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);

            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();

            this.Cursor = Cursors.Default;
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
            }
        /// <summary>
        /// Mirrors mnuMarkQSLSent_Click field for field, but writes fldQSLR and fldQSLConfByR.
        /// fldQSLR = Y is the value CheckForCountryNewLabel looks for when it decides whether a
        /// country is already confirmed.
        /// </summary>
        private void mnuMarkQSLRcvd_Click(object sender, EventArgs e)
            {
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            ListView.SelectedIndexCollection collectedIndexes = listView1.SelectedIndices;
            if (collectedIndexes.Count == 0)
                {
                return;
                }
            fileTimer.Enabled = false;
            VariablesQSORecord r;
            string inputValue = "C";
            SystemSounds.Beep.Play();
            InputBox.Display("Please Enter Confirmed By Letter Code", "Please enter any value you would like to add to the Confirmed By field such as C for Card or L for LoTW." + "\r\n\r\n" + "This value is used to determine how the QSL was confirmed.", ref inputValue);

            inputValue = inputValue.ToUpper();

            Backup.BackupNow();
            this.Cursor = Cursors.WaitCursor;
            int qRecord = 0;
            for (int i = 0; i < collectedIndexes.Count; i++)
                {
                qRecord = int.Parse(listView1.Items[collectedIndexes[i]].Text);
                r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });
                if (r != null)
                    {
                    // Setting fldQSLR to Y is what moves a country out of the need-confirmation
                    // state in CheckForCountryNewLabel for matching band and mode combinations.
                    r.fldQSLR = "Y";
                    if (inputValue.Length > 0)
                        {
                        // The substring test keeps repeated runs from stacking the same code, so
                        // running the command twice with L leaves a single L.
                        if (r.fldQSLConfByR.IndexOf(inputValue) == -1)
                            {
                            r.fldQSLConfByR += inputValue;
                            }
                        }
                    MainWorker.EditExistingRecord(MainWorker.userPathFile, r, qRecord);
                    }
                }

            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);

            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();

            this.Cursor = Cursors.Default;
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
            }

        //Db Utilities
        private void fillFieldsDeterminedByCallToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // Context menu event, do nothing here
            }
        /// <summary>
        /// The caller must fill SearchList.Searchlist first. Both menu handlers below do this and
        /// call here only when it has at least one entry. The busy guards live in those handlers,
        /// not here.
        /// </summary>
        private void FillFieldsDeterminedByCall()
            {
            try
                {
                fileTimer.Enabled = false;
                // The backup is taken before the confirmation prompt, so it happens even when the
                // user then cancels.
                Backup.BackupNow();
                string strTitle = "Fill Fields from Call Information";
                string strMessage = "";
                // Above 1000 keys the title gets a suffix and the message gains a leading
                // paragraph. For example, 1500 selected records produce both, while exactly 1000
                // produces neither.
                if (SearchList.Searchlist.Count > 1000)
                    {
                    strTitle += " - Over 1,000 Records Requested";
                    strMessage = "You have selected " + SearchList.Searchlist.Count + " records.  If you have callbook lookup enabled, depending on your Internet connection and callbook lookup server response time, this can take considerable time to complete. You may wish to update in batches of less than 1,000 each." + "\r\n\r\n";
                    }
                if ((MessageBox.Show(strMessage + "This function will fill all empty fields in all the records of your log that can be determined from the Call sign.  These include Country, Prefix, Continent, CQ Zone and ITU Zone (zones when discrete for a country).  The Band and Mode fields will also fill if they are blank and the QSO record includes a frequency in the US ham bands." + "\r\n\r\n" + "If you have call book lookup enabled, it will also add information such as State, County, Grid Square, Ten Ten, etc. if available from the data source that you are using.  Be aware that if you are using one of the Internet options as your data source and your file is large, it will take a while to complete this function.  Please also be aware that some Internet lookup sources will return an error on rapid, successive queries, so you may wish to disable Internet lookup when running this function." + "\r\n\r\n" + "The Comments field will only fill with the address if the Comments field does not currently have ANY data (currently zero length) and you have the option to Place Retrieved Address in Comments Field checked in the Callbook menu options." + "\r\n\r\n" + "Once this function is run it cannot be undone.  Do you wish to continue?", strTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question)) == DialogResult.OK)
                    {
                    txtEntryCall.Focus();
                    progressBar1.Visible = true;
                    // The flag and the visible progress bar stay set for the length of the loop
                    // and are cleared on both the normal and the exception path.
                    N3FJPTCP.SortingOrDeleting = true;
                    progressBar1.Maximum = SearchList.Searchlist.Count;
                    VariablesQSORecord r;
                    for (int i = 0; i < SearchList.Searchlist.Count; i++)
                        {
                        // The bar's Value runs from 0 up to Count - 1 against a Maximum of Count.
                        progressBar1.Value = i;
                        int record = SearchList.Searchlist[i].PrimaryKey;
                        r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == record; });
                        if (r != null)
                            {
                            // The entry boxes are cleared before each record. Otherwise, when a
                            // lookup for this call leaves a box empty, the previous call's value
                            // would still sit there and be copied into this record's empty field.
                            ClearLocalAllEntryTextBoxes();

                            txtEntryCall.Focus();

                            // The stored call is placed in the entry box before the lookups run,
                            // one record at a time.
                            txtEntryCall.Text = r.fldCall; 

                            // All seven lookup routines are called for every record, in this fixed
                            // order. The copy-back below reads only the entry text boxes, so
                            // whatever these calls leave in them is what gets stored.
                            HamcallInternetLookup();
                            HamcallCDLookup();
                            QRZInternetLookup();
                            HamQTHInternetLookup();
                            ACLogCallDataLookup();
                            CalLookDataLookup();
                            HamdbDataLookup();

                            // Each field is filled only when it is null or empty, so existing data
                            // is never overwritten. For example, a stored state of OH stays, while
                            // an empty grid takes whatever txtEntryGrid holds.
                            if ((r.fldCountryWorked == null) || (r.fldCountryWorked.Length == 0))
                                {
                                r.fldCountryWorked = txtEntryCountryWorked.Text;
                                }
                            if ((r.fldNameR == null) || (r.fldNameR.Length == 0))
                                {
                                r.fldNameR = txtEntryNameR.Text;
                                }
                            if ((r.fldState == null) || (r.fldState.Length == 0))
                                {
                                r.fldState = txtEntryState.Text;
                                }
                            if ((r.fldCountyR == null) || (r.fldCountyR.Length == 0))
                                {
                                r.fldCountyR = txtEntryCountyR.Text;
                                }
                            if ((r.fldGridR == null) || (r.fldGridR.Length == 0))
                                {
                                r.fldGridR = txtEntryGrid.Text;
                                }
                            if ((r.fldTenTen == null) || (r.fldTenTen.Length == 0))
                                {
                                r.fldTenTen = txtEntry1010.Text;
                                }
                            if ((r.fldIOTA == null) || (r.fldIOTA.Length == 0))
                                {
                                r.fldIOTA = txtEntryIOTA.Text;
                                }
                            if ((r.fldFists == null) || (r.fldFists.Length == 0))
                                {
                                r.fldFists = txtEntryFists.Text;
                                }
                            if ((r.fldITUZone == null) || (r.fldITUZone.Length == 0))
                                {
                                r.fldITUZone = txtEntryITUz.Text;
                                }
                            if ((r.fldCQZone == null) || (r.fldCQZone.Length == 0))
                                {
                                r.fldCQZone = txtEntryCQZone.Text;
                                }
                            if ((r.fldPrefix == null) || (r.fldPrefix.Length == 0))
                                {
                                r.fldPrefix = txtEntryPrefix.Text;
                                }
                            if ((r.fldContinent == null) || (r.fldContinent.Length == 0))
                                {
                                r.fldContinent = txtEntryContinent.Text;
                                }
                            // Comments take the box text only when the record has none and
                            // Variables.PlaceRetrievedAddressInCommentsField is on; otherwise they
                            // are left as they are.
                            if ((r.fldComments == null) || (r.fldComments.Length == 0))
                                {
                                if (Variables.PlaceRetrievedAddressInCommentsField)
                                    {
                                    r.fldComments = txtEntryComments.Text;
                                    }
                                }
                            // Each changed record is saved by key inside the loop.
                            // Application.DoEvents then lets the form repaint and handle input
                            // between records, which the busy guards on the other handlers then
                            // refuse.
                            MainWorker.EditExistingRecord(MainWorker.userPathFile, r, record);
                            Application.DoEvents();
                            }
                        }
                    }
                // These closing steps run whether the user chose OK or Cancel: the boxes are
                // cleared, the edit/delete file is written, the log is reopened and relisted, and
                // the flags are restored.
                ClearLocalAllEntryTextBoxes();
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                MainWorker.ListCallsInMainList(this, listView1, -1);
                progressBar1.Visible = false;
                N3FJPTCP.SortingOrDeleting = false;
                fileTimer.Enabled = true;
                txtEntryCall.Focus();
                }
            catch (Exception error)
                {
                // The other functions refuse while these are set, so they are given back.
                progressBar1.Visible = false;
                N3FJPTCP.SortingOrDeleting = false;
                fileTimer.Enabled = true;
                // On this path the edit/delete write, the reopen and the relist are skipped.
                // Records saved before the error keep their changes.
                MessageBox.Show(error.Message, "Error During Fill Fields Operation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        private void selectedRecordsToolStripMenuItem1_Click(object sender, EventArgs e)
            {
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            // With QRZ bio retrieval on, it is switched off before the run and the user is told
            // how to turn it back on. It is not restored when the run ends.
            if (QRZInternet.QRZInternetEnabled && QRZInternet.GetBioPage)
                {
                MessageBox.Show("The QRZ Get Bio function must be disabled to continue.  It is now disabled.  To enable it after running this function, click Callbook QRZ Internet.", "QRZ Bio Retrieval Function Disabled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                QRZInternet.GetBioPage = false;
                }
            // The keys come from listView1. An empty result is reported as no selection and leaves
            // the log untouched.
            SearchACLog.PopulateSearchKeyList(listView1);
            if (SearchList.Searchlist.Count > 0)
                {
                FillFieldsDeterminedByCall();
                }
            else
                {
                MessageBox.Show("Please first select the QSOs you would like to fill.  You can select multiple records by holding Shift or Ctrl", "Please Select Records", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        private void entireLogToolStripMenuItem_Click(object sender, EventArgs e)
            {
            if (progressBar1.Visible || accessingDatabase)
                {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
                }
            if (NetworkLogging.TCPNetworkLogging)
                {
                MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
                }
            if (QRZInternet.QRZInternetEnabled && QRZInternet.GetBioPage)
                {
                MessageBox.Show("The QRZ Get Bio function must be disabled to continue.  It is now disabled.  To enable it after running this function, click Callbook QRZ Internet.", "QRZ Bio Retrieval Function Disabled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                QRZInternet.GetBioPage = false;
                }
            // The keys cover the whole log rather than the list view. An empty result asks the
            // user to enter a record first.
            SearchACLog.PopulateSearchKeyListForWholeLog();
            if (SearchList.Searchlist.Count > 0)
                {
                FillFieldsDeterminedByCall();
                }
            else
                {
                MessageBox.Show("Please first enter a record.  You can select multiple records by holding Shift or Ctrl", "Please Select Records", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        private void listMatchesForTheseFieldsWithTabToolStripMenuItem_Click(object sender, EventArgs e)
            {
            // The dialog opens without pausing fileTimer or checking the busy state.
            frmListMatchTabSelect dlg1 = new frmListMatchTabSelect();
            dlg1.ShowDialog();
            }

        #endregion

        #region event handlers

        private void txtEntryCountryWorked_Leave(object sender, EventArgs e)
            {
            // Listing is skipped when ActiveControl is one of the five named controls. For any
            // other control, matches for this box are listed. UpdateCountLabel runs in either
            // case, except after the early return below.
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                // When the option is set and the entered country equals the user's own country,
                // ignoring case, the handler returns before listing and before updating the count
                // label.
                if (Variables.ListPreviousMatchesNOTOwnCountry && txtEntryCountryWorked.Text.ToUpper() == Variables.userCountry.ToUpper())
                    {
                    return;
                    }
                SearchACLog.ListOnTabCountry(txtEntryCountryWorked.Text, listView1);
                }
            UpdateCountLabel();
            }
        private void CheckForCountryNewLabel()
            {
            // The label is hidden first, so the result of an earlier check never lingers. Only
            // ColorNewLabel or ColorNeedConfirmedLabel act on it afterwards.
            Label msgLabel = lblNewCountry;
            msgLabel.Visible = false;

            // The check runs only when the country box is visible and holds text. All comparisons
            // upper-case both sides, so they ignore case.
            if (txtEntryCountryWorked.Visible && txtEntryCountryWorked.Text.Length > 0)
                {
                string matchString = txtEntryCountryWorked.Text.ToUpper();
                // Modes are compared through RigInterface.PH_CWorDig, so two modes match whenever
                // that function maps them to the same value. This branch needs country, band and
                // mapped mode to match.
                if (Variables.NewAlertSetting == 4)
                    {
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (c.fldBand == Variables.currentBand) && (RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)); });
                    if (r == null)
                        {
                        ColorNewLabel(msgLabel);
                        }
                    else
                        {
                        // A worked combination with no record whose fldQSLR is Y gets the
                        // need-confirmation colouring. A confirmed one leaves the label hidden.
                        r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (c.fldBand == Variables.currentBand) && (RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) && (c.fldQSLR == "Y"); });
                        if (r == null)
                            {
                            ColorNeedConfirmedLabel(msgLabel);
                            }
                        }
                    }
                // This branch ignores band and matches only country and mapped mode. A country
                // worked only on other bands still counts as worked here.
                if (Variables.NewAlertSetting == 3)
                    {
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)); });
                    if (r == null)
                        {
                        ColorNewLabel(msgLabel);
                        }
                    else
                        {
                        r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) && (c.fldQSLR == "Y"); });
                        if (r == null)
                            {
                            ColorNeedConfirmedLabel(msgLabel);
                            }
                        }
                    }
                // This branch ignores mode and matches country and band. For example, a country
                // logged only on another band is shown as new when the current band is chosen.
                if (Variables.NewAlertSetting == 2)
                    {
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (c.fldBand == Variables.currentBand); });
                    if (r == null)
                        {
                        ColorNewLabel(msgLabel);
                        }
                    else
                        {
                        r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (c.fldBand == Variables.currentBand) && (c.fldQSLR == "Y"); });
                        if (r == null)
                            {
                            ColorNeedConfirmedLabel(msgLabel);
                            }
                        }
                    }
                // This branch matches the country alone, across all bands and modes. A
                // NewAlertSetting outside 1 to 4 reaches no branch, so the label stays hidden.
                if (Variables.NewAlertSetting == 1)
                    {
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString); });
                    if (r == null)
                        {
                        ColorNewLabel(msgLabel);
                        return;
                        }
                    else
                        {
                        r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return (c.fldCountryWorked.ToUpper() == matchString) && (c.fldQSLR == "Y"); });
                        if (r == null)
                            {
                            ColorNeedConfirmedLabel(msgLabel);
                            }
                        }
                    }
                }
            }
        private void txtEntryState_Leave(object sender, EventArgs e)
            {
            // The same focus rule as the country box decides whether matches for the state are
            // listed.
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                SearchACLog.ListOnTabState(txtEntryState.Text, listView1);
                }
            UpdateCountLabel();
            // Bearing and distance are computed only for exactly two characters. For example, OH
            // is looked up, while Ohio or an empty box leaves both labels as they were. This runs
            // regardless of which control has focus.
            if (txtEntryState.Text.Length == 2)
                {
                StateListFunctions.GetStateBearingAndDistance(txtEntryState.Text, lblFormBearing, lblFormMiles);
                }
            }
        private void txtEntryCountyR_Leave(object sender, EventArgs e)
            {
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                // The county search receives the state box's text as well as the county, so the
                // same county name is searched together with whatever state is entered.
                SearchACLog.ListOnTabCounty(txtEntryState.Text, txtEntryCountyR.Text, listView1);
                }
            UpdateCountLabel();
            }
        private void txtEntry1010_Leave(object sender, EventArgs e)
            {
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                // Ten Ten matches are listed under the same focus rule; the count label updates in
                // every case.
                SearchACLog.ListOnTabTenTen(txtEntry1010.Text, listView1);
                }
            UpdateCountLabel();
            }
        private void txtEntryGrid_Leave(object sender, EventArgs e)
            {
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                // Grid matches follow the same focus rule and count update as the other entry
                // boxes.
                SearchACLog.ListOnTabGrid(txtEntryGrid.Text, listView1);
                }
            UpdateCountLabel();
            }
        private void txtEntryContinent_Leave(object sender, EventArgs e)
            {
            if (ActiveControl.Name != "listView1" &&
                ActiveControl.Name != "btnLogContact" &&
                ActiveControl.Name != "menuStrip1" &&
                ActiveControl.Name != "txtEntryCall" &&
                ActiveControl.Name != "lvDXSpot")
                {
                // Continent matches follow the same pattern as the other Leave handlers.
                SearchACLog.ListOnTabContinent(txtEntryContinent.Text, listView1);
                }
            UpdateCountLabel();
            }
        #endregion
        }
    }
