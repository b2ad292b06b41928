/*
 * frmDXSpotsLarge: a separate, larger copy of the DX spot list (Ctrl+Shift+D, and at start with
 * ShowSeparateDXFormOnStart). It starts with the columns and spots of the main list and gets
 * each new spot through MainWorker.DXSpotForBigList. Clicking a spot fills the given entry
 * fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmDXSpotsLarge : Form
    {
        #region Fields

        private readonly TextBox txtCall;
        private readonly TextBox txtFrequency;
        private readonly ComboBox cboBand;
        private readonly ComboBox cboMode;
        private ListView lvSpots;

        #endregion

        public frmDXSpotsLarge(ListView spots, TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent)
        {
            txtCall = call;
            txtFrequency = frequency;
            cboBand = band;
            cboMode = mode;
            InitializeComponent();
            foreach (ColumnHeader c in spots.Columns)
            {
                lvSpots.Columns.Add(c.Text, c.Width, c.TextAlign);
            }
            foreach (ListViewItem item in spots.Items)
            {
                lvSpots.Items.Add(Copy(item));
            }
            lvSpots.BackColor = spots.BackColor;
            lvSpots.ForeColor = spots.ForeColor;
            lvSpots.Font = spots.Font;
            MainWorker.DXSpotForBigList += NewSpot;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lvSpots = new ListView();
            SuspendLayout();

            lvSpots.Dock = DockStyle.Fill;
            lvSpots.FullRowSelect = true;
            lvSpots.MultiSelect = false;
            lvSpots.Name = "lvSpots";
            lvSpots.View = View.Details;
            lvSpots.Click += lvSpots_Click;

            ClientSize = new Size(1200, 600);
            Controls.Add(lvSpots);
            Name = "frmDXSpotsLarge";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DX Spots";
            FormClosed += frmDXSpotsLarge_FormClosed;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        // Newest first and at most 100, as the main list.
        private void NewSpot(ListViewItem item)
        {
            lvSpots.Items.Insert(0, Copy(item));
            if (lvSpots.Items.Count > 100)
            {
                lvSpots.Items.RemoveAt(100);
            }
        }

        // A copy with the texts and colours of a main-list row. Under Mono a cloned row still
        // belongs to the main list's view and is not drawn in this one.
        private static ListViewItem Copy(ListViewItem item)
        {
            ListViewItem copy = new ListViewItem(item.Text);
            copy.UseItemStyleForSubItems = item.UseItemStyleForSubItems;
            for (int i = 1; i < item.SubItems.Count; i++)
            {
                copy.SubItems.Add(item.SubItems[i].Text, item.SubItems[i].ForeColor, item.SubItems[i].BackColor, item.SubItems[i].Font);
            }
            return copy;
        }

        private void lvSpots_Click(object sender, EventArgs e)
        {
            if (lvSpots.SelectedItems.Count == 0)
            {
                return;
            }
            // The columns of the main list: 1 call, 2 frequency, 5 mode.
            ListViewItem item = lvSpots.SelectedItems[0];
            DXFiltering.WorkSpot(txtCall, txtFrequency, cboBand, cboMode, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[5].Text);
        }

        private void frmDXSpotsLarge_FormClosed(object sender, FormClosedEventArgs e)
        {
            MainWorker.DXSpotForBigList -= NewSpot;
            DXFiltering.SeparateDXForm = null;
        }

        #endregion
    }
}
