/*
 * Writes the statements of a DL paragraph into a string as an OWL ontology, in OWL/XML or, when
 * owlXml is false, in RDF/XML. GetOWLXML writes the root element, the ontology header and the
 * imports, then hands each statement to a nested Writer that turns DL names into IRIs and writes
 * one element tree per axiom. In RDF/XML, each axiom becomes a subject node with property
 * elements, and any class that has no name becomes a nested blank node. OWLPathUriTools.Iri2Dl
 * goes the other way and turns an IRI into a bracketed DL name that Writer.Iri maps back.
 */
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

        const string RDF = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        const string RDFS = "http://www.w3.org/2000/01/rdf-schema#";
        const string OWL = "http://www.w3.org/2002/07/owl#";

        /// <summary>The namespaces of the prefixes a name may carry as "pfx:local" (as "rdfs:comment").</summary>
        static readonly Dictionary<string, string> standardNs = new Dictionary<string, string>
        {
            { "rdf", RDF }, { "rdfs", RDFS }, { "owl", OWL }, { "xsd", "http://www.w3.org/2001/XMLSchema#" }
        };

        /// <summary>
        /// Holds the XmlWriter, the namespace for names without a prefix, the format flag and the
        /// imports, which map each prefix to its namespace and location. Each method writes at the
        /// writer's current position, so the order of calls sets the nesting of elements.
        /// </summary>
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
                if (pfx == null)
                {
                    // Only prefixes listed in standardNs are expanded, and c > 0 requires at least
                    // one character before the colon. Any other colon stays part of the local
                    // name, which is placed under ns.
                    int c = name.IndexOf(':');
                    return c > 0 && standardNs.ContainsKey(name.Substring(0, c)) ? standardNs[name.Substring(0, c)] + name.Substring(c + 1) : ns + name;
                }
                var local = name.Substring(0, name.IndexOf('['));
                // The angle brackets are stripped, and the namespace inside them is joined to the
                // local name.
                if (pfx.StartsWith("<")) return pfx.Substring(1, pfx.Length - 2) + local;
                return (imports.ContainsKey(pfx) ? Lordario.CNL.CNLTools.GetCanonicalNs(imports[pfx].Item1) : pfx + ":") + local;
            }

            /// <summary>
            /// Writes an empty element whose IRI attribute refers to the named entity.
            /// </summary>
            void Named(string el, string name)
            {
                w.WriteStartElement(el);
                w.WriteAttributeString("IRI", Iri(name));
                w.WriteEndElement();
            }

            /// <summary>
            /// Calls itself for nested operands, writing each one as a child element in order. Top
            /// and Bottom use an abbreviatedIRI instead of a full IRI. Any other concept kind
            /// throws, and by then part of the document has already been written.
            /// </summary>
            public void Concept(Node c)
            {
                if (c is Atomic) Named("Class", (c as Atomic).id);
                else if (c is Top || c is Bottom) { w.WriteStartElement("Class"); w.WriteAttributeString("abbreviatedIRI", c is Top ? "owl:Thing" : "owl:Nothing"); w.WriteEndElement(); }
                else if (c is ConceptNot) { w.WriteStartElement("ObjectComplementOf"); Concept((c as ConceptNot).C); w.WriteEndElement(); }
                else if (c is ConceptAnd || c is ConceptOr)
                {
                    w.WriteStartElement(c is ConceptAnd ? "ObjectIntersectionOf" : "ObjectUnionOf");
                    foreach (var e in c is ConceptAnd ? (c as ConceptAnd).Exprs : (c as ConceptOr).Exprs) Concept(e);
                    w.WriteEndElement();
                }
                else if (c is SomeRestriction || c is OnlyRestriction)
                {
                    w.WriteStartElement(c is SomeRestriction ? "ObjectSomeValuesFrom" : "ObjectAllValuesFrom");
                    // The property is written before the filler class, the child order that
                    // ObjectSomeValuesFrom and ObjectAllValuesFrom use.
                    Role(c is SomeRestriction ? (c as SomeRestriction).R : (c as OnlyRestriction).R);
                    Concept(c is SomeRestriction ? (c as SomeRestriction).C : (c as OnlyRestriction).C);
                    w.WriteEndElement();
                }
                else if (c is InstanceSet) { w.WriteStartElement("ObjectOneOf"); foreach (var i in (c as InstanceSet).Instances) Individual(i); w.WriteEndElement(); }
                else throw new NotSupportedException("The concept " + c.GetType().Name + " has no OWL form here.");
            }

            public void Role(Node r)
            {
                // An inverse role wraps its inner role in ObjectInverseOf, and nested inversions
                // nest in the same way.
                if (r is RoleInversion) { w.WriteStartElement("ObjectInverseOf"); Role((r as RoleInversion).R); w.WriteEndElement(); }
                else Named("ObjectProperty", (r as Atomic).id);
            }

            public void Individual(Instance i)
            {
                Named("NamedIndividual", (i as NamedInstance).name);
            }

            public void Axiom(Statement s)
            {
                if (!owlXml) { RdfAxiom(s); return; }
                string el;
                // The element name is chosen before anything is written, so an unsupported
                // statement throws before it leaves a start element open.
                if (s is Subsumption) el = "SubClassOf";
                else if (s is Equivalence) el = "EquivalentClasses";
                else if (s is InstanceOf) el = "ClassAssertion";
                else if (s is RelatedInstances) el = "ObjectPropertyAssertion";
                else if (s is SameInstances) el = "SameIndividual";
                else if (s is DLAnnotationAxiom) el = "AnnotationAssertion";
                else throw new NotSupportedException("The statement " + s.GetType().Name + " has no OWL form here.");
                w.WriteStartElement(el);
                // The children go in OWL/XML order: subclass before superclass, class before
                // individual, and property, then subject, then object.
                if (s is Subsumption) { Concept((s as Subsumption).C); Concept((s as Subsumption).D); }
                else if (s is Equivalence) foreach (var e in (s as Equivalence).Equivalents) Concept(e);
                else if (s is InstanceOf) { Concept((s as InstanceOf).C); Individual((s as InstanceOf).I); }
                else if (s is RelatedInstances) { Role((s as RelatedInstances).R); Individual((s as RelatedInstances).I); Individual((s as RelatedInstances).J); }
                else if (s is SameInstances) foreach (var i in (s as SameInstances).Instances.List) Individual(i);
                else
                {
                    var a = s as DLAnnotationAxiom;
                    // An annotation is written as the property, then the subject as an IRI
                    // element, then a Literal holding the value.
                    Named("AnnotationProperty", a.annotName);
                    w.WriteElementString("IRI", Iri(a.subject));
                    w.WriteStartElement("Literal");
                    // The xml:lang attribute is added only when a language is set.
                    if (!string.IsNullOrEmpty(a.language)) w.WriteAttributeString("xml", "lang", null, a.language);
                    w.WriteString(a.value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }

            #region RDF/XML: the axioms as triples, each subject a node element, each predicate a property element
            /// <summary>
            /// Returns null for a class that has no name. Callers use the null to choose between
            /// referring to the class and nesting a blank node for it.
            /// </summary>
            string ClassIri(Node c)
            {
                if (c is Atomic) return Iri((c as Atomic).id);
                if (c is Top) return OWL + "Thing";
                if (c is Bottom) return OWL + "Nothing";
                return null;
            }

            /// <summary>An element named by an IRI: its namespace up to the last '#' or '/', then its local name.</summary>
            void StartElement(string iri)
            {
                int i = Math.Max(iri.LastIndexOf('#'), iri.LastIndexOf('/')) + 1;
                w.WriteStartElement(iri.Substring(i), iri.Substring(0, i));
            }

            void Resource(string prefix, string local, string elNs, string iri)
            {
                // Writes a property element that points at a named resource through rdf:resource.
                w.WriteStartElement(prefix, local, elNs);
                w.WriteAttributeString("rdf", "resource", RDF, iri);
                w.WriteEndElement();
            }

            /// <summary>The node of a subject (rdf:about its IRI; a blank node without one) with the properties more writes.</summary>
            void Subject(string prefix, string local, string elNs, string iri, Action more)
            {
                w.WriteStartElement(prefix, local, elNs);
                // A null IRI leaves out rdf:about, which makes the node blank. The properties that
                // more writes go inside the node before it is closed.
                if (iri != null) w.WriteAttributeString("rdf", "about", RDF, iri);
                more?.Invoke();
                w.WriteEndElement();
            }

            /// <summary>A class expression as a node: a named owl:Class, else a blank owl:Class or owl:Restriction describing it.</summary>
            void ClassNode(Node c, Action more = null)
            {
                // more is passed through to the node, so the caller's extra properties, such as
                // rdfs:subClassOf, land inside the same node after the properties that describe
                // the class.
                var iri = ClassIri(c);
                if (iri != null) Subject("owl", "Class", OWL, iri, more);
                else if (c is ConceptNot) Subject("owl", "Class", OWL, null, () => { ClassProperty("owl", "complementOf", OWL, (c as ConceptNot).C); more?.Invoke(); });
                else if (c is ConceptAnd || c is ConceptOr) Subject("owl", "Class", OWL, null, () =>
                {
                    w.WriteStartElement("owl", c is ConceptAnd ? "intersectionOf" : "unionOf", OWL);
                    // With parseType Collection, the child nodes form an RDF list of the operands.
                    w.WriteAttributeString("rdf", "parseType", RDF, "Collection");
                    foreach (var e in c is ConceptAnd ? (c as ConceptAnd).Exprs : (c as ConceptOr).Exprs) ClassNode(e);
                    w.WriteEndElement();
                    more?.Invoke();
                });
                else if (c is SomeRestriction || c is OnlyRestriction) Subject("owl", "Restriction", OWL, null, () =>
                {
                    var r = c is SomeRestriction ? (c as SomeRestriction).R : (c as OnlyRestriction).R;
                    // For an inverse role, onProperty holds a blank node whose owl:inverseOf names
                    // the property. Only one level of inversion is read here.
                    if (r is RoleInversion)
                    {
                        w.WriteStartElement("owl", "onProperty", OWL);
                        Subject("rdf", "Description", RDF, null, () => Resource("owl", "inverseOf", OWL, Iri(((r as RoleInversion).R as Atomic).id)));
                        w.WriteEndElement();
                    }
                    else Resource("owl", "onProperty", OWL, Iri((r as Atomic).id));
                    ClassProperty("owl", c is SomeRestriction ? "someValuesFrom" : "allValuesFrom", OWL, c is SomeRestriction ? (c as SomeRestriction).C : (c as OnlyRestriction).C);
                    more?.Invoke();
                });
                else if (c is InstanceSet) Subject("owl", "Class", OWL, null, () =>
                {
                    w.WriteStartElement("owl", "oneOf", OWL);
                    w.WriteAttributeString("rdf", "parseType", RDF, "Collection");
                    // Each member of the set is written as an rdf:Description about its IRI.
                    foreach (var i in (c as InstanceSet).Instances) Subject("rdf", "Description", RDF, Iri((i as NamedInstance).name), null);
                    w.WriteEndElement();
                    more?.Invoke();
                });
                else throw new NotSupportedException("The concept " + c.GetType().Name + " has no OWL form here.");
            }

            /// <summary>A property whose value is a class: rdf:resource for a named class, else the class's node inside.</summary>
            void ClassProperty(string prefix, string local, string elNs, Node c)
            {
                var iri = ClassIri(c);
                // A named class is given by reference, and any other class is written as a node
                // inside the property element.
                if (iri != null) { Resource(prefix, local, elNs, iri); return; }
                w.WriteStartElement(prefix, local, elNs);
                ClassNode(c);
                w.WriteEndElement();
            }

            void IndividualNode(Instance i, Action more)
            {
                Subject("owl", "NamedIndividual", OWL, Iri((i as NamedInstance).name), more);
            }

            void RdfAxiom(Statement s)
            {
                // A subsumption C ⊑ D becomes the node of C carrying rdfs:subClassOf D.
                if (s is Subsumption) ClassNode((s as Subsumption).C, () => ClassProperty("rdfs", "subClassOf", RDFS, (s as Subsumption).D));
                else if (s is Equivalence)
                {
                    var e = (s as Equivalence).Equivalents;
                    // The first class of an equivalence is the subject, and each of the others
                    // becomes one owl:equivalentClass of it.
                    ClassNode(e[0], () => { foreach (var c in e.Skip(1)) ClassProperty("owl", "equivalentClass", OWL, c); });
                }
                else if (s is InstanceOf) IndividualNode((s as InstanceOf).I, () => ClassProperty("rdf", "type", RDF, (s as InstanceOf).C));
                else if (s is RelatedInstances)
                {
                    var ri = s as RelatedInstances;
                    bool inverse = ri.R is RoleInversion;
                    var role = (inverse ? (ri.R as RoleInversion).R : ri.R) as Atomic;
                    // An inverse role swaps subject and object so that the named property can be
                    // used directly. R⁻(I, J) is written as J with property R pointing at I.
                    IndividualNode(inverse ? ri.J : ri.I, () =>
                    {
                        // The predicate element is named by the role's IRI and split by
                        // StartElement.
                        StartElement(Iri(role.id));
                        w.WriteAttributeString("rdf", "resource", RDF, Iri(((inverse ? ri.I : ri.J) as NamedInstance).name));
                        w.WriteEndElement();
                    });
                }
                else if (s is SameInstances)
                {
                    var l = (s as SameInstances).Instances.List;
                    // The first individual is the subject, and each of the others becomes one
                    // owl:sameAs of it.
                    IndividualNode(l[0], () => { foreach (var i in l.Skip(1)) Resource("owl", "sameAs", OWL, Iri((i as NamedInstance).name)); });
                }
                else if (s is DLAnnotationAxiom)
                {
                    var a = s as DLAnnotationAxiom;
                    // The annotation becomes a property element named by the annotation's IRI,
                    // placed on the subject's node, with the value as its text.
                    Subject("rdf", "Description", RDF, Iri(a.subject), () =>
                    {
                        StartElement(Iri(a.annotName));
                        if (!string.IsNullOrEmpty(a.language)) w.WriteAttributeString("xml", "lang", null, a.language);
                        w.WriteString(a.value);
                        w.WriteEndElement();
                    });
                }
                else throw new NotSupportedException("The statement " + s.GetType().Name + " has no OWL form here.");
            }
            #endregion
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
            // An empty or null ns falls back to the example namespace, and the result is then made
            // canonical.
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
                    // One Prefix element is written for each import, and after them one Import
                    // element for each import, giving its location as an IRI.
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
                    xw.WriteStartElement("rdf", "RDF", RDF);
                    xw.WriteAttributeString("xmlns", "owl", null, OWL);
                    xw.WriteAttributeString("xmlns", "rdfs", null, RDFS);
                    xw.WriteStartElement("owl", "Ontology", OWL);
                    // Because the namespace is null, the writer resolves the "rdf" prefix already
                    // declared by the root element.
                    xw.WriteAttributeString("rdf", "about", null, ontologyIri);
                    foreach (var imp in importedOntologies)
                    {
                        xw.WriteStartElement("owl", "imports", OWL);
                        xw.WriteAttributeString("rdf", "resource", null, PathToIRIString(imp.Value.Item2));
                        xw.WriteEndElement();
                    }
                    // The owl:Ontology element is closed here, so the RDF axioms follow as its
                    // siblings. In OWL/XML the Ontology root stays open and holds the axioms.
                    xw.WriteEndElement();
                }
                var writer = new Writer(xw, ns, owlXml, importedOntologies);
                foreach (var s in body.Statements)
                    writer.Axiom(s);
                // This closes the root element of either format.
                xw.WriteEndElement();
            }
            // The string is read after the using block, whose disposal of the XmlWriter flushes
            // everything into sb.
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
