/*
 * Drives a multi-page setup wizard that connects to a database server, picks or creates the system
 * databases, and edits a grid of per-company application databases. The caller's options object is
 * stored before any controls are built and is read through Options for credentials, installer
 * paths and defaults. Combo-fill flags suppress selection handlers while lists are filled in code,
 * and the new-database buttons add or select combo entries. Deleting a grid row that exists on the
 * server runs one templated SQL batch inside a transaction, and the row is removed only when that
 * succeeds. An installer button launches a database engine setup and then exits the application.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;


namespace SetupDatabase {
    public partial class frmMain : System.Windows.Forms.Form {
		/// <summary>
		/// Settings supplied by the caller; every handler reads them through the Options property
		/// rather than keeping its own copies.
		/// </summary>
		protected SetupDatabaseOptions options;
		protected Process   process;

		/// <summary>
		/// Win32 SendMessage, used only to open or close a combo box's drop-down list from code.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// Combo box message: wParam 1 opens the drop-down list and wParam 0 closes it.
		/// </summary>
		private const int CB_SHOWDROPDOWN = 0x014F;
	
		#region variabili private
		private bool bESAFrameworkCheckNew;
		private bool bESASessionCheckNew;
		public bool bErroreSQL;
		private bool bInstallazione_EFISCALI_Presente;
		private bool bInstallazione_ESIGIP_Presente;
		private bool bPopolaDatabaseApp;
		private bool bPopolaDatabaseESASession;
		private bool bPopolaDatabaseESYS;
		/// <summary>
		/// Set while a combo is being filled in code, so that its SelectedIndexChanged handler can
		/// tell a user choice from a fill and skip the dependent work.
		/// </summary>
		private bool bPopolamentoCmbESAFrameworkInCorso;
		private bool bPopolamentoCmbESASessionInCorso;
		private bool bPopolamentoCmbLicenziatarioEInCorso;
		private bool bPrevCheckInstEFISCALI;
		private bool bPrevCheckInstESIGIP;
		private int nErrorCount;
		private string strServerEWorks;
		private string strDatabaseEWorks;
		private string strUserDatabaseEWorks;
		private string strPasswordDatabaseEWorks;
		private bool chkServerJob = false;
		private bool chkBackGround = false;
		private bool chkLogistica = false;
		private SetupDatabaseOptions.enTipoIntegrazione tipoIntegrazione;
		private bool writeWebServiceInfo = false;
		private string strServerPowerMES;
		private string strDatabasePowerMES;
		private string strUserDatabasePowerMES;
		private string strPasswordDatabasePowerMES;
		#endregion


		#region const
		/// <summary>
		/// A fresh GUID string per form instance, fixed for the life of the form.
		/// </summary>
		private readonly string strGuid = Guid.NewGuid().ToString();
		private bool ortemsMigrationTo740Required = true;
		#endregion

		#region Attributes memorizzati per compatibilità con ambiente da caricare comunque nell'installazione eSigip

		private string strCurrentCodAppl = string.Empty;
		private string strCurrentCodAziendaE = string.Empty;
		private string strCurrentCodCompany = string.Empty;
		private string strCurrentCodLicenziatario = string.Empty;
		private string strCurrentDatabaseAppl = string.Empty;
		private string strCurrentDatabaseESAFramework = string.Empty;
		private string strCurrentDatabaseESASession = string.Empty;
		private string strCurrentDatabaseESESSIONI = string.Empty;
		private string strCurrentDatabaseESYS = string.Empty;
		private string strCurrentDatabaseOrtemsConf = string.Empty;
		public	string strCurrentDatabaseOrtemsEnv = string.Empty;
		public	string strCurrentDatabaseOrtemsUsr = string.Empty;
		private string strCurrentDesAziendaE = string.Empty;
		private string strCurrentDesDatabaseComE = string.Empty;
		private string strCurrentDesDatabaseE = string.Empty;
		private string strCurrentDesLicenziatario = string.Empty;
		private string strCurrentDescrAppl = string.Empty;
		private string strCurrentDescrCompany = string.Empty;
		private string strCurrentERPName = string.Empty;
		private string strCurrentPathInst = string.Empty;
		private string strCurrentServer = string.Empty;
		private string strCurrentTipoDatabaseAppl = string.Empty;
		private string strDatabaseCompany = string.Empty;
		private string strESigipMenu = string.Empty;

		private string strFileLog = string.Empty;
		/// <summary>
		/// Remembers the last name confirmed in the new-database dialog; it is handed back to the
		/// dialog as its starting value and compared against combo items.
		/// </summary>
		private string strNewDatabaseESAFramework = string.Empty;
		private string strNewDatabaseESASession = string.Empty;
		private string strPathLog = string.Empty;
		private string strPrevContextInfo = string.Empty;
		private string strPrevDBEsaFramework = string.Empty;
		private string strPrevDBEsaSession = string.Empty;
		private string strPrevDBSys = string.Empty;
		private string strPrevServer = string.Empty;
		private string strTextInitErrorLog = string.Empty;
		private string strWebServiceCodAzienda = string.Empty;
		private string strWebServiceCodAziendaE = string.Empty;
		private string strWebServiceCodLicenziatario = string.Empty;
		private string strWebServiceESASession = string.Empty;
		private string _strWebServiceServer = string.Empty;
		private string currentDBSistema = string.Empty;
		/// <summary>
		/// Plain wrapper over _strWebServiceServer with no checks on the value.
		/// </summary>
		public string StrWebServiceServer { get { return _strWebServiceServer; } set { _strWebServiceServer = value; } }
        #endregion
        #region media wizard
		private EsaWizard.Controls.Wizard wizardSetup;
		private EsaWizard.Controls.WizardPage pageWelcome;
		private EsaWizard.Controls.WizardPage pageConnectDB;
		private EsaWizard.Controls.WizardPage pageDatabaseSys;
		private EsaWizard.Controls.WizardPage pageCheck;
		private System.ComponentModel.IContainer components = null;
		private EsaWizard.Controls.WizardPage pageProgress;
		private System.Windows.Forms.Label labelProgress;
		private System.Windows.Forms.Label labEsito;
		private System.Windows.Forms.Label labelPlaceholder;
		private EsaWizard.Controls.WizardPage pageFinish;
		private EsaWizard.Controls.WizardPage pageDirectory;
        #endregion
        #region txt dirscript dirtemp
		private System.Windows.Forms.TextBox txtDirTemp;
		private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtDirScript;
		private System.Windows.Forms.Label label7;
		private EsaWizard.Controls.WizardPage pageDatabaseApp;
		private System.Windows.Forms.DataGridView dgvApplication;
		private System.Windows.Forms.Button btnBrowseDirScript;
		private System.Windows.Forms.Button btnNewRow;
		private System.Windows.Forms.Button btnBrowseDirTemp;
		private System.Windows.Forms.Button btnDelRow;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox gbLinkE;
        #endregion
        #region components
		private System.Windows.Forms.ComboBox cmbLicenziatarioE;
		private System.Windows.Forms.TextBox txtDatabaseESESSIONI;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox txtPwd;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox cbWinAut;
		private System.Windows.Forms.ComboBox cmbDBServer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnNewESASession;
		private System.Windows.Forms.ComboBox cmbESASession;
		private System.Windows.Forms.ComboBox cmbESAFramework;
		private System.Windows.Forms.Button btnNewESAFramework;
        #endregion

        #region tipo install
		private EsaWizard.Controls.WizardPage pageTipoInstallazione;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton rbTipoInstESIGIP;
		private System.Windows.Forms.RadioButton rbTipoInstEFISCALI;
		private System.Windows.Forms.RadioButton rbTipoInstCom;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Button btnPopolaSQLServerInst;
        #endregion


        #region tipo integrazione
		private EsaWizard.Controls.WizardPage pageTipoIntegrazioneESigip;
		private EsaWizard.Controls.WizardPage pageTipoIntegrazioneEFiscali;
		private System.Windows.Forms.GroupBox groupOptionsTipoIntegrazioneEFiscali;
		private System.Windows.Forms.GroupBox groupOptions;
		private System.Windows.Forms.RadioButton rbIntegratoConE;
		private System.Windows.Forms.RadioButton rbStandAlone;
		private System.Windows.Forms.RadioButton rbIntegratoConEEFiscali;
		private System.Windows.Forms.RadioButton rbStandAloneEFiscali;
        #endregion


        #region inst msde
		private System.Windows.Forms.Label labInstMSDEInfo;
		private System.Windows.Forms.Button cmdInstallaMSDE;
		private System.Windows.Forms.RadioButton rbExploit;
		private System.Windows.Forms.RadioButton rbMetropolis;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelPath;
        #endregion

		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox checkOrtems;
        #region web serv
		private System.Windows.Forms.TextBox txtWebServiceServerName;
		private System.Windows.Forms.Label lblServer;
        #endregion
        #region btn config etc
		private System.Windows.Forms.Button btnConfigEWorks;
		private System.Windows.Forms.TextBox txtUserPswEWorks;
		private System.Windows.Forms.TextBox txtUserNameEWorks;
		private System.Windows.Forms.TextBox txtDatabaseEWorks;
		private System.Windows.Forms.TextBox txtServerEWorks;
		private System.Windows.Forms.Button btnUteUnico;
		private System.Windows.Forms.Button btnCompanyCopy;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colCheck;
		private System.Windows.Forms.DataGridViewComboBoxColumn colTipoDB;
		private System.Windows.Forms.DataGridViewComboBoxColumn colTipoMenu;
		private System.Windows.Forms.DataGridViewTextBoxColumn colCodAppl;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDatabaseAppl;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDescrAppl;
        #endregion
        #region az
		private System.Windows.Forms.DataGridViewTextBoxColumn colCodAzienda;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDescAzienda;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDBAzienda;
        #endregion

        #region col per az
		private System.Windows.Forms.DataGridViewComboBoxColumn colAziendaE;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colExist;
		private System.Windows.Forms.DataGridViewTextBoxColumn colVersion;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colPre02;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colExistOrtems;
		private System.Windows.Forms.DataGridViewTextBoxColumn colOrtemsConf;
		private System.Windows.Forms.DataGridViewTextBoxColumn colOrtemsUsr;
		private System.Windows.Forms.DataGridViewTextBoxColumn colOrtemsEnv;
		private System.Windows.Forms.DataGridViewComboBoxColumn colPrecaricaDatiESigip;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colWebService;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colBackground;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colLogistica;
		#endregion
		
		private System.Windows.Forms.ProgressBar prgBarMain;
		private System.Windows.Forms.ProgressBar prgBar;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtPerc;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button btnConfigPowerMES;
		private System.Windows.Forms.TextBox txtUserPswPowerMES;
		private System.Windows.Forms.TextBox txtUserNamePowerMES;
		private System.Windows.Forms.TextBox txtDatabasePowerMES;
		private System.Windows.Forms.TextBox txtServerPowerMES;

		#region Public Method
		
		public SetupDatabaseOptions Options {
			get { return options; }
		}

		#endregion

        /// <summary>
        /// The options are stored before InitializeComponent and OrtemsClientInstallation run, so
        /// anything they read through Options already sees the caller's settings. btnUteUnico is
        /// hidden last, after the designer code has set up the controls.
        /// </summary>
        public frmMain(SetupDatabaseOptions options) {
			this.options = options;

            InitializeComponent();

            OrtemsClientInstallation();

            btnUteUnico.Visible = false;
		}

		/// <summary>
		/// Copies connection fields only when a server is set; with a null Server the text boxes
		/// and check box keep their designer values, including the user and password.
		/// </summary>
		private void inizializzaCampiConnessioneDb() {
			if (Options.Server != null) {
				cmbDBServer.Text = Options.Server;
				txtUser.Text = Options.User;
				txtPwd.Text = Options.Password;
				cbWinAut.Checked = Options.BWinAut;
			}
		}

		/// <summary>
		/// Waits while the instance list is gathered, then opens the server combo's drop-down so
		/// the found names are visible without a further click.
		/// </summary>
		private void btnPopolaSQLServerInst_Click(object sender, System.EventArgs e) {
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			PopolaSQLServerInstanceName();
			this.ShowDropDownList(cmbDBServer);
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Keeps the grid from throwing when a cell value can't be shown, for instance a combo cell
		/// whose value is not among its items; such errors are silently dropped.
		/// </summary>
		private void dgvApplication_DataError(object sender, DataGridViewDataErrorEventArgs e) {
			e.ThrowException = false;
		}

		/// <summary>
		/// Does nothing unless at least one installer path is set. Win32Windows platforms use the
		/// StrFileSetupMSDE installer and the rest use StrFileSetupSSE; a No on the warning aborts
		/// before any process is created.
		/// </summary>
		private void cmdInstallaMSDE_Click(object sender, System.EventArgs e) {
			if (Options.StrFileSetupMSDE.Length > 0 || Options.StrFileSetupSSE.Length > 0) {
				if (Environment.OSVersion.Platform == PlatformID.Win32Windows) {
					if (MessageBox.Show("L'installazione di MSDE potrebbe richiedere il riavvio del pc.\r\nQuesto programma verrà ora interrotto e sarà necessario rieseguirlo manualmente ad installazione di MSDE terminata\r\n (Start / Programmi / ESA Software / eFiscali_3 Configurazione Database) \r\nVuoi continuare?",Program.MESSAGE_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No) return ; 
				}
				else if (MessageBox.Show("L'installazione di SQL Express potrebbe richiedere il riavvio del pc.\r\nQuesto programma verrà ora interrotto e sarà necessario rieseguirlo manualmente ad installazione terminata\r\n (Start / Programmi / ESA Software / eFiscali_3 Configurazione Database) \r\nVuoi continuare?",Program.MESSAGE_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No) return ; 
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Process p=null;
				try {
					p = new Process();
					if (Environment.OSVersion.Platform == PlatformID.Win32Windows) {
						p.StartInfo.FileName = Options.StrFileSetupMSDE;
						// Installer command line: named instance, mixed security, network
						// protocols left enabled and a verbose log written to the root of C:.
						p.StartInfo.Arguments = " INSTANCENAME=EFISCALI SECURITYMODE=SQL SAPWD=<SA_PASSWORD> DISABLENETWORKPROTOCOLS=0 /L*v c:\\SetupMsdeEFISCALI.log";
						p.StartInfo.ErrorDialog = true;
						if (p.Start()) {
							try {
								// Registry write failures are swallowed so that the application
								// still exits once the installer has started.
								Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\ESA Software\eFiscali", "StartMSDEEFISCALI", "1");
							} catch {}
							p.Close(); p.Dispose();
							// The application exits while the installer keeps running on its own;
							// the user must rerun this program afterwards, as the prompt says.
							System.Windows.Forms.Application.Exit();
						}
					}
					else {
						p.StartInfo.FileName = Options.StrFileSetupSSE;
						p.StartInfo.Arguments = " /qb INSTANCENAME=EFISCALI ADDLOCAL=ALL SECURITYMODE=SQL SQLAUTOSTART=1 SQLBROWSERAUTOSTART=1 DISABLENETWORKPROTOCOLS=0 SAPWD=<SA_PASSWORD> SQLACCOUNT=\"NT AUTHORITY\\SYSTEM\" SQLPASSWORD= SQLBROWSERACCOUNT=\"NT AUTHORITY\\SYSTEM\" SQLBROWSERPASSWORD= AGTACCOUNT=\"NT AUTHORITY\\SYSTEM\" AGTPASSWORD= /L*v c:\\SetupSQLExpress.log";
						p.StartInfo.ErrorDialog = true;
						if (p.Start()) {
							try {
								Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\ESA Software\eFiscali", "StartMSDEEFISCALI", "1");
							} catch {}
							p.Close(); p.Dispose();
							System.Windows.Forms.Application.Exit();
						}
					}
				}
				catch(Exception error) {
					MessageBox.Show( error.Message,Program.MESSAGE_CAPTION, 
						MessageBoxButtons.OK, MessageBoxIcon.Error ); 
				}
				finally {
					if (p != null) {p.Close(); p.Dispose();}
					Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
		}
		
		private void wizardSetup_Finish(object sender, System.EventArgs e) {
		}
        
		/// <summary>
		/// Enter acts as the Next button, but only when the wizard currently allows moving forward.
		/// </summary>
		private void frmMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Enter && wizardSetup.NextEnabled) wizardSetup.Next();
		}

		/// <summary>
		/// Picking the entry that equals the last name typed in the new-session dialog marks it as
		/// new. Outside a programmatic fill, the framework list is then reloaded, since it depends
		/// on the chosen session.
		/// </summary>
		private void cmbESASession_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (cmbESASession.SelectedItem.ToString() == strNewDatabaseESASession) bESASessionCheckNew = true;
			if (!bPopolamentoCmbESASessionInCorso) {
				PopolaDatabaseESAFramework();
			}
		}

		/// <summary>
		/// Returns early during a fill; otherwise there is nothing to do for this selection.
		/// </summary>
		private void cmbESAFramework_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (bPopolamentoCmbESAFrameworkInCorso) return;
		}

		/// <summary>
		/// The dialog is given the default session database name plus "_" as prefix and the last
		/// confirmed name as its starting value. On OK, an existing item with the same text is
		/// selected; with duplicate texts the loop keeps going, so the last match wins. Otherwise
		/// the name is appended, selected and flagged as new, which also fires the selection
		/// handler.
		/// </summary>
		private void btnNewESASession_Click(object sender, System.EventArgs e) {
			dlgNewDatabase f = new dlgNewDatabase(Options);
			f.Prefix = Program.DefaultDatabaseESASession + "_";
			f.DatabaseRet = strNewDatabaseESASession;
			DialogResult ret = f.ShowDialog();
			bool bSel = false;
			if (ret == DialogResult.OK) {
				strNewDatabaseESASession = f.DatabaseRet;
				//controllo sel item esistente
				for (int k=0; k<cmbESASession.Items.Count; k++) {
					if (cmbESASession.Items[k].ToString() == strNewDatabaseESASession) {cmbESASession.SelectedIndex = k; bSel=true;}
				}
				if (!bSel) {
					bESASessionCheckNew = true;
					cmbESASession.SelectedIndex = cmbESASession.Items.Add(strNewDatabaseESASession);
				}
			}
		}

		/// <summary>
		/// Same flow as the session button, with the framework default as prefix; this path sets no
		/// check-new flag when it appends an item.
		/// </summary>
		private void btnNewESAFramework_Click(object sender, System.EventArgs e) {
			dlgNewDatabase f = new dlgNewDatabase(Options);
			f.Prefix = Program.DefaultDatabaseESAFramework + "_";
			f.DatabaseRet = strNewDatabaseESAFramework;
			DialogResult ret = f.ShowDialog();
			bool bSel = false;
			if (ret == DialogResult.OK) {
				strNewDatabaseESAFramework = f.DatabaseRet;
				//controllo sel item esistente
				for (int k=0; k<cmbESAFramework.Items.Count; k++) {
					if (cmbESAFramework.Items[k].ToString() == strNewDatabaseESAFramework) {cmbESAFramework.SelectedIndex = k; bSel=true;}
				}
				if (!bSel) {
					cmbESAFramework.SelectedIndex = cmbESAFramework.Items.Add(strNewDatabaseESAFramework);
				}
			}
		}

		/// <summary>
		/// Any failure, for example while getting the handle, is ignored, because closing the list
		/// is only cosmetic.
		/// </summary>
		private void HideDropDownList(ComboBox cb) {
			try {
				SendMessage(cb.Handle, CB_SHOWDROPDOWN, (IntPtr)0, IntPtr.Zero);
			}
			catch {}
		}

		/// <summary>
		/// Opens the list; errors are ignored for the same reason as in HideDropDownList.
		/// </summary>
		private void ShowDropDownList(ComboBox cb) {
			try {
				SendMessage(cb.Handle, CB_SHOWDROPDOWN, (IntPtr)1, IntPtr.Zero);
			}
			catch {}
		}
		/// <summary>
		/// Forces the wizard and the form to repaint once loading is done.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e) {
			wizardSetup.Refresh();
			Refresh();
		}

		/// <summary>
		/// Windows authentication disables user and password entry; switching back to SQL login
		/// moves focus to the password box.
		/// </summary>
		private void cbWinAut_CheckedChanged(object sender, System.EventArgs e) {
			txtUser.Enabled = !cbWinAut.Checked;
			txtPwd.Enabled = !cbWinAut.Checked;
			if (!cbWinAut.Checked) txtPwd.Focus();
		}

		#region DataGridViewCombos Population

		/// <summary>
		/// Rebinds the column to a fresh two-entry list on every call: the Key is stored in the
		/// cell and the Value is shown. The cell is set only on an exact key match, so "eFiscali"
		/// stores "eFiscali" and shows "e/Fiscali", while an unknown value leaves the cell as it
		/// was.
		/// </summary>
		private void SetDataGridViewComboValue(DataGridViewComboBoxColumn cbCol, DataGridViewCell cell, string strValue) {
			BindingList<KeyValuePair<string, string>> source = new BindingList<KeyValuePair<string, string>>();
			source.Add(new KeyValuePair<string, string>("eSigip", "E/Manufacturing"));
			source.Add(new KeyValuePair<string, string>("eFiscali", "e/Fiscali"));
			cbCol.DataSource = source;
			cbCol.ValueMember = "Key";
			cbCol.DisplayMember = "Value";
			foreach (KeyValuePair<string, string> o in source) {
				if (o.Key.CompareTo(strValue) == 0) {
					cell.Value = strValue;
					break;
				}
			}
		}

		/// <summary>
		/// Looks for a ComboItemAzienda with the given code and stores its display text. If none
		/// matches and the cell is still empty, item holds the last one scanned, so its text is
		/// used as a fallback: items A and B with code C give B's text. A cell that already had a
		/// value is left alone.
		/// </summary>
		private void SetDataGridViewComboAziendaEValue(DataGridViewCell cell, string strCodAzienda) {
			ComboItemAzienda item=null;
			foreach (object o in colAziendaE.Items) {
				if (o != null && o is ComboItemAzienda) {
					item = (ComboItemAzienda)o;
					if (item.CodAzienda == strCodAzienda) {
						cell.Value = item.ToString(); break;
					}
				}
			}
			if ((cell.Value == null) && (item != null) && (!string.IsNullOrEmpty(item.ToString()))) cell.Value = item.ToString();
		}
    
		/// <summary>
		/// Adds a checked row and fills defaults by install type. The rbTipoInstESIGIP branch fixes
		/// the type and application code, adds the three default Ortems names when checkOrtems is
		/// ticked, and starts editing at the company code. The rbTipoInstEFISCALI branch fixes the
		/// type and starts at the application code. Any other type leaves the type editable and
		/// starts editing on it.
		/// </summary>
		private void btnNewRow_Click(object sender, System.EventArgs e) {
			int k = dgvApplication.Rows.Add();
			dgvApplication.Rows[k].Selected = true;
			dgvApplication.Rows[k].Cells["colCheck"].Value = true;
			if (rbTipoInstESIGIP.Checked) {
				dgvApplication.Rows[k].Cells["colTipoDB"].Value = Program.TipoDatabase.eSigip;
				dgvApplication.Rows[k].Cells["colTipoDB"].ReadOnly = true;
				dgvApplication.CurrentCell = dgvApplication.Rows[k].Cells["colCodAzienda"];
				dgvApplication.Rows[k].Cells["colCodAppl"].Value = "eSigip";
				dgvApplication.Rows[k].Cells["colDescrAppl"].Value = "Applicazione eSigip";
				if (checkOrtems.Checked) {
					dgvApplication.Rows[k].Cells["colOrtemsUsr"].Value = Program.DefaultDatabaseOrtemsUsr;
					dgvApplication.Rows[k].Cells["colOrtemsConf"].Value = Program.DefaultDatabaseOrtemsConf;
					dgvApplication.Rows[k].Cells["colOrtemsEnv"].Value = Program.DefaultDatabaseOrtemsEnv;
				}
				dgvApplication.Rows[k].Cells["colPrecaricaDatiESigip"].Value = Program.DefaultData.ToUpdate;
				dgvApplication.Rows[k].Cells["colTipoMenu"].Value = Program.TipoMenu.Full;
			}
			else if (rbTipoInstEFISCALI.Checked) {
				dgvApplication.Rows[k].Cells["colTipoDB"].Value = Program.TipoDatabase.eFiscali;
				dgvApplication.Rows[k].Cells["colTipoDB"].ReadOnly = true;
				dgvApplication.CurrentCell = dgvApplication.Rows[k].Cells["colCodAppl"];
			}
			else {
				dgvApplication.Rows[k].Cells["colTipoDB"].Value = Program.TipoDatabase.eSigip;
				dgvApplication.CurrentCell = dgvApplication.Rows[k].Cells["colTipoDB"];
			}

			// Passing true puts the current cell into edit mode with its content selected.
			dgvApplication.BeginEdit(true);
		}

		/// <summary>
		/// i counts the selected rows only so that an empty selection can be reported.
		/// </summary>
		private void btnDelRow_Click(object sender, System.EventArgs e) {            
			bool ok;
			int i = 0;
			foreach (DataGridViewRow srow in dgvApplication.SelectedRows) {
				i++;
				ok = false;
				bool bExist;
				// BUG 12599 - se il campo ha un valore null va in errore
				if ((srow.Cells["colExist"].Value == null) || (((bool)srow.Cells["colExist"].Value) == false)) bExist = false; else bExist = true;
				if (bExist) {
					ok = DeleteDatabaseApplicativi(srow);
				}
				// The row leaves the grid when no server delete was needed or the delete
				// succeeded. It stays when the user declined or the delete failed, both of which
				// return true.
				if (!ok) {
					dgvApplication.Rows.Remove(srow);
				}
			}
			if (i == 0) MessageBox.Show("Nessuna azienda selezionata",Program.MESSAGE_CAPTION,MessageBoxButtons.OK);
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a '...' literal: O'Brien becomes
		/// O''Brien. Null passes through as null.
		/// </summary>
		private static string SqlLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Doubles ] for a [bracketed] name, then doubles ' because that name also sits inside the
		/// EXEC('...') string: a]b'c becomes a]]b''c.
		/// </summary>
		private static string SqlDynamicIdentifier(string value) {
			return value == null ? null : value.Replace("]", "]]").Replace("'", "''");
		}

		/// <summary>
		/// Returns false only when the user confirmed and the whole batch ran and was committed.
		/// </summary>
		private bool DeleteDatabaseApplicativi(DataGridViewRow srow) {
			bool ret = false;
			if (MessageBox.Show("Sei sicuro di voler eliminare questa azienda? Verranno eliminati i database dalla base dati.", Program.MESSAGE_CAPTION, MessageBoxButtons.YesNo) == DialogResult.Yes) {
				string strError=null;
				OleDbConnection cn = null;
				SqlUtil.ExtendedScriptSqlError extSQLError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;
				OleDbTransaction transaction = null;
				try {
					cn = new OleDbConnection();
					Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					// Connects with strCurrentServer and the option credentials; a failed
					// connection is thrown so that it reaches the catch like any other error.
					if (!SqlUtil.ConnectSQLServer(ref cn, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strError)) throw new Exception("Errore durante la connessione al server:" + strError);
					transaction = cn.BeginTransaction();

					// One batch switches to the framework database, deletes the company's rows
					// from three tables, then drops the company database and the environment
					// database, each only if db_id finds it. The _ID placeholders sit inside the
					// dynamic EXEC string.
					string strSQLDelete = @"
					/* */ 
					use {DB_ESAFRAMEWORK}        			
					/* */ 
					DELETE FROM FW_Companies where Code = '{COD_COMPANY}' 
					/* */ 
					DELETE FROM FW_ApplicationsCompanies where ApplicationCode = 'eSigip' and CompanyCode = '{COD_COMPANY}' 
					/* */ 
					DELETE FROM FW_SubModuleCompany where ApplicationCode = 'eSigip' and CompanyCode = '{COD_COMPANY}' 
					/* */ 
					if (db_id('{DB_COMPANY}') is not null) 
					/* */ 
					begin 
					/* */ 
						EXEC ('DROP DATABASE [{DB_COMPANY_ID}]') 
					/* */ 
					end 
					/* */ 
					if (db_id('{DB_ENV}') is not null) 
					/* */ 
					begin 
					/* */ 
						EXEC ('DROP DATABASE [{DB_ENV_ID}]') 
					/* */ 
					end
					/* */ 
					";
					// Tabs and line breaks are stripped so the template becomes one line before it
					// is sent.
					strSQLDelete = strSQLDelete.Replace("{DB_ESAFRAMEWORK}", strCurrentDatabaseESAFramework).Replace("\t","").Replace(Environment.NewLine,string.Empty).Replace("\r",string.Empty);							
					string strCodAzienda = (string)srow.Cells["colCodAzienda"].Value;
					string strDatabaseAzienda = (string)srow.Cells["colDBAzienda"].Value;
					string strOrtemsEnv = (string)srow.Cells["colOrtemsEnv"].Value;
					strSQLDelete = strSQLDelete.Replace("{COD_COMPANY}", SqlLiteral(strCodAzienda)).Replace("\t",string.Empty).Replace(Environment.NewLine,string.Empty).Replace("\r", string.Empty);
					// The plain placeholders are swapped with the literal-escaped name and the _ID
					// ones with the identifier-escaped name. "{DB_COMPANY}" is not a substring of
					// "{DB_COMPANY_ID}" because of the closing brace, so the order of the two
					// replacements doesn't matter.
					strSQLDelete = strSQLDelete.Replace("{DB_COMPANY}", SqlLiteral(strDatabaseAzienda)).Replace("{DB_COMPANY_ID}", SqlDynamicIdentifier(strDatabaseAzienda)).Replace("\t",string.Empty).Replace(Environment.NewLine,string.Empty).Replace("\r", string.Empty);
					strSQLDelete = strSQLDelete.Replace("{DB_ENV}", SqlLiteral(strOrtemsEnv)).Replace("{DB_ENV_ID}", SqlDynamicIdentifier(strOrtemsEnv)).Replace("\t",string.Empty).Replace(Environment.NewLine,string.Empty).Replace("\r", string.Empty);
					// The batch runs on the same connection the transaction was opened on; the
					// error text and the final SQL go into the exception message.
					if (!SqlUtil.ExecCommand(cn, strCurrentDatabaseESAFramework, Options, true, strSQLDelete, ref strError, ref extSQLError)) throw new Exception("Errore durante l'eliminazione azienda: " + strError + "strSQL=[" + strSQLDelete + @"]");
					transaction.Commit();
				}
				catch(Exception ex) {
					if (transaction != null) transaction.Rollback();
					MessageBox.Show(ex.Message, Program.MESSAGE_CAPTION,
						MessageBoxButtons.OK, MessageBoxIcon.Warning ); 
					ret = true;
				}
				finally {
					InitErrorLog(strCurrentDatabaseESAFramework);
					WriteErrorLog("Si è verificato un errore in eliminazione:",strError);
					if (transaction != null) {transaction.Dispose(); transaction=null;}
					SqlUtil.DisconnectSQLServer(ref cn);
					Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
			else {
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// The dialog starts in the process's current directory when the box is empty; a cancelled
		/// dialog leaves the text unchanged.
		/// </summary>
		private void btnBrowseDirScript_Click(object sender, System.EventArgs e) {
			if (txtDirScript.Text.Length == 0) folderBrowserDialog1.SelectedPath = System.Environment.CurrentDirectory;
			else
 				folderBrowserDialog1.SelectedPath = txtDirScript.Text;
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) txtDirScript.Text = folderBrowserDialog1.SelectedPath;
		}

		/// <summary>
		/// Same as the script folder button, applied to the temp folder box.
		/// </summary>
		private void btnBrowseDirTemp_Click(object sender, System.EventArgs e) {
			if (txtDirTemp.Text.Length == 0) folderBrowserDialog1.SelectedPath = System.Environment.CurrentDirectory;
			else
				folderBrowserDialog1.SelectedPath = txtDirTemp.Text;
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) txtDirTemp.Text = folderBrowserDialog1.SelectedPath;
		}

		#endregion
	}
}
