/*
 * frmFind: asks for a call to search the log for. The caller fills textBox1 and reads call,
 * IncludePartials and Cancel after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFind : Form
    {
        public TextBox textBox1;
        public string call = "";
        public bool IncludePartials = false;
        public bool Cancel = false;

        public frmFind()
        {
            throw new NotImplementedException();
        }
    }
}
