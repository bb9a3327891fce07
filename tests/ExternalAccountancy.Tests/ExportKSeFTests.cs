using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using ExternalAccountancy.Controls;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Forms;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Sending the host's sales invoices to KSeF (the local KSeF store of App.config), from the
    /// program's start. Each test adds three host invoices of its own (GM_FS doc .. doc + 2, numbers
    /// "FS/E/doc/0".."/2", seller the company, one line at 23%) and the test certificate of the
    /// admin user, and removes them, their sessions and KSeF records afterwards.
    /// </summary>
    [Collection("Program")]
    public class ExportKSeFTests : IDisposable
    {
        private readonly int doc = new Random().Next(1000000, 2000000000);
        private readonly int lastSession;
        /// <summary>Settings the test changed, with their values before.</summary>
        private readonly Dictionary<string, string> settings = new();

        public ExportKSeFTests()
        {
            DaoRegistration.SkipValidation = true;
            Connection.CompanyName = "DEMO";
            Config.User = "EAC";
            Config.Password = "eac";
            lastSession = Convert.ToInt32(Query("SELECT COALESCE(MAX(ID), 0) FROM EAC_KSEF_SESJE").Rows[0][0]);
            new DaoUser().UpdateUserCert(null, 1, File.ReadAllBytes(Data("ksef-user-cert.pem")), File.ReadAllBytes(Data("ksef-user-key.pem")), "KSeF-test-123", null, null, null);
            Sql($"INSERT INTO GM_MIARY (ID, SKROT) VALUES ({doc}, 'szt')");
            Sql($"INSERT INTO GM_TOWARY (ID, JEDNOSTKA, ID_GTU_VAT) VALUES ({doc}, {doc}, 6)");
            for (int i = 0; i < 3; i++)
            {
                Sql($@"INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, DATA_SPRZEDAZY, NIP_PLATNIKA, NAZWA_PELNA_PLATNIKA, NAZWA_SKROCONA_PLATNIKA, ULICA_PLATNIKA,
                        NRDOMU_PLATNIKA, MIEJSCOWOSC_PLATNIKA, KOD_PLATNIKA, PANSTWO_PLATNIKA, WAL_WARTOSC_NETTO, WAL_KWOTA_VAT, WAL_WARTOSC_BRUTTO, ID_MAGAZYNU,
                        OPERATOR, KSEF_TRYB, PLN_WARTOSC_NETTO, PLN_WARTOSC_BRUTTO)
                    VALUES ({doc + i}, 'FS/E/{doc}/{i}', CURRENT_DATE, CURRENT_DATE, '111-111-11-11', 'Nabywca Spółka z o.o.', 'Nabywca', 'Długa', '5', 'Kraków',
                        '30-001', 'Polska', 100, 23, 123, 1, 'ADMIN', 0, 100, 123)");
                Sql($@"INSERT INTO GM_FSPOZ (ID, ID_GLOWKI, ID_TOWARU, ID_STAWKI, LP, SKROT_ALTERNATYWNY, NAZWA_ALTERNATYWNA, CENA_SP_WAL_NETTO_ALT,
                        CENA_SP_WAL_BRUTTO_ALT, ILOSC_ALT) VALUES ({doc + i}, {doc + i}, {doc}, 12, 1, 'TEL-1', 'Telefon komórkowy', 50, 61.5, 2)");
                Sql($"INSERT INTO GM_SPRZEDAZ_VAT (ID, ID_FS, TYP, ID_STAWKI, WARTOSC_STAWKI, NETTO, VAT, BRUTTO) VALUES ({doc + i}, {doc + i}, 3, 12, 23, 100, 23, 123)");
            }
        }

        public void Dispose()
        {
            string docs = $"TYP = 'FS' AND ID_DOK BETWEEN {doc} AND {doc + 2}";
            Sql($"DELETE FROM EAC_KSEF_FAKT_DANE WHERE ID IN (SELECT N.ID FROM EAC_KSEF_FAKT_NAG N JOIN EAC_KSEF_SESJE_FAKT F ON F.NR_KSEF = N.KSEFNUMBER WHERE {docs})");
            Sql($"DELETE FROM EAC_KSEF_FAKT_NAG WHERE KSEFNUMBER IN (SELECT NR_KSEF FROM EAC_KSEF_SESJE_FAKT WHERE {docs})");
            Sql($"DELETE FROM EAC_KSEF_SESJE WHERE ID IN (SELECT ID_SESJI FROM EAC_KSEF_SESJE_FAKT WHERE {docs})");
            Sql($"DELETE FROM EAC_KSEF_SESJE_FAKT WHERE {docs}");
            Sql($"DELETE FROM EAC_KSEF_SESJE S WHERE S.ID > {lastSession} AND NOT EXISTS (SELECT 1 FROM EAC_KSEF_SESJE_FAKT F WHERE F.ID_SESJI = S.ID)");
            Sql($"DELETE FROM GM_KSEF WHERE ID_FS BETWEEN {doc} AND {doc + 2}");
            Sql($"DELETE FROM GM_SPRZEDAZ_VAT WHERE ID_FS BETWEEN {doc} AND {doc + 2}");
            Sql($"DELETE FROM GM_FSPOZ WHERE ID_GLOWKI BETWEEN {doc} AND {doc + 2}");
            Sql($"DELETE FROM GM_FS WHERE ID BETWEEN {doc} AND {doc + 2}");
            Sql($"DELETE FROM GM_TOWARY WHERE ID = {doc}");
            Sql($"DELETE FROM GM_MIARY WHERE ID = {doc}");
            Sql("DELETE FROM EAC_KSEF_CERT WHERE ID_UZYTKOWNIKA = 1");
            foreach (var setting in settings)
                new DaoGlobalSettings().InsertOrUpdateSettingItem(setting.Key, setting.Value);
        }

        [Fact]
        public void CreateSessionAndSend_ThenFetchStatuses_ThenOpenIt_ThenDownloadThemAsTheSeller()
        {
            string upo = Path.GetTempFileName(), xml = Path.GetTempFileName(), sent = DateTime.UtcNow.ToString("O");
            File.Delete(upo);
            File.Delete(xml);
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                ExportKSeFSessionsCtrl sessions = ui.Screen<ExportKSeFSessionsCtrl>(main, "tpExportKSeFSessions");
                ui.Post(sessions, () => Ui.Find<Button>(sessions, "btnImport").PerformClick());
                Pick(ui, 0, 1);
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes));

                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>(timeoutMs: 60000);
                Assert.Equal("Przetworzona; Wszystkie: 2; Przetworzone: 2; Błędne: 0; Pobrano UPO: 2", Texts(ui, session, "txtStatus", "lbAll", "lbSucessfully", "lbAllErrors", "lbHasUpo"));
                Assert.Equal(new[] { 2, 0, 2, 2 }, new[] { "lbSucessfully", "lbAllErrors", "lbHasUpo", "lbAll" }.Select(tile => ui.Get(session, () =>
                {
                    Ui.Link(Ui.Find<LinkLabel>(session, tile));
                    return Ui.Grid(session).Rows.Count;
                })));

                ui.Post(session, () => Ui.Cell(session, 0, "JEST_UPO"));
                Assert.Contains("Czy chcesz otworzyć UPO", ui.Answer(DialogResult.No));
                ui.FileDialog(upo);
                ui.Post(session, () => Ui.Cell(session, 0, "JEST_XML"));
                Assert.Contains("w widoku HTML?", ui.Answer(DialogResult.No));
                ui.FileDialog(xml);

                ui.Post(session, () =>
                {
                    Ui.Find<Control>(session, "txtComment").Text = "Wysyłka testowa";
                    Ui.Find<Button>(session, "btnStoreComment").PerformClick();
                });
                Assert.Contains("Komentarz został zapisany.", ui.Answer(DialogResult.OK));
                ui.Post(session, () => Ui.Find<Button>(session, "btnClose").PerformClick());
                ui.Wait<MainForm>(f => Ui.Forms().Length == 1);

                // The two sent, downloaded on "Faktury z KSeF" as the company's sales.
                Setting("ACC_KSEF_SUBJECT_TYPE_1", "True");
                Setting("ACC_KSEF_SUBJECT_TYPE_2", "False");
                Setting("ACC_KSEF_FROM_DATE", sent);
                Setting("ACC_KSEF_FROM_DATE_OFFSET", "0");
                ImportKSeFInvoicesCtrl downloads = ui.Screen<ImportKSeFInvoicesCtrl>(main, "tpImportKSeFInvoices");
                object list = null;
                ui.Wait<MainForm>(f => (list = Ui.Grid(downloads).DataSource) != null);
                ui.Post(downloads, () => Ui.Find<Button>(downloads, "btnImport").PerformClick());
                Assert.Contains("zapisano poprawnych 2,", ui.Answer(DialogResult.OK, 60000));
                // The list reloaded: the click has ended, and the program may be closed (closed inside it, it ran on).
                ui.Wait<MainForm>(f => Ui.Grid(downloads).DataSource != list);
            });

            DataRow[] invoices = Query($"SELECT F.*, S.STATUS SESJA, S.KOMENTARZ, K.NR_KSEF GM_NR_KSEF, N.SELLER_NIP, D.DANE FROM EAC_KSEF_SESJE_FAKT F JOIN EAC_KSEF_SESJE S ON S.ID = F.ID_SESJI " +
                $"LEFT JOIN GM_KSEF K ON K.ID_FS = F.ID_DOK LEFT JOIN EAC_KSEF_FAKT_NAG N ON N.KSEFNUMBER = F.NR_KSEF LEFT JOIN EAC_KSEF_FAKT_DANE D ON D.ID = N.ID WHERE F.TYP = 'FS' AND F.ID_DOK BETWEEN {doc} AND {doc + 2} ORDER BY F.ID_DOK").Rows.Cast<DataRow>().ToArray();
            Assert.Equal(new[] { doc, doc + 1 }, invoices.Select(r => Convert.ToInt32(r["ID_DOK"])));
            Assert.All(invoices, r => Assert.Equal((200, 200, "Wysyłka testowa", r["NR_KSEF"]), (Convert.ToInt32(r["STATUS_KSEF"]), Convert.ToInt32(r["SESJA"]), r["KOMENTARZ"], r["GM_NR_KSEF"])));
            Assert.All(invoices, r => Assert.Equal(new object[] { "9876543210", r["XML"] }, new[] { r["SELLER_NIP"], r["DANE"] }));
            Assert.Contains(Convert.ToString(invoices[0]["NR_KSEF"]), File.ReadAllText(upo));
            string hash = DaoKSeFExport.ComputeSha256Hash(File.ReadAllText(xml)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            Assert.Equal($"/var/tmp/eac-ksef/qr/invoice/9876543210/{DateTime.Today:dd-MM-yyyy}/{hash}", invoices[0]["LINK_DO_DOKUMENTU"]);
            var invoice = (Dao.FA3.Faktura)new System.Xml.Serialization.XmlSerializer(typeof(Dao.FA3.Faktura)).Deserialize(new StringReader(File.ReadAllText(xml)));
            Assert.Equal(("9876543210", "1111111111", $"FS/E/{doc}/0", 100m, 23m, 123m, "GTU_06"), (invoice.Podmiot1.DaneIdentyfikacyjne.NIP, invoice.Podmiot2.DaneIdentyfikacyjne.NIP,
                invoice.Fa.P_2.Value, invoice.Fa.P_13_1.Value, invoice.Fa.P_14_1.Value, invoice.Fa.P_15.Value, invoice.Fa.FaWiersz[0].GTU.ToString()));
            File.Delete(upo);
            File.Delete(xml);
        }

        [Fact]
        public void EmptySession_GetsInvoices_LosesOne_IsSent_AndAnotherIsDeleted()
        {
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                ExportKSeFSessionsCtrl sessions = ui.Screen<ExportKSeFSessionsCtrl>(main, "tpExportKSeFSessions");
                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>();
                Assert.Equal("Niewysłana; Zarejestruj w KSeF", Texts(ui, session, "txtStatus", "btnCheckStatus"));
                ui.Post(session, () => Ui.Find<Button>(session, "btnAddInvoice").PerformClick());
                Pick(ui, 0, 1, 2);
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 3" && Ui.Forms().Length == 2);

                ui.Post(session, () =>
                {
                    Ui.Grid(session).CurrentCell = Ui.Grid(session)["NUMER", 2];
                    Ui.Menu(session, "miDelete").PerformClick();
                });
                Assert.Contains("Czy na pewno usunąć wybraną fakturę?", ui.Answer(DialogResult.Yes));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 2");

                ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes, 60000));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbHasUpo").Text == "Pobrano UPO: 2" && Ui.Forms().Length == 2);
                Assert.Equal("Przetworzona; Przetworzone: 2; Pobierz status KSeF", Texts(ui, session, "txtStatus", "lbSucessfully", "btnCheckStatus"));
                ui.Post(session, () => Ui.Find<Button>(session, "btnClose").PerformClick());
                ui.Wait<MainForm>(f => Ui.Forms().Length == 1);

                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm empty = ui.Wait<KSeFExportSessionForm>();
                int emptyId = Convert.ToInt32(Query("SELECT MAX(ID) FROM EAC_KSEF_SESJE").Rows[0][0]);
                ui.Post(empty, () => Ui.Find<Button>(empty, "btnClose").PerformClick());
                Func<DataGridViewRow> emptyRow = () => Ui.Grid(sessions).Rows.Cast<DataGridViewRow>().SingleOrDefault(r => Convert.ToInt32(((DataRowView)r.DataBoundItem)["ID"]) == emptyId);
                ui.Wait<MainForm>(f => emptyRow() != null);
                ui.Post(sessions, () =>
                {
                    Ui.Grid(sessions).CurrentCell = emptyRow().Cells["NUMER_REF"];
                    Ui.Menu(sessions, "miDelete").PerformClick();
                });
                Assert.Contains("Czy na pewno usunąć wybraną sesję?", ui.Answer(DialogResult.Yes));
                ui.Wait<MainForm>(f => emptyRow() == null);
            });

            Assert.Equal(new object[] { 200, 200, DBNull.Value }, Enumerable.Range(doc, 3).Select(id => Query(
                $"SELECT (SELECT STATUS_KSEF FROM EAC_KSEF_SESJE_FAKT WHERE TYP = 'FS' AND ID_DOK = {id}) FROM RDB$DATABASE").Rows[0][0]).ToArray());
        }

        [Fact]
        public void LockedDocument_RejectedInvoice_AndLinkingToAnInvoiceInKSeF()
        {
            string dir = Path.Combine(Path.GetTempPath(), "eac-link-" + doc);
            Directory.CreateDirectory(dir);
            string badName = Path.Combine(dir, "faktura.xml"), ksefFile = Path.Combine(dir, "9876543210-20261201-ABCDEF012345-0A.xml");
            File.Copy(Data("ksef/fa3-invoice-1.xml"), badName);
            File.Copy(Data("ksef/fa3-invoice-1.xml"), ksefFile);
            var other = new DaoLock();
            other.Open("company|DEMO");
            var lockTransaction = other.BeginLockTransaction();
            other.SetLock(lockTransaction, "GM_FS", doc);
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                ExportKSeFSessionsCtrl sessions = ui.Screen<ExportKSeFSessionsCtrl>(main, "tpExportKSeFSessions");
                ui.Post(sessions, () => Ui.Find<Button>(sessions, "btnImport").PerformClick());
                Pick(ui, 0, 1);
                Assert.Contains($"zablokowane do edycji przez inną transakcje:\r\n\r\n- FS/E/{doc}/0 (FS)", ui.Answer(DialogResult.OK));
                ui.Wait<MainForm>(f => Ui.Forms().Length == 1);
                lockTransaction.Rollback();
                other.Close();

                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>();
                ui.Post(session, () => Ui.Find<Button>(session, "btnAddInvoice").PerformClick());
                Pick(ui, 0, 1);
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 2" && Ui.Forms().Length == 2);
                // The service receives the second one broken.
                Sql($"UPDATE EAC_KSEF_SESJE_FAKT SET XML = '<Faktura' WHERE TYP = 'FS' AND ID_DOK = {doc + 1}");
                ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes, 60000));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAllErrors").Text == "Błędne: 1" && Ui.Forms().Length == 2);
                Assert.Equal("Przetworzone: 1; Pobrano UPO: 1", Texts(ui, session, "lbSucessfully", "lbHasUpo"));
                ui.Post(session, () => Ui.Cell(session, 1, "JEST_BLAD"));
                ErrorStactraceForm error = ui.Wait<ErrorStactraceForm>();
                Assert.Contains("Błąd weryfikacji semantyki dokumentu faktury", ui.Get(error, () => UiDriver.Texts(error)));
                ui.Post(error, () => error.Close());

                Link(ui, session, 0);
                Assert.Contains("jest już zarejestrowana lub w trakcie rejestracji w KSeF", ui.Answer(DialogResult.OK));
                Link(ui, session, 1);
                ui.FileDialog(badName);
                Assert.Contains("Nazwa pliku faktury nie jest prawidłowym numerem KSeF", ui.Answer(DialogResult.OK));
                Link(ui, session, 1);
                ui.FileDialog(ksefFile);
                Assert.Contains("Numer faktury z pliku i wskazany na formularzu różnią sie", ui.Answer(DialogResult.Yes));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbSucessfully").Text == "Przetworzone: 2");
            });

            DataRow linked = Query($"SELECT NR_KSEF, STATUS, STATUS_KSEF, XML FROM EAC_KSEF_SESJE_FAKT WHERE TYP = 'FS' AND ID_DOK = {doc + 1}").Rows[0];
            Assert.Equal(("9876543210-20261201-ABCDEF012345-0A", 200, 200), ((string)linked["NR_KSEF"], Convert.ToInt32(linked["STATUS"]), Convert.ToInt32(linked["STATUS_KSEF"])));
            Assert.Equal(File.ReadAllBytes(ksefFile), (byte[])linked["XML"]);
            Directory.Delete(dir, true);
        }

        private void Setting(string name, string value)
        {
            var global = new DaoGlobalSettings();
            settings[name] = global.GetSettingItemDb(null, name) ?? "";
            global.InsertOrUpdateSettingItem(name, value);
        }

        /// <summary>
        /// "Powiąż z fakturą zarejestrowaną w KSeF" on the given row of the session's invoices.
        /// </summary>
        private static void Link(Ui ui, KSeFExportSessionForm session, int row) => ui.Post(session, () =>
        {
            Ui.Grid(session).CurrentCell = Ui.Grid(session)["NUMER", row];
            Ui.Menu(session, "miAssignToInvoiceFromKSeF").PerformClick();
        });

        /// <summary>
        /// In the invoices picker, once it has listed the invoices to send: this test's invoices
        /// (searched by number), the given ones selected, then Enter.
        /// </summary>
        private void Pick(Ui ui, params int[] rows)
        {
            KSeFInvoicesToExportForm picker = ui.Wait<KSeFInvoicesToExportForm>(f => Ui.Grid(f).Rows.Count > 0);
            ui.Post(picker, () =>
            {
                FilterListCtrl filter = picker.Controls.Find("filterListCtrl1", true).OfType<FilterListCtrl>().Single();
                ComboBox field = filter.Controls.OfType<ComboBox>().Single();
                field.SelectedItem = field.Items.Cast<Utils.ObjectItem>().Single(i => i.StringId == "[T].NUMER");
                TextBox keyword = filter.Controls.OfType<TextBox>().Single();
                keyword.Text = $"FS/E/{doc}/";
                Ui.Key(keyword, Keys.Enter);
                DataGridView grid = Ui.Grid(picker);
                grid.CurrentCell = grid[grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index, rows[0]];
                foreach (int row in rows)
                    grid.Rows[row].Selected = true;
                Ui.Key(grid, Keys.Enter);
            });
        }

        private static string Texts(Ui ui, Form form, params string[] controls) =>
            ui.Get(form, () => string.Join("; ", controls.Select(n => Ui.Find<Control>(form, n).Text)));

        private static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        private static DataTable Query(string sql)
        {
            var c = new Connection();
            c.Open("company|DEMO");
            c.BeginWritableTransaction();
            try { return Helpers.ExecuteSqlDT(c, sql); }
            finally { c.CommitTransaction(); c.Close(); }
        }

        private static void Sql(string sql)
        {
            var c = new Connection();
            c.Open("company|DEMO");
            var t = c.BeginWritableTransaction();
            Helpers.ExecuteSql(c, sql);
            t.Commit();
            c.Close();
        }
    }

    /// <summary>
    /// Drives the running program from the test's thread: waits for its windows and acts on them on
    /// the program's thread (Post for what opens a modal window, Get for the rest).
    /// </summary>
    internal sealed class Ui
    {
        /// <summary>
        /// Runs the program and the script. The program's dialogs are left to the finalizer, which
        /// on Mono can't dispose a form whose thread has ended: the forms seen and the forms they
        /// own are kept from it.
        /// </summary>
        public static void Run(Action<Ui> script)
        {
            Exception error = null;
            var seen = new HashSet<Form>();
            var program = new Thread(() =>
            {
                // Mono posts every WinForms await continuation to one control made on the first UI
                // thread of the process; each run of the program has a thread of its own.
                var invoker = new Control();
                invoker.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, invoker);
                try { Program.Main(); } catch (Exception ex) { error = ex; }
            });
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            var watcher = new System.Threading.Timer(_ => { lock (seen) seen.UnionWith(Forms()); }, null, 0, 50);
            try
            {
                script(new Ui());
            }
            finally
            {
                foreach (Form f in Forms().AsEnumerable().Reverse())
                {
                    Try(() => f.BeginInvoke((Action)(() => f.Close())) != null);
                    for (int i = 0; i < 50 && Forms().Contains(f); i++)
                        Thread.Sleep(100);
                }
                if (!program.Join(30000))
                    program.Abort();
                watcher.Dispose();
                lock (seen)
                    for (var forms = seen.ToList(); forms.Count > 0; forms = forms.SelectMany(f => f.OwnedForms).ToList())
                        forms.ForEach(GC.SuppressFinalize);
            }
            if (error != null)
                throw new Exception("The program failed", error);
        }

        /// <summary>A file dialog (Mono's own form): the path given as the file name, then Open or Save.</summary>
        public void FileDialog(string path)
        {
            Form dialog = Wait<Form>(f => f.GetType().Name == "DialogForm");
            Post(dialog, () =>
            {
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
            for (int i = 0; i < 100 && Forms().Contains(dialog); i++)
                Thread.Sleep(100);
        }

        public T Wait<T>(Func<T, bool> when = null, int timeoutMs = 30000) where T : Form
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
            {
                T form = Forms().OfType<T>().FirstOrDefault(f => when == null || Try(() => when(f)));
                if (form != null)
                    return form;
            }
            throw new TimeoutException($"No {typeof(T).Name}; shown: " + string.Join(" | ", Forms().Select(f => Get(f, () => UiDriver.Texts(f)))));
        }

        /// <summary>A message box (Mono's own form): its text; answers it with the button of that result (Mono's captions).</summary>
        public string Answer(DialogResult result, int timeoutMs = 30000)
        {
            Form box = Wait<Form>(f => f.GetType().Name == "MessageBoxForm", timeoutMs);
            string text = Get(box, () => UiDriver.Texts(box));
            Post(box, () => box.Controls.OfType<Button>().First(b => b.Text == result.ToString()).PerformClick());
            return text;
        }

        public MainForm Start()
        {
            LoginForm login = Wait<LoginForm>();
            Post(login, () =>
            {
                Find<TextBox>(login, "txtLogin").Text = "admin";
                Find<TextBox>(login, "txtPassword").Text = "admin";
                Find<Button>(login, "btnOK").PerformClick();
            });
            return Wait<MainForm>();
        }

        /// <summary>Shows the screen's tab page; the screen loads on its first paint.</summary>
        public T Screen<T>(MainForm main, string page) where T : Control
        {
            return Get(main, () =>
            {
                TabControl tabs = Find<TabControl>(main, "tabScreens");
                tabs.SelectedTab = tabs.TabPages[page];
                return tabs.SelectedTab.Controls.OfType<T>().Single();
            });
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>An item of the context menu of the grid.</summary>
        public static ToolStripItem Menu(Control parent, string name) =>
            parent.Controls.Find("dgList", true).OfType<GridControl>().Single().ContextMenuStrip.Items.Find(name, true).Single();

        /// <summary>Enter on a cell of the grid: what the cell's button does.</summary>
        public static void Cell(Control parent, int row, string column)
        {
            DataGridView grid = Grid(parent);
            grid.CurrentCell = grid[column, row];
            Key(grid, Keys.Enter);
        }

        public static DataGridView Grid(Control parent) => parent.Controls.Find("dgList", true).OfType<GridControl>().Single().Controls.OfType<DataGridView>().Single();

        public void Post(Control c, Action action) => c.BeginInvoke(action);

        public T Get<T>(Control c, Func<T> value)
        {
            IAsyncResult call = c.BeginInvoke(value);
            if (!call.AsyncWaitHandle.WaitOne(20000))
                throw new TimeoutException("The program's thread did not answer.");
            return (T)c.EndInvoke(call);
        }

        /// <summary>A click on a link label's link.</summary>
        public static void Link(LinkLabel label) =>
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });

        /// <summary>A key pressed on a control, as its key handlers see it.</summary>
        public static void Key(Control c, Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });

        private static bool Try(Func<bool> condition)
        {
            try { return condition(); }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is NullReferenceException) { return false; }
        }

        public static Form[] Forms()
        {
            try { return Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated && !f.IsDisposed).ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }
    }
}
