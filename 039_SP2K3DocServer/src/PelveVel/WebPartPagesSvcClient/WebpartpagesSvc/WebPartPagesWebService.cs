/*
 * A client proxy for a SOAP web service that manages web part pages: fetching page documents,
 * rendering, reading, adding, saving and deleting web parts, and querying connection compatibility
 * between pages. Each operation comes as three methods. The synchronous one sends the request and
 * waits. The Begin method starts the same request asynchronously, and its End method collects the
 * result. All three reach the server through the SoapHttpClientProtocol base class, which
 * serializes the argument array to a document/literal wrapped SOAP message, posts it to Url and
 * deserializes the reply. No state is kept besides the endpoint and the base-class connection
 * settings.
 */
namespace PelveVel.WebPartPagesSvcClient.WebpartpagesSvc {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebPartPagesWebServiceSoap", Namespace="http://microsoft.com/sharepoint/webpartpages")]
    public class WebPartPagesWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public WebPartPagesWebService(string strUrlAsmx) {
            // There is no default endpoint, so every instance must be built with the full service
            // address, and all calls go there. Credentials, timeout and proxy keep their
            // base-class defaults unless the caller sets them before calling.
            this.Url = strUrlAsmx;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetWebPartPageDocument", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetWebPartPageDocument(string documentName) {
            // Invoke looks up the proxy method by this name to find its SoapDocumentMethod
            // attribute and parameter layout, so the string must match the C# method name exactly.
            // The array elements are serialized by position, so their order must follow the
            // method's parameters. A SOAP fault returned by the server is raised as a
            // SoapException rather than returned.
            object[] results = this.Invoke("GetWebPartPageDocument", new object[] {
                        documentName});
            // Element 0 of the results array is the deserialized return value of the operation;
            // any out parameters would follow it at higher indexes.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWebPartPageDocument(string documentName, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke resolves serialization metadata through the synchronous method of the
            // same name, so renaming or removing GetWebPartPageDocument would break this call as
            // well. The callback runs when the response arrives, and asyncState is handed back
            // through the IAsyncResult.
            return this.BeginInvoke("GetWebPartPageDocument", new object[] {
                        documentName}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetWebPartPageDocument(System.IAsyncResult asyncResult) {
            // Must receive the IAsyncResult returned by the matching Begin call. EndInvoke blocks
            // until the response is available and rethrows any transport or SOAP error from the
            // request here, not in Begin.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/RenderWebPartForEdit", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RenderWebPartForEdit(string webPartXml) {
            // The web part definition is sent as a single string argument, so any XML it holds is
            // escaped as text inside the request element rather than embedded as markup.
            object[] results = this.Invoke("RenderWebPartForEdit", new object[] {
                        webPartXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenderWebPartForEdit(string webPartXml, System.AsyncCallback callback, object asyncState) {
            // Same asynchronous pattern as the other Begin methods; the result must be collected
            // with EndRenderWebPartForEdit using the returned IAsyncResult.
            return this.BeginInvoke("RenderWebPartForEdit", new object[] {
                        webPartXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndRenderWebPartForEdit(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetXmlDataFromDataSource", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetXmlDataFromDataSource(string queryXml) {
            // The query travels as a plain string, and the data comes back as a string that the
            // caller must parse itself.
            object[] results = this.Invoke("GetXmlDataFromDataSource", new object[] {
                        queryXml});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetXmlDataFromDataSource(string queryXml, System.AsyncCallback callback, object asyncState) {
            // Pairs with EndGetXmlDataFromDataSource; the operation name string must stay
            // identical to the synchronous method's name.
            return this.BeginInvoke("GetXmlDataFromDataSource", new object[] {
                        queryXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetXmlDataFromDataSource(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/AddWebPart", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Guid AddWebPart(string pageUrl, string webPartXml, Storage storage) {
            // Three arguments in declared order: page address, web part definition and the storage
            // value, which is serialized with XmlSerializer like the other arguments.
            object[] results = this.Invoke("AddWebPart", new object[] {
                        pageUrl,
                        webPartXml,
                        storage});
            // The Guid in the response identifies the added web part. It is the value to pass as
            // storageKey to GetWebPart, SaveWebPart and DeleteWebPart for the same page.
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddWebPart(string pageUrl, string webPartXml, Storage storage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddWebPart", new object[] {
                        pageUrl,
                        webPartXml,
                        storage}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Guid EndAddWebPart(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetWebPart", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetWebPart(string pageurl, System.Guid storageKey, Storage storage) {
            // The parameter here is spelled pageurl, unlike pageUrl in the other operations. With
            // wrapped literal style, parameter names become element names, so this spelling is
            // what appears in the request XML.
            object[] results = this.Invoke("GetWebPart", new object[] {
                        pageurl,
                        storageKey,
                        storage});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWebPart(string pageurl, System.Guid storageKey, Storage storage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetWebPart", new object[] {
                        pageurl,
                        storageKey,
                        storage}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetWebPart(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetWebPartProperties", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetWebPartProperties(string pageUrl, Storage storage) {
            // This is the only operation whose result is an XmlNode rather than a string or Guid.
            object[] results = this.Invoke("GetWebPartProperties", new object[] {
                        pageUrl,
                        storage});
            // The serializer delivers the response content as a node, so callers can navigate the
            // returned XML directly without parsing a string.
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWebPartProperties(string pageUrl, Storage storage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetWebPartProperties", new object[] {
                        pageUrl,
                        storage}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Xml.XmlNode EndGetWebPartProperties(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/SaveWebPart", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveWebPart(string pageUrl, System.Guid storageKey, string webPartXml, Storage storage) {
            // The operation has no return value, so the results array from Invoke is discarded.
            // Success is shown only by the absence of an exception.
            this.Invoke("SaveWebPart", new object[] {
                        pageUrl,
                        storageKey,
                        webPartXml,
                        storage});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSaveWebPart(string pageUrl, System.Guid storageKey, string webPartXml, Storage storage, System.AsyncCallback callback, object asyncState) {
            // The argument order in this array must match BeginSaveWebPart's first four parameters
            // and the synchronous SaveWebPart signature.
            return this.BeginInvoke("SaveWebPart", new object[] {
                        pageUrl,
                        storageKey,
                        webPartXml,
                        storage}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSaveWebPart(System.IAsyncResult asyncResult) {
            // EndInvoke is still required for this void operation: it completes the request and
            // rethrows any fault raised by the save.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/DeleteWebPart", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteWebPart(string pageUrl, System.Guid storageKey, Storage storage) {
            // Removes the web part identified by storageKey on the given page; like SaveWebPart,
            // any error surfaces as an exception.
            this.Invoke("DeleteWebPart", new object[] {
                        pageUrl,
                        storageKey,
                        storage});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteWebPart(string pageUrl, System.Guid storageKey, Storage storage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteWebPart", new object[] {
                        pageUrl,
                        storageKey,
                        storage}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeleteWebPart(System.IAsyncResult asyncResult) {
            // Calling this completes the asynchronous delete and reports its errors; skipping it
            // leaves any failure unobserved.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetWebPartPageConnectionInfo", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetWebPartPageConnectionInfo(string sourcePageUrl, string sourcePageContents, string providerPartID, string lcid) {
            // All four arguments, including lcid, are sent as strings, so any conversion of a
            // numeric locale identifier is up to the caller.
            object[] results = this.Invoke("GetWebPartPageConnectionInfo", new object[] {
                        sourcePageUrl,
                        sourcePageContents,
                        providerPartID,
                        lcid});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWebPartPageConnectionInfo(string sourcePageUrl, string sourcePageContents, string providerPartID, string lcid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetWebPartPageConnectionInfo", new object[] {
                        sourcePageUrl,
                        sourcePageContents,
                        providerPartID,
                        lcid}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetWebPartPageConnectionInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://microsoft.com/sharepoint/webpartpages/GetWebPartCrossPageCompatibility", RequestNamespace="http://microsoft.com/sharepoint/webpartpages", ResponseNamespace="http://microsoft.com/sharepoint/webpartpages", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetWebPartCrossPageCompatibility(string sourcePageUrl, string sourcePageContents, string targetPageUrl, string targetPageContents, string providerPartID, string lcid) {
            // Six string arguments in fixed order: source page address and contents, target page
            // address and contents, provider part identifier, then lcid. Swapping source and
            // target values would still serialize without error, because every argument has the
            // same type.
            object[] results = this.Invoke("GetWebPartCrossPageCompatibility", new object[] {
                        sourcePageUrl,
                        sourcePageContents,
                        targetPageUrl,
                        targetPageContents,
                        providerPartID,
                        lcid});
            // The compatibility answer comes back as a string for the caller to interpret.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetWebPartCrossPageCompatibility(string sourcePageUrl, string sourcePageContents, string targetPageUrl, string targetPageContents, string providerPartID, string lcid, System.AsyncCallback callback, object asyncState) {
            // The six-element array here must match the synchronous call element for element,
            // since both resolve to the same operation metadata.
            return this.BeginInvoke("GetWebPartCrossPageCompatibility", new object[] {
                        sourcePageUrl,
                        sourcePageContents,
                        targetPageUrl,
                        targetPageContents,
                        providerPartID,
                        lcid}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetWebPartCrossPageCompatibility(System.IAsyncResult asyncResult) {
            // Returns the same string the synchronous GetWebPartCrossPageCompatibility would have
            // returned, or throws its error.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
