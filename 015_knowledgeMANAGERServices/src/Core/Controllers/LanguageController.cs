/*
 * Serves HTTP endpoints under the language route that read languages, terms and term translations
 * from a session's engine, store which languages are active for translation, and rename or delete
 * a language. Every action first passes the session id, and any ids, to
 * SessionManager.CheckRequestParameters; on success that call fills the DataStore whose Engine,
 * Vocabulary and Languages members the action then reads or changes. A failed check yields 400
 * with the checker's message or a default resource text. Any exception is written to GenericLog
 * and becomes a 500 carrying the exception message. The active-language list written by one action
 * is read back by another through the same DataStore's Vocabulary, so those two share state
 * through that object.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;

using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.Properties;
using knowledgeMANAGER.Services.Utils;

using Microsoft.AspNetCore.Mvc;

using Newtonsoft.Json;
#endregion

namespace knowledgeMANAGER.Services.Core.Controllers
{
    /// <summary>
    /// Actions are plain Controller methods returning ObjectResult, and each one chooses its own
    /// status code and body. So every action repeats the same shape: validate, act, then catch and
    /// log.
    /// </summary>
    [Route("language")]
    public class LanguageController : Controller
    {
        #region Yield get data

        /// <summary>
        /// Returns the engine's language looked up by its JC number. A null lookup result is still
        /// passed to a 200 result rather than turned into an error.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("getlanguagebyid")]
        public ObjectResult GetLanguageById(string sessionId, int languageId)
        {
            // Stays null unless CheckRequestParameters assigns it through the ref argument, so it
            // is only read in the branch taken when the check returns true.
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            ObjectResult OR;

            try
            {
                // The id is handed to the check along with the session id. The ref arguments bring
                // back the session's data store and any error text.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), languageId))
                {
                    Language language = dataStore.Engine.LanguageFromJC(languageId);
                    OR = StatusCode(200, language);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                // The body is the resource text, a colon, a space and the exception message. For
                // example, a message of X gives the resource text followed by ": X".
                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Lists the terms of one language sorted by NormalizedNameFormat. An unknown language id
        /// gives 200 with an empty list, unlike GetLanguageById, which returns the lookup result as
        /// is.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("gettermsbylanguageid")]
        [Display(Description = "LanguageGetTermsByLanguageIdDescription")]
        public ObjectResult GetTermsByLanguageId(string sessionId, int languageId)
        {
            ObjectResult OR = null;
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), languageId))
                {
                    Language language = dataStore.Engine.LanguageFromJC(languageId);

                    if (language != null)
                    {
                        // OrderBy is deferred. ToList below forces the sort inside the try, so a
                        // failure in Terms() or while reading a name is caught here.
                        IEnumerable<Term> terms = language.Terms().OrderBy(term => term.NormalizedNameFormat);

                        OR = StatusCode(200, terms.ToList());
                    }
                    else
                        OR = StatusCode(200, new List<Term>());
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Collects terms from every language whose JC appears in languageIds by scanning all
        /// engine terms. Unlike the single-id version, the result is neither sorted nor
        /// materialized, and the ids are not passed to the parameter check.
        /// </summary>
        [HttpGet]
        [Route("GetTermsByLanguagesIds")]
        [Display(Description = "LanguageGetTermsByLanguageIdDescription")]
        public ObjectResult GetTermsByLanguagesIds(string sessionId, int[] languageIds)
        {
            ObjectResult OR = null;
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(LanguageController)))
                {
                    // Each term's Language.JC is tested with a linear Contains on the array, so
                    // the cost grows with terms times ids. An empty array matches nothing and
                    // yields an empty 200 result.
                    IEnumerable<Term> terms = dataStore.Engine.Terms.Values.Where(t => languageIds.Contains(t.Language.JC));

                    // Both branches return the same deferred sequence. Count() enumerates the
                    // filter once here, and it is enumerated again when the result is written.
                    if (terms.Count() > 0)
                        OR = StatusCode(200, terms);
                    else
                        OR = StatusCode(200, terms);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Returns one object holding all languages sorted by Name, plus the engine's pivot and
        /// working languages, each picked out of that list by matching JC.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("languagesInfo")]
        public ObjectResult GetLanguagesInfo(string sessionId)
        {
            ObjectResult OR = null;
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
                {
                    var languages = dataStore.Engine.Languages.Values.ToList();
                    // FirstOrDefault yields null for PivotLanguage or WorkingLanguage when no
                    // listed language has that JC. All three members are deferred queries that
                    // read dataStore.Engine when they are enumerated.
                    if (languages != null)
                        OR = StatusCode(200, new { AllLanguages = languages.OrderBy(l => l.Name), PivotLanguage = languages.Where(l => l.JC == dataStore.Engine.PivotLanguage.JC).FirstOrDefault(), 
                        WorkingLanguage = languages.Where(l => l.JC == dataStore.Engine.WorkingLanguage.JC).FirstOrDefault() });
                    else
                        OR = StatusCode(200, new { AllLanguages = languages });
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Maps each language's NameFormat to its TwoLetterISORegion, returned as a JSON object.
        /// </summary>
        [HttpGet]
        [Route("getlanguagesTwoLetters")]
        public ObjectResult GetlanguagesTwoLetters(string sessionId)
        {
            ObjectResult OR = null;
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
                {
                    var languages = dataStore.Engine.Languages.Values.ToList();
                    Dictionary<string, string> hash = new Dictionary<string, string>();
                    if (languages != null)
                    {
                        foreach(Language lan in languages)
                        {
                            // Names are dictionary keys and must be unique. When two languages
                            // share a NameFormat, the first one met in the engine's order keeps
                            // its region and later ones are skipped. For example, two languages
                            // named English with regions GB and US keep only the pair from
                            // whichever comes first.
                            if(!hash.ContainsKey(lan.NameFormat))
                                hash.Add(lan.NameFormat, lan.TwoLetterISORegion);
                        }

                        OR = StatusCode(200, hash);
                    }
                    else     
                        OR = StatusCode(200, hash);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        #region Translations

        /// <summary>
        /// Builds a dictionary from every engine term's normalized name to the normalized name of
        /// its translation in the given language, so a name can be looked up directly.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("translation")]
        public ObjectResult GetTranslation(string sessionId, string languageJC)
        {
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            ObjectResult OR;

            try
            {
                // The JC arrives as a string, and the literal text "undefinded" is rejected before
                // parsing. This action's 400 always uses the default resource text, not
                // errorMessage.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), languageJC) && languageJC != "undefinded")
                {
                    // Int32.Parse throws on text that is not a whole number; the catch then
                    // returns 500, not 400. The language found may be null and is passed to
                    // GetTranslationTerm as is.
                    Language language = dataStore.Engine.LanguageFromJC(Int32.Parse(languageJC));
                    Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

                    Term term = null;
                    // Terms without a translation are left out. When several source terms share a
                    // normalized name, only the first one met sets the entry.
                    foreach (Term t in dataStore.Engine.Terms.Values)
                    {
                        term = t.GetTranslationTerm(language);
                        if (term != null)
                            if (!keyValuePairs.ContainsKey(t.NormalizedNameFormat))
                                keyValuePairs.Add(t.NormalizedNameFormat, term.NormalizedNameFormat);
                    }

                    OR = StatusCode(200, new { termTranslations = keyValuePairs });
                }
                else
                    OR = StatusCode(400, Resource.ErrorBadParameters);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Flattens a relationship hierarchy into rows. Each row holds id, name, scope notes,
        /// region, the parent's InternalCode as parentId, and termId. termId is 0 for a term's own
        /// row and holds the source term's InternalCode for a translation row. Only pivot-language
        /// terms linked to the relationship type are walked; their translations in every engine
        /// language are added beside them.
        /// </summary>
        [DebugAttribute]
        [HttpGet]
        [Route("getAllTermTranslationsByRSHP")]
        public ObjectResult GetAllTermTranslationsByRSHP(string sessionId, int rshpTypeId)
        {
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            ObjectResult OR = null;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
                {
                    // A rshpTypeId of 0 selects the engine's generalization/specialization
                    // semantics; any other value is looked up by code. An unknown code gives a
                    // null item, which skips the walk and returns an empty set.
                    SemanticItem selectedSemanticItem = rshpTypeId == 0 ? dataStore.Engine.Semantics_GeneralizationSpecialization : dataStore.Engine.SemanticItemFromCode(rshpTypeId);
                    // Rows are anonymous objects whose Equals compares all property values, so
                    // adding an identical row twice keeps one copy. The data.Any checks below go
                    // further and treat rows as equal when id, parentId and region match.
                    HashSet<dynamic> data = new HashSet<dynamic>();
                    HashSet<Term> terms = new HashSet<Term>();
                    List<Language> langs = dataStore.Engine.Languages.Values.ToList();

                    if (selectedSemanticItem != null)
                    {
                        // Because only pivot-language terms are walked, translated terms enter
                        // only through GetTranslationTerm, never as walked terms themselves.
                        terms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(selectedSemanticItem).Where(t => t.Language.JC == dataStore.Engine.PivotLanguage.JC).ToHashSet();
                        
                        foreach (var term in terms)
                        {
                            var descendants = dataStore.Engine.SCM_GetDescendantsForTermAndRelationship_Type(term, selectedSemanticItem);

                            // Root rows use parentId 0. Their translation rows also keep parentId
                            // 0 and set termId to the root's InternalCode. For example, a root
                            // with code 12 and a translation with code 40 give rows (0,0,12) and
                            // (0,12,40) as (parentId, termId, id).
                            if (term.IsRoot(selectedSemanticItem))
                            {  
                                data.Add(new { parentId = 0, termId = 0, id = term.InternalCode, name = term.NormalizedNameFormat, scopNote = term.ScopeNote, ScopeNoteB = term.ScopeNoteB, TwoLetterISORegion = term.Language.TwoLetterISORegion });

                                if (langs?.Count > 0)
                                {
                                    Term newTerm = null;

                                    foreach (Language lang in langs)
                                    {
                                        newTerm = term.GetTranslationTerm(lang);
                                        if (newTerm != null)
                                        {
                                            // Translations in Deleted state are dropped; the
                                            // source term itself is not checked for state.
                                            if (newTerm.State != Cake.Engine.Enums.CAKEElementState.Deleted && term != null)
                                            {
                                                data.Add(new { parentId = 0, termId = term.InternalCode, id = newTerm.InternalCode, name = newTerm.NormalizedNameFormat, scopNote = newTerm.ScopeNote, ScopeNoteB = newTerm.ScopeNoteB, TwoLetterISORegion = newTerm.Language.TwoLetterISORegion });
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-root gets its own row here only when it has no
                                // descendants, and it is placed under the last entry of its
                                // ascendant list. A term with descendants appears as a row only
                                // when it shows up in another term's descendant list below.
                                var ascendants = dataStore.Engine.SCM_GetAscendantsForTermAndRelationshipType(term, selectedSemanticItem);

                                var parent = ascendants?.LastOrDefault();

                                // The row is skipped when one with the same id, parent and region
                                // already exists, as when the term was already added as a
                                // descendant of that parent.
                                if (!data.Any(r => r.id == term.InternalCode && r.parentId == parent.Term.InternalCode && string.Compare(r.TwoLetterISORegion, term.Language.TwoLetterISORegion) == 0) && descendants == null && parent != null)
                                {
                                    data.Add(new { parentId = parent.Term.InternalCode, termId = 0, id = term.InternalCode, name = term.NormalizedNameFormat, scopNote = term.ScopeNote, ScopeNoteB = term.ScopeNoteB, TwoLetterISORegion = term.Language.TwoLetterISORegion });

                                    if (langs?.Count > 0)
                                    {
                                        Term newTerm = null;

                                        foreach (Language lang in langs)
                                        {
                                            newTerm = term.GetTranslationTerm(lang);
                                            if (newTerm != null)
                                            {
                                                if (newTerm.State != Cake.Engine.Enums.CAKEElementState.Deleted && term != null)
                                                {
                                                    data.Add(new { parentId = parent.Term.InternalCode, termId = term.InternalCode, id = newTerm.InternalCode, name = newTerm.NormalizedNameFormat, scopNote = newTerm.ScopeNote, ScopeNoteB = newTerm.ScopeNoteB, TwoLetterISORegion = newTerm.Language.TwoLetterISORegion });
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Descendants are attached with parentId set to the current term and
                            // are visited in NormalizedName order.
                            if (descendants != null)
                            {
                                descendants = descendants.OrderBy(ke => ke.Term.NormalizedName).ToHashSet();

                                foreach (var ke in descendants)
                                {
                                    // A descendant already placed under this term in the same
                                    // region is not added again, so a term reached from several
                                    // walks appears once per parent. Null entries in the
                                    // descendant set are skipped.
                                    if (ke != null && !data.Any(r => r.id == ke.Term.InternalCode && r.parentId == term.InternalCode && string.Compare(r.TwoLetterISORegion, ke.Term.Language.TwoLetterISORegion) == 0))
                                    {
                                        data.Add(new { parentId = term.InternalCode, termId = 0, id = ke.Term.InternalCode, name = ke.Term.NormalizedNameFormat, scopNote = ke.Term.ScopeNote, ScopeNoteB = ke.Term.ScopeNoteB, TwoLetterISORegion = ke.Term.Language.TwoLetterISORegion });

                                        if (langs?.Count > 0)
                                        {
                                            Term newTerm = null;

                                            foreach (Language lang in langs)
                                            {
                                                newTerm = ke.Term.GetTranslationTerm(lang);
                                                if (newTerm != null)
                                                {
                                                    if (term != null && newTerm.State != Cake.Engine.Enums.CAKEElementState.Deleted)
                                                    {
                                                        // Here termId is ke.Term.InternalCode, the same value
                                                        // the descendant's own row above uses for its id.
                                                        data.Add(new { parentId = term.InternalCode, termId = ke.Term.InternalCode, id = newTerm.InternalCode, name = newTerm.NormalizedNameFormat, scopNote = newTerm.ScopeNote, ScopeNoteB = newTerm.ScopeNoteB, TwoLetterISORegion = newTerm.Language.TwoLetterISORegion });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // The set is returned unordered as JSON, and the tree shape is carried only by
                    // parentId, termId and id.
                    OR = StatusCode(200, data);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Returns the non-deleted translations of one term across all engine languages. An unknown
        /// term id, or an engine with no languages, gives 200 with an empty list.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("termTranslations")]
        public ObjectResult GetTermTranslations(string sessionId, int id)
        {
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            ObjectResult OR = null;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), id))
                {
                    // TryGetValue leaves term null when the id is not a key of Terms, and the
                    // check below turns that into the empty-list result.
                    dataStore.Engine.Terms.TryGetValue(id, out Term term);
                    List<Language> languages = dataStore.Engine.Languages.Values.ToList();
               
                    if (term != null && languages?.Count > 0)
                    {
                        List<Term> terms = new List<Term>();
                        Term t = null;

                        // There is one lookup per language, so the list holds at most one term per
                        // language, in the order of the engine's language collection.
                        foreach (Language lan in languages)
                        {
                            t = term.GetTranslationTerm(lan);
                            if (t != null && t.State != Cake.Engine.Enums.CAKEElementState.Deleted)
                            {
                                terms.Add(t);
                            }
                        }

                        OR = StatusCode(200, terms);
                    }
                    else
                        OR = StatusCode(200, new List<Term>());
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Stores the languages chosen for translation in the data store's Vocabulary, where
        /// GetActiveLanguages reads them back.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("setActiveLanguages")]
        public ObjectResult SetAtiveLanguages(string sessionId, List<string> languagesJC)
        {
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            ObjectResult OR;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), languagesJC))
                {
                    List<Language> langs = new List<Language>();
                    Language language = null;

                    // Each entry must parse as an integer JC. One bad entry throws and aborts the
                    // whole call with 500 before anything is handed to the vocabulary. Unknown JCs
                    // and the pivot language are left out.
                    foreach (var lang in languagesJC)
                    {
                        language = dataStore.Engine.LanguageFromJC(Int32.Parse(lang));
                        if (language != null && language.JC != dataStore.Engine.PivotLanguage.JC)
                        {
                            langs.Add(language);
                        }
                    }
                    // The filtered list goes to the vocabulary, but the response echoes the
                    // request as sent. For example, ["3","7"] with 3 as pivot passes on only
                    // language 7 yet returns both strings.
                    dataStore.Vocabulary.SetLanguagesForTranslations(langs);
                    OR = StatusCode(200, languagesJC);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Returns whatever the vocabulary reports from GetLanguagesForTranslations.
        /// SetAtiveLanguages feeds that list, and a list it sets never holds the pivot language.
        /// </summary>
        [DoneAll]
        [HttpGet]
        [Route("getActiveLanguages")]
        public ObjectResult GetActiveLanguages(string sessionId)
        {
            ObjectResult OR = null;
            DataStore dataStore = null;
            string errorMessage = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
                {
                    List<Language> languages = dataStore.Vocabulary.GetLanguagesForTranslations();

                    OR = StatusCode(200, languages);
                }
                else
                    OR = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        #endregion
        #endregion

        #region Post Data

        /// <summary>
        /// Deletes a language once the Languages manager approves it. When the language has
        /// children, each child is first made its own generic language.
        /// </summary>
        [DebugAttribute]
        [HttpPost]
        [Route("removeLanguageById")]
        public ObjectResult RemoveLanguageById(string sessionId, string languageId)
        {
            DataStore dataStore = null;
            string errorMessage = "";

            ObjectResult OR;

            try
            {
                // A non-numeric id leaves numLanguageId at 0, and the parameter check then
                // receives that 0.
                int.TryParse(languageId, out int numLanguageId);

                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(LanguageController), numLanguageId))
                {
                    // This 500 is the default reply and is replaced only on the success path.
                    // Every refusal below, including a failed validation, ends with this message.
                    OR = StatusCode(500, "The selected language could not be deleted!");

                    Language language = dataStore.Engine.LanguageFromCode(numLanguageId);

                    List<Affix> conflictingAffixes = null;
                    List<Artifact> conflictingArtifacts = null;
                    List<Pattern> conflictingPatterns = null;
                    List<Term> conflictingTerms = null;
                    List<Qualification> conflictingQualifications = null;
                    bool isGeneric = false;

                    // The conflict lists returned through out are not used here; only the boolean
                    // decides whether deletion goes on.
                    bool deleted = dataStore.Languages.ValidateDeleting(language, out conflictingAffixes, out conflictingArtifacts, out conflictingPatterns, out conflictingTerms, 
                        out conflictingQualifications);

                    if (deleted)
                    {
                        // At this point deleted is true and isGeneric false, so this reduces to
                        // !language.IsChild: a language counts as generic when it is not a child.
                        isGeneric = deleted && !isGeneric && !language.IsChild;

                        // A parent with no children is not deleted. For a generic parent, every
                        // child becomes its own generic language.
                        if (language.IsParent)
                        {
                            List<Language> children = dataStore.Languages.GetChildren(language);

                            if (children?.Count > 0)
                            {
                                // For a parent that is also a child, deletion is refused if any of
                                // its children is also a child of its own generic language. For
                                // example, if child C is listed under both the language and its
                                // generic language, deleted becomes false and the default 500
                                // stands.
                                if (!isGeneric)
                                {
                                    List<Language> genericLanguageChildren = dataStore.Languages.GetChildren(language.GenericLanguage_Simple);

                                    foreach (var l in children)
                                    {
                                        if (genericLanguageChildren.Contains(l))
                                            deleted = false;
                                    }

                                    if (deleted)
                                    {
                                        foreach (var l in children)
                                        {
                                            l.GenericLanguage_Simple = l;
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var l in children)
                                    {
                                        l.GenericLanguage_Simple = l;
                                    }
                                }
                            }
                            else
                                deleted = false;
                        }

                        // Order matters: the manager removes the language first. Then the action
                        // is logged with the session's user name and the local time in MM/dd/yyyy
                        // HH:mm:ss form, and finally Save is called on the language.
                        if (deleted)
                        {
                            // deleted is reassigned from DeleteLanguage; when it fails, the
                            // default 500 above is returned without logging or saving.
                            deleted = dataStore.Languages.DeleteLanguage(language);

                            if (!deleted)
                                return OR;

                            // The session is fetched again here only to get the user name for the
                            // log line.
                            SessionManager.GetSession<ServiceSession>(sessionId, out ServiceSession session);

                            CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has deleted the language '" + language.NameFormat + "'.");
                            
                            language.Save(true, null);

                            OR = StatusCode(200, true);
                        }
                    }
                }
                else
                    OR = StatusCode(400, Resource.ErrorBadParameters);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        /// <summary>
        /// Renames a language by setting WordLanguage. Unlike the other actions, it takes
        /// everything, including the session id, from a JSON body holding sessionId and a language
        /// object with id and name.
        /// </summary>
        [DebugAttribute]
        [HttpPost]
        [Route("editLanguageById")]
        public ObjectResult EditLanguageById()
        {
            DataStore dataStore = null;
            string errorMessage = "";

            ObjectResult OR;

            try
            {
                string body;

                // The whole body is read synchronously into a string before parsing.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }

                // The body is parsed as a dynamic JSON tree. A body without a language object
                // makes the member access below throw, which ends in the 500 branch.
                dynamic data = JsonConvert.DeserializeObject(body);

                string sessionId = data.sessionId;
                string id = data.language.id;
                string newLang = data.language.name;

                // A missing or non-numeric id gives 0 here, and the check receives that 0.
                int.TryParse(id, out int languageId);

                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), languageId))
                {
                    // An unknown code gives the 500 message below rather than 400.
                    Language language = dataStore.Engine.LanguageFromCode(languageId);

                    if (language != null)
                    {
                        SessionManager.GetSession<ServiceSession>(sessionId, out ServiceSession session);

                        // The log line is written before the change and records both the old
                        // NameFormat and the new name.
                        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + session.UserName + "' has change the language name'" + language.NameFormat + "' by '" + newLang + "'.");

                        // The new name is stored in WordLanguage and persisted with Save before
                        // the updated language is returned with 200.
                        language.WordLanguage = newLang;
                        language.Save(true, null);
                        OR = StatusCode(200, language);
                    }
                    else
                        OR = StatusCode(500, "The selected language name could not be changed!");
                }
                else
                    OR = StatusCode(400, Resource.ErrorBadParameters);
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);

                OR = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return OR;
        }

        #endregion
    }
}
