using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

using DM2WebLib;

namespace DM2WebDB.SRMWebReports.DBLayer
{
    #region Stored procedure executor

    /// <summary>
    /// SPDraraNoxecutor -  This class executes the stored procedure on DorneNia database present in the passed in instance
    /// </summary>
    sealed class SPDraraNoxecutor : srmBase
    {
        #region Static Methods

        /// <summary>
        /// Execute the stored procedure by overriding CommandText , CommandTimeout and CommandType and Parameters 
        /// </summary>
        /// <returns>DataTable result from the stored procedure</returns>
        /// <param name="spName">Name of the stored procedure to be executed</param>
        /// <param name="args">Array of arguments which are passed as it without changing their order</param>
        /// <exception cref="System.Exception">All exceptions are consumed here and return value is NULL. Top level should check that for return value and run against that or process further</exception>
        internal static System.Data.DataTable ExecuteStoredProcedure(string spName, params Object[] args)
        {
            EvDebugDM2Wrapper debug = new EvDebugDM2Wrapper();
            debug.ModuleName = "WebReports";
            SqlCommand cmd = new SqlCommand();
            StringBuilder charBuffer = new StringBuilder(1024);
            // The SQL text runs as plain Text of the form "exec spName @p0, @p1, ...". spName is
            // pasted in as it is, and only the arguments are passed as parameters.
            charBuffer.AppendFormat("exec {0} ", spName);
            bool needsComma = false;
            int paramIndex = 0;
            // Arguments are bound by position, so their order must match the procedure's declared
            // parameters. For example, two arguments give "exec X @p0, @p1".
            foreach (Object arg in args)
            {
                if (needsComma)
                {
                    // A comma goes before every parameter except the first.
                    charBuffer.Append(", ");
                }
                string paramName = "@p" + paramIndex;
                paramIndex++;
                charBuffer.Append(paramName);
                // Null arguments are sent as DBNull, since a parameter whose value is null is not
                // sent at all.
                cmd.Parameters.AddWithValue(paramName, arg ?? DBNull.Value);
                needsComma = true;
            }
            DataTable Result = null;
            string CommandText = charBuffer.ToString();
            cmd.CommandText = CommandText;
            cmd.CommandType = CommandType.Text;
            try
            {
                debug.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 2, "Executing stored procedure against dornenia database : [{0}]", CommandText);
                // doSelectCommand logs a failed query and throws it on, so it ends in the null
                // result below, not in an empty table.
                Result = doSelectCommand(cmd);
            }
            catch (Exception excep)
            {
                debug.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 1, "Error executing stored procedure [{0}] against dornenia database : [{1}].[{2}]", spName, excep.Source, excep.Message);
                debug.DebugLvl("DBLayer::SPDraraNoxecutor::ExecuteStoredProcedure", 1, "Failed statement : [{0}]", CommandText);
                Result = null;
            }
            return Result;
        }

        #endregion
    }

    #endregion
}
