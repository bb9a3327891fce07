/*
 * Shows progress while it reads a sent session from KSeF and writes the results to the company
 * database. After the form is shown, it checks that the session has a reference number, decrypts
 * the current user's KSeF certificate, initialises and authorises the shared KSeFTool, and reads
 * the session status, polling when mode is positive. It then fetches the invoice statuses and, in
 * one database transaction, stores the session code and each matched invoice's result and UPO. Any
 * failure rolls the transaction back and closes the form with Abort.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using KSeF.Client.Core.Models.Sessions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Reads a sent session's status and its invoices' statuses, KSeF numbers and UPOs from KSeF and
    /// stores them. An invoice is known by the hash of its stored XML. mode 0 reads once; a mode
    /// above 0 (automatic check) waits that many milliseconds between reads while KSeF is still
    /// processing the session. Returns OK when the statuses were stored, Abort on an error.
    /// </summary>
    public class KSeFSessionStatusesForm : Form
    {
        private readonly int sessionId;
        /// <summary>
        /// Zero reads the status once; a positive value is the delay in milliseconds between
        /// repeated reads.
        /// </summary>
        private readonly int mode;
        private readonly Label lbMessage = new Label { Name = "lbMessage", AutoSize = true, Location = new System.Drawing.Point(12, 9), Text = "Gotowy..." };
        private readonly DevExpress.XtraEditors.MarqueeProgressBarControl mrProgress = new DevExpress.XtraEditors.MarqueeProgressBarControl { Name = "mrProgress", Location = new System.Drawing.Point(12, 33), Size = new System.Drawing.Size(374, 18) };

        public KSeFSessionStatusesForm(int sessionId, int mode)
        {
            this.sessionId = sessionId;
            this.mode = mode;
            ClientSize = new System.Drawing.Size(398, 68);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Name = "KSeFSessionStatusesForm";
            Text = "KSeF";
            Controls.Add(lbMessage);
            Controls.Add(mrProgress);
            Shown += KSeFSessionStatusesForm_Shown;
        }

        /// <summary>
        /// async void lets the awaits below run without blocking the UI thread; setting
        /// DialogResult at the end closes the form.
        /// </summary>
        private async void KSeFSessionStatusesForm_Shown(object sender, EventArgs e)
        {
            var dao = new DaoKSeFExport();
            FbTransaction tran = null;
            try
            {
                string sessionRef = Convert.ToString(dao.GetSession(null, sessionId)["NUMER_REF"]);
                // Convert.ToString turns a DBNull reference into an empty string, so a session
                // with no stored reference stops here.
                if (sessionRef == "")
                    throw new Exception("Sesja nie została wysłana do KSeF.");

                lbMessage.Text = "Inicjalizacja połączenia z KSeF...";
                DataRow dr = new DaoUser().GetUserKSeFCertDetails(null, LogUser.Id);
                // Both the certificate and the key must be stored before anything is decrypted or
                // sent.
                if (dr["CERTYFIKAT"] == DBNull.Value || dr["KLUCZ"] == DBNull.Value)
                    throw new Exception("Bieżący użytkownik nie posiada certyfikatu KSeF!");
                (byte[] certData, byte[] keyData, string pswd) = SymmetricEncryptor.DecodeCert(dr, true);
                // Reuses the KSeFTool held in Program.ksefTool and creates it only on first use.
                KSeFTool ksef = Program.ksefTool ??= new KSeFTool();
                // Trailing slashes are trimmed from both configured URLs.
                ksef.Initialize(ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/'), ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/'),
                    certData, keyData, pswd, GlobalSettings.CompanyTaxid);
                lbMessage.Text = "Autoryzacja w systemie KSeF...";
                await ksef.Authorize(CancellationToken.None);

                lbMessage.Text = "Pobieranie statusu sesji...";
                string token = KSeFTool.AccessToken.AccessToken;
                SessionStatusResponse status = await ksef.GetSessionStatus(sessionRef, token, CancellationToken.None);
                // At most 30 extra reads, stopping once the code reaches 200 or more. For example,
                // mode 2000 waits up to 60 seconds in total; mode 0 skips the loop.
                for (int i = 0; mode > 0 && status.Status.Code < 200 && i < 30; i++)
                {
                    await Task.Delay(mode);
                    status = await ksef.GetSessionStatus(sessionRef, token, CancellationToken.None);
                }

                lbMessage.Text = "Pobieranie statusów faktur...";
                // Passes the total, failed and successful counts from the final session status.
                List<SessionInvoice> invoices = await ksef.GetSessionInvoicesStatus(sessionRef, token, status.InvoiceCount, status.FailedInvoiceCount, status.SuccessfulInvoiceCount);

                // Used to download each invoice's UPO from the URL KSeF returns.
                using var web = new WebClient();
                dao.Open("company|" + Connection.CompanyName);
                // Everything below shares one transaction, so a failed UPO download also undoes
                // the session status update.
                tran = dao.BeginWritableTransaction();
                dao.UpdateSessionStatus(tran, sessionId, status.Status.Code);
                foreach (DataRow row in dao.GetSessionInvoices(tran, sessionId).Rows)
                {
                    string id = Convert.ToString(row["ID_FAKTURY"]);
                    byte[] xml = dao.GetSessionInvoiceXml(tran, id);
                    // Matches a stored invoice to a KSeF entry by the hash of its XML decoded as
                    // UTF-8. An invoice with no stored XML or no matching entry is skipped and
                    // left unchanged.
                    SessionInvoice invoice = xml == null ? null : invoices.FirstOrDefault(i => i.InvoiceHash == DaoKSeFExport.ComputeSha256Hash(Encoding.UTF8.GetString(xml)));
                    if (invoice == null)
                        continue;
                    // Only status code 200 counts as accepted.
                    bool accepted = invoice.Status.Code == 200;
                    byte[] upo = string.IsNullOrEmpty(invoice.UpoDownloadUrl) ? null : web.DownloadData(invoice.UpoDownloadUrl);
                    // For a rejected invoice, the description comes first and is followed by each
                    // detail, separated by CRLF.
                    string error = accepted ? null : string.Join("\r\n", new[] { invoice.Status.Description }.Concat(invoice.Status.Details ?? new List<string>()));
                    // An accepted invoice gets its acquisition date in local time and the
                    // OK_INVOICE_SENT status. A rejected one gets no date, and its KSeF code is
                    // stored as the status.
                    dao.UpdateSessionInvoice(tran, id, Convert.ToString(row["TYP"]), Convert.ToInt32(row["ID_DOK"]), invoice.KsefNumber, accepted ? invoice.AcquisitionDate?.LocalDateTime : null, null,
                        upo, invoice.Status.Description, accepted ? (int)InvoiceSessionStatusKSeF.OK_INVOICE_SENT : invoice.Status.Code, invoice.Status.Code, error);
                }
                tran.Commit();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                tran?.Rollback();
                ErrorReportForm.Show(ex);
                // Abort tells the caller that nothing was stored.
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                dao.Close();
            }
        }
    }
}
