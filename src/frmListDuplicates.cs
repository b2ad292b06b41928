/*
 * frmListDuplicates: chooses what makes two records possible duplicates. The caller reads the
 * four match flags and the time window (in minutes) after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmListDuplicates : Form
    {
        public bool call = false;
        public bool dateTime = false;
        public bool band = false;
        public bool mode = false;
        // Minutes; the caller turns it into seconds.
        public int timeWindow = 0;

        public frmListDuplicates()
        {
            throw new NotImplementedException();
        }
    }
}
