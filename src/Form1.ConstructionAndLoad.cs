/*
 * Builds and opens the main logging window. The constructor starts the shared worker and shows the
 * logo. It then subscribes to incoming telnet data and creates the network chat objects. Once
 * InitializeComponent has created the controls, it registers each entry control with the layout
 * engine under a group name, with a tab order and a default visibility, and then loads the saved
 * layout. Form1_Load sets up the contact list (65 columns) and the DX spot list (14 columns),
 * applies saved column settings, fonts, colours and window size, and finally clears LoadingForm1.
 */
using Microsoft.VisualBasic;
using OmniRigX;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created as a field initializer, so it exists before the constructor body runs.
        /// </summary>
        private RigInterface RFI = new RigInterface();

        /// <summary>
        /// Starts at -1, which matches no column index.
        /// </summary>
        private int sortColumn = -1;

        /// <summary>
        /// Set to true here and cleared to false only at the very end of Form1_Load.
        /// </summary>
        private bool LoadingForm1 = true;

        private bool NeedToSaveColumnWidth3 = true;

        private bool NeedToSaveDXColumnWidth3 = true;

        private string LastBandOverlapAlert = "";

        private string LastCallSearchedForCallCommentsTabTracking = "";

        /// <summary>
        /// Fixed at 50 slots from construction; the array is never resized in this file.
        /// </summary>
        public string[] StateList = new string[50];

        /// <summary>
        /// Starts as an empty array rather than null, so a length check or a loop over it works
        /// before any data is loaded.
        /// </summary>
        private string[] LookupSectionAbbreviation = new string[0];

        /// <summary>
        /// Also starts empty, paired with LookupSectionAbbreviation above.
        /// </summary>
        private string[] LookupSectionName = new string[0];

        private string ShowWatchListSafeCall = "";

        private string ShowWatchListSafeDescription = "";

        private bool TCPEntryVerified = true;

        private string LastEnteredCall = "";

        /// <summary>
        /// A plain Form instance created with the main form.
        /// </summary>
        private Form qrzDisplay = new Form();

        /// <summary>
        /// Everything runs inside one try block. A failure anywhere is reported but not rethrown,
        /// so construction still completes and the window can load with only part of its setup
        /// done.
        /// </summary>
        public Form1()
        {
            try
            {
                // Runs first, before the logo, the subscriptions or any control exists.
                MainWorker.OnStart();

                #region Preloader

                // used to show logo while main program is loading
                DisplayLogo();

                #endregion Preloader

                // Registers TCPDataHasArrived with the shared telnet worker, so arriving data is
                // routed into this form.
                MainWorker.telnetWorker.Subscribe(TCPDataHasArrived);
                // The same NBaC instance is passed to the network display form on the next line,
                // so both objects work on one shared instance.
                NBaC = new NetworkBandAndChat();
                formNetworkDisplay = new frmNetworkDisplay(NBaC);

                // Creates the designer controls. Every RegisterControl call below passes control
                // fields, so those calls must stay after this line or they would pass null.
                InitializeComponent();

                // From here on, each field group pairs a group name with its label, text box and
                // "new" label. The same exact string, spaces included, is the key for
                // RegisterControl, SetTabIndex and SetVisibility.
                mcge = new MobileControlGroupEngine();


                // A layout path shorter than 2 characters counts as unset. A path naming a file
                // that does not exist also falls back to the default per-user file. For example,
                // "" and a path to a missing file both give the default CustomFieldsDisplayed.xml.
                if (Variables.EntryFieldLayoutPath.Length < 2 || !ApplicationPath.FileExists(Variables.EntryFieldLayoutPath))
                {
                    // Builds the default path from the per-user settings folder.
                    mcge.DataFile = MainWorker.userPathSettings + "\\CustomFieldsDisplayed.xml";
                }
                else
                {
                    // Uses the configured path only when it is long enough and the file exists.
                    mcge.DataFile = Variables.EntryFieldLayoutPath;
                }

                // The Call group has three controls and gets tab index 0, so it is first in the
                // tab order.
                mcge.RegisterControl("Call", lblEntryCall);
                mcge.RegisterControl("Call", txtEntryCall);
                mcge.RegisterControl("Call", lblNewCall);
                mcge.SetOnlyMovable("Call", true); // locks call field in place
                mcge.SetTabIndex("Call", 0);

                // Tab indices go up by one per group in registration order, from 0 for Call to 59
                // for 1010.
                mcge.RegisterControl("Date", lblEntryDate);
                mcge.RegisterControl("Date", txtEntryDate);
                mcge.SetTabIndex("Date", 1);

                mcge.RegisterControl("Band", lblEntryBand);
                mcge.RegisterControl("Band", txtEntryBand);
                mcge.SetTabIndex("Band", 2);

                mcge.RegisterControl("Mode", lblEntryMode);
                mcge.RegisterControl("Mode", txtEntryMode);
                mcge.SetTabIndex("Mode", 3);

                mcge.RegisterControl("Power", lblEntryPower);
                mcge.RegisterControl("Power", txtEntryPower);
                mcge.SetTabIndex("Power", 4);

                mcge.RegisterControl("Time On", lblEntryTimeOn);
                mcge.RegisterControl("Time On", txtEntryTimeOn);
                mcge.SetTabIndex("Time On", 5);

                mcge.RegisterControl("Sent", lblEntryRSTs);
                mcge.RegisterControl("Sent", txtEntryRSTS);
                mcge.SetTabIndex("Sent", 6);

                mcge.RegisterControl("Rec", lblEntryRSTr);
                mcge.RegisterControl("Rec", txtEntryRSTR);
                mcge.SetTabIndex("Rec", 7);

                mcge.RegisterControl("Country", lblEntryCoountry);
                mcge.RegisterControl("Country", txtEntryCountryWorked);
                mcge.RegisterControl("Country", lblNewCountry);
                mcge.SetTabIndex("Country", 8);

                mcge.RegisterControl("Name", lblEntryName);
                mcge.RegisterControl("Name", txtEntryNameR);
                mcge.SetTabIndex("Name", 9);

                mcge.RegisterControl("State", lblEntryST);
                mcge.RegisterControl("State", lblNewState);
                mcge.RegisterControl("State", txtEntryState);
                mcge.SetTabIndex("State", 10);

                mcge.RegisterControl("County", lblEntryCounty);
                mcge.RegisterControl("County", lblNewCounty);
                mcge.RegisterControl("County", txtEntryCountyR);
                mcge.SetTabIndex("County", 11);

                mcge.RegisterControl("Frequency", lblEntryFrequency);
                mcge.RegisterControl("Frequency", txtEntryFrequency);
                mcge.SetTabIndex("Frequency", 12);

                mcge.RegisterControl("Other", lblEntryOther1);
                mcge.RegisterControl("Other", lblNewOther1);
                mcge.RegisterControl("Other", txtEntryOther1);
                mcge.SetTabIndex("Other", 13);

                mcge.RegisterControl("Comments", lblEntryComments);
                mcge.RegisterControl("Comments", txtEntryComments);
                mcge.SetTabIndex("Comments", 14);

                mcge.RegisterControl("Time Off", lblEntryTimeOff);
                mcge.RegisterControl("Time Off", txtEntryTimeOff);
                mcge.SetTabIndex("Time Off", 15);

                // The QSL check boxes, the log button and the bearing, miles and continent labels
                // each form a group of a single control.
                mcge.RegisterControl("QSL Sent", chkQSLSent);
                mcge.SetTabIndex("QSL Sent", 16);

                mcge.RegisterControl("QSL Rcvd", chkQSLRcvd);
                mcge.SetTabIndex("QSL Rcvd", 17);

                mcge.RegisterControl("Log Contact", btnLogContact);
                mcge.SetTabIndex("Log Contact", 18);

                mcge.RegisterControl("Bearing", lblFormBearing);
                mcge.SetTabIndex("Bearing", 19);

                mcge.RegisterControl("Miles", lblFormMiles);
                mcge.SetTabIndex("Miles", 20);

                mcge.RegisterControl("Cont", lblFormContinent);
                mcge.SetTabIndex("Cont", 21);

                // This group is registered and then hidden by default through
                // SetVisibility(false).
                mcge.RegisterControl("Current time if blank", chkCurrentIfBlank);
                mcge.SetTabIndex("Current time if blank", 22);
                mcge.SetVisibility("Current time if blank", false);

                // Both the time label and its AM/PM label sit in one group, so they are registered
                // together as one unit.
                mcge.RegisterControl("Time", lblFormTimeRegular);
                mcge.RegisterControl("Time", lblFormAMPM);
                mcge.SetTabIndex("Time", 23);

                mcge.RegisterControl("Time UTC", lblFormUTC);
                mcge.RegisterControl("Time UTC", lblFormTimeUTC);
                mcge.SetTabIndex("Time UTC", 24);

                // From Age onward, every group is set hidden by default except Spot DX Button,
                // which is explicitly set visible.
                mcge.RegisterControl("Age", lblEntryAge);
                mcge.RegisterControl("Age", txtEntryAge);
                mcge.SetTabIndex("Age", 25);
                mcge.SetVisibility("Age", false);

                // Groups with a third "New" label register it under the same name as the entry
                // label and text box.
                mcge.RegisterControl("ARCI", lblEntryARCI);
                mcge.RegisterControl("ARCI", txtEntryARCI);
                mcge.RegisterControl("ARCI", lblNewARCI);
                mcge.SetTabIndex("ARCI", 26);
                mcge.SetVisibility("ARCI", false);

                mcge.RegisterControl("Category", lblEntryCategory);
                mcge.RegisterControl("Category", txtEntryCategory);
                mcge.SetTabIndex("Category", 27);
                mcge.SetVisibility("Category", false);

                mcge.RegisterControl("Check", lblEntryCheck);
                mcge.RegisterControl("Check", txtEntryCheck);
                mcge.SetTabIndex("Check", 28);
                mcge.SetVisibility("Check", false);

                mcge.RegisterControl("Class", lblEntryClass);
                mcge.RegisterControl("Class", txtEntryClass);
                mcge.SetTabIndex("Class", 29);
                mcge.SetVisibility("Class", false);

                mcge.RegisterControl("Conf By R", lblEntryQSLConfByR);
                mcge.RegisterControl("Conf By R", txtEntryQSLConfByR);
                mcge.SetTabIndex("Conf By R", 30);
                mcge.SetVisibility("Conf By R", false);

                mcge.RegisterControl("Conf By S", lblEntryQSLConfByS);
                mcge.RegisterControl("Conf By S", txtEntryQSLConfByS);
                mcge.SetTabIndex("Conf By S", 31);
                mcge.SetVisibility("Conf By S", false);

                mcge.RegisterControl("Continent", lblEntryContinent);
                mcge.RegisterControl("Continent", txtEntryContinent);
                mcge.RegisterControl("Continent", lblNewContinent);
                mcge.SetTabIndex("Continent", 32);
                mcge.SetVisibility("Continent", false);

                mcge.RegisterControl("CQZone", lblEntryCQZone);
                mcge.RegisterControl("CQZone", txtEntryCQZone);
                mcge.RegisterControl("CQZone", lblNewCQZ);
                mcge.SetTabIndex("CQZone", 33);
                mcge.SetVisibility("CQZone", false);

                mcge.RegisterControl("Fists", lblEntryFists);
                mcge.RegisterControl("Fists", txtEntryFists);
                mcge.RegisterControl("Fists", lblNewFists);
                mcge.SetTabIndex("Fists", 34);
                mcge.SetVisibility("Fists", false);

                mcge.RegisterControl("Grid", lblEntryGrid);
                mcge.RegisterControl("Grid", txtEntryGrid);
                mcge.RegisterControl("Grid", lblNewGrid);
                mcge.SetTabIndex("Grid", 35);
                mcge.SetVisibility("Grid", false);

                mcge.RegisterControl("IARU", lblEntryIARUzone);
                mcge.RegisterControl("IARU", txtEntryIARUzone);
                mcge.RegisterControl("IARU", lblNewIARU);
                mcge.SetTabIndex("IARU", 36);
                mcge.SetVisibility("IARU", false);

                mcge.RegisterControl("IOTA", lblEntryIOTA);
                mcge.RegisterControl("IOTA", txtEntryIOTA);
                mcge.RegisterControl("IOTA", lblNewIOTA);
                mcge.SetTabIndex("IOTA", 37);
                mcge.SetVisibility("IOTA", false);

                mcge.RegisterControl("ITUZ", lblEntryITUz);
                mcge.RegisterControl("ITUZ", txtEntryITUz);
                mcge.RegisterControl("ITUZ", lblNewITUZ);
                mcge.SetTabIndex("ITUZ", 38);
                mcge.SetVisibility("ITUZ", false);

                mcge.RegisterControl("LightHouse", lblEntryLightHouse);
                mcge.RegisterControl("LightHouse", txtEntryLightHouse);
                mcge.RegisterControl("LightHouse", lblNewLightHouse);
                mcge.SetTabIndex("LightHouse", 39);
                mcge.SetVisibility("LightHouse", false);

                // Other2 to Other8 follow the same three-control pattern as Other, with tab
                // indices 40 to 46 and hidden by default.
                mcge.RegisterControl("Other2", lblEntryOther2);
                mcge.RegisterControl("Other2", txtEntryOther2);
                mcge.RegisterControl("Other2", lblNewOther2);
                mcge.SetTabIndex("Other2", 40);
                mcge.SetVisibility("Other2", false);

                mcge.RegisterControl("Other3", lblEntryOther3);
                mcge.RegisterControl("Other3", txtEntryOther3);
                mcge.RegisterControl("Other3", lblNewOther3);
                mcge.SetTabIndex("Other3", 41);
                mcge.SetVisibility("Other3", false);

                mcge.RegisterControl("Other4", lblEntryOther4);
                mcge.RegisterControl("Other4", txtEntryOther4);
                mcge.RegisterControl("Other4", lblNewOther4);
                mcge.SetTabIndex("Other4", 42);
                mcge.SetVisibility("Other4", false);

                mcge.RegisterControl("Other5", lblEntryOther5);
                mcge.RegisterControl("Other5", txtEntryOther5);
                mcge.RegisterControl("Other5", lblNewOther5);
                mcge.SetTabIndex("Other5", 43);
                mcge.SetVisibility("Other5", false);

                mcge.RegisterControl("Other6", lblEntryOther6);
                mcge.RegisterControl("Other6", txtEntryOther6);
                mcge.RegisterControl("Other6", lblNewOther6);
                mcge.SetTabIndex("Other6", 44);
                mcge.SetVisibility("Other6", false);

                mcge.RegisterControl("Other7", lblEntryOther7);
                mcge.RegisterControl("Other7", txtEntryOther7);
                mcge.RegisterControl("Other7", lblNewOther7);
                mcge.SetTabIndex("Other7", 45);
                mcge.SetVisibility("Other7", false);

                mcge.RegisterControl("Other8", lblEntryOther8);
                mcge.RegisterControl("Other8", txtEntryOther8);
                mcge.RegisterControl("Other8", lblNewOther8);
                mcge.SetTabIndex("Other8", 46);
                mcge.SetVisibility("Other8", false);

                mcge.RegisterControl("Prefix", lblEntryPrefix);
                mcge.RegisterControl("Prefix", txtEntryPrefix);
                mcge.RegisterControl("Prefix", lblNewPrefix);
                mcge.SetTabIndex("Prefix", 47);
                mcge.SetVisibility("Prefix", false);

                mcge.RegisterControl("Points", lblEntryPoints);
                mcge.RegisterControl("Points", txtEntryPoints);
                mcge.SetTabIndex("Points", 48);
                mcge.SetVisibility("Points", false);

                mcge.RegisterControl("Precedence", lblEntryPrecdence);
                mcge.RegisterControl("Precedence", txtEntryPrecedence);
                mcge.SetTabIndex("Precedence", 49);
                mcge.SetVisibility("Precedence", false);

                mcge.RegisterControl("Prop Mode", lblEntryPropMode);
                mcge.RegisterControl("Prop Mode", txtEntryPropMode);
                mcge.SetTabIndex("Prop Mode", 50);
                mcge.SetVisibility("Prop Mode", false);

                mcge.RegisterControl("QTH Group", lblEntryQTHGroup);
                mcge.RegisterControl("QTH Group", txtEntryQTHGroup);
                mcge.RegisterControl("QTH Group", lblNewQTHGroup);
                mcge.SetTabIndex("QTH Group", 51);
                mcge.SetVisibility("QTH Group", false);

                mcge.RegisterControl("Satellite Name", lblEntrySatName);
                mcge.RegisterControl("Satellite Name", txtEntrySatName);
                mcge.RegisterControl("Satellite Name", lblNewSatName);
                mcge.SetTabIndex("Satellite Name", 52);
                mcge.SetVisibility("Satellite Name", false);

                mcge.RegisterControl("Section", lblEntrySection);
                mcge.RegisterControl("Section", txtEntrySection);
                mcge.RegisterControl("Section", lblNewSec);
                mcge.SetTabIndex("Section", 53);
                mcge.SetVisibility("Section", false);

                // The group key "St Snt" matches the list column header "St Snt" used in
                // Form1_Load.
                mcge.RegisterControl("St Snt", lblEntrySPC);
                mcge.RegisterControl("St Snt", txtEntrySPC);
                mcge.RegisterControl("St Snt", lblNewSPC);
                mcge.SetTabIndex("St Snt", 54);
                mcge.SetVisibility("St Snt", false);

                mcge.RegisterControl("SPC#", lblEntrySpcNum);
                mcge.RegisterControl("SPC#", txtEntrySpcNum);
                mcge.RegisterControl("SPC#", lblNewSPCNum);
                mcge.SetTabIndex("SPC#", 55);
                mcge.SetVisibility("SPC#", false);

                mcge.RegisterControl("Serial No Rec", lblEntrySerialNoRec);
                mcge.RegisterControl("Serial No Rec", txtEntrySerialNoR);
                mcge.SetTabIndex("Serial No Rec", 56);
                mcge.SetVisibility("Serial No Rec", false);

                mcge.RegisterControl("Serial No Sent", lblEntrySerialNoS);
                mcge.RegisterControl("Serial No Sent", txtEntrySerialNoS);
                mcge.SetTabIndex("Serial No Sent", 57);
                mcge.SetVisibility("Serial No Sent", false);

                // The only group from this point onward that is explicitly set visible.
                mcge.RegisterControl("Spot DX Button", btnSpotLast);
                mcge.SetTabIndex("Spot DX Button", 58);
                mcge.SetVisibility("Spot DX Button", true);

                mcge.RegisterControl("1010", lblEntry1010);
                mcge.RegisterControl("1010", txtEntry1010);
                mcge.RegisterControl("1010", lblNew1010);
                mcge.SetTabIndex("1010", 59);
                mcge.SetVisibility("1010", false);

                // Uses tab index 1002, far past the 0–59 range of the other groups, and is hidden.
                // Form1_Load also hides lblEntryUserFrequency directly.
                mcge.RegisterControl("Frequency Display", lblEntryUserFrequency);
                mcge.SetTabIndex("Frequency Display", 1002);
                mcge.SetVisibility("Frequency Display", false);

                // Called only after every group, tab index and default visibility above has been
                // set, so any saved layout it applies comes after those defaults.
                mcge.LoadSavedPositions();

                // Adds items to the View menu after the layout engine is ready.
                TelvalinExtensions.AppendMenuItems(viewToolStripMenuItem);
            }
            catch (Exception ex)
            {
                // Shows the message, source, stack trace and target site for the exception and for
                // each inner exception, built by GetExceptionDetailsForm1.
                MessageBox.Show("Error starting program from Form1().\r\n\r\n" + GetExceptionDetailsForm1(ex), "Error Starting Program", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Copies the exception details to the clipboard, using a separate helper from the
                // one used for the dialog text.
                Clipboard.SetText(StringFunctions.GetExceptionDetails(ex));
            }
        }

        /// <summary>
        /// Builds the text recursively down the InnerException chain and stops with "" when it
        /// reaches null. An exception with one inner exception gives two blocks, each followed by a
        /// blank line. TargetSite may be null; the ?. operator turns it into null, and string
        /// concatenation treats that as empty.
        /// </summary>
        private string GetExceptionDetailsForm1(Exception ex)
        {
            if (ex != null)
            {
                return "Message: " + ex.Message
                    + "\r\nSource: " + ex.Source
                    + "\r\nStackTrace: " + ex.StackTrace
                    + "\r\nTargetSite: " + ex.TargetSite?.ToString()
                    + "\r\n\r\n" + GetExceptionDetailsForm1(ex.InnerException);
            }
            else return "";
        }

        /// <summary>
        /// Runs after the constructor. Steps are ordered: build the list columns and defaults,
        /// apply saved column settings, resize, apply fonts and colours, restore the window
        /// position, then run OnStart and mark loading as finished.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            HideNewLabels();
            // Hidden here as well as through the layout engine's "Frequency Display" group.
            lblEntryUserFrequency.Visible = false;
            webBrowser1.SendToBack();

            UpdateTitleBar();

            // Two parallel lists: entry i of myHeaders pairs with entry i of myHeaderWidths. The
            // //n comments give the column index that the DisplayIndex and TextAlign lines below
            // refer to, so inserting a header shifts every later index.
            List<string> myHeaders = new List<string>();
            List<int> myHeaderWidths = new List<int>();

            myHeaders.Add("Rec#"); //0
            myHeaderWidths.Add(90);
            myHeaders.Add("Age"); //1
            myHeaderWidths.Add(90);
            myHeaders.Add("ARCI"); //2
            myHeaderWidths.Add(120);
            myHeaders.Add("Bnd"); //3
            myHeaderWidths.Add(80);
            myHeaders.Add("Call"); //4
            myHeaderWidths.Add(150);
            myHeaders.Add("Category"); //5
            myHeaderWidths.Add(120);
            myHeaders.Add("Check"); //6
            myHeaderWidths.Add(120);
            myHeaders.Add("Class"); //7
            myHeaderWidths.Add(120);
            myHeaders.Add("Comments"); //8
            myHeaderWidths.Add(200);
            myHeaders.Add("PC Name"); //9
            myHeaderWidths.Add(120);
            myHeaders.Add("Contest ID"); //10
            myHeaderWidths.Add(120);
            myHeaders.Add("Cont"); //11
            myHeaderWidths.Add(120);
            myHeaders.Add("DXCC"); //12
            myHeaderWidths.Add(120);
            myHeaders.Add("Country"); //13
            myHeaderWidths.Add(200);
            myHeaders.Add("County"); //14
            myHeaderWidths.Add(150);
            myHeaders.Add("County S"); //15
            myHeaderWidths.Add(150);
            myHeaders.Add("CQz"); //16
            myHeaderWidths.Add(120);
            myHeaders.Add("Date   /   Time"); //17
            myHeaderWidths.Add(210);
            myHeaders.Add("Fists"); //18
            myHeaderWidths.Add(120);
            myHeaders.Add("Frequency"); //19
            myHeaderWidths.Add(150);
            // Future1 and Future2 get width 0, so they exist in the list but take no visible
            // space.
            myHeaders.Add("Future1"); //20
            myHeaderWidths.Add(0);
            myHeaders.Add("Future2"); //21
            myHeaderWidths.Add(0);
            myHeaders.Add("Grid"); //22
            myHeaderWidths.Add(120);
            myHeaders.Add("Grid S"); //23
            myHeaderWidths.Add(120);
            myHeaders.Add("IARUz"); //24
            myHeaderWidths.Add(120);
            myHeaders.Add("Initials"); //25
            myHeaderWidths.Add(150);
            myHeaders.Add("IOTA"); //26
            myHeaderWidths.Add(120);
            myHeaders.Add("ITUz"); //27
            myHeaderWidths.Add(120);
            myHeaders.Add("Lighthouse"); //28
            myHeaderWidths.Add(150);
            myHeaders.Add("Mode"); //29
            myHeaderWidths.Add(90);
            myHeaders.Add("Mode Tst"); //30
            myHeaderWidths.Add(150);
            myHeaders.Add("Name"); //31
            myHeaderWidths.Add(120);
            myHeaders.Add("Name S"); //32
            myHeaderWidths.Add(120);
            myHeaders.Add("Operator"); //33
            myHeaderWidths.Add(150);
            myHeaders.Add("Other"); //34
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 2"); //35
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 3"); //36
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 4"); //37
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 5"); //38
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 6"); //39
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 7"); //40
            myHeaderWidths.Add(120);
            myHeaders.Add("Other 8"); //41
            myHeaderWidths.Add(120);
            myHeaders.Add("Pnts"); //42
            myHeaderWidths.Add(90);
            myHeaders.Add("Power"); //43
            myHeaderWidths.Add(100);
            myHeaders.Add("Prec"); //44
            myHeaderWidths.Add(100);
            myHeaders.Add("Pfx"); //45
            myHeaderWidths.Add(120);
            myHeaders.Add("Prop Mode"); //46
            myHeaderWidths.Add(120);
            myHeaders.Add("R Conf By"); //47
            myHeaderWidths.Add(150);
            myHeaders.Add("S Conf By"); //48
            myHeaderWidths.Add(150);
            myHeaders.Add("R"); //49
            myHeaderWidths.Add(60);
            myHeaders.Add("S"); //50
            myHeaderWidths.Add(60);
            myHeaders.Add("QTH Grp"); //51
            myHeaderWidths.Add(150);
            myHeaders.Add("Rec"); //52
            myHeaderWidths.Add(90);
            myHeaders.Add("Snt"); //53
            myHeaderWidths.Add(90);
            myHeaders.Add("Sat Name"); //54
            myHeaderWidths.Add(150);
            myHeaders.Add("Sec"); //55
            myHeaderWidths.Add(120);
            myHeaders.Add("# R"); //56
            myHeaderWidths.Add(120);
            myHeaders.Add("# S"); //57
            myHeaderWidths.Add(120);
            myHeaders.Add("St Snt"); //58
            myHeaderWidths.Add(120);
            myHeaders.Add("SPC#"); //59
            myHeaderWidths.Add(120);
            myHeaders.Add("ST"); //60
            myHeaderWidths.Add(90);
            myHeaders.Add("Station"); //61
            myHeaderWidths.Add(120);
            myHeaders.Add("10-10"); //62
            myHeaderWidths.Add(120);
            myHeaders.Add("Off"); //63
            myHeaderWidths.Add(100);
            myHeaders.Add("TrnID"); //64
            myHeaderWidths.Add(120);

            // Headers are set before widths, and both arrays hold 65 entries (indices 0–64).
            ListviewManager.SetHeaders(listView1, myHeaders.ToArray(), true);
            ListviewManager.SetHeaderWidths(listView1, myHeaderWidths.ToArray());

            // Each column is moved to a display position one higher than the previous line, from 1
            // to 26. Setting a DisplayIndex shifts the columns in between, but positions already
            // filled stay put because each new target comes after them. Rec# keeps position 0. The
            // resulting order is Rec#, Call, Date/Time, Bnd, Mode, Power, Snt, Rec, Off, Country,
            // ST, County, Name, Other, S, R, Comments, Frequency, 10-10, Grid, Cont, CQz, ITUz,
            // IARUz, IOTA, Lighthouse, Pfx, then the remaining columns.
            listView1.Columns[4].DisplayIndex = 1;
            listView1.Columns[17].DisplayIndex = 2;
            listView1.Columns[3].DisplayIndex = 3;
            listView1.Columns[29].DisplayIndex = 4;
            listView1.Columns[43].DisplayIndex = 5;
            listView1.Columns[53].DisplayIndex = 6;
            listView1.Columns[52].DisplayIndex = 7;
            listView1.Columns[63].DisplayIndex = 8;
            listView1.Columns[13].DisplayIndex = 9;
            listView1.Columns[60].DisplayIndex = 10;
            listView1.Columns[14].DisplayIndex = 11;
            listView1.Columns[31].DisplayIndex = 12;
            listView1.Columns[34].DisplayIndex = 13;
            listView1.Columns[50].DisplayIndex = 14;
            listView1.Columns[49].DisplayIndex = 15;
            listView1.Columns[8].DisplayIndex = 16;
            listView1.Columns[19].DisplayIndex = 17;
            listView1.Columns[62].DisplayIndex = 18;
            listView1.Columns[22].DisplayIndex = 19;
            listView1.Columns[11].DisplayIndex = 20;
            listView1.Columns[16].DisplayIndex = 21;
            listView1.Columns[27].DisplayIndex = 22;
            listView1.Columns[24].DisplayIndex = 23;
            listView1.Columns[26].DisplayIndex = 24;
            listView1.Columns[28].DisplayIndex = 25;
            listView1.Columns[45].DisplayIndex = 26;

            // Right-aligns a chosen set of columns, including Age, Bnd, Frequency, Pnts, Power and
            // TrnID. The indices refer to the //n numbering above, not to display positions.
            listView1.Columns[1].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[2].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[3].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[6].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[12].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[16].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[18].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[19].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[24].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[27].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[42].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[43].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[56].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[57].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[62].TextAlign = HorizontalAlignment.Right;
            listView1.Columns[64].TextAlign = HorizontalAlignment.Right;

            listView1.HideSelection = true;

            // The radio button and the menu item show the configured list count. For example, a
            // count of 50 gives "Last 50".
            radioButtonLast20.Text = "Last " + Variables.MainListDefaultCount.ToString();
            last50ToolStripMenuItem.Text = "Last " + Variables.MainListDefaultCount.ToString();

            AssignOtherLabels();

            // Saved column widths and order are loaded after the defaults above, so they are
            // applied on top of those defaults.
            LoadColumnWidth();
            LoadColumnOrder();

            List<string> dxHeaders = new List<string>();
            List<int> dxHeaderWidths = new List<int>();

            // The DX spot list uses the same parallel-list pattern with 14 columns (0–13). The Rec
            // column has width 0, so it is not shown.
            dxHeaders.Add("Rec"); //0
            dxHeaderWidths.Add(0);
            dxHeaders.Add("Call"); //1
            dxHeaderWidths.Add(175);
            dxHeaders.Add("Frequency"); //2
            dxHeaderWidths.Add(135);
            dxHeaders.Add("QTH"); //3
            dxHeaderWidths.Add(170);
            dxHeaders.Add("Band"); //4
            dxHeaderWidths.Add(80);
            dxHeaders.Add("Mode"); //5
            dxHeaderWidths.Add(80);
            dxHeaders.Add("Status"); //6
            dxHeaderWidths.Add(180);
            dxHeaders.Add("Comments"); //7
            dxHeaderWidths.Add(450);
            dxHeaders.Add("Pfx"); //8
            dxHeaderWidths.Add(90);
            dxHeaders.Add("Time"); //9
            dxHeaderWidths.Add(100);
            dxHeaders.Add("Cont"); //10
            dxHeaderWidths.Add(70);
            dxHeaders.Add("Bearing"); //11
            dxHeaderWidths.Add(90);
            dxHeaders.Add("Distance"); //12
            dxHeaderWidths.Add(90);
            dxHeaders.Add("On Line"); //13
            dxHeaderWidths.Add(90);
            ListviewManager.SetHeaders(lvDXSpot, dxHeaders.ToArray(), true);
            ListviewManager.SetHeaderWidths(lvDXSpot, dxHeaderWidths.ToArray());

            // As with the contact list, alignment is set by column index. Here some columns are
            // centred as well as right-aligned.
            lvDXSpot.Columns[2].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[4].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[5].TextAlign = HorizontalAlignment.Center;
            lvDXSpot.Columns[6].TextAlign = HorizontalAlignment.Center;
            lvDXSpot.Columns[10].TextAlign = HorizontalAlignment.Center;
            lvDXSpot.Columns[11].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[12].TextAlign = HorizontalAlignment.Right;
            lvDXSpot.Columns[13].TextAlign = HorizontalAlignment.Center;


            // Saved DX column order is applied only after the DX headers exist.
            LoadColumnOrderDXSpots();

            // Clears every entry text box before sizing and styling begin.
            FormFunctions.ClearAllEntryTextBoxes(this);

            // Records the list height as a fraction of the 1014-pixel reference height. It runs
            // before the resize below changes the height. For example, a 507-pixel list gives 0.5.
            Variables.MainListSizePercentageReset = (double)listView1.Height / 1014;

            const double expectedHeight = 1014;
            const double expectedWidth = 1904;
            // Resizes the form to the 1904 x 1014 reference size that the constants above
            // describe.
            FormResize.Resize(this, 1, 0, 1904, 1014, true);

            // These reference values are taken after the resize, so they describe the form at
            // reference size.
            OriginalFormHeightForReferenceResizing = ClientSize.Height;
            OriginalRecentContactsTopForReferenceResizing = lblEntryRecentContacts.Top;

            double height = this.ClientRectangle.Height;
            double width = this.ClientRectangle.Width;
            // The multipliers are reference size divided by actual client size. For example, a
            // 1280 x 720 client area gives 1904/1280 = 1.4875 horizontally and 1014/720 ≈ 1.408
            // vertically.
            mcge.HorizontalSaveMultiplier = expectedWidth / width;
            mcge.VerticalSaveMultiplier = expectedHeight / height;


            // A saved list-size percentage of 0 or below leaves the list at its default height.
            if (Variables.MainListSizePercentage > 0)
            {
                ResizeListView();
            }

            // Captures the designer fonts as restore values before saved appearance settings are
            // applied below.
            Variables.RestoreTextBoxFont = txtEntryCall.Font;
            Variables.RestoreFormFont = lblFormUTC.Font;
            Variables.RestoreFormBearingDistContFont = lblFormBearing.Font;
            Variables.RestoreMenuFont = menuStrip1.Font;
            Variables.RestoreMainListFont = listView1.Font;
            Variables.RestoreDXListFont = lvDXSpot.Font;
            Variables.RestoreLabelFont = lblEntryCall.Font;

            chkCurrentIfBlank.Checked = Variables.TimeOffOption;
            chkCurrentIfBlank.Text = "Current time\r\nif blank";
            timeOffIfBlankLogCurrentTimeToolStripMenuItem.Checked = Variables.TimeOffOption;

            // A null MainListFont is treated as having no saved appearance. In that case the
            // current control colours and fonts are copied into Variables as the starting
            // settings. Otherwise AssignColors applies the saved ones.
            if (Variables.MainListFont != null)
            {
                AssignColors(true);
                txtEntryCall.BackColor = Variables.ActiveTextBoxBackColor;
            }
            else
            {
                Variables.FormColor = this.BackColor;
                Variables.FormForeColor = lblFormBearing.ForeColor;
                Variables.LabelBackColor = lblEntryCall.BackColor;
                Variables.LabelForeColor = lblEntryCall.ForeColor;
                Variables.ActiveTextBoxBackColor = txtEntryCall.BackColor;
                Variables.MainListFont = listView1.Font;
                Variables.DXListFont = lvDXSpot.Font;
                Variables.FormFont = lblFormAMPM.Font;
                Variables.FormBearingDistContFont = lblFormBearing.Font;
                Variables.FormMenuFont = menuStrip1.Font;
                Variables.LabelFont = lblEntryCall.Font;
                Variables.TextBoxBackColor = txtEntryCall.BackColor;
                Variables.TextBoxForeColor = txtEntryCall.ForeColor;
                Variables.TextBoxFont = txtEntryCall.Font;
            }

            // Shrinks the form only when the size factor is strictly between 0.2 and 1. For
            // example, 0.8 shrinks it, while exactly 1 or 0.2 leaves it unchanged.
            if (Variables.userFormSize < 1 && Variables.userFormSize > .2)
            {
                FormResize.MakeFormPercentageSmaller(this, Variables.userFormSize, true);
            }

            // Restores position and size only when both saved dimensions are above 100. It first
            // tries the per-form XML file named after this form. If that returns false, it uses
            // the manual location and size values instead.
            if (Variables.FormHeight > 100 && Variables.FormWidth > 100)
            {
                if (!FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\" + this.Name + ".xml", false, true, false, true, Variables.userFormSize))
                {
                    FormResize.CheckForValidManualLocationAndSizeAndShow(this, Variables.FormLocationX, Variables.FormLocationY, Variables.FormHeight, Variables.FormWidth, false, true, true);
                }
            }

            // These static fields must be set before ResizeForDXSpotting is called on the next
            // lines.
            ResizeDXSpotting.f = this;
            ResizeDXSpotting.c = lvDXSpot;

            // The DX spotting layout is applied only when telnet is enabled.
            if(MainWorker.telnetWorker.TelnetEnabled())
                ResizeDXSpotting.ResizeForDXSpotting();

            // The third pass of saved column widths runs after all resizing, so the resize steps
            // above do not overwrite it.
            LoadColumnWidth3();
            LoadColumnWidthDXSpots3();

            ResizeCleanup();
            // Lets pending window messages run before and after the form is made visible, so it
            // paints before the slower startup work.
            Application.DoEvents();
            Visible = true;

            Application.DoEvents();

            // Runs once the form is visible, before OnStart.
            MainWorker.CheckModeListComboBox(txtEntryMode);

            // Runs after the whole layout is in place.
            OnStart();

            try
            {
                // From here on the form counts as fully loaded. Code that checks LoadingForm1 sees
                // false only after everything above has run.
                LoadingForm1 = false;
                Application.DoEvents();

                Visible = true;
            }
            catch (Exception)
            {
                // If these final steps throw, the application exits instead of showing an error.
                Application.Exit();
            }            
        }
    }
}
