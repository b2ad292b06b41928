/*
 * Event handlers on the main logging form for CW keying, Winkey, band-map clicks, rig polling and
 * TCP network traffic. The Subscribe methods attach handlers to events on CW, Winkey, DXFiltering,
 * a rig interface and a network object. Cluster lines go through TCPDataHasArrived, which cuts
 * fixed columns into a spot record, adds country data, filters the spot and adds it to the spot
 * list and list view. Network transactions change the shared QSOList and, on the server, the log
 * file, with fileTimer and tmrTCPCheckRequest paused during each change. Rig reports are copied
 * into the entry boxes and the current band and mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Media;

namespace ZalleDor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
		/// <summary>
		/// Attaches the CW-finished, Winkey echo, speed-pot and finished handlers and the band-map
		/// click handler. Each call adds the handlers again, because += does not check for existing
		/// subscriptions, so calling this twice would run every handler twice.
		/// </summary>
		private void SubscribeCWSendingComplete()
		{
			CW.CompletedSending += CompletedSendingCW;
			
			Winkey.CompletedWKSending+=CompletedSendingCWWK;
			Winkey.WKEcho += CharacterSentWK;
			Winkey.WKNewSpeedPot += SpeedWK;

			DXFiltering.CompletedClicking += CompletedBandMapClicking;
		}


		/// <summary>
		/// Routes frequency and mode reports from the given rig interface to SetTextRig.
		/// </summary>
		private void SubscribeRigInterface(RigInterface RFI)
		{
			RFI.FrequencyData += SetTextRig;
		}


		/// <summary>
		/// Routes chat messages, band-overlap notices, relayed DX spots and log transactions from
		/// the network object to the handlers below.
		/// </summary>
		private void SubscribeNetworkBandAndChat(NetworkBandAndChat NBaC)
		{
			NBaC.NewMessage += DisplayNewMessage;
			NBaC.NewBandOverlap += BandOverlapAlert;
			NBaC.NewDXSpot += DXDataFromServer;
			NBaC.NewNetworkTransaction += NetworkTransactionFromServer;
		}

		/// <summary>
		/// Runs when software CW sending finishes: logs a pending contact, then may restart the
		/// repeat loop timer.
		/// </summary>
		private void CompletedSendingCW()
		{
			// The flag is cleared before LogTheContact so a second completion event cannot log the
			// same contact twice.
			if(CW.NeedToEnterContact)
			{
				CW.NeedToEnterContact=false;
				LogTheContact();
			}

			// Repeat restarts only when repeat is on, the delay is positive and the keying option
			// is 1 or 2; any other keying option never restarts the loop timer here.
			if(CW.RepeatOn && CW.RepeatDelay>0 && CW.KeyingOption>0 && CW.KeyingOption<3)
			{
				// RepeatDelay is in seconds and the timer interval is in milliseconds, so a delay
				// of 2.5 becomes 2500.
				LooptimerDelay.Interval=Convert.ToInt32(CW.RepeatDelay*1000);
				
				LooptimerDelay.Enabled=true;
			}
		}

		//  This is the function that is called when the CompletedClicking event
		//  is signaled.

		private void CompletedBandMapClicking()
		{
			// Brings a minimized form back so the values filled in from the band map can be seen.
			if(WindowState==FormWindowState.Minimized)
			{
				WindowState=FormWindowState.Normal;
			}

			// The four entry values are saved because ClearLocalAllEntryTextBoxes wipes every
			// entry box; they are put back only when a call was present.
			string tempCall;
			
			string tempBand;
			
			string tempMode;
			
			string tempFrequency;

			tempCall= txtEntryCall.Text;
			
			tempBand = txtEntryBand.Text;
			
			tempMode = txtEntryMode.Text;
			
			tempFrequency = txtEntryFrequency.Text;

			FormFunctions.SetTextToControl(this,lblDialogue, "", 0, true);
			
			ClearLocalAllEntryTextBoxes();
			
			// With an empty call the boxes stay cleared and no band or mode actions run.
			if(tempCall.Length>0)
			{
				txtEntryCall.Text=tempCall;
				
				// Moves the caret to the end of the restored call.
				txtEntryCall.SelectionStart=txtEntryCall.TextLength;
				
				txtEntryFrequency.Text=tempFrequency;
				
				txtEntryBand.Text=tempBand;
				
				txtEntryMode.Text=tempMode;
				
				// Band and mode menu actions run only after the band and mode boxes hold the
				// restored values.
				mnuBandChangeActions();
				
				mnuBandCheckOnStartup();
				
				mnuModeChangeActions();
				
				mnuModeCheckOnStartup();
				
				// Sends a Tab keystroke to whichever control has focus.
				SendKeys.Send("{tab}");
			}
		}

		//  This function is called when CW is keyed via WK
		//  it displays the CW that's in the Tx strea.
		private void CharacterSentWK(byte letter)
		{
			// Hands each byte echoed by the Winkey to CW.DisplayWinkeyText, which writes it to the
			// small dialogue label.
			CW.DisplayWinkeyText(letter,this, lblSmallDialogue);
		}

		//  This function updates the speed pot.
		private void SpeedWK(byte wpm)
		{
			// The label is rewritten only when the speed changes, so repeated readings of the same
			// pot value, such as 25 giving "WPM = 25", leave it alone.
			if(lblSmallDialogue.Text!="WPM = "+wpm)
			{
				FormFunctions.SetControlVisibility(this,lblSmallDialogue,true);
				FormFunctions.SetTextToControl(this, lblSmallDialogue, "WPM = "+wpm, 0, true);
			}
		}

		//  This function notifies us when sending is complete. 
		private void CompletedSendingCWWK()
		{
			// Same once-only logging as CompletedSendingCW, but the repeat timer is not restarted
			// on the Winkey path.
			if(CW.NeedToEnterContact)
			{
				CW.NeedToEnterContact=false;
				LogTheContact();
			}
		}

		//  This function is called when we need to list calls from the network manager.
		private void ListCallsNetManagerUpdate()
		{
			// fileTimer is paused while the log is reopened; it is re-enabled and
			// accessingDatabase cleared at the end whether or not a reopen was needed.
			fileTimer.Enabled = false;

			if(NetEntryRow.NeedToOpen)
			{
				FormFunctions.SetTextToControl(this,lblDialogue, "Opening " + MainWorker.userPathFile, 0, true);


				// Lets the "Opening" text paint before the blocking file open.
				Application.DoEvents();

				MainWorker.OpenLogFile(MainWorker.userPathFile);

				MainWorker.ListCallsInMainList(this,listView1,-1);

				// Cleared after the list is rebuilt, so later calls do nothing until NeedToOpen is
				// set again.
				NetEntryRow.NeedToOpen=false;

				FormFunctions.SetTextToControl(this,lblDialogue, "Net session update complete!", 0, true);
			}

			fileTimer.Enabled = true;

			accessingDatabase = false;
		}

		//  This function and the next one display messages
		//  from other networked stations to the lblDialogue label.
		private void DisplayNewMessage(string message, string messageTo, string messagefrom)
		{
			
			// Only the message text is shown; the recipient and sender arguments are not used.
			FormFunctions.SetTextToControl(this, lblDialogue, message, 0, true); 
		}


		private void BandOverlapAlert(string messagefrom)
		{
			// The alert text combines the other station with this station's current band, so a
			// change of either gives a new text.
			string AlertMessage="Careful, " + messagefrom + " is also on " + Variables.currentBand + "!";

			// Repeated overlap notices for the same station and band are shown only once, because
			// the last text shown is remembered.
			if(AlertMessage!=LastBandOverlapAlert)
			{
				FormFunctions.SetTextToControl(this, lblDialogue, AlertMessage, 0, true); 
			
				LastBandOverlapAlert=AlertMessage;
			}
		}

		//  Check for DX spots or "To ALL" chat messages coming in from the server
		//  and decifer them.
		public void DXDataFromServer(string t)
		{
			// Spots relayed by the network are used only when DX data source 1 is selected. In
			// TCPDataHasArrived, source 0 passes spots on to other clients, so spots that came from
			// the server are never sent out again.
			if(MainWorker.telnetWorker.TelnetEnabled() && MainWorker.telnetWorker.TelnetDXDataSource()==1)
			{
			    TCPDataHasArrived(t);
			}
		}

		//  Here's the function called when TCP data has arrived.
		public void TCPDataHasArrived(string t)
		{
			// All parsing is inside a try with an empty catch, so a line too short for one of the
			// fixed-column Substring calls is discarded without any message.
			try
			{
				// Any arriving data counts toward keep-alive, including lines that are not spots.
				MainWorker.telnetWorker.ResetKeepAliveCounter();  //  reset keep alive timer
				
				// Lines longer than 69 characters that do not start with "DX" are converted by
				// DXFiltering.ConvertShowDXToDX before the spot test below.
				if(t.Length>69 && t.Substring(0,2).ToUpper()!="DX")
				{
					t=DXFiltering.ConvertShowDXToDX(t);
				}


				
				// Only lines longer than 38 characters that start with "DX" in any case are
				// handled as spots; every other line is ignored after the keep-alive reset.
				if(t.Length>38 && t.Substring(0,2).ToUpper()=="DX")
				{

					// Spots are passed to other clients only while network functions are on and
					// this PC reads its spots from source 0.
					if(NetworkBandAndChat.NetworkFunctionsEnabled && MainWorker.telnetWorker.TelnetDXDataSource()==0)
					{
						NBaC.DistributeDXToOtherClients(t);
					}

					//  This case is for logging from servers or stand-alone. 
					int FoundProperColon=16;

					// The spotter field ends one past the first colon if that colon is within the
					// first 20 characters, otherwise at column 16; for "DX de ABCD:" the colon is
					// at 10, so the boundary is 11.
					int i=t.IndexOf(":");

					if(i>-1 && i<20)
					{
						FoundProperColon=i+1;
					}

					VariablesDXSpotRecordACLog DXSpotRecordWorkAC_Log= new VariablesDXSpotRecordACLog();
					
					// The spotted call is the 13 characters at columns 26 to 38, upper-cased.
					DXSpotRecordWorkAC_Log.dxCall=t.Substring(26,13).ToUpper().Trim();
					
					// Comments are columns 39 to 69, read only when the line reaches column 69.
					if(t.Length>69)
						{DXSpotRecordWorkAC_Log.dxComments=t.Substring(39,31).Trim();}
					
					// A line of 78 or more characters goes through both branches, so the
					// 8-character time replaces the 5-character one.
					if(t.Length>74)
						{DXSpotRecordWorkAC_Log.dxDateTime2=t.Substring(70,5).Trim();}
					
					if(t.Length>77)
						{DXSpotRecordWorkAC_Log.dxDateTime2=t.Substring(70,8).Trim();}

					DXSpotRecordWorkAC_Log.dxDateTimeUTC=DateTime.UtcNow;
					
					double freq=0;

					// The frequency sits between the spotter boundary and column 25 and is in kHz;
					// "14025.0" gives 14025, stored after the next line as "14.0250" MHz.
					freq=StringFunctions.TryParseStringToDouble(t.Substring(FoundProperColon,25-FoundProperColon).Trim());
					
					DXSpotRecordWorkAC_Log.dxFrequency=(freq/1000).ToString("N4");
					
					// With the boundary at 11 this takes columns 6 to 10, so the spotter text
					// keeps its colon; the watch-list text strips it later.
					DXSpotRecordWorkAC_Log.dxFrom=t.Substring(6,FoundProperColon-6).Trim();
					
					// A first prefix from the call alone; a successful country lookup below
					// replaces it.
					DXSpotRecordWorkAC_Log.dxPrefix=CountryList.DeterminePrefix(DXSpotRecordWorkAC_Log.dxCall);

					double Frequency = 0;

					string mode;

					int j, counter;
					// Band and mode are derived from the MHz string just formatted; if it does not
					// parse, both are left blank.
					if(double.TryParse(DXSpotRecordWorkAC_Log.dxFrequency,out Frequency))
					{
						// "SSB" is the default passed to DetermineMode, and USB or LSB results are
						// folded back to "SSB".
						mode="SSB";

						mode=RigInterface.DetermineMode(Frequency,mode,DXFiltering.ReturnSubSegmentModesOnDXSpots);  // attempt to parse the mode from frequency

						if(mode=="USB" || mode=="LSB")
						{
						    mode = "SSB";
						}

						DXSpotRecordWorkAC_Log.dxMode=mode;

						DXSpotRecordWorkAC_Log.dxBand=BandSectionStateLookup.BandFromFrequency(Frequency.ToString());

					}
					else
					{
						DXSpotRecordWorkAC_Log.dxBand="";
						DXSpotRecordWorkAC_Log.dxMode="";
					}

					// search the watchlist to see if there's a match and someone's on the watch list
					// and we need an alert.

					string WatchListHit = "";

					// A non-empty result means the call is on the watch list; the returned text is
					// shown and may be spoken.
					WatchListHit = WatchList.SearchWatchList(DXSpotRecordWorkAC_Log.dxCall);

					if(WatchListHit.Length>0)
					{
					    // For WatchListAudioAlert, 0 beeps and 2 speaks. The needed-spot sound
					    // plays for any value except 1, as long as the telnet setting allows it.
					    if(WatchList.WatchListAudioAlert==0)
						{
							System.Media.SystemSounds.Beep.Play();
						}

						string WatchListDescription = "Watch List Spot!:  " + DXSpotRecordWorkAC_Log.dxCall + "  " +
							    DXSpotRecordWorkAC_Log.dxFrequency + "  " + DXSpotRecordWorkAC_Log.dxMode.Trim() + "  " +
							    WatchListHit.Trim() + "  | de: " + DXSpotRecordWorkAC_Log.dxFrom.Replace(":","").Trim() + "  " + DXSpotRecordWorkAC_Log.dxDateTime2.Trim();
							
						// Watch-list hits are shown in white on black.
						FormFunctions.SetNewControlColor(this,lblDialogue, Color.Black,Color.White);
							
						FormFunctions.SetTextToControl(this,lblDialogue,WatchListDescription,0,true);

						if(MainWorker.telnetWorker.PlayNeededSpotAudio() && WatchList.WatchListAudioAlert!=1)
						{
							MainWorker.PlayNeededSpotSound();
						}

						// Stores the call and description for tmrDisplayWatchListForm and enables
						// that timer through FormFunctions instead of opening a form here.
						if(WatchList.ShowWatchListFormOnDXSpot)
						{
						    ShowWatchListSafeCall=DXSpotRecordWorkAC_Log.dxCall;
						    ShowWatchListSafeDescription=WatchListDescription;

							FormFunctions.SetTimerEnableSafe(this, tmrDisplayWatchListForm, true);
						}

					    if(WatchList.WatchListAudioAlert==2)
						{
						    // Speaks the call, the watch-list text, the band and the mode.
						    SpeakText toSpeak=new SpeakText();
						    toSpeak.SpeakASynchronously(DXSpotRecordWorkAC_Log.dxCall + ", " +WatchListHit + ", " + DXSpotRecordWorkAC_Log.dxBand + ", " + DXSpotRecordWorkAC_Log.dxMode );
						}

					}

					
					// j and counter start at 0 for CountryLookup, which returns the matched index
					// in j; found is read as 1 for a match.
					j=0;
					counter=0;

					byte found=0;
					
					CountryList.CountryLookup(DXSpotRecordWorkAC_Log.dxCall,CountryList.countryPrefix,CountryList.countryCounter,ref j,ref counter,ref found);


					if(found==1)
					{
						// Country name, prefix and continent come from parallel arrays at index j;
						// bearing and distance run from the country's coordinates to the user's
						// and are shown with no decimals.
						DXSpotRecordWorkAC_Log.dxQTH=CountryList.countryName[j];
						DXSpotRecordWorkAC_Log.dxPrefix=CountryList.countryPrefix[j];
						DXSpotRecordWorkAC_Log.dxContinent=CountryList.countryContinent[j];
						DXSpotRecordWorkAC_Log.dxBearing=MainWorker.CalculateBearing(CountryList.countryLatitude[j],
							CountryList.countryLongitude[j],Variables.userLatitude,Variables.userLongitude).ToString("N0");
						
						DXSpotRecordWorkAC_Log.dxDistance=MainWorker.CalculateDistance(CountryList.countryLatitude[j],
							CountryList.countryLongitude[j],Variables.userLatitude,Variables.userLongitude).ToString("N0");

						// check if filtered-out continents

						if(DXSpotRecordWorkAC_Log.dxContinent=="AF" && !MainWorker.telnetWorker.DisplayAF())
						{
							// A spot from a continent whose display is off is dropped here, before
							// the filter and before either list sees it; a continent code other
							// than these six is never dropped by this block.
							return;
						}
						if(DXSpotRecordWorkAC_Log.dxContinent=="AS" && !MainWorker.telnetWorker.DisplayAS())
						{
							return;
						}
						if(DXSpotRecordWorkAC_Log.dxContinent=="EU" && !MainWorker.telnetWorker.DisplayEU())
						{
							return;
						}
						if(DXSpotRecordWorkAC_Log.dxContinent=="NA" && !MainWorker.telnetWorker.DisplayNA())
						{
							return;
						}
						if(DXSpotRecordWorkAC_Log.dxContinent=="OC" && !MainWorker.telnetWorker.DisplayOC())
						{
							return;
						}
						if(DXSpotRecordWorkAC_Log.dxContinent=="SA" && !MainWorker.telnetWorker.DisplaySA())
						{
							return;
						}
						

					}
					else
					{
						// With no country match the prefix is marked with " *" and location fields
						// are blank, so the continent checks are skipped.
						DXSpotRecordWorkAC_Log.dxQTH="";
						DXSpotRecordWorkAC_Log.dxPrefix=CountryList.DeterminePrefix(DXSpotRecordWorkAC_Log.dxCall) + " *";
						DXSpotRecordWorkAC_Log.dxContinent="";
						DXSpotRecordWorkAC_Log.dxBearing="";
						DXSpotRecordWorkAC_Log.dxDistance="";
						
					}

					//  here we're going to check against filters in the dx filtering class

					if(!
							DXFiltering.PassFilter(DXSpotRecordWorkAC_Log.dxDateTimeUTC, DXSpotRecordWorkAC_Log.dxCall, DXSpotRecordWorkAC_Log.dxFrequency,
													DXSpotRecordWorkAC_Log.dxQTH, DXSpotRecordWorkAC_Log.dxStatus, DXSpotRecordWorkAC_Log.dxComments,
													DXSpotRecordWorkAC_Log.dxFrom, DXSpotRecordWorkAC_Log.dxPrefix, DXSpotRecordWorkAC_Log.dxDateTime2,
													DXSpotRecordWorkAC_Log.dxContinent, DXSpotRecordWorkAC_Log.dxBearing, DXSpotRecordWorkAC_Log.dxDistance,
													DXSpotRecordWorkAC_Log.dxCQZone, DXSpotRecordWorkAC_Log.dxITUZone, DXSpotRecordWorkAC_Log.dxBand,
													DXSpotRecordWorkAC_Log.dxMode))

					{
						// A spot rejected by DXFiltering.PassFilter ends here, before the needed
						// check and the lists.
						return;
					}


					// Check NeededSpots  must do this after DXFiltering in case call is on the filter list
					// so as not to duplicate many callsigns in arrays that slows program.
					
					DXSpotRecordWorkAC_Log.dxStatus=NeededSpotCheck(DXSpotRecordWorkAC_Log);

					// For USA spots with state display on, the state found from the call is
					// appended to the QTH; a "Confirmed" status is then replaced by the state's
					// own status for this band and mode.
					if(DXFiltering.DisplayUSAStatesDXSpots && DXSpotRecordWorkAC_Log.dxQTH=="USA")
					{
						string state = DXFiltering.GetStateFromCall(DXSpotRecordWorkAC_Log.dxCall);

						if(state.Length>0)
						{
							DXSpotRecordWorkAC_Log.dxQTH=DXSpotRecordWorkAC_Log.dxQTH + " - " + state;

							if(DXSpotRecordWorkAC_Log.dxStatus=="Confirmed")
							{
								DXSpotRecordWorkAC_Log.dxStatus=DXFiltering.StateStringStatus(DXFiltering.StateStatus(state,Variables.NewAlertSetting,DXFiltering.ReturnSubSegmentModesOnDXSpots,DXSpotRecordWorkAC_Log.dxBand, DXSpotRecordWorkAC_Log.dxMode));
							}
						}
					}

					// The two lists are kept to 100 spots. DXSpotslist appends at the end, so
					// index 0 is the oldest. The list view gets new spots at the top, so index 99
					// is the oldest. With 100 spots showing, the list grows to 101 and drops its
					// first entry, and the view drops item 99 and then gets the new one at the top.
					// Both end at 100.
					DXSpotsListACLog.DXSpotslist.Add(DXSpotRecordWorkAC_Log);
					if(lvDXSpot.Items.Count>99)
					{
						DXSpotsListACLog.DXSpotslist.RemoveAt(0);
						FormFunctions.SetRemoveTextListViewItem(this,lvDXSpot,99);
					}


					// "L" marks a call found in the LoTW users list; it goes into the spot array
					// and the list-view row.
					string LoTWIndicator="";
					
					if(LoTWUsers.CheckIfInList(DXSpotRecordWorkAC_Log.dxCall))
					{
						LoTWIndicator="L";
					}

					// The spot is added to the DXFiltering array before its row is inserted at the
					// top of the list view.
					DXFiltering.AddDXSpotToArray(DXSpotRecordWorkAC_Log.dxCall, DXSpotRecordWorkAC_Log.dxPrefix, DXSpotRecordWorkAC_Log.dxFrequency,
														DXSpotRecordWorkAC_Log.dxDateTimeUTC, DXSpotRecordWorkAC_Log.dxStatus, LoTWIndicator, 
														DXSpotRecordWorkAC_Log.dxQTH, DXSpotRecordWorkAC_Log.dxBand, DXSpotRecordWorkAC_Log.dxMode);

					MainWorker.InsertCallInDXList(this,lvDXSpot,0,LoTWIndicator);

					// Speaking is skipped while the form is still loading; only needed,
					// not-confirmed LoTW users with a known QTH are announced, by country, band
					// and mode rather than call.
					if(MainWorker.SpeakDXSpotLoTWOnly && LoadingForm1==false)
					{
						if(DXSpotRecordWorkAC_Log.dxStatus!=null && DXSpotRecordWorkAC_Log.dxStatus.Length>0
								&& DXSpotRecordWorkAC_Log.dxStatus.ToUpper()!="CONFIRMED" && LoTWIndicator=="L" && DXSpotRecordWorkAC_Log.dxQTH.Length>0)
						{
							//   transmit needed via LoTW by voice at dx speed pot
							SpeakText toSpeak=new SpeakText();
							toSpeak.SpeakASynchronously(DXSpotRecordWorkAC_Log.dxQTH + ", " + DXSpotRecordWorkAC_Log.dxBand +", " +DXSpotRecordWorkAC_Log.dxMode );
						}
					}

					// An exact comparison: the spot call was upper-cased, so it matches only when
					// userCall is stored in upper case.
					if(DXSpotRecordWorkAC_Log.dxCall==Variables.userCall)
					{
						if(Variables.PlayAudioAlertWhenMyCallSpotted)
						{
							System.Media.SystemSounds.Beep.Play();
						}


						FormFunctions.SetTextToControl(this,lblDialogue,"You've been spotted by " + DXSpotRecordWorkAC_Log.dxFrom + "  " + DXSpotRecordWorkAC_Log.dxFrequency + "!",0,true);
								
						FormFunctions.SetNewControlColor(this,lblDialogue, Color.Black,Color.White);
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Pauses fileTimer and does not resume it; every caller in this file turns it back on
		/// afterward.
		/// </summary>
		private void TCPNetworkListCalls()
		{
			FormFunctions.SetTimerEnableSafe(this, fileTimer, false);

			// The main list is rebuilt at once only when not listing all, the call box is empty
			// and the delete button is hidden; otherwise NeedToList defers the rebuild.
			if(MainWorker.listAll==false && FormFunctions.ReadTextBoxTextSafe(this, txtEntryCall).Length==0 && btnDelete.Visible==false)
			{
				MainWorker.ListCallsInMainList(this,listView1,-1);
			}
			else
			{
				MainWorker.NeedToList=true;
			}
			this.UpdateCountLabel();
		}

		//  Process request from TCP Network where the server has run an update
		private void NetworkTransactionFromServer(string transactionFrom, string Transaction, string data)
		{
			// When this PC is not using TCP logging, the transaction is refused: a non-client PC
			// warns the sender by chat if the sender is named, and a local warning is always
			// shown.
			if(NetworkLogging.TCPNetworkLogging==false)
			{
				if(NetworkLogging.TCPNetworkClient==false && transactionFrom.Length>0)
				{
					// The reply uses the same tagged record format as other chat messages,
					// addressed to the sending client.
					NBaC.SendFromClientToServer("<BOR><MESG><TO>" + transactionFrom +
					                            "</TO><FROM>" + NetworkBandAndChat.thisClientName +
					                            "</FROM><MSGTXT>" +
					                            "MESSAGE FROM SERVER:  WARNING, " + transactionFrom + " attempted a transaction by TCP Networking, but " +
					                            "the server " + NetworkBandAndChat.ServerName + " is set to File Share!  If you are networking by TCP, the server must " +
					                            "also be set to TCP or your record will not be saved to a file.  ALL PCs on your network MUST either be set to File " +
					                            "Share or TCP.  Click Settings > Network to configure your network settings on " +
					                            "this client or the server to correct the problem.  Then reenter the contact.</MSGTXT><EOR>");
				}

				FormFunctions.SetTextToControl(this,lblDialogue,
				                               "Warning, a PC on your network attempted a transaction by TCP Networking, but this PC is set to file share!  Click Settings > Network to configure your network settings.",
				                               0, true);
				return;
			}

			if(NetworkLogging.TCPNetworkLogging)
			{
				try
				{
					// Waits in 10 ms steps until no list or database work is flagged and the
					// progress bar is hidden.
					while(accessingDatabase || progressBar1.Visible)
					{
						//Wait until completion of lists, giving the core back meanwhile
						System.Threading.Thread.Sleep(10);
					}

					if(Transaction=="ADD")
					{
					    // The first ADD whose call equals LastEnteredCall marks the local entry as
					    // verified and resets its verification clock.
					    if(!TCPEntryVerified && StringFunctions.ParseFieldInXMLRecord(data, "FLDCALL") == LastEnteredCall)
					    {
					        TCPEntryVerified = true;
					        TCPSecondsElapsedForVerification = 0;
					    }

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,false);

						VariablesQSORecord NewQSO=new VariablesQSORecord();

						NewQSO=NetworkLogging.CreateQSORecord(data);

						// The record gets the next local key, replacing the key in the received
						// data; with the counter at 41 the new record gets 42.
						MainWorker.LastLoadedPrimaryKeyNumberIncrement++;
						
						NewQSO.fldPrimaryKey=MainWorker.LastLoadedPrimaryKeyNumberIncrement;

						QSOList.QSOlist.Add(NewQSO);

						MainWorker.ContactCounter=QSOList.QSOlist.Count;

						// Without previous-match listing the new row is inserted directly;
						// otherwise the whole list is rebuilt.
						if(!Variables.ListPreviousMatchesOnCallTab)
							MainWorker.InsertCallInMainList(this,listView1,-1,NewQSO);
						else
						{
							TCPNetworkListCalls();
						}

						UpdateCountLabel();

						Application.DoEvents();

						// Only the server writes the record to the file; a result other than
						// "None" triggers a relist.
						if(NetworkLogging.TCPNetworkClient==false)
						{
						    FormFunctions.SetTimerEnableSafe(this, fileTimer, false);

						    if(NetworkLogging.CheckFileAndSaveRecord(NewQSO)!="None")
							{
								TCPNetworkListCalls();
							}

						    FormFunctions.SetTimerEnableSafe(this, fileTimer, true);

						    accessingDatabase = false;
						}

						UpdateCountLabel();

						// Both timers resume only after the record is in memory and, on the
						// server, in the file.
						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,true);

						FormFunctions.SetTimerEnableSafe(this,fileTimer,true);
						
						MainWorker.PostEnterProcessingTCP(this,txtEntryCall,txtEntryFrequency);

					}

					// GET records arrive in bulk after CLEAR; each is appended without listing,
					// and the counter ends at the key of the last one received.
					if(Transaction=="GET")
					{
						VariablesQSORecord TempQSO=new VariablesQSORecord();

						TempQSO=NetworkLogging.CreateQSORecord(data);

						QSOList.QSOlist.Add(TempQSO);

						MainWorker.ContactCounter=QSOList.QSOlist.Count;

						MainWorker.LastLoadedPrimaryKeyNumberIncrement=TempQSO.fldPrimaryKey;
					}

					// CLEAR empties the log and every count and key counter before a full
					// download; both timers stay off until LIST arrives.
					if(Transaction=="CLEAR")
					{
						FormFunctions.SetTimerEnableSafe(this,fileTimer,false);

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,false);

						QSOList.QSOlist.Clear();

						MainWorker.ContactCounter =0;

						MainWorker.CWContactCount =0;

						MainWorker.PHContactCount =0;

						MainWorker.DIGContactCount =0;

						MainWorker.TotalContactPoints =0;

						MainWorker.DeductedPoints =0;

						MainWorker.LastLoadedPrimaryKey=0;

						MainWorker.LastLoadedPrimaryKeyNumberIncrement=0;

						UpdateCountLabel();

						// tell user we're getting a log from the server
						FormFunctions.SetTextToControl(this,lblDialogue,
						                               "Retrieving full log via TCP, please wait... ",
						                               0, true);
					}

					if(Transaction=="LIST")
					{
						// LIST ends the download: records are sorted by key, then multipliers,
						// sections, scores and the list are rebuilt and the timers resumed.
						QSOList.QSOlist=QSOList.QSOlist.OrderBy(x => x.fldPrimaryKey).ToList();

						UpdateMultiplierListsOnLoad();

						ColorSectionsWorkedOnLoad();

						MainWorker.ScoreTotalsRefreshFromRam();

						UpdateScoreLabels();

						MainWorker.ListCallsInMainList(this,listView1,-1);

						TCPNetworkListCalls();

						// Clears the "Retrieving full log" message shown by CLEAR.
						FormFunctions.SetTextToControl(this,lblDialogue,
						                               "",
						                               0, true);

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,true);

						FormFunctions.SetTimerEnableSafe(this,fileTimer,true);

						UpdateCountLabel();
					}

					// Only a client handles CHECK; a server count or last key that differs from
					// the local values asks the server for a full reopen. A missing or bad field
					// parses as 0.
					if(Transaction=="CHECK" && NetworkLogging.TCPNetworkClient)
					{
						int counter =0;

						int last =0;

						int.TryParse(StringFunctions.ParseFieldInXMLRecord(data,"COUNT"),out counter);

						int.TryParse(StringFunctions.ParseFieldInXMLRecord(data,"LAST"),out last);

						if(counter!=MainWorker.ContactCounter || last!=MainWorker.LastLoadedPrimaryKeyNumberIncrement)
						{
							NBaC.SendFromClientToServer("<BOR><NTWK><OPEN>");
						}
					}

					// The data is the key to delete; text that does not parse gives key 0, and
					// nothing is removed when no record has that key.
					if(Transaction=="DELETE")
					{
						FormFunctions.SetTimerEnableSafe(this,fileTimer,false);

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,false);

						int qRecordint=-1;

						int.TryParse(data,out qRecordint);
						
						VariablesQSORecord FindQSO=new VariablesQSORecord();
						
						FindQSO=QSOList.QSOlist.Find(c => c.fldPrimaryKey == qRecordint);
						
						int QSOIndex=QSOList.QSOlist.IndexOf(FindQSO);
						
						if(QSOIndex>-1)
						{
							QSOList.QSOlist.RemoveAt(QSOIndex);
						}

						MainWorker.ContactCounter=QSOList.QSOlist.Count;

						if(QSOList.QSOlist.Count>0)
						{
						    // LastLoadedPrimaryKey is lowered to the key of the last list entry if
						    // it is higher; an empty log resets both key counters to 0.
						    if(MainWorker.LastLoadedPrimaryKey>QSOList.QSOlist[QSOList.QSOlist.Count-1].fldPrimaryKey)
							{
							    MainWorker.LastLoadedPrimaryKey=QSOList.QSOlist[QSOList.QSOlist.Count-1].fldPrimaryKey;
							}
						}
						else
						{
							MainWorker.LastLoadedPrimaryKey=0;

							MainWorker.LastLoadedPrimaryKeyNumberIncrement=0;
						}

						TCPNetworkListCalls();

						if(NetworkLogging.TCPNetworkClient==false)
						{
							// Only the server deletes the row from the log file.
							AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile,"delete from tblcontacts where fldPrimaryKey=" + qRecordint);
						}

						UpdateCountLabel(); //  total remaining records.


						FormFunctions.SetTimerEnableSafe(this,fileTimer,true);

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,true);
					}
					// EDIT: the server rewrites the record in the file first, then the in-memory
					// record with the same key is updated.
					if(Transaction=="EDIT")
					{
						
						FormFunctions.SetTimerEnableSafe(this, fileTimer, false);

						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,false);

						VariablesQSORecord NewQSO=new VariablesQSORecord();

						NewQSO=NetworkLogging.CreateQSORecord(data);

						// write update record to data file
						if(NetworkLogging.TCPNetworkClient==false)
						{
							MainWorker.EditExistingRecord(MainWorker.userPathFile, NewQSO, NewQSO.fldPrimaryKey);
						}

						// read through the in memory record, changing changed values such as call, band, mode, qth, etc.
						VariablesQSORecord FindQSO=new VariablesQSORecord();

						FindQSO=QSOList.QSOlist.Find(c => c.fldPrimaryKey == NewQSO.fldPrimaryKey);

						int QSOIndex=QSOList.QSOlist.IndexOf(FindQSO);

						// Fields are copied one by one into the existing object, so a field added
						// to VariablesQSORecord must also be copied here or edits will not reach
						// it in memory.
						if(QSOIndex>-1)
						{
							QSOList.QSOlist[QSOIndex].fldAge=NewQSO.fldAge;
							QSOList.QSOlist[QSOIndex].fldARCI=NewQSO.fldARCI;
							QSOList.QSOlist[QSOIndex].fldBand=NewQSO.fldBand;
							QSOList.QSOlist[QSOIndex].fldCall=NewQSO.fldCall;
							QSOList.QSOlist[QSOIndex].fldCategory=NewQSO.fldCategory;
							QSOList.QSOlist[QSOIndex].fldCheck=NewQSO.fldCheck;
							QSOList.QSOlist[QSOIndex].fldComments=NewQSO.fldComments;
							QSOList.QSOlist[QSOIndex].fldComputerName=NewQSO.fldComputerName;
							QSOList.QSOlist[QSOIndex].fldContestID=NewQSO.fldContestID;
							QSOList.QSOlist[QSOIndex].fldContinent=NewQSO.fldContinent;
							QSOList.QSOlist[QSOIndex].fldCountryWorked=NewQSO.fldCountryWorked;
							QSOList.QSOlist[QSOIndex].fldCountryDXCC=NewQSO.fldCountryDXCC;
							QSOList.QSOlist[QSOIndex].fldCountyR=NewQSO.fldCountyR;
							QSOList.QSOlist[QSOIndex].fldCountyS=NewQSO.fldCountyS;
							QSOList.QSOlist[QSOIndex].fldCQZone=NewQSO.fldCQZone;
							QSOList.QSOlist[QSOIndex].fldClass=NewQSO.fldClass;
							QSOList.QSOlist[QSOIndex].fldFists=NewQSO.fldFists;
							QSOList.QSOlist[QSOIndex].fldFrequency=NewQSO.fldFrequency;
							QSOList.QSOlist[QSOIndex].fldFuture1=NewQSO.fldFuture1;
							QSOList.QSOlist[QSOIndex].fldFuture2=NewQSO.fldFuture2;
							QSOList.QSOlist[QSOIndex].fldGridR=NewQSO.fldGridR;
							QSOList.QSOlist[QSOIndex].fldGridS=NewQSO.fldGridS;
							QSOList.QSOlist[QSOIndex].fldIARUZone=NewQSO.fldIARUZone;
							QSOList.QSOlist[QSOIndex].fldInitials=NewQSO.fldInitials;
							QSOList.QSOlist[QSOIndex].fldIOTA=NewQSO.fldIOTA;
							QSOList.QSOlist[QSOIndex].fldITUZone=NewQSO.fldITUZone;
							QSOList.QSOlist[QSOIndex].fldLightHouse=NewQSO.fldLightHouse;
							QSOList.QSOlist[QSOIndex].fldMode=NewQSO.fldMode;
							QSOList.QSOlist[QSOIndex].fldModeContest=NewQSO.fldModeContest;
							QSOList.QSOlist[QSOIndex].fldNameR=NewQSO.fldNameR;
							QSOList.QSOlist[QSOIndex].fldNameS=NewQSO.fldNameS;
							QSOList.QSOlist[QSOIndex].fldOperator=NewQSO.fldOperator;
							QSOList.QSOlist[QSOIndex].fldOther1=NewQSO.fldOther1;
							QSOList.QSOlist[QSOIndex].fldOther2=NewQSO.fldOther2;
							QSOList.QSOlist[QSOIndex].fldOther3=NewQSO.fldOther3;
							QSOList.QSOlist[QSOIndex].fldOther4=NewQSO.fldOther4;
							QSOList.QSOlist[QSOIndex].fldOther5=NewQSO.fldOther5;
							QSOList.QSOlist[QSOIndex].fldOther6=NewQSO.fldOther6;
							QSOList.QSOlist[QSOIndex].fldOther7=NewQSO.fldOther7;
							QSOList.QSOlist[QSOIndex].fldOther8=NewQSO.fldOther8;
							QSOList.QSOlist[QSOIndex].fldPrimaryKey=NewQSO.fldPrimaryKey;
							QSOList.QSOlist[QSOIndex].fldPoints=NewQSO.fldPoints;
							QSOList.QSOlist[QSOIndex].fldPower=NewQSO.fldPower;
							QSOList.QSOlist[QSOIndex].fldPrecedence=NewQSO.fldPrecedence;
							QSOList.QSOlist[QSOIndex].fldPrefix=NewQSO.fldPrefix;
							QSOList.QSOlist[QSOIndex].fldPropMode=NewQSO.fldPropMode;
							QSOList.QSOlist[QSOIndex].fldQSLConfByR=NewQSO.fldQSLConfByR;
							QSOList.QSOlist[QSOIndex].fldQSLConfByS=NewQSO.fldQSLConfByS;
							QSOList.QSOlist[QSOIndex].fldQSLR=NewQSO.fldQSLR;
							QSOList.QSOlist[QSOIndex].fldQSLS=NewQSO.fldQSLS;
							QSOList.QSOlist[QSOIndex].fldQTHGroup=NewQSO.fldQTHGroup;
							QSOList.QSOlist[QSOIndex].fldRstR=NewQSO.fldRstR;
							QSOList.QSOlist[QSOIndex].fldRstS=NewQSO.fldRstS;
							QSOList.QSOlist[QSOIndex].fldSatName=NewQSO.fldSatName;
							QSOList.QSOlist[QSOIndex].fldSection=NewQSO.fldSection;
							QSOList.QSOlist[QSOIndex].fldSerialNoR=NewQSO.fldSerialNoR;
							QSOList.QSOlist[QSOIndex].fldSerialNoS=NewQSO.fldSerialNoS;
							QSOList.QSOlist[QSOIndex].fldSPC=NewQSO.fldSPC;
							QSOList.QSOlist[QSOIndex].fldSPCNum=NewQSO.fldSPCNum;
							QSOList.QSOlist[QSOIndex].fldState=NewQSO.fldState;
							QSOList.QSOlist[QSOIndex].fldStation=NewQSO.fldStation;
							QSOList.QSOlist[QSOIndex].fldTenTen=NewQSO.fldTenTen;
							QSOList.QSOlist[QSOIndex].fldTransmitterID=NewQSO.fldTransmitterID;
							QSOList.QSOlist[QSOIndex].fldDateStr=NewQSO.fldDateStr;
							QSOList.QSOlist[QSOIndex].fldTimeOnStr=NewQSO.fldTimeOnStr;
							QSOList.QSOlist[QSOIndex].fldTimeOffStr=NewQSO.fldTimeOffStr;

						}

						// initiate a fresh listing of calls on the call and alltab
						TCPNetworkListCalls();
						
						FormFunctions.SetTimerEnableSafe(this,tmrTCPCheckRequest,true);

						FormFunctions.SetTimerEnableSafe(this,fileTimer,true);
					}
				}
				catch(Exception e)
				{
					// Any error is reported with the sender and transaction name; timers paused
					// earlier in that transaction are not resumed on this path.
					MessageBox.Show("Error processing TCP request from " + transactionFrom + " to " + Transaction + ".\r\n\r\n" + e.Message, "Error Processing TCP Request", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
		}

		//  This function distributes the rig freqeuncy and mode to the entry boxes of the Form1.
		private void SetTextRig(string frequency, string mode)
		{
			// don't change mode or frequency if we've disable the rig interface there because we
			// were distributing the dx spot frequency to the entry boxes.

			if(RigInterface.TemporarilyDisableRigInterface)
			{
				return;
			}

			// The frequency box changes only when frequency reporting is on, the value is
			// non-empty and differs from what is shown.
			if(RigInterface.ReturnFrequency && frequency.Length>0 && txtEntryFrequency.Text!=frequency)
			{
				FormFunctions.SetTextToControl(this, txtEntryFrequency, frequency,0, true); 
			}

			string temp=BandSectionStateLookup.BandFromFrequency(frequency);

			// A new band from the rig becomes the current band and runs the band menu actions; a
			// frequency that gives no band leaves the current band unchanged.
			if(RigInterface.ReturnFrequency && temp.Length>0 && temp!=Variables.currentBand)
			{
				Variables.currentBand=temp;
				mnuBandChangeActions();
				mnuBandCheckOnStartup();
			}

			// Compares the derived band, not currentBand, with the box; when the frequency gives
			// no band, the box is set back to currentBand whenever it holds anything else.
			if(RigInterface.ReturnFrequency && temp!=FormFunctions.ReadComboBoxTextSafe(this,txtEntryBand))
			{
				FormFunctions.SetTextToControl(this, txtEntryBand, Variables.currentBand,0, true);
			}

			if(RigInterface.ReturnMode && mode.Length>0)
			{
				temp=mode;

				// The rig's "PH" is shown and stored as "SSB", both as current mode and in the
				// mode box.
				if (temp == "PH")
				{
				    temp = "SSB";
				    mode = "SSB";
				}

				if(temp.Length>0 && temp!=Variables.currentMode)
				{
					Variables.currentMode=temp;
					mnuModeChangeActions();
					mnuModeCheckOnStartup();
				}

				// The mode box is written only when its text differs.
				if(FormFunctions.ReadComboBoxTextSafe(this,txtEntryMode)!=mode)
				{
					FormFunctions.SetTextToControl(this, txtEntryMode, mode,0, true);
				}
			}
		}
    }
}
