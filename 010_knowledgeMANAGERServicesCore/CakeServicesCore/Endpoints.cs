/*
 * Describes the service's HTTP actions by reflection. GetAllEntities finds the concrete controller
 * classes of an assembly, and FilterServicesMiddleware uses it as well. GetEndpointsByRefection
 * turns each public instance method's route and HTTP-method attributes into Endpoint records.
 * Those records also note the two marker attributes declared here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Cake.Services.Core.DataModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;

namespace Cake.Services.Core
{
    /// <summary>Marks a service as finished.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class DoneAllAttribute : Attribute
    {
    }

    /// <summary>Marks a service as still being debugged.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class DebugAttribute : Attribute
    {
    }
}

namespace Cake.Services.Core.DataModel
{
    /// <summary>Marks a service hidden when the compilation mode includes IsZaldatix.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class HiddenInZaldatix : Attribute
    {
    }

    /// <summary>One service: its address, HTTP method, parameters and state.</summary>
    public class Endpoint
    {
        public string uri;
        public string method;
        public string description;
        public string[] parameters;
        public bool done;
        public bool debug;

        /// <summary>The controller types of the assembly (the core assembly when none is given).</summary>
        public static List<Type> GetAllEntities(out string error, Assembly assembly = null)
        {
            // If GetTypes throws, for instance when a type fails to load, the message goes to
            // error and an empty list is returned, so callers see no controllers instead of an
            // exception.
            error = string.Empty;
            try
            {
                // Abstract bases such as SessionController are dropped; any ControllerBase
                // subclass is kept, whatever its name.
                return (assembly ?? Managers.EndpointManager.GetCoreAssembly()).GetTypes()
                    .Where(t => !t.IsAbstract && typeof(ControllerBase).IsAssignableFrom(t))
                    .ToList();
            }
            catch (Exception e)
            {
                error = e.Message;
                return new List<Type>();
            }
        }
    }
}

namespace Cake.Services.Core.Managers
{
    public class EndpointManager
    {
        public static Assembly GetCoreAssembly()
        {
            return typeof(EndpointManager).Assembly;
        }

        /// <summary>The endpoints of a controller, read from its route and HTTP method attributes.</summary>
        public static IEnumerable<Endpoint> GetEndpointsByRefection(Type controller)
        {
            // The class-level route template, null when absent, becomes a prefix joined to each
            // method route with "/".
            string prefix = controller.GetCustomAttribute<RouteAttribute>(true)?.Template;
            foreach (MethodInfo method in controller.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                // Templates come from both Route and HTTP-method attributes, and null ones (an
                // [HttpGet] with no template) are dropped; a method left with none yields no
                // endpoint, and each remaining template yields one endpoint.
                var routes = method.GetCustomAttributes<RouteAttribute>(true).Select(r => r.Template)
                    .Concat(method.GetCustomAttributes<HttpMethodAttribute>(true).Select(h => h.Template))
                    .Where(t => t != null).ToList();
                // The verbs are collected once each across all attributes; a method with none is
                // listed as GET.
                var httpMethods = method.GetCustomAttributes<HttpMethodAttribute>(true).SelectMany(h => h.HttpMethods).Distinct().ToArray();
                foreach (string route in routes)
                {
                    // With prefix "api/terms" and [HttpPost, Route("create")], this gives uri
                    // "api/terms/create" and method "POST"; parameters holds only the parameter
                    // names.
                    yield return new Endpoint
                    {
                        uri = string.IsNullOrEmpty(prefix) ? route : prefix + "/" + route,
                        method = httpMethods.Length > 0 ? string.Join(",", httpMethods) : "GET",
                        description = method.GetCustomAttribute<DisplayAttribute>(true)?.Description,
                        parameters = method.GetParameters().Select(p => p.Name).ToArray(),
                        done = method.IsDefined(typeof(DoneAllAttribute), true),
                        debug = method.IsDefined(typeof(DebugAttribute), true)
                    };
                }
            }
        }
    }
}
