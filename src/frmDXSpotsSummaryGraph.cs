/*
 * frmDXSpotsSummaryGraph: the DX spots summary graph (View menu, and at start with
 * DisplayDXSpotsSumGraphOnStartUp): one bar a band with the number of spots received this
 * session (DXSpotsListACLog), needed ones (New! or Unconfirmed!) in red. Redrawn every few
 * seconds; kept above the other windows with DXSpotsSumGraphOnTop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Draws a bar chart of the spots received so far, with one bar per band. CountByBand tallies
    /// DXSpotsListACLog.DXSpotslist into all and needed counts for each band, and the Paint handler
    /// scales those bars to the client area. A five-second timer and every resize invalidate the
    /// form, so the chart keeps up with new spots.
    /// </summary>
    public class frmDXSpotsSummaryGraph : Form
    {
        private Timer tmrRedraw;

        public frmDXSpotsSummaryGraph()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            tmrRedraw = new Timer();
            SuspendLayout();
            tmrRedraw.Interval = 5000;
            tmrRedraw.Tick += delegate { Invalidate(); };
            tmrRedraw.Enabled = true;
            BackColor = Color.White;
            ClientSize = new Size(520, 260);
            DoubleBuffered = true;
            Name = "frmDXSpotsSummaryGraph";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DX Spots Summary";
            TopMost = Variables.DXSpotsSumGraphOnTop;
            Paint += frmDXSpotsSummaryGraph_Paint;
            Resize += delegate { Invalidate(); };
            FormClosed += delegate { tmrRedraw.Dispose(); };
            ResumeLayout(false);
        }

        /// <summary>
        /// Spots a band and needed spots a band, in the order the bands first appear.
        /// </summary>
        public static List<KeyValuePair<string, int[]>> CountByBand()
        {
            // Each entry is a band with {all spots, needed spots}. A list keeps the bands in
            // first-seen order and is searched linearly for each spot.
            List<KeyValuePair<string, int[]>> counts = new List<KeyValuePair<string, int[]>>();
            foreach (VariablesDXSpotRecordACLog spot in DXSpotsListACLog.DXSpotslist)
            {
                // Spots without a band are counted under "?".
                string band = spot.dxBand.Length > 0 ? spot.dxBand : "?";
                int i = counts.FindIndex(c => c.Key == band);
                if (i < 0)
                {
                    counts.Add(new KeyValuePair<string, int[]>(band, new int[2]));
                    i = counts.Count - 1;
                }
                counts[i].Value[0]++;
                // The status is compared upper-cased, so "new!" also counts as needed.
                string status = spot.dxStatus.ToUpper();
                if (status == "NEW!" || status == "UNCONFIRMED!")
                {
                    counts[i].Value[1]++;
                }
            }
            return counts;
        }

        private void frmDXSpotsSummaryGraph_Paint(object sender, PaintEventArgs e)
        {
            List<KeyValuePair<string, int[]>> counts = CountByBand();
            Graphics g = e.Graphics;
            // Starting at 1 guards the divisions below against dividing by zero.
            int max = 1;
            foreach (KeyValuePair<string, int[]> c in counts)
            {
                max = Math.Max(max, c.Value[0]);
            }
            // Example: a width of 520 with 4 bands gives slots of 125 pixels and bars 117 wide.
            int slot = counts.Count > 0 ? (ClientSize.Width - 20) / counts.Count : 0;
            int chartHeight = ClientSize.Height - 50;
            for (int i = 0; i < counts.Count; i++)
            {
                int x = 10 + i * slot;
                // Integer scaling to the tallest band: at a height of 260, chartHeight is 210, so
                // 30 spots against a maximum of 60 give a 105-pixel bar rising from the baseline
                // at 25 + chartHeight.
                int all = counts[i].Value[0] * chartHeight / max;
                int needed = counts[i].Value[1] * chartHeight / max;
                g.FillRectangle(Brushes.SteelBlue, x + 4, 25 + chartHeight - all, slot - 8, all);
                // The needed bar is drawn over the all-spots bar from the same baseline, so the
                // red part shows the needed share of that band.
                g.FillRectangle(Brushes.Red, x + 4, 25 + chartHeight - needed, slot - 8, needed);
                g.DrawString(counts[i].Value[0].ToString(), Font, Brushes.Black, x + 4, 8 + chartHeight - all);
                g.DrawString(counts[i].Key, Font, Brushes.Black, x + 4, 28 + chartHeight);
            }
            if (counts.Count == 0)
            {
                g.DrawString("No spots yet.", Font, Brushes.Black, 10, 10);
            }
        }
    }
}
