/*
 * Drives the whole program through the KSeF invoices screen. OnScreen starts it, logs in as admin,
 * opens the tab and runs a test's actions through buttons, context-menu items and private handlers
 * called by reflection, while a timer records and answers every dialog. Every invoice created goes
 * into invoices, and every other change adds an undo step to cleanups; Dispose removes or restores
 * both. The Program collection keeps these tests from running in parallel with one another, since
 * they share static state such as Program.ksefTool, KSeFTool.AccessToken and LogUser.
 */
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using ExternalAccountancy.Controls;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Forms;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using KSeF.Client.Core.Models.Authorization;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// The jobs of the screen "Faktury z KSeF", each run from the program's start (login as admin)
    /// through the screen's buttons and menu items. Each test adds its own invoices (seller
    /// 5260250274) and two document kinds whose rules name that seller, and removes them afterwards.
    /// </summary>
    [Collection("Program")]
    public class ImportKSeFInvoicesTests : IDisposable
    {
        /// <summary>
        /// The seller's tax id appears in the kind rules, in every KSeF number made here, and as
        /// the identity used when sending.
        /// </summary>
        private const string Seller = "5260250274";
        /// <summary>
        /// The password of the private key file in the test data.
        /// </summary>
        private const string KeyPassword = "KSeF-test-123";
        private readonly DaoKSeFImport dao = new DaoKSeFImport();
        private readonly List<int> invoices = new();
        private readonly List<Action> cleanups = new();
        /// <summary>
        /// Ids of the two kinds inserted by the constructor and deleted by Dispose.
        /// </summary>
        private readonly int kindFZ, kindKFZ;
        /// <summary>Texts of the dialogs the program showed, in order.</summary>
        private readonly List<string> shown = new();
        /// <summary>Answers to the next questions; Yes when none is left.</summary>
        private readonly Queue<DialogResult> replies = new();

        public ImportKSeFInvoicesTests()
        {
            // These statics are set before the program is started, so it uses the DEMO company
            // with the test database account.
            DaoRegistration.SkipValidation = true;
            Connection.CompanyName = "DEMO";
            Config.User = "EAC";
            Config.Password = "eac";
            // Both kinds match on the seller's tax id. KFZ also requires the type KOR and marks
            // matching invoices as ready.
            kindFZ = dao.InsertInvoiceKind(null, "FZ", "Faktura zakupu (test)", Rules(""));
            kindKFZ = dao.InsertInvoiceKind(null, "KFZ", "Korekta zakupu (test)", Rules("<Types><string>KOR</string></Types><MarkInvoiceAsReadyToRegister>true</MarkInvoiceAsReadyToRegister>"));
        }

        public void Dispose()
        {
            // Group rows are deleted before their header, each committed on its own.
            foreach (int id in invoices)
            {
                DaoTestDb.Commit("DELETE FROM EAC_KSEF_FAKT_GRUPY WHERE ID_FAKTURY = @P0", id);
                dao.DeleteInvoice(null, id);
            }
            dao.DeleteInvoiceKind(null, kindFZ);
            dao.DeleteInvoiceKind(null, kindKFZ);
            cleanups.ForEach(a => a());
            // The static token and tool are cleared, so the next test starts without a KSeF
            // session.
            KSeFTool.AccessToken = null;
            Program.ksefTool = null;
        }

        [Fact]
        public async Task Download_SavesNewInvoicesWithTheirKinds_SkipsSavedOnes_KeepsAFailedHeader_ThenGoesOnFromTheSavedDate()
        {
            // The round-trip format sorts as text in time order, which the ordinal comparison at
            // 465 relies on.
            string from = DateTime.UtcNow.ToString("O");
            Setting("ACC_KSEF_FROM_DATE", from);
            Setting("ACC_KSEF_FROM_DATE_OFFSET", "0");
            // Only the invoices bought: others may be sending the company's sales to the shared store.
            Setting("ACC_KSEF_SUBJECT_TYPE_1", "False");
            StoreAdminCertificate();
            string purchase = Data("purchase.xml");
            // Four invoices are sent. The first two are a purchase and a correction. The third has
            // a 300-character invoice number, which cannot be saved in the header. The fourth is a
            // purchase again, whose KSeF number is saved in advance at 446.
            string[] numbers = await Send(purchase, Data("correction.xml"), purchase.Replace("FZ/7/2026", "FZ/" + new string('9', 300)), purchase);
            // That header becomes invoices[0]. The download counts it as already saved, and its id
            // serves at 455 as the lower bound for the rows the download adds.
            invoices.Add(dao.InsertInvoiceHeader(null, numbers[3], 0, DateTime.Now, "test"));

            OnScreen(s =>
            {
                Button(s, "btnImport").PerformClick();
                // The second click finds nothing new after the first, so its summary shows zeros
                // everywhere.
                Button(s, "btnImport").PerformClick();
            });

            // rows follows the sending order: purchase, correction, failed, pre-saved.
            DataRow[] rows = numbers.Select(n => DaoTestDb.Commit("SELECT * FROM EAC_KSEF_FAKT_NAG WHERE KSEFNUMBER = @P0", n).Rows.Cast<DataRow>().SingleOrDefault()).ToArray();
            // Every header the download added for this seller is collected, so Dispose removes it.
            invoices.AddRange(DaoTestDb.Commit("SELECT ID FROM EAC_KSEF_FAKT_NAG WHERE ID > @P0 AND KSEFNUMBER STARTING @P1", invoices[0], Seller + "-").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])));
            string[] counts = shown.Where(t => t.Contains("Zakończono import faktur z KSeF.")).ToArray();
            Assert.Equal(2, counts.Length);
            // The first run saved two good headers, one failed header, and skipped the pre-saved
            // one.
            Assert.Contains("zapisano poprawnych 2,\r\n- zapisano błędnych 1,\r\n- pominięto 1.", counts[0]);
            Assert.Contains("zapisano poprawnych 0,\r\n- zapisano błędnych 0,\r\n- pominięto 0.", counts[1]);
            Assert.Equal((0, (object)kindFZ, 150m, 27m, 177m), (Status(rows[0]), rows[0]["ID_RODZAJU_DOK"], (decimal)rows[0]["NETAMOUNT"], (decimal)rows[0]["VATAMOUNT"], (decimal)rows[0]["GROSSAMOUNT"]));
            // The correction matches the KFZ rule and is marked ready, so its status is 1.
            Assert.Equal((1, (object)kindKFZ), (Status(rows[1]), rows[1]["ID_RODZAJU_DOK"]));
            // A failed header gets status -1 and no kind, but keeps the fields that could be
            // saved, such as the seller's name.
            Assert.Equal((-1, DBNull.Value), (Status(rows[2]), rows[2]["ID_RODZAJU_DOK"]));
            Assert.StartsWith("INVOICENUMBER: ", Convert.ToString(rows[2]["INTERNALERROR"]));
            Assert.Equal("Dostawca Testowy Sp. z o.o.", rows[2]["SELLER_NAME"]);
            // The stored start date has moved past the moment the test began.
            Assert.True(string.CompareOrdinal(new DaoGlobalSettings().GetSettingItemDb(null, "ACC_KSEF_FROM_DATE"), from) > 0);
        }

        [Fact]
        public void Download_WithNoCertificateStoredForTheUser_IsRefused()
        {
            // A random id that is unlikely to clash with existing users.
            int user = new Random().Next(1000000, 2000000000);
            DaoTestDb.Commit("INSERT INTO EAC_UZYTKOWNICY (ID, NAZWA, STATUS) VALUES (@P0, @P1, 1)", user, $"ksef-test-{user}");
            cleanups.Add(() => DaoTestDb.Commit("DELETE FROM EAC_UZYTKOWNICY WHERE ID = @P0", user));
            OnScreen(s =>
            {
                // The screen is already open as admin; switching the user id here makes the
                // download look up this user, who has no certificate.
                LogUser.Id = user;
                Button(s, "btnImport").PerformClick();
            });
            Assert.Contains(shown, t => t.Contains("Bieżący użytkownik nie posiada certyfikatu KSeF!"));
            Assert.DoesNotContain(shown, t => t.Contains("Zakończono import"));
        }

        [Fact]
        public void SetCode_ToOneKindOrByTheRules_ThenMarksTheDownloadedOnesReady()
        {
            // The three invoices have statuses 0, 1 and 3. The middle one is a correction.
            int vat = Invoice(0), kor = Invoice(1, "correction.xml"), registered = Invoice(3);
            // One kind for all, not yet ready; then by the rules, and ready.
            foreach (DialogResult r in new[] { DialogResult.Yes, DialogResult.No, DialogResult.Yes, DialogResult.Yes })
                replies.Enqueue(r);
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", vat, kor, registered);
                KindItem(s, "FZ (Faktura zakupu (test))").PerformClick();
                // Setting one kind for all changes the correction too, but leaves the registered
                // invoice (status 3) without a kind. The first invoice stays at status 0, because
                // the second question was answered No.
                Assert.Equal(new object[] { kindFZ, kindFZ, DBNull.Value }, new[] { vat, kor, registered }.Select(id => Row(id)["ID_RODZAJU_DOK"]));
                Assert.Equal(0, Status(Row(vat)));
                Select(s, "KSEFNUMBER", vat, kor);
                KindItem(s, "Na podstawie reguł").PerformClick();
            });
            Assert.Equal(new object[] { kindFZ, kindKFZ }, new[] { vat, kor }.Select(id => Row(id)["ID_RODZAJU_DOK"]));
            // Applying the rules gives the correction its KFZ kind and marks both invoices ready.
            // The registered invoice keeps status 3.
            Assert.Equal(new[] { 1, 1, 3 }, new[] { vat, kor, registered }.Select(id => Status(Row(id))));
        }

        [Fact]
        public void ChangeStatus_GoesOnlyAlongTheAllowedMoves()
        {
            // One invoice is created for each status: 0, 1, 2, 3 and -1.
            int[] ids = { Invoice(0), Invoice(1), Invoice(2), Invoice(3), Invoice(-1) };
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", ids);
                Click(s, "miChangeStatusReady");
                // Ready moves 0 and 2 to 1. Status 1 stays, and 3 and -1 do not move.
                Assert.Equal(new[] { 1, 1, 1, 3, -1 }, ids.Select(id => Status(Row(id))));
                Select(s, "KSEFNUMBER", ids[0], ids[3], ids[4]);
                // Of the three selected, only the ready one becomes ignored (2). The registered
                // and failed ones stay as they are.
                Click(s, "miChangeStatusIgnore");
                Select(s, "KSEFNUMBER", ids[3], ids[4]);
                // Neither a registered nor a failed invoice can be made ready, so the screen only
                // shows the refusal message.
                Click(s, "miChangeStatusReady");
            });
            Assert.Equal(new[] { 2, 1, 1, 3, -1 }, ids.Select(id => Status(Row(id))));
            Assert.Contains(shown, t => t.Contains("Nie można zmienić statusu żadnej z wybranych faktur!"));
        }

        [Fact]
        public void Remark_IsWrittenFreelyOrTakenFromThePresets()
        {
            int id = Invoice(0);
            // Two preset remarks, one per line.
            Setting("ACC_KSEF_IMP_INVOICE_COMMENTS", "Do wyjaśnienia z dostawcą\r\nDuplikat faktury");
            OnScreen(s =>
            {
                Select(s, "UWAGI", id);
                var edit = Field<RepositoryItemButtonEdit>(s, "repositoryItemButtonEdit1");
                // The button handler opens a text dialog. The answer at 538 types the remark when
                // the dialog opens empty.
                Handler(s, "RepositoryItemButtonEdit1_ButtonClick", null, new ButtonPressedEventArgs(edit.Buttons[0]));
                Assert.Equal("Sprawdzić ceny", Row(id)["UWAGI"]);
                // Mono's PerformClick does not raise the menu's ItemClicked.
                ContextMenuStrip presets = Field<ContextMenuStrip>(s, "cmsComments");
                // Item 1 is the second preset, so the remark ends as "Duplikat faktury".
                Handler(s, "cmsComments_ItemClicked", presets, new ToolStripItemClickedEventArgs(presets.Items[1]));
            }, f =>
            {
                if (!(f is ConfirmInfoForm c)) return false;
                // A dialog that opens with text already in it is confirmed as it is.
                if (c.GetTextData() == "")
                    Ui.Find<TextBox>(c, "txtText").Text = "Sprawdzić ceny";
                c.btnOK.PerformClick();
                return true;
            });
            Assert.Equal("Duplikat faktury", Row(id)["UWAGI"]);
        }

        [Fact]
        public void Preview_ShowsTheInvoiceAndKeepsLineGroups_HtmlPreviewIsWritten_HeaderErrorIsShown()
        {
            // The second invoice is a header that failed to save, with status -1 and an error on
            // one column.
            int id = Invoice(0), failed = dao.InsertInvoiceHeader(null, NewKsefNumber(), -1, DateTime.Now, "test");
            invoices.Add(failed);
            dao.AppendInvoiceHeaderError(null, failed, "INVOICENUMBER", "string right truncation");
            string header = null, html = null;
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", id);
                // Double-clicking the good row opens the preview. The answer reads its header
                // text, sets the first line's group and saves the groups.
                Handler(s, "gvList_DoubleClick", null, EventArgs.Empty);
                Click(s, "miHtmlPrew");
                // The HTML preview is a temporary file. It is read while the program still runs,
                // because closing the main window ends Main, which deletes all temporary files.
                html = File.ReadAllText(TemporaryFiles.Files.Keys.Last(f => f.EndsWith(".html")), Encoding.UTF8);
                // Double-clicking the failed row shows its header error instead of a preview.
                Select(s, "INTERNALERROR", failed);
                Handler(s, "gvList_DoubleClick", null, EventArgs.Empty);
            }, f =>
            {
                if (!(f is KSeFInvoicePreviewForm p)) return false;
                header = Ui.Find<TextBox>(p, "txtHeader").Text;
                Ui.Find<DataGridView>(p, "dgLines").Rows[0].Cells["Grupa"].Value = "Sprzęt";
                Ui.Find<Button>(p, "btnSaveGroups").PerformClick();
                return true;
            });
            Assert.Contains("Sprzedawca: Dostawca Testowy Sp. z o.o., NIP: 5260250274", header);
            Assert.Contains("Netto: 150,00, VAT: 27,00, Brutto: 177,00 PLN", header);
            // Groups are stored by line number, starting at 1.
            Assert.Equal(new Dictionary<int, string> { { 1, "Sprzęt" } }, dao.GetInvoiceItemGroups(null, id));
            Assert.Contains("<td>Książka</td>", html);
            Assert.Contains("<th class=\"n\">177.00</th>", html);
            Assert.Contains(shown, t => t.Contains("Błąd zapisu nagłówka") && t.Contains("INVOICENUMBER: string right truncation"));
        }

        [Fact]
        public void XmlFile_IsLoadedAsAnInvoiceWithItsAmounts_AndSavedBack()
        {
            string number = NewKsefNumber(), dir = Path.Combine(Path.GetTempPath(), "eac-ksef-xml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            cleanups.Add(() => Directory.Delete(dir, true));
            // The file is named by a new KSeF number, and 589 finds the imported header under that
            // number. dialog is read by the file-dialog answer when each dialog opens, so changing
            // it at 592 points the export to saved.xml.
            string file = Path.Combine(dir, number + ".xml"), dialog = file;
            File.WriteAllText(file, Data("purchase.xml"));
            DataRow row = null;
            OnScreen(s =>
            {
                Click(s, "miImportFromXml");
                row = DaoTestDb.Commit("SELECT * FROM EAC_KSEF_FAKT_NAG WHERE KSEFNUMBER = @P0", number).Rows.Cast<DataRow>().Single();
                invoices.Add(Convert.ToInt32(row["ID"]));
                Select(s, "KSEFNUMBER", invoices[0]);
                dialog = Path.Combine(dir, "saved.xml");
                Click(s, "miExportAsXml");
            }, f => FileDialog(f, dialog));
            Assert.Equal((0, "FZ/7/2026", 150m, 27m, 177m), (Status(row), row["INVOICENUMBER"], (decimal)row["NETAMOUNT"], (decimal)row["VATAMOUNT"], (decimal)row["GROSSAMOUNT"]));
            // The export writes the stored XML back byte for byte.
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(dialog));
        }

        [Fact]
        public void Delete_RemovesAnInvoice_ButNotARegisteredOne_NorOneAHostDocumentPointsTo()
        {
            // The invoices have statuses 0, 3 and 1. The third one is then linked at 606 to a host
            // document.
            int downloaded = Invoice(0), registered = Invoice(3), linked = Invoice(1);
            int doc = new Random().Next(1000000, 2000000000);
            DaoTestDb.Commit("INSERT INTO R3_ACCOUNT_DOCUMENTS (ID, DOCUMENT_NUMBER) VALUES (@P0, @P1)", doc, $"KS/T/{doc}");
            cleanups.Add(() => DaoTestDb.Commit("DELETE FROM R3_ACCOUNT_DOCUMENTS WHERE ID = @P0", doc));
            DaoTestDb.Commit("UPDATE EAC_KSEF_FAKT_NAG SET ID_DOK_KSIEG = @P0 WHERE ID = @P1", doc, linked);
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", downloaded, registered, linked);
                // Only the downloaded invoice can be deleted. The registered one and the linked
                // one stay.
                Click(s, "miDelete");
                Select(s, "KSEFNUMBER", registered, linked);
                // With only undeletable invoices selected, nothing is deleted and the refusal
                // message is shown.
                Click(s, "miDelete");
            });
            Assert.Equal(new[] { false, true, true }, new[] { downloaded, registered, linked }.Select(id => Row(id) != null));
            Assert.Contains(shown, t => t.Contains("Nie można usunąć żadnej z wybranych faktur!"));
        }

        [Fact]
        public void Register_TheSelectedOrAllReady_ThenVerifyPutsBackOneWhoseDocumentIsGone()
        {
            // Numbers of their own: registering skips a number the host already has. The second's
            // second row gives only its net value (no unit price).
            int first = Invoice(1, kind: kindFZ, number: $"FZ/T/{Guid.NewGuid():N}"),
                second = Invoice(1, kind: kindFZ, number: $"FZ/T/{Guid.NewGuid():N}", xml: Data("purchase.xml").Replace("<P_9A>25.00</P_9A>", ""));
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", first);
                Click(s, "miRegisterSelectedInRaksSQL");
                // Registering the selection registers only the first invoice. The second stays
                // ready.
                Assert.Equal((3, 1), (Status(Row(first)), Status(Row(second))));
                // The button registers all ready invoices, and by now that is only the second;
                // hence the question about 1 invoice at 635.
                Button(s, "btnRegisterInRaks").PerformClick();
                Assert.Equal(3, Status(Row(second)));
                // Deleting the host document of the first invoice makes the verify step return it
                // to ready and clear its link.
                DaoTestDb.Commit("DELETE FROM R3_ACCOUNT_DOCUMENTS WHERE ID = @P0", Row(first)["ID_DOK_KSIEG"]);
                Click(s, "miVerifyRegistered");
            });
            Assert.Contains(shown, t => t.Contains("Czy zaimportować 1 faktur z systemu KSeF?"));
            Assert.Contains(shown, t => t.Contains("Nowe: 1") && t.Contains("Błędy: 0"));
            Assert.Equal((1, DBNull.Value, 3), (Status(Row(first)), Row(first)["ID_DOK_KSIEG"], Status(Row(second))));
        }

        [Fact]
        public void WithoutPermissions_NothingThatChangesDataCanBeStarted()
        {
            int id = Invoice(0);
            OnScreen(s =>
            {
                Select(s, "KSEFNUMBER", id);
                OpenMenu(s);
                // The permissions swapped in by before leave both buttons disabled.
                Assert.False(Button(s, "btnImport").Enabled || Button(s, "btnRegisterInRaks").Enabled);
                Assert.All(new[] { "miDownloadFromKSeF", "miSetDocumentCode", "miChangeStatus", "miDelete", "miImportFromXml", "miVerifyRegistered", "miRegisterSelectedInRaksSQL" },
                    item => Assert.False(Field<ToolStripItem>(s, item).Enabled, item));
                // The HTML preview changes no data, so it stays enabled.
                Assert.True(Field<ToolStripItem>(s, "miHtmlPrew").Enabled);
            }, before: () => LogUser.Permissions = LogUser.Permissions.Clone());
        }

        /// <summary>
        /// Starts the program, logs in as admin and opens the screen: before runs before the screen
        /// is first shown, act once its list is loaded. While act runs, a timer of its own hands each
        /// new dialog to answer (true: answered), or else keeps its texts in shown and gives a
        /// question the next reply, closes a message, a report or a confirmation.
        /// </summary>
        private void OnScreen(Action<ImportKSeFInvoicesCtrl> act, Func<Form, bool> answer = null, Action before = null)
        {
            // step moves from 0 (login) to 1 (main window shown) to 2 (screen open), and each form
            // check only acts at its own step.
            int step = 0;
            ImportKSeFInvoicesCtrl screen = null;
            Ui.Run(ui => ui.Until(forms =>
            {
                MainForm main = forms.OfType<MainForm>().FirstOrDefault();
                if (step == 0 && forms.OfType<LoginForm>().FirstOrDefault() is LoginForm login)
                {
                    Ui.Find<TextBox>(login, "txtLogin").Text = "admin";
                    Ui.Find<TextBox>(login, "txtPassword").Text = "admin";
                    // step is set before the click, so the login is not filled in again on a later
                    // check.
                    step = 1;
                    Ui.Find<Button>(login, "btnOK").PerformClick();
                }
                else if (step == 1 && main != null)
                {
                    // before runs before the tab is selected, so the screen is first shown with
                    // its effects in place.
                    before?.Invoke();
                    TabControl tabs = Ui.Find<TabControl>(main, "tabScreens");
                    tabs.SelectedTab = tabs.TabPages["tpImportKSeFInvoices"];
                    screen = (ImportKSeFInvoicesCtrl)tabs.SelectedTab.Controls[0];
                    step = 2;
                }
                else if (step == 2 && Grid(screen).DataSource != null)
                {
                    Exception error = null;
                    // seen makes each form get handled once, however many ticks find it open.
                    var seen = new HashSet<Form>();
                    // The driver's own timer does not tick while act waits on a dialog; this one does,
                    // and answers each dialog through the message loop so that it ticks on.
                    var answering = new System.Windows.Forms.Timer { Interval = 200 };
                    answering.Tick += (o, e) =>
                    {
                        // The tick only queues the work with BeginInvoke and returns. Each form is
                        // then answered from inside its own message loop, where a modal dialog can
                        // be closed.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is MainForm) && seen.Add(f)).ToArray())
                            f.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    shown.Add(Ui.Texts(f));
                                    if (answer?.Invoke(f) == true)
                                        return;
                                    if (f.GetType().Name == "MessageBoxForm")
                                        f.DialogResult = replies.Count > 0 ? replies.Dequeue() : DialogResult.Yes;
                                    else if (f is ErrorReportForm || f is ErrorStactraceForm || f is ConfirmInfoForm)
                                        f.Close();
                                }
                                catch (Exception ex)
                                {
                                    // Only the first error is kept. Closing the form lets act go
                                    // on, and the error is rethrown at 723.
                                    error ??= ex;
                                    f.Close();
                                }
                            }));
                    };
                    answering.Start();
                    try
                    {
                        act(screen);
                    }
                    finally
                    {
                        answering.Stop();
                        // Closing the main window ends Application.Run, and with it the program
                        // started by Ui.Run.
                        main.Close();
                    }
                    if (error != null)
                        throw error;
                    // true is returned only after act has run, which ends the wait.
                    return true;
                }
                return false;
            }, 120000));
        }

        /// <summary>
        /// Searches all nested controls; exactly one match is required.
        /// </summary>
        private static Button Button(ImportKSeFInvoicesCtrl s, string name) => (Button)s.Controls.Find(name, true).Single();

        /// <summary>
        /// dgList is a container, and the grid is its only DataGridView child.
        /// </summary>
        private static DataGridView Grid(ImportKSeFInvoicesCtrl s) => s.Controls.Find("dgList", true).Single().Controls.OfType<DataGridView>().Single();

        /// <summary>Selects the rows of these invoices, the last one focused on the given column.</summary>
        private static void Select(ImportKSeFInvoicesCtrl s, string column, params int[] ids)
        {
            DataGridView grid = Grid(s);
            // Each id is matched through the ID column of the bound row. Every id must be on
            // screen, as the next line checks.
            DataGridViewRow[] rows = grid.Rows.Cast<DataGridViewRow>().Where(r => ids.Contains(Convert.ToInt32(((DataRowView)r.DataBoundItem)["ID"]))).ToArray();
            Assert.Equal(ids.Length, rows.Length);
            // Setting the current cell also changes the selection, so the selection is cleared
            // afterwards and then rebuilt from the listed rows.
            grid.CurrentCell = rows.Last().Cells[column];
            grid.ClearSelection();
            foreach (DataGridViewRow r in rows)
                r.Selected = true;
        }

        /// <summary>Opens the grid's menu, which enables its items as the user's rights and the selection allow.</summary>
        private static void OpenMenu(ImportKSeFInvoicesCtrl s)
        {
            ContextMenuStrip menu = Field<ContextMenuStrip>(s, "cmsImport");
            // Showing the menu is what enables or disables its items; it is closed at once.
            menu.Show(s, Point.Empty);
            menu.Close();
        }

        private static void Click(ImportKSeFInvoicesCtrl s, string item)
        {
            OpenMenu(s);
            ToolStripItem i = Field<ToolStripItem>(s, item);
            // A disabled item fails the test by name, instead of its click silently doing nothing.
            Assert.True(i.Enabled, item);
            i.PerformClick();
        }

        private static ToolStripItem KindItem(ImportKSeFInvoicesCtrl s, string text)
        {
            OpenMenu(s);
            return Field<ToolStripMenuItem>(s, "miSetDocumentCode").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == text);
        }

        /// <summary>Answers Mono's file dialog with the path.</summary>
        private static bool FileDialog(Form f, string path)
        {
            if (f.GetType().Name != "DialogForm")
                return false;
            // The second combo box of the exact ComboBox type holds the file name. Subclasses are
            // excluded by the exact type check.
            f.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
            f.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            return true;
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name throws when GetValue is called on
        /// null.
        /// </summary>
        private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Calls a private instance handler directly, with the given sender and event arguments.
        /// </summary>
        private static void Handler(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>
        /// Files starting with "ksef-user" sit directly in Data, and the rest sit in
        /// Data/ksef-import; Path.Combine drops the empty part.
        /// </summary>
        private static string Data(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name.StartsWith("ksef-user") ? "" : "ksef-import", name));

        /// <summary>
        /// more is placed inside the single rule, after its tax ids.
        /// </summary>
        private static byte[] Rules(string more) => Encoding.UTF8.GetBytes("<DaoKSeFInvoiceKindRules><RulesMode>0</RulesMode><Rules><DaoKSeFInvoiceKindRule><Kind>Zakupy</Kind>"
            + $"<Taxids><string>{Seller}</string></Taxids>{more}</DaoKSeFInvoiceKindRule></Rules></DaoKSeFInvoiceKindRules>");

        /// <summary>
        /// Seller plus "-20260210-" is 20 characters, so Substring keeps 12 hex digits of a new
        /// GUID, giving 32 upper-case characters before "-00".
        /// </summary>
        private static string NewKsefNumber() => $"{Seller}-20260210-{Guid.NewGuid():N}".Substring(0, 32).ToUpperInvariant() + "-00";

        /// <summary>An invoice as a download saves it: its header and its FA(3) XML.</summary>
        private int Invoice(int status, string file = "purchase.xml", int kind = -1, string number = "FZ/7/2026", string xml = null)
        {
            bool kor = file == "correction.xml";
            // Amounts go in the order net, gross, VAT. A correction gets -20, -24.6 and -4.6, and
            // any other invoice gets 150, 177 and 27.
            int id = dao.InsertInvoiceHeader(null, new DateTime(2026, 2, 10), DateTime.Now, DateTime.Now, DateTime.Now, NewKsefNumber(), kor ? "KFZ/2/2026" : number,
                Seller, "Dostawca Testowy Sp. z o.o.", "Nip", "9876543210", "Przykładowa Firma Spółka z o.o.", kor ? -20m : 150m, kor ? -24.6m : 177m, kor ? -4.6m : 27m,
                "PLN", "Online", kor ? "Kor" : "Vat", "FA (3)", "1-0E", "FA", false, false, "", status, DateTime.Now, "test", kind);
            // The invoice number in the XML is replaced too, so the stored XML matches its header.
            dao.InsertInvoiceData(null, id, Encoding.UTF8.GetBytes((xml ?? Data(file)).Replace("FZ/7/2026", number)));
            invoices.Add(id);
            return id;
        }

        /// <summary>
        /// A missing row gives null, which the delete test checks.
        /// </summary>
        private static DataRow Row(int id) => DaoTestDb.Commit("SELECT * FROM EAC_KSEF_FAKT_NAG WHERE ID = @P0", id).Rows.Cast<DataRow>().SingleOrDefault();

        private static int Status(DataRow row) => Convert.ToInt32(row["INTERNALSTATUS"]);

        private void Setting(string name, string value)
        {
            var settings = new DaoGlobalSettings();
            // An absent setting is recorded as an empty string, and that empty string is what the
            // cleanup writes back.
            string old = settings.GetSettingItemDb(null, name) ?? "";
            cleanups.Add(() => settings.InsertOrUpdateSettingItem(name, old));
            settings.InsertOrUpdateSettingItem(name, value);
        }

        /// <summary>The test certificate as admin's KSeF certificate, removed afterwards if admin had none.</summary>
        private void StoreAdminCertificate()
        {
            if (DaoTestDb.Commit("SELECT 1 FROM EAC_KSEF_CERT WHERE ID_UZYTKOWNIKA = 1").Rows.Count == 0)
                cleanups.Add(() => DaoTestDb.Commit("DELETE FROM EAC_KSEF_CERT WHERE ID_UZYTKOWNIKA = 1"));
            new DaoUser().UpdateUserCert(null, 1, Encoding.UTF8.GetBytes(Data("ksef-user-cert.pem")), Encoding.UTF8.GetBytes(Data("ksef-user-key.pem")), KeyPassword, null, null, null);
        }

        /// <summary>Sends the invoices to the KSeF stand-in as their seller; returns their KSeF numbers.</summary>
        private static async Task<string[]> Send(params string[] xmls)
        {
            string store = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"];
            // The static token is cleared, so Authorize logs in afresh as the seller.
            KSeFTool.AccessToken = null;
            using var ksef = new KSeFTool();
            ksef.Initialize(store, store + "/qr", Encoding.UTF8.GetBytes(Data("ksef-user-cert.pem")), Encoding.UTF8.GetBytes(Data("ksef-user-key.pem")),
                KeyPassword, Seller, AuthenticationTokenContextIdentifierType.Nip);
            await ksef.Authorize(CancellationToken.None);
            string token = KSeFTool.AccessToken.AccessToken;
            string session = await ksef.SendInvoiceBatch(token, xmls.ToList(), CancellationToken.None);
            await ksef.CloseBatchSession(session, token, CancellationToken.None);
            var status = await ksef.GetSessionStatus(session, token, CancellationToken.None);
            // The counts read from the session status are passed on to the call that reads the
            // per-invoice status.
            var sent = await ksef.GetSessionInvoicesStatus(session, token, status.InvoiceCount, status.FailedInvoiceCount, status.SuccessfulInvoiceCount);
            // Cleared again, so the screen's own download does not reuse the seller's token.
            KSeFTool.AccessToken = null;
            // Sorting by ordinal returns the numbers in the same order as xmls.
            return sent.OrderBy(i => i.OrdinalNumber).Select(i => i.KsefNumber).ToArray();
        }
    }
}
