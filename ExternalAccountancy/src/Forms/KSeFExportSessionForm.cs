/*
 * Shows one KSeF export session and its invoices, and lets the user act on them. Shown first runs
 * LoadSessionDetails, which reads settings and the session row and sets sessionStatus, and then
 * LoadList, which binds the invoice rows and recounts the summary links. Most actions, such as
 * registering or checking status, adding invoices, deleting, storing a comment and manually
 * linking an invoice to a KSeF XML file, run through DaoKSeFExport, then reload one or both parts
 * and may set statusChanged. btnClose_Click turns statusChanged into the dialog result so the
 * caller knows whether anything changed. Grid layout and window bounds are restored in Load and
 * saved in FormClosing.
 */
using DevExpress.Data;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.FA3;
using ExternalAccountancy.DaoCore;
using ExternalAccountancy.KSeF_;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using KSeF.Client.Core;
using KSeF.Client.Core.Models;
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace ExternalAccountancy.Forms
{
    public partial class KSeFExportSessionForm : Form
    {
        /// <summary>
        /// Id of the session shown; every DAO call and child form in this class is keyed by it.
        /// </summary>
        private int sessionId = -1;
        private string companyTaxid = "";
        /// <summary>
        /// Becomes the dialog result on close: true gives OK, false gives Cancel. It starts from
        /// isNewSession and is set by a successful status action or a stored comment.
        /// </summary>
        private bool statusChanged = false;
        /// <summary>
        /// Filled from the session row's STATUS column; -1 until a row is read. The value 0
        /// switches the form into its add-and-register mode.
        /// </summary>
        private int sessionStatus = -1;
        private int sessionType = -1;
        /// <summary>
        /// Read from the ACC_KSEF_AUTO_CHECK_SESSION_STATUS setting; after registration it decides
        /// whether the status form opens at once in automatic mode or only after asking.
        /// </summary>
        private bool autoCheckStatus = false;

        /// <summary>
        /// Only stores the arguments and builds the controls; data is loaded later in Shown, after
        /// the window is visible.
        /// </summary>
        public KSeFExportSessionForm(int sessionId, string companyTaxid, bool isNewSession = false)
        {
            this.sessionId = sessionId;
            this.companyTaxid = companyTaxid;
            // A new session seeds statusChanged with true, so closing it returns OK even when
            // nothing else was done.
            this.statusChanged = isNewSession;
            InitializeComponent();
        }

        /// <summary>
        /// The order matters: LoadSessionDetails sets sessionStatus and the button caption that
        /// LoadList and the click handlers rely on.
        /// </summary>
        private void KSeFSessionInvoicesForm_Shown(object sender, EventArgs e)
        {
            LoadSessionDetails();

            LoadList();

            // The filter is cleared so the list starts on all rows, the same view the Wszystkie
            // link gives.
            gvList.ActiveFilterString = "";
        }

        /// <summary>
        /// Pobiera szczegóły wybranej sesji
        /// </summary>
        private void LoadSessionDetails()
        {
            DaoKSeFExport dao = new DaoKSeFExport();
            DaoGlobalSettings daoGlobalSettings = new DaoGlobalSettings();

            try
            {
                // Convert.ToBoolean accepts only "true" or "false", in any case; any other stored
                // text throws and lands in the catch below, which cancels the form.
                var v = daoGlobalSettings.GetSettingItemDb(null, "ACC_KSEF_IMP_ALLOW_MANUAL_ASSIGN");
                if ((v != null) && (v != ""))
                    miAssignToInvoiceFromKSeF.Visible = Convert.ToBoolean(v);

                v = daoGlobalSettings.GetSettingItemDb(null, "ACC_KSEF_AUTO_CHECK_SESSION_STATUS");
                if ((v != null) && (v != ""))
                    autoCheckStatus = Convert.ToBoolean(v);

                // pobranie definicji sesji
                DataRow sessionRow = dao.GetSession(null, sessionId);
                // When no row comes back the text boxes stay empty and sessionStatus keeps its
                // earlier value, -1 on first load, so the form acts as if the session were not in
                // status 0.
                if (sessionRow != null)
                {
                    txtStatus.Text = Convert.ToString(sessionRow["STATUS_NAZWA"]);
                    txtReferenceNo.Text = Convert.ToString(sessionRow["NUMER_REF"]);
                    txtCreationDate.Text = Convert.ToDateTime(sessionRow["DATA_UTWORZENIA"]).ToString("yyyy-MM-dd HH:mm:ss");
                    txtCreator.Text = Convert.ToString(sessionRow["UTWORZYL"]);
                    txtComment.Text = Convert.ToString(sessionRow["KOMENTARZ"]);
                    sessionStatus = Convert.ToInt32(sessionRow["STATUS"]);
                    sessionType = Convert.ToInt32(sessionRow["TYP_SESJI"]);

                    // Status 0 is the only case that offers adding invoices and turns the main
                    // button into the register action; any other status turns it into a status
                    // check.
                    if (sessionStatus == 0)
                    {
                        miAddInvoice.Visible = true;
                        btnAddInvoice.Visible = true;
                        btnCheckStatus.Text = "Zarejestruj w KSeF";
                    }
                    else
                    {
                        miAddInvoice.Visible = false;
                        btnAddInvoice.Visible = false;
                        btnCheckStatus.Text = "Pobierz status KSeF";
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorReportForm.Show(ex);

                // Setting DialogResult on a form shown with ShowDialog closes it, so a failed load
                // does not leave a half-filled window open.
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Wczytuje listę faktur przydzielonych do wskazanej sesji.
        /// </summary>
        private void LoadList()
        {
            // These counters are rebuilt from scratch on every reload, so they always match the
            // rows now bound to the grid.
            int numAll = 0;
            int numSuccessfully = 0;
            int numAllErrors = 0;
            int numErrorForDeleting = 0;
            int numHasUpo = 0;

            DaoKSeFExport dao = new DaoKSeFExport();

            try
            {
                dgList.DataSource = dao.GetSessionInvoices(null, sessionId);

                DataTable dtLines = (DataTable)dgList.DataSource;
                foreach (DataRow row in dtLines.Rows)
                {
                    // A row counts as removable only when it has an error and no KSeF number. For
                    // example, one row with JEST_BLAD "TAK" and an empty NR_KSEF adds 1 to this
                    // counter and 1 to numAllErrors below.
                    if ((Convert.ToString(row["JEST_BLAD"]) == "TAK") && String.IsNullOrEmpty(Convert.ToString(row["NR_KSEF"])))
                    {
                        numErrorForDeleting++;
                    }

                    if (Convert.ToString(row["JEST_BLAD"]) == "TAK")
                    {
                        numAllErrors++;
                    }

                    // Success here means only that NR_KSEF is not empty; the error flag is not
                    // looked at, so a row can count as both processed and erroneous.
                    if (!String.IsNullOrEmpty(Convert.ToString(row["NR_KSEF"])))
                    {
                        numSuccessfully++;
                    }

                    if (Convert.ToString(row["JEST_UPO"]) == "TAK")
                    {
                        numHasUpo++;
                    }
                }

                // The total is the number of bound rows, not the sum of the other counters, which
                // overlap.
                numAll = dtLines.Rows.Count;

                lbAll.Text = String.Format("Wszystkie: {0}", numAll);
                lbSucessfully.Text = String.Format("Przetworzone: {0}", numSuccessfully);
                lbAllErrors.Text = String.Format("Błędne: {0}", numAllErrors);
                lbErrorsForDeletion.Text = String.Format("Błędne z możliwością usunięcia: {0}", numErrorForDeleting);
                lbHasUpo.Text = String.Format("Pobrano UPO: {0}", numHasUpo);

                // With no invoices the register or status action has nothing to work on, so the
                // button is disabled.
                btnCheckStatus.Enabled = (dtLines.Rows.Count > 0);
            }
            catch (Exception ex)
            {
                ErrorReportForm.Show(ex);
            }
        }

        /// <summary>
        /// Behaviour depends on sessionStatus as set by LoadSessionDetails: status 0 first sends
        /// the session through the export form, and any other status goes straight to the status
        /// form.
        /// </summary>
        private void btnCheckStatus_Click(object sender, EventArgs e)
        {
            if (sessionStatus == 0)
            {
                KSeFExportInvoicesAltForm frm2 = new KSeFExportInvoicesAltForm(sessionId);
                if (frm2.ShowDialog() == DialogResult.OK)
                {
                    // Without auto-check the user is asked whether to fetch the status; answering
                    // No still counts as a change, because the export itself succeeded.
                    if (!autoCheckStatus)
                    {
                        if (MessageBox.Show("Czy pobrać status sesji KSeF?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            KSeFSessionStatusesForm frm = new KSeFSessionStatusesForm(sessionId, 0);
                            frm.ShowDialog();
                        }
                    }
                    else
                    {
                        KSeFSessionStatusesForm frm = new KSeFSessionStatusesForm(sessionId, 1000); // 1000 oznacza weryfikażę autoamtyczną 
                        frm.ShowDialog();
                    }

                    // Both parts are reloaded because the export may have moved the session out of
                    // status 0, which changes the button caption and hides the add actions.
                    statusChanged = true;
                    LoadSessionDetails();
                    LoadList();
                }
            }
            else
            {
                // Here a reload and a change mark happen only when the status form returns OK;
                // closing it in any other way leaves the form as it was.
                KSeFSessionStatusesForm frm = new KSeFSessionStatusesForm(sessionId, 0);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    statusChanged = true;
                    LoadSessionDetails();
                    LoadList();
                }
            }
        }

        /// <summary>
        /// The form has no other place that sets an OK result, so this is how the caller learns
        /// whether anything changed; the Escape key also comes here.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (statusChanged)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        #region Obsługa operacji na listach

        private void btnCheckStatusAndClose_Click(object sender, EventArgs e)
        {

        }

        private void gvList_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {

        }

        /// <summary>
        /// Checks the selected rows and asks for confirmation; the first row that fails a check
        /// shows its message and stops the whole action.
        /// </summary>
        private void btnDeleteInvalidInvoice_Click(object sender, EventArgs e)
        {
            if (gvList.SelectedRowsCount == 0)
            {
                MessageBox.Show("Nie wybrano żadnej faktury.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            foreach (var rowHandle in gvList.GetSelectedRows())
            {
                DataRow dataRow = gvList.GetDataRow(rowHandle);

                // A row with a KSeF number blocks the action, as does a row with a reference
                // number and STATUS 100.
                if (!String.IsNullOrEmpty(Convert.ToString(dataRow["NUMER_KSEF"])))
                {
                    MessageBox.Show("Nie można usuwać faktur zarejestrowanych w KSeF", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (!String.IsNullOrEmpty(Convert.ToString(dataRow["NUMER_REF"])) && (Convert.ToInt32(dataRow["STATUS"]) == 100))
                {
                    MessageBox.Show("Nie można usuwać faktur wysłanych ale nieprzetworzonych przez KSeF", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // For a session status below 170 the stronger warning is shown, advising to fetch the
            // session status first; from 170 upward a plain confirmation is asked.
            if (sessionStatus < 170)
            {
                if (MessageBox.Show("Zaznaczone faktury mają nieokreślony status KSeF.\r\nZalecea się przed usunięciem pobranie statusu sesji.\r\n\r\nCzy na pewno usunąć zaznaczone faktury z sesji?", "Ostrzeżenie", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }
            else
            {
                if (MessageBox.Show("Czy na pewno usunąć zaznaczone faktury z sesji?", "Potwierdzenie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Ctrl+C copies the focused cell as text, and Enter acts like pressing the cell button in
        /// the focused column.
        /// </summary>
        private void gvList_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.C) && e.Control)
            {
                if ((gvList.FocusedColumn != null) && (gvList.FocusedRowHandle >= 0))
                {
                    object value = gvList.GetFocusedRowCellValue(gvList.FocusedColumn);
                    // Null or empty cells are skipped, so the clipboard keeps its old content; the
                    // key is still marked handled, so the grid's own copy does not run.
                    if (!string.IsNullOrEmpty(value?.ToString()))
                    {
                        Clipboard.SetText(value.ToString());
                    }
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                // Passing null event args works because gridButton_ButtonClick reads only the
                // focused column and row, never its arguments.
                gridButton_ButtonClick(sender, null);
            }
        }

        /// <summary>
        /// All five flag columns share repositoryItemButtonEdit1, so this handler works out what to
        /// do from the focused column, not from the button pressed. Each branch loads its data
        /// through DaoKSeFExport by ID_FAKTURY.
        /// </summary>
        private void gridButton_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            var focusedColumn = gvList.FocusedColumn;
            if (focusedColumn == null) return;

            // Only the flag columns do anything; any exception inside them is reported by
            // ErrorReportForm rather than raised to the grid.
            if ((focusedColumn == JEST_UPO) || (focusedColumn == JEST_BLAD) || (focusedColumn == JEST_XML) || (focusedColumn == JEST_QR_FAKTURY) || (focusedColumn == JEST_QR_WYSTAWCY))
            {
                // The row comes from FocusedRowHandle, which is also the row the clicked button
                // sits on.
                DataRow dataRow = gvList.GetDataRow(gvList.FocusedRowHandle);

                DaoKSeFExport dao = new DaoKSeFExport();

                try
                {
                    // The UPO is fetched only when the row's flag is "TAK". Yes opens it in the
                    // system's default XML viewer; No offers to save it instead.
                    if (focusedColumn == JEST_UPO)
                    {
                        if (Convert.ToString(dataRow["JEST_UPO"]) == "TAK")
                        {
                            DataRow upoRow = dao.GetSessionInvoiceUpo(null, Convert.ToString(dataRow["ID_FAKTURY"]));
                            if (upoRow != null)
                            {
                                if (MessageBox.Show("Czy chcesz otworzyć UPO w podglądzie XML?", "Potwierdzenie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    // A GUID in the name keeps repeated opens from clashing, and
                                    // the file is added to TemporaryFiles.Files under its own
                                    // path.
                                    var tempFile = Path.Combine(Path.GetTempPath(), $"UPO_{Guid.NewGuid()}.xml");
                                    File.WriteAllBytes(tempFile, (byte[])upoRow["DANE"]);
                                    TemporaryFiles.Files.Add(tempFile, tempFile);
                                    ProcessStartInfo psi = new ProcessStartInfo { FileName = tempFile, UseShellExecute = true };
                                    Process.Start(psi);
                                }
                                else
                                {
                                    // The suggested file name is built from the KSeF number,
                                    // giving UPO_<NR_KSEF>.xml.
                                    var invoiceNo = Convert.ToString(dataRow["NR_KSEF"]);

                                    var saveFileDialog = new SaveFileDialog();

                                    saveFileDialog.Title = "Zapisz UPO jako";
                                    saveFileDialog.Filter = "Pliki XML (*.xml)|*.xml";
                                    saveFileDialog.FileName = "UPO_" + invoiceNo + ".xml";
                                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                    {
                                        File.WriteAllBytes(saveFileDialog.FileName, (byte[])upoRow["DANE"]);
                                    }
                                }
                            }
                        }
                    }

                    if (focusedColumn == JEST_BLAD)
                    {
                        if (Convert.ToString(dataRow["JEST_BLAD"]) == "TAK")
                        {
                            var errorStr = dao.GetSessionInvoiceError(null, Convert.ToString(dataRow["ID_FAKTURY"]));
                            if (!String.IsNullOrEmpty(errorStr))
                            {
                                var f = new ErrorStactraceForm(errorStr);
                                f.Text = "Szczegóły błedu";
                                f.ShowDialog();
                            }
                        }
                    }

                    // Unlike the other columns, the XML branch does not check the JEST_XML flag;
                    // it acts whenever the DAO returns data.
                    if (focusedColumn == JEST_XML)
                    {
                        var xmlInvoiceData = dao.GetSessionInvoiceXml(null, Convert.ToString(dataRow["ID_FAKTURY"]));
                        if (xmlInvoiceData != null)
                        {
                            if (MessageBox.Show("Czy chcesz otworzyć definicję XML faktury w widoku HTML?", "Potwierdzenie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Cursor.Current = Cursors.WaitCursor;
                                try
                                {
                                    //Tworzymy plik tymczasowy XML
                                    string tempXmlFile = Path.Combine(Path.GetTempPath(), $"FA_{Guid.NewGuid()}.xml");
                                    // The raw XML is written to disk because the transform below
                                    // reads it through an XmlReader opened on a file path.
                                    File.WriteAllBytes(tempXmlFile, xmlInvoiceData);
                                    TemporaryFiles.Files.Add(tempXmlFile, tempXmlFile);

                                    //Ścieżka do pliku XSL
                                    string xslPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSeFSchema", "fa3.xsl");

                                    // EnableDocumentFunction lets fa3.xsl call document(), and the
                                    // XmlUrlResolver passed to Load and Transform is what resolves
                                    // those calls.
                                    XsltSettings settings = new XsltSettings { EnableDocumentFunction = true };
                                    XmlUrlResolver resolver = new XmlUrlResolver();
                                    XslCompiledTransform xslt = new XslCompiledTransform();
                                    xslt.Load(xslPath, settings, new XmlUrlResolver());

                                    // Łączymy ustawienia transformatora z ustawieniami ustawionymi ręcznie
                                    XmlWriterSettings xmlWriterSettings = xslt.OutputSettings.Clone();
                                    // The stylesheet's own output settings are cloned so its
                                    // output method and encoding apply; CloseOutput makes the
                                    // XmlWriter close the StringWriter when disposed.
                                    xmlWriterSettings.CloseOutput = true;

                                    // Wykonanie transformaty
                                    string htmlOutput;

                                    using (StringWriter stringWriter = new StringWriter())
                                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                                    {
                                        // With a null resolver the invoice reader loads no
                                        // external DTDs or entities; only the stylesheet side
                                        // resolves URIs.
                                        XmlReaderSettings readerSettings = new XmlReaderSettings { XmlResolver = null };
                                        using (XmlReader reader = XmlReader.Create(tempXmlFile, readerSettings))
                                        {
                                            xslt.Transform(reader, null, xmlWriter, resolver);
                                        }
                                        htmlOutput = stringWriter.ToString();

                                        // tempXmlFile is reused to hold the HTML path, so the
                                        // Process.Start below opens the rendered HTML, not the
                                        // XML.
                                        tempXmlFile = Path.Combine(Path.GetTempPath(), $"FA_{Guid.NewGuid()}.html");
                                        File.WriteAllText(tempXmlFile, htmlOutput);
                                        TemporaryFiles.Files.Add(tempXmlFile, tempXmlFile);
                                    }

                                    ProcessStartInfo psi = new ProcessStartInfo { FileName = tempXmlFile, UseShellExecute = true };
                                    Process.Start(psi);
                                }
                                finally
                                {
                                    Cursor.Current = Cursors.Default;
                                }
                            }
                            else
                            {
                                // Slashes are not allowed in file names, so they become
                                // underscores: document number FV/1/2024 gives FA_FV_1_2024.xml.
                                var invoiceNo = Convert.ToString(dataRow["NUMER"]).Replace("/", "_").Replace("\\", "_");
                                var saveFileDialog = new SaveFileDialog();
                                saveFileDialog.Title = "Zapisz XML jako";
                                saveFileDialog.Filter = "Pliki XML (*.xml)|*.xml";
                                saveFileDialog.FileName = "FA_" + invoiceNo + ".xml";
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    File.WriteAllBytes(saveFileDialog.FileName, xmlInvoiceData);
                                }
                            }
                        }
                    }

                    // Both link columns come from a single GetSessionInvoiceLinks result. The url
                    // is picked only when the focused column's own flag is "TAK", so clicking a
                    // "NIE" cell opens nothing even if the other link exists.
                    if ((focusedColumn == JEST_QR_FAKTURY) || (focusedColumn == JEST_QR_WYSTAWCY))
                    {
                        if ((Convert.ToString(dataRow["JEST_QR_FAKTURY"]) == "TAK") || (Convert.ToString(dataRow["JEST_QR_WYSTAWCY"]) == "TAK"))
                        {
                            string url = null;
                            var map = dao.GetSessionInvoiceLinks(null, Convert.ToString(dataRow["ID_FAKTURY"]));

                            if ((focusedColumn == JEST_QR_FAKTURY) && (Convert.ToString(dataRow["JEST_QR_FAKTURY"]) == "TAK"))
                            {
                                url = Convert.ToString(map["LINK_DO_DOKUMENTU"]);
                            }
                            else if ((focusedColumn == JEST_QR_WYSTAWCY) && (Convert.ToString(dataRow["JEST_QR_WYSTAWCY"]) == "TAK"))
                            {
                                url = Convert.ToString(map["WERYFIKACJA_WYSTAWCY"]);
                            }

                            // The link is opened through the shell, so the default browser handles
                            // it; an empty stored link opens nothing.
                            if (!String.IsNullOrEmpty(url))
                            {
                                ProcessStartInfo psi = new ProcessStartInfo { FileName = url, UseShellExecute = true };
                                Process.Start(psi);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorReportForm.Show(ex);
                }
            }
            else if (focusedColumn == KOMENTARZ)
            {
            }
        }

        /// <summary>
        /// Saves the memo text as the session comment; the designer caps the memo at 500
        /// characters.
        /// </summary>
        private void btnStoreComment_Click(object sender, EventArgs e)
        {
            DaoKSeFExport dao = new DaoKSeFExport();

            try
            {
                dao.UpdateSessionComment(null, sessionId, txtComment.Text);

                MessageBox.Show("Komentarz został zapisany.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // A stored comment counts as a change, so the caller gets OK on close and can
                // refresh.
                statusChanged = true;
            }
            catch (Exception ex)
            {
                ErrorReportForm.Show(ex);
            }

        }

        /// <summary>
        /// Wykonanie zapamiętania ustawień okna i konfiguracji datagridu przy wchodzeniu do formy
        /// </summary>
        private void KSeFSessionInvoicesForm_Load(object sender, EventArgs e)
        {
            // Grid layout and window bounds are stored under the key prefix
            // KSeFSessionInvoicesForm, which has to match the keys used in FormClosing.
            XtraGridConfig.Load(this.dgList, "KSeFSessionInvoicesForm.dgList");

            // Int32.MinValue marks a missing setting, so each of the four bounds is applied only
            // when one was saved.
            int val = Int32.MinValue;

            val = LogUser.UserSettings.GetControlStateAsInt("KSeFSessionInvoicesForm.Width");
            if (val != Int32.MinValue) this.Width = val;
            val = LogUser.UserSettings.GetControlStateAsInt("KSeFSessionInvoicesForm.Height");
            if (val != Int32.MinValue) this.Height = val;
            val = LogUser.UserSettings.GetControlStateAsInt("KSeFSessionInvoicesForm.Left");
            if (val != Int32.MinValue) this.Left = val;
            val = LogUser.UserSettings.GetControlStateAsInt("KSeFSessionInvoicesForm.Top");
            if (val != Int32.MinValue) this.Top = val;
        }

        /// <summary>
        /// Wykonanie zapamiętania ustawień okna i konfiguracji datagridu przy wychodzeniu z formy
        /// </summary>
        private void KSeFSessionInvoicesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            XtraGridConfig.Store(this.dgList, "KSeFSessionInvoicesForm.dgList");

            // Bounds are saved only in the Normal state, so a maximised or minimised window does
            // not overwrite the last normal size and position.
            if (WindowState == FormWindowState.Normal)
            {
                LogUser.UserSettings.SetControlState("KSeFSessionInvoicesForm.Width", this.Width.ToString());
                LogUser.UserSettings.SetControlState("KSeFSessionInvoicesForm.Height", this.Height.ToString());
                LogUser.UserSettings.SetControlState("KSeFSessionInvoicesForm.Left", this.Left.ToString());
                LogUser.UserSettings.SetControlState("KSeFSessionInvoicesForm.Top", this.Top.ToString());
            }
        }

        /// <summary>
        /// Naciśnięcie menu kontekstowego: edycja komentarza
        /// </summary>
        private void miEditComment_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Menu kontekstowe: drukuj
        /// </summary>
        private void miPrint_Click(object sender, EventArgs e)
        {
            // Prints the grid as it is shown, with the current filter and columns.
            gvList.ShowRibbonPrintPreview();
        }

        #endregion

        #region Kafelki podsumowujące operacje na listach

        /// <summary>
        /// Wybranie kafla z liczbą wszystkich dokuemntów i wyświelenie ich na liście
        /// </summary>
        private void lbAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Each link sets a filter that repeats the matching counter rule in LoadList, so the
            // filtered row count equals the number shown on the link.
            gvList.ActiveFilterString = "";
        }

        /// <summary>
        /// Wybranie kafla z liczbą pprawnie wysłanych do KSeF dokuemntów i wyświelenie ich na liście
        /// </summary>
        private void lbSucessfully_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same rule as numSuccessfully: any row with a non-empty KSeF number.
            gvList.ActiveFilterString = "Not IsNullOrEmpty([NR_KSEF])";
        }

        /// <summary>
        /// Wybranie kafla z liczbą błędnych dokuemntów i wyświetlenie ich na liście
        /// </summary>
        private void lbErrors_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            gvList.ActiveFilterString = "[JEST_BLAD] == 'TAK'";
        }

        /// <summary>
        /// Wybranie kafla z liczbą dokumentów z pobranym UPO i wyświetlenie ich na liście.
        /// </summary>
        private void lbHasUpo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            gvList.ActiveFilterString = "[JEST_UPO] == 'TAK'";
        }

        /// <summary>
        /// Wybranie kafla z liczbą błędnych dokuemntów, które można usunąć, i wyświlenie ich na liście
        /// </summary>
        private void lbErrorsForDeletion_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same rule as numErrorForDeleting: an error flag of "TAK" and no KSeF number.
            gvList.ActiveFilterString = "[JEST_BLAD] == 'TAK' And IsNullOrEmpty([NR_KSEF])";
        }

        #endregion

        #region Obsługa menu kontekstowego

        /// <summary>
        /// Runs each time the menu opens, so the enabled items always follow the selection at that
        /// moment.
        /// </summary>
        private void cmsList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            miEditComment.Enabled = (gvList.SelectedRowsCount == 1);

            miDelete.Enabled = (gvList.SelectedRowsCount > 0);
        }


        /// <summary>
        /// Deletes just the first selected row, even when more are selected, and then reloads the
        /// list and its counters.
        /// </summary>
        private void miDelete_Click(object sender, EventArgs e)
        {
            var selectedRows = gvList.GetSelectedRows();
            if (selectedRows.Length > 0)
            {
                var dataRow = gvList.GetDataRow(selectedRows[0]);

                if (MessageBox.Show("Czy na pewno usunąć wybraną fakturę?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The wait cursor is reset on both the success and the error path, since there
                    // is no finally block.
                    this.Cursor = Cursors.WaitCursor;
                    DaoKSeFExport dao = new DaoKSeFExport();
                    try
                    {
                        dao.DeleteSessionInvoice(null, Convert.ToString(dataRow["ID_FAKTURY"]));

                        this.Cursor = Cursors.Default;

                        LoadList();
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;

                        // A failure here is shown as a plain message with the exception text, not
                        // through ErrorReportForm.
                        MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// KeyPreview is set in the designer, so the form sees Escape before the focused control
        /// does.
        /// </summary>
        private void KSeFSessionInvoicesForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // PerformClick goes through btnClose_Click, so Escape gives the same OK or Cancel
                // result as the button.
                btnClose.PerformClick();
                e.Handled = true;
            }
        }

        private void dgList_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Shared by the menu item and the button, which are both visible only in status 0. The
        /// user first picks invoices, and those rows are then passed to the form that adds them to
        /// this session.
        /// </summary>
        private void AddInvoice_Click(object sender, EventArgs e)
        {
            var frm = new KSeFInvoicesToExportForm();

            if (frm.ShowDialog() == DialogResult.OK)
            {
                // The list is reloaded only when both dialogs return OK; cancelling either one
                // leaves the grid as it was.
                var frm2 = new KSeFExportAddInvoicesToSessionForm(sessionId, frm.SelectedRows);
                if (frm2.ShowDialog() == DialogResult.OK)
                {
                    LoadList();
                }
            }
        }

        /// <summary>
        /// Links the first selected session invoice to an invoice already in KSeF, using an XML
        /// file whose name is the KSeF number. Every read and write runs in one writable
        /// transaction on a connection opened here, and each exit path rolls back or commits before
        /// the finally block closes the connection.
        /// </summary>
        private void miAssignToInvoiceFromKSeF_Click(object sender, EventArgs e)
        {
            var selectedRows = gvList.GetSelectedRows();
            if (selectedRows.Length > 0)
            {
                var dataRow = gvList.GetDataRow(selectedRows[0]);
                var dao = new DaoKSeFExport();
                var daoUser = new DaoUser();

                // This method opens its own connection, unlike the other handlers, which pass null
                // as the transaction.
                dao.Open($"company|{ExternalAccountancy.Dao.Common.Connection.CompanyName}");

                FbTransaction tran = dao.BeginWritableTransaction();

                try
                {
                    var invoice = dao.GetSessionInvoice(tran, Convert.ToString(dataRow["ID_FAKTURY"]));

                    // Rejects the invoice when STATUS_KSEF is set, is at most 200 and is not 1.
                    // For example, 200 or 150 is rejected, while 1, 201 or a null status goes on.
                    if ((invoice["STATUS_KSEF"] != DBNull.Value) && (Convert.ToInt16(invoice["STATUS_KSEF"]) <= 200) && (Convert.ToInt16(invoice["STATUS_KSEF"]) != 1))
                    {
                        tran.Rollback();

                        MessageBox.Show("Wskazana faktura jest już zarejestrowana lub w trakcie rejestracji w KSeF!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // The file dialog opens while the transaction is still open, so cancelling it
                    // must, and does, roll back.
                    var openFileDialog = new OpenFileDialog
                    {
                        Title = "Wybierz plik XML faktury z KSeF",
                        Filter = "Pliki XML|*.xml"
                    };

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The KSeF number is taken from the file name only; the content of the XML
                        // is not checked against it.
                        var ksefNumber = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                        // Checked before the file is read, so a wrong name stops the action
                        // without touching the file's content.
                        if (!IsValidKsefNumber(ksefNumber))
                        {
                            tran.Rollback();

                            MessageBox.Show("Nazwa pliku faktury nie jest prawidłowym numerem KSeF", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // Wczytanie całego pliku
                        var fileData = File.ReadAllBytes(openFileDialog.FileName);
                        // The bytes are decoded as UTF-8 for deserialising and hashing, but the
                        // untouched bytes are what get stored later.
                        var xmlData = Encoding.UTF8.GetString(fileData);

                        // Deserializacja faktury
                        XmlSerializer serializer = new XmlSerializer(typeof(Faktura));
                        using (StringReader reader = new StringReader(xmlData))
                        {
                            var faktura = (Faktura)serializer.Deserialize(reader);

                            // P_2 from the file is compared with the document number in the grid
                            // after trimming and upper-casing, so " fv/1/2024" and "FV/1/2024"
                            // count as equal.
                            var fakturaNr1 = faktura.Fa.P_2.Value;
                            var fakturaNr2 = Convert.ToString(dataRow["NUMER"]);

                            // A mismatch only changes the question asked; the user can still
                            // confirm the link.
                            if (fakturaNr1.Trim().ToUpper() != fakturaNr2.Trim().ToUpper())
                            {
                                if (MessageBox.Show($"Numer faktury z pliku i wskazany na formularzu różnią sie.\r\n\r\nCzy na pewno powiązać fakturę z KSeF?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    tran.Rollback();
                                    return;
                                }

                            }
                            else
                            {
                                if (MessageBox.Show($"Czy na pewno powiązać fakturę z KSeF?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    tran.Rollback();
                                    return;
                                }
                            }

                            // A trailing slash is stripped from both settings so the '/' in the
                            // URL formats below is not doubled. A missing setting gives null here,
                            // throws, and is caught below, which rolls back.
                            var ksefUrl = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/');
                            var ksefQrUrl = ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/');

                            // The certificate is read with a null transaction, outside tran.
                            var certData = daoUser.GetUserKSeFCertDetails(null, LogUser.Id);

                            byte[] certBytes = null;
                            byte[] certKeyBytes = null;
                            string certKeyPass = null;

                            // pobranie certyfikatu/klucza do offline
                            if (certData["CERTYFIKAT_OFFLINE"] != DBNull.Value)
                            {
                                (certBytes, certKeyBytes, certKeyPass) = SymmetricEncryptor.DecodeCert(certData);
                            }

                            // KSeFTool is needed only to build the certificate link, which is
                            // built only when offline certificate data exists.
                            var builder = new KSeFTool();

                            // The same string that was deserialised is hashed, so the hash matches
                            // the stored bytes only when they are plain UTF-8.
                            string hash = DaoKSeFExport.ComputeSha256Hash(xmlData);
                            // Turns Base64 into its URL-safe form: '+' becomes '-', '/' becomes
                            // '_' and padding '=' is removed, so "ab+c/d==" becomes "ab-c_d".
                            string hashB64 = hash.Replace('+', '-').Replace('/', '_').TrimEnd('=');

                            // zdefiniowanie adresu zasobu weryfikacji faktury
                            string verificationUrl = String.Format("{0}/invoice/{1}/{2:dd-MM-yyy}/{3}", ksefQrUrl, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), faktura.Fa.P_1.Value, hashB64);

                            // Without offline certificate data the certificate link stays an empty
                            // string, and that is what gets stored.
                            string certVerificationUrl = "";
                            if (certBytes != null)
                            {
                                // odtwarzamy adres strony do weryfikacji QR-KODU certyfikatu
                                certVerificationUrl = builder.BuildCertificateVerificationUrl(ksefUrl, ksefQrUrl, GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), hash, certBytes, certKeyBytes, certKeyPass);
                            }

                            // A correction number is kept only for TYP "KS" and only from the
                            // first DaneFaKorygowanej entry; otherwise an empty string is stored.
                            string correctionKsefNo = string.Empty;
                            if ((Convert.ToString(dataRow["TYP"]) == "KS") && (faktura.Fa.DaneFaKorygowanej != null) && (faktura.Fa.DaneFaKorygowanej.Length > 0) && (faktura.Fa.DaneFaKorygowanej[0].NrKSeFFaKorygowanej != null) && (!String.IsNullOrEmpty(faktura.Fa.DaneFaKorygowanej[0].NrKSeFFaKorygowanej.Value)))
                            {
                                correctionKsefNo = faktura.Fa.DaneFaKorygowanej[0].NrKSeFFaKorygowanej.Value;
                            }

                            // Writes the KSeF number, the file's creation timestamp and the
                            // correction number, together with status OK_INVOICE_SENT and the
                            // value 200, inside the same transaction as the XML update below.
                            dao.UpdateSessionInvoice(
                               tran,
                               Convert.ToString(dataRow["ID_FAKTURY"]),
                               Convert.ToString(dataRow["TYP"]),
                               Convert.ToInt32(dataRow["ID_DOK"]),
                               ksefNumber,
                               faktura.Naglowek.DataWytworzeniaFa.Value,
                               correctionKsefNo,
                               null,
                               null,
                               (int)InvoiceSessionStatusKSeF.OK_INVOICE_SENT,
                               200,
                               null);

                            // Stores the original file bytes and both links; if this fails, the
                            // catch rolls back the update above as well.
                            dao.UpdateSessionInvoiceXml(tran, Convert.ToString(dataRow["ID_FAKTURY"]), fileData, verificationUrl, certVerificationUrl);

                            // Commit comes only after both updates, so the invoice row and its XML
                            // are saved together or not at all.
                            tran.Commit();

                            LoadList();
                        }
                    }
                    else
                    {
                        // Cancelling the file dialog ends here with a rollback, so nothing has
                        // been written.
                        tran.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including bad XML or a missing P_2, rolls back and is reported;
                    // the finally block still closes the connection.
                    tran.Rollback();
                    ErrorReportForm.Show(ex);
                }
                finally
                {
                    dao.Close();
                }
            }
        }

        /// <summary>
        /// Weryfikuje czy ciąg znaków jest poprawnym numerem KSeF.
        /// Format: [NIP]-[RRRRMMDD]-[12-hex]-[2-hex]
        /// Przykład: 0123456789-20230131-3FA1B5C0E7D3-0A
        /// </summary>
        /// <param name="ksefNumber">Sprawdzany ciąg znaków</param>
        /// <returns>True jeśli format jest poprawny, False w przeciwnym wypadku</returns>
        private bool IsValidKsefNumber(string ksefNumber)
        {
            // Wyrażenie regularne sprawdza ogólny format
            var regex = new Regex(@"^[0-9]{10}-[0-9]{8}-[0-9A-F]{12}-[0-9A-F]{2}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Null, empty or whitespace-only input fails before the regex is tried.
            if (string.IsNullOrWhiteSpace(ksefNumber))
                return false;

            // The regex ignores case, so lowercase hex in the last two groups also passes.
            if (!regex.IsMatch(ksefNumber))
                return false;

            // Dodatkowa walidacja dat
            string[] parts = ksefNumber.Split('-');
            // After a regex match, Split('-') always gives four parts, so index 1 is always the
            // eight-digit date.
            string datePart = parts[1];

            // Sprawdzamy czy data jest poprawna
            if (!DateTime.TryParseExact(
                datePart,
                "yyyyMMdd",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out DateTime date))
            {
                // The regex checks only digits, so a real calendar check is needed:
                // 1234567890-20230230-ABCDEF012345-0A matches the pattern but fails here, because
                // February 30 does not exist.
                return false;
            }

            // The parsed date is not used further; only the success of the parse counts.
            return true;
        }
    }
}
