/*
 * Runs the program's startup sequence and exposes three static event hooks that other parts raise
 * through the On… helpers. OnStart first resolves the shared and per-user settings folders into
 * the static path fields. It then copies default data and sound files into those folders without
 * overwriting, loads settings and opens the log database, recreating or falling back to the
 * default log when needed. Last it loads each optional settings file. Almost every later step
 * builds its paths from the fields set by GetPathSettings, so that call must stay ahead of the
 * copy and load steps.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using System.IO;
using System.Timers;
using System.Media;
#pragma warning disable 0169 // warning About NEVER USED

namespace ZalleDor
{
    internal partial class MainWorker
    {
        #region Public Delegates
        /// <summary>
        /// Signature for passing one spot row, as a ready-made ListViewItem, to whoever shows the
        /// large spot list.
        /// </summary>
        public delegate void DXSpotForLargeList(ListViewItem lv);
        public static event DXSpotForLargeList DXSpotForBigList;
        /// <summary>
        /// Raises DXSpotForBigList with the given item; the null check makes the call a no-op when
        /// nothing has subscribed, instead of throwing.
        /// </summary>
        public static void OnSpotForLargeList(ListViewItem lv)
        {
            if (DXSpotForBigList != null)
            {
                DXSpotForBigList(lv);
            }
        }

        public delegate void EnterComplete();
        public static event EnterComplete CompletedEnter;
        /// <summary>
        /// Raises CompletedEnter when at least one handler is attached and does nothing otherwise;
        /// no data is passed, so handlers must read any state themselves.
        /// </summary>
        public static void OnCompletedEnter()
        {
            if (CompletedEnter != null)
            {
                CompletedEnter();
            }
        }

        public delegate void NoteListUpdated();
        public static event NoteListUpdated UpdatedListNote;
        /// <summary>
        /// Raises UpdatedListNote when at least one handler is attached; like the other raisers, it
        /// is silent with no subscribers.
        /// </summary>
        public static void OnNoteUpdated()
        {
            if (UpdatedListNote != null)
            {
                UpdatedListNote();
            }
        }
        #endregion
        #region Startup Code
        public static void OnStart()
        {
            // These two flags are set before any settings are loaded, so a later settings load can
            // still change them.
            WSJTWorker.DupesAreDigitalModeSpecific = true;
            WSJTWorker.WSJTcolorNewStates=true;
            CheckLoadedSettingsAgainstRegistrySettings();
            // Must run before the copy step and every load below, because they all build file
            // names from userPathShared and userPathSettings.
            GetPathSettings();
            CopyNeededFilesIfNecessaryToUserProfile();
            // A first load with false; if it leaves userPathFile empty, a second load with true is
            // tried before falling back to a default.
            LoadSettings(false);
            if (userPathFile.Length == 0)
            {
                LoadSettings(true);
            }
            // Still empty after both loads, so the log defaults to LogData.mdb in the settings
            // folder.
            if (userPathFile.Length == 0)
            {
                userPathFile = userPathSettings + "\\LogData.mdb"; // Use the log path from settings, because we are on a new machine that does not yet have personal preferences

            }
            LoadCountryFileDate();
            LoadColorsAndFonts("");
            // The connection is opened here on the chosen path; CheckLogOnStartup may close it and
            // reopen it on the default log if that path no longer exists.
            AccessDatabaseManager.OpenAccessPersistentConnection(userPathFile);
            CheckLogOnStartup();
            GetEditDeleteDateFromFileAttribute(userPathFile);
            CheckFilePathAgainstRegistrySettings();
            // Read from the shared folder, where the copy step has already placed the distributed
            // file if the user had none.
            CountryList.OpenCountryListFile(userPathShared + "\\arrlpre3.txt");

            // Optional file: when it is absent, OpenADIFCntListFile is never called.
            if(ApplicationPath.FileExists(userPathShared + "\\ADIFCnt.txt")==true)
            {
                ADIF.OpenADIFCntListFile(userPathShared + "\\ADIFCnt.txt");
            }

            // Rig
            RigInterface.LoadRigSettings();
            // Each settings file below is optional; a loader runs only when its file exists, so a
            // new profile starts with whatever state those classes already hold.
            if(ApplicationPath.FileExists(userPathSettings + "\\RigSettings.xml") == true)
            {
                RigInterface.LoadRigInterfaceSettings(userPathSettings + "\\RigSettings.xml");
            }
      
            if(ApplicationPath.FileExists(userPathSettings + "\\NetworkDisplaySettings.xml") == true)
            {
                NetworkBandAndChat.LoadNetworkDisplaySettings(userPathSettings + "\\NetworkDisplaySettings.xml");
            }
            if(ApplicationPath.FileExists(userPathSettings + "\\DXSpottingSettings.xml") == true)
            {
                telnetWorker.LoadTelnetSettings(userPathSettings + "\\DXSpottingSettings.xml");
            }
            if(ApplicationPath.FileExists(userPathSettings + "\\CWSettings.xml") == true)
            {
                CW.LoadCWSettings(userPathSettings + "\\CWSettings.xml");
            }
            if(ApplicationPath.FileExists(userPathSettings + "\\WinkeySettings.xml") == true)
            {
                Winkey.LoadWinkeySettings(userPathSettings + "\\WinkeySettings.xml");
            }
            if(ApplicationPath.FileExists(userPathSettings + "\\PHSettings.xml") == true)
            {
                PhoneWaves.LoadPhoneSettings(userPathSettings + "\\PHSettings.xml");
            }
            if(ApplicationPath.FileExists(userPathShared + "\\BandPlan.txt") == true)
            {
                FrequencyPrivileges.OpenBandPlanFile(userPathShared + "\\BandPlan.txt");
            }
            // The county list is read from the settings folder, not the shared one, matching where
            // the copy step puts countie.txt.
            if(ApplicationPath.FileExists(userPathSettings + "\\countie.txt")==true)
            {
                CountyList.OpenCountyListFile(userPathSettings + "\\countie.txt");
            }
            WatchList.OpenWatchListFile();
            StateListFunctions.LoadStateList();
            ClubLog.LoadClubLogSettings();
            // The DX spots and the call entry mark LoTW users from the list the LoTW dialog downloads.
            if (LoTWUsers.LoTWUsersListEnabled || LoTWUsers.LoTWUsersCallTabEnabled)
            {
                LoTWUsers.OpenLoTWUserFile();
            }
            LoadNetManagerSettings();
            CreateBandList();
            Backup.StartBackupTimer();
            CheckCountryNumberFormat();
            // Runs after the copy step, so the default wave files are already in the shared folder
            // on a first run.
            LoadSoundFiles();
            OpenModeList();


        }
        /// <summary>
        /// Fills userPathShared and userPathSettings from folders created under the user profile,
        /// and sets userPathFile to the default log in the settings folder.
        /// CreateUserProfileDataDirectories signals failure by returning the text "ERROR"; each
        /// path is then cleared and the user is told the program is exiting. An exception is only
        /// reported, so the fields keep whatever was assigned before it was thrown.
        /// </summary>
        private static void GetPathSettings()
        {
            try
            {
                userPathShared = UserProfileDefaults.CreateUserProfileDataDirectories(ApplicationPath.LinuxForwardSlashes("Telvalin\\FENVIDEX Software\\Shared", false)); // database path
                userPathSettings = UserProfileDefaults.CreateUserProfileDataDirectories(ApplicationPath.LinuxForwardSlashes("Telvalin\\FENVIDEX Software\\ACLog", false)); // xml settings path
                // This default may be replaced by the LoadSettings calls in OnStart.
                userPathFile = ApplicationPath.LinuxForwardSlashes(userPathSettings + "\\LogData.mdb", false); // database path
                if (userPathShared == "ERROR")
                {
                    userPathShared = "";
                    MessageBox.Show("Exiting program.  Unable to retrieve path settings for: " + ApplicationPath.LinuxForwardSlashes(ApplicationPath.LinuxForwardSlashes("Telvalin\\FENVIDEX Software\\Shared", false), false));
                    Application.Exit();
                }

                if (userPathSettings == "ERROR")
                {
                    userPathSettings = "";
                    MessageBox.Show("Exiting program.  Unable to retrieve path settings for: " + ApplicationPath.LinuxForwardSlashes("Telvalin\\FENVIDEX Software\\ACLog", false));
                    Application.Exit();
                }
                
            }
            catch (Exception ex)
            {
                // Shown as an information box, and no exit is requested here, so startup carries
                // on.
                MessageBox.Show("Error getting path settings on start.\r\n\r\n" + ex.Message, "Error Getting Path Settings On Start", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private static void CopyNeededFilesIfNecessaryToUserProfile()
        {
            // All we have to do is to see if a file exists in the user profile, so we will have one on program start
            // We do not overwite any file by copying it from a new program distribution. This insures than any user populated
            // file will not be overwitten by a new program installation/update
            try
            {
                // AppPath is joined without a separator, so it must already end in one for these
                // source paths to be right.
                string copyFrom = ApplicationPath.AppPath + "arrlpre3.txt";
                string copyTo = userPathShared + "\\arrlpre3.txt";
                // Copies only when the source exists and the target does not, so a missing source
                // is skipped silently and an existing target is never replaced.
                if (ApplicationPath.FileExists(copyFrom)==true && ApplicationPath.FileExists(copyTo)==false) 
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "ADIFCnt.txt";
                copyTo = userPathShared + "\\ADIFCnt.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                // "arrlpre3.txt".Substring(4) is "pre3.txt", so this copies cqwwpre3.txt into the
                // shared folder.
                copyFrom = ApplicationPath.AppPath + "cqww" + "arrlpre3.txt".Substring(4);
                copyTo = userPathShared + "\\cqww" + "arrlpre3.txt".Substring(4);
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                // countie.txt, 13Colonies.txt, Route66.txt and POTAConfig.efl go to the settings
                // folder; every other file goes to the shared folder.
                copyFrom = ApplicationPath.AppPath + "countie.txt";
                copyTo = userPathSettings + "\\countie.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "BandPlan.txt";
                copyTo = userPathShared + "\\BandPlan.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "states.txt";
                copyTo = userPathShared + "\\states.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "ModeList.txt";
                copyTo = userPathShared + "\\ModeList.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "SubModeList.txt";
                copyTo = userPathShared + "\\SubModeList.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "CountryToMasterPrefix.txt";
                copyTo = userPathShared + "\\CountryToMasterPrefix.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                // The three wave files copied here are the ones LoadSoundFiles looks for in the
                // shared folder.
                copyFrom = ApplicationPath.AppPath + "needspot.wav";
                copyTo = userPathShared + "\\needspot.wav";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "dx.wav";
                copyTo = userPathShared + "\\dx.wav";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "Duplicate.wav";
                copyTo = userPathShared + "\\Duplicate.wav";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "13Colonies.txt";
                copyTo = userPathSettings + "\\13Colonies.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "Route66.txt";
                copyTo = userPathSettings + "\\Route66.txt";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
                copyFrom = ApplicationPath.AppPath + "POTAConfig.efl";
                copyTo = userPathSettings + "\\POTAConfig.efl";
                if (ApplicationPath.FileExists(copyFrom) == true && ApplicationPath.FileExists(copyTo) == false)
                {
                    ApplicationPath.CopyFile(copyFrom, copyTo);
                }
            }
            catch (Exception ex)
            {
                // The files after the failing one are not copied, so the user is told.
                MessageBox.Show("Error copying program files to your settings folder.\r\n\r\n" + ex.Message, "Error Copying Program Files", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Keeps the open log consistent with Settings.xml. With no Settings.xml, the default log
        /// is used, created if absent, and settings are saved so the next start finds the file.
        /// With Settings.xml present but the remembered log gone, it warns, closes the connection,
        /// switches to the default log, creates it if absent and saves that choice.
        /// </summary>
        private static void CheckLogOnStartup()
        {
            // No Settings.xml is treated as a first run on this profile.
            if (ApplicationPath.FileExists(userPathSettings + "\\Settings.xml") == false)
            {
                userPathFile = ApplicationPath.LinuxForwardSlashes(userPathSettings + "\\LogData.mdb", false);
                if (ApplicationPath.FileExists(userPathFile) == false) // In case database file name is something odd and user goes and deletes settings manually
                {
                    CreateNewAccessDatabase(userPathFile); // Make the new settings a new database, Prefix table will need to be built
                }
                // Writing settings now creates Settings.xml, so the next start takes the else
                // branch.
                SaveSettings("");
            }
            else
            {
                // An empty path is not treated as missing; only a non-empty path to a file that
                // does not exist triggers the fallback.
                if (userPathFile.Length > 0 && ApplicationPath.FileExists(userPathFile) == false) // the file was moved or deleted
                {
                    MessageBox.Show("I could not find your most recent log file: \r\n\r\n " + userPathFile
                    + ".\r\n\r\nThis can occur when you have lost a network connection, moved or renamed the file or the directory path or folder in which the file resides."
                    + "\r\n\r\nOpening " + userPathSettings + "\\LogData.mdb instead."
                    + "\r\n\r\nTo locate your most recent log file manually, click File > Open, navigate to your file and select it."
                    + "\r\n\r\nIf you accidentally deleted your log file, you can restore from backup by clicking File > Open, navigating to your Backup folder and selecting the "
                    + "appropriate backup file.  Then click File > Save As to save your backup in your working folder or other locaiton of your choice.", "Alert - Could not find the last log file that you used!");
                    // The connection opened in OnStart on the vanished path is closed before the
                    // default log is opened in its place.
                    AccessDatabaseManager.CloseMDBConnection();
                    userPathFile = ApplicationPath.LinuxForwardSlashes(userPathSettings + "\\LogData.mdb", false);
                    AccessDatabaseManager.OpenAccessPersistentConnection(userPathFile);
                    if (ApplicationPath.FileExists(userPathFile) == false)
                    {
                        CreateNewAccessDatabase(userPathFile); // Make the new settings a new database, Prefix table will need to be built
                    }
                    // Saves the default path so the warning is not shown again on the next start.
                    SaveSettings("");
                }
            }
        }
        /// <summary>
        /// Points each sound object at its wave file in the shared folder, but only when that file
        /// exists; otherwise its SoundLocation is left as it was. Failures are reported in a
        /// message box and startup continues.
        /// </summary>
        private static void LoadSoundFiles()
        {
            try
            {
                if (ApplicationPath.FileExists(userPathShared + "\\Duplicate.wav") == true)
                {
                    simpleSoundDuplicate.SoundLocation = userPathShared + "\\Duplicate.wav";
                }
                if (ApplicationPath.FileExists(userPathShared + "\\needspot.wav") == true)
                {
                    simpleSoundNeededSpot.SoundLocation = userPathShared + "\\needspot.wav";
                }
                if (ApplicationPath.FileExists(userPathShared + "\\dx.wav") == true)
                {
                    simpleSoundDX.SoundLocation = userPathShared + "\\dx.wav";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading sound files.\r\n\r\n" + ex.Message, "Error Loading Sound Files", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Fills the static NetEntryRow fields from NetManagerSettings.xml when it exists; without
        /// the file, the fields are left untouched. Every key is read with an empty default, so
        /// missing keys give empty strings.
        /// </summary>
        private static void LoadNetManagerSettings()
        {
            try
            {
                string netManagerSettingsPath = userPathSettings + "\\NetManagerSettings.xml";
                if (ApplicationPath.FileExists(netManagerSettingsPath) == true)
                {
                    UserPreferencesGeneric userPreferenceGeneric = new UserPreferencesGeneric();
                    userPreferenceGeneric.LoadSettingsFile(netManagerSettingsPath);
                    NetEntryRow.NetName = userPreferenceGeneric.GetUserPerferences("NetName", "");
                    NetEntryRow.Band = userPreferenceGeneric.GetUserPerferences("Band", "");
                    NetEntryRow.Mode = userPreferenceGeneric.GetUserPerferences("Mode", "");
                    NetEntryRow.Frequency = userPreferenceGeneric.GetUserPerferences("Frequency", "");
                    NetEntryRow.Power = userPreferenceGeneric.GetUserPerferences("Power", "");
                    // TryParse sets the output to false when the text is empty or not a boolean,
                    // so a missing key turns the option off.
                    Boolean.TryParse(userPreferenceGeneric.GetUserPerferences("FullReport", ""), out NetEntryRow.FullReport);
                    Boolean.TryParse(userPreferenceGeneric.GetUserPerferences("NameToComments", ""), out NetEntryRow.NameToComments);
                    // A missing or non-numeric value makes TryParse set NumberOfRows to 0.
                    Int32.TryParse(userPreferenceGeneric.GetUserPerferences("NetManagerRows", ""), out NetEntryRow.NumberOfRows);
                    // Any value below 2 becomes 30. For example, a missing key gives 0 and then
                    // 30, and "1" also gives 30, while "25" stays 25.
                    if (NetEntryRow.NumberOfRows < 2)
                    {
                        NetEntryRow.NumberOfRows = 30;  // Set up to display 30 members in the net list by default
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading net manager settings.\r\n\r\n" + ex.Message, "Error Loading Net Manager Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Builds an empty log file with the contact table. Any existing file at fileName is
        /// deleted first, so callers must pass only a path whose contents may be discarded. The
        /// table is created only when the file itself was created.
        /// </summary>
        public static void CreateNewAccessDatabase(string fileName)
        {
            if (ApplicationPath.FileExists(fileName) == true)
            {
                ApplicationPath.DeleteFile(fileName);
            }
            // just create the mdb file with no tables; that is what we have to do here since there are no tables to read!
            if (AccessDatabaseManager.CreateNewAccessDatabase(fileName, "LogData.mdb") == true)
            {
                // Nearly every column is text; fldPoints is a double and fldPrimaryKey is an
                // Access counter, which is an auto-numbered primary key.
                string sqlCommand = "CREATE TABLE tblContacts(fldAge string, fldARCI string, fldBand string, fldCall string, fldCategory string, fldCheck string, fldClass string, fldComments string, fldComputerName string, fldContestID string, fldContinent string, fldCountryDXCC string, fldCountryWorked string,fldCountyR string, fldCountyS string, fldCQZone string, fldDateStr string, fldFists string, fldFrequency string, fldFuture1 string, fldFuture2 string, fldGridR string, fldGridS string, fldIARUZone string, fldInitials string,fldIOTA string, fldITUZone string, fldLightHouse string, fldMode string, fldModeContest string, fldNameR string, fldNameS string, fldOperator string, fldOther1 string, fldOther2 string, fldOther3 string, fldOther4 string,  fldOther5 string, fldOther6 string, fldOther7 string, fldOther8 string, fldPoints double, fldPower string, fldPrecedence string,fldPrefix string, fldPropMode string, fldQSLConfByR string, fldQSLConfByS string, fldQSLR string, fldQSLS string, fldQTHGroup string, fldRstR string, fldRstS string, fldSatName string, fldSection string, fldSerialNoR string, fldSerialNoS string, fldSPC string, fldSPCNum string,fldState string, fldStation string, fldTenTen string, fldTimeOffStr string, fldTimeOnStr string, fldTransmitterID string, fldPrimaryKey counter, PRIMARY KEY (fldPrimaryKey));";
                AccessDatabaseManager.SendSQLCommandResetCounter(fileName, sqlCommand);
                // Indexing fldCall lets queries that search contacts by call sign avoid scanning
                // the whole table.
                AccessDatabaseManager.AddIndexToFieldInFile(fileName, "CREATE INDEX Index_fldCall ON tblContacts (fldCall)");
            }
        }
        #endregion
    }
}
