/*
 * Exposes the session ontology's baselines over HTTP under the "baseline" route: diffing the
 * current ontology against a stored baseline, fetching one baseline, and creating a new one. Each
 * action first resolves the caller's session through SessionManager.CheckRequestParameters, which
 * fills the DataStore whose Engine does the work. It then validates its own inputs and maps the
 * outcome to a status code: 400 for bad input, 500 with the engine's error text when the engine
 * reports failure, and 500 with the error prefix plus the exception message for any exception. The
 * GET actions take sessionId and id as action parameters, while the POST action reads everything,
 * sessionId included, from a JSON body.
 */
namespace knowledgeMANAGER.Services.Controllers
{
    using Cake.DomainReuser.BLL;
    using Cake.Engine;
    using Cake.Services.Core.Managers;
    using Cake.Services.Core.Properties;

    using Microsoft.AspNetCore.Mvc;

    using Newtonsoft.Json;

    using System;
    using System.Diagnostics;
    using System.IO;

    [Route("baseline")]
    public class BaselineController : Controller
    {
        /// <summary>
        /// Gets a list of differences between current ontology and corresponding baseline
        /// </summary>
        /// <param name="sessionId">Session identifier obtained from the login method</param>
        /// <param name="id">The identifier of the baseline this calculate differences</param>
        /// <returns>A list with the differences</returns>
        [RouteAttribute("diff"), HttpGetAttribute]
        public ObjectResult DiffBaseline(string sessionId, string id)
        {
            ObjectResult result = null;
            DataStore ds = null;
            // error starts empty and is filled by ref by the session check and the engine calls,
            // so later branches send whatever text those calls left in it.
            string error = string.Empty;

            try
            {
                // ds stays null unless this check succeeds, and every engine call below depends on
                // it being set.
                if (SessionManager.CheckRequestParameters(sessionId, ref ds, ref error, typeof(BaselineController)))
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        // "12" parses to 12, while "abc", "1.5" or a value beyond the int range
                        // fails and answers 400.
                        if (int.TryParse(id, out int idBaseline))
                        {
                            ChangesOnCMElements differences = null;
                            CAKEEngine baselineEngine = null;
                            // CM_Diff reports success through its bool result and fills
                            // differences and a baseline engine by ref. On false, error holds the
                            // message that is sent with 500.
                            if (ds.Engine.CM_Diff(idBaseline, ref differences, ref baselineEngine, ref error))
                            {
                                result = StatusCode(200, differences);
                            }
                            else
                            {
                                result = StatusCode(500, error);
                            }
                        }
                        else
                        {
                            result = StatusCode(400, "Baseline ID is not valid");
                        }
                    }
                    else
                    {
                        result = StatusCode(400, "Baseline ID is empty");
                    }
                }
                else
                {
                    result = StatusCode(400, error);
                }
            }
            catch(Exception ex)
            {
                // Any exception, including one thrown inside the engine, answers 500 instead of
                // propagating to the framework.
                result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Gets the baseline associated to the identifier param
        /// </summary>
        /// <param name="sessionId">Session identifier obtained from the login method</param>
        /// <param name="id">The identifier of the required baseline</param>
        /// <returns>The baseline associated to the id or null if doesn't exist</returns>
        [RouteAttribute("get"), HttpGetAttribute]
        public ObjectResult GetBaseline(string sessionId, string id)
        {
            ObjectResult result = null;
            DataStore ds = null;
            string error = string.Empty;

            try
            {
                if (SessionManager.CheckRequestParameters(sessionId, ref ds, ref error, typeof(BaselineController)))
                {
                    if (!string.IsNullOrEmpty(id))
                    {
                        if(int.TryParse(id, out int idBaseline))
                        {
                            // Whatever BaselineFromCode returns, including null, is sent with 200,
                            // because this action has no not-found branch.
                            Ontology_Baseline baseline = ds.Engine.BaselineFromCode(idBaseline);

                            result = StatusCode(200, baseline);
                        }
                        else
                        {
                            result = StatusCode(400, "Baseline ID is not valid");
                        }
                    }
                    else
                    {
                        result = StatusCode(400, "Baseline ID is empty");
                    }
                }
                else
                {
                    result = StatusCode(400, error);
                }
            }
            catch (Exception ex)
            {
                result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Generates a new baseline with the parameters given in the request body
        /// </summary>
        /// <returns>The baseline created</returns>
        [RouteAttribute("add"), HttpPostAttribute]
        public ObjectResult AddBaseline()
        {
            ObjectResult result = null;
            DataStore ds = null;
            string error = string.Empty;

            try
            {
                string content;
                // Disposing the reader also disposes Request.Body, so the body is consumed once
                // here.
                using (StreamReader sr = new StreamReader(Request.Body))
                {
                    content = sr.ReadToEnd();
                }
                // Members are read dynamically, and a property missing from the JSON yields null.
                // An empty body or a missing "baseline" object makes the member access throw,
                // which the catch below turns into 500.
                var body = JsonConvert.DeserializeObject<dynamic>(content);

                string sessionId = body.sessionId;

                string baselineName = body.baseline.baselineName;
                string comments = body.baseline.comments;
                string createdBy = body.baseline.createdBy;
                string metricsStr = body.baseline.metrics;
                // TryParse leaves the flag false on null or unrecognised text. "true" or "True"
                // gives true, while "yes" gives false, so all three flags default to false.
                bool.TryParse(metricsStr, out bool metrics);
                string isMajorStr = body.baseline.isMajor;
                bool.TryParse(isMajorStr, out bool isMajor);
                string forceNewLightBaselineStr = body.baseline.forceNewLightBaseline;
                bool.TryParse(forceNewLightBaselineStr, out bool forceNewLightBaseline);

                // Unlike the GET actions, the session id comes from the JSON body.
                if (SessionManager.CheckRequestParameters(sessionId, ref ds, ref error, typeof(BaselineController)))
                {
                    // Only the name and the creator are required, and comments may be empty or
                    // null.
                    if(!string.IsNullOrEmpty(baselineName) && !string.IsNullOrEmpty(createdBy))
                    {
                        // The id stays -1 until the engine sets it through ref.
                        int principalOwlBaselineId = -1;
                        Ontology_Baseline b = null;

                        Stopwatch swHelpMethods = new Stopwatch();
                        Stopwatch swMethods = new Stopwatch();

                        // A failed creation answers 500 with the engine's error text.
                        if (ds.Engine.CM_CreateBaseline(baselineName, comments, isMajor, forceNewLightBaseline, createdBy, metrics, ref swHelpMethods, ref swMethods, ref principalOwlBaselineId, ref error, ref b))
                        {
                            // b is the created baseline, filled by ref by CM_CreateBaseline.
                            result = StatusCode(200, b);
                        }
                        else
                        {
                            result = StatusCode(500, error);
                        }
                    }
                    else
                    {
                        result = StatusCode(400, error);
                    }
                }
                else
                {
                    result = StatusCode(400, error);
                }
            }
            catch (Exception ex)
            {
                result = StatusCode(500, string.Format("{0}: {1}", Resource.ErrorOcurred, ex.Message));
            }

            return result;
        }
    }
}
