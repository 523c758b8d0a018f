/*
 * A modal Windows Forms dialog that copies an existing company into a new company code and
 * database, and links the copy to another company chosen from a second list. The constructor fills
 * the origin list from the FW_ tables and then the target list from TS_AZIENDE, switching the one
 * shared connection to each database and restoring it afterwards. Picking an origin rebuilds the
 * target list without the company the origin is already linked to. Validating handlers and the
 * Duplicate button check the fields, then SqlUtil.ExecuteDuplication does the copy and reports
 * progress through UpdateProgressBar.
 */
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SetupDatabase
{
    public class frmDuplicationCompany : System.Windows.Forms.Form
    {
        #region Properties
        protected SetupDatabaseOptions options;
        public SetupDatabaseOptions Options { get { return options; } }

        /// <summary>
        /// Every query in the form runs on this single connection; each loader switches its
        /// database and puts the previous one back in its finally block.
        /// </summary>
        private OleDbConnection connection = new OleDbConnection();
        /// <summary>
        /// Name of the database that holds FW_ApplicationsCompanies, FW_Applications and
        /// FW_Companies; both GetManufactECompanies and VerifyCompanyE switch to it.
        /// </summary>
        private string databaseESAFramework = String.Empty;
        /// <summary>
        /// Name of the database that holds TS_AZIENDE, read by GetECompanies.
        /// </summary>
        private string databaseESYS = String.Empty;
        /// <summary>
        /// Linked code of the current origin company; GetECompanies leaves the company with this
        /// code out of the target list.
        /// </summary>
        private string companyESelected = String.Empty;
        /// <summary>
        /// Not read by the form itself; it is passed unchanged to SqlUtil.ExecuteDuplication.
        /// </summary>
        private bool chkOrtems;
        #endregion

        #region Costructors
        /// <summary>
        /// Builds only the controls: no list is loaded and the connection is a new, closed
        /// OleDbConnection.
        /// </summary>
        public frmDuplicationCompany()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, because it creates the controls hidden here and
        /// attaches the SelectedIndexChanged handlers. The progress controls stay hidden until the
        /// first progress callback.
        /// </summary>
        public frmDuplicationCompany(OleDbConnection con, string strDatabaseESAFramework, string strDatabaseESYS,string strPathESigip, bool chkOrt)
        {
            this.InitializeComponent();

            lblStateDup.Visible = false;
            prgBar.Visible = false;
            lblAvancedPerc.Visible = false;
            txtPerc.Visible = false;

            this.connection = con;
            this.databaseESAFramework = strDatabaseESAFramework;
            this.databaseESYS = strDatabaseESYS;
            this.chkOrtems = chkOrt;
            // Must run before GetECompanies because it sets companyESelected. Setting its
            // SelectedIndex to 0 also raises SelectedIndexChanged, which already rebuilds the
            // target list; the call on the next line clears and rebuilds it again with the same
            // result.
            GetManufactECompanies();
            GetECompanies();
            //Path temp for backup
            txtPathTemp.Text = strPathESigip;
        }
        
        #endregion

        #region
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown modally closes it and returns Cancel to the
            // caller.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The checks run in a fixed order and the first empty field shows its message and stops;
        /// the copy starts only when every field is filled.
        /// </summary>
        private void btnDuplicate_Click(object sender, EventArgs e)
        {
            string companyEId = string.Empty;
            string companyEDb = string.Empty;

            //Selezione codice azienda E/Manufacturing
            string companyDBManufactOriginId = (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyDBManufactId;
            
            //Inserimento nuova azienda E/Manufacturing
            string companyDBManufactId = this.txtDataBase.Text;
            // The code and database values here come straight from the text boxes; their
            // Validating handlers are what keep them different from the origin's.
            string companyId = this.txtCompanyId.Text;
            string companyDescription = this.txtCompanyDescription.Text;

            //Selezione  azienda Di E/
            string companyManufactOriginId = (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyManufactId;
            // The ToString check skips the empty-string placeholder, which is not a
            // ComboItemCompanyE and would fail the cast below.
            if (this.cmbCompanyE.SelectedItem != null && this.cmbCompanyE.SelectedItem.ToString() != "")
            {
                companyEId = ((frmDuplicationCompany.ComboItemCompanyE)this.cmbCompanyE.SelectedItem).companyEId;
                companyEDb = ((frmDuplicationCompany.ComboItemCompanyE)this.cmbCompanyE.SelectedItem).companyEDb;
            }
            string message = string.Empty;

            // When the origin combo holds only the string placeholder, the "as" cast gives null,
            // so this check catches the no-origin case.
            if (string.IsNullOrEmpty(companyManufactOriginId))
            {
                MessageBox.Show("Non è stato indicato il campo Azienda di origine E/Manufacturing", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (string.IsNullOrEmpty(this.txtCompanyId.Text))
            {
                MessageBox.Show("Non è stato indicato il campo Codice azienda", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (string.IsNullOrEmpty(this.txtCompanyDescription.Text))
            {
                MessageBox.Show("Non è stato indicato il campo Descrizione", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (string.IsNullOrEmpty(this.txtDataBase.Text))
            {
                MessageBox.Show("Non è stato indicato il campo Database", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (string.IsNullOrEmpty(this.txtPathTemp.Text))
            {
                MessageBox.Show("La cartella temporanea per il backup non è stata indicata", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(companyEId))
            {
                MessageBox.Show("Non è stato indicato il campo Azienda di E/", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Esecuzione duplicazione
            if (!SqlUtil.ExecuteDuplication(connection, companyId, companyManufactOriginId, companyDBManufactId, companyDBManufactOriginId, companyEId, companyEDb, companyDescription, databaseESAFramework,this.txtPathTemp.Text,chkOrtems, ref message, UpdateProgressBar))
            {
                // The text filled into message by ExecuteDuplication is appended to the error, and
                // the progress controls are hidden again so a retry starts from a clean state.
                MessageBox.Show("Errore in fase di duplica azienda " + message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblStateDup.Visible = false;
                prgBar.Visible = false;
                lblAvancedPerc.Visible = false;
                txtPerc.Visible = false;
                return;
            }
            else
            {
                // Only the success path sets DialogResult to OK; on failure the dialog stays open
                // so the user can change the fields and try again.
                MessageBox.Show("Procedura di duplicazione terminata con successo", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // chiude il dialogo senza riconvalidare i campi (Close() sotto Mono riconvalida l'azienda di E/, ora collegata)
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Incremento della barra di progressione
        /// </summary>
        /// <param name="value"></param>
        private void UpdateProgressBar(double value)
        {
            // If the callback comes in on a thread other than the one that owns the form,
            // BeginInvoke queues the same call on the UI thread and returns without waiting.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => UpdateProgressBar(value)));
                return;
            }
            // Refresh repaints each control at once rather than at the next message-loop pass,
            // which matters while btnDuplicate_Click is still running on the UI thread.
            lblStateDup.Visible = true;
            lblStateDup.Refresh();

            lblAvancedPerc.Visible = true;
            lblAvancedPerc.Refresh();
            txtPerc.Visible = true;
            txtPerc.Refresh();
            prgBar.Visible = true;
            prgBar.Maximum = 100;
            // value is a fraction of the work done, scaled to 0..100 and truncated: for example
            // 0.375 becomes 37.5, which is cast to 37.
            prgBar.Value = (int)(100.0 * value);
            txtPerc.Text = ((int)(100.0 * value)).ToString();
        }

        /// <summary>
        /// Loads every origin company whose database passes SqlUtil.ExistDatabase into
        /// cmbOriginCompanyManufact, each item showing "code - description".
        /// </summary>
        private void GetManufactECompanies()
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader reader = null;
            
            // The current database name is saved so the finally block can switch back to it.
            string dbConnected = this.connection.Database;

            try
            {
                StringBuilder s = new StringBuilder();
                s.Append(" select FW_ApplicationsCompanies.ApplicationCode AS ApplicationCode");
                s.Append(" , FW_ApplicationsCompanies.CompanyCode AS CompanyCode");
                s.Append(" , FW_Companies.Description AS CompanyDescription");
                s.Append(" , FW_Companies.DBName AS CompanyDBName");
                s.Append(" , FW_Companies.ECompanyCodeLink AS ECompanyCodeLink");
                s.Append(" , FW_Applications.ApplicationType AS ApplicationType");
                s.Append(" , FW_Applications.Description AS ApplicationDescription");
                s.Append(" , FW_Applications.DBName AS ApplicationDBName");
                s.Append(" from FW_ApplicationsCompanies ");
                s.Append(" INNER JOIN FW_Applications ON FW_ApplicationsCompanies.ApplicationCode = FW_Applications.Code ");
                s.Append(" INNER JOIN FW_Companies ON FW_ApplicationsCompanies.CompanyCode = FW_Companies.Code ");
                // Companies with no DBName are left out, so every item carries a database name to
                // check.
                s.Append(" where FW_Companies.DBName is not null ");
                s.Append(" order by FW_Companies.Code");

                // ChangeDatabase returns a connection that replaces the field, so later commands
                // use the switched database.
                this.connection = SqlUtil.ChangeDatabase(connection, this.databaseESAFramework);

                cmd.Connection = connection;
                // A CommandTimeout of 0 lets the command wait with no time limit.
                cmd.CommandTimeout = 0;
                cmd.CommandText = s.ToString();
                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string companyId = reader["CompanyCode"].ToString();
                        string companyDescription = reader["CompanyDescription"].ToString();
                        string companyE = reader["ECompanyCodeLink"].ToString();
                        string companyDB = reader["CompanyDBName"].ToString();

                        //Controllo che il database delle companies esista
                        if (SqlUtil.ExistDatabase(connection, companyDB))
                        {
                            // For example, code "01" with description "Alfa" is shown as "01 -
                            // Alfa", and the same text is what Equals compares.
                            ComboItemCompany item = new ComboItemCompany(string.Format("{0} - {1}", companyId, companyDescription));
                            item.companyManufactId = companyId;
                            item.companyManufactDescription = companyDescription;
                            item.companyDBManufactId = companyDB;
                            item.companyE = companyE;
                            this.cmbOriginCompanyManufact.Items.Add(item);
                        }
                    }
                    //Impostare un defaults
                    if (cmbOriginCompanyManufact.Items.Count > 0)
                    {
                        // Choosing the first item raises SelectedIndexChanged, which fills
                        // txtOriginCompanyE and the target list before the next line runs.
                        cmbOriginCompanyManufact.SelectedIndex = 0;
                        companyESelected = ((frmDuplicationCompany.ComboItemCompany)this.cmbOriginCompanyManufact.SelectedItem).companyE;
                    }
                }
                else
                {
                    // With no rows the list holds just an empty string, which the other methods
                    // treat as no selection.
                    this.cmbOriginCompanyManufact.Items.Clear();
                    this.cmbOriginCompanyManufact.Items.Add(string.Empty);
                }
                return;
            }
            catch (Exception ex)
            {
                // Any error is shown as a warning and the method returns; items added before the
                // failure stay in the list.
                MessageBox.Show(ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                cmd.Dispose();

                // This runs on success, on an early return and on an exception, so the connection
                // always ends on the database it started on.
                this.connection = SqlUtil.ChangeDatabase(connection, dbConnected);
            }
        }

        /// <summary>
        /// Rebuilds the target list from TS_AZIENDE. It returns true after the rows are read and
        /// false when an exception is caught.
        /// </summary>
        private bool GetECompanies()
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader reader = null;

            string dbConnected = this.connection.Database;

            // The list is cleared because this method runs again on every origin change; the empty
            // first entry lets the user leave the target unset.
            cmbCompanyE.Items.Clear();

            cmbCompanyE.Items.Add(string.Empty);
            // The ORDER BY sorts on 0 for ordinary codes and 1 for codes whose first four
            // characters are 'demo', then by code. For example, 'demo1' comes after 'Z01'.
            try
            {
                //Mettere per ultimi i demo
                string command = "select * from TS_AZIENDE order by case when left(cod_azienda, 4) = 'demo' then 1 else 0 end, cod_azienda";
                

                this.connection = SqlUtil.ChangeDatabase(connection, this.databaseESYS);

                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = command;
                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string entCompanyDB = reader["des_database"].ToString();
                        string entCompanyDescription = reader["des_azienda"].ToString() ;

                        //Controllo che il database delle companies esista
                        if (SqlUtil.ExistDatabase(connection, entCompanyDB))
                        {
                            // The company the origin is already linked to is dropped. The match is
                            // on the exact code string, so a null companyESelected drops nothing.
                            if (reader["cod_azienda"].ToString() != companyESelected)
                            { 
                                ComboItemCompanyE item = new ComboItemCompanyE(string.Format("{0} - {1}", reader["cod_azienda"], entCompanyDescription));
                                item.companyEId = reader["cod_azienda"].ToString();
                                item.companyEDescription = entCompanyDescription;
                                item.companyEDb = entCompanyDB;
                                this.cmbCompanyE.Items.Add(item);
                            }
                        }
                    }
                }
                else
                {
                    this.cmbCompanyE.Items.Clear();
                    this.cmbCompanyE.Items.Add(string.Empty);
                }
                // A successful read returns true even when no company passed the database check
                // and only the placeholder remains.
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                cmd.Dispose();

                this.connection = SqlUtil.ChangeDatabase(connection, dbConnected);
            }
        }

        /// <summary>
        /// Returns false when at least one FW_Companies row already links to the selected target
        /// code. It returns true when no row matches, and also when an exception is caught before
        /// any row is read.
        /// </summary>
        private bool VerifyCompanyE()
        {
            bool ret = true;
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader reader = null;
            // The cast needs a ComboItemCompanyE, so both callers first rule out the empty
            // placeholder.
            string companyECod = ((frmDuplicationCompany.ComboItemCompanyE)this.cmbCompanyE.SelectedItem).companyEId;
            string dbConnected = this.connection.Database;

            try
            {
                StringBuilder s = new StringBuilder();
                s.Append(" select FW_ApplicationsCompanies.ApplicationCode AS ApplicationCode");
                s.Append(" , FW_ApplicationsCompanies.CompanyCode AS CompanyCode");
                s.Append(" , FW_Companies.Description AS CompanyDescription");
                s.Append(" , FW_Companies.DBName AS CompanyDBName");
                s.Append(" , FW_Companies.ECompanyCodeLink AS ECompanyCodeLink");
                s.Append(" , FW_Applications.ApplicationType AS ApplicationType");
                s.Append(" , FW_Applications.Description AS ApplicationDescription");
                s.Append(" , FW_Applications.DBName AS ApplicationDBName");
                s.Append(" from FW_ApplicationsCompanies ");
                s.Append(" INNER JOIN FW_Applications ON FW_ApplicationsCompanies.ApplicationCode = FW_Applications.Code ");
                s.Append(" INNER JOIN FW_Companies ON FW_ApplicationsCompanies.CompanyCode = FW_Companies.Code ");
                s.Append(" where FW_Companies.ECompanyCodeLink = ?");
                s.Append(" order by FW_Companies.Code");

                this.connection = SqlUtil.ChangeDatabase(connection, this.databaseESAFramework);

                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = s.ToString();
                // OleDb binds parameters by position to the "?" placeholder, so the name given
                // here does not match anything in the SQL; a null code is sent as an empty string.
                cmd.Parameters.AddWithValue("@companyECod", companyECod ?? string.Empty);
                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Any single returned row is enough to report the code as already linked.
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return ret;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                cmd.Dispose();

                this.connection = SqlUtil.ChangeDatabase(connection, dbConnected);
            }
        }
        #endregion
      
        #region Events
        /// <summary>
        /// Shows the origin's linked code in the read-only box, updates the exclusion key, and
        /// rebuilds the target list, which also drops the current target selection.
        /// </summary>
        private void cmbOriginCompanyManufact_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.txtOriginCompanyE.Text = (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyE;
            companyESelected = (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyE;
            GetECompanies();
        }

        /// <summary>
        /// This handler only warns the user. cmbCompanyE_Validating runs the same checks and is the
        /// one that keeps focus in the combo.
        /// </summary>
        private void cmbCompanyE_SelectedIndexChanged(object sender, EventArgs e)
        {
            string companyEId = String.Empty;
            if (this.cmbCompanyE.SelectedItem != null && this.cmbCompanyE.SelectedItem.ToString() != "")
                companyEId = ((frmDuplicationCompany.ComboItemCompanyE)this.cmbCompanyE.SelectedItem).companyEId;

            // Choosing the empty placeholder also lands here and shows the missing-field message.
            if (string.IsNullOrEmpty(companyEId))
            {
                MessageBox.Show("Non è stato indicato il campo Azienda di E/", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Verifico se l'azienda di E/ selezionata è già collegata, in caso si avvisa l'utente
            if (!VerifyCompanyE())
            {
                MessageBox.Show("L'azienda di E/ selezionata è già linkata con un'azienda E/Manufacturing", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Setting e.Cancel keeps focus in the box until the new code differs from the origin's
        /// code; an empty box passes here and is caught by btnDuplicate_Click.
        /// </summary>
        private void txtCompanyId_Validating(object sender, CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtCompanyId.Text) && this.txtCompanyId.Text == (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyManufactId)
            {
                MessageBox.Show("Il Codice azienda impostato non può essere uguale all'Azienda di origine E/Manufacturing", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Same rule as txtCompanyId_Validating, applied to the database name compared with the
        /// origin's database.
        /// </summary>
        private void txtDataBase_Validating(object sender, CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtDataBase.Text) && this.txtDataBase.Text == (this.cmbOriginCompanyManufact.SelectedItem as frmDuplicationCompany.ComboItemCompany)?.companyDBManufactId)
            {
                MessageBox.Show("Il Database impostato non può essere uguale a quello all'Azienda di origine E/Manufacturing", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Unlike the SelectedIndexChanged handler, this handler cancels validation, so focus
        /// cannot leave the combo while the target is empty or already linked.
        /// </summary>
        private void cmbCompanyE_Validating(object sender, CancelEventArgs e)
        {
            string companyEId = string.Empty;
            if (this.cmbCompanyE.SelectedItem != null && this.cmbCompanyE.SelectedItem.ToString() != "")
                companyEId = ((frmDuplicationCompany.ComboItemCompanyE)this.cmbCompanyE.SelectedItem).companyEId;
            
            if (string.IsNullOrEmpty(companyEId))
            {
                MessageBox.Show("Non è stato indicato il campo Azienda di E/", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }

            //Verifico se l'azienda di E/ selezionata è già collegata, in caso si blocca la selezione e si avvisa l'utente
            if (!VerifyCompanyE())
            {
                MessageBox.Show("L'azienda di E/ selezionata è già linkata con un'azienda E/Manufacturing", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Keeps focus in the box while it is empty, matching the check btnDuplicate_Click makes
        /// before copying.
        /// </summary>
        private void txtPathTemp_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtPathTemp.Text))
            {
                MessageBox.Show("La cartella temporanea per il backup non è stata indicata", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }
        #endregion

        /// <summary>
        /// The picker gets the shared connection. After it closes, its retNodeDir value replaces
        /// the text in the box, and then the picker is disposed.
        /// </summary>
        private void btnBrowsePathTemp_Click(object sender, EventArgs e)
        {
            frmTreeView frm = new frmTreeView(this.connection);
            frm.ShowDialog();
            this.txtPathTemp.Text = frm.retNodeDir;
            frm.Dispose();
        }

        #region Class
        /// <summary>
        /// Combo item for an origin company. ToString gives the display text, and Equals and
        /// GetHashCode both use that same text, so two items with the same code and description
        /// count as equal.
        /// </summary>
        private class ComboItemCompany
        {
            public readonly string Text = string.Empty;

            //Azienda E-Manufacturing
            public string companyManufactId = String.Empty;
            public string companyManufactDescription = String.Empty;
            public string companyDBManufactId = String.Empty;
            /// <summary>
            /// Code from ECompanyCodeLink: it is shown in txtOriginCompanyE and used as
            /// companyESelected to filter the target list.
            /// </summary>
            public string companyE = String.Empty;
            public ComboItemCompany(string Text)
            {
                this.Text = Text;
            }
            public override string ToString()
            {
                return Text;
            }
            public override bool Equals(object obj)
            {
                return obj.ToString() == Text;
            }

            public override int GetHashCode()
            {
                return Text.GetHashCode();
            }
        }

        /// <summary>
        /// Combo item for a target company, with the same text-based ToString, Equals and
        /// GetHashCode as ComboItemCompany.
        /// </summary>
        private class ComboItemCompanyE
        {
            public readonly string Text = string.Empty;

            //Azienda E
            public string companyEId = String.Empty;
            public string companyEDescription = String.Empty;
            /// <summary>
            /// Database name from des_database; btnDuplicate_Click passes it to ExecuteDuplication
            /// as companyEDb.
            /// </summary>
            public string companyEDb = String.Empty;
            public ComboItemCompanyE(string Text)
            {
                this.Text = Text;
            }
            public override string ToString()
            {
                return Text;
            }
            public override bool Equals(object obj)
            {
                return obj.ToString() == Text;
            }

            public override int GetHashCode()
            {
                return Text.GetHashCode();
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Stays null unless the designer adds components that need disposal; Dispose checks it
        /// before use.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblInfo2;
        private System.Windows.Forms.Label lblInfo1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDuplicate;
        private System.Windows.Forms.Label lblOriginCompanyManufact;
        protected System.Windows.Forms.ComboBox cmbOriginCompanyManufact;
        private System.Windows.Forms.ComboBox cmbCompanyE;
        private System.Windows.Forms.Label lblListCompanyE;
        private System.Windows.Forms.TextBox txtDataBase;
        private System.Windows.Forms.Label lblDataBase;
        private System.Windows.Forms.TextBox txtCompanyDescription;
        private System.Windows.Forms.Label lblCompanyDescription;
        private System.Windows.Forms.TextBox txtCompanyId;
        private System.Windows.Forms.Label lblCompanyId;
        private System.Windows.Forms.TextBox txtOriginCompanyE;
        private System.Windows.Forms.Label lblOriginCompanyE;
        private System.Windows.Forms.ProgressBar prgBar;
        private System.Windows.Forms.Label lblStateDup;
        private System.Windows.Forms.TextBox txtPerc;
        private System.Windows.Forms.Label lblAvancedPerc;
        private System.Windows.Forms.Button btnBrowsePathTemp;
        private System.Windows.Forms.TextBox txtPathTemp;
        private System.Windows.Forms.Label lblPathTemp;

        /// <summary>
        /// Disposes designer components only when called with disposing true, then lets the base
        /// Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires the controls. The SelectedIndexChanged and Validating handlers
        /// are attached here, so they are already active when the constructor fills the lists.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDuplicationCompany));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblInfo2 = new System.Windows.Forms.Label();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtPerc = new System.Windows.Forms.TextBox();
            this.lblAvancedPerc = new System.Windows.Forms.Label();
            this.lblStateDup = new System.Windows.Forms.Label();
            this.prgBar = new System.Windows.Forms.ProgressBar();
            this.cmbCompanyE = new System.Windows.Forms.ComboBox();
            this.lblListCompanyE = new System.Windows.Forms.Label();
            this.txtDataBase = new System.Windows.Forms.TextBox();
            this.lblDataBase = new System.Windows.Forms.Label();
            this.txtCompanyDescription = new System.Windows.Forms.TextBox();
            this.lblCompanyDescription = new System.Windows.Forms.Label();
            this.txtCompanyId = new System.Windows.Forms.TextBox();
            this.lblCompanyId = new System.Windows.Forms.Label();
            this.txtOriginCompanyE = new System.Windows.Forms.TextBox();
            this.lblOriginCompanyE = new System.Windows.Forms.Label();
            this.cmbOriginCompanyManufact = new System.Windows.Forms.ComboBox();
            this.lblOriginCompanyManufact = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDuplicate = new System.Windows.Forms.Button();
            this.lblPathTemp = new System.Windows.Forms.Label();
            this.txtPathTemp = new System.Windows.Forms.TextBox();
            this.btnBrowsePathTemp = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.SystemColors.Window;
            this.groupBox2.Controls.Add(this.pictureBox1);
            this.groupBox2.Controls.Add(this.lblInfo2);
            this.groupBox2.Controls.Add(this.lblInfo1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(677, 82);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::SetupDatabase.Properties.Resources.esa;
            this.pictureBox1.Location = new System.Drawing.Point(544, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(121, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // lblInfo2
            // 
            this.lblInfo2.AutoSize = true;
            this.lblInfo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo2.ForeColor = System.Drawing.Color.Black;
            this.lblInfo2.Location = new System.Drawing.Point(12, 58);
            this.lblInfo2.Name = "lblInfo2";
            this.lblInfo2.Size = new System.Drawing.Size(159, 13);
            this.lblInfo2.TabIndex = 1;
            this.lblInfo2.Text = "Selezionare l'azienda da copiare";
            // 
            // lblInfo1
            // 
            this.lblInfo1.AutoSize = true;
            this.lblInfo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo1.Location = new System.Drawing.Point(12, 30);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(98, 13);
            this.lblInfo1.TabIndex = 0;
            this.lblInfo1.Text = "Duplica azienda";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnBrowsePathTemp);
            this.groupBox1.Controls.Add(this.txtPathTemp);
            this.groupBox1.Controls.Add(this.lblPathTemp);
            this.groupBox1.Controls.Add(this.txtPerc);
            this.groupBox1.Controls.Add(this.lblAvancedPerc);
            this.groupBox1.Controls.Add(this.lblStateDup);
            this.groupBox1.Controls.Add(this.prgBar);
            this.groupBox1.Controls.Add(this.cmbCompanyE);
            this.groupBox1.Controls.Add(this.lblListCompanyE);
            this.groupBox1.Controls.Add(this.txtDataBase);
            this.groupBox1.Controls.Add(this.lblDataBase);
            this.groupBox1.Controls.Add(this.txtCompanyDescription);
            this.groupBox1.Controls.Add(this.lblCompanyDescription);
            this.groupBox1.Controls.Add(this.txtCompanyId);
            this.groupBox1.Controls.Add(this.lblCompanyId);
            this.groupBox1.Controls.Add(this.txtOriginCompanyE);
            this.groupBox1.Controls.Add(this.lblOriginCompanyE);
            this.groupBox1.Controls.Add(this.cmbOriginCompanyManufact);
            this.groupBox1.Controls.Add(this.lblOriginCompanyManufact);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 82);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(677, 277);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // txtPerc
            // 
            this.txtPerc.Location = new System.Drawing.Point(205, 161);
            this.txtPerc.Name = "txtPerc";
            this.txtPerc.ReadOnly = true;
            this.txtPerc.Size = new System.Drawing.Size(56, 20);
            this.txtPerc.TabIndex = 20;
            // 
            // lblAvancedPerc
            // 
            this.lblAvancedPerc.Location = new System.Drawing.Point(110, 164);
            this.lblAvancedPerc.Name = "lblAvancedPerc";
            this.lblAvancedPerc.Size = new System.Drawing.Size(95, 13);
            this.lblAvancedPerc.TabIndex = 19;
            this.lblAvancedPerc.Text = "% di avanzamento";
            // 
            // lblStateDup
            // 
            this.lblStateDup.Location = new System.Drawing.Point(15, 185);
            this.lblStateDup.Name = "lblStateDup";
            this.lblStateDup.Size = new System.Drawing.Size(95, 25);
            this.lblStateDup.TabIndex = 18;
            this.lblStateDup.Text = "Stato duplicazione";
            this.lblStateDup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // prgBar
            // 
            this.prgBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.prgBar.Location = new System.Drawing.Point(113, 187);
            this.prgBar.Name = "prgBar";
            this.prgBar.Size = new System.Drawing.Size(552, 28);
            this.prgBar.TabIndex = 17;
            // 
            // cmbCompanyE
            // 
            this.cmbCompanyE.FormattingEnabled = true;
            this.cmbCompanyE.ItemHeight = 13;
            this.cmbCompanyE.Location = new System.Drawing.Point(441, 101);
            this.cmbCompanyE.Name = "cmbCompanyE";
            this.cmbCompanyE.Size = new System.Drawing.Size(224, 21);
            this.cmbCompanyE.TabIndex = 6;
            this.cmbCompanyE.SelectedIndexChanged += new System.EventHandler(this.cmbCompanyE_SelectedIndexChanged);
            this.cmbCompanyE.Validating += new System.ComponentModel.CancelEventHandler(this.cmbCompanyE_Validating);
            // 
            // lblListCompanyE
            // 
            this.lblListCompanyE.AutoSize = true;
            this.lblListCompanyE.Location = new System.Drawing.Point(364, 104);
            this.lblListCompanyE.Name = "lblListCompanyE";
            this.lblListCompanyE.Size = new System.Drawing.Size(71, 13);
            this.lblListCompanyE.TabIndex = 15;
            this.lblListCompanyE.Text = "Azienda di E/";
            // 
            // txtDataBase
            // 
            this.txtDataBase.Location = new System.Drawing.Point(180, 101);
            this.txtDataBase.Name = "txtDataBase";
            this.txtDataBase.Size = new System.Drawing.Size(164, 20);
            this.txtDataBase.TabIndex = 5;
            this.txtDataBase.Validating += new System.ComponentModel.CancelEventHandler(this.txtDataBase_Validating);
            // 
            // lblDataBase
            // 
            this.lblDataBase.AutoSize = true;
            this.lblDataBase.Location = new System.Drawing.Point(12, 104);
            this.lblDataBase.Name = "lblDataBase";
            this.lblDataBase.Size = new System.Drawing.Size(53, 13);
            this.lblDataBase.TabIndex = 13;
            this.lblDataBase.Text = "Database";
            // 
            // txtCompanyDescription
            // 
            this.txtCompanyDescription.Location = new System.Drawing.Point(180, 75);
            this.txtCompanyDescription.Name = "txtCompanyDescription";
            this.txtCompanyDescription.Size = new System.Drawing.Size(164, 20);
            this.txtCompanyDescription.TabIndex = 4;
            // 
            // lblCompanyDescription
            // 
            this.lblCompanyDescription.AutoSize = true;
            this.lblCompanyDescription.Location = new System.Drawing.Point(12, 78);
            this.lblCompanyDescription.Name = "lblCompanyDescription";
            this.lblCompanyDescription.Size = new System.Drawing.Size(62, 13);
            this.lblCompanyDescription.TabIndex = 11;
            this.lblCompanyDescription.Text = "Descrizione";
            // 
            // txtCompanyId
            // 
            this.txtCompanyId.Location = new System.Drawing.Point(180, 49);
            this.txtCompanyId.Name = "txtCompanyId";
            this.txtCompanyId.Size = new System.Drawing.Size(164, 20);
            this.txtCompanyId.TabIndex = 3;
            this.txtCompanyId.Validating += new System.ComponentModel.CancelEventHandler(this.txtCompanyId_Validating);
            // 
            // lblCompanyId
            // 
            this.lblCompanyId.AutoSize = true;
            this.lblCompanyId.Location = new System.Drawing.Point(12, 52);
            this.lblCompanyId.Name = "lblCompanyId";
            this.lblCompanyId.Size = new System.Drawing.Size(80, 13);
            this.lblCompanyId.TabIndex = 9;
            this.lblCompanyId.Text = "Codice azienda";
            // 
            // txtOriginCompanyE
            // 
            this.txtOriginCompanyE.Location = new System.Drawing.Point(441, 13);
            this.txtOriginCompanyE.Name = "txtOriginCompanyE";
            this.txtOriginCompanyE.ReadOnly = true;
            this.txtOriginCompanyE.Size = new System.Drawing.Size(224, 20);
            this.txtOriginCompanyE.TabIndex = 2;
            // 
            // lblOriginCompanyE
            // 
            this.lblOriginCompanyE.AutoSize = true;
            this.lblOriginCompanyE.Location = new System.Drawing.Point(364, 16);
            this.lblOriginCompanyE.Name = "lblOriginCompanyE";
            this.lblOriginCompanyE.Size = new System.Drawing.Size(71, 13);
            this.lblOriginCompanyE.TabIndex = 7;
            this.lblOriginCompanyE.Text = "Azienda di E/";
            // 
            // cmbOriginCompanyManufact
            // 
            this.cmbOriginCompanyManufact.FormattingEnabled = true;
            this.cmbOriginCompanyManufact.Location = new System.Drawing.Point(180, 13);
            this.cmbOriginCompanyManufact.Name = "cmbOriginCompanyManufact";
            this.cmbOriginCompanyManufact.Size = new System.Drawing.Size(164, 21);
            this.cmbOriginCompanyManufact.TabIndex = 1;
            this.cmbOriginCompanyManufact.SelectedIndexChanged += new System.EventHandler(this.cmbOriginCompanyManufact_SelectedIndexChanged);
            // 
            // lblOriginCompanyManufact
            // 
            this.lblOriginCompanyManufact.AutoSize = true;
            this.lblOriginCompanyManufact.Location = new System.Drawing.Point(12, 16);
            this.lblOriginCompanyManufact.Name = "lblOriginCompanyManufact";
            this.lblOriginCompanyManufact.Size = new System.Drawing.Size(162, 13);
            this.lblOriginCompanyManufact.TabIndex = 0;
            this.lblOriginCompanyManufact.Text = "Azienda origine E/Manufacturing";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnCancel);
            this.groupBox3.Controls.Add(this.btnDuplicate);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox3.Location = new System.Drawing.Point(0, 301);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(677, 58);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(590, 19);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDuplicate
            // 
            this.btnDuplicate.Location = new System.Drawing.Point(509, 19);
            this.btnDuplicate.Name = "btnDuplicate";
            this.btnDuplicate.Size = new System.Drawing.Size(75, 23);
            this.btnDuplicate.TabIndex = 0;
            this.btnDuplicate.Text = "Duplica";
            this.btnDuplicate.UseVisualStyleBackColor = true;
            this.btnDuplicate.Click += new System.EventHandler(this.btnDuplicate_Click);
            // 
            // lblPathTemp
            // 
            this.lblPathTemp.AutoSize = true;
            this.lblPathTemp.Location = new System.Drawing.Point(12, 134);
            this.lblPathTemp.Name = "lblPathTemp";
            this.lblPathTemp.Size = new System.Drawing.Size(91, 13);
            this.lblPathTemp.TabIndex = 21;
            this.lblPathTemp.Text = "Temp per backup";
            // 
            // txtPathTemp
            // 
            this.txtPathTemp.Location = new System.Drawing.Point(180, 131);
            this.txtPathTemp.Margin = new System.Windows.Forms.Padding(2);
            this.txtPathTemp.Name = "txtPathTemp";
            this.txtPathTemp.Size = new System.Drawing.Size(451, 20);
            this.txtPathTemp.TabIndex = 7;
            this.txtPathTemp.Validating += new System.ComponentModel.CancelEventHandler(this.txtPathTemp_Validating);
            // 
            // btnBrowsePathTemp
            // 
            this.btnBrowsePathTemp.Location = new System.Drawing.Point(635, 131);
            this.btnBrowsePathTemp.Margin = new System.Windows.Forms.Padding(2);
            this.btnBrowsePathTemp.Name = "btnBrowsePathTemp";
            this.btnBrowsePathTemp.Size = new System.Drawing.Size(30, 19);
            this.btnBrowsePathTemp.TabIndex = 23;
            this.btnBrowsePathTemp.Text = "...";
            this.btnBrowsePathTemp.UseVisualStyleBackColor = true;
            this.btnBrowsePathTemp.Click += new System.EventHandler(this.btnBrowsePathTemp_Click);
            // 
            // frmDuplicationCompany
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 359);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmDuplicationCompany";
            this.Text = "Setup database";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
