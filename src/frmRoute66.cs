/*
 * frmRoute66: a special-event station tracker (Route 66, 13 Colonies). It reads the stations
 * from the given file and the call field.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmRoute66 : Form
    {
        public frmRoute66(TextBox call, string title, string configFile)
        {
            throw new NotImplementedException();
        }
    }
}
