/*
 * frmPrintQSLStrip: prints QSL card strips for the listed records, one strip a contact, to be cut
 * and pasted on cards: the call, date, time, band, mode and RST in boxes, and under them the
 * comment the user enters (e.g. "TNX QSO 73").
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintQSLStrip : PrintFormBase
    {
        #region Fields

        private TextBox txtComment;

        /// <summary>
        /// The six headings, the six box widths and the six values built in DrawPage pair up by
        /// index, so all three must keep the same length and order; the boxes add up to 367 points
        /// across, about 5.1 inches.
        /// </summary>
        private static readonly string[] headings = { "To Radio", "Date", "UTC", "Band", "Mode", "RST" };
        // Box widths in points.
        private static readonly int[] widths = { 94, 72, 50, 50, 58, 43 };
        /// <summary>
        /// Distance from one strip's top to the next: two lines of boxes, a 6-point gap, then the
        /// comment line. A strip is started only if all 79 points fit above the bottom of the page.
        /// </summary>
        private const int StripHeight = 79;

        #endregion

        public frmPrintQSLStrip()
        {
            InitializeComponent();
            // Shows the comment stored by the last print; StoreOptions writes it back trimmed.
            txtComment.Text = PrinterVariables.Comment;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            InitializeCommon("Print QSL Strips", 30);
            txtComment = new TextBox { Name = "txtComment", Location = new Point(90, 0), Size = new Size(330, 26), TabIndex = 1 };
            pnlOptions.Controls.Add(new Label { Text = "Comment:", Location = new Point(0, 3), AutoSize = true });
            pnlOptions.Controls.Add(txtComment);
            Name = "frmPrintQSLStrip";
        }

        #endregion

        #region Printing

        protected override void StoreOptions()
        {
            // DrawPage prints this stored value, not the text box, on every strip.
            PrinterVariables.Comment = txtComment.Text.Trim();
        }

        /// <summary>
        /// Returns the index of the first record not yet printed. For example, with 720 points of
        /// page height, strips start at 0, 79, … 632; 632 + 79 = 711 fits, the next would end at
        /// 790, so nine strips print.
        /// </summary>
        protected override int DrawPage(Graphics g, RectangleF bounds, List<VariablesQSORecord> records, int first, int page)
        {
            // Each box is two of these lines high: the small heading on top and the bold value
            // under it.
            float lineHeight = printFont.GetHeight(g) + 4;
            int i = first;
            float y = bounds.Top;
            while (i < records.Count && y + StripHeight <= bounds.Bottom)
            {
                VariablesQSORecord q = records[i];
                // The RST box takes the sent report; a null field prints as an empty box.
                string[] values = { q.fldCall, q.fldDateStr, q.fldTimeOnStr, q.fldBand, q.fldMode, q.fldRstS };
                float x = bounds.Left;
                for (int c = 0; c < values.Length; c++)
                {
                    g.DrawRectangle(Pens.Black, x, y, widths[c], lineHeight * 2);
                    g.DrawString(headings[c], printFont, Brushes.Black, x + 3, y + 2);
                    g.DrawString(values[c] ?? "", boldFont, Brushes.Black, x + 3, y + lineHeight + 2);
                    x += widths[c];
                }
                g.DrawString(PrinterVariables.Comment, printFont, Brushes.Black, bounds.Left + 3, y + lineHeight * 2 + 6);
                y += StripHeight;
                i++;
            }
            return i;
        }

        #endregion
    }
}
