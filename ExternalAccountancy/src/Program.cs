/*
 * Starts the program. It stops at once unless registration is confirmed, and a registration check
 * that throws also counts as unregistered. It then takes the company name and database credentials
 * from the app settings, loads the allowed document sources and shows the login dialog, and goes
 * on only when the login returns OK. Global settings are loaded only after a successful login.
 * Once the main window closes, the temporary files are deleted.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Forms;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;

namespace ExternalAccountancy
{
    /// <summary>
    /// The program's start: the licence check, the company's settings, the login and the main window.
    /// </summary>
    internal static class Program
    {
        /// <summary>The one KSeF connection, shared by the KSeF forms.</summary>
        public static KSeFTool ksefTool;

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool registered;
            try
            {
                // Any exception from the check is treated the same as an unregistered program.
                registered = DaoRegistration.IsRegistred();
            }
            catch
            {
                registered = false;
            }
            if (!registered)
            {
                MessageBox.Show("Program nie jest zarejestrowany.", "ExternalAccountancy", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            Connection.CompanyName = ConfigurationManager.AppSettings["AppSettings.Company"];
            Config.User = ConfigurationManager.AppSettings["AppSettings.DbUser"];
            Config.Password = ConfigurationManager.AppSettings["AppSettings.DbPassword"];
            ExternalSource.AllowedDocumentSources = ExternalSource.GetAllowedSources();

            using (LoginForm login = new LoginForm())
            {
                if (login.ShowDialog() != DialogResult.OK)
                    return;
            }
            // This runs after the login, so the settings are read with the logged-in session.
            GlobalSettings._Load();
            Application.Run(new MainForm());
            // This is reached only when Application.Run returns, after the main window has closed.
            // The early returns above skip it.
            TemporaryFiles.DeleteAll();
        }
    }
}
