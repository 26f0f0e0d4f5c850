using System.Collections.Generic;
using System.Net;

namespace iFileCoreBase.Objects
{
    /// <summary>
    /// The discoverable taxonomy set: every schema read, the labels and the arcs of each link
    /// role, and the tuples.
    /// </summary>
    public class DTS
    {
        public List<XsdSchema> XsdSchemas = new List<XsdSchema>();
        public List<TupleChildData> TplData = new List<TupleChildData>();
        /// <summary>Concept id, then label role, then the label text.</summary>
        public Dictionary<string, Dictionary<string, string>> Labels = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, List<PresentationArc>> PresentationLinks = new Dictionary<string, List<PresentationArc>>();
        public Dictionary<string, List<CalculationArc>> CalculationLinks = new Dictionary<string, List<CalculationArc>>();
        public Dictionary<string, List<DefinitionArc>> DefinitionLinks = new Dictionary<string, List<DefinitionArc>>();
    }

    public class XsdSchema
    {
        public string FileName { get; set; }
        public string TargetNamespace { get; set; }
        public List<LinkbaseRef> LinkbaseRefs = new List<LinkbaseRef>();
        public List<Import> Imports = new List<Import>();
        public List<XsdElement> Elements = new List<XsdElement>();
        public List<ComplexTypeSimpleContent> ComplexTypes = new List<ComplexTypeSimpleContent>();
    }

    public class LinkbaseRef
    {
        public string Href { get; set; }
    }

    public class Import
    {
        public string ImpNs { get; set; }
    }

    public class XsdElement
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsAbstract { get; set; }
        /// <summary>Expanded as "namespace:localName".</summary>
        public string SubstitutionGroup { get; set; }
    }

    /// <summary>
    /// An arc of a link role. The children are the arcs that leave ToHref, in their order.
    /// </summary>
    public class Arc<T> where T : Arc<T>
    {
        public string FromHref { get; set; }
        public string ToHref { get; set; }
        public double Order { get; set; }
        public List<T> Children = new List<T>();
    }

    public class PresentationArc : Arc<PresentationArc>
    {
        public string PreferredLabel { get; set; }
    }

    public class CalculationArc : Arc<CalculationArc>
    {
    }

    public class DefinitionArc : Arc<DefinitionArc>
    {
    }

    public class TupleChildData
    {
        public XsdElement ParentElement { get; set; }
        public List<TupleChildData> TupleChild { get; set; }
    }

    public class ComplexTypeSimpleContent
    {
        public string Name { get; set; }
        public Restriction Restriction = new Restriction();
    }

    public class Restriction
    {
        public List<string> Enumerations = new List<string>();
        public string Length { get; set; }
        public string Pattern { get; set; }
    }

    /// <summary>
    /// The proxy that taxonomy downloads go through.
    /// </summary>
    public class ProxySettings : WebProxy
    {
    }
}
