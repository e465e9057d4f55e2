// The scheduler task messages that 066 DM2WebDB builds and sends: a task with its subtasks, their
// job options and associations, the schedule pattern, and the create-task request and replies.
using System.Collections.Generic;
using System.Xml.Serialization;
using XmlManagedMsg;
using CommonMsg;
using CvEntitiesMsg;

namespace TMMsgMsg
{
    /// <summary>
    /// The operation of a subtask. The console spells some operations two ways; the names its
    /// callers use for one operation share one value.
    /// </summary>
    public enum TaskOperationType
    {
        /// <summary>
        /// A member without an initializer takes the previous member's value plus one, and aliases
        /// count as previous members. So INTERNAL_TASK is 0, eCVOP_RESTORE 1, eCVOP_LEGALHOLD 2
        /// (one past taskRestoreFundLevel, which is 1), eCVOP_LEGALHOLD_REFCOPY_CRITERIA 3 and
        /// eCVOP_LEGALHOLD_RESTORE 4. Each alias must therefore stay after the member it copies and
        /// before the next new member.
        /// </summary>
        INTERNAL_TASK,
        eCVOP_RESTORE,
        TASK_OP_TYPE_RESTORE = eCVOP_RESTORE,
        taskRestoreFundLevel = eCVOP_RESTORE,
        eCVOP_LEGALHOLD,
        /// <summary>
        /// Aliases compare equal to their target, so TaskOperationType.COMPLIANCE_DIRECTOR ==
        /// TaskOperationType.eCVOP_LEGALHOLD is true. ToString gives just one name for a shared
        /// value, which need not be the name the caller wrote.
        /// </summary>
        COMPLIANCE_DIRECTOR = eCVOP_LEGALHOLD,
        eCVOP_LEGALHOLD_REFCOPY_CRITERIA,
        BULK_COMPLIANCE_DIRECTOR = eCVOP_LEGALHOLD_REFCOPY_CRITERIA,
        TASK_OP_TYPE_FROMDOC_REFCOPY = eCVOP_LEGALHOLD_REFCOPY_CRITERIA,
        eCVOP_LEGALHOLD_RESTORE,
        TASK_OP_TYPE_POWER_RESTORE = eCVOP_LEGALHOLD_RESTORE,
        taskRestoreCompliance = eCVOP_LEGALHOLD_RESTORE,
    }

    /// <summary>
    /// These values run from 0 to 2. This COMPLIANCE_DIRECTOR belongs to a different type from the
    /// operation alias of that name, so the two cannot be swapped without a cast.
    /// </summary>
    public enum SubTaskType { TASK_SUBTASK, tskGridConsoleSubTask, COMPLIANCE_DIRECTOR }

    /// <summary>
    /// Each single-member enum here has that member at 0. Every new object holding one of them
    /// therefore already has one_time, scheduled, webconsole_client or kNONE before any assignment,
    /// and RestoreACLsType likewise starts at kAlways.
    /// </summary>
    public enum FreqType { one_time }

    public enum TaskType { scheduled }

    public enum InitFromType { webconsole_client }

    public enum RestoreACLsType { kAlways, kAlwaysSource }

    public enum StripLevelType { kNONE }

    /// <summary>Tag numbers of the task messages; each class carries its number as its ProtoClass.</summary>
    public enum TagType { TMMSG_CreateTaskReq = 1, TMMSG_CreateTaskResp = 2, TMMSG_GenericResp = 3 }

    [System.SerializableAttribute()]
    public class TaskInfo
    {
        /// <summary>
        /// The task and both lists start null; a caller must create each list before adding
        /// subtasks or associations.
        /// </summary>
        public Task task { get; set; }
        public List<SubTaskInfo> subTasks { get; set; }
        public List<GenericEntity> associations { get; set; }
    }

    [System.SerializableAttribute()]
    public class Task
    {
        [XmlAttribute] public uint runUserId { get; set; }
        [XmlAttribute] public InitFromType initiatedFrom { get; set; }
        [XmlAttribute] public TaskType taskType { get; set; }
        [XmlAttribute] public long sequenceNumber { get; set; }
        [XmlAttribute] public string description { get; set; }
        public TaskFlags taskFlags { get; set; }
    }

    [System.SerializableAttribute()]
    public class TaskFlags
    {
    }

    [System.SerializableAttribute()]
    public class SubTaskInfo
    {
        public SubTask subTask { get; set; }
        public JobOption options { get; set; }
    }

    [System.SerializableAttribute()]
    public class SubTask
    {
        [XmlAttribute] public TaskOperationType operationType { get; set; }
        [XmlAttribute] public string subTaskName { get; set; }
        [XmlAttribute] public SubTaskType subTaskType { get; set; }
    }

    [System.SerializableAttribute()]
    public class JobOption
    {
        public AdminOption adminOpts { get; set; }
        public ServerOptions serverOptions { get; set; }
        public RestoreOption restoreOptions { get; set; }
    }

    [System.SerializableAttribute()]
    public class AdminOption
    {
        public InfoMgmtOption infoMgmtOption { get; set; }
    }

    [System.SerializableAttribute()]
    public class InfoMgmtOption
    {
        [XmlAttribute] public int complianceId { get; set; }
        /// <summary>
        /// runSearchPhase is an int attribute, not a bool, so it is written as a number; it is 0
        /// unless set.
        /// </summary>
        [XmlAttribute] public int runSearchPhase { get; set; }
        public LegalHoldOption lhOpt { get; set; }
    }

    [System.SerializableAttribute()]
    public class LegalHoldOption
    {
        [XmlAttribute] public string containerId { get; set; }
        [XmlAttribute] public string userGuid { get; set; }
    }

    [System.SerializableAttribute()]
    public class ServerOptions
    {
        /// <summary>
        /// Value-type attributes such as jobId and these bools have no Specified companion, so each
        /// is always written, as 0 or false when unset.
        /// </summary>
        [XmlAttribute] public long jobId { get; set; }
        [XmlAttribute] public bool lhIndexFreeRestore { get; set; }
        [XmlAttribute] public bool webServerViewRestore { get; set; }
    }

    [System.SerializableAttribute()]
    public class RestoreOption
    {
        /// <summary>
        /// restoreACLsType starts at kAlways, the enum's first member, and is written as such
        /// unless another value is chosen. Every option object below it starts null and is left out
        /// of the XML until created.
        /// </summary>
        [XmlAttribute] public RestoreACLsType restoreACLsType { get; set; }
        public SearchRstOption searchOption { get; set; }
        public RestoreCommonOptions commonOptions { get; set; }
        public RestoreDestination destination { get; set; }
        public LHRestoreOption lhRestoreOption { get; set; }
        public BrowseOption browseOption { get; set; }
        public FileRstOption fileOption { get; set; }
        public VirtualServerRestoreOption virtualServerRstOption { get; set; }
        public Impersonate impersonation { get; set; }
    }

    [System.SerializableAttribute()]
    public class SearchRstOption
    {
        [XmlAttribute] public ulong powerSearchId { get; set; }
    }

    [System.SerializableAttribute()]
    public class RestoreCommonOptions
    {
        [XmlAttribute] public bool indexFreeRestore { get; set; }
        [XmlAttribute] public bool zipFileRestore { get; set; }
        [XmlAttribute] public bool zipFolderRestore { get; set; }
        [XmlAttribute] public bool powerRestore { get; set; }
        [XmlAttribute] public bool complianceUserRestore { get; set; }
        [XmlAttribute] public bool legalHoldRestore { get; set; }
        [XmlAttribute] public bool legalHoldSkipRestore { get; set; }
        [XmlAttribute] public bool isFromBrowseBackup { get; set; }
        [XmlAttribute] public bool overwriteFiles { get; set; }
        [XmlAttribute] public bool unconditionalOverwrite { get; set; }
        [XmlAttribute] public StripLevelType stripLevelType { get; set; }
    }

    [System.SerializableAttribute()]
    public class RestoreDestination
    {
        /// <summary>
        /// With no XmlElement attribute, destPath is written as one destPath element holding a
        /// string child per path. Like the other lists, it starts null.
        /// </summary>
        [XmlAttribute] public bool inPlace { get; set; }
        public ClientEntity destClient { get; set; }
        public List<string> destPath { get; set; }
    }

    [System.SerializableAttribute()]
    public class LHRestoreOption
    {
        [XmlAttribute] public string downLoadGuid { get; set; }
    }

    [System.SerializableAttribute()]
    public class BrowseOption
    {
        [XmlAttribute] public bool noImage { get; set; }
        public BackupSetEntity backupset { get; set; }
        public CVTimeRange timeRange { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVTimeRange
    {
        [XmlAttribute] public int fromTime { get; set; }
        [XmlAttribute] public int toTime { get; set; }
    }

    [System.SerializableAttribute()]
    public class FileRstOption
    {
        /// <summary>
        /// Both lists use the same wrapped layout as destPath: one sourceItem element and one
        /// filterItem element, each holding string children.
        /// </summary>
        public List<string> sourceItem { get; set; }
        public List<string> filterItem { get; set; }
    }

    [System.SerializableAttribute()]
    public class VirtualServerRestoreOption
    {
        [XmlAttribute] public bool isDiskBrowse { get; set; }
        [XmlAttribute] public bool isFileBrowse { get; set; }
        [XmlAttribute] public bool isVolumeBrowse { get; set; }
    }

    [System.SerializableAttribute()]
    public class Impersonate
    {
        [XmlAttribute] public bool useImpersonation { get; set; }
        /// <summary>
        /// The user element is written only when set, while useImpersonation is a separate bool
        /// that is always written.
        /// </summary>
        public UserPassword user { get; set; }
    }

    [System.SerializableAttribute()]
    public class CVTimeZone
    {
        [XmlAttribute] public uint TimeZoneID { get; set; }
        [XmlAttribute] public string TimeZoneName { get; set; }
    }

    [System.SerializableAttribute()]
    public class Pattern
    {
        /// <summary>
        /// Every schedule field is an integer that defaults to 0, and freq_type defaults to
        /// one_time. A new Pattern therefore describes a one-time schedule with all other fields
        /// zero until set.
        /// </summary>
        [XmlAttribute] public uint calendarId { get; set; }
        [XmlAttribute] public FreqType freq_type { get; set; }
        [XmlAttribute] public uint freq_subday_interval { get; set; }
        [XmlAttribute] public uint freq_relative_interval { get; set; }
        [XmlAttribute] public uint freq_recurrence_factor { get; set; }
        [XmlAttribute] public uint active_start_date { get; set; }
        [XmlAttribute] public int active_start_time { get; set; }
        [XmlAttribute] public uint active_end_date { get; set; }
        [XmlAttribute] public int active_end_time { get; set; }
        [XmlAttribute] public uint active_end_occurence { get; set; }
        public CVTimeZone timeZone { get; set; }
    }

    /// <summary>
    /// The (long) cast is needed because an enum value does not convert implicitly to the
    /// attribute's long parameter. The tag here is 1, matching TagType.TMMSG_CreateTaskReq.
    /// </summary>
    [System.SerializableAttribute()]
    [ProtoClass((long)TagType.TMMSG_CreateTaskReq)]
    [XmlRoot("TMMsg_CreateTaskReq", Namespace = "", IsNullable = false)]
    public class CreateTaskReq : ProcessingInfoBase
    {
        public TaskInfo taskInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [ProtoClass((long)TagType.TMMSG_CreateTaskResp)]
    [XmlRoot("TMMsg_CreateTaskResp", Namespace = "", IsNullable = false)]
    public class CreateTaskResp : ProcessingInfoBase
    {
        /// <summary>
        /// XmlElement on a list writes each job id as its own jobIds element directly under the
        /// root, with no wrapping element. A null or empty list writes none.
        /// </summary>
        [XmlElement("jobIds")] public List<string> jobIds { get; set; }
    }

    [System.SerializableAttribute()]
    [ProtoClass((long)TagType.TMMSG_GenericResp)]
    [XmlRoot("TMMsg_GenericResp", Namespace = "", IsNullable = false)]
    public class GenericResp : ProcessingInfoBase
    {
        /// <summary>
        /// errorCode is written even when it is 0, its default; errorMessage is left out while
        /// null.
        /// </summary>
        [XmlAttribute] public int errorCode { get; set; }
        [XmlAttribute] public string errorMessage { get; set; }
    }
}
