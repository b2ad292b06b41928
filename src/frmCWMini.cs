/*
 * frmCWMini: the small CW message button bar (Ctrl+Shift+W, or at start when chosen). It
 * reads the call field and reports in the given dialogue label. A button sends its F-key
 * message as the F-key does, - and + change the speed, Stop ends the sending; the focus then
 * goes back to the call field. Its place is kept in frmCWMini.xml.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCWMini : Form
    {
        #region Fields

        private readonly TextBox callField;
        private readonly Label dialogue;
        private FlowLayoutPanel pnlButtons;

        #endregion

        /// <summary>
        /// The call box is read each time a message is sent, and it gets the focus back after every
        /// button.
        /// </summary>
        public frmCWMini(TextBox call, Label dialogue)
        {
            callField = call;
            this.dialogue = dialogue;
            InitializeComponent();
        }

        #region Component Setup

        /// <summary>
        /// Fourteen 40-pixel buttons with 2-pixel margins on each side are 44 pixels apart, hence
        /// the 14 * 44 + 6 width.
        /// </summary>
        private void InitializeComponent()
        {
            pnlButtons = new FlowLayoutPanel();
            SuspendLayout();

            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.Name = "pnlButtons";
            pnlButtons.WrapContents = false;
            for (int i = 1; i <= 11; i++)
            {
                AddButton("F" + i, btnMessage_Click);
            }
            AddButton("-", btnSlower_Click);
            AddButton("+", btnFaster_Click);
            AddButton("Stop", btnStop_Click);

            ClientSize = new Size(14 * 44 + 6, 32);
            Controls.Add(pnlButtons);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCWMini";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CW";
            Load += frmCWMini_Load;
            FormClosing += frmCWMini_FormClosing;
            ResumeLayout(false);
        }

        private void AddButton(string caption, EventHandler click)
        {
            // An F-key button's caption is parsed in btnMessage_Click, so it must stay "F"
            // followed by the key number.
            Button b = new Button { Text = caption, Name = "btn" + caption, Size = new Size(40, 26), Margin = new Padding(2) };
            b.Click += click;
            pnlButtons.Controls.Add(b);
        }

        #endregion

        #region Event Handlers

        private void frmCWMini_Load(object sender, EventArgs e)
        {
            // The saved place is applied on Load, after the constructor has built the controls.
            FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmCWMini.xml", true, true, false, false, 1.0);
        }

        private void frmCWMini_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The place is saved on every close.
            FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\frmCWMini.xml", false);
        }

        private void btnMessage_Click(object sender, EventArgs e)
        {
            string[] messages = { CW.F1String, CW.F2String, CW.F3String, CW.F4String, CW.F5String, CW.F6String, CW.F7String, CW.F8String, CW.F9String, CW.F10String, CW.F11String };
            // The caption gives the key; "F11" becomes "11", then 11, then messages[10].
            int key = int.Parse(((Button)sender).Text.Substring(1));
            // CallField is set before sending, so the * macro uses the call typed at that moment.
            CW.CallField = callField.Text;
            CW.SendBuffer(messages[key - 1], dialogue);
            BackToCall();
        }

        private void btnSlower_Click(object sender, EventArgs e)
        {
            CW.CWSpeedSlower(1);
            ShowSpeed();
        }

        private void btnFaster_Click(object sender, EventArgs e)
        {
            CW.CWSpeedFaster(1);
            ShowSpeed();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Repeating is switched off as well as the current sending being stopped.
            CW.RepeatOn = false;
            CW.StopSendingNow();
            BackToCall();
        }

        private void ShowSpeed()
        {
            dialogue.Text = "WPM = " + CW.WordsPerMinute.ToString();
            dialogue.Visible = true;
            BackToCall();
        }

        private void BackToCall()
        {
            // The main window is activated first so the focus can land in the call field; with no
            // owner only Focus is called.
            if (Owner != null)
            {
                Owner.Activate();
            }
            callField.Focus();
        }

        #endregion
    }
}
