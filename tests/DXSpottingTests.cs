/*
 * Drives the program's DX spotting through its own windows and static state, mostly by reflection
 * on private fields and event handlers. Spot lines are built in the cluster's column layout. They
 * are either fed straight to a main window's TCPDataHasArrived or, in the first test, served by a
 * loopback listener after a timer answers the setup window. The spot table, log, filters and alert
 * options are static and shared by every window in the process, so most tests start from a fresh
 * profile and ResetSpotting. Tests that change files, console output, the watch list or the user's
 * call put them back in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// DX spotting: the cluster connection from the setup window to the listed spots,
    /// working, posting and alerting, then the rules they rest on, then the windows that show
    /// the spots. A small cluster is played here by a TcpListener on a free port.
    /// </summary>
    [Collection("Program")]
    public class DXSpottingTests
    {
        /// <summary>
        /// Lets the helpers below reach private and static members as well as public instance ones.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Reads a field by name, public or not; a wrong name makes GetField return null so
        /// GetValue throws, and a wrong type throws on the cast.
        /// </summary>
        private static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        /// <summary>
        /// Passing a Type as target calls a static method of that type with no instance. GetMethod
        /// looks by name only, so an overloaded name throws AmbiguousMatchException.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            return t.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Searches all nested controls and takes the first match; a missing name throws on the [0]
        /// index.
        /// </summary>
        private static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        // A cluster line in the columns the parser reads: frequency ending at column 24, call at
        // 26, comment at 39, time at 70.
        private static string Spot(string spotter, string khz, string call, string comment = "")
        {
            // With spotter W1AW the head is 11 characters, so the frequency is padded to 14 and
            // "14025.0" gets seven spaces in front. A spotter over 18 characters makes the width
            // negative and PadLeft throws. A call over 13 or a comment over 31 characters is not
            // cut and pushes the later columns right.
            string head = "DX de " + spotter + ":";
            return head + khz.PadLeft(25 - head.Length) + " " + call.PadRight(13) + comment.PadRight(31) + "1200Z";
        }

        private static VariablesQSORecord Qso(string call, string country, string band, string mode, string qslr = "N")
        {
            VariablesQSORecord q = new VariablesQSORecord();
            // Every public string field is set to "" first so nothing read from the record is
            // null; then only the fields the tests use are filled.
            foreach (FieldInfo fi in typeof(VariablesQSORecord).GetFields())
            {
                if (fi.FieldType == typeof(string))
                {
                    fi.SetValue(q, "");
                }
            }
            q.fldCall = call;
            q.fldCountryWorked = country;
            q.fldBand = band;
            q.fldMode = mode;
            q.fldQSLR = qslr;
            // Always 14.0250 MHz, which the posting check expects back as 14025.0 kHz.
            q.fldFrequency = "14.0250";
            return q;
        }

        private static void Pump(Func<bool> done, int ms = 10000)
        {
            // Polls done up to ms/20 times, pumping window messages between 20 ms sleeps, so form
            // timers, BeginInvoke calls and control updates run on this thread. On timeout it just
            // returns and the asserts that follow fail; below 20 ms it does no rounds.
            for (int i = 0; i < ms / 20 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Options of the spotting code at their defaults, an empty spot table and log.
        /// </summary>
        private static void ResetSpotting()
        {
            // Clears the static log and spot table and puts the filter, alert and band options
            // back, so one test's spots or settings do not reach the next.
            QSOList.QSOlist.Clear();
            DXSpotsListACLog.DXSpotslist.Clear();
            DXFiltering.counterSpot = -1;
            DXFiltering.HiddenBands.Clear();
            DXFiltering.HiddenModes.Clear();
            DXFiltering.BlockDuplicates = false;
            DXFiltering.ReturnSubSegmentModesOnDXSpots = true;
            DXFiltering.PauseDXSpotsScrolling = false;
            Variables.NewAlertSetting = 1;
            Variables.currentBand = "20";
            WatchList.WatchListAudioAlert = 2;
            WatchList.ShowWatchListFormOnDXSpot = true;
            WatchList.WatchListFoundDuration = 0;
        }

        /// <summary>
        /// Plays the cluster: asks for the call, then sends the given lines; keeps what the client sends.
        /// </summary>
        private sealed class Cluster : IDisposable
        {
            public readonly int Port;
            public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
            /// <summary>
            /// Port 0 lets the system pick a free loopback port; Port is read only after Start,
            /// once the listener is bound.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private TcpClient client;

            public Cluster(params string[] lines)
            {
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // One background thread serves one client. It prompts with no line end, takes the
                // first line as the login answer, so that answer is always first in Received. It
                // sends all lines in one flush, then records each line the client sends until the
                // stream ends.
                new Thread(() =>
                {
                    // Stopping the listener or closing the client in Dispose makes the accept or
                    // read throw; the exception is swallowed because an unhandled one on this
                    // thread would end the test process.
                    try
                    {
                        client = listener.AcceptTcpClient();
                        StreamReader r = new StreamReader(client.GetStream(), Encoding.ASCII);
                        StreamWriter w = new StreamWriter(client.GetStream(), Encoding.ASCII);
                        w.Write("login: ");
                        w.Flush();
                        Received.Enqueue(r.ReadLine());
                        foreach (string l in lines)
                        {
                            w.Write(l + "\r\n");
                        }
                        w.Flush();
                        string s;
                        while ((s = r.ReadLine()) != null)
                        {
                            Received.Enqueue(s);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // The program's telnet side is closed first, then the listener and the accepted
                // client; client stays null if no connection was ever accepted.
                MainWorker.telnetWorker.CloseTelnet();
                listener.Stop();
                if (client != null)
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Fills the setup window the way a user would when it opens, and presses OK.
        /// </summary>
        private static void AnswerSetup(int port, params string[] hiddenBands)
        {
            // A 50 ms form timer waits for the setup window, so the answer can be queued before
            // the menu click that opens it and still run if that click waits in the window's own
            // message loop.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += delegate
            {
                Form fr = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x is frmDXSpotting);
                if (fr == null)
                {
                    return;
                }
                // Disposed on the first tick that finds the window, so the setup is answered once.
                t.Dispose();
                Find<CheckBox>(fr, "chkEnabled").Checked = true;
                Find<TextBox>(fr, "txtHost").Text = "127.0.0.1";
                Find<TextBox>(fr, "txtPort").Text = port.ToString();
                Find<CheckBox>(fr, "chkKeepAlive").Checked = true;
                // Two minutes, matching the two keep-alive counter steps the first test makes
                // before it expects a blank line.
                Find<TextBox>(fr, "txtKeepAliveMinutes").Text = "2";
                CheckedListBox bands = Find<CheckedListBox>(fr, "clbBands");
                foreach (string b in hiddenBands)
                {
                    // Each named band is unchecked by its item text; a band not in the list gives
                    // index -1 and SetItemChecked throws.
                    bands.SetItemChecked(bands.Items.IndexOf(b), false);
                }
                // OK is clicked through BeginInvoke so it runs after this tick handler returns,
                // with all fields already filled.
                fr.BeginInvoke((MethodInvoker)delegate { Find<Button>(fr, "btnOK").PerformClick(); });
            };
            t.Start();
        }

        [Fact]
        public void SetupConnectsAndListsRatedSpotsAlertsOnTheWatchListAndPostsTheLastContact()
        {
            StartTests.FreshProfile();
            TextWriter console = Console.Out;
            StringWriter spoken = new StringWriter();
            string[] spots =
            {
                Spot("W1AW", "14025.0", "JA1ABC", "CQ up 2"),
                Spot("DL1XYZ", "14195.0", "VK2ABC", "loud"),
                Spot("G4ABC", "7010.5", "ZS6XYZ"),
                Spot("K3LR", "7185.0", "PY2ABC"),
                Spot("EA3XX", "21074.0", "F5ABC", "FT8"),
                Spot("N1MM", "21280.0", "DL5ABC"),
                Spot("N1MM", "18080.0", "SM5ABC"),
                Spot("K3LR", "14200.0", "OH2BH", "watch me"),
            };
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            using (Cluster cluster = new Cluster(spots))
            {
                Get<System.Windows.Forms.Timer>(user, "looking").Stop();
                // Every Form1 built in this process subscribed to the one cluster reader; only
                // this window may take its lines.
                typeof(TelnetWorker).GetField("DataArrived", Any).SetValue(MainWorker.telnetWorker, null);
                MainWorker.telnetWorker.Subscribe(user.Window.TCPDataHasArrived);
                ResetSpotting();
                // Japan logged on 20 m CW without a QSL, which rates the JA1ABC spot
                // 'Unconfirmed!' and is the contact posted later.
                QSOList.QSOlist.Add(Qso("JA7XYZ", "Japan", "20", "CW"));
                // Watching OH2BH makes its spot speak and open the found window that the Pump
                // below waits for.
                WatchList.AddWatchListItem("OH2BH", "Martti");
                // Speech alerts appear on console output as '[speech] ...' lines, so output is
                // caught here and restored in finally.
                Console.SetOut(spoken);
                try
                {
                    // Queued before the click; hides 17 m, so the SM5ABC spot on 18080 kHz is
                    // dropped.
                    AnswerSetup(cluster.Port, "17");
                    Call(user.Window, "configureToolStripMenuItem_Click", null, EventArgs.Empty);
                    ListView lv = Get<ListView>(user.Window, "lvDXSpot");
                    // Eight spots less the one on 17 m leave seven.
                    Pump(() => lv.Items.Count >= 7 && Application.OpenForms.OfType<frmWatchListFound>().Any());

                    // The client answered the login prompt with W1AW.
                    Assert.Equal("W1AW", cluster.Received.First());
                    Assert.True(lv.Visible);
                    // Newest first; the 17 m spot is filtered out.
                    Assert.Equal(new[] { "OH2BH", "DL5ABC", "F5ABC", "PY2ABC", "ZS6XYZ", "VK2ABC", "JA1ABC" }, lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                    ListViewItem ja = lv.Items[6];
                    // JA1ABC on 14025 kHz: 14.0250 MHz, with 20 m and CW from the frequency, and
                    // 'Unconfirmed!' in orange-red because Japan is logged on 20 m CW without a
                    // QSL received.
                    Assert.Equal(new[] { "14.0250", "Japan", "20", "CW", "Unconfirmed!" }, new[] { 2, 3, 4, 5, 6 }.Select(c => ja.SubItems[c].Text));
                    Assert.Equal(Color.OrangeRed, ja.SubItems[6].ForeColor);
                    // Index 2 is F5ABC on 21074 kHz: 15 m, FT8, and 'New!' in red, as France is
                    // not in the log.
                    Assert.Equal(new[] { "15", "FT8", "New!" }, new[] { 4, 5, 6 }.Select(c => lv.Items[2].SubItems[c].Text));
                    Assert.Equal(Color.Red, lv.Items[2].SubItems[6].ForeColor);
                    // 14200 kHz gives 20 m and SSB in the spoken alert.
                    Assert.Contains("[speech] OH2BH, Martti, 20, SSB", spoken.ToString());
                    Assert.Contains("OH2BH", Application.OpenForms.OfType<frmWatchListFound>().First().Controls[0].Text);

                    // Working a spot fills the entry from it.
                    ja.Selected = true;
                    // The click handler works the selected item, so the item is selected first.
                    Call(user.Window, "lvDXSpot_Click", lv, EventArgs.Empty);
                    Assert.Equal(new[] { "JA1ABC", "20", "CW" }, new[] { "txtEntryCall", "txtEntryBand", "txtEntryMode" }.Select(n => Get<Control>(user.Window, n).Text));
                    // Compared as a number so the text format of the frequency does not matter.
                    Assert.Equal(14.025, double.Parse(Get<Control>(user.Window, "txtEntryFrequency").Text));

                    // Posting the last contact sends it to the cluster.
                    Call(user.Window, "btnSpotLast_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    // The DX command is expected to carry the last contact's 14.0250 MHz as
                    // 14025.0 kHz and its call.
                    Pump(() => cluster.Received.Any(s => s.StartsWith("DX ")), 3000);
                    Assert.Contains("DX 14025.0 JA7XYZ", cluster.Received);

                    // Keep-alive: a blank line after the set number of quiet minutes.
                    MainWorker.telnetWorker.IncrementKeepAliveCounter();
                    // After one step of a two-minute setting nothing is sent yet; the short sleep
                    // gives any line sent time to arrive.
                    Thread.Sleep(300);
                    Assert.DoesNotContain("", cluster.Received);
                    MainWorker.telnetWorker.IncrementKeepAliveCounter();
                    // The second step reaches the two minutes and a blank line arrives, read back
                    // as the empty string.
                    Pump(() => cluster.Received.Contains(""), 3000);
                    Assert.Contains("", cluster.Received);
                }
                finally
                {
                    Console.SetOut(console);
                    // ToList copies the open forms first, since closing a form changes that
                    // collection.
                    foreach (Form fr in Application.OpenForms.OfType<frmWatchListFound>().ToList())
                    {
                        fr.Close();
                    }
                    WatchList.RemoveWatchListItem("OH2BH");
                }
            }
        }

        /// <summary>
        /// A main window built but not shown, on a fresh profile, with the spots given fed to it
        /// as the cluster reader hands them on.
        /// </summary>
        private static Form1 FormWithSpots(params string[] lines)
        {
            // Fresh profile, a new window, then the reset, so the fed spots land in an empty
            // table.
            StartTests.FreshProfile();
            Form1 f = StartTests.NewWindow();
            ResetSpotting();
            Feed(f, lines);
            return f;
        }

        /// <summary>
        /// Hands each line to the window as one line of cluster data, in order, on the test thread.
        /// </summary>
        private static void Feed(Form1 f, params string[] lines)
        {
            foreach (string l in lines)
            {
                f.TCPDataHasArrived(l);
            }
        }

        /// <summary>
        /// Reads the four entry boxes that the spot windows fill when a spot is worked.
        /// </summary>
        private static void Entry(Form1 f, out string call, out string frequency, out string band, out string mode)
        {
            call = Get<Control>(f, "txtEntryCall").Text;
            frequency = Get<Control>(f, "txtEntryFrequency").Text;
            band = Get<Control>(f, "txtEntryBand").Text;
            mode = Get<Control>(f, "txtEntryMode").Text;
        }

        [Fact]
        public void LargeWindowCopiesTheSpotListFollowsNewSpotsAndWorksAClickedSpot()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Get<System.Windows.Forms.Timer>(user, "looking").Stop();
                Form1 f = user.Window;
                ResetSpotting();
                Feed(f, Spot("W1AW", "14025.0", "JA1ABC"), Spot("K3LR", "7185.0", "PY2ABC"));
                // Opens the large spot window, which is expected to start with copies of the spots
                // already listed.
                Call(f, "ShowSeparateDXForm");
                frmDXSpotsLarge large = (frmDXSpotsLarge)DXFiltering.SeparateDXForm;
                ListView lv = Get<ListView>(large, "lvSpots");
                // A spot fed after opening must reach the large window too, newest first.
                Feed(f, Spot("N1MM", "21280.0", "DL5ABC"));
                Application.DoEvents();

                Assert.Equal(new[] { "DL5ABC", "PY2ABC", "JA1ABC" }, lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                // After half a second of messages the list is expected to stay scrolled to the
                // newest spot at the top.
                Pump(() => false, 500);
                Assert.Equal(0, lv.TopItem.Index);
                Assert.Equal("Frequency", lv.Columns[2].Text);

                lv.Items[1].Selected = true;
                // PY2ABC on 7185 kHz gives 7.1850, 40 m and SSB in the entry.
                Call(large, "lvSpots_Click", lv, EventArgs.Empty);
                string call, frequency, band, mode;
                Entry(f, out call, out frequency, out band, out mode);
                Assert.Equal(new[] { "PY2ABC", "7.1850", "40", "SSB" }, new[] { call, frequency, band, mode });

                large.Close();
                // Closing the window clears the shared reference to it.
                Assert.Null(DXFiltering.SeparateDXForm);
            }
        }

        private static VariablesDXSpotRecordACLog Last()
        {
            // The newest record is the last in the table, though the list views show newest first.
            return DXSpotsListACLog.DXSpotslist[DXSpotsListACLog.DXSpotslist.Count - 1];
        }

        [Fact]
        public void SpotLinesAreReadByColumnWithBandAndModeFromTheFrequency()
        {
            // The frequency here ends one column earlier than Spot puts it, and the comment keeps
            // its double spaces; the spotter keeps its colon and Japan comes from the call.
            Form1 f = FormWithSpots("DX de K1ABC:     14025.0  JA1ABC       CQ  up 2  pse" + new string(' ', 18) + "1234Z");
            Assert.Equal(new[] { "JA1ABC", "14.0250", "20", "CW", "CQ  up 2  pse", "K1ABC:", "1234Z", "Japan" },
                new[] { Last().dxCall, Last().dxFrequency, Last().dxBand, Last().dxMode, Last().dxComments, Last().dxFrom, Last().dxDateTime2, Last().dxQTH });

            // A SH/DX line is put in the same columns; an FT8 watering hole gives FT8, the phone
            // end SSB; a short or chat line and an unknown prefix are handled.
            Feed(f, "   7074.0  PY2ABC      18-Dec-2026 1530Z  ft8 loud              <DL1XYZ>",
                "DX de W1AW:       3790.0 VK2ABC",
                "DX de W1AW:        3790.0 VK2ABC       lsb",
                "W1AW de K1TTT > hello",
                Spot("W1AW", "14010.0", "QQ1XYZ"));
            List<VariablesDXSpotRecordACLog> l = DXSpotsListACLog.DXSpotslist;
            // Of the five lines fed here three make records: the chat line and one of the two 3790
            // kHz lines make none.
            Assert.Equal(4, l.Count);
            // The SH/DX line's spotter comes from <DL1XYZ> with the brackets gone and a colon
            // added, and 7074 kHz gives FT8.
            Assert.Equal(new[] { "PY2ABC", "7.0740", "40", "FT8", "DL1XYZ:", "1530Z" }, new[] { l[1].dxCall, l[1].dxFrequency, l[1].dxBand, l[1].dxMode, l[1].dxFrom, l[1].dxDateTime2 });
            Assert.Equal(new[] { "VK2ABC", "80", "SSB" }, new[] { l[2].dxCall, l[2].dxBand, l[2].dxMode });
            // An unknown prefix gets no country and no rating.
            Assert.Equal(new[] { "", "QQ1 *", "" }, new[] { l[3].dxQTH, l[3].dxPrefix, l[3].dxStatus });
            f.Dispose();
        }

        [Fact]
        public void FiltersLeaveOutContinentBandModeAndWorkedCalls()
        {
            Form1 f = FormWithSpots();
            string file = MainWorker.userPathSettings + "/DXSpottingSettings.xml";
            // DISPLAYOC False hides Oceania, HIDEBANDS hides 17 and 15 m, HIDEMODES hides DIG and
            // duplicates are blocked, all read through LoadTelnetSettings.
            File.WriteAllText(file, "<UserPreferences><Preference Key=\"DISPLAYOC\" Value=\"False\" /><Preference Key=\"HIDEBANDS\" Value=\"17,15\" />"
                + "<Preference Key=\"HIDEMODES\" Value=\"DIG\" /><Preference Key=\"BLOCKDUPLICATES\" Value=\"True\" /></UserPreferences>");
            MainWorker.telnetWorker.LoadTelnetSettings(file);
            // Logging JA1ABC on 20 m SSB makes its phone spot a worked call.
            QSOList.QSOlist.Add(Qso("JA1ABC", "Japan", "20", "SSB"));
            try
            {
                // Dropped in turn: VK2ABC for its continent, JA2ABC on 15 m, JA3ABC at 14074 kHz
                // as a digital mode, JA1ABC on phone as already worked, OH2BH on 17 m; only JA1ABC
                // on CW stays.
                Feed(f, Spot("W1AW", "14195.0", "VK2ABC"), Spot("W1AW", "21025.0", "JA2ABC"), Spot("W1AW", "14074.0", "JA3ABC"),
                    Spot("W1AW", "14250.0", "JA1ABC"), Spot("W1AW", "14025.0", "JA1ABC"), Spot("W1AW", "18080.0", "OH2BH"));
                Assert.Equal(new[] { "JA1ABC" }, DXSpotsListACLog.DXSpotslist.Select(x => x.dxCall));
                Assert.Equal("CW", Last().dxMode);
                // PassFilter gives the same answers directly: CW on 20 m passes, while USB on 20 m
                // is refused like the worked SSB contact.
                Assert.True(DXFiltering.PassFilter(DateTime.UtcNow, "JA1ABC", "14.0250", "", "", "", "", "", "", "", "", "", "", "", "20", "CW"));
                Assert.False(DXFiltering.PassFilter(DateTime.UtcNow, "JA1ABC", "14.2500", "", "", "", "", "", "", "", "", "", "", "", "20", "USB"));
            }
            finally
            {
                // Writes DISPLAYOC back to True and reloads so later tests see Oceania again.
                File.WriteAllText(file, "<UserPreferences><Preference Key=\"DISPLAYOC\" Value=\"True\" /></UserPreferences>");
                MainWorker.telnetWorker.LoadTelnetSettings(file);
                f.Dispose();
            }
        }

        [Fact]
        public void SpotsAreRatedNeededOrWorkedByTheAlertSetting()
        {
            Form1 f = FormWithSpots();
            QSOList.QSOlist.Add(Qso("JA7XYZ", "Japan", "20", "CW"));
            // Australia confirmed ('Y') on 40 m SSB, next to the unconfirmed Japan.
            QSOList.QSOlist.Add(Qso("VK3XYZ", "Australia", "40", "SSB", "Y"));
            // Feeds one line and returns the rating that the newest record got.
            Func<string, string> rate = line => { Feed(f, line); return Last().dxStatus; };

            Assert.Equal("Unconfirmed!", rate(Spot("W1AW", "14025.0", "JA1ABC")));
            // With setting 1 the rating goes by country: Japan on 15 m is still 'Unconfirmed!',
            // and Australia on 20 m is 'Confirmed' from its 40 m QSL.
            Assert.Equal("Unconfirmed!", rate(Spot("W1AW", "21025.0", "JA1ABC")));
            Assert.Equal("Confirmed", rate(Spot("W1AW", "14195.0", "VK2ABC")));
            Assert.Equal("New!", rate(Spot("W1AW", "14195.0", "PY2ABC")));
            // A spot asking for something is not rated.
            Assert.Equal("", rate(Spot("W1AW", "14195.0", "ZS6ABC", "pse QSL")));

            // Setting 2 also rates by band: Japan on 15 m becomes 'New!' while 20 m CW stays
            // 'Unconfirmed!'.
            Variables.NewAlertSetting = 2;
            Assert.Equal("New!", rate(Spot("W1AW", "21025.0", "JA1ABC")));
            Assert.Equal("Unconfirmed!", rate(Spot("W1AW", "14025.0", "JA1ABC")));
            // Setting 0 rates nothing.
            Variables.NewAlertSetting = 0;
            Assert.Equal("", rate(Spot("W1AW", "14195.0", "PY2ABC")));
            f.Dispose();
        }

        [Fact]
        public void AWatchedCallAlertsThroughTheTimerAndMyCallSpottedIsTold()
        {
            Form1 f = FormWithSpots();
            // A hand-edited line holding only a call is kept and the lines after it still load
            // (an error window the load opens is closed).
            File.WriteAllText(MainWorker.userPathSettings + "\\WatchList.txt", "\"K1ABC\"\r\n\"OH2BH\",\"Martti\"\r\n");
            using (System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // Every window but the main windows is closed each 100 ms while the file loads, so
                // an error window cannot block the test.
                close.Tick += delegate { foreach (Form w in Application.OpenForms.Cast<Form>().Where(w => !(w is Form1)).ToList()) { w.Close(); } };
                close.Start();
                WatchList.OpenWatchListFile();
            }
            // The call-only line gets an empty description.
            Assert.Equal(new[] { "K1ABC ", "OH2BH Martti" }, WatchList.WatchListRecords.WatchlistRecords.Select(w => w.Call + " " + w.Description));
            TextWriter console = Console.Out;
            StringWriter spoken = new StringWriter();
            Console.SetOut(spoken);
            try
            {
                // OH2BHX does not match the watched OH2BH, so the found-window timer stays off.
                Feed(f, Spot("W1AW", "18080.0", "OH2BHX"));
                Assert.False(Get<System.Windows.Forms.Timer>(f, "tmrDisplayWatchListForm").Enabled);
                // The exact call starts the timer, speaks the alert and writes it to the dialogue
                // label.
                Feed(f, Spot("W1AW", "14200.0", "OH2BH", "up 5"));
                Assert.True(Get<System.Windows.Forms.Timer>(f, "tmrDisplayWatchListForm").Enabled);
                Assert.Contains("[speech] OH2BH, Martti, 20, SSB", spoken.ToString());
                Assert.StartsWith("Watch List Spot!:  OH2BH  14.2000  SSB  Martti", Get<Label>(f, "lblDialogue").Text);

                // Running the tick by hand opens the found window, with the call in its first
                // control, and stops the timer.
                Call(f, "tmrDisplayWatchListForm_Tick", null, EventArgs.Empty);
                frmWatchListFound found = Application.OpenForms.OfType<frmWatchListFound>().Single();
                Assert.Equal("OH2BH", found.Controls[0].Text);
                Assert.False(Get<System.Windows.Forms.Timer>(f, "tmrDisplayWatchListForm").Enabled);
                found.Close();

                // With the user's call set, a spot of that call is reported in the dialogue with
                // the spotter, colon kept, and the frequency in MHz.
                Variables.userCall = "W1XYZ";
                Feed(f, Spot("DL1ABC", "14030.0", "W1XYZ"));
                Assert.StartsWith("You've been spotted by DL1ABC:  14.0300", Get<Label>(f, "lblDialogue").Text);
            }
            finally
            {
                Console.SetOut(console);
                WatchList.RemoveWatchListItem("OH2BH");
                WatchList.RemoveWatchListItem("K1ABC");
                Variables.userCall = "";
                f.Dispose();
            }
        }

        [Fact]
        public void CtrlShiftZStepsUpTheSpotsOfTheBandAndWrapsRound()
        {
            Form1 f = FormWithSpots(Spot("W1AW", "14195.0", "VK2ABC"), Spot("W1AW", "14025.0", "JA1ABC"), Spot("W1AW", "7010.0", "ZS6XYZ"));
            Variables.currentBand = "20";
            List<string> calls = new List<string>();
            // Three steps from an empty entry go from the lower 20 m frequency up to the higher,
            // then round to the lowest again; the 40 m spot is never chosen.
            for (int i = 0; i < 3; i++)
            {
                // What Ctrl+Shift+Z runs after clearing the entry.
                Call(f, "ClearLocalAllEntryTextBoxes");
                DXFiltering.JumpToNextSpot(f, Get<TextBox>(f, "txtEntryCall"), Get<TextBox>(f, "txtEntryFrequency"));
                string call, frequency, band, mode;
                Entry(f, out call, out frequency, out band, out mode);
                calls.Add(call + " " + frequency + " " + band + " " + mode);
            }
            Assert.Equal(new[] { "JA1ABC 14.0250 20 CW", "VK2ABC 14.1950 20 SSB", "JA1ABC 14.0250 20 CW" }, calls);
            f.Dispose();
        }

        [Fact]
        public void ColumnHeadersItemSwitchesTheHeadersAndTheSettingIsKept()
        {
            Form1 f = FormWithSpots();
            // Starting from false, one click turns the headers on.
            Variables.DisplayDXColumnHeaders = false;
            ToolStripMenuItem item = Get<ToolStripMenuItem>(f, "displayDXColumnHeadersToolStripMenuItem1");
            item.PerformClick();
            Assert.True(item.Checked);
            Assert.Equal(ColumnHeaderStyle.Nonclickable, Get<ListView>(f, "lvDXSpot").HeaderStyle);
            // Saving, clearing the flag and starting again shows that the setting comes back from
            // the saved settings.
            MainWorker.SaveSettings("");
            Variables.DisplayDXColumnHeaders = false;
            MainWorker.OnStart();
            Assert.True(Variables.DisplayDXColumnHeaders);
            // A second click turns the headers off again.
            item.PerformClick();
            Assert.Equal(ColumnHeaderStyle.None, Get<ListView>(f, "lvDXSpot").HeaderStyle);
            f.Dispose();
        }

        [Fact]
        public void BandMapListsTheCurrentBandByFrequencyAndWorksAClickedSpot()
        {
            Form1 f = FormWithSpots(Spot("W1AW", "14195.0", "VK2ABC"), Spot("W1AW", "7010.0", "ZS6XYZ"), Spot("W1AW", "14025.0", "JA1ABC"));
            Variables.currentBand = "20";
            // Only spots on the current band are listed, lowest frequency first.
            Call(f, "bandMapToolStripMenuItem_Click", null, EventArgs.Empty);
            frmBandMap map = Application.OpenForms.OfType<frmBandMap>().Single();
            ListView lv = Get<ListView>(map, "lvBandMap");
            Assert.Equal(new[] { "JA1ABC", "VK2ABC" }, lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            Assert.Equal(Color.Red, lv.Items[0].ForeColor);

            // A band change and a new spot show at the next refresh.
            Variables.currentBand = "40";
            Feed(f, Spot("W1AW", "7001.0", "PY2ABC"));
            // The refresh tick is run by hand instead of waiting on the timer; it picks up both
            // the band change and the new spot.
            Call(map, "tmrRefresh_Tick", null, EventArgs.Empty);
            Assert.Equal(new[] { "PY2ABC", "ZS6XYZ" }, lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

            Variables.currentBand = "20";
            Call(map, "tmrRefresh_Tick", null, EventArgs.Empty);
            lv.Items[1].Selected = true;
            Call(map, "lvBandMap_Click", lv, EventArgs.Empty);
            string call, frequency, band, mode;
            Entry(f, out call, out frequency, out band, out mode);
            // VK2ABC on 14195 kHz fills the entry with 20 m and SSB.
            Assert.Equal(new[] { "VK2ABC", "14.1950", "20", "SSB" }, new[] { call, frequency, band, mode });
            map.Close();
            f.Dispose();
        }

        [Fact]
        public void NotesListShowsTheNotesAndWorksOrDropsOne()
        {
            Form1 f = FormWithSpots(Spot("W1AW", "14025.0", "JA1ABC"));
            MainWorker.NotesList.Clear();
            // The no-argument add takes the call from CW.CallField; the test expects it with
            // 14.0250, the frequency of JA1ABC's spot.
            CW.CallField = "JA1ABC";
            MainWorker.AddNotesListItem();
            frmNotesList notes = new frmNotesList { Owner = f };
            notes.Show();
            // Added while the window is open and listed first, so the window follows adds and
            // shows the newest note on top.
            MainWorker.AddNotesListItem("DL5ABC", "21.2800");
            ListView lv = Get<ListView>(notes, "lvNotes");
            Assert.Equal(new[] { "DL5ABC 21.2800", "JA1ABC 14.0250" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
            Assert.True(MainWorker.NotesListFormDisplaying);

            lv.Items[0].Selected = true;
            Call(notes, "lvNotes_Click", lv, EventArgs.Empty);
            string call, frequency, band, mode;
            Entry(f, out call, out frequency, out band, out mode);
            // 21.2800 MHz gives 15 m and SSB.
            Assert.Equal(new[] { "DL5ABC", "21.2800", "15", "SSB" }, new[] { call, frequency, band, mode });

            Call(notes, "btnDelete_Click", null, EventArgs.Empty);
            // Delete drops the selected note; the list holds 'call|frequency' strings.
            Assert.Equal(new[] { "JA1ABC|14.0250" }, MainWorker.NotesList);
            Assert.Single(lv.Items);
            notes.Close();
            Assert.False(MainWorker.NotesListFormDisplaying);
            f.Dispose();
        }

        [Fact]
        public void SummaryGraphCountsTheSpotsOfEachBand()
        {
            Form1 f = FormWithSpots(Spot("W1AW", "14195.0", "VK2ABC"), Spot("W1AW", "7010.0", "ZS6XYZ"), Spot("W1AW", "14025.0", "JA1ABC", "pse"));
            Call(f, "dXSpotsSummaryGraphToolStripMenuItem_Click", null, EventArgs.Empty);
            frmDXSpotsSummaryGraph graph = Application.OpenForms.OfType<frmDXSpotsSummaryGraph>().Single();
            // Per band the first count takes every spot and the second leaves out the spot with
            // 'pse' in its comment: 20 m has 2 and 1, 40 m has 1 and 1.
            Assert.Equal(new[] { "20 2 1", "40 1 1" }, frmDXSpotsSummaryGraph.CountByBand().Select(c => c.Key + " " + c.Value[0] + " " + c.Value[1]));
            // Refresh paints the graph once so its drawing code runs before the close.
            graph.Refresh();
            graph.Close();
            f.Dispose();
        }

        [Fact]
        public void SpotsArePinnedOnAnOpenWorldMapAndPinsChangeAndExpire()
        {
            Form1 f = FormWithSpots(Spot("W1AW", "14025.0", "JA1ABC"));
            Call(f, "spotMapToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.True(TelvalinExtensions.IsWorldMapActive);
            WorldMap map = TelvalinExtensions.worldMap;
            // Only spots fed after the map opened are pinned, and QQ1XYZ with no country gets no
            // pin, so VK2ABC is the one marker.
            Feed(f, Spot("W1AW", "14195.0", "VK2ABC"), Spot("W1AW", "14010.0", "QQ1XYZ"));
            System.Collections.IList markers = Get<System.Collections.IList>(map, "markers");
            Assert.Single(markers);
            Assert.Equal("VK2ABC 20 SSB NEW!", Get<string>(markers[0], "Text"));
            // The country list keeps west positive (-132.33); the map takes east positive.
            Assert.Equal(132.33, Get<double>(markers[0], "Longitude"), 2);
            Assert.Equal(Color.Purple, Get<Color>(markers[0], "Colour"));

            // Changing the icon to the blue pin recolours the marker.
            map.SetIcon("VK2ABC", "blue-pin.png");
            Assert.Equal(Color.Blue, Get<Color>(markers[0], "Colour"));
            map.AddMarker(10, 20, "K1ABC", true, 0, false, false, false, "red-pin.png", null, null, "14.0", "20", "CW", null);
            map.Refresh();
            // After K1ABC is added, one expire tick leaves a single marker.
            Call(map, "tmrExpire_Tick", null, EventArgs.Empty);
            Assert.Single(markers);
            map.Close();
            // Closing the map clears the static flag that the spot code checks.
            Assert.False(TelvalinExtensions.IsWorldMapActive);
            f.Dispose();
        }

        [Fact]
        public void GrayLineFollowsTheSunAndTellsWhetherItIsOpen()
        {
            // At the equinox, at noon UTC, the sun stands over roughly 0,0: Y is latitude within a
            // degree and X longitude within three degrees.
            PointF sun = SolarTerminatorForm.SubSolarPoint(new DateTime(2026, 3, 20, 12, 0, 0));
            Assert.InRange(sun.Y, -1.0, 1.0);
            Assert.InRange(sun.X, -3.0, 3.0);
            // At the June solstice at midnight UTC it stands near 23.4° north, close to 180° of
            // longitude.
            PointF june = SolarTerminatorForm.SubSolarPoint(new DateTime(2026, 6, 21, 0, 0, 0));
            Assert.InRange(june.Y, 23.0, 23.6);
            Assert.InRange(Math.Abs(june.X), 177.0, 180.0);
            // Elevation is above 85° under the sun and below -85° at the opposite point.
            Assert.True(SolarTerminatorForm.SunElevation(0, 0, sun) > 85);
            Assert.True(SolarTerminatorForm.SunElevation(0, 180, sun) < -85);

            // Building the form with null sets the static IsActive flag; closing it clears the
            // flag again.
            SolarTerminatorForm form = new SolarTerminatorForm(null);
            Assert.True(SolarTerminatorForm.IsActive);
            form.Refresh();
            form.Close();
            Assert.False(SolarTerminatorForm.IsActive);
        }
    }
}
