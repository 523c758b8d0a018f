/*
 * Validates the application grid before the wizard leaves the database page, and moves the wizard
 * past pages whose choice can be taken from defaults. BeforeSwitchFromDatabaseAppNext opens one
 * connection and sends each row through CheckTipoApplicazione, CheckAllApplicationProperties,
 * CheckDBTipo, CheckPreExistDatabase and CheckGriglia, in that order. The first row that fails
 * cancels the page change. Each check shows a warning, resets the wait cursor and, except for the
 * server-name check, puts the offending cell into edit mode. wizardSetup_AfterSwitchPages routes
 * each page change to a handler that presets radio buttons from Options and calls Next or Back to
 * pass pages without user input.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SetupDatabase
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Makes sure TS_PARAMETRI_GLOBALI in the session database holds flg_utenteunico_db with
        /// value '1'. The insert adds the row when it is missing, and the update then forces all
        /// its fields, so the result is the same whether or not the row existed. The leading use
        /// statement selects the session database inside the script itself.
        /// </summary>
        private void InsertFlagUtenteUnicoDB(System.Data.OleDb.OleDbConnection con)
        {
            SqlUtil.ExtendedScriptSqlError ExtErr = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;

            string strInsertFlagUtenteUnicoDB = @"
			 use {DB_ESESSIONI} 
			
			 INSERT INTO TS_PARAMETRI_GLOBALI ( cod_parametro, des_valore, des_descrizione, flg_standard, flg_personalizza ) 
			 SELECT 'flg_utenteunico_db', '1', 'Parametro riservato', '1', '1'
			 WHERE NOT EXISTS( SELECT 1 FROM TS_PARAMETRI_GLOBALI WHERE cod_parametro = 'flg_utenteunico_db' )


			  UPDATE TS_PARAMETRI_GLOBALI SET des_valore = '1', des_descrizione = 'Parametro riservato', flg_standard = '1', flg_personalizza = '1'
			 WHERE cod_parametro = 'flg_utenteunico_db'
			 ";

            string DB_ESESSIONI = GetDBESessioni();

            // After the placeholder is filled, tabs and line breaks are removed so the script is
            // sent as one line. The spaces left at the start and end of the source lines keep
            // keywords and statements apart.
            strInsertFlagUtenteUnicoDB = strInsertFlagUtenteUnicoDB.Replace("{DB_ESESSIONI}", DB_ESESSIONI).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", "");
            string strErr = string.Empty;

            InitErrorLog(DB_ESESSIONI);
            // On failure the script and the error go to the log and bErroreSQL is set, then a
            // message box shows the error as well.
            bool bInserito = SqlUtil.ExecCommand(con, DB_ESESSIONI, Options, true, strInsertFlagUtenteUnicoDB, ref strErr, true, ref ExtErr);
            if (!bInserito)
            {
                WriteErrorLog("DATABASE: " + DB_ESESSIONI + " SCRIPT InsertFlagUtenteUnicoDB: ", strInsertFlagUtenteUnicoDB + "\r\n" + "ERRORE:\r\n" + strErr + "\r\n++--++--++--++--++--++--++\r\n");
                bErroreSQL = true;
            }

            if (!bInserito)
            {
                MessageBox.Show("Errore inserimento flag utente unico db su e/: :\r\n" + strErr, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
       

        /// <summary>
        /// Runs when leaving the database-application page forward; a failed connection cancels the
        /// move with a warning. Otherwise each row goes through the checks in a fixed order, each
        /// running only if the previous one passed. The user therefore sees the messages of only
        /// the first failing check on the first failing row, though that single check can show
        /// several. The connection is closed on every exit path.
        /// </summary>
        private void BeforeSwitchFromDatabaseAppNext(EsaWizard.Controls.Wizard.BeforeSwitchPagesEventArgs e)
        {
            string strErr = string.Empty;
            System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection();
            Cursor.Current = Cursors.WaitCursor;

            if (!SqlUtil.ConnectSQLServer(ref con, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strErr))
            {
                SqlUtil.DisconnectSQLServer(ref con);

                MessageBox.Show(string.Format("Errore durante la connessione al server:\r\n\r\n{0}", strErr), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                e.Cancel = true;
                return;
            }

            // Both counters are filled by CheckAllApplicationProperties across all rows and tested
            // after the loop.
            int numCompanyWebService = 0;
            int numCompanyBackground = 0;

            foreach (DataGridViewRow dgvRow in dgvApplication.Rows)
            {
                // colExist marks a database already on the server. CheckDBTipo and
                // CheckPreExistDatabase apply their rules only to rows without it.
                bool bPreExistDatabase = IsChecked("colExist", dgvRow);

                bool bOK = CheckTipoApplicazione(dgvRow);

                //controlli di integrazione application
                if (bOK)
                    bOK = CheckAllApplicationProperties(ref numCompanyWebService, ref numCompanyBackground, dgvRow);


                if (bOK)
                    bOK = CheckDBTipo(bPreExistDatabase, dgvRow);

                // CheckPreExistDatabase is the only check that queries the server, and it runs
                // only after the cell checks above have passed for this row.
                if (bOK)
                    bOK = CheckPreExistDatabase(con, bPreExistDatabase, dgvRow);

                // CheckGriglia compares this row with all the others. Because it runs for every
                // row, each pair is compared from both sides, but the first failure ends the loop.
                if (bOK)
                    bOK = CheckGriglia(dgvRow);
                
                // The failing check has already shown its warning and reset the cursor, so here
                // the page change is only cancelled and the connection closed.
                if (!bOK)
                {
                    SqlUtil.DisconnectSQLServer(ref con);
                    e.Cancel = true;
                    return;
                }
            }
            
            //controllo su web service max 1 qandidato
            if (numCompanyWebService > 1)
            {
                MessageBox.Show("Impossibile legare più di un'azienda al web service",
                                                 Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                SqlUtil.DisconnectSQLServer(ref con);
                e.Cancel = true;
                return;
            }

            //controllo su background max 1 qandidato
            if (numCompanyBackground > 1)
            {
                MessageBox.Show("Scegliere solo un'azienda per il servizio di background",
                                                Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                SqlUtil.DisconnectSQLServer(ref con);
                e.Cancel = true;
                return;
            }

            SqlUtil.DisconnectSQLServer(ref con);
            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Compares row with every other grid row and stops comparing with further rows after the
        /// first row that conflicts. All tests against that conflicting row still run, so several
        /// warnings can appear. Text comparisons trim both sides and are case-sensitive: "DB1 "
        /// equals "DB1", but "db1" does not.
        /// </summary>
        private bool CheckGriglia(DataGridViewRow row)
        {
            bool bOK = true;
            foreach (DataGridViewRow dgvRow in dgvApplication.Rows)
            {
                if (bOK)
                {

                    // The reference comparison skips the row itself. The colAziendaE test below
                    // applies whether or not the other row is ticked in colCheck; the later tests
                    // compare only against ticked rows.
                    if (dgvRow != row)
                    {
                        //controllo non si può scegliere più di un'azienda di produzione dopo attualmente nella stessa riga
                        if (dgvRow.Cells["colAziendaE"].Value != null && row.Cells["colAziendaE"].Value != null &&
                            dgvRow.Cells["colAziendaE"].Value.ToString().Trim() == row.Cells["colAziendaE"].Value.ToString().Trim())
                        {
                            MessageBox.Show("Attenzione: Impossibile associare un'azienda di E/ a più aziende di E/Manufacturing",
                                                         Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Cursor.Current = Cursors.Default;
                            // Focus goes to the conflicting cell of the other row, not to row.
                            dgvApplication.CurrentCell = dgvRow.Cells["colAziendaE"];
                            dgvApplication.BeginEdit(true);
                            bOK = false;
                        }

                        //controllo non ci siano duplicati se la riga non è stata cancellata
                        if (dgvRow.Cells["colCheck"].Value != null && (bool)dgvRow.Cells["colCheck"].Value)
                        {
                            //controllo non si può duplicare il codice azienda dopo attualmente nella stessa riga
                            if (rbTipoInstESIGIP.Checked)
                            {
                                // With rbTipoInstESIGIP checked, both the company code and the
                                // company database must be unique; otherwise only the application
                                // code is compared here.
                                if (dgvRow.Cells["colCodAzienda"].Value != null && row.Cells["colCodAzienda"].Value != null &&
                                    dgvRow.Cells["colCodAzienda"].Value.ToString().Trim() == row.Cells["colCodAzienda"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: Codice azienda duplicato.",
                                                                     Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colCodAzienda"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }

                                //controllo non si può duplicare il nome del database nome azienda attualmente nella stessa riga
                                if (dgvRow.Cells["colDBAzienda"].Value != null && row.Cells["colDBAzienda"].Value != null &&
                                    dgvRow.Cells["colDBAzienda"].Value.ToString().Trim() == row.Cells["colDBAzienda"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: database azienda duplicato.",
                                                                    Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colDBAzienda"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }
                            }
                            else
                            {
                                if (dgvRow.Cells["colCodAppl"].Value != null && row.Cells["colCodAppl"].Value != null &&
                                    dgvRow.Cells["colCodAppl"].Value.ToString().Trim() == row.Cells["colCodAppl"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: Codice applicazione duplicato.",
                                                                     Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colCodAppl"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }
                            }
                            //controllo non si può duplicare il nome del database dopo attualmente nella stessa riga
                            if (!rbTipoInstESIGIP.Checked && dgvRow.Cells["colDatabaseAppl"].Value != null && row.Cells["colDatabaseAppl"].Value != null &&
                                dgvRow.Cells["colDatabaseAppl"].Value.ToString().Trim() == row.Cells["colDatabaseAppl"].Value.ToString().Trim() &&
                                !string.IsNullOrEmpty(dgvRow.Cells["colDatabaseAppl"].Value.ToString()))
                            {
                                // Applies only when rbTipoInstESIGIP is not checked, and only to a
                                // non-empty name, so two rows with empty database names are not
                                // reported.
                                MessageBox.Show("Attenzione: Database applicativo duplicato.",
                                                                Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Cursor.Current = Cursors.Default;
                                dgvApplication.CurrentCell = dgvRow.Cells["colDatabaseAppl"];
                                dgvApplication.BeginEdit(true);
                                bOK = false;
                            }

                            // With checkOrtems on, colOrtemsEnv must differ between ticked rows,
                            // while colOrtemsUsr and colOrtemsConf must be the same on all of
                            // them. A null cell on either side skips that test.
                            if (checkOrtems.Checked)
                            {
                                //controllo non si può duplicare il nome del database dopo attualmente nella stessa riga
                                if (dgvRow.Cells["colOrtemsEnv"].Value != null && row.Cells["colOrtemsEnv"].Value != null &&
                                    dgvRow.Cells["colOrtemsEnv"].Value.ToString().Trim() == row.Cells["colOrtemsEnv"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: Database Tecnico di Ortems duplicato.",
                                                                    Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colOrtemsEnv"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }

                                //controllo che il database utenti sia lo stesso su tutte le righe
                                if (dgvRow.Cells["colOrtemsUsr"].Value != null && row.Cells["colOrtemsUsr"].Value != null &&
                                    dgvRow.Cells["colOrtemsUsr"].Value.ToString().Trim() != row.Cells["colOrtemsUsr"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: Database Utenti di Ortems diverso.",
                                                                    Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colOrtemsUsr"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }

                                //controllo che il database di configurazione sia lo stesso su tutte le righe
                                if (dgvRow.Cells["colOrtemsConf"].Value != null && row.Cells["colOrtemsConf"].Value != null &&
                                    dgvRow.Cells["colOrtemsConf"].Value.ToString().Trim() != row.Cells["colOrtemsConf"].Value.ToString().Trim())
                                {
                                    MessageBox.Show("Attenzione: Database Configurazione di Ortems diverso.",
                                                                    Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    Cursor.Current = Cursors.Default;
                                    dgvApplication.CurrentCell = dgvRow.Cells["colOrtemsConf"];
                                    dgvApplication.BeginEdit(true);
                                    bOK = false;
                                }
                            }
                        }
                    }
                }

            }
            return bOK;
        }

        /// <summary>
        /// Checks only new rows (colExist not ticked) while rbTipoInstESIGIP is checked: the
        /// database to be created must not already exist on the server. When a company code is set,
        /// the company database is looked up; otherwise the application database is. Earlier in the
        /// chain, CheckAllApplicationProperties has already rejected such rows with a null
        /// colDBAzienda, so the ToString call receives a value.
        /// </summary>
        private bool CheckPreExistDatabase(System.Data.OleDb.OleDbConnection con, bool bPreExistDatabase, DataGridViewRow row)
        {
            bool bOK = true;
            if (!bPreExistDatabase && rbTipoInstESIGIP.Checked)
            {
                //controllo non esista il database azienda
                if (row.Cells["colCodAzienda"].Value != null)
                {
                    if (SqlUtil.ExistDatabase(con, row.Cells["colDBAzienda"].Value.ToString()))
                    {
                        MessageBox.Show("Attenzione: Il database " + row.Cells["colDBAzienda"].Value + " è già esistente nel server.",
                                                       Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colDBAzienda"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }
                }
                else if (row.Cells["colDatabaseAppl"].Value != null &&
                    SqlUtil.ExistDatabase(con, row.Cells["colDatabaseAppl"].Value.ToString()))
                {    //controllo non esista il database applicativo
                    MessageBox.Show("Attenzione: Il database " + row.Cells["colDatabaseAppl"].Value + " è già esistente nel server.",
                                                    Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDatabaseAppl"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
            }
            return bOK;
        }

        /// <summary>
        /// Applies only to new rows typed Program.TipoDatabase.eSigip when tipoIntegrazione is
        /// IntegratoConE; such rows must fill colAziendaE. The cast expects the type cell to hold a
        /// string.
        /// </summary>
        private bool CheckDBTipo(bool bPreExistDatabase, DataGridViewRow row)
        {
            bool bOK = true;
            if (row.Cells["colTipoDB"].Value != null && ((string)row.Cells["colTipoDB"].Value).CompareTo(Program.TipoDatabase.eSigip) == 0 &&
                 tipoIntegrazione.CompareTo(SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE) == 0 && !bPreExistDatabase)
            {
                if (row.Cells["colAziendaE"].Value == null)
                {   /*il database non è preesistente tipo e. quindi l'azienda di e/ da linkare  deve esistere in quanto deve essere la proposta di default 
                 e aziende di e/ è diventato sempre più lento , quindi non facciamo estrarre tutti i database poichè così facendo,
                 estraiamo solo quelli necessari*/
                    MessageBox.Show("Specificare il collegamento all'azienda di e/.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colAziendaE"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
            }
            return bOK;
        }

        /// <summary>
        /// Checks the fields that the selected install type needs and adds this row's service ticks
        /// to the counters. When rbTipoInstESIGIP is not checked, it checks application code,
        /// database and description. When it is checked, it checks: a server name if any service
        /// flag is ticked; company code, database and description; colAziendaE when integrated; a
        /// company database different from the application one; and, for ticked rows with
        /// checkOrtems on, the three database names. Each missing field shows its own warning, and
        /// the last one keeps focus.
        /// </summary>
        private bool CheckAllApplicationProperties(ref int numCompanyWebService, ref int numCompanyBackground, DataGridViewRow row)
        {
            bool bOK = true;
            if (!rbTipoInstESIGIP.Checked)
            {
                // All three fields are tested even after one fails, so a row missing all of them
                // shows three warnings and focus ends on colDescrAppl.
                if (row.Cells["colCodAppl"].Value == null)
                {
                    MessageBox.Show("Specificare il codice dell'applicazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colCodAppl"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
                if (row.Cells["colDatabaseAppl"].Value == null)
                {
                    MessageBox.Show("Specificare il nome del database.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDatabaseAppl"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
                if (row.Cells["colDescrAppl"].Value == null)
                {
                    MessageBox.Show("Specificare la descrizione dell'applicazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDescrAppl"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
            }
            else if (rbTipoInstESIGIP.Checked)
            {
                // txtWebServiceServerName is required if any of the three service flags is ticked.
                // This warning does not move focus to a cell.
                if (row.Cells["colWebService"].Value != null && (bool)row.Cells["colWebService"].Value ||
                    row.Cells["colBackground"].Value != null && (bool)row.Cells["colBackground"].Value ||
                    row.Cells["colLogistica"].Value != null && (bool)row.Cells["colLogistica"].Value)
                    if (string.IsNullOrEmpty(txtWebServiceServerName.Text))
                    {
                        MessageBox.Show("Specificare il nome del server.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        bOK = false;
                    }

                // Counted whether or not the row is ticked in colCheck;
                // BeforeSwitchFromDatabaseAppNext rejects a total above one.
                if (row.Cells["colWebService"].Value != null && (bool)row.Cells["colWebService"].Value)
                    numCompanyWebService++;

                if (row.Cells["colBackground"].Value != null && (bool)row.Cells["colBackground"].Value)
                    numCompanyBackground++;

                if (row.Cells["colCodAzienda"].Value == null)
                {
                    MessageBox.Show("Specificare il codice dell'azienda.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colCodAzienda"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }
                if (row.Cells["colDBAzienda"].Value == null)
                {
                    MessageBox.Show("Specificare il nome del database dell'azienda.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDBAzienda"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }

                // With IntegratoConE, every row needs colAziendaE here, new or existing.
                // CheckDBTipo repeats the rule only for new rows typed
                // Program.TipoDatabase.eSigip.
                if (tipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE && row.Cells["colAziendaE"].Value == null)
                {
                    MessageBox.Show("Specificare il collegamento all'azienda di e/.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colAziendaE"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }

                //controllo diversità database
                if (object.Equals(row.Cells["colDBAzienda"].Value, row.Cells["colDatabaseAppl"].Value))
                {
                    // object.Equals also matches two nulls and is case-sensitive: "DB1" against
                    // "DB1" fails, "DB1" against "db1" passes. A row with both cells empty is
                    // reported here as well as above.
                    MessageBox.Show("Specificare un nome database dell'azienda diverso dall'applicazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDBAzienda"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }

                if (row.Cells["colDescAzienda"].Value == null)
                {
                    MessageBox.Show("Specificare la descrizione dell'azienda.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    dgvApplication.CurrentCell = row.Cells["colDescAzienda"];
                    dgvApplication.BeginEdit(true);
                    bOK = false;
                }

                //CONTROLLO CAMPI ORTEMS
                if (((bool)row.Cells["colCheck"].Value) && this.checkOrtems.Checked)
                {
                    // Each of the three database names must be non-empty and at most 15
                    // characters: a 15-character name passes, a 16-character one is rejected.
                    if (row.Cells["colOrtemsConf"].Value == null || row.Cells["colOrtemsConf"].Value.ToString() == string.Empty)
                    {
                        MessageBox.Show("Specificare il nome del database di Configurazione di Ortems.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colOrtemsConf"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }
                    else if (row.Cells["colOrtemsConf"].Value.ToString().Length > 15)
                    {
                        MessageBox.Show("Il nome del database di Configurazione di Ortems non può superare i 15 caratteri", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colOrtemsConf"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }

                    if (row.Cells["colOrtemsUsr"].Value == null || row.Cells["colOrtemsUsr"].Value.ToString() == string.Empty)
                    {
                        MessageBox.Show("Specificare il nome del database Utenti di Ortems.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colOrtemsUsr"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }
                    else if (row.Cells["colOrtemsUsr"].Value.ToString().Length > 15)
                    {
                        MessageBox.Show("Il nome del database Utenti di Ortems non può superare i 15 caratteri", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colOrtemsUsr"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }

                    if (row.Cells["colOrtemsEnv"].Value == null || row.Cells["colOrtemsEnv"].Value.ToString() == string.Empty)
                    {
                        MessageBox.Show("Specificare il nome del database Tecnico di Ortems.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;
                        dgvApplication.CurrentCell = row.Cells["colOrtemsEnv"];
                        dgvApplication.BeginEdit(true);
                        bOK = false;
                    }
                    else
                    {
                        if (row.Cells["colOrtemsEnv"].Value.ToString().Length > 15)
                        {
                            MessageBox.Show("Il nome del database Tecnico di Ortems non può superare i 15 caratteri", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Cursor.Current = Cursors.Default;
                            dgvApplication.CurrentCell = row.Cells["colOrtemsEnv"];
                            dgvApplication.BeginEdit(true);
                            bOK = false;
                        }

                        //controllo che il database tecnico sia specializzato
                        if ((IsChecked("colCheck", row)) && row.Cells["colOrtemsEnv"].Value.ToString().CompareTo(Program.DefaultDatabaseOrtemsEnv) == 0)
                        {
                            // The name must not equal Program.DefaultDatabaseOrtemsEnv exactly; a
                            // longer name that merely starts with it passes.
                            MessageBox.Show(string.Format("Il nome del database Tecnico di Ortems deve essere specializzato. Motivo:{0} non valido."
                                                                 , Program.DefaultDatabaseOrtemsEnv), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Cursor.Current = Cursors.Default;
                            dgvApplication.CurrentCell = row.Cells["colOrtemsEnv"];
                            dgvApplication.BeginEdit(true);
                            bOK = false;
                        }
                    }
                }
            }
            return bOK;
        }

        /// <summary>
        /// Runs first in the chain, so a row without a type gets only this warning and no further
        /// checks.
        /// </summary>
        private bool CheckTipoApplicazione(DataGridViewRow row)
        {
            bool bOK = true;
            if (row.Cells["colTipoDB"].Value == null)
                {
                MessageBox.Show("Specificare il tipo dell'applicazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                dgvApplication.CurrentCell = row.Cells["colTipoDB"];
                dgvApplication.BeginEdit(true);
                bOK = false;
            }
            return bOK;
        }

        /// <summary>
        /// Runs after every page change; comparing NewIndex with OldIndex tells a forward move from
        /// a backward one. In DedicataESIGIPClientOrtems mode, arriving backward on
        /// pageTipoInstallazione, pageTipoIntegrazioneESigip, pageDirectory or pageDatabaseApp
        /// calls Back again, so those pages are passed over. The handler for the page reached then
        /// runs, and the first matching branch returns. Handlers for pageWelcome and pageFinish run
        /// on any move, the integration pages also have a backward handler, and all the others act
        /// only on forward moves.
        /// </summary>
        private void wizardSetup_AfterSwitchPages(object sender, EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            EsaWizard.Controls.WizardPage pageNext = wizardSetup.Pages[e.NewIndex];
            //Versione DedicataESIGIPClientOrtems--> salta all'indietro le pagine che in avanti passano da sole
            if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems && e.NewIndex < e.OldIndex &&
                (pageNext == pageTipoInstallazione || pageNext == pageTipoIntegrazioneESigip || pageNext == pageDirectory || pageNext == pageDatabaseApp))
            {
                wizardSetup.Back();
            }

            //da pagina "Benvenuti" 
            if (pageNext == pageWelcome)            {  AfterSwitchFromWelcome(e); return; }
            //da pagina "Tipo installazione" 
            if (pageNext == pageTipoInstallazione && e.NewIndex > e.OldIndex)    {       AfterSwitchFromTipoInstallazione2Next(e); return;        }
            //da pagina "Tipologia integrazione opzioni" 
            if (pageNext == pageTipoIntegrazioneESigip || pageNext == pageTipoIntegrazioneEFiscali)
            { if (e.NewIndex > e.OldIndex)       {        AfterSwitchFromTipoIntegrazione2Next(e); return;         }}
            //da pagina "Tipologia integrazione opzioni" indietro
            if (pageNext == pageTipoIntegrazioneESigip || pageNext == pageTipoIntegrazioneEFiscali)
            {                if (e.NewIndex < e.OldIndex)                {                    AfterSwitchFromTipoIntegrazione2Previous(e); return;                 }            }
             //direttori
            if (pageNext == pageDirectory && e.NewIndex > e.OldIndex)                {                    AfterSwitchFromDirectory2Next(e); return;               }
            //connection db
            if (pageNext == pageConnectDB && e.NewIndex > e.OldIndex)                {     AfterSwitchFromConnectDB2Next(e); return;                }
            //database di base (eg_sessioni, esigip_decodifiche, esigip_utenteunico)
            if (pageNext == pageDatabaseSys && e.NewIndex > e.OldIndex)             {      AfterSwitchFromDatabaseSys2Next(e); return;               }
            //database esigip
            if (pageNext == pageDatabaseApp && e.NewIndex > e.OldIndex)       {                        AfterSwitchFromDatabase2Next(e); return;            }
            //fase di progress
            if (pageNext == pageProgress && e.NewIndex > e.OldIndex)               {               AfterSwitchFromProgress2Next(e); return;              }
            //chiusura--> pageFinish
            if (pageNext == pageFinish)            {                AfterSwitchFromFinish2Next(e);            }
        }

        /// <summary>
        /// Nothing is done on reaching the welcome page; the dispatcher still returns after calling
        /// this.
        /// </summary>
        private void AfterSwitchFromWelcome(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
        }

        /// <summary>
        /// When no install type is selected yet, selects the one matching
        /// Options.DefaultTipoInstallazione and advances at once, so a preset type passes the page
        /// unseen. Both DedicataESIGIP variants select rbTipoInstESIGIP. If no preset matches, the
        /// page stays for the user. If a type is already selected, only DedicataESIGIPClientOrtems
        /// mode with rbTipoInstESIGIP checked skips forward again.
        /// </summary>
        private void AfterSwitchFromTipoInstallazione2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            //controllo se si è andati prima indietro,poichè non è stato ancora selezionato il tipo installazione e e poi avanti e quindi si ripete l'operazione della pagina tipoistallazione
            if (!rbTipoInstCom.Checked && !rbTipoInstESIGIP.Checked && !rbTipoInstEFISCALI.Checked)
            {
                if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.Comune)
                {
                    rbTipoInstCom.Checked = true;
                    wizardSetup.Next();
                }
                else if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIP ||
                         Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
                {
                    rbTipoInstESIGIP.Checked = true;
                    wizardSetup.Next();
                }
                else if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataEFISCALI)
                {
                    rbTipoInstEFISCALI.Checked = true;
                    wizardSetup.Next();
                }
            }
            else if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems &&
                     rbTipoInstESIGIP.Checked && e.NewIndex > e.OldIndex)
            {
                wizardSetup.Next();
            }
        }

        /// <summary>
        /// When rbTipoInstESIGIP is checked and no integration radio is chosen, a preset default is
        /// selected and the page is skipped with Next. With NonDefinito, rbIntegratoConE is
        /// preselected when Options.RegDBServer is not empty, rbStandAlone otherwise, and the page
        /// stays for the user. With rbTipoInstEFISCALI, only NonDefinito is handled, and choosing
        /// integration also writes IntegratoConE back into Options.DefaultTipoIntegrazione.
        /// </summary>
        private void AfterSwitchFromTipoIntegrazione2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            if (rbTipoInstESIGIP.Checked)
            {

                if (!rbIntegratoConE.Checked && !rbStandAlone.Checked && !rbMetropolis.Checked && !rbExploit.Checked)
                {
                    if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.NonDefinito)
                    {
                        if (this.Options.RegDBServer.Length > 0)
                            this.rbIntegratoConE.Checked = true;
                        else
                            this.rbStandAlone.Checked = true;
                    }
                    else if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE)
                    {
                        rbIntegratoConE.Checked = true;
                        wizardSetup.Next();
                    }
                    else if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.StandAlone)
                    {
                        rbStandAlone.Checked = true;
                        wizardSetup.Next();
                    }
                    else if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.Metropolis)
                    {
                        rbMetropolis.Checked = true;
                        wizardSetup.Next();
                    }
                    else if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.Exploit)
                    {
                        rbExploit.Checked = true;
                        wizardSetup.Next();
                    }
                }
            }
            else if (rbTipoInstEFISCALI.Checked)
            {
                if (Options.DefaultTipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.NonDefinito)
                {
                    if (this.Options.RegDBServer.Length > 0)
                    {
                        rbIntegratoConEEFiscali.Checked = true;
                        Options.DefaultTipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE;
                    }
                    else
                        this.rbStandAloneEFiscali.Checked = true;
                }
            }
            // In DedicataESIGIPClientOrtems mode this page is always passed forward, after the
            // preselection above.
            if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
            {
                wizardSetup.Next();
            }
        }

        /// <summary>
        /// Coming back to an integration page when neither rbTipoInstESIGIP nor rbTipoInstEFISCALI
        /// is checked steps back once more, passing over that page.
        /// </summary>
        private void AfterSwitchFromTipoIntegrazione2Previous(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            if (!rbTipoInstESIGIP.Checked && !rbTipoInstEFISCALI.Checked)
            {
                wizardSetup.Back();
            }
        }

        /// <summary>
        /// Fills the script and temp folder boxes from Options only when they are empty, so values
        /// typed earlier survive going back and forth. In DedicataESIGIPClientOrtems mode the page
        /// is then passed at once.
        /// </summary>
        private void AfterSwitchFromDirectory2Next(EsaWizard.Controls.Wizard.AfterSwitchPagesEventArgs e)
        {
            if (txtDirScript.Text.Length == 0)
                txtDirScript.Text = Options.PathScript;

            if (txtDirTemp.Text.Length == 0)
                txtDirTemp.Text = Options.PathTemp;

            if (Options.DefaultTipoInstallazione == SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems)
            {
                wizardSetup.Next();
            }
        }
    }
}
