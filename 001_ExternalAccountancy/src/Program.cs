using System;
using System.Windows.Forms;
using ExternalAccountancy.Dao;

namespace ExternalAccountancy
{
    internal static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool registered;
            try
            {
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
        }
    }
}
