/*
 * frmBandMap: the band map of DX spots (View menu, Ctrl+E, and at start with ShowBandMapOnStart).
 * It lists the spots of the current band, lowest frequency first, from DXFiltering's spot table,
 * follows new spots and band changes, and colours each by its status. Clicking a spot fills the
 * entry fields with its call, frequency, band and mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Rebuilds its list from DXFiltering's spot arrays once a second and sends a clicked spot to
    /// DXFiltering.WorkSpot with the entry boxes it was given.
    /// </summary>
    public class frmBandMap : Form
    {
        #region Fields

        private readonly TextBox txtCall;
        private readonly TextBox txtFrequency;
        private readonly ComboBox cboBand;
        private readonly ComboBox cboMode;
        private ListView lvBandMap;
        private Timer tmrRefresh;
        // What the list was last built from, so the timer rebuilds it only after a change.
        private string shown = null;

        #endregion

        /// <summary>
        /// Keeps only the call, frequency, band and mode boxes, which are what WorkSpot receives on
        /// a click.
        /// </summary>
        public frmBandMap(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent)
        {
            txtCall = call;
            txtFrequency = frequency;
            cboBand = band;
            cboMode = mode;
            InitializeComponent();
            // Fills the list at once rather than after the first timer tick a second later.
            RefreshSpots();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lvBandMap = new ListView();
            tmrRefresh = new Timer();
            SuspendLayout();

            lvBandMap.Columns.Add("Frequency", 90, HorizontalAlignment.Right);
            lvBandMap.Columns.Add("Call", 100);
            lvBandMap.Columns.Add("Mode", 55);
            lvBandMap.Columns.Add("Status", 100);
            lvBandMap.Columns.Add("QTH", 140);
            lvBandMap.Columns.Add("LoTW", 45);
            lvBandMap.Dock = DockStyle.Fill;
            lvBandMap.FullRowSelect = true;
            lvBandMap.HideSelection = false;
            lvBandMap.MultiSelect = false;
            lvBandMap.Name = "lvBandMap";
            lvBandMap.View = View.Details;
            lvBandMap.Click += lvBandMap_Click;
            if (Variables.UseDXSpotsListBackColorOnBandmap)
            {
                lvBandMap.BackColor = Variables.DXListBackcolor;
                lvBandMap.ForeColor = Variables.DXListForecolor;
            }

            tmrRefresh.Interval = 1000;
            tmrRefresh.Tick += tmrRefresh_Tick;
            tmrRefresh.Enabled = true;

            ClientSize = new Size(560, 420);
            Controls.Add(lvBandMap);
            Name = "frmBandMap";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Band Map";
            FormClosed += frmBandMap_FormClosed;
            ResumeLayout(false);
        }

        #endregion

        #region Spots

        /// <summary>
        /// Builds a signature of the current band plus each spot's call, frequency and status, and
        /// rebuilds the list only when it differs from the one last shown.
        /// </summary>
        private void RefreshSpots()
        {
            List<ListViewItem> items = new List<ListViewItem>();
            string band = Variables.currentBand;
            string now = band;
            // counterSpot is used as the last index, so entries 0 through counterSpot are read.
            for (int i = 0; i <= DXFiltering.counterSpot; i++)
            {
                // Added before the filters, so a change to a spot on another band or a hidden spot
                // also forces a rebuild.
                now += "|" + DXFiltering.Call[i] + DXFiltering.Frequency[i] + DXFiltering.Status[i];
                double freq;
                // Skips spots of other bands, spots whose frequency does not parse as a number,
                // and LoTW users marked "L" when HideLoTWUsers is set.
                if (DXFiltering.Band[i] != band || !double.TryParse(DXFiltering.Frequency[i], out freq)
                    || (DXFiltering.HideLoTWUsers && DXFiltering.LoTW[i] == "L"))
                {
                    continue;
                }
                ListViewItem item = new ListViewItem(new[] { DXFiltering.Frequency[i], DXFiltering.Call[i], DXFiltering.Mode[i], DXFiltering.Status[i], DXFiltering.QTH[i], DXFiltering.LoTW[i] });
                // The parsed frequency drives the sort: as text "7074" would follow "14074", as a
                // number it comes first.
                item.Tag = freq;
                string status = (DXFiltering.Status[i] ?? "").ToUpper();
                // The colours of the main spot list.
                if (status == "NEW!")
                {
                    item.ForeColor = Color.Red;
                }
                else if (status == "UNCONFIRMED!")
                {
                    item.ForeColor = Color.OrangeRed;
                }
                items.Add(item);
            }
            // The items are built on every tick but dropped here when nothing has changed.
            if (now == shown)
            {
                return;
            }
            shown = now;
            items.Sort((a, b) => ((double)a.Tag).CompareTo((double)b.Tag));
            lvBandMap.BeginUpdate();
            lvBandMap.Items.Clear();
            lvBandMap.Items.AddRange(items.ToArray());
            lvBandMap.EndUpdate();
            // The count is of the spots shown on this band, not of the whole table.
            Text = "Band Map - " + band + " (" + items.Count + ")";
        }

        #endregion

        #region Event Handlers

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            RefreshSpots();
        }

        private void lvBandMap_Click(object sender, EventArgs e)
        {
            if (lvBandMap.SelectedItems.Count == 0)
            {
                return;
            }
            ListViewItem item = lvBandMap.SelectedItems[0];
            // Sub-items follow the column order, so 1, 0 and 2 are the call, frequency and mode.
            DXFiltering.WorkSpot(txtCall, txtFrequency, cboBand, cboMode, item.SubItems[1].Text, item.SubItems[0].Text, item.SubItems[2].Text);
        }

        private void frmBandMap_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing the timer stops further ticks from rebuilding a list on a closed form.
            tmrRefresh.Dispose();
        }

        #endregion
    }
}
