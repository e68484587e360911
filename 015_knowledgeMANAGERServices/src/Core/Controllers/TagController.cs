/*
 * Serves a GET at tag/getTermsByTermTagId that returns the terms whose kind has the given tag
 * code, sorted by normalized name. SessionManager validates the session and parameters, supplying
 * the data store and any error text. A failed check gives 400, and any exception is logged and
 * gives 500.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.Properties;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.Controllers
{
    [Route("tag")]
    public class TagController : Controller
    {
        [Route("getTermsByTermTagId")]
        [Display(Description = "TagGetTermsByTermTagIdDescription")]
        [HttpGet]
        [DoneAllAttribute]
        public ObjectResult GetTermsByTermTagId(string sessionId, int termTagId)
        {
            ObjectResult output = null;

            DataStore dataStore = null;
            string msg = string.Empty;

            try
            {
                // dataStore and msg are filled by this check, so dataStore is only used inside
                // this branch.
                if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref msg, typeof(SessionController), termTagId))
                {
                    Term_Tag termTag = dataStore.Engine.Term_TagFromCode(termTagId, false);

                    if (termTag != null)
                    {
                        // A Kind that is not a CMElement throws on the cast, and the catch turns
                        // that into a 500.
                        List<Term> terms = dataStore.Engine.Terms
                                .Select(t => t.Value)
                                .Where(term => ((CMElement)term.Kind).InternalCode == termTagId)
                                .OrderBy(term => term.NormalizedNameFormat)
                                .ToList();


                        output = StatusCode(200, terms);
                    }
                    else
                    {
                        // An unknown tag id is not an error here: it returns 200 with an empty
                        // list.
                        output = StatusCode(200, new List<Term>());
                    }

                }
                else
                {
                    // If the check left msg empty, the generic bad-parameters text is used.
                    output = StatusCode(400, string.IsNullOrEmpty(msg) ? Resource.ErrorBadParameters : msg);
                }
            }
            catch (Exception e)
            {
                GenericLog.GetInstance().WriteException(e);

                output = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, e.Message));
            }

            return output;
        }
    }
}
