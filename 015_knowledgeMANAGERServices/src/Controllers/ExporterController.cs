/*
 * Exports the session's terminology as documents through HTTP GET actions. Each action first
 * validates the session with SessionManager.CheckRequestParameters, then reads terms,
 * relationships and meta questions or attributes from the DataStore it returns. The output is one
 * of several formats: an XSD or XML tree built from string templates, a PDF laid out with the
 * DevExpress word processor, an XLSX workbook, or a SKOS RDF/XML document. The recursive XSD and
 * XML builders share instance state: the isXSDRoot and isXMLRoot flags mark the first root seen,
 * and all_terms collects every visited name. PDF and Excel actions write to a temporary file
 * opened with DeleteOnClose and return that stream in a FileStreamResult. On exceptions the XSD,
 * XML and RDF actions return status 500; the other actions log and return whatever result was set,
 * which is null if none was.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using ex = Cake.DomainReuser.BLL;
using en = Cake.Engine;
using System.Collections.Generic;
using Cake.Services.Core.Managers;
using Cake.Services.Core.Controllers;
using System.Drawing;
using System.Globalization;
using Cake.Services.Core;
using System.Xml;
using System.Text;
using System.Diagnostics;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraPrinting;
using DevExpress.Spreadsheet;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Services;
using knowledgeMANAGER.Services.Core.Managers;

namespace knowledgeMANAGER.Services.Controllers
{
    /// <summary>
    /// Routes come from the HttpGet templates on each action, and helpers shared by several reports
    /// are ordinary members of the class. A new report should follow the same pattern as the
    /// existing ones: a temporary file opened with DeleteOnClose, rewound to position 0 and handed
    /// to a FileStreamResult, so that disposing the response stream also removes the file.
    /// </summary>
    public class ExporterController : Controller
    {
        #region ATTRIBUTES

        //------------------------------------------------------------------------------------------------------------------------
        // XML
        //------------------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// XML Header
        /// </summary>
        private const string xml_header = @"<?xml version=""1.0"" encoding=""utf-8""?><{0} xml:lang=""{1}"" xsi:noNamespaceSchemaLocation=""ELRD.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">";
        /// <summary>
        /// {0} is written as both the opening and the closing tag name, and {1} is the inner
        /// content. GetAllChildrenXML passes a third argument that has no placeholder here, and
        /// string.Format ignores surplus arguments.
        /// </summary>
        private const string xml_parent_element = @"<{0}>{1}</{0}>";
        /// <summary>
        /// Produces a self-closing element for a term with no descendants. For "landRegistry" it
        /// yields &lt;landRegistry/&gt;, which matches the form IndentXML leaves after it removes
        /// the space before "/&gt;".
        /// </summary>
        private const string xml_simple_element = @"<{0}/>";
        /// <summary>
        /// Formatting with this template returns its single argument unchanged. Wrapping the
        /// concatenated children with it therefore changes nothing; the only effect is to keep the
        /// call shape the same as for xml_parent_element.
        /// </summary>
        private const string xml_no_element = @"{0}";
        /// <summary>
        /// Closes one root element that xml_header opened. GetXML writes one of these per root, in
        /// the reverse of the order in which the headers were written, so the nesting balances.
        /// </summary>
        private const string xml_footer = @"</{0}>";

        /// <summary>
        /// Evaluated once, when the controller instance is created, as two-digit day, month and
        /// four-digit year joined by dashes. GetXSD puts it into the documentation of the fecha
        /// element in the schema header.
        /// </summary>
        private readonly string date = DateTime.Now.ToString("dd-MM-yyyy");
        /// <summary>
        /// Starts true, and the first GetAllChildrenXML call on this instance sets it to false.
        /// Only that call records a root name whose children are written without an enclosing
        /// element, because GetXML has already written that root's start tag in the header.
        /// </summary>
        private bool isXMLRoot = true;
        /// <summary>
        /// Starts true, and the first GetAllChildrenXSD call that finds descendants sets it to
        /// false; that call uses root_format instead of element_format. A root term with no
        /// descendants leaves the flag true for the next root.
        /// </summary>
        private bool isXSDRoot = true;
        /// <summary>
        /// GetAllChildrenXSD appends the NormalizedName of each term it declares, children before
        /// their parent. The list keeps growing across calls on the same controller instance.
        /// </summary>
        private List<string> all_terms = new List<string>();
        private List<string> rep_terms = new List<string>();

        //------------------------------------------------------------------------------------------------------------------------
        // XSD
        //------------------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// XSD Header
        /// </summary>
        private const string xsd_header =
            @"<?xml version=""1.0"" encoding=""utf-8""?>" + "\n" +
                @"<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"" language=""{0}"" xmlns:vc=""http://www.w3.org/2007/XMLSchema-versioning"" elementFormDefault=""qualified"" attributeFormDefault=""unqualified"" version=""v{1}"" vc:minVersion=""1.1"">" + "\n" +
            @"<xs:element name=""fecha"" type=""xs:date"">" + "\n" +
                @"<xs:annotation><xs:documentation>""{2}""</xs:documentation></xs:annotation></xs:element>" + "\n";
        /// <summary>
        /// {0} is the element name, {1} the documentation text and {2} the nested content, normally
        /// an element_format_complex block. Unlike element_format, it carries no minOccurs
        /// attribute.
        /// </summary>
        private const string root_format =
            @"<xs:element name=""{0}"">" + "\n" +
            @"<xs:annotation><xs:documentation>""{1}""</xs:documentation></xs:annotation>{2}" +
            @"</xs:element>" + "\n";
        /// <summary>
        /// Used for every term other than the first root. For a leaf, {2} is empty, so the element
        /// has only its annotation. For a term with descendants, {2} holds the
        /// element_format_complex block of its children.
        /// </summary>
        private const string element_format =
            @"<xs:element name=""{0}"" minOccurs=""1"">" + "\n" +
            @"<xs:annotation><xs:documentation>""{1}""</xs:documentation></xs:annotation>{2}" +
            @"</xs:element>" + "\n";
        /// <summary>
        /// Wraps the concatenated child declarations in a complexType with a sequence, which
        /// declares each child as nested content of the element it is placed in.
        /// </summary>
        private const string element_format_complex =
            @"<xs:complexType>" + "\n" +
            @"<xs:sequence>" + "\n" +
            @"{0}" + "\n" +
            @"</xs:sequence>" + "\n" +
            @"</xs:complexType>" + "\n";
        /// <summary>
        /// Same shape as element_format, except that {0} goes into a ref attribute. The element
        /// then refers to a declaration made elsewhere instead of declaring a new name.
        /// </summary>
        private const string element_format_rep =
           @"<xs:element ref=""{0}"" minOccurs=""1"">" + "\n" +
           @"<xs:annotation><xs:documentation>""{1}""</xs:documentation></xs:annotation>{2}" +
           @"</xs:element>" + "\n";
        /// <summary>
        /// Declares an empty named element with no annotation, type or occurrence constraint.
        /// </summary>
        private const string element_format_inst =
           @"<xs:element name=""{0}""></xs:element>" + "\n";
        /// <summary>
        /// Closes the xs:schema element that xsd_header opens. GetXSD appends it after all root
        /// declarations and before indenting.
        /// </summary>
        private const string xsd_footer = @"</xs:schema>";

        //------------------------------------------------------------------------------------------------------------------------
        // REPORTS
        //------------------------------------------------------------------------------------------------------------------------
        private const string templateWord = "EmptyReport.docx";
        /// <summary>
        /// Content type for each FileStreamResult in this controller and for the thesaurus File
        /// result. PDF and XLSX exports therefore reach the client as generic binary data, and no
        /// download file name is set for them.
        /// </summary>
        private const string format = "application/octet-stream";

        #endregion

        #region NESTED TYPES

        /// <summary>
        /// Translation of a pivot term with its questions or attributes.
        /// </summary>
        public class TermTranslationInfo
        {
            /// <summary>
            /// The report helpers set this only to a translation that is not null and whose State
            /// is not Eliminated.
            /// </summary>
            public en.Term TranslatedTerm { get; set; }
            public en.Language Language { get; set; }
            /// <summary>
            /// Computed from TranslatedTerm on every read, so reading it while TranslatedTerm is
            /// null throws. The report helpers use it to choose the word questions or answers and
            /// to decide whether the nested detail list is written.
            /// </summary>
            public bool IsPivot => TranslatedTerm.IsPivotLanguage();
            /// <summary>
            /// GetQuestionsReport fills this with the translated term's statements.
            /// GetFactsheetQuestionsReport sets it to null and fills MetaAttributes instead, so
            /// code that reads either list has to know which helper built the entry.
            /// </summary>
            public List<MetaAsQuestion> Metas { get; set; } = new List<MetaAsQuestion>();
            /// <summary>
            /// Defaults to an empty list, so entries built by GetQuestionsReport, which never set
            /// this property, still hold a non-null list here.
            /// </summary>
            public List<MetaAsAttribute> MetaAttributes { get; set; } = new List<MetaAsAttribute>();
        }

        /// <summary>
        /// Pivot term with all its translations for a report.
        /// </summary>
        public class TermReportData
        {
            /// <summary>
            /// Always a term of the language loaded from JC 99 in the question report helpers,
            /// whose translations are collected into Translations.
            /// </summary>
            public en.Term MainTerm { get; set; }
            /// <summary>
            /// The helpers add a TermReportData to the report only when this list has at least one
            /// entry, so every reported main term has at least one translation block.
            /// </summary>
            public List<TermTranslationInfo> Translations { get; set; } = new List<TermTranslationInfo>();
        }

        #endregion

        #region METHODS

        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Cleans a scope note of markup, entities and line breaks.
        /// </summary>
        /// <param name="description"> Description to refactor</param>
        /// <returns> Refactored description</returns>
        //------------------------------------------------------------------------------------------------------------------------
        private string RefactorScopeNote(string description)
        {
            // A null note skips all the replacements and is returned as null. string.Format treats
            // a null argument as empty, so the schema then shows an empty quoted documentation
            // text.
            if (description != null) {
                // Strips markup tags first, so the later replacements of < and > only affect
                // brackets that are left over without a partner.
                description = Regex.Replace(description, @"<[^>]*>", string.Empty);
                // Matches any single character, then everything up to and including the next
                // closing brace. The search starts at the earliest position from which a brace can
                // be reached, so "a{b}c" becomes "c" and "x{y} z}" becomes an empty string.
                description = Regex.Replace(description, @".[^}]*}", string.Empty);
                // Removes from an ampersand through the next semicolon, with no closing brace in
                // between. This covers entities such as "&amp;".
                description = Regex.Replace(description, @"&[^}]*;", string.Empty);
                // Line breaks are removed, not turned into spaces, so the words on either side are
                // joined: "end\r\nstart" becomes "endstart".
                description = Regex.Replace(description, @"\r\n?|\n", string.Empty);
                description = description.Replace("\t", "");
                // Turns any ampersand still present, such as one with no semicolon after it, into
                // the word and. This is needed because a bare & inside xs:documentation makes
                // XmlDocument.LoadXml in IndentXML fail, and the whole schema would then come back
                // empty. For example, "A & B" becomes "A and B".
                description = description.Replace("&", "and");
                // Quotes replace the brackets that are left over without a partner, for the same
                // reason as the ampersand: a raw < in element content is not well-formed XML.
                description = description.Replace("<", "\"");
                description = description.Replace(">", "\"");
            }
            return description;
        }//RefactorScopeNote
           
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Refactors a term by removing unwanted characters. Also puts the first char of the term into lowercase.
        /// </summary>
        /// <param name="term"> Term to refactor</param>
        /// <returns> Refactored term</returns>
        public string RefactorName(string term)
        {     
            // Uses the en-US culture with user overrides disabled, so ToTitleCase gives the same
            // casing on every server, regardless of that machine's regional settings.
            TextInfo textInfo = new CultureInfo("en-us", false).TextInfo;
           
            // The match is greedy, so it runs to the last semicolon before any closing brace: "A
            // &amp; B; C" becomes "A  C". A null term throws ArgumentNullException here.
            term = Regex.Replace(term, @"&[^}]*;", string.Empty);
           
            // We replace all whitespaces with... whitespaces first of all
            term = term.Replace("\n", " ").Replace("\t", " ");

            // Word normalization
            term = textInfo.ToTitleCase(term);

            // ToTitleCase leaves words written entirely in upper case unchanged, so acronyms keep
            // their casing. The first word, up to the first space, then decides whether the first
            // character is lowered. For example, "land registry office" becomes "Land Registry
            // Office", then "land Registry Office", and once the spaces are removed,
            // "landRegistryOffice". "EU law" becomes "EU Law" and ends as "EULaw".
            int index = term.IndexOf(" ");
            // An empty term takes the else branch, and IsAllUpper("") returns true, so First() is
            // never called on an empty string and the empty string passes through.
            if (index >= 0) {
                //checks wether the first part is in uppercase
                string first_part = term.Substring(0, index);
                //if not, makes the first char lowercase
                if (!IsAllUpper(first_part)) {
                    // IsAllUpper reports a one-letter word as not upper case, so a leading "A" is
                    // lowered: "A deed" becomes "A Deed", then "a Deed", and finally "aDeed".
                    term = term.First().ToString().ToLowerInvariant() + term.Substring(1);
                }
            } else {
                //else checks wether the first part is in uppercase
                if (!IsAllUpper(term)) {
                    //if not, makes the first char lowercase
                    term = term.First().ToString().ToLowerInvariant() + term.Substring(1);
                }
            }
            //removes weird characters
            term = term.Replace("_", string.Empty).Replace(" ", string.Empty);
            // Parentheses and hyphens are dropped without a replacement, because the result
            // becomes a tag name in GetAllChildrenXML. A tag such as <a(b/> is not well-formed,
            // and IndentXML would then return an empty document.
            term = term.Replace("(", string.Empty).Replace(")", string.Empty).Replace("-", string.Empty).Replace("_", string.Empty);
            // get rid of commas, slashes, and special symbols....
            term = term.Replace(",", "").Replace("/", "").Replace("@", "").Replace("$", "").Replace("%", "").Replace("&", "And")
                       .Replace("+", "").Replace(";", "");
            // Only the listed characters are removed. Others, such as a dot, an apostrophe or an
            // accented letter, pass through unchanged into the element name.
            return term;
        }//RefactorName

        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Formats XML content using indentation.
        /// </summary>
        /// <param name="xml"> XML content</param>
        /// <returns> Formatted XML</returns> 
        //------------------------------------------------------------------------------------------------------------------------
        public static string IndentXML(string xml)
        {
            // Returns an empty string when the input is not well-formed XML. GetXSD and GetXML
            // still send that empty string with status 200.
            string result = String.Empty;
            MemoryStream memoryStream = new MemoryStream();
            // The writer encodes UTF-16 through Encoding.Unicode. The StreamReader below is
            // created without an encoding, so it relies on byte order mark detection to read this
            // output back correctly.
            XmlTextWriter xml_TextWriter = new XmlTextWriter(memoryStream, Encoding.Unicode);
            XmlDocument xml_Document = new XmlDocument();
            try {
                // Load the XmlDocument with the XML.
                xml_Document.LoadXml(xml);

                // Indented formatting puts each child element on its own line with indentation.
                // Text content is written as loaded.
                xml_TextWriter.Formatting = System.Xml.Formatting.Indented;
                // WriteContentTo writes the document's child nodes, including the XML declaration
                // when the input had one, rather than the document node itself.
                xml_Document.WriteContentTo(xml_TextWriter);
                // The writer buffers its output. This flush pushes it into the MemoryStream before
                // the stream is rewound to position 0, so the reader starts at the first byte and
                // sees all of it.
                xml_TextWriter.Flush();
                memoryStream.Flush();
                memoryStream.Position = 0;

                // Read MemoryStream contents into a StreamReader.
                StreamReader streamReader = new StreamReader(memoryStream);
                // Extract the text from the StreamReader.
                string formattedXml = streamReader.ReadToEnd();
                result = formattedXml;
                // XmlTextWriter writes empty elements as "<name />". This turns them into
                // "<name/>", the same form xml_simple_element produces.
                result = result.Replace(" />", "/>");
            } catch (System.Xml.XmlException xmlException) {
                // Only XmlException is caught. The failure is traced, and result keeps its initial
                // empty string.
                Trace.WriteLine(xmlException);
            }
            memoryStream.Close();
            xml_TextWriter.Close();
            return result;
        }//IndentXML
      
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Builds the XSD elements for a term and all its descendants
        /// </summary>
        /// <param name="dataStore"></param>
        /// <param name="semanticRelationshipType"></param>
        /// <param name="term"></param>
        /// <returns>XSD Document</returns>
        //------------------------------------------------------------------------------------------------------------------------
        public string GetAllChildrenXSD(ex.DataStore dataStore, en.SemanticItem semanticRelationshipType, en.Term term)
        {
            // Builds the schema text bottom-up: each call first builds the declarations of its
            // descendants, then wraps them. For example, A with leaf children B and C yields
            // element_format for B and for C, both placed in element_format_complex, which is then
            // wrapped in root_format if A is the first root with descendants, or in element_format
            // otherwise.
            string xsd = String.Empty;
            // root_term is local, so it is non-empty only in the call that changes isXSDRoot.
            // Nested calls, and every later root, see it empty and take the element_format branch.
            string root_term = String.Empty;

            // Reads descendants for the given relationship type only. A null or empty set makes
            // this term a leaf. The order in which the set enumerates fixes the order of the child
            // declarations.
            HashSet<en.KE> kes = dataStore.Engine.SCM_GetDescendantsForTermAndRelationship_Type(term, semanticRelationshipType);
            // Checks wether the term has or not decendants...
            // In case it has...
            if (kes?.Count > 0) {
                // If this is the root of all descendants...
                if (isXSDRoot) {
                    root_term = term.NormalizedName;
                    isXSDRoot = false;
                }
                // We get all the decendants of this term!
                foreach (en.KE descendant in kes) {
                    // The text of each descendant is appended as the set enumerates it. A term
                    // found under two parents is declared under each of them.
                    xsd += GetAllChildrenXSD(dataStore, semanticRelationshipType, descendant.Term);
                }
                //We add the complextype tags to the element...
                xsd = string.Format(element_format_complex, xsd);
                // Are we in the root?
                if (term.NormalizedName == root_term) {
                    // RefactorName turns the display name into an XML name, and RefactorScopeNote
                    // strips the note of markup and line breaks so that the annotation still
                    // parses in IndentXML.
                    xsd = string.Format(root_format, RefactorName(term.NormalizedName), RefactorScopeNote(term.ScopeNote), xsd);
                }
                else { // Or are we in the middle?
                    xsd = string.Format(element_format, RefactorName(term.NormalizedName), RefactorScopeNote(term.ScopeNote), xsd);
                }
                // Added after the recursion has finished, so a parent's name follows the names of
                // all its descendants in all_terms.
                all_terms.Add(term.NormalizedName);
            } else { // If there are no descendants...
                // Leaf case: element_format with an empty {2}, so the element has only its
                // annotation and no complexType.
                xsd += string.Format(element_format, RefactorName(term.NormalizedName), RefactorScopeNote(term.ScopeNote), string.Empty);
                all_terms.Add(term.NormalizedName);
            }
            return xsd;
        }//GetAllChildrenXSD
 
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Builds the XML elements for a term and all its descendants
        /// </summary>
        /// <param name="dataStore"></param>
        /// <param name="semanticRelationshipType"></param>
        /// <param name="term"></param>
        /// <returns>XML Document</returns>
        //------------------------------------------------------------------------------------------------------------------------
        public string GetAllChildrenXML(ex.DataStore dataStore, en.SemanticItem semanticRelationshipType, en.Term term)
        {
            // Builds instance XML with the same structure as the XSD: leaves become <name/>, other
            // terms <name>children</name>, and the first root contributes only its children
            // because GetXML has already written its start tag. The variable is named xsd but
            // holds XML. For example, root A with children B (which has leaf D) and C returns
            // "<b><d/></b><c/>" from A's call, given that RefactorName lowers those single-word
            // names.
            string xsd = String.Empty;
            string root_term = String.Empty;
            HashSet<en.KE> kes = dataStore.Engine.SCM_GetDescendantsForTermAndRelationship_Type(term, semanticRelationshipType);
            // If this is the root of all descendants...
            if (isXMLRoot) {
                root_term = term.NormalizedName;
                isXMLRoot = false;
            }

            // Checks wether the term has or not decendants...
            // In case it has...
            if (kes?.Count > 0) {
                // We get all the descendants of this term!
                foreach (en.KE descendant in kes) {
                    xsd += GetAllChildrenXML(dataStore, semanticRelationshipType, descendant.Term);
                }
                // xml_no_element returns its argument unchanged, so this line leaves the
                // concatenated children as they are.
                xsd = string.Format(xml_no_element, xsd);
                // Are we in the root?
                if (String.Compare(term.NormalizedName, root_term) != 0) {
                    // The third argument has no placeholder in xml_parent_element and is ignored
                    // by string.Format.
                    xsd = string.Format(xml_parent_element, RefactorName(term.NormalizedName), xsd, RefactorName(term.NormalizedName));
                }
            } else { // If there are no descendants...
                xsd += string.Format(xml_simple_element, RefactorName(term.NormalizedName));
            }
            return xsd;
        }//GetAllChildrenXML

        public bool IsValidJSON(string meta)
        {
            // Any JSON value passes, including a bare number such as 42. Only a
            // JsonReaderException gives false; exceptions of other types propagate to the caller.
            try {
                Newtonsoft.Json.Linq.JToken.Parse(meta);
                return true;
            } catch (Newtonsoft.Json.JsonReaderException readerException) {
                Trace.WriteLine(readerException);
                return false;
            }
        }
        #endregion

        #region ACTIONS

        //------------------------------------------------------------------------------------------------------------------------
        //GET XSD
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// XSD Generator
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="version"></param>
        [HttpGet("generateXsdReport")]
        [DoneAll]
        public ObjectResult GetXSD(string sessionId, string version)
        {
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            ObjectResult result = null;
            try {
                // When the check fails it fills requestMessage, and an empty message falls back to
                // the ErrorBadParameters resource in the 400 response. When it succeeds, dataStore
                // holds the session's store used below.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // XSD Set Up
                    en.SemanticItem semanticRelationshipType = dataStore.Engine.Semantics_GeneralizationSpecialization;
                    // Roots of the generalization hierarchy are ordered by NormalizedNameFormat
                    // before they are put into a HashSet, and the loop below enumerates that set.
                    HashSet<en.Term> roots = dataStore.Engine.SCM_RootTermsForRelationship_Type(semanticRelationshipType)?.OrderBy(term => term.NormalizedNameFormat).ToHashSet();
                    // Keeps only roots whose language has the same JC as the pivot language. If
                    // the engine returned null, terms is null, the foreach below throws, and the
                    // catch turns that into a 500.
                    HashSet<en.Term> terms = roots?.Where(term => term.Language.JC == dataStore.Engine.PivotLanguage.JC).ToHashSet();
                    // {0} becomes the language attribute from the working language's region code,
                    // {1} follows a v in the version attribute, and {2} is this instance's date.
                    // The version is used as sent, so a missing version gives "v".
                    string xsd = string.Format(xsd_header, dataStore.Engine.WorkingLanguage.TwoLetterISORegion, version, date);
                    foreach (en.Term term in terms) {
                        xsd += GetAllChildrenXSD(dataStore, semanticRelationshipType, term); // starts recursive call to fill the XSD report...
                    }
                    xsd += xsd_footer;
                    // The whole schema is parsed once here. If any part is malformed, IndentXML
                    // returns an empty string, and that empty string is still sent with status
                    // 200.
                    xsd = IndentXML(xsd) ;
                    result = StatusCode(200, xsd); //define the result
                } else {
                    result = StatusCode(400, (string.IsNullOrEmpty(requestMessage) ? Properties.Resource.ErrorBadParameters : requestMessage));
                }
            } catch (Exception exception) {
                // The log instance may be null, hence the null-conditional call. The client
                // receives the ErrorOcurred resource text followed by the exception message.
                en.GenericLog.GetInstance()?.WriteException(exception);
                result = StatusCode(500, string.Format("{0}: {1}", Properties.Resource.ErrorOcurred, exception.Message));
            }
            return result;
        }//getXSD

        //------------------------------------------------------------------------------------------------------------------------
        //GET XML
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// XML Generator
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="twoLetterISORegion"></param>
        /// <param name="relationshipInternalCode"></param>
        [HttpGet("generateXmlReport")]
        [DoneAll]
        public ObjectResult GetXML(string sessionId, string twoLetterISORegion, string relationshipInternalCode = null)
        {
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            ObjectResult result = null;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(ExporterController))) {
                    en.SemanticItem semanticRelationshipType;
                    // A missing or non-numeric code falls back to the generalization relationship.
                    // A numeric string such as "12" is parsed and resolved through
                    // SemanticItemFromCode.
                    if (!string.IsNullOrWhiteSpace(relationshipInternalCode) && int.TryParse(relationshipInternalCode, out int internalCode)) {
                        semanticRelationshipType = dataStore.Engine.SemanticItemFromCode(internalCode, false);
                    } else {
                        semanticRelationshipType = dataStore.Engine.Semantics_GeneralizationSpecialization;
                    }
                    HashSet<en.Term> roots = dataStore.Engine.SCM_RootTermsForRelationship_Type( semanticRelationshipType )?.OrderBy( term => term.NormalizedNameFormat ).ToHashSet();
                    HashSet<en.Term> terms = roots?.Where( term => term.Language.JC == dataStore.Engine.PivotLanguage.JC ).ToHashSet();
                    string xml = String.Empty;
                    foreach (en.Term term in terms) {
                        // The region code becomes xml:lang, and each root name becomes an element
                        // that points to ELRD.xsd. Only the first header keeps the XML declaration.
                        string header = string.Format(xml_header, RefactorName(term.NormalizedName), twoLetterISORegion);
                        // IndexOf("?>") + 2 cuts away the declaration from every header after the
                        // first. With roots A and B the text becomes "<?xml ...?><a xml:lang=...>"
                        // followed by "<b xml:lang=...>", so B's element opens inside A's.
                        xml += xml.Length == 0 ? header : header.Substring(header.IndexOf("?>") + 2);
                    }
                    // All descendants are written after every header, so they land inside the
                    // innermost root element opened. Only the first root's children come out
                    // without a wrapper, as described for GetAllChildrenXML.
                    foreach (en.Term term in terms) {
                        xml += GetAllChildrenXML(dataStore, semanticRelationshipType, term); // Starts the recursion to fill the XML report...
                    }
                    foreach (en.Term term in terms.Reverse()) {
                        // Closing tags follow the reverse of the root order of the opening tags, so
                        // the nesting balances. When it does not, IndentXML returns an empty string.
                        xml += string.Format(xml_footer, RefactorName(term.NormalizedName));
                    }
                    // With an empty root set, xml stays empty; LoadXml fails on it and the
                    // response is an empty 200 body.
                    xml = IndentXML(xml);
                    result = StatusCode(200, xml); //define result
                } else {
                    result = StatusCode(400, (string.IsNullOrEmpty(requestMessage) ? Properties.Resource.ErrorBadParameters : requestMessage));
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
                result = StatusCode(500, string.Format("{0}: {1}", Properties.Resource.ErrorOcurred, exception.Message));
            }
            return result;
        }//getXML  

        //------------------------------------------------------------------------------------------------------------------------
        //GET PDF MAPPING
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Text and format type used across some PDF reports.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="formatType"></param>
        /// <param name="wordProcessor"></param>
        public static void FormatToText(DevExpress.XtraRichEdit.API.Native.DocumentRange range, string formatType, DevExpress.XtraRichEdit.RichEditDocumentServer wordProcessor)
        {
            // Paragraph and character updates are opened on the same range, then closed below in
            // the reverse order, so each Begin call is matched by its End call.
            ParagraphProperties paragraphProperties = wordProcessor.Document.BeginUpdateParagraphs(range);
            CharacterProperties characterP = wordProcessor.Document.BeginUpdateCharacters(range);
            // An unknown formatType falls to the default branch, so the range is opened and closed
            // without any change.
            switch (formatType) {
                // Header is centred, 28 point and not bold. The other three styles are justified:
                // Titulo is 18 point bold, IndiceTermino 12 point regular, and Negrita 12 point
                // bold. Every style uses Cambria.
                case "Header":
                    paragraphProperties.Alignment = ParagraphAlignment.Center;
                    characterP.Bold = false;
                    characterP.FontName = "Cambria";
                    characterP.FontSize = 28;
                    break;
                case "Titulo":
                    paragraphProperties.Alignment = ParagraphAlignment.Justify;
                    characterP.Bold = true;
                    characterP.FontName = "Cambria";
                    characterP.FontSize = 18;
                    break;
                case "IndiceTermino":
                    paragraphProperties.Alignment = ParagraphAlignment.Justify;
                    characterP.Bold = false;
                    characterP.FontName = "Cambria";
                    characterP.FontSize = 12;
                    break;
                case "Negrita":
                    paragraphProperties.Alignment = ParagraphAlignment.Justify;
                    characterP.Bold = true;
                    characterP.FontName = "Cambria";
                    characterP.FontSize = 12;
                    break;
                default:
                    break;
            }
            wordProcessor.Document.EndUpdateCharacters(characterP);
            wordProcessor.Document.EndUpdateParagraphs(paragraphProperties);
        }//FormatToText

        /// <summary>
        /// Checks if all the characters for a string are uppercase.
        /// </summary>
        /// <param name="input"> string to verify</param>
        /// <returns></returns>
        public bool IsAllUpper(string input)
        {
            // A single character counts as not upper case, so a one-letter first word such as "A"
            // is lowered by FirstToLower and RefactorName. An empty string skips the loop and
            // returns true. A null input throws on Length.
            if (input.Length == 1) {
                return false;
            }
            for (int i = 0; i < input.Length; i++) {
                // Char.IsUpper is false for digits, spaces and punctuation, so "EU" gives true,
                // while "E.U." and "B2B" give false.
                if (!Char.IsUpper(input[i])) {
                    return false;
                }
            }
            return true;
        }//IsAllUpper

        /// <summary>
        /// Makes the first character lowercase unless the first word is all in uppercase.
        /// </summary>
        /// <param name="input"> string to verify</param>
        /// <returns></returns>
        public string FirstToLower(string input)
        {
            // Applies the same first-word rule as RefactorName, without title-casing. "The deed"
            // becomes "the deed", "EU rules" stays as it is, and "A deed" becomes "a deed". An
            // empty input comes back empty because IsAllUpper("") is true; a null input throws.
            int index = input.IndexOf(" ");
            if (index >= 0) {
                //checks wether the first part is in uppercase
                string first_part = input.Substring(0, index);
                //if not, makes the first char lowercase
                if (!IsAllUpper(first_part)) {
                    input = input.First().ToString().ToLowerInvariant() + input.Substring(1);
                }
            } else {
                //else checks wether the first part is in uppercase
                if (!IsAllUpper(input)) {
                    //if not, makes the first char lowercase
                    input = input.First().ToString().ToLowerInvariant() + input.Substring(1);
                }
            }
            return input;
        }//FirstToLower

        /// <summary>
        /// Removes a trailing "." from the string
        /// </summary>
        /// <param name="input"> string to verify</param>
        /// <returns></returns>
        public string RemoveLastDot(string input)
        {
            // Removes at most one trailing dot, so "end.." becomes "end.". A null input passes
            // this comparison and then throws when it is indexed.
            if (input != string.Empty) {
                if (input[input.Length - 1].Equals('.')) {
                    input = input.Remove(input.Length - 1);
                }
            }
            return input;
        }//RemoveLastDot

        /// <summary>
        /// Gets all the terms by a specific language to compose some reports.
        /// </summary>
        /// <param name="dataStore"></param>
        /// <param name="languageId"></param>
        /// <returns>list with all the info for the reports</returns>
        public List<List<List<string>>> GetNationalTerms(ex.DataStore dataStore, int languageId)
        {
            // Returns one entry per non-null term, in NormalizedNameFormat order. Each entry holds
            // three lists: [0] five fields (internal code, name without line feeds, pivot
            // translation or empty, scope note, scope note B), [1] relationship tokens, and [2]
            // question lines. GetNationalPDF reads these lists by position, so the field order and
            // the token prefixes must stay in step with it.
            List<List<List<string>>> data = new List<List<List<string>>>();
            // A JC that matches no language gives null here, and the Terms() call below then
            // throws. GetNationalPDF checks the language before it calls this method.
            en.Language actualLanguage = dataStore.Engine.LanguageFromJC(languageId); //gets a language by an internal code
            List<en.Term> activeLanguageTerms = actualLanguage.Terms().OrderBy(term => term.NormalizedNameFormat).ToList();

            if (activeLanguageTerms != null) { //checks if the list is not null to continue
                foreach (var term in activeLanguageTerms) {
                    if (term != null) {
                        List<List<string>> terms = new List<List<string>>();
                        List<string> internalInfo = new List<string>() {
                            term.InternalCode.ToString(),
                            Regex.Replace(term.NormalizedName, "\n", ""),
                            term.TranslationInPivot?.ToString() ?? string.Empty,                            
                            term.ScopeNoteAsPlain.Replace("\"", "'").Replace("\r", " ").Replace("\n", " "),
                            term.ScopeNoteBAsPlain.Replace("\"", "'"),
                        };
                        // Trims one trailing dot from both scope notes, because GetNationalPDF
                        // closes each quoted definition with its own dot and would otherwise print
                        // two.
                        internalInfo[3] = RemoveLastDot(internalInfo[3]);
                        internalInfo[4] = RemoveLastDot(internalInfo[4]);
                        terms.Add(internalInfo);

                        // Each relationship adds one block: "K:" with the kind, "T:" with the type
                        // name, one "M:" per member, and then ";". For example: ["K:k", "T:t",
                        // "M:x", "M:y", ";"]. The parser in GetNationalPDF depends on this order.
                        List<string> relationships = new List<string>(); //empty array to get the relationships for this term
                        List<ex.RelationshipsTreeListViewItem> all_relationships = dataStore.Vocabulary.GetSortedRelationshipsByRole(term, true); //get all the relationships for this term
                        // Only rows whose Terms list has at least one entry become blocks. A term
                        // with none leaves its token list empty.
                        var filled_relationships = all_relationships?.Where(row => row.Terms?.Count > 0); //gets only the relationships that contain terms
                        if (filled_relationships != null && filled_relationships.Count() > 0) {
                            var result = filled_relationships.Select(row => new knowledgeMANAGER.Services.Core.DataModel.Relationship(row.Semantic.InternalCode, row.Category, row.Semantic.Name, row.Terms));
                            // Materializing the sequence here keeps the Select from running again
                            // while the loop enumerates it.
                            result = result.ToList();
                            foreach (var relationship in result) { //iterate and add the relationship type with members 
                                var members = relationship.Members;
                                relationships.Add("K:" + relationship.Kind);
                                relationships.Add("T:" + relationship.TypeName);
                                foreach (var member in members) {
                                    relationships.Add("M:" + member.NormalizedNameFormat);
                                }
                                relationships.Add(";");
                            }
                        }
                        terms.Add(relationships);

                        // The questions of the term's Statement meta, as the term routes write them;
                        // each gives one block that ends in ";".
                        var term_metas = new AttributesService(new AttributesManager()).GetStatements(dataStore.Engine, term.InternalCode);
                        List<string> term_metas_list = new List<string>();
                        if (term_metas != null && term_metas.Count() > 0) {
                            foreach(var question in term_metas) {
                                if (question != null) {
                                    // Each block starts with the quoted question and its
                                    // description. A null information gives exactly "-Description:
                                    // ", the value the pivot branch of GetNationalPDF tests for.
                                    term_metas_list.Add("-Question: \"" + question.question + "\"");
                                    term_metas_list.Add("-Description: " + question.information?.Replace("\"", "'"));
                                    // Pivot-language terms stop after the question and the
                                    // description, so their block has three entries: question,
                                    // description and ";". The pivot branch of GetNationalPDF
                                    // steps by three for that reason.
                                    if (!term.Language.IsPivot) {
                                        // A response of 1, 2 or 3 selects the yes, no or
                                        // not-applicable meaning text. Any other value, including
                                        // 0, records that there is no answer.
                                        switch (question.response) {
                                            case 1:
                                                term_metas_list.Add("-Answer: \"" + question.meaningYes + "\"");
                                                break;
                                            case 2:
                                                term_metas_list.Add("-Answer: \"" + question.meaningNo + "\"");
                                                break;
                                            case 3:
                                                term_metas_list.Add("-Answer: \"" + question.meaningNa + "\"");
                                                break;
                                            default:
                                                term_metas_list.Add("-There is no answer for this question.");
                                                break;
                                        }
                                        // Each of the four rationale flags adds one line with YES
                                        // or NO, then a newline and a tab, then the rationale with
                                        // its line feeds removed. A null rationale leaves nothing
                                        // after "Justification: ".
                                        if (question.legislativeResponse) {
                                            term_metas_list.Add("-Legislative rationale: YES" + "\n\t-Justification: " + question.legislativeRationale?.Replace("\n", string.Empty));
                                        }
                                        else {
                                            term_metas_list.Add("-Legislative rationale: NO" + "\n\t-Justification: " + question.legislativeRationale?.Replace("\n", string.Empty));
                                        }

                                        if (question.caseLawResponse) {
                                            term_metas_list.Add("-Case law (judicial) rationale: YES" + "\n\t-Justification: " + question.caseLawRationale?.Replace("\n", string.Empty));
                                        }
                                        else {
                                            term_metas_list.Add("-Case law (judicial) rationale: NO" + "\n\t-Justification: " + question.caseLawRationale?.Replace("\n", string.Empty));
                                        }

                                        if (question.doctrinalResponse) {
                                            term_metas_list.Add("-Doctrinal rationale: YES" + "\n\t-Justification: " + question.doctrinalRationale?.Replace("\n", string.Empty));
                                        }
                                        else {
                                            term_metas_list.Add("-Doctrinal rationale: NO" + "\n\t-Justification: " + question.doctrinalRationale?.Replace("\n", string.Empty));
                                        }

                                        if (question.lrRangeResponse) {
                                            term_metas_list.Add("-LR range rationale: YES" + "\n\t-Justification: " + question.lrRangeRationale?.Replace("\n", string.Empty));
                                        }
                                        else {
                                            term_metas_list.Add("-LR range rationale: NO" + "\n\t-Justification: " + question.lrRangeRationale?.Replace("\n", string.Empty));
                                        }
                                    }
                                    // The ";" entry ends the block. GetNationalPDF stops reading a
                                    // question at this entry, so every block needs it.
                                    term_metas_list.Add(";");
                                }
                            }
                        }
                        terms.Add(term_metas_list);
                        data.Add(terms);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Creates a PDF report with the national terms of a language, their pivot mapping, relationships and questions.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateNationalPdfReport")]
        [DoneAll]
        public IActionResult GetNationalPDF(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                // The action returns null, not an error status, when the session check fails, the
                // language is unknown, the template is missing, or any step throws.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    en.Language curLanguage = dataStore.Engine.LanguageFromJC(languageId);
                    if (result == null) {
                        // templateWord is a bare file name, so this check and LoadDocument both
                        // resolve it against the process's current directory.
                        if ( curLanguage != null && System.IO.File.Exists(templateWord)) {
                            List<List<List<string>>> terms = GetNationalTerms(dataStore, languageId);
                            using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                                wordProcessor.LoadDocument(templateWord, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                //get country flag
                                string flag = System.IO.Path.Combine(Environment.CurrentDirectory, "wwwroot", "assets", "flags", "4x3", string.Format("{0}.svg", Cake.Engine.Extensions.TwoLetterISORegionName(curLanguage)));
                                if (System.IO.File.Exists(flag)) {
                                    // The flag is placed in the first section's header as a 200 by
                                    // 150 picture in front of the text, offset from the right
                                    // margin. The header update is closed with EndUpdate before
                                    // the body is edited.
                                    var flagHeader = wordProcessor.Document.Sections[0].BeginUpdateHeader();
                                    DevExpress.XtraRichEdit.API.Native.Shape shape = flagHeader.Shapes.InsertPicture(flagHeader.Range.End, DevExpress.XtraRichEdit.API.Native.DocumentImageSource.FromImage(knowledgeMANAGER.Services.Core.Utils.Utils.ConvertSVGToImage(flag)));
                                    shape.Size = new System.Drawing.SizeF(200, 150);
                                    shape.TextWrapping = TextWrappingType.InFrontOfText;
                                    shape.RelativeHorizontalPosition = ShapeRelativeHorizontalPosition.RightMargin;
                                    shape.Offset = new PointF(-80, 270);
                                    flagHeader.EndUpdate();
                                }
                                // Opens the body update that the EndUpdate after the term loop
                                // closes. The relationship loop closes and reopens it in between.
                                wordProcessor.Document.BeginUpdate();
                                // Inserts the title at the start of the document, ahead of any
                                // template content; GetMappingPDF inserts its title at the end
                                // instead.
                                var docTitle = wordProcessor.Document.InsertText(wordProcessor.Document.Range.Start, string.Format("\n\nEUROPEAN LAND REGISTER DOCUMENT NATIONAL REPORT ({0} to Pivot)\n", curLanguage.WordLanguage)); //title for the template
                                FormatToText(docTitle, "Header", wordProcessor);
                                // Numbers the terms from 1, in the order GetNationalTerms returned
                                // them.
                                var totalterms = 1;
                                foreach (var term in terms) {
                                    DevExpress.XtraRichEdit.API.Native.DocumentPosition pos = wordProcessor.Document.CreatePosition(wordProcessor.Document.Range.End.ToInt() + 1);

                                    //the main term title for each iteration...
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange terminoIndice = wordProcessor.Document.InsertText(pos, "\n" + totalterms + ". " + term[0][1].ToUpper());
                                    FormatToText(terminoIndice, "Titulo", wordProcessor);

                                    //national description and scope note
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange end = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    // Repeats the term name with its first letter in upper case. A
                                    // term with an empty name makes [0] throw, which ends the
                                    // report through the catch.
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange scopenote1 = wordProcessor.Document.InsertText(end.End, "\n\n1. \"" + char.ToUpper(term[0][1][0]) + term[0][1].Substring(1) + "\"");
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange text1 = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    // An empty national scope note gives the "no national
                                    // description" sentence. Otherwise FirstToLower lowers the
                                    // first letter, so the note reads on from "is defined in".
                                    if (term[0][3] == string.Empty) {
                                        text1 = wordProcessor.Document.InsertText(end.End, " has no national description available.\n");
                                    }
                                    else {
                                        string national_definition = FirstToLower(term[0][3]); // making the first char lower case.
                                        text1 = wordProcessor.Document.InsertText(end.End, " is defined in '" + curLanguage.Name + "' as \"" + national_definition + "\".\n");
                                    }

                                    //pivot title and scope note
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange equivalent1 = wordProcessor.Document.InsertText(end.End, "2. The Pivot Term that is associated with this mapping is \"" + term[0][2] + "\"");
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange text2 = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    // Field [0][4] is scope note B with its trailing dot already
                                    // trimmed. An empty value gives the "no description" sentence.
                                    if (term[0][4] == string.Empty) {
                                        text2 = wordProcessor.Document.InsertText(end.End, " and has no description available.\n");
                                    }
                                    else {
                                        string pivot_definition = FirstToLower(term[0][4]); // making the first char lower case.
                                        text2 = wordProcessor.Document.InsertText(end.End, "  and it is defined as \"" + pivot_definition + "\".\n");
                                    }

                                    //format titles and texts in bold and italics.
                                    FormatToText(scopenote1, "Negrita", wordProcessor);
                                    FormatToText(text1, "IndiceTermino", wordProcessor);
                                    FormatToText(equivalent1, "Negrita", wordProcessor);
                                    FormatToText(text2, "IndiceTermino", wordProcessor);

                                    // The label is written even when the term has no
                                    // relationships, and the empty-list message then follows it.
                                    var relationships_label = wordProcessor.Document.InsertText(end.End, "3. Term Relationships:\n");
                                    FormatToText(relationships_label, "Negrita", wordProcessor);

                                    //relationships.
                                    var paragraphs = wordProcessor.Document.Paragraphs;
                                    // An empty token list means GetNationalTerms found no
                                    // relationship row with terms.
                                    if (term[1].Count == 0) {
                                        DevExpress.XtraRichEdit.API.Native.DocumentRange empty_rel_msg = wordProcessor.Document.InsertText(end.End, "There are no relationships for this term.\n");
                                        FormatToText(empty_rel_msg, "IndiceTermino", wordProcessor);
                                    }
                                    else {
                                        // The index also advances inside the while loop. Each pass
                                        // consumes one whole block up to its ";", and the for
                                        // increment then steps past that separator. Tracing [K:a,
                                        // T:b, M:x, M:y, ;]: K is read at 0, T at 1, the members
                                        // at 2 and 3, the loop stops at 4, and i becomes 5, which
                                        // ends the loop.
                                        for (int i = 0; i < term[1].Count(); i++) {
                                            DevExpress.XtraRichEdit.API.Native.DocumentRange objRange = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                            //defines the bullets for the relationships
                                            DevExpress.XtraRichEdit.API.Native.AbstractNumberingList abstractBulletsList = wordProcessor.Document.AbstractNumberingLists.Add();
                                            abstractBulletsList.NumberingType = NumberingType.Bullet;
                                            DevExpress.XtraRichEdit.API.Native.ListLevel bulletsListLevel = abstractBulletsList.Levels[0];
                                            ConfigureListLevel(abstractBulletsList.Levels[0], 0.25f, "•");
                                            // The numbering list is built from the abstract list
                                            // at index 0, not from the one added just above.
                                            DevExpress.XtraRichEdit.API.Native.NumberingList bulletsList = wordProcessor.Document.NumberingLists.Add(0);
                                            //ends the last main content and starts a new one
                                            wordProcessor.Document.EndUpdate();
                                            // Tokens are rewritten in place to drop their
                                            // prefixes, so this loop changes the lists that
                                            // GetNationalTerms returned.
                                            while (term[1][i] != ";") {
                                                // Substring(0, 2) reads the prefix. Every token that
                                                // reaches this line carries a two-character prefix,
                                                // since the separator ";" ends the while loop first.
                                                switch (term[1][i].Substring(0, 2)) {
                                                    case "K:":
                                                        term[1][i] = term[1][i].Replace("K:", string.Empty);
                                                        objRange = wordProcessor.Document.InsertText(end.End, "Kind of relationship: " + term[1][i] + "\n");
                                                        i++;
                                                        break;
                                                    case "T:":
                                                        term[1][i] = term[1][i].Replace("T:", string.Empty);
                                                        // AppendText writes at the end of the document,
                                                        // unlike the InsertText calls at end.End.
                                                        wordProcessor.Document.AppendText("Type of relationship: " + term[1][i] + "\nMembers from the relationship: " + "\n");
                                                        wordProcessor.Document.BeginUpdate();
                                                        // Adds the paragraphs of objRange, set in the K:
                                                        // branch, to the bullet list at level 0.
                                                        paragraphs.AddParagraphsToList(objRange, bulletsList, 0);
                                                        i++;
                                                        break;
                                                    case "M:":
                                                        // Consumes every consecutive member token, then
                                                        // stops on the block's ";", which the outer while
                                                        // then sees and stops on.
                                                        while (term[1][i].StartsWith("M:")) {
                                                            term[1][i] = term[1][i].Replace("M:", string.Empty);
                                                            // Upper-cases the first letter of the member. Each
                                                            // member line is indented by two tabs and quoted.
                                                            term[1][i] = char.ToUpper(term[1][i][0]) + term[1][i].Substring(1);
                                                            var add_member = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, "\t\t-\"" + term[1][i] + "\"\n");
                                                            FormatToText(objRange, "IndiceTermino", wordProcessor);
                                                            i++;
                                                        }
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }//for close
                                    }//else close

                                    //metas
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange end_label = wordProcessor.Document.InsertText(end.End, "4. The questions applicable to the national term are:");
                                    FormatToText(end_label, "Negrita", wordProcessor);
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange end2 = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    
                                    // An empty list means GetStatements returned nothing for this
                                    // term.
                                    if (term[2].Count == 0) {
                                        end2 = wordProcessor.Document.InsertText(end.End, "\nThere are no questions for this term.\n");
                                        FormatToText(end2, "IndiceTermino", wordProcessor);
                                    }
                                    else {
                                        // Each pass handles one question block; how the index
                                        // moves depends on which branch below reads the block.
                                        for (int i = 0; i < term[2].Count(); i++) {
                                            // JC 99 is the language that GetQuestionsReport loads
                                            // as the pivot. A pivot block is read as the question
                                            // at i and the description at i+1; then i += 2 and the
                                            // for increment move past the ";".
                                            if (languageId == 99) { //if pivot is active
                                                // A description without text gets the fallback
                                                // wording before it is printed.
                                                if (term[2][i + 1] == "-Description: ") {
                                                    term[2][i + 1] += "No explanation available";
                                                }
                                                end2 = wordProcessor.Document.InsertText(end.End, "\n" + term[2][i] + "\n" + term[2][i + 1] + "\n\n");
                                                FormatToText(end2, "IndiceTermino", wordProcessor);
                                                i = i + 2;
                                            }
                                            else {
                                                // Non-pivot blocks are printed line by line until
                                                // the block's ";", and the for increment then skips
                                                // that entry.
                                                wordProcessor.Document.AppendText("\n");
                                                while (term[2][i] != ";") {
                                                    if (term[2][i] == string.Empty) { //means that there is no answer available
                                                        term[2][i] = "-NA";
                                                    }
                                                    end2 = wordProcessor.Document.InsertText(end.End, term[2][i] + "\n");
                                                    FormatToText(end2, "IndiceTermino", wordProcessor);
                                                    i++;
                                                }
                                            }
                                        }
                                    }                      
                                    totalterms++;
                                }
                                //convert doc to pdf                                
                                wordProcessor.Document.EndUpdate();
                                // Runs after the last EndUpdate closes the body update. The PDF is
                                // uncompressed, uses the highest JPEG image quality, and takes its
                                // title from the language's WordLanguage.
                                PdfExportOptions pdfExportOptions = new PdfExportOptions();
                                pdfExportOptions.DocumentOptions.Title = curLanguage.WordLanguage + " to pivot Report";
                                pdfExportOptions.Compressed = false;
                                pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                                // GetTempFileName creates an empty file, which FileMode.Create
                                // truncates. DeleteOnClose removes the file when the stream is
                                // disposed, and ASP.NET Core disposes it after sending the
                                // FileStreamResult.
                                String filename = Path.GetTempFileName();
                                var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                                wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                                fileStream.Position = 0;
                                // The stream outlives the using block; only the word processor is
                                // disposed there.
                                result = new FileStreamResult(fileStream, format);
                            }
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        /// <summary>
        /// Creates a PDF report with the pivot terms and their correspondence in a language.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateMappingReport")]
        [DoneAll]
        public IActionResult GetMappingPDF(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                // Unlike the national report, this report walks the pivot language's terms and
                // looks up each term's translation into the requested language.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    en.Language actualLanguage = dataStore.Engine.LanguageFromJC(languageId);
                    if (result == null) {
                        // The template name is relative, as in GetNationalPDF, and a missing
                        // template or unknown language leaves result null.
                        if ( actualLanguage != null && System.IO.File.Exists(templateWord)) {
                            // Pivot terms in NormalizedNameFormat order define the numbering and
                            // the order of the report.
                            List<en.Term> activeLanguageTerms = dataStore.Engine.PivotLanguage.Terms().OrderBy(term => term.NormalizedNameFormat).ToList();
                            using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                                wordProcessor.LoadDocument(templateWord, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                //get country flag
                                string flag = System.IO.Path.Combine(Environment.CurrentDirectory, "wwwroot", "assets", "flags", "4x3", string.Format("{0}.svg", Cake.Engine.Extensions.TwoLetterISORegionName(actualLanguage)));
                                if (System.IO.File.Exists(flag)) {
                                    var flagHeader = wordProcessor.Document.Sections[0].BeginUpdateHeader();
                                    DevExpress.XtraRichEdit.API.Native.Shape shape = flagHeader.Shapes.InsertPicture(flagHeader.Range.End, DevExpress.XtraRichEdit.API.Native.DocumentImageSource.FromImage(knowledgeMANAGER.Services.Core.Utils.Utils.ConvertSVGToImage(flag)));
                                    shape.Size = new System.Drawing.SizeF(200, 150);
                                    shape.TextWrapping = TextWrappingType.InFrontOfText;
                                    shape.RelativeHorizontalPosition = ShapeRelativeHorizontalPosition.RightMargin;
                                    shape.Offset = new PointF(-80, 270);
                                    flagHeader.EndUpdate();
                                }
                                wordProcessor.Document.BeginUpdate();
                                // Inserts the title at the end of the document, after any template
                                // content.
                                var docTitle = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, "\n\nEUROPEAN LAND REGISTER DOCUMENT NATIONAL REPORT (Pivot to " + actualLanguage.WordLanguage + ")\n");
                                FormatToText(docTitle, "Header", wordProcessor);
                                var totalterms = 1;
                                foreach (Cake.Engine.Term term in activeLanguageTerms) {
                                    Cake.Engine.Term translatedTerm = null;
                                    // Looks the pivot term up again by InternalCode. If the code
                                    // is missing, translatedTerm stays null and the next line
                                    // throws, which ends the report through the catch. The
                                    // translation found next is null when the term has none in the
                                    // requested language.
                                    dataStore.Engine.Terms.TryGetValue(term.InternalCode, out translatedTerm);
                                    // We try to find the translation to this language
                                    Cake.Engine.Term equivalent_term = translatedTerm.GetTranslationTerm(actualLanguage);

                                    DevExpress.XtraRichEdit.API.Native.DocumentPosition pos = wordProcessor.Document.CreatePosition(wordProcessor.Document.Range.End.ToInt() + 1);
                                    // Line feeds and tabs are removed from the name used in
                                    // headings and labels.
                                    string refactored_term = term.NormalizedName.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange terminoIndice = wordProcessor.Document.InsertText(pos, "\n" + totalterms + ". " + refactored_term.ToUpper() + "\n");
                                    FormatToText(terminoIndice, "Titulo", wordProcessor);
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange end = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange scopenote1 = wordProcessor.Document.InsertText(end.End, "\na) \"" + char.ToUpper(refactored_term[0]) + refactored_term.Substring(1) + "\"");
                                    //scope note
                                    var definition = term.ScopeNoteAsPlain;
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange text1 = wordProcessor.Document.CreateRange(wordProcessor.Document.Range.End.ToInt() + 1, 0);
                                    // An empty scope note gives "is not yet defined". Otherwise
                                    // one trailing dot is removed, the first letter is lowered,
                                    // and line feeds and tabs are dropped before quoting, so the
                                    // sentence ends with a single dot.
                                    if (definition == string.Empty) {
                                        text1 = wordProcessor.Document.InsertText(end.End, " is not yet defined.\n");
                                    }
                                    else {
                                        // The trim, lowering and cleanup run in this order;
                                        // lowering after the trim keeps a note ending in "." from
                                        // showing two dots.
                                        definition = RemoveLastDot(definition);
                                        definition = FirstToLower(definition); // making the first char lower case.
                                        definition = definition.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                        text1 = wordProcessor.Document.InsertText(end.End, " is defined as \"" + definition + "\".\n");
                                    }
                                    FormatToText(scopenote1, "Negrita", wordProcessor);
                                    FormatToText(text1, "IndiceTermino", wordProcessor);
                                    // It has a translation term...
                                    if (equivalent_term != null) {
                                        //national translation
                                        var nationalTranslation = equivalent_term.NormalizedName.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                        // The closing quote after the national name is written by
                                        // whichever definition text follows, so both branches
                                        // below start with a quote character.
                                        DevExpress.XtraRichEdit.API.Native.DocumentRange equivalent1 = wordProcessor.Document.InsertText(end.End, "b) In \"" + actualLanguage.Name + "\", \"" + term.NormalizedName + "\" corresponds with the term \"" + nationalTranslation);
                                        //scope note
                                        var translatedDefinition = equivalent_term.ScopeNoteAsPlain;
                                        // An empty translated scope note gives "but is not yet
                                        // defined"; otherwise the note gets the same trim,
                                        // lowering and cleanup as the pivot definition.
                                        DevExpress.XtraRichEdit.API.Native.DocumentRange text2 = wordProcessor.Document.CreateRange(end.End.ToInt() + 1, 0);
                                        if (translatedDefinition == string.Empty) {
                                            text2 = wordProcessor.Document.InsertText(end.End, "\" but is not yet defined.");
                                        }
                                        else {
                                            translatedDefinition = RemoveLastDot(translatedDefinition);
                                            translatedDefinition = FirstToLower(translatedDefinition); // making the first char lower case.
                                            translatedDefinition = translatedDefinition.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                            text2 = wordProcessor.Document.InsertText(end.End, "\" and is defined as \"" + translatedDefinition + "\".");
                                        }
                                        FormatToText(equivalent1, "Negrita", wordProcessor);
                                        FormatToText(text2, "IndiceTermino", wordProcessor);
                                    }
                                    else {
                                        //no translation available
                                        DevExpress.XtraRichEdit.API.Native.DocumentRange equivalent1 = wordProcessor.Document.InsertText(end.End, "b) This term has no correspondence in \"" + actualLanguage.Name + "\".");
                                        FormatToText(equivalent1, "Negrita", wordProcessor);
                                    }
                                    //english definition
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange text = wordProcessor.Document.CreateRange(end.End.ToInt() + 1, 0);
                                    // The "same definition as the pivot" sentence is written when
                                    // there is no translation, or when the translation's English
                                    // text is missing, empty or equal to its own name.
                                    if (equivalent_term == null || 
                                        equivalent_term.TranslationInEnglishAsString == equivalent_term.NormalizedName || 
                                        equivalent_term.TranslationInEnglishAsString == null || 
                                        equivalent_term.TranslationInEnglishAsString == string.Empty) {
                                        text = wordProcessor.Document.InsertText(end.End, " In English it has the same definition as the pivot.\n");
                                    }
                                    else {
                                        text = wordProcessor.Document.InsertText(end.End, " In English it is defined as " + equivalent_term.TranslationInEnglishAsString + ".\n");
                                    }
                                    FormatToText(text, "IndiceTermino", wordProcessor);

                                    //complementary information
                                    List<en.Term> terms = new List<Cake.Engine.Term> { term, equivalent_term };
                                    // Sections c and d loop over the pivot term and its
                                    // translation. A null translation is skipped, so a term
                                    // without one gets only its pivot entries.
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange complementary_info = wordProcessor.Document.InsertText(end.End, "c) ");
                                    FormatToText(complementary_info, "Negrita", wordProcessor);
                                    foreach (var term1 in terms) {
                                        if (term1 != null) {
                                            var refactored_term1 = term1.NormalizedName.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                            DevExpress.XtraRichEdit.API.Native.DocumentRange label = wordProcessor.Document.InsertText(end.End, "Complementary information for \"" + refactored_term1 + "\"\n");
                                            FormatToText(label, "Negrita", wordProcessor);
                                            DevExpress.XtraRichEdit.API.Native.DocumentRange info = wordProcessor.Document.CreateRange(end.End.ToInt() + 1, 0);
                                            // Idiom1AsPlain is printed with one trailing dot
                                            // removed. Idiom2AsPlain is printed, after "In
                                            // English", only when Idiom1AsPlain has text.
                                            if (term1.Idiom1AsPlain != null && term1.Idiom1AsPlain != string.Empty) {
                                                info = wordProcessor.Document.InsertText(end.End, "\"" + RemoveLastDot(term1.Idiom1AsPlain) + "\".\n");
                                                if (term1.Idiom2AsPlain != null && term1.Idiom2AsPlain != string.Empty) {
                                                    // AppendText adds this sentence at the end of the
                                                    // document rather than at end.End.
                                                    wordProcessor.Document.AppendText("In English, \"" + RemoveLastDot(term1.Idiom2AsPlain) + "\".\n");
                                                }
                                            }
                                            else {
                                                info = wordProcessor.Document.InsertText(end.End, "There is no complementary information provided for \"" + refactored_term1 + "\".\n");
                                            }
                                            FormatToText(info, "IndiceTermino", wordProcessor);
                                        }
                                    }
                                    
                                    //terms relationships
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange relationships = wordProcessor.Document.InsertText(end.End, "d) ");
                                    FormatToText(relationships, "Negrita", wordProcessor);
                                    foreach (var term1 in terms) {
                                        if (term1 != null) {
                                            var refactored_term1 = term1.NormalizedName.Replace("\n", string.Empty).Replace("\t", string.Empty);
                                            relationships = wordProcessor.Document.InsertText(end.End, "Relationships for \"" + refactored_term1 + "\"\n");
                                            FormatToText(relationships, "Negrita", wordProcessor);
                                            // Uses the same filter as GetNationalTerms: only
                                            // relationship rows with at least one term are listed.
                                            List<ex.RelationshipsTreeListViewItem> all_relationships = dataStore.Vocabulary.GetSortedRelationshipsByRole(term1, true); //get all the relationships for this term
                                            var filled_relationships = all_relationships?.Where(row => row.Terms?.Count > 0); //gets only the relationships that contain terms
                                            if (filled_relationships != null && filled_relationships.Count() > 0) {
                                                var mapped_relationships = filled_relationships.Select(row => new knowledgeMANAGER.Services.Core.DataModel.Relationship(row.Semantic.InternalCode, row.Category, row.Semantic.Name, row.Terms));
                                                mapped_relationships = mapped_relationships.ToList();
                                                // count restarts at 1 for each of the two terms, so
                                                // each term's relationships are numbered separately.
                                                var count = 1;
                                                foreach (var relationship in mapped_relationships) { //iterate and add the relationship type with members 
                                                    var relationship_info = wordProcessor.Document.InsertText(end.End, String.Format("{0}. Kind: {1} | Type: {2}\n", count, relationship.Kind, relationship.TypeName));
                                                    FormatToText(relationship_info, "IndiceTermino", wordProcessor);
                                                    var members = relationship.Members;
                                                    if (members?.Count > 0) {
                                                        foreach (var member in members) {
                                                            // refactor to uppercase the first char.
                                                            var first_char = char.ToUpper(member.NormalizedNameFormat[0]);
                                                            // Joins the upper-cased first character with the
                                                            // rest of the name. A member with an empty name
                                                            // would throw on [0].
                                                            var type = first_char + member.NormalizedNameFormat.Substring(1); // get the refactored first char for every member.
                                                            DevExpress.XtraRichEdit.API.Native.DocumentRange members_list = wordProcessor.Document.InsertText(end.End, "   •" + " \"" + type + "\"\n");
                                                            FormatToText(members_list, "IndiceTermino", wordProcessor);
                                                        }
                                                    }
                                                    count++;
                                                }
                                            }
                                            else {
                                                DevExpress.XtraRichEdit.API.Native.DocumentRange norelationships = wordProcessor.Document.InsertText(end.End, "There are no relationships for term \"" + refactored_term1 + "\".\n");
                                                FormatToText(norelationships, "IndiceTermino", wordProcessor);
                                            }
                                        }
                                    }
                                    // A blank line separates one term's section from the next.
                                    wordProcessor.Document.AppendText("\n");
                                    totalterms++;
                                }
                                //convert doc to pdf                                
                                wordProcessor.Document.EndUpdate();
                                PdfExportOptions pdfExportOptions = new PdfExportOptions();
                                pdfExportOptions.DocumentOptions.Title = "Pivot to " + actualLanguage.WordLanguage + " Report";
                                pdfExportOptions.Compressed = false;
                                pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                                String filename = Path.GetTempFileName();
                                var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                                wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                                fileStream.Position = 0;
                                result = new FileStreamResult(fileStream, format);
                            }
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }


        //------------------------------------------------------------------------------------------------------------------------
        //GET EXCEL NATIONAL
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        ///  Creates an Excel workbook with national terms, definitions and descriptions.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateNationalExcelReport")]
        [DoneAll]
        public IActionResult GetNationalExcel(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // An unknown JC gives a null language, and the Terms() call then throws; the
                    // catch logs it and the action returns null.
                    en.Language actualLanguage = dataStore.Engine.LanguageFromJC(languageId);
                    // Get the list of terms of the language
                    List<en.Term> activeLanguageTerms = actualLanguage.Terms().OrderBy(term => term.NormalizedNameFormat).ToList();
                    //Objects set up to create an spreadsheet
                    Workbook wb = new Workbook();
                    Worksheet worksheet = wb.Worksheets[0];
                    // With point units, the sizes of 150 and 75 set below are measured in points.
                    wb.Unit = DevExpress.Office.DocumentUnit.Point;
                    // EndUpdate runs in the finally block, so the workbook leaves update mode even
                    // if a row fails; the exception still reaches the outer catch.
                    wb.BeginUpdate();
                    try {
                        // adding the titles for the spreadsheet
                        if (activeLanguageTerms != null) {
                            // Row 0 holds the headers. Columns B to D are headings only, and this
                            // action writes no data into them.
                            worksheet.Columns["A"][0].Value = "National Term";
                            worksheet.Columns["B"][0].Value = "National technical Term (if stored)";
                            worksheet.Columns["C"][0].Value = "Stored in: Database, XML, file, not stored?";
                            worksheet.Columns["D"][0].Value = "Is the information processed? How (if yes)?";
                            worksheet.Columns["E"][0].Value = "Pivot";
                            worksheet.Columns["F"][0].Value = "Description";
                            worksheet.Columns["G"][0].Value = "Description (English)";
                            // count is the zero-based row index. Row 0 is the header, so data
                            // starts at 1. The index advances even for a null term, which leaves a
                            // blank row.
                            var count = 1; // counter to iterate the rows
                                           // for every term...
                            foreach (en.Term term in activeLanguageTerms) {
                                if (term != null) {
                                    worksheet.Columns["A"][count].Value = term.NormalizedName;
                                    // The fallback texts apply only when a value is null; an empty
                                    // scope note stays an empty cell.
                                    worksheet.Columns["E"][count].Value = term.TranslationInPivot?.ToString() ?? "No associated pivot";
                                    worksheet.Columns["F"][count].Value = term.ScopeNoteAsPlain ?? "No description available";
                                    worksheet.Columns["G"][count].Value = term.ScopeNoteBAsPlain ?? "No description available";
                                    // Formatting runs once per term over the data range as it
                                    // stands. Each pass covers the header and every row written so
                                    // far, and the last pass covers the whole sheet.
                                    CellRange range = worksheet.GetDataRange(); // loading the data range for the spreadsheet
                                    range.RowHeight = 150; // cell height
                                    range.ColumnWidth = 150; // cell width
                                                             // we set up a header for the spreadsheet
                                    DevExpress.Spreadsheet.Formatting formatting;
                                    formatting = range.BeginUpdateFormatting();
                                    // Sets thin borders on every side of each cell in the range,
                                    // passing Color.Empty as the colour.
                                    range.Borders.SetAllBorders(Color.Empty, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                    worksheet.Rows[0].RowHeight = 75;
                                    range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                                    range.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                                    range.Alignment.WrapText = true; // text wrapping within the cell
                                    range.Alignment.ShrinkToFit = true;
                                    // A1:G1 uses one-based notation and names the same header row
                                    // as the zero-based row 0 above. It gets a fill colour and
                                    // bold text.
                                    CellRange headRow = worksheet.Range["A1:G1"];
                                    headRow.FillColor = System.Drawing.Color.FromArgb(158, 229, 149);
                                    headRow.Font.Bold = true;
                                }
                                count++;
                            }
                        }
                    } finally {
                        wb.EndUpdate();
                    }
                    //recalculates all the formulas in the spread sheet
                    wb.Calculate();
                    // Same temporary-file pattern as the PDF reports: the stream is deleted on
                    // close and rewound before it is returned.
                    String filename = Path.GetTempFileName();
                    var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                    wb.SaveDocument(fileStream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                    fileStream.Position = 0;
                    result = new FileStreamResult(fileStream, format);
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        //------------------------------------------------------------------------------------------------------------------------
        //GET EXCEL QUESTIONS
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates an Excel workbook with national terms, meta questions and answers for the terms.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateQuestionsExcelReports")]
        [DoneAll]
        public IActionResult GetQuestionsExcelReport(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // As in the national workbook, an unknown JC throws on Terms() and the action
                    // returns null. One AttributesService instance serves every term in the loop.
                    en.Language actualLanguage = dataStore.Engine.LanguageFromJC(languageId); // gets the language
                                                                                              // Get the list of terms of the language
                    List<en.Term> activeLanguageTerms = actualLanguage.Terms().OrderBy(term => term.NormalizedNameFormat).ToList();
                    //gets the service and repository for the questions
                    AttributesService attributesService = new AttributesService(new AttributesManager());
                    //Objects set up to create an spreadsheet
                    Workbook wb = new Workbook();
                    Worksheet worksheet = wb.Worksheets[0];
                    wb.Unit = DevExpress.Office.DocumentUnit.Point;
                    wb.BeginUpdate();
                    // The seventeen headers, from Term in A to LR Range National in Q, fix the
                    // column of each statement field written below.
                    worksheet.Columns["A"][0].Value = "Term";
                    worksheet.Columns["B"][0].Value = "Id";
                    worksheet.Columns["C"][0].Value = "Question";
                    worksheet.Columns["D"][0].Value = "Answer";
                    worksheet.Columns["E"][0].Value = "Answer Meaning";
                    worksheet.Columns["F"][0].Value = "Uses Legislative Rationale";
                    worksheet.Columns["G"][0].Value = "Legilastive Rationale";
                    worksheet.Columns["H"][0].Value = "Legislative National";
                    worksheet.Columns["I"][0].Value = "Uses Case Law Rationale";
                    worksheet.Columns["J"][0].Value = "Case Law Rationale";
                    worksheet.Columns["K"][0].Value = "Case Law National";
                    worksheet.Columns["L"][0].Value = "Uses Doctrinal Rationale";
                    worksheet.Columns["M"][0].Value = "Doctrinal Rationale";
                    worksheet.Columns["N"][0].Value = "Doctrinal National";
                    worksheet.Columns["O"][0].Value = "Uses LR Range Rationale";
                    worksheet.Columns["P"][0].Value = "LR Range Rationale";
                    worksheet.Columns["Q"][0].Value = "LR Range National";
                    // count is the next free row. It advances only when a row is written, so rows
                    // stay contiguous across terms.
                    var count = 1; // counter to iterate the rows
                    foreach (var term in activeLanguageTerms) {
                        // Only the statements output is used; the other three outputs are
                        // discarded.
                        attributesService.GetStatementsAvailable(dataStore.Engine, term.InternalCode, out List<MetaAsQuestion> statements, out _, out _, out _);
                        if (statements.Count() > 0) {
                            // we split the meta questions for a term into two sets of meta questions by the id in #integer and #string
                            var sortedList1 = statements.Where(a => int.TryParse(a.id, out int n)).OrderBy(a => int.Parse(a.id)).ToList();
                            var sortedList2 = statements.Where(a => int.TryParse(a.id, out int n) == false).OrderBy(a => a.id).ToList();
                            // we concatenate both lists into one and we get our entire sorted statement list...
                            statements = sortedList1.Concat(sortedList2).ToList();
                            foreach (MetaAsQuestion stm in statements) {
                                // Hidden statements get no row, and null entries are skipped.
                                if (stm != null && stm.isVisible) {
                                    // calculateAnswer and calculateResponseMeaning give empty
                                    // strings for response 0 or an unknown code, so those cells
                                    // stay blank.
                                    var answer = calculateAnswer(stm);
                                    var response = calculateResponseMeaning(stm);
                                    worksheet.Columns["A"][count].Value = term.NormalizedName;
                                    worksheet.Columns["B"][count].Value = stm.id;
                                    worksheet.Columns["C"][count].Value = stm.question;
                                    worksheet.Columns["D"][count].Value = answer;
                                    worksheet.Columns["E"][count].Value = response;
                                    worksheet.Columns["F"][count].Value = stm.legislativeResponse ? "Yes" : "No";
                                    worksheet.Columns["G"][count].Value = stm.legislativeRationale;
                                    worksheet.Columns["H"][count].Value = stm.legislativeNational;
                                    worksheet.Columns["I"][count].Value = stm.caseLawResponse ? "Yes" : "No";
                                    worksheet.Columns["J"][count].Value = stm.caseLawRationale;
                                    worksheet.Columns["K"][count].Value = stm.caseLawNational;
                                    worksheet.Columns["L"][count].Value = stm.doctrinalResponse ? "Yes" : "No";
                                    worksheet.Columns["M"][count].Value = stm.doctrinalRationale;
                                    worksheet.Columns["N"][count].Value = stm.doctrinalNational;
                                    worksheet.Columns["O"][count].Value = stm.lrRangeResponse ? "Yes" : "No";
                                    worksheet.Columns["P"][count].Value = stm.lrRangeRationale;
                                    worksheet.Columns["Q"][count].Value = stm.lrRangeNational;
                                    count++;
                                }
                            }
                        }
                    }
                    //worksheet span
                    CellRange range = worksheet.GetDataRange(); // loading the data range for the spreadsheet
                    // Formatting runs once, after all rows exist, so the data range covers the
                    // whole sheet.
                    range.RowHeight = 150; // cell height
                    range.ColumnWidth = 150; // cell width
                                             // we set up a header for the spreadsheet
                    DevExpress.Spreadsheet.Formatting formatting;
                    formatting = range.BeginUpdateFormatting();
                    range.Borders.SetAllBorders(Color.Empty, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                    worksheet.Rows[0].RowHeight = 75;
                    range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                    range.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                    range.Alignment.WrapText = true; // text wrapping within the cell
                    range.Alignment.ShrinkToFit = true;
                    // A1:Q1 covers all seventeen header cells.
                    CellRange headRow = worksheet.Range["A1:Q1"];
                    headRow.FillColor = System.Drawing.Color.FromArgb(158, 229, 149);
                    headRow.Font.Bold = true;
                    //end workbook
                    wb.EndUpdate();
                    // recalculates all the formulas in the spread sheet
                    wb.Calculate();
                    // Same deleted-on-close temporary stream as the other exports.
                    String filename = Path.GetTempFileName();
                    var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                    wb.SaveDocument(fileStream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                    fileStream.Position = 0;
                    result = new FileStreamResult(fileStream, format);
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        //------------------------------------------------------------------------------------------------------------------------
        //GET EXCEL FACTSHEETS
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates an Excel workbook with national terms, meta attributes and allowed values for the terms.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateFactsheetsExcelReports")]
        [DoneAll]
        public IActionResult GetFactsheetsExcelReport(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // Follows the same flow as the questions workbook, but reads attributes rather
                    // than statements.
                    en.Language actualLanguage = dataStore.Engine.LanguageFromJC(languageId); // gets the language
                                                                                              // Get the list of terms of the language
                    List<en.Term> activeLanguageTerms = actualLanguage.Terms().OrderBy(term => term.NormalizedNameFormat).ToList();
                    //gets the service and repository for the attributes
                    AttributesService attributesService = new AttributesService(new AttributesManager());
                    //Objects set up to create an spreadsheet
                    Workbook wb = new Workbook();
                    Worksheet worksheet = wb.Worksheets[0];
                    wb.Unit = DevExpress.Office.DocumentUnit.Point;
                    wb.BeginUpdate();
                    worksheet.Columns["A"][0].Value = "Term";
                    worksheet.Columns["B"][0].Value = "Id";
                    worksheet.Columns["C"][0].Value = "Question";
                    worksheet.Columns["D"][0].Value = "Answer";
                    worksheet.Columns["E"][0].Value = "Answer Meaning";
                    worksheet.Columns["F"][0].Value = "Additional Comments";
                    worksheet.Columns["G"][0].Value = "Additional Comments National";
                    worksheet.Columns["H"][0].Value = "URL";
                    worksheet.Columns["I"][0].Value = "Euros";
                    // Despite its name, termCount counts written rows, not terms: one term with
                    // three visible attributes advances it by three.
                    var termCount = 1; // counter to iterate the rows
                    foreach (var term in activeLanguageTerms) {
                        // GetAttributesAvailable takes the term object itself rather than its
                        // internal code; only the attributes output is used.
                        attributesService.GetAttributesAvailable(dataStore.Engine, term, out List<MetaAsAttribute> attributes, out _, out _, out _);
                        if (attributes.Count() > 0) {
                            // we split the meta attributes for a term into two sets by the id in #integer and #string
                            var sortedList1 = attributes.Where(a => int.TryParse(a.id, out int n)).OrderBy(a => int.Parse(a.id)).ToList();
                            // Ids are ordered the same way as in the questions workbook: numeric
                            // ids by value first, then the rest in string order.
                            var sortedList2 = attributes.Where(a => int.TryParse(a.id, out int n) == false).OrderBy(a => a.id).ToList();
                            // we concatenate both lists into one and we get our entire sorted attribute list...
                            attributes = sortedList1.Concat(sortedList2).ToList();
                            foreach (MetaAsAttribute att in attributes) {
                                if (att != null && att.isVisible) {
                                    // Any value other than 1, including 0, is shown as No with the
                                    // no meaning.
                                    var value = att.value == 1 ? "Yes" : "No";
                                    var meaning = att.value == 1 ? att.meaningYes : att.meaningNo;
                                    worksheet.Columns["A"][termCount].Value = term.NormalizedName;
                                    worksheet.Columns["B"][termCount].Value = att.id;
                                    worksheet.Columns["C"][termCount].Value = att.name;
                                    worksheet.Columns["D"][termCount].Value = value;
                                    worksheet.Columns["E"][termCount].Value = meaning;
                                    worksheet.Columns["F"][termCount].Value = att.additionalComments;
                                    worksheet.Columns["G"][termCount].Value = att.additionalCommentsNational;
                                    worksheet.Columns["H"][termCount].Value = att.url;
                                    worksheet.Columns["I"][termCount].Value = att.euros;
                                    termCount++;
                                }
                            }
                        }
                    }
                    //worksheet span
                    CellRange range = worksheet.GetDataRange(); // loading the data range for the spreadsheet
                    range.RowHeight = 150; // cell height
                    range.ColumnWidth = 150; // cell width
                                             // we set up a header for the spreadsheet
                    DevExpress.Spreadsheet.Formatting formatting;
                    formatting = range.BeginUpdateFormatting();
                    range.Borders.SetAllBorders(Color.Empty, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                    worksheet.Rows[0].RowHeight = 75;
                    range.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                    range.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                    range.Alignment.WrapText = true; // text wrapping within the cell
                    range.Alignment.ShrinkToFit = true;
                    CellRange headRow = worksheet.Range["A1:I1"];
                    headRow.FillColor = System.Drawing.Color.FromArgb(158, 229, 149);
                    headRow.Font.Bold = true;
                    //end workbook
                    wb.EndUpdate();
                    // recalculates all the formulas in the spread sheet
                    wb.Calculate();
                    String filename = Path.GetTempFileName();
                    var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                    wb.SaveDocument(fileStream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                    fileStream.Position = 0;
                    result = new FileStreamResult(fileStream, format);
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        //------------------------------------------------------------------------------------------------------------------------
        //GET RDF ORGANIZATIONAL
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates a SKOS RDF document with the pivot terms, their translations and their relationships.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns> action result </returns>
        [HttpGet("generateOrganizationalPivotReport")]
        [DoneAll]
        public IActionResult GetOrganizationalPivotReport(string sessionId)
        {
            // The RDF is written into this MemoryStream and returned once the writer has been
            // disposed.
            MemoryStream file = new MemoryStream();
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    //Gets all the non synonym pivot terms of the generalization hierarchy
                    List<en.Term> terms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(dataStore.Engine.Semantics_GeneralizationSpecialization)?.Where(term => term != null && term.IsPivotLanguage() && !term.IsSynonym)?.ToList();
                    List<en.Language> languages = dataStore.Engine.Languages.Values.ToList();
                    //Removes the pivot language to replace it manually
                    if (languages.Count > 0) {
                        // RemoveAt(0) drops the first language by its position in
                        // Languages.Values, without checking IsPivot. Every remaining language is
                        // tried for a translation of each term.
                        languages.RemoveAt(0);
                    }
                    //Defines the base URIs for the RDF
                    var skos_base_uri = "http://www.w3.org/2004/02/skos/core#";
                    var rdf_base_uri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                    var knowledgeMANAGER_uri = "https://terms.example/terms";
                    //Declare and start the RDF structure
                    using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 })) {
                        // The writer indents and encodes UTF-8. CloseOutput keeps its default of
                        // false, so disposing the writer leaves the MemoryStream open for the
                        // response.
                        writer.WriteStartDocument();
                        // The rdf:RDF root declares the skos and rdf prefixes, and a third prefix,
                        // as namespace attributes.
                        writer.WriteStartElement("rdf", "RDF", rdf_base_uri);
                        writer.WriteAttributeString("xmlns", "skos", null, skos_base_uri );
                        writer.WriteAttributeString("xmlns", "rdf", null, rdf_base_uri );
                        writer.WriteAttributeString("xmlns", "zaldatix", null, "https://terms.example/ontology#" );

                        // A single concept scheme; every concept later points to it through
                        // skos:inScheme.
                        writer.WriteStartElement("skos", "ConceptScheme", skos_base_uri); // <skos:ConceptScheme rdf:about="...">
                        writer.WriteAttributeString("rdf", "about", null, knowledgeMANAGER_uri);
                        writer.WriteElementString("skos", "prefLabel", null, "ZALDATIX Organizational Terminology"); // title/label for the scheme.
                        writer.WriteEndElement();

                        foreach (en.Term term in terms) {
                            // Collects the term's synonym relationships so that their altLabels
                            // are written after the relation elements. The same list is cleared
                            // and reused for each translation.
                            List<en.RSHP> synonymies = new List<en.RSHP>();
                            //////////////////////////////////////// PIVOT TERM ////////////////////////////////////////
                            //writes every term inside a "skos:Concept" tag...
                            string myUrl = knowledgeMANAGER_uri + "/" + term.InternalCode;
                            // Concept URIs are the base URI followed by "/" and the InternalCode,
                            // the same form used in the broader, narrower and related references.
                            writer.WriteStartElement("skos", "Concept", skos_base_uri); //<skos:Concept rdf:about="myURL">
                            writer.WriteAttributeString("rdf", "about", null, myUrl);
                            writer.WriteStartElement("skos", "prefLabel", skos_base_uri);
                            // xml:lang takes a fixed label on pivot entries and the language's
                            // NameFormat on translations.
                            writer.WriteAttributeString("xml", "lang", null, "LR Pivot (en)");
                            //Writes the pivot label for the concept.
                            writer.WriteString(term.NormalizedName);
                            writer.WriteEndElement();
                            //if the scopenote is not empty, it will be written as well
                            if (!string.IsNullOrEmpty(term.ScopeNoteAsPlain)) {
                                writer.WriteStartElement("skos", "scopeNote", skos_base_uri);
                                writer.WriteAttributeString("xml", "lang", null, "LR Pivot (en)");
                                writer.WriteString(term.ScopeNoteAsPlain);
                                writer.WriteEndElement();
                            }

                            writer.WriteStartElement("skos", "inScheme", skos_base_uri);
                            writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri);
                            writer.WriteEndElement();

                            // gets all the relationships where the term is involved...
                            List<en.RSHP> relationships = term.GetRSHPsWhereInvolved(null).Values.ToList();
                            // Every relationship that involves the term is classified by the Name
                            // of its kind, compared as a plain string.
                            foreach (en.RSHP rship in relationships) {
                                //synonyms are written later as altLabel...
                                if (rship.Kind.Name == "Synonymy") {
                                    // Synonyms are held back, so every altLabel follows the
                                    // relation elements within the concept.
                                    synonymies.Add(rship);
                                //skos:broader (parent) or skos:narrower (children)...
                                } else if (rship.Kind.Name == "Organizational") {
                                    // For an Organizational relationship the order of its two
                                    // elements decides the direction. With elements (P, C),
                                    // writing C gives skos:broader pointing to P, and writing P
                                    // gives skos:narrower pointing to C.
                                    en.KE key1 = rship.KEs[0];
                                    en.KE key2 = rship.KEs[1];
                                    if (key2.Term.InternalCode == term.InternalCode) {
                                        writer.WriteStartElement("skos", "broader", skos_base_uri);
                                        writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + key1.Term.InternalCode);
                                        writer.WriteEndElement();
                                    } else{
                                        writer.WriteStartElement("skos", "narrower", skos_base_uri);
                                        writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + key2.Term.InternalCode);
                                        writer.WriteEndElement();
                                    }
                                }else { // any other relationship is written as skos:related
                                    // Any other kind points to the first element whose term
                                    // differs from this one. A relationship whose elements all
                                    // share this term writes nothing.
                                    en.KE relatedKE = rship.KEs.FirstOrDefault(k => k.Term.InternalCode != term.InternalCode);
                                        if (relatedKE != null) {
                                            writer.WriteStartElement("skos", "related", skos_base_uri);
                                            writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + relatedKE.Term.InternalCode);
                                            writer.WriteEndElement();
                                        }
                                }
                            }
                            // Assigns the equivalent synonyms to a concept
                            foreach (en.RSHP sy in synonymies) {
                                // If no other element exists, FirstOrDefault gives null and
                                // reading NameFormat throws; the catch then returns a 500.
                                string syTerm = sy.KEs.FirstOrDefault(k => k.Term.InternalCode != term.InternalCode).NameFormat;
                                if (!string.IsNullOrEmpty(syTerm)) {
                                    writer.WriteStartElement("skos", "altLabel", skos_base_uri);
                                    writer.WriteAttributeString("xml", "lang", null, "LR Pivot (en)");
                                    writer.WriteString(syTerm);
                                    writer.WriteEndElement();
                                }
                            }
                            synonymies.Clear();
                            //////////////////////////////////////// LANGUAGES TERMS ////////////////////////////////////////
                            foreach (en.Language lang in languages) {
                                // Languages with no translation of this term are skipped without
                                // writing anything.
                                en.Term translatedTerm = term.GetTranslationTerm(lang);
                                if (translatedTerm != null) {
                                    string langURL = knowledgeMANAGER_uri + "/" + translatedTerm.InternalCode;
                                    //writes every term inside a "skos:Concept" tag...
                                    writer.WriteStartElement("skos", "Concept", skos_base_uri);
                                    // Each translation is written with the same structure as the
                                    // pivot concept, using the language's NameFormat for xml:lang
                                    // on every label and note.
                                    writer.WriteAttributeString("rdf", "about", null, langURL);
                                    writer.WriteStartElement("skos", "prefLabel", skos_base_uri);
                                    writer.WriteAttributeString("xml", "lang", null, lang.NameFormat );
                                    writer.WriteString(translatedTerm.NormalizedName);
                                    writer.WriteEndElement();
                                    //if the scopenote is not empty, it will be written as well
                                    if (!string.IsNullOrEmpty(translatedTerm.ScopeNoteAsPlain)) {
                                        writer.WriteStartElement("skos", "scopeNote", skos_base_uri);
                                        writer.WriteAttributeString("xml", "lang", null, lang.NameFormat);
                                        writer.WriteString(translatedTerm.ScopeNoteAsPlain);
                                        writer.WriteEndElement();
                                    }
                                    writer.WriteStartElement("skos", "inScheme", skos_base_uri);
                                    writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri);
                                    writer.WriteEndElement();
                                    // gets all the relationships where the translated term is involved...
                                    List<en.RSHP> translatedrelationships = translatedTerm.GetRSHPsWhereInvolved(null).Values.ToList();
                                    foreach (en.RSHP rship in translatedrelationships) {
                                        //synonyms are written later as altLabel...
                                        if (rship.Kind.Name == "Synonymy") {
                                            synonymies.Add(rship); 
                                        //skos:broader (parent) or skos:narrower (children)...
                                        } else if (rship.Kind.Name == "Organizational") {                                      
                                            en.KE key1 = rship.KEs[0];
                                            en.KE key2 = rship.KEs[1];
                                            if (key2.Term.InternalCode == translatedTerm.InternalCode) {
                                                writer.WriteStartElement("skos", "broader", skos_base_uri);
                                                writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + key1.Term.InternalCode);
                                                writer.WriteEndElement();
                                            } else {
                                                writer.WriteStartElement("skos", "narrower", skos_base_uri);
                                                writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + key2.Term.InternalCode);
                                                writer.WriteEndElement();
                                            }
                                        } else {  // any other relationship is written as skos:related
                                            en.KE relatedKE = rship.KEs.FirstOrDefault(k => k.Term.InternalCode != translatedTerm.InternalCode);
                                            if (relatedKE != null) {
                                                writer.WriteStartElement("skos", "related", skos_base_uri);
                                                writer.WriteAttributeString("rdf", "resource", null, knowledgeMANAGER_uri + "/" + relatedKE.Term.InternalCode);
                                                writer.WriteEndElement();
                                            }
                                        }
                                    }
                                    // Assigns the equivalent synonyms to a concept
                                    foreach (en.RSHP sy in synonymies) {
                                        string syTerm = sy.KEs.FirstOrDefault(k => k.Term.InternalCode != translatedTerm.InternalCode).NameFormat;
                                        if (!string.IsNullOrEmpty(syTerm)) {
                                            writer.WriteStartElement("skos", "altLabel", skos_base_uri);
                                            writer.WriteAttributeString("xml", "lang", null, lang.NameFormat);
                                            writer.WriteString(syTerm);
                                            writer.WriteEndElement();
                                        }
                                    }
                                    synonymies.Clear();
                                    //ends the tag;
                                    writer.WriteEndElement();
                                }
                            }
                            // This closing call comes after the language loop, so each
                            // translation's concept is written as a child element of the pivot
                            // concept, not as a sibling of it.
                            writer.WriteEndElement(); // close Concept element
                        }
                        writer.WriteEndElement(); // close the last element (rdf)
                        writer.WriteEndDocument();
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
                // Unlike most report actions, this one returns status 500 with the message instead
                // of a null result.
                return StatusCode(500, string.Format("{0}: {1}", Properties.Resource.ErrorOcurred, exception.Message));
            }
            // The writer left the position at the end of the data, so it is reset before the
            // stream is handed over.
            file.Position = 0; // set stream position to start.
            // The file name goes into the Content-Disposition header of the response, with the
            // rdf+xml content type.
            return this.File(file, "application/rdf+xml", "OrganizationalPivotReport.rdf");
        }

        private string calculateAnswer(MetaAsQuestion question)
        {
            // Maps response codes 1, 2 and 3 to Yes, No and Not Applicable. Code 0, and any other
            // code, leave the cell empty.
            var answer = string.Empty;
            if (question.response != 0) {
                switch (question.response) {
                    case 1:
                        answer = "Yes";
                        break;
                    case 2:
                        answer = "No";
                        break;
                    case 3:
                        answer = "Not Applicable";
                        break;
                }
            }
            return answer;
        }

        private string calculateResponseMeaning(MetaAsQuestion question)
        {
            // Uses the same codes as calculateAnswer to pick the yes, no or not-applicable meaning
            // text; other codes give an empty string.
            var response = string.Empty;
            if (question.response != 0) {
                switch (question.response) {
                    case 1:
                        response = question.meaningYes;
                        break;
                    case 2:
                        response = question.meaningNo;
                        break;
                    case 3:
                        response = question.meaningNa;
                        break;
                }
            }
            return response;
        }
        //------------------------------------------------------------------------------------------------------------------------
        //GET THESAURUS
        //------------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// GET THESAURUS
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <param name="relType"></param>
        /// <param name="reportType"></param>
        [HttpGet("generateThesaurusReport")]
        [DoneAll]
        public IActionResult GetThesaurusReports(string sessionId, int languageId, string relType, int reportType)
        {
            FileStreamResult result = default;
            try {
                ex.DataStore dataStore = null;
                string requestMessage = string.Empty;
                // Session validation here only gates the work; a failure leaves result null.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    en.Language language = dataStore.Engine.LanguageFromJC(languageId);
                    // relType is resolved as a relationship by name, and only the hierarchy
                    // reports 5 and 6 use it.
                    en.SemanticItem semanticRelationshipType = dataStore.Engine.SemanticItemFromNameAndType(relType, en.Enums.SemanticType.Relationship, true);
                    // Each export writes into this temporary file. Case 7 receives the path by
                    // ref, so the statistics export may replace it.
                    string savePath = System.IO.Path.GetTempFileName();
                    switch (reportType) {
                        case 0: // REPORT_ALPHABETICAL
                            dataStore.Vocabulary.ThesaurusRepository.Export_Alphabetical(savePath, language);
                            break;
                        case 1: // REPORT_ALPHABETICAL_HYPERTEXT
                            dataStore.Vocabulary.ThesaurusRepository.Export_AlphabeticalHyperlinked(savePath, language);
                            break;
                        case 2:  // REPORT_XML
                            dataStore.Vocabulary.ThesaurusRepository.Export_SkosRdfXml(savePath, language, null, ref requestMessage);
                            break;
                        case 3:  // REPORT_GLOSSARY
                            dataStore.Vocabulary.ThesaurusRepository.Export_Glossary(savePath, language);
                            break;
                        case 4:  // REPORT_SHORT
                            dataStore.Vocabulary.ThesaurusRepository.Export_SummarizedGlossary(savePath, language);
                            break;
                        case 5:  // REPORT_HIERARCHY
                            // The first root of the chosen relationship starts the hierarchy. With
                            // no roots, the start term is null.
                            en.Term initialBothHierarchy = dataStore.Engine.SCM_RootTermsForRelationship_Type(semanticRelationshipType)?.FirstOrDefault();
                            dataStore.Vocabulary.ThesaurusRepository.Export_Hierarchy(savePath, initialBothHierarchy, false, semanticRelationshipType);
                            break;
                        case 6:  // REPORT_INDEXED
                            en.Term initialIndexedHierarchy = dataStore.Engine.SCM_RootTermsForRelationship_Type(semanticRelationshipType)?.FirstOrDefault();
                            dataStore.Vocabulary.ThesaurusRepository.Export_IndexedHierarchy(savePath, initialIndexedHierarchy, true, ref requestMessage);
                            break;
                        case 7:  // STATISTICS
                            dataStore.Vocabulary.ThesaurusRepository.Export_StatisticReport(ref savePath);
                            break;
                        case 13: //SME questions report
                            // Cases 13 and 18 build their own PDF and set result, so the temporary
                            // file created above is not opened for them.
                            result = GetQuestionsReport(sessionId, languageId);
                            break;
                        case 18: //Factsheets Questions report
                            result = GetFactsheetQuestionsReport(sessionId, languageId);
                            break;
                        default: //REPORT_SIMPLE
                            break;
                    }
                    // Only a path that is still set, and a result not yet chosen, lead to opening
                    // the exported file.
                    if (savePath != null) {
                        if (result == null) {
                            // The export's file is opened with DeleteOnClose, so it is removed
                            // once the response stream is disposed.
                            FileStream fileStream = new FileStream(savePath, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                            result = File(fileStream, format);
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }//GetThesaurus  

        /// <summary>
        /// Creates a questions report based on a specific languageId, if it is pivot, it
        /// gets all the translations available and theirs questions. For other languages, it
        /// only takes it's questions.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public FileStreamResult GetQuestionsReport(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            List<TermReportData> reportData = new List<TermReportData>();
            try {
                // A single service instance reads the statements of every translation in the loops
                // below.
                AttributesService attributesService = new AttributesService(new AttributesManager());
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {

                    // JC 99 is loaded as the pivot language here, and its terms drive the whole
                    // report.
                    int defaultLanguageId = 99;
                    var pivotLanguage = dataStore.Engine.LanguageFromJC(defaultLanguageId);
                    List<en.Term> pivotTerms = pivotLanguage.Terms().ToList(); // gets all the pivot terms
                    // gets a list of ALL the languages
                    List<en.Language> languages = dataStore.Engine.Languages.Values.ToList();
                    //gets a list only with the active language to generate temporal data for the report
                    if (languageId != defaultLanguageId) {
                        // A non-pivot languageId narrows the list to that one language. The pivot
                        // id keeps every language, including the pivot itself.
                        languages = languages.Where(lang => lang.JC == languageId).ToList();
                    }
                    //for multiple language, we create a temp list for the cache...
                    if (languages.Count > 2) {
                        // With more than two languages, a translation cache is built for them and
                        // cleared after the term loop; one or two languages skip the cache.
                        dataStore.Engine.CreateTranslationCacheWithThisLanguages(languages, false);
                    }
                    if (pivotTerms?.Count > 0) {
                        foreach (var term in pivotTerms) {
                            if (term != null) {
                                // stores the pivot term and its respective questions + translations...  
                                var reportDataTerms = new TermReportData { MainTerm = term };
                                // Then we take all the languages...
                                foreach (en.Language curLanguage in languages) {
                                    // then we find the translation for that language...
                                    en.Term translatedTerm = term.GetTranslationTerm(curLanguage);
                                    // Translations that are missing or marked Eliminated are
                                    // skipped.
                                    if (translatedTerm != null && translatedTerm.State != en.Enums.CAKEElementState.Eliminated) {
                                        // A null statement result becomes an empty list, so that
                                        // translation is then left out of the report.
                                        var translatedTermMetas = attributesService.GetStatements(dataStore.Engine, translatedTerm.InternalCode)?.ToList();
                                        if (translatedTermMetas == null)
                                            translatedTermMetas = new List<MetaAsQuestion>();
                                        var Metas = translatedTermMetas;
                                        // Only translations that have statements are added, so the
                                        // "no answers available" branch below is reached only if a
                                        // Metas list is empty.
                                        if (Metas.Count > 0) {
                                            // if metas, add it to the terms package...
                                            reportDataTerms.Translations.Add(new TermTranslationInfo {
                                                TranslatedTerm = translatedTerm,
                                                Language = curLanguage,
                                                Metas = Metas
                                            });
                                        }
                                    }
                                }
                                // then we check wether there was at least one term in all the languages...
                                if (reportDataTerms.Translations.Count > 0) {
                                    reportData.Add(reportDataTerms); // add the terms only if they have at least one translation...
                                }
                            }
                        }
                    }
                    //there are more than 2 languages, so the cache was created
                    if (languages.Count > 2) {
                        dataStore.Engine.ClearTranslationCache();
                    }

                        // Removes every occurrence of "Controllers" from the working directory
                        // path before appending the template name, so a working directory ending
                        // in Controllers points to its parent folder.
                        var path = System.IO.Path.Combine(Environment.CurrentDirectory.Replace("Controllers", string.Empty), templateWord);
                        using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                            // With no template file, result stays null and the caller receives
                            // null.
                            if (System.IO.File.Exists(path)) {
                                wordProcessor.LoadDocument(path, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                                wordProcessor.Document.BeginUpdate();
                                for (int i = 0; i < reportData.Count; i++) {
                                    var data = reportData[i];
                                    //appends the main term for each translation
                                    DevExpress.XtraRichEdit.API.Native.DocumentPosition pos = wordProcessor.Document.CreatePosition(wordProcessor.Document.Range.End.ToInt() + 1);
                                    // Pivot terms are numbered from 1 in the order they were
                                    // collected. Terms without reportable translations were
                                    // dropped earlier, so the numbers have no gaps.
                                    DevExpress.XtraRichEdit.API.Native.DocumentRange terminoIndice = wordProcessor.Document.InsertText(pos, string.Format("\n{0}. {1}\n\n", i + 1, data.MainTerm.NormalizedName.ToUpper()));
                                    FormatToText(terminoIndice, "Titulo", wordProcessor);
                                    //generates all the translations for that term
                                    int q = 1;
                                    foreach (TermTranslationInfo translationInfo in data.Translations) {
                                        bool isPivot = translationInfo.IsPivot;
                                        // Upper-cases the first letter of the translated name. An
                                        // empty name throws on [0].
                                        string translated_terms_title = char.ToUpper(translationInfo.TranslatedTerm.NormalizedName[0]) + translationInfo.TranslatedTerm.NormalizedName.Substring(1);
                                        // {2} is the Language object in its string form.
                                        var langterminoIndice = wordProcessor.Document.InsertText(pos, string.Format("{0}. {1} [{2}]\n", q, translated_terms_title, translationInfo.Language));
                                        FormatToText(langterminoIndice, "Negrita", wordProcessor);
                                        // Pivot translations are listed as questions without
                                        // details; the others as answers, followed by their
                                        // rationales.
                                        var quest = isPivot ? "questions" : "answers";
                                        var ansQuestText = wordProcessor.Document.InsertText(pos, " has the following " + quest + ":\n");
                                        FormatToText(ansQuestText, "IndiceTermino", wordProcessor);
                                        if (translationInfo.Metas.Any()) {
                                            // Each translation with statements gets its own bullet
                                            // definition (a quarter inch with •) and a numbering
                                            // list built from that definition's Index.
                                            AbstractNumberingList bulletList = wordProcessor.Document.AbstractNumberingLists.Add();
                                            ConfigureListLevel(bulletList.Levels[0], 0.25f, "•");
                                            NumberingList list = wordProcessor.Document.NumberingLists.Add(bulletList.Index);
                                            // every question or answer...
                                            foreach (MetaAsQuestion meta in translationInfo.Metas) {
                                                //first level list
                                                var descrLabel = wordProcessor.Document.InsertText(pos, string.Format("{0}{1}\n", char.ToUpper(meta.question[0]), meta.question.Substring(1)));
                                                // Each question, with its first letter upper-cased,
                                                // becomes a level 0 item of this translation's list.
                                                wordProcessor.Document.Paragraphs.AddParagraphsToList(descrLabel, list, 0);
                                                FormatToText(descrLabel, "IndiceTermino", wordProcessor);
                                                //if not pivot, create second list with the technical details for each question
                                                if (!isPivot) {
                                                    //define other level list
                                                    AbstractNumberingList bulletList2 = wordProcessor.Document.AbstractNumberingLists.Add();
                                                    // A non-pivot statement gets a second bullet
                                                    // definition, half an inch with ◦, created once per
                                                    // statement; AddMetaDetails fills it.
                                                    ConfigureListLevel(bulletList2.Levels[0], 0.5f, "◦");
                                                    NumberingList list2 = wordProcessor.Document.NumberingLists.Add(bulletList2.Index);
                                                    AddMetaDetails(wordProcessor, meta, pos, list2);
                                                }
                                            }
                                        } else {
                                            //no questions
                                            var noQuestF = wordProcessor.Document.InsertText(pos, " has no " + quest + " available.\n");
                                            FormatToText(noQuestF, "IndiceTermino", wordProcessor);
                                        }
                                        q++;
                                    }
                                }
                                wordProcessor.Document.EndUpdate();
                                //convert doc to pdf 
                                PdfExportOptions pdfExportOptions = new PdfExportOptions();
                                // The PDF title is the pivot language's Name followed directly by
                                // "Report".
                                pdfExportOptions.DocumentOptions.Title = pivotLanguage.Name + "Report";
                                pdfExportOptions.Compressed = false;
                                pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                                String filename = Path.GetTempFileName();
                                // FileMode.Open works here because GetTempFileName has already
                                // created the empty file.
                                var fileStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                                wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                                fileStream.Position = 0;
                                result = new FileStreamResult(fileStream, format);
                            }
                        }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }//HELPER QUESTIONS

        public FileStreamResult GetFactsheetQuestionsReport(string sessionId, int languageId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            List<TermReportData> reportData = new List<TermReportData>();
            try {
                AttributesService attributesService = new AttributesService(new AttributesManager());
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {

                    int defaultLanguageId = 99;
                    var pivotLanguage = dataStore.Engine.LanguageFromJC(defaultLanguageId);
                    List<en.Term> pivotTerms = pivotLanguage.Terms().ToList(); // gets all the pivot terms
                    // Contains is an ordinal, case-sensitive match, so only pivot terms whose
                    // NormalizedName includes that exact lower-case phrase are reported.
                    pivotTerms = pivotTerms.Where(term => term.NormalizedName.Contains("land registry publicity")).ToList(); // keeps only the land registry publicity terms
                    // gets a list of ALL the languages
                    List<en.Language> languages = dataStore.Engine.Languages.Values.ToList();
                    //gets a list only with the active language to generate temporal data for the report
                    if (languageId != defaultLanguageId) {
                        // Language selection works as in GetQuestionsReport: the pivot id keeps
                        // every language, and any other id keeps only its own language.
                        languages = languages.Where(lang => lang.JC == languageId).ToList();
                    }
                    // No translation cache is created here, unlike in GetQuestionsReport.
                    if (pivotTerms?.Count > 0) {
                        foreach (var term in pivotTerms) {
                            if (term != null) {
                                // stores the pivot term and its respective attributes + translations...  
                                var reportDataTerms = new TermReportData { MainTerm = term };
                                // Then we take all the languages...
                                foreach (en.Language curLanguage in languages) {
                                    // then we find the translation for that language...                            
                                    en.Term translatedTerm = term.GetTranslationTerm(curLanguage);
                                    if (translatedTerm != null && translatedTerm.State != en.Enums.CAKEElementState.Eliminated) {
                                        // A null attribute result becomes an empty list, and
                                        // translations without attributes are left out.
                                        var translatedTermAtts = attributesService.GetAttributes(dataStore.Engine, translatedTerm)?.ToList();
                                        if (translatedTermAtts == null)
                                            translatedTermAtts = new List<MetaAsAttribute>();
                                        var atts = translatedTermAtts;
                                        if (atts.Count > 0) {
                                            // if attributes, add it to the terms package...
                                            reportDataTerms.Translations.Add(new TermTranslationInfo {
                                                TranslatedTerm = translatedTerm,
                                                Language = curLanguage,
                                                Metas = null,
                                                MetaAttributes = atts
                                            });
                                        }
                                    }
                                }

                                // then we check wether there was at least one term in all the languages...
                                if (reportDataTerms.Translations.Count > 0) {
                                    reportData.Add(reportDataTerms); // add the terms only if they have at least one translation...
                                }
                            }
                        }
                    }

                    var path = System.IO.Path.Combine(Environment.CurrentDirectory.Replace("Controllers", string.Empty), templateWord);
                    using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                        if (System.IO.File.Exists(path)) {
                            wordProcessor.LoadDocument(path, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                            wordProcessor.Document.BeginUpdate();
                            for (int i = 0; i < reportData.Count; i++) {
                                var data = reportData[i];
                                //appends the main term for each translation
                                DevExpress.XtraRichEdit.API.Native.DocumentPosition pos = wordProcessor.Document.CreatePosition(wordProcessor.Document.Range.End.ToInt() + 1);
                                DevExpress.XtraRichEdit.API.Native.DocumentRange terminoIndice = wordProcessor.Document.InsertText(pos, string.Format("\n{0}. {1}\n\n", i + 1, data.MainTerm.NormalizedName.ToUpper()));
                                FormatToText(terminoIndice, "Titulo", wordProcessor);
                                //generates all the translations for that term
                                int q = 1;
                                foreach (TermTranslationInfo translationInfo in data.Translations) {
                                    bool isPivot = translationInfo.IsPivot;
                                    string translated_terms_title = char.ToUpper(translationInfo.TranslatedTerm.NormalizedName[0]) + translationInfo.TranslatedTerm.NormalizedName.Substring(1);
                                    var langterminoIndice = wordProcessor.Document.InsertText(pos, string.Format("{0}. {1} [{2}]\n", q, translated_terms_title, translationInfo.Language));
                                    FormatToText(langterminoIndice, "Negrita", wordProcessor);
                                    var quest = isPivot ? "questions" : "answers";
                                    var ansQuestText = wordProcessor.Document.InsertText(pos, " has the following " + quest + ":\n");
                                    FormatToText(ansQuestText, "IndiceTermino", wordProcessor);
                                    // Reads MetaAttributes, because Metas was set to null when
                                    // these entries were built.
                                    if (translationInfo.MetaAttributes.Any()) {
                                        AbstractNumberingList bulletList = wordProcessor.Document.AbstractNumberingLists.Add();
                                        ConfigureListLevel(bulletList.Levels[0], 0.25f, "•");
                                        NumberingList list = wordProcessor.Document.NumberingLists.Add(bulletList.Index);
                                        // every attribute...
                                        foreach (MetaAsAttribute metaAsAtt in translationInfo.MetaAttributes) {
                                            //first level list
                                            var descrLabel = wordProcessor.Document.InsertText(pos, string.Format("{0}{1}\n", char.ToUpper(metaAsAtt.name[0]), metaAsAtt.name.Substring(1)));
                                            wordProcessor.Document.Paragraphs.AddParagraphsToList(descrLabel, list, 0);
                                            FormatToText(descrLabel, "IndiceTermino", wordProcessor);
                                            //if not pivot, create second list with the technical details for each attribute
                                            if (!isPivot) {
                                                //define other level list
                                                AbstractNumberingList bulletList2 = wordProcessor.Document.AbstractNumberingLists.Add();
                                                ConfigureListLevel(bulletList2.Levels[0], 0.5f, "◦");
                                                NumberingList list2 = wordProcessor.Document.NumberingLists.Add(bulletList2.Index);
                                                // The MetaAsAttribute overload writes only the two
                                                // comment fields as sub-items.
                                                AddMetaDetails(wordProcessor, metaAsAtt, pos, list2);
                                            }
                                        }
                                    } else {
                                        //no questions
                                        var noQuestF = wordProcessor.Document.InsertText(pos, " has no " + quest + " available.\n");
                                        FormatToText(noQuestF, "IndiceTermino", wordProcessor);
                                    }
                                    q++;
                                }
                            }
                            wordProcessor.Document.EndUpdate();
                            //convert doc to pdf 
                            PdfExportOptions pdfExportOptions = new PdfExportOptions();
                            pdfExportOptions.DocumentOptions.Title = pivotLanguage.Name + "Report";
                            pdfExportOptions.Compressed = false;
                            pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                            String filename = Path.GetTempFileName();
                            var fileStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                            wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                            fileStream.Position = 0;
                            result = new FileStreamResult(fileStream, format);
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }//HELPER FACTSHEET

        /// <summary>
        /// Configures the bullets list for the technical information in the statement.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="leftIndentInches"></param>
        /// <param name="bulletSymbol"></param>
        private void ConfigureListLevel(ListLevel level, float leftIndentInches, string bulletSymbol)
        {
            // converts inches to document units (1/300 of an inch)
            int indentPosition = (int)((leftIndentInches) * 300);
            // FirstLineIndent is clamped to ±2016 units (24 × 84), which only takes effect above
            // 6.72 inches. The values used here, 0.25 and 0.5 inch, give 75 and 150 units and pass
            // unchanged.
            int firstLineIndent = (int)((leftIndentInches) * 300);
            firstLineIndent = Math.Max(Math.Min(firstLineIndent, 24 * 84), -24 * 84);
            // A hanging first line as wide as the left indent starts the bullet at the margin,
            // while wrapped lines align at the indent.
            level.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Hanging;
            level.ParagraphProperties.LeftIndent = indentPosition;
            level.ParagraphProperties.FirstLineIndent = firstLineIndent;
            // The symbol passed in, such as • or ◦, is the whole display format, so every item at
            // this level shows it.
            level.DisplayFormatString = bulletSymbol;
            level.CharacterProperties.FontName = "Calibri";
            level.CharacterProperties.FontSize = 11;
        }//ConfigureListLevel

        /// <summary>
        /// Configures the numeric list for the answers.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="leftIndentInches"></param>
        private void ConfigureNumericListLevel(ListLevel level, float leftIndentInches)
        {
            // converts inches to document units (1/300 of an inch)
            int indentPosition = (int)((leftIndentInches) * 300);
            // Uses the same indent conversion and clamp as ConfigureListLevel.
            int firstLineIndent = (int)((leftIndentInches) * 300);
            firstLineIndent = Math.Max(Math.Min(firstLineIndent, 24 * 84), -24 * 84);
            level.ParagraphProperties.FirstLineIndentType = ParagraphFirstLineIndent.Hanging;
            level.ParagraphProperties.LeftIndent = indentPosition;
            level.ParagraphProperties.FirstLineIndent = firstLineIndent;
            // %1 is replaced by this level's counter, so items read 1., 2., 3. in Cambria at 12
            // points.
            level.DisplayFormatString = "%1.";
            level.CharacterProperties.FontName = "Cambria";
            level.CharacterProperties.FontSize = 12;
        }//ConfigureNumericListLevel

        private void AddMetaDetails(RichEditDocumentServer wordProcessor, MetaAsQuestion meta, DevExpress.XtraRichEdit.API.Native.DocumentPosition position, DevExpress.XtraRichEdit.API.Native.NumberingList list)
        {
            // The four rationales are listed in a fixed order. Null or empty ones are skipped, so
            // a statement with none adds no sub-items.
            List<(string Title, string Value)> metaDescriptions = new List<(string Title, string Value)>
            {
                ("Legislative Rationale", meta.legislativeRationale),
                ("CaseLaw Rationale", meta.caseLawRationale),
                ("Doctrinal Rationale", meta.doctrinalRationale),
                ("LRRange Rationale", meta.lrRangeRationale)
            };
            foreach ((string Title, string Value) metaDescription in metaDescriptions) {
                string title = metaDescription.Title;
                string value = metaDescription.Value;
                if (!string.IsNullOrEmpty(value)) {
                    // Upper-cases the first letter of the value: "art. 5" becomes "Legislative
                    // Rationale: Art. 5".
                    string sentence = string.Format("{0}: {1}{2}", title, char.ToUpper(value[0]), value.Substring(1));
                    var sentenceRange = wordProcessor.Document.InsertText(position, sentence + "\n");
                    // Each sentence becomes a level 0 item of the nested list the caller created
                    // for this statement.
                    wordProcessor.Document.Paragraphs.AddParagraphsToList(sentenceRange, list, 0);
                    FormatToText(sentenceRange, "IndiceTermino", wordProcessor);
                }
            }
        }//AddMetaDetails

        private void AddMetaDetails(RichEditDocumentServer wordProcessor, MetaAsAttribute meta, DevExpress.XtraRichEdit.API.Native.DocumentPosition position, DevExpress.XtraRichEdit.API.Native.NumberingList list)
        {
            // Only the two comment fields are listed; the other attribute fields do not appear in
            // the PDF.
            List<(string Title, string Value)> attDescriptions = new List<(string Title, string Value)> {
                ("Additional Comments", meta.additionalComments),
                ("Additional Comments National", meta.additionalCommentsNational)
            };
            foreach ((string Title, string Value) attDescription in attDescriptions) {
                string title = attDescription.Title;
                string value = attDescription.Value;
                if (!string.IsNullOrEmpty(value)) {
                    // Built the same way as in the question overload: the title, then the value
                    // with its first letter upper-cased.
                    string sentence = string.Format("{0}: {1}{2}", title, char.ToUpper(value[0]), value.Substring(1));
                    var sentenceRange = wordProcessor.Document.InsertText(position, sentence + "\n");
                    wordProcessor.Document.Paragraphs.AddParagraphsToList(sentenceRange, list, 0);
                    FormatToText(sentenceRange, "IndiceTermino", wordProcessor);
                }
            }
        }//AddMetaDetails

        //------------------------------------------------------------------------------------------------------------------------
        //GET PERCENTAGE MAPPING MATRIX
        //------------------------------------------------------------------------------------------------------------------------
        [HttpGet("getMetaAsPercentageReportMatrix")]
        [DoneAll]
        [Obsolete]
        public IActionResult GetMetaAsPercentageReportMatrix(string sessionId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // Pivot languages are excluded, and this same set later decides which
                    // languages count as having no answer.
                    var languages = dataStore.Engine.Languages.Select(l => l.Value).Where(l => !l.IsPivot).ToHashSet();
                    // Each dictionary key yields one section heading, and each entry in its list
                    // yields one table.
                    Dictionary<string,List<MetaAsPercentageReport>> data = MetaAsPercentageReport.GenerateReportData(languages);

                    var path = System.IO.Path.Combine(Environment.CurrentDirectory.Replace("Controllers", string.Empty), templateWord);
                    if (System.IO.File.Exists(path)) {
                        using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                            wordProcessor.LoadDocument(path, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                            wordProcessor.Document.BeginUpdate();
                            DevExpress.XtraRichEdit.API.Native.DocumentRange range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, "COMPARATIVE SCENARIO DETAILED BY QUESTIONS AND TERMS\n");
                            // The title is formatted directly rather than through FormatToText:
                            // centred, bold Cambria at 24 points.
                            ParagraphProperties paragraphProperties = wordProcessor.Document.BeginUpdateParagraphs(range);
                            CharacterProperties characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                            paragraphProperties.Alignment = ParagraphAlignment.Center;
                            characterP.FontName = "Cambria";
                            characterP.Bold = true;
                            characterP.FontSize = 24;
                            wordProcessor.Document.EndUpdateCharacters(characterP);
                            wordProcessor.Document.EndUpdateParagraphs(paragraphProperties);
                            // (char)12 and (char)11 are inserted as single characters, which
                            // DevExpress treats as a page break and a line break.
                            wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)12, 1));
                            wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                            foreach (var entry in data) {
                                range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, entry.Key.ToUpper() + "  COMPARATIVE SCENARIO DETAILED BY QUESTIONS\n");
                                characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                                characterP.Bold = true;
                                characterP.FontSize = 16;
                                wordProcessor.Document.EndUpdateCharacters(characterP);
                                wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1)); 
                                foreach (var meta in entry.Value) {
                                    // One row of four columns holds the question and the yes, no
                                    // and no-answer headings. Rows for the language names are
                                    // appended below it.
                                    DevExpress.XtraRichEdit.API.Native.Table table = wordProcessor.Document.Tables.Create(wordProcessor.Document.Range.End, 1, 4);
                                    table.BeginUpdate();
                                    wordProcessor.Document.Replace(table[0, 0].ContentRange, meta.Question);
                                    characterP = wordProcessor.Document.BeginUpdateCharacters(table[0, 0].ContentRange);
                                    characterP.Bold = true;
                                    wordProcessor.Document.EndUpdateCharacters(characterP);
                                    wordProcessor.Document.Replace(table[0, 1].ContentRange, "YES %");
                                    wordProcessor.Document.Replace(table[0, 2].ContentRange, "NO %");
                                    wordProcessor.Document.Replace(table[0, 3].ContentRange, "NO ANSWER %");
                                    // noans holds the languages found in neither the Yes nor the
                                    // No list, checked with Contains on the language objects.
                                    var noans = languages?.Where(l => !meta.Yes.Contains(l) && !meta.No.Contains(l))?.ToList();
                                    // The row count follows the longest of the three lists. Yes 3,
                                    // No 1 and no answer 2 give max 3, which makes a table of 4
                                    // rows.
                                    int max = (new int[] { meta.Yes.Count, meta.No.Count, noans.Count }).Max();
                                    for (var i = 0; i < max; i++) {
                                        table.Rows.Append(); 
                                    }
                                    if (meta.Yes.Count > 0) {
                                        for (var i = 0; i < meta.Yes.Count; i++) {
                                            // Data starts at row i + 1 because row 0 is the
                                            // heading row.
                                            wordProcessor.Document.Replace(table[i + 1, 1].ContentRange, meta.Yes[i].NameFormat);
                                        }
                                    }
                                    if (meta.No.Count > 0) {
                                        for (var i = 0; i < meta.No.Count; i++) {
                                            wordProcessor.Document.Replace(table[i + 1, 2].ContentRange, meta.No[i].NameFormat);
                                        }
                                    }
                                    if (noans?.Count > 0) {
                                        for (var i = 0; i < noans.Count(); i++) {
                                            wordProcessor.Document.Replace(table[i + 1, 3].ContentRange, noans[i].NameFormat);
                                        }
                                    }

                                    for (var i = 0; i < table.Rows.Count; i++){
                                        for (var ii = 0; ii < table.Rows[i].Cells.Count; ii++) {
                                            table[i, ii].Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            // Thick left borders go on column 0 and, on odd rows,
                                            // on column 1; every other border is removed.
                                            table[i, ii].Borders.Left.LineStyle = (ii == 0 || (i % 2 != 0 && ii == 1)) ? DevExpress.XtraRichEdit.API.Native.BorderLineStyle.Thick : DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            table[i, ii].Borders.Right.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            table[i, ii].Borders.Top.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            // Odd rows get a grey fill in columns 1 to 3, while
                                            // column 0 and even rows stay transparent.
                                            table[i, ii].BackgroundColor = (i % 2 == 0 || ii == 0) ? Color.Transparent : Color.FromArgb(242, 242, 242);
                                        }
                                    }

                                    // Merges column 0 from the heading row down to row max, so the
                                    // question cell spans the whole table.
                                    table.MergeCells(table[0, 0], table[max, 0]);
                                    table.TableLayout = DevExpress.XtraRichEdit.API.Native.TableLayoutType.Fixed;

                                    // Set the preferred width of the table (100%, in fiftieths of a percent). 
                                    table.PreferredWidth = 5000;

                                    // Set the width type of the table. 
                                    table.PreferredWidthType = DevExpress.XtraRichEdit.API.Native.WidthType.FiftiethsOfPercent;
                                    table.EndUpdate();
                                    // Two line breaks separate one table from the next.
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                }
                            }
                            wordProcessor.Document.EndUpdate();
                            PdfExportOptions pdfExportOptions = new PdfExportOptions();
                            pdfExportOptions.DocumentOptions.Title = "Comparative Scenario Detailed By Questions";
                            pdfExportOptions.Compressed = false;
                            pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                            String filename = Path.GetTempFileName();
                            var fileStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                            wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                            fileStream.Position = 0;
                            result = new FileStreamResult(fileStream, format);
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        //------------------------------------------------------------------------------------------------------------------------
        //GET MATRIX
        //------------------------------------------------------------------------------------------------------------------------
        [HttpGet("getMetaAsReportMatrix")]
        [DoneAll]
        [Obsolete]
        public IActionResult GetMetaAsReportMatrix(string sessionId)
        {
            FileStreamResult result = default;
            ex.DataStore dataStore = null;
            string requestMessage = string.Empty;
            try {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref requestMessage, typeof(SessionController))) {
                    // Pivot languages are excluded before the report data is generated.
                    var languages = dataStore.Engine.Languages.Select(l => l.Value).Where(l => !l.IsPivot).ToHashSet();
                    // Each key produces a centred heading, and each MetaAsReport entry under it
                    // produces a question, its usage notes and a table.
                    Dictionary<string, List<MetaAsReport>> data = MetaAsReport.GenerateReportData(languages);

                    var path = System.IO.Path.Combine(Environment.CurrentDirectory.Replace("Controllers", string.Empty), templateWord);
                    if (System.IO.File.Exists(path)) {
                        using (RichEditDocumentServer wordProcessor = new RichEditDocumentServer()) {
                            wordProcessor.LoadDocument(path, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                            wordProcessor.Document.BeginUpdate();
                            DevExpress.XtraRichEdit.API.Native.DocumentRange range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, "COMPARATIVE SCENARIO DETAILED BY MAPPING ATTRIBUTES\n");
                            ParagraphProperties paragraphProperties = wordProcessor.Document.BeginUpdateParagraphs(range);
                            CharacterProperties characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                            paragraphProperties.Alignment = ParagraphAlignment.Center;
                            characterP.FontName = "Cambria";
                            characterP.Bold = true;
                            characterP.FontSize = 24;
                            wordProcessor.Document.EndUpdateCharacters(characterP);
                            wordProcessor.Document.EndUpdateParagraphs(paragraphProperties);
                            wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)12, 1));
                            wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                            foreach (var entry in data) {
                                // The key is upper-cased and followed by the fixed section title.
                                range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, entry.Key.ToUpper() + "  COMPARATIVE SCENARIO: MAPPING ATTRIBUTES\n");
                                characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                                characterP.Bold = true;
                                characterP.FontSize = 16;
                                paragraphProperties = wordProcessor.Document.BeginUpdateParagraphs(range);
                                paragraphProperties.Alignment = ParagraphAlignment.Center;
                                wordProcessor.Document.EndUpdateParagraphs(paragraphProperties);
                                wordProcessor.Document.EndUpdateCharacters(characterP);
                                wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                foreach (var meta in entry.Value) {
                                    // The question text is written in bold on its own line.
                                    range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, meta.Question);
                                    characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                                    characterP.Bold = true;
                                    wordProcessor.Document.EndUpdateCharacters(characterP);
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                    // The usage notes come from the first language report only.
                                    // The null-conditional chain yields null when meta or its
                                    // reports are missing.
                                    range = wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, meta?.LanguageReports?.FirstOrDefault()?.UsageNotes);
                                    characterP = wordProcessor.Document.BeginUpdateCharacters(range);
                                    characterP.Bold = false;
                                    characterP.FontSize = 9;
                                    characterP.Italic = true;
                                    characterP.ForeColor = Color.DarkGray;
                                    paragraphProperties = wordProcessor.Document.BeginUpdateParagraphs(range);
                                    paragraphProperties.Alignment = ParagraphAlignment.Left;
                                    wordProcessor.Document.EndUpdateCharacters(characterP);
                                    wordProcessor.Document.EndUpdateParagraphs(paragraphProperties);
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                    // A one-row, three-column table whose first row becomes the
                                    // heading row.
                                    DevExpress.XtraRichEdit.API.Native.Table table = wordProcessor.Document.Tables.Create(wordProcessor.Document.Range.End, 1, 3);
                                    table.BeginUpdate();
                                    DevExpress.XtraRichEdit.API.Native.TableRow headRow = table.FirstRow;
                                    headRow.TableRowAlignment = DevExpress.XtraRichEdit.API.Native.TableRowAlignment.Center;
                                    // Heading texts go into the three cells of the first row,
                                    // written in white bold italic at 8 points.
                                    wordProcessor.Document.InsertText(headRow.Cells[0].Range.Start, "LANGUAGE");
                                    wordProcessor.Document.InsertText(headRow.Cells[1].Range.Start, "YES");
                                    wordProcessor.Document.InsertText(headRow.Cells[2].Range.Start, "NO");
                                    foreach (DevExpress.XtraRichEdit.API.Native.TableCell cell in headRow.Cells) {
                                        characterP = wordProcessor.Document.BeginUpdateCharacters(cell.ContentRange);
                                        characterP.Bold = true;
                                        characterP.FontSize = 8;
                                        characterP.Italic = true;
                                        characterP.ForeColor = Color.White;
                                        wordProcessor.Document.EndUpdateCharacters(characterP);
                                    }

                                    foreach (MetaLanguageReport lang_report in meta.LanguageReports) {
                                        // headRow now refers to the first row of this language's
                                        // block, not the heading row.
                                        headRow = table.Rows.Append();
                                        // A language with Yes 2 and No 3 gets max 3: its first row
                                        // plus two appended rows. Yes names go in column 1 of rows
                                        // r and r+1, No names in column 2 of rows r to r+2, and
                                        // column 0 is merged across the three rows.
                                        int max = (new int[] { lang_report.Yes.Count, lang_report.No.Count }).Max();
                                        wordProcessor.Document.InsertText(headRow.Cells[0].Range.Start, lang_report.Language.NameFormat);
                                        // max − 1 extra rows, because the first row of the block
                                        // was already appended.
                                        for (int _ = 0; _ < max - 1; _++) {
                                            table.Rows.Append();
                                        }
                                        for (int i = 0; i < lang_report.Yes.Count; i++) {
                                            // Names are trimmed of surrounding spaces before they
                                            // are inserted at the end of each cell.
                                            wordProcessor.Document.InsertText(table[headRow.Index + i, 1].ContentRange.End, lang_report.Yes[i].Trim());
                                        }
                                        for (int i = 0; i < lang_report.No.Count; i++) {
                                            wordProcessor.Document.InsertText(table[headRow.Index + i, 2].ContentRange.End, lang_report.No[i].Trim());
                                        }
                                        // Merges the language cell down the block's rows, so the
                                        // name spans all of them.
                                        table.MergeCells(table[headRow.Index, 0], table[headRow.Index + max - 1, 0]);
                                    }

                                    for (var i = 0; i < table.Rows.Count; i++) {
                                        for (var ii = 0; ii < table.Rows[i].Cells.Count; ii++) {
                                            if (i == 0) {
                                                // Row 0 gets a solid heading fill, and every other
                                                // row is reset to regular black text at 11 points.
                                                table[i, ii].BackgroundColor = Color.FromArgb(0, 51, 153);
                                            } else {
                                                characterP = wordProcessor.Document.BeginUpdateCharacters(table[i, ii].ContentRange);
                                                characterP.Bold = false;
                                                characterP.FontSize = 11;
                                                characterP.Italic = false;
                                                characterP.ForeColor = Color.Black;
                                                wordProcessor.Document.EndUpdateCharacters(characterP);
                                                // Even data rows get grey in columns 1 and 2, while
                                                // odd rows and column 0 stay transparent.
                                                table[i, ii].BackgroundColor = i % 2 != 0 || ii == 0 ? Color.Transparent : Color.FromArgb(242, 242, 242);
                                            }
                                            // Every border is removed, so rows are told apart only
                                            // by their fill.
                                            table[i, ii].Borders.Bottom.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            table[i, ii].Borders.Left.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            table[i, ii].Borders.Right.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                            table[i, ii].Borders.Top.LineStyle = DevExpress.XtraRichEdit.API.Native.BorderLineStyle.None;
                                        }
                                    }

                                    table.TableLayout = DevExpress.XtraRichEdit.API.Native.TableLayoutType.Fixed;

                                    // Set the preferred width of the table (100%, in fiftieths of a percent). 
                                    table.PreferredWidth = 5000;

                                    // Set the width type of the table. 
                                    table.PreferredWidthType = DevExpress.XtraRichEdit.API.Native.WidthType.FiftiethsOfPercent;
                                    table.EndUpdate();
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                    wordProcessor.Document.InsertText(wordProcessor.Document.Range.End, new string((char)11, 1));
                                }
                            }
                            wordProcessor.Document.EndUpdate();
                            PdfExportOptions pdfExportOptions = new PdfExportOptions();
                            pdfExportOptions.DocumentOptions.Title = "Comparative Scenario Detailed By Questions";
                            pdfExportOptions.Compressed = false;
                            pdfExportOptions.ImageQuality = PdfJpegImageQuality.Highest;
                            String filename = Path.GetTempFileName();
                            var fileStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                            wordProcessor.ExportToPdf(fileStream, pdfExportOptions);
                            fileStream.Position = 0;
                            result = new FileStreamResult(fileStream, format);
                        }
                    }
                }
            } catch (Exception exception) {
                en.GenericLog.GetInstance()?.WriteException(exception);
            }
            return result;
        }

        #endregion
    }
}
