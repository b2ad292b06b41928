/*
 * frmAwards2: the grid square award tracker (Statistics menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmAwards2 : Form
    {
        public frmAwards2()
        {
            throw new NotImplementedException();
        }
    }
}
