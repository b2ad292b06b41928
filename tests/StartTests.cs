using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The program keeps its state in static fields, so the tests that start it run one at a time.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }

    [Collection("Program")]
    public class StartTests
    {
        /// <summary>
        /// Points HOME at a new empty folder, so the start finds an empty profile.
        /// </summary>
        internal static string FreshProfile()
        {
            // A window an earlier test left behind would go on ticking on the program's shared
            // state, so a new profile starts with none.
            foreach (Form1 left in windows)
            {
                // A contact still being saved would land in the new profile's log.
                System.ComponentModel.BackgroundWorker saver = (System.ComponentModel.BackgroundWorker)typeof(Form1).GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(left);
                for (int i = 0; i < 500 && saver.IsBusy; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                left.Dispose();
            }
            windows.Clear();
            string home = Path.Combine(Path.GetTempPath(), "acl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            // Mono keeps the registry under the HOME the process started with, so the program's
            // key is emptied too, as a new profile has none.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Telvalin\\ACLog", false);
            return home;
        }

        private static readonly List<Form1> windows = new List<Form1>();

        /// <summary>
        /// The main window as the tests make it; the next fresh profile disposes it.
        /// </summary>
        internal static Form1 NewWindow()
        {
            Form1 f = new Form1();
            windows.Add(f);
            return f;
        }

        [Fact]
        public void StartOnEmptyProfileCreatesLogAndSettingsAndReadsThemBack()
        {
            FreshProfile();
            Variables.userCall = "";
            MainWorker.OnStart();

            Assert.True(File.Exists(MainWorker.userPathFile));
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT * FROM tblContacts");
            Assert.True(ds.Tables[0].Columns.Contains("fldCall"));

            Variables.userCall = "K1ABC";
            MainWorker.SaveSettings("");
            Assert.True(File.Exists(MainWorker.userPathSettings + "/Settings.xml"));

            Variables.userCall = "";
            MainWorker.OnStart();
            Assert.Equal("K1ABC", Variables.userCall);
        }
    
        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Starts the main window as Program.Main does and answers each window the start opens,
        /// as a user would: a password on the registration window, OK on every message, then
        /// Continue, then a call in the station setup. The windows seen are listed in Seen.
        /// </summary>
        internal sealed class UserAtStart : IDisposable
        {
            public readonly List<string> Seen = new List<string>();
            public readonly Form1 Window;
            private readonly Timer looking = new Timer { Interval = 100 };
            private readonly HashSet<Form> handled = new HashSet<Form>();
            private bool registerTried = false;

            public UserAtStart()
            {
                Window = NewWindow();
                looking.Tick += Answer;
                looking.Start();
                Window.Show();
                FieldInfo done = typeof(Form1).GetField("TimerOnStartCodeComplete", BindingFlags.NonPublic | BindingFlags.Instance);
                for (int i = 0; i < 600 && !(bool)done.GetValue(Window); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }

            private void Answer(object sender, EventArgs e)
            {
                // Only the window on top takes input.
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(w => w != Window && w.Visible);
                if (open == null || handled.Contains(open))
                {
                    return;
                }
                handled.Add(open);
                Seen.Add(open.Text);
                if (open is frmSplash && !registerTried)
                {
                    registerTried = true;
                    handled.Remove(open);
                    Control<TextBox>(open, "txtCall").Text = "K1ABC";
                    Control<TextBox>(open, "txtPassword").Text = "secret";
                    open.BeginInvoke((MethodInvoker)delegate { Control<Button>(open, "btnRegister").PerformClick(); });
                }
                else if (open is frmSplash)
                {
                    open.BeginInvoke((MethodInvoker)delegate { Control<Button>(open, "btnContinue").PerformClick(); });
                }
                else if (open is frmSetupSpecific)
                {
                    Control<TextBox>(open, "txtCall").Text = "W1AW";
                    open.BeginInvoke((MethodInvoker)delegate { Control<Button>(open, "btnOK").PerformClick(); });
                }
                else
                {
                    open.BeginInvoke((MethodInvoker)open.Close);
                }
            }

            public void Dispose()
            {
                looking.Dispose();
                Window.Dispose();
            }
        }

        [Fact]
        public void AfterLoadRefusesAnyPasswordThenAsksForTheStationCallAndKeepsIt()
        {
            FreshProfile();
            Variables.userCall = "";
            using (UserAtStart user = new UserAtStart())
            {
                Assert.Contains("Invalid Registration", user.Seen);
                Assert.NotEqual("3.3", Variables.userPasswordStatus);
                Assert.Contains("Unregistered", user.Window.Text);
                Assert.Contains("Station Setup", user.Seen);
                Assert.Equal("W1AW", Variables.userCall);
            }
            Variables.userCall = "";
            MainWorker.OnStart();
            Assert.Equal("W1AW", Variables.userCall);
        }

        [Fact]
        public void ClosingSavesTheSettingsAndStopsTheLinks()
        {
            FreshProfile();
            using (UserAtStart user = new UserAtStart())
            {
                Variables.userCall = "N0XYZ";
                typeof(Form1).GetMethod("CloseForm1Routine", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(user.Window, null);
                Assert.DoesNotContain("Error Closing Program", user.Seen);
            }

            Assert.True(Variables.ApplicationClosing);
            Assert.True(File.Exists(MainWorker.userPathSettings + "/Form1.xml"));
            Variables.ApplicationClosing = false;
            Variables.userCall = "";
            MainWorker.OnStart();
            Assert.Equal("N0XYZ", Variables.userCall);
        }
    }
}
