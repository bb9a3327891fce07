using System.Linq;
using System.Windows.Forms;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Forms;
using Xunit;

namespace ExternalAccountancy.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void UnregisteredProgramShowsMessageAndEnds()
        {
            DaoRegistration.SkipValidation = false;
            string shown = null;
            UiDriver.Run(() => Program.Main(), forms =>
            {
                if (forms.Length == 0) return false;
                shown = UiDriver.Texts(forms[0]);
                forms[0].Close();
                return true;
            });
            Assert.Contains("nie jest zarejestrowany", shown);
        }

        [Fact]
        public void LoginRefusesWrongAndEmptyThenOpensMainWindow()
        {
            DaoRegistration.SkipValidation = true;
            int step = 0;
            string emptyMessage = null, wrongMessage = null;
            string[] places = null;
            UiDriver.Run(() => Program.Main(), forms =>
            {
                Form login = forms.OfType<LoginForm>().FirstOrDefault();
                Form main = forms.OfType<MainForm>().FirstOrDefault();
                if (login != null && step == 0)
                {
                    UiDriver.Find<Button>(login, "btnOK").PerformClick();
                    emptyMessage = UiDriver.Find<Label>(login, "lblMessage").Text;
                    UiDriver.Find<TextBox>(login, "txtLogin").Text = "admin";
                    UiDriver.Find<TextBox>(login, "txtPassword").Text = "wrong";
                    UiDriver.Find<Button>(login, "btnOK").PerformClick();
                    wrongMessage = UiDriver.Find<Label>(login, "lblMessage").Text;
                    UiDriver.Find<TextBox>(login, "txtPassword").Text = "admin";
                    UiDriver.Find<Button>(login, "btnOK").PerformClick();
                    step = 1;
                }
                else if (main != null)
                {
                    places = UiDriver.Find<TabControl>(main, "tabScreens").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
                    main.Close();
                    return true;
                }
                return false;
            });
            Assert.Equal("Podaj login i hasło.", emptyMessage);
            Assert.Equal("Niepoprawny login lub hasło.", wrongMessage);
            Assert.Equal(new[] { "tpImportAccountDocuments", "tpImportKSeFInvoices", "tpExportKSeFInvoices", "tpExportKSeFSessions" }, places);
        }
    }
}
