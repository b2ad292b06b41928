/*
 * frmDisplayDecodes: the WSJT-X decode window. Clicking a decode fills the given entry fields.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmDisplayDecodes : Form
    {
        public frmDisplayDecodes(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent, TextBox grid)
        {
            throw new NotImplementedException();
        }
    }
}
