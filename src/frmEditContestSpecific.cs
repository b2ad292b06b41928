/*
 * frmEditContestSpecific: edits one logged contact, found by its primary key (the Edit button, or
 * a right-click on a row of the main list). Every text field of the record is shown under the
 * caption of its main list column. OK writes the record in the loaded log and, unless this is a
 * TCP network client, in the log file; Cancel leaves both as they were. The caller refreshes the
 * list row and sends the record to the network from the loaded log afterwards.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmEditContestSpecific : Form
    {
        #region Fields

        /// <summary>
        /// The record's text fields and their captions, in the main list's column order; Bulk
        /// Edit offers the same fields.
        /// </summary>
        internal static readonly string[,] EditFields =
        {
            { "fldCall", "Call" }, { "fldDateStr", "Date" }, { "fldTimeOnStr", "Time On" }, { "fldTimeOffStr", "Time Off" },
            { "fldBand", "Band" }, { "fldMode", "Mode" }, { "fldModeContest", "Mode Tst" }, { "fldFrequency", "Frequency" },
            { "fldRstS", "RST Sent" }, { "fldRstR", "RST Rec" }, { "fldNameR", "Name" }, { "fldNameS", "Name S" },
            { "fldAge", "Age" }, { "fldARCI", "ARCI" }, { "fldCategory", "Category" }, { "fldCheck", "Check" },
            { "fldClass", "Class" }, { "fldComments", "Comments" }, { "fldComputerName", "PC Name" }, { "fldContestID", "Contest ID" },
            { "fldContinent", "Cont" }, { "fldCountryDXCC", "DXCC" }, { "fldCountryWorked", "Country" }, { "fldCountyR", "County" },
            { "fldCountyS", "County S" }, { "fldCQZone", "CQz" }, { "fldFists", "Fists" }, { "fldGridR", "Grid" },
            { "fldGridS", "Grid S" }, { "fldIARUZone", "IARUz" }, { "fldInitials", "Initials" }, { "fldIOTA", "IOTA" },
            { "fldITUZone", "ITUz" }, { "fldLightHouse", "Lighthouse" }, { "fldOperator", "Operator" }, { "fldOther1", "Other" },
            { "fldOther2", "Other 2" }, { "fldOther3", "Other 3" }, { "fldOther4", "Other 4" }, { "fldOther5", "Other 5" },
            { "fldOther6", "Other 6" }, { "fldOther7", "Other 7" }, { "fldOther8", "Other 8" }, { "fldPower", "Power" },
            { "fldPrecedence", "Prec" }, { "fldPrefix", "Pfx" }, { "fldPropMode", "Prop Mode" }, { "fldQSLConfByR", "R Conf By" },
            { "fldQSLConfByS", "S Conf By" }, { "fldQSLR", "QSL R" }, { "fldQSLS", "QSL S" }, { "fldQTHGroup", "QTH Grp" },
            { "fldSatName", "Sat Name" }, { "fldSection", "Sec" }, { "fldSerialNoR", "# R" }, { "fldSerialNoS", "# S" },
            { "fldSPC", "St Snt" }, { "fldSPCNum", "SPC#" }, { "fldState", "ST" }, { "fldStation", "Station" },
            { "fldTenTen", "Ten Ten" }, { "fldTransmitterID", "Tx ID" }
        };

        private readonly int primaryKey;
        private readonly VariablesQSORecord record;
        private TableLayoutPanel tblFields;
        private TextBox[] boxes;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmEditContestSpecific(int primaryKey)
        {
            this.primaryKey = primaryKey;
            record = QSOList.QSOlist.Find(delegate(VariablesQSORecord c) { return c.fldPrimaryKey == primaryKey; });
            InitializeComponent();
            Text = "Edit Record " + primaryKey.ToString();
            if (record != null)
            {
                for (int i = 0; i < boxes.Length; i++)
                {
                    boxes[i].Text = (string)Field(i).GetValue(record);
                }
            }
        }

        /// <summary>
        /// The record field behind row i of EditFields.
        /// </summary>
        internal static FieldInfo Field(int i)
        {
            return typeof(VariablesQSORecord).GetField(EditFields[i, 0]);
        }

        #region Component Setup

        private void InitializeComponent()
        {
            tblFields = new TableLayoutPanel();
            boxes = new TextBox[EditFields.GetLength(0)];
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            // Three caption and box pairs to a row keep all the fields on one screen.
            tblFields.ColumnCount = 6;
            for (int c = 0; c < 3; c++)
            {
                tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
                tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            }
            tblFields.Location = new Point(12, 12);
            tblFields.Name = "tblFields";
            tblFields.RowCount = (boxes.Length + 2) / 3;
            tblFields.Size = new Size(900, tblFields.RowCount * 28);
            for (int i = 0; i < boxes.Length; i++)
            {
                if (i % 3 == 0)
                {
                    tblFields.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
                }
                Label caption = new Label();
                caption.Text = EditFields[i, 1] + ":";
                caption.Dock = DockStyle.Fill;
                caption.TextAlign = ContentAlignment.MiddleLeft;
                boxes[i] = new TextBox();
                // The box is named after its field without the "fld", e.g. txtNameR.
                boxes[i].Name = "txt" + EditFields[i, 0].Substring(3);
                boxes[i].Dock = DockStyle.Fill;
                boxes[i].TabIndex = i;
                tblFields.Controls.Add(caption, (i % 3) * 2, i / 3);
                tblFields.Controls.Add(boxes[i], (i % 3) * 2 + 1, i / 3);
            }
            boxes[0].CharacterCasing = CharacterCasing.Upper;

            int buttonTop = tblFields.Bottom + 12;
            btnOK.Location = new Point(730, buttonTop);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = boxes.Length;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(827, buttonTop);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = boxes.Length + 1;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(924, buttonTop + 40);
            Controls.Add(tblFields);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmEditContestSpecific";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The list can be older than the log (another client deleted the record meanwhile).
            if (record == null)
            {
                MessageBox.Show("Record " + primaryKey.ToString() + " is no longer in the log.", "Record Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < boxes.Length; i++)
                {
                    Field(i).SetValue(record, boxes[i].Text.Trim());
                }

                // A TCP client has no file of its own: the caller sends the edit to the server.
                if (!(NetworkLogging.TCPNetworkLogging && NetworkLogging.TCPNetworkClient))
                {
                    MainWorker.EditExistingRecord(MainWorker.userPathFile, record, primaryKey);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving record " + primaryKey.ToString() + ".\r\n\r\n" + ex.Message, "Error Saving Record", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
