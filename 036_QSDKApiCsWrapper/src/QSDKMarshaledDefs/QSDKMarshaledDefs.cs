using System;
using System.Runtime.InteropServices;

namespace QSDKApiCsWrapper.QSDKMarshaledDefs
{
    #region MarshaledStructures
    /// <summary>
    /// Field order, types and fixed buffer sizes must match the native structure exactly;
    /// reordering or resizing any field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct QJobControlParameters_Marshaled
    {
        public int operationId;
        public long jobId;
        public int priority;
        /// <summary>
        /// ByValTStr with Unicode charset embeds 1024 UTF-16 characters inline; longer strings are
        /// truncated, and the last slot holds the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string clientName;
        public int clientId;
        public int appType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string instanceName;
        public int instanceId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string backupSetName;
        public int backupSetId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string subclientName;
        public int subclientId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string mediaAgentName;
        public int mediaAgentId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct QLoginParameters_Marshaled
    {
        /// <summary>
        /// Credentials are copied inline as fixed 128-character Unicode buffers, unlike the pointer
        /// fields that follow.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string user;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string password;

        /// <summary>
        /// LPStr marshals as a pointer to an ANSI string, so these fields differ from the inline
        /// Unicode buffers above.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string principalName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string domainName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string tokenFile;
        [MarshalAs(UnmanagedType.LPStr)]
        public string tokenString;

        public int	providerId;
        public int	flags;
        /// <summary>
        /// Boolean marshals by default as a 4-byte Win32 BOOL, not a 1-byte bool; the native side
        /// must use the same width.
        /// </summary>
        public Boolean	forceLogin;
        public Boolean	isTokenFile;
        public Boolean	giveToken;
    };

    /// <summary>
    /// No StructLayout attribute is given, so the default sequential layout and ANSI charset apply;
    /// strings rely on explicit LPStr/LPWStr markings.
    /// </summary>
    public struct QRestoreBasicOptions_Marshaled
    {
        /// <summary>
        /// entityNames is ANSI while most other names here are wide strings; the marshaling type
        /// must match what the native side reads.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string   entityNames;            // Data should be passed in formatted string

        public int   dstClientId;               // Client ID of destination
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   dstClientName;            // Client name of destination
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   dstPath;      // Destination path
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   dstUserName;  // Destination user name
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   dstUserPassword; // User password

        public int   destInstanceId;            // destination instance id (Approp for all but FILE)
        public int   srcClientId;               // Source Client id
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   srcClientName;            // Source Client name
        /// <summary>
        /// The caller owns this unmanaged buffer and must keep it valid for the call; srcPathsSize
        /// must give its length in bytes.
        /// </summary>
        public IntPtr  srcPaths;                 // Source Paths, can be null for app restores. Format is defined in Core.
        public int   srcPathsSize;			// size of source path buffer in bytes.

        /// <summary>
        /// filterPathsSize must describe this buffer in bytes and should be zero when filterPaths
        /// is null.
        /// </summary>
        public IntPtr  filterPaths;              // Filter Paths,null if not filtering any objects
        public int   filterPathsSize;               // size of filter paths buffer in bytes.

        /// <summary>
        /// options is 64-bit, so a flag mask must not be truncated to int when set.
        /// </summary>
        public long   options;                    // QR_? options defined in QsdkDefs.
        public int   commcellNo;                    // search result commcell no
        public int   appTypeId;                     // search result client id
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   appName;     // search result app name
        public int   instanceId;                    // search result instanceId
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   instanceName;
        public int   backupSetId;                 // search result backupsetId
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   backupSetName;

        public int   levelOfSOP;                  // SOP Control Level
        public int   sourceType;                  // QR_SOURCE_?...defined in QsdkDefs.
        public int   currentUserId;               // current user or groupid

        public int   archGrpCopyPrecedence;
        public int   streamCount;

        /// <summary>
        /// QTime_Marshaled is embedded by value, so its own layout is part of this structure's
        /// layout.
        /// </summary>
        public QTime_Marshaled fromTime;             // From time
        public QTime_Marshaled toTime;               // To time

        public QTime_Marshaled browseFrom;             // From time in Browse
        public QTime_Marshaled browseTo;             // To time in Browse

        public int   jobStatus;                    // Job Status in Browse request
        public int   backupLevel;                    // Back up Level in browse request
        public int   useAgedData;
        public int   deviceFilesAsReg;
        public int   mediaAgentId;

        public int   drivepoolId;                 // Drive pool to browse/restore the data.
        [MarshalAs(UnmanagedType.LPStr)]
        public string   suffix;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string   onDemandInputFile;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string   mapFile;                  // Mapping file
        public int   noMappingData;     // Flag indicating if the data is ignores out of the mapping files.

        [MarshalAs(UnmanagedType.LPStr)]
        public string   extendedOptions;
        public int   destAppId;

        public int priority;
        public int alertId;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string preCmd;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string postCmd;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string prepostUserName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string prepostPassword;

        public int startSuspended;
        public int retryHours;
        public int retryNo;

        public long sqlOptions;
    }

    public struct QRestoreSearchItem_Marshaled
    {
        public Int32 commcellNumber;
        public Int32 archiveFileId;
        public Int64 archiveFileOffset;
        [MarshalAs(UnmanagedType.LPStr)]
        public string fileName;
        public Int32 appType;
        public Int32 appId;
        [MarshalAs(UnmanagedType.LPStr)]
        public string exchangeLinkName;
    }

    /// <summary>
    /// The string fields carry no MarshalAs attribute and so marshal with the default for a struct
    /// with no charset, as ANSI string pointers.
    /// </summary>
    public struct QTime_Marshaled
    {
        public Int32 unixTime;
        public string strTime;
        public string timeZone;
        public Int32 offset;
        public Int32 dsflags;
    }
    #endregion MarshaledStructures
    
}
