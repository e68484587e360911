namespace FluentEditor2015.AppVersionCheck
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForNewAppVersionRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForNewAppVersion", Namespace="http://www.vendor.example/", Order=0)]
        public FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody Body;
        
        public CheckForNewAppVersionRequest()
        {
        }
        
        public CheckForNewAppVersionRequest(FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody Body)
        {
            this.Body = Body;
        }
    }
}
