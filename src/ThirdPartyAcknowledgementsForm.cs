/*
 * ThirdPartyAcknowledgementsForm: lists the third-party components the program uses (Help menu).
 * The constructor opens the window on the given owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class ThirdPartyAcknowledgementsForm : Form
    {
        /// <summary>
        /// Building the form and calling Show(owner) both happen in the constructor, so
        /// constructing the form is enough to open it. Show leaves it modeless, so the owner stays
        /// usable while it is open, and as an owned form it stays in front of its owner and closes
        /// with it.
        /// </summary>
        public ThirdPartyAcknowledgementsForm(Form owner)
        {
            // The text box fills the whole client area and is read-only and multi-line, so its
            // text can be selected and copied but not edited; the vertical scroll bar covers text
            // longer than the 520 by 320 client area.
            TextBox txtAcknowledgements = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                Name = "txtAcknowledgements",
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Text = "FENVIDEX's Amateur Contact Log " + Constants.ProgramVersion + " uses these components, with thanks to their authors:\r\n\r\n" +
                    "Newtonsoft.Json (Json.NET), by James Newton-King. MIT License.\r\n\r\n" +
                    "NAudio, by Mark Heath and contributors. MIT License.\r\n\r\n" +
                    "OmniRig, the rig control server by Alex Shovkoplyas, VE3NEA.\r\n\r\n" +
                    "The DXCC country and prefix list, derived from the country files by Jim Reisert, AD1C. MIT License.\r\n\r\n" +
                    "CefSharp, the embedded Chromium browser. BSD License."
            };
            Controls.Add(txtAcknowledgements);
            ClientSize = new Size(520, 320);
            Name = "ThirdPartyAcknowledgementsForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Third Party Acknowledgements";
            Show(owner);
        }
    }
}
