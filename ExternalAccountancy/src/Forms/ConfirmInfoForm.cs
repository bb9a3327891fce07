/*
 * Builds a modal dialog that shows a text in a resizable box, read-only or editable with an
 * optional length limit, and returns OK or Cancel. The caller reads the final text with
 * GetTextData.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Shows a text, editable or not, to confirm with OK or to cancel; maxLength -1 sets no limit.
    /// </summary>
    public class ConfirmInfoForm : Form
    {
        /// <summary>
        /// Public, so a caller can reach the OK button from outside the form.
        /// </summary>
        public Button btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly TextBox txtText = new TextBox { Name = "txtText", Multiline = true, ScrollBars = ScrollBars.Vertical };

        public ConfirmInfoForm(string text, bool editable, int maxLength)
        {
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 300);
            txtText.ReadOnly = !editable;
            // Any value of zero or below leaves the TextBox default limit in place, so -1 is not
            // the only way to get no limit.
            if (maxLength > 0)
                txtText.MaxLength = maxLength;
            txtText.Text = text;
            txtText.SetBounds(8, 8, 504, 250);
            txtText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button btnCancel = new Button { Name = "btnCancel", Text = "Anuluj", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            btnOK.SetBounds(356, 266, 75, 25);
            btnCancel.SetBounds(437, 266, 75, 25);
            Controls.AddRange(new Control[] { txtText, btnOK, btnCancel });
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Returns the text as it is when called, edited or not; read it after the dialog closes.
        /// </summary>
        public string GetTextData()
        {
            return txtText.Text;
        }
    }
}
