/*
 * frmPrintLog: prints the listed records, one line a contact under column headings, with the
 * station call and the page number at the top of each page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintLog : PrintFormBase
    {
        #region Fields

        private CheckBox chkComments;

        private static readonly string[] headings = { "Date", "UTC", "Call", "Band", "Mode", "Sent", "Rcvd", "Name", "State", "Country" };
        // Column widths in points, wide enough at 9 points for a full date, time and heading; the
        // comments, when printed, take a second line.
        private static readonly int[] widths = { 66, 36, 68, 34, 40, 30, 34, 70, 34, 56 };

        #endregion

        public frmPrintLog()
        {
            InitializeComponent();
        }

        #region Component Setup

        private void InitializeComponent()
        {
            InitializeCommon("Print Log", 30);
            chkComments = new CheckBox();
            chkComments.AutoSize = true;
            chkComments.Location = new Point(0, 4);
            chkComments.Name = "chkComments";
            chkComments.TabIndex = 1;
            chkComments.Text = "Print each contact's comments under it";
            pnlOptions.Controls.Add(chkComments);
            Name = "frmPrintLog";
        }

        #endregion

        #region Printing

        private bool printComments;

        protected override void StoreOptions()
        {
            printComments = chkComments.Checked;
        }

        protected override int DrawPage(Graphics g, RectangleF bounds, List<VariablesQSORecord> records, int first, int page)
        {
            float lineHeight = printFont.GetHeight(g) + 2;
            float y = bounds.Top;
            g.DrawString("Log of " + Variables.userCall, boldFont, Brushes.Black, bounds.Left, y);
            string pageText = "Page " + page;
            g.DrawString(pageText, printFont, Brushes.Black, bounds.Right - g.MeasureString(pageText, printFont).Width, y);
            y += lineHeight * 2;
            DrawRow(g, headings, bounds.Left, y, boldFont);
            y += lineHeight * 1.5f;

            int i = first;
            float rowHeight = printComments ? lineHeight * 2 : lineHeight;
            while (i < records.Count && y + rowHeight <= bounds.Bottom)
            {
                VariablesQSORecord q = records[i];
                DrawRow(g, new[] { q.fldDateStr, q.fldTimeOnStr, q.fldCall, q.fldBand, q.fldMode, q.fldRstS, q.fldRstR, q.fldNameR, q.fldState, q.fldCountryWorked }, bounds.Left, y, printFont);
                if (printComments && !string.IsNullOrEmpty(q.fldComments))
                {
                    g.DrawString(q.fldComments, printFont, Brushes.Black, new RectangleF(bounds.Left + widths[0], y + lineHeight, bounds.Width - widths[0], lineHeight));
                }
                y += rowHeight;
                i++;
            }
            return i;
        }

        private void DrawRow(Graphics g, string[] values, float x, float y, Font font)
        {
            for (int c = 0; c < values.Length; c++)
            {
                // Clipped to the column, so a long name does not run into the next one.
                g.DrawString(values[c] ?? "", font, Brushes.Black, new RectangleF(x, y, widths[c] - 4, font.GetHeight(g) + 2));
                x += widths[c];
            }
        }

        #endregion
    }
}
