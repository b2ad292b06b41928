/*
 * frmAwards1: the states / counties / countries / other award tracker (Statistics menu). It
 * is given the state names that the State field offers. The award chosen lists each state,
 * county (countie.txt), country (the country file) or Other field value the log holds, with
 * its contacts and confirmed contacts, and the worked and confirmed totals.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmAwards1 : Form
    {
        #region Fields

        private readonly string[] states;
        private Panel pnlTop;
        private ComboBox cboAward;
        private Label lblSummary;
        private ListView lvAward;

        #endregion

        public frmAwards1(string[] stateNames)
        {
            states = stateNames;
            InitializeComponent();
            cboAward.Items.AddRange(new object[] { "States", "Counties", "Countries" });
            cboAward.Items.AddRange(new object[] { Variables.UserOther1Title, Variables.UserOther2Title, Variables.UserOther3Title, Variables.UserOther4Title,
                Variables.UserOther5Title, Variables.UserOther6Title, Variables.UserOther7Title, Variables.UserOther8Title });
            cboAward.SelectedIndex = 0;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            pnlTop = new Panel();
            cboAward = new ComboBox();
            lblSummary = new Label();
            lvAward = AwardTally.NewList("Award", "QSOs", "Confirmed");
            SuspendLayout();

            cboAward.DropDownStyle = ComboBoxStyle.DropDownList;
            cboAward.Location = new Point(12, 10);
            cboAward.Name = "cboAward";
            cboAward.Size = new Size(160, 21);
            cboAward.SelectedIndexChanged += cboAward_SelectedIndexChanged;

            lblSummary.Location = new Point(185, 13);
            lblSummary.Name = "lblSummary";
            lblSummary.Size = new Size(300, 20);

            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 42;
            pnlTop.Controls.Add(cboAward);
            pnlTop.Controls.Add(lblSummary);

            lvAward.Name = "lvAward";
            lvAward.Columns[0].Width = 220;

            ClientSize = new Size(500, 500);
            Controls.Add(lvAward);
            Controls.Add(pnlTop);
            Name = "frmAwards1";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Awards: States, Counties, Countries, Other";
            ResumeLayout(false);
        }

        #endregion

        private void cboAward_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = cboAward.SelectedIndex;
            if (i == 0)
            {
                lvAward.Columns[0].Text = "State";
                lblSummary.Text = AwardTally.Fill(lvAward, states, q => q.fldState);
            }
            else if (i == 1)
            {
                // A county counts inside its state, as "AZ APACHE".
                lvAward.Columns[0].Text = "County";
                string[] counties = Enumerable.Range(0, CountyList.countyCounter).Select(k => CountyList.CState[k] + " " + CountyList.CCounty[k]).ToArray();
                lblSummary.Text = AwardTally.Fill(lvAward, counties, q => q.fldState + " " + q.fldCountyR);
            }
            else if (i == 2)
            {
                lvAward.Columns[0].Text = "Country";
                lblSummary.Text = AwardTally.Fill(lvAward, CountryList.countryNameUnique, q => q.fldCountryWorked);
            }
            else
            {
                // The Other fields have no fixed list: the values logged are the award.
                lvAward.Columns[0].Text = cboAward.Text;
                string field = "fldOther" + (i - 2);
                lblSummary.Text = AwardTally.Fill(lvAward, null, q => (string)typeof(VariablesQSORecord).GetField(field).GetValue(q));
            }
        }
    }
}
