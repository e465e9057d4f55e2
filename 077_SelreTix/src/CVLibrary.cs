/*
 * Wraps a native event object for managed callers: the instance holds one unmanaged EvEvent
 * pointer, m_pEvEvent, and passes it as the first argument to the native EvEvent_ and EvDebug_
 * functions from all its methods except setFocus and terminate. String arguments are copied into
 * unmanaged ANSI buffers, handed to the native call, and freed once that call returns. Most
 * wrappers catch any exception from the native call and rethrow it as an ApplicationException that
 * carries only the message text. The push overloads do not catch; they return the same instance so
 * values can be chained in one expression. Disposal runs DestroyMethod, which destroys and deletes
 * the native object once and clears the pointer. The three advisory classes follow the same
 * Dispose pattern around their own public native pointers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics;

// C# callable wrapper for the CVGui calss EvEvent

namespace SelreTix
{
    #region EvEvent

    public unsafe partial class EvEventManaged : IDisposable
    {
        //This is the pointer frm which we can access to function from unmanaged dll
        private unsafe EvEvent* m_pEvEvent;

        /// <summary>
        /// Int-backed message identifiers; because the underlying type is int, a member can be cast
        /// to Int32 and passed to the id overloads of info, minor, major or critical. Each member
        /// is defined by its explicit value, not its position, so reordering lines changes nothing
        /// while editing a number changes the identifier.
        /// </summary>
        public enum CV_MSGS : int
        {
            MSG_GUIMSG_TFA_EMAIL_SIGNATURE = 587204657,
            MSG_GUIMSG_TFA_EMAIL_OTP = 587204656,
            MSG_GUIMSG_TFA_EMAIL_SECRET_KEY = 587204655,
            MSG_GUIMSG_TFA_EMAIL_LOGIN = 587204654,
            MSG_GUIMSG_TFA_EMAIL_SECRET_TEXT = 587204653,
            MSG_GUIMSG_TFA_EMAIL_MAIN_TEXT = 587204652,
            MSG_GUIMSG_TFA_EMAIL_SUBJECT = 587204651,
            MSG_GUIMSG_TASK_CANNOT_RESUBMIT_JOB_FOR_OTHER = 587204610,
            MSG_GUIMSG_CAPABILITY_SCHEDULE_ADMIN_NAME = 587203529,
            MSG_TASK_NO_SPECIFIC_FS_AGENT_ASSOCIATION = 587204534,
            MSG_GUIMSG_SECURITY_OBJECT_CLIENT_TYPE = 587203567,
            MSG_GUIMSG_CAPABILITY_SCHEDULE_APPLICATION_NAME = 587203531,
            MSG_GUIMSG_SECURITY_USER_CAPABILITY = 587203022,
            MSG_GUIAUDIT_PARAMS_SUBCLIENT_NAME = 1426063571,
            MSG_GUIAUDIT_PARAMS_BACKUP_SET = 1426063568,
            MSG_GUIAUDIT_PARAMS_INSTANCE_NAME = 1426063567,
            MSG_GUIAUDIT_PARAMS_APPLICATION_TYPE = 1426063566,
            MSG_GUIAUDIT_PARAMS_CLIENT_NAME = 1426063562,
            MSG_GUIAUDIT_PARAMS_CLIENT_GROUP_NAME = 1426063582,
            MSG_GUIAUDIT_PARAMS_USER_GROUP = 1426063574,
            MSG_TM_ASSOCCLIENTGROUP = 587204463,
            MSG_TM_ASSOCSTORAGEPOLICYCOPY = 587204437,
            MSG_TM_ASSOCSTORAGEPOLICY = 587204436,
            MSG_TM_ASSOCSUBCLIENT = 587204435,
            MSG_TM_ASSOCBKPSET = 587204434,
            MSG_TM_ASSOCINSTANCE = 587204433,
            MSG_TM_ASSOCAPPTYPE = 587204432,
            MSG_TM_ASSOCCLIENT = 587204431,
            MSG_CREATE_DEDUP_TASK_FAILED = 587204279,
            MSG_DELETE_AGENTLESS_POLICY_JOB_RUNNING = 587204236,
            MSG_MODIFY_AGENTLESS_POLICY_JOB_RUNNING = 587204235,
            MSG_CREATE_TASK_MISSING_SRM_TEMPLATE_ENTITY = 587204234,
            MSG_CREATE_TASK_MISSING_SRM_REPORTSET_ENTITY = 587204233,
            MSG_CREATE_TASK_MISSING_MEDIA_AGENT_ENTITY = 587204232,
            MSG_CREATE_TASK_MISSING_TRACKING_POLICY_ENTITY = 587204231,
            MSG_CREATE_TASK_MISSING_SUBCLIENT_ENTITY = 587204230,
            MSG_CREATE_TASK_MISSING_INSTANCE_ENTITY = 587204229,
            MSG_CREATE_TASK_MISSING_STORAGE_POLICY_ENTITY = 587204228,
            MSG_CREATE_TASK_MISSING_COPY_ENTITY = 587204227,
            MSG_CREATE_TASK_MISSING_CLIENT_ENTITY = 587204226,
            MSG_CREATE_TASK_MISSING_CLIENT_GROUP_ENTITY = 587204225,
            MSG_CREATE_TASK_MISSING_BACKUPSET_ENTITY = 587204224,
            MSG_CREATE_TASK_MISSING_APPLICATION_ENTITY = 587204223,
            MSG_CREATE_TASK_MISSING_AGENTLESS_ENTITY = 587204222,
            MSG_TASK_EVMGRS_SCHED_CANT_DECOUPLE_GENERIC_POLICY = 587203235,
            MSG_TASK_EVMGRS_SCHED_CANT_DECOUPLE = 587202864,
            MSG_TASK_OPERATIONUNKNOWN = 587202574,
            MSG_CREATE_REPORT_DUPLICATE = 587204054,
            MSG_TASK_HOL_CHECK_FAIL = 587204053,
            MSG_TASK_INVALID_FREQ_TYPE = 587204052,
            MSG_TASK_PAT_MAX_OCCUR = 587204051,
            MSG_TASK_RUN_FAILED_NO_ASSOC = 587204050,
            MSG_TASK_RUN_FAILED_NO_TASK = 587204049,
            MSG_MODIFY_TASK_FAILED = 587204048,
            MSG_TASK_FAIL_NO_STASK = 587204047,
            MSG_TASK_SAS_INVALID_PATH_FOLDER = 587204046,
            MSG_TASK_SECURITY_INVALID_POLICY_TYPE = 587204045,
            MSG_TASK_SECURITY_INVALID_STASK_TYPE = 587204044,
            MSG_TASK_SECURITY_INVALID_TASK_TYPE = 587204043,
            MSG_TASK_LICENSE_CHECK_FAILED = 587204042,
            MSG_TASK_SECURITY_CHECK_FAILED = 587204041,
            MSG_TASK_CALENDER_EXCEPTION = 587204040,
            MSG_TASK_PREV_FAILED = 587204039,
            MSG_TASK_SAS_INVALID_PATH = 587204034,
            MSG_TASK_SAS_FILE_EXISTS = 587204033,
            MSG_TASK_SAS_FAILED = 587204032,
            MSG_TASK_EXPIRED_PATTERN = 587204031,
            MSG_TASK_INVALID_PATTERN = 587204030,
            MSG_TASK_NO_PATTERN = 587204029,
            MSG_TASK_RESCHEDULE_ERROR = 587204028,
            MSG_TASK_INVALID_TIMEZONE = 587204027,
            MSG_TASK_DELETED = 587204026,
            MSG_TASK_DISABLED = 587204025,
            MSG_TASK_INVALID = 587204024,
            MSG_TASK_FAILED_JOB_DETAIL = 587203998,
            MSG_CREATE_SUBTASK_DUPLICATE = 587204002,
            MSG_CREATE_TASK_FAILED = 587204001,
            MSG_CREATE_TASK_DUPLICATE = 587204000,
            MSG_CREATE_TASK_INFO_MISSING = 587203999,
            MSG_TASK_DECOUPLE_FAILED = 587203997,
            MSG_TASK_DISABLE_FAILED = 587203996,
            MSG_TASK_ENABLE_FAILED = 587203995,
            MSG_TASK_DELETE_FAILED = 587203994,
            MSG_TASK_RUN_FAILED = 587203993,
            MSG_TASK_CLONE_FAILED = 587203992,
            MSG_TASK_PERFORM_OPERATION_FAILED = 587203991,
            MSG_TM_SCHENAME = 587203988,
            MSG_TM_SCHED = 587203987,
            MSG_SCHED_DATA_IMMEDIATE = 587203435,
            MSG_TM_SPOLCOPY = 587203986,
            MSG_TM_SPOLICY = 587203985,
            MSG_TM_SUBCLIENT = 587203984,
            MSG_TM_BKPSET = 587203983,
            MSG_TM_INSTANCE = 587203982,
            MSG_TM_APPTYPE = 587203981,
            MSG_TM_CLIENT = 587203980,
            MSG_TM_ASSOCIATIONS = 587203979,
            MSG_TM_AT = 587203978,
            MSG_TM_STARTING = 587203977,
            MSG_TM_UNTIL = 587203976,
            MSG_TM_YEARLY_REL = 587203975,
            MSG_TM_YEARLY = 587203974,
            MSG_TM_MONTHLY_REL = 587203973,
            MSG_TM_MONTHLY = 587203972,
            MSG_TM_WEEKLY = 587203971,
            MSG_TM_DAILY = 587203970,
            MSG_TM_ONETIME = 587203969,
            MSG_SCHED_LAST = 587203968,
            MSG_SCHED_FOURTH = 587203967,
            MSG_SCHED_THIRD = 587203966,
            MSG_SCHED_SECOND = 587203965,
            MSG_SCHED_FIRST = 587203964,
            MSG_SCHED_DATA_WEEKEND = 587203434,
            MSG_SCHED_DATA_DAY = 587203433,
            MSG_SCHED_DATA_WEEKDAY = 587203432,
            MSG_SCHED_DATA_SATURDAY = 587203431,
            MSG_SCHED_DATA_FRIDAY = 587203430,
            MSG_SCHED_DATA_THURSDAY = 587203429,
            MSG_SCHED_DATA_WEDNESDAY = 587203428,
            MSG_SCHED_DATA_TUESDAY = 587203427,
            MSG_SCHED_DATA_MONDAY = 587203426,
            MSG_SCHED_DATA_SUNDAY = 587203425,
            MSG_SCHED_DATA_DECEMBER = 587203424,
            MSG_SCHED_DATA_NOVEMBER = 587203423,
            MSG_SCHED_DATA_OCTOBER = 587203422,
            MSG_SCHED_DATA_SEPTEMBER = 587203421,
            MSG_SCHED_DATA_AUGUST = 587203420,
            MSG_SCHED_DATA_JULY = 587203419,
            MSG_SCHED_DATA_JUNE = 587203418,
            MSG_SCHED_DATA_MAY = 587203417,
            MSG_SCHED_DATA_APRIL = 587203416,
            MSG_SCHED_DATA_MARCH = 587203415,
            MSG_SCHED_DATA_FEBRUARY = 587203414,
            MSG_SCHED_DATA_JANUARY = 587203413,
            MSG_SCHED_SNAPTOTAPE = 587203963,
            MSG_SCHED_INFOMGMT = 587203962,
            MSG_SCHED_CATALOG_MEDIA = 587203961,
            MSG_SCHED_EXT_DATA_PROCESSOR = 587203960,
            MSG_SCHED_MEDIA_REFRESH = 587203959,
            MSG_SCHED_PREPARATION = 587203958,
            MSG_SCHED_FDC = 587203957,
            MSG_SCHED_MAGLIBVOLRECON = 587203956,
            MSG_SCHED_CCM_MERGE = 587203955,
            MSG_SCHED_CCM_CAPT = 587203954,
            MSG_SCHED_MAGLIB_MAINT = 587203953,
            MSG_SCHED_OFFLINECI = 587203952,
            MSG_SCHED_SRM_REPORT = 587203951,
            MSG_SCHED_INSTALLUPD = 587203950,
            MSG_SCHED_DOWNLOADUPD = 587203949,
            MSG_SCHED_DRIVE_CLEANING = 587203948,
            MSG_SCHED_DRIVE_VALIDATION = 587203947,
            MSG_SCHED_MEDIAPREDICTION = 587203946,
            MSG_SCHED_TAPE_ERASE = 587203945,
            MSG_SCHED_EXPORT = 587203944,
            MSG_SCHED_MEDIA_INV = 587203943,
            MSG_SCHED_VT = 587203942,
            MSG_SCHED_REPORT = 587203941,
            MSG_SCHED_VERIFYDATA = 587203940,
            MSG_SCHED_AUXCOPY = 587203939,
            MSG_SCHED_DR_BACKUP = 587203938,
            MSG_SCHED_DATAAGINGFORECAST = 587203937,
            MSG_SCHED_ERASEDATA = 587203936,
            MSG_SCHED_DATAAGING = 587203935,
            MSG_SCHED_DATA_RECOVERY = 587203934,
            MSG_SCHED_SRM_DISCOVERY = 587203825,
            MSG_SCHED_SRM_ANALYSIS = 587203824,
            MSG_SCHED_EB_STARTNEWMEDIA = 587203453,
            MSG_SCHED_ALL_COPIES = 587203933,
            MSG_SCHED_ER_TO_LOCATION = 587203932,
            MSG_SCHED_EB_DIFFERENTIAL = 587203448,
            MSG_SCHED_EB_FULL = 587203447,
            MSG_SCHED_TT_ADMIN = 587203446,
            MSG_SCHED_TT_RESTORE = 587203445,
            MSG_SCHED_TT_BACKUP = 587203444,
            MSG_SCHED_EB_TEMPLATE = 587203470,
            MSG_SCHED_STARTING = 587203412,
            MSG_SCHED_FOR_OCCUR = 587203411,
            MSG_SCHED_UNTIL = 587203410,
            MSG_SCHED_AT = 587203408,
            MSG_SCHED_EVERY_MONTH = 587203404,
            MSG_SCHED_EVERY_YRS = 587203407,
            MSG_SCHED_ON = 587203406,
            MSG_SCHED_ON_DAY = 587203405,
            MSG_SCHED_EVERY_MONTHS = 587203403,
            MSG_SCHED_EVERY_DAYS = 587203402,
            MSG_SCHED_EVERY_WEEKS = 587203401,
            MSG_SCHED_EVERY_DAY = 587203400,
            MSG_SCHED_ONE_TIME = 587203399,
        }


        /// <summary>
        /// Int-backed message identifiers, separate from CV_MSGS; as there, each explicit value
        /// fixes the member and declaration order has no effect.
        /// </summary>
        public enum VS_MSGS : int
        {
            SC_UNKNOWNEXCEPTION = 67109012,
            VSA_RECONFIG_VM_FAILED = 1526726766,
            VSA_DELETE_SNAP_VM_FAILED = 1526726765,
            VSA_REVERT_SNAP_VM_FAILED = 1526726764,
            VSA_SNAPSHOT_VM_FAILED = 1526726763,
            VSA_NO_SNAPSHOT_FOUND = 1526726762,
            VSA_CUSTOMIZE_VM_FAILED = 1526726761,
            VSA_SUSPEND_VM_FAILED = 1526726760,
            VSA_DELETE_VM_FAILED = 1526726759,
            VSA_CLONE_VM_FAILED = 1526726758,
            VSA_POWER_OFF_VM_FAILED = 1526726757,
            VSA_POWER_ON_VM_FAILED = 1526726756,
            VSA_PLUGIN_OPERATION_ERROR = 1526726755,
            VSA_PLUGIN_INVALID_OPERATION = 1526726754,
            VSA_PLUGIN_UNREGISTER_ERROR = 1526726753,
            VSA_PLUGIN_NOT_EXISTS = 1526726752,
            VSA_PLUGIN_REGISTER_ERROR = 1526726751,
            VSA_PLUGIN_ALREADY_EXISTS = 1526726750,
        }
        /// <summary>
        /// Takes no m_pEvEvent, so the native focus call does not use this instance's pointer; the
        /// product type and overwrite flag are forwarded unchanged.
        /// </summary>
        public void setFocus(string vmManaged, PELVEVEL_PRODUCT_TYPE productType, bool bOverWrite)
        {
            unsafe
            {
                sbyte* vm;
                Exception ex = null;

                // Copies the managed string into a newly allocated, null-terminated ANSI buffer in
                // unmanaged memory; a null string yields IntPtr.Zero. Characters with no ANSI form
                // are converted by the system code page.
                IntPtr vm2 = Marshal.StringToHGlobalAnsi(vmManaged);
                vm = (sbyte*)vm2.ToPointer();

                try
                {
                    //call unmanaged function
                    EvEvent_setFocus(vm, productType, bOverWrite);

                }
                catch (Exception e)
                {
                    ex = e;
                    // Callers receive an ApplicationException holding only the native call's
                    // message; the original exception type and stack trace are not passed along.
                    throw new System.ApplicationException(ex.Message);
                }

                //free pointer
                IntPtr fv_ptr = new IntPtr(vm);
                // Releases the buffer from StringToHGlobalAnsi once the native call has returned,
                // so the native side must not keep the pointer after the call.
                Marshal.FreeHGlobal(fv_ptr);
            }
        }

        //debug methods
        public void Debug(string functionManaged, string messageManaged)
        {
            // Sends a function name and a message to the native debug log through this instance's
            // pointer; both strings become separate unmanaged ANSI buffers.
            unsafe
            {
                sbyte* function, message;
                Exception ex = null;

                // The function name gets its own allocation; it is freed after the call, along
                // with the message buffer.
                IntPtr myFunction = Marshal.StringToHGlobalAnsi(functionManaged);
                function = (sbyte*)myFunction.ToPointer();

                // The message buffer is allocated after the function-name buffer, and both live
                // until the native call returns.
                IntPtr myMessage = Marshal.StringToHGlobalAnsi(messageManaged);
                message = (sbyte*)myMessage.ToPointer();

                try
                {
                    //call unmanaged function
                    EvDebug_Debug(m_pEvEvent, function, message);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);
                }

                //free pointer
                IntPtr fun_ptr = new IntPtr(function);
                // The two buffers are freed one after the other, in the order they were allocated;
                // neither pointer is used again after these lines.
                Marshal.FreeHGlobal(fun_ptr);

                IntPtr mes_ptr = new IntPtr(message);
                Marshal.FreeHGlobal(mes_ptr);
            }
        }
        /// <summary>
        /// Same flow as Debug, but the EvDebug_Debug overload chosen here also receives the integer
        /// level between the function name and the message.
        /// </summary>
        public void DebugLvl(string functionManaged, int DebugLvl, string messageManaged)
        {
            unsafe
            {
                sbyte* function, message;
                Exception ex = null;

                IntPtr myFunction = Marshal.StringToHGlobalAnsi(functionManaged);
                function = (sbyte*)myFunction.ToPointer();

                IntPtr myMessage = Marshal.StringToHGlobalAnsi(messageManaged);
                message = (sbyte*)myMessage.ToPointer();

                try
                {
                    //call unmanaged function
                    EvDebug_Debug(m_pEvEvent, function, DebugLvl, message);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);
                }

                //free pointer
                IntPtr fun_ptr = new IntPtr(function);
                Marshal.FreeHGlobal(fun_ptr);

                IntPtr mes_ptr = new IntPtr(message);
                Marshal.FreeHGlobal(mes_ptr);
            }
        }
        /// <summary>
        /// Same marshalling as Debug, but the text goes to the native error entry point,
        /// EvDebug_Error, instead of the debug one.
        /// </summary>
        public void Error(string functionManaged, string messageManaged)
        {
            unsafe
            {
                sbyte* function, message;
                Exception ex = null;

                IntPtr myFunction = Marshal.StringToHGlobalAnsi(functionManaged);
                function = (sbyte*)myFunction.ToPointer();

                IntPtr myMessage = Marshal.StringToHGlobalAnsi(messageManaged);
                message = (sbyte*)myMessage.ToPointer();

                try
                {
                    //call unmanaged function
                    EvDebug_Error(m_pEvEvent, function, message);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);
                }

                //free pointer
                IntPtr fun_ptr = new IntPtr(function);
                Marshal.FreeHGlobal(fun_ptr);

                IntPtr mes_ptr = new IntPtr(message);
                Marshal.FreeHGlobal(mes_ptr);
            }
        }
        /// <summary>
        /// Passes the application type, the application name as an ANSI buffer, and the job ID to
        /// the native initializer, and returns its boolean result. The name buffer is freed before
        /// returning, so the native side cannot rely on that pointer afterwards.
        /// </summary>
        public bool initialize(Int32 applicationType, string inApplicationName, Int64 inJobID)
        {
            unsafe
            {

                sbyte* instanceName;
                Exception ex = null;

                IntPtr myName = Marshal.StringToHGlobalAnsi(inApplicationName);
                instanceName = (sbyte*)myName.ToPointer();

                bool ret;

                try
                {
                    //call unmanaged function
                    ret = EvEvent_initialize(m_pEvEvent, applicationType, instanceName, inJobID);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);
                }

                //free pointer
                IntPtr fv_ptr = new IntPtr(instanceName);
                Marshal.FreeHGlobal(fv_ptr);

                // ret is always assigned on this path, because any exception from the native call
                // leaves through the rethrow in the catch block.
                return ret;
            }

        }
        /// <summary>
        /// Maps a platform type to an event client type by asking the native object; no managed
        /// translation is done, and exceptions are rethrown as ApplicationException.
        /// </summary>
        public Int32 getEventClientType(uint platformType)
        {
            unsafe
            {
                Exception ex = null;
                Int32 ret;

                try
                {
                    ret = EvEvent_getEventClientType(m_pEvEvent, platformType);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);

                }
                return ret;
            }
        }

        /// <summary>
        /// Forwards a raw char pointer unchanged; the caller owns that memory and must keep it
        /// valid for the duration of the call. Returns this so pushes can be chained.
        /// </summary>
        public EvEventManaged push(char* s)
        {
            unsafe
            {
                EvEvent_push(m_pEvEvent, s);
            }
            return this;

        }
        /// <summary>
        /// Same as the char* overload but for a byte-sized string pointer; the caller keeps
        /// ownership of the memory.
        /// </summary>
        public EvEventManaged push(sbyte* s)
        {
            unsafe
            {
                EvEvent_push(m_pEvEvent, s);
            }
            return this;

        }
        /// <summary>
        /// Converts the managed string to a temporary ANSI buffer, pushes it, then frees the
        /// buffer, so the native push must copy the text if it needs it later. For example,
        /// push("abc").push(5) pushes the text and then the number through one object.
        /// </summary>
        public EvEventManaged push(string _s)
        {
            unsafe
            {
                sbyte* s;

                IntPtr myName = Marshal.StringToHGlobalAnsi(_s);
                s = (sbyte*)myName.ToPointer();

                EvEvent_push(m_pEvEvent, s);

                //free pointer
                IntPtr p = new IntPtr(s);
                // The buffer is freed right after the push returns; a null string yields
                // IntPtr.Zero here, which is passed to the native push as is.
                Marshal.FreeHGlobal(p);
            }
            return this;
        }

        // This should return a ref to the EvEvent instance since they push the next value on
        // This mimics the way cpp does it
        public EvEventManaged push(UInt64 ull)
        {
            // Unlike most methods in this class, the push overloads have no try/catch, so any
            // exception from the native call reaches the caller in its original type.
            unsafe
            {
                EvEvent_push(m_pEvEvent, ull);
            }
            return this;
        }

        public EvEventManaged push(Int64 ll)
        {
            unsafe
            {
                EvEvent_push(m_pEvEvent, ll);
            }
            return this;
        }

        /// <summary>
        /// Routes a 32-bit unsigned value to EvEvent_pushul, a different native entry point than
        /// the EvEvent_push overload used by PushUIntValue for the same type.
        /// </summary>
        public EvEventManaged push(UInt32 ul)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_pushul(m_pEvEvent, ul);
            }
            return this;
        }

        /// <summary>
        /// Routes a 32-bit signed value to EvEvent_pushl; PushIntValue sends the same type through
        /// the EvEvent_push overload instead.
        /// </summary>
        public EvEventManaged push(Int32 l)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_pushl(m_pEvEvent, l);
            }
            return this;
        }

        /// <summary>
        /// Takes the same UInt32 as push(UInt32) but calls the EvEvent_push overload rather than
        /// EvEvent_pushul, so the two methods can reach different native handling for one value.
        /// </summary>
        public EvEventManaged PushUIntValue(UInt32 ui)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_push(m_pEvEvent, ui);
            }
            return this;
        }

        /// <summary>
        /// Takes the same Int32 as push(Int32) but calls the EvEvent_push overload rather than
        /// EvEvent_pushl.
        /// </summary>
        public EvEventManaged PushIntValue(Int32 i)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_push(m_pEvEvent, i);
            }
            return this;
        }

        /// <summary>
        /// 16-bit unsigned values are passed straight through to the matching native overload; no
        /// widening is done in managed code.
        /// </summary>
        public EvEventManaged push(UInt16 us)
        {
            unsafe
            {
                EvEvent_push(m_pEvEvent, us);
            }
            return this;
        }

        /// <summary>
        /// 16-bit signed values are passed as they are; a value such as -1 reaches the native side
        /// as a 16-bit signed value.
        /// </summary>
        public EvEventManaged push(Int16 s)
        {
            unsafe
            {
                EvEvent_push(m_pEvEvent, s);
            }

            return this;
        }

        /// <summary>
        /// A byte, 0 to 255, goes through the unsigned char overload, distinct from the sbyte
        /// overload below.
        /// </summary>
        public EvEventManaged push(byte uc)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_push(m_pEvEvent, uc);
            }
            return this;
        }

        /// <summary>
        /// An sbyte, -128 to 127, goes through the signed char overload; this is a single value,
        /// not a string pointer as in push(sbyte*).
        /// </summary>
        public EvEventManaged push(sbyte c)
        {
            unsafe
            {
                //call unmanaged function
                EvEvent_push(m_pEvEvent, c);
            }
            return this;
        }
        /// <summary>
        /// Asks the native object to drop the arguments collected for the calling thread and
        /// returns its boolean result. Exceptions are rethrown as ApplicationException.
        /// </summary>
        public bool deleteCurrentThreadArguments()
        {
            unsafe
            {
                Exception ex = null; ;
                bool ret;
                try
                {
                    ret = EvEvent_deleteCurrentThreadArguments(m_pEvEvent);

                }
                catch (Exception e)
                {
                    ex = e;
                    throw new System.ApplicationException(ex.Message);
                }
                return ret;
            }
        }

        //Message Related P10 
        public void info(EvMessageContainerManaged inEvCont, Int64 jobID, Int32 ET_Flags)
        {
            // Reports at info level a message held in a managed container by passing that
            // container's native pointer, together with the job ID and flags.
            unsafe
            {

                Exception ex = null;
                try
                {
                    // If inEvCont is null, reading m_pEvMessageContainer throws a
                    // NullReferenceException inside the try, which reaches the caller as an
                    // ApplicationException.
                    EvEvent_info(m_pEvEvent, inEvCont.m_pEvMessageContainer, jobID, ET_Flags);

                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        //Message based on Message ID
        public void info(Int32 id, Int64 jobID, Int32 ET_Flags)
        {
            // Reports at info level by numeric message ID instead of a container; a CV_MSGS or
            // VS_MSGS member cast to Int32 fits this parameter.
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_info(m_pEvEvent, id, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }


        /// <summary>
        /// Minor-severity counterpart of the container form of info; the container's native
        /// pointer, job ID and flags are forwarded unchanged.
        /// </summary>
        public void minor(EvMessageContainerManaged inEvCont, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_minor(m_pEvEvent, inEvCont.m_pEvMessageContainer, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Minor-severity report by message ID, with the same job ID and flag handling as the info
        /// overload.
        /// </summary>
        public void minor(Int32 id, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_minor(m_pEvEvent, id, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Major-severity report from a message container; a null container fails on the field read
        /// and surfaces as ApplicationException.
        /// </summary>
        public void major(EvMessageContainerManaged inEvCont, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_major(m_pEvEvent, inEvCont.m_pEvMessageContainer, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Major-severity report by message ID, forwarded to the native object with the job ID and
        /// flags.
        /// </summary>
        public void major(Int32 id, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_major(m_pEvEvent, id, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Critical-severity report from a message container, built the same way as info, minor and
        /// major.
        /// </summary>
        public void critical(EvMessageContainerManaged inEvCont, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_critical(m_pEvEvent, inEvCont.m_pEvMessageContainer, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Critical-severity report by message ID; like the other severity methods, it returns
        /// nothing and signals failure only by exception.
        /// </summary>
        public void critical(Int32 id, Int64 jobID, Int32 ET_Flags)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_critical(m_pEvEvent, id, jobID, ET_Flags);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Stores a media ID on the native object; no range check is made in managed code, so any
        /// Int32 value, negative ones included, is passed through.
        /// </summary>
        public void setMediaId(Int32 mediaId)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_setMediaId(m_pEvEvent, mediaId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Stores a drive ID on the native object, passed through with no managed validation.
        /// </summary>
        public void setDriveId(Int32 driveId)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_setDriveId(m_pEvEvent, driveId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Stores a library ID on the native object, passed through with no managed validation.
        /// </summary>
        public void setLibraryId(Int32 libraryId)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_setLibraryId(m_pEvEvent, libraryId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Stores the MA client ID on the native object; exceptions are rethrown as
        /// ApplicationException like the other setters.
        /// </summary>
        public void setMAClientId(Int32 maClientId)
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_setMAClientId(m_pEvEvent, maClientId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the native object's ready flag; setReady below is the matching setter.
        /// </summary>
        public bool getReady()
        {
            unsafe
            {

                Exception ex = null;
                bool ret;
                try
                {
                    ret = EvEvent_getReady(m_pEvEvent);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }

                return ret;
            }
        }


        /// <summary>
        /// Sets the job ID held by the native object; getJobId reads it back from the same object.
        /// </summary>
        public void setJobId(Int64 jobId)
        {
            unsafe
            {
                Exception ex = null;
                try
                {
                    EvEvent_setJobId(m_pEvEvent, jobId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the job ID from the native object rather than from any managed copy, so it
        /// reflects setJobId and any change made on the native side.
        /// </summary>
        public Int64 getJobId()
        {
            unsafe
            {
                Exception ex = null;
                Int64 ret;
                try
                {
                    ret = EvEvent_getJobId(m_pEvEvent);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }

                return ret;
            }
        }


        /// <summary>
        /// Sets the native ready state; it takes no argument, so only the native side decides what
        /// the ready state holds.
        /// </summary>
        public void setReady()
        {
            unsafe
            {

                Exception ex = null;
                try
                {
                    EvEvent_setReady(m_pEvEvent);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Calls the native terminate function without m_pEvEvent, so it does not act through this
        /// instance's pointer and can run after that pointer has been cleared by disposal.
        /// </summary>
        public void terminate()
        {
            {

                Exception ex = null;
                try
                {
                    EvEvent_terminate();
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// Asks the native object to set up its connection; the initial flag is forwarded as is and
        /// the native boolean result is returned.
        /// </summary>
        public bool setupConnection(bool initial)
        {
            unsafe
            {
                Exception ex = null;
                bool ret;
                try
                {
                    ret = EvEvent_setupConnection(m_pEvEvent, initial);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
                return ret;
            }
        }

        /// <summary>
        /// Closes the native connection through this instance's pointer; it does not dispose the
        /// wrapper or clear m_pEvEvent.
        /// </summary>
        public void disconnect()
        {
            unsafe
            {
                Exception ex = null;

                try
                {
                    EvEvent_disconnect(m_pEvEvent);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks the native object to close its handles; the pointer stays set, so DestroyMethod
        /// still runs the full release later.
        /// </summary>
        public void closeHandles()
        {
            unsafe
            {
                Exception ex = null;

                try
                {
                    EvEvent_closeHandles(m_pEvEvent);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }

        }
        /// <summary>
        /// Passes a 32-bit locale ID to the native object.
        /// </summary>
        public void setLocaleId(UInt32 localeId)
        {
            unsafe
            {
                Exception ex = null;

                try
                {
                    EvEvent_setLocaleId(m_pEvEvent, localeId);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        /// <summary>
        /// The Int64 overload sends its value to a different native setLocaleId overload; with an
        /// integer argument, C# picks this overload or the UInt32 one from the argument's static
        /// type.
        /// </summary>
        public void setLocaleId(Int64 sequenceNumber)
        {
            unsafe
            {
                Exception ex = null;

                try
                {
                    EvEvent_setLocaleId(m_pEvEvent, sequenceNumber);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// The caller provides a pointer to a UInt32 that the native call may write through; the
        /// boolean result comes from the native side and is returned unchanged.
        /// </summary>
        public bool getLocaleId(UInt32* localeId)
        {
            unsafe
            {
                Exception ex = null;

                bool ret;
                try
                {
                    ret = EvEvent_getLocaleId(m_pEvEvent,localeId);
                 }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }

                return ret;
            }
        }
        /// <summary>
        /// Passes a server sequence number to the native object and returns its boolean answer on
        /// whether that operation is cancelled; nothing is cached on the managed side.
        /// </summary>
        public bool isOperationCancelled(Int64 serverSequenceNumber)
        {
            unsafe
            {
                Exception ex = null;

                bool ret;
                try
                {
                    ret = EvEvent_isOperationCancelled(m_pEvEvent, serverSequenceNumber);
                }
                catch (Exception e)
                {
                    ex = e;
                    throw new ApplicationException(ex.Message);
                }
                return ret;
            }

        }

        //implementation for IDisable interface
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches call DestroyMethod, so explicit disposal and finalizer-driven disposal
            // release the native object the same way.
            unsafe
            {
                if (disposing)
                {
                    // Free the unmanaged resources.
                    DestroyMethod();
                }
                else
                {
                    DestroyMethod();
                }
            }
        }
        /// <summary>
        /// Standard dispose entry point: releases the native object, then tells the runtime not to
        /// finalize this instance, so cleanup does not run a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the native object only while the pointer is non-null and clears it afterwards,
        /// so repeated calls after the first do nothing.
        /// </summary>
        unsafe void DestroyMethod()
        {
            if (m_pEvEvent != null)
            {
                unsafe
                {
                    // Lets the native object run its own teardown before its memory is released on
                    // the next line; reversing the two calls would run teardown on freed memory.
                    EvEvent_destroy(m_pEvEvent);

                    delete(m_pEvEvent);
                    // Clearing the pointer is what makes later Dispose calls skip the release;
                    // after this, methods that pass m_pEvEvent would hand null to the native side.
                    m_pEvEvent = null;
                }
            }
        }


    }




    #endregion EvEvent

    #region CvAdvisory

    public partial class CvAdvisoryManaged : IDisposable
    {
        /// <summary>
        /// Public native pointer to the alert object this wrapper owns; code outside the class can
        /// read or replace it directly.
        /// </summary>
        unsafe public CVGui.AlertEvAlertEx* m_pAdv;

        //implementation for IDisable interface
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Explicit disposal calls DestroyMethod, while the finalizer path (disposing false)
            // calls FinalizeMethod instead, so the two paths can release the native object
            // differently.
            if (disposing)
            {
                // Free the unmanaged resources.
                DestroyMethod();
            }
            else
            {
                FinalizeMethod();
            }
        }
        /// <summary>
        /// Runs the explicit-disposal path and suppresses finalization, so FinalizeMethod does not
        /// also run for an instance that was already disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
    #endregion CvAdvisory

    #region CvAdvisoryList

    public partial class CvAdvisoryListManaged : IDisposable
    {
        /// <summary>
        /// Public native pointer to the alert list this wrapper owns; like m_pAdv, it is exposed as
        /// a public field.
        /// </summary>
        unsafe public CVGui.AlertEvAlertExList* m_pAdvList;

        //implementation for IDisable interface
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Same split as the single-advisory wrapper: DestroyMethod when disposed explicitly,
            // FinalizeMethod when reached from finalization.
            if (disposing)
            {
                // Free the unmanaged resources.
                DestroyMethod();
            }
            else
            {
                FinalizeMethod();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion CvAdvisory List

    #region SyncSRMClientAdvisory

    public partial class CvSyncClientAdvisoryManaged : IDisposable
    {
        /// <summary>
        /// Public native pointer to the sync client advisories object this wrapper owns.
        /// </summary>
        unsafe public CVGui.SyncSRMClientAdvisories* m_pSyncAdv;

        //implementation for IDisable interface
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Explicit disposal goes to DestroyMethod and finalization goes to FinalizeMethod,
            // matching the other two advisory wrappers.
            if (disposing)
            {
                // Free the unmanaged resources.
                DestroyMethod();
            }
            else
            {
                FinalizeMethod();
            }
        }
        /// <summary>
        /// Calls Dispose(true) and then suppresses finalization, so the FinalizeMethod branch runs
        /// only for instances that were never disposed explicitly.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion SyncSRMClientAdvisory
}
