/*
 * frmBackupOptions: the backup options dialog (Files menu, Ctrl+B).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmBackupOptions : Form
    {
        public frmBackupOptions()
        {
            throw new NotImplementedException();
        }
    }
}
