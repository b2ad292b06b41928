/*
 * frmAwards1: the states / counties / countries / other award tracker (Statistics menu). It
 * is given the state names that the State field offers.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmAwards1 : Form
    {
        public frmAwards1(string[] stateNames)
        {
            throw new NotImplementedException();
        }
    }
}
