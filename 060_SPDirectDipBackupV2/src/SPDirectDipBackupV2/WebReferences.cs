// Client of the document server's _vti_bin/Views.asmx web service that this module was built with (web
// reference): the call SPDirectDipBackupV2 makes.
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace SPDirectDipBackupV2.Views
{
    [WebServiceBinding(Name = "ViewsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Views : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetViewHtml",
            RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetViewHtml(string listName, string viewName)
        {
            object[] results = Invoke("GetViewHtml", new object[] { listName, viewName });
            return (XmlNode)results[0];
        }
    }
}
