/*
 * Fills the contact entry fields from several callbook sources, each behind its own enabled flag,
 * and keeps the form's labels, tool tips, colors and timers current. Every lookup method sends
 * txtEntryCall.Text to its source through ref string parameters. When the source reports success,
 * the method applies the same state and county filters and writes the name, state, county, grid
 * and an address line into the entry boxes. Most lookups then pass the raw latitude and longitude
 * to CalculateBearingDistanceFromCallbookLookup and store parsed copies in N3FJPTCP.
 * AssignLabelsAndEventsOnLoad fills the shared MainWorker section arrays and
 * MainWorker.SectionCounter. It must run before ResetSectionColors, ColorSectionsWorkedSingle or
 * ColorSectionsWorkedOnLoad, which loop only up to that counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Speech.Synthesis;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        #region " Methods                               "
        #region "  private voids                        "
        /// <summary>
        /// The TimeSpan constructor folds the elapsed seconds into hours, minutes and seconds, so
        /// 3725 seconds becomes 1:02:05 before StringFunctions formats it for the label.
        /// </summary>
        private void UpdateTotalOperatingTime()
        {
            System.TimeSpan TSOperatingTime = new TimeSpan(0, 0, MainWorker.ContestSecondsElapsed);
            lblOperatingTime.Text = StringFunctions.FormatElapsedTime(TSOperatingTime);
        }
        /// <summary>
        /// Shows the frequency label only while the rig is being polled and the "Frequency Display"
        /// item is visible, and copies the polled frequency string into it.
        /// </summary>
        private void DisplayFrequencyIfPolling()
        {
            // && binds tighter than ||, so the label hides when it is showing without polling, or
            // whenever the display item is switched off, whatever the polling state.
            if (lblEntryUserFrequency.Visible == true && RigInterface.PollingRig == false || mcge.GetVisibility("Frequency Display") == false)
            {
                lblEntryUserFrequency.Visible = false;
            }
            if (RigInterface.PollingRig == true)
            {
                // Both conditions must hold, so the check above and this one never leave the label
                // shown while the display item is off.
                if (lblEntryUserFrequency.Visible == false && mcge.GetVisibility("Frequency Display") == true)
                {
                    lblEntryUserFrequency.Visible = true;
                }
            }
            if (RigInterface.PollingRig == true)
            {
                // The text is written only when it differs, so a steady frequency causes no
                // repeated control updates.
                if (RigInterface.strFrequency != lblEntryUserFrequency.Text)
                {
                    FormFunctions.SetTextToControl(this, lblEntryUserFrequency, RigInterface.strFrequency);
                }
            }
        }
        /// <summary>
        /// Counts calls while network logging over TCP waits for the last entry to be verified. On
        /// the fifth call without verification it gives up and warns the user once.
        /// </summary>
        private void CheckTCPEntryVerification()
        {
            if (NetworkLogging.TCPNetworkLogging == true && TCPEntryVerified == false)
            {
                // With the counter at 0, calls one through four raise it to 4, and the fifth
                // raises it to 5, which passes the > 4 test. The counter resets to 0 there, so the
                // byte never comes near its 255 limit.
                TCPSecondsElapsedForVerification = (byte) (TCPSecondsElapsedForVerification + 1);
                if (TCPSecondsElapsedForVerification > 4)
                {
                    TCPSecondsElapsedForVerification = 0;
                    // Marking the entry verified stops further counting, so the beep and message
                    // box appear once per unverified entry and not on every later call.
                    TCPEntryVerified = true;
                    System.Media.SystemSounds.Beep.Play();
                    // Puts the last entered call back in the call box so the user can log the
                    // contact again without retyping it.
                    txtEntryCall.Text = LastEnteredCall;
                    // The short form goes to the dialogue label so it stays on screen after the
                    // modal box below is closed.
                    FormFunctions.SetTextToControl(this, lblDialogue, "The server is taking an unexpectedly long time to process your " +
                        "last entry." + "  If the contact does not appear in your Recent Contacts  list above, please check " +
                        "the server and then try entering the contact again.");
                    System.Windows.Forms.MessageBox.Show("The server is taking an unexpectedly long time to process your " +
                        "last entry." + "  If the contact does not appear in your Recent Contacts list above, please check" +
                        " the server and then try entering the contact again." + "\r\n\r\n" + "If you " +
                        "continue to have trouble with the server, try using a PC with a faster processor for your server and " +
                        "make sure that there aren't any programs such as virus protection software blocking the TCP ports or " +
                        "adding unnecessary encryption overhead.  Also, for faster performance, make sure that your server is " +
                        "hosting your log file on its local hard drive, not over the network." + "\r\n\r\n" + "If " +
                        "that doesn\'t correct the problem, switch to the File Share networking option by clicking Settings > Network from the menu options and following the directions on the form that appears.", "Server Failed to Respond.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }
        private void PopulateExchangeLabels()
        {
        }
        /// <summary>
        /// Walks the form's own Controls collection once, without descending into child containers.
        /// Labels named "lblSec..." are registered as section labels. Text boxes and combo boxes
        /// named "txtEntry..." get the shared enter and leave handlers. The method then builds one
        /// tool tip object for the fixed labels and buttons. Each call subscribes the handlers
        /// again, so it belongs in form load only.
        /// </summary>
        private void AssignLabelsAndEventsOnLoad()
        {
            System.Collections.IEnumerator EnumCtlsOnFrm;
            System.Windows.Forms.Control ctlOnFrm;
            System.Windows.Forms.Label LblOnFrm;
            System.Windows.Forms.TextBox TxtOnFrm;
            System.Windows.Forms.ComboBox CboOnFrm;
            int SectionCount = 0;
            System.Windows.Forms.ToolTip LabelToolTip;

            EnumCtlsOnFrm = this.Controls.GetEnumerator();
            // Add event handlers to all controls.
            while (EnumCtlsOnFrm.MoveNext())
            {
                #region "   Labels  "
                ctlOnFrm = (System.Windows.Forms.Control) EnumCtlsOnFrm.Current;
                if (ctlOnFrm is System.Windows.Forms.Label)
                {
                    LblOnFrm = (System.Windows.Forms.Label) ctlOnFrm;
                    // Section labels are stored in enumeration order. The index in lblSecAbbr
                    // matches the index in lblSecCtl, and both arrays need room for every such
                    // label.
                    if (LblOnFrm.Name.StartsWith("lblSec", StringComparison.CurrentCulture))
                    {
                        // The caption is upper-cased here because ColorSectionsWorkedSingle
                        // compares section codes exactly, and callers upper-case the section they
                        // pass.
                        MainWorker.lblSecAbbr[SectionCount] = LblOnFrm.Text.ToUpper();
                        MainWorker.lblSecCtl[SectionCount] = LblOnFrm;
                        LblOnFrm.MouseMove += SectionMouseHover;
                        LblOnFrm.MouseClick += SectionMouseClick;
                        SectionCount++;
                    }
                }
                #endregion
                #region "   TextBoxes   "
                if (ctlOnFrm is System.Windows.Forms.TextBox)
                {
                    TxtOnFrm = (System.Windows.Forms.TextBox) ctlOnFrm;
                    if (TxtOnFrm.Name.StartsWith("txtEntry", StringComparison.CurrentCulture))
                    {
                        TxtOnFrm.Enter += TextEntryGenericEnterEvent;
                        TxtOnFrm.Leave += TextEntryGenericLeaveEvent;
                    }
                }
                #endregion
                #region "   ComboBoxes     "
                if (ctlOnFrm is System.Windows.Forms.ComboBox)
                {
                    CboOnFrm = (System.Windows.Forms.ComboBox) ctlOnFrm;
                    // Combo boxes use the same "txtEntry" name prefix as the text boxes, so only
                    // entry-area combos get the generic focus handlers.
                    if (CboOnFrm.Name.StartsWith("txtEntry", StringComparison.CurrentCulture))
                    {
                        CboOnFrm.Enter += ComboEntryGenericEnterEvent;
                        CboOnFrm.Leave += ComboEntryGenericLeaveEvent;
                    }
                }
                #endregion
            }
            // The counter is published only after the loop. Every later section loop uses it as
            // its upper bound, not the array length.
            MainWorker.SectionCounter = SectionCount;

            #region "ToolTips"
            // AutoPopDelay is in milliseconds, so each tip stays up for 30 seconds. ShowAlways
            // lets tips appear even when the form is not the active window.
            LabelToolTip = new System.Windows.Forms.ToolTip();
            LabelToolTip.AutoPopDelay = 30000;
            LabelToolTip.ShowAlways = true;
            LabelToolTip.SetToolTip(btnSpotLast, "Left click to immediately spot the most recent QSO in your log" +
                    " on the DX Spotting network.\r\nRight click to add a comment with your DX spot.\r\nDX Spotting" +
                    " must be enabled (Settings > DX Spotting > Enable).");
            LabelToolTip.SetToolTip(lblFormBearing, "Right click for long path bearing.");
            LabelToolTip.SetToolTip(btnFind, "Click Find to find a call sign in your log (including partial matches)." +
                "  When using Find, only the Call value is evaluated.\r\nFor multiple criteria searches, enter any " +
                "limiting criteria such as 20 in band, FT8 in mode and then click the Search menu item.\r\nWith rig" +
                " interface enabled, press Ctrl + Shift + R to quickly disable rig interface for searches including band and mode.");
            LabelToolTip.SetToolTip(btnLogContact, "Log the current QSO.\r\nYou can also press Enter to log the QSO from your keyboard.");
            LabelToolTip.SetToolTip(lblListedItems, "The total number of currently listed QSOs.");
            LabelToolTip.SetToolTip(lblEntryRecentContacts, "Click a column header to sort currently listed items by column.\r\nPress Esc or click Clear to display your complete log.\r\nLeft click the Recent Contacts label to copy your last entered QSO to your Windows Clipboard.");
            LabelToolTip.SetToolTip(lblEntryTimeOn, "Click the Time On label to update the Time On value to the current time.");
            LabelToolTip.SetToolTip(lblEntryTimeOff, "Click the Time Off label to update the Time Off value to the current time.");
            LabelToolTip.SetToolTip(lblEntryDate, "Click the Date label to update the Date value to the current date.");
            LabelToolTip.SetToolTip(lblEntryComments, "Set Comments auto fill behavior from:\r\n- Settings > Carry Comments Data Forward.\r\n- Callbook > Place Retrieved Address in Comments Field.");
            LabelToolTip.SetToolTip(lblEntryRSTr, "The RST signal report you received from the other station.");
            LabelToolTip.SetToolTip(lblEntryRSTs, "The RST signal report you sent to the other station.");
            LabelToolTip.SetToolTip(lblFormMiles, "Select Miles or Kilometers from Settings > Appearance > Display Distance as Kilometers.");
            LabelToolTip.SetToolTip(lblFormContinent, "The continent of the current entity.");
            LabelToolTip.SetToolTip(lblEntryFrequency, "With rig interface enabled (Settings > Rig Interface), frequency will update automatically as you tune your rig.\r\nOtherwise, if you wish to record frequency, enter your frequency value in MHz, for example: 28.446.");
            LabelToolTip.SetToolTip(lblEntryMode, "Enter your current mode.\r\nWith rig interface enabled (Settings > Rig Interface), mode will update automatically as you tune your rig.\r\nOtherwise, mode will default to the last entered QSO.\r\nTip:  It is often faster to simply type in the current mode than doing a mouse grab to select.");
            LabelToolTip.SetToolTip(lblEntryBand, "Enter your current band.\r\nWith rig interface enabled (Settings > Rig Interface), band will update automatically as you tune your rig.\r\nOtherwise, band will default to the last entered QSO.");
            LabelToolTip.SetToolTip(lblEntryCall, "The call sign of the station you are working.\r\nTip:  When you press space bar or tab to move to the next field, any previous QSOs with the entered call will be listed.\r\nClick Settings > List Matches to modify this behavior.\r\nIf you are unable to complete the QSO, press Esc or click Clear to clear current values and relist your full log.");
            // The three pieces wrap each label's current caption twice. A label captioned "Grid"
            // gets "Left click this Grid label with a value in the Grid entry field directly below
            // for statistics." Captions are read at this moment, so a caption changed later keeps
            // the old tip text.
            string S1 = @"Left click this ";
            string S2 = @" label with a value in the ";
            string S3 = " entry field directly below for statistics.";
            // Only the county tip gets the extra line about needing a state abbreviation.
            LabelToolTip.SetToolTip(lblEntryCounty, S1 + lblEntryCounty.Text + S2 + lblEntryCounty.Text + S3 + "\r\nCounty also requires a state abbreviation in the State field.");
            LabelToolTip.SetToolTip(lblEntryCoountry, S1 + lblEntryCoountry.Text + S2 + lblEntryCoountry.Text + S3);
            LabelToolTip.SetToolTip(lblEntryST, S1 + lblEntryST.Text + S2 + lblEntryST.Text + S3);
            LabelToolTip.SetToolTip(lblEntryGrid, S1 + lblEntryGrid.Text + S2 + lblEntryGrid.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther1, S1 + lblEntryOther1.Text + S2 + lblEntryOther1.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther2, S1 + lblEntryOther2.Text + S2 + lblEntryOther2.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther3, S1 + lblEntryOther3.Text + S2 + lblEntryOther3.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther4, S1 + lblEntryOther4.Text + S2 + lblEntryOther4.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther5, S1 + lblEntryOther5.Text + S2 + lblEntryOther5.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther6, S1 + lblEntryOther6.Text + S2 + lblEntryOther6.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther7, S1 + lblEntryOther7.Text + S2 + lblEntryOther7.Text + S3);
            LabelToolTip.SetToolTip(lblEntryOther8, S1 + lblEntryOther8.Text + S2 + lblEntryOther8.Text + S3);
            LabelToolTip.SetToolTip(lblEntryARCI, S1 + lblEntryARCI.Text + S2 + lblEntryARCI.Text + S3);
            LabelToolTip.SetToolTip(lblEntryContinent, S1 + lblEntryContinent.Text + S2 + lblEntryContinent.Text + S3);
            LabelToolTip.SetToolTip(lblEntryCQZone, S1 + lblEntryCQZone.Text + S2 + lblEntryCQZone.Text + S3);
            LabelToolTip.SetToolTip(lblEntryFists, S1 + lblEntryFists.Text + S2 + lblEntryFists.Text + S3);
            LabelToolTip.SetToolTip(lblEntryIARUzone, S1 + lblEntryIARUzone.Text + S2 + lblEntryIARUzone.Text + S3);
            LabelToolTip.SetToolTip(lblEntryIOTA, S1 + lblEntryIOTA.Text + S2 + lblEntryIOTA.Text + S3);
            LabelToolTip.SetToolTip(lblEntryITUz, S1 + lblEntryITUz.Text + S2 + lblEntryITUz.Text + S3);
            LabelToolTip.SetToolTip(lblEntryLightHouse, S1 + lblEntryLightHouse.Text + S2 + lblEntryLightHouse.Text + S3);
            LabelToolTip.SetToolTip(lblEntryPrefix, S1 + lblEntryPrefix.Text + S2 + lblEntryPrefix.Text + S3);
            LabelToolTip.SetToolTip(lblEntrySatName, S1 + lblEntrySatName.Text + S2 + lblEntrySatName.Text + S3);
            LabelToolTip.SetToolTip(lblEntrySection, S1 + lblEntrySection.Text + S2 + lblEntrySection.Text + S3);
            LabelToolTip.SetToolTip(lblEntry1010, S1 + lblEntry1010.Text + S2 + lblEntry1010.Text + S3);

            #endregion
        }
        /// <summary>
        /// Applies the configurable contest colors to the form and both list views. The adjustfonts
        /// flag is passed straight through to DarkMode.
        /// </summary>
        private void AssignColors(bool adjustfonts = true)
        {
            DarkMode.ColorContestConfigurable(this, listView1, lvDXSpot, adjustfonts);

            // The focused text box is recolored after the theme call, so its active background is
            // the last color set on it.
            if (this.ActiveControl is TextBox)
                this.ActiveControl.BackColor = Variables.ActiveTextBoxBackColor;

        }
        /// <summary>
        /// Returns every registered section label to the ConfirmedSentColor baseline.
        /// ColorSectionsWorkedSingle then marks worked sections with ConfirmedReceivedColor.
        /// </summary>
        private void ResetSectionColors()
        {
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                MainWorker.lblSecCtl[i].ForeColor = Variables.ConfirmedSentColor;
            }
        }
        #endregion
        #region "  private functions                    "
        /// <summary>
        /// Runs only when the HamCall CD source is enabled. Every field starts as an empty string,
        /// so any value the lookup leaves untouched writes empty text into the entry boxes below.
        /// </summary>
        private void HamcallCDLookup()
        {
            if (HamCall.HamcallCDEnabled == true)
            {
                string Callnum = "";
                string Class = "";
                string Fname = "";
                string Lname = "";
                string Nickname = "";
                string Suffix = "";
                string Address = "";
                string Address2 = "";
                string City = "";
                string State = "";
                string Zip = "";
                string County = "";
                string Lat = "";
                string Lon = "";
                string Grid = "";
                string Fips = "";
                string TenTen = "";
                string Dxcc = "";
                string Iota = "";
                string Fists = "";

                // The twenty ref strings must stay in this exact order to match LookupCallOnCD.
                // Address2, Callnum, Class, Fips and Dxcc are filled but not used afterward.
                if (HamCall.LookupCallOnCD(txtEntryCall.Text, ref Callnum, ref Class, ref Fname, ref Lname, ref Nickname, 
                    ref Suffix, ref Address, ref Address2, ref City, ref State, ref Zip, ref County, ref Lat, ref Lon, ref Grid, 
                    ref Fips, ref TenTen, ref Dxcc, ref Iota, ref Fists) == true)
                {
                    // The name is filled only into an empty box, so a name the user typed is never
                    // replaced. State, county, grid, 10-10, IOTA and FISTS are overwritten
                    // unconditionally.
                    if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = Fname;
                    if (txtEntryCountryWorked.Text == "USA")
                    {
                        // For USA contacts, any result other than 1 from CheckIfStateOrProvince
                        // clears the returned state before it reaches the State box.
                        if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                        {
                            State = "";
                        }
                    }
                    if (LoTW.IncludeNonUSAStatesCounties == false)
                    {
                        // Alaska and Hawaii count with USA here. For every other country, state
                        // and county are blanked unless the non-USA states and counties option is
                        // on.
                        if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                        {
                            State = "";
                            County = "";
                        }
                    }
                    txtEntryState.Text = State;
                    txtEntryCountyR.Text = County;
                    txtEntryGrid.Text = Grid;
                    txtEntry1010.Text = TenTen;
                    txtEntryIOTA.Text = Iota;
                    txtEntryFists.Text = Fists;
                    // Empty parts leave extra inner spaces. With only Fname "F" and Lname "L", the
                    // string is "F L  " and becomes "F L" after Trim.
                    string fullName = Fname + " " + Lname + " " + Nickname + " " + Suffix;
                    fullName = fullName.Trim();
                    // The address line is built only when at least one of these parts has text, so
                    // an empty record adds nothing to Comments.
                    if (fullName.Length > 0 || Address.Length > 0 || City.Length > 0 || State.Length > 0 || Zip.Length > 0)
                    {
                        // The separators are kept even for empty parts. With the name "F L" and
                        // nothing else, the line becomes "F L -  - ," after Trim, because Trim
                        // removes only outer whitespace.
                        string addressLine = (fullName + " - " + Address + " - " + City + ", " + State + "  " + Zip).Trim();
                        // The IndexOf test keeps a repeated lookup of the same call from appending
                        // the same line twice. The line is appended directly, with no separator
                        // from any existing comment text.
                        if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                        {
                            txtEntryComments.Text =
                            txtEntryComments.Text + addressLine;
                        }
                    }
                    CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                    // These fields are parsed from the raw strings, with a '.' or ',' decimal mark
                    // whatever the culture and no sign flip, unlike GetInfoFromCall.LastRetrievedLong.
                    // A string that does not parse sets the field to 0.
                    N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                    N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                }
            }
        }
        /// <summary>
        /// Follows the same steps as the CD lookup but queries HamCall over the internet. The 10-10
        /// box is filled only when empty, and the address line is always built, with no check that
        /// any part has text.
        /// </summary>
        private void HamcallInternetLookup()
        {
            if (HamCall.HamcallInternetEnabled == true)
            {
                string Callnum = "";
                string Class = "";
                string Fname = "";
                string Lname = "";
                string Nickname = "";
                string Suffix = "";
                string Address = "";
                string Address2 = "";
                string City = "";
                string State = "";
                string Zip = "";
                string County = "";
                string Lat = "";
                string Lon = "";
                string Grid = "";
                string Fips = "";
                string TenTen = "";
                string Dxcc = "";
                string Iota = "";
                string Fists = "";

                // Same ref order as LookupCallOnCD. A true return is the only signal that the
                // other fields hold lookup data.
                if (HamCall.LookupCall(txtEntryCall.Text, ref Callnum, ref Class, ref Fname, ref Lname, ref Nickname, ref Suffix,
                    ref Address, ref Address2, ref City, ref State, ref Zip, ref County, ref Lat, ref Lon, ref Grid, ref Fips, 
                    ref TenTen, ref Dxcc, ref Iota, ref Fists) == true)
                {
                    if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = Fname;
                    if (txtEntryCountryWorked.Text == "USA")
                    {
                        if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                        {
                            State = "";
                        }
                    }
                    if (LoTW.IncludeNonUSAStatesCounties == false)
                    {
                        if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                        {
                            State = "";
                            County = "";
                        }
                    }
                    txtEntryState.Text = State;
                    txtEntryCountyR.Text = County;
                    txtEntryGrid.Text = Grid;
                    // Unlike the CD path, a 10-10 number already in the box is kept.
                    if (txtEntry1010.TextLength == 0) txtEntry1010.Text = TenTen;
                    txtEntryIOTA.Text = Iota;
                    txtEntryFists.Text = Fists;
                    // The name is not trimmed on its own here. Inner gaps from an empty nickname
                    // or suffix stay in the comment line, and only the outer whitespace of the
                    // whole line is trimmed.
                    string fullName = Fname + " " + Lname + " " + Nickname + " " + Suffix;
                    string addressLine = (fullName + " - " + Address + " - " + City + ", " + State + "  " + Zip).Trim();
                    if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                    {
                        txtEntryComments.Text =
                        txtEntryComments.Text + addressLine;
                    }
                    CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                    N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                    N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                }
            }
        }
        /// <summary>
        /// The whole QRZ lookup sits in a try with an empty catch, so any failure in the lookup,
        /// field updates or bio window ends the method silently and the entry can continue.
        /// </summary>
        private void QRZInternetLookup()
        {
            try
            {
                if (QRZInternet.QRZInternetEnabled == true)
                {
                    string Fname = "";
                    string Lname = "";
                    string Addr1 = "";
                    string Addr2 = "";
                    string Email = "";
                    string State = "";
                    string Zip = "";
                    string County = "";
                    string GridSquare = "";
                    string Lat = "";
                    string Lon = "";
                    string Dxcc = "";
                    string URLBio = "";
                    string URLImage = "";

                    // lblDialogue is handed to LookupCallsign along with the ref fields, so that
                    // call has direct access to the dialogue label.
                    if (QRZInternet.LookupCallsign(txtEntryCall.Text, ref Fname, ref Lname, ref Addr1, ref Addr2, ref Email, ref State,
                        ref Zip, ref County, ref GridSquare, ref Lat, ref Lon, ref Dxcc, ref URLBio, ref URLImage, lblDialogue) == true)
                    {
                        if (txtEntryCountryWorked.Text == "USA")
                        {
                            if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                            {
                                State = "";
                            }
                        }
                        if (LoTW.IncludeNonUSAStatesCounties == false)
                        {
                            if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                            {
                                State = "";
                                County = "";
                            }
                        }
                        txtEntryState.Text = State;
                        txtEntryCountyR.Text = County;
                        txtEntryGrid.Text = GridSquare;
                        // If the second-to-last character is a space, the last two characters are
                        // dropped. For example, "ABC D" has length 5, index 3 is a space, and the
                        // result is "ABC". The Length > 2 test keeps the Substring call in range.
                        string firstName = Fname;
                        if (firstName.Length > 2)
                        {
                            if (firstName.Substring(firstName.Length - 2, 1) == " ")
                            {
                                firstName = firstName.Substring(0, firstName.Length - 2);
                            }
                        }
                        if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = firstName;
                        string fullName = Fname + " " + Lname;
                        // Addr2 fills the city slot in the address line. The full first name, not
                        // the trimmed firstName, is used here.
                        string addressLine = (fullName + " - " + Addr1 + " - " + Addr2 + ", " + State + "  " + Zip).Trim();
                        if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                        {
                            txtEntryComments.Text =
                            txtEntryComments.Text + addressLine;
                        }
                        CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                        N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                        N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                        // A bio window opens only when bio pages are enabled and either URL is
                        // longer than one character.
                        if (QRZInternet.GetBioPage == true)
                        {
                            if (URLBio.Length > 1 || URLImage.Length > 1)
                            {
                                // Each qualifying lookup creates a new window. qrzDisplay is
                                // simply pointed at the newest one.
                                frmQRZImage NewDisplay = new frmQRZImage(this);
                                NewDisplay.URLImage = URLImage;
                                NewDisplay.URLBio = URLBio;
                                NewDisplay.CallSign = txtEntryCall.Text;
                                NewDisplay.Owner = this;
                                NewDisplay.Show();
                                qrzDisplay = NewDisplay;
                                // Focus returns to the main form so typing can continue while the
                                // bio window stays open as an owned window.
                                this.Focus();
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Uses Hamdb for the lookup. Only a record with a street address updates Comments, the
        /// bearing and distance labels, and the N3FJPTCP coordinates.
        /// </summary>
        private void HamdbDataLookup()
        {
            if (Hamdb.HamdbEnabled == true)
            {
                string Name = "";
                string FullName = "";
                string Address = "";
                string City = "";
                string Country = "";
                string State = "";
                string ZipCode = "";
                // HamDB returns no county, so one already entered stays.
                string County = txtEntryCountyR.Text;
                string Grid = "";
                string Lat = "";
                string Lon = "";
                string License = "";

                // This signature has no county parameter. County keeps the seeded box value unless
                // the non-USA filter below blanks it.
                if (Hamdb.LookupCallsign(txtEntryCall.Text, ref Name, ref FullName, ref Address, ref City, ref Country, ref State,
                    ref ZipCode, ref Lat, ref Lon, ref License, ref Grid) == true)
                {
                    if (txtEntryCountryWorked.Text == "USA")
                    {
                        if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                        {
                            State = "";
                        }
                    }
                    if (LoTW.IncludeNonUSAStatesCounties == false)
                    {
                        if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                        {
                            State = "";
                            County = "";
                        }
                    }
                    txtEntryState.Text = State;
                    txtEntryCountyR.Text = County;
                    txtEntryGrid.Text = Grid;
                    // Name is filled only into an empty box, while FullName is used only in the
                    // comment line.
                    if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = Name;
                    // Without an address, the bearing labels and the stored lookup coordinates
                    // keep whatever an earlier lookup left in them.
                    if (Address.Length > 0)
                    {
                        string addressLine = (FullName + " - " + Address + " - " + City + ", " + State + "  " + ZipCode).Trim();
                        if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                        {
                            txtEntryComments.Text =
                            txtEntryComments.Text + addressLine;
                        }
                        CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                        N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                        N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors HamdbDataLookup against CalLook, with the same parameter order, the seeded
        /// county and the address-gated bearing and coordinate update.
        /// </summary>
        private void CalLookDataLookup()
        {
            if (CalLook.CalLookEnabled == true)
            {
                string Name = "";
                string FullName = "";
                string Address = "";
                string City = "";
                string Country = "";
                string State = "";
                string ZipCode = "";
                // Callook returns no county, so one already entered stays.
                string County = txtEntryCountyR.Text;
                string Grid = "";
                string Lat = "";
                string Lon = "";
                string License = "";

                // A false return leaves every entry box as it was, including the county seeded
                // above.
                if (CalLook.LookupCallsign(txtEntryCall.Text, ref Name, ref FullName, ref Address, ref City, ref Country, ref State,
                    ref ZipCode, ref Lat, ref Lon, ref License, ref Grid) == true)
                {
                    if (txtEntryCountryWorked.Text == "USA")
                    {
                        if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                        {
                            State = "";
                        }
                    }
                    if (LoTW.IncludeNonUSAStatesCounties == false)
                    {
                        if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                        {
                            State = "";
                            County = "";
                        }
                    }
                    txtEntryState.Text = State;
                    txtEntryCountyR.Text = County;
                    txtEntryGrid.Text = Grid;
                    if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = Name;
                    // As in the Hamdb path, a result with no street address changes only state,
                    // county, grid and possibly name.
                    if (Address.Length > 0)
                    {
                        string addressLine = (FullName + " - " + Address + " - " + City + ", " + State + "  " + ZipCode).Trim();
                        if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                        {
                            txtEntryComments.Text =
                            txtEntryComments.Text + addressLine;
                        }
                        CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                        N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                        N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                    }
                }
            }
        }
        /// <summary>
        /// Wrapped in a try with an empty catch, so a lookup or parsing failure ends the method
        /// quietly and skips any field updates not yet done.
        /// </summary>
        private void HamQTHInternetLookup()
        {
            try
            {
                if (HamQTHInternet.HamQTHInternetEnabled == true)
                {
                    string Name = "";
                    string FullName = "";
                    string Address = "";
                    string City = "";
                    string Country = "";
                    string State = "";
                    string ZipCode = "";
                    string County = "";
                    string Grid = "";
                    string Lat = "";
                    string Lon = "";
                    string License = "";

                    // HamQTH supplies a county through its own ref parameter, so County starts
                    // empty rather than from the entry box, and an empty result clears the County
                    // box.
                    if (HamQTHInternet.LookupCallsign(txtEntryCall.Text, ref Name, ref FullName, ref Address, ref City, ref Country, ref State,
                        ref ZipCode, ref County, ref Grid, ref Lat, ref Lon, ref License) == true)
                    {
                        if (txtEntryCountryWorked.Text == "USA")
                        {
                            if (BandSectionStateLookup.CheckIfStateOrProvince(State) != 1)
                            {
                                State = "";
                            }
                        }
                        if (LoTW.IncludeNonUSAStatesCounties == false)
                        {
                            if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                            {
                                State = "";
                                County = "";
                            }
                        }
                        txtEntryState.Text = State;
                        txtEntryCountyR.Text = County;
                        txtEntryGrid.Text = Grid;
                        if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = Name;
                        // There is no address-length gate here. The comment line, bearing and
                        // stored coordinates are updated on every successful lookup.
                        string addressLine = (FullName + " - " + Address + " - " + City + ", " + State + "  " + ZipCode).Trim();
                        if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                        {
                            txtEntryComments.Text =
                            txtEntryComments.Text + addressLine;
                        }
                        CalculateBearingDistanceFromCallbookLookup(Lat, Lon, true);
                        N3FJPTCP.LatFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lat);
                        N3FJPTCP.LongFromCallbookLookup = StringFunctions.TryParseStringToDouble(Lon);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Calls CallData.LookupCall with the call and the country already in the entry form. Only
        /// name, state and Comments are touched; grid, county and bearing are not.
        /// </summary>
        private void ACLogCallDataLookup()
        {
            if (CallData.CallDataEnabled == true)
            {
                string FNameLookup = "";
                string LNameLookup = "";
                string NickNameLookup = "";
                string SuffixLookup = "";
                string GridLookUp = "";
                string AddressLookup = "";
                string CityLookup = "";
                string StateLookup = "";
                string CountryLookup = "";
                // Unlike the other sources, this lookup also receives txtEntryCountryWorked.Text
                // as an input.
                if (CallData.LookupCall(txtEntryCall.Text, txtEntryCountryWorked.Text, ref FNameLookup, ref LNameLookup, ref NickNameLookup, ref SuffixLookup,
                    ref GridLookUp, ref AddressLookup, ref CityLookup, ref StateLookup, ref CountryLookup) == true)
                {
                    if (txtEntryNameR.TextLength == 0) txtEntryNameR.Text = FNameLookup;
                    if (txtEntryCountryWorked.Text == "USA")
                    {
                        if (BandSectionStateLookup.CheckIfStateOrProvince(StateLookup) != 1)
                        {
                            StateLookup = "";
                        }
                    }
                    if (LoTW.IncludeNonUSAStatesCounties == false)
                    {
                        if (txtEntryCountryWorked.Text != "USA" && txtEntryCountryWorked.Text != "Alaska" && txtEntryCountryWorked.Text != "Hawaii")
                        {
                            // No county comes back from this source, so only state is cleared for
                            // countries outside USA, Alaska and Hawaii.
                            StateLookup = "";
                        }
                    }
                    txtEntryState.Text = StateLookup;
                    // The grid is appended after the name parts and goes only into Comments, never
                    // into the Grid box. The country takes the zip code's place at the end of the
                    // address line.
                    string nameAndGrid = (FNameLookup + " " +
                        LNameLookup + " " +
                        NickNameLookup + " " +
                        SuffixLookup + " " +
                        GridLookUp).Trim();
                    string addressLine = (nameAndGrid + " - " + AddressLookup + " - " + CityLookup + ", " +
                        StateLookup + "  " + CountryLookup).Trim();
                    if (txtEntryComments.Text.IndexOf(addressLine) == -1 && Variables.PlaceRetrievedAddressInCommentsField == true)
                    {
                        txtEntryComments.Text =
                        (txtEntryComments.Text + addressLine);
                    }
                }
            }
        }
        /// <summary>
        /// Both strings go through StringFunctions.CheckAndReplaceDecimalWithComma, then through
        /// double.TryParse, which uses the current culture. Both must parse. If either fails,
        /// neither label nor GetInfoFromCall changes. Every caller here passes ReverseLong as true,
        /// so a parsed longitude of 72.5 is used as -72.5.
        /// </summary>
        private void CalculateBearingDistanceFromCallbookLookup(string tLat, string tLong, bool ReverseLong)
        {
            tLat = StringFunctions.CheckAndReplaceDecimalWithComma(tLat);
            tLong = StringFunctions.CheckAndReplaceDecimalWithComma(tLong);
            double temp_Lat = 0;
            double temp_Long = 0;
            bool latdouble = double.TryParse(tLat, out temp_Lat);
            bool longdouble = double.TryParse(tLong, out temp_Long);
            if (latdouble == true)
            {
                if (longdouble == true)
                {
                    if (ReverseLong == true)
                    {
                        temp_Long = temp_Long * -1;
                    }
                    // Bearing and distance are calculated from the contact's position to the
                    // user's saved latitude and longitude. "N0" rounds to a whole number with
                    // group separators, so 1234.6 shows as "1,235" under an English culture.
                    lblFormBearing.Text = "Bearing: " + MainWorker.CalculateBearing(temp_Lat, temp_Long, Variables.userLatitude, Variables.userLongitude).ToString("N0");
                    lblFormMiles.Text = "Miles: " + MainWorker.CalculateDistance(temp_Lat, temp_Long, Variables.userLatitude, Variables.userLongitude).ToString("N0");
                    // The stored longitude is the sign-flipped value. The N3FJPTCP copies that
                    // callers store next are not flipped.
                    GetInfoFromCall.LastRetrievedLat = temp_Lat;
                    GetInfoFromCall.LastRetrievedLong = temp_Long;
                }
            }
        }
        #endregion
        #region "  Form Label Events                     "
        #region "   lblRecentContacts_Click              "
        /// <summary>
        /// Copies a one-line summary of the last item in QSOList.QSOlist to the Windows clipboard
        /// and echoes it in the dialogue label.
        /// </summary>
        private void lblRecentContacts_Click(object sender, System.EventArgs e)
        {
            try
            {
                // An empty list does nothing. Any clipboard exception is swallowed by the catch,
                // and then the dialogue label is not updated either.
                if (QSOList.QSOlist.Count > 0)
                {
                    // The result has the form "CALL, COUNTRY, FREQ, BAND MODE!". Band and mode are
                    // joined by a single space rather than a comma.
                    string lastContact = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall +
                        ", " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCountryWorked +
                        ", " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency +
                        ", " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldBand +
                        " " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldMode + "!";
                    System.Windows.Forms.Clipboard.SetText(lastContact);
                    lblDialogue.Text = "Copied to Windows Clipboard:  " + lastContact;
                }
            }
            catch { }
        }
        #endregion
        #region "   Controls: Sections                   "
        /// <summary>
        /// The label shows only the file name, and the tool tip carries the full path. Each call
        /// creates another ToolTip object.
        /// </summary>
        private void UpdateLblFileName()
        {
            lblFileName.Text =
                StringFunctions.GetFileNameFromFilePath(MainWorker.userPathFile);
            System.Windows.Forms.ToolTip FileNameToolTip = new System.Windows.Forms.ToolTip();
            FileNameToolTip.SetToolTip(lblFileName, MainWorker.userPathFile);
        }
        /// <summary>
        /// Does a linear scan of the registered section abbreviations. The comparison is exact and
        /// case-sensitive, so the section must already be upper-case. An unknown section changes
        /// nothing.
        /// </summary>
        private void ColorSectionsWorkedSingle(string section)
        {
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                if (section == MainWorker.lblSecAbbr[i])
                {
                    // The color is written only when it differs, which avoids touching an already
                    // marked label.
                    if (MainWorker.lblSecCtl[i].ForeColor != Variables.ConfirmedReceivedColor)
                        MainWorker.lblSecCtl[i].ForeColor = Variables.ConfirmedReceivedColor;
                    // The scan stops at the first match, so if two labels shared an abbreviation,
                    // only the first would be colored.
                    break;
                }
            }
        }
        private void ColorSectionsWorkedOnLoad()
        {
            // The reset must come first. Otherwise a section no longer present in the log would
            // keep its worked color from an earlier pass.
            ResetSectionColors();
            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                // QSOs with a null or empty section are skipped. Each other section is upper-cased
                // to match the stored label text.
                if (!string.IsNullOrEmpty(qso.fldSection))
                {
                    ColorSectionsWorkedSingle(qso.fldSection.ToUpper());
                }
            }
        }
        #endregion  
        #region "  Control Events                       "
        #region "   txtEntryTimeOn_Leave                 "
        /// <summary>
        /// Inserts a colon into a bare four-character time, so "1432" becomes "14:32". Any
        /// non-empty result is then checked with StringFunctions.CheckValidDateTime.
        /// </summary>
        private void txtEntryTimeOn_Leave(object sender, System.EventArgs e)
        {
            // Only exactly four characters without a colon are reformatted. "143" or "14:3" pass
            // to validation unchanged.
            if (txtEntryTimeOn.TextLength == 4)
            {
                if (txtEntryTimeOn.Text.IndexOf(":") == -1)
                {
                    txtEntryTimeOn.Text = txtEntryTimeOn.Text.Substring(0, 2) + ":" +
                        txtEntryTimeOn.Text.Substring(2, 2);
                }
            }
            if (txtEntryTimeOn.TextLength > 0)
            {
                if (StringFunctions.CheckValidDateTime(txtEntryTimeOn.Text) == false)
                {
                    // Focus is sent back to the time box before the message appears, so after OK
                    // the user is returned to fix the value. An empty box is accepted without a
                    // message.
                    txtEntryTimeOn.Focus();
                    System.Windows.Forms.MessageBox.Show(txtEntryTimeOn.Text + " is an invalid time format.",
                    "Invalid Time Format.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }
        #endregion
        #region " private functions            "
        private void UpdateScoreLabels()
        {
            // The three counts are shown as raw numbers, while the point total gets "N0" grouping,
            // for example 12345 as "12,345".
            lblScore.Text = "CW: " + MainWorker.CWContactCount + "   Phone: " + MainWorker.PHContactCount + "   Digital: " + MainWorker.DIGContactCount
                + "   Points: " + MainWorker.TotalContactPoints.ToString("N0");
        }
        #endregion
        #region "   Timers                               "
        private void UpdateTimeLabels()
        {
        }
        /// <summary>
        /// Runs the minute housekeeping. The keep-alive counter advances only when telnet is
        /// enabled, TelnetDXDataSource returns 0 and keep-alive is on. The web status uploader then
        /// gets its minute tick.
        /// </summary>
        private void tmrMinute_Tick(object sender, System.EventArgs e)
        {
            try
            {
                UpdateTimeLabels();
                // These checks share one try block with the uploader call. An exception thrown
                // here skips WebContestStatusUploader.MinuteTick for this tick, and the empty
                // catch hides it.
                if (MainWorker.telnetWorker.TelnetEnabled() == true)
                {
                    if (MainWorker.telnetWorker.TelnetDXDataSource() == 0)
                    {
                        if (MainWorker.telnetWorker.TelnetKeepAliveEnabled() == true)
                        {
                            MainWorker.telnetWorker.IncrementKeepAliveCounter();
                        }
                    }
                }
                WebContestStatusUploader.MinuteTick();
            }
            catch { }
        }
        #endregion
        #endregion
        #endregion  
        #endregion
    }
}
