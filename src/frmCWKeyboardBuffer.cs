/*
 * frmCWKeyboardBuffer: a window whose typed text is sent as CW (Ctrl+K). Status goes to the
 * given dialogue label. Enter sends the line typed and empties the box; Esc stops the sending.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCWKeyboardBuffer : Form
    {
        #region Fields

        private readonly Label dialogue;
        private TextBox txtBuffer;

        #endregion

        public frmCWKeyboardBuffer(Label dialogue)
        {
            this.dialogue = dialogue;
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            txtBuffer = new TextBox();
            SuspendLayout();

            txtBuffer.CharacterCasing = CharacterCasing.Upper;
            txtBuffer.Dock = DockStyle.Fill;
            txtBuffer.Name = "txtBuffer";
            txtBuffer.KeyPress += txtBuffer_KeyPress;

            ClientSize = new Size(420, 24);
            Controls.Add(txtBuffer);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmCWKeyboardBuffer";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CW Keyboard Buffer (Enter sends, Esc stops)";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Event Handlers

        private void txtBuffer_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                if (txtBuffer.TextLength > 0)
                {
                    // The space keeps the next line apart from this one.
                    CW.SendBuffer(txtBuffer.Text + " ", dialogue);
                    txtBuffer.Text = "";
                }
            }
            else if (e.KeyChar == '\u001b')
            {
                e.Handled = true;
                CW.StopSendingNow();
                dialogue.Visible = false;
            }
        }

        #endregion
    }
}
