namespace GALLANIX.Moss.RecordRepository.RecordsRepository {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RecordsRepositorySoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/")]
    public class RecordsRepository : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SubmitFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServerInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRecordRoutingCollectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRecordRoutingOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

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

        public RecordsRepository() {
            this.Url = "http://localhost/_vti_bin/officialfile.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event SubmitFileCompletedEventHandler SubmitFileCompleted;
        
        /// <remarks/>
        public event GetServerInfoCompletedEventHandler GetServerInfoCompleted;
        
        /// <remarks/>
        public event GetRecordRoutingCollectionCompletedEventHandler GetRecordRoutingCollectionCompleted;
        
        /// <remarks/>
        public event GetRecordRoutingCompletedEventHandler GetRecordRoutingCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/recordsrepository/SubmitFile", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitFile([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] fileToSubmit, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] RecordsRepositoryProperty[] properties, string recordRouting, string sourceUrl, string userName) {
            object[] results = this.Invoke("SubmitFile", new object[] {
                        fileToSubmit,
                        properties,
                        recordRouting,
                        sourceUrl,
                        userName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SubmitFileAsync(byte[] fileToSubmit, RecordsRepositoryProperty[] properties, string recordRouting, string sourceUrl, string userName) {
            this.SubmitFileAsync(fileToSubmit, properties, recordRouting, sourceUrl, userName, null);
        }
        
        /// <remarks/>
        public void SubmitFileAsync(byte[] fileToSubmit, RecordsRepositoryProperty[] properties, string recordRouting, string sourceUrl, string userName, object userState) {
            if ((this.SubmitFileOperationCompleted == null)) {
                this.SubmitFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitFileOperationCompleted);
            }
            this.InvokeAsync("SubmitFile", new object[] {
                        fileToSubmit,
                        properties,
                        recordRouting,
                        sourceUrl,
                        userName}, this.SubmitFileOperationCompleted, userState);
        }
        
        private void OnSubmitFileOperationCompleted(object arg) {
            if ((this.SubmitFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitFileCompleted(this, new SubmitFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/recordsrepository/GetServerInfo", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerInfo() {
            object[] results = this.Invoke("GetServerInfo", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetServerInfoAsync() {
            this.GetServerInfoAsync(null);
        }
        
        /// <remarks/>
        public void GetServerInfoAsync(object userState) {
            if ((this.GetServerInfoOperationCompleted == null)) {
                this.GetServerInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServerInfoOperationCompleted);
            }
            this.InvokeAsync("GetServerInfo", new object[0], this.GetServerInfoOperationCompleted, userState);
        }
        
        private void OnGetServerInfoOperationCompleted(object arg) {
            if ((this.GetServerInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServerInfoCompleted(this, new GetServerInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/recordsrepository/GetRecordRoutingCollection" +
            "", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRecordRoutingCollection() {
            object[] results = this.Invoke("GetRecordRoutingCollection", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetRecordRoutingCollectionAsync() {
            this.GetRecordRoutingCollectionAsync(null);
        }
        
        /// <remarks/>
        public void GetRecordRoutingCollectionAsync(object userState) {
            if ((this.GetRecordRoutingCollectionOperationCompleted == null)) {
                this.GetRecordRoutingCollectionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordRoutingCollectionOperationCompleted);
            }
            this.InvokeAsync("GetRecordRoutingCollection", new object[0], this.GetRecordRoutingCollectionOperationCompleted, userState);
        }
        
        private void OnGetRecordRoutingCollectionOperationCompleted(object arg) {
            if ((this.GetRecordRoutingCollectionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRecordRoutingCollectionCompleted(this, new GetRecordRoutingCollectionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sharepoint/soap/recordsrepository/GetRecordRouting", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRecordRouting(string recordRouting) {
            object[] results = this.Invoke("GetRecordRouting", new object[] {
                        recordRouting});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetRecordRoutingAsync(string recordRouting) {
            this.GetRecordRoutingAsync(recordRouting, null);
        }
        
        /// <remarks/>
        public void GetRecordRoutingAsync(string recordRouting, object userState) {
            if ((this.GetRecordRoutingOperationCompleted == null)) {
                this.GetRecordRoutingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRecordRoutingOperationCompleted);
            }
            this.InvokeAsync("GetRecordRouting", new object[] {
                        recordRouting}, this.GetRecordRoutingOperationCompleted, userState);
        }
        
        private void OnGetRecordRoutingOperationCompleted(object arg) {
            if ((this.GetRecordRoutingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRecordRoutingCompleted(this, new GetRecordRoutingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void SubmitFileCompletedEventHandler(object sender, SubmitFileCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetRecordRoutingCollectionCompletedEventHandler(object sender, GetRecordRoutingCollectionCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetRecordRoutingCompletedEventHandler(object sender, GetRecordRoutingCompletedEventArgs e);
}
