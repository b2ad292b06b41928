/*
 * frmUploadEQSL: eQSL.cc upload and download (Online Log menu). Sets eQSL.NeedToOpenLogFile
 * when the log must be reloaded.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmUploadEQSL : Form
    {
        public frmUploadEQSL()
        {
            throw new NotImplementedException();
        }
    }
}
