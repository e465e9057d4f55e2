using System;
using System.Collections;
using CVSPUtilsNamespace;

namespace MileRelInterfaceNamespace
{
	/// <summary>
	/// Value type returned through the out parameter of GetNextForBackup, so the caller receives
	/// its own copy. Fields left unset stay at their defaults: null strings, false flags, zero size
	/// and DateTime.MinValue dates.
	/// </summary>
	public struct CVSPObjectInfo
	{
		public CVSPObjectType type;			//!< Object type
		public bool isParent;				//!< Whether the object is a parent
		public bool isDeleted;				//!< Whether the object is deleted
        public bool isHidden;               //!< Whether item is a hidden object
        public bool isWeb;				    //!< If the object is SPWeb
		public ulong size;					//!< Size of the object
		public DateTime modified;			//!< Modified date of the object
		public DateTime created;			//!< Created date of the object
		public string version;				//!< Version of the object
		public string owner;				//!< Owner of the object
		public string title;				//!< Title of the object
		public string changeToken;			//!< Change token of the object
        public string ownerSid;             //!< Owner Sid Information
        /// <summary>
        /// Stored as an int rather than a bool, so code that fills or reads it must agree on which
        /// numbers mean the gathering is done.
        /// </summary>
        public int    isAclInfoSet;        //!< have to mark the Information gathering is done or not
        public string aclInfo;              //!< ACL Information to be sent back to the server
        public string uploadFileToIndexing;  //!< DM2 backup file name to be sent to Nextgen indexing(used for roll back)
        public bool bAltPath;               //<!-- flag indicating that buffer to be backed up is from the alternate config path -->
		public bool isLatestVersion;		//!< Flag indicating if the object is latest version.
		public string failureMessage; 		//!< Failure message for an object
        public string spExportObjectMetadata; //!< Export Object Metadata XML from Conetnt DB
        public string  spServer;
        public string  siteDbName;
		public string  spDescription;
		public string  spLocation; 			//!< Location for IIS Websites
        public string spTypeName;
        public string spUserName;           //!< Username for the App Pool.
		// Sharepoint 2010
		public string  spWebApplicationId;	   //!< WebApplication ID
	}

	/// Object types
	public enum CVSPObjectType
	{
		Unknown = 0,
		/// Object types for all version of Sharepoint
		Farm = 1,
		WebApplication = 2,
		SiteCollection = 3,
		Web = 4,
		Folder = 100,
		List = 101,
		DocumentLibrary = 102,
		ExternalList = 103,
		ListItem = 200,
		File = 201,		
		// other spellings of the same object types, used by the site-level servers (059, 051)
		Invalid = Unknown, UNKNOWN = Unknown, SP_INVALID = Unknown, RALNEREX_TYPE_NONE = Unknown, CVSPScanLevelNone = Unknown,
		CVSP_MY_BASE = Farm, Root = Farm, CVSPScanLevelFarm = Farm,
		WebApp = WebApplication, CVSPScanLevelWebApplication = WebApplication,
		SITE_COLLECTION = SiteCollection, SPSite = SiteCollection, SP_SITE = SiteCollection, CVSPScanLevelSiteCollection = SiteCollection, OBJECT = SiteCollection,
		WEB = Web, SPWeb = Web, SP_WEB = Web, SiteWeb = Web, CVSPScanLevelWeb = Web,
		SPFolder = Folder, SP_FOLDER = Folder, CVSPScanLevelFolder = Folder,
		LIST = List, SPList = List, SP_LIST = List, ListorFolder = List, CVSPScanLevelList = List,
		SPDocumentLibrary = DocumentLibrary, SP_LIBRARY = DocumentLibrary, CVSP_OBJECT_LIBRARY = DocumentLibrary,
		SP_EXTERNLIST = ExternalList,
		LIST_ITEM = ListItem, SPListItem = ListItem, SP_LISTITEM = ListItem, CVSPScanLevelListItem = ListItem,
		SPFile = File, SP_FILE = File,
		CVSPScanLevelListItemVersion = 202,

		///Sharepoint 2010 Specific Object Types
		SPFarm							    =	    1000 ,
		FarmConfiguration					=		1001 ,
		SPConfigurationDatabase			    =		1002 ,
		FormsServiceBackup					=		1003 ,
		DataConnectionFileCollection		=		1004 ,
		ExemptUserAgent					    =		1005 ,
		StateService						=		1006 ,
		StateServiceApplication			    =		1007 ,
		StateDatabase						=		1008 ,
		SPWebService						=		1009 ,
		SPWebApplication					=		1010 ,
		SPContentDatabase				    =		1011 ,
		BackupGroup						    =		1012 ,					
		SPAdministrationWebApplication	    =		1013 ,
		StateServiceProxy					=		1014 ,
		SPUserCodePopularityLoadBalancerProvider	=	1015 ,
		DiagnosticsService					=		1016 ,
		SearchService						=		1017 ,
		ApplicationRegistryService			=		1018 ,
		ApplicationRegistryServiceApplication	=	1019 ,
		ApplicationRegistryServiceDatabase	=		1020 ,
		ApplicationRegistryServiceApplicationProxy  =1021 ,
		SPRSDiagnosticsService			    =		1022 ,
		SPBackupRestoreSharedServices		=		1023 ,
		SPBackupRestoreSharedServicesApplications  =1024 ,
		AccessServerWebServiceApplication	=		1025 ,
		SecureStoreServiceApplication		=		1026 ,
		SecureStoreServiceDatabase			=		1027 ,
		BIMonitoringServiceApplication		=		1028 ,
		BIMonitoringServiceDatabase			=		1029 ,
		VisioGraphicsServiceApplication     =		1030 ,
		MetadataWebServiceApplication   	=		1031 ,
		MetadataWebServiceDatabase			=		1032 ,
		WebAnalyticsServiceApplication		=		1033 ,
		WebAnalyticsStagerDatabase			=		1034 ,
		WebAnalyticsWarehouseDatabase	    =		1035 ,
		ExcelServerWebServiceApplication	=		1036 ,
		SPSecurityTokenServiceApplication	=		1037 ,
		SPSecurityTokenServiceManagerm		=		1038 ,
		SPClaimProviderManager				=		1039 ,
		WordServiceApplication				=		1040 ,
		UserProfileApplication				=		1041 ,
		ProfileDatabase						=		1042 ,
		SynchronizationDatabase				=		1043 ,
		SocialDatabase					    =		1044 ,
		BdcServiceApplication				=		1045 ,
		BdcServiceDatabase				    =		1046 ,
		SearchServiceApplication		    =		1047 ,
		SearchAdminDatabase					=		1048 ,
		BRAdminComponent					=		1049 ,
		BRCrawlComponent					=		1050 ,
		SearchPropertyStoreDatabase			=		1051 ,
		BRIndexPartition				    =		1052 ,
		BRQueryComponent					=		1053 ,
		SPBackupRestoreSharedServicesProxies=		1054 ,
		BdcServiceApplicationProxy			=		1055 ,
		WordServiceApplicationProxy			=		1056 ,
		MetadataWebServiceApplicationProxy	=		1057 ,
		BIMonitoringServiceApplicationProxy	=		1058 ,
		SecureStoreServiceApplicationProxy	=		1059 ,
		SearchServiceApplicationProxy		=		1060 ,
		WebAnalyticsServiceApplicationProxy	=		1061 ,
		UserProfileApplicationProxy		    =		1062 ,
		VisioGraphicsServiceApplicationProxy=		1063 ,
		SharePointIISWebApplications		=		1064 ,
		IIS_Certs							=		1065 ,
		SharePointWebServices				=		1066 ,
		SharePointHive						=		1067 ,
		GAC_Assemblies					    =		1068 ,
		Custom_Features					    =		1069 ,
        SP_SiteDefinitions                  =       1070 ,
        SP_Registry                         =       1071 ,
        SP_Generic                          =       1072 ,
        SharedServiceProvider_2k7           =       1073 ,
        UserProfileApplication_2K7          =       1074 ,
        SearchIndex_2k7                     =       1075 ,
        // other spellings and further types used by the database-level server (068)
        STI_OBJECT_TYPE_UNKNOWN = Unknown, CVSP_OBJECT_UNKNOWN = Unknown, STI_OBJECT_TYPE_SHAREPOINT_FARM = Farm,
        STI_OBJECT_TYPE_USER_PROFILE_REGISTRY = SharedServiceProvider_2k7, STI_OBJECT_TYPE_USER_PROFILE_APPLICATION_PROXY = UserProfileApplication_2K7,
        STI_OBJECT_TYPE_SHARED_SEARCH_SERVICE = SearchIndex_2k7, CVSP_OBJECT_SEARCH_SHAREDAPPLICATION = SearchIndex_2k7,
        STI_OBJECT_TYPE_VERITAS_VSS_ARRAY_ITEM = 1076, CVSP_OBJECT_SERVICE_APPLICATION = 1077, CVSP_OBJECT_SERVICE_APPLICATION_PROXY = 1078,

		/// <summary>
		/// Upper bound above every real type, so 10000 must stay greater than any value added
		/// later.
		/// </summary>
		Last								=		10000
	};

	// This enum should not be directly serialized into any meta-data files! 
	// New Values should not destroy the Binary compatibility 
	// Obsolete Values can be left as they are
    public enum MileRelInstanceType
    {
        /// <summary>
        /// Existing values must keep their numbers; add new ones before Last rather than
        /// renumbering.
        /// </summary>
        None = 0,
        Database = 1,
        Document = 2,
        SiteCollection = 3,
        OfflineMiningServer = 4,
        /// <summary>
        /// Upper bound, kept above every real instance type.
        /// </summary>
        Last = 1000
    }

    /// <summary>
    /// Holds string values, not an enum, so the exact text of each constant is what gets passed and
    /// matched. Editing the text changes the value seen by anything that compares it.
    /// </summary>
    public struct CVSPBackupOptionType
    {
        public const string FullBackup = "Full";
        public const string Diff = "Differential";
        /// <summary>
        /// Keep this text exactly as written; changing the spelling changes the value.
        /// </summary>
        public const string Inc = "Incremential";
        public const string synFull = "SyntheticFull";
    }

	/// Buffer types
	public enum CVSPBufferType
	{
        /// <summary>
        /// Read and Write carry these values as a plain int, so a buffer type is cast to int when
        /// sent and back to CVSPBufferType when received.
        /// </summary>
        None = 0,

		// Stagged buffers
		// CVD and disk file buffers
        Data = 100,
        Log = 101,
        VersionFolder = 102,

		/// Metadata buffers
		ManifestXML = 200,
		ExportSettingsXML = 201,
		RequirementsXML = 202,
		RootObjectMapXML = 203,
		SystemDataXML = 204,
		UserGroupXML = 205,
		ViewFormsListXML = 206,
		LookupListMapXML = 207,

        SiteCollectionProp = 208,
        // other spellings of the same buffer types, used by the site-level servers (059)
        UNKNOWN = None, CVSPInvalidBufferType = None,
        LIST_ITEMS = Data, CVSPUserDataBuffer = Data,
        VALIDATION_ERROR = Log,
        CVSPItemNameBuffer = 209,
        MANIFEST = ManifestXML, CVSPManifestXMLBuffer = ManifestXML,
        EXPORT_SETTINGS = ExportSettingsXML, CVSPExportSettingsXMLBuffer = ExportSettingsXML,
        EXPORT_REQUIREMENTS = RequirementsXML, CVSPRequirementsXMLBuffer = RequirementsXML,
        ROOT_OBJECT_MAP = RootObjectMapXML, CVSPRootObjectMapXMLBuffer = RootObjectMapXML,
        SYSTEM_DATA = SystemDataXML, CVSPSingletonSPObjectXMLBuffer = SystemDataXML,
        USER_GROUP = UserGroupXML, CVSPSiteUsersAndGroupsXMLBuffer = UserGroupXML,
        VIEW_FORMS_LIST = ViewFormsListXML, CVSPViewFormsListXMLBufferType = ViewFormsListXML,
        LOOKUP_LIST_MAP = LookupListMapXML, CVSPLookupListXMLBufferType = LookupListMapXML,
        LIST_UNIQUE_PERMISSIONS = ListUniquePermissionsXML, CVSPListUniquePermissionsXMLBufferType = ListUniquePermissionsXML,

        SpBackupRestHistoryXml		= 1000 ,
        SpBackupXML					= 1001 ,
		CVInfoXML					= 1002 ,
        /// <summary>
        /// SPDBBackupLinked and SPDBBackupLinkedEOF are distinct types, so a reader can tell
        /// ordinary linked buffers apart from the one marked EOF.
        /// </summary>
        SPDBBackupLinked            = 1003 ,
        SPDBBackupLinkedEOF         = 1004 ,
        // other spellings and further types used by the database-level server (068)
        CVSP_NONE = None, CVSP_FARM_BACKUP_ITEM = Data, CVSP_BACKUP_LOG = Log,
        CVSP_BACKUP_METADATA = SpBackupRestHistoryXml, CVSP_BACKUP_XML = SpBackupXML, CVSP_CVSPINFO_XML = CVInfoXML,
        BUFFER_TYPE_CONTENT = 1005, BUFFER_TYPE_VIRTUAL_PATH = 1006, CVSP_FARM_INFO = 1007,
		// SharePoint Object Technology Related
		ListUniquePermissionsXML    = 2000 ,
	};

	///Offline Browse Credidentials
    public struct CVSPOfflineBrowseCred
    {
        public string sUserName;
        public string sDatabaseName;
        public string spassword;
        public string sServerName;
    };
    
	///Properties supported by MileRel
    public struct CVSPProperties
	{
		// All properties
		public const string StagingDir = "StagingDir";
		public const string KeepStagedFiles = "KeepStagedFiles";

		///Scan related
		public const string DeepScan = "DeepScan";
		public const string RelativeScan = "RelativeScan";

		///Backup Related
		public const string AllVersions = "AllVersions";

		///Restore related
		public const string RestoreOption = "RestoreOption";
		public const string isOldDataFormat = "IsOldDataFormat";


		// Every Request need the Sharepoint Version to be set
		public const string SharePointVersion = "SharePointVersion";
        
		// Every Backup need DocChangeToken
		public const string docChangeToken = "docChangeToken";
		/// <summary>
		/// Name of the property that carries the backup type. The values in CVSPBackupOptionType
		/// ("Full", "Differential" and so on) are strings, so they are set through the string
		/// overload of SetProperty.
		/// </summary>
		public const string backupMethod = "BackupMethod";

		// Restore Related									
		public const string restoreSelectedItems = "RestoreSelectedItems";	// List of all items to be restored
		/// <summary>
		/// Set together with restoreSelectedItems. That one is a list, so it goes through
		/// SetPropertyList, while this one is a single XML string.
		/// </summary>
		public const string restoreOptionsXML = "RestoreOptionsXML";		// Restore options 5.5 formatted XML File

		// InPlace or out place restore option
		public const string powerRestore = "PowerRestore";					// InPlace or IntoPlace for 15.0 Server  

		// UpLoadIndexFile Flag in Active Directory Module
        public const string upLoadIndexFile = "uploadIndexFile";			// Enable/Disable Document Indexing
  
		// List Unique permission related properties  
		public const string ForceLockReleaseItem = "ForceLockReleaseItem";

		// Paths
		// Staged fle under STS_%CLIENT%_WEBAPPNAME folder : true
		// Staged fle directly under STS_%CLIENT% folder   : false
		public const string networkShareStaged = "networkShareStaged";
        public const string isAclCollectionEnabled = "IsAclCollectionEnabled";
        public const string sqlDBOnRemoteServer = "sqlDBOnRemoteServer";

        // offline mining
        public const string OfflineMiningOptionsXML = "OfflineMiningOptionsXML";
        /// <summary>
        /// The key text is "OfflingMiningBrowseXML", matching the constant name; a caller must use
        /// this exact text.
        /// </summary>
        public const string OfflingMiningBrowseXML = "OfflingMiningBrowseXML";

        public const string docExportMetadata = "ExportMetadata";
        /// <summary>
        /// Key text is "DM2ArchFileID", matching the constant name.
        /// </summary>
        public const string DM2ArchFileID = "DM2ArchFileID";
        public const string ObjectType = "ObjectType";
    };

	///Object level operation related Events
    public class CVSPObjectEventArgs : System.EventArgs
    {

		///Constructor
        public CVSPObjectEventArgs(string spPath, string errorReason)
        {
            // Progress counts start at 0 here. A handler cannot tell "no progress reported" apart
            // from "zero of zero objects".
            _spPath = spPath;
            _errorReason = errorReason;
            _totalobjectstoberestored = 0;
            _objectsrestored = 0;
        }

		///Constructor
        public CVSPObjectEventArgs(string spPath, string errorReason, int totalobjects, int processedobjects)
        {
            _spPath = spPath;
            _errorReason = errorReason;
            _totalobjectstoberestored = totalobjects;
            _objectsrestored = processedobjects;
        }

		/// SPPath when got the event
        public string SPPath
        {
            get
            {
                return _spPath;
            }
            set
            {
                _spPath = value;
            }
        }

		/// Exception message when got the event
        public string ErrorReason
        {
            get
            {
                return _errorReason;
            }
            set
            {
                _errorReason = value;
            }
        }
        /// <summary>
        /// Total number of objects expected in the operation. It is 0 when the two-argument
        /// constructor was used.
        /// </summary>
        public int TotalObjects
        {
            get
            {
                return _totalobjectstoberestored;
            }
            set
            {
                _totalobjectstoberestored = value;
            }
        }
        /// <summary>
        /// Objects handled so far. Set only by the four-argument constructor or by this setter.
        /// </summary>
        public int ProcessedObjects
        {
            get
            {
                return _objectsrestored;
            }
            set
            {
                _objectsrestored = value;
            }
        }

        private string _spPath;
        private string _errorReason;
        private int _totalobjectstoberestored;
        private int _objectsrestored;
    }

	/// Restore options supported by the interface
    public enum CVSPRestoreOptionType
    {
        /// <summary>
        /// none (0) is the default value of the enum, so a field of this type that was never
        /// assigned reads as none.
        /// </summary>
        none = 0,
        overwrite = 1,
        skip = 2,
        merge = 3,
        append = 4,
        New = 5
        ,
        // other spellings used by the site-level servers (059, 051)
        Invalid = none, OVERWRITE = overwrite, Replace = overwrite, SkipExisting = skip, Merge = merge,
        Rollback = 6, CopyWriteIfNewer = 7
    }
    /// <summary>
    /// Passed to SetScanProperties to choose the scan mode. None (0) is the default value when
    /// nothing was chosen.
    /// </summary>
    public enum CVSPBrowseLevel
    {
        None = 0,
        Content = 1,
        Filter = 2,
        Destination = 3,
        Scan = 4, 
        SiteCollection = 5,
        RALNEREX_BrowseLevelObject = 6,
        RALNEREX_BrowseLevelSite = 7,
        // the database-level server's browse of the farm's component tree (068)
        COMBINED_DB_LEVEL = 100
        ,
        // other spellings used by the site-level servers (059)
        CHILD_OBJECT = RALNEREX_BrowseLevelObject, CVSPScanLevelTop = SiteCollection, CVSPScanLevelFolder = 8
    };

	///Object level event handlers
    public delegate void BackupObjectFailedEventHandler(CVSPObjectEventArgs e);
    public delegate void RestoreObjectFailedEventHandler(CVSPObjectEventArgs e);
    public delegate void RestoreObjectSucceededEventHandler(CVSPObjectEventArgs e);
    public delegate void RestoreObjectSkippedEventHandler(CVSPObjectEventArgs e);



	/// MileRelInterface - Interface needed to be supported by any customized Sharepoint server
	public interface MileRelInterface
    {

		///Initialize
		///\return true on successful initialization
        bool Initialize();

		///GetLastError
		///\return the last server error in string format
        string GetLastError();

		///GetLastServerError
		///\return the last server error in string format
        CVSPUtilsNamespace.CMessageInfo GetLastServerError();

		///SetProperty
		/// Used to set various properties exposed in CVSPProperties
		///\param propertyName Name of the property
		///\param value in string format
        void SetProperty(string propertyName, string propertyValue);

		///SetProperty
		/// Used to set various properties exposed in CVSPProperties
		///\param propertyName Name of the property
		///\param value in bool format
        void SetProperty(string propertyName, bool propertyValue);

		///SetProperty
		/// Used to set various properties exposed in CVSPProperties
		///\param propertyName Name of the property
		///\param value in int format
        void SetProperty(string propertyName, int propertyValue);

		///SetPropertyList
		///Used to set Property lists
		///\param propertyName name of the property list
		///\param arrayValues array of strings forming the list
        void SetPropertyList(string propertyName, ref ArrayList arrayValues);

		///GetProperty
		///\param propertyName Name of the property
        ///\param value Value in string format
        string GetProperty(string propertyName);

		///GetPropertyList
		///Used to retrieve the properies from server
		///\param propertyName name of the property list
		///\return array of strings forming the list
        ArrayList GetPropertyList(string propertyName);

		///GetNextProperty
		/// Used to enumerate the server properties
		///\return true if more properties present
        bool GetNextProperty(out string property, out string value);

        /// <summary>
        /// Restarts enumeration for GetNextProperty. Call it before enumerating again after an
        /// earlier pass has run to the end.
        /// </summary>
        void ResetPropertiesIterator();

		///SetScanProperties
		/// Used to seprately set scan properties
		///\param scanLevel indicating different scan modes
		///\param relative to specify wheteher needed relative or absolute paths in scan
        void SetScanProperties(CVSPBrowseLevel scanLevel, bool relativePaths);

        /// <summary>
        /// Alternative to setting each backup property with SetProperty; takes the subclient
        /// directory, the all-versions flag and the ACL collection flag in one call.
        /// </summary>
        void SetBackupProperties(string subclientDir, bool allVersions, bool isAclCollectionEnabled);

        /// <summary>
        /// spVersion is an int here, while the SharePointVersion property is set by name through
        /// SetProperty.
        /// </summary>
        void SetRestoreProperties(string subclientDir, CVSPRestoreOptionType restoreOption, int spVersion);

		///Scan
		/// Used to scan the objects in particular SP path or the SP farm
		///\param spPath source SP path
		///\return scanHandle returns an object handle of scan on success
        bool Scan(string spPath, out object scanHandle);

		///GetNextForScan
		/// Used to enumerate the paths from scan result
		///\param scanHandle Scan object handle
		///\return spPath Sp path from scan result
        bool GetNextForScan(object scanHandle, out string spPath);

		///CheckIfObjectExists
		/// Used to verify if a SP object exists or not
		///\param spPath SP path to search
		///\return true if exists and false otherwise
        bool CheckIfObjectExists(string spPath);

		///GetEnumeratedLists
		/// Used to get the enumerated lists
		///\return list of enumerated lists
        ArrayList GetEnumeratedLists();

		//GetContentPath
		///\param given spPath XML		
		///\return Content path present in the XML document		
        string GetContentPath(string spPathXml);

		///PreBackup
		/// Used to do required pre backup operations. This is expected to take time as this function is customized by end users to job various pre backup things.
		///\param spPath Source SP path
        bool PreBackup(string spPath);

		///Backup
		/// Used to initiate actual backup operation
		///\param spPath Source SP path
        bool Backup(string spPath);

		///PostBackup
		/// Used to do required post backup operations. This function is also expected to take time as this function is also customized by end users to job various post backup things.
		///\param spPath Source SP path
        bool PostBackup(string spPath);

		///GetNextForBackup
		/// Used to get the next SP object from the source path to be backed up
		///\param spPath SP path enumerated
		///\param info CVSPObjectInfo
		///\return true until all the items are not enumerated
        bool GetNextForBackup(out string spPath, out CVSPObjectInfo info);

		///CleanUp
		/// Used to do the post job cleanup
		///\return true on successful cleanup and false otherwise
        bool CleanUp();

		///PreRestore
		/// Used to rune necessary pre restore process
		///\return true on successful completing the pre restore and false otherwise
        bool PreRestore(string spPath);

		///Restore
		/// Used to initiate restore operation
		///\return true on successful restore and false otherwise
        bool Restore(string spPath);

		///PostRestore
		/// Used to runpost restore jobs
		///\return true on successful completing the post restore and false otherwise
        bool PostRestore(string spPath);

		///OpenForBackup
		/// Used to open an object in the server for backup
		///\param spPath SP object path to be opened
		///\return true on successful opening of a Sp object and false otherwise
        bool OpenForBackup(string spPath);

		///OpenForRestore
		/// Used to open an object in the server for restore
		///\param spPath SP object path to be opened
		///\return true on successful opening of a Sp object and false otherwise
        bool OpenForRestore(string spPath);

        /// <summary>
        /// Reads from the object opened by OpenForBackup. bufferType holds a CVSPBufferType value
        /// as an int. bufferSize is returned separately from buffer, so the caller should use
        /// bufferSize, not buffer.Length, as the count of valid bytes.
        /// </summary>
        bool Read(out int bufferType, out string bufferName, out int bufferSize, out byte[] buffer);

        /// <summary>
        /// Writes to the object opened by OpenForRestore. bufferType must be a CVSPBufferType value
        /// cast to int, and bufferSize gives how many bytes of buffer to use.
        /// </summary>
        bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer);

		///Close
		/// Used to close the SP object
		///\return true on successful closing of a Sp object and false otherwise
        bool Close();
        /// <summary>
        /// Takes the same subclient directory that is passed to SetBackupProperties and
        /// SetRestoreProperties.
        /// </summary>
        bool DiskSpaceIsEnough(string subclientDir);

		/// Events supported
        event BackupObjectFailedEventHandler BackupObjectFailed;
        /// <summary>
        /// Raised per object. The job as a whole can continue, and the totals are read through
        /// GetFailedObjects and GetSucceededObjects.
        /// </summary>
        event RestoreObjectFailedEventHandler RestoreObjectFailed;
        event RestoreObjectSucceededEventHandler RestoreObjectSucceeded;
        event RestoreObjectSkippedEventHandler RestoreObjectSkipped;

        /// <summary>
        /// Count of objects that failed, paired with the RestoreObjectFailed and BackupObjectFailed
        /// events.
        /// </summary>
        int GetFailedObjects();

        int GetSucceededObjects();
        /// <summary>
        /// Per-object query, separate from the RestoreObjectSkipped event; a caller may use either
        /// or both.
        /// </summary>
        bool isObjectSkipped();

	}
}
