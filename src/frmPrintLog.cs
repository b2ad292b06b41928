/*
 * frmPrintLog: prints the listed records.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintLog : Form
    {
        public frmPrintLog()
        {
            throw new NotImplementedException();
        }
    }
}
