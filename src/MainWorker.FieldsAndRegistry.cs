/*
 * Holds the program-wide static state and helper routines for the main logging window. At exit,
 * SaveRegistrySettings stores the log path, settings folder and a status value under the current
 * user's registry key. At the next start, CheckLoadedSettingsAgainstRegistrySettings and
 * CheckFilePathAgainstRegistrySettings read those values back through
 * GetIndividualRegistryKeyValue and warn when they no longer match the disk or the current
 * session. The other helpers show the shortcut text and reset saved form layouts by deleting their
 * XML files. They also post to a webhook, compare a remote country-list date with the one kept in
 * CountryUpdateDate.xml, and start the uploads to the confirmation services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;
using Microsoft.VisualBasic;
using System.Diagnostics;
using Microsoft.Win32;
using System.ComponentModel;
using System.Web;
using System.Data;
using System.Media;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.Cryptography;

namespace ZalleDor
{
    partial class MainWorker
    {
        public static string Copyright = "1997 - 2026";
        /// <summary>
        /// Per-user settings folder. Saved form layouts are read from and deleted in this folder,
        /// and the entry field layout picker opens here. It is written to the registry as
        /// LastDefaultDirectory.
        /// </summary>
        public static string userPathSettings = "";
        /// <summary>
        /// Folder that holds CountryUpdateDate.xml, which records the last seen country-list date.
        /// </summary>
        public static string userPathShared = "";
        /// <summary>
        /// Path of the log file in use. It is saved as LastLogFilePath, and the next session
        /// compares it with that value.
        /// </summary>
        public static string userPathFile = "";
        public static string ProgramDataPathSettings = "";


        public static int ContactCounter = 0;
        public static int LastLoadedPrimaryKeyNumberIncrement = 0;
        public static int LastLoadedPrimaryKey = 0;
        public static string LastEditDeleteWriteDateString = "";
        public static string LastFileModificationTime = "";
        public static bool listAll = false;
        public static int SectionCounter = 0;

        public static double TotalScore = 0;
        private static System.Media.SoundPlayer simpleSoundDuplicate = new System.Media.SoundPlayer();
        private static SoundPlayer simpleSoundDX = new SoundPlayer();
        private static SoundPlayer simpleSoundNeededSpot = new SoundPlayer();


        // ============== Stats  ==============
        // One slot per lblSec label on Form1: the 85 ARRL and RAC sections of its section map.
        public static Label[] lblSecCtl = new Label[85];
        public static string[] lblSecAbbr = new string[85];

        public static int CWContactCount = 0;
        public static int PHContactCount = 0;
        public static int DIGContactCount = 0;

        public static Double TotalContactPoints = 0;
        public static double TotalQSOPoints = 0;
        public static double DeductedPoints = 0;


        public static bool ListCurrentBandOnly = false;

        public static List<string> BandList = new List<string>();

        public static TelnetWorker telnetWorker = new TelnetWorker();


        public static bool AllowDuplicates = false;
        public static int RefreshRate = 60000;
        public static int ContestSecondsElapsed = 0;

        public static bool NeedToListLast = false;

        public static bool WMPInstalled = true;

        public static bool LastListItemBackcolored = false;

        public static bool ListingNow = false;
        public static bool NeedToList = false;

        /// <summary>
        /// Filled by RetrieveWebsiteStoredSettings. When it is non-empty, CheckForNewCountryList
        /// takes its download address from the ARRLPRE3LINK field instead of the built-in default.
        /// </summary>
        public static string WebsiteStoredSettings = "";



        public static  bool DontAskAgain = false;
        public static bool SpeakDXSpotLoTWOnly = false;
        public static bool NumberCommaForDecimal = false;

        public static bool DisplayingFrequencyForm = false;

        public static List<string> ModeList = new List<string>();

        private static string LastDiscordBandSent = "";



        // *********************************NOTES LIST****************************

        public static List<string> NotesList = new List<string>();

        public static bool NotesListFormDisplaying = false;



        public static bool Displaying13Colonies = false;
       
        public static bool DisplayingRoute66 = false;

        private static object LogFileLock = new Object();
         



        /// <summary>
        /// The shortcut list is literal text, so changing a key binding elsewhere does not change
        /// what is shown here.
        /// </summary>
        public static void DisplayShortcutListForm(Form frm)
        {
            frmViewText f = new frmViewText(
            "\r\nFENVIDEX Software Shortcut List\r\n\r\n\r\n" +
            "ESC" + "  " + "Clear entry fields or stop CW transmission\r\n\r\n" +
            "Up and Down Arrow keys change CW speed\r\n\r\n" +
            
            "Alt + C" + "  " + "Clear entry fields\r\n" +
            "Alt + N" + "  " + "Net Manager Form (AC Log Only)\r\n" +
            "Alt + P" + "  " + "Spot Last\r\n" +
            "Alt + R" + "  " + "Reloads all fields from last entry\r\n" +
            "Alt + S" + "  " + "Search (AC Log Only)\r\n\r\n" +
           
            "Ctrl + B" + "  " + "Backup Options\r\n" + 
            "Ctrl + D" + "  " + "DX Spotting Setup\r\n" + 
            "Ctrl + E" + "  " + "Band Map\r\n" +
            "Ctrl + F" + "  " + "Frequency Change\r\n" + 
            "Ctrl + H" + "  " + "Notes List (with a call in the Call field)\r\n" +
            "Ctrl + I" + "  " + "Frequency Privileges\r\n" +
            "Ctrl + K" + "  " + "CW Keyboard Buffer\r\n" +
            "Ctrl + L" + "  " + "Country List\r\n" +
            "Ctrl + M" + "  " + "Net Manager (AC Log Only)\r\n" +
            "Ctrl + N" + "  " + "Network Status Display\r\n" +
            "Ctrl + O" + "  " + "Shortcut List\r\n" +
            "Ctrl + P" + "  " + "Phone Setup\r\n" +
            "Ctrl + Q" + "  " + "Moves focus to Recent Contacts list for blind ham navigation\r\n" +
            "Ctrl + R" + "  " + "Rig Interface Setup\r\n" +
            "Ctrl + S" + "  " + "Setup\r\n" +
            "Ctrl + T" + "  " + "Statistics\r\n" +
            "Ctrl + U" + "  " + "Pause scrolling of DX Spots list(s)\r\n" +
            "Ctrl + W" + "  " + "CW Setup Form\r\n\r\n" +

            "Ctrl + X" + "  " + "Quickly toggle between three rigs (configured on rig, CW & phone forms)\r\n" + 
            "Ctrl + Z" + "  " + "Set Focus to DX Spots List\r\n\r\n" +

            "Ctrl + Shift + A" + "  " + "Toggles rig from transmit to receive\r\n" +
            "Ctrl + Shift + C" + "  " + "Display Bearing as compass heading\r\n" +
            "Ctrl + Shift + D" + "  " + "Display large, floating DX Spots list form\r\n" +
            "Ctrl + Shift + E" + "  " + "Auto advance to the next DX spot on enter\r\n" +
            "Ctrl + Shift + F" + "  " + "Displays frequency column in QSO list(contesting programs only)\r\n" +
            "Ctrl + Shift + G" + "  " + "CW Tab Sends Message(TSM)\r\n" +
            "Ctrl + Shift + H" + "  " + "Spot Me\r\n" +
            "Ctrl + Shift + L" + "  " + "Audio Alert of unconfirmed DX Spots, who are LoTW users(AC Log Only)\r\n" +
            "Ctrl + Shift + M" + "  " + "Mode Override (contest software only)\r\n" +
            "Ctrl + Shift + P" + "  " + "Hides passwords for LoTW, Club Log and eQSL(AC Log only)\r\n" +
            "Ctrl + Shift + R" + "  " + "Disable rig interface band and mode updates\r\n" +
            "Ctrl + Shift + S" + "  " + "Read next serial number(for blind hams)\r\n" +
            "Ctrl + Shift + T" + "  " + "Spot DX on entry(contest software only).\r\n" +
            "Ctrl + Shift + W" + "  " + "CW Strings mini form.\r\n" +
            "Ctrl + Shift + X" + "  " + "Clear a DX Spot (the call you want to clear in the call field).\r\n" +
            "Ctrl + Shift + Z" + "  " + "Advance to the next DX Spot(rig interface must " +
              "be enabled).\r\n\r\n\r\n" +

            "Band Map - Click on a blue area or title bar of the " +
            "band map to use these:\r\n\r\n" +

            "Ctrl + Shift + H" + "  " + "Hide the Horizontal / Vertical button\r\n" +
            "Ctrl + Shift + L" + "  " + 
                  "Disables display of LoTW users as Red spots(AC Log only)\r\n" +
            "Ctrl + Shift + N" + "  " + 
                "Disables display new multipliers as italic\r\n" +
            "F" + "  " + "Band map will follow rig's frequency.\r\n" +
            "Shift + C" + "  " +"Clears band map\r\n\r\n\r\n" +

            "Rig Keyboard Fine Tuning(with rig interface enabled):\r\n\r\n" +
            "SSB:\r\n" +
            "Ctrl + Left / Right(large jump) : +-500 Hz\r\n" +
            "Ctrl + Shift + Left / Right(medium jump) : +-150 Hz\r\n" +
            "Ctrl + Up / Down(small jump) : +-50 Hz\r\n" +
            "Ctrl + Shift + Up / Down(tiny jump) : +-10 Hz\r\n" +
            "Ctrl + PgUp / PgDn (NA Sprint large jump) : +- 5000 Hz\r\n" +
            "Ctrl + Shift + PgUp / PgDn (NA Sprint small jump) : +- 1000 Hz\r\n\r\n" +

            "CW / DIG:\r\n" +
            "Ctrl + Left / Right(large jump) : +-250 Hz\r\n" +
            "Ctrl + Shift + Left / Right(medium jump) : +-80 Hz\r\n" +
            "Ctrl + Up / Down(small jump) : +-20 Hz\r\n" +
            "Ctrl + Shift + Up / Down(tiny jump) : +-5 Hz\r\n" +
            "Ctrl + PgUp / PgDn (NA Sprint large jump) : +- 5000 Hz\r\n" +
            "Ctrl + Shift + PgUp / PgDn (NA Sprint small jump) : +- 1000 Hz\r\n", "Shortcut List  (Ctrl + O)", false);

            // Modal, so the calling form waits until the text window is closed.
            f.ShowDialog();
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it on first use, so the first save also works. Any
        /// failure is swallowed, which leaves the previous session's values in place for the next
        /// start-up checks.
        /// </summary>
        public static void SaveRegistrySettings()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Telvalin\\ACLog");
                rk.SetValue("LastLogFilePath", userPathFile);
                rk.SetValue("LastDefaultDirectory", userPathSettings);
                // Stored as given. On load, only the exact value "3.3" is copied back into
                // Variables.userPasswordStatus.
                rk.SetValue("UPS", Variables.userPasswordStatus);
                rk.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// All three values are read before the key is closed. An empty value means nothing was
        /// ever saved, and no warning is shown for it.
        /// </summary>
        static void CheckLoadedSettingsAgainstRegistrySettings()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Telvalin\\ACLog");
                if (rk != null)
                {
                    string logpath = GetIndividualRegistryKeyValue(rk, "LastLogFilePath");
                    string settingspath = GetIndividualRegistryKeyValue(rk, "LastDefaultDirectory");
                    string ups = GetIndividualRegistryKeyValue(rk, "UPS");
                    rk.Close();

                    // Any stored value other than exactly "3.3", including an empty one, leaves
                    // the status already in memory unchanged.
                    if (ups == "3.3")
                    {
                        Variables.userPasswordStatus = ups;
                    }

                    // This method only shows the message and does not create the folder. The beep
                    // plays only for this warning, not for the log-file warning below.
                    if (settingspath != "" && !ApplicationPath.DirectoryExists(settingspath))
                    {
                        SystemSounds.Beep.Play();
                        MessageBox.Show("PLEASE CAREFULLY READ THE FOLLOWING:\r\n\r\nWhen you last used AC Log, your settings folder path was:\r\n\r\n" + settingspath + "\r\n\r\nThat path no longer exists.\r\n\r\n" +
                            "AC Log will recreate a settings folder for you now and your settings will return to default.\r\n\r\n" +
                            "The cause may be that you signed into Windows with a different user profile, the folder may have been moved as a result of a Windows update, Internet protection software intervention or a manual file reorganization.\r\n\r\n" +
                            "If the folder still exists on your hard drive, just close AC Log and return the folder to the default location.\r\n\r\n" +
                            "If your log file also existed in this directory and you can not find its new location, go ahead and restore from backup as detailed in the Files section of the FAQ page at www.logsoftware.example.", "Amateur Contact Log Settings Folder Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
               
                    }

                    // Checked independently of the folder test, so a single call can show both
                    // messages.
                    if (logpath != "" && !ApplicationPath.FileExists(logpath))
                    {
                        MessageBox.Show("PLEASE CAREFULLY READ THE FOLLOWING:\r\n\r\nWhen you last used AC Log, the path to your log file was:\r\n\r\n" + logpath + "\r\n\r\nThat file path no longer exists.\r\n\r\n" +
                            "The cause may be that you signed into Windows with a different user profile, the folder may have been moved as a result of a Windows update, Internet protection software intervention or a manual file reorganization.\r\n\r\n" +
                            "To restore your log, click File > Open, navigate to your log file's location and select it.\r\n\r\n" +
                            "If you can't find your log file, go ahead and restore from backup as detailed in the Files section of the FAQ page at www.logsoftware.example.", "Last Used Log File Not Found",MessageBoxButtons.OK, MessageBoxIcon.Information);

                    }




                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Compares the log path saved last session with userPathFile. For the comparison to mean
        /// anything, it must run after userPathFile is set for this session and before
        /// SaveRegistrySettings overwrites the stored value.
        /// </summary>
        static void CheckFilePathAgainstRegistrySettings()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Telvalin\\ACLog");
                if (rk != null)
                {
                    string logpath = GetIndividualRegistryKeyValue(rk, "LastLogFilePath");
                    rk.Close();
                    // No saved path means no previous session to compare with, so nothing is
                    // shown.
                    if (logpath == "")
                    {
                        return;
                    }
                    else
                    {
                        // An ordinal, case-sensitive string comparison. Paths that differ only in
                        // letter case or in a trailing separator count as different and trigger
                        // the message.
                        if (logpath != userPathFile)
                        {
                            MessageBox.Show("A different log file path is in use since your last AC Log session.\r\n\r\n" +
                                "Log file paths:\r\n\r\nLast: " + logpath +
                            "\r\n\r\nNow: " + userPathFile +
                            "\r\n\r\nPlease be sure you are using the log file you intended.  If you wish to use a different log file, click File > Open, navigate to where " +
                            "you have been saving the log file you wish to use and select it.",
                            "Note: Different Log File From Last Session", MessageBoxButtons.OK, MessageBoxIcon.Information);


                        }
                    }

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// A null key or a missing value both return "". Callers therefore treat "never saved" and
        /// "saved empty" alike.
        /// </summary>
        private static string GetIndividualRegistryKeyValue(RegistryKey key, string variable)
        {
            if (key != null)
            {
                object o = key.GetValue(variable);
                if (o != null)
                {
                    // Non-string values come back as text, for example a DWORD of 5 becomes "5".
                    return o.ToString();
                }
            }
            return "";
        }

  

        /// <summary>
        /// Lets the user pick a layout file, stores its path and saves settings. It returns true
        /// once a file was chosen, and the caller then closes the application, because the layout
        /// is only read at the next start.
        /// </summary>
        public static bool SelectNewEntryFieldLayoutPath()
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.InitialDirectory = userPathSettings;
            ofd.Filter = "EFL files (*.efl)|*.efl";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    //make sure it loads
                    if (ApplicationPath.FileExists(ofd.FileName))
                    {

                        // The path is replaced only if the chosen file still exists. Otherwise
                        // SaveSettings and the caller's close-down and exit still run with the old path.
                        Variables.EntryFieldLayoutPath = ofd.FileName;

                       // Tests only the file name, upper-cased, so the match ignores case and
                       // ignores folder names. A file named "mypota.efl" matches, but a folder
                       // with that word does not.
                       if (StringFunctions.GetFileNameFromFilePath(Variables.EntryFieldLayoutPath).ToUpper().Contains("POTA"))
                        {
                            // The prompt appears unless both titles already hold the target
                            // values. If Other1 is already set but Other2 is not, the user is
                            // still asked.
                            if (Variables.UserOther1Title != "SIG_INFO" || Variables.UserOther2Title != "MY_SIG_INFO")
                            {
                                SystemSounds.Beep.Play();
                                // Button2 (No) is the default, so pressing Enter declines the
                                // change.
                                if (MessageBox.Show("It appears you may be opening a Parks On The Air (POTA) template.  Would you like to set your Other field titles for our default POTA template configuration as follows?" +
                                    "\r\n\r\nOther1 = SIG_INFO\r\nOther2 = MY_SIG_INFO" + "\r\n\r\nPlease see our POTA FAQ section on logsoftware.example for more details.", "Configure Other fields for default POTA template?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                                {
                                    Variables.UserOther1Title = "SIG_INFO";
                                    Variables.Other1FillBehavior = 0;
                                    Variables.UserOther2Title = "MY_SIG_INFO";
                                    Variables.Other2FillBehavior = 1;                        
                                }
                            }
                        }

                        
                    }



                    // Runs whether or not the chosen file existed. Any exception from here or
                    // above is reported by the catch below and stops the exit.
                    SaveSettings("");
                    MessageBox.Show("Customized entry field layout file selected.\r\n\r\nPlease restart AC Log to load your selected settings.", "Please restart AC Log to Load Your Customized Settings.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The caller closes all forms once it has closed the program down (Mono loses
                    // the quit of an earlier Application.Exit to its DoEvents), so the new layout
                    // applies only after a restart.
                    return true;



                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\r\n\r\nError opening file.");
                }
            }
            return false;
        }

        //This function determines if call sign will be
        //in the Briverel Family.
        private static bool BriverelFamily(string s)
        {
            // Only the first four of the 36 slots are filled. The loop stops at the first null
            // slot, so new entries must go into the next index with no gaps, or the entries after
            // a gap are never checked.
            string[] BriverelFamily = new string[36];
            BriverelFamily[0] = "ZZ1AAA";
            BriverelFamily[1] = "ZZ1BBB";
            BriverelFamily[2] = "ZZ1CCC";
            BriverelFamily[3] = "FENVIDEX";

            bool found = false;

            for (int i = 0; i < BriverelFamily.Length; i++)
            {

                if (BriverelFamily[i] != null)
                {
                    // An exact, case-sensitive match, so a lower-case form of a listed entry is
                    // not found.
                    if (s == BriverelFamily[i])
                    {
                        found = true;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Returns true only when the background save is still running after waiting, and after any
        /// retries the user asks for. It returns false when TCP network logging is on, when the
        /// worker is idle, or when any exception occurs.
        /// </summary>
        public static bool CheckStatusOfSavingThread(BackgroundWorker bw, Control c)
        {
            try
            {
                if (!NetworkLogging.TCPNetworkLogging && bw.IsBusy)
                {
                    // The control's text is kept so it can be restored after the wait message.
                    string txt = c.Text;
                    c.Text = "Still saving previous QSO.  Check file permissions, security protection software and network if problem persists.";
                    // Lets the wait message paint before the loop below runs.
                    Application.DoEvents();
                    double waitTime = 15000; //milliseconds
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // Exits as soon as the worker stops or 15000 ms have passed, whichever comes
                    // first.
                    do
                    {
                        // bw.IsBusy is true but leave the loop after waitTime. The worker's
                        // completion comes as a window message, so messages are handled meanwhile.
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    while (stopwatch.ElapsedMilliseconds < waitTime && bw.IsBusy == true);
                    stopwatch.Stop();
                    c.Text = txt;

                    if (bw.IsBusy)
                    {
                        SystemSounds.Beep.Play();
                        if (MessageBox.Show("Still saving previous QSO." +
                            "Check file permissions, security protection software and network if problem persists.\r\n\r\n" +
                            "Would you like to try again?",
                            "Try Saving Previous QSO Again?",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Each Yes starts another full wait of up to 15 seconds. The recursive
                            // result is ignored, because IsBusy is read again on return.
                            CheckStatusOfSavingThread(bw, c);
                        }
                    }
                    return bw.IsBusy;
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
        /// Deletes the saved size and position files of the support forms, so each form opens at
        /// its default placement next time. The default button is No.
        /// </summary>
        public static void ResetSupportFormSizeAndLocationToDefault()
        {


            if (MessageBox.Show("Clicking Yes will reset the location and size of all customizable support forms to their default size and starting location.  This action will not affect the main form or any currently open support forms." +
                      "  The forms must be closed for this action to take affect.\r\n\r\n" +
                      "Do you wish to continue?", "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {

                // A form whose layout file is not listed here keeps its saved placement.
                CheckIfFileExistsAndDelete(userPathSettings + "\\frm13Colonies.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmAwards1.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmAwards2.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmAwardsDetail.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmBandMap.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\DXBandMapSettings.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmClubLog.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmCountryCount.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmCWMini.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmDXSpotsLarge.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmDXSpottingGraph2.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmFrequencyChange.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmFrequencyChange2.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmFrequencyPrivileges.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmLoTW.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmNetworkDisplay.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmNotesList.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmQRZImage.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmRigInterface.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmRoute66.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\LoTWListColumnOrder.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\LoTWColumnWidth.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\DXSpotsColumnOrderLarge.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\DXSpotsColumnWidthLarge.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\JulietForm.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\GrayLineMap.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\ThirdPartyAcknowledgements.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\WorldMap.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmUploadEQSL.xml");
                CheckIfFileExistsAndDelete(userPathSettings + "\\frmQRZLogbook.xml");
               
                MessageBox.Show("Support form reset complete.", "Reset Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }            
        }

        /// <summary>
        /// Deletes only when the file is present, so forms that never saved a layout are skipped.
        /// </summary>
        public static void CheckIfFileExistsAndDelete(string path)
        {
            if (ApplicationPath.FileExists(path))
            {
                ApplicationPath.DeleteFile(path);
            }
        }


        /// <summary>
        /// Posts the text as a form field named "content" and returns the response as text, or the
        /// exception message on failure. Empty text returns "" without any request.
        /// </summary>
        public static string SendDiscord(string URL, string text, Control c)
        {
            if (text.Length > 0)
            {
                if (c == null)
                {
                    // A throwaway label lets the result line below run without a null check. It is
                    // never shown.
                    c = new Label();
                }

                try
                {
                    //Sending content. (A PostAsync to the target)
                    using (var httpClient = new HttpClient())
                    {
                        using (var content = new FormUrlEncodedContent(new Dictionary<string, string>{{ "content", text }}))
                        {
                            // Result blocks until the request completes. Network errors arrive
                            // wrapped in an AggregateException, which the catch below turns into
                            // its message.
                            var response = httpClient.PostAsync(URL, content);
                            //Fill the control with the result code.
                            c.Text = response.Result.ToString();
                            return response.Result.ToString();
                        }
                    }
                
                }
                catch (Exception ex)
                {
                    
                    // On failure the control keeps whatever text it had before.
                    return ex.Message;
                }
            }
            else
            {
                return "";
            }
            
        }






        /// <summary>
        /// Downloads a new country list only when the remote date differs from the stored one and a
        /// date was already stored. The new date is always recorded, so each change is offered only
        /// once.
        /// </summary>
        public static void CheckForNewCountryList(Label l = null)
        {

            try
            {
                // The true argument fetches the site settings again before the download address is
                // chosen.
                RetrieveWebsiteStoredSettings(true); //use fresh site settings
                string url = "http://www.country-files.com/fenvidex/arrlpre3.txt";
 

                if (WebsiteStoredSettings.Length > 0)
                {
                    url = StringFunctions.ParseFieldInXMLRecord(WebsiteStoredSettings, "ARRLPRE3LINK");
                }


                string dateFile = WebData.DetermineWhenLastUpdated(url, "ISO-8859-1", false, "");
   
            
                // An empty date, meaning the remote date could not be found, skips the whole
                // update, including saving.
                if (dateFile.Length > 0)
                {
                    // Compared as text, so any difference counts, whether the remote date is newer
                    // or older.
                    if (Variables.CountryUpdateDate != dateFile)
                    {
                        // On first use the stored date is empty. The remote date is then only
                        // recorded, with no download and no prompt.
                        if (Variables.CountryUpdateDate.Length > 0)
                        {
                          // When asking is off, this keeps the value equal to a Yes answer.
                          int result = (int)DialogResult.Yes;
                          if (Variables.AskBeforeDownloadingCountrylist)
                            {
                                result = (int)MessageBox.Show("There is a new country list file.  If you would like to download the file now, click Yes.  " +
                                "Otherwise, you can update the country list file anytime by clicking File > Download Country Files from AD1C.", "New Country List File Available.",  MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            }
                              
                        
                            if (result == (int)DialogResult.Yes || Variables.AskBeforeDownloadingCountrylist == false)
                            {
                                 DownloadCountryFilesFromAD1C(l);
                            }
                        }
                        // Saved even when the user declines, so the same file is not offered again
                        // until its date changes.
                        Variables.CountryUpdateDate = dateFile;
                        SaveCountryFileDate();
                    }
                }
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Keeps CountryUpdateDate in its own XML file in the shared folder. Save errors are
        /// ignored, so the next start may offer the same file again.
        /// </summary>
        private static void SaveCountryFileDate()
        {
            try
            {

                UserPreferencesGeneric upg = new UserPreferencesGeneric();
                upg.UpdateUserPreferences("CountryUpdateDate", Variables.CountryUpdateDate);                
                upg.SaveSettingsFile(userPathShared + "\\CountryUpdateDate.xml");
            }
            catch
            { 
            
            }
        }
        /// <summary>
        /// If the file is missing or unreadable, the date already in memory stays unchanged. A file
        /// with no entry sets the date to "".
        /// </summary>
        private static void LoadCountryFileDate()
        {
                 try
            {



                 
                 if (ApplicationPath.FileExists(userPathShared + "\\CountryUpdateDate.xml"))
                 {
                     UserPreferencesGeneric upg = new UserPreferencesGeneric();
                     upg.LoadSettingsFile(userPathShared + "\\CountryUpdateDate.xml");
                     Variables.CountryUpdateDate = upg.GetUserPerferences("CountryUpdateDate", "");
                }


            }
              catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Infers the 12/24-hour setting from the current culture's short time. For example, "3:05
        /// PM" sets 12-hour display and "15:05" sets 24-hour. Cultures whose designators are not
        /// "AM" or "PM" are treated as 24-hour.
        /// </summary>
        private static void DetermineLocalTimeFormatting()
        {            
            try
            { 
                string localTimeFormatting = System.DateTime.Now.ToShortTimeString();
                if (localTimeFormatting.Contains("AM") || localTimeFormatting.Contains("PM"))
                {
                    Variables.DisplayLocalTime24Hours = false;
                }
                else
                {
                    Variables.DisplayLocalTime24Hours = true;
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Starts the four uploads in a fixed order. Only the last one receives the label for
        /// status text.
        /// </summary>
        public static void UploadOnEntryAll(Label lblDialogue)
        {
            UploadLoTWOnEntry();
            UploadeQSLOnEntry();
            UploadeQRZOnEntry();
            UploadClublogOnEntry(lblDialogue);

        }

    }
}
