/*
 * Wraps one static ManagedLogger shared by the whole process, so every method here writes through
 * the same instance and the same job ID. Either Initialize overload sets it up. The lowercase
 * methods call Log with just the message, and the capitalised ones call LogFunction with the
 * method name and the logger's current JobId. Each method picks one of the level constants below.
 */
using ManagedLogging;

namespace CVSPUtilsNamespace
{
    public class CVSPLogger
    {
        /// <summary>
        /// Levels used by the named methods: 1 by error and Error, 2 by debugLow and DebugLow, 5 by
        /// Trace, and 9 by TraceLow. debug and the two-string Debug pass no level, so the logger's
        /// own default applies.
        /// </summary>
        public const int LOG_NORMAL       = 1;
        public const int LOG_LOW          = 2;

        public const int LOG_TRACE        = 5;
        public const int LOG_TRACE_LOW    = 9;

        //Logging private api's are not available. Implementing similar functionality
        private static ManagedLogger _logger = new ManagedLogger();

        /// <summary>
        /// Returns without change when either string is empty or the logger's JobId is already
        /// nonzero, so once JobId reads nonzero later calls do nothing. Focus and JobId are
        /// assigned before the logger's Initialize runs.
        /// </summary>
        static public void Initialize(string sAppName, string sInstance, long lJobID)
        {
            if (0 == sAppName.Length)
                return;

            if (0 == sInstance.Length)
                return;

            if (0 != _logger.JobId)
                return;

            _logger.Focus = sInstance;
            _logger.JobId = (ulong)lJobID;
            _logger.Initialize(sAppName);
        }

        /// <summary>
        /// Hands every setting to the logger unchanged, without the checks the other overload
        /// makes.
        /// </summary>
        static public void Initialize(string sLogFileName, string sApplicationName, string sDraraNor, string sVersion, int nLogLevel, int nMaxLogFiles, int nLogFilesize, bool bShared)
        {
            _logger.Initialize(sLogFileName, sApplicationName, sDraraNor, sVersion, nLogLevel, nMaxLogFiles, nLogFilesize, bShared);
        }

        /// <summary>
        /// Overwrites the job ID without the guard Initialize uses. The cast to ulong wraps
        /// negative values, so -1 becomes 18446744073709551615.
        /// </summary>
        static public void SetJobId(long lJobID)
        {
            _logger.JobId = (ulong)lJobID;
        }

        static public ulong GetJobId()
        {
            return _logger.JobId;
        }

        static public string GetAppName()
        {
            return _logger.LoggerApplicationName;
        }

        static public string GetFocus()
        {
            return _logger.Focus;
        }

        static public void debug(string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.Log(sMessage, argList);
        }

        static public void debugLow(string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.Log(LOG_LOW, sMessage, argList);
        }

        static public void debugLvl(int iDebugLevel, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.Log(iDebugLevel, sMessage, argList);
        }

        /// <summary>
        /// JobId is read at each call, so messages carry whatever value SetJobId set last.
        /// </summary>
        static public void Debug(string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(sMethodName, _logger.JobId, sMessage, argList);
        }

        static public void DebugLow(string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(LOG_LOW, sMethodName, _logger.JobId, sMessage, argList);
        }

        /// <summary>
        /// Behaves the same as DebugLvl; both pass the given level straight through.
        /// </summary>
        static public void Debug(int iDebugLevel, string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(iDebugLevel, sMethodName, _logger.JobId, sMessage, argList);
        }

        static public void DebugLvl(int iDebugLevel, string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(iDebugLevel, sMethodName, _logger.JobId, sMessage, argList);
        }

        static public void Trace(string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(LOG_TRACE, sMethodName, _logger.JobId, sMessage, argList);
        }

        static public void TraceLow(string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(LOG_TRACE_LOW, sMethodName, _logger.JobId, sMessage, argList);
        }

        static public void error(string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.Log(LOG_NORMAL, sMessage, argList);
        }

        static public void Error(string sMethodName, string sMessage, params object[] argList)
        {
            if (null == _logger)
                return;

            _logger.LogFunction(LOG_NORMAL, sMethodName, _logger.JobId, sMessage, argList);
        }
    }
}
