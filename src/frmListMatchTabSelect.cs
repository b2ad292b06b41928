/*
 * frmListMatchTabSelect: chooses the fields whose earlier matches are listed on tabbing out.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmListMatchTabSelect : Form
    {
        public frmListMatchTabSelect()
        {
            throw new NotImplementedException();
        }
    }
}
