/*
 * Installed as the instance provider of every endpoint, so WCF asks it for the LordarioClient that
 * serves a call and hands that client back to be disposed. The client is connected with
 * credentials decoded from the call's HTTP Authorization header.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using Lordario.Client;

namespace Lordario.Server
{
    /// <summary>
    /// Makes the LordarioClient of each call signed in as the caller: the user name and password
    /// of the call's Basic authorization go to LordarioClient.Connect. (Mono's WCF leaves the
    /// service security context of a Basic-authenticated call without the user's name.)
    /// </summary>
    public class SignedInClients : IServiceBehavior, IInstanceProvider
    {
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            // A call without a usable Basic header gets a client that was never connected.
            var client = new LordarioClient();
            object p;
            if (message != null && message.Properties.TryGetValue(HttpRequestMessageProperty.Name, out p))
            {
                var auth = ((HttpRequestMessageProperty)p).Headers["Authorization"];
                if (auth != null && auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    // The credentials are Base64 text of the form "user:secret". Text that is not
                    // valid Base64 makes FromBase64String throw.
                    var userPw = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim()));
                    // The split is at the first colon, so a password may contain colons. An empty
                    // user name (i of zero) or a missing colon leaves the client unconnected.
                    int i = userPw.IndexOf(':');
                    if (i > 0)
                        client.Connect(userPw.Substring(0, i), userPw.Substring(i + 1));
                }
            }
            return client;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            // With no message there is no header, so the client stays unconnected.
            return GetInstance(instanceContext, null);
        }

        /// <summary>
        /// Each client is disposed when WCF releases it.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            ((IDisposable)instance).Dispose();
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // This replaces the instance provider on every endpoint of every channel dispatcher.
            foreach (ChannelDispatcher cd in serviceHostBase.ChannelDispatchers)
                foreach (var ed in cd.Endpoints)
                    ed.DispatchRuntime.InstanceProvider = this;
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }
}
