/*
 * frmNotesList: the notes list of calls and frequencies (Ctrl+H).
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmNotesList : Form
    {
        public frmNotesList()
        {
            throw new NotImplementedException();
        }
    }
}
