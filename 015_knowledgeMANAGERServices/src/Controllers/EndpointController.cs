/*
 * Lists the HTTP endpoints the service exposes, overriding the core controller's Endpoints action.
 * It gathers entity types from the core library and from this assembly, reflects each one into
 * Endpoint descriptions, and keeps one description per URI. Exceptions are logged and answer 500.
 */
namespace knowledgeMANAGER.Services.Controllers
{
    using Cake.Engine;
    using Cake.Services.Core;
    using Cake.Services.Core.DataModel;
    using Cake.Services.Core.Managers;

    using Microsoft.AspNetCore.Mvc;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class EndpointController : Cake.Services.Core.Controllers.EndpointController
    {
        /// <summary>
        /// Gets all the endpoints this knowledgeBase exposes
        /// </summary>
        /// <returns>The endpoint list</returns>
        [DoneAll]
        public override ObjectResult Endpoints()
        {
            ObjectResult res;
            List<Endpoint> eps = new List<Endpoint>();

            try
            {
                List<Type> entities = Endpoint.GetAllEntities(out string error);
                // The second call overwrites error, so only this assembly's lookup decides whether
                // the list is built.
                entities.AddRange(Endpoint.GetAllEntities(out error, Assembly.GetExecutingAssembly()));
                if (entities != null && string.IsNullOrEmpty(error))
                {
                    foreach (Type entity in entities)
                    {
                        eps.AddRange(EndpointManager.GetEndpointsByRefection(entity));
                    }
                    // Endpoints are grouped by uri, and the last one in each group is kept. Two
                    // entries for "baseline/diff", one from a core entity and a later one from
                    // this assembly, reduce to the later entry.
                    eps = eps.GroupBy(b => b.uri,
                          (key, x) => x.LastOrDefault())
                          .Select(x => x)
                          .Where(x => x != null)
                          .ToList();

                    res = StatusCode(200, eps);
                }
                else
                {
                    // A failed entity lookup still answers 200, with an empty list.
                    res = StatusCode(200, eps);
                }
            }
            catch (Exception ex)
            {
                GenericLog.GetInstance().WriteException(ex);
                res = StatusCode(500, ex.Message);
            }

            return res;
        }
    }
}
