// Client of the document server's forms-authentication service (_vti_bin/authentication.asmx), the calls FPSEPublish makes.
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace FPSEHandler.fbaAuth
{
    /// <summary>
    /// Requests go to the inherited Url property, which callers set before Login.
    /// </summary>
    [WebServiceBinding(Name = "AuthenticationSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Authentication : SoapHttpClientProtocol
    {
        /// <summary>
        /// Literal, wrapped style: the parameter names username and password become the request's
        /// element names, so renaming them changes the message.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/Login",
            RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LoginResult Login(string username, string password)
        {
            // Invoke blocks until the reply arrives; a SOAP fault surfaces as an exception rather
            // than as a result.
            object[] results = Invoke("Login", new object[] { username, password });
            return (LoginResult)results[0];
        }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class LoginResult
    {
        /// <summary>
        /// If the reply omits this element the value stays NoError, the enum's zero member.
        /// </summary>
        public LoginErrorCode ErrorCode { get; set; }
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public enum LoginErrorCode { NoError, NotInFormsAuthenticationMode, PasswordNotMatch }

    [XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public enum AuthenticationMode { None, Windows, Passport, Forms }
}
