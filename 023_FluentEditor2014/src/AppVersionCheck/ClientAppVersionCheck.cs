namespace FluentEditor2015.AppVersionCheck
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForNewAppVersionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForNewAppVersion", Namespace="http://www.drasatro.eu/", Order=0)]
        public FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody Body;
        
        public CheckForNewAppVersionRequest() {
        }
        
        public CheckForNewAppVersionRequest(FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.drasatro.eu/")]
    public partial class CheckForNewAppVersionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int applicationID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string yourVersion;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool auto;
        
        public CheckForNewAppVersionRequestBody() {
        }
        
        public CheckForNewAppVersionRequestBody(int applicationID, string yourVersion, bool auto) {
            this.applicationID = applicationID;
            this.yourVersion = yourVersion;
            this.auto = auto;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CheckForNewAppVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckForNewAppVersionResponse", Namespace="http://www.drasatro.eu/", Order=0)]
        public FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponseBody Body;
        
        public CheckForNewAppVersionResponse() {
        }
        
        public CheckForNewAppVersionResponse(FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.drasatro.eu/")]
    public partial class CheckForNewAppVersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string CheckForNewAppVersionResult;
        
        public CheckForNewAppVersionResponseBody() {
        }
        
        public CheckForNewAppVersionResponseBody(string CheckForNewAppVersionResult) {
            this.CheckForNewAppVersionResult = CheckForNewAppVersionResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AppVersionCheckSoapClient : System.ServiceModel.ClientBase<FluentEditor2015.AppVersionCheck.AppVersionCheckSoap>, FluentEditor2015.AppVersionCheck.AppVersionCheckSoap {
        
        private BeginOperationDelegate onBeginCheckForNewAppVersionDelegate;
        
        private EndOperationDelegate onEndCheckForNewAppVersionDelegate;
        
        private System.Threading.SendOrPostCallback onCheckForNewAppVersionCompletedDelegate;
        
        public AppVersionCheckSoapClient() {
        }
        
        public AppVersionCheckSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AppVersionCheckSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AppVersionCheckSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AppVersionCheckSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<CheckForNewAppVersionCompletedEventArgs> CheckForNewAppVersionCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponse FluentEditor2015.AppVersionCheck.AppVersionCheckSoap.CheckForNewAppVersion(FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest request) {
            return base.Channel.CheckForNewAppVersion(request);
        }
        
        public string CheckForNewAppVersion(int applicationID, string yourVersion, bool auto) {
            FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest inValue = new FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest();
            inValue.Body = new FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody();
            inValue.Body.applicationID = applicationID;
            inValue.Body.yourVersion = yourVersion;
            inValue.Body.auto = auto;
            FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponse retVal = ((FluentEditor2015.AppVersionCheck.AppVersionCheckSoap)(this)).CheckForNewAppVersion(inValue);
            return retVal.Body.CheckForNewAppVersionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult FluentEditor2015.AppVersionCheck.AppVersionCheckSoap.BeginCheckForNewAppVersion(FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckForNewAppVersion(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCheckForNewAppVersion(int applicationID, string yourVersion, bool auto, System.AsyncCallback callback, object asyncState) {
            FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest inValue = new FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequest();
            inValue.Body = new FluentEditor2015.AppVersionCheck.CheckForNewAppVersionRequestBody();
            inValue.Body.applicationID = applicationID;
            inValue.Body.yourVersion = yourVersion;
            inValue.Body.auto = auto;
            return ((FluentEditor2015.AppVersionCheck.AppVersionCheckSoap)(this)).BeginCheckForNewAppVersion(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponse FluentEditor2015.AppVersionCheck.AppVersionCheckSoap.EndCheckForNewAppVersion(System.IAsyncResult result) {
            return base.Channel.EndCheckForNewAppVersion(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndCheckForNewAppVersion(System.IAsyncResult result) {
            FluentEditor2015.AppVersionCheck.CheckForNewAppVersionResponse retVal = ((FluentEditor2015.AppVersionCheck.AppVersionCheckSoap)(this)).EndCheckForNewAppVersion(result);
            return retVal.Body.CheckForNewAppVersionResult;
        }
        
        private System.IAsyncResult OnBeginCheckForNewAppVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int applicationID = ((int)(inValues[0]));
            string yourVersion = ((string)(inValues[1]));
            bool auto = ((bool)(inValues[2]));
            return this.BeginCheckForNewAppVersion(applicationID, yourVersion, auto, callback, asyncState);
        }
        
        private object[] OnEndCheckForNewAppVersion(System.IAsyncResult result) {
            string retVal = this.EndCheckForNewAppVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckForNewAppVersionCompleted(object state) {
            if ((this.CheckForNewAppVersionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CheckForNewAppVersionCompleted(this, new CheckForNewAppVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CheckForNewAppVersionAsync(int applicationID, string yourVersion, bool auto) {
            this.CheckForNewAppVersionAsync(applicationID, yourVersion, auto, null);
        }
        
        public void CheckForNewAppVersionAsync(int applicationID, string yourVersion, bool auto, object userState) {
            if ((this.onBeginCheckForNewAppVersionDelegate == null)) {
                this.onBeginCheckForNewAppVersionDelegate = new BeginOperationDelegate(this.OnBeginCheckForNewAppVersion);
            }
            if ((this.onEndCheckForNewAppVersionDelegate == null)) {
                this.onEndCheckForNewAppVersionDelegate = new EndOperationDelegate(this.OnEndCheckForNewAppVersion);
            }
            if ((this.onCheckForNewAppVersionCompletedDelegate == null)) {
                this.onCheckForNewAppVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckForNewAppVersionCompleted);
            }
            base.InvokeAsync(this.onBeginCheckForNewAppVersionDelegate, new object[] {
                        applicationID,
                        yourVersion,
                        auto}, this.onEndCheckForNewAppVersionDelegate, this.onCheckForNewAppVersionCompletedDelegate, userState);
        }
    }
}
