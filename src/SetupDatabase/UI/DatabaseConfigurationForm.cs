/*
 * Edits four connection parameters in a modal dialog whose properties read and write the text
 * boxes directly. Values the caller assigns before the form loads are snapshotted in OnLoad.
 * OnFormClosing puts them back unless the dialog ends with OK, so only OK keeps the user's edits.
 * A caller sets the properties, calls ShowDialog, then reads them again.
 */
using System;
using System.Windows.Forms;

namespace SetupDatabase.UI
{
    /// <summary>
    /// Parametri di connessione al database di un'applicazione esterna (server, database, utente, password).
    /// Base comune di PDMConfigurationForm e PowerMESConfigurationForm: ognuna imposta solo il proprio titolo.
    /// Con Annulla (o chiudendo la finestra) i valori tornano quelli impostati prima di ShowDialog.
    /// </summary>
    public class DatabaseConfigurationForm : System.Windows.Forms.Form
    {
        #region Properties
        /// <summary>
        /// Snapshot taken at load, in the order server, database, user, password. It stays null if
        /// the form closes before loading, and then nothing is restored.
        /// </summary>
        private string[] valoriIniziali;

        public string DatabaseServer { get { return txtDatabaseServer.Text; } set { txtDatabaseServer.Text = value; } }
        public string DatabaseName { get { return txtDatabaseName.Text; } set { txtDatabaseName.Text = value; } }
        public string UserName { get { return txtUserName.Text; } set { txtUserName.Text = value; } }
        public string UserPassword { get { return txtUserPassword.Text; } set { txtUserPassword.Text = value; } }
        #endregion

        #region Costructors
        public DatabaseConfigurationForm()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Events
        protected override void OnLoad(EventArgs e)
        {
            // Captures what the caller assigned before showing the dialog; the index order here
            // must match the restore in OnFormClosing.
            valoriIniziali = new string[] { DatabaseServer, DatabaseName, UserName, UserPassword };
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any end other than OK (Annulla, Escape, the close box) restores the snapshot. For
            // example, if the server was A and the user typed B, a cancelled dialog still reads A.
            if (this.DialogResult != DialogResult.OK && valoriIniziali != null)
            {
                DatabaseServer = valoriIniziali[0];
                DatabaseName = valoriIniziali[1];
                UserName = valoriIniziali[2];
                UserPassword = valoriIniziali[3];
            }
            base.OnFormClosing(e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Must be set before Close, since OnFormClosing reads it to decide whether to keep the
            // edits.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region Designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblDatabaseServer;
        private System.Windows.Forms.TextBox txtDatabaseServer;
        private System.Windows.Forms.Label lblDatabaseName;
        private System.Windows.Forms.TextBox txtDatabaseName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblUserPassword;
        private System.Windows.Forms.TextBox txtUserPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton and CancelButton route Enter and Escape through btnOK_Click and
        /// btnCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDatabaseServer = new System.Windows.Forms.Label();
            this.txtDatabaseServer = new System.Windows.Forms.TextBox();
            this.lblDatabaseName = new System.Windows.Forms.Label();
            this.txtDatabaseName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUserPassword = new System.Windows.Forms.Label();
            this.txtUserPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDatabaseServer
            // 
            this.lblDatabaseServer.AutoSize = true;
            this.lblDatabaseServer.Location = new System.Drawing.Point(12, 15);
            this.lblDatabaseServer.Name = "lblDatabaseServer";
            this.lblDatabaseServer.Size = new System.Drawing.Size(90, 13);
            this.lblDatabaseServer.TabIndex = 0;
            this.lblDatabaseServer.Text = "Server database:";
            // 
            // txtDatabaseServer
            // 
            this.txtDatabaseServer.Location = new System.Drawing.Point(120, 12);
            this.txtDatabaseServer.Name = "txtDatabaseServer";
            this.txtDatabaseServer.Size = new System.Drawing.Size(250, 20);
            this.txtDatabaseServer.TabIndex = 1;
            // 
            // lblDatabaseName
            // 
            this.lblDatabaseName.AutoSize = true;
            this.lblDatabaseName.Location = new System.Drawing.Point(12, 41);
            this.lblDatabaseName.Name = "lblDatabaseName";
            this.lblDatabaseName.Size = new System.Drawing.Size(85, 13);
            this.lblDatabaseName.TabIndex = 2;
            this.lblDatabaseName.Text = "Nome database:";
            // 
            // txtDatabaseName
            // 
            this.txtDatabaseName.Location = new System.Drawing.Point(120, 38);
            this.txtDatabaseName.Name = "txtDatabaseName";
            this.txtDatabaseName.Size = new System.Drawing.Size(250, 20);
            this.txtDatabaseName.TabIndex = 3;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(12, 67);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(42, 13);
            this.lblUserName.TabIndex = 4;
            this.lblUserName.Text = "Utente:";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(120, 64);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(250, 20);
            this.txtUserName.TabIndex = 5;
            // 
            // lblUserPassword
            // 
            this.lblUserPassword.AutoSize = true;
            this.lblUserPassword.Location = new System.Drawing.Point(12, 93);
            this.lblUserPassword.Name = "lblUserPassword";
            this.lblUserPassword.Size = new System.Drawing.Size(56, 13);
            this.lblUserPassword.TabIndex = 6;
            this.lblUserPassword.Text = "Password:";
            // 
            // txtUserPassword
            // 
            this.txtUserPassword.Location = new System.Drawing.Point(120, 90);
            this.txtUserPassword.Name = "txtUserPassword";
            this.txtUserPassword.PasswordChar = '*';
            this.txtUserPassword.Size = new System.Drawing.Size(250, 20);
            this.txtUserPassword.TabIndex = 7;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(214, 125);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(295, 125);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DatabaseConfigurationForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(382, 160);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtUserPassword);
            this.Controls.Add(this.lblUserPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtDatabaseName);
            this.Controls.Add(this.lblDatabaseName);
            this.Controls.Add(this.txtDatabaseServer);
            this.Controls.Add(this.lblDatabaseServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseConfigurationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configurazione database";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
