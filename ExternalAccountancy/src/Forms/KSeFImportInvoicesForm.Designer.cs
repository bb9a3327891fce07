namespace ExternalAccountancy.Forms
{
	partial class KSeFImportInvoicesForm
	{
		private System.ComponentModel.IContainer components = null;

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
			mrProgress.Size = new System.Drawing.Size(374, 18);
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
			btnAbort.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnAbort.Enabled = false;
			btnAbort.Location = new System.Drawing.Point(164, 59);
			btnAbort.Name = "btnAbort";
			btnAbort.Size = new System.Drawing.Size(68, 25);
			btnAbort.TabIndex = 12;
			btnAbort.Text = "Przerwij";
			btnAbort.Click += btnAbort_Click;
			// 
			// KSeFImportInvoicesForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(398, 96);
			ControlBox = false;
			Controls.Add(btnAbort);
			Controls.Add(lbMessage);
			Controls.Add(mrProgress);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximumSize = new System.Drawing.Size(414, 135);
			Name = "KSeFImportInvoicesForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "KSeF";
			Load += KSeFImportInvoicesForm_Load;
			Shown += KSeFImportInvoicesForm_Shown;
			((System.ComponentModel.ISupportInitialize)mrProgress.Properties).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private DevExpress.XtraEditors.MarqueeProgressBarControl mrProgress;
		private System.Windows.Forms.Label lbMessage;
		private DevExpress.XtraEditors.SimpleButton btnAbort;
	}
}
