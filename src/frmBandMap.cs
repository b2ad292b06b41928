/*
 * frmBandMap: the band map of DX spots. Clicking a spot fills the given entry fields.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmBandMap : Form
    {
        public frmBandMap(TextBox call, TextBox frequency, TextBox date, TextBox timeOn, ComboBox band, ComboBox mode, TextBox name, TextBox comments, ComboBox state, ComboBox county, TextBox rstReceived, TextBox rstSent)
        {
            throw new NotImplementedException();
        }
    }
}
