namespace ExternalAccountancy.Controls {
    partial class ImportAccountDocumentsCtrl {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule1 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression1 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule2 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression2 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportAccountDocumentsCtrl));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.dtpDate = new DevExpress.XtraEditors.DateEdit();
            this.cmbDateRange = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.dgList = new DevExpress.XtraGrid.GridControl();
            this.cmsImport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miImportOptimaSale = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportOptimaPurchase = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportJpkVat = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportJpkFa = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportRayoSalePurchase = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportRayoCashReport = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportVariantWindowsSalePurchase = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportWfMag = new System.Windows.Forms.ToolStripMenuItem();
            this.miImportKSeFSalePurchase = new System.Windows.Forms.ToolStripMenuItem();
            this.gvList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.ID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DATA_IMPORTU = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PLIK_ZRODLOWY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NR_DOK_ZRODLOWEGO = new DevExpress.XtraGrid.Columns.GridColumn();
            this.STATUS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.BLAD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UZYT_IMPORT = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ID_DOK_KSIEGOWEGO = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gvLeftFuel = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.RODZAJ_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.POZOSTALA_ILOSC_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.lbFilter = new DevExpress.XtraEditors.LabelControl();
            this.btnImport = new DevExpress.XtraEditors.SimpleButton();
            this.filterListCtrl1 = new FilterListCtrl();
            this.miImportJBRDMS = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.cmsImport.SuspendLayout();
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
            this.labelControl1.Size = new System.Drawing.Size(187, 29);
            this.labelControl1.TabIndex = 80;
            this.labelControl1.Text = "Historia importów";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.splitContainer1.Size = new System.Drawing.Size(1032, 606);
            this.splitContainer1.SplitterDistance = 285;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 82;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.dtpDate);
            this.panelControl1.Controls.Add(this.cmbDateRange);
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.btnClear);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(285, 606);
            this.panelControl1.TabIndex = 0;
            // 
            // dtpDate
            // 
            this.dtpDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDate.EditValue = null;
            this.dtpDate.Location = new System.Drawing.Point(18, 65);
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
            this.cmbDateRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDateRange.Location = new System.Drawing.Point(18, 35);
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
            "Wybrany dzień"});
            this.cmbDateRange.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cmbDateRange.Size = new System.Drawing.Size(250, 20);
            this.cmbDateRange.TabIndex = 15;
            this.cmbDateRange.SelectedIndexChanged += new System.EventHandler(this.cmbDateRange_SelectedIndexChanged);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(18, 13);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(62, 13);
            this.labelControl2.TabIndex = 14;
            this.labelControl2.Text = "Data importu";
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(180, 107);
            this.btnClear.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(88, 27);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "Wyczyść";
            // 
            // dgList
            // 
            this.dgList.ContextMenuStrip = this.cmsImport;
            this.dgList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgList.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Location = new System.Drawing.Point(0, 0);
            this.dgList.MainView = this.gvList;
            this.dgList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Name = "dgList";
            this.dgList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.dgList.Size = new System.Drawing.Size(742, 606);
            this.dgList.TabIndex = 0;
            this.dgList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvList,
            this.gvLeftFuel,
            this.gridView1});
            // 
            // cmsImport
            // 
            this.cmsImport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miImportOptimaSale,
            this.miImportOptimaPurchase,
            this.miImportJpkVat,
            this.miImportJpkFa,
            this.miImportRayoSalePurchase,
            this.miImportRayoCashReport,
            this.miImportVariantWindowsSalePurchase,
            this.miImportWfMag,
            this.miImportKSeFSalePurchase,
            this.miImportJBRDMS});
            this.cmsImport.Name = "cmsImport";
            this.cmsImport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsImport.Size = new System.Drawing.Size(288, 246);
            // 
            // miImportOptimaSale
            // 
            this.miImportOptimaSale.Name = "miImportOptimaSale";
            this.miImportOptimaSale.Size = new System.Drawing.Size(287, 22);
            this.miImportOptimaSale.Text = "Import - Sprzedaż Optima";
            this.miImportOptimaSale.Click += new System.EventHandler(this.miImportOptimaSale_Click);
            // 
            // miImportOptimaPurchase
            // 
            this.miImportOptimaPurchase.Name = "miImportOptimaPurchase";
            this.miImportOptimaPurchase.Size = new System.Drawing.Size(287, 22);
            this.miImportOptimaPurchase.Text = "Import - Zakupy Optima";
            this.miImportOptimaPurchase.Click += new System.EventHandler(this.miImportOptimaPurchase_Click);
            // 
            // miImportJpkVat
            // 
            this.miImportJpkVat.Name = "miImportJpkVat";
            this.miImportJpkVat.Size = new System.Drawing.Size(287, 22);
            this.miImportJpkVat.Text = "Import - JPK VAT";
            this.miImportJpkVat.Click += new System.EventHandler(this.miImportJpkVat_Click);
            // 
            // miImportJpkFa
            // 
            this.miImportJpkFa.Name = "miImportJpkFa";
            this.miImportJpkFa.Size = new System.Drawing.Size(287, 22);
            this.miImportJpkFa.Text = "Import - JPK FA";
            this.miImportJpkFa.Click += new System.EventHandler(this.miImportJpkFa_Click);
            // 
            // miImportRayoSalePurchase
            // 
            this.miImportRayoSalePurchase.Name = "miImportRayoSalePurchase";
            this.miImportRayoSalePurchase.Size = new System.Drawing.Size(287, 22);
            this.miImportRayoSalePurchase.Text = "Import - Rayo (sprzedaż, zakupy)";
            this.miImportRayoSalePurchase.Click += new System.EventHandler(this.miImportUnknown_Click);
            // 
            // miImportRayoCashReport
            // 
            this.miImportRayoCashReport.Name = "miImportRayoCashReport";
            this.miImportRayoCashReport.Size = new System.Drawing.Size(287, 22);
            this.miImportRayoCashReport.Text = "Import - Rayo (raport kasowy)";
            this.miImportRayoCashReport.Click += new System.EventHandler(this.miImportRayoCashReport_Click);
            // 
            // miImportVariantWindowsSalePurchase
            // 
            this.miImportVariantWindowsSalePurchase.Name = "miImportVariantWindowsSalePurchase";
            this.miImportVariantWindowsSalePurchase.Size = new System.Drawing.Size(287, 22);
            this.miImportVariantWindowsSalePurchase.Text = "Import - Variant Okna (sprzedaż, zakupy)";
            this.miImportVariantWindowsSalePurchase.Click += new System.EventHandler(this.miImportWindowsAppSalePurchase_Click);
            // 
            // miImportWfMag
            // 
            this.miImportWfMag.Name = "miImportWfMag";
            this.miImportWfMag.Size = new System.Drawing.Size(287, 22);
            this.miImportWfMag.Text = "Import - Wf-Mag (sprzedaż)";
            this.miImportWfMag.Click += new System.EventHandler(this.miImportWfMag_Click);
            // 
            // miImportKSeFSalePurchase
            // 
            this.miImportKSeFSalePurchase.Name = "miImportKSeFSalePurchase";
            this.miImportKSeFSalePurchase.Size = new System.Drawing.Size(287, 22);
            this.miImportKSeFSalePurchase.Text = "Import - KSeF ";
            this.miImportKSeFSalePurchase.Click += new System.EventHandler(this.miImportKSeFSalePurchase_Click);
            // 
            // gvList
            // 
            this.gvList.Appearance.Preview.ForeColor = System.Drawing.Color.Red;
            this.gvList.Appearance.Preview.Options.UseForeColor = true;
            this.gvList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.ID,
            this.DATA_IMPORTU,
            this.PLIK_ZRODLOWY,
            this.NR_DOK_ZRODLOWEGO,
            this.STATUS,
            this.BLAD,
            this.UZYT_IMPORT,
            this.ID_DOK_KSIEGOWEGO});
            this.gvList.DetailHeight = 404;
            gridFormatRule1.ApplyToRow = true;
            gridFormatRule1.Name = "Format0";
            formatConditionRuleExpression1.Appearance.ForeColor = System.Drawing.Color.Red;
            formatConditionRuleExpression1.Appearance.Options.HighPriority = true;
            formatConditionRuleExpression1.Appearance.Options.UseForeColor = true;
            formatConditionRuleExpression1.Expression = "[STATUS] = 'Błąd'";
            gridFormatRule1.Rule = formatConditionRuleExpression1;
            gridFormatRule2.ApplyToRow = true;
            gridFormatRule2.Name = "Format1";
            formatConditionRuleExpression2.Appearance.ForeColor = System.Drawing.Color.DarkGray;
            formatConditionRuleExpression2.Appearance.Options.HighPriority = true;
            formatConditionRuleExpression2.Appearance.Options.UseForeColor = true;
            formatConditionRuleExpression2.Expression = "[STATUS] = 'Pominięto już zaimportowany'";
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
            this.gvList.OptionsView.AutoCalcPreviewLineCount = true;
            this.gvList.OptionsView.ColumnAutoWidth = false;
            this.gvList.OptionsView.ShowFooter = true;
            this.gvList.PreviewFieldName = "BLAD";
            this.gvList.PreviewIndent = 23;
            this.gvList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvList_KeyDown);
            this.gvList.DoubleClick += new System.EventHandler(this.gvList_DoubleClick);
            // 
            // ID
            // 
            this.ID.Caption = "ID";
            this.ID.FieldName = "ID";
            this.ID.MinWidth = 23;
            this.ID.Name = "ID";
            this.ID.Width = 87;
            // 
            // DATA_IMPORTU
            // 
            this.DATA_IMPORTU.Caption = "Data importu";
            this.DATA_IMPORTU.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            this.DATA_IMPORTU.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DATA_IMPORTU.FieldName = "DATA_IMPORTU";
            this.DATA_IMPORTU.MinWidth = 23;
            this.DATA_IMPORTU.Name = "DATA_IMPORTU";
            this.DATA_IMPORTU.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            this.DATA_IMPORTU.Visible = true;
            this.DATA_IMPORTU.VisibleIndex = 0;
            this.DATA_IMPORTU.Width = 140;
            // 
            // PLIK_ZRODLOWY
            // 
            this.PLIK_ZRODLOWY.Caption = "Plik źródłowy";
            this.PLIK_ZRODLOWY.FieldName = "PLIK_ZRODLOWY";
            this.PLIK_ZRODLOWY.MinWidth = 23;
            this.PLIK_ZRODLOWY.Name = "PLIK_ZRODLOWY";
            this.PLIK_ZRODLOWY.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            this.PLIK_ZRODLOWY.Visible = true;
            this.PLIK_ZRODLOWY.VisibleIndex = 1;
            this.PLIK_ZRODLOWY.Width = 140;
            // 
            // NR_DOK_ZRODLOWEGO
            // 
            this.NR_DOK_ZRODLOWEGO.Caption = "Nr dokumentu źródłowego";
            this.NR_DOK_ZRODLOWEGO.FieldName = "NR_DOK_ZRODLOWEGO";
            this.NR_DOK_ZRODLOWEGO.MinWidth = 23;
            this.NR_DOK_ZRODLOWEGO.Name = "NR_DOK_ZRODLOWEGO";
            this.NR_DOK_ZRODLOWEGO.Visible = true;
            this.NR_DOK_ZRODLOWEGO.VisibleIndex = 2;
            this.NR_DOK_ZRODLOWEGO.Width = 152;
            // 
            // STATUS
            // 
            this.STATUS.Caption = "Status";
            this.STATUS.FieldName = "STATUS";
            this.STATUS.MinWidth = 23;
            this.STATUS.Name = "STATUS";
            this.STATUS.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            this.STATUS.Visible = true;
            this.STATUS.VisibleIndex = 3;
            this.STATUS.Width = 175;
            // 
            // BLAD
            // 
            this.BLAD.Caption = "Błąd";
            this.BLAD.FieldName = "BLAD";
            this.BLAD.MinWidth = 23;
            this.BLAD.Name = "BLAD";
            this.BLAD.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            this.BLAD.Visible = true;
            this.BLAD.VisibleIndex = 4;
            this.BLAD.Width = 350;
            // 
            // UZYT_IMPORT
            // 
            this.UZYT_IMPORT.Caption = "Zarejestrował";
            this.UZYT_IMPORT.FieldName = "UZYT_IMPORT";
            this.UZYT_IMPORT.MinWidth = 23;
            this.UZYT_IMPORT.Name = "UZYT_IMPORT";
            this.UZYT_IMPORT.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            this.UZYT_IMPORT.Visible = true;
            this.UZYT_IMPORT.VisibleIndex = 5;
            this.UZYT_IMPORT.Width = 87;
            // 
            // ID_DOK_KSIEGOWEGO
            // 
            this.ID_DOK_KSIEGOWEGO.Caption = "Id dokumentu księgowego";
            this.ID_DOK_KSIEGOWEGO.FieldName = "ID_DOK_KSIEGOWEGO";
            this.ID_DOK_KSIEGOWEGO.MinWidth = 23;
            this.ID_DOK_KSIEGOWEGO.Name = "ID_DOK_KSIEGOWEGO";
            this.ID_DOK_KSIEGOWEGO.Width = 87;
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
            this.pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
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
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Location = new System.Drawing.Point(926, 665);
            this.btnImport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(114, 40);
            this.btnImport.TabIndex = 84;
            this.btnImport.Text = "Importuj";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // filterListCtrl1
            // 
            this.filterListCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filterListCtrl1.Location = new System.Drawing.Point(765, 22);
            this.filterListCtrl1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.filterListCtrl1.Name = "filterListCtrl1";
            this.filterListCtrl1.Size = new System.Drawing.Size(275, 23);
            this.filterListCtrl1.TabIndex = 85;
            this.filterListCtrl1.OnFilterExecute += new FilterListCtrl.OnFilterExecuteDelegate(this.filterListCtrl1_OnFilterExecute);
            // 
            // miImportJBRDMS
            // 
            this.miImportJBRDMS.Name = "miImportJBRDMS";
            this.miImportJBRDMS.Size = new System.Drawing.Size(287, 22);
            this.miImportJBRDMS.Text = "Import - JBR DMS";
            this.miImportJBRDMS.Click += new System.EventHandler(this.miImportJBRDMS_Click);
            // 
            // ImportAccountDocumentsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.filterListCtrl1);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.lbFilter);
            this.Controls.Add(this.btnImport);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ImportAccountDocumentsCtrl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(1049, 713);
            this.OnClose += new BaseControl.OnCloseDelegate(this.ImportAccountDocumentsCtrl_OnClose);
            this.OnShown += new BaseControl.OnShownDelegate(this.ImportAccountDocumentsCtrl_OnShown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.cmsImport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLeftFuel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl labelControl1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.DateEdit dtpDate;
        private DevExpress.XtraEditors.ComboBoxEdit cmbDateRange;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraGrid.GridControl dgList;
        private DevExpress.XtraGrid.Views.Grid.GridView gvList;
        private DevExpress.XtraGrid.Columns.GridColumn ID;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_IMPORTU;
        private DevExpress.XtraGrid.Columns.GridColumn PLIK_ZRODLOWY;
        private DevExpress.XtraGrid.Columns.GridColumn NR_DOK_ZRODLOWEGO;
        private DevExpress.XtraGrid.Columns.GridColumn STATUS;
        private DevExpress.XtraGrid.Columns.GridColumn BLAD;
        private DevExpress.XtraGrid.Columns.GridColumn UZYT_IMPORT;
        private DevExpress.XtraGrid.Columns.GridColumn ID_DOK_KSIEGOWEGO;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Views.Grid.GridView gvLeftFuel;
        private DevExpress.XtraGrid.Columns.GridColumn RODZAJ_PALIWA;
        private DevExpress.XtraGrid.Columns.GridColumn POZOSTALA_ILOSC_PALIWA;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraEditors.LabelControl lbFilter;
        private DevExpress.XtraEditors.SimpleButton btnImport;
        private FilterListCtrl filterListCtrl1;
        private System.Windows.Forms.ContextMenuStrip cmsImport;
        private System.Windows.Forms.ToolStripMenuItem miImportOptimaSale;
        private System.Windows.Forms.ToolStripMenuItem miImportOptimaPurchase;
        private System.Windows.Forms.ToolStripMenuItem miImportJpkVat;
        private System.Windows.Forms.ToolStripMenuItem miImportJpkFa;
        private System.Windows.Forms.ToolStripMenuItem miImportRayoSalePurchase;
        private System.Windows.Forms.ToolStripMenuItem miImportRayoCashReport;
        private System.Windows.Forms.ToolStripMenuItem miImportVariantWindowsSalePurchase;
        private System.Windows.Forms.ToolStripMenuItem miImportWfMag;
        private System.Windows.Forms.ToolStripMenuItem miImportKSeFSalePurchase;
        private System.Windows.Forms.ToolStripMenuItem miImportJBRDMS;
    }
}
