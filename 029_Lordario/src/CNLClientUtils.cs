/*
 * Provides controlled-natural-language helpers for a Lordario client: autocompletion of CNL
 * sentences against a named database, and conversion of CNL text into HTML with keywords
 * highlighted. The constructor registers a CNLFactory type for each configured language and builds
 * one English CNLTools, which then drives sentence splitting, next-word typing and keyword lists.
 * Autocompletion requests go through a per-database cache of populators: a simple one that looks
 * up labels by prefix through the client, and a smart one that also queries the ontology around
 * the last typed word. setLordarioClient must run before any autocompletion, because populators
 * capture the client when they are created. It also empties the cache, so populators built
 * afterwards use the new client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Client;
using System.Reflection;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Lordario.CNL.EN;
using WordKind = Lordario.CNL.EN.endict.WordKind;

namespace Lordario {
    public class CNLClientUtils {

        /// <summary>
        /// Languages whose CNLFactory types are registered, both in the constructor and in the lazy
        /// Tools getter.
        /// </summary>
        private string[] langs = new string[] { "en" };
        /// <summary>
        /// Modal keywords, passed to AutoComplete2 as extra complex keywords by
        /// GetSmartAutoComplete.
        /// </summary>
        private string[] modalKwds = new string[] { "must", "should", "can", "must-not", "should-not", "can-not" };
        private string[] complexKwds = new string[]{ "if-and-only-if-it-either","anything","is-unique-if" };
        private string[] unnInstKwds = new string[] { "the-one-and-only", "the" };
        private string[] ruleKwds = new string[] { "for", "execute" };

        protected internal CNLClientUtils()
        {
            string error = "";
            foreach (string l in langs)
            {
                // If no assembly loads under the language name, the assembly that defines CNLTools
                // is used instead, so the factory type is looked up there.
                Assembly CNLlang = Assembly.LoadWithPartialName(l) ?? typeof(CNLTools).Assembly;
                if (CNLlang != null)
                {
                    // The factory type name is built from the upper-cased language code, e.g. "en"
                    // gives Lordario.CNL.EN.CNLFactory.
                    Type CNLF = CNLlang.GetType("Lordario.CNL." + l.ToUpper() + ".CNLFactory");
                    CNLTools.RegisterCNLFactory(l, CNLF);
                }
                else
                {
                    error += "Could not find library " + l + ".dll for language:" + l + ".\n";
                }
            }
            // Errors for all languages are collected first and thrown together as one exception.
            if (!string.IsNullOrEmpty(error)) throw new Exception(error);
            // This field is read directly by GetPopulator and by the five-argument
            // GetAutoComplete, so those paths rely on it being set here.
            tools = new CNLTools("en", null);
            tools.ExampleSmallestSentenceStartigWith("every");
        }

        /// <summary>
        /// Set the lordario client, must not be null
        /// </summary>
        /// <param name="lordario"></param>
        public void setLordarioClient(ILordarioClient lordario)
        {
            // Replacing the dictionary discards populators built with the previous client; the
            // next GetPopulator call creates fresh ones.
            _lordario = lordario;
            _populators = new Dictionary<string, Populator>();
        }

        /// <summary>
        /// Static, so the client is shared by every CNLClientUtils object, not just the singleton.
        /// </summary>
        private static ILordarioClient _lordario;

        protected static CNLClientUtils _CNLClientUtils;

        /// <summary>
        /// Instance of CNLClientUtils
        /// </summary>
        public static CNLClientUtils Instance
        {
            get
            {
                // The instance is created lazily on first access; the constructor is protected
                // internal, so this getter is the usual way in.
                if (_CNLClientUtils == null)
                    _CNLClientUtils = new CNLClientUtils();
                return _CNLClientUtils;
            }
        }

        /// <summary>
        /// Cache of one populator per database name; GetPopulator replaces an entry when a
        /// different populator kind is requested.
        /// </summary>
        private Dictionary<string, Populator> _populators = new Dictionary<string, Populator>();

        private Regex _keywordColoring;
        private CNLTools tools;

        private CNLTools Tools
        {
            get
            {
                // If the field is empty, factory registration is redone and a new English CNLTools
                // is built before returning it.
                if (tools == null)
                {
                    foreach (string l in langs)
                    {
                        Assembly CNLlang = Assembly.LoadWithPartialName(l) ?? typeof(CNLTools).Assembly;
                        Type CNLF = CNLlang.GetType("Lordario.CNL." + l.ToUpper() + ".CNLFactory");
                        CNLTools.RegisterCNLFactory(l, CNLF);
                    }
                    tools = new CNLTools("en", null);
                }
                return tools;
            }
        }

        private Regex KeywordColoring
        {
            get
            {
                if (_keywordColoring == null)
                {
                    // Builds one alternation of all keywords wrapped in \b, so only whole words
                    // match; with keywords "every" and "is" the pattern is \b(every|is)\b. The
                    // regex is created once and reused.
                    string pattern = string.Format(@"\b({0})\b", string.Join("|", Tools.GetAllKeywords()));
                    _keywordColoring = new Regex(pattern, RegexOptions.Compiled);
                }
                return _keywordColoring;
            }
        }

        private enum PopulatorType
        {
            Simple, Smart
        }

        /// <summary>
        /// Returns the cached populator when its kind matches; otherwise creates the requested kind
        /// and overwrites the entry. Asking for Smart on a database that holds a SimplePopulator
        /// therefore swaps it, and alternating requests rebuild each time.
        /// </summary>
        private Populator GetPopulator(string dbName, PopulatorType popType = PopulatorType.Simple)
        {
            if (!_populators.ContainsKey(dbName)
                || (popType == PopulatorType.Simple && !(_populators[dbName] is SimplePopulator))
                || (popType == PopulatorType.Smart && !(_populators[dbName] is SmartPopulator)))
            {
                if (popType == PopulatorType.Simple)
                {
                    _populators[dbName] = new SimplePopulator(this, dbName, _lordario);
                }
                else if (popType == PopulatorType.Smart)
                {
                    // The smart populator receives the tools field directly, not the lazy Tools
                    // property.
                    _populators[dbName] = new SmartPopulator(this, dbName, _lordario,tools);
                }
            }
            return _populators[dbName];
        }

        public enum AutocompleteType
        {
            Smart, Normal
        }

        
        /// <summary>
        /// Immutable suggestion returned by GetSmartAutoComplete: the text to insert and whether
        /// the ontology-driven search produced it.
        /// </summary>
        public class AutocompleteEntry
        {

            public AutocompleteEntry(string value, AutocompleteType type)
            {
                Value = value;
                Type = type;
            }
            public string Value { private set;  get; }
            public AutocompleteType Type { private set; get; }
        }

        /// <summary>
        /// Runs AutoComplete2 with the smart populator for the database and converts each string
        /// into an AutocompleteEntry.
        /// </summary>
        public List<AutocompleteEntry> GetSmartAutoComplete(string dbName, string text, int max)
        {
            // Passed by reference to AutoComplete2; this method does not read it afterwards.
            List<KeyValuePair<string, string>> dict = null;
            List<string> addComplexKW = new List<string>(modalKwds);
            List<AutocompleteEntry> retAC = new List<AutocompleteEntry>();
            var ac = Tools.AutoComplete2(GetPopulator(dbName,PopulatorType.Smart), text, ref dict, max, addComplexKW);
            foreach (string autoc in ac)
            {
                // SmartPopulator marks ontology-derived suggestions with a ":Smart" suffix; here
                // the marker is removed and the entry typed Smart, e.g. "knows:Smart" becomes
                // "knows" with type Smart. Entries without the suffix become Normal.
                if (autoc.EndsWith(":Smart"))
                {
                    retAC.Add(new AutocompleteEntry(autoc.Replace(":Smart", ""),AutocompleteType.Smart));
                }
                else
                {
                    retAC.Add(new AutocompleteEntry(autoc, AutocompleteType.Normal));
                }
            }
            return retAC;
        }

        /// <summary>
        /// Returns a list of autocomplete strings
        /// </summary>
        /// <param name="dbName">The current database name</param>
        /// <param name="text">The string to be autocompleted</param>
        /// <param name="max">The maximum amount of autocompletions</param>
        /// <returns></returns>
        public List<string> GetAutoComplete(string dbName, string text, int max)
        {
            List<KeyValuePair<string, string>> dict = null;
            // Uses the simple populator, so only prefix label lookups are made.
            return Tools.AutoComplete(GetPopulator(dbName), text, ref dict, max);
        }

        /// <summary>
        /// Returns a list of autocomplete strings
        /// </summary>
        /// <param name="dbName">The current database name</param>
        /// <param name="text">The string to be autocompleted</param>
        /// <param name="max">The maximum amount of autocompletions</param>
        /// <returns></returns>
        public List<string> GetAutoComplete(string dbName, string text, int max, List<string> kindForm, out Dictionary<string, string> nameKind)
        {
            // Splits the text into everything before the last word (Key) and the last word itself
            // (Value); the populator receives both.
            KeyValuePair<string, string> result = tools.GetSentenceWitoutLastWord(text);
            string newStr = result.Key;
            string lastWord = result.Value;
            var key = GetPopulator(dbName);
            IEnumerable<KeyValuePair<string, string>> items = key.Populate(newStr, lastWord, kindForm, max);
            List<string> autocompletions = new List<string>();
            nameKind = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> o in items)
            {
                // Item keys are colon-separated with the word kind in the second field, e.g.
                // "i:concept:NormalForm" gives kind "concept". A key without a colon, or with an
                // empty kind, makes the indexing or Substring below throw.
                var kf = o.Key.Split(':');
                var var = o.Value;
                // A suggestion equal to the word already typed is skipped; every other suggestion
                // is added to the list, whatever its kind.
                if (var != lastWord)
                {
                    if (kf[1] == "role" || kf[1] == "datarole" || kf[1] == "concept")
                    {

                        if (kf[0] == "i")
                        {
                            autocompletions.Add(var);
                            
                        }
                        else
                        {
                            autocompletions.Add(var);
                           
                        }

                    }
                    else
                    {
                        if (kf[0] == "i")
                        {

                            autocompletions.Add(var);
                        }
                        else
                        {
                            autocompletions.Add(var);
                        }

                    }
                    // nameKind keeps the first kind seen for each suggestion, with its first
                    // letter upper-cased, e.g. "concept" becomes "Concept". The returned list is
                    // not deduplicated.
                    if (!nameKind.ContainsKey(var))
                    {
                        nameKind.Add(var, kf[1].Substring(0, 1).ToUpper() + kf[1].Substring(1));
                    }
                }
            }
            return autocompletions;
        }

        /// <summary>
        /// Translate the received cnl text into html, adding styles of keywords
        /// </summary>
        /// <param name="cnltText">The cnl text</param>
        /// <returns></returns>
        public string Cnl2Html(string cnltText)
        {
                return ColorKeywords(cnltText);
           
        }

        /// <summary>
        /// Walks the keyword matches left to right, HTML-encoding the text between matches and
        /// wrapping each match in a span with class 'k'; the tail after the last match is encoded
        /// too. Example: "every cat" gives &lt;span class='k'&gt;every&lt;/span&gt; cat, and
        /// characters such as &lt; become entities.
        /// </summary>
        private string ColorKeywords(string text)
        {
            MatchCollection matches = KeywordColoring.Matches(text);
            StringBuilder sb = new StringBuilder();
            int last = 0;
            foreach (Match m in matches)
            {
                sb.Append(WebUtility.HtmlEncode(text.Substring(last, m.Index - last)));
                sb.Append("<span class='k'>").Append(WebUtility.HtmlEncode(m.Value)).Append("</span>");
                last = m.Index + m.Length;
            }
            sb.Append(WebUtility.HtmlEncode(text.Substring(last)));
            return sb.ToString();
        }

        /// <summary>
        /// Translate the received cnl text into html, adding styles of keywords
        /// </summary>
        /// <param name="cnltText">The cnl text</param>
        /// <returns></returns>
        public string Cnl2Html(string[] cnltTexts)
        {

            string res = "";
            // Each text gets a trailing <br/>, including the last one; an empty array gives an
            // empty string.
            foreach (string cnltText in cnltTexts)
            {
                var t = ColorKeywords(cnltText);
                res += t + "<br/>";
            }
            return res;
        }

        /// <summary>
        /// Populator that ignores the sentence context and asks the client for labels starting with
        /// the last word.
        /// </summary>
        private class SimplePopulator : Populator
        {
            private CNLClientUtils parent;
            private string dbName;
            private ILordarioClient _lordario;

            static string curQuery;

            public SimplePopulator(CNLClientUtils _parent, string _dbName,ILordarioClient lordario)
            {
                parent = _parent;
                dbName = _dbName;
                this._lordario = lordario;
            }

            /// <summary>
            /// Each form must be "x:y"; it is split at colons into a pair of its first two fields,
            /// and a form without a colon throws. The max value is passed to the client unchanged.
            /// </summary>
            public IEnumerable<KeyValuePair<string, string>> Populate(string sentenceBeginning, string str, List<string> forms, int max)
            {
                List<KeyValuePair<string, string>> _forms = new List<KeyValuePair<string, string>>();
                foreach (string s in forms)
                {
                    var _r = s.Split(':');
                    _forms.Add(new KeyValuePair<string, string>(_r[0],_r[1]));
                }
                return _lordario.FindLabelsStartingAt(dbName, str, _forms.ToArray(), max);
            }

        }

        /// <summary>
        /// Populator that infers which names fit after the typed word from ontology relations, then
        /// appends the simple prefix matches.
        /// </summary>
        private class SmartPopulator : Populator
        {
            private CNLClientUtils parent;
            private CNLTools tools;
            private string dbName;
            private ILordarioClient _lordario;
            private SimplePopulator simpPop;

            public SmartPopulator(CNLClientUtils _parent, string _dbName, ILordarioClient lordario, CNLTools tools)
            {
                parent = _parent;
                dbName = _dbName;
                this._lordario = lordario;
                this.tools = tools;
                simpPop = new SimplePopulator(_parent, _dbName, lordario);
            }

            /// <summary>
            /// Maps the word kind parsed from a role form to the role kind the client expects; any
            /// other word kind throws.
            /// </summary>
            private RoleKind WordKindToRoleKind(WordKind wrdKnd)
            {

                switch (wrdKnd)
                {
                    case WordKind.NormalForm:
                        return RoleKind.Zero;
                    case WordKind.Normal:
                        return RoleKind.Normal;
                    case WordKind.Inverse:
                        return RoleKind.Inverse;
                    case WordKind.SAnd:
                        return RoleKind.SAnd;
                }
                throw new Exception("Cannot translate " + wrdKnd.ToString() + " to a role kind.");
            }

            /// <summary>
            /// Forms are "type:option" strings. Each type is recorded once, and for the first
            /// "role" form with a non-blank option, that option is parsed as the WordKind used for
            /// role lookups; it defaults to NormalForm, and an unknown name throws.
            /// </summary>
            public IEnumerable<KeyValuePair<string, string>> Populate(string sentenceBeginning, string str, List<string> forms, int max)
            {
                bool useConceptRole = false;
                List<string> formTypes = new List<string>();
                WordKind RoleOptions = WordKind.NormalForm;
                foreach (string s in forms)
                {
                    var _r = s.Split(':');
                    if (!formTypes.Contains(_r[0]))
                    {
                        formTypes.Add(_r[0]);
                        if (_r[0] == "role" && !string.IsNullOrWhiteSpace(_r[1]))
                        {
                            if (!Enum.TryParse<WordKind>(_r[1], out RoleOptions))
                                throw new Exception("I do not know this word kind!");
                        }
                    }
                }

                // A trailing article is dropped so the last real word drives the lookup, e.g.
                // "John knows a" becomes "John knows".
                if (sentenceBeginning.EndsWith(" a"))
                {
                    sentenceBeginning = sentenceBeginning.Substring(0, sentenceBeginning.Length - 2);
                }
                else if (sentenceBeginning.EndsWith(" a "))
                {
                    sentenceBeginning = sentenceBeginning.Substring(0, sentenceBeginning.Length - 3);
                }

                var res2 = tools.GetSentenceWitoutLastWord2(sentenceBeginning.Trim());

                var lastWord = res2.Value;
                var newStr = res2.Key;
                Dictionary<string, KeyValuePair<string, string>> allAutocompletedElements = new Dictionary<string, KeyValuePair<string, string>>();
                HashSet<string> dcs;
                HashSet<string> conselect;
                List<KeyValuePair<string,string>> result;
                // Asks the grammar what kinds of word may stand where the last word is, given the
                // words before it. Keys such as "concept", "role" or "instance" choose the
                // ontology query below; "Keyword" entries are ignored.
                tools.TryGetTypeOfNextWord(res2.Key, "", out dcs, out conselect, out result);

                // These flags, together with useConceptRole, make each branch run at most once
                // even if the grammar reports its kind several times.
                bool alreadyAddedRole = false;
                bool alreadyAddedInstance = false;
                foreach (KeyValuePair<string, string> res in result)
                {
                    if (res.Key != "Keyword")
                    {
                        if (res.Key == "concept" && formTypes.Contains("role") && !useConceptRole)
                        {
                            useConceptRole = true;

                            // The last word is treated as a concept; the keys returned by
                            // GetDomainOrRole become role suggestions tagged "i:role:<kind>" with
                            // a ":Smart" marker on the value.
                            foreach (var elms in _lordario.GetDomainOrRole(dbName, new List<string>() { lastWord }, false, WordKindToRoleKind(RoleOptions)))
                            {
                                if (!allAutocompletedElements.ContainsKey(elms.Key))
                                {
                                    allAutocompletedElements.Add(elms.Key, new KeyValuePair<string, string>("i:role:" + RoleOptions.ToString(), elms.Key + ":Smart"));
                                }
                            }
                        }
                        else if (res.Key == "role" && !alreadyAddedRole)
                        {
                            alreadyAddedRole = true;

                            // After "is", the word before it is examined instead: for "every cat
                            // is", any is "cat" and the prefix "every" is typed. If that position
                            // can hold a concept, subconcepts of "cat" are offered.
                            if (lastWord == "is" && formTypes.Contains("concept"))
                            {
                                var res3 = tools.GetSentenceWitoutLastWord2(newStr.Trim());
                                var any = res3.Value;

                                HashSet<string> dcs2;
                                HashSet<string> conselect2;
                                List<KeyValuePair<string, string>> result2;
                                tools.TryGetTypeOfNextWord(res3.Key, "", out dcs2, out conselect2, out result2);

                                bool any_concept = false;
                                foreach (KeyValuePair<string, string> res_ in result2)
                                {
                                    if (res_.Key == "concept") { any_concept = true; break; }
                                }
                                if(any_concept)
                                {
                                    // The result is indexed by the looked-up word, so the client
                                    // must return an entry for it or a KeyNotFoundException is
                                    // thrown.
                                    foreach (var subC in _lordario.GetSubconceptsFast(dbName, new List<string>() { any }, false,false)[any])
                                    {
                                        if (!allAutocompletedElements.ContainsKey(subC))
                                        {
                                            allAutocompletedElements.Add(subC, new KeyValuePair<string, string>("i:concept:" + WordKind.NormalForm.ToString(), subC + ":Smart"));
                                        }
                                    }
                                }
                            
                            }
                            else
                            {
                                //concepts, instances
                                if ((formTypes.Contains("concept") || formTypes.Contains("instance")))
                                {
                                    // The last word is treated as a role; each returned entry
                                    // lists concepts, which are offered directly when concepts are
                                    // wanted and expanded into their instances when instances are
                                    // wanted.
                                    foreach (var cc in _lordario.GetRangeOrRole(dbName, new List<string>() { lastWord }, true, WordKindToRoleKind(RoleOptions)))
                                    {
                                        if (formTypes.Contains("concept"))
                                        {
                                            foreach (var c1 in cc.Value)
                                            {
                                                if (!allAutocompletedElements.ContainsKey(c1))
                                                {
                                                    allAutocompletedElements.Add(c1, new KeyValuePair<string, string>( "i:concept:"+WordKind.NormalForm.ToString(), c1 + ":Smart"));
                                                }
                                            }
                                        }
                                        if (formTypes.Contains("instance"))
                                        {
                                            foreach (var ii in _lordario.GetInstancesFast(dbName, cc.Value, false))
                                            {
                                                foreach (var i1 in ii.Value)
                                                {
                                                    if (!allAutocompletedElements.ContainsKey(i1))
                                                    {
                                                        allAutocompletedElements.Add(i1, new KeyValuePair<string,string>("i:instance:"+WordKind.NormalForm.ToString(), i1 + ":Smart"));
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        else if (res.Key == "instance" || res.Key == "BIGNAME" || res.Key == "Bigname")
                        {
                            if (!alreadyAddedInstance)
                            {
                                alreadyAddedInstance = true;
                                if (formTypes.Contains("role"))
                                {
                                    // The last word is treated as an instance or name; roles are
                                    // found through each of its superconcepts and offered as role
                                    // suggestions.
                                    foreach (var superConcept in _lordario.GetSuperConceptsFast(dbName, new List<string>() { lastWord }, false, false))
                                    {
                                        IEnumerable<KeyValuePair<string, List<string>>> results = _lordario.GetDomainOrRole(dbName, superConcept.Value, false, WordKindToRoleKind(RoleOptions));
                                        foreach (KeyValuePair<string, List<string>> rdomain in results)
                                        {
                                            if (!allAutocompletedElements.ContainsKey(rdomain.Key))
                                            {
                                                allAutocompletedElements.Add(rdomain.Key, new KeyValuePair<string, string>("i:role:" + RoleOptions.ToString(), rdomain.Key + ":Smart"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Smart suggestions are sorted by their bare name before the plain results are
                // merged in.
                List<string> allAuto = allAutocompletedElements.Keys.ToList<string>();
                allAuto.Sort();
                // The plain prefix results come from the simple populator; max reaches only this
                // call, so the smart part is not capped here.
                IEnumerable<KeyValuePair<string, string>> res7 = simpPop.Populate(sentenceBeginning, str, forms, max);
                List<KeyValuePair<string, string>> normalAutoc = new List<KeyValuePair<string, string>>();
                List<string> normalAutocomp = new List<string>();
                foreach (KeyValuePair<string, string> autoc in res7)
                {
                    // Deduplication compares the plain value with the bare-name keys, so a plain
                    // suggestion that matches a smart name is dropped in favour of the smart one.
                    if (!allAutocompletedElements.ContainsKey(autoc.Value))
                    {
                        allAutocompletedElements.Add(autoc.Value, autoc);
                        normalAutocomp.Add(autoc.Value);
                    }
                }
                normalAutocomp.Sort();
                List<KeyValuePair<string, string>> allaut = new List<KeyValuePair<string, string>>();
                // With nothing typed, or only the article "a", every smart suggestion is kept;
                // otherwise only those whose value starts with the typed text.
                if (string.IsNullOrWhiteSpace(str) || (str.Trim() == "a"))
                {
                    allaut = allAuto.Select(x => allAutocompletedElements[x]).ToList<KeyValuePair<string, string>>();
                }
                else
                {
                    allaut = allAuto.Where(x => allAutocompletedElements[x].Value.StartsWith(str)).Select(x => allAutocompletedElements[x]).ToList<KeyValuePair<string, string>>();
                }
                // Output order is the sorted smart suggestions first, then the sorted plain ones.
                allaut.AddRange(normalAutocomp.Select(x => allAutocompletedElements[x]));
                
                return allaut;
            }
        }
    }
}
