/*
 * frmLoTW: ARRL Logbook of The World upload and download (Online Log menu). Sets
 * LoTW.NeedToOpenLogFile when the log must be reloaded.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmLoTW : Form
    {
        public frmLoTW()
        {
            throw new NotImplementedException();
        }
    }
}
