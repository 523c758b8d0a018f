/*
 * Asks for the name of a new database as a fixed, read-only prefix plus a typed part, and stores
 * their concatenation in DatabaseRet when OK is pressed. Setting Prefix or DatabaseRet calls
 * ShowDatabaseName, which shows in the editable box only the part of DatabaseRet after the prefix,
 * so the two can be set in either order. Only OK writes DatabaseRet, so cancelling leaves it as it
 * was.
 */
using System;
using System.Windows.Forms;

namespace SetupDatabase
{
    /// <summary>
    /// Richiesta del nome di un nuovo database: il nome restituito è Prefix + nome digitato.
    /// </summary>
    public class dlgNewDatabase : System.Windows.Forms.Form
    {
        #region Properties
        private string prefix = string.Empty;
        private string databaseRet = string.Empty;

        /// <summary>Prefisso fisso del nome (es. "ESASession_"), mostrato davanti alla casella del nome.</summary>
        public string Prefix
        {
            get { return prefix; }
            set
            {
                // A null prefix becomes empty, so the StartsWith, Substring and concatenation
                // below never see null.
                prefix = value ?? string.Empty;
                txtPrefix.Text = prefix;
                ShowDatabaseName();
            }
        }

        /// <summary>Nome completo del database (Prefix + nome); impostato dal pulsante OK.</summary>
        public string DatabaseRet
        {
            get { return databaseRet; }
            set
            {
                databaseRet = value;
                ShowDatabaseName();
            }
        }
        #endregion

        #region Costructors
        public dlgNewDatabase(SetupDatabaseOptions options)
        {
            this.InitializeComponent();
        }
        #endregion

        #region Methods
        private void ShowDatabaseName()
        {
            // Ordinal, case-sensitive match. With prefix "ESASession_", DatabaseRet
            // "ESASession_Prova" shows "Prova", while "esasession_Prova", null or empty shows
            // nothing. With an empty prefix, any non-empty name is shown whole.
            if (!string.IsNullOrEmpty(databaseRet) && databaseRet.StartsWith(prefix, StringComparison.Ordinal))
                txtDatabase.Text = databaseRet.Substring(prefix.Length);
            else
                txtDatabase.Text = string.Empty;
        }
        #endregion

        #region Events
        private void btnOK_Click(object sender, EventArgs e)
        {
            string strNome = txtDatabase.Text.Trim();
            // A blank or all-space name shows a message and keeps the dialog open, with no
            // DialogResult set.
            if (strNome.Length == 0)
            {
                MessageBox.Show("Digitare il nome del database.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                txtDatabase.Focus();
                return;
            }
            // Writes the field, not the property, so the text box is not rewritten. For example, "
            // Prova " becomes "ESASession_Prova". MaxLength 100 limits only the typed part, not
            // the full name.
            this.databaseRet = prefix + strNome;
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
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.TextBox txtPrefix;
        private System.Windows.Forms.TextBox txtDatabase;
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
        /// Enter and Escape go through btnOK_Click and btnCancel_Click via AcceptButton and
        /// CancelButton, so Enter also gets the empty-name check.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDatabase = new System.Windows.Forms.Label();
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new System.Drawing.Point(12, 15);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(135, 13);
            this.lblDatabase.TabIndex = 0;
            this.lblDatabase.Text = "Nome del nuovo database:";
            // 
            // txtPrefix
            // 
            this.txtPrefix.Location = new System.Drawing.Point(12, 35);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.ReadOnly = true;
            this.txtPrefix.Size = new System.Drawing.Size(120, 20);
            this.txtPrefix.TabIndex = 1;
            this.txtPrefix.TabStop = false;
            // 
            // txtDatabase
            // 
            this.txtDatabase.Location = new System.Drawing.Point(135, 35);
            this.txtDatabase.MaxLength = 100;
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new System.Drawing.Size(207, 20);
            this.txtDatabase.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(186, 70);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(267, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // dlgNewDatabase
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(354, 105);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.txtPrefix);
            this.Controls.Add(this.lblDatabase);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgNewDatabase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Nuovo database";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
