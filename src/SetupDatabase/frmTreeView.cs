/*
 * A modal folder picker that browses directories on the database server, not the local disk, by
 * running master.dbo.xp_dirtree over the caller's OleDb connection. Each tree node stores its full
 * server path, ending in "\", in Tag. A new node gets one placeholder child so it shows an expand
 * arrow. Its real subfolders are fetched only when it is first expanded. On OK the selected node's
 * Tag is copied into retNodeDir.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Windows.Forms;

namespace SetupDatabase
{
    /// <summary>
    /// Scelta di una cartella del server database (dove il server scrive il backup della duplica azienda).
    /// Le cartelle sono lette tramite la connessione con master.dbo.xp_dirtree, un livello alla volta.
    /// </summary>
    public class frmTreeView : System.Windows.Forms.Form
    {
        #region Properties
        private const string ROOT_DIR = @"\";
        /// <summary>
        /// Placeholder nodes keep a null Tag, which is how CaricaSottocartelle tells an unloaded
        /// node from a loaded one.
        /// </summary>
        private const string DUMMY_NODE = "...";

        /// <summary>
        /// Owned by the caller: this form never opens, closes or disposes it, so it must already be
        /// open when a node expands.
        /// </summary>
        private OleDbConnection connection;

        /// <summary>Cartella scelta (percorso completo sul server, terminante con "\"); invariata con Annulla.</summary>
        public string retNodeDir = string.Empty;
        #endregion

        #region Costructors
        public frmTreeView(OleDbConnection con)
        {
            this.InitializeComponent();
            this.connection = con;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The placeholder child makes the expand arrow appear before any query runs.
        /// </summary>
        private TreeNode CreaNodo(string strTesto, string strPath)
        {
            TreeNode node = new TreeNode(strTesto);
            node.Tag = strPath;
            node.Nodes.Add(new TreeNode(DUMMY_NODE));
            return node;
        }

        /// <summary>
        /// Depth 1 and file flag 0 ask xp_dirtree for immediate subfolders only. Doubling quotes
        /// keeps the path inside the SQL literal: O'Neil becomes O''Neil. A timeout of 0 means no
        /// limit.
        /// </summary>
        private List<string> GetSubDirectories(string strPath)
        {
            List<string> dirs = new List<string>();
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader reader = null;
            try
            {
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = "EXEC master.dbo.xp_dirtree '" + strPath.Replace("'", "''") + "', 1, 0";
                reader = cmd.ExecuteReader();
                while (reader.Read())
                    dirs.Add(reader["subdirectory"].ToString());
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                cmd.Dispose();
            }
            dirs.Sort(StringComparer.OrdinalIgnoreCase);
            return dirs;
        }

        private void CaricaSottocartelle(TreeNode node)
        {
            // Proceeds only when the sole child is the placeholder. A loaded folder with no
            // subfolders has zero children, and one with a single real child has a non-null Tag,
            // so neither is queried again.
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;     // già caricato

            Cursor.Current = Cursors.WaitCursor;
            tvDirectory.BeginUpdate();
            try
            {
                // Clearing happens before the query, so if it fails the node is left empty and, by
                // the check above, is never retried.
                node.Nodes.Clear();
                string strPath = (string)node.Tag;
                foreach (string strDir in GetSubDirectories(strPath))
                    node.Nodes.Add(CreaNodo(strDir, strPath + strDir + @"\"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                tvDirectory.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region Events
        private void frmTreeView_Load(object sender, EventArgs e)
        {
            TreeNode root = CreaNodo(ROOT_DIR, ROOT_DIR);
            tvDirectory.Nodes.Add(root);
            // Expanding fires BeforeExpand, which loads the first level.
            root.Expand();
            tvDirectory.SelectedNode = root;
        }

        private void tvDirectory_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            CaricaSottocartelle(e.Node);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Guards against no selection and against a placeholder node, whose Tag is null.
            if (tvDirectory.SelectedNode == null || tvDirectory.SelectedNode.Tag == null)
            {
                MessageBox.Show("Selezionare una cartella.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            this.retNodeDir = (string)tvDirectory.SelectedNode.Tag;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // retNodeDir keeps whatever value it had before.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region Designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblDirectory;
        private System.Windows.Forms.TreeView tvDirectory;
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

        private void InitializeComponent()
        {
            this.lblDirectory = new System.Windows.Forms.Label();
            this.tvDirectory = new System.Windows.Forms.TreeView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDirectory
            // 
            this.lblDirectory.AutoSize = true;
            this.lblDirectory.Location = new System.Drawing.Point(12, 9);
            this.lblDirectory.Name = "lblDirectory";
            this.lblDirectory.Size = new System.Drawing.Size(226, 13);
            this.lblDirectory.TabIndex = 0;
            this.lblDirectory.Text = "Cartella del server database per il backup:";
            // 
            // tvDirectory
            // 
            this.tvDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvDirectory.HideSelection = false;
            this.tvDirectory.Location = new System.Drawing.Point(12, 28);
            this.tvDirectory.Name = "tvDirectory";
            this.tvDirectory.Size = new System.Drawing.Size(360, 290);
            this.tvDirectory.TabIndex = 1;
            this.tvDirectory.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDirectory_BeforeExpand);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(216, 326);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmTreeView
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 361);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tvDirectory);
            this.Controls.Add(this.lblDirectory);
            this.MinimizeBox = false;
            this.Name = "frmTreeView";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Selezione cartella";
            this.Load += new System.EventHandler(this.frmTreeView_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
