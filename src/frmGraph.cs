/*
 * frmGraph: graph of contacts over time (Statistics menu). One bar per hour (per day when the
 * log spans more than three days) from the first to the last contact, its height the contacts
 * logged in it (the record's UTC date and time on).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmGraph : Form
    {
        #region Fields

        private Label lblSummary;
        private Panel pnlGraph;
        // Contacts per bar, first to last with empty bars as 0.
        private readonly List<KeyValuePair<DateTime, int>> bars = new List<KeyValuePair<DateTime, int>>();
        /// <summary>
        /// This also records which bar size CountBars chose: the hourly format is 16 characters
        /// long and the daily one 10, so the summary's Length &gt; 10 test picks "hour" or "day".
        /// </summary>
        private string barFormat = "yyyy-MM-dd HH:00";

        #endregion

        public frmGraph()
        {
            InitializeComponent();
            // The bars are counted once, here in the constructor, from QSOList.QSOlist; Paint only
            // draws what this left in bars.
            CountBars();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblSummary = new Label();
            pnlGraph = new Panel();
            SuspendLayout();

            lblSummary.Dock = DockStyle.Top;
            lblSummary.Name = "lblSummary";
            lblSummary.Padding = new Padding(12, 0, 0, 0);
            lblSummary.Size = new Size(640, 30);
            lblSummary.TextAlign = ContentAlignment.MiddleLeft;

            pnlGraph.BackColor = Color.White;
            pnlGraph.Dock = DockStyle.Fill;
            pnlGraph.Name = "pnlGraph";
            pnlGraph.Paint += pnlGraph_Paint;
            pnlGraph.Resize += (sender, e) => pnlGraph.Invalidate();

            ClientSize = new Size(640, 400);
            Controls.Add(pnlGraph);
            Controls.Add(lblSummary);
            Name = "frmGraph";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "QSOs over Time";
            ResumeLayout(false);
        }

        #endregion

        private void CountBars()
        {
            List<DateTime> times = new List<DateTime>();
            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                DateTime d;
                TimeSpan t;
                // A date that does not read is left out of the graph; a time that does not read
                // counts as 00:00.
                if (DateTime.TryParse(qso.fldDateStr, out d))
                {
                    // Each contact falls into the bar for its hour, with minutes dropped. For
                    // example, a time on of 14:37 counts in that date's 14:00 bar.
                    times.Add(TimeSpan.TryParse(qso.fldTimeOnStr, out t) ? d.Date.AddHours(t.Hours) : d.Date);
                }
            }
            if (times.Count > 0)
            {
                TimeSpan step = TimeSpan.FromHours(1);
                // A span of exactly three days stays hourly, which gives up to 73 bars; only a
                // longer span switches to one bar per day.
                if ((times.Max() - times.Min()).TotalDays > 3)
                {
                    step = TimeSpan.FromDays(1);
                    barFormat = "yyyy-MM-dd";
                    // The times are cut to midnight so that the equality count below matches the
                    // daily bar keys.
                    times = times.Select(x => x.Date).ToList();
                }
                // The loop steps from the earliest bucket to the latest, both included, so hours
                // or days with no contacts get a bar of 0. Each bar's count scans every time in
                // the list.
                for (DateTime d = times.Min(); d <= times.Max(); d = d + step)
                {
                    bars.Add(new KeyValuePair<DateTime, int>(d, times.Count(x => x == d)));
                }
                // times.Count is the number of records whose date could be read, which can be
                // fewer than the records in the log.
                lblSummary.Text = times.Count + " QSOs, most in one " + (barFormat.Length > 10 ? "hour " : "day ") + bars.Max(x => x.Value);
            }
        }

        private void pnlGraph_Paint(object sender, PaintEventArgs e)
        {
            // With no readable dates, CountBars added no bars and left the summary empty, so
            // nothing is drawn.
            if (bars.Count == 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            // The drawing area leaves 50 pixels on the left for the axis numbers and 30 pixels
            // below for the first and last bar labels.
            Rectangle area = new Rectangle(50, 10, pnlGraph.ClientSize.Width - 60, pnlGraph.ClientSize.Height - 40);
            // max is at least 1, because the first bar starts at the earliest contact and so
            // counts it.
            int max = bars.Max(x => x.Value);
            float barWidth = (float)area.Width / bars.Count;
            for (int i = 0; i < bars.Count; i++)
            {
                // Each height is scaled to the tallest bar. For example, with a 300-pixel area and
                // a max of 6, a bar of 2 is 100 pixels tall.
                float h = area.Height * bars[i].Value / (float)max;
                // A bar gets one pixel of gap on each side, but is never drawn narrower than one
                // pixel when there are more bars than room.
                g.FillRectangle(Brushes.SteelBlue, area.Left + i * barWidth + 1, area.Bottom - h, Math.Max(1f, barWidth - 2), h);
            }
            g.DrawLine(Pens.Black, area.Left, area.Bottom, area.Right, area.Bottom);
            g.DrawLine(Pens.Black, area.Left, area.Top, area.Left, area.Bottom);
            g.DrawString(max.ToString(), Font, Brushes.Black, 5, area.Top);
            g.DrawString("0", Font, Brushes.Black, 5, area.Bottom - Font.Height);
            g.DrawString(bars[0].Key.ToString(barFormat), Font, Brushes.Black, area.Left, area.Bottom + 5);
            string last = bars[bars.Count - 1].Key.ToString(barFormat);
            g.DrawString(last, Font, Brushes.Black, area.Right - g.MeasureString(last, Font).Width, area.Bottom + 5);
        }
    }
}
