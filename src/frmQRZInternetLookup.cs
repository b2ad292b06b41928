/*
 * frmQRZInternetLookup: QRZ.com callbook login and on/off (Callbook menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmQRZInternetLookup : Form
    {
        public frmQRZInternetLookup()
        {
            throw new NotImplementedException();
        }
    }
}
