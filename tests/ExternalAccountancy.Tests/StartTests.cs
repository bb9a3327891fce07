/*
 * Runs the whole program twice through Ui.Run. With licence validation on, it expects a
 * not-registered message and closes it. With validation off, it checks the login form's messages
 * for empty and wrong input, then the main window's screens.
 */
using System.Linq;
using System.Windows.Forms;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Forms;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Both tests set the static DaoRegistration.SkipValidation, so they share a collection that
    /// xUnit does not run in parallel.
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void UnregisteredProgramShowsMessageAndEnds()
        {
            DaoRegistration.SkipValidation = false;
            string shown = null;
            Ui.Run(ui => ui.Until(forms =>
            {
                // Until passes the open forms every 200 ms, and the list stays empty until the
                // program shows its first window.
                if (forms.Length == 0) return false;
                shown = Ui.Texts(forms[0]);
                forms[0].Close();
                return true;
            }));
            Assert.Contains("nie jest zarejestrowany", shown);
        }

        [Fact]
        public void LoginRefusesWrongAndEmptyThenOpensMainWindow()
        {
            DaoRegistration.SkipValidation = true;
            int step = 0;
            string emptyMessage = null, wrongMessage = null;
            string[] places = null;
            Ui.Run(ui => ui.Until(forms =>
            {
                Form login = forms.OfType<LoginForm>().FirstOrDefault();
                // Ui.Shown waits until the first screen's grid has data, because closing the
                // window earlier keeps Mono's main loop from ending.
                Form main = forms.OfType<MainForm>().FirstOrDefault(Ui.Shown);
                // The step flag makes the three login attempts run only once, all in one tick:
                // empty fields, then a wrong password, then admin/admin.
                if (login != null && step == 0)
                {
                    Ui.Find<Button>(login, "btnOK").PerformClick();
                    emptyMessage = Ui.Find<Label>(login, "lblMessage").Text;
                    Ui.Find<TextBox>(login, "txtLogin").Text = "admin";
                    Ui.Find<TextBox>(login, "txtPassword").Text = "wrong";
                    Ui.Find<Button>(login, "btnOK").PerformClick();
                    wrongMessage = Ui.Find<Label>(login, "lblMessage").Text;
                    Ui.Find<TextBox>(login, "txtPassword").Text = "admin";
                    Ui.Find<Button>(login, "btnOK").PerformClick();
                    step = 1;
                }
                else if (main != null)
                {
                    places = Ui.Find<TabControl>(main, "tabScreens").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
                    main.Close();
                    return true;
                }
                return false;
            }));
            Assert.Equal("Podaj login i hasło.", emptyMessage);
            Assert.Equal("Niepoprawny login lub hasło.", wrongMessage);
            Assert.Equal(new[] { "tpImportAccountDocuments", "tpImportKSeFInvoices", "tpExportKSeFInvoices", "tpExportKSeFSessions" }, places);
        }
    }
}
