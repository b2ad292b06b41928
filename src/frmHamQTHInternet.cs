/*
 * frmHamQTHInternet: HamQTH callbook login and on/off (Callbook menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmHamQTHInternet : Form
    {
        public frmHamQTHInternet()
        {
            throw new NotImplementedException();
        }
    }
}
