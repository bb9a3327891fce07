/*
 * Drives the program's real main window through the Ui helper to test its four tab screens. The
 * tests check what each grid shows, how the filter controls change the rows shown, whether layout
 * and filter state survive closing and restarting, whether print and Enter open the expected
 * forms, and what Ctrl+C copies. The constructor seeds one row per screen, keyed by a fresh id and
 * a unique mark, and Dispose deletes those rows, so Row can find the test's own row among any
 * others. Control work runs on the program's thread through ui.Get or ui.Post, while Until polls
 * from the test thread. Open has to return before a screen's grid is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ExternalAccountancy.Controls;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.Forms;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// The four screens of the main window, from the program's start: their lists, filters, state
    /// kept across a restart, print preview and copying a cell. Each test adds one row to each list
    /// (an import of yesterday; a received invoice, a host sales invoice and a sent session of
    /// 2020-01-15), removed afterwards, and starts and ends with no saved screen state.
    /// </summary>
    [Collection("Program")]
    public class ScreensTests : IDisposable
    {
        /// <summary>
        /// Fixed day shared by the seeded invoice, sales document and session and by the date
        /// filter steps, so the expected strings and the filter walks depend on it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2020, 1, 15);
        /// <summary>
        /// File where the program saves screen state under the roaming application data folder;
        /// deleting it makes every test start from the default layout.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExternalAccountancy.Main", @"Local\Default") + @"\UserSettings.xml";
        /// <summary>
        /// The same id keys every seeded table, so Dispose can delete each row with one parameter.
        /// </summary>
        private readonly int id = DaoTestDb.NewId();
        /// <summary>
        /// Unique text inside file names, document numbers and the session reference, so Row
        /// matches only this test's rows.
        /// </summary>
        private readonly string mark = DaoTestDb.NewName();
        /// <summary>Each screen's tab page, and the column and value that tell the test's row.</summary>
        private readonly (string Page, string Column, string Value)[] screens;

        public ScreensTests()
        {
            DaoRegistration.SkipValidation = true;
            Connection.CompanyName = "DEMO";
            Config.User = "EAC";
            Config.Password = "eac";
            // File.Delete does not throw when the file is absent, so a clean start needs no check.
            File.Delete(SettingsFile);
            // Built from a fixed prefix, the day's digits and the mark; the invoices screen is
            // located by this value.
            string ksef = $"5260250274-20200115-{mark}-00";
            // The order is relied on by index: 0 is import history, 1 is received invoices, 2 is
            // sales to send and 3 is sessions.
            screens = new[] { ("tpImportAccountDocuments", "PLIK_ZRODLOWY", mark + ".xml"), ("tpImportKSeFInvoices", "KSEFNUMBER", ksef),
                ("tpExportKSeFInvoices", "NUMER", "FS/" + mark), ("tpExportKSeFSessions", "NUMER_REF", mark) };
            // Imported yesterday at 10:00, relative to today, so the date-range filters hold it or
            // drop it in the first filter walk, and the first expected string shows that time.
            DaoTestDb.Commit("INSERT INTO EAC_LOG_KSIEGOWANIA (ID, STATUS_IMPORTU, DATA_IMPORTU, DATA_OPERACJI, PLIK_ZRODLOWY, NR_DOK_ZRODLOWEGO, UZYT_IMPORT) " +
                "VALUES (@P0, 1, @P1, CURRENT_TIMESTAMP, @P2, @P3, 'admin')", id, DateTime.Today.AddDays(-1).AddHours(10), mark + ".xml", "FS/" + mark);
            // INTERNALSTATUS 2 is what the list shows as "Ignoruj"; ISSUEDATE is Day, which the
            // date filter steps select.
            DaoTestDb.Commit("INSERT INTO EAC_KSEF_FAKT_NAG (ID, ISSUEDATE, KSEFNUMBER, INVOICENUMBER, SELLER_NIP, SELLER_NAME, BUYER_NAME, NETAMOUNT, GROSSAMOUNT, VATAMOUNT, " +
                "CURRENCY, INTERNALSTATUS) VALUES (@P0, @P1, @P2, @P3, '5260250274', 'Dostawca Testowy', 'Przykładowa Firma', 100, 123, 23, 'PLN', 2)", id, Day, ksef, "FZ/" + mark);
            // The stored invoice body comes from a data file next to the test binaries, under the
            // same id as its header.
            DaoTestDb.Commit("INSERT INTO EAC_KSEF_FAKT_DANE (ID, DANE) VALUES (@P0, @P1)", id,
                File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ksef-import", "purchase.xml")));
            // Warehouse 2 shows as "Magazyn hurtowy", and the operator matches one of the operator
            // combo's entries that the export filter walk picks.
            DaoTestDb.Commit("INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, NIP_PLATNIKA, NAZWA_SKROCONA_PLATNIKA, ID_MAGAZYNU, OPERATOR, KSEF_TRYB, PLN_WARTOSC_NETTO, " +
                "PLN_WARTOSC_BRUTTO) VALUES (@P0, @P1, @P2, '1111111111', 'Nabywca', 2, 'JKOWALSKI', 0, 100, 123)", id, "FS/" + mark, Day);
            // Status 200 is shown as "Przetworzona"; the comment text is what the sessions search
            // finds.
            DaoTestDb.Commit("INSERT INTO EAC_KSEF_SESJE (ID, TYP_SESJI, NUMER_REF, STATUS, DATA_UTWORZENIA, UTWORZYL, KOMENTARZ) VALUES (@P0, 2, @P1, 200, @P2, 'admin', @P3)",
                id, mark, Day.AddHours(10), "Sesja " + mark);
            // One invoice linked to the session, with document id id + 1; it produces the counts
            // of 1 registered and 0 failed in the expected row.
            DaoTestDb.Commit("INSERT INTO EAC_KSEF_SESJE_FAKT (ID_FAKTURY, ID_SESJI, TYP, ID_DOK, STATUS_KSEF, NR_KSEF) VALUES (@P0, @P1, 'FS', @P2, 200, @P3)",
                "FS_" + (id + 1), id, id + 1, "K-" + mark);
        }

        public void Dispose()
        {
            // The link row is removed by session id, because its own key is the text "FS_"
            // followed by id + 1 and not id.
            DaoTestDb.Commit("DELETE FROM EAC_KSEF_SESJE_FAKT WHERE ID_SESJI = @P0", id);
            foreach (string table in new[] { "EAC_LOG_KSIEGOWANIA", "EAC_KSEF_FAKT_NAG", "EAC_KSEF_FAKT_DANE", "GM_FS", "EAC_KSEF_SESJE" })
                DaoTestDb.Commit($"DELETE FROM {table} WHERE ID = @P0", id);
            // Leaves no saved state behind for the next test.
            File.Delete(SettingsFile);
        }

        [Fact]
        public void EachScreen_ListsItsRowsInTheDesignersColumns_AndTheExportFiltersFromTheDictionaries()
        {
            var shown = new List<string>();
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                foreach (var (page, column, value) in screens)
                {
                    Control s = Open(ui, main, page);
                    shown.Add(ui.Get(s, () =>
                    {
                        DataGridView grid = Ui.Grid(s);
                        DataGridViewRow row = Row(grid, column, value);
                        // Each visible column in display order gives "header=formatted value",
                        // with trailing spaces trimmed. Only the export screen has cmbStorages and
                        // cmbOperators, so only its entry gets the combos' items appended, one
                        // combo per line.
                        return string.Join("|", grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex)
                            .Select(c => c.HeaderText + "=" + Convert.ToString(row.Cells[c.Index].FormattedValue).TrimEnd()))
                            + string.Concat(Descendants(s).OfType<ComboBoxEdit>().Where(c => c.Name == "cmbStorages" || c.Name == "cmbOperators")
                                .Select(c => "\n" + string.Join(",", c.Items.Cast<object>())));
                    }));
                }
            });
            // The expected values carry the list formats: dates as yyyy-MM-dd, amounts with a
            // decimal comma and two places.
            Assert.Equal(new[]
            {
                $"Data importu={DateTime.Today.AddDays(-1):yyyy-MM-dd} 10:00:00|Plik źródłowy={mark}.xml|Nr dokumentu źródłowego=FS/{mark}|Status=Zaimportowano|Błąd=|Zarejestrował=admin",
                $"Rodzaj dokumentu=Zakupy|Kod dokumentu=|Data wystawienia=2020-01-15|Data zapisania w KSeF=|Nr KSeF={screens[1].Value}|Nr faktury=FZ/{mark}|" +
                    "Nip sprzedawcy=5260250274|Nazwa sprzedawcy=Dostawca Testowy|Typ identyfikatora nabywcy=|Identyfikator nabywcy=|Nazwa nabywcy=Przykładowa Firma|" +
                    "Netto=100,00|Brutto=123,00|Vat=23,00|Waluta=PLN|Tryb wysyłki faktury=|Typ=|Status=Ignoruj|Data statusu=|Operator=|Błędy zapisu nagłówka=|Błąd ksiegowania=|Uwagi=",
                $"Magazyn=Magazyn hurtowy|Typ dokumentu=FS|Podtyp=|Data wystawienia=2020-01-15|Data rejestracji w KSeF=|Utworzył=JKOWALSKI|Nr KSeF=|Nr dokumentu=FS/{mark}|" +
                    "Nip nabywcy=1111111111|Nazwa nabywcy=Nabywca|Netto=100,00|Brutto=123,00|Tryb KSeF=Online|Status=Online - do wysłania|Wysłał=" +
                    "\n[wszyscy],Administrator (ADMIN),Jan Kowalski (JKOWALSKI)\n[wszystkie],01 - Magazyn główny,02 - Magazyn hurtowy",
                $"Nr referencyjny={mark}|Status=Przetworzona|Realizacja [%]=100%|Wszystkie=1|Zarejestrowane w KSeF=1|Niewysłane do KSeF=0|Przetwarzane prze KSeF=0|" +
                    $"Błędne=0|Data utworzenia=2020-01-15 10:00|Utworzył=admin|Komentarz=Sesja {mark}",
            }, shown);
        }

        [Fact]
        public void Filters_ChangeTheRowsShown()
        {
            var walks = new List<string>();
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                Control s = Open(ui, main, screens[0].Page);
                // Each step yields "+" or "-". Traced: range 1 shows the row (+), ranges 2 and 6
                // hide it (--), setting the date to yesterday shows it (+), range 0 keeps it (+),
                // searching "x"+mark hides it (-), and the lower-case mark finds it (+), giving
                // "+--++-+".
                walks.Add(Walk(ui, s, screens[0], () => Pick(s, "cmbDateRange", 1), () => Pick(s, "cmbDateRange", 2), () => Pick(s, "cmbDateRange", 6),
                    () => Date(s, DateTime.Today.AddDays(-1)), () => Pick(s, "cmbDateRange", 0), () => Search(s, 1, "x" + mark), () => Search(s, 1, mark.ToLower())));
                s = Open(ui, main, screens[1].Page);
                // btnClear is the last step, and it shows the row again, so clearing brings back a
                // state where the row appears.
                walks.Add(Walk(ui, s, screens[1], () => Pick(s, "cmbDateRange", 6), () => Date(s, Day), () => Tick(s, "cbxStatus0", true), () => Tick(s, "cbxStatus2", true),
                    () => Pick(s, "cmbDocKind", 1), () => Pick(s, "cmbDocKind", 2), () => Search(s, 1, "x" + mark), () => Search(s, 1, "FZ/" + mark),
                    () => Pick(s, "cmbDocKind", 1), () => Ui.Find<Button>(s, "btnClear").PerformClick()));
                s = Open(ui, main, screens[2].Page);
                // The warehouse and operator steps alternate a choice that hides the row with one
                // that shows it, so a filter that is ignored breaks the alternation.
                walks.Add(Walk(ui, s, screens[2], () => Pick(s, "cmbDateRange", 6), () => Date(s, Day), () => Tick(s, "cbxStatus4", true), () => Tick(s, "cbxStatus2", true),
                    () => Pick(s, "cmbDocKind", 2), () => Pick(s, "cmbDocKind", 1), () => Pick(s, "cmbStorages", 1), () => Pick(s, "cmbStorages", 2),
                    () => Pick(s, "cmbOperators", "Administrator (ADMIN)"), () => Pick(s, "cmbOperators", "Jan Kowalski (JKOWALSKI)"),
                    () => Search(s, 1, "x" + mark), () => Search(s, 1, mark), () => Pick(s, "cmbStorages", 1), () => Ui.Find<Button>(s, "btnClear").PerformClick()));
                s = Open(ui, main, screens[3].Page);
                // The session is fully processed, so hiding realized sessions removes it and
                // unticking brings it back.
                walks.Add(Walk(ui, s, screens[3], () => Pick(s, "cmbDateRange", 6), () => Date(s, Day), () => Tick(s, "cbxHideRealized", true), () => Tick(s, "cbxHideRealized", false),
                    () => Search(s, 3, "x" + mark), () => Search(s, 3, "sesja " + mark.ToLower()), () => Tick(s, "cbxHideRealized", true), () => Ui.Find<Button>(s, "btnClear").PerformClick()));
            });
            // Each string has one character per step of its walk, in order.
            Assert.Equal(new[] { "+--++-+", "-+-+-+-+-+", "-+-+-+-+-+-+-+", "-+-+-+-+" }, walks);
        }

        /// <summary>The state set in one run comes back two runs later: the run between shows no screen.</summary>
        [Fact]
        public void ScreenState_IsKeptAcrossARestart_AndARunThatDoesNotShowTheScreen()
        {
            // before holds each screen's default state; set holds the state after Change, read in
            // the same call that made the changes.
            List<string> before = new(), set = new(), after = new();
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                foreach (var screen in screens)
                {
                    Control s = Open(ui, main, screen.Page);
                    before.Add(ui.Get(s, () => State(s)));
                    set.Add(ui.Get(s, () => { Change(s); return State(s); }));
                }
                // Closing the main window is what saves the state; Until waits until no form is
                // left before the next run starts.
                ui.Post(main, main.Close);
                Until(() => Ui.Forms().Length == 0);
            });
            // This run opens no tab, so it proves that a save which never shows a screen keeps the
            // saved state intact.
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                ui.Post(main, main.Close);
                Until(() => Ui.Forms().Length == 0);
            });
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                foreach (var screen in screens)
                {
                    Control s = Open(ui, main, screen.Page);
                    after.Add(ui.Get(s, () => State(s)));
                }
            });
            Assert.Equal(set, after);
            Assert.All(before.Zip(after, (b, a) => (b, a)), p => Assert.NotEqual(p.b, p.a));
        }

        [Fact]
        public void Print_OpensThePreviewOfTheList()
        {
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                // The import history has no print item.
                foreach (var screen in screens.Skip(1))
                {
                    Control s = Open(ui, main, screen.Page);
                    ui.Post(s, () => Ui.Menu(s, "drukujToolStripMenuItem").PerformClick());
                    // The preview form is recognized by its title alone.
                    Form preview = ui.Wait<Form>(f => f.Text == "Podgląd wydruku");
                    ui.Post(preview, preview.Close);
                    // One form left means only the main window, so the next screen's preview
                    // cannot be confused with this one.
                    Until(() => Ui.Forms().Length == 1);
                }
            });
        }

        /// <summary>
        /// Enter on a row, as a user presses it (a click on the row, then the key, through the X
        /// server): the invoice's preview on "Faktury z KSeF", again once a preview has closed, and
        /// the session on "Sesje KSeF".
        /// </summary>
        [Fact]
        public void Enter_OnARow_OpensTheInvoicePreviewOrTheSession()
        {
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                Control s = Open(ui, main, screens[1].Page);
                // Twice, because the second Enter has to open a new preview after the first has
                // closed.
                for (int i = 0; i < 2; i++)
                {
                    Press(ui, s, screens[1]);
                    KSeFInvoicePreviewForm preview = ui.Wait<KSeFInvoicePreviewForm>();
                    ui.Post(preview, preview.Close);
                    Until(() => Ui.Forms().Length == 1);
                }
                s = Open(ui, main, screens[3].Page);
                Press(ui, s, screens[3]);
                ui.Wait<KSeFExportSessionForm>();
            });
        }

        [Fact]
        public void CtrlC_CopiesTheFocusedCell()
        {
            var copied = new List<string>();
            Ui.Run(ui =>
            {
                MainForm main = ui.Start();
                foreach (var (page, column, value) in screens)
                {
                    Control s = Open(ui, main, page);
                    copied.Add(ui.Get(s, () =>
                    {
                        DataGridView grid = Ui.Grid(s);
                        DataGridViewRow row = Row(grid, column, value);
                        // The cell in the identifying column is focused first, so its value is
                        // what gets copied.
                        grid.CurrentCell = row.Cells[column];
                        Clipboard.Clear();
                        Ui.Key(grid, Keys.Control | Keys.C);
                        // An empty cell copies nothing (the sessions' list says so in a message).
                        if (page != "tpExportKSeFSessions")
                        {
                            // Moving to the first empty cell and copying again leaves the
                            // clipboard holding the earlier value, which shows that copying an
                            // empty cell changes nothing.
                            grid.CurrentCell = row.Cells.Cast<DataGridViewCell>().First(c => Convert.ToString(c.FormattedValue) == "");
                            Ui.Key(grid, Keys.Control | Keys.C);
                        }
                        return Clipboard.GetText();
                    }));
                }
            });
            // Every screen has to copy its identifying value.
            Assert.Equal(screens.Select(s => s.Value), copied);
        }

        // ---- Steps on the program's thread ----

        /// <summary>
        /// Shows the screen of the tab page and waits until it has loaded its list: the same list
        /// twice, since a restored check box loads one before the screen's own first load.
        /// </summary>
        private static Control Open(Ui ui, MainForm main, string page)
        {
            // Switches the main window to the tab page and returns its screen control.
            Control s = ui.Screen<BaseControl>(main, page);
            object list = null;
            // The non-short-circuit & makes the assignment run on every poll, while list != null
            // uses the previous read. The poll succeeds when two reads in a row return the same
            // non-null source: first null then X is false, then X and X is true, and a newer list
            // restarts the wait.
            Until(() => list != null & list == (list = ui.Get(s, () => Ui.Grid(s).DataSource)));
            return s;
        }

        private static void Until(Func<bool> condition)
        {
            // Polls every 100 ms and throws TimeoutException after 30 seconds.
            for (DateTime end = DateTime.Now.AddSeconds(30); !condition(); Thread.Sleep(100))
                if (DateTime.Now > end)
                    throw new TimeoutException();
        }

        /// <summary>Runs each step on the program's thread; "+" where the test's row is shown after it, "-" where not.</summary>
        private static string Walk(Ui ui, Control s, (string Page, string Column, string Value) row, params Action[] steps) =>
            string.Concat(steps.Select(step => ui.Get(s, () => { step(); return Row(Ui.Grid(s), row.Column, row.Value) != null ? "+" : "-"; })));

        /// <summary>
        /// Setting SelectedIndex directly runs the screen's change handlers, just as a user's
        /// choice does.
        /// </summary>
        private static void Pick(Control s, string combo, int index) => Ui.Find<ComboBoxEdit>(s, combo).SelectedIndex = index;

        /// <summary>
        /// Picks by the item's exact text, so the step does not depend on the order of the operator
        /// list.
        /// </summary>
        private static void Pick(Control s, string combo, string text) => Pick(s, combo, Ui.Find<ComboBoxEdit>(s, combo).FindStringExact(text));

        private static void Date(Control s, DateTime day) => Ui.Find<DateEdit>(s, "dtpDate").DateTime = day;

        private static void Tick(Control s, string box, bool on) => Ui.Find<CheckEdit>(s, box).Checked = on;

        /// <summary>Chooses the filter field and searches for the keyword (Enter).</summary>
        private static void Search(Control s, int field, string keyword)
        {
            FilterListCtrl filter = Ui.Find<FilterListCtrl>(s, "filterListCtrl1");
            // The filter control holds one field combo and one text box; Single throws if that
            // layout changes.
            filter.Controls.OfType<ComboBox>().Single().SelectedIndex = field;
            TextBox box = filter.Controls.OfType<TextBox>().Single();
            box.Text = keyword;
            // Enter in the text box starts the search.
            Ui.Key(box, Keys.Enter);
        }

        /// <summary>What a screen keeps: the first columns' order and widths, the splitter, the filter field, the date, the combos and check boxes.</summary>
        private static string State(Control s)
        {
            DateEdit date = Ui.Find<DateEdit>(s, "dtpDate");
            // Only the first three visible columns in display order are recorded, by name and
            // width; the date also records whether it is enabled.
            return string.Join(" ", Ui.Grid(s).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Take(3).Select(c => c.Name + ":" + c.Width)
                .Concat(new[] { $"split={Ui.Find<SplitContainer>(s, "splitContainer1").SplitterDistance}", $"field={Ui.Find<FilterListCtrl>(s, "filterListCtrl1").Field}",
                    $"date={date.DateTime:yyyy-MM-dd}/{date.Enabled}" })
                .Concat(Descendants(s).OfType<ComboBoxEdit>().Select(c => c.Name + "=" + c.Text))
                .Concat(Descendants(s).OfType<CheckEdit>().Select(c => c.Name + "=" + c.Checked)));
        }

        /// <summary>Changes what State shows: widens the first column and moves it, and so on.</summary>
        private static void Change(Control s)
        {
            // Columns in their current display order, so columns[0] is the one shown first.
            DataGridViewColumn[] columns = Ui.Grid(s).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToArray();
            columns[0].Width += 50;
            // Past the second column: Mono orders equal display indexes by position.
            columns[0].DisplayIndex = 2;
            Ui.Find<SplitContainer>(s, "splitContainer1").SplitterDistance += 40;
            Ui.Find<FilterListCtrl>(s, "filterListCtrl1").Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
            foreach (ComboBoxEdit c in Descendants(s).OfType<ComboBoxEdit>())
                c.SelectedIndex = c.Name == "cmbDateRange" ? 6 : c.Items.Count - 1;
            Date(s, Day);
            // Only check boxes at even positions are toggled, which gives the saved state a mix of
            // changed and unchanged boxes.
            foreach (CheckEdit c in Descendants(s).OfType<CheckEdit>().Where((c, i) => i % 2 == 0))
                c.Checked = !c.Checked;
        }

        /// <summary>A click on the test's row of the screen's list, then Enter: input through the X server (xdotool).</summary>
        private static void Press(Ui ui, Control s, (string Page, string Column, string Value) row)
        {
            Point p = ui.Get(s, () =>
            {
                DataGridView grid = Ui.Grid(s);
                int index = Row(grid, row.Column, row.Value).Index;
                // Scrolling the row into view first gives GetCellDisplayRectangle a visible cell
                // rather than an empty rectangle.
                grid.FirstDisplayedScrollingRowIndex = index;
                Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns[row.Column].Index, index, false);
                // The cell's centre is converted to screen coordinates for the external click.
                return grid.PointToScreen(new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            });
            // Waiting for the process to exit ensures the click and the key have been sent before
            // Press returns.
            Process.Start("xdotool", $"mousemove {p.X} {p.Y} click 1 sleep 0.5 key Return").WaitForExit();
        }

        /// <summary>
        /// Matches on the bound DataRowView's column as text and returns null when no row matches;
        /// Walk relies on that null for "-".
        /// </summary>
        private static DataGridViewRow Row(DataGridView grid, string column, string value) =>
            grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => Convert.ToString(((DataRowView)r.DataBoundItem)[column]) == value);

        /// <summary>
        /// Depth-first and parent before children, covering controls nested at any depth.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
    }
}
