// The parts of the update-check service client (023 AppVersionCheck/ClientAppVersionCheck.cs) that
// the generated file used and lacked: the service contract and the completed-event arguments.
namespace FluentEditor2015.AppVersionCheck
{
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.vendor.example/", ConfigurationName = "AppVersionCheck.AppVersionCheckSoap")]
    public interface AppVersionCheckSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.vendor.example/CheckForNewAppVersion", ReplyAction = "*")]
        CheckForNewAppVersionResponse CheckForNewAppVersion(CheckForNewAppVersionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern = true, Action = "http://www.vendor.example/CheckForNewAppVersion", ReplyAction = "*")]
        System.IAsyncResult BeginCheckForNewAppVersion(CheckForNewAppVersionRequest request, System.AsyncCallback callback, object asyncState);

        CheckForNewAppVersionResponse EndCheckForNewAppVersion(System.IAsyncResult result);
    }

    public class CheckForNewAppVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        public CheckForNewAppVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
