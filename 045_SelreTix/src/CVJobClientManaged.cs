// This is the main DLL file.
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SelreTix
{
    public unsafe partial class CVJobCtrlGUIAPIManaged : IDisposable
    {
        /// <summary>
        /// Pointer to the native control API object, created in the constructor; every operation
        /// below dereferences it, and none of the code here sets it to null.
        /// </summary>
        private CVJobCtrlGUIAPI* m_pCVJobCtrlGUIApi;
        /// <summary>
        /// Set to true only once the native init call returns without throwing, even if that call
        /// returned false; until then every operation returns false (or, for add, does nothing)
        /// without touching the native object.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Only creates the native object; the caller must call init before any job operation has
        /// an effect.
        /// </summary>
        public CVJobCtrlGUIAPIManaged()
        {
            m_pCVJobCtrlGUIApi = CVJobCtrlGUIAPI.New();
            initialized = false;
        }

        /// <summary>
        /// Copies the managed string into unmanaged ANSI memory, passes that buffer to the native
        /// init and frees the buffer afterwards. Example: init("x") allocates a two-byte buffer,
        /// calls native init and returns its result.
        /// </summary>
        public bool init(string draraNorManaged)
        {
            IntPtr ip = Marshal.StringToHGlobalAnsi(draraNorManaged);
            sbyte* draraNorNative = (sbyte*)ip.ToPointer();
            // Marshal.StringToHGlobalAnsi returns IntPtr.Zero for a null string, so a null
            // argument returns false without calling the native init or setting initialized.
            if (draraNorNative == null)
                return false;

            bool rc = false;
            try
            {
                rc = m_pCVJobCtrlGUIApi->init(draraNorNative);
                initialized = true;
            }
            catch (Exception e)
            {
                // Only the message of the native exception is carried over into the
                // ApplicationException; the stack trace and exception type are not.
                throw new ApplicationException(e.Message);
            }
            // The unmanaged buffer must be released with FreeHGlobal because StringToHGlobalAnsi
            // allocated it.
            IntPtr deleteNativeString = new IntPtr(draraNorNative);
            Marshal.FreeHGlobal(deleteNativeString);
            return rc;
        }

        public bool done()
        {
            if (!initialized)
                return false;

            // Returns the native result as is; a false from this call does not reset initialized.
            return m_pCVJobCtrlGUIApi->done();
        }

        public bool terminateAllAndWait()
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->terminateAllAndWait();
        }

        //methods
        public bool kill(long inJobID)
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->kill(inJobID);
        }

        /// <summary>
        /// Like kill, stop and wakeup, this forwards the job ID unchanged and is refused with false
        /// before a successful init.
        /// </summary>
        public bool interrupt(long inJobID)
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->interrupt(inJobID);
        }

        public bool stop(long inJobID)
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->stop(inJobID);
        }

        public bool wakeup(long inJobID)
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->wakeup(inJobID);
        }

        public bool changePriority(int inPriority)
        {
            if (!initialized)
                return false;

            // Unlike the neighbouring operations, no job ID is passed; only the priority value
            // reaches the native call.
            return m_pCVJobCtrlGUIApi->changePriority(inPriority);
        }

        public bool commit(long inJobID)
        {
            if (!initialized)
                return false;

            return m_pCVJobCtrlGUIApi->commit(inJobID);
        }

        /// <summary>
        /// Has no return value, so before init the call is silently ignored rather than reporting
        /// false.
        /// </summary>
        public void add(long inJobID)
        {
            if (!initialized)
                return;

            m_pCVJobCtrlGUIApi->add(inJobID);
        }

        public void Dispose()
        {
            // GC.SuppressFinalize stops the runtime from running a finalizer for this object once
            // disposal has been done here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns two native clients created together in the constructor: a backup job client for job
    /// initialization, completion, pending causes, file counts and event parameters, and a job
    /// control client for registration, control operations, verbosity and work reporting.
    /// </summary>
    public unsafe class CVJobClientManaged : IDisposable
    {
        /// <summary>
        /// complete casts these members straight to the native CVPendingCause, so each numeric
        /// value must stay equal to its native counterpart.
        /// </summary>
        public enum CVPendingCause
        {
            JMPHASETOBERETRIED      = 12,   //NOTE: Don't create your own value
            NORESOURCESCHECKSTREAMS = 11,   //when a stream is finished do a check before checking anything else
            DORMANTJOBCAUSE         = 10,
            DEPENDANTJOBCAUSE       = 9,    //Dependant job not transferring
            ACTIVITYCAUSE           = 8,    //Displayed when any active activity is in progress
            INTERRUPTCAUSE          = 7,    //User interrupted the job
            STOPCAUSE               = 6,    //RAID framework stopped the job
            NOCAUSE                 = 5,    //Default cause, job is running, no causes to display.
            APPFAILURE              = 4,    //Application failure, unable to transfer for this reason.
            NETWORKFAILURE          = 3,    //Network failure, unable to transfer for this reason.
            NORESOURCES             = 2,    //Unable to run job due to lack of resources
            OPERATIONWINDOW         = 1
        }

        /// <summary>
        /// Passed to setPendingCause only as its integer value; the hex numbers are handed to the
        /// native client unchanged.
        /// </summary>
        public enum CVSRMJobPendingCause
        {
            MSRM_CE_FAILED_RS_ENV_ERR = 0x560000AD,
            MSRM_CE_FAILED_RENDER_REP_ERR = 0x560000AE,
            MSRM_CE_FAILED_DATABASE_PID_ERR = 0x560000AF,
            MSRM_CE_FAILED_RS_INITIALIZATION_ERR = 0x560000B0,
            MSRM_CE_FAILED_REPORT_SNAPSHOT_ERR = 0x560000B1,
            MSRM_CE_FAILED_REPORT_HISTORY_ERR = 0x560000B2,
            MSRM_CE_FAILED_RENDER_REP_TOXML_ERR = 0x560000B3,
            MSRM_CE_FAILED_PROCESS_THRESHOLD_ERR = 0x560000B4,
            MSRM_CE_FAILED_REPORT_TREND_ERR = 0x560000B5,
            MSRM_CE_FAILED_RS_SERVICES_DOWN = 0x560000B7,
        }

        /// <summary>
        /// getJMControlOperation casts the native result to this type, so a native value not listed
        /// here still comes back as an unnamed number.
        /// </summary>
        public enum CVJobCntlOp
        {
            CHANGEPRIORITY    = 12,
            ISNONCONTROLALIVE = 11,
            SYSTEMKILL        = 10,
            TERMINATEPIPE     = 9,
            TERMINATEALLPIPE  = 8,
            PREEMPT           = 7,
            ISALIVE           = 6,
            INTERRUPT         = 5,
            TERMINATE         = 4,
            WAKEUP            = 3,
            STOP              = 2,
            KILL              = 1,
            NO_OP             = 0
        }

        /// <summary>
        /// Cast directly to the native CVJobStatus in complete, so member values must match the
        /// native ones.
        /// </summary>
        public enum CV_JOB_STATUS
        {
            NOTATTEMPTED = 12,
            OUTOFSYNC = 11,
            INSYNC = 10,
            DROPPED = 9,
            STSKIPPED = 8,
            JMANYSTATUS = 7,
            STINTERRUPTED = 6,
            STSTOPPED = 5,
            KILLED = 4,
            PARTIALSUCCESS = 3,
            FAIL = 2,
            JMSUCCESS = 1
        }

        public enum CV_JOB_STATUS_FOR
        {
            JOB = 2,
            PHASE = 1
        }

        /// <summary>
        /// Converted by cast to and from CVJobCtrlClient.verboselevel; the constructor starts the
        /// control client at errors.
        /// </summary>
        public enum verboselevel
        {
            errors = 0,
            moderate = 1,
            full = 2
        }

        public enum CVS_PLATFORMTYPE
        {
            /// <summary>
            /// Each member after CVS_PT_NONE is a distinct single bit; the value is cast unchanged
            /// to the native CVS_PLATFORMTYPE in initialize and Init2.
            /// </summary>
            CVS_PT_NONE   = 0x00000000,
            CVS_PT_CS     = 0x00000001,
            /* No java platform defined */
            CVS_PT_MA     = 0x00000002,
            /* No JMM platform defined */
            CVS_PT_CC     = 0x00000004,
            /* No JMM platform defined */
            CVS_PT_CNCH   = 0x00000008,
            CVS_PT_CNPT   = 0x00000010,
            CVS_PT_CNGUI  = 0x00000020,
            CVS_PT_QSM    = 0x00000040,
            CVS_PT_QSDK   = 0x00000080,
            CVS_PT_QCMD   = 0x00000100
        }

        public enum CV_JOB_CONTROL_FLAGS
        {
            /// <summary>
            /// These are consecutive values rather than bits, cast to the native ControlFlags in
            /// Init2.
            /// </summary>
            CONTROL           = 1,      /* Needed so that the conditional won't be false in prepopulation case */
            GUISERVER         = 2,
            IRAGENT           = 3,
            NOTCONTROL        = 4,
            DUMMY             = 5,
            PIPELINE          = 6,
            NONCONTROLMONITOR = 7
        }

        public CVJobClientManaged()
        {
            // Both native clients are created here, before any initialize or Init2 call, and each
            // is torn down only through Dispose.
            m_pCVBkpJobClient = CVBkpJobClient.New();
            m_pCVJobCtrlClient = CVJobCtrlClient.New(CVJobCtrlClient.verboselevel.errors);
        }

        /// <summary>
        /// Used on the non-disposing path; each client is taken down in the same order as in
        /// Dispose, but the pointers are left as they are afterwards.
        /// </summary>
        private void ReleaseNativeClients()
        {
            if (m_pCVBkpJobClient != null)
            {
                m_pCVBkpJobClient->remove();
                CVBkpJobClient.Delete(m_pCVBkpJobClient);
            }
            if (m_pCVJobCtrlClient != null)
            {
                m_pCVJobCtrlClient->done();
                CVJobCtrlClient.Delete(m_pCVJobCtrlClient);
            }
        }

        public bool initialize(string inServerManaged, long inJobID, CVS_PLATFORMTYPE ePlatformType, string tokenManaged)
        {
            // The server string is always marshalled; a null server name therefore reaches the
            // native call as a null pointer.
            sbyte* inServer = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(inServerManaged);
            sbyte* token = null;

            // The token is optional: when null, no buffer is allocated and a null pointer is
            // passed, so nothing has to be freed later.
            if (tokenManaged != null)
            {
                token = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(tokenManaged);
            }

            bool rc = false;
            try
            {
                // The backup client is cast to CVJobClient* to reach its initialize method, which
                // takes the platform type converted by cast.
                rc = ((CVJobClient*)m_pCVBkpJobClient)->initialize(inServer, inJobID, (global::CVS_PLATFORMTYPE)ePlatformType, token);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }

            IntPtr deleteServerString = new IntPtr(inServer);
            Marshal.FreeHGlobal(deleteServerString);

            if (token != null)
            {
                IntPtr deleteTokenString = new IntPtr(token);
                Marshal.FreeHGlobal(deleteTokenString);
            }

            return rc;
        }

        public bool complete(CV_JOB_STATUS inStatus, CV_JOB_STATUS_FOR flags, int restartPhase, CVPendingCause pendingCause)
        {
            bool rc = false;
            try
            {
                // Each managed enum is cast to its native counterpart; restartPhase is passed
                // through untouched.
                rc = m_pCVBkpJobClient->complete((CVJobStatus)inStatus, (CVJobStatusFor)flags, restartPhase, (global::CVPendingCause)pendingCause);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }

            return rc;
        }

        /// <summary>
        /// Initializes the job control client, not the backup client; it is separate from
        /// initialize, and which of them a caller needs depends on the client it will use.
        /// </summary>
        public bool Init2(long cvJobId, string serverNameManaged, CV_JOB_CONTROL_FLAGS cf, CVS_PLATFORMTYPE ePlatformType, string tokenManaged, string inCNManaged)
        {
            IntPtr serverNamePtr = Marshal.StringToHGlobalAnsi(serverNameManaged);
            sbyte* serverName = (sbyte*)serverNamePtr.ToPointer();
            IntPtr tokenPtr;
            sbyte* token = null;

            //token is optional
            if (tokenManaged != null)
            {
                tokenPtr = Marshal.StringToHGlobalAnsi(tokenManaged);
                token = (sbyte*)tokenPtr.ToPointer();
            }

            IntPtr CNPtr;
            sbyte* CN = null;
            //CN is optional
            if (inCNManaged != null)
            {
                CNPtr = Marshal.StringToHGlobalAnsi(inCNManaged);
                CN = (sbyte*)CNPtr.ToPointer();
            }

            bool rc;
            try
            {
                // Null token or CN arrive natively as null pointers; only the server name is
                // always a real buffer.
                rc = m_pCVJobCtrlClient->init(cvJobId, serverName, (ControlFlags)cf, (global::CVS_PLATFORMTYPE)ePlatformType, token, CN);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }

            // Each buffer that was allocated above is released here, and the null checks skip the
            // optional ones that were never allocated.
            IntPtr deleteNativeServerString = new IntPtr(serverName);
            Marshal.FreeHGlobal(deleteNativeServerString);

            if (token != null)
            {
                IntPtr deleteNativeTokenString = new IntPtr(token);
                Marshal.FreeHGlobal(deleteNativeTokenString);
            }
            if (CN != null)
            {
                IntPtr deleteNativeCNString = new IntPtr(CN);
                Marshal.FreeHGlobal(deleteNativeCNString);
            }
            return rc;
        }

        /// <summary>
        /// Both overloads pass 0 and false as the remaining native arguments; this one discards the
        /// native result.
        /// </summary>
        public void setPendingCause(CVSRMJobPendingCause messageId)
        {
            try
            {
                ((CVJobClient*)m_pCVBkpJobClient)->setPendingCause((int)messageId, 0, false);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        /// <summary>
        /// Same native call as the enum overload, but accepts any integer code and returns the
        /// native result.
        /// </summary>
        public bool setPendingCause(int messageId)
        {
            bool rc = false;
            try
            {
                rc = ((CVJobClient*)m_pCVBkpJobClient)->setPendingCause(messageId, 0, false);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
            return rc;
        }

        //summary  : this functions get and sets the verbose level of client
        //inputcommand : level : can either be errors or moderate or full
        public verboselevel getVerboseLevel()
        {
            // Cast from the native verbosity type; a native value outside errors, moderate and
            // full would come back as an unnamed number.
            return (verboselevel)m_pCVJobCtrlClient->getVerboseLevel();
        }

        public void setVerboseLevel(verboselevel level)
        {
            m_pCVJobCtrlClient->setVerboseLevel((CVJobCtrlClient.verboselevel)level);
        }

        public bool checkQuitFlag()
        {
            // These query methods call straight through without the try/catch wrapping used
            // elsewhere, so anything the native call throws reaches the caller unchanged.
            return m_pCVJobCtrlClient->checkQuitFlag();
        }

        public bool isSingleThreaded()
        {
            return m_pCVJobCtrlClient->isSingleThreaded();
        }

        public bool ignoreQuitFlag()
        {
            return m_pCVJobCtrlClient->ignoreQuitFlag();
        }

        public CVJobCntlOp getJMControlOperation()
        {
            CVJobCntlOp op;
            try
            {
                op = (CVJobCntlOp)m_pCVJobCtrlClient->getJMControlOperation();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
            return op;
        }

        /// <summary>
        /// Returns the native ControlFlags type itself rather than the managed CV_JOB_CONTROL_FLAGS
        /// enum; callers can cast between them since Init2 uses the same values.
        /// </summary>
        public ControlFlags getRegistrationType()
        {
            ControlFlags regtype;
            try
            {
                regtype = m_pCVJobCtrlClient->getRegistrationType();
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
            return regtype;
        }

        /// <summary>
        /// Forwards the amount to the job control client and reports nothing back;
        /// finishedWorkWithoutExit makes the same kind of call and also returns the native result.
        /// </summary>
        public void finishedWork(int amount)
        {
            try
            {
                m_pCVJobCtrlClient->finishedWork(amount);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        public bool finishedWorkWithoutExit(int amount)
        {
            bool rc;
            try
            {
                rc = m_pCVJobCtrlClient->finishedWorkWithoutExit(amount);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
            return rc;
        }

        /// <summary>
        /// File counts go to the backup client: this sets the total and addFilesXferred adds to the
        /// count already transferred.
        /// </summary>
        public void setFilesToXfer(long totalFiles)
        {
            try
            {
                m_pCVBkpJobClient->setFilesToXfer(totalFiles);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        public void addFilesXferred(long numFiles)
        {
            try
            {
                m_pCVBkpJobClient->addFilesXferred(numFiles);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
        }

        //methods
        public void putParam(string tokenManaged)
        {
            // The string is copied to unmanaged ANSI memory, passed through the backup client
            // viewed as an EvEvent, then freed; a null string yields a null pointer.
            sbyte* token = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(tokenManaged);
            try
            {
                ((EvEvent*)m_pCVBkpJobClient)->putParam(token);
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.Message);
            }
            IntPtr deleteString = new IntPtr(token);
            Marshal.FreeHGlobal(deleteString);
        }

        /// <summary>
        /// Raw-pointer overloads pass the caller's memory through as is; the caller keeps ownership
        /// and must keep it valid for the call.
        /// </summary>
        public void putParam(sbyte* s)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(s);
        }

        public void putParam(sbyte c)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(c);
        }

        public void putParam(byte uc)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(uc);
        }
        public void putParam(short s)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(s);
        }
        public void putParam(ushort us)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(us);
        }
        /// <summary>
        /// PutIntParam reaches the native putParam(int), while putParam(int) below reaches
        /// putLongParam, so the same 32-bit value can be recorded through two different native
        /// methods.
        /// </summary>
        public void PutIntParam(int i)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(i);
        }
        /// <summary>
        /// Unsigned counterpart of PutIntParam: native putParam(uint), whereas putParam(uint) goes
        /// to putULongParam.
        /// </summary>
        public void PutUIntParam(uint ui)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(ui);
        }
        public void putParam(int l)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putLongParam(l);
        }
        public void putParam(uint ul)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putULongParam(ul);
        }
        /// <summary>
        /// The 64-bit overloads pass through to the native putParam overloads of the same width.
        /// </summary>
        public void putParam(long ll)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(ll);
        }

        public void putParam(ulong ull)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(ull);
        }
        public void putParam(char* s)
        {
            ((EvEvent*)m_pCVBkpJobClient)->putParam(s);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // On the disposing path each pointer is cleared after deletion, so a second Dispose
            // call finds null and skips both clients.
            if (disposing)
            {
                if (m_pCVBkpJobClient != null)
                {
                    // The backup client gets remove before deletion, and the control client gets
                    // done before deletion; both run before the memory is released.
                    m_pCVBkpJobClient->remove();
                    CVBkpJobClient.Delete(m_pCVBkpJobClient);
                    m_pCVBkpJobClient = null;
                }
                if (m_pCVJobCtrlClient != null)
                {
                    m_pCVJobCtrlClient->done();
                    CVJobCtrlClient.Delete(m_pCVJobCtrlClient);
                    m_pCVJobCtrlClient = null;
                }
            }
            else
            {
                // The finalizer-style path shares the teardown steps through ReleaseNativeClients.
                ReleaseNativeClients();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both pointers are set in the constructor and nulled only by Dispose(true); most methods
        /// dereference them without checking for null.
        /// </summary>
        private CVBkpJobClient* m_pCVBkpJobClient;
        private CVJobCtrlClient* m_pCVJobCtrlClient;
    }
}
