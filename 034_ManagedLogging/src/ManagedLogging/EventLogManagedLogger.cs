using System;
using System.Diagnostics;

namespace ManagedLogging
{
    /// <summary>
    ///		Event Logging implementation of the ManagedLogger
    /// </summary>
    internal class EventLogManagedLogger
	{
        #region Constants

        /// <summary>
        ///     Name of the event log
        /// </summary>
        public const string APPLICATIONEVENTLOG = "Application";
        #endregion
        #region Class Members
        //The event logger
        private EventLog _eventLog = null;
       
        //The source of the logging - Event Log

        /// <summary>
        ///     Name of the event source
        /// </summary>
        private string _logSourceName;

        //Event logger inited
        /// <summary>
        ///     Event Logger initialized
        /// </summary>
        private bool _eventLoggerInited = false;
        #endregion

        #region Properties
        /// <summary>
        /// The log source name
        /// </summary>
        public string LogSourceName
        {
            get { return _logSourceName; }
            set
            {
                _logSourceName = value;
                // Assigning a name here enables LogEvent writes, and the name becomes the
                // EventLog's Source.
                _eventLog.Source = value;
                _eventLoggerInited = true;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public EventLogManagedLogger(string logSourceName)
        {
            _eventLog = new EventLog();
            // A null or empty name leaves Source unset on the EventLog.
            if (  logSourceName != null && logSourceName.Length > 0 )
            {
                //Remember the values
                _logSourceName = logSourceName;
                _eventLog.Source = logSourceName;
                _eventLoggerInited = true;
            }

            if ( _eventLoggerInited == true )
            {
                if (!EventLog.SourceExists(_logSourceName))
                {
                    EventLog.CreateEventSource(_logSourceName, APPLICATIONEVENTLOG);
                }
            }

        }

        /// <summary>
        /// Logs the Given message
        /// </summary>
        /// <param name="eventString"></param>
        public void LogEvent(string eventString, EventLogEntryType logEntryType)
        {

            // Entries are dropped silently until a source name has been assigned.
            if (_eventLoggerInited == true)
            {
                _eventLog.WriteEntry(eventString,logEntryType);
            }
        }

        /// <summary>
        /// Windows event IDs must be 0 to 65535; WriteEntry throws ArgumentException outside that
        /// range.
        /// </summary>
        public void LogEvent(string eventString, EventLogEntryType logEntryType, Int32 eventId)
        {

            if (_eventLoggerInited == true)
            {
                _eventLog.WriteEntry(eventString, logEntryType, eventId);
            }
        }
        #endregion
    }
}
