using System;
using System.Threading;
using System.Security.AccessControl;
using System.IO;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;

namespace ManagedLogging
{
	/// <summary>The following constants set the appropriate log level for the log statement
	/// LogLevel.LOG_ERROR - Designates error events that might still allow the 
	/// application to continue running.
	/// LogLevel.LOG_INFO - Designates informational messages that highlight the progress 
	/// of the application at a coarse-grained level
	/// LogLevel.LOG_TRACING - Designates informational messages that highlight the progress 
	/// of the application at a fine-grained level
	/// LogLevel.LOG_DETAILS - Designates informational messages that highlight the details 
	/// of the progress of the application at a  fine-grained level
	/// LogLevel.LOG_VERBOSE - Designates more information
	/// </summary>
	public class LogLevel
	{
		/// <summary>
		/// Higher values are more verbose: a message is written when its level is at or below the
		/// configured level.
		/// </summary>
		public const int LOG_ERROR = 1;
		public const int LOG_INFO = 2;
		public const int LOG_TRACING = 3;
		public const int LOG_DETAILS = 4;
		public const int LOG_VERBOSE = 5;
		public const int LOG_LEVEL10 = 10;
		public const int LOG_WCF_DIAGNOSTIC = 20;

		/// <summary>
		/// With 0 configured, every message, even LOG_ERROR, is suppressed.
		/// </summary>
		public const int LOG_DISABLE = 0;
	}

	public class ManagedLogger
	{
		public const string GALAXY_REG_ROOT = "SOFTWARE\\PelveVel Systems\\Galaxy";
		public const string EVENTMANAGERKEY = "EventManager";
		public const string DRARANOR = "DraraNo";
		public const string BASE = "Base";
		public const string GXVERSIONKEY = "sVERSION";
		public const string CSHOSTNAME = "sCSHOSTNAME";

		/// <summary>
		/// Static, like most fields here: all ManagedLogger instances share the job id, file
		/// logger, file name, focus and initialised flag, so setting JobId on one instance changes
		/// it for all.
		/// </summary>
		private static ulong _jobId=0;

		public ulong JobId
		{
			get { return _jobId; }
			set { _jobId = value; }
		}

		/// <summary>Contains the default APIDataLogFile name, For Galaxy the
		/// provider code should not need to e change this. For others if required
		/// this can modified using logFile property
		/// </summary>
		private static String _logFileName;

		public string LogFileName
		{
			get { return _logFileName; }
			set { _logFileName = value; }
		}

		private String _eventLogName;
		/// <summary>Contains the default event log source name, 
		/// For Galaxy the
		/// provider code should not need to e change this. For others if required
		/// this can modified using EventLogName property
		/// </summary>
		public String EventLogName
		{
			get { return _eventLogName; }
			set { _eventLogName = value; }
		}
		private static String _regKey;
		/// <summary>Registry key under HKLM holding the logging parameters.
		/// Initialize sets it to HKLM/SOFTWARE/PelveVel Systems/Galaxy/&lt;focus&gt;/EventManager
		/// </summary>
		public String RegistryKey
		{
			get { return _regKey; }
			set { _regKey = value; }
		}
		private String _logLvlRegValueName;
		/// Application specific log level registry key value name,
		/// this key is used to get the debug level. If the developer does not set this then the
		/// default naming isconfigured.
		public String LogLvlRegValueName
		{
			get { return _logLvlRegValueName; }
			set
			{
				_logLvlRegValueName = value;
				// The file and event level value names follow this one only while they are still
				// empty.
				if (_fileLogLvlRegValueName == null || _fileLogLvlRegValueName.Length == 0)
				{
					_fileLogLvlRegValueName = _logLvlRegValueName;
				}
				if (_eventLogLvlRegValueName == null || _eventLogLvlRegValueName.Length == 0)
				{
					_eventLogLvlRegValueName = _logLvlRegValueName;
				}
			}
		}
		private String _fileLogLvlRegValueName;
		/// File Log Level registry key value name,
		/// this key is used to get the file log level. If the developer does not set this then the
		/// default naming is configured.
		public String FileLogLvlRegValueName
		{
			get { return _fileLogLvlRegValueName; }
			set { _fileLogLvlRegValueName = value; }
		}
		private String _eventLogLvlRegValueName;
		/// Event Log Level registry key value name,
		/// this key is used to get the event log level. If the developer does not set this then the
		/// default naming isconfigured.
		public String EventLogLvlRegValueName
		{
			get { return _eventLogLvlRegValueName; }
			set { _eventLogLvlRegValueName = value; }
		}
		private static String _loggerApplicationName;
		/// <summary>
		/// Setting this is equivalent to setting the actual application name 
		/// and the default log file and event log names tied to the application when they are not given
		/// </summary>
		public String LoggerApplicationName
		{
			get { return _loggerApplicationName; }
			set
			{
				// The file and event log names are filled only while empty, so the first
				// application name set sticks unless they are assigned directly.
				_loggerApplicationName = value;

				if (_logFileName == null || _logFileName.Length == 0)
				{
					_logFileName = _loggerApplicationName;
				}
				if (_eventLogName == null || _eventLogName.Length == 0)
				{
					_eventLogName = _loggerApplicationName;
				}
			}
		}

		/// <summary>
		/// Created on first access through FileLogFactoryObject and replaced only by the
		/// explicit-path Initialize.
		/// </summary>
		private static FileLogManagedLogger _fileLogFactoryObject = null;

		private static FileLogManagedLogger FileLogFactoryObject
		{
			get { return CreateFileLoggerObject(); }
		}

		private static string _focus;
		/// <summary>
		/// Focus is Module under which the application
		/// Applications are normally under 'Galaxy'
		/// The 'focus' decides the registry folder under which all the Log11 parameters are stored
		/// </summary>

		public string Focus
		{
			get { return _focus; }
			set { _focus = value; }
		}

		private static bool _initialized = false;
		/// <summary>Logger object's Log should be called only if this is true, 
		/// to log without level check calling the Log directly will work
		/// </summary>
		public bool IsInitialized
		{
			get { return _initialized; }
		}

		/// <summary>
		///  Gets the log level value
		/// </summary>
		public int GetLogLevel
		{
			// Reading this creates the file logger from the registry settings if none exists yet.
			get { return FileLogFactoryObject.LogLevelValueValue; }
		}

		private static bool _console = false;
		private static int _consoleLevel = LogLevel.LOG_ERROR;

		/// <summary>
		/// Default Constructor Looks into Registry for Setting Log parameters
		/// </summary>
		public ManagedLogger()
		{
			// Once initialised, every new instance re-reads size, count and level from the
			// registry, so constructing a logger picks up registry changes.
			if (ManagedLogger._initialized)
			{
				FileLogFactoryObject.ResetLogParameters();
			}
		}
		/// <summary>
		/// This Constructor allows the developer to not check into registry for log parameters, 
		/// only option is to set the logfile and manually set the RegistryKey if you want to get
		/// debug level or event log level from registry
		/// </summary>
		/// <param name="noRegistry">Does not look into registry for debug level or filename can 
		/// set the logfile name manually</param>
		public ManagedLogger(bool noRegistry)
		{
			// Passing true skips the registry reload; the shared file logger is still used as it
			// stands.
			if (!noRegistry)
			{
				if (ManagedLogger._initialized)
				{
					FileLogFactoryObject.ResetLogParameters();
				}

			}
		}

		/// <summary>
		///  Initialize Called by the Application to initialize the logger object Application can be non galaxy 
		///  but should always call getlogger.initialize(Application Name) and FileLogManagedLogger for logging to work
		/// </summary>
		/// <param name="applicationName">Application Name</param>
		public void Initialize(string applicationName)
		{
			// Cleared first so that an exception below leaves file logging off.
			_initialized = false;
			if (applicationName == null || applicationName.Length == 0)
			{
				throw new ApplicationException("Logger not initialized");
			}
			this.LoggerApplicationName = applicationName;

			if (_focus == null || _focus.Length == 0)
			{
				throw new ApplicationException("Focus not set, logger cannot be initialized");
			}


			// OpenSubKey returns null when a key is missing, so a missing DraraNo or Base key
			// under the focus ends in a NullReferenceException.
			Microsoft.Win32.RegistryKey cskey = Registry.LocalMachine.OpenSubKey(GALAXY_REG_ROOT + "\\" + _focus + "\\" + DRARANOR);
			// Both banner values are set before the file logger is created below, because a new
			// file's banner is written from them.
			FileLogManagedLogger.DRARANOR = (string)cskey.GetValue(CSHOSTNAME);
			cskey = Registry.LocalMachine.OpenSubKey(GALAXY_REG_ROOT + "\\" + _focus + "\\" + BASE);
			FileLogManagedLogger.GXVERSION = (string)cskey.GetValue(GXVERSIONKEY);

			// This must come before the factory access, since the registry constructor opens this
			// key to read the log directory, size, count and level.
			this.RegistryKey = GALAXY_REG_ROOT + "\\" + _focus + "\\" + EVENTMANAGERKEY;
			// Touching the property creates the file logger (directory, file and banner) on first
			// use. If one already exists from an earlier Initialize it is kept, including its file
			// name.
			FileLogManagedLogger trace = FileLogFactoryObject;

			_initialized = true;
		}

		/// <summary>
		///  Initialize Called by the Application to initialize the logger object Application can be non galaxy 
		///  but should always call getlogger.initialize(Application Name) and FileLogManagedLogger for logging to work
		/// </summary>
		/// <param name="applicationName">Application Name</param>
		public void Initialize(string logFilePath, string applicationName, string draraNor, string version, int logLevel, int maxLogFiles, int logFileSize, bool isShared)
		{

			// Needs no focus or registry: values are taken as given, with logFileSize in megabytes
			// and logLevel compared as in LogLevel. Any earlier file logger is replaced.
			this.LoggerApplicationName = applicationName;
			FileLogManagedLogger.DRARANOR = draraNor;
			FileLogManagedLogger.GXVERSION = version;

			_fileLogFactoryObject = new FileLogManagedLogger(logFilePath, applicationName, logLevel, maxLogFiles, logFileSize);
			if (isShared)
			{
				_fileLogFactoryObject.AccessMode = FileShare.ReadWrite;
			}
			else
			{
				_fileLogFactoryObject.AccessMode = FileShare.None;
			}
			_initialized = true;
		}

		/// <summary>When the settings in the registry are changed this call allows the logger to 
		/// change its log level, log file size and log file count dynamically
		/// </summary>
		public void ResetLogParameters()
		{
			if (_initialized)
			{
				FileLogFactoryObject.ResetLogParameters();
			}
		}

		/// <summary>Enable Console Print
		/// </summary>
		public void EnableConsole(int consoleLevel)
		{
			_console = true;
			_consoleLevel = consoleLevel;
		}

		private static FileLogManagedLogger CreateFileLoggerObject()
		{
			if (_fileLogFactoryObject == null)
			{

				_fileLogFactoryObject = new FileLogManagedLogger(_regKey, _logFileName);
			}
			return _fileLogFactoryObject;
		}

		public void setAccessMethodShared(bool isShared)
		{

			if (isShared)
			{
				// Requires an existing file logger; before one is created _fileLogFactoryObject is
				// null and this throws.
				_fileLogFactoryObject.AccessMode = FileShare.ReadWrite;
			}
			else
			{
				_fileLogFactoryObject.AccessMode = FileShare.None;
			}

		}


		/// <summary> Typical Log examples
		/// Log(LogLevel.LOG_ERROR, "Tab1: Log With  Format String: {0} int(123):{1} bool(true):{2}","formatSting",123,true);
        /// Log(LogLevel.LOG_ERROR, "Tab1: Log With  Format String: {0} int(123):{1} bool(true):{2}","formatSting",123,true);
        /// Log(LogLevel.LOG_DETAILS,"Normal Format String: {0}", "Test");
        /// Log(LogLevel.LOG_VERBOSE, "Module={0} Function={1} File={2} Line{3} ","No Module", "No Function", "No File", 123);
        /// Log(LogLevel.LOG_VERBOSE, "Typesafe format with Different types int. {0} and String: {1} bool:{2}", 123,"xyz",true);
		/// </summary>
		/// <param name="level">Check LogLevel class for Macro </param>
		/// <param name="formatString">Message format string - C# format string using {0}, {1} or just this string if no format arguments</param>
		/// <param name="jobId">The id of the job the message is being generated for</param>
		/// <param name="argList">					args for format string</param>
		public void Log(int level, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(level, FileLogManagedLogger.DEFAULTSTRING, FileLogManagedLogger.DEFAULTSTRING, jobId, formatString, argList);
		}

        public void Log(int level, string formatString, params object[] argList)
        {
            LogInternal(level, FileLogManagedLogger.DEFAULTSTRING, FileLogManagedLogger.DEFAULTSTRING, _jobId, formatString, argList);
        }

        public void LogFunction(int level, string functionName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(level, FileLogManagedLogger.DEFAULTSTRING, functionName, jobId, formatString, argList);
		}

		public void LogModule(int level, string moduleName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(level, moduleName, FileLogManagedLogger.DEFAULTSTRING, jobId, formatString, argList);
		}

		public void LogModuleFunction(int level, string moduleName, string functionName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(level, moduleName, functionName, jobId, formatString, argList);
		}

		public void Log(string formatString, params object[] argList)
		{
			// Overloads without a level log at LOG_ERROR, which is written at every configured
			// level except LOG_DISABLE.
			LogInternal(LogLevel.LOG_ERROR, FileLogManagedLogger.DEFAULTSTRING, FileLogManagedLogger.DEFAULTSTRING, _jobId, formatString, argList);
		}

		public void LogFunction(string functionName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(LogLevel.LOG_ERROR, FileLogManagedLogger.DEFAULTSTRING, functionName, jobId, formatString, argList);
		}

		public void LogModule(string moduleName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(LogLevel.LOG_ERROR, moduleName, FileLogManagedLogger.DEFAULTSTRING, jobId, formatString, argList);
		}

		public void LogModuleFunction(string moduleName, string functionName, ulong jobId, string formatString, params object[] argList)
		{
			LogInternal(LogLevel.LOG_ERROR, moduleName, functionName, jobId, formatString, argList);
		}

		private void LogInternal(int level, string moduleName, string functionName, ulong jobId, string formatString, params object[] argList)
		{
			// File output needs Initialize. The console echo does not, and it uses its own
			// threshold from EnableConsole.
			if (_initialized)
			{
				FileLogFactoryObject.LogModuleFunction(level, moduleName, functionName, jobId, formatString, argList);
			}
			if (_console && level <= _consoleLevel)
			{
				// Console lines carry only the formatted message, without the process, thread,
				// time, job, module and function columns.
				System.Console.WriteLine(formatString, argList);
			}
		}

        /// <summary>
        /// Returns "Class.Method", suitable as the function name passed to LogFunction.
        /// </summary>
        public static string GetMethodName(string sClassName, string sMethodName)
        {
            return string.Format("{0}.{1}", sClassName, sMethodName);
        }
	}


	public class LoggerConstant
	{
		public const string MODULE = "ManagedLogger";
		public const string PRODUCT = "Galaxy";
	}

	/// <summary>EventLogManagedLogger: Wrapper class for EventLog to Log Messages to the event log
	/// This class is not meant to be public
	/// </summary>
	internal class EventLogManagedLogger
	{
		public const String APPLICATIONEVENTLOG = "Application";
		EventLog _eventLog;

		string _logSourceName;
		public string LogSourceName
		{
			get { return _logSourceName; }
			// Assigning through this property, or a name given to the constructor, enables
			// LogEvent.
			set { _logSourceName = value; _eventLog.Source = value; _eventLoggerInited = true; }
		}
		bool _eventLoggerInited;
		/// <summary>Event Log Constructor
		/// </summary>
		public EventLogManagedLogger(string logSourceName)
		{
			_eventLog = new EventLog();
			if (logSourceName != null && logSourceName.Length > 0)
			{
				this._logSourceName = logSourceName;
				_eventLog.Source = logSourceName;
				_eventLoggerInited = true;
			}
			if (_eventLoggerInited && !EventLog.SourceExists(this._logSourceName))
			{
				EventLog.CreateEventSource(this._logSourceName, APPLICATIONEVENTLOG);
			}
		}

		/// <summary>
		/// Log Event to a event log
		/// Calls to LogEvent write only after LogSourceName has been set
		/// </summary>
		/// <param name="eventString">Message to be logged</param>
		/// <param name="logEntryType">Event log entry type</param>
		public void LogEvent(string eventString, EventLogEntryType logEntryType)
		{
			if (_eventLoggerInited)
			{
				_eventLog.WriteEntry(eventString, logEntryType);
			}
		}
		/// <summary>
		/// Log Event to a event log with an event id
		/// Calls to LogEvent write only after LogSourceName has been set
		/// </summary>
		/// <param name="eventString">Message to be logged</param>
		/// <param name="logEntryType">Event log entry type</param>
		/// <param name="eventId">Event identifier</param>
		public void LogEvent(string eventString, EventLogEntryType logEntryType, int eventId)
		{
			if (_eventLoggerInited)
			{
				_eventLog.WriteEntry(eventString, logEntryType, eventId);
			}
		}
	}
	/// <summary>FileLogManagedLogger: Class that handles all the Log11 File Logging Functionality
	/// This class is not public the user will use ManagedLogger.Log 
	/// </summary>
    internal class FileLogManagedLogger : IDisposable
	{
		static readonly object fileLock = new object();

		/// <summary>When module name or function name is not passed in the Log calls the default
		/// value assigned to managedLog.Module and managedLog.Function
		/// </summary>
		public const string DEFAULTSTRING = "###";
		private const string MACHINEBANNER = "Machine";
		private const string MODULEBANNER = "Module";
		private const string DRARANORBANNER = "Draranor";
		private const string PRODUCTVERSIONBANNER = "Product Version";
		private const string OSVERSIONBANNER = "OS Version";
		private const string DATEBANNER = "Date";
		private const string EVLOGDIR = "dEVLOGDIR";
		private const string LOGLEVELNAMESUFFIX = "_DEBUGLEVEL";
		private const string LOGFILESIZENAMEPREFIX = "nMAXLOGFILESIZE_";
		private const string LOGFILESIZENAMESUFFIX = "_MAXLOGFILESIZE";
		private const int DEFAULTLOGFILESIZE = 5;
		private const string LOGFILECOUNTNAMEPREFIX = "nMAXLOGFILECOUNT_";
		private const string LOGFILECOUNTNAMESUFFIX = "_MAXLOGFILEBACKUPS";
		private const int DEFAULTMAXLOGFILES = 1;
		/// <summary>
		/// Columns are the process id left-aligned in 5, the thread id in 5, the time, the job in
		/// at least 3, the module and the function, then the message after ---.
		/// </summary>
		private const string LOGLINEFORMAT = "{0,-5} {1,-5} {2} {3,-3} {4} {5} --- {6}";

		private RegistryKey _logLevelKey;
		private string _logLevelValueName;
		private int _logLevelValue;
		private bool _updateFromRegistry;

		private string _logFileName;
		private StreamWriter _fileStream;
		private string _applicationName;
		private int _logFileSize;
		private System.IO.FileInfo _fInfo;
		private string _logFileDir;
		private int _maxLogFiles;
		internal static string DRARANOR;
		internal static string GXVERSION;

		/// <summary>Get the Registry key for the log level values
		/// </summary>
		public RegistryKey LogLevelKey
		{
			get
			{
				return _logLevelKey;
			}
		}

		/// <summary>Get of Set the log level name value e.g instead of MyApp_Debug its MyApp then
		/// the log level value name will be MyApp handle
		/// </summary>
		public string LogLevelValueName
		{
			get
			{
				return _logLevelValueName;
			}
			set
			{
				_logLevelValueName = value;
			}
		}
		/// <summary>Get or set int log level values supports only int at this point not sure if we need keys and names
		/// could be recycled on specific module basis
		/// </summary>
		public int LogLevelValueValue
		{
			get
			{
				return _logLevelValue;
			}
			set
			{
				_logLevelValue = value;
			}
		}
		/// <summary>Get or set, if true will check the registry key found by the key 
		/// and the value name set while constructing the LogLevelManager object</summary>

		public bool UpdateFromRegistry
		{
			get
			{
				return _updateFromRegistry;
			}
			set
			{
				_updateFromRegistry = value;
			}
		}
		/// <summary>Get of Set LogFileName
		/// </summary>
		public string LogFileName
		{
			get
			{
				return _logFileName;
			}
			set
			{
				// A null name throws here.
				if (value.EndsWith(".log"))
				{
					_logFileName = value;
				}
				else
				{
					_logFileName = value + ".log";
				}
			}
		}
		public string ApplicationName
		{
			get
			{
				return _applicationName;
			}
			set
			{
				_applicationName = value;
			}
		}
		public int LogFileSize
		{
			get
			{
				return _logFileSize;
			}
			set
			{
				_logFileSize = value;
			}
		}

		public int MaxLogFiles
		{
			get
			{
				return _maxLogFiles;
			}
			set
			{
				_maxLogFiles = value;
			}
		}

		private FileShare _accessMode = FileShare.ReadWrite;

		public FileShare AccessMode
		{
			get
			{
				return _accessMode;
			}
			set
			{
				this._accessMode = value;
			}
		}
		private Mutex _myMutex;
		public Mutex MyMutex
		{
			get
			{
				bool foundKey = false;
				bool inceptionMutex = false;
				if (this._myMutex == null)
				{
					MutexSecurity securitySettings = null;
					try
					{
						// The mutex is named after the application and shared by every process
						// using that name. A missing one is reported to the event log under the
						// product source and then created with full control for the current user.
						_myMutex = Mutex.OpenExisting(this._applicationName);
					}
					catch (WaitHandleCannotBeOpenedException e)
					{
						foundKey = true;
						if (!EventLog.SourceExists(LoggerConstant.PRODUCT))
						{
							// Creating an event source needs administrative rights; the source is
							// registered under the log named by LoggerConstant.MODULE.
							EventLog.CreateEventSource(LoggerConstant.PRODUCT, LoggerConstant.MODULE);
						}
						EventLog eventLog = new EventLog();
						eventLog.Source = LoggerConstant.PRODUCT;
						eventLog.WriteEntry(string.Format("\r\n\r\n_Message={0}\r\n\r\n_Stack={1}", e.Message, e.StackTrace), EventLogEntryType.Error);
					}
					catch (UnauthorizedAccessException noAccess)
					{
						if (!EventLog.SourceExists(LoggerConstant.PRODUCT))
						{
							EventLog.CreateEventSource(LoggerConstant.PRODUCT, LoggerConstant.MODULE);
						}
						EventLog eventLog = new EventLog();
						eventLog.Source = LoggerConstant.PRODUCT;
						eventLog.WriteEntry(string.Format("\r\n\r\n_Message={0}\r\n\r\n_Stack={1}", noAccess.Message, noAccess.StackTrace), EventLogEntryType.Error);
						throw noAccess;
					}

					if (foundKey)
					{
						securitySettings = new MutexSecurity();
						securitySettings.AddAccessRule(new MutexAccessRule(System.Environment.UserDomainName + '\\' + System.Environment.UserName, MutexRights.FullControl, AccessControlType.Allow));
						_myMutex = new Mutex(true, this._applicationName, out inceptionMutex, securitySettings);
						// createdNew is false when another process created the mutex after the
						// failed open. Logging is then refused with an exception that is also
						// written to the event log.
						if (!inceptionMutex)
						{
							ApplicationException authException = new ApplicationException("Cannot log message.");
							if (!EventLog.SourceExists(LoggerConstant.PRODUCT))
							{
								EventLog.CreateEventSource(LoggerConstant.PRODUCT, LoggerConstant.MODULE);
							}
							EventLog eventLog = new EventLog();
							eventLog.Source = LoggerConstant.PRODUCT;
							eventLog.WriteEntry(string.Format("\r\n\r\n_Message={0}\r\n\r\n_Stack={1}", authException.Message, authException.StackTrace), EventLogEntryType.Error);

							throw authException;
						}
					}
					if (inceptionMutex)
					{
						this._myMutex.ReleaseMutex();
					}
				}
				return this._myMutex;
			}
		}

        /// <summary>
        /// Initialize the file logger implementation
        /// </summary>
        internal FileLogManagedLogger(string logLevelRegKey, string applicationName)
        {
            // The key opened here holds dEVLOGDIR and the <application>_DEBUGLEVEL,
            // _MAXLOGFILESIZE and _MAXLOGFILEBACKUPS values. The level starts at 1 until the
            // registry is read at the end.
            _logLevelKey = Registry.LocalMachine.OpenSubKey(logLevelRegKey);

            _logLevelValue = 1;
            _updateFromRegistry = true;

            // The setter appends .log when missing, so app becomes app.log.
            this.LogFileName = applicationName;
            this.ApplicationName = applicationName;

            String logDir = helperGetLogDirectory();
            this._logFileDir = logDir;

            if (logDir == null || logDir.Length == 0)
            {
                throw new ApplicationException("Unable to get the CV Log Directory from the registry, please recheck the installation");
            }

            String logFilePath = logDir + Path.DirectorySeparatorChar + LogFileName;
            if (!System.IO.Directory.Exists(logDir))
            {
                System.IO.Directory.CreateDirectory(logDir);
            }
            // Only a newly created file gets the banner; an existing file is appended to without
            // one.
            if (!File.Exists(logFilePath))
            {
                // A 64-byte buffer with WriteThrough sends each line on to disk instead of holding
                // it in memory.
                this._fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
                this._fInfo = new System.IO.FileInfo(logFilePath);

                this.WriteLogBanner();
                if (_accessMode != FileShare.None)
                {
                    this._fileStream.Close();
                }
            }
            else
            {
                if (this._fInfo == null)
                {
                    this._fInfo = new System.IO.FileInfo(logFilePath);
                }

                if (_accessMode == FileShare.None)
                {
                    this._fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
                }
            }
            this.LogFileSize = this.helperGetLogFileSize();
            this.MaxLogFiles = this.helperGetLogFileNumbers();
            this.LogLevelValueValue = this.helperGetLogLevel();
        }

		/// <summary>
		/// Initialize the file logger implementation
		/// </summary>
		internal FileLogManagedLogger(string logFilePath, string applicationName, int logLevel, int maxLogFiles, int logFileSize)
		{
			_logLevelValue = logLevel;
			

			this.LogFileName = applicationName;
			this.ApplicationName = applicationName;

			String logDir = logFilePath;

			_logFileDir = logFilePath;
			if (string.IsNullOrEmpty(logDir))
			{
				throw new ApplicationException("Unable to get the CV Log Directory from the registry, please recheck the installation");
			}

			logFilePath = logDir + Path.DirectorySeparatorChar + LogFileName;
			if (!System.IO.Directory.Exists(logDir))
			{
				System.IO.Directory.CreateDirectory(logDir);
			}
			if (!File.Exists(logFilePath))
			{
				this._fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
				this._fInfo = new System.IO.FileInfo(logFilePath);

				this.WriteLogBanner();
				if (_accessMode != FileShare.None)
				{
					this._fileStream.Close();
				}
			}
			else
			{
				if (this._fInfo == null)
				{
					this._fInfo = new System.IO.FileInfo(logFilePath);
				}

				if (_accessMode == FileShare.None)
				{
					this._fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
				}
			}
			this.LogFileSize = logFileSize;
			this.MaxLogFiles = maxLogFiles;
			this.LogLevelValueValue = logLevel;
		}


		/// <summary>Log method prints to the logfile with Level and format strings and optional variable
		/// number of arguements in format string style (the old printf like arguements)
		/// </summary>
		/// <param name="level">Current Debug Level of the Object mapped to ens enum</param>
		/// <param name="formatString">Message String which follows C# format string rules</param>
		/// <param name="argList">Optional parameters for the C# format string style formatting</param>
		internal void Log(int level, string formatString, params object[] argList)
		{

			LogModuleFunction(level, DEFAULTSTRING, DEFAULTSTRING, 0, formatString, argList);
		}

		/// <summary>Log method prints to the logfile with Level, module name, function name and format strings and optional variable
		/// number of arguements in format string style (the old printf like arguements)
		/// </summary>
		/// <param name="level">Current Debug Level of the Object mapped to the enum</param>
		/// <param name="moduleName">Name of the current module used as an identification string</param>
		/// <param name="functionName">Function that is generating the log entry, it is important to name correctly for debug usability</param>
		/// <param name="formatString">Message String which follows C# format string rules</param>
		/// <param name="argList">Optional parameters for the C# format string style formatting</param>
		internal void LogModuleFunction(int level, string moduleName, string functionName, ulong jobId, string formatString, params object[] argList)
		{
			// Writes one line only when the configured level is at least the message level, so
			// LOG_DISABLE (0) suppresses every call. Any SystemException, including a
			// FormatException from a bad format string or an IOException, is swallowed: a failed
			// write drops the line and never reaches the caller.
			try
			{
				if (LogLevelValueValue >= level)
				{
					// The lock only serialises threads of this process on this instance; in shared
					// mode other processes append through the file share, not through this lock.
					lock (this)
					{
						// FileInfo caches its length, so Refresh is needed for the size check to
						// see bytes written since the last check, including those from other
						// processes in shared mode.
						this._fInfo.Refresh();
						// The size is in megabytes: 5 gives 5 * 1024 * 1024 = 5,242,880 bytes. The
						// check runs before writing, so a file ends slightly above the limit.
						if (this._fInfo.Length > (this._logFileSize * 1024 * 1024))
						{
							// Without sharing, the stream held open across calls is closed first
							// so this process's own handle does not block the renames. In shared
							// mode the previous call already closed it.
							if (_accessMode == FileShare.None && this._fileStream != null)
							{
								this._fileStream.Close();
							}
							this.ReAdjustLogFiles();
							String logFilePath = _logFileDir + Path.DirectorySeparatorChar + LogFileName;
							this._fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
							this._fInfo = new FileInfo(logFilePath);
							// Every file started by rotation gets a banner, the same as a file
							// created by a constructor.
							this.WriteLogBanner();
						}
						else
						{
							// In shared mode the file is reopened for every line and closed again
							// below, so other processes can append between writes.
							if (_accessMode != FileShare.None || this._fileStream == null || this._fileStream.BaseStream == null || !this._fileStream.BaseStream.CanWrite)
							{
								this._fileStream = new StreamWriter(new FileStream(_fInfo.ToString(), FileMode.Append, FileAccess.Write, System.IO.FileShare.ReadWrite, 64, System.IO.FileOptions.WriteThrough), System.Text.Encoding.UTF8);
							}
						}
						// Job id 0 means no job: the column shows ### instead of 0.
						if (jobId == 0)
						{
							// The quoted separators in the time pattern keep '/' and ':' whatever
							// separators the current culture uses.
							_fileStream.WriteLine(string.Format(LOGLINEFORMAT,
								GetCurrentProcessId(),
								GetCurrentThreadId(),
								System.DateTime.Now.ToString("MM'/'dd HH':'mm':'ss"),
								DEFAULTSTRING,
								moduleName,
								functionName,
								String.Format(formatString, argList)));
						}
						else
						{
							_fileStream.WriteLine(string.Format(LOGLINEFORMAT,
								GetCurrentProcessId(),
								GetCurrentThreadId(),
								System.DateTime.Now.ToString("MM'/'dd HH':'mm':'ss"),
								jobId,
								moduleName,
								functionName,
								String.Format(formatString, argList)));
						}
						_fileStream.Flush();

						if (_accessMode != FileShare.None)
						{
							this._fileStream.Close();
						}

					}
				}
			}
			catch (System.SystemException) { }
		}

		internal void ReAdjustLogFiles()
		{
			String fileName = _logFileDir + Path.DirectorySeparatorChar + LogFileName.Substring(0, LogFileName.Length - 4);
			// Backups are shifted up by one from the highest index down, so each move lands on a
			// slot already vacated. With MaxLogFiles = 3, app_2 goes to app_3, then app_1 goes to
			// app_2, then app.log goes to app_1. With the default of 1 the loop does nothing and
			// app.log just replaces app_1.log.
			for (int i = this.MaxLogFiles - 1; i > 0; i--)
			{
				if (File.Exists(String.Format("{0}_{1}.log", fileName, i.ToString())))
				{
					// File.Move throws if the target exists, so the target is deleted first;
					// File.Delete on a missing file does not throw.
					File.Delete(String.Format("{0}_{1}.log", fileName, (i + 1).ToString()));
					File.Move(String.Format("{0}_{1}.log", fileName, i.ToString()), String.Format("{0}_{1}.log", fileName, (i + 1).ToString()));
				}
			}

			if (File.Exists(String.Format("{0}.log", fileName)))
			{
				File.Delete(String.Format("{0}_1.log", fileName));
				File.Move(String.Format("{0}.log", fileName), String.Format("{0}_1.log", fileName));
			}
		}

		/// <summary>Log method prints to the logfile with format strings and optional variable
		/// number of arguements in format string style (the old printf like arguements)
		/// </summary>
		/// <param name="formatString">Message String which follows C# format string rules</param>
		/// <param name="argList">Optional parameters for the C# format string style formatting</param>
		internal void Log(string formatString, params object[] argList)
		{
			LogModuleFunction(1, DEFAULTSTRING, DEFAULTSTRING, 0, formatString, argList);
		}

		/// <summary>GetCurrentThreadId Returns thread Id of the current managed thread
		/// </summary>
		/// <returns>String containing Current threadId in the appdomain</returns>
		internal string GetCurrentThreadId()
		{
			return Thread.CurrentThread.ManagedThreadId.ToString();
		}

		/// <summary>GetCurrentProcessId Returns processid of the current managed app
		/// </summary>
		/// <returns>process id of the current Appdomain</returns>
		internal string GetCurrentProcessId()
		{
			return Process.GetCurrentProcess().Id.ToString();
		}


		/// <summary>
		///  WriteLogBanner Write the Banner at the start of the File Log File
		///   Call when you create a new log file
		/// </summary>
		private void WriteLogBanner()
		{
			String machine = System.Environment.MachineName;
			// The module shown is the file name after the last separator, for example app.log.
			String module = _logFileName.Substring(_logFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);

			// DRARANOR and GXVERSION are read for their lengths below, so both must be non-null
			// whenever a new file is started.
			String draraNor = DRARANOR;
			String productVersion = GXVERSION;
			String OSVersion = System.Environment.OSVersion.VersionString;
			String date = System.DateTime.Now.ToShortDateString();

			StringBuilder machineBuffer = new StringBuilder(" " + MACHINEBANNER);
			StringBuilder moduleBuffer = new StringBuilder(" " + MODULEBANNER);
			StringBuilder draranoBuffer = new StringBuilder(" " + DRARANORBANNER);
			StringBuilder productVerBuffer = new StringBuilder(" " + PRODUCTVERSIONBANNER);
			StringBuilder osVerBuffer = new StringBuilder(" " + OSVERSIONBANNER);
			StringBuilder dateBuffer = new StringBuilder(" " + DATEBANNER);

			int _fieldMaxLength = machineBuffer.Length;

			_fieldMaxLength = moduleBuffer.Length > _fieldMaxLength ? moduleBuffer.Length : _fieldMaxLength;
			_fieldMaxLength = draranoBuffer.Length > _fieldMaxLength ? draranoBuffer.Length : _fieldMaxLength;
			_fieldMaxLength = productVerBuffer.Length > _fieldMaxLength ? productVerBuffer.Length : _fieldMaxLength;
			_fieldMaxLength = osVerBuffer.Length > _fieldMaxLength ? osVerBuffer.Length : _fieldMaxLength;
			_fieldMaxLength = dateBuffer.Length > _fieldMaxLength ? dateBuffer.Length : _fieldMaxLength;

			int _valueMaxLength = machine.Length;
			_valueMaxLength = module.Length > _valueMaxLength ? module.Length : _valueMaxLength;
			_valueMaxLength = draraNor.Length > _valueMaxLength ? draraNor.Length : _valueMaxLength;
			_valueMaxLength = productVersion.Length > _valueMaxLength ? productVersion.Length : _valueMaxLength;
			_valueMaxLength = OSVersion.Length > _valueMaxLength ? OSVersion.Length : _valueMaxLength;
			_valueMaxLength = date.Length > _valueMaxLength ? date.Length : _valueMaxLength;

			// The border width is the longest value plus the widest label (" Product Version", 16
			// characters) plus 20. A 30-character OS version string gives 66 asterisks.
			int _fileLineLength = _valueMaxLength + _fieldMaxLength + 20;
			for (int i = 0; i < _fileLineLength; i++)
				this._fileStream.Write('*');

			this._fileStream.WriteLine(' ');

			helperBannerWrite(ref machineBuffer, _fieldMaxLength, machine);

			helperBannerWrite(ref moduleBuffer, _fieldMaxLength, module);
			helperBannerWrite(ref draranoBuffer, _fieldMaxLength, draraNor);
			helperBannerWrite(ref productVerBuffer, _fieldMaxLength, productVersion);
			helperBannerWrite(ref osVerBuffer, _fieldMaxLength, OSVersion);
			helperBannerWrite(ref dateBuffer, _fieldMaxLength, date);

			for (int i = 0; i < _fileLineLength; i++)
				this._fileStream.Write('*');

			this._fileStream.WriteLine(' ');
		}
		private void helperBannerWrite(ref StringBuilder fieldName, int fieldMaxLength, string valueString)
		{
			string banner = "\t: ";
			string start = " ";
			// Labels are padded with spaces to the widest label so the ": " separators line up;
			// the widest label is written as is.
			if (fieldName.Length < fieldMaxLength)
			{
				this._fileStream.WriteLine(start +
					fieldName.Append(' ', fieldMaxLength - fieldName.Length).ToString() +
					banner +
					valueString);
			}
			else
			{
				this._fileStream.WriteLine(start +
					fieldName.ToString() +
					banner +
					valueString);
			}
		}
		/// <summary>
		/// Helper for Constructor Gets Log Level from the registry return default if not setin registry
		/// </summary>
		/// <returns>Current debug level/trace level for the System</returns>
		private int helperGetLogLevel()
		{
			// The value name is the application name plus _DEBUGLEVEL, for example app_DEBUGLEVEL.
			// A missing value, or one that is not an integer, gives LOG_ERROR. ToString accepts
			// both DWORD and string values.
			string value = _logLevelKey.GetValue(ApplicationName + LOGLEVELNAMESUFFIX, LogLevel.LOG_ERROR).ToString();
			int intVal;
			if (!int.TryParse(value, out intVal))
			{
				intVal = LogLevel.LOG_ERROR;
			}
			return intVal;
		}
		/// <summary>
		/// Helper for Constructor Gets Log Directory from the registry return empty if not setin registry
		/// </summary>
		/// <returns>Log directory</returns>
		private string helperGetLogDirectory()
		{
			return (String)_logLevelKey.GetValue(EVLOGDIR, "");
		}
		/// <summary>
		/// Helper for Constructor Gets Log max file size from the registry
		/// return default if not setin registry, each log file doesnt exceed 5MB if not
		/// specified
		/// </summary>
		/// <returns>Maximum log file size in MB</returns>
		private int helperGetLogFileSize()
		{
			// The size is in megabytes, read from app_MAXLOGFILESIZE, and is 5 when missing or not
			// an integer.
			string value = _logLevelKey.GetValue(ApplicationName + LOGFILESIZENAMESUFFIX, DEFAULTLOGFILESIZE).ToString();
			int intVal;
			if (!int.TryParse(value, out intVal))
			{
				intVal = DEFAULTLOGFILESIZE;
			}
			return intVal;
		}

		/// <summary>
		/// Helper for Constructor Gets maximum log file count from the registry return default if not setin registry
		/// </summary>
		/// <returns>Maximum number of log files</returns>
		private int helperGetLogFileNumbers()
		{
			// This is the number of backups kept beside the current file, read from
			// app_MAXLOGFILEBACKUPS, and is 1 when missing or not an integer.
			string value = _logLevelKey.GetValue(ApplicationName + LOGFILECOUNTNAMESUFFIX, DEFAULTMAXLOGFILES).ToString();
			int intVal;
			if (!int.TryParse(value, out intVal))
			{
				intVal = DEFAULTMAXLOGFILES;
			}
			return intVal;
		}


		/// <summary>ResetLogParameters Allow Reconfiguration of all the log parameters after changing the registry
		/// keys for this application</summary>
		public void ResetLogParameters()
		{
			// Reads through _logLevelKey, which only the registry constructor opens; on a logger
			// built from an explicit path it is null and the given values are kept.
			if (_logLevelKey == null)
			{
				return;
			}
			int logFileSize = helperGetLogFileSize();
			int maxLogFiles = helperGetLogFileNumbers();
			int newLogLevel = helperGetLogLevel();
			if (LogFileSize != logFileSize)
			{

				LogFileSize = logFileSize;
			}
			if (MaxLogFiles != maxLogFiles)
			{
				MaxLogFiles = maxLogFiles;
			}
			if (LogLevelValueValue != newLogLevel)
			{
				LogLevelValueValue = newLogLevel;
			}
		}

		#region IDisposable Members

		private bool _isDisposed = false;
		///
		/// Protected Implementation of Dispose pattern.
		///
		protected virtual void Dispose(bool disposing)
		{
			// Repeat calls do nothing. From the finalizer (disposing false) the stream is left
			// alone, since it may already have been finalised.
			if (!this._isDisposed)
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if (disposing)
				{
					// Dispose managed resources.
					if(_fileStream != null)
						_fileStream.Dispose();
				}
			}
			this._isDisposed = true;
		}


		public void Dispose()
		{
			// Dispose of unmanaged resources.
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		~FileLogManagedLogger()
		{
			Dispose(false);
		}

		#endregion
	}
}
