/*
 * Lists the invoices that were imported from KSeF and are kept in the local database, and runs the
 * actions on them. The list can be narrowed by invoice date range, by status checkboxes, by
 * document kind and by a keyword field. The OnShown handler reads the user's permissions, restores
 * the saved filter state, builds the document-code submenu and the comment presets, and loads the
 * list. The OnClose handler writes the same state back. Every filter change goes through LoadList,
 * which queries DaoKSeFImport and rebinds the grid, and haltEvents suppresses those reloads while
 * controls are set from code. Each row action opens a dialog or its own transaction, then calls
 * LoadList so the grid shows the new statuses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.Mime;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.DaoCore;
using ExternalAccountancy.Forms;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using KSeF.Client.Core.Models;
using QRCoder;
using System.IO;
using System.Net;
using System.Xml.Xsl;
using ExternalAccountancy.Dao;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Spreadsheet.Charts;
using static ExternalAccountancy.Dao.TimeTable;
using System.Xml.Serialization;
using System.Xml;
using static ExternalAccountancy.Dao.ExternalSource;
using static ExternalAccountancy.Utils.TemporaryFiles;

namespace ExternalAccountancy.Controls
{
    public partial class ImportKSeFInvoicesCtrl : BaseControl
    {
        /// <summary>
        /// Set to true while OnShown or btnClear set several filter controls from code. Each change
        /// handler then returns early instead of calling LoadList, so one reload runs at the end
        /// instead of one per control.
        /// </summary>
        private bool haltEvents = false;
        /// <summary>
        /// Read once in OnShown. It enables the register button and, in cmsImport_Opening, every
        /// menu item that changes data.
        /// </summary>
        private bool canEdit = false;
        /// <summary>
        /// Also read in OnShown. It only decides whether btnImport is enabled.
        /// </summary>
        private bool canExecute = false;

        public ImportKSeFInvoicesCtrl()
        {
            InitializeComponent();
            // repositoryItemButtonEdit1 is the in-cell editor of the UWAGI column, so its button
            // clicks are handled here and not through a grid event.
            repositoryItemButtonEdit1.ButtonClick += RepositoryItemButtonEdit1_ButtonClick;
        }

        /// <summary>
        /// Edits the UWAGI comment of the focused row. When defaultText is null, the dialog is
        /// prefilled with the current value. On OK the text is written to the database first and
        /// then copied into the in-memory row, so the grid shows it without a full LoadList. If the
        /// database call throws, the row keeps its old value and the error is shown.
        /// </summary>
        private void SetInvoiceComment(string? defaultText = null)
        {
            DataRow invRow = gvList.GetDataRow(gvList.FocusedRowHandle);
            if (invRow != null)
            {
                ConfirmInfoForm confirmInfoForm = new ConfirmInfoForm(defaultText != null ? defaultText : Convert.ToString(invRow["UWAGI"]), true, 500);
                confirmInfoForm.Text = "Uwagi";
                if (confirmInfoForm.ShowDialog() == DialogResult.OK)
                {
                    DaoKSeFImport dao = new DaoKSeFImport();
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The database write comes before the row change on purpose: an exception
                        // here skips the next three lines, so the grid never shows a comment that
                        // was not stored.
                        dao.UpdateInvoiceHeaderField(null, Convert.ToInt32(invRow["ID"]), "UWAGI", confirmInfoForm.GetTextData());
                        // Bracketing the single field change makes the grid refresh once, after
                        // EndDataUpdate.
                        gvList.BeginDataUpdate();
                        invRow["UWAGI"] = confirmInfoForm.GetTextData();
                        gvList.EndDataUpdate();
                        Cursor = Cursors.Default;
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        ErrorReportForm.Show(ex);
                    }
                }
            }
        }
        /// <summary>
        /// The editor has two buttons from the designer: index 0 is the plain button and index 1 is
        /// the drop-down button. The drop-down button pops up the preset comments in cmsComments,
        /// and the plain button opens the free-text dialog. Nothing happens unless the focused
        /// column is UWAGI.
        /// </summary>
        private void RepositoryItemButtonEdit1_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (gvList.FocusedColumn == UWAGI)
            {
                if (e.Button.Index == 1)
                {
                    ButtonEdit editor = sender as ButtonEdit;

                    // ContextMenuStrip.Show(control, point) expects a point relative to that
                    // control, so the screen mouse position is converted into the editor's
                    // coordinates. The menu then opens under the cursor.
                    Point position = editor.PointToClient(Control.MousePosition);

                    cmsComments.Show(editor, position);
                }
                else
                {
                    SetInvoiceComment();
                }
            }
        }

        private void ImportKSeFInvoicesCtrl_OnShown(object sender, EventArgs args)
        {
            // In the designer there is no logged-in user and no database, so all loading is
            // skipped.
            if (DesignMode) 
                return;

            // Everything below sets combo, checkbox and date values, which would fire their change
            // handlers. With haltEvents true those handlers skip LoadList until the single call at
            // the end of this method.
            haltEvents = true;
            canEdit = LogUser.TestPermission(PermissionContexts.ImportFromKSeF, PermissionNames.Edit);
            canExecute = LogUser.TestPermission(PermissionContexts.ImportFromKSeF, PermissionNames.Execute);
            btnImport.Enabled = canExecute;
            btnRegisterInRaks.Enabled = canEdit;
            gvList.Focus();

            // The date picker defaults to today and stays disabled unless the range combo is at
            // index 6, the single chosen day.
            dtpDate.DateTime = DateTime.Now;
            dtpDate.Enabled = false;

            // The keys are column expressions under the alias I; the chosen one comes back through
            // filterListCtrl1.Field and goes to GetInvoices. Only the first key is added with
            // true.
            filterListCtrl1.AddFilterKey("I.KSEFNUMBER", "Numer KSeF", true);
            filterListCtrl1.AddFilterKey("I.INVOICENUMBER", "Numer faktury", false);
            filterListCtrl1.AddFilterKey("I.BUYER_IDENTIFIER_VALUE", "Identyfikator nabywcy", false);
            filterListCtrl1.AddFilterKey("I.BUYER_NAME", "Nazwa nabywcy", false);
            filterListCtrl1.AddFilterKey("I.SELLER_NIP", "Nip sprzedawcy", false);
            filterListCtrl1.AddFilterKey("I.SELLER_NAME", "Nazwa sprzedawcy", false);

            // Every settings key starts with Parent.Name, so this control keeps separate grid
            // layout and filter state for each parent it is hosted in.
            XtraGridConfig.Load(dgList, Parent.Name + ".ImportKSeFInvoicesCtrl.dgList");

            int number = -1;
            string text = "";

            text = LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ImportKSeFInvoicesCtrl.FilterGrid.Field");
            if (text != "")
                filterListCtrl1.Field = text;

            // Only a positive stored value is applied; otherwise the designer's splitter distance
            // of 285 stays.
            number = LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ImportKSeFInvoicesCtrl.splitContainer1.SplitterDistance");
            if (number > 0)
                splitContainer1.SplitterDistance = number;

            // A stored 0 or any non-positive value falls to the else branch and selects index 0,
            // the all-dates entry. Index 6 must enable the date picker here too, because
            // cmbDateRange_SelectedIndexChanged does not run while haltEvents is set.
            number = LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ImportKSeFInvoicesCtrl.cmbDateRange");
            if (number > 0)
            {
                cmbDateRange.SelectedIndex = number;
                if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true;
            }
            else
            {
                cmbDateRange.SelectedIndex = 0;
                dtpDate.Enabled = false;
            }

            // OnClose stores this date as yyyy-MM-dd, and Convert.ToDateTime parses it back with
            // the current culture. An empty value keeps today's date set above.
            text = LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ImportKSeFInvoicesCtrl.dtpDate");
            if (text != "")
                dtpDate.DateTime = Convert.ToDateTime(text);

            // The value is a comma list written by OnClose, for example "0,3,-1". Contains on the
            // split array compares whole entries, so "-1" ticks only cbxStatusN1 and not
            // cbxStatus1. An empty value leaves every checkbox as the designer set it.
            text = LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ImportKSeFInvoicesCtrl.Statuses");
            if (text != "")
            {
                string[] statys = text.Split(',');
                cbxStatus0.Checked = statys.Contains("0");
                cbxStatus1.Checked = statys.Contains("1");
                cbxStatus2.Checked = statys.Contains("2");
                cbxStatus3.Checked = statys.Contains("3");
                cbxStatusN1.Checked = statys.Contains("-1");
            }

            number = LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ImportKSeFInvoicesCtrl.cmbDocKind");
            if (number > 0)
            {
                cmbDocKind.SelectedIndex = number;
            }
            else
            {
                cmbDocKind.SelectedIndex = 0;
            }

            // The filter control is built only after its keys and the restored Field are set.
            filterListCtrl1.Build(true);

            DaoKSeFImport dao = new DaoKSeFImport();
            DaoGlobalSettings daoGlobalSettings = new DaoGlobalSettings();
            try
            {
                // Each document kind becomes one submenu item under miSetDocumentCode. Its Tag
                // holds the (rules, row) tuple, which SetDocumentCodeClick casts back, and its
                // caption shows the KOD and OPIS of the row.
                Dictionary<int, (DaoKSeFInvoiceKindRules, DataRow)> iKinds = dao.GetInvoiceKindsFull(null);
                foreach (int k in iKinds.Keys)
                {
                    (DaoKSeFInvoiceKindRules, DataRow) iKind = iKinds[k];
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Tag = iKind;
                    menuItem.Text = string.Format("{0} ({1})", iKind.Item2["KOD"], iKind.Item2["OPIS"]);
                    menuItem.Click += SetDocumentCodeClick;
                    miSetDocumentCode.DropDown.Items.Add(menuItem);
                }

                // An extra item tagged with (null, null) is added after a separator.
                // SetDocumentCodeClick takes the null row to mean that codes are chosen by rules.
                // The item appears only when at least one kind exists.
                if (iKinds.Count > 0)
                {
                    miSetDocumentCode.DropDown.Items.Add(new ToolStripSeparator());
                    (DaoKSeFInvoiceKindRules rule, DataRow dataRow) iKind = (null, null);
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Tag = iKind;
                    menuItem.Text = "Na podstawie reguł";
                    menuItem.Click += SetDocumentCodeClick;
                    miSetDocumentCode.DropDown.Items.Add(menuItem);
                }

                // The setting holds one preset comment per line. Trim also drops the trailing
                // carriage return that a CRLF line ending leaves behind after the split on '\n'.
                // When the setting is empty, the drop-down button of the UWAGI editor is hidden,
                // so only free text can be entered.
                string invoiceComments = daoGlobalSettings.GetSettingItemDb(null, "ACC_KSEF_IMP_INVOICE_COMMENTS");
                if (!string.IsNullOrEmpty(invoiceComments))
                {
                    string[] comments = invoiceComments.Split('\n');
                    foreach (string c in comments)
                    {
                        cmsComments.Items.Add(c.Trim());
                    }
                }
                else
                {
                    repositoryItemButtonEdit1.Buttons[1].Visible = false;
                }
            }
            catch (Exception ex)
            {
                ErrorReportForm.Show(ex);
                // A failure while building the menus closes the control and returns before
                // haltEvents is reset and before any list load.
                Close();
                return;
            }
            haltEvents = false;

            // Lets queued window messages be processed, so the control is drawn before LoadList
            // blocks the UI thread with the query.
            Application.DoEvents();
            LoadList();
        }

        /// <summary>
        /// Sets the document code of the selected invoices. Only rows with status 0 or 1 take part:
        /// ids collects them, and ids2 holds those still at 0. For example, selecting rows with
        /// statuses 0, 1 and 3 gives two ids and one ids2 entry. After the code dialog closes, the
        /// ids2 rows can also be moved to status 1. The list is then reloaded.
        /// </summary>
        private void SetDocumentCodeClick(object? sender, EventArgs e)
        {

            int[] rows = gvList.GetSelectedRows();
            if (rows.Length == 0)
            {

            }
            else
            {
                ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
                (DaoKSeFInvoiceKindRules rule, DataRow dataRow) iKind = ((DaoKSeFInvoiceKindRules rule, DataRow dataRow))menuItem.Tag;
                List<int> ids = new List<int>();
                List<int> ids2 = new List<int>();

                // 0/1
                foreach (int row in rows)
                {
                    DataRow dr = gvList.GetDataRow(row);
                    int status = Convert.ToInt16(dr["INTERNALSTATUS"]);
                    if (status == 0 || status == 1)
                    {
                        ids.Add(Convert.ToInt32(dr["ID"]));
                        if (status == 0)
                        {
                            ids2.Add(Convert.ToInt32(dr["ID"]));
                        }
                    }
                }
                if (ids.Count > 0)
                {
                    if (iKind.dataRow != null)
                    {
                        if (MessageBox.Show(string.Format("Czy na pewno zmienić kod zaznaczonych faktur na \"{0}\"?", iKind.dataRow["KOD"]), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return; }
                    }
                    else
                    {
                        if (MessageBox.Show(string.Format("Czy na pewno wyznaczyć kod zaznaczonych faktur na podstawie reguł?"), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return; }
                    }
                       
                    // The form gets the kind's ID, or -1 for the rule-based item. Its dialog
                    // result is not checked, so the status prompt and the reload follow however it
                    // was closed.
                    KSeFSetInvoicesCodeForm kSeFSetInvoicesCodeForm = new KSeFSetInvoicesCodeForm(ids, iKind.dataRow != null ? Convert.ToInt32(iKind.dataRow["ID"]) : -1);
                    kSeFSetInvoicesCodeForm.ShowDialog();

                    // The follow-up prompt is only offered when at least one selected row was
                    // still at status 0. Rows already at 1 need no change.
                    if (ids2.Count > 0)
                    {
                        if (MessageBox.Show(string.Format("Czy zmienić status zaznaczonych faktur na \"Gotowe do rejestracji\"?"), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {

                            KSeFSetInvoicesStatusForm kSeFSetInvoicesStatusForm = new KSeFSetInvoicesStatusForm(ids2, 1);
                            kSeFSetInvoicesStatusForm.ShowDialog();
                        }
                    }

                    LoadList();

                }
                else
                {
                    MessageBox.Show("Nie można zmienić kodu żadnej z wybranych faktur!", "Bład", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Writes back the keys that OnShown reads, under the same Parent.Name prefix. The date is
        /// stored as yyyy-MM-dd and the statuses as a comma list such as "1,2", which the restore
        /// code splits again.
        /// </summary>
        private void ImportKSeFInvoicesCtrl_OnClose(object sender, FormClosingEventArgs args)
        {
            XtraGridConfig.Store(dgList, Parent.Name + ".ImportKSeFInvoicesCtrl.dgList");

            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.FilterGrid.Field", filterListCtrl1.Field);
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.splitContainer1.SplitterDistance", splitContainer1.SplitterDistance.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.FilterGrid.ShowArchival", filterListCtrl1.ShowArchival.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.cmbDateRange", cmbDateRange.SelectedIndex.ToString());
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.dtpDate", dtpDate.DateTime.ToString("yyyy-MM-dd"));
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.cmbDocKind", cmbDocKind.SelectedIndex.ToString());

            List<int> statys = new List<int>();
            if (cbxStatus0.Checked) statys.Add(0);
            if (cbxStatus1.Checked) statys.Add(1);
            if (cbxStatus2.Checked) statys.Add(2);
            if (cbxStatus3.Checked) statys.Add(3);
            if (cbxStatusN1.Checked) statys.Add(-1);
            LogUser.UserSettings.SetControlState(Parent.Name + ".ImportKSeFInvoicesCtrl.Statuses", string.Join(",", statys));
        }

        /// <summary>
        /// Rebuilds the grid from the current filters. The date range comes from the combo and
        /// picker as "from" and "to" strings, and the checked statuses become a list of ints. The
        /// company tax id and the document-kind index are passed along to GetInvoices. Errors are
        /// shown, and the previous data source stays bound.
        /// </summary>
        private void LoadList()
        {
            DaoKSeFImport dao = new DaoKSeFImport();
            Cursor = Cursors.WaitCursor;
            try
            {
                Dictionary<string, string> dates = FormUtils.GetDateRanges(cmbDateRange, dtpDate, false);
                List<int> statuses = new List<int>();
                if (cbxStatus0.Checked) statuses.Add(0);
                if (cbxStatus1.Checked) statuses.Add(1);
                if (cbxStatus2.Checked) statuses.Add(2);
                if (cbxStatus3.Checked) statuses.Add(3);
                if (cbxStatusN1.Checked) statuses.Add(-1);

                // The company tax id is normalized the same way as the NIPs read in
                // miImportFromXml_Click, so " 123-456 78 " becomes "12345678".
                string companyNip = Dao.GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", "");
                DataTable dt = dao.GetInvoices(null, filterListCtrl1.Field, filterListCtrl1.Keyword, dates["from"], dates["to"],  statuses, companyNip, cmbDocKind.SelectedIndex);
                // A new BindingSource replaces the whole data source on every load.
                dgList.DataSource = new BindingSource(dt, null);
                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Arrow;
                ErrorReportForm.Show(ex);
            }
        }

        /// <summary>
        /// Index 6 is the only range that uses the picked day, so the picker is enabled only for
        /// it.
        /// </summary>
        private void cmbDateRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents) return;
            if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true;
            else dtpDate.Enabled = false;
            LoadList();
        }

        private void dtpDate_EditValueChanged(object sender, EventArgs e)
        {
            if (haltEvents) return;
            LoadList();
        }

        /// <summary>
        /// Opens the KSeF download dialog and then reports its three counters. The list reloads
        /// only when something was saved: with Imported 0, Invalid 0 and Skipped 5 the grid stays
        /// as it is.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            KSeFImportInvoicesForm form = new KSeFImportInvoicesForm();
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                MessageBox.Show($"Zakończono import faktur z KSeF.\r\n\r\n- zapisano poprawnych {form.Imported},\r\n- zapisano błędnych {form.Invalid},\r\n- pominięto {form.Skipped}.", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (form.Imported > 0 || form.Invalid > 0)
                {
                    LoadList();
                }
            }
        }

        /// <summary>
        /// Ctrl+C copies only the focused cell's displayed text, already formatted, for example an
        /// amount as N2. Empty text is skipped because Clipboard.SetText throws on an empty string.
        /// </summary>
        private void gvList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                if (!string.IsNullOrEmpty(gvList.GetFocusedDisplayText()))
                    Clipboard.SetText(gvList.GetFocusedDisplayText());
                e.Handled = true;

            }
            else
            if (e.KeyCode == Keys.Enter)
            {
                // Enter is handled like a double click, so the keyboard opens the same error view
                // or preview.
                e.Handled = true;
                gvList_DoubleClick(sender, EventArgs.Empty);

            }
        }

        /// <summary>
        /// A double click on the INTERNALERROR column shows the stored error text, and only when
        /// the cell is not DBNull. On any other column it opens the preview form for the row's ID.
        /// Nothing happens when no column is focused or no data row is under focus, for example on
        /// a group row.
        /// </summary>
        private void gvList_DoubleClick(object sender, EventArgs e)
        {
            if (gvList.FocusedColumn != null && gvList.FocusedColumn.Name == "INTERNALERROR")
            {
                DataRow row = gvList.GetDataRow(gvList.FocusedRowHandle);
                if (row != null)
                {
                    if (row["INTERNALERROR"] != DBNull.Value)
                    {
                        ErrorStactraceForm errorForm = new ErrorStactraceForm(Convert.ToString(row["INTERNALERROR"]));
                        errorForm.Text = "Błąd zapisu nagłówka";
                        errorForm.ShowDialog();
                    }
                }
            }
            else if (gvList.FocusedColumn != null && gvList.FocusedColumn.Name != "INTERNALERROR")
            {
                DataRow row = gvList.GetDataRow(gvList.FocusedRowHandle);
                if (row != null)
                {
                    int id = Convert.ToInt32(row["ID"]);
                    KSeFInvoicePreviewForm previewForm = new KSeFInvoicePreviewForm(id);
                    previewForm.ShowDialog();
                } else
                {

                }
            }

        }

        private void filterListCtrl1_OnFilterExecute(object sender, EventArgs args)
        {
            LoadList();
        }

        /// <summary>
        /// Prints the grid as it is shown, including the current columns, filter and grouping.
        /// </summary>
        private void drukujToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gvList.ShowRibbonPrintPreview();
        }

        private void miChangeStatusReady_Click(object sender, EventArgs e)
        {
            ChangeStatuses(1, "Gotowe do rejestracji");
        }

        private void miChangeStatusIgnore_Click(object sender, EventArgs e)
        {
            ChangeStatuses(2, "Ingnoruj");
        }
        /// <summary>
        /// Moves the selected rows to toStatus. A row qualifies when it is at 0, or when it goes
        /// from 2 to 1 or from 1 to 2. Rows at 3 or -1, and rows already at the target, are left
        /// out. For example, with the target 1, selected rows at 0, 1 and 2 give two ids. The
        /// change itself is done by KSeFSetInvoicesStatusForm, and then the list reloads.
        /// </summary>
        private void ChangeStatuses(int toStatus, string statusName)
        {

            int[] rows = gvList.GetSelectedRows();
            if (rows.Length == 0)
            {
            }
            else
            {
                List<int> ids = new List<int>();
                foreach (int row in rows)
                {
                    DataRow dr = gvList.GetDataRow(row);
                    int status = Convert.ToInt16(dr["INTERNALSTATUS"]);
                    if (status == 0 || (status == 2 && toStatus == 1) || (status == 1 && toStatus == 2))
                    {
                        ids.Add(Convert.ToInt32(dr["ID"]));
                    }
                }
                if (ids.Count > 0)
                {
                    if (MessageBox.Show(string.Format("Czy na pewno zmienić status zaznaczonych faktur na \"{0}\"?", statusName), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return; }
                    KSeFSetInvoicesStatusForm kSeFSetInvoicesStatusForm = new KSeFSetInvoicesStatusForm(ids, toStatus);
                    kSeFSetInvoicesStatusForm.ShowDialog();
                    LoadList();
                }
                else
                {
                    MessageBox.Show("Nie można zmienić statusu żadnej z wybranych faktur!", "Bład", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Runs each time the grid menu opens, so the enabled states follow the current selection.
        /// Row actions need a selection, and data-changing actions also need canEdit. The menu is
        /// never cancelled.
        /// </summary>
        private void cmsImport_Opening(object sender, CancelEventArgs e)
        {
            bool selected = gvList.SelectedRowsCount > 0;

            miChangeStatus.Enabled = selected && canEdit;
            miSetDocumentCode.Enabled = selected && canEdit;
            miHtmlPrew.Enabled = selected;
            miExportAsXml.Enabled = selected;
            miImportFromXml.Enabled = canEdit;
            miDelete.Enabled = selected && canEdit;
            miDownloadFromKSeF.Enabled = canEdit;
            miVerifyRegistered.Enabled = canEdit;
            miRegisterSelectedInRaksSQL.Enabled = selected && canEdit;
        }

        /// <summary>
        /// Resets the date range, document kind and status checkboxes with haltEvents set, then
        /// reloads once. The keyword filter and the picker's date value are kept.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            haltEvents = true;
            cmbDateRange.SelectedIndex = 0;
            cmbDocKind.SelectedIndex = 0;
            dtpDate.Enabled = false;
            cbxStatus0.Checked = false;
            cbxStatus1.Checked = false;
            cbxStatus2.Checked = false;
            cbxStatus3.Checked = false;
            cbxStatusN1.Checked = false;
            haltEvents = false;
            LoadList();
        }

        private void cbxStatus_CheckedChanged(object sender, EventArgs e)
        {
            if (haltEvents) return;
            LoadList();
        }

        private void cmbDocKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents) return;
            LoadList();
        }

        /// <summary>
        /// Shows the focused invoice as HTML. The stored XML bytes go to a GUID-named temp file,
        /// and fa3.xsl from the KSeFSchema folder next to the executable is applied. The result
        /// goes to a second temp file, which the shell opens with the default HTML handler. Both
        /// paths are added to TemporaryFiles. When no XML is stored, a message is shown and nothing
        /// is written.
        /// </summary>
        private void miHtmlPrew_Click(object sender, EventArgs e)
        {
            DataRow row = gvList.GetDataRow(gvList.FocusedRowHandle);
            if (row != null)
            {
                int id = Convert.ToInt32(row["ID"]);

                Cursor.Current = Cursors.WaitCursor;

                DaoKSeFImport dao = new DaoKSeFImport();
                try
                {
                    try
                    {
                        byte[] xmlData = dao.GetInvoiceXml(null, id);
                        if (xmlData == null)
                        {
                            Cursor.Current = Cursors.Default;
                            MessageBox.Show("Brak danych faktury!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        string tmp1path = Path.Combine(Path.GetTempPath(), $"FA_{Guid.NewGuid()}.xml");
                        File.WriteAllBytes(tmp1path, xmlData);
                        TemporaryFiles.Files.Add(tmp1path, tmp1path);

                        var xslPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSeFSchema", "fa3.xsl");

                        var settings = new XsltSettings();
                        // Lets the stylesheet call document(). Those calls are resolved through
                        // the XmlUrlResolver given to Load and Transform.
                        settings.EnableDocumentFunction = true;

                        var resolver = new XmlUrlResolver();

                        XslCompiledTransform transform = new XslCompiledTransform();
                        transform.Load(xslPath, settings, new XmlUrlResolver());

                        // The output settings are cloned from the compiled stylesheet so that its
                        // own xsl:output options are used.
                        XmlWriterSettings outputSettings = transform.OutputSettings.Clone();
                        outputSettings.CloseOutput = true;

                        using (var sw = new StringWriter())
                        {
                            using (var writer = XmlWriter.Create(sw, outputSettings))
                            {
                                // The input reader gets a null resolver, so the invoice XML is
                                // read without fetching any external resources.
                                var readerSettings = new XmlReaderSettings
                                {
                                    XmlResolver = null
                                };

                                using (var reader = XmlReader.Create(tmp1path, readerSettings))
                                {
                                    transform.Transform(reader, null, writer, resolver);
                                }

                                // tmp1path now points to the HTML file, which is the one opened
                                // below. The XML path was already recorded in TemporaryFiles.
                                tmp1path = Path.Combine(Path.GetTempPath(), $"FA_{Guid.NewGuid()}.html");

                                File.WriteAllText(tmp1path, sw.ToString());
                                TemporaryFiles.Files.Add(tmp1path, tmp1path);
                            }
                        }

                        ProcessStartInfo psi = new ProcessStartInfo
                        {
                            FileName = tmp1path,
                            UseShellExecute = true
                        };

                        System.Diagnostics.Process.Start(psi);
                    }
                    catch (Exception ex)
                    {
                        ErrorReportForm.Show(ex);
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Starts registration of all eligible invoices through ImportAccountDocumentsCtrl, which
        /// gets LoadList as its refresh callback. The ids list is not passed here, unlike in
        /// miRegisterSelectedInRaksSQL_Click.
        /// </summary>
        private void btnRegisterInRaks_Click(object sender, EventArgs e)
        {
            ImportAccountDocumentsCtrl.ImportFile(this, LoadList, DocumentSourceType.KSeFImport);
        }

        /// <summary>
        /// Adds one invoice from an XML file. The bytes are decoded as UTF-8 and deserialized into
        /// FA3.Faktura through TrimmingXmlReader. Then the header row and the raw bytes are
        /// inserted in one transaction. The transaction starts only after parsing, so a malformed
        /// file fails with nothing to roll back. The dao opens its own company connection, and
        /// finally closes it on every path.
        /// </summary>
        private void miImportFromXml_Click(object sender, EventArgs e)
        {
            DaoKSeFImport dao = new DaoKSeFImport();
            FbTransaction tra = null;
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Pliki XML|*.xml";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    dao.Open("company|" + Connection.CompanyName);

                    byte[] xmlData = File.ReadAllBytes(dlg.FileName);

                    string xml = Encoding.UTF8.GetString(xmlData);
                    XmlSerializer serializer = new XmlSerializer(typeof(ExternalAccountancy.Dao.FA3.Faktura));
                    using (var reader = new TrimmingXmlReader(new StringReader(xml)))
                    {
                        ExternalAccountancy.Dao.FA3.Faktura faktura = (ExternalAccountancy.Dao.FA3.Faktura)serializer.Deserialize(reader);

                        tra = dao.BeginWritableTransaction();

                        // fileDate comes from P_1, while issue, invoicing and acquisition dates
                        // all take DataWytworzeniaFa from the header.
                        DateTime? fileDate = faktura.Fa.P_1.Value;
                        DateTime? issueDate = faktura.Naglowek.DataWytworzeniaFa.Value;
                        DateTime? invoicingDate = faktura.Naglowek.DataWytworzeniaFa.Value;
                        DateTime? acquisitionDate = faktura.Naglowek.DataWytworzeniaFa.Value;
                        // The KSeF number is the file name without its extension, so "abc.xml" is
                        // stored with the number "abc".
                        string ksefNumber = Path.GetFileNameWithoutExtension(dlg.FileName);
                        string invoiceNumber = faktura.Fa.P_2.Value;
                        string sellerNip = faktura.Podmiot1.DaneIdentyfikacyjne.NIP.Trim().Replace(" ", "").Replace("-", "");
                        string sellerName = faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value;
                        string? buyerIdentifierType = "";
                        string? buyerIdentifierValue = "";
                        // The first matching case sets the buyer identifier. BrakID gives "None"
                        // with an empty value. NIP gives "Nip" with the number stripped of spaces
                        // and dashes. NrID gives "Other" and NrVatUE gives "VatUE". When none
                        // matches, both type and value stay empty strings.
                        if (faktura.Podmiot2.DaneIdentyfikacyjne.BrakIDSpecified)
                        {
                            buyerIdentifierType = "None";
                        }
                        else if (faktura.Podmiot2.DaneIdentyfikacyjne.NIPSpecified)
                        {
                            buyerIdentifierType = "Nip";
                            buyerIdentifierValue = faktura.Podmiot2.DaneIdentyfikacyjne.NIP.Trim().Replace(" ", "").Replace("-", "");
                        }
                        else if (!string.IsNullOrEmpty(faktura.Podmiot2.DaneIdentyfikacyjne.NrID))
                        {
                            buyerIdentifierType = "Other";
                            buyerIdentifierValue = faktura.Podmiot2.DaneIdentyfikacyjne.NrID;
                        }
                        else if (faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE != null && !string.IsNullOrEmpty(faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE.Value))
                        {
                            buyerIdentifierType = "VatUE";
                            buyerIdentifierValue = faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE.Value;
                        }
                        else if (faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE != null && !string.IsNullOrEmpty(faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE.Value))
                        {
                            buyerIdentifierType = "VatUE";
                            buyerIdentifierValue = string.Format("{0}{1}", faktura.Podmiot2.DaneIdentyfikacyjne.KodUE.HasValue ? faktura.Podmiot2.DaneIdentyfikacyjne.KodUE.ToString() : "", faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE.Value);
                        }

                        string buyerName = faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value;

                        // The P_13 fields are the net amounts per rate: their sum, kept in vatAmount,
                        // is stored as net, and gross minus that sum, kept in netAmount, is stored as
                        // VAT (the call below passes vatAmount as net and netAmount as VAT). Example:
                        // P_15 = 123.00 and only P_13_1 = 100.00 store net 100.00 and VAT 23.00. With
                        // P_15 absent, gross is 0 and VAT comes out as minus the net.
                        decimal vatAmount = 0;
                        if (faktura.Fa.P_13_1 != null) vatAmount += faktura.Fa.P_13_1.Value;
                        if (faktura.Fa.P_13_2 != null) vatAmount += faktura.Fa.P_13_2.Value;
                        if (faktura.Fa.P_13_3 != null) vatAmount += faktura.Fa.P_13_3.Value;
                        if (faktura.Fa.P_13_4 != null) vatAmount += faktura.Fa.P_13_4.Value;
                        if (faktura.Fa.P_13_5 != null) vatAmount += faktura.Fa.P_13_5.Value;
                        if (faktura.Fa.P_13_6_1 != null) vatAmount += faktura.Fa.P_13_6_1.Value;
                        if (faktura.Fa.P_13_6_2 != null) vatAmount += faktura.Fa.P_13_6_2.Value;
                        if (faktura.Fa.P_13_6_3 != null) vatAmount += faktura.Fa.P_13_6_3.Value;
                        if (faktura.Fa.P_13_7 != null) vatAmount += faktura.Fa.P_13_7.Value;
                        if (faktura.Fa.P_13_8 != null) vatAmount += faktura.Fa.P_13_8.Value;
                        if (faktura.Fa.P_13_9 != null) vatAmount += faktura.Fa.P_13_9.Value;
                        if (faktura.Fa.P_13_10 != null) vatAmount += faktura.Fa.P_13_10.Value;
                        if (faktura.Fa.P_13_11 != null) vatAmount += faktura.Fa.P_13_11.Value;

                        decimal grossAmount = faktura.Fa.P_15 != null ? faktura.Fa.P_15.Value : 0;
                        decimal netAmount = grossAmount - vatAmount;
                        string currency = faktura.Fa.KodWaluty.ToString();
                        string? invoicingMode = "None";
                        // The enum name is recased: its first letter is kept in upper case and the
                        // rest is lowered, so a name written as ABC becomes "Abc".
                        string invoiceType = char.ToUpper(faktura.Fa.RodzajFaktury.ToString()[0]) + faktura.Fa.RodzajFaktury.ToString().ToLower().Substring(1);
                        string? formCodeSystemCode = faktura.Naglowek.KodFormularza.kodSystemowy;
                        string formCodeSchemaVersion = faktura.Naglowek.KodFormularza.wersjaSchemy;
                        string formCodeValue = faktura.Naglowek.KodFormularza.Value.ToString();
                        bool isSelfInvoicing = false;
                        bool hasAttachment = false;
                        string invoiceHash = "";
                        // A file import enters with status 0, the same status the first filter
                        // checkbox selects, so it can get a code and be made ready like downloaded
                        // invoices.
                        int internalStatus = 0;
                        DateTime internalStatusDate = DateTime.Now;
                        string internalStatusUser = LogUser.Name;
                        int internalError = -1;

                        int invoiceId = dao.InsertInvoiceHeader(tra, fileDate, issueDate,
                                invoicingDate, acquisitionDate, ksefNumber,
                                invoiceNumber, sellerNip, sellerName, buyerIdentifierType,
                                buyerIdentifierValue, buyerName, vatAmount, grossAmount,
                                netAmount, currency, invoicingMode, invoiceType,
                                formCodeSystemCode, formCodeSchemaVersion, formCodeValue,
                                isSelfInvoicing, hasAttachment, invoiceHash, internalStatus, internalStatusDate, LogUser.Name, internalError);

                        dao.InsertInvoiceData(tra, invoiceId, xmlData);

                        // Header and data are committed together, so a failure in
                        // InsertInvoiceData leaves no header without its XML.
                        tra.Commit();

                        LoadList();
                    }
                }
            }
            catch (Exception ex)
            {
                // tra is null when the failure came before BeginWritableTransaction, for example a
                // bad file or a deserialization error. Then there is nothing to roll back.
                if (tra != null)
                {
                    tra.Rollback();
                }
                ErrorReportForm.Show(ex);
            }
            finally
            {
                dao.Close();
            }
        }

        /// <summary>
        /// Saves the focused invoice's stored XML bytes unchanged. The default file name is its
        /// KSeF number plus .xml, which miImportFromXml_Click turns back into the KSeF number.
        /// </summary>
        private void miExportAsXml_Click(object sender, EventArgs e)
        {
            DataRow row = gvList.GetDataRow(gvList.FocusedRowHandle);
            if (row != null)
            {
                int id = Convert.ToInt32(row["ID"]);

                Cursor.Current = Cursors.WaitCursor;

                DaoKSeFImport dao = new DaoKSeFImport();
                try
                {
                    try
                    {
                        byte[] xmlData = dao.GetInvoiceXml(null, id);
                        if (xmlData == null)
                        {
                            Cursor.Current = Cursors.Default;
                            MessageBox.Show("Brak danych faktury!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.Filter = "Pliki XML|*.xml";
                        dlg.FileName = string.Format("{0}.xml", row["KSEFNUMBER"]);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            File.WriteAllBytes(dlg.FileName, xmlData);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorReportForm.Show(ex);
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Deletes the selected invoices. Rows at status 3 are left out first. Each remaining id is
        /// then checked by CanDeleteInvoice inside the same transaction and skipped if refused. All
        /// deletions commit together, and an exception rolls all of them back. For example, four
        /// selected rows with one at status 3 and one refused give two deletions.
        /// </summary>
        private void miDelete_Click(object sender, EventArgs e)
        {

            int[] rows = gvList.GetSelectedRows();
            if (rows.Length == 0)
            {
            }
            else
            {
                List<int> ids = new List<int>();
                foreach (int row in rows)
                {
                    DataRow dr = gvList.GetDataRow(row);
                    int status = Convert.ToInt16(dr["INTERNALSTATUS"]);
                    if (status != 3)
                    {
                        ids.Add(Convert.ToInt32(dr["ID"]));
                    }
                }
                if (ids.Count > 0)
                {
                    if (MessageBox.Show(string.Format("Czy na pewno usunąć zaznaczone faktury?"), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return; }
                    int deleted = 0;
                    DaoKSeFImport dao = new DaoKSeFImport();
                    FbTransaction tra = null;
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        dao.Open("company|" + Connection.CompanyName);
                        tra = dao.BeginWritableTransaction();

                        foreach (int id in ids)
                        {
                            if (!dao.CanDeleteInvoice(tra, id)) 
                                continue;

                            dao.DeleteInvoice(tra, id);
                            deleted++;
                        }
                        tra.Commit();
                        Cursor = Cursors.Default;
                    }
                    catch (Exception ex)
                    {
                        if (tra != null)
                        {
                            tra.Rollback();
                        }
                        Cursor = Cursors.Default;
                        ErrorReportForm.Show(ex);
                    }
                    finally
                    {
                        dao.Close();
                        Cursor = Cursors.Default;
                    }
                    // The count decides between a reload and the message that nothing could be
                    // deleted.
                    if (deleted > 0)
                    {
                        LoadList();
                    }
                    else
                    {
                        MessageBox.Show("Nie można usunąć żadnej z wybranych faktur!", "Bład", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Nie można usunąć żadnej z wybranych faktur!", "Bład", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Finds invoices marked as registered that have no accounting documents, and after
        /// confirmation resets each of them to ready for registration, stamped with the current
        /// time and user. All updates run in one transaction that is committed once. Both the No
        /// answer and the empty result roll back and return; finally still closes the dao.
        /// </summary>
        private void miVerifyRegistered_Click(object sender, EventArgs e)
        {
            DaoKSeFImport dao = new DaoKSeFImport();
            FbTransaction tra = null;
            bool refreshGrid = false;
            try
            {
                Cursor = Cursors.WaitCursor;

                dao.Open("company|" + Connection.CompanyName);
                tra = dao.BeginWritableTransaction();
                
                DataTable dt = dao.GetNoneRegisteredInvoicesMarkedAsRegistered(tra);
                if (dt.Rows.Count > 0)
                {
                    Cursor = Cursors.Default;
                    // The question is asked while the transaction is open, so the query result and
                    // the updates run in the same transaction.
                    if (MessageBox.Show(string.Format("Znaleziono {0} faktur oznaczonych jako zarejestowane bez istniejących dokumentów księgowych\t\nCzy oznaczyć je jako \"Gotowe do rejestracji\"?", dt.Rows.Count), "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        tra.Rollback();
                        return;
                    }

                    Cursor = Cursors.WaitCursor;

                    foreach (DataRow row in dt.Rows)
                    {
                        dao.SetInvoiceHeaderStatusAsReadyForRegister(tra, Convert.ToInt32(row["ID"]), DateTime.Now, LogUser.Name); 
                    }

                    tra.Commit();
                    refreshGrid = true;

                    Cursor = Cursors.Default;
                }
                else
                {
                    tra.Rollback();
                    Cursor = Cursors.Default;

                    MessageBox.Show("Nie znaleziono faktur oznaczonych jako zarejestowane bez istniejących dokumentów księgowych!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            catch (Exception ex)
            {
                if (tra != null)
                {
                    tra.Rollback();
                }
                Cursor = Cursors.Default;
                ErrorReportForm.Show(ex);
            }
            finally
            {
                dao.Close();
                Cursor = Cursors.Default;
            }

            // The reload happens after finally, so the dao is already closed when LoadList opens
            // its own.
            if (refreshGrid)
            {
                LoadList();
                
            }
        }

        /// <summary>
        /// The clicked preset becomes defaultText, so the dialog opens with the preset instead of
        /// the current comment and can still be edited before saving.
        /// </summary>
        private void cmsComments_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            SetInvoiceComment(e.ClickedItem.Text);
        }

        /// <summary>
        /// Registers only the selected rows at status 1, passing their ids to the same ImportFile
        /// call that btnRegisterInRaks_Click makes without ids. When no selected row is at status
        /// 1, an error message is shown instead.
        /// </summary>
        private void miRegisterSelectedInRaksSQL_Click(object sender, EventArgs e)
        {
            List<int> ids = new List<int>();
            int[] rows = gvList.GetSelectedRows();
            foreach (int row in rows)
            {
                DataRow dr = gvList.GetDataRow(row);
                int iStatus = Convert.ToInt32(dr["INTERNALSTATUS"]);
                if (iStatus == 1)
                {
                    ids.Add(Convert.ToInt32(dr["ID"]));
                }
            }
            if (ids.Count == 0)
            { 
                MessageBox.Show("Zaznacz przynajmniej jeden dokument z statusem \"Gotowe do rejestracji\"!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            else ImportAccountDocumentsCtrl.ImportFile(this, LoadList, DocumentSourceType.KSeFImport, ids);
        }
    }
}
