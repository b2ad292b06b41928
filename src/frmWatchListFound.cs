/*
 * frmWatchListFound: pops up when a call on the watch list is entered. Given the call, its
 * watch-list note, the call field and whether it came from the call field.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmWatchListFound : Form
    {
        public frmWatchListFound(string call, string description, TextBox callField, bool fromCallTab)
        {
            throw new NotImplementedException();
        }
    }
}
