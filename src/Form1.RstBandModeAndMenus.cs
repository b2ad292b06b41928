/*
 * Handles keystroke filtering and field auto-fill for the contact entry boxes of the main form,
 * plus handlers for RST defaults, callbook options, registration, backups and auxiliary windows.
 * Most key handlers run a StringFunctions filter and the shared ThisFormTxtEntryKeypressGeneric
 * handler, in an order that differs per field. The TextChanged handlers for txtEntry1010 and
 * txtEntrySpcNum search QSOList.QSOlist against the current band and mode in Variables to colour a
 * "new" or "needs confirmation" label. Enter and Leave handlers on band, mode, RST and time fields
 * fill in values and push band or mode changes back into Variables. Several handlers that open a
 * modal dialog pause fileTimer until the dialog closes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Http;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Media;
using System.Resources;
using System.Linq;




namespace ZalleDor
{
    public partial class Form1 : Form
    {



        #region textbox and form methods specific to this form


        /// <summary>
        /// Forces the typed character to a capital before the generic handler sees it.
        /// </summary>
        private void txtEntrySatName_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        /// <summary>
        /// The generic handler runs first, and NumberForce is applied only if the key character is
        /// still nonzero afterwards.
        /// </summary>
        private void txtEntrySerialNoR_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar != 0)
            { StringFunctions.NumberForce(e, true, false); }
        }

        /// <summary>
        /// The caret position decides the filter: the first two positions are forced to capitals,
        /// and from position 2 on each keystroke goes to the in-string lookup against the unique
        /// country names (countryCounterUnique of them). The generic handler always runs last.
        /// </summary>
        private void txtEntrySPC_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (((TextBox)sender).SelectionStart < 2)
            {
                StringFunctions.CapitalForce(e);
            }
            else
            {
                StringFunctions.InStringKeyPressLookup(e, txtEntrySPC, CountryList.countryNameUnique, CountryList.countryCounterUnique);
            }

            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        /// <summary>
        /// Same split as txtEntrySPC_KeyPress, but the lookup writes into txtEntrySpcNum.
        /// </summary>
        private void txtEntrySpcNum_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (((TextBox)sender).SelectionStart < 2)
            {
                StringFunctions.CapitalForce(e);
            }
            else
            {
                StringFunctions.InStringKeyPressLookup(e, txtEntrySpcNum, CountryList.countryNameUnique, CountryList.countryCounterUnique);
            }
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        /// <summary>
        /// Hides lblNew1010, then shows it again only if the rules for the current NewAlertSetting
        /// find the typed value unworked or unconfirmed. Matching is case-insensitive because both
        /// the field and each record's fldTenTen are upper-cased. An invisible or empty box, or a
        /// setting outside 1 to 4, leaves the label hidden.
        /// </summary>
        private void txtEntry1010_TextChanged(object sender, EventArgs e)
        {
            Label newLabel = lblNew1010;
            newLabel.Visible = false;
            if (txtEntry1010.Visible && txtEntry1010.Text.Length > 0)
            {
                string s = txtEntry1010.Text.ToUpper();

                // Setting 4 matches on the value, the current band and the mode class from
                // PH_CWorDig. For example, with band "20" and a CW mode, a record of the same
                // value on 20 in CW with fldQSLR "N" gives the needs-confirmation colour; no such
                // record gives the new colour.
                if (Variables.NewAlertSetting == 4)
                {
                    // Only when no record matches at all is the value new; the second search then
                    // looks for a matching record with fldQSLR "Y", and if none exists the label
                    // shows that a confirmation is still needed.
                    if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) is null) 
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                // Setting 3 ignores band and matches only the value and the mode class.
                if (Variables.NewAlertSetting == 3)
                {
                    if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) is null) //New Mode
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                // Setting 2 ignores mode and matches only the value and the current band.
                if (Variables.NewAlertSetting == 2)
                {
                    if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && c.fldBand == Variables.currentBand) is null) //New Band
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                // Setting 1 matches the value alone, across all bands and modes.
                if (Variables.NewAlertSetting == 1)
                {
                    if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s) is null) //New
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldTenTen.ToUpper() == s && c.fldQSLR == "Y") is null) //Call Confirmed
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
            }
        }

        /// <summary>
        /// Same order as the serial number box: generic handler first, then digits enforced only
        /// while the key character is nonzero.
        /// </summary>
        private void txtEntry1010_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            if (e.KeyChar != 0)
            { StringFunctions.NumberForce(e, true, false); }
        }

        private void txtEntryState_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtEntryState_KeyPress(object sender, KeyPressEventArgs e)
        {
            StringFunctions.CapitalForce(e);
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        private void txtEntryTimeOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
        }

        /// <summary>
        /// Unlike the other capital-forcing boxes, the generic handler runs before CapitalForce
        /// here.
        /// </summary>
        private void txtEntryCategory_KeyPress(object sender, KeyPressEventArgs e)
        {
            ThisFormTxtEntryKeypressGeneric(sender, e);
            StringFunctions.CapitalForce(e);
        }


        #endregion


        #region subroutines specific to this form


        /// <summary>
        /// fileTimer stays off while the modal window is open and is re-enabled once ShowDialog
        /// returns.
        /// </summary>
        private void voiceNavigationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmVoiceNavigation f = new frmVoiceNavigation();
            f.ShowDialog();
            fileTimer.Enabled = true;
        }

        private void statisticsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmStatistics f = new frmStatistics();
            f.ShowDialog();
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Opened modelessly with Show, so fileTimer is not paused and the main form stays usable.
        /// </summary>
        private void frequencyPrivilegesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFrequencyPrivileges f = new frmFrequencyPrivileges();
            f.Show();
        }

        private void countryListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCountryList f = new frmCountryList();
            f.Show();
        }

        private void graphToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmGraph f = new frmGraph();
            f.Show();
        }

        private void mapToolStripMenuItem1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each click adds one to SoftwareRegisterIterationCounter. When the status is not "3.3"
        /// the splash dialog opens directly; when it is "3.3" the user must first confirm with Yes,
        /// and No is the default button.
        /// </summary>
        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            SoftwareRegisterIterationCounter++;
            if (Variables.userPasswordStatus != "3.3")
            {
                frmSplash f = new frmSplash();
                f.ShowDialog();
                UpdateTitleBar();
            }
            else
            {
                if (MessageBox.Show("This software is already registered.  If you would like to update the software for a new callsign, please click Yes.  Otherwise, click No.\r\n\r\n" +
                    "Proceeding will temporarily place this program in an unregistered status until you enter your new callsign and a new, valid password for the callsign you wish to register!\r\n\r\nPlease be sure you have already received a NEW password for the callsign you wish to register from us before continuing.  Otherwise, you will revert to the trial status.\r\n\r\nIF YOUR TRIAL HAS EXPIRED, YOU WILL BE UNABLE TO USE THIS PROGRAM UNTIL YOU ENTER A VALID CALL SIGN AND REGISTRATION!\r\n\r\n" +
                    "Only click Yes if you are sure you wish to proceed!", "Software Already Registered!", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2)
                == System.Windows.Forms.DialogResult.Yes)
                {
                    frmSplash f = new frmSplash();
                    f.ShowDialog();
                    UpdateTitleBar();
                }
            }

            // The counter is only reset on reaching status "3.3", so the third click that ends
            // without it (counter 3) shows the message, runs the close routine and exits the
            // application.
            if (SoftwareRegisterIterationCounter > 2 && Variables.userPasswordStatus != "3.3")
            {
                MessageBox.Show("There were too many invalid attempts.  Please restart this program to try again.", "Please Resart to Try Again", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CloseForm1Routine();
                this.Dispose();
                Application.Exit();
            }

            // Reaching status "3.3" resets the attempt counter and turns on the startup
            // announcements check along with its menu tick.
            if (Variables.userPasswordStatus == "3.3" )
            {
                SoftwareRegisterIterationCounter = 0;
                Variables.CheckForNewAnnouncementsOnStartup = true;
                mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem.Checked = true;
            }
            fileTimer.Enabled = true;
        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void txtEntryClass_Leave(object sender, EventArgs e)
        {
            if (txtEntryClass.TextLength > 0)
            {
                CheckClass();
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Toggles TrackOperatingTime and the button caption. Stopping appends the date and time-on
        /// of the last logged QSO to lblDialogue when the log has any, and starting clears
        /// lblDialogue. Focus returns to the call field in both cases.
        /// </summary>
        private void btnOpTime_Click(object sender, EventArgs e)
        {

            if (TrackOperatingTime == true)
            {
                TrackOperatingTime = false;
                btnOpTime.Text = "Start tracking op time";
                if (QSOList.QSOlist.Count > 0)
                {
                    lblDialogue.Text += "Last QSO Logged:\r\n" + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldDateStr + "\r\n" + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldTimeOnStr;
                }
            }
            else
            {
                TrackOperatingTime = true;
                btnOpTime.Text = "Stop tracking op time";
                lblDialogue.Text = "";
            }

            txtEntryCall.Focus();

        }


        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MiscellaneousFunctions.DisplayHelpAbout();
        }

        /// <summary>
        /// Shows a getting-started message first and opens the help page in the default browser
        /// only if the user answers Yes.
        /// </summary>
        private void veiwOnlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            if (MessageBox.Show("If you are just getting started with FENVIDEX's Amateur Contact Log and you need additional help, we have lots of great online resources for you, but please don’t begin there!" +

"\r\n\r\n" + "First, please enter some test contacts, try some of the settings and see what happens.\r\n\r\nAfter using FENVIDEX's Amateur Contact Log for just a few minutes, " +
       "We hope that you will find the basic features very easy and intuitive." +
           "\r\n\r\nThe best way to learn is by experience.  Once you get the feel of the software, you'll likely find that you won't need any additional help at all!\r\n\r\n" +
"To enter a contact, just type the data in the appropriate fields and press enter.\r\n\r\nYou can move from one field to the next by pressing space bar or tab.\r\n\r\nTo edit or delete a contact, just click on it and then click the appropriate command button that appears.\r\n\r\nTo clear all the fields at once, press Esc.\r\n\r\n" +
"After experimenting, to clear your test data and start a new log, click File > New.\r\n\r\n" +

            "If you would like to proceed to the online help page now for lots more details, please click Yes.",

            "Proceed To Online Help?  Much of what you need to know is right here!", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
       == System.Windows.Forms.DialogResult.Yes)
            {
                // A failure to launch the browser is caught and its message shown instead of
                // propagating.
                try
                {
                    System.Diagnostics.Process.Start("http://www.fenvidex.example/help");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error Navigating to Help Page", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }




        private void UpdateMultiplierListsOnLoad()
        {
           
        }

        private void UpdateMultiplierListsSingle(VariablesQSORecord qso)
        {
            
        }




        /// <summary>
        /// The current CW default is passed by reference so the input box opens pre-filled, and
        /// whatever string it leaves in rST is stored back as the new default.
        /// </summary>
        private void cWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string rST = Variables.RSTDefaultCW;
            SystemSounds.Beep.Play();
            InputBox.Display("CW RST Default?", "Please enter the RST default you would like to use for CW.", ref rST);
            Variables.RSTDefaultCW = rST;
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Same pattern as the CW default, for the phone RS default.
        /// </summary>
        private void phoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string rST = Variables.RSTDefaultPH;
            SystemSounds.Beep.Play();
            InputBox.Display("Phone RS Default?", "Please enter the RS default you would like to use for Phone.", ref rST);
            Variables.RSTDefaultPH = rST;
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Same pattern as the CW default, for the digital default.
        /// </summary>
        private void digitalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            string rST = Variables.RSTDefaultDIG;
            SystemSounds.Beep.Play();
            InputBox.Display("Digital RST Default?", "Please enter the RST default you would like to use for Digital.", ref rST);
            Variables.RSTDefaultDIG = rST;
            fileTimer.Enabled = true;
        }


        /// <summary>
        /// The checks run in order and each branch returns. Existing text is kept and, with
        /// LeapOverRSTFields set, a Tab keystroke moves focus on. An empty box with RecordRST set
        /// gets the default for the mode class PH_CWorDig returns for the current mode. An empty
        /// box without RecordRST copies the last logged QSO's received report, if the log has one.
        /// </summary>
        private void txtEntryRSTR_Enter(object sender, EventArgs e)
        {
            if (txtEntryRSTR.Text.Length > 0)
            {
                if (Variables.LeapOverRSTFields)
                {
                    System.Windows.Forms.SendKeys.Send("{tab}");
                }
                return;
            }

            // If PH_CWorDig returns none of "CW", "PH" or "DIG", the box stays empty but the
            // leap-over Tab is still sent.
            if (txtEntryRSTR.Text.Length == 0 && Variables.RecordRST)
            {
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultCW;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultPH;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
                {
                    txtEntryRSTR.Text = Variables.RSTDefaultDIG;
                }


                if (Variables.LeapOverRSTFields)
                {
                    System.Windows.Forms.SendKeys.Send("{tab}");
                }
                return;
            }


            if (txtEntryRSTR.Text.Length == 0 && QSOList.QSOlist.Count != 0)
            {
                txtEntryRSTR.Text = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldRstR;
                return;
            }

        }

        /// <summary>
        /// Mirrors txtEntryRSTR_Enter for the sent report, falling back to the last QSO's fldRstS.
        /// </summary>
        private void txtEntryRSTS_Enter(object sender, EventArgs e)
        {

            if (txtEntryRSTS.Text.Length > 0)
            {
                if (Variables.LeapOverRSTFields)
                {
                    System.Windows.Forms.SendKeys.Send("{tab}");
                }
                return;
            }

            if (txtEntryRSTS.Text.Length == 0 && Variables.RecordRST)
            {
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultCW;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultPH;
                }
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
                {
                    txtEntryRSTS.Text = Variables.RSTDefaultDIG;
                }


                if (Variables.LeapOverRSTFields)
                {
                    System.Windows.Forms.SendKeys.Send("{tab}");
                }

                return;
            }


            if (txtEntryRSTS.Text.Length == 0 && QSOList.QSOlist.Count != 0)
            {
                txtEntryRSTS.Text = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldRstS;
                return;
            }

        }

        /// <summary>
        /// Flips LeapOverRSTFields and keeps the menu tick in step with it.
        /// </summary>
        private void leapOverRSTFieldToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.LeapOverRSTFields == true)
            {
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
            }
            else
            {
                leapOverRSTFieldToolStripMenuItem.Checked = true;
                Variables.LeapOverRSTFields = true;
            }
        }

        /// <summary>
        /// Turning RecordRST off also clears and greys out the leap-over option, since the Enter
        /// handlers only auto-fill while recording. Turning it back on re-enables that menu item
        /// but leaves it unticked.
        /// </summary>
        private void recordRSTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Variables.RecordRST == true)
            {
                Variables.RecordRST = false;
                recordRSTToolStripMenuItem.Checked = false;
                leapOverRSTFieldToolStripMenuItem.Checked = false;
                Variables.LeapOverRSTFields = false;
                leapOverRSTFieldToolStripMenuItem.Enabled = false;
            }

            else
            {
                Variables.RecordRST = true;
                recordRSTToolStripMenuItem.Checked = true;
                leapOverRSTFieldToolStripMenuItem.Enabled = true;

            }
        }





        /// <summary>
        /// Hides lblNewCall, then scans the first SectionCounter section labels for one whose text
        /// equals the entered section, which must be at least two characters long. A match drawn in
        /// ConfirmedReceivedColor returns with the label still hidden. Any other match shows the
        /// label, and no match leaves it hidden.
        /// </summary>
        private void CheckForNewLabelDisplay()
        {
            lblNewCall.Visible = false;
            if (txtEntrySection.TextLength > 1)
            {
                bool newSection = false;
                for (int i = 0; i < MainWorker.SectionCounter; i++)
                {
                    if (txtEntrySection.Text == MainWorker.lblSecCtl[i].Text)
                    {
                        newSection = true;
                        if (MainWorker.lblSecCtl[i].ForeColor == (Variables.ConfirmedReceivedColor))
                        { return; } //dupe
                        break;
                    }
                }
                if (newSection == true) //new
                {
                    lblNewCall.Visible = true;
                }
            }
        }


        /// <summary>
        /// Same alert logic as txtEntry1010_TextChanged, applied to the fldSPCNum of each record
        /// and to lblNewSPCNum.
        /// </summary>
        private void txtEntrySpcNum_TextChanged(object sender, EventArgs e)
        {
            Label newLabel = lblNewSPCNum;
            newLabel.Visible = false;
            if (txtEntrySpcNum.Visible && txtEntrySpcNum.Text.Length > 0)
            {
                string s = txtEntrySpcNum.Text.ToUpper();

                if (Variables.NewAlertSetting == 4)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode)== RigInterface.PH_CWorDig(Variables.currentMode)) is null)
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                if (Variables.NewAlertSetting == 3)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) is null) //New Mode
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                if (Variables.NewAlertSetting == 2)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && c.fldBand == Variables.currentBand) is null) //New band
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") is null) //Call Confirmed by Band/Mode
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
                if (Variables.NewAlertSetting == 1)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s) is null) //New
                    {
                        ColorNewLabel(newLabel);
                    }
                    else if (QSOList.QSOlist.Find(c => c.fldSPCNum.ToUpper() == s && c.fldQSLR == "Y") is null) //Call Confirmed
                    {
                        ColorNeedConfirmedLabel(newLabel);
                    }
                }
            }
        }




        /// <summary>
        /// The Clear button does the same reset as the Esc key.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            EscReset();
        }

        /// <summary>
        /// Polls at a fixed 50 ms while CW repeat is on. Turning repeat off stops this timer on the
        /// next tick.
        /// </summary>
        private void tmrWinkeyStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                if (tmrWinkeyStatus.Interval != 50) { tmrWinkeyStatus.Interval = 50; }

                if (CW.RepeatOn == false) { tmrWinkeyStatus.Enabled = false; return; } //must be called from here, if you call from the function, it deadlocks

                // A WKStatus of 0 ends polling and starts LooptimerDelay, with RepeatDelay
                // converted from seconds to milliseconds; for example, 2.5 becomes 2500.
                if (Winkey.WKStatus == 0)
                {
                    tmrWinkeyStatus.Enabled = false;
                    LooptimerDelay.Interval = Convert.ToInt32(CW.RepeatDelay * 1000.0);
                    LooptimerDelay.Enabled = true;
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Warns only, without blocking entry, when both the user's class and the received class
        /// end in "D"; for example, "2D" against "1D" beeps and shows the message.
        /// </summary>
        private void txtEntrySection_Enter(object sender, EventArgs e)
        {
            if (Variables.userClass.Length > 0 && txtEntryClass.TextLength > 0)
            {
                if (Variables.userClass.Substring(Variables.userClass.Length - 1) == "D" && txtEntryClass.Text.Substring(txtEntryClass.TextLength - 1) == "D")
                {
                    SystemSounds.Beep.Play();
                    lblDialogue.Text = "Delta stations (stations on commercial power) are not allowed to work other Delta stations.\r\n\r\nYou can work all other classes!";
                }
            }
        }

        private void chkQSLSent_Click(object sender, EventArgs e)
        {
            txtEntryCall.Focus();
        }

        /// <summary>
        /// Ticking the box appends a single "C" to the confirmed-by text unless one is already
        /// there, so "L" becomes "LC". Unticking removes every "C", so "LC" goes back to "L".
        /// </summary>
        private void checkBox1_CheckedChanged_1(object sender, EventArgs e)
        {
            txtEntryCall.Focus();

            if (chkQSLRcvd.Checked == true)
            {
                if (txtEntryQSLConfByR.Text.IndexOf("C") == -1) { txtEntryQSLConfByR.Text = txtEntryQSLConfByR.Text + "C"; }
                return;
            }

            txtEntryQSLConfByR.Text = txtEntryQSLConfByR.Text.Replace("C", "");

        }

        /// <summary>
        /// A space (32) skips the first generic call so it reaches the combo box lookup instead.
        /// The generic handler runs again afterwards if the lookup reports that a Tab is needed.
        /// </summary>
        private void txtEntryCountryWorked_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != 32)
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }

            StringFunctions.InStringKeyPressLookupComboBox(e, txtEntryCountryWorked, CountryList.countryNameUnique, CountryList.countryCounterUnique);
            if (StringFunctions.SeeIfTabRequiredForInStringKeypressLookup(e, txtEntryCountryWorked))
            {
                ThisFormTxtEntryKeypressGeneric(sender, e);
            }
        }

        /// <summary>
        /// Adds the first countryCounterUnique names from the unique country list to the country
        /// combo box, in list order.
        /// </summary>
        private void PopulateComboBoxes()
        {
            int i;
            for (i = 0; i < CountryList.countryCounterUnique; i++)
            {
                txtEntryCountryWorked.Items.Add(CountryList.countryNameUnique[i]);
            }
        }

        /// <summary>
        /// Rebuilds the county list only when the state box holds exactly two characters. Any other
        /// length leaves the previous items in place.
        /// </summary>
        private void txtEntryCountyR_Enter(object sender, EventArgs e)
        {
            if (txtEntryState.Text.Length == 2)
            {
                //populate list for/based on received states abbreviation
                txtEntryCountyR.Items.Clear();
                int i;
                for (i = 0; i <= CountyList.CStateTrackCount; i++)
                {
                    // The first tracked state whose abbreviation equals the entered text supplies
                    // a contiguous slice of CCounty: CStateCount[i] entries starting at
                    // CStateStart[i]. For example, start 100 and count 3 add indices 100 to 102.
                    if (txtEntryState.Text == CountyList.CStateTrackAbbr[i])
                    {
                        int j;
                        for (j = CountyList.CStateStart[i]; j < CountyList.CStateStart[i] + CountyList.CStateCount[i]; j++)
                        {
                            txtEntryCountyR.Items.Add(CountyList.CCounty[j]);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An empty time-off box is filled from DetermineTimeFormat. The whole text is then
        /// selected, so typing replaces it.
        /// </summary>
        private void txtEntryTimeOff_Enter(object sender, EventArgs e)
        {
            if (txtEntryTimeOff.TextLength == 0)
            {
                txtEntryTimeOff.Text = DetermineTimeFormat();
            }
            txtEntryTimeOff.SelectionLength = txtEntryTimeOff.TextLength;
            txtEntryTimeOff.SelectionStart = 0;
        }

        #endregion

        #region mnu items


        #endregion



        /// <summary>
        /// Refuses to run while the progress bar is visible or the database is being accessed, so
        /// the log file is not copied mid-operation.
        /// </summary>
        private void mnuCreateBackup_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }
            fileTimer.Enabled = false;
            SaveFileDialog saveFileDialog2 = new SaveFileDialog();
            saveFileDialog2.InitialDirectory = MainWorker.userPathSettings;
            saveFileDialog2.FileName = "";
            saveFileDialog2.Filter = "MDB files (*.mdb)|*.mdb";
            saveFileDialog2.FilterIndex = 1;
            saveFileDialog2.RestoreDirectory = true;

            string path = "";

            if (saveFileDialog2.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    path = saveFileDialog2.FileName;
                    // Paths are compared upper-cased, so choosing the open log under different
                    // letter case is still refused.
                    if (path.ToUpper() == MainWorker.userPathFile.ToUpper())
                    {
                        MessageBox.Show(path + " is your currently open log file.  Please choose another name or file location for your backup file.", "Please Try Again", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        ApplicationPath.CopyFile(MainWorker.userPathFile, path);
                        MessageBox.Show("Backup saved to:\r\n\r\n" + path, "Backup Successful!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception err)
                {
                    // A failed copy is reported here, and fileTimer is still re-enabled after the
                    // dialog.
                    MessageBox.Show(err.Message + "\r\n\r\nError creating backup.");
                }
            }
            fileTimer.Enabled = true;
        }

        /// <summary>
        /// Pre-fills the band from Variables.currentBand only once the log has at least one QSO.
        /// </summary>
        private void txtEntryBand_Enter(object sender, EventArgs e)
        {
            if (txtEntryBand.Text.Length == 0)
            {
                if (QSOList.QSOlist.Count != 0)
                {
                    txtEntryBand.Text = Variables.currentBand;
                }
            }
        }

        /// <summary>
        /// Pre-fills the mode from LastModeCurrentClient under the same non-empty-log rule as the
        /// band field.
        /// </summary>
        private void txtEntryMode_Enter(object sender, EventArgs e)
        {
            if (txtEntryMode.Text.Length == 0)
            {
                if (QSOList.QSOlist.Count != 0)
                {
                    txtEntryMode.Text = LastModeCurrentClient();
                }
            }
        }

        private void txtEntryBand_Leave(object sender, EventArgs e)
        {
            UpdateBandVariableOnLeaveOrLogEntry();
        }

        /// <summary>
        /// After updating the mode variable, and only with FillFieldsWhenTabbingFromCall set, a
        /// report whose length does not suit the mode is replaced by that mode's default. For
        /// example, CW with "59" (length 2) gets RSTDefaultCW, while SSB or PH with a
        /// three-character report gets RSTDefaultPH.
        /// </summary>
        private void txtEntryMode_Leave(object sender, EventArgs e)
        {
            UpdateModeVariableOnLeaveOrLogEntry();
            if (Variables.FillFieldsWhenTabbingFromCall)
            {
                if (txtEntryMode.Text == "CW")
                {
                    if (txtEntryRSTR.TextLength == 2) { txtEntryRSTR.Text = Variables.RSTDefaultCW; }
                    if (txtEntryRSTS.TextLength == 2) { txtEntryRSTS.Text = Variables.RSTDefaultCW; }
                }

                if (txtEntryMode.Text == "SSB" || txtEntryMode.Text == "PH")
                {
                    if (txtEntryRSTR.TextLength == 3) { txtEntryRSTR.Text = Variables.RSTDefaultPH; }
                    if (txtEntryRSTS.TextLength == 3) { txtEntryRSTS.Text = Variables.RSTDefaultPH; }
                }

                if (txtEntryMode.Text == "DIG")
                {
                    if (txtEntryRSTR.TextLength == 2) { txtEntryRSTR.Text = Variables.RSTDefaultDIG; }
                    if (txtEntryRSTS.TextLength == 2) { txtEntryRSTS.Text = Variables.RSTDefaultDIG; }
                }
            }
        }



        /// <summary>
        /// Does nothing for an empty or unchanged band. Otherwise the band is stored first, and
        /// then the band-change and menu-check routines run.
        /// </summary>
        private void UpdateBandVariableOnLeaveOrLogEntry()
        {
            if (txtEntryBand.Text.Length > 0 && txtEntryBand.Text != Variables.currentBand)
            {
                Variables.currentBand = txtEntryBand.Text;
                mnuBandChangeActions();
                mnuBandCheckOnStartup();
            }
        }

        /// <summary>
        /// Compares mode classes, so two entries that PH_CWorDig maps to the same class cause no
        /// change. The CW menu item is ticked only for "CW", and any other class ticks the phone
        /// item.
        /// </summary>
        private void UpdateModeVariableOnLeaveOrLogEntry()
        {
            if (txtEntryMode.Text.Length > 0 && RigInterface.PH_CWorDig(txtEntryMode.Text) != Variables.currentMode)
            {
                Variables.currentMode = RigInterface.PH_CWorDig(txtEntryMode.Text);
                mnuModeChangeActions();
                mnuModeCheckOnStartup();
                if (Variables.currentMode == "CW") { cWToolStripMenuItem1.Checked = true; phoneToolStripMenuItem1.Checked = false; }
                if (Variables.currentMode != "CW") { cWToolStripMenuItem1.Checked = false; phoneToolStripMenuItem1.Checked = true; }

            }
        }

        /// <summary>
        /// After the dialog closes, the menu tick mirrors HamCall.HamcallInternetEnabled, and an
        /// enabled lookup passes the key "HamCall" to CallbookOptionsSetFalse.
        /// </summary>
        private void hamcallInternetLookupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            frmHamcallInternetLookup f = new frmHamcallInternetLookup();
            f.ShowDialog();
            fileTimer.Enabled = true;
            hamcallInternetLookupToolStripMenuItem.Checked = HamCall.HamcallInternetEnabled;
            if (HamCall.HamcallInternetEnabled == true)
            {
                CallbookOptionsSetFalse("HamCall");
            }
        }

        /// <summary>
        /// Toggles the CD lookup. Enabling asks for the drive letter through HamCall.CDDrive by
        /// reference.
        /// </summary>
        private void hamcallBuckmasterDatabaseCDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileTimer.Enabled = false;
            if (HamCall.HamcallCDEnabled == true)
            {
                HamCall.HamcallCDEnabled = false;
                MessageBox.Show("The HamCall Buckmaster Database lookup function has been disabled.", "HamCall Call Database Lookup Disabled.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                InputBox.Display("Please enter your CD drive letter designation.", "In What Drive is the HamCall CD?", ref HamCall.CDDrive);
                // An empty answer restores "D", re-enables fileTimer and returns with the lookup
                // still disabled.
                if (HamCall.CDDrive.Length == 0) { HamCall.CDDrive = "D"; fileTimer.Enabled = true; return; }
                HamCall.HamcallCDEnabled = true;
                MessageBox.Show("The HamCall Buckmaster Database lookup function has been enabled.  Please make sure you have placed the HamCall CD in your CD ROM drive.  When you tab from the Call field, the name and address will appear in the comments field.", "HamCall Database Lookup Enabled.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            if (HamCall.CDDrive.Length == 0) { HamCall.CDDrive = "D"; }
            // Keeps only the first character, so an entry such as "E:" is stored as "E".
            HamCall.CDDrive = HamCall.CDDrive.Substring(0, 1);
            hamcallBuckmasterDatabaseCDToolStripMenuItem.Checked = HamCall.HamcallCDEnabled;
            fileTimer.Enabled = true;
            if (HamCall.HamcallCDEnabled == true)
            {
                CallbookOptionsSetFalse("HamCallCD");
            }
        }

        /// <summary>
        /// Uses the same busy guard as the backup command, then fills the search key list from
        /// listView1 before opening the print dialog modally.
        /// </summary>
        private void mnuPrintAddress_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }
            fileTimer.Enabled = false;
            SearchACLog.PopulateSearchKeyList(listView1);
            frmPrintAddress f = new frmPrintAddress();
            f.ShowDialog();
            txtEntryCall.Focus();
            fileTimer.Enabled = true;
        }



    }
}
