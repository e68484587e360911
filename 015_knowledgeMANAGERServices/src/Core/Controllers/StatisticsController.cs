/*
 * Serves statistics endpoints for an ontology engine reached through a session ID. The two older
 * endpoints check the session, then walk the engine's terms, semantics, languages and
 * relationships to build a general Stats object. They also build per-language Stats through
 * GetLanguageStats, passing it the filtered organizational terms, the generated question schema
 * and the totals already computed. GetAllLanguageUsers turns the user-to-languages map into a
 * language-to-users map sorted by name. The remaining endpoints resolve the session, parse
 * CalculationStrategyType values and pass the work to a new StatisticService for each request,
 * running calculations on a thread-pool task.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Engine.Enums;
using Cake.EngineManagement;
using Cake.Services.Core;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using knowledgeMANAGER.Services.Services;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Schema;
using SRL.Mappings.Statistics.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace knowledgeMANAGER.Services.Core.Controllers
{
    [Route("stats")]
    public class StatisticsController : Controller
    {
        /// <summary>
        /// Schema given to TryParseJson when reading a term's Sources; it declares string-typed
        /// source and sourceUrl properties, and only the source value is read afterwards.
        /// </summary>
        private const string schemaSourceJson = "{ 'source': {'type': 'string'}, 'sourceUrl': {'type': 'string'},}";

        /// <summary>
        /// Returns engine-wide statistics plus one Stats for the language whose JC equals
        /// languageId. It follows the same steps as GetAllLanguageStatistics, but only question
        /// totals are accumulated here, so GetLanguageStats receives whatever NumberOfFactsheets a
        /// new Stats starts with.
        /// </summary>
        [Debug]
        [HttpGet]
        [Route("getStatistics")]
        [Obsolete]
        public ObjectResult GetStatistics(string sessionId, string languageId)
        {
            // Both are filled by reference inside CheckRequestParameters; dataStore supplies the
            // engine that most of the counts below read from.
            DataStore dataStore = null;
            string SessionErrorMsg = string.Empty;

            ObjectResult rObj = null;
            try
            {
                // A false result gives 400 with the same bad-parameters text as an unparsable
                // languageId, so the two cases look identical to the caller.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref SessionErrorMsg, typeof(SessionController)))
                {
                    // Check if all have been right passed as parameters
                    if (int.TryParse(languageId, out int childLanguageId))
                    {
                        // The session supplies the user name and its own Engine; active languages
                        // are read from session.Engine, while every other count uses
                        // dataStore.Engine.
                        SessionManager.GetSession(sessionId, out BaseCakeSession session);

                        User sessionUser = session.Engine.UserFromLoginOrName(session.UserName);
                        // Only the count of this set is used later; the second argument is the
                        // negation of the static IsImola flag.
                        HashSet<Language> activeLanguages = session.Engine.GetLanguagesAvailableForUser(sessionUser, !CAKEEngine.IsImola);
                        List<Language> languages = dataStore.Engine.Languages.Values.ToList();
                        Language childLanguage = dataStore.Engine.LanguageFromJC(childLanguageId);
                        // Organizational terms are built as a lazy chain: every term the engine
                        // links to the semantic item named organizational, minus nulls, minus
                        // synonyms, and kept only if it appears in the term list of the language
                        // with JC 99. Each later Count or Select re-runs the whole chain.
                        SemanticItem semanticRelationship = dataStore.Engine.SemanticItemFromName("organizational");
                        IEnumerable<dynamic> organizationalTerms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(semanticRelationship)?.Where(term => term != null);
                        organizationalTerms = organizationalTerms?.Where(term => !term?.IsSynonym);
                        // List.Contains is a linear scan, so the filter on the next line compares
                        // each organizational term against this whole list every time the sequence
                        // is enumerated.
                        List<Term> pivotTerms = dataStore.Engine.LanguageFromJC(99).Terms();
                        organizationalTerms = organizationalTerms.Where(term => pivotTerms.Contains(term));

                        // Each figure is its own pass over the engine's collections. A term has
                        // one Status, so it adds to at most one of the in-review, verified and
                        // rejected counts, and terms with any other status add to none of them.
                        Stats generalStats = new Stats()
                        {
                            NumberOfTerms = dataStore.Engine.Terms.Count,
                            NumberOfOrganizationalTerms = organizationalTerms.Count(),
                            NumberOfSynonyms = dataStore.Engine.Terms.Where(term => term.Value.IsHead).Count(),
                            NumberOfClusters = dataStore.Engine.Semantics.Where(semantic => semantic.Value.Type == SemanticType.Cluster).Count(),
                            NumberOfTermsWithCluster = dataStore.Engine.Terms.Where(term => term.Value.Clusters.Count > 0).Count(),
                            NumberOfActiveLanguages = activeLanguages.Count,
                            NumberOfLanguages = dataStore.Engine.Languages.Count,
                            NumberOfRelationships = dataStore.Engine.TotalNumOfRSHPsInEngine(),
                            NumberOfTermsWithRelationships = dataStore.Engine.Terms.Where(term => term.Value.GetRSHPsWhereInvolved(null).Count > 0).Count(),
                            NumberOfPivotTemrs = dataStore.Engine.PivotLanguage.TermsCount,
                            NumberOfInReviewTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.inReview).Count(),
                            NumberOfVerifiedTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.Approved).Count(),
                            NumberOfRejectedTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.Rejected).Count()
                        };

                        // Counts terms per source. A term is counted only if Sources is non-empty,
                        // parses against schemaSourceJson and yields a non-empty source. For
                        // example, terms whose sources read A, A and B give {A: 2, B: 1}, and a
                        // term whose Sources fails to parse is skipped without an error.
                        foreach (Term term in dataStore.Engine.Terms.Values)
                        {
                            if (!string.IsNullOrEmpty(term?.Sources) && Utils.Utils.TryParseJson<object>(term.Sources, schemaSourceJson, out dynamic sourcesObj))
                            {
                                string termSource = sourcesObj?.source?.ToString();
                                if (!string.IsNullOrEmpty(termSource))
                                {
                                    // The first time a source is seen, its key is created at zero
                                    // so the increment below works the same for new and existing
                                    // keys.
                                    if (!generalStats.NumberOfTermBySource.ContainsKey(termSource))
                                    {
                                        generalStats.NumberOfTermBySource.Add(termSource, 0);
                                    }

                                    generalStats.NumberOfTermBySource[termSource] += 1;
                                }
                            }
                        }

                        // Internal codes go into a HashSet so the per-relationship membership
                        // checks below are constant-time; the int cast is applied to the dynamic
                        // InternalCode.
                        HashSet<int> organizationalTermIdsSet = new HashSet<int>(organizationalTerms.Select(term => (int)term.InternalCode));

                        Language pivotLanguage = dataStore.Engine.PivotLanguage;
                        foreach (var language in languages)
                        {
                            // For each language other than the pivot, the translation figure is
                            // the number of relationships in its content artifact that have at
                            // least one KE whose term is in the pivot language and in the
                            // organizational set. A relationship with two such KEs still counts
                            // once.
                            var languageContentArtifact = dataStore.Engine.GetOrCreateCreateLanguageContentArtifact(language);
                            if (languageContentArtifact != null && language != pivotLanguage)
                            {
                                int organizationalTermsTranslated = languageContentArtifact.RSHPs.Count(rshp => rshp.KEs.Any(ke => ke.Term.Language == pivotLanguage && organizationalTermIdsSet.Contains(ke.Term.InternalCode)));
                                generalStats.NumberOfTranslations[language] = organizationalTermsTranslated;
                            }
                        }
                        // Written after the loop, which skips the pivot; the pivot's entry is its
                        // whole term count rather than a relationship-based figure.
                        generalStats.NumberOfTranslations[dataStore.Engine.PivotLanguage] = dataStore.Engine.PivotLanguage.TermsCount;

                        // The schema is generated from the MetaAsQuestion type; it validates metas
                        // in the second pass below and is handed on to GetLanguageStats.
                        var schemaGenerator = new JsonSchemaGenerator();
                        var schema = schemaGenerator.Generate(typeof(MetaAsQuestion));
                        AttributesService attributesService = new AttributesService(new AttributesManager());

                        dataStore.Engine.PivotLanguage.Terms().ForEach(term =>
                        {
                            // Adds the visible statements of each pivot term to NumberOfQuestions;
                            // a null list adds zero.
                            List<MetaAsQuestion> statements = attributesService.GetStatements(dataStore.Engine, term);
                            generalStats.NumberOfQuestions += (statements != null) ? statements.Count(answer => answer.isVisible) : 0;
                        });
                        // The first pass over the pivot terms adds the visible statements. This
                        // second pass checks which metas parse against the question schema, but
                        // does not add them to the total, since they are already counted above.
                        dataStore.Engine.PivotLanguage.Terms().ForEach(term =>
                        {
                            // Terms with a null or empty meta sequence are skipped before any
                            // parsing is attempted.
                            IEnumerable<Meta> metas = term.GetMetasOfThisTerm(true);
                            if (metas != null && metas.Count() > 0)
                            {
                                int parsedMetaQuestions = metas.Where(meta =>
                                {
                                    // A meta with an empty value is rejected before the parse is
                                    // attempted.
                                    bool isValid = !string.IsNullOrEmpty(meta.ValueAsString);

                                    MetaAsQuestion metaAsQuestion = null;
                                    if (isValid)
                                    {
                                        try
                                        {
                                            // If TryParseJson throws, the compound assignment
                                            // never completes, so isValid keeps its earlier true
                                            // value and the meta is still counted by the Where.
                                            isValid &= Utils.Utils.TryParseJson<MetaAsQuestion>(meta.ValueAsString, schema, out metaAsQuestion);
                                        }
                                        catch (Exception ex)
                                        {
                                            GenericLog.GetInstance().WriteException(ex);
                                        }
                                    }
                                    return isValid;
                                }).Count();
                            }
                        });

                        // Number of questions for Translations are the same as in pivot
                        Stats languageStats = GetLanguageStats(childLanguage, dataStore, activeLanguages?.Count ?? 0, generalStats?.NumberOfQuestions ?? 0, generalStats?.NumberOfFactsheets ?? 0, schema, organizationalTerms);
                        // 200 with an anonymous object, serialized as two properties named after
                        // the generalStats and languageStats variables.
                        rObj = this.StatusCode((int)HttpStatusCode.OK, new
                        {
                            generalStats,
                            languageStats
                        });
                    }
                    else // Bad Parameter
                    {
                        // Reached when languageId is not an integer; an integer that matches no
                        // language is not rejected here and goes on to LanguageFromJC.
                        rObj = this.StatusCode((int)HttpStatusCode.BadRequest, Core.Properties.Resource.ErrorBadParameters);
                    }
                }
                else
                {
                    rObj = this.StatusCode((int)HttpStatusCode.BadRequest, Core.Properties.Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the engine calls above is logged, and its message is appended
                // to the text of the 500 response.
                GenericLog.GetInstance().WriteException(ex);
                rObj = this.StatusCode((int)HttpStatusCode.InternalServerError, $"{Core.Properties.Resource.ErrorOcurred}: {ex.Message}");
            }
            return rObj;
        }

        /// <summary>
        /// Turns the engine's user-to-languages map into a language-to-users map with each list
        /// ordered by Name. A user active in several languages appears in each of their lists, and
        /// a language with no users is absent. A null or empty map yields an empty dictionary with
        /// 200.
        /// </summary>
        [HttpGet]
        [Route("getAllLanguageUsers")]
        public ObjectResult GetAllLanguageUsers(string sessionId)
        {
            DataStore dataStore = null;
            string SessionErrorMsg = string.Empty;

            ObjectResult rObj = null;
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref SessionErrorMsg, typeof(SessionController)))
                {
                    SessionManager.GetSession(sessionId, out BaseCakeSession session);

                    // user to a HashSet of active languages
                    Dictionary<User, HashSet<Language>> user2ActiveLanguages = dataStore.Engine.GetAllUser2Languages();
                    // Language to list of users
                    Dictionary<Language, List<User>> language2Users = new Dictionary<Language, List<User>>();
                    // When the map is null, the null-conditional makes the comparison false, so
                    // the loop is skipped instead of throwing.
                    if (user2ActiveLanguages?.Count > 0)
                    {
                        foreach (var pair in user2ActiveLanguages)
                        {
                            foreach (var lang in pair.Value)
                            {
                                // A language gets its list when it is first met, so the Add below
                                // always has a target.
                                if (!language2Users.ContainsKey(lang))
                                {
                                    language2Users.Add(lang, new List<User>());
                                }
                                language2Users[lang].Add(pair.Key);
                            }
                        }
                    }
                    // Data need to be losen from UI and sorted
                    foreach (Language language in language2Users.Keys.ToList())
                    {
                        // Each language's list is replaced by a new list sorted by user Name; the
                        // key set is copied first so the loop walks a fixed snapshot.
                        language2Users[language] = language2Users[language].OrderBy(u => u.Name).ToList();
                    }

                    rObj = this.StatusCode((int)HttpStatusCode.OK, language2Users);
                }
                else
                {
                    rObj = this.StatusCode((int)HttpStatusCode.BadRequest, Core.Properties.Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                rObj = this.StatusCode((int)HttpStatusCode.InternalServerError, $"{Core.Properties.Resource.ErrorOcurred}: {ex.Message}");
            }
            return rObj;
        }

        /// <summary>
        /// Builds the same general statistics as GetStatistics, and also sums visible factsheet
        /// attributes. It then computes one Stats per language through GetLanguageStats and
        /// collects them in a set.
        /// </summary>
        [HttpGet]
        [Route("getAllLanguageStatistics")]
        [Obsolete]
        public ObjectResult GetAllLanguageStatistics(string sessionId)
        {
            DataStore dataStore = null;
            string SessionErrorMsg = string.Empty;

            ObjectResult rObj = null;
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref SessionErrorMsg, typeof(SessionController)))
                {
                    SessionManager.GetSession(sessionId, out BaseCakeSession session);

                    User sessionUser = session.Engine.UserFromLoginOrName(session.UserName);
                    HashSet<Language> activeLanguages = session.Engine.GetLanguagesAvailableForUser(sessionUser, !CAKEEngine.IsImola);
                    // Languages here come from session.Engine, while the counts use
                    // dataStore.Engine; this one list drives both the translation loop and the
                    // per-language loop below.
                    List<Language> languages = session.Engine.Languages.Values.ToList();
                    SemanticItem semanticRelationship = dataStore.Engine.SemanticItemFromName("organizational");
                    IEnumerable<dynamic> organizationalTerms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(semanticRelationship)?.Where(term => term != null);
                    organizationalTerms = organizationalTerms?.Where(term => !term?.IsSynonym);
                    List<Term> pivotTerms = dataStore.Engine.LanguageFromJC(99).Terms();
                    organizationalTerms = organizationalTerms.Where(term => pivotTerms.Contains(term));

                    // Same figures and filters as in GetStatistics; only the order of the
                    // initializers differs.
                    Stats generalStats = new Stats()
                    {
                        NumberOfTerms = dataStore.Engine.Terms.Count,
                        NumberOfSynonyms = dataStore.Engine.Terms.Where(term => term.Value.IsHead).Count(),
                        NumberOfOrganizationalTerms = organizationalTerms.Count(),
                        NumberOfClusters = dataStore.Engine.Semantics.Where(semantic => semantic.Value.Type == SemanticType.Cluster).Count(),
                        NumberOfTermsWithCluster = dataStore.Engine.Terms.Where(term => term.Value.Clusters.Count > 0).Count(),
                        NumberOfActiveLanguages = activeLanguages.Count,
                        NumberOfLanguages = dataStore.Engine.Languages.Count,
                        NumberOfRelationships = dataStore.Engine.TotalNumOfRSHPsInEngine(),
                        NumberOfTermsWithRelationships = dataStore.Engine.Terms.Where(term => term.Value.GetRSHPsWhereInvolved(null).Count > 0).Count(),
                        NumberOfPivotTemrs = dataStore.Engine.PivotLanguage.TermsCount,
                        NumberOfInReviewTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.inReview).Count(),
                        NumberOfVerifiedTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.Approved).Count(),
                        NumberOfRejectedTerms = dataStore.Engine.Terms.Values.Where(term => term.Status == TermStatus.Rejected).Count()
                    };

                    // Same per-source tally as in GetStatistics, over every term in the engine.
                    foreach (Term term in dataStore.Engine.Terms.Values)
                    {
                        if (!string.IsNullOrEmpty(term?.Sources) && Utils.Utils.TryParseJson<object>(term.Sources, schemaSourceJson, out dynamic sourcesObj))
                        {
                            string termSource = sourcesObj?.source?.ToString();
                            if (!string.IsNullOrEmpty(termSource))
                            {
                                if (!generalStats.NumberOfTermBySource.ContainsKey(termSource))
                                {
                                    generalStats.NumberOfTermBySource.Add(termSource, 0);
                                }

                                generalStats.NumberOfTermBySource[termSource] += 1;
                            }
                        }
                    }

                    HashSet<int> organizationalTermIdsSet = new HashSet<int>(organizationalTerms.Select(term => (int)term.InternalCode));

                    Language pivotLanguage = dataStore.Engine.PivotLanguage;
                    // Same relationship-based translation count as in GetStatistics, done once per
                    // language other than the pivot.
                    foreach (var language in languages)
                    {
                        var languageContentArtifact = dataStore.Engine.GetOrCreateCreateLanguageContentArtifact(language);
                        if (languageContentArtifact != null && language != pivotLanguage)
                        {
                            int organizationalTermsTranslated = languageContentArtifact.RSHPs.Count(rshp => rshp.KEs.Any(ke => ke.Term.Language == pivotLanguage && organizationalTermIdsSet.Contains(ke.Term.InternalCode)));
                            generalStats.NumberOfTranslations[language] = organizationalTermsTranslated;
                        }
                    }
                    generalStats.NumberOfTranslations[dataStore.Engine.PivotLanguage] = dataStore.Engine.PivotLanguage.TermsCount;

                    var schemaGenerator = new JsonSchemaGenerator();
                    var schema = schemaGenerator.Generate(typeof(MetaAsQuestion));
                    AttributesService attributesService = new AttributesService(new AttributesManager());

                    // A single pass over pivot terms sums visible statements as questions and
                    // visible attributes as factsheets; both totals are then copied into every
                    // per-language Stats.
                    dataStore.Engine.PivotLanguage.Terms().ForEach(term =>
                    {
                        List<MetaAsQuestion> statements = attributesService.GetStatements(dataStore.Engine, term);
                        generalStats.NumberOfQuestions += (statements != null) ? statements.Count(answer => answer.isVisible) : 0;

                        List<MetaAsAttribute> attributes = attributesService.GetAttributes(dataStore.Engine, term);
                        generalStats.NumberOfFactsheets += (attributes != null) ? attributes.Count(attr => attr.isVisible) : 0;
                    });

                    // Languages with no content artifact, or whose GetLanguageStats result is
                    // null, are left out of this set.
                    HashSet<Stats> languageStats = new HashSet<Stats>();
                    // With no languages, the response still carries generalStats alongside an
                    // empty languageStats set.
                    if (languages?.Count > 0)
                    {
                        // Process all languages!!
                        dataStore.Engine.CreateTranslationCacheWithThisLanguages(languages);

                        // The content artifact is fetched again for each language, and
                        // GetLanguageStats fetches it once more for the same language.
                        foreach (Language language in languages)
                        {
                            var languageContentArtifact = dataStore.Engine.GetOrCreateCreateLanguageContentArtifact(language);
                            if (languageContentArtifact != null)
                            {
                                Stats stats = GetLanguageStats(language, dataStore, activeLanguages.Count, generalStats?.NumberOfQuestions ?? 0, generalStats?.NumberOfFactsheets ?? 0, schema, organizationalTerms);
                                if (stats != null)
                                {
                                    languageStats.Add(stats);
                                }
                            }
                        }

                        // Runs only when the loop above finishes; an exception inside the loop
                        // jumps straight to the catch block.
                        dataStore.Engine.ClearTranslationCache();
                    }

                    rObj = this.StatusCode((int)HttpStatusCode.OK, new
                    {
                        generalStats,
                        languageStats
                    });
                }
                else
                {
                    rObj = this.StatusCode((int)HttpStatusCode.BadRequest, Core.Properties.Resource.ErrorBadParameters);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                rObj = this.StatusCode((int)HttpStatusCode.InternalServerError, $"{Core.Properties.Resource.ErrorOcurred}: {ex.Message}");
            }
            return rObj;
        }

        /// <summary>
        /// Returns every CalculationStrategyType member as a name-to-integer map, for example {"X":
        /// 0, "Y": 1} for members X and Y, once the session ID is present and resolves.
        /// </summary>
        [HttpGet("getCalculationStrategyTypes")]
        public IActionResult GetCalculationStrategyTypes(string sessionId)
        {
            var statisticsService = new StatisticService(new StatisticsManager());
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");
            // An empty ID and an unknown ID both give 400, with different messages, before any
            // enum work is done.
            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");

            Dictionary<string, int> calculationStrategyTypes = Enum.GetValues(typeof(CalculationStrategyType))
                .Cast<CalculationStrategyType>()
                .ToDictionary(x => x.ToString(), x => (int)x);

            statisticsService = null;
            return Ok(calculationStrategyTypes);
        }

        /// <summary>
        /// Returns the service's statistic elements for the session's engine; a null result from
        /// the service is passed to Ok as null.
        /// </summary>
        [HttpGet("all")]
        public IActionResult GetStatistics(string sessionId)
        {
            var statisticsService = new StatisticService(new StatisticsManager());
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");
            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");

            List<StatisticElementDto> statisticElements = statisticsService.GetStatisticElements(session.Engine)?.ToList();

            statisticsService = null;
            return Ok(statisticElements);
        }

        /// <summary>
        /// Same as the all endpoint, but the service is asked for the elements of one strategy
        /// type.
        /// </summary>
        [HttpGet("get")]
        public IActionResult Get(string sessionId, int calculationStrategyType)
        {
            var statisticsService = new StatisticService(new StatisticsManager());
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");
            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");
            // Enum.TryParse accepts any numeric string, so any integer passes, including one with
            // no named member; for example, 42 becomes (CalculationStrategyType)42.
            if (!Enum.TryParse(calculationStrategyType.ToString(), out CalculationStrategyType strategyType))
                return BadRequest("Invalid CalculationStrategyType provided.");

            List<StatisticElementDto> statisticElements = statisticsService.GetStatisticElements(session.Engine, strategyType)?.ToList();

            statisticsService = null;
            return Ok(statisticElements);
        }

        /// <summary>
        /// Runs the service's full calculation on a thread-pool thread and awaits it. A false
        /// result gives 500 and a true result gives 200 with the body true.
        /// </summary>
        [HttpGet("calculate/allOntologyStats")]
        public async Task<IActionResult> CalculateAllOntologyStats(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");

            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");

            var integrityService = new StatisticService(new StatisticsManager());
            try
            {
                // Task.Run moves the synchronous service call off the request thread;
                // session.Engine is captured by the lambda.
                var result = await Task.Run(() =>
                {
                    var resultState = integrityService.CalculateAllOntologyStats(session.Engine, out string errorMessage);

                    return resultState;
                });

                if (!result)
                    return StatusCode(500, "Failed to calculate ontology statistics.");

                return Ok(result);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside Task.Run surface at the await and end up here as a 500
                // carrying the exception message.
                return StatusCode(500, "An unexpected error occurred: " + ex.Message);
            }
            finally
            {
                integrityService = null;
            }
        }

        /// <summary>
        /// Calculates one strategy type, with the same session and enum checks as Get and the same
        /// result handling as CalculateAllOntologyStats.
        /// </summary>
        [HttpGet("calculate")]
        public async Task<IActionResult> CalculateStat(string sessionId, int calculationStrategyType)
        {
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");
            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");
            if (!Enum.TryParse(calculationStrategyType.ToString(), out CalculationStrategyType strategyType))
                return BadRequest("Invalid CalculationStrategyType provided.");

            var integrityService = new StatisticService(new StatisticsManager());
            try
            {
                var result = await Task.Run(() =>
                {
                    var resultState = integrityService.CalculateStat(session.Engine, strategyType, out string errorMessage);

                    return resultState;
                });

                if (!result)
                    return StatusCode(500, "Failed to calculate ontology statistics.");

                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, "An unexpected error occurred: " + ex.Message);
            }
            finally
            {
                integrityService = null;
            }
        }

        /// <summary>
        /// Calculates several strategy types in one call. Values are collected into a HashSet, so
        /// duplicates collapse; for example [1, 1, 2] yields two strategies. An empty list sends an
        /// empty set to the service.
        /// </summary>
        [HttpGet("calculate/stats")]
        public async Task<IActionResult> CalculateStats(string sessionId, List<int> calculationStrategyTypes)
        {
            if (string.IsNullOrEmpty(sessionId))
                return BadRequest("Session ID is required.");
            if (!SessionManager.GetSession(sessionId, out Cake.Services.Core.DataModel.ServiceSession session))
                return BadRequest("Session ID is invalid.");

            HashSet<CalculationStrategyType> calculationStrategies = new HashSet<CalculationStrategyType>();

            foreach (var cst in calculationStrategyTypes)
            {
                // A failed parse stops the loop and returns 400 before any calculation starts.
                if (!Enum.TryParse(cst.ToString(), out CalculationStrategyType strategyType))
                    return BadRequest("Invalid CalculationStrategyType provided.");

                calculationStrategies.Add(strategyType);
            }

            var integrityService = new StatisticService(new StatisticsManager());
            try
            {
                // The whole set is passed to the service at once, and a single true or false
                // decides the response.
                var result = await Task.Run(() =>
                {
                    var resultState = integrityService.CalculateStats(session.Engine, calculationStrategies, out string errorMessage);

                    return resultState;
                });

                if (!result)
                    return StatusCode(500, "Failed to calculate ontology statistics.");

                return Ok(result);
            }
            catch (Exception ex)
            {
                return StatusCode(500, "An unexpected error occurred: " + ex.Message);
            }
            finally
            {
                integrityService = null;
            }
        }

        /// <summary>
        /// Builds one language's Stats. It counts organizational translations by status and copies
        /// engine-wide totals along with the question and factsheet totals passed in. It then adds
        /// relationship-based translations, suggestion statuses, terms per source, visible answers
        /// and filled factsheets. The organizational sequence is enumerated several times, and its
        /// filters re-run each time.
        /// </summary>
        [Obsolete]
        private Stats GetLanguageStats(Language language, DataStore dataStore, int numberOfActiveLanguages, int numberOfQuestions, int numberOfFactsheets, JsonSchema schema, IEnumerable<dynamic> organizationalTerms)
        {
            IEnumerable<Term> languageTerms = language.Terms();
            // Rebuilt on every call from the same organizational sequence, so the all-languages
            // loop repeats this work once per language.
            HashSet<int> organizationalTermIdsSet = new HashSet<int>(organizationalTerms.Select(term => (int)term.InternalCode));

            Stats stats = null;
            int numberInReviewOrganizational = 0;
            int numberVerifiedOrganizational = 0;
            int numberRejectedOrganizational = 0;
            // A term counts only if its pivot translation's internal code is in the organizational
            // set and its status is not notReady. For example, an in-review term whose
            // TranslationInPivot is organizational adds one to the in-review count; a term with no
            // pivot translation counts nowhere.
            if (languageTerms != null && languageTerms.Count() > 0)
            {
                foreach (var term in languageTerms)
                {
                    if (term.TranslationInPivot != null && organizationalTermIdsSet.Contains(term.TranslationInPivot.InternalCode) && term.Status != TermStatus.notReady)
                    {
                        if (term.Status == TermStatus.inReview)
                        {
                            numberInReviewOrganizational++;
                        }
                        else if (term.Status == TermStatus.Approved)
                        {
                            numberVerifiedOrganizational++;
                        }
                        else if (term.Status == TermStatus.Rejected)
                        {
                            numberRejectedOrganizational++;
                        }
                    }
                }
            }

            if (language != null)
            {
                List<Term> terms = languageTerms?.ToList();
                List<object> organizationalTermsList = organizationalTerms.ToList();
                List<KeyValuePair<int, SemanticItem>> semantics = dataStore.Engine.Semantics.ToList();
                List<Term> allTerms = dataStore.Engine.Terms.Values.ToList();

                // Synonyms, clustered terms and terms with relationships are counted within this
                // language. Clusters, relationships, languages and pivot terms stay engine-wide,
                // and NumberOfOrganizationalTerms is the full organizational count.
                stats = new Stats()
                {
                    Language = language,
                    NumberOfTerms = language.TermsCount,
                    NumberOfSynonyms = terms != null ? terms.Where(term => term.IsHead).Count() : 0,
                    NumberOfOrganizationalTerms = organizationalTermsList.Count,
                    NumberOfClusters = semantics.Where(semantic => semantic.Value.Type == SemanticType.Cluster).Count(),
                    NumberOfTermsWithCluster = terms != null ? terms.Where(term => term.Clusters.Count > 0).Count() : 0,
                    NumberOfActiveLanguages = numberOfActiveLanguages,
                    NumberOfLanguages = dataStore.Engine.Languages.Count,
                    NumberOfRelationships = dataStore.Engine.TotalNumOfRSHPsInEngine(),
                    NumberOfTermsWithRelationships = terms != null ? terms.Where(term => term.GetRSHPsWhereInvolved(null).Count > 0).Count() : 0,
                    NumberOfPivotTemrs = dataStore.Engine.PivotLanguage.TermsCount,
                    NumberOfInReviewTerms = numberInReviewOrganizational,
                    NumberOfVerifiedTerms = numberVerifiedOrganizational,
                    NumberOfRejectedTerms = numberRejectedOrganizational,
                    NumberOfQuestions = numberOfQuestions,
                    NumberOfFactsheets = numberOfFactsheets,
                };
            }
            else
            {
                stats = new Stats();
            }

            Language pivotLanguage = dataStore.Engine.PivotLanguage;
            // For the pivot language no translation figure is set, so
            // NumberOfOrganizationalTermsTranslations keeps the value a new Stats starts with.
            var languageContentArtifact = dataStore.Engine.GetOrCreateCreateLanguageContentArtifact(language);
            if (languageContentArtifact != null && language != pivotLanguage)
            {
                int organizationalTermsTranslated = languageContentArtifact.RSHPs.Count(rshp => rshp.KEs.Any(ke => ke.Term.Language == pivotLanguage && organizationalTermIdsSet.Contains(ke.Term.InternalCode)));
                stats.NumberOfOrganizationalTermsTranslations = organizationalTermsTranslated;
            }

            // A suggestion belongs to the language when Term1's language has the same internal
            // code; the three counts are set only when at least one such suggestion exists.
            IEnumerable<Suggestion> suggestions = dataStore.Engine.Suggestions.Where(suggestion => suggestion.Value.Term1.Language.InternalCode == language.InternalCode).Select(suggestion => suggestion.Value);
            if (suggestions != null && suggestions.Count() > 0)
            {
                stats.NumberOfAcceptedSuggestions = suggestions.Where(suggestion => suggestion.Status == SuggestionStatus.Accepted).Count();
                stats.NumberOfRejectedSuggestions = suggestions.Where(suggestion => suggestion.Status == SuggestionStatus.Rejected).Count();
                stats.NumberOfPendingSuggestions = suggestions.Where(suggestion => suggestion.Status == SuggestionStatus.Pending).Count();
            }

            // For the language with JC 99, sources are counted over the organizational terms, each
            // cast to Term; for every other language they are counted over all of that language's
            // terms.
            if (language.JC == 99)
            {
                // Handle Pivot terms differently
                if (organizationalTerms.Count() > 0)
                {
                    foreach (var term in organizationalTerms)
                    {
                        Term t = (Term)term;
                        if (!string.IsNullOrEmpty(t?.Sources) && Utils.Utils.TryParseJson<object>(t.Sources, schemaSourceJson, out dynamic sourcesObj))
                        {
                            string termSource = sourcesObj?.source?.ToString();
                            if (!string.IsNullOrEmpty(termSource))
                            {
                                if (!stats.NumberOfTermBySource.ContainsKey(termSource))
                                {
                                    stats.NumberOfTermBySource.Add(termSource, 0);
                                }

                                stats.NumberOfTermBySource[termSource] += 1;
                            }
                        }
                    }
                }
            }
            else // Not pivot
            {
                // Same per-source counting rule as the engine-wide count, limited to this
                // language's terms.
                foreach (Term term in languageTerms)
                {
                    if (!string.IsNullOrEmpty(term?.Sources) && Utils.Utils.TryParseJson<object>(term.Sources, schemaSourceJson, out dynamic sourcesObj))
                    {
                        string termSource = sourcesObj?.source?.ToString();
                        if (!string.IsNullOrEmpty(termSource))
                        {
                            if (!stats.NumberOfTermBySource.ContainsKey(termSource))
                            {
                                stats.NumberOfTermBySource.Add(termSource, 0);
                            }

                            stats.NumberOfTermBySource[termSource] += 1;
                        }
                    }
                }
            }

            // Answers and filled factsheets add the visible entries of the first pivot list and
            // the first translation list from each Available call. The lists ending in _2 are
            // fetched but not added.
            if (languageTerms != null && languageTerms.Count() > 0)
            {
                var attributesService = new AttributesService(new AttributesManager());
                foreach (var term in languageTerms)
                {
                    attributesService.GetStatementsAvailable(dataStore.Engine, term, out List<MetaAsQuestion> statementsPivot, out List<MetaAsQuestion> statementsPivot_2, out List<MetaAsQuestion> statementsTranslation,
                       out List<MetaAsQuestion> statementsTranslation_2);
                    stats.NumberOfAnswers += statementsPivot != null ? statementsPivot.Count(answer => answer.isVisible) : 0;
                    stats.NumberOfAnswers += statementsTranslation != null ? statementsTranslation.Count(answer => answer.isVisible) : 0;

                    attributesService.GetAttributesAvailable(dataStore.Engine, term, out List<MetaAsAttribute> attributesPivot_1, out List<MetaAsAttribute> attributesPivot_2, out List<MetaAsAttribute> attributesTranslation,
                       out List<MetaAsAttribute> attributesTranslation_2);
                    stats.NumberOfFilledFactsheets += attributesPivot_1 != null ? attributesPivot_1.Count(attr => attr.isVisible) : 0;
                    stats.NumberOfFilledFactsheets += attributesTranslation != null ? attributesTranslation.Count(attr => attr.isVisible) : 0;
                }
            }

            // For a null language the Stats is the default one, with source and suggestion figures
            // added only where the checks above allowed it.
            return stats;
        }
    }
}
