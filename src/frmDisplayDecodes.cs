/*
 * frmDisplayDecodes: the WSJT-X decode window (View > Digital Decodes). Lists the decodes
 * WSJTWorker receives, newest at the top, in the colors WSJTWorker gives them (dupe, watch list,
 * new country, state or grid). Clicking a decode fills the entry fields with the station's call,
 * the dial frequency, band and mode, its grid and the report to send.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// Holds references to the main window's entry controls and writes into them directly when a
    /// decode is clicked. It adds nothing to the log itself.
    /// </summary>
    public class frmDisplayDecodes : Form
    {
        #region Fields

        private readonly TextBox txtCall;
        private readonly TextBox txtFrequency;
        private readonly ComboBox cboBand;
        private readonly ComboBox cboMode;
        private readonly TextBox txtRSTSent;
        private readonly TextBox txtGrid;
        private ListView lvDecodes;

        // The list is kept to this many lines, the oldest dropped first.
        private const int MaximumDecodes = 500;

        #endregion

        public frmDisplayDecodes(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent, TextBox grid)
        {
            txtCall = call;
            txtFrequency = frequency;
            cboBand = band;
            cboMode = mode;
            txtRSTSent = rstSent;
            txtGrid = grid;
            InitializeComponent();
            // The handler is attached before the window handle exists, which is why it checks
            // IsHandleCreated. frmDisplayDecodes_FormClosed detaches it, because the static event
            // would otherwise keep calling this form after it closes.
            WSJTWorker.NewDecode += WSJTWorker_NewDecode;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lvDecodes = new ListView();
            SuspendLayout();

            lvDecodes.Dock = DockStyle.Fill;
            lvDecodes.FullRowSelect = true;
            lvDecodes.HideSelection = false;
            lvDecodes.MultiSelect = false;
            lvDecodes.Name = "lvDecodes";
            lvDecodes.View = View.Details;
            lvDecodes.Columns.Add("UTC", 70);
            lvDecodes.Columns.Add("dB", 45);
            lvDecodes.Columns.Add("DT", 45);
            lvDecodes.Columns.Add("Freq", 55);
            lvDecodes.Columns.Add("Message", 230);
            lvDecodes.Click += lvDecodes_Click;

            ClientSize = new Size(470, 400);
            Controls.Add(lvDecodes);
            Name = "frmDisplayDecodes";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Digital Decodes";
            FormClosed += frmDisplayDecodes_FormClosed;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        // Raised on WSJTWorker's listening thread.
        private void WSJTWorker_NewDecode(string time, int snr, double deltaTime, uint deltaFrequency, string message)
        {
            // Decodes that arrive before the handle exists are dropped, because BeginInvoke needs
            // a handle to post to the UI thread.
            if (!IsHandleCreated)
            {
                return;
            }
            // BeginInvoke queues the list update on the UI thread and returns at once, so the
            // listening thread never waits on the window.
            BeginInvoke(new Action(() =>
            {
                ListViewItem item = new ListViewItem(new[] { time, snr.ToString(), deltaTime.ToString("0.0", CultureInfo.CurrentCulture), deltaFrequency.ToString(), message });
                Color fore;
                Color back;
                // A decode gets colors only when DecodeColors returns true; otherwise it keeps the
                // list's default colors.
                if (WSJTWorker.DecodeColors(message, out fore, out back))
                {
                    item.ForeColor = fore;
                    item.BackColor = back;
                }
                // Inserting at index 0 puts the newest decode first. When the count reaches 501,
                // the item at index 500 (the oldest) is removed, so at most 500 lines remain.
                lvDecodes.Items.Insert(0, item);
                if (lvDecodes.Items.Count > MaximumDecodes)
                {
                    lvDecodes.Items.RemoveAt(MaximumDecodes);
                }
            }));
        }

        private void lvDecodes_Click(object sender, EventArgs e)
        {
            if (lvDecodes.SelectedItems.Count == 0)
            {
                return;
            }
            // MultiSelect is off, so the selection holds at most one item.
            ListViewItem item = lvDecodes.SelectedItems[0];
            // Sub-item 4 is the message text that WSJTWorker_NewDecode put in the fifth column.
            string message = item.SubItems[4].Text;
            txtCall.Text = WSJTWorker.CallOfDecode(message);
            // Frequency and band are set only when WSJTWorker has a dial frequency, and the band
            // is derived from that same string. Otherwise both fields keep what they had.
            if (WSJTWorker.DialFrequency.Length > 0)
            {
                txtFrequency.Text = WSJTWorker.DialFrequency;
                cboBand.Text = BandSectionStateLookup.BandFromFrequency(WSJTWorker.DialFrequency);
            }
            cboMode.Text = WSJTWorker.DialMode;
            // WSJT-X reports are signed two-digit dB values, as the decode's SNR.
            int snr;
            if (int.TryParse(item.SubItems[1].Text, out snr))
            {
                // The format "+00;-00" gives a sign and at least two digits: an SNR of 5 becomes
                // "+05" and -12 becomes "-12".
                txtRSTSent.Text = snr.ToString("+00;-00");
            }
            // The grid is written only when the decode holds one, so a grid already in the field
            // is not cleared.
            if (WSJTWorker.GridOfDecode(message).Length > 0)
            {
                txtGrid.Text = WSJTWorker.GridOfDecode(message);
            }
            // Focus returns to the call field so the contact can be finished from the keyboard.
            txtCall.Focus();
        }

        private void frmDisplayDecodes_FormClosed(object sender, FormClosedEventArgs e)
        {
            WSJTWorker.NewDecode -= WSJTWorker_NewDecode;
        }

        #endregion
    }
}
