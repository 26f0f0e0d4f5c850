using System.Collections.Generic;
using System.Linq;
using iFileCoreBase.Objects;

namespace iFileCoreBase.Manage
{
    /// <summary>
    /// Reads the taxonomy that TaxonomyLoading left in _DTS. A concept is found by the id after
    /// '#' in its href.
    /// </summary>
    public class TaxonomyManaging
    {
        public const string StandardLabel = "http://www.xbrl.org/2003/role/label";
        public static DTS _DTS = new DTS();

        public List<PresentationArc> GetPresentationArcs(string role)
        {
            return GetRoots(_DTS.PresentationLinks, role);
        }

        public List<CalculationArc> GetCalculationArcs(string role)
        {
            return GetRoots(_DTS.CalculationLinks, role);
        }

        public List<DefinitionArc> GetDefinitionArcs(string role)
        {
            return GetRoots(_DTS.DefinitionLinks, role);
        }

        /// <summary>
        /// The roles of "presentationLink", "calculationLink" or "definitionLink".
        /// </summary>
        public List<string> GetLinkRoles(string linkName)
        {
            if (linkName == "presentationLink")
                return _DTS.PresentationLinks.Keys.ToList();
            if (linkName == "calculationLink")
                return _DTS.CalculationLinks.Keys.ToList();
            return _DTS.DefinitionLinks.Keys.ToList();
        }

        /// <summary>
        /// A root is a concept that arcs leave and none reach. It comes back as an arc whose
        /// ToHref is the root concept.
        /// </summary>
        private static List<T> GetRoots<T>(Dictionary<string, List<T>> links, string role) where T : Arc<T>, new()
        {
            List<T> arcs;
            if (!links.TryGetValue(role, out arcs))
                return new List<T>();
            ILookup<string, T> byFrom = arcs.ToLookup(a => a.FromHref);
            HashSet<string> reached = new HashSet<string>(arcs.Select(a => a.ToHref));
            foreach (T arc in arcs)
                arc.Children = byFrom[arc.ToHref].OrderBy(a => a.Order).ToList();
            return arcs.Select(a => a.FromHref).Distinct().Where(href => !reached.Contains(href))
                .Select(href => new T { ToHref = href, Children = byFrom[href].OrderBy(a => a.Order).ToList() }).ToList();
        }

        /// <summary>
        /// Falls back to the standard label, then to the concept's id.
        /// </summary>
        public string GetLabelValue(string href, string role)
        {
            string id = GetId(href);
            Dictionary<string, string> labels;
            string text;
            if (_DTS.Labels.TryGetValue(id, out labels)
                && (labels.TryGetValue(role ?? StandardLabel, out text) || labels.TryGetValue(StandardLabel, out text)))
                return text;
            return id;
        }

        public XsdElement GetElementDetailByHref(string href)
        {
            string id = GetId(href);
            return _DTS.XsdSchemas.SelectMany(s => s.Elements).FirstOrDefault(e => e.Id == id);
        }

        public string GetSchemaFileNameByNamespace(string ns)
        {
            return _DTS.XsdSchemas.Where(s => s.TargetNamespace == ns).Select(s => s.FileName).FirstOrDefault();
        }

        public ComplexTypeSimpleContent GetComplexTypeForElementByDataType(string elementName, string dataType)
        {
            return _DTS.XsdSchemas.SelectMany(s => s.ComplexTypes).FirstOrDefault(c => c.Name == dataType);
        }

        internal static string GetId(string href)
        {
            return href.Substring(href.IndexOf('#') + 1);
        }
    }
}
