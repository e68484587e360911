/*
 * An ASP.NET Core controller serves HTTP endpoints that read and change the metadata (Meta
 * entries) attached to terms of the session's engine. Each action first calls
 * SessionManager.CheckRequestParameters, which fills a DataStore through a ref parameter. Most
 * actions then look the term up in require.Engine.Terms and do their work. They return 200 with
 * the result, 400 when validation or the lookup fails, and 500 with the logged exception message.
 * Plain attributes are handled here directly on the term's metas, while statements and term
 * attributes go to an AttributesService built over a new AttributesManager on every request, and
 * each add or remove of those writes an audit line through CRUDLogUtils.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.EngineManagement;
using Cake.Services.Core;
using Cake.Services.Core.Controllers;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using knowledgeMANAGER.Services.Properties;
using knowledgeMANAGER.Services.Services;
using knowledgeMANAGER.Services.Utils;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace knowledgeMANAGER.Services.Controllers;

/// <summary>
/// Each action's route is appended to this prefix, so GetAttributes answers GET term/getAttributes.
/// </summary>
[Route("term")]
public class AttributesController : Controller
{
  /// <summary>
  /// Returns the distinct ValueAsString of the term's own metas; if GetMetasOfThisTerm returns
  /// null, the ?. chain gives null and the response is a 200 with a null body.
  /// </summary>
  [Debug]
  [HttpGet("getAttributes")]
  public ObjectResult GetAttributes(string sessionId, int termId)
  {
    // require is only set by CheckRequestParameters, and the short-circuit && keeps the Terms
    // lookup from running unless that call returned true.
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term))
        return this.StatusCode(200, (object) term.GetMetasOfThisTerm(true)?.Distinct<Meta>().Select<Meta, string>((Func<Meta, string>) (meta => meta.ValueAsString)));
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      // Every action ends in the same catch, so any exception, including a failed lookup inside a
      // service, becomes a 500 whose body is the localized error text plus ex.Message.
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// Collects the metas of the term, taken in the pivot language, together with those of all its
  /// organizational ascendants, and returns their distinct string values.
  /// </summary>
  [Debug]
  [HttpGet("getAvailableAttributes")]
  public ObjectResult GetAvailableAttributes(string sessionId, int termId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    // A HashSet keeps each Meta once under Meta's own equality, so a meta reached both from the
    // term and from an ascendant is listed once.
    HashSet<Meta> metaSet = new HashSet<Meta>();
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term))
      {
        // A term in another language is swapped for its pivot translation; if that translation is
        // a synonym, its first head term is used, so the metas are always read from a pivot head
        // term.
        if (!term.IsPivotLanguage())
          term = term.TranslationInPivot.IsSynonym ? term.TranslationInPivot.FirstHeadTerm((Artifact) null) : term.TranslationInPivot;
        IEnumerable<Meta> metasOfThisTerm1 = term.GetMetasOfThisTerm(true);
        // The loop indexes an IEnumerable with ElementAt; a null sequence gives a count of 0
        // through ?? and the loop does not run.
        for (int index = 0; index < (metasOfThisTerm1?.Count<Meta>() ?? 0); ++index)
          metaSet.Add(metasOfThisTerm1.ElementAt<Meta>(index));
        HashSet<Term> parents = new HashSet<Term>();
        // parents is filled with every ascendant at any depth, not only direct parents.
        AttributesController.GetOrganizationalAscendants(term, require, ref parents);
        for (int parentIndex = 0; parentIndex < parents.Count<Term>(); ++parentIndex)
        {
          // The ?. lets a null element of the set contribute no metas instead of throwing.
          IEnumerable<Meta> metasOfThisTerm2 = parents.ElementAt<Term>(parentIndex)?.GetMetasOfThisTerm(true);
          int metaIndex;
          for (metaIndex = 0; metaIndex < (metasOfThisTerm2?.Count<Meta>() ?? 0); ++metaIndex)
            metaSet.Add(metasOfThisTerm2.ElementAt<Meta>(metaIndex));
        }
        metaSet = metaSet ?? new HashSet<Meta>();
        return this.StatusCode(200, (object) metaSet.Distinct<Meta>().Select<Meta, string>((Func<Meta, string>) (meta => meta.ValueAsString)));
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// Walks the semantic hierarchy depth-first: each ascendant returned by GetAscendantsForSemantic
  /// is added to parents and then walked in turn, so for C under B under A, starting at C adds B
  /// and then A.
  /// </summary>
  private static void GetOrganizationalAscendants(
    Term term,
    DataStore dataStore,
    ref HashSet<Term> parents)
  {
    HashSet<Term> forSemantic = term.GetAscendantsForSemantic(dataStore.Engine.Semantics_Hierarchy);
    // A null or empty ascendant set ends the recursion for that branch.
    if (forSemantic == null || forSemantic.Count<Term>() <= 0)
      return;
    foreach (Term term1 in forSemantic)
    {
      // Add is not checked before recursing, so an ancestor shared by two branches is walked once
      // per branch even though it is stored once.
      parents.Add(term1);
      AttributesController.GetOrganizationalAscendants(term1, dataStore, ref parents);
    }
  }

  /// <summary>
  /// Replaces the attribute tagged attribute.id: the first meta whose TagAsString equals the id is
  /// deleted and its artifact saved, then a new simple meta with that tag and the whole attribute
  /// serialized as JSON is created; the new one is created whether or not an old one existed.
  /// </summary>
  [Debug]
  [HttpPost("setAttribute")]
  public ObjectResult SetAttributes(
    string sessionId,
    int termId,
    [FromBody] MetaAsQuestion attribute)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term) && attribute != null && !string.IsNullOrEmpty(attribute.id))
      {
        // Two-argument string.Compare is culture-sensitive and case-sensitive, so "Color" and
        // "color" are different tags.
        Meta meta = term?.GetMetasOfThisTerm(true)?.Where<Meta>((Func<Meta, bool>) (m => string.Compare(attribute.id, m.TagAsString) == 0))?.FirstOrDefault<Meta>();
        if (meta != null && meta.Artifact != null)
        {
          // The artifact is saved after Delete so the removal is persisted before the replacement
          // meta is created.
          meta.Delete();
          meta.Artifact?.SaveIncremental();
        }
        term.CreateSimpleMetaInThisTerm(attribute.id, JsonConvert.SerializeObject((object) attribute), true, true);
        // The response is the full list of the term's meta values after the change, not only the
        // new attribute.
        return this.StatusCode(200, (object) term.GetMetasOfThisTerm(true).Distinct<Meta>().Select<Meta, string>((Func<Meta, string>) (m => m.ValueAsString)));
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// termId arrives as a string; when int.TryParse fails, result stays 0 and the lookup is made
  /// with id 0, which gives a 400 unless a term 0 exists.
  /// </summary>
  [Debug]
  [HttpPost("removeAttribute")]
  public ObjectResult RemoveAttribute(
    string sessionId,
    string termId,
    [FromBody] MetaAsQuestion attribute)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      int result;
      int.TryParse(termId, out result);
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(result, out term) && attribute != null && !string.IsNullOrEmpty(attribute.id))
      {
        // Matching is by tag against attribute.id, as in SetAttributes; the rest of the body is
        // not used.
        Meta meta = term.GetMetasOfThisTerm(true).Where<Meta>((Func<Meta, bool>) (m => string.Compare(attribute.id, m.TagAsString) == 0)).FirstOrDefault<Meta>();
        if (meta != null && meta.Artifact != null)
        {
          meta.Delete();
          meta.Artifact?.SaveIncremental();
        }
        // The call returns 200 with the remaining values even when no meta with that tag was
        // found.
        return this.StatusCode(200, (object) term.GetMetasOfThisTerm(true).Distinct<Meta>().Select<Meta, string>((Func<Meta, string>) (m => m.ValueAsString)));
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// The term id goes straight to the service without a lookup here, so how an unknown id is
  /// handled depends on AttributesService.GetStatements.
  /// </summary>
  [Debug]
  [HttpGet("getStatements")]
  public ObjectResult GetStatements(string sessionId, int termId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)))
      {
        AttributesService attributesService = new AttributesService((AttributesManager) new AttributesManager());
        List<MetaAsQuestion> statements = attributesService.GetStatements(require.Engine, termId);
        return this.StatusCode(200, (object) statements);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// The service fills four lists through out parameters, and they are mapped to JSON keys by
  /// position, not by name: the first goes to atributesTerm, the second to atributesSimple, the
  /// third to atributesAscendant and the fourth to statements.
  /// </summary>
  [Debug]
  [HttpGet("getAvailableStatements")]
  public ObjectResult GetStatementsAvailable(string sessionId, int termId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)))
      {
        List<MetaAsQuestion> statementsTerm = (List<MetaAsQuestion>) null;
        List<MetaAsQuestion> metaAsQuestionList1 = (List<MetaAsQuestion>) null;
        List<MetaAsQuestion> metaAsQuestionList2 = (List<MetaAsQuestion>) null;
        List<MetaAsQuestion> statementsAscendant = (List<MetaAsQuestion>) null;
        new AttributesService((AttributesManager) new AttributesManager()).GetStatementsAvailable(require.Engine, termId, out statementsTerm, out metaAsQuestionList1, out metaAsQuestionList2, out statementsAscendant);
        // The anonymous object's property names become the JSON keys clients read, so renaming
        // them changes the response contract.
        return this.StatusCode(200, (object) new
        {
          atributesSimple = metaAsQuestionList1,
          statements = statementsAscendant,
          atributesAscendant = metaAsQuestionList2,
          atributesTerm = statementsTerm
        });
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// The service builds and stores the statement from the posted attribute and returns the stored
  /// MetaAsQuestion, which is echoed back and named in the audit line.
  /// </summary>
  [Debug]
  [HttpPost("setStatement")]
  public ObjectResult AddStatement(
    string sessionId,
    int termId,
    [FromBody] MetaAsQuestion attribute)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    MetaAsQuestion metaAsQuestion = (MetaAsQuestion) null;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term) && attribute != null && !string.IsNullOrEmpty(attribute.id))
      {
        AttributesService attributesService = new AttributesService((AttributesManager) new AttributesManager());
        metaAsQuestion = attributesService.AddStatement(attribute, term, require.Engine);
        ServiceSession session;
        // The session is fetched again only to read the user name for the audit line.
        SessionManager.GetSession<ServiceSession>(sessionId, out session);
        // The timestamp uses local time as MM/dd/yyyy HH:mm:ss, and the language falls back to the
        // engine's pivot language when the term has none.
        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + ((BaseCakeSession) session).UserName + "' has inserted the Factsheet Question '" + metaAsQuestion.question + "' to the term '" + term.NormalizedName + "' in '" + (term.Language ?? require.Engine.PivotLanguage)?.ToString() + "' language.");
        return this.StatusCode(200, (object) metaAsQuestion);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// Statements live together in the first meta tagged "Statement", whose value is a serialized
  /// dictionary keyed by statement id; this removes one entry, writes the dictionary back into the
  /// same meta and saves its artifact.
  /// </summary>
  [Debug]
  [HttpDelete("removeStatement")]
  public ObjectResult RemoveStatement(string sessionId, string termId, string attributeId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    MetaAsQuestion metaAsQuestion = (MetaAsQuestion) null;
    try
    {
      int result;
      int.TryParse(termId, out result);
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(result, out term) && !string.IsNullOrWhiteSpace(attributeId))
      {
        // Only the first meta with the tag "Statement" is searched, and the comparison is
        // case-sensitive.
        Meta meta = term.GetMetasOfThisTerm(true).Where<Meta>((Func<Meta, bool>) (m => string.Compare("Statement", m.TagAsString) == 0)).FirstOrDefault<Meta>();
        if (meta != null && meta.Artifact != null)
        {
          Dictionary<string, MetaAsQuestion> dictionary = meta.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>(true);
          // A missing key leaves the stored value untouched and writes no audit line.
          if (dictionary.ContainsKey(attributeId))
          {
            metaAsQuestion = dictionary[attributeId];
            dictionary.Remove(attributeId);
            bool errored;
            // Assigning ValueAsString changes the existing meta in place instead of deleting and
            // recreating it as SetAttributes does.
            meta.ValueAsString = dictionary.Serialize(true, out errored);
            meta.Artifact?.SaveIncremental();
            ServiceSession session;
            SessionManager.GetSession<ServiceSession>(sessionId, out session);
            CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + ((BaseCakeSession) session).UserName + "' has removed the Factsheet Question '" + metaAsQuestion.question + "' from the term '" + term.NormalizedName + "' in '" + (term.Language ?? require.Engine.PivotLanguage)?.ToString() + "' language.");
          }
        }
        // metaAsQuestion stays null when there is no Statement meta or no such key, so a 200 with
        // a null body means nothing was removed.
        return this.StatusCode(200, (object) metaAsQuestion);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// Returns the term's attributes as built by the service, unlike GetAttributes, which returns raw
  /// meta strings.
  /// </summary>
  [Debug]
  [HttpGet("getAttributeForTerm")]
  public ObjectResult GetAttributesForTerm(string sessionId, int termId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term))
      {
        AttributesService attributesService = new AttributesService((AttributesManager) new AttributesManager());
        List<MetaAsAttribute> attributes = attributesService.GetAttributes(require.Engine, term);
        return this.StatusCode(200, (object) attributes);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// As in GetStatementsAvailable, the out lists are mapped by position: the first goes to
  /// atributesSimple, the second to attributeTerm, the third to attributeAncestorsDescendants and
  /// the fourth to atributesAscendant.
  /// </summary>
  [Debug]
  [HttpGet("getAvailableAttributeForTerm")]
  public ObjectResult GetAttributesForTermAvailable(string sessionId, int termId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term))
      {
        List<MetaAsAttribute> attributesTerm = (List<MetaAsAttribute>) null;
        List<MetaAsAttribute> metaAsAttributeList1 = (List<MetaAsAttribute>) null;
        List<MetaAsAttribute> attributesAncestorsDescendants = (List<MetaAsAttribute>) null;
        List<MetaAsAttribute> attributesAscendant = (List<MetaAsAttribute>) null;
        new AttributesService((AttributesManager) new AttributesManager()).GetAttributesAvailable(require.Engine, term, out attributesTerm, out metaAsAttributeList1, out attributesAncestorsDescendants, out attributesAscendant);
        return this.StatusCode(200, (object) new
        {
          attributeTerm = metaAsAttributeList1,
          atributesAscendant = attributesAscendant,
          attributeAncestorsDescendants = attributesAncestorsDescendants,
          atributesSimple = attributesTerm
        });
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// The service receives the session id as well as the term and returns the stored
  /// MetaAsAttribute, whose description is named in the audit line.
  /// </summary>
  [Debug]
  [HttpPost("setAttributeForTerm")]
  public ObjectResult AddAtributeForTerm(
    string sessionId,
    int termId,
    [FromBody] MetaAsAttribute attribute)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(termId, out term) && attribute != null && !string.IsNullOrEmpty(attribute.id))
      {
        AttributesService attributesService = new AttributesService((AttributesManager) new AttributesManager());
        MetaAsAttribute metaAsAttribute = attributesService.AddAtributeForTerm(sessionId, term, attribute);
        ServiceSession session;
        SessionManager.GetSession<ServiceSession>(sessionId, out session);
        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + ((BaseCakeSession) session).UserName + "' has inserted the Factsheet Question '" + metaAsAttribute.description + "' to the term '" + term.NormalizedName + "' in '" + (term.Language ?? require.Engine.PivotLanguage)?.ToString() + "' language.");
        return this.StatusCode(200, (object) metaAsAttribute);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }

  /// <summary>
  /// The same string termId parsing as in RemoveAttribute applies; the service returns the removed
  /// attribute, which is both logged by its description and sent back.
  /// </summary>
  [Debug]
  [HttpDelete("removeAttributeForTerm")]
  public ObjectResult RemoveAtributeForTerm(string sessionId, string termId, string attributeId)
  {
    DataStore require = (DataStore) null;
    string errorMessage = string.Empty;
    try
    {
      int result;
      int.TryParse(termId, out result);
      Term term;
      if (SessionManager.CheckRequestParameters(sessionId, ref require, ref errorMessage, typeof (SessionController)) && require.Engine.Terms.TryGetValue(result, out term) && !string.IsNullOrWhiteSpace(attributeId))
      {
        AttributesService attributesService = new AttributesService((AttributesManager) new AttributesManager());
        MetaAsAttribute objectToDelete = attributesService.RemoveAtributeForTerm(sessionId, term, attributeId);
        ServiceSession session;
        SessionManager.GetSession<ServiceSession>(sessionId, out session);
        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + ((BaseCakeSession) session).UserName + "' has removed the Factsheet Question '" + objectToDelete.description + "' from the term '" + term.NormalizedName + "' in '" + (term.Language ?? require.Engine.PivotLanguage)?.ToString() + "' language.");
        return this.StatusCode(200, (object) objectToDelete);
      }
      else
        return this.StatusCode(400, (object) Resource.ErrorBadParameters);
    }
    catch (Exception ex)
    {
      GenericLog.GetInstance().WriteException(ex);
      return this.StatusCode(500, (object) string.Format("{0}: {1}", (object) Resource.ErrorOcurred, (object) ex.Message));
    }
  }
}
