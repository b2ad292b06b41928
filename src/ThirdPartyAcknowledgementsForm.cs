/*
 * ThirdPartyAcknowledgementsForm: lists the third-party components the program uses (Help menu).
 * The constructor opens the window on the given owner.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class ThirdPartyAcknowledgementsForm : Form
    {
        public ThirdPartyAcknowledgementsForm(Form owner)
        {
            throw new NotImplementedException();
        }
    }
}
