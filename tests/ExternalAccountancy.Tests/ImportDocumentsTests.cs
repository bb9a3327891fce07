/*
 * Drives the running WinForms program end to end and then checks the database. Each UI step is a
 * function over the open forms that acts when its window appears and returns true when done. RunAs
 * prepends a login step, appends closing the main window, and moves through the list inside
 * Ui.Run, one step per true result. Helpers build the steps for menu clicks, the file dialog, the
 * selection form, summaries and message boxes, while the database checks read counts through
 * committed queries. The shared collection keeps xUnit from running these tests in parallel with
 * the others in it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Forms;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Imports of accounting documents through the program's own flow: the import menu of "Historia
    /// importów", the file dialog, the selection form, registering, the summary and the history list.
    /// The shared database keeps what earlier runs registered, so a first import finds the documents
    /// new or already registered; a second import always finds them registered.
    /// </summary>
    [Collection("Program")]
    public class ImportDocumentsTests
    {
        /// <summary>
        /// Import files are read from the Data/import folder beside the test binaries.
        /// </summary>
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "import");

        public ImportDocumentsTests()
        {
            // These are static, process-wide settings, set before each test starts the program.
            DaoRegistration.SkipValidation = true;
            Connection.CompanyName = "DEMO";
            Config.User = "EAC";
            Config.Password = "eac";
        }

        /// <summary>
        /// Columns: the menu item, the file, text expected among the parser's errors (empty when
        /// none, which any text contains), the document numbers and the tax ids the file holds.
        /// </summary>
        [Theory]
        [InlineData("miImportOptimaSale", "optima_sale.xml", "", "OS/1/2026,OS/2/2026", "6260181591,1830166138")]
        [InlineData("miImportOptimaPurchase", "optima_purchase.xml", "", "OZ/1/2026,OZ/2/2026", "2860913907,7030824620")]
        [InlineData("miImportJpkVat", "jpk_vat3.xml", "", "JV3/1/2026,JV3/2/2026,JV3Z/1/2026", "9194821999,8865797544")]
        [InlineData("miImportJpkVat", "jpk_v7.xml", "", "V7/1/2026,V7/WNT/1/2026,V7Z/1/2026", "4231948758,811234567,8491186253")]
        [InlineData("miImportJpkFa", "jpk_fa.xml", "", "FA/1/2026,FA/2/2026,FA/K/1/2026", "3760189559,6979711479")]
        [InlineData("miImportRayoSalePurchase", "rayo.csv", "Wiersz: 4, Nieprawidłowa ilość kolumn", "RS/1/2026,RS/2/2026,RZ/1/2026", "2049746501,8529170346,3366712768")]
        [InlineData("miImportVariantWindowsSalePurchase", "variant.xml", "", "VO/FS/1/2026,VO/FZ/7/2026", "9426846560,4212233076")]
        [InlineData("miImportWfMag", "wfmag.xml", "", "WF/1/2026,WF/2/2026", "3440268599,8877893288")]
        public void ImportRegistersEachDocumentOnce(string menuItem, string file, string parserError, string numbers, string taxids)
        {
            string[] docs = numbers.Split(',');
            string errors = null, first = null, second = null;
            List<DataRow> log = null;
            // Two imports of the same file run, each followed by its summary, and then the history
            // rows of that file are read, newest first.
            RunAs("admin",
                Import<AccountDocumentsToImportForm>(menuItem, file, f => errors = Ui.Find<TextBox>(f, "txtErrors").Text),
                Summary(s => first = s),
                Import<AccountDocumentsToImportForm>(menuItem, file),
                Summary(s => second = s),
                History(rows => log = rows.Where(r => (string)r["PLIK_ZRODLOWY"] == file).ToList()));

            Assert.Contains(parserError, errors);
            // The first import's split between new and skipped depends on earlier runs, so only
            // the absence of errors and the total are checked; jpk_v7.xml, for one, must total 3.
            Assert.Equal((0, docs.Length), (Counts(first).Errors, Counts(first).Total));
            // Worked example: a second import of three documents reads New 0, Skipped 3, Errors 0.
            Assert.Equal((0, docs.Length, 0), (Counts(second).New, Counts(second).Skipped, Counts(second).Errors));
            // The newest rows of the file are the second import's, the ones before them the first's.
            Assert.All(log.Take(docs.Length), r => Assert.Equal("Pominięto już zaimportowany", r["STATUS"]));
            // Numbers are compared sorted, since the order within one import isn't asserted.
            Assert.Equal(docs.OrderBy(d => d), log.Take(docs.Length).Select(r => (string)r["NR_DOK_ZRODLOWEGO"]).OrderBy(d => d));
            // These are the first import's rows, which may be new or skipped but not failed.
            Assert.All(log.Skip(docs.Length).Take(docs.Length), r => Assert.NotEqual("Błąd", r["STATUS"]));
            // Each on its side of the VAT register: a purchase (numbered ..Z/.. or WNT) with a receive
            // date, a sale with a sale date.
            foreach (string doc in docs)
                Assert.Equal(1, Scalar("SELECT COUNT(*) FROM R3_ACCOUNT_DOCUMENTS D WHERE D.DOCUMENT_NUMBER = @P0 AND D.ACCOUNT_DOC_STATE <> 'X' " +
                    "AND EXISTS (SELECT 1 FROM FI_DEKRETY F WHERE F.ACCOUNT_DOC_ID = D.ID) AND EXISTS (SELECT 1 FROM FI_REJESTR_VAT V WHERE V.ACCOUNT_DOC_ID = D.ID " +
                    "AND IIF(V.RECEIVE_DATE IS NULL, 'S', 'Z') = @P1)", doc, Regex.IsMatch(doc, "Z/|WNT") ? "Z" : "S"));
            // Each tax id maps to exactly one contact, however many runs imported it.
            foreach (string taxid in taxids.Split(','))
                Assert.Equal(1, Scalar("SELECT COUNT(*) FROM R3_CONTACTS WHERE TAXID = @P0", taxid));
        }

        [Fact]
        public void CashReportPaysTheRayoDocuments()
        {
            int lines = 0;
            string first = null, second = null;
            // The sale and purchase documents are imported first, so the cash report has documents
            // to pay; their summary is just closed.
            RunAs("admin",
                Import<AccountDocumentsToImportForm>("miImportRayoSalePurchase", "rayo.csv"),
                Summary(s => { }),
                Import<ReportCashDocumentsToImportForm>("miImportRayoCashReport", "RK_2026_03_14.csv", f => lines = Ui.Find<DataGridView>(f, "dgItems").Rows.Count),
                Summary(s => first = s),
                Import<ReportCashDocumentsToImportForm>("miImportRayoCashReport", "RK_2026_03_14.csv"),
                Summary(s => second = s));

            Assert.Equal(3, lines);
            Assert.Equal((0, 1), (Counts(first).Errors, Counts(first).Total));
            // Importing the report again skips its one document.
            Assert.Equal((0, 1), (Counts(second).New, Counts(second).Skipped));
            // Each of the three report lines becomes one posting on the cash report document,
            // whose number is the file name without its extension.
            Assert.Equal(3, Scalar("SELECT COUNT(*) FROM FI_DEKRETY F JOIN R3_ACCOUNT_DOCUMENTS D ON D.ID = F.ACCOUNT_DOC_ID WHERE D.DOCUMENT_NUMBER = @P0", "RK_2026_03_14"));
        }

        [Fact]
        public void ImportWithoutPermissionIsRefused()
        {
            // The insert is committed so the program's own connection sees it, and NOT EXISTS lets
            // reruns reuse the user, who gets no role or grants.
            DaoTestDb.Commit("INSERT INTO EAC_UZYTKOWNICY (ID, NAZWA, NAZWA_WYSWIETLANA, HASLO, STATUS, UTWORZYL) " +
                "SELECT GEN_ID(EAC_UZYTKOWNICY_ID_GEN, 1), 'bezimportu', 'Bez uprawnień', 'ISMvKXpXpadDiUoOSoAfww==', 1, 'test' FROM RDB$DATABASE " +
                "WHERE NOT EXISTS (SELECT 1 FROM EAC_UZYTKOWNICY WHERE NAZWA = 'bezimportu')");
            string message = null;
            // The menu click alone should end in the refusal message, so no file step follows.
            RunAs("bezimportu", new[] { Menu("miImportOptimaSale") }, Message(m => message = m));
            Assert.Contains("Brak uprawnień!", message);
        }

        /// <summary>
        /// No pattern file set, a file the parser refuses, a document whose code has no pattern: each
        /// ends with the code's own message; the failed document's stack trace opens from the
        /// history's error column.
        /// </summary>
        [Fact]
        public void FailedImportsEndWithTheirMessages()
        {
            string noPattern = null, badFile = null, summary = null, stackTrace = null;
            // The current pattern path is saved so that finally can put it back even when the run
            // fails.
            string patternPath = Convert.ToString(DaoTestDb.Commit("SELECT PARAM_VALUE FROM EAC_GLOBAL_SETTINGS WHERE PARAM_NAME = 'ACC_IMP_PATTERN_PATH'").Rows[0][0]);
            const string setPatternPath = "UPDATE EAC_GLOBAL_SETTINGS SET PARAM_VALUE = @P0 WHERE PARAM_NAME = 'ACC_IMP_PATTERN_PATH'";
            // Blanking the path makes the first import stop at its missing-pattern message.
            DaoTestDb.Commit(setPatternPath, "");
            try
            {
                // A step that returns true at once restores the path mid-run, and the stack trace
                // is read from the same text window as the summary.
                RunAs("admin",
                    new[] { Menu("miImportOptimaSale"), OpenFile("optima_sale.xml") },
                    Message(m => noPattern = m),
                    new Func<Form[], bool>[] { forms => { DaoTestDb.Commit(setPatternPath, patternPath); return true; } },
                    new[] { Menu("miImportOptimaSale"), OpenFile("optima_bad.xml"), ErrorReport(m => badFile = m) },
                    Import<AccountDocumentsToImportForm>("miImportJpkFa", "jpk_fa_upr.xml"),
                    Summary(s => summary = s),
                    new[] { OpenError("FA/U/1/2026") },
                    Summary(s => stackTrace = s));
            }
            finally
            {
                DaoTestDb.Commit(setPatternPath, patternPath);
            }
            Assert.Contains("Nie wskazano pliku wzorca!", noPattern);
            Assert.Equal("Brak definicji stawki VAT dla: 23,00|nieznana", badFile);
            Assert.Equal((0, 1), (Counts(summary).New, Counts(summary).Errors));
            Assert.StartsWith("Brak definicji wzorca dla kodu dokumentu UPR", stackTrace);
            Assert.Contains("DaoExternalDocument.Register", stackTrace);
        }

        // ---- The UI steps: each acts when its window is there and returns true when done. ----

        private static void RunAs(string login, params Func<Form[], bool>[][] steps)
        {
            var all = new List<Func<Form[], bool>>();
            // The click is repeated until the main window opens: one made before the dialog is
            // ready is lost.
            all.Add(forms =>
            {
                LoginForm form = forms.OfType<LoginForm>().FirstOrDefault();
                // Without a login window, this step is done once the main window shows.
                if (form == null) return forms.OfType<MainForm>().Any();
                Ui.Find<TextBox>(form, "txtLogin").Text = login;
                Ui.Find<TextBox>(form, "txtPassword").Text = "admin";
                Ui.Find<Button>(form, "btnOK").PerformClick();
                return false;
            });
            all.AddRange(steps.SelectMany(s => s));
            all.Add(forms => OnMain(forms, main => main.Close()));
            int i = 0;
            // Because of the &&, i moves on only when the current step returns true, and the
            // condition holds once the last step has returned true.
            Ui.Run(ui => ui.Until(forms => all[i](forms) && ++i == all.Count, 120000));
        }

        private static bool OnMain(Form[] forms, Action<MainForm> action)
        {
            // Acting only when the main window is the sole open form makes a step wait until every
            // dialog has closed.
            if (forms.Length != 1 || forms[0] is not MainForm main) return false;
            action(main);
            return true;
        }

        /// <summary>Clicks an item of the screen's import menu (the history grid's context menu).</summary>
        private static Func<Form[], bool> Menu(string item) => forms => OnMain(forms, main =>
        {
            ToolStripItem menuItem = HistoryGrid(main).ContextMenuStrip.Items[item];
            // The click is queued with BeginInvoke so this step returns first and the poll can see
            // the windows the click opens.
            main.BeginInvoke(new Action(menuItem.PerformClick));
        });

        /// <summary>Types the file's full path into the file dialog and opens it.</summary>
        private static Func<Form[], bool> OpenFile(string file) => forms =>
        {
            // The file dialog is found by the WinForms internal type name of its window.
            Form dialog = forms.FirstOrDefault(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
            if (dialog == null) return false;
            // The editable combo box is the dialog's file name field, and a full path there lets
            // the accept button open the file.
            Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(DataDir, file);
            ((Button)dialog.AcceptButton).PerformClick();
            return true;
        };

        private static Func<Form[], bool>[] Import<T>(string item, string file, Action<T> check = null) where T : Form =>
            new[] { Menu(item), OpenFile(file), forms =>
            {
                // Waits for the selection form, lets the caller read it, then confirms it.
                T form = forms.OfType<T>().FirstOrDefault();
                if (form == null) return false;
                check?.Invoke(form);
                Ui.Find<Button>(form, "btnOK").PerformClick();
                return true;
            } };

        /// <summary>Reads and closes the text window: the registering summary or a stack trace.</summary>
        private static Func<Form[], bool>[] Summary(Action<string> read) => new Func<Form[], bool>[] { forms =>
        {
            ErrorStactraceForm form = forms.OfType<ErrorStactraceForm>().FirstOrDefault();
            if (form == null) return false;
            read(Ui.Find<TextBox>(form, "txtText").Text);
            form.Close();
            return true;
        } };

        private static Func<Form[], bool>[] Message(Action<string> read) => new Func<Form[], bool>[] { forms =>
        {
            // Any form whose type name contains MessageBox counts, and Ui.Texts gathers its text.
            Form box = forms.FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
            if (box == null) return false;
            read(Ui.Texts(box));
            box.Close();
            return true;
        } };

        private static Func<Form[], bool> ErrorReport(Action<string> read) => forms =>
        {
            ErrorReportForm form = forms.OfType<ErrorReportForm>().FirstOrDefault();
            if (form == null) return false;
            read(Ui.Find<Label>(form, "lblMessage").Text);
            form.Close();
            return true;
        };

        /// <summary>The history list's rows, newest first.</summary>
        private static Func<Form[], bool>[] History(Action<List<DataRow>> read) => new Func<Form[], bool>[] { forms => OnMain(forms, main =>
            read(((DataView)((BindingSource)HistoryGrid(main).DataSource).List).Cast<DataRowView>().Select(r => r.Row).ToList())) };

        /// <summary>Double-clicks the error cell of the newest history row of the document.</summary>
        private static Func<Form[], bool> OpenError(string document) => forms => OnMain(forms, main =>
        {
            // The history grid control holds one DataGridView, whose rows are searched for the
            // document's first row, the newest in the history's order.
            DataGridView grid = HistoryGrid(main).Controls.OfType<DataGridView>().Single();
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)((DataRowView)r.DataBoundItem)["NR_DOK_ZRODLOWEGO"] == document);
            grid.CurrentCell = row.Cells["BLAD"];
            var args = new DataGridViewCellEventArgs(grid.Columns["BLAD"].Index, row.Index);
            // OnCellDoubleClick is protected, so it is called by reflection, queued like the menu
            // click so the step returns before the window it opens.
            main.BeginInvoke(new Action(() => typeof(DataGridView).GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { args })));
        });

        /// <summary>The history grid: the other screens in the main window have a "dgList" too.</summary>
        private static GridControl HistoryGrid(MainForm main) =>
            (GridControl)main.Controls.Find("tpImportAccountDocuments", true).Single().Controls.Find("dgList", true).Single();

        /// <summary>
        /// Flattens the control tree depth first, each control before its children.
        /// </summary>
        private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        private static (int New, int Skipped, int Errors, int Total) Counts(string summary)
        {
            // Reads the number after the label and a colon; a missing label leaves an empty group,
            // and int.Parse then throws.
            int Read(string label) => int.Parse(Regex.Match(summary, label + @": (\d+)").Groups[1].Value);
            return (Read("Nowe"), Read("Pominięto już rejestrację"), Read("Błędy"), Read("Razem"));
        }

        /// <summary>
        /// Returns the first cell of the first row of a committed query.
        /// </summary>
        private static int Scalar(string sql, params object[] values) => Convert.ToInt32(DaoTestDb.Commit(sql, values).Rows[0][0]);
    }
}
