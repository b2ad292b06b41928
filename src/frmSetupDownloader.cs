/*
 * frmSetupDownloader: offers the newer program version named in the program list, and
 * downloads and checks it.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmSetupDownloader : Form
    {
        public frmSetupDownloader(string version, string fileName, string size, string md5)
        {
            throw new NotImplementedException();
        }
    }
}
