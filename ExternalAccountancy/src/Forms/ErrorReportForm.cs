/*
 * Shows an exception in a modal dialog: its message in red at the top, and below it the optional
 * information followed by the exception's full text. The static Show creates the dialog, shows it
 * modally and disposes of it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Reports an error: its message, the extra information given and the details of the exception.
    /// </summary>
    public class ErrorReportForm : Form
    {
        private readonly TextBox txtDetails = new TextBox { Name = "txtDetails", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };

        public ErrorReportForm(Exception ex, string info)
        {
            Text = "Błąd";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 400);
            Label lblMessage = new Label { Name = "lblMessage", Text = ex.Message, Dock = DockStyle.Top, Height = 40, ForeColor = Color.DarkRed };
            Button btnClose = new Button { Name = "btnClose", Text = "Zamknij", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // A blank line separates the information from the exception; ex is turned into text
            // with ToString, which includes its type and stack trace.
            txtDetails.Text = (string.IsNullOrEmpty(info) ? "" : info + Environment.NewLine + Environment.NewLine) + ex;
            // The Fill box is added first so that it is docked last and takes the space left
            // between the Top label and the Bottom button.
            Controls.Add(txtDetails);
            Controls.Add(lblMessage);
            Controls.Add(btnClose);
            AcceptButton = CancelButton = btnClose;
        }

        /// <summary>
        /// Blocks until the dialog closes; the using block disposes of the form afterwards.
        /// </summary>
        public static void Show(Exception ex, string info = null)
        {
            using (ErrorReportForm form = new ErrorReportForm(ex, info))
            {
                form.ShowDialog();
            }
        }
    }
}
