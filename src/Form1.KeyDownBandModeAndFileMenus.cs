/*
 * Routes the main form's key presses and drives the band, mode and log-file menus. Form1_KeyDown
 * passes each key through a chain of handlers, and any of them can consume it; it then stops CW or
 * phone playback and hands function keys to ProcessCWFKeys or ProcessPHFKeys according to the
 * current mode. Every band and mode menu handler first writes Variables.currentBand or
 * Variables.currentMode and then calls mnuBandChangeActions or mnuModeChangeActions. Those methods
 * read the shared value to clear the menu checks, refresh labels and network status, and possibly
 * retune the rig. The file actions share one busy guard on accessingDatabase and progressBar1, and
 * they pause fileTimer while they work on the log database. Save As, import and new log also
 * refuse to run on a TCP network client.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Media;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The checks run in a fixed order: key forwarding, additional commands, F10 suppression,
        /// CW rig messages, stopping playback, and finally F-key dispatch. When a handler in that
        /// chain returns true, processing ends before any playback is stopped or any F-key routine
        /// runs.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // When SendKeypressValues is positive, the key name and the current modifier names are
            // forwarded as text through N3FJPTCP before any local handling. Keys that a later
            // handler consumes are therefore still forwarded.
            if (N3FJPTCP.SendKeypressValues > 0)
            {
                N3FJPTCP.SendKeypress(e.KeyCode.ToString(), Control.ModifierKeys.ToString());
            }

            // A true result means an additional command took the key. The key is marked handled
            // and the method returns, which also skips the CW repeat reset and the loop-timer
            // reset below.
            if (MainWorker.KeyDownMainFormAdditionalCommands(this, sender, e))
            {
                e.Handled = true;
                return;
            }

            // Setting SuppressKeyPress also sets Handled, so F10 is not passed on to the focused
            // control or turned into a KeyPress. The method still continues, so F10 goes on to
            // reach the F-key dispatch below.
            if (e.KeyData == Keys.F10)
            {
                e.SuppressKeyPress = true;
            }

            // When the CW F-key rig-message handler consumes the key, the method returns here and
            // leaves CW.RepeatOn and LooptimerDelay as they were.
            if (CW.CWFKeyRigMessages(e, lblSmallDialogue, LooptimerDelay, this))
            {
                return;
            }

            // This block runs for Escape, or for any key while the F1 loop-tracking flag is set.
            // In dark mode the colour reset is skipped.
            if (e.KeyCode == Keys.Escape || LastFKeyPressedWasF1ForLoopTracking)
            {
                if (Variables.DarkModeEnabled == false)
                {
                    lblDialogue.ForeColor = Variables.FormForeColor;
                    lblDialogue.BackColor = Variables.FormColor;
                }
                // This applies only to modes whose category is phone. While audio plays or
                // repeats, any key other than a bare F1 to F12 stops playback. KeyData includes
                // modifiers, so Shift+F1 does not equal Keys.F1 and it does stop the audio. Escape
                // both stops the audio and sets PhoneEscCheck.
                if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    if (PhoneWaves.PlayingAudioNow || PhoneWaves.RepeatOn)
                    {
                        if (e.KeyData != Keys.F1 &&
                            e.KeyData != Keys.F2 &&
                            e.KeyData != Keys.F3 &&
                            e.KeyData != Keys.F4 &&
                            e.KeyData != Keys.F5 &&
                            e.KeyData != Keys.F6 &&
                            e.KeyData != Keys.F7 &&
                            e.KeyData != Keys.F8 &&
                            e.KeyData != Keys.F9 &&
                            e.KeyData != Keys.F10 &&
                            e.KeyData != Keys.F11 &&
                            e.KeyData != Keys.F12)
                        {
                            PhoneWaves.NAudioStop();
                        }
                        if (e.KeyCode == Keys.Escape)
                        {
                            PhoneEscCheck = true;
                        }
                    }
                }
            }

            // && binds tighter than ||, so this condition reads (CW mode and buffer processing and
            // repeat on) or the F1 loop flag. In either case any key except Up or Down stops CW
            // sending at once and clears the flag. Up and Down leave both sending and the flag
            // unchanged.
            if (Variables.currentMode == "CW" && CW.processingCWBuffer && CW.RepeatOn || LastFKeyPressedWasF1ForLoopTracking)
            {
                if (e.KeyCode.ToString() != "Up" && e.KeyCode.ToString() != "Down")
                {
                    CW.StopSendingNow();
                    LastFKeyPressedWasF1ForLoopTracking = false;
                }
            }

            // Any key other than Up or Down cancels CW repeat, whatever the mode. LooptimerDelay
            // is switched off for every key that gets this far, Up and Down included.
            if (e.KeyCode.ToString() != "Up" && e.KeyCode.ToString() != "Down")
            {
                CW.RepeatOn = false;
            }
            LooptimerDelay.Enabled = false;

            //This is where the first part of the "On Deck CW Message Logic starts".  The key piece to the logic is that the CW portion of the 
            //process must be operational for this logic to trigger.
            bool OnDeckOn = false;
            // OnDeckOn becomes true when at least one of F1String through F11String is non-empty;
            // F12String is not part of the test.
            if (PhoneWaves.F1String.Length > 0 ||
                            PhoneWaves.F2String.Length > 0 ||
                            PhoneWaves.F3String.Length > 0 ||
                            PhoneWaves.F4String.Length > 0 ||
                            PhoneWaves.F5String.Length > 0 ||
                            PhoneWaves.F6String.Length > 0 ||
                            PhoneWaves.F7String.Length > 0 ||
                            PhoneWaves.F8String.Length > 0 ||
                            PhoneWaves.F9String.Length > 0 ||
                            PhoneWaves.F10String.Length > 0 ||
                            PhoneWaves.F11String.Length > 0)
            {
                OnDeckOn = true;
            }
            //This is where the first part of the "On Deck CW Message Logic starts".  The key piece to the logic is that the CW portion of the 
            //process must be operational for this logic to trigger.
            if (Variables.currentMode == "CW" || OnDeckOn == false)
            {
                //This IF is new and is part of the "On Deck CW Message Logic" piece.  The cursor has to be in the Call Entry box for 
                //this FKey logic to trigger if the OnDeckOn variable is false (meaning the Auxilliary function buttons are NOT loaded into the
                //CW Fkeys area.
                if (this.ActiveControl.Name != "lvDXSpot" && this.ActiveControl.Name != "listView1")
                {
                    // Execution reaches this call when the mode is exactly "CW" or OnDeckOn is
                    // false, and the focus is on neither lvDXSpot nor listView1. In phone mode
                    // with all eleven strings empty, a key therefore goes to ProcessCWFKeys and
                    // then also to ProcessPHFKeys below. Up and Down are marked handled
                    // afterwards, so the focused control does not act on them as well.
                    ProcessCWFKeys(e.KeyCode.ToString());
                    if (e.KeyCode.ToString() == "Up" || e.KeyCode.ToString() == "Down")
                    {
                        e.Handled = true;
                    }
                }
            }

            // The raw "PH" test and the category test overlap. Any mode whose category is PH sends
            // the key to ProcessPHFKeys, after the CW routine above if that routine ran.
            if (Variables.currentMode == "PH" || RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
            {
                ProcessPHFKeys(e.KeyCode.ToString());
            }
        }
        /// <summary>
        /// Re-evaluates the new-section alert on every edit of the section box. The label is hidden
        /// first, so it stays hidden when the box is empty, when the box is not visible, or when
        /// NewAlertSetting is outside 1 to 4.
        /// </summary>
        private void txtEntrySection_TextChanged(object sender, EventArgs e)
        {
            lblNewSec.Visible = false;

            if (txtEntrySection.Visible && txtEntrySection.Text.Length > 0)
            {
                // Both sides of each comparison are upper-cased, so an entry "ab" matches a logged
                // "AB". The band comparisons use the exact band string, and modes are compared
                // through their PH_CWorDig category.
                string SectionValue = txtEntrySection.Text.ToUpper();
                // Setting 4 has the narrowest scope: the same section on the current band in the
                // same mode category. Every setting follows the same rule. If no QSO matches,
                // ColorNewLabel is called. If QSOs match but none has fldQSLR "Y",
                // ColorNeedConfirmedLabel is called. If a confirmed QSO matches, the label stays
                // hidden as set above.
                if (Variables.NewAlertSetting == 4)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                    {
                        ColorNewLabel(lblNewSec);
                    }
                    else
                    {
                        // This second search repeats the first filter and adds fldQSLR == "Y", so
                        // it scans the list again instead of reusing the first result.
                        if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(lblNewSec);
                        }
                    }
                }

                // Setting 3 drops the band, so a section counts as worked in this mode category on
                // any band. For example, "AB" logged only on 40 while the current band is 20
                // counts as worked here, but as new under setting 4.
                if (Variables.NewAlertSetting == 3)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                    {
                        ColorNewLabel(lblNewSec);
                    }
                    else
                    {
                        if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(lblNewSec);
                        }
                    }
                }

                // Setting 2 drops the mode category, so a section counts as worked per band
                // regardless of mode.
                if (Variables.NewAlertSetting == 2)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && c.fldBand == Variables.currentBand) == null)
                    {
                        ColorNewLabel(lblNewSec);
                    }
                    else
                    {
                        if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(lblNewSec);
                        }
                    }
                }

                // Setting 1 has the widest scope: any QSO with this section, on any band and in
                // any mode, counts as worked.
                if (Variables.NewAlertSetting == 1)
                {
                    if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue) == null)
                    {
                        ColorNewLabel(lblNewSec);
                    }
                    else
                    {
                        if (QSOList.QSOlist.Find(c => c.fldSection.ToUpper() == SectionValue && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(lblNewSec);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps a single rig-interface window. A new one is built only when none exists or the old
        /// one has been disposed, which happens to a form shown with Show once it is closed.
        /// Otherwise the open window is brought to the front.
        /// </summary>
        private void mnuShowRigInterface_Click(object sender, EventArgs e)
        {
            if (formRigInterface == null || formRigInterface.IsDisposed)
            {
                formRigInterface = new frmRigInterface(RFI);
                formRigInterface.Show();
            }
            else
            {
                formRigInterface.BringToFront();
            }
        }
        /// <summary>
        /// While a database operation is running or the progress bar is showing, exit is refused
        /// with a beep and a warning. Otherwise CloseForm1Routine runs first, then the form is
        /// disposed and the application exits.
        /// </summary>
        private void endToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (accessingDatabase || progressBar1.Visible)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Currently accessing database.  Closing this program before the process completes may result in data loss.  Please wait.";
            }
            else
            {
                CloseForm1Routine();
                this.Dispose();
                Application.Exit();
            }
        }
        /// <summary>
        /// Shows the formNetworkDisplay instance held by this form and raises it above other
        /// windows.
        /// </summary>
        private void mnuShowFormNetwork_Click(object sender, EventArgs e)
        {
            formNetworkDisplay.Show();
            formNetworkDisplay.BringToFront();
        }
        /// <summary>
        /// Every band handler uses the same order: set Variables.currentBand, run
        /// mnuBandChangeActions, then pass true for its own menu item. Swapping the last two steps
        /// would lose the check, because mnuBandChangeActions starts by passing false for every
        /// band item.
        /// </summary>
        private void mnuBand160_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "160";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand160, true);
        }

        private void mnuBand80_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "80";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand80, true);
        }

        private void mnuBand60_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "60";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand60, true);
        }

        private void mnuBand40_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "40";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand40, true);
        }

        private void mnuBand30_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "30";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand30, true);
        }

        private void mnuBand20_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "20";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand20, true);
        }

        private void mnuBand17_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "17";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand17, true);
        }

        private void mnuBand15_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "15";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand15, true);
        }

        private void mnuBand12_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "12";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand12, true);
        }

        private void mnuBand10_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "10";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand10, true);
        }

        private void mnuBand6_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "6";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand6, true);
        }

        private void mnuBand2_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "2";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand2, true);
        }

        /// <summary>
        /// This band is stored as the string "1.25", while its menu item name leaves out the dot.
        /// </summary>
        private void mnuBand125_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "1.25";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand125, true);
        }

        private void mnuBand70_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "70";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand70, true);
        }

        private void mnuBand33_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "33";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand33, true);
        }

        private void mnuBand23_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "23";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand23, true);
        }

        private void mnuBand13_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "13";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand13, true);
        }

        private void mnuBand9_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "9";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand9, true);
        }

        private void mnuBand3_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "3";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand3, true);
        }

        private void mnuBand6cm_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "6cm";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBand6cm, true);
        }

        private void mnuBandSat_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "SAT";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBandSat, true);
        }

        private void mnuBandOther_Click(object sender, EventArgs e)
        {
            Variables.currentBand = "OTH";
            mnuBandChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuBandOther, true);
        }

        /// <summary>
        /// Does nothing unless network functions are enabled. After this station's band and mode
        /// are pushed through NBaC, each network row on the same band with a different station name
        /// raises an overlap alert and a beep. Two other stations on the band therefore produce two
        /// alerts and two beeps.
        /// </summary>
        private void UpdateBandAndModeStatus()
        {
            if (NetworkBandAndChat.NetworkFunctionsEnabled)
            {
                NBaC.UpdateNetworkforBandAndMode();

                foreach (var NetworkRow in NetworkList.Networklist)
                {
                    if (NetworkRow.fldBand == Variables.currentBand)
                    {
                        if (NetworkRow.fldStationName != NetworkBandAndChat.thisClientName)
                        {
                            BandOverlapAlert(NetworkRow.fldStationName);
                            SystemSounds.Beep.Play();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every band handler calls this after setting Variables.currentBand. The steps run in
        /// order: LastBandOverlapAlert is emptied before the overlap check runs, all band checks
        /// are cleared, network status and new-item labels are refreshed, and the band, serial and
        /// band-label text is set. The rig may then be retuned. MainWorker.BandChangeActions runs
        /// last in every case.
        /// </summary>
        public void mnuBandChangeActions()
        {
            LastBandOverlapAlert = "";
            MnuBandChecksClear();

            UpdateBandAndModeStatus();
            UpdateNewLabelsAfterBandOrModeChange();

            FormFunctions.SetTextToControl(this, txtEntryBand, Variables.currentBand, 0);
            // The next serial number is recomputed through DetermineSerialNumberSent(true) on each
            // band change, not carried over from the previous display.
            FormFunctions.SetTextToControl(this, lblSerialNext, MainWorker.DetermineSerialNumberSent(true), 0);
            FormFunctions.SetTextToControl(this, lblBand, Variables.currentBand, 0);

            // The radio is retuned only while it is being polled, the setting allows software
            // band changes to move it, and it is not already on the band (a band change the rig
            // itself reported leaves the rig where it is).
            if (RigInterface.PollingRig && RigInterface.ChangeRigWhenChangingBandFromSoftware && BandSectionStateLookup.BandFromFrequency(RigInterface.strFrequency) != Variables.currentBand)
            {
                // Picks one fixed frequency per band. Read as MHz, each value lies inside its
                // named band; for example, "20" gives 14.175. "SAT" and "OTH" have no case, so
                // they keep the starting value 1.90, the same value as "160".
                double Frequency = 1.90;
                switch (Variables.currentBand)
                {
                    case "160":
                        Frequency = 1.90;
                        break;
                    case "80":
                        Frequency = 3.80;
                        break;
                    case "60":
                        Frequency = 5.3585;
                        break;
                    case "40":
                        Frequency = 7.150;
                        break;
                    case "30":
                        Frequency = 10.135;
                        break;
                    case "20":
                        Frequency = 14.175;
                        break;
                    case "17":
                        Frequency = 18.118;
                        break;
                    case "15":
                        Frequency = 21.225;
                        break;
                    case "12":
                        Frequency = 24.940;
                        break;
                    case "10":
                        Frequency = 28.500;
                        break;
                    case "6":
                        Frequency = 50.125;
                        break;
                    case "2":
                        Frequency = 146.520;
                        break;
                    case "1.25":
                        Frequency = 223.000;
                        break;
                    case "70":
                        Frequency = 430.000;
                        break;
                    case "33":
                        Frequency = 904.000;
                        break;
                    case "23":
                        Frequency = 1250.000;
                        break;
                    case "13":
                        Frequency = 3525.000;
                        break;
                    case "9":
                        Frequency = 5050.000;
                        break;
                    case "6cm":
                        Frequency = 8612.000;
                        break;
                    case "3":
                        Frequency = 15250.000;
                        break;
                }
                // This call happens only inside the retune condition; BandChangeActions below runs
                // whether or not the rig was moved.
                RigInterface.ChangeFrequency(Frequency, true);
            }
            MainWorker.BandChangeActions();
        }
        /// <summary>
        /// Passes false for all 22 band items. mnuBandChangeActions calls it before the clicked
        /// handler passes true for its own item, so only that item ends up checked.
        /// </summary>
        private void MnuBandChecksClear()
        {
            FormFunctions.SetMenuItemSafe(this, mnuBand160, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand80, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand60, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand40, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand30, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand20, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand17, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand15, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand12, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand10, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand6, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand2, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand125, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand70, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand33, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand23, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand13, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand9, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand6cm, false);
            FormFunctions.SetMenuItemSafe(this, mnuBand3, false);
            FormFunctions.SetMenuItemSafe(this, mnuBandSat, false);
            FormFunctions.SetMenuItemSafe(this, mnuBandOther, false);
        }

        /// <summary>
        /// Passes true only for the item that matches Variables.currentBand and clears nothing, so
        /// it relies on a menu that starts unchecked. The tests are independent, but a single
        /// string can match at most one of them, and an unlisted band value checks no item.
        /// </summary>
        public void mnuBandCheckOnStartup()
        {
            if (Variables.currentBand == "160")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand160, true);
            }
            if (Variables.currentBand == "80")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand80, true);
            }
            if (Variables.currentBand == "60")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand60, true);
            }
            if (Variables.currentBand == "40")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand40, true);
            }
            if (Variables.currentBand == "30")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand30, true);
            }
            if (Variables.currentBand == "20")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand20, true);
            }
            if (Variables.currentBand == "17")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand17, true);
            }
            if (Variables.currentBand == "15")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand15, true);
            }
            if (Variables.currentBand == "12")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand12, true);
            }
            if (Variables.currentBand == "10")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand10, true);
            }
            if (Variables.currentBand == "6")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand6, true);
            }
            if (Variables.currentBand == "2")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand2, true);
            }
            if (Variables.currentBand == "1.25")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand125, true);
            }
            if (Variables.currentBand == "70")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand70, true);
            }
            if (Variables.currentBand == "33")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand33, true);
            }
            if (Variables.currentBand == "23")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand23, true);
            }
            if (Variables.currentBand == "13")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand13, true);
            }
            if (Variables.currentBand == "9")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand9, true);
            }
            if (Variables.currentBand == "6cm")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand6cm, true);
            }
            if (Variables.currentBand == "3")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBand3, true);
            }
            if (Variables.currentBand == "SAT")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBandSat, true);
            }
            if (Variables.currentBand == "OTH")
            {
                FormFunctions.SetMenuItemSafe(this, mnuBandOther, true);
            }
        }
        /// <summary>
        /// Uses the same order as the band handlers: set the mode, run mnuModeChangeActions (which
        /// clears all three mode checks), then check this item.
        /// </summary>
        private void mnuModeCW_Click(object sender, EventArgs e)
        {
            Variables.currentMode = "CW";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModeCW, true);
        }

        private void mnuModePH_Click(object sender, EventArgs e)
        {
            Variables.currentMode = "PH";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModePH, true);
        }

        private void mnuModeDIG_Click(object sender, EventArgs e)
        {
            Variables.currentMode = "DIG";
            mnuModeChangeActions();
            FormFunctions.SetMenuItemSafe(this, mnuModeDIG, true);
        }

        /// <summary>
        /// Every mode handler calls this after setting Variables.currentMode. It clears the mode
        /// checks and refreshes network status, the new-item labels and the mode label before
        /// dealing with ports and sending.
        /// </summary>
        public void mnuModeChangeActions()
        {
            mnuModeChecksClear();

            UpdateBandAndModeStatus();
            UpdateNewLabelsAfterBandOrModeChange();
            FormFunctions.SetTextToControl(this, lblMode, Variables.currentMode, 0);

            // When the CW keyer and the phone audio use the same COM port name, the CW port,
            // Winkey and the phone port are all closed, so none of them keeps the shared port open
            // across the mode change.
            if (CW.comPortName == PhoneWaves.comPortName)
            {
                CW.ClosePort();
                Winkey.CloseWinkey();
                PhoneWaves.ClosePort();
            }

            // Keyboard sending is ended and its small dialogue hidden. The loop timer, CW repeat
            // and CW sending are then stopped whichever mode was chosen.
            if (CW.keyboardSending)
            {
                CW.keyboardSending = false;
                lblSmallDialogue.Visible = false;
            }

            LooptimerDelay.Enabled = false;
            CW.RepeatOn = false;
            CW.StopSendingNow();
        }
        /// <summary>
        /// Passes false for all three mode items. mnuModeChangeActions calls it first, so only the
        /// clicked item ends up checked.
        /// </summary>
        private void mnuModeChecksClear()
        {
            FormFunctions.SetMenuItemSafe(this, mnuModeCW, false);
            FormFunctions.SetMenuItemSafe(this, mnuModePH, false);
            FormFunctions.SetMenuItemSafe(this, mnuModeDIG, false);
        }
        /// <summary>
        /// Unlike the click handlers, which store the raw "CW", "PH" or "DIG", this maps
        /// currentMode through PH_CWorDig. A stored mode other than those three still checks the
        /// item for its category, provided the category is one of the three.
        /// </summary>
        public void mnuModeCheckOnStartup()
        {
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModePH, true);
            }
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "CW")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModeCW, true);
            }
            if (RigInterface.PH_CWorDig(Variables.currentMode) == "DIG")
            {
                FormFunctions.SetMenuItemSafe(this, mnuModeDIG, true);
            }
        }
        /// <summary>
        /// Acts as a Save As that also moves the session: the current log is copied to the chosen
        /// path, and the copy becomes the active log. A busy state or a TCP network client is
        /// refused before anything else happens.
        /// </summary>
        private void archiveLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging)
            {
                if (NetworkLogging.TCPNetworkClient)
                {
                    MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            // fileTimer stays off from here on. The cancel, error and success paths all re-enable
            // it at the end, and the same-file path re-enables it itself because it returns early.
            fileTimer.Enabled = false;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog
            {
                InitialDirectory = MainWorker.userPathSettings,
                FileName = "LogData",
                Filter = "MDB files (*.mdb)|*.mdb",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            string strOutputFilename = "";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The connection is closed before the copy. It is closed again after
                    // userPathFile is switched, and then a persistent connection is opened on the
                    // new path before OpenLogFile loads it.
                    AccessDatabaseManager.CloseMDBConnection();
                    strOutputFilename = saveFileDialog1.FileName;

                    // Copying onto the log currently in use is refused; the log stays watched.
                    if (strOutputFilename == MainWorker.userPathFile)
                    {
                        fileTimer.Enabled = true;
                        MessageBox.Show("You have selected the same file name and file location as the file currently in use."
                            + "  To perform a Save As, a different file name or location from the one currently in use is required.\r\n\r\nRemember, your current log file is saved every time you enter a contact.  No other action is required to save your current data.\r\n\r\nUse the Save As function to create a duplicate file with a different name or location.", "Identical File Name and Path Selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    // After the copy, the chosen file replaces MainWorker.userPathFile, so further
                    // work uses the copy and the original file stays as it was when it was copied.
                    ApplicationPath.CopyFile(MainWorker.userPathFile, strOutputFilename);
                    lblDialogue.Text = "Your active log file is now: " + strOutputFilename;
                    // DoEvents lets the new label text paint before the slower reopen and reload
                    // steps run.
                    Application.DoEvents();

                    MainWorker.userPathFile = strOutputFilename;
                    AccessDatabaseManager.CloseMDBConnection();
                    AccessDatabaseManager.OpenAccessPersistentConnection(MainWorker.userPathFile);
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    // The menu caption and the file label show the new path, and SaveSettings is
                    // called only after the path has changed.
                    mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem.Text = "Start a New Log with the &Current Database File Name: (" + MainWorker.userPathFile + ")";
                    UpdateLblFileName();
                    MainWorker.SaveSettings("");

                    // Multiplier lists, section colours and scores are rebuilt from the newly
                    // opened log. The edit stamp takes the current UTC time in the form
                    // "yyyy/MM/dd HH:mm:ss".
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.LastEditDeleteWriteDateString = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\r\n\r\nError saving file to a new location.");
                }
            }
            fileTimer.Enabled = true;
        }
        /// <summary>
        /// Starts an ADIF import on the BWADIFImport background worker, passing the chosen file
        /// name as the worker argument. Focus moves to the call box first, even when the import is
        /// then refused. After OK, this method requests a backup, leaves fileTimer off and the wait
        /// cursor on, and returns as soon as the worker starts; it restores neither of them itself.
        /// </summary>
        private void mnuImportAdif_Click(object sender, EventArgs e)
        {
            txtEntryCall.Focus();
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging)
            {
                if (NetworkLogging.TCPNetworkClient)
                {
                    MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                InitialDirectory = MainWorker.userPathSettings,
                Filter = "ADIF files (*.adi)|*.adi|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileTimer.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                // The backup is requested before the worker starts, and DoEvents then lets the
                // wait message paint.
                Backup.BackupNow();
                lblDialogue.Text = "Importing ADIF Data, please wait...";
                Application.DoEvents();

                BWADIFImport.RunWorkerAsync(openFileDialog1.FileName);  // (Using a BGW method for the ADIF import)
            }
        }
        private void mnuExportADIF_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Writes the log to an ADIF file by calling ADIF.ExportADIFFile directly from the form
        /// with progressBar1, not through a background worker. It checks the busy guard but not the
        /// TCP client setting. fileTimer is re-enabled whether the dialog is confirmed or
        /// cancelled.
        /// </summary>
        private void ExportADIF()
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            fileTimer.Enabled = false;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog
            {
                InitialDirectory = MainWorker.userPathSettings,
                Filter = "ADIF files (*.adi)|*.adi|All files (*.*)|*.*",
                FileName = "AClogADIF.adi",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();
                string strOutputFilename = saveFileDialog1.FileName;

                ADIF.ExportADIFFile(strOutputFilename, progressBar1, true, false);
                // This message box comes after the export call returns, and the cursor goes back
                // to default only after the user dismisses it.
                MessageBox.Show("The file was written to the directory:\r\n\r\n" + strOutputFilename + ".", "ADIF Export Complete.", MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.Cursor = Cursors.Default;
            }
            fileTimer.Enabled = true;
        }
        /// <summary>
        /// Erases the current log and starts an empty one at the same path. It requires the busy
        /// guard to pass, the TCP client check to pass and a typed confirmation.
        /// </summary>
        private void mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (progressBar1.Visible || accessingDatabase)
            {
                SystemSounds.Beep.Play();
                lblDialogue.Text = "Please wait for the current process to complete.";
                return;
            }

            if (NetworkLogging.TCPNetworkLogging)
            {
                if (NetworkLogging.TCPNetworkClient)
                {
                    MessageBox.Show("This is a TCP Network client.  When using the TCP Network logging method, only the server " + NetworkBandAndChat.ServerName + " can perform this function.\r\n\r\nPlease either switch to the File Share Network method (Settings > Network) or have the server perform this function.", "Direct Database File Access is Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            fileTimer.Enabled = false;
            string confirmValue = "";
            SystemSounds.Beep.Play();
            InputBox.Display("Are you sure?", "Warning - this will permanently erase the data that resides in " + MainWorker.userPathFile + ".\r\n\r\nIf you are sure you would like to proceed, please type YES.", ref confirmValue);

            // Only the text YES, in any letter case, lets the erase go ahead. Any other text,
            // including an empty one, leaves the data untouched and only re-enables fileTimer.
            if (confirmValue.ToUpper() == "YES")
            {
                try
                {
                    // Operating-time tracking stops and the elapsed contest seconds are set to
                    // zero before the database is touched, and the time display is refreshed to
                    // match.
                    TrackOperatingTime = false;
                    MainWorker.ContestSecondsElapsed = 0;
                    UpdateTotalOperatingTime();

                    AccessDatabaseManager.CloseMDBConnection();
                    QSOList.QSOlist.Clear();
                    // The in-memory list is emptied and the virtual ListView size set to 0
                    // together, so the list view does not request an item index that the list no
                    // longer holds.
                    listView1.VirtualListSize = 0;
                    // A new database is created at the same path, and the primary-key counters are
                    // zeroed to match the empty file before OpenLogFile loads it.
                    MainWorker.CreateNewAccessDatabase(MainWorker.userPathFile);
                    MainWorker.LastLoadedPrimaryKey = 0;
                    MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
                    MainWorker.OpenLogFile(MainWorker.userPathFile);
                    UpdateMultiplierListsOnLoad();
                    ColorSectionsWorkedOnLoad();
                    UpdateScoreLabels();
                    MainWorker.ListCallsInMainList(this, listView1, -1);
                    UpdateCountLabel();
                    // TCP clients are told about the file change only after the reload and the
                    // label refresh have finished.
                    TellTCPClientsAboutFileChange();
                }
                catch (Exception ex)
                {
                    // An error shows its message here. fileTimer is enabled both here and after
                    // the if, so it ends up on either way.
                    MessageBox.Show(ex.Message + "\r\n\r\nError clearing existing data file.");
                    fileTimer.Enabled = true;
                }
            }
            fileTimer.Enabled = true;
        }
    }
}
