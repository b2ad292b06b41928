/*
 * frmBulkEdit: changes one field in many records at once (Edit > Bulk Edit).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmBulkEdit : Form
    {
        public frmBulkEdit()
        {
            throw new NotImplementedException();
        }
    }
}
