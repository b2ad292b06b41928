/*
 * frmVoiceNavigation: the spoken navigation options (Settings menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmVoiceNavigation : Form
    {
        public frmVoiceNavigation()
        {
            throw new NotImplementedException();
        }
    }
}
