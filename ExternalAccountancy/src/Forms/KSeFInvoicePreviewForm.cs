/*
 * Opens one stored KSeF invoice, parses its XML and shows a header summary above a grid of its
 * lines. Loading happens in the Load event; if it fails, the error is reported and the form
 * closes. The lines sit in a DataTable bound to the grid, and their row states are reset after
 * loading, so saving sees only the rows the user edited. Saving writes or clears a group for each
 * edited line in one transaction, then resets the row states and closes with OK.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Shows an invoice received from KSeF: its header (parties, dates, amounts, document kind) and
    /// its lines with the item group stored for each. While the invoice is not yet ready (status 0
    /// or 1) the groups can be edited; a group stored for a line takes precedence over the kind's
    /// grouping rules when the invoice is registered.
    /// </summary>
    public class KSeFInvoicePreviewForm : Form
    {
        private readonly int ksefInvoiceId;
        private readonly TextBox txtHeader = new TextBox { Name = "txtHeader", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Top, Height = 170 };
        private readonly DataGridView dgLines = new DataGridView { Name = "dgLines", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
        private readonly Button btnSaveGroups = new Button { Name = "btnSaveGroups", Text = "Zapisz grupy", Width = 110 };
        /// <summary>
        /// Bound to dgLines. Its RowState values are how btnSaveGroups_Click finds the lines the
        /// user changed.
        /// </summary>
        private readonly DataTable lines = new DataTable();

        public KSeFInvoicePreviewForm(int ksefInvoiceId)
        {
            this.ksefInvoiceId = ksefInvoiceId;
            Text = "Podgląd faktury z KSeF";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(900, 560);
            Button btnClose = new Button { Name = "btnClose", Text = "Zamknij", DialogResult = DialogResult.Cancel, Width = 110 };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { btnClose, btnSaveGroups });
            Controls.AddRange(new Control[] { dgLines, txtHeader, buttons });
            CancelButton = btnClose;
            btnSaveGroups.Click += btnSaveGroups_Click;
            Load += KSeFInvoicePreviewForm_Load;
        }

        private void KSeFInvoicePreviewForm_Load(object sender, EventArgs e)
        {
            try
            {
                DaoKSeFImport dao = new DaoKSeFImport();
                // A null result means the invoice was not found and ends the load through the
                // catch block.
                DataRow inv = dao.GetInvoice(null, ksefInvoiceId, true);
                if (inv == null)
                    throw new Exception("Brak danych faktury!");
                // Stored groups keyed by the line number (NrWierszaFa), which is the Lp column of
                // the grid.
                Dictionary<int, string> groups = dao.GetInvoiceItemGroups(null, ksefInvoiceId);
                XElement root;
                // DANE holds the invoice XML as bytes. The namespace is taken from the root
                // element so that every lookup below uses whatever namespace the document
                // declares.
                using (var stream = new MemoryStream((byte[])inv["DANE"]))
                    root = XDocument.Load(stream).Root;
                XNamespace ns = root.Name.Namespace;
                XElement fa = root.Element(ns + "Fa");
                // Formats one party as "name, NIP: taxid, address1 address2". Because ?? binds
                // more loosely than +, the tax id is the NIP when present, otherwise KodUE,
                // NrVatUE and NrID joined, with missing parts adding nothing: KodUE "DE" and
                // NrVatUE "123" give "DE123".
                string Party(string name)
                {
                    XElement p = root.Element(ns + name);
                    XElement id = p?.Element(ns + "DaneIdentyfikacyjne");
                    XElement adr = p?.Element(ns + "Adres");
                    string taxid = (string)id?.Element(ns + "NIP") ?? (string)id?.Element(ns + "KodUE") + (string)id?.Element(ns + "NrVatUE") + (string)id?.Element(ns + "NrID");
                    return string.Format("{0}, NIP: {1}, {2} {3}", (string)id?.Element(ns + "Nazwa"), taxid, (string)adr?.Element(ns + "AdresL1"), (string)adr?.Element(ns + "AdresL2"));
                }
                txtHeader.Text = string.Join(Environment.NewLine, new[]
                {
                    "Numer KSeF: " + inv["KSEFNUMBER"],
                    string.Format("Faktura: {0} ({1}) z dnia {2}", (string)fa?.Element(ns + "P_2"), (string)fa?.Element(ns + "RodzajFaktury"), (string)fa?.Element(ns + "P_1")),
                    "Sprzedawca: " + Party("Podmiot1"),
                    "Nabywca: " + Party("Podmiot2"),
                    string.Format("Netto: {0:N2}, VAT: {1:N2}, Brutto: {2:N2} {3}", inv["NETAMOUNT"], inv["VATAMOUNT"], inv["GROSSAMOUNT"], inv["CURRENCY"]),
                    string.Format("Kod dokumentu: {0} {1}", inv["KOD"], inv["OPIS"])
                });

                // Lp is typed int; Ilość and every column starting with "Cena" or "Wartość" are
                // decimal; the rest, including Grupa, are strings.
                foreach (string c in new[] { "Lp", "Nazwa", "Indeks", "J.m.", "Ilość", "Cena netto", "Cena brutto", "Wartość netto", "Wartość brutto", "Stawka", "Grupa" })
                    lines.Columns.Add(c, c == "Lp" ? typeof(int) : c == "Ilość" || c.StartsWith("Cena") || c.StartsWith("Wartość") ? typeof(decimal) : typeof(string));
                // Parses with the invariant culture, so "12.50" is read as 12.5. A missing element
                // gives DBNull, which leaves an empty cell; text that is not a number throws and
                // ends the load.
                object Dec(XElement w, string name) => w.Element(ns + name) is XElement v ? decimal.Parse(v.Value, CultureInfo.InvariantCulture) : (object)DBNull.Value;
                foreach (XElement w in fa?.Elements(ns + "FaWiersz") ?? Enumerable.Empty<XElement>())
                {
                    // The explicit int cast throws when a line has no NrWierszaFa, which fails the
                    // whole preview.
                    int lp = (int)w.Element(ns + "NrWierszaFa");
                    lines.Rows.Add(lp, (string)w.Element(ns + "P_7"), (string)w.Element(ns + "Indeks"), (string)w.Element(ns + "P_8A"), Dec(w, "P_8B"),
                        Dec(w, "P_9A"), Dec(w, "P_9B"), Dec(w, "P_11"), Dec(w, "P_11A"), (string)w.Element(ns + "P_12"), groups.TryGetValue(lp, out string g) ? g : "");
                }
                // Marks every loaded row Unchanged, so only the user's later edits show up as
                // Modified when saving.
                lines.AcceptChanges();
                dgLines.DataSource = lines;
                foreach (DataGridViewColumn col in dgLines.Columns)
                    col.ReadOnly = col.Name != "Grupa";
                int status = Convert.ToInt32(inv["INTERNALSTATUS"]);
                // Groups can be saved only while the status is 0 or 1; for any other status the
                // whole grid is read-only too.
                btnSaveGroups.Enabled = status == 0 || status == 1;
                dgLines.ReadOnly = !btnSaveGroups.Enabled;
            }
            catch (Exception ex)
            {
                ErrorReportForm.Show(ex);
                // Closing from inside Load ends the form before the user can work with incomplete
                // data.
                Close();
            }
        }

        /// <summary>
        /// Stores the groups of the changed lines in one transaction; an emptied group is removed.
        /// </summary>
        private void btnSaveGroups_Click(object sender, EventArgs e)
        {
            // Both calls push a cell that is still being edited into the DataTable; without them
            // the last typed group would not be Modified and would not be saved.
            dgLines.EndEdit();
            BindingContext[lines].EndCurrentEdit();
            DaoKSeFImport dao = new DaoKSeFImport();
            FbTransaction tra = null;
            try
            {
                // The write uses a connection to the current company's database, opened here and
                // closed in finally.
                dao.Open("company|" + Connection.CompanyName);
                tra = dao.BeginWritableTransaction();
                foreach (DataRow row in lines.Rows)
                {
                    // A row counts as Modified even if its group was edited and then typed back to
                    // the stored value, so it is written again.
                    if (row.RowState != DataRowState.Modified)
                        continue;
                    // Convert.ToString turns DBNull into an empty string, so an emptied or
                    // whitespace-only cell clears the stored group.
                    string group = Convert.ToString(row["Grupa"]).Trim();
                    if (group == "")
                        dao.ClearInvoiceItemGroup(tra, ksefInvoiceId, (int)row["Lp"]);
                    else
                        dao.UpdateInvoiceItemGroup(tra, ksefInvoiceId, (int)row["Lp"], group);
                }
                tra.Commit();
                // Runs only after the commit succeeds, so the next save does not write the same
                // rows again; OK closes the dialog.
                lines.AcceptChanges();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // tra is null if opening the connection or starting the transaction failed. Rows
                // keep their Modified state, so saving again retries them.
                tra?.Rollback();
                ErrorReportForm.Show(ex);
            }
            finally
            {
                dao.Close();
            }
        }
    }
}
