/*
 * PrintFormBase: what the three print dialogs (log, address labels, QSL strips) share: the choice
 * of records (those selected in the main list, or all listed), the printer (the installed ones,
 * the default first chosen), and the printing through a PrintDocument, page by page. Each dialog
 * adds its own options above and draws its own pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace ZalleDor
{
    public abstract class PrintFormBase : Form
    {
        #region Fields

        protected Panel pnlOptions;
        private RadioButton rdoSelected;
        private RadioButton rdoListed;
        private ComboBox cboPrinter;
        private Button btnPrint;
        private Button btnCancel;

        private List<VariablesQSORecord> records;
        private int nextRecord;
        private int pageNumber;
        protected readonly Font printFont = new Font("Arial", 9F);
        protected readonly Font boldFont = new Font("Arial", 9F, FontStyle.Bold);

        #endregion

        #region Component Setup

        /// <summary>
        /// Builds the shared controls under an options panel optionsHeight high.
        /// </summary>
        protected void InitializeCommon(string title, int optionsHeight)
        {
            pnlOptions = new Panel();
            rdoSelected = new RadioButton();
            rdoListed = new RadioButton();
            cboPrinter = new ComboBox();
            btnPrint = new Button();
            btnCancel = new Button();
            SuspendLayout();

            pnlOptions.Location = new Point(12, 12);
            pnlOptions.Name = "pnlOptions";
            pnlOptions.Size = new Size(420, optionsHeight);
            int y = 12 + optionsHeight + 8;

            // Searchlist holds the records selected in the main list when the dialog opens.
            rdoSelected.AutoSize = true;
            rdoSelected.Location = new Point(12, y);
            rdoSelected.Name = "rdoSelected";
            rdoSelected.TabIndex = 10;
            rdoSelected.Text = "Selected records (" + SearchList.Searchlist.Count + ")";
            rdoSelected.Enabled = SearchList.Searchlist.Count > 0;
            rdoSelected.Checked = SearchList.Searchlist.Count > 0;

            rdoListed.AutoSize = true;
            rdoListed.Location = new Point(12, y + 28);
            rdoListed.Name = "rdoListed";
            rdoListed.TabIndex = 11;
            rdoListed.Text = "All listed records (" + QSOListTemp.QSOlistTemp.Count + ")";
            rdoListed.Checked = SearchList.Searchlist.Count == 0;

            cboPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            cboPrinter.Location = new Point(12, y + 62);
            cboPrinter.Name = "cboPrinter";
            cboPrinter.Size = new Size(420, 26);
            cboPrinter.TabIndex = 12;
            string defaultPrinter = new PrinterSettings().PrinterName;
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                cboPrinter.Items.Add(printer);
                if (printer == defaultPrinter)
                {
                    cboPrinter.SelectedIndex = cboPrinter.Items.Count - 1;
                }
            }

            btnPrint.Location = new Point(250, y + 100);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(85, 28);
            btnPrint.TabIndex = 13;
            btnPrint.Text = "&Print";
            btnPrint.Click += btnPrint_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(347, y + 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 28);
            btnCancel.TabIndex = 14;
            btnCancel.Text = "&Cancel";

            AcceptButton = btnPrint;
            CancelButton = btnCancel;
            ClientSize = new Size(444, y + 140);
            Controls.Add(pnlOptions);
            Controls.Add(rdoSelected);
            Controls.Add(rdoListed);
            Controls.Add(cboPrinter);
            Controls.Add(btnPrint);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = title;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Printing

        /// <summary>
        /// Takes the options from the dialog's own controls before printing.
        /// </summary>
        protected abstract void StoreOptions();

        /// <summary>
        /// Draws one page inside bounds (points), starting with records[first], and gives the
        /// position of the first record left for the next page.
        /// </summary>
        protected abstract int DrawPage(Graphics g, RectangleF bounds, List<VariablesQSORecord> records, int first, int page);

        private void btnPrint_Click(object sender, EventArgs e)
        {
            StoreOptions();
            records = new List<VariablesQSORecord>();
            if (rdoSelected.Checked)
            {
                foreach (VariablesSearchList s in SearchList.Searchlist)
                {
                    records.Add(QSOList.QSOlist[s.QSORecord]);
                }
            }
            else
            {
                records.AddRange(QSOListTemp.QSOlistTemp);
            }
            if (records.Count == 0)
            {
                MessageBox.Show("There are no records to print.", "Nothing to Print", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (cboPrinter.SelectedIndex < 0)
            {
                MessageBox.Show("No printer is installed.", "No Printer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                PrintDocument doc = new PrintDocument();
                doc.DocumentName = Text;
                doc.PrinterSettings.PrinterName = cboPrinter.Text;
                nextRecord = 0;
                pageNumber = 0;
                doc.PrintPage += doc_PrintPage;
                doc.Print();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error printing.\r\n\r\n" + ex.Message, "Print Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            pageNumber++;
            // Pages are drawn in points: the unit Mono's printer graphics draw in whatever unit
            // they report, and one Windows honours too. The margins come in hundredths of an inch.
            e.Graphics.PageUnit = GraphicsUnit.Point;
            RectangleF bounds = new RectangleF(e.MarginBounds.X * 0.72f, e.MarginBounds.Y * 0.72f, e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
            nextRecord = DrawPage(e.Graphics, bounds, records, nextRecord, pageNumber);
            e.HasMorePages = nextRecord < records.Count;
        }

        #endregion
    }
}
