/*
 * frmCabrillo: writes the log as a Cabrillo contest file (Files menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCabrillo : Form
    {
        public frmCabrillo()
        {
            throw new NotImplementedException();
        }
    }
}
