/*
 * A SOAP client for the portal's area service. Each method calls the base Invoke with the
 * operation name and its arguments in parameter order, then casts element 0 of the result array,
 * which holds the return value. The shared namespace constant supplies both the SOAPAction prefix
 * and the request and response namespaces. AreaListingData is the XML-serialized form of one
 * listing, sent and received by the listing calls. No constructor sets Url, so the caller sets it
 * on the base class before any call.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace Microsoft.SharePointPortalServer.WebQueryService {

    /// <summary>
    /// Client of the 2003 portal's area service (_vti_bin/AreaService.asmx): the calls CVArea makes.
    /// </summary>
    [WebServiceBinding(Name="AreaServiceSoap", Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public class AreaService : SoapHttpClientProtocol {

        /// <summary>
        /// It must match the binding namespace and the XmlType namespace on AreaListingData, or the
        /// elements will not be recognised.
        /// </summary>
        const string ns = "http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/";

        [SoapDocumentMethod(ns + "GetHomeAreaID", RequestNamespace=ns, ResponseNamespace=ns)]
        public Guid GetHomeAreaID() {
            // The empty argument array means the operation has no parameters.
            return (Guid)this.Invoke("GetHomeAreaID", new object[0])[0];
        }

        [SoapDocumentMethod(ns + "GetSubAreas", RequestNamespace=ns, ResponseNamespace=ns)]
        public Guid[] GetSubAreas(Guid parentID) {
            // Returns the ids of the child areas of parentID; these ids are what GetAreaData and
            // GetAreaListings take.
            return (Guid[])this.Invoke("GetSubAreas", new object[] { parentID })[0];
        }

        [SoapDocumentMethod(ns + "GetAreaData", RequestNamespace=ns, ResponseNamespace=ns)]
        public AreaData GetAreaData(Guid AreaID) {
            return (AreaData)this.Invoke("GetAreaData", new object[] { AreaID })[0];
        }

        [SoapDocumentMethod(ns + "SetAreaData", RequestNamespace=ns, ResponseNamespace=ns)]
        public void SetAreaData(Guid AreaID, AreaData areaData) {
            // The results are discarded, and a server fault surfaces as a SoapException from
            // Invoke.
            this.Invoke("SetAreaData", new object[] { AreaID, areaData });
        }

        [SoapDocumentMethod(ns + "CreateArea", RequestNamespace=ns, ResponseNamespace=ns)]
        public Guid CreateArea(Guid ParentID, string AreaName, string AreaTemplate) {
            // Invoke serializes the arguments by position, so this array order must match the
            // method's parameter order.
            return (Guid)this.Invoke("CreateArea", new object[] { ParentID, AreaName, AreaTemplate })[0];
        }

        [SoapDocumentMethod(ns + "GetAreaListings", RequestNamespace=ns, ResponseNamespace=ns)]
        public Guid[] GetAreaListings(Guid AreaID) {
            return (Guid[])this.Invoke("GetAreaListings", new object[] { AreaID })[0];
        }

        [SoapDocumentMethod(ns + "GetAreaListingData", RequestNamespace=ns, ResponseNamespace=ns)]
        public AreaListingData GetAreaListingData(Guid AreaListingID) {
            return (AreaListingData)this.Invoke("GetAreaListingData", new object[] { AreaListingID })[0];
        }

        [SoapDocumentMethod(ns + "SetAreaListingData", RequestNamespace=ns, ResponseNamespace=ns)]
        public void SetAreaListingData(Guid AreaListingID, AreaListingData areaListingData) {
            this.Invoke("SetAreaListingData", new object[] { AreaListingID, areaListingData });
        }

        [SoapDocumentMethod(ns + "CreateAreaListing", RequestNamespace=ns, ResponseNamespace=ns)]
        public Guid CreateAreaListing(Guid ParentID, string Title, string Description, ListingType Type, string Url) {
            // XmlSerializer sends the ListingType value by its name.
            return (Guid)this.Invoke("CreateAreaListing", new object[] { ParentID, Title, Description, Type, Url })[0];
        }
    }

    /// <summary>One listing of an area, as the area service sends it.</summary>
    [XmlType(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public class AreaListingData {
        public Guid ListingID;
        public Guid AreaID;
        public string Title;
        public string Description;
        /// <summary>
        /// Public fields become elements with the same names, so this lower-case "url" must match
        /// the service's element name exactly.
        /// </summary>
        public string url;
        public ListingType Type;
        public ListingStatus Status;
        public int Order;
        public string SmallIconUrl;
        public string LargeIconUrl;
        /// <summary>
        /// DateTime fields are value types, so they are always serialized; an unset one goes out as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime AppearanceDate;
        public DateTime ExpirationDate;
        public DateTime CreationDate;
        public DateTime LastModified;
        public string LastModifiedBy;
        public Guid PersonGuid;
        public string PersonPreferredName;
        public string PersonEmail;
        public bool Bool1;
        public bool Bool2;
        public bool Bool3;
        public int Int1;
        public int Int2;
        public int Int3;
        public DateTime Datetime1;
        public string NVarChar1;
        public string NVarChar2;
        public string NVarChar3;
        public string NVarChar4;
        public string NText1;
    }
}
