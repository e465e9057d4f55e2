using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.SqlServer.Server;

using DM2WebLib.Utils;

using dmWebLib = DM2WebLib;

namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Manages access to the SQL Server Database
    /// This class uses methods of the base class to execute the actual SQL commands
    /// Codehistory: All code history is maintained in Source Control.
    /// </summary>
    internal sealed class sqlAdvSearchFieldData : sqlBase
    {
        #region constructors

        internal sqlAdvSearchFieldData()
        {
        }

        /// <summary>
        /// Copies only the column names defined by dmAdvSearchGroupData.Columns that are non-null
        /// on the source.
        /// </summary>
        internal sqlAdvSearchFieldData(dbBase m)
        {
            string[] dbColumns = Enum.GetNames(typeof(dmAdvSearchGroupData.Columns));
            string col;
            foreach (string key in dbColumns)
            {
                if (m[key] != null)
                {
                    col = key;
                    this[col] = m[key];
                }
            }
        }
        #endregion

        /// <summary>
        /// Unlike the sqlAdminPref readers, this method does not catch exceptions. Once the retries
        /// are used up, database errors reach the caller.
        /// </summary>
        internal DataTable Select(string siteMode, int groupId)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            
            // The log tag reads sqlSetting::Select rather than this class's name.
            dbgUtil.DebugLvl("sqlSetting::Select", (long)dmWebLib.dmDebugConstants.eDebugLvls.eSQLVerbose, "Received Parameters: groupId[{0}] and sitemode[{1}]", groupId, siteMode); 

            var cmd = new SqlCommand("sp_dm2_GetAdvSearchFieldData");
            cmd.CommandType = CommandType.StoredProcedure;
            
            cmd.Parameters.AddWithValue("@i_SiteMode", siteMode);
            cmd.Parameters.AddWithValue("@i_GroupID", groupId);
            return doSelectCommand(cmd);
        }
    }
}
