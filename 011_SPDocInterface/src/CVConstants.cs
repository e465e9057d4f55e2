using System;
using System.Xml.XPath;

namespace SPDocInterface
{
    /// <summary>
    /// Carries one item property as name, value and a two-character type code, whose second
    /// character decides whether the property can be written back.
    /// </summary>
    public struct PropertyInformation
    {
        private string m_sValue;
        private string m_sType;
        private string m_sName;

        /// <summary>
        /// Stores the three strings as given; a null type makes ValidateType and IsReadonly throw
        /// when they read its length.
        /// </summary>
        public PropertyInformation(string sName, string sValue, string sType)
        {
            m_sName = sName;
            m_sValue = sValue;
            m_sType = sType;
        }

        public string Value
        {
            get
            {
                return m_sValue;
            }
            set
            {
                m_sValue = value;
            }
        }

        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        public string Type
        {
            get
            {
                return m_sType;
            }
            set
            {
                m_sType = value;
            }
        }

        /// <summary>
        /// True only for a type code of exactly two characters, so "TR" passes while "T" or "TRX"
        /// fail.
        /// </summary>
        public bool ValidateType()
        {
            if (m_sType.Length!= 2)
                return false;

            return true;
        }

        /// <summary>
        /// Any code that fails ValidateType counts as read-only, so a malformed code never lets a
        /// write through. Otherwise the second character decides: 'R' or 'X' is read-only, so "TR"
        /// and "TX" are read-only while "TW" is writable.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                bool bTemp = ValidateType();
                if (bTemp == false)
                    return true;

                // The comparison is case-sensitive, so a lowercase 'r' does not mark the property
                // read-only.
                bTemp = m_sType[1] == 'R'; //IsReadonly
                if (bTemp == true)
                    return true;

                bTemp = m_sType[1] == 'X'; //SerialNumber column/server generated
                if (bTemp == true)
                    return true;

                return false;

            }
        }
    }


    /// <summary>
    /// This class provides the constants used by the SharePoint backup, archiving
    /// and restore components throughout the entire process space.
    /// </summary>
    public class CVConstants
    {
        //
        // Application Types
        //
        public const ushort CV_APPTYPE_SPP_DATA_MIGRATOR        = 89;
        /// <summary>
        /// SharePoint V2 Application Type Constant
        /// </summary>
        public const ushort CV_APPTYPE_MS_SHAREPOINTV2_DOC      = 78;

        /// <summary>
        /// SharePoint RM Application Type Constant
        /// </summary>
        public const ushort CV_APPTYPE_SRM_SHAREPOINT           = 607;

        // SP List Type enumeration
        public const int kListNeeded                = 1000;
        /// <summary>
        /// List-type values share a range with other groups in this class: 1000 and 1001 reappear
        /// as the alert types, and 100 both as kCustomList and kFolderName, so a value means
        /// something only together with the group it was taken from.
        /// </summary>
        public const int kWebNeeded                 = 1001;
        public const int kRestoreToLocalFolder      = 1002;

        public const int kDocumentLibrary           = 0;
        public const int kPictureLibrary            = 1;
        public const int kWikiPageLibrary           = 119;
        public const int kDataConnectionLibrary     = 130;
        public const int kWorkFlowHistory           = 140;
        /// <summary>
        /// Values are not contiguous, so a range check cannot stand in for comparing against each
        /// constant.
        /// </summary>
        public const int kKnowledgeBase             = 1010;// SPBaseTypeDocumentLibrary
        public const int kSlideLibrary              = 2100; //STS Only - SPBaseTypeDocumentLibrary
        public const int kHomePageLibrary           = 212;//SPBaseTypeDocumentLibrary
        public const int kKPIList                   = 432;//SPBaseTypeGenericList
        public const int kCustomList                = 100; //SPBaseTypeGenericList
        public const int kCustomListInDataSheetView = 120; //SPBaseTypeDocumentLibrary
        public const int kLanguagesAndTranslators   = 1301; // SP 2007 Only - SPBaseTypeDocumentLibrary
        public const int kReportLibrary             = 433; //SPBaseTypeGenericList      

        /// <summary>
        /// Translation Management Library (SPBaseTypeGenericList - Only for SP Server updates)
        /// </summary>
        public const int kTransMgmtLib              = 1300;

        /// <summary>
        /// Pages Library - Only Publishing Sites allow translation operations on this type of list (SPBaseTypeGenericList - Only for SP Server updates)
        /// </summary>
        public const int kPagesLibrary              = 850;

        public const int kFolder                    = 2;
        public const int kXMLFormlibrary            = 3; //Form Library of NON SPBaseTypeGenericList Type

        /// <summary>
        /// Fallback list type for lists the agent has no handling for.
        /// </summary>
        public const int kOtherListType             = 4; //This Constant will be returned by the SharePoint object library in the case where agent does not know how to handle a certain type of list..

        public const int kWebMetaFolder             = 5;

        // Folder Stub Types
        public const int kFolderName                = 100;
        /// <summary>
        /// Folder stub types start at 100 and therefore overlap kCustomList in value.
        /// </summary>
        public const int kFolderTitle               = 101;
        public const int kFolderTitleAndSubFolder   = 102;

        // Alert Types
        public const int kAlertList                 = 1000;
        public const int kAlertDoc                  = 1001;

	    /// <summary>
	    /// Upper bound on minor versions per document, left above the count SharePoint permits.
	    /// </summary>
	    public const int kMaxAllowedMinorVersions           = 512;// Room for future growth. Current SP versions don't allow more than 500 versions. This could change here.

	    public const int kNumberOfRetries                   = 3;
	    /// <summary>
	    /// Delay between retries in seconds; with kNumberOfRetries an operation can wait up to 3 x
	    /// 30 = 90 seconds.
	    /// </summary>
	    public const int kWaitTime                          = 30; // 30 seconds.

        //Constants used in post stub - xml and folder stub.
        // SPDA
        public const string kAfileID                        = "AfileIdentifier";
        /// <summary>
        /// Element and attribute names in the post-stub XML and folder stubs; files already written
        /// use these names, so changing one leaves existing stubs unreadable.
        /// </summary>
        public const string kStubCollection                 = "StubCollection";
        public const string kCommCellId                     = "CommCellIdentifier";
        public const string kCommCellNum                    = "CommCellNumber";
        public const string kGroupId                        = "GroupIdentifier";
        public const string kFileOffset                     = "FileOffset";
        public const string kStub                           = "Stub";
        public const string kStubId                         = "ID";
	    public const string kWebMetaDataFiles               = "WebMetaDataFiles";
	    public const string kAreaListings                   = "AreaListings";
        public const string kStubString                     = "Stub"; 
        public const string kStubContents                   = "CVStubContents";
        /// <summary>
        /// Description placed on stubs and archived items; kept identical to kMigratedDescString.
        /// </summary>
        public const string kStubDescString                 = "PelveVel Internal Use.  Do Not Modify.";
        
        public const string kMigratedString                 = "Archived";
        public const string kMigratedDescString             = "PelveVel Internal Use.  Do Not Modify.";

        // SPDA - pruning database operations - Portal
        public const string kDBFileName                     = "SPDAStubDatabase.db";
        /// <summary>
        /// Sortable 24-hour timestamp for the pruning database, such as "2000-01-31 13:05:00", so
        /// comparing the strings orders the times.
        /// </summary>
        public const string kTimeFormat                     = "yyyy-MM-dd HH:mm:ss";

        // Time based Restores...
        public const string kCVModifiedTime                 = "CVModifiedTime";

        // Error codes
        public const int ERROR_FILE_NOT_FOUND               = 2;
        /// <summary>
        /// Error codes compared with the results of the Win32 calls the agent makes.
        /// </summary>
        public const int ERROR_ACCESS_DENIED                = 5;

        // SharePoint Web Configuration
        // NOTE - THE FOLLOWING ASSEMBLY MUST REMAIN VALUE BECAUSE WE LOOK AT THIS FOR SHAREPOINT AND MUST BE THE SAME FOR ALL 3 LOCATIONS!
        public const string kAssemblyV2                     = "DMWebPart, Version=8.0.0.0, Culture=neutral, PublicKeyToken=2930a9d6ade9c6ce";
        /// <summary>
        /// Full assembly names are matched exactly against SafeControl entries, so version, culture
        /// and token must agree with the deployed web part.
        /// </summary>
        public const string kAssemblyV3                     = "DMWebPartV3, Version=8.0.0.0, Culture=neutral, PublicKeyToken=491c4c8e1e5b9471";

        public const string kSafeControlCollection          = "/configuration/SharePoint/SafeControls";
        public const string kAppSettingsCollection          = "/configuration/appSettings";
        public const string kConfiguration                  = "/configuration";
        public const string kAppSettings                    = "appSettings";
        /// <summary>
        /// Format string: {0} takes the assembly name, such as kAssemblyV2, and a single quote
        /// inside that name would break the XPath.
        /// </summary>
        public const string kAssemblyXPathQuery             = "/configuration/SharePoint/SafeControls/SafeControl[@Assembly = '{0}']";
        public const string kClientNameXPathQuery           = "/configuration/appSettings/add[@key = 'ClientName']";
        public const string kBinDirXPathQuery               = "/configuration/appSettings/add[@key = 'BinDirectory']";
        public const string kInstanceXPathQuery             = "/configuration/appSettings/add[@key = 'InstanceName']";
        /// <summary>
        /// Attribute values written into a new SafeControl entry of web.config.
        /// </summary>
        public const string kSafeControlEntry               = "SafeControl";
        public const string kSafeControlAssemblyAttribute   = "Assembly";
	    public const string kSafeControlNameSpaceAttribute  = "Namespace";
	    public const string kSafeControlNameSpaceValue	    = "DMWebPartNameSpace";
	    public const string kSafeControlTypeNameAttribute   = "TypeName";
	    public const string kSafeControlTypeNameValue	    = "*";
    	public const string kSafeControlSafeAttribute	    = "Safe";
    	public const string kSafeControlSafeValue		    = "True";
        /// <summary>
        /// Names of the appSettings add entry, which must agree with the key tests in the XPath
        /// queries above.
        /// </summary>
        public const string kAppSettingsEntry               = "add";
        public const string kAppSettingsKey                 = "key";
        public const string kAppSettingsValue               = "value";
        public const string kAppSettingsClientName          = "ClientName";
        public const string kAppSettingsBinDir              = "BinDirectory";
        public const string kAppSettingsInstance            = "InstanceName";

        // SharePoint Web Server
        public const string kVirtualServerList              = "VirtualServerList.txt";
	
	    // Recall Web Part files
	    public const string kFeatureFile                    = "Feature.xml";
	    public const string kLocation                       = "Location";
	
	    public const string kFeatureFile2                   = "Pelvevel.xml";
	    public const string kASPXFile                       = "GalaxyRecallV3.aspx";
	
	    // Web Server, STSADM.EXE
        public const string kSTSADMPath                     = "BIN\\STSADM.EXE";
        /// <summary>
        /// Paths relative to the SharePoint install directory read from the registry keys below.
        /// </summary>
        public const string kPelvevelUnderSharePointDir    = "TEMPLATE\\FEATURES\\Pelvevel";
        public const string kLayoutDir                      = "TEMPLATE\\LAYOUTS";
    
    	// Web Server, Registry Keys
    	public const string kSharePointRegKey               = "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\12.0";
	    /// <summary>
	    /// The 12.0 and 14.0 keys name the two SharePoint versions whose install locations are
	    /// looked up.
	    /// </summary>
	    public const string kSharePointRegKeyV4             = "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\14.0";
	
	    // Argument
	    public const string kArgumentInstallFeature         = "-o installfeature -filename Pelvevel\\feature.xml";

    	public const string kGalaxyHomeRegPath              = "SOFTWARE\\PelveVel Systems\\Galaxy";
	    public const string kWelmelixCommonRegPath           = "SOFTWARE\\PelveVel Systems\\Common";	
	    public const string kWelmelixBaseHome                = "dBASEHOME";
        public const string kSP_INSTANCE_KEY				= "sWelmelixSharePointInstance";
    }


    /// <summary>
    /// Enumeration that determines the level of information to return back in the event log.
    /// </summary>
    public enum DeubgLevel
    {
        /// <summary>
        /// Levels rise in verbosity, so a caller can log a message when its level does not exceed
        /// the configured one.
        /// </summary>
        None = 0,
        ErrorsOnly,
        Warnings,
        Informational
    }


}
