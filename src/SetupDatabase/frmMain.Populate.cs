/*
 * Fills the setup wizard's grids and combo lists from database metadata and configuration files,
 * and copies a selected grid row back into form fields. PopolaDatabaseESYS lists licensees from
 * the sessions database, connecting to each listed server in turn. PopolaComboAziendeE loads
 * companies from a system database into the colAziendaE combo column. PopolaDatabaseApplicativi
 * and PopolaDatabaseApplicativiFromCompanies then fill dgvApplication from the framework tables;
 * each calls PopolaComboAziendeE first, so the company combo already holds the items that
 * ECompanyCodeLink values are matched against. The rbTipoInst* radio buttons decide which
 * application types appear. PopolaComboAziendeE and PopolaDatabaseApplicativiFromCompanies save
 * the shared connection's database and switch back to it in finally. SetCurrentApplicationDbInfo
 * and SetOrtemsCurrentDbName read a filled row back into the strCurrent* fields.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using EsaWizard.Controls;
using System.Text;
using Microsoft.Win32;
using System.Collections.Generic;

namespace SetupDatabase
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Imposta le variabili con nome database/server/application
		/// </summary>
		/// <param name="row"> Riga con le informazioni.</param>
		void SetCurrentApplicationDbInfo(DataGridViewRow row)
		{
			// All eight string fields are cleared first, so a cell that is null on this row leaves
			// an empty string rather than the value from a previously selected row.
			this.strCurrentCodAppl = string.Empty;
			this.strCurrentDescrAppl = string.Empty;
			this.strCurrentDatabaseAppl = string.Empty;
			this.strCurrentTipoDatabaseAppl = string.Empty;
			this.strESigipMenu = string.Empty;
			this.strCurrentCodCompany = string.Empty;
			this.strCurrentDescrCompany = string.Empty;
			this.strDatabaseCompany = string.Empty;
			if (row.Cells["colCodAppl"].Value != null)
				this.strCurrentCodAppl = row.Cells["colCodAppl"].Value.ToString();
			if (row.Cells["colDescrAppl"].Value != null)
				this.strCurrentDescrAppl = row.Cells["colDescrAppl"].Value.ToString();
			if (row.Cells["colDatabaseAppl"].Value != null)
				this.strCurrentDatabaseAppl = row.Cells["colDatabaseAppl"].Value.ToString();
			if (row.Cells["colTipoDB"].Value != null)
				this.strCurrentTipoDatabaseAppl = row.Cells["colTipoDB"].Value.ToString();
			if (row.Cells["colCodAzienda"].Value != null)
				this.strCurrentCodCompany = row.Cells["colCodAzienda"].Value.ToString();
			if (row.Cells["colDescAzienda"].Value != null)
				this.strCurrentDescrCompany = row.Cells["colDescAzienda"].Value.ToString();
			if (row.Cells["colDBAzienda"].Value != null)
				this.strDatabaseCompany = row.Cells["colDBAzienda"].Value.ToString();
			// The cell must hold a string or null, because the direct cast throws for any other
			// type. A value equal to Program.TipoMenu.Ready gives READY. Any other value gives
			// FULL, and so does null, which is what PopolaDatabaseApplicativi leaves in this cell.
			string appMenu = (string)row.Cells["colTipoMenu"].Value;
			if (appMenu != null)
			{
				if (appMenu.CompareTo(Program.TipoMenu.Ready) == 0)
					this.strESigipMenu = "READY";
				else
					this.strESigipMenu = "FULL";
			}
			else
				this.strESigipMenu = "FULL";
			// The three check columns are cast straight to bool, so a non-null cell must hold a
			// bool; an unset cell counts as false.
			if (row.Cells["colWebService"].Value != null)
				this.chkServerJob = (bool)row.Cells["colWebService"].Value;
			else
				this.chkServerJob = false;
			if (row.Cells["colBackground"].Value != null)
				this.chkBackGround = (bool)row.Cells["colBackground"].Value;
			else
				this.chkBackGround = false;
			if (row.Cells["colLogistica"].Value != null)
				this.chkLogistica = (bool)row.Cells["colLogistica"].Value;
			else
				this.chkLogistica = false;
		}


		/// <summary> Imposta le variabili con nome database Ortems </summary>
		/// <param name="row"> Riga con le informazioni.</param>
		void SetOrtemsCurrentDbName(DataGridViewRow row)
		{
			// Cleared first so that a null cell leaves an empty name instead of one kept from an
			// earlier row.
			this.strCurrentDatabaseOrtemsConf = string.Empty;
			this.strCurrentDatabaseOrtemsEnv = string.Empty;
			this.strCurrentDatabaseOrtemsUsr = string.Empty;
			if (row.Cells["colOrtemsConf"].Value != null)
				this.strCurrentDatabaseOrtemsConf = row.Cells["colOrtemsConf"].Value.ToString();
			if (row.Cells["colOrtemsEnv"].Value != null)
				this.strCurrentDatabaseOrtemsEnv = row.Cells["colOrtemsEnv"].Value.ToString();
			if (row.Cells["colOrtemsUsr"].Value != null)
				this.strCurrentDatabaseOrtemsUsr = row.Cells["colOrtemsUsr"].Value.ToString();
		}


		/// <summary>
		/// Ultimi passaggi finita la procedura di set-up.
		/// </summary>
		/// <param name="e">EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs.</param>
		private void AfterSwitchFromFinish2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
		{
			OleDbConnection con = new OleDbConnection();

			// bErroreSQL is the only condition checked; when it is set the user is warned and the
			// file at strPathLog is opened through the shell.
			if (bErroreSQL)
			{
				MessageBox.Show("Setup database terminato con errori, premere OK per aprire il log.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				try
				{
					Process.Start(strPathLog);
				}
				catch (Exception eX)
				{
					// If the shell cannot open the log, the path and the error text are shown so
					// the user can find the file by hand.
					MessageBox.Show("Errore aprendo il percorso: " + strPathLog + "\r\n\r\n" + eX.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

        void OrtemsClientInstallation()
        {
            // Only the dedicated client install type changes the welcome page and pre-checks
            // checkOrtems, which the grid fill later uses to show and default the colOrtems*
            // columns.
            if (this.Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
            {
                this.pageWelcome.Title = "Recupero configurazione database per Ortems ";
                this.pageWelcome.Description = string.Empty;
                this.checkOrtems.Checked = true;
            }
        }

        private void PopolaDatabaseESYS(OleDbConnection con, string strDatabaseESESSIONI)
		{
			// Popola Databases

			OleDbCommand com = new OleDbCommand();
			OleDbDataReader data = null;
			OleDbConnection conLic = new OleDbConnection();
			string strErrMsg = string.Empty;

			try
			{
				// The flag stays set for the whole fill and is cleared in finally, so an exception
				// cannot leave it raised.
				bPopolamentoCmbLicenziatarioEInCorso = true;
				// The LICENZIATARIO_BASE row sorts first and the rest follow by nome_dbsistema;
				// this is also the order of the combo items.
				string strSql = "select * from TS_LICENZIATARI order by case when cod_licenziatario = 'LICENZIATARIO_BASE' then 0 else 1 end, nome_dbsistema";
				con = SqlUtil.ChangeDatabase(con, strDatabaseESESSIONI);
				com.Connection = con;
				com.CommandTimeout = 0;
				com.CommandText = strSql;
				data = com.ExecuteReader();

				// Items are cleared once, before the loop, so each call rebuilds the list from
				// scratch.
				cmbLicenziatarioE.Items.Clear();

				if (data.HasRows)
					while (data.Read())
					{
						string strCurrentServer = data["nome_server"].ToString();
						string strCurrentDatabaseESYS = data["nome_dbsistema"].ToString();

						// Each licensee row names its own server, so a second connection, conLic,
						// is opened per row with the options' credentials. A row whose server
						// refuses the connection, or which lacks the system database, is skipped
						// without a message.
						if (SqlUtil.ConnectSQLServer(ref conLic, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strErrMsg))
						{
							bool bExistESYSDB = SqlUtil.ExistDatabase(conLic, strCurrentDatabaseESYS);

							if (bExistESYSDB)
							{
								string strDBVersion = SqlUtil.GetDatabaseVersion(strCurrentServer, strCurrentDatabaseESYS, Program.TipoDatabase.eSYS, Options);

								// An empty version is shown as a question mark. For example, a row
								// with server SRV1 and system database ESYS is shown as its code
								// followed by (Server: SRV1 Sistema: ESYS Ver: ?).
								if (strDBVersion.Length == 0)
									strDBVersion = "?";

								// popola combo licenziatario
								ComboItemLicenziatario comboItem = new ComboItemLicenziatario(
									data["cod_licenziatario"] + " (Server: " + strCurrentServer + " Sistema: " + strCurrentDatabaseESYS + " Ver: " + strDBVersion + ")"
								);
								comboItem.CodLicenziatario = data["cod_licenziatario"].ToString();
								comboItem.DBSessioni = GetDBESessioni();
								comboItem.DBSistema = strCurrentDatabaseESYS;
								comboItem.Server = strCurrentServer;
								comboItem.RagSociale = data["ragione_sociale"].ToString();
								int iPos = cmbLicenziatarioE.Items.Add(comboItem);
								// The item whose system database equals strPrevDBSys is
								// reselected; if several match, the last one added wins.
								if (strPrevDBSys == strCurrentDatabaseESYS)
									cmbLicenziatarioE.SelectedIndex = iPos;
							}
						}
						// conLic is closed after every row, whether or not the connection
						// succeeded, so the next row reconnects to its own server.
						SqlUtil.DisconnectSQLServer(ref conLic);
					}

				// Without a match on the previous system database, the first item is selected,
				// which is the LICENZIATARIO_BASE one when it was added. An empty combo is left
				// with no selection.
				if (cmbLicenziatarioE.SelectedIndex < 0 && cmbLicenziatarioE.Items.Count > 0)
					cmbLicenziatarioE.SelectedIndex = 0;
			}
			catch (Exception err)
			{
				// Errors are only shown: the combo keeps the items added before the failure, and
				// callers receive no status.
				MessageBox.Show(err.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				if (data != null)
				{
					data.Close();
					data.Dispose();
				}
				com.Dispose();
				// Closed again here to cover an exception thrown between the connect and the
				// disconnect inside the loop.
				SqlUtil.DisconnectSQLServer(ref conLic);
				bPopolamentoCmbLicenziatarioEInCorso = false;
			}
		}

		private bool PopolaComboAziendeE(OleDbConnection con, string strDatabaseESYS, ref string strErrMsg)
		{
			OleDbCommand com = new OleDbCommand();
			OleDbDataReader data = null;
			// The connection's current database is saved so that finally can switch back after the
			// query moves it to the system database.
			string tmpDatabase = con.Database;

			try
			{
				// Company codes starting with demo are sorted after all the others, and within
				// each group by code.
				string strSql = "select * from TS_AZIENDE order by case when left(cod_azienda, 4) = 'demo' then 1 else 0 end, cod_azienda";
				con = SqlUtil.ChangeDatabase(con, strDatabaseESYS);
				com.Connection = con;
				com.CommandTimeout = 0;
				com.CommandText = strSql;
				data = com.ExecuteReader();

				if (data.HasRows)
				{
					while (data.Read())
					{

						string DesDatabase = data["des_database"].ToString();
						string DesAzienda = data["des_azienda"].ToString();

						// A company is listed only when its des_database exists on the server
						// reached through con.
						if (SqlUtil.ExistDatabase(con, DesDatabase))
						{
							// The display text joins code and description with a dash; for
							// example, code 01 with description Main gives 01 - Main.
							ComboItemAzienda comboItem = new ComboItemAzienda(string.Format("{0} - {1}", data["cod_azienda"], DesAzienda));
							comboItem.CodAzienda = data["cod_azienda"].ToString();
							comboItem.DesAzienda = DesAzienda;
							comboItem.DesDatabase = DesDatabase;
							comboItem.DesDatabaseCom = data["des_database_com"].ToString();
							// When rows exist, items are appended to colAziendaE without clearing
							// it first. Only an empty result clears the list and leaves a single
							// empty entry.
							colAziendaE.Items.Add(comboItem);
						}
					}
				}
				else
				{
					colAziendaE.Items.Clear();
					colAziendaE.Items.Add(string.Empty);
				}
				// Returns true even when no company passes the existence check.
				return true;
			}
			catch (Exception err)
			{
				// The error is both shown in a message box and returned through strErrMsg, and the
				// method returns false.
				MessageBox.Show(err.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				strErrMsg = err.Message;
				return false;
			}
			finally
			{
				if (data != null)
				{
					data.Close();
					data.Dispose();
				}
				com.Dispose();
				// Runs on success and on failure alike, switching the connection back to the
				// database saved on entry.
				con = SqlUtil.ChangeDatabase(con, tmpDatabase);
			}
		}

		private bool PopolaDatabaseApplicativi(OleDbConnection con, string strDatabaseESAFramework, string strDatabaseESYS, ref string strErrMsg)
		{
			// Popola Databases

			OleDbCommand com = new OleDbCommand();
			OleDbDataReader data = null;
			string strCodAppl, strDescrAppl, strDBName, strApplType, strSql;
			string strDBVersion = string.Empty;
			string ECompanyCodeLink = string.Empty;
			bool bExclude = false;

			// The grid is emptied before anything else, so a failure below leaves it empty or
			// partly filled.
			dgvApplication.Rows.Clear();

			// Non funziona se modifico a step successivo, lo popolo prima: preche'?
			if (strDatabaseESYS.Length > 0)
				PopolaComboAziendeE(con, strDatabaseESYS, ref strErrMsg);

			try
			{
				// Applications are read in Code order, and the grid rows follow that order.
				strSql = "select * from FW_Applications order by Code";
				con = SqlUtil.ChangeDatabase(con, strDatabaseESAFramework);
				com.Connection = con;
				com.CommandTimeout = 0;
				com.CommandText = strSql;
				data = com.ExecuteReader();


				int iPos = 0;
				if (data.HasRows)
					while (data.Read())
					{
						// rbTipoInstCom admits both eSigip and eFiscali applications, while ESIGIP
						// and EFISCALI each admit only their own type. Any other ApplicationType
						// is skipped in every mode.
						if ((rbTipoInstESIGIP.Checked || rbTipoInstCom.Checked) && data["ApplicationType"].ToString() == Program.TipoDatabase.eSigip)
							bExclude = false;
						else if ((rbTipoInstEFISCALI.Checked || rbTipoInstCom.Checked) && data["ApplicationType"].ToString() == Program.TipoDatabase.eFiscali)
							bExclude = false;
						else
							bExclude = true;

						if (bExclude == false)
						{
							iPos = dgvApplication.Rows.Add();
							strCodAppl = data["Code"].ToString();
							strDescrAppl = data["Description"].ToString();
							strDBName = data["DBName"].ToString();
							strApplType = data["ApplicationType"].ToString();
							ECompanyCodeLink = data["ECompanyCodeLink"].ToString();
							// The version is read only if the application database exists, using
							// the form's strCurrentServer. In ESIGIP mode, the colOrtems* names
							// are also read from that database into the strCurrentDatabaseOrtems*
							// fields by ref.
							if (SqlUtil.ExistDatabase(con, strDBName))
							{
								strDBVersion = SqlUtil.GetDatabaseVersion(strCurrentServer, strDBName, strApplType, Options);
								if (rbTipoInstESIGIP.Checked) SqlUtil.GetOrtemsDatabasesName(con, strDBName, Options, ref strCurrentDatabaseOrtemsUsr, ref strCurrentDatabaseOrtemsEnv, ref strCurrentDatabaseOrtemsConf);
							}
							else
								strDBVersion = string.Empty;

							// colCheck is ticked only when a version string was found, so a
							// missing database or an empty version leaves the row unchecked.
							dgvApplication.Rows[iPos].Cells["colCheck"].Value = (strDBVersion != string.Empty);
							dgvApplication.Rows[iPos].Cells["colCodAppl"].Value = strCodAppl;
							dgvApplication.Rows[iPos].Cells["colDescrAppl"].Value = strDescrAppl;
							dgvApplication.Rows[iPos].Cells["colDatabaseAppl"].Value = strDBName;
							SetDataGridViewComboValue(colTipoDB, dgvApplication.Rows[iPos].Cells["colTipoDB"], strApplType);
							dgvApplication.Rows[iPos].Cells["colExist"].Value = true;
							dgvApplication.Rows[iPos].Cells["colVersion"].Value = strDBVersion;
							if (rbTipoInstESIGIP.Checked)
							{
								if (checkOrtems.Checked)
								{
									// colExistOrtems is true only when all three names are
									// non-null.
									dgvApplication.Rows[iPos].Cells["colExistOrtems"].Value = (strCurrentDatabaseOrtemsEnv != null && strCurrentDatabaseOrtemsConf != null && strCurrentDatabaseOrtemsUsr != null);
									dgvApplication.Rows[iPos].Cells["colOrtemsEnv"].Value = strCurrentDatabaseOrtemsEnv;
									dgvApplication.Rows[iPos].Cells["colOrtemsConf"].Value = strCurrentDatabaseOrtemsConf;
									dgvApplication.Rows[iPos].Cells["colOrtemsUsr"].Value = strCurrentDatabaseOrtemsUsr;
								}
								else
								{
									// Hiding is done row by row here, but Visible applies to the
									// whole column.
									dgvApplication.Columns["colOrtemsEnv"].Visible = false;
									dgvApplication.Columns["colOrtemsConf"].Visible = false;
									dgvApplication.Columns["colOrtemsUsr"].Visible = false;
								}
								// colTipoMenu is left null, which SetCurrentApplicationDbInfo
								// later reads as FULL.
								dgvApplication.Rows[iPos].Cells["colTipoMenu"].Value = null;
								// BeginEdit(true) puts the grid's current cell into edit mode with
								// its content selected.
								dgvApplication.BeginEdit(true);
							}
							else
							{
								dgvApplication.Columns["colOrtemsEnv"].Visible = false;
								dgvApplication.Columns["colOrtemsConf"].Visible = false;
								dgvApplication.Columns["colOrtemsUsr"].Visible = false;
							}
							// A linked company code preselects the matching colAziendaE item,
							// which can only be found if PopolaComboAziendeE loaded it above.
							if (ECompanyCodeLink.Length > 0)
								SetDataGridViewComboAziendaEValue(dgvApplication.Rows[iPos].Cells["colAziendaE"], ECompanyCodeLink);
						}
					}
				// Returns true whenever the query ran, even when it returned no rows.
				return true;
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				strErrMsg = err.Message;
				return false;
			}
			finally
			{
				if (data != null)
				{
					data.Close();
					data.Dispose();
				}
				com.Dispose();
			}
		}

		private bool PopolaDatabaseApplicativiFromCompanies(OleDbConnection con, string strDatabaseESAFramework, string strDatabaseESYS, ref string strErrMsg)
		{
			// Popola Databases

			OleDbCommand com = new OleDbCommand();
			OleDbDataReader data = null;
			string currentVersion = string.Empty, databaseType = string.Empty;

			dgvApplication.Rows.Clear();

			// Settings from the eSigip, web and batch service config files are read once, before
			// the loop, and applied to every row. The ERP service manager file is opened once for
			// the colLogistica lookups.
			var webService = GetEsigipConfigInfo(GetESigipFileConfig(), GetWebFileConfig(), GetBatchServiceFileConfig());
			var erpDocument = new ErpDocument(GetErpServiceManagerFile());

			// Non funziona se modifico a step successivo, lo popolo prima: preche'?
			if (strDatabaseESYS.Length > 0)
				PopolaComboAziendeE(con, strDatabaseESYS, ref strErrMsg);

			// Saved so that finally can return con to the database it had on entry.
			string backupDbName = con.Database;

			try
			{

				// Called on the framework database before the join is read, and inside the try, so
				// a failure here is reported like a query error.
				MigrateDataFromApplicationsToCompanies(con, strDatabaseESAFramework);



				StringBuilder sb = new StringBuilder();

				// The join returns one row per application-company link, limited to companies with
				// a DBName and ordered by company code. For example, an application linked to
				// three companies produces three grid rows.
				sb.Append(" select FW_ApplicationsCompanies.ApplicationCode AS ApplicationCode");
				sb.Append(" , FW_ApplicationsCompanies.CompanyCode AS CompanyCode");
				sb.Append(" , FW_Companies.Description AS CompanyDescription");
				sb.Append(" , FW_Companies.DBName AS CompanyDBName");
				sb.Append(" , FW_Companies.ECompanyCodeLink AS ECompanyCodeLink");

				sb.Append(" , FW_Applications.ApplicationType AS ApplicationType");
				sb.Append(" , FW_Applications.Description AS ApplicationDescription");
				sb.Append(" , FW_Applications.DBName AS ApplicationDBName");

				sb.Append(" from FW_ApplicationsCompanies ");
				sb.Append(" INNER JOIN FW_Applications ON FW_ApplicationsCompanies.ApplicationCode = FW_Applications.Code ");
				sb.Append(" INNER JOIN FW_Companies ON FW_ApplicationsCompanies.CompanyCode = FW_Companies.Code ");
				sb.Append(" where FW_Companies.DBName is not null ");

				sb.Append(" order by FW_Companies.Code");

				con = SqlUtil.ChangeDatabase(con, strDatabaseESAFramework);
				com.Connection = con;
				com.CommandTimeout = 0;
				com.CommandText = sb.ToString();
				data = com.ExecuteReader();


				int iPos = 0;
				if (data.HasRows)
				{
					// Cells in these four columns remain editable even on rows that are locked
					// further down.
					var readOnlyColumns = new List<int>
					{
						dgvApplication.Columns["colWebService"].Index,     //colWebService
						dgvApplication.Columns["colBackground"].Index,     //colBackground
                        dgvApplication.Columns["colLogistica"].Index,      //colLogistica
                        dgvApplication.Columns["colPrecaricaDatiESigip"].Index
					};

					while (data.Read())
					{
						var applicationType = data["ApplicationType"].ToString();
						// Same filter as in PopolaDatabaseApplicativi: the combined install type
						// admits both eSigip and eFiscali, and each single type admits only its
						// own.
						bool verifyApp = ((rbTipoInstESIGIP.Checked || rbTipoInstCom.Checked) && applicationType == Program.TipoDatabase.eSigip) ||
										((rbTipoInstEFISCALI.Checked || rbTipoInstCom.Checked) && applicationType == Program.TipoDatabase.eFiscali);
						if (verifyApp)
						{
							iPos = dgvApplication.Rows.Add();
							var currentRow = dgvApplication.Rows[iPos];

							string strCodCompany = data["CompanyCode"].ToString();
							string strDescCompany = data["CompanyDescription"].ToString();
							string strDbCompany = data["CompanyDBName"].ToString();
							string strCodAppl = data["ApplicationCode"].ToString();
							string strDescrAppl = data["ApplicationDescription"].ToString();
							string strDBName = data["ApplicationDBName"].ToString();
							// databaseType ends up holding the type of the last accepted row; it
							// is used after the loop to find the update scripts.
							databaseType = applicationType;

							string ECompanyCodeLink = data["ECompanyCodeLink"].ToString();
							// The version and the colOrtems* names come from the company database,
							// not from the application's DBName.
							if (SqlUtil.ExistDatabase(con, strDbCompany))
							{
								currentVersion = SqlUtil.GetDatabaseVersion(strCurrentServer, strDbCompany, databaseType, Options);
								if (rbTipoInstESIGIP.Checked) SqlUtil.GetOrtemsDatabasesName(con, strDbCompany, Options, ref strCurrentDatabaseOrtemsUsr, ref strCurrentDatabaseOrtemsEnv, ref strCurrentDatabaseOrtemsConf);
							}
							else
							{
								currentVersion = string.Empty;
								// Reset to null so that a missing company database gives
								// colExistOrtems false instead of names left over from the
								// previous row.
								strCurrentDatabaseOrtemsUsr = strCurrentDatabaseOrtemsEnv = strCurrentDatabaseOrtemsConf = null;
							}

							currentRow.Cells["colTipoDB"].Value = applicationType;
							currentRow.Cells["colCodAzienda"].Value = strCodCompany;
							currentRow.Cells["colDescAzienda"].Value = strDescCompany;
							currentRow.Cells["colDBAzienda"].Value = strDbCompany;
							// For example, version 5.1 with a last update directory named 5.2
							// gives true, a version equal to the newest directory gives false, and
							// no version at all gives true.
							currentRow.Cells["colCheck"].Value = ManageVersionToUpgrade(currentVersion, databaseType);
							currentRow.Cells["colCodAppl"].Value = strCodAppl;
							currentRow.Cells["colDescrAppl"].Value = strDescrAppl;
							currentRow.Cells["colDatabaseAppl"].Value = strDBName;

							SetDataGridViewComboValue(colTipoDB, currentRow.Cells["colTipoDB"], databaseType);
							currentRow.Cells["colExist"].Value = true;
							currentRow.Cells["colVersion"].Value = currentVersion;


							if (rbTipoInstESIGIP.Checked)
							{
								// colLogistica is set to true when the ERP file has an entry for
								// the company, and is left unset otherwise.
								if (erpDocument.Get(strCodCompany))
									currentRow.Cells["colLogistica"].Value = true;

								var verifyOrtems = strCurrentDatabaseOrtemsEnv != null && strCurrentDatabaseOrtemsConf != null && strCurrentDatabaseOrtemsUsr != null;
								currentRow.Cells["colExistOrtems"].Value = verifyOrtems;

								if (verifyOrtems)
								{
									currentRow.Cells["colOrtemsEnv"].Value = strCurrentDatabaseOrtemsEnv;
									currentRow.Cells["colOrtemsConf"].Value = strCurrentDatabaseOrtemsConf;
									currentRow.Cells["colOrtemsUsr"].Value = strCurrentDatabaseOrtemsUsr;
								}
								else if (rbTipoInstESIGIP.Enabled && checkOrtems.Checked && currentRow.Cells["colOrtemsEnv"].Value == null)
								{
									// Reached when the names are missing but checkOrtems is on:
									// the row is forced into the upgrade and given the Program
									// default names. The null test on colOrtemsEnv keeps any value
									// already in the cell.
									currentRow.Cells["colCheck"].Value = true;
									currentRow.Cells["colOrtemsConf"].Value = ManageOrtemsDefaultDatabase(OrtemsDBType.CONF, Program.DefaultDatabaseOrtemsConf);
									currentRow.Cells["colOrtemsUsr"].Value = ManageOrtemsDefaultDatabase(OrtemsDBType.DBUSR, Program.DefaultDatabaseOrtemsUsr);
									currentRow.Cells["colOrtemsEnv"].Value = ManageOrtemsDefaultDatabase(OrtemsDBType.ENV, Program.DefaultDatabaseOrtemsEnv);
								}

								// Only the row whose company equals the configured web-service
								// company gets colWebService true, and every other row gets false.
								// All of this is skipped when no server name was read.
								if (string.IsNullOrEmpty(webService.WebServiceServerName) == false)
								{
									var value = string.IsNullOrEmpty(webService.WebServiceCompanyName) == false && strCodCompany == webService.WebServiceCompanyName;
									currentRow.Cells["colWebService"].Value = value;
									this.txtWebServiceServerName.Text = webService.WebServiceServerName;
								}
								

								// The same rule applies to background processing: only the company
								// named by LoginAzienda in the batch service config is ticked.
								if (string.IsNullOrEmpty(webService.AziBackgroundCompanyName) == false)
								{
									var value = string.IsNullOrEmpty(webService.AziBackgroundCompanyName) == false && strCodCompany == webService.AziBackgroundCompanyName;
									currentRow.Cells["colBackground"].Value = value;
								}

								// The text boxes are filled only when both server and database are
								// configured; the user name and the decoded password, which may be
								// empty, are filled along with them.
								if (string.IsNullOrEmpty(webService.PdmDBName) == false && string.IsNullOrEmpty(webService.PdmDBServer) == false)
								{
									this.txtServerEWorks.Text = webService.PdmDBServer;
									this.txtDatabaseEWorks.Text = webService.PdmDBName;
									this.txtUserNameEWorks.Text = webService.PdmDBUserName;
									this.txtUserPswEWorks.Text = webService.PdmDBUserPassword;
								}

								if (string.IsNullOrEmpty(webService.PowerMESDBName) == false && string.IsNullOrEmpty(webService.PowerMESDBServer) == false)
								{
									this.txtServerPowerMES.Text = webService.PowerMESDBServer;
									this.txtDatabasePowerMES.Text = webService.PowerMESDBName;
									this.txtUserNamePowerMES.Text = webService.PowerMESDBUserName;
									this.txtUserPswPowerMES.Text = webService.PowerMESDBUserPassword;
								}

								// Records whether the base data is already present in the company
								// database, reached through strCurrentServer.
								if (VerifyBaseESigipDataAlreadyPopulated(strCurrentServer, strDbCompany, ref strErrMsg))
								{
									currentRow.Cells["colPrecaricaDatiESigip"].Value = Program.DefaultData.Done;
								}
								else
								{
									currentRow.Cells["colPrecaricaDatiESigip"].Value = Program.DefaultData.None;
								}


								dgvApplication.BeginEdit(true);
							}
							else
							{
								dgvApplication.Columns["colOrtemsEnv"].Visible = false;
								dgvApplication.Columns["colOrtemsConf"].Visible = false;
								dgvApplication.Columns["colOrtemsUsr"].Visible = false;
							}

							if (ECompanyCodeLink.Length > 0)
								SetDataGridViewComboAziendaEValue(currentRow.Cells["colAziendaE"], ECompanyCodeLink);

							// The row is first reset to editable, and only then locked cell by
							// cell if it needs no upgrade.
							currentRow.ReadOnly = false;
							// An unticked row gets a ButtonFace background and read-only cells,
							// except in the columns listed in readOnlyColumns.
							if (dgvApplication.Rows.Count > iPos && IsChecked("colCheck", currentRow) == false)
							{
								DataGridViewCellStyle readOnlyStyle = new DataGridViewCellStyle();
								readOnlyStyle.BackColor = SystemColors.ButtonFace;

								foreach (DataGridViewCell cell in currentRow.Cells)
								{
									if (readOnlyColumns.Contains(cell.ColumnIndex))
										continue;
									cell.Style = readOnlyStyle; cell.ReadOnly = true;
								}
							}
						}
					}


					// After all rows are read, the last update script directory for databaseType
					// supplies the target version shown on the page.
					var lastPathScript = SqlUtil.GetScriptDirectories(Options.PathScript, databaseType, "Update", string.Empty, false);
					if (lastPathScript != null && lastPathScript.Length > 0)
					{
						var IsMessageShow = pageDatabaseApp.Description.Contains("Aggiornamento alla versione");
						// The text after "Update" and one separator is taken, so a path ending in
						// Update\5.2 yields 5.2. The Contains check keeps repeated fills from
						// appending it twice.
						var path = lastPathScript[lastPathScript.Length - 1];
						if (IsMessageShow == false)
							pageDatabaseApp.Description += ". Aggiornamento alla versione: " + path.Substring((path.LastIndexOf("Update") + 7));
					}
				}
				return true;
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				strErrMsg = err.Message;
				return false;
			}
			finally
			{
				if (data != null)
				{
					data.Close();
					data.Dispose();
				}
				com.Dispose();
				// Runs on both success and failure, so con always returns to backupDbName.
				con = SqlUtil.ChangeDatabase(con, backupDbName);
			}
		}

		private WebServiceInfo GetEsigipConfigInfo(string strAppConfigFile, string strWebConfigFile, string strServiceBatchConfigfile)
		{
			// With no app config path, every field keeps its default value.
			WebServiceInfo servicesInfo = new WebServiceInfo();
			if (strAppConfigFile != null)
			{

				try
				{
					// Files are read in the order app, batch service, web. Any exception is
					// swallowed, so fields read before the failure keep their values and the rest
					// stay at their defaults.
					var cnfDoc = new ConfigDocument(strAppConfigFile);
					servicesInfo.WebServiceServerName = cnfDoc.Get("BackgroundSettings.Server");
					servicesInfo.PdmDBServer = cnfDoc.Get("Pdm.DBServer");
					servicesInfo.PdmDBName = cnfDoc.Get("Pdm.DBName");
					servicesInfo.PdmDBUserName = cnfDoc.Get("Pdm.DBUserName");
					// The stored password is passed to LoginSettings.DecodePassword together with
					// its user name.
					servicesInfo.PdmDBUserPassword = EsaSoftware.Framework.Configuration.LoginSettings.DecodePassword(cnfDoc.Get("Pdm.DBUserPassword"), servicesInfo.PdmDBUserName);

					servicesInfo.PowerMESDBServer = cnfDoc.Get("PowerMES.DBServer");
					servicesInfo.PowerMESDBName = cnfDoc.Get("PowerMES.DBName");
					servicesInfo.PowerMESDBUserName = cnfDoc.Get("PowerMES.DBUserName");
					servicesInfo.PowerMESDBUserPassword = EsaSoftware.Framework.Configuration.LoginSettings.DecodePassword(cnfDoc.Get("PowerMES.DBUserPassword"), servicesInfo.PowerMESDBUserName);

					var cnfService = new ConfigDocument(strServiceBatchConfigfile);
					servicesInfo.AziBackgroundCompanyName = cnfService.Get("BackgroundSettings.LoginAzienda");

					var webServiceConfigDoc = new ConfigDocument(strWebConfigFile);
					servicesInfo.WebServiceCompanyName = webServiceConfigDoc.Get("WebSettings.LoginAziendaDefault");
				}
				catch
				{
				}


			}
			return servicesInfo;
		}

		private void GetPdmConfigSettings(string strAppConfigFile, out string pdmDBServer, out string pdmDBName)
		{
			// Has no exception handling, so a missing or unreadable file throws to the caller.
			var doc = new ConfigDocument(strAppConfigFile);
			pdmDBServer = doc.Get("Pdm.DBServer");
			pdmDBName = doc.Get("Pdm.DBName");
		}

		bool ManageVersionToUpgrade(string strDBVersion, string strTipoDatabase)
		{
			// Update directories are looked up for this database type and current version, and the
			// last entry is taken as the newest.
			var scriptPath = SqlUtil.GetScriptDirectories(Options.PathScript, strTipoDatabase, "Update", strDBVersion, false);
			// Directory names are compared ordinally, character by character, so only a last
			// directory whose name sorts after strDBVersion counts as newer.
			if (scriptPath != null && scriptPath.Length > 0 && string.CompareOrdinal(System.IO.Path.GetFileName(scriptPath[scriptPath.Length - 1]), strDBVersion) > 0)
				return true;
			// When there is no newer script, the result is true only for a null or empty version,
			// meaning a database with no recorded version.
			return string.IsNullOrEmpty(strDBVersion);
		}

		private string ManageOrtemsDefaultDatabase(OrtemsDBType type, string databaseName)
		{
			var result = databaseName;
			// A non-blank name is returned unchanged. A blank one is replaced by the Program
			// default for its type, and an unlisted type returns the blank name as given.
			if (string.IsNullOrWhiteSpace(databaseName))
			{
				switch (type)
				{
					case OrtemsDBType.CONF:
						result = Program.DefaultDatabaseOrtemsConf;
						break;
					case OrtemsDBType.DBUSR:
						result = Program.DefaultDatabaseOrtemsUsr;
						break;
					case OrtemsDBType.ENV:
						result = Program.DefaultDatabaseOrtemsEnv;
						break;
					default:
						break;
				}
			}

			return result;
		}
	}
}
