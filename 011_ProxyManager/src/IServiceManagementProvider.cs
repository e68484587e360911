/*
 * Starts service add or edit requests. Edit returns its failure text through errorMessage.
 */
namespace ProxyManager
{
    public interface IServiceManagementProvider
    {
        bool RequestAddService();
        bool RequestEditService(Core.Windows.Service.Service service, ref string errorMessage);
    }
}
