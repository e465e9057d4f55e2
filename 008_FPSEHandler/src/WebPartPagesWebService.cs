// Client of the document server's web-part pages service (_vti_bin/webpartpages.asmx), the calls FPSEPublish makes.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace FPSEHandler.WebParts
{
    /// <summary>
    /// Url, inherited from the base class, must point at the service before GetWebPart2 is called.
    /// </summary>
    [WebServiceBinding(Name = "WebPartPagesWebServiceSoap", Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public class WebPartPagesWebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Literal, wrapped style: pageurl, storageKey, storage and behavior become the request's
        /// element names; the Guid and both enums travel as text.
        /// </summary>
        [SoapDocumentMethod("http://microsoft.com/sharepoint/webpartpages/GetWebPart2",
            RequestNamespace = "http://microsoft.com/sharepoint/webpartpages", ResponseNamespace = "http://microsoft.com/sharepoint/webpartpages",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetWebPart2(string pageurl, Guid storageKey, Storage storage, SPWebServiceBehavior behavior)
        {
            // Blocks until the reply arrives; a SOAP fault surfaces as an exception.
            object[] results = Invoke("GetWebPart2", new object[] { pageurl, storageKey, storage, behavior });
            return (string)results[0];
        }
    }

    /// <summary>
    /// Member names are the wire text, so renaming one breaks the exchange even though the numeric
    /// values stay the same.
    /// </summary>
    [XmlType(Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public enum Storage { None, Personal, Shared }

    [XmlType(Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public enum SPWebServiceBehavior { Version2, Version3 }
}
