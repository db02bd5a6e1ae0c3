#pragma warning disable 1591

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.BELDAVIKWebServices {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BELDAVIKCentralizedServicesSoap", Namespace="http://dsmscript.example/")]
    public partial class BELDAVIKCentralizedServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetSiteValueOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSiteValueResultOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSiteValueResultByOUOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public BELDAVIKCentralizedServices() {
            this.Url = global::DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.Properties.Settings.Default.BeldavikScriptEngineLib_BELDAVIKWebServices_BELDAVIKCentralizedServices;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetSiteValueCompletedEventHandler GetSiteValueCompleted;
        
        public event GetSiteValueResultCompletedEventHandler GetSiteValueResultCompleted;

        public event GetSiteValueResultByOUCompletedEventHandler GetSiteValueResultByOUCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dsmscript.example/GetSiteValue", RequestNamespace="http://dsmscript.example/", ResponseNamespace="http://dsmscript.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSiteValue(string valueKey, string computerName) {
            object[] results = this.Invoke("GetSiteValue", new object[] {
                        valueKey,
                        computerName});
            return ((string)(results[0]));
        }
        
        public void GetSiteValueAsync(string valueKey, string computerName) {
            this.GetSiteValueAsync(valueKey, computerName, null);
        }
        
        public void GetSiteValueAsync(string valueKey, string computerName, object userState) {
            if ((this.GetSiteValueOperationCompleted == null)) {
                this.GetSiteValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteValueOperationCompleted);
            }
            this.InvokeAsync("GetSiteValue", new object[] {
                        valueKey,
                        computerName}, this.GetSiteValueOperationCompleted, userState);
        }
        
        private void OnGetSiteValueOperationCompleted(object arg) {
            if ((this.GetSiteValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSiteValueCompleted(this, new GetSiteValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dsmscript.example/GetSiteValueResult", RequestNamespace="http://dsmscript.example/", ResponseNamespace="http://dsmscript.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteValueResult GetSiteValueResult(string valueKey, string computerName) {
            object[] results = this.Invoke("GetSiteValueResult", new object[] {
                        valueKey,
                        computerName});
            return ((SiteValueResult)(results[0]));
        }
        
        public void GetSiteValueResultAsync(string valueKey, string computerName) {
            this.GetSiteValueResultAsync(valueKey, computerName, null);
        }
        
        public void GetSiteValueResultAsync(string valueKey, string computerName, object userState) {
            if ((this.GetSiteValueResultOperationCompleted == null)) {
                this.GetSiteValueResultOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteValueResultOperationCompleted);
            }
            this.InvokeAsync("GetSiteValueResult", new object[] {
                        valueKey,
                        computerName}, this.GetSiteValueResultOperationCompleted, userState);
        }
        
        private void OnGetSiteValueResultOperationCompleted(object arg) {
            if ((this.GetSiteValueResultCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSiteValueResultCompleted(this, new GetSiteValueResultCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://dsmscript.example/GetSiteValueResultByOU", RequestNamespace="http://dsmscript.example/", ResponseNamespace="http://dsmscript.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteValueResult GetSiteValueResultByOU(string valueKey, string ou) {
            object[] results = this.Invoke("GetSiteValueResultByOU", new object[] {
                        valueKey,
                        ou});
            return ((SiteValueResult)(results[0]));
        }
        
        public void GetSiteValueResultByOUAsync(string valueKey, string ou) {
            this.GetSiteValueResultByOUAsync(valueKey, ou, null);
        }
        
        public void GetSiteValueResultByOUAsync(string valueKey, string ou, object userState) {
            if ((this.GetSiteValueResultByOUOperationCompleted == null)) {
                this.GetSiteValueResultByOUOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteValueResultByOUOperationCompleted);
            }
            this.InvokeAsync("GetSiteValueResultByOU", new object[] {
                        valueKey,
                        ou}, this.GetSiteValueResultByOUOperationCompleted, userState);
        }
        
        private void OnGetSiteValueResultByOUOperationCompleted(object arg) {
            if ((this.GetSiteValueResultByOUCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSiteValueResultByOUCompleted(this, new GetSiteValueResultByOUCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetSiteValueCompletedEventHandler(object sender, GetSiteValueCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSiteValueCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSiteValueCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetSiteValueResultCompletedEventHandler(object sender, GetSiteValueResultCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSiteValueResultCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSiteValueResultCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SiteValueResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SiteValueResult)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetSiteValueResultByOUCompletedEventHandler(object sender, GetSiteValueResultByOUCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetSiteValueResultByOUCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetSiteValueResultByOUCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SiteValueResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SiteValueResult)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
