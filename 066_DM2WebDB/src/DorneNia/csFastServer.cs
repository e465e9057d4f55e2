/*
 * Queries stored procedures for search-server, FLA-server, share-name and SharePoint-client data.
 * Each method resolves or names a procedure, runs it through a csBase helper and returns the raw
 * DataTable or a filled object. Failures are caught and turn into an empty table or null rather
 * than an exception. The copy constructor fills this instance's indexer from a dbBase instance,
 * entry by entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections;

using DM2WebLib;
using DM2WebLib.Utils;
using DM2ContentIndexingMsg;

namespace DM2WebDB.DorneNia
{
    internal sealed class csFastServer : csBase
    {
        internal csFastServer()
        { }
        /// <summary>
        /// Copies each entry listed by cscore.dmKeys() into this instance under the same key.
        /// </summary>
        internal csFastServer(dbBase cscore)
        {
            foreach (string type in cscore.dmKeys())
            {
                this[type] = cscore[type];
            }
        }

        private enum Columns_GetFastServers
        {
            serverName
        }
        /// <summary>
        /// Runs the resolved server-list procedure as "exec &lt;name&gt;". When returnAll is false,
        /// rows with a null or empty serverName or engineName are dropped. For example, a row with
        /// a serverName but a NULL engineName is removed. If the procedure cannot be resolved, an
        /// empty table is returned.
        /// </summary>
        internal DataTable GetFastServers(bool returnAll)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();


            DataTable dt = new DataTable();
            DataTable dt1 = new DataTable();

            string sqlCmd = string.Empty;
            string sql = string.Empty;

            if (!GetSPToExecute("AppGetFastServerList", "99999999999999999999", ref sqlCmd))
                return dt;

            try
            {

                sql = "exec " + sqlCmd;
                dt = doSafeSelect(sql);
                if (!returnAll)
                {
                    if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    {
                        string filter = string.Format(" LEN(ISNULL({0},'')) = 0 OR LEN(ISNULL({1},'')) = 0 ",
                                                        dmFastServer.Columns_GetFastServers.serverName.ToString(),
                                                        dmFastServer.Columns_GetFastServers.engineName.ToString());
                        // Select collects the matching rows into an array first. Rows can then be
                        // removed from dt.Rows without changing the collection being looped over.
                        DataRow[] deletedRows = dt.Select(filter);
                        foreach (DataRow deletedRow in deletedRows)
                            dt.Rows.Remove(deletedRow);
                    }
                }
            }
            catch (Exception e)
            {
                LogCommandError(sql, e, logger, "csFastServer::GetFastServers");
            }
            
            return dt;
        }

        /// <summary>
        /// Builds a CIServer from the first row returned by DCGetSearchServer. It returns null when
        /// no row comes back or the command throws before a row is read.
        /// </summary>
        internal DM2ContentIndexingDataContract.CIServer getDownloadCenterCloud()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            SqlCommand cmd = null;
            DM2ContentIndexingDataContract.CIServer ciSvr = null;
            try
            {
                cmd = new SqlCommand("DCGetSearchServer");
                cmd.CommandType = CommandType.StoredProcedure;
                DataTable dtFastServers = doSelectCommand(cmd);
                if (dtFastServers != null && dtFastServers.Rows.Count > 0)
                {
                    DataRow row = dtFastServers.Rows[0];
                    ciSvr = new DM2ContentIndexingDataContract.CIServer();
                    ciSvr.cIServerURL = row[dmFastServer.Columns_GetFastServers.serverName.ToString()].ToString();
                    ciSvr.clientId = (int)row[dmFastServer.Columns_GetFastServers.clientId.ToString()];
                    ciSvr.clientName = row[dmFastServer.Columns_GetFastServers.clientName.ToString()].ToString();
                    ciSvr.cloudID = (int)row[dmFastServer.Columns_GetFastServers.cloudId.ToString()];
                    // baseport is parsed from text, while clientId and cloudID are cast directly
                    // to int.
                    ciSvr.basePort = int.Parse(row[dmFastServer.Columns_GetFastServers.baseport.ToString()].ToString());
                    ciSvr.hostName = row[dmFastServer.Columns_GetFastServers.hostName.ToString()].ToString();
                    ciSvr.version = row[dmFastServer.Columns_GetFastServers.version.ToString()].ToString();
                }
            }
            catch (Exception e)
            {
                logger.logException("csFastServer::getDownloadCenterCloud", e);
            }

            return ciSvr;
        }

        /// <summary>
        /// Sends the client ids to AppGetFLAServerList as one comma-separated string; for example,
        /// [4, 9] becomes "4,9". A null or empty list, or a logged exception, returns null.
        /// </summary>
        internal DataTable GetFLAServers(List<int> clientIdList)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                if (clientIdList != null && clientIdList.Count > 0)
                {
                    string clientListIDs = string.Join(",", clientIdList.ToArray());
                    logger.DebugLvl("csFastServer::GetFLAServers", 5, " clientListIDs : [{0}]", clientListIDs);
                    SqlCommand cmd = new SqlCommand("AppGetFLAServerList");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@i_clientIdList", clientListIDs);
                    return doSelectCommand(cmd);
                }
            }
            catch (Exception e)
            {
                logger.logException("csFastServer::GetFLAServers", e);
            }

            return null;
        }

        private enum Columns_GetShareNamePair
        {
            dirName,
            shareName
        }
        /// <summary>
        /// Builds the call text by hand. For example, clientId 5 and appTypeId 2 give "exec
        /// &lt;resolved name&gt; 5, 2". Any exception is swallowed without logging, and the empty
        /// table created earlier is returned.
        /// </summary>
        internal DataTable GetShareNamePair(int clientId, int appTypeId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csFastServer::GetShareNamePair", 5,
                            "Received input param: clientId [{0}], appTypeId[{1}]", clientId, appTypeId);

            DataTable dt = new DataTable();
            string sqlCmd = "";
            if (!GetSPToExecute("AppGetShareNamePairInfo", "99999999999999999999", ref sqlCmd))
                return dt;
            try
            {
                String sql = "exec " + sqlCmd + " " + clientId + ", " + appTypeId;
                dt = doSafeSelect(sql);
            }
            catch
            {
            }

            return dt;
        }

        internal Object GetSharepointInfo(int ClientId)
        {
            Hashtable sp = new Hashtable();
            sp.Add("@i_clientId", ClientId);
            // Uses the overload that takes the procedure name first and a Hashtable of parameters,
            // unlike the request-object calls elsewhere.
            return executeXMLOnSP("DM2GetSharePointClientProp", sp);          
        }
    }

}
