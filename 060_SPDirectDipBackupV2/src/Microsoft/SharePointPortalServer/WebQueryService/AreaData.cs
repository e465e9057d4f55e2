/*
 * Defines the data types that XmlSerializer reads and writes for a portal web query service: an
 * area record with public fields and three enums for navigation, listing status and listing type.
 * Each type is bound to the same XML namespace, so their elements match the service's schema.
 */
using System;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace Microsoft.SharePointPortalServer.WebQueryService{
    using System.Xml.Serialization;
    
    /// <summary>
    /// XmlSerializer maps each public field to a child element named after that field, in
    /// declaration order and in this namespace. Renaming, reordering or retyping a field changes
    /// the XML this class reads and writes.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public class AreaData {
        
        public System.Guid AreaID;
        
        public System.Guid ParentID;
        
        public string AreaName;
        
        public string SmallIconUrl;
        
        public int ListingCount;
        
        public string UrlOverride;
        
        public string UrlNavigation;
        
        public string WebUrl;
        
        public AreaNavigation Navigation;
        
        public bool System;
        
        /// <summary>
        /// The DateTime fields are value types, so they are always written. An element missing on
        /// input leaves the field at DateTime.MinValue.
        /// </summary>
        public System.DateTime AppearanceDate;
        
        public System.DateTime ExpirationDate;
        
        public System.DateTime CreationDate;
        
        public System.DateTime LastModified;
        
        public string LargeIconUrl;
        
        public string Description;
        
        public bool IsPublicNav;
        
        public bool HonorOrder;
        
        public int Order;
        
        public int Depth;
        
        public byte InheritUrl;
        
        public System.Guid OwnerGuid;
        
        public string Owner;
        
        public string OwnerEmail;
        
        public string OwnerPicture;
        
        /// <summary>
        /// The array is written as a wrapper element with one string element per entry. A null
        /// array writes no element.
        /// </summary>
        public string[] Synonyms;
        
        public bool Bool1;
        
        public bool Bool2;
        
        public bool Bool3;
        
        public string NVarChar1;
        
        public string NVarChar2;
        
        public string NVarChar3;
        
        public string NVarChar4;
        
        public int Int1;
        
        public int Int2;
        
        public int Int3;
        
        public System.DateTime Datetime1;
        
        public string NText1;
    }
    
    /// <summary>
    /// XmlSerializer writes enum members by name, so renaming one changes the wire text. Numeric
    /// values start at 0 in declaration order.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public enum AreaNavigation {
        
        Show,
        
        Hide,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public enum ListingStatus {
        
        Pending,
        
        Approved,
        
        Rejected,
        
        Archived,
    }
    
    
    /// <summary>
    /// As with the other enums, the XML carries member names such as Person, not their numbers.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
    public enum ListingType {
        
        Keyword,
        
        Site,
        
        TeamSite,
        
        News,
        
        ExternalUrl,
        
        Person,
    }
}
#pragma warning restore 1591
