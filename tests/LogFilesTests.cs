/*
 * Exercises the Files menu end to end on real files in a "files" folder under a fresh profile:
 * ADIF export and import, reports on malformed ADIF, save-as, erasing, backups, Cabrillo output,
 * printing and the viewer windows. FiveContacts builds a five-contact log and lists it. User
 * answers the windows a menu item opens from a UI timer: windows whose type has a msgbox_text
 * field are treated as messages, noted and accepted, and every other window goes to the next
 * queued step. FileName, Type and Press build those steps, and the printing tests read back the
 * PDF that printing produces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The Files menu: log files, backups, ADIF, Cabrillo and printing, each started
    /// from its menu item with the dialogs it opens answered as a user would.
    /// </summary>
    [Collection("Program")]
    public class LogFilesTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Answers the windows a menu item opens, in order: each step takes the next window that
        /// is not a message; messages are noted (caption, then text) and closed.
        /// </summary>
        private sealed class User : IDisposable
        {
            /// <summary>
            /// Each message is kept as "caption|text", so tests can match the caption with
            /// StartsWith and the text with Contains.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            private readonly Queue<Action<Form>> steps = new Queue<Action<Form>>();
            private readonly HashSet<Form> handled = new HashSet<Form>();
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread inside a modal loop, so it can answer a
            /// dialog the menu click is still waiting on.
            /// </summary>
            private readonly System.Windows.Forms.Timer looking = new System.Windows.Forms.Timer { Interval = 100 };

            public User(params Action<Form>[] answers)
            {
                foreach (Action<Form> a in answers)
                {
                    steps.Enqueue(a);
                }
                looking.Tick += Answer;
                looking.Start();
            }

            private void Answer(object sender, EventArgs e)
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Visible && !(w is Form1));
                if (open == null || handled.Contains(open))
                {
                    return;
                }
                handled.Add(open);
                // A message box is recognised by a private msgbox_text field on its type; a window
                // without it is treated as a step window.
                FieldInfo text = open.GetType().GetField("msgbox_text", Any);
                if (text != null)
                {
                    // A question (the file dialog's "replace it?") is answered Yes or OK.
                    Messages.Add(open.Text + "|" + text.GetValue(open));
                    // Yes is pressed if present, otherwise OK; a message with neither is closed.
                    Button yes = open.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Yes" || b.Text == "OK");
                    open.BeginInvoke((MethodInvoker)delegate { if (yes != null) { yes.PerformClick(); } else { open.Close(); } });
                }
                else if (steps.Count > 0)
                {
                    Action<Form> step = steps.Dequeue();
                    // Steps are used only by step windows, so a message in between does not
                    // consume a step.
                    open.BeginInvoke((MethodInvoker)delegate { step(open); });
                }
                else
                {
                    // A window beyond the queued steps is closed unanswered.
                    open.BeginInvoke((MethodInvoker)open.Close);
                }
            }

            public void Dispose()
            {
                looking.Dispose();
            }
        }

        /// <summary>
        /// Types a full path into the file dialog's name box and presses Save or Open.
        /// </summary>
        private static Action<Form> FileName(string path)
        {
            return dialog =>
            {
                // Only direct children of exactly ComboBox type are counted; the second one found
                // is the box the path is typed into.
                List<Control> boxes = dialog.Controls.Cast<Control>().Where(c => c.GetType() == typeof(ComboBox)).ToList();
                boxes[1].Text = path;
                // Pressing Save or Open, whichever the dialog has, lets one helper serve both
                // kinds of file dialog.
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }

        private static Action<Form> Type(string text)
        {
            return box =>
            {
                // The text goes into the first text box on the window, then OK is pressed.
                box.Controls.OfType<TextBox>().First().Text = text;
                box.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
        }

        private static Action<Form> Press(string button, Action<Form> before = null)
        {
            return form =>
            {
                // The before action runs first, so options on the window are set before the named
                // button is pressed; Controls.Find searches nested controls by Name.
                before?.Invoke(form);
                ((Button)form.Controls.Find(button, true)[0]).PerformClick();
            };
        }

        private static T Get<T>(Form form, string name) where T : Control
        {
            // A field on the window's own type is tried first; otherwise the control is found by
            // Name, and the indexing throws if nothing matches.
            object field = form.GetType().GetField(name, Any)?.GetValue(form);
            return field != null ? (T)field : (T)form.Controls.Find(name, true)[0];
        }

        private static void Click(Form1 f, string menuItem)
        {
            ((ToolStripMenuItem)typeof(Form1).GetField(menuItem, Any).GetValue(f)).PerformClick();
        }

        private static VariablesQSORecord Qso(string call, string date, string time, string band, string mode, string name, string state)
        {
            VariablesQSORecord q = new VariablesQSORecord();
            // Every public string field starts empty before the named values are filled in.
            foreach (FieldInfo fi in typeof(VariablesQSORecord).GetFields().Where(fi => fi.FieldType == typeof(string)))
            {
                fi.SetValue(q, "");
            }
            q.fldCall = call;
            q.fldDateStr = date;
            q.fldTimeOnStr = time;
            q.fldBand = band;
            q.fldMode = mode;
            q.fldModeContest = RigInterface.PH_CWorDig(mode);
            // CW contacts get 599 sent and 579 received, the rest 59 and 57, as the ADIF and
            // Cabrillo assertions expect.
            q.fldRstS = mode == "CW" ? "599" : "59";
            q.fldRstR = mode == "CW" ? "579" : "57";
            q.fldNameR = name;
            q.fldState = state;
            // Every contact carries the same comments, which the address labels test looks for in
            // the printed text.
            q.fldComments = "12 Main St, Springfield";
            return q;
        }

        /// <summary>
        /// The log is written in this order, so it is also the key order the call-list assertions
        /// compare with.
        /// </summary>
        private static readonly string[] Calls = { "K1ABC", "W2XYZ", "N3LL", "JA1AA", "DL1ZZ" };

        /// <summary>
        /// A main window on a fresh profile with the five contacts of Calls in its log, listed.
        /// </summary>
        private static Form1 FiveContacts(out string folder)
        {
            string home = StartTests.FreshProfile();
            folder = Path.Combine(home, "files");
            // Files the tests write, such as ADIF, Cabrillo and extra logs, go into this folder
            // under the fresh profile.
            Directory.CreateDirectory(folder);
            Form1 f = StartTests.NewWindow();
            // The station's own call and section appear in the Cabrillo header and QSO lines and
            // in the printed log title.
            Variables.userCall = "W1AW";
            Variables.userSection = "CT";
            QSOList.QSOlist.Clear();
            // Bands are in the log's form; 70 and 125 export as 70cm and 1.25m, as the conversion
            // test shows.
            string[] bands = { "20", "40", "70", "125", "15" };
            string[] modes = { "CW", "USB", "FM", "FT8", "CW" };
            for (int i = 0; i < 5; i++)
            {
                // Contact i gets date and time strings ending in i and the name "Op" + i; for i =
                // 1 that is time 12:31, band 40 and USB, and only the first three get state MA.
                VariablesQSORecord q = Qso(Calls[i], "2026/12/1" + i, "12:3" + i, bands[i], modes[i], "Op" + i, i < 3 ? "MA" : "");
                // Only the first contact has a frequency, so its Cabrillo line reads 14025 while
                // the others show a value derived from the band, such as 7000 for 40.
                q.fldFrequency = i == 0 ? "14.025" : "";
                // The last contact's serial 042 takes the place of the state at the end of its
                // Cabrillo line.
                q.fldSerialNoR = i == 4 ? "042" : "";
                MainWorker.AddRecord(q, 0);
            }
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            MainWorker.ListCallsInMainList(f, ListOf(f), -1);
            return f;
        }

        private static ListView ListOf(Form1 f)
        {
            return (ListView)typeof(Form1).GetField("listView1", Any).GetValue(f);
        }

        private static List<string> CallsInLog()
        {
            return QSOList.QSOlist.Select(q => q.fldCall).ToList();
        }

        private static void ImportAndWait(Form1 f, User user, string file)
        {
            BackgroundWorker importer = (BackgroundWorker)typeof(Form1).GetField("BWADIFImport", Any).GetValue(f);
            Click(f, "mnuImportAdif");
            // Waits at most 400 × 25 ms, about 10 seconds, until the import worker is idle and the
            // completion message has been noted.
            for (int i = 0; i < 400 && (importer.IsBusy || !user.Messages.Any(m => m.StartsWith("ADIF Import Complete."))); i++)
            {
                Thread.Sleep(25);
                Application.DoEvents();
            }
        }

        [Fact]
        public void ExportedWholeLogImportsIntoANewLogAsTheSameContacts()
        {
            Form1 f = FiveContacts(out string folder);
            string adi = Path.Combine(folder, "all.adi");
            // The export's Save dialog is answered with the path of the ADIF file.
            using (new User(FileName(adi)))
            {
                Click(f, "wholeLogToolStripMenuItem");
            }
            string text = File.ReadAllText(adi);
            // Splitting on the end-of-record marker gives one piece more than there are markers,
            // so five markers mean five contacts.
            Assert.Equal(5, text.Split(new[] { "<EOR>" }, StringSplitOptions.None).Length - 1);
            // Dates lose their slashes, times their colons, bands gain units and a frequency is
            // written only where one is set.
            Assert.Contains("<CALL:5>K1ABC <QSO_DATE:8>20261210 <TIME_ON:4>1230 <BAND:3>20m <MODE:2>CW <FREQ:6>14.025 <RST_SENT:3>599 <RST_RCVD:3>579 <NAME:3>Op0 <STATE:2>MA", text);
            Assert.Contains("<BAND:4>70cm <MODE:2>FM", text);
            Assert.Contains("<BAND:5>1.25m", text);

            string firstLog = MainWorker.userPathFile;
            string newLog = Path.Combine(folder, "Second.mdb");
            using (User user = new User(FileName(newLog)))
            {
                // A new log needs no message when its file name is new.
                Click(f, "mnuStartANewContestWithANewDatabaseFileToolStripMenuItem");
                Assert.Empty(user.Messages);
            }
            // The new file is the log in use, and both the list and the list view are empty.
            Assert.Equal(newLog, MainWorker.userPathFile);
            Assert.Empty(QSOList.QSOlist);
            Assert.Equal(0, ListOf(f).VirtualListSize);

            // The import's Open dialog is answered with the file just exported.
            using (User user = new User(FileName(adi)))
            {
                ImportAndWait(f, user, adi);
                Assert.Contains("ADIF Import Complete.|5 records were imported into " + newLog + ".", user.Messages);
            }
            // All five calls come back in the order they were exported.
            Assert.Equal(Calls, CallsInLog());
            VariablesQSORecord back = QSOList.QSOlist[1];
            // The second contact's fields return in the log's own forms, with slashes, colons,
            // band 40 and the comments.
            Assert.Equal(new[] { "2026/12/11", "12:31", "40", "USB", "59", "57", "Op1", "MA", "12 Main St, Springfield" },
                new[] { back.fldDateStr, back.fldTimeOnStr, back.fldBand, back.fldMode, back.fldRstS, back.fldRstR, back.fldNameR, back.fldState, back.fldComments });
            Assert.Equal(5, ListOf(f).VirtualListSize);

            // Opening the first log lists its own five again.
            using (new User(FileName(firstLog)))
            {
                // Opening the first log switches back to it and reloads its five contacts.
                Click(f, "openToolStripMenuItem");
            }
            Assert.Equal(firstLog, MainWorker.userPathFile);
            Assert.Equal(Calls, CallsInLog());
            f.Dispose();
        }

        [Fact]
        public void MalformedRecordsAreReportedAndTheOthersImported()
        {
            Form1 f = FiveContacts(out string folder);
            string adi = Path.Combine(folder, "bad.adi");
            // Record 1 uses lower-case tags, a type after the date's length, seconds, a submode
            // and a county with a state prefix; records 2 to 4 and 6 are the faulty ones, and
            // record 5 is plain.
            File.WriteAllText(adi, "Made by hand\r\n<ADIF_VER:5>3.1.4 <EOH>\r\n" +
                "<call:6>VK2ABC<qso_date:8:D>20261201<time_on:6>010203<band:3>6cm<mode:3>SSB<submode:3>LSB<cnty:9>TX,Harris<eor>\r\n" +
                "<CALL:5>G4XYZ <QSO_DATE:8>2026-1-2 <EOR>\r\n" +
                "<CALL:5>F5ABC <TIME_ON:3>123 <EOR>\r\n" +
                "<QSO_DATE:8>20261203 <EOR>\r\n" +
                "<CALL:5>EA1AA <BAND:4>10m <EOR>\r\n" +
                "<CALL:9>ON4AB <EOR>\r\n");
            using (User user = new User(FileName(adi)))
            {
                // Waits for the import, then reads the single completion report that lists the
                // records skipped.
                ImportAndWait(f, user, adi);
                string report = user.Messages.Single(m => m.StartsWith("ADIF Import Complete."));
                Assert.Contains("2 records were imported", report);
                Assert.Contains("4 records could not be read and were not imported", report);
                Assert.Contains("Record 2: QSO_DATE 2026-1-2 is not YYYYMMDD", report);
                Assert.Contains("Record 3: TIME_ON 123 is not HHMM or HHMMSS", report);
                Assert.Contains("Record 4: no CALL", report);
                Assert.Contains("Record 6: CALL is shorter than its length 9", report);
            }
            // The two readable records are added after the five already in the log.
            Assert.Equal(Calls.Concat(new[] { "VK2ABC", "EA1AA" }), CallsInLog());
            VariablesQSORecord vk = QSOList.QSOlist[5];
            // The date gets slashes, the time colons with seconds, the submode becomes the mode
            // with PH as its contest mode, and the county loses its state prefix.
            Assert.Equal(new[] { "2026/12/01", "01:02:03", "6cm", "LSB", "PH", "Harris" }, new[] { vk.fldDateStr, vk.fldTimeOnStr, vk.fldBand, vk.fldMode, vk.fldModeContest, vk.fldCountyR });
            // The ADIF band 10m is stored as the log's 10.
            Assert.Equal("10", QSOList.QSOlist[6].fldBand);
            f.Dispose();
        }

        [Fact]
        public void BandAndDateFormsConvertBothWays()
        {
            string[] log = { "160", "20", "6", "2", "125", "70", "33", "23", "13", "9", "3", "6cm" };
            string[] adif = { "160m", "20m", "6m", "2m", "1.25m", "70cm", "33cm", "23cm", "13cm", "9cm", "3cm", "6cm" };
            // Each log band maps to its ADIF form, for example 125 to 1.25m and 70 to 70cm.
            Assert.Equal(adif, log.Select(ADIF.BandFormatForExport));
            // Import is given upper-case bands and still returns the log's forms.
            Assert.Equal(log, adif.Select(b => ADIF.BandFormatForImport(b.ToUpper())));
            // A band export does not know becomes empty, while one import does not know is passed
            // through unchanged.
            Assert.Equal("", ADIF.BandFormatForExport("SAT"));
            Assert.Equal("2mm", ADIF.BandFormatForImport("2mm"));
            Assert.Equal("20261201", ADIF.ADIFDateFormat("2026/12/01"));
            Assert.Equal("2026/12/01", ADIF.RegularDateFormat("20261201"));
            Assert.Equal("123456", ADIF.ADIFTimeFormat("12:34:56"));
            Assert.Equal("12:34", ADIF.RegularTimeFormat("1234"));

            // A value's length counts characters, so a value with spaces or a '<' inside reads back whole.
            VariablesQSORecord q = ADIF.ReadRecord("<CALL:4>K1AB<COMMENT:10>a <b> c de<NAME:3>Bob", out string problem);
            Assert.Equal("", problem);
            Assert.Equal(new[] { "K1AB", "a <b> c de", "Bob" }, new[] { q.fldCall, q.fldComments, q.fldNameR });
            // A tag with no length makes the whole record null and names the tag in the problem
            // text.
            Assert.Null(ADIF.ReadRecord("<CALL:4>K1AB<NAME>Bob", out problem));
            Assert.Equal("the tag <NAME> has no length", problem);
        }

        [Fact]
        public void SaveAsWritesACopyThatBecomesTheLog()
        {
            Form1 f = FiveContacts(out string folder);
            string first = MainWorker.userPathFile;
            string copy = Path.Combine(folder, "Archive.mdb");
            using (User user = new User(FileName(copy)))
            {
                // Saving a copy writes the new file and makes it the log in use, while the first
                // file stays on disk.
                Click(f, "archiveLogToolStripMenuItem");
                Assert.Empty(user.Messages);
            }
            Assert.True(File.Exists(first));
            Assert.Equal(copy, MainWorker.userPathFile);
            Assert.Equal(Calls, CallsInLog());
            // The copy holds all five contacts.
            Assert.Equal(5, AccessDatabaseManager.GetDatasetResetCounter(copy, "SELECT fldCall FROM tblContacts").Tables[0].Rows.Count);

            // The log in use is refused as its own copy.
            using (User user = new User(FileName(copy)))
            {
                // Choosing the log in use as the copy's path gives the identical-path message.
                Click(f, "archiveLogToolStripMenuItem");
                Assert.StartsWith("Identical File Name and Path Selected|", user.Messages.Last());
            }
            // The log stays watched for contacts other copies add.
            Assert.True(((System.Windows.Forms.Timer)typeof(Form1).GetField("fileTimer", Any).GetValue(f)).Enabled);
            f.Dispose();
        }

        [Fact]
        public void EraseLogNeedsYesTypedThenLeavesItEmpty()
        {
            Form1 f = FiveContacts(out string folder);
            using (new User(Type("no")))
            {
                // Typing anything but yes leaves all five contacts in place.
                Click(f, "mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem");
            }
            Assert.Equal(5, QSOList.QSOlist.Count);

            using (User user = new User(Type("yes")))
            {
                // Typing yes erases without a message, emptying QSOList, the list view and the
                // file's table.
                Click(f, "mnuStartANewContestUsingTheCurrentDatabaseToolStripMenuItem");
                Assert.Empty(user.Messages);
            }
            Assert.Empty(QSOList.QSOlist);
            Assert.Equal(0, ListOf(f).VirtualListSize);
            Assert.Empty(AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT fldCall FROM tblContacts").Tables[0].Rows);
            f.Dispose();
        }

        [Fact]
        public void BackupNowCopiesTheLogWhereTheOptionsSay()
        {
            Form1 f = FiveContacts(out string folder);
            // Backups go into a Backup folder under the settings path.
            string backupFolder = Path.Combine(MainWorker.userPathSettings, "Backup");
            string second = Path.Combine(folder, "second");
            Directory.CreateDirectory(second);
            // The options window is set for six-day and secondary backups, Backup Now is pressed
            // and the window is closed without OK.
            using (User user = new User(form =>
            {
                Get<CheckBox>(form, "chkSixDay").Checked = true;
                Get<CheckBox>(form, "chkSecondary").Checked = true;
                Get<TextBox>(form, "txtSecondaryPath").Text = second;
                Get<Button>(form, "btnBackupNow").PerformClick();
                form.Close();
            }))
            {
                Click(f, "mnuBackupOptionsToolStripMenuItem");
                Assert.StartsWith("Backup Successful!|", user.Messages.Single());
            }
            // The six-day file is named by day of year mod 6 plus 1, giving 1 to 6; day 100 gives
            // 100 mod 6 = 4, so Day 5.
            string day = "LogData Backup Day " + ((DateTime.Now.DayOfYear % 6) + 1) + ".mdb";
            Assert.Equal(5, AccessDatabaseManager.GetDatasetResetCounter(Path.Combine(backupFolder, day), "SELECT fldCall FROM tblContacts").Tables[0].Rows.Count);
            // A monthly copy is named by year and month.
            Assert.True(File.Exists(Path.Combine(backupFolder, "LogData Backup " + DateTime.Now.ToString("yyyy-MM") + ".mdb")));
            Assert.True(File.Exists(Path.Combine(second, "LogData Backup.mdb")));

            // A secondary folder that is gone is reported, and the options kept by OK are saved.
            using (User user = new User(form =>
            {
                // A secondary folder that does not exist gives its own message instead of a
                // success.
                Get<TextBox>(form, "txtSecondaryPath").Text = second + "-gone";
                Get<Button>(form, "btnBackupNow").PerformClick();
                form.Close();
            }))
            {
                Click(f, "mnuBackupOptionsToolStripMenuItem");
                Assert.StartsWith("Secondary Backup Folder Not Found|", user.Messages[0]);
            }
            // This time six-day backups are turned off and the window is kept with OK.
            using (new User(Press("btnOK", form => Get<CheckBox>(form, "chkSixDay").Checked = false)))
            {
                Click(f, "mnuBackupOptionsToolStripMenuItem");
            }
            // The flag is set true by hand so OnStart, reading the saved options back, shows it
            // false; the last secondary path typed was saved too.
            Backup.SixDayBackupOption = true;
            MainWorker.OnStart();
            Assert.False(Backup.SixDayBackupOption);
            Assert.Equal(second + "-gone", Backup.userSelectedBackupPath);
            f.Dispose();
        }

        [Fact]
        public void CabrilloFileHasTheHeaderAndAQSOLinePerContact()
        {
            Form1 f = FiveContacts(out string folder);
            string log = Path.Combine(folder, "W1AW.log");
            // The first window gets low power and Write, then the file dialog gets the Cabrillo
            // path.
            using (User user = new User(Press("btnWrite", form => Get<ComboBox>(form, "cboPower").SelectedItem = "LOW"), FileName(log)))
            {
                Click(f, "writeCabrilloFileToolStripMenuItem");
                Assert.StartsWith("Cabrillo File Complete.|", user.Messages.Single());
            }
            string[] lines = File.ReadAllLines(log);
            Assert.Equal("START-OF-LOG: 3.0", lines[0]);
            Assert.Contains("CALLSIGN: W1AW", lines);
            Assert.Contains("CATEGORY-POWER: LOW", lines);
            Assert.Contains("LOCATION: CT", lines);
            Assert.Equal("END-OF-LOG:", lines.Last());
            string[] qsos = lines.Where(l => l.StartsWith("QSO:")).ToArray();
            // Each line holds frequency in kHz, mode class, date with dashes, HHMM time, own call,
            // sent report and section, then the other call, received report and state or serial;
            // JA1AA has neither, so its line ends after the report.
            Assert.Equal(new[]
            {
                "QSO: 14025 CW 2026-12-10 1230 W1AW          599 CT     K1ABC         579 MA",
                "QSO:  7000 PH 2026-12-11 1231 W1AW          59  CT     W2XYZ         57  MA",
                "QSO:   432 FM 2026-12-12 1232 W1AW          59  CT     N3LL          57  MA",
                "QSO:   222 DG 2026-12-13 1233 W1AW          59  CT     JA1AA         57",
                "QSO: 21000 CW 2026-12-14 1234 W1AW          599 CT     DL1ZZ         579 042",
            }, qsos);
            f.Dispose();
        }

        /// <summary>
        /// The text of the first PDF the stand-in printer made that is not among those before, or
        /// "" when none comes; cups-pdf writes them into the job owner's home.
        /// </summary>
        private static string PrintedText(string[] before)
        {
            // Fields in the passwd file are colon separated and the sixth is the home directory;
            // the PDFs are read from its PDF folder.
            string pdfFolder = Path.Combine(File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(p => p[0] == Environment.UserName)[5], "PDF");
            // Polls at most 200 × 100 ms, about 20 seconds, for a PDF that was not there before.
            for (int i = 0; i < 200; i++)
            {
                string[] now = Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf") : new string[0];
                string made = now.Except(before).FirstOrDefault();
                if (made != null)
                {
                    // A half-second pause before reading gives writing of the file time to finish.
                    Thread.Sleep(500);
                    // pdftotext with "-" as the output writes the page text to standard output,
                    // which is read whole before waiting for exit.
                    Process p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + made + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                    string text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return text;
                }
                Thread.Sleep(100);
            }
            // An empty result on timeout makes the Contains assertions that follow fail.
            return "";
        }

        private static string[] PdfFiles()
        {
            string pdfFolder = Path.Combine(File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(p => p[0] == Environment.UserName)[5], "PDF");
            return Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf") : new string[0];
        }

        [Fact]
        public void PrintingTheLogAndLabelsGivesPagesHoldingTheContacts()
        {
            // Without the stand-in printer the dialog would stay open after its message (.ci/run adds it).
            Assert.NotEmpty(System.Drawing.Printing.PrinterSettings.InstalledPrinters);
            Form1 f = FiveContacts(out string folder);
            // The folder is listed before printing so only the PDF this print makes is read.
            string[] before = PdfFiles();
            using (new User(Press("btnPrint")))
            {
                Click(f, "mnuPrintLog");
            }
            string printed = PrintedText(before);
            Assert.Contains("Log of W1AW", printed);
            Assert.All(Calls, c => Assert.Contains(c, printed));
            // The columns are wide enough for a whole date and time.
            Assert.Contains("2026/12/10", printed);
            Assert.Contains("12:30", printed);

            before = PdfFiles();
            // Label printing starts at row 2, and the choice stays in PrinterVariables after the
            // window closes.
            using (new User(Press("btnPrint", form => Get<NumericUpDown>(form, "nudRow").Value = 2)))
            {
                Click(f, "mnuPrintAddress");
            }
            printed = PrintedText(before);
            Assert.All(Calls, c => Assert.Contains(c, printed));
            Assert.Contains("12 Main St, Springfield", printed);
            Assert.Equal(2.0, PrinterVariables.StartRow);
            f.Dispose();
        }

        [Fact]
        public void LabelsStartAtTheChosenSlotAndLongListsRunOntoMorePages()
        {
            // Forty contacts, more than fit on one sheet of labels.
            List<VariablesQSORecord> many = Enumerable.Range(0, 40).Select(i => Qso("K" + i, "2026/12/01", "12:00", "20", "CW", "", "")).ToList();
            using (System.Drawing.Bitmap sheet = new System.Drawing.Bitmap(850, 1100))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(sheet))
            {
                // DrawPage takes graphics, page bounds, the list, the first index and the page
                // number, and returns the index of the next record to draw.
                MethodInfo draw = typeof(PrintFormBase).GetMethod("DrawPage", Any);
                System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(72, 72, 468, 648);
                PrinterVariables.StartRow = 3;
                PrinterVariables.StartColumn = 2;
                using (frmPrintAddress labels = new frmPrintAddress())
                {
                    // 30 labels a sheet; rows 1 and 2 and the first label of row 3 are used up.
                    Assert.Equal(23, draw.Invoke(labels, new object[] { g, bounds, many, 0, 1 }));
                    Assert.Equal(40, draw.Invoke(labels, new object[] { g, bounds, many, 23, 2 }));
                }
                PrinterVariables.StartRow = 1;
                PrinterVariables.StartColumn = 1;
                using (frmPrintQSLStrip strips = new frmPrintQSLStrip())
                {
                    // Strips start at the first slot and 8 fit on a page, so page 1 returns 8.
                    Assert.Equal(8, draw.Invoke(strips, new object[] { g, bounds, many, 0, 1 }));
                }
            }
        }

        [Fact]
        public void FileLocationsAndTextViewerShowWhatTheyAreGiven()
        {
            Form1 f = FiveContacts(out string folder);
            string shown = null;
            // The step reads the log file path shown by the window, then closes it.
            using (new User(form => { shown = Get<TextBox>(form, "txtLogFile").Text; form.Close(); }))
            {
                Click(f, "showFileLocationsToolStripMenuItem");
            }
            Assert.Equal(MainWorker.userPathFile, shown);

            using (new User(form => { shown = form.Text + "|" + Get<TextBox>(form, "txtView").Text; form.Close(); }))
            {
                // Opens the text viewer with the shortcut list; the step records its title and
                // text and closes it.
                MainWorker.DisplayShortcutListForm(f);
            }
            Assert.StartsWith("Shortcut List  (Ctrl + O)|", shown);
            Assert.Contains("Ctrl + B  Backup Options", shown);
            f.Dispose();
        }
    }
}
