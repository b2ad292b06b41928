/*
 * Copies the log (.mdb) into the Backup folder under the settings folder. Every backup writes
 * "<log> Backup.mdb"; with SixDayBackupOption the copy instead goes to one of six rotating day
 * files ("<log> Backup Day 1.mdb" .. "Day 6"), so the last six days stay available; with
 * backupOncePerMonth the month's first backup is also kept as "<log> Backup yyyy-MM.mdb"; with
 * userBackupOption the same backup is also copied to userSelectedBackupPath. A timer started at
 * program start backs up every few minutes when a contact was logged since the last backup
 * (needToBackup), and the program backs up once more on close.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    internal class Backup
    {
        #region Fields
        // Settings.xml key UserPrimaryBackupOption.
        public static bool SixDayBackupOption = false;
        // Settings.xml key UserSecondaryBackupOption: also copy to userSelectedBackupPath.
        public static bool userBackupOption = false;
        // Settings.xml key UserBackupOnClose; the settings loader turns it on when the key is absent.
        public static bool backupOncePerMonth = true;
        public static string userSelectedBackupPath = "";
        // Set when the log changed (a contact logged, another client's edit) and not yet backed up.
        public static bool needToBackup = false;

        private static System.Windows.Forms.Timer backupTimer = null;
        // Five minutes between checks of needToBackup.
        private const int BackupTimerInterval = 5 * 60 * 1000;
        #endregion

        #region Timer
        /// <summary>
        /// Starts the periodic backup on the UI thread's message loop; a second call restarts it.
        /// </summary>
        public static void StartBackupTimer()
        {
            StopBackupTimer();
            backupTimer = new System.Windows.Forms.Timer();
            backupTimer.Interval = BackupTimerInterval;
            backupTimer.Tick += BackupTimer_Tick;
            backupTimer.Start();
        }

        public static void StopBackupTimer()
        {
            if (backupTimer != null)
            {
                backupTimer.Stop();
                backupTimer.Dispose();
                backupTimer = null;
            }
        }

        private static void BackupTimer_Tick(object sender, EventArgs e)
        {
            if (needToBackup)
            {
                BackupNow();
            }
        }
        #endregion

        #region Backup
        /// <summary>
        /// Backs up on program close when the log changed since the last backup.
        /// </summary>
        public static void BackupOnClose()
        {
            if (needToBackup)
            {
                BackupNow();
            }
        }

        /// <summary>
        /// Copies the current log to the backup files the options call for. A missing log (nothing
        /// logged on a new profile yet) is nothing to back up.
        /// </summary>
        public static void BackupNow()
        {
            try
            {
                string logFile = MainWorker.userPathFile;
                if (logFile.Length == 0 || ApplicationPath.FileExists(logFile) == false)
                {
                    return;
                }

                string backupFolder = Path.Combine(MainWorker.userPathSettings, "Backup");
                if (ApplicationPath.DirectoryExists(backupFolder) == false)
                {
                    Directory.CreateDirectory(backupFolder);
                }

                string logName = Path.GetFileNameWithoutExtension(logFile.Replace('\\', '/'));
                string backupFile;
                if (SixDayBackupOption)
                {
                    // Day 1 to 6 in turn, so each file is overwritten six days after it was made.
                    backupFile = Path.Combine(backupFolder, logName + " Backup Day " + ((DateTime.Now.DayOfYear % 6) + 1) + ".mdb");
                }
                else
                {
                    backupFile = Path.Combine(backupFolder, logName + " Backup.mdb");
                }
                File.Copy(logFile, backupFile, true);

                if (backupOncePerMonth)
                {
                    // Made once, by the first backup of the month, and then kept.
                    string monthFile = Path.Combine(backupFolder, logName + " Backup " + DateTime.Now.ToString("yyyy-MM") + ".mdb");
                    if (File.Exists(monthFile) == false)
                    {
                        File.Copy(logFile, monthFile);
                    }
                }

                if (userBackupOption && userSelectedBackupPath.Length > 0)
                {
                    if (ApplicationPath.DirectoryExists(userSelectedBackupPath))
                    {
                        File.Copy(logFile, Path.Combine(userSelectedBackupPath, logName + " Backup.mdb"), true);
                    }
                    else
                    {
                        MessageBox.Show("Your secondary backup folder was not found, so only the primary backup was made:\r\n\r\n" + userSelectedBackupPath, "Secondary Backup Folder Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                needToBackup = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error backing up your log file.\r\n\r\n" + ex.Message, "Backup Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion
    }
}
