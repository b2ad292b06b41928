/*
 * Exercises the program's rig control against the OmniRig Rig1 and Rig2 objects, plus its band
 * plan, band and mode lookups. Each window test starts a fresh profile and a user session, points
 * the main window's rig interface at Rig1 through the setup form, sets the rig's frequency and
 * mode directly, then runs a poll tick by hand so the asserts can check the entry fields. Private
 * controls and handlers are reached by name through Field and Call, so renaming one breaks these
 * tests at run time, not compile time. Static rig settings are reloaded after each window test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// Tests in the Program collection never run in parallel with each other, which matters because
    /// they all change static program state.
    /// </summary>
    [Collection("Program")]
    public class RigTests
    {
        /// <summary>
        /// Each rig comes from its own new OmniRigX object; the tests write Freq, Mode and Tx on
        /// these and read them back to see what the program did.
        /// </summary>
        private static readonly OmniRigX.RigX Rig1 = new OmniRigX.OmniRigX().Rig1;
        private static readonly OmniRigX.RigX Rig2 = new OmniRigX.OmniRigX().Rig2;

        /// <summary>
        /// Reads a private instance field by name; an unknown name leaves GetField with null and
        /// ends in a NullReferenceException, and a wrong T ends in an InvalidCastException.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Invokes an instance method, public or not, passing args as its parameters, so event
        /// handlers are called here with a null sender and EventArgs.Empty.
        /// </summary>
        private static void Call(object o, string method, params object[] args)
        {
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// A started main window whose rig interface is set to OmniRig Rig1 through the setup form,
        /// with band changes from the program moving the rig.
        /// </summary>
        private static Form1 WindowWithRig(StartTests.UserAtStart user)
        {
            Form1 f = user.Window;
            // The setup form is built over the window's own RFI object, so the choices made below
            // act on the same interface that Poll ticks.
            frmRigInterface setup = new frmRigInterface(Field<RigInterface>(f, "RFI"));
            setup.Show();
            Field<ComboBox>(setup, "cboRig").SelectedItem = "OmniRig Rig1";
            Field<CheckBox>(setup, "chkChangeRigWithBand").Checked = true;
            Field<CheckBox>(setup, "chkCtrlKeyTuning").Checked = true;
            // Clicking OK is what applies the choices; the first test checks PollingRig right
            // after this.
            Field<Button>(setup, "btnOK").PerformClick();
            return f;
        }

        private static void Poll(Form1 f)
        {
            // Runs one poll tick synchronously instead of waiting for the timer, so the rig's
            // values are read before the next assert.
            Call(Field<RigInterface>(f, "RFI"), "PollTimer_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void RigSetupIsKeptAndTheEntryFollowsTheRig()
        {
            // The profile starts empty, so the rig setup read back at the end of this test can
            // only have been stored by this run.
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = WindowWithRig(user);
                Assert.True(RigInterface.PollingRig);
                Rig1.Freq = 14025000;
                Rig1.Mode = OmniRigX.RigParamX.PM_CW_U;
                Poll(f);
                // Trace: 14025000 Hz shows as MHz with five decimals, "14.02500", which lies in 20
                // m, and PM_CW_U becomes CW.
                Assert.Equal("14.02500", Field<TextBox>(f, "txtEntryFrequency").Text);
                Assert.Equal("20", Variables.currentBand);
                Assert.Equal("CW", Variables.currentMode);

                // The rig moved to another band itself: the entry follows and the rig stays put.
                Rig1.Freq = 7180000;
                Rig1.Mode = OmniRigX.RigParamX.PM_SSB_L;
                Poll(f);
                Assert.Equal("40", Variables.currentBand);
                Assert.Equal("SSB", Variables.currentMode);
                // The band change came from the rig, so the poll leaves the rig's own frequency of
                // 7180000 untouched.
                Assert.Equal(7180000, Rig1.Freq);

                // Choosing a band in the program moves the rig into it.
                Call(f, "mnuBand20_Click", null, EventArgs.Empty);
                // Choosing 20 m in the program writes 14175000 Hz to the rig, since band changes
                // from the program move it.
                Assert.Equal(14175000, Rig1.Freq);
                // The window's closing routine runs before the session ends; the reload below
                // relies on the rig setup being in RigSettings.xml afterwards.
                f.GetType().GetMethod("CloseForm1Routine", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
            }
            // Resets the closing flag before reloading, so the reload and later tests run with it
            // false.
            Variables.ApplicationClosing = false;
            RigInterface.LoadRigSettings();
            RigInterface.LoadRigInterfaceSettings(MainWorker.userPathSettings + "/RigSettings.xml");
            Assert.Equal("OmniRig Rig1", RigInterface.RigName);
            Assert.True(RigInterface.ChangeRigWhenChangingBandFromSoftware);
            // Reloaded once more after the asserts so the static rig state left for later tests
            // matches the stored settings.
            RigInterface.LoadRigSettings();
        }

        [Fact]
        public void KeyboardTunesKeysAndSwapsTheRig()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = WindowWithRig(user);
                Rig1.Freq = 14025000;

                // Right/Left 100 Hz, Up/Down 1 kHz, PageUp/Next 10 kHz; Shift is ten times finer.
                RigInterface.TuneVFOFromKeypress("Up", false);
                RigInterface.TuneVFOFromKeypress("Right", false);
                RigInterface.TuneVFOFromKeypress("Next", true);
                // Page Up by the name the runtime gives it ("Prior" under Mono).
                RigInterface.TuneVFOFromKeypress(Keys.PageUp.ToString(), false);
                // Trace: 14025000 + 1000 (Up) + 100 (Right) − 1000 (Next with Shift, one tenth of
                // 10 kHz) + 10000 (Page Up) = 14035100.
                Assert.Equal(14025000 + 1000 + 100 - 1000 + 10000, Rig1.Freq);
                RigInterface.TuneVFOFromKeypress("Home", false);
                // Home is no tuning key here, so the rig stays at 14035100.
                Assert.Equal(14035100, Rig1.Freq);

                RigInterface.SetRigToTransmit(true);
                // Transmit and receive are checked through the rig's Tx parameter.
                Assert.Equal(OmniRigX.RigParamX.PM_TX, Rig1.Tx);
                RigInterface.SetRigToReceive(true);
                Assert.Equal(OmniRigX.RigParamX.PM_RX, Rig1.Tx);

                // A frequency typed into the call field: kHz above 1799, MHz below; a call is no frequency.
                TextBox call = Field<TextBox>(f, "txtEntryCall");
                call.Text = "7030";
                // Trace: 7030 is above 1799, so it is read as kHz and sent as 7030000 Hz, and the
                // call field is emptied once used.
                Assert.True(MainWorker.ChangeFrequencyFromCallField(call));
                Assert.Equal(7030000, Rig1.Freq);
                Assert.Equal("", call.Text);
                call.Text = "K1ABC";
                // A call sign is refused with false, leaving the text for the call to be used.
                Assert.False(MainWorker.ChangeFrequencyFromCallField(call));

                // Ctrl+X (as Form1_KeyPress calls it) moves to Rig2 and back.
                Label dialogue = Field<Label>(f, "lblDialogue");
                // The controls are fetched inside the lambda, so each swap is passed the window's
                // current control objects.
                Action swap = () => RigInterface.SwapRigs(Field<RigInterface>(f, "RFI"), Field<ComboBox>(f, "txtEntryBand"), Field<ComboBox>(f, "txtEntryMode"),
                    Field<TextBox>(f, "txtEntryFrequency"), Field<Label>(f, "lblBand"), Field<Label>(f, "lblMode"), Field<Label>(f, "lblEntryUserFrequency"), dialogue);
                // The other rig in the same mode and band: the labels still show them after its poll.
                Rig1.Mode = Rig2.Mode = OmniRigX.RigParamX.PM_CW_U;
                // Rig1 is still on 7030000 Hz from the call field, so with Rig2 on 7025000 Hz and
                // both in CW, both rigs are in 40 m CW.
                Rig2.Freq = 7025000;
                Poll(f);
                Func<string[]> labels = () => new[] { Field<Label>(f, "lblBand").Text, Field<Label>(f, "lblMode").Text };
                string[] before = labels();
                Assert.Equal("CW", before[1]);
                swap();
                Assert.Equal("OmniRig Rig2", RigInterface.RigName);
                Assert.Equal("Now controlling OmniRig Rig2.", dialogue.Text);
                Poll(f);
                // Equal band and mode labels after polling Rig2 show the swap kept the display in
                // step with the new rig.
                Assert.Equal(before, labels());
                swap();
                // A second swap goes back, so swapping toggles between the two rigs.
                Assert.Equal("OmniRig Rig1", RigInterface.RigName);

                // With no rig named, the swap refuses and explains why in lblDialogue.
                RigInterface.RigName = "None";
                swap();
                Assert.StartsWith("Swapping rigs needs", dialogue.Text);
                // The port is closed here before the session is disposed; rig settings are
                // reloaded after.
                Field<RigInterface>(f, "RFI").ClosePort();
            }
            RigInterface.LoadRigSettings();
        }

        [Fact]
        public void FrequencyChangeFormTunesTheRigAndRefusesText()
        {
            StartTests.FreshProfile();
            using (StartTests.UserAtStart user = new StartTests.UserAtStart())
            {
                Form1 f = WindowWithRig(user);
                MainWorker.DisplayFreqChangeForm(f, Field<TextBox>(f, "txtEntryCall"));
                // The change form is taken as the window's last owned form, so
                // DisplayFreqChangeForm must show it owned by the window.
                frmFrequencyChange change = (frmFrequencyChange)f.OwnedForms[f.OwnedForms.Length - 1];
                Assert.True(MainWorker.DisplayingFrequencyForm);

                Field<TextBox>(change, "txtFrequency").Text = "21.074";
                Field<Button>(change, "btnTune").PerformClick();
                // "21.074" is read as MHz and sent as 21074000 Hz.
                Assert.Equal(21074000, Rig1.Freq);
                Field<TextBox>(change, "txtFrequency").Text = "abc";
                Field<Button>(change, "btnTune").PerformClick();
                Assert.Equal("\"abc\" is not a frequency.", Field<Label>(change, "lblMessage").Text);
                // Text that is no frequency is reported in lblMessage and leaves the rig where it
                // was.
                Assert.Equal(21074000, Rig1.Freq);

                change.Close();
                // The flag raised while the form is shown is cleared when it closes.
                Assert.False(MainWorker.DisplayingFrequencyForm);
                Field<RigInterface>(f, "RFI").ClosePort();
            }
            RigInterface.LoadRigSettings();
        }

        [Fact]
        public void PrivilegesFollowTheLicenceClassAndTheModeSegment()
        {
            // Every privilege check below is answered from this band plan file in the test output
            // folder.
            FrequencyPrivileges.OpenBandPlanFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BandPlan.txt"));

            // 20 m: General phone starts at 14.225; CW may go anywhere in the class's segments.
            Assert.True(FrequencyPrivileges.IsWithinPrivileges(14.250, "General", "SSB"));
            Assert.False(FrequencyPrivileges.IsWithinPrivileges(14.175, "General", "SSB"));
            Assert.True(FrequencyPrivileges.IsWithinPrivileges(14.175, "Extra", "SSB"));
            Assert.True(FrequencyPrivileges.IsWithinPrivileges(14.250, "General", "CW"));
            Assert.True(FrequencyPrivileges.IsWithinPrivileges(14.074, "General", "FT8"));
            // The mode matters: 14.250 is open to General for SSB and CW but not for FT8, while
            // 14.074 is open to FT8.
            Assert.False(FrequencyPrivileges.IsWithinPrivileges(14.250, "General", "FT8"));
            Assert.False(FrequencyPrivileges.IsWithinPrivileges(14.020, "General", "CW"));
            Assert.True(FrequencyPrivileges.IsWithinPrivileges(14.350, "Extra", "USB"));
            // The band's top edge is inclusive: 14.350 passes for Extra and 14.351 does not.
            Assert.False(FrequencyPrivileges.IsWithinPrivileges(14.351, "Extra", "USB"));
            Assert.False(FrequencyPrivileges.IsWithinPrivileges(14.025, "Technician", "CW"));

            // The window lists the chosen class's segments and warns for the rig's frequency.
            string before = Variables.FrequencyPrivilegesLicenseClass;
            // The rig's frequency statics are set directly instead of polling; 14.175 SSB is
            // outside General privileges, so the window must warn.
            RigInterface.numFrequency = 14.175;
            RigInterface.strFrequency = "14.17500";
            Variables.currentMode = "SSB";
            using (frmFrequencyPrivileges window = new frmFrequencyPrivileges())
            {
                Field<ComboBox>(window, "cboClass").SelectedItem = "General";
                Assert.Equal("General", Variables.FrequencyPrivilegesLicenseClass);
                // 34 is the number of rows the shipped BandPlan.txt gives for General, so editing
                // that file changes this count.
                Assert.Equal(34, Field<ListView>(window, "lvPlan").Items.Count);
                Assert.StartsWith("Warning!", Field<Label>(window, "lblCheck").Text);
            }
            // Restores the statics changed above so later tests start from an empty frequency and
            // the previous licence class.
            RigInterface.numFrequency = 0;
            RigInterface.strFrequency = "";
            Variables.FrequencyPrivilegesLicenseClass = before;
        }

        [Fact]
        public void BandAndModeFromFrequencyAtTheBandEdges()
        {
            Assert.Equal("20", BandSectionStateLookup.BandFromFrequency("14.000"));
            Assert.Equal("20", BandSectionStateLookup.BandFromFrequency("14.350"));
            // Band edges are inclusive, and a frequency outside every band gives an empty string
            // instead of a band.
            Assert.Equal("", BandSectionStateLookup.BandFromFrequency("14.351"));
            Assert.Equal("40", BandSectionStateLookup.BandFromFrequency("7.300"));

            // The boundary between CW and LSB on 40 m lies at 7.125: 7.124 gives CW and 7.125
            // gives LSB.
            Assert.Equal("CW", RigInterface.DetermineMode(7.124, "", false));
            Assert.Equal("LSB", RigInterface.DetermineMode(7.125, "", false));
            Assert.Equal("USB", RigInterface.DetermineMode(14.150, "", false));
            Assert.Equal("USB", RigInterface.DetermineMode(5.357, "", false));
            // At 14.075 the third argument chooses the mode: true gives FT8, false gives CW.
            Assert.Equal("FT8", RigInterface.DetermineMode(14.075, "", true));
            Assert.Equal("CW", RigInterface.DetermineMode(14.075, "", false));
            // Given "FM" at 440.0, DetermineMode returns FM.
            Assert.Equal("FM", RigInterface.DetermineMode(440.0, "FM", false));
        }
    }
}
