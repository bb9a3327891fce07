/*
 * Loads a cash report through DaoRayoCashReportSource and shows every item in a grid, each ticked
 * in a checkbox column, with the parser's error texts in a read-only box below. The grid rows are
 * added in the same order as report.Items, and SelectedDocuments relies on that order to pair item
 * i with row i. All controls are built in code in the constructor. OK and Cancel close the dialog
 * through their DialogResult, and the caller then reads SelectedDocuments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ExternalAccountancy.Dao;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Reads a cash report file and lists its lines, all checked, with the rows the parser
    /// rejected. The report is one document; the selection keeps it with the checked lines only.
    /// A file the parser refuses throws from the constructor, so the caller reports it.
    /// </summary>
    public class ReportCashDocumentsToImportForm : XtraForm
    {
        private readonly DaoExternalCashReportDocument report;
        private readonly DataGridView dgItems = new DataGridView { Name = "dgItems", AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };

        public List<DaoExternalCashReportDocument> SelectedDocuments
        {
            get
            {
                // The indexed Where pairs item i with grid row i. AllowUserToAddRows is false, so
                // there is no extra new-row placeholder and the row count equals the item count.
                // Cell 0 is the IMPORT checkbox column, which is set to true on every row when the
                // grid is filled, so the cast to bool always has a value to read.
                var items = report.Items.Where((item, i) => (bool)dgItems.Rows[i].Cells[0].Value).ToList();
                // When nothing is checked, the result is an empty list rather than a report with
                // no lines.
                if (items.Count == 0)
                    return new List<DaoExternalCashReportDocument>();
                // One new document copies the number, code and date of the loaded report and
                // carries only the checked items.
                return new List<DaoExternalCashReportDocument> { new DaoExternalCashReportDocument { DocumentNumber = report.DocumentNumber, DocumentCode = report.DocumentCode, DocumentDate = report.DocumentDate, Items = items } };
            }
        }

        public ReportCashDocumentsToImportForm(ExternalSource.DocumentSourceType sourceType, string fileName)
        {
            List<string> errors = new List<string>();
            // The loader appends the texts of rejected rows to errors; they are shown unchanged in
            // txtErrors.
            report = DaoRayoCashReportSource.LoadFromFile(fileName, ref errors);
            Text = string.Format("Raport kasowy {0} z dnia {1:yyyy-MM-dd}", report.DocumentNumber, report.DocumentDate);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(760, 460);
            dgItems.SetBounds(8, 8, 744, 320);
            dgItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgItems.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IMPORT", HeaderText = "Importuj" });
            foreach (string header in new[] { "Data", "Nr dokumentu kasowego", "Rodzaj", "Dokument zapłacony", "Kwota", "Kod kontrahenta", "Nip kontrahenta" })
                dgItems.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, ReadOnly = true });
            // The leading true fills the IMPORT column, so every line starts selected.
            foreach (DaoExternalCashReportItem item in report.Items)
                dgItems.Rows.Add(true, item.Date.ToString("yyyy-MM-dd"), item.CashDocumentNumber, item.CashDocumentType, item.PaidDocumentNumber, item.Amount, item.CustomerCode, item.CustomerIdentifierNumber);
            // One error per line; the box stays empty when the parser rejected nothing.
            TextBox txtErrors = new TextBox { Name = "txtErrors", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = string.Join(Environment.NewLine, errors) };
            txtErrors.SetBounds(8, 336, 744, 84);
            txtErrors.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            SimpleButton btnOK = new SimpleButton { Name = "btnOK", Text = "Importuj", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            SimpleButton btnCancel = new SimpleButton { Name = "btnCancel", Text = "Anuluj", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnOK.SetBounds(596, 428, 75, 25);
            btnCancel.SetBounds(677, 428, 75, 25);
            Controls.AddRange(new Control[] { dgItems, txtErrors, btnOK, btnCancel });
            // Esc closes the dialog with Cancel. No AcceptButton is set, so Enter does not
            // confirm.
            CancelButton = btnCancel;
        }
    }
}
