namespace SetupDatabase
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnPopolaSQLServerInst = new System.Windows.Forms.Button();
			this.wizardSetup = new EsaWizard.Controls.Wizard();
			this.pageDatabaseApp = new EsaWizard.Controls.WizardPage();
			this.btnConfigPowerMES = new System.Windows.Forms.Button();
			this.btnCompanyCopy = new System.Windows.Forms.Button();
			this.txtUserPswEWorks = new System.Windows.Forms.TextBox();
			this.txtUserNameEWorks = new System.Windows.Forms.TextBox();
			this.txtDatabaseEWorks = new System.Windows.Forms.TextBox();
			this.txtServerEWorks = new System.Windows.Forms.TextBox();
			this.btnConfigEWorks = new System.Windows.Forms.Button();
			this.txtWebServiceServerName = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.btnDelRow = new System.Windows.Forms.Button();
			this.btnNewRow = new System.Windows.Forms.Button();
			this.dgvApplication = new System.Windows.Forms.DataGridView();
			this.colCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colTipoDB = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colTipoMenu = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colCodAppl = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDatabaseAppl = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDescrAppl = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colCodAzienda = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDescAzienda = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDBAzienda = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAziendaE = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colExist = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPre02 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colExistOrtems = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colOrtemsConf = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colOrtemsUsr = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colOrtemsEnv = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPrecaricaDatiESigip = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.colWebService = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colBackground = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colLogistica = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.pageDatabaseSys = new EsaWizard.Controls.WizardPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.btnNewESASession = new System.Windows.Forms.Button();
			this.btnNewESAFramework = new System.Windows.Forms.Button();
			this.cmbESAFramework = new System.Windows.Forms.ComboBox();
			this.cmbESASession = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.gbLinkE = new System.Windows.Forms.GroupBox();
			this.btnUteUnico = new System.Windows.Forms.Button();
			this.cmbLicenziatarioE = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.txtDatabaseESESSIONI = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.pageConnectDB = new EsaWizard.Controls.WizardPage();
			this.labInstMSDEInfo = new System.Windows.Forms.Label();
			this.cmdInstallaMSDE = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.txtPwd = new System.Windows.Forms.TextBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbWinAut = new System.Windows.Forms.CheckBox();
			this.cmbDBServer = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pageDirectory = new EsaWizard.Controls.WizardPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtDirScript = new System.Windows.Forms.TextBox();
			this.btnBrowseDirTemp = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.btnBrowseDirScript = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.txtDirTemp = new System.Windows.Forms.TextBox();
			this.pageTipoIntegrazioneEFiscali = new EsaWizard.Controls.WizardPage();
			this.groupOptionsTipoIntegrazioneEFiscali = new System.Windows.Forms.GroupBox();
			this.rbIntegratoConEEFiscali = new System.Windows.Forms.RadioButton();
			this.rbStandAloneEFiscali = new System.Windows.Forms.RadioButton();
			this.pageTipoIntegrazioneESigip = new EsaWizard.Controls.WizardPage();
			this.labelPath = new System.Windows.Forms.Label();
			this.groupOptions = new System.Windows.Forms.GroupBox();
			this.checkOrtems = new System.Windows.Forms.CheckBox();
			this.rbExploit = new System.Windows.Forms.RadioButton();
			this.rbMetropolis = new System.Windows.Forms.RadioButton();
			this.rbIntegratoConE = new System.Windows.Forms.RadioButton();
			this.rbStandAlone = new System.Windows.Forms.RadioButton();
			this.pageTipoInstallazione = new EsaWizard.Controls.WizardPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.rbTipoInstESIGIP = new System.Windows.Forms.RadioButton();
			this.rbTipoInstEFISCALI = new System.Windows.Forms.RadioButton();
			this.rbTipoInstCom = new System.Windows.Forms.RadioButton();
			this.pageWelcome = new EsaWizard.Controls.WizardPage();
			this.pageFinish = new EsaWizard.Controls.WizardPage();
			this.labEsito = new System.Windows.Forms.Label();
			this.pageProgress = new EsaWizard.Controls.WizardPage();
			this.label12 = new System.Windows.Forms.Label();
			this.txtPerc = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.prgBarMain = new System.Windows.Forms.ProgressBar();
			this.prgBar = new System.Windows.Forms.ProgressBar();
			this.labelProgress = new System.Windows.Forms.Label();
			this.pageCheck = new EsaWizard.Controls.WizardPage();
			this.labelPlaceholder = new System.Windows.Forms.Label();
			this.txtUserPswPowerMES = new System.Windows.Forms.TextBox();
			this.txtUserNamePowerMES = new System.Windows.Forms.TextBox();
			this.txtDatabasePowerMES = new System.Windows.Forms.TextBox();
			this.txtServerPowerMES = new System.Windows.Forms.TextBox();
			this.wizardSetup.SuspendLayout();
			this.pageDatabaseApp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvApplication)).BeginInit();
			this.pageDatabaseSys.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.gbLinkE.SuspendLayout();
			this.pageConnectDB.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.pageDirectory.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.pageTipoIntegrazioneEFiscali.SuspendLayout();
			this.groupOptionsTipoIntegrazioneEFiscali.SuspendLayout();
			this.pageTipoIntegrazioneESigip.SuspendLayout();
			this.groupOptions.SuspendLayout();
			this.pageTipoInstallazione.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.pageFinish.SuspendLayout();
			this.pageProgress.SuspendLayout();
			this.pageCheck.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolTip1
			// 
			this.toolTip1.AutomaticDelay = 250;
			this.toolTip1.AutoPopDelay = 10000;
			this.toolTip1.InitialDelay = 250;
			this.toolTip1.IsBalloon = true;
			this.toolTip1.ReshowDelay = 50;
			this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTip1.ToolTipTitle = "Informazioni";
			// 
			// btnPopolaSQLServerInst
			// 
			this.btnPopolaSQLServerInst.Location = new System.Drawing.Point(360, 27);
			this.btnPopolaSQLServerInst.Name = "btnPopolaSQLServerInst";
			this.btnPopolaSQLServerInst.Size = new System.Drawing.Size(30, 21);
			this.btnPopolaSQLServerInst.TabIndex = 35;
			this.btnPopolaSQLServerInst.Text = "<-*";
			this.toolTip1.SetToolTip(this.btnPopolaSQLServerInst, "Popola la lista dei server (SQL Server) presenti nella rete (potrebbe richiedere a" +
        "lcuni secondi)");
			this.btnPopolaSQLServerInst.UseVisualStyleBackColor = true;
			this.btnPopolaSQLServerInst.Click += new System.EventHandler(this.btnPopolaSQLServerInst_Click);
			// 
			// wizardSetup
			// 
			this.wizardSetup.BackColor = System.Drawing.SystemColors.Control;
			this.wizardSetup.Controls.Add(this.pageDatabaseApp);
			this.wizardSetup.Controls.Add(this.pageDatabaseSys);
			this.wizardSetup.Controls.Add(this.pageConnectDB);
			this.wizardSetup.Controls.Add(this.pageDirectory);
			this.wizardSetup.Controls.Add(this.pageTipoIntegrazioneEFiscali);
			this.wizardSetup.Controls.Add(this.pageTipoIntegrazioneESigip);
			this.wizardSetup.Controls.Add(this.pageTipoInstallazione);
			this.wizardSetup.Controls.Add(this.pageWelcome);
			this.wizardSetup.Controls.Add(this.pageFinish);
			this.wizardSetup.Controls.Add(this.pageProgress);
			this.wizardSetup.Controls.Add(this.pageCheck);
			this.wizardSetup.HeaderImage = ((System.Drawing.Image)(resources.GetObject("wizardSetup.HeaderImage")));
			this.wizardSetup.Location = new System.Drawing.Point(0, 0);
			this.wizardSetup.Name = "wizardSetup";
			this.wizardSetup.Pages.AddRange(new EsaWizard.Controls.WizardPage[] {
            this.pageWelcome,
            this.pageTipoInstallazione,
            this.pageTipoIntegrazioneESigip,
            this.pageTipoIntegrazioneEFiscali,
            this.pageDirectory,
            this.pageConnectDB,
            this.pageDatabaseSys,
            this.pageDatabaseApp,
            this.pageCheck,
            this.pageProgress,
            this.pageFinish});
			this.wizardSetup.Size = new System.Drawing.Size(809, 370);
			this.wizardSetup.TabIndex = 0;
			this.wizardSetup.WelcomeImage = ((System.Drawing.Image)(resources.GetObject("wizardSetup.WelcomeImage")));
			this.wizardSetup.BeforeSwitchPages += new EsaWizard.Controls.Wizard.BeforeSwitchPagesEventHandler(this.wizardSetup_BeforeSwitchPages);
			this.wizardSetup.AfterSwitchPages += new EsaWizard.Controls.Wizard.AfterSwitchPagesEventHandler(this.wizardSetup_AfterSwitchPages);
			this.wizardSetup.Finish += new System.EventHandler(this.wizardSetup_Finish);
			// 
			// pageDatabaseApp
			// 
			this.pageDatabaseApp.Controls.Add(this.txtUserPswPowerMES);
			this.pageDatabaseApp.Controls.Add(this.txtUserNamePowerMES);
			this.pageDatabaseApp.Controls.Add(this.txtDatabasePowerMES);
			this.pageDatabaseApp.Controls.Add(this.txtServerPowerMES);
			this.pageDatabaseApp.Controls.Add(this.btnConfigPowerMES);
			this.pageDatabaseApp.Controls.Add(this.btnCompanyCopy);
			this.pageDatabaseApp.Controls.Add(this.txtUserPswEWorks);
			this.pageDatabaseApp.Controls.Add(this.txtUserNameEWorks);
			this.pageDatabaseApp.Controls.Add(this.txtDatabaseEWorks);
			this.pageDatabaseApp.Controls.Add(this.txtServerEWorks);
			this.pageDatabaseApp.Controls.Add(this.btnConfigEWorks);
			this.pageDatabaseApp.Controls.Add(this.txtWebServiceServerName);
			this.pageDatabaseApp.Controls.Add(this.lblServer);
			this.pageDatabaseApp.Controls.Add(this.btnDelRow);
			this.pageDatabaseApp.Controls.Add(this.btnNewRow);
			this.pageDatabaseApp.Controls.Add(this.dgvApplication);
			this.pageDatabaseApp.Description = "Selezionare i database applicativi da creare/aggiornare";
			this.pageDatabaseApp.Location = new System.Drawing.Point(0, 0);
			this.pageDatabaseApp.Name = "pageDatabaseApp";
			this.pageDatabaseApp.Size = new System.Drawing.Size(809, 322);
			this.pageDatabaseApp.TabIndex = 17;
			this.pageDatabaseApp.Title = "Database applicativi";
			// 
			// btnConfigPowerMES
			// 
			this.btnConfigPowerMES.Location = new System.Drawing.Point(655, 66);
			this.btnConfigPowerMES.Name = "btnConfigPowerMES";
			this.btnConfigPowerMES.Size = new System.Drawing.Size(143, 23);
			this.btnConfigPowerMES.TabIndex = 12;
			this.btnConfigPowerMES.Text = "Configurazione PowerMES";
			this.btnConfigPowerMES.UseVisualStyleBackColor = true;
			this.btnConfigPowerMES.Click += new System.EventHandler(this.btnConfigPowerMES_Click);
			// 
			// btnCompanyCopy
			// 
			this.btnCompanyCopy.Location = new System.Drawing.Point(114, 66);
			this.btnCompanyCopy.Name = "btnCompanyCopy";
			this.btnCompanyCopy.Size = new System.Drawing.Size(97, 23);
			this.btnCompanyCopy.TabIndex = 11;
			this.btnCompanyCopy.Text = "Duplica azienda";
			this.btnCompanyCopy.UseVisualStyleBackColor = true;
			this.btnCompanyCopy.Click += new System.EventHandler(this.btnCompanyCopy_Click);
			// 
			// txtUserPswEWorks
			// 
			this.txtUserPswEWorks.Enabled = false;
			this.txtUserPswEWorks.Location = new System.Drawing.Point(371, 37);
			this.txtUserPswEWorks.Name = "txtUserPswEWorks";
			this.txtUserPswEWorks.Size = new System.Drawing.Size(39, 20);
			this.txtUserPswEWorks.TabIndex = 10;
			this.txtUserPswEWorks.Visible = false;
			// 
			// txtUserNameEWorks
			// 
			this.txtUserNameEWorks.Enabled = false;
			this.txtUserNameEWorks.Location = new System.Drawing.Point(371, 11);
			this.txtUserNameEWorks.Name = "txtUserNameEWorks";
			this.txtUserNameEWorks.Size = new System.Drawing.Size(39, 20);
			this.txtUserNameEWorks.TabIndex = 9;
			this.txtUserNameEWorks.Visible = false;
			// 
			// txtDatabaseEWorks
			// 
			this.txtDatabaseEWorks.Enabled = false;
			this.txtDatabaseEWorks.Location = new System.Drawing.Point(323, 37);
			this.txtDatabaseEWorks.Name = "txtDatabaseEWorks";
			this.txtDatabaseEWorks.Size = new System.Drawing.Size(42, 20);
			this.txtDatabaseEWorks.TabIndex = 8;
			this.txtDatabaseEWorks.Visible = false;
			// 
			// txtServerEWorks
			// 
			this.txtServerEWorks.Enabled = false;
			this.txtServerEWorks.Location = new System.Drawing.Point(323, 11);
			this.txtServerEWorks.Name = "txtServerEWorks";
			this.txtServerEWorks.Size = new System.Drawing.Size(42, 20);
			this.txtServerEWorks.TabIndex = 7;
			this.txtServerEWorks.Visible = false;
			// 
			// btnConfigEWorks
			// 
			this.btnConfigEWorks.Location = new System.Drawing.Point(510, 66);
			this.btnConfigEWorks.Name = "btnConfigEWorks";
			this.btnConfigEWorks.Size = new System.Drawing.Size(139, 23);
			this.btnConfigEWorks.TabIndex = 6;
			this.btnConfigEWorks.Text = "Configurazione eWorks";
			this.btnConfigEWorks.UseVisualStyleBackColor = true;
			this.btnConfigEWorks.Click += new System.EventHandler(this.btnConfigEWorks_Click);
			// 
			// txtWebServiceServerName
			// 
			this.txtWebServiceServerName.Location = new System.Drawing.Point(359, 66);
			this.txtWebServiceServerName.Name = "txtWebServiceServerName";
			this.txtWebServiceServerName.Size = new System.Drawing.Size(145, 20);
			this.txtWebServiceServerName.TabIndex = 4;
			// 
			// lblServer
			// 
			this.lblServer.AutoSize = true;
			this.lblServer.Location = new System.Drawing.Point(315, 71);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(38, 13);
			this.lblServer.TabIndex = 3;
			this.lblServer.Text = "Server";
			// 
			// btnDelRow
			// 
			this.btnDelRow.Location = new System.Drawing.Point(217, 66);
			this.btnDelRow.Name = "btnDelRow";
			this.btnDelRow.Size = new System.Drawing.Size(92, 23);
			this.btnDelRow.TabIndex = 2;
			this.btnDelRow.Text = "Annulla/Elimina";
			this.btnDelRow.UseVisualStyleBackColor = true;
			this.btnDelRow.Click += new System.EventHandler(this.btnDelRow_Click);
			// 
			// btnNewRow
			// 
			this.btnNewRow.Location = new System.Drawing.Point(12, 66);
			this.btnNewRow.Name = "btnNewRow";
			this.btnNewRow.Size = new System.Drawing.Size(96, 23);
			this.btnNewRow.TabIndex = 1;
			this.btnNewRow.Text = "Nuova azienda";
			this.btnNewRow.UseVisualStyleBackColor = true;
			this.btnNewRow.Click += new System.EventHandler(this.btnNewRow_Click);
			// 
			// dgvApplication
			// 
			this.dgvApplication.AllowUserToAddRows = false;
			this.dgvApplication.AllowUserToDeleteRows = false;
			this.dgvApplication.AllowUserToResizeRows = false;
			this.dgvApplication.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dgvApplication.BackgroundColor = System.Drawing.Color.White;
			this.dgvApplication.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvApplication.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvApplication.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colCheck,
            this.colTipoDB,
            this.colTipoMenu,
            this.colCodAppl,
            this.colDatabaseAppl,
            this.colDescrAppl,
            this.colCodAzienda,
            this.colDescAzienda,
            this.colDBAzienda,
            this.colAziendaE,
            this.colExist,
            this.colVersion,
            this.colPre02,
            this.colExistOrtems,
            this.colOrtemsConf,
            this.colOrtemsUsr,
            this.colOrtemsEnv,
            this.colPrecaricaDatiESigip,
            this.colWebService,
            this.colBackground,
            this.colLogistica});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dgvApplication.DefaultCellStyle = dataGridViewCellStyle2;
			this.dgvApplication.Location = new System.Drawing.Point(12, 94);
			this.dgvApplication.MultiSelect = false;
			this.dgvApplication.Name = "dgvApplication";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dgvApplication.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dgvApplication.RowHeadersWidth = 25;
			this.dgvApplication.Size = new System.Drawing.Size(785, 214);
			this.dgvApplication.TabIndex = 0;
			this.dgvApplication.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvApplication_CellBeginEdit);
			this.dgvApplication.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvApplication_CellContentClick);
			this.dgvApplication.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvApplication_CellEndEdit);
			this.dgvApplication.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvApplication_DataError);
			// 
			// colCheck
			// 
			this.colCheck.HeaderText = "Processa";
			this.colCheck.Name = "colCheck";
			this.colCheck.Width = 60;
			// 
			// colTipoDB
			// 
			this.colTipoDB.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.colTipoDB.HeaderText = "Tipologia";
			this.colTipoDB.Name = "colTipoDB";
			this.colTipoDB.Width = 80;
			// 
			// colTipoMenu
			// 
			this.colTipoMenu.HeaderText = "Menu";
			this.colTipoMenu.Items.AddRange(new object[] {
            "Ready",
            "Full"});
			this.colTipoMenu.Name = "colTipoMenu";
			// 
			// colCodAppl
			// 
			this.colCodAppl.HeaderText = "Codice";
			this.colCodAppl.MaxInputLength = 20;
			this.colCodAppl.Name = "colCodAppl";
			this.colCodAppl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colDatabaseAppl
			// 
			this.colDatabaseAppl.HeaderText = "Database";
			this.colDatabaseAppl.Name = "colDatabaseAppl";
			this.colDatabaseAppl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colDescrAppl
			// 
			this.colDescrAppl.HeaderText = "Descrizione";
			this.colDescrAppl.Name = "colDescrAppl";
			this.colDescrAppl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colCodAzienda
			// 
			this.colCodAzienda.HeaderText = "Codice azienda";
			this.colCodAzienda.Name = "colCodAzienda";
			// 
			// colDescAzienda
			// 
			this.colDescAzienda.HeaderText = "Descrizione azienda";
			this.colDescAzienda.Name = "colDescAzienda";
			// 
			// colDBAzienda
			// 
			this.colDBAzienda.HeaderText = "DB azienda";
			this.colDBAzienda.Name = "colDBAzienda";
			// 
			// colAziendaE
			// 
			this.colAziendaE.HeaderText = "Azienda E/";
			this.colAziendaE.Name = "colAziendaE";
			// 
			// colExist
			// 
			this.colExist.HeaderText = "Esistente";
			this.colExist.Name = "colExist";
			this.colExist.ReadOnly = true;
			this.colExist.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.colExist.Width = 60;
			// 
			// colVersion
			// 
			this.colVersion.HeaderText = "Versione";
			this.colVersion.Name = "colVersion";
			this.colVersion.ReadOnly = true;
			this.colVersion.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colPre02
			// 
			this.colPre02.HeaderText = "Pre02";
			this.colPre02.Name = "colPre02";
			this.colPre02.Visible = false;
			// 
			// colExistOrtems
			// 
			this.colExistOrtems.HeaderText = "Ortems esistente";
			this.colExistOrtems.Name = "colExistOrtems";
			this.colExistOrtems.Visible = false;
			// 
			// colOrtemsConf
			// 
			this.colOrtemsConf.HeaderText = "DB Configurazione Ortems ";
			this.colOrtemsConf.Name = "colOrtemsConf";
			this.colOrtemsConf.Width = 160;
			// 
			// colOrtemsUsr
			// 
			this.colOrtemsUsr.HeaderText = "DB Utenti Ortems ";
			this.colOrtemsUsr.Name = "colOrtemsUsr";
			// 
			// colOrtemsEnv
			// 
			this.colOrtemsEnv.HeaderText = "DB Tecnico Ortems";
			this.colOrtemsEnv.Name = "colOrtemsEnv";
			// 
			// colPrecaricaDatiESigip
			// 
			this.colPrecaricaDatiESigip.HeaderText = "Dati base";
			this.colPrecaricaDatiESigip.Items.AddRange(new object[] {
            "Assenti",
            "Presenti",
            "Carica/Aggiorna"});
			this.colPrecaricaDatiESigip.Name = "colPrecaricaDatiESigip";
			// 
			// colWebService
			// 
			this.colWebService.HeaderText = "Web Service Job";
			this.colWebService.Name = "colWebService";
			// 
			// colBackground
			// 
			this.colBackground.HeaderText = "Background";
			this.colBackground.Name = "colBackground";
			// 
			// colLogistica
			// 
			this.colLogistica.HeaderText = "Logistica";
			this.colLogistica.Name = "colLogistica";
			// 
			// pageDatabaseSys
			// 
			this.pageDatabaseSys.Controls.Add(this.groupBox2);
			this.pageDatabaseSys.Controls.Add(this.gbLinkE);
			this.pageDatabaseSys.Description = "Selezionare i database di sistema da creare/aggiornare";
			this.pageDatabaseSys.Location = new System.Drawing.Point(0, 0);
			this.pageDatabaseSys.Name = "pageDatabaseSys";
			this.pageDatabaseSys.Size = new System.Drawing.Size(809, 322);
			this.pageDatabaseSys.TabIndex = 11;
			this.pageDatabaseSys.Title = "Database di sistema";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.groupBox5);
			this.groupBox2.Controls.Add(this.cmbESAFramework);
			this.groupBox2.Controls.Add(this.cmbESASession);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Location = new System.Drawing.Point(12, 75);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(637, 118);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Database di sistema";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.btnNewESASession);
			this.groupBox5.Controls.Add(this.btnNewESAFramework);
			this.groupBox5.Location = new System.Drawing.Point(483, 0);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(154, 118);
			this.groupBox5.TabIndex = 21;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Opzioni avanzate";
			// 
			// btnNewESASession
			// 
			this.btnNewESASession.Location = new System.Drawing.Point(6, 31);
			this.btnNewESASession.Name = "btnNewESASession";
			this.btnNewESASession.Size = new System.Drawing.Size(142, 23);
			this.btnNewESASession.TabIndex = 17;
			this.btnNewESASession.Text = "Nuovo ESASession...";
			this.btnNewESASession.UseVisualStyleBackColor = true;
			this.btnNewESASession.Click += new System.EventHandler(this.btnNewESASession_Click);
			// 
			// btnNewESAFramework
			// 
			this.btnNewESAFramework.Location = new System.Drawing.Point(6, 57);
			this.btnNewESAFramework.Name = "btnNewESAFramework";
			this.btnNewESAFramework.Size = new System.Drawing.Size(142, 23);
			this.btnNewESAFramework.TabIndex = 19;
			this.btnNewESAFramework.Text = "Nuovo ESAFramework...";
			this.btnNewESAFramework.UseVisualStyleBackColor = true;
			this.btnNewESAFramework.Click += new System.EventHandler(this.btnNewESAFramework_Click);
			// 
			// cmbESAFramework
			// 
			this.cmbESAFramework.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbESAFramework.FormattingEnabled = true;
			this.cmbESAFramework.Location = new System.Drawing.Point(155, 59);
			this.cmbESAFramework.Name = "cmbESAFramework";
			this.cmbESAFramework.Size = new System.Drawing.Size(322, 21);
			this.cmbESAFramework.TabIndex = 18;
			this.cmbESAFramework.SelectedIndexChanged += new System.EventHandler(this.cmbESAFramework_SelectedIndexChanged);
			// 
			// cmbESASession
			// 
			this.cmbESASession.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbESASession.FormattingEnabled = true;
			this.cmbESASession.Location = new System.Drawing.Point(155, 33);
			this.cmbESASession.Name = "cmbESASession";
			this.cmbESASession.Size = new System.Drawing.Size(322, 21);
			this.cmbESASession.TabIndex = 16;
			this.cmbESASession.SelectedIndexChanged += new System.EventHandler(this.cmbESASession_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 62);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(132, 13);
			this.label4.TabIndex = 13;
			this.label4.Text = "Database ESAFramework:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(10, 36);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(117, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "Database ESASession:";
			// 
			// gbLinkE
			// 
			this.gbLinkE.Controls.Add(this.btnUteUnico);
			this.gbLinkE.Controls.Add(this.cmbLicenziatarioE);
			this.gbLinkE.Controls.Add(this.label10);
			this.gbLinkE.Controls.Add(this.txtDatabaseESESSIONI);
			this.gbLinkE.Controls.Add(this.label9);
			this.gbLinkE.Controls.Add(this.label5);
			this.gbLinkE.Controls.Add(this.textBox1);
			this.gbLinkE.Controls.Add(this.comboBox1);
			this.gbLinkE.Location = new System.Drawing.Point(12, 197);
			this.gbLinkE.Name = "gbLinkE";
			this.gbLinkE.Size = new System.Drawing.Size(637, 122);
			this.gbLinkE.TabIndex = 12;
			this.gbLinkE.TabStop = false;
			this.gbLinkE.Text = "Collegamento ad E/";
			// 
			// btnUteUnico
			// 
			this.btnUteUnico.Location = new System.Drawing.Point(489, 7);
			this.btnUteUnico.Name = "btnUteUnico";
			this.btnUteUnico.Size = new System.Drawing.Size(142, 23);
			this.btnUteUnico.TabIndex = 21;
			this.btnUteUnico.Text = "Abilita utente unico su E/";
			this.btnUteUnico.UseVisualStyleBackColor = true;
			this.btnUteUnico.Click += new System.EventHandler(this.btnUteUnico_Click);
			// 
			// cmbLicenziatarioE
			// 
			this.cmbLicenziatarioE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLicenziatarioE.FormattingEnabled = true;
			this.cmbLicenziatarioE.Location = new System.Drawing.Point(155, 75);
			this.cmbLicenziatarioE.Name = "cmbLicenziatarioE";
			this.cmbLicenziatarioE.Size = new System.Drawing.Size(476, 21);
			this.cmbLicenziatarioE.TabIndex = 19;
			this.cmbLicenziatarioE.SelectedIndexChanged += new System.EventHandler(this.cmbLicenziatarioE_SelectedIndexChanged);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(10, 78);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(95, 13);
			this.label10.TabIndex = 17;
			this.label10.Text = "Licenziatario di E/:";
			// 
			// txtDatabaseESESSIONI
			// 
			this.txtDatabaseESESSIONI.Enabled = false;
			this.txtDatabaseESESSIONI.Location = new System.Drawing.Point(155, 36);
			this.txtDatabaseESESSIONI.Name = "txtDatabaseESESSIONI";
			this.txtDatabaseESESSIONI.Size = new System.Drawing.Size(476, 20);
			this.txtDatabaseESESSIONI.TabIndex = 18;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(10, 78);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(95, 13);
			this.label9.TabIndex = 17;
			this.label9.Text = "Licenziatario di E/:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(10, 39);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(111, 13);
			this.label5.TabIndex = 16;
			this.label5.Text = "Database sessioni E/:";
			// 
			// textBox1
			// 
			this.textBox1.Enabled = false;
			this.textBox1.Location = new System.Drawing.Point(155, 36);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(476, 20);
			this.textBox1.TabIndex = 18;
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(155, 75);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(476, 21);
			this.comboBox1.TabIndex = 19;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.cmbLicenziatarioE_SelectedIndexChanged);
			// 
			// pageConnectDB
			// 
			this.pageConnectDB.Controls.Add(this.labInstMSDEInfo);
			this.pageConnectDB.Controls.Add(this.cmdInstallaMSDE);
			this.pageConnectDB.Controls.Add(this.groupBox3);
			this.pageConnectDB.Description = "Connettersi alla base dati con un account amministrativo (sa)";
			this.pageConnectDB.Location = new System.Drawing.Point(0, 0);
			this.pageConnectDB.Name = "pageConnectDB";
			this.pageConnectDB.Size = new System.Drawing.Size(809, 322);
			this.pageConnectDB.TabIndex = 15;
			this.pageConnectDB.Title = "Connessione alla base dati";
			// 
			// labInstMSDEInfo
			// 
			this.labInstMSDEInfo.Location = new System.Drawing.Point(137, 229);
			this.labInstMSDEInfo.Name = "labInstMSDEInfo";
			this.labInstMSDEInfo.Size = new System.Drawing.Size(390, 50);
			this.labInstMSDEInfo.TabIndex = 30;
			this.labInstMSDEInfo.Text = "Se in azienda è già diponibile un database server (SQL Server) per eFiscali digit" +
    "are il nome del server, altrimenti è possibile installare SQL Server in questa " +
    "macchina come server dedicato.";
			this.labInstMSDEInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labInstMSDEInfo.Visible = false;
			// 
			// cmdInstallaMSDE
			// 
			this.cmdInstallaMSDE.Location = new System.Drawing.Point(190, 282);
			this.cmdInstallaMSDE.Name = "cmdInstallaMSDE";
			this.cmdInstallaMSDE.Size = new System.Drawing.Size(309, 23);
			this.cmdInstallaMSDE.TabIndex = 29;
			this.cmdInstallaMSDE.Text = "Installa database server dedicato (MSDE 2000)";
			this.cmdInstallaMSDE.UseVisualStyleBackColor = true;
			this.cmdInstallaMSDE.Visible = false;
			this.cmdInstallaMSDE.Click += new System.EventHandler(this.cmdInstallaMSDE_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.btnPopolaSQLServerInst);
			this.groupBox3.Controls.Add(this.txtPwd);
			this.groupBox3.Controls.Add(this.txtUser);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.cbWinAut);
			this.groupBox3.Controls.Add(this.cmbDBServer);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Location = new System.Drawing.Point(109, 76);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(434, 150);
			this.groupBox3.TabIndex = 28;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Database Server";
			// 
			// txtPwd
			// 
			this.txtPwd.Enabled = false;
			this.txtPwd.Location = new System.Drawing.Point(140, 106);
			this.txtPwd.Name = "txtPwd";
			this.txtPwd.PasswordChar = '*';
			this.txtPwd.Size = new System.Drawing.Size(250, 20);
			this.txtPwd.TabIndex = 34;
			// 
			// txtUser
			// 
			this.txtUser.Enabled = false;
			this.txtUser.Location = new System.Drawing.Point(140, 79);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(250, 20);
			this.txtUser.TabIndex = 33;
			this.txtUser.Text = "sa";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(78, 109);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 32;
			this.label3.Text = "Password:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(92, 82);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(42, 13);
			this.label2.TabIndex = 31;
			this.label2.Text = "Utente:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbWinAut
			// 
			this.cbWinAut.AutoSize = true;
			this.cbWinAut.Checked = true;
			this.cbWinAut.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbWinAut.Location = new System.Drawing.Point(140, 55);
			this.cbWinAut.Name = "cbWinAut";
			this.cbWinAut.Size = new System.Drawing.Size(140, 17);
			this.cbWinAut.TabIndex = 30;
			this.cbWinAut.Text = "Autenticazione windows";
			this.cbWinAut.UseVisualStyleBackColor = true;
			this.cbWinAut.Click += new System.EventHandler(this.cbWinAut_CheckedChanged);
			// 
			// cmbDBServer
			// 
			this.cmbDBServer.FormattingEnabled = true;
			this.cmbDBServer.Location = new System.Drawing.Point(140, 27);
			this.cmbDBServer.Name = "cmbDBServer";
			this.cmbDBServer.Size = new System.Drawing.Size(214, 21);
			this.cmbDBServer.Sorted = true;
			this.cmbDBServer.TabIndex = 29;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(46, 30);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 28;
			this.label1.Text = "Database server:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// pageDirectory
			// 
			this.pageDirectory.Controls.Add(this.groupBox1);
			this.pageDirectory.Description = "Specificare la directory degli script e temporanea";
			this.pageDirectory.Location = new System.Drawing.Point(0, 0);
			this.pageDirectory.Name = "pageDirectory";
			this.pageDirectory.Size = new System.Drawing.Size(809, 322);
			this.pageDirectory.TabIndex = 16;
			this.pageDirectory.Title = "Impostazione directory";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtDirScript);
			this.groupBox1.Controls.Add(this.btnBrowseDirTemp);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.btnBrowseDirScript);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.txtDirTemp);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 78);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(637, 120);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Directory";
			// 
			// txtDirScript
			// 
			this.txtDirScript.Location = new System.Drawing.Point(129, 35);
			this.txtDirScript.Name = "txtDirScript";
			this.txtDirScript.Size = new System.Drawing.Size(450, 20);
			this.txtDirScript.TabIndex = 1;
			// 
			// btnBrowseDirTemp
			// 
			this.btnBrowseDirTemp.Location = new System.Drawing.Point(585, 68);
			this.btnBrowseDirTemp.Name = "btnBrowseDirTemp";
			this.btnBrowseDirTemp.Size = new System.Drawing.Size(33, 23);
			this.btnBrowseDirTemp.TabIndex = 5;
			this.btnBrowseDirTemp.Text = "...";
			this.btnBrowseDirTemp.UseVisualStyleBackColor = true;
			this.btnBrowseDirTemp.Click += new System.EventHandler(this.btnBrowseDirTemp_Click);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(43, 38);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(80, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "Directory script:";
			// 
			// btnBrowseDirScript
			// 
			this.btnBrowseDirScript.Location = new System.Drawing.Point(585, 33);
			this.btnBrowseDirScript.Name = "btnBrowseDirScript";
			this.btnBrowseDirScript.Size = new System.Drawing.Size(33, 23);
			this.btnBrowseDirScript.TabIndex = 4;
			this.btnBrowseDirScript.Text = "...";
			this.btnBrowseDirScript.UseVisualStyleBackColor = true;
			this.btnBrowseDirScript.Click += new System.EventHandler(this.btnBrowseDirScript_Click);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 73);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(111, 13);
			this.label8.TabIndex = 2;
			this.label8.Text = "Directory temporanea:";
			// 
			// txtDirTemp
			// 
			this.txtDirTemp.Location = new System.Drawing.Point(129, 70);
			this.txtDirTemp.Name = "txtDirTemp";
			this.txtDirTemp.Size = new System.Drawing.Size(450, 20);
			this.txtDirTemp.TabIndex = 3;
			// 
			// pageTipoIntegrazioneEFiscali
			// 
			this.pageTipoIntegrazioneEFiscali.Controls.Add(this.groupOptionsTipoIntegrazioneEFiscali);
			this.pageTipoIntegrazioneEFiscali.Description = "Selezionare il tipo di integrazione";
			this.pageTipoIntegrazioneEFiscali.Location = new System.Drawing.Point(0, 0);
			this.pageTipoIntegrazioneEFiscali.Name = "pageTipoIntegrazioneEFiscali";
			this.pageTipoIntegrazioneEFiscali.Size = new System.Drawing.Size(809, 322);
			this.pageTipoIntegrazioneEFiscali.TabIndex = 19;
			this.pageTipoIntegrazioneEFiscali.Title = "Tipo integrazione";
			// 
			// groupOptionsTipoIntegrazioneEFiscali
			// 
			this.groupOptionsTipoIntegrazioneEFiscali.Controls.Add(this.rbIntegratoConEEFiscali);
			this.groupOptionsTipoIntegrazioneEFiscali.Controls.Add(this.rbStandAloneEFiscali);
			this.groupOptionsTipoIntegrazioneEFiscali.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupOptionsTipoIntegrazioneEFiscali.Location = new System.Drawing.Point(112, 78);
			this.groupOptionsTipoIntegrazioneEFiscali.Name = "groupOptionsTipoIntegrazioneEFiscali";
			this.groupOptionsTipoIntegrazioneEFiscali.Size = new System.Drawing.Size(436, 120);
			this.groupOptionsTipoIntegrazioneEFiscali.TabIndex = 1;
			this.groupOptionsTipoIntegrazioneEFiscali.TabStop = false;
			this.groupOptionsTipoIntegrazioneEFiscali.Text = "Tipo integrazione";
			// 
			// rbIntegratoConEEFiscali
			// 
			this.rbIntegratoConEEFiscali.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbIntegratoConEEFiscali.Location = new System.Drawing.Point(20, 35);
			this.rbIntegratoConEEFiscali.Name = "rbIntegratoConEEFiscali";
			this.rbIntegratoConEEFiscali.Size = new System.Drawing.Size(260, 20);
			this.rbIntegratoConEEFiscali.TabIndex = 0;
			this.rbIntegratoConEEFiscali.Text = "Integrato con E/";
			// 
			// rbStandAloneEFiscali
			// 
			this.rbStandAloneEFiscali.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbStandAloneEFiscali.Location = new System.Drawing.Point(20, 70);
			this.rbStandAloneEFiscali.Name = "rbStandAloneEFiscali";
			this.rbStandAloneEFiscali.Size = new System.Drawing.Size(350, 20);
			this.rbStandAloneEFiscali.TabIndex = 1;
			this.rbStandAloneEFiscali.Text = "Stand-alone, E/satto, metropolis, STR, altre";
			// 
			// pageTipoIntegrazioneESigip
			// 
			this.pageTipoIntegrazioneESigip.Controls.Add(this.labelPath);
			this.pageTipoIntegrazioneESigip.Controls.Add(this.groupOptions);
			this.pageTipoIntegrazioneESigip.Description = "Selezionare il tipo di integrazione";
			this.pageTipoIntegrazioneESigip.Location = new System.Drawing.Point(0, 0);
			this.pageTipoIntegrazioneESigip.Name = "pageTipoIntegrazioneESigip";
			this.pageTipoIntegrazioneESigip.Size = new System.Drawing.Size(809, 322);
			this.pageTipoIntegrazioneESigip.TabIndex = 0;
			this.pageTipoIntegrazioneESigip.Title = "Tipo integrazione";
			// 
			// labelPath
			// 
			this.labelPath.AutoSize = true;
			this.labelPath.Location = new System.Drawing.Point(129, 281);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(63, 13);
			this.labelPath.TabIndex = 0;
			this.labelPath.Text = "© ESA Software";
			// 
			// groupOptions
			// 
			this.groupOptions.Controls.Add(this.checkOrtems);
			this.groupOptions.Controls.Add(this.rbExploit);
			this.groupOptions.Controls.Add(this.rbMetropolis);
			this.groupOptions.Controls.Add(this.rbIntegratoConE);
			this.groupOptions.Controls.Add(this.rbStandAlone);
			this.groupOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupOptions.Location = new System.Drawing.Point(112, 78);
			this.groupOptions.Name = "groupOptions";
			this.groupOptions.Size = new System.Drawing.Size(436, 186);
			this.groupOptions.TabIndex = 1;
			this.groupOptions.TabStop = false;
			this.groupOptions.Text = "Tipo integrazione";
			// 
			// checkOrtems
			// 
			this.checkOrtems.AutoSize = true;
			this.checkOrtems.Location = new System.Drawing.Point(86, 72);
			this.checkOrtems.Name = "checkOrtems";
			this.checkOrtems.Size = new System.Drawing.Size(59, 17);
			this.checkOrtems.TabIndex = 3;
			this.checkOrtems.Text = "Ortems";
			this.checkOrtems.UseVisualStyleBackColor = true;
			// 
			// rbExploit
			// 
			this.rbExploit.Enabled = false;
			this.rbExploit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbExploit.Location = new System.Drawing.Point(20, 140);
			this.rbExploit.Name = "rbExploit";
			this.rbExploit.Size = new System.Drawing.Size(260, 20);
			this.rbExploit.TabIndex = 0;
			this.rbExploit.Text = "Exploit";
			// 
			// rbMetropolis
			// 
			this.rbMetropolis.Enabled = false;
			this.rbMetropolis.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbMetropolis.Location = new System.Drawing.Point(20, 105);
			this.rbMetropolis.Name = "rbMetropolis";
			this.rbMetropolis.Size = new System.Drawing.Size(260, 20);
			this.rbMetropolis.TabIndex = 4;
			this.rbMetropolis.Text = "Metropolis";
			// 
			// rbIntegratoConE
			// 
			this.rbIntegratoConE.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbIntegratoConE.Location = new System.Drawing.Point(20, 70);
			this.rbIntegratoConE.Name = "rbIntegratoConE";
			this.rbIntegratoConE.Size = new System.Drawing.Size(260, 20);
			this.rbIntegratoConE.TabIndex = 2;
			this.rbIntegratoConE.Text = "E/";
			// 
			// rbStandAlone
			// 
			this.rbStandAlone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbStandAlone.Location = new System.Drawing.Point(20, 35);
			this.rbStandAlone.Name = "rbStandAlone";
			this.rbStandAlone.Size = new System.Drawing.Size(260, 20);
			this.rbStandAlone.TabIndex = 1;
			this.rbStandAlone.Text = "Stand-alone";
			// 
			// pageTipoInstallazione
			// 
			this.pageTipoInstallazione.Controls.Add(this.groupBox4);
			this.pageTipoInstallazione.Description = "Selezionare il tipo di installazione";
			this.pageTipoInstallazione.Location = new System.Drawing.Point(0, 0);
			this.pageTipoInstallazione.Name = "pageTipoInstallazione";
			this.pageTipoInstallazione.Size = new System.Drawing.Size(809, 322);
			this.pageTipoInstallazione.TabIndex = 18;
			this.pageTipoInstallazione.Title = "Tipo Installazione";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.rbTipoInstESIGIP);
			this.groupBox4.Controls.Add(this.rbTipoInstEFISCALI);
			this.groupBox4.Controls.Add(this.rbTipoInstCom);
			this.groupBox4.Location = new System.Drawing.Point(112, 78);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(436, 152);
			this.groupBox4.TabIndex = 2;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Installazioni disponibili";
			// 
			// rbTipoInstESIGIP
			// 
			this.rbTipoInstESIGIP.AutoSize = true;
			this.rbTipoInstESIGIP.Location = new System.Drawing.Point(11, 36);
			this.rbTipoInstESIGIP.Name = "rbTipoInstESIGIP";
			this.rbTipoInstESIGIP.Size = new System.Drawing.Size(343, 17);
			this.rbTipoInstESIGIP.TabIndex = 4;
			this.rbTipoInstESIGIP.TabStop = true;
			this.rbTipoInstESIGIP.Text = "E/Manufacturing - database di sistema dedicato a E/Manufacturing";
			this.rbTipoInstESIGIP.UseVisualStyleBackColor = true;
			// 
			// rbTipoInstEFISCALI
			// 
			this.rbTipoInstEFISCALI.AutoSize = true;
			this.rbTipoInstEFISCALI.Location = new System.Drawing.Point(11, 71);
			this.rbTipoInstEFISCALI.Name = "rbTipoInstEFISCALI";
			this.rbTipoInstEFISCALI.Size = new System.Drawing.Size(265, 17);
			this.rbTipoInstEFISCALI.TabIndex = 3;
			this.rbTipoInstEFISCALI.TabStop = true;
			this.rbTipoInstEFISCALI.Text = "E/Fiscali - database di sistema dedicato a E/Fiscali";
			this.rbTipoInstEFISCALI.UseVisualStyleBackColor = true;
			// 
			// rbTipoInstCom
			// 
			this.rbTipoInstCom.AutoSize = true;
			this.rbTipoInstCom.Enabled = false;
			this.rbTipoInstCom.Location = new System.Drawing.Point(11, 106);
			this.rbTipoInstCom.Name = "rbTipoInstCom";
			this.rbTipoInstCom.Size = new System.Drawing.Size(218, 17);
			this.rbTipoInstCom.TabIndex = 2;
			this.rbTipoInstCom.TabStop = true;
			this.rbTipoInstCom.Text = "Comune - database di sistema in comune";
			this.rbTipoInstCom.UseVisualStyleBackColor = true;
			this.rbTipoInstCom.Visible = false;
			// 
			// pageWelcome
			// 
			this.pageWelcome.AutoSize = true;
			this.pageWelcome.Description = "Questo wizard permette di installare o aggiornare il database ";
			this.pageWelcome.Location = new System.Drawing.Point(0, 0);
			this.pageWelcome.Name = "pageWelcome";
			this.pageWelcome.Size = new System.Drawing.Size(809, 322);
			this.pageWelcome.Style = EsaWizard.Controls.WizardPageStyle.Welcome;
			this.pageWelcome.TabIndex = 10;
			this.pageWelcome.Tag = "";
			this.pageWelcome.Title = "Benvenuti nel programma di setup del database ";
			// 
			// pageFinish
			// 
			this.pageFinish.Controls.Add(this.labEsito);
			this.pageFinish.Description = "Grazie per aver utilizzato questo Wizard. \nPremere OK per uscire.";
			this.pageFinish.Location = new System.Drawing.Point(0, 0);
			this.pageFinish.Name = "pageFinish";
			this.pageFinish.Size = new System.Drawing.Size(809, 322);
			this.pageFinish.Style = EsaWizard.Controls.WizardPageStyle.Finish;
			this.pageFinish.TabIndex = 12;
			this.pageFinish.Title = "Setup database ha terminato l\'installazione";
			// 
			// labEsito
			// 
			this.labEsito.BackColor = System.Drawing.Color.White;
			this.labEsito.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labEsito.Location = new System.Drawing.Point(181, 149);
			this.labEsito.Name = "labEsito";
			this.labEsito.Size = new System.Drawing.Size(337, 90);
			this.labEsito.TabIndex = 1;
			this.labEsito.Text = "Installazione terminata";
			this.labEsito.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pageProgress
			// 
			this.pageProgress.Controls.Add(this.label12);
			this.pageProgress.Controls.Add(this.txtPerc);
			this.pageProgress.Controls.Add(this.label11);
			this.pageProgress.Controls.Add(this.prgBarMain);
			this.pageProgress.Controls.Add(this.prgBar);
			this.pageProgress.Controls.Add(this.labelProgress);
			this.pageProgress.Description = "Attendere il termine dell\'installazione";
			this.pageProgress.Location = new System.Drawing.Point(0, 0);
			this.pageProgress.Name = "pageProgress";
			this.pageProgress.Size = new System.Drawing.Size(428, 208);
			this.pageProgress.TabIndex = 14;
			this.pageProgress.Title = "Esecuzione in corso";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(207, 224);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(15, 13);
			this.label12.TabIndex = 7;
			this.label12.Text = "%";
			// 
			// txtPerc
			// 
			this.txtPerc.Location = new System.Drawing.Point(158, 221);
			this.txtPerc.Name = "txtPerc";
			this.txtPerc.ReadOnly = true;
			this.txtPerc.Size = new System.Drawing.Size(43, 20);
			this.txtPerc.TabIndex = 6;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(12, 224);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(288, 12);
			this.label11.TabIndex = 5;
			this.label11.Text = "Avanzamento installazione:";
			// 
			// prgBarMain
			// 
			this.prgBarMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.prgBarMain.Location = new System.Drawing.Point(15, 250);
			this.prgBarMain.Name = "prgBarMain";
			this.prgBarMain.Size = new System.Drawing.Size(401, 23);
			this.prgBarMain.TabIndex = 4;
			// 
			// prgBar
			// 
			this.prgBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.prgBar.Location = new System.Drawing.Point(15, 183);
			this.prgBar.Name = "prgBar";
			this.prgBar.Size = new System.Drawing.Size(401, 23);
			this.prgBar.TabIndex = 3;
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(12, 88);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(637, 201);
			this.labelProgress.TabIndex = 2;
			this.labelProgress.Text = "Esecuzione in corso, attendere prego...";
			this.labelProgress.UseMnemonic = false;
			// 
			// pageCheck
			// 
			this.pageCheck.Controls.Add(this.labelPlaceholder);
			this.pageCheck.Description = "Premere avanti per iniziare l\'installazione";
			this.pageCheck.Location = new System.Drawing.Point(0, 0);
			this.pageCheck.Name = "pageCheck";
			this.pageCheck.Size = new System.Drawing.Size(428, 208);
			this.pageCheck.TabIndex = 13;
			this.pageCheck.Title = "Riepilogo informazioni";
			// 
			// labelPlaceholder
			// 
			this.labelPlaceholder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelPlaceholder.ForeColor = System.Drawing.Color.Black;
			this.labelPlaceholder.Location = new System.Drawing.Point(21, 98);
			this.labelPlaceholder.Name = "labelPlaceholder";
			this.labelPlaceholder.Size = new System.Drawing.Size(384, 16);
			this.labelPlaceholder.TabIndex = 1;
			this.labelPlaceholder.Text = "Premere avanti per iniziare l\'installazione";
			// 
			// txtUserPswPowerMES
			// 
			this.txtUserPswPowerMES.Enabled = false;
			this.txtUserPswPowerMES.Location = new System.Drawing.Point(501, 37);
			this.txtUserPswPowerMES.Name = "txtUserPswPowerMES";
			this.txtUserPswPowerMES.Size = new System.Drawing.Size(39, 20);
			this.txtUserPswPowerMES.TabIndex = 16;
			this.txtUserPswPowerMES.Visible = false;
			// 
			// txtUserNamePowerMES
			// 
			this.txtUserNamePowerMES.Enabled = false;
			this.txtUserNamePowerMES.Location = new System.Drawing.Point(501, 11);
			this.txtUserNamePowerMES.Name = "txtUserNamePowerMES";
			this.txtUserNamePowerMES.Size = new System.Drawing.Size(39, 20);
			this.txtUserNamePowerMES.TabIndex = 15;
			this.txtUserNamePowerMES.Visible = false;
			// 
			// txtDatabasePowerMES
			// 
			this.txtDatabasePowerMES.Enabled = false;
			this.txtDatabasePowerMES.Location = new System.Drawing.Point(453, 37);
			this.txtDatabasePowerMES.Name = "txtDatabasePowerMES";
			this.txtDatabasePowerMES.Size = new System.Drawing.Size(42, 20);
			this.txtDatabasePowerMES.TabIndex = 14;
			this.txtDatabasePowerMES.Visible = false;
			// 
			// txtServerPowerMES
			// 
			this.txtServerPowerMES.Enabled = false;
			this.txtServerPowerMES.Location = new System.Drawing.Point(453, 11);
			this.txtServerPowerMES.Name = "txtServerPowerMES";
			this.txtServerPowerMES.Size = new System.Drawing.Size(42, 20);
			this.txtServerPowerMES.TabIndex = 13;
			this.txtServerPowerMES.Visible = false;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(809, 370);
			this.Controls.Add(this.wizardSetup);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Setup database";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
			this.wizardSetup.ResumeLayout(false);
			this.wizardSetup.PerformLayout();
			this.pageDatabaseApp.ResumeLayout(false);
			this.pageDatabaseApp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvApplication)).EndInit();
			this.pageDatabaseSys.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.gbLinkE.ResumeLayout(false);
			this.gbLinkE.PerformLayout();
			this.pageConnectDB.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.pageDirectory.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pageTipoIntegrazioneEFiscali.ResumeLayout(false);
			this.groupOptionsTipoIntegrazioneEFiscali.ResumeLayout(false);
			this.pageTipoIntegrazioneESigip.ResumeLayout(false);
			this.pageTipoIntegrazioneESigip.PerformLayout();
			this.groupOptions.ResumeLayout(false);
			this.groupOptions.PerformLayout();
			this.pageTipoInstallazione.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.pageFinish.ResumeLayout(false);
			this.pageProgress.ResumeLayout(false);
			this.pageProgress.PerformLayout();
			this.pageCheck.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
