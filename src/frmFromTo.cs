/*
 * frmFromTo: asks for a range of record numbers. The caller sets fStart and fEnd, and reads
 * them back as text after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFromTo : Form
    {
        public string fStart = "";
        public string fEnd = "";

        public frmFromTo()
        {
            throw new NotImplementedException();
        }
    }
}
