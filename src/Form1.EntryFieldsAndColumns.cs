/*
 * Rebuilds the log database, saves newly entered contacts in the background, prefills the entry
 * fields and filters their keystrokes. It also saves and loads the column order and widths of the
 * main list and the DX spot list. A reset of record numbers or a sort by date and time backs up
 * the log, closes the connection, recreates the database file at MainWorker.userPathFile and hands
 * the rest to a BackgroundWorker. The contact save worker and its completion handler choose
 * between no refresh, a full reopen of the log, or an update, based on a key lookup after the
 * insert. fileTimer and accessingDatabase are shared by all of these: each path turns the timer
 * off before working on the file, and the contact completion handler turns it back on and clears
 * the flag. Column layouts go to fixed XML file names under MainWorker.userPathSettings, and
 * keystroke handlers pass each key through ThisFormTxtEntryKeypressGeneric plus a per-field
 * capital, digit or lower-case filter.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Linq;
using System.Media;
using System.Net.Sockets;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Deletes record numbers above a chosen value by recreating the database and passing that
        /// value to BWSaveFileResetCounter. With ShowPrompt true the user types the number, and
        /// anything that does not parse as an Int32 cancels with nothing changed. With ShowPrompt
        /// false it keeps everything up to the current last loaded key, so only the renumbering
        /// happens. Only a client using direct file access can run it.
        /// </summary>
        private void FileResetCounter(bool ShowPrompt)
        {
            // A TCP network client refuses here before the timer or cursor is touched, so this
            // return has nothing to restore.
            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // The timer stays off from here on. Every exit below that does not start the worker
            // turns it back on, in the catch block and in the not-accepted branch.
            fileTimer.Enabled = false;

            txtEntryCall.Focus();

            // The prompt is prefilled with the current highest loaded key. For example, with 250
            // loaded the box shows "250", and accepting it unchanged deletes nothing above it.
            String InputReply = MainWorker.LastLoadedPrimaryKeyNumberIncrement.ToString();
            int HighestToKeep = 0;
            Boolean Accepted = false;

            if (ShowPrompt)
            {
                System.Media.SystemSounds.Asterisk.Play();

                InputBox.Display("Reset Counter", "Use this function to clear record numbers from your log file that are higher than the value you specify below." + "\r\n\r\n" +
                    "Note that after you execute this function, if you previously deleted QSO records below the number you enter," + "\r\n" +
                    "some of your QSOs may be assigned new, lower record numbers." +
                    "\r\n\r\n" + MainWorker.userPathFile + "\r\n\r\nTo prevent data loss, please close all other clients before continuing!" + "\r\n\r\nPlease enter the highest record number that you would like to keep.\r\n\r\nALL RECORDS HIGHER THAN THE NUMBER THAT YOU ENTER BELOW WILL BE DELETED!", ref InputReply);

                // TryParse fails on empty or non-numeric text, which leaves Accepted false and
                // takes the branch that only restores the cursor and timer. A negative or zero
                // number parses and is passed on unchanged.
                Accepted = Int32.TryParse(InputReply, out HighestToKeep);
            }
            else
            {
                // The timer handler is run once directly, with null sender and args, while the
                // timer is disabled. LastLoadedPrimaryKeyNumberIncrement is read only after that
                // tick has run.
                fileTimer_Tick(null, null);
                HighestToKeep = MainWorker.LastLoadedPrimaryKeyNumberIncrement;
                Accepted = true;
            }

            if (Accepted)
            {
                try
                {
                    // The wait cursor is reset only in the catch block here. On success it stays
                    // until the work started below changes it.
                    this.Cursor = Cursors.WaitCursor;
                    // Order matters: the backup is taken before the connection is closed and the
                    // database at userPathFile is recreated. The worker receives HighestToKeep
                    // only after that.
                    Backup.BackupNow();

                    // Close connection in case user has synced his logs and only wants to use the new location going forward.
                    AccessDatabaseManager.CloseMDBConnection();

                    // Create a new access database.
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);

                    // Set before the worker starts, so no file timer tick reads the file being rewritten.
                    accessingDatabase = true;
                    // This flag is cleared again in the catch block if anything before or in the
                    // worker start throws.
                    N3FJPTCP.SortingOrDeleting = true;
                    // HighestToKeep reaches the worker as its DoWork argument. RunWorkerAsync
                    // throws InvalidOperationException if that worker is already busy, which ends
                    // in the catch block below.
                    BWSaveFileResetCounter.RunWorkerAsync(HighestToKeep);
                }
                catch (Exception ex)
                {

                    // Catches failures from the backup, the connection close, the database
                    // recreation or the worker start, and restores the timer, progress bar,
                    // network flag and cursor.
                    MessageBox.Show(ex.Message + "\r\n\r\n" + "Error during counter reset.");
                    fileTimer.Enabled = true;
                    progressBar1.Visible = false;
                    N3FJPTCP.SortingOrDeleting = false;
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                // The reply did not parse, so nothing was backed up or recreated and only the UI
                // state is restored.
                this.Cursor = Cursors.Default;
                fileTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Rewrites the log in date and time order. It reads every record through an ordered query
        /// into QSOListTemp, then recreates the database and lets BWSaveSortDate write the records
        /// back. The confirmation text also warns that record numbers can shift. It refuses while
        /// another long operation is running or on a TCP network client.
        /// </summary>
        private void sortLogOnDateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A visible progress bar or the accessingDatabase flag means a rebuild or a save is in
            // progress. The refusal goes to lblDialogue rather than a dialog so typing is not
            // interrupted.
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function." + "\r\n\r\n" + "Please either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            txtEntryCall.Focus();
            // The timer is disabled before the confirmation dialog so no tick reloads the list
            // while the user decides. The Cancel branch and both failure paths turn it back on.
            fileTimer.Enabled = false;

            System.Media.SystemSounds.Asterisk.Play();
            // Any result other than OK, including closing the dialog, falls to the final else
            // branch, which only restores the timer and cursor.
            if (MessageBox.Show("Use this function to sort your log by date and time." + "\r\n\r\n" +
                     "Note that after you execute this function, if you previously deleted QSO records, some of your QSOs may be assigned new, lower record numbers." + "\r\n\r\n" +
                     "Before continuing, please close any other clients connected to:" + "\r\n\r\n" + MainWorker.userPathFile + "." + "\r\n\r\n" +
                     "Once executed, this function can not be undone.  If you are uncertain, please first create a backup by clicking File > Export ADIF." + "\r\n\r\n" + "Please click OK to continue or Cancel to exit.", "Sort Log on Date", MessageBoxButtons.OKCancel, MessageBoxIcon.Question).ToString() == "OK")
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    // The backup is taken before the ordered read and before the file is
                    // recreated, so it holds the log as it was before sorting.
                    Backup.BackupNow();
                    // Fills QSOListTemp.QSOlistTemp with every record in the order the database
                    // returns for fldDateStr, then fldTimeOnStr.
                    MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts order by fldDateStr, fldTimeOnStr");

                    // The rebuild starts only when the ordered query returned as many records as
                    // the loaded list. Otherwise the database is not recreated, the user is told
                    // and the log is left as it was.
                    if (QSOListTemp.QSOlistTemp.Count == QSOList.QSOlist.Count)
                    {
                        // Close connection in case user has synced his logs and only wants to use the new location going forward.
                        AccessDatabaseManager.CloseMDBConnection();

                        // Create a new access database.
                        MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);

                        // One step more than the record count, for example 501 for 500 records,
                        // with the bar starting empty.
                        progressBar1.Maximum = QSOListTemp.QSOlistTemp.Count + 1;
                        progressBar1.Value = 0;
                        progressBar1.Visible = true;

                        N3FJPTCP.SortingOrDeleting = true;
                        // Set before the worker starts, so no file timer tick reads the file being rewritten.
                        accessingDatabase = true;
                        // Unlike the reset worker, this one is started with no argument.
                        BWSaveSortDate.RunWorkerAsync();
                    }
                    else
                    {
                        // The counts differ, so the file was left alone. The backup taken above
                        // remains, and the timer and cursor are restored before the message.
                        this.Cursor = Cursors.Default;
                        fileTimer.Enabled = true;
                        MessageBox.Show("The log file holds " + QSOListTemp.QSOlistTemp.Count + " records but " + QSOList.QSOlist.Count + " are loaded, so the log was not sorted.  Please try again in a moment.", "Sort Log on Date", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures in the backup, the ordered read, the recreation or the
                    // worker start. The same UI state as in the reset function is restored.
                    MessageBox.Show(ex.Message + "\r\n\r\n" + "Error sorting log file.");
                    fileTimer.Enabled = true;
                    progressBar1.Visible = false;
                    N3FJPTCP.SortingOrDeleting = false;
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                fileTimer.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }
        private void tmrTest_Tick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Runs on the worker thread to store one new contact, update counters and run the on-entry
        /// uploads. It then decides how much of the list needs refreshing and reports that as
        /// e.Result for the completion handler. "None" means the stored index for this call, date
        /// and time equals the new record's key. "Open" means the stored index is lower, and
        /// "Update" means it is higher. Any exception is swallowed. If it happens before e.Result
        /// is set, the completion handler receives null and takes the UpdateLogFile path.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Goes through FormFunctions.SetTimerEnableSafe with the form rather than setting
                // Enabled directly, because this code runs on the worker thread. The completion
                // handler does the same.
                FormFunctions.SetTimerEnableSafe(this, fileTimer, false);
                accessingDatabase = true;

                // The record is the argument given to RunWorkerAsync. The as-cast yields null for
                // any other type.
                VariablesQSORecord ReceivedData = e.Argument as VariablesQSORecord;

                MainWorker.AddRecord(ReceivedData, 0);
                // Keeps the in-memory highest key in step with the one record just added. A later
                // counter reset without a prompt uses this value as the number to keep.
                MainWorker.LastLoadedPrimaryKeyNumberIncrement++;

                MainWorker.ContactCounter++;

                MainWorker.UploadOnEntryAll(lblDialogue);

                //Upload clublog on separate thread
                ClubLogPostUploadCleanupOnEntry();

                // The default is set before the lookup, so a matching index leaves "None" and the
                // completion handler skips the refresh.
                e.Result = "None";

                // Compare the last index number stored for this call, date and time with the primary key of the record just added.
                int CallTabLastIndexNumber = MainWorker.DetermineLastIndexNumberEntered(MainWorker.userPathFile, ReceivedData.fldCall,
                    ReceivedData.fldDateStr, ReceivedData.fldTimeOnStr);

                // Example: the new record has key 120. A lookup result of 118 gives "Open", 121
                // gives "Update", and 120 keeps "None".
                if (CallTabLastIndexNumber != ReceivedData.fldPrimaryKey)
                {
                    if (CallTabLastIndexNumber < ReceivedData.fldPrimaryKey)
                    {
                        e.Result = "Open";
                    }
                    else
                    {
                        e.Result = "Update";
                    }
                }

                // Runs after e.Result is decided, so an exception here leaves the chosen result in
                // place.
                MainWorker.PostEnterProcessing(this, txtEntryCall, txtEntryFrequency);

            }
            catch
            {
            }
        }
        /// <summary>
        /// Acts on the worker's result. "None" only hands back the timer and the busy flag. Any
        /// other value, including null, reloads the log, either fully for "Open" or by update
        /// otherwise, then relists it and refreshes the count before handing them back.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The as-cast gives null when DoWork failed before setting a result. Null matches
                // neither test below and leads to UpdateLogFile.
                String res = e.Result as string;

                if (res == "None")
                {
                    FormFunctions.SetTimerEnableSafe(this, fileTimer, true);
                    accessingDatabase = false;
                    return;
                }

                if (res == "Open")
                {
                    // "Open" reopens the whole file, while every other value, including null, goes
                    // to UpdateLogFile.
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                }
                else
                {
                    MainWorker.UpdateLogFile(MainWorker.userPathFile);
                }

                MainWorker.ListCallsInMainList(this, listView1, -1);
                UpdateCountLabel();
                FormFunctions.SetTimerEnableSafe(this, fileTimer, true);
                accessingDatabase = false;
            }
            catch (Exception ex)
            {
                // The timer and the busy flag are given back, or the log would never be read
                // again and the sort would refuse for good.
                FormFunctions.SetTimerEnableSafe(this, fileTimer, true);
                accessingDatabase = false;
                // The message is shown after the timer and flag are restored, so the log keeps
                // refreshing even if the user leaves the dialog open.
                MessageBox.Show(ex.Message + "\r\n\r\nError listing the log after saving the contact.", "Error Listing Log", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Records whether the latest press on the main list was a right-button press. The flag is
        /// cleared on every press, so a left click cancels an earlier right click. The test
        /// compares the enum name, which is "Right" only for MouseButtons.Right.
        /// </summary>
        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            Listview1RightClickDetect = false;

            if (e.Button.ToString() == "Right")
            {
                Listview1RightClickDetect = true;
            }
        }
        /// <summary>
        /// Flips the setting and then copies it to the menu check mark, so the check always shows
        /// the stored value rather than the clicked state.
        /// </summary>
        private void fillFieldsWhenTabbingFromCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.FillFieldsWhenTabbingFromCall)
            {
                Variables.FillFieldsWhenTabbingFromCall = false;
            }
            else
            {
                Variables.FillFieldsWhenTabbingFromCall = true;
            }

            fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;
        }
        /// <summary>
        /// Fills only entry fields that are still empty, mostly from the last element of
        /// QSOList.QSOlist, which serves as the previous contact. A field the user already typed in
        /// is never overwritten. Mode, frequency and band are filled only when the rig is not being
        /// polled. Date, time and RST get defaults even when the list is empty.
        /// </summary>
        private void FillFieldsWhenTabbingFromCallField()
        {
            if (!RigInterface.PollingRig)
            {
                if (QSOList.QSOlist.Count > 0)
                {
                    // Load the last mode used at the station if the user hasn't specified one.
                    if (txtEntryMode.Text.Length == 0)
                    {
                        // Runs only when the list has at least one contact, so with an empty log
                        // the mode stays blank.
                        txtEntryMode.Text = LastModeCurrentClient();
                    }

                    if (txtEntryMode.Text.Length > 0)
                    {
                        // The mode variable is updated only when the comparison differs. This
                        // happens before the RST defaults below, which read Variables.currentMode.
                        if (Variables.currentMode != RigInterface.PH_CWorDig(txtEntryMode.Text))
                        {
                            UpdateModeVariableOnLeaveOrLogEntry();
                        }
                    }

                    // Load the last frequency used at the station if the user hasn't specified one.
                    if (txtEntryFrequency.Visible == true && txtEntryFrequency.TextLength == 0)
                    {
                        txtEntryFrequency.Text = LastFrequencyCurrentClient();
                    }
                }

                // The band falls back to Variables.currentBand even with an empty log, but only
                // while the rig is not being polled.
                if (txtEntryBand.Text.Length == 0)
                {
                    txtEntryBand.Text = Variables.currentBand;
                }
            }

            // RST.
            if (!Variables.RecordRST && txtEntryRSTS.Text.Length == 0 && txtEntryRSTR.Text.Length == 0)
            {
                // Copies both reports from the last contact only when RecordRST is off and both
                // boxes are empty. The mode defaults below then fill whichever box is still empty.
                if (QSOList.QSOlist.Count > 0)
                {
                    txtEntryRSTS.Text = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldRstS;
                    txtEntryRSTR.Text = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldRstR;
                }
            }

            // An exact "CW" mode takes the CW defaults first. Otherwise the mode's category picks
            // the phone or digital defaults, and any other category leaves both RST boxes as they
            // are. Example: mode CW with both boxes empty puts RSTDefaultCW in each.
            if (Variables.currentMode == "CW")
            {
                // Receive
                if (txtEntryRSTR.TextLength == 0)
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultCW;
                }

                // Send
                if (txtEntryRSTS.TextLength == 0)
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultCW;
                }
            }
            else if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
            {
                // Receive
                if (txtEntryRSTR.TextLength == 0)
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultPH;
                }

                // Send
                if (txtEntryRSTS.TextLength == 0)
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultPH;
                }
            }
            else if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
            {
                // Receive
                if (txtEntryRSTR.TextLength == 0)
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultDIG;
                }

                // Send
                if (txtEntryRSTS.TextLength == 0)
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultDIG;
                }
            }

            // Power
            if (QSOList.QSOlist.Count > 0)
            {
                if (txtEntryPower.Visible == true && txtEntryPower.TextLength == 0)
                {
                    // Load the last power used at the station if the user hasn't specified one.
                    txtEntryPower.Text = LastPowerCurrentClient();
                }
            }

            // Date and time.
            if (Variables.UserDateEntryDefault == 0) // UTC
            {
                if (txtEntryDate.TextLength == 0)
                {
                    // DateTime.ToString() with no format uses the current culture's pattern before
                    // DateFormatForUserOption converts it.
                    txtEntryDate.Text = StringFunctions.DateSlashEnsure(MainWorker.DateFormatForUserOption(DateTime.UtcNow.ToString()));
                }
            }
            else
            {
                if (QSOList.QSOlist.Count > 0 && txtEntryDate.TextLength == 0)
                {
                    txtEntryDate.Text = StringFunctions.DateSlashEnsure(
                        MainWorker.DateFormatForUserOption(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldDateStr));
                }
            }

            if (txtEntryTimeOn.TextLength == 0)
            {
                // The time is always current UTC, whichever date option is set.
                txtEntryTimeOn.Text = DetermineTimeFormat();
            }

            CheckForCountryNewLabel();

            if (QSOList.QSOlist.Count > 0)
            {
                // Index of the last element, used as the previous contact for every copy below.
                int i = QSOList.QSOlist.Count - 1;

                // Each of the eight Other fields is copied from the previous contact only when its
                // fill behaviour is 1 and the box is empty. Any other behaviour value leaves the
                // box alone.
                if (Variables.Other1FillBehavior == 1 && txtEntryOther1.TextLength == 0)
                {
                    txtEntryOther1.Text = QSOList.QSOlist[i].fldOther1;
                }

                if (Variables.Other2FillBehavior == 1 && txtEntryOther2.TextLength == 0)
                {
                    txtEntryOther2.Text = QSOList.QSOlist[i].fldOther2;
                }

                if (Variables.Other3FillBehavior == 1 && txtEntryOther3.TextLength == 0)
                {
                    txtEntryOther3.Text = QSOList.QSOlist[i].fldOther3;
                }

                if (Variables.Other4FillBehavior == 1 && txtEntryOther4.TextLength == 0)
                {
                    txtEntryOther4.Text = QSOList.QSOlist[i].fldOther4;
                }

                if (Variables.Other5FillBehavior == 1 && txtEntryOther5.TextLength == 0)
                {
                    txtEntryOther5.Text = QSOList.QSOlist[i].fldOther5;
                }

                if (Variables.Other6FillBehavior == 1 && txtEntryOther6.TextLength == 0)
                {
                    txtEntryOther6.Text = QSOList.QSOlist[i].fldOther6;
                }

                if (Variables.Other7FillBehavior == 1 && txtEntryOther7.TextLength == 0)
                {
                    txtEntryOther7.Text = QSOList.QSOlist[i].fldOther7;
                }

                if (Variables.Other8FillBehavior == 1 && txtEntryOther8.TextLength == 0)
                {
                    txtEntryOther8.Text = QSOList.QSOlist[i].fldOther8;
                }

                // Satellite name and propagation mode are copied only when their boxes are
                // visible.
                if (txtEntrySatName.Visible == true && txtEntrySatName.TextLength == 0)
                {
                    txtEntrySatName.Text = QSOList.QSOlist[i].fldSatName;
                }

                if (txtEntryPropMode.Visible == true && txtEntryPropMode.TextLength == 0)
                {
                    // Load the last propMode used at the station if the user hasn't specified one.
                    txtEntryPropMode.Text = QSOList.QSOlist[i].fldPropMode;
                }
            }
        }
        /// <summary>
        /// Returns the current UTC time on a 24-hour clock. For example, 2:05:09 PM UTC gives
        /// "14:05", or "14:05:09" when seconds are included.
        /// </summary>
        private String DetermineTimeFormat()
        {
            if (Variables.IncludeSecondsForDefaultTime == false)
            {
                return System.DateTime.UtcNow.ToString("HH:mm");
            }
            else
            {
                return System.DateTime.UtcNow.ToString("HH:mm:ss");
            }
        }
        /// <summary>
        /// Only marks the order as changed. Reorders raised while LoadingForm1 is true, such as
        /// applying the saved order at startup, do not set the flag. The save itself happens
        /// wherever NeedToSaveColumnOrder is checked.
        /// </summary>
        private void listView1_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            if (LoadingForm1 == false)
            {
                NeedToSaveColumnOrder = true;
            }
        }
        private void SaveColumnOrder()
        {
            // "MainListColumnOrder2.xml"
            ListviewManager.SaveColumnOrder(listView1, MainWorker.userPathSettings + @"\MainListColumnOrder2.xml");
        }
        private void LoadColumnOrder()
        {
            // "MainListColumnOrder2.xml"
            ListviewManager.LoadColumnOrder(listView1, MainWorker.userPathSettings + @"\MainListColumnOrder2.xml");
        }
        private void SaveColumnOrderDXSpots()
        {
            // "DXSpotsColumnOrder.xml"
            ListviewManager.SaveColumnOrder(lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnOrder.xml");
        }
        private void LoadColumnOrderDXSpots()
        {
            // "DXSpotsColumnOrder.xml"
            ListviewManager.LoadColumnOrder(lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnOrder.xml");
        }
        /// <summary>
        /// Like the reorder handler, this only sets a flag and ignores width changes made while the
        /// form is loading.
        /// </summary>
        private void listView1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (LoadingForm1 == false)
            {
                NeedToSaveColumnWidth = true;
            }
        }
        private void SaveColumnWidth()
        {
            // Nothing is written while the form is minimized.
            if (this.WindowState != FormWindowState.Minimized)
            {
                // "MainListColumnWidth2.xml"
                ListviewManager.SaveColumnWidth(this, listView1, MainWorker.userPathSettings + @"\MainListColumnWidth2.xml", true);
            }
        }
        /// <summary>
        /// Keeps or removes the separate MainListColumnWidth3.xml layout. When
        /// NeedToSaveColumnWidth3 is set, the file is written only if column 4 is wider than 20
        /// pixels. When the flag is off, an existing file is deleted. Example: with the flag on and
        /// column 4 at 15 pixels, the file is neither written nor deleted.
        /// </summary>
        private void SaveColumnWidth3()
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                if (NeedToSaveColumnWidth3)
                {
                    if (listView1.Columns[4].Width > 20)
                    {
                        // "MainListColumnWidth3.xml"
                        ListviewManager.SaveColumnWidth(this, listView1, MainWorker.userPathSettings + @"\MainListColumnWidth3.xml", false);
                    }
                }
                else
                {
                    if (ApplicationPath.FileExists(MainWorker.userPathSettings + @"\MainListColumnWidth3.xml"))
                    {
                        ApplicationPath.DeleteFile(MainWorker.userPathSettings + @"\MainListColumnWidth3.xml");
                    }
                }
            }
        }
        private void LoadColumnWidth()
        {
            // "MainListColumnWidth2.xml"
            ListviewManager.LoadColumnWidth(listView1, MainWorker.userPathSettings + @"\MainListColumnWidth2.xml");
        }
        /// <summary>
        /// After loading, a column 4 width below 10 pixels is set back to 150 and the user is told.
        /// That column is the Call column according to the message. The save side refuses widths of
        /// 20 or less, so a file saved there never triggers this reset on load.
        /// </summary>
        private void LoadColumnWidth3()
        {
            // "MainListColumnWidth3.xml"
            ListviewManager.LoadColumnWidth(listView1, MainWorker.userPathSettings + @"\MainListColumnWidth3.xml");

            if (listView1.Columns[4].Width < 10)
            {
                listView1.Columns[4].Width = 150;
                System.Windows.Forms.MessageBox.Show("The Call column in the list must have a width value." + "\r\n\r\n" +
                    "If you wish to reset all your column default widths, click Settings > Reset Columns to Default > Main List Widths.",
                "Resetting Call Column to Default Width", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        private void SaveColumnWidthDXSpots()
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                // "DXSpotsColumnWidth.xml"
                ListviewManager.SaveColumnWidth(this, lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnWidth.xml", true);
            }
        }
        /// <summary>
        /// The same keep-or-delete rule as SaveColumnWidth3, applied to the DX spot list with
        /// column 1 as the width check and no reset on load.
        /// </summary>
        private void SaveColumnWidthDXSpots3()
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                if (NeedToSaveDXColumnWidth3)
                {
                    if (lvDXSpot.Columns[1].Width > 20)
                    {
                        ListviewManager.SaveColumnWidth(this, lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnWidth3.xml", false);
                    }
                }
                else
                {
                    if (ApplicationPath.FileExists(MainWorker.userPathSettings + @"\DXSpotsColumnWidth3.xml"))
                    {
                        ApplicationPath.DeleteFile(MainWorker.userPathSettings + @"\DXSpotsColumnWidth3.xml");
                    }
                }
            }
        }
        private void LoadColumnWidthDXSpots()
        {
            // "DXSpotsColumnWidth.xml"
            ListviewManager.LoadColumnWidth(lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnWidth.xml");
        }
        private void LoadColumnWidthDXSpots3()
        {
            // "DXSpotsColumnWidth3.xml"
            ListviewManager.LoadColumnWidth(lvDXSpot, MainWorker.userPathSettings + @"\DXSpotsColumnWidth3.xml");
        }
        /// <summary>
        /// Shared Enter handler for text boxes. It highlights the box unless dark mode is on, then,
        /// when voice navigation is on and MainWorker.WMPInstalled is set, may play a spoken field
        /// name from userPathShared. Level 1 speaks only for the call box, using Call.wav. Level 2
        /// speaks for every field, using the control name after its first 8 characters.
        /// </summary>
        private void TextEntryGenericEnterEvent(object sender, EventArgs e)
        {
            TextBox t = (TextBox)sender;

            if (t.BackColor != Variables.ActiveTextBoxBackColor)
            {
                if (!Variables.DarkModeEnabled)
                {
                    t.BackColor = Variables.ActiveTextBoxBackColor;
                }
            }

            if (MainWorker.WMPInstalled)
            {
                if (Variables.VoiceNavigationEnabled > 0)
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer();

                    if (Variables.VoiceNavigationEnabled == 1)
                    {
                        if (t.Name == "txtEntryCall")
                        {
                            if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\Call.wav"))
                            {
                                player.SoundLocation = MainWorker.userPathShared + "\\Call.wav";
                                player.Play();
                            }
                        }
                    }

                    // Drops the 8-character "txtEntry" prefix. For example, "txtEntryGrid" gives
                    // "Grid", so the file Grid.wav is played. This runs at any enabled level, so
                    // every box using this handler needs a name of at least 8 characters or
                    // Substring throws.
                    String TabName = t.Name.Substring(8);
                    if (Variables.VoiceNavigationEnabled == 2)
                    {
                        if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\" + TabName + ".wav"))
                        {
                            player.SoundLocation = MainWorker.userPathShared + "\\" + TabName + ".wav";
                            player.Play();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The combo box copy of the text box Enter handler. The same 8-character name rule
        /// applies, so combo boxes using it need names of at least 8 characters.
        /// </summary>
        private void ComboEntryGenericEnterEvent(object sender, EventArgs e)
        {
            ComboBox t = (ComboBox)sender;

            if (t.BackColor != Variables.ActiveTextBoxBackColor)
            {
                if (!Variables.DarkModeEnabled)
                {
                    t.BackColor = Variables.ActiveTextBoxBackColor;
                }
            }

            if (MainWorker.WMPInstalled)
            {
                if (Variables.VoiceNavigationEnabled > 0)
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer();

                    if (Variables.VoiceNavigationEnabled == 1)
                    {
                        if (t.Name == "txtEntryCall")
                        {
                            if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\Call.wav"))
                            {
                                player.SoundLocation = MainWorker.userPathShared + "\\Call.wav";
                                player.Play();
                            }
                        }
                    }

                    String TabName = t.Name.Substring(8);
                    if (Variables.VoiceNavigationEnabled == 2)
                    {
                        if (ApplicationPath.FileExists(MainWorker.userPathShared + "\\" + TabName + ".wav"))
                        {
                            player.SoundLocation = MainWorker.userPathShared + "\\" + TabName + ".wav";
                            player.Play();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Restores the normal back color on leave. As on enter, nothing is changed in dark mode.
        /// </summary>
        private void TextEntryGenericLeaveEvent(object sender, EventArgs e)
        {
            TextBox t = (TextBox)sender;

            if (t.BackColor != Variables.TextBoxBackColor)
            {
                if (!Variables.DarkModeEnabled)
                {
                    t.BackColor = Variables.TextBoxBackColor;
                }
            }
        }
        private void ComboEntryGenericLeaveEvent(object sender, EventArgs e)
        {
            ComboBox t = (ComboBox)sender;

            if (t.BackColor != Variables.TextBoxBackColor)
            {
                if (!Variables.DarkModeEnabled)
                {
                    t.BackColor = Variables.TextBoxBackColor;
                }
            }
        }
        /// <summary>
        /// The generic handler sees every key first. The digit filter runs only if KeyChar is still
        /// nonzero afterwards. The other numeric fields below follow this same pattern.
        /// </summary>
        private void txtEntryAge_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryARCI_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryBand_KeyPress(object sender, KeyPressEventArgs e)
        {
            // CapitalForce runs before the generic handler here, while in the continent, IOTA and
            // QSL-confirmation handlers the generic handler sees the key first.
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryCheck_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryComments_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only the first character is forced to a capital, so later words keep the case typed.
            if (txtEntryComments.TextLength == 0)
            {
                StringFunctions.CapitalForce(e);
            }
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // TextLength is checked before the key is inserted, so the beep sounds on the keypress
            // made after the box is already full.
            if (txtEntryComments.TextLength == txtEntryComments.MaxLength)
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }
        private void txtEntryContinent_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
        }
        /// <summary>
        /// Capitalizes the first character, keeps spaces away from the generic handler, and matches
        /// typed text against the combo box's own items. Each keypress copies all items into a
        /// string array for the lookup. If the lookup says a tab is required, the generic handler
        /// is called a second time with the same event.
        /// </summary>
        private void txtEntryCountyR_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (txtEntryCountyR.Text.Length == 0)
            {
                StringFunctions.CapitalForce(e);
            }

            if (e.KeyChar != ' ')
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }

            String[] inStringArray = new String[txtEntryCountyR.Items.Count];
            for (int c = 0; c < txtEntryCountyR.Items.Count; c++)
            {
                inStringArray[c] = txtEntryCountyR.Items[c].ToString();
            }

            StringFunctions.InStringKeyPressLookupComboBox(e, txtEntryCountyR, inStringArray, txtEntryCountyR.Items.Count);

            if (StringFunctions.SeeIfTabRequiredForInStringKeypressLookup(e, txtEntryCountyR))
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
        }
        private void txtEntryCQZone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryFists_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryFrequency_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                // Frequency uses the filter variant that also allows a decimal comma.
                StringFunctions.NumberForceDecimalComma(e, true);
            }
        }
        /// <summary>
        /// SelectionStart is the caret position before the key is inserted, so it is the index the
        /// new character will take. Positions 0 and 1 go through CapitalForce, 2 and 3 through
        /// NumberForce, and 4 onward through LowerCaseForce.
        /// </summary>
        private void txtEntryGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            TextBox t = ((TextBox)sender);
            if (t.SelectionStart < 2)
            {
                StringFunctions.CapitalForce(e);
            }
            if (t.SelectionStart > 1 && t.SelectionStart < 4)
            {
                StringFunctions.NumberForce(e, true, false);
            }
            if (t.SelectionStart > 3)
            {
                // lower case accepted.
                StringFunctions.LowerCaseForce(e);
            }
        }
        private void txtEntryIARUzone_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryIOTA_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
        }
        private void txtEntryITUz_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForce(e, true, false);
            }
        }
        private void txtEntryLightHouse_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (txtEntryLightHouse.TextLength == 0)
            {
                StringFunctions.CapitalForce(e);
            }
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryNameR_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (txtEntryNameR.TextLength == 0)
            {
                StringFunctions.CapitalForce(e);
            }
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryOther1_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            // A key at the start of the box is always capitalized. With the field's AllCaps
            // setting on, every key is. The same rule holds for Other2 through Other8.
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other1AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther2_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other2AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther3_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other3AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther4_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other4AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther5_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other5AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther6_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other6AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther7_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other7AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryOther8_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (((TextBox)sender).SelectionStart == 0 || Variables.Other8AllCaps)
            {
                StringFunctions.CapitalForce(e);
            }
        }
        private void txtEntryPoints_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                // Points and power use the decimal filter rather than the whole-number one.
                StringFunctions.NumberForceDecimal(e, true);
            }
        }
        private void txtEntryPower_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0)
            {
                StringFunctions.NumberForceDecimal(e, true);
            }
        }
        private void txtEntryPrecedence_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryPrefix_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryPropMode_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLConfByR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
        }
        private void txtEntryQSLConfByS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
        }
        /// <summary>
        /// The QSL and QTH group fields apply no character filter beyond the generic handler.
        /// </summary>
        private void txtEntryQSLR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQSLS_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryQTHGroup_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryRSTR_KeyPress(object sender, KeyPressEventArgs e)
        {
            // RST fields run CapitalForce before the generic handler.
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        private void txtEntryRSTS_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
    }
}
