/*
 * frmHamcallInternetLookup: HamCall online callbook login and on/off (Callbook menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmHamcallInternetLookup : Form
    {
        public frmHamcallInternetLookup()
        {
            throw new NotImplementedException();
        }
    }
}
