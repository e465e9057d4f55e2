using System;
using System.Resources;

namespace DM2WebLib
{
    #region Data Contracts

    /// <summary>
    /// Element names and dictionary keys for the search, page, navigation and push error request
    /// XML. The values must match what the receiving side expects.
    /// </summary>
    public struct QueryXMLTags
    {
        public const string DM2SEARCH = "DM2ContentIndexing_SearchRequest";
        public const string COMMON_FIELDS = "cFieldsAllUsers";
        public const string COMMON_FIELDS_ADMIN = "cFieldsAdminComp";
        public const string QUERY_SOURCE = "querySource";
        public const String SEARCH_PRIMARY_SECONDARY = "searchPrimarySecondary";
        public const string SIZEINKB_FILTER = "SizeinKB";
        public const string URL_PATH = "FolderPath";

        public const String SEARCHAPPTYPES = "searchAppTypes";
        public const String SORTBY = "sortBy";
        public const String SORTDIRECTION = "sortDirection";
        public const String FILTER = "filter";
        public const String HIDDEN_FIELDS_NODE = "HiddenFields";
        public const String USER_SIDS = "UserSIDs";

        public const String CLIENT = "client";
        public const String IDA = "iDAs";
        public const String PAGE_SIZE = "pageSize";

        /// <summary>
        /// The bounds of the size range are sent as separate elements.
        /// </summary>
        public const String SIZERANGE_MIN = "sizeRangeMin";
        public const String SIZERANGE_MAX = "sizeRangeMax";
        public const String USERNAME = "userName";

        /// <summary>
        /// Its values are the QUERYTYPE_* strings in QueryXMLValues.
        /// </summary>
        public const String QUERYTYPE = "queryType"; // Values can be any/exact_phrase/all; modifier for match_Mode

        public const String FILE_APPTYPE = "file";
        public const String FILESARCHIVED_APPTYPE = "filesArchived";
        public const String FILESBACKEDUP_APPTYPE = "filesBackedup";

        public const String EMAILARCHIVED = "eMailArchived";
        public const String EMAILBACKEDUP = "eMailBackedup";
        public const String EMAILJOURNALED = "eMailJournaled";

        public const String LOTUS_APPTYPE = "lotus";
        public const String SHAREPOINT_APPTYPE = "sharepoint";
        public const String SPARCHIVED_APPTYPE = "sharepointArchived";
        public const String SPBACKEDUP_APPTYPE = "sharepointBackedup";


        // keys into dictionaries from the xml tags above
        public const string VAL = "val";
        public const string ID = "id";
        public const string FOLDERPATH = "folderPath";
        public const string FILENAME = "fileName";
        public const string RECEIVEFROMDATE = "receiveFromDate";
        public const string RECEIVETODATE = "receiveToDate";
        public const string FILES = "files";
        public const String MODIFIEDFROMDATE = "modifiedFromDate";
        public const String MODIFIEDTODATE = "modifiedToDate";
        // #################### end of file specific stuff

        /// All the structures that will be added to the XML are abstracted below
        public const String CREATEDFROMDATE = "createdFromDate";
        public const String CREATEDTODATE = "createdToDate";
        public const String ACCESSEDFROMDATE = "accessedFromDate";
        public const String ACCESSEDTODATE = "accessedToDate";

        public const String APPTYPESPECIFIC = "appTypeSpecific";

        /// This  struct had the identifiers to build a Push Error request
        public const String PUSHERRORREQUEST = "DM2ContentIndexing_PushErrorRequest";

        /// This defines the querySource query item
        public const String SEARCHERRORS = "searchErrors";

        /// Sampling Increment for Explore data set
        public const String SAMPLINGINCREMENT = "samplingIncrement";
        /// If true, the query contains Fast query params directly
        public const String ISRAWQUERY = "isRawQuery";
        public const String SEARCHSPECIFIEDUSERS = "searchSpecifiedUsers";
        public const String ADSERVICEUSERNAME = "adServiceUserName";
        /// <summary>
        /// This tag carries a password value in the request XML.
        /// </summary>
        public const String ADSERVICEUSERPWD = "adServicePassword";
        /// <summary>
        /// The constant's name refers to secure LDAP, but the element it writes is "flags".
        /// </summary>
        public const String USESECURELDAP = "flags";
        public const String BROWSEFROMTIME = "browseFromTime";
        public const String BROWSETOTIME = "browseToTime";
        public const String APPTYPESADMIN = "appTypes";
        public const String SUBCLIENT = "subclient";
        public const String SEARCHCLIENT = "searchClient";
        public const String SEARCHCLIENTS = "searchClients";

        /// Identifiers for Intra-Operator Driven Query Structures
        public const String SUBJECTINTRAOPERATOR = "subjectIntraOper";
        public const String TOINTRAOPERATOR = "toIntraOper";
        public const String FROMINTRAOPERATOR = "fromIntraOper";
        public const String CCINTRAOPERATOR = "ccIntraOper";
        public const String BCCINTRAOPERATOR = "bccIntraOper";
        public const String FOLDERPATHINTRAOPERATOR = "folderPathIntraOper";
        public const String FILENAMEINTRAOPERATOR = "fileNameIntraOper";
        public const String OPTIONS = "options";
        public const String BUCKETNAME = "bucketName";
        public const String DELETEBUCKETNAMES = "deleteBucketNames";
      
        /// This is used by the Search Client Services to build a page request
        public const String PAGEREQUEST = "DM2ContentIndexing_PageRequest";
        public const String DELETEBUCKET = "deleteBucket";
        /// This is used by the Search Client Service to build navigation requests
        public const String NAVIGATIONREQUEST = "DM2ContentIndexing_NavigationRequest";

        // Add XML tags for ACL Securities..proposed Implementation
        public const String ADCREDENTIALLIST = "adCredentialList";
        public const String OWNERLIST = "ownerList";
        public const String OWNERGROUPLIST = "ownerGroupList";
        // adding Separate list for File access
        public const String FILEACCESSLIST = "fileAccessList";
        public const String FILEACCESSGROUPLIST = "fileAccessGroupList";

        public const String ADSERVERNAME = "adServerName";
        public const String OWNERLISTINTRAOPERATOR = "ownerListIntraOperator";
        public const String OWNERGROUPLISTINTRAOPERATOR = "ownerGroupListIntraOperator";
        public const String OWNERGROUPBREAKDOWN = "ownerGroupBreakDown";
        public const String SEARCHEMAILOWNERS = "searchEmailOwners";
        public const String SEARCHFILEOWNERS = "searchFileOwners";

        // adding Separate list for File Access
        public const String FILEACCESSINTRAOPERATOR = "fileAccessIntraOperator";
        public const String FILEACCESSGROUPINTRAOPERATOR = "fileAccessGroupIntraOperator";
        public const String FILEACCESSGROUPBREAKDOWN = "fileAccessGroupBreakdown";

        // adding SMTP Addresses to Query
        public const String EMAILSMTPADDRESSES = "smptpAddresses";
        public const String EMAILSMTPADDRINTRAOPERATOR = "smtpAddressesIntraOper";

        public const String RECIPIENT = "recipient";
        public const String RECIPIENTLISTINTRAOPERATOR = "recipientListIntraOper";

        // Used for Search Job Id
        public const String SEARCHJOBID = "searchJobId";
        public const String SEARCHJOBOPTION = "searchJobOption";
        public const String PREVIOUSQUERY = "previousQuery";
        public const String SEARCHWITHINRESULTS = "searchWithinResults";

        public const String ATTACHMENTNAMEINTRAOPERATOR = "attachmentNameIntraOper";

        public const String QUERYLANGUAGE = "language";
        
        //Content indexing
        public const string DOCUMENTSEARCH = "documentsearch";

        //Document store
        public const String DOCUMENT = "document";
        /// <summary>
        /// These differ in case from the index fields "afid" and "afof" and are not interchangeable
        /// with them.
        /// </summary>
        public const string AFILEID = "aFID";
        public const string AFILEOFFSET = "afOff";

        //forensic search
        public const String COMMCELLNO = "cCellNo";
    }

    #endregion Query Tags

    #region Query Structure Values

    /// <summary>
    /// Values written into the query elements. Sort direction and intra-operators are numeric
    /// strings, not words.
    /// </summary>
    public struct QueryXMLValues
    {
        // Query Values
        public const string SEARCHDATAON_ONLINE = "online";

        // OFFLINE
        public const string SEARCHDATAON_OFFLINE = "offline";

        // BOTH
        public const string SEARCHDATAON_BOTH = "both";

        // MTM
        public const string SORTBY_MTM = "modifiedTime";

        // SCORE
        public const string SORTBY_RELEVANCE = "relevance";

        // SIZE
        public const string SORTBY_SIZE = "size";

        // PATH
        public const string SORTBY_PATH = "path";

        // FileType
        public const string SORTBY_FTYPE = "fileType";

        // Sort Ascending
        public const string SORT_ASCENDING = "0";

        // Sort Descending
        public const string SORT_DESCENDING = "1";

        // SortBy Client
        public const string SORTBY_CLIENT = "client";

        // Sort By From
        public const string SORTBY_FROM = "from";

        // Sort By To
        public const string SORTBY_TO = "to";

        // Sort By Mailbox
        public const string SORTBY_MAILBOX = "mailBox";

        // Sort by MIMEType
        public const string SORTBY_MIMETYPE = "mimeType";

        // Sort By Job Id Greatest to Least
        public const string SORTBY_JOBID = "jobId";

        // Sort by Journal Id
        public const String SORTBY_JID = "jId";

        // Sort by Content Index Job Id
        public const String SORTBY_CIJID = "cijId";

        // Sort by apptype
        public const String SORTBY_APPTYPE = "appType";

        //Sort by application id
        public const String SORTBY_APPID = "appId";

        //sort by subject
        public const String SORTBY_SUBJECT = "subject";

        //Query types (if any + nots, exact phrase, or all terms)
        public const String QUERYTYPE_EXACTPHRASE = "EXACT_PHRASE";
        /// <summary>
        /// The query type values are upper case, unlike the lower-case descriptions on the
        /// queryType tag.
        /// </summary>
        public const String QUERYTYPE_ANY = "ANY";
        public const String QUERYTYPE_ALL = "ALL";

        // Query Sources
        public const string QUERYSOURCE_GALAXY = "galaxy";
        public const string QUERYSOURCE_WEB = "web";

        // Folks at Fast came up with different Enumerations for Intra Query Operators in Fast
        // Also, to keep them configurable keeping them NumberCoded, we will handle them accordingly 
        // at IDA Search ClientAgent level, hence we will use numbers to represent the operator in this XML
        public const string INTRAOPERATOR_CONTAINSALL   = "0";
        public const string INTRAOPERATOR_CONTAINSANY    = "1";
        public const string INTRAOPERATOR_DOESNOTCONTAIN = "2";
        public const string INTRAOPERATOR_EXACTPHRASE    = "3";

        // Resolution for CRSP14127 - Modified to ulong to avoid overflow.
        public const ulong EXCLUDE_TEASERS = 0x002;
        public const ulong EXCLUDE_NAVIGATORS = 0x004;
        public const ulong SHOW_DUPLICATES = 0x010;

        //Mapping to the C# Enum from the QCInterface enum Wrappers
        public const ulong SHOW_DISTINCT_TUPLE1 = 0x020;
        public const ulong EXCLUDE_WELLKNOWN_SIDS1 = 0x040;
        public const ulong DISABLE_RESULTS_BATCHING = 0x080;
       
    }
    #endregion Query Structure Values

}
