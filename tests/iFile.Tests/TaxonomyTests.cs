/*
 * Loads the sample taxonomy from the taxonomy folder beside the test assembly through
 * TaxonomyHelper and checks the trees it builds for the viewer: presentation, calculation and
 * definition trees per role, the tuple tree, the import tree, a load by URL from a downloaded
 * copy, and the viewer window. Loading fills the static TaxonomyManaging._DTS that the trees are
 * read from, which is why AssemblyInfo turns off parallel test runs. Node texts are concept
 * labels, with the preferred label where a presentation arc gives one.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iFile.TaxonomyViewer;
using iFileCoreBase.Manage;
using iFileCoreBase.Objects;
using Xunit;
using Colors = iFile.TaxonomyViewer.TaxonomyHelper.TreeviewItemColor;

namespace iFile.Tests
{
    public class TaxonomyTests
    {
        public static readonly string EntryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "taxonomy", "entry.xsd");
        private const string BalanceSheet = "http://example.com/sample/role/BalanceSheet";

        /// <summary>
        /// Defaults to the sample entry point, the temp folder for downloads, and all linkbases;
        /// allLinkbases false is expected to read only label and presentation links.
        /// </summary>
        private static TaxonomyHelper Load(string entryPath = null, string folder = null, bool allLinkbases = true)
        {
            TaxonomyHelper helper = new TaxonomyHelper();
            helper.LoadTaxonomy(entryPath ?? EntryPath, folder ?? Path.GetTempPath(), null, allLinkbases);
            return helper;
        }

        private static string[] Texts(TreeNode node)
        {
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        [Fact]
        public void PresentationTreeHasLabelsOrderAndColours()
        {
            // The returned node holds the role's root concepts; this role has exactly one, Balance
            // sheet.
            TreeNode root = Load().GetPresentationTree(BalanceSheet);
            TreeNode sheet = root.Nodes.Cast<TreeNode>().Single();
            Assert.Equal("Balance sheet", sheet.Text);
            Assert.Equal(new[] { "Total assets", "Region table" }, Texts(sheet));
            // Loans comes first by its order and shows its preferred (terse) label.
            Assert.Equal(new[] { "Loans", "Cash" }, Texts(sheet.Nodes[0]));
            TreeNode axis = sheet.Nodes[1].Nodes[0];
            // Colours follow the kind of concept at each level; the domain and the member under it
            // both take Domain.
            Assert.Equal(Colors.AbsPrEl, sheet.BackColor);
            Assert.Equal(Colors.LineItem, sheet.Nodes[0].BackColor);
            Assert.Equal(Colors.HycItem, sheet.Nodes[1].BackColor);
            Assert.Equal(Colors.Dimension, axis.BackColor);
            Assert.Equal(Colors.Domain, axis.Nodes[0].BackColor);
            Assert.Equal(Colors.Domain, axis.Nodes[0].Nodes[0].BackColor);
        }

        [Fact]
        public void CalculationAndDefinitionTrees()
        {
            TaxonomyHelper helper = Load();
            TreeNode assets = helper.GetCalculationTree(BalanceSheet).Nodes.Cast<TreeNode>().Single();
            // Here Cash precedes Loans and advances, so calculation arcs keep an order of their
            // own, apart from the presentation order in which Loans led.
            Assert.Equal(new[] { "Cash", "Loans and advances" }, Texts(assets));
            TreeNode definition = helper.GetDefinitionTree(BalanceSheet).Nodes.Cast<TreeNode>().Single();
            Assert.Equal("Total assets", definition.Text);
            // The definition arcs nest four levels below Total assets down to the Domestic member.
            Assert.Equal("Domestic", definition.Nodes[0].Nodes[0].Nodes[0].Nodes[0].Text);
        }

        [Fact]
        public void OnlyLabelAndPresentationLinksWithoutAllLinkbases()
        {
            // GetRoots answers an empty list for a role it has no arcs for, so without those
            // linkbases both trees have no nodes while presentation still loads.
            TaxonomyHelper helper = Load(allLinkbases: false);
            Assert.Empty(helper.GetCalculationTree(BalanceSheet).Nodes);
            Assert.Empty(helper.GetDefinitionTree(BalanceSheet).Nodes);
            Assert.Single(helper.GetPresentationTree(BalanceSheet).Nodes);
        }

        [Fact]
        public void TupleTreeNestsTuples()
        {
            TreeNode root = Load().GetTupleTree("Tuples");
            // Address is listed at the top and again inside Contact, where its own child Street is
            // shown.
            Assert.Equal(new[] { "Contact", "Address" }, Texts(root));
            Assert.Equal(new[] { "ContactName", "Address" }, Texts(root.Nodes[0]));
            Assert.Equal(new[] { "Street" }, Texts(root.Nodes[0].Nodes[1]));
        }

        [Fact]
        public void ImportTreeFollowsImports()
        {
            TaxonomyHelper helper = Load();
            // m_font is static and set before the import tree is built; the imported schema's node
            // is then expected in a bold font.
            TaxonomyHelper.m_font = SystemFonts.DefaultFont;
            TreeNode root = helper.GetImportTree(EntryPath);
            Assert.Equal(new[] { "Linkbases", "Imports" }, Texts(root));
            Assert.Equal(new[] { "lab.xml", "pre.xml", "cal.xml", "def.xml" }, Texts(root.Nodes[0]));
            TreeNode types = root.Nodes[1].Nodes.Cast<TreeNode>().Single();
            Assert.EndsWith("types.xsd", types.Text);
            Assert.True(types.NodeFont.Bold);
            // Schemas that import each other: the tree stops at the limit.
            TaxonomyManaging._DTS.XsdSchemas.Single(s => s.FileName == types.Text).Imports.Add(new Import { ImpNs = "http://example.com/sample" });
            Assert.NotNull(new TaxonomyHelper().GetImportTree(EntryPath));
        }

        [Fact]
        public void WebLocationIsReadFromItsDownloadedCopy()
        {
            // A URL is looked up under the download folder by host, without the port, then by its
            // path, so copying the sample there lets a load by URL read that copy.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string copy = Path.Combine(folder, "127.0.0.1", "taxonomy");
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(EntryPath)))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            TreeNode root = Load("http://127.0.0.1:9/taxonomy/entry.xsd", folder).GetPresentationTree(BalanceSheet);
            Assert.Equal("Balance sheet", root.Nodes[0].Text);
        }
    
        [Fact]
        public void ViewerWindowShowsTheRoleTreesTuplesAndImports()
        {
            // The viewer's tree has five top nodes: the three link kinds, Tuples, and the entry
            // path heading the import tree.
            using (TaxonomyViewerForm form = new TaxonomyViewerForm(EntryPath, Path.GetTempPath()))
            {
                form.Show();
                TreeView tree = form.Controls.OfType<TreeView>().Single();
                Assert.Equal(new[] { "Presentation", "Calculation", "Definition", "Tuples", EntryPath },
                    tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { BalanceSheet, "http://example.com/sample/role/Details" }, Texts(tree.Nodes[0]));
                Assert.Equal("Balance sheet", tree.Nodes[0].Nodes[0].Nodes[0].Text);
                // Definition holds only the balance sheet role, while Presentation also has
                // Details; the tuple and import nodes each have two children.
                Assert.Equal(new[] { BalanceSheet }, Texts(tree.Nodes[2]));
                Assert.Equal(2, tree.Nodes[3].Nodes.Count);
                Assert.Equal(2, tree.Nodes[4].Nodes.Count);
            }
        }
    }
}
