/*
 * Constants used when building restore, legal hold and mail requests. Each struct holds only const
 * fields, so it carries no state, and the values are compiled into the code that uses them.
 */
using System.Resources;

namespace DM2WebLib
{
    #region Controlled Constants
    /// <summary>
    /// Restore kinds are distinct integers from 0 through 10, so a new kind needs the next unused
    /// number, not one already taken.
    /// </summary>
    public struct RestoreType
    { 
        public const int NORMAL = 0;
        public const int PST = 1;
        public const int ZIP = 2;
        public const int NSF = 3;
        public const int RESTORE_TO_INBOX = 4;
        public const int LEGALHOLD = 5;
        public const int MULTI_FILE_DOWNLOAD = 6;
        public const int WEBCONSOLE_ZIP_DOWNLOAD = 7;
        public const int LIVE_BROWSE_DOWNLOAD = 8;
        public const int LIVE_BROWSE_SINGLE_DOWNLOAD = 9;
        public const int SHARING = 10;
    }

    public struct RestoreToMailBoxConstants
    {
        public const string MAILBOX_FOLDER_START_CHAR = "\\MB";
        public const string MAILBOX_RECOVERED_FOLDER_NAME = // Hardcoding string due to a qsdk BVT for restore restrictions
            "\\Recovered Items";
        public const string MAILBOX_FOLDER_SEPERATION_CHAR = "\u0012";
    }

    public struct GalaxyConstants
    {
        public const int EMAIL_APPTYPE = 51;
        public const string LEGALHOLD_XML_FILENAME = "LegalHoldItems"; //this avoid same name files download for same user before it's deleted
    }

    public struct EMailConstants
    {
        /// <summary>
        /// Low, normal and high importance are 0, 1 and 2, matching the values of the MAPI
        /// importance property.
        /// </summary>
        public const int PR_IMPORTANCE_LOW = 0;
        public const int PR_IMPORTANCE_NORMAL = 1;
        public const int PR_IMPORTANCE_HIGH = 2;
    }

    #endregion Controlled Constants
}
