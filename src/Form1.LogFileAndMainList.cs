/*
 * Switches the active log database, keeps the on-screen contact list in step with the shared log
 * file, and handles the main list's select, edit, delete and sort actions together with the
 * lookups run when the Call field is left. Several handlers share the same busy guard: a visible
 * progressBar1 or a set accessingDatabase stops them with a beep. fileTimer is turned off around
 * anything that reloads or rewrites the log, so its tick cannot start a reload mid-operation.
 * QSOList.QSOlist holds the loaded records, and MainWorker.ContactCounter is compared with the
 * file's record count to detect changes by other stations. Switching files follows one order:
 * close the connection, set userPathFile, open the new connection, empty the list, load, refresh
 * labels, then save settings.
 */
using System;
using System.Drawing;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalleDor;
using NAudio.Wave;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region Events

        /// <summary>
        /// Starts a log in a new database file. After the guards, the user picks a path. The old
        /// connection is closed, the file is created there, the last-loaded keys are reset to 0,
        /// and the log is loaded and displayed. The path is saved as the active log and TCP clients
        /// are told. If any step throws, userPathFile goes back to the previous path, which is
        /// saved again before the error is shown.
        /// </summary>
        private void mnuStartANewContestWithANewDatabaseFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A visible progress bar or accessingDatabase means another database task is running,
            // so the handler does nothing beyond a beep and a status message.
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            // A TCP network client has no direct access to the database file, so only the server
            // may replace or open the log.
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The timer stays off from here to the end of the handler, so no poll runs against a
            // file that is being swapped. It is turned back on after an OK, a Cancel or a caught
            // error alike.
            fileTimer.Enabled = false;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.InitialDirectory = MainWorker.userPathSettings;
            saveFileDialog1.FileName = "LogData";
            saveFileDialog1.Filter = "MDB files (*.mdb)|*.mdb";
            saveFileDialog1.FilterIndex = 1 ;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Holds the current path so the catch block can put it back if the switch fails
                // part-way.
                string toRestore = MainWorker.userPathFile;
                try
                {
                    // Operating-time tracking stops and the elapsed seconds drop to 0 before the
                    // new log is shown, so time from the previous log is not carried over.
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();
                    // The old connection is closed before userPathFile changes, and the persistent
                    // connection is opened on the new path before anything reads it.
                    AccessDatabaseManager.CloseMDBConnection();
                    MainWorker.userPathFile = saveFileDialog1.FileName;
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    // The in-memory records are emptied and the virtual list size is set to 0
                    // together, so the list view asks for no rows from a list that no longer has
                    // them.
                    QSOList.QSOlist.Clear();
                    listView1.VirtualListSize = 0;
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                    // Both last-loaded keys start at 0 for the empty new file, matching the reset
                    // done in fileTimer_Tick when the file cannot be reached.
                    MainWorker.LastLoadedPrimaryKey = 0;
                    MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    UpdateCountLabel();
                    // Saving settings makes the chosen path the active log. The menu caption and
                    // file label are then updated to show it.
                    MainWorker.SaveSettings("");
                    mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Log with the &Current Database File Name: (" + MainWorker.userPathFile + ")";
                    UpdateLblFileName();
                    TellTCPClientsAboutFileChange();
                    lblDialogue.Text = "Your active log file is now: " + MainWorker.userPathFile;
                }
                catch (Exception ex)
                {
                    MainWorker.userPathFile = toRestore;
                    MainWorker.SaveSettings("");
                    MessageBox.Show(ex.Message + "\r\n\r\n" + "Error creating new data file.");
                }
            }

            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Opens an existing database as the active log. It follows the same guarded sequence as
        /// the new-database handler, without creating a file or resetting the last-loaded keys.
        /// After loading, it also reads the file's edit/delete stamp and reindexes WSJTWorker. On
        /// failure only userPathFile is restored; settings are not saved again here.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            fileTimer.Enabled = false;

            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.InitialDirectory = MainWorker.userPathSettings;
            openFileDialog1.Filter = "MDB files (*.mdb)|*.mdb";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string toRestore = MainWorker.userPathFile;
                try
                {
                    lblDialogue.Text = "Opening " + openFileDialog1.FileName;
                    // Lets the "Opening" text paint before the load, which runs on this thread and
                    // keeps the form busy until it finishes.
                    Application.DoEvents();
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();
                    AccessDatabaseManager.CloseMDBConnection();
                    MainWorker.userPathFile = openFileDialog1.FileName;
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    QSOList.QSOlist.Clear();
                    listView1.VirtualListSize = 0;
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    UpdateCountLabel();
                    MainWorker.SaveSettings("");
                    mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Log with the &Current Database File Name: (" + MainWorker.userPathFile + ")";
                    UpdateLblFileName();
                    MainWorker.GetEditDeleteDateFromFileAttribute(MainWorker.userPathFile);
                    lblDialogue.Text = "Ready to begin!";
                    TellTCPClientsAboutFileChange();
                    WSJTWorker.Reindex();

                    // ToUpper makes the test case-insensitive. For example,
                    // C:\Data\ACLog\Backup\LogData.mdb becomes C:\DATA\ACLOG\BACKUP\LOGDATA.MDB
                    // and contains ACLOG\BACKUP, so the Save As reminder is shown.
                    if (openFileDialog1.FileName.ToUpper().Contains("ACLOG\\BACKUP"))
                    {
                        MessageBox.Show("You are opening a file from your backup folder.  If you wish to continue to use this file as a primary log, please be sure to click File > Save As and save your log in a location other than your backup folder!", "Be Sure to Click Save As!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    MainWorker.userPathFile = toRestore;
                    MessageBox.Show(ex.Message + "\r\n\r\n" + "Error opening file.");
                }
            }

            fileTimer.Enabled = true;
        }


        /// <summary>
        /// Polls the log file for changes made by other stations. Edits or deletions reported by
        /// CheckForEditDeleteUpdate force a full reload. Otherwise the file's record count is
        /// compared with ContactCounter, and a difference leads to a full or incremental reload.
        /// Each reload turns the timer off, reloads, flags a backup, relists and recounts, then
        /// turns the timer back on.
        /// </summary>
        public void fileTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // TCP clients never poll the file; their handlers elsewhere refuse direct file
                // access for the same reason.
                if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
                {
                    return;
                }

                // Nor while any window rewrites the log file (SortingOrDeleting is shared).
                if (accessingDatabase || N3FJPTCP.SortingOrDeleting) { return; }

                // Polling is skipped while CW.processingCWBuffer is set. It is also skipped while
                // the Call field has text or a selection shows the Delete button. A reload relists
                // listView1, and these conditions keep that from happening while a contact is
                // typed or records are selected.
                if (!CW.processingCWBuffer)
                {
                    if (this.txtEntryCall.TextLength == 0 && !this.btnDelete.Visible)
                    {
                        // An edit or deletion can leave the record count unchanged, so the count
                        // test below would miss it. A full OpenLogFile reload is used instead.
                        if (MainWorker.CheckForEditDeleteUpdate(MainWorker.userPathFile))
                        {
                            fileTimer.Enabled = false;
                            lblDialogue.Text = "Refreshing log!  Another client edited or deleted a record.";
                            Application.DoEvents();
                            MainWorker.OpenLogFile(MainWorker.userPathFile);
                            Backup.needToBackup = true;
                            MainWorker.ListCallsInMainList(this, listView1, -1);
                            UpdateCountLabel();
                            fileTimer.Enabled = true;
                            lblDialogue.Text = "";
                        }
                        else
                        {
                            // CheckQSOCount returns the file's record count, or -1 or -2. A -1
                            // ends this tick with no change, so the next tick tries again.
                            int fileRecords = MainWorker.CheckQSOCount(MainWorker.userPathFile);
                            if (fileRecords == -1) return;

                            // On -2 the in-memory log, the counter and the last-loaded keys are
                            // cleared. When the file can be read again, ContactCounter is 0, so the
                            // branch below does a full reload.
                            if (fileRecords == -2)
                            {
                                fileTimer.Enabled = false;
                                // The timer is turned off before the modal warning. This branch
                                // and the rest of the method do not turn it back on; the message
                                // directs the user to Esc or File > Open.
                                MessageBox.Show("Unable to connect to your log file.  The most likely causes are that a network error caused this client to become disconnected or the file path is no longer valid." + "\r\n\r\n" + "If the server is down but will be up shortly, click OK to close this message box and then press Esc to reconnect to the server after it is back on line." + "\r\n\r\n" + "If the file has been moved to a new location, please click File > Open, navigate to your log file and select it." + "\r\n\r\n" + MainWorker.userPathFile, "Unable To Connect to the Log File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                
                                QSOList.QSOlist.Clear();
                                MainWorker.ContactCounter = 0;
                                MainWorker.LastLoadedPrimaryKey = 0;
                                MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                                MainWorker.ListCallsInMainList(this, listView1, -1);
                                UpdateCountLabel();
                            }

                            // Comparing the file's record count with ContactCounter is how additions by
                            // other stations are noticed. A -2 result never gets past here because
                            // it fails the > -1 test.
                            if (fileRecords != MainWorker.ContactCounter && fileRecords > -1)
                            {
                                fileTimer.Enabled = false;
                                // Fewer records in the file than loaded means something was
                                // removed, so only a full reload is correct; a count of 0 loaded
                                // also forces a full reload. Otherwise new rows are fetched
                                // incrementally. Example: ContactCounter 120 and file 118 reloads
                                // everything, while file 123 calls UpdateLogFile.
                                if (fileRecords < MainWorker.ContactCounter || MainWorker.ContactCounter == 0)
                                {
                                    MainWorker.OpenLogFile(MainWorker.userPathFile);    
                                }
                                else
                                {
                                    MainWorker.UpdateLogFile(MainWorker.userPathFile);
                                }
                                // Backup.needToBackup is set after every reload, so changes that
                                // arrive from other stations are flagged for backup just like
                                // local ones.
                                Backup.needToBackup = true;
                                MainWorker.ListCallsInMainList(this, listView1, -1);
                                UpdateCountLabel();
                                fileTimer.Enabled = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                // A reload that failed part-way is tried again on a later tick.
                fileTimer.Enabled = true;
            }
        }

        private void copyListedItemsToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the rows currently in listView1, which may be the last entries, all records
            // or a search result, depending on what was last listed.
            ListviewManager.CopyListViewToClipboard(listView1);
            MessageBox.Show("The listed items have been copied to your Windows clipboard.  Start your spreadsheet or word processsing program and from the menu items in that program click Edit > Paste.", "Copy Successful.", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void showFileLocationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFileLocations frm = new frmFileLocations();
            frm.ShowDialog();
        }

        private void dXSpottingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The spotting window opens only while mcge.Enabled is false. Otherwise the user is
            // asked to turn off the repositioning option first.
            if (!mcge.Enabled)
            {
                MainWorker.telnetWorker.ShowDXSpottingForm();             
            }
            else
            {
                MessageBox.Show("Please uncheck the Enable Repositioning option on the Settings > Edit Fields Displayed form before continuing.", "Repositioning Option Still Enabled!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void mnuBackupOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmBackupOptions frm = new frmBackupOptions();
            frm.ShowDialog();
        }

        private void mnuDownloadCountryFiles_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            // The wait cursor covers the download call. Afterwards the mode list is reopened and
            // the mode box checked against it, so the entry field reflects whatever the download
            // changed.
            MainWorker.DownloadCountryFilesFromAD1C(lblDialogue);
            this.Cursor = Cursors.Default;
            MainWorker.OpenModeList();
            MainWorker.CheckModeListComboBox(txtEntryMode);
            txtEntryCall.Focus();
        }

        /// <summary>
        /// A selection shows the record action buttons, with Edit shown only when exactly one row
        /// is selected. A click flagged by Listview1RightClickDetect goes straight to
        /// btnEdit_Click. While btnDelete is visible, fileTimer_Tick does not poll.
        /// </summary>
        private void listView1_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            ListView.SelectedIndexCollection ind = listView1.SelectedIndices;

            if (ind.Count > 0)
            {
                btnCancel.Visible = true;
                btnLoTW.Visible = true;
                btnDelete.Visible = true;
                btnQSLStrip.Visible = true;
                btnEqsl.Visible = true;
                btnPrintAddress.Visible = true;

                if (ind.Count == 1)
                {
                    btnEdit.Visible = true;
                }
                else
                {
                    btnEdit.Visible = false;
                }

                if (Listview1RightClickDetect == true)
                {
                    btnEdit_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Entering the Call field hides every record action button, which lets fileTimer_Tick poll
        /// again once the field is empty. With an empty call, the bearing, distance and continent
        /// labels are reset, and the caret goes to the end of any text.
        /// </summary>
        private void txtEntryCall_Enter(object sender, EventArgs e)
        {
            lblDialogue.ForeColor = Variables.FormForeColor;
            lblDialogue.BackColor = Variables.FormColor;

            btnPrintAddress.Visible = false;
            btnDelete.Visible = false;
            btnEdit.Visible = false;
            btnQSLStrip.Visible = false;
            btnEqsl.Visible = false;
            btnCancel.Visible = false;
            btnLoTW.Visible = false;

            if (txtEntryCall.TextLength == 0)
            {
                lblFormBearing.Text = "Bearing: ";
                lblFormMiles.Text = "Miles: ";
                lblFormContinent.Text = "Cont: ";
            }

            txtEntryCall.SelectionLength = 0;
            txtEntryCall.SelectionStart = txtEntryCall.Text.Length;
        }

        /// <summary>
        /// Edits the first selected record, whose first column text is its primary key, in a modal
        /// form. Without TCP logging, only that row of the list view is refreshed from the
        /// in-memory record. With TCP logging, the edited record is sent as an EDIT transaction: a
        /// server sends it to its clients, a client sends it to the server.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (progressBar1.Visible || accessingDatabase)
                {
                    System.Media.SystemSounds.Beep.Play();
                    lblDialogue.Text = "Please wait for the current process to complete.";
                    return;
                }

                fileTimer.Enabled = false;
                ListView.SelectedIndexCollection ind = listView1.SelectedIndices;
                if (ind.Count > 0)
                {
                    // The item text must parse as an integer key. For example, "57" gives qRecord
                    // 57; text that is not a number throws, and the catch below shows the message.
                    int qRecord = Int32.Parse(listView1.Items[ind[0]].Text);

                    frmEditContestSpecific frm = new frmEditContestSpecific(qRecord);
                    frm.ShowDialog();

                    if (!NetworkLogging.TCPNetworkLogging)
                    {
                        VariablesQSORecord row = new VariablesQSORecord();
                        // Find returns null when the key is not among the loaded records, and the
                        // list view is then left as it is.
                        row = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });
                        
                        

                        if (row != null)
                        {
                            MainWorker.UpdateListviewForEdit(this, listView1, row);
                        }
                    }
                    else
                    {
                        VariablesQSORecord row = new VariablesQSORecord();
                        row = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });
                        if (row != null)
                        {
                            if (!NetworkLogging.TCPNetworkClient)
                            {
                                // The message frame is <BOR><NTWK>, then the sender in FROM, the
                                // transaction type, and the record string in XMLDATA, closed by
                                // <EOR>. The delete handler uses the same frame with only the key
                                // as data.
                                NBaC.SendFromServerToClients("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>EDIT</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(row) + "</XMLDATA><EOR>");
                            }
                            else
                            {
                                NBaC.SendFromClientToServer("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>EDIT</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(row) + "</XMLDATA><EOR>");
                            }
                        }

                        
                        
                    }

                    UpdateCountLabel();
                    txtEntryCall.Focus();
                }
                
                fileTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"Error Performing Edit",MessageBoxButtons.OK,MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Deletes every selected record after confirmation. Without TCP logging, each key is
        /// deleted from tblcontacts, its row is removed from QSOList.QSOlist, and the last-loaded
        /// keys are realigned before relisting. The user may then resequence record numbers. With
        /// TCP logging, only a DELETE transaction carrying the key is sent, and the in-memory list
        /// is not changed here.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            fileTimer.Enabled = false;
            // showFileTimer becomes false only when FileResetCounter(true) is chosen. The timer
            // and cursor are then left for that process, not restored at the end of this handler.
            bool showFileTimer = true;

            ListView.SelectedIndexCollection ind = listView1.SelectedIndices;
            if (ind.Count > 0)
            {
                // The first selected key is read only for the single-record prompt. The loop below
                // reads each selected row's key again.
                int qRecord = Int32.Parse(listView1.Items[ind[0]].Text);
                txtEntryCall.Focus();

                string recordString = "Are you sure you want to delete record " + qRecord.ToString();

                if (ind.Count > 1)
                {
                    recordString = "Are you sure you want to delete the selected records";
                }


                if (MessageBox.Show(recordString + "?", "Confirm Delete.", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.Cursor = Cursors.WaitCursor;
                    for (int i = 0; i < ind.Count; i++) 
                    {
                        qRecord = Int32.Parse(listView1.Items[ind[i]].Text);

                        if (!NetworkLogging.TCPNetworkLogging)
                        {
                            // qRecord is an int, so the statement text holds only digits. For
                            // example, key 57 gives "delete from tblcontacts where
                            // fldPrimaryKey=57".
                            AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile, "delete from tblcontacts where fldPrimaryKey=" + qRecord.ToString());

                            VariablesQSORecord row = new VariablesQSORecord();
                            row = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == qRecord; });

                            // A key that is not loaded gives a null row and a rowIndex of -1, so
                            // nothing is removed from memory for it.
                            int rowIndex = QSOList.QSOlist.IndexOf(row);

                            if (rowIndex > -1)
                            {
                                QSOList.QSOlist.RemoveAt(rowIndex);                                
                            }
                        }
                        else
                        {
                            if (!NetworkLogging.TCPNetworkClient)
                            {
                                NBaC.SendFromServerToClients("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>DELETE</TRANSACTION><XMLDATA>" + qRecord.ToString() + "</XMLDATA><EOR>");
                            }
                            else
                            {
                                NBaC.SendFromClientToServer("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>DELETE</TRANSACTION><XMLDATA>" + qRecord.ToString() + "</XMLDATA><EOR>");
                            }
                        }
                    }

                    // Setting ContactCounter to the in-memory count keeps fileTimer_Tick from seeing a
                    // count mismatch and reloading right after this delete.
                    MainWorker.ContactCounter = QSOList.QSOlist.Count;

                    if (!NetworkLogging.TCPNetworkLogging)
                    {
                        if (QSOList.QSOlist.Count > 0)
                        {   
                            // The increment key follows the last remaining record, and
                            // LastLoadedPrimaryKey is only ever lowered to it. With keys 1–120
                            // loaded, deleting 120 sets both to 119. Deleting 50 sets the
                            // increment to 120 and leaves LastLoadedPrimaryKey at 120. An empty
                            // list resets both to 0.
                            MainWorker.LastLoadedPrimaryKeyNumberIncrement = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldPrimaryKey;

                            if (MainWorker.LastLoadedPrimaryKey > QSOList.QSOlist[QSOList.QSOlist.Count-1].fldPrimaryKey)
                            {
                                MainWorker.LastLoadedPrimaryKey = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldPrimaryKey;
                            }

                        }
                        else
                        {
                            MainWorker.LastLoadedPrimaryKey = 0;
                            MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                        }
                        
                        MainWorker.WriteEditDeleteFile(MainWorker.userPathFile,false);
                        UpdateMultiplierListsOnLoad();
                        MainWorker.ListCallsInMainList(this, listView1, -1);
                        UpdateCountLabel();
                        this.Cursor = Cursors.Default;

                        // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter
                        // skips resequencing.
                        if (MessageBox.Show("Deletion successful." + "\r\n\r\n" + "Record numbers will now be higher than your current contact count." + "\r\n\r\n" + "The program will continue to work just fine as is, but if you prefer to resequence your record numbers, you can click Yes to do so now." + "\r\n\r\n" + "CAUTION - if multiple clients are connected to your database, click NO and wait until they disconnect before performing this function.", "Do You Want to Resequence Your Record Numbers?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            FileResetCounter(true);
                            showFileTimer = false;
                        }
                    }
                }
            }

            // These run even when nothing was selected or No was chosen, so the count label and
            // the WSJT index are refreshed on every path out of the handler.
            UpdateCountLabel();
            WSJTWorker.Reindex();
            
            if (showFileTimer)
            {
                fileTimer.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks for the form size as a percentage and stores it as a fraction. For example, 80
        /// becomes 0.8, and 20 becomes 0.2 and is raised to the 0.30 minimum. Values over 100 are
        /// stored as given. A valid value is saved and the program is closed through the exit
        /// handler. Empty input changes nothing. Text that does not parse resets the size to 1,
        /// which is 100 percent, and saves that.
        /// </summary>
        private void formSizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!mcge.Enabled)
            {
                string result = (Variables.userFormSize * 100).ToString();
                InputBox.Display("Form Size?", "Please enter the percentage of the screen you would like to use.  Below 70 may not display well, depending on your resolution." + "\r\n\r\n" + "Any setting other than 100 will override automatic font scaling on manual form resize.", ref result);

                if (result.Length == 0)
                {
                    return;
                }

                
                // TryParse writes straight into Variables.userFormSize and sets it to 0 when
                // parsing fails, which is why the else branch sets it back to 1.
                if (Double.TryParse(result, out Variables.userFormSize))
                {
                    Variables.userFormSize = Variables.userFormSize / 100;

                    if (Variables.userFormSize < .3)
                    {
                        Variables.userFormSize = .30;
                    }

                    Variables.ResetFormWidthandHeight = true;
                    MainWorker.SaveSettings("");
                    MessageBox.Show("Please close and restart this program to display the form at your selected size." + "\r\n\r\n" + "AC Log will now close, so that you can restart it.", "Please restart this program to complete the resize process.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.endToolStripMenuItem_Click(sender, e);
                }
                else
                {
                    Variables.userFormSize = 1;
                    Variables.ResetFormWidthandHeight = true;
                    MainWorker.SaveSettings("");
                    MessageBox.Show("Please enter a value between 30 and 100.", "Invalid value.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("Please uncheck the Enable Repositioning option on the Settings > Edit Fields Displayed form before continuing.", "Repositioning Option Still Enabled!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Removes duplicate records in the background after a confirmation whose default button is
        /// No. A backup is made first. Then accessingDatabase and SortingOrDeleting are set and
        /// BWSave is started, and the timer stays off in the meantime.
        /// </summary>
        private void mnuRemoveDuplicates_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            fileTimer.Enabled = false;
            FormFunctions.Beep();
            if (MessageBox.Show("Are you sure?  This action will delete all duplicate records based on the fields that are listed below.  The deleted records will not be recoverable!" + "\r\n\r\n" + "The following fields must all match identically for the QSO record to be considered a duplicate:" + "\r\n\r\n" + "- Call" + "\r\n" + "- Date" + "\r\n" + "- Time On" + "\r\n" + "- Band" + "\r\n" + "- Mode" + "\r\n" + "- Grid Received" + "\r\n" + "- Grid Sent" + "\r\n" + "- County Received" + "\r\n" + "- County Sent" + "\r\n" + "- State" + "\r\n\r\n" + "Please close any other connected clients before continuing." + "\r\n" + "\r\n" + "If you wish to review duplicate records before deleting under less stringent criteria, choose No and then click List > Duplicates." + "\r\n" + "\r\n" + "If you are unsure, first backup your data before executing this function." + "\r\n" + "\r\n" + "Please click Yes to continue.  Please click No if you have any doubt!", "Confirm delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                txtEntryCall.Focus();
                this.Cursor = Cursors.WaitCursor;
                Backup.BackupNow();
                // After Yes the timer stays off and the wait cursor stays on; only the No branch
                // turns the timer back on here.
                // Set before the worker starts, so no file timer tick reads the file being rewritten.
                accessingDatabase = true;
                N3FJPTCP.SortingOrDeleting = true;
                BWSave.RunWorkerAsync();
            }
            else
            {
                fileTimer.Enabled = true;
            }
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void radioButtonAl_CheckedChanged(object sender, EventArgs e)
        {
            // MainWorker.listAll follows this radio button, the list is rebuilt, and the two menu
            // items are checked to match it.
            MainWorker.listAll = radioButtonAl.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            
            if (radioButtonAl.Checked == true)
            {
                last50ToolStripMenuItem.Checked = false;
                allToolStripMenuItem.Checked = true;
            }
            else
            {
                last50ToolStripMenuItem.Checked = true;
                allToolStripMenuItem.Checked = false;
            }
        }

        private void writeCabrilloFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The timer is off while the modal Cabrillo form is open and is turned back on when
            // the form closes.
            fileTimer.Enabled = false;
            frmCabrillo frm = new frmCabrillo();
            frm.ShowDialog();
            txtEntryCall.Focus();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Sorts the displayed rows by the clicked column, with the primary key breaking ties in
        /// the same direction. A click on a new column resets LastSortOrder to 0 and sorts high to
        /// low. Each further click on that column flips LastSortOrder: 0 gives low to high and sets
        /// it to 1, and 1 gives high to low and sets it back to 0. Only QSOListTemp.QSOlistTemp is
        /// reordered, and RefreshListView redraws from it.
        /// </summary>
        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            bool descending = false;

            if (sortColumn == e.Column)
            {
                if (LastSortOrder == 1)
                {
                    descending = false;
                }
                else
                {
                    descending = true;
                }

                LastSortOrder = (LastSortOrder+1) %2;
            }
            else
            {
                sortColumn = e.Column;
                LastSortOrder = 0;
            }

            if (descending)
            {
                QSOListTemp.QSOlistTemp = QSOListTemp.QSOlistTemp.OrderBy(x => x[e.Column]).ThenBy(x=>x.fldPrimaryKey).ToList();
            }
            else
            {
                QSOListTemp.QSOlistTemp = QSOListTemp.QSOlistTemp.OrderByDescending(x => x[e.Column]).ThenByDescending(x=>x.fldPrimaryKey).ToList();
            }

            MainWorker.RefreshListView(listView1);
        }

        /// <summary>
        /// Runs the lookups for a typed call when focus leaves the Call field. While a process
        /// shows the progress bar, focus is forced back and nothing else happens.
        /// </summary>
        public void txtEntryCall_Leave(object sender, EventArgs e)
        {
            if (progressBar1.Visible) //don't do anything on leave while a process is running
            {
                txtEntryCall.Focus();
                return;
            }

            // Focus going to any of the named controls, such as the list, Log button, menu, spot
            // list, Find button or QSL check boxes, skips all lookups. An empty Call field also
            // skips them.
            if (this.ActiveControl.Name != "listView1"  && this.ActiveControl.Name != "btnLogContact" && this.ActiveControl.Name != "menuStrip1" && this.ActiveControl.Name != "lvDXSpot" && this.ActiveControl.Name != "btnFind" && this.ActiveControl.Name != "chkQSLRcvd" && this.ActiveControl.Name != "chkQSLSent")
            {
                if (txtEntryCall.TextLength > 0)
                {
                    //listing any previous contacts in list view (if user prefers)
                    if (Variables.ListPreviousMatchesOnCallTab) { SearchACLog.ListPreviousContacts(txtEntryCall.Text, listView1); }

                    UpdateCountLabel();

                    if (Variables.FillFieldsWhenTabbingFromCall)
                    {
                        FillFieldsWhenTabbingFromCallField();
                    }

                    //getting data from online sources if user has enabled
                    CarryCommentsDataForwardUpdate();
                    HamcallInternetLookup();
                    HamcallCDLookup();
                    QRZInternetLookup();
                    HamQTHInternetLookup();
                    ACLogCallDataLookup();
                    CalLookDataLookup();
                    HamdbDataLookup();
                  
                    //mapping call
                    if (TelvalinExtensions.IsWorldMapActive)
                    {
                        // The rig's polled frequency is used for the map marker, unless polling is
                        // off or the rig interface is temporarily disabled; in that case the typed
                        // frequency is used.
                        string theFrequency = RigInterface.strFrequency;

                        if (!RigInterface.PollingRig || RigInterface.TemporarilyDisableRigInterface)
                        {
                            theFrequency = txtEntryFrequency.Text;
                        }

                        TelvalinExtensions.worldMap.AddMarker(GetInfoFromCall.LastRetrievedLat, GetInfoFromCall.LastRetrievedLong * -1, txtEntryCall.Text, true, MiscellaneousFunctions.CalcMilliseconds(Variables.WorldMapRedPinMinutesDuration), false, false, false, "red-pin.png", null, null, theFrequency, Variables.currentBand, Variables.currentMode, null);
                    }

                    //DXCC state tracker
                    if (DXFiltering.CallStateList.Count > 0)
                    {
                        // The state is filled from the call only when the state tracker list has
                        // entries, the State field is empty and the country worked is exactly
                        // "USA".
                        if (txtEntryState.Text.Length == 0 && txtEntryCountryWorked.Text == "USA")
                        {
                            txtEntryState.Text = DXFiltering.GetStateFromCall(txtEntryCall.Text);
                        }
                    }

                    //check for watch list match & alert
                    string result = WatchList.SearchWatchList(txtEntryCall.Text);
                    // An empty result means no watch-list match. On a match, the dialogue label is
                    // recolored and shows the match. An alert setting of 0 beeps, 2 speaks the
                    // call and match, and any other value gives no sound. Any exception while
                    // alerting is ignored.
                    if (result.Length > 0)
                    {
                        try
                        {
                            string theText = "Watch List Match!:  " + txtEntryCall.Text + "  " + result;
                            FormFunctions.SetNewControlColor(this, this.lblDialogue, Color.Black, Color.White);
                            FormFunctions.SetTextToControl(this, lblDialogue, theText, 0, true);

                            if (WatchList.ShowWatchListFormOnCallTab)
                            {
                                frmWatchListFound frmwl = new frmWatchListFound(txtEntryCall.Text, result,txtEntryCall, true);
                                frmwl.Owner = this;
                                // The focused control is saved before the watch-list form is shown
                                // and restored after it, so the popup does not take focus away
                                // from data entry.
                                Control activeControl = this.ActiveControl;
                                FormFunctions.FormShowSafe(frmwl);
                                FormFunctions.SetNewControlFocus(this, activeControl);
                            }

                            if (WatchList.WatchListCallTabAudioAlert == 0)
                            {
                                System.Media.SystemSounds.Beep.Play();
                            }

                            if (WatchList.WatchListCallTabAudioAlert == 2)
                            {
                                SpeakText sp = new SpeakText();
                                sp.SpeakASynchronously(txtEntryCall.Text + ", " + result);
                            }
                        }
                        catch
                        {

                        }
                    }

                    //check for new entity or need confirm
                    CheckForCallNewLabel();

                    // Lets the labels changed above repaint before the LoTW, country and call-tab
                    // checks run on this thread.
                    Application.DoEvents();

                    //attemt to find out if station is a LoTW User
                    LoTWUsers.LoTWUserCallFieldString(txtEntryCall.Text, lblDialogue);
                    N3FJPAPIClient.CheckMasterFileForEntity(txtEntryCountryWorked.Text, lblDialogue, "COUNTRYWORKED");
                    MainWorker.CallTab(this,txtEntryCall,lblDialogue,lblPossibleDuplicates,lblSmallDialogue);
                }
            }
        }

        /// <summary>
        /// Marks a label with crimson "New!" and makes it visible; the blue "Need C!" helper below
        /// works the same way.
        /// </summary>
        private void ColorNewLabel(Label l)
        {
            l.Text = "New!";
            l.BackColor = Color.Crimson;
            l.Visible = true;
        }

        private void ColorNeedConfirmedLabel(Label l)
        {
            l.Text = "Need C!";
            l.BackColor = Color.Blue;
            l.Visible = true;
        }

        private void txtDXSpotting_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The Enter handlers for these controls hand focus straight back to the Call field, so
        /// tabbing never stops on them.
        /// </summary>
        private void radioButtonLast20_Enter(object sender, EventArgs e)
        {
            txtEntryCall.Focus();
        }

        private void radioButtonAl_Enter(object sender, EventArgs e)
        {
            txtEntryCall.Focus();
        }

        private void chkAnyPortionOfCall_Enter(object sender, EventArgs e)
        {
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Runs once per tick of tmrSecond. It updates the clocks and displayed frequency, relists
        /// in TCP mode when MainWorker.NeedToList is set, handles the keyboard CW reminder, and
        /// checks the TCP entry connection. Any exception is discarded, so one failed step does not
        /// stop later ticks.
        /// </summary>
        private void tmrSecond_Tick(object sender, EventArgs e)
        {
            try
            {
                //updating clocks
                UpdateClocks();
                //updating frequency from rig
                DisplayFrequencyIfPolling();

                //list items sometimes when nobody has typed in network mode
                if (NetworkLogging.TCPNetworkLogging)
                {
                    // A TCP relist waits for the same idle state that fileTimer_Tick uses: an
                    // empty Call field, no listing already running and no record selection. The
                    // file timer is off while the list is rebuilt.
                    if (MainWorker.NeedToList && this.txtEntryCall.TextLength == 0 && !MainWorker.ListingNow && !btnDelete.Visible)
                    {
                        fileTimer.Enabled = false;
                        MainWorker.ListCallsInMainList(this, listView1, -1);
                        UpdateCountLabel();
                        fileTimer.Enabled = true;
                    }
                }

                //remind user how to get out of keyboard CW
                if (CW.KeyingOption == 3 & Variables.currentMode == "CW")
                {
                    if (lblSmallDialogue.Visible && Winkey.WKStatus == 0)
                    {
                        if (CW.keyboardSending == false)
                        {
                            FormFunctions.SetControlVisibility(this, lblSmallDialogue, false);
                        }

                        FormFunctions.SetTextToControl(this, lblSmallDialogue, "Press F12 to exit keyboard CW.", 0, true);
                    }
                }

                //network verification connection check
                CheckTCPEntryVerification();
            }
            catch { }
        }

        /// <summary>
        /// Local time is shown as "h:mm:ss" with an AM/PM label, or as "H:mm:ss" with an empty one
        /// in 24-hour mode. For example, 14:05:09 shows as 2:05:09 PM, or as 14:05:09. UTC always
        /// uses a two-digit hour, so 9:05:09 UTC shows as 09:05:09.
        /// </summary>
        private void UpdateClocks()
        {
            if (!Variables.DisplayLocalTime24Hours)
            {
                lblFormTimeRegular.Text = DateTime.Now.ToString("h:mm:ss");
                lblFormAMPM.Text = DateTime.Now.ToString("tt");
            }
            else
            {
                lblFormTimeRegular.Text = DateTime.Now.ToString("H:mm:ss");
                lblFormAMPM.Text = "";
            }
            lblFormTimeUTC.Text = DateTime.UtcNow.ToString("HH:mm:ss");
        }

        #endregion



    }
}
