/*
 * frmFrequencyChange: types a frequency to tune the rig to (Ctrl+F, or at start when chosen).
 * Focus goes back to the given call field.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFrequencyChange : Form
    {
        public frmFrequencyChange(TextBox call)
        {
            throw new NotImplementedException();
        }
    }
}
