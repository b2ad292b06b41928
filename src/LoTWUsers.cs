/*
 * Keeps an in-memory list of LoTW users, each holding a call and a last-upload date, read from a
 * comma-separated file in the shared user folder. DownloadLoTWUsersList2 fetches that file, using
 * an address that a website-stored setting can override, and then loads it. OpenLoTWUserFile2
 * loads the file and offers a download when it is missing. CheckIfInList and
 * LoTWUserCallFieldString look calls up in the list, each gated by its own enable flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    class LoTWUsers
    {
        public class LoTWUserDetail
        {
            public string fldCall;
            public string fldDate;
        }

        /// <summary>
        /// This list is replaced by a new, call-sorted list on each load. Lookups use exact,
        /// case-sensitive matches on fldCall.
        /// </summary>
        public static List<LoTWUserDetail> LoTWUsersList = new List<LoTWUserDetail>();

        public static bool LoTWUsersListEnabled = false;

        public static bool LoTWUsersCallTabEnabled = false;

        public static void DownloadLoTWUsersList()
        {
            DownloadLoTWUsersList2(true);
        }

        public static void DownloadLoTWUsersList2(bool showMessage = true)
        {
            try
            {
                string qLink = @"https://lotw.arrl.org/lotw-user-activity.csv";

                // The default address is used unless stored website settings exist and supply a
                // LOTWUSERLINK2 value.
                MainWorker.RetrieveWebsiteStoredSettings(true);
                if (MainWorker.WebsiteStoredSettings.Length > 0) qLink = MainWorker.RetrieveWebsiteSettingsFunction("LOTWUSERLINK2", qLink);

                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    // The download overwrites the file at the same path that OpenLoTWUserFile2 and
                    // CheckIfFileExists read.
                    client.DownloadFile(qLink, MainWorker.userPathShared + "\\LoTW_Users2.txt");
                }
                if (showMessage) MessageBox.Show("Success!  The LoTW user file has been successfully downloaded.", "LoTW User File Successfully Downloaded!");
                OpenLoTWUserFile2();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Downloading LoTW User File");
            }
        }

        public static void OpenLoTWUserFile()
        {
            OpenLoTWUserFile2();
        }

        public static void OpenLoTWUserFile2()
        {
            try
            {

                string qLoTWUsersFile = MainWorker.userPathShared + "\\LoTW_Users2.txt";
                if (ApplicationPath.FileExists(qLoTWUsersFile))
                {
                    // Because the list is cleared before reading, a load that fails partway leaves
                    // only the rows read so far.
                    if (LoTWUsersList != null) LoTWUsersList.Clear();
                    List<string> storedDataString = FileFunctions.ReadAsciiFile(qLoTWUsersFile, true);


                    for (int i = 0; i < storedDataString.Count; ++i)
                    {
                        // Only the first two comma fields are kept. A line with fewer than two
                        // fields throws, which ends the load through the catch below.
                        string[] myStrings = storedDataString[i].Split(',');

                        LoTWUserDetail locLoTWUser = new LoTWUserDetail();
                        locLoTWUser.fldCall = myStrings[0];
                        locLoTWUser.fldDate = myStrings[1];
                        LoTWUsersList.Add(locLoTWUser);
                    }

                    LoTWUsersList = LoTWUsersList.OrderBy(x => x.fldCall).ToList();
                }
                else
                {
                    var result = MessageBox.Show("Unable to locate " + qLoTWUsersFile + ".\r\n\r\nARRL's new data source is used with AC Log version 6.0 and later.  Would you like to download ARRL's LoTW User list now?", "ARRL's LoTW User File Not Found", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        DownloadLoTWUsersList2();
                        OpenLoTWUserFile2();
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Unable to open LoTW_Users2.txt", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
        }

        public static bool CheckIfFileExists()
        {
            return ApplicationPath.FileExists(MainWorker.userPathShared + "\\LoTW_Users2.txt");
        }

        public static bool CheckIfInList(string call)
        {
            try
            {
                if (LoTWUsersListEnabled && LoTWUsersList != null && LoTWUsersList.Count > 0)
                {
                    int lotwsearchindex;
                    lotwsearchindex = LoTWUsersList.FindIndex(a => a.fldCall == call);
                    if (lotwsearchindex > -1)
                    {
                        // A call counts only if its last upload is later than two years before
                        // now. A date that fails to parse is set to DateTime.MinValue by TryParse,
                        // so it returns false.
                        DateTime twoyearcheck = DateTime.Now.AddYears(-2);
                        DateTime lastuploadcheck = twoyearcheck;
                        DateTime.TryParse(LoTWUsersList[lotwsearchindex].fldDate, out lastuploadcheck);
                        if (DateTime.Compare(twoyearcheck, lastuploadcheck) < 0) return true;
                    }
                }

                return false;
            }
            catch { return false; }

        }

        /// <summary>
        /// The note is written only when LoTWUsersCallTabEnabled is set, a flag separate from the
        /// one CheckIfInList uses. Any exception is swallowed and the label left as it is.
        /// </summary>
        public static void LoTWUserCallFieldString(string Call, Label lDialogue)
        {
            try
            {
                if (LoTWUsersCallTabEnabled && LoTWUsersList != null && LoTWUsersList.Count > 0)
                {
                    int lotwsearchindex;
                    lotwsearchindex = LoTWUsersList.FindIndex(a => a.fldCall == Call);
                    if (lotwsearchindex > -1)
                    {
                        // The label's previous text is kept after the LoTW note when it contains a
                        // watch-list entry; a note already there for this call is replaced.
                        if (lDialogue.Text.IndexOf("Watch List") == -1) lDialogue.Text = ""; //don't want this to clear if it contains watch listed stations
                        string lotwNote = Call + " LoTW user!   Last upload: " + LoTWUsersList[lotwsearchindex].fldDate + "   ";
                        lDialogue.Text = lotwNote + lDialogue.Text.Replace(lotwNote, "");
                    }
                }
            }
            catch {  }
        }        
    }
}
