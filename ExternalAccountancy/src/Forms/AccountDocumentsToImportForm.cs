/*
 * Builds a dialog that lists the documents a source-specific parser reads from one file. The
 * constructor lays out the controls and calls LoadDocuments. LoadDocuments picks the parser by
 * source type, replaces the document list and refills the grid with one checked row per document,
 * in the same order. Changing the payment term runs LoadDocuments again. SelectedDocuments pairs
 * each document with the grid row at the same index, so the list and the rows must always be
 * rebuilt together.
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
    /// Reads the chosen file with the parser of its source and lists the documents read, all
    /// checked, with the rows the parser rejected. A file the parser refuses throws from the
    /// constructor, so the caller reports it. JPK files take a payment term in days (default 14);
    /// changing it reads the file again.
    /// </summary>
    public class AccountDocumentsToImportForm : XtraForm
    {
        private readonly ExternalSource.DocumentSourceType sourceType;
        private readonly string fileName;
        /// <summary>
        /// Replaced on every successful load, and only after the parser returns, so a failed reload
        /// leaves both the list and the grid as they were.
        /// </summary>
        private List<DaoExternalDocument> documents = new List<DaoExternalDocument>();
        private readonly DataGridView dgDocuments = new DataGridView { Name = "dgDocuments", AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
        /// <summary>
        /// NumericUpDown defaults to a minimum of 0, so the term ranges from 0 to 365 days.
        /// </summary>
        private readonly NumericUpDown nudPaymentTerm = new NumericUpDown { Name = "nudPaymentTerm", Maximum = 365, Value = 14 };
        private readonly TextBox txtErrors = new TextBox { Name = "txtErrors", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

        /// <summary>
        /// Keeps document i when the checkbox in column 0 of row i is true; the cast relies on
        /// LoadDocuments putting a bool in that cell.
        /// </summary>
        public List<DaoExternalDocument> SelectedDocuments =>
            documents.Where((d, i) => (bool)dgDocuments.Rows[i].Cells[0].Value).ToList();

        public AccountDocumentsToImportForm(ExternalSource.DocumentSourceType sourceType, string fileName)
        {
            this.sourceType = sourceType;
            this.fileName = fileName;
            Text = "Dokumenty do importu - " + System.IO.Path.GetFileName(fileName);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 500);
            // Only the two JPK parsers take a payment term, so the label and the numeric control
            // are hidden for every other source.
            bool jpk = sourceType == ExternalSource.DocumentSourceType.JpkVat || sourceType == ExternalSource.DocumentSourceType.JpkFa;
            Label lblPaymentTerm = new Label { Text = "Termin płatności (dni):", AutoSize = true, Visible = jpk, Location = new Point(8, 12) };
            nudPaymentTerm.SetBounds(150, 8, 60, 20);
            nudPaymentTerm.Visible = jpk;
            dgDocuments.SetBounds(8, 36, 884, 320);
            dgDocuments.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The checkbox column is added first so that it is Cells[0]; the nine text columns
            // that follow match the order of values passed to Rows.Add.
            dgDocuments.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IMPORT", HeaderText = "Importuj" });
            foreach (string header in new[] { "Kod dokumentu", "Nr dokumentu", "Data wystawienia", "Kontrahent", "Nip kontrahenta", "Wartość netto PLN", "Wartość VAT PLN", "Wartość brutto PLN", "Ostrzeżenie" })
                dgDocuments.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, ReadOnly = true });
            txtErrors.SetBounds(8, 364, 884, 92);
            txtErrors.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            SimpleButton btnOK = new SimpleButton { Name = "btnOK", Text = "Importuj", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            SimpleButton btnCancel = new SimpleButton { Name = "btnCancel", Text = "Anuluj", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnOK.SetBounds(736, 464, 75, 25);
            btnCancel.SetBounds(817, 464, 75, 25);
            Controls.AddRange(new Control[] { lblPaymentTerm, nudPaymentTerm, dgDocuments, txtErrors, btnOK, btnCancel });
            CancelButton = btnCancel;

            // The first load runs before the ValueChanged handler is attached, so its exceptions
            // leave the constructor. Later reloads are caught in the handler and reported with the
            // file name.
            LoadDocuments();
            nudPaymentTerm.ValueChanged += (s, e) =>
            {
                try { LoadDocuments(); }
                catch (Exception ex) { ErrorReportForm.Show(ex, fileName); }
            };
        }

        private void LoadDocuments()
        {
            // Only the Rayo parser fills this list, through ref; for every other source it stays
            // empty, so the error box is cleared.
            List<string> errors = new List<string>();
            int paymentTerm = (int)nudPaymentTerm.Value;
            switch (sourceType)
            {
                case ExternalSource.DocumentSourceType.OptimaSale: documents = DaoOptimaSaleSource.LoadFromFile(fileName); break;
                case ExternalSource.DocumentSourceType.OptimaPurchase: documents = DaoOptimaPurchaseSource.LoadFromFile(fileName); break;
                case ExternalSource.DocumentSourceType.JpkVat: documents = DaoJpkVatSource.LoadFromFile(fileName, paymentTerm); break;
                case ExternalSource.DocumentSourceType.JpkFa: documents = DaoJpkFaSource.LoadFromFile(fileName, paymentTerm); break;
                case ExternalSource.DocumentSourceType.Rayo: documents = DaoRayoSource.LoadFromFile(fileName, ref errors); break;
                case ExternalSource.DocumentSourceType.VariantWindowsSaleAndPurchase: documents = DaoVariantWindowsSaleAndPurchaseSource.LoadFromFile(fileName); break;
                case ExternalSource.DocumentSourceType.WfMag: documents = DaoWfMagSource.LoadFromFile(fileName); break;
                // Reached only for a source type with no case above; the name in the message comes
                // from ExternalSource.DocumentSources.
                default: throw new NotSupportedException("Brak obsługi importu plików źródła " + ExternalSource.DocumentSources[sourceType]);
            }
            // Every row is added with its checkbox set to true, so any rows the user unchecked
            // become checked again after a reload.
            dgDocuments.Rows.Clear();
            foreach (DaoExternalDocument d in documents)
                dgDocuments.Rows.Add(true, d.DocumentCode, d.DocumentNumber, d.DocumentDate.ToString("yyyy-MM-dd"), d.CustomerShortName, d.CustomerTaxid,
                    d.AmountNettoPln, d.AmountVatPln, d.AmountBruttoPln, d.Warning);
            txtErrors.Text = string.Join(Environment.NewLine, errors);
        }
    }
}
