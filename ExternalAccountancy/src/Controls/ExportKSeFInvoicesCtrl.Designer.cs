using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ExternalAccountancy.Controls
{
    partial class ExportKSeFInvoicesCtrl
    {
        /// <summary> 
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta składników

        /// <summary> 
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować 
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule1 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression1 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule2 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression2 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportKSeFInvoicesCtrl));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.cmbOperators = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.cmbStorages = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.cmbDocKind = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.cbxStatus4 = new DevExpress.XtraEditors.CheckEdit();
            this.cbxStatus3 = new DevExpress.XtraEditors.CheckEdit();
            this.cbxStatus2 = new DevExpress.XtraEditors.CheckEdit();
            this.cbxStatus1 = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.cbxStatus0 = new DevExpress.XtraEditors.CheckEdit();
            this.dtpDate = new DevExpress.XtraEditors.DateEdit();
            this.cmbDateRange = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.dgList = new DevExpress.XtraGrid.GridControl();
            this.cmsExport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miUploadToKSeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miChangeStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.miHtmlPrew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.miImportFromXml = new System.Windows.Forms.ToolStripMenuItem();
            this.miExportAsXml = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.drukujToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gvList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.MAGAZYN = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TYP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PODTYP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NUMER = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DATA_WYSTAWIENIA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.OPERATOR = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DATA_REJESTRACJI = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NR_KSEF = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NIP_NABYWCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SKROT_NABYWCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PLN_WARTOSC_NETTO = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PLN_WARTOSC_BRUTTO = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TRYB_KSEF = new DevExpress.XtraGrid.Columns.GridColumn();
            this.STATUS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.WYSLAL = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gvLeftFuel = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.RODZAJ_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.POZOSTALA_ILOSC_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.lbFilter = new DevExpress.XtraEditors.LabelControl();
            this.filterListCtrl1 = new ExternalAccountancy.Controls.FilterListCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbOperators.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbStorages.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDocKind.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus0.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.cmsExport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLeftFuel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 18F);
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(59, 8);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(257, 29);
            this.labelControl1.TabIndex = 80;
            this.labelControl1.Text = "Eksport faktury do KSeF";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(8, 52);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panelControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgList);
            this.splitContainer1.Size = new System.Drawing.Size(1032, 653);
            this.splitContainer1.SplitterDistance = 285;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 82;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.cmbOperators);
            this.panelControl1.Controls.Add(this.labelControl6);
            this.panelControl1.Controls.Add(this.cmbStorages);
            this.panelControl1.Controls.Add(this.labelControl5);
            this.panelControl1.Controls.Add(this.cmbDocKind);
            this.panelControl1.Controls.Add(this.labelControl4);
            this.panelControl1.Controls.Add(this.cbxStatus4);
            this.panelControl1.Controls.Add(this.cbxStatus3);
            this.panelControl1.Controls.Add(this.cbxStatus2);
            this.panelControl1.Controls.Add(this.cbxStatus1);
            this.panelControl1.Controls.Add(this.labelControl3);
            this.panelControl1.Controls.Add(this.cbxStatus0);
            this.panelControl1.Controls.Add(this.dtpDate);
            this.panelControl1.Controls.Add(this.cmbDateRange);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.btnClear);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(285, 653);
            this.panelControl1.TabIndex = 0;
            // 
            // cmbOperators
            // 
            this.cmbOperators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbOperators.Location = new System.Drawing.Point(17, 223);
            this.cmbOperators.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbOperators.Name = "cmbOperators";
            this.cmbOperators.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbOperators.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbOperators.Size = new System.Drawing.Size(250, 20);
            this.cmbOperators.TabIndex = 47;
            this.cmbOperators.SelectedIndexChanged += new System.EventHandler(this.cmbOperators_SelectedIndexChanged);
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(17, 201);
            this.labelControl6.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(43, 13);
            this.labelControl6.TabIndex = 46;
            this.labelControl6.Text = "Utworzył";
            // 
            // cmbStorages
            // 
            this.cmbStorages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStorages.Location = new System.Drawing.Point(17, 87);
            this.cmbStorages.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbStorages.Name = "cmbStorages";
            this.cmbStorages.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbStorages.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbStorages.Size = new System.Drawing.Size(250, 20);
            this.cmbStorages.TabIndex = 45;
            this.cmbStorages.SelectedIndexChanged += new System.EventHandler(this.cmbStorages_SelectedIndexChanged);
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(17, 65);
            this.labelControl5.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(43, 13);
            this.labelControl5.TabIndex = 44;
            this.labelControl5.Text = "Magazyn";
            // 
            // cmbDocKind
            // 
            this.cmbDocKind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDocKind.Location = new System.Drawing.Point(17, 36);
            this.cmbDocKind.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbDocKind.Name = "cmbDocKind";
            this.cmbDocKind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbDocKind.Properties.Items.AddRange(new object[] {
            "[Wszystkie]",
            "Faktury sprzedaży",
            "Korekty sprzedaży",
            "Faktury zaliczkowe"});
            this.cmbDocKind.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbDocKind.Size = new System.Drawing.Size(250, 20);
            this.cmbDocKind.TabIndex = 43;
            this.cmbDocKind.SelectedIndexChanged += new System.EventHandler(this.cmbDocKind_SelectedIndexChanged);
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(17, 14);
            this.labelControl4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(89, 13);
            this.labelControl4.TabIndex = 42;
            this.labelControl4.Text = "Rodzaj dokumentu";
            // 
            // cbxStatus4
            // 
            this.cbxStatus4.Location = new System.Drawing.Point(16, 377);
            this.cbxStatus4.Name = "cbxStatus4";
            this.cbxStatus4.Properties.Caption = "Zaakceptowana";
            this.cbxStatus4.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus4.TabIndex = 41;
            this.cbxStatus4.Tag = "6";
            this.cbxStatus4.ToolTip = "4";
            this.cbxStatus4.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus3
            // 
            this.cbxStatus3.Location = new System.Drawing.Point(17, 351);
            this.cbxStatus3.Name = "cbxStatus3";
            this.cbxStatus3.Properties.Caption = "Przetwarzana";
            this.cbxStatus3.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus3.TabIndex = 39;
            this.cbxStatus3.Tag = "1";
            this.cbxStatus3.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus2
            // 
            this.cbxStatus2.Location = new System.Drawing.Point(16, 325);
            this.cbxStatus2.Name = "cbxStatus2";
            this.cbxStatus2.Properties.Caption = "Online - do wysłania";
            this.cbxStatus2.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus2.TabIndex = 38;
            this.cbxStatus2.Tag = "100";
            this.cbxStatus2.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus1
            // 
            this.cbxStatus1.Location = new System.Drawing.Point(16, 299);
            this.cbxStatus1.Name = "cbxStatus1";
            this.cbxStatus1.Properties.Caption = "Offline - do wysłania";
            this.cbxStatus1.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus1.TabIndex = 37;
            this.cbxStatus1.Tag = "111";
            this.cbxStatus1.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(17, 254);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(31, 13);
            this.labelControl3.TabIndex = 36;
            this.labelControl3.Text = "Status";
            // 
            // cbxStatus0
            // 
            this.cbxStatus0.Location = new System.Drawing.Point(16, 273);
            this.cbxStatus0.Name = "cbxStatus0";
            this.cbxStatus0.Properties.Caption = "Offline - w przygotowaniu";
            this.cbxStatus0.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus0.TabIndex = 35;
            this.cbxStatus0.Tag = "110";
            this.cbxStatus0.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // dtpDate
            // 
            this.dtpDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDate.EditValue = null;
            this.dtpDate.Location = new System.Drawing.Point(17, 170);
            this.dtpDate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dtpDate.Size = new System.Drawing.Size(250, 20);
            this.dtpDate.TabIndex = 16;
            this.dtpDate.EditValueChanged += new System.EventHandler(this.dtpDate_EditValueChanged);
            // 
            // cmbDateRange
            // 
            this.cmbDateRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDateRange.Location = new System.Drawing.Point(17, 140);
            this.cmbDateRange.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbDateRange.Name = "cmbDateRange";
            this.cmbDateRange.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbDateRange.Properties.Items.AddRange(new object[] {
            "[Wszystkie]",
            "Wczoraj",
            "Dzisiaj",
            "Bieżący tydzień",
            "Bieżący miesiąc",
            "Bieżący rok",
            "Wybrany dzień",
            "Ostatni tydzień",
            "Ostatni miesiąc",
            "Ostatni rok"});
            this.cmbDateRange.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbDateRange.Size = new System.Drawing.Size(250, 20);
            this.cmbDateRange.TabIndex = 15;
            this.cmbDateRange.SelectedIndexChanged += new System.EventHandler(this.cmbDateRange_SelectedIndexChanged);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(17, 118);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(123, 13);
            this.labelControl2.TabIndex = 14;
            this.labelControl2.Text = "Data wystawienia faktury";
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(181, 409);
            this.btnClear.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(88, 27);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "Wyczyść";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // dgList
            // 
            this.dgList.ContextMenuStrip = this.cmsExport;
            this.dgList.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // dgList.EmbeddedNavigator
            // 
            this.dgList.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Location = new System.Drawing.Point(0, 0);
            this.dgList.MainView = this.gvList;
            this.dgList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Name = "dgList";
            this.dgList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.dgList.Size = new System.Drawing.Size(742, 653);
            this.dgList.TabIndex = 0;
            this.dgList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvList,
            this.gvLeftFuel,
            this.gridView1});
            // 
            // cmsExport
            // 
            this.cmsExport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miUploadToKSeF,
            this.miChangeStatus,
            this.miHtmlPrew,
            this.toolStripMenuItem2,
            this.miImportFromXml,
            this.miExportAsXml,
            this.toolStripMenuItem1,
            this.drukujToolStripMenuItem});
            this.cmsExport.Name = "cmsImport";
            this.cmsExport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsExport.Size = new System.Drawing.Size(223, 148);
            this.cmsExport.Opening += new System.ComponentModel.CancelEventHandler(this.cmsImport_Opening);
            // 
            // miUploadToKSeF
            // 
            this.miUploadToKSeF.Name = "miUploadToKSeF";
            this.miUploadToKSeF.Size = new System.Drawing.Size(222, 22);
            this.miUploadToKSeF.Text = "Utwórz sesję i wyślij do KSeF";
            this.miUploadToKSeF.Visible = false;
            this.miUploadToKSeF.Click += new System.EventHandler(this.miUploadToKSeF_Click);
            // 
            // miChangeStatus
            // 
            this.miChangeStatus.Name = "miChangeStatus";
            this.miChangeStatus.Size = new System.Drawing.Size(222, 22);
            this.miChangeStatus.Text = "Zmień status na";
            this.miChangeStatus.Visible = false;
            // 
            // miHtmlPrew
            // 
            this.miHtmlPrew.Name = "miHtmlPrew";
            this.miHtmlPrew.Size = new System.Drawing.Size(222, 22);
            this.miHtmlPrew.Text = "Podgląd HTML";
            this.miHtmlPrew.Visible = false;
            this.miHtmlPrew.Click += new System.EventHandler(this.miHtmlPrew_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(219, 6);
            this.toolStripMenuItem2.Visible = false;
            // 
            // miImportFromXml
            // 
            this.miImportFromXml.Name = "miImportFromXml";
            this.miImportFromXml.Size = new System.Drawing.Size(222, 22);
            this.miImportFromXml.Text = "Wczytaj z pliku XML";
            this.miImportFromXml.Visible = false;
            this.miImportFromXml.Click += new System.EventHandler(this.miImportFromXml_Click);
            // 
            // miExportAsXml
            // 
            this.miExportAsXml.Name = "miExportAsXml";
            this.miExportAsXml.Size = new System.Drawing.Size(222, 22);
            this.miExportAsXml.Text = "Zapisz do pliku XML";
            this.miExportAsXml.Visible = false;
            this.miExportAsXml.Click += new System.EventHandler(this.miExportAsXml_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(219, 6);
            this.toolStripMenuItem1.Visible = false;
            // 
            // drukujToolStripMenuItem
            // 
            this.drukujToolStripMenuItem.Name = "drukujToolStripMenuItem";
            this.drukujToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.drukujToolStripMenuItem.Text = "Drukuj";
            this.drukujToolStripMenuItem.Click += new System.EventHandler(this.drukujToolStripMenuItem_Click);
            // 
            // gvList
            // 
            this.gvList.Appearance.Preview.ForeColor = System.Drawing.Color.Red;
            this.gvList.Appearance.Preview.Options.UseForeColor = true;
            this.gvList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.MAGAZYN,
            this.TYP,
            this.PODTYP,
            this.NUMER,
            this.DATA_WYSTAWIENIA,
            this.OPERATOR,
            this.DATA_REJESTRACJI,
            this.NR_KSEF,
            this.NIP_NABYWCY,
            this.SKROT_NABYWCY,
            this.PLN_WARTOSC_NETTO,
            this.PLN_WARTOSC_BRUTTO,
            this.TRYB_KSEF,
            this.STATUS,
            this.WYSLAL});
            this.gvList.DetailHeight = 404;
            gridFormatRule1.ApplyToRow = true;
            gridFormatRule1.Name = "Format0";
            formatConditionRuleExpression1.Appearance.ForeColor = System.Drawing.Color.Red;
            formatConditionRuleExpression1.Appearance.Options.HighPriority = true;
            formatConditionRuleExpression1.Appearance.Options.UseForeColor = true;
            formatConditionRuleExpression1.Expression = "[STATUS] = \'Błąd\'";
            gridFormatRule1.Rule = formatConditionRuleExpression1;
            gridFormatRule2.ApplyToRow = true;
            gridFormatRule2.Name = "Format1";
            formatConditionRuleExpression2.Appearance.ForeColor = System.Drawing.Color.DarkGray;
            formatConditionRuleExpression2.Appearance.Options.HighPriority = true;
            formatConditionRuleExpression2.Appearance.Options.UseForeColor = true;
            formatConditionRuleExpression2.Expression = "[STATUS] = \'Pominięto już zaimportowany\'";
            gridFormatRule2.Rule = formatConditionRuleExpression2;
            this.gvList.FormatRules.Add(gridFormatRule1);
            this.gvList.FormatRules.Add(gridFormatRule2);
            this.gvList.GridControl = this.dgList;
            this.gvList.Name = "gvList";
            this.gvList.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvList.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvList.OptionsBehavior.AllowIncrementalSearch = true;
            this.gvList.OptionsBehavior.AutoExpandAllGroups = true;
            this.gvList.OptionsBehavior.Editable = false;
            this.gvList.OptionsEditForm.PopupEditFormWidth = 933;
            this.gvList.OptionsSelection.MultiSelect = true;
            this.gvList.OptionsView.AutoCalcPreviewLineCount = true;
            this.gvList.OptionsView.ColumnAutoWidth = false;
            this.gvList.OptionsView.ShowFooter = true;
            this.gvList.PreviewFieldName = "BLAD";
            this.gvList.PreviewIndent = 23;
            this.gvList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvList_KeyDown);
            this.gvList.DoubleClick += new System.EventHandler(this.gvList_DoubleClick);
            // 
            // MAGAZYN
            // 
            this.MAGAZYN.AppearanceCell.Options.UseTextOptions = true;
            this.MAGAZYN.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.MAGAZYN.Caption = "Magazyn";
            this.MAGAZYN.FieldName = "MAGAZYN";
            this.MAGAZYN.Name = "MAGAZYN";
            this.MAGAZYN.Visible = true;
            this.MAGAZYN.VisibleIndex = 0;
            // 
            // TYP
            // 
            this.TYP.Caption = "Typ dokumentu";
            this.TYP.FieldName = "TYP";
            this.TYP.Name = "TYP";
            this.TYP.Visible = true;
            this.TYP.VisibleIndex = 1;
            this.TYP.Width = 50;
            // 
            // PODTYP
            // 
            this.PODTYP.AppearanceCell.Options.UseTextOptions = true;
            this.PODTYP.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.PODTYP.Caption = "Podtyp";
            this.PODTYP.FieldName = "PODTYP";
            this.PODTYP.Name = "PODTYP";
            this.PODTYP.Visible = true;
            this.PODTYP.VisibleIndex = 2;
            this.PODTYP.Width = 50;
            // 
            // NUMER
            // 
            this.NUMER.Caption = "Nr dokumentu";
            this.NUMER.FieldName = "NUMER";
            this.NUMER.Name = "NUMER";
            this.NUMER.Visible = true;
            this.NUMER.VisibleIndex = 7;
            this.NUMER.Width = 100;
            // 
            // DATA_WYSTAWIENIA
            // 
            this.DATA_WYSTAWIENIA.AppearanceCell.Options.UseTextOptions = true;
            this.DATA_WYSTAWIENIA.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.DATA_WYSTAWIENIA.Caption = "Data wystawienia";
            this.DATA_WYSTAWIENIA.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.DATA_WYSTAWIENIA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DATA_WYSTAWIENIA.FieldName = "DATA_WYSTAWIENIA";
            this.DATA_WYSTAWIENIA.Name = "DATA_WYSTAWIENIA";
            this.DATA_WYSTAWIENIA.Visible = true;
            this.DATA_WYSTAWIENIA.VisibleIndex = 3;
            this.DATA_WYSTAWIENIA.Width = 80;
            // 
            // OPERATOR
            // 
            this.OPERATOR.Caption = "Utworzył";
            this.OPERATOR.FieldName = "OPERATOR";
            this.OPERATOR.Name = "OPERATOR";
            this.OPERATOR.Visible = true;
            this.OPERATOR.VisibleIndex = 5;
            // 
            // DATA_REJESTRACJI
            // 
            this.DATA_REJESTRACJI.AppearanceCell.Options.UseTextOptions = true;
            this.DATA_REJESTRACJI.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.DATA_REJESTRACJI.Caption = "Data rejestracji w KSeF";
            this.DATA_REJESTRACJI.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.DATA_REJESTRACJI.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DATA_REJESTRACJI.FieldName = "DATA_REJESTRACJI";
            this.DATA_REJESTRACJI.Name = "DATA_REJESTRACJI";
            this.DATA_REJESTRACJI.Visible = true;
            this.DATA_REJESTRACJI.VisibleIndex = 4;
            this.DATA_REJESTRACJI.Width = 110;
            // 
            // NR_KSEF
            // 
            this.NR_KSEF.Caption = "Nr KSeF";
            this.NR_KSEF.FieldName = "NR_KSEF";
            this.NR_KSEF.Name = "NR_KSEF";
            this.NR_KSEF.Visible = true;
            this.NR_KSEF.VisibleIndex = 6;
            this.NR_KSEF.Width = 150;
            // 
            // NIP_NABYWCY
            // 
            this.NIP_NABYWCY.Caption = "Nip nabywcy";
            this.NIP_NABYWCY.FieldName = "NIP_NABYWCY";
            this.NIP_NABYWCY.Name = "NIP_NABYWCY";
            this.NIP_NABYWCY.Visible = true;
            this.NIP_NABYWCY.VisibleIndex = 8;
            this.NIP_NABYWCY.Width = 87;
            // 
            // SKROT_NABYWCY
            // 
            this.SKROT_NABYWCY.Caption = "Nazwa nabywcy";
            this.SKROT_NABYWCY.FieldName = "SKROT_NABYWCY";
            this.SKROT_NABYWCY.Name = "SKROT_NABYWCY";
            this.SKROT_NABYWCY.Visible = true;
            this.SKROT_NABYWCY.VisibleIndex = 9;
            this.SKROT_NABYWCY.Width = 87;
            // 
            // PLN_WARTOSC_NETTO
            // 
            this.PLN_WARTOSC_NETTO.Caption = "Netto";
            this.PLN_WARTOSC_NETTO.DisplayFormat.FormatString = "N2";
            this.PLN_WARTOSC_NETTO.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.PLN_WARTOSC_NETTO.FieldName = "PLN_WARTOSC_NETTO";
            this.PLN_WARTOSC_NETTO.Name = "PLN_WARTOSC_NETTO";
            this.PLN_WARTOSC_NETTO.Visible = true;
            this.PLN_WARTOSC_NETTO.VisibleIndex = 10;
            // 
            // PLN_WARTOSC_BRUTTO
            // 
            this.PLN_WARTOSC_BRUTTO.Caption = "Brutto";
            this.PLN_WARTOSC_BRUTTO.DisplayFormat.FormatString = "N2";
            this.PLN_WARTOSC_BRUTTO.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.PLN_WARTOSC_BRUTTO.FieldName = "PLN_WARTOSC_BRUTTO";
            this.PLN_WARTOSC_BRUTTO.Name = "PLN_WARTOSC_BRUTTO";
            this.PLN_WARTOSC_BRUTTO.Visible = true;
            this.PLN_WARTOSC_BRUTTO.VisibleIndex = 11;
            this.PLN_WARTOSC_BRUTTO.Width = 70;
            // 
            // TRYB_KSEF
            // 
            this.TRYB_KSEF.Caption = "Tryb KSeF";
            this.TRYB_KSEF.FieldName = "TRYB_KSEF";
            this.TRYB_KSEF.Name = "TRYB_KSEF";
            this.TRYB_KSEF.Visible = true;
            this.TRYB_KSEF.VisibleIndex = 12;
            // 
            // STATUS
            // 
            this.STATUS.Caption = "Status";
            this.STATUS.FieldName = "STATUS";
            this.STATUS.Name = "STATUS";
            this.STATUS.Visible = true;
            this.STATUS.VisibleIndex = 13;
            this.STATUS.Width = 100;
            // 
            // WYSLAL
            // 
            this.WYSLAL.Caption = "Wysłał";
            this.WYSLAL.FieldName = "WYSLAL";
            this.WYSLAL.Name = "WYSLAL";
            this.WYSLAL.Visible = true;
            this.WYSLAL.VisibleIndex = 14;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.DisplayValueChecked = "TAK";
            this.repositoryItemCheckEdit1.DisplayValueUnchecked = "NIE";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = ((short)(1));
            this.repositoryItemCheckEdit1.ValueUnchecked = ((short)(0));
            // 
            // gvLeftFuel
            // 
            this.gvLeftFuel.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.RODZAJ_PALIWA,
            this.POZOSTALA_ILOSC_PALIWA});
            this.gvLeftFuel.DetailHeight = 404;
            this.gvLeftFuel.GridControl = this.dgList;
            this.gvLeftFuel.Name = "gvLeftFuel";
            this.gvLeftFuel.OptionsEditForm.PopupEditFormWidth = 933;
            // 
            // RODZAJ_PALIWA
            // 
            this.RODZAJ_PALIWA.Caption = "Rodzaj paliwa";
            this.RODZAJ_PALIWA.FieldName = "RODZAJ_PALIWA";
            this.RODZAJ_PALIWA.MinWidth = 23;
            this.RODZAJ_PALIWA.Name = "RODZAJ_PALIWA";
            this.RODZAJ_PALIWA.Visible = true;
            this.RODZAJ_PALIWA.VisibleIndex = 0;
            this.RODZAJ_PALIWA.Width = 175;
            // 
            // POZOSTALA_ILOSC_PALIWA
            // 
            this.POZOSTALA_ILOSC_PALIWA.Caption = "Ilość";
            this.POZOSTALA_ILOSC_PALIWA.DisplayFormat.FormatString = "N2";
            this.POZOSTALA_ILOSC_PALIWA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.POZOSTALA_ILOSC_PALIWA.FieldName = "POZOSTALA_ILOSC_PALIWA";
            this.POZOSTALA_ILOSC_PALIWA.MinWidth = 23;
            this.POZOSTALA_ILOSC_PALIWA.Name = "POZOSTALA_ILOSC_PALIWA";
            this.POZOSTALA_ILOSC_PALIWA.Visible = true;
            this.POZOSTALA_ILOSC_PALIWA.VisibleIndex = 1;
            this.POZOSTALA_ILOSC_PALIWA.Width = 87;
            // 
            // gridView1
            // 
            this.gridView1.DetailHeight = 404;
            this.gridView1.GridControl = this.dgList;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsEditForm.PopupEditFormWidth = 933;
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = ((object)(resources.GetObject("pictureEdit1.EditValue")));
            this.pictureEdit1.Location = new System.Drawing.Point(8, 8);
            this.pictureEdit1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.AllowScrollOnMouseWheel = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit1.Properties.AllowZoom = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Size = new System.Drawing.Size(44, 37);
            this.pictureEdit1.TabIndex = 81;
            // 
            // lbFilter
            // 
            this.lbFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbFilter.Location = new System.Drawing.Point(680, 23);
            this.lbFilter.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lbFilter.Name = "lbFilter";
            this.lbFilter.Size = new System.Drawing.Size(67, 13);
            this.lbFilter.TabIndex = 83;
            this.lbFilter.Text = "Wyszukiwanie";
            // 
            // filterListCtrl1
            // 
            this.filterListCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filterListCtrl1.Location = new System.Drawing.Point(765, 22);
            this.filterListCtrl1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.filterListCtrl1.Name = "filterListCtrl1";
            this.filterListCtrl1.Size = new System.Drawing.Size(275, 23);
            this.filterListCtrl1.TabIndex = 85;
            this.filterListCtrl1.OnFilterExecute += new ExternalAccountancy.Controls.FilterListCtrl.OnFilterExecuteDelegate(this.filterListCtrl1_OnFilterExecute);
            // 
            // ExportKSeFInvoicesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.filterListCtrl1);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.lbFilter);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ExportKSeFInvoicesCtrl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(1049, 713);
            this.OnClose += new ExternalAccountancy.Controls.BaseControl.OnCloseDelegate(this.ExportKSeFInvoicesCtrl_OnClose);
            this.OnShown += new ExternalAccountancy.Controls.BaseControl.OnShownDelegate(this.ExportKSeFInvoicesCtrl_OnShown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbOperators.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbStorages.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDocKind.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus0.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.cmsExport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLeftFuel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControl1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.DateEdit dtpDate;
        private DevExpress.XtraEditors.ComboBoxEdit cmbDateRange;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraGrid.GridControl dgList;
        private DevExpress.XtraGrid.Views.Grid.GridView gvList;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Views.Grid.GridView gvLeftFuel;
        private DevExpress.XtraGrid.Columns.GridColumn RODZAJ_PALIWA;
        private DevExpress.XtraGrid.Columns.GridColumn POZOSTALA_ILOSC_PALIWA;
        private DevExpress.XtraGrid.Columns.GridColumn NR_KSEF;
        private DevExpress.XtraGrid.Columns.GridColumn NUMER;
        private DevExpress.XtraGrid.Columns.GridColumn NIP_NABYWCY;
        private DevExpress.XtraGrid.Columns.GridColumn SKROT_NABYWCY;
        private DevExpress.XtraGrid.Columns.GridColumn PLN_WARTOSC_NETTO;
        private DevExpress.XtraGrid.Columns.GridColumn PLN_WARTOSC_BRUTTO;
        private DevExpress.XtraGrid.Columns.GridColumn STATUS;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraEditors.LabelControl lbFilter;
        private FilterListCtrl filterListCtrl1;
        private System.Windows.Forms.ContextMenuStrip cmsExport;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_WYSTAWIENIA;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_REJESTRACJI;
        private DevExpress.XtraGrid.Columns.GridColumn WYSLAL;
        private System.Windows.Forms.ToolStripMenuItem miUploadToKSeF;
        private System.Windows.Forms.ToolStripMenuItem miChangeStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem drukujToolStripMenuItem;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.CheckEdit cbxStatus0;
        private DevExpress.XtraEditors.CheckEdit cbxStatus4;
        private DevExpress.XtraEditors.CheckEdit cbxStatus3;
        private DevExpress.XtraEditors.CheckEdit cbxStatus2;
        private DevExpress.XtraEditors.CheckEdit cbxStatus1;
        private DevExpress.XtraEditors.ComboBoxEdit cmbDocKind;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraGrid.Columns.GridColumn TYP;
        private System.Windows.Forms.ToolStripMenuItem miHtmlPrew;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem miImportFromXml;
        private System.Windows.Forms.ToolStripMenuItem miExportAsXml;
        private DevExpress.XtraEditors.ComboBoxEdit cmbStorages;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraGrid.Columns.GridColumn MAGAZYN;
        private DevExpress.XtraGrid.Columns.GridColumn PODTYP;
        private DevExpress.XtraGrid.Columns.GridColumn TRYB_KSEF;
        private DevExpress.XtraGrid.Columns.GridColumn OPERATOR;
        private DevExpress.XtraEditors.ComboBoxEdit cmbOperators;
        private DevExpress.XtraEditors.LabelControl labelControl6;
    }
}
