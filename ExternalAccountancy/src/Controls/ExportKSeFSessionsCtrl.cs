/*
 * Lists KSeF export sessions in a grid, filtered by a creation-date range, a keyword from the
 * filter control and an option to hide fully realized sessions; every filter change funnels into
 * LoadList, which queries DaoKSeFExport.GetSessions and rebinds the grid. When the control is
 * shown it restores saved layout and filter state, reads a global auto-check setting and then
 * loads once. When it closes it writes the same state back under the same keys. Menu items,
 * buttons and keys open dialogs to send invoices, create, edit or delete a session, and reload the
 * list afterwards. The haltEvents flag, shared by several handlers, stops programmatic control
 * changes from each triggering a reload.
 */
using DevExpress.Utils.Internal;
using DevExpress.XtraGrid.Views.Grid;
using ExternalAccountancy.Dao;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ExternalAccountancy.Controls
{
    public partial class ExportKSeFSessionsCtrl : BaseControl
    {
        /// <summary>
        /// While true, the date-range and date-picker handlers return without reloading. OnShown
        /// and btnClear_Click set it around batches of programmatic changes and then load once.
        /// cbxHideRealized_CheckedChanged does not read it.
        /// </summary>
        private bool haltEvents = false;
        /// <summary>
        /// Set from the global setting ACC_KSEF_AUTO_CHECK_SESSION_STATUS. In miUploadToKSeF_Click
        /// it decides whether the status form opens straight away with 1000, or only after a yes/no
        /// prompt with 0.
        /// </summary>
        private bool autoCheckStatus = false;

        public ExportKSeFSessionsCtrl()
        {
            InitializeComponent();
        }

        private void ExportKSeFSessionsCtrl_OnShown(object sender, EventArgs args)
        {
            // Skips the Parent.Name lookups and database calls when the control is hosted in the
            // designer.
            if (DesignMode) return;

            // Suppresses the reloads that the date-range and date-picker handlers would start
            // while saved state is applied below.
            haltEvents = true;

            gvList.Focus();

            dtpDate.DateTime = DateTime.Now;
            // The picker is enabled only when index 6 ("Wybrany dzień") is selected; it defaults
            // to today.
            dtpDate.Enabled = false;

            filterListCtrl1.AddFilterKey("INVOICE_KSEF_NO", "Numer KSeF faktury (zawiera)", true);
            filterListCtrl1.AddFilterKey("INVOICE_DOC_NO", "Numer faktury (równy)", false);
            filterListCtrl1.AddFilterKey("S.NUMER_REF", "Numer referencyjny (zawiera)", false);
            filterListCtrl1.AddFilterKey("S.KOMENTARZ", "Komentarz (zawiera)", false);

            // Every state key is prefixed with Parent.Name, so the same control under different
            // parents keeps separate settings. OnClose writes the identical keys.
            Utils.XtraGridConfig.Load(dgList, Parent.Name + ".ExportKSeFSessionsCtrl.dgList");

            int num = -1;
            var str = "";

            //filter field
            str = Utils.LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ExportKSeFSessionsCtrl.FilterGrid.Field");
            if (str != "")
                filterListCtrl1.Field = str;

            //splitter
            num = Utils.LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ExportKSeFSessionsCtrl.splitContainer1.SplitterDistance");
            // A value of zero or less, including an unset one, keeps the designer width of 285.
            if (num > 0)
                splitContainer1.SplitterDistance = num;

            //date range
            num = Convert.ToInt32(Utils.LogUser.UserSettings.GetControlStateAsInt(Parent.Name + ".ExportKSeFSessionsCtrl.cmbDateRange"));
            // Index 0 ("[Wszystkie]") and an unset value both take the else branch. For example, a
            // stored 6 selects "Wybrany dzień" and enables the picker.
            if (num > 0)
            {
                cmbDateRange.SelectedIndex = num;
                if (cmbDateRange.SelectedIndex == 6)
                    dtpDate.Enabled = true;
            }
            else
            {
                cmbDateRange.SelectedIndex = 0;
                dtpDate.Enabled = false;
            }
            // The string was written by OnClose as yyyy-MM-dd; Convert.ToDateTime parses it with
            // the current culture.
            str = Utils.LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ExportKSeFSessionsCtrl.dtpDate");
            if (str != "")
                dtpDate.DateTime = Convert.ToDateTime(str);

            //cbxHideRealized
            str = Utils.LogUser.UserSettings.GetControlStateAsString(Parent.Name + ".ExportKSeFSessionsCtrl.cbxHideRealized");
            if (str != "")
                cbxHideRealized.Checked = Convert.ToBoolean(str);

            // build filter list
            filterListCtrl1.Build(false);

            // Cleared before the settings query so later user changes reload normally.
            haltEvents = false;

            // setting: check session status automatically
            var db = new DaoGlobalSettings();
            // A failure here is reported but does not stop the list from loading; autoCheckStatus
            // then stays false.
            try
            {
                string s = db.GetSettingItemDb(null, "ACC_KSEF_AUTO_CHECK_SESSION_STATUS");
                if (s != null && s != "")
                    autoCheckStatus = Convert.ToBoolean(s);
            }
            catch (Exception ex)
            {
                Forms.ErrorReportForm.Show(ex);
            }

            // Processes pending window messages so the control finishes painting before the
            // blocking query runs.
            Application.DoEvents();
            LoadList();
        }

        private void ExportKSeFSessionsCtrl_OnClose(object sender, FormClosingEventArgs args)
        {
            Utils.XtraGridConfig.Store(dgList, Parent.Name + ".ExportKSeFSessionsCtrl.dgList");
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.FilterGrid.Field", filterListCtrl1.Field);
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.splitContainer1.SplitterDistance", splitContainer1.SplitterDistance.ToString());
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.FilterGrid.ShowArchival", filterListCtrl1.ShowArchival.ToString());
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.cmbDateRange", cmbDateRange.SelectedIndex.ToString());
            // Only the date part is saved, so the restored picker value starts at midnight.
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.dtpDate", dtpDate.DateTime.ToString("yyyy-MM-dd"));
            Utils.LogUser.UserSettings.SetControlState(Parent.Name + ".ExportKSeFSessionsCtrl.cbxHideRealized", cbxHideRealized.Checked.ToString());
        }

        /// <summary>
        /// GetDateRanges turns the combo index and picker value into a dictionary whose "from" and
        /// "to" entries bound the query. Each call replaces the grid's data source with a new
        /// BindingSource. The cursor is reset on both the success and error paths.
        /// </summary>
        private void LoadList()
        {
            DaoKSeFExport db = new DaoKSeFExport();

            Cursor = Cursors.WaitCursor;
            try
            {
                Dictionary<string, string> dates = Utils.FormUtils.GetDateRanges(cmbDateRange, dtpDate);
                DataTable dt = db.GetSessions(null, filterListCtrl1.Field, filterListCtrl1.Keyword, dates["from"], dates["to"], cbxHideRealized.Checked);

                dgList.DataSource = new BindingSource(dt, null);

                Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Arrow;
                Forms.ErrorReportForm.Show(ex);
            }
        }

        private void cmbDateRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            // Enabling the picker does not reload by itself; its own EditValueChanged handler
            // reloads when the date changes.
            if (cmbDateRange.SelectedIndex == 6)
                dtpDate.Enabled = true;
            else
                dtpDate.Enabled = false;
            LoadList();
        }

        private void dtpDate_EditValueChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }

        /// <summary>
        /// Also wired to btnImport. The flow is: pick invoices, then send them in
        /// KSeFExportInvoicesForm, then optionally check status, then open the session form, then
        /// reload. Cancelling the first dialog does nothing at all.
        /// </summary>
        private void miUploadToKSeF_Click(object sender, EventArgs e)
        {
            Forms.KSeFInvoicesToExportForm form = new Forms.KSeFInvoicesToExportForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                // create new export session and send the selected invoices to KSeF
                var frm = new Forms.KSeFExportInvoicesForm(form.SelectedRows);
                if (frm.ShowDialog() == DialogResult.OK ) 
                {
                    if (frm.SessionId != -1)
                    {
                        if (! autoCheckStatus)
                        {
                            if (MessageBox.Show("Czy pobrać status sesji KSeF?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Forms.KSeFSessionStatusesForm formStatus = new Forms.KSeFSessionStatusesForm(frm.SessionId, 0);
                                formStatus.ShowDialog();
                            }
                        }
                        else
                        {
                            Forms.KSeFSessionStatusesForm formStatus = new Forms.KSeFSessionStatusesForm(frm.SessionId, 
                                1000);
                            formStatus.ShowDialog();
                        }
                    }
                }
                
                // Checked outside the OK branch, so the session form opens for any session id the
                // export form produced, whatever its dialog result was.
                if (frm.SessionId != -1)
                {
                    Forms.KSeFExportSessionForm formSession = new Forms.KSeFExportSessionForm(frm.SessionId, Dao.GlobalSettings.CompanyTaxid, false);
                    formSession.ShowDialog();
                }

                // Reloads after the first dialog is confirmed, even if no session was created.
                LoadList();
            }
        }

        private void gvList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                // If the focused cell has no text, nothing is copied, but the key is still marked
                // handled.
                if (!string.IsNullOrEmpty(gvList.GetFocusedDisplayText()))
                    Clipboard.SetText(gvList.GetFocusedDisplayText());
                e.Handled = true;
            }
        }

        private void gvList_DoubleClick(object sender, EventArgs e)
        {
            int id = Utils.FormUtils.GetSelectedRowID(gvList);

            // A non-positive id, for example when no row is selected, does nothing. The list
            // reloads only when the session form returns OK.
            if (id > 0)
            {
                Forms.KSeFExportSessionForm form = new Forms.KSeFExportSessionForm(id, Dao.GlobalSettings.CompanyTaxid, false);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    LoadList();
                }
            }
        }

        private void filterListCtrl1_OnFilterExecute(object sender, EventArgs args)
        {
            LoadList();
        }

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

        private void ChangeStatuses(int toStatus, string statusName)
        {
        }

        private void cmsImport_Opening(object sender, CancelEventArgs e)
        {
            // Only Edit and Delete depend on a selection; the upload, create and print items stay
            // enabled.
            bool enabled = (gvList.SelectedRowsCount > 0);
            miEdit.Enabled = enabled;
            miDelete.Enabled = enabled;
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            haltEvents = true;
            // Only the combo and checkbox are reset; the keyword filter and picker date keep their
            // values.
            cmbDateRange.SelectedIndex = 0;
            dtpDate.Enabled = false;
            cbxHideRealized.Checked = false;
            haltEvents = false;
            LoadList();
        }

        private void miEdit_Click(object sender, EventArgs e)
        {
            // Edit reuses the double-click path on the selected row.
            gvList_DoubleClick(sender, EventArgs.Empty);
        }

        private void miDelete_Click(object sender, EventArgs e)
        {
            int id = Utils.FormUtils.GetSelectedRowID(gvList);

            if (id > 0)
            {
                // After a failed delete the error text is shown and the list is not reloaded.
                if (MessageBox.Show("Czy na pewno usunąć wybraną sesję?", "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Cursor = Cursors.WaitCursor;
                    DaoKSeFExport db = new DaoKSeFExport();
                    try
                    {
                        db.DeleteSession(null, id);
                        Cursor = Cursors.Default;
                        LoadList();
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void dgList_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the selected session like a double-click. Ctrl+C, unlike gvList_KeyDown,
            // shows an error when there is nothing to copy.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                gvList_DoubleClick(sender, EventArgs.Empty);
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
                if (! string.IsNullOrEmpty(gvList.GetFocusedDisplayText())) {
                    Clipboard.SetText(gvList.GetFocusedDisplayText());
                }
                else
                {
                    MessageBox.Show("Brak danych do skopiowania!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                e.Handled = true;
            }
        }

        private void miCreateSession_Click(object sender, EventArgs e)
        {
            DaoKSeFExport db = new DaoKSeFExport();
            try
            {
                // The session row is inserted before the form opens, with the user name and a time
                // twelve hours ahead. The list reloads only on OK, and the id is passed with true,
                // whereas the other callers pass false.
                int id = db.InsertSession(null, 2, String.Empty, 0, DateTime.Now.AddHours(12), Utils.LogUser.Name);
                Forms.KSeFExportSessionForm formSession = new Forms.KSeFExportSessionForm(id, Dao.GlobalSettings.CompanyTaxid, true);
                if (formSession.ShowDialog() == DialogResult.OK)
                {
                    LoadList();
                }
            }
            catch(Exception ex)
            {
                Forms.ErrorReportForm.Show(ex);
            }

        }

        private void cbxHideRealized_CheckedChanged(object sender, EventArgs e)
        {
            // Reloads on every check change, even while haltEvents is set, so restoring or
            // clearing this box also loads the list.
            LoadList();
        }
    }
}
