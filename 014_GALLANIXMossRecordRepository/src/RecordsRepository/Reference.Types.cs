namespace GALLANIX.Moss.RecordRepository.RecordsRepository {
    using System.Xml.Serialization;
    
    // The pieces of the officialfile.asmx proxy that Reference.cs names but does not hold, in
    // the shape wsdl.exe gives them.
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/recordsrepository/")]
    public partial class RecordsRepositoryProperty {
        
        /// <remarks/>
        public string Name { get; set; }
        
        /// <remarks/>
        public string Other { get; set; }
        
        /// <remarks/>
        public string Type { get; set; }
        
        /// <remarks/>
        public string Value { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetServerInfoCompletedEventHandler(object sender, GetServerInfoCompletedEventArgs e);
    
    /// <summary>Result of an asynchronous call whose answer is one string.</summary>
    public partial class StringCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal StringCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    public partial class SubmitFileCompletedEventArgs : StringCompletedEventArgs {
        internal SubmitFileCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class GetServerInfoCompletedEventArgs : StringCompletedEventArgs {
        internal GetServerInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class GetRecordRoutingCollectionCompletedEventArgs : StringCompletedEventArgs {
        internal GetRecordRoutingCollectionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public partial class GetRecordRoutingCompletedEventArgs : StringCompletedEventArgs {
        internal GetRecordRoutingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
