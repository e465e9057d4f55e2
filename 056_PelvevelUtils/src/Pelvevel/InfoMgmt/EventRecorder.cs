using System;
using ManagedLogging;

namespace Pelvevel.InfoMgmt
{
    /// <summary>
    /// Basic Event Logging system push to an NT event Log filesystem
    /// </summary>

    public class EventRecorder
	{
		/// <summary>
		/// Set after the first fallback write, so each instance writes at most one event-log entry
		/// however many logging calls fail later.
		/// </summary>
		public bool m_EventLogged;
		public ManagedLogging.ManagedLogger logger;

		/// <summary>
		/// Base class constructor.
		/// </summary>

		public EventRecorder()
		{
			// The parameterless overload does nothing, so logger stays null until
			// Initialize(focus, application, isShared) is called; until then every logging method
			// falls back to the event log.
			Initialize();
		}

        public void Initialize()
        {
        }

        /// <summary>
        /// Setting Focus before the three-argument Initialize throws, because logger is still null
        /// and this setter has no try/catch.
        /// </summary>
        public string Focus
        {
            set
            {
                logger.Focus = value;
            }
        }

        /// <summary>
        /// Changes both the application name and the log file name; unlike Initialize, it does not
        /// call logger.Initialize again.
        /// </summary>
        public string AppName
        {
            set
            {
                logger.LoggerApplicationName = value;
                logger.LogFileName = value;
            }
        }

        /// <summary>
        /// Creates a new logger on every call, replacing any earlier one together with its Focus
        /// and AppName settings.
        /// </summary>
        public void Initialize(string focus, string application, bool isShared)
        {
            logger = new ManagedLogging.ManagedLogger();
            logger.Focus = focus;
            logger.LoggerApplicationName = application;
            // LoggerApplicationName is assigned before logger.Initialize(application), and
            // LogFileName after it.
            logger.Initialize(application);
            logger.LogFileName = application;

            logger.setAccessMethodShared(isShared);

        }

        /// <summary>
        /// writes a debug message to the logger. Intended for internal use
        /// </summary>
        /// <param name="message"> the message to publish to the logger
        public void debug(string umessage, params object[] argList)
        {
            try
            {
                logger.Log(umessage, argList);

            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
        }

        /// <summary>
        /// writes a debug message to the logger. Intended for internal use
        /// </summary>
        /// <param name="message"> the message to publish to the logger

        public void DebugJob(string function, ulong jobID, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(function, jobID, umessage, argList);

            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
        }


        /// <summary>
        /// writes a debug message to the logger. Intended for internal use
        /// </summary>
        /// <param name="message"> the message to publish to the logger

        public void DebugJob( int DebugLvl, string function, ulong jobID, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction( DebugLvl, function, jobID, umessage, argList);

            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
        }


        
		/// <summary>
        /// writes a debug message to the logger. Intended for internal use
		/// </summary>
		/// <param name="message"> the message to publish to the logger
    
        public void Debug(string function, string umessage, params object[] argList)
		{
            try
            {
                // Calls without a job pass job ID 0 to LogFunction.
                logger.LogFunction(function, 0, umessage, argList);

            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
		}

		/// <summary>
        /// writes a debug message to the logger. Intended for internal use
		/// </summary>
		/// <param name="message"> the message to publish to the logger
		public void DebugLvl(string function, int DebugLvl, string umessage, params object[] argList)
		{
            try
            {
                logger.LogFunction(DebugLvl, function, 0, umessage, argList);
            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
		}

        public void DebugLvl(string function, int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            try
            {
                logger.LogFunction(DebugLvl, function, JobId, umessage, argList);
            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
        }

		/// <summary>
        /// writes a debug message to the logger. Intended for internal use
		/// </summary>
		/// <param name="message"> the message to publish to the logger
		public void debugLvl(int DebugLvl, string umessage, params object[] argList)
		{
            try
            {
                logger.Log(DebugLvl, 0, umessage, argList);

            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
		}

        public void debugLvl(int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            try
            {
                logger.Log(DebugLvl, JobId, umessage, argList);
            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
        }

		/// <summary>
        /// writes an Error message to the logger. Intended for internal use
		/// </summary>
		/// <param name="message"> the message to publish to the logger
		public void Error(string function, string umessage, params object[] argList)
		{
            try
            {
                // Errors are written at level 1 with job ID 0.
                logger.LogFunction(1, function, 0, umessage, argList);
            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
		}
		/// <summary>
        /// writes an Error message to the logger. Intended for internal use
		/// </summary>
		/// <param name="message"> the message to publish to the logger
		public void error(string umessage, params object[] argList)
		{
            try
            {
                // Goes to the same Log(message, args) overload as debug, with no level argument.
                logger.Log(umessage, argList);
            }
            catch (Exception e)
            {
                logEventViewer(e);
            }
		}

		public int GetLogLevel()
		{
				// Not guarded: this throws if the three-argument Initialize has not run, instead
				// of falling back to the event log.
				return logger.GetLogLevel;
		}

        /// <summary>
        /// Fallback when a logging call throws; writes the process name and stack trace, not the
        /// exception message.
        /// </summary>
        void logEventViewer(Exception ex)
        {
            if (m_EventLogged == false)
            {
                // Writes under the source "SearchVault"; an exception thrown here is not caught
                // inside this method.
                System.Diagnostics.EventLog.WriteEntry("SearchVault",
                    String.Format("Exception thrown : [{0}], Stack Trace: [{1}]"
                                    , System.Diagnostics.Process.GetCurrentProcess().ProcessName
                                    , ex.StackTrace
                    ), System.Diagnostics.EventLogEntryType.Warning);

                m_EventLogged = true;
            }
        }
	}// end of EventRecorder class
}
