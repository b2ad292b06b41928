/*
 * Persists the program's state through a key/value preferences object. Each save method builds a
 * fresh UserPreferencesGeneric, copies current static values into it under fixed key strings, and
 * writes it to one XML file. SaveSettings writes the full option set to Settings.xml or to a
 * caller-given path. SaveCommonSettings writes station identity details to CommonSettings.xml in
 * the shared folder, and SaveProgramDataSettings records the current settings and log paths in
 * LastSession.xml. The loaders read those files back; LoadProgramDataSettingsAndCheckUser compares
 * the recorded paths with the current ones, so it must run before SaveProgramDataSettings replaces
 * the file for the new session.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ZalleDor
{
    partial class MainWorker
    {
        /// <summary>
        /// Copies almost every option into a new preferences object and writes it as a single file.
        /// An empty path means the default Settings.xml in userPathSettings, resolved only just
        /// before the write; a non-empty path is used as given, so a caller can write the same
        /// content to another file. Any exception from reading the values or writing the file is
        /// caught and reported in a message box. Callers never see the exception and get no return
        /// value saying whether the save worked.
        /// </summary>
        public static void SaveSettings(string path = "")
        {
            try
            {
                // A fresh manager is created on every call, and this method never loads the
                // existing file into it, so the content written comes only from the calls below.
                UserPreferencesGeneric PreferencesManager = new UserPreferencesGeneric();

                // Each call pairs a fixed key string with the current value as text. The key is
                // the only link between this writer and whatever reads the file, so a key renamed
                // here without the same change on the reading side leaves that value unread.
                PreferencesManager.UpdateUserPreferences("UserBand", Variables.currentBand);
                PreferencesManager.UpdateUserPreferences("UserMode", Variables.currentMode);

                // UserCall is saved both here and in CommonSettings.xml by SaveCommonSettings;
                // LoadCommonSettings sets Variables.userCall from the shared copy.
                PreferencesManager.UpdateUserPreferences("UserCall", Variables.userCall);
                PreferencesManager.UpdateUserPreferences("RegistrationCall", Variables.RegistrationCall);
                // userPathFile is a MainWorker member, not a Variables field.
                // SaveProgramDataSettings also records it in LastSession.xml, and that second copy
                // is what LoadProgramDataSettingsAndCheckUser compares against.
                PreferencesManager.UpdateUserPreferences("UserPathFile", userPathFile);
                PreferencesManager.UpdateUserPreferences("UserState", Variables.userState);
                // Key names and field names do not line up here: UserPrimaryBackupOption holds
                // Backup.SixDayBackupOption and UserBackupOnClose holds Backup.backupOncePerMonth.
                // Trace backup options by key, not by name. Non-string values go through ToString,
                // so a bool is stored as True or False and an enum as its member name.
                PreferencesManager.UpdateUserPreferences("UserPrimaryBackupOption", Backup.SixDayBackupOption.ToString());
                PreferencesManager.UpdateUserPreferences("UserSecondaryBackupOption", Backup.userBackupOption.ToString());
                PreferencesManager.UpdateUserPreferences("UserBackupOnClose", Backup.backupOncePerMonth.ToString());
                PreferencesManager.UpdateUserPreferences("UserSecondaryBackupPath", Backup.userSelectedBackupPath);

                /////////////// SAVE USER PREFERENCES
                PreferencesManager.UpdateUserPreferences("UserFormSize", Variables.userFormSize.ToString());
                // One ListPreviousMatchesOn option per tab, each under a key of the form
                // UserTabOn...Option. Every value is stored in its ToString form, so the reader
                // must parse it back into the same type.
                PreferencesManager.UpdateUserPreferences("UserTabOnCallOption", Variables.ListPreviousMatchesOnCallTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnCountryOption", Variables.ListPreviousMatchesOnCountryTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnStateOption", Variables.ListPreviousMatchesOnStateTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnCountyOption", Variables.ListPreviousMatchesOnCountyTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnTenTenOption", Variables.ListPreviousMatchesOnTenTenTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnGridOption", Variables.ListPreviousMatchesOnGridTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnContinentOption", Variables.ListPreviousMatchesOnContinentTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnCQZoneOption", Variables.ListPreviousMatchesOnCQZoneTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnITUOption", Variables.ListPreviousMatchesOnITUZoneTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnIARUOption", Variables.ListPreviousMatchesOnIARUZoneTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnIOTAOption", Variables.ListPreviousMatchesOnIOTATab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnLighthouseOption", Variables.ListPreviousMatchesOnLighthouseTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnPrefixOption", Variables.ListPreviousMatchesOnPrefixTab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther1Option", Variables.ListPreviousMatchesOnOther1Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther2Option", Variables.ListPreviousMatchesOnOther2Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther3Option", Variables.ListPreviousMatchesOnOther3Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther4Option", Variables.ListPreviousMatchesOnOther4Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther5Option", Variables.ListPreviousMatchesOnOther5Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther6Option", Variables.ListPreviousMatchesOnOther6Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther7Option", Variables.ListPreviousMatchesOnOther7Tab.ToString());
                PreferencesManager.UpdateUserPreferences("UserTabOnOther8Option", Variables.ListPreviousMatchesOnOther8Tab.ToString());
                // This key breaks the UserTabOn...Option pattern used just above, so it cannot be
                // built from the tab name.
                PreferencesManager.UpdateUserPreferences("UserTabNotOwnCountry", Variables.ListPreviousMatchesNOTOwnCountry.ToString());
                // AllowDuplicates, like RefreshRate, ContestSecondsElapsed and SpeakDXSpotLoTWOnly
                // further down, is a member of MainWorker itself rather than of Variables.
                PreferencesManager.UpdateUserPreferences("AllowDuplicatesOption", AllowDuplicates.ToString());

                //////////////// SAVE USER SETTINGS
                PreferencesManager.UpdateUserPreferences("UserCheck", Variables.userCheck);
                // Many of the station keys from here on (continent, country, county, zones, grid,
                // latitude, longitude, name, section) are also written by SaveCommonSettings under
                // the same text. Keeping the key strings identical in both places matters because
                // LoadCommonSettings looks them up by these names.
                PreferencesManager.UpdateUserPreferences("UserClass", Variables.userClass);
                PreferencesManager.UpdateUserPreferences("UserContinent", Variables.userContinent);
                PreferencesManager.UpdateUserPreferences("UserCountry", Variables.userCountry);
                PreferencesManager.UpdateUserPreferences("UserCounty", Variables.userCounty);
                PreferencesManager.UpdateUserPreferences("UserCQZone", Variables.userCQZone);
                PreferencesManager.UpdateUserPreferences("UserGrid", Variables.userGrid);
                PreferencesManager.UpdateUserPreferences("UserInitials", Variables.userInitials);
                PreferencesManager.UpdateUserPreferences("UserITUZone", Variables.userITUZone);
                // Latitude and longitude are doubles turned into text with the current culture.
                // For example, 41.5 is written as 41.5 under a dot-decimal culture but as 41,5
                // under a comma-decimal one. double.TryParse in LoadCommonSettings also reads with
                // the current culture, so a file written under one culture and read under the
                // other does not give back the same number.
                PreferencesManager.UpdateUserPreferences("UserLat", Variables.userLatitude.ToString());
                PreferencesManager.UpdateUserPreferences("UserLong", Variables.userLongitude.ToString());
                PreferencesManager.UpdateUserPreferences("UserName", Variables.userName);
                PreferencesManager.UpdateUserPreferences("UserOperator", Variables.userOperator);
                PreferencesManager.UpdateUserPreferences("UserSection", Variables.userSection);
                PreferencesManager.UpdateUserPreferences("UserTransID", Variables.userTransmitterID);
                PreferencesManager.UpdateUserPreferences("UserOther1", Variables.userOther1);
                // The value of Variables.userTrialExpiration is stored under the key GC, which
                // shares nothing with the field name.
                PreferencesManager.UpdateUserPreferences("GC", Variables.userTrialExpiration);
                PreferencesManager.UpdateUserPreferences("IncrementByAllBands", Variables.IncrementByAllBands.ToString());
                PreferencesManager.UpdateUserPreferences("ShowSettingsForm", Variables.userShowSettingsFormOnStartup.ToString());
                PreferencesManager.UpdateUserPreferences("RefreshRate", RefreshRate.ToString());
                PreferencesManager.UpdateUserPreferences("FillFieldsCallOption", Variables.FillFieldsWhenTabbingFromCall.ToString());
                // VoiceNavigation is also written to CommonSettings.xml, and LoadCommonSettings
                // reads it back from there with byte.TryParse, so its text form must stay a plain
                // number.
                PreferencesManager.UpdateUserPreferences("VoiceNavigation", Variables.VoiceNavigationEnabled.ToString());
                PreferencesManager.UpdateUserPreferences("ContestSecondsElapsed", ContestSecondsElapsed.ToString());

                ///////////// brag tab
                PreferencesManager.UpdateUserPreferences("RSTDefaultCW", Variables.RSTDefaultCW);
                // The default report strings for the three mode groups are stored as they are,
                // with no conversion. RecordRST and LeapOverRSTFields are converted with ToString.
                PreferencesManager.UpdateUserPreferences("RSTDefaultDIG", Variables.RSTDefaultDIG);
                PreferencesManager.UpdateUserPreferences("RSTDefaultPH", Variables.RSTDefaultPH);
                PreferencesManager.UpdateUserPreferences("RSTRecord", Variables.RecordRST.ToString());
                PreferencesManager.UpdateUserPreferences("LeapRST", Variables.LeapOverRSTFields.ToString());

                ///////////// questionable
                PreferencesManager.UpdateUserPreferences("Garchrt", Variables.userPasswordStatus);
                // Variables.userPasswordStatus, written just above under Garchrt, is also stored
                // in LastSession.xml by SaveProgramDataSettings.
                // LoadProgramDataSettingsAndCheckUser can set it from that file, so the value
                // travels through two files.
                PreferencesManager.UpdateUserPreferences("ModeForThisContest", Variables.ModeForThisContest);

                ///////////// internet lookups
                PreferencesManager.UpdateUserPreferences("HamCallInternetUserName", HamCall.UserName);
                PreferencesManager.UpdateUserPreferences("HamCallInternetPassword", HamCall.Password);
                // Each lookup or upload service keeps its values under its own key prefix
                // (HamCall, QRZ, HamQTH, eQSL, LoTW), so options of one service never collide with
                // another's.
                PreferencesManager.UpdateUserPreferences("HamCallInternetEnabled", HamCall.HamcallInternetEnabled.ToString());

                ///////////// CD ROM lookups
                PreferencesManager.UpdateUserPreferences("HamCallCDDrive", HamCall.CDDrive);
                PreferencesManager.UpdateUserPreferences("HamCallCDEnabled", HamCall.HamcallCDEnabled.ToString());


                ///////////// QRZ
                PreferencesManager.UpdateUserPreferences("QRZInternetUserName", QRZInternet.UserName);
                PreferencesManager.UpdateUserPreferences("QRZInternetPassword", QRZInternet.Password);
                PreferencesManager.UpdateUserPreferences("QRZInternetEnabled", QRZInternet.QRZInternetEnabled.ToString());
                PreferencesManager.UpdateUserPreferences("QRZInternetURL", QRZInternet.QRZIntURL);
                PreferencesManager.UpdateUserPreferences("QRZGetBio", QRZInternet.GetBioPage.ToString());
                PreferencesManager.UpdateUserPreferences("QRZXMLOnly", QRZInternet.XMLOnlyForFrmQRZImage.ToString());

                ///////////// HamQTH
                PreferencesManager.UpdateUserPreferences("HamQTHInternetUserName", HamQTHInternet.UserName);
                PreferencesManager.UpdateUserPreferences("HamQTHInternetPassword", HamQTHInternet.Password);
                PreferencesManager.UpdateUserPreferences("HamQTHInternetEnabled", HamQTHInternet.HamQTHInternetEnabled.ToString());

                ///////////// EQSL
                PreferencesManager.UpdateUserPreferences("eQSLUserName", eQSL.UserName);
                PreferencesManager.UpdateUserPreferences("eQSLPassword", eQSL.Password);
                PreferencesManager.UpdateUserPreferences("eQSLUploadOnEntry", eQSL.UploadOnEntry.ToString());
                PreferencesManager.UpdateUserPreferences("eQSLLastDownloadDate", eQSL.LastDownloadDate);
                PreferencesManager.UpdateUserPreferences("eQSLTimeWindow", eQSL.TimeWindow.ToString());
                PreferencesManager.UpdateUserPreferences("eQSLNickName", eQSL.QTHNickname);
                PreferencesManager.UpdateUserPreferences("eQSLMarkConfirmed", eQSL.MarkConfirmed.ToString());

                //////////// LOTW
                PreferencesManager.UpdateUserPreferences("LoTWUserName", LoTW.UserName);
                PreferencesManager.UpdateUserPreferences("LoTWPassword", LoTW.Password);
                PreferencesManager.UpdateUserPreferences("LoTWStationLocation", LoTW.StationLocation);
                PreferencesManager.UpdateUserPreferences("LoTWtQSLPath", LoTW.tQSLPath);
                PreferencesManager.UpdateUserPreferences("LoTWDownloadURL", LoTW.DownloadURL);
                PreferencesManager.UpdateUserPreferences("LoTWOwnCall", LoTW.OwnCall);
                PreferencesManager.UpdateUserPreferences("LoTWDateMessageBox", LoTW.ShowDateRangeMessageBox.ToString());
                PreferencesManager.UpdateUserPreferences("LoTWIncludeNonUSAStatesCounties", LoTW.IncludeNonUSAStatesCounties.ToString());

                // Both LoTW download dates fall back to an empty string when null, so the key is
                // always written with a text value. For example, a null LastDownloadDate writes
                // LoTWLastDownloadDate as an empty value rather than passing null on.
                if (LoTW.LastDownloadDate != null)
                    PreferencesManager.UpdateUserPreferences("LoTWLastDownloadDate", LoTW.LastDownloadDate);
                else
                    PreferencesManager.UpdateUserPreferences("LoTWLastDownloadDate", "");

                // Same null-to-empty substitution as above, for the all-since date.
                if (LoTW.LastDownloadDateAllSince != null)
                    PreferencesManager.UpdateUserPreferences("LoTWLastDownloadDateAllSince", LoTW.LastDownloadDateAllSince);
                else
                    PreferencesManager.UpdateUserPreferences("LoTWLastDownloadDateAllSince", "");

                // From here on the LoTW flags are plain ToString conversions of the static LoTW
                // members.
                PreferencesManager.UpdateUserPreferences("LoTWRequireEOFTag", LoTW.RequireEOFDownloadTag.ToString());
                PreferencesManager.UpdateUserPreferences("LoTWOverwriteData", LoTW.OverwriteExistingData.ToString());
                PreferencesManager.UpdateUserPreferences("LoTWShowRawData", LoTW.ShowRawData.ToString());
                PreferencesManager.UpdateUserPreferences("LoTWUploadOnEntry", LoTW.UploadOnEntry.ToString());
                PreferencesManager.UpdateUserPreferences("LoTWUploadAfterDownload", LoTW.UploadAfterDownload.ToString());

                //////////// ADIF
                PreferencesManager.UpdateUserPreferences("ADIFAddStationCallsign", ADIF.AddStationCallsign.ToString());

                //////////// NEW ALERT
                PreferencesManager.UpdateUserPreferences("NewAlertSetting", Variables.NewAlertSetting.ToString());

                ///////////// Spot DX On Entry
                PreferencesManager.UpdateUserPreferences("SpotDXOnEntry", Variables.SpotDXOnEntry.ToString());

                //////////// COMMENTS
                PreferencesManager.UpdateUserPreferences("CarryCommentsDataForward", Variables.CarryCommentsDataForward.ToString());

                //////////// USER OTHER FIELD TITLES
                PreferencesManager.UpdateUserPreferences("UserOther1Title", Variables.UserOther1Title);
                // The eight custom field titles are stored verbatim. Together with the
                // OtherNFillBehavior and OtherNAllCaps groups further down, each custom field has
                // three keys numbered 1 to 8, and the number in each key must match the field's
                // number.
                PreferencesManager.UpdateUserPreferences("UserOther2Title", Variables.UserOther2Title);
                PreferencesManager.UpdateUserPreferences("UserOther3Title", Variables.UserOther3Title);
                PreferencesManager.UpdateUserPreferences("UserOther4Title", Variables.UserOther4Title);
                PreferencesManager.UpdateUserPreferences("UserOther5Title", Variables.UserOther5Title);
                PreferencesManager.UpdateUserPreferences("UserOther6Title", Variables.UserOther6Title);
                PreferencesManager.UpdateUserPreferences("UserOther7Title", Variables.UserOther7Title);
                PreferencesManager.UpdateUserPreferences("UserOther8Title", Variables.UserOther8Title);

                // Date and time options are stored in their ToString form. Their meaning depends
                // on the type in Variables, so the reader must parse them back into that type.
                PreferencesManager.UpdateUserPreferences("UserDateOption", Variables.UserDateOption.ToString());
                PreferencesManager.UpdateUserPreferences("UserDateEntryDefault", Variables.UserDateEntryDefault.ToString());
                PreferencesManager.UpdateUserPreferences("ShowFullEditForm", Variables.DefaultToFullEditForm.ToString());
                PreferencesManager.UpdateUserPreferences("TimeOffOption", Variables.TimeOffOption.ToString());
                PreferencesManager.UpdateUserPreferences("DisplayDXColumnHeaders", Variables.DisplayDXColumnHeaders.ToString());
                // The list size and count, then window position and size, are separate numeric
                // keys. FormLocationX/Y and FormWidth/Height hold whatever Variables held when
                // this ran, so they match the window only if Variables was updated from the form
                // before the call.
                PreferencesManager.UpdateUserPreferences("MainListSizePercentage", Variables.MainListSizePercentage.ToString());
                PreferencesManager.UpdateUserPreferences("MainListDefaultCount", Variables.MainListDefaultCount.ToString());
                PreferencesManager.UpdateUserPreferences("FormLocationX", Variables.FormLocationX.ToString());
                PreferencesManager.UpdateUserPreferences("FormLocationY", Variables.FormLocationY.ToString());
                PreferencesManager.UpdateUserPreferences("FormWidth", Variables.FormWidth.ToString());
                PreferencesManager.UpdateUserPreferences("FormHeight", Variables.FormHeight.ToString());
                PreferencesManager.UpdateUserPreferences("MainListGridLines", Variables.MainListGridLines.ToString());
                PreferencesManager.UpdateUserPreferences("PlaceCallDataInComments", Variables.PlaceRetrievedAddressInCommentsField.ToString());

                // The two network logging flags come from NetworkLogging and are stored
                // independently of each other.
                PreferencesManager.UpdateUserPreferences("TCPNetworkLogging", NetworkLogging.TCPNetworkLogging.ToString());
                PreferencesManager.UpdateUserPreferences("TCPNetworkClient", NetworkLogging.TCPNetworkClient.ToString());
                
                // The announcement check flag and the last announcement address are stored as they
                // are; the address goes in as a raw string.
                PreferencesManager.UpdateUserPreferences("CheckForAnnouncement", Variables.CheckForNewAnnouncementsOnStartup.ToString());
                PreferencesManager.UpdateUserPreferences("LastAnnouncementURL", Variables.LastAnnouncementURL);

                PreferencesManager.UpdateUserPreferences("FrequencyDecimalsMainList", Variables.FrequencyFormatMainListDecimals.ToString());

                PreferencesManager.UpdateUserPreferences("ACLogCallDataEnabled", CallData.CallDataEnabled.ToString());

                // Fill behaviour for each of the eight custom fields, keyed Other1 to Other8 to
                // match the title keys above.
                PreferencesManager.UpdateUserPreferences("Other1FillBehavior", Variables.Other1FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other2FillBehavior", Variables.Other2FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other3FillBehavior", Variables.Other3FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other4FillBehavior", Variables.Other4FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other5FillBehavior", Variables.Other5FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other6FillBehavior", Variables.Other6FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other7FillBehavior", Variables.Other7FillBehavior.ToString());
                PreferencesManager.UpdateUserPreferences("Other8FillBehavior", Variables.Other8FillBehavior.ToString());

                // The all-caps flag for each custom field, numbered the same way as its title and
                // fill-behaviour keys.
                PreferencesManager.UpdateUserPreferences("Other1AllCaps", Variables.Other1AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other2AllCaps", Variables.Other2AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other3AllCaps", Variables.Other3AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other4AllCaps", Variables.Other4AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other5AllCaps", Variables.Other5AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other6AllCaps", Variables.Other6AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other7AllCaps", Variables.Other7AllCaps.ToString());
                PreferencesManager.UpdateUserPreferences("Other8AllCaps", Variables.Other8AllCaps.ToString());

                PreferencesManager.UpdateUserPreferences("ShowWatchListFormOnDXSpot", WatchList.ShowWatchListFormOnDXSpot.ToString());
                PreferencesManager.UpdateUserPreferences("ShowWatchListFormOnCallTab", WatchList.ShowWatchListFormOnCallTab.ToString());
                PreferencesManager.UpdateUserPreferences("WatchListFoundDuration", WatchList.WatchListFoundDuration.ToString());
                PreferencesManager.UpdateUserPreferences("WatchListAudioAlert", WatchList.WatchListAudioAlert.ToString());
                PreferencesManager.UpdateUserPreferences("WatchListCallTabAudioAlert", WatchList.WatchListCallTabAudioAlert.ToString());
                PreferencesManager.UpdateUserPreferences("BearingAsCompassPoint", Variables.BearingAsCompassPoint.ToString());
                PreferencesManager.UpdateUserPreferences("ShowBandMapOnStart", Variables.ShowBandMapOnStart.ToString());
                PreferencesManager.UpdateUserPreferences("ShowSeparateDXFormOnStart", Variables.ShowSeparateDXFormOnStart.ToString());
                PreferencesManager.UpdateUserPreferences("DistanceAsKilometers", Variables.DistanceAsKilometers.ToString());

                PreferencesManager.UpdateUserPreferences("ShowFrequencyChangeFormOnStart", Variables.ShowFrequencyChangeFormOnStart.ToString());

                //////////// DISPLAY LOTW USERS
                PreferencesManager.UpdateUserPreferences("LoTWUsersEnabled", LoTWUsers.LoTWUsersListEnabled.ToString());
                // The two LoTW user display flags come from LoTWUsers and are stored with ToString
                // like the other flags.
                PreferencesManager.UpdateUserPreferences("LoTWUsersCallTabEnabled", LoTWUsers.LoTWUsersCallTabEnabled.ToString());

                // The licence class is already a string and is stored without conversion.
                PreferencesManager.UpdateUserPreferences("FrequencyPrivilegesLicenseClass", Variables.FrequencyPrivilegesLicenseClass);

                PreferencesManager.UpdateUserPreferences("SuppressDXSpotsTextAutofill", Variables.SuppressDXSpotsTextAutofill.ToString());

                ////////// FENVIDEX TCP API
                PreferencesManager.UpdateUserPreferences("N3FJPTCPEnabled", Variables.N3FJPTCPEnabled.ToString());
                // The port number is stored as plain digits through ToString.
                PreferencesManager.UpdateUserPreferences("N3FJPTCPPort", Variables.N3FJPTCPPort.ToString());

                ////////// SPEECH SYNTH
                PreferencesManager.UpdateUserPreferences("SpeakLoTWSpots", SpeakDXSpotLoTWOnly.ToString());

                /////////// DX FILTERS
                PreferencesManager.UpdateUserPreferences("ItalicNewMult", DXFiltering.ItalicForNewMult.ToString());
                // DX filter flags are read from DXFiltering, not from Variables, even though
                // nearby keys come from Variables.
                PreferencesManager.UpdateUserPreferences("HideHVButton", DXFiltering.HideHVButton.ToString());
                PreferencesManager.UpdateUserPreferences("BandMapHideLoTW", DXFiltering.HideLoTWUsers.ToString());

                PreferencesManager.UpdateUserPreferences("CloseFreqFormOnAction", Variables.CloseFreqFrmOnAction.ToString());

                PreferencesManager.UpdateUserPreferences("HidePasswordDisplay", Variables.HidePasswordDisplay.ToString());

                //////////// FENVIDEX CLIENT API
                PreferencesManager.UpdateUserPreferences("ClientAPIPort", N3FJPAPIClient.Port.ToString());
                // The client host string is stored as given; the port goes through ToString, and
                // the entity lookup flag is stored under EntityConfirmationCheck.
                PreferencesManager.UpdateUserPreferences("ClientAPIHost", N3FJPAPIClient.Host);
                PreferencesManager.UpdateUserPreferences("EntityConfirmationCheck", N3FJPAPIClient.APIClientEntityLookupEnabled.ToString());

                PreferencesManager.UpdateUserPreferences("DisplayDXSpotsSumGraphOnStartUp", Variables.DisplayDXSpotsSumGraphOnStartUp.ToString());
                PreferencesManager.UpdateUserPreferences("DXSpotsSumGraphOnTop", Variables.DXSpotsSumGraphOnTop.ToString());

                // Three rig paths, then three CW and three phone configuration paths, are stored
                // as raw strings. LastRigToggled follows them in ToString form.
                PreferencesManager.UpdateUserPreferences("Rig1Path", Variables.Rig1Path);
                PreferencesManager.UpdateUserPreferences("Rig2Path", Variables.Rig2Path);
                PreferencesManager.UpdateUserPreferences("Rig3Path", Variables.Rig3Path);

                PreferencesManager.UpdateUserPreferences("CW1ConfigPath", Variables.CW1ConfigPath);
                PreferencesManager.UpdateUserPreferences("CW2ConfigPath", Variables.CW2ConfigPath);
                PreferencesManager.UpdateUserPreferences("CW3ConfigPath", Variables.CW3ConfigPath);

                PreferencesManager.UpdateUserPreferences("PH1ConfigPath", Variables.PH1ConfigPath);
                PreferencesManager.UpdateUserPreferences("PH2ConfigPath", Variables.PH2ConfigPath);
                PreferencesManager.UpdateUserPreferences("PH3ConfigPath", Variables.PH3ConfigPath);

                PreferencesManager.UpdateUserPreferences("LastRigToggled", Variables.LastRigToggled.ToString());

                ///////////// CALLOOKUP

                PreferencesManager.UpdateUserPreferences("CallookEnabled", CalLook.CalLookEnabled.ToString());

                // The Callook and Hamdb enable flags come from their own static classes.
                PreferencesManager.UpdateUserPreferences("HamdbEnabled", Hamdb.HamdbEnabled.ToString());

                ////////////// DISABLE PROMPT ON CLOSE

                PreferencesManager.UpdateUserPreferences("DisablePromptOnClose", Variables.DisablePromptOnClose.ToString());

                /////////// DISPLAY QRZ BUTTON

                PreferencesManager.UpdateUserPreferences("DisplayQRZButton", Variables.ShowLegacyQRZBrowserButton.ToString());

                ////////// DISPALY DISCORD BUTTON / OP STATUS UPDATE UPDATE

                PreferencesManager.UpdateUserPreferences("OpStatusUpdateDiscord", Variables.OpStatusUpdateDiscord.ToString());

                ///////////// PROGRAM TABLE ELEMENTS LAST CHECK DATE

                PreferencesManager.UpdateUserPreferences("LastProgramTableListCheckDate", Variables.LastProgramTableListCheckDate);
                // Both values are strings already held in Variables, so no date or version
                // formatting happens here; whatever format they carry is what goes into the file.
                PreferencesManager.UpdateUserPreferences("DontRemindForUpdateVersion", Variables.DontRemindForUpdateVersion);

                /////////// ENTRY FIELD LAYOUT PATH

                PreferencesManager.UpdateUserPreferences("EntryFieldLayoutPath", Variables.EntryFieldLayoutPath);
                // The entry layout path is a raw string; the next flag goes through ToString.
                PreferencesManager.UpdateUserPreferences("ShowDXSpotsOnFreqPrivForm", Variables.ShowDXSpotsOnFreqPrivForm.ToString());

                //////////// WSJT

                PreferencesManager.UpdateUserPreferences("WSJTEnabled", WSJTWorker.WSJTEnabled.ToString());
                // WSJT link settings: the enable flag, the port via ToString and the address
                // string as given, then one colouring flag for each highlight category.
                PreferencesManager.UpdateUserPreferences("WSJTport", WSJTWorker.WSJTport.ToString());
                PreferencesManager.UpdateUserPreferences("WSJTip", WSJTWorker.WSJTip);
                PreferencesManager.UpdateUserPreferences("WSJTcolorDupes", WSJTWorker.WSJTcolorDupes.ToString());
                PreferencesManager.UpdateUserPreferences("WSJTcolorNewStates", WSJTWorker.WSJTcolorNewStates.ToString());
                PreferencesManager.UpdateUserPreferences("WSJTcolorNewCountries", WSJTWorker.WSJTcolorNewCountries.ToString());
                PreferencesManager.UpdateUserPreferences("WSJTcolorNewGrids", WSJTWorker.WSJTcolorNewGrids.ToString());
                PreferencesManager.UpdateUserPreferences("WSJTColorWatchList", WSJTWorker.WSJTColorWatchList.ToString());

                // Colours are stored as text produced by StringFunctions.ColorToString, with one
                // foreground and one background key for each category (dupe, country, state, grid,
                // watch list), ten keys in all. Reading them back needs the reverse conversion of
                // that helper.
                PreferencesManager.UpdateUserPreferences("WSJTDupeForecolor", StringFunctions.ColorToString(WSJTWorker.DupeForecolor));
                PreferencesManager.UpdateUserPreferences("WSJTDupeBackcolor", StringFunctions.ColorToString(WSJTWorker.DupeBackcolor));
                PreferencesManager.UpdateUserPreferences("WSJTCountryForecolor", StringFunctions.ColorToString(WSJTWorker.CountryForecolor));
                PreferencesManager.UpdateUserPreferences("WSJTCountryBackcolor", StringFunctions.ColorToString(WSJTWorker.CountryBackcolor));
                PreferencesManager.UpdateUserPreferences("WSJTStateForecolor", StringFunctions.ColorToString(WSJTWorker.StateForecolor));
                PreferencesManager.UpdateUserPreferences("WSJTStateBackcolor", StringFunctions.ColorToString(WSJTWorker.StateBackcolor));
                PreferencesManager.UpdateUserPreferences("WSJTGridForecolor", StringFunctions.ColorToString(WSJTWorker.GridForecolor));
                PreferencesManager.UpdateUserPreferences("WSJTGridBackcolor", StringFunctions.ColorToString(WSJTWorker.GridBackcolor));
                PreferencesManager.UpdateUserPreferences("WSJTWatchlistForecolor", StringFunctions.ColorToString(WSJTWorker.WatchlistForecolor));
                PreferencesManager.UpdateUserPreferences("WSJTWatchlistBackcolor", StringFunctions.ColorToString(WSJTWorker.WatchlistBackcolor));

                // Dupe handling and the spoken watch-list option for WSJT are stored as ToString
                // flags next to the colours.
                PreferencesManager.UpdateUserPreferences("WSJTDupesAreDigitalModeSpecific", WSJTWorker.DupesAreDigitalModeSpecific.ToString());

                PreferencesManager.UpdateUserPreferences("WSJTSpeakDecodedWatchList", WSJTWorker.WSJTSpeakDecodedWatchList.ToString());

                /////////////// US STATES DX SPOTS DISPLAY

                PreferencesManager.UpdateUserPreferences("DisplayUSAStatesDXSpots", DXFiltering.DisplayUSAStatesDXSpots.ToString());

                // The download date is stored as the string Variables already holds.
                PreferencesManager.UpdateUserPreferences("LastCallStateListDownloadDate", Variables.LastCallStateListDownloadDate);

                //////////////// QSL COLORS FOR MAIN AND QSO LIST

                PreferencesManager.UpdateUserPreferences("UserUseQSLColors", Variables.UseQSOStatusColors.ToString());

                //////////////// DISPLAY LOCAL TIME 24 HOURS

                PreferencesManager.UpdateUserPreferences("DisplayLocalTime24Hours", Variables.DisplayLocalTime24Hours.ToString());

                ///////////////// LAST VERSION USED
                
                PreferencesManager.UpdateUserPreferences("LastVersionUsed", Constants.ProgramVersion);

                /////////////////// Telvalin Extensions

                PreferencesManager.UpdateUserPreferences("WorldMapActiveOnForm1Close", TelvalinExtensions.IsWorldMapActive.ToString());
                // Whether the world map and grey-line forms are open is taken from their static
                // state at the moment SaveSettings runs. The keys are named for the main form
                // closing, but the value is whatever holds when this method is called.
                PreferencesManager.UpdateUserPreferences("GrayLineMapActiveOnForm1Close", SolarTerminatorForm.IsActive.ToString());
                // Pin durations for the three pin colours, in whatever units Variables holds them,
                // written as ToString text.
                PreferencesManager.UpdateUserPreferences("WorldMapBluePinMinutesDuration", Variables.WorldMapBluePinMinutesDuration.ToString());
                PreferencesManager.UpdateUserPreferences("WorldMapRedPinMinutesDuration", Variables.WorldMapRedPinMinutesDuration.ToString());
                PreferencesManager.UpdateUserPreferences("WorldMapPurplePinMinutesDuration", Variables.WorldMapPurplePinMinutesDuration.ToString());

                // The access key and date are stored as given; the upload and confirm options go
                // through ToString.
                PreferencesManager.UpdateUserPreferences("QRZapiAccessKey", QRZ.apiAccessKey);
                PreferencesManager.UpdateUserPreferences("QRZUploadOnEntry", QRZ.UploadOnEntry.ToString());
                PreferencesManager.UpdateUserPreferences("QRZLastDownloadDate", QRZ.LastDownloadDate);
                PreferencesManager.UpdateUserPreferences("QRZMarkConfirmed", QRZ.MarkConfirmed.ToString());

                // Two more flags stored with ToString.
                PreferencesManager.UpdateUserPreferences("AskBeforeDownloadingCountrylist", Variables.AskBeforeDownloadingCountrylist.ToString());

                PreferencesManager.UpdateUserPreferences("IncludeSecondsForDefaultTime", Variables.IncludeSecondsForDefaultTime.ToString());

                // This key contains a space, unlike the other keys, and is passed exactly as
                // written. Any reader must use the same text, space included.
                PreferencesManager.UpdateUserPreferences("Telvalin Extensions", Variables.TelvalinExtensionsLatestVersion);

                // The default is chosen by comparing with the empty string only. A null path does
                // not match and is passed on to SaveSettingsFile unchanged.
                if (path == "")
                {
                    // For example, with userPathSettings set to D:\Logs, a call with no argument
                    // writes to D:\Logs\Settings.xml.
                    path = userPathSettings + "\\" + "Settings.xml";
                }

                /////////////// SAVE PREFERENCES TO FILE
                PreferencesManager.SaveSettingsFile(path);
            }
            catch (Exception ex)
            {
                // The message shows path as it stands when the failure happened. The Asterisk icon
                // is the information icon. Execution continues after OK with no retry, and the
                // method simply returns.
                MessageBox.Show("Error saving " + path + ".\r\n\r\n" + ex.Message, "Error Saving Settings File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Writes the station identity values to CommonSettings.xml in userPathShared. Unlike
        /// SaveSettings, this method has no try/catch, so any failure in building or writing the
        /// file reaches the caller. The folder path is joined with a literal backslash.
        /// </summary>
        public static void SaveCommonSettings()
        {
            //////////// COMMON SETTINGS XML FILE
            UserPreferencesGeneric CommonSettingsManager = new UserPreferencesGeneric();

            // These key strings must match the ones LoadCommonSettings reads. A key changed here
            // without the same change there will not be found when the file is loaded.
            CommonSettingsManager.UpdateUserPreferences("UserCall", Variables.userCall);
            CommonSettingsManager.UpdateUserPreferences("UserState", Variables.userState);
            CommonSettingsManager.UpdateUserPreferences("UserContinent", Variables.userContinent);
            CommonSettingsManager.UpdateUserPreferences("UserCountry", Variables.userCountry);
            CommonSettingsManager.UpdateUserPreferences("UserCounty", Variables.userCounty);
            CommonSettingsManager.UpdateUserPreferences("UserCQZone", Variables.userCQZone);
            CommonSettingsManager.UpdateUserPreferences("UserGrid", Variables.userGrid);
            CommonSettingsManager.UpdateUserPreferences("UserITUZone", Variables.userITUZone);
            CommonSettingsManager.UpdateUserPreferences("UserLat", Variables.userLatitude.ToString());
            CommonSettingsManager.UpdateUserPreferences("UserLong", Variables.userLongitude.ToString());
            CommonSettingsManager.UpdateUserPreferences("UserName", Variables.userName);
            CommonSettingsManager.UpdateUserPreferences("UserSection", Variables.userSection);
            // Written with ToString here and read back with byte.TryParse in LoadCommonSettings,
            // so it round-trips as a whole number such as 1.
            CommonSettingsManager.UpdateUserPreferences("VoiceNavigation", Variables.VoiceNavigationEnabled.ToString());

            /////////////// SAVE COMMON SETTINGS TO FILE
            CommonSettingsManager.SaveSettingsFile(userPathShared + "\\CommonSettings.xml");

        }

        /// <summary>
        /// Records the current settings folder, log file path and Garchrt value in LastSession.xml
        /// in the program-data folder, for LoadProgramDataSettingsAndCheckUser to compare on the
        /// next start. It does nothing when ApplicationPath.IsLinux is true. The empty catch
        /// discards every exception, so a failed write shows no message and the caller cannot tell
        /// it happened.
        /// </summary>
        public static void SaveProgramDataSettings()
        {
            try
            {
                if (ApplicationPath.IsLinux == false)
                {
                    UserPreferencesGeneric ProgramDataSettingsManager = new UserPreferencesGeneric();

                    // These three keys are exactly the ones LoadProgramDataSettingsAndCheckUser
                    // reads, so both methods must keep the same key strings.
                    ProgramDataSettingsManager.UpdateUserPreferences("UserPathSettings", userPathSettings);
                    ProgramDataSettingsManager.UpdateUserPreferences("UserPathFile", userPathFile);
                    ProgramDataSettingsManager.UpdateUserPreferences("Garchrt", Variables.userPasswordStatus);
                    ProgramDataSettingsManager.SaveSettingsFile(ProgramDataPathSettings + "\\LastSession.xml");
                }
                
            }
            catch
            {
            }

        }

        /// <summary>
        /// Reads LastSession.xml, may restore one status value from it, and shows a notice if the
        /// settings folder or log file path differs from the previous session. It must run before
        /// SaveProgramDataSettings writes this session's paths; otherwise the stored values would
        /// equal the current ones and the comparison could not trigger. On Linux, or when the file
        /// does not exist, the method does nothing, and the empty catch discards any exception.
        /// </summary>
        public static void LoadProgramDataSettingsAndCheckUser()
        {
            try
            {

                if (ApplicationPath.IsLinux == false && ApplicationPath.FileExists(ProgramDataPathSettings + "\\LastSession.xml"))
                {
                    UserPreferencesGeneric ProgramDataSettingsManager = new UserPreferencesGeneric();
                    ProgramDataSettingsManager.LoadSettingsFile(ProgramDataPathSettings + "\\LastSession.xml");
                    // Both stored paths are read before any comparison. Each lookup passes an
                    // empty string as its second argument, which is what a missing key is compared
                    // as when that argument is returned.
                    string UserPaths = ProgramDataSettingsManager.GetUserPerferences("UserPathSettings", "");
                    string UserPathFile = ProgramDataSettingsManager.GetUserPerferences("UserPathFile", "");

                    // Only the exact text 3.3 changes the in-memory status. Any other stored
                    // value, including an empty one, leaves Variables.userPasswordStatus as it
                    // was, so this step can set the value but never clears it.
                    if (ProgramDataSettingsManager.GetUserPerferences("Garchrt", "") == "3.3")
                    {
                        Variables.userPasswordStatus = "3.3";
                    }

                    // String inequality here is ordinal and case-sensitive, so C:\Data\Logs and
                    // c:\data\logs count as different and show the notice, as does a trailing
                    // backslash on one side only. A difference in either path alone is enough.
                    if (UserPaths != userPathSettings || UserPathFile != userPathFile)
                    {
                        // The notice is informational only. It lists the last and current values
                        // for both paths and returns after OK, without changing either path or
                        // stopping startup.
                        MessageBox.Show("A different Windows profile and / or log file path is in use since your last AC Log session.\r\n\r\n" +
                        "User settings paths:\r\n\r\n" + "Last: " + UserPaths + "\r\n\r\n" + "Now: " + userPathSettings + "\r\n\r\n\r\n" +
                        "Log file paths:\r\n\r\n" + "Last: " + UserPathFile + "\r\n\r\n" + "Now: " + userPathFile + "\r\n\r\n\r\n" +
                        "If you intended to log on to Windows with a different user profile since last session, all is well, please continue!\r\n\r\n" + "Otherwise, please close AC Log and sign on to Windows with your the Windows User Profile you normally use to access your log and settings files.\r\n\r\n" +
                        "Alternatively, to use a log created from a different Windows profile, click File > Open, navigate to your log file's location and select it.\r\n\r\n" + "If you have run into trouble and can't find your log file, please go ahead and restore from backup as detailed on the Files section of the FAQ page at www.fenvidex.example.\r\n\r\n" + 
                        "Enjoy!", "Note: Different Windows Profile and / or Log File From Last Session", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                
            }
            catch
            {

            }

        }

        /// <summary>
        /// Reads the shared CommonSettings.xml written by SaveCommonSettings and overwrites the
        /// station identity fields in Variables with what the lookups return. If the file is
        /// missing, nothing happens and the fields keep their current values. There is no
        /// try/catch, so a failure while loading reaches the caller.
        /// </summary>
        private static void LoadCommonSettings()
        {
            ////////// COMMON SETTINGS XML FILE - SHARED BY ONLY THESE SETTINGS ACROSS SESSIONS
            if (ApplicationPath.FileExists(userPathShared + "\\CommonSettings.xml"))
            {
                UserPreferencesGeneric CommonSettingsManager = new UserPreferencesGeneric();
                CommonSettingsManager.LoadSettingsFile(userPathShared + "\\CommonSettings.xml");

                // String fields take the lookup result directly, with an empty string as the
                // second argument for each key.
                Variables.userCall = CommonSettingsManager.GetUserPerferences("UserCall", "");
                Variables.userState = CommonSettingsManager.GetUserPerferences("UserState", "");
                // double.TryParse writes straight into the Variables fields: the parsed number on
                // success, 0 on failure. An empty or unparsable UserLat therefore sets the
                // latitude to 0 instead of keeping the old value. Parsing uses the current
                // culture, matching the ToString used when saving.
                double.TryParse(CommonSettingsManager.GetUserPerferences("UserLat", ""), out Variables.userLatitude);
                double.TryParse(CommonSettingsManager.GetUserPerferences("UserLong", ""), out Variables.userLongitude);
                Variables.userContinent = CommonSettingsManager.GetUserPerferences("UserContinent", "");
                Variables.userCountry = CommonSettingsManager.GetUserPerferences("UserCountry", "");
                Variables.userCQZone = CommonSettingsManager.GetUserPerferences("UserCQZone", "");
                Variables.userITUZone = CommonSettingsManager.GetUserPerferences("UserITUZone", "");
                Variables.userCounty = CommonSettingsManager.GetUserPerferences("UserCounty", "");
                Variables.userGrid = CommonSettingsManager.GetUserPerferences("UserGrid", "");
                Variables.userName = CommonSettingsManager.GetUserPerferences("UserName", "");
                Variables.userSection = CommonSettingsManager.GetUserPerferences("UserSection", "");

                // byte.TryParse accepts whole numbers from 0 to 255. For example, 1 parses to 1,
                // while 256, -1 or True all fail and store 0 in VoiceNavigationEnabled.
                byte.TryParse(CommonSettingsManager.GetUserPerferences("VoiceNavigation", ""), out Variables.VoiceNavigationEnabled);
            }
        }
    }
}
