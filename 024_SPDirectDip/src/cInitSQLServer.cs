/*
 * Detects which configuration database layout a SQL Server holds and reports it as a version
 * number. CheckSPDBVersion first connects the shared singleton CSPSQLConnection through
 * InitializeSQLServerConnection, then runs its queries on that same instance. A row in
 * VirtualServers yields 11; otherwise a web-application row in Objects yields 12. A query that
 * returns false stops the check with the connection's error text, while an exception from the
 * first query leads to the Objects query instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using SPSQLConnection;

namespace SPDirectDip
{
    public class CInitSQLServer
    {
        /// <summary>
        /// Returns true only when a version was found. On false, iVersion stays -1 and sError holds
        /// the connection or exception message, or whatever InitializeSQLServerConnection left in
        /// it when no matching row exists.
        /// </summary>
        public static bool CheckSPDBVersion(string sSQLServer, string sConfigDB, out int iVersion, out string sError)
        {
            iVersion = -1;

            if (false == CInitSQLServer.InitializeSQLServerConnection(sSQLServer, out sError))
                return false;

            // Doubling each ] keeps the name valid inside the [ ] quoting of the use statement, so
            // db]x becomes [db]]x]. A null name becomes an empty one.
            string sConfigDBName = (sConfigDB ?? "").Replace("]", "]]");

            String sSQL = "";
            sSQL = "use [" + sConfigDBName + "]\n";
            sSQL += "select TOP 1 Properties ";
            sSQL += "from VirtualServers ";
            sSQL += "where Properties IS NOT NULL ";

            DataSet ds = new DataSet();
            try
            {
                CSPSQLConnection oConn = CSingletonSPSQLConnection.GetInstance();
                // A false return ends the check with the connection's error and does not try the
                // fallback. Only an exception thrown here or by ds.Tables[0] reaches the outer
                // catch below.
                if (false == oConn.runQueryWithResults(sSQL, out ds))
                {
                    sError = oConn.getErrorString();
                    return false;
                }
                //If table "VirtualServers" is empty, look for a web application in "Objects"
                if (ds.Tables[0].Rows.Count == 0)
                {
                    sSQL = "use [" + sConfigDBName + "]\n";
                    sSQL += "select TOP 1 Properties ";
                    sSQL += "from Objects ";
                    sSQL += "where Properties like '<object type=\"Microsoft.SharePoint.Administration.SPWebApplication,%' ";

                    try
                    {
                        oConn = CSingletonSPSQLConnection.GetInstance();
                        if (false == oConn.runQueryWithResults(sSQL, out ds))
                        {
                            sError = oConn.getErrorString();
                            return false;
                        }
                        // No web-application row in either table means no version can be reported,
                        // so the method returns false with iVersion still -1.
                        if (ds.Tables[0].Rows.Count == 0)
                            return false;
                        iVersion = 12;
                    }
                    catch (Exception e)
                    {
                        sError = e.Message;
                        return false;
                    }
                }
                else
                {
                    iVersion = 11;
                }
            }
            catch
            {
                //Without a VirtualServers table, query the Objects table instead
                sSQL = "use [" + sConfigDBName + "]\n";
                sSQL += "select TOP 1 Properties ";
                sSQL += "from Objects ";
                sSQL += "where Properties like '<object type=\"Microsoft.SharePoint.Administration.SPWebApplication,%' ";

                try
                {
                    CSPSQLConnection oConn = CSingletonSPSQLConnection.GetInstance();
                    if (false == oConn.runQueryWithResults(sSQL, out ds))
                    {
                        sError = oConn.getErrorString();
                        return false;
                    }
                    else if (ds.Tables[0].Rows.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        iVersion = 12;
                    }
                }
                catch (Exception e)
                {
                    sError = e.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Connects the process-wide singleton instance. CheckSPDBVersion's queries reuse that
        /// instance, so this call must succeed before they run.
        /// </summary>
        public static bool InitializeSQLServerConnection(string sSQLServer, out string sError)
        {                        
            CSPSQLConnection oConn = CSingletonSPSQLConnection.GetInstance();        
            if (false == oConn.Connect(sSQLServer, out sError))
                return false;
            return true;
        }
    }
}
