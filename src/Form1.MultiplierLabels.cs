/*
 * Flags whether a value typed into a contact-entry field already appears in the in-memory log,
 * QSOList.QSOlist. Each TextChanged handler hides its paired label, uppercases the text and,
 * depending on Variables.NewAlertSetting, limits the search to records on the current band, the
 * current mode, both, or neither. It then calls ColorNewLabel when no record matches, or
 * ColorNeedConfirmedLabel when records match but none has fldQSLR equal to "Y". The county handler
 * keys on state and county together and runs only once the state box holds two characters. The
 * remaining handlers pass a field's Leave event or a menu click on to other Form1 methods: a log
 * search for Other4 followed by a count update, an upload, and a band and mode fill from the
 * frequency.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Checks the SPC entry against each record's fldSPC. There are three outcomes:
        /// ColorNewLabel when no record matches under the current alert setting,
        /// ColorNeedConfirmedLabel when matches exist but none has fldQSLR "Y", or no call at all
        /// when a confirmed match exists, which leaves lblNewSPC hidden. TextChanged fires on every
        /// edit, so each keystroke scans the log up to twice.
        /// </summary>
        private void txtEntrySPC_TextChanged(object sender, EventArgs e)
        {

            // The label is hidden before any test, so a flag left by earlier text does not persist
            // when the box is emptied, hidden, or now matches a confirmed record.
            Label LabelToChange = lblNewSPC;
            LabelToChange.Visible = false;

            // When the SPC box is hidden, nothing is searched and its label stays hidden.
            if (txtEntrySPC.Visible == true)
            {
                // Empty text skips the search entirely.
                if (txtEntrySPC.Text.Length > 0)
                {
                    string valueToCheck;
                    // Both sides of every comparison are uppercased, so the match ignores case but
                    // is otherwise exact: "on" matches a stored "On" or "ON", but not "ON " with a
                    // trailing space.
                    valueToCheck = txtEntrySPC.Text.ToUpper();


                    // Each block below tests a different value of NewAlertSetting. For a value
                    // outside 1 to 4 no block runs and the label stays hidden.
                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Modes are compared only after both the record's mode and the current
                        // mode pass through RigInterface.PH_CWorDig, so the match depends on that
                        // method's result rather than on the raw mode text. List.Find returns the
                        // first matching record or null, so null here means no record holds this
                        // value on the current band with an equal mode result.
                        if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // Reached only when at least one record matches. The second Find adds
                            // fldQSLR == "Y", an exact and case-sensitive test, so a record
                            // holding "y" or any other value does not count as confirmed.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    // Here the band is ignored: a record on any band counts if its mode gives the
                    // same PH_CWorDig result as the current mode.
                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    // Here the mode is ignored and only band equality with Variables.currentBand
                    // is required.
                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    // Here any record holding the value counts, whatever its band or mode.
                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            // No block follows this one, so this return ends the handler just as
                            // reaching the end would.
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldSPC.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            // Worked example: the log holds two records with fldSPC "ON", the
                            // first with fldQSLR "N" and the second with "Y". Typing "on" gives
                            // "ON". The first Find returns the "N" record, so the value is not
                            // new, and the second Find returns the "Y" record, so neither coloring
                            // method runs and the label stays hidden.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs the same check on each record's fldOther2, with the same four alert settings and
        /// three outcomes as the SPC handler, and shows the result on lblNewOther2.
        /// </summary>
        private void txtEntryOther2_TextChanged(object sender, EventArgs e)
        {

            Label LabelToChange = lblNewOther2;
            // Resetting first means the label reflects only the current text.
            LabelToChange.Visible = false;

            if (txtEntryOther2.Visible == true)
            {
                // A cleared box leaves the label hidden without searching.
                if (txtEntryOther2.Text.Length > 0)
                {
                    string valueToCheck;
                    valueToCheck = txtEntryOther2.Text.ToUpper();



                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Setting 4 requires both band equality and equal PH_CWorDig results for
                        // the record's mode and the current mode.
                        if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // Matches exist for this band and mode, but none has fldQSLR exactly
                            // "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        // Setting 2 drops the mode test, so a record on the current band counts in
                        // any mode.
                        if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther2.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs the same check on each record's fldOther3 and drives lblNewOther3.
        /// </summary>
        private void txtEntryOther3_TextChanged(object sender, EventArgs e)
        {
            Label LabelToChange = lblNewOther3;
            LabelToChange.Visible = false;

            // The check applies only while the Other3 box is visible; otherwise the label stays
            // hidden.
            if (txtEntryOther3.Visible == true)
            {
                if (txtEntryOther3.Text.Length > 0)
                {
                    string valueToCheck;
                    // Uppercasing here and on each record's field makes "abc" and "ABC" equal.
                    valueToCheck = txtEntryOther3.Text.ToUpper();



                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Null from Find means no record on the current band has this value with a
                        // matching PH_CWorDig mode result.
                        if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // Example: two records hold "X1" on the current band and mode, both
                            // with fldQSLR "N"; typing "x1" finds a record in the first search but
                            // none in the second, so this call runs.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        // Setting 3 ignores the band.
                        if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        // Setting 2 ignores the mode.
                        if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            // Ends the handler; nothing below would run for setting 1 anyway.
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther3.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs when focus leaves the Other4 box. Unless the form's ActiveControl is one of five
        /// named controls, it passes the box's text and listView1 to SearchACLog.ListOnTabOther4.
        /// It calls UpdateCountLabel in every case.
        /// </summary>
        private void txtEntryOther4_Leave_1(object sender, EventArgs e)
        {
            // Controls are identified by their Name strings, so renaming listView1, btnLogContact,
            // menuStrip1, txtEntryCall or lvDXSpot would stop this test from excluding that
            // control.
            if (ActiveControl.Name != "listView1" && ActiveControl.Name != "btnLogContact" && ActiveControl.Name != "menuStrip1" && ActiveControl.Name != "txtEntryCall" && ActiveControl.Name != "lvDXSpot")
            {
                SearchACLog.ListOnTabOther4(txtEntryOther4.Text, listView1);
            }
            // This runs whether or not the search above ran.
            UpdateCountLabel();

        }

        /// <summary>
        /// Runs the same check on each record's fldOther4 and drives lblNewOther4. This is separate
        /// from the Leave handler above, which fills listView1 rather than flagging a label.
        /// </summary>
        private void txtEntryOther4_TextChanged(object sender, EventArgs e)
        {

            Label LabelToChange = lblNewOther4;
            // Hidden first, so the label shows only a flag for the current text.
            LabelToChange.Visible = false;

            if (txtEntryOther4.Visible == true)
            {
                if (txtEntryOther4.Text.Length > 0)
                {
                    string valueToCheck;
                    valueToCheck = txtEntryOther4.Text.ToUpper();


                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Setting 4 requires the current band and an equal PH_CWorDig mode result.
                        // Find stops at the first such record.
                        if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // Matching records exist, but none has fldQSLR exactly "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        // Setting 3 keeps only the mode test.
                        if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    // Setting 1 matches on the value alone.
                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther4.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs the same check on each record's fldOther5 and drives lblNewOther5.
        /// </summary>
        private void txtEntryOther5_TextChanged(object sender, EventArgs e)
        {
            Label LabelToChange = lblNewOther5;
            LabelToChange.Visible = false;

            // A hidden Other5 box gets no search.
            if (txtEntryOther5.Visible == true)
            {
                if (txtEntryOther5.Text.Length > 0)
                {
                    string valueToCheck;
                    // The text is uppercased once here, while each record's field is uppercased on
                    // every comparison inside the Find predicates.
                    valueToCheck = txtEntryOther5.Text.ToUpper();


                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Null means no record holds this value on the current band with an equal
                        // PH_CWorDig mode result.
                        if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // The value is logged on this band and mode but not confirmed with
                            // "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        // Band-only test: the mode is ignored.
                        if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck) == null)
                        {
                            // Not found anywhere in the log.
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther5.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs the same check on each record's fldOther6 and drives lblNewOther6.
        /// </summary>
        private void txtEntryOther6_TextChanged(object sender, EventArgs e)
        {

            Label LabelToChange = lblNewOther6;
            LabelToChange.Visible = false;

            if (txtEntryOther6.Visible == true)
            {
                // Empty text leaves the label hidden.
                if (txtEntryOther6.Text.Length > 0)
                {
                    string valueToCheck;
                    valueToCheck = txtEntryOther6.Text.ToUpper();



                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Both band and PH_CWorDig mode result must match for a record to count.
                        if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        // Setting 3 keeps only the mode comparison.
                        if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            // Matching records exist on this band, but none has fldQSLR "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther6.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            // Logged somewhere, but no match is confirmed.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Runs the same check on each record's fldOther8 and drives lblNewOther8.
        /// </summary>
        private void txtEntryOther8_TextChanged(object sender, EventArgs e)
        {

            Label LabelToChange = lblNewOther8;
            LabelToChange.Visible = false;

            // The check applies only while the Other8 box is visible.
            if (txtEntryOther8.Visible == true)
            {
                if (txtEntryOther8.Text.Length > 0)
                {
                    string valueToCheck;
                    valueToCheck = txtEntryOther8.Text.ToUpper();


                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Setting 4 narrows the search to the current band and an equal PH_CWorDig
                        // result.
                        if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // Found, but no matching record has fldQSLR exactly "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        // Setting 2 narrows the search to the current band only.
                        if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther8.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            // Example: with setting 1, records holding "K" with fldQSLR "N" on
                            // several bands but none with "Y" lead here.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }
        }

        private void txtEntryCountyR_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Flags a county only together with its state. A record matches when both fldState and
        /// fldCountyR equal the typed state and county, ignoring case, plus band and mode as set by
        /// NewAlertSetting. The result goes to lblNewCounty.
        /// </summary>
        private void txtEntryCountyR_TextChanged(object sender, EventArgs e)
        {
            Label LabelToChange = lblNewCounty;
            LabelToChange.Visible = false;

            // The state box must hold exactly two characters before any county is checked; with an
            // empty or one-character state the label is simply hidden. Only the length is tested,
            // so any two characters pass.
            if (txtEntryCountyR.Visible == true && txtEntryState.Text.Length == 2)
            {
                if (txtEntryCountyR.Text.Length > 0)
                {
                    string stateToCheck;
                    // The state is uppercased so "ny" and "NY" compare equal to a stored state in
                    // either case.
                    stateToCheck = txtEntryState.Text.ToUpper();
                    string countyToCheck;
                    countyToCheck = txtEntryCountyR.Text.ToUpper();

                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // A county logged under a different state does not count. For example,
                        // county "ORANGE" with state "CA" does not match a record with state "NY"
                        // and county "ORANGE".
                        if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            // The state and county pair exists on this band and mode, but no such
                            // record has fldQSLR "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        // Setting 3 drops the band test and keeps state, county and PH_CWorDig
                        // mode result.
                        if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        // Setting 2 drops the mode test.
                        if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    // Setting 1 matches on state and county alone.
                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldState.ToUpper() == stateToCheck && c.fldCountyR.ToUpper() == countyToCheck && c.fldQSLR == "Y") == null)
                        {
                            // The pair is logged, but none of its records is confirmed with "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }

        }
        /// <summary>
        /// Runs the same check on each record's fldOther1 and drives lblNewOther1.
        /// </summary>
        private void txtEntryOther1_TextChanged(object sender, EventArgs e)
        {

            Label LabelToChange = lblNewOther1;
            // The label is reset before the visibility and length tests, so a hidden or emptied
            // box leaves it hidden.
            LabelToChange.Visible = false;

            if (txtEntryOther1.Visible == true)
            {
                if (txtEntryOther1.Text.Length > 0)
                {
                    string valueToCheck;
                    // Both sides are uppercased, so the match ignores case but needs the exact
                    // same characters otherwise.
                    valueToCheck = txtEntryOther1.Text.ToUpper();
                    if (Variables.NewAlertSetting == 4)
                    {  //Band&Mode
                        // Find returns null only when no record has this value on the current band
                        // with an equal PH_CWorDig mode result.
                        if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null) //if not found at all
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 3)
                    {         //Mode
                        // Setting 3 ignores the band.
                        if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode)) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && RigInterface.PH_CWorDig(c.fldMode) == RigInterface.PH_CWorDig(Variables.currentMode) && c.fldQSLR == "Y") == null) //if QSLR is not "Y" for all occurrences?
                        {
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 2)
                    {  //Band
                        if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand) == null)
                        {
                            ColorNewLabel(LabelToChange);
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && c.fldBand == Variables.currentBand && c.fldQSLR == "Y") == null)
                        {
                            // Matches exist on the current band, but none has fldQSLR exactly "Y".
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                    if (Variables.NewAlertSetting == 1)
                    {         //None
                        //if "not found at all"
                        if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck) == null)
                        {
                            ColorNewLabel(LabelToChange);
                            return;
                        }
                        //else if it's not confirmed
                        else if (QSOList.QSOlist.Find(c => c.fldOther1.ToUpper() == valueToCheck && c.fldQSLR == "Y") == null)
                        {
                            // Logged with some band and mode, but not confirmed.
                            ColorNeedConfirmedLabel(LabelToChange);
                        }
                    }

                }

            }

        }

        /// <summary>
        /// The menu click forwards to eQSLUpload with no arguments.
        /// </summary>
        private void eQSLToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            eQSLUpload();
        }

        /// <summary>
        /// Leaving the frequency box calls BandAndModeFromFrequencyToTextboxes on every Leave,
        /// whether or not the text changed.
        /// </summary>
        private void txtEntryFrequency_Leave(object sender, EventArgs e)
        {
            BandAndModeFromFrequencyToTextboxes();
        }
    }
}
