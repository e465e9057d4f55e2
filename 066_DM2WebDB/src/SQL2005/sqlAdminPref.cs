/*
 * Reads admin preference data through sqlBase helpers, each call building its own SqlCommand and
 * passing it to doSelectCommand. The dbBase constructor copies either the preference-value columns
 * or the filter-condition columns from another record, and getAdminPref later turns the
 * filter-condition values held by this instance into stored procedure parameters. Every method
 * catches its exceptions, logs them and returns null, or an empty string for getViewId, instead of
 * throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.SqlServer.Server;
using dmWebLib = DM2WebLib;

using DM2WebLib.Utils;
using dmAdminPref = DM2WebDB.dmAdminPref;


namespace DM2WebDB.SQL2005
{
    /// <summary>
    /// Manages access to the SQL Server Database
    /// This class uses methods of the base class to execute the actual SQL commands
    /// Codehistory: All code history is maintained in Source Control.
    /// </summary>
    internal class sqlAdminPref : sqlBase
    {
        public sqlAdminPref()
        {
        }

        /// <summary>
        /// Copies only entries whose value in m is non-null, so names missing from m stay unset
        /// here. The enum used to pick names is chosen by whether m has a PreferenceValue entry.
        /// </summary>
        public sqlAdminPref(dbBase m)
        {
            //if it is preference value, other parameters are not necessary
            //so add only PreferenceValue to the hasttable by checking the value in IDataReader
            //else add other parameters too.
            if (m[dmAdminPref.columns.PreferenceValue.ToString()] != null)
            {
                string[] dbColumns = Enum.GetNames(typeof(dmAdminPref.ePreferenceValue));
                foreach (string col in dbColumns)
                {
                    if (m[col] != null) this[col] = m[col];
                }
            }
            else
            {
                string[] dbColumns = Enum.GetNames(typeof(dmAdminPref.eFilterCondition));
                foreach (string col in dbColumns)
                {
                    if (m[col] != null) this[col] = m[col];
                }
            }
        }

        /// <summary>
        /// When doSelectCommand fails five times and throws, the catch below logs it and the caller
        /// gets null.
        /// </summary>
        public DataTable getDefaultAdminPref(string prefNames, bool isCustom, string siteMode)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            try
            {

                var cmd = new SqlCommand("sp_dm2_GetDefaultAdminPreference");
                cmd.CommandType = CommandType.StoredProcedure;

                // Turns a null prefNames into an empty string before it is sent.
                if(String.IsNullOrEmpty(prefNames))
                    prefNames = "";

                // A null or empty siteMode is sent as "Admin".
                if (String.IsNullOrEmpty(siteMode))
                    siteMode = "Admin";


                cmd.Parameters.AddWithValue("@i_PrefNames", prefNames);
                cmd.Parameters.AddWithValue("@i_siteMode", siteMode);
                // The flag is sent as the integer 1 or 0.
                cmd.Parameters.AddWithValue("@i_IsCustom", isCustom ? 1 : 0);

                return doSelectCommand(cmd);
            }
            catch(Exception ex)
            {
                dbgUtil.logException("sqlAdminPref::getDefaultAdminPref", ex);
            }

            return null;
        }

        /// <summary>
        /// Sends only values already stored in this instance, normally by the dbBase constructor.
        /// An instance made with the parameterless constructor, with nothing set afterwards, calls
        /// the procedure with no parameters.
        /// </summary>
        public DataTable getAdminPref()
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            try
            {
                var cmd = new SqlCommand("sp_dm2_GetAdminPref");
                cmd.CommandType = CommandType.StoredProcedure;

                string[] dbColumns = Enum.GetNames(typeof(dmAdminPref.eFilterCondition));

                foreach (string col in dbColumns)
                {
                    // Each non-null value becomes a parameter named "@i_" followed by its enum
                    // name. Null values are left out.
                    if (this[col] != null)
                        cmd.Parameters.AddWithValue("@i_" + col, this[col]);
                }
                return doSelectCommand(cmd);
            }
            catch (Exception ex)
            {
                dbgUtil.logException("sqlAdminPref::getAdminPref", ex); 
            }

            return null;
        }
        
        /// <summary>
        /// iXml is sent unchanged as the procedure's only parameter.
        /// </summary>
        public DataTable select(string iXml)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            try
            {
                var cmd = new SqlCommand("sp_dm2_AdminPreferenceOperation");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_input", iXml);

                return doSelectCommand(cmd);
            }
            catch (Exception ex)
            {
                dbgUtil.logException("sqlAdminPref::select", ex);
            }
            return null;
        }

        /// <summary>
        /// Runs as plain text, not as a stored procedure. It returns the views whose ViewName is
        /// not among the rows that dbo.splitStringToTable produces from notEqual. A null notEqual
        /// is sent as an empty string.
        /// </summary>
        public DataTable selectViewName(string notEqual)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            try
            {
                string strSelect = "select Id,ViewName from DMSearchView where ViewName not in(select * from dbo.splitStringToTable(@notEqual))";
                var cmd = new SqlCommand(strSelect);
                cmd.Parameters.AddWithValue("@notEqual", notEqual ?? string.Empty);
                return doSelectCommand(cmd);
            }
            catch(Exception ex)
            {
                dbgUtil.logException("sqlAdminPref::selectViewName", ex);
            }
            return null;
        }

        /// <summary>
        /// Static, so it needs no instance data. Returns the Id of the first matching row as text,
        /// or an empty string when no row matches or the query throws.
        /// </summary>
        public static string getViewId(int binaryWeightage)
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            string viewId = string.Empty;
            try
            {
                string strSelect = string.Format("select Id from DMSearchView where BinaryWeightage = {0}", binaryWeightage);
                var cmd = new SqlCommand(strSelect);
                DataTable dt = doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    viewId = dt.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                dbgUtil.logException("sqlAdminPref::selectUserName", ex);
            }

            return viewId;
        }

        /// <summary>
        /// Each UserGUID and UserName pair appears once. Returns null after logging when the query
        /// fails.
        /// </summary>
        public DataTable selectUserName()
        {
            dmWebLib.EvDebugDM2Wrapper dbgUtil = LogUtil.getLogger();
            try
            {
                string strSelect = "select distinct UserGUID, UserName from [DMUserSession]";
                var cmd = new SqlCommand(strSelect);
                return doSelectCommand(cmd); 
            }
            catch(Exception ex)
            {
                dbgUtil.Error("sqlAdminPref::selectUserName", "Failed to execute the select statement for retrieving UserNames.");
                dbgUtil.logException("sqlAdminPref::selectUserName", ex);
            }
            return null;
        }

    }
}
