/*
 * frmFrequencyPrivileges: the band plan for the licence class chosen (Ctrl+I).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFrequencyPrivileges : Form
    {
        public frmFrequencyPrivileges()
        {
            throw new NotImplementedException();
        }
    }
}
