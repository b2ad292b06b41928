/*
 * frmPrintAddress: prints address labels for the listed records.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintAddress : Form
    {
        public frmPrintAddress()
        {
            throw new NotImplementedException();
        }
    }
}
