/*
 * Request pipeline parts. SessionLockMiddleware runs requests for the same open session one at a
 * time, using SessionManager's per-session semaphore. FilterServicesMiddleware<T> works out at
 * construction the paths whose action or controller carries T, and answers those with 404.
 * FilterController limits which core-assembly controllers MVC discovers, and the extensions
 * register the logger and parse JSON text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cake.Services.Core.Logging;
using Cake.Services.Core.Managers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;

namespace Cake.Services.Core.Middleware
{
    /// <summary>Runs the requests of one session one after another.</summary>
    public class SessionLockMiddleware
    {
        private readonly RequestDelegate next;

        public SessionLockMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            string sessionId = context.Request.Query["sessionId"];
            // Only an id naming an open session gets a lock; a missing or unknown sessionId passes
            // through unlocked, so a request that creates a session is never held.
            SemaphoreSlim semaphore = !string.IsNullOrEmpty(sessionId) && SessionManager.GetSession(sessionId, out _) ? SessionManager.GetAsyncLockObject(sessionId) : null;
            if (semaphore == null)
            {
                await next(context);
                return;
            }
            // The semaphore has a single slot, so a second request on the same session waits,
            // without blocking a thread, until the first has run the rest of the pipeline.
            await semaphore.WaitAsync();
            try
            {
                await next(context);
            }
            finally
            {
                // Released in finally so that an exception further down does not leave the session
                // locked.
                semaphore.Release();
            }
        }
    }

    /// <summary>Answers 404 for the services whose action carries the attribute T.</summary>
    public class FilterServicesMiddleware<T> where T : Attribute
    {
        private readonly RequestDelegate next;
        private readonly HashSet<string> hidden;

        public FilterServicesMiddleware(RequestDelegate next)
        {
            this.next = next;
            hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Only assemblies already loaded when the middleware is built are scanned, and dynamic
            // ones are skipped.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (Type controller in DataModel.Endpoint.GetAllEntities(out _, assembly))
                {
                    string prefix = controller.GetCustomAttribute<RouteAttribute>(true)?.Template;
                    // T on the controller hides every public method of it, including inherited
                    // ones; paths come only from Route attributes, not from HTTP-method templates.
                    foreach (MethodInfo method in controller.GetMethods().Where(m => m.IsDefined(typeof(T), true) || controller.IsDefined(typeof(T), true)))
                    {
                        foreach (string route in method.GetCustomAttributes<RouteAttribute>(true).Select(r => r.Template))
                            hidden.Add("/" + (string.IsNullOrEmpty(prefix) ? route : prefix + "/" + route));
                    }
                }
            }
        }

        public Task Invoke(HttpContext context)
        {
            // The match ignores case and a trailing slash; templates holding parameters such as
            // {id} are compared as literal text.
            if (hidden.Contains(context.Request.Path.Value?.TrimEnd('/') ?? string.Empty))
            {
                // No body is written and the rest of the pipeline is skipped.
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return Task.CompletedTask;
            }
            return next(context);
        }
    }
}

namespace Cake.Services.Core.Utils
{
    /// <summary>Controller discovery that keeps, of the core assembly, only the allowed controllers.</summary>
    public class FilterController : ControllerFeatureProvider
    {
        private readonly HashSet<Type> allowedControllers;

        public FilterController(IEnumerable<Type> allowedControllers)
        {
            this.allowedControllers = new HashSet<Type>(allowedControllers);
        }

        protected override bool IsController(TypeInfo typeInfo)
        {
            // Controllers from other assemblies pass on the base rules alone; those from the core
            // assembly must also be in the allowed set.
            return base.IsController(typeInfo) &&
                   (typeInfo.Assembly != EndpointManager.GetCoreAssembly() || allowedControllers.Contains(typeInfo.AsType()));
        }
    }

    public static class ServiceExtensions
    {
        /// <summary>Registers the service's logger.</summary>
        public static void ConfigureLoggerService(this IServiceCollection services)
        {
            // The existing instance is registered, so injected loggers and LoggerManager.Instance
            // are the same object.
            services.AddSingleton(LoggerManager.Instance);
        }
    }
}

namespace Cake.Services.Core.Utils
{
    public static class JsonExtensions
    {
        /// <summary>Parses the text as a JSON object; false when it is none.</summary>
        public static bool TryParseAsJson(this string text, out dynamic result)
        {
            result = null;
            // Only text whose first non-blank character is '{' is tried, so arrays and scalars
            // give false; malformed JSON gives false instead of throwing, and a success leaves a
            // JObject in result.
            if (string.IsNullOrWhiteSpace(text) || !text.TrimStart().StartsWith("{"))
                return false;
            try
            {
                result = Newtonsoft.Json.Linq.JObject.Parse(text);
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }
    }
}
