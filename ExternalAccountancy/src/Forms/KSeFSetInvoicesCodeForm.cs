/*
 * Sets the document kind of a list of KSeF invoices in one transaction, moving a progress bar one
 * step per invoice. With a fixed kind, every invoice gets that kind. With kindId -1, the kinds'
 * rules are loaded once, and each invoice's seller, buyer, currency and type are matched against
 * them. Any failure rolls back every change and closes the dialog with Cancel.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.DaoCore;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Sets the document kind of the given invoices in one transaction: the chosen kind, or, with
    /// kindId -1, each invoice's kind worked out from the kinds' rules as a download does
    /// (KSeFImportInvoicesForm.GetDocKindId). An invoice that no kind's rules match keeps its kind.
    /// </summary>
    public class KSeFSetInvoicesCodeForm : Form
    {
        private readonly DevExpress.XtraEditors.ProgressBarControl pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
        private readonly List<int> ids;
        private readonly int kindId;

        public KSeFSetInvoicesCodeForm(List<int> ids, int kindId)
        {
            this.ids = ids;
            this.kindId = kindId;
            Text = "KSeF";
            ClientSize = new Size(434, 67);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            pbProgress.SetBounds(12, 33, 410, 18);
            // One step per id, so the bar is full when the last invoice is done.
            pbProgress.Properties.Maximum = ids.Count;
            Controls.Add(new Label { Text = "Zapisywanie kodów dokumentów...", Location = new Point(12, 9), AutoSize = true });
            Controls.Add(pbProgress);
            Shown += KSeFSetInvoicesCodeForm_Shown;
        }

        private void KSeFSetInvoicesCodeForm_Shown(object sender, EventArgs e)
        {
            var dao = new DaoKSeFImport();
            FbTransaction transaction = null;
            try
            {
                dao.Open("company|" + Connection.CompanyName);
                transaction = dao.BeginWritableTransaction();
                // A null dictionary marks fixed-kind mode; the rules are read only when each kind
                // has to be worked out.
                Dictionary<int, DaoKSeFInvoiceKindRules> kinds = kindId == -1 ? dao.GetInvoiceKinds(transaction) : null;
                foreach (int id in ids)
                {
                    int docKindId = kindId;
                    if (kinds != null)
                    {
                        DataRow inv = dao.GetInvoice(transaction, id, true);
                        // The as cast turns a DBNull buyer identifier into null instead of
                        // throwing. A result of -1 means no rule matched.
                        docKindId = KSeFImportInvoicesForm.GetDocKindId(kinds, Convert.ToString(inv["SELLER_NIP"]), inv["BUYER_IDENTIFIER_VALUE"] as string,
                            Convert.ToString(inv["CURRENCY"]), Convert.ToString(inv["INVOICETYPE"]), Convert.ToString(inv["BUYER_IDENTIFIER_TYPE"]), out _);
                    }
                    // Skipping -1 leaves the invoice's current kind in place.
                    if (docKindId != -1)
                        dao.UpdateInvoiceHeaderDocKindId(transaction, id, docKindId);
                    pbProgress.Position++;
                    // The loop runs on the UI thread, so Update forces the label and the bar to
                    // repaint between invoices.
                    Update();
                }
                // Committed only after every invoice is handled; an exception in any step rolls
                // back all of them.
                transaction.Commit();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                transaction?.Rollback();
                ErrorReportForm.Show(ex, "");
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                dao.Close();
            }
        }
    }
}
