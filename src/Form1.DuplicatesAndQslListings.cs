/*
 * Handles many of the main window's menu and button events: flipping option flags and syncing
 * their check marks, resetting or loading the configuration with a forced exit, bulk editing,
 * posting the last logged contact as a DX spot, and opening auxiliary windows. The duplicate
 * search and the QSL or contest searches read QSOList.QSOlist and fill QSOListTemp.QSOlistTemp.
 * That same temp list is what listView1_RetrieveVirtualItem reads whenever the virtual list view
 * asks for a row. Both searches pause fileTimer while they run, sort their results in descending
 * order and pass the result count to MainWorker.ListCallsInTempList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region Window Main Menu functions

        private void saveCurrentConfigurationToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
		}

		private void loadConfigurationToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			// As on a reset, the program is closed down only once a file was chosen (Cancel leaves
			// it running), and ends only after CloseForm1Routine, whose DoEvents would take the
			// quit message of an earlier Application.Exit under Mono.
			if (MainWorker.SelectNewEntryFieldLayoutPath())
			{
				// The shutdown order matches the reset handler: the close routine runs first, then
				// the form is disposed, and only then does the application exit.
				CloseForm1Routine();
				Dispose();
				Application.Exit();
			}
		}

		private void customizeYourConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			editFieldsDisplayedPositionAndTabOrderToolStripMenuItem_Click(sender, e);
		}

		private void resetToOriginalSettingsToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			// Nothing is changed unless the user answers Yes; answering No leaves every setting
			// untouched.
			if (MessageBox.Show("Are you sure?", "Are you sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
			{ 
				// A zero percentage is written into the settings saved below, in place of the
				// current main list size.
				Variables.MainListSizePercentage = 0d;

				// The custom field layout file is deleted only if it exists. Clearing the layout
				// path next stops the saved settings from pointing at a layout that was just
				// removed.
				if (ApplicationPath.FileExists(MainWorker.userPathSettings + "\\CustomFieldsDisplayed.xml"))
				{
					ApplicationPath.DeleteFile(MainWorker.userPathSettings + "\\CustomFieldsDisplayed.xml");
				}
				Variables.EntryFieldLayoutPath = "";

				// This save must run before the program closes, or the cleared values would not
				// persist into the next start.
				MainWorker.SaveSettings("");

				System.Windows.Forms.MessageBox.Show("To complete the reset process, AC Log must be closed and restarted.  It is highly recommended that you complete the process at this time.", "Please Close and Restart to Complete Reset", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

//requires restart since list is recreated at startup, mostly to ensure that position of the list is recreated correctly after map has been opened (i.e., list is bigger, but this is therefore not the default size)
				CloseForm1Routine();
				Dispose();
				Application.Exit();
			}
		}

		private void bulkEditToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			// Bulk edit is refused while a progress bar is showing or accessingDatabase is set, so
			// it never overlaps another long operation on the log.
			if (progressBar1.Visible || accessingDatabase)
			{
				System.Media.SystemSounds.Beep.Play();
				lblDialogue.Text = "Please wait for the current process to complete.";
				return;
			}
			// With TCP network logging active, the handler stops and asks the user to switch to
			// the file share option first.
			if (NetworkLogging.TCPNetworkLogging)
			{
				System.Windows.Forms.MessageBox.Show("Please click Settings > Network and select the File Share option before proceeding.", "Please Use File Share Networking for This Function.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
				return;
			}
			// fileTimer stays off for the whole edit so it does not react to the log being
			// rewritten. It is switched back on only after the list has been reloaded.
			fileTimer.Enabled = false;
			// A backup is taken before the dialog opens, so the log as it was before the bulk edit
			// is kept.
			Backup.BackupNow();
			// The dialog changes the records selected in the list.
			SearchACLog.PopulateSearchKeyList(listView1);
			frmBulkEdit frmBulkEdit1 = new frmBulkEdit();
			frmBulkEdit1.ShowDialog();
			lblDialogue.Text = "Reopening log file following bulk edit.  Your log will be ready in just a moment.";
			// DoEvents lets the label repaint before the reload below, which can take a while.
			System.Windows.Forms.Application.DoEvents();

			UpdateScoreLabels();
			MainWorker.ListCallsInMainList(this, listView1, -1);
			UpdateCountLabel();
			fileTimer.Enabled = true;
			txtEntryCall.Focus();
			// Once the list has been rebuilt, the edit/delete file is written for the user file
			// path.
			MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
			lblDialogue.Text = "";
		}

		private void resetAllSupportFormsToDefaultSizeAndLocationToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			MainWorker.ResetSupportFormSizeAndLocationToDefault();
		}


		private void hamdbFreeUSACanadaAndSomeOtherCountriesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Flips the flag and then copies it to the menu check mark, so the two always agree.
			if (!Hamdb.HamdbEnabled)
			{
				Hamdb.HamdbEnabled = true;
			}
			else
			{
				Hamdb.HamdbEnabled = false;
			}
			hamdbFreeUSACanadaAndSomeOtherCountriesToolStripMenuItem.Checked = Hamdb.HamdbEnabled;

			if (Hamdb.HamdbEnabled)
			{
				// Turning Hamdb on calls CallbookOptionsSetFalse with "Hamdb", which turns off the
				// other callbook choices. Turning it off leaves the other choices alone.
				CallbookOptionsSetFalse("Hamdb");
			}
		}

		private void coloniesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SpecialEventFormDisplay("13 Colonies", MainWorker.userPathSettings + "\\13Colonies.txt");
		}
		private void route66ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SpecialEventFormDisplay("Route 66", MainWorker.userPathSettings + "\\Route66.txt");
		}
		/// <summary>
		/// Shared by the 13 Colonies and Route 66 items; the title and the settings file are the
		/// only differences between them.
		/// </summary>
		private void SpecialEventFormDisplay(string title, string configFile)
		{
			// The single MainWorker.DisplayingRoute66 flag covers both events, so while either
			// window is open, neither menu item opens another. The call field still gets focus.
			if (MainWorker.DisplayingRoute66 == false)
			{
				// Owner is set to this form, and the window is shown modeless so logging can go on
				// behind it.
				new frmRoute66(txtEntryCall, title, configFile) { Owner = this }.Show();
				MainWorker.DisplayingRoute66 = true;
			}
			txtEntryCall.Focus();
		}

		private void digitalDecodesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The decode window is handed the entry controls themselves, not their values, so it
			// can fill the QSO entry fields directly.
			new frmDisplayDecodes(txtEntryCall, txtEntryFrequency, txtEntryDate, txtEntryTimeOn, txtEntryBand, txtEntryMode, txtEntryNameR, txtEntryComments, txtEntryState, txtEntryCountyR, txtEntryRSTR, txtEntryRSTS, txtEntryGrid) { Owner = this }.Show();
			txtEntryCall.Focus();
		}

		private void lookupUSAStatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (DXFiltering.DisplayUSAStatesDXSpots == true)
			{
				DXFiltering.DisplayUSAStatesDXSpots = false;
			}
			else
			{
				DXFiltering.DisplayUSAStatesDXSpots = true;
			}
			// The flag is flipped first, so DisplayUSAStatesDXSpotsMenuClick sees the new value.
			DXFiltering.DisplayUSAStatesDXSpotsMenuClick();
			lookupUSAStatesToolStripMenuItem.Checked = DXFiltering.DisplayUSAStatesDXSpots;
			txtEntryCall.Focus();
		}

		private void btnSpotLast_MouseClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Only does anything while mcge is not enabled. It posts the most recent QSO in
		/// QSOList.QSOlist as a DX spot over the telnet connection. A left click sends the default
		/// comment; a right click asks for one first.
		/// </summary>
		private void btnSpotLast_MouseDown(object sender, MouseEventArgs e)
		{
			if (mcge.Enabled == false)
			{
				if (MainWorker.telnetWorker.TelnetEnabled() && QSOList.QSOlist.Count > 0)
				{
					string loggedcall = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall;

					double loggedfrequency = 0d;
					// The stored frequency is read and multiplied by 1000, giving kilohertz. For
					// example, "14.074" becomes 14074. Text that cannot be parsed leaves 0.
					double.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency, out loggedfrequency);
					loggedfrequency *= 1000;

					// With no usable stored frequency, the user is asked for one. The entered
					// value is taken as kilohertz already, so it is not multiplied.
					if (loggedfrequency == 0)
					{
						string entry = "";
						System.Media.SystemSounds.Beep.Play();
						InputBox.Display("Frequency Required to Post DX Spot", "Please enter the DX Spot Frequency in Kilohertz.", ref entry);
						double.TryParse(entry, out loggedfrequency);
					}

					// A value of zero or below, including an empty or unreadable entry, sends
					// nothing.
					if (loggedfrequency > 0)
					{
						string comment = "";
						if (e.Button == MouseButtons.Right)
						{
							InputBox.Display("Please enter a short comment.", "Please enter a short comment.", ref comment);

						}

						// An empty comment is replaced by MainWorker.AdditionalSpotLastText(). A
						// typed comment gets a leading space so it is separated from the call.
						if (comment.Length == 0)
						{
							comment = MainWorker.AdditionalSpotLastText();
						}
						else
						{
							comment = " " + comment;
						}

						// The line has the form "DX <kHz with one decimal> <call><comment>" and
						// ends with CR LF. For 14074 the frequency part is "14074.0", passed
						// through the comma-decimal helper first.
						string dxSpot = "DX " + StringFunctions.CheckAndReformatForCommaInsteadOfDecimal(loggedfrequency.ToString("f1")) + " " + loggedcall + comment + "\r\n";

						MainWorker.telnetWorker.TelnetWrite(dxSpot);
					}
				}
				else
				{
					// No spot and no message when telnet is enabled but the log is empty. The
					// message appears only when telnet is off.
					if (!MainWorker.telnetWorker.TelnetEnabled())
					{
						MessageBox.Show("Please First Enable DX spotting by clicking Settings > DX Spotting > Configure.", "Please first enable DX Spotting", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
				txtEntryCall.Focus();
			}
		}

		private void playAudioAlertWhenMyCallIsSpottedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (Variables.PlayAudioAlertWhenMyCallSpotted == true)
			{
				Variables.PlayAudioAlertWhenMyCallSpotted = false;
			}
			else
			{
				Variables.PlayAudioAlertWhenMyCallSpotted = true;
			}
			playAudioAlertWhenMyCallIsSpottedToolStripMenuItem.Checked = Variables.PlayAudioAlertWhenMyCallSpotted;
		}

		private void gridsCheckFirst4DigitsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			lblDialogue.Text = "Searching for QSOs with unconfirmed 4 digit grids based on your Settings > New Contact && QSL Alert selection.";
			// The false argument selects the 4-digit grid check; the 6-digit handler below passes
			// true.
			SearchACLog.ListQSOsWithUnconfirmedGrids(listView1, lblDialogue, false);
			// The cursor is restored right after the search, because the search runs on the UI
			// thread and blocks it.
			this.Cursor = Cursors.Default;
			UpdateCountLabel();
			txtEntryCall.Focus();
		}

		private void gridsCheck6DigitsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			lblDialogue.Text = "Searching for QSOs with unconfirmed 6 digit grids based on your Settings > New Contact && QSL Alert selection.";
			SearchACLog.ListQSOsWithUnconfirmedGrids(listView1, lblDialogue, true);
			this.Cursor = Cursors.Default;
			UpdateCountLabel();
			txtEntryCall.Focus();
		}

		private void displayLocalTimeIn24HourFormatToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (Variables.DisplayLocalTime24Hours == false)
			{
				Variables.DisplayLocalTime24Hours = true;
			}
			else
			{
				Variables.DisplayLocalTime24Hours = false;
			}
			displayLocalTimeIn24HourFormatToolStripMenuItem.Checked = Variables.DisplayLocalTime24Hours;
			// The clocks are redrawn at once so the new 12/24 hour format appears without waiting
			// for the next tick.
			UpdateClocks();
		}

		private void txtEntryBand_SelectedIndexChanged(object sender, EventArgs e)
		{
		}


		/// <summary>
		/// Every text change reapplies the dark colors to the dialogue label while dark mode is on.
		/// </summary>
		private void lblDialogue_TextChanged(object sender, EventArgs e)
		{
			if (Variables.DarkModeEnabled == true)
			{
				FormFunctions.SetNewControlColor(this, lblDialogue, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Black);
			}
		}

		private void resetColorsToLightThemeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Colors are reset only if the user confirms the reset prompt.
			if (DarkMode.VerifyResetMessage(lblDialogue))
			{
				DarkMode.ResetLightThemeColors();
				// AssignColors runs after the theme reset so the newly reset colors are applied to
				// the form.
				AssignColors(false);
				//Changes the color of the foreground of the entry fields
				ColorSectionsWorkedOnLoad();
			}
		}

		private void resetColorsToDarkThemeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (DarkMode.VerifyResetMessage(lblDialogue))
			{
				// Same steps as the light theme reset, but loading the dark theme defaults.
				DarkMode.ResetDarkThemeColors();
				AssignColors(false);
				//Changes the color of the foreground of the entry fields
				ColorSectionsWorkedOnLoad();
			}
		}

		/// <summary>
		/// Returns true when the two date-time strings are within SecondsWindow seconds of each
		/// other, in either direction. Example with a 300 second window: "2020/05/01 12:00:00"
		/// against "2020/05/01 12:04:30" is -270 seconds apart, inside -300..300, so true. Strings
		/// are parsed with DateTime.TryParse under the current culture.
		/// </summary>
		bool DateTimeCompareSeconds(string date1, string date2, int SecondsWindow)
		{
			try
			{
				// These starting values are always overwritten by the TryParse calls below.
				DateTime time1 = Convert.ToDateTime("1099/01/01");
				DateTime time2 = Convert.ToDateTime("2199/01/01");

				// A date that does not read matches nothing.
				if (!DateTime.TryParse(date1, out time1) || !DateTime.TryParse(date2, out time2))
				{
					return false;
				}

				// The difference is signed, which is why the check below tests both +SecondsWindow
				// and -SecondsWindow.
				double secondsApart = time1.Subtract(time2).TotalSeconds;

				if (secondsApart <= SecondsWindow && secondsApart >= SecondsWindow * -1.0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}


		/// <summary>
		/// Lists records that match each other by call, time window, band and mode, where each test
		/// can be turned off in the dialog. Matching records are collected into the temp list and
		/// shown in the main list. Any exception is swallowed.
		/// </summary>
		private void duplicatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				frmListDuplicates frmListDuplicates1 = new frmListDuplicates();
				frmListDuplicates1.ShowDialog();

				bool compareCall = frmListDuplicates1.call;
				bool compareTime = frmListDuplicates1.dateTime;
				bool compareBand = frmListDuplicates1.band;
				bool compareMode = frmListDuplicates1.mode;

				// The dialog gives the window in minutes and DateTimeCompareSeconds expects
				// seconds; 5 minutes becomes 300.
				int timeWindow = frmListDuplicates1.timeWindow * 60;

				//Since we are bypassing the TimerFileWatcher due to our File encryption function, lets disable the Timer to prevent false and misleading file Modified messages
				fileTimer.Enabled = false;

				// The temp list both collects the results and feeds the list view, so it is
				// emptied before the search.
				QSOListTemp.QSOlistTemp.Clear();
				MainWorker.ListCallsInTempList(listView1, 20);

				this.Cursor = Cursors.WaitCursor;
				Application.DoEvents();

				List<VariablesQSORecord> newList = new List<VariablesQSORecord>();

				newList = QSOList.QSOlist;
				// OrderBy...ToList builds a new sorted list, so QSOList.QSOlist keeps its order.
				// Clearing newList at the end also leaves the log untouched.
				newList = newList.OrderBy(x => x.fldCall).ToList();

				lblDialogue.Text = "Searching log for duplicates...";
				Application.DoEvents();

				progressBar1.Maximum = newList.Count;
				progressBar1.Visible = true;
				int i = 0;

				// Each record p is compared with every record after it. A record already collected
				// as a match is not used as a master again.
				for (int p = 0; p < newList.Count; p++)
				{
					bool masterWritten = false;
					VariablesQSORecord masterItem = newList[p];

					if (!(QSOListTemp.QSOlistTemp.Contains(masterItem)))
					{
						for (int j = p + 1; j < newList.Count; j++)
						{
							// When calls are compared, the list is sorted by call, so the first
							// different call means no later record can match; the else branch
							// breaks out of the inner loop there. When calls are not compared,
							// every later record is checked.
							if (newList[p].fldCall == newList[j].fldCall || (compareCall == false))
							{
								if ((compareTime == false || DateTimeCompareSeconds(newList[p].fldDateStr + " " + newList[p].fldTimeOnStr, newList[j].fldDateStr + " " + newList[j].fldTimeOnStr, timeWindow)) && (newList[p].fldBand == newList[j].fldBand || (compareBand == false)) && (newList[p].fldMode == newList[j].fldMode || (compareMode == false)))
								{
									VariablesQSORecord item = newList[j];

									// The master record goes in once, just before its first match,
									// so a record with no match is never listed.
									if (masterWritten == false && !(QSOListTemp.QSOlistTemp.Contains(masterItem)))
									{
										QSOListTemp.QSOlistTemp.Add(masterItem);
										masterWritten = true;
									}

									// The Contains checks stop a record that matches several
									// masters from being listed twice.
									if (!(QSOListTemp.QSOlistTemp.Contains(item)))
									{
										QSOListTemp.QSOlistTemp.Add(item);
									}

								}

							}
							else if (compareCall)
							{
								break;
							}
						}
					}
					i += 1;
					progressBar1.Value = i;
				}


				lblDialogue.Text = "Preparing to display duplicate records list...";
				Application.DoEvents();

				// The sort is descending, and the view reads the list from the end. So on screen
				// the rows come out ascending by call, then by date, time, mode and band.
				QSOListTemp.QSOlistTemp = QSOListTemp.QSOlistTemp.OrderByDescending(x => x.fldCall).ThenByDescending(x => x.fldDateStr).ThenByDescending(x => x.fldTimeOnStr).ThenByDescending(x => x.fldMode).ThenByDescending(x => x.fldBand).ToList();

				MainWorker.ListCallsInTempList(listView1, QSOListTemp.QSOlistTemp.Count);
				UpdateCountLabel();
				lblDialogue.Text = "Duplicate search complete. ";
				progressBar1.Visible = false;
				this.Cursor = Cursors.Arrow;

				MessageBox.Show("DO NOT DELETE ALL LISTED RECORDS!\r\n\r\nBoth the original record AND its matches are listed.  If you choose to delete any records, be very careful to not delete all iterations of the match.\r\n\r\nYou can choose specific records for deletion by holding Ctrl and multi selecting with your mouse.", "Delete With Extreme Care!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

				newList.Clear();
				txtEntryCall.Focus();
				fileTimer.Enabled = true;

			}
			catch { }

		}

		private void solarTerminatorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new SolarTerminatorForm(this);
		}

		/// <summary>
		/// Supplies one row on demand for the virtual listView1, built from
		/// QSOListTemp.QSOlistTemp. The order of the strings below must match the list view's
		/// column order.
		/// </summary>
		private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			System.Collections.Generic.List<VariablesQSORecord> listedRecords = QSOListTemp.QSOlistTemp;

			if (e.ItemIndex < 0 || e.ItemIndex >= listedRecords.Count)
			{
				// If there is an invalid item index, just return an empty list view item
				// object to prevent an exception being raised (because we never want one)
				// and resize the virtual list down to zero items.
				// This shouldn't happen, so there's probably a bug after a change elsewhere.
				e.Item = new ListViewItem();  // empty
				// An out-of-range request resets the virtual size to zero, so the view stops
				// asking for rows that do not exist.
				listView1.VirtualListSize = 0;
				return;
			}


			// The ListView will request items in reverse order from the list, because new items
			// are added at the bottom of the list but ListViews show the newest at the top.
			int reverseIndex = listedRecords.Count - e.ItemIndex - 1;

			// timeEntry is reused for both time fields. A time that cannot be parsed shows as an
			// empty string, not as this placeholder date.
			DateTime timeEntry = Convert.ToDateTime("1099/01/01");

			bool timeOnSuccess = false;
			timeOnSuccess = DateTime.TryParse(listedRecords[reverseIndex].fldTimeOnStr, out timeEntry);

			string timeOn = "";
			if (timeOnSuccess)
			{
				timeOn = timeEntry.ToString("HH:mm");
			}

			bool timeOffSuccess = false;
			timeOffSuccess = DateTime.TryParse(listedRecords[reverseIndex].fldTimeOffStr, out timeEntry);

			string timeOff = "";
			if (timeOffSuccess)
			{
				timeOff = timeEntry.ToString("HH:mm");
			}


			// The date column joins the user-formatted date with the HH:mm time on, separated by
			// two spaces. Points and the primary key are turned into strings.
			ListViewItem newItem = new ListViewItem(new string[] {listedRecords[reverseIndex].fldPrimaryKey.ToString(),
																listedRecords[reverseIndex].fldAge,
																listedRecords[reverseIndex].fldARCI,
																listedRecords[reverseIndex].fldBand,
																listedRecords[reverseIndex].fldCall,
																listedRecords[reverseIndex].fldCategory,
																listedRecords[reverseIndex].fldCheck,
																listedRecords[reverseIndex].fldClass,
																listedRecords[reverseIndex].fldComments,
																listedRecords[reverseIndex].fldComputerName,
																listedRecords[reverseIndex].fldContestID,
																listedRecords[reverseIndex].fldContinent,
																listedRecords[reverseIndex].fldCountryDXCC,
																listedRecords[reverseIndex].fldCountryWorked,
																listedRecords[reverseIndex].fldCountyR,
																listedRecords[reverseIndex].fldCountyS,
																listedRecords[reverseIndex].fldCQZone,
																StringFunctions.DateSlashEnsure(MainWorker.DateFormatForUserOption(listedRecords[reverseIndex].fldDateStr)) + "  " + timeOn,
																listedRecords[reverseIndex].fldFists,
																MainWorker.FormatFrequencyString(listedRecords[reverseIndex].fldFrequency),
																listedRecords[reverseIndex].fldFuture1,
																listedRecords[reverseIndex].fldFuture2,
																listedRecords[reverseIndex].fldGridR,
																listedRecords[reverseIndex].fldGridS,
																listedRecords[reverseIndex].fldIARUZone,
																listedRecords[reverseIndex].fldInitials,
																listedRecords[reverseIndex].fldIOTA,
																listedRecords[reverseIndex].fldITUZone,
																listedRecords[reverseIndex].fldLightHouse,
																listedRecords[reverseIndex].fldMode,
																listedRecords[reverseIndex].fldModeContest,
																listedRecords[reverseIndex].fldNameR,
																listedRecords[reverseIndex].fldNameS,
																listedRecords[reverseIndex].fldOperator,
																listedRecords[reverseIndex].fldOther1,
																listedRecords[reverseIndex].fldOther2,
																listedRecords[reverseIndex].fldOther3,
																listedRecords[reverseIndex].fldOther4,
																listedRecords[reverseIndex].fldOther5,
																listedRecords[reverseIndex].fldOther6,
																listedRecords[reverseIndex].fldOther7,
																listedRecords[reverseIndex].fldOther8,
																listedRecords[reverseIndex].fldPoints.ToString(),
																listedRecords[reverseIndex].fldPower,
																listedRecords[reverseIndex].fldPrecedence,
																listedRecords[reverseIndex].fldPrefix,
																listedRecords[reverseIndex].fldPropMode,
																listedRecords[reverseIndex].fldQSLConfByR,
																listedRecords[reverseIndex].fldQSLConfByS,
																listedRecords[reverseIndex].fldQSLR,
																listedRecords[reverseIndex].fldQSLS,
																listedRecords[reverseIndex].fldQTHGroup,
																listedRecords[reverseIndex].fldRstR,
																listedRecords[reverseIndex].fldRstS,
																listedRecords[reverseIndex].fldSatName,
																listedRecords[reverseIndex].fldSection,
																listedRecords[reverseIndex].fldSerialNoR,
																listedRecords[reverseIndex].fldSerialNoS,
																listedRecords[reverseIndex].fldSPC,
																listedRecords[reverseIndex].fldSPCNum,
																listedRecords[reverseIndex].fldState,
																listedRecords[reverseIndex].fldStation,
																listedRecords[reverseIndex].fldTenTen,
																timeOff,
																listedRecords[reverseIndex].fldTransmitterID
																});




			// The checks run in order. Sent-only, received-only and both-confirmed each set their
			// own color, and any other combination keeps the default fore color.
			if (Variables.UseQSOStatusColors)
			{
				if (listedRecords[reverseIndex].fldQSLS == "Y" && listedRecords[reverseIndex].fldQSLR == "N")
				{
					newItem.ForeColor = Variables.ConfirmedSentColor;
				}

				if (listedRecords[reverseIndex].fldQSLR == "Y" && listedRecords[reverseIndex].fldQSLS == "N")
				{
					newItem.ForeColor = Variables.ConfirmedReceivedColor;
				}

				if (listedRecords[reverseIndex].fldQSLR == "Y" && listedRecords[reverseIndex].fldQSLS == "Y")
				{
					newItem.ForeColor = Variables.ConfirmedSentAndReceivedColor;
				}
			}

			// Alternating colors apply only when the two back colors differ. They are keyed to the
			// even reverseIndex, the record's position in the list, not its row on screen.
			if (Variables.AlternateMainListBackcolorWithDefault && Variables.MainListBackcolor != Variables.MainListAlternatingBackcolor && (reverseIndex % 2 == 0))
			{
				newItem.BackColor = Variables.MainListAlternatingBackcolor;
			}

			e.Item = newItem;
		}

		private void listView1_Leave(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Fills the temp list from QSOList.QSOlist by one filter chosen by option. 0: QSL sent not
		/// Y. 1: sent Y. 2: received not Y. 3: received Y. 4: neither is Y. 5: both are Y. 6:
		/// received Y and sent not Y. 7: sent Y and received not Y. 8: contest ID matches
		/// ContestID. Any other value lists nothing.
		/// </summary>
		private void ListQSOsUnconfirmedConfirmed(byte option, string ContestID = "")
		{
			try
			{
				//Since we are bypassing the TimerFileWatcher due to our File encryption function, lets disable the Timer to prevent false and misleading file Modified messages
				fileTimer.Enabled = false;
				lblDialogue.Text = "";

				QSOListTemp.QSOlistTemp.Clear();
				MainWorker.ListCallsInTempList(listView1, 20);

				for (int i = 0; i <= QSOList.QSOlist.Count - 1; i++)
				{
					// "Not Y" comparisons also take in empty or null QSL fields, so records never
					// marked count as unconfirmed.
					if (option == 0 && (QSOList.QSOlist[i].fldQSLS != "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 1 && (QSOList.QSOlist[i].fldQSLS == "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 2 && (QSOList.QSOlist[i].fldQSLR != "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 3 && (QSOList.QSOlist[i].fldQSLR == "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 4 && (QSOList.QSOlist[i].fldQSLR != "Y") && (QSOList.QSOlist[i].fldQSLS != "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 5 && (QSOList.QSOlist[i].fldQSLR == "Y") && (QSOList.QSOlist[i].fldQSLS == "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 6 && (QSOList.QSOlist[i].fldQSLR == "Y") && (QSOList.QSOlist[i].fldQSLS != "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 7 && (QSOList.QSOlist[i].fldQSLR != "Y") && (QSOList.QSOlist[i].fldQSLS == "Y"))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
					else if (option == 8 && ((QSOList.QSOlist[i].fldContestID ?? "").ToUpper() == ContestID))
					{
						QSOListTemp.QSOlistTemp.Add(QSOList.QSOlist[i]);
					}
				}

				QSOListTemp.QSOlistTemp = QSOListTemp.QSOlistTemp.OrderByDescending(x => x.fldCall).ThenByDescending(x => x.fldDateStr).ThenByDescending(x => x.fldTimeOnStr).ThenByDescending(x => x.fldMode).ThenByDescending(x => x.fldBand).ToList();

				MainWorker.ListCallsInTempList(listView1, QSOListTemp.QSOlistTemp.Count);
				UpdateCountLabel();
				lblDialogue.Text = "Search Complete!";

				fileTimer.Enabled = true;
				txtEntryCall.Focus();
			}
			catch (Exception ex)
			{
				// If something fails, fileTimer is switched back on before the error is shown, so
				// file watching resumes.
				fileTimer.Enabled = true;
				MessageBox.Show(ex.Message, "Error Listing QSOs", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void allQSOsUnconfirmedSentToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(0);
		}

		private void allQSOsConfirmedSenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(1);
		}

		private void allQSOsUnconfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(2);
		}

		private void allQSOsConfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(3);
		}

		private void allQSOsUnconfirmedSentAndUnconfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(4);
		}

		private void allQSOsConfirmedSentAndConfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(5);

		}

		private void allQSOsUnconfirmedSentAndConfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(6);
		}

		private void allQSOsConfirmedSentAndUnconfirmedReceivedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListQSOsUnconfirmedConfirmed(7);
		}

		private void qSOsByContestIDToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string entry = "";
			System.Media.SystemSounds.Beep.Play();
			InputBox.Display("Please Enter the Contest ID", "Please enter the contest ID that you wish to search for.", ref entry);
			// Cancelling or leaving the box empty skips the search. The entry is upper-cased to
			// match the comparison inside the search.
			if (entry.Length > 0)
			{
				ListQSOsUnconfirmedConfirmed(8, entry.ToUpper());
			}
		}

		private void askJulietChatbotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new Juliet(this);
		}

		/// <summary>
		/// Public flag read by bulkEditToolStripMenuItem_Click to refuse a bulk edit while it is
		/// set.
		/// </summary>
		public bool accessingDatabase = false;
		private void thirdPartyAcknowledgementsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new ThirdPartyAcknowledgementsForm(this);
		}

		private void spotMapToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The stored longitude is negated before it is passed to the map.
			new WorldMap(this, Variables.userLatitude, Variables.userLongitude * -1.0);
		}

		private void qRZLogbookToolStripMenuItem_Click(object sender, EventArgs e)
		{
			QRZLogbookForm();
		}

		private void askBeforeDownloadingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (Variables.AskBeforeDownloadingCountrylist == false)
			{
				Variables.AskBeforeDownloadingCountrylist = true;
			}
			else
			{
				Variables.AskBeforeDownloadingCountrylist = false;
			}
			askBeforeDownloadingToolStripMenuItem.Checked = Variables.AskBeforeDownloadingCountrylist;
		}

		private void downloadNowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			mnuDownloadCountryFiles_Click(sender, e);
		}

		private void wXWarnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Opens the web page with the shell's default handler. Any failure is reported in
				// a message box instead of being thrown.
				System.Diagnostics.Process.Start("https://wxwarn.telvalin.example/");
				txtEntryCall.Focus();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Unable To Open WXWarn", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void amateurExamStudyBuddyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Same launch-and-report pattern as the WXWarn item.
				System.Diagnostics.Process.Start("https://study.telvalin.example/");
				txtEntryCall.Focus();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Unable To Open Amateur Exam Study Buddy", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		#endregion

		/// <summary>
		/// Disposes the designer's component container when disposing managed resources, then lets
		/// the base Form finish the disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}

}
