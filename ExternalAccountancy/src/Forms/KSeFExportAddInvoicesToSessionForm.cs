/*
 * Locks each selected document, builds KSeF invoice XML for it, attaches verification links and
 * saves the result to an existing session. The rows and the session id come through the
 * constructor, and the Shown handler works through five steps, moving the progress bar from 1 to
 * 5. All locks are taken inside one transaction that the finally block rolls back, so they last
 * only while this dialog works. The caller reads the outcome from DialogResult: OK on success,
 * Abort on a lock conflict or any exception.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    public class KSeFExportAddInvoicesToSessionForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbMessage;
        private DevExpress.XtraEditors.ProgressBarControl mrProgress;

        /// <summary>
        /// Session that receives the invoices; the constructor sets it, and -1 is only the default
        /// before that.
        /// </summary>
        private int sessionId = -1;
        /// <summary>
        /// Source rows; each must carry the TYP, ID_DOK and NUMER columns read below, and the whole
        /// list is also passed to KSeFDocPreparation.Prepare.
        /// </summary>
        private List<DataRow> dtDocuments = null;

        private System.ComponentModel.IContainer components = null;

        public KSeFExportAddInvoicesToSessionForm(int sessionId, List<DataRow> dtDocuments)
        {
            this.sessionId = sessionId;
            this.dtDocuments = dtDocuments;
            InitializeComponent();
        }

        /// <summary>
        /// This is an async void handler, so nothing awaits it and every failure has to be caught
        /// inside it.
        /// </summary>
        private async void KSeFExportAddInvoicesToSessionForm_Shown(object sender, System.EventArgs e)
        {
            var daoKSeF = new DaoKSeFExport();
            var daoUser = new DaoUser();
            var daoLock = new DaoLock();
            FbTransaction lockTransaction = null;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Five steps match the positions 1 to 5 set below, so the bar is full once saving
                // ends.
                mrProgress.Properties.Maximum = 5;

                lbMessage.Text = "Weryfikacja blokad edycji dokumentów..."; mrProgress.Position = 1; this.Update();
                daoLock.Open("company|" + Connection.CompanyName);
                // One transaction holds every lock, and the finally block rolls it back, so the
                // locks end with this operation.
                lockTransaction = daoLock.BeginLockTransaction();
                List<string> lockErrors = new List<string>();
                foreach (DataRow row in dtDocuments)
                {
                    // ustaw blokadę na dokumencie w sesji
                    string lockContext = $"GM_{Convert.ToString(row["TYP"]).Trim()}";
                    // The lock context is GM_ plus the trimmed type, e.g. TYP 'FV ' gives 'GM_FV'.
                    // A false result collects the row instead of stopping, so the message can list
                    // every blocked document at once.
                    if (!daoLock.SetLock(lockTransaction, lockContext, Convert.ToInt32(row["ID_DOK"])))
                    {
                        lockErrors.Add($"- {row["NUMER"]} ({Convert.ToString(row["TYP"]).Trim()})");
                    }
                    // Repaints the dialog between rows, because this loop runs on the UI thread.
                    this.Update();
                }

                // badanie czy udalo się zablokować wszystkie faktury
                if (lockErrors.Count > 0)
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show(
                        "Anulowano operację dodawania faktur do sesji gdyż następujące dokumenty są zablokowane do edycji przez inną transakcje:\r\n\r\n" +
                        string.Join("\r\n", lockErrors.ToArray()), "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning here still runs the finally block, which rolls back the locks
                    // already taken.
                    this.DialogResult = DialogResult.Abort;
                    return;
                }

                lbMessage.Text = "Tworzenie dokumentów XML..."; mrProgress.Position = 2; this.Update();
                // A missing key yields null and TrimEnd then throws, which lands in the catch
                // block. Trimming the trailing slash keeps single slashes in the URLs joined
                // below.
                string ksefUrl = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/');
                string ksefQrUrl = ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/');
                // Only the exact text 'true' turns this on; 'True' does not.
                var customerDataAnonymizationInTestMode = ConfigurationManager.AppSettings["AppSettings.KSeFCustomerDataAnonymizationInTestMode"] == "true";
                DataRow dr = daoUser.GetUserKSeFCertDetails(null, LogUser.Id);
                byte[] certOfflineData = null, keyOfflineData = null;
                string offlinePswd = null;
                // The offline certificate is optional, and without it no second QR link is built.
                if (dr["CERTYFIKAT_OFFLINE"] != DBNull.Value)
                {
                    (certOfflineData, keyOfflineData, offlinePswd) = SymmetricEncryptor.DecodeCert(dr, false);
                }

                var ksef = new KSeFTool();

                // Both conditions are needed, e.g. a test URL with the setting 'false' gives
                // false.
                var testMode = ksefUrl.Contains("api-test") && customerDataAnonymizationInTestMode;

                var xmlInvoices = ExternalAccountancy.Dao.KSeFDocPreparation.Prepare(dtDocuments, testMode);

                lbMessage.Text = "Tworzenie linków do dokumentów..."; mrProgress.Position = 3; this.Update();
                var xmls = new List<string>();
                foreach (var key in xmlInvoices.Keys.ToList())
                {
                    var inv = xmlInvoices[key];
                    // generowanie linku do faktury
                    var verificationCode = inv.hashSHA256Base64.Replace('+', '-').Replace('/', '_').TrimEnd('=');
                    // Dashes and spaces are removed from the tax id, e.g. '123-456 78 90' becomes
                    // '1234567890'.
                    inv.qrUrl1 = $"{ksefQrUrl}/invoice/{GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", "")}/{inv.dateIssue:dd-MM-yyy}/{verificationCode}";
                    if (certOfflineData != null)
                    {
                        inv.qrUrl2 = ksef.BuildCertificateVerificationUrl(ksefUrl, ksefQrUrl, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), inv.hashSHA256Base64, certOfflineData, keyOfflineData, offlinePswd);
                    }
                    inv.status = 1; // Oczekujący - do wysłania
                    // Writing the item back under its key puts the new links and status into the
                    // dictionary that StoreSessionInvoices receives.
                    xmlInvoices[key] = inv;
                    xmls.Add(inv.xmlDoc);
                    this.Update();
                }
                lbMessage.Text = "Zapisywanie dokumentów..."; mrProgress.Position = 4; this.Update();
                // Everything is stored in one call after all links are built, so an exception in
                // the loop saves nothing from this run.
                daoKSeF.StoreSessionInvoices(sessionId, xmlInvoices, LogUser.Name, DateTime.Now);

                mrProgress.Position = 5;
                // The short pause keeps the full bar visible before the dialog closes.
                await System.Threading.Tasks.Task.Delay(250);

                Cursor = Cursors.Default;
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                ErrorReportForm.Show(ex, "");
                this.DialogResult = DialogResult.Abort;
            }
            finally
            {
                // Null when Open or BeginLockTransaction threw, so there is nothing to roll back.
                if (lockTransaction != null)
                {
                    lockTransaction.Rollback();
                }
                daoLock.Close();
            }
        }

        private void KSeFExportAddInvoicesToSessionForm_Load(object sender, System.EventArgs e)
        {

        }

        private void btnAbort_Click(object sender, System.EventArgs e)
        {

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
            lbMessage = new Label();
            mrProgress = new DevExpress.XtraEditors.ProgressBarControl();
            ((System.ComponentModel.ISupportInitialize)mrProgress.Properties).BeginInit();
            SuspendLayout();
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
            // mrProgress
            // 
            mrProgress.Location = new System.Drawing.Point(12, 33);
            mrProgress.Name = "mrProgress";
            mrProgress.Size = new System.Drawing.Size(374, 18);
            mrProgress.TabIndex = 0;
            // 
            // KSeFExportAddInvoicesToSessionForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(398, 68);
            ControlBox = false;
            Controls.Add(lbMessage);
            Controls.Add(mrProgress);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "KSeFExportAddInvoicesToSessionForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "KSeF";
            Load += KSeFExportAddInvoicesToSessionForm_Load;
            Shown += KSeFExportAddInvoicesToSessionForm_Shown;
            ((System.ComponentModel.ISupportInitialize)mrProgress.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
