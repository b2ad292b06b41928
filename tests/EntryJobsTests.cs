/*
 * Checks Form1's data-entry behaviour, with each job started through a menu item's PerformClick or
 * a control's protected On... method called by reflection. NewForm resets the static settings,
 * both contact lists and the duplicates flag, because these are static and shared with every test
 * in the collection. TypeAndLeave sets a box's text and raises Leave, as typing then tabbing away
 * does. Shown reads a control's own visibility, and Qso builds records shaped like those loaded
 * from a log file.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The entry jobs, each started the way the program wires it: a menu item's
    /// PerformClick, or a control's own event raised through its protected On... method, so
    /// the designer's wiring is part of what is tested. The form is built but never shown.
    /// </summary>
    [Collection("Program")]
    public class EntryJobsTests
    {
        /// <summary>
        /// Lets reflection reach private designer fields, handlers and Control's protected On...
        /// methods.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// A Form1 on a fresh profile, with the entry options at their defaults and an empty log.
        /// </summary>
        private static Form1 NewForm()
        {
            StartTests.FreshProfile();
            Form1 f = StartTests.NewWindow();
            // Both lists are static; tests add contacts to QSOList directly and count the matches
            // listed into QSOlistTemp.
            QSOList.QSOlist.Clear();
            QSOListTemp.QSOlistTemp.Clear();
            // A fixed home location, so the bearing and miles shown after leaving the call are the
            // same on every run.
            Variables.userLatitude = 41.71;
            Variables.userLongitude = 72.73;
            Variables.currentBand = "20";
            Variables.currentMode = "CW";
            // Alert level 1, the second item in the alert-level test's order, which sets the level
            // to the item's index.
            Variables.NewAlertSetting = 1;
            Variables.FillFieldsWhenTabbingFromCall = true;
            Variables.CarryCommentsDataForward = false;
            Variables.RecordRST = true;
            Variables.LeapOverRSTFields = false;
            Variables.ListPreviousMatchesOnCallTab = false;
            MainWorker.AllowDuplicates = false;
            f.ActiveControl = Get<TextBox>(f, "txtEntryDate");
            return f;
        }

        private static T Get<T>(Form1 f, string field)
        {
            return (T)typeof(Form1).GetField(field, Any).GetValue(f);
        }

        private static string TextOf(Form1 f, string control)
        {
            return Get<Control>(f, control).Text;
        }

        private static object Call(object target, string method, params object[] args)
        {
            // The method is found on the target's runtime type and its return value is passed
            // back.
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        /// <summary>
        /// Raises a control's event (Leave, KeyPress, MouseClick...) as Windows Forms does.
        /// </summary>
        private static void Raise(Control c, string onMethod, EventArgs e)
        {
            // The overload is picked by the exact type of e, so the same helper reaches
            // OnLeave(EventArgs), OnKeyPress(KeyPressEventArgs) and the mouse overloads.
            typeof(Control).GetMethod(onMethod, Any, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        private static void TypeAndLeave(Form1 f, string box, string text)
        {
            Control c = Get<Control>(f, box);
            // Text is set before Leave is raised, so the Leave handler reads the new value.
            c.Text = text;
            Raise(c, "OnLeave", EventArgs.Empty);
        }

        private static void Click(Form1 f, string menuItem)
        {
            Get<ToolStripMenuItem>(f, menuItem).PerformClick();
        }

        /// <summary>
        /// The control's own Visible flag: the getter also asks the parent, and the form is not shown.
        /// </summary>
        private static bool Shown(Control c)
        {
            // Uses whichever private member this runtime's Control has: a GetState(int) method if
            // GetMethod finds one, otherwise the is_visible field.
            MethodInfo getState = typeof(Control).GetMethod("GetState", Any, null, new[] { typeof(int) }, null);
            if (getState != null)
            {
                return (bool)getState.Invoke(c, new object[] { 2 });
            }
            return (bool)typeof(Control).GetField("is_visible", Any).GetValue(c);
        }

        /// <summary>
        /// A logged contact as the log file gives it back: every text field set, empty unless named.
        /// </summary>
        private static VariablesQSORecord Qso(string call, string band, string mode)
        {
            VariablesQSORecord q = new VariablesQSORecord();
            foreach (FieldInfo fi in typeof(VariablesQSORecord).GetFields())
            {
                if (fi.FieldType == typeof(string))
                {
                    fi.SetValue(q, "");
                }
            }
            q.fldCall = call;
            q.fldBand = band;
            q.fldMode = mode;
            // The contest mode is derived from the mode as the program does elsewhere, so scope
            // checks by mode see a real value.
            q.fldModeContest = RigInterface.PH_CWorDig(mode);
            q.fldQSLR = "N";
            return q;
        }

        [Fact]
        public void BandMenuItemAndBandFieldSetTheBand()
        {
            Form1 f = NewForm();

            // One menu click moves the band into the setting, the menu check, the band label and
            // the entry box.
            Click(f, "mnuBand40");
            Assert.Equal("40", Variables.currentBand);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuBand40").Checked);
            Assert.Equal("40", TextOf(f, "lblBand"));
            Assert.Equal("40", TextOf(f, "txtEntryBand"));

            // Leaving the band box after typing 15 moves the menu check from 40 to 15.
            TypeAndLeave(f, "txtEntryBand", "15");
            Assert.Equal("15", Variables.currentBand);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuBand15").Checked);
            Assert.False(Get<ToolStripMenuItem>(f, "mnuBand40").Checked);
            Assert.Equal("15", TextOf(f, "lblBand"));
            f.Dispose();
        }

        [Fact]
        public void ModeMenuItemAndModeFieldSetTheModeAndTheReportDefault()
        {
            Form1 f = NewForm();
            // Starting from phone makes the CW click a real change.
            Variables.currentMode = "PH";

            Click(f, "mnuModeCW");
            Assert.Equal("CW", Variables.currentMode);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuModeCW").Checked);
            Assert.Equal("CW", TextOf(f, "lblMode"));

            // A CW report left in the box becomes the phone default when the mode field says SSB.
            Get<TextBox>(f, "txtEntryRSTS").Text = "599";
            // SSB in the mode box maps to the PH mode, and the CW-style 599 left in the report box
            // becomes the phone default of 59.
            TypeAndLeave(f, "txtEntryMode", "SSB");
            Assert.Equal("PH", Variables.currentMode);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuModePH").Checked);
            Assert.False(Get<ToolStripMenuItem>(f, "mnuModeCW").Checked);
            Assert.Equal("59", TextOf(f, "txtEntryRSTS"));
            f.Dispose();
        }

        [Fact]
        public void FieldHelpersFormatTheTimeDeriveBandAndModeAndUpperCaseTheCall()
        {
            Form1 f = NewForm();

            // Four digits are turned into hours and minutes: 1430 becomes 14:30.
            TypeAndLeave(f, "txtEntryTimeOn", "1430");
            Assert.Equal("14:30", TextOf(f, "txtEntryTimeOn"));

            // The mode box is emptied so the frequency's Leave handler is the one that fills it:
            // 14.025 gives band 20 and mode CW.
            Get<ComboBox>(f, "txtEntryMode").Text = "";
            TypeAndLeave(f, "txtEntryFrequency", "14.025");
            Assert.Equal("20", TextOf(f, "txtEntryBand"));
            Assert.Equal("CW", TextOf(f, "txtEntryMode"));
            Assert.Equal("20", Variables.currentBand);

            // The handler changes KeyChar on the args object, so the same object shows the
            // upper-cased key afterwards.
            KeyPressEventArgs key = new KeyPressEventArgs('k');
            Raise(Get<TextBox>(f, "txtEntryCall"), "OnKeyPress", key);
            Assert.Equal('K', key.KeyChar);
            f.Dispose();
        }

        [Fact]
        public void LeavingTheCallFillsCountryZonesBearingDistanceAndListsEarlierContacts()
        {
            Form1 f = NewForm();
            // With this option on, leaving the call lists earlier contacts with it into
            // QSOlistTemp; one matching contact gives one entry.
            Variables.ListPreviousMatchesOnCallTab = true;
            QSOList.QSOlist.Add(Qso("DL1ABC", "40", "CW"));

            TypeAndLeave(f, "txtEntryCall", "DL1ABC");

            Assert.Equal("Germany", TextOf(f, "txtEntryCountryWorked"));
            Assert.Equal("14", TextOf(f, "txtEntryCQZone"));
            Assert.Equal("28", TextOf(f, "txtEntryITUz"));
            Assert.Equal("EU", TextOf(f, "txtEntryContinent"));
            Assert.Equal("DL1", TextOf(f, "txtEntryPrefix"));
            // From W1AW (41.71N 72.73W) to Germany's 51N 10E: great circle 50 degrees, 3,783 miles.
            Assert.Equal("Bearing: 50", TextOf(f, "lblFormBearing"));
            Assert.Equal("Miles: 3,783", TextOf(f, "lblFormMiles"));
            Assert.Single(QSOListTemp.QSOlistTemp);
            f.Dispose();
        }

        [Fact]
        public void NewAndNeedConfirmLabelsFollowTheAlertScope()
        {
            Form1 f = NewForm();
            Label flag = Get<Label>(f, "lblNewCall");
            // Alerts now look only at the current band, 20 from NewForm.
            Click(f, "alertIfNewOnCurrentBandToolStripMenuItem");

            // A call with no contact at all shows New!.
            TypeAndLeave(f, "txtEntryCall", "K1ABC");
            Assert.True(Shown(flag));
            Assert.Equal("New!", flag.Text);

            // With a 20 m CW contact already logged, the flag stays shown but changes to Need C!.
            QSOList.QSOlist.Add(Qso("K1ABC", "20", "CW"));
            TypeAndLeave(f, "txtEntryCall", "K1ABC");
            Assert.True(Shown(flag));
            Assert.Equal("Need C!", flag.Text);

            // Changing band recomputes the flag without leaving the call box again; the call has
            // no 40 m contact, so it reads New!.
            Click(f, "mnuBand40");
            Assert.True(Shown(flag));
            Assert.Equal("New!", flag.Text);

            // With alerts off, leaving the call hides the flag.
            Click(f, "turnAlertFunctionOffToolStripMenuItem");
            TypeAndLeave(f, "txtEntryCall", "K1ABC");
            Assert.False(Shown(flag));
            f.Dispose();
        }

        [Fact]
        public void ClearButtonAndEscapeEmptyTheEntry()
        {
            Form1 f = NewForm();
            TextBox call = Get<TextBox>(f, "txtEntryCall");
            TextBox comments = Get<TextBox>(f, "txtEntryComments");

            call.Text = "K1ABC";
            comments.Text = "Op Bob";
            Get<CheckBox>(f, "chkQSLSent").Checked = true;
            // Calling OnClick fires the Clear button's Click handlers, which empty the boxes, the
            // derived country and the QSL sent check.
            Raise(Get<Button>(f, "btnClear"), "OnClick", EventArgs.Empty);
            Assert.Equal("", call.Text);
            Assert.Equal("", comments.Text);
            Assert.Equal("", TextOf(f, "txtEntryCountryWorked"));
            Assert.False(Get<CheckBox>(f, "chkQSLSent").Checked);

            call.Text = "K1ABC";
            comments.Text = "Op Bob";
            // An Escape key press raised on the form itself empties the entry just as the button
            // does.
            Raise(f, "OnKeyPress", new KeyPressEventArgs('\u001b'));
            Assert.Equal("", call.Text);
            Assert.Equal("", comments.Text);
            f.Dispose();
        }

        [Fact]
        public void RecallRefillsTheEntryFromTheLastContact()
        {
            Form1 f = NewForm();
            // Two contacts; recall takes the last one in QSOList, not the first.
            QSOList.QSOlist.Add(Qso("K1ABC", "40", "CW"));
            VariablesQSORecord last = Qso("JA1XYZ", "15", "SSB");
            last.fldRstS = "59";
            last.fldComments = "Op Taro";
            last.fldTimeOnStr = "14:23:05";
            last.fldQSLS = "Y";
            QSOList.QSOlist.Add(last);

            Click(f, "recallToolStripMenuItem1");

            Assert.Equal("JA1XYZ", TextOf(f, "txtEntryCall"));
            Assert.Equal("15", TextOf(f, "txtEntryBand"));
            Assert.Equal("SSB", TextOf(f, "txtEntryMode"));
            Assert.Equal("59", TextOf(f, "txtEntryRSTS"));
            Assert.Equal("Op Taro", TextOf(f, "txtEntryComments"));
            // Recall drops the seconds, so 14:23:05 comes back as 14:23, and a sent QSL of Y ticks
            // the QSL sent box.
            Assert.Equal("14:23", TextOf(f, "txtEntryTimeOn"));
            Assert.True(Get<CheckBox>(f, "chkQSLSent").Checked);
            f.Dispose();
        }

        [Fact]
        public void SectionMapFillsTheSectionAndShowsItsNameAndTotals()
        {
            Form1 f = NewForm();
            // Form1_Load wires the section labels; the form is not shown, so this runs it by hand.
            Call(f, "AssignLabelsAndEventsOnLoad");
            // The master section list is filled after the labels are wired so the click and hover
            // handlers find the section.
            Call(f, "PopulateMasterSectionList");
            VariablesQSORecord worked = Qso("W1AW", "20", "CW");
            worked.fldSection = "EMA";
            // A contact that came without a grid square.
            worked.fldGridR = null;
            QSOList.QSOlist.Add(worked);
            Label ema = Get<Label>(f, "lblSecEMA");

            // A left click on a section label writes that section into the entry's section box.
            Raise(ema, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
            Assert.Equal("EMA", TextOf(f, "txtEntrySection"));

            // Hovering shows the section's full name, its total and a count per band worked.
            Raise(ema, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 2, 2, 0));
            string shown = TextOf(f, "lblPossibleDuplicates");
            Assert.StartsWith("Eastern Massachusetts   Total = 1", shown);
            Assert.Contains("20 = 1", shown);
            f.Dispose();
        }

        [Fact]
        public void AlertLevelItemsSetTheScopeAndCheckOnlyThemselves()
        {
            Form1 f = NewForm();
            string[] items = { "turnAlertFunctionOffToolStripMenuItem", "alertIfNewToolStripMenuItem", "alertIfNewOnCurrentBandToolStripMenuItem", "alertIfNewOnCurrentModeToolStripMenuItem", "alertIfNewOnCurrentBandAndModeToolStripMenuItem" };
            // Walks from the highest level down to 0, so every click changes the level; each
            // item's level is its index in items.
            for (int level = items.Length - 1; level >= 0; level--)
            {
                Click(f, items[level]);
                Assert.Equal(level, Variables.NewAlertSetting);
                for (int i = 0; i < items.Length; i++)
                {
                    // Exactly one item is checked after each click.
                    Assert.Equal(i == level, Get<ToolStripMenuItem>(f, items[i]).Checked);
                }
            }
            f.Dispose();
        }

        [Fact]
        public void LoggingOptionsToggleTheirSettingsAndCommentsAreCarriedForward()
        {
            Form1 f = NewForm();
            // Each click flips the setting, and the item's check follows it.
            void Toggles(string item, Func<bool> setting)
            {
                // Two clicks per option leave it where it started, so the steps after Toggles see
                // the NewForm settings again.
                for (int i = 0; i < 2; i++)
                {
                    bool before = setting();
                    Click(f, item);
                    Assert.NotEqual(before, setting());
                    Assert.Equal(setting(), Get<ToolStripMenuItem>(f, item).Checked);
                }
            }

            Toggles("recordRSTToolStripMenuItem", () => Variables.RecordRST);
            Toggles("leapOverRSTFieldToolStripMenuItem", () => Variables.LeapOverRSTFields);
            Toggles("fillFieldsWhenTabbingFromCallToolStripMenuItem", () => Variables.FillFieldsWhenTabbingFromCall);
            Toggles("carryCommentsDataForwardToolStripMenuItem", () => Variables.CarryCommentsDataForward);
            Toggles("postContestModeToolStripMenuItem", () => Get<bool>(f, "PostContestMode"));

            // Not recording RST turns leaping over it off and greys that item out.
            Click(f, "leapOverRSTFieldToolStripMenuItem");
            Click(f, "recordRSTToolStripMenuItem");
            Assert.False(Variables.LeapOverRSTFields);
            Assert.False(Get<ToolStripMenuItem>(f, "leapOverRSTFieldToolStripMenuItem").Enabled);

            // Post-contest mode shows the date field again after hiding it.
            Assert.False(Shown(Get<TextBox>(f, "txtEntryDate")));
            Click(f, "postContestModeToolStripMenuItem");
            Assert.True(Shown(Get<TextBox>(f, "txtEntryDate")));

            // Turning duplicates on shows a message box, so only the way back is clicked here.
            Get<ToolStripMenuItem>(f, "allowDuplicatesToolStripMenuItem").Checked = true;
            MainWorker.AllowDuplicates = true;
            Click(f, "allowDuplicatesToolStripMenuItem");
            Assert.False(MainWorker.AllowDuplicates);

            VariablesQSORecord earlier = Qso("K1ABC", "40", "CW");
            earlier.fldComments = "Op Bob";
            QSOList.QSOlist.Add(earlier);
            // With carrying forward off, the earlier contact's comments are not copied into the
            // entry.
            TypeAndLeave(f, "txtEntryCall", "K1ABC");
            Assert.Equal("", TextOf(f, "txtEntryComments"));
            // Turning carrying forward on makes the next Leave of the call copy the earlier
            // contact's comments.
            Click(f, "carryCommentsDataForwardToolStripMenuItem");
            TypeAndLeave(f, "txtEntryCall", "K1ABC");
            Assert.Equal("Op Bob", TextOf(f, "txtEntryComments"));
            f.Dispose();
        }
    }
}
