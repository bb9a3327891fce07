/*
 * Gives a user control a one-time shown notification on its first paint and a cancellable close.
 * Close first asks OnClose subscribers, and if none cancels, it disposes the control, suppresses
 * finalization and destroys the window handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ExternalAccountancy.Controls {
    public class BaseControl : UserControl {

        public delegate void OnCloseDelegate(object sender, FormClosingEventArgs args);
        public event OnCloseDelegate OnClose;

        public delegate void OnShownDelegate(object sender, EventArgs args);
        public event OnShownDelegate OnShown;

        private bool shown = false;

        public BaseControl() {
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            if (!shown) {
                if (OnShown != null) {
                    // The flag is set only when a handler exists, so a handler attached after
                    // earlier paints still fires on the next paint.
                    shown = true;
                    OnShown(this, EventArgs.Empty);
                }
            }
        }

        public bool Close() {
            if (OnClose != null) {
                // Cancel starts false; a subscriber that sets it keeps the control alive and makes
                // Close return false.
                FormClosingEventArgs args = new FormClosingEventArgs(CloseReason.UserClosing, false);
                OnClose(this, args);
                if (args.Cancel)
                    return false;
            }
            Dispose(true);
            GC.SuppressFinalize(this);
            DestroyHandle();
            return true;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            SuspendLayout();
            // 
            // BaseControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "BaseControl";
            Padding = new System.Windows.Forms.Padding(4);
            Size = new System.Drawing.Size(304, 271);
            ResumeLayout(false);

        }
    }
}
