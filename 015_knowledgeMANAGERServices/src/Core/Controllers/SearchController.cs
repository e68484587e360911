/*
 * Runs one combined search over a session's knowledge store and returns five result lists: terms,
 * clusters, tags, relationships and languages. A POST request carries a session id, the caller's
 * language codes and a SearchOptions body whose flags turn each section on or off and tune the
 * term filters. The session check must pass first, because every section reads from the DataStore
 * it supplies. Term results are built as one deferred LINQ chain, which is only evaluated when the
 * response is assembled. Bad input yields 400 and any exception yields a logged 500.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Properties;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.Controllers
{
    public class SearchController : Controller
    {
        #region SearchAll
        /// <summary>
        /// The userLanguageIds are language codes used only by the two non-mapped term filters. The
        /// searchOptions body selects which sections run and how terms are narrowed.
        /// </summary>
        [Debug]
        [HttpPost]
        [Route("searchAll")]
        [Display(Description = "SearchSearchAllDescription")]
        public ObjectResult SearchAll(string sessionId, int[] userLanguageIds, [FromBody] SearchOptions searchOptions)
        {
            var result = default(ObjectResult);
            var dataStore = default(DataStore);
            var errorMessage = string.Empty;
            try
            {
                // The dataStore and errorMessage are passed by ref and read afterwards. The branch
                // depends on the check having supplied the store, and errorMessage feeds the 400
                // reply below.
                if (searchOptions != null && SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
                {
                    var terms = default(IEnumerable<Term>);
                    #region Terms
                    if (searchOptions.isTermEnabled)
                    {
                        // A set, so repeated codes in userLanguageIds add each language once.
                        // Codes that resolve to no language are dropped.
                        var userLanguages = new HashSet<Language>();
                        foreach (var id in userLanguageIds)
                        {
                            var language = dataStore.Engine.LanguageFromCode(id);
                            if (language != null)
                                userLanguages.Add(language);
                        }
                        // A positive id asks for that one term and ignores the text search. If the
                        // code matches no term, terms stays null, every later ?. step keeps it
                        // null, and the term list goes out empty.
                        if (searchOptions.id > 0)
                        {
                            var term = dataStore.Engine.TermFromCode(searchOptions.id);
                            if (term != null)
                                terms = new List<Term> { term };
                        }
                        else
                        {
                            // When the vocabulary search returns null, the fallback is every term
                            // in the engine, so later filters run over the whole store.
                            terms = dataStore.Vocabulary.SearchTerms(searchOptions.text) ?? dataStore.Engine.Terms.Values.ToList();
                        }

                        IEnumerable<Term> termsForThisRshpType = null;
                        // NEGATIVE, STOP and UNCLASSIFIED keep terms whose tag format equals the
                        // engine type's string, ignoring case. ANY or an unknown key leaves the
                        // terms untouched.
                        switch (searchOptions?.termType.Key)
                        {
                            case "NEGATIVE":
                                terms = terms?.Where(term => string.Compare(term.TermTagDescriptionFormat, dataStore.Engine.Semantics_NegationType.ToString(), true) == 0);
                                break;
                            case "STOP":
                                terms = terms?.Where(term => string.Compare(term.TermTagDescriptionFormat, dataStore.Engine.StopWordType.ToString(), true) == 0);
                                break;
                            case "UNCLASSIFIED":
                                terms = terms?.Where(term => string.Compare(term.TermTagDescriptionFormat, dataStore.Engine.Unclassified_NounType.ToString(), true) == 0);
                                break;
                            case "METADATA":
                                termsForThisRshpType = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(dataStore.Engine.Semantics_Acc_MetadataCatalog);
                                // If the relationship type has no terms (null or empty), no filter
                                // is applied, so METADATA and INSTANCE then behave like ANY.
                                if (termsForThisRshpType?.Count() > 0)
                                    terms = terms?.Where(term => termsForThisRshpType.Contains(term))?.ToList();
                                break;
                            case "INSTANCE":
                                termsForThisRshpType = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(dataStore.Engine.Semantics_Acc_MetadataInstances);
                                if (termsForThisRshpType?.Count() > 0)
                                    terms = terms?.Where(term => termsForThisRshpType.Contains(term))?.ToList();
                                break;
                            case "ANY":
                            default:
                                break;
                        }
                        // Matches are searched in all engine terms, not in the set filtered so
                        // far, so they bypass the type filter above. IndexOf here is
                        // case-sensitive. The language, synonym, source and exact-match filters
                        // below still apply to them.
                        if (searchOptions.isCodeEnabled && searchOptions.text != null)
                        {
                            var extraTerms = dataStore.Engine.Terms.Values.Where(t =>
                                (t.Acc_Alias?.IndexOf(searchOptions?.text) >= 0) ||
                                (t.Acc_Key?.IndexOf(searchOptions?.text) >= 0) ||
                                (t.Acc_ShpCode?.IndexOf(searchOptions?.text) >= 0) ||
                                (t.ClassificationCode?.IndexOf(searchOptions?.text) >= 0));
                            terms = terms?.Concat(extraTerms);
                        }
                        // Same as the code search, but over the three note fields. Any overlap
                        // with earlier results is removed by Distinct at the end.
                        if (searchOptions.isNoteEnabled && searchOptions.text != null)
                        {
                            var extraTerms = dataStore.Engine.Terms.Values.Where(t =>
                                (t.HistoryNote?.IndexOf(searchOptions?.text) >= 0) ||
                                (t.ScopeNote?.IndexOf(searchOptions?.text) >= 0) ||
                                (t.ScopeNoteB?.IndexOf(searchOptions?.text) >= 0));
                            terms = terms?.Concat(extraTerms);
                        }
                        // Only one language rule applies, checked in this order. With translations
                        // on, a language code that is missing, non-numeric or negative leaves
                        // terms in every language.
                        if (searchOptions.isTranslationEnabled)
                        {
                            string languageId = searchOptions?.language?.jc?.ToString();
                            if (!string.IsNullOrWhiteSpace(languageId) && int.TryParse(languageId, out int jc) && jc >= 0)
                            {
                                terms = terms?.Where(term => term.Language.JC == jc);
                            }
                        }
                        else if (searchOptions.isNonMappedPivotEnabled)
                        {
                            // Keeps pivot-language terms that lack a translation in at least one
                            // user language. With no valid user languages, Any is false and
                            // nothing is kept.
                            terms = terms?.Where(term => term.Language.JC == dataStore.Engine.PivotLanguage.JC && userLanguages.Any(lang => term.GetTranslationTerm(lang) == null));
                        }
                        else if (searchOptions.isNonMappedNationalTermsEnabled)
                        {
                            // Keeps terms written in one of the user languages that have no pivot
                            // translation. This also returns nothing when userLanguages is empty.
                            terms = terms?.Where(term => userLanguages.Any(lang => term.Language.JC == lang.JC) && term.GetTranslationTerm(dataStore.Engine.PivotLanguage) == null);
                        }
                        else
                        {
                            // The default scope is pivot-language terms only.
                            terms = terms?.Where(term => term.Language.JC == dataStore.Engine.PivotLanguage.JC);
                        }
                        if (searchOptions.isSynonymEnabled)
                        {
                            // Synonyms are added after the language rule, so they are not limited
                            // by it. Synonyms already in the set are removed by Distinct.
                            var synonyms = dataStore?.Vocabulary?.IntelliSearchTerms(searchOptions?.text)?.Where(term => term.IsSynonym);
                            if (synonyms != null && synonyms.Count() > 0)
                            {
                                terms = terms?.Concat(synonyms);
                            }
                        }
                        else
                        {
                            terms = terms?.Where(term => !term.IsSynonym);
                        }
                        if (searchOptions.isSourceEnabled)
                        {
                            terms = terms?.Where(term => term.Sources?.IndexOf(searchOptions?.selectedSource) >= 0);
                        }
                        // An exact match applies only to text searches. It lowercases both sides
                        // and ignores non-spacing marks, so "Café" and "cafe" compare equal.
                        if (searchOptions.exactMatch && searchOptions.id <= 0)
                        {
                            terms = terms?.Where(term => string.Compare(term?.NormalizedName?.ToLower(), searchOptions?.text?.ToLower(), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.IgnoreNonSpace) == 0);
                        }
                        // Terms starting with the text get key 0 and all others 1, then each group
                        // is sorted by name. For example, with text "cat", "catalog" comes before
                        // "bobcat". Null text makes every key 0, so the order is purely
                        // alphabetical.
                        terms = terms?.Distinct()?.OrderBy(t => !(t.NormalizedNameFormat.ToLower().StartsWith(searchOptions.text != null ? searchOptions.text.ToLower() : string.Empty)) ? 1 : 0)?.ThenBy(x => x.NormalizedNameFormat);
                    }
                    #endregion Terms
                    #region Semantics
                    var semantics = default(IEnumerable<SemanticItem>);
                    // Cluster results are the Class-type items from the semantic search, sorted by
                    // display name.
                    if (searchOptions.isClusterEnabled && !string.IsNullOrWhiteSpace(searchOptions.text))
                    {
                        semantics = dataStore.Semantic.IntelliSearchSemantic(searchOptions.text)
                            ?.Where(semantic => semantic.Type == Cake.Engine.Enums.SemanticType.Class)
                            ?.OrderBy(semantic => semantic.NameFormat);
                    }
                    #endregion Semantics
                    #region Tags
                    var termtags = default(IEnumerable<Term_Tag>);
                    if (searchOptions.isTermTagEnabled && !string.IsNullOrWhiteSpace(searchOptions.text))
                    {
                        // The tag search runs only with non-blank text and is sorted by display
                        // name.
                        termtags = dataStore.TermTags.IntelliSearchSemantic(searchOptions.text).OrderBy(tag => tag.NameFormat);
                    }
                    #endregion Tags
                    #region Relationships
                    var relationships = default(IEnumerable<SemanticItem>);
                    // Relationships use the same semantic search as clusters but keep the
                    // Relationship type. When both sections are on, the search runs twice.
                    if (searchOptions.isRelationshipEnabled && !string.IsNullOrWhiteSpace(searchOptions.text))
                    {
                        relationships = dataStore.Semantic.IntelliSearchSemantic(searchOptions.text)
                            ?.Where(semantic => semantic.Type == Cake.Engine.Enums.SemanticType.Relationship)
                            ?.OrderBy(semantic => semantic.NameFormat);
                    }
                    #endregion Relationships
                    #region Languages
                    var languages = default(IEnumerable<Language>);
                    if (searchOptions.isLanguageEnabled && !string.IsNullOrWhiteSpace(searchOptions.text))
                    {
                        // Keeps root languages whose Name contains the text, case-sensitively.
                        // Languages without a name are skipped.
                        languages = dataStore.Languages.GetRootLanguages()
                            .Where(language => language.Name?.IndexOf(searchOptions.text) >= 0)
                            ?.OrderBy(lang => lang.NameFormat);
                    }
                    #endregion Languages
                    // The deferred term chain is evaluated here by ToList. A disabled or empty
                    // section sends a TreeInfo with a null list. The tag and language trees are
                    // built without the data store.
                    result = StatusCode(200,
                            new
                            {
                                term = new TreeInfo("term", "list", terms?.ToList<object>(), dataStore),
                                cluster = new TreeInfo("cluster", "list", semantics?.ToList<object>(), dataStore),
                                tag = new TreeInfo("tag", "list", termtags?.ToList<object>()),
                                relationship = new TreeInfo("relationship", "list", relationships?.ToList<object>(), dataStore),
                                language = new TreeInfo("language", "list", languages?.ToList<object>())
                            });
                }
                else
                {
                    // Covers a missing body or a failed session check. The check's own message is
                    // preferred, with the generic bad-parameters text as the fallback.
                    result = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown while the term chain is evaluated at 174, is
                // logged and returned as 500 with the exception message.
                GenericLog.GetInstance().WriteException(ex);
                result = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            return result;
        }
        #endregion SearchAll
    }
}
