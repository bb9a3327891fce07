/*
 * Shows the import history for external accounting documents and starts new imports from a context
 * menu. On show, the control restores the saved filter, splitter, date range and date with change
 * events held back, then loads the log once through LoadList. LoadList asks FormUtils for a
 * from/to range built from the date combo and date editor and binds the DaoAccountLog result to
 * the grid. Each menu item calls the static ImportFile with its DocumentSourceType and LoadList as
 * the refresh callback. ImportFile reads settings and the pattern file, builds the country and
 * currency lookups, and hands the selected documents to a registration form.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using ExternalAccountancy.Forms;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;
using ExternalSource = ExternalAccountancy.Dao.ExternalSource;


namespace ExternalAccountancy.Controls {
    public partial class ImportAccountDocumentsCtrl : BaseControl {

        /// <summary>
        /// Set while OnShown restores saved state, so the combo and date editor handlers skip their
        /// LoadList calls until the single load at the end of OnShown.
        /// </summary>
        private bool haltEvents = false;

        /// <summary>
        /// A menu item stays visible only when its DocumentSourceType is a key in
        /// ExternalSource.AllowedDocumentSources; hidden items keep their Click handlers.
        /// </summary>
        public ImportAccountDocumentsCtrl() {
            InitializeComponent();

            //Tworzenie menu importu dokumentów
            miImportOptimaSale.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.OptimaSale);
            miImportOptimaPurchase.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.OptimaPurchase);
            miImportJpkVat.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.JpkVat);
            miImportJpkFa.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.JpkFa);
            miImportRayoSalePurchase.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.Rayo);
            miImportRayoCashReport.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.RayoCachReport); ;
            miImportVariantWindowsSalePurchase.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.VariantWindowsSaleAndPurchase);
            miImportWfMag.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.WfMag);
            miImportKSeFSalePurchase.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.KSeFImport);
            miImportJBRDMS.Visible = ExternalSource.AllowedDocumentSources.ContainsKey(ExternalSource.DocumentSourceType.JbrDms);
        }

        /// <summary>
        /// Restores saved state before the first load. The combo and date changes made here would
        /// each trigger LoadList through their handlers, which haltEvents blocks.
        /// </summary>
        private void ImportAccountDocumentsCtrl_OnShown(object sender, EventArgs args) {
            if (DesignMode) return;
            haltEvents = true;

            gvList.Focus();


            // Today's date is the default. The picker starts disabled and is only enabled for
            // combo index 6, the last entry, which selects a single day.
            dtpDate.DateTime = DateTime.Now;
            dtpDate.Enabled = false;

            // Registers the searchable columns for the filter box under their "L." SQL alias
            // names. Build is called below, after the saved field is restored.
            filterListCtrl1.AddFilterKey("L.NR_DOK_ZRODLOWEGO", "Nr dokumentu źródłowego", true);
            filterListCtrl1.AddFilterKey("L.PLIK_ZRODLOWY", "Plik źródłowy", false);

            // Layout and restored settings are keyed by the parent's Name, so the same control
            // hosted in differently named parents keeps separate saved state.
            XtraGridConfig.Load(dgList, Parent.Name + ".ImportAccountDocumentsCtrl.dgList");

            Int32 tempInt = -1; String tempString = "";

            tempString = LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ImportAccountDocumentsCtrl.FilterGrid.Field");
            if (tempString != "") filterListCtrl1.Field = tempString;

            // A stored value of zero or less is ignored and the designer's distance of 285 stays.
            tempInt = LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ImportAccountDocumentsCtrl.splitContainer1.SplitterDistance");
            if (tempInt > 0) splitContainer1.SplitterDistance = tempInt;

            // A stored index of zero or less falls back to index 0, the first entry, which has no
            // date limit. The picker is enabled only when the restored index is 6.
            tempInt = LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ImportAccountDocumentsCtrl.cmbDateRange");
            if (tempInt > 0) {
                cmbDateRange.SelectedIndex = tempInt;
                if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true;
            } else {
                cmbDateRange.SelectedIndex = 0;
                dtpDate.Enabled = false;
            }

            // OnClose writes this value as "yyyy-MM-dd", for example "2000-01-31", and
            // Convert.ToDateTime parses that text back to midnight of that day.
            tempString = LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ImportAccountDocumentsCtrl.dtpDate");
            if (tempString != "") dtpDate.DateTime = Convert.ToDateTime(tempString);

            filterListCtrl1.Build(true);

            // Events are re-armed before DoEvents, so a change still queued at that point could
            // run LoadList ahead of the explicit call below.
            haltEvents = false;
            Application.DoEvents();

            LoadList();
        }

        /// <summary>
        /// Mirrors OnShown and uses the same Parent.Name keys. The combo index and the date are
        /// saved as strings, and the date keeps only its day part.
        /// </summary>
        private void ImportAccountDocumentsCtrl_OnClose(object sender, FormClosingEventArgs args) {
            XtraGridConfig.Store(dgList, Parent.Name + ".ImportAccountDocumentsCtrl.dgList");

            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportAccountDocumentsCtrl.FilterGrid.Field", filterListCtrl1.Field);
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportAccountDocumentsCtrl.splitContainer1.SplitterDistance", splitContainer1.SplitterDistance.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportAccountDocumentsCtrl.FilterGrid.ShowArchival", filterListCtrl1.ShowArchival.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportAccountDocumentsCtrl.cmbDateRange", cmbDateRange.SelectedIndex.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportAccountDocumentsCtrl.dtpDate", dtpDate.DateTime.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Replaces the grid's data source on every call. If the query throws, the cursor is
        /// restored, an error report is shown, and the grid keeps the rows it already had.
        /// </summary>
        private void LoadList() {
            DaoAccountLog dao = new DaoAccountLog();
            Cursor = Cursors.WaitCursor;
            try {
                // Returns a dictionary whose "from" and "to" entries bound the query. Both entries
                // are read below, so the helper must always supply both keys.
                Dictionary<String, String> dates = FormUtils.GetDateRanges(cmbDateRange, dtpDate, true);
                DataTable dt = dao.GetAccountLogs(null, filterListCtrl1.Field, filterListCtrl1.Keyword, dates["from"], dates["to"]);

                dgList.DataSource = new BindingSource(dt, null);

                Cursor = Cursors.Arrow;
            } catch (Exception ex) {
                Cursor = Cursors.Arrow;
                ErrorReportForm.Show(ex, "");
            }
        }


        /// <summary>
        /// Only index 6 lets the user pick a day. Any other range disables the picker and reloads
        /// straight away.
        /// </summary>
        private void cmbDateRange_SelectedIndexChanged(object sender, EventArgs e) {
            if (haltEvents) return;
            if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true; else dtpDate.Enabled = false;
            LoadList();
        }

        private void dtpDate_EditValueChanged(object sender, EventArgs e) {
            if (haltEvents) return;
            LoadList();
        }

        /// <summary>
        /// Static, so any control can start an import. It passes itself for cursor changes and a
        /// callback for refreshing its own list. documentIds is only read on the KSeFImport path,
        /// where it narrows which invoices are fetched.
        /// </summary>
        public static void ImportFile(Control parent, Action loadList, ExternalSource.DocumentSourceType sourceType, List<int> documentIds = null) {

            // The permission check comes before any dialog or database access. Without the import
            // right, nothing else runs.
            if (!LogUser.TestPermission(PermissionContexts.AccountancyDocImport, PermissionNames.Import)) {
                MessageBox.Show("Brak uprawnień!", "Import dokumentów zewnętrznych", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            OpenFileDialog ofd = null;
            bool res = false;

            // KSeFImport reads its invoices from the database rather than from a file. No dialog
            // is created, so ofd stays null on this path.
            if (sourceType == ExternalSource.DocumentSourceType.KSeFImport) {
                res = true;
            } else {

                ofd = new OpenFileDialog();

                // Only sets the file-type filter. A source type without a case here still opens
                // the dialog, with no filter.
                switch (sourceType) {
                    case ExternalSource.DocumentSourceType.OptimaSale: {
                        ofd.Filter = "Pliki Sprzdaży Optima xml|*.xml";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.OptimaPurchase: {
                        ofd.Filter = "Pliki Zakupu Optima xml|*.xml";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.JpkVat: {
                        ofd.Filter = "Pliki JPK VAT xml|*.xml";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.JpkFa: {
                        ofd.Filter = "Pliki JPK FA xml|*.xml";
                        break;
                    }
                    // Both Rayo types accept .csv and .txt files. They part ways later, where
                    // RayoCachReport has its own selection and registration forms.
                    case ExternalSource.DocumentSourceType.Rayo:
                    case ExternalSource.DocumentSourceType.RayoCachReport: {
                        ofd.Filter = "Pliki CSV|*.csv;*.txt";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.VariantWindowsSaleAndPurchase: {
                        ofd.Filter = "Pliki Variant Okna (sprzedaż, zakupy) xml|*.xml";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.WfMag: {
                        ofd.Filter = "Pliki Wf-Mag (sprzedaż, zakupy) xml|*.xml";
                        break;
                    }
                    case ExternalSource.DocumentSourceType.JbrDms: {
                        ofd.Filter = "Pliki JBR DMS xml|*.xml";
                        break;
                    }
                }
                res = ofd.ShowDialog() == DialogResult.OK;
            }

            // Every early return inside this block resets the cursor itself first, because the
            // reset at the end of the try is never reached on those paths.
            if (res) {

                parent.Cursor = Cursors.WaitCursor;
                try {
                    DaoGlobalSettings daoGs = new DaoGlobalSettings();
                    DaoDictionary daoDic = new DaoDictionary();
                    DaoDictionary whdao = new DaoDictionary();
                    DaoAccountLog importLogDao = new DaoAccountLog();
                    DaoAttachment daoa = new DaoAttachment();

                    // wczytaj plik wzorca

                    Byte[] ZData = null;

                    // Every import needs this pattern file: DaoAccountPatterns.Load turns its
                    // bytes into the account and parameter mapping used for registration.
                    String sz1 = daoGs.GetSettingItemDb(null, "ACC_IMP_PATTERN_PATH");
                    if (String.IsNullOrEmpty(sz1)) {
                        parent.Cursor = Cursors.Arrow;
                        MessageBox.Show("Nie wskazano pliku wzorca!");
                        return;
                    }

                    if (sz1.ToLower().StartsWith("db://")) {

                        ZData = daoa.GetAttachmentData(null, sz1.Substring(5));
                        if (ZData == null) {
                            parent.Cursor = Cursors.Arrow;
                            MessageBox.Show("Brak pliku wzorca!");
                            return;
                        }

                    } else {
                        if (!System.IO.File.Exists(sz1)) {
                            parent.Cursor = Cursors.Arrow;
                            MessageBox.Show("Brak pliku wzorca!");
                            return;
                        }

                        // Only a file on disk can be empty here. Data taken from an attachment is
                        // only checked for null.
                        ZData = System.IO.File.ReadAllBytes(sz1);
                        if (ZData == null || ZData.Length == 0) {
                            parent.Cursor = Cursors.Arrow;
                            MessageBox.Show("Plik wzorca jest pusty!");
                            return;
                        }
                    }


                    // Convert.ToBoolean accepts only "True" or "False" in any letter case. Any
                    // other text throws, and the outer catch turns that into an error report,
                    // ending the import.
                    Boolean _accountingTaxcodes = false;
                    String taxcodes = daoGs.GetSettingItemDb(null, "ACC_ACCOUNT_NUMERATION_AS_TAXID");
                    if (!String.IsNullOrEmpty(taxcodes)) {
                        _accountingTaxcodes = Convert.ToBoolean(taxcodes);
                    }

                    // Unlike the two flags, this prefix is required. An empty setting stops the
                    // import before any document is read.
                    String analPref = daoGs.GetSettingItemDb(null, "ACC_STATION_ACCOUNT_PREFIX");
                    if (String.IsNullOrEmpty(analPref)) {
                        parent.Cursor = Cursors.Arrow;
                        MessageBox.Show("Nie ustawiono prefiksu dla nowych numerów analityki!");
                        return;
                    }

                    Boolean _commonCustomerNum = false;
                    String commonCus = daoGs.GetSettingItemDb(null, "ACC_COMMON_CUSTOMER_NUMERATION");
                    if (!String.IsNullOrEmpty(commonCus)) {
                        _commonCustomerNum = Convert.ToBoolean(commonCus);
                    }

                    // Without the setting, BothKsiegowaAndPodatkowa is used. Otherwise the stored
                    // number is cast straight to AccountingMode, so "1" becomes the member whose
                    // value is 1.
                    AccountingMode am = AccountingMode.BothKsiegowaAndPodatkowa;
                    String sAm = daoGs.GetSettingItemDb(null, "ACC_IMP_ACCOUNTANCY_TYPE");
                    if (!String.IsNullOrEmpty(sAm)) am = (AccountingMode)(Convert.ToInt32(sAm));




                    //Słownik EU_CODE => nazwa kraju (kontrahent posiada EU_CODE)
                    DataTable _Countries = daoDic.GetCountries(null);
                    // Dictionary.Add throws on a repeated EU_CODE, which ends the import through
                    // the catch below. The finished map is then assigned to a static on
                    // DaoExternalDocument.
                    Dictionary<string, string> _CountryMap = new Dictionary<string, string>();
                    foreach (DataRow row in _Countries.Rows) {
                        _CountryMap.Add(Convert.ToString(row["EU_CODE"]), Convert.ToString(row["NAME"]));
                    }
                    DaoExternalDocument.CountriesByEuCode = _CountryMap;


                    //Słownik KOD dewizy => ID waluty
                    DataTable _Currencies = daoDic.GetCurrenices(null);
                    // The static currency map is replaced with a new dictionary before it is
                    // filled. A second import in the same session would otherwise hit
                    // duplicate-key errors on codes added the first time.
                    DaoExternalBaseDocument.RaksCurrencyMap = new();
                    foreach (DataRow row in _Currencies.Rows) {
                        DaoExternalBaseDocument.RaksCurrencyMap.Add(Convert.ToString(row["KOD"]), Convert.ToInt32(row["ID"]));
                    }

                    // Empty for KSeFImport, where ofd is null. That path overwrites this value
                    // with a timestamped name before registering.
                    String oFile = ofd?.FileName ?? "";

                    // The wait cursor is cleared before the dialogs that follow, so the user gets
                    // a normal pointer while choosing documents.
                    parent.Cursor = Cursors.Arrow;
                    if (sourceType == ExternalSource.DocumentSourceType.KSeFImport) {

                        DaoKSeFImport daoKSeFImport = new DaoKSeFImport();
                        // The company tax ID is trimmed and stripped of hyphens and spaces, so
                        // "123-456-78-90 " becomes "1234567890". A null documentIds is passed
                        // through unchanged.
                        var KSeFInvoices = daoKSeFImport.GetInvoicesForImport(null, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), documentIds);

                        if (KSeFInvoices.Rows.Count > 0) {
                            if (MessageBox.Show($"Czy zaimportować {KSeFInvoices.Rows.Count} faktur z systemu KSeF?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {

                                (List<DaoExternalDocument> importDocuments, List<(Int32 ID, String Msg)> errors) = DaoKSeFInvoiceSource.CreateDocuments(KSeFInvoices, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""));

                                // Build errors are listed in one dialog. OK is enabled only when
                                // at least one document was built, and closing the dialog any
                                // other way ends the import with nothing registered.
                                if (errors.Count > 0) {
                                    StringBuilder sb = new StringBuilder();
                                    sb.AppendLine("Podczas przetwarzania faktur z KSeF wystąpiły błędy:");
                                    foreach ((Int32 ID, String Msg) error in errors) sb.AppendLine(error.Msg);
                                    var infoForm = new ConfirmInfoForm(sb.ToString(), false, -1);
                                    infoForm.Text = "Błąd przetwarzania faktur z KSeF";
                                    infoForm.btnOK.Enabled = importDocuments.Count > 0;
                                    if (!(infoForm.ShowDialog() == DialogResult.OK)) return;
                                }


                                //Plik źródłowy należy ustawić na nazwę z timestamp, żeby byl unikalny i wskazywal na import z KSeF
                                oFile = $@"KSeF-{DateTime.Now.ToString("yyyyMMddHHmmss")}";

                                //Wczytaj mapowanie kont i parametrów dla dokumentów
                                var accountPatternsMap = DaoAccountPatterns.Load(ZData);


                                //Przetwarzanie dokumentow do rejestracji
                                RegistgerDocsForm rdf = new RegistgerDocsForm(am, accountPatternsMap, _accountingTaxcodes, analPref, _commonCustomerNum,
                                    oFile, importDocuments);
                                rdf.ShowDialog();

                                //Obsluga informacji o wynikach
                                if (rdf.Result.ContainsKey("exception")) {
                                    MessageBox.Show((String)rdf.Result["exception"], "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                } else {
                                    String msg = "Zakończono rejestrację dokumentów:\r\n\r\n\tNowe: {0}\r\n\tPominięto już rejestrację: {1}\r\n\tBłędy: {2}\r\n\tRazem: {3}{4}";
                                    msg = String.Format(msg, (int)rdf.Result["newdoc"],
                                                                  (int)rdf.Result["skipped"],
                                                                  (int)rdf.Result["errors"],
                                                                  (int)rdf.Result["total"],
                                                                  rdf.Result.ContainsKey("newCustomers") ? "\r\n\r\nZarejestrowano nowych kontrahentów:\r\n\t" + (String)rdf.Result["newCustomers"] : "");
                                    ErrorStactraceForm esf = new ErrorStactraceForm(msg);
                                    esf.Text = "Podumowanie rejestracji dokumentów";
                                    esf.ShowDialog();
                                }

                                // The list refreshes only after the user confirms and registration
                                // has run. Answering No, or finding no invoices, leaves the list
                                // as it was.
                                loadList();
                                parent.Cursor = Cursors.Arrow;
                            }
                        } else {
                            MessageBox.Show("Brak nowych faktur z KSeF do zarejestrowania w RakSQL!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        
                    } else if (sourceType == ExternalSource.DocumentSourceType.RayoCachReport) {

                        // For any type other than KSeFImport, ofd was created and its dialog
                        // returned OK, so it is not null here.
                        ReportCashDocumentsToImportForm adtif = new ReportCashDocumentsToImportForm(sourceType, ofd!.FileName);

                        // Cancelling the selection form skips registration and the list refresh.
                        if (adtif.ShowDialog() == DialogResult.OK) {

                            //POCZATEK REJESTROWANIA DOKUMENTOW W SYSTEMIE

                            Dictionary<String, DaoAccountPatterns> accPatterns = null;

                            //Lista Raport kasowych
                            var importDocuments = adtif.SelectedDocuments;

                            //Wczytaj mapowanie kont i parametrów dla dokumentów

                            accPatterns = DaoAccountPatterns.Load(ZData);

                            // Cash reports go through their own registration form, which takes no
                            // AccountingMode. The value of am read above is not used on this path.
                            RegisterCashReportsForm rdf = new RegisterCashReportsForm(accPatterns, _accountingTaxcodes, analPref, _commonCustomerNum,
                                oFile, importDocuments);
                            rdf.ShowDialog();

                            //Obsluga informacji o wynikach
                            if (rdf.Result.ContainsKey("exception")) {
                                MessageBox.Show((String)rdf.Result["exception"], "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            } else {
                                String msg = "Zakończono rejestrację dokumentów:\r\n\r\n\tNowe: {0}\r\n\tPominięto już rejestrację: {1}\r\n\tBłędy: {2}\r\n\tRazem: {3}{4}";
                                msg = String.Format(msg, (int)rdf.Result["newdoc"],
                                                              (int)rdf.Result["skipped"],
                                                              (int)rdf.Result["errors"],
                                                              (int)rdf.Result["total"],
                                                              rdf.Result.ContainsKey("newCustomers") ? "\r\n\r\nZarejestrowano nowych kontrahentów:\r\n\t" + (String)rdf.Result["newCustomers"] : "");
                                ErrorStactraceForm esf = new ErrorStactraceForm(msg);
                                esf.Text = "Podumowanie rejestracji dokumentów";
                                esf.ShowDialog();
                            }


                            //KONIEC REJESTROWANIA DOKUMENTOW


                            loadList();
                            parent.Cursor = Cursors.Arrow;
                        }

                    } else {

                        // Every remaining source type, such as OptimaSale, JpkVat or JbrDms, goes
                        // through this shared selection form. The form gets the source type so it
                        // can parse the chosen file.
                        AccountDocumentsToImportForm adtif = new AccountDocumentsToImportForm(sourceType, ofd!.FileName);

                        if (adtif.ShowDialog() == DialogResult.OK) {

                            //POCZATEK REJESTROWANIA DOKUMENTOW W SYSTEMIE

                            Dictionary<String, DaoAccountPatterns> accPatterns = null;

                            //Lista faktur Sprzedaży lub Zakupu
                            var importDocuments = adtif.SelectedDocuments;

                            //Wczytaj mapowanie kont i parametrów dla dokumentów

                            accPatterns = DaoAccountPatterns.Load(ZData);



                            // The same registration form as the KSeFImport path, here fed with the
                            // documents the user selected from the file.
                            RegistgerDocsForm rdf = new RegistgerDocsForm(am, accPatterns, _accountingTaxcodes, analPref, _commonCustomerNum,
                                oFile, importDocuments);
                            rdf.ShowDialog();

                            //Obsluga informacji o wynikach
                            if (rdf.Result.ContainsKey("exception")) {
                                MessageBox.Show((String)rdf.Result["exception"], "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            } else {
                                String msg = "Zakończono rejestrację dokumentów:\r\n\r\n\tNowe: {0}\r\n\tPominięto już rejestrację: {1}\r\n\tBłędy: {2}\r\n\tRazem: {3}{4}";
                                msg = String.Format(msg, (int)rdf.Result["newdoc"],
                                                              (int)rdf.Result["skipped"],
                                                              (int)rdf.Result["errors"],
                                                              (int)rdf.Result["total"],
                                                              rdf.Result.ContainsKey("newCustomers") ? "\r\n\r\nZarejestrowano nowych kontrahentów:\r\n\t" + (String)rdf.Result["newCustomers"] : "");
                                ErrorStactraceForm esf = new ErrorStactraceForm(msg);
                                esf.Text = "Podumowanie rejestracji dokumentów";
                                esf.ShowDialog();
                            }


                            //KONIEC REJESTROWANIA DOKUMENTOW


                            loadList();
                            parent.Cursor = Cursors.Arrow;
                        }
                    }

                    // Reached after any branch finishes without an exception, including cancelled
                    // dialogs, so the cursor is always cleared on those paths.
                    parent.Cursor = Cursors.Arrow;

                } catch (Exception ex) {
                    parent.Cursor = Cursors.Arrow;
                    ErrorReportForm.Show(ex, "");
                }
            }
        }

        private void btnImport_Click(object sender, EventArgs e) {
            // Opens the import menu just below the button, at x 0 and y equal to the button's
            // height in button coordinates, so the menu's top edge meets the button's bottom edge.
            cmsImport.Show(btnImport, 0, btnImport.Height);
        }

        private void gvList_KeyDown(object sender, KeyEventArgs e) {
            // Ctrl+C copies only the focused cell's displayed text. The key is marked handled even
            // when nothing is copied, which stops the grid's own copy from running.
            if (e.Control && e.KeyCode == Keys.C) {
                // Clipboard.SetText throws on an empty string, so an empty cell is skipped.
                if (!string.IsNullOrEmpty(gvList.GetFocusedDisplayText()))
                    Clipboard.SetText(gvList.GetFocusedDisplayText());
                e.Handled = true;
            }
        }

        private void gvList_DoubleClick(object sender, EventArgs e) {

            // Only a double-click while the BLAD column, which holds the error text, is focused
            // opens details. Clicks in other columns do nothing.
            if (gvList.FocusedColumn != null && gvList.FocusedColumn.Name == "BLAD") {
                // Ids of zero or less are skipped, so no log lookup runs without a positive row
                // id.
                int selectedID = FormUtils.GetSelectedRowID(gvList);
                if (selectedID > 0) {
                    DaoAccountLog dao = new DaoAccountLog();
                    try {
                        DataRow dr = dao.GetAccountLogStactrace(null, selectedID);
                        // The dialog opens only when the log row exists and its DANE field is not
                        // NULL. The text shows the grid's BLAD text, a blank line, then the stored
                        // DANE content.
                        if (dr != null && dr["DANE"] != DBNull.Value) {
                            ErrorStactraceForm form = new ErrorStactraceForm(String.Format("{0}\r\n\r\n{1}",
                                FormUtils.GetSelectedRowCell(gvList, "BLAD"),
                                Convert.ToString(dr["DANE"])));
                            form.ShowDialog();
                        }
                    } catch (Exception ex) {
                        ErrorReportForm.Show(ex, null);
                    }
                }
            }
        }

        /// <summary>
        /// Each menu handler passes this control and LoadList to ImportFile with its own source
        /// type. The grid refreshes after a registration run.
        /// </summary>
        private void miImportOptimaSale_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.OptimaSale);
        }

        private void miImportOptimaPurchase_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.OptimaPurchase);
        }

        private void filterListCtrl1_OnFilterExecute(object sender, EventArgs args) {
            LoadList();
        }

        private void miImportJpkVat_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.JpkVat);
        }

        private void miImportJpkFa_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.JpkFa);
        }

        /// <summary>
        /// Wired to the miImportRayoSalePurchase item, and imports with the Rayo source type.
        /// </summary>
        private void miImportUnknown_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.Rayo);
        }

        private void miImportRayoCashReport_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.RayoCachReport);
        }

        private void miImportWindowsAppSalePurchase_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.VariantWindowsSaleAndPurchase);
        }

        private void miImportWfMag_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.WfMag);
        }

        /// <summary>
        /// KSeFImport opens no file dialog. Passing no documentIds leaves the invoice query
        /// unrestricted by id.
        /// </summary>
        private void miImportKSeFSalePurchase_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.KSeFImport);
        }

        private void miImportJBRDMS_Click(object sender, EventArgs e) {
            ImportFile(this, new Action(LoadList), ExternalSource.DocumentSourceType.JbrDms);
        }
    }
}
