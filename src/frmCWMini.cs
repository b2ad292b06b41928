/*
 * frmCWMini: the small CW message button bar (Ctrl+Shift+W, or at start when chosen). It
 * reads the call field and reports in the given dialogue label.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCWMini : Form
    {
        public frmCWMini(TextBox call, Label dialogue)
        {
            throw new NotImplementedException();
        }
    }
}
