/*
 * Keeps a contact log in step between a local database and shared in-memory lists, and loads
 * display colours and fonts into shared Variables fields. AddRecord and EditExistingRecord build
 * SQL text from a VariablesQSORecord and send it to the database. OpenLogFile rebuilds
 * QSOList.QSOlist and the score counters from every row. UpdateLogFile then appends only rows
 * whose key is above LastLoadedPrimaryKey, so the list must stay in ascending key order. The
 * display methods copy or query records into QSOListTemp.QSOlistTemp, whose count sizes a virtual
 * ListView. The DX spot list is drawn newest entry first, up to a row limit.
 */
using System;
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Data.OleDb;
using System.Data;

namespace ZalleDor
{
    partial class MainWorker
    {

        #region Color, Log File and Memo File Procedures

        /// <summary>
        /// An empty FileName selects ColorAndFontSettings.xml under userPathSettings. A name ending
        /// in .clr loads everything except the three QSL status colours. If the file does not
        /// exist, every Variables field keeps its current value.
        /// </summary>
        public static void LoadColorsAndFonts(string FileName = "")
        {
            // Starts true, so only a .clr name turns off loading of the confirmed colours; an
            // empty name and any other extension keep it on.
            bool LoadConfirmedColors = true;

            // The length check runs before the EndsWith test, and ToLower makes the match
            // case-insensitive. For example, "Night.CLR" sets the flag false, while "Night.xml"
            // leaves it true.
            if ((FileName.Length > 0) && (FileName.ToLower().EndsWith(".clr")))
            {
                LoadConfirmedColors = false;
            }
 
            // The default path is filled in after the extension test, so loading with no argument
            // always includes the confirmed colours.
            if (FileName == "")     //FileName is not sent as argument
                FileName = userPathSettings + "\\ColorAndFontSettings.xml";

            if (ApplicationPath.FileExists(FileName))
            {
                UserPreferencesGeneric upf = new UserPreferencesGeneric();
                upf.LoadSettingsFile(FileName);

                if (LoadConfirmedColors == true)
                {
                    // The keys named MultiplierColorRemaining, MultiplierColorWorked and
                    // MultiplierColorNeededSpot supply the confirmed-sent, confirmed-received and
                    // confirmed-both colours respectively.
                    Variables.ConfirmedSentColor = StringFunctions.StringToColor(upf.GetUserPerferences("MultiplierColorRemaining", ""));
                    Variables.ConfirmedReceivedColor = StringFunctions.StringToColor(upf.GetUserPerferences("MultiplierColorWorked", ""));
                    Variables.ConfirmedSentAndReceivedColor = StringFunctions.StringToColor(upf.GetUserPerferences("MultiplierColorNeededSpot", ""));
                }

                // Most keys pass an empty string as their default, so an absent key hands "" to
                // StringToColor or StringToFont.
                Variables.MainListForecolor = StringFunctions.StringToColor(upf.GetUserPerferences("MainListForecolor", ""));
                Variables.MainListBackcolor = StringFunctions.StringToColor(upf.GetUserPerferences("MainListBackcolor", ""));
                // The current alternating colour is turned into text and passed as the default, so
                // a file without this key falls back to the colour already in use.
                Variables.MainListAlternatingBackcolor = StringFunctions.StringToColor(upf.GetUserPerferences("MainListAlternatingBackcolor", StringFunctions.ColorToString(Variables.MainListAlternatingBackcolor)));
                Variables.MainListFont = StringFunctions.StringToFont(upf.GetUserPerferences("MainListFont", ""));

                Variables.DXListForecolor = StringFunctions.StringToColor(upf.GetUserPerferences("DXListForecolor", ""));
                Variables.DXListBackcolor = StringFunctions.StringToColor(upf.GetUserPerferences("DXListBackcolor", ""));
                Variables.DXListFont = StringFunctions.StringToFont(upf.GetUserPerferences("DXListFont", ""));

                Variables.ActiveTextBoxBackColor = StringFunctions.StringToColor(upf.GetUserPerferences("ActiveTextboxBackcolor", ""));

                Variables.FormColor = StringFunctions.StringToColor(upf.GetUserPerferences("FormColor", ""));
                Variables.FormForeColor = StringFunctions.StringToColor(upf.GetUserPerferences("FormForeColor", StringFunctions.ColorToString(Color.Black)));
                Variables.FormFont = StringFunctions.StringToFont(upf.GetUserPerferences("FormFont", ""));
                // These two fonts have their own text defaults in the same "name, size" form that
                // StringToFont receives.
                Variables.FormBearingDistContFont = StringFunctions.StringToFont(upf.GetUserPerferences("FormBearingDistContFont", "Arial, 15.75pt"));
                Variables.FormMenuFont = StringFunctions.StringToFont(upf.GetUserPerferences("FormMenuFont", "Arial, 12.75pt"));

                Variables.LabelForeColor = StringFunctions.StringToColor(upf.GetUserPerferences("LabelForecolor", StringFunctions.ColorToString(Color.White)));
                Variables.LabelBackColor = StringFunctions.StringToColor(upf.GetUserPerferences("LabelBackColor", ""));
                Variables.LabelFont = StringFunctions.StringToFont(upf.GetUserPerferences("LabelFont", ""));

                Variables.TextBoxForeColor = StringFunctions.StringToColor(upf.GetUserPerferences("TextBoxForecolor", ""));
                Variables.TextBoxBackColor = StringFunctions.StringToColor(upf.GetUserPerferences("TextBoxBackColor", ""));
                Variables.TextBoxFont = StringFunctions.StringToFont(upf.GetUserPerferences("TextBoxFont", ""));

                Variables.LabelOtherForeColor = StringFunctions.StringToColor(upf.GetUserPerferences("LabelOtherForecolor", StringFunctions.ColorToString(Color.White)));
                Variables.LabelOtherBackColor = StringFunctions.StringToColor(upf.GetUserPerferences("LabelOtherBackColor", StringFunctions.ColorToString(Color.Navy)));

                Variables.btnForecolor = StringFunctions.StringToColor(upf.GetUserPerferences("btnForecolor", StringFunctions.ColorToString(Color.Black)));
                Variables.btnBackcolor = StringFunctions.StringToColor(upf.GetUserPerferences("btnBackColor", StringFunctions.ColorToString(Color.Gainsboro)));

                // bool.TryParse sets its out value to false whenever parsing fails, so an empty or
                // missing value turns alternating row colours off instead of leaving them as they
                // were.
                bool.TryParse(upf.GetUserPerferences("MainListAlternatingColors", ""), out Variables.AlternateMainListBackcolorWithDefault);

                bool.TryParse(upf.GetUserPerferences("UseDXSpotsListBackColorOnBandmap", "false"), out Variables.UseDXSpotsListBackColorOnBandmap);

                // The key name UserUseQSLColors differs from the field it sets. Passing the
                // current value as the default keeps the existing setting when the key is absent.
                bool.TryParse(upf.GetUserPerferences("UserUseQSLColors", Variables.UseQSOStatusColors.ToString()), out Variables.UseQSOStatusColors); 
            }
        }
   
        /// <summary>
        /// The new row's text is built before the lock is taken, and only the send runs inside
        /// LogFileLock. StayOpen 0 uses the reset-counter call against userPathFile, and 1 uses the
        /// stay-open call. Any other value sends nothing and ends in the warning box. Failures of
        /// both kinds are shown to the user and never rethrown, so the caller cannot tell whether
        /// the row was stored. The in-memory list is left alone; UpdateLogFile can pick the row up
        /// later if its key is above LastLoadedPrimaryKey.
        /// </summary>
        public static void AddRecord(VariablesQSORecord qso, byte StayOpen)
        {
            // The column list and the VALUES list are matched by position, so adding or moving a
            // field means editing both in the same order. fldPrimaryKey is not written. fldPoints
            // is the one value formatted with ToString instead of going through SubstituteNastySingleQuoteCharacter, and it is
            // still enclosed in quotes.
            string sCommand = "insert into tblContacts " +
                "(fldAge, fldARCI, fldBand, fldCall, fldCategory, fldCheck, fldClass, fldComments, fldComputerName, fldContestID, fldContinent, fldCountryDXCC, fldCountryWorked," +
                "fldCountyR, fldCountyS, fldCQZone, fldDateStr, fldFists, fldFrequency, fldFuture1, fldFuture2, fldGridR, fldGridS, fldIARUZone, fldInitials," +
                "fldIOTA, fldITUZone, fldLightHouse, fldMode, fldModeContest, fldNameR, fldNameS, fldOperator, fldOther1, fldOther2, fldOther3, fldOther4, " +
                " fldOther5, fldOther6, fldOther7, fldOther8, fldPoints, fldPower, fldPrecedence,fldPrefix, fldPropMode, fldQSLConfByR, fldQSLConfByS, fldQSLR, fldQSLS, " +
                "fldQTHGroup, fldRstR, fldRstS, fldSatName, fldSection, fldSerialNoR, fldSerialNoS, fldSPC, fldSPCNum," +
                "fldState, fldStation, fldTenTen, fldTimeOffStr, fldTimeOnStr, fldTransmitterID)" +
            "VALUES " +
                 "('" + SubstituteNastySingleQuoteCharacter(qso.fldAge) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldARCI) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldBand) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCall) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCategory) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldCheck) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldClass) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldComments) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldComputerName) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldContestID) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldContinent) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCountryDXCC) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCountryWorked) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCountyR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldCountyS) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldCQZone) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldDateStr) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldFists) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldFrequency) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldFuture1) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldFuture2) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldGridR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldGridS) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldIARUZone) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldInitials) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldIOTA) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldITUZone) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldLightHouse) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldMode) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldModeContest) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldNameR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldNameS) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOperator) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther1) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther2) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldOther3) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther4) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther5) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther6) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldOther7) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldOther8) + "' , '" + qso.fldPoints.ToString() + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldPower) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldPrecedence) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldPrefix) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldPropMode) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldQSLConfByR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldQSLConfByS) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldQSLR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldQSLS) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldQTHGroup) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldRstR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldRstS) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldSatName) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldSection) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldSerialNoR) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldSerialNoS) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldSPC) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldSPCNum) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldState) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldStation) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldTenTen) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldTimeOffStr) + "' , '"
                    + SubstituteNastySingleQuoteCharacter(qso.fldTimeOnStr) + "' , '" + SubstituteNastySingleQuoteCharacter(qso.fldTransmitterID) + "')";

            // LogFileLock is the same lock that OpenLogFile and UpdateLogFile take, so a write cannot
            // interleave with a reload of the list.
            lock (LogFileLock)
            {
                try
                {
                    // Stays false for any StayOpen value other than 0 or 1, which leads to the
                    // connection warning.
                    bool SuccessfulAccessConnection = false;
                    if (StayOpen == 0)
                        SuccessfulAccessConnection = AccessDatabaseManager.SendSQLCommandResetCounter(userPathFile, sCommand);
                    if (StayOpen == 1)
                        SuccessfulAccessConnection = AccessDatabaseManager.SendSQLCommandStayOpen(sCommand);
                    if ( SuccessfulAccessConnection == true ) 
                    {
                        // The backup flag is raised only after a send that reports success.
                        Backup.needToBackup = true;
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the last entry!  I couldn't connect to database.\r\n\r\n" +
                            userPathFile + "\r\n\r\nError on Callsign record " + qso.fldCall, "Unable to connect to the database.", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                    
                }
                catch (Exception ex)
                {
                    // Exceptions are reported here and swallowed, and the method then returns
                    // normally.
                    MessageBox.Show(ex.Message + "\r\n\r\nI couldn't connect to the database to save this QSO.\r\n\r\nError on Callsign record " + qso.fldCall,
                        "Unableto add record!", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Writes every field of qso over the row whose fldPrimaryKey equals qPrimaryKey, using
        /// qFilePath rather than userPathFile. No lock is taken here, and QSOList.QSOlist is not
        /// changed. The call results are kept in no variable the method reads, so it returns
        /// normally whether or not a row matched.
        /// </summary>
        public static void EditExistingRecord(string qFilePath, VariablesQSORecord qso, int qPrimaryKey)
        {
            // The SET list mirrors AddRecord's column order. qPrimaryKey is appended without
            // quotes as a number, and under standard SQL a key that matches no row updates
            // nothing.
            string sCommand = "update tblcontacts set fldAge='" + SubstituteNastySingleQuoteCharacter(qso.fldAge) + "', fldARCI='" + SubstituteNastySingleQuoteCharacter(qso.fldARCI) + "', fldBand='" + SubstituteNastySingleQuoteCharacter(qso.fldBand) + "', fldCall='" + SubstituteNastySingleQuoteCharacter(qso.fldCall) +
                "', fldCategory='" + SubstituteNastySingleQuoteCharacter(qso.fldCategory) + "', fldCheck='" + SubstituteNastySingleQuoteCharacter(qso.fldCheck) + "', fldClass='" + SubstituteNastySingleQuoteCharacter(qso.fldClass) + "', fldComments='" + SubstituteNastySingleQuoteCharacter(qso.fldComments) +
                "', fldComputerName='" + SubstituteNastySingleQuoteCharacter(qso.fldComputerName) + "', fldContestID='" + SubstituteNastySingleQuoteCharacter(qso.fldContestID) + "', fldContinent='" + SubstituteNastySingleQuoteCharacter(qso.fldContinent) + "', fldCountryDXCC='" + SubstituteNastySingleQuoteCharacter(qso.fldCountryDXCC) +
                "', fldCountryWorked='" + SubstituteNastySingleQuoteCharacter(qso.fldCountryWorked) + "', fldCountyR='" + SubstituteNastySingleQuoteCharacter(qso.fldCountyR) + "', fldCountyS='" + SubstituteNastySingleQuoteCharacter(qso.fldCountyS) + "', fldCQZone='" + SubstituteNastySingleQuoteCharacter(qso.fldCQZone) +
                "', fldDateStr='" + SubstituteNastySingleQuoteCharacter(qso.fldDateStr) + "', fldFists='" + SubstituteNastySingleQuoteCharacter(qso.fldFists) + "', fldFrequency='" + SubstituteNastySingleQuoteCharacter(qso.fldFrequency) + "', fldFuture1='" + SubstituteNastySingleQuoteCharacter(qso.fldFuture1) +
                "', fldFuture2='" + SubstituteNastySingleQuoteCharacter(qso.fldFuture2) + "', fldGridR='" + SubstituteNastySingleQuoteCharacter(qso.fldGridR) + "', fldGridS='" + SubstituteNastySingleQuoteCharacter(qso.fldGridS) + "', fldIARUZone='" + SubstituteNastySingleQuoteCharacter(qso.fldIARUZone) +
                "', fldInitials='" + SubstituteNastySingleQuoteCharacter(qso.fldInitials) + "', fldIOTA='" + SubstituteNastySingleQuoteCharacter(qso.fldIOTA) + "', fldITUZone='" + SubstituteNastySingleQuoteCharacter(qso.fldITUZone) + "', fldLightHouse='" + SubstituteNastySingleQuoteCharacter(qso.fldLightHouse) +
                "', fldMode='" + SubstituteNastySingleQuoteCharacter(qso.fldMode) + "', fldModeContest='" + SubstituteNastySingleQuoteCharacter(qso.fldModeContest) + "', fldNameR='" + SubstituteNastySingleQuoteCharacter(qso.fldNameR) + "', fldNameS='" + SubstituteNastySingleQuoteCharacter(qso.fldNameS) +
                "', fldOperator='" + SubstituteNastySingleQuoteCharacter(qso.fldOperator) + "', fldOther1='" + SubstituteNastySingleQuoteCharacter(qso.fldOther1) + "', fldOther2='" + SubstituteNastySingleQuoteCharacter(qso.fldOther2) + "', fldOther3='" + SubstituteNastySingleQuoteCharacter(qso.fldOther3) +
                "', fldOther4='" + SubstituteNastySingleQuoteCharacter(qso.fldOther4) + "', fldOther5='" + SubstituteNastySingleQuoteCharacter(qso.fldOther5) + "', fldOther6='" + SubstituteNastySingleQuoteCharacter(qso.fldOther6) + "', fldOther7='" + SubstituteNastySingleQuoteCharacter(qso.fldOther7) +
                "', fldOther8='" + SubstituteNastySingleQuoteCharacter(qso.fldOther8) + "', fldPoints='" + qso.fldPoints.ToString() + "', fldPower='" + SubstituteNastySingleQuoteCharacter(qso.fldPower) + "', fldPrecedence='" + SubstituteNastySingleQuoteCharacter(qso.fldPrecedence) +
                "', fldPrefix='" + SubstituteNastySingleQuoteCharacter(qso.fldPrefix) + "', fldPropMode='" + SubstituteNastySingleQuoteCharacter(qso.fldPropMode) + "', fldQSLConfByR='" + SubstituteNastySingleQuoteCharacter(qso.fldQSLConfByR) + "', fldQSLConfByS='" + SubstituteNastySingleQuoteCharacter(qso.fldQSLConfByS) +
                "', fldQSLR='" + SubstituteNastySingleQuoteCharacter(qso.fldQSLR) + "', fldQSLS='" + SubstituteNastySingleQuoteCharacter(qso.fldQSLS) + "', fldQTHGroup='" + SubstituteNastySingleQuoteCharacter(qso.fldQTHGroup) + "', fldRstR='" + SubstituteNastySingleQuoteCharacter(qso.fldRstR) + "', fldRstS='" + SubstituteNastySingleQuoteCharacter(qso.fldRstS) +
                "', fldSatName='" + SubstituteNastySingleQuoteCharacter(qso.fldSatName) + "', fldSection='" + SubstituteNastySingleQuoteCharacter(qso.fldSection) + "', fldSerialNoR='" + SubstituteNastySingleQuoteCharacter(qso.fldSerialNoR) + "', fldSerialNoS='" + SubstituteNastySingleQuoteCharacter(qso.fldSerialNoS) +
                "', fldSPC='" + SubstituteNastySingleQuoteCharacter(qso.fldSPC) + "', fldSPCNum='" + SubstituteNastySingleQuoteCharacter(qso.fldSPCNum) + "', fldState='" + SubstituteNastySingleQuoteCharacter(qso.fldState) + "', fldStation='" + SubstituteNastySingleQuoteCharacter(qso.fldStation) + "', fldTenTen='" + SubstituteNastySingleQuoteCharacter(qso.fldTenTen) +
                "', fldTimeOffStr='" + SubstituteNastySingleQuoteCharacter(qso.fldTimeOffStr) + "', fldTimeOnStr='" + SubstituteNastySingleQuoteCharacter(qso.fldTimeOnStr) + "', fldTransmitterID='" + SubstituteNastySingleQuoteCharacter(qso.fldTransmitterID) + "' where fldPrimaryKey=" + qPrimaryKey.ToString();

            AccessDatabaseManager.SendSQLCommandResetCounter(qFilePath, sCommand);
            // The database update runs first, then WriteEditDeleteFile with false, then
            // WSJTWorker.Reindex, one after another on the calling thread.
            WriteEditDeleteFile(qFilePath, false);
            WSJTWorker.Reindex();   
        }

        /// <summary>
        /// Returns at once when both network flags are set, leaving the current list untouched.
        /// Otherwise the list is always emptied, even when the file is missing, and the load that
        /// follows resets every counter before summing again.
        /// </summary>
        public static void OpenLogFile(string ConnectionString)
        {
            if ( NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient)  
            {
                return;
            }

            lock (LogFileLock)
            {
                // Locks are taken as LogFileLock first and then the list, the same order
                // UpdateLogFile uses. Keeping that order prevents the two from deadlocking each
                // other. Both are held until the list is filled again, so no other thread sees or
                // changes it half-loaded.
                lock (QSOList.QSOlist)
                {
                    QSOList.QSOlist.Clear();

                    if (ApplicationPath.FileExists(ConnectionString))
                    {
                        // The fldCall index is created only when it is missing, so later opens skip the
                        // CREATE INDEX.
                        if (AccessDatabaseManager.DetermineIfIndexExists(userPathFile, "tblContacts", "Index_fldCall") == false)
                        {
                            AccessDatabaseManager.AddIndexToFieldInFile(userPathFile, "CREATE INDEX Index_fldCall ON tblContacts (fldCall)");
                        }

                        // Ordering by key makes the last row read the highest key, which UpdateLogFile
                        // relies on as its starting point.
                        string sCommand = "select * from tblcontacts" + " order by fldPrimaryKey";
                        DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(userPathFile, sCommand);
                        try
                        {
                            // The totals are zeroed before UpdateScoreTotals adds each row again; without
                            // this step, reopening the log would count every contact twice.
                            ContactCounter = 0;
                            CWContactCount = 0;
                            PHContactCount = 0;
                            DIGContactCount = 0;
                            TotalContactPoints = 0;
                            DeductedPoints = 0;
                            LastLoadedPrimaryKey = 0;
                            LastLoadedPrimaryKeyNumberIncrement = 0;

                            // With an empty table the counters and LastLoadedPrimaryKey all stay 0.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow Row in ds.Tables[0].Rows)
                                {
                                    VariablesQSORecord qso = new VariablesQSORecord();
                                    lock (qso)
                                    {
                                        PopulateListQSORecordFromDatarow(Row, qso);
                                    }

                                    QSOList.QSOlist.Add(qso);

                                    UpdateScoreTotals(qso);
                                    // After the loop this holds the highest key. For example, rows keyed
                                    // 3, 7 and 12 leave it at 12 and set ContactCounter to 3.
                                    LastLoadedPrimaryKey = qso.fldPrimaryKey;

                                }
                                ContactCounter = QSOList.QSOlist.Count;
                                LastLoadedPrimaryKeyNumberIncrement = LastLoadedPrimaryKey;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception part-way through, such as a cast failure in
                            // PopulateListQSORecordFromDatarow, leaves the rows read so far in the list
                            // and their points already added to the totals.
                            MessageBox.Show(ex.Message);
                        }


                    }
                }
            }
        }


        /// <summary>
        /// Works inside both locks for the whole refresh. Unlike OpenLogFile, it does not zero the
        /// score counters, so UpdateScoreTotals adds the new rows on top of the existing totals.
        /// </summary>
        public static void UpdateLogFile(string ConnectionString)
        {


            lock (LogFileLock)
            {
                lock (QSOList.QSOlist)
                {
                    if (ApplicationPath.FileExists(ConnectionString) == true)
                    {

                        // Walks back from the end and drops entries whose key is above
                        // LastLoadedPrimaryKey, stopping at the first one at or below it. With
                        // keys 5, 8 and 13 and a last-loaded key of 8, only 13 is removed; the
                        // query below then reloads it from the database. This works only because
                        // the list is in ascending key order.
                        for (int i = QSOList.QSOlist.Count - 1; i >= 0; i--)
                        {
                            if (QSOList.QSOlist[i].fldPrimaryKey <= LastLoadedPrimaryKey) break;
                            QSOList.QSOlist.RemoveAt(i);
                        }

                        // Fetches only rows newer than the last loaded key, in key order, so they
                        // are appended in the same order the list already keeps.
                        string sCommand = "select * from tblcontacts where fldPrimaryKey>" + LastLoadedPrimaryKey.ToString() + " order by fldPrimaryKey";
                        DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(userPathFile, sCommand);
                        try
                        {
                            // With no newer rows the last loaded key stays, so the next update
                            // does not drop and reload the whole list.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                LastLoadedPrimaryKey = 0;
                                LastLoadedPrimaryKeyNumberIncrement = 0;
                                foreach (DataRow Row in ds.Tables[0].Rows)
                                {
                                    VariablesQSORecord qso = new VariablesQSORecord();
                                    lock (qso)
                                    {
                                        PopulateListQSORecordFromDatarow(Row, qso);
                                    }
                                    QSOList.QSOlist.Add(qso);
                                    UpdateScoreTotals(qso);
                                    LastLoadedPrimaryKey = qso.fldPrimaryKey;
                                }

                                // ContactCounter becomes the whole list's length, not the number of rows
                                // added in this pass.
                                ContactCounter = QSOList.QSOlist.Count;
                                LastLoadedPrimaryKeyNumberIncrement = LastLoadedPrimaryKey;

                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are shown in a warning box, and the rows added before the
                            // failure remain in the list.
                            MessageBox.Show("Error updating log file from UpdateLogFile method.\r\n\r\n" + ex.Message, "Error Updating Log File)",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Runs the caller's SQL and replaces QSOListTemp.QSOlistTemp with the result. The query
        /// must return every column that PopulateListQSORecordFromDatarow reads, for example with
        /// select *. A missing column makes the DataRow indexer throw, and nothing here catches it.
        /// The clear is locked, but the refill runs outside the lock, and LogFileLock is not taken.
        /// </summary>
        public static void RetrieveTempRecordsQuery(string ConnectionString, string SQLString)
        {
            lock (QSOListTemp.QSOlistTemp)
            {
                QSOListTemp.QSOlistTemp.Clear();
            }

            if (ApplicationPath.FileExists(ConnectionString) == true)
            {
                DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(userPathFile, SQLString);


                // An empty result leaves the temporary list empty after the clear above.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow Row in ds.Tables[0].Rows)
                    {
                        VariablesQSORecord qso = new VariablesQSORecord();
                        lock (qso)
                        {
                            PopulateListQSORecordFromDatarow(Row, qso);
                        }

                        QSOListTemp.QSOlistTemp.Add(qso);

                    }
                }
            }
        }

        /// <summary>
        /// Copies one database row into qso column by column. Each text column is cast straight to
        /// string, so a DBNull value throws InvalidCastException; every such column must hold text,
        /// even if only an empty string. fldPrimaryKey and fldPoints are unboxed, which needs the
        /// exact stored types Int32 and Double.
        /// </summary>
        private static void PopulateListQSORecordFromDatarow(DataRow Row, VariablesQSORecord qso)
        {
            qso.fldAge = (string)Row["fldAge"];
            qso.fldARCI = (string)Row["fldARCI"];
            qso.fldBand = (string)Row["fldBand"];
            qso.fldCall = (string)Row["fldCall"];
            qso.fldCategory = (string)Row["fldCategory"];
            qso.fldCheck = (string)Row["fldCheck"];
            qso.fldComments = (string)Row["fldComments"];
            qso.fldComputerName = (string)Row["fldComputerName"];
            qso.fldContestID = (string)Row["fldContestID"];
            qso.fldContinent = (string)Row["fldContinent"];
            qso.fldCountryWorked = (string)Row["fldCountryWorked"];
            qso.fldCountryDXCC = (string)Row["fldCountryDXCC"];
            qso.fldCountyR = (string)Row["fldCountyR"];
            qso.fldCountyS = (string)Row["fldCountyS"];
            qso.fldCQZone = (string)Row["fldCQZone"];
            qso.fldClass = (string)Row["fldClass"];
            qso.fldFists = (string)Row["fldFists"];
            qso.fldFrequency = (string)Row["fldFrequency"];
            qso.fldFuture1 = (string)Row["fldFuture1"];
            qso.fldFuture2 = (string)Row["fldFuture2"];
            qso.fldGridR = (string)Row["fldGridR"];
            qso.fldGridS = (string)Row["fldGridS"];
            qso.fldIARUZone = (string)Row["fldIARUZone"];
            qso.fldInitials = (string)Row["fldInitials"];
            qso.fldIOTA = (string)Row["fldIOTA"];
            qso.fldITUZone = (string)Row["fldITUZone"];
            qso.fldLightHouse = (string)Row["fldLightHouse"];
            qso.fldMode = (string)Row["fldMode"];
            qso.fldModeContest = (string)Row["fldModeContest"];
            qso.fldNameR = (string)Row["fldNameR"];
            qso.fldNameS = (string)Row["fldNameS"];
            qso.fldOperator = (string)Row["fldOperator"];
            qso.fldOther1 = (string)Row["fldOther1"];
            qso.fldOther2 = (string)Row["fldOther2"];
            qso.fldOther3 = (string)Row["fldOther3"];
            qso.fldOther4 = (string)Row["fldOther4"];
            qso.fldOther5 = (string)Row["fldOther5"];
            qso.fldOther6 = (string)Row["fldOther6"];
            qso.fldOther7 = (string)Row["fldOther7"];
            qso.fldOther8 = (string)Row["fldOther8"];
            // This is the key that OpenLogFile and UpdateLogFile record in LastLoadedPrimaryKey.
            qso.fldPrimaryKey = (int)Row["fldPrimaryKey"];
            // The direct unbox throws if the column holds any numeric type other than Double, even
            // though AddRecord sends the value as quoted text.
            qso.fldPoints = (double)Row["fldPoints"];
            qso.fldPower = (string)Row["fldPower"];
            qso.fldPrecedence = (string)Row["fldPrecedence"];
            qso.fldPrefix = (string)Row["fldPrefix"];
            qso.fldPropMode = (string)Row["fldPropMode"];
            qso.fldQSLConfByR = (string)Row["fldQSLConfByR"];
            qso.fldQSLConfByS = (string)Row["fldQSLConfByS"];
            qso.fldQSLR = (string)Row["fldQSLR"];
            qso.fldQSLS = (string)Row["fldQSLS"];
            qso.fldQTHGroup = (string)Row["fldQTHGroup"];
            qso.fldRstR = (string)Row["fldRstR"];
            qso.fldRstS = (string)Row["fldRstS"];
            qso.fldSatName = (string)Row["fldSatName"];
            qso.fldSection = (string)Row["fldSection"];
            qso.fldSerialNoR = (string)Row["fldSerialNoR"];
            qso.fldSerialNoS = (string)Row["fldSerialNoS"];
            qso.fldSPC = (string)Row["fldSPC"];
            qso.fldSPCNum = (string)Row["fldSPCNum"];
            qso.fldState = (string)Row["fldState"];
            qso.fldStation = (string)Row["fldStation"];
            qso.fldTenTen = (string)Row["fldTenTen"];
            qso.fldTransmitterID = (string)Row["fldTransmitterID"];
            qso.fldDateStr = (string)Row["fldDateStr"];
            qso.fldTimeOnStr = (string)Row["fldTimeOnStr"];
            qso.fldTimeOffStr = (string)Row["fldTimeOffStr"];
        }

        /// <summary>
        /// Sizes the virtual ListView from QSOListTemp.QSOlistTemp.Count, so the rows shown always
        /// come from that list. The current selection is cleared because the indices may no longer
        /// point at the same records.
        /// </summary>
        public static void RefreshListView(ListView l)
        {
            if (l.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread finishes. The re-entered
                // call then sees InvokeRequired as false and does the work.
                l.Invoke(new System.Action(delegate () { RefreshListView(l); }));
                return;
            }

            // ListingNow stays true only for the resize, clear and redraw below.
            ListingNow = true;
            {
                l.VirtualListSize = QSOListTemp.QSOlistTemp.Count;
                l.SelectedIndices.Clear();
                l.Refresh();
            }
            ListingNow = false;
        }
        /// <summary>
        /// ToList makes a new list holding the same record objects, so records added to
        /// QSOList.QSOlist later do not change the displayed count until this runs again.
        /// Current Band Only keeps the records of the current band; unless All is chosen, only
        /// the last t of them are listed, -1 (any t below 1) standing for the Last N setting.
        /// </summary>
        public static void ListCallsInMainList(Form f, ListView l, int t)
        {
            QSOListTemp.QSOlistTemp = QSOList.QSOlist.Where(q => !ListCurrentBandOnly || q.fldBand == Variables.currentBand).ToList();
            int count = t < 1 ? Variables.MainListDefaultCount : t;
            if (!listAll && QSOListTemp.QSOlistTemp.Count > count)
            {
                QSOListTemp.QSOlistTemp.RemoveRange(0, QSOListTemp.QSOlistTemp.Count - count);
            }

            RefreshListView(l);

            // Cleared only after the refresh has finished.
            NeedToList = false;
        }
        /// <summary>
        /// Only redraws, so QSOListTemp.QSOlistTemp must already hold the wanted records, for
        /// example from RetrieveTempRecordsQuery.
        /// </summary>
        public static void ListCallsInTempList(ListView l, int t)
        {
            RefreshListView(l);
        }

        /// <summary>
        /// Clears the list and adds spots starting from the last entry of
        /// DXSpotsListACLog.DXSpotslist and working backward. t is the maximum row count, and -1
        /// stands for 20. Because the count is checked after each add, t of 0 or any negative value
        /// other than -1 still shows one row.
        /// </summary>
        public static void ListCallsinDXList(Form f, ListView l, int t)
        {
            if (t == -1)
            {
                t = 20;
            }

            string sTime;
            // One array is refilled on every pass; only slots 0 to 8 are ever assigned.
            string[] sCalls = new string[12];

            lock (DXSpotsListACLog.DXSpotslist)
            {
                FormFunctions.SetClearListView(f, l);
            }

            int x = 0;
            for (int i = DXSpotsListACLog.DXSpotslist.Count - 1; i > -1; i--)
            {
                // HH gives a 24-hour clock, so a spot at 9:05 pm shows as 21:05:08.
                sTime = DXSpotsListACLog.DXSpotslist[i].dxDateTimeUTC.ToString("HH:mm:ss");
                sCalls[0] = DXSpotsListACLog.DXSpotslist[i].dxCall;  //Call
                sCalls[1] = DXSpotsListACLog.DXSpotslist[i].dxFrequency;   //Freq.
                sCalls[2] = DXSpotsListACLog.DXSpotslist[i].dxQTH;    //State
                sCalls[3] = DXSpotsListACLog.DXSpotslist[i].dxBand;    //Band
                sCalls[4] = DXSpotsListACLog.DXSpotslist[i].dxMode;    //Mode
                sCalls[5] = DXSpotsListACLog.DXSpotslist[i].dxStatus;    //Status
                // The comments column puts "de: " and the continent ahead of the spot's own
                // comment text.
                sCalls[6] = "de: " + DXSpotsListACLog.DXSpotslist[i].dxContinent + " " + DXSpotsListACLog.DXSpotslist[i].dxComments;    //Comments
                sCalls[7] = DXSpotsListACLog.DXSpotslist[i].dxPrefix;
                sCalls[8] = DXSpotsListACLog.DXSpotslist[i].dxDateTime2;
                FormFunctions.SetAddTextListViewItem(f, l, sTime, sCalls);
                x++;
                // The loop stops once x reaches t; for example, with t = 20 and 50 spots, only the
                // 20 nearest the end of the list are added.
                if (x >= t)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Does not insert qso by itself; it rebuilds the whole list through ListCallsInMainList,
        /// so the record appears only if it is already in QSOList.QSOlist.
        /// </summary>
        public static void InsertCallInMainList(Form f, ListView l, int t, VariablesQSORecord qso)
        {
            ListCallsInMainList(f, l, t);
        }

        /// <summary>
        /// The three QSL tests need exact, case-sensitive "Y" and "N" values. A pair such as "Y"
        /// with "" matches none of them and leaves ForeColor unchanged. LastListItemBackcolored
        /// flips on each call, so with alternation on and the flag starting false, the 1st, 3rd and
        /// 5th items get the alternating colour.
        /// </summary>
        private static void ColorListviewItemInsert(VariablesQSORecord qso, ListViewItem item)
        {
            if (Variables.UseQSOStatusColors)
            {
                if (qso.fldQSLS == "Y" && qso.fldQSLR == "N")
                {
                    item.ForeColor = Variables.ConfirmedSentColor;
                }
                if (qso.fldQSLR == "Y" && qso.fldQSLS == "N")
                {
                    item.ForeColor = Variables.ConfirmedReceivedColor;
                }
                if (qso.fldQSLR == "Y" && qso.fldQSLS == "Y")
                {
                    item.ForeColor = Variables.ConfirmedSentAndReceivedColor;
                }
            }

            if (Variables.AlternateMainListBackcolorWithDefault == true)
            {
                // The flag persists between calls, so the pattern carries on from the last item
                // coloured unless something else resets it.
                if (LastListItemBackcolored == false)
                {
                    item.BackColor = Variables.MainListAlternatingBackcolor;
                    LastListItemBackcolored = true;
                }
                else
                {
                    LastListItemBackcolored = false;
                }
            }
        }

        /// <summary>
        /// Only resizes and redraws. The row text comes from QSOListTemp.QSOlistTemp, so the edited
        /// values appear only once that list holds the changed record.
        /// </summary>
        public static void UpdateListviewForEdit(Form f, ListView l, VariablesQSORecord qso)
        {
            RefreshListView(l);
        }

        #endregion Color, Log File and Memo File Procedures

    }
}
