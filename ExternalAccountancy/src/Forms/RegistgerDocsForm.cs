/*
 * Shows a progress dialog that registers documents under a chosen accounting mode on a background
 * worker, logs each attempt and returns counts plus any newly created customers. Showing the form
 * sizes the bar and starts the worker. The worker reports each document's 1-based position and
 * checks for cancellation between documents. When it ends, the dialog reports OK and the caller
 * reads Result.
 */
using DevExpress.XtraEditors;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace ExternalAccountancy.Forms {
	public class RegistgerDocsForm : XtraForm {
		private SimpleButton btnCancel;
		private DevExpress.XtraEditors.ProgressBarControl pbProgress;
		private BackgroundWorker bwRegister;
		/// <summary>
		/// Filled by the worker with total, newdoc, errors and skipped, plus newCustomers when any
		/// were created, or exception if the loop itself fails; Add allows each key only once.
		/// </summary>
		private Dictionary<string, object> result = new Dictionary<string, object>();
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Dictionary<string, object> Result {
			get { return result; }
			set { result = value; }
		}
		/// <summary>
		/// Passed to every Register call.
		/// </summary>
		AccountingMode accountingMode = AccountingMode.Micro;
		List<DaoExternalDocument> documents = null;
		Dictionary<string, DaoAccountPatterns> patterns = null;
		string acccountPrefix = null;
		string sourceFile = null;
		bool commonCustomerNumeration = false;
		private bool customerAccountAsTaxid = false;
		/// <summary>
		/// With ControlBox off, the cancel button is the only way to stop the run from the dialog.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public RegistgerDocsForm(AccountingMode accountingMode, Dictionary<string, DaoAccountPatterns> patterns, bool customerAccountAsTaxid, string acccountPrefix, bool commonCustomerNumeration, string sourceFile, List<DaoExternalDocument> documents) {
			this.accountingMode = accountingMode;
			this.documents = documents;
			this.patterns = patterns;
			this.customerAccountAsTaxid = customerAccountAsTaxid;
			this.acccountPrefix = acccountPrefix;
			this.sourceFile = sourceFile;
			this.commonCustomerNumeration = commonCustomerNumeration;
			InitializeComponent();
		}
		private void btnCancel_Click(object sender, EventArgs e) {
			if (bwRegister.IsBusy) {
				// Only seen at the top of the next loop pass, so the current document finishes and
				// is logged first.
				bwRegister.CancelAsync();
				btnCancel.Enabled = false;
			}
		}
		private void RegistgerDocsForm_Shown(object sender, EventArgs e) {
			// With the maximum at Count, the final position i equal to Count fills the bar.
			pbProgress.Properties.Maximum = documents.Count;
			bwRegister.RunWorkerAsync();
		}
		private void bwRegister_DoWork(object sender, DoWorkEventArgs e) {
			try {
				DaoAccountLog daoAccountLog = new DaoAccountLog();
				DaoKSeFImport daoKSeFImport = new DaoKSeFImport();
				DateTime started = DateTime.Now;
				List<string> newCustomers = new List<string>();
				int total = documents.Count;
				int newDocuments = 0;
				int errorRegistrations = 0;
				int alreadyRegistered = 0;
				int i = 1;
				foreach (var ed in documents) {
					// Partial counts are stored before returning, but newCustomers is not added on
					// this path.
					if (bwRegister.CancellationPending) {
						result.Add("total", total);
						result.Add("newdoc", newDocuments);
						result.Add("errors", errorRegistrations);
						result.Add("skipped", alreadyRegistered);
						e.Cancel = true;
						return;
					}
					bwRegister.ReportProgress(0, i);
					DaoExternalAccountDocumentRegisterResult r = null;
					string ex_mess = null;
					string ex_stack = null;
					try {
						r = ed.Register(this.accountingMode, patterns, customerAccountAsTaxid, acccountPrefix, commonCustomerNumeration, LogUser.Name);
						if (r.Error != null)
							errorRegistrations++;
						else {
							if (r.AlreadyRegistered)
								alreadyRegistered++;
							else {
								newDocuments++;
								// Customers are gathered only from newly registered documents, not
								// from skipped or failed ones.
								if (!string.IsNullOrEmpty(r.NewCustomer))
									newCustomers.Add(r.NewCustomer);
							}
						}
					}
					catch (Exception rex) {
						ex_mess = rex.Message;
						ex_stack = rex.StackTrace;
					}
					finally {
						// Status 2 means error, 0 already registered and 1 new; each row also
						// carries the document's KSeFDocId.
						if (r != null)
							daoAccountLog.InsertAccountLog(null, r.AccountDocumentId, r.Error != null ? 2 : r.AlreadyRegistered ? 0 : 1, started, DateTime.Now, Path.GetFileName(this.sourceFile), r.AccountDocumentNumber, r.SourceDocumentNumber, r.Error != null ? r.Error.Message : null, r.Error != null ? r.Error.StackTrace : null, LogUser.Name,ed.KSeFDocId);
						else {
							// r stays null only when Register threw, so this row uses id -1,
							// status 2 and the caught exception, and the error is counted here.
							daoAccountLog.InsertAccountLog(null, -1, 2, started, DateTime.Now, Path.GetFileName(this.sourceFile), null, ed.DocumentNumber, ex_mess, ex_stack, LogUser.Name, ed.KSeFDocId);

							errorRegistrations++;
						}
					}
					i++;
				}
				result.Add("total", total);
				result.Add("newdoc", newDocuments);
				result.Add("errors", errorRegistrations);
				result.Add("skipped", alreadyRegistered);
				// Names are joined with "\r\n\t", so ["A","B"] becomes "A", a line break, a tab
				// and then "B".
				if (newCustomers.Count > 0)
					result.Add("newCustomers", string.Join("\r\n\t", newCustomers));
			}
			catch (Exception ex) {
				result.Add("exception", ex.Message);
			}
		}
		private void bwRegister_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			// UserState holds the index i sent before each document.
			pbProgress.Position = (int)e.UserState;
		}
		private void bwRegister_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// OK is set even after cancellation or an exception, so the outcome shows only in the
			// Result keys.
			this.DialogResult = DialogResult.OK;
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.btnCancel = new SimpleButton();
			this.pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
			this.bwRegister = new BackgroundWorker();
			((ISupportInitialize)(this.pbProgress.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btnCancel.Location = new Point(148, 43);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(101, 37);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Przerwij";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// pbProgress
			// 
			this.pbProgress.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pbProgress.Location = new Point(12, 12);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new Size(378, 18);
			this.pbProgress.TabIndex = 2;
			// 
			// bwRegister
			// 
			this.bwRegister.WorkerReportsProgress = true;
			this.bwRegister.WorkerSupportsCancellation = true;
			this.bwRegister.DoWork += new DoWorkEventHandler(this.bwRegister_DoWork);
			this.bwRegister.ProgressChanged += new ProgressChangedEventHandler(this.bwRegister_ProgressChanged);
			this.bwRegister.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwRegister_RunWorkerCompleted);
			// 
			// RegistgerDocsForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(402, 92);
			this.ControlBox = false;
			this.Controls.Add(this.pbProgress);
			this.Controls.Add(this.btnCancel);
			this.Name = "RegistgerDocsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Rejestracja dokumentów";
			this.Shown += new EventHandler(this.RegistgerDocsForm_Shown);
			((ISupportInitialize)(this.pbProgress.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
