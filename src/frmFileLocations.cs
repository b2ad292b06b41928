/*
 * frmFileLocations: shows where the log, settings and backups are kept (Help menu).
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Every path is read once, when the form is built; a change made afterwards shows only in a
    /// new window.
    /// </summary>
    public class frmFileLocations : Form
    {
        #region Fields

        private TableLayoutPanel tblFields;
        private Button btnOK;

        #endregion

        public frmFileLocations()
        {
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            btnOK = new Button();
            SuspendLayout();

            tblFields.ColumnCount = 2;
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190F));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.Size = new Size(700, 150);

            // Read-only boxes, so a path can be selected and copied.
            AddRow("Log file:", MainWorker.userPathFile, "txtLogFile");
            AddRow("Settings folder:", MainWorker.userPathSettings, "txtSettings");
            AddRow("Shared data folder:", MainWorker.userPathShared, "txtShared");
            AddRow("Backup folder:", Path.Combine(MainWorker.userPathSettings, "Backup"), "txtBackup");
            AddRow("Secondary backup folder:", Backup.userBackupOption ? Backup.userSelectedBackupPath : "(none)", "txtSecondaryBackup");

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(627, 172);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 0;
            btnOK.Text = "&OK";

            AcceptButton = btnOK;
            CancelButton = btnOK;
            ClientSize = new Size(724, 212);
            Controls.Add(tblFields);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmFileLocations";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "File Locations";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Each call appends one 28-pixel row at index RowCount and raises RowCount by one, so rows
        /// appear in call order. The box's TabIndex is row + 1, after the OK button's 0.
        /// </summary>
        private void AddRow(string caption, string path, string name)
        {
            int row = tblFields.RowCount;
            tblFields.RowCount = row + 1;
            tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            Label label = new Label { Text = caption, AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            TextBox box = new TextBox { Name = name, Text = path, ReadOnly = true, Dock = DockStyle.Fill, TabIndex = row + 1 };
            tblFields.Controls.Add(label, 0, row);
            tblFields.Controls.Add(box, 1, row);
        }

        #endregion
    }
}
