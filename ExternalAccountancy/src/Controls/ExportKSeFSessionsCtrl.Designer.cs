namespace ExternalAccountancy.Controls
{
    partial class ExportKSeFSessionsCtrl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule1 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression1 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule2 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression2 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportKSeFSessionsCtrl));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.cbxHideRealized = new DevExpress.XtraEditors.CheckEdit();
            this.dtpDate = new DevExpress.XtraEditors.DateEdit();
            this.cmbDateRange = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.dgList = new DevExpress.XtraGrid.GridControl();
            this.cmsExport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miUploadToKSeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miCreateSession = new System.Windows.Forms.ToolStripMenuItem();
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.drukujToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gvList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NUMER_REF = new DevExpress.XtraGrid.Columns.GridColumn();
            this.STATUS_NAZWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PROCENT_REALIZACJI = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ILOSC_WSZYSTKICH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ILOSC_ZAREJESTROWANYCH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ILOSC_NIEWYSLANYCH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ILOSC_PRZETWARZANYCH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ILOSC_BLEDNYCH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DATA_UTWORZENIA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UTWORZYL = new DevExpress.XtraGrid.Columns.GridColumn();
            this.KOMENTARZ = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.lbFilter = new DevExpress.XtraEditors.LabelControl();
            this.btnImport = new DevExpress.XtraEditors.SimpleButton();
            this.filterListCtrl1 = new FilterListCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxHideRealized.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.cmsExport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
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
            this.labelControl1.Size = new System.Drawing.Size(118, 29);
            this.labelControl1.TabIndex = 80;
            this.labelControl1.Text = "Sesje KSeF";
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
            this.panelControl1.Controls.Add(this.cbxHideRealized);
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
            // cbxHideRealized
            // 
            this.cbxHideRealized.Location = new System.Drawing.Point(17, 97);
            this.cbxHideRealized.Name = "cbxHideRealized";
            this.cbxHideRealized.Properties.Caption = "Ukryj całkowicie zrealizowane";
            this.cbxHideRealized.Size = new System.Drawing.Size(251, 20);
            this.cbxHideRealized.TabIndex = 36;
            this.cbxHideRealized.Tag = "110";
            this.cbxHideRealized.CheckedChanged += new System.EventHandler(this.cbxHideRealized_CheckedChanged);
            // 
            // dtpDate
            // 
            this.dtpDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDate.EditValue = null;
            this.dtpDate.Location = new System.Drawing.Point(17, 65);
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
            this.cmbDateRange.Location = new System.Drawing.Point(17, 35);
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
            this.labelControl2.Location = new System.Drawing.Point(17, 13);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(79, 13);
            this.labelControl2.TabIndex = 14;
            this.labelControl2.Text = "Data utworzenia";
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(179, 129);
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
            this.gridView1});
            this.dgList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgList_KeyDown);
            // 
            // cmsExport
            // 
            this.cmsExport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miUploadToKSeF,
            this.miCreateSession,
            this.miEdit,
            this.miDelete,
            this.toolStripMenuItem1,
            this.drukujToolStripMenuItem});
            this.cmsExport.Name = "cmsImport";
            this.cmsExport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsExport.Size = new System.Drawing.Size(237, 120);
            this.cmsExport.Opening += new System.ComponentModel.CancelEventHandler(this.cmsImport_Opening);
            // 
            // miUploadToKSeF
            // 
            this.miUploadToKSeF.Name = "miUploadToKSeF";
            this.miUploadToKSeF.Size = new System.Drawing.Size(236, 22);
            this.miUploadToKSeF.Text = "Utwórz sesję i wyślij do KSeF";
            this.miUploadToKSeF.Click += new System.EventHandler(this.miUploadToKSeF_Click);
            // 
            // miCreateSession
            // 
            this.miCreateSession.Name = "miCreateSession";
            this.miCreateSession.Size = new System.Drawing.Size(236, 22);
            this.miCreateSession.Text = "Utwórz niezarejestrowaną sesję";
            this.miCreateSession.Click += new System.EventHandler(this.miCreateSession_Click);
            // 
            // miEdit
            // 
            this.miEdit.Name = "miEdit";
            this.miEdit.Size = new System.Drawing.Size(236, 22);
            this.miEdit.Text = "Edytuj";
            this.miEdit.Click += new System.EventHandler(this.miEdit_Click);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.Size = new System.Drawing.Size(236, 22);
            this.miDelete.Text = "Usuń";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(233, 6);
            // 
            // drukujToolStripMenuItem
            // 
            this.drukujToolStripMenuItem.Name = "drukujToolStripMenuItem";
            this.drukujToolStripMenuItem.Size = new System.Drawing.Size(236, 22);
            this.drukujToolStripMenuItem.Text = "Drukuj";
            this.drukujToolStripMenuItem.Click += new System.EventHandler(this.drukujToolStripMenuItem_Click);
            // 
            // gvList
            // 
            this.gvList.Appearance.Preview.ForeColor = System.Drawing.Color.Red;
            this.gvList.Appearance.Preview.Options.UseForeColor = true;
            this.gvList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.NUMER_REF,
            this.STATUS_NAZWA,
            this.PROCENT_REALIZACJI,
            this.ILOSC_WSZYSTKICH,
            this.ILOSC_ZAREJESTROWANYCH,
            this.ILOSC_NIEWYSLANYCH,
            this.ILOSC_PRZETWARZANYCH,
            this.ILOSC_BLEDNYCH,
            this.DATA_UTWORZENIA,
            this.UTWORZYL,
            this.KOMENTARZ});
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
            this.gvList.OptionsSelection.MultiSelect = true;
            this.gvList.OptionsView.AutoCalcPreviewLineCount = true;
            this.gvList.OptionsView.ColumnAutoWidth = false;
            this.gvList.OptionsView.ShowFooter = true;
            this.gvList.PreviewFieldName = "BLAD";
            this.gvList.PreviewIndent = 23;
            this.gvList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvList_KeyDown);
            this.gvList.DoubleClick += new System.EventHandler(this.gvList_DoubleClick);
            // 
            // NUMER_REF
            // 
            this.NUMER_REF.Caption = "Nr referencyjny";
            this.NUMER_REF.FieldName = "NUMER_REF";
            this.NUMER_REF.Name = "NUMER_REF";
            this.NUMER_REF.Visible = true;
            this.NUMER_REF.VisibleIndex = 0;
            this.NUMER_REF.Width = 250;
            // 
            // STATUS_NAZWA
            // 
            this.STATUS_NAZWA.Caption = "Status";
            this.STATUS_NAZWA.FieldName = "STATUS_NAZWA";
            this.STATUS_NAZWA.Name = "STATUS_NAZWA";
            this.STATUS_NAZWA.Visible = true;
            this.STATUS_NAZWA.VisibleIndex = 1;
            this.STATUS_NAZWA.Width = 250;
            // 
            // PROCENT_REALIZACJI
            // 
            this.PROCENT_REALIZACJI.Caption = "Realizacja [%]";
            this.PROCENT_REALIZACJI.DisplayFormat.FormatString = "P0";
            this.PROCENT_REALIZACJI.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.PROCENT_REALIZACJI.FieldName = "PROCENT_REALIZACJI";
            this.PROCENT_REALIZACJI.Name = "PROCENT_REALIZACJI";
            this.PROCENT_REALIZACJI.Visible = true;
            this.PROCENT_REALIZACJI.VisibleIndex = 2;
            // 
            // ILOSC_WSZYSTKICH
            // 
            this.ILOSC_WSZYSTKICH.Caption = "Wszystkie";
            this.ILOSC_WSZYSTKICH.FieldName = "ILOSC_WSZYSTKICH";
            this.ILOSC_WSZYSTKICH.Name = "ILOSC_WSZYSTKICH";
            this.ILOSC_WSZYSTKICH.Visible = true;
            this.ILOSC_WSZYSTKICH.VisibleIndex = 3;
            // 
            // ILOSC_ZAREJESTROWANYCH
            // 
            this.ILOSC_ZAREJESTROWANYCH.Caption = "Zarejestrowane w KSeF";
            this.ILOSC_ZAREJESTROWANYCH.FieldName = "ILOSC_ZAREJESTROWANYCH";
            this.ILOSC_ZAREJESTROWANYCH.Name = "ILOSC_ZAREJESTROWANYCH";
            this.ILOSC_ZAREJESTROWANYCH.Visible = true;
            this.ILOSC_ZAREJESTROWANYCH.VisibleIndex = 4;
            // 
            // ILOSC_NIEWYSLANYCH
            // 
            this.ILOSC_NIEWYSLANYCH.Caption = "Niewysłane do KSeF";
            this.ILOSC_NIEWYSLANYCH.FieldName = "ILOSC_NIEWYSLANYCH";
            this.ILOSC_NIEWYSLANYCH.Name = "ILOSC_NIEWYSLANYCH";
            this.ILOSC_NIEWYSLANYCH.Visible = true;
            this.ILOSC_NIEWYSLANYCH.VisibleIndex = 5;
            // 
            // ILOSC_PRZETWARZANYCH
            // 
            this.ILOSC_PRZETWARZANYCH.Caption = "Przetwarzane prze KSeF";
            this.ILOSC_PRZETWARZANYCH.FieldName = "ILOSC_PRZETWARZANYCH";
            this.ILOSC_PRZETWARZANYCH.Name = "ILOSC_PRZETWARZANYCH";
            this.ILOSC_PRZETWARZANYCH.Visible = true;
            this.ILOSC_PRZETWARZANYCH.VisibleIndex = 6;
            // 
            // ILOSC_BLEDNYCH
            // 
            this.ILOSC_BLEDNYCH.Caption = "Błędne";
            this.ILOSC_BLEDNYCH.FieldName = "ILOSC_BLEDNYCH";
            this.ILOSC_BLEDNYCH.Name = "ILOSC_BLEDNYCH";
            this.ILOSC_BLEDNYCH.Visible = true;
            this.ILOSC_BLEDNYCH.VisibleIndex = 7;
            // 
            // DATA_UTWORZENIA
            // 
            this.DATA_UTWORZENIA.AppearanceCell.Options.UseTextOptions = true;
            this.DATA_UTWORZENIA.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.DATA_UTWORZENIA.Caption = "Data utworzenia";
            this.DATA_UTWORZENIA.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.DATA_UTWORZENIA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DATA_UTWORZENIA.FieldName = "DATA_UTWORZENIA";
            this.DATA_UTWORZENIA.Name = "DATA_UTWORZENIA";
            this.DATA_UTWORZENIA.Visible = true;
            this.DATA_UTWORZENIA.VisibleIndex = 8;
            this.DATA_UTWORZENIA.Width = 110;
            // 
            // UTWORZYL
            // 
            this.UTWORZYL.Caption = "Utworzył";
            this.UTWORZYL.FieldName = "UTWORZYL";
            this.UTWORZYL.Name = "UTWORZYL";
            this.UTWORZYL.Visible = true;
            this.UTWORZYL.VisibleIndex = 9;
            // 
            // KOMENTARZ
            // 
            this.KOMENTARZ.Caption = "Komentarz";
            this.KOMENTARZ.FieldName = "KOMENTARZ";
            this.KOMENTARZ.Name = "KOMENTARZ";
            this.KOMENTARZ.Visible = true;
            this.KOMENTARZ.VisibleIndex = 10;
            this.KOMENTARZ.Width = 300;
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
            this.btnImport.Text = "Wyślij do KSeF";
            this.btnImport.Click += new System.EventHandler(this.miUploadToKSeF_Click);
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
            // ExportKSeFSessionsCtrl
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
            this.Name = "ExportKSeFSessionsCtrl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(1049, 713);
            this.OnClose += new BaseControl.OnCloseDelegate(this.ExportKSeFSessionsCtrl_OnClose);
            this.OnShown += new BaseControl.OnShownDelegate(this.ExportKSeFSessionsCtrl_OnShown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxHideRealized.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.cmsExport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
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
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn STATUS_NAZWA;
        private DevExpress.XtraGrid.Columns.GridColumn NUMER_REF;
        private DevExpress.XtraGrid.Columns.GridColumn KOMENTARZ;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraEditors.LabelControl lbFilter;
        private DevExpress.XtraEditors.SimpleButton btnImport;
        private FilterListCtrl filterListCtrl1;
        private System.Windows.Forms.ContextMenuStrip cmsExport;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_UTWORZENIA;
        private DevExpress.XtraGrid.Columns.GridColumn UTWORZYL;
        private System.Windows.Forms.ToolStripMenuItem miUploadToKSeF;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem drukujToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miEdit;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private System.Windows.Forms.ToolStripMenuItem miCreateSession;
        private DevExpress.XtraGrid.Columns.GridColumn ILOSC_WSZYSTKICH;
        private DevExpress.XtraGrid.Columns.GridColumn ILOSC_ZAREJESTROWANYCH;
        private DevExpress.XtraGrid.Columns.GridColumn ILOSC_NIEWYSLANYCH;
        private DevExpress.XtraGrid.Columns.GridColumn ILOSC_PRZETWARZANYCH;
        private DevExpress.XtraGrid.Columns.GridColumn ILOSC_BLEDNYCH;
        private DevExpress.XtraGrid.Columns.GridColumn PROCENT_REALIZACJI;
        private DevExpress.XtraEditors.CheckEdit cbxHideRealized;
    }
}
