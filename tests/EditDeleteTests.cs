/*
 * Drives Form1's edit, delete, reset-counter, bulk-edit, duplicate-removal and date-sort jobs
 * against a real log file, then checks both the file and the loaded list. FormWithLog writes
 * contacts through MainWorker.AddRecord, reopens the file and fills the list view, so keys run 1,
 * 2, 3 in the order given. Select turns primary keys into list rows and raises the click handler.
 * User, a timer polling Application.OpenForms, answers each modal window in turn, and RunAndWait
 * pumps messages until the background save workers settle. FileRows and Loaded read back the file
 * and QSOList for the assertions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// Selecting, editing, deleting and reworking logged contacts, each started through
    /// Form1's own handler or menu item, with the dialogs it opens answered as a user would.
    /// </summary>
    [Collection("Program")]
    public class EditDeleteTests
    {
        /// <summary>
        /// Lets reflection reach Form1's private designer fields and event handlers as well as
        /// public members.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// GetField returns null for a wrong name, so a misspelt field fails here with a
        /// NullReferenceException rather than at the assertion.
        /// </summary>
        private static T Get<T>(Form1 f, string field)
        {
            return (T)typeof(Form1).GetField(field, Any).GetValue(f);
        }

        private static void Call(Form1 f, string method)
        {
            // Every handler called this way must take (object, EventArgs); the form itself is
            // passed as sender.
            typeof(Form1).GetMethod(method, Any).Invoke(f, new object[] { f, EventArgs.Empty });
        }

        /// <summary>
        /// A Form1 on a fresh profile whose log file holds the given contacts (call, date, time),
        /// loaded and listed as at start.
        /// </summary>
        private static Form1 FormWithLog(params string[] contacts)
        {
            // The profile is made fresh first so the window and AddRecord below work on a new log
            // path instead of one left by an earlier test.
            StartTests.FreshProfile();
            Form1 f = StartTests.NewWindow();
            foreach (string c in contacts)
            {
                // Each contact is space separated: call, date, time and an optional state; "K1AA d
                // t ME" gives state ME, while three parts give CT.
                string[] p = c.Split(' ');
                VariablesQSORecord q = new VariablesQSORecord();
                // Every public string field is set to empty first, so the record starts with no
                // field left at whatever the constructor gave it.
                foreach (FieldInfo fi in typeof(VariablesQSORecord).GetFields().Where(fi => fi.FieldType == typeof(string)))
                {
                    fi.SetValue(q, "");
                }
                q.fldCall = p[0];
                q.fldDateStr = p[1];
                q.fldTimeOnStr = p[2];
                q.fldBand = "20";
                q.fldMode = "SSB";
                q.fldState = p.Length > 3 ? p[3] : "CT";
                q.fldRstS = "59";
                MainWorker.AddRecord(q, 0);
            }
            // Reopening loads the records just written into QSOList with the keys the file gave
            // them, which the assertions expect as 1 to n in the order added.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.ListCallsInMainList(f, Get<ListView>(f, "listView1"), -1);
            return f;
        }

        /// <summary>
        /// Selects the listed rows of these keys (the list shows the newest first) as a click does.
        /// </summary>
        private static void Select(Form1 f, params int[] keys)
        {
            ListView lv = Get<ListView>(f, "listView1");
            // A list view keeps a selection only once it has a window handle.
            Assert.NotEqual(IntPtr.Zero, lv.Handle);
            lv.SelectedIndices.Clear();
            foreach (int k in keys)
            {
                // The list shows the newest first, so a record's row is Count - 1 - its position;
                // with three records, key 2 at position 1 is row 1 and key 1 at position 0 is row
                // 2.
                lv.SelectedIndices.Add(QSOListTemp.QSOlistTemp.Count - 1 - QSOListTemp.QSOlistTemp.FindIndex(q => q.fldPrimaryKey == k));
            }
            // The handler reads the selection just set; after a right mouse-down it opens the
            // record editor instead of only updating the buttons.
            Call(f, "listView1_Click");
        }

        /// <summary>
        /// The log file's rows in key order, as "key call", or the key and the columns given.
        /// </summary>
        private static string[] FileRows(string columns = "fldCall")
        {
            // The columns string goes into the SQL as written; each row is joined with spaces, so
            // an empty field shows as a double space, as in "1 K1AA  59".
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT fldPrimaryKey, " + columns + " FROM tblContacts ORDER BY fldPrimaryKey");
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray();
        }

        private static string[] Loaded()
        {
            // Built from the in-memory list in the same "key call" form as FileRows, so memory and
            // file can be compared directly.
            return QSOList.QSOlist.Select(q => q.fldPrimaryKey + " " + q.fldCall).ToArray();
        }

        /// <summary>
        /// Runs a menu item or handler whose work ends on a background worker, and waits for it.
        /// </summary>
        private static void RunAndWait(Form1 f, Action start)
        {
            start();
            // Waits at most 1200 × 25 ms, about 30 seconds, while the form is accessing the
            // database, the progress bar shows or any of the three save workers is busy; on
            // timeout it returns quietly and a later assertion fails.
            for (int i = 0; i < 1200 && (Get<bool>(f, "accessingDatabase") || Get<ProgressBar>(f, "progressBar1").Visible
                || new[] { "BWSave", "BWSaveFileResetCounter", "BWSaveSortDate" }.Any(w => Get<BackgroundWorker>(f, w).IsBusy)); i++)
            {
                System.Threading.Thread.Sleep(25);
                // DoEvents lets worker completion handlers and the User timer run on this thread
                // between checks.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Answers the windows that open, one answer to each new window in turn; windows beyond
        /// the answers given are closed. Their titles are kept in Seen.
        /// </summary>
        private sealed class User : IDisposable
        {
            /// <summary>
            /// Window titles in the order the windows were first seen, for asserting which dialogs
            /// appeared.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            private readonly Queue<Action<Form>> answers;
            private readonly HashSet<Form> handled = new HashSet<Form>();
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread, including inside a modal dialog's
            /// message loop, so it can answer a ShowDialog call that blocks the test.
            /// </summary>
            private readonly Timer looking = new Timer { Interval = 50 };

            public User(params Action<Form>[] answers)
            {
                this.answers = new Queue<Action<Form>>(answers);
                looking.Tick += delegate
                {
                    // Only the last visible window other than the main form is taken; the handled
                    // set stops one window being answered again on later ticks.
                    Form open = Application.OpenForms.Cast<Form>().LastOrDefault(w => !(w is Form1) && w.Visible);
                    if (open == null || !handled.Add(open))
                    {
                        return;
                    }
                    Seen.Add(open.Text);
                    // Once the queued answers run out, every further window is simply closed.
                    Action<Form> answer = this.answers.Count > 0 ? this.answers.Dequeue() : (w => w.Close());
                    // BeginInvoke defers the answer to the window's own message loop, so the tick
                    // returns before the click or close ends the dialog.
                    open.BeginInvoke((MethodInvoker)delegate { answer(open); });
                };
                looking.Start();
            }

            public void Dispose()
            {
                // After disposal the timer stops, and windows opened later are left unanswered.
                looking.Dispose();
            }
        }

        private static IEnumerable<Control> All(Control c)
        {
            // Flattens all descendants depth first, so controls inside panels or group boxes are
            // found too.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        private static Action<Form> Press(string button)
        {
            // Button text is compared with '&' mnemonic markers removed; First throws when no
            // button matches, which fails the test inside the dialog.
            return w => All(w).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
        }

        /// <summary>
        /// Types the answer into the input box and presses OK.
        /// </summary>
        private static Action<Form> Answer(string text)
        {
            // Takes the first text box found, which suits an input box holding just one.
            return w => { All(w).OfType<TextBox>().First().Text = text; Press("OK")(w); };
        }

        private static Action<Form> Fill(string box, string text, Action<Form> then)
        {
            // The next action runs after the text is set, so steps chain: name, then report, then
            // a button.
            return w => { All(w).First(c => c.Name == box).Text = text; then(w); };
        }

        [Fact]
        public void RightClickOnOneRowEditsNameAndReportInTheListAndTheFileAndCancelKeepsThem()
        {
            // Three contacts, keys 1 to 3, listed K3CC, K2BB, K1AA from the top.
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K3CC 2026/12/01 12:00");
            // The first editor gets a new name and report and is kept with OK; the second gets
            // another name and is cancelled.
            using (User user = new User(Fill("txtNameR", "Joe", Fill("txtRstS", "57", Press("OK"))), Fill("txtNameR", "Ann", Press("Cancel"))))
            {
                // A right mouse-down before the click makes the click open the editor, titled with
                // the selected record's key.
                Raise(Get<ListView>(f, "listView1"), new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                Select(f, 2);
                // With one row chosen both Delete and Edit are shown.
                Assert.True(Shown(Get<Button>(f, "btnDelete")));
                Assert.True(Shown(Get<Button>(f, "btnEdit")));
                Assert.Contains("Edit Record 2", user.Seen);

                ListView lv = Get<ListView>(f, "listView1");
                // Row 1 holds key 2 because the list is newest first; its name and sent report
                // columns show the values typed in the editor.
                Assert.Equal("Joe", lv.Items[1].SubItems[31].Text);
                Assert.Equal("57", lv.Items[1].SubItems[53].Text);

                // The editor this opens is cancelled, so the name typed there never reaches
                // QSOList or the file, and the other two records keep their empty name and 59.
                Call(f, "btnEdit_Click");
                Assert.Equal("Joe", QSOList.QSOlist[1].fldNameR);
                Assert.Equal(new[] { "1 K1AA  59", "2 K2BB Joe 57", "3 K3CC  59" }, FileRows("fldCall, fldNameR, fldRstS"));
            }
            f.Dispose();
        }

        /// <summary>
        /// The button's own Visible flag: the getter also asks the parent, and the form is not shown.
        /// </summary>
        private static bool Shown(Control c)
        {
            return (bool)typeof(Control).GetField("is_visible", Any).GetValue(c);
        }

        private static void Raise(Control c, MouseEventArgs e)
        {
            // Calling the protected OnMouseDown fires the MouseDown handlers as a real press
            // would, without the form being shown.
            typeof(Control).GetMethod("OnMouseDown", Any).Invoke(c, new object[] { e });
        }

        [Fact]
        public void SelectingTwoRowsHidesEditAndDeleteRemovesExactlyThoseTwoAfterYes()
        {
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K3CC 2026/12/01 12:00", "K4DD 2026/12/01 13:00");
            // No to the first confirmation, Yes to the second, then No to renumbering.
            using (User user = new User(Press("No"), Press("Yes"), Press("No")))
            {
                // Two chosen rows hide Edit, since the editor works on one record.
                Select(f, 2, 4);
                Assert.False(Shown(Get<Button>(f, "btnEdit")));
                Call(f, "btnDelete_Click");
                // The first confirmation was answered No, so all four rows remain.
                Assert.Equal(4, FileRows().Length);

                Select(f, 2, 4);
                Call(f, "btnDelete_Click");
                // The renumbering question comes only after a delete is confirmed.
                Assert.Equal(new[] { "Confirm Delete.", "Confirm Delete.", "Do You Want to Resequence Your Record Numbers?" }, user.Seen);
            }
            // With renumbering declined the remaining keys keep their gap, 1 and 3.
            Assert.Equal(new[] { "1 K1AA", "3 K3CC" }, Loaded());
            Assert.Equal(new[] { "1 K1AA", "3 K3CC" }, FileRows());
            f.Dispose();
        }

        [Fact]
        public void ResequencingAfterADeleteNumbersTheRecordsOneToNInTheirOrder()
        {
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K3CC 2026/12/01 12:00", "K4DD 2026/12/01 13:00");
            // Yes to delete, Yes to renumber, then OK to the Reset Counter window.
            using (User user = new User(Press("Yes"), Press("Yes"), Press("OK")))
            {
                Select(f, 1, 3);
                // Renumbering ends on a background worker, so the test waits for it before reading
                // the file.
                RunAndWait(f, () => Call(f, "btnDelete_Click"));
                Assert.Equal("Reset Counter", user.Seen.Last());
            }
            // K2BB and K4DD, once keys 2 and 4, are numbered 1 and 2 in their old order, in the
            // file and in memory.
            Assert.Equal(new[] { "1 K2BB", "2 K4DD" }, FileRows());
            Assert.Equal(new[] { "1 K2BB", "2 K4DD" }, Loaded());
            Assert.Equal("Counter reset: 2 records numbered 1 to 2.", Get<Label>(f, "lblDialogue").Text);
            // The file watch timer is running again after the job.
            Assert.True(Get<Timer>(f, "fileTimer").Enabled);
            f.Dispose();
        }

        [Fact]
        public void ResetCounterDropsRecordsAboveTheNumberKeptAndCancelOrNonsenseKeepsTheLog()
        {
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K3CC 2026/12/01 12:00", "K4DD 2026/12/01 13:00", "K5EE 2026/12/01 14:00");
            // Deleting key 2 straight in the file leaves a gap; reopening brings QSOList into line
            // before the menu runs.
            AccessDatabaseManager.SendSQLCommandResetCounter(MainWorker.userPathFile, "delete from tblContacts where fldPrimaryKey=2");
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            // The first run is cancelled, the second gets text that is not a number, and the third
            // keeps 4.
            using (User user = new User(Press("Cancel"), Answer("four"), Answer("4")))
            {
                ToolStripMenuItem reset = Get<ToolStripMenuItem>(f, "resetCounterToolStripMenuItem");
                reset.PerformClick();
                reset.PerformClick();
                // Neither the cancel nor the non-number changed the file.
                Assert.Equal(new[] { "1 K1AA", "3 K3CC", "4 K4DD", "5 K5EE" }, FileRows());
                // Keeping 4 drops key 5, then renumbers keys 1, 3 and 4 as 1 to 3; the count is of
                // keys, not rows.
                RunAndWait(f, reset.PerformClick);
            }
            Assert.Equal(new[] { "1 K1AA", "2 K3CC", "3 K4DD" }, FileRows());
            // The next-key counter ends at the highest key left, 3.
            Assert.Equal(3, MainWorker.LastLoadedPrimaryKeyNumberIncrement);
            f.Dispose();
        }

        [Fact]
        public void BulkEditSetsTheFieldOnTheSelectedRecordsOnlyAndCancelChangesNothing()
        {
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K3CC 2026/12/01 12:00");
            // Picks the state field in the bulk-edit field box.
            Action<Form> chooseState = w => ((ComboBox)All(w).First(c => c.Name == "cboField")).SelectedItem = "ST";
            // Both windows choose the state field and type ME; the first cancels and the second
            // presses OK.
            using (User user = new User(w => { chooseState(w); Fill("txtValue", "ME", Press("Cancel"))(w); },
                w => { chooseState(w); Fill("txtValue", "ME", Press("OK"))(w); }))
            {
                ToolStripMenuItem bulk = Get<ToolStripMenuItem>(f, "bulkEditToolStripMenuItem");
                Select(f, 1, 3);
                bulk.PerformClick();
                // After the cancel every record still has state CT.
                Assert.Equal(new[] { "1 CT", "2 CT", "3 CT" }, FileRows("fldState"));
                // Keys 1 and 3 are selected again before the second run.
                Select(f, 1, 3);
                bulk.PerformClick();
                Assert.Equal(new[] { "Bulk Edit", "Bulk Edit" }, user.Seen);
            }
            // Only the two selected records change; key 2 keeps CT in the file and in QSOList.
            Assert.Equal(new[] { "1 ME", "2 CT", "3 ME" }, FileRows("fldState"));
            Assert.Equal(new[] { "ME", "CT", "ME" }, QSOList.QSOlist.Select(q => q.fldState));
            f.Dispose();
        }

        [Fact]
        public void RemovingExactDuplicatesKeepsTheFirstOfEachAndRecordsThatDifferInOneListedField()
        {
            // Keys 3, 4 and 8 repeat keys 1, 2 and 2 exactly; key 5 differs only in state, key 6
            // by one minute and key 7 is a new call.
            Form1 f = FormWithLog("K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00", "K1AA 2026/12/01 10:00", "K2BB 2026/12/01 11:00",
                "K1AA 2026/12/01 10:00 ME", "K1AA 2026/12/01 10:01", "K3CC 2026/12/01 12:00", "K2BB 2026/12/01 11:00");
            // No to the first confirmation, Yes to the second.
            using (User user = new User(Press("No"), Press("Yes")))
            {
                ToolStripMenuItem remove = Get<ToolStripMenuItem>(f, "mnuRemoveDuplicates");
                remove.PerformClick();
                // Declining leaves all eight rows.
                Assert.Equal(8, FileRows().Length);
                RunAndWait(f, remove.PerformClick);
                Assert.Equal(new[] { "Confirm delete", "Confirm delete" }, user.Seen);
            }
            // The three exact repeats are gone and the five left are numbered 1 to 5 in their old
            // order, so the record with state ME, once key 5, is now 3.
            Assert.Equal(new[] { "1 K1AA 10:00 CT", "2 K2BB 11:00 CT", "3 K1AA 10:00 ME", "4 K1AA 10:01 CT", "5 K3CC 12:00 CT" }, FileRows("fldCall, fldTimeOnStr, fldState"));
            Assert.Equal(5, QSOList.QSOlist.Count);
            // The list is virtual, so its size must follow the new record count.
            Assert.Equal(5, Get<ListView>(f, "listView1").VirtualListSize);
            Assert.Equal("3 exact duplicate record(s) removed.", Get<Label>(f, "lblDialogue").Text);
            f.Dispose();
        }

        [Fact]
        public void SortingOnDatePutsContactsIntoDateAndTimeOrderNumberedAnewAndCancelKeepsTheOrder()
        {
            // Keys 1 to 4 are entered out of date order, with two contacts on one day differing
            // only in time.
            Form1 f = FormWithLog("K1AA 2026/12/02 09:00", "K2BB 2026/11/30 23:59", "K3CC 2026/12/02 08:30", "K4DD 2026/12/01 10:00");
            using (User user = new User(Press("Cancel"), Press("OK")))
            {
                ToolStripMenuItem sort = Get<ToolStripMenuItem>(f, "sortLogOnDateToolStripMenuItem");
                // Cancelling keeps the order and the keys as entered.
                sort.PerformClick();
                Assert.Equal(new[] { "1 K1AA", "2 K2BB", "3 K3CC", "4 K4DD" }, FileRows());
                RunAndWait(f, sort.PerformClick);
            }
            // Sorted by date, then time, and renumbered 1 to 4, so the earliest contact, once key
            // 2, is now 1.
            Assert.Equal(new[] { "1 K2BB 2026/11/30 23:59", "2 K4DD 2026/12/01 10:00", "3 K3CC 2026/12/02 08:30", "4 K1AA 2026/12/02 09:00" },
                FileRows("fldCall, fldDateStr, fldTimeOnStr"));
            Assert.Equal(new[] { "1 K2BB", "2 K4DD", "3 K3CC", "4 K1AA" }, Loaded());
            Assert.False(Get<ProgressBar>(f, "progressBar1").Visible);
            // The shared flag that marks a sort or delete in progress is cleared when the job
            // ends.
            Assert.False(N3FJPTCP.SortingOrDeleting);

            // A contact another copy wrote that is not loaded yet: the log is left as it is, the
            // user is told and the file is watched again.
            MainWorker.AddRecord(new VariablesQSORecord { fldCall = "K5EE", fldDateStr = "2026/11/01", fldTimeOnStr = "08:00", fldBand = "20", fldMode = "SSB" }, 0);
            // Two OKs: one for the sort window and one for the message that follows it, both
            // titled Sort Log on Date.
            using (User user = new User(Press("OK"), Press("OK")))
            {
                RunAndWait(f, Get<ToolStripMenuItem>(f, "sortLogOnDateToolStripMenuItem").PerformClick);
                Assert.Equal(new[] { "Sort Log on Date", "Sort Log on Date" }, user.Seen);
            }
            // The record that was not loaded stays last, as key 5, so the file was not sorted.
            Assert.Equal("5 K5EE", FileRows().Last());
            Assert.True(Get<System.Windows.Forms.Timer>(f, "fileTimer").Enabled);
            f.Dispose();
        }
    }
}
