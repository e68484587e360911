/*
 * Handles HTTP requests under the "term" route for the terms held in a session's DataStore engine:
 * counting and paging terms, building breadcrumbs, updating terms, adding hierarchical terms and
 * translations, and bulk maintenance actions that rewrite or reset the metas attached to each
 * term. Every action first passes the session id, plus any required inputs, to
 * SessionManager.CheckRequestParameters, which fills dataStore and errorMessage; a failed check
 * gives a 400 response. Any exception is turned into a 500 response carrying its message, and most
 * actions also log it through GenericLog. The POST actions read the raw request body as JSON and
 * take their parameters from its top-level "body" object. Translation creation for the same
 * original term is serialized across requests through a static lock table.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Engine.Enums;
using Cake.Services.Core;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Kernel.BLL.Vocabulary;
using Cake.Services.Core.Managers;
using Cake.Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Properties;
using knowledgeMANAGER.Services.Utils;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using CoreResource = Cake.Services.Core.Properties.Resource;
using CoreTermController = Cake.Services.Core.Controllers.TermController;

namespace knowledgeMANAGER.Services.Core.Controllers
{
	[Route("term")]
	public class TermController : Controller
	{
		#region Miembros

		/// <summary>
		/// Shared by all requests because it is static: maps a term's InternalCode to the Term
		/// object that AddTranslation locks on, so concurrent translations of one original term run
		/// one at a time while different terms proceed in parallel.
		/// </summary>
		private static readonly Dictionary<int, Term> TermLocks = new Dictionary<int, Term>();
		/// <summary>
		/// Guards every read and write of TermLocks, because Dictionary is not safe for concurrent
		/// access; it is held only briefly and never during the translation work itself.
		/// </summary>
		private static readonly object LockDictionary = new object();

		#endregion

		/// <summary>
		/// Returns {count} with the number of terms in the session engine, excluding variability
		/// terms.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("getNumberOfTerms")]
		[Display(Description = "TermGetNumberOfTermsDescription")]
		public ObjectResult GetNumberOfTerms(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var count = dataStore.Engine.Terms.Values
										.Where(t => !t.IsVariabilityTerm) // We must not include variability terms as they will be included inside their root business term.
										.Count();

					if (count > -1)
						result = StatusCode(200, new { count });
					else
						result = StatusCode(500, string.Format(string.Format(Resource.ErrorTermsNotFound)));
				}
				else
					result = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Returns the session's terms sorted by NormalizedNameFormat, optionally paged: first is a
		/// 1-based start position and amount is the page size. With both at zero or below, the
		/// whole sorted list is returned; if only one of them is positive, the response is 400.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("getTerms")]
		[Display(Description = "TermGetTermsDescription")]
		public ObjectResult GetTerms(string sessionId, int first, int amount)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					// Sorting before paging gives the same order on every call, so consecutive
					// pages neither overlap nor skip terms as long as the term set is unchanged.
					List<Term> terms = dataStore.Engine.Terms.Values.OrderBy(t => t.NormalizedNameFormat).ToList();

					if (terms != null)
					{
						if (first > 0 || amount > 0)
						{
							if (first > 0 && amount > 0)
							{
								// The tail is cut first so the head indices stay valid. Example
								// with 10 terms, first=3, amount=4: lastIndexToRemove=6,
								// remainder=4, so indices 6..9 go and 6 remain; the next step
								// removes 2 from the front, leaving original positions 3..6.
								int lastIndexToRemove = (first + amount) - 1;
								int remainder = terms.Count() - lastIndexToRemove;
								if (remainder > 0)
									terms.RemoveRange(lastIndexToRemove, remainder);
								// Math.Min keeps the range inside the list when first is past the
								// end: with 10 terms, first=12, amount=2 the tail step removes
								// nothing (remainder is -3), and this removes all 10, giving an
								// empty page.
								terms.RemoveRange(0, Math.Min(first - 1, terms.Count));
							}
							else
								result = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
						}

						// Satisfies the parameters
						if (result == null)
							result = StatusCode(200, terms);
					}
					else
						result = StatusCode(500, string.Format(Resource.ErrorTermsNotFound));
				}
				else
					result = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Returns a list of breadcrumb paths, each a list of terms, for term id within the
		/// relationship type named rshpTypeName. An unknown id gives 200 with an empty list. A
		/// blank or unresolved type name, or no path found, gives a single breadcrumb holding only
		/// the term.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("getBreadCrumb")]
		[Display(Description = "TermGetBreadCrumbDescription")]
		public ObjectResult GetBreadCrumb(string sessionId, int id, string rshpTypeName)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), id))
				{
					dataStore.Engine.Terms.TryGetValue(id, out Term term);
					List<List<Term>> breadCrumb = new List<List<Term>>();
					if (term != null)

					{
						SemanticItem semantic = null;
						if (!string.IsNullOrWhiteSpace(rshpTypeName))
							semantic = dataStore.Engine.SemanticItemFromName(rshpTypeName, true);

						// 1. Calcular todos los paths posibles hasta el top
						if (semantic != null)
						{
							// Looks up the term's knowledge elements within that relationship
							// type; termKE, when set, is preferred over the first element of q as
							// the starting point for the thesaurus paths.
							var q = dataStore.Engine.SCM_GetKEsForATermInRSHPType(term, semantic, out KE termKE);
							if ((q != null && q.Count() > 0) || termKE != null)
							{
								List<List<KE>> paths = dataStore.Vocabulary.ThesaurusRepository.GetBreadCrumb(termKE ?? q.First(), semantic);
								if (paths?.Count > 0)
								{
									foreach (var path in paths)
									{
										List<Term> breadCrumbTerms = new List<Term>();
										// Each KE in a path is replaced by its Term; paths that
										// end up empty are not added, so they cannot make the
										// fallback below be skipped.
										foreach (KE ke in path)
										{
											breadCrumbTerms.Add(ke.Term);
										}
										if (breadCrumbTerms.Count > 0)
											breadCrumb.Add(breadCrumbTerms);
									}
								}
							}
						}

						// 2. si no se encontró ninguno agregar el termino solo como breadCrumb
						if (breadCrumb.Count == 0)
						{
							breadCrumb.Add(new List<Term> { term });
						}
					}

					result = StatusCode(200, breadCrumb);
				}
				else
					result = StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Collects the translation of pivotTerm for each language in the engine, leaving out
		/// languages with no translation and translations whose state is Deleted. The result is an
		/// empty list, never null, when pivotTerm is null or the engine has no languages.
		/// </summary>
		List<Term> GetTermTranslations(Term pivotTerm, DataStore dt)
		{
			List<Term> termsTranslations = new List<Term>();
			List<Language> languages = dt.Engine.Languages.Values?.ToList();

			//Si el termino es valido o el lenguaje en el que se encuentra.
			if (pivotTerm != null && languages?.Count>0)
			{
				Term translation = null;
				foreach (Language lang in languages)
				{
					translation =  pivotTerm.GetTranslationTerm(lang);
					if (translation != null && translation.State != CAKEElementState.Deleted)
					{
						termsTranslations.Add(translation);
					}
				}
			}
			return termsTranslations;
		}

		/// <summary>
		/// Updates an existing term from a JSON body shaped as body.sessionId, body.term.{id, name,
		/// scopeNote, scopeNoteB, freeText, freeTextB, source, sourceURL, historyNote},
		/// body.clusters (array) and body.termTag. On success it returns the term object and writes
		/// an audit line naming the user, term and language.
		/// </summary>
		[DoneAll]
		[HttpPost]
		[Route("updateTerm")]
		[Display(Description = "")]
		public ObjectResult UpdateTerm()
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				string data;
				// The body stream is read synchronously into a string in one go before parsing;
				// the reader is disposed right after reading.
				using (var reader = new StreamReader(Request.Body))
				{
					data = reader.ReadToEnd();
				}

				// Get parameters from the request.
				dynamic body = JsonConvert.DeserializeObject<dynamic>(data).body;

				string sessionId = body.sessionId;
				string id = body.term.id;
				string name = body.term.name;
				string searchString = body.term.scopeNote;
				string searchStringB = body.term.scopeNoteB;

				string freeText = body.term.freeText;
				string freeTextB = body.term.freeTextB;

				string source = body.term.source;
				string sourceURL = body.term.sourceURL;
				List<string> dataGroups;
				try
				{
					// If clusters is absent or is not an array, the exception is swallowed and
					// dataGroups stays null, which is then handed to GetClusters as is.
					dataGroups = ((JArray)body.clusters).Select(token => token.ToString()).ToList();
				}
				catch { dataGroups = null; }

				string historyNote = body.term.historyNote;
				string termTag = body.termTag;

				// An id that does not parse leaves databaseCode at 0, which is then checked by
				// CheckRequestParameters and looked up in Terms like any other code.
				_ = int.TryParse(id, out int databaseCode);
				string jsonMetaAttribute = JsonConvert.SerializeObject(new { source, sourceURL });
				string errorUpdateMessage = null;

				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), databaseCode))
				{
					dataStore.Engine.Terms.TryGetValue(databaseCode, out Term term);

					if (term != null)
					{
						var clusters = SuggestionsRepository.GetClusters(dataStore.Engine, dataGroups);
						// The term tag is resolved against the existing term's Kind, so the tag
						// lookup matches the kind of term being edited.
						var retains = SuggestionsRepository.GetTermTag(dataStore.Engine, termTag, term.Kind);
						if (CoreTermController.CreateOrUpdateTerm(term, dataStore.Vocabulary, name, retains, clusters, searchString, searchStringB,
								freeText, freeTextB, jsonMetaAttribute, historyNote, out errorUpdateMessage, out Term updatedTerm))
						{
							//Si se cambió un termino de pivot, las traducciones deben marcarse como pendiente validar.
							if(term.IsPivotLanguage())
							{
								// When a pivot-language term changes, its translations that were
								// Accepted or Translated are set to OutOfDate and saved one by
								// one; translations in any other status are left unchanged, and
								// the Save results are ignored.
								List<Term> termsTranslations = GetTermTranslations(term, dataStore);

								if (termsTranslations?.Count > 0)
								{
									foreach (Term tTermTranslated in termsTranslations)
									{
										if (tTermTranslated.Status == TermStatus.Accepted || tTermTranslated.Status == TermStatus.Translated)
										{
											tTermTranslated.Status = TermStatus.OutOfDate;
											_ = tTermTranslated.Save();
										}
									}
								}
							}

							// The session is fetched again only to get the user name for the audit
							// line; the language falls back to the engine's pivot language when
							// the term has none.
							SessionManager.GetSession(sessionId, out ServiceSession serviceSession);
							CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + serviceSession.UserName
																				  + "' has edited the term '" + name
																				  + "' in '" + (term.Language ?? dataStore.Engine.PivotLanguage)
																				  + "' language.");

							result = StatusCode(200, term);
						}
						else
							result = StatusCode(500, string.Format(CoreResource.TermNotUpdated, name) + errorUpdateMessage);
					}
					else
						result = StatusCode(500, string.Format(CoreResource.TermNotUpdated, name) + errorUpdateMessage);
				}
				else
					result = this.StatusCode(400, string.Format(CoreResource.TermNotUpdated, name) + errorUpdateMessage);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Creates a new term from body fields sessionId, semantic, languageId, parentId, term (the
		/// name), scopeNote, scopeNoteB, source, sourceURL, clusters, historyNote and termTag, and
		/// optionally links it under a parent term. The response is 200 with the new term once it
		/// is created, even if the link step is skipped.
		/// </summary>
		[Debug]
		[HttpPost]
		[Route("addHierarchicalTerm")]
		[Display(Description = "")]
		public ObjectResult AddHierarchicalTerm()
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				string data;
				using (var reader = new StreamReader(Request.Body))
				{
					data = reader.ReadToEnd();
				}

				// Get parameters from the request.
				dynamic body = JsonConvert.DeserializeObject<dynamic>(data).body;

				string sessionId = body.sessionId;
				string semanticRelationship = body.semantic;
				string nodeId = body.languageId;
				string parentId = body.parentId;
				string name = body.term;
				string searchString = body.scopeNote;
				string searchStringB = body.scopeNoteB;
				string source = body.source;
				string sourceURL = body.sourceURL;

				List<string> dataGroups;
				try
				{
					dataGroups = ((JArray)body.clusters).Select(token => token.ToString()).ToList();
				}
				catch { dataGroups = null; }

				string historyNote = body.historyNote;
				string termTag = body.termTag;
				string id = string.Empty;
				string jsonMetaAttribute = JsonConvert.SerializeObject(new { source, sourceURL });

				Language languageParent = null;
				int languageParentJC;

				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), nodeId, name))
				{
					languageParent = null;
					// An unparsable or unknown language id leaves languageParent null, and the
					// term is then created in the engine's pivot language.
					if (int.TryParse(nodeId, out languageParentJC))
						_ = dataStore.Engine.LanguageFromJC(languageParentJC, out languageParent);

					var clusters = SuggestionsRepository.GetClusters(dataStore.Engine, dataGroups);
					// A new term has no kind yet, so the tag is resolved against the engine's noun
					// type.
					var retains = SuggestionsRepository.GetTermTag(dataStore.Engine, termTag, dataStore.Engine.NounType);
					// On failure the out id is appended to the error text of the 500 response.
					if (CoreTermController.CreateOrUpdateTerm(dataStore.Vocabulary, name, retains, clusters, languageParent ?? dataStore.Engine.PivotLanguage,
									  searchString, searchStringB, jsonMetaAttribute, historyNote, out id, out Term term))
					{
						SessionManager.GetSession(sessionId, out ServiceSession serviceSession);
						GenericLog.GetInstance().WriteEntry(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + serviceSession.UserName
																		  + "' has inserted the term '" + name
																		  + "' in '" + (languageParent ?? dataStore.Engine.PivotLanguage)
																		  + "' language.");

						// Create the hierarchical level
						if (!string.IsNullOrEmpty(semanticRelationship) && !string.IsNullOrEmpty(parentId))
						{
							// The relationship is added only when the semantic name and parentId
							// are both given, parentId parses, the parent term exists and the
							// semantic name resolves; any miss skips the link without changing the
							// response.
							if (int.TryParse(parentId, out int parentIdNumber))
							{
								if (dataStore.Engine.Terms.TryGetValue(parentIdNumber, out Term parentTerm))
								{
									SemanticItem semantic = dataStore.Engine.SemanticItemFromName(semanticRelationship, true);

									if (semantic != null)
									{
										// The parent term is passed before the new term, placing
										// the new term under the parent in that relationship;
										// SaveIncremental then persists the change.
										dataStore.Vocabulary.ThesaurusRepository.RSHP_Add(semantic, null, 0, parentTerm, term);
										dataStore.Engine.DomainArtifact.SaveIncremental();
									}
								}
							}
						}

						result = StatusCode(200, term);
					}
					else
						result = this.StatusCode(500, string.Format(CoreResource.TermNotAdded, name) + id);
				}
				else
					result = this.StatusCode(400, string.Format(CoreResource.TermNotUpdated, name) + id);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Creates or updates the translation of term id into language languageId using body fields
		/// sessionId, id, languageId, name, scopeNote, scopeNoteB, source, sourceURL and
		/// historyNote. Returns the translation term, or 500 when either id does not parse, the
		/// term or language is not found, or the core call fails.
		/// </summary>
		[Debug]
		[HttpPost]
		[Route("addTermTranslation")]
		[Display(Description = "")]
		public ObjectResult AddTranslation()
		{
			ObjectResult result = null;
			Term translationTerm = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				string data;
				using (var reader = new StreamReader(Request.Body))
				{
					data = reader.ReadToEnd();
				}

				// Get parameters from the request.
				dynamic body = JsonConvert.DeserializeObject<dynamic>(data).body;

				string sessionId = body.sessionId;
				string id = body.id;
				string languageId = body.languageId;
				string name = body.name;
				string searchString = body.scopeNote;
				string searchStringB = body.scopeNoteB;
				string source = body.source;
				string sourceURL = body.sourceURL;

				string historyNote = body.historyNote;
				string jsonMetaAttribute = JsonConvert.SerializeObject(new { source, sourceURL });
				string errorCreatingMessage = null;

				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController), id, languageId, name))
				{
					Language targetLang = null;
					if (int.TryParse(id, out int idOriginalTermJc) && int.TryParse(languageId, out int targetLangJC) &&
						dataStore.Engine.Terms.TryGetValue(idOriginalTermJc, out Term termOriginalTerm) &&
						 dataStore.Engine.LanguageFromJC(targetLangJC, out targetLang) && termOriginalTerm != null && targetLang != null)
					{
						// Obtiene el diccionario de bloqueo
						lock (LockDictionary)
						{
							// Verifica si el termino tiene bloqueo
							if (!TermLocks.ContainsKey(termOriginalTerm.InternalCode))
							{
								// Agrega el bloqueo al termino.
								TermLocks[termOriginalTerm.InternalCode] = termOriginalTerm;
							}
						}
						// The Term stored in TermLocks is used as the monitor, so two requests for
						// the same original term wait here for each other, while LockDictionary is
						// already released.
						lock (TermLocks[termOriginalTerm.InternalCode])
						{
							// The core call reports failure through its return value and
							// errorCreatingMessage, which becomes the body of the 500 response.
							if (CoreTermController.CreateOrUpdateTermTranslation(termOriginalTerm, targetLang, dataStore, name, searchString, searchStringB, jsonMetaAttribute, historyNote, out errorCreatingMessage, out translationTerm))
							{
								SessionManager.GetSession(sessionId, out ServiceSession serviceSession);
								CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " The user '" + serviceSession.UserName
																					  + "' has inserted the translation '" + name
																					  + "' in '" + (targetLang ?? dataStore.Engine.PivotLanguage)
																					  + "' language.");

								result = StatusCode(200, translationTerm);
							}
							else
								result = this.StatusCode(500, errorCreatingMessage);
						}
						// Verifica si el termino todavia tiene bloqueo y lo libera
						lock (LockDictionary)
						{
							if (TermLocks.ContainsKey(termOriginalTerm.InternalCode))
							{
								TermLocks.Remove(termOriginalTerm.InternalCode);
							}
						}
					}
					else
						result = this.StatusCode(500, string.Format(string.Format(CoreResource.TermNotFound, idOriginalTermJc), idOriginalTermJc) + errorCreatingMessage);
				}
				else
					result = this.StatusCode(400, string.Format(CoreResource.TermNotUpdated, name) + errorCreatingMessage);
			}
			catch (Exception e)
			{
				GenericLog.GetInstance().WriteException(e);

				result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Migrates question-like metas into one "Statement" meta per term. Every meta whose value
		/// deserializes as a MetaAsQuestion is marked visible and merged, keyed by its id, into the
		/// dictionary stored in the Statement meta. The merged meta is then created or rewritten,
		/// and all merged metas are deleted at the end with one engine Save.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("migrate")]
		public ObjectResult MigrateTermMetasToDictionary(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var terms = dataStore.Engine.Terms.Values.ToHashSet();
					Meta metaResult;
					List<Meta> metasTermSearcher;
					List<Meta> metasToRemove = new List<Meta>();
					foreach (var term in terms)
					{
						var metasForDict = new Dictionary<string, MetaAsQuestion>();
						// Picks the first meta whose tag equals "Statement" according to
						// string.Compare; its value is expected to be a serialized dictionary of
						// MetaAsQuestion keyed by id.
						metaResult = term.GetMetasOfThisTerm()?.Distinct().FirstOrDefault(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0);

						if (metaResult != null)
						{
							try
							{
								// A value that fails to deserialize is ignored, and finally
								// guarantees a non-null dictionary, so a broken Statement meta
								// gets overwritten with the merged entries rather than stopping
								// the migration.
								metasForDict = metaResult.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();
							}
							catch { }
							finally
							{
								if (metasForDict == null)
									metasForDict = new Dictionary<string, MetaAsQuestion>();
							}
						}

						metasTermSearcher = term.GetMetasOfThisTerm()?.ToList();

						if (metasTermSearcher?.Count > 0)
						{
							foreach (var metaAssertionObj in metasTermSearcher)
							{
								MetaAsQuestion metaToTransform = null;
								try
								{
									metaToTransform = metaAssertionObj.ValueAsString.Deserialize<MetaAsQuestion>();
								}
								catch { }
								if (metaToTransform != null)
								{
									// Add the final value to the parent dictionary.
									metaToTransform.isVisible = true;
									// Later metas with the same id replace earlier entries; for
									// example two metas both with id "q1" leave only the second in
									// the dictionary.
									if (!metasForDict.ContainsKey(metaToTransform.id))
									{ metasForDict.Add(metaToTransform.id, metaToTransform); }
									else
									{ metasForDict[metaToTransform.id] = metaToTransform; }

									// Remove the meta associated with the term.
									metasToRemove.Add(metaAssertionObj);
								}
							}
							if (metasForDict?.Count > 0)
							{
								// With no existing Statement meta a new one is created on the
								// term; otherwise its value is replaced and saved through its
								// artifact.
								if (metaResult == null && metasTermSearcher?.Count > 0)
								{
									// We have to create the meta.
									term.CreateSimpleMetaInThisTerm("Statement", metasForDict.Serialize(true, out bool _), true);
								}
								else
								{
									// Serealize the string.
									metaResult.ValueAsString = metasForDict.Serialize(true, out bool _);
									metaResult.Artifact?.SaveIncremental();
								}
							}
						}
					}

					// Deletions wait until every term is processed, so no term's meta list changes
					// while it is being read; a single engine Save then persists them.
					if (metasToRemove?.Count > 0)
					{
						foreach (Meta metaVar in metasToRemove)
						{
							metaVar.Delete();
						}
						dataStore.Engine.Save();
					}

					result = this.StatusCode(200, true);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				// Unlike the earlier actions, exceptions here are returned but not written to
				// GenericLog.
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Sets isVisible to false on every entry of each term's Statement dictionary and saves the
		/// meta. Terms without a Statement meta, with an empty dictionary or with a value that
		/// fails to parse are skipped without error.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("makeInvisible")]
		public ObjectResult MakeInvisible(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var terms = dataStore.Engine.Terms.Values.ToHashSet();
					Meta metaResult;
					foreach (var term in terms)
					{
						var metasForDict = new Dictionary<string, MetaAsQuestion>();
						metaResult = term.GetMetasOfThisTerm()?.Distinct().FirstOrDefault(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0);

						if (metaResult != null)
						{
							try
							{
								metasForDict = metaResult.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();

								if (metasForDict?.Values?.Count > 0)
								{
									foreach (var metaAssertionObj in metasForDict.Values)
									{
										metaAssertionObj.isVisible = false;
									}
									// Serealize the string.
									metaResult.ValueAsString = metasForDict.Serialize(true, out bool _);
									metaResult.Artifact?.SaveIncremental();
								}
							}
							catch { }
						}
					}

					result = this.StatusCode(200, true);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Empties the "AttributeForTerm" dictionary of each term that has one, storing the
		/// serialized empty dictionary while keeping the meta itself. Metas that are already empty
		/// or fail to parse are left untouched.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("removeAttributes")]
		public ObjectResult RemoveAttributes(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var terms = dataStore.Engine.Terms.Values.ToHashSet();
					Meta metaResult;
					foreach (var term in terms)
					{
						var metasForDict = new Dictionary<string, MetaAsAttribute>();
						metaResult = term.GetMetasOfThisTerm()?.Distinct().FirstOrDefault(metaToFind => string.Compare("AttributeForTerm", metaToFind.TagAsString) == 0);

						if (metaResult != null)
						{
							try
							{
								metasForDict = metaResult.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();

								if (metasForDict?.Values?.Count > 0)
								{
									metasForDict.Clear();
									// Serealize the string.
									metaResult.ValueAsString = metasForDict.Serialize(true, out bool _);
									metaResult.Artifact?.SaveIncremental();
								}
							}
							catch { }
						}
					}

					result = this.StatusCode(200, true);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Read-only check that returns the set of terms whose CheckLanguageConsistency returns
		/// false; it returns 200 with an empty set when every term passes.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("checkLanguageConsistency")]
		public ObjectResult CheckLanguageConsistency(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var terms = dataStore.Engine.Terms.Values.ToHashSet();
					var inconsistentTerms = new HashSet<Term>();
					foreach (var term in terms)
					{
						if(!term.CheckLanguageConsistency())
						{
							inconsistentTerms.Add(term);
						}	
					}
					result = StatusCode(200, inconsistentTerms);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}

		/// <summary>
		/// Resets the Status of every question entry stored in each term's Statement meta to Draft;
		/// the Status of the terms themselves is not changed here. Unparsable metas are skipped
		/// without error.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("setStatus")]
		public ObjectResult setStatusByDefault(string sessionId)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					var terms = dataStore.Engine.Terms.Values.ToHashSet();
					Meta metaResult;
					foreach (var term in terms)
					{
						var metasForDict = new Dictionary<string, MetaAsQuestion>();
						metaResult = term.GetMetasOfThisTerm()?.Distinct().FirstOrDefault(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0);

						if (metaResult != null)
						{
							try
							{
								metasForDict = metaResult.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();

								if (metasForDict?.Values?.Count > 0)
								{
									foreach (var metaAssertionObj in metasForDict.Values)
									{
										metaAssertionObj.Status = TermStatus.Draft;
									}

									// Serealize the string.
									metaResult.ValueAsString = metasForDict.Serialize(true, out bool _);
									metaResult.Artifact?.SaveIncremental();
								}
							}
							catch { }
						}
					}

					result = this.StatusCode(200, true);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}
		/// <summary>
		/// Moves terms from Draft to InReview and saves each one. Terms in any other status are
		/// left alone.
		/// </summary>
		[DoneAll]
		[HttpGet]
		[Route("setAllTermsInReview")]
		public ObjectResult setAllTermsInReview(string sessionId, int langJC)
		{
			ObjectResult result = null;
			DataStore dataStore = null;
			string errorMessage = string.Empty;

			try
			{
				if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errorMessage, typeof(SessionController)))
				{
					// Candidates start as the non-null, non-synonym terms that take part in the
					// "organizational" relationship type.
					var semanticOrg = dataStore.Engine.SemanticItemFromName("organizational", true);
					var organizationalTerms = dataStore.Engine.SCM_GetAllTermsForRelationship_Type(semanticOrg);
					var terms = organizationalTerms?.Where(term => term != null).Where(term => !term.IsSynonym);

					var scopeTerms = dataStore.Engine.LanguageFromJC(langJC).Terms();

					// When langJC is 99, the organizational candidates are narrowed to those also
					// in that language's terms; for any other value, all terms of that language
					// are used and the organizational list is ignored.
					if (langJC == 99)
						terms = terms.Where(orgTerm => scopeTerms.Contains(orgTerm));
					else
						terms = scopeTerms;

					foreach (Term term in terms)
					{
						if (term != null && term.Status == TermStatus.Draft)
						{
							try
							{
								term.Status = TermStatus.InReview;
								// Each term is saved on its own with a null transaction; a failing
								// save is swallowed so the remaining terms are still processed and
								// the response stays 200.
								term.Save(true, (System.Data.IDbTransaction)null);
							}
							catch { }
						}
					}

					result = this.StatusCode(200, true);
				}
				else
					result = this.StatusCode(400, string.IsNullOrEmpty(errorMessage) ? Resource.ErrorBadParameters : errorMessage);
			}
			catch (Exception e)
			{
				result = this.StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
			}

			return result;
		}
	}
}
