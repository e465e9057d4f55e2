/*
 * Writes item report rows through sp_dm2_AddItemReport and sp_dm2_UpdateItemReport. The dbBase
 * constructor copies values keyed by dmItemReport.Columns into the inherited indexer. Insert reads
 * those values back, binds each one that is not null, and returns the new Id through an
 * input-output parameter that it also stores in the indexer. Update takes its four values as
 * arguments instead. Both methods log errors through LogCommandError and return false rather than
 * throwing.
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
    /// sqlItemReport class for ItemProcess Report handling
    /// </summary>
    internal sealed class sqlItemReport : sqlBase
    {
        /// <summary>
        /// performs default item initialization
        /// </summary>
        internal sqlItemReport()
        {
        }


        /// <summary>
        /// performs constructor based item initialization
        /// </summary>
        internal sqlItemReport(dbBase v)
        {
            string[] names = Enum.GetNames(typeof(dmItemReport.Columns));
            foreach (string colName in names)
            {
                // Null values in v are skipped.
                if (v[colName] != null)
                    this[colName] = v[colName];
            }
        }

        /// <summary>
        /// updates reports on item upload failure
        /// </summary>
        /// <param name="jobId">DMItemTransfer.Id</param>
        /// <param name="status">DMItemTransfer.status</param>
        /// <param name="errCode">error code report gets updated against error</param>
        /// <param name="reason">reason for failure</param>
        /// <returns></returns>
        internal bool Update(int jobId, int status, int errCode, string reason)
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            bool ret = false;
            // reason is the only argument that can be null, and a null is sent as an empty string.
            if (reason == null)
                reason = string.Empty;

            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_UpdateItemReport");
                cmd.CommandType = CommandType.StoredProcedure;
                // Parameter names use the enum member names exactly as written, for example
                // @i_jobId and @i_errCode.
                cmd.Parameters.AddWithValue("@i_" + dmItemReport.Columns.jobId.ToString(), jobId);
                cmd.Parameters.AddWithValue("@i_" + dmItemReport.Columns.status.ToString(), status);
                cmd.Parameters.AddWithValue("@i_" + dmItemReport.Columns.errCode.ToString(), errCode);
                cmd.Parameters.AddWithValue("@i_" + dmItemReport.Columns.reason.ToString(), reason);
                doCommand(cmd, null);
                // Set only after doCommand returns without throwing.
                ret = true;

            }
            catch (Exception e)
            {
                this.LogCommandError("sp_dm2_UpdateItemReport", e, ed, "sqlItemReport::Update");
                ret = false;
            }

            return (ret);
        }

        /// <summary>
        ///  inserts new item reports in database
        /// </summary>
        /// <returns></returns>
        internal bool Insert()
        {
            EvDebugDM2Wrapper ed = LogUtil.getLogger();
            bool ret = false;
            try
            {
                SqlCommand cmd = new SqlCommand("sp_dm2_AddItemReport");
                cmd.CommandType = CommandType.StoredProcedure;

                string[] colNames = Enum.GetNames(typeof(dmItemReport.Columns));
                foreach (string colName in colNames)
                {
                    // Null columns are left out entirely. Id is also excluded here because it is
                    // added below with its own direction.
                    if (this[colName] != null && colName != dmItemReport.Columns.Id.ToString())
                        cmd.Parameters.AddWithValue("@i_" + colName, this[colName]);
                }
                SqlParameter newID = new SqlParameter("@i_" + dmItemReport.Columns.Id.ToString(), this[dmItemReport.Columns.Id.ToString()]);
                // InputOutput sends the current Id value in and lets the procedure write the new
                // Id back into newID.Value.
                newID.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(newID);
                doCommand(cmd, null);
                // Copies the returned Id into this record so the caller can read it after Insert.
                this[dmItemReport.Columns.Id.ToString()] = newID.Value;
                // Success requires an Id above zero, so 0 gives false and 17 gives true. A DBNull
                // result makes Convert.ToInt32 throw, and the catch turns that into false.
                ret = Convert.ToInt32(newID.Value) > 0;
            }
            catch (Exception e)
            {
                this.LogCommandError("sp_dm2_AddItemReport", e, ed, "sqlItemReport::Insert");
                ret = false;
            }


            return (ret);
        }

    }
}
