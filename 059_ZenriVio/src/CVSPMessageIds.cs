namespace HubMessage
{
    /// <summary>
    /// Message ids the site-collection server reports through SetMessageId. The catalog that numbers
    /// them is not in the tree; they follow the server's other ids (0x1B0000xx).
    /// </summary>
    public enum HubMessageType
    {
        MSG_CVSP_SERVER_FAILED_TO_BACKUP = 0x1B0000E0,
        MSG_CVSP_SERVER_FAILED_TO_RESTORE = 0x1B0000E1,
        MSG_CVSP_SERVER_PRE_BACKUP_FAILED = 0x1B0000E2,
        MSG_CVSP_SERVER_PRE_RESTORE_FAILED = 0x1B0000E3
    }
}

namespace CVSPTypes
{
    /// <summary>
    /// Error code the import merger reports when rewriting the package fails.
    /// </summary>
    public enum ECVSPErrorCodes
    {
        CVSP_CMD_FAILED = 0x1B0000E4
    }
}

namespace ZenriVio
{
    /// <summary>
    /// Buffer types of the site-collection stream: ROOT carries the site properties, CVF_FILE the
    /// site backup file. 0 marks the end of the stream.
    /// </summary>
    public enum SPObjectType
    {
        ROOT = 1,
        CVF_FILE = 2
    }

    /// <summary>
    /// What CVSPBackwardCompatibility.Restore gives back for an item in the old data format: 0 when
    /// it was restored, 1 when it was skipped.
    /// </summary>
    public enum OldDataFormatRestoreStatus
    {
        OldDataFormatRestoreSuccess = 0,
        OldDataFormatRestoreSkip = 1
    }
}
