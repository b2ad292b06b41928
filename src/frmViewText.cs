/*
 * frmViewText: shows a block of text, e.g. the shortcut list (Ctrl+O). The only caller passes
 * false as the third argument.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmViewText : Form
    {
        public frmViewText(string text, string title, bool wordWrap)
        {
            throw new NotImplementedException();
        }
    }
}
