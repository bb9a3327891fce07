namespace ExternalAccountancy.Forms
{
    partial class KSeFExportSessionForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.dgList = new DevExpress.XtraGrid.GridControl();
            this.cmsList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miAddInvoice = new System.Windows.Forms.ToolStripMenuItem();
            this.miAssignToInvoiceFromKSeF = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditComment = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.gvList = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.MAGAZYN = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TYP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NUMER = new DevExpress.XtraGrid.Columns.GridColumn();
            this.DATA_WYSTAWIENIA = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NR_KSEF = new DevExpress.XtraGrid.Columns.GridColumn();
            this.STATUS_KSEF_OPIS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.JEST_XML = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.JEST_UPO = new DevExpress.XtraGrid.Columns.GridColumn();
            this.JEST_BLAD = new DevExpress.XtraGrid.Columns.GridColumn();
            this.JEST_QR_FAKTURY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.JEST_QR_WYSTAWCY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.btnCheckStatus = new DevExpress.XtraEditors.SimpleButton();
            this.txtStatus = new DevExpress.XtraEditors.TextEdit();
            this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.txtReferenceNo = new DevExpress.XtraEditors.TextEdit();
            this.txtCreator = new DevExpress.XtraEditors.TextEdit();
            this.txtCreationDate = new DevExpress.XtraEditors.TextEdit();
            this.btnDeleteInvalidInvoice = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.btnStoreComment = new DevExpress.XtraEditors.SimpleButton();
            this.lbAllErrors = new System.Windows.Forms.LinkLabel();
            this.lbSucessfully = new System.Windows.Forms.LinkLabel();
            this.lbAll = new System.Windows.Forms.LinkLabel();
            this.lbHasUpo = new System.Windows.Forms.LinkLabel();
            this.lbErrorsForDeletion = new System.Windows.Forms.LinkLabel();
            this.btnAddInvoice = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.cmsList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReferenceNo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreator.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(1438, 690);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(114, 40);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Zamknij";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // dgList
            // 
            this.dgList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgList.ContextMenuStrip = this.cmsList;
            this.dgList.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Location = new System.Drawing.Point(14, 74);
            this.dgList.MainView = this.gvList;
            this.dgList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgList.Name = "dgList";
            this.dgList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1,
            this.repositoryItemButtonEdit1});
            this.dgList.Size = new System.Drawing.Size(1539, 609);
            this.dgList.TabIndex = 5;
            this.dgList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvList});
            this.dgList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgList_KeyDown);
            // 
            // cmsList
            // 
            this.cmsList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAddInvoice,
            this.miAssignToInvoiceFromKSeF,
            this.miEditComment,
            this.miDelete,
            this.toolStripMenuItem1,
            this.miPrint});
            this.cmsList.Name = "cmsList";
            this.cmsList.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.cmsList.Size = new System.Drawing.Size(281, 120);
            this.cmsList.Opening += new System.ComponentModel.CancelEventHandler(this.cmsList_Opening);
            // 
            // miAddInvoice
            // 
            this.miAddInvoice.Name = "miAddInvoice";
            this.miAddInvoice.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.miAddInvoice.Size = new System.Drawing.Size(280, 22);
            this.miAddInvoice.Text = "Dodaj fakturę";
            this.miAddInvoice.Visible = false;
            this.miAddInvoice.Click += new System.EventHandler(this.AddInvoice_Click);
            // 
            // miAssignToInvoiceFromKSeF
            // 
            this.miAssignToInvoiceFromKSeF.Name = "miAssignToInvoiceFromKSeF";
            this.miAssignToInvoiceFromKSeF.Size = new System.Drawing.Size(280, 22);
            this.miAssignToInvoiceFromKSeF.Text = "Powiąż z fakturą zarejestrowaną w KSeF";
            this.miAssignToInvoiceFromKSeF.Visible = false;
            this.miAssignToInvoiceFromKSeF.Click += new System.EventHandler(this.miAssignToInvoiceFromKSeF_Click);
            // 
            // miEditComment
            // 
            this.miEditComment.Name = "miEditComment";
            this.miEditComment.Size = new System.Drawing.Size(280, 22);
            this.miEditComment.Text = "Edytuj komentarz";
            this.miEditComment.Visible = false;
            this.miEditComment.Click += new System.EventHandler(this.miEditComment_Click);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.miDelete.Size = new System.Drawing.Size(280, 22);
            this.miDelete.Text = "Usuń";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(277, 6);
            // 
            // miPrint
            // 
            this.miPrint.Name = "miPrint";
            this.miPrint.Size = new System.Drawing.Size(280, 22);
            this.miPrint.Text = "Drukuj";
            this.miPrint.Click += new System.EventHandler(this.miPrint_Click);
            // 
            // gvList
            // 
            this.gvList.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.MAGAZYN,
            this.TYP,
            this.NUMER,
            this.DATA_WYSTAWIENIA,
            this.NR_KSEF,
            this.STATUS_KSEF_OPIS,
            this.JEST_XML,
            this.JEST_UPO,
            this.JEST_BLAD,
            this.JEST_QR_FAKTURY,
            this.JEST_QR_WYSTAWCY});
            this.gvList.DetailHeight = 404;
            this.gvList.GridControl = this.dgList;
            this.gvList.Name = "gvList";
            this.gvList.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvList.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvList.OptionsBehavior.AllowIncrementalSearch = true;
            this.gvList.OptionsBehavior.AutoExpandAllGroups = true;
            this.gvList.OptionsEditForm.PopupEditFormWidth = 933;
            this.gvList.OptionsView.ColumnAutoWidth = false;
            this.gvList.OptionsView.ShowFooter = true;
            this.gvList.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.gvList_RowCellClick);
            this.gvList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvList_KeyDown);
            // 
            // MAGAZYN
            // 
            this.MAGAZYN.Caption = "Magazyn";
            this.MAGAZYN.FieldName = "MAGAZYN";
            this.MAGAZYN.Name = "MAGAZYN";
            this.MAGAZYN.OptionsColumn.AllowEdit = false;
            this.MAGAZYN.Visible = true;
            this.MAGAZYN.VisibleIndex = 0;
            // 
            // TYP
            // 
            this.TYP.AppearanceCell.Options.UseTextOptions = true;
            this.TYP.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.TYP.Caption = "Typ";
            this.TYP.FieldName = "TYP";
            this.TYP.Name = "TYP";
            this.TYP.OptionsColumn.AllowEdit = false;
            this.TYP.Visible = true;
            this.TYP.VisibleIndex = 1;
            this.TYP.Width = 30;
            // 
            // NUMER
            // 
            this.NUMER.Caption = "Numer dokumentu";
            this.NUMER.FieldName = "NUMER";
            this.NUMER.MinWidth = 23;
            this.NUMER.Name = "NUMER";
            this.NUMER.OptionsColumn.AllowEdit = false;
            this.NUMER.Visible = true;
            this.NUMER.VisibleIndex = 2;
            this.NUMER.Width = 140;
            // 
            // DATA_WYSTAWIENIA
            // 
            this.DATA_WYSTAWIENIA.AppearanceCell.Options.UseTextOptions = true;
            this.DATA_WYSTAWIENIA.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.DATA_WYSTAWIENIA.Caption = "Data wystawienia dokumentu";
            this.DATA_WYSTAWIENIA.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.DATA_WYSTAWIENIA.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.DATA_WYSTAWIENIA.FieldName = "DATA_WYSTAWIENIA";
            this.DATA_WYSTAWIENIA.Name = "DATA_WYSTAWIENIA";
            this.DATA_WYSTAWIENIA.OptionsColumn.AllowEdit = false;
            this.DATA_WYSTAWIENIA.Visible = true;
            this.DATA_WYSTAWIENIA.VisibleIndex = 3;
            this.DATA_WYSTAWIENIA.Width = 90;
            // 
            // NR_KSEF
            // 
            this.NR_KSEF.Caption = "Numer KSeF";
            this.NR_KSEF.FieldName = "NR_KSEF";
            this.NR_KSEF.MinWidth = 23;
            this.NR_KSEF.Name = "NR_KSEF";
            this.NR_KSEF.OptionsColumn.AllowEdit = false;
            this.NR_KSEF.Visible = true;
            this.NR_KSEF.VisibleIndex = 4;
            this.NR_KSEF.Width = 257;
            // 
            // STATUS_KSEF_OPIS
            // 
            this.STATUS_KSEF_OPIS.Caption = "Status w KSeF";
            this.STATUS_KSEF_OPIS.FieldName = "STATUS_KSEF_OPIS";
            this.STATUS_KSEF_OPIS.MinWidth = 23;
            this.STATUS_KSEF_OPIS.Name = "STATUS_KSEF_OPIS";
            this.STATUS_KSEF_OPIS.OptionsColumn.AllowEdit = false;
            this.STATUS_KSEF_OPIS.Visible = true;
            this.STATUS_KSEF_OPIS.VisibleIndex = 5;
            this.STATUS_KSEF_OPIS.Width = 292;
            // 
            // JEST_XML
            // 
            this.JEST_XML.Caption = "Utworzono XML";
            this.JEST_XML.ColumnEdit = this.repositoryItemButtonEdit1;
            this.JEST_XML.FieldName = "JEST_XML";
            this.JEST_XML.MinWidth = 23;
            this.JEST_XML.Name = "JEST_XML";
            this.JEST_XML.Visible = true;
            this.JEST_XML.VisibleIndex = 6;
            this.JEST_XML.Width = 105;
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close, "", 23, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            this.repositoryItemButtonEdit1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.repositoryItemButtonEdit1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.gridButton_ButtonClick);
            // 
            // JEST_UPO
            // 
            this.JEST_UPO.Caption = "Pobrano UPO";
            this.JEST_UPO.ColumnEdit = this.repositoryItemButtonEdit1;
            this.JEST_UPO.FieldName = "JEST_UPO";
            this.JEST_UPO.MinWidth = 23;
            this.JEST_UPO.Name = "JEST_UPO";
            this.JEST_UPO.Visible = true;
            this.JEST_UPO.VisibleIndex = 7;
            this.JEST_UPO.Width = 93;
            // 
            // JEST_BLAD
            // 
            this.JEST_BLAD.Caption = "Wystąpił błąd";
            this.JEST_BLAD.ColumnEdit = this.repositoryItemButtonEdit1;
            this.JEST_BLAD.FieldName = "JEST_BLAD";
            this.JEST_BLAD.MinWidth = 23;
            this.JEST_BLAD.Name = "JEST_BLAD";
            this.JEST_BLAD.Visible = true;
            this.JEST_BLAD.VisibleIndex = 8;
            this.JEST_BLAD.Width = 93;
            // 
            // JEST_QR_FAKTURY
            // 
            this.JEST_QR_FAKTURY.Caption = "Link weryfikacji faktury";
            this.JEST_QR_FAKTURY.ColumnEdit = this.repositoryItemButtonEdit1;
            this.JEST_QR_FAKTURY.FieldName = "JEST_QR_FAKTURY";
            this.JEST_QR_FAKTURY.Name = "JEST_QR_FAKTURY";
            this.JEST_QR_FAKTURY.Visible = true;
            this.JEST_QR_FAKTURY.VisibleIndex = 9;
            this.JEST_QR_FAKTURY.Width = 150;
            // 
            // JEST_QR_WYSTAWCY
            // 
            this.JEST_QR_WYSTAWCY.Caption = "Link weryfikacji  wystawcy";
            this.JEST_QR_WYSTAWCY.ColumnEdit = this.repositoryItemButtonEdit1;
            this.JEST_QR_WYSTAWCY.FieldName = "JEST_QR_WYSTAWCY";
            this.JEST_QR_WYSTAWCY.Name = "JEST_QR_WYSTAWCY";
            this.JEST_QR_WYSTAWCY.Visible = true;
            this.JEST_QR_WYSTAWCY.VisibleIndex = 10;
            this.JEST_QR_WYSTAWCY.Width = 150;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.DisplayValueChecked = "TAK";
            this.repositoryItemCheckEdit1.DisplayValueUnchecked = "NIE";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = "TAK";
            this.repositoryItemCheckEdit1.ValueUnchecked = "NIE";
            // 
            // btnCheckStatus
            // 
            this.btnCheckStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCheckStatus.Location = new System.Drawing.Point(1270, 690);
            this.btnCheckStatus.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCheckStatus.Name = "btnCheckStatus";
            this.btnCheckStatus.Size = new System.Drawing.Size(161, 40);
            this.btnCheckStatus.TabIndex = 7;
            this.btnCheckStatus.Text = "Pobierz status KSeF";
            this.btnCheckStatus.Click += new System.EventHandler(this.btnCheckStatus_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.Location = new System.Drawing.Point(139, 14);
            this.txtStatus.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Properties.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(487, 20);
            this.txtStatus.TabIndex = 0;
            // 
            // labelControl8
            // 
            this.labelControl8.Location = new System.Drawing.Point(14, 17);
            this.labelControl8.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl8.Name = "labelControl8";
            this.labelControl8.Size = new System.Drawing.Size(31, 13);
            this.labelControl8.TabIndex = 24;
            this.labelControl8.Text = "Status";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(14, 47);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(96, 13);
            this.labelControl1.TabIndex = 26;
            this.labelControl1.Text = "Numer referencyjny";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(646, 47);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(79, 13);
            this.labelControl3.TabIndex = 28;
            this.labelControl3.Text = "Data utworzenia";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(646, 17);
            this.labelControl4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(43, 13);
            this.labelControl4.TabIndex = 29;
            this.labelControl4.Text = "Utworzył";
            // 
            // txtReferenceNo
            // 
            this.txtReferenceNo.Location = new System.Drawing.Point(139, 44);
            this.txtReferenceNo.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtReferenceNo.Name = "txtReferenceNo";
            this.txtReferenceNo.Properties.ReadOnly = true;
            this.txtReferenceNo.Size = new System.Drawing.Size(487, 20);
            this.txtReferenceNo.TabIndex = 2;
            // 
            // txtCreator
            // 
            this.txtCreator.Location = new System.Drawing.Point(738, 14);
            this.txtCreator.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCreator.Name = "txtCreator";
            this.txtCreator.Properties.ReadOnly = true;
            this.txtCreator.Size = new System.Drawing.Size(128, 20);
            this.txtCreator.TabIndex = 4;
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Location = new System.Drawing.Point(738, 44);
            this.txtCreationDate.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(128, 20);
            this.txtCreationDate.TabIndex = 3;
            // 
            // btnDeleteInvalidInvoice
            // 
            this.btnDeleteInvalidInvoice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteInvalidInvoice.Location = new System.Drawing.Point(773, 692);
            this.btnDeleteInvalidInvoice.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnDeleteInvalidInvoice.Name = "btnDeleteInvalidInvoice";
            this.btnDeleteInvalidInvoice.Size = new System.Drawing.Size(112, 40);
            this.btnDeleteInvalidInvoice.TabIndex = 30;
            this.btnDeleteInvalidInvoice.Text = "Usuń faktury";
            this.btnDeleteInvalidInvoice.Visible = false;
            this.btnDeleteInvalidInvoice.Click += new System.EventHandler(this.btnDeleteInvalidInvoice_Click);
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(889, 16);
            this.labelControl5.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(51, 13);
            this.labelControl5.TabIndex = 32;
            this.labelControl5.Text = "Komentarz";
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(955, 14);
            this.txtComment.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.MaxLength = 500;
            this.txtComment.Size = new System.Drawing.Size(525, 53);
            this.txtComment.TabIndex = 31;
            // 
            // btnStoreComment
            // 
            this.btnStoreComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStoreComment.Location = new System.Drawing.Point(1488, 14);
            this.btnStoreComment.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnStoreComment.Name = "btnStoreComment";
            this.btnStoreComment.Size = new System.Drawing.Size(65, 53);
            this.btnStoreComment.TabIndex = 33;
            this.btnStoreComment.Text = "Zapisz";
            this.btnStoreComment.Click += new System.EventHandler(this.btnStoreComment_Click);
            // 
            // lbAllErrors
            // 
            this.lbAllErrors.ActiveLinkColor = System.Drawing.Color.Red;
            this.lbAllErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbAllErrors.AutoSize = true;
            this.lbAllErrors.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lbAllErrors.LinkColor = System.Drawing.Color.Red;
            this.lbAllErrors.Location = new System.Drawing.Point(407, 704);
            this.lbAllErrors.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbAllErrors.Name = "lbAllErrors";
            this.lbAllErrors.Size = new System.Drawing.Size(55, 15);
            this.lbAllErrors.TabIndex = 36;
            this.lbAllErrors.TabStop = true;
            this.lbAllErrors.Text = "Błędne: 0";
            this.lbAllErrors.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbErrors_LinkClicked);
            // 
            // lbSucessfully
            // 
            this.lbSucessfully.ActiveLinkColor = System.Drawing.Color.RoyalBlue;
            this.lbSucessfully.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbSucessfully.AutoSize = true;
            this.lbSucessfully.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lbSucessfully.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lbSucessfully.Location = new System.Drawing.Point(133, 704);
            this.lbSucessfully.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbSucessfully.Name = "lbSucessfully";
            this.lbSucessfully.Size = new System.Drawing.Size(90, 15);
            this.lbSucessfully.TabIndex = 35;
            this.lbSucessfully.TabStop = true;
            this.lbSucessfully.Text = "Przetworzone: 0";
            this.lbSucessfully.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbSucessfully_LinkClicked);
            // 
            // lbAll
            // 
            this.lbAll.ActiveLinkColor = System.Drawing.Color.Black;
            this.lbAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbAll.AutoSize = true;
            this.lbAll.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lbAll.LinkColor = System.Drawing.Color.Black;
            this.lbAll.Location = new System.Drawing.Point(14, 704);
            this.lbAll.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbAll.Name = "lbAll";
            this.lbAll.Size = new System.Drawing.Size(70, 15);
            this.lbAll.TabIndex = 34;
            this.lbAll.TabStop = true;
            this.lbAll.Text = "Wszystkie: 0";
            this.lbAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbAll_LinkClicked);
            // 
            // lbHasUpo
            // 
            this.lbHasUpo.ActiveLinkColor = System.Drawing.Color.Green;
            this.lbHasUpo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbHasUpo.AutoSize = true;
            this.lbHasUpo.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lbHasUpo.LinkColor = System.Drawing.Color.Green;
            this.lbHasUpo.Location = new System.Drawing.Point(269, 704);
            this.lbHasUpo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbHasUpo.Name = "lbHasUpo";
            this.lbHasUpo.Size = new System.Drawing.Size(91, 15);
            this.lbHasUpo.TabIndex = 37;
            this.lbHasUpo.TabStop = true;
            this.lbHasUpo.Text = "Pobrano UPO: 0";
            this.lbHasUpo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbHasUpo_LinkClicked);
            // 
            // lbErrorsForDeletion
            // 
            this.lbErrorsForDeletion.ActiveLinkColor = System.Drawing.Color.BlueViolet;
            this.lbErrorsForDeletion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbErrorsForDeletion.AutoSize = true;
            this.lbErrorsForDeletion.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lbErrorsForDeletion.LinkColor = System.Drawing.Color.OrangeRed;
            this.lbErrorsForDeletion.Location = new System.Drawing.Point(515, 704);
            this.lbErrorsForDeletion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbErrorsForDeletion.Name = "lbErrorsForDeletion";
            this.lbErrorsForDeletion.Size = new System.Drawing.Size(184, 15);
            this.lbErrorsForDeletion.TabIndex = 38;
            this.lbErrorsForDeletion.TabStop = true;
            this.lbErrorsForDeletion.Text = "Błędne z możliwością usunięcia: 0";
            this.lbErrorsForDeletion.Visible = false;
            this.lbErrorsForDeletion.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbErrorsForDeletion_LinkClicked);
            // 
            // btnAddInvoice
            // 
            this.btnAddInvoice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddInvoice.Location = new System.Drawing.Point(1152, 690);
            this.btnAddInvoice.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnAddInvoice.Name = "btnAddInvoice";
            this.btnAddInvoice.Size = new System.Drawing.Size(110, 40);
            this.btnAddInvoice.TabIndex = 39;
            this.btnAddInvoice.Text = "Dodaj fakturę";
            this.btnAddInvoice.Visible = false;
            this.btnAddInvoice.Click += new System.EventHandler(this.AddInvoice_Click);
            // 
            // KSeFExportSessionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1567, 744);
            this.Controls.Add(this.btnAddInvoice);
            this.Controls.Add(this.lbErrorsForDeletion);
            this.Controls.Add(this.lbHasUpo);
            this.Controls.Add(this.lbAllErrors);
            this.Controls.Add(this.lbSucessfully);
            this.Controls.Add(this.lbAll);
            this.Controls.Add(this.btnStoreComment);
            this.Controls.Add(this.labelControl5);
            this.Controls.Add(this.btnDeleteInvalidInvoice);
            this.Controls.Add(this.txtCreationDate);
            this.Controls.Add(this.txtCreator);
            this.Controls.Add(this.txtReferenceNo);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.labelControl8);
            this.Controls.Add(this.btnCheckStatus);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.dgList);
            this.Controls.Add(this.txtComment);
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "KSeFExportSessionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sesja KSeF";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.KSeFSessionInvoicesForm_FormClosing);
            this.Load += new System.EventHandler(this.KSeFSessionInvoicesForm_Load);
            this.Shown += new System.EventHandler(this.KSeFSessionInvoicesForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KSeFSessionInvoicesForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.cmsList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReferenceNo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreator.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraGrid.GridControl dgList;
        private DevExpress.XtraGrid.Views.Grid.GridView gvList;
        private DevExpress.XtraGrid.Columns.GridColumn ID;
        private DevExpress.XtraGrid.Columns.GridColumn HASH_NUMER_REF;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_STATUSU;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn NUMER;
        private DevExpress.XtraGrid.Columns.GridColumn NR_KSEF;
        private DevExpress.XtraGrid.Columns.GridColumn STATUS_KSEF_OPIS;
        private DevExpress.XtraEditors.SimpleButton btnCheckStatus;
        private DevExpress.XtraGrid.Columns.GridColumn JEST_UPO;
        private DevExpress.XtraEditors.TextEdit txtStatus;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.TextEdit txtReferenceNo;
        private DevExpress.XtraEditors.TextEdit txtCreator;
        private DevExpress.XtraEditors.TextEdit txtCreationDate;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraEditors.SimpleButton btnDeleteInvalidInvoice;
        private DevExpress.XtraGrid.Columns.GridColumn JEST_BLAD;
        private DevExpress.XtraGrid.Columns.GridColumn JEST_XML;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.MemoEdit txtComment;
        private DevExpress.XtraEditors.SimpleButton btnStoreComment;
        private DevExpress.XtraGrid.Columns.GridColumn KOMENTARZ;
        private System.Windows.Forms.ContextMenuStrip cmsList;
        private System.Windows.Forms.ToolStripMenuItem miEditComment;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem miPrint;
        private System.Windows.Forms.LinkLabel lbAllErrors;
        private System.Windows.Forms.LinkLabel lbSucessfully;
        private System.Windows.Forms.LinkLabel lbAll;
        private System.Windows.Forms.LinkLabel lbHasUpo;
        private System.Windows.Forms.LinkLabel lbErrorsForDeletion;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private DevExpress.XtraGrid.Columns.GridColumn MAGAZYN;
        private DevExpress.XtraGrid.Columns.GridColumn TYP;
        private DevExpress.XtraGrid.Columns.GridColumn DATA_WYSTAWIENIA;
        private DevExpress.XtraGrid.Columns.GridColumn JEST_QR_FAKTURY;
        private DevExpress.XtraGrid.Columns.GridColumn JEST_QR_WYSTAWCY;
        private System.Windows.Forms.ToolStripMenuItem miAddInvoice;
        private DevExpress.XtraEditors.SimpleButton btnAddInvoice;
        private System.Windows.Forms.ToolStripMenuItem miAssignToInvoiceFromKSeF;
    }
}
