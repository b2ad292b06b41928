/*
 * Tests the CW keyer, the Winkeyer link, DTR keying, rig-sent CW and the voice keyer through
 * Form1's private handlers, called by reflection. NewForm builds each test's window, clears the
 * static keying events left by earlier forms and starts a timer that closes and records stray
 * windows; Dispose undoes the static settings so nothing reaches the next test. Keyer starts the
 * stubs/Winkeyer program on a pseudo-terminal and points the Winkey settings at it, and its log
 * lines are what most assertions read. Until pumps the message loop while waiting, so timers and
 * events the keying threads post can run on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The CW keying and voice keyer jobs, started through Form1's own handlers on a
    /// form that is built but not shown. The Winkeyer is the stand-in of stubs/Winkeyer on a
    /// pseudo-terminal; its log shows what the program told it. DTR keying runs on a
    /// pseudo-terminal too, with the modem-line stand-in the test project preloads.
    /// </summary>
    [Collection("Program")]
    public class CWKeyingTests : IDisposable
    {
        /// <summary>
        /// Includes static non-public members, which is what the event backing fields of CW and
        /// Winkey need.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Four folders up from the test assembly's folder, where Keyer expects
        /// stubs/Winkeyer/start.sh.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../"));

        /// <summary>
        /// The Winkeyer stand-in on its own pseudo-terminal; the Winkey settings point at it.
        /// </summary>
        private sealed class Keyer : IDisposable
        {
            public readonly string Pty;
            private readonly string dir;
            private readonly string log;

            public Keyer()
            {
                // A fresh folder per keyer, so no two keyers share a terminal, log or pid file.
                dir = Path.Combine(Path.GetTempPath(), "wk-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Pty = dir + "/wk";
                log = dir + "/wk.log";
                // Run waits for bash to exit, so the constructor goes on only after start.sh has
                // returned.
                Run("bash", "\"" + Root + "stubs/Winkeyer/start.sh\" " + Pty + " " + log);
                UserPreferencesGeneric settings = new UserPreferencesGeneric();
                // The settings file points Winkey's COMPORT at this terminal, and loading it makes
                // Winkey use it.
                settings.UpdateUserPreferences("COMPORT", Pty);
                settings.SaveSettingsFile(dir + "/WinkeySettings.xml");
                Winkey.LoadWinkeySettings(dir + "/WinkeySettings.xml");
            }

            /// <summary>
            /// Turns the keyer's speed pot, as its knob does.
            /// </summary>
            public void TurnPot(int position)
            {
                // The keyer program checks for this file while it has nothing to key, reports the
                // position, then deletes the file.
                File.WriteAllText(log + ".pot", position.ToString());
            }

            public string[] Lines
            {
                // Empty until the keyer writes its first line, so conditions on the log simply
                // stay false until then.
                get { return File.Exists(log) ? File.ReadAllLines(log) : new string[0]; }
            }

            public void Dispose()
            {
                // Both ports are closed before the process behind the terminal is killed by the
                // pid start.sh saved.
                Winkey.CloseWinkey();
                CW.ClosePort();
                Run("kill", File.ReadAllText(Pty + ".pid").Trim());
                Directory.Delete(dir, true);
            }
        }

        private static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Lets timers and posted events run until the condition holds (at most 10 s).
        /// </summary>
        private static bool Until(Func<bool> condition)
        {
            // At most 500 rounds of 20 ms, the 10 s limit; DoEvents runs due timers and posted
            // callbacks on this thread.
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Checked once more, so a condition that became true during the last sleep is still
            // reported true.
            return condition();
        }

        private Form1 form;
        private Timer closer;

        /// <summary>
        /// Whatever a test leaves (its form, the window closer, keyer windows) goes with it.
        /// </summary>
        public void Dispose()
        {
            // Keyer windows opened by a test are disposed first, then the form itself.
            closer?.Dispose();
            foreach (Form open in Application.OpenForms.Cast<Form>().Where(w => w is frmCWMini || w is frmCWKeyboardBuffer || w is frmCW || w is frmPhone).ToList())
            {
                open.Dispose();
            }
            form?.Dispose();
            CW.KeyingOption = 0;
            CW.RepeatOn = false;
            MainWorker.AllowDuplicates = false;
            // Nothing keyed or waiting may reach the next test's form and log.
            CW.StopSendingNow();
            CW.NeedToEnterContact = false;
            // Setting each event's backing field to null drops every handler, so a disposed form
            // is never called when later keying ends.
            typeof(CW).GetField("CompletedSending", Any).SetValue(null, null);
            foreach (string e in new[] { "CompletedWKSending", "WKEcho", "WKNewSpeedPot" })
            {
                typeof(Winkey).GetField(e, Any).SetValue(null, null);
            }
        }

        /// <summary>
        /// A Form1 on a fresh profile in CW mode, subscribed to the keyer events as its start
        /// does (earlier forms' subscriptions dropped), with the given keying and an empty log.
        /// Windows it opens (message boxes) are closed and their titles listed in seen.
        /// </summary>
        private Form1 NewForm(int keying, List<string> seen)
        {
            StartTests.FreshProfile();
            // As on the program's UI thread, so events posted by the keying thread run here.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            typeof(CW).GetField("CompletedSending", Any).SetValue(null, null);
            foreach (string e in new[] { "CompletedWKSending", "WKEcho", "WKNewSpeedPot" })
            {
                typeof(Winkey).GetField(e, Any).SetValue(null, null);
            }
            Form1 f = StartTests.NewWindow();
            // Subscribes this form to the completion and echo events, as the program's start does.
            Call(f, "SubscribeCWSendingComplete");
            QSOList.QSOlist.Clear();
            Variables.userCall = "W1AW";
            Variables.currentBand = "20";
            Variables.currentMode = "CW";
            MainWorker.AllowDuplicates = true;
            CW.KeyingOption = keying;
            // 60 WPM keeps keyed text short, so the waits on the keyer stay well inside Until's 10
            // s.
            CW.WordsPerMinute = 60;
            CW.RepeatDelay = 0.3;
            CW.RepeatOn = false;
            CW.keyboardSending = false;
            CW.NeedToEnterContact = false;
            // The call box has focus, as at the start of a contact.
            f.ActiveControl = Get<TextBox>(f, "txtEntryCall");
            form = f;
            closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                // The mini keyer window is left open because a test uses it; every other visible
                // window besides the form is recorded and closed.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(w => w != f && w.Visible && !(w is frmCWMini)).ToList())
                {
                    seen.Add(open.Text);
                    open.Close();
                }
            };
            closer.Start();
            return f;
        }

        private static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        private static void Key(Form1 f, Keys key)
        {
            // F keys and arrow keys raise only KeyDown, but Esc is also a character, so its
            // KeyPress is sent too, as Windows would.
            Call(f, "Form1_KeyDown", f, new KeyEventArgs(key));
            if (key == Keys.Escape)
            {
                Call(f, "Form1_KeyPress", f, new KeyPressEventArgs('\u001b'));
            }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls as well; indexing throws if the name is not found.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void CwSetupSavesPortKeyingSpeedAndMessagesAndLoadsThem()
        {
            Form1 f = NewForm(0, new List<string>());
            Get<ToolStripMenuItem>(f, "cWSetupToolStripMenuItem").PerformClick();
            frmCW setup = Application.OpenForms.OfType<frmCW>().Single();
            Find<ComboBox>(setup, "cboPort").Text = "/dev/ttyUSB7";
            // Item 3 of the keying list sets KeyingOption 3, the Winkeyer.
            Find<ComboBox>(setup, "cboKeying").SelectedIndex = 3;
            Find<NumericUpDown>(setup, "numWPM").Value = 32;
            Find<NumericUpDown>(setup, "numRepeat").Value = 1.5M;
            Find<TextBox>(setup, "txtF1").Text = "CQ TEST *";
            Find<TextBox>(setup, "txtF11").Text = "TU!";
            Find<Button>(setup, "btnSave").PerformClick();

            Assert.Equal(3, CW.KeyingOption);
            Assert.Equal("/dev/ttyUSB7", CW.comPortName);
            Assert.Equal(32, CW.WordsPerMinute);
            Assert.Equal(1.5, CW.RepeatDelay);
            Assert.Equal("CQ TEST *", CW.F1String);
            Assert.Equal("TU!", CW.F11String);
            UserPreferencesGeneric wk = new UserPreferencesGeneric();
            wk.LoadSettingsFile(MainWorker.userPathSettings + "/WinkeySettings.xml");
            // Save also writes the port to the Winkey settings file in the profile.
            Assert.Equal("/dev/ttyUSB7", wk.GetUserPerferences("COMPORT"));
            Assert.False(setup.Visible);
        }

        [Fact]
        public void FKeysSendTheirMessagesWithMacrosToTheWinkeyerSpeedKeysSetItsSpeedAndEscStops()
        {
            using (Keyer keyer = new Keyer())
            {
                Form1 f = NewForm(3, new List<string>());
                // Opening the keyer sends 59, and the two Up keys then give 60 once, the top of
                // the range; the second Up changes nothing.
                CW.WordsPerMinute = 59;
                string[] messages = new string[11];
                for (int i = 0; i < 11; i++)
                {
                    // Each message ends with "* #", which the program expands to the call in
                    // capitals and the sent report: "F2 * #" is keyed as "F2 K2XYZ 579".
                    messages[i] = "F" + (i + 1) + " * #";
                    typeof(CW).GetField("F" + (i + 1) + "String").SetValue(null, messages[i]);
                }
                Get<TextBox>(f, "txtEntryCall").Text = "k2xyz";
                Get<TextBox>(f, "txtEntryRSTS").Text = "579";
                // F1 comes last because it is the key that turns repeat on.
                Keys[] fkeys = { Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10, Keys.F11, Keys.F1 };
                foreach (Keys k in fkeys)
                {
                    Key(f, k);
                }
                Key(f, Keys.Up);
                Key(f, Keys.Up);

                Assert.True(Until(() => keyer.Lines.Contains("SPEED 60")));
                // The keyer logs text in chunks as the bytes arrive, so the chunks are joined
                // before comparing.
                string given = string.Join("", keyer.Lines.Where(l => l.StartsWith("TEXT ")).Select(l => l.Substring(5)));
                Assert.Equal(string.Join("", fkeys.Select(k => k + " K2XYZ 579")), given);
                Assert.Equal(new[] { "OPEN", "SPEED 59" }, keyer.Lines.Take(2));
                Assert.Equal(60, CW.WordsPerMinute);
                Assert.True(CW.RepeatOn);
                // The echo of the keyed characters shows in the small dialogue label.
                Assert.True(Until(() => Get<Label>(f, "lblSmallDialogue").Text.Contains("F2 K2XYZ")));

                Key(f, Keys.Escape);
                // Esc clears the keyer's buffer, turns repeat off, and leaves the keyer idle,
                // status 0.
                Assert.True(Until(() => keyer.Lines.Contains("CLEAR")));
                Assert.False(CW.RepeatOn);
                Assert.True(Until(() => Winkey.WKStatus == 0));
            }
        }

        [Fact]
        public void WinkeyerF1RepeatsAfterTheDelayOnceIdleItsEndLogsAWaitingContactAndItsPotSetsTheSpeed()
        {
            using (Keyer keyer = new Keyer())
            {
                Form1 f = NewForm(3, new List<string>());
                CW.F1String = "CQ";
                Key(f, Keys.F1);
                // Two "TEXT CQ" lines show F1 was sent again once the keyer went idle.
                Assert.True(Until(() => keyer.Lines.Count(l => l == "TEXT CQ") >= 2));
                Key(f, Keys.Escape);

                Get<TextBox>(f, "txtEntryCall").Text = "K3ABC";
                CW.NeedToEnterContact = true;
                // NeedToEnterContact set before sending "TU" means the end of sending should log
                // the contact in the call box.
                CW.SendBuffer("TU", Get<Label>(f, "lblSmallDialogue"));
                Winkey.StartTimerForCompleteNotification();
                Assert.True(Until(() => QSOList.QSOlist.Any(q => q.fldCall == "K3ABC")));
                Assert.False(CW.NeedToEnterContact);

                // The pot's report (its minimum, 5, plus the position) becomes the speed.
                keyer.TurnPot(20);
                // The pot reports 20; the program sets 5 + 20 = 25 WPM and sends that speed back
                // to the keyer.
                Assert.True(Until(() => keyer.Lines.Contains("SPEED 25")));
                Assert.Equal(25, CW.WordsPerMinute);
                Assert.True(Until(() => Get<Label>(f, "lblSmallDialogue").Text == "WPM = 25"));
            }
        }

        [Fact]
        public void DtrKeyingLogsTheContactWhenSentRepeatsF1AfterItsDelayAndEscStopsWithoutLogging()
        {
            using (Keyer keyer = new Keyer())
            {
                Form1 f = NewForm(1, new List<string>());
                CW.comPortName = keyer.Pty;
                CW.F3String = "TU!";
                Get<TextBox>(f, "txtEntryCall").Text = "K4DEF";
                // F3's message ends in "!": the label shows "TU", and K4DEF is logged once sending
                // ends, with DTR released.
                Key(f, Keys.F3);
                Assert.True(CW.processingCWBuffer);
                Assert.Equal("TU", Get<Label>(f, "lblSmallDialogue").Text);
                Assert.True(Until(() => QSOList.QSOlist.Any(q => q.fldCall == "K4DEF")));
                Assert.False(CW.comPort.DtrEnable);

                // F1 repeats: the loop timer waits RepeatDelay seconds after the message ends.
                Timer loop = Get<Timer>(f, "LooptimerDelay");
                CW.RepeatDelay = 1.5;
                CW.F1String = "E";
                Key(f, Keys.F1);
                Assert.True(Until(() => loop.Enabled));
                // RepeatDelay 1.5 s becomes a 1500 ms interval.
                Assert.Equal(1500, loop.Interval);
                Key(f, Keys.Escape);
                Assert.False(loop.Enabled);

                // Esc in the middle of a message: no end, so no contact.
                CW.WordsPerMinute = 5;
                Get<TextBox>(f, "txtEntryCall").Text = "K5GHI";
                Key(f, Keys.F3);
                Thread.Sleep(300);
                Key(f, Keys.Escape);
                Assert.False(CW.processingCWBuffer);
                Assert.True(Until(() => !CW.NeedToEnterContact));
                // The long wait and DoEvents let any late completion event run, so a missing
                // contact really means none was logged.
                Thread.Sleep(1500);
                Application.DoEvents();
                Assert.DoesNotContain(QSOList.QSOlist, q => q.fldCall == "K5GHI");
                Assert.False(CW.comPort.DtrEnable);
            }
        }

        [Fact]
        public void KeyboardBufferAndMiniWindowSendWhatIsTypedAndTuneHoldsTheKey()
        {
            using (Keyer keyer = new Keyer())
            {
                Form1 f = NewForm(3, new List<string>());
                Label dialogue = Get<Label>(f, "lblSmallDialogue");
                frmCWKeyboardBuffer buffer = new frmCWKeyboardBuffer(dialogue);
                TextBox typed = Find<TextBox>(buffer, "txtBuffer");
                typed.Text = "QRL?";
                // OnKeyPress is protected, so it is called by reflection; Enter sends the typed
                // text with a space added and empties the box.
                Call(typed, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal("", typed.Text);
                Assert.True(Until(() => keyer.Lines.Contains("TEXT QRL? ")));

                TextBox call = Get<TextBox>(f, "txtEntryCall");
                call.Text = "K6JKL";
                CW.F2String = "* 5NN";
                frmCWMini mini = new frmCWMini(call, dialogue);
                mini.Show();
                Find<Button>(mini, "btnF2").PerformClick();
                // The speed is already 60, so "+" still sends the speed command, and the keyer
                // logs 60.
                Find<Button>(mini, "btn+").PerformClick();
                Find<Button>(mini, "btnStop").PerformClick();
                Assert.True(Until(() => keyer.Lines.Contains("CLEAR")), string.Join("|", keyer.Lines));
                // The last three log lines show the message with the call filled in, the speed,
                // then the stop.
                Assert.Equal(new[] { "TEXT K6JKL 5NN", "SPEED 60", "CLEAR" }, keyer.Lines.Skip(keyer.Lines.Length - 3));

                // The first call holds the key down, the second lets it up; the keyer logs KEY
                // DOWN then KEY UP.
                CW.TuningKeyDown();
                Assert.Equal(1, CW.TuningKeydownState);
                CW.TuningKeyDown();
                Assert.Equal(0, CW.TuningKeydownState);
                Assert.True(Until(() => keyer.Lines.Contains("KEY UP")), string.Join("|", keyer.Lines));
                Assert.Equal("KEY DOWN", keyer.Lines[keyer.Lines.Length - 2]);

                // DTR keying tunes on the key line of the port.
                Winkey.CloseWinkey();
                CW.KeyingOption = 1;
                CW.comPortName = keyer.Pty;
                CW.TuningKeyDown();
                Assert.True(CW.comPort.DtrEnable);
                CW.TuningKeyDown();
                Assert.False(CW.comPort.DtrEnable);
            }
        }

        [Fact]
        public void SpeedStaysBetween5And60()
        {
            CW.WordsPerMinute = 60;
            // At 60 a faster step is refused.
            CW.CWSpeedFaster(1);
            Assert.Equal(60, CW.WordsPerMinute);
            CW.WordsPerMinute = 6;
            // From 6 two slower steps give 5, not 4.
            CW.CWSpeedSlower(1);
            CW.CWSpeedSlower(1);
            Assert.Equal(5, CW.WordsPerMinute);
        }

        [Fact]
        public void RigMessageGoesToTheRigAsItsOwnCommandAndWithoutARigOnlyBeeps()
        {
            Form1 f = NewForm(4, new List<string>());
            OmniRigX.RigX rig = new OmniRigX.OmniRigX().Rig1;
            RigInterface.RigName = "OmniRig Rig1";
            try
            {
                Assert.True(Get<RigInterface>(f, "RFI").OpenPort());
                // The "RI:" prefix sends the text as a rig command, with the macros expanded: "KY
                // K7MNO 599;".
                CW.F4String = "RI:KY * #;";
                Get<TextBox>(f, "txtEntryCall").Text = "K7MNO";
                Get<TextBox>(f, "txtEntryRSTS").Text = "599";
                Key(f, Keys.F4);
                Assert.Equal("KY K7MNO 599;", rig.CustomCommands.Last());
                // Keying option 4 hands any message to the rig the same way.
                CW.SendBuffer("KY TU;", new Label());
                Assert.Equal("KY TU;", rig.CustomCommands.Last());

                // With polling off, a rig message from the API reaches no rig, so the count of
                // commands stays the same.
                RigInterface.PollingRig = false;
                int sent = rig.CustomCommands.Count;
                CW.APIProcessCWCommands("RI:KY CQ;");
                Assert.Equal(sent, rig.CustomCommands.Count);
            }
            finally
            {
                // Closed in finally so a failed assertion still leaves no rig open for later
                // tests.
                Call(Get<RigInterface>(f, "RFI"), "ClosePort");
                RigInterface.RigName = "None";
                RigInterface.PollingRig = false;
            }
        }

        [Fact]
        public void PhoneSetupAndFKeysInPhoneModePlayThroughNAudioOrSayTheFileIsMissing()
        {
            using (Keyer keyer = new Keyer())
            {
                List<string> seen = new List<string>();
                Form1 f = NewForm(0, seen);
                // Half a second of sound, played through the sound device stand-in (stubs/Sound).
                string wav = Path.Combine(Path.GetTempPath(), "cq-" + Guid.NewGuid().ToString("N") + ".wav");
                // 8000 samples a second at one byte each: 4000 bytes is half a second.
                using (NAudio.Wave.WaveFileWriter w = new NAudio.Wave.WaveFileWriter(wav, new NAudio.Wave.WaveFormat(8000, 8, 1)))
                {
                    w.Write(new byte[4000], 0, 4000);
                }
                Get<ToolStripMenuItem>(f, "phoneSetupToolStripMenuItem").PerformClick();
                frmPhone setup = Application.OpenForms.OfType<frmPhone>().Single();
                Find<ComboBox>(setup, "cboPort").Text = keyer.Pty;
                Find<NumericUpDown>(setup, "numRepeat").Value = 0.5M;
                Find<TextBox>(setup, "txtF1").Text = wav;
                Find<TextBox>(setup, "txtF2").Text = "/tmp/no-such-message.wav";
                Find<Button>(setup, "btnSave").PerformClick();
                Assert.Equal(wav, PhoneWaves.F1String);

                // In SSB the F keys go to the voice keyer instead of CW.
                Variables.currentMode = "SSB";
                Key(f, Keys.F2);
                Assert.Equal("Voice file not found: /tmp/no-such-message.wav", Get<Label>(f, "lblSmallDialogue").Text);
                // PhoneWaves' private static port is read so the PTT lines can be checked.
                System.IO.Ports.SerialPort ptt = (System.IO.Ports.SerialPort)typeof(PhoneWaves).GetField("comPort", Any).GetValue(null);
                Stopwatch played = Stopwatch.StartNew();
                Key(f, Keys.F1);
                Assert.True(PhoneWaves.PlayingAudioNow);
                // Playing keys PTT on both RTS and DTR.
                Assert.True(ptt.RtsEnable && ptt.DtrEnable);
                // The file plays to its end, then PTT is released and F1 plays again after its delay.
                Assert.True(Until(() => !PhoneWaves.PlayingAudioNow));
                // The half-second file must have played for about its length, with room for a slow
                // machine.
                Assert.InRange(played.ElapsedMilliseconds, 450, 2000);
                Assert.False(ptt.RtsEnable || ptt.DtrEnable);
                Assert.True(PhoneWaves.RepeatOn);
                Assert.True(Until(() => PhoneWaves.PlayingAudioNow));
                // The second play starts after 0.5 s of sound plus the 0.5 s repeat delay, so
                // about 1 s after the first began.
                Assert.InRange(played.ElapsedMilliseconds, 950, 3000);
                Key(f, Keys.Escape);
                Assert.False(PhoneWaves.PlayingAudioNow);
                Assert.False(PhoneWaves.RepeatOn);
                Assert.False(ptt.RtsEnable);
                Assert.DoesNotContain("Error Playing Voice File", seen);
                // The static phone settings are put back so the next test does not find this port
                // or these files.
                PhoneWaves.ClosePort();
                PhoneWaves.comPortName = null;
                PhoneWaves.F1String = "";
                PhoneWaves.F2String = "";
                File.Delete(wav);
            }
        }
    }
}
