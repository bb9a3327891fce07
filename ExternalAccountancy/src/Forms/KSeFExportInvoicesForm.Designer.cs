namespace ExternalAccountancy.Forms
{
    partial class KSeFExportInvoicesForm
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.MarqueeProgressBarControl mrProgress;
        private System.Windows.Forms.Label lbMessage;
        private DevExpress.XtraEditors.SimpleButton btnAbort;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mrProgress = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.lbMessage = new System.Windows.Forms.Label();
            this.btnAbort = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.mrProgress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // mrProgress
            // 
            this.mrProgress.EditValue = 0;
            this.mrProgress.Location = new System.Drawing.Point(12, 33);
            this.mrProgress.Name = "mrProgress";
            this.mrProgress.Size = new System.Drawing.Size(374, 18);
            this.mrProgress.TabIndex = 0;
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = true;
            this.lbMessage.Location = new System.Drawing.Point(12, 9);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(57, 15);
            this.lbMessage.TabIndex = 1;
            this.lbMessage.Text = "Gotowy...";
            // 
            // btnAbort
            // 
            this.btnAbort.Enabled = false;
            this.btnAbort.Location = new System.Drawing.Point(164, 59);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(68, 25);
            this.btnAbort.TabIndex = 12;
            this.btnAbort.Text = "Przerwij";
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // KSeFExportInvoicesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(398, 96);
            this.ControlBox = false;
            this.Controls.Add(this.btnAbort);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.mrProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximumSize = new System.Drawing.Size(414, 135);
            this.MinimumSize = new System.Drawing.Size(414, 135);
            this.Name = "KSeFExportInvoicesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "KSeF";
            this.Load += new System.EventHandler(this.KSeFExportInvoicesForm_Load);
            this.Shown += new System.EventHandler(this.KSeFExportInvoicesForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.mrProgress.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
