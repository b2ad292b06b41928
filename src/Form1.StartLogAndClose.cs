/*
 * Handles the main logging form's startup, per-contact logging and shutdown. OnStart restores menu
 * check marks and layout from saved settings. It then sets up rig control, the hidden network
 * display, DX spotting and the log file, starts the timers, and hooks the entry controls to the
 * TCP API. LogTheContact uses the accessingDatabase flag and the background worker to avoid
 * overlapping saves. It copies the entry boxes into a new QSO record and clears them, then either
 * stores the record locally and saves it in the background or sends it over network logging.
 * CloseForm1Routine stops the timers, saves settings and column layouts, and shuts down ports,
 * connections and backups.
 */
using ZalleDor.NetworkLogg;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.Http.Headers;
using System.Speech.Synthesis;
using System.Windows.Forms;


namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region OnStart
        /// <summary>
        /// Runs the startup sequence. Menu states and labels are set first. Rig and network come
        /// next, then the log is opened, and the timers and TCP hooks come last, so the hooks see
        /// the finished form.
        /// </summary>
        private void OnStart()
        {
            // HamQTH lookup is switched off here before its menu item is synced below, so that
            // item is left unchecked after every start.
            HamQTHInternet.HamQTHInternetEnabled = false;
            mnuBandCheckOnStartup();
            mnuModeCheckOnStartup();

            //Restore menu check states
            allowDuplicatesToolStripMenuItem.Checked = MainWorker.AllowDuplicates;
            hamcallInternetLookupToolStripMenuItem.Checked = HamCall.HamcallInternetEnabled;
            hamcallBuckmasterDatabaseCDToolStripMenuItem.Checked = HamCall.HamcallCDEnabled;
            QRZInternetLookupToolStripMenuItem.Checked = QRZInternet.QRZInternetEnabled;
            hamQTHInternetLookupToolStripMenuItem.Checked = HamQTHInternet.HamQTHInternetEnabled;
            spotDXOnEntryDXOnlyToolStripMenuItem.Checked = Variables.SpotDXOnEntry;
            carryCommentsDataForwardToolStripMenuItem.Checked = Variables.CarryCommentsDataForward;
            displayDXColumnHeadersToolStripMenuItem1.Checked = Variables.DisplayDXColumnHeaders;
            mainListGridLinesToolStripMenuItem.Checked = Variables.MainListGridLines;
            placeRetrievedAddessInCommentsFieldToolStripMenuItem.Checked = Variables.PlaceRetrievedAddressInCommentsField;
            mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem.Checked = Variables.CheckForNewAnnouncementsOnStartup;
            aCLogCalldataToolStripMenuItem.Checked = CallData.CallDataEnabled;
            displayBearingAsCompassPointToolStripMenuItem.Checked = Variables.BearingAsCompassPoint;
            displayDistanceAsKilometersToolStripMenuItem.Checked = Variables.DistanceAsKilometers;
            callookFreeToolStripMenuItem.Checked = CalLook.CalLookEnabled;
            hamdbFreeUSACanadaAndSomeOtherCountriesToolStripMenuItem.Checked = Hamdb.HamdbEnabled;
            lookupUSAStatesToolStripMenuItem.Checked = DXFiltering.DisplayUSAStatesDXSpots;
            playAudioAlertWhenMyCallIsSpottedToolStripMenuItem.Checked = Variables.PlayAudioAlertWhenMyCallSpotted;
            displayLocalTimeIn24HourFormatToolStripMenuItem.Checked = Variables.DisplayLocalTime24Hours;
            askBeforeDownloadingToolStripMenuItem.Checked = Variables.AskBeforeDownloadingCountrylist;

            // Only the kilometre case changes the label; otherwise it keeps the text it already
            // has.
            if (Variables.DistanceAsKilometers)
                lblFormMiles.Text = "km:";

            listView1.GridLines = Variables.MainListGridLines;

            // Nonclickable shows the DX column headers but ignores clicks on them; None hides the
            // header row entirely.
            if (Variables.DisplayDXColumnHeaders)
                lvDXSpot.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            else
                lvDXSpot.HeaderStyle = ColumnHeaderStyle.None;

            // Any mode other than exactly "CW", including an empty string, checks the phone item.
            if (Variables.currentMode == "CW")
                cWToolStripMenuItem1.Checked = true;
            else
                phoneToolStripMenuItem1.Checked = true;

            aboutToolStripMenuItem.Text = "About FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion;

            AssignLabelsAndEventsOnLoad();
            PopulateMasterSectionList();
            PopulateComboBoxes();
            SetToolTips();

            //Rig control
            SubscribeRigInterface(RFI);
            // No port is opened when the rig is "None". If OpenPort reports failure, ClosePort is
            // called straight away.
            if (RigInterface.RigName != "None" && !RFI.OpenPort())
            {
                RFI.ClosePort();
            }

            //Create the network display window without showing it
            formNetworkDisplay.ShowInTaskbar = false;
            // With zero opacity and no taskbar button, Show then Hide creates the network window
            // without a visible flash. The two settings are restored afterwards so later Show
            // calls display it normally.
            formNetworkDisplay.Opacity = 0d;
            formNetworkDisplay.Show();
            formNetworkDisplay.Hide();
            formNetworkDisplay.Opacity = 100d;
            formNetworkDisplay.ShowInTaskbar = true;

            SubscribeNetworkBandAndChat(NBaC);
            if (NetworkBandAndChat.NetworkFunctionsEnabled)
            {
                // The connecting message appears only when this machine's host name differs from
                // the configured server name. DoEvents lets the label repaint before the work that
                // follows.
                if (Dns.GetHostName() != NetworkBandAndChat.ServerName)
                {
                    lblDialogue.Text = "Attempting to connect to " + NetworkBandAndChat.ServerName + " for band status and messaging options.  If is inaccessible, please wait and this client will unlock momentarily.";
                }
                Application.DoEvents();
            }

            SubscribeCWSendingComplete();
            MainWorker.telnetWorker.StartDXSpottingFormInvisibly();

            // The menu caption embeds the current database path so the user sees which file a new
            // log would reuse.
            mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Log with the &Current Database File Name: (" + MainWorker.userPathFile + ")";
            UpdateLblFileName();

            listPreviousContactsToolStripMenuItem.Checked = Variables.ListPreviousMatchesOnCallTab;
            leapOverRSTFieldToolStripMenuItem.Checked = Variables.LeapOverRSTFields;
            recordRSTToolStripMenuItem.Checked = Variables.RecordRST;
            leapOverRSTFieldToolStripMenuItem.Enabled = Variables.RecordRST;

            //Alert settings
            if (Variables.NewAlertSetting == 0)
                turnAlertFunctionOffToolStripMenuItem.Checked = true;
            else if (Variables.NewAlertSetting == 1)
                alertIfNewToolStripMenuItem.Checked = true;
            else if (Variables.NewAlertSetting == 2)
                alertIfNewOnCurrentBandToolStripMenuItem.Checked = true;
            else if (Variables.NewAlertSetting == 3)
                alertIfNewOnCurrentModeToolStripMenuItem.Checked = true;
            else if (Variables.NewAlertSetting == 4)
                alertIfNewOnCurrentBandAndModeToolStripMenuItem.Checked = true;

            // Mirrors the saved tab-fill preference onto its menu item, like the other check
            // states restored above.
            fillFieldsWhenTabbingFromCallToolStripMenuItem.Checked = Variables.FillFieldsWhenTabbingFromCall;

            UpdateClocks();
            WebContestStatusUploader.LoadPreferences();

            //Open the log unless we are a network client
            if (!NetworkLogging.TCPNetworkLogging || !NetworkLogging.TCPNetworkClient)
            {
                lblDialogue.Text = "Opening " + MainWorker.userPathFile;
                Application.DoEvents();
                // The log is read first and the Access connection closed before multipliers,
                // section colours, scores and the main list are built from the loaded data.
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                AccessDatabaseManager.CloseMDBConnection();
                UpdateMultiplierListsOnLoad();
                ColorSectionsWorkedOnLoad();
                UpdateScoreLabels();
                MainWorker.ListCallsInMainList(this, listView1, -1);
            }
            // Runs for clients too, so the count label is set even when no local file was opened.
            UpdateCountLabel();

            if (NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)
            {
                tmrTCPCheckRequest.Enabled = true;
            }

            // The refresh rate is taken as the timer interval in milliseconds. KeepAlive keeps the
            // timer reference reachable up to this point before it is enabled.
            fileTimer.Interval = MainWorker.RefreshRate;
            GC.KeepAlive(fileTimer);
            fileTimer.Enabled = true;
            tmrOnStartAfterLoad.Enabled = true;

            //Hook entry controls for the TCP API
            List<Control> entryControls = new List<Control>();
            // Only the form's direct child controls are scanned, so controls nested inside panels
            // or tabs are not hooked. Boxes whose names start with "txtEntry", plus lblDialogue,
            // are collected and hooked. lblBand and lblMode are hooked for text changes but not
            // added to the list.
            foreach (Control control in this.Controls)
            {
                if (control is TextBox || control is ComboBox || control.Name == "lblDialogue")
                {
                    if (control.Name.Substring(0, 8) == "txtEntry" || control.Name == "lblDialogue")
                    {
                        entryControls.Add(control);
                        control.TextChanged += new EventHandler(N3FJPTCPControlChange);
                    }
                }
                if (control.Name == "lblBand" || control.Name == "lblMode")
                {
                    control.TextChanged += new EventHandler(N3FJPTCPControlChange);
                }
            }
            // The collected list must be complete before Initialize. The handlers stay attached
            // even when the API is disabled, because the change handler checks the enabled flag on
            // each change.
            N3FJPTCP.Initialize(this, entryControls, lblDialogue, RFI);
            if (Variables.N3FJPTCPEnabled)
            {
                N3FJPTCP.Open();
            }
        }
        #endregion

        #region TCP API Control Change
        /// <summary>
        /// Forwards a text change to the TCP API only while the API is enabled at the moment of the
        /// change.
        /// </summary>
        private void N3FJPTCPControlChange(object sender, EventArgs e)
        {
            if (Variables.N3FJPTCPEnabled)
            {
                N3FJPTCP.UpdateAllTextboxChanges(sender, e);
            }
        }
        #endregion

        #region Display Logo
        /// <summary>
        /// Shows the logo modally; any exception text is written to the dialogue label instead of
        /// propagating.
        /// </summary>
        private void DisplayLogo()
        {
            try
            {
                frmFENVIDEXLogo logo = new frmFENVIDEXLogo();
                logo.ShowDialog();
            }
            catch (Exception ex)
            {
                lblDialogue.Text = ex.ToString();
            }
        }
        #endregion

        #region Resize ListView
        /// <summary>
        /// Sizes the main list as a fraction of the client height and places the labels and buttons
        /// relative to it. Example: client height 800 and percentage 0.5 give a list height of 400.
        /// With list top 100, the labels go to 503, and 25-pixel-high buttons go to 100+400-25-60 =
        /// 415.
        /// </summary>
        private void ResizeListView()
        {
            listView1.Height = (int)(this.ClientRectangle.Height * Variables.MainListSizePercentage);

            int labelTop = listView1.Height + listView1.Top + 3;
            lblDialogue.Top = labelTop;
            lblFileName.Top = labelTop;

            int buttonTop = listView1.Top + listView1.Height - btnPrintAddress.Height - 60;
            btnPrintAddress.Top = buttonTop;
            btnDelete.Top = buttonTop;
            btnEdit.Top = buttonTop;
            btnQSLStrip.Top = buttonTop;
            btnEqsl.Top = buttonTop;
            btnCancel.Top = buttonTop;
            btnLoTW.Top = buttonTop;
        }
        #endregion

        #region Update Title Bar
        /// <summary>
        /// The registered title, showing the registration call, is used only when the status string
        /// equals "3.3" exactly; any other value shows the unregistered title and returns early.
        /// </summary>
        private void UpdateTitleBar()
        {
            if (Variables.userPasswordStatus != "3.3")
            {
                this.Text = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion + "                                                 Unregistered                                                          www.fenvidex.example";
                return;
            }
            this.Text = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion + "                                                 Registered to: " + Variables.RegistrationCall + "                                          www.fenvidex.example";
        }
        #endregion

        #region Log The Contact
        /// <summary>
        /// Logs the current entry. It returns early, beeping with a message and touching no state,
        /// if a previous log is still in progress, the progress bar is showing, or the background
        /// saver is busy.
        /// </summary>
        public void LogTheContact()
        {
            if (accessingDatabase || progressBar1.Visible)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "I wasn't ready to log this contact yet because I was still attempting to save the previous entry or performing another process.  Please try again.";
                return;
            }
            if (backgroundWorker1.IsBusy)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "I'm unable to log the contact.  There is a lock on the database.  Please wait a moment and try again.  If the problem persists, please close and restart this program.";
                return;
            }

            // accessingDatabase blocks re-entry and the file timer is paused while the record is
            // built. Both are restored at the end whether or not PreLogCheck passes.
            accessingDatabase = true;
            fileTimer.Enabled = false;
            // Band and mode variables are refreshed before PreLogCheck and before fldBand is read
            // from Variables.currentBand.
            UpdateBandVariableOnLeaveOrLogEntry();
            UpdateModeVariableOnLeaveOrLogEntry();

            if (PreLogCheck())
            {
                // Each field is copied trimmed from its entry box or user setting; fields with no
                // source are set to "".
                VariablesQSORecord qso = new VariablesQSORecord();
                lock (QSOList.QSOlist)
                {
                    lock (qso)
                    {
                        qso.fldAge = txtEntryAge.Text.Trim();
                    }
                }
                qso.fldARCI = txtEntryARCI.Text.Trim();
                qso.fldBand = Variables.currentBand.Trim();
                qso.fldCall = txtEntryCall.Text.Trim();
                qso.fldCategory = txtEntryCategory.Text.Trim();
                qso.fldCheck = txtEntryCheck.Text.Trim();
                qso.fldComments = txtEntryComments.Text.Trim();
                qso.fldComputerName = Dns.GetHostName().Trim();
                qso.fldContestID = "";
                qso.fldContinent = txtEntryContinent.Text.Trim();
                qso.fldCountryWorked = txtEntryCountryWorked.Text.Trim();
                qso.fldCountryDXCC = "";
                qso.fldCountyR = txtEntryCountyR.Text.Trim();
                qso.fldCountyS = Variables.userCounty.Trim();
                qso.fldCQZone = txtEntryCQZone.Text.Trim();
                qso.fldClass = txtEntryClass.Text.Trim();
                qso.fldFists = txtEntryFists.Text.Trim();
                qso.fldFrequency = txtEntryFrequency.Text.Trim();
                qso.fldFuture1 = "";
                qso.fldFuture2 = "";
                qso.fldGridR = txtEntryGrid.Text.Trim();
                qso.fldGridS = Variables.userGrid.Trim();
                qso.fldIARUZone = txtEntryIARUzone.Text.Trim();
                qso.fldInitials = Variables.userInitials.Trim();
                qso.fldIOTA = txtEntryIOTA.Text.Trim();
                qso.fldITUZone = txtEntryITUz.Text.Trim();
                qso.fldLightHouse = txtEntryLightHouse.Text.Trim();
                qso.fldMode = txtEntryMode.Text.Trim();
                qso.fldModeContest = RigInterface.PH_CWorDig(qso.fldMode);
                qso.fldNameR = txtEntryNameR.Text.Trim();
                qso.fldNameS = Variables.userName.Trim();
                qso.fldOperator = Variables.userOperator.Trim();
                qso.fldOther1 = txtEntryOther1.Text.Trim();
                qso.fldOther2 = txtEntryOther2.Text.Trim();
                qso.fldOther3 = txtEntryOther3.Text.Trim();
                qso.fldOther4 = txtEntryOther4.Text.Trim();
                qso.fldOther5 = txtEntryOther5.Text.Trim();
                qso.fldOther6 = txtEntryOther6.Text.Trim();
                qso.fldOther7 = txtEntryOther7.Text.Trim();
                qso.fldOther8 = txtEntryOther8.Text.Trim();
                // The new key is one above MainWorker.LastLoadedPrimaryKeyNumberIncrement, e.g. 41
                // gives 42.
                qso.fldPrimaryKey = MainWorker.LastLoadedPrimaryKeyNumberIncrement + 1;
                // Non-numeric or empty points text, e.g. "abc", stores 0.
                if (!double.TryParse(txtEntryPoints.Text, out qso.fldPoints))
                {
                    qso.fldPoints = 0d;
                }
                qso.fldPower = txtEntryPower.Text.Trim();
                qso.fldPrecedence = txtEntryPrecedence.Text.Trim();
                qso.fldPrefix = txtEntryPrefix.Text.Trim();
                qso.fldPropMode = txtEntryPropMode.Text.Trim();
                qso.fldQSLConfByR = txtEntryQSLConfByR.Text.Trim();
                qso.fldQSLConfByS = txtEntryQSLConfByS.Text.Trim();
                qso.fldQSLR = txtEntryQSLR.Text.Trim();
                qso.fldQSLS = txtEntryQSLS.Text.Trim();
                qso.fldQTHGroup = txtEntryQTHGroup.Text.Trim();
                qso.fldRstR = txtEntryRSTR.Text.Trim();
                qso.fldRstS = txtEntryRSTS.Text.Trim();
                qso.fldSatName = txtEntrySatName.Text.Trim();
                qso.fldSection = txtEntrySection.Text.Trim();
                qso.fldSerialNoR = txtEntrySerialNoR.Text.Trim();

                DateTime qsoDate;
                // A numeric sent serial is shown in lblSerialNext; empty or non-numeric text
                // leaves the label unchanged. The record stores the text either way.
                if (txtEntrySerialNoS.TextLength > 0)
                {
                    int serial = 0;
                    if (int.TryParse(txtEntrySerialNoS.Text, out serial))
                    {
                        lblSerialNext.Text = serial.ToString();
                    }
                }
                qso.fldSerialNoS = txtEntrySerialNoS.Text.Trim();
                qso.fldSPC = txtEntrySPC.Text.Trim();
                // A blank SPC falls back to the user's own state.
                if (txtEntrySPC.Text.Trim() == "")
                {
                    qso.fldSPC = Variables.userState;
                }
                qso.fldSPCNum = txtEntrySpcNum.Text.Trim();
                qso.fldState = txtEntryState.Text.Trim();
                qso.fldStation = NetworkBandAndChat.thisClientName.Trim();
                qso.fldTenTen = txtEntry1010.Text.Trim();
                qso.fldTransmitterID = "";

                qsoDate = DateTime.UtcNow;
                DateTime.TryParse(txtEntryDate.Text, out qsoDate);
                // In a custom format "/" is the culture's date separator, so the formatted string
                // can contain another separator before DateSlashEnsure processes it.
                qso.fldDateStr = StringFunctions.DateSlashEnsure(qsoDate.ToString("yyyy/MM/dd"));
                qso.fldTimeOnStr = txtEntryTimeOn.Text.Trim();
                // Time off is auto-filled only when empty and the option is on. It is written back
                // into the box so the trimmed value is recorded.
                if (txtEntryTimeOff.Text.Length == 0 && Variables.TimeOffOption)
                {
                    txtEntryTimeOff.Text = DetermineTimeFormat();
                }
                qso.fldTimeOffStr = txtEntryTimeOff.Text.Trim();

                // The checkbox states overwrite the QSL values copied from the text boxes above,
                // storing "Y" or "N".
                if (chkQSLRcvd.Checked)
                    qso.fldQSLR = "Y";
                else
                    qso.fldQSLR = "N";

                if (chkQSLSent.Checked)
                    qso.fldQSLS = "Y";
                else
                    qso.fldQSLS = "N";

                // The record is passed by reference, so the final check can change its fields.
                // This happens before the entry boxes are cleared, and LastEnteredCall is read
                // before clearing too.
                ADIF.FinalCheckBeforeAdding(ref qso);
                LastEnteredCall = txtEntryCall.Text;
                ClearLocalAllEntryTextBoxes();
                txtEntryCall.Focus();

                // Local logging adds the record to the shared list under its lock, then refreshes
                // the list and count and spots the DX.
                if (!NetworkLogging.TCPNetworkLogging)
                {
                    lock (QSOList.QSOlist)
                    {
                        QSOList.QSOlist.Add(qso);
                    }
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    UpdateCountLabel();
                    Application.DoEvents();
                    SpotDXOnEntry();
                }

                // Network logging does not add the record locally here. It is serialized and sent:
                // a server broadcasts it to clients and a client sends it to the server.
                // TCPEntryVerified is reset before sending.
                if (NetworkLogging.TCPNetworkLogging)
                {
                    TCPEntryVerified = false;
                    if (!NetworkLogging.TCPNetworkClient)
                    {
                        NBaC.SendFromServerToClients("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>ADD</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(qso) + "</XMLDATA><EOR>");
                    }
                    else
                    {
                        NBaC.SendFromClientToServer("<BOR><NTWK><FROM>" + NetworkBandAndChat.thisClientName + "</FROM><TRANSACTION>ADD</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(qso) + "</XMLDATA><EOR>");
                    }
                }

                MainWorker.CheckStatusOfSavingThread(backgroundWorker1, lblDialogue);
                // RunWorkerAsync is started only when the worker is idle, since calling it while
                // busy throws InvalidOperationException.
                if (!NetworkLogging.TCPNetworkLogging && !backgroundWorker1.IsBusy)
                {
                    backgroundWorker1.RunWorkerAsync(qso);
                }
            }

            // Reached on every path past the early guards, including when PreLogCheck fails.
            fileTimer.Enabled = true;
            accessingDatabase = false;
        }
        #endregion

        #region Clear Entry Text Boxes
        /// <summary>
        /// Clears the entry boxes and QSL checkboxes. The QRZ biography window is closed and
        /// disposed only when QRZ lookup and bio pages are both on and the window exists.
        /// </summary>
        public void ClearLocalAllEntryTextBoxes()
        {
            FormFunctions.ClearAllEntryTextBoxes(this);
            chkQSLRcvd.Checked = false;
            chkQSLSent.Checked = false;
            HideNewLabels();
            LastCallSearchedForCallCommentsTabTracking = "";
            if (QRZInternet.QRZInternetEnabled && QRZInternet.GetBioPage && qrzDisplay != null)
            {
                qrzDisplay.Close();
                qrzDisplay.Dispose();
            }
        }
        #endregion

        #region Telnet
        /// <summary>
        /// Thin wrappers so form code opens and closes DX spotting through the shared telnet
        /// worker.
        /// </summary>
        private void OpenTelnet()
        {
            MainWorker.telnetWorker.OpenTelnet();
        }

        private void CloseTelnet()
        {
            MainWorker.telnetWorker.CloseTelnet();
        }
        #endregion

        #region Assign Other Labels
        /// <summary>
        /// Columns 34 to 41 of the main list hold the eight user-defined "Other" fields, so the
        /// list needs at least 42 columns. The same titles go on the matching entry labels.
        /// </summary>
        private void AssignOtherLabels()
        {
            listView1.Columns[34].Text = Variables.UserOther1Title;
            listView1.Columns[35].Text = Variables.UserOther2Title;
            listView1.Columns[36].Text = Variables.UserOther3Title;
            listView1.Columns[37].Text = Variables.UserOther4Title;
            listView1.Columns[38].Text = Variables.UserOther5Title;
            listView1.Columns[39].Text = Variables.UserOther6Title;
            listView1.Columns[40].Text = Variables.UserOther7Title;
            listView1.Columns[41].Text = Variables.UserOther8Title;
            lblEntryOther1.Text = Variables.UserOther1Title;
            lblEntryOther2.Text = Variables.UserOther2Title;
            lblEntryOther3.Text = Variables.UserOther3Title;
            lblEntryOther4.Text = Variables.UserOther4Title;
            lblEntryOther5.Text = Variables.UserOther5Title;
            lblEntryOther6.Text = Variables.UserOther6Title;
            lblEntryOther7.Text = Variables.UserOther7Title;
            lblEntryOther8.Text = Variables.UserOther8Title;
        }
        #endregion

        #region CloseForm1Routine
        /// <summary>
        /// All shutdown work lives in CloseForm1Routine; this handler only calls it.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            CloseForm1Routine();
        }

        /// <summary>
        /// Runs the whole shutdown inside one try, so the first exception skips all remaining
        /// steps. Its details are shown and copied to the clipboard. Timers are stopped early so no
        /// tick runs during shutdown.
        /// </summary>
        private void CloseForm1Routine()
        {
            try
            {
                MainWorker.SaveRegistrySettings();
                TrackOperatingTime = false;
                fileTimer.Enabled = false;
                tmrSecond.Enabled = false;
                tmrMinute.Enabled = false;

                // A minimized form, or the reset option, stores zeros for position and size and
                // clears the two "3" width save flags.
                if (WindowState == FormWindowState.Minimized || Variables.ResetFormWidthandHeight)
                {
                    Variables.FormLocationX = 0;
                    Variables.FormLocationY = 0;
                    Variables.FormWidth = 0;
                    Variables.FormHeight = 0;
                    NeedToSaveColumnWidth3 = false;
                    NeedToSaveDXColumnWidth3 = false;
                }
                else
                {
                    Variables.FormLocationX = this.Left;
                    Variables.FormLocationY = this.Top;
                    Variables.FormWidth = this.Width;
                    Variables.FormHeight = this.Height;
                }

                MainWorker.SaveSettings("");
                lblDialogue.Text = "73 de Alex, FENVIDEX!";
                Application.DoEvents();
                RFI.ClosePort();

                //Save column layouts
                if (NeedToSaveColumnOrder)
                {
                    NeedToSaveColumnOrder = false;
                    SaveColumnOrder();
                }
                if (NeedToSaveColumnWidth)
                {
                    NeedToSaveColumnWidth = false;
                    SaveColumnWidth();
                }
                SaveColumnWidth3();
                if (NeedToSaveDXColumnOrder)
                {
                    NeedToSaveDXColumnOrder = false;
                    SaveColumnOrderDXSpots();
                }
                if (NeedToSaveDXColumnWidth)
                {
                    NeedToSaveDXColumnWidth = false;
                    SaveColumnWidthDXSpots();
                }
                SaveColumnWidthDXSpots3();

                // TCP API server and client are closed and the form's position saved before telnet
                // is closed.
                MainWorker.FinalClosingProcedures();
                N3FJPTCP.Close();
                N3FJPAPIClient.CloseClient();
                FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\" + this.Name + ".xml", Variables.ResetFormWidthandHeight);
                MainWorker.telnetWorker.CloseTelnet();

                // CW sending is stopped only if the buffer is still being processed; DoEvents lets
                // pending messages run after the stop.
                if (CW.processingCWBuffer)
                {
                    CW.StopSendingNow();
                    Application.DoEvents();
                }
                if (Winkey.WinkeyOpen)
                {
                    Winkey.CloseWinkey();
                }

                // The network service is stopped before its display window is disposed. The backup
                // timer is stopped before the closing backup runs.
                NBaC.StopService();
                formNetworkDisplay.Dispose();
                AccessDatabaseManager.CloseMDBConnection();
                Backup.StopBackupTimer();
                Backup.BackupOnClose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error closing program.\r\n\r\n" + StringFunctions.GetExceptionDetails(ex), "Error Closing Program", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Clipboard.SetText(StringFunctions.GetExceptionDetails(ex));
            }
        }
        #endregion

        #region Ensure Capital Letters on KeyPress
        // Ensure Capital Letters
        private void txtEntryClass_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key character 8 is backspace. In the class box it returns before capital forcing and
            // the shared handler run; the other two handlers pass it through.
            if (e.KeyChar == 8)
                return;
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        /// <summary>
        /// Forces capitals in the section box, then passes the key to the shared entry handler.
        /// </summary>
        private void txtEntrySection_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryCall_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A keypress in an empty call box clears the previous dialogue message, so starting a
            // new call clears it.
            if (txtEntryCall.Text.Length == 0)
            {
                lblDialogue.Text = "";
            }
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }
        #endregion
    }
}
