/*
 * Reads a comma-delimited county file into parallel arrays, splitting each line's first field into
 * a two-character state and a county name. It also builds a per-state index of where each state's
 * run of counties starts and how many it holds. This index assumes all lines for one state are
 * adjacent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace ZalleDor
{
    class CountyList
    {
        public static int countyCounter = 0;
        /// <summary>
        /// Parallel arrays share one position per county; a file longer than 3500 lines throws, and
        /// the error is reported.
        /// </summary>
        public static String[] CStateCountyCombind = new String[3500];
        public static String[] CState = new String[3500];
        public static String[] CCounty = new String[3500];
        /// <summary>
        /// Index of the last state group, so the number of groups is this value plus one; -1 means
        /// none.
        /// </summary>
        public static int CStateTrackCount = -1;
        public static String[] CStateTrackAbbr = new String[60];
        public static int[] CStateStart = new int[60];
        public static int[] CStateCount = new int[60];

        static public void OpenCountyListFile(String filePath)
        {
            // Counters are reset so a reload writes from position zero; entries past the new count
            // keep their old values.
            countyCounter = 0;
            CStateTrackCount = -1;

            try
            {
                List<string> inputList = FileFunctions.ReadAsciiFile(filePath, true);

                Int32 thisStateCounter = 0;

                foreach (string s in inputList)
                {
                    List<String> subList = StringFunctions.ParseCommaDelimitedData(s);

                    CStateCountyCombind[countyCounter] = subList[0];
                    // A field such as "ABxyz" gives state "AB" and county "xyz"; a field shorter
                    // than two characters throws.
                    CState[countyCounter] = subList[0].Substring(0, 2);
                    CCounty[countyCounter] = subList[0].Substring(2);

                    // A new group starts whenever the state differs from the line before, e.g. AA,
                    // AA, BB gives AA start 0 count 2 and BB start 2 count 1.
                    if (countyCounter == 0 || CState[countyCounter] != CState[countyCounter - 1])
                    {
                        thisStateCounter = 0;
                        ++CStateTrackCount;
                        CStateTrackAbbr[CStateTrackCount] = CState[countyCounter];
                        CStateStart[CStateTrackCount] = countyCounter;
                    }

                    ++thisStateCounter;
                    // The count is rewritten on every line, so it always holds the total so far
                    // for the current group.
                    CStateCount[CStateTrackCount] = thisStateCounter;
                    ++countyCounter;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading the county list.\r\n\r\n" + ex.Message + "\r\n\r\n" + filePath, "Error Loading County List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
