/*
 * Reads one settings XML file, either the main file or its backup, into the program's shared
 * static fields: station identity, lookup and confirmation-service accounts, spot filtering,
 * alerts, colours, rig paths and window layout. One preferences object loads the file once, and
 * then each value is fetched by its key. The value is either copied as text or parsed into a typed
 * static field, with fixed fallbacks or range checks for the few values that need them. After a
 * complete read from the main file, that file is copied over the backup, so a later call with the
 * backup flag can restore the last good load. When the chosen file is missing, common settings and
 * formatting defaults are applied instead. Any exception ends the load with a message box and
 * leaves whatever fields were already assigned.
 */
namespace ZalleDor
{
    using System;
    using System.IO;

    internal partial class MainWorker
    {
        /// <summary>
        /// Nothing is returned; the result lives only in static fields on MainWorker and the other
        /// static holders. With LoadFromBackup true, the same key reads run against Settings.bak,
        /// and the step that refreshes the backup is skipped.
        /// </summary>
        private static void LoadSettings(bool LoadFromBackup = false)
        {
            try
            {
                // The path is built by plain concatenation with a backslash, so userPathSettings
                // is expected to have no trailing separator. The backup name differs only in its
                // extension.
                string strSettingsPath = userPathSettings + "\\Settings.xml";
                if (LoadFromBackup)
                    strSettingsPath = userPathSettings + "\\Settings.bak";

                // Only an existing file is read. Otherwise the else branch runs, and none of the
                // fields below is touched, so each keeps whatever value it already held.
                if (ApplicationPath.FileExists(strSettingsPath))
                {
                    UserPreferencesGeneric userPreferences = new UserPreferencesGeneric();
                    // The file is loaded once here, and every later call reads from this object by
                    // key rather than from disk.
                    userPreferences.LoadSettingsFile(strSettingsPath);

                    // Keys are matched by their text, so changing any key string in this method
                    // leaves the value saved under the old key unread.
                    Variables.currentBand = userPreferences.GetUserPerferences("UserBand");
                    Variables.currentMode = userPreferences.GetUserPerferences("UserMode");
                    // The call sign and the other station fields below are copied as the returned
                    // strings, with no trimming or validation here.
                    Variables.userCall = userPreferences.GetUserPerferences("UserCall");
                    Variables.RegistrationCall = userPreferences.GetUserPerferences("RegistrationCall");
                    // userPathFile is read here, and at the end of the method it also decides
                    // whether the main settings file is copied to the backup.
                    userPathFile = userPreferences.GetUserPerferences("UserPathFile");
                    Variables.userState = userPreferences.GetUserPerferences("UserState");
                    // bool.TryParse sets its out field to false when the text is missing or is not
                    // a boolean. It ignores letter case and surrounding spaces, so "TRUE" and "
                    // true " both give true. Every bare bool read below follows this rule.
                    bool.TryParse(userPreferences.GetUserPerferences("UserPrimaryBackupOption"), out Backup.SixDayBackupOption);
                    bool.TryParse(userPreferences.GetUserPerferences("UserSecondaryBackupOption"), out Backup.userBackupOption);
                    Backup.userSelectedBackupPath = userPreferences.GetUserPerferences("UserSecondaryBackupPath");
                    // Unlike most flags, a missing or unreadable value here turns the option on:
                    // TryParse first leaves false, and the fallback then sets true.
                    if (!bool.TryParse(userPreferences.GetUserPerferences("UserBackupOnClose"), out Backup.backupOncePerMonth))
                        Backup.backupOncePerMonth = true;
                    // A failed parse leaves 0, which is replaced by 1. The text is parsed with the
                    // current culture's number format.
                    if (!double.TryParse(userPreferences.GetUserPerferences("UserFormSize"), out Variables.userFormSize))
                        Variables.userFormSize = 1;
                    // A failed parse already leaves false, so this fallback gives the same result.
                    if (!bool.TryParse(userPreferences.GetUserPerferences("UserTabOnCallOption"), out Variables.ListPreviousMatchesOnCallTab))
                        Variables.ListPreviousMatchesOnCallTab = false;

                    // These per-tab options have no fallback, so any missing or invalid entry
                    // switches that tab's listing off.
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnCountryOption"), out Variables.ListPreviousMatchesOnCountryTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnStateOption"), out Variables.ListPreviousMatchesOnStateTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnCountyOption"), out Variables.ListPreviousMatchesOnCountyTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnTenTenOption"), out Variables.ListPreviousMatchesOnTenTenTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnGridOption"), out Variables.ListPreviousMatchesOnGridTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnContinentOption"), out Variables.ListPreviousMatchesOnContinentTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnCQZoneOption"), out Variables.ListPreviousMatchesOnCQZoneTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnITUOption"), out Variables.ListPreviousMatchesOnITUZoneTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnIARUOption"), out Variables.ListPreviousMatchesOnIARUZoneTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnIOTAOption"), out Variables.ListPreviousMatchesOnIOTATab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnlighthouseOption"), out Variables.ListPreviousMatchesOnLighthouseTab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnPrefixOption"), out Variables.ListPreviousMatchesOnPrefixTab);

                    // These eight Other tab flags line up with the eight Other titles, fill
                    // behaviours and caps flags read further down, one key per number in each
                    // group.
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther1Option"), out Variables.ListPreviousMatchesOnOther1Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther2Option"), out Variables.ListPreviousMatchesOnOther2Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther3Option"), out Variables.ListPreviousMatchesOnOther3Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther4Option"), out Variables.ListPreviousMatchesOnOther4Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther5Option"), out Variables.ListPreviousMatchesOnOther5Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther6Option"), out Variables.ListPreviousMatchesOnOther6Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther7Option"), out Variables.ListPreviousMatchesOnOther7Tab);
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabOnOther8Option"), out Variables.ListPreviousMatchesOnOther8Tab);

                    // These three flags also have no fallback; each is false unless the file holds
                    // a readable true.
                    bool.TryParse(userPreferences.GetUserPerferences("UserTabNotOwnCountry"), out Variables.ListPreviousMatchesNOTOwnCountry);
                    bool.TryParse(userPreferences.GetUserPerferences("AllowDuplicatesOption"), out AllowDuplicates);
                    bool.TryParse(userPreferences.GetUserPerferences("IncrementByAllBands"), out Variables.IncrementByAllBands);
                    // Latitude and longitude fall back to 0 on any parse failure, with no range
                    // check. They are read with the current culture's decimal separator.
                    double.TryParse(userPreferences.GetUserPerferences("UserLat"), out Variables.userLatitude);
                    double.TryParse(userPreferences.GetUserPerferences("UserLong"), out Variables.userLongitude);
                    Variables.userCheck = userPreferences.GetUserPerferences("UserCheck");
                    Variables.userClass = userPreferences.GetUserPerferences("UserClass");
                    Variables.userContinent = userPreferences.GetUserPerferences("UserContinent");
                    Variables.userCountry = userPreferences.GetUserPerferences("UserCountry");
                    Variables.userCounty = userPreferences.GetUserPerferences("UserCounty");
                    Variables.userCQZone = userPreferences.GetUserPerferences("UserCQZone");
                    Variables.userGrid = userPreferences.GetUserPerferences("UserGrid");
                    Variables.userInitials = userPreferences.GetUserPerferences("UserInitials");
                    Variables.userITUZone = userPreferences.GetUserPerferences("UserITUZone");
                    Variables.userName = userPreferences.GetUserPerferences("UserName");
                    Variables.userOperator = userPreferences.GetUserPerferences("UserOperator");
                    Variables.userSection = userPreferences.GetUserPerferences("UserSection");
                    Variables.userTransmitterID = userPreferences.GetUserPerferences("UserTransID");
                    Variables.userOther1 = userPreferences.GetUserPerferences("UserOther1");
                    Variables.userTrialExpiration = userPreferences.GetUserPerferences("GC");
                    bool.TryParse(userPreferences.GetUserPerferences("ShowSettingsForm"), out Variables.userShowSettingsFormOnStartup);
                    // int.TryParse leaves 0 on failure, and 0 then falls outside the allowed range
                    // checked next.
                    int.TryParse(userPreferences.GetUserPerferences("RefreshRate"), out RefreshRate);
                    // The refresh rate must lie between 5000 and 60000 inclusive; anything else,
                    // including a failed parse, becomes 15000. For example, "3000" becomes 15000,
                    // while "20000" is kept.
                    if (RefreshRate < 5000 || RefreshRate > 60000)
                        RefreshRate = 15000;

                    bool.TryParse(userPreferences.GetUserPerferences("FillFieldsCallOption"), out Variables.FillFieldsWhenTabbingFromCall);
                    // byte.TryParse also fails for numbers above 255 or below 0. So "300" or "-1"
                    // leaves 0, the same as a missing entry.
                    byte.TryParse(userPreferences.GetUserPerferences("VoiceNavigation"), out Variables.VoiceNavigationEnabled);
                    // A missing or invalid entry sets ContestSecondsElapsed to 0.
                    int.TryParse(userPreferences.GetUserPerferences("ContestSecondsElapsed"), out ContestSecondsElapsed);
                    // The three RST defaults are copied as text without any check of their form.
                    Variables.RSTDefaultCW = userPreferences.GetUserPerferences("RSTDefaultCW");
                    Variables.RSTDefaultPH = userPreferences.GetUserPerferences("RSTDefaultPH");
                    Variables.RSTDefaultDIG = userPreferences.GetUserPerferences("RSTDefaultDIG");
                    bool.TryParse(userPreferences.GetUserPerferences("RSTRecord"), out Variables.RecordRST);
                    bool.TryParse(userPreferences.GetUserPerferences("LeapRST"), out Variables.LeapOverRSTFields);
                    Variables.userPasswordStatus = userPreferences.GetUserPerferences("Garchrt");
                    Variables.ModeForThisContest = userPreferences.GetUserPerferences("ModeForThisContest");

                    // Each lookup service's user name and password are copied as stored text, and
                    // its enabled flag is parsed separately, so the login values and the on/off
                    // state are independent entries.
                    HamCall.UserName = userPreferences.GetUserPerferences("HamCallInternetUserName");
                    HamCall.Password = userPreferences.GetUserPerferences("HamCallInternetPassword");
                    bool.TryParse(userPreferences.GetUserPerferences("HamCallInternetEnabled"), out HamCall.HamcallInternetEnabled);

                    HamCall.CDDrive = userPreferences.GetUserPerferences("HamCallCDDrive");
                    bool.TryParse(userPreferences.GetUserPerferences("HamCallCDEnabled"), out HamCall.HamcallCDEnabled);

                    QRZInternet.UserName = userPreferences.GetUserPerferences("QRZInternetUserName");
                    QRZInternet.Password = userPreferences.GetUserPerferences("QRZInternetPassword");
                    bool.TryParse(userPreferences.GetUserPerferences("QRZInternetEnabled"), out QRZInternet.QRZInternetEnabled);
                    QRZInternet.QRZIntURL = userPreferences.GetUserPerferences("QRZInternetURL");
                    // The stored value is lowered in case before comparing, so any capitalisation
                    // of the bare host form is caught and replaced by the full XML query path. Any
                    // other text, such as the same host with a trailing slash, is kept exactly as
                    // stored.
                    if (QRZInternet.QRZIntURL.ToLower() == "http://xmldata.qrz.com")
                        QRZInternet.QRZIntURL = "http://xmldata.qrz.com/xml/current/?";
                    bool.TryParse(userPreferences.GetUserPerferences("QRZGetBio"), out QRZInternet.GetBioPage);
                    bool.TryParse(userPreferences.GetUserPerferences("QRZXMLOnly"), out QRZInternet.XMLOnlyForFrmQRZImage);

                    HamQTHInternet.UserName = userPreferences.GetUserPerferences("HamQTHInternetUserName");
                    HamQTHInternet.Password = userPreferences.GetUserPerferences("HamQTHInternetPassword");
                    bool.TryParse(userPreferences.GetUserPerferences("HamQTHInternetEnabled"), out HamQTHInternet.HamQTHInternetEnabled);

                    eQSL.UserName = userPreferences.GetUserPerferences("eQSLUserName");
                    eQSL.Password = userPreferences.GetUserPerferences("eQSLPassword");
                    bool.TryParse(userPreferences.GetUserPerferences("eQSLUploadOnEntry"), out eQSL.UploadOnEntry);
                    eQSL.LastDownloadDate = userPreferences.GetUserPerferences("eQSLLastDownloadDate");
                    // The time window is an integer; a failed parse leaves 0.
                    int.TryParse(userPreferences.GetUserPerferences("eQSLTimeWindow"), out eQSL.TimeWindow);
                    eQSL.QTHNickname = userPreferences.GetUserPerferences("eQSLNickName");
                    bool.TryParse(userPreferences.GetUserPerferences("eQSLMarkConfirmed"), out eQSL.MarkConfirmed);

                    LoTW.UserName = userPreferences.GetUserPerferences("LoTWUserName");
                    LoTW.Password = userPreferences.GetUserPerferences("LoTWPassword");
                    LoTW.StationLocation = userPreferences.GetUserPerferences("LoTWStationLocation");
                    LoTW.tQSLPath = userPreferences.GetUserPerferences("LoTWtQSLPath");
                    LoTW.DownloadURL = userPreferences.GetUserPerferences("LoTWDownloadURL");
                    // Download dates are kept as strings and are not parsed here, so their format
                    // is whatever was saved.
                    LoTW.LastDownloadDate = userPreferences.GetUserPerferences("LoTWLastDownloadDate");
                    LoTW.LastDownloadDateAllSince = userPreferences.GetUserPerferences("LoTWLastDownloadDateAllSince");
                    LoTW.OwnCall = userPreferences.GetUserPerferences("LoTWOwnCall");
                    // The LoTW behaviour flags have no second argument; each missing one gives
                    // false.
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWRequireEOFTag"), out LoTW.RequireEOFDownloadTag);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWOverwriteData"), out LoTW.OverwriteExistingData);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWDateMessageBox"), out LoTW.ShowDateRangeMessageBox);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWShowRawData"), out LoTW.ShowRawData);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWUploadOnEntry"), out LoTW.UploadOnEntry);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWIncludeNonUSAStatesCounties"), out LoTW.IncludeNonUSAStatesCounties);
                    // Unlike the LoTW reads above, this call passes a second argument, the text
                    // False, along with the key.
                    bool.TryParse(userPreferences.GetUserPerferences("LOTWUploadAfterDownload", "False"), out LoTW.UploadAfterDownload);

                    bool.TryParse(userPreferences.GetUserPerferences("ADIFAddStationCallsign"), out ADIF.AddStationCallsign);

                    // The alert setting is a byte, so a non-number or a value outside 0 to 255
                    // gives 0.
                    byte.TryParse(userPreferences.GetUserPerferences("NewAlertSetting"), out Variables.NewAlertSetting);
                    bool.TryParse(userPreferences.GetUserPerferences("SpotDXOnEntry"), out Variables.SpotDXOnEntry);
                    bool.TryParse(userPreferences.GetUserPerferences("CarryCommentsDataForward"), out Variables.CarryCommentsDataForward);
                    Variables.UserOther1Title = userPreferences.GetUserPerferences("UserOther1Title");
                    Variables.UserOther2Title = userPreferences.GetUserPerferences("UserOther2Title");
                    Variables.UserOther3Title = userPreferences.GetUserPerferences("UserOther3Title");
                    Variables.UserOther4Title = userPreferences.GetUserPerferences("UserOther4Title");
                    Variables.UserOther5Title = userPreferences.GetUserPerferences("UserOther5Title");
                    Variables.UserOther6Title = userPreferences.GetUserPerferences("UserOther6Title");
                    Variables.UserOther7Title = userPreferences.GetUserPerferences("UserOther7Title");
                    Variables.UserOther8Title = userPreferences.GetUserPerferences("UserOther8Title");
                    // Both date options are bytes; an empty or unreadable entry gives 0.
                    byte.TryParse(userPreferences.GetUserPerferences("UserDateOption"), out Variables.UserDateOption);
                    byte.TryParse(userPreferences.GetUserPerferences("UserDateEntryDefault"), out Variables.UserDateEntryDefault);
                    bool.TryParse(userPreferences.GetUserPerferences("ShowFullEditForm"), out Variables.DefaultToFullEditForm);
                    bool.TryParse(userPreferences.GetUserPerferences("TimeOffOption"), out Variables.TimeOffOption);
                    bool.TryParse(userPreferences.GetUserPerferences("DisplayDXColumnHeaders"), out Variables.DisplayDXColumnHeaders);

                    // There is no fallback here: a missing percentage leaves 0.
                    double.TryParse(userPreferences.GetUserPerferences("MainListSizePercentage"), out Variables.MainListSizePercentage);

                    // A failed parse gives 0, which the next check turns into 50.
                    int.TryParse(userPreferences.GetUserPerferences("MainListDefaultCount"), out Variables.MainListDefaultCount);
                    // Any count below 1 becomes 50. For example, "0" or "-5" both give 50, while
                    // "200" is kept.
                    if (Variables.MainListDefaultCount < 1)
                        Variables.MainListDefaultCount = 50;
                    // Window position and size each become 0 when their entry is missing or
                    // unreadable; nothing here checks them against the screen.
                    int.TryParse(userPreferences.GetUserPerferences("FormLocationX"), out Variables.FormLocationX);
                    int.TryParse(userPreferences.GetUserPerferences("FormLocationY"), out Variables.FormLocationY);
                    int.TryParse(userPreferences.GetUserPerferences("FormWidth"), out Variables.FormWidth);
                    int.TryParse(userPreferences.GetUserPerferences("FormHeight"), out Variables.FormHeight);
                    bool.TryParse(userPreferences.GetUserPerferences("MainListGridLines"), out Variables.MainListGridLines);

                    bool.TryParse(userPreferences.GetUserPerferences("PlaceCallDataInComments"), out Variables.PlaceRetrievedAddressInCommentsField);
                    bool.TryParse(userPreferences.GetUserPerferences("TCPNetworkLogging"), out NetworkLogging.TCPNetworkLogging);
                    bool.TryParse(userPreferences.GetUserPerferences("TCPNetworkClient"), out NetworkLogging.TCPNetworkClient);
                    bool.TryParse(userPreferences.GetUserPerferences("CheckForAnnouncement"), out Variables.CheckForNewAnnouncementsOnStartup);
                    Variables.LastAnnouncementURL = userPreferences.GetUserPerferences("LastAnnouncementURL");

                    // tmpStr is reused further down for the ItalicNewMult entry.
                    string tmpStr = userPreferences.GetUserPerferences("FrequencyDecimalsMainList");
                    // The parse runs only for non-empty text, because TryParse would otherwise set
                    // the field to 0. With an empty entry, the field keeps the value it already
                    // had. An entry such as "abc" still passes the length check and leaves 0.
                    if (tmpStr.Length > 0)
                        byte.TryParse(tmpStr, out Variables.FrequencyFormatMainListDecimals);

                    bool.TryParse(userPreferences.GetUserPerferences("ACLogCallDataEnabled"), out CallData.CallDataEnabled);
                    // The eight fill behaviours are bytes, so each missing or out-of-range entry
                    // gives 0.
                    byte.TryParse(userPreferences.GetUserPerferences("Other1FillBehavior"), out Variables.Other1FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other2FillBehavior"), out Variables.Other2FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other3FillBehavior"), out Variables.Other3FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other4FillBehavior"), out Variables.Other4FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other5FillBehavior"), out Variables.Other5FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other6FillBehavior"), out Variables.Other6FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other7FillBehavior"), out Variables.Other7FillBehavior);
                    byte.TryParse(userPreferences.GetUserPerferences("Other8FillBehavior"), out Variables.Other8FillBehavior);
                    // Each caps flag passes the text false as a second argument with its key.
                    bool.TryParse(userPreferences.GetUserPerferences("Other1AllCaps", "false"), out Variables.Other1AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other2AllCaps", "false"), out Variables.Other2AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other3AllCaps", "false"), out Variables.Other3AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other4AllCaps", "false"), out Variables.Other4AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other5AllCaps", "false"), out Variables.Other5AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other6AllCaps", "false"), out Variables.Other6AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other7AllCaps", "false"), out Variables.Other7AllCaps);
                    bool.TryParse(userPreferences.GetUserPerferences("Other8AllCaps", "false"), out Variables.Other8AllCaps);

                    bool.TryParse(userPreferences.GetUserPerferences("ShowWatchListFormOnDXSpot"), out WatchList.ShowWatchListFormOnDXSpot);
                    bool.TryParse(userPreferences.GetUserPerferences("ShowWatchListFormOnCallTab"), out WatchList.ShowWatchListFormOnCallTab);
                    // The found duration passes "30" as a second argument. The parse still gives 0
                    // if the returned text is not an integer.
                    int.TryParse(userPreferences.GetUserPerferences("WatchListFoundDuration", "30"), out WatchList.WatchListFoundDuration);
                    // Both audio alert settings are bytes, so a non-number or a value outside 0 to
                    // 255 gives 0.
                    byte.TryParse(userPreferences.GetUserPerferences("WatchListAudioAlert"), out WatchList.WatchListAudioAlert);
                    byte.TryParse(userPreferences.GetUserPerferences("WatchListCallTabAudioAlert", "0"), out WatchList.WatchListCallTabAudioAlert);

                    bool.TryParse(userPreferences.GetUserPerferences("BearingAsCompassPoint"), out Variables.BearingAsCompassPoint);
                    bool.TryParse(userPreferences.GetUserPerferences("ShowBandMapOnStart"), out Variables.ShowBandMapOnStart);
                    bool.TryParse(userPreferences.GetUserPerferences("ShowSeparateDXFormOnStart"), out Variables.ShowSeparateDXFormOnStart);
                    bool.TryParse(userPreferences.GetUserPerferences("DistanceAsKilometers"), out Variables.DistanceAsKilometers);
                    bool.TryParse(userPreferences.GetUserPerferences("ShowFrequencyChangeFormOnStart"), out Variables.ShowFrequencyChangeFormOnStart);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWUsersEnabled"), out LoTWUsers.LoTWUsersListEnabled);
                    bool.TryParse(userPreferences.GetUserPerferences("LoTWUsersCallTabEnabled"), out LoTWUsers.LoTWUsersCallTabEnabled);
                    Variables.FrequencyPrivilegesLicenseClass = userPreferences.GetUserPerferences("FrequencyPrivilegesLicenseClass");
                    bool.TryParse(userPreferences.GetUserPerferences("SuppressDXSpotsTextAutofill"), out Variables.SuppressDXSpotsTextAutofill);

                    bool.TryParse(userPreferences.GetUserPerferences("N3FJPTCPEnabled"), out Variables.N3FJPTCPEnabled);
                    // The port is parsed into a local first, so only a positive value replaces
                    // Variables.N3FJPTCPPort. A missing, zero or negative entry keeps the port the
                    // field already held. For example, "1100" is applied, while "0" is ignored.
                    int TCPPort = 0;
                    int.TryParse(userPreferences.GetUserPerferences("N3FJPTCPPort"), out TCPPort);
                    if (TCPPort > 0)
                        Variables.N3FJPTCPPort = TCPPort;

                    // SpeakDXSpotLoTWOnly is a MainWorker member, read here from the
                    // SpeakLoTWSpots key.
                    bool.TryParse(userPreferences.GetUserPerferences("SpeakLoTWSpots"), out SpeakDXSpotLoTWOnly);
                    tmpStr = userPreferences.GetUserPerferences("ItalicNewMult");
                    // This uses the same guard as the frequency decimals: an empty entry leaves
                    // DXFiltering.ItalicForNewMult unchanged instead of false.
                    if (tmpStr.Length > 0)
                        bool.TryParse(tmpStr, out DXFiltering.ItalicForNewMult);
                    bool.TryParse(userPreferences.GetUserPerferences("HideHVButton"), out DXFiltering.HideHVButton);
                    bool.TryParse(userPreferences.GetUserPerferences("BandMapHideLoTW"), out DXFiltering.HideLoTWUsers);
                    bool.TryParse(userPreferences.GetUserPerferences("CloseFreqFormOnAction"), out Variables.CloseFreqFrmOnAction);
                    bool.TryParse(userPreferences.GetUserPerferences("HidePasswordDisplay"), out Variables.HidePasswordDisplay);

                    // Unlike the TCP port above, this port is written straight from the parse, so
                    // a missing entry sets it to 0.
                    int.TryParse(userPreferences.GetUserPerferences("ClientAPIPort"), out N3FJPAPIClient.Port);
                    N3FJPAPIClient.Host = userPreferences.GetUserPerferences("ClientAPIHost");
                    bool.TryParse(userPreferences.GetUserPerferences("EntityConfirmationCheck"), out N3FJPAPIClient.APIClientEntityLookupEnabled);

                    bool.TryParse(userPreferences.GetUserPerferences("DisplayDXSpotsSumGraphOnStartUp"), out Variables.DisplayDXSpotsSumGraphOnStartUp);
                    bool.TryParse(userPreferences.GetUserPerferences("DXSpotsSumGraphOnTop"), out Variables.DXSpotsSumGraphOnTop);

                    // Rig, CW and PH config paths are copied as stored text; this method does not
                    // check whether those files exist.
                    Variables.Rig1Path = userPreferences.GetUserPerferences("Rig1Path");
                    Variables.Rig2Path = userPreferences.GetUserPerferences("Rig2Path");
                    Variables.Rig3Path = userPreferences.GetUserPerferences("Rig3Path");
                    Variables.CW1ConfigPath = userPreferences.GetUserPerferences("CW1ConfigPath");
                    Variables.CW2ConfigPath = userPreferences.GetUserPerferences("CW2ConfigPath");
                    Variables.CW3ConfigPath = userPreferences.GetUserPerferences("CW3ConfigPath");
                    Variables.PH1ConfigPath = userPreferences.GetUserPerferences("PH1ConfigPath");
                    Variables.PH2ConfigPath = userPreferences.GetUserPerferences("PH2ConfigPath");
                    Variables.PH3ConfigPath = userPreferences.GetUserPerferences("PH3ConfigPath");
                    bool.TryParse(userPreferences.GetUserPerferences("CallookEnabled"), out CalLook.CalLookEnabled);
                    bool.TryParse(userPreferences.GetUserPerferences("HamdbEnabled"), out Hamdb.HamdbEnabled);
                    bool.TryParse(userPreferences.GetUserPerferences("DisablePromptOnClose"), out Variables.DisablePromptOnClose);
                    bool.TryParse(userPreferences.GetUserPerferences("DisplayQRZButton"), out Variables.ShowLegacyQRZBrowserButton);
                    bool.TryParse(userPreferences.GetUserPerferences("OpStatusUpdateDiscord"), out Variables.OpStatusUpdateDiscord);

                    Variables.LastProgramTableListCheckDate = userPreferences.GetUserPerferences("LastProgramTableListCheckDate");
                    Variables.DontRemindForUpdateVersion = userPreferences.GetUserPerferences("DontRemindForUpdateVersion");
                    Variables.EntryFieldLayoutPath = userPreferences.GetUserPerferences("EntryFieldLayoutPath");

                    bool.TryParse(userPreferences.GetUserPerferences("ShowDXSpotsOnFreqPrivForm"), out Variables.ShowDXSpotsOnFreqPrivForm);

                    // The WSJT enable flag and colour flags pass explicit second arguments. The
                    // port and IP are read without one, so a missing port gives 0.
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTEnabled", "false"), out WSJTWorker.WSJTEnabled);
                    int.TryParse(userPreferences.GetUserPerferences("WSJTport"), out WSJTWorker.WSJTport);
                    WSJTWorker.WSJTip = userPreferences.GetUserPerferences("WSJTip");
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTcolorDupes", "true"), out WSJTWorker.WSJTcolorDupes);
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTcolorNewStates", "true"), out WSJTWorker.WSJTcolorNewStates);
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTcolorNewCountries", "true"), out WSJTWorker.WSJTcolorNewCountries);
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTcolorNewGrids", "true"), out WSJTWorker.WSJTcolorNewGrids);
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTColorWatchList", "true"), out WSJTWorker.WSJTColorWatchList);
                    // Each colour's current value is turned into text and passed as the second
                    // argument with the key. The returned text is turned back into a colour by
                    // StringFunctions.StringToColor, so a colour survives only if StringToColor
                    // reads what ColorToString writes.
                    WSJTWorker.DupeForecolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTDupeForecolor", StringFunctions.ColorToString(WSJTWorker.DupeForecolor)));
                    WSJTWorker.DupeBackcolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTDupeBackcolor", StringFunctions.ColorToString(WSJTWorker.DupeBackcolor)));
                    WSJTWorker.CountryForecolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTCountryForecolor", StringFunctions.ColorToString(WSJTWorker.CountryForecolor)));
                    WSJTWorker.CountryBackcolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTCountryBackcolor", StringFunctions.ColorToString(WSJTWorker.CountryBackcolor)));
                    WSJTWorker.StateForecolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTStateForecolor", StringFunctions.ColorToString(WSJTWorker.StateForecolor)));
                    WSJTWorker.StateBackcolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTStateBackcolor", StringFunctions.ColorToString(WSJTWorker.StateBackcolor)));
                    WSJTWorker.GridForecolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTGridForecolor", StringFunctions.ColorToString(WSJTWorker.GridForecolor)));
                    WSJTWorker.GridBackcolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTGridBackcolor", StringFunctions.ColorToString(WSJTWorker.GridBackcolor)));
                    WSJTWorker.WatchlistForecolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTWatchlistForecolor", StringFunctions.ColorToString(WSJTWorker.WatchlistForecolor)));
                    WSJTWorker.WatchlistBackcolor = StringFunctions.StringToColor(userPreferences.GetUserPerferences("WSJTWatchlistBackcolor", StringFunctions.ColorToString(WSJTWorker.WatchlistBackcolor)));

                    // The dupe mode option defaults to the text true and the spoken watch list
                    // option to false, each as a second argument.
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTDupesAreDigitalModeSpecific", "true"), out WSJTWorker.DupesAreDigitalModeSpecific);
                    bool.TryParse(userPreferences.GetUserPerferences("WSJTSpeakDecodedWatchList", "false"), out WSJTWorker.WSJTSpeakDecodedWatchList);
                    bool.TryParse(userPreferences.GetUserPerferences("DisplayUSAStatesDXSpots"), out DXFiltering.DisplayUSAStatesDXSpots);

                    Variables.LastCallStateListDownloadDate = userPreferences.GetUserPerferences("LastCallStateListDownloadDate");

                    // This flag passes True as its second argument, while the neighbouring flags
                    // pass False.
                    bool.TryParse(userPreferences.GetUserPerferences("PlayAudioAlertWhenMyCallSpotted", "True"), out Variables.PlayAudioAlertWhenMyCallSpotted);
                    // ToString on the current value gives "True" or "False", which bool.TryParse
                    // reads back. So the field's existing value is what gets passed along with the
                    // key.
                    bool.TryParse(userPreferences.GetUserPerferences("UserUseQSLColors", Variables.UseQSOStatusColors.ToString()), out Variables.UseQSOStatusColors);
                    bool.TryParse(userPreferences.GetUserPerferences("DisplayLocalTime24Hours", "False"), out Variables.DisplayLocalTime24Hours);
                    bool.TryParse(userPreferences.GetUserPerferences("WorldMapActiveOnForm1Close", "False"), out Variables.WorldMapActiveOnForm1Close);
                    bool.TryParse(userPreferences.GetUserPerferences("GrayLineMapActiveOnForm1Close", "False"), out Variables.GrayLineMapActiveOnForm1Close);
                    // The three pin durations use double's ToString and TryParse, both under the
                    // current culture. So the text passed as the second argument is formatted the
                    // way the parse expects, and any unreadable text gives 0.
                    double.TryParse(userPreferences.GetUserPerferences("WorldMapBluePinMinutesDuration", Variables.WorldMapBluePinMinutesDuration.ToString()), out Variables.WorldMapBluePinMinutesDuration);
                    double.TryParse(userPreferences.GetUserPerferences("WorldMapRedPinMinutesDuration", Variables.WorldMapRedPinMinutesDuration.ToString()), out Variables.WorldMapRedPinMinutesDuration);
                    double.TryParse(userPreferences.GetUserPerferences("WorldMapPurplePinMinutesDuration", Variables.WorldMapPurplePinMinutesDuration.ToString()), out Variables.WorldMapPurplePinMinutesDuration);

                    // The API access key and last download date are copied as text, while the
                    // upload and confirmation options are parsed as flags.
                    QRZ.apiAccessKey = userPreferences.GetUserPerferences("QRZapiAccessKey");
                    bool.TryParse(userPreferences.GetUserPerferences("QRZUploadOnEntry"), out QRZ.UploadOnEntry);
                    QRZ.LastDownloadDate = userPreferences.GetUserPerferences("QRZLastDownloadDate");
                    bool.TryParse(userPreferences.GetUserPerferences("QRZMarkConfirmed"), out QRZ.MarkConfirmed);
                    bool.TryParse(userPreferences.GetUserPerferences("AskBeforeDownloadingCountrylist"), out Variables.AskBeforeDownloadingCountrylist);
                    bool.TryParse(userPreferences.GetUserPerferences("IncludeSecondsForDefaultTime"), out Variables.IncludeSecondsForDefaultTime);

                    // The key here contains a space, and the field's current string is passed as
                    // the second argument.
                    Variables.TelvalinExtensionsLatestVersion = userPreferences.GetUserPerferences("Telvalin Extensions", Variables.TelvalinExtensionsLatestVersion);

                    // The backup is refreshed only when every read above finished without an
                    // exception, the main file was the one loaded, and userPathFile names an
                    // existing file. Skipping it on a backup load keeps Settings.bak from being
                    // overwritten by Settings.xml, which this call did not read.
                    if (!LoadFromBackup && userPathFile.Length > 0 && ApplicationPath.FileExists(userPathFile))
                        ApplicationPath.CopyFile(userPathSettings + "\\Settings.xml", userPathSettings + "\\Settings.bak");
                }
                else
                {
                    // When the file is missing, LoadCommonSettings runs only for the main file. If
                    // the backup flag is set and no backup exists, earlier field values stay as
                    // they were.
                    if (!LoadFromBackup)
                        LoadCommonSettings();
                    // These two steps run whenever the chosen file is absent, whether or not the
                    // backup flag is set, and never after a successful read.
                    DXFiltering.ReturnSubSegmentModesOnDXSpots = true;
                    DetermineLocalTimeFormatting();
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading stops the load here. Fields assigned before the
                // failure keep their new values, later ones keep their old values, and the backup
                // copy is skipped. The message shows only the exception's text.
                System.Windows.Forms.MessageBox.Show("Error loading settings file.\r\n\r\n " + ex.Message, "Error Loading Settings File",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
    }
}
