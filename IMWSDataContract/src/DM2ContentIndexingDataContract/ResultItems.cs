using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace DM2ContentIndexingDataContract
{
    // The web service's data contracts for the content index. The console loads them by
    // reflection from this assembly (namespace DM2ContentIndexingDataContract, assembly
    // IMWSDataContract), so they live here and not in an assembly of their own.

    /// <summary>Where a retrieve-all request comes from.</summary>
    public enum ERetrieveAllContext
    {
        eFromDirectorPolicy
    }

    [System.SerializableAttribute()]
    public class NameValueMap
    {
        [XmlAttribute] public string name { get; set; }
        [XmlAttribute] public string value { get; set; }
    }

    [System.SerializableAttribute()]
    public class NameValueMaps
    {
        public List<NameValueMap> nameValues { get; set; }
    }

    /// <summary>A search result item; customProperties holds the console's own named values.</summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_GResultItem", Namespace = "", IsNullable = false)]
    public class GResultItem : ProcessingInfoBase
    {
        public NameValueMaps customProperties { get; set; }
        [XmlAttribute] public string ResultItemID { get; set; }
        [XmlAttribute] public string documentId { get; set; }
        [XmlAttribute] public int commcellNo { get; set; }
        [XmlAttribute] public long aFileId { get; set; }
        [XmlAttribute] public long aFileOffset { get; set; }
        [XmlAttribute] public int restoreStatus { get; set; }
        public DM2ContentIndexingMsg.GTags tags { get; set; }
        public DM2ContentIndexingMsg.GResultItemMetaData metaData { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_GResultItems", Namespace = "", IsNullable = false)]
    public class GResultItems : ProcessingInfoBase
    {
        public List<GResultItem> resultItem { get; set; }
    }
}
