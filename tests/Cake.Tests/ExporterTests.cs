/*
 * Checks the export routes of the Cake service: XSD, XML, SKOS RDF, thesaurus text, PDF and Excel
 * reports built from one small thesaurus. Open fills a fresh session with Vehicle over Car and
 * Truck, a synonym and a Spanish translation, and each test then adds what its report needs before
 * fetching it. PDF results go through Pdf, which checks the header and opens the document, and
 * Lines, which rebuilds the drawn text line by line from the page content operators. Excel results
 * are opened with ClosedXML and checked cell by cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Cake.Engine;
using Cake.Services.Core.DataModel;
using ClosedXML.Excel;
using knowledgeMANAGER.Services.Core.DataModel;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class ExporterTests
    {
        /// <summary>
        /// SKOS and RDF namespaces, used to find concepts and read their rdf:about and rdf:resource
        /// attributes.
        /// </summary>
        private static readonly XNamespace Skos = "http://www.w3.org/2004/02/skos/core#";
        private static readonly XNamespace Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private readonly ServiceFixture service;

        public ExporterTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>Vehicle over Car and Truck, Automobile a synonym of Car, Coche its Spanish translation.</summary>
        private (ServiceSession session, Term vehicle, Term car, Term coche) Open(string baseline)
        {
            var session = service.OpenSession(baseline);
            var engine = session.Engine;
            Term vehicle = engine.CreateTerm("Vehicle", null, null);
            Term car = engine.CreateTerm("Car", null, null);
            // Markup and an entity in the scope note show how each report strips or decodes them.
            car.ScopeNote = "<p>A road vehicle &amp; its driver.</p>";
            Term truck = engine.CreateTerm("Truck", null, null);
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, car, null);
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, vehicle, truck, null);
            engine.AddRSHP(engine.Semantics_EquivalenceType, car, engine.CreateTerm("Automobile", null, null), null);
            Term coche = engine.CreateTerm("Coche", engine.AddLanguage("Spanish", "ES"), null);
            coche.ScopeNote = "Vehículo de carretera.";
            engine.SetTranslation(car, coche);
            return (session, vehicle, car, coche);
        }

        /// <summary>
        /// Builds a MetaAsQuestion with every rationale field filled, serialized as JSON, so a test
        /// can store it straight into a term without going through the service; only the response
        /// varies.
        /// </summary>
        private static string Legacy(int response)
        {
            return JsonConvert.SerializeObject(new MetaAsQuestion {
                id = "q1", question = "Is it registered?", information = "Land register", response = response, meaningYes = "registered", meaningNo = "not registered",
                legislativeResponse = true, legislativeRationale = "Act 1", caseLawRationale = "Case 2", doctrinalRationale = "Doctrine 3", lrRangeRationale = "Range 4", isVisible = true });
        }

        private static PdfDocument Pdf(byte[] bytes)
        {
            // Every PDF route must start with the "%PDF" header before PdfSharp is asked to open
            // it.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(bytes, 0, 4));
            // Import mode gives read access to the pages and their content streams.
            return PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import);
        }

        /// <summary>The words drawn on each line of the PDF (a move to another line starts a new one).</summary>
        private static List<List<string>> Lines(PdfDocument pdf)
        {
            // Starts with one empty line, so text drawn before any move still has a line to go
            // into.
            var lines = new List<List<string>> { new List<string>() };
            // Td moves the text position: only an integer y offset of zero stays on the same line,
            // and any other operand starts a new one. Tj draws its string operand, which is added
            // as one word to the current line.
            foreach (PdfPage page in pdf.Pages)
                foreach (COperator op in ContentReader.ReadContent(page).OfType<COperator>())
                    if (op.OpCode.Name == "Td" && !(op.Operands[1] is CInteger y && y.Value == 0))
                        lines.Add(new List<string>());
                    else if (op.OpCode.Name == "Tj")
                        lines.Last().Add(((CString)op.Operands[0]).Value);
            return lines;
        }

        [Fact]
        public void XsdAndXmlReportsFollowTheHierarchy()
        {
            var (session, _, _, _) = Open("exports-xsd");
            string sid = "?sessionId=" + session.SessionId;

            // version=2 comes back as "v2" on the schema root.
            var xsd = XDocument.Parse(service.Get("/generateXsdReport" + sid + "&version=2").text);
            XNamespace xs = "http://www.w3.org/2001/XMLSchema";
            Assert.Equal("v2", (string)xsd.Root.Attribute("version"));
            var vehicle = xsd.Root.Elements(xs + "element").Single(e => (string)e.Attribute("name") == "vehicle");
            // Term names become lowercase element names, with Car and Truck nested inside
            // Vehicle's element.
            Assert.Equal(new[] { "car", "truck" }, vehicle.Descendants(xs + "element").Select(e => (string)e.Attribute("name")).OrderBy(n => n));
            // In the XSD the scope note loses its tags and its entity: "<p>A road vehicle &amp;
            // its driver.</p>" becomes "A road vehicle  its driver." with two spaces.
            Assert.Contains("\"A road vehicle  its driver.\"", vehicle.ToString());

            var xml = XDocument.Parse(service.Get("/generateXmlReport" + sid + "&twoLetterISORegion=ES").text);
            // The top term of the hierarchy becomes the document root.
            Assert.Equal("vehicle", xml.Root.Name.LocalName);
            Assert.Equal(new[] { "car", "truck" }, xml.Root.Elements().Select(e => e.Name.LocalName).OrderBy(n => n));
        }

        [Fact]
        public void XmlReportOfTwoHierarchiesIsWellFormed()
        {
            var (session, _, _, _) = Open("exports-xml-roots");
            var engine = session.Engine;
            // A second, separate hierarchy would give two roots; the report must still parse as a
            // document with one root.
            engine.AddRSHP(engine.Semantics_GeneralizationSpecialization, engine.CreateTerm("Building", null, null), engine.CreateTerm("House", null, null), null);

            var xml = XDocument.Parse(service.Get("/generateXmlReport?sessionId=" + session.SessionId + "&twoLetterISORegion=ES").text);
            Assert.Equal("building", xml.Root.Name.LocalName);
            // Building is the root here, and every term of both hierarchies appears somewhere
            // below it.
            Assert.Equal(new[] { "car", "house", "truck", "vehicle" }, xml.Root.Descendants().Select(e => e.Name.LocalName).Distinct().OrderBy(n => n));
        }

        [Fact]
        public void OrganizationalPivotReportWritesSkosConcepts()
        {
            var (session, vehicle, car, coche) = Open("exports-rdf");

            // A leading byte-order mark is trimmed from the decoded text so Parse starts at the
            // XML itself.
            var rdf = XDocument.Parse(Encoding.UTF8.GetString(service.GetBytes("/generateOrganizationalPivotReport?sessionId=" + session.SessionId)).TrimStart('\uFEFF'));
            // Concepts are identified by an rdf:about URI ending in "/" plus the term's
            // InternalCode.
            XElement Concept(Term term) => rdf.Descendants(Skos + "Concept").Single(c => ((string)c.Attribute(Rdf + "about")).EndsWith("/" + term.InternalCode));
            // Returns null when the concept has no such link element.
            string Link(XElement concept, string name) => (string)concept.Element(Skos + name)?.Attribute(Rdf + "resource");
            Assert.Equal(2, Concept(vehicle).Elements(Skos + "narrower").Count());
            Assert.EndsWith("/" + vehicle.InternalCode, Link(Concept(car), "broader"));
            Assert.Equal("Automobile", (string)Concept(car).Element(Skos + "altLabel"));
            // Unlike the XSD, SKOS keeps the ampersand, decoded from "&amp;", while the tags are
            // removed.
            Assert.Equal("A road vehicle & its driver.", (string)Concept(car).Element(Skos + "scopeNote"));
            // xml:lang carries the language's name here, not a two-letter code.
            Assert.Equal("Spanish", (string)Concept(coche).Element(Skos + "prefLabel").Attribute(XNamespace.Xml + "lang"));
        }

        [Fact]
        public void ThesaurusReportsListTermsWithTheirReferences()
        {
            var (session, vehicle, car, _) = Open("exports-thesaurus");
            // reportType is appended per call: 0 gives the text listing, 2 SKOS XML and 6 the
            // numbered outline.
            string q = "/generateThesaurusReport?sessionId=" + session.SessionId + "&languageId=99&relType=organizational&reportType=";

            // Lines are split on "\n" and a trailing "\r" is removed, so either line ending
            // passes.
            string[] alphabetical = service.Get(q + "0").text.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            int at = Array.IndexOf(alphabetical, "Car");
            // The three lines after Car are tab-indented: its scope note as SN, its synonym as UF
            // and its broader term as BT.
            Assert.Equal(new[] { "\tSN A road vehicle & its driver.", "\tUF Automobile", "\tBT Vehicle" }, alphabetical.Skip(at + 1).Take(3));

            var skos = XDocument.Parse(service.Get(q + "2").text);
            var concept = skos.Root.Elements(Skos + "Concept").Single(c => (string)c.Element(Skos + "prefLabel") == "Car");
            // This report names concepts "urn:cake:term:" plus the InternalCode, unlike the
            // "/"-ended URIs of the pivot report.
            Assert.Equal("urn:cake:term:" + vehicle.InternalCode, (string)concept.Element(Skos + "broader").Attribute(Rdf + "resource"));
            Assert.Equal("en", (string)concept.Element(Skos + "prefLabel").Attribute(XNamespace.Xml + "lang"));

            // Each child is numbered after its parent and one tab deeper: Vehicle is 1, its
            // children 1.1 and 1.2.
            Assert.Equal("1 Vehicle\n\t1.1 Car\n\t1.2 Truck\n", service.Get(q + "6").text.Replace("\r", ""));
        }

        [Fact]
        public void NationalPdfReportDrawsTheTermsTheirQuestionsAndTheFlag()
        {
            var (session, _, car, coche) = Open("exports-national-pdf");
            string sid = "?sessionId=" + session.SessionId;
            foreach (var term in new[] { car, coche })
            {
                // The same statement and attribute go on the pivot term and on its translation, so
                // both sides of the report have them.
                service.PostJson("/term/setStatement" + sid + "&termId=" + term.InternalCode, new { id = "q1", question = "Is it registered?", response = 1, meaningYes = "registered", isVisible = true });
                service.PostJson("/term/setAttributeForTerm" + sid + "&termId=" + term.InternalCode, new { id = "a1", name = "colour", value = 1, meaningYes = "red", isVisible = true });
            }
            // An ES.svg flag, named by Spanish's two-letter code, is written into the wwwroot
            // flags folder under the current directory before the report is asked for.
            string flags = Path.Combine(Environment.CurrentDirectory, "wwwroot", "assets", "flags", "4x3");
            Directory.CreateDirectory(flags);
            File.WriteAllText(Path.Combine(flags, "ES.svg"), "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"640\" height=\"480\"><rect width=\"640\" height=\"480\" fill=\"#c60b1e\"/><rect y=\"120\" width=\"640\" height=\"240\" fill=\"#ffc400\"/></svg>");

            var pdf = Pdf(service.GetBytes("/generateNationalPdfReport" + sid + "&languageId=" + coche.Language.JC));
            Assert.True(pdf.PageCount >= 1);
            // The drawn flag shows up as an XObject resource on the first page.
            Assert.NotNull(pdf.Pages[0].Resources.Elements.GetDictionary("/XObject"));
            Assert.Equal("Spanish to pivot Report", pdf.Info.Title);
            // Words of all lines are joined with spaces, so text that wraps across lines still
            // matches; the answer shows meaningYes because the response is 1.
            Assert.Contains("-Question: \"Is it registered?\" -Description: -Answer: \"registered\"", string.Join(" ", Lines(pdf).SelectMany(l => l)));
            var pivot = Pdf(service.GetBytes("/generateNationalPdfReport" + sid + "&languageId=99"));
            // Asked with the other language id, the same question shows "No explanation available"
            // after its description label.
            Assert.Contains("-Question: \"Is it registered?\" -Description: No explanation available", string.Join(" ", Lines(pivot).SelectMany(l => l)));
        }

        [Fact]
        public void MappingReportAndMetaMatricesArePdfDocuments()
        {
            var (session, _, _, coche) = Open("exports-mapping");
            // The Statement meta is stored directly on the translation with response 2.
            coche.CreateSimpleMetaInThisTerm("Statement", Legacy(2));
            string sid = "?sessionId=" + session.SessionId;
            // Pivot names of growing width bring the translation's name to every place of its line.
            for (int k = 0; k < 80; k++)
                session.Engine.SetTranslation(session.Engine.CreateTerm("Dog" + new string('i', k), null, null), session.Engine.CreateTerm("Perro", coche.Language, null));

            var mapping = Pdf(service.GetBytes("/generateMappingReport" + sid + "&languageId=" + coche.Language.JC));
            Assert.Equal("Pivot to Spanish Report", mapping.Info.Title);
            // "\"Perro" and the run "\" and is defined as ..." make one word: no line ends inside it.
            Assert.DoesNotContain(Lines(mapping), line => line.LastOrDefault() == "\"Perro");
            // The title page ends with a page break, the matrix follows on the next page.
            Assert.Equal(2, Pdf(service.GetBytes("/getMetaAsReportMatrix" + sid)).PageCount);
            // The percentage matrix has the same two-page layout.
            Assert.Equal(2, Pdf(service.GetBytes("/getMetaAsPercentageReportMatrix" + sid)).PageCount);
        }

        [Fact]
        public void ExcelReportsListTermsQuestionsAndFactsheets()
        {
            var (session, _, car, coche) = Open("exports-excel");
            string sid = "?sessionId=" + session.SessionId;
            foreach (var term in new[] { car, coche })
            {
                service.PostJson("/term/setStatement" + sid + "&termId=" + term.InternalCode, new { id = "q1", question = "Is it fast?", response = 1, meaningYes = "fast", isVisible = true });
                service.PostJson("/term/setAttributeForTerm" + sid + "&termId=" + term.InternalCode, new { id = "a1", name = "colour", value = 1, meaningYes = "red", isVisible = true });
            }
            // Fetches a workbook with the Spanish language id appended and opens its first sheet.
            IXLWorksheet Sheet(string route) => new XLWorkbook(new MemoryStream(service.GetBytes("/" + route + sid + "&languageId=" + coche.Language.JC))).Worksheet(1);

            var national = Sheet("generateNationalExcelReport");
            // Row 1 is the header; row 2 holds Coche, its pivot term Car in column E and the
            // Spanish scope note in F.
            Assert.Equal(new[] { "National Term", "Coche", "Car", "Vehículo de carretera." }, new[] { "A1", "A2", "E2", "F2" }.Select(c => national.Cell(c).GetString()));
            Assert.True(national.Cell("G1").Style.Font.Bold);
            // Colors are compared as ARGB integers, because System.Drawing colors with equal
            // channels can still differ in Equals when only one is named.
            Assert.Equal(System.Drawing.Color.FromArgb(158, 229, 149).ToArgb(), national.Cell("A1").Style.Fill.BackgroundColor.Color.ToArgb());

            var questions = Sheet("generateQuestionsExcelReports");
            // A response of 1 is written as "Yes", followed by meaningYes.
            Assert.Equal(new[] { "Coche", "q1", "Is it fast?", "Yes", "fast" }, new[] { "A2", "B2", "C2", "D2", "E2" }.Select(c => questions.Cell(c).GetString()));

            var factsheets = Sheet("generateFactsheetsExcelReports");
            // The factsheet lays out the term's attribute in the same columns as the questions
            // sheet.
            Assert.Equal(new[] { "Coche", "a1", "colour", "Yes", "red" }, new[] { "A2", "B2", "C2", "D2", "E2" }.Select(c => factsheets.Cell(c).GetString()));
        }
    }
}
