/*
 * Runs the program's network links while the test plays the other end. A Peer reads a TCP
 * connection line by line on a background thread. WaitFor pumps window messages while it polls,
 * and StartStation and StopStation build a station from saved settings and take it down. The
 * server and client tests exchange frames built by Transaction and Record and check the contact
 * list, the log file and the dialogue label. Other tests drive the shared-file timer, a UDP feed
 * built byte by byte with the most significant byte first, the local TCP API and the status post
 * to an HttpListener. Most tests turn their services off again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
using ZalleDor.NetworkLogg;

namespace ZalleDor.Tests
{
    /// <summary>
    /// Network logging, WSJT-X, the TCP API and the status post. The other end of each link is
    /// played by the test on 127.0.0.1 with the program's own message forms.
    /// </summary>
    [Collection("Program")]
    public class NetworkTests
    {
        /// <summary>
        /// Reads a private instance field of the window by reflection; the caller casts the result
        /// to the control's type.
        /// </summary>
        private static object Field(Form1 f, string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        private static void Call(Form1 f, string method, params object[] args)
        {
            // Invokes an instance method by name, public or not. The args must match its
            // parameters, and an exception the method throws arrives wrapped in
            // TargetInvocationException.
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(f, args);
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds or five seconds pass.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            // At most 250 rounds of about 20 ms, five seconds in all, with window messages handled
            // each round so the program's handlers can run.
            for (int i = 0; i < 250 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a change during the last pause still counts.
            return condition();
        }

        /// <summary>
        /// A fresh profile whose saved settings set the network up as given, then the program's
        /// start as the user goes through it.
        /// </summary>
        private static StartTests.UserAtStart StartStation(bool tcpLogging, bool tcpClient, string serverName)
        {
            StartTests.FreshProfile();
            Variables.userCall = "W1AW";
            MainWorker.OnStart();
            NetworkLogging.TCPNetworkLogging = tcpLogging;
            NetworkLogging.TCPNetworkClient = tcpClient;
            // The two TCP flags are saved into the profile before the window is made, since the
            // start reads the settings from there.
            MainWorker.SaveSettings("");
            UserPreferencesGeneric network = new UserPreferencesGeneric();
            network.UpdateUserPreferences("NetworkFunctionsEnabled", "True");
            network.UpdateUserPreferences("ServerName", serverName);
            // The server calls itself OP1 and a client calls itself OP2; the messages in the tests
            // are addressed to these names.
            network.UpdateUserPreferences("ClientName", tcpClient ? "OP2" : "OP1");
            network.SaveSettingsFile(MainWorker.userPathSettings + "/NetworkDisplaySettings.xml");
            // A client opens no log file, so nothing else sets the counters of a new start.
            QSOList.QSOlist.Clear();
            MainWorker.ContactCounter = 0;
            MainWorker.LastLoadedPrimaryKeyNumberIncrement = 0;
            NetworkList.Networklist.Clear();
            // The window is made last, once every setting above is in place.
            return new StartTests.UserAtStart();
        }

        private static void StopStation(StartTests.UserAtStart user)
        {
            ((NetworkBandAndChat)Field(user.Window, "NBaC")).StopService();
            user.Dispose();
            NetworkBandAndChat.NetworkFunctionsEnabled = false;
            NetworkLogging.TCPNetworkLogging = false;
            NetworkLogging.TCPNetworkClient = false;
            NetworkBandAndChat.thisClientName = Dns.GetHostName();
            QSOList.QSOlist.Clear();
        }

        private static string Record(string call, int key, string name)
        {
            // One contact as the program's record string. Only the call, key and name vary; band
            // 20, CW, the date and time, and PC2 as the computer are fixed.
            return NetworkLogging.CreateStringRecord(new VariablesQSORecord { fldCall = call, fldPrimaryKey = key, fldNameR = name, fldBand = "20", fldMode = "CW", fldDateStr = "2026/12/18", fldTimeOnStr = "12:00", fldComputerName = "PC2" });
        }

        private static string Transaction(string transaction, string data)
        {
            // The frame every network transaction in these tests uses, sent as from PC2, with the
            // transaction name and its data in their own tags.
            return "<BOR><NTWK><FROM>PC2</FROM><TRANSACTION>" + transaction + "</TRANSACTION><XMLDATA>" + data + "</XMLDATA><EOR>";
        }

        /// <summary>
        /// One end of a line-per-message connection, read on its own thread.
        /// </summary>
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// The reader thread writes Lines and the test reads it, so every access on either side
            /// locks it.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            private readonly TcpClient connection;

            public Peer(TcpClient connected)
            {
                connection = connected;
                Thread reading = new Thread(() =>
                {
                    try
                    {
                        StreamReader reader = new StreamReader(connection.GetStream());
                        string line;
                        // ReadLine returns null once the other end closes, which ends the loop and
                        // the thread.
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (Lines)
                            {
                                Lines.Add(line);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                // A background thread does not keep the test process alive if a connection is
                // never closed.
                reading.IsBackground = true;
                reading.Start();
            }

            public void Send(string message)
            {
                // A newline ends each message, because the other end reads one line per message.
                byte[] data = Encoding.UTF8.GetBytes(message + "\n");
                connection.GetStream().Write(data, 0, data.Length);
            }

            public bool Got(string part)
            {
                // Looks at every line received so far, not only new ones, so a part that came
                // earlier also counts.
                return WaitFor(() => { lock (Lines) { return Lines.Any(l => l.Contains(part)); } });
            }

            public void Dispose()
            {
                connection.Close();
            }
        }

        private static DataTable LogFile(string where)
        {
            // The condition is pasted into the SQL as it stands, so callers pass a full condition
            // with quoted values.
            return AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT fldPrimaryKey, fldCall, fldNameR FROM tblContacts WHERE " + where).Tables[0];
        }

        [Fact]
        public void ServerLogsAStationsAddEditAndDeleteAndAnswersChatBandCheckAndOpen()
        {
            // The server name is this host's own name and the client flag is off, so the window
            // starts as the server.
            StartTests.UserAtStart user = StartStation(true, false, Dns.GetHostName());
            // The test connects to the service port as a station would.
            Peer station = new Peer(new TcpClient("127.0.0.1", NetworkBandAndChat.ServicePort));
            try
            {
                Label dialogue = (Label)Field(user.Window, "lblDialogue");

                // ADD: listed, written to the log file and sent back to the station.
                station.Send(Transaction("ADD", Record("K1ABC", 9, "")));
                Assert.True(station.Got("<TRANSACTION>ADD</TRANSACTION>"), "step 1");
                Assert.True(WaitFor(() => QSOList.QSOlist.Any(q => q.fldCall == "K1ABC")), "step 2");
                // The key is read back from the list rather than taken as the 9 that was sent, and
                // the EDIT and DELETE below use it.
                int key = QSOList.QSOlist.Single(q => q.fldCall == "K1ABC").fldPrimaryKey;
                Assert.True(WaitFor(() => LogFile("fldCall='K1ABC'").Rows.Count == 1), "step 3");

                station.Send(Transaction("EDIT", Record("K1ABC", key, "JOHN")));
                Assert.True(WaitFor(() => QSOList.QSOlist.Single(q => q.fldCall == "K1ABC").fldNameR == "JOHN"), "step 4");
                Assert.True(WaitFor(() => (string)LogFile("fldCall='K1ABC'").Rows[0]["fldNameR"] == "JOHN"), "step 5");

                // A line that is no message is passed over; the connection goes on.
                station.Send("hello");
                // DELETE carries only the key as its data.
                station.Send(Transaction("DELETE", key.ToString()));
                Assert.True(WaitFor(() => !QSOList.QSOlist.Any(q => q.fldCall == "K1ABC")), "step 6");
                Assert.True(WaitFor(() => LogFile("fldCall='K1ABC'").Rows.Count == 0), "step 7");

                // The escaped ampersand in the message text is expected in the label as a plain
                // ampersand.
                station.Send("<BOR><MESG><TO>ALL</TO><FROM>OP2</FROM><MSGTXT>QSY to 40 &amp; CW</MSGTXT><EOR>");
                Assert.True(WaitFor(() => dialogue.Text == "QSY to 40 & CW"), "step 8");

                // A status message on the server's own band brings the warning and puts OP2 in the
                // station list.
                station.Send("<BOR><STAT><FROM>OP2</FROM><BAND>" + Variables.currentBand + "</BAND><MODE>CW</MODE><EOR>");
                Assert.True(WaitFor(() => dialogue.Text == "Careful, OP2 is also on " + Variables.currentBand + "!"), "step 9");
                Assert.Contains(NetworkList.Networklist, r => r.fldStationName == "OP2");

                // The server's own contact goes to the station and into the server's log.
                ((TextBox)Field(user.Window, "txtEntryCall")).Text = "JA1XYZ";
                // The server logs through the same entry path a user would take.
                user.Window.LogTheContact();
                Assert.True(station.Got("<FLDCALL>JA1XYZ</FLDCALL>"), "step 10: " + dialogue.Text);
                Assert.True(WaitFor(() => LogFile("fldCall='JA1XYZ'").Rows.Count == 1), "step 11");

                station.Send("<BOR><NTWK><CHECK>");
                // After the DELETE only JA1XYZ is left, so the count is 1.
                Assert.True(station.Got("<COUNT>1</COUNT>"), "step 12");
                station.Send("<BOR><NTWK><OPEN>");
                Assert.True(station.Got("<TRANSACTION>LIST</TRANSACTION>"), "step 13");
                lock (station.Lines)
                {
                    // The server answers OPEN with CLEAR, then one line per contact, then LIST.
                    // With one contact left, the line after the last CLEAR holds it.
                    int clear = station.Lines.FindLastIndex(l => l.Contains(">CLEAR<"));
                    Assert.Contains("<FLDCALL>JA1XYZ</FLDCALL>", station.Lines[clear + 1]);
                }

                // A station that leaves goes from the list, and the stations still on are told.
                using (Peer other = new Peer(new TcpClient("127.0.0.1", NetworkBandAndChat.ServicePort)))
                {
                    // A newly connected station is told about OP2, which is already on the band.
                    Assert.True(other.Got("<FROM>OP2</FROM><BAND>" + Variables.currentBand + "</BAND>"), "step 13b");
                    station.Dispose();
                    // A status message with an empty band is what the others receive when OP2
                    // leaves.
                    Assert.True(other.Got("<BOR><STAT><FROM>OP2</FROM><BAND></BAND>"), "step 13c");
                    Assert.True(WaitFor(() => !NetworkList.Networklist.Any(r => r.fldStationName == "OP2")), "step 13d");
                }
            }
            finally
            {
                station.Dispose();
                StopStation(user);
            }
        }

        [Fact]
        public void ClientLoadsTheServersLogOnCheckSendsItsContactAndFollowsTheServer()
        {
            // The test listens on the service port before the station starts, so the client's
            // connection is accepted here.
            TcpListener server = new TcpListener(IPAddress.Loopback, NetworkBandAndChat.ServicePort);
            server.Start();
            // The client flag is on and the server name is localhost, which leads the client to
            // the listener above.
            StartTests.UserAtStart user = StartStation(true, true, "localhost");
            Peer client = null;
            try
            {
                client = new Peer(server.AcceptTcpClient());
                // On connecting, the client first announces itself with a status message from OP2.
                Assert.True(client.Got("<BOR><STAT><FROM>OP2</FROM>"), "step 14");

                // The request timer asks; a count that differs makes the client ask for the log.
                Call(user.Window, "tmrTCPCheckRequest_Tick", null, EventArgs.Empty);
                Assert.True(client.Got("<BOR><NTWK><CHECK>"), "step 15");
                // The count 1 differs from the client's 0, which StartStation set, so the client
                // asks for the whole log.
                client.Send(Transaction("CHECK", "<COUNT>1</COUNT><LAST>1</LAST>"));
                Assert.True(client.Got("<BOR><NTWK><OPEN>"), "step 16");
                client.Send(Transaction("CLEAR", ""));
                // CLEAR, then one GET per contact, then LIST; afterwards the client holds one
                // contact and counts it.
                client.Send(Transaction("GET", Record("K1ABC", 1, "")));
                client.Send(Transaction("LIST", ""));
                Assert.True(WaitFor(() => QSOList.QSOlist.Count == 1 && MainWorker.ContactCounter == 1), "step 17");

                // The client's contact goes to the server only; it is listed when it comes back.
                ((TextBox)Field(user.Window, "txtEntryCall")).Text = "JA1XYZ";
                user.Window.LogTheContact();
                Assert.True(client.Got("<FLDCALL>JA1XYZ</FLDCALL>"), "step 18");
                // Still one contact: the client sends its own contact to the server without
                // listing it first.
                Assert.Single(QSOList.QSOlist);
                string add;
                lock (client.Lines)
                {
                    add = client.Lines.Last(l => l.Contains("<FLDCALL>JA1XYZ</FLDCALL>"));
                }
                // It carries the station's name, which the server's messages are addressed to.
                Assert.StartsWith("<BOR><NTWK><FROM>OP2</FROM>", add);
                // The same line sent back plays the server's ADD, and the contact is then expected
                // in the list with key 2.
                client.Send(add);
                Assert.True(WaitFor(() => QSOList.QSOlist.Any(q => q.fldCall == "JA1XYZ" && q.fldPrimaryKey == 2)), "step 19");

                client.Send(Transaction("EDIT", Record("K1ABC", 1, "JOHN")));
                Assert.True(WaitFor(() => QSOList.QSOlist[0].fldNameR == "JOHN"), "step 20");
                client.Send(Transaction("DELETE", "2"));
                Assert.True(WaitFor(() => QSOList.QSOlist.Count == 1), "step 21");

                // A message addressed to OP3 is passed over; only the one for OP2 reaches the
                // label.
                client.Send("<BOR><MESG><TO>OP3</TO><FROM>OP1</FROM><MSGTXT>not for you</MSGTXT><EOR>");
                client.Send("<BOR><MESG><TO>OP2</TO><FROM>OP1</FROM><MSGTXT>for you</MSGTXT><EOR>");
                Label dialogue = (Label)Field(user.Window, "lblDialogue");
                Assert.True(WaitFor(() => dialogue.Text == "for you"), "step 22");

                // A band change tells the server.
                user.Window.mnuBandChangeActions();
                Assert.True(client.Got("<BOR><STAT><FROM>OP2</FROM><BAND>" + Variables.currentBand + "</BAND>"), "step 23");
            }
            finally
            {
                client?.Dispose();
                StopStation(user);
                server.Stop();
            }
        }

        [Fact]
        public void FileShareTickLoadsAContactAnotherCopyAddedToTheLogFile()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                QSOList.QSOlist.Clear();
                MainWorker.ContactCounter = 0;
                // The other copy writes to the same file.
                MainWorker.AddRecord(new VariablesQSORecord { fldCall = "VE3XYZ", fldBand = "40", fldMode = "CW", fldModeContest = "CW", fldDateStr = "2026/12/18", fldTimeOnStr = "13:00" }, 0);
                // The file timer's handler is run directly and picks up the new contact.
                user.Window.fileTimer_Tick(null, EventArgs.Empty);
                Assert.Contains(QSOList.QSOlist, q => q.fldCall == "VE3XYZ");
                Assert.Equal(1, MainWorker.ContactCounter);

                // An update reads a second contact on its own; the updates after it find nothing
                // new and change nothing, so no contact is counted twice.
                MainWorker.AddRecord(new VariablesQSORecord { fldCall = "VE7ABC", fldBand = "20", fldMode = "CW", fldModeContest = "CW", fldDateStr = "2026/12/18", fldTimeOnStr = "13:05" }, 0);
                // Three updates in a row: the first reads VE7ABC and the next two find nothing
                // new.
                for (int i = 0; i < 3; i++)
                {
                    MainWorker.UpdateLogFile(MainWorker.userPathFile);
                }
                Assert.Equal(new[] { "VE3XYZ", "VE7ABC" }, QSOList.QSOlist.Select(q => q.fldCall));
                // Both contacts are CW, so the CW count is 2 and not more.
                Assert.Equal(2, MainWorker.CWContactCount);
            }
        }

        private static byte[] WsjtMessage(uint type, params byte[][] parts)
        {
            // Each datagram starts with a fixed first word, the value 2, the message type and the
            // id text, followed by the parts in the order given.
            List<byte> m = new List<byte>();
            m.AddRange(U32(0xadbccbda));
            m.AddRange(U32(2));
            m.AddRange(U32(type));
            m.AddRange(Text("WSJT-X"));
            foreach (byte[] part in parts)
            {
                m.AddRange(part);
            }
            return m.ToArray();
        }

        private static byte[] U32(uint v)
        {
            // Most significant byte first: 0x01020304 gives 01 02 03 04.
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        private static byte[] U64(ulong v)
        {
            // The high word comes first, then the low word.
            return U32((uint)(v >> 32)).Concat(U32((uint)v)).ToArray();
        }

        private static byte[] Text(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            // A length word and then the UTF-8 bytes, so "AB" gives 00 00 00 02 41 42.
            return U32((uint)b.Length).Concat(b).ToArray();
        }

        private static byte[] Decode(int snr, string message)
        {
            // The snr is sent as an unsigned word, so -12 goes out as 0xFFFFFFF4. The message text
            // comes second to last, before two zero bytes.
            return WsjtMessage(2, new byte[] { 1 }, U32(45015000), U32((uint)snr), U64((ulong)BitConverter.DoubleToInt64Bits(0.3)), U32(1234), Text("~"), Text(message), new byte[] { 0, 0 });
        }

        [Fact]
        public void WsjtxDecodesShowInTheirColorsAndItsLoggedContactIsEntered()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            using (UdpClient wsjtx = new UdpClient())
            {
                try
                {
                    QSOList.QSOlist.Clear();
                    int country = 0, length = 0;
                    byte found = 0;
                    // The country index found for K1ABC fills the worked country, so that country
                    // counts as already worked.
                    CountryList.CountryLookup("K1ABC", CountryList.countryPrefix, CountryList.countryCounter, ref country, ref length, ref found);
                    // K1ABC on band 20 in FT8 with grid FN42 makes K1ABC a duplicate and marks
                    // FN42 as a grid already worked.
                    QSOList.QSOlist.Add(new VariablesQSORecord { fldCall = "K1ABC", fldBand = "20", fldMode = "FT8", fldCountryWorked = CountryList.countryName[country], fldGridR = "FN42" });
                    // Reindex is called after the list changes, so the decode colouring sees the
                    // prepared contact.
                    WSJTWorker.Reindex();
                    WatchList.WatchListRecords.WatchlistRecords.Add(new WatchList.VariablesWatchListRecords { Call = "W6QQQ", Description = "test" });
                    Variables.NewAlertSetting = 1;
                    // The start is over; the decode window stays open.
                    ((System.Windows.Forms.Timer)typeof(StartTests.UserAtStart).GetField("looking", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(user)).Stop();
                    WSJTWorker.StartListening(2237, "127.0.0.1");
                    Call(user.Window, "digitalDecodesToolStripMenuItem_Click", null, EventArgs.Empty);
                    frmDisplayDecodes window = Application.OpenForms.OfType<frmDisplayDecodes>().Single();
                    ListView decodes = (ListView)window.Controls.Find("lvDecodes", true)[0];

                    IPEndPoint program = new IPEndPoint(IPAddress.Loopback, 2237);
                    // A status message goes first, before any decode.
                    byte[] status = WsjtMessage(1, U64(14074000), Text("FT8"));
                    wsjtx.Send(status, status.Length, program);
                    string[] messages = { "W1AW K1ABC RR73", "CQ DX JA1XYZ PM95", "CQ NA W6QQQ CM87", "CQ K1XYZ FN31", "CQ K1ABD FN42" };
                    foreach (string message in messages)
                    {
                        byte[] d = Decode(-12, message);
                        wsjtx.Send(d, d.Length, program);
                    }
                    // A cut-off message is passed over.
                    wsjtx.Send(new byte[] { 0xad, 0xbc, 0xcb, 0xda, 0, 0 }, 6, program);
                    // Five decodes are shown; the cut-off message adds no line.
                    Assert.True(WaitFor(() => decodes.Items.Count == 5), "step 24");

                    // Finds a decode's line by its message text in column 4.
                    Func<string, ListViewItem> line = m => decodes.Items.Cast<ListViewItem>().Single(i => i.SubItems[4].Text == m);
                    // Duplicate call, new country, watch-list call, new grid FN31, and then FN42,
                    // which is already worked and so must not get the grid colour.
                    Assert.Equal(WSJTWorker.DupeBackcolor, line("W1AW K1ABC RR73").BackColor);
                    Assert.Equal(WSJTWorker.CountryBackcolor, line("CQ DX JA1XYZ PM95").BackColor);
                    Assert.Equal(WSJTWorker.WatchlistBackcolor, line("CQ NA W6QQQ CM87").BackColor);
                    Assert.Equal(WSJTWorker.GridBackcolor, line("CQ K1XYZ FN31").BackColor);
                    Assert.NotEqual(WSJTWorker.GridBackcolor, line("CQ K1ABD FN42").BackColor);

                    DateTime now = DateTime.UtcNow;
                    // The date is sent as a day count since 1970 plus a fixed offset, then the
                    // milliseconds of the day, then a byte 1. The same bytes are used twice in the
                    // message.
                    byte[] when = U64((ulong)(now.Date - new DateTime(1970, 1, 1)).Days + 2440588).Concat(U32((uint)now.TimeOfDay.TotalMilliseconds)).Concat(new byte[] { 1 }).ToArray();
                    // The call, grid, frequency, mode and the reports -10 and -12 follow; the
                    // first report is expected as the sent RST.
                    byte[] logged = WsjtMessage(5, when, Text("JA1XYZ"), Text("PM95"), U64(14075500), Text("FT8"), Text("-10"), Text("-12"), Text("100"), Text(""), Text(""), when);
                    wsjtx.Send(logged, logged.Length, program);
                    Assert.True(WaitFor(() => QSOList.QSOlist.Any(q => q.fldCall == "JA1XYZ")), "step 25");
                    VariablesQSORecord qso = QSOList.QSOlist.Single(q => q.fldCall == "JA1XYZ");
                    Assert.Equal("20", qso.fldBand);
                    Assert.Equal("FT8", qso.fldMode);
                    Assert.Equal("-10", qso.fldRstS);
                    Assert.Equal("PM95", qso.fldGridR);
                    Assert.Equal("Japan", qso.fldCountryWorked);
                    // Saved before the window goes, so the save does not land in the next test's log.
                    Assert.True(WaitFor(() => !((System.ComponentModel.BackgroundWorker)Field(user.Window, "backgroundWorker1")).IsBusy && LogFile("fldCall='JA1XYZ'").Rows.Count == 1), "step 25, saved");
                    window.Close();
                }
                finally
                {
                    WSJTWorker.StopListening();
                    WatchList.WatchListRecords.WatchlistRecords.Clear();
                    Variables.NewAlertSetting = 1;
                    QSOList.QSOlist.Clear();
                }
            }
        }

        [Fact]
        public void TcpApiFillsTheCallLogsTheContactAndAnswersTheMasterLogQuestion()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Peer program = null;
                try
                {
                    QSOList.QSOlist.Clear();
                    // The API must be enabled before Open.
                    Variables.N3FJPTCPEnabled = true;
                    N3FJPTCP.Open();
                    program = new Peer(new TcpClient("127.0.0.1", Variables.N3FJPTCPPort));
                    // A fresh connection starts with key-press reporting off.
                    Assert.True(WaitFor(() => N3FJPTCP.SendKeypressValues == 0), "step 26");

                    // Setting the call and then a tab makes the program send back the field
                    // values, including the country looked up for the call.
                    program.Send("<CMD><TXTENTRYCALL><VALUE>JA1XYZ</VALUE></CMD><CMD><CALLTAB></CMD>");
                    Assert.True(program.Got("<CONTROL>TXTENTRYCALL</CONTROL><VALUE>JA1XYZ</VALUE>"), "step 27");
                    Assert.True(program.Got("<CONTROL>TXTENTRYCOUNTRYWORKED</CONTROL><VALUE>Japan</VALUE>"), "step 28");
                    // ENTER logs the contact and is answered with ENTEREVENT.
                    program.Send("<CMD><ENTER></CMD>");
                    Assert.True(program.Got("<CMD><ENTEREVENT></CMD>"), "step 29");
                    Assert.Contains(QSOList.QSOlist, q => q.fldCall == "JA1XYZ");

                    // Several commands on one line and an unknown one in between. The unknown one
                    // gets an error, and the command after the CR LF is still carried out.
                    program.Send("<CMD><READFIELDS></CMD><CMD><NOSUCH></CMD>\r\n<CMD><KEYPRESSON></CMD>");
                    // The call field is empty again after the contact was logged.
                    Assert.True(program.Got("<CMD><FIELD><CONTROL>TXTENTRYCALL</CONTROL><VALUE></VALUE></CMD>"), "step 30");
                    Assert.True(program.Got("<CMD><ERROR><VALUE>Unknown command NOSUCH</VALUE></CMD>"), "step 31");
                    Assert.True(WaitFor(() => N3FJPTCP.SendKeypressValues == 1), "step 32");

                    // Another copy asks this one, the master, about the entity.
                    N3FJPAPIClient.Host = "127.0.0.1";
                    N3FJPAPIClient.Port = Variables.N3FJPTCPPort;
                    N3FJPAPIClient.APIClientEntityLookupEnabled = true;
                    Label answer = new Label();
                    N3FJPAPIClient.CheckMasterFileForEntity("Japan", answer, "COUNTRYWORKED");
                    // Japan was just logged and not confirmed; Canada was never logged.
                    Assert.Equal("Japan on the master log: worked, not confirmed.", answer.Text);
                    N3FJPAPIClient.CheckMasterFileForEntity("Canada", answer, "COUNTRYWORKED");
                    Assert.Equal("Canada on the master log: not worked!", answer.Text);
                }
                finally
                {
                    program?.Dispose();
                    N3FJPAPIClient.CloseClient();
                    N3FJPAPIClient.APIClientEntityLookupEnabled = false;
                    N3FJPTCP.Close();
                    Variables.N3FJPTCPEnabled = false;
                    QSOList.QSOlist.Clear();
                }
            }
        }

        [Fact]
        public void StatusIsPostedWhenTheIntervalIsReached()
        {
            StartTests.FreshProfile();
            MainWorker.OnStart();
            HttpListener page = new HttpListener();
            // A port from 18000 to 18999, picked at random so that runs are less likely to
            // collide.
            int port = 18000 + new Random().Next(1000);
            page.Prefixes.Add("http://127.0.0.1:" + port + "/");
            page.Start();
            try
            {
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                settings.UpdateUserPreferences("Enabled", "True");
                settings.UpdateUserPreferences("URL", "http://127.0.0.1:" + port + "/status");
                // An interval of 2 minutes: the first minute tick must not post, and the second
                // must.
                settings.UpdateUserPreferences("IntervalMinutes", "2");
                settings.SaveSettingsFile(MainWorker.userPathSettings + "/WebContestStatus.xml");
                WebContestStatusUploader.LoadPreferences();
                Variables.userCall = "W1AW";
                Variables.currentBand = "40";

                string posted = null;
                // The listener task takes a single request and records its method and body.
                System.Threading.Tasks.Task answering = System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext context = page.GetContext();
                    posted = context.Request.HttpMethod + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                });
                WebContestStatusUploader.MinuteTick();
                Assert.Null(posted);
                WebContestStatusUploader.MinuteTick();
                Assert.True(answering.Wait(5000), "step 33");
                Assert.StartsWith("POST ", posted);
                Assert.Contains("call=W1AW", posted);
                Assert.Contains("band=40", posted);
            }
            finally
            {
                // Afterwards the uploader is turned off by saving Enabled as False and loading the
                // settings again.
                page.Close();
                UserPreferencesGeneric off = new UserPreferencesGeneric();
                off.UpdateUserPreferences("Enabled", "False");
                off.SaveSettingsFile(MainWorker.userPathSettings + "/WebContestStatus.xml");
                WebContestStatusUploader.LoadPreferences();
            }
        }
    }
}
