/*
 * frmPhone: the voice keyer setup: the recorded F-key messages (Ctrl+P).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPhone : Form
    {
        public frmPhone()
        {
            throw new NotImplementedException();
        }
    }
}
