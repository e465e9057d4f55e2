namespace PrideZa.RootObjectMap {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:deployment-rootobjectmap-schema")]
    [System.Xml.Serialization.XmlRootAttribute("RootObjects", Namespace="urn:deployment-rootobjectmap-schema", IsNullable=false)]
    public partial class SPRootObjects {
        
        private SPRootObject[] rootObjectField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RootObject")]
        public SPRootObject[] RootObject {
            get {
                return this.rootObjectField;
            }
            set {
                this.rootObjectField = value;
            }
        }
    }
}
