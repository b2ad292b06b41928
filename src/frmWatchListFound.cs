/*
 * frmWatchListFound: pops up when a call on the watch list is entered. It shows the call and its
 * watch-list note without taking the focus from the entry fields, and closes itself after
 * WatchList.WatchListFoundDuration seconds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmWatchListFound : Form
    {
        #region Fields

        private Label lblCall;
        private Label lblDescription;
        private Button btnClose;
        private Timer tmrClose;

        #endregion

        public frmWatchListFound(string call, string description, TextBox callField, bool fromCallTab)
        {
            InitializeComponent();
            lblCall.Text = call;
            lblDescription.Text = description;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblCall = new Label();
            lblDescription = new Label();
            btnClose = new Button();
            tmrClose = new Timer();
            SuspendLayout();

            lblCall.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            lblCall.Location = new Point(12, 12);
            lblCall.Name = "lblCall";
            lblCall.Size = new Size(396, 30);

            lblDescription.Location = new Point(12, 48);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(396, 60);

            btnClose.Location = new Point(318, 114);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 28);
            btnClose.Text = "&Close";
            btnClose.Click += btnClose_Click;

            // A duration of 0 or less leaves the window open until closed.
            if (WatchList.WatchListFoundDuration > 0)
            {
                tmrClose.Interval = WatchList.WatchListFoundDuration * 1000;
                tmrClose.Tick += tmrClose_Tick;
                tmrClose.Enabled = true;
            }

            ClientSize = new Size(420, 154);
            Controls.Add(lblCall);
            Controls.Add(lblDescription);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmWatchListFound";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Watch List Match!";
            TopMost = true;
            FormClosed += frmWatchListFound_FormClosed;
            ResumeLayout(false);
        }

        // The operator keeps typing in the log while the window is up.
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        #endregion

        #region Event Handlers

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            Close();
        }

        private void frmWatchListFound_FormClosed(object sender, FormClosedEventArgs e)
        {
            tmrClose.Dispose();
        }

        #endregion
    }
}
