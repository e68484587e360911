/*
 * Builds both sides of the WCF link. For clients it creates ILordarioClient channels that carry a
 * username and password. For a self-hosted ServiceHost it adds the behaviors and bindings read
 * from a Configuration, such as the one GetConfigFile returns. GetEndpointsFromConfiguration
 * resolves the endpoint list that UserManagerSingleton uses as Cassandra contact points. It reads
 * application settings first, then a config file that GetAppConfigFilePath locates beside the web
 * application or the assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Web;

namespace Lordario.Client.WCF
{
    public class WCFHelper
    {
        /// <summary>
        /// Replaced on every CreateWCFService call. LordarioChannelFactory exposes the latest
        /// factory and is null before the first call.
        /// </summary>
        private ChannelFactory<ILordarioClient> myChannelFactory;

        public ChannelFactory<ILordarioClient> LordarioChannelFactory
        {
            get { return myChannelFactory; }
        }

        public ILordarioClient CreateWCFService(string endpoint, string username, string password)
        {
            //set up binding and endpoint address
            if (endpoint.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // The scheme test ignores case. HTTPS addresses get transport security, with the
                // username and password sent in the message.
                WSHttpBinding wsBinding = new WSHttpBinding();
                wsBinding.SendTimeout = TimeSpan.FromMinutes(5);
                wsBinding.ReceiveTimeout = TimeSpan.FromMinutes(5);
                wsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                wsBinding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                wsBinding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                myChannelFactory = new ChannelFactory<ILordarioClient>(wsBinding, endpoint);
            }
            else
            {
                // Every other address gets TransportCredentialOnly, which sends Basic credentials
                // in the HTTP header without transport encryption.
                var basicBinding = new BasicHttpBinding();
                basicBinding.SendTimeout = TimeSpan.FromMinutes(5);
                basicBinding.ReceiveTimeout = TimeSpan.FromMinutes(5);
                basicBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                basicBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                basicBinding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                EndpointAddress remoteAddress = new EndpointAddress(endpoint);
                myChannelFactory = new ChannelFactory<ILordarioClient>(basicBinding, remoteAddress);
            }

            //set username and password
            myChannelFactory.Credentials.UserName.UserName = username;
            // The credentials must be set on the factory before CreateChannel; channels created
            // afterwards use them.
            myChannelFactory.Credentials.UserName.Password = password;

            // Create a channel.
            return myChannelFactory.CreateChannel();
        }

        public string[] GetEndpointsFromConfiguration()
        {
            string[] endpoints = new string[] { "localhost" };

            // by default we will use from AppSettings LORDARIO_ENDPOINTS
            if (ConfigurationManager.AppSettings.AllKeys.Contains("LORDARIO_ENDPOINTS"))
            {
                // Splits on commas only, with no trimming: "n1,n2" gives two entries, while "n1,
                // n2" gives "n1" and " n2" with a leading space.
                endpoints = ConfigurationManager.AppSettings["LORDARIO_ENDPOINTS"].Split(',');
            }
            else
            {
                System.Configuration.Configuration config = null;
                string fileName = GetAppConfigFilePath();
                // Checking that the file exists first avoids the exception GetConfigFile throws
                // for a missing file. In that case config stays null and the localhost default
                // remains.
                if (File.Exists(fileName))
                {
                    config = this.GetConfigFile(fileName);
                }

                if (config != null && config.AppSettings.Settings.AllKeys.Contains("LORDARIO_ENDPOINTS"))
                {
                    endpoints = config.AppSettings.Settings["LORDARIO_ENDPOINTS"].Value.Split(',');
                }
            }
            return endpoints;
        }

        private string GetAppConfigFilePath()
        {
            string strAppConfig;
            // if we are on the server we need to take configuration from web.config
            if (HttpRuntime.AppDomainAppVirtualPath != null)
            {
                // When hosted under ASP.NET the virtual path is set, and the file read is
                // App_Data/Web.config below the application root, not the root Web.config.
                strAppConfig = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "Web.config");
            }
            // if we are on the client we need to take configuration from app.config
            // and it must be in the same directory with all dll files
            else
            {
                strAppConfig = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "App.config");
            }

            return strAppConfig ?? string.Empty;
        }

        public void AddBehaviors(ServiceHost host, System.Configuration.Configuration config)
        {
            // Only the first service behavior set in the section is read; any further sets are
            // ignored.
            BehaviorsSection behaviorsSection = ServiceModelSectionGroup.GetSectionGroup(config).Behaviors;
            List<IServiceBehavior> behaviors = new List<IServiceBehavior>();
            if (behaviorsSection.ServiceBehaviors.Count > 0)
            {
                foreach (BehaviorExtensionElement behaviorElement in behaviorsSection.ServiceBehaviors[0])
                {
                    // CreateBehavior is protected on BehaviorExtensionElement, so it is invoked
                    // through reflection with NonPublic. The result must implement
                    // IServiceBehavior, or the cast below throws.
                    object behaviorExtension = behaviorElement.GetType().InvokeMember("CreateBehavior",
                        BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic,
                        null,
                        behaviorElement,
                        null);
                    behaviors.Add((IServiceBehavior)behaviorExtension);
                }
                foreach (IServiceBehavior behavior in behaviors)
                {
                    // The description's behavior collection is keyed by type and rejects a second
                    // entry of the same type, so an existing one is removed first.
                    if (host.Description.Behaviors.Contains(behavior.GetType()))
                        host.Description.Behaviors.Remove(behavior.GetType());
                    host.Description.Behaviors.Add(behavior);
                }
            }
        }

        public void AddBindings(ServiceHost host, System.Configuration.Configuration config, Uri baseAddress)
        {
            BindingsSection bindingsSection = ServiceModelSectionGroup.GetSectionGroup(config).Bindings;
            // Each binding kind with at least one configured binding adds one endpoint, built from
            // only its first configuration. All of these endpoints share baseAddress and the
            // ILordarioClient contract.
            foreach (BindingCollectionElement bindingCollectionElement in bindingsSection.BindingCollections)
            {
                if (bindingCollectionElement.ConfiguredBindings.Count > 0)
                {
                    IBindingConfigurationElement bindingConfigurationElement = bindingCollectionElement.ConfiguredBindings[0];
                    System.ServiceModel.Channels.Binding binding = (System.ServiceModel.Channels.Binding)Activator.CreateInstance(bindingCollectionElement.BindingType);
                    binding.Name = bindingConfigurationElement.Name;
                    bindingConfigurationElement.ApplyConfiguration(binding);
                    host.AddServiceEndpoint(typeof(ILordarioClient), binding, baseAddress);
                }
            }
        }

        /// <summary>
        /// Loads a configuration file (App.config by default).
        /// </summary>
        public System.Configuration.Configuration GetConfigFile(string configFileName = "App.config")
        {
            // Maps the given path as the executable's config file, so any file can be opened, not
            // only the running program's own.
            var fileMap = new ExeConfigurationFileMap()
            {
                ExeConfigFilename = configFileName
            };

            System.Configuration.Configuration configurationObject;
            configurationObject = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            // When no file exists at the path, the opened Configuration is empty, so this throws
            // instead of returning it.
            if (configurationObject.HasFile == false)
                throw new Exception("Cannot find config file. App.config file must be with dll files");

            return configurationObject;
        }
    }
}
