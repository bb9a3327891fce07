/*
 * Applies one status value to every invoice header id in a list, inside a single database
 * transaction, while showing a progress bar. All the work runs in the Shown handler, and the
 * caller reads DialogResult afterwards: OK means every update was committed, Cancel means they
 * were rolled back after an error report.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    public class KSeFSetInvoicesStatusForm : Form
    {
        private DevExpress.XtraEditors.ProgressBarControl pbProgress;
        private Label label1;
        private List<int> ids = new List<int>();
        private int status = 0;
        private IContainer components = null;

        public KSeFSetInvoicesStatusForm(List<int> ids, int status)
        {
            this.ids = ids;
            this.status = status;
            InitializeComponent();
        }

        private async void KSeFSetInvoicesStatusForm_Shown(object sender, EventArgs e)
        {
            var dao = new DaoKSeFImport();
            FbTransaction transaction = null;

            try
            {
                dao.Open("company|" + Connection.CompanyName);

                pbProgress.Properties.Maximum = ids.Count;
                label1.Text = "Zapisywanie statusów...";
                this.Update();

                // All updates share this one transaction, so a failure on any id leaves none of
                // them applied.
                transaction = dao.BeginWritableTransaction();

                int i = 1;
                foreach (var id in ids)
                {
                    dao.UpdateInvoiceHeaderStatus(transaction, id, status, DateTime.Now, LogUser.Name);
                    // Counting starts at 1, so after the last id Position equals Maximum; three
                    // ids give positions 1, 2, 3.
                    pbProgress.Position = i++;
                    // The handler never awaits, so this loop runs on the UI thread and Update
                    // forces a repaint after each row.
                    this.Update();
                }

                this.Update();
                Thread.Sleep(500);

                transaction.Commit();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // The exception may come from Open or before the transaction exists, hence the
                // null check.
                transaction?.Rollback();
                ErrorReportForm.Show(ex, "");
                DialogResult = DialogResult.Cancel;
                Close();
            }
            finally
            {
                // Runs on both paths, after the commit or after the rollback.
                dao.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
            label1 = new Label();
            ((ISupportInitialize)pbProgress.Properties).BeginInit();
            SuspendLayout();
            // 
            // pbProgress
            // 
            pbProgress.Location = new Point(12, 33);
            pbProgress.Name = "pbProgress";
            pbProgress.Size = new Size(410, 18);
            pbProgress.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(50, 15);
            label1.TabIndex = 1;
            label1.Text = "Czekaj...";
            // 
            // KSeFSetInvoicesStatusForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(434, 67);
            ControlBox = false;
            Controls.Add(label1);
            Controls.Add(pbProgress);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "KSeFSetInvoicesStatusForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "KSeF";
            Shown += new EventHandler(KSeFSetInvoicesStatusForm_Shown);
            ((ISupportInitialize)pbProgress.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
