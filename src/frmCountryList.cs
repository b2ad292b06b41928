/*
 * frmCountryList: the country list with worked / confirmed status (Ctrl+L).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCountryList : Form
    {
        public frmCountryList()
        {
            throw new NotImplementedException();
        }
    }
}
