/*
 * Validates each forward step of the database setup wizard, and also sets the edit rules for the
 * application grid and the licensee combo. wizardSetup_BeforeSwitchPages looks at the page being
 * left and calls one handler for it. Each handler reads form controls; when a check fails it shows
 * a message box and sets e.Cancel, which keeps the user on the page, and otherwise it copies the
 * accepted values into Options and the strCurrent… fields. Handlers share form fields: the
 * bPopolaDatabase… flags are set to true whenever server, install type, integration type or
 * database names change, and the strPrev…/bPrev… fields hold the last accepted values for those
 * comparisons. The install-type handler also edits the wizard's page list, putting the matching
 * integration page right after the current one.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Text;
using EsaWizard.Controls;

namespace SetupDatabase
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Locks cells of rows for databases that already exist: when colExist is true and
        /// colVersion is non-empty, every column except the listed checkbox/option columns gets
        /// e.Cancel. It works from CurrentRow and CurrentCell, not from e.RowIndex and
        /// e.ColumnIndex. Rows with no version, or not marked existing, stay fully editable.
        /// </summary>
        private void dgvApplication_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // A null CurrentRow or a cell value that is not a bool makes the casts below throw;
            // the catch turns that into an error message instead of ending the edit handler
            // abruptly.
            try
            {
                if ((dgvApplication.CurrentRow.Cells["colExist"].Value != null))
                {
                    if (((bool)dgvApplication.CurrentRow.Cells["colExist"].Value==true))
                    {
                        if (dgvApplication.CurrentRow.Cells["colVersion"].Value != null)
                        {
                            if (dgvApplication.CurrentRow.Cells["colVersion"].Value.ToString() != string.Empty)
                            {
                                // Example: on an existing row with version text, starting an edit
                                // in colDBAzienda is cancelled, while editing colCheck or
                                // colWebService proceeds.
                                if (dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colCheck"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colWebService"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colBackground"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colLogistica"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colPrecaricaDatiESigip"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colAziendaE"].ColumnIndex && dgvApplication.CurrentCell.ColumnIndex != dgvApplication.CurrentRow.Cells["colOrtemsEnv"].ColumnIndex)
                                {
                                    e.Cancel = true;
                                }

                                ///Le celle delle ortems non devono essere modificabili se il database ha le ortems precaricate
                                if (dgvApplication.CurrentRow.Cells["colExistOrtems"].Value == null || ((bool)dgvApplication.CurrentRow.Cells["colExistOrtems"].Value) == false)
                                {
                                    // Runs after the cancel above, so it overrides it: when the
                                    // database has no Ortems loaded (colExistOrtems null or
                                    // false), the three Ortems columns and colTipoMenu become
                                    // editable again even on an existing row.
                                    if (dgvApplication.CurrentCell == dgvApplication.CurrentRow.Cells["colOrtemsEnv"] || dgvApplication.CurrentCell == dgvApplication.CurrentRow.Cells["colOrtemsConf"] || dgvApplication.CurrentCell == dgvApplication.CurrentRow.Cells["colOrtemsUsr"] || dgvApplication.CurrentCell.ColumnIndex == dgvApplication.CurrentRow.Cells["colTipoMenu"].ColumnIndex)
                                    {
                                        e.Cancel = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore imprevisto" + "\r\n" + ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Replaces every '-' with '_' in the colDBAzienda cell after an edit, e.g. "DB-AZ-01"
        /// becomes "DB_AZ_01". Convert.ToString turns a null cell value into an empty string, so a
        /// cleared cell is written back as "" rather than null. The RowIndex check skips header-row
        /// events.
        /// </summary>
        private void dgvApplication_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                if (e.ColumnIndex == dgvApplication.Columns["colDBAzienda"].Index)
                {
                    string strValue = Convert.ToString(dgvApplication.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                    dgvApplication.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = strValue.Replace('-', '_');
                }
            }

        }
        /// <summary>
        /// Makes colWebService behave like a radio button across rows: after a click on that column
        /// every other row's checkbox is set to false. The clicked row's own value is left to the
        /// grid's normal checkbox toggle.
        /// </summary>
        private void dgvApplication_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                if (e.ColumnIndex == dgvApplication.Columns["colWebService"].Index)
                {
                    // disabilita tutti gli altri check box
                    for (int i = 0; i < dgvApplication.Rows.Count; i++)
                    {
                        if (i != e.RowIndex)
                        {
                            dgvApplication.Rows[i].Cells["colWebService"].Value = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The tooltip shows the full selected text, which a narrow combo may cut off.
        /// </summary>
        private void cmbLicenziatarioE_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(cmbLicenziatarioE, cmbLicenziatarioE.Text);

            // The database list is reloaded only when this flag is false, so filling the combo
            // from code does not set off a reload for each item added.
            if (!bPopolamentoCmbLicenziatarioEInCorso)
            {
                Cursor.Current = Cursors.WaitCursor;
                PopolaDatabaseESAFramework();
                Cursor.Current = Cursors.Default;
            }
        }

        //##################################Gestione dei passaggi di pagina#################################################
        private void wizardSetup_BeforeSwitchPages(object sender, Wizard.BeforeSwitchPagesEventArgs e)
        {
            // Only forward moves (NewIndex greater than OldIndex) are checked; going back to an
            // earlier page never triggers a handler. At most one handler runs per switch, chosen
            // by the page being left.
            WizardPage CurrentPage = wizardSetup.Pages[e.OldIndex];

            // --> Cambio della pagina da Welcome a Tipo installazione
            if (CurrentPage == pageWelcome && e.NewIndex > e.OldIndex)
            {
                // An empty handler leaves e as it is, so leaving the welcome page is never
                // cancelled.
                BeforeSwitchFromWelcome2Next(e);
                return;
            }

            // --> Cambio della pagina da Tipo integrazione alla pagina successiva
            if ((CurrentPage == pageTipoIntegrazioneESigip || CurrentPage == pageTipoIntegrazioneEFiscali) && e.NewIndex > e.OldIndex)
            {
                // The same handler serves both integration pages; it tells them apart through the
                // install-type radio buttons, not through the page.
                BeforeSwitchFromTipoIntegrazione2Next(e);
                return;
            }

            // --> Cambio della pagina da Directory a tipo installazione
            if (CurrentPage == pageDirectory && e.NewIndex > e.OldIndex)
            {
                BeforeSwitchFromDirectory2Next(e);
                return;
            }


            // --> Cambio della pagina da tipo installazione a  connessione al database
            if (CurrentPage == pageTipoInstallazione && e.NewIndex > e.OldIndex)
            {
                // This handler may change e.NewIndex to send the wizard to an integration page it
                // has just inserted.
                BeforeSwitchFromTipoInstallazione2Next(e);
                return;
            }


            // --> Cambio della pagina da connessione DB a Database Sys
            if (CurrentPage == pageConnectDB && e.NewIndex > e.OldIndex)
            {
                BeforeSwitchFromConnectDB2Next(e);
                return;
            }


            // --> Cambio della pagina da Database Sys a Database App
            if (CurrentPage == pageDatabaseSys && e.NewIndex > e.OldIndex)
            {
                BeforeSwitchFromDatabaseSysNext(e);
                return;
            }

            // --> Cambio della pagina da DatabaseApp a Login
            if (CurrentPage == pageDatabaseApp && e.NewIndex > e.OldIndex)
            {
                // Last branch, so no return is needed; leaving any other page, or moving back,
                // passes through unchanged.
                BeforeSwitchFromDatabaseAppNext(e);
            }
        }

        private void BeforeSwitchFromWelcome2Next(Wizard.BeforeSwitchPagesEventArgs e)
        {
        }

        /// <summary>
        /// First resets everything to stand-alone (no E link group, no colAziendaE column, name
        /// "Stand-alone"), then applies the checked option. Because the first matching radio
        /// returns, any path that matches nothing keeps these defaults; that includes
        /// rbTipoInstCom, where neither product radio is checked. The previous integration type is
        /// kept so that the repopulate flags are raised only on a real change.
        /// </summary>
        private void BeforeSwitchFromTipoIntegrazione2Next(Wizard.BeforeSwitchPagesEventArgs e)
        {
            // Read before the reset on the next line, because the reset overwrites
            // tipoIntegrazione.
            var tipoIntegrazionePrecedente = tipoIntegrazione;
            tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.StandAlone;
            gbLinkE.Visible = false;
            colAziendaE.Visible = false;
            strCurrentERPName = "Stand-alone";

            // --> Tipo di installazione E/Manufacturing
            btnUteUnico.Visible = false;
            if (rbTipoInstESIGIP.Checked)
            {
                btnUteUnico.Visible = true;
                // With no option chosen the switch is cancelled, but execution goes on; no radio
                // matches below, so the stand-alone defaults set above stay in place.
                if (!rbExploit.Checked && !rbMetropolis.Checked && !rbStandAlone.Checked && !rbIntegratoConE.Checked)
                {
                    MessageBox.Show("Selezionare una opzione di integrazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                }

                // Example: moving from Metropolis to "integrated with E" differs from the previous
                // type, so all three bPopolaDatabase flags become true; choosing E again on a
                // later pass leaves them untouched.
                if (rbIntegratoConE.Checked)
                {
                    if (tipoIntegrazionePrecedente != SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE)
                    {
                        bPopolaDatabaseApp = true;
                        bPopolaDatabaseESYS = true;
                        bPopolaDatabaseESASession = true;
                    }

                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE;
                    gbLinkE.Visible = true;
                    colAziendaE.Visible = true;
                    strCurrentERPName = "E";
                    return;
                }

                if (rbStandAlone.Checked)
                {
                    if (tipoIntegrazionePrecedente != SetupDatabaseOptions.enTipoIntegrazione.StandAlone)
                    {
                        bPopolaDatabaseApp = true;
                        bPopolaDatabaseESYS = true;
                        bPopolaDatabaseESASession = true;
                    }

                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.StandAlone;
                    gbLinkE.Visible = false;
                    colAziendaE.Visible = false;
                    this.strCurrentERPName = "Stand-alone";
                    return;
                }

                if (rbMetropolis.Checked)
                {
                    if (tipoIntegrazionePrecedente != SetupDatabaseOptions.enTipoIntegrazione.Metropolis)
                    {
                        bPopolaDatabaseApp = true;
                        bPopolaDatabaseESYS = true;
                        bPopolaDatabaseESASession = true;
                    }

                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.Metropolis;
                    gbLinkE.Visible = false;
                    colAziendaE.Visible = false;
                    this.strCurrentERPName = "Metropolis";
                    return;
                }

                if (rbExploit.Checked)
                {
                    if (tipoIntegrazionePrecedente != SetupDatabaseOptions.enTipoIntegrazione.Exploit)
                    {
                        bPopolaDatabaseApp = true;
                        bPopolaDatabaseESYS = true;
                        bPopolaDatabaseESASession = true;
                    }

                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.Exploit;
                    gbLinkE.Visible = false;
                    colAziendaE.Visible = false;
                    this.strCurrentERPName = "Exploit";
                    return;
                }
            }
            else if (rbTipoInstEFISCALI.Checked)
            {
                // --> Tipo di installazione eFiscali
                btnUteUnico.Visible = false;
                // In the eFiscali branch, the integrated choice sets the repopulate flags every
                // time, with no comparison against the previous type.
                if (rbIntegratoConEEFiscali.Checked)
                {
                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE;
                    bPopolaDatabaseApp = true;
                    bPopolaDatabaseESYS = true;
                    bPopolaDatabaseESASession = true;
                    gbLinkE.Visible = true;
                    // This branch is reached only with rbTipoInstEFISCALI checked, so this test is
                    // true and colAziendaE stays hidden while the E link group is shown.
                    if (rbTipoInstEFISCALI.Checked)
                    {
                        colAziendaE.Visible = false;
                    }
                    else
                    {
                        colAziendaE.Visible = true;
                    }
                    strCurrentERPName = "E";
                    return;
                }

                // Stand-alone eFiscali only sets the type; the flags stay as they were, and the
                // visibility and name defaults come from the reset at the top.
                if (rbStandAloneEFiscali.Checked)
                {
                    tipoIntegrazione = SetupDatabaseOptions.enTipoIntegrazione.StandAlone;
                }
            }
        }

        /// <summary>
        /// Checks the script and temp folders in order and stops at the first failure, putting
        /// focus on the box at fault. Options.PathScript and PathTemp are written only after every
        /// check passes, so a cancelled step leaves the previous paths in Options.
        /// </summary>
        private void BeforeSwitchFromDirectory2Next(Wizard.BeforeSwitchPagesEventArgs e)
        {
            string strMessage = string.Empty;

            // --> Selezione della directory radice degli script
            txtDirScript.Text = txtDirScript.Text.Trim();
            if (txtDirScript.Text.Length == 0)
            {
                MessageBox.Show("Selezionare la directory degli script.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirScript.Focus();
                e.Cancel = true;
                return;
            }

            if (!Directory.Exists(txtDirScript.Text))
            {
                MessageBox.Show("Directory " + txtDirScript.Text + " inesistente.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirScript.Focus();
                e.Cancel = true;
                return;
            }

            // The script root must contain subfolders named after the ESASession and ESAFramework
            // default databases; an existing folder without them is rejected.
            if (!Directory.Exists(Path.Combine(txtDirScript.Text, Program.DefaultDatabaseESASession)))
            {
                MessageBox.Show("Directory errata: " + txtDirScript.Text, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirScript.Focus();
                e.Cancel = true;
                return;
            }

            if (!Directory.Exists(Path.Combine(txtDirScript.Text, Program.DefaultDatabaseESAFramework)))
            {
                MessageBox.Show("Directory errata: " + txtDirScript.Text + " errata.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirScript.Focus();
                e.Cancel = true;
                return;
            }

            // --> Selezione della directory temporanea
            txtDirTemp.Text = txtDirTemp.Text.Trim();
            if (txtDirTemp.Text.Length == 0)
            {
                MessageBox.Show("Selezionare la directory temporanea.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirTemp.Focus();
                e.Cancel = true;
                return;
            }

            if (!Directory.Exists(txtDirTemp.Text))
            {
                MessageBox.Show("Directory " + txtDirTemp.Text + " inesistente.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirTemp.Focus();
                e.Cancel = true;
                return;
            }
            // InitLogPath reports its failure reason through strMessage, which is appended to the
            // message shown.
            if (!InitLogPath(txtDirTemp.Text, ref strMessage))
            {
                MessageBox.Show("Directory " + txtDirTemp.Text + " errata." + "\r\n" + strMessage, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDirTemp.Focus();
                e.Cancel = true;
                return;
            }

            // The product subfolders found under the script root decide which install types are
            // offered. For a missing one the radio is unchecked and its availability flag cleared,
            // so a stale earlier choice cannot carry forward.
            if (Directory.Exists(Path.Combine(txtDirScript.Text, Program.TipoDatabase.eSigip)))
            {
                this.bInstallazione_ESIGIP_Presente = true;
            }
            else
            {
                this.rbTipoInstESIGIP.Checked = false;
                this.bInstallazione_ESIGIP_Presente = false;
            }

            if (Directory.Exists(Path.Combine(txtDirScript.Text, Program.TipoDatabase.eFiscali)))
            {
                this.bInstallazione_EFISCALI_Presente = true;
            }
            else
            {
                this.rbTipoInstEFISCALI.Checked = false;
                this.bInstallazione_EFISCALI_Presente = false;
            }

            // Passes if at least one of the two product folders exists; with neither, the step is
            // cancelled and Options is not updated.
            if (!(this.bInstallazione_ESIGIP_Presente || this.bInstallazione_EFISCALI_Presente))
            {
                MessageBox.Show("Nessun tipo di installazione disponibile nella directory degli script " + txtDirScript.Text, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
                return;
            }
            Options.PathScript = txtDirScript.Text;
            Options.PathTemp = txtDirTemp.Text;
        }

        /// <summary>
        /// Requires one of the three install types. On a change of product it resets colTipoDB in
        /// every grid row and raises the repopulate flags. It then swaps in the matching
        /// integration page and redirects the wizard to it.
        /// </summary>
        private void BeforeSwitchFromTipoInstallazione2Next(Wizard.BeforeSwitchPagesEventArgs e)
        {
            // --> Selezione del tipo di installazione
            if (!rbTipoInstESIGIP.Checked && !rbTipoInstEFISCALI.Checked && !rbTipoInstCom.Checked)
            {
                MessageBox.Show("Selezionare il tipo di installazione.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
                return;
            }

            // Cancellazione di tipoDB in dgvApplication se la scelta del tipo di installazione cambia
            if ((bPrevCheckInstESIGIP != rbTipoInstESIGIP.Checked) || (bPrevCheckInstEFISCALI != rbTipoInstEFISCALI.Checked))
            {
                bPopolaDatabaseESASession = true;
                bPopolaDatabaseApp = true;
                for (int i = 0; i < dgvApplication.Rows.Count; i++)
                {
                    if (rbTipoInstESIGIP.Checked || rbTipoInstCom.Checked)
                    {
                        dgvApplication.Rows[i].Cells["colTipoDB"].Value = Program.TipoDatabase.eSigip;
                    }

                    // When rbTipoInstCom is checked both conditions hold, so the second assignment
                    // runs last and each row ends with eFiscali in colTipoDB.
                    if (rbTipoInstEFISCALI.Checked || rbTipoInstCom.Checked)
                    {
                        dgvApplication.Rows[i].Cells["colTipoDB"].Value = Program.TipoDatabase.eFiscali;
                    }
                }

                // Stored only inside this block, so the next pass compares against the last choice
                // that caused a reset.
                bPrevCheckInstESIGIP = rbTipoInstESIGIP.Checked;
                bPrevCheckInstEFISCALI = rbTipoInstEFISCALI.Checked;
            }

            // --> Tipo di installazione eFiscali
            if (rbTipoInstEFISCALI.Checked)
            {
                btnUteUnico.Visible = false;
                // Only one integration page is kept in the wizard: the other product's page is
                // removed before this one is added.
                if (wizardSetup.Pages.Contains(pageTipoIntegrazioneESigip))
                {
                    wizardSetup.Pages.Remove(pageTipoIntegrazioneESigip);
                }

                if (!wizardSetup.Pages.Contains(pageTipoIntegrazioneEFiscali))
                {
                    // Inserted right after the current page, and NewIndex is then taken from its
                    // real position. Example: leaving a page at index 2 inserts the eFiscali
                    // integration page at 3 and moves to 3.
                    wizardSetup.Pages.Insert(e.OldIndex + 1, pageTipoIntegrazioneEFiscali);
                }
                e.NewIndex = wizardSetup.Pages.IndexOf(pageTipoIntegrazioneEFiscali);
                return;
            }

            // --> Tipo di installazione E/Manufacturing
            if (rbTipoInstESIGIP.Checked)
            {
                btnUteUnico.Visible = true;
                if (wizardSetup.Pages.Contains(pageTipoIntegrazioneEFiscali))
                {
                    wizardSetup.Pages.Remove(pageTipoIntegrazioneEFiscali);
                }

                // The install path label is updated only when an E/Manufacturing path is known;
                // otherwise it keeps its old text.
                if (Options.PathESigip != null)
                {
                    this.labelPath.Text = "Installazione di E/Manufacturing in: " + Options.PathESigip;
                }

                if (!wizardSetup.Pages.Contains(pageTipoIntegrazioneESigip))
                {
                    wizardSetup.Pages.Insert(e.OldIndex + 1, pageTipoIntegrazioneESigip);
                }
                e.NewIndex = wizardSetup.Pages.IndexOf(pageTipoIntegrazioneESigip);
                return;
            }
        }

        /// <summary>
        /// Checks the server name, and the user when SQL authentication is used, then tests a real
        /// connection. Server, auth mode, user and password go into Options only after the test
        /// succeeds, so later pages connect with tested settings.
        /// </summary>
        private void BeforeSwitchFromConnectDB2Next(Wizard.BeforeSwitchPagesEventArgs e)
        {
             string strMessage = string.Empty;

            // --> Selezione delle informazioni di connessione al database
            cmbDBServer.Text = cmbDBServer.Text.Trim();
            txtUser.Text = txtUser.Text.Trim();

            if (cmbDBServer.Text.Length == 0)
            {
                MessageBox.Show("Selezionare il database server.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                cmbDBServer.Focus();
                e.Cancel = true;
                return;
            }

            // With Windows authentication the user name is not required.
            if (!cbWinAut.Checked)
            {
                if (txtUser.Text.Length == 0)
                {
                    MessageBox.Show("Selezionare un utente amministrativo.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    txtUser.Focus();
                    e.Cancel = true;
                    return;
                }
            }

            Cursor.Current = Cursors.WaitCursor;
            // The wait cursor is set back to default on both the failure and the success path.
            if (SqlUtil.TestConnection(cmbDBServer.Text, txtUser.Text, txtPwd.Text, cbWinAut.Checked, true, ref strMessage))
            {
                Options.Server = cmbDBServer.Text;
                Options.BWinAut = cbWinAut.Checked;
                Options.User= txtUser.Text;
                Options.Password = txtPwd.Text;
            }
            else
            {
                MessageBox.Show("Errore durante la connessione alla base dati:" + "\r\n" + strMessage, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                Cursor.Current = Cursors.Default;
                return;
            }
            Cursor.Current = Cursors.Default;

            // Aggiornamento sulla variabile di memoria globale del server selezionato
            if (strPrevServer != cmbDBServer.Text)
            {
                strPrevServer = cmbDBServer.Text;
                bPopolaDatabaseApp = true;//Devo ripopolare la lista ortems dei database
                bPopolaDatabaseESYS = true;
                bPopolaDatabaseESASession = true; 
                strCurrentServer = strPrevServer;
            }
        }

        /// <summary>
        /// Validates the ESASession and ESAFramework names against the target server, then
        /// publishes the licensee and database choices into the strCurrent… fields. One OleDb
        /// connection is opened here. Each early return disconnects it and sets the cursor back
        /// first, and so does the normal end.
        /// </summary>
        private void BeforeSwitchFromDatabaseSysNext(Wizard.BeforeSwitchPagesEventArgs e)
        {
            string strMessage = string.Empty;
            ComboItemLicenziatario selLicenziatario = null;
            OleDbConnection cnnServer = new OleDbConnection();


            // --> Selezione del nome del database di ESASession
            cmbESASession.Text = cmbESASession.Text.Trim();
            if (cmbESASession.Text.Length == 0)
            {
                MessageBox.Show("Digitare il nome del database ESASession.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                cmbESASession.Focus();
                e.Cancel = true;
                return;
            }

            // --> Selezione del nome del database di Framework
            cmbESAFramework.Text = cmbESAFramework.Text.Trim();
            if (cmbESAFramework.Text.Length == 0)
            {
                MessageBox.Show("Digitare il nome del database ESAFramework.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                cmbESAFramework.Focus();
                e.Cancel = true;
                return;
            }

            // The target server comes from the selected E licensee if there is one, else from the
            // server accepted on the connection page. Credentials always come from Options.
            if (cmbLicenziatarioE.SelectedItem != null)
            {
                selLicenziatario = (ComboItemLicenziatario)cmbLicenziatarioE.SelectedItem;
                strCurrentServer = selLicenziatario.Server;
            }
            else
            {
                strCurrentServer = Options.Server;
            }

            Cursor.Current = Cursors.WaitCursor;
            if (!SqlUtil.ConnectSQLServer(ref cnnServer, strCurrentServer, Options.User, Options.Password, Options.BWinAut, ref strMessage))
            {
                SqlUtil.DisconnectSQLServer(ref cnnServer);
                MessageBox.Show("Errore durante la connessione al server:" + "\r\n\r\n" + strMessage, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                e.Cancel = true;
                return;
            }

            // Aggiornamento database ESASession
            if (SqlUtil.ExistDatabase(cnnServer, cmbESASession.Text))
            {
                if (SqlUtil.GetDatabaseVersion( strCurrentServer, cmbESASession.Text, Program.DefaultDatabaseESASession, Options).Length == 0)
                {
                    SqlUtil.DisconnectSQLServer(ref cnnServer);
                    MessageBox.Show("Il database " + cmbESASession.Text + " è già presente ma non è possibile determinare la versione (tipo db ESASession).", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    e.Cancel = true;
                    return;
                }
            }

            if (SqlUtil.ExistDatabase(cnnServer, cmbESAFramework.Text))
            {
                if (SqlUtil.GetDatabaseVersion(strCurrentServer, cmbESAFramework.Text,  Program.DefaultDatabaseESAFramework, Options).Length == 0)
                {
                    SqlUtil.DisconnectSQLServer(ref cnnServer);
                    MessageBox.Show("Il database " + cmbESAFramework.Text + " è già presente ma non è possibile determinare la versione (tipo db: ESAFramework).", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    e.Cancel = true;
                    return;
                }
            }


            // Guards against mixing products: when the Framework database exists and neither the
            // application check nor the application-companies check confirms the chosen product,
            // the step is cancelled. A Framework database that does not exist yet skips the check.
            if ((rbTipoInstESIGIP.Checked && SqlUtil.ExistDatabase(cnnServer, cmbESAFramework.Text) && !VerificaFW_Application(cnnServer, cmbESAFramework.Text, Program.TipoDatabase.eSigip) && !VerificaFW_ApplicationCompanies(cnnServer, cmbESAFramework.Text, Program.TipoDatabase.eSigip)))
            {
                SqlUtil.DisconnectSQLServer(ref cnnServer);
                MessageBox.Show("Si sta cercando di installare E/Manufacturing su installazione eFiscali.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                e.Cancel = true;
                return;
            }



            if ((rbTipoInstEFISCALI.Checked && SqlUtil.ExistDatabase(cnnServer, cmbESAFramework.Text) && !VerificaFW_Application(cnnServer, cmbESAFramework.Text, Program.TipoDatabase.eFiscali) && !VerificaFW_ApplicationCompanies(cnnServer, cmbESAFramework.Text, Program.TipoDatabase.eFiscali)))
            {
                SqlUtil.DisconnectSQLServer(ref cnnServer);
                MessageBox.Show("Si sta cercando di installare eFiscali su una installazione E/Manufacturing.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Cursor.Current = Cursors.Default;
                e.Cancel = true;
                return;
            }

            if (tipoIntegrazione == SetupDatabaseOptions.enTipoIntegrazione.IntegratoConE)
            {
                // The name is read once for the existence check; the error message calls
                // GetDBESessioni again.
                string strDatabaseAliasName = GetDBESessioni();

                if (!SqlUtil.ExistDatabase(cnnServer, strDatabaseAliasName))
                {
                    SqlUtil.DisconnectSQLServer(ref cnnServer);
                    MessageBox.Show("Database sessioni di e/ (" + GetDBESessioni() + ") inesistente.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    e.Cancel = true;
                    return;
                }

                if (this.rbTipoInstESIGIP.Checked)
                {
                    // Counts rows showing that the single DB login is set up: a non-empty user
                    // code, a non-empty password, and the flag set to '1'. Three or more are
                    // needed to continue. Example: user and password filled but flag '0' gives a
                    // count of 2, so the step is cancelled.
                    string sCommand = "SELECT count(1) FROM TS_PARAMETRI_GLOBALI WHERE (cod_parametro = 'cod_utenteunico_db' AND des_valore <> '') OR (cod_parametro = 'des_passwordunico_db' AND des_valore <> '')OR (cod_parametro = 'flg_utenteunico_db' and des_valore = '1')";
                    OleDbCommand myCommand = new OleDbCommand();
                    // Connessione al database Sessioni ESIGIP
                    cnnServer = SqlUtil.ChangeDatabase(cnnServer, strDatabaseAliasName);
                    myCommand.Connection = cnnServer;
                    // A timeout of 0 lets the query wait with no time limit.
                    myCommand.CommandTimeout = 0;
                    myCommand.CommandText = sCommand;
                    if (((int)myCommand.ExecuteScalar()) < 3)
                    {
                        StringBuilder sMessage = new StringBuilder();
                        sMessage.Append("Attenzione, si sta tentando di installare E/Manufacturing integrato ad E/ ");
                        sMessage.Append("senza avere creato la login unica di connessione al database. \r ");
                        sMessage.Append("Impossibile continuare. \r");
                        sMessage.Append("Abilitare l'operazione cliccando su Abilita utente unico su E/. \r");
                        sMessage.Append("Creare l'utente unico di DB dalla Gestione Utenti Profili di E/, \r");
                        sMessage.Append("Impostazioni globali, ");
                        sMessage.Append("sezione Login unica di connessione al database.");
                        SqlUtil.DisconnectSQLServer(ref cnnServer);

                        MessageBox.Show(sMessage.ToString(), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Cursor.Current = Cursors.Default;

                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Verifica esistenza del database
            if (cmbLicenziatarioE.SelectedItem != null)
            {
                selLicenziatario = (ComboItemLicenziatario)cmbLicenziatarioE.SelectedItem;
                if (!SqlUtil.ExistDatabase(cnnServer, selLicenziatario.DBSistema))
                {
                    SqlUtil.DisconnectSQLServer(ref cnnServer);
                    MessageBox.Show("Database sistema di e/ (" + selLicenziatario.DBSistema + ") inesistente.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Cursor.Current = Cursors.Default;
                    e.Cancel = true;
                    return;
                }
            }

            // Blocco di cancellazione del database se non si vuole sovrascrivere il database esistente
            if ((this.bESAFrameworkCheckNew) && (SqlUtil.ExistDatabase(cnnServer, cmbESAFramework.Text)))
            {
                SqlUtil.DisconnectSQLServer(ref cnnServer);
                MessageBox.Show("Attenzione: Il database di sistema " + cmbESAFramework.Text + " è già presente nel server.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmbESAFramework.Focus();
                Cursor.Current = Cursors.Default;
                e.Cancel = true;
                return;
            }


            // Aggiornamento sulla variabile di memoria globale del database selezionato
            if (strPrevDBEsaSession != cmbESASession.Text || strPrevDBEsaFramework != cmbESAFramework.Text)
            {
                strPrevDBEsaSession = cmbESASession.Text;
                strPrevDBEsaFramework = cmbESAFramework.Text;
                bPopolaDatabaseApp = true;//Devo ripopolare la lista ortems dei database
            }

            if (cmbLicenziatarioE.SelectedItem != null)
            {
                // With a licensee, its server and its E sessions and system databases become the
                // current ones, and a change of system database also forces the application list
                // to be rebuilt.
                selLicenziatario = (ComboItemLicenziatario)cmbLicenziatarioE.SelectedItem;
                strCurrentCodLicenziatario = selLicenziatario.CodLicenziatario;
                strCurrentDesLicenziatario = selLicenziatario.RagSociale;
                strCurrentServer = selLicenziatario.Server;
                strCurrentDatabaseESESSIONI = selLicenziatario.DBSessioni;
                strCurrentDatabaseESYS = selLicenziatario.DBSistema;
                strCurrentDatabaseESASession = cmbESASession.Text;
                strCurrentDatabaseESAFramework = cmbESAFramework.Text;
                if (strPrevDBSys != strCurrentDatabaseESYS)
                {
                    strPrevDBSys = strCurrentDatabaseESYS;
                    bPopolaDatabaseApp = true;//Devo ripopolare la lista ortems dei database
                }
            }
            else
            {
                // Without a licensee, a fixed base licensee code and description are used and the
                // E database names are cleared, so later steps see no E databases.
                strCurrentCodLicenziatario = "LICENZIATARIO_BASE";
                strCurrentDesLicenziatario = "Licenziatario base";
                strCurrentServer = Options.Server;
                strCurrentDatabaseESESSIONI = string.Empty;
                strCurrentDatabaseESYS = string.Empty;
                strCurrentDatabaseESASession = cmbESASession.Text;
                strCurrentDatabaseESAFramework = cmbESAFramework.Text;
            }


            // The normal exit closes the connection opened above, as every early return does.
            SqlUtil.DisconnectSQLServer(ref cnnServer);
            Cursor.Current = Cursors.Default;
        }
    }
}
