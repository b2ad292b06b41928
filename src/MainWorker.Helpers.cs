/*
 * Supplies the static helpers that the main worker's partial class uses for DX spots, the contact
 * log, scoring, geography and input checks. DX spots are read from the end of
 * DXSpotsListACLog.DXSpotslist, shown in a ListView and plotted on the world map, and ListViews
 * are coloured by QSL flags. Changes to the log file are detected by comparing UTC last-write
 * stamps with the fields LastFileModificationTime and LastEditDeleteWriteDateString. The ".edf"
 * file beside the log is written, then its stamp is recorded, so that this instance does not treat
 * its own edit as someone else's. Other helpers read QSOList.QSOlist to build serial numbers, spot
 * text, score tallies and per-section summaries, and SectionContactTotals needs BandList to be
 * filled by CreateBandList first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Net;
using System.Timers;
using System.Runtime.InteropServices;
using NAudio.Wave;
using System.Windows.Forms;

namespace ZalleDor
{
    partial class MainWorker
    {
        // ######################## Begin The Majority of Methods ####################################################################
        // #######################################################################################################################

        /// <summary>
        /// Insert the most recent DX spot into the list view, highlight a new or unconfirmed status, and plot the spot on the world map.
        /// </summary>

        public static void InsertCallInDXList(Form f, ListView l, int index, string OnLineStatus)
        {
            // Every field comes from the last entry of DXSpotslist. If that list is empty the
            // index is -1, the exception is swallowed by the empty catch, and nothing is shown or
            // plotted.
            try
            {
                // The item text is the spot time, so the subitems after it are: call, frequency,
                // QTH, band, mode, status, comments, prefix, second date/time, continent, bearing,
                // distance and the passed online status.
                ListViewItem dxsitem = new ListViewItem(DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxDateTimeUTC.ToString("HH:mm:ss"));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxCall));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxFrequency));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxQTH));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxBand));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxMode));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxStatus));
                // The spotter and the comment share one column, for example "de: " followed by the
                // spotter call, a space and the comment text.
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, "de: " + DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxFrom + " " + DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxComments));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxPrefix));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxDateTime2));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxContinent));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxBearing));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxDistance));
                dxsitem.SubItems.Add(new ListViewItem.ListViewSubItem(dxsitem, OnLineStatus));
                // The status is upper-cased so that "New!" and "NEW!" are both highlighted. This
                // value is also what the map receives.
                string dxsStatus = DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxStatus.ToUpper();
                if (dxsStatus == "NEW!")
                {
                    // WinForms ignores per-subitem fonts and colours while UseItemStyleForSubItems
                    // is true, so it must be turned off before styling only the status cell.
                    dxsitem.UseItemStyleForSubItems = false;
                    // Index 6 is the status column, because subitem 0 is the item's own text (the
                    // time).
                    dxsitem.SubItems[6].Font = new Font(l.Font.Name, l.Font.Size, FontStyle.Bold);
                    dxsitem.SubItems[6].ForeColor = Color.Red;
                }

                if (dxsStatus == "UNCONFIRMED!")
                {
                    dxsitem.UseItemStyleForSubItems = false;
                    dxsitem.SubItems[6].Font = new Font(l.Font.Name, l.Font.Size, FontStyle.Bold);
                    dxsitem.SubItems[6].ForeColor = Color.OrangeRed;
                }
                // While scrolling is paused, the spot is left out of both this list and the large
                // list. It is still plotted below, so the map keeps updating.
                if (!DXFiltering.PauseDXSpotsScrolling)
                {
                    FormFunctions.SetInsertAddTextListViewItem(f, l, dxsitem, index);
                    OnSpotForLargeList(dxsitem);
                }

                // Plotting runs whether or not scrolling is paused, and it uses the upper-cased
                // status.
                MiscellaneousFunctions.PlotDXSpotsOnWorldMap(DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxCall, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxQTH,
                    DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxPrefix, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxFrequency,
                    DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxBand, DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1].dxMode, dxsStatus);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Color the list items by their QSL status, then apply the alternating backcolor.
        /// </summary>
        private static void ColorListForQSLStatus(Form f, ListView l)
        {
            try
            {
                // Colouring reads subitems 49 and 50, so every item must have at least 51
                // subitems. A shorter item throws, and the catch below reports the error and skips
                // the alternating backcolour.
                if (Variables.UseQSOStatusColors)
                {
                    for (int z = 0; z < l.Items.Count; z++)
                    {
                        // Subitem 50 is "Y" and subitem 49 is "N" here. The three tests exclude
                        // each other, so at most one colour is applied. When both flags are "N"
                        // (or hold anything other than "Y"/"N"), the item keeps its current
                        // forecolour.
                        if (l.Items[z].SubItems[50].Text == "Y" && l.Items[z].SubItems[49].Text == "N")
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedSentColor;
                        }

                        if (l.Items[z].SubItems[49].Text == "Y" && l.Items[z].SubItems[50].Text == "N")
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedReceivedColor;
                        }

                        if (l.Items[z].SubItems[49].Text == "Y" && l.Items[z].SubItems[50].Text == "Y") 
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedSentAndReceivedColor;
                        }
                    }
                }

                // The backcolour pass always runs after the forecolour pass, including when status
                // colours are off.
                ColorListForAlternatingBackcolor(f, l);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Coloring List for QSL Status", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Have alternating lines default &/or these colors.
        /// </summary>
        public static void ColorListForAlternatingBackcolor(Form f, ListView l)
        {
            try
            {
                if (Variables.AlternateMainListBackcolorWithDefault)
                {
                    // Http://stackoverflow.com/questions/1843800/c-sharp-listview-example-for-alternate-row-colours
                    for (int z = 0; z < l.Items.Count; z += 2)
                     {
                        // Only the even rows (0, 2, 4, ...) are painted. Odd rows are not reset,
                        // so they keep whatever backcolour they already had.
                        l.Items[z].BackColor = Variables.MainListAlternatingBackcolor;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Color the temporary list items by their QSL status, then apply the alternating backcolor.
        /// </summary>
        public static void ColorListForQSLStatusTEMPLIST(ListView l)
        {
            try
            {
                // Same flag test as ColorListForQSLStatus: 50 "Y" with 49 "N", 49 "Y" with 50 "N",
                // or both "Y".
                if (Variables.UseQSOStatusColors)
                {
                    for (int z = 0; z < l.Items.Count; z++)
                    {
                        if (l.Items[z].SubItems[50].Text == "Y" && l.Items[z].SubItems[49].Text == "N")
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedSentColor;
                        }

                        if (l.Items[z].SubItems[49].Text == "Y" && l.Items[z].SubItems[50].Text == "N")
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedReceivedColor;
                        }

                        if (l.Items[z].SubItems[49].Text == "Y" && l.Items[z].SubItems[50].Text == "Y")
                        {
                            l.Items[z].ForeColor = Variables.ConfirmedSentAndReceivedColor;
                        }
                    }
                }

                // This helper has no try block of its own, so its exceptions reach the catch
                // below.
                ColorListForAlternatingBackcolorTEMPLIST(l);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Coloring Temporary List for QSL Status", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Have alternating lines default &/or these colors.
        /// </summary>
        private static void ColorListForAlternatingBackcolorTEMPLIST(ListView l)
        {
            // Painting is skipped when the alternate colour equals the normal list backcolour,
            // since it would change nothing.
            if (Variables.AlternateMainListBackcolorWithDefault && Variables.MainListBackcolor != Variables.MainListAlternatingBackcolor)
            {
                // Http://stackoverflow.com/questions/1843800/c-sharp-listview-example-for-alternate-row-colours
                for (int z = 0; z < l.Items.Count; z += 2)
                {
                    l.Items[z].BackColor = Variables.MainListAlternatingBackcolor;
                }
            }
        }

        /// <summary>
        /// Save the entire QSO list into a new database file.
        /// </summary>
        public static void SaveCompleteQSOList()
        {
            // A new database file is created at userPathFile before any record is written, so the
            // save builds a fresh file from memory rather than adding to an older one.
            CreateNewAccessDatabase(userPathFile);

            // Records are written in list order from QSOList.QSOlist.
            foreach (VariablesQSORecord rec in QSOList.QSOlist)
            {
                AddRecord(rec, 1);
            }

            // The connection is closed only after the loop. An exception in AddRecord leaves this
            // call unreached.
            AccessDatabaseManager.CloseMDBConnection();
        }

        /// <summary>
        /// Format a frequency with the number of decimals chosen for the main list.  Unknown settings leave the string as it is.
        /// </summary>
        public static string FormatFrequencyString(string qfreq)
        {
            // Unparseable or non-positive input is returned exactly as given.
            string formatted = qfreq;
            double result = 0;
            // When parsing fails, TryParse sets result to 0, which the check below treats the same
            // as a zero frequency.
            double.TryParse(qfreq, out result);
            if (result > 0)
            {
                // "N" formats use the current culture's group separator. For example, 14025.5 with
                // one decimal becomes "14,025.5" under en-US, and 14.025 with three decimals stays
                // "14.025".
                switch (Variables.FrequencyFormatMainListDecimals)
                {
                    case 0: { formatted = result.ToString("N0"); break; }

                    case 1: { formatted = result.ToString("N1"); break; }

                    case 2: { formatted = result.ToString("N2"); break; }

                    case 3: { formatted = result.ToString("N3"); break; }

                    case 4: { formatted = result.ToString("N4"); break; }

                    case 5: { formatted = result.ToString("N5"); break; }

                    // A decimals setting outside 0 to 5 leaves the original string untouched.
                    default: { break; }
                }
            }
            
            return formatted;
        }

        /// <summary>
        /// Replace that nasty single quote character with its little sibling.  Otherwise, searching blows up.
        /// </summary>
        public static string SubstituteNastySingleQuoteCharacter(string s)
        {
            // A null or empty string is returned unchanged, without trimming.
            if (s != null && s.Length > 0)
            {
                s = s.Trim();

                // Pairs of quotes that are already doubled are collapsed first, so escaping twice
                // gives the same result. For example, "O''Brien" becomes "O'Brien" and then
                // "O''Brien", never "O''''Brien".
                if (s.IndexOf("''") > -1)
                {
                    s = s.Replace("''", "'");
                }

                // Every single quote is doubled for use inside a quoted SQL literal.
                if (s.IndexOf("'") > -1)
                {
                    return s.Replace("'", "''");
                }
            }
            return s;
        }

        /// <summary>
        /// Restore but without trimming the string.
        /// </summary>

        public static string RestoreNastySingleQuoteCharacter(string s)
        {
            return s.Replace("''", "'");
        }

        /// <summary>
        /// Escape a value for use inside a quoted SQL string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Null becomes an empty string, so the query text never contains the word null.
            if (value == null)
            {
                return "";
            }
            // Unlike SubstituteNastySingleQuoteCharacter, this does not trim or collapse existing
            // pairs. "O'Neil" becomes "O''Neil", and "O''Neil" becomes "O''''Neil".
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Return the number of QSOs in the log file, counting again only when the file has been modified.  Returns -1 on error and -2 if the file is missing.
        /// </summary>
        public static int CheckQSOCount(string ConnectionString)
        {
            if (ApplicationPath.FileExists(ConnectionString))  // no real reason to reload anything until there's something to reload
            {
                try
                {
                    // When the file's write stamp is unchanged, the cached ContactCounter is
                    // returned without querying. The check also stores the new stamp, so only the
                    // first call after a change runs the query.
                    if (!CheckIfFileHasBeenModifiedByAnotherUser(ConnectionString))
                    {
                        return ContactCounter;
                    }

                    // The query always goes to userPathFile, while the existence check above uses
                    // the argument.
                    string query = "SELECT COUNT(*) FROM tblcontacts";

                    DataSet records = AccessDatabaseManager.GetDatasetResetCounter(userPathFile, query);

                    // COUNT(*) returns a single row with a single column, so row 0, item 0 holds
                    // the count.
                    int contactCount = Convert.ToInt32(records.Tables[0].Rows[0].ItemArray[0]);

                    records.Dispose();
                    return contactCount;
                }
                catch
                {
                    return -1;
                }
            }
            return -2;
        }

        /// <summary>
        /// Returns true if the file has different write info than the file that has been opened prior.
        /// </summary>
        public static bool CheckIfFileHasBeenModifiedByAnotherUser(string file)
        {
            // The length check matches the one used by the .edf helpers, which cut the last three
            // characters of the path.
            if (ApplicationPath.FileExists(file) && file.Length > 3)
            {
                try
                {
                    FileInfo localFileInformation = new FileInfo(file);

                    // The stamp has one-second resolution, so two writes within the same second
                    // look like no change.
                    string LastFileModificationTimeString = localFileInformation.LastWriteTimeUtc.ToString("yyyy/MM/dd HH:mm:ss");

                    // Any difference counts as a change, not only a newer time. The new stamp is
                    // saved right away, so a second call with no further write returns false.
                    if (LastFileModificationTimeString.CompareTo(LastFileModificationTime) != 0)
                    {
                        LastFileModificationTime = LastFileModificationTimeString;
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Given the Callsign, Date and Time to search against (keyed to UTC time), find the primary key of the most recently entered match.
        /// </summary>
        public static int DetermineLastIndexNumberEntered(string ConnectionString, string CallToCheck, string DateToCheck, string TimeToCheck)
        {
            if (ApplicationPath.FileExists(ConnectionString))  // no real reason to reload anything until there's something to reload
            {
                try
                {
                    // The descending primary-key order puts the newest matching record in row 0.
                    // Each value goes through EscapeSqlValue so that quotes in calls do not end
                    // the literal.
                    string query = "select fldPrimaryKey from tblContacts where fldCall = '" + EscapeSqlValue(CallToCheck) + "' and fldDateStr = '" + EscapeSqlValue(DateToCheck) + "' and fldTimeOnStr = '" + EscapeSqlValue(TimeToCheck) + "' order by fldPrimaryKey DESC";

                    DataSet records = AccessDatabaseManager.GetDatasetResetCounter(userPathFile, query);

                    // When nothing matches, Rows[0] throws and the catch returns 0. A result of 0
                    // therefore means not found, error or missing file.
                    int primaryKey = Convert.ToInt32(records.Tables[0].Rows[0].ItemArray[0]);

                    records.Dispose();
                    return primaryKey;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Create the edit/delete file that alerts to changes in the file data for the central log...file has the same path and name as the database,
        /// but with an EDF extension.
        /// </summary>
        public static void WriteEditDeleteFile(string file, bool DontRecordDate = false)
        {
            if (ApplicationPath.FileExists(file) && file.Length > 3)
            {
                // The last three characters of the path are replaced, so "log.mdb" becomes
                // "log.edf". The length check above keeps the Substring call in range.
                string filestring = file.Substring(0, file.Length - 3) + "edf";

                // The file holds two lines: the current UTC time in the same "yyyy/MM/dd HH:mm:ss"
                // form used for the comparisons, and this machine's host name.
                string str = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" + Dns.GetHostName(); //  get UT and send to file

                try
                {
                    FileFunctions.WriteAsciiFile(str, filestring, true);

                    // Recording the stamp makes this instance's own write equal to the stored
                    // value, so CheckForEditDeleteUpdate does not report it later as an outside
                    // change.
                    if (!DontRecordDate)
                    {
                        GetEditDeleteDateFromFileAttribute(file);
                        // Other clients are notified over TCP only when the stamp was recorded.
                        // With DontRecordDate set, the file is written silently.
                        N3FJPTCP.Send("<CMD><EDITDELETEEVENT></CMD>");
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns true if the edit/delete file beside the log has been written since the last check.
        /// </summary>
        public static bool CheckForEditDeleteUpdate(string file)
        {
            // Returns false when the log or its .edf file is missing, or when reading the file's
            // information fails.
            if (ApplicationPath.FileExists(file) && file.Length > 3) 
            {
                string filestring = file.Substring(0, file.Length - 3) + "edf";

                if (ApplicationPath.FileExists(filestring))
                {
                    try
                    {
                        FileInfo localFileInformation = new FileInfo(filestring);

                        string LastEditDeleteWriteDateStringChecker = localFileInformation.LastWriteTimeUtc.ToString("yyyy/MM/dd HH:mm:ss");

                        // Because the stamp is zero-padded and ordered from year down to second, a
                        // string comparison follows time order. Only a stamp later than the stored
                        // one counts, and a stamp equal to it does not.
                        if (LastEditDeleteWriteDateStringChecker.CompareTo(LastEditDeleteWriteDateString) == 1) // asking if checker is greater:)
                        {
                            // The newer stamp is stored, so each write to the .edf file is
                            // reported once.
                            LastEditDeleteWriteDateString = LastEditDeleteWriteDateStringChecker;
                            return true;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Retrieve the filetime of the most recent edit/delete action from the edit/delete file; use the current UTC time if it is not available.
        /// </summary>
        public static void GetEditDeleteDateFromFileAttribute(string file)
        {
            // Each path that cannot read the file's stamp falls back to the current UTC time. A
            // later .edf write then has to be newer than that moment to be reported.
            if (ApplicationPath.FileExists(file) && file.Length > 3)
            {
                string filestring = file.Substring(0, file.Length - 3) + "edf";

                if (ApplicationPath.FileExists(filestring))
                {
                    try
                    {
                        FileInfo localFileInformation = new FileInfo(filestring);

                        LastEditDeleteWriteDateString = localFileInformation.LastWriteTimeUtc.ToString("yyyy/MM/dd HH:mm:ss");
                    }
                    catch
                    {
                        LastEditDeleteWriteDateString = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
                    }
                }
                else
                {
                    LastEditDeleteWriteDateString = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
                }
            }
            else
            {
                LastEditDeleteWriteDateString = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
            }
        }

        #region CountryInfo


        /// <summary>
        /// Download the country list files, plus the band plan and related lists when the website stored settings are available.
        /// </summary>
        public static void DownloadCountryFilesFromAD1C(Label l = null)
        {
            try
            {
                // This call retrieves the record of stored settings for the software that is on the website.
                RetrieveWebsiteStoredSettings(true);

                // Here are the default values for the archived links for the databases.  Again, we have a possibility of
                // the website being down or unavailable, so we at least give the end-user the chance to interact with us.
                string arrlCountryLink = "http://www.country-files.com/fenvidex/arrlpre3.txt";
                string adifCountryLink = "http://www.country-files.com/fenvidex/ADIFCnt.txt";
                string cqWWCountryLink = "http://www.country-files.com/fenvidex/cqwwpre3.txt";
                
                // One WebClient serves all downloads. An exception on any file stops the remaining
                // downloads, and files already written stay in place.
                WebClient wclient = new System.Net.WebClient();

                // The website settings are non-empty only when RetrieveWebsiteStoredSettings got a
                // response. Only then are the three links replaced and the band plan, mode lists
                // and other support files fetched.
                if (WebsiteStoredSettings.Length > 0)
                {
                    // Okay, now if the response from the call back to the website was successful, let's streamline the process and use
                    // the website stored settings for the links for this and future recalls:
                    arrlCountryLink = StringFunctions.ParseFieldInXMLRecord(WebsiteStoredSettings, "ARRLPRE3LINK");
                    adifCountryLink = StringFunctions.ParseFieldInXMLRecord(WebsiteStoredSettings, "ADIFCNTLINK");
                    cqWWCountryLink = StringFunctions.ParseFieldInXMLRecord(WebsiteStoredSettings, "CQWWPRE3LINK");

                    // The support files go to userPathShared or userPathSettings. The three
                    // country files always go to userPathShared.
                    wclient.DownloadFile("http://www.fenvidex.example/downloads/BandPlan.txt", userPathShared + "\\BandPlan.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/CountryToMasterPrefix.txt", userPathShared + "\\CountryToMasterPrefix.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/ModeList.txt", userPathShared + "\\ModeList.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/SubModeList.txt", userPathShared + "\\SubModeList.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/13Colonies.txt", userPathSettings + "\\13Colonies.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/Route66.txt", userPathSettings + "\\Route66.txt");
                    wclient.DownloadFile("HTTP://www.fenvidex.example/downloads/countie.txt", userPathSettings + "\\countie.txt");
                }

                // The country files are downloaded in both cases, using either the default links
                // or the ones read from the settings record.
                wclient.DownloadFile(arrlCountryLink, userPathShared + "\\arrlpre3.txt");
                wclient.DownloadFile(adifCountryLink, userPathShared + "\\ADIFCnt.txt");
                wclient.DownloadFile(cqWWCountryLink, userPathShared + "\\cqwwpre3.txt");
                
                // The recorded update date is taken from the first country-file link only.
                Variables.CountryUpdateDate =
                    WebData.DetermineWhenLastUpdated(arrlCountryLink, "ISO-8859-1", false, "");

                SaveCountryFileDate();
                // The confirmation box appears only when the setting to ask before downloading is
                // on. The optional label below is updated either way.
                if (Variables.AskBeforeDownloadingCountrylist)
                {
                    System.Windows.Forms.MessageBox.Show("All the necessary country and band plan files have been successfully downloaded.  The new country and band plan files will load next time you launch this software.\r\n\r\n" +
                        "This single step updates the Country and Band Plan files for both Amateur Contact Log and all the contest programs in the FENVIDEX Software suite!\r\n\r\n" + 
                        "Our country files are generously maintained and updated by Pat, QX0QX.  You will find Pat's notes for the latest changes on the web site:\r\n\r\n" +
                        "http://www.country-files.com/", "Country and Band Plan Files Successfully Downloaded!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                if (l != null)
                {
                    l.Text = "New QX0QX country list retrieved and will load next start!  Please see country-files.com for details.";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the settings retrieval, the downloads or saving
                // the date, ends here, so neither the confirmation nor the label update happens.
                MessageBox.Show(ex.Message, "Error Downloading Country Files");
            }
        }
        #endregion CountryInfo

        /// <summary>
        /// Show a picture from a URL in a web browser control through a small local HTML page.
        /// </summary>
        public static void DownloadPictureWebBrowser(System.Windows.Forms.WebBrowser w, string URL)
        {
            try
            {
                // The page is named after the control, so each browser control reuses one file.
                // The URL is HTML-encoded before it goes into the src attribute, and a null URL
                // becomes an empty src.
                FileFunctions.WriteAsciiFile("<html><body style='padding:0px; margin:auto; text-align:center;'><img style='margin:auto; height:100%;' src='" + WebUtility.HtmlEncode(URL ?? "") + "'/></body></html>", userPathSettings + "\\" + w.Name + ".html", true);
                w.Navigate(userPathSettings + "\\" + w.Name + ".html");

                // A complete refresh reloads the rewritten page instead of a cached copy of the
                // same file name.
                w.Refresh(WebBrowserRefreshOption.Completely);

                w.Visible = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Browsing to Picture");
            }
        }

        /// <summary>
        /// Play these/Beep if not present...
        /// </summary>
        public static void PlayDuplicateSound()
        {
            // Without a configured sound location, or when WMPInstalled is false, a system beep
            // plays instead.
            if (WMPInstalled && simpleSoundDuplicate.SoundLocation.Length > 0)
            {
                simpleSoundDuplicate.Play();
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
            }
        }
        
        /// <summary>
        /// Play these/Beep if not present...
        /// </summary>
        public static void PlayNeededSpotSound()
        {
            try
            {
                // Same fallback to a beep as PlayDuplicateSound, but any exception from playback
                // is swallowed here.
                if (WMPInstalled && simpleSoundNeededSpot.SoundLocation.Length > 0)
                {
                    simpleSoundNeededSpot.Play();
                }
                else
                {
                    System.Media.SystemSounds.Beep.Play();
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Special expanded tag if QTH hits a QSO Party, mentions a state, etc.
        /// </summary>
        public static string AdditionalSpotLastText()
        {
            try
            {
                // The program name is a fixed string, so the branch below is chosen by this
                // constant and not at run time.
                string programName = "FENVIDEX's Amateur Contact Log";

                // The text always describes the last logged QSO, and nothing is added when
                // autofill is suppressed or the log is empty.
                if (!Variables.SuppressDXSpotsTextAutofill && QSOList.QSOlist.Count > 0)
                {
                    if (programName == "FENVIDEX's ARRL November Sweepstakes Contest Log" || programName == "FENVIDEX's ARRL 160 Meter Contest Log" || programName == "FENVIDEX's ARRL Field Day Contest Log" ||
                        programName == "FENVIDEX's SPAR Winter Field Day Contest Log")
                    {
                        if (QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSection != null && QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSection != "DX")
                        {
                            return " " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSection;
                        }
                    }
                    if (programName == "FENVIDEX's ARRL 10 Meter Contest Log" || programName == "FENVIDEX's ARRL 10 Meter Contest Log (DX Version)" || programName == "FENVIDEX's ARRL International DX Contest Log (DX Version)" ||
                        programName == "FENVIDEX's ARRL RTTY Roundup Contest Log" || programName == "FENVIDEX's CQ WW 160 Contest Log" || programName == "FENVIDEX's NAQP Contest Log" || programName == "FENVIDEX's NA Sprint Contest Log" ||
                        programName == "FENVIDEX's RAC Contest Log" || programName == "FENVIDEX's Ten Ten Contest Log")
                    {
                        int JustAcheckForSPCQSOs = 0;
                        if (QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSPCNum != null && !int.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSPCNum, out JustAcheckForSPCQSOs) &&
                            QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSPCNum != "DX" && QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSPCNum.Length < 4)  // max length for a number
                        {
                            return " " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSPCNum;
                        }
                    }
                    if (programName.IndexOf("QSO Party") > -1 || programName.IndexOf("Out of") > -1)
                    {
                        return " " + QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCountyR;
                    }

                    // For the contact log, the state and county are added only for a USA contact
                    // whose state passes the state-or-province lookup with a result of 1.
                    if (programName == "FENVIDEX's Amateur Contact Log")
                    {
                        string workedState = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldState;
                        string workedCounty = QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCountyR;
                        // A non-USA contact, or a state that the lookup rejects, blanks both
                        // fields, so the result is "".
                        if (QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCountryWorked != "USA" || BandSectionStateLookup.CheckIfStateOrProvince(workedState, false) != 1)
                        {
                            workedState = "";
                            workedCounty = "";
                        }
                        
                        string finalText = "";
                        // The county is added only after a state. For example, state "OH" with
                        // county "FRA" gives " OH FRA", and a county with no state gives "".
                        if (workedState != null && workedState.Length > 0)
                        {
                            finalText = " " + workedState;
                            if (workedCounty != null && workedCounty.Length > 0)
                            {
                                finalText += " " + workedCounty;
                            }
                        }
                        // The leading space lets the caller append the result directly to the spot
                        // text.
                        return finalText;
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
        
        /// <summary>
        /// Play the DX sound if present.
        /// </summary>
        public static void PlayDXSound()
        {
            // Unlike the other sound helpers, nothing plays when the DX sound is not available.
            if (WMPInstalled && simpleSoundDX.SoundLocation.Length > 0)
            {
                simpleSoundDX.Play();
            }
        }

        /// <summary>
        /// Find the last serial # sent, either on any band or on the current band only, depending on the setting.  If none, send 1; otherwise, increment ser# and send.
        /// With leading zeroes, the number is padded to 3 digits.
        /// </summary>

        public static string DetermineSerialNumberSent(bool AddLeadingZeroes)
        {
            // The value stays 0 when no usable serial is found, so the number sent becomes 1.
            int lastSerialNumberUsed = 0;
            string valToSend = "";

            if (QSOList.QSOlist.Count > 0)
                {
                    if (Variables.IncrementByAllBands)
                    {
                        // With all bands counting together, only the very last QSO's sent serial
                        // is used. A blank or non-numeric serial parses as 0, so "001" is sent.
                        int.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldSerialNoS, out lastSerialNumberUsed);
                    }
                    else
                    {
                        // The loop scans from the newest QSO backward and stops at the first one
                        // on the current band that has a non-empty sent serial.
                        for (int q = QSOList.QSOlist.Count - 1; q > -1; q--)
                        {
                            if (QSOList.QSOlist[q].fldBand != null && QSOList.QSOlist[q].fldSerialNoS != null && QSOList.QSOlist[q].fldBand == Variables.currentBand && QSOList.QSOlist[q].fldSerialNoS.Length > 0)
                            {
                                int.TryParse(QSOList.QSOlist[q].fldSerialNoS, out lastSerialNumberUsed);
                                break; // get out the second we find the match!
                            }
                            // If we don't find a serial number for the current band, send 1 like everyone else does  :&)
                        }
                    }
                }
                // Example: a last serial of 41 becomes 42, sent as "042" with leading zeroes or
                // "42" without.
                lastSerialNumberUsed++;
                valToSend = lastSerialNumberUsed.ToString();

                // Padding only lengthens. A serial of 1000 stays "1000".
                if (AddLeadingZeroes)
                {
                    while (valToSend.Length < 3)
                    {
                        valToSend = "0" + valToSend;
                    }
                }
                return valToSend;
        }

        /// <summary>
        /// Look up the section abbreviation indexed to an array.
        /// </summary>
        public static bool TestSectionAbbreviation(string abbreviation)
        {
            // Only the first SectionCounter entries of lblSecAbbr are searched. The comparison is
            // exact and case-sensitive, so "oh" does not match "OH".
            for (int i = 0; i < MainWorker.SectionCounter; i++)
            {
                if (abbreviation == MainWorker.lblSecAbbr[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wrapper function for our trifecta of updatable scores.
        /// </summary>
        public static void UpdateScoreTotals(VariablesQSORecord qso)
        {
            // Points are added for every mode, but only CW, PH and DIG are counted per mode. A QSO
            // in any other contest mode adds points only.
            TotalContactPoints += qso.fldPoints;

            switch (qso.fldModeContest)
            {
                case "CW":
                    CWContactCount++;
                    break;
                case "PH":
                    PHContactCount++;
                    break;
                case "DIG":
                    DIGContactCount++;
                    break;
            }
        }

        /// <summary>
        /// As with UpdateScoreTotals, but reducing the mode counts for a partial update from a read-in file.
        /// </summary>
        public static void ReduceScoreTotalsForPartialUpdateFromFile(string mode)
        {
            // Only the mode count is lowered. TotalContactPoints is left alone, so any point
            // adjustment has to be made elsewhere.
            switch (mode)
            {
                case "CW":
                    CWContactCount--;
                    break;
                case "PH":
                    PHContactCount--;
                    break;
                case "DIG":
                    DIGContactCount--;
                    break;
            }
        }

        /// <summary>
        /// Recount the # of contacts after editing or deleting a contact... Score Control also comes here.  Used at startup initialization, too.
        /// </summary>
        public static void ScoreTotalsRefreshFromRam()
        {
            // All tallies, including DeductedPoints, are reset before the recount, so calling this
            // repeatedly gives the same totals.
            CWContactCount = 0;
            PHContactCount = 0;
            DIGContactCount = 0;
            TotalContactPoints = 0;
            DeductedPoints = 0;

            for (int qCounter = 0; qCounter < QSOList.QSOlist.Count; qCounter++)
            {
                TotalContactPoints += QSOList.QSOlist[qCounter].fldPoints;

                // As in UpdateScoreTotals, modes other than CW, PH and DIG add points but no mode
                // count.
                switch (QSOList.QSOlist[qCounter].fldModeContest)
                {
                    case "CW":
                        CWContactCount++;
                        break;
                    case "PH":
                        PHContactCount++;
                        break;
                    case "DIG":
                        DIGContactCount++;
                        break;
                }
            }
        }

        /// <summary>
        /// Create the list of supported bands.
        /// </summary>
        private static void CreateBandList()
        {
            // Entries are appended to whatever BandList already holds, so each call adds another
            // full set. The order here is the order in which SectionContactTotals lists the bands.
            BandList.Add("2200");
            BandList.Add("2190");
            BandList.Add("630");
            BandList.Add("560");
            BandList.Add("160");
            BandList.Add("80");
            BandList.Add("60");
            BandList.Add("40");
            BandList.Add("30");
            BandList.Add("20");
            BandList.Add("17");
            BandList.Add("15");
            BandList.Add("12");
            BandList.Add("10");
            BandList.Add("6");
            BandList.Add("2");
            BandList.Add("1.25");
            BandList.Add("70");
            BandList.Add("33");
            BandList.Add("23");
            BandList.Add("13");
            BandList.Add("9"); 
            BandList.Add("6cm");
            BandList.Add("3");
            BandList.Add("1.25cm");
            BandList.Add("6mm");
            BandList.Add("4mm");
            BandList.Add("2.5mm");
            BandList.Add("2mm");
            BandList.Add("1mm");
            BandList.Add(".5mm");
            BandList.Add("SAT");
            BandList.Add("OTH");
        }

        /// <summary>
        /// Build the summary text of the contacts for a section: the total, the count per band and the count per mode.
        /// </summary>
        public static string SectionContactTotals(string sec)
        {
            // One counter is kept for each BandList entry, matched by index.
            int[] band = new int[BandList.Count];
            int cwCount;
            int pcount;
            int dcount;
            string infostr;

            // set up the array of counts for bands...

            for (int tb = 0; tb < BandList.Count; tb++)
            {
                band[tb] = 0;
            }

            // zero out for new session...

            cwCount = 0;
            pcount = 0;
            dcount = 0;
            infostr = "";

            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                // Compare only the first 4 characters of the grid.
                string gridStringToTest = qso.fldGridR ?? "";
                // Grids are cut to four characters, so a six-character grid still matches a
                // four-character value in sec.
                if (gridStringToTest.Length > 4) 
                {
                    gridStringToTest = gridStringToTest.Substring(0,4);
                }

                // A QSO is counted when sec equals any of these six fields, so a value that is
                // both a state and a section is matched by either field.
                if (qso.fldSection == sec || qso.fldState == sec || qso.fldSPCNum == sec || qso.fldSPC == sec || gridStringToTest == sec || qso.fldCQZone == sec)
                {
                    // The total is built from these three mode counts, so a matching QSO in
                    // another mode shows in the band counts but not in the total.
                    switch (qso.fldModeContest)
                    {
                        case "PH":
                            pcount++;
                            break;
                        case "CW":
                            cwCount++;
                            break;
                        case "DIG":
                            dcount++;
                            break;
                    }

                    // The first exact match on band text stops the search, and a band not in
                    // BandList is not counted.
                    for (int i = 0; i < BandList.Count; i++)
                    {
                        if (qso.fldBand == BandList[i])
                        {
                            band[i]++;
                            break;  // once we have this band, there cannot be another match
                        }
                    }
                }
            }

            // Example: two CW QSOs on 20 and one PH QSO on 40 give "Total = 3", then "Bands:  40 =
            // 1  20 = 2" (BandList order puts 40 first), then "CW= 2  PH= 1  ".
            infostr = infostr + "Total = " + (cwCount + pcount + dcount).ToString() + "\r\n";

            // With no counted QSOs the result is only the total line, "Total = 0" followed by a
            // line break.
            if (cwCount + pcount + dcount > 0)
            {
                infostr += "Bands:  ";

                for (int tb = 0; tb < BandList.Count; tb++)
                {
                    if (band[tb] > 0)
                    {
                        infostr = infostr + BandList[tb] + " = " + band[tb].ToString() + "  ";
                    }
                }

                // Trim removes the spaces after the last band entry before the line break is
                // added. The mode line keeps its trailing spaces.
                infostr = infostr.Trim();
                infostr += "\r\n";

                // last line: the counts per mode

                if (cwCount > 0)
                {
                    infostr = infostr + "CW= " + cwCount.ToString() + "  ";
                }

                if (pcount > 0)
                {
                    infostr = infostr + "PH= " + pcount.ToString() + "  ";
                }

                if (dcount > 0)
                {
                    infostr = infostr + "DIG= " + dcount.ToString() + "  ";
                }
            }
            // Bands with a count of zero and modes with a count of zero are omitted.
            return infostr;
        }

        /// <summary>
        /// True Great Circle Calculation.
        /// //http://en.wikipedia.org/wiki/Great-circle_distance
        /// </summary>
        public static double CalculateBearing(double cntlat, double cntlong, double UrLat, double UrLong)
        {
            try
            {
                // 57.29577951 is degrees per radian, so every angle in degrees is turned into
                // radians first. This is the cosine of the central angle between the two points,
                // from the spherical law of cosines.
                double cosCentralAngle = Math.Sin(UrLat / 57.29577951) * Math.Sin(cntlat / 57.29577951) +
                    Math.Cos(UrLat / 57.29577951) * Math.Cos(cntlat / 57.29577951) * Math.Cos((UrLong - cntlong) / 57.29577951);

                // Atan(-x / Sqrt(1 - x²)) + π/2 equals arccos(x). The arccosine is built from
                // Atan, with 2·Atan(1) = π/2, and multiplied into degrees to give the central
                // angle.
                double alpha = 57.29577951 * (Math.Atan(-cosCentralAngle / Math.Sqrt(-cosCentralAngle * cosCentralAngle + 1)) + 2 * Math.Atan(1));  // arccosine in deg

                // This is the cosine of the initial course from the (UrLat, UrLong) point toward
                // the (cntlat, cntlong) point.
                double cosBearing = (Math.Sin(cntlat / 57.29577951) - Math.Sin(UrLat / 57.29577951) * cosCentralAngle) / (Math.Cos(UrLat / 57.29577951) * Math.Sin(alpha / 57.29577951));

                // The same arccosine identity gives a bearing between 0 and π radians, which
                // covers only the eastern half of the compass.
                double Bearing = Math.Atan(-cosBearing / Math.Sqrt(-cosBearing * cosBearing + 1)) + 2 * Math.Atan(1);

                // A positive sine of UrLong - cntlong keeps the eastern result, and otherwise it
                // is mirrored to 360 minus that value. This treats a smaller longitude as lying
                // farther east.
                if (Math.Sin((UrLong - cntlong) / 57.29577951) > 0)
                    return 57.29577951 * Bearing;
                else
                    return 360 - 57.29577951 * Bearing;
            }
            catch
            {
                return 0;
            }
         }
        
        public static double CalculateDistance(double cntlat, double cntlong, double UrLat, double UrLong)
        {
            try
            {
                // This is the same spherical law of cosines as in CalculateBearing, giving the
                // cosine of the central angle.
                double centralAngle = Math.Sin(UrLat / 57.29577951) * Math.Sin(cntlat / 57.29577951) +
                    Math.Cos(UrLat / 57.29577951) * Math.Cos(cntlat / 57.29577951) * Math.Cos((UrLong - cntlong) / 57.29577951);

                // The arccosine is built from Atan as in CalculateBearing, with the result left in
                // radians.
                centralAngle = Math.Atan(-centralAngle / Math.Sqrt(-centralAngle * centralAngle + 1)) + 2 * Math.Atan(1);  // central angle in radians

                // Radians are multiplied by miles per radian. Example: points 90 degrees apart
                // give π/2 × 3955.76, about 6213.7 miles.
                return 3955.75791314991 * centralAngle; // miles; kilometers would use 6366.707
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Calculate the bearing of the long path of the given bearing.
        /// </summary>
        public static double CalculateBearingLongPath(double BearingShortPath)
        {
            try
            {
                // Adding 180 and wrapping at 360 gives the opposite direction. Example: 45 becomes
                // 225, and 300 becomes 120.
                return (BearingShortPath + 180) % 360;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Toggle the label between the short path bearing and the long path bearing; the bearing is always the last word of the text.
        /// </summary>
        public static void LabelBearingLongPath(Label l)
        {
            string options = "Long path: ";
            // Text that already shows "Long" switches back to "Bearing: ", so each call alternates
            // between the two labels.
            if (l.Text.IndexOf("Long") > -1)
            {
                options = "Bearing: ";
            }
            double d = 0;

            string s = "";
            // Characters are collected from the end of the text back to the last space, which
            // isolates the final word.
            for (int j = l.Text.Length - 1; j > 0; j--)
            {
                if (l.Text.Substring(j, 1) == " ")
                {
                    break;
                }

                s = l.Text.Substring(j, 1) + s; // make backwards string
            }

            // A last word that is not a number parses as 0, which produces 180.
            double.TryParse(s, out d);

            // Adding 180 twice returns the original value, so "Bearing: 45" becomes "Long path:
            // 225", which becomes "Bearing: 45" again.
            l.Text = options + CalculateBearingLongPath(d).ToString();
        }
        /// <summary>
        /// Format a date string according to the user's date option.
        /// </summary>

        public static string DateFormatForUserOption(string d)
        {
            DateTime dt;
            // A string that cannot be parsed leaves dt at DateTime.MinValue, and that value is
            // formatted instead of an error.
            DateTime.TryParse(d, out dt);
            // Option 0 follows the current culture's short date. Options 1 to 6 use fixed
            // patterns.
            if (Variables.UserDateOption == 0)
            {
                return dt.ToShortDateString();
            }
            else if (Variables.UserDateOption == 1)
            {
                return dt.ToString("yyyy/MM/dd");
            }
            else if (Variables.UserDateOption == 2)
            {
                return dt.ToString("MM/dd/yyyy");
            }
            else if (Variables.UserDateOption == 3)
            {
                return dt.ToString("MM/d/yyyy");
            }
            else if (Variables.UserDateOption == 4)
            {
                // Option 3 drops the leading zero from the day only, while option 4 drops it from
                // both month and day.
                return dt.ToString("M/d/yyyy");
            }
            else if (Variables.UserDateOption == 5)
            {
                return dt.ToString("dd/MM/yyyy");
            }
            else if (Variables.UserDateOption == 6)
            {
                return dt.ToString("dd/MMM/yyyy");
            }

            // Any option outside 0 to 6 returns an empty string.
            return "";
        }

        /// <summary>
        /// Check for a properly formatted callsign...
        /// </summary>
        public static bool CheckIfValidCall(string s, bool DisplayMessage, bool ZeroLengthOK = false, Control c = null, bool allowSlash = false)
        {
            // An empty string is accepted only when ZeroLengthOK is set. Otherwise it is invalid.
            if (ZeroLengthOK && s.Length == 0)
            {
                return true;
            }

            bool valid = false;
            // Strings of two characters or fewer stay invalid.
            if (s.Length > 2)
            {
                // With allowSlash set, any call containing "/" is accepted without the digit
                // check.
                if (allowSlash && s.Contains("/"))
                {
                    return true;
                }
                valid = true;
                int r = 0;
                // The second or third character must be a digit. "W1AW" passes at index 1, "VE3XX"
                // passes at index 2, and "ABCD" fails.
                bool test1 = Int32.TryParse(s.Substring(1, 1), out r);
                bool test2 = Int32.TryParse(s.Substring(2, 1), out r);
                
                if (!test1 && !test2)
                {
                    valid = false;
                }
            }

            // The beep, the message and the focus change happen only for an invalid call when
            // DisplayMessage is set.
            if (!valid)
            {
                if (DisplayMessage)
                {
                    if (DisplayMessage)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        System.Windows.Forms.MessageBox.Show("Please enter a valid call sign in the Operator field or leave this field blank.  A numeric value must exist in the 2nd or 3rd position of the string.", "Invalid Call Sign",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        if (c != null)
                        {
                            c.Focus();
                        }
                    }
                }
            }

            // The result is the same whether or not the message was shown.
            return valid;
        }

    }
}
