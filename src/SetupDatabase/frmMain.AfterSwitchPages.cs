/*
 * Handles what the setup wizard does after it leaves a page, and runs the final install step.
 * Leaving the connection page fills in server credentials and may start a local database service.
 * Leaving the system-database page fills the session, framework and licensee lists. Leaving the
 * database page sets up the application grid's columns and default rows. Leaving the progress page
 * takes a copy of the control values and runs Do on a background task, which creates or updates
 * the databases of each checked grid row through shared strCurrent* fields. The
 * bPopolaDatabaseESYS and bPopolaDatabaseApp flags are cleared after a successful fill, so later
 * visits skip the database round trip.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;

using System.Xml.XPath;


using Program = SetupDatabase.Program;

using Microsoft.Win32;

using System.Security.Principal;


namespace SetupDatabase
{
    public partial class frmMain : System.Windows.Forms.Form
    {

        private void AfterSwitchFromConnectDB2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            // Stays true unless server settings come from Options; while true, the block below may
            // force SQL authentication on the login fields.
            bool bEnableUserLogin = true;
            // Only an empty server box is filled, so a server typed on an earlier visit to this
            // page is kept.
            if (cmbDBServer.Text.Length == 0)
            {
                // When Options carries a server, all four credential values are copied, and the
                // Windows-authentication checkbox decides whether user and password stay editable.
                if ((Options.Server != null) && (Options.Server.Length > 0))
                {
                    cmbDBServer.Text = Options.Server;
                    txtUser.Text = Options.User;
                    txtPwd.Text = Options.Password;
                    cbWinAut.Checked = Options.BWinAut;
                    cbWinAut.Enabled = true;
                    txtUser.Enabled = !Options.BWinAut;
                    txtPwd.Enabled = !Options.BWinAut;
                    bEnableUserLogin = false;
                }
                else
                {
                    // With no server in Options, only the server name comes from RegDBServer and
                    // bEnableUserLogin stays true.
                    cmbDBServer.Text = Options.RegDBServer;
                }
            }

            if (bEnableUserLogin)
            {
                PlatformID platformID = Environment.OSVersion.Platform;
                // On the Win32Windows platform family, or when rbTipoInstESIGIP is chosen, Windows
                // authentication is turned off and locked, so the user must type a SQL login;
                // focus moves to the password box.
                if (platformID == PlatformID.Win32Windows || rbTipoInstESIGIP.Checked)
                {
                    cbWinAut.Checked = false;
                    cbWinAut.Enabled = false;
                    txtUser.Enabled = true;
                    txtPwd.Enabled = true;
                    txtPwd.Focus();
                }
            }

            // The local server install button and its info label show only for StandAlone
            // integration with a setup file configured and rbTipoInstEFISCALI not chosen; every
            // other path hides both.
            if (tipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.StandAlone)
            {
                if (Options.StrFileSetupMSDE.Length > 0 || Options.StrFileSetupSSE.Length > 0)
                {
                    if (!rbTipoInstEFISCALI.Checked)
                    {
                        PlatformID platformID = Environment.OSVersion.Platform;
                        // Only the button caption depends on the platform; the button does the
                        // same thing in both cases.
                        if (platformID == PlatformID.Win32Windows)
                        {
                            cmdInstallaMSDE.Text = "Installa database server dedicato (MSDE 2000)";
                        }
                        else
                        {
                            cmdInstallaMSDE.Text = "Installa database server dedicato (SQL Express)";
                        }

                        cmdInstallaMSDE.Visible = true;
                        labInstMSDEInfo.Visible = true;

                        // The flag counts only when it is exactly "1"; a missing value gives the
                        // default empty string, and a missing key gives null, which also fails the
                        // comparison.
                        string startMSDEEFISCALI = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\ESA Software\\eFiscali", "StartMSDEEFISCALI", string.Empty);
                        bool bContinueAfterMSDEInstalled = startMSDEEFISCALI == "1";
                        if (bContinueAfterMSDEInstalled)
                        {
                            // Se la chiave di registro StartMSDEEFISCALI è presente, significa che 
                            // MSDE o SQL Express è stato installato insieme ad eFiscali, quindi lo 
                            // eseguo per attivare l'istanza eFiscali.
                            // Registro il nuovo protocollo.
                            if (Options.StrFileRegMSDEProtocol.Length > 0)
                            {
                                // regedit with /S imports the .reg file without prompts. The wait
                                // makes sure the protocol settings are written before the service
                                // is started below.
                                Process RegisterMSDEProtocol = new Process();
                                RegisterMSDEProtocol.StartInfo.FileName = "REGEDIT.EXE";
                                RegisterMSDEProtocol.StartInfo.Arguments = "/S \"" + Options.StrFileRegMSDEProtocol + "\"";
                                RegisterMSDEProtocol.StartInfo.ErrorDialog = false;
                                if (RegisterMSDEProtocol.Start())
                                {
                                    RegisterMSDEProtocol.WaitForExit();
                                }
                                // Close releases the process handle and Dispose frees the
                                // component, so no process object is left open on this UI thread.
                                RegisterMSDEProtocol.Close();
                                RegisterMSDEProtocol.Dispose();
                            }
                            // Con SQL il server non viene partito automaticamente (va messo 4 in HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\MSSQL$EFISCALI\Start)
                            // se non per MSDE in cui la chiave era < 2
                            if (platformID == PlatformID.Win32Windows)
                            {
                                // simulo un avvio server via setup
                                string strInstallationFolder = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft SQL Server\80\Tools\ClientSetup", "SQLPath", string.Empty);
                                // Only goes ahead when the client tools registry value gives a
                                // folder; the path becomes folder\binn\scm.exe and is used only if
                                // that file exists.
                                if (!string.IsNullOrEmpty(strInstallationFolder))
                                {
                                    strInstallationFolder = System.IO.Path.Combine(strInstallationFolder, @"binn");
                                    strInstallationFolder = System.IO.Path.Combine(strInstallationFolder, "scm.exe");
                                    if (File.Exists(strInstallationFolder))
                                    {
                                        // negli OS dove la mia utenza non è amministrativa non va a buon fine - tanto poi contrino eventualmente passo a "LocalSystem" sul servizio
                                        try
                                        {
                                            // Started without waiting, and any exception is
                                            // swallowed. The result is not checked; the Run entry
                                            // below covers the case where this start does not take
                                            // effect.
                                            System.Diagnostics.Process.Start(strInstallationFolder, @"-Action 1 -Silent 1 -Server " + System.Environment.MachineName + @" -Service MSSQL$EFISCALI -SvcStartType 2");
                                        }
                                        catch { }

                                        // meglio gestirlo comunque nella ruuoine che verrà eseguita all'avvio
                                        try
                                        {
                                            // inserisco un'info nella chiave HLM/SW/Microsoft/Windows/CurrentVersion/Run
                                            string strSecondPart = " -Action 1 -Silent 1 -Server " + System.Environment.MachineName + @" -Service MSSQL$EFISCALI";
                                            // Puts a command line under the machine Run key so the
                                            // same start action runs at each logon. This second
                                            // command carries no -SvcStartType argument.
                                            Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", @"StartMSDEEFISCALI", strInstallationFolder + Program.SPACE + strSecondPart);
                                        }
                                        catch { }
                                    }
                                }
                            }
                            else
                            {
                                // su servizi windows abilito il servizio di SQL Eespress
                                try
                                {
                                    // On NT-based systems the service is started with "net start"
                                    // and waited on. Any failure, including a missing service, is
                                    // swallowed so the wizard can continue.
                                    System.Diagnostics.Process StartSQLExpressService = new System.Diagnostics.Process();
                                    StartSQLExpressService.StartInfo.FileName = "net";
                                    StartSQLExpressService.StartInfo.Arguments = "start MSSQL$EFISCALI";
                                    StartSQLExpressService.StartInfo.ErrorDialog = false;
                                    if (StartSQLExpressService.Start())
                                    {
                                        StartSQLExpressService.WaitForExit();
                                    }
                                    StartSQLExpressService.Close();
                                    StartSQLExpressService.Dispose();
                                }
                                catch { }
                            }
                            // Compare solo una volta questa finestrella
                            try
                            {
                                // The flag is only honoured when it equals "1", so overwriting it
                                // with an empty string turns this whole block off for later
                                // visits.
                                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\ESA Software\\eFiscali", "StartMSDEEFISCALI", string.Empty);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Same hidden state as the other non-qualifying branches below.
                        cmdInstallaMSDE.Visible = false;
                        labInstMSDEInfo.Visible = false;
                    }
                }
                else
                {
                    cmdInstallaMSDE.Visible = false;
                    labInstMSDEInfo.Visible = false;
                }
            }
            else
            {
                cmdInstallaMSDE.Visible = false;
                labInstMSDEInfo.Visible = false;
            }
        }

        /// <summary>
        /// Runs after leaving the system-database page. It refills the session and framework lists,
        /// and, when bPopolaDatabaseESYS is set, connects with the Options credentials to load
        /// licensees.
        /// </summary>
        private void AfterSwitchFromDatabaseSys2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            OleDbConnection conn = new OleDbConnection();
            string strError = string.Empty;
            // This flag is not cleared here, so the session and framework lists are refilled on
            // every pass while it stays set.
            if (this.bPopolaDatabaseESASession)
            {
                this.PopolaDatabaseESASession();
                this.PopolaDatabaseESAFramework();
            }
            if (this.bPopolaDatabaseESYS)
            {
                // The wait cursor covers the connection and queries; every exit from this block
                // sets it back to Default.
                Cursor.Current = Cursors.WaitCursor;
                this.txtDatabaseESESSIONI.Text = GetDBESessioni();
                // On a failed connection the block returns with bPopolaDatabaseESYS still true, so
                // the next pass tries the connection again.
                if (!SqlUtil.ConnectSQLServer(ref conn, Options.Server, Options.User, Options.Password, Options.BWinAut, ref strError))
                {
                    SqlUtil.DisconnectSQLServer(ref conn);
                    System.Windows.Forms.MessageBox.Show(string.Format("Errore durante la connessione al server:\r\n\r\n{0}", strError), Program.MESSAGE_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    Cursor.Current = Cursors.Default;
                    return;
                }
                // Licensees are read only for IntegratoConE integration when the sessions database
                // named by GetDBESessioni exists. Otherwise the combo is emptied so no licensees
                // from an earlier pass stay in it.
                if ((this.tipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE) && SqlUtil.ExistDatabase(conn, GetDBESessioni()))
                {
                    this.PopolaDatabaseESYS(conn, GetDBESessioni());
                }
                else
                {
                    this.cmbLicenziatarioE.Items.Clear();
                }
                // The framework list is filled again now that the licensee data may have changed.
                this.PopolaDatabaseESAFramework();
                SqlUtil.DisconnectSQLServer(ref conn);
                // Cleared only after a successful pass, so returning to this page does not query
                // the server again until something sets the flag.
                this.bPopolaDatabaseESYS = false;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs after leaving the database page. It connects to strCurrentServer rather than
        /// Options.Server, shows the grid columns for the chosen install type, then fills
        /// dgvApplication from existing data or with default rows.
        /// </summary>
        private void AfterSwitchFromDatabase2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            OleDbConnection conn = new OleDbConnection();
            string strError = string.Empty;

            Cursor.Current = Cursors.WaitCursor;
            // On connection failure nothing on the page changes, and bPopolaDatabaseApp keeps its
            // value for the next try.
            if (!SqlUtil.ConnectSQLServer(ref conn, this.strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strError))
            {
                SqlUtil.DisconnectSQLServer(ref conn);
                System.Windows.Forms.MessageBox.Show(string.Format("Errore durante la connessione al server:\r\n\r\n{0}", strError), Program.MESSAGE_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                Cursor.Current = Cursors.Default;
                return;
            }

            // rbTipoInstESIGIP switches the grid to company columns (code, description, database,
            // preload, menu, web service, background, logistics) and hides the application
            // columns. The else branch does the exact reverse.
            if (this.rbTipoInstESIGIP.Checked)
            {
                if (this.checkOrtems.Checked)
                {
                    // Whether the Ortems configuration database needs migrating is worked out now,
                    // while the connection is open, and kept in ortemsMigrationTo740Required for
                    // later steps.
                    ortemsMigrationTo740Required = SqlUtil.MigrateOrtemsTo740(conn, this.strCurrentServer, Program.DefaultDatabaseOrtemsConf, Program.TipoDatabase.eSigipOrtemsConf, Options, this);

                    dgvApplication.Columns["colOrtemsEnv"].Visible = true;
                    dgvApplication.Columns["colOrtemsConf"].Visible = true;
                    dgvApplication.Columns["colOrtemsUsr"].Visible = true;
                }
                else
                {
                    // Without Ortems no migration is flagged, and the three Ortems columns are
                    // hidden.
                    ortemsMigrationTo740Required = false;

                    dgvApplication.Columns["colOrtemsEnv"].Visible = false;
                    dgvApplication.Columns["colOrtemsConf"].Visible = false;
                    dgvApplication.Columns["colOrtemsUsr"].Visible = false;
                }
                dgvApplication.Columns["colCodAzienda"].Visible = true;
                dgvApplication.Columns["colDescAzienda"].Visible = true;
                dgvApplication.Columns["colDBAzienda"].Visible = true;
                dgvApplication.Columns["colCodAppl"].Visible = false;
                dgvApplication.Columns["colDatabaseAppl"].Visible = false;
                dgvApplication.Columns["colDescrAppl"].Visible = false;
                dgvApplication.Columns["colPrecaricaDatiESigip"].Visible = true;
                dgvApplication.Columns["colTipoMenu"].Visible = true;
                dgvApplication.Columns["colWebService"].Visible = true;
                dgvApplication.Columns["colBackground"].Visible = true;
                dgvApplication.Columns["colLogistica"].Visible = true;
                lblServer.Visible = true;
                txtWebServiceServerName.Visible = true;
                btnConfigEWorks.Visible = true;
                btnCompanyCopy.Visible = true;
                btnConfigPowerMES.Visible = true;
            }
            else
            {
                ortemsMigrationTo740Required = false;

                dgvApplication.Columns["colOrtemsEnv"].Visible = false;
                dgvApplication.Columns["colOrtemsConf"].Visible = false;
                dgvApplication.Columns["colOrtemsUsr"].Visible = false;
                dgvApplication.Columns["colCodAzienda"].Visible = false;
                dgvApplication.Columns["colDescAzienda"].Visible = false;
                dgvApplication.Columns["colDBAzienda"].Visible = false;
                dgvApplication.Columns["colCodAppl"].Visible = true;
                dgvApplication.Columns["colDatabaseAppl"].Visible = true;
                dgvApplication.Columns["colDescrAppl"].Visible = true;
                dgvApplication.Columns["colPrecaricaDatiESigip"].Visible = false;
                dgvApplication.Columns["colTipoMenu"].Visible = false;
                dgvApplication.Columns["colWebService"].Visible = false;
                dgvApplication.Columns["colBackground"].Visible = false;
                dgvApplication.Columns["colLogistica"].Visible = false;
                lblServer.Visible = false;
                txtWebServiceServerName.Visible = false;
                btnConfigEWorks.Visible = false;
                btnCompanyCopy.Visible = false;
                btnConfigPowerMES.Visible = false;
            }
            // If the framework database named in cmbESAFramework already exists, rows are loaded
            // from it. Otherwise default rows are built in the else branch.
            if (SqlUtil.ExistDatabase(conn, cmbESAFramework.Text))
            {
                if (this.bPopolaDatabaseApp)
                {
                    if (this.cmbLicenziatarioE.SelectedItem != null)
                    {
                        // The selected licensee's system database replaces currentDBSistema; with
                        // no selection the earlier value is kept and used for the fill below.
                        this.currentDBSistema = (this.cmbLicenziatarioE.SelectedItem as frmMain.ComboItemLicenziatario).DBSistema;
                    }
                    if (this.rbTipoInstESIGIP.Checked)
                    {
                        // rbTipoInstESIGIP fills rows from the companies data; every other install
                        // type fills them from the application list.
                        this.PopolaDatabaseApplicativiFromCompanies(conn, this.cmbESAFramework.Text, this.currentDBSistema, ref strError);
                    }
                    else
                    {
                        this.PopolaDatabaseApplicativi(conn, this.cmbESAFramework.Text, this.currentDBSistema, ref strError);
                        if (this.rbTipoInstEFISCALI.Checked || this.rbTipoInstCom.Checked)
                        {
                            // The return value is not used here, unlike in the default-row branch
                            // below, where a zero result decides whether a row is added.
                            this.ImportaDBEFISCALIVer01();
                        }
                    }
                    // Clearing the flag and recording the framework name stop this fill from
                    // running again on the next visit until the flag is set again.
                    this.bPopolaDatabaseApp = false;
                    this.strPrevDBEsaFramework = this.cmbESAFramework.Text;
                }
            }
            else
            {
                // non esiste l'ESAFramework scelto - lo prendo dal database e faccio i controlli
                if (this.bPopolaDatabaseApp)
                {
                    // Rows from an earlier pass are removed first, so the default rows below are
                    // not added twice.
                    this.dgvApplication.Rows.Clear();

                    if (this.cmbLicenziatarioE.SelectedItem != null)
                    {
                        // The company combo is filled from the selected licensee's system
                        // database; without a selection it is left as it is.
                        this.PopolaComboAziendeE(conn, (this.cmbLicenziatarioE.SelectedItem as frmMain.ComboItemLicenziatario).DBSistema, ref strError);
                    }
                    if (this.rbTipoInstESIGIP.Checked || this.rbTipoInstCom.Checked)
                    {
                        // Adds one default checked row with a Full menu, colExist false, a
                        // read-only database type and ToUpdate preload, and moves the current cell
                        // to colCodAzienda so the user picks the company next.
                        var index = this.dgvApplication.Rows.Add();
                        this.dgvApplication.Rows[index].Cells["colCheck"].Value = true;
                        this.dgvApplication.Rows[index].Cells["colCodAppl"].Value = "eSigip";
                        this.dgvApplication.Rows[index].Cells["colDescrAppl"].Value = "Applicazione eSigip";
                        this.dgvApplication.Rows[index].Cells["colDatabaseAppl"].Value = "eSigip";
                        this.SetDataGridViewComboValue(this.colTipoDB, this.dgvApplication.Rows[index].Cells["colTipoDB"], Program.TipoDatabase.eSigip);
                        this.dgvApplication.Rows[index].Cells["colTipoDB"].ReadOnly = true;
                        this.dgvApplication.Rows[index].Cells["colTipoMenu"].Value = Program.TipoMenu.Full;
                        this.dgvApplication.Rows[index].Cells["colExist"].Value = false;
                        this.dgvApplication.CurrentCell = this.dgvApplication.Rows[index].Cells["colCodAzienda"];
                        if (this.checkOrtems.Checked)
                        {
                            // With Ortems, the three Ortems database cells start from the Program
                            // defaults.
                            this.dgvApplication.Rows[index].Cells["colOrtemsUsr"].Value = Program.DefaultDatabaseOrtemsUsr;
                            this.dgvApplication.Rows[index].Cells["colOrtemsConf"].Value = Program.DefaultDatabaseOrtemsConf;
                            this.dgvApplication.Rows[index].Cells["colOrtemsEnv"].Value = Program.DefaultDatabaseOrtemsEnv;
                        }
                        // ToUpdate is the value SetDataPreloaded tests for, so a default row gets
                        // preloaded data unless the user changes it.
                        this.dgvApplication.Rows[index].Cells["colPrecaricaDatiESigip"].Value = Program.DefaultData.ToUpdate;
                    }
                    if (this.rbTipoInstEFISCALI.Checked || this.rbTipoInstCom.Checked)
                    {
                        // When modifying the existing install is not requested, a single
                        // fixed-name row is added. A licensee other than LICENZIATARIO_BASE gets
                        // "_" plus its code appended; for example, code L01 gives the base name
                        // followed by "_L01".
                        if (this.rbTipoInstEFISCALI.Checked && !Options.ModifyeFiscali3)
                        {
                            int index = this.dgvApplication.Rows.Add();
                            this.dgvApplication.Rows[index].Cells["colCheck"].Value = true;
                            this.dgvApplication.Rows[index].Cells["colCodAppl"].Value = "eFiscali";
                            this.dgvApplication.Rows[index].Cells["colDescrAppl"].Value = "Applicazione eFiscali";
                            string strDBName = "eFiscali_3";
                            frmMain.ComboItemLicenziatario licenziatarioSelezionato = this.cmbLicenziatarioE.SelectedItem as frmMain.ComboItemLicenziatario;
                            if (licenziatarioSelezionato != null && licenziatarioSelezionato.CodLicenziatario.CompareTo("LICENZIATARIO_BASE") != 0)
                            {
                                strDBName = "eFiscali_3" + "_" + licenziatarioSelezionato.CodLicenziatario;
                            }

                            // The cell first gets the database name, then
                            // SetDataGridViewComboValue is called on it with the database type;
                            // the database name cell is locked.
                            this.dgvApplication.Rows[index].Cells["colTipoDB"].Value = strDBName;
                            this.dgvApplication.Rows[index].Cells["colDatabaseAppl"].Value = strDBName;
                            this.dgvApplication.Rows[index].Cells["colDatabaseAppl"].ReadOnly = true;
                            this.SetDataGridViewComboValue(this.colTipoDB, this.dgvApplication.Rows[index].Cells["colTipoDB"], Program.TipoDatabase.eFiscali);
                            this.dgvApplication.Rows[index].Cells["colTipoDB"].ReadOnly = true;
                            this.dgvApplication.Rows[index].Cells["colExist"].Value = false;
                            // Each cell's ColumnIndex is used to hide the whole column, so these
                            // columns disappear for every row, not just this one.
                            this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colWebService"].ColumnIndex].Visible = false;
                            this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colBackground"].ColumnIndex].Visible = false;
                            this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colLogistica"].ColumnIndex].Visible = false;
                            lblServer.Visible = false;
                            txtWebServiceServerName.Visible = false;
                            // Adding new rows is turned off, so this fixed row stays the only one
                            // of its kind.
                            btnNewRow.Enabled = false;
                        }
                        else
                        {
                            // Here a default row is added only when ImportaDBEFISCALIVer01 returns
                            // 0; any other result adds no row.
                            if (this.ImportaDBEFISCALIVer01() == 0)
                            {
                                int index = this.dgvApplication.Rows.Add();
                                this.dgvApplication.Rows[index].Cells["colCheck"].Value = true;
                                this.dgvApplication.Rows[index].Cells["colCodAppl"].Value = "eFiscali";
                                this.dgvApplication.Rows[index].Cells["colDescrAppl"].Value = "Applicazione eFiscali";
                                this.dgvApplication.Rows[index].Cells["colDatabaseAppl"].Value = "eFiscali";
                                this.SetDataGridViewComboValue(this.colTipoDB, this.dgvApplication.Rows[index].Cells["colTipoDB"], Program.TipoDatabase.eFiscali);
                                this.dgvApplication.Rows[index].Cells["colExist"].Value = false;
                                this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colWebService"].ColumnIndex].Visible = false;
                                this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colBackground"].ColumnIndex].Visible = false;
                                this.dgvApplication.Columns[this.dgvApplication.Rows[index].Cells["colLogistica"].ColumnIndex].Visible = false;
                                lblServer.Visible = false;
                                txtWebServiceServerName.Visible = false;
                            }
                        }
                    }
                    // As in the existing-framework branch, the flag is cleared and the framework
                    // name recorded so the defaults are not rebuilt on return.
                    this.bPopolaDatabaseApp = false;
                    this.strPrevDBEsaFramework = this.cmbESAFramework.Text;
                }
            }
            SqlUtil.DisconnectSQLServer(ref conn);
            // Focus goes to btnDelRow and then to the grid, so the grid ends up with focus.
            btnDelRow.Focus();
            dgvApplication.Focus();
            Cursor.Current = Cursors.Default;
            // For the DedicataESIGIPClientOrtems install type this page is skipped, and the wizard
            // moves straight on.
            if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
            {
                wizardSetup.Next();
            }
        }

        /// <summary>
        /// Takes a fraction where 1.0 means complete and shows it as a whole percentage on the main
        /// bar and txtPerc. Calls from other threads are re-posted to the UI thread with
        /// BeginInvoke and return at once.
        /// </summary>
        private void UpdateMainProgressBar(double value)
        {
            if (InvokeRequired)
            {
                // Execute Use Invoke or BeginInvoke
                BeginInvoke(new Action(() => { UpdateMainProgressBar(value); }));

                return;
            }

            // Do Action
            prgBarMain.Maximum = 100;
            // The fraction is scaled and cut to an int; for example 0.756 gives 75. Anything that
            // scales above 100, such as 1.2 giving 120, is capped at 100.
            if (((int)(100F * value)) > 100)
            {
                prgBarMain.Value = 100;
                txtPerc.Text = "100";
            }
            else
            {
                prgBarMain.Value = (int)(100F * value);
                txtPerc.Text = (((int)(100F * value))).ToString();
            }

        }

        /// <summary>
        /// Same threading and scaling as UpdateMainProgressBar, for the secondary bar and without
        /// the text box. Results of zero or below also fill the bar: 0.0 shows 100, while 0.37
        /// shows 37.
        /// </summary>
        private void UpdateProgressBar(double value)
        {
            if (InvokeRequired)
            {
                // Execute Use Invoke or BeginInvoke
                BeginInvoke(new Action(() => { UpdateProgressBar(value); }));

                return;
            }

            // Do Action
            prgBar.Maximum = 100;
            if (((int)(100F * value)) > 100) prgBar.Value = 100;
            if (((int)(100F * value)) <= 0) prgBar.Value = 100;
            if ((((int)(100F * value)) > 0) && (((int)(100F * value)) <= 100)) prgBar.Value = (int)(100F * value);
        }

        /// <summary>
        /// Runs when the progress page is shown. Navigation is locked and the form repainted before
        /// the long work starts, so the user sees the disabled buttons at once.
        /// </summary>
        private void AfterSwitchFromProgress2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            wizardSetup.NextEnabled = false;
            wizardSetup.BackEnabled = false;
            wizardSetup.CancelEnabled = false;
            this.Refresh();

            Cursor.Current = Cursors.WaitCursor;


            // Control values are read here on the UI thread and passed into Do, so the task gets a
            // fixed copy of these choices.
            var comboItemLicenziatario = (cmbLicenziatarioE.SelectedItem as frmMain.ComboItemLicenziatario);
            var dbSession = cmbESASession.Text;
            var dbFramework = cmbESAFramework.Text;
            var tipoInstESIGIP = rbTipoInstESIGIP.Checked;
            var webServiceServerName = txtWebServiceServerName.Text;
            var tipoInstEFISCALI = rbTipoInstEFISCALI.Checked;
            var ortems = checkOrtems.Checked;

            // Do runs on a thread-pool task. The continuation runs after it finishes, whether or
            // not it threw, and only then is navigation restored.
            Task
                .Factory
                .StartNew(() => Do(comboItemLicenziatario, dbSession, dbFramework, tipoInstESIGIP, webServiceServerName, tipoInstEFISCALI, ortems))
                .ContinueWith(t =>
                {
                    // An exception thrown out of Do is logged with its base exception, and
                    // bErroreSQL is set so the result label reports errors.
                    if (t.IsFaulted)
                    {
                        InitErrorLog("Installazione");
                        WriteErrorLog("Errore durante l'installazione:", t.Exception.GetBaseException().ToString());
                        bErroreSQL = true;
                    }
                    // The continuation is not on the UI thread, so all control updates are posted
                    // back with BeginInvoke. Back stays disabled; only Cancel and Next come back.
                    BeginInvoke((Action)(() =>
                    {
                        labEsito.Text = bErroreSQL ? "Installazione completata con errori SQL." : "Installazione completata con successo.";
                        labelProgress.Text = "Installazione terminata.";
                        pageProgress.Title = "Esecuzione terminata";
                        pageProgress.Description = "Installazione terminata. Premere avanti";
                        Cursor.Current = Cursors.Default;
                        wizardSetup.CancelEnabled = true;
                        wizardSetup.NextEnabled = true;
                    }));
                });
        }

        /// <summary>
        /// Does the install: it optionally migrates data for rbTipoInstEFISCALI, creates or updates
        /// the session and framework databases, then walks dgvApplication. For each row it loads
        /// the row into the strCurrent* fields and creates that row's databases when checked,
        /// moving the main progress bar by an equal share per checked row.
        /// </summary>
        private void Do
        (
            frmMain.ComboItemLicenziatario comboItemLicenziatario,
            string dbSession,
            string dbFramework,
            bool tipoInstESIGIP,
            string webServiceServerName,
            bool tipoInstEFISCALI,
            bool ortems
        )
        {
            // Reset here so the result label shows only errors from this run.
            bErroreSQL = false;

            // The licensee's server and database names go into the strCurrent* fields used by
            // every step below; with no licensee, the values from earlier steps are kept.
            if (comboItemLicenziatario != null)
            {
                this.strCurrentCodLicenziatario = comboItemLicenziatario.CodLicenziatario;
                this.strCurrentDesLicenziatario = comboItemLicenziatario.RagSociale;
                this.strCurrentServer = comboItemLicenziatario.Server;
                this.strCurrentDatabaseESESSIONI = comboItemLicenziatario.DBSessioni;
                this.strCurrentDatabaseESYS = comboItemLicenziatario.DBSistema;
            }
            if (this.rbTipoInstEFISCALI.Checked)
            {
                OleDbConnection conn = new OleDbConnection();
                string strErr = string.Empty;
                // The connection is checked against TestDatabase before the session database is
                // looked up.
                if (VerifyServerDatabase(ref conn, "TestDatabase", ref strErr))
                {
                    if (SqlUtil.ExistDatabase(conn, dbSession))
                    {
                        string DatabaseVersion = SqlUtil.GetDatabaseVersion(this.strCurrentServer, dbSession, Program.TipoDatabase.ESASession, this.Options);
                        if
                        (
                            (DatabaseVersion.Length == 11 && String.Compare(DatabaseVersion, "03.02.00.00") <= 0) ||
                            (DatabaseVersion.Length == 7 && String.Compare(DatabaseVersion, "3.2.0.0") <= 0)
                        )
                        {
                            // aggiorno i session e i framework esistenti
                            foreach (DataGridViewRow row in dgvApplication.Rows)
                            {
                                // Every grid row is migrated, checked or not, in both the session
                                // and framework databases, to the target version 03.03.08.00.
                                string databaseAppl = row.Cells["colDatabaseAppl"].Value.ToString();
                                string tipoDB = row.Cells["colTipoDB"].Value.ToString();
                                ModificaDatieFiscali(dbSession, Program.TipoDatabase.ESASession, databaseAppl, tipoDB, "03.03.08.00");
                                ModificaDatieFiscali(dbFramework, Program.TipoDatabase.ESAFramework, databaseAppl, tipoDB, "03.03.08.00");
                            }
                            // cancello le info di aliquote ecc
                            CancellaDatieFiscali();
                        }
                    }
                }
                // aggiorno User e Login di eSYS
                if (SqlUtil.ExistDatabase(conn, Program.DefaultDatabaseeSYS))
                {
                    SqlUtil.CreateUserLogin(conn, Program.DefaultDatabaseeSYS, Program.TipoDatabase.eSYS, this.Options);
                }
                SqlUtil.DisconnectSQLServer(ref conn);
            }
            // For the DedicataESIGIPClientOrtems install type the session and framework databases
            // are not touched, and preloading is skipped in the row loop below.
            bool bUpdateDatabaseCompany = true;
            if (this.rbTipoInstESIGIP.Checked)
            {
                if (this.Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
                {
                    bUpdateDatabaseCompany = false;
                }
            }
            if (bUpdateDatabaseCompany)
            {
                CreaAggiornaDatabase(dbSession, Program.TipoDatabase.ESASession);
                CreaAggiornaDatabase(dbFramework, Program.TipoDatabase.ESAFramework);
            }
            // Checked rows are counted to split the main bar evenly; for example, 4 checked rows
            // give steps of 0.25, so the bar reads 0.75 after the third.
            int nTipoDB = 0;
            foreach (DataGridViewRow row in dgvApplication.Rows)
            {
                if (IsChecked("colCheck", row))
                {
                    nTipoDB++;
                }
            }
            var dSingleStepPerc = 1.0;
            // With no checked rows the step stays 1.0, which the Ortems branch further down uses
            // to fill the bar in one step.
            if (nTipoDB > 0) dSingleStepPerc = 1.0 / nTipoDB;

            UpdateMainProgressBar(0.0);
            var applicationDbIndex = 1;
            foreach (DataGridViewRow row in dgvApplication.Rows)
            {
                // Both setters run for every row, checked or not, so SetDataPreloaded and
                // SetWebServiceInfo below always see this row's values and not the previous row's.
                SetCodAziEInfo(row);
                SetCurrentApplicationDbInfo(row);

                if (IsChecked("colCheck", row))
                {
                    if (tipoInstESIGIP)
                    {
                        // The eWorks and PowerMES settings come from the text boxes, so every row
                        // gets the same values.
                        SetEWorksInfo(row);
                        SetPowerMESInfo(row);
                        SetWebServiceInfo(row, webServiceServerName);
                        if (checkOrtems.Checked)
                        {
                            // This is called again before the Ortems databases are created, after
                            // the company database has been created or updated.
                            SetOrtemsCurrentDbName(row);
                        }
                        else
                        {
                            // Without Ortems the names are emptied so no earlier row's Ortems
                            // databases carry over.
                            this.strCurrentDatabaseOrtemsConf = string.Empty;
                            this.strCurrentDatabaseOrtemsEnv = string.Empty;
                            this.strCurrentDatabaseOrtemsUsr = string.Empty;
                        }

                        // The company database is created or updated only when strDatabaseCompany
                        // holds a name for this row.
                        if (!string.IsNullOrEmpty(this.strDatabaseCompany))
                        {
                            CreaAggiornaDatabase(this.strDatabaseCompany, this.strCurrentTipoDatabaseAppl);
                        }

                        if (checkOrtems.Checked)
                        {
                            SetOrtemsCurrentDbName(row);
                            CreaAggiornaDatabase(this.strCurrentDatabaseOrtemsUsr, Program.TipoDatabase.eSigipOrtemsUsr);
                            CreaAggiornaDatabase(this.strCurrentDatabaseOrtemsConf, Program.TipoDatabase.eSigipOrtemsConf);
                            CreaAggiornaDatabase(this.strCurrentDatabaseOrtemsEnv, Program.TipoDatabase.eSigipOrtemsEnv);
                            // aggiorno il nome dei database Ortems nel database Conf di OrtemsAddOnSQL
                            SqlUtil.SetOrtemsDatabasesName(this.strCurrentServer, Options.User, Options.Password, Options.BWinAut, this.strDatabaseCompany, this.strCurrentDatabaseOrtemsUsr, this.strCurrentDatabaseOrtemsEnv, this.strCurrentDatabaseOrtemsConf);
                        }
                    }
                    else
                    {
                        // For install types other than rbTipoInstESIGIP, the row's own application
                        // database is created or updated, using the type set for the current row.
                        if (!string.IsNullOrEmpty(this.strCurrentDatabaseAppl))
                        {
                            CreaAggiornaDatabase(this.strCurrentDatabaseAppl, this.strCurrentTipoDatabaseAppl);
                        }
                    }

                }
                // This part runs for unchecked rows too: preloading depends only on the cell value
                // and bUpdateDatabaseCompany, and web service details are copied from any row that
                // has them ticked.
                if (tipoInstESIGIP)
                {
                    if (bUpdateDatabaseCompany)
                    {
                        SetDataPreloaded(row);
                    }
                    if (IsChecked("colWebService", row))
                    {
                        SetWebServiceInfo(row, webServiceServerName);
                    }
                }

                // Only checked rows move the bar, so after the last checked row it reaches
                // applicationDbIndex-1 times the step, which is 1.0.
                if (IsChecked("colCheck", row))
                {
                    UpdateMainProgressBar(applicationDbIndex * dSingleStepPerc);
                    applicationDbIndex++;
                }
            }

            if (tipoInstESIGIP)
            {
                if (ortems)
                {
                    OleDbConnection conn = new OleDbConnection();
                    string strErr = string.Empty;
                    if (VerifyServerDatabase(ref conn, "TestDatabase", ref strErr))
                    {
                        // The Ortems add-in is started only on SQL Server major version 11 or
                        // later, for the two dedicated install types, when an Ortems install path
                        // is found and the add-in file exists under PathESigip. Setup waits for it
                        // to exit.
                        if (SqlUtil.GetSQLServerVersionMajor(conn) >= 11)
                        {
                            if (this.Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIP ||
                                this.Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
                            {
                                string strPathOrtems2012 = SqlUtil.GetPathInstallazioneOrtems();
                                if (strPathOrtems2012 != null && strPathOrtems2012.Length > 0)
                                {
                                    // il nuovo Ortems
                                    string strFileConfig2012 = System.IO.Path.Combine(this.Options.PathESigip, "Utility\\OrtemsAddOnSQL2012\\ort-addin.exe");
                                    if (File.Exists(strFileConfig2012))
                                    {
                                        Process p2012 = Process.Start(new ProcessStartInfo { FileName = strFileConfig2012, Arguments = null });
                                        p2012.WaitForExit();
                                    }
                                }
                            }
                        }
                    }
                    // Runs whether or not the server check passed.
                    SqlUtil.DisconnectSQLServer(ref conn);

                    // popolare il file di configurazione
                    PopolaOrtemsIni(this.strCurrentDatabaseESAFramework);
                }
                // With no checked rows, 1 times 1.0 fills the bar completely.
                if (nTipoDB == 0)
                {
                    UpdateMainProgressBar(applicationDbIndex * dSingleStepPerc);
                    applicationDbIndex++;
                }

                // The translator XML is written and the returned path handed to StartProcess,
                // except for the DedicataESIGIPClientOrtems install type.
                if (Options.DefaultTipoInstallazione != SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
                {
                    // scrivere le info del traduttore come mmodificato XML
                    string strTransformPath = writeTrasfXml();
                    StartProcess(strTransformPath);
                }
            }
            else if (tipoInstEFISCALI)
            {
                // Writes the application settings for this install type from the current server
                // and session database names.
                WriteApplicationConfigEFISCALI(this.strCurrentServer, this.strCurrentDatabaseESASession);
            }
        }

        /// <summary>
        /// Preloads data into strDatabaseCompany only when the row's preload cell equals
        /// DefaultData.ToUpdate. It relies on SetCurrentApplicationDbInfo having already set the
        /// company database for this row.
        /// </summary>
        private void SetDataPreloaded(DataGridViewRow row)
        {
            if (Program.DefaultData.ToUpdate.CompareTo(row.Cells["colPrecaricaDatiESigip"].Value) == 0)
            {
                this.PopolaDatabaseDatiPrecaricati(this.strDatabaseCompany, this.strCurrentTipoDatabaseAppl);
            }
        }

        /// <summary>
        /// An empty cell counts as unchecked; otherwise Convert.ToBoolean decides, so true, the
        /// string "True" and non-zero numbers count as checked.
        /// </summary>
        private static bool IsChecked(string columnKey, DataGridViewRow row)
        {
            return row.Cells[columnKey].Value == null ? false : Convert.ToBoolean(row.Cells[columnKey].Value);
        }

        /// <summary>
        /// For a row with colWebService ticked, copies the current session, licensee and company
        /// codes into the web-service fields and sets writeWebServiceInfo, which this method never
        /// clears. The server name falls back to Program.DEFAULT_WEBSERVICE_SERVER whenever it is
        /// empty, even for unticked rows.
        /// </summary>
        private void SetWebServiceInfo(DataGridViewRow row, string webServiceServerName)
        {
            if (IsChecked("colWebService", row))
            {
                if (!writeWebServiceInfo)
                {
                    writeWebServiceInfo = true;
                }
                StrWebServiceServer = webServiceServerName;
                this.strWebServiceESASession = strCurrentDatabaseESASession;
                this.strWebServiceCodLicenziatario = strCurrentCodLicenziatario;
                this.strWebServiceCodAzienda = strCurrentCodCompany;

                this.strWebServiceCodAziendaE = strCurrentCodAziendaE;
            }
            if (string.IsNullOrEmpty(StrWebServiceServer))
            {
                StrWebServiceServer = Program.DEFAULT_WEBSERVICE_SERVER;
            }
        }

        /// <summary>
        /// Finds the company item whose text matches the row's colAziendaE cell and copies its
        /// code, description and database names into the strCurrent* fields. An empty cell clears
        /// the four fields; text with no matching item leaves them unchanged.
        /// </summary>
        private void SetCodAziEInfo(DataGridViewRow row)
        {
            ComboItemAzienda item = null;
            if (row.Cells["colAziendaE"].Value != null)
            {
                // The first item whose ToString equals the cell text is used, so the items must
                // have unique display text.
                foreach (object iter in this.colAziendaE.Items)
                {
                    if (iter.ToString() == row.Cells["colAziendaE"].Value.ToString())
                    {
                        item = (ComboItemAzienda)iter;
                        break;
                    }
                }

                if (item != null)
                {
                    this.strCurrentCodAziendaE = item.CodAzienda;
                    this.strCurrentDesAziendaE = item.DesAzienda;
                    this.strCurrentDesDatabaseE = item.DesDatabase;
                    this.strCurrentDesDatabaseComE = item.DesDatabaseCom;
                }
            }
            else
            {
                strCurrentCodAziendaE = string.Empty;
                strCurrentDesAziendaE = string.Empty;
                strCurrentDesDatabaseE = string.Empty;
                strCurrentDesDatabaseComE = string.Empty;
            }
        }

        /// <summary>
        /// Copies the eWorks server, database and login text boxes into the fields used later in
        /// the install; the row argument does not change the result.
        /// </summary>
        private void SetEWorksInfo(DataGridViewRow row)
        {
            strServerEWorks = this.txtServerEWorks.Text;
            strDatabaseEWorks = this.txtDatabaseEWorks.Text;
            strUserDatabaseEWorks = this.txtUserNameEWorks.Text;
            strPasswordDatabaseEWorks = this.txtUserPswEWorks.Text;
        }

        /// <summary>
        /// Same as SetEWorksInfo, for the PowerMES text boxes.
        /// </summary>
        private void SetPowerMESInfo(DataGridViewRow row)
        {
            strServerPowerMES = this.txtServerPowerMES.Text;
            strDatabasePowerMES = this.txtDatabasePowerMES.Text;
            strUserDatabasePowerMES = this.txtUserNamePowerMES.Text;
            strPasswordDatabasePowerMES = this.txtUserPswPowerMES.Text;
        }

    }

}
