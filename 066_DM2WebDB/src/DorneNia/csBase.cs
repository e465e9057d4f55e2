/*
 * Provides the data-access layer for the DorneNia database, along with builders for task and
 * schedule messages. Raw selects and prebuilt SqlCommands go through static helpers. Each helper
 * opens its own connection from dmConf and retries a failed statement up to five times, with a
 * growing command timeout and no delay between attempts. The executeXMLOnSP overloads build on
 * doSelectCommand. They serialize a request object to XML, pass it with optional named arguments
 * to a stored procedure, read the first cell of the first result row as an XML string, and
 * deserialize it back into an object. CreateTaskInfo, CreateSchedule and CreateTaskRequest are
 * meant to be chained: build the TaskInfo first, then wrap it in a CreateTaskReq.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections;

using DM2ContentIndexingMsg;
using XmlManagedMsg;
using TMMsgMsg;
using CvEntitiesMsg;

using CommonMsg;
using CVGuiMsg;
using DM2WebLib;

using DM2WebLib.Utils;
using CVGuiDataContract;
using QSDKApiCsWrapper;
using ErrorMessageFramework;

namespace DM2WebDB.DorneNia
{
	/// <summary>
	/// Derives from dmBase and points its connection string at the DorneNia database. Apart from
	/// doSelectCheck and the getConnectionString override, every member is static, so callers use
	/// it without an instance.
	/// </summary>
	internal abstract class csBase : dmBase
	{

        /// <summary>
        /// Makes a single attempt with a 120-second timeout, using the connection string from a
        /// connectionMap built on this instance. Any exception is logged and swallowed, so the
        /// caller gets whatever rows Fill loaded. That is often an empty table, and it cannot be
        /// told apart from a query that matched nothing.
        /// </summary>
        internal DataTable doSelectCheck(string sel)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            // The guard skips formatting the SQL text unless verbose logging is on. The catch
            // block logs the same text when the level is below L5, so a failed query's SQL is
            // recorded once either way.
            if (m_evLog.GetLogLevel() >= (int)EvDebugLvl.L5)
            {
                m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L5, "Received Parameters: Select String [{0}]", sel);
            }

            // Needs this instance, which is why this method is not static like the retrying
            // helpers.
            connectionMap map = new connectionMap(this);
            DataTable results = new DataTable();

            // SqlDataAdapter.Fill opens a closed connection itself and closes it afterwards; the
            // using block disposes it in every case.
            using (SqlConnection cnn = new SqlConnection(map.GetDBConnectionString()))
            {
                SqlDataAdapter adp = new SqlDataAdapter(sel, cnn);
                // Fixed timeout with no retry here, unlike doSelect, which raises the timeout on
                // each retry.
                adp.SelectCommand.CommandTimeout = 120;
                try
                {
                    adp.Fill(results);
                }
                catch (Exception ex)
                {
                    m_evLog.Error("csBase::doSelect", "Failed to get data.");
                    // Logs the query only when the L5 check at the top did not already log it.
                    if (m_evLog.GetLogLevel() < (int)EvDebugLvl.L5)
                    {
                        m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L1, "Received Parameters: Select String [{0}]", sel);
                    }
                    m_evLog.Error("csBase::doSelect", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                    m_evLog.Error("csBase::doSelect", "Logging Timeouts....{0}", adp.FillLoadOption);
                    m_evLog.Error("csBase::doSelect", "Logging Timeouts....{0}", ex.HelpLink);
                    m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L1, "Exception [{0}] stack trace \n{1}", ex.GetType(), ex.StackTrace);
                    // Inner exceptions often carry the underlying SQL Server error, so their
                    // message and stack are logged separately.
                    if (ex.InnerException != null)
                    {
                        m_evLog.Error("csBase::doSelect", "InnerException is [{0}]. Error message ...\n\t{1}", ex.InnerException.GetType(), ex.InnerException.Message);
                        m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L1, "InnerException [{0}] stack trace \n{1}", ex.InnerException.GetType(), ex.InnerException.StackTrace);
                    }
                }
            }
            // Returned even after a failure, possibly with no rows.
            return results;
        }

		/// <summary>
		/// Delegates straight to doSelect, so it keeps doSelect's retries and still throws after
		/// the fifth failed attempt.
		/// </summary>
		internal static DataTable doSafeSelect(string sel) {
			return csBase.doSelect(sel);
		}

        /// <summary>
        /// Runs a raw select with up to 5 attempts and no delay between them. Each retry sets the
        /// command timeout to 120 * attempt * 10 seconds. This gives 1200 after the first failure,
        /// 2400 after the second, 3600 after the third and 4800 after the fourth. The fifth failure
        /// is logged and rethrown.
        /// </summary>
        internal static DataTable doSelect(string sel)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            int nRetries = 0;
            int iSqlTimeout = 120;

            if (m_evLog.GetLogLevel() >= (int)EvDebugLvl.L5)
            {
                m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L5, "Received Parameters: Select String [{0}]", sel);
            }

            DataTable results = new DataTable();

            // Reads the connection string from dmConf rather than a connectionMap, so no instance
            // is needed.
            using (SqlConnection cnn = new SqlConnection(dmConf.GetDorneNiaDBConnectionString()))
            {
                // Ensures the SQL text and the first exception are written at error level only
                // once, however many retries follow.
                bool logSQLOnFailure = false;
                while (nRetries < 5)
                {
                    // A failed Fill may already have added some rows. Clearing before each attempt
                    // keeps a later successful attempt from returning duplicates.
                    results.Clear();
                    // A new adapter on each pass picks up the timeout raised by the previous
                    // failure.
                    SqlDataAdapter adp = new SqlDataAdapter(sel, cnn);
                    adp.SelectCommand.CommandTimeout = iSqlTimeout;

                    try
                    {
                        adp.Fill(results);
                        // Success leaves the loop; results holds exactly the rows of the last
                        // attempt.
                        break;
                    }
                    catch (Exception ex)
                    {
                        nRetries++;
                        // Attempts 1 to 4 retry; only the fifth failure falls through to the
                        // logging and rethrow below.
                        if (nRetries < 5)
                        {
                            iSqlTimeout = 120 * nRetries * 10;
                            m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L3, "Retrying the sql command for [{0}] time.", nRetries);
                            m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L1, "CommandTime increased to [{0}]sec.", iSqlTimeout);
                            if (!logSQLOnFailure)
                            {
                                m_evLog.Error("csBase::doSelect", "SQL Query: [{0}]", sel);
                                m_evLog.Error("csBase::doSelect", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                                logSQLOnFailure = true;
                            }

                            // Retries at once, with no wait between attempts.
                            continue;
                        }

                        m_evLog.DebugLvl("csBase::doSelect", (int)EvDebugLvl.L3, "Returning failure after retrying the SQL command for 5 times...");
                        // Only the final failure gets a full exception log; earlier ones log just
                        // type and message.
                        m_evLog.logException("csBase::doSelect", ex);
                        // Closes before rethrowing; the using block would dispose the connection
                        // anyway.
                        cnn.Close();
                        throw (ex);
                    }
                }
            }

            return results;
        }
        /// <summary>
        /// Runs a non-query on its own connection with up to five attempts. Returns true on success
        /// and throws after the fifth failure or if the first Open fails, so it never returns
        /// false. The count of affected rows is not reported to the caller.
        /// </summary>
        internal static bool doCommand(SqlCommand cmd)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            int nRetries = 0;
            int iSqlTimeout = 120;

            // The command is passed to dbBase.GetSQLString with false before execution; the first
            // failure passes it again with true.
            dbBase.GetSQLString(cmd, "csBase::doCommand", m_evLog, false);
            bool ret = false;

            using (SqlConnection cnn = new SqlConnection(dmConf.GetDorneNiaDBConnectionString()))
            {
                bool logSQLOnFailure = false;
                // Unlike an adapter's Fill, ExecuteNonQuery needs an already open connection, so
                // the method opens it before the loop.
                cnn.Open();
                cmd.Connection = cnn;
                while (nRetries < 5)
                {
                    // Reopens the connection if a failed attempt left it closed, so the retry does
                    // not fail at once on a closed connection.
                    if (cnn.State == System.Data.ConnectionState.Closed)
                        cnn.Open();
                    // The same command object is reused on every pass; only its timeout changes
                    // between attempts.
                    cmd.CommandTimeout = iSqlTimeout;
                    try
                    {
                        int affectedRows = cmd.ExecuteNonQuery();
                        break;
                    }
                    catch (Exception ex)
                    {
                        nRetries++;
                        if (nRetries < 5)
                        {
                            m_evLog.DebugLvl("csBase::doCommand", (int)EvDebugLvl.L3, "Retrying the sql command for [{0}] time.", nRetries);
                            // Same growth as doSelect: 120, then 1200, 2400, 3600, 4800
                            // seconds.
                            iSqlTimeout = 120 * nRetries * 10;
                            m_evLog.DebugLvl("csBase::doCommand", (int)EvDebugLvl.L1, "CommandTime increased to [{0}]sec.", iSqlTimeout);

                            if (!logSQLOnFailure)
                            {
                                // Writes the command once, on the first failure only, as guarded
                                // by logSQLOnFailure.
                                dbBase.GetSQLString(cmd, "csBase::doCommand", m_evLog, true);
                                logSQLOnFailure = true;
                            }
                            continue;
                        }

                        m_evLog.DebugLvl("csBase::doCommand", (int)EvDebugLvl.L3, "Returning failure after retrying the SQL command for 5 times...");
                        cnn.Close();
                        // Rethrows the last exception, after the fifth attempt.
                        throw (ex);
                    }
                }

                // Reached only after a successful attempt has broken out of the loop.
                cnn.Close();

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// If conn is null, falls back to the self-managed, retrying overload. Otherwise makes one
        /// attempt with a 120-second timeout on the caller's connection and neither opens nor
        /// closes it. The caller owns that connection, which must already be open.
        /// </summary>
        internal static bool doCommand(SqlCommand cmd, DbConnection conn)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();

            // Logs at L5 without a level check, unlike the other helpers.
            m_evLog.DebugLvl("csBase::doCommand", (int)EvDebugLvl.L5, "Received Parameters: Command String [{0}]", cmd.CommandText);

            if (conn == null)
            {
                return csBase.doCommand(cmd);
            }

            try 
            {
                // The cast throws InvalidCastException if conn is not a SqlConnection; that
                // exception is logged and rethrown by the catch below.
                cmd.Connection = (SqlConnection) conn;
                cmd.CommandTimeout = 120;
                int affectedRows = cmd.ExecuteNonQuery();
             }
            catch(Exception ex)
            {
                m_evLog.Error("csBase::doCommand", "Failed to get data.");
                dbBase.GetSQLString(cmd, "csBase::doCommand", m_evLog, true);
                // No retry on a caller-supplied connection; the failure goes straight back to the
                // caller.
                throw (ex);
            }

            return true;
        }

        internal static DataTable doSelectCommandWithXmlTextInput(string spName, string xml, string xmlTextParamName = "@xmlText")
        {
            SqlCommand cmd = new SqlCommand(spName);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue(xmlTextParamName, xml);

            return doSelectCommand(cmd);
        }

        /// <summary>
        /// Does the same as doSelect, but for a prebuilt SqlCommand, so its parameters travel with
        /// it. Timeouts run 120, then 1200, 2400, 3600 and 4800 seconds across the five attempts.
        /// Throws after the fifth failure.
        /// </summary>
        internal static DataTable doSelectCommand(SqlCommand cmd)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            int nRetries = 0;
            int iSqlTimeout = 120;

            DataTable results = null;

            using (SqlConnection cnn = new SqlConnection(dmConf.GetDorneNiaDBConnectionString()))
            {
                results = new DataTable();
                bool logSQLOnFailure = false;
                // Overwrites the caller's cmd.Connection with this method's connection, which is
                // disposed when the method returns.
                cmd.Connection = cnn;
                while (nRetries < 5)
                {
                    results.Clear();
                    // An adapter built from a SqlCommand uses that command as its SelectCommand,
                    // so the timeout set on the next line lands on cmd itself.
                    SqlDataAdapter adp = new SqlDataAdapter(cmd);
                    adp.SelectCommand.CommandTimeout = iSqlTimeout;
                    try
                    {
                        // Logs the command before every attempt, retries included.
                        dbBase.GetSQLString(cmd, "csBase::doSelectCommand", m_evLog, false);
                        adp.Fill(results);                        
                        break;
                    }
                    catch (Exception ex)
                    {
                        nRetries++;
                        if (nRetries < 5)
                        {
                            iSqlTimeout = 120 * nRetries * 10;
                            // Unlike doSelect, every retry logs the exception message at error
                            // level, not just the first.
                            m_evLog.Error("csBase::doSelectCommand", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                            m_evLog.DebugLvl("csBase::doSelectCommand", (int)EvDebugLvl.L2, "Retrying the sql command for [{0}] time.", nRetries);
                            m_evLog.DebugLvl("csBase::doSelectCommand", (int)EvDebugLvl.L1, "CommandTime increased to [{0}]sec.", iSqlTimeout);
                            if (!logSQLOnFailure)
                            {
                                dbBase.GetSQLString(cmd, "csBase::doSelectCommand", m_evLog, true);
                                logSQLOnFailure = true;
                            }
                            continue;
                        }

                        m_evLog.DebugLvl("csBase::doSelectCommand", (int)EvDebugLvl.L3, "Returning failure after retrying the SQL command for 5 times...");
                        // Records the command text next to the full exception before giving up.
                        m_evLog.Error("csBase::doSelectCommand", "SQL Command Text: [{0}]", cmd != null ? cmd.CommandText : string.Empty);
                        m_evLog.logException("csBase::doSelectCommand", ex);
                        cnn.Close();
                        throw (ex);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns an opened connection, or null if creating or opening it failed. The caller must
        /// check for null and is responsible for closing the connection.
        /// </summary>
        internal static SqlConnection GetDBConnection()
		{
			EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
			SqlConnection cnn = null;
			try
			{
				cnn = new SqlConnection(dmConf.GetDorneNiaDBConnectionString());
				cnn.Open();
			}
			catch (Exception e) 
			{
				m_evLog.Error("csBase::GetDBConnection","Failed to get DB Connection.");
				m_evLog.Error("csBase::GetDBConnection", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				m_evLog.DebugLvl("csBase::GetDBConnection",(int)EvDebugLvl.L1,"Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if(e.InnerException != null)
				{
					m_evLog.Error("csBase::GetDBConnection", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					m_evLog.DebugLvl("csBase::GetDBConnection",(int)EvDebugLvl.L1,"InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
				// Callers get null rather than a connection object that never opened.
				cnn = null;
			}

			return cnn;
		}

        /// <summary>
        /// Copies SPName into SPNameToExecute unchanged and always returns true. With this body,
        /// the lookup in both executeXMLOnSP overloads always succeeds and the procedure runs under
        /// the name it was given.
        /// </summary>
        internal static bool GetSPToExecute(string SPName, string binaryRevision, ref string SPNameToExecute)
        {
            SPNameToExecute = SPName;
            return true;
        }

        #region DB object creation

        /// <summary>
        /// Builds a TaskInfo holding exactly one sub-task and one association, with option blocks
        /// chosen by operationType and the flags. Each branch reads a different request. Legal-hold
        /// and reference-copy operations read compDirectorReq. Legal-hold restore reads
        /// lhRestoreReq when isComplianceRestore is set and powerRestoreReq otherwise.
        /// eCVOP_RESTORE reads powerRestoreReq and its restoreReq. Requests a branch does not read
        /// may be null. Any other operation type gets only the sub-task name and type and the
        /// default association.
        /// </summary>
        internal static TaskInfo CreateTaskInfo(ComplianceDirector compDirectorReq, StartPowerRstSearchReq powerRestoreReq, StartLegalHoldRestoreReq lhRestoreReq, TaskOperationType operationType, SubTaskType subTaskType, string scheduleName, bool isComplianceRestore, bool isFolderRestore)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            TaskInfo taskInfo = new TaskInfo();
            SubTaskInfo subTaskInfo = new SubTaskInfo();
            GenericEntity association = new GenericEntity();
            // The chained assignment attaches the new SubTask to subTaskInfo and keeps a local
            // alias for filling it in.
            SubTask subTask = (subTaskInfo.subTask = new SubTask());
            JobOption options = (subTaskInfo.options = new JobOption());
            // Task is attached here but left empty; CreateTaskRequest fills in its fields
            // afterwards.
            Task task = (taskInfo.task = new Task());
            CVTimeZone cVTimeZone = new CVTimeZone();
            subTask.operationType = operationType;
            subTask.subTaskName = scheduleName;
            subTask.subTaskType = subTaskType;
            // Default association ids. The restore branches below overwrite backupsetId, and in
            // some cases applicationId and clientId.
            association.commCellId = 2;
            association.applicationId = 0u;
            cVTimeZone.TimeZoneID = 1000u;
            cVTimeZone.TimeZoneName = "CommCell Time Zone";

            // Compared with powerRestoreReq.appType in the eCVOP_RESTORE branch to decide whether
            // virtual-server browse options are added.
            int legalHoldAppId = 106;
 
            //Populate the options for Legal Hold job!
            if ((int) operationType == (int)TaskOperationType.eCVOP_LEGALHOLD || (int)operationType == (int)TaskOperationType.eCVOP_LEGALHOLD_REFCOPY_CRITERIA)
            {

                // The enclosing branch covers both legal-hold and reference-copy criteria
                // operations. They share the same options; only the log line differs.
                if ((int)operationType == (int)TaskOperationType.eCVOP_LEGALHOLD)
                    m_evLog.DebugLvl("csBase::CreateTaskInfo", (int) EvDebugLvl.L3, "Setting options for info management job");
                else
                    m_evLog.DebugLvl("csBase::CreateTaskInfo", (int)EvDebugLvl.L3, "Setting options for reference Copy job");

                options.adminOpts = new AdminOption();
                AdminOption adminOption = options.adminOpts;
                adminOption.infoMgmtOption = new InfoMgmtOption();
                InfoMgmtOption infoOpt = adminOption.infoMgmtOption;

                options.serverOptions = new ServerOptions();
                ServerOptions serverOption = options.serverOptions;

                // The search id becomes the job id in the server options, and the compliance id
                // goes into the info-management options.
                serverOption.jobId = (long)compDirectorReq.searchId;
                adminOption.infoMgmtOption.complianceId = (int)compDirectorReq.complianceId;

                // Only bulk jobs started from the web UI get runSearchPhase set; otherwise it
                // keeps its default.
                if (compDirectorReq.isBulkJobFromWebUI)
                {
                    adminOption.infoMgmtOption.runSearchPhase = 1;
                    m_evLog.DebugLvl("csBase::CreateTaskInfo", (int)EvDebugLvl.L3, "Setting the runSearchPhase to 1, for bulk operation job");
                }
            }

            // This branch and the next are exclusive: isComplianceRestore picks the legal-hold
            // request or the power-restore request for the same operation type.
            if ((operationType == TaskOperationType.eCVOP_LEGALHOLD_RESTORE && isComplianceRestore))
            {
                m_evLog.DebugLvl("csBase::CreateTaskInfo", (int)EvDebugLvl.L3, "Setting options for power restore job for Legal Hold");
                options.restoreOptions = new RestoreOption();
                RestoreOption restoreOptions = options.restoreOptions;
                restoreOptions.searchOption = new SearchRstOption();
                SearchRstOption searchOption = restoreOptions.searchOption;

                options.restoreOptions.commonOptions = new RestoreCommonOptions();
                RestoreCommonOptions commonOptions = options.restoreOptions.commonOptions;

                restoreOptions.destination = new RestoreDestination();
                RestoreDestination destination = restoreOptions.destination;
                destination.destClient = new ClientEntity();
                ClientEntity destClient = destination.destClient;
                destination.destClient.clientId = (int)lhRestoreReq.destClientId;

                destination.destPath = new System.Collections.Generic.List<string>();
                // The destination path comes from configuration, not from the request.
                destination.destPath.Add(dmConf.getRestoreFolderPath());

                options.adminOpts = new AdminOption();
                AdminOption adminOption = options.adminOpts;
                adminOption.infoMgmtOption = new InfoMgmtOption();
                InfoMgmtOption infoOpt = adminOption.infoMgmtOption;

                options.serverOptions = new ServerOptions();
                ServerOptions serverOption = options.serverOptions;
                // Index-free restore is flagged in both the server options and the common restore
                // options.
                serverOption.lhIndexFreeRestore = true;
                commonOptions.indexFreeRestore = true;

                // The chained assignment attaches the new LegalHoldOption to the info-management
                // options while keeping a local alias.
                LegalHoldOption lhOpts = infoOpt.lhOpt = new LegalHoldOption();
                lhOpts.containerId = lhRestoreReq.containerId;
                lhOpts.userGuid = lhRestoreReq.userId;

                // Overrides the default association with the backup set named in the legal-hold
                // request.
                association.backupsetId = (int)lhRestoreReq.backupsetId;

                LHRestoreOption op = restoreOptions.lhRestoreOption = new LHRestoreOption();
                // A download id switches the job to a zip-file restore keyed by that id; without
                // one, neither field is set.
                if (!String.IsNullOrEmpty(lhRestoreReq.downloadId))
                {
                    op.downLoadGuid = lhRestoreReq.downloadId;
                    commonOptions.zipFileRestore = true;
                }
            }
            if ((operationType == TaskOperationType.eCVOP_LEGALHOLD_RESTORE && !isComplianceRestore))
            {
                m_evLog.DebugLvl("csBase::CreateTaskInfo", (int)EvDebugLvl.L3, "Setting options for power restore job");
                options.restoreOptions = new RestoreOption();
                RestoreOption restoreOptions = options.restoreOptions;
                restoreOptions.searchOption = new SearchRstOption();
                SearchRstOption searchOption = restoreOptions.searchOption;
                // This id is stored in the search options and is also the folder name appended in
                // a folder restore below.
                searchOption.powerSearchId = (ulong)powerRestoreReq.searchId;
                association.backupsetId = powerRestoreReq.backupSetId;
                association.applicationId = powerRestoreReq.appType;
                association.clientId = (int)powerRestoreReq.destClientId;

                restoreOptions.destination = new RestoreDestination();
                RestoreDestination destination = restoreOptions.destination;
                destination.destClient = new ClientEntity();
                ClientEntity destClient = destination.destClient;
                destination.destClient.clientId = (int)powerRestoreReq.destClientId;

                destination.destPath = new System.Collections.Generic.List<string>();
                // Folder restores go into a subfolder named after the search id. For example,
                // destPath "D:\Restores" with search id 5012 gives "D:\Restores\5012".
                if (isFolderRestore)
                {
                    // In case of folder restore the path should be <backupdestpath>\searchId
                    string destPath = powerRestoreReq.destPath + "\\" + searchOption.powerSearchId;
                    destination.destPath.Add(destPath);
                }else
                    destination.destPath.Add(powerRestoreReq.destPath);
                // extendedOpts is read as a string of flag characters, where a '1' at a fixed
                // position turns on one option. New browse, common and server options are created
                // only when the string is non-empty; otherwise none of these flags are set.
                if (powerRestoreReq.extendedOpts != null && powerRestoreReq.extendedOpts.Length > 0)
                {
                    restoreOptions.browseOption = new BrowseOption();
                    BrowseOption browseOption = restoreOptions.browseOption;
                    restoreOptions.commonOptions = new RestoreCommonOptions();
                    RestoreCommonOptions commonOptions = restoreOptions.commonOptions;
                    options.serverOptions = new ServerOptions();
                    ServerOptions serverOption = options.serverOptions;
                    string extendedOpts = powerRestoreReq.extendedOpts;
                    // For folder restores, the powerRestore and webServerViewRestore flags are
                    // suppressed and zip-file restore is forced on, whatever those positions hold.
                    if (extendedOpts[38] == '1' && !isFolderRestore)
                        restoreOptions.commonOptions.powerRestore = true;
                    if (extendedOpts[41] == '1' && !isFolderRestore)
                        serverOption.webServerViewRestore = true;
                    if (extendedOpts[43] == '1' || isFolderRestore)
                        restoreOptions.commonOptions.zipFileRestore = true;
                    if (extendedOpts[46] == '1')
                        restoreOptions.commonOptions.complianceUserRestore = true;
                    if (extendedOpts[47] == '1')
                        restoreOptions.commonOptions.legalHoldRestore = true;
                    if (extendedOpts[48] == '1')
                        restoreOptions.commonOptions.legalHoldSkipRestore = true;
                    if (extendedOpts[51] == '1')
                        serverOption.lhIndexFreeRestore = true;

                    // Folder restores always add the zip-folder flag on top of zip-file restore.
                    if(isFolderRestore)
                        restoreOptions.commonOptions.zipFolderRestore = true;
                }
            }

            // Browse-based file restore. All restore details come from powerRestoreReq.restoreReq,
            // and the association uses the source client, not the destination.
            if (operationType == TaskOperationType.eCVOP_RESTORE)
            {
                association.backupsetId = powerRestoreReq.backupSetId;
                association.applicationId = powerRestoreReq.appType;
                association.clientId = (int)powerRestoreReq.srcClientId;
                association.instanceId = powerRestoreReq.restoreReq.instanceId;

                options.restoreOptions = new RestoreOption();
                RestoreOption restoreOptions = options.restoreOptions;
                // restoreDataAndACL picks kAlways; otherwise kAlwaysSource is used.
                restoreOptions.restoreACLsType = powerRestoreReq.restoreReq.restoreDataAndACL ?
                    RestoreACLsType.kAlways : //Will be used only for NAS
                    RestoreACLsType.kAlwaysSource; //default

                m_evLog.DebugLvl("csBase::CreateTaskInfo", (int)EvDebugLvl.L3, "Restore ACL type [{0}]", restoreOptions.restoreACLsType);

                options.restoreOptions.commonOptions = new RestoreCommonOptions();
                RestoreCommonOptions commonOptions = options.restoreOptions.commonOptions;
                commonOptions.isFromBrowseBackup = true;

                // restoreOnlyMissingFile takes priority and clears both overwrite flags. Otherwise
                // files are overwritten, and unconditionalOverwrite is taken from the request.
                commonOptions.overwriteFiles = true;
                if (powerRestoreReq.restoreReq.restoreOnlyMissingFile)
                {
                    commonOptions.overwriteFiles = false;
                    commonOptions.unconditionalOverwrite = false;
                }
                else
                {
                    commonOptions.unconditionalOverwrite = powerRestoreReq.restoreReq.unconditionalOverwrite;
                }

                commonOptions.stripLevelType = StripLevelType.kNONE;

                restoreOptions.browseOption = new BrowseOption();
                BrowseOption browseOption = restoreOptions.browseOption;
                browseOption.backupset = new BackupSetEntity();
                browseOption.backupset.backupsetId = powerRestoreReq.backupSetId;
                browseOption.backupset.clientId = (int)powerRestoreReq.srcClientId;
                // noImage follows restoreDeletedFiles, so deleted items can be included in the
                // browse.
                browseOption.noImage = powerRestoreReq.restoreReq.restoreDeletedFiles;

                browseOption.timeRange = new CVTimeRange();
                CVTimeRange timeRange = browseOption.timeRange;
                // The request's time values are copied as given, with no conversion.
                timeRange.fromTime = powerRestoreReq.restoreReq.fromTime;
                timeRange.toTime = powerRestoreReq.restoreReq.toTime;

                restoreOptions.destination = new RestoreDestination();
                RestoreDestination destination = restoreOptions.destination;
                destination.destClient = new ClientEntity();
                ClientEntity destClient = destination.destClient;
                destination.destClient.clientId = (int)powerRestoreReq.destClientId;
                destination.destPath = powerRestoreReq.restoreReq.destFilePaths;
                // inPlace is copied from the request alongside the explicit destination paths.
                destination.inPlace = powerRestoreReq.restoreReq.inPlaceRestore;

                restoreOptions.fileOption = new FileRstOption();
                FileRstOption fileOption = restoreOptions.fileOption;
                fileOption.sourceItem = powerRestoreReq.restoreReq.sourceItems;
                fileOption.filterItem = powerRestoreReq.restoreReq.filterItems;

                // Only requests whose appType matches legalHoldAppId get virtual-server options,
                // set to file-level browse.
                if (powerRestoreReq.appType == legalHoldAppId)
                {
                    restoreOptions.virtualServerRstOption = new VirtualServerRestoreOption();
                    restoreOptions.virtualServerRstOption.isDiskBrowse = false;
                    restoreOptions.virtualServerRstOption.isFileBrowse = true;
                    restoreOptions.virtualServerRstOption.isVolumeBrowse = false;
                }

                // Impersonation is added only for a non-empty network user name. The password is
                // sent as UTF-8 bytes and only when one was supplied.
                if (powerRestoreReq.netUserName != null && powerRestoreReq.netUserName.Length > 0)
                {
                    Impersonate im = restoreOptions.impersonation = new Impersonate();
                    UserPassword up = im.user = new UserPassword();
                    restoreOptions.impersonation.useImpersonation = true;
                    restoreOptions.impersonation.user.userName = powerRestoreReq.netUserName;
                    if (!String.IsNullOrEmpty(powerRestoreReq.netUserPswd))
                        restoreOptions.impersonation.user.password =
                            System.Text.Encoding.UTF8.GetBytes(powerRestoreReq.netUserPswd);
                }
            }

            // The lists are built last, so every branch above yields the same one-sub-task,
            // one-association shape.
            taskInfo.subTasks = new List<SubTaskInfo>();
			taskInfo.associations = new List<GenericEntity>();
			taskInfo.subTasks.Add(subTaskInfo);
			taskInfo.associations.Add(association);

			return taskInfo;
		}

		/// <summary>
		/// Builds a Pattern that starts now. active_start_date is today's midnight as Unix time,
		/// and active_start_time is the number of seconds since midnight. Only one_time fills the
		/// frequency fields; any other freqType leaves them at their defaults.
		/// </summary>
		internal static Pattern CreateSchedule(FreqType freqType, CVTimeZone timeZone, int calendarId)
		{
			EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
			Pattern pattern = new Pattern();
			pattern.timeZone = timeZone;
			pattern.calendarId = (uint)calendarId;
			pattern.freq_subday_interval = 0u;
			pattern.freq_relative_interval = 0u;
			pattern.active_start_date = (uint)Utilities.DateTimeToUnixTime(DateTime.Now.Date);
			// For example, at 14:30:15 local time this gives 14*3600 + 30*60 + 15 = 52215.
			pattern.active_start_time = (int)(DateTime.Now - DateTime.Now.Date).TotalSeconds;
			switch(freqType)
			{
				case FreqType.one_time:
				{
					m_evLog.DebugLvl("csBase::CreateSchedule", (int)EvDebugLvl.L3, "Creating one time schedule");
					// For a one-time schedule, the recurrence factor and all end fields are zero.
					pattern.freq_type = freqType;
					pattern.freq_recurrence_factor = 0u;
					pattern.active_end_occurence = 0u;
					pattern.active_end_time = 0;
					pattern.active_end_date = 0u;
					break;
				}
            }
            return pattern;
        }


        /// <summary>
        /// Fills in the Task on the given TaskInfo in place and wraps it in a CreateTaskReq.
        /// taskInfo.task must be non-null, which CreateTaskInfo ensures. Any existing task flags
        /// are replaced by a new default TaskFlags.
        /// </summary>
        internal static CreateTaskReq CreateTaskRequest(TaskInfo taskInfo, string description, int userId, long sequenceNumber)
        {
            CreateTaskReq taskReq = new CreateTaskReq();
            // userId is cast to uint for runUserId.
            taskInfo.task.runUserId = (uint)userId;
            taskInfo.task.initiatedFrom = InitFromType.webconsole_client;
            taskInfo.task.taskType = TaskType.scheduled;
            taskInfo.task.sequenceNumber = sequenceNumber;
            taskInfo.task.description = description;
            taskInfo.task.taskFlags = new TaskFlags();
            
            taskReq.taskInfo = taskInfo;
            return taskReq;
        }
        #endregion

        #region ExecuteXMLOnSP


        /// <summary>
        /// Builds the Request object and XML String given the request object. This is specific to the caller.
        /// After that,  builds the query from SP name, data base version, and parameters. 
        /// Also adds the XML string with parameter name "xmlText". The resulting query is executed in the DB
        /// and the resulting xml string is de-serialized into the response object and returned to the caller.
        /// </summary>
        /// <param name="req"> Request object. This request is in TM2.0 in the form of CreateTaskReq</param>
        /// <param name="storedProc">Name of the SP to be executed without DBPostfix</param>
        /// <returns>Returns the response object. This is specific to the caller. </returns>
        internal static object executeXMLOnSP(object req, string storedProc)
        {
            // Passes null arguments, so the procedure receives only the serialized request.
            return executeXMLOnSP(req, storedProc, null);
        }

        internal static object executeXMLOnSP(object req, string storedProc, Hashtable argsToStoreProcedure)
        {
            // The default namespace and assembly are the ones ReadXml uses unless the response is
            // routed to processResponse.
            return executeXMLOnSP("DM2ContentIndexingDataContract", "IMWSDataContract", storedProc, req, argsToStoreProcedure);
        }

        /// <summary>
        /// Serializes req, calls the stored procedure and deserializes the first cell of the first
        /// row. Returns null on every failure path: a serialization error, a SQL error surviving
        /// doSelectCommand's retries, an empty response, or a deserialization error. Callers
        /// therefore cannot tell these cases apart.
        /// </summary>
        internal static object executeXMLOnSP(string namespaceName, string assembly, string storedProc, object req, Hashtable argsToStoreProcedure)
        {

            string strResponse = null;
            DataTable dtTemp = null;
            string requestxml = String.Empty;
            bool logLevel = DM2WebLib.EvDebugHelper.getLogger().GetLogLevel() >= (int)EvDebugLvl.L5;
            if (req != null)
            {
                try
                {
                    // A null req skips serialization, leaving requestxml empty, so the procedure
                    // is then called without the XML parameter.
                    requestxml = XmlManagedMsg.XMLEncoder.encode(req);
                }
                catch (Exception ex)
                {
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L1, "Cannot proceed..Error serializing the request : [{0}]", requestxml);
                    DM2WebLib.EvDebugHelper.getLogger().logException("csBase::executeXMLOnSP(Req)", ex);
                    // strResponse is still null here, so a serialization failure returns null.
                    return strResponse;
                }
            }

            if (DM2WebLib.EvDebugHelper.getLogger().GetLogLevel() >= (int)EvDebugLvl.L5)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L5, "The Request : [{0}]", requestxml);
            }


            string realSPName = "";
            // GetSPToExecute always succeeds as written, so realSPName equals storedProc.
            if (!csBase.GetSPToExecute(storedProc, csBase.getRevision(), ref realSPName))
            {
                return strResponse;
            }

            try
            {
                string argValues = "";
                SqlCommand cmd = new SqlCommand(realSPName);
                cmd.CommandType = CommandType.StoredProcedure;

                if (argsToStoreProcedure != null && argsToStoreProcedure.Keys.Count > 0)
                {
                    foreach (string arg in argsToStoreProcedure.Keys)
                    {
                        // The foreach casts each Hashtable key to string, so a non-string key
                        // throws InvalidCastException, which the catch below logs.
                        // Stored-procedure parameters bind by name, so the Hashtable's unordered
                        // enumeration does not matter.
                        cmd.Parameters.AddWithValue(arg, argsToStoreProcedure[arg]);
                    }
                }
                if (!string.IsNullOrEmpty(requestxml))
                {
                    // The XML parameter is added after the caller's arguments and only when a
                    // request was serialized.
                    cmd.Parameters.AddWithValue(@"@i_xmlText", requestxml);
                }
                // Any exception that survives doSelectCommand's five attempts ends up in the catch
                // below rather than reaching the caller.
                dtTemp = csBase.doSelectCommand(cmd);
                if (dtTemp != null && dtTemp.Rows != null && dtTemp.Rows.Count > 0)
                {
                    // Only the first column of the first row is read. A DBNull there throws on the
                    // string cast and is caught below, leaving the response null.
                    strResponse = (string)dtTemp.Rows[0][0];
                }
            }
            catch (Exception e)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L1, "Error executing : [{0}]", realSPName);
                DM2WebLib.EvDebugHelper.getLogger().logException("csBase::executeXMLOnSP(Req)", e);
            }
            object retResponse = null;
            if (DM2WebLib.EvDebugHelper.getLogger().GetLogLevel() >= (int)EvDebugLvl.L5)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L5, "The response returned :[{0}]", strResponse);
            }

            try
            {
                if (string.IsNullOrEmpty(strResponse))
                {
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L1, "Response is null. Could not perform deserialization");
                    return retResponse;
                }
                //Specific to CVGui Messages/items
                if (strResponse.Contains("CVGui"))
                    retResponse = processResponse(strResponse, namespaceName, assembly);
                else
                    retResponse = XmlManagedMsg.XMLDecoder.ReadXml(strResponse, null, namespaceName, assembly);
            }
            catch (Exception e)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP(Req)", (int)EvDebugLvl.L1, "Cannot proceed..Error de-serializing the response from DB : [{0}]", strResponse);
                DM2WebLib.EvDebugHelper.getLogger().logException("csBase::executeXMLOnSP(Req)", e);
            }
            return retResponse;

        }

        #endregion
        /// <summary>
        /// Deserialize the xml. Namespace, Assembly are changed based on the XML being passed in,
        /// if it belongs to CVGui.
        /// </summary>
        /// <param name="xml">xml to de-serialize</param>
        /// <param name="namespaceName">Namespace of the XML, not used  if it is from CVGui. This is overridden to the namespace of the XML by using assembly</param>
        /// <param name="assemblyName">Assembly of the XML, not used. This is overridden to the assembly of the XML</param>
        /// <returns>De-serialized object of the XML</returns>
        private static object processResponse(string xml, string namespaceName, string assemblyName)
        {
            // Both empty input and a decoding failure give null; the caller sees no exception.
            object retObj;
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    //If the request is from DataContract Messages override the namespace for CVGui.
                    if (namespaceName != null && namespaceName.IndexOf("DataContract") > -1)
                    {
                        namespaceName = "CVGuiDataContract";
                    }
                    else
                    {
                        namespaceName = "CVGuiMsg";
                        assemblyName = "XmlManagedMsg";
                    }
                    retObj = XmlManagedMsg.XMLDecoder.ReadXml(xml, null, namespaceName, assemblyName);
                }
                catch (Exception ex)
                {
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::processResponse", (int)EvDebugLvl.L1, "Error in de-serializing the response : [{0}]", xml);
                    DM2WebLib.EvDebugHelper.getLogger().logException("csBase::processResponse", ex);
                    return null;
                }
            }
            else
            {
                return null;
            }
            return retObj;
        }

        /// <summary>
        /// Returns a constant string, used only as the revision argument passed to GetSPToExecute.
        /// </summary>
        internal static string getRevision()
        {
            return "99999999999999999999";
        }

        /// <summary>
        /// Calls the stored procedure with only the given named arguments and no request XML, then
        /// decodes the reply with the same default namespace and assembly. Unlike the other
        /// overloads, if deserialization throws it returns the raw response string rather than
        /// null. Callers must therefore expect either a decoded object or a string.
        /// </summary>
        internal static object executeXMLOnSP(string storedProc, Hashtable argsToStoreProcedure)
        {
            string strResponse = null;
            DataTable dtTemp = null;
            string realSPName = "";

            // Setting Default Namespace and Assembly
            string namespaceName = "DM2ContentIndexingDataContract";
            string assembly = "IMWSDataContract";

            if (!csBase.GetSPToExecute(storedProc, csBase.getRevision(), ref realSPName))
            {
                // strResponse is still null here, so this returns null.
                return strResponse;
            }

            try
            {
                SqlCommand cmd = new SqlCommand(realSPName);
                cmd.CommandType = CommandType.StoredProcedure;

                StringBuilder argValues = new StringBuilder();

                // Same check as Keys.Count in the other overload; an empty or null table adds no
                // parameters.
                if (argsToStoreProcedure != null && argsToStoreProcedure.Count > 0)
                {
                    foreach (string arg in argsToStoreProcedure.Keys)
                    {
                        // Keys are cast to string by the foreach, so a non-string key throws and
                        // is caught below.
                        cmd.Parameters.AddWithValue(arg, argsToStoreProcedure[arg]);
                    }
                }

                dtTemp = csBase.doSelectCommand(cmd);
                if (dtTemp != null && dtTemp.Rows != null && dtTemp.Rows.Count > 0)
                {
                    // First column of the first row only; a DBNull there throws on the cast and is
                    // caught below.
                    strResponse = (string)dtTemp.Rows[0][0];
                }
            }
            catch (Exception e)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP", (int)EvDebugLvl.L1, "Error executing : [{0}]", realSPName);
                DM2WebLib.EvDebugHelper.getLogger().logException("csBase::executeXMLOnSP", e);
            }
            if (DM2WebLib.EvDebugHelper.getLogger().GetLogLevel() >= (int)EvDebugLvl.L5)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP", (int)EvDebugLvl.L5, "The response returned :[{0}]", strResponse);
            }

            try
            {
                if (string.IsNullOrEmpty(strResponse))
                {
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP", (int)EvDebugLvl.L1, "Response is null. Could not perform deserialization");
                    // An empty or null response returns null before any decoding is tried.
                    return null;
                }
                //Specific to CVGui Messages/items
                if (strResponse.Contains("CVGui"))
                {
                    // processResponse swallows its own decoding errors and returns null, so this
                    // path never reaches the raw-string fallback below.
                    return processResponse(strResponse, namespaceName, assembly);
                }
                return XmlManagedMsg.XMLDecoder.ReadXml(strResponse, null, namespaceName, assembly);
            }
            catch (Exception e)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("csBase::executeXMLOnSP", (int)EvDebugLvl.L1, "Cannot proceed..Error de-serializing the response from DB : [{0}]", strResponse);
                DM2WebLib.EvDebugHelper.getLogger().logException("csBase::executeXMLOnSP", e);
            }
            // Reached only when the direct ReadXml call threw, so the caller receives the
            // undecoded XML string.
            return strResponse;
        }

        #region SQL Query building

        /// <summary>
        /// Formats each non-empty value with dbBase.FormatSQLStringForRaw and joins the results
        /// with commas. Null and empty entries are left as they are, and string.Join renders a null
        /// entry as empty. For example, ["a", null, "b"] gives formatted a, then ",,", then
        /// formatted b. A null or empty list, or any exception, yields an empty string.
        /// </summary>
        public static string getStringForSQLMultiMatchQuery(List<string> values)
        {
            EvDebugDM2Wrapper m_evLog = LogUtil.getLogger();
            string valuesString = string.Empty;

            try
            {
                // ToArray works on a copy, so formatting in place never changes the caller's list.
                string[] arrayWithCheck = values != null && values.Count > 0 ? values.ToArray() : null;
                if (arrayWithCheck != null && arrayWithCheck.Length > 0)
                {
                    for (int tempIndex = 0; tempIndex < arrayWithCheck.Length; tempIndex++)
                    {
                        string val = arrayWithCheck[tempIndex];
                        if (!string.IsNullOrEmpty(val))
                        {
                            // Only non-empty entries are formatted.
                            arrayWithCheck[tempIndex] = dbBase.FormatSQLStringForRaw(Convert.ToString(val));
                        }
                    }

                    valuesString = string.Join(",", arrayWithCheck);
                }
                return valuesString;
            }
            catch (Exception ex)
            {
                // The exception is logged and the empty string after the catch is returned.
                m_evLog.logException("csSecurity::getStringForSQLMultiMatchQuery", ex);
            }
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Points dmBase's instance-level connection at the same database the static helpers open
        /// through dmConf.
        /// </summary>
        protected override string getConnectionString()
        {
            return dmConf.GetDorneNiaDBConnectionString();
        }


    }
}
