/*
 * frmBackupOptions: the backup options dialog (Files menu, Ctrl+B). It edits the options Backup
 * keeps (six day files, the monthly copy, a secondary folder) and backs up at once with Backup
 * Now. OK stores them and saves the settings; Cancel leaves them as they were.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Copies Backup's static options into the controls when built and writes them back only
    /// through StoreValues, so the form holds no option state of its own.
    /// </summary>
    public class frmBackupOptions : Form
    {
        #region Fields

        private Label lblPrimary;
        private CheckBox chkSixDay;
        private CheckBox chkMonthly;
        private CheckBox chkSecondary;
        private TextBox txtSecondaryPath;
        private Button btnBrowse;
        private Button btnBackupNow;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        /// <summary>
        /// Only reads from Backup; Cancel has no handler and just closes through its DialogResult,
        /// so the options stay as they were.
        /// </summary>
        public frmBackupOptions()
        {
            InitializeComponent();
            lblPrimary.Text = "Your log is backed up into:\r\n" + Path.Combine(MainWorker.userPathSettings, "Backup");
            chkSixDay.Checked = Backup.SixDayBackupOption;
            chkMonthly.Checked = Backup.backupOncePerMonth;
            chkSecondary.Checked = Backup.userBackupOption;
            txtSecondaryPath.Text = Backup.userSelectedBackupPath;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblPrimary = new Label();
            chkSixDay = new CheckBox();
            chkMonthly = new CheckBox();
            chkSecondary = new CheckBox();
            txtSecondaryPath = new TextBox();
            btnBrowse = new Button();
            btnBackupNow = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblPrimary.Location = new Point(12, 12);
            lblPrimary.Name = "lblPrimary";
            lblPrimary.Size = new Size(520, 44);

            chkSixDay.AutoSize = true;
            chkSixDay.Location = new Point(12, 64);
            chkSixDay.Name = "chkSixDay";
            chkSixDay.TabIndex = 1;
            chkSixDay.Text = "Keep six daily backups (Day 1 to Day 6) instead of one";

            chkMonthly.AutoSize = true;
            chkMonthly.Location = new Point(12, 94);
            chkMonthly.Name = "chkMonthly";
            chkMonthly.TabIndex = 2;
            chkMonthly.Text = "Keep the first backup of each month";

            chkSecondary.AutoSize = true;
            chkSecondary.Location = new Point(12, 124);
            chkSecondary.Name = "chkSecondary";
            chkSecondary.TabIndex = 3;
            chkSecondary.Text = "Also copy each backup to this folder:";

            txtSecondaryPath.Location = new Point(30, 154);
            txtSecondaryPath.Name = "txtSecondaryPath";
            txtSecondaryPath.Size = new Size(400, 26);
            txtSecondaryPath.TabIndex = 4;

            btnBrowse.Location = new Point(440, 153);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(92, 28);
            btnBrowse.TabIndex = 5;
            btnBrowse.Text = "&Browse";
            btnBrowse.Click += btnBrowse_Click;

            btnBackupNow.Location = new Point(12, 200);
            btnBackupNow.Name = "btnBackupNow";
            btnBackupNow.Size = new Size(130, 28);
            btnBackupNow.TabIndex = 6;
            btnBackupNow.Text = "Backup &Now";
            btnBackupNow.Click += btnBackupNow_Click;

            btnOK.Location = new Point(350, 200);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 7;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(447, 200);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(544, 240);
            Controls.Add(lblPrimary);
            Controls.Add(chkSixDay);
            Controls.Add(chkMonthly);
            Controls.Add(chkSecondary);
            Controls.Add(txtSecondaryPath);
            Controls.Add(btnBrowse);
            Controls.Add(btnBackupNow);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmBackupOptions";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Backup Options";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Writes all four options into Backup but does not save settings; only OK follows this
        /// with SaveSettings, so Backup Now alone changes the options in use without saving them.
        /// </summary>
        private void StoreValues()
        {
            Backup.SixDayBackupOption = chkSixDay.Checked;
            Backup.backupOncePerMonth = chkMonthly.Checked;
            Backup.userBackupOption = chkSecondary.Checked;
            // Trimmed so a path typed with surrounding spaces is stored without them.
            Backup.userSelectedBackupPath = txtSecondaryPath.Text.Trim();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = txtSecondaryPath.Text.Trim();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtSecondaryPath.Text = dlg.SelectedPath;
                // Picking a folder also ticks the secondary copy, so the chosen path is used
                // without a second click.
                chkSecondary.Checked = true;
            }
        }

        /// <summary>
        /// Backs up with the options as they stand on the form, which become the options in use.
        /// </summary>
        private void btnBackupNow_Click(object sender, EventArgs e)
        {
            StoreValues();
            // BackupNow clears the flag only when it made the copy (a missing log or an error
            // leaves it), so the flag tells whether to report success.
            bool changedSinceBackup = Backup.needToBackup;
            // Raised before the call so the flag's value afterwards shows only whether this call
            // made the copy.
            Backup.needToBackup = true;
            Backup.BackupNow();
            if (Backup.needToBackup)
            {
                // Puts back the flag as it was before, so a failed Backup Now neither marks an
                // unchanged log as changed nor hides a change still waiting for backup.
                Backup.needToBackup = changedSinceBackup;
            }
            else
            {
                MessageBox.Show("Your log file was backed up into:\r\n\r\n" + Path.Combine(MainWorker.userPathSettings, "Backup"), "Backup Successful!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            StoreValues();
            MainWorker.SaveSettings("");
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
