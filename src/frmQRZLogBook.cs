/*
 * frmQRZLogBook: QRZ Logbook upload (Online Log menu). Sets QRZ.NeedToOpenLogFile when the
 * log must be reloaded.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmQRZLogBook : Form
    {
        public frmQRZLogBook()
        {
            throw new NotImplementedException();
        }
    }
}
