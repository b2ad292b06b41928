/*
 * Form1's own fields and the helper methods that the other pieces of Form1 call but none of
 * them holds: the network and layout objects built in the constructor, state flags of the key,
 * list and timer handlers, the "current client" lookups, the New!/Need C! refresh and a few menu
 * handlers. Controls, components and menu items are declared in Form1.Designer.cs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalleDor.NetworkLogg;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region Objects built in the constructor

        /// <summary>
        /// Registry of the entry field groups (label, box and New! label): their visibility, tab
        /// order and saved positions.
        /// </summary>
        private MobileControlGroupEngine mcge;

        /// <summary>
        /// Band status, messaging and TCP logging between the stations of a network.
        /// </summary>
        private NetworkBandAndChat NBaC;

        /// <summary>
        /// Created hidden at start and shown by Ctrl+N; disposed on close.
        /// </summary>
        private frmNetworkDisplay formNetworkDisplay;

        /// <summary>
        /// Null until the rig interface window is first opened; a closed window is disposed and
        /// rebuilt on the next request.
        /// </summary>
        private frmRigInterface formRigInterface;

        #endregion

        #region State flags

        /// <summary>
        /// Set when F1 started a repeating message, so the next key stops the loop.
        /// </summary>
        private bool LastFKeyPressedWasF1ForLoopTracking = false;

        /// <summary>
        /// Set when Escape stopped phone audio, so the key press that follows is not processed.
        /// </summary>
        private bool PhoneEscCheck = false;

        /// <summary>
        /// Counts the seconds a TCP entry waits for the server's ADD echo.
        /// </summary>
        private byte TCPSecondsElapsedForVerification = 0;

        /// <summary>
        /// 0 or 1: direction of the next sort when the same column header is clicked again.
        /// </summary>
        private int LastSortOrder = 0;

        /// <summary>
        /// Register attempts made in this session; the third failed one closes the program.
        /// </summary>
        private int SoftwareRegisterIterationCounter = 0;

        /// <summary>
        /// Raised by the column handlers once the form has loaded; the layout is written on close
        /// only when the user changed it.
        /// </summary>
        private bool NeedToSaveColumnOrder = false;

        private bool NeedToSaveColumnWidth = false;

        /// <summary>
        /// The spot list has no column handlers of its own, so these stay off until something
        /// raises them.
        /// </summary>
        private bool NeedToSaveDXColumnOrder = false;

        private bool NeedToSaveDXColumnWidth = false;

        /// <summary>
        /// True when the last mouse press on the main list was the right button, which opens the
        /// editor.
        /// </summary>
        private bool Listview1RightClickDetect = false;

        /// <summary>
        /// Set once tmrOnStartAfterLoad_Tick has run its start-up work (or chosen to exit).
        /// </summary>
        private bool TimerOnStartCodeComplete = false;

        /// <summary>
        /// Toggled by the Post Contest Mode menu item; starts off.
        /// </summary>
        private bool PostContestMode = false;

        /// <summary>
        /// Client height and Recent Contacts top right after the form was fitted to the screen.
        /// </summary>
        private int OriginalFormHeightForReferenceResizing = 0;

        private int OriginalRecentContactsTopForReferenceResizing = 0;

        #endregion

        #region Operating time

        private System.Windows.Forms.Timer operatingTimeTimer;

        /// <summary>
        /// While true, a one-second timer adds to MainWorker.ContestSecondsElapsed and refreshes
        /// the operating time label. The timer is only created the first time tracking starts.
        /// </summary>
        private bool TrackOperatingTime
        {
            get
            {
                return operatingTimeTimer != null && operatingTimeTimer.Enabled;
            }
            set
            {
                if (value && operatingTimeTimer == null)
                {
                    operatingTimeTimer = new System.Windows.Forms.Timer();
                    operatingTimeTimer.Interval = 1000;
                    operatingTimeTimer.Tick += OperatingTimeTimer_Tick;
                }
                if (operatingTimeTimer != null)
                {
                    operatingTimeTimer.Enabled = value;
                }
            }
        }

        private void OperatingTimeTimer_Tick(object sender, EventArgs e)
        {
            MainWorker.ContestSecondsElapsed++;
            UpdateTotalOperatingTime();
        }

        #endregion

        #region Last values logged by this station

        /// <summary>
        /// The last contact logged under this station's name, or the last contact of the log when
        /// none was (for example a log that was imported). Null only for an empty log.
        /// </summary>
        private VariablesQSORecord LastQSOCurrentClient()
        {
            if (QSOList.QSOlist.Count == 0)
            {
                return null;
            }

            string station = (NetworkBandAndChat.thisClientName ?? "").Trim();
            for (int i = QSOList.QSOlist.Count - 1; i >= 0; i--)
            {
                if (QSOList.QSOlist[i].fldStation == station)
                {
                    return QSOList.QSOlist[i];
                }
            }
            return QSOList.QSOlist[QSOList.QSOlist.Count - 1];
        }

        private string LastModeCurrentClient()
        {
            VariablesQSORecord qso = LastQSOCurrentClient();
            return qso == null ? "" : qso.fldMode;
        }

        private string LastPowerCurrentClient()
        {
            VariablesQSORecord qso = LastQSOCurrentClient();
            return qso == null ? "" : qso.fldPower;
        }

        private string LastFrequencyCurrentClient()
        {
            VariablesQSORecord qso = LastQSOCurrentClient();
            return qso == null ? "" : qso.fldFrequency;
        }

        #endregion

        #region Entry helpers

        /// <summary>
        /// Derives band (and mode, when the mode box is empty) from the frequency box, given in
        /// MHz. A frequency outside every band leaves both boxes as they are.
        /// </summary>
        private void BandAndModeFromFrequencyToTextboxes()
        {
            double freq = 0;
            if (!double.TryParse(txtEntryFrequency.Text.Trim(), out freq) || freq <= 0)
            {
                return;
            }

            string band = BandSectionStateLookup.BandFromFrequency(freq.ToString());
            if (band.Length == 0)
            {
                return;
            }

            if (txtEntryBand.Text != band)
            {
                txtEntryBand.Text = band;
            }
            UpdateBandVariableOnLeaveOrLogEntry();

            // A mode the operator typed is kept; only an empty box takes the band plan's mode.
            if (txtEntryMode.Text.Trim().Length == 0)
            {
                string mode = RigInterface.DetermineMode(freq, "SSB", false);
                if (mode == "USB" || mode == "LSB")
                {
                    mode = "SSB";
                }
                txtEntryMode.Text = mode;
                UpdateModeVariableOnLeaveOrLogEntry();
            }
        }

        /// <summary>
        /// With Carry Comments Forward on, an empty comments box takes the comments of the last
        /// contact with the same call.
        /// </summary>
        private void CarryCommentsDataForwardUpdate()
        {
            if (!Variables.CarryCommentsDataForward || txtEntryComments.Text.Length > 0)
            {
                return;
            }

            string call = txtEntryCall.Text.Trim();
            for (int i = QSOList.QSOlist.Count - 1; i >= 0; i--)
            {
                if (string.Equals(QSOList.QSOlist[i].fldCall, call, StringComparison.OrdinalIgnoreCase))
                {
                    txtEntryComments.Text = QSOList.QSOlist[i].fldComments;
                    return;
                }
            }
        }

        /// <summary>
        /// Only one callbook fills the entry fields at a time: every source except the one named
        /// (the one just enabled) is switched off together with its menu check.
        /// </summary>
        private void CallbookOptionsSetFalse(string keepEnabled)
        {
            if (keepEnabled != "QRZInternet")
            {
                QRZInternet.QRZInternetEnabled = false;
                QRZInternetLookupToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "HamQTHInternet")
            {
                HamQTHInternet.HamQTHInternetEnabled = false;
                hamQTHInternetLookupToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "HamCall")
            {
                HamCall.HamcallInternetEnabled = false;
                hamcallInternetLookupToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "HamCallCD")
            {
                HamCall.HamcallCDEnabled = false;
                hamcallBuckmasterDatabaseCDToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "Hamdb")
            {
                Hamdb.HamdbEnabled = false;
                hamdbFreeUSACanadaAndSomeOtherCountriesToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "CalLook")
            {
                CalLook.CalLookEnabled = false;
                callookFreeToolStripMenuItem.Checked = false;
            }
            if (keepEnabled != "CallData")
            {
                CallData.CallDataEnabled = false;
                aCLogCalldataToolStripMenuItem.Checked = false;
            }
        }

        /// <summary>
        /// Runs on backgroundWorker1 after the uploads on entry. When Club Log accepted the upload,
        /// its records were stamped in the file and in QSOlist, so the flag is cleared and the
        /// list is redrawn on the UI thread to show the new Conf By S values.
        /// </summary>
        private void ClubLogPostUploadCleanupOnEntry()
        {
            if (ClubLog.NeedToOpenLogFile)
            {
                ClubLog.NeedToOpenLogFile = false;
                BeginInvoke((MethodInvoker)delegate
                {
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    UpdateCountLabel();
                });
            }
        }

        #endregion

        #region New! and Need C! labels

        /// <summary>
        /// Whether a logged contact falls in the scope that NewAlertSetting picks: 1 any band and
        /// mode, 2 the current band, 3 the current mode group, 4 both.
        /// </summary>
        private bool InNewAlertScope(VariablesQSORecord c)
        {
            bool sameBand = c.fldBand == Variables.currentBand;
            bool sameMode = RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode);
            switch (Variables.NewAlertSetting)
            {
                case 1: return true;
                case 2: return sameBand;
                case 3: return sameMode;
                case 4: return sameBand && sameMode;
                default: return false;
            }
        }

        /// <summary>
        /// Flags the call as new or unconfirmed in the current alert scope, then does the same for
        /// its entity (country).
        /// </summary>
        private void CheckForCallNewLabel()
        {
            lblNewCall.Visible = false;

            string call = txtEntryCall.Text.Trim();
            if (call.Length > 0 && Variables.NewAlertSetting >= 1 && Variables.NewAlertSetting <= 4)
            {
                if (QSOList.QSOlist.Find(c => string.Equals(c.fldCall, call, StringComparison.OrdinalIgnoreCase) && InNewAlertScope(c)) == null)
                {
                    ColorNewLabel(lblNewCall);
                }
                else if (QSOList.QSOlist.Find(c => string.Equals(c.fldCall, call, StringComparison.OrdinalIgnoreCase) && InNewAlertScope(c) && c.fldQSLR == "Y") == null)
                {
                    ColorNeedConfirmedLabel(lblNewCall);
                }
            }

            CheckForCountryNewLabel();
        }

        /// <summary>
        /// The alert scope depends on the current band and mode, so every New!/Need C! label is
        /// worked out again after either changes.
        /// </summary>
        private void UpdateNewLabelsAfterBandOrModeChange()
        {
            // Band changes can come from the rig's thread; the labels belong to the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)UpdateNewLabelsAfterBandOrModeChange);
                return;
            }

            CheckForCallNewLabel();
            txtEntry1010_TextChanged(this, EventArgs.Empty);
            txtEntrySPC_TextChanged(this, EventArgs.Empty);
            txtEntrySpcNum_TextChanged(this, EventArgs.Empty);
            txtEntrySection_TextChanged(this, EventArgs.Empty);
            txtEntryCountyR_TextChanged(this, EventArgs.Empty);
            txtEntryOther1_TextChanged(this, EventArgs.Empty);
            txtEntryOther2_TextChanged(this, EventArgs.Empty);
            txtEntryOther3_TextChanged(this, EventArgs.Empty);
            txtEntryOther4_TextChanged(this, EventArgs.Empty);
            txtEntryOther5_TextChanged(this, EventArgs.Empty);
            txtEntryOther6_TextChanged(this, EventArgs.Empty);
            txtEntryOther7_TextChanged(this, EventArgs.Empty);
            txtEntryOther8_TextChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Network

        /// <summary>
        /// A TCP server whose log file changed makes its clients reload the whole log: CLEAR, one
        /// GET per record, then LIST, the sequence NetworkTransactionFromServer expects.
        /// </summary>
        private void TellTCPClientsAboutFileChange()
        {
            if (!NetworkLogging.TCPNetworkLogging || NetworkLogging.TCPNetworkClient)
            {
                return;
            }

            string header = "<BOR><NTWK><FROM>" + System.Net.Dns.GetHostName() + "</FROM><TRANSACTION>";
            NBaC.SendFromServerToClients(header + "CLEAR</TRANSACTION><XMLDATA></XMLDATA><EOR>");
            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                NBaC.SendFromServerToClients(header + "GET</TRANSACTION><XMLDATA>" + NetworkLogging.CreateStringRecord(qso) + "</XMLDATA><EOR>");
            }
            NBaC.SendFromServerToClients(header + "LIST</TRANSACTION><XMLDATA></XMLDATA><EOR>");
        }

        /// <summary>
        /// Runs on TCP clients only, which do not open the log file: asks the server for its
        /// record count and last key. The CHECK answer makes the client ask for the whole log
        /// when its copy differs, which also loads the log at start.
        /// </summary>
        private void tmrTCPCheckRequest_Tick(object sender, EventArgs e)
        {
            NBaC.SendFromClientToServer("<BOR><NTWK><CHECK>");
        }

        #endregion

        #region Form size

        /// <summary>
        /// Runs last in the start-up layout, after the screen fit, the size percentage, the saved
        /// geometry and the spot list placement.
        /// </summary>
        private void ResizeCleanup()
        {
            // The spot list only shows while DX spotting is on; other code reads
            // lvDXSpot.Visible to tell whether spotting is running.
            if (!MainWorker.telnetWorker.TelnetEnabled())
            {
                lvDXSpot.Visible = false;
                return;
            }

            // ResizeForDXSpotting gave the spot list the bottom of the form. The log list gives up
            // the height it would overlap, and the labels, progress bar and buttons placed
            // against its bottom move up with it.
            int spaceBelowList = lblDialogue.Bottom - listView1.Bottom;
            int overlap = listView1.Bottom + spaceBelowList + 3 - lvDXSpot.Top;
            if (overlap > 0 && listView1.Height - overlap > 0)
            {
                listView1.Height -= overlap;
                Control[] belowList = { lblDialogue, lblFileName, progressBar1, btnPrintAddress, btnDelete, btnEdit, btnQSLStrip, btnEqsl, btnCancel, btnLoTW };
                foreach (Control c in belowList)
                {
                    c.Top -= overlap;
                }
            }
        }

        /// <summary>
        /// Fonts are chosen against the full-size layout built at start, so the colour and font
        /// dialog is only offered while the form fills the screen.
        /// </summary>
        private bool CheckFormWidthAndHeight()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            if (WindowState == FormWindowState.Maximized || (Width >= area.Width - 20 && Height >= area.Height - 20))
            {
                return true;
            }

            MessageBox.Show("For best font size selection results, please maximize this form or restore it to its full size, then try again.",
                "Please Use the Full Form Size", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        #endregion

        #region Handlers called by keys and menus

        private void bandMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The same window start-up opens when ShowBandMapOnStart is set.
            frmBandMap fr = new frmBandMap(txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn
                , txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState
                , txtEntryCountyR, txtEntryRSTR, txtEntryRSTS);
            fr.Owner = this;
            fr.Show();
            txtEntryCall.Focus();
        }

        private void netToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The network service is built with the form, so a change takes effect at the next
            // start.
            fileTimer.Enabled = false;
            using (frmNetworkSettings frm = new frmNetworkSettings())
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    lblDialogue.Text = "Network settings saved.  Please restart this program for them to take effect.";
                }
            }
            fileTimer.Enabled = true;
        }

        private void dXSpotsSummaryGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmDXSpotsSummaryGraph fr = new frmDXSpotsSummaryGraph();
            fr.Owner = this;
            fr.Show();
            txtEntryCall.Focus();
        }

        private void editFieldsDisplayedPositionAndTabOrderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mcge.OpenOptionsMenu();
        }

        /// <summary>
        /// Keeps the bearing label in the chosen form: "Bearing: 123" in degrees, or with the
        /// compass point before the degrees, "Bearing: SE 123". The degrees stay the last word
        /// because the long path toggle reads them from there.
        /// </summary>
        private void lblFormBearing_TextChanged(object sender, EventArgs e)
        {
            string text = lblFormBearing.Text;
            int colon = text.IndexOf(':');
            if (colon < 0)
            {
                return;
            }

            string[] words = text.Substring(colon + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double degrees = 0;
            if (words.Length == 0 || !double.TryParse(words[words.Length - 1], out degrees))
            {
                return;
            }

            string newText = text.Substring(0, colon + 1) + " ";
            if (Variables.BearingAsCompassPoint)
            {
                string[] points = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };
                double normalized = ((degrees % 360) + 360) % 360;
                newText += points[(int)Math.Round(normalized / 22.5) % 16] + " ";
            }
            newText += words[words.Length - 1];

            // Setting the text raises this handler once more, which then finds nothing to change.
            if (newText != text)
            {
                lblFormBearing.Text = newText;
            }
        }

        #endregion

        #region Display options

        // Each option is kept in Variables, which the settings file saves on close.
        private void mainListGridLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.MainListGridLines = !Variables.MainListGridLines;
            mainListGridLinesToolStripMenuItem.Checked = Variables.MainListGridLines;
            listView1.GridLines = Variables.MainListGridLines;
        }

        private void displayBearingAsCompassPointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.BearingAsCompassPoint = !Variables.BearingAsCompassPoint;
            displayBearingAsCompassPointToolStripMenuItem.Checked = Variables.BearingAsCompassPoint;
            lblFormBearing_TextChanged(sender, e);
        }

        private void displayDistanceAsKilometersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.DistanceAsKilometers = !Variables.DistanceAsKilometers;
            displayDistanceAsKilometersToolStripMenuItem.Checked = Variables.DistanceAsKilometers;
            lblFormMiles.Text = Variables.DistanceAsKilometers ? "km:" : "Miles: ";
        }

        private void timeOffIfBlankLogCurrentTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.TimeOffOption = !Variables.TimeOffOption;
            timeOffIfBlankLogCurrentTimeToolStripMenuItem.Checked = Variables.TimeOffOption;
            chkCurrentIfBlank.Checked = Variables.TimeOffOption;
        }

        /// <summary>
        /// Every distance is written as "Miles: N"; with kilometres chosen it is shown as "km: N",
        /// the distance taken on the earth radius in kilometres that CalculateDistance names.
        /// </summary>
        private void lblFormMiles_TextChanged(object sender, EventArgs e)
        {
            double miles;
            if (Variables.DistanceAsKilometers && lblFormMiles.Text.StartsWith("Miles: ") && double.TryParse(lblFormMiles.Text.Substring(7), out miles))
            {
                lblFormMiles.Text = "km: " + (miles * 6366.707 / 3955.75791314991).ToString("N0");
            }
        }

        #endregion

        #region Callbook options and announcements

        private void aCLogCalldataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CallData.CallDataEnabled = !CallData.CallDataEnabled;
            aCLogCalldataToolStripMenuItem.Checked = CallData.CallDataEnabled;
            // As with the other sources, switching this one on switches the rest off.
            if (CallData.CallDataEnabled)
            {
                CallbookOptionsSetFalse("CallData");
            }
        }

        private void callookFreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CalLook.CalLookEnabled = !CalLook.CalLookEnabled;
            callookFreeToolStripMenuItem.Checked = CalLook.CalLookEnabled;
            if (CalLook.CalLookEnabled)
            {
                CallbookOptionsSetFalse("CalLook");
            }
        }

        private void placeRetrievedAddessInCommentsFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.PlaceRetrievedAddressInCommentsField = !Variables.PlaceRetrievedAddressInCommentsField;
            placeRetrievedAddessInCommentsFieldToolStripMenuItem.Checked = Variables.PlaceRetrievedAddressInCommentsField;
        }

        private void mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Variables.CheckForNewAnnouncementsOnStartup = !Variables.CheckForNewAnnouncementsOnStartup;
            mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem.Checked = Variables.CheckForNewAnnouncementsOnStartup;
        }

        /// <summary>
        /// Started once at the end of the start-up tick. The website settings name the current
        /// announcement (ANNOUNCEMENTLINK); one whose address differs from the last one shown is
        /// fetched here and shown on completion. Runs on a worker thread, so no control is touched.
        /// </summary>
        private void BWCheckForNewAnnouncement_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!Variables.CheckForNewAnnouncementsOnStartup)
            {
                return;
            }
            // No message boxes from this thread: a site that cannot be reached ends in e.Error.
            MainWorker.RetrieveWebsiteStoredSettings(false);
            string url = MainWorker.RetrieveWebsiteSettingsFunction("ANNOUNCEMENTLINK", "");
            if (url.Length > 0 && url != Variables.LastAnnouncementURL)
            {
                e.Result = new string[] { url, WebData.GetWebDataString(url, "ISO-8859-1", false, 20000) };
            }
        }

        private void BWCheckForNewAnnouncement_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed check stays quiet at start; it is tried again at the next start.
            if (e.Error != null || e.Result == null)
            {
                return;
            }
            string[] announcement = (string[])e.Result;
            // Stored before showing, so each announcement is shown once (saved with the settings).
            Variables.LastAnnouncementURL = announcement[0];
            if (announcement[1].Trim().Length > 0)
            {
                MessageBox.Show(announcement[1].Trim(), "Amateur Contact Log Announcement", MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtEntryCall.Focus();
            }
        }

        #endregion

        #region Reworking the log file

        /// <summary>
        /// Remove Exact Duplicates: a record is an exact duplicate when Call, Date, Time On, Band,
        /// Mode, Grid Received, Grid Sent, County Received, County Sent and State all match those
        /// of an earlier record character for character. The earlier record stays, and the log
        /// file is written anew from what is left, so the records are numbered again.
        /// </summary>
        private void BWSave_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Each rewrite sets the flag first: fileTimer_Tick (which tmrSecond may switch back on)
            // would otherwise reload the half-written file, and the other handlers would start.
            accessingDatabase = true;
            System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
            int removed;
            lock (QSOList.QSOlist)
            {
                // RemoveAll asks about the records in list order, so the first of each set is the
                // one seen first and kept.
                removed = QSOList.QSOlist.RemoveAll(delegate(VariablesQSORecord q)
                {
                    return !seen.Add(string.Join("\n", q.fldCall, q.fldDateStr, q.fldTimeOnStr, q.fldBand, q.fldMode, q.fldGridR, q.fldGridS, q.fldCountyR, q.fldCountyS, q.fldState));
                });
            }
            MainWorker.SaveCompleteQSOList();
            e.Result = removed.ToString() + " exact duplicate record(s) removed.";
        }

        /// <summary>
        /// Reset Counter (also offered after a delete): FileResetCounter has made the log file anew
        /// and empty; the loaded records numbered up to the one to keep (the argument) go back into
        /// it in their order, so the file numbers them 1..N.
        /// </summary>
        private void BWSaveFileResetCounter_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            accessingDatabase = true;
            int highest = (int)e.Argument;
            System.Collections.Generic.List<VariablesQSORecord> kept = QSOList.QSOlist.FindAll(delegate(VariablesQSORecord q) { return q.fldPrimaryKey <= highest; });
            FormFunctions.SetProgressbarMaximumSafe(this, progressBar1, kept.Count + 1);
            FormFunctions.SetControlVisibility(this, progressBar1, true);
            N3FJPTCP.SortingOrDeleting = true;
            WriteRecordsToNewLog(kept);
            e.Result = "Counter reset: " + kept.Count.ToString() + " records numbered 1 to " + kept.Count.ToString() + ".";
        }

        /// <summary>
        /// Sort Log on Date: the menu handler has read the log in date and time order into
        /// QSOlistTemp and made the log file anew; the records go back in that order.
        /// </summary>
        private void BWSaveSortDate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            accessingDatabase = true;
            WriteRecordsToNewLog(QSOListTemp.QSOlistTemp);
            e.Result = "Log sorted on date and time.";
        }

        /// <summary>
        /// Adds the records to the empty log file over the persistent connection, moving the
        /// progress bar along, and closes the connection so the file is free again.
        /// </summary>
        private void WriteRecordsToNewLog(System.Collections.Generic.List<VariablesQSORecord> records)
        {
            for (int i = 0; i < records.Count; i++)
            {
                MainWorker.AddRecord(records[i], 1);
                FormFunctions.SetProgressbarValueSafe(this, progressBar1, i + 1);
            }
            AccessDatabaseManager.CloseMDBConnection();
        }

        /// <summary>
        /// After each of the three rewrites: the log is read back from the file with its new
        /// numbers and relisted, other clients are told to reload, and what the starting handler
        /// switched off (file timer, wait cursor, progress bar) is put back.
        /// </summary>
        private void BWSaveLog_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message + "\r\n\r\n" + "Error saving log file.");
            }
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            UpdateMultiplierListsOnLoad();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            UpdateScoreLabels();
            WSJTWorker.Reindex();
            progressBar1.Visible = false;
            N3FJPTCP.SortingOrDeleting = false;
            accessingDatabase = false;
            fileTimer.Enabled = true;
            this.Cursor = Cursors.Default;
            lblDialogue.Text = e.Error == null ? (string)e.Result : "";
        }

        #endregion

        #region DX spotting

        /// <summary>
        /// Shows or hides the spot list's column headers. The setting is stored with the others
        /// by SaveSettings and restored at the next start.
        /// </summary>
        private void displayDXColumnHeadersToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Variables.DisplayDXColumnHeaders = !Variables.DisplayDXColumnHeaders;
            displayDXColumnHeadersToolStripMenuItem1.Checked = Variables.DisplayDXColumnHeaders;
            lvDXSpot.HeaderStyle = Variables.DisplayDXColumnHeaders ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Opens the watch-list window for the spot TCPDataHasArrived left in ShowWatchListSafeCall
        /// and ShowWatchListSafeDescription, on the UI thread and without taking the focus.
        /// </summary>
        private void tmrDisplayWatchListForm_Tick(object sender, EventArgs e)
        {
            tmrDisplayWatchListForm.Enabled = false;
            frmWatchListFound frmwl = new frmWatchListFound(ShowWatchListSafeCall, ShowWatchListSafeDescription, txtEntryCall, false);
            frmwl.Owner = this;
            Control activeControl = this.ActiveControl;
            FormFunctions.FormShowSafe(frmwl);
            FormFunctions.SetNewControlFocus(this, activeControl);
        }

        #endregion

        #region Log files
        /// <summary>
        /// The ADIF import that mnuImportAdif_Click starts with the file name. The records go
        /// into the log file here; the list is reloaded from it on completion, on the UI thread.
        /// </summary>
        private void BWADIFImport_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.Collections.Generic.List<string> skipped = new System.Collections.Generic.List<string>();
            int added = ADIF.ImportADIFFile((string)e.Argument, skipped);
            e.Result = new object[] { added, skipped };
        }

        private void BWADIFImport_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Cursor = Cursors.Default;
            if (e.Error != null)
            {
                lblDialogue.Text = "";
                MessageBox.Show(e.Error.Message + "\r\n\r\nError importing the ADIF file.", "Error Importing ADIF", MessageBoxButtons.OK, MessageBoxIcon.Information);
                fileTimer.Enabled = true;
                return;
            }
            int added = (int)((object[])e.Result)[0];
            System.Collections.Generic.List<string> skipped = (System.Collections.Generic.List<string>)((object[])e.Result)[1];

            MainWorker.OpenLogFile(MainWorker.userPathFile);
            UpdateMultiplierListsOnLoad();
            ColorSectionsWorkedOnLoad();
            UpdateScoreLabels();
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            TellTCPClientsAboutFileChange();
            lblDialogue.Text = added.ToString() + " records imported.";

            string report = added.ToString() + " records were imported into " + MainWorker.userPathFile + ".";
            if (skipped.Count > 0)
            {
                report += "\r\n\r\n" + skipped.Count + " records could not be read and were not imported:\r\n\r\n" + string.Join("\r\n", skipped);
            }
            MessageBox.Show(report, "ADIF Import Complete.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
        }
        #endregion
    }
}
