/*
 * Sends the pending invoices of one stored session to KSeF as a batch and records the result. The
 * Shown handler decodes the user's certificate, initializes and authorizes the shared KSeFTool,
 * and loads each invoice whose status is empty or 1. It then sends them together, saves status 100
 * and the batch reference, and closes the batch session. The abort button cancels a token shared
 * by the awaited KSeF calls; cancellation and other errors both end with DialogResult Abort, and
 * success ends with OK.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using KSeF.Client.Core.Models.Authorization;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    public class KSeFExportInvoicesAltForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Created just before authorization, and the abort button stays disabled until then
        /// because its handler calls Cancel on this field.
        /// </summary>
        private CancellationTokenSource CTS;

        #region properties

        /// <summary>
        /// Exposes the session id given to the constructor, which nothing here changes afterwards.
        /// </summary>
        private int sessionId = -1; public int SessionId { get { return sessionId; } }

        #endregion

        private System.Windows.Forms.Label lbMessage;
        private DevExpress.XtraEditors.MarqueeProgressBarControl mrProgress;

        private List<DataRow> dtDocuments = null;

        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.SimpleButton btnAbort;
        public KSeFExportInvoicesAltForm(int sessionId)
        {
            this.sessionId = sessionId;
            InitializeComponent();
        }

        /// <summary>
        /// This is an async void handler, so every error, including cancellation, has to be caught
        /// inside it.
        /// </summary>
        private async void KSeFExportInvoicesAltForm_Shown(object sender, System.EventArgs e)
        {
            var daoKSeF = new DaoKSeFExport();
            var daoUser = new DaoUser();
            var daoSett = new DaoGlobalSettings();
            KSeFTool ksef;
            try
            {

                string ksefUrl = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/');
                string ksefQrUrl = ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/');
                var customerDataAnonymizationInTestMode = ConfigurationManager.AppSettings["AppSettings.KSeFCustomerDataAnonymizationInTestMode"] == "true";
                byte[] certOfflineData = null, keyOfflineData = null;
                string offlinePswd = null;

                lbMessage.Text = "Inicjalizacja połączenia z KSeF...";
                DataRow dr = daoUser.GetUserKSeFCertDetails(null, LogUser.Id);
                byte[] certData, keyData;
                string pswd, taxid;
                // Both certificate and key must be present; otherwise the exception goes straight
                // to the catch block and nothing is sent. The offline pair is decoded only in the
                // first case, with false as the flag where the main pair uses true.
                if (dr["CERTYFIKAT"] != DBNull.Value && dr["KLUCZ"] != DBNull.Value)
                {
                    (certData, keyData, pswd) = SymmetricEncryptor.DecodeCert(dr, true);
                    taxid = GlobalSettings.CompanyTaxid;
                    if (dr["CERTYFIKAT_OFFLINE"] != DBNull.Value)
                    {
                        (certOfflineData, keyOfflineData, offlinePswd) = SymmetricEncryptor.DecodeCert(dr, false);
                    }
                }
                else
                {
                    throw new Exception("Bieżący użytkownik nie posiada certyfikatu KSeF!");
                }

                // Reuses the application-wide KSeFTool, creating and storing it on first use, then
                // initializes it with this user's certificate on every run.
                ksef = Program.ksefTool ??= new KSeFTool();
                ksef.Initialize(ksefUrl, ksefQrUrl, certData, keyData, pswd, taxid);

                // *** SESJA KSeF ***

                lbMessage.Text = "Autoryzacja w systemie KSeF...";
                CTS = new System.Threading.CancellationTokenSource();
                // The button is enabled only once CTS exists, since btnAbort_Click calls
                // CTS.Cancel.
                btnAbort.Enabled = true;
                btnAbort.Update();

                // *** AUTORYZACJA ***

                await ksef.Authorize(CTS.Token); 
                
                lbMessage.Text = "Wysyłanie faktur do KSeF...";

                var testMode = ksefUrl.Contains("api-test") && customerDataAnonymizationInTestMode;

                var dt = daoKSeF.GetSessionInvoices(null, sessionId);
                var ksefStatuses = new Dictionary<string, int>();
                var xmls = new List<string>();
                foreach (DataRow drInv in dt.Rows)
                {
                    // Rows with no status or status 1 are sent; any other status, e.g. 100 from an
                    // earlier send, is skipped.
                    if (drInv["STATUS_KSEF"] != DBNull.Value && Convert.ToInt32(drInv["STATUS_KSEF"]) != 1)
                    {
                        continue;
                    }

                    byte[] drXml = daoKSeF.GetSessionInvoiceXml(null, Convert.ToString(drInv["ID_FAKTURY"]));
                    // A missing XML stops the whole batch before anything is sent.
                    if (drXml == null) throw new Exception("Brak definicji dokumentu XML dla faktury nr: " + Convert.ToString(drInv["NUMER"]));
                    string xml = System.Text.Encoding.UTF8.GetString(drXml);
                    xmls.Add(xml);
                    // Dictionary.Add throws on a repeated invoice id, so each id may appear only
                    // once in the session.
                    ksefStatuses.Add(Convert.ToString(drInv["ID_FAKTURY"]), 100);

                }
                // This fires when every row was skipped, e.g. all of them were already sent.
                if (ksefStatuses.Count == 0) throw new Exception("Bieżąca sesja nie zawiera faktury przeznaczonych do rejestracji w KSeF.");
                // The batch uses the token obtained by Authorize and read from the static
                // AccessToken. Statuses and the batch reference are saved after this returns but
                // before closing, so a failure while closing leaves them recorded.
                string batchSessionRef = await ksef.SendInvoiceBatch(KSeFTool.AccessToken.AccessToken, xmls, CTS.Token);

                // zapisywanie stanu wysylki faktur
                daoKSeF.StoreSessionInvoices(sessionId, ksefStatuses, LogUser.Name, DateTime.Now);
                // zapisanie to na bazie numeru referencyjnego sesji wsadowej
                daoKSeF.UpdateSessionReference(null, sessionId, batchSessionRef);

                lbMessage.Text = "Zamykanie sesji wsadowej...";
                // This three-second wait before CloseBatchSession gets no token, so Cancel takes
                // effect only at the next awaited call.
                await System.Threading.Tasks.Task.Delay(3000);

                // zamykanie sesji wsadowej
                await ksef.CloseBatchSession(batchSessionRef, KSeFTool.AccessToken.AccessToken, CTS.Token);

                lbMessage.Text = "Kończenie wysyłki...";
                await System.Threading.Tasks.Task.Delay(500);
                // *** KONIEC ***

                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Matches OperationCanceledException and its subclasses such as
                // TaskCanceledException, so a cancelled run shows the information message instead
                // of the error report.
                if (ex is OperationCanceledException)
                {
                    MessageBox.Show("Przerwano operację wysyłania faktur!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    ErrorReportForm.Show(ex, "");
                }
                // Cancellation and failure both return Abort, so the caller cannot tell them apart
                // by DialogResult.
                this.DialogResult = DialogResult.Abort;
            }
            finally
            {
                // Runs on every path: success, cancellation or failure.
                daoKSeF.Close();
            }
        }

        private void KSeFExportInvoicesAltForm_Load(object sender, System.EventArgs e)
        {

        }

        private void btnAbort_Click(object sender, System.EventArgs e)
        {
            // The button can only be clicked after the handler enabled it, so CTS is already set;
            // disabling the button blocks a second Cancel.
            CTS.Cancel();
            btnAbort.Enabled = false;
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            mrProgress = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            lbMessage = new System.Windows.Forms.Label();
            btnAbort = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)mrProgress.Properties).BeginInit();
            SuspendLayout();
            // 
            // mrProgress
            // 
            mrProgress.EditValue = 0;
            mrProgress.Location = new System.Drawing.Point(12, 33);
            mrProgress.Name = "mrProgress";
            mrProgress.Size = new System.Drawing.Size(388, 18);
            mrProgress.TabIndex = 0;
            // 
            // lbMessage
            // 
            lbMessage.AutoSize = true;
            lbMessage.Location = new System.Drawing.Point(12, 9);
            lbMessage.Name = "lbMessage";
            lbMessage.Size = new System.Drawing.Size(57, 15);
            lbMessage.TabIndex = 1;
            lbMessage.Text = "Gotowy...";
            // 
            // btnAbort
            // 
            btnAbort.Enabled = false;
            btnAbort.Location = new System.Drawing.Point(173, 60);
            btnAbort.Name = "btnAbort";
            btnAbort.Size = new System.Drawing.Size(68, 25);
            btnAbort.TabIndex = 12;
            btnAbort.Text = "Przerwij";
            btnAbort.Click += btnAbort_Click;
            // 
            // KSeFExportInvoicesAltForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(412, 97);
            ControlBox = false;
            Controls.Add(btnAbort);
            Controls.Add(lbMessage);
            Controls.Add(mrProgress);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximumSize = new System.Drawing.Size(428, 136);
            MinimumSize = new System.Drawing.Size(428, 136);
            Name = "KSeFExportInvoicesAltForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "KSeF";
            Load += KSeFExportInvoicesAltForm_Load;
            Shown += KSeFExportInvoicesAltForm_Shown;
            ((System.ComponentModel.ISupportInitialize)mrProgress.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
