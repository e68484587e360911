/*
 * Receives the outcome of a service request: add with name, description and proxy settings, edit
 * an existing service, or cancel.
 */
using Core.Windows.Service;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;

namespace ProxyManager
{
    public interface IServiceManagementHandler
    {
        void OnRequestAddService(string serviceName, string serviceDescription, ProxySettings settings);
        void OnRequestEditService(Service service, ProxySettings settings);
        void OnCancelAction();
    }
}
