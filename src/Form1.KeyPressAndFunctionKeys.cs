/*
 * Handles keyboard input for the main logging form: typed keys in the entry boxes, global Ctrl and
 * Ctrl+Shift shortcuts, Escape, and function-key macros for phone and CW sending. Form1_KeyPress
 * swallows or routes each key before FormFunctions.formGlobalKeypressGeneric sees it, and
 * ProcessCWFKeys sends macro strings through CW.SendBuffer. State is shared through static flags
 * such as CW.keyboardSending, CW.processingCWBuffer and LastFKeyPressedWasF1ForLoopTracking.
 * Escape either stops CW in progress or clears the entry via EscReset, and
 * txtEntryCall_TextChanged refills the derived country and zone fields on every edit of the call.
 */
using System;
using System.Media;
using System.Windows.Forms;
namespace ZalleDor
{
	public partial class Form1 : Form
	{
		private void ThisFormTxtEntryKeypressGeneric(object sender, KeyPressEventArgs e)
		{
			// Space without Shift usually acts as Tab. In the comments box it types a space once
			// the box holds any text. In the Other1 to Other8 boxes it types a space unless the
			// caret is at position 0. For example, an empty comments box tabs onward, but "QSL
			// via" does not.
			if (e.KeyChar == ' ' && (ModifierKeys & Keys.Shift) == Keys.None)
			{
				// dynamic lets SelectionStart and Text resolve at runtime on whatever control
				// raised the event.
				dynamic entryBox = sender;
				if ((entryBox.SelectionStart == 0 || (sender != txtEntryComments && sender != txtEntryOther1 && sender != txtEntryOther2 && sender != txtEntryOther3 && sender != txtEntryOther4 && sender != txtEntryOther5 && sender != txtEntryOther6 && sender != txtEntryOther7 && sender != txtEntryOther8)) && !(sender == txtEntryComments && entryBox.Text.Length > 0))
				{
					e.KeyChar = '\0';
					e.Handled = true;
					FormFunctions.TabToNextField(sender, e);
				}
			}
			if (e.KeyChar == '\r')
			{
				// Clearing KeyChar as well as setting Handled keeps the Enter key from reaching
				// the box, so only LogTheContact acts on it.
				e.KeyChar = '\0';
				e.Handled = true;
				LogTheContact();
			}
			// The small dialogue label stays visible while keyboard CW or a CW buffer is active,
			// because it shows sending status.
			if (!CW.keyboardSending && !CW.processingCWBuffer)
			{
				lblSmallDialogue.Visible = false;
			}
		}

		private void Form1_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Swallows exactly one keypress after PhoneEscCheck is set, then clears the flag.
			if (PhoneEscCheck)
			{
				PhoneEscCheck = false;
				e.KeyChar = '\0';
				e.Handled = true;
				return;
			}
			// With Control held, a letter arrives as its ASCII control code (1 for A, 2 for B, and
			// so on). Each Ctrl+Shift combination toggles a setting or opens a window. The key is
			// always swallowed at the end of this block, so nothing falls through.
			if ((ModifierKeys & Keys.Control) != Keys.None && (ModifierKeys & Keys.Shift) != Keys.None)
			{
				if (e.KeyChar == '\u0002')
				{
					if (!Variables.DisablePromptOnClose)
					{
						Variables.DisablePromptOnClose = true;
						lblDialogue.Text = "Reminder on close disabled.";
					}
					else
					{
						Variables.DisablePromptOnClose = false;
						lblDialogue.Text = "Reminder on close enabled.";
					}
				}
				if (e.KeyChar == '\u0003')
				{
					if (!Variables.BearingAsCompassPoint)
					{
						Variables.BearingAsCompassPoint = true;
					}
					else
					{
						Variables.BearingAsCompassPoint = false;
					}
					// Calls the bearing label handler directly so the label redraws in the new
					// format at once.
					lblFormBearing_TextChanged(sender, e);
				}
				if (e.KeyChar == '\u0004')
				{
					ShowSeparateDXForm();
				}
				if (e.KeyChar == '\u0005')
				{
					if (!DXFiltering.JumpToNextDXSpotOnEntry)
					{
						DXFiltering.JumpToNextDXSpotOnEntry = true;
					}
					else
					{
						DXFiltering.JumpToNextDXSpotOnEntry = false;
					}
					lblDialogue.Text = "Jump to next DX Spot on entry = " + DXFiltering.JumpToNextDXSpotOnEntry.ToString();
				}
				if (e.KeyChar == '\u0006')
				{
					mcge.OpenOptionsMenu();
				}
				if (e.KeyChar == '\u0007')
				{
					MainWorker.GoAutoCWToggle(lblDialogue);
				}
				if (e.KeyChar == '\u000c')
				{
					if (!MainWorker.SpeakDXSpotLoTWOnly)
					{
						MainWorker.SpeakDXSpotLoTWOnly = true;
					}
					else
					{
						MainWorker.SpeakDXSpotLoTWOnly = false;
					}
					lblDialogue.Text = "Speak LoTW Spots = " + MainWorker.SpeakDXSpotLoTWOnly.ToString();
				}
				if (e.KeyChar == '\u0010')
				{
					if (Variables.HidePasswordDisplay)
					{
						Variables.HidePasswordDisplay = false;
					}
					else
					{
						Variables.HidePasswordDisplay = true;
					}
					lblDialogue.Text = "Hide Password Display = " + Variables.HidePasswordDisplay.ToString();
				}
				// The rig-tracking toggle is ignored when no rig is configured. Disabling tracking
				// blanks frequency, band and mode so stale rig values are not logged.
				if (e.KeyChar == '\u0012' && RigInterface.RigName != "None")
				{
					if (RigInterface.TemporarilyDisableRigInterface)
					{
						RigInterface.TemporarilyDisableRigInterface = false;
						lblDialogue.Text = "Rig Interface Band and Mode Tracking Enabled.";
					}
					else
					{
						RigInterface.TemporarilyDisableRigInterface = true;
						txtEntryFrequency.Text = "";
						txtEntryBand.Text = "";
						txtEntryMode.Text = "";
						lblDialogue.Text = "Rig Interface Band and Mode Tracking Disabled.";
					}
				}
				if (e.KeyChar == '\u0017')
				{
					frmCWMini cwMiniForm = new frmCWMini(txtEntryCall, lblSmallDialogue)
					{
						Owner = this
					};
					cwMiniForm.Show();
					txtEntryCall.Focus();
				}
				if (e.KeyChar == '\u0018')
				{
					// If the frequency box does not parse, the spot is removed using 0.0 as the
					// frequency.
					double frequency = 0.0;
					double.TryParse(txtEntryFrequency.Text, out frequency);
					DXFiltering.RemoveSpotFromList(txtEntryCall.Text, frequency);
					MainWorker.OnCompletedEnter();
				}
				if (e.KeyChar == '\u001a')
				{
					txtEntryCall.Focus();
					ClearLocalAllEntryTextBoxes();
					DXFiltering.JumpToNextSpot(this, txtEntryCall, txtEntryFrequency);
				}
				e.KeyChar = '\0';
				e.Handled = true;
				return;
			}
			// Plain Ctrl shortcuts mostly open setup or display windows through their menu
			// handlers.
			if ((ModifierKeys & Keys.Control) != Keys.None)
			{
				if (e.KeyChar == '\u0002')
				{
					mnuBackupOptionsToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0004')
				{
					dXSpottingToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0005')
				{
					bandMapToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0006')
				{
					MainWorker.DisplayFreqChangeForm(this, txtEntryCall);
				}
				if (e.KeyChar == '\t')
				{
					frequencyPrivilegesToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u000b')
				{
					frmCWKeyboardBuffer keyboardBufferForm = new frmCWKeyboardBuffer(lblSmallDialogue);
					keyboardBufferForm.Show();
				}
				if (e.KeyChar == '\u000c')
				{
					countryListToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\r')
				{
					netToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u000e')
				{
					mnuShowFormNetwork_Click(sender, e);
				}
				if (e.KeyChar == '\u0010')
				{
					phoneSetupToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0011')
				{
					listView1.Focus();
					if (listView1.Items.Count > 0)
					{
						listView1.SelectedIndices.Clear();
						listView1.Items[0].Selected = true;
					}
					// The click handler runs even when the list is empty, in which case nothing is
					// selected.
					listView1_Click(sender, e);
					e.Handled = true;
				}
				if (e.KeyChar == '\u0012')
				{
					mnuShowRigInterface_Click(sender, e);
				}
				if (e.KeyChar == '\u0013')
				{
					setupToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0014')
				{
					statisticsToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0017')
				{
					cWSetupToolStripMenuItem_Click(sender, e);
				}
				if (e.KeyChar == '\u0018')
				{
					RigInterface.SwapRigs(RFI, txtEntryBand, txtEntryMode, txtEntryFrequency, lblBand, lblMode, lblEntryUserFrequency, lblDialogue);
				}
				if (e.KeyChar == '\u001a' && lvDXSpot.Visible)
				{
					lvDXSpot.Focus();
					if (lvDXSpot.Items.Count > 0)
					{
						lvDXSpot.SelectedItems.Clear();
						lvDXSpot.Items[0].Selected = true;
					}
					e.Handled = true;
				}
                // Every Ctrl key except codes 3, 0x16 and 0x11 is swallowed here. Codes 3 and 0x16
                // are Ctrl+C and Ctrl+V, so copy and paste still reach the text boxes. Ctrl+Q
                // (0x11) also continues to the global handler even though it already set Handled
                // above.
                if (e.KeyChar != '\u0003' && e.KeyChar != '\u0016' && e.KeyChar != '\u0011')
                {
	                e.KeyChar = '\0';
	                e.Handled = true;
	                return;
                }
			}
			FormFunctions.formGlobalKeypressGeneric(sender, e);
			// Escape has two effects. While CW is being sent it only stops sending. Otherwise it
			// reloads the call lists if needed and then resets the entry.
			if (e.KeyChar == '\u001b')
			{
				e.Handled = true;
				CW.keyboardSending = false;
				if (lblSmallDialogue.Visible)
				{
					lblSmallDialogue.Visible = false;
				}
				// With keying option 3 and an open Winkey in CW mode, the buffer flag is forced on
				// so the next branch always calls StopSendingNow.
				if (CW.KeyingOption == 3 && Variables.currentMode == "CW" && Winkey.WinkeyOpen && Winkey.WKStatus > 0)
				{
					CW.processingCWBuffer = true;
				}
				if (CW.processingCWBuffer)
				{
					CW.StopSendingNow();
				}
				else
				{
					// The previous-matches list is rebuilt from scratch, index -1, only when that
					// option is on or the call box is empty.
					if (Variables.ListPreviousMatchesOnCallTab || txtEntryCall.TextLength == 0)
					{
						QSOListTemp.QSOlistTemp.Clear();
						MainWorker.ListCallsInTempList(listView1, -1);
						MainWorker.ListCallsInMainList(this, listView1, -1);
						UpdateCountLabel();
					}
					EscReset();
				}
			}
			// In keyboard CW mode each typed character is sent as Morse and suppressed from the
			// focused box.
			if (CW.keyboardSending)
			{
				CW.SendBuffer(Convert.ToString(e.KeyChar), lblSmallDialogue);
				e.Handled = true;
				e.KeyChar = '\0';
			}
		}

		/// <summary>
		/// Keeps a single large DX window, cached in DXFiltering.SeparateDXForm. Later calls only
		/// restore it from a minimized or maximized state instead of creating another. Focus
		/// returns to the call box in both cases.
		/// </summary>
		private void ShowSeparateDXForm()
		{
			if (DXFiltering.SeparateDXForm == null)
			{
				frmDXSpotsLarge dxSpotsForm = new frmDXSpotsLarge(lvDXSpot, txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn, txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState, txtEntryCountyR, txtEntryRSTR, txtEntryRSTS)
				{
					Owner = this
				};
				dxSpotsForm.Show();
				DXFiltering.SeparateDXForm = dxSpotsForm;
			}
			else
			{
				DXFiltering.SeparateDXForm.WindowState = FormWindowState.Normal;
			}
			txtEntryCall.Focus();
		}

		/// <summary>
		/// Returns the form to a blank entry state: boxes and QSL checkboxes cleared, database
		/// access flag reset, file timer re-enabled, "new" labels hidden. A QRZ bio window is
		/// closed if one is open.
		/// </summary>
		private void EscReset()
		{
			FormFunctions.ClearAllEntryTextBoxes(this);
			LastCallSearchedForCallCommentsTabTracking = "";
			chkQSLSent.Checked = false;
			chkQSLRcvd.Checked = false;
			accessingDatabase = false;
			txtEntryCall.Focus();
			fileTimer.Enabled = true;
			lblDialogue.Text = "";
			HideNewLabels();
			if (QRZInternet.GetBioPage && qrzDisplay != null)
			{
				qrzDisplay.Close();
			}
		}

		/// <summary>
		/// Hides every "new" indicator label so no highlight from the previous call remains.
		/// </summary>
		private void HideNewLabels()
		{
			lblNewCall.Visible = false;
			lblNewCountry.Visible = false;
			lblNewState.Visible = false;
			lblNewCounty.Visible = false;
			lblNewOther1.Visible = false;
			lblNewARCI.Visible = false;
			lblNew1010.Visible = false;
			lblNewContinent.Visible = false;
			lblNewCQZ.Visible = false;
			lblNewFists.Visible = false;
			lblNewGrid.Visible = false;
			lblNewIARU.Visible = false;
			lblNewIOTA.Visible = false;
			lblNewITUZ.Visible = false;
			lblNewLightHouse.Visible = false;
			lblNewOther2.Visible = false;
			lblNewOther3.Visible = false;
			lblNewOther4.Visible = false;
			lblNewOther5.Visible = false;
			lblNewOther6.Visible = false;
			lblNewOther7.Visible = false;
			lblNewOther8.Visible = false;
			lblNewPrefix.Visible = false;
			lblNewQTHGroup.Visible = false;
			lblNewSatName.Visible = false;
			lblNewSec.Visible = false;
			lblNewSPC.Visible = false;
			lblNewSPCNum.Visible = false;
		}

		private void txtEntryCall_TextChanged(object sender, EventArgs e)
		{
			// CW.CallField gets the text before trimming. Assigning the trimmed text fires
			// TextChanged again when it differs, and that second pass stores the trimmed value.
			CW.CallField = txtEntryCall.Text;
			txtEntryCall.Text = txtEntryCall.Text.Trim();
			// An empty call clears every field derived from it and resets the bearing, miles and
			// continent labels to their bare captions.
			if (txtEntryCall.Text.Length == 0)
			{
				txtEntryContinent.Text = "";
				txtEntryCountryWorked.Text = "";
				txtEntryCQZone.Text = "";
				txtEntryITUz.Text = "";
				txtEntryPrefix.Text = "";
				lblFormBearing.Text = "Bearing: ";
				lblFormMiles.Text = "Miles: ";
				lblFormContinent.Text = "Cont: ";
			}
			else
			{
				GetInfoFromCall.GetInfoMainForm(txtEntryCall.Text, txtEntryContinent, txtEntryCountryWorked, txtEntryCQZone, txtEntryITUz, txtEntryPrefix, lblFormBearing, lblFormMiles, false, true);
				lblFormContinent.Text = "Cont: " + txtEntryContinent.Text;
				// The warning is cleared first so it disappears once the call is shorter than 4
				// characters. At length 3 it is set again if still applicable.
				if (txtEntryCall.TextLength < 4 && lblDialogue.Text == "The second or third character isn't numeric!")
				{
					lblDialogue.Text = "";
				}
				// A three-character call beeps when neither the second nor the third character is
				// a digit or "/". For example, "ABC" beeps, while "K1A" and "W/A" do not.
				if (txtEntryCall.TextLength == 3)
				{
					int result = 0;
					bool secondIsDigit = int.TryParse(txtEntryCall.Text.Substring(1, 1), out result);
					bool thirdIsDigit = int.TryParse(txtEntryCall.Text.Substring(2, 1), out result);
					if (!secondIsDigit && !thirdIsDigit && txtEntryCall.Text.Substring(1, 1) != "/" && txtEntryCall.Text.Substring(2, 1) != "/")
					{
						SystemSounds.Beep.Play();
						lblDialogue.Text = "The second or third character isn't numeric!";
					}
				}
			}
			// Hides the new-call label on every edit until a later lookup decides again.
			FormFunctions.SetControlVisibility(this, lblNewCall, false);
		}

		/// <summary>
		/// Phone macros are handled by PhoneWaves. The F1 flag is cleared first and set again only
		/// for F1, so it records whether the last key was F1.
		/// </summary>
		private void ProcessPHFKeys(string FKey)
		{
			LastFKeyPressedWasF1ForLoopTracking = false;
			PhoneWaves.ProcessPHFKeys(FKey, this, lblSmallDialogue);
			if (FKey == "F1")
			{
				LastFKeyPressedWasF1ForLoopTracking = true;
			}
		}

		private void ProcessCWFKeys(string FKey)
		{
			// Keying option 0 turns all CW function keys off. Options below 3 use a serial port
			// that is opened on the first F-key press if a port name is set. Options 3 and 4 send
			// without that port.
			if (CW.KeyingOption > 0)
			{
				LastFKeyPressedWasF1ForLoopTracking = false;
				if (FKey == "F1" || FKey == "F2" || FKey == "F3" || FKey == "F4" || FKey == "F5" || FKey == "F6" || FKey == "F7" || FKey == "F8" || FKey == "F9" || FKey == "F10" || FKey == "F11" || FKey == "F12")
				{
					if (!CW.comPort.IsOpen && CW.comPortName != null && CW.KeyingOption < 3)
					{
						CW.OpenPort();
					}
				}
				if (CW.comPort.IsOpen || CW.KeyingOption == 3 || CW.KeyingOption == 4)
				{
					// F1 turns on repeat. Under Winkey it starts completion tracking and polls
					// Winkey status every 1000 ms.
					if (FKey == "F1")
					{
						CW.RepeatOn = true;
						CW.SendBuffer(CW.F1String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F1String);
							Winkey.StartTimerForCompleteNotification();
							tmrWinkeyStatus.Interval = 1000;
							tmrWinkeyStatus.Enabled = true;
							LastFKeyPressedWasF1ForLoopTracking = true;
						}
					}
					if (FKey == "F2")
					{
						CW.SendBuffer(CW.F2String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F2String);
						}
					}
					if (FKey == "F3")
					{
						CW.SendBuffer(CW.F3String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F3String);
						}
					}
					if (FKey == "F4")
					{
						CW.SendBuffer(CW.F4String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F4String);
						}
					}
					if (FKey == "F5")
					{
						CW.SendBuffer(CW.F5String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F5String);
						}
					}
					if (FKey == "F6")
					{
						CW.SendBuffer(CW.F6String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F6String);
						}
					}
					if (FKey == "F7")
					{
						CW.SendBuffer(CW.F7String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F7String);
						}
					}
					if (FKey == "F8")
					{
						CW.SendBuffer(CW.F8String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F8String);
						}
					}
					if (FKey == "F9")
					{
						CW.SendBuffer(CW.F9String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F9String);
						}
					}
					if (FKey == "F10")
					{
						CW.SendBuffer(CW.F10String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F10String);
						}
					}
					if (FKey == "F11")
					{
						CW.SendBuffer(CW.F11String, lblSmallDialogue);
						if (CW.KeyingOption == 3)
						{
							CheckForWinkeyEntryCharacter(CW.F11String);
						}
					}
					// F12 toggles keyboard CW, in which Form1_KeyPress sends typed characters as
					// Morse.
					if (FKey == "F12")
					{
						if (CW.keyboardSending)
						{
							CW.keyboardSending = false;
							lblSmallDialogue.Visible = false;
						}
						else
						{
							CW.keyboardSending = true;
							lblSmallDialogue.Text = "Press F12 to exit keyboard CW.";
							lblSmallDialogue.Visible = true;
						}
					}
					// Up and Down change speed by 1 WPM and show the new rate. They also set the
					// F1 flag, so a running F1 repeat is still treated as current.
					if (FKey == "Down")
					{
						CW.CWSpeedSlower(1);
						lblSmallDialogue.Text = "WPM = " + CW.WordsPerMinute.ToString();
						lblSmallDialogue.Visible = true;
						LastFKeyPressedWasF1ForLoopTracking = true;
					}
					if (FKey == "Up")
					{
						CW.CWSpeedFaster(1);
						lblSmallDialogue.Text = "WPM = " + CW.WordsPerMinute.ToString();
						lblSmallDialogue.Visible = true;
						LastFKeyPressedWasF1ForLoopTracking = true;
					}
				}
			}
		}

		/// <summary>
		/// Under Winkey (option 3), a "!" anywhere in a macro string logs the contact right after
		/// the macro is sent.
		/// </summary>
		private void CheckForWinkeyEntryCharacter(string s)
		{
			if (CW.KeyingOption == 3 && s.IndexOf("!") > -1)
			{
				LogTheContact();
			}
		}
	}
}
