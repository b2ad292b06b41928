/*
 * frmEditContestSpecific: edits one logged contact, found by its primary key.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmEditContestSpecific : Form
    {
        public frmEditContestSpecific(int primaryKey)
        {
            throw new NotImplementedException();
        }
    }
}
