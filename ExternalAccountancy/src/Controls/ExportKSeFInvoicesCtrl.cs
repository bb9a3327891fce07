/*
 * Shows sales invoices for KSeF export in a grid, filtered by issue-date range, document kind,
 * storage, creating operator, five status checkboxes and a keyword filter. On show,
 * ExportKSeFInvoicesCtrl_OnShown restores saved filter state from user settings under keys
 * prefixed with context + Parent.Name, fills the storage and operator combos from DaoDictionary,
 * then loads the grid once; ExportKSeFInvoicesCtrl_OnClose writes the same keys back. Every
 * filter-change handler calls LoadList, which gathers all current filter values and rebinds the
 * grid from DaoKSeFExport.GetInvoices. The haltEvents flag suppresses those reloads while several
 * controls are set in code. In select mode, a double-click or Enter raises OnSelect, and callers
 * read SelectedRows.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

namespace ExternalAccountancy.Controls
{
    public partial class ExportKSeFInvoicesCtrl : BaseControl
    {
        /// <summary>
        /// While true, the filter-change handlers return at once. This stops OnShown and
        /// btnClear_Click from triggering one LoadList per control they change; both set it back to
        /// false and then load the grid once.
        /// </summary>
        private bool haltEvents = false;

        #region Public fields

        /// <summary>
        /// When Context equals this value, statuses 110, 111 and 100 are forced on, all five status
        /// boxes are locked, statuses are neither saved nor cleared, and GetInvoices receives true
        /// as its last argument.
        /// </summary>
        public static string SelectToExportContext = "SelectToExport";
        public delegate void OnSelectDelegate(object sender, EventArgs args);

        /// <summary>
        /// Passes no row data; subscribers read SelectedRows or the grid themselves.
        /// </summary>
        public event OnSelectDelegate OnSelect;

        /// <summary>
        /// Builds a new list on every read, in the order gvList.GetSelectedRows returns the
        /// handles, so changing the list does not change the grid selection.
        /// </summary>
        public List<DataRow> SelectedRows
        {
            get
            {
                List<DataRow> result = new List<DataRow>();

                int[] rowHandlers = gvList.GetSelectedRows();

                foreach (int rowHandle in rowHandlers)
                {
                    result.Add(gvList.GetDataRow(rowHandle));
                }

                return result;
            }
        }

        /// <summary>
        /// Prefixed to every settings key, so the same control hosted in different contexts keeps
        /// separate saved filters and layout.
        /// </summary>
        private string context = "";

        /// <summary>
        /// Hidden from designer serialization, so it must be set in code before the control is
        /// shown, because OnShown reads it to build the settings keys.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

        public string Context
        {
            get { return context; }
            set { context = value; }
        }

        private bool selectMode = false;

        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectMode
        {
            get { return selectMode; }
            set { selectMode = value; }
        }

        public void SetFocusOnGrid()
        {
            gvList.Focus();
        }

        #endregion

        public ExportKSeFInvoicesCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the control is shown; it needs Parent to be set, because Parent.Name is part
        /// of every settings key.
        /// </summary>
        private void ExportKSeFInvoicesCtrl_OnShown(object sender, EventArgs args)
        {
            if (DesignMode)
                return;

            // Set before any control is touched, because assigning SelectedIndex or Checked below
            // would otherwise fire the handlers and reload the list repeatedly.
            haltEvents = true;

            gvList.Focus();
            dtpDate.DateTime = DateTime.Now;
            dtpDate.Enabled = false;


            filterListCtrl1.AddFilterKey("K.NR_KSEF", "Numer KSeF", true);

            filterListCtrl1.AddFilterKey("[T].NUMER", "Numer dokumentu", false);
            filterListCtrl1.AddFilterKey("[T].NIP_PLATNIKA", "Nip nabywcy", false);
            filterListCtrl1.AddFilterKey("[T].NAZWA_SKROCONA_PLATNIKA", "Nazwa skrócona nabywcy", false);

            // The key must match the one in OnClose exactly, or the stored layout is never found.
            XtraGridConfig.Load(dgList, context + Parent.Name + ".ExportKSeFInvoicesCtrl.dgList");

            int tmpInt = -1;
            string tmpString = "";

            tmpString = LogUser.UserSettings.GetControlStateAsString(context + Parent.Name + ".ExportKSeFInvoicesCtrl.FilterGrid.Field");
            if (tmpString != "") filterListCtrl1.Field = tmpString;

            // Only positive values are applied; 0 or less keeps the designer distance of 285.
            tmpInt = LogUser.UserSettings.GetControlStateAsInt(context + Parent.Name + ".ExportKSeFInvoicesCtrl.splitContainer1.SplitterDistance");
            if (tmpInt > 0) splitContainer1.SplitterDistance = tmpInt;

            // Index 0 is the "[Wszystkie]" item, so 0 or less selects it. Index 6, "Wybrany
            // dzień", is the only range that uses dtpDate, so the picker is enabled only for it: a
            // saved value of "6" selects that item and enables dtpDate.
            tmpInt = LogUser.UserSettings.GetControlStateAsInt(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbDateRange");
            if (tmpInt > 0)
            {
                cmbDateRange.SelectedIndex = tmpInt;
                if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true;
            }
            else
            {
                cmbDateRange.SelectedIndex = 0;
                dtpDate.Enabled = false;
            }

            // OnClose stores this as yyyy-MM-dd; when present, it replaces the DateTime.Now set
            // above.
            tmpString = LogUser.UserSettings.GetControlStateAsString(context + Parent.Name + ".ExportKSeFInvoicesCtrl.dtpDate");
            if (tmpString != "") dtpDate.DateTime = Convert.ToDateTime(tmpString);

            if (context == SelectToExportContext)
            {
                cbxStatus0.Checked = true;
                cbxStatus1.Checked = true;
                cbxStatus2.Checked = true;
                cbxStatus0.Enabled = false;
                cbxStatus1.Enabled = false;
                cbxStatus2.Enabled = false;
                cbxStatus3.Enabled = false;
                cbxStatus4.Enabled = false;
            }
            else
            {
                // Stored as comma-separated codes equal to each checkbox's Tag. For example,
                // "110,1" checks cbxStatus0 and cbxStatus3 and unchecks the rest; an empty string
                // leaves the designer defaults.
                tmpString = LogUser.UserSettings.GetControlStateAsString(context + Parent.Name + ".ExportKSeFInvoicesCtrl.Statuses");

                if (tmpString != "")
                {
                    string[] aStatuses = tmpString.Split(',');

                    cbxStatus0.Checked = aStatuses.Contains("110");
                    cbxStatus1.Checked = aStatuses.Contains("111");
                    cbxStatus2.Checked = aStatuses.Contains("100");
                    cbxStatus3.Checked = aStatuses.Contains("1");
                    cbxStatus4.Checked = aStatuses.Contains("6");
                }
            }

            tmpInt = LogUser.UserSettings.GetControlStateAsInt(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbDocKind");
            if (tmpInt > 0)
            {
                cmbDocKind.SelectedIndex = tmpInt;
            }
            else
            {
                cmbDocKind.SelectedIndex = 0;
            }

            DaoDictionary daoDictionary = new DaoDictionary();
            DaoDictionary daoUsers = new DaoDictionary();

            try
            {
                // The ID -1 entry is added first, so index 0 is always the "all" choice, which
                // btnClear_Click relies on. Storage items display as "NUMER - NAZWA".
                ObjectItem newitem = new ObjectItem(-1, "[wszystkie]");

                cmbStorages.Properties.Items.Add(newitem);

                DataTable dt = daoDictionary.GetStorages(null);
                foreach (DataRow row in dt.Rows)
                {
                    newitem = new ObjectItem(Convert.ToInt32(row["ID"]), string.Format("{1} - {0}", Convert.ToString(row["NAZWA"]), Convert.ToString(row["NUMER"])));
                    cmbStorages.Properties.Items.Add(newitem);
                }

                // Restored by storage ID, not by index; 0 or less falls back to the -1 entry.
                tmpInt = LogUser.UserSettings.GetControlStateAsInt(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbStorages");
                if (tmpInt > 0)
                {
                    FormUtils.SetComboBoxItem(cmbStorages, tmpInt);
                }
                else
                {
                    FormUtils.SetComboBoxItem(cmbStorages, -1);
                }
            }
            catch (Exception ex)
            {
                // On a load failure the error is reported and the control closed. The return skips
                // the final LoadList and leaves haltEvents set.
                Forms.ErrorReportForm.Show(ex);
                Close();
                return;
            }

            try
            {
                ObjectItem newitem = new ObjectItem(-1, "[wszyscy]");

                cmbOperators.Properties.Items.Add(newitem);

                DataTable dt = daoUsers.GetUsers(null);
                foreach (DataRow row in dt.Rows)
                {
                    newitem = new ObjectItem(Convert.ToInt32(row["ID"]), string.Format("{0} ({1})", Convert.ToString(row["NAME"]), Convert.ToString(row["IDENTIFIER"])));
                    // LoadList filters by this IDENTIFIER string, not by the numeric ID used to
                    // restore the selection.
                    newitem.StringId = Convert.ToString(row["IDENTIFIER"]);
                    cmbOperators.Properties.Items.Add(newitem);
                }

                tmpInt = LogUser.UserSettings.GetControlStateAsInt(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbOperators");
                if (tmpInt > 0)
                {
                    FormUtils.SetComboBoxItem(cmbOperators, tmpInt);
                }
                else
                {
                    FormUtils.SetComboBoxItem(cmbOperators, -1);
                }
            }
            catch (Exception ex)
            {
                Forms.ErrorReportForm.Show(ex);
                Close();
                return;
            }

            // Built after all keys are added and the saved Field is restored.
            filterListCtrl1.Build(false);

            // Cleared before the single LoadList, so later user changes reload the grid.
            haltEvents = false;

            // Processes queued window messages so the restored controls are drawn before the query
            // runs.
            Application.DoEvents();

            LoadList();
        }

        /// <summary>
        /// Both combos are cast to ObjectItem, because OnShown filled them only with ObjectItem
        /// entries.
        /// </summary>
        private void ExportKSeFInvoicesCtrl_OnClose(object sender, FormClosingEventArgs args)
        {
            XtraGridConfig.Store(dgList, context + Parent.Name + ".ExportKSeFInvoicesCtrl.dgList");

            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.FilterGrid.Field", filterListCtrl1.Field);
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.splitContainer1.SplitterDistance", splitContainer1.SplitterDistance.ToString());
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.FilterGrid.ShowArchival", filterListCtrl1.ShowArchival.ToString());
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbDateRange", cmbDateRange.SelectedIndex.ToString());
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.dtpDate", dtpDate.DateTime.ToString("yyyy-MM-dd"));
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbDocKind", cmbDocKind.SelectedIndex.ToString());
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbStorages", ((ObjectItem)cmbStorages.SelectedItem).ID.ToString());
            LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.cmbOperators", ((ObjectItem)cmbOperators.SelectedItem).ID.ToString());
            // Uses the same codes and order as LoadList. For example, cbxStatus1 and cbxStatus4
            // checked are stored as "111,6".
            if (context != SelectToExportContext)
            {
                List<int> aStatuses = new List<int>();

                if (cbxStatus0.Checked) aStatuses.Add(110);
                if (cbxStatus1.Checked) aStatuses.Add(111);
                if (cbxStatus2.Checked) aStatuses.Add(100);
                if (cbxStatus3.Checked) aStatuses.Add(1);
                if (cbxStatus4.Checked) aStatuses.Add(6);

                LogUser.UserSettings.SetControlState(context + Parent.Name + ".ExportKSeFInvoicesCtrl.Statuses", string.Join(",", aStatuses));
            }
        }

        /// <summary>
        /// Reads every filter control at call time, so it can be called from any handler without
        /// arguments; the result fully replaces the grid contents.
        /// </summary>
        private void LoadList()
        {
            DaoKSeFExport daoWorkFlow = new DaoKSeFExport();

            this.Cursor = Cursors.WaitCursor;

            try
            {
                // Converts the range combo, and dtpDate when index 6 is chosen, into the "from"
                // and "to" strings passed to the query.
                Dictionary<string, string> range = FormUtils.GetDateRanges(cmbDateRange, dtpDate, false);

                // Each checked box adds its Tag code; with none checked, an empty list is passed.
                List<int> aStatuses = new List<int>();
                if (cbxStatus0.Checked) aStatuses.Add(110);
                if (cbxStatus1.Checked) aStatuses.Add(111);
                if (cbxStatus2.Checked) aStatuses.Add(100);
                if (cbxStatus3.Checked) aStatuses.Add(1);
                if (cbxStatus4.Checked) aStatuses.Add(6);

                // Strips separators from the company tax id, so "123-456-78 90" becomes
                // "1234567890".
                string nip = GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", "");

                // The document kind is passed as the raw combo index 0–3, in the order of the
                // designer items. The storage is passed by numeric ID and the operator by
                // StringId.
                DataTable dt = daoWorkFlow.GetInvoices(null, filterListCtrl1.Field, filterListCtrl1.Keyword, range["from"], range["to"], aStatuses, nip, cmbDocKind.SelectedIndex, ((ObjectItem)cmbStorages.SelectedItem).ID, ((ObjectItem)cmbOperators.SelectedItem).StringId, (context == SelectToExportContext));

                dgList.DataSource = new BindingSource(dt, null);

                this.Cursor = Cursors.Arrow;

            }
            catch (Exception ex)
            {
                // The cursor is reset before the error dialog opens, so the dialog does not show
                // the wait cursor.
                this.Cursor = Cursors.Arrow;
                Forms.ErrorReportForm.Show(ex);
            }
        }

        private void cmbDateRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            // Only the "Wybrany dzień" item (index 6) lets the user pick a day.
            if (cmbDateRange.SelectedIndex == 6) dtpDate.Enabled = true;
            else dtpDate.Enabled = false;

            LoadList();
        }

        private void dtpDate_EditValueChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }

        private void miUploadToKSeF_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Ctrl+C copies only the focused cell's display text; an empty cell leaves the clipboard
        /// unchanged. Enter is routed to the double-click handler so a row can be chosen from the
        /// keyboard.
        /// </summary>
        private void gvList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                string focusedText = gvList.GetFocusedDisplayText();
                if (!string.IsNullOrEmpty(focusedText)) Clipboard.SetText(focusedText);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                gvList_DoubleClick(sender, EventArgs.Empty);
            }
        }

        private void gvList_DoubleClick(object sender, EventArgs e)
        {
            // Negative row handles are not data rows, so they never raise OnSelect; outside select
            // mode a double-click does nothing.
            if (gvList.FocusedRowHandle >= 0 && selectMode)
            {
                DataRow item = gvList.GetDataRow(gvList.FocusedRowHandle);
                if (item != null)
                {
                    if (OnSelect != null)
                    {
                        OnSelect(this, EventArgs.Empty);
                    }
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

        /// <summary>
        /// Enables the row-dependent menu items only when at least one row is selected.
        /// </summary>
        private void cmsImport_Opening(object sender, CancelEventArgs e)
        {
            bool hasrows = (gvList.SelectedRowsCount > 0) ? true : false;

            miChangeStatus.Enabled = hasrows;
            miHtmlPrew.Enabled = hasrows;
            miExportAsXml.Enabled = hasrows;
        }

        /// <summary>
        /// Resets every filter to its "all" entry, index 0 in each combo, and reloads once.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            haltEvents = true;

            cmbDateRange.SelectedIndex = 0;
            cmbDocKind.SelectedIndex = 0;

            dtpDate.Enabled = false;

            // In select-to-export context the status boxes are locked and forced on, so they are
            // left as they are.
            if (context != SelectToExportContext)
            {
                cbxStatus0.Checked = false;
                cbxStatus1.Checked = false;
                cbxStatus2.Checked = false;
                cbxStatus3.Checked = false;
                cbxStatus4.Checked = false;
            }

            cmbStorages.SelectedIndex = 0;
            cmbOperators.SelectedIndex = 0;

            haltEvents = false;

            LoadList();
        }

        /// <summary>
        /// Shared by all five status checkboxes.
        /// </summary>
        private void cbxStatus_CheckedChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }

        private void cmbDocKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }

        private void miHtmlPrew_Click(object sender, EventArgs e)
        {

        }

        private void miImportFromXml_Click(object sender, EventArgs e)
        {

        }

        private void miExportAsXml_Click(object sender, EventArgs e)
        {

        }

        private void cmbStorages_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }

        private void cmbOperators_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (haltEvents)
                return;

            LoadList();
        }
    }
}
