using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Lordario.ARS;
using Lordario.CNL.DL;

namespace Lordario.OwlIntegration
{
    /// <summary>Writes a DL paragraph as an OWL ontology (OWL/XML or RDF/XML).</summary>
    public static class OWLConverter
    {
        /// <summary>A file path as an IRI: "file:" and forward slashes; IRIs stay as they are.</summary>
        public static string PathToIRIString(string path)
        {
            if (path.StartsWith("http://") || path.StartsWith("https://") || path.StartsWith("file:"))
                return path;
            return "file:" + path.Replace('\\', '/');
        }

        class Writer
        {
            XmlWriter w;
            string ns;
            bool owlXml;
            Dictionary<string, Tuple<string, string>> imports;

            public Writer(XmlWriter w, string ns, bool owlXml, Dictionary<string, Tuple<string, string>> imports)
            {
                this.w = w; this.ns = ns; this.owlXml = owlXml; this.imports = imports;
            }

            public string Iri(string name)
            {
                var n = new DlName { id = name };
                var pfx = n.Split().term;
                if (pfx == null) return ns + name;
                var local = name.Substring(0, name.IndexOf('['));
                if (pfx.StartsWith("<")) return pfx.Substring(1, pfx.Length - 2) + local;
                return (imports.ContainsKey(pfx) ? Lordario.CNL.CNLTools.GetCanonicalNs(imports[pfx].Item1) : pfx + ":") + local;
            }

            void Named(string el, string name)
            {
                w.WriteStartElement(el);
                if (owlXml) w.WriteAttributeString("IRI", Iri(name)); else w.WriteAttributeString("rdf", "resource", null, Iri(name));
                w.WriteEndElement();
            }

            public void Concept(Node c)
            {
                if (c is Atomic) Named(owlXml ? "Class" : "owl:Class", (c as Atomic).id);
                else if (c is Top) { if (owlXml) { w.WriteStartElement("Class"); w.WriteAttributeString("abbreviatedIRI", "owl:Thing"); w.WriteEndElement(); } else Named("owl:Class", "<http://www.w3.org/2002/07/owl#>Thing"); }
                else if (c is Bottom) { if (owlXml) { w.WriteStartElement("Class"); w.WriteAttributeString("abbreviatedIRI", "owl:Nothing"); w.WriteEndElement(); } else Named("owl:Class", "<http://www.w3.org/2002/07/owl#>Nothing"); }
                else if (c is ConceptNot) { w.WriteStartElement(owlXml ? "ObjectComplementOf" : "owl:complementOf"); Concept((c as ConceptNot).C); w.WriteEndElement(); }
                else if (c is ConceptAnd || c is ConceptOr)
                {
                    w.WriteStartElement(c is ConceptAnd ? (owlXml ? "ObjectIntersectionOf" : "owl:intersectionOf") : (owlXml ? "ObjectUnionOf" : "owl:unionOf"));
                    foreach (var e in c is ConceptAnd ? (c as ConceptAnd).Exprs : (c as ConceptOr).Exprs) Concept(e);
                    w.WriteEndElement();
                }
                else if (c is SomeRestriction || c is OnlyRestriction)
                {
                    var r = c is SomeRestriction ? (c as SomeRestriction).R : (c as OnlyRestriction).R;
                    w.WriteStartElement(c is SomeRestriction ? (owlXml ? "ObjectSomeValuesFrom" : "owl:someValuesFrom") : (owlXml ? "ObjectAllValuesFrom" : "owl:allValuesFrom"));
                    Role(r);
                    Concept(c is SomeRestriction ? (c as SomeRestriction).C : (c as OnlyRestriction).C);
                    w.WriteEndElement();
                }
                else if (c is InstanceSet) { w.WriteStartElement(owlXml ? "ObjectOneOf" : "owl:oneOf"); foreach (var i in (c as InstanceSet).Instances) Individual(i); w.WriteEndElement(); }
                else throw new NotSupportedException("The concept " + c.GetType().Name + " has no OWL form here.");
            }

            public void Role(Node r)
            {
                if (r is RoleInversion) { w.WriteStartElement(owlXml ? "ObjectInverseOf" : "owl:inverseOf"); Role((r as RoleInversion).R); w.WriteEndElement(); }
                else Named(owlXml ? "ObjectProperty" : "owl:ObjectProperty", (r as Atomic).id);
            }

            public void Individual(Instance i)
            {
                Named(owlXml ? "NamedIndividual" : "owl:NamedIndividual", (i as NamedInstance).name);
            }

            public void Axiom(Statement s)
            {
                string el;
                if (s is Subsumption) el = "SubClassOf";
                else if (s is Equivalence) el = "EquivalentClasses";
                else if (s is InstanceOf) el = "ClassAssertion";
                else if (s is RelatedInstances) el = "ObjectPropertyAssertion";
                else if (s is SameInstances) el = "SameIndividual";
                else if (s is DLAnnotationAxiom) el = "AnnotationAssertion";
                else throw new NotSupportedException("The statement " + s.GetType().Name + " has no OWL form here.");
                w.WriteStartElement(owlXml ? el : "owl:" + el);
                if (s is Subsumption) { Concept((s as Subsumption).C); Concept((s as Subsumption).D); }
                else if (s is Equivalence) foreach (var e in (s as Equivalence).Equivalents) Concept(e);
                else if (s is InstanceOf) { Concept((s as InstanceOf).C); Individual((s as InstanceOf).I); }
                else if (s is RelatedInstances) { Role((s as RelatedInstances).R); Individual((s as RelatedInstances).I); Individual((s as RelatedInstances).J); }
                else if (s is SameInstances) foreach (var i in (s as SameInstances).Instances.List) Individual(i);
                else
                {
                    var a = s as DLAnnotationAxiom;
                    Named(owlXml ? "AnnotationProperty" : "owl:AnnotationProperty", a.annotName);
                    w.WriteElementString(owlXml ? "IRI" : "owl:IRI", Iri(a.subject));
                    w.WriteStartElement(owlXml ? "Literal" : "owl:Literal");
                    if (!string.IsNullOrEmpty(a.language)) w.WriteAttributeString("xml", "lang", null, a.language);
                    w.WriteString(a.value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// The ontology of the statements in body (annotations of the ontology in bodyAnnotations),
        /// in the namespace given (or http://www.ontology.example/ontology.owl#), importing the
        /// referenced ontologies (prefix → namespace, location).
        /// </summary>
        /// <summary>The statements of the last ontology written (the editor's profile checks read them).</summary>
        public static Paragraph ontology;

        public static string GetOWLXML(Paragraph body, Paragraph bodyAnnotations, bool owlXml, string externalExtension, Dictionary<string, string> invTransform, string ns, Dictionary<string, Tuple<string, string>> importedOntologies, string generatorComment = null, Dictionary<string, List<string>> reconsiderations = null, string generator = null)
        {
            ontology = body;
            ns = Lordario.CNL.CNLTools.GetCanonicalNs(string.IsNullOrEmpty(ns) ? "http://www.ontology.example/ontology.owl#" : ns);
            var sb = new StringBuilder();
            using (var xw = XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { Indent = true }))
            {
                var ontologyIri = ns.TrimEnd('#', '/');
                if (owlXml)
                {
                    xw.WriteStartElement("Ontology", "http://www.w3.org/2002/07/owl#");
                    xw.WriteAttributeString("xml", "base", null, ns);
                    xw.WriteAttributeString("ontologyIRI", ontologyIri);
                    foreach (var imp in importedOntologies)
                    {
                        xw.WriteStartElement("Prefix");
                        xw.WriteAttributeString("name", imp.Key);
                        xw.WriteAttributeString("IRI", Lordario.CNL.CNLTools.GetCanonicalNs(imp.Value.Item1));
                        xw.WriteEndElement();
                    }
                    foreach (var imp in importedOntologies)
                        xw.WriteElementString("Import", PathToIRIString(imp.Value.Item2));
                }
                else
                {
                    xw.WriteStartElement("rdf", "RDF", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                    xw.WriteAttributeString("xmlns", "owl", null, "http://www.w3.org/2002/07/owl#");
                    xw.WriteStartElement("owl", "Ontology", "http://www.w3.org/2002/07/owl#");
                    xw.WriteAttributeString("rdf", "about", null, ontologyIri);
                    xw.WriteEndElement();
                }
                var writer = new Writer(xw, ns, owlXml, importedOntologies);
                foreach (var s in body.Statements)
                    writer.Axiom(s);
                xw.WriteEndElement();
            }
            return sb.ToString();
        }
    }

}

namespace OwlIntegration
{
    public static class OWLPathUriTools
    {
        /// <summary>The DL name of an IRI: its local name, its namespace in brackets ("cat[&lt;http://x.org/zoo#&gt;]").</summary>
        public static string Iri2Dl(string iri, EntityKind kind)
        {
            int i = Math.Max(iri.LastIndexOf('#'), iri.LastIndexOf('/'));
            if (i < 0) return iri;
            return iri.Substring(i + 1) + "[<" + iri.Substring(0, i + 1) + ">]";
        }
    }
}
