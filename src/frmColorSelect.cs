/*
 * frmColorSelect: colours and fonts of the main form (Settings > Appearance). Lists each colour
 * and font that Variables keeps for the main form and its lists; Colour... and Font... change the
 * one selected, shown in the sample. OK stores those changed in Variables and saves them
 * (MainWorker.SaveColorsAndFonts); the caller then applies them (AssignColors). Cancel keeps
 * everything as it was. Save Settings keeps them also in a .clr file of the user's choosing, and
 * Load Settings takes such a file (all but the three QSL status colours) and applies it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Lets the user pick, one at a time, the colours and fonts held in Variables, working on
    /// copies until OK. The constructor builds one Setting for each value, with delegates that read
    /// and write its Variables property and a copy of its current value, and the list box shows
    /// them by caption. Selecting a row calls ShowSample, which enables only the button that fits
    /// the value's type. The Colour and Font buttons change the copy and mark it changed. OK writes
    /// back only the marked settings and saves them; Save Settings does the same and then writes a
    /// file, while Load Settings reads a file straight into Variables without going through the
    /// copies.
    /// </summary>
    public class frmColorSelect : Form
    {
        #region Fields

        /// <summary>
        /// One colour or font setting: its caption, and how it is read from and written to Variables.
        /// </summary>
        private class Setting
        {
            public string Caption;
            /// <summary>
            /// Wraps a typed getter so that colours and fonts can share one list; a Color comes
            /// back boxed as object.
            /// </summary>
            public Func<object> Read;
            /// <summary>
            /// Casts back to the setting's own type, so giving a colour setting a Font would throw
            /// InvalidCastException.
            /// </summary>
            public Action<object> Write;
            /// <summary>
            /// Working copy: taken from Read when the setting is added, changed by the dialogs, and
            /// written to Variables only by btnOK_Click. A font may be null here; ShowSample and
            /// btnFont_Click then use the form's font instead.
            /// </summary>
            public object Value;
            /// <summary>
            /// Set whenever a dialog returns OK, even if the same value was picked again;
            /// btnOK_Click writes only the settings that have this set.
            /// </summary>
            public bool Changed;

            public override string ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// Kept in the same order as the list box items, because AddColor and AddFont fill both
        /// together.
        /// </summary>
        private readonly List<Setting> settings = new List<Setting>();
        private ListBox lstSettings;
        private Label lblSample;
        private Button btnColor;
        private Button btnFont;
        private Button btnSaveFile;
        private Button btnLoadFile;
        private Button btnOK;
        private Button btnCancel;
        private ColorDialog colorDialog;
        private FontDialog fontDialog;

        #endregion

        public frmColorSelect()
        {
            InitializeComponent();
            // The order of these calls is the order of the list. The Write lambdas set the
            // Variables properties only when btnOK_Click runs.
            AddColor("Entry field text", () => Variables.TextBoxForeColor, c => Variables.TextBoxForeColor = c);
            AddColor("Entry field background", () => Variables.TextBoxBackColor, c => Variables.TextBoxBackColor = c);
            AddColor("Active entry field background", () => Variables.ActiveTextBoxBackColor, c => Variables.ActiveTextBoxBackColor = c);
            AddColor("Field caption text", () => Variables.LabelForeColor, c => Variables.LabelForeColor = c);
            AddColor("Field caption background", () => Variables.LabelBackColor, c => Variables.LabelBackColor = c);
            AddColor("Other caption text", () => Variables.LabelOtherForeColor, c => Variables.LabelOtherForeColor = c);
            AddColor("Other caption background", () => Variables.LabelOtherBackColor, c => Variables.LabelOtherBackColor = c);
            AddColor("Form background", () => Variables.FormColor, c => Variables.FormColor = c);
            AddColor("Form text", () => Variables.FormForeColor, c => Variables.FormForeColor = c);
            AddColor("Button text", () => Variables.btnForecolor, c => Variables.btnForecolor = c);
            AddColor("Button background", () => Variables.btnBackcolor, c => Variables.btnBackcolor = c);
            AddColor("Main list text", () => Variables.MainListForecolor, c => Variables.MainListForecolor = c);
            AddColor("Main list background", () => Variables.MainListBackcolor, c => Variables.MainListBackcolor = c);
            AddColor("Main list alternating background", () => Variables.MainListAlternatingBackcolor, c => Variables.MainListAlternatingBackcolor = c);
            AddColor("DX spot list text", () => Variables.DXListForecolor, c => Variables.DXListForecolor = c);
            AddColor("DX spot list background", () => Variables.DXListBackcolor, c => Variables.DXListBackcolor = c);
            AddColor("QSL sent / section not worked", () => Variables.ConfirmedSentColor, c => Variables.ConfirmedSentColor = c);
            AddColor("QSL received / section worked", () => Variables.ConfirmedReceivedColor, c => Variables.ConfirmedReceivedColor = c);
            AddColor("QSL sent and received / needed spot", () => Variables.ConfirmedSentAndReceivedColor, c => Variables.ConfirmedSentAndReceivedColor = c);
            AddFont("Entry field font", () => Variables.TextBoxFont, f => Variables.TextBoxFont = f);
            AddFont("Field caption font", () => Variables.LabelFont, f => Variables.LabelFont = f);
            AddFont("Form font", () => Variables.FormFont, f => Variables.FormFont = f);
            AddFont("Bearing, distance and continent font", () => Variables.FormBearingDistContFont, f => Variables.FormBearingDistContFont = f);
            AddFont("Menu font", () => Variables.FormMenuFont, f => Variables.FormMenuFont = f);
            AddFont("Main list font", () => Variables.MainListFont, f => Variables.MainListFont = f);
            AddFont("DX spot list font", () => Variables.DXListFont, f => Variables.DXListFont = f);
            // Set after all items are added, because it raises SelectedIndexChanged and ShowSample
            // needs a selected item to read.
            lstSettings.SelectedIndex = 0;
        }

        private void AddColor(string caption, Func<Color> read, Action<Color> write)
        {
            Setting s = new Setting { Caption = caption, Read = () => read(), Write = v => write((Color)v) };
            // The value is captured now, so changes made to Variables while the dialog is open are
            // not seen here.
            s.Value = s.Read();
            settings.Add(s);
            lstSettings.Items.Add(s);
        }

        private void AddFont(string caption, Func<Font> read, Action<Font> write)
        {
            Setting s = new Setting { Caption = caption, Read = () => read(), Write = v => write((Font)v) };
            s.Value = s.Read();
            settings.Add(s);
            lstSettings.Items.Add(s);
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lstSettings = new ListBox();
            lblSample = new Label();
            btnColor = new Button();
            btnFont = new Button();
            btnSaveFile = new Button();
            btnLoadFile = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            colorDialog = new ColorDialog();
            fontDialog = new FontDialog();
            SuspendLayout();

            lstSettings.Location = new Point(12, 12);
            lstSettings.Name = "lstSettings";
            lstSettings.Size = new Size(300, 400);
            lstSettings.TabIndex = 0;
            lstSettings.SelectedIndexChanged += (s, e) => ShowSample();

            lblSample.BorderStyle = BorderStyle.FixedSingle;
            lblSample.Location = new Point(324, 12);
            lblSample.Name = "lblSample";
            lblSample.Size = new Size(250, 80);
            lblSample.Text = "Sample AaBbCc 12345";
            lblSample.TextAlign = ContentAlignment.MiddleCenter;

            btnColor.Location = new Point(324, 104);
            btnColor.Name = "btnColor";
            btnColor.Size = new Size(120, 28);
            btnColor.TabIndex = 1;
            btnColor.Text = "&Colour...";
            btnColor.Click += btnColor_Click;

            btnFont.Location = new Point(454, 104);
            btnFont.Name = "btnFont";
            btnFont.Size = new Size(120, 28);
            btnFont.TabIndex = 2;
            btnFont.Text = "&Font...";
            btnFont.Click += btnFont_Click;

            btnSaveFile.Location = new Point(324, 384);
            btnSaveFile.Name = "btnSaveFile";
            btnSaveFile.Size = new Size(120, 28);
            btnSaveFile.TabIndex = 5;
            btnSaveFile.Text = "&Save Settings...";
            btnSaveFile.Click += btnSaveFile_Click;

            btnLoadFile.Location = new Point(324, 350);
            btnLoadFile.Name = "btnLoadFile";
            btnLoadFile.Size = new Size(120, 28);
            btnLoadFile.TabIndex = 6;
            btnLoadFile.Text = "&Load Settings...";
            btnLoadFile.Click += btnLoadFile_Click;

            btnOK.Location = new Point(454, 350);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(120, 28);
            btnOK.TabIndex = 3;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(454, 384);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(120, 28);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(586, 424);
            Controls.Add(lstSettings);
            Controls.Add(lblSample);
            Controls.Add(btnColor);
            Controls.Add(btnFont);
            Controls.Add(btnSaveFile);
            Controls.Add(btnLoadFile);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmColorSelect";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Colors and Fonts";
            ResumeLayout(false);
        }

        #endregion

        #region Choose And Save

        private Setting Selected
        {
            get { return (Setting)lstSettings.SelectedItem; }
        }

        private void ShowSample()
        {
            // The type of the stored value, not the caption, decides which button is enabled, so
            // Colour... is enabled only for a Color value.
            bool isColor = Selected.Value is Color;
            btnColor.Enabled = isColor;
            btnFont.Enabled = !isColor;
            if (isColor)
            {
                lblSample.BackColor = (Color)Selected.Value;
                // A colour is shown as the sample's background, in the form's own font.
                lblSample.Font = Font;
            }
            else
            {
                lblSample.BackColor = SystemColors.Control;
                // A font setting that is unset in Variables is null, and the sample then uses the
                // form's font.
                lblSample.Font = (Font)Selected.Value ?? Font;
            }
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            // The cast holds because ShowSample enables this button only for colour settings.
            colorDialog.Color = (Color)Selected.Value;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                Selected.Value = colorDialog.Color;
                Selected.Changed = true;
                ShowSample();
            }
        }

        private void btnFont_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current font, or on the form's font when the setting is
            // unset.
            fontDialog.Font = (Font)Selected.Value ?? Font;
            if (fontDialog.ShowDialog(this) == DialogResult.OK)
            {
                Selected.Value = fontDialog.Font;
                Selected.Changed = true;
                ShowSample();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only what was chosen here is written, so an unset font stays unset.
            foreach (Setting s in settings)
            {
                if (s.Changed)
                {
                    s.Write(s.Value);
                }
            }
            // Saves everything Variables now holds, including settings not touched here; the
            // caller applies them after the OK result.
            MainWorker.SaveColorsAndFonts();
            DialogResult = DialogResult.OK;
        }

        private void btnSaveFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog d = new SaveFileDialog { Filter = "Color settings (*.clr)|*.clr", InitialDirectory = MainWorker.userPathSettings };
            if (d.ShowDialog(this) == DialogResult.OK)
            {
                // First writes the changed settings into Variables and saves them, so the file
                // gets the values on screen. This also sets DialogResult to OK, as the OK button
                // does.
                btnOK_Click(sender, e);
                MainWorker.SaveColorsAndFonts(d.FileName);
            }
        }

        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog { Filter = "Color settings (*.clr)|*.clr", InitialDirectory = MainWorker.userPathSettings };
            if (d.ShowDialog(this) == DialogResult.OK)
            {
                // The file's values go straight into Variables. Choices made in this dialog but
                // not yet written are dropped, and the OK result lets the caller apply the loaded
                // values.
                MainWorker.LoadColorsAndFonts(d.FileName);
                MainWorker.SaveColorsAndFonts();
                DialogResult = DialogResult.OK;
            }
        }

        #endregion
    }
}
