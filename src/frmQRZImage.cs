/*
 * frmQRZImage: shows the QRZ biography page and picture of a looked-up call. The caller sets
 * the call and the two addresses before Show.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmQRZImage : Form
    {
        public string CallSign = "";
        public string URLBio = "";
        public string URLImage = "";

        public frmQRZImage(Form owner)
        {
            throw new NotImplementedException();
        }
    }
}
