/*
 * Drives the program's KSeF export screens from start to finish through the Ui helper: clicks are
 * posted to the UI thread, message boxes are answered, and the database rows and files the program
 * leaves are checked afterwards. The constructor seeds three host sales invoices under a random ID
 * and the admin user's certificate. Dispose deletes those rows in dependency order, along with any
 * sessions created after the constructor ran, and restores every global setting that Setting
 * changed. Pick, Link and Texts wrap the UI steps that repeat, and most tests assert on the
 * database once Ui.Run returns.
 */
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
        /// <summary>
        /// Random.Next excludes its upper bound, so doc is at most 1999999999 and doc + 2
        /// (2000000001) still fits in an int.
        /// </summary>
        private readonly int doc = new Random().Next(1000000, 2000000000);
        /// <summary>
        /// The highest session ID before the test, or 0 on an empty table because of COALESCE.
        /// Dispose deletes only empty sessions above it, so sessions that existed before the test
        /// are kept.
        /// </summary>
        private readonly int lastSession;
        /// <summary>Settings the test changed, with their values before.</summary>
        private readonly Dictionary<string, string> settings = new();

        /// <summary>
        /// Runs before each test. It sets the company and the database user that Connection.Open
        /// uses, then commits every seed row, so the program sees them from its own connection.
        /// </summary>
        public ExportKSeFTests()
        {
            DaoRegistration.SkipValidation = true;
            Connection.CompanyName = "DEMO";
            Config.User = "EAC";
            Config.Password = "eac";
            lastSession = Convert.ToInt32(DaoTestDb.Commit("SELECT COALESCE(MAX(ID), 0) FROM EAC_KSEF_SESJE").Rows[0][0]);
            // Gives user 1 the test certificate, key and key password. Dispose removes that user's
            // EAC_KSEF_CERT rows again.
            new DaoUser().UpdateUserCert(null, 1, File.ReadAllBytes(Data("ksef-user-cert.pem")), File.ReadAllBytes(Data("ksef-user-key.pem")), "KSeF-test-123", null, null, null);
            // The unit and the product share the ID doc, and the product's JEDNOSTKA points at
            // that unit. ID_GTU_VAT 6 is what the first test later finds as GTU_06 in the sent
            // XML.
            DaoTestDb.Commit("INSERT INTO GM_MIARY (ID, SKROT) VALUES (@P0, 'szt')", doc);
            DaoTestDb.Commit("INSERT INTO GM_TOWARY (ID, JEDNOSTKA, ID_GTU_VAT) VALUES (@P0, @P0, 6)", doc);
            for (int i = 0; i < 3; i++)
            {
                // Invoice doc + i has number FS/E/doc/i, net 100, VAT 23 and gross 123. The buyer
                // NIP is stored with dashes and comes out as 1111111111 in the XML.
                DaoTestDb.Commit(@"INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, DATA_SPRZEDAZY, NIP_PLATNIKA, NAZWA_PELNA_PLATNIKA, NAZWA_SKROCONA_PLATNIKA, ULICA_PLATNIKA,
                        NRDOMU_PLATNIKA, MIEJSCOWOSC_PLATNIKA, KOD_PLATNIKA, PANSTWO_PLATNIKA, WAL_WARTOSC_NETTO, WAL_KWOTA_VAT, WAL_WARTOSC_BRUTTO, ID_MAGAZYNU,
                        OPERATOR, KSEF_TRYB, PLN_WARTOSC_NETTO, PLN_WARTOSC_BRUTTO)
                    VALUES (@P0, @P1, CURRENT_DATE, CURRENT_DATE, '111-111-11-11', 'Nabywca Spółka z o.o.', 'Nabywca', 'Długa', '5', 'Kraków',
                        '30-001', 'Polska', 100, 23, 123, 1, 'ADMIN', 0, 100, 123)", doc + i, $"FS/E/{doc}/{i}");
                // One line: 2 pieces at 50 net, 61.5 gross, at rate id 12, which is TaxRates.T23.
                // That gives 2 × 50 = 100 net, matching the header.
                DaoTestDb.Commit(@"INSERT INTO GM_FSPOZ (ID, ID_GLOWKI, ID_TOWARU, ID_STAWKI, LP, SKROT_ALTERNATYWNY, NAZWA_ALTERNATYWNA, CENA_SP_WAL_NETTO_ALT,
                        CENA_SP_WAL_BRUTTO_ALT, ILOSC_ALT) VALUES (@P0, @P0, @P1, 12, 1, 'TEL-1', 'Telefon komórkowy', 50, 61.5, 2)", doc + i, doc);
                // The VAT summary repeats 100 + 23 = 123. These are the totals the first test
                // expects in P_13_1, P_14_1 and P_15.
                DaoTestDb.Commit("INSERT INTO GM_SPRZEDAZ_VAT (ID, ID_FS, TYP, ID_STAWKI, WARTOSC_STAWKI, NETTO, VAT, BRUTTO) VALUES (@P0, @P0, 3, 12, 23, 100, 23, 123)", doc + i);
            }
        }

        /// <summary>
        /// Children are deleted before their parents. The session, header and data rows are found
        /// through EAC_KSEF_SESJE_FAKT, so those rows must still exist until the fourth statement
        /// removes them.
        /// </summary>
        public void Dispose()
        {
            // Matches the session rows of this test's three invoices; @P0 and @P1 are doc and doc
            // + 2.
            const string docs = "TYP = 'FS' AND ID_DOK BETWEEN @P0 AND @P1";
            foreach (string sql in new[] {
                $"DELETE FROM EAC_KSEF_FAKT_DANE WHERE ID IN (SELECT N.ID FROM EAC_KSEF_FAKT_NAG N JOIN EAC_KSEF_SESJE_FAKT F ON F.NR_KSEF = N.KSEFNUMBER WHERE {docs})",
                $"DELETE FROM EAC_KSEF_FAKT_NAG WHERE KSEFNUMBER IN (SELECT NR_KSEF FROM EAC_KSEF_SESJE_FAKT WHERE {docs})",
                $"DELETE FROM EAC_KSEF_SESJE WHERE ID IN (SELECT ID_SESJI FROM EAC_KSEF_SESJE_FAKT WHERE {docs})",
                $"DELETE FROM EAC_KSEF_SESJE_FAKT WHERE {docs}",
                "DELETE FROM GM_KSEF WHERE ID_FS BETWEEN @P0 AND @P1",
                "DELETE FROM GM_SPRZEDAZ_VAT WHERE ID_FS BETWEEN @P0 AND @P1",
                "DELETE FROM GM_FSPOZ WHERE ID_GLOWKI BETWEEN @P0 AND @P1",
                "DELETE FROM GM_FS WHERE ID BETWEEN @P0 AND @P1" })
                DaoTestDb.Commit(sql, doc, doc + 2);
            DaoTestDb.Commit("DELETE FROM GM_TOWARY WHERE ID = @P0", doc);
            DaoTestDb.Commit("DELETE FROM GM_MIARY WHERE ID = @P0", doc);
            // Removes the sessions this test created that have no invoices left, such as a session
            // created empty. The NOT EXISTS check keeps every session that still holds invoices.
            DaoTestDb.Commit("DELETE FROM EAC_KSEF_SESJE S WHERE S.ID > @P0 AND NOT EXISTS (SELECT 1 FROM EAC_KSEF_SESJE_FAKT F WHERE F.ID_SESJI = S.ID)", lastSession);
            DaoTestDb.Commit("DELETE FROM EAC_KSEF_CERT WHERE ID_UZYTKOWNIKA = 1");
            // A setting that was absent before is written back as "", because Setting records a
            // null read as "".
            foreach (var setting in settings)
                new DaoGlobalSettings().InsertOrUpdateSettingItem(setting.Key, setting.Value);
        }

        [Fact]
        public void CreateSessionAndSend_ThenFetchStatuses_ThenOpenIt_ThenDownloadThemAsTheSeller()
        {
            // GetTempFileName creates the files, so they are deleted here. The save dialogs then
            // get free paths, and reading them later proves the program wrote them. sent is the
            // UTC round-trip time, later used as the download start date.
            string upo = Path.GetTempFileName(), xml = Path.GetTempFileName(), sent = DateTime.UtcNow.ToString("O");
            File.Delete(upo);
            File.Delete(xml);
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                ExportKSeFSessionsCtrl sessions = ui.Screen<ExportKSeFSessionsCtrl>(main, "tpExportKSeFSessions");
                // Sending from the sessions screen opens the invoice picker. Only rows 0 and 1 are
                // picked, so invoice doc + 2 is never sent.
                ui.Post(sessions, () => Ui.Find<Button>(sessions, "btnImport").PerformClick());
                Pick(ui, 0, 1);
                // Answer returns the text of the box it answers. Yes makes the program fetch the
                // session status right after sending.
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes));

                // Sending and fetching the status go through the KSeF service, hence the 60-second
                // wait.
                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>(timeoutMs: 60000);
                Assert.Equal("Przetworzona; Wszystkie: 2; Przetworzone: 2; Błędne: 0; Pobrano UPO: 2", Texts(ui, session, "txtStatus", "lbAll", "lbSucessfully", "lbAllErrors", "lbHasUpo"));
                // Each tile's link filters the session's grid. The row counts per tile, in the
                // order listed, must be 2, 0, 2 and 2.
                Assert.Equal(new[] { 2, 0, 2, 2 }, new[] { "lbSucessfully", "lbAllErrors", "lbHasUpo", "lbAll" }.Select(tile => ui.Get(session, () =>
                {
                    Ui.Link(Ui.Find<LinkLabel>(session, tile));
                    return Ui.Grid(session).Rows.Count;
                })));

                // Clicking the JEST_UPO cell of row 0 and refusing to open the UPO leads to a save
                // dialog, which gets the path upo.
                ui.Post(session, () => Ui.Cell(session, 0, "JEST_UPO"));
                Assert.Contains("Czy chcesz otworzyć UPO", ui.Answer(DialogResult.No));
                ui.FileDialog(upo);
                // The same for the invoice XML: refusing the HTML view leads to saving it at xml.
                ui.Post(session, () => Ui.Cell(session, 0, "JEST_XML"));
                Assert.Contains("w widoku HTML?", ui.Answer(DialogResult.No));
                ui.FileDialog(xml);

                ui.Post(session, () =>
                {
                    // The comment is checked later as the session's KOMENTARZ.
                    Ui.Find<Control>(session, "txtComment").Text = "Wysyłka testowa";
                    Ui.Find<Button>(session, "btnStoreComment").PerformClick();
                });
                Assert.Contains("Komentarz został zapisany.", ui.Answer(DialogResult.OK));
                ui.Post(session, () => Ui.Find<Button>(session, "btnClose").PerformClick());
                // Only the main form remains once the session form has closed.
                ui.Wait<MainForm>(f => Ui.Forms().Length == 1);

                // The two sent, downloaded on "Faktury z KSeF" as the company's sales.
                Setting("ACC_KSEF_SUBJECT_TYPE_1", "True");
                Setting("ACC_KSEF_SUBJECT_TYPE_2", "False");
                // With offset 0, the download starts at the moment of sending, so it finds only
                // the invoices sent in this test.
                Setting("ACC_KSEF_FROM_DATE", sent);
                Setting("ACC_KSEF_FROM_DATE_OFFSET", "0");
                // The grid is bound before the click. The later reload can then be detected by
                // DataSource becoming a different object.
                ImportKSeFInvoicesCtrl downloads = ui.Screen<ImportKSeFInvoicesCtrl>(main, "tpImportKSeFInvoices");
                object list = null;
                ui.Wait<MainForm>(f => (list = Ui.Grid(downloads).DataSource) != null);
                ui.Post(downloads, () => Ui.Find<Button>(downloads, "btnImport").PerformClick());
                // The summary reports both sent invoices as saved.
                Assert.Contains("zapisano poprawnych 2,", ui.Answer(DialogResult.OK, 60000));
                // The list reloaded: the click has ended, and the program may be closed (closed inside it, it ran on).
                ui.Wait<MainForm>(f => Ui.Grid(downloads).DataSource != list);
            });

            // Each session invoice row of this test is joined to its session, the host's GM_KSEF
            // record and the downloaded header and data. The LEFT JOINs keep rows whose records
            // are missing, and their null columns then fail the equality asserts.
            DataRow[] invoices = DaoTestDb.Commit("SELECT F.*, S.STATUS SESJA, S.KOMENTARZ, K.NR_KSEF GM_NR_KSEF, N.SELLER_NIP, D.DANE FROM EAC_KSEF_SESJE_FAKT F JOIN EAC_KSEF_SESJE S ON S.ID = F.ID_SESJI " +
                "LEFT JOIN GM_KSEF K ON K.ID_FS = F.ID_DOK LEFT JOIN EAC_KSEF_FAKT_NAG N ON N.KSEFNUMBER = F.NR_KSEF LEFT JOIN EAC_KSEF_FAKT_DANE D ON D.ID = N.ID WHERE F.TYP = 'FS' AND F.ID_DOK BETWEEN @P0 AND @P1 ORDER BY F.ID_DOK", doc, doc + 2).Rows.Cast<DataRow>().ToArray();
            // Only doc and doc + 1 have session rows, because doc + 2 was not picked.
            Assert.Equal(new[] { doc, doc + 1 }, invoices.Select(r => Convert.ToInt32(r["ID_DOK"])));
            // The invoice status and the session status are both 200
            // (InvoiceSessionStatusKSeF.OK_INVOICE_SENT). The session holds the typed comment, and
            // the host's record has the same KSeF number as the session row.
            Assert.All(invoices, r => Assert.Equal((200, 200, "Wysyłka testowa", r["NR_KSEF"]), (Convert.ToInt32(r["STATUS_KSEF"]), Convert.ToInt32(r["SESJA"]), r["KOMENTARZ"], r["GM_NR_KSEF"])));
            // The downloaded header names the company as seller, and the downloaded data equals
            // the XML that was sent.
            Assert.All(invoices, r => Assert.Equal(new object[] { "9876543210", r["XML"] }, new[] { r["SELLER_NIP"], r["DANE"] }));
            Assert.Contains(Convert.ToString(invoices[0]["NR_KSEF"]), File.ReadAllText(upo));
            // Turns the Base64 SHA-256 of the saved XML into base64url: '+' becomes '-', '/'
            // becomes '_', and the '=' padding is dropped. The document link ends with the seller
            // NIP, today's date as dd-MM-yyyy, and this hash.
            string hash = DaoKSeFExport.ComputeSha256Hash(File.ReadAllText(xml)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            Assert.Equal($"/var/tmp/eac-ksef/qr/invoice/9876543210/{DateTime.Today:dd-MM-yyyy}/{hash}", invoices[0]["LINK_DO_DOKUMENTU"]);
            // Reads the saved XML back as an FA3 invoice and checks the seller and buyer NIPs, the
            // number, the 23% totals and the GTU of the first row.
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
                // A new session starts empty and unsent, so its button offers to register it in
                // KSeF.
                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>();
                Assert.Equal("Niewysłana; Zarejestruj w KSeF", Texts(ui, session, "txtStatus", "btnCheckStatus"));
                ui.Post(session, () => Ui.Find<Button>(session, "btnAddInvoice").PerformClick());
                // All three invoices are picked. Two open forms (main and session) show that the
                // picker has closed.
                Pick(ui, 0, 1, 2);
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 3" && Ui.Forms().Length == 2);

                ui.Post(session, () =>
                {
                    // The focused row is the third one, so that invoice leaves the session. The
                    // final check then finds no session row for doc + 2.
                    Ui.Grid(session).CurrentCell = Ui.Grid(session)["NUMER", 2];
                    Ui.Menu(session, "miDelete").PerformClick();
                });
                Assert.Contains("Czy na pewno usunąć wybraną fakturę?", ui.Answer(DialogResult.Yes));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 2");

                // On an unsent session this button registers and sends it. Afterwards its text
                // changes to fetching the status.
                ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes, 60000));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbHasUpo").Text == "Pobrano UPO: 2" && Ui.Forms().Length == 2);
                Assert.Equal("Przetworzona; Przetworzone: 2; Pobierz status KSeF", Texts(ui, session, "txtStatus", "lbSucessfully", "btnCheckStatus"));

                // A second fetch keeps the dates KSeF accepted the invoices on. It has ended when
                // the status descriptions, cleared here, are written again.
                const string invoices = "FROM EAC_KSEF_SESJE_FAKT WHERE TYP = 'FS' AND ID_DOK BETWEEN @P0 AND @P1";
                // Reads the acceptance date of each remaining session invoice, ordered by document
                // ID.
                Func<object[]> accepted = () => DaoTestDb.Commit($"SELECT DATA_KSEF {invoices} ORDER BY ID_DOK", doc, doc + 2).Rows.Cast<DataRow>().Select(r => r[0]).ToArray();
                object[] first = accepted();
                Assert.DoesNotContain(DBNull.Value, first);
                DaoTestDb.Commit($"UPDATE EAC_KSEF_SESJE_FAKT SET OPIS_STATUSU = NULL WHERE ID_FAKTURY IN (SELECT ID_FAKTURY {invoices})", doc, doc + 2);
                ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                // The wait ends when no accepted row is left with a null description, that is,
                // once the second fetch has rewritten them all.
                ui.Wait<KSeFExportSessionForm>(f => Ui.Forms().Length == 2 &&
                    DaoTestDb.Commit($"SELECT 1 {invoices} AND STATUS_KSEF = 200 AND OPIS_STATUSU IS NULL", doc, doc + 2).Rows.Count == 0);
                // The dates from the second fetch equal those from the first.
                Assert.Equal(first, accepted());
                ui.Post(session, () => Ui.Find<Button>(session, "btnClose").PerformClick());
                ui.Wait<MainForm>(f => Ui.Forms().Length == 1);

                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm empty = ui.Wait<KSeFExportSessionForm>();
                // MAX(ID) is the session just created, since nothing else creates sessions in
                // between.
                int emptyId = Convert.ToInt32(DaoTestDb.Commit("SELECT MAX(ID) FROM EAC_KSEF_SESJE").Rows[0][0]);
                ui.Post(empty, () => Ui.Find<Button>(empty, "btnClose").PerformClick());
                // Finds the sessions grid row with that ID, or null once the row has gone.
                Func<DataGridViewRow> emptyRow = () => Ui.Grid(sessions).Rows.Cast<DataGridViewRow>().SingleOrDefault(r => Convert.ToInt32(((DataRowView)r.DataBoundItem)["ID"]) == emptyId);
                ui.Wait<MainForm>(f => emptyRow() != null);
                ui.Post(sessions, () =>
                {
                    // The menu acts on the focused row, so a cell of the empty session is made
                    // current first.
                    Ui.Grid(sessions).CurrentCell = emptyRow().Cells["NUMER_REF"];
                    Ui.Menu(sessions, "miDelete").PerformClick();
                });
                Assert.Contains("Czy na pewno usunąć wybraną sesję?", ui.Answer(DialogResult.Yes));
                ui.Wait<MainForm>(f => emptyRow() == null);
            });

            // Selecting the subquery from RDB$DATABASE always returns one row. The invoice deleted
            // from the session therefore yields DBNull instead of an empty table.
            Assert.Equal(new object[] { 200, 200, DBNull.Value }, Enumerable.Range(doc, 3).Select(id => DaoTestDb.Commit(
                "SELECT (SELECT STATUS_KSEF FROM EAC_KSEF_SESJE_FAKT WHERE TYP = 'FS' AND ID_DOK = @P0) FROM RDB$DATABASE", id).Rows[0][0]).ToArray());
        }

        [Fact]
        public void FailedUpload_LeavesTheSessionToRegisterAgain()
        {
            // The service can't open the batch session while its store's sessions folder is a file.
            string store = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["AppSettings.KSeFUrl"], "sessions"), kept = store + "." + doc;
            // The existing folder is moved aside under a name with the doc suffix, so a plain file
            // can take its path.
            if (Directory.Exists(store))
                Directory.Move(store, kept);
            File.WriteAllText(store, "");
            try
            {
                Ui.Run(ui =>
                {
                    MainForm main = ui.Start();
                    ExportKSeFSessionsCtrl sessions = ui.Screen<ExportKSeFSessionsCtrl>(main, "tpExportKSeFSessions");
                    ui.Post(sessions, () => Ui.Find<Button>(sessions, "btnImport").PerformClick());
                    Pick(ui, 0, 1);
                    // The folder is put back before the error form closes, so the second attempt
                    // can open the session.
                    ErrorReportForm error = ui.Wait<ErrorReportForm>(timeoutMs: 60000);
                    File.Delete(store);
                    if (Directory.Exists(kept))
                        Directory.Move(kept, store);
                    ui.Post(error, () => error.Close());

                    KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>(f => Ui.Forms().Length == 2);
                    // The failed session has no reference number and stays unsent, with
                    // registration offered again.
                    Assert.Equal("Niewysłana; ; Zarejestruj w KSeF", Texts(ui, session, "txtStatus", "txtReferenceNo", "btnCheckStatus"));
                    ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                    Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes, 60000));
                    // The repeated registration processes both invoices.
                    ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbSucessfully").Text == "Przetworzone: 2" && Ui.Forms().Length == 2);
                });
            }
            finally
            {
                // Runs even when the test fails part-way. The UI steps may already have deleted
                // the file, hence the existence checks.
                if (File.Exists(store))
                    File.Delete(store);
                if (Directory.Exists(kept))
                    Directory.Move(kept, store);
            }
        }

        [Fact]
        public void LockedDocument_RejectedInvoice_AndLinkingToAnInvoiceInKSeF()
        {
            string dir = Path.Combine(Path.GetTempPath(), "eac-link-" + doc);
            Directory.CreateDirectory(dir);
            // Both files have the same content. Only the second is named like a KSeF number.
            string badName = Path.Combine(dir, "faktura.xml"), ksefFile = Path.Combine(dir, "9876543210-20261201-ABCDEF012345-0A.xml");
            File.Copy(Data("ksef/fa3-invoice-1.xml"), badName);
            File.Copy(Data("ksef/fa3-invoice-1.xml"), ksefFile);
            // A second connection locks invoice doc inside an open transaction. The program then
            // refuses to send, listing the locked invoice with its number and type.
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
                // Rolling back releases the lock, so the session created next can take both
                // invoices.
                lockTransaction.Rollback();
                other.Close();

                ui.Post(sessions, () => Ui.Menu(sessions, "miCreateSession").PerformClick());
                KSeFExportSessionForm session = ui.Wait<KSeFExportSessionForm>();
                ui.Post(session, () => Ui.Find<Button>(session, "btnAddInvoice").PerformClick());
                Pick(ui, 0, 1);
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAll").Text == "Wszystkie: 2" && Ui.Forms().Length == 2);
                // The service receives the second one broken.
                DaoTestDb.Commit("UPDATE EAC_KSEF_SESJE_FAKT SET XML = '<Faktura' WHERE TYP = 'FS' AND ID_DOK = @P0", doc + 1);
                ui.Post(session, () => Ui.Find<Button>(session, "btnCheckStatus").PerformClick());
                Assert.Contains("Czy pobrać status sesji KSeF?", ui.Answer(DialogResult.Yes, 60000));
                // The broken XML of the second invoice is rejected, while the first is processed
                // and gets its UPO.
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbAllErrors").Text == "Błędne: 1" && Ui.Forms().Length == 2);
                Assert.Equal("Przetworzone: 1; Pobrano UPO: 1", Texts(ui, session, "lbSucessfully", "lbHasUpo"));
                // Clicking the error cell of row 1 opens the error details with the service's
                // semantic error.
                ui.Post(session, () => Ui.Cell(session, 1, "JEST_BLAD"));
                ErrorStactraceForm error = ui.Wait<ErrorStactraceForm>();
                Assert.Contains("Błąd weryfikacji semantyki dokumentu faktury", ui.Get(error, () => Ui.Texts(error)));
                ui.Post(error, () => error.Close());

                // Row 0 is already registered, so linking it is refused.
                Link(ui, session, 0);
                Assert.Contains("jest już zarejestrowana lub w trakcie rejestracji w KSeF", ui.Answer(DialogResult.OK));
                Link(ui, session, 1);
                ui.FileDialog(badName);
                // A file whose name is not a KSeF number is refused.
                Assert.Contains("Nazwa pliku faktury nie jest prawidłowym numerem KSeF", ui.Answer(DialogResult.OK));
                Link(ui, session, 1);
                ui.FileDialog(ksefFile);
                // A file with a valid KSeF name whose invoice number differs from the form's is
                // still linked when the user answers Yes, and the row then counts as processed.
                Assert.Contains("Numer faktury z pliku i wskazany na formularzu różnią sie", ui.Answer(DialogResult.Yes));
                ui.Wait<KSeFExportSessionForm>(f => Ui.Find<Control>(f, "lbSucessfully").Text == "Przetworzone: 2");
            });

            // The linked row takes the KSeF number from the file name and statuses 200. Its broken
            // XML is replaced by the file's bytes.
            DataRow linked = DaoTestDb.Commit("SELECT NR_KSEF, STATUS, STATUS_KSEF, XML FROM EAC_KSEF_SESJE_FAKT WHERE TYP = 'FS' AND ID_DOK = @P0", doc + 1).Rows[0];
            Assert.Equal(("9876543210-20261201-ABCDEF012345-0A", 200, 200), ((string)linked["NR_KSEF"], Convert.ToInt32(linked["STATUS"]), Convert.ToInt32(linked["STATUS_KSEF"])));
            Assert.Equal(File.ReadAllBytes(ksefFile), (byte[])linked["XML"]);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Records the value from before the change for Dispose, then writes the new one. A null
        /// read is stored as "".
        /// </summary>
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
            // Waits until the picker's grid has rows, that is, until the list has loaded.
            KSeFInvoicesToExportForm picker = ui.Wait<KSeFInvoicesToExportForm>(f => Ui.Grid(f).Rows.Count > 0);
            ui.Post(picker, () =>
            {
                FilterListCtrl filter = picker.Controls.Find("filterListCtrl1", true).OfType<FilterListCtrl>().Single();
                ComboBox field = filter.Controls.OfType<ComboBox>().Single();
                // The column is chosen while the keyword box is still empty. FilterListCtrl
                // searches on a column change only when a keyword is present, so only the Enter
                // below runs the search.
                field.SelectedItem = field.Items.Cast<Utils.ObjectItem>().Single(i => i.StringId == "[T].NUMER");
                TextBox keyword = filter.Controls.OfType<TextBox>().Single();
                keyword.Text = $"FS/E/{doc}/";
                Ui.Key(keyword, Keys.Enter);
                DataGridView grid = Ui.Grid(picker);
                // The current cell has to be in a visible column, since DataGridView refuses a
                // hidden current cell. The picked rows are then selected, and Enter confirms the
                // choice.
                grid.CurrentCell = grid[grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index, rows[0]];
                foreach (int row in rows)
                    grid.Rows[row].Selected = true;
                Ui.Key(grid, Keys.Enter);
            });
        }

        /// <summary>
        /// Joins the texts of the named controls with "; ", reading them on the form's UI thread.
        /// </summary>
        private static string Texts(Ui ui, Form form, params string[] controls) =>
            ui.Get(form, () => string.Join("; ", controls.Select(n => Ui.Find<Control>(form, n).Text)));

        /// <summary>
        /// Test data files are looked up in the Data folder next to the test assembly.
        /// </summary>
        private static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
    }
}
