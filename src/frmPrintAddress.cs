/*
 * frmPrintAddress: prints address labels for the listed records, on sheets of 30 labels (three
 * across, ten down, 2 5/8 x 1 inch). The first label goes at the row and column the user names,
 * so a part-used sheet can be used up; the call sign heads each label when asked for. The address
 * is the one a callbook lookup placed in the comments field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalleDor
{
    public class frmPrintAddress : PrintFormBase
    {
        #region Fields

        private NumericUpDown nudRow;
        private NumericUpDown nudColumn;
        private CheckBox chkIncludeCall;

        // Sheet layout in points (72 an inch).
        private const int Columns = 3;
        private const int Rows = 10;
        private const int LabelWidth = 189;
        private const int LabelHeight = 72;
        private const int ColumnPitch = 198;
        private const int SheetLeft = 14;
        private const int SheetTop = 36;

        #endregion

        public frmPrintAddress()
        {
            InitializeComponent();
            nudRow.Value = (decimal)PrinterVariables.StartRow;
            nudColumn.Value = (decimal)PrinterVariables.StartColumn;
            chkIncludeCall.Checked = PrinterVariables.IncludeCall;
        }

        #region Component Setup

        private void InitializeComponent()
        {
            InitializeCommon("Print Address Labels", 70);
            nudRow = new NumericUpDown { Name = "nudRow", Minimum = 1, Maximum = Rows, Location = new Point(150, 0), Size = new Size(60, 26), TabIndex = 1 };
            nudColumn = new NumericUpDown { Name = "nudColumn", Minimum = 1, Maximum = Columns, Location = new Point(350, 0), Size = new Size(60, 26), TabIndex = 2 };
            chkIncludeCall = new CheckBox { Name = "chkIncludeCall", AutoSize = true, Location = new Point(0, 38), TabIndex = 3, Text = "Include the call sign on each label" };
            pnlOptions.Controls.Add(new Label { Text = "Start at row:", Location = new Point(0, 3), AutoSize = true });
            pnlOptions.Controls.Add(nudRow);
            pnlOptions.Controls.Add(new Label { Text = "column:", Location = new Point(270, 3), AutoSize = true });
            pnlOptions.Controls.Add(nudColumn);
            pnlOptions.Controls.Add(chkIncludeCall);
            Name = "frmPrintAddress";
        }

        #endregion

        #region Printing

        protected override void StoreOptions()
        {
            PrinterVariables.StartRow = (double)nudRow.Value;
            PrinterVariables.StartColumn = (double)nudColumn.Value;
            PrinterVariables.IncludeCall = chkIncludeCall.Checked;
        }

        /// <summary>
        /// The sheet has fixed label positions, so the page's own margins are not used.
        /// </summary>
        protected override int DrawPage(Graphics g, RectangleF bounds, List<VariablesQSORecord> records, int first, int page)
        {
            int slot = 0;
            if (page == 1)
            {
                slot = ((int)PrinterVariables.StartRow - 1) * Columns + (int)PrinterVariables.StartColumn - 1;
            }
            int i = first;
            for (; slot < Columns * Rows && i < records.Count; slot++, i++)
            {
                VariablesQSORecord q = records[i];
                string text = (q.fldNameR ?? "") + "\r\n" + (q.fldComments ?? "");
                if (PrinterVariables.IncludeCall)
                {
                    text = q.fldCall + "\r\n" + text;
                }
                RectangleF label = new RectangleF(SheetLeft + (slot % Columns) * ColumnPitch + 7, SheetTop + (slot / Columns) * LabelHeight + 6, LabelWidth - 14, LabelHeight - 12);
                g.DrawString(text.Trim(), printFont, Brushes.Black, label);
            }
            return i;
        }

        #endregion
    }
}
