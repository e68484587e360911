/*
 * Configures the web host's services and request pipeline. ConfigureServices enables Gzip and
 * Brotli response compression, including over HTTPS. It sets up MVC so that controller discovery
 * goes through a FilterController built from two allowed controller types, adds the core assembly
 * as an application part, and registers an allow-all CORS policy and the logger service. Configure
 * then runs compression, a single-page-app fallback that retries 404s as index.html, session
 * locking, an optional service filter when the compilation mode includes IsZaldatix, CORS, MVC and
 * static files, in that order.
 */
using Privara.Licensing;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Middleware;
using Cake.Services.Core.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Linq;
using knowledgeMANAGER.Services.Core.Managers;
using Cake.ThesaurusLibrary.BLL;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using System.Net;
using Cake.Engine;
using Cake.EngineManagement;
using Core.CompilationMode.Enums;

namespace knowledgeMANAGER.Services
{
    /// <summary>
    /// Clase que realiza la configuración de los servicios necesarios y establece el pipeline de la solicitud.
    /// </summary>
    public class Startup
    {
        private const string KNOWLEDGE_MANAGER_POLICY = "KnowledgeManagerPolicy";
        private const string API = "/api/";
        private const string INDEX = "/index.html";

        /// <summary>
        /// Agrega servicios al contenedor.
        /// </summary>
        /// <param name="services">Colección de servicios</param>
        public void ConfigureServices(IServiceCollection services)
        {
            //
            // This method gets called by the runtime. Use this method to add services to the container.
            //
            services.Configure<Microsoft.AspNetCore.ResponseCompression.GzipCompressionProviderOptions>(options =>
            {
                // Fastest trades compression ratio for lower CPU time on each response.
                options.Level = System.IO.Compression.CompressionLevel.Fastest;
            });

            services.AddResponseCompression(options =>
            {
                options.Providers.Add<Microsoft.AspNetCore.ResponseCompression.GzipCompressionProvider>();
                options.Providers.Add<Microsoft.AspNetCore.ResponseCompression.BrotliCompressionProvider>();
                // Compression is off for HTTPS responses by default, so it has to be turned on
                // here explicitly.
                options.EnableForHttps = true;
            });

            services.AddMvc()
                .ConfigureApplicationPartManager(manager =>
                    {
                        // Nothing is replaced when the manager has no feature providers, and MVC
                        // then keeps its default controller discovery.
                        if (manager?.FeatureProviders != null && manager.FeatureProviders.Count > 0)
                        {
                            IEnumerable<Type> allowedControllers = new List<Type>
                            {
                                typeof(Cake.Services.Core.Controllers.SessionController),
                                typeof(Cake.Services.Core.Controllers.EndpointController),
                            };

                            // Replacing first ControllerFeatureProvider with FilterController
                            var controllerFeatureProvider =
                                manager.FeatureProviders.FirstOrDefault(p => p.GetType() == typeof(ControllerFeatureProvider));
                            if (controllerFeatureProvider != null)
                            {
                                // Assigning by index keeps the provider's position in the list and
                                // swaps only the provider itself.
                                manager.FeatureProviders[manager.FeatureProviders.IndexOf(controllerFeatureProvider)] =
                                    new FilterController(allowedControllers);
                            }
                        }
                    }
                )
                .AddJsonOptions(options =>
                {
                    // By default Newtonsoft throws on self-referencing object graphs. Ignore skips
                    // the repeated reference instead.
                    options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                })
                .AddApplicationPart(Cake.Services.Core.Managers.EndpointManager.GetCoreAssembly())
                .AddControllersAsServices();

           
            // CORS (Cross-Origin Resource Sharing)
            services.AddCors(o => o.AddPolicy(KNOWLEDGE_MANAGER_POLICY, builder =>
            {
                // The policy allows any origin, header and method. It takes effect only where
                // UseCors is applied in Configure.
                builder.AllowAnyOrigin()
                    .AllowAnyHeader()
                    .AllowAnyMethod();
            }));

            services.ConfigureLoggerService();

        }

        /// <summary>
        /// Configura el canal de solicitud de host.
        /// </summary>
        /// <param name="app">Constructor de aplicaciones</param>
        /// <param name="env">Variables de entorno del host</param>
        /// <param name="loggerFactory">Proveedor del logger</param>
        public void Configure(IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IHostingEnvironment env, ILoggerFactory loggerFactory)
        {
            app.UseResponseCompression();
            // This runs after the rest of the pipeline. A 404 whose path has no file extension and
            // does not start with "/api/" is rewritten to "/index.html" and the pipeline runs
            // again. For example, "/terms/12" serves index.html, while "/app.js" and "/api/x" stay
            // 404. The StartsWith check is case-sensitive, so "/API/x" is rewritten.
            app.Use(async (context, next) =>
            {
                await next();
                if (context.Response.StatusCode == (int)HttpStatusCode.NotFound)
                {
                    bool fileExist = System.IO.Path.HasExtension(context.Request.Path.Value);
                    if (!fileExist)
                    {
                        var isApiCall = context.Request.Path.Value.StartsWith(API);
                        if (!isApiCall)
                        {
                            context.Request.Path = INDEX;
                            await next();
                        }
                    }

                }
            });

            // Registered before CORS and MVC, so session locking wraps every request that reaches
            // the controllers.
            app.UseMiddleware<SessionLockMiddleware>();

            // Services marked HiddenInZaldatix are filtered only when the compilation mode
            // includes IsZaldatix.
            if (Cake.Services.Core.Managers.SessionManager.KM_TYPE.Contains(CompilationModeEnumForKM.IsZaldatix))
            {
                // Registered only when the mode contains IsZaldatix, as read from
                // SessionManager.KM_TYPE at pipeline setup. Otherwise no filtering middleware is
                // added at all.
                app.UseMiddleware<FilterServicesMiddleware<HiddenInZaldatix>>();
            }

            // This must come before UseMvcWithDefaultRoute so the policy applies to controller
            // responses.
            app.UseCors(KNOWLEDGE_MANAGER_POLICY);

            app.UseMvcWithDefaultRoute();

            // UseDefaultFiles only rewrites the path, for example "/" to a default file. It must
            // precede UseStaticFiles, which then serves that file.
            app.UseDefaultFiles();
            app.UseStaticFiles();
        }
    }

}
