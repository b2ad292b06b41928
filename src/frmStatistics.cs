/*
 * frmStatistics: contact counts by band, mode and more (Ctrl+T). A read-only report of the
 * log: totals, QSL sent and received, distinct calls, countries, states and grids (worked and
 * confirmed), contacts per band split into CW, phone and digital, contacts per mode, and the
 * operating time tracked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmStatistics : Form
    {
        #region Fields

        private TextBox txtReport;

        #endregion

        public frmStatistics()
        {
            InitializeComponent();
            // The report is built once, when the form is made, and does not follow later changes
            // to the log.
            txtReport.Text = Report();
            // Puts the caret at the start so the text is not shown all selected.
            txtReport.Select(0, 0);
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtReport = new TextBox();
            SuspendLayout();

            txtReport.Dock = DockStyle.Fill;
            txtReport.Font = new Font(FontFamily.GenericMonospace, 10F);
            txtReport.Multiline = true;
            txtReport.Name = "txtReport";
            txtReport.ReadOnly = true;
            txtReport.ScrollBars = ScrollBars.Vertical;

            ClientSize = new Size(460, 560);
            Controls.Add(txtReport);
            Name = "frmStatistics";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Statistics";
            ResumeLayout(false);
        }

        #endregion

        private static string Report()
        {
            List<VariablesQSORecord> log = QSOList.QSOlist;
            StringBuilder s = new StringBuilder();
            s.AppendLine("Total QSOs:        " + log.Count);
            // Calls are upper-cased first, so "k1abc" and "K1ABC" count as one.
            s.AppendLine("Distinct calls:    " + log.Select(q => q.fldCall.ToUpper()).Distinct().Count());
            s.AppendLine("QSL sent:          " + log.Count(q => q.fldQSLS == "Y"));
            s.AppendLine("QSL received:      " + log.Count(q => q.fldQSLR == "Y"));
            AppendWorked(s, "Countries:         ", q => q.fldCountryWorked);
            AppendWorked(s, "States:            ", q => q.fldState);
            // Only the first four characters are kept, so "FN31pr" and "FN31ab" fall in one
            // square; shorter grids give an empty key.
            AppendWorked(s, "Grid squares:      ", q => q.fldGridR.Length >= 4 ? q.fldGridR.Substring(0, 4) : "");
            // ContestSecondsElapsed is taken as a number of seconds.
            s.AppendLine("Operating time:    " + StringFunctions.FormatElapsedTime(new TimeSpan(0, 0, MainWorker.ContestSecondsElapsed)));
            s.AppendLine();
            s.AppendLine("Band        QSOs     CW     PH    DIG");
            // Bands are sorted as text, not by frequency, so "10M" comes before "160M" and then
            // "20M".
            foreach (IGrouping<string, VariablesQSORecord> band in log.GroupBy(q => q.fldBand).OrderBy(g => g.Key))
            {
                // Column widths 8, 8, 7, 7, 7 line up with the header in the monospace font; a
                // contact whose mode PH_CWorDig puts in none of the three classes counts only in
                // the total, so CW, PH and DIG may add up to less than QSOs.
                s.AppendLine(band.Key.PadRight(8) + band.Count().ToString().PadLeft(8)
                    + band.Count(q => RigInterface.PH_CWorDig(q.fldMode) == "CW").ToString().PadLeft(7)
                    + band.Count(q => RigInterface.PH_CWorDig(q.fldMode) == "PH").ToString().PadLeft(7)
                    + band.Count(q => RigInterface.PH_CWorDig(q.fldMode) == "DIG").ToString().PadLeft(7));
            }
            s.AppendLine();
            s.AppendLine("Mode        QSOs");
            foreach (IGrouping<string, VariablesQSORecord> mode in log.GroupBy(q => q.fldMode).OrderBy(g => g.Key))
            {
                s.AppendLine(mode.Key.PadRight(8) + mode.Count().ToString().PadLeft(8));
            }
            return s.ToString();
        }

        private static void AppendWorked(StringBuilder s, string caption, Func<VariablesQSORecord, string> key)
        {
            // Worked is the number of distinct keys the tally returns; confirmed is the number of
            // those whose second count is above zero.
            Dictionary<string, int[]> counts = AwardTally.Count(key);
            s.AppendLine(caption + counts.Count + " worked, " + counts.Values.Count(c => c[1] > 0) + " confirmed");
        }
    }
}
