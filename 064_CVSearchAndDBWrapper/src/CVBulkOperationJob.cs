/*
 * Runs one bulk operation as a job. The constructor sets up job-scoped logging and the database
 * settings. doOperation then rebuilds a ComplianceDirector from the serialized text in
 * CompDirectorObject and hands it, with the job ID, to a ServiceRequest. That same ServiceRequest
 * is kept for the life of the job, so the quit signal and the two read-back methods all act on the
 * state SubmitOperation leaves behind. Call the constructor, then doOperation, then
 * ShouldMarkStatusAsJob or GetSearchHits to read what the submission recorded.
 */
using System;
using System.Security;
using System.Net.Security;
using System.ServiceModel;
using Diagnostics;
using DM2WebBusiness;
using DM2WebLib;
using DM2WebDB;
using DM2WebLib.Utils;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using DM2ContentIndexingDataContract;
using DM2ContentIndexingMsg;

namespace CVSearchAndDBWrapper
{
    public class CVBulkOperationJob
    {
        private Logger m_logger;
        private CVSearchAndDBParams m_Params;
        private ServiceRequest service;
        /// <summary>
        /// Public flag set by OperationOnQuitFlagSet; nothing in this class clears it, so once true
        /// it stays true.
        /// </summary>
        public bool isQuitflagenabled;

        public CVBulkOperationJob(CVSearchAndDBParams p_params) {
            m_Params = p_params;
            init();
        }

        private void init() {
            MethodTrace.GetFullyQualifiedMethodName();
            // JobID is an int cast to UInt64 here, so in an unchecked context a negative ID such
            // as -1 is logged as 18446744073709551615.
            LogUtil.Initialize(m_Params.ApplicationName, m_Params.Focus, true, (UInt64)m_Params.JobID);
            EvDebugDM2Wrapper ev = LogUtil.getLogger();
            m_logger = new Logger(ev);
            service = new ServiceRequest();
            // Pushes the connection strings, staging path, web client host and focus into dmConf
            // before any submission can reach the database.
            dmConf.SetDBInfo(m_Params.CSConnectionString, m_Params.DM2ConnectionString, m_Params.DM2StagingPath, m_Params.DM2WebClientHostName, m_Params.Focus);
        }

        public bool doOperation() {
            string TimedPerfName = "CVBulkOperationJob:doOperation";
            bool submited = false;
            try
            {
                string dataFromFile = m_Params.CompDirectorObject;             
                ComplianceDirector compliDirObj = Helper.getCompDireObj(dataFromFile);
                // A null result means the text could not be turned back into an object; the method
                // then returns false without calling the service.
                if (compliDirObj == null)
                {
                    Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, " UnSerialization failed for complianceDirector");
                    return submited;
                }
                else
                {
                    submited = service.SubmitOperation(compliDirObj, m_Params.JobID);
                }
            }
            catch (Exception e) {
                // Any exception from rebuilding or submitting is logged and swallowed, so the
                // caller only ever sees false.
                Logger.instance().logException(TimedPerfName, e);
            }
            return submited;
        }

        public void OperationOnQuitFlagSet() {
            string TimedPerfName = "CVBulkOperationJob:OperationOnQuitFlagSet"; ;
            isQuitflagenabled = true;
            Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, "**************QUIT FLAG SET**************");
            // The delegate belongs to the ServiceRequest and may be unset; then the quit is only
            // logged, though isQuitflagenabled is still set.
            if (service.delgSetQuitFlag != null) {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID," Passing Quit Flag signal to delegate method.");
                service.delgSetQuitFlag();
            }
            else {
                Logger.instance().DebugLvl(TimedPerfName, (int)LogLevel.SEVERE, (ulong)m_Params.JobID, " Cannot Pass Quit Flag signal to delegate method, as it is not initialized.");
            }
        }
        /// <summary>
        /// Reads a value the ServiceRequest holds after SubmitOperation; false when no service
        /// exists.
        /// </summary>
        public bool ShouldMarkStatusAsJob()
        {
            bool isJobBeenQueued=false;
            if (service != null)
            {
                isJobBeenQueued = service.considerStatusAsJob;
            }
          return isJobBeenQueued;    
        }

        /// <summary>
        /// Reads the hit count the ServiceRequest holds after SubmitOperation; 0 when no service
        /// exists.
        /// </summary>
        public Int64 GetSearchHits()
        {
            Int64 noOfSearchHits = 0;
            if (service != null)
            {
                noOfSearchHits = service.searchHits;
            }
            return noOfSearchHits;
        }
    }
}
