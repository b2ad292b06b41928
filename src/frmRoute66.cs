/*
 * frmRoute66: a special-event station tracker (Route 66, 13 Colonies). It reads the stations
 * from the given file and the call field. The file holds one station a line, "CALL" or
 * "CALL,where". Each station is listed with the contacts, bands and confirmed contacts the
 * log holds for it; the call being typed is looked up as it changes, which also refreshes the
 * list after each contact is logged and the field cleared. Closing the window lets the menu
 * open a tracker again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmRoute66 : Form
    {
        #region Fields

        private readonly TextBox txtCall;
        private readonly List<string[]> stations = new List<string[]>();
        private Label lblStatus;
        private ListView lvStations;

        #endregion

        public frmRoute66(TextBox call, string title, string configFile)
        {
            txtCall = call;
            InitializeComponent();
            Text = title;
            try
            {
                foreach (string line in FileFunctions.ReadAsciiFile(configFile, true))
                {
                    string[] f = line.Split(new char[] { ',' }, 2);
                    stations.Add(new string[] { f[0].Trim().ToUpper(), f.Length > 1 ? f[1].Trim() : "" });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to read the station list." + "\r\n\r\n" + ex.Message + "\r\n\r\n" + configFile, "Error Loading File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            txtCall.TextChanged += txtCall_TextChanged;
            RefreshList();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblStatus = new Label();
            lvStations = AwardTally.NewList("Station", "Where", "QSOs", "Bands", "Confirmed");
            SuspendLayout();

            lblStatus.Dock = DockStyle.Top;
            lblStatus.Font = new Font(Font, FontStyle.Bold);
            lblStatus.Name = "lblStatus";
            lblStatus.Padding = new Padding(12, 0, 0, 0);
            lblStatus.Size = new Size(520, 30);
            lblStatus.TextAlign = ContentAlignment.MiddleLeft;

            lvStations.HideSelection = false;
            lvStations.Name = "lvStations";
            lvStations.Columns[1].Width = 160;

            ClientSize = new Size(520, 420);
            Controls.Add(lvStations);
            Controls.Add(lblStatus);
            Name = "frmRoute66";
            StartPosition = FormStartPosition.CenterScreen;
            FormClosed += frmRoute66_FormClosed;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void txtCall_TextChanged(object sender, EventArgs e)
        {
            RefreshList();
        }

        private void frmRoute66_FormClosed(object sender, FormClosedEventArgs e)
        {
            txtCall.TextChanged -= txtCall_TextChanged;
            MainWorker.DisplayingRoute66 = false;
        }

        #endregion

        private void RefreshList()
        {
            string typed = txtCall.Text.Trim().ToUpper();
            int worked = 0;
            lblStatus.Text = "";
            lvStations.BeginUpdate();
            lvStations.Items.Clear();
            foreach (string[] station in stations)
            {
                List<VariablesQSORecord> qsos = QSOList.QSOlist.FindAll(q => q.fldCall.ToUpper() == station[0]);
                int confirmed = qsos.Count(q => q.fldQSLR == "Y");
                string bands = string.Join(" ", qsos.Select(q => q.fldBand).Distinct().OrderBy(b => b));
                ListViewItem item = new ListViewItem(new string[] { station[0], station[1], qsos.Count == 0 ? "" : qsos.Count.ToString(), bands, confirmed == 0 ? "" : confirmed.ToString() });
                if (qsos.Count > 0)
                {
                    worked++;
                }
                lvStations.Items.Add(item);
                // The station being typed is marked in the list and its status shown on top.
                if (station[0] == typed)
                {
                    item.Selected = true;
                    lblStatus.Text = typed + (qsos.Count == 0 ? ": New! not worked yet" : ": worked on " + bands + (confirmed > 0 ? ", confirmed" : ""));
                }
            }
            lvStations.EndUpdate();
            if (lblStatus.Text.Length == 0)
            {
                lblStatus.Text = "Worked " + worked + " of " + stations.Count + " stations";
            }
        }
    }
}
