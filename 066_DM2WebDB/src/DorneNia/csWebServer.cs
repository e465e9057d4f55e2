/*
 * Answers web-server questions from the database: two licence checks, the list of installed web
 * servers, and the online help link. Each method first resolves a stored procedure name through
 * GetSPToExecute and returns a default value (false, an empty table or null) when that lookup
 * fails. Otherwise it builds an "exec" statement from the resolved name and runs it with
 * doSafeSelect. Results are read from the first row. Most methods catch and log query errors;
 * IsValidComplianceLicense does not catch them.
 */
using System;
using System.Data;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    internal sealed class csWebServer : csBase
    {
        internal csWebServer() { }

        /// <summary>
        /// Copies every key that the given dbBase reports through dmKeys into this instance's
        /// indexer.
        /// </summary>
        internal csWebServer(dbBase v)
        {
            foreach (string dmKey in v.dmKeys())
                this[dmKey] = v[dmKey];
        }

        /// <summary>
        /// Returns true only when the procedure's first column in the first row is positive. There
        /// is no try/catch here, so query or conversion errors reach the caller.
        /// </summary>
        internal bool IsValidComplianceLicense()
        {
            DM2WebLib.EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool result = false;
            string spName = "";
            if (!GetSPToExecute("IsValidLicense", "99999999999999999999", ref spName))
                return result;

            // The arguments are fixed literals, and the resolved procedure name is concatenated
            // into the statement text.
            string sqlQuery = "exec " + spName + " 0, 141, 1075";

            DataTable aTable = DM2WebDB.DorneNia.csBase.doSafeSelect(sqlQuery);
            if (aTable != null && aTable.Rows != null && aTable.Rows.Count > 0)
            {
                int id = Convert.ToInt32(aTable.Rows[0][0]);
                result = id > 0;
                log.DebugLvl("csWebServer::IsValidComplianceLicense", 5, "IsValidComplianceLicense check succeeded, returned [{0}]", (result ? "yes" : "no"));
            }
            aTable = null;
            return result;
        }

        internal bool HasLicenseForWebSearch()
        {
            DM2WebLib.EvDebugDM2Wrapper log = LogUtil.getLogger();
            bool result = false;
            string spName = "";
            if (!GetSPToExecute("IsValidLicense", "99999999999999999999", ref spName))
                return result;

            try
            {
                // Uses the same procedure as the compliance check with different fixed arguments.
                // Errors are logged at level 5 and leave the result false.
                string sqlQuery = "exec " + spName + " 0, 137, 1070";
                DataTable aTable = DM2WebDB.DorneNia.csBase.doSafeSelect(sqlQuery);
                if (aTable != null && aTable.Rows != null && aTable.Rows.Count > 0)
                {
                    int id = Convert.ToInt32(aTable.Rows[0][0]);
                    result = id > 0;
                    log.DebugLvl("csWebServer::HasLicenseForWebSearch", 5, "HasLicenseForWebSearch check succeeded, returned [{0}]", (result ? "yes" : "no"));
                }
                aTable = null;
            }
            catch (Exception ex)
            {
                log.DebugLvl("csWebServer::HasLicenseForWebSearch", 5, "HasLicenseForWebSearch check failed, Error[{0}]", ex.Message);
            }
            return result;
        }

        private enum Columns { clientId, name };
        private enum Columns_GetIISConfig { IISServer, IISAlias, docServer };

        internal DataTable GetWebServers()
        {
            DM2WebLib.EvDebugDM2Wrapper log = LogUtil.getLogger();

            // An empty table is returned when the procedure name cannot be resolved. If the query
            // throws, the empty table is kept because the assignment below never happens.
            DataTable webServersInfo = new DataTable();
            string spName = "";
            if (!GetSPToExecute("AppGetInstalledWebServerList", "99999999999999999999", ref spName))
                return webServersInfo;

            try
            {
                string sqlCommand = "exec " + spName;
                webServersInfo = DM2WebDB.DorneNia.csBase.doSafeSelect(sqlCommand);
            }
            catch (Exception ex)
            {
                log.DebugLvl("csWebServer::GetWebServers", 5, "Error[{0}]", ex.Message);
            }

            return webServersInfo;
        }

        internal string GetBookOnlineURL()
        {
            DM2WebLib.EvDebugDM2Wrapper log = LogUtil.getLogger();

            string bookOnlineURL = null;
            DataTable URLInfo = new DataTable();
            string spName = "";
            // Returns null when no procedure name is resolved, the same value used for a failed
            // query.
            if (!GetSPToExecute("GetOnlineHelpLink", "99999999999999999999", ref spName))
                return bookOnlineURL;

            try
            {
                string sqlCommand = "exec " + spName;
                URLInfo = doSafeSelect(sqlCommand);
                if (URLInfo != null && URLInfo.Rows != null && URLInfo.Rows.Count >= 1)
                {
                    // The URL is read from the IISServer column of the first row, whose name comes
                    // from the Columns_GetIISConfig member name.
                    bookOnlineURL = Convert.ToString(URLInfo.Rows[0][((Columns_GetIISConfig.IISServer).ToString())]);
                    log.DebugLvl("csWebServer::GetBookOnlineURL", 5, "Got bookOnlineURL[{0}]", (bookOnlineURL == null ? "null" : bookOnlineURL));
                }
            }
            catch (Exception ex) //We don't want an exception by this call to fail the application start-up
            {
                log.DebugLvl("csWebServer::GetBookOnlineURL", 5, "Error[{0}]", ex.Message);
                bookOnlineURL = null;
            }
            return bookOnlineURL;
        }
    }
}
