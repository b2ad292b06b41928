/*
 * frmDXSpotsLarge: a separate, larger copy of the DX spot list. Clicking a spot fills the
 * given entry fields.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmDXSpotsLarge : Form
    {
        public frmDXSpotsLarge(ListView spots, TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent)
        {
            throw new NotImplementedException();
        }
    }
}
