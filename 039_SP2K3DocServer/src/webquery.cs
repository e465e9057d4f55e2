using System.Xml.Serialization;

/// <remarks/>
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum ListingStatus {
    
    /// <remarks/>
    Pending,
    
    /// <remarks/>
    Approved,
    
    /// <remarks/>
    Rejected,
    
    /// <remarks/>
    Archived,
}

/// <remarks/>
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum ListingType {
    
    /// <remarks/>
    Keyword,
    
    /// <remarks/>
    Site,
    
    /// <remarks/>
    TeamSite,
    
    /// <remarks/>
    News,
    
    /// <remarks/>
    ExternalUrl,
    
    /// <remarks/>
    Person,
}

/// <remarks/>
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://microsoft.com/webservices/SharePointPortalServer/WebQueryService/")]
public enum AreaNavigation {
    
    /// <remarks/>
    Show,
    
    /// <remarks/>
    Hide,
}
