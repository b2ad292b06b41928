/*
 * Applies the shared color and font settings held in Variables to a form's controls, and switches
 * those settings between a dark and a light preset. ColorContestConfigurable picks colors by
 * control type and then by name prefix or exact name, so renaming a control changes which settings
 * it receives. Both reset methods overwrite the shared values, persist them through
 * MainWorker.SaveColorsAndFonts and then send a fixed command through FormAction.
 * VerifyResetMessage is the confirmation step: it returns whether a reset should go ahead and
 * writes a hint or an empty string into the label it is given. Only the form's direct Controls
 * collection is walked, so controls nested inside containers are not recolored here.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    class DarkMode
    {
        /// <summary>
        /// Recolors each top-level control from the current Variables values; when adjustFonts is
        /// false only colors change and every Font stays as it is.
        /// </summary>
        public static void ColorContestConfigurable(Form f, ListView lv, ListView lvDXSpot, bool adjustFonts = true)
        {
            // The visibility is captured before anything changes so that the hide at the end can
            // restore it exactly, leaving a hidden form hidden.
            var formvisible = f.Visible;
            var ctrlEnum = f.Controls.GetEnumerator();
            while (ctrlEnum.MoveNext())
            {
                if (ctrlEnum.Current is TextBox)
                {
                    TextBox t = (TextBox)ctrlEnum.Current;

                    // Only text boxes whose name starts with "txtEntry" are themed; any other text
                    // box keeps its own colors and font.
                    if (t.Name.StartsWith("txtEntry"))
                    {
                        t.ForeColor = Variables.TextBoxForeColor;
                        t.BackColor = Variables.TextBoxBackColor;

                        if (adjustFonts)
                        {
                            t.Font = Variables.TextBoxFont;
                        }

                        // This runs after the normal back color is set, so the focused entry box
                        // ends with ActiveTextBoxBackColor; swapping the order would let the
                        // normal color win.
                        if (ctrlEnum.Current == f.ActiveControl)
                        {
                            t.BackColor = Variables.ActiveTextBoxBackColor;
                        }
                    }
                }

                if (ctrlEnum.Current is ComboBox)
                {
                    ComboBox c = (ComboBox)ctrlEnum.Current;

                    // Combo boxes use the same "txtEntry" prefix and the same text box colors and
                    // font, but get no active-control highlight.
                    if (c.Name.StartsWith("txtEntry"))
                    {
                        c.ForeColor = Variables.TextBoxForeColor;
                        c.BackColor = Variables.TextBoxBackColor;

                        if (adjustFonts)
                        {
                            c.Font = Variables.TextBoxFont;
                        }
                    }
                }

                if (ctrlEnum.Current is ListView)
                {
                    ListView l = (ListView)ctrlEnum.Current;
                    // A "listView" prefix selects the main list settings; every other ListView on
                    // the form, whatever its name, receives the DX list colors and font.
                    if (l.Name.StartsWith("listView"))
                    {
                        l.ForeColor = Variables.MainListForecolor;
                        l.BackColor = Variables.MainListBackcolor;

                        if (adjustFonts)
                        {
                            l.Font = Variables.MainListFont;
                        }
                    }
                    else
                    {
                        l.ForeColor = Variables.DXListForecolor;
                        l.BackColor = Variables.DXListBackcolor;

                        if (adjustFonts)
                        {
                            l.Font = Variables.DXListFont;
                        }
                    }
                }

                if (ctrlEnum.Current is Button)
                {
                    Button b = (Button)ctrlEnum.Current;
                    b.ForeColor = Variables.btnForecolor;
                    b.BackColor = Variables.btnBackcolor;

                    // Visual styles are turned back on only when the button color equals the form
                    // color and both are 240,240,240; the light preset sets exactly that, while
                    // the dark preset (DimGray buttons on a Black form) keeps the flat colors.
                    if (b.BackColor == Variables.FormColor && Variables.FormColor == StringFunctions.StringToColor("240,240,240"))
                    {
                        b.UseVisualStyleBackColor = true;
                    }
                }

                if (ctrlEnum.Current is Label)
                {
                    Label l = (Label)ctrlEnum.Current;
                    // IsDone marks a label as already handled so that the general "other label"
                    // branch below does not recolor it.
                    bool IsDone = false;

                    if (l.Name.StartsWith("lblEntry") || l.Name.StartsWith("lblListedItems"))
                    {
                        // The two exact names lblEntryRecentContacts and lblListedItems are
                        // excluded here, so they fall through to the general branch below even
                        // though they match the prefixes.
                        if (l.Name != "lblEntryRecentContacts" && l.Name != "lblListedItems")
                        {
                            l.ForeColor = Variables.LabelForeColor;
                            l.BackColor = Variables.LabelBackColor;

                            // Labels starting with "lblListedItems" get the label colors but keep
                            // their font; only "lblEntry" labels take LabelFont.
                            if (adjustFonts && l.Name.StartsWith("lblEntry"))
                            {
                                l.Font = Variables.LabelFont;
                            }

                            IsDone = true;
                        }
                    }

                    // Labels starting with "lblSmallDialogue" are left untouched, as are labels
                    // starting with "lblNew" in the check below.
                    if (l.Name.StartsWith("lblSmallDialogue"))
                    {
                        IsDone = true;
                    }

                    if (!IsDone && !l.Name.StartsWith("lblNew"))
                    {
                        l.ForeColor = Variables.LabelOtherForeColor;
                        l.BackColor = Variables.LabelOtherBackColor;

                        if (l.Width == 1 || l.Height == 1) // 1-pixel labels are used as separator lines
                        {
                            l.BackColor = Variables.FormForeColor;
                        }

                        // Any label that reaches this test and is AutoSize, or matches one of the
                        // listed names or the exact texts "Band:" or "Mode:", is switched from the
                        // other-label colors to the plain form colors. For example, an AutoSize
                        // label named lblX ends with FormForeColor on FormColor.
                        if (l.AutoSize || l.Name.StartsWith("lblDialogue") || l.Name.StartsWith("lblFileName") || l.Text == "Band:" || l.Text == "Mode:" ||
                                    l.Name == "lblFormUTC" || l.Name == "lblFormTimeUTC" || l.Name == "lblFormTimeRegular" || l.Name == "lblFormAMPM") // those had to be turned off Autosize because of the new line added on top
                        {
                            l.ForeColor = Variables.FormForeColor;
                            l.BackColor = Variables.FormColor;

                            // Labels starting with "lblForm" also take FormFont; the colors set
                            // inside simply repeat the ones just assigned.
                            if (l.Name.StartsWith("lblForm"))
                            {
                                l.ForeColor = Variables.FormForeColor;
                                l.BackColor = Variables.FormColor;

                                if (adjustFonts)
                                {
                                    l.Font = Variables.FormFont;
                                }

                                // These specific lblForm labels get FormBearingDistContFont in
                                // place of FormFont; both assignments happen only when adjustFonts
                                // is true.
                                if (l.Name == "lblFormBearing" || l.Name == "lblFormMiles" || l.Name == "lblFormContinent" || l.Name == "lblFormTimeRegular" || l.Name == "lblFormTimeUTC" || l.Name == "lblFormAMPM" || l.Name == "lblFormUTC")
                                {
                                    if (adjustFonts)
                                    {
                                        l.Font = Variables.FormBearingDistContFont;
                                        if (l.Name == "lblFormTimeRegular" || l.Name == "lblFormTimeUTC" || l.Name == "lblFormAMPM" || l.Name == "lblFormUTC")
                                        {
                                            // The four time labels have their height set to the
                                            // measured height of their name drawn in the new font,
                                            // so the label grows or shrinks with the chosen font
                                            // size.
                                            l.Height = TextRenderer.MeasureText(l.Name, l.Font).Height;
                                        }
                                    }
                                }
                            }
                        }

                        IsDone = true;
                    }
                }

                if (ctrlEnum.Current is CheckBox)
                {
                    CheckBox c = (CheckBox)ctrlEnum.Current;
                    c.ForeColor = Variables.FormForeColor;
                    c.BackColor = Variables.FormColor;

                    // All checkboxes get form colors; only these three named ones also take
                    // FormBearingDistContFont.
                    if (c.Name == "chkQSLSent" || c.Name == "chkQSLRcvd" || c.Name == "chkCurrentIfBlank")
                    {
                        if (adjustFonts)
                        {
                            c.Font = Variables.FormBearingDistContFont;
                        }
                    }
                }

                if (ctrlEnum.Current is RadioButton)
                {
                    RadioButton r = (RadioButton)ctrlEnum.Current;
                    r.ForeColor = Variables.LabelOtherForeColor;
                    r.BackColor = Variables.LabelOtherBackColor;
                }

                if (ctrlEnum.Current is MenuStrip)
                {
                    MenuStrip m = (MenuStrip)ctrlEnum.Current;
                    m.ForeColor = Variables.FormForeColor;
                    m.BackColor = Variables.FormColor;

                    if (adjustFonts)
                    {
                        m.Font = Variables.FormMenuFont;
                    }
                }
            }

            // The form's background is changed while it is hidden, after which the visibility
            // captured at the start is restored.
            f.Visible = false;
            f.BackColor = Variables.FormColor;
            f.Visible = formvisible;
        }

        /// <summary>
        /// Loads the dark preset into the shared settings, saves them and sends the fixed form
        /// command; VerifyResetMessage is the confirmation step meant to come first, since any
        /// unsaved customization is overwritten.
        /// </summary>
        public static void ResetDarkThemeColors()
        {
            Variables.ConfirmedReceivedColor = Color.Red;
            Variables.ConfirmedSentColor = Color.LightGreen;
            Variables.ConfirmedSentAndReceivedColor = Color.Aqua;

            Variables.MainListBackcolor = Color.Black;
            Variables.MainListAlternatingBackcolor = StringFunctions.StringToColor("30,30,30");
            Variables.MainListForecolor = Color.WhiteSmoke;

            Variables.DXListBackcolor = Color.Black;
            Variables.DXListForecolor = Color.LightGreen;

            Variables.ActiveTextBoxBackColor = Color.Black;
            Variables.TextBoxForeColor = Color.White;
            Variables.TextBoxBackColor = Color.Black;

            Variables.btnBackcolor = Color.DimGray;
            Variables.btnForecolor = Color.WhiteSmoke;

            Variables.LabelBackColor = Color.DimGray;
            Variables.LabelForeColor = Color.WhiteSmoke;

            Variables.LabelOtherBackColor = Color.Black;
            Variables.LabelOtherForeColor = Color.WhiteSmoke;

            Variables.FormColor = Color.Black;
            Variables.FormForeColor = Color.WhiteSmoke;

            // The dark preset turns off AlternateMainListBackcolorWithDefault, whereas the light
            // preset turns it on.
            Variables.AlternateMainListBackcolorWithDefault = false;
            Variables.UseDXSpotsListBackColorOnBandmap = true;
            Variables.UseQSOStatusColors = true;

            MainWorker.SaveColorsAndFonts("");

            N3FJPTCP.FormAction("<CMD><MAINFORMLIST><VALUE>50</VALUE></CMD>");
        }

        /// <summary>
        /// Loads the light preset; its button and form colors are both 240,240,240, which is the
        /// combination that makes ColorContestConfigurable restore visual-style button drawing.
        /// </summary>
        public static void ResetLightThemeColors()
        {
            Variables.ConfirmedReceivedColor = Color.Red;
            Variables.ConfirmedSentColor = Color.Green;
            Variables.ConfirmedSentAndReceivedColor = Color.Blue;

            Variables.MainListBackcolor = Color.WhiteSmoke;
            Variables.MainListAlternatingBackcolor = StringFunctions.StringToColor("235,235,235");
            Variables.MainListForecolor = Color.Black;

            Variables.DXListBackcolor = Color.MidnightBlue;
            Variables.DXListForecolor = Color.White;

            Variables.ActiveTextBoxBackColor = Color.White;
            Variables.TextBoxForeColor = Color.Black;
            Variables.TextBoxBackColor = Color.White;

            Variables.LabelBackColor = Color.Navy;
            Variables.LabelForeColor = Color.White;

            Variables.btnBackcolor = StringFunctions.StringToColor("240,240,240");
            Variables.btnForecolor = Color.Black;

            Variables.FormColor = StringFunctions.StringToColor("240,240,240");
            Variables.FormForeColor = Color.Black;

            Variables.LabelOtherBackColor = Color.Navy;
            Variables.LabelOtherForeColor = Color.White;

            Variables.AlternateMainListBackcolorWithDefault = true;
            Variables.UseDXSpotsListBackColorOnBandmap = true;
            Variables.UseQSOStatusColors = true;

            MainWorker.SaveColorsAndFonts("");

            N3FJPTCP.FormAction("<CMD><MAINFORMLIST><VALUE>50</VALUE></CMD>");
        }

        /// <summary>
        /// Asks the user to confirm a color reset, returning true on Yes and false on anything
        /// else. The label argument receives a band map hint on Yes when that hint applies, and is
        /// cleared on cancel.
        /// </summary>
        public static bool VerifyResetMessage(Label l)
        {
            string msgText = "Resetting your colors to default will overwrite any unsaved color customizations that you may have created." +
                        "\r\n\r\nIf you have customized your form colors and wish to save your customization for later reference, you can click Settings > Appearance > Colors and Fonts and then click the Save Settings button at the lower left of the form that appears." +
                        "\r\n\r\nAre you sure that you wish to proceed with the default color reset now?";

            // Button2 (No) is the default, so pressing Enter cancels the reset.
            if (MessageBox.Show(msgText, "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // continue on with the reset
                if (MainWorker.telnetWorker.TelnetEnabled() && Variables.UseDXSpotsListBackColorOnBandmap)
                {
                    // This hint is shown only when telnet is enabled and the band map uses the DX
                    // list back color; in any other confirmed case the label text is left as it
                    // was.
                    l.Text = "DX Spotting band map updates color on receipt of a DX Spot or closing and reopening the band map (Ctrl + E)";
                }

                return true;
            }

            // cancel on the reset
            l.Text = "";
            // Cancelling clears the label so no stale hint remains.
            return false;
        }
    }
}
