/*
 * Reads advanced-search group data for one site mode and group through a stored procedure. It can
 * also build an instance from any dbBase by copying the fields named in
 * dmAdvSearchGroupData.Columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.SQL2005
{
    internal sealed class sqlAdvSearchGroupData : sqlBase
    {
        internal sqlAdvSearchGroupData()
        {
        }

        internal sqlAdvSearchGroupData(dbBase b)
        {
            // Only names listed in dmAdvSearchGroupData.Columns are copied, and a null value in b
            // leaves the matching field here unset.
            foreach (string s in Enum.GetNames(typeof(dmAdvSearchGroupData.Columns)))
                if (b[s] != null)
                    this[s] = b[s];
        }

        internal DataTable Select(string siteMode, int groupId)
        {
            EvDebugDM2Wrapper evLllogger = LogUtil.getLogger();
            // Only siteMode is logged; groupId is passed to the procedure without being logged.
            evLllogger.DebugLvl("sqlSetting::Select", 5, "Received Parameters: SiteMode[{0}]", new object[] { siteMode });

            SqlCommand q = new SqlCommand("sp_dm2_GetAdvSearchGroupData");
            q.CommandType = CommandType.StoredProcedure;
            q.Parameters.AddWithValue("@i_SiteMode", siteMode);
            q.Parameters.AddWithValue("@i_GroupId", groupId);
            return sqlBase.doSelectCommand(q);
        }
    }
}
