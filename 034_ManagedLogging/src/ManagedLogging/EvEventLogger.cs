/*
 * Exposes one process-wide logger that forwards debug messages to a single ManagedLogger.
 * Initialize must run first to set the instance focus, job id and application name. After that,
 * Debug and DebugLvl route each message through the logger with that stored job id.
 */
using System.Diagnostics;

namespace ManagedLogging
{
    public class EvEventLogger
    {
        #region Singelton Methods

        private static readonly EvEventLogger instance = new EvEventLogger();

        /// <summary>
        /// An explicit static constructor keeps the runtime from creating the instance before the
        /// class is first used.
        /// </summary>
        static EvEventLogger()
        {

        }

        private EvEventLogger()
        {
            _logger = new ManagedLogger();
        }

        /// <summary>
        /// Returns singelton object (of EvEventLogger class) 
        /// </summary>
        public static EvEventLogger Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion
        #region Class Members
        /// <summary>
        /// Critical error ,info, log level 3
        /// </summary>
        public const int TRACE_LEVEL_3 = LogLevel.LOG_TRACING;

        //The logger class
        private readonly ManagedLogger _logger;

        #endregion

        #region Acessors

        public bool Initialized
        {
            get { return _logger == null ? false : true; }
        }
        #endregion

        #region Public Methods



        public void Initialize(string sAppName, string sInstance, long lJobID)
        {
            // An empty name leaves the logger unconfigured, and a null name throws on Length.
            if (sAppName.Length == 0) return;
            if (sInstance.Length == 0) return;

            // A nonzero job id shows an earlier Initialize succeeded, so repeats are ignored; an
            // id of 0 lets a later call configure again.
            if (_logger.JobId != 0) return;

            _logger.Focus = sInstance;
            _logger.JobId = (ulong)lJobID;
            _logger.Initialize(sAppName);
        }

        public void Debug(int iDebugLevel, string sMethodName, string sMessage, params object[] argList)
        {
            if (_logger == null) return;
            // iDebugLevel is not passed on here; DebugLvl is the variant that forwards it.
            _logger.LogFunction(sMethodName, _logger.JobId, sMessage, argList);
        }

        public void DebugLvl(int iDebugLevel, string sMethodName, string sMessage, params object[] argList)
        {
            if (_logger == null) return;
            _logger.LogFunction(iDebugLevel, sMethodName, _logger.JobId, sMessage, argList);
        }

        public string GetMethodName(string sClassName, string sMethodName)
        {
            // For example ("Worker", "Run") gives "Worker.Run".
            return string.Format("{0}.{1}", sClassName, sMethodName);
        }


        #endregion
    }
}
