/*
 * Shows one taxonomy as a tree in its own window. The constructor only stores the entry path and
 * the download folder and hooks Load, so the taxonomy is read when the window first opens, not
 * when it is built. Loading goes through TaxonomyHelper into the shared TaxonomyManaging._DTS,
 * which is then read back to fill the tree.
 */
using System;
using System.Windows.Forms;
using iFileCoreBase.Manage;

namespace iFile.TaxonomyViewer
{
    /// <summary>
    /// Loads a taxonomy when it opens and shows its presentation, calculation and definition
    /// trees for each link role, then its tuples and imports.
    /// </summary>
    public class TaxonomyViewerForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TreeView treeView1;
        private string entryPath;
        private string downloadTaxonomyFolder;

        public TaxonomyViewerForm(string entryPath, string downloadTaxonomyFolder)
        {
            InitializeComponent();

            this.entryPath = entryPath;
            this.downloadTaxonomyFolder = downloadTaxonomyFolder;
            this.Load += new EventHandler(TaxonomyViewerForm_Load);
        }

        /// <summary>
        /// A taxonomy that fails to load has shown its error in the loading dialog, and the tree
        /// stays empty.
        /// </summary>
        private void TaxonomyViewerForm_Load(object sender, EventArgs e)
        {
            // The font is set on the helper's static field before any tree is built from it.
            TaxonomyHelper.m_font = this.Font;
            TaxonomyHelper helper = new TaxonomyHelper();
            helper.LoadTaxonomy(entryPath, downloadTaxonomyFolder, null, true);
            // No schemas in the shared DTS means nothing was loaded, so the tree stays empty.
            if (TaxonomyManaging._DTS.XsdSchemas.Count == 0)
                return;

            TaxonomyManaging txm = new TaxonomyManaging();
            // Each arc kind gets one top node, with one child tree for every link role of that
            // kind.
            TreeNode presentation = treeView1.Nodes.Add("Presentation");
            foreach (string role in txm.GetLinkRoles("presentationLink"))
                presentation.Nodes.Add(helper.GetPresentationTree(role));
            TreeNode calculation = treeView1.Nodes.Add("Calculation");
            foreach (string role in txm.GetLinkRoles("calculationLink"))
                calculation.Nodes.Add(helper.GetCalculationTree(role));
            TreeNode definition = treeView1.Nodes.Add("Definition");
            foreach (string role in txm.GetLinkRoles("definitionLink"))
                definition.Nodes.Add(helper.GetDefinitionTree(role));
            // Tuples and imports come last, as single nodes built by the helper.
            treeView1.Nodes.Add(helper.GetTupleTree("Tuples"));
            treeView1.Nodes.Add(helper.GetImportTree(entryPath));
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Designer Generated Code
        private void InitializeComponent()
        {
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(584, 561);
            this.treeView1.TabIndex = 0;
            // 
            // TaxonomyViewerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 561);
            this.Controls.Add(this.treeView1);
            this.Name = "TaxonomyViewerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Taxonomy Viewer";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
