/*
 * frmSetupDownloader: offers the newer program version named in the program list, and
 * downloads its setup file from the same downloads folder and checks it against the size and
 * MD5 the list gives. The checked file is saved in the shared folder for the user to run.
 * "Don't remind me" keeps this version from being offered again (DontRemindForUpdateVersion).
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// A dialog that is given the version, setup file name, size and MD5 text from the program
    /// list; Download fetches, checks and stores that file, while Not Now, Escape or the title bar
    /// close it with DialogResult.Cancel.
    /// </summary>
    public class frmSetupDownloader : Form
    {
        /// <summary>
        /// The setup file name is appended to this folder both for the download and for the address
        /// shown when it fails.
        /// </summary>
        private const string DownloadsURL = "https://www.contactlog.example/downloads/";

        #region Fields

        private Label lblMessage;
        private CheckBox chkDontRemind;
        private Button btnDownload;
        private Button btnLater;

        private readonly string version;
        private readonly string fileName;
        /// <summary>
        /// Kept as text: the check compares it with the downloaded length written in decimal, so
        /// "1048576" matches only a 1,048,576-byte file, and a value with separators or leading
        /// zeros never matches.
        /// </summary>
        private readonly string size;
        private readonly string md5;

        #endregion

        public frmSetupDownloader(string version, string fileName, string size, string md5)
        {
            // InitializeComponent must run first, because the message label it creates is written
            // to below.
            InitializeComponent();
            this.version = version;
            this.fileName = fileName;
            this.size = size;
            this.md5 = md5;
            lblMessage.Text = "Version " + version + " of FENVIDEX's Amateur Contact Log is available (this is version " + Constants.ProgramVersion + ").\r\n\r\n"
                + "Download its setup file " + fileName + " (" + size + " bytes) now?";
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblMessage = new Label();
            chkDontRemind = new CheckBox();
            btnDownload = new Button();
            btnLater = new Button();
            SuspendLayout();

            lblMessage.Location = new Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(396, 80);

            chkDontRemind.AutoSize = true;
            chkDontRemind.Location = new Point(12, 100);
            chkDontRemind.Name = "chkDontRemind";
            chkDontRemind.TabIndex = 2;
            chkDontRemind.Text = "Don't remind me about this version again";

            btnDownload.Location = new Point(208, 135);
            btnDownload.Name = "btnDownload";
            btnDownload.Size = new Size(95, 28);
            btnDownload.TabIndex = 0;
            btnDownload.Text = "&Download";
            btnDownload.Click += btnDownload_Click;

            btnLater.DialogResult = DialogResult.Cancel;
            btnLater.Location = new Point(313, 135);
            btnLater.Name = "btnLater";
            btnLater.Size = new Size(95, 28);
            btnLater.TabIndex = 1;
            btnLater.Text = "&Not Now";

            AcceptButton = btnDownload;
            CancelButton = btnLater;
            ClientSize = new Size(420, 175);
            Controls.Add(lblMessage);
            Controls.Add(chkDontRemind);
            Controls.Add(btnDownload);
            Controls.Add(btnLater);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSetupDownloader";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "New Version Available";
            FormClosing += frmSetupDownloader_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void btnDownload_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                byte[] setup = WebData.GetWebDataBytes(DownloadsURL + fileName, "ISO-8859-1", false);
                // BitConverter gives upper-case hex pairs joined by dashes (bytes 0x0A, 0xFF give
                // "0A-FF"), so the dashes are removed to get "0AFF" and the comparison ignores
                // case to accept a lower-case value from the list.
                string hash = BitConverter.ToString(MD5.Create().ComputeHash(setup)).Replace("-", "");
                // A file that is not the one the list names (cut short, or another build) is not kept.
                if (setup.Length.ToString() != size || !hash.Equals(md5, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show("The downloaded file " + fileName + " does not match the size and checksum of version " + version + ".  Please try again later.",
                        "Download Check Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // The dialog stays open so Download can be tried again; finally still restores
                    // the cursor.
                    return;
                }
                string path = MainWorker.userPathShared + "\\" + fileName;
                // WriteAllBytes replaces a file of the same name already in the shared folder.
                File.WriteAllBytes(path, setup);
                MessageBox.Show("Version " + version + " was downloaded and checked.  To update, close this program and run:\r\n\r\n" + path,
                    "New Version Downloaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // DialogResult OK lets the caller tell a finished download from Not Now;
                // FormClosing still runs, so the checkbox is honoured on this path too.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n\r\n" + DownloadsURL + fileName, "Error Downloading the New Version", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs on every way of closing, so a checked box records this version whether the file was
        /// downloaded or not.
        /// </summary>
        private void frmSetupDownloader_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (chkDontRemind.Checked)
            {
                Variables.DontRemindForUpdateVersion = version;
            }
        }

        #endregion
    }
}
