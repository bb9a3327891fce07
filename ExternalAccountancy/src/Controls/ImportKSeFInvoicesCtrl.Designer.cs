namespace ExternalAccountancy.Controls
{
    partial class ImportKSeFInvoicesCtrl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule1 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression1 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraGrid.GridFormatRule gridFormatRule2 = new DevExpress.XtraGrid.GridFormatRule();
            DevExpress.XtraEditors.FormatConditionRuleExpression formatConditionRuleExpression2 = new DevExpress.XtraEditors.FormatConditionRuleExpression();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportKSeFInvoicesCtrl));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.cmbDocKind = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.cbxStatusN1 = new DevExpress.XtraEditors.CheckEdit();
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
            this.cmsImport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miDownloadFromKSeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetDocumentCode = new System.Windows.Forms.ToolStripMenuItem();
            this.miChangeStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.miChangeStatusReady = new System.Windows.Forms.ToolStripMenuItem();
            this.miChangeStatusIgnore = new System.Windows.Forms.ToolStripMenuItem();
            this.miHtmlPrew = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.miRegisterInRaksSQL = new System.Windows.Forms.ToolStripMenuItem();
            this.miRegisterSelectedInRaksSQL = new System.Windows.Forms.ToolStripMenuItem();
            this.miVerifyRegistered = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.miImportFromXml = new System.Windows.Forms.ToolStripMenuItem();
            this.miExportAsXml = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.drukujToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gvList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.RODZAJ_DOK = new DevExpress.XtraGrid.Columns.GridColumn();
            this.KOD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.OPIS_KODU = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ISSUEDATE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PERMANENTSTORAGEDATE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INVOICINGDATE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ACQUISITIONDATE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.KSEFNUMBER = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INVOICENUMBER = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SELLER_NIP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SELLER_NAME = new DevExpress.XtraGrid.Columns.GridColumn();
            this.BUYER_IDENTIFIER_TYPE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.BUYER_IDENTIFIER_VALUE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.BUYER_NAME = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NETAMOUNT = new DevExpress.XtraGrid.Columns.GridColumn();
            this.GROSSAMOUNT = new DevExpress.XtraGrid.Columns.GridColumn();
            this.VATAMOUNT = new DevExpress.XtraGrid.Columns.GridColumn();
            this.CURRENCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INVOICINGMODE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INVOICETYPE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FORMCODE_SYSTEMCODE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FORMCODE_SCHEMAVERSION = new DevExpress.XtraGrid.Columns.GridColumn();
            this.FORMCODE_VALUE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ISSELFINVOICING = new DevExpress.XtraGrid.Columns.GridColumn();
            this.HASATTACHMENT = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INVOICEHASH = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INTERNALSTATUS_NAME = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INTERNALSTATUSDATE = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INTERNALSTATUSUSER = new DevExpress.XtraGrid.Columns.GridColumn();
            this.INTERNALERROR = new DevExpress.XtraGrid.Columns.GridColumn();
            this.BLAD_KSIEGOWANIA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UWAGI = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gvLeftFuel = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.RODZAJ_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.POZOSTALA_ILOSC_PALIWA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.lbFilter = new DevExpress.XtraEditors.LabelControl();
            this.btnImport = new DevExpress.XtraEditors.SimpleButton();
            this.filterListCtrl1 = new FilterListCtrl();
            this.btnRegisterInRaks = new DevExpress.XtraEditors.SimpleButton();
            this.cmsComments = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDocKind.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatusN1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus0.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.cmsImport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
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
            this.labelControl1.Size = new System.Drawing.Size(160, 29);
            this.labelControl1.TabIndex = 80;
            this.labelControl1.Text = "Faktury z KSeF";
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
            this.panelControl1.Controls.Add(this.cmbDocKind);
            this.panelControl1.Controls.Add(this.labelControl4);
            this.panelControl1.Controls.Add(this.cbxStatusN1);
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
            this.panelControl1.Size = new System.Drawing.Size(285, 606);
            this.panelControl1.TabIndex = 0;
            // 
            // cmbDocKind
            // 
            this.cmbDocKind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDocKind.Location = new System.Drawing.Point(17, 36);
            this.cmbDocKind.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbDocKind.Name = "cmbDocKind";
            this.cmbDocKind.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbDocKind.Properties.Items.AddRange(new object[] {
            "[Wszystkie]",
            "Sprzedaż",
            "Zakupy  "});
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
            // cbxStatusN1
            // 
            this.cbxStatusN1.Location = new System.Drawing.Point(16, 274);
            this.cbxStatusN1.Name = "cbxStatusN1";
            this.cbxStatusN1.Properties.Caption = "Błędy zapisu nagłówka";
            this.cbxStatusN1.Size = new System.Drawing.Size(251, 20);
            this.cbxStatusN1.TabIndex = 41;
            this.cbxStatusN1.Tag = "4";
            this.cbxStatusN1.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus3
            // 
            this.cbxStatus3.Location = new System.Drawing.Point(17, 248);
            this.cbxStatus3.Name = "cbxStatus3";
            this.cbxStatus3.Properties.Caption = "Zarejestrowano";
            this.cbxStatus3.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus3.TabIndex = 39;
            this.cbxStatus3.Tag = "3";
            this.cbxStatus3.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus2
            // 
            this.cbxStatus2.Location = new System.Drawing.Point(16, 222);
            this.cbxStatus2.Name = "cbxStatus2";
            this.cbxStatus2.Properties.Caption = "Ignoruj";
            this.cbxStatus2.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus2.TabIndex = 38;
            this.cbxStatus2.Tag = "2";
            this.cbxStatus2.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // cbxStatus1
            // 
            this.cbxStatus1.Location = new System.Drawing.Point(16, 196);
            this.cbxStatus1.Name = "cbxStatus1";
            this.cbxStatus1.Properties.Caption = "Gotowe do rejestracji";
            this.cbxStatus1.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus1.TabIndex = 37;
            this.cbxStatus1.Tag = "1";
            this.cbxStatus1.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(17, 151);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(31, 13);
            this.labelControl3.TabIndex = 36;
            this.labelControl3.Text = "Status";
            // 
            // cbxStatus0
            // 
            this.cbxStatus0.Location = new System.Drawing.Point(16, 170);
            this.cbxStatus0.Name = "cbxStatus0";
            this.cbxStatus0.Properties.Caption = "Poprawnie pobrano z KSeF";
            this.cbxStatus0.Size = new System.Drawing.Size(251, 20);
            this.cbxStatus0.TabIndex = 35;
            this.cbxStatus0.Tag = "0";
            this.cbxStatus0.CheckedChanged += new System.EventHandler(this.cbxStatus_CheckedChanged);
            // 
            // dtpDate
            // 
            this.dtpDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDate.EditValue = null;
            this.dtpDate.Location = new System.Drawing.Point(17, 119);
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
            this.cmbDateRange.Location = new System.Drawing.Point(17, 89);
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
            this.labelControl2.Location = new System.Drawing.Point(17, 67);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(123, 13);
            this.labelControl2.TabIndex = 14;
            this.labelControl2.Text = "Data wystawienia faktury";
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(181, 357);
            this.btnClear.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(88, 27);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "Wyczyść";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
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
            this.repositoryItemCheckEdit1,
            this.repositoryItemButtonEdit1});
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
            this.miDownloadFromKSeF,
            this.miSetDocumentCode,
            this.miChangeStatus,
            this.miHtmlPrew,
            this.miDelete,
            this.toolStripMenuItem3,
            this.miRegisterInRaksSQL,
            this.miRegisterSelectedInRaksSQL,
            this.miVerifyRegistered,
            this.toolStripMenuItem2,
            this.miImportFromXml,
            this.miExportAsXml,
            this.toolStripMenuItem1,
            this.drukujToolStripMenuItem});
            this.cmsImport.Name = "cmsImport";
            this.cmsImport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsImport.Size = new System.Drawing.Size(264, 264);
            this.cmsImport.Opening += new System.ComponentModel.CancelEventHandler(this.cmsImport_Opening);
            // 
            // miDownloadFromKSeF
            // 
            this.miDownloadFromKSeF.Name = "miDownloadFromKSeF";
            this.miDownloadFromKSeF.Size = new System.Drawing.Size(263, 22);
            this.miDownloadFromKSeF.Text = "Pobierz z KSeF";
            this.miDownloadFromKSeF.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // miSetDocumentCode
            // 
            this.miSetDocumentCode.Name = "miSetDocumentCode";
            this.miSetDocumentCode.Size = new System.Drawing.Size(263, 22);
            this.miSetDocumentCode.Text = "Ustaw kod dokumentu";
            // 
            // miChangeStatus
            // 
            this.miChangeStatus.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miChangeStatusReady,
            this.miChangeStatusIgnore});
            this.miChangeStatus.Name = "miChangeStatus";
            this.miChangeStatus.Size = new System.Drawing.Size(263, 22);
            this.miChangeStatus.Text = "Zmień status na";
            // 
            // miChangeStatusReady
            // 
            this.miChangeStatusReady.Name = "miChangeStatusReady";
            this.miChangeStatusReady.Size = new System.Drawing.Size(185, 22);
            this.miChangeStatusReady.Text = "Gotowy do rejestracji";
            this.miChangeStatusReady.Click += new System.EventHandler(this.miChangeStatusReady_Click);
            // 
            // miChangeStatusIgnore
            // 
            this.miChangeStatusIgnore.Name = "miChangeStatusIgnore";
            this.miChangeStatusIgnore.Size = new System.Drawing.Size(185, 22);
            this.miChangeStatusIgnore.Text = "Ignoruj";
            this.miChangeStatusIgnore.Click += new System.EventHandler(this.miChangeStatusIgnore_Click);
            // 
            // miHtmlPrew
            // 
            this.miHtmlPrew.Name = "miHtmlPrew";
            this.miHtmlPrew.Size = new System.Drawing.Size(263, 22);
            this.miHtmlPrew.Text = "Podgląd HTML";
            this.miHtmlPrew.Click += new System.EventHandler(this.miHtmlPrew_Click);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.Size = new System.Drawing.Size(263, 22);
            this.miDelete.Text = "Usuń";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(260, 6);
            // 
            // miRegisterInRaksSQL
            // 
            this.miRegisterInRaksSQL.Name = "miRegisterInRaksSQL";
            this.miRegisterInRaksSQL.Size = new System.Drawing.Size(263, 22);
            this.miRegisterInRaksSQL.Text = "Zarejestruj w RaksSQL";
            this.miRegisterInRaksSQL.Click += new System.EventHandler(this.btnRegisterInRaks_Click);
            // 
            // miRegisterSelectedInRaksSQL
            // 
            this.miRegisterSelectedInRaksSQL.Name = "miRegisterSelectedInRaksSQL";
            this.miRegisterSelectedInRaksSQL.Size = new System.Drawing.Size(263, 22);
            this.miRegisterSelectedInRaksSQL.Text = "Zarejestruj zaznaczone w RaksSQL";
            this.miRegisterSelectedInRaksSQL.Click += new System.EventHandler(this.miRegisterSelectedInRaksSQL_Click);
            // 
            // miVerifyRegistered
            // 
            this.miVerifyRegistered.Name = "miVerifyRegistered";
            this.miVerifyRegistered.Size = new System.Drawing.Size(263, 22);
            this.miVerifyRegistered.Text = "Zweryfikuj statusy zarejestrowanych";
            this.miVerifyRegistered.Click += new System.EventHandler(this.miVerifyRegistered_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(260, 6);
            // 
            // miImportFromXml
            // 
            this.miImportFromXml.Name = "miImportFromXml";
            this.miImportFromXml.Size = new System.Drawing.Size(263, 22);
            this.miImportFromXml.Text = "Wczytaj z pliku XML";
            this.miImportFromXml.Click += new System.EventHandler(this.miImportFromXml_Click);
            // 
            // miExportAsXml
            // 
            this.miExportAsXml.Name = "miExportAsXml";
            this.miExportAsXml.Size = new System.Drawing.Size(263, 22);
            this.miExportAsXml.Text = "Zapisz do pliku XML";
            this.miExportAsXml.Click += new System.EventHandler(this.miExportAsXml_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(260, 6);
            // 
            // drukujToolStripMenuItem
            // 
            this.drukujToolStripMenuItem.Name = "drukujToolStripMenuItem";
            this.drukujToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.drukujToolStripMenuItem.Text = "Drukuj";
            this.drukujToolStripMenuItem.Click += new System.EventHandler(this.drukujToolStripMenuItem_Click);
            // 
            // gvList
            // 
            this.gvList.Appearance.Preview.ForeColor = System.Drawing.Color.Red;
            this.gvList.Appearance.Preview.Options.UseForeColor = true;
            this.gvList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.RODZAJ_DOK,
            this.KOD,
            this.OPIS_KODU,
            this.ISSUEDATE,
            this.PERMANENTSTORAGEDATE,
            this.INVOICINGDATE,
            this.ACQUISITIONDATE,
            this.KSEFNUMBER,
            this.INVOICENUMBER,
            this.SELLER_NIP,
            this.SELLER_NAME,
            this.BUYER_IDENTIFIER_TYPE,
            this.BUYER_IDENTIFIER_VALUE,
            this.BUYER_NAME,
            this.NETAMOUNT,
            this.GROSSAMOUNT,
            this.VATAMOUNT,
            this.CURRENCY,
            this.INVOICINGMODE,
            this.INVOICETYPE,
            this.FORMCODE_SYSTEMCODE,
            this.FORMCODE_SCHEMAVERSION,
            this.FORMCODE_VALUE,
            this.ISSELFINVOICING,
            this.HASATTACHMENT,
            this.INVOICEHASH,
            this.INTERNALSTATUS_NAME,
            this.INTERNALSTATUSDATE,
            this.INTERNALSTATUSUSER,
            this.INTERNALERROR,
            this.BLAD_KSIEGOWANIA,
            this.UWAGI});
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
            // RODZAJ_DOK
            // 
            this.RODZAJ_DOK.Caption = "Rodzaj dokumentu";
            this.RODZAJ_DOK.FieldName = "RODZAJ_DOK";
            this.RODZAJ_DOK.Name = "RODZAJ_DOK";
            this.RODZAJ_DOK.OptionsColumn.AllowEdit = false;
            this.RODZAJ_DOK.Visible = true;
            this.RODZAJ_DOK.VisibleIndex = 0;
            // 
            // KOD
            // 
            this.KOD.AppearanceCell.Options.UseTextOptions = true;
            this.KOD.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.KOD.Caption = "Kod dokumentu";
            this.KOD.FieldName = "KOD";
            this.KOD.Name = "KOD";
            this.KOD.OptionsColumn.AllowEdit = false;
            this.KOD.Visible = true;
            this.KOD.VisibleIndex = 1;
            this.KOD.Width = 50;
            // 
            // OPIS_KODU
            // 
            this.OPIS_KODU.Caption = "Opis kodu dokumentu";
            this.OPIS_KODU.FieldName = "OPIS_KODU";
            this.OPIS_KODU.Name = "OPIS_KODU";
            this.OPIS_KODU.OptionsColumn.AllowEdit = false;
            this.OPIS_KODU.Width = 100;
            // 
            // ISSUEDATE
            // 
            this.ISSUEDATE.AppearanceCell.Options.UseTextOptions = true;
            this.ISSUEDATE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.ISSUEDATE.Caption = "Data wystawienia";
            this.ISSUEDATE.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.ISSUEDATE.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ISSUEDATE.FieldName = "ISSUEDATE";
            this.ISSUEDATE.Name = "ISSUEDATE";
            this.ISSUEDATE.OptionsColumn.AllowEdit = false;
            this.ISSUEDATE.Visible = true;
            this.ISSUEDATE.VisibleIndex = 2;
            this.ISSUEDATE.Width = 80;
            // 
            // PERMANENTSTORAGEDATE
            // 
            this.PERMANENTSTORAGEDATE.AppearanceCell.Options.UseTextOptions = true;
            this.PERMANENTSTORAGEDATE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.PERMANENTSTORAGEDATE.Caption = "Data zapisania w KSeF";
            this.PERMANENTSTORAGEDATE.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.PERMANENTSTORAGEDATE.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.PERMANENTSTORAGEDATE.FieldName = "PERMANENTSTORAGEDATE";
            this.PERMANENTSTORAGEDATE.Name = "PERMANENTSTORAGEDATE";
            this.PERMANENTSTORAGEDATE.OptionsColumn.AllowEdit = false;
            this.PERMANENTSTORAGEDATE.Visible = true;
            this.PERMANENTSTORAGEDATE.VisibleIndex = 3;
            this.PERMANENTSTORAGEDATE.Width = 110;
            // 
            // INVOICINGDATE
            // 
            this.INVOICINGDATE.AppearanceCell.Options.UseTextOptions = true;
            this.INVOICINGDATE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.INVOICINGDATE.Caption = "INVOICINGDATE";
            this.INVOICINGDATE.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.INVOICINGDATE.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.INVOICINGDATE.FieldName = "INVOICINGDATE";
            this.INVOICINGDATE.Name = "INVOICINGDATE";
            this.INVOICINGDATE.OptionsColumn.AllowEdit = false;
            this.INVOICINGDATE.Width = 87;
            // 
            // ACQUISITIONDATE
            // 
            this.ACQUISITIONDATE.AppearanceCell.Options.UseTextOptions = true;
            this.ACQUISITIONDATE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.ACQUISITIONDATE.Caption = "ACQUISITIONDATE";
            this.ACQUISITIONDATE.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.ACQUISITIONDATE.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ACQUISITIONDATE.FieldName = "ACQUISITIONDATE";
            this.ACQUISITIONDATE.Name = "ACQUISITIONDATE";
            this.ACQUISITIONDATE.OptionsColumn.AllowEdit = false;
            this.ACQUISITIONDATE.Width = 87;
            // 
            // KSEFNUMBER
            // 
            this.KSEFNUMBER.Caption = "Nr KSeF";
            this.KSEFNUMBER.FieldName = "KSEFNUMBER";
            this.KSEFNUMBER.Name = "KSEFNUMBER";
            this.KSEFNUMBER.OptionsColumn.AllowEdit = false;
            this.KSEFNUMBER.Visible = true;
            this.KSEFNUMBER.VisibleIndex = 4;
            this.KSEFNUMBER.Width = 150;
            // 
            // INVOICENUMBER
            // 
            this.INVOICENUMBER.Caption = "Nr faktury";
            this.INVOICENUMBER.FieldName = "INVOICENUMBER";
            this.INVOICENUMBER.Name = "INVOICENUMBER";
            this.INVOICENUMBER.OptionsColumn.AllowEdit = false;
            this.INVOICENUMBER.Visible = true;
            this.INVOICENUMBER.VisibleIndex = 5;
            this.INVOICENUMBER.Width = 100;
            // 
            // SELLER_NIP
            // 
            this.SELLER_NIP.Caption = "Nip sprzedawcy";
            this.SELLER_NIP.FieldName = "SELLER_NIP";
            this.SELLER_NIP.Name = "SELLER_NIP";
            this.SELLER_NIP.OptionsColumn.AllowEdit = false;
            this.SELLER_NIP.Visible = true;
            this.SELLER_NIP.VisibleIndex = 6;
            this.SELLER_NIP.Width = 87;
            // 
            // SELLER_NAME
            // 
            this.SELLER_NAME.Caption = "Nazwa sprzedawcy";
            this.SELLER_NAME.FieldName = "SELLER_NAME";
            this.SELLER_NAME.Name = "SELLER_NAME";
            this.SELLER_NAME.OptionsColumn.AllowEdit = false;
            this.SELLER_NAME.Visible = true;
            this.SELLER_NAME.VisibleIndex = 7;
            this.SELLER_NAME.Width = 87;
            // 
            // BUYER_IDENTIFIER_TYPE
            // 
            this.BUYER_IDENTIFIER_TYPE.Caption = "Typ identyfikatora nabywcy";
            this.BUYER_IDENTIFIER_TYPE.FieldName = "BUYER_IDENTIFIER_TYPE";
            this.BUYER_IDENTIFIER_TYPE.Name = "BUYER_IDENTIFIER_TYPE";
            this.BUYER_IDENTIFIER_TYPE.OptionsColumn.AllowEdit = false;
            this.BUYER_IDENTIFIER_TYPE.Visible = true;
            this.BUYER_IDENTIFIER_TYPE.VisibleIndex = 8;
            this.BUYER_IDENTIFIER_TYPE.Width = 50;
            // 
            // BUYER_IDENTIFIER_VALUE
            // 
            this.BUYER_IDENTIFIER_VALUE.Caption = "Identyfikator nabywcy";
            this.BUYER_IDENTIFIER_VALUE.FieldName = "BUYER_IDENTIFIER_VALUE";
            this.BUYER_IDENTIFIER_VALUE.Name = "BUYER_IDENTIFIER_VALUE";
            this.BUYER_IDENTIFIER_VALUE.OptionsColumn.AllowEdit = false;
            this.BUYER_IDENTIFIER_VALUE.Visible = true;
            this.BUYER_IDENTIFIER_VALUE.VisibleIndex = 9;
            this.BUYER_IDENTIFIER_VALUE.Width = 87;
            // 
            // BUYER_NAME
            // 
            this.BUYER_NAME.Caption = "Nazwa nabywcy";
            this.BUYER_NAME.FieldName = "BUYER_NAME";
            this.BUYER_NAME.Name = "BUYER_NAME";
            this.BUYER_NAME.OptionsColumn.AllowEdit = false;
            this.BUYER_NAME.Visible = true;
            this.BUYER_NAME.VisibleIndex = 10;
            this.BUYER_NAME.Width = 87;
            // 
            // NETAMOUNT
            // 
            this.NETAMOUNT.Caption = "Netto";
            this.NETAMOUNT.DisplayFormat.FormatString = "N2";
            this.NETAMOUNT.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.NETAMOUNT.FieldName = "NETAMOUNT";
            this.NETAMOUNT.Name = "NETAMOUNT";
            this.NETAMOUNT.OptionsColumn.AllowEdit = false;
            this.NETAMOUNT.Visible = true;
            this.NETAMOUNT.VisibleIndex = 11;
            // 
            // GROSSAMOUNT
            // 
            this.GROSSAMOUNT.Caption = "Brutto";
            this.GROSSAMOUNT.DisplayFormat.FormatString = "N2";
            this.GROSSAMOUNT.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.GROSSAMOUNT.FieldName = "GROSSAMOUNT";
            this.GROSSAMOUNT.Name = "GROSSAMOUNT";
            this.GROSSAMOUNT.OptionsColumn.AllowEdit = false;
            this.GROSSAMOUNT.Visible = true;
            this.GROSSAMOUNT.VisibleIndex = 12;
            this.GROSSAMOUNT.Width = 70;
            // 
            // VATAMOUNT
            // 
            this.VATAMOUNT.Caption = "Vat";
            this.VATAMOUNT.DisplayFormat.FormatString = "N2";
            this.VATAMOUNT.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.VATAMOUNT.FieldName = "VATAMOUNT";
            this.VATAMOUNT.Name = "VATAMOUNT";
            this.VATAMOUNT.OptionsColumn.AllowEdit = false;
            this.VATAMOUNT.Visible = true;
            this.VATAMOUNT.VisibleIndex = 13;
            this.VATAMOUNT.Width = 70;
            // 
            // CURRENCY
            // 
            this.CURRENCY.AppearanceCell.Options.UseTextOptions = true;
            this.CURRENCY.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.CURRENCY.Caption = "Waluta";
            this.CURRENCY.FieldName = "CURRENCY";
            this.CURRENCY.Name = "CURRENCY";
            this.CURRENCY.OptionsColumn.AllowEdit = false;
            this.CURRENCY.Visible = true;
            this.CURRENCY.VisibleIndex = 14;
            this.CURRENCY.Width = 50;
            // 
            // INVOICINGMODE
            // 
            this.INVOICINGMODE.AppearanceCell.Options.UseTextOptions = true;
            this.INVOICINGMODE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.INVOICINGMODE.Caption = "Tryb wysyłki faktury";
            this.INVOICINGMODE.FieldName = "INVOICINGMODE";
            this.INVOICINGMODE.Name = "INVOICINGMODE";
            this.INVOICINGMODE.OptionsColumn.AllowEdit = false;
            this.INVOICINGMODE.Visible = true;
            this.INVOICINGMODE.VisibleIndex = 15;
            this.INVOICINGMODE.Width = 50;
            // 
            // INVOICETYPE
            // 
            this.INVOICETYPE.AppearanceCell.Options.UseTextOptions = true;
            this.INVOICETYPE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.INVOICETYPE.Caption = "Typ";
            this.INVOICETYPE.FieldName = "INVOICETYPE";
            this.INVOICETYPE.Name = "INVOICETYPE";
            this.INVOICETYPE.OptionsColumn.AllowEdit = false;
            this.INVOICETYPE.Visible = true;
            this.INVOICETYPE.VisibleIndex = 16;
            this.INVOICETYPE.Width = 50;
            // 
            // FORMCODE_SYSTEMCODE
            // 
            this.FORMCODE_SYSTEMCODE.Caption = "FORMCODE_SYSTEMCODE";
            this.FORMCODE_SYSTEMCODE.FieldName = "FORMCODE_SYSTEMCODE";
            this.FORMCODE_SYSTEMCODE.Name = "FORMCODE_SYSTEMCODE";
            this.FORMCODE_SYSTEMCODE.OptionsColumn.AllowEdit = false;
            this.FORMCODE_SYSTEMCODE.Width = 87;
            // 
            // FORMCODE_SCHEMAVERSION
            // 
            this.FORMCODE_SCHEMAVERSION.Caption = "FORMCODE_SCHEMAVERSION";
            this.FORMCODE_SCHEMAVERSION.FieldName = "FORMCODE_SCHEMAVERSION";
            this.FORMCODE_SCHEMAVERSION.Name = "FORMCODE_SCHEMAVERSION";
            this.FORMCODE_SCHEMAVERSION.OptionsColumn.AllowEdit = false;
            this.FORMCODE_SCHEMAVERSION.Width = 87;
            // 
            // FORMCODE_VALUE
            // 
            this.FORMCODE_VALUE.Caption = "FORMCODE_VALUE";
            this.FORMCODE_VALUE.FieldName = "FORMCODE_VALUE";
            this.FORMCODE_VALUE.Name = "FORMCODE_VALUE";
            this.FORMCODE_VALUE.OptionsColumn.AllowEdit = false;
            this.FORMCODE_VALUE.Width = 87;
            // 
            // ISSELFINVOICING
            // 
            this.ISSELFINVOICING.Caption = "ISSELFINVOICING";
            this.ISSELFINVOICING.FieldName = "ISSELFINVOICING";
            this.ISSELFINVOICING.Name = "ISSELFINVOICING";
            this.ISSELFINVOICING.OptionsColumn.AllowEdit = false;
            this.ISSELFINVOICING.Width = 87;
            // 
            // HASATTACHMENT
            // 
            this.HASATTACHMENT.Caption = "HASATTACHMENT";
            this.HASATTACHMENT.FieldName = "HASATTACHMENT";
            this.HASATTACHMENT.Name = "HASATTACHMENT";
            this.HASATTACHMENT.OptionsColumn.AllowEdit = false;
            this.HASATTACHMENT.Width = 87;
            // 
            // INVOICEHASH
            // 
            this.INVOICEHASH.Caption = "INVOICEHASH";
            this.INVOICEHASH.FieldName = "INVOICEHASH";
            this.INVOICEHASH.Name = "INVOICEHASH";
            this.INVOICEHASH.OptionsColumn.AllowEdit = false;
            this.INVOICEHASH.Width = 87;
            // 
            // INTERNALSTATUS_NAME
            // 
            this.INTERNALSTATUS_NAME.Caption = "Status";
            this.INTERNALSTATUS_NAME.FieldName = "INTERNALSTATUS_NAME";
            this.INTERNALSTATUS_NAME.Name = "INTERNALSTATUS_NAME";
            this.INTERNALSTATUS_NAME.OptionsColumn.AllowEdit = false;
            this.INTERNALSTATUS_NAME.Visible = true;
            this.INTERNALSTATUS_NAME.VisibleIndex = 17;
            this.INTERNALSTATUS_NAME.Width = 100;
            // 
            // INTERNALSTATUSDATE
            // 
            this.INTERNALSTATUSDATE.AppearanceCell.Options.UseTextOptions = true;
            this.INTERNALSTATUSDATE.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.INTERNALSTATUSDATE.Caption = "Data statusu";
            this.INTERNALSTATUSDATE.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
            this.INTERNALSTATUSDATE.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.INTERNALSTATUSDATE.FieldName = "INTERNALSTATUSDATE";
            this.INTERNALSTATUSDATE.Name = "INTERNALSTATUSDATE";
            this.INTERNALSTATUSDATE.OptionsColumn.AllowEdit = false;
            this.INTERNALSTATUSDATE.Visible = true;
            this.INTERNALSTATUSDATE.VisibleIndex = 18;
            this.INTERNALSTATUSDATE.Width = 110;
            // 
            // INTERNALSTATUSUSER
            // 
            this.INTERNALSTATUSUSER.Caption = "Operator";
            this.INTERNALSTATUSUSER.FieldName = "INTERNALSTATUSUSER";
            this.INTERNALSTATUSUSER.Name = "INTERNALSTATUSUSER";
            this.INTERNALSTATUSUSER.OptionsColumn.AllowEdit = false;
            this.INTERNALSTATUSUSER.Visible = true;
            this.INTERNALSTATUSUSER.VisibleIndex = 19;
            // 
            // INTERNALERROR
            // 
            this.INTERNALERROR.Caption = "Błędy zapisu nagłówka";
            this.INTERNALERROR.FieldName = "INTERNALERROR";
            this.INTERNALERROR.Name = "INTERNALERROR";
            this.INTERNALERROR.OptionsColumn.AllowEdit = false;
            this.INTERNALERROR.Visible = true;
            this.INTERNALERROR.VisibleIndex = 20;
            this.INTERNALERROR.Width = 200;
            // 
            // BLAD_KSIEGOWANIA
            // 
            this.BLAD_KSIEGOWANIA.Caption = "Błąd ksiegowania";
            this.BLAD_KSIEGOWANIA.FieldName = "BLAD_KSIEGOWANIA";
            this.BLAD_KSIEGOWANIA.Name = "BLAD_KSIEGOWANIA";
            this.BLAD_KSIEGOWANIA.OptionsColumn.AllowEdit = false;
            this.BLAD_KSIEGOWANIA.Visible = true;
            this.BLAD_KSIEGOWANIA.VisibleIndex = 21;
            this.BLAD_KSIEGOWANIA.Width = 200;
            // 
            // UWAGI
            // 
            this.UWAGI.Caption = "Uwagi";
            this.UWAGI.ColumnEdit = this.repositoryItemButtonEdit1;
            this.UWAGI.FieldName = "UWAGI";
            this.UWAGI.Name = "UWAGI";
            this.UWAGI.Visible = true;
            this.UWAGI.VisibleIndex = 22;
            this.UWAGI.Width = 150;
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown, "", 13, true, true, true, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            this.repositoryItemButtonEdit1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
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
            this.btnImport.Location = new System.Drawing.Point(781, 664);
            this.btnImport.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(114, 40);
            this.btnImport.TabIndex = 84;
            this.btnImport.Text = "Pobierz z KSeF";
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
            // btnRegisterInRaks
            // 
            this.btnRegisterInRaks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRegisterInRaks.Location = new System.Drawing.Point(903, 664);
            this.btnRegisterInRaks.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnRegisterInRaks.Name = "btnRegisterInRaks";
            this.btnRegisterInRaks.Size = new System.Drawing.Size(137, 40);
            this.btnRegisterInRaks.TabIndex = 86;
            this.btnRegisterInRaks.Text = "Zarejestruj w RaksSQL";
            this.btnRegisterInRaks.Click += new System.EventHandler(this.btnRegisterInRaks_Click);
            // 
            // cmsComments
            // 
            this.cmsComments.Name = "cmsComments";
            this.cmsComments.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsComments.ShowImageMargin = false;
            this.cmsComments.Size = new System.Drawing.Size(36, 4);
            this.cmsComments.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmsComments_ItemClicked);
            // 
            // ImportKSeFInvoicesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRegisterInRaks);
            this.Controls.Add(this.filterListCtrl1);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.lbFilter);
            this.Controls.Add(this.btnImport);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ImportKSeFInvoicesCtrl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(1049, 713);
            this.OnClose += new BaseControl.OnCloseDelegate(this.ImportKSeFInvoicesCtrl_OnClose);
            this.OnShown += new BaseControl.OnShownDelegate(this.ImportKSeFInvoicesCtrl_OnShown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDocKind.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatusN1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxStatus0.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbDateRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.cmsImport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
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
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraEditors.LabelControl lbFilter;
        private DevExpress.XtraEditors.SimpleButton btnImport;
        private FilterListCtrl filterListCtrl1;
        private System.Windows.Forms.ContextMenuStrip cmsImport;
        private DevExpress.XtraGrid.Columns.GridColumn ISSUEDATE;
        private DevExpress.XtraGrid.Columns.GridColumn PERMANENTSTORAGEDATE;
        private DevExpress.XtraGrid.Columns.GridColumn INVOICINGDATE;
        private DevExpress.XtraGrid.Columns.GridColumn ACQUISITIONDATE;
        private DevExpress.XtraGrid.Columns.GridColumn KSEFNUMBER;
        private DevExpress.XtraGrid.Columns.GridColumn INVOICENUMBER;
        private DevExpress.XtraGrid.Columns.GridColumn SELLER_NIP;
        private DevExpress.XtraGrid.Columns.GridColumn SELLER_NAME;
        private DevExpress.XtraGrid.Columns.GridColumn BUYER_IDENTIFIER_TYPE;
        private DevExpress.XtraGrid.Columns.GridColumn BUYER_IDENTIFIER_VALUE;
        private DevExpress.XtraGrid.Columns.GridColumn BUYER_NAME;
        private DevExpress.XtraGrid.Columns.GridColumn NETAMOUNT;
        private DevExpress.XtraGrid.Columns.GridColumn GROSSAMOUNT;
        private DevExpress.XtraGrid.Columns.GridColumn VATAMOUNT;
        private DevExpress.XtraGrid.Columns.GridColumn CURRENCY;
        private DevExpress.XtraGrid.Columns.GridColumn INVOICINGMODE;
        private DevExpress.XtraGrid.Columns.GridColumn INVOICETYPE;
        private DevExpress.XtraGrid.Columns.GridColumn FORMCODE_SYSTEMCODE;
        private DevExpress.XtraGrid.Columns.GridColumn FORMCODE_SCHEMAVERSION;
        private DevExpress.XtraGrid.Columns.GridColumn FORMCODE_VALUE;
        private DevExpress.XtraGrid.Columns.GridColumn ISSELFINVOICING;
        private DevExpress.XtraGrid.Columns.GridColumn HASATTACHMENT;
        private DevExpress.XtraGrid.Columns.GridColumn INVOICEHASH;
        private DevExpress.XtraGrid.Columns.GridColumn INTERNALSTATUS_NAME;
        private DevExpress.XtraGrid.Columns.GridColumn INTERNALSTATUSDATE;
        private DevExpress.XtraGrid.Columns.GridColumn INTERNALSTATUSUSER;
        private System.Windows.Forms.ToolStripMenuItem miDownloadFromKSeF;
        private System.Windows.Forms.ToolStripMenuItem miChangeStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem drukujToolStripMenuItem;
        private DevExpress.XtraGrid.Columns.GridColumn INTERNALERROR;
        private System.Windows.Forms.ToolStripMenuItem miChangeStatusReady;
        private System.Windows.Forms.ToolStripMenuItem miChangeStatusIgnore;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.CheckEdit cbxStatus0;
        private DevExpress.XtraEditors.CheckEdit cbxStatusN1;
        private DevExpress.XtraEditors.CheckEdit cbxStatus3;
        private DevExpress.XtraEditors.CheckEdit cbxStatus2;
        private DevExpress.XtraEditors.CheckEdit cbxStatus1;
        private DevExpress.XtraEditors.ComboBoxEdit cmbDocKind;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraGrid.Columns.GridColumn RODZAJ_DOK;
        private DevExpress.XtraGrid.Columns.GridColumn KOD;
        private DevExpress.XtraGrid.Columns.GridColumn OPIS_KODU;
        private System.Windows.Forms.ToolStripMenuItem miSetDocumentCode;
        private System.Windows.Forms.ToolStripMenuItem miHtmlPrew;
        private DevExpress.XtraEditors.SimpleButton btnRegisterInRaks;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem miImportFromXml;
        private System.Windows.Forms.ToolStripMenuItem miExportAsXml;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private DevExpress.XtraGrid.Columns.GridColumn BLAD_KSIEGOWANIA;
        private System.Windows.Forms.ToolStripMenuItem miVerifyRegistered;
        private DevExpress.XtraGrid.Columns.GridColumn UWAGI;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private System.Windows.Forms.ContextMenuStrip cmsComments;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem miRegisterInRaksSQL;
        private System.Windows.Forms.ToolStripMenuItem miRegisterSelectedInRaksSQL;
    }
}
