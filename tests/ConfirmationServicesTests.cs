/*
 * Integration tests that drive the logging program's LoTW, eQSL, QRZ Logbook and Club Log dialogs
 * against a local WebServices.exe process, then check both what that process stored and what the
 * program wrote back into its log. ServicesStandIn is a class fixture shared by every test in the
 * class: it copies per-host data into a temporary folder, starts the server on a free loopback
 * port and reroutes the services' host names to it. Each test resets the stored uploads, builds a
 * fresh log with LogWith, opens a dialog through a menu item with Drive, and then reads results
 * back with Stored and Logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The web-services stand-in on a free port of 127.0.0.1, with its shipped accounts and other
    /// stations' logs. The services' host names reach it through WebRequest prefixes, not
    /// /etc/hosts; the TQSL stand-in through TQSL_UPLOAD_URL.
    /// </summary>
    public sealed class ServicesStandIn : IDisposable, IWebRequestCreate
    {
        /// <summary>
        /// Requests for each of these host names are rerouted, and each host has its own data
        /// folder under Data, keeping that host's files and uploads.
        /// </summary>
        private static readonly string[] Hosts = { "lotw.arrl.org", "www.eqsl.cc", "logbook.qrz.com", "clublog.org" };
        /// <summary>
        /// Set in the constructor and read by Create for every rerouted request.
        /// </summary>
        private static int port;
        public readonly string Data = Path.Combine(Path.GetTempPath(), "ws-" + Guid.NewGuid().ToString("N"));
        public readonly string TQSLFolder;
        private readonly Process server;

        public ServicesStandIn()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder until it reaches the folder holding
            // stubs/TQSL, which is taken as the repository root.
            while (!Directory.Exists(Path.Combine(repo, "stubs", "TQSL")))
            {
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            }
            TQSLFolder = Path.Combine(repo, "stubs", "TQSL");
            foreach (string host in Hosts)
            {
                string from = Path.Combine(repo, "stubs", "WebServices", "data", host);
                // Anything already under an uploads folder is skipped, so every fixture starts
                // with no contacts stored for any account.
                foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories).Where(f => !f.Contains("/uploads/")))
                {
                    // Keeps the path below the host folder: a file at data/host/a/b.adi lands at
                    // Data/host/a/b.adi, the extra 1 skipping the separator.
                    string to = Path.Combine(Data, host, file.Substring(from.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to);
                }
            }
            // The country files the stand-in serves, which give LoTW's report each call's DXCC.
            string countryFiles = Path.Combine(Data, "www.country-files.com", "fenvidex");
            Directory.CreateDirectory(countryFiles);
            foreach (string file in new[] { "arrlpre3.txt", "ADIFCnt.txt" })
            {
                File.Copy(Path.Combine(repo, "src", file), Path.Combine(countryFiles, file));
            }
            // Binding to port 0 makes the OS choose a free port; the listener is stopped again so
            // the server can bind that same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebServices.exe") + "\" \"" + Data + "\" " + port + " 0") { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about 10 seconds), and stops at the first
            // connection the server accepts.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        break;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            foreach (string host in Hosts)
            {
                // Both schemes are registered, so HTTPS and HTTP requests to these hosts are built
                // by Create instead of reaching the network.
                WebRequest.RegisterPrefix("https://" + host + "/", this);
                WebRequest.RegisterPrefix("http://" + host + "/", this);
            }
            // The TQSL program under TQSLFolder sends its uploads to the address in this
            // environment variable.
            Environment.SetEnvironmentVariable("TQSL_UPLOAD_URL", "http://127.0.0.1:" + port + "/lotw/upload");
        }

        public WebRequest Create(Uri uri)
        {
            // Keeps the path and query but sends the request as plain HTTP to the loopback port;
            // the Host header still carries the service's name, matching the per-host folders
            // under Data.
            HttpWebRequest request = WebRequest.CreateHttp("http://127.0.0.1:" + port + uri.PathAndQuery);
            request.Host = uri.Host;
            return request;
        }

        /// <summary>
        /// The calls of the contacts the service holds from this account, in upload order.
        /// </summary>
        public List<string> Stored(string host, string call)
        {
            // Each account's uploads are kept in the host's uploads folder as an ADIF file named
            // after the call.
            string file = Path.Combine(Data, host, "uploads", call + ".adi");
            // With no file this gives an empty list; otherwise it takes the value after each CALL
            // tag, so "<CALL:5>K2ABC" yields "K2ABC".
            return !File.Exists(file) ? new List<string>() : Regex.Matches(File.ReadAllText(file), "<CALL:\\d+>([^\\r\\n<]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>
        /// Removes every host's uploads folder, so a later Stored call sees only what the current
        /// test sent.
        /// </summary>
        public void Reset()
        {
            foreach (string host in Hosts)
            {
                string uploads = Path.Combine(Data, host, "uploads");
                if (Directory.Exists(uploads))
                {
                    Directory.Delete(uploads, true);
                }
            }
        }

        public void Dispose()
        {
            // The server is stopped and awaited first, so the data folder is deleted only after
            // the process has exited.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Data, true);
        }
    }

    /// <summary>
    /// xUnit does not run tests of the same named collection in parallel, which these tests depend
    /// on because they share the program's static settings and log.
    /// </summary>
    [Collection("Program")]
    public class ConfirmationServicesTests : IClassFixture<ServicesStandIn>
    {
        private readonly ServicesStandIn services;
        /// <summary>
        /// Each entry is "CALL BAND MODE HH:MM", the form LogWith splits on spaces.
        /// </summary>
        private static readonly string[] Three = { "K2ABC 20 CW 14:05", "DL1XYZ 40 SSB 14:12", "N3QRP 20 CW 14:20" };

        /// <summary>
        /// xUnit builds a new instance for every test but passes the same fixture, so Reset runs
        /// before each test.
        /// </summary>
        public ConfirmationServicesTests(ServicesStandIn services)
        {
            this.services = services;
            services.Reset();
        }

        #region Helpers

        /// <summary>
        /// A started main window whose log holds the contacts ("CALL BAND MODE HH:MM" on
        /// 2026/12/01), read back from the file, with every service switched off.
        /// </summary>
        private static Form1 LogWith(params string[] contacts)
        {
            StartTests.FreshProfile();
            // A users list switched on makes the start ask to download it.
            LoTWUsers.LoTWUsersListEnabled = LoTWUsers.LoTWUsersCallTabEnabled = false;
            Form1 f = StartTests.NewWindow();
            // Reading Handle creates the window's handle without showing the form.
            IntPtr handle = f.Handle;
            Variables.userCall = "W1AW";
            LoTW.UploadOnEntry = eQSL.UploadOnEntry = QRZ.UploadOnEntry = ClubLog.UploadOnEntry = false;
            eQSL.MarkConfirmed = QRZ.MarkConfirmed = ClubLog.MarkConfirmed = false;
            eQSL.TimeWindow = 10;
            eQSL.LastDownloadDate = "";
            LoTW.LastDownloadDate = "2026/01/01";
            ClubLog.ConfirmedBySymbol = "B";
            foreach (string c in contacts)
            {
                string[] p = c.Split(' ');
                // p[0] to p[3] are call, band, mode and time; every contact gets the same date and
                // RST.
                VariablesQSORecord q = new VariablesQSORecord { fldCall = p[0], fldBand = p[1], fldMode = p[2], fldTimeOnStr = p[3], fldDateStr = "2026/12/01", fldRstS = "599" };
                ADIF.FinalCheckBeforeAdding(ref q);
                MainWorker.AddRecord(q, 0);
            }
            // Reloads the list from the log file, so the tests begin from the records as saved.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            return f;
        }

        private static VariablesQSORecord Logged(string call, string time = null)
        {
            // Reloads first so the record reflects what the dialogs saved; Single throws unless
            // exactly one record matches, which is why time is needed when one call is logged
            // twice.
            MainWorker.OpenLogFile(MainWorker.userPathFile);
            return QSOList.QSOlist.Single(q => q.fldCall == call && (time == null || q.fldTimeOnStr == time));
        }

        /// <summary>
        /// The menu items are private fields, found by reflection under the field name;
        /// PerformClick runs the same handler as a user's click.
        /// </summary>
        private static void Click(Form1 f, string menuItem)
        {
            ((ToolStripMenuItem)typeof(Form1).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).PerformClick();
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; when no control has the name, indexing the empty
            // result throws.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static void Type(Form form, string box, string text)
        {
            Find<Control>(form, box).Text = text;
        }

        /// <summary>
        /// Opens the dialog as the user does, acts in it once it shows and closes it; every
        /// message box on the way is closed. Returns the titles of the windows seen.
        /// </summary>
        private static List<string> Drive<T>(Action open, Action<T> act) where T : Form
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            using (System.Windows.Forms.Timer looking = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks on the UI thread whenever messages are pumped,
                // including inside any modal loop that open starts.
                looking.Tick += delegate
                {
                    // Takes the last visible window other than the main form; OpenForms lists
                    // forms in the order they opened, so this is the newest one.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Visible && !(w is Form1));
                    // A window stays open across several ticks until its posted close runs, so the
                    // set makes sure each window is recorded and handled once.
                    if (top == null || !handled.Add(top))
                    {
                        return;
                    }
                    seen.Add(top.Text);
                    if (top is T)
                    {
                        // BeginInvoke defers act until the tick handler has returned; closing the
                        // dialog afterwards ends the dialog so open can return.
                        top.BeginInvoke((MethodInvoker)delegate { act((T)top); top.Close(); });
                    }
                    else
                    {
                        // Any other window is closed without acting in it, but its title was
                        // already recorded above.
                        top.BeginInvoke((MethodInvoker)top.Close);
                    }
                };
                // Started before open, since open may not return until the dialog closes.
                looking.Start();
                open();
            }
            return seen;
        }

        #endregion

        [Fact]
        public void LoTWUploadsThroughTQSLAndMarksTheContactsTheOtherStationsConfirmedAndLoadsTheUsersList()
        {
            Form1 f = LogWith(Three);
            string report = "";
            Drive<frmLoTW>(() => Click(f, "loTWToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "lotwpass");
                Type(d, "txtStationLocation", "Home");
                Type(d, "txtTQSLPath", services.TQSLFolder);
                Find<Button>(d, "btnUpload").PerformClick();
                // Read straight after the upload, before the download click changes the dialog
                // again.
                report = Find<TextBox>(d, "txtData").Text;
                Find<Button>(d, "btnDownload").PerformClick();
                Find<CheckBox>(d, "chkUsersInSpots").Checked = true;
                Find<Button>(d, "btnUsers").PerformClick();
            });

            Assert.Contains("Final Status: Success (0)", report);
            Assert.Equal(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, services.Stored("lotw.arrl.org", "W1AW"));
            foreach (string call in new[] { "K2ABC", "DL1XYZ" })
            {
                VariablesQSORecord q = Logged(call);
                // Both received and sent are expected to be Y with L as the service letter for the
                // two calls the other stations confirmed.
                Assert.Equal(new[] { "Y", "L", "Y", "L" }, new[] { q.fldQSLR, q.fldQSLConfByR, q.fldQSLS, q.fldQSLConfByS });
            }
            Assert.Equal("JO62QM", Logged("DL1XYZ").fldGridR.ToUpper());
            // The download fills DXCC and state from the country files the fixture copied into the
            // server's data.
            Assert.Equal(new[] { "291", "NJ", "230" }, new[] { Logged("K2ABC").fldCountryDXCC, Logged("K2ABC").fldState, Logged("DL1XYZ").fldCountryDXCC });
            VariablesQSORecord left = Logged("N3QRP");
            // N3QRP, which no other station confirmed, keeps all three fields empty.
            Assert.Equal("", left.fldQSLR + left.fldQSLConfByR + left.fldQSLConfByS);
            // Only the length is fixed, not the value, since the new date comes from the download;
            // it must also differ from the date LogWith preset.
            Assert.Equal("2026/12/18".Length, LoTW.LastDownloadDate.Length);
            Assert.NotEqual("2026/01/01", LoTW.LastDownloadDate);
            // The users list holds every call that uploaded, the station itself now too.
            Assert.True(LoTWUsers.CheckIfInList("K2ABC"));
            Assert.True(LoTWUsers.CheckIfInList("W1AW"));
            Assert.False(LoTWUsers.CheckIfInList("N3QRP"));
            // Switched back off because this static setting outlives the test.
            LoTWUsers.LoTWUsersListEnabled = false;
            f.Dispose();
        }

        [Fact]
        public void EQSLUploadsAndTheInboxMarksTheContactsTheOtherStationsSent()
        {
            Form1 f = LogWith(Three);
            string report = "";
            Drive<frmUploadEQSL>(() => Click(f, "eQSLToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "eqslpass");
                Find<CheckBox>(d, "chkMarkConfirmed").Checked = true;
                Find<Button>(d, "btnUpload").PerformClick();
                report = Find<TextBox>(d, "txtData").Text;
                Find<Button>(d, "btnDownload").PerformClick();
            });

            // The report is taken from the upload alone, before the inbox download.
            Assert.Contains("Result: 1 out of 1 records added", report);
            Assert.Equal(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, services.Stored("www.eqsl.cc", "W1AW"));
            foreach (string call in new[] { "K2ABC", "DL1XYZ" })
            {
                VariablesQSORecord q = Logged(call);
                Assert.Equal(new[] { "Y", "E", "Y", "E" }, new[] { q.fldQSLR, q.fldQSLConfByR, q.fldQSLS, q.fldQSLConfByS });
            }
            VariablesQSORecord left = Logged("N3QRP");
            // N3QRP is marked as sent to eQSL but, with no card from the other station, not as
            // received.
            Assert.Equal("E", left.fldQSLConfByS);
            Assert.Equal("", left.fldQSLR + left.fldQSLConfByR);
            f.Dispose();
        }

        [Fact]
        public void QRZLogbookTakesEachContactOnceAndTheLogRecordsIt()
        {
            Form1 f = LogWith(Three);
            string second = "";
            Drive<frmQRZLogBook>(() => Click(f, "qRZLogbookToolStripMenuItem"), d =>
            {
                Type(d, "txtApiKey", "ABCD-1234-EF56-7890");
                Find<Button>(d, "btnUpload").PerformClick();
                // The second upload's report is the one checked below.
                Find<Button>(d, "btnUpload").PerformClick();
                second = Find<TextBox>(d, "txtData").Text;
            });

            // The list still holds each call once although upload was clicked twice.
            Assert.Equal(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, services.Stored("logbook.qrz.com", "W1AW"));
            Assert.All(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, c => Assert.Equal("Q", Logged(c).fldQSLConfByS));
            // Records the logbook already took are not offered again.
            Assert.StartsWith("Uploading 0 record(s)", second);
            f.Dispose();
        }

        [Fact]
        public void ClubLogTakesTheLogAndTheUploadedContactsGetItsLetter()
        {
            Form1 f = LogWith(Three);
            string report = "";
            Drive<frmLoTW>(() => Click(f, "loTWToolStripMenuItem"), d =>
            {
                // Index 1 selects the Club Log tab of the same dialog used for LoTW.
                Find<TabControl>(d, "tabServices").SelectedIndex = 1;
                Type(d, "txtClubLogEmail", "w1aw@example.org");
                Type(d, "txtClubLogPassword", "clubpass");
                Type(d, "txtClubLogCall", "W1AW");
                Find<CheckBox>(d, "chkClubLogMarkConfirmed").Checked = true;
                Find<Button>(d, "btnClubLogUpload").PerformClick();
                report = Find<TextBox>(d, "txtData").Text;
            });

            Assert.Contains("Club Log Upload Complete!", report);
            Assert.Equal(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, services.Stored("clublog.org", "W1AW"));
            // "B" is the letter LogWith set as Club Log's symbol, followed by the sent flag Y.
            Assert.All(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, c => Assert.Equal("BY", Logged(c).fldQSLConfByS + Logged(c).fldQSLS));
            f.Dispose();
        }

        [Fact]
        public void ANewContactReachesEachServiceSwitchedOnAndClubLogGetsTheLastTen()
        {
            // Logs nine contacts K1AA to K9AA at 10:01 to 10:09, so with the new contact the log
            // holds ten.
            Form1 f = LogWith(Enumerable.Range(1, 9).Select(i => "K" + i + "AA 20 CW 10:0" + i).ToArray());
            LoTW.UploadOnEntry = eQSL.UploadOnEntry = QRZ.UploadOnEntry = ClubLog.UploadOnEntry = true;
            LoTW.tQSLPath = services.TQSLFolder;
            LoTW.StationLocation = "Home";
            eQSL.UserName = "w1aw";
            eQSL.Password = "eqslpass";
            QRZ.apiAccessKey = "ABCD-1234-EF56-7890";
            ClubLog.emailAddress = "w1aw@example.org";
            ClubLog.Password = "clubpass";
            ClubLog.CallSign = "W1AW";

            TextBox call = (TextBox)typeof(Form1).GetField("txtEntryCall", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            call.Text = "VK2AB";
            // Focus is moved to the date box before the call box's Leave handler runs, as when the
            // user tabs out of the call box.
            f.ActiveControl = (Control)typeof(Form1).GetField("txtEntryDate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            f.txtEntryCall_Leave(f, EventArgs.Empty);
            f.LogTheContact();
            System.ComponentModel.BackgroundWorker saver = (System.ComponentModel.BackgroundWorker)typeof(Form1).GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            // Waits up to 600 times 25 ms (15 seconds) while the worker is busy, pumping messages
            // so its completion events run.
            for (int i = 0; i < 600 && saver.IsBusy; i++)
            {
                Thread.Sleep(25);
                Application.DoEvents();
            }

            Assert.Equal(new[] { "VK2AB" }, services.Stored("lotw.arrl.org", "W1AW"));
            Assert.Equal(new[] { "VK2AB" }, services.Stored("www.eqsl.cc", "W1AW"));
            Assert.Equal(new[] { "VK2AB" }, services.Stored("logbook.qrz.com", "W1AW"));
            // Club Log gets ten contacts here, the nine logged before and the new one, where the
            // other three services get only the new contact.
            Assert.Equal(10, services.Stored("clublog.org", "W1AW").Count);
            // The letters of eQSL, QRZ and Club Log in that order; LoTW's letter is not expected
            // in this field.
            Assert.Equal("EQB", Logged("VK2AB").fldQSLConfByS);
            f.Dispose();
        }

        [Fact]
        public void EachServiceRefusesAWrongAccountAndNothingIsMarked()
        {
            Form1 f = LogWith(Three);
            string tqsl = "", clubLog = "", eqslUpload = "", eqslInbox = "", qrz = "";
            List<string> seen = Drive<frmLoTW>(() => Click(f, "loTWToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "wrong");
                Type(d, "txtStationLocation", "Nowhere");
                Type(d, "txtTQSLPath", services.TQSLFolder);
                Find<Button>(d, "btnUpload").PerformClick();
                tqsl = Find<TextBox>(d, "txtData").Text;
                Find<Button>(d, "btnDownload").PerformClick();
                Find<TabControl>(d, "tabServices").SelectedIndex = 1;
                Type(d, "txtClubLogEmail", "w1aw@example.org");
                Type(d, "txtClubLogPassword", "wrong");
                Type(d, "txtClubLogCall", "W1AW");
                Find<Button>(d, "btnClubLogUpload").PerformClick();
                clubLog = Find<TextBox>(d, "txtData").Text;
            });
            Drive<frmUploadEQSL>(() => Click(f, "eQSLToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "wrong");
                Find<Button>(d, "btnUpload").PerformClick();
                eqslUpload = Find<TextBox>(d, "txtData").Text;
                Find<Button>(d, "btnDownload").PerformClick();
                eqslInbox = Find<TextBox>(d, "txtData").Text;
            });
            Drive<frmQRZLogBook>(() => Click(f, "qRZLogbookToolStripMenuItem"), d =>
            {
                Type(d, "txtApiKey", "WRONG-KEY");
                Find<Button>(d, "btnUpload").PerformClick();
                qrz = Find<TextBox>(d, "txtData").Text;
            });

            Assert.Contains("Station Location 'Nowhere' does not exist", tqsl);
            // seen holds the titles of windows Drive closed, so this checks a window with that
            // title appeared.
            Assert.Contains("User Name / Password is Incorrect.", seen);
            // A refused download must leave the last download date as LogWith set it.
            Assert.Equal("2026/01/01", LoTW.LastDownloadDate);
            Assert.Contains("(403)", clubLog);
            Assert.Contains("Error: No match on eQSL_User/eQSL_Pswd", eqslUpload);
            Assert.Contains("Error: No such Username/Password found", eqslInbox);
            Assert.Contains("RESULT=AUTH", qrz);
            // Collects the files in every uploads folder under Data, so nothing may have been
            // stored for any service.
            Assert.Empty(Directory.GetDirectories(services.Data, "uploads", SearchOption.AllDirectories).SelectMany(Directory.GetFiles));
            Assert.All(new[] { "K2ABC", "DL1XYZ", "N3QRP" }, c => Assert.Equal("", Logged(c).fldQSLConfByS + Logged(c).fldQSLR));
            f.Dispose();
        }

        [Fact]
        public void NearMissesStayUnconfirmedWhereTheServicesAndTheProgramMatchCallBandModeAndTime()
        {
            // Other band, other mode, 45 minutes off: K2ABC logged 20m CW 14:00 and DL1XYZ 40m SSB 14:12.
            Form1 f = LogWith("K2ABC 40 CW 14:00", "DL1XYZ 40 CW 14:12", "K2ABC 20 CW 14:45");
            List<string> seen = new List<string>();
            seen.AddRange(Drive<frmLoTW>(() => Click(f, "loTWToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "lotwpass");
                Type(d, "txtStationLocation", "Home");
                Type(d, "txtTQSLPath", services.TQSLFolder);
                Find<Button>(d, "btnUpload").PerformClick();
                Find<Button>(d, "btnDownload").PerformClick();
            }));
            // After the LoTW download no contact may have its received flag or received letter
            // set.
            Assert.All(QSOList.QSOlist, q => Assert.Equal("", q.fldQSLR + q.fldQSLConfByR));

            // eQSL's inbox matches call, band and time within the window, whatever the mode.
            seen.AddRange(Drive<frmUploadEQSL>(() => Click(f, "eQSLToolStripMenuItem"), d =>
            {
                Type(d, "txtUserName", "w1aw");
                Type(d, "txtPassword", "eqslpass");
                Find<Button>(d, "btnDownload").PerformClick();
            }));
            // DL1XYZ on 40 CW matches a card logged on another mode, because the inbox does not
            // compare modes.
            Assert.Equal("E", Logged("DL1XYZ").fldQSLConfByR);
            // Neither K2ABC record matches: one differs in band, the other in time by more than
            // the window of 10 set in LogWith.
            Assert.Equal("", Logged("K2ABC", "14:00").fldQSLConfByR + Logged("K2ABC", "14:45").fldQSLConfByR);
            // The card that matches nothing is offered for adding; the closed question adds none.
            Assert.Contains("Add Additional Record(s)?", seen);
            // Drive closes the question about adding records without answering yes, so the log
            // keeps its three contacts.
            Assert.Equal(3, QSOList.QSOlist.Count);
            f.Dispose();
        }
    }
}
