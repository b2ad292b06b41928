/*
 * frmCW: the CW keyer setup: port, keying option, speed and F-key messages (Ctrl+W).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmCW : Form
    {
        public frmCW()
        {
            throw new NotImplementedException();
        }
    }
}
