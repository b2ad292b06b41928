/*
 * frmFromTo: asks for a range of record numbers. The caller sets fStart and fEnd, and reads
 * them back as text after the dialog closes. OK hands back what was typed; Cancel hands back
 * empty text, which the caller does not take as a number, so the list stays as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFromTo : Form
    {
        #region Fields

        /// <summary>
        /// The caller must set fStart and fEnd before ShowDialog, because the Load handler copies
        /// them into the boxes. After the dialog closes they hold either the trimmed entries or
        /// empty text.
        /// </summary>
        public string fStart = "";
        public string fEnd = "";

        private Label lblFrom;
        private TextBox txtFrom;
        private Label lblTo;
        private TextBox txtTo;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public frmFromTo()
        {
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblFrom = new Label();
            txtFrom = new TextBox();
            lblTo = new Label();
            txtTo = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblFrom.Location = new Point(12, 15);
            lblFrom.Size = new Size(110, 20);
            lblFrom.Text = "From record:";

            txtFrom.Location = new Point(130, 12);
            txtFrom.Name = "txtFrom";
            txtFrom.Size = new Size(100, 20);
            txtFrom.TabIndex = 0;

            lblTo.Location = new Point(12, 45);
            lblTo.Size = new Size(110, 20);
            lblTo.Text = "To record:";

            txtTo.Location = new Point(130, 42);
            txtTo.Name = "txtTo";
            txtTo.Size = new Size(100, 20);
            txtTo.TabIndex = 1;

            btnOK.Location = new Point(50, 80);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 28);
            btnOK.TabIndex = 2;
            btnOK.Text = "&OK";
            btnOK.Click += btnOK_Click;

            btnCancel.Location = new Point(145, 80);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "&Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(246, 120);
            Controls.Add(lblFrom);
            Controls.Add(txtFrom);
            Controls.Add(lblTo);
            Controls.Add(txtTo);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmFromTo";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "List Records From / To";
            Load += frmFromTo_Load;
            FormClosing += frmFromTo_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Load runs when the dialog is first shown, so a value assigned to fStart or fEnd after
        /// that point never reaches the boxes.
        /// </summary>
        private void frmFromTo_Load(object sender, EventArgs e)
        {
            txtFrom.Text = fStart;
            txtTo.Text = fEnd;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // OK has to be set before Close, because the FormClosing handler keeps the typed text
            // only for an OK result; Cancel, Esc and the close box all leave a different result.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void frmFromTo_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Esc and the close box all hand back empty text.
            fStart = DialogResult == DialogResult.OK ? txtFrom.Text.Trim() : "";
            fEnd = DialogResult == DialogResult.OK ? txtTo.Text.Trim() : "";
        }

        #endregion
    }
}
