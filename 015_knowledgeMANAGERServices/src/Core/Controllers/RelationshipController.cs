using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Engine.Enums;
using Cake.Services.Core;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Cake.Utilities;
using knowledgeMANAGER.Services.Core.Properties;
using ServiceSession = Cake.Services.Core.DataModel.ServiceSession;

namespace knowledgeMANAGER.Services.Core.Controllers
{
    /// <summary>
    /// Every action answers with an ObjectResult: 200 with data, 400 when the session or request
    /// parameters are rejected, 500 on a failed operation or an exception. Most handlers log the
    /// exception before answering.
    /// </summary>
    [Route("relationship")]
    public class RelationshipController : Controller
    {
        /// <summary>
        /// Passed to the semantics repository as the singular property name for relationship items;
        /// the plural form below goes along with it on update and delete.
        /// </summary>
        private const string RelationshipPropetyName = "Relationship";
        private const string RelationshipsPropetyName = "Relationships";
        /// <summary>
        /// A const is needed here because optional parameter defaults must be compile-time
        /// constants, so string.Empty cannot be used.
        /// </summary>
        private const string Optional_String_Empty = "";

        #region methods
        /// <summary>
        /// Applies only the arguments that are not null to the relationship type, then saves it.
        /// Returns false without touching the item when rshp or the repository is null, or when the
        /// repository reports a failure. outRshp is always the item that was passed in, even on
        /// failure.
        /// </summary>
        private bool EditRshp(SemanticItem rshp, GrammaticalsRepository grammaticalsRepository, out SemanticItem outRshp, out string errorMessage, string newName = null, string comments = null, string parentId = null, bool? rotateConcept = null, byte? defaultPonderation = null, int? kmCode = null, bool? reflexiveAllowed = null, bool? loopsAllowed = null, bool? transitiveAllowed = null, bool? isSymmetrical = null, string roleA = null, string roleB = null, string roleAbreviationA = null, string roleAbreviationB = null)
        {
            // Cleared first so a caller never sees a message from an earlier call when the method
            // returns false before the repository runs.
            errorMessage = null;
            if ((rshp != null) && (grammaticalsRepository != null))
            {
                // Null arguments mean "leave as is". A caller can therefore change one field, such
                // as the name, without resending every flag and role.
                if (grammaticalsRepository.UpdateSemanticItem_OnlyUpdateValuesNotNull_WithParentId(rshp, RelationshipsPropetyName, true,
                        ref errorMessage, newName, comments, parentId:parentId, loopsAllowed:loopsAllowed, transitiveAllowed:transitiveAllowed,
                        defaultPonderation: defaultPonderation, kmCode: kmCode, roleA:roleA, roleB:roleB, roleAbreviationA:roleAbreviationA, roleAbreviationB:roleAbreviationB,
                        isRotatedConcept: rotateConcept, reflexiveAllowed: reflexiveAllowed, isSymmetrical: isSymmetrical))
                {
                    // Save values
                    rshp.Save();
                    // Set only after Save, so on success the caller gets the saved item.
                    outRshp = rshp;
                    return (true);
                }
            }
            // The item goes back unchanged on failure, and errorMessage holds whatever the
            // repository wrote, or null if the repository was never called.
            outRshp = rshp;
            return (false);
        }
        #endregion methods

        #region controller actions

        // http://localhost:22102/relationship/getrshptypebyid?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&rshpTypeId=1
        /// <summary>
        /// Gets the relationship type that has the given internal code.
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="rshpTypeId">The internal code of a RSHP.</param>
        /// <returns>The semantic item that has the given internal code.</returns>
        [DoneAll]
        [HttpGet]
        [Route("getrshptypebyid")]
        [Display(Description = "RelationshipGetRSHPTypeByIdDescription")]
        public ObjectResult GetRSHPTypeById(string sessionId, int rshpTypeId)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                // The trailing argument is handed to the parameter check along with the session. A
                // false result leaves store unset, so store must not be used on that branch.
                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController), rshpTypeId))
                {
                    // No null check here: an unknown code is passed on as the response body with
                    // status 200.
                    SemanticItem type = store.Engine.SemanticItemFromCode(rshpTypeId);
                    objResult = StatusCode(200, type);
                }
                else
                {
                    // Falls back to a generic message because the check can fail without filling
                    // in errorMessage.
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }
        [DoneAll]
        [HttpPost]
        [Route("updateRelationship")]
        [Display(Description = "RelationshipGetRSHPTypeByIdDescription")]
        public ObjectResult EditRelationshipById(string sessionId, int rshpId, string parentId = null, string name = null, string description = null, bool? isSymmetrical = null, bool? allowLoops = null, bool? allowReflexivity = null, bool? allowTransitivity = null, string roleA = null, string roleB = null)
        {
            // There is no try/catch in this action, so an exception from the engine or the
            // repository is not turned into a logged 500 here.
            ObjectResult objResult;

            DataStore store = null;
            string errorMessage = string.Empty;
            // Passing null instead of a controller type differs from the read actions; the check
            // still receives rshpId.
            if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, null, rshpId))
            {
                var rshp = store.Engine.SemanticItemFromCode(rshpId);
                if (rshp != null)
                {
                    // Only the fields exposed by this endpoint are forwarded. Ponderation, code,
                    // rotation and role abbreviations stay null and so remain unchanged.
                    if (EditRshp(rshp, store.Semantics, out var outRshp, out var outErrorMessage, newName: name, comments: description, parentId: parentId, loopsAllowed: allowLoops, reflexiveAllowed: allowReflexivity, transitiveAllowed: allowTransitivity, isSymmetrical: isSymmetrical, roleA: roleA, roleB: roleB))
                        objResult = StatusCode(200, outRshp);
                    else
                    {
                        // A failed update returns 500 rather than 400, and the repository's
                        // message is appended after the formatted resource text.
                        objResult = StatusCode(500, $"{string.Format(Cake.Services.Core.Properties.Resource.ClusterNotUpdated, rshpId)}: {outErrorMessage}");

                    }
                }
                else
                {
                    // An unknown rshpId also returns 500, not 404.
                    objResult = StatusCode(500, string.Format(Cake.Services.Core.Properties.Resource.ClusterNotFound, rshpId));
                }
            }
            else objResult = StatusCode(400, errorMessage);

            // A single exit point, shared by every branch.
            return (objResult);
        }


        // http://localhost:22102/relationship/getTermsByRSHPTypeId?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&rshpTypeId=1&langId=
        /// <summary>
        /// Gets the terms of a relationship type in a language, together with their ascendants.
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="rshpTypeId">The internal code of the rshp which terms are asked for.</param>
        /// <param name="langId">The internal code of the language to filter the returned terms by.</param>
        [DoneAll]
        [HttpGet]
        [Route("getTermsByRSHPTypeId")]
        [Display(Description = "RelationshipGetRSHPTypeByIdDescription")]
        public ObjectResult GetTermsByRSHPTypeId(string sessionId, int rshpTypeId, int langId = 0)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController), rshpTypeId))
                {
                    // A langId of 0, the default, selects the pivot language. Any other code is
                    // looked up, and lang.InternalCode on the next lines is read without a null
                    // check.
                    Language lang = langId == 0 ? store.Engine.PivotLanguage : store.Engine.LanguageFromCode(langId);
                    var type = store.Engine.SemanticItemFromCode(rshpTypeId);
                    // Starts empty so that an unknown type still gives 200 with empty terms and
                    // ascendants.
                    var terms = new HashSet<Term>();
                    // Each tuple pairs the code of a term's nearest ascendant with the term
                    // itself. Code 0 marks a root term.
                    var ascendants = new List<Tuple<int, Term>>();
                    if (type != null)
                    {
                        // Only terms in the requested language are kept. ToHashSet removes
                        // duplicates the engine may return for a term reached through several
                        // paths.
                        terms = store.Engine.SCM_GetAllTermsForRelationship_Type(type).Where(t => t.Language.InternalCode == lang.InternalCode).ToHashSet();
                        foreach (var elem in terms)
                        {
                            var paths = store.Engine.SCM_GetAllAscendantsForTermAndRelationshipType(elem, type);
                            // The last entry of the ascendant path is taken as the term's direct
                            // parent. An empty or null path gives null.
                            var ke = paths?.LastOrDefault();
                            // A term with no ascendant is listed only if it is a root of this
                            // type. A non-root term with no path yields no tuple.
                            if (ke == null && elem.get_IsRoot(type))
                            {
                                ascendants.Add(new Tuple<int, Term>(0, elem));
                            }
                            else if (ke?.Term?.Language?.InternalCode == lang?.InternalCode)
                            {
                                // Parents in another language are left out, so a term whose parent
                                // is in a different language appears in terms but not in
                                // ascendants.
                                ascendants.Add(new Tuple<int, Term>(ke.Term.InternalCode, elem));
                            }
                        }
                    }
                    // The anonymous object is serialized with the property names terms and
                    // ascendants, which clients read.
                    objResult = StatusCode(200, new
                    {
                        terms,
                        ascendants
                    });
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }

        // http://localhost:22102/relationship/getRelationshipByTerm?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&id=430381
        /// <summary>
        /// Gets all the relationships associated to a term
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="id">The internal code for a term.</param>
        /// <returns>An ObjectResult instance containing all relationships associated to a term.</returns>
        [DoneAll]
        [HttpGet]
        [Route("getRelationshipByTerm")]
        [Display(Description = "RelationshipGetRSHPTypeByIdDescription")]
        public ObjectResult GetRSHPsByTerm(string sessionId, int id)
        {
            // Initialized to null because, unlike the other actions, this one is also called from
            // the write actions to rebuild the response.
            ObjectResult objResult = null;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController), id))
                {
                    // The result of TryGetValue is ignored. An unknown id leaves selectedTerm
                    // null, and the caller gets 200 with an empty list.
                    store.Engine.Terms.TryGetValue(id, out Term selectedTerm);
                    IEnumerable<Relationship> rshps = new List<Relationship>();
                    if (selectedTerm != null)
                    {
                        // The true argument is passed through to the vocabulary as is. Rows come
                        // back already sorted by role.
                        var resultTuple = store.Vocabulary.GetSortedRelationshipsByRole(selectedTerm, true);
                        // Rows with no terms are dropped, so a role the term takes part in with no
                        // partner term does not appear.
                        var filteredRelationships = resultTuple?.Where(row => row.Terms?.Count > 0);
                        // Count() runs the filter once here; the Select below is lazy and runs it
                        // again when the result is serialized.
                        if (filteredRelationships is not null && filteredRelationships.Count() > 0)
                        {
                            // Each role becomes a separate Relationship, so one relationship type
                            // can appear twice, once per category.
                            rshps = filteredRelationships.Select(row => new Relationship(row.Semantic.InternalCode, row.Category, row.Semantic.Name, row.Terms));
                        }
                    }
                    objResult = StatusCode(200, rshps);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }

        // http://localhost:22102/relationship/getRelationships?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5
        /// <summary>
        /// Gets all the available RSHP types
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <returns>An ObjectResult instance containing all relationships availables in DB.</returns>
        [Debug]
        [HttpGet]
        [Route("getRelationships")]
        [Display(Description = "Returns all relationships availables")]
        public ObjectResult GetAllRSHPs(string sessionId)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController)))
                {
                    // A HashSet stops exact duplicates from being listed twice. Whether two
                    // entries count as equal depends on Relationship's equality.
                    HashSet<Relationship> rshps = new HashSet<Relationship>();
                    var semantics = store.Semantics.GetAllRelationshipTypes();
                    if (semantics != null && semantics.Count() > 0)
                    {
                        foreach (var semantic in semantics)
                        {
                            // A type with no RoleA is skipped entirely, even if it has RoleB.
                            if (!string.IsNullOrEmpty(semantic.RoleA))
                            {
                                rshps.Add(new Relationship(semantic.InternalCode, semantic.RoleA, semantic.Name, new HashSet<Term>()));
                                // The inverse role is listed as a separate entry only when it
                                // exists, the type is not symmetrical, and its text differs from
                                // RoleA. For example, a symmetrical type with both roles set to
                                // the same word appears once, not twice. string.Compare is
                                // culture-sensitive and case-sensitive here.
                                if (!string.IsNullOrEmpty(semantic.RoleB) && (!semantic.IsSymmetrical) && (string.Compare(semantic.RoleA, semantic.RoleB) != 0))
                                {
                                    rshps.Add(new Relationship(semantic.InternalCode, semantic.RoleB, semantic.Name, new HashSet<Term>()));
                                }
                            }
                        }
                    }
                    objResult = StatusCode(200, rshps);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }


        /// <summary>
        /// Creates a RSHP between to terms (from Term B to Term A)
        /// </summary>
        /// <param name="sessionId">SessionId is the ID of a client session that must be provided in every call. 
        /// SessionId is the ID of the user session. </param>
        /// <param name="termAId">InternalCode of Term A to be related to Term B </param>
        /// <param name="termBId">InternalCode of Term B, that belongs to the thesaurus</param>
        /// <param name="relationshipId">InternalCode of the particular relationship</param>
        /// <param name="rol">A role to be used on the relationship. This rol is relative to the point of view of term A</param>
        /// <remarks>
        /// READ THIS!!!
        /// ------------
        /// This method uses a vocabulary ovject to call the internaR relationship-creational relationship-deletion process.
        /// However if the user is part of a team, the creation may be configured to happen in the staging thesaurus, and not 
        /// into the candidate one. In that case, a task is created and no actual relationship is created in the thesaurus.
        /// As the result, trying to get the related terms of a term by using the getRelationshipByTerm method, won't 
        /// return the relationship asked for here (if a team is the active one). 
        /// To figure out whether a "task" has been created enter "treeitemtasks" method.
        /// </remarks>
        [Debug]
        [HttpPost]
        [Route("createRelationship")]
        [Display(Description = "Creates a RSHP between two terms from a given type")]
        public ObjectResult CreateRelationship()
        {
            // Parameters come from a JSON body wrapped in a top-level "body" object rather than
            // from the query string.
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                string body = null;
                // Disposing the reader also closes Request.Body, so the body can be read only once
                // in this action.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    body = reader.ReadToEnd();
                }
                // The dynamic access throws if the JSON has no "body" member. That exception is
                // caught below and becomes a 500.
                dynamic values = JsonConvert.DeserializeObject<dynamic>(body).body;

                var sessionId = (string)values.sessionId;
                var termAIdStr = (string)values.termAId;
                // Parse failures are ignored and leave 0. A 0 then simply fails the dictionary
                // lookups below, so the pair is not linked.
                int.TryParse(termAIdStr, out var termAId);
                var termBIdStr = (string)values.termBId;
                int.TryParse(termBIdStr, out var termBId);
                var relationshipIdStr = (string)values.relationshipId;
                int.TryParse(relationshipIdStr, out var relationshipId);
                var rol = (string)values.rol;

                var isInverseStr = (string)values.inverse;
                // Anything other than "true" or "false" (case-insensitive) leaves isInverse false,
                // so the relationship is created from A to B.
                bool.TryParse(isInverseStr, out var isInverse);

                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController)))
                {
                    // When any term, the type or the role is missing, nothing is created, but the
                    // response is still 200 with A's relationships. Clients cannot tell a rejected
                    // request from a success by the status code.
                    if (store.Engine.Terms.TryGetValue(termAId, out var termA) &&
                        store.Engine.Terms.TryGetValue(termBId, out var termB) &&
                        store.Engine.Semantics.TryGetValue(relationshipId, out var semantic) &&
                        !string.IsNullOrEmpty(rol))
                    {
                        // The session is read without checking the result, so session.UserName in
                        // the log lines assumes CheckRequestParameters has just validated this
                        // sessionId.
                        SessionManager.GetSession<ServiceSession>(sessionId, out var session);

                        // Inverse swaps the argument order to (B, A) while keeping the same role,
                        // so the role is read from B's side.
                        if (isInverse)
                        {
                            // The return value is not checked, so the log line is written even
                            // when no link is actually created in the thesaurus.
                            store.Vocabulary.ThesaurusRepository.RSHP_Add_TakingIntoAccountRole(semantic, rol, termB, termA, true);
                            GenericLog.GetInstance().WriteEntry($"{DateTime.Now:MM/dd/yyyy HH:mm:ss} The user '{session.UserName}' has inserted a relationship between '{termB.NormalizedNameFormat}' and '{termA.NormalizedNameFormat}' " +
                            $"of type '{semantic.NameFormat}' with role '{rol}'");

                        }
                        else
                        {
                            store.Vocabulary.ThesaurusRepository.RSHP_Add_TakingIntoAccountRole(semantic, rol, termA, termB, true);
                            GenericLog.GetInstance().WriteEntry($"{DateTime.Now:MM/dd/yyyy HH:mm:ss} The user '{session.UserName}' has inserted a relationship between '{termA.NormalizedNameFormat}' and '{termB.NormalizedNameFormat}' " +
                                $"of type '{semantic.NameFormat}' with role '{rol}'");

                        }

                    }

                    // Back to graph
                    objResult = GetRSHPsByTerm(sessionId, termAId);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }

        // http://localhost:22102/relationship/addNewRelationship?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&name=test4&parentId=&description=Nothing&isSymmetrical=false&allowLoops=false&allowReflexivity=false&allowTransitivity=false&roleA=roleA&roleB=roleB&roleAbreviationA=rA&roleAbreviationB=rB
        /// <summary>
        /// Convenience method for creating a new SYMSemantic item (a.k.a. relationship) an add it to DB.
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="name">The name to be displayed.</param>
        /// <param name="parentId">The id of the parent relationship.</param>
        /// <param name="description">The description of the relationship.</param>
        /// <param name="isSymmetrical">Indicates whether it is symmetrical.</param>
        /// <param name="allowLoops">Indicates whether it is 'anti-reflexive'.</param>
        /// <param name="allowReflexivity">Indicates whether it is 'reflexive'.</param>
        /// <param name="allowTransitivity">Indicates whether it is 'transitive'.</param>
        /// <param name="roleA">The label of the active (forward) role.</param>
        /// <param name="roleAbreviationA">The abbreviation of the active (forward) role.</param>
        /// <param name="roleB">The label of the passive (inverse) role.</param>
        /// <param name="roleAbreviationB">The abbreviation of the passive (inverse) role.</param>
        /// <returns>The SemanticItem instance that was created if success. A message describing the error otherwise.</returns>
        [Debug]
        [HttpPost]
        [Route("addNewRelationship")]
        [Display(Description = "Adds a new relationship to DB")]
        public ObjectResult AddNewRelationship(string sessionId, string name, string parentId = null, string description = null, bool isSymmetrical = false, bool allowLoops = false, bool allowReflexivity = false, bool allowTransitivity = false, string roleA = Optional_String_Empty, string roleAbreviationA = Optional_String_Empty, string roleB = Optional_String_Empty, string roleAbreviationB = Optional_String_Empty)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                // This check receives its own controller type, while the other actions pass
                // SessionController.
                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(RelationshipController)))
                {
                    SemanticItem semantic = null;
                    string outErrorMessage = null;
                    // semantic is passed by ref twice, as the item to create or update and as the
                    // output. Starting it as null makes this a create. The two zeros and the false
                    // are passed as they are for ponderation, code and concept rotation. Note that
                    // the allowReflexivity and allowLoops arguments go in this order, which
                    // differs from the order of the method's own parameters.
                    bool success = store.Semantics.CreateOrUpdateSemanticItemById(ref semantic, RelationshipPropetyName, true, SemanticType.Relationship, name, description, parentId, 0, 0, roleA, roleB, roleAbreviationA, roleAbreviationB, false, allowReflexivity, allowLoops, allowTransitivity, isSymmetrical, null, null, ref semantic, ref outErrorMessage);
                    if (success)
                    {
                        objResult = StatusCode(200, semantic);
                    }
                    else
                    {
                        // A failed create returns 500, with the repository message appended after
                        // the formatted resource text.
                        objResult = StatusCode(500, string.Format(Cake.Services.Core.Properties.Resource.ClusterNotAdded, name) + ": " + outErrorMessage);
                    }
                }
                else
                {
                    objResult = StatusCode(400, errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }



        // http://localhost:22102/relationship/removeRelationship?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&termAId=2&termBId=731857&relationshipId=25&rol=broader
        /// <summary>
        /// Convenience method to delete an existing RSHP that relates two terms.
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="termAId">InternalCode of Term A, to be unrelated from Term B</param>
        /// <param name="termBId">InternalCode of Term B, to be unrelated from Term A</param>
        /// <param name="relationshipId">InternalCode of the particular relationship, which type belong to the one this relationship is an instance of</param>
        /// <param name="rol">[This parameter is no longer used but it's left for retrocompatibility] A rol is used to indicate the RSHP that need to be deleted. This rol is relative 
        /// to the point of view of term A. The intersection of term A, the rol and RSHPType eliminates any chances of misleading.</param>
        [Debug]
        [HttpGet]
        [Route("removeRelationship")]
        [Display(Description = "Delete a RSHP between two terms from a given type")]
        public ObjectResult RemoveRelationship(string sessionId, string termAId, string termBId, string relationshipId, string rol)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                // Unparseable ids become 0. This makes the lookups below fail, so nothing is
                // removed and the response is still 200.
                int.TryParse(termAId, out var termA);
                int.TryParse(termBId, out var termB);
                int.TryParse(relationshipId, out var relationship);

                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController)))
                {
                    // rol must be non-empty even though it does not choose which link gets
                    // removed; it is used only in the log entry.
                    if (store.Engine.Terms.TryGetValue(termA, out var termATerm) &&
                        store.Engine.Terms.TryGetValue(termB, out var termBTerm) &&
                        store.Engine.Semantics.TryGetValue(relationship, out var rshp) &&
                        !string.IsNullOrEmpty(rol))
                    {
                        // Get session
                        SessionManager.GetSession<ServiceSession>(sessionId, out var session);

                        // The link is looked up as A to B first, then B to A, so the caller does
                        // not need to know which way it was stored.
                        CakeIntegerDictionary<RSHP> rshps = store.Vocabulary.ThesaurusRepository.GetRSHPs(termATerm, termBTerm, rshp);
                        if ((rshps == null) || (rshps.Count == 0))
                            rshps = store.Vocabulary.ThesaurusRepository.GetRSHPs(termBTerm, termATerm, rshp);

                        bool success = false;
                        string outErrorMessage = null;
                        if (rshps?.Count > 0)
                        {
                            // When several links of the type join the pair, only the first in
                            // dictionary order is deleted.
                            RSHP rhsp = rshps?.FirstOrDefault().Value;
                            if (rhsp != null)
                            {
                                success = store.Vocabulary.ThesaurusRepository.RSHP_Delete(rhsp, true, ref outErrorMessage);
                                if (success)
                                {
                                    // The incremental save runs only after a successful delete, so
                                    // a failed delete writes nothing and is not logged.
                                    store.Engine.DomainArtifact.SaveIncremental();
                                    // Log here
                                    GenericLog.GetInstance().WriteEntry($"{DateTime.Now:MM/dd/yyyy HH:mm:ss} The user '{session.UserName}' has deleted the relationship between '{termATerm.NormalizedNameFormat}' and '{termBTerm.NormalizedNameFormat}' " +
                                        $"of type '{rshp.NameFormat}' with role '{rol}'");
                                }
                            }
                        }
                    }

                    // Back to graph
                    objResult = GetRSHPsByTerm(sessionId, termA);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }

        /// <summary>
        /// Deletes the given semantic items as a batch. Returns false, with errorMessage set to
        /// null, when the list is null or empty or the repository is null. Cancellation and the
        /// list of deleted items are reported by the repository but ignored here.
        /// </summary>
        private bool RemoveSemantic(List<SemanticItem> relationships, GrammaticalsRepository grammaticalsRepository, ref string errorMessage)
        {
            errorMessage = null;
            bool success = (relationships?.Count > 0) && (grammaticalsRepository != null);
            if (success)
            {
                List<SemanticItem> deletedSemantics = null;
                bool operationCanceled = false;
                // The three nulls and the true are passed to the repository as they are.
                success = grammaticalsRepository.DeleteSemantics(relationships, RelationshipPropetyName, RelationshipsPropetyName, true, null, null, null, ref errorMessage, ref operationCanceled, ref deletedSemantics);
            }
            return (success);
        }

        // http://localhost:22102/relationship/deleteRelationship?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&rshpId=1
        /// <summary>
        /// Convenience method to delete an existing RSHP
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="rshpId">InternalCode of the semantic item who follows the RSHP... pattern as defined in CMEngine.</param>
        [Debug]
        [HttpGet]
        [Route("deleteRelationship")]
        [Display(Description = "Deletes the RSHP")]
        public ObjectResult DeleteRelationship(string sessionId, string rshpId)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            // rshpId is still the raw string at this point. Like the update action, this one has
            // no try/catch.
            if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, null, rshpId))
            {
                if (int.TryParse(rshpId, out var rshpInternalcode))
                {
                    // An unknown code gives null, which still goes into the list. The outcome then
                    // depends on how DeleteSemantics treats a null entry.
                    var rshp = store.Engine.SemanticItemFromCode(rshpInternalcode);
                    var result = RemoveSemantic(new List<SemanticItem>() { rshp }, store.Semantics, ref errorMessage);
                    if (result)
                    {
                        // The body is {"result": true}, not the deleted item.
                        objResult = StatusCode(200, new { result });
                    }
                    else
                    {
                        objResult = StatusCode(500, $"{string.Format(Cake.Services.Core.Properties.Resource.ClusterNotDeleted, rshpId)}: {errorMessage}");
                    }
                }
                else
                {
                    // This branch is reached only when rshpId is not an integer, yet it reports
                    // "not found" with status 500.
                    objResult = StatusCode(500, string.Format(Cake.Services.Core.Properties.Resource.ClusterNotFound, rshpId) + ": " + errorMessage);
                }
            }
            else
            {
                objResult = StatusCode(400, errorMessage);
            }

            return (objResult);
        }


        // http://localhost:22102/relationship/deleteTranslationRelationship?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&nodeId=1393121&elementId=365854
        /// <summary>
        /// Convenience method to delete an existing RSHP of translation that relates two terms.
        /// </summary>
        /// <param name="sessionId">The id of the api-rest client session.</param>
        /// <param name="nodeId">Interal code of the node.</param>
        /// <param name="elementId">InternalCode of the term to remove translations from.</param>
        /// <returns>An ObjectResult instance containing the whole tranlations of te term.</returns>
        [Debug]
        [HttpGet]
        [Route("deleteTranslationRelationship")]
        [Display(Description = "Delete a translation RSHP between two terms")]
        public ObjectResult DeleteTranslationRelationship(string sessionId, string nodeId, string elementId)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                // nodeId is the term that loses its translation; elementId only supplies the
                // language to remove.
                int.TryParse(nodeId, out var termA);
                int.TryParse(elementId, out var termB);

                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController)))
                {
                    // When either term is unknown, nothing is removed, but translations are still
                    // built below.
                    if (store.Engine.Terms.TryGetValue(termA, out Term term) && store.Engine.Terms.TryGetValue(termB, out Term transTerm))
                    {
                        // Get session
                        SessionManager.GetSession<ServiceSession>(sessionId, out var session);

                        // Every translation of term in transTerm's language is removed, not only
                        // the link to transTerm itself.
                        if (store.Engine.RemoveTranslationOfTermInLanguage(term, transTerm.Language))
                        {
                            // Log here
                            GenericLog.GetInstance().WriteEntry($"{DateTime.Now:MM/dd/yyyy HH:mm:ss} The user '{session.UserName}' has deleted the translation relationship between '{term.NormalizedNameFormat}' and '{transTerm.NormalizedNameFormat}'");
                        }
                    }

                    // The remaining translations are gathered across all languages, so the client
                    // gets the term's full translation list after the change.
                    var languages = store.Engine.Languages.Values.ToList();
                    var translations = new List<Term>();
                    // term is null when the lookup failed, and the result is then an empty list
                    // with status 200.
                    if (term != null &&
                        languages?.Count > 0)
                    {
                        Term trans = null;
                        foreach (var lang in languages)
                        {
                            trans = term.GetTranslationTerm(lang);
                            // Translations that are marked Deleted but still reachable are left
                            // out. This keeps the translation just removed out of the result.
                            if (trans != null &&
                                (trans.State != CAKEElementState.Deleted))
                            {
                                translations.Add(trans);
                            }

                        }
                    }

                    objResult = StatusCode(200, translations);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }

        // http://localhost:22102/relationship/turnSynonymRelationship?sessionid=432fe2e8-6f36-48b6-9a2b-ce5bd87eddd5&termAId=2&termBId=125751&relationshipId=28&rol=synonym
        [Debug]
        [HttpGet]
        [Route("turnSynonymRelationship")]
        [Display(Description = "A given term turn into the main term of the synonym RSHP")]
        public ObjectResult TurnSynonymRelationship(string sessionId, string termAId, string termBId, string relationshipId, string rol)
        {
            ObjectResult objResult;
            DataStore store = null;
            string errorMessage = string.Empty;
            try
            {
                int.TryParse(termAId, out var termA);
                int.TryParse(termBId, out var termB);
                int.TryParse(relationshipId, out var relationship);

                if (SessionManager.CheckRequestParameters(sessionId, ref store, ref errorMessage, typeof(SessionController)))
                {
                    if (store.Engine.Terms.TryGetValue(termA, out var termATerm) &&
                        store.Engine.Terms.TryGetValue(termB, out var termBTerm) &&
                        store.Engine.Semantics.TryGetValue(relationship, out var rshp) &&
                        !string.IsNullOrEmpty(rol))
                    {
                        // Get session
                        SessionManager.GetSession<ServiceSession>(sessionId, out var session);

                        // The stored link may be B to A or A to B, so both directions are tried.
                        // This step only confirms that a link exists; the link itself is not
                        // passed on.
                        CakeIntegerDictionary<RSHP> rshps = store.Vocabulary.ThesaurusRepository.GetRSHPs(termATerm, termBTerm, rshp);
                        if ((rshps == null) || (rshps.Count == 0))
                            rshps = store.Vocabulary.ThesaurusRepository.GetRSHPs(termBTerm, termATerm, rshp);
                        KE add1 = null;
                        if (rshps?.Count > 0)
                        {
                            // A is given first and B second, with false passed as is. The log
                            // states that B becomes the main term. A null result means nothing
                            // changed and nothing is logged.
                            add1 = store.Vocabulary.ThesaurusRepository.ReplaceSynonymWithMainTerm(termATerm, termBTerm, false);
                            if (add1 != null)
                            {
                                // Log here
                                GenericLog.GetInstance().WriteEntry($"{DateTime.Now:MM/dd/yyyy HH:mm:ss} The user '{session.UserName}' has turned '{termBTerm.NormalizedNameFormat}' into the main term of the synonym relationship");
                            }
                        }
                    }

                    // Back to graph
                    objResult = GetRSHPsByTerm(sessionId, termA);
                }
                else
                {
                    objResult = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
                }
            }
            #region try-catch
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                objResult = StatusCode(500, $"{Resource.ErrorOcurred}: {ex.Message}");
            }
            #endregion try-catch
            return (objResult);
        }
        #endregion controller actions
    }
}
