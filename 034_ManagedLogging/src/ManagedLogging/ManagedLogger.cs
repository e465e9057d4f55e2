/*
 * Sends log messages to one shared file logger and, optionally, to the console, keeping almost all
 * configuration in static fields so every instance shares the same job id, file name, registry
 * key, focus and `FileLogManagedLogger`. One `Initialize` overload needs `Focus` set first and
 * reads a host name and version from registry paths built from it. The other takes those values
 * directly and builds the file logger itself. Every public `Log*` overload funnels into
 * `LogInternal`, which writes to the file only after initialization and echoes to the console once
 * `EnableConsole` has been called.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Remoting;

namespace ManagedLogging
{
    public class ManagedLogger
    {
        /// <summary>
        /// Static, so a value set through any instance becomes the default job id for the overloads
        /// that take no job id.
        /// </summary>
        static private UInt64 _jobId = 0;
        private static string _logFileName;
        /// <summary>
        /// Per-instance, unlike the static `_logFileName`, so each new instance starts with an
        /// empty event log name.
        /// </summary>
        private string _eventLogName;
        static private bool _initialized = false;
        static private bool _console = false;
        /// <summary>
        /// Once the console is enabled, messages whose level is at or below this value are echoed;
        /// the default is 1.
        /// </summary>
        private static int _consoleLevel = 1;
        public const string GALAXY_REG_ROOT = @"SOFTWARE\PelveVel Systems\Galaxy";
        public const string EVENTMANAGERKEY = @"EventManager";
        public const string DRARANOR = "DraraNo";
        public const string BASE = "Base";
        public const string GXVERSIONKEY = "sVERSION";
        public const string CSHOSTNAME = "sCSHOSTNAME";

        private static string _regKey;
        private string _logLvlRegValueName;
        private string _fileLogLvlRegValueName;
        private string _eventLogLvlRegValueName;
        private static string _loggerApplicationName;
        /// <summary>
        /// Single cached file logger, created lazily by `CreateFileLoggerObject` or replaced
        /// outright by the explicit `Initialize` overload.
        /// </summary>
        private static FileLogManagedLogger _fileLogFactoryObject;
        private static string _focus;

        public UInt64 JobId
        {
            get { return _jobId; }
            set { _jobId = value; }
        }

        public string LogFileName
        {
            get { return _logFileName; }
            set { _logFileName = value; }
        }

        public string EventLogName
        {
            get { return _eventLogName; }
            set { _eventLogName = value; }
        }

        public string RegistryKey
        {
            get { return _regKey; }
            set { _regKey = value; }
        }

        public string LogLvlRegValueName
        {
            get { return _logLvlRegValueName; }
            set { 
                // Values already set keep priority: if `FileLogLvlRegValueName` was set to
                // "FileLvl" first, setting this to "Lvl" fills only the event-log name.
                _logLvlRegValueName = value;
                if (String.IsNullOrEmpty(_fileLogLvlRegValueName))
                {
                    _fileLogLvlRegValueName = _logLvlRegValueName;
                }
                if (String.IsNullOrEmpty(_eventLogLvlRegValueName))
                {
                    _eventLogLvlRegValueName = _logLvlRegValueName;
                } 
            }
        }

        public string FileLogLvlRegValueName
        {
            get { return _fileLogLvlRegValueName; }
            set { _fileLogLvlRegValueName = value; }
        }

        public string EventLogLvlRegValueName
        {
            get { return _eventLogLvlRegValueName; }
            set { _eventLogLvlRegValueName = value; }
        }

        public string LoggerApplicationName
        {
            get { return _loggerApplicationName; }
            set { 
                // Because `_logFileName` is static, the first application name set anywhere stays
                // the file name for later instances, while `_eventLogName` is filled again per
                // instance.
                _loggerApplicationName = value;
                if (String.IsNullOrEmpty(_logFileName))
                {
                    _logFileName = _loggerApplicationName;
                }
                if (String.IsNullOrEmpty(_eventLogName))
                {
                    _eventLogName = _loggerApplicationName;
                } 
            }
        }

        static private FileLogManagedLogger FileLogFactoryObject
        {
            // Every read may construct the file logger from the current `_regKey` and
            // `_logFileName`, so the order in which these are set matters.
            get { return CreateFileLoggerObject(); }
        }

        public string Focus
        {
            get { return _focus; }
            set { _focus = value; }
        }

        public bool IsInitialized
        {
            get { return _initialized; }
        }

        public int GetLogLevel
        {
            // Reading this before `Initialize` still creates the file logger, using whatever
            // registry key and file name are set at that moment.
            get { return FileLogFactoryObject.LogLevelValueValue; }
        }

        public ManagedLogger()
        {
            // A new instance resets the shared file logger only after some earlier `Initialize`
            // has succeeded.
            if (_initialized)
            {
                FileLogFactoryObject.ResetLogParameters();
            }
        }

        public ManagedLogger(bool noRegistry)
        {
            // With `noRegistry` true, no reset happens even when the logger is already
            // initialized.
            if (!noRegistry & _initialized)
            {
                FileLogFactoryObject.ResetLogParameters();
            }
        }

        public void Initialize(string applicationName)
        {
            // Cleared first, so if any later step throws, `LogInternal` skips file output.
            _initialized = false;
            if (String.IsNullOrEmpty(applicationName))
            {
                throw new ApplicationException("Logger not initialized");
            }
            // Applied before the focus check, so a failing call still leaves the application and
            // file names set.
            LoggerApplicationName = applicationName;
            
            if (String.IsNullOrEmpty(_focus))
            {
                throw new ApplicationException("Focus not set, logger cannot be initialized");
            }

            // Host name comes from `<root>\<focus>\DraraNo`, and the version from
            // `<root>\<focus>\Base`.
            RegistryKey regTmp = Registry.LocalMachine.OpenSubKey(GALAXY_REG_ROOT + @"\" + _focus + @"\" + DRARANOR);
            FileLogManagedLogger.DRARANOR = (String)regTmp.GetValue(CSHOSTNAME);
            regTmp = Registry.LocalMachine.OpenSubKey(GALAXY_REG_ROOT + @"\" + _focus + @"\" + BASE);
            FileLogManagedLogger.GXVERSION = (String)regTmp.GetValue(GXVERSIONKEY);
            // Must precede the read of `FileLogFactoryObject` below, because a newly created file
            // logger takes `_regKey`; an already cached logger is kept and does not see a new
            // focus.
            RegistryKey = GALAXY_REG_ROOT + @"\" + _focus + @"\" + EVENTMANAGERKEY;
            
            // The read exists only to force creation of the shared file logger.
            FileLogManagedLogger logFactory = FileLogFactoryObject;
            _initialized = true;
        }

        /// <summary>
        /// Skips the registry and the focus check, and always replaces any cached file logger with
        /// one built from these arguments.
        /// </summary>
        public void Initialize(string logFilePath, string applicationName, string draraNor, string version, int logLevel, int maxLogFiles, int logFileSize, bool isShared)
        {
            LoggerApplicationName = applicationName;
            FileLogManagedLogger.DRARANOR = draraNor;
            FileLogManagedLogger.GXVERSION = version;
            _fileLogFactoryObject = new FileLogManagedLogger(logFilePath, applicationName, logLevel, maxLogFiles, logFileSize);
            // Shared mode lets other writers open the file (`ReadWrite`); otherwise `None` is
            // used.
            if (isShared) _fileLogFactoryObject.AccessMode = FileShare.ReadWrite;
            else _fileLogFactoryObject.AccessMode = FileShare.None;
            _initialized = true;
        }

        public void ResetLogParameters()
        {
            if (_initialized)
            { 
                FileLogFactoryObject.ResetLogParameters();
            }
        }

        public void EnableConsole(int consoleLevel)
        {
            // Console echo works without `Initialize`, since `LogInternal` checks the two flags
            // separately.
            _console = true;
            _consoleLevel = consoleLevel;
        }

        static private FileLogManagedLogger CreateFileLoggerObject()
        {
            if (_fileLogFactoryObject == null)
            {
                _fileLogFactoryObject = new FileLogManagedLogger(_regKey, _logFileName);
            }
            return _fileLogFactoryObject;
        }

        /// <summary>
        /// Uses the field, not the lazy property, so the file logger must already exist.
        /// </summary>
        public void setAccessMethodShared(bool isShared)
        {
            if (isShared) _fileLogFactoryObject.AccessMode = FileShare.ReadWrite;
            else _fileLogFactoryObject.AccessMode = FileShare.None;
        }

        public void Log(int level, UInt64 jobId, string formatString, params object[] argList)
        {
           // "###" fills the module and function slots when none is given.
           LogInternal(level, "###", "###", jobId, formatString, argList);
        }

        public void Log(int level, String formatString, params object[] argList)
        {
            LogInternal(level, "###", "###", _jobId, formatString, argList);
        }

        public void LogFunction(int level, string functionName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(level, "###", functionName, jobId, formatString, argList);
        }

        public void LogException(string function, Exception exObj)
        {
            // Writes four level-1 entries, one each for the message, source, inner exception (in
            // its string form) and stack trace, all under the shared `JobId`.
            LogInternal(1, "###", function, JobId, "Exception Message [{0}]", exObj.Message);
            LogInternal(1, "###", function, JobId, "Exception Source [{0}]", exObj.Source);
            LogInternal(1, "###", function, JobId, "Exception InnerException [{0}]", exObj.InnerException);
            LogInternal(1, "###", function, JobId, "Exception StackTrace [{0}]", exObj.StackTrace);
        }

        public void LogModule(int level, string moduleName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(level, moduleName, "###", jobId, formatString, argList);
        }

        public void LogModuleFunction(int level, string moduleName, string functionName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(level, moduleName, functionName, jobId, formatString, argList);
        }

        public void Log(String formatString, params object[] argList)
        {
            // Overloads without a level log at level 1.
            LogInternal(1, "###", "###", _jobId, formatString, argList);
        }

        public void LogFunction(string functionName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(1, "###", functionName, jobId, formatString, argList);
        }

        public void LogModule(string moduleName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(1, moduleName, "###", jobId, formatString, argList);
        }

        public void LogModuleFunction(string moduleName, string functionName, UInt64 jobId, string formatString, params object[] argList)
        {
            LogInternal(1, moduleName, functionName, jobId, formatString, argList);
        }

        private void LogInternal(int level, string moduleName, string functionName, UInt64 jobId, string formatString, params object[] argList)
        {
            if (_initialized)
            {
                // File output goes through the shared logger with module, function and job id
                // attached.
                FileLogFactoryObject.LogModuleFunction(level, moduleName, functionName, jobId, formatString, argList);
            }
            if (_console && (level <= _consoleLevel))
            {
                // The console receives only the formatted message, without module, function or job
                // id.
                Console.WriteLine(formatString, argList);
            }
        }

        public static string GetMethodName(string sClassName, string sMethodName)
        {
            // For example, ("Parser", "Run") gives "Parser.Run".
            return String.Format("{0}.{1}", sClassName, sMethodName);
        }

    }
}
