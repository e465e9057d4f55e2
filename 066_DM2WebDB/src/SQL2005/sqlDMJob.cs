/*
 * Wraps the DMJob stored procedures with one insert, one update and three reads, and all three
 * reads call sp_dm2_GetDMJob with different parameter sets. Column values are held in the indexer
 * inherited from sqlBase and keyed by the names in dmJob.Columns. The dbBase constructor fills
 * that indexer and Insert reads it back, so a record is built first and inserted second. Update
 * and the Select methods take their values as arguments instead. Writes go through doCommand, log
 * any failure and return false, while reads return doSelectCommand's table and have no catch of
 * their own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Provides Add, Update and Select operations on DM2WebDB table DMJob
    /// </summary>
    internal sealed class sqlDMJob : sqlBase
    {
        /// <summary>
        /// Construct an instance of this object using the specified parameters
        /// </summary>
        internal sqlDMJob()
        {
        }

        /// <summary>
        /// Construct an instance of this object using the specified parameters
        /// </summary>
        internal sqlDMJob(dbBase v)
        {
            // Copies only the columns named in dmJob.Columns whose value in v is not null; any
            // column that is null in v is left unset on this instance.
            string[] names = Enum.GetNames(typeof(dmJob.Columns));
            foreach(string colName in names)
            {
                if(v[colName] != null)
                    this[colName] = v[colName];
            }
        }

        /// <summary>
        /// Insert a new job into the database
        /// </summary>
        /// <returns></returns>
        internal bool Insert(System.Data.Common.DbConnection conn)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();

            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_AddDMJob");
                cmd.CommandType = CommandType.StoredProcedure;

                string[] colNames = Enum.GetNames(typeof(dmJob.Columns));
                foreach(string colName in colNames)
                {
                    // StartTime and EndTime are left out of the parameter list, so sp_dm2_AddDMJob
                    // gets every other column of dmJob.Columns from this object but no value for
                    // these two.
                    if((colName == dmJob.Columns.StartTime.ToString() ||
                        colName == dmJob.Columns.EndTime.ToString()))
                        continue;

                    // The parameter name is built from the enum name, so JobID becomes @i_JobID,
                    // and each procedure parameter must match a column name exactly. The value is
                    // passed as held, even when it is null.
                    cmd.Parameters.AddWithValue("@i_" + colName, this[colName]);
                }

                // Runs on the connection the caller supplies, whereas Update passes null.
                doCommand(cmd, conn);
            }
            catch (Exception e)
            {
                ed.Error("sqlDMJob::Insert", "Failed to execute the command [sp_dm2_AddDMJob].");
                ed.Error("sqlDMJob::Insert", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                ed.DebugLvl("sqlDMJob::Insert", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if(e.InnerException != null)
                {
                    ed.Error("sqlDMJob::Insert", "InnerException is [{0}]. Error message ...\n\t{1}",
                        e.InnerException.GetType(), e.InnerException.Message);
                    ed.DebugLvl("sqlDMJob::Insert", 3, "InnerException [{0}] stack trace \n{1}",
                        e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // Any exception, whether it comes from building the command or from the database,
                // ends here as false, so the caller sees only success or failure and the details
                // are in the log.
                return(false);
            }

            return(true);
        }

        /// <summary>
        /// Update an existing job
        /// </summary>
        internal bool Update(string jobID, EDMJobState state, string results, int progress, 
            string setPendingReason, string clearPendingReason, EDMAttribute setAttr, EDMAttribute clearAttr)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            // Null strings are replaced with empty strings, so the procedure receives an empty
            // string rather than a null for these four arguments. progress and the two attribute
            // arguments are value types and cannot be null.
            if(jobID == null)
                jobID = "";
            if(results == null)
                results = "";
            if(setPendingReason == null)
                setPendingReason = "";
            if(clearPendingReason == null)
                clearPendingReason = "";
                
            // Logged at debug level 5 after the null replacement, so the log shows the values
            // actually bound.
            ed.DebugLvl("sqlDMJob::Update", 5, "Received Parameters: jobID[{0}], state[{1}], results[{2}], " +
                "progress[{3}], setPendingReason[{4}], clearPendingReason[{5}], setAttr[{6}], clearAttr[{7}]",
                jobID, state, results, progress, setPendingReason, clearPendingReason, setAttr, clearAttr);

            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_UpdateDMJob");
                cmd.CommandType = CommandType.StoredProcedure;
                // Concatenating the enum value writes its name, so this parameter is @i_JobID.
                cmd.Parameters.AddWithValue("@i_" + dmJob.Columns.JobID, jobID);
                cmd.Parameters.AddWithValue("@i_" + dmJob.Columns.JobState, state);
                cmd.Parameters.AddWithValue("@i_" + dmJob.Columns.Progress, progress);
                cmd.Parameters.AddWithValue("@i_" + dmJob.Columns.Results, results);
                // Pending reason and attribute each get a set parameter and a clear parameter, for
                // example @i_setPendingReason and @i_clearPendingReason. All four are sent on
                // every call, whether or not they are empty.
                cmd.Parameters.AddWithValue("@i_set" + dmJob.Columns.PendingReason, setPendingReason);
                cmd.Parameters.AddWithValue("@i_clear" + dmJob.Columns.PendingReason, clearPendingReason);
                cmd.Parameters.AddWithValue("@i_set" + dmJob.Columns.Attribute, setAttr);
                cmd.Parameters.AddWithValue("@i_clear" + dmJob.Columns.Attribute, clearAttr);
                
                // Passes null for the connection, so the choice of connection is left to
                // doCommand.
                doCommand(cmd, null);
            }
            catch (Exception e)
            {
                ed.Error("sqlDMJob::Update", "Failed to execute the command [sp_dm2_UpdateDMJob].");
                ed.Error("sqlDMJob::Update", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                ed.DebugLvl("sqlDMJob::Update", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
                if(e.InnerException != null)
                {
                    ed.Error("sqlDMJob::Update", "InnerException is [{0}]. Error message ...\n\t{1}",
                        e.InnerException.GetType(), e.InnerException.Message);
                    ed.DebugLvl("sqlDMJob::Update", 3, "InnerException [{0}] stack trace \n{1}",
                        e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                // As in Insert, the exception is logged together with any inner exception and
                // reported as false.
                return(false);
            }

            return(true);
        }

        /// <summary>
        /// Retrieve a page of jobs for the specified user and session
        /// </summary>
        /// <returns></returns>
        internal DataTable Select(string userGUID, string sessionID, int startPageNumber, int itemsOnPage, int numPages)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            // A null user or session becomes an empty string before it is logged and bound.
            if(userGUID == null)
                userGUID = "";
            if(sessionID == null)
                sessionID = "";
            
            ed.DebugLvl("sqlDMJob::Select", 5, "Received Parameters: userGUID[{0}], sessionID[{1}], startPageNumber[{2}], itemsOnPage[{3}], numPages[{4}]",
                        userGUID, sessionID, startPageNumber, itemsOnPage, numPages);
            
            SqlCommand cmd = new SqlCommand("sp_dm2_GetDMJob");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@i_UserGUID", userGUID);
            cmd.Parameters.AddWithValue("@i_SessionID", sessionID);
            // Paging values are passed on as given, with no range check here, so zero or negative
            // values reach the procedure unchanged.
            cmd.Parameters.AddWithValue("@i_StartPageNumber", startPageNumber);
            cmd.Parameters.AddWithValue("@i_ItemsOnPage", itemsOnPage);
            cmd.Parameters.AddWithValue("@i_NumPages", numPages);
            
            // There is no try block here, so anything doSelectCommand throws reaches the caller,
            // unlike Insert and Update.
            return(doSelectCommand(cmd));
        }
        /// <summary>
        /// Select the job with the corresponding container ID
        /// </summary>
        /// <param name="containerID"></param>
        /// <returns></returns>
        internal DataTable SelectByContainer(string containerID)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            if(containerID == null)
                containerID = "";
            
            ed.DebugLvl("sqlDMJob::SelectByContainer", 5, "Received Parameters: containerID[{0}]",
                        containerID);
            
            SqlCommand cmd = new SqlCommand("sp_dm2_GetDMJob");
            cmd.CommandType = CommandType.StoredProcedure;
            // Only @i_ContainerID is bound, so sp_dm2_GetDMJob receives none of the user, session
            // or paging parameters that Select sends.
            cmd.Parameters.AddWithValue("@i_ContainerID", containerID);
            
            return(doSelectCommand(cmd));
        }
        /// <summary>
        /// Select the job with the corresponding job ID
        /// </summary>
        /// <param name="jobID"></param>
        /// <returns></returns>
        internal DataTable SelectByJob(string jobID)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            if(jobID == null)
                jobID = "";
            
            ed.DebugLvl("sqlDMJob::SelectByJob", 5, "Received Parameters: jobID[{0}]",
                        jobID);
            
            SqlCommand cmd = new SqlCommand("sp_dm2_GetDMJob");
            cmd.CommandType = CommandType.StoredProcedure;
            // The same procedure is called again with only @i_JobID bound.
            cmd.Parameters.AddWithValue("@i_JobID", jobID);
            
            return(doSelectCommand(cmd));
        }
    }
}
