/*
 * frmQRZImage: shows the QRZ picture of a looked-up call, with a link to its biography page
 * (the link is left out when "XML data only" is chosen in the QRZ form). The caller sets the
 * call and the two addresses before Show. Its place and size are kept in frmQRZImage.xml.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmQRZImage : Form
    {
        /// <summary>
        /// The three fields are only read in the Load handler, so later changes are not shown.
        /// </summary>
        public string CallSign = "";
        public string URLBio = "";
        public string URLImage = "";

        #region Fields

        private PictureBox picImage;
        private LinkLabel lnkBio;

        #endregion

        /// <summary>
        /// Setting Owner keeps the picture window with the form that opened it, above it and
        /// minimized along with it.
        /// </summary>
        public frmQRZImage(Form owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            picImage = new PictureBox();
            lnkBio = new LinkLabel();
            SuspendLayout();

            picImage.Dock = DockStyle.Fill;
            picImage.Name = "picImage";
            picImage.SizeMode = PictureBoxSizeMode.Zoom;

            lnkBio.Dock = DockStyle.Bottom;
            lnkBio.Name = "lnkBio";
            lnkBio.Size = new Size(320, 24);
            lnkBio.TextAlign = ContentAlignment.MiddleCenter;
            lnkBio.LinkClicked += lnkBio_LinkClicked;

            ClientSize = new Size(320, 264);
            Controls.Add(picImage);
            Controls.Add(lnkBio);
            Name = "frmQRZImage";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "QRZ";
            Load += frmQRZImage_Load;
            FormClosing += frmQRZImage_FormClosing;
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void frmQRZImage_Load(object sender, EventArgs e)
        {
            // Reads the saved place and size from the file named after the form, the same file
            // FormClosing writes.
            FormResize.OpenFormLocationAndSize(this, MainWorker.userPathSettings + "\\" + Name + ".xml", false, true, false, false, 1);
            Text = "QRZ: " + CallSign;
            lnkBio.Text = CallSign + " biography page";
            // An address shorter than two characters counts as none and hides the link, as does
            // the XML-only setting.
            lnkBio.Visible = URLBio.Length > 1 && !QRZInternet.XMLOnlyForFrmQRZImage;
            if (URLImage.Length > 1)
            {
                // WebData reports a failed download itself; the window then shows the link alone.
                byte[] picture = WebData.GetWebDataBytes(URLImage, "ISO-8859-1", true);
                // With no bytes the picture box stays empty and only the link is shown.
                if (picture != null)
                {
                    try
                    {
                        // Bytes that are not a readable image throw here; the message and the
                        // address are shown, and the window stays open with the link alone.
                        picImage.Image = Image.FromStream(new MemoryStream(picture));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\r\n\r\n" + URLImage, "Unable To Show the Picture", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        private void lnkBio_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The biography address is handed to the shell to open; a failure is reported
                // together with the address.
                Process.Start(URLBio);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n\r\n" + URLBio, "Unable To Open the Biography Page", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void frmQRZImage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Written on every close, so the next Load reopens the window where it was left.
            FormResize.SaveFormLocationAndSize(this, MainWorker.userPathSettings + "\\" + Name + ".xml", false);
        }

        #endregion
    }
}
