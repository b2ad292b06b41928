/*
 * frmCountryList: the country list with worked / confirmed status (Ctrl+L). Every country of
 * the country file with its prefix and continent, the contacts logged with it (Country field)
 * and how many of those are confirmed (QSL received), and the worked and confirmed totals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCountryList : Form
    {
        #region Fields

        private Label lblSummary;
        private ListView lvCountries;

        #endregion

        public frmCountryList()
        {
            InitializeComponent();
            FillList();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblSummary = new Label();
            lvCountries = AwardTally.NewList("Country", "Prefix", "Continent", "QSOs", "Confirmed");
            SuspendLayout();

            lblSummary.Dock = DockStyle.Top;
            lblSummary.Name = "lblSummary";
            lblSummary.Padding = new Padding(12, 0, 0, 0);
            lblSummary.Size = new Size(560, 30);
            lblSummary.TextAlign = ContentAlignment.MiddleLeft;

            lvCountries.Name = "lvCountries";
            lvCountries.Columns[0].Width = 220;

            ClientSize = new Size(560, 560);
            Controls.Add(lvCountries);
            Controls.Add(lblSummary);
            Name = "frmCountryList";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Country List";
            ResumeLayout(false);
        }

        #endregion

        private void FillList()
        {
            Dictionary<string, int[]> counts = AwardTally.Count(q => q.fldCountryWorked);
            // The first prefix row of each country gives its prefix and continent.
            Dictionary<string, int> firstRow = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = CountryList.countryCounter - 1; i > -1; i--)
            {
                firstRow[CountryList.countryName[i]] = i;
            }
            int worked = 0;
            int confirmed = 0;
            lvCountries.BeginUpdate();
            foreach (string name in CountryList.countryNameUnique)
            {
                int[] c;
                counts.TryGetValue(name.ToUpper(), out c);
                c = c ?? new int[2];
                if (c[0] > 0) { worked++; }
                if (c[1] > 0) { confirmed++; }
                int row = firstRow[name];
                lvCountries.Items.Add(new ListViewItem(new string[] { name, CountryList.countryPrefix[row], CountryList.countryContinent[row],
                    c[0] == 0 ? "" : c[0].ToString(), c[1] == 0 ? "" : c[1].ToString() }));
            }
            lvCountries.EndUpdate();
            lblSummary.Text = "Worked " + worked + " of " + CountryList.countryCounterUnique + ", confirmed " + confirmed;
        }
    }
}
