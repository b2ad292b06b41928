/*
 * frmFind: asks for a call to search the log for. The caller fills textBox1 and reads call,
 * IncludePartials and Cancel after the dialog closes. Several calls may be typed, separated by
 * spaces; with partials, every logged call holding the text is found.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The caller reads the public fields after the dialog closes. call holds the typed text only
    /// when Find was pressed, and Cancel is true for every other way out.
    /// </summary>
    public class frmFind : Form
    {
        #region Fields

        public TextBox textBox1;
        public string call = "";
        public bool IncludePartials = false;
        public bool Cancel = false;

        private Label lblCall;
        private CheckBox chkPartials;
        private Button btnFind;
        private Button btnCancel;

        #endregion

        public frmFind()
        {
            InitializeComponent();
            // Field initializers have already run, so IncludePartials is false here and the check
            // box always opens unticked.
            chkPartials.Checked = IncludePartials;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            lblCall = new Label();
            textBox1 = new TextBox();
            chkPartials = new CheckBox();
            btnFind = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblCall.Location = new Point(12, 15);
            lblCall.Size = new Size(60, 20);
            lblCall.Text = "Call:";

            textBox1.CharacterCasing = CharacterCasing.Upper;
            textBox1.Location = new Point(80, 12);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(220, 20);
            textBox1.TabIndex = 0;

            chkPartials.AutoSize = true;
            chkPartials.Location = new Point(80, 42);
            chkPartials.Name = "chkPartials";
            chkPartials.TabIndex = 1;
            chkPartials.Text = "Include partial matches";

            btnFind.Location = new Point(120, 75);
            btnFind.Name = "btnFind";
            btnFind.Size = new Size(85, 28);
            btnFind.TabIndex = 2;
            btnFind.Text = "&Find";
            btnFind.Click += btnFind_Click;

            btnCancel.Location = new Point(215, 75);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "&Cancel";
            btnCancel.Click += btnCancel_Click;

            AcceptButton = btnFind;
            CancelButton = btnCancel;
            ClientSize = new Size(316, 115);
            Controls.Add(lblCall);
            Controls.Add(textBox1);
            Controls.Add(chkPartials);
            Controls.Add(btnFind);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmFind";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Find Call";
            FormClosing += frmFind_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void btnFind_Click(object sender, EventArgs e)
        {
            // The text is stored as typed, upper-cased by the box's CharacterCasing. Nothing is
            // trimmed or split here.
            call = textBox1.Text;
            IncludePartials = chkPartials.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closing without setting DialogResult to OK is what makes frmFind_FormClosing mark
            // the search as cancelled.
            Close();
        }

        private void frmFind_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any way out but Find (Cancel, Esc, the close box) runs no search.
            Cancel = DialogResult != DialogResult.OK;
        }

        #endregion
    }
}
