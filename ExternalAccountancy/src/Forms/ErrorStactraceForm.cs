/*
 * Shows a given text read-only in a box that fills the dialog, above a close button that also
 * answers Enter and Escape.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Shows a long text (an error's stack trace, a summary) read-only.
    /// </summary>
    public class ErrorStactraceForm : Form
    {
        public ErrorStactraceForm(string text)
        {
            Text = "Szczegóły błędu";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 400);
            TextBox txtText = new TextBox { Name = "txtText", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text };
            Button btnClose = new Button { Name = "btnClose", Text = "Zamknij", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The Fill box is added before the Bottom button, so it is docked last and takes the
            // space the button leaves.
            Controls.Add(txtText);
            Controls.Add(btnClose);
            AcceptButton = CancelButton = btnClose;
        }
    }
}
