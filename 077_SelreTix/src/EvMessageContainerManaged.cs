using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SelreTix
{
    /// <summary>
    /// This class is used to pass arguments to the alert
    /// </summary>
    public partial class EvMessageContainerManaged : IDisposable
    {

        #region Enumerations

        /// <summary>
        /// This enumeration represents the various actions that could be done on an alert.
        /// </summary>
        public enum EvAlertAction
        {
            AN_STARTED_ACTION = 3028,
            AN_MNT_PATH_ONLINE_ACTION = 3027,
            AN_MEDIA_PREDICT_ACTION = 3026,
            AN_ASR_BACKUP_ACTION = 3025,
            AN_NEW_CONTENT_ACTION = 3024,
            AN_ENABLE_REST_ACTION = 3021,
            AN_ENABLE_BKUP_ACTION = 3020,
            AN_START_FAIL_ACTION = 3010,
            AN_ABORT_ACTION = 3006,
            AN_SYS_RESUME_ACTION = 3005,
            AN_INTERRUPT_ACTION = 3004,
            AN_SUSPEND_ACTION = 3003,
            AN_RESUME_ACTION = 3002,
            AN_KILLED_ACTION = 3001,
            AN_MEDIA_OVERWRITTEN_ACTION = 2061,
            AN_OVERWRITE_OPTION_ACTION = 2060,
            AN_VTRK_ROLLED_BACK_ACTION = 2059,
            AN_VTRK_RETURNED_ACTION = 2058,
            AN_VTRK_AT_DESTINATION_ACTION = 2057,
            AN_VTRK_PICKED_UP_ACTION = 2056,
            AN_VTRK_MOVED_TO_VIRTUAL_ACTION = 2055,
            AN_VTRK_EXPORTED_ACTION = 2054,
            AN_VTRK_NEEDS_IMPORT_ACTION = 2053,
            AN_VTRK_PMM_FAILED_ACTION = 2052,
            AN_VTRK_PMM_SUCCEEDED_ACTION = 2051,
            AN_VTRK_PMM_CREATED_ACTION = 2050,
            AN_MEDIA_AT_MAILSLOT = 2042,
            AN_DRIVECLEAN_FAIL = 2041,
            AN_DRIVECLEAN_SUCCESS = 2040,
            AN_SCHEDEXPORT_KILLED_ACTION = 2033,
            AN_SCHEDEXPORT_FAILED_TO_START_ACTION = 2032,
            AN_SCHEDEXPORT_FAILED_ACTION = 2031,
            AN_SCHEDEXPORT_SUCCEEDED_ACTION = 2030,
            AN_INVENTORY_KILLED_ACTION = 2019,
            AN_INVENTORY_FAILED_TO_START_ACTION = 2018,
            AN_INVENTORY_FAILED_ACTION = 2017,
            AN_INVENTORY_SUCCEEDED_ACTION = 2016,
            AN_WRONG_MEDIA_ACTION = 2020,
            AN_CLEAN_REQD_ACTION = 2015,
            AN_MARKED_RDONLY_ACTION = 2014,
            AN_WRONGLIB_ACTION = 2013,
            AN_THRESHOLD_ACTION = 2012,
            AN_NO_MAGSPACE_ACTION = 2011,
            AN_LOW_MEDIA_ACTION = 2010,
            AN_TAPE_DUPLICATE_ACTION = 2009,
            AN_TAPE_EXPORTED_ACTION = 2008,
            AN_NO_SPARES_ACTION = 2007,
            AN_UNMOUNT_ERROR_ACTION = 2006,
            AN_MOUNT_ERROR_ACTION = 2005,
            AN_DRIVE_ONLINE_ACTION = 2003,
            AN_LIBRARY_ONLINE_ACTION = 2002,
            AN_MEDAGENT_ONLINE_ACTION = 2001,
            AN_DISK_SPACE_ACTION = 1013,
            AN_ER_NO_STORPOLICY = 1012,
            AN_CLEANCLIENT_ACTION = 1011,
            AN_HOLIDAY_SKIPPED_ACTION = 1010,
            AN_HOLIDAY_SCHEDULE_MOD_ACTION = 1009,
            AN_DB_DISK_SPACE_ACTION = 1008,
            AN_FAILED_TO_SCHEDULE_ACTION = 1007,
            AN_LATE_SCHEDULE_ACTION = 1006,
            AN_MISSED_SCHEDULE_ACTION = 1005,
            AN_ALERTS_UNAUTHORIZED = 1003,
            AN_ALERTS_MODIFIED = 1002,
            AN_ER_PRUNE = 1001,
            AN_INITIATED_ACTION = 13,
            AN_UNAUTHORIZED_ACTION = 12,
            AN_ADD_ACTION = 11,
            AN_DELETE_ACTION = 10,
            AN_MODIFY_ACTION = 9,
            AN_SECURITY_ACTION = 8,
            AN_PROPERTIES_ACTION = 7,
            AN_ENABLED_ACTION = 5,
            AN_FAILURE_ACTION = 4,
            AN_WARNING_ACTION = 3,
            AN_SUCCESS_ACTION = 2,
            AN_NO_ACTION = 1,
        }

        /// <summary>
        /// This is the enumeration for the Message Alert types. 
        /// </summary>
        public enum EvMessageAlertType
        {
            NT_ALERTTYPE_ERASE_DATA = 22,
            NT_ALERTTYPE_DEVICE_STATUS = 21,
            NT_ALERTTYPE_CLIENT_DIST = 20,
            NT_ALERTTYPE_FTP_DOWNLOAD = 19,
            NT_ALERTTYPE_VAULT_TRAK = 18,
            NT_ALERTTYPE_LIB_MAN = 17,
            NT_ALERTTYPE_LIBRARY = 16,
            NT_ALERTTYPE_STOR_POL = 15,
            NT_ALERTTYPE_SCHE = 14,
            NT_ALERTTYPE_MEDIA_AGENTS = 13,
            NT_ALERTTYPE_COMMCELL = 12,
            NT_ALERTTYPE_AGENTS = 11,
            NT_ALERTTYPE_CLIENTS = 10,
            NT_ALERTTYPE_MEDIA_ERASE = 9,
            NT_ALERTTYPE_SCH_EXPORT = 8,
            NT_ALERTTYPE_MEDIA_INVENT = 7,
            NT_ALERTTYPE_DATA_VERIFI = 6,
            NT_ALERTTYPE_EXP_RECOV = 5,
            NT_ALERTTYPE_DATA_RECOV = 4,
            NT_ALERTTYPE_DATA_PROT = 3,
            NT_ALERTTYPE_AUX_COPY = 2,
            NT_ALERTTYPE_DATA_AGING = 1,
            NT_ALERTTYPE_BACKUP_COPY = 61,
            NT_ALERTTYPE_DEDUPDBSYNC = 55,
            NT_ALERTTYPE_MEDIA_REFRESHING = 54,
            NT_ALERTTYPE_INFO_MANAGEMENT = 53,
            NT_ALERTTYPE_REPORT = 52,
            NT_ALERTTYPE_SRM = 51,
            NT_ALERTTYPE_SNAP_TO_TAPE = 50,
            NT_ALERTTYPE_SRM_ADVISORY = 49,
            NT_ALERTTYPE_SRM_NETWARE = 39,
            NT_ALERTTYPE_SRM_COST_ANALYSIS = 38,
            NT_ALERTTYPE_SRM_UNIXFS = 37,
            NT_ALERTTYPE_SRM_SHARE_POINT = 36,
            NT_ALERTTYPE_SRM_EXCHANGE = 35,
            NT_ALERTTYPE_SRM_NAS = 34,
            NT_ALERTTYPE_SRM_SQL = 33,
            NT_ALERTTYPE_SRM_ORACLE = 32,
            NT_ALERTTYPE_SRM_WINFS = 31,
            NT_ALERTTYPE_APP_SHAREPOINT = 30,
            NT_ALERTTYPE_OFFLINE_CONT_INDEX = 29,
            NT_ALERTTYPE_FLR_JOB = 28,
            NT_ALERTTYPE_DATA_CLASSIFI = 27,
            NT_ALERTTYPE_UPGR_UPDATES = 26,
            NT_ALERTTYPE_APP_FLR = 25,
            NT_ALERTTYPE_DOWNLOAD_AVAIL = 24,
            NT_ALERTTYPE_APP_EXCHANGE = 23
        }

        /// <summary>
        /// This is the enumeration for message types 
        /// </summary>
        public enum EvMessageType
        {
            OPERATIONWINDOWERROR = 600,
            ACTIVITYCONTROLERROR = 550,
            NORESOURCESERROR = 500,
            NETWORKERROR = 400,
            APPLICATIONERROR = 300,
            SOFTWAREERROR = 200,
            INDEXINGERROR = 150,
            HARDWAREERROR = 100,
            UNDEFINEDERROR = 0,
            MULTIPLEERRORS = -1
        }

        /// <summary>
        /// This enumeration represents the actual alert criterias to be supplied
        /// in the EvAlertManaged.sendAlert() api.
        /// </summary>
        public enum EvAlertCriteriaId
        {
            NT_SRM_CRITERIA_TRIGGER_REPORT = 200,
            NT_LOGIN_FAILED = 55,
            NT_JOB_STARTED = 54,
            NT_BACKUP_SIZE_ANOMALY_DECR = 53,
            NT_BACKUP_SIZE_ANOMALY_INCR = 52,
            NT_LIBR_MEDIA_RECALLED = 51,
            NT_SHAREPOINT_V3_UPGRADE = 50,
            NT_SHAREPOINT_VIRTUAL_SERVERS = 49,
            NT_FLR_FAILED_REPLICATION = 48,
            NT_CLASSIFICATION_FAILED = 47,
            NT_NO_DATA_PROTECTION = 46,
            NT_FLR_NO_TRANSFER_ACTIVITY = 45,
            NT_FLR_NO_PLAY_ACTIVITY = 44,
            NT_FLR_FREE_SPACE_LOG_FILE_VOL_LOW = 43,
            NT_FLR_LOG_FILE_HIGH = 42,
            NT_MEDIA_READY_IN_CAP = 41,
            NT_UPDATES_REQUIRED = 40,
            NT_RELEASE_UPGRADE_REQUIRED = 39,
            NT_UPDATES_AVAILABLE = 38,
            NT_DOWNLOAD_REQUIRED = 37,
            NT_UPDATE_REQUIRED = 36,
            NT_IC_DISK_SPACE_LOW = 35,
            NT_JR_DISK_SPACE_LOW = 34,
            NT_JOURNAL_MAILBOX = 33,
            NT_NW_FAILURE_ATTEMTS = 32,
            NT_MOUNTPATH_OFFLINE = 31,
            NT_MEDIAAGENT_OFFLINE = 30,
            NT_DRIVE_OFFLINE = 29,
            NT_USE_OVERWRITE_MEDIA = 28,
            NT_MAINT_OCCURED = 27,
            NT_MAINT_REQ = 26,
            NT_TAPE_MOUNT_ERR = 25,
            NT_TAPE_HANDLING_REQ = 24,
            NT_TAPE_HANDLING_ERR = 23,
            NT_INSUFF_STORAGE = 22,
            NT_SCHEDULER_CHANGES = 21,
            NT_LIBRARY_OFFLINE = 20,
            NT_FORCED_DECONF = 19,
            NT_DISK_SPACE_LOW = 18,
            NT_ALERT_MODIFIED = 17,
            NT_PROPERTIES_MODIFIED = 16,
            NT_ASR_BACKUP_OCCURED = 15,
            NT_JOB_ACTIVITY = 14,
            NT_MEDIA_RET_SOURCE = 13,
            NT_MEDIA_REACHED_DESTINATION = 12,
            NT_MEDIA_PICKED_UP = 11,
            NT_MEDIA_HANDLING_REQUIRED = 10,
            NT_MEDIA_NEEDS_IMPORT = 9,
            NT_ROLLED_BACK = 8,
            NT_INITIATED = 7,
            NT_MEDIA_REQUIRED = 6,
            NT_DELAYED = 5,
            NT_SKIPPED = 4,
            NT_FAILED = 3,
            NT_FAILURE_ATTEMTS = 2,
            NT_SUCCEEDED = 1
        };
        #endregion Enumerations

        /// <summary>
        /// This is the core pointer to the corressponding c++ EvMessageContainer object
        /// </summary>
        public unsafe EvMessageContainer* m_pEvMessageContainer;

        /// <summary>
        /// clears the entire class data and deletes the class
        /// </summary>
        unsafe void __alert()
        {
            if ( m_pEvMessageContainer != null )
            {
                DestroyWithDebugTrace__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer );
                delete ( m_pEvMessageContainer );
                m_pEvMessageContainer = null;
            };

        }

        /// <summary>
        /// Clears entire container
        /// </summary>
        public unsafe void Clear()
        {
            ClearContainer( m_pEvMessageContainer );
        }

        /// <summary>
        /// clears all the parameters added to the message. Old message still remains in the container
        /// </summary>
        public unsafe void ClearParameters()
        {
            ClearParametersFromMessage( ( ArgumentInfo* ) m_pEvMessageContainer );
        }

        /// <summary>
        /// Calls the native argument count routine; the result is not returned
        /// </summary>
        public unsafe void NoOfArgs()
        {
            NoOfArgs__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer );
        }

        /// <summary>
        /// Pushes a managed string onto the message as a native wide string.
        /// </summary>
        public unsafe EvMessageContainerManaged PushString( String _s )
        {
            var _nativeString = System.Runtime.InteropServices.Marshal.StringToHGlobalUni( _s );
            var _nativeStringCharPtr = ( char* ) _nativeString.ToPointer();
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, _nativeStringCharPtr );
            var _ptrCast = new IntPtr( _nativeStringCharPtr );
            System.Runtime.InteropServices.Marshal.FreeHGlobal( _ptrCast );
            return this;
        }

        /// <summary>
        /// Pushes a native wide string onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushChars(char* s)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, s );
            return this;
        }

        /// <summary>
        /// Pushes a native narrow string onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushSBytes(SByte* s)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, s );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushULong(ulong ull)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, ull );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushLong(long ll)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, ll );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushUInt(uint ul)
        {
            push__EvMessageContainer__lg( ( ArgumentInfo* ) m_pEvMessageContainer, ul );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushInt(int l)
        {
            push__EvMessageContainer__l( ( ArgumentInfo* ) m_pEvMessageContainer, l );
            return this;
        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged AppendUInt(uint ui)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, ui );
            return this;
        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged AppendInt(int i)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, i );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushUShort(ushort us)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, us );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushShort(short s)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, s );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushByte(byte uc)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, uc );
            return this;

        }

        /// <summary>
        /// Pushes an argument onto the message.
        /// </summary>
        public unsafe EvMessageContainerManaged PushSByte(SByte c)
        {
            push__EvMessageContainer( ( ArgumentInfo* ) m_pEvMessageContainer, c );
            return this;

        }



        #region Interface Members

        /// <summary>
        /// Destructor clears the entire class data and deletes the class
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs( UnmanagedType.U1 )] bool manual)
        {
            if ( manual )
            {
                __alert();
            }
            else
            {
                __alert();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        ~EvMessageContainerManaged()
        {
            Dispose( false );
        }

        #endregion Interface Members
    }
}
