/*
 * Reads a taxonomy recursively, starting from the entry schema. Each schema is added to the shared
 * TaxonomyManaging._DTS before its imports and includes are followed, and each linkbase it names
 * is read at once, no more than one time per loader. Every location passes through GetLocalCopy,
 * which reports it to the BackgroundWorker and stores web files under the download folder. Tuple
 * children are collected as expanded names while the schemas are read, and they are only joined
 * into trees after the whole taxonomy is in, when every element can be found. The loader keeps
 * loadedLinkbases and tupleRefs between calls, so a second load on the same instance skips
 * linkbases already read and rebuilds the earlier tuples.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using iFileCoreBase.Objects;

namespace iFileCoreBase.Manage
{
    /// <summary>
    /// Reads an XBRL taxonomy from its entry schema into TaxonomyManaging._DTS: the schemas it
    /// imports or includes, the linkbases they name and the tuples. A web location is read from
    /// its copy under the download folder, which is downloaded first when missing.
    /// </summary>
    public class TaxonomyLoading
    {
        private static readonly XNamespace Xs = "http://www.w3.org/2001/XMLSchema";
        private static readonly XNamespace Link = "http://www.xbrl.org/2003/linkbase";
        private static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";
        /// <summary>
        /// ExpandName turns a substitutionGroup into this namespace-plus-local-name form, so a
        /// plain string comparison finds tuples whatever prefix the schema uses.
        /// </summary>
        private const string Tuple = "http://www.xbrl.org/2003/instance:tuple";

        private string downloadTaxonomyFolder;
        private ProxySettings prx;
        private BackgroundWorker bw;
        private bool loadAllLinkbases;
        /// <summary>
        /// Keyed by the resolved location; Add returns false for a file that was read before.
        /// </summary>
        private HashSet<string> loadedLinkbases = new HashSet<string>();
        /// <summary>Each tuple's child elements, as "namespace:localName".</summary>
        private Dictionary<XsdElement, List<string>> tupleRefs = new Dictionary<XsdElement, List<string>>();

        public TaxonomyLoading(string downloadTaxonomyFolder, ProxySettings prx, BackgroundWorker bw)
        {
            this.downloadTaxonomyFolder = downloadTaxonomyFolder;
            this.prx = prx;
            this.bw = bw;
        }

        /// <summary>
        /// Only label and presentation links are read unless loadAllLinkbases is set. newDts
        /// starts a new DTS in place of the previous one.
        /// </summary>
        public void LoadEntireTaxonomy(string entryPath, bool loadAllLinkbases, bool newDts)
        {
            // Without newDts, schemas build up in the existing DTS, and LoadSchema skips any whose
            // location is already there.
            if (newDts)
                TaxonomyManaging._DTS = new DTS();
            // Kept in a field because LoadLinkbase, which reads it, is reached through recursion.
            this.loadAllLinkbases = loadAllLinkbases;
            LoadSchema(entryPath);

            // The keys use the same "namespace:name" form as tupleRefs. If two schemas share a
            // namespace and a name, the later one wins.
            Dictionary<string, XsdElement> byName = new Dictionary<string, XsdElement>();
            foreach (XsdSchema schema in TaxonomyManaging._DTS.XsdSchemas)
                foreach (XsdElement el in schema.Elements)
                    byName[schema.TargetNamespace + ":" + el.Name] = el;
            // Every tuple becomes a root entry, including tuples that also appear as children of
            // another tuple.
            foreach (XsdElement tuple in tupleRefs.Keys)
                TaxonomyManaging._DTS.TplData.Add(GetTupleData(tuple, byName));
        }

        private TupleChildData GetTupleData(XsdElement element, Dictionary<string, XsdElement> byName)
        {
            TupleChildData data = new TupleChildData { ParentElement = element };
            List<string> refs;
            if (tupleRefs.TryGetValue(element, out refs))
                data.TupleChild = refs.Where(byName.ContainsKey).Select(r => GetTupleData(byName[r], byName)).ToList();
            return data;
        }

        private void LoadSchema(string location)
        {
            // Resolve makes every location absolute, so one file reached by different relative
            // paths is still found. Because the schema is added before its imports are followed, a
            // cycle from A to B and back to A stops at A.
            if (TaxonomyManaging._DTS.XsdSchemas.Any(s => s.FileName == location))
                return;
            XElement root = XDocument.Load(GetLocalCopy(location)).Root;
            XsdSchema schema = new XsdSchema { FileName = location, TargetNamespace = (string)root.Attribute("targetNamespace") };
            TaxonomyManaging._DTS.XsdSchemas.Add(schema);

            // Only top-level element declarations are read; elements nested inside a tuple are
            // seen below as references.
            foreach (XElement el in root.Elements(Xs + "element"))
            {
                XsdElement xsdEl = new XsdElement
                {
                    Id = (string)el.Attribute("id"),
                    Name = (string)el.Attribute("name"),
                    Type = (string)el.Attribute("type"),
                    IsAbstract = (bool?)el.Attribute("abstract") ?? false,
                    SubstitutionGroup = ExpandName(el, (string)el.Attribute("substitutionGroup"))
                };
                schema.Elements.Add(xsdEl);
                // The references are expanded with the prefixes in scope at each reference
                // element, which keeps them comparable with the byName keys.
                if (xsdEl.SubstitutionGroup == Tuple)
                    tupleRefs[xsdEl] = el.Descendants(Xs + "element").Where(r => r.Attribute("ref") != null)
                        .Select(r => ExpandName(r, (string)r.Attribute("ref"))).ToList();
            }
            // Only complex types with simple content are kept. Length and pattern take the first
            // value found, or null when the facet is absent.
            foreach (XElement type in root.Elements(Xs + "complexType").Where(t => t.Element(Xs + "simpleContent") != null))
            {
                ComplexTypeSimpleContent complexType = new ComplexTypeSimpleContent { Name = (string)type.Attribute("name") };
                foreach (XElement facet in type.Descendants(Xs + "enumeration"))
                    complexType.Restriction.Enumerations.Add((string)facet.Attribute("value"));
                complexType.Restriction.Length = (string)type.Descendants(Xs + "length").Attributes("value").FirstOrDefault();
                complexType.Restriction.Pattern = (string)type.Descendants(Xs + "pattern").Attributes("value").FirstOrDefault();
                schema.ComplexTypes.Add(complexType);
            }
            // Imports record only their namespace, and includes are not recorded, but both are
            // followed below. Entries without a schemaLocation are not followed.
            foreach (XElement import in root.Elements(Xs + "import"))
                schema.Imports.Add(new Import { ImpNs = (string)import.Attribute("namespace") });
            foreach (XElement import in root.Elements(Xs + "import").Concat(root.Elements(Xs + "include")))
            {
                string schemaLocation = (string)import.Attribute("schemaLocation");
                if (schemaLocation != null)
                    LoadSchema(Resolve(location, schemaLocation));
            }
            // Descendants finds linkbaseRef wherever it sits in the schema. Each one is resolved
            // against this schema's location and read at once.
            foreach (XElement linkbaseRef in root.Descendants(Link + "linkbaseRef"))
            {
                LinkbaseRef lbRef = new LinkbaseRef { Href = (string)linkbaseRef.Attribute(XLink + "href") };
                schema.LinkbaseRefs.Add(lbRef);
                LoadLinkbase(Resolve(location, lbRef.Href));
            }
        }

        private void LoadLinkbase(string location)
        {
            if (!loadedLinkbases.Add(location))
                return;
            // Every child of the linkbase root is treated as one extended link.
            foreach (XElement link in XDocument.Load(GetLocalCopy(location)).Root.Elements())
            {
                string role = (string)link.Attribute(XLink + "role");
                Dictionary<string, string> locators = new Dictionary<string, string>();
                // Locator labels map to hrefs resolved against this linkbase, so arcs can be
                // matched to concepts in any file.
                foreach (XElement loc in link.Elements(Link + "loc"))
                    locators[(string)loc.Attribute(XLink + "label")] = Resolve(location, (string)loc.Attribute(XLink + "href"));
                // An arc is any child whose xlink:type is "arc", whatever its element name.
                List<XElement> arcs = link.Elements().Where(a => (string)a.Attribute(XLink + "type") == "arc").ToList();

                if (link.Name == Link + "labelLink")
                {
                    ILookup<string, XElement> resources = link.Elements(Link + "label").ToLookup(l => (string)l.Attribute(XLink + "label"));
                    foreach (XElement arc in arcs)
                    {
                        // The concept key comes from the from-locator's resolved href, passed
                        // through TaxonomyManaging.GetId.
                        string id = TaxonomyManaging.GetId(locators[(string)arc.Attribute(XLink + "from")]);
                        Dictionary<string, string> labels;
                        if (!TaxonomyManaging._DTS.Labels.TryGetValue(id, out labels))
                            TaxonomyManaging._DTS.Labels[id] = labels = new Dictionary<string, string>();
                        foreach (XElement label in resources[(string)arc.Attribute(XLink + "to")])
                        {
                            // A label without a role counts as the standard label.
                            string labelRole = (string)label.Attribute(XLink + "role") ?? TaxonomyManaging.StandardLabel;
                            // The first label read for a role is kept. The dictionary lives in the
                            // shared DTS, so a later linkbase cannot replace it.
                            if (!labels.ContainsKey(labelRole))
                                labels[labelRole] = label.Value;
                        }
                    }
                }
                else if (link.Name == Link + "presentationLink")
                {
                    foreach (XElement arc in arcs)
                        AddArc(TaxonomyManaging._DTS.PresentationLinks, role, new PresentationArc { PreferredLabel = (string)arc.Attribute("preferredLabel") }, arc, locators);
                }
                else if (loadAllLinkbases && link.Name == Link + "calculationLink")
                {
                    foreach (XElement arc in arcs)
                        AddArc(TaxonomyManaging._DTS.CalculationLinks, role, new CalculationArc(), arc, locators);
                }
                else if (loadAllLinkbases && link.Name == Link + "definitionLink")
                {
                    foreach (XElement arc in arcs)
                        AddArc(TaxonomyManaging._DTS.DefinitionLinks, role, new DefinitionArc(), arc, locators);
                }
            }
        }

        private static void AddArc<T>(Dictionary<string, List<T>> links, string role, T item, XElement arc, Dictionary<string, string> locators) where T : Arc<T>
        {
            item.FromHref = locators[(string)arc.Attribute(XLink + "from")];
            item.ToHref = locators[(string)arc.Attribute(XLink + "to")];
            // A missing order counts as 1; "2.5" gives 2.5.
            item.Order = (double?)arc.Attribute("order") ?? 1;
            List<T> arcs;
            // Arcs are grouped by link role, and a role's list is created with its first arc.
            if (!links.TryGetValue(role, out arcs))
                links[role] = arcs = new List<T>();
            arcs.Add(item);
        }

        /// <summary>
        /// Turns a prefixed name into "namespace:localName", using the prefixes in scope.
        /// </summary>
        private static string ExpandName(XElement scope, string qname)
        {
            if (qname == null)
                return null;
            int colon = qname.IndexOf(':');
            // With no colon, colon is -1, so the default namespace is used and Substring(0) keeps
            // the whole name. "xbrli:tuple", with xbrli bound to the instance namespace, gives the
            // Tuple constant.
            XNamespace ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qname.Substring(0, colon));
            return ns.NamespaceName + ":" + qname.Substring(colon + 1);
        }

        private static bool IsWeb(string location)
        {
            // The scheme test ignores case; any other location is taken as a file path.
            return location.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || location.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resolves href against the file that names it.
        /// </summary>
        private static string Resolve(string baseLocation, string href)
        {
            // An absolute web href stands as it is. A relative href under a web base is joined as
            // a URI, and under a file base as a full path: "..\lab\b.xml" against
            // "C:\tax\core\a.xsd" gives "C:\tax\lab\b.xml".
            if (IsWeb(href))
                return href;
            if (IsWeb(baseLocation))
                return new Uri(new Uri(baseLocation), href).AbsoluteUri;
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(baseLocation), href));
        }

        /// <summary>
        /// A web location maps to downloadTaxonomyFolder\host\path, and is downloaded there
        /// first when that copy is missing.
        /// </summary>
        private string GetLocalCopy(string location)
        {
            // Every location is reported, local or web, with 0 percent and the location as the
            // user state.
            if (bw != null)
                bw.ReportProgress(0, location);
            if (!IsWeb(location))
                return location;
            Uri uri = new Uri(location);
            // The leading slash is trimmed so Path.Combine does not treat the path as rooted. For
            // example, "/tax/core/a.xsd" becomes folder\host\tax\core\a.xsd.
            string path = Path.Combine(downloadTaxonomyFolder, uri.Host, uri.LocalPath.TrimStart('/'));
            // A copy that already exists is used as it is, with no download.
            if (!File.Exists(path))
            {
                // The whole folder chain is created, since host and path folders may not exist
                // yet.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (WebClient client = new WebClient())
                {
                    // The client's own proxy stays unless settings were given.
                    if (prx != null)
                        client.Proxy = prx;
                    client.DownloadFile(uri, path);
                }
            }
            return path;
        }
    }
}
