namespace DM2WebLib
{
    using System;
    using System.Linq;
    using DM2WebLib.UnManagedWrappers;

    /// <summary>
    /// Setting key under which the web server's client name is stored.
    /// </summary>
    public struct dmSettingConstants
    {
        public const string WEB_SERVER_CLIENT_NAME = "CommClientName";
    }

    /// <summary>
    /// Zero is both, so a default or unset value searches online and offline data together.
    /// </summary>
    public enum SearchDataResidingOn
    {
        both = 0,
        online,
        offline,
        Arcfile
    }

    /// <summary>
    /// Identifies the type of job types that must be chosen
    /// </summary>
    public enum SearchJobOptionType
    {
        /// <summary>
        /// Not a job type
        /// </summary>
        CI_TYPE_INVALID =0,

        /// <summary>
        /// Chose latest online CI jobs
        /// </summary>
        ONLINE_CI_ALL,

        /// <summary>
        /// Chose latest online CI jobs which had all items successfully indexed
        /// </summary>
        ONLINE_CI_SUCCESS,

        /// <summary>
        /// Chose latest online CI jobs where one or more item had an error
        /// </summary>
        ONLINE_CI_ERROR,

        /// <summary>
        /// Chose latest offline CI jobs
        /// </summary>
        OFFLINE_CI_ALL,

        /// <summary>
        /// Chose latest offline CI jobs which had all items successfully indexed
        /// </summary>
        OFFLINE_CI_SUCCESS,

        /// <summary>
        /// Chose latest offline CI jobs where one or more item had an error
        /// </summary>
        OFFLINE_CI_ERROR,

        /// <summary>
        /// Chose both online and offline CI jobs
        /// </summary>
        CI_ALL,

        /// <summary>
        /// Chose latest successfully indexed online and offline CI jobs
        /// </summary>
        CI_SUCCESS,

        /// <summary>
        /// Chose latest online or offline CI jobs where one or more item had an error
        /// </summary>
        CI_ERROR,


        /// <summary>
        /// Chose latest scheduled jobs which had a CI backup and all CI items were successfully indexed
        /// </summary>
        BACKUP_CI_ALL,

        /// <summary>
        /// Not used in UI as yet
        /// </summary>
        BACKUP_CI_SUCCESS,

        /// <summary>
        /// Not used in UI as yet
        /// </summary>
        BACKUP_CI_ERROR,

        /// <summary>
        /// Chose all latest scheduled jobs (could be backup or restore)
        /// </summary>
        BACKUP_ALL,

        /// <summary>
        /// Chose all latest scheduled jobs with successful status (could be backup or restore)
        /// </summary>
        BACKUP_SUCCESS,

        /// <summary>
        /// Chose all latest scheduled jobs with error status (could be backup or restore)
        /// </summary>
        BACKUP_ERROR
    }

    /// <summary>
    /// Zero is descending, so an unset direction sorts descending.
    /// </summary>
    public enum SortDirection
    {
        descending,
        ascending	
    }
    /// <summary>
    /// Zero is relevance, so an unset sort field orders by rank.
    /// </summary>
    public enum SortFields
    {
        /// <summary>
        /// this is the ranking
        /// </summary>
        relevance,	
        size,	
        url,	
        modifiedTime,	
        client,	
        from,	
        to,	
        mailBox,	
        mimeType,	
        jobId,	
        jId,	
        cijId,	
        appType,	
        appId,	
        subject	

    }

    public struct TaggingConstants
    {
        /// <summary>
        /// A tag list is split on this separator first; each entry is then split on
        /// TAG_USER_SEPARATOR into user and tag parts.
        /// </summary>
        public const string TAG_SEPARATOR = ";";
        public const string TAG_USER_SEPARATOR = "/";

        /// <summary>
        /// Index of each part after splitting an entry on TAG_USER_SEPARATOR, for example
        /// "jdoe/urgent" gives user at 0 and tag at 1.
        /// </summary>
        public enum USERTAGPOS
        {
            /// <summary>
            /// An entry without the separator yields a single part, so only USER is present and TAG
            /// has no element.
            /// </summary>
            USER = 0,
            TAG = 1
        }

    }

    /// <summary>
    /// Zero is notSet, so a default value means the role has not been determined yet.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Not yet set in the application
        /// </summary>
        notSet = 0,

        /// <summary>
        /// Typical domain end user
        /// </summary>
        endUser,

        /// <summary>
        /// Dedicated administrator
        /// </summary>
        administrator,

        /// <summary>
        /// A user assigned compliance security role
        /// </summary>
        complianceUser
    }

    /// <summary>
    /// User for an enum for the ValidateT method
    /// </summary>
    public enum ValidationReturnTypes
    {
        /// <summary>
        /// Ignored
        /// </summary>
        ignored = 0,

        /// <summary>
        /// The file or folder exists and can be viewed by the logged in user
        /// </summary>
        acceptable,

        /// <summary>
        /// An error occured during the validation (permission issue or the resource could not be accessed etc)
        /// </summary>
        error
    }

}
namespace DM2WebLib.UnManagedWrappers
{
    #region Browse UNC related defines

    #region Enum definitions for ResourceType and Resource Scope for pInvoked API

    /// <summary>
    /// The valid WNet resource types to search for. They form the argument dwType to the API call 
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// The default scope. search all network resources
        /// </summary>
        Any = 0,

        /// <summary>
        /// Search disk network type resources
        /// </summary>
        Disk = 0x00000001,

        /// <summary>
        /// Search printer network type resources
        /// </summary>
        Print = 0x00000002,

        /// <summary>
        /// Reserved - do not use
        /// </summary>
        Reserved = 0x00000008
    }

    /// <summary>
    /// Valid scope types for the WNetOpenEnum API call
    /// </summary>
    public enum ResourceScope
    {
        /// <summary>
        /// Enumerate currently connected resources
        /// </summary>
        Connected = 0x00000001,

        /// <summary>
        /// Enumerate all resources on the network
        /// </summary>
        GlobalNetwork = 0x00000002,

        /// <summary>
        /// Not used by the application
        /// </summary>
        Remembered = 0x00000003,

        /// <summary>
        /// Not used by the application
        /// </summary>
        Recent = 0x00000004,

        /// <summary>
        /// Not used by the application
        /// </summary>
        Context = 0x00000005
    }

    #endregion Enum definitions for ResourceType and Resource Scope for pInvoked API
    #endregion Browse UNC related defines

}
namespace DM2WebLib.CustomGen
{
    /// <summary>
    /// Enum that describes the various properties that can be added to result item list in the custom generator
    /// </summary>
    public enum CustomGResultItemProperty
    {
        /// <summary>
        /// Is a Stub file?
        /// </summary>
        IS_STUB,

        /// <summary>
        /// Copy Id in the source circular mirrored environment
        /// </summary>
        ORIG_SUBCLIENT_GUID
    }
}
namespace DM2WebLib.Utils
{
    /// <summary>
    /// Zero is None, so a default value selects no login kind.
    /// </summary>
    public enum SearchLoginType
    {
        None,
        CS,
        ActiveDirectory,
        DominoDirectortyService,
        /// <summary>
        /// Member names are matched as they stand, so renaming one breaks any code or stored text
        /// that refers to it.
        /// </summary>
        ActiveDirctoryAndDomino
    }
}
