/*
 * frmPrintQSLStrip: prints QSL card strips for the listed records.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintQSLStrip : Form
    {
        public frmPrintQSLStrip()
        {
            throw new NotImplementedException();
        }
    }
}
