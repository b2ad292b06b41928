/*
 * Drives the main window and the duplicate check through public and private members, then checks
 * the shared contact list, the log file and the labels the program writes to. The first test fills
 * the entry fields and runs the call field's leave handler so country and zone are filled in. It
 * then logs the contact and waits for the background save before it reads the file back. The
 * second test gives the pre-log check a prepared list and changes only the duplicate setting, band
 * and mode between calls. Both set static program state that later tests see, and the shared xUnit
 * collection keeps them from running alongside other tests in it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    [Collection("Program")]
    public class LoggingTests
    {
        /// <summary>
        /// Reads a private instance field of the window by reflection. A wrong name gives a null
        /// FieldInfo and so a NullReferenceException, and a wrong type gives an
        /// InvalidCastException.
        /// </summary>
        private static T Field<T>(Form1 f, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        [Fact]
        public void ContactTypedIntoTheEntryFieldsIsListedAndStored()
        {
            StartTests.FreshProfile();
            Form1 f = StartTests.NewWindow();
            // The user's own call and position are statics the entry steps read, so they are set
            // after the fresh profile and before any entry.
            Variables.userCall = "W1AW";
            Variables.userLatitude = 41.71;
            Variables.userLongitude = 72.73;
            QSOList.QSOlist.Clear();

            Field<TextBox>(f, "txtEntryCall").Text = "JA1XYZ";
            // Focus is moved to another field before the leave handler runs, as happens when the
            // user tabs out of the call field.
            f.ActiveControl = Field<TextBox>(f, "txtEntryDate");
            f.txtEntryCall_Leave(f, EventArgs.Empty);
            Field<TextBox>(f, "txtEntryRSTS").Text = "599";
            f.LogTheContact();

            BackgroundWorker saver = Field<BackgroundWorker>(f, "backgroundWorker1");
            // The check on a save still running waits only until the save has ended: its end
            // comes as a window message, which the wait handles (a window it opens is closed).
            Stopwatch waited = Stopwatch.StartNew();
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // The open windows are copied to a list before any is closed, because closing one
                // changes Application.OpenForms while it is being enumerated.
                closer.Tick += delegate { foreach (Form w in Application.OpenForms.Cast<Form>().Where(w => !(w is Form1)).ToList()) { w.Close(); } };
                closer.Start();
                Assert.False(MainWorker.CheckStatusOfSavingThread(saver, Field<Label>(f, "lblDialogue")));
            }
            // A ten-second bound shows that the check returned after the save ended and did not
            // hang.
            Assert.True(waited.ElapsedMilliseconds < 10000, waited.ElapsedMilliseconds + " ms");
            // The file timer may reload the list from the file while it is being saved, so the
            // wait lasts until the contact is both saved and listed.
            for (int i = 0; i < 400 && (saver.IsBusy || !QSOList.QSOlist.Exists(q => q.fldCall == "JA1XYZ")); i++)
            {
                Thread.Sleep(25);
                Application.DoEvents();
            }

            VariablesQSORecord qso = QSOList.QSOlist.Find(q => q.fldCall == "JA1XYZ");
            // The dialogue label's text is the failure message, so a contact that was not logged
            // shows what the program reported.
            Assert.True(qso != null, Field<Label>(f, "lblDialogue").Text);
            Assert.Equal("Japan", qso.fldCountryWorked);
            Assert.Equal("25", qso.fldCQZone);
            // The row is read from the log file itself, not from the list, so the save is checked
            // apart from the listing.
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT fldCall, fldCountryWorked, fldRstS FROM tblContacts");
            Assert.Single(ds.Tables[0].Rows);
            Assert.Equal("Japan", ds.Tables[0].Rows[0]["fldCountryWorked"]);
            Assert.Equal("599", ds.Tables[0].Rows[0]["fldRstS"]);
            // The duplicate note read from the file names the contact and its record.
            Assert.Matches(@"^Duplicate!  JA1XYZ at \d+/\d\d \d+:\d\d on 20 \S*, Rec# 1$", DupeCheck.DetermineDuplicateInfoFromFile("JA1XYZ"));
            // The window is disposed here because the shared collection goes on to the next test
            // with the same statics.
            f.Dispose();
        }

        [Fact]
        public void DuplicateOnTheSameBandAndModeIsRefusedUnlessAllowed()
        {
            QSOList.QSOlist.Clear();
            // One contact on band 20 in contest mode PH with record key 7; the dialogue is
            // expected to name that key.
            QSOList.QSOlist.Add(new VariablesQSORecord { fldCall = "K1ABC", fldBand = "20", fldModeContest = "PH", fldDateStr = "2026/12/18", fldTimeOnStr = "12:00", fldPrimaryKey = 7 });
            // With SSB as the current mode, the first check below expects a duplicate of the PH
            // contact, while CW later does not.
            Variables.currentMode = "SSB";
            TextBox call = new TextBox { Text = "K1ABC" };
            Label dialogue = new Label();
            Label dupes = new Label();

            MainWorker.AllowDuplicates = false;
            Variables.currentBand = "20";
            // Refused: same call, band 20 and SSB against PH, with duplicates not allowed.
            Assert.False(MainWorker.PreLogCheck(call, dialogue, dupes));
            Assert.StartsWith("Duplicate!", dupes.Text);
            Assert.Contains("Rec# 7", dialogue.Text);

            MainWorker.AllowDuplicates = true;
            // The same contact passes once duplicates are allowed.
            Assert.True(MainWorker.PreLogCheck(call, dialogue, dupes));

            MainWorker.AllowDuplicates = false;
            Variables.currentBand = "40";
            // A different band is not a duplicate, and neither is CW on band 20 in the next check.
            Assert.True(MainWorker.PreLogCheck(call, dialogue, dupes));
            Variables.currentBand = "20";
            Variables.currentMode = "CW";
            Assert.True(MainWorker.PreLogCheck(call, dialogue, dupes));
            // The list is emptied so that the prepared contact does not reach later tests.
            QSOList.QSOlist.Clear();
        }
    }
}
