/*
 * frmFENVIDEXLogo: the logo window shown while the program loads. Form1's constructor shows it
 * modally before its own controls exist, so it closes itself after a short time (or on a click)
 * and start-up then goes on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The form closes either when the timer fires after DisplayMilliseconds or when the form or
    /// any of its labels is clicked. Both paths stop the timer first.
    /// </summary>
    public class frmFENVIDEXLogo : Form
    {
        #region Fields

        // How long the logo stays up when nobody clicks it.
        private const int DisplayMilliseconds = 1500;

        private Label lblTitle;
        private Label lblVersion;
        private Label lblLoading;
        private Timer tmrClose;

        #endregion

        public frmFENVIDEXLogo()
        {
            InitializeComponent();
            lblVersion.Text = "Version " + Constants.ProgramVersion;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblTitle = new Label();
            lblVersion = new Label();
            lblLoading = new Label();
            tmrClose = new Timer();
            SuspendLayout();

            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 90;
            lblTitle.Font = new Font("Arial", 18F, FontStyle.Bold);
            lblTitle.ForeColor = Color.White;
            lblTitle.Text = "FENVIDEX's Amateur Contact Log";
            lblTitle.TextAlign = ContentAlignment.BottomCenter;
            lblTitle.Click += Logo_Click;

            lblVersion.Dock = DockStyle.Top;
            lblVersion.Height = 40;
            lblVersion.Font = new Font("Arial", 11F);
            lblVersion.ForeColor = Color.White;
            lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            lblVersion.Click += Logo_Click;

            lblLoading.Dock = DockStyle.Fill;
            lblLoading.Font = new Font("Arial", 9F, FontStyle.Italic);
            lblLoading.ForeColor = Color.LightGray;
            lblLoading.Text = "Loading, please wait...";
            lblLoading.TextAlign = ContentAlignment.MiddleCenter;
            lblLoading.Click += Logo_Click;

            tmrClose.Interval = DisplayMilliseconds;
            tmrClose.Tick += tmrClose_Tick;

            BackColor = Color.Navy;
            ClientSize = new Size(460, 200);
            // Fill is added first so the docked top labels take their place above it.
            Controls.Add(lblLoading);
            Controls.Add(lblVersion);
            Controls.Add(lblTitle);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmFENVIDEXLogo";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "FENVIDEX's Amateur Contact Log";
            TopMost = true;
            Load += frmFENVIDEXLogo_Load;
            Click += Logo_Click;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void frmFENVIDEXLogo_Load(object sender, EventArgs e)
        {
            // The timer starts at Load, so the delay counts from when the window is about to
            // appear, not from construction.
            tmrClose.Enabled = true;
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            // Stopping the timer before Close keeps it from ticking again while the form closes.
            tmrClose.Enabled = false;
            Close();
        }

        private void Logo_Click(object sender, EventArgs e)
        {
            tmrClose.Enabled = false;
            Close();
        }

        #endregion

        /// <summary>
        /// tmrClose is created directly rather than through a components container, so it is
        /// disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                tmrClose.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
