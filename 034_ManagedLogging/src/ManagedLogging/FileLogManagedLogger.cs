using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Threading;
using System.Security.AccessControl;

namespace ManagedLogging
{
    /// <summary>
    ///		File-based logging implementation of the ManagedLogger
    /// </summary>
    internal class FileLogManagedLogger : IDisposable
    {
        #region Constants

        /// <summary>
        /// Default string not present
        /// </summary>
        public const String DEFAULTSTRING = "###";

        //Log file info strings
        private const String MACHINEBANNER      = "Machine";
        private const String MODULEBANNER       = "Module";
        private const String DRARANORBANNER   = "Draranor";
        private const String PRODUCTVERSIONBANNER = "Product Version";
        private const String OSVERSIONBANNER    = "OS Version";
        private const String DATEBANNER         = "Date";

        /// <summary>
        ///     Speical case to log location for non product plugins and standalone applications
        /// 
        ///     LOGDIR in the registry will give the actual directory where the log files are to be saved
        /// </summary>
        private const string EVLOGDIR                       = "dEVLOGDIR";

        //Constructor strings for regsitry values
        //For debug logging constuctor
        private const string LOGLEVELNAMESUFFIX             = "_DEBUGLEVEL";
        //For File Size
        private const string LOGFILESIZENAMEPREFIX          = "nMAXLOGFILESIZE_";
        private const string LOGFILESIZENAMESUFFIX          = "_MAXLOGFILESIZE";
        /// <summary>
        /// Size is in megabytes, read from "&lt;ApplicationName&gt;_MAXLOGFILESIZE". With 5,
        /// rotation starts once the file passes 5 * 1024 * 1024 = 5,242,880 bytes.
        /// </summary>
        private const Int32 DEFAULTLOGFILESIZE              = 5;
        //For File Backups
        private const string LOGFILECOUNTNAMEPREFIX         = "nMAXLOGFILECOUNT_";
        private const string LOGFILECOUNTNAMESUFFIX         = "_MAXLOGFILEBACKUPS";
        /// <summary>
        /// Number of numbered backups kept, read from "&lt;ApplicationName&gt;_MAXLOGFILEBACKUPS".
        /// With 1, only App_1.log survives a rotation.
        /// </summary>
        private const Int32 DEFAULTMAXLOGFILES              = 1;
        //The log format
        private const string LOGLINEFORMAT                  = "{0,-5} {1,-5} {2} {3,-3} {4} {5} --- {6}";

        #endregion
        #region Class Members
        //The LogLevel Registry key object
        private RegistryKey             _logLevelKey;
        //The name of the Registry Value entry that hold the Logging Level
        private string                  _logLevelValueName;
        //The value of the Registry entry that hold the Logging Level
        private int                     _logLevelValue;
        //Determines whether or not to update logging level from the Registry key
        private bool                    _updateFromRegistry;
        //The name of the Logging File
        private string                  _logFileName;
        //The file stream for the logging file
        private StreamWriter            _fileStream;
        //The name of the application - this is used to get the registry keys
        private string                  _applicationName;
        //The log file attributes
        private int                     _logFileSize;
        private System.IO.FileInfo      _fInfo;
        private string                  _logFileDir;
        private int                     _maxLogFiles;

        /// <summary>
        /// None keeps one writer open between messages. Any other value reopens and closes the file
        /// for every line, so other processes can append between writes. The FileStream itself
        /// always opens with FileShare.ReadWrite.
        /// </summary>
        private FileShare _accessMode = FileShare.ReadWrite;
        //Private Variable used for the dispose pattern
        private bool _isDisposed = false;
        private static readonly object fileLock = new object();
        #endregion

        #region Properties
        public RegistryKey LogLevelKey
        {
            get { return _logLevelKey; }
        }

        public string LogLevelValueName
        {
            get { return _logLevelValueName; }
            set { _logLevelValueName = value; }
        }

        public int LogLevelValueValue
        {
            get { return _logLevelValue; }
            set { _logLevelValue = value; }
        }

        public bool UpdateFromRegistry
        {
            get { return _updateFromRegistry; }
            set { _updateFromRegistry = value; }
        }

        public string LogFileName
        {
            get { return _logFileName; }
            // ".log" is appended unless the value already ends with it, and the check is
            // case-sensitive: "App" becomes "App.log", while "App.LOG" becomes "App.LOG.log". A
            // null value throws.
            set 
            {
                //check if ending with .log
                
                if(value.EndsWith(".log"))
                {
                    _logFileName = value;
                }
                else
                {
                    _logFileName =  value +".log";
                }
            }
        }

        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public int LogFileSize
        {
            get { return _logFileSize; }
            set { _logFileSize = value; }
        }

        public int MaxLogFiles
        {
            get { return _maxLogFiles; }
            set { _maxLogFiles = value; }
        }

        public FileShare AccessMode
        {
            get { return _accessMode; }
            set
            {
                if ( value == FileShare.None && _accessMode != FileShare.None && _fInfo != null )
                    _fileStream = new StreamWriter(new FileStream(_fInfo.FullName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
                else if ( value != FileShare.None && _accessMode == FileShare.None && _fileStream != null )
                    _fileStream.Close();
                _accessMode = value;
            }
        }
        #endregion

        #region Mutex Methods

        //The application information and control
        internal static string DRARANOR;
        internal static string GXVERSION;
        private Mutex _myMutex;
        /// <summary>
        /// Opened lazily by application name, so every logger for the same application shares one
        /// named mutex. If it does not exist, it is created with full control for the current
        /// account only.
        /// </summary>
        public Mutex MyMutex
        {
            get
            {
                if (_myMutex == null)
                {

                    bool mutexNotAccessible = false;
                    bool createNewMutex = false;

                    try
                    {
                        _myMutex = Mutex.OpenExisting(_applicationName);
                    }

                    //The mutex can not be accessed, log as an ERROR into the Event Viewer..
                    catch (WaitHandleCannotBeOpenedException ne)
                    {
                        mutexNotAccessible = true;

                        // SourceExists and CreateEventSource need rights to read, and for creation
                        // to write, the event log registration. The source "Galaxy" is registered
                        // under the "ManagedLogger" log.
                        if (!EventLog.SourceExists("Galaxy"))
                        {
                            EventLog.CreateEventSource("Galaxy", "ManagedLogger");
                        }

                        EventLog eventLog = new EventLog();
                        eventLog.Source = "Galaxy";

                        eventLog.WriteEntry(
                            string.Format(
                                "\r\n\r\n_Message={0}\r\n\r\n_Stack={1}",
                                ne.Message, ne.StackTrace
                                ),
                            EventLogEntryType.Error
                        );
                    }
                    catch (UnauthorizedAccessException le)
                    {

                        if (!EventLog.SourceExists("Galaxy"))
                        {
                            EventLog.CreateEventSource("Galaxy", "ManagedLogger");
                        }

                        EventLog eventLog = new EventLog();
                        eventLog.Source = "Galaxy";

                        eventLog.WriteEntry(
                            string.Format(
                                "\r\n\r\n_Message={0}\r\n\r\n_Stack={1}",
                                le.Message, le.StackTrace
                                ),
                            EventLogEntryType.Error
                        );

                        throw le;
                    }

                    if (mutexNotAccessible)
                    {

                        MutexSecurity msec = new MutexSecurity();
                        MutexAccessRule myAccessRule = new MutexAccessRule(Environment.UserDomainName + "\\" + Environment.UserName, MutexRights.FullControl, AccessControlType.Allow);
                        msec.AddAccessRule(myAccessRule);

                        _myMutex = new Mutex(true, _applicationName, out createNewMutex, msec);

                        // false means another process created the mutex between the failed open
                        // and this create, so the getter reports the failure and throws.
                        if (!createNewMutex)
                        {
                            ApplicationException appEx = new ApplicationException("Cannot log message.");

                            if (!EventLog.SourceExists("Galaxy"))
                            {
                                EventLog.CreateEventSource("Galaxy", "ManagedLogger");
                            }

                            EventLog eventLog = new EventLog();
                            eventLog.Source = "Galaxy";

                            eventLog.WriteEntry(
                              string.Format(
                                  "\r\n\r\n_Message={0}\r\n\r\n_Stack={1}",
                                  appEx.Message, appEx.StackTrace
                              ),
                              EventLogEntryType.Error
                          );

                            throw appEx;
                        }

                    }

                    if (createNewMutex)
                    {
                        _myMutex.ReleaseMutex();
                    }
                }

                return _myMutex;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The HKLM subkey must exist. OpenSubKey returns null for a missing key, and the registry
        /// reads below then throw. The level stays 1 until the registry is read at the end.
        /// </summary>
        internal FileLogManagedLogger(string logLevelRegKey, string applicationName)
        {
            //Get the logging levels
            _logLevelKey = Registry.LocalMachine.OpenSubKey(logLevelRegKey);
            _logLevelValue = 1;
            _updateFromRegistry = true;

            //Remember the file name
            this.LogFileName = applicationName;
            this.ApplicationName = applicationName;
            
            string logFilePath    = helperGetLogDirectory();
            _logFileDir = logFilePath;

            // The directory value "dEVLOGDIR" defaults to string.Empty, so a missing value ends
            // here with an exception.
            if ( logFilePath == null || logFilePath.Length == 0 )
            {
                throw new ApplicationException("Unable to get the CV Log Directory from the registry, please recheck the installation");
            }

            // E.g. "C:\Logs" and "App" give "C:\Logs\App.log".
            logFilePath = logFilePath + System.IO.Path.DirectorySeparatorChar + this.LogFileName;

            if ( !System.IO.Directory.Exists(_logFileDir) )
            {
                System.IO.Directory.CreateDirectory(_logFileDir);
            }

            // The banner is written only when the file is new; an existing file is appended to
            // without one.
            if ( ! System.IO.File.Exists(logFilePath) )
            {
                // The 64-byte buffer and WriteThrough push each flush straight to disk.
                // FileMode.Append is allowed only together with FileAccess.Write.
                _fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
                _fInfo      = new System.IO.FileInfo(logFilePath);

                WriteLogBanner();

                // In shared mode the writer is closed right after the banner and reopened for each
                // message.
                if ( _accessMode != FileShare.None )
                    _fileStream.Close();
            }
            else
            {
                if ( _fInfo == null ) _fInfo = new System.IO.FileInfo(logFilePath);

                if ( _accessMode == FileShare.None ) _fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
            }

            //Get the max log file size
            this.LogFileSize    = helperGetLogFileSize();
            //Get the max log file count
            this.MaxLogFiles    = helperGetLogFileNumbers();
            //Get the log level
            this.LogLevelValueValue = helperGetLogLevel();
        }

        /// <summary>
        /// Every setting comes from the arguments. _logLevelKey stays null, so ResetLogParameters
        /// keeps the given values.
        /// </summary>
        internal FileLogManagedLogger(string logFilePath, string applicationName, int logLevel, int maxLogFiles, int logFileSize)
        {    
            //Get the logging levels
            _logLevelValue = logLevel;

            //Remember the file name
            this.LogFileName = applicationName;
            this.ApplicationName = applicationName;
            
            this._logFileDir = logFilePath;

            if (string.IsNullOrEmpty(logFilePath))
            {
                throw new ApplicationException("Unable to get the CV Log Directory from the registry, please recheck the installation");
            }

            logFilePath = logFilePath + System.IO.Path.DirectorySeparatorChar + this.LogFileName;

            if ( !System.IO.Directory.Exists(_logFileDir) )
            {
                System.IO.Directory.CreateDirectory(_logFileDir);
            }

            if ( ! System.IO.File.Exists(logFilePath) )
            {
                _fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
                _fInfo      = new System.IO.FileInfo(logFilePath);

                WriteLogBanner();

                if (_accessMode != FileShare.None)
                    _fileStream.Close();
            }
            else
            {
                if ( _fInfo == null ) _fInfo = new System.IO.FileInfo(logFilePath);

                if ( _accessMode == FileShare.None ) _fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
            }

            //Get the max log file size
            this.LogFileSize    = logFileSize;
            //Get the max log file count
            this.MaxLogFiles    = maxLogFiles;
            //Get the log level
            this.LogLevelValueValue = logLevel;
        }

        /// <summary>
        /// Logs the message to a file with the given logging level
        /// </summary>
        /// <param name="formatString">Message to be written</param>
        internal void Log(int level, string formatString, params object[] argList)
        {
            // "###" fills the module and function columns, and job ID 0 also prints as "###".
            LogModuleFunction(level, DEFAULTSTRING, DEFAULTSTRING, 0, formatString, argList);
        }

        internal void LogModuleFunction(int level, string moduleName, string functionName, ulong jobId, string formatString, params object[] argList)
        {
            // Every SystemException is swallowed, including IO, format and null errors, so logging
            // never throws to the caller; a failing line is simply lost.
            try
            {
                // A message is written when its level is at or below the configured one.
                // Configured 3 writes levels 1 to 3, and configured 0 blocks every level above 0.
                if ( LogLevelValueValue >= level )
                {
                    //take a lock and write to the file
                    lock ( this )
                    {
                        //check the size of the file
                        _fInfo.Refresh();
                        // Computed in int. A LogFileSize of 2048 or more wraps (2048 * 1024 * 1024
                        // = -2147483648), so keep it below 2048.
                        if ( _fInfo.Length > _logFileSize * 1024 * 1024 )
                        {
                            // The held writer must be closed before rotating. Its share mode lacks
                            // Delete, so the File.Move of the live file would fail while it is
                            // open.
                            if ( _accessMode == FileShare.None ) _fileStream.Close();


                            this.ReAdjustLogFiles();
                    
                            string logFilePath = this._logFileDir + System.IO.Path.DirectorySeparatorChar + this.LogFileName;

                            _fileStream = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
                            _fInfo      = new System.IO.FileInfo(logFilePath);

                            // Every file started by rotation opens with a banner.
                            WriteLogBanner();
                        }
                        else
                        {
                            // FileInfo.ToString returns the path it was created with, so this
                            // reopens the same live file.
                            if ( _accessMode != FileShare.None ) _fileStream = new StreamWriter(new FileStream(_fInfo.ToString(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 64, FileOptions.WriteThrough), Encoding.UTF8);
                        }

                        // Job ID 0 prints "###" in the job column instead of a number.
                        if (jobId == 0)
                        {
                            // The quoted separators keep "/" and ":" fixed under any culture, e.g.
                            // "03/07 14:05:09", with no year. A literal "{" in formatString throws
                            // FormatException, which drops the line.
                            _fileStream.WriteLine(
                                string.Format(
                                    LOGLINEFORMAT,
                                    new object[] {
                                    this.GetCurrentProcessId(),
                                    this.GetCurrentThreadId(),
                                    System.DateTime.Now.ToString("MM'/'dd HH':'mm':'ss"),
                                    DEFAULTSTRING,
                                    moduleName,
                                    functionName,
                                    string.Format(formatString, argList)
                                }
                                )
                            );
                        }
                        else
                        {
                            _fileStream.WriteLine(
                                string.Format(
                                    LOGLINEFORMAT,
                                new object[]{
                                    this.GetCurrentProcessId(),
                                    this.GetCurrentThreadId(),
                                    System.DateTime.Now.ToString("MM'/'dd HH':'mm':'ss"),
                                    jobId,
                                    moduleName,
                                    functionName,
                                    string.Format(formatString, argList)
                                }
                                )
                            );
                        }

                        // The flush is needed after every line because the writer may stay open in
                        // exclusive mode.
                        _fileStream.Flush();

                        if (_accessMode != FileShare.None)
                        {
                            _fileStream.Close();
                        }

                    }
                }
            }
            catch (SystemException)
            {
                //catch any system exceptions we get but don't do anything
                //cant afford to throw an exception in the logging
            }
        }

        /// <summary>
        /// Shifts backups upward from the highest index so that nothing is overwritten before it
        /// moves. With MaxLogFiles 3: App_2→App_3, App_1→App_2, then App.log→App_1. Delete comes
        /// first because File.Move fails if the target exists, and deleting a missing file does not
        /// throw. With MaxLogFiles 1 or less, the loop is skipped and only App_1 is replaced.
        /// </summary>
        internal void ReAdjustLogFiles()
        {
            // Backup names come from LogFileName without its ".log": "App" gives App_1.log,
            // App_2.log and so on.
            string logFilePath = this._logFileDir + System.IO.Path.DirectorySeparatorChar + this.LogFileName.Substring(0, this.LogFileName.Length - 4);

            int currentLogId = this.MaxLogFiles - 1;

            while ( currentLogId > 0 )
            {
                if ( System.IO.File.Exists(logFilePath + "_" + currentLogId.ToString() + ".log") )
                {
                    System.IO.File.Delete(logFilePath + "_" + (currentLogId + 1).ToString()  + ".log");
                    System.IO.File.Move(logFilePath + "_" + currentLogId.ToString() + ".log",logFilePath + "_" + (currentLogId + 1).ToString() + ".log");
                }

                currentLogId --;
            }

            if ( System.IO.File.Exists(logFilePath + ".log"))
            {
                System.IO.File.Delete(logFilePath + "_" + "1.log");
                System.IO.File.Move(logFilePath + ".log",logFilePath + "_" + "1.log");
            }
        }

        /// <summary>
        /// Logs the message to a file with the logging level <see cref="LogLevel.LOG_ERROR"/>
        /// </summary>
        /// <param name="formatString">Message to be written</param>
        internal void Log(string formatString, params object[] argList)
        {
            // Level 1 is LOG_ERROR, so these lines appear at every configured level except 0.
            LogModuleFunction(1, DEFAULTSTRING, DEFAULTSTRING, 0, formatString, argList);
        }

        internal string GetCurrentThreadId()
        {
            // This is the managed thread ID, which is not the operating system thread ID.
            return System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
        }

        internal string GetCurrentProcessId()
        {
            return Process.GetCurrentProcess().Id.ToString();
        }

        /// <summary>
        /// Writes the Banner into the log file
        /// </summary>
        private void WriteLogBanner()
        {

            //Write the Banner Method for Start of the Class

            //Get the relevant data items in the banner
            string machineName  = System.Environment.MachineName;
            // Takes the part after the last separator; a plain "App.log" is kept whole.
            string moduleName   = _logFileName.Substring(_logFileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar)+1);
            // DRARANOR and GXVERSION must be non-null before the first banner, because their
            // lengths are read below.
            string appDraraNor = FileLogManagedLogger.DRARANOR;
            string gxVer        = FileLogManagedLogger.GXVERSION;
            string osVer        = System.Environment.OSVersion.VersionString;
            string dtString     = System.DateTime.Now.ToShortDateString();

            StringBuilder bannerMachine    = new StringBuilder(" " + MACHINEBANNER);
            StringBuilder bannerModule     = new StringBuilder(" " + MODULEBANNER);
            StringBuilder bannerDraranor = new StringBuilder(" " + DRARANORBANNER);
            StringBuilder bannerGxVersion  = new StringBuilder(" " + PRODUCTVERSIONBANNER);
            StringBuilder bannerOSVersion  = new StringBuilder(" " + OSVERSIONBANNER);
            StringBuilder bannerDate       = new StringBuilder(" " + DATEBANNER);

            //get max fieldname
            int maxNameLen = bannerMachine.Length;
            // Every label has a leading space. The longest is " Product Version" at 16 characters,
            // which sets the padding width.
            maxNameLen = (bannerModule.Length > maxNameLen)? bannerModule.Length: maxNameLen;
            maxNameLen = (bannerDraranor.Length > maxNameLen)? bannerDraranor.Length: maxNameLen;
            maxNameLen = (bannerGxVersion.Length > maxNameLen)? bannerGxVersion.Length: maxNameLen;
            maxNameLen = (bannerOSVersion.Length > maxNameLen)? bannerOSVersion.Length: maxNameLen;
            maxNameLen = (bannerDate.Length > maxNameLen)? bannerDate.Length: maxNameLen;

            //get the max string length
            int maxStrLen = machineName.Length;
            maxStrLen = (moduleName.Length > maxStrLen)? moduleName.Length : maxStrLen;
            maxStrLen = (appDraraNor.Length > maxStrLen)? appDraraNor.Length : maxStrLen;
            maxStrLen = (gxVer.Length > maxStrLen)? gxVer.Length: maxStrLen;
            maxStrLen = (osVer.Length > maxStrLen)? osVer.Length: maxStrLen;
            maxStrLen = (dtString.Length > maxStrLen)? dtString.Length: maxStrLen;

            // characters in the midle block
            int midLineLen = maxStrLen + maxNameLen + 20; //actual length of the line is 21 more

            //write the starting lines
            for ( int counter = 0 ; counter < midLineLen ; counter ++ ) { _fileStream.Write('*'); }
            // Border lines are maxStrLen + maxNameLen + 20 asterisks followed by a space; e.g. a
            // 30-character value with the 16-character label gives 66.
            _fileStream.WriteLine(' ');

            //write the entries
            this.helperBannerWrite(ref bannerMachine,maxNameLen,machineName);
            this.helperBannerWrite(ref bannerModule,maxNameLen,moduleName);
            this.helperBannerWrite(ref bannerDraranor,maxNameLen, appDraraNor);
            this.helperBannerWrite(ref bannerGxVersion, maxNameLen, gxVer);
            this.helperBannerWrite(ref bannerOSVersion, maxNameLen, osVer);
            this.helperBannerWrite(ref bannerDate, maxNameLen, dtString);

            //write the ending lines
            for ( int counter = 0 ; counter < midLineLen ; counter ++ ) { _fileStream.Write('*'); }
            _fileStream.WriteLine(' ');

        }

        /// <summary>
        /// Does the inner looping for the banner writing.
        /// </summary>
        /// <param name="fieldMaxLength">The length of the fieldname than as to be printed</param>
        /// <param name="fieldName">The in-out parameter that has the field name and the updated field name</param>
        /// <param name="valueString">The string that has to be printed</param>
        private void helperBannerWrite(ref StringBuilder fieldName,int fieldMaxLength, string valueString)
        {
            // The label is padded in place to fieldMaxLength, so the caller's builder grows as
            // well. E.g. " Date" becomes 16 characters before "\t: value".
            string midLine = "\t: ";
            string starLine = " ";
            if ( fieldName.Length < fieldMaxLength )
            {
                _fileStream.WriteLine( starLine +
                    fieldName.Append(' ',fieldMaxLength-fieldName.Length).ToString() +
                    midLine +  valueString
                    );
            }
            else
            {
                _fileStream.WriteLine( starLine +
                    fieldName.ToString() +
                    midLine +  valueString
                    );
            }
        }

        /// <summary>
        /// Gets the log level from the registry
        /// </summary>
        /// <returns></returns>
        private int helperGetLogLevel()
        {
            // Reads "<ApplicationName>_DEBUGLEVEL". Either a DWORD or a string works through
            // ToString; a missing or non-numeric value gives LOG_ERROR (1).
            string sLogLevel = _logLevelKey.GetValue( ApplicationName + LOGLEVELNAMESUFFIX, LogLevel.LOG_ERROR).ToString();

            int temp;

            if ( int.TryParse( sLogLevel, out temp )  == false )
            {
                temp = LogLevel.LOG_ERROR;
            }

            return temp;
        }

        /// <summary>
        /// Gets the log file directory from the registry
        /// </summary>
        /// <returns></returns>
        private string helperGetLogDirectory()
        {
            // The cast needs a string value; a DWORD stored here throws InvalidCastException.
            // GetValue expands REG_EXPAND_SZ values by default.
            return (string) _logLevelKey.GetValue(EVLOGDIR,string.Empty);
        }

        /// <summary>
        /// Helps in getting the LOGFILESIZE value
        /// </summary>
        /// <returns></returns>
        private int helperGetLogFileSize()
        {
            // A missing or non-numeric value falls back to 5 MB.
            var sLogFileSize = _logLevelKey.GetValue(ApplicationName + LOGFILESIZENAMESUFFIX, DEFAULTLOGFILESIZE).ToString();

            int temp;

            if (int.TryParse(sLogFileSize, out temp) == false)
            {
                temp = DEFAULTLOGFILESIZE;
            }

            return temp;
        }

        /// <summary>
        /// Helps in getting the LOGFILENUMBERS value
        /// </summary>
        /// <returns></returns>
        private int helperGetLogFileNumbers()
        {
            // A missing or non-numeric value falls back to one backup.
            string sMaxLogFiles = _logLevelKey.GetValue(ApplicationName + LOGFILECOUNTNAMESUFFIX,
                                                        DEFAULTMAXLOGFILES).ToString();

            int temp;

            if ( int.TryParse( sMaxLogFiles, out temp )  == false )
            {
                temp = DEFAULTMAXLOGFILES;
            }

            return temp;
            
        }

        /// <summary>
        /// Resets the Max Log File Size and Numbers
        /// </summary>
        public void ResetLogParameters()
        {
            // The values are re-read from the registry and take effect on the next write; the log
            // directory and file are not reopened. Without a registry key the given values stay.
            if ( _logLevelKey == null ) return;
            int logFileSize = this.helperGetLogFileSize();
            int maxLogFileNumbers = this.helperGetLogFileNumbers();
            int logLevel = this.helperGetLogLevel();

            if ( LogFileSize != logFileSize ) { LogFileSize = logFileSize ;}
            if ( MaxLogFiles != maxLogFileNumbers ) { MaxLogFiles = maxLogFileNumbers ; }
            if ( LogLevelValueValue != logLevel ) { LogLevelValueValue = logLevel; }

        }

        /// <summary>
        /// Dispose pattern implementation
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the writer is released. Passing false from the finalizer leaves it alone, since
            // it may already have been finalized.
            if (!this._isDisposed)
            {
                if (disposing)
                {
                    if (_fileStream != null)
                        _fileStream.Dispose();

                }
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Calls the disposable dispose pattern in the object
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.  
            Dispose(true);

            // Skips the finalizer once the writer has been released explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~FileLogManagedLogger()
        {
           Dispose(false);
        }
        #endregion


    }
}
