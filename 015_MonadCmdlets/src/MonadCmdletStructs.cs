/*
 * Declares plain value-type records that carry Exchange server, storage group, database, mailbox,
 * cluster and backup-history data between the server interface and its callers. Each public struct
 * is the element type of a List returned by an IMonadCmdletSrvr method, and the internal
 * sExchangeConfig holds a snap-in name and a flag for use inside this assembly only. All fields
 * are public and mutable with no constructors, so a default instance has null strings, false flags
 * and zero integers. Because these are structs, assigning one or reading it from a list yields a
 * copy, and changing that copy leaves the stored element unchanged.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MonadCmdlets
{
    #region Structures
    /// <summary>
    /// Internal, so no interface method returns it and callers outside the assembly cannot use it.
    /// </summary>
    internal struct sExchangeConfig
    {
        //this is used to store PowershellSnapinName
        public string strPowershellSnapinName;
        public Boolean bIsLogPerDatabase;
    }

    //Struct for Exchange 2007 Server + Unified Messaging, Mailbox, Gateway, Hub and Edge role.
    public struct sExchSrvr
    {
        public string strName;
        public string strDistinguishedName;
        public string strDomain;
        /// <summary>
        /// These role flags are independent booleans, so one server record can have several roles
        /// set at once, and an unset role reads as false.
        /// </summary>
        public bool bIsBridgeHeadSrvr;
        public bool bIsClientAccessSrvr;
        public bool bIsGatewaySrvr;
        public bool bIsMbxSrvr;
        public bool bIsUnifiedSrvr;
    } 

    //Holds Storage Group Info
    public struct sStorageGroup
    {
        public string strName;
        public string strLogPrefix;
        public string strLogFolderPath;
        public string strCopyLogFolderPath;
        public string strSystemFolderPath;
        public string strCopySystemFolderPath;
        public string strDistinguishedName;         //used to uniquely identify the sg
        public string strServerName;
        public bool bIsRecovery;
        public bool bLocalRepl;
        public bool bRecoveryEnabled;
    }

    //Holds mailbox database info
    public struct sMbxDatabase
    {
        public string strName;
        public string strSGName;
        public string strCopyEdbPath;
        /// <summary>
        /// The distinguished name is the value that MountDatabase and DismountDatabase take as
        /// their strDbDN argument.
        /// </summary>
        public string strDistinguishedName;
        public string strEdbPath;
        public string strLogPath;
        public string strServerName;
        public string strJournalRecp;
        /// <summary>
        /// The GUID is kept as text rather than a Guid, so comparing two of them is a string
        /// comparison.
        /// </summary>
        public string strGUID;
        public bool bBackupInProg;
        public bool bLocalRepl;
        public bool bMountAtStartup;
        public bool bMounted;
        public bool bRestoreDb;
        public bool bRestoreInProg;
    }

    //Holds Public folder database info
    public struct sPubFolder
    {
        public string strName;
        public string strParentPath; //the database the public folder belongs to
        public bool bHasSubFolders;
        public bool bIsValid;
        public bool bIsMailEnabled;
        public bool bPerUserReadStateEnabled;
        public bool bUseDatabaseAgeDefaults;
        public bool bUseDatabaseQuotaDefaults;
        public bool bUseDatabaseReplicationSchedule;
        public bool bUseDatabaseRetentionDefaults;
    }
    /// <summary>
    /// Element type for GetPublicDatabase. Its names and paths are strings that stay null when
    /// unset.
    /// </summary>
    public struct sPubDatabase
    {
        public string strName;
        public string strAdminName;
        public string strAlias;
        public string strDescription;
        public string strDistinguishedName;
        public string strEdbFilePath;
        public string strCopyEdbFilePath;
        public string strLogPath;
        public string strExchangeLegacyDN;
        public string strServerName;
        public string strStorageGroupName;
        public string strOriginatingServer;
        public string strGUID;
        public bool bAllowFileRestore;
        public bool bBackupInProgress;
        public bool bDatabaseCreated;
        public bool bFirstInstance;
        public bool bHasLocalCopy;			//needed to see if it is an LCR environment
        public bool bIsReadOnly;
        public bool bIsValid;
        public bool bMountAtStartup;
        public bool bMounted;
        public bool bOnlineMaintenanceInProgress;
        public bool bRestoreInProgress;
        public bool bRetainDeletedItemsUntilBackup;
    }

    /// <summary>
    /// Element type for GetMailboxes, which takes server, storage group and database names as
    /// filters.
    /// </summary>
    public struct sMailbox
    {
        public string strName;
        public string strSGName;
        public string strMbxDb;
        public string strDistinguishedName;
        public string strServerName;
        public bool bIsMbxEnabled;
    }

    /// <summary>
    /// Element type for GetCCRInfo.
    /// </summary>
    public struct sCCRMbxSrvr
    {
        public string strIdentity;                      //full object identity 
        public string strCCRMbxSrvrName;                //just the hostname of the CCR mbx srvr.  
        public bool bIsValid;
    }

    /// <summary>
    /// Element type for both GetDatabaseCopyStatus overloads, with the copy status given as free
    /// text.
    /// </summary>
    public struct sDBCopyStatus
    {
        public string strDatabaseName;
        public string strServerName;
        public string strStatus;
    }
    /// <summary>
    /// Element type for GetDatabaseCopyStatusFromServers. It adds an activation preference that
    /// reads as 0 when unset.
    /// </summary>
    public struct sDBCopyStatusEx
    {
        public string strDatabaseName;
        public string strServerName;
        public string strStatus;
        public int iActivationPreference;
    }

    public struct sGaldaLorBackup
    {
        public string strBackup;
        public string strStorageGroup;
        /// <summary>
        /// The backup time is a string, so ordering these records by it compares text, not dates.
        /// </summary>
        public string strBackupTime;
        public string strRetentionType;
        public string strDatabaseVerification;
        public string strLogVerification;
        public string strSnapInfoPath;
        
    }

    /// <summary>
    /// This struct holds one SQL backup history entry.
    /// </summary>
    public struct sGaldaLorBackupSQL
    {
        /// <summary>
        /// Every SQL backup field is a string, including the time stamp, so parsing it is left to
        /// the caller.
        /// </summary>
        public string strSnapManager_SnapInfo;
        public string strTime_Stamp;
        public string strInstance;
        public string strHost;
        public string strDatabase;
        public string strBackup;
        public string strRetention_Type;
    }

    #endregion
}
