// Clients of the document server's web services that this helper was built with (web references):
// _vti_bin/Views.asmx and _vti_bin/webpartpages.asmx, the calls CSPV3OfflineBackupHelper makes.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace SPV3OfflineBackupHelper.Views
{
    /// <summary>
    /// The binding name and namespace tie this proxy to the service's SOAP binding; no Url is
    /// assigned here, so the caller sets Url before any call.
    /// </summary>
    [WebServiceBinding(Name = "ViewsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Views : SoapHttpClientProtocol
    {
        /// <summary>
        /// Literal use with wrapped parameters sends listName and viewName as child elements of one
        /// GetViewHtml element in the request namespace, and the first string is the SOAPAction
        /// header.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetViewHtml",
            RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetViewHtml(string listName, string viewName)
        {
            // Invoke finds the operation by this name and matches the array to the method's
            // parameters by position, so the order must stay listName, viewName; results[0] is the
            // return value.
            object[] results = Invoke("GetViewHtml", new object[] { listName, viewName });
            return (XmlNode)results[0];
        }
    }
}

namespace SPV3OfflineBackupHelper.WebParts
{
    [WebServiceBinding(Name = "WebPartPagesWebServiceSoap", Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public class WebPartPagesWebService : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://microsoft.com/sharepoint/webpartpages/GetWebPart2",
            RequestNamespace = "http://microsoft.com/sharepoint/webpartpages", ResponseNamespace = "http://microsoft.com/sharepoint/webpartpages",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetWebPart2(string pageurl, Guid storageKey, Storage storage, SPWebServiceBehavior behavior)
        {
            // storage and behavior go out as their enum member names, e.g. Storage.Shared as
            // Shared, in the namespace given by their XmlType.
            object[] results = Invoke("GetWebPart2", new object[] { pageurl, storageKey, storage, behavior });
            return (string)results[0];
        }
    }

    [XmlType(Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public enum Storage { None, Personal, Shared }

    [XmlType(Namespace = "http://microsoft.com/sharepoint/webpartpages")]
    public enum SPWebServiceBehavior { Version2, Version3 }
}
