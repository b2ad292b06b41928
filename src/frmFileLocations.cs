/*
 * frmFileLocations: shows where the log, settings and backups are kept (Help menu).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmFileLocations : Form
    {
        public frmFileLocations()
        {
            throw new NotImplementedException();
        }
    }
}
