/*
 * Uploads the selected invoice rows to KSeF as one batch when the dialog is first shown, and
 * reports the outcome through DialogResult: OK on success, Abort on a lock conflict, cancellation
 * or error. The Shown handler locks each document inside one company lock transaction, then
 * decodes the current user's certificate. It then initializes and authorizes the shared KSeFTool,
 * prepares the XML, adds verification links, stores the session and sends and closes the batch.
 * The abort button cancels the token that the awaited KSeF calls use. The lock transaction, once
 * started, is rolled back in finally.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using KSeF.Client.Core.Models.Authorization;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    public partial class KSeFExportInvoicesForm : Form
    {
        /// <summary>
        /// Created just before authorization; btnAbort becomes enabled only after this, so
        /// btnAbort_Click never finds it null.
        /// </summary>
        private CancellationTokenSource CTS;
        /// <summary>
        /// Stays -1 until InsertSession runs; it can be set even when the dialog ends with Abort,
        /// if the failure came after the session row was stored.
        /// </summary>
        public int SessionId
        {
            get { return sessionId; }
        }

        private int sessionId = -1;
        /// <summary>
        /// Each row must carry TYP, ID_DOK and NUMER for locking and messages, and the whole list
        /// is handed to KSeFDocPreparation.Prepare.
        /// </summary>
        private List<DataRow> dtDocuments = null;
        
        public KSeFExportInvoicesForm(List<DataRow> dtDocuments)
        {
            this.dtDocuments = dtDocuments;
            InitializeComponent();
        }

        /// <summary>
        /// As an async void handler it must not let exceptions escape, so the catch below handles
        /// every exception.
        /// </summary>
        private async void KSeFExportInvoicesForm_Shown(object sender, EventArgs e)
        {
            DaoKSeFExport daoKSeF = new DaoKSeFExport();
            DaoUser daoUser = new DaoUser();
            DaoGlobalSettings daoSett = new DaoGlobalSettings();
            DaoLock daoLock = new DaoLock();
            FbTransaction? lockTransaction = null;

            try
            {
                // Trailing slashes are trimmed so that formats such as "{0}/invoice/..." below do
                // not produce a double slash.
                string ksefUrl = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/');
                string? ksefQrUrl = ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/');
                // Only the exact string "true" turns this on.
                bool customerDataAnonymizationInTestMode = ConfigurationManager.AppSettings["AppSettings.KSeFCustomerDataAnonymizationInTestMode"] == "true";
                byte[]? certOfflineData = null;
                byte[]? keyOfflineData = null;
                string? offlinePswd = null;

                lbMessage.Text = "Weryfikacja blokad dokumenów...";

                daoLock.Open("company|" + Connection.CompanyName);
                // All document locks go into this single transaction, so the one rollback in
                // finally releases every one of them.
                lockTransaction = daoLock.BeginLockTransaction();

                var lockErrors = new List<string>();

                foreach (DataRow row in dtDocuments)
                {
                    // For example, TYP "FV " with ID_DOK 15 is locked as context "GM_FV" with id
                    // 15.
                    string lockContext = string.Format("GM_{0}", Convert.ToString(row["TYP"]).Trim());
                    if (!daoLock.SetLock(lockTransaction, lockContext, Convert.ToInt32(row["ID_DOK"])))
                    {
                        lockErrors.Add(string.Format("- {0} ({1})", row["NUMER"], Convert.ToString(row["TYP"]).Trim()));
                    }
                }

                // Every row is tried before this check, so the message lists all locked documents
                // at once, and nothing is sent if any lock failed.
                if (lockErrors.Count > 0)
                {
                    MessageBox.Show("Anulowano operację wysyłania faktur gdyż następujące dokumenty są zablokowane do edycji przez inną transakcje:\r\n\r\n" + string.Join("\r\n", lockErrors.ToArray()),
                              "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.Abort;
                    // Returning here still runs finally, which releases the locks already taken.
                    return;
                }


                lbMessage.Text = "Inicjalizacja połączenia z KSeF...";

                DataRow dr = daoUser.GetUserKSeFCertDetails(null, LogUser.Id);
                byte[] certData;
                byte[] keyData;
                string pswd;
                string taxid;

                // Both the online certificate and its key are required. The offline certificate is
                // optional and only decides whether a certificate QR URL is built.
                if (dr["CERTYFIKAT"] != DBNull.Value && dr["KLUCZ"] != DBNull.Value)
                {
                    (certData, keyData, pswd) = SymmetricEncryptor.DecodeCert(dr, isOnline: true);
                    taxid = GlobalSettings.CompanyTaxid;

                    if (dr["CERTYFIKAT_OFFLINE"] != DBNull.Value)
                    {
                        (certOfflineData, keyOfflineData, offlinePswd) = SymmetricEncryptor.DecodeCert(dr, isOnline: false);
                    }
                }
                else
                {
                    throw new Exception("Bieżący użytkownik nie posiada certyfikatu KSeF!");
                }

                // The tool is kept in Program.ksefTool and reused by later exports, but Initialize
                // runs each time with the current user's credentials.
                KSeFTool ksef = Program.ksefTool ?? (Program.ksefTool = new KSeFTool());
                ksef.Initialize(ksefUrl, ksefQrUrl, certData, keyData, pswd, taxid, AuthenticationTokenContextIdentifierType.Nip);

                lbMessage.Text = "Autoryzacja w systemie KSeF...";
                CTS = new CancellationTokenSource();
                btnAbort.Enabled = true;
                btnAbort.Update();
                await ksef.Authorize(CTS.Token);

                lbMessage.Text = "Wysyłanie faktur do KSeF...";
                // Anonymization is applied only when the URL contains "api-test" and the setting
                // is also on.
                bool testMode = ksefUrl.Contains("api-test") & customerDataAnonymizationInTestMode;
                Dictionary<string, (int statusCode, string xml, DateTime invoiceDate, string sha, string? onlineInvoiceLink, string? onlineInvoiceQr)> xmlInvoices =
                    KSeFDocPreparation.Prepare(dtDocuments, testMode);

                List<string> xmls = new List<string>();

                // Keys are copied first because the loop writes to the dictionary. inv is a tuple
                // copy, so its changes persist only through the write-back below.
                foreach (string key in xmlInvoices.Keys.ToList())
                {
                    var inv = xmlInvoices[key];

                    inv.statusCode = 1;

                    // Turns the Base64 hash into URL-safe form without padding, e.g. "ab+/cd=="
                    // becomes "ab-_cd".
                    string verificationCode = inv.sha
                        .Replace('+', '-')
                        .Replace('/', '_')
                        .TrimEnd('=');

                    // "yyy" prints the full four-digit year, so 5 March 2024 gives "05-03-2024".
                    // The tax id loses hyphens and spaces, e.g. "123-456-78-90" becomes
                    // "1234567890".
                    string lp = "{0}/invoice/{1}/{2:dd-MM-yyy}/{3}";
                    inv.onlineInvoiceLink = string.Format(lp, ksefQrUrl, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), inv.invoiceDate, verificationCode);

                    if (certOfflineData != null)
                    {
                        inv.onlineInvoiceQr = ksef.BuildCertificateVerificationUrl(ksefUrl, ksefQrUrl, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), inv.sha, certOfflineData, keyOfflineData, offlinePswd);
                    }

                    xmlInvoices[key] = inv;
                    // The batch carries only the XML, so invoices are tracked in storage by their
                    // dictionary keys.
                    xmls.Add(inv.xml);
                }

                // The session row (status 0) and its invoices (status 1, waiting) are stored
                // before the upload with an empty reference. The invoices' status 100 and the
                // reference are stored only after SendInvoiceBatch returns, so a failed upload
                // leaves a session that "Zarejestruj w KSeF" sends again.
                sessionId = daoKSeF.InsertSession(transaction: null, sessionType: 2, sessionRef: "", status: 0, time: DateTime.Now, user: LogUser.Name);
                daoKSeF.StoreSessionInvoices(sessionId, xmlInvoices, LogUser.Name, DateTime.Now);

                string batchSessionRef = await ksef.SendInvoiceBatch(KSeFTool.AccessToken.AccessToken, xmls, CTS.Token);

                // This overload receives only key-to-status pairs, so the XML and links stored
                // earlier are not passed again.
                daoKSeF.StoreSessionInvoices(sessionId, xmlInvoices.Keys.ToDictionary(key => key, key => 100), LogUser.Name, DateTime.Now);
                daoKSeF.UpdateSessionReference(transaction: null, sessionId, batchSessionRef);

                lbMessage.Text = "Zamykanie sesji wsadowej...";
                await Task.Delay(3000); // tworzenie paczki zajmuje trochę czasu, 3s powinno wystarczyc, poza tym jest czas w którym ksef narzuca limity
                await ksef.CloseBatchSession(batchSessionRef, KSeFTool.AccessToken.AccessToken, CTS.Token);

                lbMessage.Text = "Kończenie wysyłki...";
                await Task.Delay(500);

                // Setting DialogResult closes the modal dialog.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Cancellation from btnAbort surfaces as OperationCanceledException and is shown
                // as information rather than as an error report.
                if (ex is OperationCanceledException)
                {
                    MessageBox.Show("Przerwano operację wysyłania faktur!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    ErrorReportForm.Show(ex, "");
                }
                DialogResult = DialogResult.Abort;
            }
            finally
            {
                daoKSeF.Close();
                if (lockTransaction != null)
                {
                    // A rollback, even after success, ends the transaction used here only for
                    // SetLock, which frees every document lock.
                    lockTransaction.Rollback();
                }
                daoLock.Close();
            }
        }

        private void KSeFExportInvoicesForm_Load(object sender, EventArgs e)
        {
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            // The delays above take no token, so a click during them takes effect only at the next
            // KSeF call. Disabling the button prevents a second Cancel.
            CTS.Cancel();
            btnAbort.Enabled = false;
        }
    }
}
