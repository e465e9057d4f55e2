using System.Xml.Serialization;

namespace PelveVel.WebPartPagesSvcClient.WebpartpagesSvc {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/sharepoint/webpartpages")]
    public enum Storage {

        /// <remarks/>
        None,

        /// <remarks/>
        Personal,

        /// <remarks/>
        Shared,
    }
}
