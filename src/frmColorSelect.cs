/*
 * frmColorSelect: colours and fonts of the main form (Settings > Appearance).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmColorSelect : Form
    {
        public frmColorSelect()
        {
            throw new NotImplementedException();
        }
    }
}
