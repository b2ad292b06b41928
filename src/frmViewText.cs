/*
 * frmViewText: shows a block of text, e.g. the shortcut list (Ctrl+O). The only caller passes
 * false as the third argument.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmViewText : Form
    {
        #region Fields

        private TextBox txtView;
        private Button btnClose;

        #endregion

        /// <summary>
        /// wordWrap false keeps each line of text on one line, with a horizontal scroll bar.
        /// </summary>
        public frmViewText(string text, string title, bool wordWrap)
        {
            InitializeComponent();
            Text = title;
            txtView.WordWrap = wordWrap;
            // The horizontal bar is only needed when long lines are not wrapped.
            txtView.ScrollBars = wordWrap ? ScrollBars.Vertical : ScrollBars.Both;
            txtView.Text = text;
            // Caret at the start with nothing selected, so the view opens at the top with no text
            // highlighted.
            txtView.Select(0, 0);
        }

        #region Component Setup

        /// <summary>
        /// Enter and Esc both close the form through btnClose.
        /// </summary>
        private void InitializeComponent()
        {
            txtView = new TextBox();
            btnClose = new Button();
            SuspendLayout();

            txtView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtView.Font = new Font(FontFamily.GenericMonospace, 10F);
            txtView.Location = new Point(12, 12);
            txtView.Multiline = true;
            txtView.Name = "txtView";
            txtView.ReadOnly = true;
            txtView.Size = new Size(560, 500);
            txtView.TabIndex = 1;

            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(487, 522);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(85, 28);
            btnClose.TabIndex = 0;
            btnClose.Text = "&Close";

            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(584, 562);
            Controls.Add(txtView);
            Controls.Add(btnClose);
            MinimizeBox = false;
            Name = "frmViewText";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
