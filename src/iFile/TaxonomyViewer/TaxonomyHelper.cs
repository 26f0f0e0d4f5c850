/*
 * Loads an XBRL taxonomy behind wait forms and turns its contents into WinForms TreeNode trees.
 * The public LoadTaxonomy stores its arguments in tx_args, then runs two BackgroundForm passes:
 * the first loads the whole taxonomy, and the second only updates the label and closes. The
 * presentation, calculation and definition builders walk arcs from TaxonomyManaging recursively,
 * label each node, tag it with its arc and color it by substitution group. While they descend
 * under a dimension item, the shared isDimensionChild flag stays set. The tuple and import
 * builders read TaxonomyManaging._DTS directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using iFileCoreBase.Objects;

using iFileCoreBase.Manage;

namespace iFile.TaxonomyViewer
{
    internal class TaxonomyHelper
    {
        private TaxonomyManaging txm = new TaxonomyManaging();
        /// <summary>
        /// Set on entering a dimensionItem node and cleared on leaving it; SetItemColor reads it to
        /// tell domain members from other abstract items.
        /// </summary>
        private bool isDimensionChild = false;
        public int impX = 0;
        /// <summary>
        /// GetImportTree derives its bold font from this, so it must be assigned before that method
        /// is called.
        /// </summary>
        public static Font m_font;
        public void LoadTaxonomy(string entryPath, string downloadTaxonomyFolder, ProxySettings prxSet, bool LoadAllLinkbases)
        {
            // The background forms take parameterless methods, so the arguments reach the private
            // LoadTaxonomy through this field.
            tx_args = new DoTaxonomyWorkArgs();
            tx_args.entryPath = entryPath;
            tx_args.downloadTaxonomyFolder = downloadTaxonomyFolder;
            tx_args.prx = prxSet;
            tx_args.LoadAllLinkbases = LoadAllLinkbases;
            // LoadTaxonomy here resolves to the parameterless private overload, which reads
            // tx_args.
            BackgroundForm form1 = new BackgroundForm(LoadTaxonomy, "Loading Taxonomy, please wait..");
            form1.RunBackgroundForm();
            BackgroundForm form2 = new BackgroundForm(DoWorkAfterComplete, "Loading Taxonomy Viewer, please wait");
            form2.RunBackgroundForm();

            GC.Collect();
        }
        private DoTaxonomyWorkArgs tx_args;
        private void LoadTaxonomy()
        {
            TaxonomyLoading tl = new TaxonomyLoading(tx_args.downloadTaxonomyFolder, tx_args.prx, null);

            tl.LoadEntireTaxonomy(tx_args.entryPath, tx_args.LoadAllLinkbases, true);
        }
        private void DoWorkAfterComplete()
        {
            // Works only through static BackgroundForm members, not through the form2 instance.
            BackgroundForm.SetLabel("Loading Taxonomy Viewer, please wait");
            BackgroundForm.CloseBackgroundForm();
        }

        #region GetPresentationTree
        public TreeNode GetPresentationTree(string prsLink)
        {
            // The root carries the link role text, and each top-level arc becomes one of its
            // children.
            TreeNode trn1 = new TreeNode();
            trn1.Text = prsLink;
            List<PresentationArc> _pArc = txm.GetPresentationArcs(prsLink);
            // Reset so that a flag left over from an earlier build does not color this tree's
            // nodes.
            isDimensionChild = false;
            foreach (PresentationArc prArc in _pArc)
            {
                GetPresentationTreeRecursive(prArc, ref trn1);
            }

            return trn1;
        }
        private void GetPresentationTreeRecursive(PresentationArc prArc, ref TreeNode trn)
        {
            TreeNode childTrn = new TreeNode();
            // Presentation nodes use the arc's preferred label role, while the calculation and
            // definition builders always use the standard label.
            childTrn.Text = txm.GetLabelValue(prArc.ToHref, prArc.PreferredLabel);
            childTrn.Tag = prArc;

            XsdElement xsdEl = txm.GetElementDetailByHref(prArc.ToHref);
            // The node is colored before the flag is set for it, so a dimensionItem gets the
            // Dimension color, and only its descendants see isDimensionChild as true.
            SetItemColor(ref childTrn, ref xsdEl);
            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = true;
            foreach (PresentationArc prArc1 in prArc.Children)
            {
                GetPresentationTreeRecursive(prArc1, ref childTrn);
            }
            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = false;
            // Attached after its subtree is built; siblings keep the order of the arc list.
            trn.Nodes.Add(childTrn);
        }
        public TreeNode GetCalculationTree(string calLink)
        {
            TreeNode trn1 = new TreeNode();
            trn1.Text = calLink;
            List<CalculationArc> _cArc = txm.GetCalculationArcs(calLink);
            foreach (CalculationArc calArc in _cArc)
            {
                GetCalculationTreeRecursive(calArc, ref trn1);
            }

            return trn1;
        }
        private void GetCalculationTreeRecursive(CalculationArc calArc, ref TreeNode trn)
        {
            TreeNode childTrn = new TreeNode();
            // Calculation arcs ignore any preferred label.
            childTrn.Text = txm.GetLabelValue(calArc.ToHref, TaxonomyManaging.StandardLabel);
            childTrn.Tag = calArc;

            XsdElement xsdEl = txm.GetElementDetailByHref(calArc.ToHref);
            SetItemColor(ref childTrn, ref xsdEl);

            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = true;
            foreach (CalculationArc calArc1 in calArc.Children)
            {
                GetCalculationTreeRecursive(calArc1, ref childTrn);
            }
            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = false;
            trn.Nodes.Add(childTrn);
        }

        public TreeNode GetDefinitionTree(string dfLink)
        {
            TreeNode trn1 = new TreeNode();
            trn1.Text = dfLink;
            List<DefinitionArc> _dArc = txm.GetDefinitionArcs(dfLink);
            foreach (DefinitionArc dfArc in _dArc)
            {
                GetDefinitionTreeRecursive(dfArc, ref trn1);
            }

            return trn1;
        }
        private void GetDefinitionTreeRecursive(DefinitionArc dfArc, ref TreeNode trn)
        {
            TreeNode childTrn = new TreeNode();
            childTrn.Text = txm.GetLabelValue(dfArc.ToHref, TaxonomyManaging.StandardLabel);
            childTrn.Tag = dfArc;

            XsdElement xsdEl = txm.GetElementDetailByHref(dfArc.ToHref);
            SetItemColor(ref childTrn, ref xsdEl);
            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = true;
            foreach (DefinitionArc dfArc1 in dfArc.Children)
            {
                GetDefinitionTreeRecursive(dfArc1, ref childTrn);
            }
            if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
                isDimensionChild = false;
            trn.Nodes.Add(childTrn);
        }

        /// <summary>
        /// Marks the node red and expands every ancestor up to the root, so the node is visible in
        /// the tree.
        /// </summary>
        private void HighLightSearchItem(ref TreeNode trn1)
        {
            trn1.ForeColor = Color.Red;
            TreeNode parNode = trn1;
            while (parNode.Parent != null)
            {
                parNode.Parent.Expand();
                parNode = parNode.Parent;
            }
        }
        public class TreeviewItemColor
        {
            public static Color LineItem = Color.LightCyan;
            public static Color Dimension = Color.LightYellow;
            public static Color Domain = Color.LightGreen;
            public static Color HycItem = Color.LightCoral;
            public static Color AbsPrEl = Color.AliceBlue ;
            public static Color TplItm = Color.LightGoldenrodYellow;
        }

        /// <summary>
        /// Rules are checked in order, and the first match wins. A non-abstract instance:item is
        /// LightCyan whatever the flag. An abstract instance:item is LightGreen under a dimension
        /// and AliceBlue elsewhere. A substitution group that matches no rule leaves the default
        /// BackColor.
        /// </summary>
        private void SetItemColor(ref TreeNode trn1, ref XsdElement xsdEl)
        {
            if (xsdEl.SubstitutionGroup == "http://www.xbrl.org/2003/instance:item" && !xsdEl.IsAbstract)
            {
                trn1.BackColor = TreeviewItemColor.LineItem;
            }
            else if (xsdEl.SubstitutionGroup == "http://www.xbrl.org/2003/instance:item" && xsdEl.IsAbstract && !isDimensionChild)
            {
                trn1.BackColor = TreeviewItemColor.AbsPrEl;
            }
            else if (xsdEl.SubstitutionGroup == "http://www.xbrl.org/2003/instance:item" && xsdEl.IsAbstract && isDimensionChild)
            {
                trn1.BackColor = TreeviewItemColor.Domain;
            }
            else if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:hypercubeItem")
            {
                trn1.BackColor = TreeviewItemColor.HycItem;
            }
            else if (xsdEl.SubstitutionGroup == "http://xbrl.org/2005/xbrldt:dimensionItem")
            {
                trn1.BackColor = TreeviewItemColor.Dimension;
            }
            else if (xsdEl.SubstitutionGroup == "http://www.xbrl.org/2003/instance:tuple")
            {
                trn1.BackColor = TreeviewItemColor.TplItm;
            }
        }
        #endregion

        public TreeNode GetTupleTree(string prsLink)
        {
            TreeNode trn1 = new TreeNode();
            trn1.Text = prsLink;
            // prsLink serves only as the root text; the nodes come from all tuple data in the
            // loaded DTS.
            List<TupleChildData> _pArc = TaxonomyManaging._DTS.TplData;
            foreach(TupleChildData pr in _pArc)
                GetTupleTreeRecursive(pr, ref trn1);

            return trn1;
        }
        private void GetTupleTreeRecursive(TupleChildData element, ref TreeNode trn)
        {
            // An entry without a ParentElement is dropped together with its whole subtree.
            if (element.ParentElement != null)
            {
                TreeNode childTrn = new TreeNode();
                childTrn.Text = element.ParentElement.Name;
                childTrn.Tag = element;
                // TupleChild may be null for a leaf tuple, so it is checked before iterating.
                if (element.TupleChild != null)
                {
                    foreach (TupleChildData childTuple in element.TupleChild)
                    {
                        GetTupleTreeRecursive(childTuple, ref childTrn);
                    }
                }
                trn.Nodes.Add(childTrn);
            }
        }
        /// <summary>
        /// impX counts calls on this instance. Once it exceeds 1000, null is returned and the
        /// caller drops that branch, which also ends schemas that import each other. impX is
        /// public and is never reset in this class.
        /// </summary>
        public TreeNode GetImportTree(string txPath)
        {
            if (impX > 1000) 
                return null;
            impX++;

            // A new bold font per call, applied to this root and to each imported subtree attached
            // below.
            Font nodefont = new Font(m_font, FontStyle.Bold);

            TreeNode trn1 = new TreeNode();
            trn1.Text = txPath;
            trn1.NodeFont = nodefont;
            foreach (XsdSchema schema in TaxonomyManaging._DTS.XsdSchemas)
            {
                // Each schema whose FileName equals txPath adds a Linkbases group and an Imports
                // group; if none matches, the root is returned with no children.
                if (schema.FileName == txPath)
                {
                    TreeNode childTrn = new TreeNode("Linkbases");

                    foreach (LinkbaseRef lbref in schema.LinkbaseRefs)
                    {
                        TreeNode lbref1 = new TreeNode();
                        lbref1.Text = lbref.Href;
                        childTrn.Nodes.Add(lbref1);
                    }
                    trn1.Nodes.Add(childTrn);

                    TreeNode childTrn1 = new TreeNode("Imports");
                    foreach (Import imp in schema.Imports)
                    {
                        // Resolves the imported namespace to a schema file name and builds that
                        // schema's tree recursively.
                        string fp = txm.GetSchemaFileNameByNamespace(imp.ImpNs);
                        TreeNode imp1 = GetImportTree(fp);
                        
                        // Null only when the call counter has passed 1000, so that branch is left
                        // out.
                        if (imp1 != null)
                        {
                            imp1.NodeFont = nodefont;
                            childTrn1.Nodes.Add(imp1);
                        }
                    }
                    trn1.Nodes.Add(childTrn1);
                }
            }
            return trn1;
        }
        /// <summary>
        /// Carries the load arguments from the public LoadTaxonomy to the parameterless worker
        /// method.
        /// </summary>
        public class DoTaxonomyWorkArgs
        {
            public string entryPath;
            public string downloadTaxonomyFolder;

            public ProxySettings prx;

            public bool LoadAllLinkbases;
            public DoTaxonomyWorkArgs()
            {

            }
        }
        
    }
}
