/*
 * Declares, as constant strings, the element and attribute names of a content-indexing search
 * response document, so every piece of code that writes or reads that XML can refer to each name
 * through one shared constant.
 */
namespace DM2WebLib
{
    /// <summary>
    /// The struct only holds constants, so it is never instantiated for state. C# inlines const
    /// values into the assemblies that use them, so changing a value here needs those assemblies
    /// rebuilt.
    /// </summary>
    public struct ResultXMLTags
    {
        // XML tags
        public const string RESULTSET ="DM2ContentIndexing_SearchResponse";
        public const string PROCESSING_INFO = "proccessingInfo";
        public const string TOTAL_HITS = "totalHits";
        public const string SAMPLING_HITS = "sampledHits";
        public const string TOTAL_SEARCHTIMESECS= "timeTakenSeconds";
        /// <summary>
        /// The constant name and the tag text differ. The XML carries "pageSize".
        /// </summary>
        public const string DOCSRETRIEVED ="pageSize";
        public const string RESULTITEMS ="resultItems";
        public const string RESULTITEM="resultItem";
        public const string FILEPATH="filePath";
        public const string FILENAME="fileName";
        public const string FOLDERPATH="folderPath";
        public const string APPTYPE="appType";
        public const string COMMCELLNO="commcellNo";
        public const string CLIENTID="clientId";
        public const string PUSHERROR="pushError";
        public const string SIZEINKB="sizeKB";
        public const string MODIFIEDTIME="modifiedTime";
        public const string BACKUPTIME="backupTime";
        public const string AFILEID="aFileId";
        public const string AFILEOFFSET="aFileOffset";
        public const string AFILELENGTH="aFileLength";
        public const string DYNTEASER="dynTeaser";
        public const string MAILBOX="mailBox";
        public const string RECIEVETIME="recieveTime";
        public const string LINKS="links";
        public const string LINKOWNERS="linkOwners";
        public const string ATTACHEDTO="attachedTo";
        public const string ATTACHMENTS="attachments";
        public const string SECURITY="security";
        public const string FILEOWNER="fileOwner";
        public const string RANK="rank";
        public const string APPSPECIFIC="appSpecific";
        /// <summary>
        /// These three values work together. The xsi prefix is declared through xmlns:xsi, and then
        /// noNamespaceSchemaLocation names the schema file given by XMLXSDLOCATION for a document
        /// without a target namespace.
        /// </summary>
        public const string XML_NS_TAG = "xmlns:xsi";
        public const string XMLXSDLOCATION = "DM2ContentIndexing_SearchResponseType.xsd";
        public const string XSI_ATTRIBUTE = "xsi:noNamespaceSchemaLocation";

        /// <summary>
        /// The names from here to NAV_NUMBEROFENTRIES describe navigators, each with a display
        /// name, units and buckets that carry a name and an entry count.
        /// </summary>
        public const string NAV_NAVIGATOR = "navigator";
        public const string NAV_NAVIGATORDISPLAYNAME = "navDisplayName";
        public const string NAV_DISPLAYUNITS = "displayUnits";
        public const string NAV_BUCKET = "bucket";
        public const string NAV_BUCKET_NAME = "bucketName";
        public const string NAV_NUMBEROFENTRIES = "numberOfEntries";
        public const string APPLIED_BUCKETS = "appliedBuckets";
        public const string MIME_TYPE = "MIMEType";
        public const string CIJOBID = "ciJobId";
        public const string APPID = "appId";
        public const string MESSAGEFLAGS = "messageFlags";

        /// <summary>
        /// The constant name and the tag text differ. The XML carries "documentId".
        /// </summary>
        public const string CONTENTID = "documentId";

        public const string TAGUSERS = "tagUsers";

        public const string VIEWSOURCEURL = "viewsourceurl";

        public const string HTMLSOURCE = "htmlsource";

    }

}
