/*
 * Hosts the invoice list control in its select mode in a dialog. Clicking the button, or the
 * control's OnSelect event, copies the control's selected rows and returns OK only when at least
 * one row is selected. The control is closed whenever the form closes.
 */
using ExternalAccountancy.Controls;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Picks the invoices to send to KSeF: the invoices screen in its select mode, which lists only
    /// invoices still to send. A double-click, Enter or "Wybierz" returns OK with the selected rows.
    /// </summary>
    public class KSeFInvoicesToExportForm : Form
    {
        private readonly ExportKSeFInvoicesCtrl ctrlInvoices = new ExportKSeFInvoicesCtrl
        {
            Name = "ctrlInvoices", Dock = DockStyle.Fill, Context = ExportKSeFInvoicesCtrl.SelectToExportContext, SelectMode = true
        };

        /// <summary>
        /// Starts empty, so a cancelled dialog returns an empty list, not null.
        /// </summary>
        public List<DataRow> SelectedRows { get; private set; } = new List<DataRow>();

        public KSeFInvoicesToExportForm()
        {
            Name = "KSeFInvoicesToExportForm";
            Text = "Wybierz faktury do wysłania do KSeF";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(1000, 600);
            var pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Name = "btnCancel", Text = "Anuluj", DialogResult = DialogResult.Cancel };
            var btnOK = new Button { Name = "btnOK", Text = "Wybierz" };
            btnOK.Click += (s, e) => SelectRows();
            ctrlInvoices.OnSelect += (s, e) => SelectRows();
            pnlButtons.Controls.AddRange(new Control[] { btnCancel, btnOK });
            Controls.Add(ctrlInvoices);
            Controls.Add(pnlButtons);
            CancelButton = btnCancel;
        }

        private void SelectRows()
        {
            // With nothing selected the list is stored as empty and the dialog stays open.
            SelectedRows = ctrlInvoices.SelectedRows;
            if (SelectedRows.Count > 0)
                DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Runs after the base handler on every close, whatever DialogResult the form returns.
            ctrlInvoices.Close();
        }
    }
}
