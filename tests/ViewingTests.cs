/*
 * Runs the log viewer's listing, search, QSL-marking, statistics and award features on one fixed
 * set of contacts, sharing the program's static state with StartTests and so running in its
 * collection. Each test builds a log through NewLog or Started, both of which go through
 * FreshProfile and Fill. It then triggers a feature as the user would, through Click, Raise or a
 * dialog, and reads the result from the main list with Listed or Sorted, or from labels, the
 * in-memory list or the log file. Answering runs a timer during a job so each modal dialog the job
 * opens is answered by a test function or closed. Static settings a test changes are put back
 * before it ends, since later tests see them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The viewing, search, QSL-mark, statistics and award jobs, each started from its
    /// menu item, button or control event on a log of twelve contacts stored in the log file and
    /// read back as the program loads it. The dialogs they open are answered from a timer.
    /// </summary>
    [Collection("Program")]
    public class ViewingTests
    {
        /// <summary>
        /// Reaches both public and private instance members, so tests can read Form1's private
        /// controls and call protected On... event methods.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // call, band, mode, state, country, grid, QSL sent, QSL received, time on, contest ID
        private static readonly string[] Contacts =
        {
            "K1ABC,20,CW,CT,USA,FN31,N,N,12:00,", "W2XYZ,40,SSB,NY,USA,FN20,Y,Y,12:10,", "DL1AA,20,FT8,,Germany,JO62,Y,Y,12:20,",
            "G3XYZ,15,CW,,England,IO91,N,Y,13:00,", "JA1ABC,15,SSB,,Japan,PM95,Y,N,13:30,ARRL-DX", "N5ABC,80,CW,TX,USA,EM12,N,N,14:00,",
            "VE3ABC,40,CW,,Canada,FN03,N,N,14:10,ARRL-DX", "W6A,20,SSB,CA,USA,DM04,N,N,15:00,", "K2A,40,CW,NY,USA,FN20,N,N,15:05,",
            "K1ABD,10,FT8,MA,USA,FN42,N,N,16:00,", "F5ABC,20,SSB,,France,JN18,N,N,16:30,", "K1ABC,20,CW,CT,USA,FN31,N,N,12:04,"
        };

        /// <summary>
        /// The window is never shown. It comes from NewWindow, so the next FreshProfile disposes it
        /// even if a test fails before its own Dispose. Button.PerformClick does nothing on a
        /// button that cannot be selected, which is why tests on this window raise OnClick
        /// directly.
        /// </summary>
        private static Form1 NewLog()
        {
            // The new empty profile makes the twelve contacts below the only records in the log.
            StartTests.FreshProfile();
            return Fill(StartTests.NewWindow());
        }

        /// <summary>
        /// The program started as the user starts it, its window shown (the main list then has its
        /// columns and takes selections), with the twelve contacts logged.
        /// </summary>
        private static StartTests.UserAtStart Started()
        {
            StartTests.FreshProfile();
            // Waits up to about 12 seconds (600 rounds of 20 ms) for the start code to report
            // complete, answering registration and station setup on the way.
            StartTests.UserAtStart user = new StartTests.UserAtStart();
            // From here on the test answers the windows itself.
            ((System.Windows.Forms.Timer)typeof(StartTests.UserAtStart).GetField("looking", Any).GetValue(user)).Stop();
            // The log is filled only after the start has finished, then listed into this shown
            // window's main list.
            Fill(user.Window);
            return user;
        }

        /// <summary>
        /// Sets the shared listing state so an earlier test's choices do not carry over, writes
        /// each contact, reloads the file and lists it in f.
        /// </summary>
        private static Form1 Fill(Form1 f)
        {
            Variables.NewAlertSetting = 1;
            // With band 20 current, the current-band filter keeps five contacts: K1ABC twice,
            // DL1AA, W6A and F5ABC.
            Variables.currentBand = "20";
            MainWorker.listAll = false;
            MainWorker.ListCurrentBandOnly = false;
            MainWorker.DisplayingRoute66 = false;
            foreach (string row in Contacts)
            {
                // Rows go in array order, so record numbers follow the array from 1: record 3 is
                // DL1AA and record 5 is JA1ABC, and the two K1ABC contacts are records 1 and 12,
                // at 12:00 and 12:04.
                MainWorker.AddRecord(Qso(row), 0);
            }
            // Reading the file back means the lists below come from what was stored.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.ListCallsInMainList(f, Get<ListView>(f, "listView1"), -1);
            f.ActiveControl = Get<Control>(f, "txtEntryDate");
            return f;
        }

        /// <summary>
        /// Every string field starts as "" so fields the row does not set are empty rather than
        /// null. The trailing comma in most rows gives an empty tenth entry, so v always has ten
        /// entries and v[9] is the contest ID or "".
        /// </summary>
        private static VariablesQSORecord Qso(string row)
        {
            string[] v = row.Split(',');
            VariablesQSORecord q = new VariablesQSORecord();
            foreach (FieldInfo fi in typeof(VariablesQSORecord).GetFields().Where(x => x.FieldType == typeof(string)))
            {
                fi.SetValue(q, "");
            }
            q.fldCall = v[0];
            q.fldBand = v[1];
            q.fldMode = v[2];
            // The contest mode is derived from the mode through RigInterface.PH_CWorDig, not read
            // from the row.
            q.fldModeContest = RigInterface.PH_CWorDig(v[2]);
            q.fldState = v[3];
            // Only the two Connecticut contacts get a county, the same one, so the county award
            // sees one worked county and none confirmed.
            q.fldCountyR = v[3] == "CT" ? "HARTFORD" : "";
            q.fldCountryWorked = v[4];
            q.fldGridR = v[5];
            q.fldQSLS = v[6];
            q.fldQSLR = v[7];
            // All contacts share one date, so their order in time comes from the time-on field
            // alone.
            q.fldDateStr = "2026/12/18";
            q.fldTimeOnStr = v[8];
            q.fldContestID = v[9];
            return q;
        }

        /// <summary>
        /// Reads a private Form1 field, one of its controls, by name; a wrong name fails with an
        /// exception because GetField returns null.
        /// </summary>
        private static T Get<T>(Form1 f, string field)
        {
            return (T)typeof(Form1).GetField(field, Any).GetValue(f);
        }

        /// <summary>
        /// Searches nested containers too; a name that matches nothing throws on the [0] index.
        /// </summary>
        private static T Find<T>(Control c, string name) where T : Control
        {
            return (T)c.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Finds the On... method whose single parameter type equals e's runtime type; for example,
        /// ColumnClickEventArgs selects OnColumnClick. This fires the event even when the control
        /// is not shown.
        /// </summary>
        private static void Raise(object c, string onMethod, EventArgs e)
        {
            c.GetType().GetMethod(onMethod, Any, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        private static void Click(Form1 f, string item)
        {
            Get<ToolStripMenuItem>(f, item).PerformClick();
        }

        /// <summary>
        /// The calls the main list shows, top to bottom.
        /// </summary>
        private static string Listed(Form1 f)
        {
            // The list's length is taken from VirtualListSize and each row is read through Items
            // by index.
            ListView lv = Get<ListView>(f, "listView1");
            // Sub-item 4 is the call column, the same index the clipboard and sorting tests use.
            return string.Join(" ", Enumerable.Range(0, lv.VirtualListSize).Select(i => lv.Items[i].SubItems[4].Text));
        }

        private static string Sorted(Form1 f)
        {
            // Sorting makes the result depend only on which contacts are listed, not their order;
            // an empty list yields "".
            return string.Join(" ", Listed(f).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x));
        }

        /// <summary>
        /// Runs job while a timer hands each window it opens to user, which answers it and returns
        /// true; any other window (a message box) is closed. Returns the titles seen.
        /// </summary>
        private static List<string> Answering(Action job, Func<Form, bool> user)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            // A Windows Forms timer ticks only while this thread pumps messages, which the modal
            // dialogs the job opens do; a job that opens no dialog gets no ticks.
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 })
            {
                t.Tick += delegate
                {
                    // Picks the newest visible window that is not a main window and not yet
                    // handled, so a dialog that stays open is not answered twice.
                    Form open = Application.OpenForms.Cast<Form>().LastOrDefault(w => !(w is Form1) && w.Visible && !handled.Contains(w));
                    if (open != null)
                    {
                        handled.Add(open);
                        seen.Add(open.Text);
                        // BeginInvoke runs the answer after the tick returns; a window the user
                        // function declines is closed, which for a dialog amounts to Cancel.
                        open.BeginInvoke((MethodInvoker)delegate { if (!user(open)) { open.Close(); } });
                    }
                };
                t.Start();
                job();
            }
            return seen;
        }

        /// <summary>
        /// Answers only an input window with an accept button and exactly one TextBox directly on
        /// the form; any other window, such as a message box, is declined and so closed.
        /// </summary>
        private static Func<Form, bool> InputOk(string value)
        {
            return w =>
            {
                if (w.AcceptButton == null || w.Controls.OfType<TextBox>().Count() != 1)
                {
                    return false;
                }
                w.Controls.OfType<TextBox>().First().Text = value;
                ((Button)w.AcceptButton).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// The most recently opened window of type T; throws if none is open.
        /// </summary>
        private static T Opened<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>
        /// With the count set to 5, the default list shows the five newest records, newest first:
        /// rows 12 down to 8, so K1ABC at 12:04 heads the list.
        /// </summary>
        [Fact]
        public void LastNAllAndCurrentBandOnlyRelistTheLog()
        {
            Form1 f = NewLog();
            // MainListDefaultCount is static, so it is set back to 50 before the test ends.
            Variables.MainListDefaultCount = 5;
            MainWorker.ListCallsInMainList(f, Get<ListView>(f, "listView1"), -1);
            Assert.Equal("K1ABC F5ABC K1ABD K2A W6A", Listed(f));

            Click(f, "allToolStripMenuItem");
            // "All" lists all twelve records whatever the count.
            Assert.Equal(12, Get<ListView>(f, "listView1").VirtualListSize);
            Assert.Equal("12 Listed QSOs", Get<Label>(f, "lblListedItems").Text);

            // Checking the box relists through its change handler, keeping only band 20.
            Get<CheckBox>(f, "chkCurrentBand").Checked = true;
            Assert.Equal("DL1AA F5ABC K1ABC K1ABC W6A", Sorted(f));

            // The "last 50" item lists MainListDefaultCount records, still 5 here, and unchecking
            // the box keeps that length.
            Click(f, "last50ToolStripMenuItem");
            Get<CheckBox>(f, "chkCurrentBand").Checked = false;
            Assert.Equal(5, Get<ListView>(f, "listView1").VirtualListSize);
            Variables.MainListDefaultCount = 50;
            f.Dispose();
        }

        /// <summary>
        /// Find ignores case: "k1ab" with partials matches both K1ABC contacts and K1ABD; without
        /// partials the whole call must match, so K1ABD drops out.
        /// </summary>
        [Fact]
        public void FindListsTheCallOrEveryCallHoldingItAndNothingForAnUnknownCall()
        {
            Form1 f = NewLog();
            Button find = Get<Button>(f, "btnFind");
            // Fills the Find dialog's call box and partials option, then presses the dialog's own
            // Find button.
            Func<string, bool, Func<Form, bool>> typed = (call, partials) => w =>
            {
                Find<TextBox>(w, "textBox1").Text = call;
                Find<CheckBox>(w, "chkPartials").Checked = partials;
                Find<Button>(w, "btnFind").PerformClick();
                return true;
            };

            Answering(() => Raise(find, "OnClick", EventArgs.Empty), typed("k1ab", true));
            Assert.Equal("K1ABC K1ABC K1ABD", Sorted(f));
            Answering(() => Raise(find, "OnClick", EventArgs.Empty), typed("K1ABC", false));
            Assert.Equal("K1ABC K1ABC", Sorted(f));
            // Several calls at once, one of them partial.
            Answering(() => Raise(find, "OnClick", EventArgs.Empty), typed("W6A G3", true));
            Assert.Equal("G3XYZ W6A", Sorted(f));
            // An unknown call empties the list but still reports the search as complete.
            Answering(() => Raise(find, "OnClick", EventArgs.Empty), typed("ZZ9ZZ", true));
            Assert.Equal("", Listed(f));
            Assert.Equal("Search Complete!", Get<Label>(f, "lblDialogue").Text);

            // Cancel runs no search.
            Get<Label>(f, "lblDialogue").Text = "";
            // The dialog is closed unanswered; the label was cleared first so any search message
            // would show.
            Answering(() => Raise(find, "OnClick", EventArgs.Empty), w => false);
            Assert.Equal("", Get<Label>(f, "lblDialogue").Text);
            f.Dispose();
        }

        /// <summary>
        /// The call-field search is case-sensitive and matches anywhere in the call: "1AB" finds
        /// JA1ABC, K1ABC twice and K1ABD, while "1ab" finds nothing.
        /// </summary>
        [Fact]
        public void SearchMatchesTheCallAnywhereWithCaseAndTheRangeListsRecordNumbers()
        {
            Form1 f = NewLog();
            Get<TextBox>(f, "txtEntryCall").Text = "1AB";
            Click(f, "searchToolStripMenuItem");
            Assert.Equal("JA1ABC K1ABC K1ABC K1ABD", Sorted(f));
            Get<TextBox>(f, "txtEntryCall").Text = "1ab";
            Click(f, "searchToolStripMenuItem");
            Assert.Equal("", Listed(f));

            Func<string, string, Func<Form, bool>> range = (from, to) => w =>
            {
                Find<TextBox>(w, "txtFrom").Text = from;
                Find<TextBox>(w, "txtTo").Text = to;
                Find<Button>(w, "btnOK").PerformClick();
                return true;
            };
            // Records 3 to 5 are DL1AA, G3XYZ and JA1ABC, listed newest first.
            Answering(() => Click(f, "fromToToolStripMenuItem"), range("3", "5"));
            Assert.Equal("JA1ABC G3XYZ DL1AA", Listed(f));
            // Text that is no number, and Cancel, leave the list as it was.
            Answering(() => Click(f, "fromToToolStripMenuItem"), range("abc", "5"));
            Answering(() => Click(f, "fromToToolStripMenuItem"), w => false);
            Assert.Equal("JA1ABC G3XYZ DL1AA", Listed(f));
            f.Dispose();
        }

        [Fact]
        public void MatchesAreListedOnLeavingTheFieldsChosenAndTheCallWhenItsItemIsChecked()
        {
            Form1 f = NewLog();
            // Only the state field is chosen to list matches when it is left.
            Answering(() => Click(f, "listMatchesForTheseFieldsWithTabToolStripMenuItem"), w =>
            {
                Find<CheckBox>(w, "chkState").Checked = true;
                Find<Button>(w, "btnOK").PerformClick();
                return true;
            });
            Assert.True(Variables.ListPreviousMatchesOnStateTab);
            Assert.False(Variables.ListPreviousMatchesOnCountryTab);

            ComboBox state = Get<ComboBox>(f, "txtEntryState");
            // "ny" finds both NY contacts, so the state match ignores case.
            state.Text = "ny";
            // Leaving is raised directly, since a field in a hidden window has no focus to lose.
            Raise(state, "OnLeave", EventArgs.Empty);
            Assert.Equal("K2A W2XYZ", Sorted(f));

            // Not chosen: leaving the country field keeps the list.
            ComboBox country = Get<ComboBox>(f, "txtEntryCountryWorked");
            country.Text = "Japan";
            Raise(country, "OnLeave", EventArgs.Empty);
            Assert.Equal("K2A W2XYZ", Sorted(f));

            // The call flag starts from false before the menu item is clicked; listing K1ABC's
            // previous contacts then shows its two records.
            Variables.ListPreviousMatchesOnCallTab = false;
            Click(f, "listPreviousContactsToolStripMenuItem");
            SearchACLog.ListPreviousContacts("K1ABC", Get<ListView>(f, "listView1"));
            Assert.Equal("K1ABC K1ABC", Sorted(f));
            // These match flags are static, so clearing them keeps later tests' field leaves from
            // relisting.
            Variables.ListPreviousMatchesOnStateTab = false;
            Variables.ListPreviousMatchesOnCallTab = false;
            f.Dispose();
        }

        /// <summary>
        /// By default only the two K1ABC contacts pair, sharing call, band 20 and CW.
        /// </summary>
        [Fact]
        public void DuplicatesListsThePairEnteredAndTheTimeWindowNarrowsIt()
        {
            Form1 f = NewLog();
            // The duplicates dialog is answered with its defaults and any other window is closed;
            // its title still lands in seen.
            List<string> seen = Answering(() => Click(f, "duplicatesToolStripMenuItem"), w =>
            {
                if (!(w is frmListDuplicates))
                {
                    return false;
                }
                Find<Button>(w, "btnOK").PerformClick();
                return true;
            });
            Assert.Equal("K1ABC K1ABC", Listed(f));
            Assert.Contains("Delete With Extreme Care!", seen);

            // Call and a 3 minute window: the pair logged 4 minutes apart is no longer listed;
            // band and mode alone pair every contact sharing them.
            Func<bool, int, Func<Form, bool>> choose = (byCall, minutes) => w =>
            {
                // Only the duplicates dialog is set up; a message shown on the way is closed.
                if (!(w is frmListDuplicates))
                {
                    return false;
                }
                Find<CheckBox>(w, "chkCall").Checked = byCall;
                Find<CheckBox>(w, "chkDateTime").Checked = minutes > 0;
                // Minutes go to 0 when the date-time check is off.
                Find<NumericUpDown>(w, "numMinutes").Value = minutes;
                Find<Button>(w, "btnOK").PerformClick();
                return true;
            };
            // The K1ABC pair is 4 minutes apart, outside the 3-minute window, so nothing is
            // listed.
            Answering(() => Click(f, "duplicatesToolStripMenuItem"), choose(true, 3));
            Assert.Equal("", Listed(f));
            // Band and mode alone group 20 CW (K1ABC twice), 20 SSB (W6A, F5ABC) and 40 CW
            // (VE3ABC, K2A); every other combination holds one contact.
            Answering(() => Click(f, "duplicatesToolStripMenuItem"), choose(false, 0));
            Assert.Equal("F5ABC K1ABC K1ABC K2A VE3ABC W6A", Sorted(f));
            f.Dispose();
        }

        [Fact]
        public void QslStatusContestAndGridListsHoldExactlyTheMatchingContacts()
        {
            Form1 f = NewLog();
            // Sent is Y only for W2XYZ, DL1AA and JA1ABC, and received only for W2XYZ, DL1AA and
            // G3XYZ; the combined items intersect these sets.
            string[,] lists =
            {
                { "allQSOsUnconfirmedSentToolStripMenuItem", "F5ABC G3XYZ K1ABC K1ABC K1ABD K2A N5ABC VE3ABC W6A" },
                { "allQSOsConfirmedSenToolStripMenuItem", "DL1AA JA1ABC W2XYZ" },
                { "allQSOsUnconfirmedReceivedToolStripMenuItem", "F5ABC JA1ABC K1ABC K1ABC K1ABD K2A N5ABC VE3ABC W6A" },
                { "allQSOsConfirmedReceivedToolStripMenuItem", "DL1AA G3XYZ W2XYZ" },
                { "allQSOsUnconfirmedSentAndUnconfirmedReceivedToolStripMenuItem", "F5ABC K1ABC K1ABC K1ABD K2A N5ABC VE3ABC W6A" },
                { "allQSOsConfirmedSentAndConfirmedReceivedToolStripMenuItem", "DL1AA W2XYZ" },
                { "allQSOsUnconfirmedSentAndConfirmedReceivedToolStripMenuItem", "G3XYZ" },
                { "allQSOsConfirmedSentAndUnconfirmedReceivedToolStripMenuItem", "JA1ABC" }
            };
            // Each item relists the whole log; none narrows the list the previous item left.
            for (int i = 0; i < lists.GetLength(0); i++)
            {
                Click(f, lists[i, 0]);
                Assert.Equal(lists[i, 1], Sorted(f));
            }

            // The lower-case ID still matches both ARRL-DX contacts.
            Answering(() => Click(f, "qSOsByContestIDToolStripMenuItem"), InputOk("arrl-dx"));
            Assert.Equal("JA1ABC VE3ABC", Sorted(f));

            // K2A's square FN20 is confirmed through W2XYZ, so it is not unconfirmed; no grid has six
            // characters.
            Click(f, "gridsCheckFirst4DigitsToolStripMenuItem");
            Assert.Equal("F5ABC JA1ABC K1ABC K1ABC K1ABD N5ABC VE3ABC W6A", Sorted(f));
            Click(f, "gridsCheck6DigitsToolStripMenuItem");
            Assert.Equal("", Listed(f));
            f.Dispose();
        }

        [Fact]
        public void ClipboardGetsTheListTheSelectionOrTheLastContact()
        {
            using (StartTests.UserAtStart user = Started())
            {
                Form1 f = user.Window;
                Click(f, "allQSOsConfirmedReceivedToolStripMenuItem");
                // Any message the copy shows is closed.
                Answering(() => Click(f, "mnuCopyCurrentListToClipboard"), w => false);
                // The clipboard holds tab-separated rows joined by CRLF: a header plus the three
                // listed contacts.
                string[] lines = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(4, lines.Length);
                Assert.StartsWith("Rec#\t", lines[0]);
                Assert.Equal("DL1AA G3XYZ W2XYZ", string.Join(" ", lines.Skip(1).Select(l => l.Split('\t')[4]).OrderBy(x => x)));

                // Selects the second row of the current list alone.
                Get<ListView>(f, "listView1").SelectedIndices.Add(1);
                Answering(() => Click(f, "mnuCopySelectedRecordsToClipboard"), w => false);
                lines = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, lines.Length);
                Assert.Equal(Get<ListView>(f, "listView1").Items[1].SubItems[4].Text, lines[1].Split('\t')[4]);

                // Clicking the recent-contacts label copies the last contact logged, K1ABC at
                // 12:04 on 20 CW.
                Raise(Get<Label>(f, "lblEntryRecentContacts"), "OnClick", EventArgs.Empty);
                Assert.Equal("K1ABC, USA, , 20 CW!", Clipboard.GetText());
            }
        }

        [Fact]
        public void MarkingTwoSelectedContactsChangesThemInTheListAndTheFile()
        {
            using (StartTests.UserAtStart user = Started())
            {
                Form1 f = user.Window;
                Click(f, "allToolStripMenuItem");
                ListView lv = Get<ListView>(f, "listView1");
                foreach (string call in new[] { "N5ABC", "JA1ABC" })
                {
                    lv.SelectedIndices.Add(Enumerable.Range(0, lv.VirtualListSize).First(i => lv.Items[i].SubItems[4].Text == call));
                }
                // "l" is entered as the confirmation code; it is stored upper-case in
                // fldQSLConfByR.
                Answering(() => Click(f, "mnuMarkQSLRcvd"), InputOk("l"));

                // Reads the file itself, so the marks are checked as written, not only as shown.
                DataTable t = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT fldCall, fldQSLR, fldQSLConfByR FROM tblContacts WHERE fldQSLR = 'Y'").Tables[0];
                Assert.Equal("DL1AA G3XYZ JA1ABC N5ABC W2XYZ", string.Join(" ", t.Rows.Cast<DataRow>().Select(r => (string)r["fldCall"]).OrderBy(x => x)));
                Assert.Equal("L", t.Rows.Cast<DataRow>().First(r => (string)r["fldCall"] == "N5ABC")["fldQSLConfByR"]);
                // The in-memory list carries the mark too.
                Assert.Equal("Y", QSOList.QSOlist.First(q => q.fldCall == "JA1ABC").fldQSLR);
                // Marking keeps all twelve records listed.
                Assert.Equal(12, lv.VirtualListSize);
                Assert.Equal("12 Listed QSOs", Get<Label>(f, "lblListedItems").Text);

                // Sent, twice with the same code: the code is added once.
                lv.SelectedIndices.Add(Enumerable.Range(0, lv.VirtualListSize).First(i => lv.Items[i].SubItems[4].Text == "N5ABC"));
                Answering(() => Click(f, "mnuMarkQSLSent"), InputOk("C"));
                lv.SelectedIndices.Add(Enumerable.Range(0, lv.VirtualListSize).First(i => lv.Items[i].SubItems[4].Text == "N5ABC"));
                // The same code marked twice on N5ABC.
                Answering(() => Click(f, "mnuMarkQSLSent"), InputOk("C"));
                VariablesQSORecord n5 = QSOList.QSOlist.First(q => q.fldCall == "N5ABC");
                Assert.Equal("Y", n5.fldQSLS);
                // The code stays "C", not repeated.
                Assert.Equal("C", n5.fldQSLConfByS);
            }
        }

        [Fact]
        public void SortingReorderingAndWidthsAreKeptOverARestart()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                ListView lv = Get<ListView>(user.Window, "listView1");
                // Two contacts go straight into the in-memory list, not the log file, to give the
                // sort something to order.
                QSOList.QSOlist.Add(Qso(Contacts[1]));
                QSOList.QSOlist.Add(Qso(Contacts[2]));
                MainWorker.ListCallsInMainList(user.Window, lv, -1);
                // The first click on the call column sorts ascending, the second descending.
                Raise(lv, "OnColumnClick", new ColumnClickEventArgs(4));
                Assert.Equal("DL1AA", lv.Items[0].SubItems[4].Text);
                Raise(lv, "OnColumnClick", new ColumnClickEventArgs(4));
                Assert.Equal("W2XYZ", lv.Items[0].SubItems[4].Text);

                int from = lv.Columns[13].DisplayIndex;
                lv.Columns[13].DisplayIndex = 1;
                // Raising the event by hand makes the window record the new column order as after
                // a drag.
                Raise(lv, "OnColumnReordered", new ColumnReorderedEventArgs(from, 1, lv.Columns[13]));
                lv.Columns[4].Width = 222;
                Raise(lv, "OnColumnWidthChanged", new ColumnWidthChangedEventArgs(4));
                QSOList.QSOlist.Clear();
                // Closing saves the column order and widths.
                typeof(Form1).GetMethod("CloseForm1Routine", Any).Invoke(user.Window, null);
                // The width adjusted for the screen is the one the window would have on a
                // 1920-wide screen it filled as much: 222 * 1920 / the window's width.
                UserPreferencesGeneric adjusted = new UserPreferencesGeneric();
                adjusted.LoadSettingsFile(MainWorker.userPathSettings + @"\MainListColumnWidth2.xml");
                // For example, on a window 1200 wide, 222 * 1920 / 1200 = 355.2, saved as "355".
                Assert.Equal(Math.Round(222 * 1920.0 / user.Window.Width, MidpointRounding.AwayFromZero).ToString(), adjusted.GetUserPerferences("4"));
            }
            // Closing left this static flag set; it is cleared before starting again.
            Variables.ApplicationClosing = false;
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                ListView lv = Get<ListView>(user.Window, "listView1");
                // The second start restores the order and gives back the width as 222, not the
                // adjusted number.
                Assert.Equal(1, lv.Columns[13].DisplayIndex);
                Assert.Equal(222, lv.Columns[4].Width);
            }
        }

        [Fact]
        public void StatisticsGraphAndCountryListCountTheLog()
        {
            Form1 f = NewLog();
            string report = "";
            Answering(() => Click(f, "statisticsToolStripMenuItem"), w =>
            {
                report = Find<TextBox>(w, "txtReport").Text;
                return false;
            });
            // Twelve records hold eleven calls, as K1ABC appears twice; three are sent Y and three
            // received Y.
            Assert.Contains("Total QSOs:        12", report);
            Assert.Contains("Distinct calls:    11", report);
            Assert.Contains("QSL sent:          3", report);
            Assert.Contains("QSL received:      3", report);
            // Six countries; USA, Germany and England are confirmed through W2XYZ, DL1AA and
            // G3XYZ.
            Assert.Contains("Countries:         6 worked, 3 confirmed", report);
            // Band 20 holds five contacts, matching two CW, two SSB and one FT8.
            Assert.Contains("20             5      2      2      1", report);

            Click(f, "graphToolStripMenuItem1");
            frmGraph graph = Opened<frmGraph>();
            // Hour 12 holds 12:00, 12:04, 12:10 and 12:20, four contacts; each other hour holds
            // two.
            Assert.Equal("12 QSOs, most in one hour 4", Find<Label>(graph, "lblSummary").Text);
            graph.Close();

            Click(f, "countryListToolStripMenuItem");
            frmCountryList countries = Opened<frmCountryList>();
            Assert.StartsWith("Worked 6 of ", Find<Label>(countries, "lblSummary").Text);
            ListViewItem usa = Find<ListView>(countries, "lvCountries").Items.Cast<ListViewItem>().First(i => i.Text == "USA");
            // Seven USA contacts, one confirmed through W2XYZ.
            Assert.Equal("7", usa.SubItems[3].Text);
            Assert.Equal("1", usa.SubItems[4].Text);
            countries.Close();
            f.Dispose();
        }

        [Fact]
        public void AwardsCountWorkedAndConfirmedStatesCountiesCountriesAndGrids()
        {
            Form1 f = NewLog();
            List<string> summaries = new List<string>();
            Answering(() => Click(f, "statesCountiesCountriesOtherToolStripMenuItem"), w =>
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each selection refreshes the summary label through the combo box's change
                    // handler.
                    Find<ComboBox>(w, "cboAward").SelectedIndex = i;
                    summaries.Add(Find<Label>(w, "lblSummary").Text);
                }
                return false;
            });
            // CT, NY, TX, CA and MA are worked; only NY is confirmed, through W2XYZ.
            Assert.Equal("Worked 5 of 50, confirmed 1", summaries[0]);
            Assert.Matches("^Worked 1 of [0-9]+, confirmed 0$", summaries[1]);
            Assert.Matches("^Worked 6 of [0-9]+, confirmed 3$", summaries[2]);

            string grids = "";
            Answering(() => Click(f, "gridsToolStripMenuItem"), w =>
            {
                grids = Find<Label>(w, "lblSummary").Text;
                return false;
            });
            // Ten distinct grids, as W2XYZ and K2A share FN20; FN20, JO62 and IO91 are confirmed.
            Assert.Equal("Worked 10, confirmed 3", grids);
            f.Dispose();
        }

        [Fact]
        public void SpecialEventTrackerShowsWorkedStationsAndTheCallBeingTyped()
        {
            Form1 f = NewLog();
            // Chooses the 13 Colonies event before the tracker opens.
            Click(f, "coloniesToolStripMenuItem");
            Click(f, "route66ToolStripMenuItem");
            frmRoute66 tracker = Application.OpenForms.OfType<frmRoute66>().Single();
            Assert.Equal("13 Colonies", tracker.Text);
            Assert.Equal("Worked 1 of 13 stations", Find<Label>(tracker, "lblStatus").Text);
            ListViewItem k2a = Find<ListView>(tracker, "lvStations").Items[0];
            // K2A's row: call, New York, one contact, band 40 and an empty last column.
            Assert.Equal(new[] { "K2A", "New York", "1", "40", "" }, k2a.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

            // Typing in the main call field updates the open tracker's status.
            Get<TextBox>(f, "txtEntryCall").Text = "K2B";
            Assert.Equal("K2B: New! not worked yet", Find<Label>(tracker, "lblStatus").Text);
            tracker.Close();
            // Closing the tracker clears the shared display flag.
            Assert.False(MainWorker.DisplayingRoute66);
            f.Dispose();
        }

        [Fact]
        public void OperatingTimeCountsOnlyWhileTracked()
        {
            Form1 f = NewLog();
            // The counter is static, so it is zeroed before tracking starts.
            MainWorker.ContestSecondsElapsed = 0;
            Button op = Get<Button>(f, "btnOpTime");
            Raise(op, "OnClick", EventArgs.Empty);
            Assert.Equal("Stop tracking op time", op.Text);
            // About 1.5 seconds of message pumping lets the tracking timer tick.
            for (int i = 0; i < 60; i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Raise(op, "OnClick", EventArgs.Empty);
            int counted = MainWorker.ContestSecondsElapsed;
            Assert.True(counted >= 1);
            Assert.Equal("Start tracking op time", op.Text);
            // The label shows the last contact logged, K1ABC at 12:04 on the shared date.
            Assert.Contains("Last QSO Logged:\r\n2026/12/18\r\n12:04", Get<Label>(f, "lblDialogue").Text);
            // Another 1.25 seconds pass after stopping, and the count must not change.
            for (int i = 0; i < 50; i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Assert.Equal(counted, MainWorker.ContestSecondsElapsed);
            f.Dispose();
        }
    }
}
