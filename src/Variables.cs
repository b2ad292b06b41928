/*
 * The program's shared settings and state, held in public static fields. MainWorker's settings
 * loader and saver read and write most of them by key, Form1 and the other classes read them
 * directly. The values written here are what a new installation starts with: the settings files
 * do not exist yet, so the loaders leave every field as it is below.
 */
using System.Drawing;

namespace ZalleDor
{
    public static class Variables
    {
        #region Station
        // The station fields start empty; an empty userCall makes the program open the setup
        // form on start.
        public static string userCall = "";
        public static string userName = "";
        public static string userState = "";
        public static string userCounty = "";
        public static string userCountry = "";
        public static string userContinent = "";
        public static string userCQZone = "";
        public static string userITUZone = "";
        public static string userGrid = "";
        public static string userSection = "";
        public static string userClass = "";
        public static string userCheck = "";
        public static string userInitials = "";
        public static string userOperator = "";
        public static string userTransmitterID = "";
        public static string userOther1 = "";
        // Longitude is positive to the west, the same as the country list and the bearing math.
        public static double userLatitude = 0;
        public static double userLongitude = 0;
        #endregion

        #region Registration
        // Stays empty until the registration form sets it; only "3.3" counts as registered.
        public static string userPasswordStatus = "";
        public static string RegistrationCall = "";
        public static string userTrialExpiration = "";
        #endregion

        #region Current Band, Mode And Contest
        // Band strings are the ones the band menu writes ("160" ... "6cm", "SAT", "OTH"); modes are
        // the groups "CW", "PH" and "DIG".
        public static string currentBand = "20";
        public static string currentMode = "PH";
        public static string ModeForThisContest = "";
        #endregion

        #region Logging Options
        public static bool FillFieldsWhenTabbingFromCall = true;
        public static bool CarryCommentsDataForward = false;
        public static bool RecordRST = true;
        public static bool LeapOverRSTFields = false;
        // Phone reports have two characters, CW and digital three; the mode change code relies on
        // these lengths.
        public static string RSTDefaultCW = "599";
        public static string RSTDefaultPH = "59";
        public static string RSTDefaultDIG = "599";
        public static bool TimeOffOption = false;
        public static bool IncludeSecondsForDefaultTime = false;
        // 0 is UTC.
        public static byte UserDateEntryDefault = 0;
        public static bool IncrementByAllBands = false;
        public static bool SpotDXOnEntry = false;
        public static bool PlaceRetrievedAddressInCommentsField = false;
        public static bool DefaultToFullEditForm = false;
        public static bool userShowSettingsFormOnStartup = false;
        public static bool DisablePromptOnClose = false;
        // 0 off, 1 new, 2 new on current band, 3 new on current mode, 4 new on band and mode.
        public static byte NewAlertSetting = 1;
        // 0 off, 1 announces the Call field, 2 every field that has a sound file.
        public static byte VoiceNavigationEnabled = 0;
        #endregion

        #region Other Fields
        // The eQSL export leaves out an Other field whose title is still the default one.
        public static string UserOther1Title = "Other";
        public static string UserOther2Title = "Other2";
        public static string UserOther3Title = "Other3";
        public static string UserOther4Title = "Other4";
        public static string UserOther5Title = "Other5";
        public static string UserOther6Title = "Other6";
        public static string UserOther7Title = "Other7";
        public static string UserOther8Title = "Other8";
        public static byte Other1FillBehavior = 0;
        public static byte Other2FillBehavior = 0;
        public static byte Other3FillBehavior = 0;
        public static byte Other4FillBehavior = 0;
        public static byte Other5FillBehavior = 0;
        public static byte Other6FillBehavior = 0;
        public static byte Other7FillBehavior = 0;
        public static byte Other8FillBehavior = 0;
        public static bool Other1AllCaps = false;
        public static bool Other2AllCaps = false;
        public static bool Other3AllCaps = false;
        public static bool Other4AllCaps = false;
        public static bool Other5AllCaps = false;
        public static bool Other6AllCaps = false;
        public static bool Other7AllCaps = false;
        public static bool Other8AllCaps = false;
        #endregion

        #region List Previous Matches On Tab
        public static bool ListPreviousMatchesOnCallTab = false;
        public static bool ListPreviousMatchesOnCountryTab = false;
        public static bool ListPreviousMatchesOnStateTab = false;
        public static bool ListPreviousMatchesOnCountyTab = false;
        public static bool ListPreviousMatchesOnTenTenTab = false;
        public static bool ListPreviousMatchesOnGridTab = false;
        public static bool ListPreviousMatchesOnContinentTab = false;
        public static bool ListPreviousMatchesOnCQZoneTab = false;
        public static bool ListPreviousMatchesOnITUZoneTab = false;
        public static bool ListPreviousMatchesOnIARUZoneTab = false;
        public static bool ListPreviousMatchesOnIOTATab = false;
        public static bool ListPreviousMatchesOnLighthouseTab = false;
        public static bool ListPreviousMatchesOnPrefixTab = false;
        public static bool ListPreviousMatchesOnOther1Tab = false;
        public static bool ListPreviousMatchesOnOther2Tab = false;
        public static bool ListPreviousMatchesOnOther3Tab = false;
        public static bool ListPreviousMatchesOnOther4Tab = false;
        public static bool ListPreviousMatchesOnOther5Tab = false;
        public static bool ListPreviousMatchesOnOther6Tab = false;
        public static bool ListPreviousMatchesOnOther7Tab = false;
        public static bool ListPreviousMatchesOnOther8Tab = false;
        public static bool ListPreviousMatchesNOTOwnCountry = false;
        #endregion

        #region Main List And Display
        public static int MainListDefaultCount = 50;
        public static bool MainListGridLines = false;
        // 0 leaves the list at its designed height.
        public static double MainListSizePercentage = 0;
        public static double MainListSizePercentageReset = 0;
        // Number of decimals of the frequency column; values above 5 show the text as stored.
        public static byte FrequencyFormatMainListDecimals = 3;
        // 0 is the short date of the current culture.
        public static byte UserDateOption = 0;
        public static bool DisplayDXColumnHeaders = false;
        public static bool DisplayLocalTime24Hours = false;
        public static bool BearingAsCompassPoint = false;
        public static bool DistanceAsKilometers = false;
        public static bool HidePasswordDisplay = false;
        public static bool ShowLegacyQRZBrowserButton = false;
        public static bool SuppressDXSpotsTextAutofill = false;
        public static bool PlayAudioAlertWhenMyCallSpotted = true;
        public static string FrequencyPrivilegesLicenseClass = "";
        public static bool ShowDXSpotsOnFreqPrivForm = false;
        public static bool CloseFreqFrmOnAction = false;
        #endregion

        #region Colors
        // The light theme's colours; the form, label and text box colours are taken from the
        // controls themselves on the first start.
        public static bool DarkModeEnabled = false;
        public static bool UseQSOStatusColors = true;
        public static Color ConfirmedSentColor = Color.Green;
        public static Color ConfirmedReceivedColor = Color.Red;
        public static Color ConfirmedSentAndReceivedColor = Color.Blue;
        public static Color MainListForecolor = Color.Black;
        public static Color MainListBackcolor = Color.WhiteSmoke;
        public static Color MainListAlternatingBackcolor = Color.FromArgb(235, 235, 235);
        public static bool AlternateMainListBackcolorWithDefault = true;
        public static Color DXListForecolor = Color.White;
        public static Color DXListBackcolor = Color.MidnightBlue;
        public static bool UseDXSpotsListBackColorOnBandmap = true;
        public static Color FormColor = SystemColors.Control;
        public static Color FormForeColor = Color.Black;
        public static Color LabelForeColor = Color.White;
        public static Color LabelBackColor = Color.Navy;
        public static Color LabelOtherForeColor = Color.White;
        public static Color LabelOtherBackColor = Color.Navy;
        public static Color TextBoxForeColor = Color.Black;
        public static Color TextBoxBackColor = Color.White;
        public static Color ActiveTextBoxBackColor = Color.White;
        public static Color btnForecolor = Color.Black;
        public static Color btnBackcolor = Color.Gainsboro;
        #endregion

        #region Fonts
        // Null until a saved appearance is loaded: Form1 takes a null MainListFont as "nothing
        // saved yet" and then copies every font from its controls.
        public static Font MainListFont = null;
        public static Font DXListFont = null;
        public static Font FormFont = null;
        public static Font FormBearingDistContFont = null;
        public static Font FormMenuFont = null;
        public static Font LabelFont = null;
        public static Font TextBoxFont = null;
        // The designed fonts, kept by Form1 on start so that a theme reset can put them back.
        public static Font RestoreMainListFont = null;
        public static Font RestoreDXListFont = null;
        public static Font RestoreFormFont = null;
        public static Font RestoreFormBearingDistContFont = null;
        public static Font RestoreMenuFont = null;
        public static Font RestoreLabelFont = null;
        public static Font RestoreTextBoxFont = null;
        #endregion

        #region Window
        // 1 is full size; Form1 only shrinks for values between 0.2 and 1.
        public static double userFormSize = 1;
        // A width or height of 100 or less means no saved window geometry.
        public static int FormLocationX = 0;
        public static int FormLocationY = 0;
        public static int FormWidth = 0;
        public static int FormHeight = 0;
        public static bool ResetFormWidthandHeight = false;
        public static string EntryFieldLayoutPath = "";
        #endregion

        #region Helper Windows On Start And Close
        public static bool ShowBandMapOnStart = false;
        public static bool ShowSeparateDXFormOnStart = false;
        public static bool ShowFrequencyChangeFormOnStart = false;
        public static bool DisplayDXSpotsSumGraphOnStartUp = false;
        public static bool DXSpotsSumGraphOnTop = false;
        public static bool WorldMapActiveOnForm1Close = false;
        public static bool GrayLineMapActiveOnForm1Close = false;
        // Minutes each kind of pin stays on the world map.
        public static double WorldMapRedPinMinutesDuration = 10;
        public static double WorldMapBluePinMinutesDuration = 10;
        public static double WorldMapPurplePinMinutesDuration = 10;
        #endregion

        #region Rig, CW And Phone Configurations
        public static string Rig1Path = "";
        public static string Rig2Path = "";
        public static string Rig3Path = "";
        public static string CW1ConfigPath = "";
        public static string CW2ConfigPath = "";
        public static string CW3ConfigPath = "";
        public static string PH1ConfigPath = "";
        public static string PH2ConfigPath = "";
        public static string PH3ConfigPath = "";
        public static int LastRigToggled = 0;
        #endregion

        #region Network, API And Online Status
        public static bool N3FJPTCPEnabled = false;
        // The API's usual port; a saved positive port replaces it.
        public static int N3FJPTCPPort = 1100;
        public static bool OpStatusUpdateDiscord = false;
        #endregion

        #region Downloads, Updates And Announcements
        // Empty until the first country file date is recorded.
        public static string CountryUpdateDate = "";
        public static bool AskBeforeDownloadingCountrylist = true;
        public static string LastCallStateListDownloadDate = "";
        public static string LastProgramTableListCheckDate = "";
        public static string DontRemindForUpdateVersion = "";
        public static string TelvalinExtensionsLatestVersion = "";
        // Turned on by registration; an unregistered copy does not look for announcements.
        public static bool CheckForNewAnnouncementsOnStartup = false;
        public static string LastAnnouncementURL = "";
        #endregion

        #region Program State
        public static bool ApplicationClosing = false;
        #endregion
    }
}
