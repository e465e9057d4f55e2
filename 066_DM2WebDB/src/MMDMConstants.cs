/*
 * Collects the shared numeric codes for the web database layer: download and job statuses,
 * attribute bits for result sets, containers, items and tags, setting and user preference
 * identifiers, and login modes, plus a one-method interface that returns app type rows. The enums
 * hold no behavior, so their numbers are the contract. Nearly every member is given an explicit
 * value, and renumbering one changes the meaning of any integer already compared against it.
 */
namespace DM2WebDB
{
    public interface IAppTypeData
    {
        System.Data.DataTable Select();
    }

    /// <summary>
    /// The explicit values 0 through 6 follow declaration order, so casting a member to int gives a
    /// zero-based position.
    /// </summary>
    public enum AppTypeDataColumns
    {
        AppTypeId = 0,
        GroupNameResourceKey = 1,
        GroupName = 2,
        IsEmailAppType = 3,
        IsFileAppType = 4,
        IsOnlineAppType = 5,
        IsOfflineAppType = 6
    }

    /// <summary>
    /// The codes fall into three bands: 0 to 2 for not yet finished, 100 and 101 for completed
    /// runs, and 500 to 503 for undefined or failed outcomes. A range check on the number can
    /// therefore classify a status.
    /// </summary>
    public enum EDMDownloadStatus
    {
        None = 0,
        Pending = 1,
        InProgress = 2,
        Completed_Full = 100,
        Completed_Partial = 101,
        Undefined = 500,
        Failed_Create = 501,
        Failed = 502,
        Killed  =  503
    }

    public enum EDMDownloadFileType
    {
        None = 0,
        PSD = 1,
        WINZIP = 2,
        RestoreToInBox = 3,
        NormalRestore = 4,
	    MultiFileDownload = 5
    }

    /// <summary>
    /// Job states run from 0 to 9 in declaration order. They are separate from EDMDownloadStatus
    /// even where the names match: Failed and Killed are 8 and 9 here but 502 and 503 there.
    /// </summary>
    public enum EDMJobState
    {
        None = 0,
        Started = 1,
        Running = 2,
        Completed = 3,
        Suspended = 4,
        Resumed  =  5,
        Pending = 6,
        Waiting = 7,
        Failed = 8,
        Killed  =  9
    }
    /// <summary>
    /// Members take implicit values, xmlValue 0 and id 1.
    /// </summary>
    public enum Columns { xmlValue, id }
    public enum DBObject { dmEntityToken }
    
    /// <summary>
    /// Each value is a distinct power of two, so several attributes can share one integer as a bit
    /// mask. For example, 1 plus 8 gives 9 for an entry that is marked for prune and also legally
    /// held.
    /// </summary>
    public enum EDMResultSetAttribute
    {
        Mark_for_prune = 1,
	    Restored_to_zip = 2,
	    Mark_deleted = 4,
	    Mark_Legally_Held = 8,
	    Mark_Legal_Restored_Item = 16,
	    IS_COMPOSITE = 32
    }
    public enum EDMJobType
    {
        Downloading = 0,
        Pruning = 1
    }
    public enum EDMResultSetOperationStatus
    {
        Not_Submitted  =  0,
        Submitted = 1,
        Failed = 2,
        Successful = 3
    }
    public enum EDMResultSetOperation
    {
        Legal_Hold = 0,
        Tagging = 1,
        ERM_Submit = 2
    }
    /// <summary>
    /// All is 0, meaning no bit is set, and bit 2 is not used. The 1 and 4 bits carry the same
    /// names as in the result set and container item attributes.
    /// </summary>
    public enum EDMContainerAttribute
    {
        All = 0,
        Mark_for_prune = 1,
	    Mark_deleted = 4,
        Migrated_to_CS = 8
    }
    public enum EDMLegalHoldAttribute
    {
        All = 0,
        Mark_deleted = 4
    }
    /// <summary>
    /// No zero member is declared, so a default value has no name. Bits 16 and 32 here mean
    /// download by API and compliance policy submission, unlike the 16 and 32 of
    /// EDMResultSetAttribute.
    /// </summary>
    public enum EDMContainerItemAttribute
    {       
        Mark_for_prune = 1,
	    Mark_deleted = 4,
	    Mark_Legally_Held = 8,
	    Mark_download_by_API = 16,
        Mark_Submit_By_Compliance_Policy = 32
    }
    /// <summary>
    /// Bit 1 is unused. Values 2, 4 and 8 are separate flags, and All is 0.
    /// </summary>
    public enum EDMItemTagAttribute
    {
        All = 0,
	    SyncToCIServer = 2,
        Mark_deleted = 4,
        SubmittedToSync  =  8
    }
    /// <summary>
    /// ANY is -1, which in two's complement has every bit set. FolderPath and OwnerField sit on
    /// bits 14 and 15 (16384 and 32768), well apart from the low values 1 and 2.
    /// </summary>
    public enum EDMDownload
    {
        ANY= -1,  
        None = 0,       
        Downloaded = 1,        
        FileCreated = 2,
        FolderPath = 16384,
	    OwnerField = 32768
    }

    /// <summary>
    /// Only None is declared, yet IdmDownLoad.Select still takes this type as a filter.
    /// </summary>
    public enum EDMAttribute
    {
        None=0
    }
    /// <summary>
    /// ALL is -1, outside the 0 and 1 used by the two real states.
    /// </summary>
    public enum EDMEnabledDisabledTag
    {
        ALL = -1,
        DISABLED = 0,
        ENABLED = 1
    }

    /// <summary>
    /// The category, state and tag attribute enums share one layout: 0 for all, then default 1,
    /// system 2 and disabled 4 as separate bits.
    /// </summary>
    public enum EDMCategoryAttribute
    {
        ALL_CATEGORY=0,
        DEFAULT_CATEGORY = 1,
	    SYSTEM_CATEGORY = 2,
        DISABLED_CATEGORY = 4
    }
    public enum EDMStateAttribute
    {
        ALL_STATE=0,
	    DEFAULT_STATE = 1,
	    SYSTEM_STATE = 2,
        DISABLED_STATE = 4
    }
    public enum EDMTagAttribute
    {
        ALL_TAG=0,
        DEFAULT_TAG = 1,
	    SYSTEM_TAG = 2,
        DISABLED_TAG = 4
    }
    /// <summary>
    /// The values start at 1, so 0 is not a named operation.
    /// </summary>
    public enum EDMTagOperation
    {
        ADD = 1,
        REMOVE = 2        
    }
    
    public enum ERestoreExtendedOption
    {
        None = 0,
	    ER_EX_ZIP_FILE_RESTORE = 43  // 16 + 1 + 2 + 8 + 16
    }
    /// <summary>
    /// Some same-named entries carry different numbers from EDMUserPreference.
    /// Allow_emails_export_to_PST is 11 here but 10 there, and Default_search_tab_to_show is 10
    /// here but 15 there. Converting between the two enums must go by name, not by casting the
    /// integer.
    /// </summary>
    public enum EDMSetting
    {
        DEFAULT_Max_number_of_queries_per_user = 0,
	    DEFAULT_Max_number_of_result_sets_per_user = 1,
	    DEFAULT_Number_of_results_per_page_in_result_set = 2,
        DEFAULT_Search_Timeout = 3,
	    DEFAULT_Results_Polling_Interval = 4,
	    DEFAULT_Number_of_results_per_page_in_Search_results = 5,
	    DEFAULT_Switch_to_Review_set_upon_item_add = 6,
        DEFAULT_End_user_based_security = 7,
        DEFAULT_Show_Email_Advanced_search_tabs = 8,
        DEFAULT_Show_File_Advanced_search_tabs = 9,
	    DEFAULT_Default_search_tab_to_show = 10,
	    DEFAULT_Allow_emails_export_to_PST = 11,
	    DEFAULT_Enable_Document_Highlighting = 12,
	    DEFAULT_Enable_Search_Option = 13,
	    DEFAULT_Enable_Browse_Option = 14,
	    DEFAULT_Enable_MyContents_Option = 15,
        DEFAULT_Disable_End_User_Setting = 16,
        RESTORE_OFFSET_SYNC_OPTION = 17 //This is also necessary to be defined in RSSetting.inc. Any modifications need to synchronous with RSSetting.inc
    }

    /// <summary>
    /// The four levels are ordered from 0, never sync, to 3, force sync of all.
    /// </summary>
    public enum EDMRestoreOffsetSyncOption
    {
        SYNC_NEVER = 0,
        SYNC_ONLY_TURBO = 1,
        SYNC_ALL = 2,
        SYNC_FORCE_ALL = 3
    }

    public enum RestoreIndexSyncStatus
    {
        None = 0,
        Okay = 1,
        Failed = 2,
        Stub = 3
    }

    /// <summary>
    /// Backup states are 1 and 2 and restore states are 3 and 4, each split into not submitted and
    /// submitted.
    /// </summary>
    public enum EDMLegalHoldState
    {
        None = 0,
        Backup_Not_Submitted = 1,
        Backup_Submitted = 2,
        Restore_Not_Submitted = 3,
        Restore_Submitted = 4
    }

    //Needs a better naming convention, from XML parse point of view the elements with plural form seem to work fine
    public enum EDMUserPreference
    {
        Max_number_of_queries_per_user = 0,
        Max_number_of_result_sets_per_user = 1,
        Number_of_results_per_page_in_result_set = 2,
        Search_Timeout = 3,
        Results_Polling_Interval = 4,
        Number_of_results_per_page_in_Search_results = 5,
        Switch_to_Review_set_upon_item_add = 6,
        End_user_based_security = 7,
        Show_Email_Advanced_search_tabs = 8,
        Show_File_Advanced_search_tabs = 9,
        Allow_emails_export_to_PST = 10, //allow_emails_export_to_PST is actually used in the c# files
        Enable_Document_Highlighting = 11,
        Enable_Search_Option = 12,
        Enable_Browse_Option = 13,
        Enable_MyContents_Option = 14,
        Default_search_tab_to_show = 15,//Default_search_tab_to_show is actually used in the c# files
        Display_Original_Email_Fields_Option = 16,
        Default_Query_Language = 17, //Default_Query_Language is actually used in the c# files
        Default_Search_Engine = 18, //Default_Search_Engine is actually used in the c# files
        Default_Advanced_search_tabs = 19,//Default_Advanced_search_tabs is actually used in the c# files
        /// <summary>
        /// From 20 onward the entries carry control-style names, used as they stand. Their numbers
        /// continue the same sequence up to 36.
        /// </summary>
        SearchAllVerRB = 20,
        QueryLangList = 21,
        ContentIndexingJobsCheckBox = 22,
        BackupJobsCheckBox = 23,
        EnableFailedFileCB = 24,
        ApptypTree = 25,
        DataOwnedByDrpDownList = 26,
        ExpandGrpsChkBx = 27,
        SearchEmailCB = 28,
        DateDropDown = 29,
        EmailTree = 30,
        FileTree = 31,
        SearchFileCB = 32,
        timeList = 33,
        dateRangeList = 34,
        DropDownList1 = 35,
        Auto_Redirect_after_adding_items_to_result_set = 36 //This is also necessary to be defined in RSSetting.inc. Any modifications need to synchronous with RSSetting.inc
    }

    public enum UserLoggedInMode
    {
        // Just copy the first 2 digits from dmJobManagement.ClientInfo.LoginMode.LoginMode
        // Always use the value 13 for CLI or manual jobs. Pruning relies on the value
        EC_EMCLI = 13,
        EC_EMJA  = 14,
        EC_EMOA  = 15,
        EC_API   = 16,
        EC_LS_MA = 17,
        EC_EMWORKFLOW = 18,
        EC_EMWEB_CONSOLE = 19
    }
}
