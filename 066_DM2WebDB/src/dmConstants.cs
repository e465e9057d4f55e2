using System;

using System.Data.SqlClient;
using DM2WebLib.Utils;

namespace DM2WebDB
{
    /// <summary>
    /// Holds the stored-procedure revision strings the web server passes when it calls each named
    /// procedure, plus a few other shared string constants.
    /// </summary>
    public class dmConstants
    {
        /// <summary>
        /// Every revision here is the same twenty-digit value, so the constants differ only by
        /// name; changing one affects only the calls that reference that name.
        /// </summary>
        public const string CV_SP_REVISION_SchedInsertPowerRstSearchPath = "99999999999999999999";
        public const string CV_SP_REVISION_SchedPowerRstSearch = "99999999999999999999";
        public const string CV_SP_REVISION_GetOEMId = "99999999999999999999";

        // Use the old revision of this stored procedure
        public const string CV_SP_REVISION_getClientListAndInitialProps = "99999999999999999999";
        public const string CV_SP_REVISION_AppGetFastServerList = "99999999999999999999";
        public const string CV_SP_REVISION_AppGetShareNamePairInfo = "99999999999999999999";
        public const string CV_SP_REVISION_AppCreateOnDemandBackupSet = "99999999999999999999";
        // Changed besause of new argument to SP
        public const string CV_SP_REVISION_DM2AddLegalHold = "99999999999999999999";
        public const string CV_SP_REVISION_DM2UpdateLegalHold = "99999999999999999999";
        public const string CV_SP_REVISION_DM2GetLegalHold = "99999999999999999999";

        // Use existing revision of this stored procedure.
        public const string CV_SP_REVISION_DM2PruneLegalHold = "99999999999999999999";

        public const string CV_SP_REVISION_IsValidLegalHoldLicense = "99999999999999999999";

        //Scheduler SP changes
        public const string CV_SP_REVISION_SchedLHGetStoragePolicyList = "99999999999999999999";
        public const string CV_SP_REVISION_SchedLHGetLegalHoldFromBackuSet = "99999999999999999999";
        public const string CV_SP_REVISION_DM2GetLegalHoldList = "99999999999999999999";
        public const string CV_SP_REVISION_SchedLHGetAdminLegalHoldFromBackuSet = "99999999999999999999";
        public const string CV_SP_REVISION_SchedLHIndexFreeRestore = "99999999999999999999";
        public const string CV_SP_REVISION_SchedLHGetUGroupsFromBackupSet = "99999999999999999999";
        public const string CV_SP_REVISION_AppDeleteBackupSet = "99999999999999999999";

        // Core SP changes
        public const string CV_SP_REVISION_DM2GetStateXML = "99999999999999999999";
        // DM2 Tagging commondb and core sp changes
        public const string CV_SP_REVISION_DM2GetTagsXML = "99999999999999999999";
        public const string CV_SP_REVISION_JMGetJobStatusForLegalHoldJobs = "99999999999999999999";
        public const string CV_SP_REVISION_JMGetBackupHistory = "99999999999999999999";
        // Backup Precedence/Policy changes
        public const string CV_SP_REVISION_archPinJobsOnPrimaryCopyWrapper = "99999999999999999999";
        public const string CV_SP_REVISION_deleteBackupByJobsOnAllCopy = "99999999999999999999";
        public const string CV_SP_REVISION_archPinJobsByCopyPrecedenceWrapper = "99999999999999999999";
        public const string CV_SP_REVISION_MMPinMedia = "99999999999999999999";
        public const string CV_SP_REVISION_archFileMediaByOffsetWrapper = "99999999999999999999";
        public const string CV_SP_REVISION_archViewSearchedJobsWrapper = "99999999999999999999";

        // Added to support cloudID revocation check
        public const string CV_SP_REVISION_sec_getRestoreClients = "99999999999999999999";

        // Compliance Core SP changes
        public const string CV_SP_REVISION_JMGetJobStatusForJobIdList = "99999999999999999999";
        public const string CV_SP_REVISION_IsValidGalaxyUser = "99999999999999999999";
        public const string CV_SP_REVISION_sec_ADUserLogin = "99999999999999999999";
        public const string CV_SP_REVISION_sec_getProviderList = "99999999999999999999";

        public const string CV_SP_REVISION_IsValidLicense = "99999999999999999999";
        // Using the older revision
        public const string CV_SP_REVISION_AppGetInstalledWebServerList = "99999999999999999999";
        public const string CV_SP_REVISION_GetOnlineHelpLink = "99999999999999999999";

        // DM2 Common DB/SP changes
        public const string CV_SP_REVISION_DM2GetTagList = "99999999999999999999";

        // Compliance Search changes
        public const string CV_SP_REVISION_SchedInsertComplianceJobOptions = "99999999999999999999";
        public const string CV_SP_REVISION_SchedCreateJobForComplinaceDirector = "99999999999999999999";

        // Support For webconsole ddsuser impersonation
        public const string CV_SP_REVISION_DM2AddUserGUID = "99999999999999999999";

        /// <summary>
        /// This is a fixed string constant named as a sequence number, and every caller that
        /// references it gets the same value.
        /// </summary>
        public const string DM2_RANDOM_SEQ_NUM = "123";

        // Record Connector
        public const string CV_SP_REVISION_IsValidTaggingLicense = "99999999999999999999";
        public const string CV_SP_REVISION_IsValidRecordCenterLicense = "99999999999999999999";

        //SP for Get CI Client_List_And_InitialProps
        public const string CV_SP_REVISION_DM2GetCIClientsAndProps = "99999999999999999999";

        //SP for Get the Record Centre Details - For UI support.
        public const string CV_SP_REVISION_DM2GetRecordCenterList = "99999999999999999999";

        //SP for Delegate CCRExtD
        public const string CV_SP_REVISION_DM2GetDelegateList = "99999999999999999999";

        //SP for web server proxy client
        public const string CV_SP_REVISION_DM2GetWebServerProxyClient = "99999999999999999999";

        //Tagging Operation(phase-5)
        public const string CV_SP_REVISION_DM2PerformTagOperation = "99999999999999999999";

        //Data Classification:Audit(phase-5)
        public const string CV_SP_REVISION_DM2AuditSearchQuery = "99999999999999999999";
        //Record Center creation & modification(phase-5)
        public const string CV_SP_REVISION_DM2PerformRecordCenterCreate = "99999999999999999999";
        //Record Connector creation & modification(phase-5)
        public const string CV_SP_REVISION_DM2PerformRecordConnectorCreate = "99999999999999999999";
        //Get Connector list for Record Center(phase-5)
        public const string CV_SP_REVISION_DM2GetRecordConnectorList = "99999999999999999999";

        // Get Punch Param
        public const string CV_SP_REVISION_AppGetGlobalParam = "99999999999999999999";
        // Content Indexing
        public const string CV_SP_REVISION_JMGetJobStatusForComplianceJobs = "99999999999999999999";

        // Get container list
        public const string CV_SP_REVISION_DM2PerformContainerOperation = "99999999999999999999";
        public const string CV_SP_REVISION_DM2GetContainerList = "99999999999999999999";

        // For Content Indexing
        public const string CV_SP_REVISION_sec_canEditDM2EntityType = "99999999999999999999";
        public const string CV_SP_REVISION_sec_getDM2UserAndGroupListSharingCap = "99999999999999999999";
        /// <summary>
        /// Used where a call has no dedicated revision constant of its own.
        /// </summary>
        public const string CV_SP_REVISION_generic_revision = "99999999999999999999";

        // AllCellList API
        public const string CV_SP_REVISION_AppCIEntityTokenList = "99999999999999999999";

        // DM2 Operations DB/SP changes
        public const string CV_SP_REVISION_DM2GetCVBrowseClients = "99999999999999999999";
        public const string CV_SP_REVISION_DM2AuditOperation = "99999999999999999999";

        // DM2 Support for Tags on Clients
        public const string CV_SP_REVISION_DM2GetObjectServerClients = "99999999999999999999";
        // SP to get the Blacklisted Tags
        public const string CV_SP_REVISION_DM2GetBlackListedTags = "99999999999999999999";
        // SP to validate DDS User
        public const string CV_SP_REVISION_DM2ValidateDDSUSer = "99999999999999999999";
        // Environment Variable for the Download center
        public const string DownloadCenterCloudId = "DownloadCenterCloudId";
    }
    /// <summary>
    /// Flag values for tags. Every value except NORMAL is a distinct power of two, so flags can be
    /// combined with bitwise OR and tested with AND.
    /// </summary>
    public class dmTagConstants
    {
        /// <summary>
        /// Zero sets no bits, so it means plain tag and cannot be tested with a bitwise AND.
        /// </summary>
        public const int DM2_TAG_NORMAL = 0;
        /// <summary>
        /// Value 4 is not defined here, so the bit sequence jumps from 2 to 8.
        /// </summary>
        public const int DM2_TAG_SYSTEM = 2;
        public const int DM2_TAG_DISABLE = 8;
        public const int DM2_TAG_HIDDEN = 16;
        public const int DM2_TAG_HIDE_ITEMS = 32;

    }
}
