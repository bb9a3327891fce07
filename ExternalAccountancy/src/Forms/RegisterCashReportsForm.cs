/*
 * Shows a progress dialog that registers cash report documents on a background worker and returns
 * summary counts. Showing the form sizes the bar and starts the worker, which registers each
 * document in turn, writes one account log row for each and reports its position. Cancel only
 * requests a stop. When the worker ends, the dialog reports OK and the caller reads Result.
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
	public class RegisterCashReportsForm : XtraForm {
		private DevExpress.XtraEditors.ProgressBarControl pbProgress;
		private SimpleButton btnCancel;
		private BackgroundWorker bwRegister;
		List<DaoExternalCashReportDocument> documents = null;
		private Dictionary<string, DaoAccountPatterns> patterns = null;
		private string acccountPrefix = null;
		private string sourceFile = null;
		/// <summary>
		/// Filled by the worker with total, newdoc, errors and skipped, or exception if the loop
		/// itself fails; Add allows each key only once.
		/// </summary>
		private Dictionary<string, object> result = new Dictionary<string, object>();
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Dictionary<string, object> Result {
			get { return result; }
			set { result = value; }
		}
		bool commonCustomerNumeration = false;
		private bool customerAccountAsTaxid = false;
		private System.ComponentModel.IContainer components = null;
		public RegisterCashReportsForm(Dictionary<string, DaoAccountPatterns> patterns, bool customerAccountAsTaxid, string acccountPrefix, bool commonCustomerNumeration, string sourceFile, List<DaoExternalCashReportDocument> documents) {
			this.documents = documents;
			this.patterns = patterns;
			this.customerAccountAsTaxid = customerAccountAsTaxid;
			this.acccountPrefix = acccountPrefix;
			this.sourceFile = sourceFile;
			this.commonCustomerNumeration = commonCustomerNumeration;
			InitializeComponent();
		}
		private void RegisterCashReportsForm_Shown(object sender, EventArgs e) {
			// With the maximum at Count, the last reported position fills the bar.
			pbProgress.Properties.Maximum = documents.Count;
			bwRegister.RunWorkerAsync();
		}
		private void btnCancel_Click(object sender, EventArgs e) {
			if (bwRegister.IsBusy) {
				// The request is seen only at the top of the next loop pass, so the current
				// document still finishes and is logged.
				bwRegister.CancelAsync();
				btnCancel.Enabled = false;
			}
		}
		private void bwRegister_DoWork(object sender, DoWorkEventArgs e) {
			try {
				DaoAccountLog daoAccountLog = new DaoAccountLog();
				// Taken once, so every log row from this run shares one start time.
				DateTime started = DateTime.Now;
				int total = documents.Count;
				int newDocuments = 0;
				int errorRegistrations = 0;
				int alreadyRegistered = 0;
				int i = 1;
				foreach (var ed in documents) {
					// Counts so far are stored before returning, so a cancelled run still reports
					// partial totals.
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
						r = ed.Register(patterns, customerAccountAsTaxid, acccountPrefix, commonCustomerNumeration, LogUser.Name);
						if (r.Error != null)
							errorRegistrations++;
						else {
							if (r.AlreadyRegistered)
								alreadyRegistered++;
							else
								newDocuments++;
						}
					}
					catch (Exception rex) {
						ex_mess = rex.Message;
						ex_stack = rex.StackTrace;
					}
					finally {
						// Logged status is 2 for an error, 0 for already registered and 1 for new;
						// for example, Error null with AlreadyRegistered true logs 0.
						if (r != null)
							daoAccountLog.InsertAccountLog(null, r.AccountDocumentId, r.Error != null ? 2 : r.AlreadyRegistered ? 0 : 1, started, DateTime.Now, Path.GetFileName(this.sourceFile), r.AccountDocumentNumber, r.SourceDocumentNumber, r.Error != null ? r.Error.Message : null, r.Error != null ? r.Error.StackTrace : null, LogUser.Name, -1);
						else {
							// r is null only when Register threw, so the row gets id -1, status 2
							// and the caught exception text, and the error is counted here.
							daoAccountLog.InsertAccountLog(null, -1, 2, started, DateTime.Now, Path.GetFileName(this.sourceFile), null, ed.DocumentNumber, ex_mess, ex_stack, LogUser.Name, -1);

							errorRegistrations++;
						}
					}
					i++;
				}
				result.Add("total", total);
				result.Add("newdoc", newDocuments);
				result.Add("errors", errorRegistrations);
				result.Add("skipped", alreadyRegistered);
			}
			catch (Exception ex) {
				result.Add("exception", ex.Message);
			}
		}
		private void bwRegister_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			// UserState is the 1-based index sent before each document; with 3 documents the bar
			// moves to 1, 2, 3.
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
			this.pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
			this.btnCancel = new SimpleButton();
			this.bwRegister = new BackgroundWorker();
			((ISupportInitialize)(this.pbProgress.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// pbProgress
			// 
			this.pbProgress.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.pbProgress.Location = new Point(12, 12);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new Size(378, 18);
			this.pbProgress.TabIndex = 4;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.btnCancel.Location = new Point(148, 43);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(101, 37);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Przerwij";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// bwRegister
			// 
			this.bwRegister.WorkerReportsProgress = true;
			this.bwRegister.WorkerSupportsCancellation = true;
			this.bwRegister.DoWork += new DoWorkEventHandler(this.bwRegister_DoWork);
			this.bwRegister.ProgressChanged += new ProgressChangedEventHandler(this.bwRegister_ProgressChanged);
			this.bwRegister.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwRegister_RunWorkerCompleted);
			// 
			// RegisterCashReportsForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(402, 92);
			this.ControlBox = false;
			this.Controls.Add(this.pbProgress);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Name = "RegisterCashReportsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Rejestracja dokumentów";
			this.Shown += new EventHandler(this.RegisterCashReportsForm_Shown);
			((ISupportInitialize)(this.pbProgress.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
