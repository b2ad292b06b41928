/*
 * frmBulkEdit: changes one field in many records at once (Edit > Bulk Edit). The records are the
 * ones selected in the main list, which the menu handler puts in SearchList.Searchlist before
 * the form opens. OK writes the chosen field's new value into each of them, in the loaded log and
 * in the log file; Cancel changes nothing. The caller relists the log afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmBulkEdit : Form
    {
        #region Fields

        private Label lblSelected;
        private ComboBox cboField;
        private TextBox txtValue;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        /// <summary>
        /// The selection count is read only here, so SearchList.Searchlist must already hold the
        /// chosen records when the form is constructed; later changes to it do not update the
        /// label.
        /// </summary>
        public frmBulkEdit()
        {
            InitializeComponent();
            // Column 1 of each EditFields row is the caption, so combo index i is row i;
            // btnOK_Click passes that same index to frmEditContestSpecific.Field, which keeps the
            // list and the field lookup in step.
            for (int i = 0; i < frmEditContestSpecific.EditFields.GetLength(0); i++)
            {
                cboField.Items.Add(frmEditContestSpecific.EditFields[i, 1]);
            }
            lblSelected.Text = SearchList.Searchlist.Count.ToString() + " selected record(s) will be changed.";
        }

        #region Component Setup

        private void InitializeComponent()
        {
            Label lblField = new Label();
            Label lblValue = new Label();
            lblSelected = new Label();
            cboField = new ComboBox();
            txtValue = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblSelected.Location = new Point(12, 12);
            lblSelected.Name = "lblSelected";
            lblSelected.Size = new Size(370, 24);

            lblField.Location = new Point(12, 48);
            lblField.Size = new Size(100, 24);
            lblField.Text = "Field:";
            cboField.DropDownStyle = ComboBoxStyle.DropDownList;
            cboField.Location = new Point(120, 45);
            cboField.Name = "cboField";
            cboField.Size = new Size(262, 24);
            cboField.TabIndex = 0;

            lblValue.Location = new Point(12, 84);
            lblValue.Size = new Size(100, 24);
            lblValue.Text = "New value:";
            txtValue.Location = new Point(120, 81);
            txtValue.Name = "txtValue";
            txtValue.Size = new Size(262, 24);
            txtValue.TabIndex = 1;

            btnOK.Location = new Point(200, 122);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 2;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(297, 122);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(394, 162);
            Controls.Add(lblSelected);
            Controls.Add(lblField);
            Controls.Add(cboField);
            Controls.Add(lblValue);
            Controls.Add(txtValue);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmBulkEdit";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Bulk Edit";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected the dialog stays open and no DialogResult is set.
            if (SearchList.Searchlist.Count == 0)
            {
                MessageBox.Show("Please first select the QSOs you would like to change.  You can select multiple records by holding Shift or Ctrl", "Please Select Records", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // SelectedIndex is -1 until a field is picked; DropDownList style means no typed text
            // can stand in for a choice.
            if (cboField.SelectedIndex < 0)
            {
                MessageBox.Show("Please choose the field to change.", "Field", MessageBoxButtons.OK, MessageBoxIcon.Information);
                cboField.Focus();
                return;
            }

            try
            {
                // The chosen field is looked up once, and every selected record gets the same new
                // value.
                System.Reflection.FieldInfo field = frmEditContestSpecific.Field(cboField.SelectedIndex);
                // The text is trimmed, so a blank box writes an empty string into every selected
                // record.
                string value = txtValue.Text.Trim();
                foreach (VariablesSearchList selected in SearchList.Searchlist)
                {
                    // Each selection is matched to the loaded log by primary key; an entry with no
                    // matching record is skipped silently.
                    VariablesQSORecord r = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == selected.PrimaryKey; });
                    if (r != null)
                    {
                        // The in-memory record is changed first; then the file row with the same
                        // key is rewritten from it.
                        field.SetValue(r, value);
                        MainWorker.EditExistingRecord(MainWorker.userPathFile, r, r.fldPrimaryKey);
                    }
                }
            }
            catch (Exception ex)
            {
                // Records handled before the exception keep their new value and later ones are
                // untouched; the dialog still closes with OK below.
                MessageBox.Show(ex.Message, "Error During Bulk Edit", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
