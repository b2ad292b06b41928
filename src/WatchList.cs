/*
 * Keeps a watch list of callsigns and descriptions in a static in-memory list. The list is loaded
 * from and saved to WatchList.txt in the user settings folder as quoted, comma-separated lines.
 * Opening the file replaces the list with its contents, or seeds default entries and writes the
 * file when it does not exist. Add, remove and search match callsigns by exact, case-sensitive
 * comparison, and adding a callsign already present only replaces its description. Changes stay in
 * memory until SaveWatchListItems writes the whole list back.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ZalleDor
{
    class WatchList
    {
        public static bool ShowWatchListFormOnDXSpot = true;
        public static bool ShowWatchListFormOnCallTab = true;
        public static byte WatchListAudioAlert = 2;
        public static byte WatchListCallTabAudioAlert = 0;
        public static int WatchListFoundDuration = 30;

        public class WatchListRecords
        {
            /// <summary>
            /// Shared by every method in this class; the list stays in insertion order.
            /// </summary>
            public static List<VariablesWatchListRecords> WatchlistRecords = new List<VariablesWatchListRecords>();
        }

        public class VariablesWatchListRecords
        {
            public string Call;
            public string Description;
        }
        public static void OpenWatchListFile()
        {
            string watchListFile = MainWorker.userPathSettings + @"\WatchList.txt";

            try
            {
                // Clearing first makes a reopen replace the list instead of appending to it.
                WatchList.WatchListRecords.WatchlistRecords.Clear();

                if (ApplicationPath.FileExists(watchListFile))
                {
                    foreach (string l in FileFunctions.ReadAsciiFile(watchListFile, true))
                    {
                        VariablesWatchListRecords w = new VariablesWatchListRecords();
                        var data = StringFunctions.ParseCommaDelimitedData(l);
                        // Lines are added as read, so a file holding the same callsign twice
                        // yields two records.
                        w.Call = data[0];
                        // A line with only the call keeps it with an empty description.
                        w.Description = data.Count > 1 ? data[1] : "";
                        WatchList.WatchListRecords.WatchlistRecords.Add(w);
                    }
                }
                else
                {
                    // A missing file is seeded through AddWatchListItem, which skips duplicates.
                    AddWatchListItem("N0CALL", "N0CALL, Pat, helped write this software!  Please say hi!");
                    AddWatchListItem("N1CALL", "N1CALL, Lee, helped write this software!  Please say hi!");
                    AddWatchListItem("N2CALL", "N2CALL, Robin, wrote this software!  Please say hi!");

                    // Saving right away creates the file, so the next open reads it instead of
                    // seeding again.
                    SaveWatchListItems();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Error Opening Watch List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Remove an item from the watchlist
        /// </summary>
        public static void RemoveWatchListItem(string Callsign)
        {
            VariablesWatchListRecords r = new VariablesWatchListRecords();

            // Only the first matching record is removed, and nothing happens when the callsign is
            // absent.
            r = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);

            if (r != null)
            {
                WatchListRecords.WatchlistRecords.Remove(r);
            }
        }

        /// <summary>
        /// Search the Watch List for the callsign
        /// </summary>
        public static string SearchWatchList(string Callsign)
        {
            VariablesWatchListRecords r = new VariablesWatchListRecords();

            // An empty return means either no match or a record whose description is empty;
            // SearchWatchListBool tells these apart.
            r = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);

            if (r != null)
            {
                return r.Description;
            }

            return "";
        }

        /// <summary>
        /// Search the watch list for the callsign, returns true if found, else false
        /// </summary>
        public static bool SearchWatchListBool(string Callsign)
        {
            VariablesWatchListRecords r = new VariablesWatchListRecords();

            try
            {
                r = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);

                if (r != null)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Add an item to the watchlist
        /// </summary>
        public static void AddWatchListItem(String Callsign, String Description)
        {
            try
            {
                // A match on an existing callsign overwrites its description and returns, so this
                // path never adds a duplicate.
                for (int ctr = 0; ctr < WatchListRecords.WatchlistRecords.Count; ctr++)
                {
                    if (Callsign == WatchListRecords.WatchlistRecords[ctr].Call)
                    {
                        WatchListRecords.WatchlistRecords[ctr].Description = Description;
                        return;
                    }
                }

                VariablesWatchListRecords r = new VariablesWatchListRecords();

                r.Call = Callsign;
                r.Description = Description;

                // New callsigns go to the end of the list.
                WatchListRecords.WatchlistRecords.Add(r);
                var watchList = WatchListRecords.WatchlistRecords.OrderBy(x => x.Call);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public static void ClearAllWatchListItems()
        {
            // Nothing is cleared unless the user answers Yes.
            if (MessageBox.Show(@"Are you sure that you want to delete all Watch List items?", @"Are you sure?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The list is reset to two default entries in memory only; the file keeps its old
                // contents until SaveWatchListItems runs.
                WatchListRecords.WatchlistRecords.Clear();
                AddWatchListItem("N0CALL", "N0CALL, Pat, helped write this software!  Please say hi!");
                AddWatchListItem("N2CALL", "N2CALL, Robin, wrote this software!  Please say hi!");
            }
        }

        public static void SaveWatchListItems()
        {
            var slData = new StringBuilder();

            slData.Append("");

            for (int ctr = 0; ctr < WatchListRecords.WatchlistRecords.Count; ctr++)
            {
                // Each record becomes one CRLF-terminated line with both fields in double quotes;
                // for example, call N0CALL with description Hi is written as "N0CALL","Hi".
                slData.Append("\"" + WatchListRecords.WatchlistRecords[ctr].Call + "\"," + "\"" + WatchListRecords.WatchlistRecords[ctr].Description + "\"\r\n");
            }

            string slFile = MainWorker.userPathSettings + @"\WatchList.txt";
            FileFunctions.WriteAsciiFile(slData.ToString(), slFile, true);
        }
    }
}
