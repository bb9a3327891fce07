using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ExternalAccountancy.Controls;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;

namespace ExternalAccountancy.Forms
{
    /// <summary>
    /// The main window: each screen docked in its own named tab page (the screens key their saved
    /// state on Parent.Name). Closing it closes each screen that was shown, which stores its state
    /// (a screen never shown keeps the state saved before), and saves the user's settings.
    /// </summary>
    public class MainForm : Form
    {
        private readonly TabControl tabScreens = new TabControl { Name = "tabScreens", Dock = DockStyle.Fill };
        private readonly List<BaseControl> screens = new List<BaseControl>();

        public MainForm()
        {
            Text = string.Format("ExternalAccountancy - {0} - {1}", GlobalSettings.CompanyShortName, LogUser.Name);
            ClientSize = new Size(1100, 700);
            StartPosition = FormStartPosition.CenterScreen;
            AddScreen("tpImportAccountDocuments", "Historia importów", new ImportAccountDocumentsCtrl());
            AddScreen("tpImportKSeFInvoices", "Faktury z KSeF", new ImportKSeFInvoicesCtrl());
            AddScreen("tpExportKSeFInvoices", "Eksport faktur do KSeF", new ExportKSeFInvoicesCtrl());
            AddScreen("tpExportKSeFSessions", "Sesje KSeF", new ExportKSeFSessionsCtrl());
            Controls.Add(tabScreens);
        }

        private void AddScreen(string name, string caption, BaseControl screen)
        {
            TabPage page = new TabPage(caption) { Name = name };
            tabScreens.TabPages.Add(page);
            screen.Dock = DockStyle.Fill;
            page.Controls.Add(screen);
            screen.OnShown += (sender, args) => screens.Add(screen);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            foreach (BaseControl screen in screens)
            {
                if (!screen.IsDisposed && !screen.Close())
                {
                    e.Cancel = true;
                    return;
                }
            }
            LogUser.UserSettings.Save();
        }
    }
}
