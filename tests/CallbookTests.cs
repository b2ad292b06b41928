/*
 * Drives the logging program's main window through its call-book lookups, country-file and version
 * downloads and announcement check, against a local web services process started anew for each
 * test that needs it. WebStandIn copies the service data to a temporary folder, makes a
 * certificate, starts the process, opens a loopback proxy and makes it the default web proxy, with
 * a validation callback that accepts only that certificate; this lets the program's own URLs reach
 * the local process. Dispose undoes those process-wide settings. Answering plays the user by
 * polling open windows on a WinForms timer, while NewForm and LookUp reset static settings and
 * read entry fields through reflection. The class sits in the Program collection, which xUnit does
 * not run in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// Call-book lookups, downloads and announcements, against the web services stand-in
    /// run as its own process on free ports. The program's addresses stay as they are: a proxy set
    /// in this process hands every request to the stand-in, which is how the tests reach it
    /// without touching /etc/hosts.
    /// </summary>
    [Collection("Program")]
    public class CallbookTests
    {
        /// <summary>
        /// Reaches private as well as public instance members; Get and the GetMethod calls depend
        /// on it because the fields and helpers they touch are not public.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Computed once when the type is first used; every data, script and source path below is
        /// built from it.
        /// </summary>
        private static readonly string Root = FindRoot();

        /// <summary>
        /// Walks up from the test binary's folder until it finds a directory holding
        /// stubs/WebServices. The loop has no other stop, so it depends on that folder existing
        /// somewhere above.
        /// </summary>
        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "WebServices")))
            {
                // TrimEnd matters because GetDirectoryName of "/repo/tests/bin/" returns
                // "/repo/tests/bin", which is the same folder; trimmed first, it gives
                // "/repo/tests" and climbs one level.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>
        /// Runs a tool without a shell and fails the test with its stderr text when the exit code
        /// is not 0.
        /// </summary>
        private static void Run(string file, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Stderr is read to the end before waiting; waiting first could block for good if
                // the tool fills the pipe buffer.
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, file + " " + arguments + ": " + error);
            }
        }

        /// <summary>
        /// The stand-in on a copy of its data (prepared by its own callbook-data.sh), with an https
        /// certificate of its own, and the proxy in front of it.
        /// </summary>
        internal sealed class WebStandIn : IDisposable
        {
            /// <summary>
            /// Path of this instance's own copy of the service data; tests append to it (accounts,
            /// downloads) to change what the service answers.
            /// </summary>
            public readonly string Data;
            // The request lines that went out as plain http, not through an https tunnel.
            public readonly List<string> PlainRequests = new List<string>();
            /// <summary>
            /// A unique temporary folder holding the data copy, the key files and the listener
            /// config; Dispose deletes it whole.
            /// </summary>
            private readonly string folder = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
            private readonly Process server;
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which is read back from
            /// LocalEndpoint.
            /// </summary>
            private readonly TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Both ports come from FreePort, which releases each one before the server binds it,
            /// so a port is only likely to be free by then.
            /// </summary>
            private readonly int httpPort = FreePort();
            private readonly int httpsPort = FreePort();
            /// <summary>
            /// Hash of the generated certificate; the validation callback compares every server
            /// certificate against it.
            /// </summary>
            private readonly string certificateHash;

            public WebStandIn()
            {
                Data = Path.Combine(folder, "data");
                Directory.CreateDirectory(folder);
                // The data is copied so that files appended by a test never reach the shared
                // source folder.
                Run("cp", "-r \"" + Path.Combine(Root, "stubs", "WebServices", "data") + "\" \"" + Data + "\"");
                Run("bash", "\"" + Path.Combine(Root, "stubs", "WebServices", "callbook-data.sh") + "\" \"" + Path.Combine(Root, "src") + "\" \"" + Data + "\"");

                // Mono's HttpListener reads the certificate of a port from .mono/httplistener.
                string certificates = Path.Combine(folder, "config", ".mono", "httplistener");
                // Key from the script, a self-signed certificate valid for two days, then a DER
                // .cer and a PVK key, both named after the https port so the listener finds them
                // for that port.
                Directory.CreateDirectory(certificates);
                string pem = Path.Combine(folder, "server");
                Run("bash", "\"" + Path.Combine(Root, "stubs", "WebServices", "server-key.sh") + "\" \"" + pem + ".key\"");
                Run("openssl", "req -x509 -new -key \"" + pem + ".key\" -days 2 -subj /CN=stand-in -out \"" + pem + ".pem\"");
                string cer = Path.Combine(certificates, httpsPort + ".cer");
                Run("openssl", "x509 -in \"" + pem + ".pem\" -outform DER -out \"" + cer + "\"");
                Run("openssl", "rsa -in \"" + pem + ".key\" -outform PVK -pvk-none -out \"" + Path.Combine(certificates, httpsPort + ".pvk") + "\"");
                // The hash is taken from the same .cer file the server loads, so the callback
                // matches exactly the certificate it presents.
                certificateHash = new X509Certificate2(cer).GetCertHashString();

                // The process gets the data folder, then the http port, then the https port.
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "stubs", "WebServices", "bin", "Debug", "net48", "WebServices.exe") + "\" \""
                    + Data + "\" " + httpPort + " " + httpsPort) { UseShellExecute = false, RedirectStandardOutput = true };
                // Points the process's config home at this instance's folder, so it reads the
                // .mono/httplistener files written above.
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(folder, "config");
                server = Process.Start(start);
                // Blocks until the process writes its first line of output, which is taken as a
                // sign that it has started.
                server.StandardOutput.ReadLine();

                proxy.Start();
                // A background thread, so an accept loop still blocked at the end does not keep
                // the test host alive.
                new Thread(Accept) { IsBackground = true }.Start();
                // WebClient and WebRequest calls that set no proxy of their own now go to this
                // listener, whatever host their URL names.
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
                // Accepts a server certificate only when its hash equals the generated one,
                // whatever the chain errors; this holds for the whole process until Dispose clears
                // it.
                ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, errors) => certificate.GetCertHashString() == certificateHash;
                // Emptied here and again in Dispose, so each instance starts and ends with the
                // same value.
                MainWorker.WebsiteStoredSettings = "";
                // Ready once it answers over https through the proxy.
                for (int i = 0; i < 50; i++)
                {
                    // Up to 50 tries, 200 ms apart, about 10 s in all; if none succeeds the
                    // constructor still returns, and the tests then fail on their own asserts.
                    try
                    {
                        new WebClient().DownloadString("https://www.contactlog.example/settings/settings.txt");
                        break;
                    }
                    catch (WebException)
                    {
                        Thread.Sleep(200);
                    }
                }
            }

            private static int FreePort()
            {
                // Binds port 0, reads the assigned port, then stops listening so the server can
                // take it.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            /// <summary>
            /// Accepts clients until Stop in Dispose makes AcceptTcpClient throw, giving each
            /// connection its own background thread.
            /// </summary>
            private void Accept()
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = proxy.AcceptTcpClient();
                        // client is a fresh local on each pass, so each lambda keeps its own
                        // connection.
                        new Thread(() => Pipe(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                    // Stopped by Dispose.
                }
            }

            /// <summary>
            /// CONNECT (https) is tunnelled to the stand-in's https port; a plain request, which
            /// carries the whole address, goes to its http port as it is.
            /// </summary>
            private void Pipe(TcpClient client)
            {
                try
                {
                    using (client)
                    {
                        NetworkStream c = client.GetStream();
                        // Reads one byte at a time up to the blank line that ends the head, so no
                        // byte after the head is taken from the stream. For CONNECT those later
                        // bytes are the TLS handshake, and a request body is passed on by the copy
                        // below. It also stops at end of stream (-1).
                        List<byte> head = new List<byte>();
                        int b;
                        while (!Encoding.ASCII.GetString(head.ToArray()).EndsWith("\r\n\r\n") && (b = c.ReadByte()) >= 0)
                        {
                            head.Add((byte)b);
                        }
                        bool tunnel = Encoding.ASCII.GetString(head.ToArray()).StartsWith("CONNECT ");
                        if (!tunnel)
                        {
                            lock (PlainRequests)
                            {
                                PlainRequests.Add(Encoding.ASCII.GetString(head.ToArray()).Split('\r')[0]);
                            }
                        }
                        // A tunnel goes to the https port and anything else to the http port; the
                        // plain request keeps its absolute URL and is forwarded unchanged.
                        using (TcpClient upstream = new TcpClient("127.0.0.1", tunnel ? httpsPort : httpPort))
                        {
                            NetworkStream u = upstream.GetStream();
                            // For a tunnel the client is told the connection is established and
                            // the head is dropped; for a plain request the captured head is
                            // written upstream, because it was already read off the client stream.
                            byte[] first = tunnel ? Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n") : head.ToArray();
                            (tunnel ? c : u).Write(first, 0, first.Length);
                            // Copies both ways and returns as soon as either direction ends; the
                            // using blocks then close both sockets.
                            Task.WaitAny(c.CopyToAsync(u), u.CopyToAsync(c));
                        }
                    }
                }
                catch (Exception)
                {
                    // A side that went away ends only this connection.
                }
            }

            public void Dispose()
            {
                // The process-wide proxy and certificate callback are cleared first, so no later
                // request goes to a stopped proxy or trusts this certificate.
                WebRequest.DefaultWebProxy = null;
                ServicePointManager.ServerCertificateValidationCallback = null;
                MainWorker.WebsiteStoredSettings = "";
                proxy.Stop();
                // Kill then WaitForExit, so the process has released the folder before it is
                // deleted.
                server.Kill();
                server.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs action while a user answers each window that opens: fill (when given) first, then
        /// the window's default button, or OK/Yes on a message. Returns the windows' captions.
        /// </summary>
        private static List<string> Answering(Action action, Action<Form> fill = null)
        {
            // The timer's Tick runs on the UI thread, so it only fires while action pumps
            // messages, e.g. inside a modal dialog's loop or in Application.DoEvents.
            List<string> seen = new List<string>();
            // handled keeps a window from being answered twice when it is still open on a later
            // tick; the main Form1 is never answered.
            HashSet<Form> handled = new HashSet<Form>();
            using (System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 50 })
            {
                user.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(w => !(w is Form1) && w.Visible && !handled.Contains(w)).ToList())
                    {
                        handled.Add(open);
                        seen.Add(open.Text);
                        // fill runs before the button is picked, so it can fill fields or even
                        // replace AcceptButton to steer the answer.
                        fill?.Invoke(open);
                        // Without an AcceptButton, the first top-level Button reading OK or Yes is
                        // used; e.g. a Yes/No message gets Yes. A window with neither is recorded
                        // but left open.
                        IButtonControl button = open.AcceptButton ?? open.Controls.OfType<Button>().FirstOrDefault(c => c.Text == "OK" || c.Text == "Yes");
                        if (button != null)
                        {
                            // BeginInvoke queues the click to run after this Tick returns, instead
                            // of inside the timer handler.
                            open.BeginInvoke((MethodInvoker)button.PerformClick);
                        }
                    }
                };
                user.Start();
                // The timer is disposed once action returns, so a window that opens afterwards is
                // not answered by this call.
                action();
            }
            // Captions in the order the windows were first seen.
            return seen;
        }

        private static T Get<T>(object owner, string field)
        {
            // Looks the field up on the runtime type; a misspelt name makes GetField return null
            // and GetValue then throws NullReferenceException.
            return (T)owner.GetType().GetField(field, Any).GetValue(owner);
        }

        private static void Set(Form form, string control, object value)
        {
            // Searches nested controls and takes the first match; a CheckBox gets a bool, anything
            // else gets its Text set from a string.
            Control c = form.Controls.Find(control, true)[0];
            if (c is CheckBox)
            {
                ((CheckBox)c).Checked = (bool)value;
            }
            else
            {
                c.Text = (string)value;
            }
        }

        private static void Click(Form1 f, string menuItem)
        {
            Get<ToolStripMenuItem>(f, menuItem).PerformClick();
        }

        /// <summary>
        /// A Form1 on a fresh profile with every call book off.
        /// </summary>
        private static Form1 NewForm()
        {
            // The statics below are set after the window exists, so whatever the profile and
            // window set on creation is replaced.
            StartTests.FreshProfile();
            Form1 f = StartTests.NewWindow();
            QSOList.QSOlist.Clear();
            Variables.userCall = "W1AW";
            Variables.userLatitude = 41.71;
            Variables.userLongitude = 72.73;
            Variables.FillFieldsWhenTabbingFromCall = true;
            Variables.PlaceRetrievedAddressInCommentsField = false;
            // Both session keys are emptied so that the first lookup of each test signs in again.
            QRZInternet.QRZIntKey = "";
            HamQTHInternet.HamQTHIntKey = "";
            typeof(Form1).GetMethod("CallbookOptionsSetFalse", Any).Invoke(f, new object[] { "" });
            f.ActiveControl = Get<TextBox>(f, "txtEntryDate");
            return f;
        }

        /// <summary>
        /// Clears the entry, types the call and leaves the field; returns name, state, county,
        /// grid and comments as one line.
        /// </summary>
        private static string LookUp(Form1 f, string call)
        {
            // The entry is cleared first, so the result shows only what this lookup filled. Leave
            // is then called directly instead of moving focus.
            typeof(Form1).GetMethod("ClearLocalAllEntryTextBoxes", Any).Invoke(f, null);
            Get<TextBox>(f, "txtEntryCall").Text = call;
            f.txtEntryCall_Leave(f, EventArgs.Empty);
            // Five fields joined with "|", e.g. "John|CT|Hartford|FN31pr|" when the comments are
            // empty, and "||||" when nothing was filled.
            return string.Join("|", new[] { "txtEntryNameR", "txtEntryState", "txtEntryCountyR", "txtEntryGrid", "txtEntryComments" }.Select(n => Get<Control>(f, n).Text));
        }

        /// <summary>
        /// Fills only windows that have a top-level txtPassword control; messages and other windows
        /// are left to the default button.
        /// </summary>
        private static Action<Form> Account(string user, string password)
        {
            return w =>
            {
                if (w.Controls.Find("txtPassword", false).Length > 0)
                {
                    Set(w, "txtUserName", user);
                    Set(w, "txtPassword", password);
                    Set(w, "chkEnabled", true);
                }
            };
        }

        [Fact]
        public void QrzChosenWithAnAccountFillsTheEntryAndShowsThePicture()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                // Turned on first so the test can show that choosing the other book turns this one
                // off.
                Hamdb.HamdbEnabled = true;
                Answering(() => Click(f, "QRZInternetLookupToolStripMenuItem"), Account("K1TEST", "qrzpass"));
                Assert.True(QRZInternet.QRZInternetEnabled);
                Assert.True(Get<ToolStripMenuItem>(f, "QRZInternetLookupToolStripMenuItem").Checked);
                Assert.False(Hamdb.HamdbEnabled);

                QRZInternet.GetBioPage = true;
                // The lookup runs inside Answering so any window it opens is dismissed; the
                // picture window is then read from the form's qrzDisplay field.
                Answering(() => Assert.Equal("John|CT|Hartford|FN31pr|", LookUp(f, "K1ABC")));
                frmQRZImage picture = Get<frmQRZImage>(f, "qrzDisplay");
                Assert.Equal("QRZ: K1ABC", picture.Text);
                Assert.NotNull(Get<PictureBox>(picture, "picImage").Image);
                Assert.True(Get<LinkLabel>(picture, "lnkBio").Visible);
                picture.Close();

                // A call the service does not know leaves the fields empty, with no message.
                Assert.Empty(Answering(() => Assert.Equal("||||", LookUp(f, "ZZ9ZZZ"))));
                f.Dispose();
            }
        }

        [Fact]
        public void QrzRefusesAWrongPasswordAndSignsInAgainWhenItsSessionEnds()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                QRZInternet.UserName = "K1TEST";
                QRZInternet.Password = "wrong";
                QRZInternet.QRZInternetEnabled = true;
                // A refused sign-in leaves the fields empty and shows a message with this caption.
                Assert.Contains("Premium QRZ Internet Database Access Error.", Answering(() => Assert.Equal("||||", LookUp(f, "K1ABC"))));

                // An expired key is renewed without a word, and a record without a county or
                // middle initial fills what it has.
                QRZInternet.Password = "qrzpass";
                // A key the service will not accept forces a new sign-in, seen below as a changed
                // key and no message.
                QRZInternet.QRZIntKey = "expired";
                Variables.PlaceRetrievedAddressInCommentsField = true;
                // With the address option on, the comments field gets "full name - street - city,
                // ST  zip", with two spaces before the zip.
                Assert.Empty(Answering(() => Assert.Equal("Mary|IL|Cook|EN61fv|Mary Smith - 400 Lake Avenue - Chicago, IL  60601", LookUp(f, "W9XYZ"))));
                Assert.NotEqual("expired", QRZInternet.QRZIntKey);
                f.Dispose();
            }
        }

        [Fact]
        public void HamQthAndHamCallChosenWithAnAccountFillTheEntry()
        {
            using (WebStandIn web = new WebStandIn())
            {
                Form1 f = NewForm();
                Answering(() => Click(f, "hamQTHInternetLookupToolStripMenuItem"), Account("K1TEST", "hamqthpass"));
                Assert.True(HamQTHInternet.HamQTHInternetEnabled);
                Assert.Equal("Jack|CT|Hartford|FN31pr|", LookUp(f, "K1ABC"));
                Assert.Empty(Answering(() => Assert.Equal("||||", LookUp(f, "ZZ9ZZZ"))));

                // Choosing the second service through its menu turns the first one off.
                Answering(() => Click(f, "hamcallInternetLookupToolStripMenuItem"), Account("K1TEST", "hamcallpass"));
                Assert.True(HamCall.HamcallInternetEnabled);
                Assert.False(HamQTHInternet.HamQTHInternetEnabled);
                Assert.Equal("Mary|IL|Cook|EN61fv|", LookUp(f, "W9XYZ"));
                Assert.Equal("4321", Get<TextBox>(f, "txtEntryFists").Text);
                // Outside the USA state and county are dropped.
                Assert.Equal("Pierre|||FN03hp|", LookUp(f, "VE3ABC"));

                // A password holding &, + and # reaches the service whole, and no password goes
                // out over plain http.
                File.AppendAllText(Path.Combine(web.Data, "callbook-accounts.txt"), "hamcall|K2TEST|a&b+c#d\n");
                HamCall.UserName = "K2TEST";
                HamCall.Password = "a&b+c#d";
                Assert.Empty(Answering(() => Assert.Equal("Mary|IL|Cook|EN61fv|", LookUp(f, "W9XYZ"))));
                // Checks every request line recorded by the proxy for plain http, so neither the
                // user name nor anything containing "pass" went out unencrypted.
                Assert.DoesNotContain(web.PlainRequests, r => r.Contains("pass") || r.Contains("K2TEST"));
                f.Dispose();
            }
        }

        [Fact]
        public void WrongPasswordsAreRefusedByHamQthAndHamCall()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                HamQTHInternet.UserName = "K1TEST";
                HamQTHInternet.Password = "wrong";
                HamQTHInternet.HamQTHInternetEnabled = true;
                Assert.Contains("HamQTH Internet Database Access Error", Answering(() => Assert.Equal("||||", LookUp(f, "K1ABC"))));
                // After a refused sign-in no session key is kept.
                Assert.Equal("", HamQTHInternet.HamQTHIntKey);

                // The first service is turned off so that only the second one is asked.
                HamQTHInternet.HamQTHInternetEnabled = false;
                HamCall.UserName = "K1TEST";
                HamCall.Password = "wrong";
                HamCall.HamcallInternetEnabled = true;
                Assert.Contains("HamCall Internet Database Access Error.", Answering(() => Assert.Equal("||||", LookUp(f, "K1ABC"))));
                f.Dispose();
            }
        }

        [Fact]
        public void HamCallCdAnswersFromTheDataFileOnItsDrive()
        {
            Form1 f = NewForm();
            // Drive E maps to this folder under HOME, and the data file is copied into it as
            // hamcall.txt; this test uses no web service.
            string cd = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".wine", "dosdevices", "e:", "HAM0");
            Directory.CreateDirectory(cd);
            File.Copy(Path.Combine(Root, "stubs", "WebServices", "data", "callbook.txt"), Path.Combine(cd, "hamcall.txt"));

            // The drive prompt is answered by writing E into every top-level text box of each
            // window.
            List<string> seen = Answering(() => Click(f, "hamcallBuckmasterDatabaseCDToolStripMenuItem"), w =>
            {
                foreach (TextBox drive in w.Controls.OfType<TextBox>())
                {
                    drive.Text = "E";
                }
            });
            Assert.Contains("HamCall Database Lookup Enabled.", seen);
            Assert.True(HamCall.HamcallCDEnabled);
            Assert.Equal("John|CT|Hartford|FN31pr|", LookUp(f, "K1ABC"));
            Assert.Equal("12345", Get<TextBox>(f, "txtEntry1010").Text);
            Assert.Empty(Answering(() => Assert.Equal("||||", LookUp(f, "ZZ9ZZZ"))));

            // No data where the drive letter points: the library's error is reported.
            HamCall.CDDrive = "F";
            Assert.Contains("HamCall Internet Database Access Error.", Answering(() => LookUp(f, "K1ABC")));
            f.Dispose();
        }

        [Fact]
        public void FreeCallBooksAndCallDataFillTheEntryForCallsTheyHold()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                Click(f, "hamdbFreeUSACanadaAndSomeOtherCountriesToolStripMenuItem");
                // The address option is toggled on here and toggled back off below, which is why
                // it reads false after the settings reload.
                Click(f, "placeRetrievedAddessInCommentsFieldToolStripMenuItem");
                Assert.True(Variables.PlaceRetrievedAddressInCommentsField);
                Assert.Equal("John|CT||FN31pr|John Q Public - 12 Elm Street - Hartford, CT  06103", LookUp(f, "K1ABC"));
                // A call this book does not hold leaves every field empty.
                Assert.Equal("||||", LookUp(f, "G4ABC"));
                // HamDB and Callook give no county, so one typed before the lookup stays.
                Get<Control>(f, "txtEntryCountyR").Text = "Hartford";
                Get<TextBox>(f, "txtEntryCall").Text = "K1ABC";
                f.txtEntryCall_Leave(f, EventArgs.Empty);
                Assert.Equal("Hartford", Get<Control>(f, "txtEntryCountyR").Text);

                Click(f, "callookFreeToolStripMenuItem");
                Assert.True(CalLook.CalLookEnabled);
                Assert.False(Hamdb.HamdbEnabled);
                // This book returns names in capitals, and the comments carry the full name as
                // given.
                Assert.Equal("MARY|IL||EN61fv|MARY SMITH JR - 400 Lake Avenue - Chicago, IL  60601", LookUp(f, "W9XYZ"));
                // Callook holds USA licences only.
                Assert.Equal("||||", LookUp(f, "VE3ABC"));
                Get<Control>(f, "txtEntryCountyR").Text = "Cook";
                Get<TextBox>(f, "txtEntryCall").Text = "W9XYZ";
                f.txtEntryCall_Leave(f, EventArgs.Empty);
                Assert.Equal("Cook", Get<Control>(f, "txtEntryCountyR").Text);

                // Switching books turns the previous one off; this book fills the name and state
                // for K1ABC and only the name for G4ABC.
                Click(f, "aCLogCalldataToolStripMenuItem");
                Click(f, "placeRetrievedAddessInCommentsFieldToolStripMenuItem");
                Assert.True(CallData.CallDataEnabled);
                Assert.False(CalLook.CalLookEnabled);
                Assert.True(Get<ToolStripMenuItem>(f, "aCLogCalldataToolStripMenuItem").Checked);
                Assert.Equal("John|CT|||", LookUp(f, "K1ABC"));
                Assert.Equal("Alan||||", LookUp(f, "G4ABC"));
                Assert.Equal("||||", LookUp(f, "ZZ9ZZZ"));

                // The choice is kept with the settings.
                MainWorker.SaveSettings("");
                CallData.CallDataEnabled = false;
                MainWorker.OnStart();
                Assert.True(CallData.CallDataEnabled);
                Assert.False(Variables.PlaceRetrievedAddressInCommentsField);
                f.Dispose();
            }
        }

        [Fact]
        public void FillingFieldsForTheWholeLogFillsEveryContactTheCallBookKnows()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                // Each contact is logged with no call book on, so every name starts out empty.
                foreach (string call in new[] { "K1ABC", "ZZ9ZZZ", "W9XYZ" })
                {
                    Get<TextBox>(f, "txtEntryCall").Text = call;
                    f.txtEntryCall_Leave(f, EventArgs.Empty);
                    Get<TextBox>(f, "txtEntryRSTS").Text = "599";
                    f.LogTheContact();
                    BackgroundWorker saver = Get<BackgroundWorker>(f, "backgroundWorker1");
                    // Waits up to 200 × 25 ms = 5 s for the background save, pumping messages so
                    // its completion handler runs on the UI thread.
                    for (int i = 0; i < 200 && saver.IsBusy; i++)
                    {
                        Thread.Sleep(25);
                        Application.DoEvents();
                    }
                }
                Assert.All(QSOList.QSOlist, q => Assert.Equal("", q.fldNameR));

                Hamdb.HamdbEnabled = true;
                // The fill over the whole log opens a window with this caption, which is answered
                // with its default button.
                Assert.Contains("Fill Fields from Call Information", Answering(() => Click(f, "entireLogToolStripMenuItem")));

                // The log is reloaded from its file, proving that the filled fields were written
                // to disk and not only held in memory.
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                // An unknown call keeps empty fields, so its line is the call followed by three
                // spaces.
                Assert.Equal(new[] { "K1ABC John CT FN31pr", "ZZ9ZZZ   ", "W9XYZ Mary IL EN61fv" },
                    QSOList.QSOlist.Select(q => q.fldCall + " " + q.fldNameR + " " + q.fldState + " " + q.fldGridR));
                f.Dispose();
            }
        }

        [Fact]
        public void CountryFilesDownloadReplacesTheFilesAndReloadsTheModes()
        {
            using (WebStandIn web = new WebStandIn())
            {
                Form1 f = NewForm();
                // An old mode list and an empty country file are written first, so the replacement
                // can be seen.
                string modes = MainWorker.userPathShared + "/ModeList.txt";
                File.WriteAllText(modes, "OLDMODE\r\n");
                File.WriteAllText(MainWorker.userPathShared + "/cqwwpre3.txt", "");
                Variables.AskBeforeDownloadingCountrylist = true;

                Assert.Contains("Country and Band Plan Files Successfully Downloaded!", Answering(() => Click(f, "mnuDownloadCountryFiles")));
                Assert.Equal(File.ReadAllText(Path.Combine(Root, "src", "ModeList.txt")), File.ReadAllText(modes));
                Assert.Equal(File.ReadAllText(Path.Combine(Root, "src", "arrlpre3.txt")), File.ReadAllText(MainWorker.userPathShared + "/cqwwpre3.txt"));
                Assert.DoesNotContain("OLDMODE", MainWorker.ModeList);
                Assert.Contains("CW", MainWorker.ModeList);
                // The recorded date is the served file's last write time in "R" (RFC 1123) format,
                // like "Tue, 02 Jan 2024 10:00:00 GMT".
                Assert.Equal(File.GetLastWriteTimeUtc(Path.Combine(web.Data, "www.country-files.com", "fenvidex", "arrlpre3.txt")).ToString("R"), Variables.CountryUpdateDate);

                // At start a changed country file is offered first when asking is on; No keeps
                // the files and records the date, so it is not offered again.
                File.WriteAllText(modes, "OLDMODE\r\n");
                // An older recorded date makes the served file count as changed.
                Variables.CountryUpdateDate = "Mon, 01 Jan 2024 00:00:00 GMT";
                // fill makes No the AcceptButton, so Answering clicks No instead of Yes.
                List<string> seen = Answering(() => MainWorker.CheckForNewCountryList(), w => w.AcceptButton = w.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "No"));
                Assert.Equal(new[] { "New Country List File Available." }, seen);
                Assert.Equal("OLDMODE\r\n", File.ReadAllText(modes));
                Assert.NotEqual("Mon, 01 Jan 2024 00:00:00 GMT", Variables.CountryUpdateDate);
                f.Dispose();
            }
        }

        [Fact]
        public void LookUpUSAStatesLoadsTheSitesCallStateList()
        {
            using (WebStandIn web = new WebStandIn())
            {
                Form1 f = NewForm();
                DXFiltering.DisplayUSAStatesDXSpots = false;
                Click(f, "lookupUSAStatesToolStripMenuItem");
                Assert.True(DXFiltering.DisplayUSAStatesDXSpots);
                // A portable suffix such as "/4" still resolves to the licence's state, and a call
                // outside the list gives "".
                Assert.Equal(new[] { "CT", "IL", "" }, new[] { "K1ABC/4", "W9XYZ", "VE3ABC" }.Select(DXFiltering.GetStateFromCall));
                // Clicked a second time to turn the display off again.
                Click(f, "lookupUSAStatesToolStripMenuItem");
                // The list stays loaded; the tests after this one start without it.
                DXFiltering.CallStateList.Clear();
                f.Dispose();
            }
        }

        /// <summary>
        /// Runs the announcement check and pumps messages for up to 400 × 25 ms = 10 s. Ten more
        /// short pumps follow, so a window opened from the worker's completion is still answered.
        /// </summary>
        private static List<string> AnnouncementAtStart(Form1 f)
        {
            BackgroundWorker check = Get<BackgroundWorker>(f, "BWCheckForNewAnnouncement");
            return Answering(() =>
            {
                check.RunWorkerAsync();
                for (int i = 0; i < 400 && check.IsBusy; i++)
                {
                    Thread.Sleep(25);
                    Application.DoEvents();
                }
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(25);
                    Application.DoEvents();
                }
            });
        }

        [Fact]
        public void AnAnnouncementIsShownOnceAtStartWhenTheCheckIsOn()
        {
            using (new WebStandIn())
            {
                Form1 f = NewForm();
                Variables.CheckForNewAnnouncementsOnStartup = false;
                Variables.LastAnnouncementURL = "";
                // With the check off, nothing is shown.
                Assert.Empty(AnnouncementAtStart(f));

                Click(f, "mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem");
                Assert.True(Get<ToolStripMenuItem>(f, "mnuCheckForNewAnnouncementsOnStartupToolStripMenuItem").Checked);
                Assert.Equal(new[] { "Amateur Contact Log Announcement" }, AnnouncementAtStart(f));
                // The URL of the announcement just shown is recorded, so the third run finds
                // nothing new and shows no window.
                Assert.Equal("http://www.contactlog.example/announcements/announcement-1.txt", Variables.LastAnnouncementURL);
                Assert.Empty(AnnouncementAtStart(f));
                f.Dispose();
            }
        }

        [Fact]
        public void ANewerVersionInTheProgramListIsOfferedDownloadedAndChecked()
        {
            using (WebStandIn web = new WebStandIn())
            {
                // Only the fresh profile is needed here, so the window is disposed at once.
                NewForm().Dispose();
                byte[] setup = Encoding.ASCII.GetBytes("setup program of version 99.0");
                string downloads = Path.Combine(web.Data, "www.contactlog.example", "downloads");
                Directory.CreateDirectory(downloads);
                File.WriteAllBytes(Path.Combine(downloads, "ACLogSetup.exe"), setup);
                // Uppercase hex with the dashes removed, e.g. "AB-CD" becomes "ABCD".
                string md5 = BitConverter.ToString(MD5.Create().ComputeHash(setup)).Replace("-", "");
                // List line: program name|version|size in bytes|file name|MD5.
                File.WriteAllText(Path.Combine(downloads, "ProgramList.txt"), "FENVIDEX's Amateur Contact Log|99.0|" + setup.Length + "|ACLogSetup.exe|" + md5 + "\r\n");
                // Both are emptied so the check runs now and no version is held back.
                Variables.LastProgramTableListCheckDate = "";
                Variables.DontRemindForUpdateVersion = "";

                // The offer is accepted, the file is downloaded and checked, and a second window
                // confirms the download.
                Assert.Equal(new[] { "New Version Available", "New Version Downloaded" }, Answering(MainWorker.CheckForNewVersion));
                Assert.Equal(setup, File.ReadAllBytes(MainWorker.userPathShared + "/ACLogSetup.exe"));

                // A file that does not match the list is not kept; "don't remind" holds the version back.
                File.WriteAllText(Path.Combine(downloads, "ProgramList.txt"), "FENVIDEX's Amateur Contact Log|99.1|5|ACLogSetup.exe|" + md5 + "\r\n");
                Variables.LastProgramTableListCheckDate = "";
                List<string> seen = Answering(MainWorker.CheckForNewVersion, w =>
                {
                    if (w is frmSetupDownloader)
                    {
                        Set(w, "chkDontRemind", true);
                        // After the failed check the user closes the offer.
                        ((Button)w.AcceptButton).Click += delegate { w.BeginInvoke((MethodInvoker)w.Close); };
                    }
                });
                Assert.Contains("Download Check Failed", seen);
                Assert.Equal("99.1", Variables.DontRemindForUpdateVersion);
                Variables.LastProgramTableListCheckDate = "";
                // With 99.1 recorded as "don't remind", a fresh check opens no window.
                Assert.Empty(Answering(MainWorker.CheckForNewVersion));
            }
        }
    }
}
