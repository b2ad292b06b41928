/*
 * Runs linear searches over the in-memory log QSOList.QSOlist and collects the matches in the
 * shared QSOListTemp.QSOlistTemp, which is handed with the ListView to
 * MainWorker.ListCallsInTempList. Each listing clears the temp list, calls ListCallsInTempList
 * with a count of zero, scans, then calls it again with the final count. Other routines fill
 * SearchList.Searchlist with primary-key and position pairs for selected rows, the whole log or a
 * key range. A binary search finds a string or its insert position in a sorted list. The
 * unconfirmed listings keep records not marked confirmed whose country, state or grid has no
 * confirmed match under Variables.NewAlertSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using ZalleDor;
using System.IO;

namespace ZalleDor
{
    /// <summary>
    /// Holds only static members and returns results through shared static lists, so each search
    /// replaces whatever the previous one left in QSOListTemp.QSOlistTemp or SearchList.Searchlist.
    /// </summary>
    class SearchACLog
    {
        // ****************** Searches ******************

        static int QuestionListingAmount = 500;

        // ************
        // Searches
        // ************
        public static void ListPreviousContacts(string CallToCheck, ListView l )
        {
            // When listing on the call tab is off in settings, nothing happens and the view and
            // temp list keep their previous contents; when it is on, CallToCheck must not be null,
            // since its Length is read.
            if (Variables.ListPreviousMatchesOnCallTab)
            {
                if (CallToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    QSOListTemp.QSOlistTemp.Clear();
                    // Called once with the emptied list before the scan and once after it with the
                    // final count; keep that pairing if the search body changes.
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        // Exact, case-sensitive match: 'k1abc' will not find a record logged as
                        // 'K1ABC', unlike the tab searches below, which uppercase both sides.
                        if (qso5.fldCall == CallToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Unlike ListPreviousContacts this is not gated by a settings flag, and it accepts several
        /// space-separated calls, matching each one either as a substring or exactly depending on
        /// IncludePartials.
        /// </summary>
        public static void ListPreviousContactsIncludingPartials(string CallToCheck, ListView l, bool IncludePartials = true)
        {
                if (CallToCheck.Length > 0)
                {
                    // Splits on single spaces only: 'K1ABC  W2XYZ' with two spaces yields an empty
                    // middle term, and with partials on an empty term matches every record,
                    // because IndexOf of an empty string returns 0.
                    string[] callstosearch = CallToCheck.Split(' ');

                    // BEFORE PERFORMING SEARCH
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    for (int ctr = callstosearch.Count() - 1; ctr > -1; ctr--)
                    {
                        // Terms are visited from last to first and each one rescans the whole log,
                        // so results are grouped by term in reverse order: for 'K1 W2' the W2
                        // matches come first, then the K1 ones. A record matching two terms is
                        // added twice.
                        foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                        {
                            if (IncludePartials)
                            {
                                // IndexOf with a string argument is case-sensitive, so 'k1' does
                                // not find 'K1ABC'; a hit at any position counts, so 'ABC' does
                                // find 'K1ABC'.
                                if (qso5.fldCall.IndexOf(callstosearch[ctr]) > -1)
                                {
                                    QSOListTemp.QSOlistTemp.Add(qso5);
                                }
                            }
                            else
                            {
                                if (qso5.fldCall == callstosearch[ctr])
                                {
                                    QSOListTemp.QSOlistTemp.Add(qso5);
                                }
                            }
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
        }

        /// <summary>
        /// Country-tab search: runs only when its settings flag is on and the value is non-empty,
        /// and compares the whole country field after uppercasing both sides, so 'usa' matches
        /// 'USA' but 'US' does not.
        /// </summary>
        public static void ListOnTabCountry(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnCountryTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldCountryWorked.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// State-tab counterpart of ListOnTabCountry, comparing fldState for whole-value,
        /// case-insensitive equality.
        /// </summary>
        public static void ListOnTabState(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnStateTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldState.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Needs both a state and a county; a record is listed only when both fields match,
        /// case-insensitively, so the same county name under another state is left out. An empty
        /// value in either argument lists nothing.
        /// </summary>
        public static void ListOnTabCounty(string ValueToCheckState, string ValueToCheckCounty, ListView l)
        {
            if (Variables.ListPreviousMatchesOnCountyTab)
            {
                if (ValueToCheckState.Length > 0 && ValueToCheckCounty.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheckState = ValueToCheckState.ToUpper();
                    ValueToCheckCounty = ValueToCheckCounty.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldState.ToUpper() == ValueToCheckState && qso5.fldCountyR.ToUpper() == ValueToCheckCounty )
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Same steps against fldTenTen, gated by its own tab flag.
        /// </summary>
        public static void ListOnTabTenTen(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnTenTenTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldTenTen.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Grid-tab search, which matches records on the first four characters of their grid.
        /// </summary>
        public static void ListOnTabGrid(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnGridTab)
            {
                // Inputs shorter than four characters are ignored entirely: 'FN3' lists nothing
                // and leaves the previous results in place.
                if (ValueToCheck.Length > 3)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    // Always cut to four characters, so a six-character entry such as 'fn31pr'
                    // searches as 'FN31' and lists every FN31 square, whatever follows.
                    ValueToCheck = ValueToCheck.Substring(0, 4);
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        string GridToCheck = qso5.fldGridR.ToUpper();
                        // Since ValueToCheck is always four long here, this skips records whose
                        // grid has fewer than four characters and keeps Substring from throwing on
                        // them.
                        if (GridToCheck.Length >= ValueToCheck.Length)  // Allows searches for four and six digit grids
                        {
                            // Prefix test: 'FN31' matches records holding 'FN31', 'fn31pr' or
                            // 'FN31AB', but not 'XFN31'.
                            if ((GridToCheck.Substring(0, ValueToCheck.Length) == ValueToCheck))
                            {
                                QSOListTemp.QSOlistTemp.Add(qso5);
                            }
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Continent-tab search, using the same whole-value, case-insensitive comparison against
        /// fldContinent.
        /// </summary>
        public static void ListOnTabContinent(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnContinentTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldContinent.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Zones are compared as text, not numbers, so '5' and '05' are different values here.
        /// </summary>
        public static void ListOnTabCQZone(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnCQZoneTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldCQZone.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// ITU zone, compared as text in the same way as the CQ zone.
        /// </summary>
        public static void ListOnTabITUZone(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnITUZoneTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldITUZone.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// IARU zone, compared as whole text after uppercasing, like the other zone searches.
        /// </summary>
        public static void ListOnTabIARUZone(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnIARUZoneTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldIARUZone.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// IOTA reference must match the stored field in full; a partial reference lists nothing.
        /// </summary>
        public static void ListOnTabIOTA(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnIOTATab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldIOTA.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Lighthouse field, matched as a whole value, case-insensitively.
        /// </summary>
        public static void ListOnTabLighthouse(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnLighthouseTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldLightHouse.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// Whole-value match on the stored prefix field, not a prefix of the call: 'W' does not
        /// list records whose prefix is 'W1'.
        /// </summary>
        public static void ListOnTabPrefix(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnPrefixTab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldPrefix.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }

        /// <summary>
        /// ListOnTabOther1 through ListOnTabOther8 repeat the same steps, each against its own
        /// fldOther field and its own settings flag; a change to the pattern has to be made in all
        /// eight.
        /// </summary>
        public static void ListOnTabOther1(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther1Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther1.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther2(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther2Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther2.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther3(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther3Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther3.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther4(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther4Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther4.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther5(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther5Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther5.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther6(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther6Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther6.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther7(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther7Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther7.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }
        public static void ListOnTabOther8(string ValueToCheck, ListView l)
        {
            if (Variables.ListPreviousMatchesOnOther8Tab)
            {
                if (ValueToCheck.Length > 0)
                {
                    // BEFORE PERFORMING SEARCH
                    ValueToCheck = ValueToCheck.ToUpper();
                    QSOListTemp.QSOlistTemp.Clear();
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

                    // IMMEDIATE LIST
                    foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
                    {
                        if (qso5.fldOther8.ToUpper() == ValueToCheck)
                        {
                            QSOListTemp.QSOlistTemp.Add(qso5);
                        }
                    }
                    // END IMMEDIATE LIST    Prime the List
                    MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
                }
            }
        }


        /// <summary>
        /// Returns OK unless the temp list holds exactly QuestionListingAmount entries, in which
        /// case it beeps and asks with OK and Cancel; with 499 or 501 matches it returns OK without
        /// asking. The caller decides what Cancel means, since nothing here stops a search.
        /// </summary>
        public static DialogResult ContinueListing()
        {
            DialogResult Response = DialogResult.OK;
            if (QSOListTemp.QSOlistTemp.Count == QuestionListingAmount)
            {
                SystemSounds.Beep.Play();
                Response = MessageBox.Show("You have already matched " + QuestionListingAmount.ToString() + " items.  Do you wish to continue?\r\n\r\nYou can turn the search on tab setting for this field off by clicking Settings > List Matches for These Fields With Tab.", "Continue Search?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            }
            return Response;
        }

        /// <summary>
        /// Rebuilds the search list from the ListView's selected rows: each row's first column is
        /// parsed as a primary key, the record with that key is looked up in the log, and its key
        /// and list position are stored.
        /// </summary>
        public static void PopulateSearchKeyList(ListView listView1)
        {
            SearchList.Searchlist.Clear();
            // Read here only for its Count, which the early exit at the bottom of the loop
            // compares against.
            ListView.SelectedIndexCollection QSOsSelected = listView1.SelectedIndices;
            VariablesQSORecord qso;

            string rec = "";
            for (int ctr = 0; ctr < listView1.Items.Count; ctr++)
            {
                if (listView1.Items[ctr].Selected == true)
                {
                    // SubItems[0] is the item's own text, the first column, which must hold the
                    // record's primary key.
                    rec = listView1.Items[ctr].SubItems[0].Text;

                    // int.Parse throws FormatException if that column is not a whole number.
                    int qRecordPKey = int.Parse(rec);

                    // Find returns the first record with this key or null; IndexOf then gives its
                    // position, or -1 when Find returned null, so selected rows whose key is not
                    // in the log are skipped.
                    qso = QSOList.QSOlist.Find(c => c.fldPrimaryKey == qRecordPKey);

                    int findValue = QSOList.QSOlist.IndexOf(qso);

                    if (findValue > -1)
                    {
                        VariablesSearchList qsoRecordInSearchList = new VariablesSearchList();
                        qsoRecordInSearchList.PrimaryKey = qRecordPKey;
                        // QSORecord holds an index into QSOList.QSOlist, not a key, so it only
                        // points at the right record while that list is not reordered or edited.
                        qsoRecordInSearchList.QSORecord = findValue;
                        SearchList.Searchlist.Add(qsoRecordInSearchList);
                    }
                }

                // SPEED UP - produce records selected only.
                if (SearchList.Searchlist.Count == QSOsSelected.Count)
                {
                    // Stops once as many entries as selected rows are stored. If a selected key is
                    // missing from the log the counts never meet and the loop runs to the end;
                    // with nothing selected it returns on the first row, leaving the list empty.
                    return;
                }
            }
        }

        public static void PopulateSearchKeyListForWholeLog()
        {
            // Stores every record in log order with its key and position, so
            // Searchlist[i].QSORecord equals i.
            SearchList.Searchlist.Clear();

            for (int ctr = 0; ctr < QSOList.QSOlist.Count; ctr++)
            {
                VariablesSearchList qsoRecordInSearchList = new VariablesSearchList();
                qsoRecordInSearchList.PrimaryKey = QSOList.QSOlist[ctr].fldPrimaryKey;
                qsoRecordInSearchList.QSORecord = ctr;
                SearchList.Searchlist.Add(qsoRecordInSearchList);
            }
        }

        /// <summary>
        /// Keeps records whose primary key lies in the inclusive range fromRec to toRec, in log
        /// order whatever order the keys appear in; for 10 and 20 both keys 10 and 20 are included,
        /// and fromRec greater than toRec gives an empty list.
        /// </summary>
        public static void PopulateSearchKeyListFromTo(int fromRec, int toRec)
        {
            SearchList.Searchlist.Clear();
            for (int ctr = 0; ctr < QSOList.QSOlist.Count; ctr++)
            {
                VariablesSearchList qsoRecordInSearchList = new VariablesSearchList();
                if (QSOList.QSOlist[ctr].fldPrimaryKey >= fromRec)
                {
                    if (QSOList.QSOlist[ctr].fldPrimaryKey <= toRec)
                    {
                        qsoRecordInSearchList.PrimaryKey = QSOList.QSOlist[ctr].fldPrimaryKey;
                        qsoRecordInSearchList.QSORecord = ctr;
                        SearchList.Searchlist.Add(qsoRecordInSearchList);
                    }
                }
            }
        }

        public static bool CheckForSequencePrimaryKeyAndQSOListCount()
        {
            // Returns true only when the last record's primary key equals the record count. With
            // keys 1..N in order that holds, so a key can then double as a position. An empty log
            // has no keys out of sequence.
            if (QSOList.QSOlist.Count == 0 || QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldPrimaryKey == QSOList.QSOlist.Count)
            {
                return true;
            }
            else
            {
                // The test reads only the last record's key; keys earlier in the list are not
                // examined before the user is asked to reset and the caller gets false.
                MessageBox.Show("To perform this function, please first reset your primary key by clicking File > Reset Counter and entering your highest record number value.", "Please Reset Primary Keys", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        // *****************************************************
        // THIS SEARCH SECTION IS A NEAR EXACT RUBY PORT
        // USING A BINARY SEARCH ALGORITM TO SEARCH A SORTED LIST
        // OF ELEMENTS.  The section at the bottom of the 
        // FindSortedList routine is not part of this ruby port.
        // It's used to instantly search the current call.
        // *****************************************************

        // ##################################
        // Master Sorted List Array Search
        // ##################################
        public static void FindSortedList(string q, List<string> qArray, ref int SearchNumber, ref byte SearchComplete)
        {
            // SearchComplete reports the outcome: 0 while searching, 1 when q was found at
            // SearchNumber, 2 when the search stopped without an exact hit, with SearchNumber then
            // the position from FindExactInsertIndex, which can still be the index of an equal
            // element.
            SearchComplete = 0;
            SearchNumber = 0;
            if (q.Length == 0)   // If there is nothing to search, exit search.
            {
                // Empty q gives SearchComplete 2 and SearchNumber 0, the same values as an empty
                // list or a query that belongs at the front, so callers cannot tell these apart by
                // the results alone.
                SearchComplete = 2;
                SearchNumber = 0;
                return;
            }
            int l;   // Lowest search number
            int h;   // Highest search number

            l = 0;
            // h starts at Count, one past the last index, so the midpoint can reach Count once l
            // climbs past the last element; the range check below catches that before any
            // indexing.
            h = qArray.Count;
            SearchComplete = 0;

            if (qArray.Count == 0)
            {
                SearchComplete = 2;
                SearchNumber = 0;
                return;
            }

            // *************** Binary Search Routine ******************
            while (SearchComplete == 0)
            {
                // (l + h) / 2 is always a whole or half number, so rounding to one decimal leaves
                // it unchanged and the int cast truncates: l=2, h=5 gives 3.5, then 3. With l=0
                // and h=-1 it gives -0.5, cast to 0.
                SearchNumber = (int)Math.Round((l + (double)h) / 2d, 1);
                // Must run before any qArray[SearchNumber] access, since SearchNumber equals Count
                // when q is above every element: with the single element 'AA' and q 'BB', the
                // first probe raises l to 1, then l=1, h=1 gives midpoint 1.
                if (SearchNumber < 0 || SearchNumber == qArray.Count || SearchNumber > qArray.Count)   // Handles the Problem Child!
                {
                    SearchComplete = 2;
                    SearchNumber = FindExactInsertIndex(q, qArray, SearchNumber);
                    return;
                }

                // l above h means the bracket closed without an exact hit; the midpoint is handed
                // to FindExactInsertIndex, which walks from it to the exact insert position.
                if (l > h || h < 0)           // Range exhausted, ready to stop search
                {
                    SearchNumber = FindExactInsertIndex(q, qArray, SearchNumber);
                    SearchComplete = 2;
                    return;
                }
                else if (qArray[SearchNumber] == null || qArray[SearchNumber].Length == 0)
                {
                    // Null or empty entries are stepped over by raising l past them without
                    // comparing, as if q ranked above them.
                    l = SearchNumber + 1;
                }
                else
                {
                    // Both sides are uppercased and compared with the culture-sensitive
                    // String.CompareTo, so qArray must be sorted ascending under that same
                    // comparison for the halving to land correctly. Among equal entries, whichever
                    // one is probed first is reported.
                    int diff = q.ToUpper().CompareTo(qArray[SearchNumber].ToUpper());
                    if (diff == 0)
                        SearchComplete = 1;
                    else if (diff < 0)
                        h = SearchNumber - 1;
                    else
                        l = SearchNumber + 1;
                }
            }
        }
        /// <summary>
        /// Turns a midpoint left by FindSortedList into the exact position of q: the index of an
        /// equal element, or the index where q would be inserted to keep qArray sorted. qArray must
        /// not be empty, which FindSortedList checks before calling.
        /// </summary>
        private static int FindExactInsertIndex(string q, List<string> qArray, int SearchNumber)
        {
            // q is uppercased once here and each element per comparison, matching the ordering
            // FindSortedList used.
            q = q.ToUpper();
            // *********** Handle Exceptions ***********

            if (SearchNumber < 0)
            {
                SearchNumber = 0;
            }
            // SearchNumber arrives as Count when q is above every element; clamping to the last
            // index lets the comparison below run, and the upward scan then returns Count.
            if (SearchNumber > qArray.Count - 1)
            {
                SearchNumber = qArray.Count - 1;
            }

            // This first comparison picks the direction: equal returns at once, greater scans up,
            // less scans down.
            int diff = q.CompareTo(qArray[SearchNumber].ToUpper());
            if (diff == 0)
            {
                return SearchNumber;    // Values match.  Return current search number.
            }
            else if (diff > 0)
            {
                // Scans upward for the first element that CompareTo ranks equal or -1 against q
                // and returns that index, or Count to append. Example: ['AA','CC','EE'], q 'DD',
                // start 1: CC gives 1, EE gives -1, result 2.
                for (int ctr = SearchNumber; ctr < qArray.Count; ctr++)
                {
                    diff = q.ToUpper().CompareTo(qArray[ctr].ToUpper());
                    if (diff == 0 || diff == -1)
                    {
                        return ctr;
                    }
                }
                return qArray.Count;
            }
            else if (diff < 0)
            {
                // Scans downward for the first element that is equal or ranked 1 against q and
                // returns the slot just after it, or 0 to insert at the front. Example:
                // ['AA','CC','EE'], q 'BB', start 1: CC gives -1, AA gives 1, result 1.
                for (int ctr = SearchNumber; ctr > -1; ctr--)
                {
                    diff = q.ToUpper().CompareTo(qArray[ctr].ToUpper());
                    if (diff == 0 || diff == 1)
                    {
                        return ctr + 1;
                    }
                }
                return 0;
            }
            // Should never reach here.
            return 0;
        }
        // ***********************
        // End Numeric
        // ***********************
        public static void ListQSOsWithUnconfirmedCountries(ListView l, Label lblDialogue)
        {
            // With no alert criteria chosen the method only beeps and asks for one; the temp list
            // and view keep their previous contents.
            if (Variables.NewAlertSetting == 0)
            {
                lblDialogue.Text = "Please first click Settings > New Contact && QSL Alert Options and then select a filtering criteria.";
                SystemSounds.Beep.Play();
                return;
            }
            QSOListTemp.QSOlistTemp.Clear();
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

            // IMMEDIATE LIST  ***********
            foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
            {
                // Only records not marked 'Y' and having a country are candidates; fldQSLR must be
                // exactly 'Y', so a lowercase 'y' counts as unconfirmed here.
                if (qso5.fldQSLR != "Y" && qso5.fldCountryWorked.Length > 0)
                {
                    // Each candidate costs up to two linear Find scans of the whole log, so the
                    // pass grows with the square of the log size; a 10,000-record log can mean up
                    // to 20,000 record tests per candidate.
                    if (CheckForCountryUnconfirmedStatus(qso5.fldCountryWorked, qso5.fldBand, qso5.fldMode) == 0)
                    {
                        QSOListTemp.QSOlistTemp.Add(qso5);
                        // If no record is ever added, this text is never set, and ' Search
                        // complete!' below is appended to whatever the label held before.
                        lblDialogue.Text = "Searching for QSOs with unconfirmed countries based on your Settings > New Contact && QSL Alert selection.  Found " + QSOListTemp.QSOlistTemp.Count.ToString() + ".";
                        // Application.DoEvents processes pending window messages so the running
                        // count repaints during a long scan; other UI events also run here before
                        // the loop continues.
                        Application.DoEvents();
                    }
                }
            }
            // END IMMEDIATE LIST   **********
            lblDialogue.Text += " Search complete!";
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }
        /// <summary>
        /// NewAlertSetting picks what a matching record must share with this one: 1 country only, 2
        /// country and band, 3 country and mode, 4 all three; any other value skips every branch
        /// and returns 1. The listing passes the record's own country and band, so for settings 1
        /// and 2 that record itself satisfies the first Find, and the answer rests on whether some
        /// matching record is confirmed.
        /// </summary>
        static int CheckForCountryUnconfirmedStatus(string value, string Band, string Mode)  // Returns 0 if not found or not confirmed, 1 if found and confirmed.
        {
            string valueToCheck = value.ToUpper();

            if (Variables.NewAlertSetting == 4)       // Search, band and mode.
            {
                // Country is compared case-insensitively, band must be the exact same string, and
                // modes match when PH_CWorDig returns equal values for both.
                if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 3)   // Search and mode.
            {
                if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 2)   // Search and band.
            {
                if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && c.fldBand == Band) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && c.fldBand == Band && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 1)   // Search only.
            {
                if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldCountryWorked.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }
            return 1;
        }

        public static void ListQSOsWithUnconfirmedStates(ListView l, Label lblDialogue)
        {
            if (Variables.NewAlertSetting == 0)
            {
                lblDialogue.Text = "Please first click Settings > New Contact && QSL Alert Options and then select a filtering criteria.";
                SystemSounds.Beep.Play();
                return;
            }

            QSOListTemp.QSOlistTemp.Clear();
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List *********************

            // IMMEDIATE LIST  ***********
            foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
            {
                // Candidates need an unconfirmed QSL, a two-character state, a country field of
                // exactly 'USA', compared case-sensitively, and a result of 1 from
                // BandSectionStateLookup.CheckIfStateOrProvince.
                if (qso5.fldQSLR != "Y" && qso5.fldState.Length == 2 && qso5.fldCountryWorked == "USA" && BandSectionStateLookup.CheckIfStateOrProvince(qso5.fldState, false) == 1)
                {
                    // Called with the record's own state and band, so for settings 1 and 2 the
                    // record itself satisfies the first Find and only the confirmed test decides.
                    if (CheckForStateUnconfirmedStatus(qso5.fldState, qso5.fldBand, qso5.fldMode) == 0)
                    {
                        QSOListTemp.QSOlistTemp.Add(qso5);
                        lblDialogue.Text = "Searching for QSOs with unconfirmed states based on your Settings > New Contact && QSL Alert selection.  Found " + QSOListTemp.QSOlistTemp.Count.ToString() + ".";
                        Application.DoEvents();

                    }
                }
            }
            // END IMMEDIATE LIST   **********
            lblDialogue.Text += " Search complete!";
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }
        /// <summary>
        /// Mirrors CheckForCountryUnconfirmedStatus on fldState. Records are matched on state text
        /// alone with no country test, so a record from another country carrying the same two
        /// letters counts toward both found and confirmed.
        /// </summary>
        static int CheckForStateUnconfirmedStatus(string value, string Band, string Mode)  // Returns 0 if not found or not confirmed, 1 if found and confirmed.
        {
            string valueToCheck = value.ToUpper();

            if (Variables.NewAlertSetting == 4)       // Search, band and mode.
            {
                if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 3)   // Search and mode.
            {
                if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 2)   // Search and band.
            {
                if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && c.fldBand == Band) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && c.fldBand == Band && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 1)   // Search only.
            {
                if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }
            return 1;
        }

        /// <summary>
        /// Digit6 picks four- or six-character grid squares: records with shorter grids are
        /// skipped, and longer ones are cut to that length before the check, so 'FN31PR' is checked
        /// as 'FN31' by default and as 'FN31PR' with Digit6.
        /// </summary>
        public static void ListQSOsWithUnconfirmedGrids(ListView l, Label lblDialogue, bool Digit6 = false)
        {
            if (Variables.NewAlertSetting == 0)
            {
                lblDialogue.Text = "Please first click Settings > New Contact && QSL Alert Options and then select a filtering criteria.";
                SystemSounds.Beep.Play();
                return;
            }

            QSOListTemp.QSOlistTemp.Clear();
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);   // Empty List

            // IMMEDIATE LIST  ***********
            foreach (VariablesQSORecord qso5 in QSOList.QSOlist)
            {
                if (qso5.fldQSLR != "Y" && qso5.fldGridR.Length > 0 && (Digit6 && qso5.fldGridR.Length > 5 || !Digit6 && qso5.fldGridR.Length > 3))
                {
                    string valueToCheck = qso5.fldGridR;
                    if (!Digit6)
                    {
                        valueToCheck = valueToCheck.Substring(0, 4);
                    }
                    else
                    {
                        valueToCheck = valueToCheck.Substring(0, 6);
                    }

                    // The cut grid is what gets checked, so with Digit6 off a record counts as
                    // confirmed when any confirmed record's grid contains its first four
                    // characters.
                    if (CheckForGridUnconfirmedStatus(valueToCheck, qso5.fldBand, qso5.fldMode) == 0)
                    {
                        QSOListTemp.QSOlistTemp.Add(qso5);
                        lblDialogue.Text = "Searching for QSOs with unconfirmed grids based on your Settings > New Contact && QSL Alert selection.  Found " + QSOListTemp.QSOlistTemp.Count.ToString() + ".";
                        Application.DoEvents();
                    }
                }
            }
            // END IMMEDIATE LIST   **********
            lblDialogue.Text += " Search complete!";
            MainWorker.ListCallsInTempList(l, QSOListTemp.QSOlistTemp.Count);
        }
        /// <summary>
        /// Unlike the country and state checks, a grid matches when the record's uppercased grid
        /// contains valueToCheck anywhere, not only at the start: 'FN31' is found in 'FN31PR', and
        /// also in longer grid text where those four characters appear later.
        /// </summary>
        static int CheckForGridUnconfirmedStatus(string value, string Band, string Mode)  // Returns 0 if not found or not confirmed, 1 if found and confirmed.
        {
            string valueToCheck = value.ToUpper();
            if (Variables.NewAlertSetting == 4)       // Search, band and mode.
            {
                // Setting 4 adds the exact band string and equal PH_CWorDig values for both modes
                // to the containment test.
                if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && c.fldBand == Band && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 3)   // Search and mode.
            {
                if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Mode) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 2)   // Search and band.
            {
                if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && c.fldBand == Band) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && c.fldBand == Band && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }

            else if (Variables.NewAlertSetting == 1)   // Search only.
            {
                // Setting 1 uses containment alone, so any record on any band or mode whose grid
                // holds the value counts.
                if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck)) == null)
                {
                    return 0;   // Not found
                }
                else if (QSOList.QSOlist.Find(c => c.fldGridR.ToUpper().Contains(valueToCheck) && c.fldQSLR == "Y") == null)
                {
                    return 0;   // Not confirmed
                }
            }
            // Reached when the chosen criteria find a confirmed record, or when NewAlertSetting is
            // outside 1 to 4.
            return 1;
        }


    }
}
