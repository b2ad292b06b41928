/*
 * Drives the main window, Form1, through its private menu handlers (called by reflection) on a
 * fresh profile, and checks both what the window shows and what a later start reads back. Each
 * window test builds its window with StartTests.UserAtStart and stops that helper's "looking"
 * timer, so from then on only Answering replies to the dialogs a handler opens. Answering runs its
 * replies from a WinForms timer, whose ticks still arrive while the handler blocks in ShowDialog's
 * nested message loop. Persistence is checked by clearing the Variables fields and calling
 * MainWorker.OnStart again, or by building a second Form1 from the saved files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// Tests in the "Program" collection never run in parallel with each other, which matters here
    /// because they share static Variables and MainWorker state and Application.OpenForms.
    /// </summary>
    [Collection("Program")]
    public class AppearanceTests
    {
        /// <summary>
        /// GetField returns null for a name the runtime type lacks, so a renamed control makes this
        /// throw NullReferenceException inside the test that uses it.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Calls the handler as the menu item's Click event would, with the form as sender, so the
        /// menu never has to be opened on screen.
        /// </summary>
        private static void Click(Form1 f, string handler)
        {
            typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
        }

        /// <summary>
        /// Answers each window that opens on top with answer, from a timer, as a user would while
        /// the handler waits in ShowDialog.
        /// </summary>
        private static void Answering(Func<Form, bool> answer, Action act)
        {
            // Polls every 100 ms. The tick runs on the UI thread, inside whatever modal loop act
            // has entered.
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                // The last visible form other than the main window is taken as the one on top;
                // while nothing has opened yet it is null and the tick does nothing.
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Visible && !(w is Form1));
                // Only an answer that returns true stops the timer; one that returns false is
                // asked again on the next tick, about whichever window is on top then.
                if (open != null && answer(open))
                {
                    t.Stop();
                }
            };
            t.Start();
            // act runs synchronously, so Answering returns only once the handler and all its
            // dialogs have finished; the timer is then disposed even if no answer returned true.
            act();
            t.Dispose();
        }

        private static Button ButtonOf(Form f, string text)
        {
            // Ignores '&' so a caption with a mnemonic such as "&Yes" matches "Yes"; First throws
            // when no direct child button has that text.
            return f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text);
        }

        [Fact]
        public void ColourChosenForTheEntryFieldsIsAppliedAndKeptAfterARestart()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                bool chosen = false;
                // Three rounds: first sight of frmColorSelect picks a setting and presses Color;
                // with the colour window on top, yellow is set and that window closed; once
                // frmColorSelect is on top again with chosen set, OK ends the exchange.
                Answering(open =>
                {
                    // Looked up separately from open because, while the colour window is on top,
                    // open is that window and the ColorDialog is a field of frmColorSelect
                    // underneath it.
                    frmColorSelect colors = Application.OpenForms.OfType<frmColorSelect>().FirstOrDefault();
                    if (open is frmColorSelect && !chosen)
                    {
                        // Index 1 is the setting whose colour the assertions below read back as
                        // Variables.TextBoxBackColor.
                        Field<ListBox>(open, "lstSettings").SelectedIndex = 1;
                        // BeginInvoke defers the click until this tick has returned, since the
                        // click opens the colour window modally and would otherwise block the
                        // timer inside its own tick.
                        open.BeginInvoke((MethodInvoker)delegate { Field<Button>(open, "btnColor").PerformClick(); });
                    }
                    else if (open is frmColorSelect)
                    {
                        open.BeginInvoke((MethodInvoker)delegate { Field<Button>(open, "btnOK").PerformClick(); });
                        return true;
                    }
                    else if (colors != null)
                    {
                        // Mono's colour window: the colour picked, then OK.
                        Field<ColorDialog>(colors, "colorDialog").Color = Color.Yellow;
                        // Setting DialogResult on a modal form closes it and makes its ShowDialog
                        // return OK.
                        open.DialogResult = DialogResult.OK;
                        chosen = true;
                    }
                    return false;
                }, () => Click(f, "colorsToolStripMenuItem_Click"));

                Assert.Equal(Color.Yellow.ToArgb(), Variables.TextBoxBackColor.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), Field<TextBox>(f, "txtEntryNameR").BackColor.ToArgb());
            }
            // White is put back in memory only; OnStart reloading yellow shows the choice was
            // written to the profile.
            Variables.TextBoxBackColor = Color.White;
            MainWorker.OnStart();
            Assert.Equal(Color.Yellow.ToArgb(), Variables.TextBoxBackColor.ToArgb());
        }

        [Fact]
        public void DarkThenLightThemeRecolourTheWindowOnlyWhenConfirmed()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                TextBox name = Field<TextBox>(f, "txtEntryNameR");
                Color before = name.BackColor;
                // The reset asks first; answering No must leave the entry box exactly as it was.
                Answering(open => { ButtonOf(open, "No").PerformClick(); return true; }, () => Click(f, "resetColorsToDarkThemeToolStripMenuItem_Click"));
                Assert.Equal(before, name.BackColor);

                Answering(open => { ButtonOf(open, "Yes").PerformClick(); return true; }, () => Click(f, "resetColorsToDarkThemeToolStripMenuItem_Click"));
                Color dark = name.BackColor;
                Assert.NotEqual(before, dark);
                // GetBrightness is the HSL lightness from 0 to 1, so below 0.5 means a dark
                // colour.
                Assert.True(dark.GetBrightness() < 0.5);

                Answering(open => { ButtonOf(open, "Yes").PerformClick(); return true; }, () => Click(f, "resetColorsToLightThemeToolStripMenuItem_Click"));
                Assert.True(name.BackColor.GetBrightness() > 0.5);
            }
        }

        [Fact]
        public void DisplayOptionsChangeTheWindowAndAreKept()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                Label miles = Field<Label>(f, "lblFormMiles");
                Label bearing = Field<Label>(f, "lblFormBearing");
                // With kilometres on, the label converts text assigned to it: "Miles: 1,000" reads
                // back as "km: 1,609", that is 1,000 × 1.609.
                Click(f, "displayDistanceAsKilometersToolStripMenuItem_Click");
                miles.Text = "Miles: 1,000";
                Assert.Equal("km: 1,609", miles.Text);
                Click(f, "displayDistanceAsKilometersToolStripMenuItem_Click");
                miles.Text = "Miles: 1,000";
                Assert.Equal("Miles: 1,000", miles.Text);
                // A third toggle leaves kilometres on, which the check after OnStart expects.
                Click(f, "displayDistanceAsKilometersToolStripMenuItem_Click");

                bearing.Text = "Bearing: 95";
                // A bearing of 95 degrees is shown with its compass point, E, in front of the
                // number.
                Click(f, "displayBearingAsCompassPointToolStripMenuItem_Click");
                Assert.Equal("Bearing: E 95", bearing.Text);

                Click(f, "mainListGridLinesToolStripMenuItem_Click");
                Assert.True(Field<ListView>(f, "listView1").GridLines);

                // The fresh profile's value is kept so the toggle can be checked either way and
                // put back.
                bool timeOff = Variables.TimeOffOption;
                Click(f, "timeOffIfBlankLogCurrentTimeToolStripMenuItem_Click");
                Assert.Equal(!timeOff, Field<CheckBox>(f, "chkCurrentIfBlank").Checked);
                // The window's closing routine is called directly; the test then expects the
                // options set above to come back from OnStart.
                f.GetType().GetMethod("CloseForm1Routine", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);

                Variables.ApplicationClosing = false;
                // All three options are cleared and TimeOffOption restored to its old value, so
                // values found after OnStart can only have come from the saved profile.
                Variables.DistanceAsKilometers = Variables.BearingAsCompassPoint = Variables.MainListGridLines = false;
                Variables.TimeOffOption = timeOff;
                MainWorker.OnStart();
                Assert.True(Variables.DistanceAsKilometers && Variables.BearingAsCompassPoint && Variables.MainListGridLines);
                Assert.Equal(!timeOff, Variables.TimeOffOption);
            }
            // Reset so later tests in the collection see the defaults.
            Variables.DistanceAsKilometers = Variables.BearingAsCompassPoint = Variables.MainListGridLines = false;
        }

        [Fact]
        public void FieldLayoutSavedInTheEditorIsReadBackAtTheNextStart()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                // The editor is not modal: Click returns with it open, and it is the last form in
                // OpenForms.
                Click(f, "editFieldsDisplayedPositionAndTabOrderToolStripMenuItem_Click");
                Form editor = Application.OpenForms.Cast<Form>().Last();
                CheckedListBox list = editor.Controls.OfType<CheckedListBox>().First();
                // Power is hidden, Name moved up the tab order, and the entry box shifted 40
                // pixels, so Save has three kinds of change to store.
                list.SetItemChecked(list.Items.IndexOf("Power"), false);
                list.SelectedIndex = list.Items.IndexOf("Name");
                ButtonOf(editor, "Up").PerformClick();
                Field<TextBox>(f, "txtEntryNameR").Left += 40;
                int left = Field<TextBox>(f, "txtEntryNameR").Left;
                ButtonOf(editor, "Save").PerformClick();
                // The tab index is read after Save because Save is what applies the new tab order.
                int tab = Field<TextBox>(f, "txtEntryNameR").TabIndex;

                using (Form1 next = new Form1())
                {
                    MobileControlGroupEngine layout = Field<MobileControlGroupEngine>(next, "mcge");
                    // The same window size as the first, which the saved positions are scaled by.
                    layout.HorizontalSaveMultiplier = Field<MobileControlGroupEngine>(f, "mcge").HorizontalSaveMultiplier;
                    layout.VerticalSaveMultiplier = Field<MobileControlGroupEngine>(f, "mcge").VerticalSaveMultiplier;
                    // Position, visibility and tab index are all read from the saved file into the
                    // second window.
                    layout.LoadSavedPositions();
                    Assert.False(layout.GetVisibility("Power"));
                    Assert.Equal(left, Field<TextBox>(next, "txtEntryNameR").Left);
                    Assert.Equal(tab, Field<TextBox>(next, "txtEntryNameR").TabIndex);
                }
            }
        }

        [Fact]
        public void LoadConfigurationKeepsTheChosenLayoutAndEndsTheProgram()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                // The layout file hides Comments, which the next start must then honour.
                string layout = MainWorker.userPathSettings + "/Contest.efl";
                File.WriteAllText(layout, "<EntryFieldLayout><Group Name=\"Comments\" Visible=\"False\" TabIndex=\"20\" /></EntryFieldLayout>");
                // Cancel in the file dialog leaves the program running: its clock still ticks.
                Answering(open => { ButtonOf(open, "Cancel").PerformClick(); return true; }, () => Field<ToolStripMenuItem>(f, "loadConfigurationToolStripMenuItem").PerformClick());
                // The one-second timer is still enabled only while the window is alive.
                Assert.True(Field<Timer>(f, "tmrSecond").Enabled);
                bool stuck = false;
                using (Timer watchdog = new Timer { Interval = 30000 })
                {
                    // A loop still running then has lost its quit message; Mono's loop then ends
                    // only once its context has no main form.
                    watchdog.Tick += (s, e) =>
                    {
                        stuck = true;
                        watchdog.Stop();
                        // Mono's internal per-thread state for WinForms is reached by reflection,
                        // so its context's MainForm can be cleared and ExitThread can end the
                        // loop.
                        object thread = typeof(Application).GetNestedType("MWFThread", BindingFlags.NonPublic).GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
                        ((ApplicationContext)thread.GetType().GetProperty("Context", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(thread, null)).MainForm = null;
                        Application.ExitThread();
                    };
                    watchdog.Start();
                    // Posted with BeginInvoke so loading starts inside the Application.Run loop
                    // below, as it would from the real menu.
                    f.BeginInvoke((MethodInvoker)(() => Answering(open =>
                    {
                        if (open.Text == "Open")
                        {
                            // The file path goes into the second plain ComboBox among the dialog's
                            // direct controls; returning false lets the next tick answer the
                            // window that follows Open.
                            open.Controls.Cast<Control>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = layout;
                            ButtonOf(open, "Open").PerformClick();
                            return false;
                        }
                        // Any window other than Open gets OK, which ends the exchange; the program
                        // is then expected to close the main window, ending Application.Run.
                        ButtonOf(open, "OK").PerformClick();
                        return true;
                    }, () => Field<ToolStripMenuItem>(f, "loadConfigurationToolStripMenuItem").PerformClick())));
                    // The program's message loop, as Program.Main runs it.
                    Application.Run(f);
                }
                // stuck false means the loop ended without the watchdog.
                Assert.False(stuck);
                Assert.True(f.IsDisposed);
            }
            Variables.ApplicationClosing = false;
            // The next start reads the chosen layout.
            Variables.EntryFieldLayoutPath = "";
            MainWorker.OnStart();
            using (Form1 next = new Form1())
            {
                MobileControlGroupEngine fields = Field<MobileControlGroupEngine>(next, "mcge");
                Assert.EndsWith("/Contest.efl", fields.DataFile);
                fields.LoadSavedPositions();
                Assert.False(fields.GetVisibility("Comments"));
            }
        }

        [Fact]
        public void HelpWindowsOpenAndJulietAnswersFromTheMenus()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                string about = "";
                // About is modal; its title is recorded before it is closed, which lets the click
                // handler return.
                Answering(open => { about = open.Text; open.Close(); return true; }, () => Click(f, "aboutToolStripMenuItem_Click"));
                Assert.Equal("About FENVIDEX's Amateur Contact Log", about);

                Click(f, "thirdPartyAcknowledgementsToolStripMenuItem_Click");
                // The acknowledgements window opens without blocking; its first control holds the
                // listed libraries.
                Assert.Contains("NAudio", Application.OpenForms.OfType<ThirdPartyAcknowledgementsForm>().Single().Controls[0].Text);

                Click(f, "askJulietChatbotToolStripMenuItem_Click");
                Juliet juliet = Application.OpenForms.OfType<Juliet>().Single();
                Field<TextBox>(juliet, "txtQuestion").Text = "How do I export ADIF?";
                juliet.Controls.OfType<Button>().Single().PerformClick();
                Assert.Contains("File > Export ADIF", Field<TextBox>(juliet, "txtConversation").Text);
                Field<TextBox>(juliet, "txtQuestion").Text = "zebra";
                juliet.Controls.OfType<Button>().Single().PerformClick();
                // A question with no known answer gets the fallback line, ending in CRLF.
                Assert.EndsWith("Sorry, I don't know that one. Help > View Online Help has much more.\r\n", Field<TextBox>(juliet, "txtConversation").Text);

                // Set to 0 first so the 2 read afterwards can only come from the third radio
                // button.
                Variables.VoiceNavigationEnabled = 0;
                Answering(open => { Field<RadioButton[]>(open, "rdoLevel")[2].Checked = true; Field<Button>(open, "btnOK").PerformClick(); return true; },
                    () => Click(f, "voiceNavigationToolStripMenuItem_Click"));
                Assert.Equal(2, Variables.VoiceNavigationEnabled);
                Variables.VoiceNavigationEnabled = 0;
            }
        }

        [Fact]
        public void ColourAndFontTextFormsReadBackWhatTheyWrite()
        {
            // An opaque colour is written as three comma-separated components; a translucent one
            // still round-trips with its alpha, and a colour name such as "red" is not parsed,
            // giving Color.Empty.
            Assert.Equal("255,255,0", StringFunctions.ColorToString(Color.Yellow));
            Assert.Equal(Color.FromArgb(128, 1, 2, 3), StringFunctions.StringToColor(StringFunctions.ColorToString(Color.FromArgb(128, 1, 2, 3))));
            Assert.Equal(Color.Empty, StringFunctions.StringToColor("red"));
            Font font = StringFunctions.StringToFont(StringFunctions.FontToString(new Font("Arial", 15.75f, FontStyle.Bold | FontStyle.Italic)));
            Assert.Equal(15.75f, font.SizeInPoints);
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, font.Style);
            // A bare family name without size or style gives null rather than a default font.
            Assert.Null(StringFunctions.StringToFont("Arial"));
        }

        [Fact]
        public void EveryRefusedRegistrationCountsAndTheThirdClosesTheProgram()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = user.Window;
                // From here on the test answers the windows itself.
                Field<Timer>(user, "looking").Stop();
                string seen = "";
                // Remembers which splash windows already had a password tried, so a splash seen a
                // second time is answered with Continue instead.
                System.Collections.Generic.HashSet<Form> tried = new System.Collections.Generic.HashSet<Form>();
                Func<Form, bool> tryPassword = open =>
                {
                    // HashSet.Add returns true only for a form not seen before.
                    if (open is frmSplash && tried.Add(open))
                    {
                        Field<TextBox>(open, "txtCall").Text = "K2XYZ";
                        Field<TextBox>(open, "txtPassword").Text = "guess";
                        open.BeginInvoke((MethodInvoker)delegate { Field<Button>(open, "btnRegister").PerformClick(); });
                    }
                    else if (open is frmSplash)
                    {
                        open.BeginInvoke((MethodInvoker)delegate { Field<Button>(open, "btnContinue").PerformClick(); });
                        return true;
                    }
                    else
                    {
                        // Any window that is not the splash, such as the error message, has its
                        // title recorded and is closed.
                        seen += open.Text + "|";
                        open.Close();
                    }
                    return false;
                };
                // Two refused attempts leave the program running, each showing one "Invalid
                // Registration".
                Answering(tryPassword, () => Click(f, "registerToolStripMenuItem_Click"));
                Answering(tryPassword, () => Click(f, "registerToolStripMenuItem_Click"));
                Assert.False(f.IsDisposed);
                Assert.Equal("Invalid Registration|Invalid Registration|", seen);

                // On the third attempt every non-splash window is closed, and the exchange ends at
                // the one whose title contains "Resart", after which the main window must be gone.
                Answering(open =>
                {
                    if (open is frmSplash)
                    {
                        tryPassword(open);
                        return false;
                    }
                    seen += open.Text + "|";
                    open.Close();
                    return open.Text.Contains("Resart");
                }, () => Click(f, "registerToolStripMenuItem_Click"));
                Assert.NotEqual("3.3", Variables.userPasswordStatus);
                Assert.Contains("Please Resart to Try Again", seen);
                Assert.True(f.IsDisposed);
            }
            // Cleared so the next test's start is not treated as taking place while the program
            // closes.
            Variables.ApplicationClosing = false;
        }
    }
}
