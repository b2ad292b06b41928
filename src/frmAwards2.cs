/*
 * frmAwards2: the grid square award tracker (Statistics menu). Lists each four-character grid
 * square the log holds, with its contacts and confirmed contacts, and the worked and confirmed
 * totals; a six-character grid counts for its square.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmAwards2 : Form
    {
        #region Fields

        private Label lblSummary;
        private ListView lvGrids;

        #endregion

        public frmAwards2()
        {
            InitializeComponent();
            lblSummary.Text = AwardTally.Fill(lvGrids, null, q => q.fldGridR.Length >= 4 ? q.fldGridR.Substring(0, 4) : "");
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblSummary = new Label();
            lvGrids = AwardTally.NewList("Grid", "QSOs", "Confirmed");
            SuspendLayout();

            lblSummary.Dock = DockStyle.Top;
            lblSummary.Name = "lblSummary";
            lblSummary.Padding = new Padding(12, 0, 0, 0);
            lblSummary.Size = new Size(360, 30);
            lblSummary.TextAlign = ContentAlignment.MiddleLeft;

            lvGrids.Name = "lvGrids";

            ClientSize = new Size(360, 480);
            Controls.Add(lvGrids);
            Controls.Add(lblSummary);
            Name = "frmAwards2";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Awards: Grid Squares";
            ResumeLayout(false);
        }

        #endregion
    }
}
