/*
 * Lets a client set and read a review status (None, In Review, Verified, Rejected) on a term, on
 * one of a term's statements, or on one of its attributes. The three POST actions read a JSON
 * body, check the session, find the term in the session's engine, map a status code string onto a
 * TermStatus, write the item back, log the change with the user name and return the term. The
 * three GET actions take query parameters, check the session the same way and return only the
 * stored status. Every action returns 404 when the session check or a lookup fails and 500 with
 * the exception message when anything throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Cake.Services.Core.Controllers;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Utils;
using knowledgeMANAGER.Services.Properties;
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using knowledgeMANAGER.Services.Services;
using Cake.Services.Core.DataModel;
using Cake.DomainReuser.BLL;
using DevExpress.Data.Extensions;

namespace knowledgeMANAGER.Services.Controllers
{

    /// <summary>
    /// Derives from the plain MVC Controller and keeps no fields, so each action builds all its
    /// state from the request and the session store on every call.
    /// </summary>
    public class QualitycheckController : Controller
    {
         /// <summary>
         /// Expects a body shaped like {"body":{"sessionId":"...","termId":"42","status":"2"}},
         /// with the values read from the nested "body" object and not from the top level.
         /// </summary>
         [HttpPost]
        [Route("setQualityCheck")]  
        public ObjectResult POSTQualitycheck()
        {
            // Each branch below sets returnValue exactly once, and the single return at the end
            // hands it back.
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
               
                string requestData;
                // Disposing the reader also closes the request stream, so the body can be read
                // only once in this action.
                using (StreamReader streamReader = new StreamReader(Request.Body))
                {
                    requestData = streamReader.ReadToEnd();
                }

                // A body without a top-level "body" property yields null here, and reading its
                // members then throws, which ends in the 500 branch.
                dynamic body = JsonConvert.DeserializeObject<dynamic>(requestData).body;

                string sessionId = body.sessionId;
                string termIdAsString = body.termId;
                string statusAsString = body.status;

                // If termId is missing or not a number, TryParse leaves termId at 0 and the lookup
                // below runs with 0.
                int termId;
                int.TryParse(termIdAsString, out termId);

               // On success this call fills dataStore through its ref parameter; everything after
               // it uses dataStore.Engine and so depends on the check passing first.
               if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    // Terms are keyed by their integer id, so "42" in the body finds the term with
                    // id 42.
                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {
                        // Holds the readable label for the log line only; it stays "None" whenever
                        // the default branch is taken.
                        string status = "None";
                        // Compares the raw string, so only "1", "2" and "3" match; "01", " 2" or
                        // an empty value all fall through to the default case.
                        switch (statusAsString) {
                            case "1":
                                //In Review
                               term.Status = TermStatus.InReview;
                               status = "In Review";
                               break;
                            case "2":
                                //Verified
                                term.Status = TermStatus.Verified;
                                status = "Verified";
                                break;
                            case "3":
                                //Rejected
                                term.Status = TermStatus.Rejected;
                                status = "Rejected";
                                break;
                            // An unknown status code is not rejected: it resets the term to
                            // TermStatus.None and still saves and logs the change.
                            default:
                                term.Status = TermStatus.None;
                                break;
                        }

                        // Persists the term only after its Status has been set, so the saved term
                        // carries the new value.
                        term.Save();
                        ServiceSession session;
                        // Fetches the session again only to get the user name for the audit line.
                        SessionManager.GetSession<ServiceSession>(sessionId, out session);

                        // The language shown falls back to the engine's pivot language when the
                        // term has none, so every line names a language.
                        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") +
                                                                        " The user '" + session.UserName + "' has changed the Status of the term '" + term.NormalizedName + "' to '" + status + "' in '" + (term.Language ?? dataStore.Engine.PivotLanguage) + "' language.");

                        // Returns the whole updated term, not just the status, so the client can
                        // refresh it directly.
                        returnValue = StatusCode(200, term);
                    }
                    else
                    {
                        // Reached when the session is valid but no term has the parsed id.
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception before replying; the client receives only its message
                // text.
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }

        /// <summary>
        /// Binds sessionId and termId from the query string; a missing or non-numeric termId binds
        /// to 0.
        /// </summary>
        [HttpGet]
        [Route("getQualityCheck")]   
        public ObjectResult GETQualitycheck(string sessionId, int termId)
        {
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    // Uses the same lookup as the POST action, so a term set there is read back
                    // here.
                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {                 
                        // Returns only the TermStatus value, without the term itself.
                        returnValue = StatusCode(200, term.Status);
                    }
                    else
                    {
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }

        /// <summary>
        /// Expects the same nested "body" object as setQualityCheck plus a questionId naming the
        /// statement whose status changes.
        /// </summary>
        [HttpPost]
        [Route("setQuestionsQualityCheck")]  
        public ObjectResult POSTQuestionsQualitycheck()
        {
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
               
                string requestData;
                using (StreamReader streamReader = new StreamReader(Request.Body))
                {
                    requestData = streamReader.ReadToEnd();
                }

                dynamic body = JsonConvert.DeserializeObject<dynamic>(requestData).body;

                string sessionId = body.sessionId;
                string termIdAsString = body.termId;
                string questionIdAsString = body.questionId;
                string statusAsString = body.status;

                // Both ids are parsed, but the statement match below uses questionIdAsString as
                // received.
                int termId, questionId;
                int.TryParse(termIdAsString, out termId);
                int.TryParse(questionIdAsString, out questionId);

               if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {
                        // A new service and manager are built for every request; the statements
                        // come from them and not from the term directly.
                        AttributesService service = new AttributesService(new AttributesManager());
                        List<MetaAsQuestion> questionsOfTerm = service.GetStatements(dataStore.Engine, term);
                        MetaAsQuestion questionToChangeStatus = null;
 
                        // Matches on the statement's string id exactly as sent, so "7" matches an
                        // id of "7" but not "07".
                        questionToChangeStatus = questionsOfTerm.FirstOrDefault(question => question.id == questionIdAsString);

                        string status = "None";
                        // Same mapping as for terms: "1" In Review, "2" Verified, "3" Rejected,
                        // anything else None.
                        switch (statusAsString) {
                            case "1":
                                //In Review
                               questionToChangeStatus.Status = TermStatus.InReview;
                               status = "In Review";
                               break;
                            case "2":
                                //Verified
                                questionToChangeStatus.Status = TermStatus.Verified;
                                status = "Verified";
                                break;
                            case "3":
                                //Rejected
                                questionToChangeStatus.Status = TermStatus.Rejected;
                                status = "Rejected";
                                break;
                            default:
                                questionToChangeStatus.Status = TermStatus.None;
                                break;
                        }

                        // Hands the changed statement back to the service together with its term
                        // and engine, as the term action does with Save.
                        service.AddStatement(questionToChangeStatus, term, dataStore.Engine);
                        ServiceSession session;
                        SessionManager.GetSession<ServiceSession>(sessionId, out session);

                        // The log names the statement id and the term so each change can be traced
                        // back to both.
                        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") +
                                                                        " The user '" + session.UserName + "' has changed the Status of the Statement '" + questionToChangeStatus.id + " on Term " + term.NormalizedName + "' to '" + status + "' in '" + (term.Language ?? dataStore.Engine.PivotLanguage) + "' language.");

                        // Returns the term that owns the statement, not the statement.
                        returnValue = StatusCode(200, term);
                    }
                    else
                    {
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }

        /// <summary>
        /// Binds all three values from the query string; questionId is the numeric id used for the
        /// lookup below.
        /// </summary>
        [HttpGet]
        [Route("getQuestionsQualityCheck")]   
        public ObjectResult GETQuestionsQualitycheck(string sessionId, int termId, int questionId)
        {
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {                 
                        AttributesService service = new AttributesService(new AttributesManager());
                        // Loads the term's statements through the service, as in
                        // setQuestionsQualityCheck.
                        List<MetaAsQuestion> questionsOfTerm = service.GetStatements(dataStore.Engine, term);
                        MetaAsQuestion questionToReturnStatus = null;
 
                        // Looks up the statement by questionId; questionToReturnStatus stays null
                        // when none is found.
                        questionsOfTerm.TryGetValue(questionId, out questionToReturnStatus);

                        if (questionToReturnStatus != null)
                        {
                            returnValue = StatusCode(200, questionToReturnStatus.Status);
                        }
                        else
                        {
                           // Uses a fixed message instead of msgError, since the session check and
                           // term lookup both passed.
                           returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, "Question not found")); 
                        }
                        
                    }
                    else
                    {
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }

        /// <summary>
        /// Expects the same nested "body" object as setQualityCheck plus an attributeId naming the
        /// attribute whose status changes.
        /// </summary>
        [HttpPost]
        [Route("setAttributesQualityCheck")]  
        public ObjectResult POSTAttributesQualitycheck()
        {
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
               
                string requestData;
                using (StreamReader streamReader = new StreamReader(Request.Body))
                {
                    requestData = streamReader.ReadToEnd();
                }

                dynamic body = JsonConvert.DeserializeObject<dynamic>(requestData).body;

                string sessionId = body.sessionId;
                string termIdAsString = body.termId;
                string attributeIdAsString = body.attributeId;
                string statusAsString = body.status;

                int termId, attributeId;
                int.TryParse(termIdAsString, out termId);
                // Both ids are parsed, but the attribute match below uses attributeIdAsString as
                // received.
                int.TryParse(attributeIdAsString, out attributeId);

               if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {
                        // Attributes are read through the same service type as statements, via
                        // GetAttributes.
                        AttributesService service = new AttributesService(new AttributesManager());
                        List<MetaAsAttribute> attributesOfTerm = service.GetAttributes(dataStore.Engine, term);
                        MetaAsAttribute attributeToChangeStatus = null;
 
                        // Compares the attribute's string id with the text sent in the body,
                        // exactly as the statement action does.
                        attributeToChangeStatus = attributesOfTerm.FirstOrDefault(attribute => attribute.id == attributeIdAsString);

                        string status = "None";
                        // Same status mapping as the other two setters; a status of "3" sets
                        // Rejected and logs "Rejected".
                        switch (statusAsString) {
                            case "1":
                                //In Review
                               attributeToChangeStatus.Status = TermStatus.InReview;
                               status = "In Review";
                               break;
                            case "2":
                                //Verified
                                attributeToChangeStatus.Status = TermStatus.Verified;
                                status = "Verified";
                                break;
                            case "3":
                                //Rejected
                                attributeToChangeStatus.Status = TermStatus.Rejected;
                                status = "Rejected";
                                break;
                            default:
                                attributeToChangeStatus.Status = TermStatus.None;
                                break;
                        }

                        // Hands the changed attribute back to the service with its term and
                        // engine.
                        service.AddAttribute(attributeToChangeStatus, term, dataStore.Engine);
                        ServiceSession session;
                        SessionManager.GetSession<ServiceSession>(sessionId, out session);

                        // The audit line uses the same format as the statement change, with
                        // "Attribute" in place of "Statement".
                        CRUDLogUtils.WriteLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") +
                                                                        " The user '" + session.UserName + "' has changed the Status of the Attribute '" + attributeToChangeStatus.id + " on Term " + term.NormalizedName + "' to '" + status + "' in '" + (term.Language ?? dataStore.Engine.PivotLanguage) + "' language.");

                        // Returns the owning term, as the other setters do.
                        returnValue = StatusCode(200, term);
                    }
                    else
                    {
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }

        /// <summary>
        /// Binds sessionId, termId and attributeId from the query string and mirrors
        /// getQuestionsQualityCheck for attributes.
        /// </summary>
        [HttpGet]
        [Route("getAttributesQualitycheck")]   
        public ObjectResult GETAttributesQualitycheck(string sessionId, int termId, int attributeId)
        {
            ObjectResult returnValue = null;
            DataStore dataStore = null;
            string msgError = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msgError, typeof(SessionController)))
                {
                    //It is a valid session, we can proceed.
                    Term term;

                    if (dataStore.Engine.Terms.TryGetValue(termId, out term))
                    {                 
                        AttributesService service = new AttributesService(new AttributesManager());
                        List<MetaAsAttribute> attributesOfTerm = service.GetAttributes(dataStore.Engine, term);
                        MetaAsAttribute attributeToReturnStatus = null;
 
                        // Looks up the attribute by the numeric attributeId;
                        // attributeToReturnStatus stays null when none is found.
                        attributesOfTerm.TryGetValue(attributeId, out attributeToReturnStatus);

                        if (attributeToReturnStatus != null)
                        {
                            // Returns only the attribute's TermStatus.
                            returnValue = StatusCode(200, attributeToReturnStatus.Status);
                        }
                        else
                        {
                           // Reached when the term exists but has no attribute with that id.
                           returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, "Attribute not found")); 
                        }
                        
                    }
                    else
                    {
                        returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                    }
                }
                else
                {
                    //Unknown session, we return the error.
                    returnValue = StatusCode(404, string.Format("{0}: {1}", Resource.ErrorOcurred, msgError));
                }
            }
            catch (Exception ex)
            {
                // Any failure in session checking, lookup or the service calls ends here as a 500.
                GenericLog.GetInstance().WriteException(ex);
                returnValue = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return returnValue;
        }
    }
}
