/*
 * Creates or upgrades SQL Server databases from folders of script files over OLE DB, records
 * failures in a per-run log file, fills the database and server pickers, and writes connection
 * settings into configuration files. CreaAggiornaDatabase connects through VerifyServerDatabase,
 * creates the database when it is missing, reads its version to choose the update folders, and
 * hands each script file to ExecuteFileScriptSQL. That method fills placeholders from the form's
 * current-selection fields and runs the text batch by batch. Logging takes two steps: InitErrorLog
 * sets a pending header, and WriteErrorLog writes it before the first error of that context into
 * the file that InitLogPath set. Script and command failures in CreaAggiornaDatabase,
 * ExecuteFileScriptSQL and EseguiComandoDatabase also set bErroreSQL.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Sql;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using EsaSoftware.Framework.Configurations;

namespace SetupDatabase
{
	/// <summary>
	/// Creazione/aggiornamento dei database, log degli errori e file di configurazione.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		#region Log errori
		/// <summary>
		/// Returns the session database name kept in Options. InsertFlagUtenteUnicoDB uses it to
		/// replace {DB_ESESSIONI}, as the target database and as the log context.
		/// </summary>
		private string GetDBESessioni()
		{
			return Options.DBSessioni;
		}

		/// <summary>
		/// Puts the log in its own folder under the given temp path, named SetupDatabase_ followed
		/// by strGuid, and sets strPathLog and strFileLog. WriteErrorLog appends to that
		/// strFileLog, and any error while opening the file is dropped by its empty catch. On
		/// failure this method returns false and puts the path and the exception text in strErrMsg.
		/// </summary>
		private bool InitLogPath(string strPathTemp, ref string strErrMsg)
		{
			try
			{
				strPathLog = Path.Combine(strPathTemp, "SetupDatabase_" + strGuid);
				if (!Directory.Exists(strPathLog))
					Directory.CreateDirectory(strPathLog);
				strFileLog = Path.Combine(strPathLog, "ErroriSetupDatabase.log");
				return true;
			}
			catch (Exception ex)
			{
				strErrMsg = "Errore in creazione directory di log: " + strPathLog + "\r\n" + ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Only stores the header text, with the current time and the context. Nothing reaches the
		/// file until a later WriteErrorLog call brings non-empty text, so a context with no errors
		/// leaves no trace.
		/// </summary>
		private void InitErrorLog(string strContext)
		{
			strTextInitErrorLog = "********** " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + strContext + " **********";
		}

		/// <summary>
		/// Appends one numbered entry: the pending header first, if it differs from the last header
		/// written, then the counter with the title, then the text. For example, two errors after
		/// InitErrorLog("DB1") in the same second give one header followed by "1) ..." and "2)
		/// ...". nErrorCount runs across contexts, so the next context continues at 3. Null or
		/// empty text writes nothing and does not advance the counter. A failed write never throws
		/// to the caller.
		/// </summary>
		private void WriteErrorLog(string strTitle, string strText)
		{
			if (string.IsNullOrEmpty(strText))
				return;
			try
			{
				using (StreamWriter sw = new StreamWriter(strFileLog, true))
				{
					// The header carries the time to the second, so a later InitErrorLog for the
					// same context counts as new and its header is written again.
					if (strPrevContextInfo != strTextInitErrorLog)
					{
						sw.WriteLine(strTextInitErrorLog);
						strPrevContextInfo = strTextInitErrorLog;
					}
					nErrorCount++;
					sw.WriteLine(nErrorCount + ") " + strTitle);
					sw.WriteLine(strText);
				}
			}
			catch
			{
			}
		}
		#endregion

		#region Connessione ed esecuzione script
		/// <summary>
		/// Connects con to strCurrentServer with the credentials in Options. On failure it logs
		/// under strContext. Off the UI thread (InvokeRequired) it then only sets bErroreSQL
		/// instead of showing a message box. On the UI thread it shows a warning and leaves
		/// bErroreSQL as it was.
		/// </summary>
		private bool VerifyServerDatabase(ref OleDbConnection con, string strContext, ref string strErrMsg)
		{
			if (SqlUtil.ConnectSQLServer(ref con, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strErrMsg))
				return true;

			InitErrorLog(strContext);
			WriteErrorLog("Errore durante la connessione al server " + strCurrentServer + ":", strErrMsg);
			if (InvokeRequired)
				bErroreSQL = true;
			else
				MessageBox.Show(string.Format("Errore durante la connessione al server:\r\n\r\n{0}", strErrMsg), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// Brings one database up to date. It creates the database if absent, runs every script in
		/// the update folders that GetScriptDirectories picks for the recorded version, then
		/// creates the user login. Any failure after connecting is logged, leaves bErroreSQL set
		/// and ends the method before CreateUserLogin. Once connected, finally disconnects on every
		/// path.
		/// </summary>
		private void CreaAggiornaDatabase(string strDatabase, string strTipoDatabase)
		{
			OleDbConnection con = new OleDbConnection();
			string strErr = string.Empty;
			SqlUtil.ExtendedScriptSqlError extError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;

			InitErrorLog(strDatabase);
			if (!VerifyServerDatabase(ref con, strDatabase, ref strErr))
				return;
			try
			{
				UpdateProgressBar(0.01);
				// ExistDatabase is checked first, so CreaDatabase runs only for a missing
				// database. An existing database goes straight to the version check.
				if (!SqlUtil.ExistDatabase(con, strDatabase) && !SqlUtil.CreaDatabase(con, strDatabase, strTipoDatabase, ref strErr))
				{
					WriteErrorLog("DATABASE: " + strDatabase + " CREAZIONE DATABASE:", strErr);
					bErroreSQL = true;
					return;
				}

				string strRelease = SqlUtil.GetDatabaseVersion(strCurrentServer, strDatabase, strTipoDatabase, Options);
				string[] strDirectories = SqlUtil.GetScriptDirectories(Options.PathScript, strTipoDatabase, "Update", strRelease, false);
				for (int i = 0; i < strDirectories.Length; i++)
				{
					string[] strFiles = SqlUtil.GetScriptFiles(strDirectories[i]);
					// Names are sorted ignoring case, so scripts run in name order within each
					// folder, for example 001_Tabelle.sql, then 002_indici.sql, then 010_Dati.sql.
					Array.Sort(strFiles, StringComparer.OrdinalIgnoreCase);
					for (int j = 0; j < strFiles.Length; j++)
					{
						// ExecuteFileScriptSQL has already logged the failure and set bErroreSQL,
						// so this line only stops the run; later files and folders are not
						// executed.
						if (!ExecuteFileScriptSQL(con, strDatabase, strFiles[j], ref extError))
							return;
						// A script can ask to abandon the whole database. ExecuteFileScriptSQL
						// returns true with that code, so the request is logged here. Any other
						// extended code only ended that file early, and the loop goes on.
						if (extError == SqlUtil.ExtendedScriptSqlError.ERR_SKIP_DATABASE)
						{
							WriteErrorLog("DATABASE: " + strDatabase + " SCRIPT " + strFiles[j] + ":", "Aggiornamento del database interrotto dallo script ({ERR_SKIP_DATABASE}).");
							bErroreSQL = true;
							return;
						}
						// Progress is the number of folders done plus the share of files done in
						// the current folder, divided by the folder count. For 4 folders, i = 1, 5
						// files and j = 2 this gives (1 + 3/5) / 4 = 0.4. A folder with no files
						// skips the loop, so strFiles.Length is never zero here.
						UpdateProgressBar((i + (j + 1.0) / strFiles.Length) / strDirectories.Length);
					}
				}
				SqlUtil.CreateUserLogin(con, strDatabase, strTipoDatabase, Options);
				UpdateProgressBar(1.0);
			}
			catch (Exception ex)
			{
				WriteErrorLog("DATABASE: " + strDatabase + " AGGIORNAMENTO:", ex.Message);
				bErroreSQL = true;
			}
			finally
			{
				SqlUtil.DisconnectSQLServer(ref con);
			}
		}

		/// <summary>
		/// Reads the whole file, fills the placeholders and runs the text batch by batch on con
		/// against strDatabase. It returns false only when the file can't be read or a batch fails;
		/// both cases are logged and set bErroreSQL. A batch that returns an extended code ends the
		/// file early with true, leaving the code in extError for the caller. extError is reset
		/// first, so a previous file's code never carries over.
		/// </summary>
		public bool ExecuteFileScriptSQL(OleDbConnection con, string strDatabase, string strFileScript, ref SqlUtil.ExtendedScriptSqlError extError)
		{
			string strErr = string.Empty;
			string strScript;
			extError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;
			try
			{
				// Encoding.Default is only the fallback: with detection on, a byte order mark in
				// the file decides the encoding.
				using (StreamReader sr = new StreamReader(strFileScript, Encoding.Default, true))
					strScript = sr.ReadToEnd();
			}
			catch (Exception ex)
			{
				WriteErrorLog("DATABASE: " + strDatabase + " SCRIPT " + strFileScript + ":", "ERRORE:\r\n" + ex.Message);
				bErroreSQL = true;
				return false;
			}

			// Each placeholder is replaced by the matching current-selection field. A null field
			// becomes an empty string, so an unset value leaves an empty spot in the SQL rather
			// than the placeholder text. Every placeholder keeps its closing brace, so
			// {DB_AZIENDA_E} never matches inside {DB_AZIENDA_E_COM}.
			string[,] strSegnaposti = {
				{ "{DB_ESASESSION}", strCurrentDatabaseESASession }, { "{DB_ESAFRAMEWORK}", strCurrentDatabaseESAFramework },
				{ "{DB_ESESSIONI}", strCurrentDatabaseESESSIONI }, { "{DB_ESYS}", strCurrentDatabaseESYS },
				{ "{DB_COMPANY}", strDatabaseCompany }, { "{COD_COMPANY}", strCurrentCodCompany }, { "{DES_COMPANY}", strCurrentDescrCompany },
				{ "{COD_APPL}", strCurrentCodAppl }, { "{DES_APPL}", strCurrentDescrAppl }, { "{DB_APPL}", strCurrentDatabaseAppl }, { "{TIPO_APPL}", strCurrentTipoDatabaseAppl },
				{ "{COD_AZIENDA_E}", strCurrentCodAziendaE }, { "{DES_AZIENDA_E}", strCurrentDesAziendaE },
				{ "{DB_AZIENDA_E}", strCurrentDesDatabaseE }, { "{DB_AZIENDA_E_COM}", strCurrentDesDatabaseComE },
				{ "{COD_LICENZIATARIO}", strCurrentCodLicenziatario }, { "{DES_LICENZIATARIO}", strCurrentDesLicenziatario },
				{ "{DB_ORTEMS_USR}", strCurrentDatabaseOrtemsUsr }, { "{DB_ORTEMS_ENV}", strCurrentDatabaseOrtemsEnv }, { "{DB_ORTEMS_CONF}", strCurrentDatabaseOrtemsConf },
				{ "{MENU}", strESigipMenu }, { "{ERP}", strCurrentERPName }, { "{SERVER}", strCurrentServer } };
			for (int i = 0; i < strSegnaposti.GetLength(0); i++)
				strScript = strScript.Replace(strSegnaposti[i, 0], strSegnaposti[i, 1] ?? string.Empty);

			// Esecuzione dei blocchi separati dalle righe GO
			StringBuilder sbBatch = new StringBuilder();
			// Appending a final GO line flushes the last batch even when the file doesn't end with
			// GO. A separator is a line that equals GO after trimming and upper-casing, so " go "
			// splits the text, while "GO 2" or "GO -- end" stays inside the batch.
			foreach (string strLine in (strScript + "\nGO").Split('\n'))
			{
				if (strLine.Trim().ToUpper() != "GO")
				{
					// Splitting on '\n' leaves the '\r' of CRLF files at the end of each line. It
					// is trimmed here, and AppendLine adds the line break back.
					sbBatch.AppendLine(strLine.TrimEnd('\r'));
					continue;
				}
				string strBatch = sbBatch.ToString();
				sbBatch.Length = 0;
				// Batches holding only blank lines, such as the gap between two consecutive GO
				// lines, are not sent.
				if (strBatch.Trim().Length == 0)
					continue;
				if (!SqlUtil.ExecCommand(con, strDatabase, Options, true, strBatch, ref strErr, ref extError))
				{
					WriteErrorLog("DATABASE: " + strDatabase + " SCRIPT " + strFileScript + ":", strBatch + "\r\n" + "ERRORE:\r\n" + strErr + "\r\n++--++--++--++--++--++--++\r\n");
					bErroreSQL = true;
					return false;
				}
				// {SKIP_FILE}: il file termina qui; {ERR_SKIP_DATABASE}: lo gestisce il chiamante
				if (extError != SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR)
					return true;
			}
			return true;
		}
		#endregion

		#region Popolamento combo e griglia
		private void PopolaDatabaseESASession()
		{
			PopolaComboDatabase(cmbESASession, Program.DefaultDatabaseESASession, strNewDatabaseESASession, strPrevDBEsaSession, ref bPopolamentoCmbESASessionInCorso);
			bPopolaDatabaseESASession = false;
		}

		private void PopolaDatabaseESAFramework()
		{
			PopolaComboDatabase(cmbESAFramework, Program.DefaultDatabaseESAFramework, strNewDatabaseESAFramework, strPrevDBEsaFramework, ref bPopolamentoCmbESAFrameworkInCorso);
		}

		/// <summary>
		/// Refills a database combo with the server's database names that start with strDefault,
		/// keeping the current choice. The server is taken from the selected licensee item, or from
		/// Options.Server when none is selected. The choice to restore is the selected item, or
		/// strPrecedente when there is none. bPopolamentoInCorso stays true for the whole refill
		/// and is reset in finally, even if an exception escapes.
		/// </summary>
		private void PopolaComboDatabase(ComboBox cmb, string strDefault, string strNuovo, string strPrecedente, ref bool bPopolamentoInCorso)
		{
			OleDbConnection con = new OleDbConnection();
			DataTable dtDatabase;
			string strErr = string.Empty;
			string strSelezione = cmb.SelectedItem != null ? cmb.SelectedItem.ToString() : strPrecedente;
			string strServer = cmbLicenziatarioE.SelectedItem != null ? ((ComboItemLicenziatario)cmbLicenziatarioE.SelectedItem).Server : Options.Server;

			bPopolamentoInCorso = true;
			try
			{
				cmb.Items.Clear();
				if (SqlUtil.ConnectSQLServer(ref con, strServer, Options.User, Options.Password, Options.BWinAut, ref strErr) &&
					SqlUtil.OpenDataTable(ref con, out dtDatabase, "select name from master.dbo.sysdatabases where name like '" + strDefault + "%' order by name", ref strErr))
				{
					foreach (DataRow row in dtDatabase.Rows)
						cmb.Items.Add(row["name"].ToString());
				}
				else
					MessageBox.Show(string.Format("Errore durante la connessione al server:\r\n\r\n{0}", strErr), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				// After a failed connection or an empty result, the list still gets strDefault,
				// and strNuovo is added if it is not already there. An unknown selection gives
				// IndexOf -1, which Math.Max turns into 0: with items A and B and selection C, A
				// is selected.
				if (cmb.Items.Count == 0)
					cmb.Items.Add(strDefault);
				if (!string.IsNullOrEmpty(strNuovo) && !cmb.Items.Contains(strNuovo))
					cmb.Items.Add(strNuovo);
				cmb.SelectedIndex = Math.Max(0, cmb.Items.IndexOf(strSelezione));
			}
			finally
			{
				SqlUtil.DisconnectSQLServer(ref con);
				bPopolamentoInCorso = false;
			}
		}

		/// <summary>
		/// Lists the SQL Server instances visible on the network as ServerName, or as
		/// ServerName\InstanceName for named instances. The combo is cleared only after enumeration
		/// returns, so a failure keeps the previous items and shows a warning.
		/// </summary>
		private void PopolaSQLServerInstanceName()
		{
			try
			{
				DataTable dtServer = SqlDataSourceEnumerator.Instance.GetDataSources();
				cmbDBServer.Items.Clear();
				foreach (DataRow row in dtServer.Rows)
				{
					string strInstance = row["InstanceName"].ToString();
					cmbDBServer.Items.Add(row["ServerName"] + (strInstance.Length > 0 ? "\\" + strInstance : string.Empty));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Errore nella ricerca dei server: " + ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Adds to the grid every database on strCurrentServer whose name starts with
		/// Program.DefaultDatabaseEFiscali. It skips names already in colDatabaseAppl (compared
		/// ignoring case) and those for which GetDatabaseVersion returns an empty string. Each
		/// added row is ticked, marked as existing and given the version read. Returns the number
		/// of rows added; a failed connection or query returns 0 with no message.
		/// </summary>
		private int ImportaDBEFISCALIVer01()
		{
			OleDbConnection con = new OleDbConnection();
			DataTable dtDatabase;
			string strErr = string.Empty;
			int nImportati = 0;

			try
			{
				if (!SqlUtil.ConnectSQLServer(ref con, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strErr) ||
					!SqlUtil.OpenDataTable(ref con, out dtDatabase, "select name from master.dbo.sysdatabases where name like '" + Program.DefaultDatabaseEFiscali + "%' order by name", ref strErr))
					return 0;

				foreach (DataRow dbRow in dtDatabase.Rows)
				{
					string strDBName = dbRow["name"].ToString();
					bool bPresente = false;
					foreach (DataGridViewRow row in dgvApplication.Rows)
						bPresente |= strDBName.Equals(Convert.ToString(row.Cells["colDatabaseAppl"].Value), StringComparison.OrdinalIgnoreCase);
					string strDBVersion = SqlUtil.GetDatabaseVersion(strCurrentServer, strDBName, Program.TipoDatabase.eFiscali, Options);
					if (bPresente || strDBVersion.Length == 0)
						continue;

					int index = dgvApplication.Rows.Add();
					dgvApplication.Rows[index].Cells["colCheck"].Value = true;
					dgvApplication.Rows[index].Cells["colCodAppl"].Value = strDBName;
					dgvApplication.Rows[index].Cells["colDescrAppl"].Value = Program.DefaultDescrAppEFiscali;
					dgvApplication.Rows[index].Cells["colDatabaseAppl"].Value = strDBName;
					SetDataGridViewComboValue(colTipoDB, dgvApplication.Rows[index].Cells["colTipoDB"], Program.TipoDatabase.eFiscali);
					dgvApplication.Rows[index].Cells["colExist"].Value = true;
					dgvApplication.Rows[index].Cells["colVersion"].Value = strDBVersion;
					nImportati++;
				}
			}
			finally
			{
				SqlUtil.DisconnectSQLServer(ref con);
			}
			return nImportati;
		}
		#endregion

		#region E/Fiscali 3.2 e precedenti
		/// <summary>
		/// Records release strRelease in strDatabase. For the session type it inserts the version
		/// into FW_SESSION_VERSION; otherwise it registers the application in FW_Applications and
		/// the version in FW_VERSION. Every insert has a NOT EXISTS guard, so running it twice adds
		/// nothing.
		/// </summary>
		private void ModificaDatieFiscali(string strDatabase, string strTipoDatabase, string strDatabaseAppl, string strTipoDB, string strRelease)
		{
			string strSQL;
			if (strTipoDatabase == Program.TipoDatabase.ESASession)
				strSQL = "INSERT INTO FW_SESSION_VERSION (version) SELECT '{RELEASE}' WHERE NOT EXISTS (SELECT 1 FROM FW_SESSION_VERSION WHERE version = '{RELEASE}')";
			else
				strSQL = "INSERT INTO FW_Applications (Code, Description, DBName, ApplicationType) SELECT '{DB_APPL}', '" + Program.DefaultDescrAppEFiscali + "', '{DB_APPL}', '{TIPO_APPL}' " +
						 "WHERE NOT EXISTS (SELECT 1 FROM FW_Applications WHERE DBName = '{DB_APPL}') " +
						 "INSERT INTO FW_VERSION (version) SELECT '{RELEASE}' WHERE NOT EXISTS (SELECT 1 FROM FW_VERSION WHERE version = '{RELEASE}')";
			// Values pass through SqlLiteral before filling the placeholders, which sit inside
			// single quotes in the SQL text.
			strSQL = strSQL.Replace("{RELEASE}", SqlLiteral(strRelease)).Replace("{DB_APPL}", SqlLiteral(strDatabaseAppl)).Replace("{TIPO_APPL}", SqlLiteral(strTipoDB));
			EseguiComandoDatabase(strDatabase, strSQL, "ModificaDatieFiscali");
		}

		/// <summary>
		/// For each grid row typed Program.TipoDatabase.eFiscali that has a database name, empties
		/// EFiscaliRelease if that table exists. Equals is called on the constant, so a row with no
		/// type is skipped without error. Each row gets its own connection through
		/// EseguiComandoDatabase.
		/// </summary>
		private void CancellaDatieFiscali()
		{
			foreach (DataGridViewRow row in dgvApplication.Rows)
			{
				if (Program.TipoDatabase.eFiscali.Equals(row.Cells["colTipoDB"].Value) && row.Cells["colDatabaseAppl"].Value != null)
					EseguiComandoDatabase(row.Cells["colDatabaseAppl"].Value.ToString(), "IF OBJECT_ID('EFiscaliRelease') IS NOT NULL DELETE FROM EFiscaliRelease", "CancellaDatieFiscali");
			}
		}

		/// <summary>
		/// Runs one command on its own connection. A missing database is skipped silently and
		/// counts as success. Only a failing command is logged, together with its SQL, and sets
		/// bErroreSQL.
		/// </summary>
		private void EseguiComandoDatabase(string strDatabase, string strSQL, string strContext)
		{
			OleDbConnection con = new OleDbConnection();
			string strErr = string.Empty;
			SqlUtil.ExtendedScriptSqlError extError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;

			InitErrorLog(strDatabase);
			if (!VerifyServerDatabase(ref con, strDatabase, ref strErr))
				return;
			if (SqlUtil.ExistDatabase(con, strDatabase) && !SqlUtil.ExecCommand(con, strDatabase, Options, true, strSQL, ref strErr, ref extError))
			{
				WriteErrorLog("DATABASE: " + strDatabase + " " + strContext + ":", strSQL + "\r\n" + "ERRORE:\r\n" + strErr);
				bErroreSQL = true;
			}
			SqlUtil.DisconnectSQLServer(ref con);
		}
		#endregion

		#region Dati precaricati E/Manufacturing
		/// <summary>
		/// Runs every script in PathScript\&lt;strTipoDatabase&gt;\Data in name order, returning
		/// before it connects if that folder is absent. It stops at the first failing file or at
		/// ERR_SKIP_DATABASE. ExecuteFileScriptSQL logs the failures, but a skip request is not
		/// logged here, unlike in CreaAggiornaDatabase.
		/// </summary>
		private void PopolaDatabaseDatiPrecaricati(string strDatabase, string strTipoDatabase)
		{
			OleDbConnection con = new OleDbConnection();
			string strErr = string.Empty;
			SqlUtil.ExtendedScriptSqlError extError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;
			string strPathData = Path.Combine(Path.Combine(Options.PathScript, strTipoDatabase), "Data");

			InitErrorLog(strDatabase);
			if (!Directory.Exists(strPathData) || !VerifyServerDatabase(ref con, strDatabase, ref strErr))
				return;
			string[] strFiles = SqlUtil.GetScriptFiles(strPathData);
			Array.Sort(strFiles, StringComparer.OrdinalIgnoreCase);
			foreach (string strFile in strFiles)
			{
				if (!ExecuteFileScriptSQL(con, strDatabase, strFile, ref extError) || extError == SqlUtil.ExtendedScriptSqlError.ERR_SKIP_DATABASE)
					break;
			}
			SqlUtil.DisconnectSQLServer(ref con);
		}

		/// <summary>
		/// Returns true only when the connection, the database check and the count query all
		/// succeed and the Company table of strDatabase has at least one row. The &amp;&amp; chain
		/// stops at the first step that fails. Closing brackets in the name are doubled, so a name
		/// a]b is queried as [a]]b].
		/// </summary>
		private bool VerifyBaseESigipDataAlreadyPopulated(string strServer, string strDatabase, ref string strErrMsg)
		{
			OleDbConnection con = new OleDbConnection();
			DataTable dtAziende;
			try
			{
				return SqlUtil.ConnectSQLServer(ref con, strServer, Options.User, Options.Password, Options.BWinAut, ref strErrMsg) &&
					   SqlUtil.ExistDatabase(con, strDatabase) &&
					   SqlUtil.OpenDataTable(ref con, out dtAziende, "select count(1) NumAziende from [" + strDatabase.Replace("]", "]]") + "].dbo.Company", ref strErrMsg) &&
					   Convert.ToInt32(dtAziende.Rows[0]["NumAziende"]) > 0;
			}
			finally
			{
				SqlUtil.DisconnectSQLServer(ref con);
			}
		}

		/// <summary>
		/// Sends three guarded statements in one batch to the framework database. The first adds an
		/// FW_Applications row for the default application code when rows of that type exist but
		/// the code itself doesn't. The second copies the other rows of that type into
		/// FW_Companies, and the third links them in FW_ApplicationsCompanies. NOT EXISTS guards
		/// make a rerun add nothing. A failure is logged but does not set bErroreSQL, and the log
		/// header is prepared only at that point.
		/// </summary>
		private void MigrateDataFromApplicationsToCompanies(OleDbConnection con, string strDatabaseFramework)
		{
			// I vecchi framework registravano le aziende come righe di FW_Applications
			string strSQL =
				"INSERT INTO FW_Applications (Code, Description, DBName, ApplicationType) SELECT '{COD_APP}', '{DESCR_APP}', '{DB_APP}', '{COD_APP}' " +
				"WHERE NOT EXISTS (SELECT 1 FROM FW_Applications WHERE Code = '{COD_APP}') AND EXISTS (SELECT 1 FROM FW_Applications WHERE ApplicationType = '{COD_APP}') " +
				"INSERT INTO FW_Companies (Code, Description, DBName, ECompanyCodeLink) SELECT a.Code, a.Description, a.DBName, a.ECompanyCodeLink FROM FW_Applications a " +
				"WHERE a.ApplicationType = '{COD_APP}' AND a.Code <> '{COD_APP}' AND NOT EXISTS (SELECT 1 FROM FW_Companies c WHERE c.Code = a.Code) " +
				"INSERT INTO FW_ApplicationsCompanies (ApplicationCode, CompanyCode) SELECT '{COD_APP}', a.Code FROM FW_Applications a " +
				"WHERE a.ApplicationType = '{COD_APP}' AND a.Code <> '{COD_APP}' AND NOT EXISTS (SELECT 1 FROM FW_ApplicationsCompanies ac WHERE ac.ApplicationCode = '{COD_APP}' AND ac.CompanyCode = a.Code)";
			string strErr = string.Empty;
			SqlUtil.ExtendedScriptSqlError extError = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;

			strSQL = strSQL.Replace("{COD_APP}", Program.DefaultCodeAppESigip).Replace("{DESCR_APP}", Program.DefaultDescrAppESigip).Replace("{DB_APP}", Program.DefaultDatabaseESigip);
			if (!SqlUtil.ExecCommand(con, strDatabaseFramework, Options, true, strSQL, ref strErr, ref extError))
			{
				InitErrorLog(strDatabaseFramework);
				WriteErrorLog("DATABASE: " + strDatabaseFramework + " MIGRAZIONE APPLICAZIONI/AZIENDE:", strSQL + "\r\n" + "ERRORE:\r\n" + strErr);
			}
		}
		#endregion

		#region File di configurazione
		/// <summary>
		/// Makes sure the configured ini directory exists, prepares the ini file there through
		/// InitIniOrtems, then writes the server and the four database names as key=value lines. If
		/// the directory step fails, it logs the error and writes nothing.
		/// </summary>
		private void PopolaOrtemsIni(string strDatabaseFramework)
		{
			string strErr = string.Empty;
			if (!InitIniOrtemsPath(Options.PathOrtems, ref strErr))
			{
				InitErrorLog("File ini Ortems");
				WriteErrorLog("Errore nella creazione della directory del file ini per Ortems:", strErr);
				return;
			}
			string strFileIni = Path.Combine(Options.PathOrtems, "Ortems.ini");
			InitIniOrtems(strFileIni);
			WriteIniOrtems(strFileIni, "Server=" + strCurrentServer);
			WriteIniOrtems(strFileIni, "DatabaseFramework=" + strDatabaseFramework);
			WriteIniOrtems(strFileIni, "DatabaseConf=" + strCurrentDatabaseOrtemsConf);
			WriteIniOrtems(strFileIni, "DatabaseUsr=" + strCurrentDatabaseOrtemsUsr);
			WriteIniOrtems(strFileIni, "DatabaseEnv=" + strCurrentDatabaseOrtemsEnv);
		}

		/// <summary>
		/// Sets the Server and DatabaseSession keys in the config file under PathEFiscali, or under
		/// PathInstallazione when PathEFiscali is empty. A missing file starts from a bare
		/// configuration with an empty appSettings. A missing key gets a new add element under
		/// appSettings, which is also created if absent; an existing key only has its value
		/// replaced. Example result: &lt;add key="Server" value="SRV01" /&gt;. Load and save errors
		/// are logged, not thrown.
		/// </summary>
		private void WriteApplicationConfigEFISCALI(string strServer, string strDatabaseSession)
		{
			string strPath = string.IsNullOrEmpty(Options.PathEFiscali) ? Options.PathInstallazione : Options.PathEFiscali;
			string strFileConfig = Path.Combine(strPath ?? string.Empty, "eFiscali.exe.config");
			InitErrorLog("Configurazione E/Fiscali");
			try
			{
				XmlDocument doc = new XmlDocument();
				if (File.Exists(strFileConfig))
					doc.Load(strFileConfig);
				else
					doc.LoadXml("<configuration><appSettings /></configuration>");
				string[,] strChiavi = { { "Server", strServer }, { "DatabaseSession", strDatabaseSession } };
				for (int i = 0; i < strChiavi.GetLength(0); i++)
				{
					XmlElement node = (XmlElement)SettingsManager.FindKeyNode(doc, strChiavi[i, 0]);
					if (node == null)
					{
						node = doc.CreateElement("add");
						node.SetAttribute("key", strChiavi[i, 0]);
						XmlNode appSettings = doc.SelectSingleNode("/configuration/appSettings") ?? doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));
						appSettings.AppendChild(node);
					}
					node.SetAttribute("value", strChiavi[i, 1]);
				}
				doc.Save(strFileConfig);
			}
			catch (Exception ex)
			{
				WriteErrorLog("Errore nella scrittura del file di configurazione di E/Fiscali " + strFileConfig + ":", ex.Message);
			}
		}

		/// <summary>
		/// These four config paths are fixed relative to Options.PathESigip.
		/// </summary>
		private string GetESigipFileConfig()
		{
			return Path.Combine(Options.PathESigip, "bin\\BelriVel.eSigip.exe.config");
		}

		private string GetWebFileConfig()
		{
			return Path.Combine(Options.PathESigip, "WebService\\Web.config");
		}

		private string GetBatchServiceFileConfig()
		{
			return Path.Combine(Options.PathESigip, "bin\\BelriVel.eSigip.BatchService.exe.config");
		}

		private string GetErpServiceManagerFile()
		{
			return Path.Combine(Options.PathESigip, "bin\\ErpServiceManager.xml");
		}
		#endregion
	}
}
