/*
 * Validates and normalises the main entry fields before a contact is logged, and handles section
 * labels, DX spot selection, needed-spot alerts, the one-time startup sequence and several menu
 * and field handlers. Most handlers read and write shared static state in Variables, MainWorker,
 * QSOList, RigInterface and CW rather than passing values. Several methods search QSOList.QSOlist
 * or DXSpotsListACLog.DXSpotslist from the newest entry backwards, so the most recent match wins.
 * fileTimer is switched off around modal dialogs and back on afterwards. Section names come from
 * two parallel arrays that PopulateMasterSectionList must fill before LookupFullSectionName is
 * used.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region "Form Setup Worker Methods"
        /// <summary>
        /// Runs the checks in a fixed order and returns false at the first one that fails, leaving
        /// focus on the field to fix. The call is upper-cased before anything else, so
        /// MainWorker.PreLogCheck and the later steps see the upper-case text. If
        /// MainWorker.ChangeFrequencyFromCallField returns true, no contact is logged. Missing time
        /// and date are filled before they are validated, so an empty time or date never fails the
        /// format check.
        /// </summary>
        private bool PreLogCheck()
        {
            txtEntryCall.Text = txtEntryCall.Text.ToUpper();
            if (!MainWorker.PreLogCheck(txtEntryCall, lblDialogue, lblPossibleDuplicates)) return false;
            if (txtEntryCall.TextLength == 0)
            {
                MessageBox.Show("Please first enter a call sign before pressing enter!", "Call Sign Required."
                     , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                lblDialogue.Text = "Please type a call sign before pressing enter.  You can use the space bar or tab key to tab between fields.";
                txtEntryCall.Focus();
                return false;
            }
            // A true result stops logging here, before any time, date, band or mode field is
            // touched.
            if (MainWorker.ChangeFrequencyFromCallField(txtEntryCall)) return false;
            // Only an empty field is filled, so a time typed in post-contest mode is kept.
            if (txtEntryTimeOn.TextLength == 0) txtEntryTimeOn.Text = DetermineTimeFormat();
            if (txtEntryDate.TextLength == 0) txtEntryDate.Text = DateTime.UtcNow.ToString("yyyy/MM/dd");
            // Turns a bare four-digit time into HH:MM, for example "1234" becomes "12:34", so that
            // CheckValidDateTime sees a colon.
            if (txtEntryTimeOn.TextLength == 4 && txtEntryTimeOn.Text.IndexOf(":") == -1)
            {
                txtEntryTimeOn.Text = txtEntryTimeOn.Text.Substring(0, 2) + ":" + txtEntryTimeOn.Text.Substring(2, 2);
            }
            // A colon at index 1 means a one-digit hour, so a zero is added: "9:05" becomes
            // "09:05".
            if (txtEntryTimeOn.Text.IndexOf(":") == 1)
                txtEntryTimeOn.Text = "0" + txtEntryTimeOn.Text;
            if (!StringFunctions.CheckValidDateTime(txtEntryTimeOn.Text))
            {
                txtEntryTimeOn.Focus();
                MessageBox.Show(txtEntryTimeOn.Text + " is an invalid time format.",
                     "Invalid Time Format.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (!StringFunctions.CheckValidDateTime(txtEntryDate.Text))
            {
                txtEntryDate.Focus();
                MessageBox.Show(txtEntryDate.Text + " is an invalid date format.",
                     "Invalid Date Format", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // Time off gets the same HH:MM normalising as time on, but it is not validated and may
            // stay empty.
            if (txtEntryTimeOff.TextLength == 4 && txtEntryTimeOff.Text.IndexOf(":") == -1)
            {
                txtEntryTimeOff.Text = txtEntryTimeOff.Text.Substring(0, 2) + ":" + txtEntryTimeOff.Text.Substring(2, 2);
            }
            if (txtEntryTimeOff.Text.IndexOf(":") == 1)
                txtEntryTimeOff.Text = "0" + txtEntryTimeOff.Text;
            // Band and mode are filled from the frequency only after the time and date checks
            // pass, so a rejected entry leaves them unchanged.
            BandAndModeFromFrequencyToTextboxes();
            
            // With TCP logging on, a lost server connection blocks the entry. File-share logging
            // skips this check.
            if (NetworkLogging.TCPNetworkLogging && !NBaC.ClientConnectionStatus())
            {
                MessageBox.Show("You are networking via TCP, however, you have lost connection to the server.  Please wait until you reestablish TCP connection to the server and try again." +
                    "\r\n\r\nAlternatively, switch to file share networking.  Click File > Open, navigate to the shared log file and select it." +
                    "\r\n\r\nFor best results, All PCs on your network should either all be using file share networking or TCP networking." +
                    "\r\n\r\nPlease try again.",
                    "TCP Server Connection Lost",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts a class whose first character parses as a digit and whose last character
        /// compares at or after "A". For example, "2A" gives isNum true and x 0, so it passes.
        /// Fewer than two characters fail at once with a beep.
        /// </summary>
        private bool CheckClass()
        {
            if (txtEntryClass.TextLength < 2)
            {
                System.Media.SystemSounds.Beep.Play();
                txtEntryClass.Focus();
                lblDialogue.Text = "Please type a valid class before pressing enter, such as 2A.";
                return false;
            }
            int x = 0;
            // The value written to x here is overwritten on the next line. Only isNum is kept from
            // the parse.
            bool isNum = int.TryParse(txtEntryClass.Text.Substring(0, 1), out x);
            // Culture-sensitive string comparison of the last character with "A". Digits sort
            // before letters, so "22" gives x -1 and gets the "letter after the number" message.
            x = txtEntryClass.Text.Substring(txtEntryClass.Text.Length - 1).CompareTo("A");
            if (x > -1 && isNum) return true;
            System.Media.SystemSounds.Beep.Play();
            if (x < 0 && !isNum) lblDialogue.Text = "Invalid class.  Please type a number followed by a letter, such as 2A.";
            if (x < 0 && isNum) lblDialogue.Text = "Invalid class.  Please type a letter after the number, such as 2A.";
            if (x > -1 && !isNum) lblDialogue.Text = "Invalid class.  Please type a number before the letter, such as 2A.";
            return false;
        }

        /// <summary>
        /// Creates one ToolTip for each of the first SectionCounter section labels, pairing
        /// MainWorker.lblSecCtl[i] with the full name of MainWorker.lblSecAbbr[i]. Those two arrays
        /// must be in the same order.
        /// </summary>
        private void SetToolTips()
        {
            ToolTip[] tt = new ToolTip[MainWorker.SectionCounter];
            for (int i=0;i<MainWorker.SectionCounter;i++)
            {
                tt[i] = new ToolTip();
                tt[i].SetToolTip(MainWorker.lblSecCtl[i], LookupFullSectionName(MainWorker.lblSecAbbr[i]));
            }
        }

        /// <summary>
        /// The hovered label's text is used as the abbreviation, so the label text must match an
        /// entry in LookupSectionAbbreviation exactly. Otherwise the name part is empty.
        /// </summary>
        private void SectionMouseHover(object sender, System.EventArgs e)
        {
            Label l = (Label)sender;
            lblPossibleDuplicates.Text = LookupFullSectionName(l.Text) + "   " + MainWorker.SectionContactTotals(l.Text);
            return;
        }

        /// <summary>
        /// Copies the clicked section into the entry field, then looks for the newest DX spot that
        /// mentions it.
        /// </summary>
        private void SectionMouseClick(object sender, System.EventArgs e)
        {
            Label l = (Label)sender;
            txtEntrySection.Text = l.Text;
            txtEntrySection.Focus();
            TuneToLastSpotAfterLblSectionClick(l.Text);
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
        }
        
        private void PopulateMasterSectionList()
        {
            // The ARRL and RAC sections, one for each lblSec label, a line per call area. The two
            // arrays are parallel, and LookupFullSectionName reads SectionCounter entries of them.
            LookupSectionAbbreviation = new string[]
            {
                "CT", "EMA", "ME", "NH", "RI", "VT", "WMA",
                "ENY", "NLI", "NNJ", "NNY", "SNJ", "WNY",
                "DE", "EPA", "MDC", "WPA",
                "AL", "GA", "KY", "NC", "NFL", "SC", "SFL", "WCF", "TN", "VA", "PR", "VI",
                "AR", "LA", "MS", "NM", "NTX", "OK", "STX", "WTX",
                "EB", "LAX", "ORG", "PAC", "SB", "SCV", "SDG", "SF", "SJV", "SV",
                "AK", "AZ", "EWA", "ID", "MT", "NV", "OR", "UT", "WWA", "WY",
                "MI", "OH", "WV",
                "IL", "IN", "WI",
                "CO", "IA", "KS", "MN", "MO", "NE", "ND", "SD",
                "AB", "BC", "GH", "MB", "NB", "NL", "NS", "ONE", "ONN", "ONS", "PE", "QC", "SK", "TER"
            };
            // Index i here must name the abbreviation at index i above. A section is added or
            // removed at the same position in both arrays.
            LookupSectionName = new string[]
            {
                "Connecticut", "Eastern Massachusetts", "Maine", "New Hampshire", "Rhode Island", "Vermont", "Western Massachusetts",
                "Eastern New York", "New York City - Long Island", "Northern New Jersey", "Northern New York", "Southern New Jersey", "Western New York",
                "Delaware", "Eastern Pennsylvania", "Maryland - DC", "Western Pennsylvania",
                "Alabama", "Georgia", "Kentucky", "North Carolina", "Northern Florida", "South Carolina", "Southern Florida", "West Central Florida", "Tennessee", "Virginia", "Puerto Rico", "Virgin Islands",
                "Arkansas", "Louisiana", "Mississippi", "New Mexico", "North Texas", "Oklahoma", "South Texas", "West Texas",
                "East Bay", "Los Angeles", "Orange", "Pacific", "Santa Barbara", "Santa Clara Valley", "San Diego", "San Francisco", "San Joaquin Valley", "Sacramento Valley",
                "Alaska", "Arizona", "Eastern Washington", "Idaho", "Montana", "Nevada", "Oregon", "Utah", "Western Washington", "Wyoming",
                "Michigan", "Ohio", "West Virginia",
                "Illinois", "Indiana", "Wisconsin",
                "Colorado", "Iowa", "Kansas", "Minnesota", "Missouri", "Nebraska", "North Dakota", "South Dakota",
                "Alberta", "British Columbia", "Golden Horseshoe", "Manitoba", "New Brunswick", "Newfoundland and Labrador", "Nova Scotia", "Ontario East", "Ontario North", "Ontario South", "Prince Edward Island", "Quebec", "Saskatchewan", "Territories"
            };
        }

        /// <summary>
        /// Linear, case-sensitive search over the first SectionCounter entries. It returns an empty
        /// string when nothing matches. SectionCounter must not exceed the length of the arrays
        /// built by PopulateMasterSectionList, or the lookup throws.
        /// </summary>
        private string LookupFullSectionName(string abbreviation)
        {
            int i=0;
            while (i < MainWorker.SectionCounter)
            {
                if (LookupSectionAbbreviation[i]==abbreviation)
                {
                    return LookupSectionName[i];
                }
                i++;
            }
            return "";
        }
        
        /// <summary>
        /// Scans the log from the newest contact back and stops at the first exact, case-sensitive
        /// call match. Section and class are copied only into fields that are still empty, so typed
        /// values are never overwritten. If no match is found, nothing changes.
        /// </summary>
        private void PreviousContactInfo(string call)
        {
            for (int x = QSOList.QSOlist.Count-1;x>-1;x--)
            {
                if (QSOList.QSOlist[x].fldCall == call)
                {
                    if (txtEntrySection.TextLength == 0)
                    {
                        txtEntrySection.Text = QSOList.QSOlist[x].fldSection;
                    }
                    if (txtEntryClass.TextLength==0)
                    {
                        txtEntryClass.Text = QSOList.QSOlist[x].fldClass;
                    }
                    return;
                }
            }
        }

        #endregion

        #region "Dx Spot Worker Methods"

        /// <summary>
        /// Loads the selected spot into the entry form. The code uses column 1 as the call, column
        /// 2 as the frequency and column 3 for the dialogue text. Any exception is swallowed, so a
        /// bad row leaves the form partly filled and reports nothing.
        /// </summary>
        private void lvDXSpot_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The entry fields are cleared first, so values from an earlier contact do not mix
                // with the spot's values.
                ClearLocalAllEntryTextBoxes();
                txtEntryCall.Focus();
                if (lvDXSpot.SelectedItems.Count > 0)
                {
                    double freq;
                    // The rig is retuned only while it is being polled, and only when the
                    // frequency parses to a positive value.
                    if (RigInterface.PollingRig)
                    {
                        double f = 0;
                        double.TryParse(lvDXSpot.SelectedItems[0].SubItems[2].Text, out f);
                        if (f > 0) RigInterface.ChangeFrequency(f, true, false);
                    }
                    lblDialogue.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text + ": "
                        + lvDXSpot.SelectedItems[0].SubItems[3].Text
                        + " on " + lvDXSpot.SelectedItems[0].SubItems[2].Text + "!";
                    txtEntryCall.Text = lvDXSpot.SelectedItems[0].SubItems[1].Text;
                    txtEntryCall.SelectionLength = 0;
                    txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                    freq = 0;
                    // Band, mode, RST and frequency are filled only when the frequency column
                    // parses. Otherwise just the call and the dialogue line change.
                    if (double.TryParse(lvDXSpot.SelectedItems[0].SubItems[2].Text, out freq))
                    {
                        string mode = "SSB";
                        mode = RigInterface.DetermineMode(freq, mode,false);
                        // Any mode other than CW, digital ones included, is logged as SSB here.
                        if (mode != "CW") mode = "SSB";

                        txtEntryMode.Text = mode;
                        txtEntryBand.Text = BandSectionStateLookup.BandFromFrequency(freq.ToString());
                        // The band and mode variables are updated after the text boxes are filled,
                        // because those update methods read the boxes.
                        UpdateBandVariableOnLeaveOrLogEntry();
                        UpdateModeVariableOnLeaveOrLogEntry();
                        if (Variables.FillFieldsWhenTabbingFromCall)
                        {
                            if (mode == "CW")
                            {
                                txtEntryRSTR.Text = Variables.RSTDefaultCW;
                                txtEntryRSTS.Text = Variables.RSTDefaultCW;
                            }
                            else
                            {
                                txtEntryRSTR.Text = Variables.RSTDefaultPH;
                                txtEntryRSTS.Text = Variables.RSTDefaultPH;
                            }
                        }
                        if (freq > 0d)
                        {
                            // Written with five decimals, for example 7.0315 becomes "7.03150".
                            txtEntryFrequency.Text = freq.ToString("N5");
                        }
                    }
                    // Tabs out of the call field, and DoEvents lets that key run before the
                    // handler returns.
                    SendKeys.Send("{tab}");
                    Application.DoEvents();
                }
            }
            catch { }


        }

        #endregion

        #region "Menus"

        #region "Edit Menu"

        /// <summary>
        /// Flips the menu check and stores the new state in Variables.ListPreviousMatchesOnCallTab.
        /// </summary>
        private void listPreviousContactsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listPreviousContactsToolStripMenuItem.Checked)
                listPreviousContactsToolStripMenuItem.Checked = false;
            else listPreviousContactsToolStripMenuItem.Checked = true;
            Variables.ListPreviousMatchesOnCallTab = listPreviousContactsToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Rebuilds listView1 with the new band filter. The -1 argument is passed through to
        /// MainWorker.ListCallsInMainList unchanged.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            MainWorker.ListCurrentBandOnly = chkCurrentBand.Checked;
            MainWorker.ListCallsInMainList(this, listView1, -1);
            UpdateCountLabel();
            txtEntryCall.Focus();
        }

        /// <summary>
        /// fileTimer stays off for the whole modal search, so reloading the log file cannot change
        /// listView1 while it is searched.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string call = txtEntryCall.Text;
            ListView.SelectedIndexCollection si = listView1.SelectedIndices;
            // With an empty call field, the call comes from column 4 of the first selected row.
            if (call.Length == 0 & si.Count > 0)
            {
                call = listView1.Items[si[0]].SubItems[4].Text;
            }
            frmFind fr = new frmFind();
            fr.textBox1.Text = call;
            fr.ShowDialog();
            // The result is trimmed and upper-cased. A cancelled dialog or an empty call skips the
            // search, but the count label and timer are still restored.
            call = fr.call.Trim().ToUpper();
            if (!fr.Cancel && call.Length > 0)
            {
                lblDialogue.Text = "Searching...";
                Application.DoEvents();
                SearchACLog.ListPreviousContactsIncludingPartials(call.ToUpper(), listView1, fr.IncludePartials);
                lblDialogue.Text = "Search Complete!";
            }
            UpdateCountLabel();
            fileTimer.Enabled = true;
            txtEntryCall.Focus();
        }

        #endregion

        #region "Settings Menu"

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The DX spotting form opens only while mcge.Enabled is false. Otherwise a message
            // asks the user to turn the repositioning option off first.
            if (!mcge.Enabled) MainWorker.telnetWorker.ShowDXSpottingForm();
            else
            {
                MessageBox.Show("Please uncheck the Enable Repositioning option on the Settings > Edit Fields Displayed form before continuing.",
                    "Repositioning Option Still Enabled!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Startup work that runs after the form has loaded. The timer turns itself off first, so
        /// this body runs once.
        /// </summary>
        private void tmrOnStartAfterLoad_Tick(object sender, EventArgs e)
        {
            tmrOnStartAfterLoad.Enabled = false;
            lblDialogue.Text = "";
            
            Application.DoEvents();
            bool cancel = false;
            // Shows the splash dialog unless userPasswordStatus holds this exact value. An Abort
            // result exits the application and skips the rest of startup.
            if (Variables.userPasswordStatus != "3.3")
            {
                fileTimer.Enabled = false;  //always disable just in case, otherwise, modal dialog acts screwy.
                frmSplash fr = new frmSplash();
                if (fr.ShowDialog() != DialogResult.Abort)
                {
                    // Checked again after the dialog, because the splash form can change
                    // userPasswordStatus.
                    if (Variables.userPasswordStatus == "3.3")
                    {
                        Variables.CheckForNewAnnouncementsOnStartup = true;
                        mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem.Checked = true;
                    }
                    // Settings are saved before fileTimer is turned back on.
                    MainWorker.SaveSettings("");
                    fileTimer.Enabled = true;
                }
                else
                {
                    cancel = true;
                    TimerOnStartCodeComplete = true;
                    Application.Exit();
                }
            }
            if (!cancel)
            {


                // Telnet opens first, and the setup form follows when it is asked for at startup
                // or no user call is set yet.
                MainWorker.telnetWorker.OpenTelnet();
                if (Variables.userShowSettingsFormOnStartup || Variables.userCall.Length == 0)
                {
                    Application.DoEvents();
                    ShowSetupForm();
                }
                // The band map and the separate DX form open only when the DX spot list is visible
                // on the main form.
                if (Variables.ShowBandMapOnStart && lvDXSpot.Visible)
                {
                    // Each secondary form opened here is owned by this form, and focus goes back
                    // to the call field after each one.
                    frmBandMap fr = new frmBandMap(txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn
                        , txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState
                        , txtEntryCountyR, txtEntryRSTR, txtEntryRSTS);
                    fr.Owner = this;
                    fr.Show();
                    txtEntryCall.Focus();
                }
                if (Variables.ShowFrequencyChangeFormOnStart)
                {
                    frmFrequencyChange fr = new frmFrequencyChange(txtEntryCall);
                    fr.Owner = this;
                    fr.Show();
                    txtEntryCall.Focus();
                }
                if (CW.ShowMiniOnStartup)
                {
                    frmCWMini fr = new frmCWMini(txtEntryCall, lblSmallDialogue);
                    fr.Owner = this;
                    fr.Show();
                    txtEntryCall.Focus();
                }
                if (Variables.ShowSeparateDXFormOnStart && lvDXSpot.Visible)
                {
                    ShowSeparateDXForm();
                }
                if (Variables.DisplayDXSpotsSumGraphOnStartUp)
                {
                    dXSpotsSummaryGraphToolStripMenuItem_Click(sender, e);
                    txtEntryCall.Focus();
                }
                // The announcement check runs on a background worker so startup does not wait for
                // it.
                BWCheckForNewAnnouncement.RunWorkerAsync();
                // The flag is set before MainWorker.OnStartAfterLoad and set again at the end, so
                // it is true on the cancel path as well.
                TimerOnStartCodeComplete = true;
                MainWorker.OnStartAfterLoad(this, lblDialogue, lblPossibleDuplicates, lblOperatingTime, lblBand, lblMode, lblEntryRecentContacts);
            }
            TimerOnStartCodeComplete = true;
        }

        /// <summary>
        /// Returns "New!", "Confirmed" or "Unconfirmed!" for a spot's country, and plays or speaks
        /// the alerts that are turned on. An empty string means no alert, with no sound. That
        /// happens when NewAlertSetting is 0, when the comments are null or contain a request word
        /// such as NEED or PSE, when the spot has no country, or when anything throws.
        /// </summary>
        private string NeededSpotCheck(VariablesDXSpotRecordACLog dx)
        {
            try
            {
                if (Variables.NewAlertSetting == 0) return "";
                if (dx.dxComments == null) return "";
                string com = dx.dxComments.ToUpper();
                if (com.IndexOf("NEED") > -1 || com.IndexOf("SPOT") > -1 || com.IndexOf("POST") > -1 || com.IndexOf("PSE") > -1 || com.IndexOf("PLEASE") > -1)
                {
                    return "";
                }
                if (dx.dxQTH == null || dx.dxQTH.Length == 0) return "";

                // Stays "Unconfirmed!" when the country has been worked in the checked scope but
                // no match has fldQSLR "Y".
                string status = "Unconfirmed!";
                if (dx.dxQTH.Length > 0)
                {
                    // Band and mode are worked out from the spot's frequency string, not from
                    // dxBand or dxMode. USB and LSB are folded into SSB so they match logged SSB
                    // contacts.
                    string band = BandSectionStateLookup.BandFromFrequency(dx.dxFrequency);
                    string mode = "SSB";
                    double f = 0;
                    if (double.TryParse(dx.dxFrequency, out f))
                    {

                        mode = RigInterface.DetermineMode(f, mode, DXFiltering.ReturnSubSegmentModesOnDXSpots);
                        if (mode == "USB" || mode == "LSB")
                        {
                            mode = "SSB";
                        }
                    }
                    // Setting 4 checks country, band and mode together. For example, a spot on a
                    // band where the country was never worked in that mode gives "New!", even if
                    // the country was worked elsewhere.
                    if (Variables.NewAlertSetting == 4 && mode.Length > 0)
                    {
                        if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldBand == band && c.fldMode == mode; }) == null)
                        {
                            status = "New!";
                        }
                        else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldBand == band && c.fldMode == mode && c.fldQSLR == "Y"; }) != null)
                        {
                            status = "Confirmed";
                        }
                    }
                    // Setting 3 checks country and mode on any band.
                    if (Variables.NewAlertSetting == 3 && mode.Length > 0)
                    {
                        if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldMode == mode; }) == null)
                        {
                            status = "New!";
                        }
                        else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldMode == mode && c.fldQSLR == "Y"; }) != null)
                        {
                            status = "Confirmed";
                        }
                    }
                    // Setting 2 checks country and band. Settings 3 and 4 also land here when the
                    // mode is empty, so they fall back to the band check.
                    if (Variables.NewAlertSetting == 2 || (mode.Length == 0 && Variables.NewAlertSetting > 2))  //Takes the assumption that if mode not valid then set so alert by band only and not by mode!
                    {
                        if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldBand == band; }) == null)
                        {
                            status = "New!";
                        }
                        else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldBand == band && c.fldQSLR == "Y"; }) != null)
                        {
                            status = "Confirmed";
                        }
                    }
                    // Setting 1 checks the country alone, on any band and mode.
                    if (Variables.NewAlertSetting == 1)
                    {
                        if (QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper(); }) == null)
                        {
                            status = "New!";
                        }
                        else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldCountryWorked.ToUpper() == dx.dxQTH.ToUpper() && c.fldQSLR == "Y"; }) != null)
                        {
                            status = "Confirmed";
                        }
                    }
                }
                
                // The needed-spot sound or speech takes priority for anything not confirmed.
                // Otherwise the plain DX alert plays if it is on, so a confirmed spot can still
                // trigger it.
                if (MainWorker.telnetWorker.PlayNeededSpotAudio() && status.ToUpper() != "CONFIRMED")
                {
                    MainWorker.PlayNeededSpotSound();
                }
                else if (MainWorker.telnetWorker.PlayDXAudio())
                {
                    MainWorker.PlayDXSound();
                }

                if (MainWorker.telnetWorker.PlayNeededSpotSpeak() && status.ToUpper() != "CONFIRMED")
                {
                    SpeakText sp = new SpeakText();
                    sp.SpeakASynchronously(status + ", " + dx.dxQTH + ", " + dx.dxBand + ", " + dx.dxMode);
                }
                else if (MainWorker.telnetWorker.PlayDXSpeak())
                {
                    SpeakText sp = new SpeakText();
                    sp.SpeakASynchronously(status + ", " + dx.dxQTH + ", " + dx.dxBand + ", " + dx.dxMode);
                }
                return status;

            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Has no body, so calls to it change nothing.
        /// </summary>
        private void RemoveOldSpotCheck(string t)
        {
        }

        /// <summary>
        /// Scans DX spots from the newest back. The first spot whose upper-cased comments match sec
        /// under StringFunctions.InStringSpaceBeginningEndCheck, and whose frequency parses, fills
        /// the call field and the dialogue. If nothing matches, the form is unchanged.
        /// </summary>
        private void TuneToLastSpotAfterLblSectionClick(string sec)
        {
            for (int i = DXSpotsListACLog.DXSpotslist.Count - 1; i > -1; i--)
            {
                if (StringFunctions.InStringSpaceBeginningEndCheck(DXSpotsListACLog.DXSpotslist[i].dxComments.ToUpper(), sec))
                {
                    double freq = 0;
                    if (double.TryParse(DXSpotsListACLog.DXSpotslist[i].dxFrequency, out freq))
                    {
                        txtEntryCall.Text = DXSpotsListACLog.DXSpotslist[i].dxCall;
                        txtEntryCall.Focus();
                        txtEntryCall.SelectionLength = 0;
                        txtEntryCall.SelectionStart = txtEntryCall.TextLength;
                        lblDialogue.Text = DXSpotsListACLog.DXSpotslist[i].dxCall + ": " + sec + " on " + DXSpotsListACLog.DXSpotslist[i].dxFrequency + "!";
                        // DoEvents redraws the call and dialogue before the rig call, which may
                        // take time.
                        Application.DoEvents();
                        if (RigInterface.PollingRig)
                        {
                            RigInterface.ChangeFrequency(freq, true, false);
                        }
                        return;
                    }
                }
            }
        }
        private void lvDXSpot_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        #region "Contest Options Menu"

        /// <summary>
        /// Flips the menu check and copies it to MainWorker.AllowDuplicates. The notice is shown
        /// only when the option is being turned on.
        /// </summary>
        private void allowDuplicatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (allowDuplicatesToolStripMenuItem.Checked)
                allowDuplicatesToolStripMenuItem.Checked = false;
            else
            {
                allowDuplicatesToolStripMenuItem.Checked = true;
                MessageBox.Show("With Allow Duplicates enabled, you will still be alerted to duplicates, but you will be able to log them from the main form.\r\n\r\n",
                                "Allow Duplicates Enabled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            MainWorker.AllowDuplicates = allowDuplicatesToolStripMenuItem.Checked;
        }

        #endregion

        #region "CW Menu"

        /// <summary>
        /// CW sending is stopped and the port closed before the setup form opens, so the form
        /// starts with the port free.
        /// </summary>
        private void cWSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CW.StopSendingNow();
            CW.ClosePort();
            frmCW fr = new frmCW();
            fr.Show();
        }

        #endregion


        #endregion



        #endregion

        #region "Begin Timers"

        /// <summary>
        /// A CW macro stored in CW.F1String that starts with "RI:" goes to CW.APIProcessCWCommands.
        /// That needs CW mode, a named rig that is being polled, and at least three characters.
        /// Anything else stops LooptimerDelay and, in CW mode, sends the text through
        /// CW.SendBuffer. Exceptions are swallowed.
        /// </summary>
        private void CWtimerDelay_Tick(object sender, EventArgs e)
        {
            try
            {
                // The length test runs before Substring(0, 3), so a shorter string cannot throw
                // there.
                if (Variables.currentMode == "CW" && RigInterface.RigName != "None" && RigInterface.PollingRig && CW.F1String.Length > 2 && CW.F1String.Substring(0, 3) == "RI:")
                {
                    CW.APIProcessCWCommands(CW.F1String);
                    Application.DoEvents();
                }
                else
                {
                    LooptimerDelay.Enabled = false;
                    if (Variables.currentMode == "CW")
                    {
                        CW.SendBuffer(CW.F1String, lblSmallDialogue);
                        // Only keying option 3 starts the status timer after sending.
                        if (CW.KeyingOption == 3)
                            tmrWinkeyStatus.Enabled = true;
                    }
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Keeps CW.RSTSentField equal to the RST-sent box after every edit.
        /// </summary>
        private void txtEntryRSTS_TextChanged(object sender, EventArgs e)
        {
            CW.RSTSentField = txtEntryRSTS.Text;
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void phoneSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmPhone fr = new frmPhone();
            fr.Show();
        }

        /// <summary>
        /// Flags whether the Other7 value is new or not yet confirmed, using the same
        /// NewAlertSetting scopes as the spot check. Modes are compared by their
        /// RigInterface.PH_CWorDig group, not by exact name. The label is hidden first. No match
        /// colours it as new. A match with no confirmed record colours it as needing confirmation.
        /// A match with a confirmed record leaves it hidden.
        /// </summary>
        private void txtEntryOther7_TextChanged(object sender, EventArgs e)
        {
            Label l = lblNewOther7;
            l.Visible = false;
            // An empty or hidden Other7 field leaves the label hidden.
            if (txtEntryOther7.Visible && txtEntryOther7.Text.Length > 0)
            {
                if (Variables.NewAlertSetting == 4)
                {
                    if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode); }) == null)
                    {
                        ColorNewLabel(l);
                    }
                    else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y"; }) == null)
                    {
                        ColorNeedConfirmedLabel(l);
                    }
                }
                if (Variables.NewAlertSetting == 3)
                {
                    if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode); }) == null)
                    {
                        ColorNewLabel(l);
                    }
                    else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y"; }) == null)
                    {
                        ColorNeedConfirmedLabel(l);
                    }
                }
                if (Variables.NewAlertSetting == 2)
                {
                    if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && c.fldBand == Variables.currentBand; }) == null)
                    {
                        ColorNewLabel(l);
                    }
                    else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && c.fldBand == Variables.currentBand && c.fldQSLR == "Y"; }) == null)
                    {
                        ColorNeedConfirmedLabel(l);
                    }
                }
                if (Variables.NewAlertSetting == 1)
                {
                    if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper(); }) == null)
                    {
                        ColorNewLabel(l);
                    }
                    else if (QSOList.QSOlist.Find(delegate (VariablesQSORecord c) { return c.fldOther7.ToUpper() == txtEntryOther7.Text.ToUpper() && c.fldQSLR == "Y"; }) == null)
                    {
                        ColorNeedConfirmedLabel(l);
                    }
                }
            }
        }

        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSetupForm();
        }

        /// <summary>
        /// Passes whether the SPC field is visible to the setup form. fileTimer is paused while the
        /// modal dialog is open, and the score labels are refreshed after it closes, because the
        /// settings may have changed.
        /// </summary>
        private void ShowSetupForm()
        {
            bool spcVisible = false;
            if (txtEntrySPC.Visible) spcVisible = true;
            frmSetupSpecific fr = new frmSetupSpecific(spcVisible);
            fileTimer.Enabled = false;
            fr.ShowDialog();
            UpdateScoreLabels();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Colour and font changes are refused while telnet is on or userFormSize is not 1.
        /// Otherwise they go ahead only if CheckFormWidthAndHeight returns true. fileTimer is
        /// turned back on in every case.
        /// </summary>
        private void colorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            if (MainWorker.telnetWorker.TelnetEnabled() || Variables.userFormSize != 1)
            {
                MessageBox.Show("For best font size selection results, please first disable DX Spots and set your form size to 100% from the Settings > Appearance menu options.  Then restart this software and adjust the font to your preference.","Please Disable DX Spotting and Set Form Size to 100% for Best Results",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
            }
            else if (CheckFormWidthAndHeight())
            {
                frmColorSelect fr = new frmColorSelect();
                fr.ShowDialog();
                txtEntryCall.Focus();
                // Colours are applied again and the main list is rebuilt so that its rows pick up
                // the new colours.
                AssignColors(true);
                MainWorker.ListCallsInMainList(this, listView1, -1);
            }
            fileTimer.Enabled = true;
        }

        private void lblBand_MouseClick(object sender, MouseEventArgs e)
        {

        }
        private void IncrementBandUp()
        {
        }

        private void IncrementBandDown()
        {
        }

        private void lblMode_MouseDown(object sender, MouseEventArgs e)
        {

        }

        private void IncrementModeUp()
        {
        }

        private void IncrementModeDown()
        {
        }

        /// <summary>
        /// Post-contest mode shows the date and time-on fields so past contacts can be entered by
        /// hand. Turning it off hides them again.
        /// </summary>
        private void postContestModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!PostContestMode)
            {
                PostContestMode = true;
                txtEntryDate.Visible = true;
                txtEntryTimeOn.Visible = true;
                lblEntryDate.Visible = true;
                lblEntryTimeOn.Visible = true;
                postContestModeToolStripMenuItem.Checked = true;
            }
            else
            {
                PostContestMode = false;
                txtEntryDate.Visible = false;
                txtEntryTimeOn.Visible = false;
                lblEntryDate.Visible = false;
                lblEntryTimeOn.Visible = false;
                postContestModeToolStripMenuItem.Checked = false;
            }
        }

        private void txtEntryDate_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtEntryTimeOn_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Backspace passes through untouched. After the generic handler, the date/time character
        /// filter runs only if KeyChar is still non-zero.
        /// </summary>
        private void txtEntryDate_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)8) return;
            ThisFormTxtEntryKeypressGeneric(sender,e);
            if (e.KeyChar>0) StringFunctions.NumberForceDateTime(e,true);
        }

        private void txtEntryTimeOn_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)8) return;
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar > 0) StringFunctions.NumberForceDateTime(e,true);
        }

        /// <summary>
        /// An empty date is allowed here because PreLogCheck fills it later. Any other invalid text
        /// brings focus back and shows a warning.
        /// </summary>
        private void txtEntryDate_Leave(object sender, EventArgs e)
        {
            if (txtEntryDate.TextLength > 0)
            {
                if (!StringFunctions.CheckValidDateTime(txtEntryDate.Text))
                {
                    txtEntryDate.Focus();
                    MessageBox.Show(txtEntryDate.Text + " is an invalid date format.",
                        "Invalid Date Format", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// With UserDateEntryDefault 0, an empty field gets today's UTC date. Any other setting
        /// copies the date of the last contact in the log, and the field stays empty when the log
        /// is empty. The whole text is then selected so typing replaces it.
        /// </summary>
        private void txtEntryDate_Enter(object sender, EventArgs e)
        {
            if (txtEntryDate.TextLength == 0)
            {
                if (Variables.UserDateEntryDefault == 0)
                {
                    txtEntryDate.Text = StringFunctions.DateSlashEnsure(MainWorker.DateFormatForUserOption(DateTime.UtcNow.ToString()));
                }
                else
                {
                    if (QSOList.QSOlist.Count > 0)
                        txtEntryDate.Text = StringFunctions.DateSlashEnsure(MainWorker.DateFormatForUserOption(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldDateStr));
                }
            }
            txtEntryDate.SelectionLength = txtEntryDate.TextLength;
            txtEntryDate.SelectionStart = 0;
        }

        /// <summary>
        /// An empty field is filled with the current time, and the text is selected so typing
        /// replaces it.
        /// </summary>
        private void txtEntryTimeOn_Enter(object sender, EventArgs e)
        {
            if (txtEntryTimeOn.TextLength == 0)
                txtEntryTimeOn.Text = DetermineTimeFormat();
            txtEntryTimeOn.SelectionLength = txtEntryTimeOn.TextLength;
            txtEntryTimeOn.SelectionStart = 0;
        }

        /// <summary>
        /// The prompt shows the current interval in whole seconds, for example 60000 ms as "60".
        /// Only 5 to 60 seconds is applied. For example, "30" sets 30000 ms, while "90" keeps the
        /// old interval but still copies it to MainWorker.RefreshRate. Input that does not parse
        /// gives 0 and changes nothing. The timer is restarted in every case.
        /// </summary>
        private void refreshRateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string secondsText = (fileTimer.Interval / 1000).ToString("N0");
            System.Media.SystemSounds.Asterisk.Play();
            InputBox.Display("Refresh Rate", "The refresh rate determines how often your log file is checked to see if another client has updated it.  If so, the new data is loaded." +
                "\r\n\r\nYour log file is also checked for new entries from all clients and updated each time you enter a contact." +
                "\r\n\r\nFor fast entry response and crisp CW, the check is temporarily suspended while there are any characters in the Call field" +
                "\r\nor while you are transmitting CW from the software." +
                "\r\n\r\nHigh refresh rates require more overhead and increase network traffic, so select a longer duration if you notice a lag on your system." +
                "\r\n\r\nA 60 second refresh rate is fine in most cases." +
                "\r\n\r\nPlease enter your desired refresh rate interval in seconds (between 60 and 5).",
            ref secondsText);
            int seconds = 0;
            int.TryParse(secondsText, out seconds);
            if (seconds > 0)
            {
                if (seconds > 4 && seconds < 61) fileTimer.Interval = seconds * 1000;
                MainWorker.RefreshRate = fileTimer.Interval;
            }
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Refused with a beep while the progress bar is visible or a database access is running.
        /// Otherwise the counter is reset through FileResetCounter(true).
        /// </summary>
        private void resetCounterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                System.Media.SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }
            FileResetCounter(true);
        }


    }
}
