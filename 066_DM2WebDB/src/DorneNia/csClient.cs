/*
 * Reads client, subclient, CommCell, user and license data from SQL Server tables and stored
 * procedures, and returns it as DataTables, DataRows, strings or ref/out values. Most methods
 * follow one path: build SQL text or a parameterized SqlCommand, run it through the inherited
 * doSafeSelect or doSelectCommand, check that the table is non-null and has rows, convert columns
 * of the first row, and log at debug level. Several methods first resolve a stored procedure name
 * with GetSPToExecute, passing a logical name and a fixed second argument, and return their
 * default result without querying if that lookup fails. Exceptions inside the query blocks are
 * caught and logged, so callers get defaults (0, -1, empty string, empty table, false or null)
 * instead of errors. The class keeps no fields of its own between calls; only the keyed values
 * inherited from csBase are carried on the instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using DM2WebLib.Utils;

/// <summary>
/// This class implements client interface to drarano
/// </summary>
/// 
namespace DM2WebDB.DorneNia
{
    //csClient = Drarano Client
    internal sealed class csClient : csBase
    {
        const string sqlQueryFormat =
@"
declare @i_userid int
set @i_userid = (select top 1 id from umusers where [userGUID] = @userGUID AND enabled=1)
exec {0} @i_userid
";

        /// <summary>
        /// Same batch text as sqlQueryFormat; within this class it is read only by GetCIClients, so
        /// the two can be changed independently.
        /// </summary>
        const string GetCIClientsQuery =
@"
declare @i_userid int
set @i_userid = (select top 1 id from umusers where [userGUID] = @userGUID AND enabled=1)
exec {0} @i_userid
";

        internal csClient() : base()
        { }

        /// <summary>
        /// Copies every key that v.dmKeys() reports into this instance through the indexer, so the
        /// new object starts with the same keyed values as v.
        /// </summary>
        internal csClient(dbBase v)
            : base()
        {
            foreach (string key in v.dmKeys())
                this[key] = v[key];
        }

        /// <summary>
        /// Resolves the procedure registered as "GetOEMId", executes it with no arguments and reads
        /// the oemId column of the first row. Returns true only when a row came back and converted;
        /// oemId is 0 in every other case.
        /// </summary>
        internal bool GetOEMID(out int oemId)
        {
            var logger = LogUtil.getLogger();

            bool suc = false;
            System.Data.DataTable dt = new System.Data.DataTable();
            oemId = 0;
            string spName = "";
            
            // A failed name lookup returns false at once, before any query runs and before the
            // debug log below.
            if (!GetSPToExecute("GetOEMId", "99999999999999999999", ref spName)) return suc;

            try
            {
                string sql = "exec " + spName;
                dt = doSafeSelect(sql);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // The column name is the text of Columns_GetOEMID.oemId; a DBNull value makes
                    // Convert.ToInt32 throw, which is caught, so oemId stays 0 and suc stays
                    // false.
                    oemId = Convert.ToInt32(dt.Rows[0][Columns_GetOEMID.oemId.ToString()]);
                    suc = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetOEMID", ex);
            }

            logger.DebugLvl("csClient::GetOEMID", (int)CoreDebugSettings.LVL_5,
                "Got OEMID [{0}]", oemId);

            return suc;
        }

        /// <summary>
        /// Returns every App_commcell row as id and number, or null when the query throws, so
        /// callers must check for null rather than an empty table.
        /// </summary>
        internal System.Data.DataTable GetAllCommCellNumbers()
        {
            var logger = LogUtil.getLogger();

            try
            {
                string sql = "SELECT id, number from App_commcell";
                return doSafeSelect(sql);
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetAllCommCellNumbers", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the number for one App_commcell id, or 0 when no row matches or the query fails;
        /// a stored 0 and a missing row give the same result.
        /// </summary>
        internal int GetCommCellNumberById(int commCellId)
        {
            var logger = LogUtil.getLogger();
            int commCellNumber = 0;

            try
            {
                // ISNULL turns a NULL number into 0 so Convert.ToInt32 below does not fail on
                // DBNull.
                string sqlStr = @"SELECT ISNULL(number, 0) from App_commcell WITH(NOLOCK) where id = @id";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@id", commCellId);

                DataTable dataTable = doSelectCommand(sqlCmd);
                if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    commCellNumber = Convert.ToInt32(dataTable.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetCommCellNumberById", ex);
            }

            logger.DebugLvl("csClient::GetCommCellNumberById", (int)CoreDebugSettings.LVL_5,
                "Got CommCellNumber [{0}]", commCellNumber);

            return commCellNumber;
        }

        internal bool GetCommCellNumber(out int commCellNumber)
        {
            var logger = LogUtil.getLogger();
            bool found = false;
            commCellNumber = 0;
            try
            {
                // Reads the row with id 2 only; other methods also treat id 2 in APP_Client and
                // APP_CommCell as the DraraNo itself. Success needs exactly one row.
                string sql = "SELECT number from App_commcell where id = 2";
                DataTable dt = doSafeSelect(sql);
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    // A NULL number throws here and is caught, leaving found false and
                    // commCellNumber 0.
                    commCellNumber = Convert.ToInt32(dt.Rows[0][0]);
                    found = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetCommCellNumber", ex);
            }
            logger.DebugLvl("csClient::GetCommCellNumber", (int)CoreDebugSettings.LVL_5,
                "Got CommCellNumber [{0}]", commCellNumber);

            return found;
        }

        /// <summary>
        /// Returns the rows produced by the procedure registered as "getClientListAndInitialProps"
        /// for the user with this GUID. An empty table with no columns comes back when the name
        /// lookup fails, when userGUID is null, empty or whitespace, or when the query throws.
        /// </summary>
        internal DataTable GetClients(string userGUID)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetClients", (int)CoreDebugSettings.LVL_5,
                "Received input param: userGUID [{0}]",
                userGUID);

            DataTable dt = new DataTable();
            string allClientsAndPropsSPName = "";

            // The name lookup happens before the GUID is checked, so a failed lookup returns early
            // even for a valid GUID.
            if (!GetSPToExecute("getClientListAndInitialProps", "99999999999999999999",
                ref allClientsAndPropsSPName)) return dt;

            if (!string.IsNullOrWhiteSpace(userGUID))
            {

                try
                {
                    // Only the resolved procedure name is formatted into the SQL text; the GUID is
                    // sent as the @userGUID parameter.
                    string sqlStr = string.Format(sqlQueryFormat, allClientsAndPropsSPName);

                    SqlCommand sqlCmd = new SqlCommand(sqlStr);
                    sqlCmd.CommandType = CommandType.Text;

                    sqlCmd.Parameters.AddWithValue("@userGUID", userGUID);

                    dt = doSelectCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    logger.logException("csClient::GetClients", ex);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns every APP_CLIENT row with columns aliased r_id, r_name, r_net_hostname and
        /// r_guid; on exception the empty table created here is returned. WITH(NOLOCK) lets the
        /// read see uncommitted rows.
        /// </summary>
        internal DataTable GetAllClients()
        {
            var logger = LogUtil.getLogger();

            DataTable dt = new DataTable();

            try
            {
                string sqlStr = @"SELECT ID AS r_id, name as r_name, net_hostname as r_net_hostname, GUID as r_guid FROM APP_CLIENT WITH(NOLOCK)";

                dt = doSafeSelect(sqlStr);
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetAllClients", ex);
            }

            return dt;
        }

        /// <summary>
        /// Same flow as GetClients but with the procedure registered as "DM2GetCIClientsAndProps".
        /// The guard only checks for null or zero length, so a whitespace-only GUID still runs the
        /// query and simply matches no user.
        /// </summary>
        internal DataTable GetCIClients(string userGUID)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetCIClients", (int)CoreDebugSettings.LVL_5,
                "Received input param: userGUID [{0}]",
                (userGUID == null) ? "null" : userGUID);

            DataTable dt = new DataTable();
            string allCIClientsAndPropSPName = "";
            
            if (!GetSPToExecute("DM2GetCIClientsAndProps", "99999999999999999999",
                ref allCIClientsAndPropSPName)) return dt;

            if (userGUID != null && userGUID.Length > 0)
            {

                try
                {
                    string sqlStr = string.Format(GetCIClientsQuery, allCIClientsAndPropSPName);

                    SqlCommand sqlCmd = new SqlCommand(sqlStr);
                    sqlCmd.CommandType = CommandType.Text;

                    sqlCmd.Parameters.AddWithValue("@userGUID", userGUID);

                    dt = doSelectCommand(sqlCmd);
                }
                catch (Exception ex)
                {
                    logger.logException("csClient::GetCIClients", ex);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns net_hostname of the APP_Client row with id 2, or an empty string when there is
        /// not exactly one such row or the query throws.
        /// </summary>
        internal string GetCSHostName()
        {
            var logger = LogUtil.getLogger();

            // string.Format with no arguments returns the literal unchanged.
            string sqlStr = string.Format("select net_hostname from APP_Client with (NOLOCK) where id=2");

            try
            {
                DataTable dt = doSafeSelect(sqlStr);
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    // A NULL net_hostname converts to an empty string here rather than throwing.
                    return Convert.ToString(dt.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                // Unlike most methods here, a failure is written only as a level-1 debug message
                // holding the stack trace.
                logger.DebugLvl("csClient::GetCSHostName", (int)CoreDebugSettings.LVL_1,
                    "Exception [{0}]"
                    , ex.StackTrace);
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up one APP_Client row by host name or by id; a non-empty clientHostName takes
        /// priority over clientID. For example, clientHostName "" and clientID 7 queries id = 7,
        /// while any non-empty host name ignores the id. On success both refs are overwritten from
        /// the row.
        /// </summary>
        internal bool GetClient(ref string clientHostName, ref int clientID)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetClient", (int)CoreDebugSettings.LVL_5,
                    "Received input param: clientHostName [{0}], clientID[{1}]",
                    (clientHostName == null) ? "null" : clientHostName,
                    clientID);

            bool suc = false;
            // Null host name and non-positive id are normalized first, so the branch below sees ""
            // and 0 for missing input; these normalized values are what the caller gets back when
            // false is returned.
            if (clientHostName == null) clientHostName = "";
            if (!(clientID > 0)) clientID = 0;
            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.CommandType = CommandType.Text;

            if (clientHostName.Length > 0)
            {
                // The match is on net_hostname, but the value returned as ClientHostName is the
                // name column, so the ref can come back different from the host name passed in.
                sqlCmd.CommandText = "select id as ClientID, name as ClientHostName from APP_Client where net_hostname=@clientHostName";
                sqlCmd.Parameters.AddWithValue("@clientHostName", clientHostName);
            }
            else if (clientID > 0)
            {
                sqlCmd.CommandText = "select id as ClientID, name as ClientHostName from APP_Client where id=@clientID";
                sqlCmd.Parameters.AddWithValue("@clientID", clientID);
            }
            else
            {
                // Neither a host name nor a positive id was given, so no query runs.
                return false;
            }
            try
            {
                DataTable dt = doSelectCommand(sqlCmd);
                // Exactly one row is required; duplicate net_hostname values make the lookup fail
                // and leave the refs at their normalized inputs.
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    clientHostName = Convert.ToString(dt.Rows[0]["ClientHostName"]);
                    clientID = Convert.ToInt32(dt.Rows[0]["ClientID"]);
                    suc = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetClient", ex);
                suc = false;
            }
            return suc;
        }

        /// <summary>
        /// Maps a client id to the clientId returned by the procedure registered as
        /// "DM2GetWebServerProxyClient". On success clientID is replaced with that value; otherwise
        /// it keeps its input, with non-positive input turned into 0.
        /// </summary>
        internal bool GetDestinationClient(ref int clientID)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetDestinationClient", (int)CoreDebugSettings.LVL_5,
                "Received input param: clientID[{0}]", clientID);

            bool suc = false;
            if (!(clientID > 0)) clientID = 0;
            DataTable dt = null;
            string spName = string.Empty;

            if (clientID > 0)
            {
                // This table is replaced by the doSafeSelect result below; it only matters if that
                // call is never reached.
                dt = new DataTable();

                if (!GetSPToExecute("DM2GetWebServerProxyClient", "99999999999999999999", ref spName))
                    return suc;
            }
            else
            {
                return suc;
            }

            try
            {
                // clientID is an int, so the concatenation yields plain digits, for example "exec
                // <name> 5".
                string sqlStr = "exec " + spName + " " + clientID;
                dt = doSafeSelect(sqlStr);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // The column name is the text of Columns_GetDstClientID.clientId; only the
                    // first row is read even if the procedure returns several.
                    clientID = Convert.ToInt32(dt.Rows[0][Columns_GetDstClientID.clientId.ToString()]);
                    suc = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetDestinationClient", ex);
            }

            logger.DebugLvl("csClient::GetDestinationClient", (int)CoreDebugSettings.LVL_5,
                "Got Destination ClientID [{0}]", clientID);
            return suc;
        }

        /// <summary>
        /// Returns the APP_Application id for a subclient GUID, or 0 when no row matches or the
        /// query fails.
        /// </summary>
        internal int GetSubClientIDByGUID(String guid)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetSubClientIDByGUID",
                    (int)CoreDebugSettings.LVL_5,
                        "Received input param: SubClientGUID:[{0}]",
                            guid);

            System.Data.DataTable subClientIDDataTable = null;
            int subClientID = 0;
            try
            {
                string sqlStr = @"SELECT ISNULL(id, 0) AS id FROM APP_Application WITH(NOLOCK) WHERE GUID = @SubClientGUID";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@SubClientGUID", guid);
                subClientIDDataTable = doSelectCommand(sqlCmd);
                if (subClientIDDataTable != null && subClientIDDataTable.Rows != null &&
                    subClientIDDataTable.Rows.Count > 0)
                {
                    // ISNULL in the query keeps this from seeing DBNull; when several rows share
                    // the GUID only the first returned is used.
                    subClientID = Convert.ToInt32(subClientIDDataTable.Rows[0]["id"]);
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetSubClientIDByGUID", ex);
            }
            logger.DebugLvl("csClient::GetSubClientIDByGUID",
                    (int)CoreDebugSettings.LVL_5,
                        "Got SubClientID [{0}] for SubClientGUID [{1}]", subClientID, guid);

            return subClientID;
        }

        /// <summary>
        /// Reverse of GetSubClientIDByGUID: returns the guid of the APP_Application row with this
        /// id as a string, or an empty string when no row matches or the query fails.
        /// </summary>
        internal string GetSubClientGUIDByID(int subclientId)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetSubClientIDByGUID",
                    (int)CoreDebugSettings.LVL_5,
                        "Received input param: subclientId:[{0}]",
                            subclientId);

            System.Data.DataTable subClientGUIDDataTable = null;
            string subClientGUID = String.Empty;
            try
            {
                string sqlStr = @"SELECT ISNULL(guid, '') AS guid FROM APP_Application WHERE ID = @subclientId";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@subclientId", subclientId);
                subClientGUIDDataTable = doSelectCommand(sqlCmd);
                if (subClientGUIDDataTable != null && subClientGUIDDataTable.Rows != null &&
                    subClientGUIDDataTable.Rows.Count > 0)
                {
                    // Convert.ToString renders the column value in its default text form.
                    subClientGUID = Convert.ToString(subClientGUIDDataTable.Rows[0]["guid"]);
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetSubClientIDByGUID", ex);
            }
            logger.DebugLvl("csClient::GetSubClientIDByGUID",
                    (int)CoreDebugSettings.LVL_5,
                        "Got SubClient GUID [{0}] for SubClientID [{1}]", subClientGUID, subclientId);

            return subClientGUID;
        }

        /// <summary>
        /// Returns the GUID of the client that owns the subclient, but only when the subclient's
        /// originating CommCell (origCCId joined to APP_CommCell) has the given number; a subclient
        /// from another CommCell yields an empty string.
        /// </summary>
        internal string GetClientGuid(int subclientId, int commCellNumber)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetClientGuid",
                    (int)CoreDebugSettings.LVL_5,
                        "Received input param: subclientId:[{0}]",
                            subclientId);

            string clientGuid = string.Empty;
            try
            {
                string sqlStr = "SELECT C.GUID FROM APP_Application S \r\n" +
                                "JOIN APP_Client C ON S.clientId = C.id \r\n" +
                                "JOIN APP_CommCell D ON S.origCCId = D.id \r\n" +
                                "WHERE S.id = @subclientId AND D.number = @commCellNumber";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@subclientId", subclientId);
                sqlCmd.Parameters.AddWithValue("@commCellNumber", commCellNumber);
                System.Data.DataTable dt = doSelectCommand(sqlCmd);
                // A NULL GUID is skipped so the cast below is not attempted on DBNull.
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Rows[0]["GUID"] != System.DBNull.Value)
                {
                    // The cast requires the column to come back as System.Guid; any other type
                    // throws InvalidCastException, which is caught and gives an empty string.
                    // Guid.ToString() uses the lowercase hyphenated "D" form.
                    clientGuid = ((Guid)dt.Rows[0]["GUID"]).ToString();
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetClientGuid", ex);
            }
            return clientGuid;
        }

        /// <summary>
        /// Returns the GUID of the APP_Client row with this id as a lowercase hyphenated string, or
        /// an empty string when there is no row, the GUID is NULL, or the query fails.
        /// </summary>
        internal string GetClientGuid(int clientId)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetClientGuid",
                    (int)CoreDebugSettings.LVL_5,
                        "Received input param: subclientId:[{0}]",
                            clientId);

            string clientGuid = string.Empty;
            try
            {
                string sqlStr = @"SELECT C.GUID FROM APP_Client C with (NOLOCK) WHERE id = @id";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@id", clientId);
                System.Data.DataTable dt = doSelectCommand(sqlCmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Rows[0]["GUID"] != System.DBNull.Value)
                {
                    clientGuid = ((Guid)dt.Rows[0]["GUID"]).ToString();
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetClientGuid", ex);
            }
            return clientGuid;
        }

        /// <summary>
        /// Returns one row per subclient of every client that has an APP_ClientProp row named
        /// 'Content Indexing Enabled', with the CommCell number, subclient id and client id. The
        /// property's value is not part of the filter, and each matching property row yields its
        /// own set of subclient rows.
        /// </summary>
        internal DataTable GetAllClientsAndSubClients()
        {
            var logger = LogUtil.getLogger();

            DataTable dt = new DataTable();
            try
            {
                string sqlStr = "SELECT C.number AS r_commCellNumber, A.id AS r_subClientId, componentNameId AS r_clientId FROM APP_ClientProp CP with(nolock) JOIN APP_Application A with(nolock) ON \r\n" +
                                "                            CP.componentNameId = A.clientId JOIN APP_CommCell C with(nolock) ON A.origCCId = C.id \r\n" +
                                "                            WHERE attrName = 'Content Indexing Enabled'";

                dt = doSafeSelect(sqlStr);

            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetAllClientsAndSubClients", ex);
            }

            return dt;
        }

        /// <summary>
        /// Sends the caller's cached client count, highest client id, subclient count, highest
        /// subclient id and credential-change time to DM2DetectClientAndSecurityChanges. Each ref
        /// is then refreshed from the first result row wherever that column is non-null, even when
        /// false is returned, so the caller can store them as its new baseline. Returns true only
        /// when ReturnValue is 0; no row or an exception leaves the refs unchanged and returns
        /// false.
        /// </summary>
        internal bool IsMasterClientSubClientCacheValid(ref int clientCount, ref int maxClientID, ref int subClientCount, ref int maxSubClientID, ref long userCredChangeTime)
        {
            var logger = LogUtil.getLogger();
            bool isMasterCacheValid = false;
            string spToExecute = @"DM2DetectClientAndSecurityChanges";

            try
            {
                // All arguments are numeric, so string.Format writes plain numbers into the named
                // procedure parameters.
                string sqlStr = string.Format("exec {0} @i_ClientCount={1}, @i_MaxClientId={2}, @i_SubClientCount={3}, @i_MaxSubClientId={4}, @i_UnixDateTimeStart={5}",
                                                                    spToExecute, clientCount, maxClientID, subClientCount, maxSubClientID, userCredChangeTime);
                DataTable dataTable = doSafeSelect(sqlStr);
                if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    // -1 stands for a missing ReturnValue, so a NULL result counts as "cache not
                    // valid".
                    int returnVal = -1;
                    if (!(dataTable.Rows[0]["ReturnValue"] is DBNull))
                    {
                        returnVal = Convert.ToInt32(dataTable.Rows[0]["ReturnValue"]);
                    }
                    if (!(dataTable.Rows[0]["CIClientCount"] is DBNull))
                    {
                        clientCount = Convert.ToInt32(dataTable.Rows[0]["CIClientCount"]);
                    }
                    if (!(dataTable.Rows[0]["CISubClientCount"] is DBNull))
                    {
                        subClientCount = Convert.ToInt32(dataTable.Rows[0]["CISubClientCount"]);
                    }
                    if (!(dataTable.Rows[0]["MaxClientId"] is DBNull))
                    {
                        maxClientID = Convert.ToInt32(dataTable.Rows[0]["MaxClientId"]);
                    }
                    if (!(dataTable.Rows[0]["MaxSubClientId"] is DBNull))
                    {
                        maxSubClientID = Convert.ToInt32(dataTable.Rows[0]["MaxSubClientId"]);
                    }
                    if (!(dataTable.Rows[0]["UpdatedDateTimeValue"] is DBNull))
                    {
                        userCredChangeTime = Convert.ToInt64(dataTable.Rows[0]["UpdatedDateTimeValue"]);
                    }

                    if (returnVal == 0)
                    {
                        isMasterCacheValid = true;
                    }
                    else
                    {
                        logger.DebugLvl("csClient::IsMasterClientSubClientCacheValid", (int)CoreDebugSettings.LVL_4,
                            string.Format("ReturnValue:[{0}], so client-subclient master table cache not valid"
                                                                    , returnVal));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::IsMasterClientSubClientCacheValid", ex);
            }
            return isMasterCacheValid;
        }

        /// <summary>
        /// Returns the first APP_Application row for the id with columns aliased to the names of
        /// dmClient.Columns members, so callers can index the row by those enum names; null when no
        /// row matches or the query fails.
        /// </summary>
        internal DataRow GetPreviewSecFieldsFromSubClientID(String subClientID)
        {
            var logger = LogUtil.getLogger();

            DataRow row = null;
            try
            {
                string sqlStr = string.Format(
                @"SELECT backupSet as {0}, appTypeId as {1}, clientId as {2}, origCCId as {3} FROM APP_Application WITH (NOLOCK) WHERE id = @id",
                    dmClient.Columns.r_bkpSetId.ToString(),
                    dmClient.Columns.r_appTypeId.ToString(),
                    dmClient.Columns.r_clientId.ToString(),
                    dmClient.Columns.r_commcellId.ToString());

                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                // The id is sent as a string parameter; SQL Server converts it for the comparison
                // with the id column, and a non-numeric value raises a conversion error that is
                // caught, giving null.
                sqlCmd.Parameters.AddWithValue("@id", subClientID);
                DataTable dt = doSelectCommand(sqlCmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    // The returned DataRow still belongs to dt, so its Table property is that
                    // result table.
                    row = dt.Rows[0];
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetPreviewSecFieldsFromSubClientID", ex);
            }

            return row;
        }

        /// <summary>
        /// Same lookup order as GetClient (host name first, then positive id), but matches and
        /// returns net_hostname and also reads evmgrcPort. evmgrcPort is only written on success.
        /// </summary>
        internal bool GetClientInfo(ref string clientHostName, ref int clientID, ref int evmgrcPort)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetClientInfo", (int)CoreDebugSettings.LVL_5,
                    "Received input param: clientHostName [{0}], clientID[{1}]",
                    (clientHostName == null) ? "null" : clientHostName,
                    clientID);

            bool suc = false;
            if (clientHostName == null) clientHostName = "";
            if (!(clientID > 0)) clientID = 0;
            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.CommandType = CommandType.Text;

            if (clientHostName.Length > 0)
            {
                sqlCmd.CommandText = "select id as ClientID, net_hostname as ClientHostName,evmgrcPort from APP_Client where net_hostname=@net_hostname";
                sqlCmd.Parameters.AddWithValue("@net_hostname", clientHostName);
            }
            else if (clientID > 0)
            {
                sqlCmd.CommandText = "select id as ClientID, net_hostname as ClientHostName,evmgrcPort from APP_Client where id=@clientID";
                sqlCmd.Parameters.AddWithValue("@clientID", clientID);
            }
            else
            {
                return false;
            }
            try
            {
                DataTable dt = doSelectCommand(sqlCmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    clientHostName = Convert.ToString(dt.Rows[0]["ClientHostName"]);
                    clientID = Convert.ToInt32(dt.Rows[0]["ClientID"]);
                    // A NULL evmgrcPort throws here after clientHostName and clientID were already
                    // overwritten, so the caller can get updated refs together with a false
                    // result.
                    evmgrcPort = Convert.ToInt32(dt.Rows[0]["evmgrcPort"]);
                    suc = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetClientInfo", ex);
                suc = false;
            }
            return suc;
        }

        enum Columns
        {
            r_id, r_name, r_desc, r_netHostName
            , r_OSId, r_OSName, r_hwId, r_hwName
            , r_licenses, r_bkpEnabled, r_rstEnabled
            , r_deleted, r_priority, r_clientFlag
            , r_isDraraNor, r_encryption, r_rsaPubKey
            , r_rsaPriKeySF, r_releaseId, r_status
            , r_virtual, r_isLicensed, r_physClientId
            , r_physClientName, r_DCinstalled
            , r_contentIndexingEnabled, r_CIActivityEnabled
            , r_updateStatus, r_snapBackupsEnabled, r_snapBackupsMAInstalled
        };

        internal object GetClientInfo(string clientHostName, int clientID, int ccn)
        {
            return null;
        }

        /// <summary>
        /// Returns id, userGuid and login for users with a positive id and a non-empty userGuid, or
        /// null when the query throws.
        /// </summary>
        internal DataTable GetUsersDetail()
        {
            var logger = LogUtil.getLogger();

            string sqlStr = "select id as UserId,userGuid as UserGuid, login as UserName from UMUsers where id > 0 and (userGuid is not null and LEN(userGuid)>0)";

            try
            {
                return doSafeSelect(sqlStr);
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetUserInfo", ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the CommCell number and host name of id 2 in one query; both refs are reset before
        /// the query, so the caller's input values are lost even when false is returned.
        /// </summary>
        internal bool GetCSInfo(ref int commCellNumber, ref string csHostName)
        {
            var logger = LogUtil.getLogger();
            bool found = false;

            try
            {
                commCellNumber = 0;
                csHostName = string.Empty;
                // Each derived table has at most one row and they are cross-joined, so a missing
                // APP_Client or APP_CommCell row empties the whole result and found stays false.
                string sqlStr = @"SELECT B.number,A.net_hostname FROM 
                                (SELECT TOP 1 net_hostname FROM APP_Client WHERE id = 2) AS A,
                                (SELECT TOP 1 number FROM APP_CommCell WHERE id=2) AS B";
                DataTable dt = doSafeSelect(sqlStr);
                if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
                {
                    commCellNumber = Convert.ToInt32(dt.Rows[0][0]);
                    csHostName = Convert.ToString(dt.Rows[0][1]); 
                    found = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetCSInfo", ex);
            }
            logger.DebugLvl("csClient::GetCSInfo", (int)CoreDebugSettings.LVL_5,
                "Got CommCellNumber [{0}],csHostName : [{1}]", commCellNumber,csHostName);

            return found; 
        }

        /// <summary>
        /// Reads AppType from LicUsage for the client where LicType = 1. Exactly one row is
        /// required, so a client with several such rows returns false. clientID is only normalized,
        /// never replaced from the result.
        /// </summary>
        internal bool GetAppType(ref int clientID, ref int appTypeId)
        {
            var logger = LogUtil.getLogger();

            //UPDATE THE INVOKING METHOD IF THERE IS ANY CHANGE ASSOCIATED WITH EXISTING FUNCTION.
            logger.DebugLvl("csClient::GetAppType", (int)CoreDebugSettings.LVL_5,
                    "Received input param: clientID[{0}]",
                         clientID);

            bool suc = false;
            if (!(clientID > 0)) clientID = 0;
            string sqlStr = "";

            /*GET LICENSE BASED ON CLIENT ID*/
            if (clientID > 0)
                sqlStr = string.Format("select AppType from LicUsage where LicType = 1 AND CId={0}", clientID);
            else return false;

            try
            {
                DataTable APP_TypeDT = doSafeSelect(sqlStr);
                if (APP_TypeDT != null && APP_TypeDT.Rows != null && APP_TypeDT.Rows.Count == 1)
                {
                    appTypeId = Convert.ToInt32(APP_TypeDT.Rows[0][0]);
                    suc = true;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::GetAppType", ex);
                suc = false;
            }
            return suc;
        }

        /// <summary>
        /// Enum member names are used via ToString() as result column names, so renaming a member
        /// changes the column looked up.
        /// </summary>
        private enum Columns_GetOEMID
        {
            oemId
        }

        private enum Columns_GetDstClientID
        {
            clientId
        }

        /// <summary>
        /// Returns attrVal of the first App_ClientProp row matching the client id and attribute
        /// name, or an empty string for a NULL value, no row, or a failed query. With several
        /// matching rows, which one comes first is not set by the query.
        /// </summary>
        internal string getClientProperty(int clientid, string propertyName)
        {
            var logger = LogUtil.getLogger();

            try
            {
                logger.DebugLvl("csClient::getClientTimeZoneName", (int)CoreDebugSettings.LVL_5,
                       "Received input param: clientid[{0}]", clientid);

                string sqlStr = "SELECT * FROM App_ClientProp WHERE ComponentNameId = @clientId AND attrName=@propertyName";
                SqlCommand sqlCmd = new SqlCommand(sqlStr);
                sqlCmd.Parameters.AddWithValue("@clientId", clientid);
                sqlCmd.Parameters.AddWithValue("@propertyName", propertyName);
                DataTable dt = doSelectCommand(sqlCmd);

                if (dt != null && dt.Rows.Count > 0)
                {
                    string value = Convert.ToString(dt.Rows[0]["attrVal"] != DBNull.Value ? dt.Rows[0]["attrVal"] : String.Empty);
                    logger.DebugLvl("csClient::getClientTimeZoneName", (int)CoreDebugSettings.LVL_5, "Found property [{0}] for client with id: [{1}] and returning value: [{2}]", propertyName, clientid, value);
                    return value;
                }
            }
            catch (Exception ex)
            {
                logger.logException("csClient::getClientTimeZoneName", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// For each positive subclient id runs getMailboxPruneStatus and returns the smallest
        /// retention-day value (third column) among the subclients that answered, or -1 if none
        /// did. apidList must be non-null, because its Count is read outside any try block. The
        /// prune flags are only logged and hold the values of the last subclient that answered.
        /// </summary>
        internal long GetSubClientPruneDetails(List<int> apidList)
        {
            var logger = LogUtil.getLogger();
            long dataRetentionDays = -1;

            bool pruneMsgs = false, pruneStubs = false;

            logger.DebugLvl("csClient::GetSubClientPruneDetails", (int)CoreDebugSettings.LVL_5,
                "Received subclintId list of size [{0}]", apidList.Count);

            DataTable subClientPropertyDataTable;
            string spMailboxPruneStatus = "getMailboxPruneStatus";

            foreach (int subClientID in apidList)
            {
                subClientPropertyDataTable = null;
                try
                {
                    // Non-positive ids are logged and skipped without a query.
                    if (subClientID > 0)
                    {
                        string sqlSrt = string.Format("exec {0} {1}", spMailboxPruneStatus, subClientID);
                        subClientPropertyDataTable = doSafeSelect(sqlSrt);
                        if (subClientPropertyDataTable != null && subClientPropertyDataTable.Rows != null &&
                                subClientPropertyDataTable.Rows.Count > 0)
                        {
                            // Columns are read by position: 0 is the stub flag, 1 the message
                            // flag, 2 the retention days.
                            pruneStubs = Convert.ToBoolean(subClientPropertyDataTable.Rows[0][0]);
                            pruneMsgs = Convert.ToBoolean(subClientPropertyDataTable.Rows[0][1]);
                            // The first successful subclient sets the value directly, since -1
                            // means nothing was read yet; later ones keep the minimum. For
                            // example, answers of 30, 14 and 60 give 14.
                            dataRetentionDays = dataRetentionDays > -1 ?
                                Math.Min(dataRetentionDays, Convert.ToInt64(subClientPropertyDataTable.Rows[0][2])) :
                                Convert.ToInt64(subClientPropertyDataTable.Rows[0][2]);
                        }
                    }
                    else
                    {
                        logger.DebugLvl("csClient::GetSubClientPruneDetails", (int)CoreDebugSettings.LVL_1,
                                "Invalid subclientId:[{0}] provided", subClientID);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one subclient is logged and the loop moves on, so a partial
                    // list can still produce a result.
                    logger.DebugLvl("csClient::GetSubClientPruneDetails", (int)CoreDebugSettings.LVL_1,
                        "Could not get source pruning details for subclientID:[{0}]", subClientID);
                    logger.logException("csClient::GetSubClientPruneDetails", ex);
                    continue;
                }
            }
            // A negative value here means no subclient returned a row.
            if (dataRetentionDays >= 0)
            {
                logger.DebugLvl("csClient::GetSubClientPruneDetails", (int)CoreDebugSettings.LVL_5,
                    "Data Retention Days [{0}], Prune Stubs? [{1}], Prune Messages? [{2}] ",
                    dataRetentionDays, pruneStubs, pruneMsgs);
            }
            else
            {
                logger.DebugLvl("csClient::GetSubClientPruneDetails", (int)CoreDebugSettings.LVL_1,
                    "Could not get source pruning details for list of subclientIDs");
            }

            return dataRetentionDays;
        }
    }
}
