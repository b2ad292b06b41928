/*
 * frmStatistics: contact counts by band, mode and more (Ctrl+T).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmStatistics : Form
    {
        public frmStatistics()
        {
            throw new NotImplementedException();
        }
    }
}
