/*
 * Declares the search result item in two XmlSerializer shapes, plus the parts both share.
 * ResultItem80 and GResultItem carry the same file, job, aFile and rank attributes; GResultItem
 * adds an item id, security, metadata and a restore status. Both reuse GAppSpecificResult for mail
 * header fields and GTag for tags. ResultItem80 holds its GTag list directly, while GResultItem
 * wraps it in GTags, so the two write tags at different depths.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;

namespace DM2ContentIndexingMsg
{
    /// <summary>
    /// A search result item as the older (8.0) index stored it: the job id may sit in
    /// contentIndexingJobId, and the tags are a plain list.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_ResultItem80", Namespace = "", IsNullable = false)]
    public class ResultItem80 : ProcessingInfoBase
    {
        [XmlAttribute] public string filePath { get; set; }
        [XmlAttribute] public string fileName { get; set; }
        [XmlAttribute] public string folderPath { get; set; }
        [XmlAttribute] public int appId { get; set; }
        [XmlAttribute] public int appType { get; set; }
        [XmlAttribute] public int commcellNo { get; set; }
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public int pushError { get; set; }
        /// <summary>
        /// Long attributes are always written, so an item built without a size writes sizeKB="0".
        /// </summary>
        [XmlAttribute] public long sizeKB { get; set; }
        [XmlAttribute] public long modifiedTime { get; set; }
        [XmlAttribute] public long jobId { get; set; }
        [XmlAttribute] public long ciJobId { get; set; }
        /// <summary>
        /// GResultItem has no attribute of this name, so this value has no place in that shape.
        /// </summary>
        [XmlAttribute] public long contentIndexingJobId { get; set; }
        [XmlAttribute] public long backupTime { get; set; }
        [XmlAttribute] public long aFileId { get; set; }
        [XmlAttribute] public long aFileOffset { get; set; }
        [XmlAttribute] public long aFileLength { get; set; }
        [XmlAttribute] public string dynTeaser { get; set; }
        [XmlAttribute] public int rank { get; set; }
        [XmlAttribute] public string viewsourceurl { get; set; }
        [XmlAttribute] public string documentId { get; set; }
        [XmlAttribute] public string MIMEType { get; set; }
        public GAppSpecificResult appSpecific { get; set; }
        /// <summary>
        /// Written as &lt;tags&gt;&lt;GTag id=".." name=".." /&gt;&lt;/tags&gt;, one level
        /// shallower than GResultItem.tags.
        /// </summary>
        public List<GTag> tags { get; set; }
    }

    /// <summary>A search result item in the current (9.0) schema.</summary>
    [System.SerializableAttribute()]
    [XmlRoot("DM2ContentIndexing_GResultItem", Namespace = "", IsNullable = false)]
    public class GResultItem : ProcessingInfoBase
    {
        /// <summary>
        /// A string, unlike the numeric ids around it; a null leaves the attribute out, while every
        /// int and long attribute here is written even at 0.
        /// </summary>
        [XmlAttribute] public string ResultItemID { get; set; }
        [XmlAttribute] public string filePath { get; set; }
        [XmlAttribute] public string fileName { get; set; }
        [XmlAttribute] public string folderPath { get; set; }
        [XmlAttribute] public int appId { get; set; }
        [XmlAttribute] public int appType { get; set; }
        [XmlAttribute] public int commcellNo { get; set; }
        [XmlAttribute] public int clientId { get; set; }
        [XmlAttribute] public int pushError { get; set; }
        [XmlAttribute] public long sizeKB { get; set; }
        [XmlAttribute] public long modifiedTime { get; set; }
        [XmlAttribute] public long jobId { get; set; }
        [XmlAttribute] public long ciJobId { get; set; }
        [XmlAttribute] public long backupTime { get; set; }
        [XmlAttribute] public long aFileId { get; set; }
        [XmlAttribute] public long aFileOffset { get; set; }
        [XmlAttribute] public long aFileLength { get; set; }
        [XmlAttribute] public string dynTeaser { get; set; }
        [XmlAttribute] public int rank { get; set; }
        [XmlAttribute] public string viewsourceurl { get; set; }
        [XmlAttribute] public string documentId { get; set; }
        [XmlAttribute] public string MIMEType { get; set; }
        public GAppSpecificResult appSpecific { get; set; }
        public GSecurity security { get; set; }
        /// <summary>
        /// Written as &lt;tags&gt;&lt;tag&gt;&lt;GTag …/&gt;&lt;/tag&gt;&lt;/tags&gt;: the GTags
        /// element, then its tag list's wrapper, then one GTag per entry.
        /// </summary>
        public GTags tags { get; set; }
        public GResultItemMetaData metaData { get; set; }
        /// <summary>
        /// Declared after the elements, but as an attribute it still sits on the GResultItem start
        /// tag, written as 0 when unset.
        /// </summary>
        [XmlAttribute] public int restoreStatus { get; set; }
    }

    /// <summary>What only one application type has: for mail, the mail's header fields.</summary>
    [System.SerializableAttribute()]
    public class GAppSpecificResult
    {
        /// <summary>
        /// A null eMail writes no element, and an item read without one keeps eMail null.
        /// </summary>
        public EMail eMail { get; set; }
    }

    [System.SerializableAttribute()]
    public class EMail
    {
        /// <summary>
        /// from, to and subject are plain strings; nothing here splits to into separate addresses.
        /// </summary>
        [XmlAttribute] public string from { get; set; }
        [XmlAttribute] public string to { get; set; }
        [XmlAttribute] public string subject { get; set; }
    }

    /// <summary>Access data of an item; the converters only create it empty.</summary>
    [System.SerializableAttribute()]
    public class GSecurity
    {
    }

    /// <summary>Extra metadata of an item; the converters only create it empty.</summary>
    [System.SerializableAttribute()]
    public class GResultItemMetaData
    {
        /// <summary>
        /// The id lists are single strings, not List properties, so each is one attribute and any
        /// separator inside it is the caller's concern.
        /// </summary>
        [XmlAttribute] public string containerIdList { get; set; }
        [XmlAttribute] public string legalHoldList { get; set; }
        [XmlAttribute] public string DBtagIdList { get; set; }
        [XmlAttribute] public string tagIdList { get; set; }
        [XmlAttribute] public int legalHoldStatus { get; set; }
        [XmlAttribute] public int ermStatus { get; set; }
        [XmlAttribute] public string destinationPath { get; set; }
        [XmlAttribute] public string comment { get; set; }
        /// <summary>
        /// Written as &lt;comments&gt;&lt;UserComment …/&gt;&lt;/comments&gt;, separate from the
        /// single comment attribute above.
        /// </summary>
        public List<UserComment> comments { get; set; }
    }

    [System.SerializableAttribute()]
    public class GTags
    {
        /// <summary>
        /// Created with the object, so tag is a usable empty list on a new GTags; only an explicit
        /// set to null makes it null.
        /// </summary>
        private List<GTag> tagField = new List<GTag>();

        public List<GTag> tag { get { return tagField; } set { tagField = value; } }
    }

    [System.SerializableAttribute()]
    public class GTag
    {
        /// <summary>
        /// id and name are both strings, so a numeric id round-trips as text.
        /// </summary>
        [XmlAttribute] public string id { get; set; }
        [XmlAttribute] public string name { get; set; }
    }
}
