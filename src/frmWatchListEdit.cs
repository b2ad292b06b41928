/*
 * frmWatchListEdit: edits the watch list of calls and their notes (Tools menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmWatchListEdit : Form
    {
        public frmWatchListEdit()
        {
            throw new NotImplementedException();
        }
    }
}
