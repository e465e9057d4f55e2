/*
 * Plain data types with public fields and no behavior, used as arguments and results of the SDK
 * wrapper calls. QSDKLogin.qLogin reads QInitializeParameters and QLoginParameters, and qLogout
 * reads QLogoutParameters; both replace null strings with empty ones before passing them on. All
 * the types are structs, so assigning one copies its fields. Reference fields such as List and
 * string are still shared between the copies.
 */
using System.Collections.Generic;

namespace QSDKApiCsWrapper.QSDKDefs
{
    /// <summary>
    /// Each member has an explicit value, so casting gives 32, 33 and 34, and reordering the
    /// members does not change what they send.
    /// </summary>
    public enum JobOperations
    {
        OPERATION_KILL = 32,
        OPERATION_STOP = 33,
        OPERATION_WAKEUP = 34
    }

    /// <summary>
    /// isUninstalled is an int flag, not a bool, so callers compare it with numbers.
    /// </summary>
    public struct QClientInfo
    {
        public int clientId;
        public string clientName;
        public int osType;
        public string osName;
        public int isUninstalled;
    }

    public struct QExecuteParams
    {
        public string rootTag;
        public string xmlInput;
        public string optVals;
        public bool insert;
    }


    public struct QExecuteInfo
    {
        public string output;
    }

    /// <summary>
    /// qLogin passes each string field, with null turned into string.Empty, plus the three bools
    /// unchanged, in this field order.
    /// </summary>
    public struct QInitializeParameters
    {
        public string draraNor;
        public string vmName;
        public string tokenFileLocation;
        public string tokenString;
        public bool useTokenFile;
        public bool useTokenString;
        public bool useSessionFile;
    }

    /// <summary>
    /// Most target entities appear as a name and id pair, such as clientName and clientId; the
    /// struct itself does not check that the two agree.
    /// </summary>
    public struct QJobControlParameters
    {
        public int operationId;
        public long jobId;
        public int priority;
        public string clientName;
        public int clientId;
        public int appType;
        public string instanceName;
        public int instanceId;
        public string backupSetName;
        public int backupSetId;
        public string subclientName;
        public int subclientId;
        public string mediaAgentName;
        public int mediaAgentId;
    }


			
    /// <summary>
    /// qLogin maps null strings here to empty and passes providerId, flags and the three bools
    /// through unchanged.
    /// </summary>
    public struct QLoginParameters
    {
        public string user;
        public string password;
        public string principalName;
        public string domainName;
        public string tokenFile;
        public string tokenString;
        public int providerId;
        public int flags;
        public bool forceLogin;
        public bool isTokenFile;
        public bool giveToken;
    }


    public struct QLoginResp
    {
        public int userId;
        public string guid;
        public string token;
    }


    /// <summary>
    /// qLogout uses these fields for the logout call only; the deinitialize call after it takes no
    /// arguments.
    /// </summary>
    public struct QLogoutParameters
    {
        public bool logoutALL;
        public string tokenFile;
        public string tokenString;
        public bool isTokenFile;
        public bool isTokenString;
    }



    /// <summary>
    /// A default instance has null srcPaths and filterPaths, and copying the struct shares the same
    /// List objects rather than duplicating them.
    /// </summary>
    public struct QRestoreBasicOptions
    {
        public string entityNames;
        public int dstClientId;
        public string dstClientName;
        public string dstPath;
        public string dstUserName;
        public string dstUserPassword;
        public int destInstanceId;
        public int srcClientId;
        public string srcClientName;
        public List<string> srcPaths;
        public List<string> filterPaths;
        public long options;
        public int commcellNo;
        public int appTypeId;
        public string appName;
        public int instanceId;
        public string instanceName;
        public int backupSetId;
        public string backupSetName;
        public int levelOfSOP;
        public int sourceType;
        public int currentUserId;
        public int archGrpCopyPrecedence;
        public int streamCount;
        /// <summary>
        /// The four QTime fields are nested structs, stored inline and copied by value with this
        /// struct.
        /// </summary>
        public QTime fromTime;
        public QTime toTime;
        public QTime browseFrom;
        public QTime browseTo;
        public int jobStatus;
        public int backupLevel;
        public int useAgedData;
        public int deviceFilesAsReg;
        public int mediaAgentId;
        public int drivepoolId;
        public string suffix;
        public string onDemandInputFile;
        public string mapFile;
        public int noMappingData;
        public string extendedOptions;
        public int destAppId;
        public int priority;
        public int alertId;
        public string preCmd;
        public string postCmd;
        public string prepostUserName;
        public string prepostPassword;
        public int startSuspended;
        public int retryHours;
        public int retryNo;
        public long sqlOptions;
    }

    public struct QRestoreInfo
    {
        public long jobId;
    }

    public struct QRestoreSearchItem
    {
        public int commcellNumber;
        public int archiveFileId;
        public long archiveFileOffset;
        public string fileName;
        public int appType;
        public int appId;
        public string exchangeLinkName;
    }

    /// <summary>
    /// unixTime is a 32-bit int, so it holds seconds only within the Int32 range.
    /// </summary>
    public struct QTime
    {
        public int unixTime;
        public string strTime;
        public string timeZone;
        public int offset;
        public int dsflags;
    }

}
