/*
 * Handles the configuration side of the setup form: optional preparation of an INI file and its
 * folder, dialogs that collect extra database settings, and launching an external configuration
 * program. It also turns on a single-database-user flag and opens company duplication. The EWorks
 * and PowerMES click handlers store their settings in form fields that writeTrasfXml copies into
 * every Company element. That XML string is the input StartProcess passes on the command line. The
 * database handlers each open their own OleDb connection and disconnect it before returning.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Windows.Forms;
using SetupDatabase.UI;

namespace SetupDatabase
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public partial class frmMain : Form
	{
		#region Methods

		#region Inizializzazione FILE INI ORTEMS
		/// <summary>
		/// Returns true when checkOrtems is unchecked or the folder already exists or was created.
		/// On any exception it returns false and puts the path and the reason in strErrMsg, so the
		/// caller decides how to report it.
		/// </summary>
		private bool InitIniOrtemsPath(string strPathOrtems, ref string strErrMsg)
		{
			bool bProcessato;
			if (checkOrtems.Checked)
			{
				try
				{
					if (!Directory.Exists(strPathOrtems))
					{
						Directory.CreateDirectory(strPathOrtems);
					}
					bProcessato = true;
				}
				catch (Exception ex)
				{
					strErrMsg = "Errore in creazione directory: " + strPathOrtems + "\r\n" + ex.Message;
					bProcessato = false;
				}
			}
			else
			{
				bProcessato = true;
			}
			return bProcessato;
		}

		/// <summary>
		/// Appends one line per call (append mode true) and does nothing when checkOrtems is
		/// unchecked. Write errors are shown in a message box and not rethrown, so callers keep
		/// going after a failed line.
		/// </summary>
		private void WriteIniOrtems(string strFileIni, string strText)
		{
			if (checkOrtems.Checked)
			{
				StreamWriter sw = null;
				try
				{
					sw = new StreamWriter(strFileIni, true);
					sw.WriteLine(strText);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Errore nella scrittura del file ini per Ortems " + strFileIni + ":\r\n" + ex.Message,
									Program.MESSAGE_CAPTION,
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
				}
				finally
				{
					if (sw != null)
					{
						sw.Close();
						sw.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Unlike WriteIniOrtems, this ignores checkOrtems and overwrites the file, leaving only
		/// the section header. Any lines appended afterwards follow that fresh header.
		/// </summary>
		private void InitIniOrtems(string strFileIni)
		{
			StreamWriter sw = null;
			try
			{
				sw = new StreamWriter(strFileIni, false);
				sw.WriteLine("[Ortems]");
			}
			catch (Exception ex)
			{
				MessageBox.Show("Errore nella scrittura del file ini per Ortems " + strFileIni + ":\r\n" + ex.Message,
					Program.MESSAGE_CAPTION,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
					sw.Dispose();
				}
			}
		}
		#endregion

		#region void 
		/// <summary>
		/// The dialog is prefilled with the server and credentials from Options, not from the
		/// EWorks text boxes; only the database name comes from txtDatabaseEWorks.
		/// </summary>
		private void btnConfigEWorks_Click(object sender, EventArgs e)
		{
			PDMConfigurationForm params_dialog = new PDMConfigurationForm();
			params_dialog.DatabaseServer = this.Options.Server;
			params_dialog.DatabaseName = this.txtDatabaseEWorks.Text;
			params_dialog.UserName = this.Options.User;
			params_dialog.UserPassword = this.Options.Password;
			params_dialog.ShowDialog();
			// Values are copied back whatever the dialog result is, so closing the dialog still
			// overwrites the fields with whatever it holds.
			strServerEWorks = params_dialog.DatabaseServer;
			strDatabaseEWorks = params_dialog.DatabaseName;
			strUserDatabaseEWorks = params_dialog.UserName;
			strPasswordDatabaseEWorks = params_dialog.UserPassword;
			txtServerEWorks.Text = strServerEWorks;
			txtDatabaseEWorks.Text = strDatabaseEWorks;
			txtUserNameEWorks.Text = strUserDatabaseEWorks;
			txtUserPswEWorks.Text = strPasswordDatabaseEWorks;
		}

		private void btnConfigPowerMES_Click(object sender, EventArgs e)
		{
			PowerMESConfigurationForm params_dialog = new PowerMESConfigurationForm();
			params_dialog.DatabaseServer = this.Options.Server;
			params_dialog.DatabaseName = this.txtDatabasePowerMES.Text;
			params_dialog.UserName = this.Options.User;
			params_dialog.UserPassword = this.Options.Password;
			params_dialog.ShowDialog();
			strServerPowerMES = params_dialog.DatabaseServer;
			strDatabasePowerMES = params_dialog.DatabaseName;
			strUserDatabasePowerMES = params_dialog.UserName;
			strPasswordDatabasePowerMES = params_dialog.UserPassword;
			txtServerPowerMES.Text = strServerPowerMES;
			txtDatabasePowerMES.Text = strDatabasePowerMES;
			txtUserNamePowerMES.Text = strUserDatabasePowerMES;
			txtUserPswPowerMES.Text = strPasswordDatabasePowerMES;
		}

		/// <summary>
		/// Builds one Company element per grid row under a SetupDatabase root. An empty grid yields
		/// just the root element.
		/// </summary>
		private string writeTrasfXml()
		{
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
	
			XmlDocument doc = new XmlDocument();
			XmlElement rootNode = doc.CreateElement("SetupDatabase");
			doc.AppendChild(rootNode);
			
			foreach (DataGridViewRow row in dgvApplication.Rows)
			{
				// The row-specific attributes below read the strCurrent* fields right after these
				// two calls. Every other attribute is form-wide and repeats unchanged in each
				// Company element.
				SetCodAziEInfo(row);
				SetCurrentApplicationDbInfo(row);
				XmlElement itemNode = doc.CreateElement("Company");
				itemNode.SetAttribute("eName", strCurrentCodAziendaE);
				itemNode.SetAttribute("eSigipName", strCurrentCodCompany);
				itemNode.SetAttribute("licenziatario", strCurrentCodLicenziatario);
				itemNode.SetAttribute("ServerDB", strCurrentServer);
				itemNode.SetAttribute("webServer", this.txtWebServiceServerName.Text);
				itemNode.SetAttribute("session", strCurrentDatabaseESASession );
				itemNode.SetAttribute("chkServerJob", chkServerJob.ToString());
				itemNode.SetAttribute("chkBackGround", chkBackGround.ToString());
				itemNode.SetAttribute("chkLogistica", chkLogistica.ToString());
				itemNode.SetAttribute("serverEWorks", strServerEWorks);
				itemNode.SetAttribute("databaseEWorks", strDatabaseEWorks);
				itemNode.SetAttribute("userDatabaseEWorks", strUserDatabaseEWorks);
				itemNode.SetAttribute("passwordDatabaseEWorks", strPasswordDatabaseEWorks);
				itemNode.SetAttribute("serverPowerMES", strServerPowerMES);
				itemNode.SetAttribute("databasePowerMES", strDatabasePowerMES);
				itemNode.SetAttribute("userDatabasePowerMES", strUserDatabasePowerMES);
				itemNode.SetAttribute("passwordDatabasePowerMES", strPasswordDatabasePowerMES);
				rootNode.AppendChild(itemNode);
			}
			doc.WriteTo(writer);
			return stringWriter.ToString();
		}

		/// <summary>
		/// Starts the program asynchronously and returns without waiting. Output and error lines
		/// are read through the process field's events.
		/// </summary>
		protected virtual void StartProcess(string xmlDoc )
		{
			string strFileProgram = string.Empty;
			StreamWriter sw = null;
			try
			{
				// Opened without the append flag, so each launch replaces the previous parameter
				// log.
				sw = new StreamWriter(Path.Combine(strPathLog, "Log_Parametri_ConfigAdmin.txt"));
				// Doubling every quote lets the whole XML sit inside the single quoted -xmlDoc
				// argument built below.
				string strXmlDoc = xmlDoc.Replace("\"", "\"\"");
				strFileProgram = Options.PathESigip + "\\bin\\BelriVel.eSigip.ConfigAdmin.exe";
				process = new System.Diagnostics.Process();

				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.CreateNoWindow = false;
				process.StartInfo.FileName = strFileProgram;
				StringBuilder strArg = new StringBuilder();
				strArg.Append("-ePath ");
				strArg.Append("\"" + Options.PathE + "\"");
				strArg.Append(" -eSigipPath ");
				strArg.Append("\"" + Path.Combine(Options.PathESigip, "bin") + "\"");
				strArg.Append(" -batchMode migrareservizi");
				strArg.Append(" -xmlDoc ");
				strArg.Append("\"" + strXmlDoc + "\"");
				process.StartInfo.Arguments = strArg.ToString();
				process.StartInfo.WorkingDirectory = Options.PathESigip + "\\bin";
				sw.WriteLine("Chiamata a BelriVel.eSigip.ConfigAdmin con i parametri: ");
				// Masks values of attributes whose names start with password, in any case. For
				// example, passwordDatabaseEWorks=""abc"" is logged as
				// passwordDatabaseEWorks=""***"".
				sw.WriteLine(Regex.Replace(strArg.ToString(), "(password\\w*=\"\")[^\"]*(\"\")", "$1***$2", RegexOptions.IgnoreCase));
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
			}
			catch (Exception ex)
			{
				// A Win32Exception from Start is reported as the program not being found; any
				// other exception shows its message.
				MessageBox.Show(ex is System.ComponentModel.Win32Exception ? "Attenzione. Non è stato trovato il programma " + strFileProgram : "Attenzione. Errore nell'avvio del programma " + strFileProgram + ":\r\n" + ex.Message);
			}
			finally
			{
				if (sw != null)
				{
					sw.Flush();
					sw.Close();
					sw = null;
				}
			}
		}
		#endregion
		
		#region Utente Unico
		/// <summary>
		/// Writes the flg_utenteunico_db parameter into the database returned by GetDBESessioni. If
		/// the server or database check fails, it returns before building the query.
		/// </summary>
		private void btnUteUnico_Click(object sender, EventArgs e)
		{
			OleDbConnection connection = new OleDbConnection();
			string messageError = string.Empty;

			this.InitErrorLog("Abilita utente unico");

			if (!this.VerifyServerDatabase(ref connection, "Abilita utente unico", ref messageError))
				return;

			// The INSERT adds the row only when it is missing, and the UPDATE then forces its
			// values. Running the button twice therefore leaves exactly the same single row.
			string qry = @"
			 use {DB_ESESSIONI} 
			 
			 INSERT INTO TS_PARAMETRI_GLOBALI ( cod_parametro, des_valore, des_descrizione, flg_standard, flg_personalizza ) 
			 SELECT 'flg_utenteunico_db', '1', 'Parametro riservato', '1', '1'
			 WHERE NOT EXISTS( SELECT 1 FROM TS_PARAMETRI_GLOBALI WHERE cod_parametro = 'flg_utenteunico_db' )

			 UPDATE TS_PARAMETRI_GLOBALI SET des_valore = '1', des_descrizione = 'Parametro riservato', flg_standard = '1', flg_personalizza = '1'
			 WHERE cod_parametro = 'flg_utenteunico_db'
			 ";

			string DB_ESESSIONI = this.GetDBESessioni();
			// Brackets the name and doubles any closing bracket, so my]db becomes [my]]db] and
			// stays one identifier in the use statement.
			string quotedDbEsessioni = "[" + (DB_ESESSIONI ?? string.Empty).Replace("]", "]]") + "]";
			// Stripping tabs and line breaks joins the statements with spaces; they still run as
			// one batch.
			qry = qry.Replace("{DB_ESESSIONI}", quotedDbEsessioni).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", "");
			OleDbCommand cmd = new OleDbCommand();

			try
			{
				//abilito l'utente unico
				cmd.Connection = connection;
				cmd.CommandTimeout = 0;
				cmd.CommandText = qry;
				// Used only to run the batch; the returned value is ignored.
				cmd.ExecuteScalar();
				StringBuilder strbldr = new StringBuilder();
				strbldr.Append("Abilitazione utente unico DB su e/ avvenuta con successo.\n");
				strbldr.Append("Creare l'utente unico di DB dalla Gestione Utenti Profili di e/,\n ");
				strbldr.Append("Impostazioni globali, ");
				strbldr.Append(" sezione Login unica di connessione al database.");
				MessageBox.Show(strbldr.ToString(), Program.MESSAGE_CAPTION, MessageBoxButtons.OK);
			}
			catch (Exception x)
			{
				MessageBox.Show("Errore in abilitazione utente unico di database. Motivo: " + x.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK);
			}
			// Reached on both success and failure, because the catch above swallows the exception.
			SqlUtil.DisconnectSQLServer(ref connection);
		}

		#endregion

		#region Funzione Copia Azienda
		/// <summary>
		/// recupera le application installate dalla fw_applications.
		/// </summary>
		private bool VerificaFW_Application(OleDbConnection connection, string fwDbName, string typeProgram)
		{
			// Returns true only when the table has at least one row and every ApplicationType
			// equals typeProgram. The first differing row makes it false and stops the loop; an
			// empty table or an error also gives false.
			bool retValue = false;
			OleDbCommand cmd = new OleDbCommand();
			OleDbDataReader rd = null;
			string selectSQL = "select ApplicationType from FW_Applications";
			try
			{
				// Reassigning the parameter affects only this method's local reference, not the
				// caller's variable.
				connection = SqlUtil.ChangeDatabase(connection, fwDbName);
				cmd.Connection = connection;
				cmd.CommandTimeout = 0;
				cmd.CommandText = selectSQL;
				rd = cmd.ExecuteReader();
				if (rd != null)
				{
					if (rd.HasRows)
					{
						while (rd.Read())
						{
							if (rd["ApplicationType"].ToString() == typeProgram)
							{
								retValue = true;
							}
							else
							{
								retValue = false;
								break;
							}
						}//while
					}
				}//if
			}
			catch (Exception e)
			{
				MessageBox.Show("Errore in ricerca applicazioni installate: " + e.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK);
			}
			finally
			{
				if (rd != null)
					rd.Close();
			}
			return retValue;
		}

		/// <summary>
		/// Same rule as VerificaFW_Application, applied to ApplicationCode in
		/// FW_ApplicationsCompanies. It is true only if every row matches and at least one exists.
		/// </summary>
		private bool VerificaFW_ApplicationCompanies(OleDbConnection connection, string fwDbName, string typeProgram)
		{
			bool retValue = false;
			OleDbCommand cmd = new OleDbCommand();
			OleDbDataReader rd = null;
			string selectSQL = "select ApplicationCode from FW_ApplicationsCompanies";
			try
			{
				connection = SqlUtil.ChangeDatabase(connection, fwDbName);
				cmd.Connection = connection;
				cmd.CommandTimeout = 0;
				cmd.CommandText = selectSQL;
				rd = cmd.ExecuteReader();
				if (rd != null)
				{
					if (rd.HasRows)
					{
						while (rd.Read())
						{
							if (rd["ApplicationCode"].ToString() == typeProgram)
							{
								retValue = true;
							}
							else
							{
								retValue = false;
								break;
							}
						}//while
					}
				}//if
			}
			catch (Exception e)
			{
				MessageBox.Show("Errore in ricerca applicazioni installate: " + e.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK);
			}
			finally
			{
				if (rd != null)
					rd.Close();
			}
			return retValue;
		}

		/// <summary>
		/// Connects with the current server and the Options credentials, showing a wait cursor.
		/// Every exit path disconnects and restores the default cursor.
		/// </summary>
		private void btnCompanyCopy_Click(object sender, EventArgs e)
		{
			OleDbConnection conn = new OleDbConnection();
			string strMessErr = string.Empty;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			if (!SqlUtil.ConnectSQLServer(ref conn, this.strCurrentServer, this.Options.User, this.Options.Password, this.Options.BWinAut, ref strMessErr))
			{
				SqlUtil.DisconnectSQLServer(ref conn);
				MessageBox.Show(String.Format("Errore durante la connessione al server:\r\n\r\n{0}", strMessErr), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				return;
			}
			// Duplication needs the database named in cmbESAFramework to exist already; otherwise
			// only a warning is shown.
			bool esisteDB = SqlUtil.ExistDatabase(conn, this.cmbESAFramework.Text);
			if (esisteDB)
			{
				// The dialog receives the open connection, which stays owned here and is closed at
				// the end of this handler.
				frmDuplicationCompany frmDupCompany = new frmDuplicationCompany(conn, this.cmbESAFramework.Text, this.currentDBSistema, this.Options.PathESigip, this.checkOrtems.Checked);
				frmDupCompany.ShowDialog();
				//aggiorno la lista DatabaseApplicativi in configurazione
				PopolaDatabaseApplicativiFromCompanies(conn, this.cmbESAFramework.Text, this.currentDBSistema, ref strMessErr);
			}
			else
			{
				MessageBox.Show("Funzione duplica azienda non utilizzabile avendo impostato precedentemente \r\nla creazione di nuovo ESAFramework - ESASession", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			SqlUtil.DisconnectSQLServer(ref conn);
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		#endregion

		#endregion

		/// <summary>
		/// Disposes the designer components container only on explicit disposal. Base form cleanup
		/// always runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
