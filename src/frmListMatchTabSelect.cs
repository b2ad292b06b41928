/*
 * frmListMatchTabSelect: chooses the fields whose earlier matches are listed on tabbing out.
 * Each box stands for one Variables.ListPreviousMatchesOn...Tab setting (the Call field has
 * its own menu item); OK stores them, and the settings file keeps them on closing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmListMatchTabSelect : Form
    {
        #region Fields

        // The part of the setting's name between "ListPreviousMatchesOn" and "Tab", with the
        // caption shown for it.
        private static readonly string[,] Settings =
        {
            { "Country", "Country" }, { "State", "State" }, { "County", "County" }, { "TenTen", "10-10" },
            { "Grid", "Grid" }, { "Continent", "Continent" }, { "CQZone", "CQ Zone" }, { "ITUZone", "ITU Zone" },
            { "IARUZone", "IARU Zone" }, { "IOTA", "IOTA" }, { "Lighthouse", "Lighthouse" }, { "Prefix", "Prefix" },
            { "Other1", "Other 1" }, { "Other2", "Other 2" }, { "Other3", "Other 3" }, { "Other4", "Other 4" },
            { "Other5", "Other 5" }, { "Other6", "Other 6" }, { "Other7", "Other 7" }, { "Other8", "Other 8" }
        };

        /// <summary>
        /// There is one box per row of Settings, in the same order, so index i ties a box to its
        /// setting both when loading and on OK.
        /// </summary>
        private CheckBox[] boxes;
        private CheckBox chkNotOwnCountry;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmListMatchTabSelect()
        {
            InitializeComponent();
            for (int i = 0; i < boxes.Length; i++)
            {
                // Each built name must be a public static bool field on Variables. If one is
                // missing, GetField returns null and the call on it throws before the form opens.
                boxes[i].Checked = (bool)Setting(i).GetValue(null);
            }
            chkNotOwnCountry.Checked = Variables.ListPreviousMatchesNOTOwnCountry;
        }

        /// <summary>
        /// The field name is built from the first column of Settings. For example, row 6 gives
        /// ListPreviousMatchesOnCQZoneTab.
        /// </summary>
        private static FieldInfo Setting(int i)
        {
            return typeof(Variables).GetField("ListPreviousMatchesOn" + Settings[i, 0] + "Tab");
        }

        #region Component Setup

        /// <summary>
        /// The twenty boxes are laid out in two columns of ten, where i / 10 picks the column and i
        /// % 10 the row. For example, Other 2 at index 13 sits at x 182, y 90. The Other captions
        /// are replaced by the user's titles, read from fields such as UserOther1Title, whenever
        /// those titles are not empty.
        /// </summary>
        private void InitializeComponent()
        {
            boxes = new CheckBox[Settings.GetLength(0)];
            chkNotOwnCountry = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            for (int i = 0; i < boxes.Length; i++)
            {
                string caption = Settings[i, 1];
                // The Other fields show the titles the user gave them.
                if (caption.StartsWith("Other"))
                {
                    string title = (string)typeof(Variables).GetField("User" + Settings[i, 0] + "Title").GetValue(null);
                    if (title.Length > 0)
                    {
                        caption = title;
                    }
                }
                boxes[i] = new CheckBox();
                boxes[i].AutoSize = true;
                boxes[i].Location = new Point(12 + (i / 10) * 170, 12 + (i % 10) * 26);
                boxes[i].Name = "chk" + Settings[i, 0];
                boxes[i].TabIndex = i;
                boxes[i].Text = caption;
                Controls.Add(boxes[i]);
            }

            chkNotOwnCountry.AutoSize = true;
            chkNotOwnCountry.Location = new Point(12, 280);
            chkNotOwnCountry.Name = "chkNotOwnCountry";
            chkNotOwnCountry.TabIndex = 20;
            chkNotOwnCountry.Text = "Not for my own country";

            btnOK.Location = new Point(160, 312);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 21;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(255, 312);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 22;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(352, 352);
            Controls.Add(chkNotOwnCountry);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmListMatchTabSelect";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "List Matches When Tabbing From";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private void btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                // The values are written straight into the static Variables fields; Cancel skips
                // this loop, so the settings stay as they were loaded.
                Setting(i).SetValue(null, boxes[i].Checked);
            }
            Variables.ListPreviousMatchesNOTOwnCountry = chkNotOwnCountry.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
