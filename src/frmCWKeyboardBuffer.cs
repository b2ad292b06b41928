/*
 * frmCWKeyboardBuffer: a window whose typed text is sent as CW (Ctrl+K). Status goes to the
 * given dialogue label.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCWKeyboardBuffer : Form
    {
        public frmCWKeyboardBuffer(Label dialogue)
        {
            throw new NotImplementedException();
        }
    }
}
