/*
 * Converts a list of domain objects into an array of TreeNodeInfo descriptors, choosing how to
 * read each object from the entityType string ("term", "relationship", "cluster", "tag",
 * "language" or "baseline"). The constructor first drops null and deleted nodes, then fills each
 * array slot in parallel at the node's index, with at most four workers except for baselines. For
 * terms it builds an engine translation cache before the parallel pass and clears it after a
 * second, sequential pass that fills in the statement, attribute and organizational flags.
 * GetNumberOfChildren supplies the hasChildren and numberOfTerms values, and GetTermTranslations
 * supplies the translation lists.
 */
using Cake.Engine;
using Cake.Engine.Enums;
using Cake.Services.Core.Domain.Enums;
using Cake.Services.Core.Utils;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cake.DomainReuser.BLL;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class TreeInfo
    {
        /// <summary>
        /// Static, so one lock is shared by every TreeInfo instance; it serializes the
        /// GetTranslationTerm calls that concurrent Parallel.ForEach bodies make through
        /// GetTermTranslations.
        /// </summary>
        private static readonly Object mtx_database = new object();

        public String entityType;
        public String relType;
        /// <summary>
        /// Stays null when the input is null or nothing is left after the deleted-node filter;
        /// otherwise it has one slot per remaining node, and a slot stays null when its node is not
        /// of the type the branch expects.
        /// </summary>
        public TreeNodeInfo[] listNodes;

        // Obtain the translations of a term in every existing language
        private IEnumerable<Term> GetTermTranslations(DataStore dataStore, Term term) {

            // Returned empty when the term is null or the engine has no languages.
            List<Term> resul = new List<Term>();

            // Get all the existing languages
            IEnumerable<Cake.Engine.Language> languages = dataStore.Engine.Languages.Values;


            if (term != null && languages != null && languages.Count() > 0)
            {
                // Every engine language is tried, so the result can hold one entry per language at
                // most.
                foreach (Cake.Engine.Language m in languages)
                {
                    Term t;
                    lock (mtx_database)
                    {
                        t = term.GetTranslationTerm(m);
                    }

                    // A null result means the term has no translation in that language, and
                    // deleted translations are left out.
                    if (t != null && t.State != CAKEElementState.deleted)
                    {
                        resul.Add(t);
                    }
                }
            }
            return resul;
        }

        // Return the number of childrens from an entity type
        private int GetNumberOfChildren(DataStore dataStore, string entityType, int id, SemanticItem semantic = null) {


            // Stays 0 for any entity type not matched below, including "baseline".
            int resul = 0;
            if (String.Compare(entityType, "term") == 0) {

                Term root;
                // TryGetValue leaves root null for an unknown id, and the count then stays 0.
                dataStore.Engine.Terms.TryGetValue(id, out root);

                // With no semantic item the term branch also returns 0, so hasChildren is false
                // for every term.
                if (root != null && semantic != null)
                {
                    // Reference comparison against the engine's metadata-instances semantic item
                    // picks the counting rule.
                    if (semantic == dataStore.Engine.Semantics_Acc_MetadataInstances)
                    {
                        // Unlike the other branch, this count does not filter on deleted state; it
                        // removes the metadata and value terms taken from the root's container.
                        // IndexOf is a linear search in this list for each descendant.
                        List<Term> termsToExclude = dataStore.Vocabulary.Acc_GetMetadataAndValuesToCheckFromContainer(root).ToList();
                        // retrieve terms of graph relationship
                        resul = dataStore.Engine.SCM_GetDescendantsForTermAndRelationship_Type(root, semantic)?.Select(t => t.Term)?.Where(t => termsToExclude.IndexOf(t) < 0)?.Count() ?? 0;

                    } else {

                        // Counts descendants over the given relationship whose term is not
                        // deleted; a null descendant list gives 0.
                        resul = dataStore.Engine.SCM_GetDescendantsForTermAndRelationship_Type(root, semantic)?.Where(ke => ke.Term.State != CAKEElementState.deleted)?.Count() ?? 0;
                    }
                        

                }
                                             
            } else if (String.Compare(entityType, "relationship") == 0 || String.Compare(entityType, "cluster") == 0) {
                // Relationship and cluster ids both resolve through SemanticItemFromCode, and
                // their direct sorted semantic children are counted.
                resul = dataStore.Engine?.SemanticItemFromCode(id)?.SortedSemanticChildren?.Count() ?? 0;
            } else if (String.Compare(entityType, "tag") == 0) {
                resul = dataStore.Engine?.Term_TagFromCode(id)?.SortedTermTagChildren?.Count() ?? 0;
            } else if (String.Compare(entityType, "language") == 0) {
                resul = dataStore.Engine?.LanguageFromJC(id)?.SortedLanguageChildren?.Count() ?? 0; 
            }


            return resul;
        }

        /// <summary>
        /// Tag text matched case-sensitively against each meta's TagAsString.
        /// </summary>
        private const string STATEMENT = "Statement";
        private bool CheckIfHasStatements(Term term)
        {
            bool resul = false;

            // Only the first meta tagged "Statement" is looked at, even if the term carries
            // several.
            var metaStatement = term
                .GetMetasOfThisTerm()
                ?.Where(m => String.Compare(STATEMENT, m.TagAsString) == 0)
                ?.FirstOrDefault();

            // A meta without an Artifact counts as no statements.
            if (metaStatement != null && metaStatement.Artifact != null)
            {
                try
                {
                    // The meta value is a serialized dictionary; the result is true only when at
                    // least one entry has isVisible set. An empty dictionary or a null value gives
                    // false.
                    var metaAsQuestions = metaStatement.ValueAsString?.Deserialize<Dictionary<string, MetaAsQuestion>>();
                    if (metaAsQuestions?.Values?.Count > 0)
                    {
                        return metaAsQuestions.Values.Any(meta => meta.isVisible);
                    }

                    return false;
                }
                catch { }
            }
            return resul;
        }

        /// <summary>
        /// Same pattern as CheckIfHasStatements, but for the first meta tagged "AttributeForTerm",
        /// deserialized as MetaAsAttribute entries.
        /// </summary>
        private bool CheckIfHasAttributes(Term term)
        {
            bool resul = false;
            var metaAttribute = term
                .GetMetasOfThisTerm()
                ?.Where(m => String.Compare("AttributeForTerm", m.TagAsString) == 0)
                ?.FirstOrDefault();

            if (metaAttribute != null && metaAttribute.Artifact != null)
            {
                try
                {
                    var metaAsAttributes = metaAttribute.ValueAsString?.Deserialize<Dictionary<string, MetaAsAttribute>>();
                    if (metaAsAttributes?.Values?.Count > 0)
                    {
                        return metaAsAttributes.Values.Any(meta => meta.isVisible);
                    }

                    return false;
                }
                catch { }
            }
            return resul;
        }

        /// <summary>
        /// Decides whether a term belongs to the preloaded organizational set, matching either the
        /// term itself or its counterpart in the term's own language.
        /// </summary>
        private bool CheckIfBelongsToOrganizational(Term term, HashSet<Term> organizationalTerms, DataStore dataStore)
        {
            if (organizationalTerms == null || dataStore == null)
                return false;

            // If it is the pivot language, compare directly
            // Otherwise, compare with the translations of the organizational terms
            if (term.IsPivotLanguage())
            {
                // A pivot-language term is matched directly by set membership.
                return organizationalTerms.Contains(term);
            }
            else
            {
                // This is not the pivot language, check through translations
                foreach (Term organizationalTerm in organizationalTerms)
                {
                    try
                    {
                        Term pivotTranslation = organizationalTerm.GetTranslationTerm(term.Language);
                        if (pivotTranslation != null && pivotTranslation.InternalCode == term.InternalCode)
                        {
                            return true;
                        }
                    }
                    catch { }
                }
            }

            return false;
        }

        public TreeInfo(string entityType, string relType, IEnumerable<Object> listNodes, DataStore dataStore = null)
        {
            this.entityType = entityType;
            this.relType = relType;

            //Exclude/Not include deleted elements
            listNodes = listNodes?.Where((dynamic node) => node != null && Utils.Utils.IsPropertyExist(node, "State")
                                                 ? node?.State != CAKEElementState.deleted
                                                 : true)?.ToList();
            
            if (listNodes != null && listNodes.Count() > 0) {
                this.listNodes = new TreeNodeInfo[listNodes.Count()];


                // Caps each parallel pass below at four concurrent workers; the baseline pass does
                // not use these options.
                var options = new ParallelOptions
                {
                    MaxDegreeOfParallelism = 4
                };

                if (String.Compare(entityType, "term") == 0)
                {
                    // The relType name resolves the semantic item used to count each term's
                    // descendants.
                    var semanticRelationshipType = dataStore.Engine.SemanticItemFromName(relType);

                    // Built for all languages before the translation lookups in both term passes
                    // and cleared at the end of the branch.
                    dataStore.Engine.CreateTranslationCacheWithThisLanguages(dataStore.Engine.Languages.Values.ToList());

                    // Pre-load organizational terms for efficiency
                    HashSet<Term> organizationalTerms = new HashSet<Term>();
                    // The organizational set is loaded once for all nodes. Any failure, or a
                    // missing "organizational" semantic item, leaves it empty, so
                    // belongsToOrganizational is false for every node.
                    if (dataStore != null)
                    {
                        try
                        {
                            SemanticItem organizationalSemantic = dataStore.Engine.SemanticItemFromName("organizational");
                            if (organizationalSemantic != null)
                            {
                                var terms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(organizationalSemantic);
                                organizationalTerms = terms != null ? new HashSet<Term>(terms) : new HashSet<Term>();
                            }
                        }
                        catch { }
                    }

                    // Each iteration writes only its own index, so the array needs no locking; the
                    // engine lookups inside still go through mtx_database in GetTermTranslations.
                    Parallel.ForEach(listNodes, options, (node, state, index) =>
                    {
                        Term term = node as Term;
                        if (term != null) {

                            string source = null;
                            string sourceURL = null;
                            // Sources may be JSON carrying source and sourceURL fields; for
                            // example, a JSON object with source "A" and sourceURL "B" yields
                            // those two values, while plain text such as "Manual" becomes source
                            // and leaves sourceURL null.
                            if (!String.IsNullOrEmpty(term?.Sources) && term.Sources.TryParseAsJson(out dynamic sourceObject))
                            {
                                source = sourceObject?.source;
                                sourceURL = sourceObject?.sourceURL;
                            }
                            else
                            {
                                source = term?.Sources;
                            }

                            // Translations come from the pivot-language form of the term, so a
                            // term and its translations report the same set. The three flags start
                            // false and are set in the sequential pass below.
                            this.listNodes[index] = new TreeNodeInfo
                            {
                                id = term.InternalCode,
                                name = term.NormalizedName,
                                nameFormat = term.NormalizedNameFormat,
                                description = term.ScopeNote,
                                descriptionB = term.ScopeNoteB,
                                termtag = term.TermTagDescriptionFormat,
                                hasChildren = GetNumberOfChildren(dataStore, entityType, term.InternalCode, semanticRelationshipType) > 0,
                                translations = GetTermTranslations(dataStore, term.IsPivotLanguage() ? term : term.TranslationInPivot),
                                isSynonym = term.IsSynonym,
                                language = term.Language.WordLanguage,
                                languageId = term.Language.JC,
                                historyNote = term.HistoryNote,
                                twoLetterISORegion = term.Language.TwoLetterISORegionName(),
                                source = source,
                                sourceURL = sourceURL,
                                status = term.Status,
                                hasStatements = false,
                                hasAttributes = false,
                                belongsToOrganizational = false
                            };
                        }
                    });

                    // A sequential second pass that looks each term up again by id in the engine's
                    // Terms collection, three times per node; null slots are skipped.
                    for (int i = 0; i < this.listNodes.Length; i++)
                    {
                        TreeNodeInfo nodeInfo = this.listNodes[i];
                        if (nodeInfo != null)
                        {
                            nodeInfo.hasStatements = CheckIfHasStatements(dataStore.Engine.Terms[nodeInfo.id]);
                            nodeInfo.hasAttributes = CheckIfHasAttributes(dataStore.Engine.Terms[nodeInfo.id]);
                            nodeInfo.belongsToOrganizational = CheckIfBelongsToOrganizational(dataStore.Engine.Terms[nodeInfo.id], organizationalTerms, dataStore);
                        }
                    }

                    // Frees the cache built before the parallel pass, once both term passes are
                    // done.
                    dataStore.Engine.ClearTranslationCache();

                }
                else if (String.Compare(entityType, "relationship") == 0 || String.Compare(entityType, "cluster") == 0)
                {
                    // No semantic item is passed here, so children are counted as the item's
                    // SortedSemanticChildren, and status is read from the State property by name.
                    Parallel.ForEach(listNodes, options, (node, state, index) =>
                    {
                        SemanticItem semFromGraph = node as SemanticItem;
                        if (semFromGraph != null) {
                            this.listNodes[index] = new TreeNodeInfo
                            {
                                id = semFromGraph.InternalCode,
                                name = semFromGraph.NormalizedName,
                                nameFormat = semFromGraph.NormalizedNameFormat,
                                description = semFromGraph.ScopeNote,
                                descriptionB = semFromGraph.ScopeNoteB,
                                hasChildren = GetNumberOfChildren(dataStore, entityType, semFromGraph.InternalCode) > 0,
                                translations = GetTermTranslations(dataStore, semFromGraph),
                                isSynonym = semFromGraph.IsSynonym,
                                twoLetterISORegion = semFromGraph.Language.TwoLetterISORegionName(),
                                source = semFromGraph.Sources,
                                sourceURL = null,
                                status = Utils.Utils.GetPropAsEnum<CAKEElementState>(semFromGraph, "State")
                            };
                        }
                    });
                }
                else if (String.Compare(entityType, "tag") == 0)
                {
                    // Name and nameFormat both take NameFormat. The child count is computed twice,
                    // once for hasChildren and once for numberOfTerms, and without a dataStore
                    // these become false and 0.
                    Parallel.ForEach(listNodes, options, (node, state, index) =>
                    {
                        Term_Tag term_tag = node as Term_Tag;
                        if (term_tag != null) {
                            this.listNodes[index] = new TreeNodeInfo
                            {                                
                                id = term_tag.InternalCode,
                                name = term_tag.NameFormat,
                                nameFormat = term_tag.NameFormat,
                                description = term_tag.Comments,
                                termtag = term_tag.DescriptionFormat,
                                hasChildren = dataStore != null ? GetNumberOfChildren(dataStore, entityType, term_tag.InternalCode) > 0 : false,
                                numberOfTerms = dataStore != null ? GetNumberOfChildren(dataStore, entityType, term_tag.InternalCode) : 0
                            };
                        }
                    });
                }
                else if (String.Compare(entityType, "language") == 0)
                {
                    // numberOfTerms is the count of the language's SortedLanguageChildren. As with
                    // tags, it is computed twice and becomes 0 without a dataStore.
                    Parallel.ForEach(listNodes, options, (node, state, index) =>
                    {
                        Language lang = node as Language;
                        if (lang != null) {
                            this.listNodes[index] = new TreeNodeInfo
                            {
                                id = lang.InternalCode,
                                languageId = lang.JC,
                                name = lang.WordLanguage,
                                nameFormat = lang.NameFormat,
                                description = lang.Comments,
                                hasChildren = dataStore != null ? GetNumberOfChildren(dataStore, entityType, lang.InternalCode) > 0 : false,
                                numberOfTerms = dataStore != null ? GetNumberOfChildren(dataStore, entityType, lang.InternalCode) : 0,
                                twoLetterISORegion = lang.TwoLetterISORegionName(),
                                twoLetterLanguage = lang.TwoLetterLanguage
                            };
                        }
                    });
                } else if (String.Compare(entityType, "baseline") == 0)
                {
                    // Runs with default parallelism, since no options are passed.
                    Parallel.ForEach(listNodes, (node, state, index) =>
                    {
                        Ontology_Baseline baseline = node as Ontology_Baseline;
                        if (baseline != null) {
                            if (dataStore != null)
                            {
                                GetNumberOfChildren(dataStore, entityType, baseline.InternalCode);
                            }


                            // An empty or null BaselineName falls back to the creation date's
                            // string form, and isSynonym carries IsMajor.
                            this.listNodes[index] = new TreeNodeInfo
                            {
                                id = baseline.InternalCode,
                                name = string.IsNullOrEmpty(baseline.BaselineName) ? baseline.CreationDate.ToString() : baseline.BaselineName,
                                nameFormat = string.IsNullOrEmpty(baseline.BaselineName) ? baseline.CreationDate.ToString() : baseline.BaselineName,
                                description = baseline.Comments,
                                isSynonym = baseline.IsMajor
                            };
                        }
                    });
                }
            }
        }



    }
}
