/*
 * Three enums serialized under the web query service XML namespace: area navigation visibility,
 * listing approval status and listing type, each with explicit values that follow its declared
 * order.
 */
using System.Xml.Serialization;

[XmlType(Namespace = "http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum AreaNavigation
{
    Show = 0,
    Hide = 1,
}

[XmlType(Namespace = "http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum ListingStatus
{
    Pending = 0,
    Approved = 1,
    Rejected = 2,
    Archived = 3,
}

[XmlType(Namespace = "http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum ListingType
{
    Keyword = 0,
    Site = 1,
    TeamSite = 2,
    News = 3,
    ExternalUrl = 4,
    Person = 5,
}
