/*
 * Finds duplicate contacts in two places: the database file at MainWorker.userPathFile through SQL
 * queries, and the in-memory QSOList.QSOlist. The SQL builders escape each value, concatenate it
 * into a COUNT query and hand it to CheckifDupe, which holds a lock while reading the file and
 * returns -1 after showing a message box on failure. The list-based lookups keep only records
 * whose band and mode group match the current rig settings, then return a summary string or a
 * space-separated list of calls. RemoveAllDuplicatesFromFile merges and deletes matching records
 * in the in-memory list while driving a progress bar, and the ListPreviousContacts methods refill
 * QSOListTemp for display in a ListView.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ZalleDor
{
    internal class DupeCheck
    {
        /// <summary>
        /// Shared by every CheckifDupe call so that only one query reads the log file at a time.
        /// </summary>
        private static object LogFileLock = new object();

        // Dup checking
        public static int DupeCheckFromFile(string CallToCheck)
        {
            return 0;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'X becomes O''X; a null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Counts the contacts with exactly this call in tblcontacts; the sibling builders below
        /// add band, mode group, or date and start time as further equality conditions.
        /// </summary>
        private static int CallOnly(string CallToCheck)
        {
            return CheckifDupe("SELECT COUNT(*) FROM tblcontacts where fldCall = '" + EscapeSql(CallToCheck) + "'");
        }

        private static int CallBand(string CallToCheck, string BandToCheck)
        {
            return CheckifDupe("SELECT COUNT(*) FROM tblcontacts where fldCall = '" + EscapeSql(CallToCheck) + "' and fldBand = '" + EscapeSql(BandToCheck) + "'");
        }

        private static int CallBandModeContest(string CallToCheck, string BandToCheck, string ModeContestToCheck)
        {
            return CheckifDupe("SELECT COUNT(*) FROM tblcontacts where fldCall = '" + EscapeSql(CallToCheck) + "' and fldBand = '" + EscapeSql(BandToCheck) + "' and fldModeContest = '" + EscapeSql(ModeContestToCheck) + "'");
        }

        private static int CallModeContest(string CallToCheck, string ModeContestToCheck)
        {
            return CheckifDupe("SELECT COUNT(*) FROM tblcontacts where fldCall = '" + EscapeSql(CallToCheck) + "' and fldModeContest = '" + EscapeSql(ModeContestToCheck) + "'");
        }

        private static int CallDateTime(string CallToCheck, string DateToCheck, string TimeToCheck)
        {
            return CheckifDupe("SELECT COUNT(*) FROM tblcontacts where fldCall = '" + EscapeSql(CallToCheck) + "' and fldDateStr = '" + EscapeSql(DateToCheck) + "' and fldTimeOnStr = '" + EscapeSql(TimeToCheck) + "'");
        }

        /// <summary>
        /// Returns the first column of the first row, which for the COUNT queries above is the
        /// number of matching contacts. A missing file, a failed query or a result with no rows all
        /// end in a message box and -1.
        /// </summary>
        private static int CheckifDupe(string SQLCommand)
        {
            lock (LogFileLock)
            {
                if (ApplicationPath.FileExists(MainWorker.userPathFile))
                {
                    try
                    {
                        DataSet ds = AccessDatabaseManager.GetDatasetResetCounter("Provider=Microsoft.Jet.OLEDB.4.0; Ole DB Services=-4; Data Source=" + MainWorker.userPathFile, SQLCommand);
                        // The loop body returns on the first row, so at most one row is ever read.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            return Convert.ToInt32(dr.ItemArray[0]);
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Dupe Check Error.  Error accessing\r\n\r\n" + MainWorker.userPathFile, "Dupe Check Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Any exception during the query produces this message and -1; the lock is
                        // released on the way out of the lock block.
                        return -1;
                    }
                }
            }

            // Reached when the file does not exist or the query returned no rows; the message box
            // is shown after the lock has been released.
            MessageBox.Show("Unable to connect to " + MainWorker.userPathFile, "Unable to read database.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return -1;
        }

        /// <summary>
        /// Works on the in-memory QSOList.QSOlist rather than on the file, comparing every record i
        /// with every later record j. Matching pairs first share their missing location fields; if
        /// the merged records then agree completely, j's QSL data is folded into i and j is
        /// removed.
        /// </summary>
        public static void RemoveAllDuplicatesFromFile(Form f, ProgressBar p)
        {
            // The progress bar is driven through the FormFunctions helpers, and its maximum is the
            // starting record count.
            FormFunctions.SetProgressbarMaximumSafe(f, p, QSOList.QSOlist.Count);
            FormFunctions.SetProgressbarValueSafe(f, p, 0);
            FormFunctions.SetControlVisibility(f, p, true);

            for (int i = 0; i < QSOList.QSOlist.Count; i++)
            {
                // The maximum is reset on every outer pass because removals shrink the list; with
                // 100 records and 10 already removed, it drops to 90.
                FormFunctions.SetProgressbarMaximumSafe(f, p, QSOList.QSOlist.Count);
                FormFunctions.SetProgressbarValueSafe(f, p, i);
                for (int j = i + 1; j < QSOList.QSOlist.Count; j++)
                {
                    // Start times are compared on their first five characters only, so "12:34:56"
                    // and "12:34" both reduce to "12:34" and seconds are ignored.
                    string timeOnJ = QSOList.QSOlist[j].fldTimeOnStr;
                    string timeOnI = QSOList.QSOlist[i].fldTimeOnStr;

                    if (timeOnJ.Length > 5)
                    {
                        timeOnJ = timeOnJ.Substring(0, 5);
                    }

                    if (timeOnI.Length > 5)
                    {
                        timeOnI = timeOnI.Substring(0, 5);
                    }

                    // Need at least the same callsign, QSO Date, QSO time, band, and mode to consider as duplicates
                    // Also - if records are otherwise duplicates and have grid square in one and not the other - keep the grid square in the end result
                    if (QSOList.QSOlist[j].fldCall == QSOList.QSOlist[i].fldCall &&
                            QSOList.QSOlist[j].fldDateStr == QSOList.QSOlist[i].fldDateStr &&
                            timeOnJ == timeOnI &&
                            QSOList.QSOlist[j].fldBand == QSOList.QSOlist[i].fldBand &&
                            QSOList.QSOlist[j].fldMode == QSOList.QSOlist[i].fldMode)
                    {
                        // fill missing location fields of each record from the other one
                        try
                        {
                            // Each missing grid, state or county is copied from the other record,
                            // so both records end up holding the value that only one of them had.
                            if (QSOList.QSOlist[j].fldGridR.Length == 0 && QSOList.QSOlist[i].fldGridR.Length > 0)
                            {
                                QSOList.QSOlist[j].fldGridR = QSOList.QSOlist[i].fldGridR;
                            }

                            if (QSOList.QSOlist[i].fldGridR.Length == 0 && QSOList.QSOlist[j].fldGridR.Length > 0)
                            {
                                QSOList.QSOlist[i].fldGridR = QSOList.QSOlist[j].fldGridR;
                            }

                            // keep more precise gridsquare in either the first contact record or the second one
                            if (QSOList.QSOlist[i].fldGridR.Length != QSOList.QSOlist[j].fldGridR.Length)
                            {
                                // they must be different lengths, as they don't meet the previous conditions
                                string firstGrid = QSOList.QSOlist[i].fldGridR;
                                string secondGrid = QSOList.QSOlist[j].fldGridR;
                                // When one grid contains the other, as with FN31 and FN31PR, both
                                // records take the longer one; unrelated grids of different
                                // lengths are left as they are, which keeps the pair from matching
                                // in the removal test below.
                                if (secondGrid.Contains(firstGrid))
                                {
                                    QSOList.QSOlist[i].fldGridR = QSOList.QSOlist[j].fldGridR;
                                }
                                if (firstGrid.Contains(secondGrid))
                                {
                                    QSOList.QSOlist[j].fldGridR = QSOList.QSOlist[i].fldGridR;
                                }
                            }

                            if (QSOList.QSOlist[j].fldGridS.Length == 0 && QSOList.QSOlist[i].fldGridS.Length > 0)
                            {
                                QSOList.QSOlist[j].fldGridS = QSOList.QSOlist[i].fldGridS;
                            }

                            if (QSOList.QSOlist[i].fldGridS.Length == 0 && QSOList.QSOlist[j].fldGridS.Length > 0)
                            {
                                QSOList.QSOlist[i].fldGridS = QSOList.QSOlist[j].fldGridS;
                            }

                            // keep more precise grid square in either the first record or the second one
                            if (QSOList.QSOlist[i].fldGridS.Length != QSOList.QSOlist[j].fldGridS.Length)
                            {
                                // they must be different lengths, as they don't meet the previous conditions
                                string firstGrid = QSOList.QSOlist[i].fldGridS;
                                string secondGrid = QSOList.QSOlist[j].fldGridS;
                                if (secondGrid.Contains(firstGrid))
                                {
                                    QSOList.QSOlist[i].fldGridS = QSOList.QSOlist[j].fldGridS;
                                }
                                if (firstGrid.Contains(secondGrid))
                                {
                                    QSOList.QSOlist[j].fldGridS = QSOList.QSOlist[i].fldGridS;
                                }
                            }

                            // State and both county fields are filled the same way, but with no
                            // containment check, so two different non-empty values stay different.
                            if ((QSOList.QSOlist[j].fldState.Length == 0) && (QSOList.QSOlist[i].fldState.Length > 0))
                            {
                                QSOList.QSOlist[j].fldState = QSOList.QSOlist[i].fldState;
                            }

                            if ((QSOList.QSOlist[i].fldState.Length == 0) && (QSOList.QSOlist[j].fldState.Length > 0))
                            {
                                QSOList.QSOlist[i].fldState = QSOList.QSOlist[j].fldState;
                            }

                            if ((QSOList.QSOlist[j].fldCountyR.Length == 0) && (QSOList.QSOlist[i].fldCountyR.Length > 0))
                            {
                                QSOList.QSOlist[j].fldCountyR = QSOList.QSOlist[i].fldCountyR;
                            }

                            if ((QSOList.QSOlist[i].fldCountyR.Length == 0) && (QSOList.QSOlist[j].fldCountyR.Length > 0))
                            {
                                QSOList.QSOlist[i].fldCountyR = QSOList.QSOlist[j].fldCountyR;
                            }

                            if ((QSOList.QSOlist[j].fldCountyS.Length == 0) && (QSOList.QSOlist[i].fldCountyS.Length > 0))
                            {
                                QSOList.QSOlist[j].fldCountyS = QSOList.QSOlist[i].fldCountyS;
                            }

                            if ((QSOList.QSOlist[i].fldCountyS.Length == 0) && (QSOList.QSOlist[j].fldCountyS.Length > 0))
                            {
                                QSOList.QSOlist[i].fldCountyS = QSOList.QSOlist[j].fldCountyS;
                            }
                        }
                        catch
                        {
                        }
                    }

                    // remove the second record if all compared fields match
                    if (QSOList.QSOlist[j].fldCall == QSOList.QSOlist[i].fldCall &&
                            QSOList.QSOlist[j].fldDateStr == QSOList.QSOlist[i].fldDateStr &&
                            timeOnJ == timeOnI &&
                            QSOList.QSOlist[j].fldBand == QSOList.QSOlist[i].fldBand &&
                            QSOList.QSOlist[j].fldMode == QSOList.QSOlist[i].fldMode &&
                            QSOList.QSOlist[j].fldGridR.ToUpper() == QSOList.QSOlist[i].fldGridR.ToUpper() &&
                            QSOList.QSOlist[j].fldGridS.ToUpper() == QSOList.QSOlist[i].fldGridS.ToUpper() &&
                            QSOList.QSOlist[j].fldState.ToUpper() == QSOList.QSOlist[i].fldState.ToUpper() &&
                            QSOList.QSOlist[j].fldCountyR.ToUpper() == QSOList.QSOlist[i].fldCountyR.ToUpper() &&
                            QSOList.QSOlist[j].fldCountyS.ToUpper() == QSOList.QSOlist[i].fldCountyS.ToUpper())
                    {
                        // test the QSL values
                        if (QSOList.QSOlist[j].fldQSLS == "Y")
                        {
                            // Getting here requires the first five fields to match and all merged
                            // location fields to agree case-insensitively. A "Y" in either
                            // record's QSL sent or received flag carries over to the kept record
                            // i.
                            QSOList.QSOlist[i].fldQSLS = "Y";
                        }
                        if (QSOList.QSOlist[j].fldQSLR == "Y")
                        {
                            QSOList.QSOlist[i].fldQSLR = "Y";
                        }
                        // For the confirmed-by fields, the longer string is kept on record i.
                        if (QSOList.QSOlist[i].fldQSLConfByS.Length < QSOList.QSOlist[j].fldQSLConfByS.Length)
                        {
                            QSOList.QSOlist[i].fldQSLConfByS = QSOList.QSOlist[j].fldQSLConfByS;
                        }
                        if (QSOList.QSOlist[i].fldQSLConfByR.Length < QSOList.QSOlist[j].fldQSLConfByR.Length)
                        {
                            QSOList.QSOlist[i].fldQSLConfByR = QSOList.QSOlist[j].fldQSLConfByR;
                        }
                        // A frequency is copied to i only when i has none, so i's own frequency
                        // wins when both are set.
                        if (QSOList.QSOlist[i].fldFrequency.Length == 0 && QSOList.QSOlist[j].fldFrequency.Length > 0)
                        {
                            QSOList.QSOlist[i].fldFrequency = QSOList.QSOlist[j].fldFrequency;
                        }

                        // they were a duplicate
                        QSOList.QSOlist.RemoveAt(j);
                        // After RemoveAt, the next record shifts into index j; decrementing j
                        // makes the loop examine it instead of skipping it.
                        j--;
                    }
                }
            }

            // Hides the progress bar after the last pass; each record has by then been compared
            // with every later record.
            FormFunctions.SetControlVisibility(f, p, false);
        }

        /// <summary>
        /// Refills QSOListTemp with the records whose call equals CallToCheck exactly and
        /// case-sensitively, then has MainWorker display them along with the match count.
        /// </summary>
        public static void ListPreviousContacts(string CallToCheck, ListView l)
        {
            QSOListTemp.QSOlistTemp.Clear();
            foreach (VariablesQSORecord rec in QSOList.QSOlist)
            {
                if (rec.fldCall == CallToCheck)
                {
                    QSOListTemp.QSOlistTemp.Add(rec);
                }
            }
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }

        public static void ListPreviousContactsIncludingPartials(string CallToCheck, ListView l)
        {
            QSOListTemp.QSOlistTemp.Clear();
            foreach (VariablesQSORecord rec in QSOList.QSOlist)
            {
                // Substring match: any call containing CallToCheck qualifies, and an empty
                // CallToCheck matches every record because IndexOf returns 0 for an empty string.
                if (rec.fldCall.IndexOf(CallToCheck) > -1)
                {
                    QSOListTemp.QSOlistTemp.Add(rec);
                }
            }
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }

        /// <summary>
        /// Looks the call up in the file with a parameterized query and builds a "Duplicate!" line
        /// from fixed column positions of the first returned row.
        /// </summary>
        public static string DetermineDuplicateInfoFromFile(string CallToCheck)
        {
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT * FROM tblContacts WHERE fldCall = ?", CallToCheck);
            string OtherInfoCall = ds.Tables[0].Rows[0].ItemArray[3] + " at ";
            string OtherInfoDate = ds.Tables[0].Rows[0].ItemArray[16].ToString();
            string OtherInfoTime = ds.Tables[0].Rows[0].ItemArray[63].ToString();

            // If the stored date and time do not parse together, the raw date string is kept; on
            // success it is reformatted as month/day hour:minute.
            DateTime myDate = Convert.ToDateTime("1900-01-01");
            if (DateTime.TryParse(OtherInfoDate + " " + OtherInfoTime, out myDate))
            {
                OtherInfoDate = myDate.ToString("M/dd H:mm");
            }

            string OtherInfoOnAndMode = ds.Tables[0].Rows[0].ItemArray[2] + " " + ds.Tables[0].Rows[0].ItemArray[29];
            int OtherInforecord = Convert.ToInt32(ds.Tables[0].Rows[0].ItemArray[65]);

            string sResult = "Duplicate!" + "  " + OtherInfoCall + OtherInfoDate + " on " + OtherInfoOnAndMode + ", Rec# " + OtherInforecord;
            // The DataSet is disposed only after every value has been read out of it.
            ds.Dispose();
            return sResult;
        }

        /// <summary>
        /// Returns the calls, each followed by a space, that match CallToCheck in the current band
        /// and mode group, either as a prefix or, when AnyPortionOfCall is true, anywhere in the
        /// call. An empty CallToCheck gives an empty string.
        /// </summary>
        public static string PossibleDupesFromList(string CallToCheck, bool AnyPortionOfCall)
        {
            string result = "";

            if (CallToCheck.Length > 0)
            {
                foreach (VariablesQSORecord qso in QSOList.QSOlist)
                {
                    if (OtherCriteriaForDupesFromList(qso, CallToCheck))
                    {
                        // Calls shorter than the text typed are skipped, which also keeps the
                        // Substring call below within range.
                        if (qso.fldCall.Length >= CallToCheck.Length)
                        {
                            if (!AnyPortionOfCall)
                            {
                                // Prefix test: with K1A typed, K1ABC matches and AK1AB does not;
                                // in the substring mode below, both would match.
                                if (CallToCheck.CompareTo(qso.fldCall.Substring(0, CallToCheck.Length)) == 0)
                                {
                                    result = result + qso.fldCall + " ";
                                }

                                // Scanning stops once the text exceeds 130 characters; the check
                                // runs after appending, so the result can run one call past that
                                // limit.
                                if (result.Length > 130)
                                {
                                    return result;
                                }
                            }
                            else // search in all portions of strings and list them all
                            {
                                if (qso.fldCall.IndexOf(CallToCheck) > -1)
                                {
                                    result = result + qso.fldCall + " ";
                                }

                                if (result.Length > 130)
                                {
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a "Duplicate!" summary for the first record whose call equals CallToCheck in the
        /// current band and mode group, or an empty string when there is none; callers can treat
        /// empty as "not a duplicate".
        /// </summary>
        public static string DupeCheckFromList(string CallToCheck)
        {
            string result = "";

            if (CallToCheck.Length > 0)
            {
                foreach (VariablesQSORecord qso in QSOList.QSOlist)
                {
                    if (OtherCriteriaForDupesFromList(qso, CallToCheck))
                    {
                        if (qso.fldCall == CallToCheck)
                        {
                            string OtherInfoCall = qso.fldCall + " at ";
                            string OtherInfoDate = qso.fldDateStr;
                            string OtherInfoTime = qso.fldTimeOnStr;

                            DateTime myDate = Convert.ToDateTime("1900-01-01");
                            // As in the file version, an unparsable date and time leaves the raw
                            // date string in the message.
                            if (DateTime.TryParse(OtherInfoDate + " " + OtherInfoTime, out myDate))
                            {
                                OtherInfoDate = myDate.ToString("M/dd H:mm");
                            }

                            string OtherInfoOnAndMode = qso.fldBand + " " + qso.fldModeContest;
                            // The record number in the message is the record's primary key.
                            int record = qso.fldPrimaryKey;

                            result = "Duplicate!" + "  " + OtherInfoCall + OtherInfoDate + " on " + OtherInfoOnAndMode + ", Rec# " + record;

                            return result;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when the record's band equals the current band and its stored mode group
        /// equals PH_CWorDig applied to the current mode; this is what limits list dupes to the
        /// same band and mode group.
        /// </summary>
        private static bool OtherCriteriaForDupesFromList(VariablesQSORecord qso, string CallToCheck)
        {
            bool result = false;

            if (qso.fldBand == Variables.currentBand && qso.fldModeContest == RigInterface.PH_CWorDig(Variables.currentMode))
            {
                result = true;
            }

            return result;
        }
    }
}
