/*
 * Wraps one ManagedLogger per instance, passing focus, job id and initialization through to it and
 * exposing logging calls that tag messages with a function name, a job id and a level. Overloads
 * that take no job id use the id stored by setJobId. getLogger keeps one shared static wrapper and
 * rebuilds it whenever the requested log file name differs, ignoring case, from the current
 * logger's. EvDebugHelper gives a parameterless entry point that delegates to LogUtil.getLogger.
 */
using System;
using ManagedLogging;
using XmlManagedMsg;
using System.Xml.Serialization;
using DM2WebLib.Utils;

namespace DM2WebLib
{
    public class EvDebugDM2Wrapper
    {

        /// <summary>
        /// Each constructor creates its own ManagedLogger, and every logging method forwards to it.
        /// </summary>
        private readonly ManagedLogger _logger;
        private static EvDebugDM2Wrapper _staticLoggerObject = null;    // Set to null only when not initializes

        private string _moduleName;

        // Log levels that 066 names; a message is written when the logger's level is at least this.
        public const int DM2_DEBUG_LEVEL_1 = 1, DM2_DEBUG_LEVEL_3 = 3, DM2_DEBUG_LEVEL_5 = 5, DM2_DEBUG_LEVEL_10 = 10;
        public const int DEBUG_LEVEL1 = 1, DEBUG_LEVEL2 = 2, DEBUG_LEVEL3 = 3, DEBUG_LEVEL5 = 5;
        /// <summary>
        /// Job id used by the overloads that take none. setJobId also pushes it to the logger, but
        /// the oJobId setter changes only this field.
        /// </summary>
        private ulong  _oJobId;

        public string ModuleName
        {
            get { if (null == _moduleName) _moduleName = ""; return _moduleName; }
            set { _moduleName = value; }
        }
        public int GetLogLevel()
        {
            return _logger.GetLogLevel;
        }
        public bool IsVerbose
        {
            // True at level 5 or higher: a level of 7 gives true, a level of 3 gives false.
            get { bool retBool = ( GetLogLevel() >= 5 ); return retBool; }
        }
        public bool IsLOG_10
        {
            get { bool retBool = (GetLogLevel() >= 10); return retBool; }
        }
        public bool IsLOG_WCF_DIAGNOSTIC
        {
            get { bool retBool = (GetLogLevel() >= 20); return retBool; }
        }

        public ulong oJobId
        {
            get { if (_oJobId < 0) _oJobId = 0; return _oJobId; }
            set { _oJobId = value; }
        }
        /// <summary>
        /// A null or empty applicationName falls back to the logger's own LoggerApplicationName. A
        /// SystemException from Initialize is swallowed, so the wrapper is still returned with its
        /// focus set.
        /// </summary>
        public EvDebugDM2Wrapper(string virtualMachine, string applicationName)
        {
            if (null == _logger)
            {
                _logger = new ManagedLogger();
            }
            _logger.Focus = virtualMachine;

            try
            {
                _logger.Initialize(((null == applicationName) || (0 == applicationName.Length)) ? _logger.LoggerApplicationName : applicationName);
            }
            catch (SystemException)
            {
                //Possible permission denied error
            }
        }
        /// <summary>
        /// Neither this constructor nor the parameterless one calls Initialize, so callers use
        /// initialize before logging.
        /// </summary>
        public EvDebugDM2Wrapper(string virtualMachine)
        {
            _logger = new ManagedLogger();
            _logger.Focus = virtualMachine;
        }
        public EvDebugDM2Wrapper()
        {
            _logger = new ManagedLogger();
        }

        public void setFocus(string virtualMachine)
        {
            _logger.Focus = virtualMachine;
        }
        public void setJobId(ulong oJobId)
        {
            _logger.JobId = oJobId;
            _oJobId = oJobId;

        }
        public void initialize(string applicationName)
        {
            _logger.Initialize(applicationName);
        }

        public void setAccessMethodShared(bool isShared)
        {
            _logger.setAccessMethodShared(isShared);
        }
        /// <summary>
        /// A null or empty name becomes "DM2Web", and focus comes from dmConf.getFocus() when the
        /// wrapper is built. For example, a call with "A" creates the wrapper, a later call with
        /// "a" returns the same one, and a call with "B" replaces it.
        /// </summary>
        public static EvDebugDM2Wrapper getLogger(string logfileName)
        {
            string log = logfileName;

            if (string.IsNullOrEmpty(logfileName))
            {
                log = "DM2Web";
            }

            if (null == _staticLoggerObject)
            {
                _staticLoggerObject = new EvDebugDM2Wrapper(dmConf.getFocus(), log);
            }

            // The comparison is against the logger's LogFileName rather than the name passed in
            // earlier, so a mismatch there also leads to a new wrapper.
            if( false == _staticLoggerObject._logger.LogFileName.Equals(log, StringComparison.CurrentCultureIgnoreCase) )
            {
                _staticLoggerObject = new EvDebugDM2Wrapper(dmConf.getFocus(), log);
            }

            return _staticLoggerObject;
        }

        public void ResetLogParameters()
        {
            if( null != _logger ) _logger.ResetLogParameters();
        }
        public void debug(string umessage, params object[] argList)
        {
            _logger.Log(umessage, argList);
        }
        public void DebugJob(string function, ulong jobID, string umessage, params object[] argList)
        {
            _logger.LogFunction(function, jobID, umessage, argList);
        }
        public void DebugJob(int DebugLvl, string function, ulong jobID, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, function, jobID, umessage, argList);
        }

        public void Debug(string function, string umessage, params object[] argList)
        {
            _logger.LogFunction(function, oJobId, umessage, argList);
        }

        /// <summary>
        /// The level is checked before the object is XML-encoded, so encoding is skipped when the
        /// message would not be written. A null object logs nothing.
        /// </summary>
        public void DebugLvl(string function, int DebugLvl, object xmlObj)
        {
            if (_logger.GetLogLevel >= DebugLvl && null != xmlObj)
            {
                // We should not have any exceptions here. Hence no need for try/catch
                    string encodedXmlStr = XMLEncoder.encode(xmlObj);

                    _logger.LogFunction(DebugLvl, function, oJobId, encodedXmlStr);
            }
            
         }

        public void DebugLvl(string function, int DebugLvl, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, function, oJobId, umessage, argList);
        }
        /// <summary>
        /// The long level is cast to int, so values outside the int range wrap.
        /// </summary>
        public void DebugLvl(string function, long DebugLvl, string umessage, params object[] argList)
        {
            _logger.LogFunction((int)DebugLvl, function, oJobId, umessage, argList);
        }
        public void DebugLvl(string function, int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, function, JobId, umessage, argList);
        }
        public void debugLvl(int DebugLvl, string umessage, params object[] argList)
        {
            _logger.Log(DebugLvl, oJobId, umessage, argList);
        }
        public void debugLvl(int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            _logger.Log(DebugLvl, JobId, umessage, argList);
        }

        /// <summary>
        /// Logs at level 1, the lowest named level, so the message is written at any logger level
        /// of 1 or more.
        /// </summary>
        public void Error(string function, string umessage, params object[] argList)
        {
            _logger.LogFunction(1, function, oJobId, umessage, argList);
        }
        
        /// <summary>
        /// Makes the same call as debug, with no level or function name.
        /// </summary>
        public void error(string umessage, params object[] argList)
	    {
            _logger.Log(umessage, argList);
        }

        /// <summary>
        /// Writes four level-1 lines: the message, the source, the inner exception formatted
        /// through its string form, and the stack trace.
        /// </summary>
        public void logException(string function, Exception exObj)
        {
            _logger.LogFunction(1, function, oJobId, "Exception Message [{0}]", exObj.Message);
            _logger.LogFunction(1, function, oJobId, "Exception Source [{0}]", exObj.Source);
            _logger.LogFunction(1, function, oJobId, "Exception InnerException [{0}]", exObj.InnerException);
            _logger.LogFunction(1, function, oJobId, "Exception StackTrace [{0}]", exObj.StackTrace);
        }
    }

    /**
     * This class makes it less intrusive to start using the logger code in any function
     **/
    public static class EvDebugHelper
    {
        //This is here for backword compatibilty!!!
        public static EvDebugDM2Wrapper getLogger()
        {
            return LogUtil.getLogger();
        }
    }
}
