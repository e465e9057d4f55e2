/*
 * Looks up a single global parameter by name through the AppGetGlobalParam stored procedure. It
 * returns the raw object from the "value" column of the first row. The result is null for an empty
 * or null name, an unresolved procedure, no row, a NULL value or a logged exception. Every lookup
 * that reaches the end is logged at level 5.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Xml.Serialization;

using DM2ContentIndexingMsg;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    internal class csGlobalParam : csBase
    {
        internal csGlobalParam()
        { }
        /// <summary>
        /// Copies each entry listed by cscore.dmKeys() into this instance's indexer under the same
        /// key.
        /// </summary>
        internal csGlobalParam(dbBase cscore)
        {
            foreach (string type in cscore.dmKeys())
            {
                this[type] = cscore[type];
            }
        }

        private enum Columns_GetGlobalParam
        {
            value
        }
        /// <summary>
        /// The returned object keeps the column's database type. Callers must convert it
        /// themselves.
        /// </summary>
        internal object GetGlobalParam(String paramName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            Object paramValue = null;

            if (String.IsNullOrEmpty(paramName))
                return paramValue;

            DataTable dt = new DataTable();
            string sqlCmd = "";

            if (!GetSPToExecute("AppGetGlobalParam", "99999999999999999999", ref sqlCmd))
                return paramValue;
            try
            {
                SqlCommand cmd = new SqlCommand(sqlCmd);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_paramName", paramName);
                dt = doSelectCommand(cmd);
                if ((dt != null) && (dt.Rows != null) && (dt.Rows.Count > 0))
                {
                    // A DBNull value is turned into null, so callers see a NULL column the same as
                    // a missing row.
                    if (dt.Rows[0][Columns_GetGlobalParam.value.ToString()] != DBNull.Value)
                        paramValue = dt.Rows[0][Columns_GetGlobalParam.value.ToString()];
                }
            }
            catch (Exception e)
            {
                logger.logException("csGlobalParam::GetGlobalParam", e);
            }
            logger.DebugLvl("csGlobalParam::GetGlobalParam", 5, "Got paramName [{0}] paramValue [{1}]", paramName, (paramValue != null) ? paramValue.ToString() : "NULL VALUE");

            return paramValue;
        }
    }
}
