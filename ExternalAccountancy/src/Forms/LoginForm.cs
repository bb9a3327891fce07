/*
 * Asks for a login and password, checks them through DaoUser.Login and, on success, loads LogUser
 * and closes with OK. Empty fields, a refused login, an inactive user or an exception show a red
 * message, and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// Logs the user in (DaoUser.Login) and fills LogUser; a refused login keeps the dialog open.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly TextBox txtLogin = new TextBox { Name = "txtLogin", Location = new Point(90, 15), Width = 180 };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Location = new Point(90, 45), Width = 180, UseSystemPasswordChar = true };
        private readonly Label lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 75), Size = new Size(260, 20), ForeColor = Color.Red };
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "Zaloguj", Location = new Point(114, 100) };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Anuluj", Location = new Point(195, 100), DialogResult = DialogResult.Cancel };

        public LoginForm()
        {
            Text = "Logowanie";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(285, 135);
            Controls.Add(new Label { Text = "Login:", Location = new Point(12, 18), AutoSize = true });
            Controls.Add(new Label { Text = "Hasło:", Location = new Point(12, 48), AutoSize = true });
            Controls.AddRange(new Control[] { txtLogin, txtPassword, lblMessage, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The login is trimmed, but the password is checked as typed. Either field empty stops
            // here without a database call.
            if (txtLogin.Text.Trim() == "" || txtPassword.Text == "")
            {
                lblMessage.Text = "Podaj login i hasło.";
                return;
            }
            try
            {
                // A result of 0 means wrong credentials and -1 an inactive user; any other value
                // is taken as the user's id.
                int id = new DaoUser().Login(null, txtLogin.Text.Trim(), txtPassword.Text);
                if (id == 0)
                    lblMessage.Text = "Niepoprawny login lub hasło.";
                else if (id == -1)
                    lblMessage.Text = "Użytkownik jest nieaktywny.";
                else
                {
                    // LogUser is filled before DialogResult is set, so the caller finds it ready
                    // when the dialog returns OK.
                    LogUser.Load(id, txtLogin.Text.Trim());
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a database error, shows only its message and keeps the
                // dialog open for another try.
                lblMessage.Text = ex.Message;
            }
        }
    }
}
