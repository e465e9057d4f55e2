using System;
using System.Collections;
using System.Data;
using System.Reflection;
using CVSPSQLWrapperNamespace;
using CVSPUtilsNamespace;
using System.Linq;
using System.Collections.Generic;


namespace LorleVo
{
    /// <summary>
    /// Wraps one content database connection and caches, per run, the blob-to-item metadata, the
    /// owner group memberships and the web ids seen. The caches are never cleared, so later calls
    /// add to what earlier calls stored.
    /// </summary>
    public class RALNEREXRbsSqlWrapper
    {
        // object for sql wrapper
        private CVSPSQLWrapper m_pRALNEREXSqlWrapper;
        // current content db
        private string m_sCurrentContentDB;
        // user name
        private string m_sUserName;
        // password
        private string m_sPassword;
        /// <summary>
        /// Hash containing the RBS Store location to their metainfo mapping.
        /// It is of the format storeguid -- metaInfo
        /// item version | WebId | DirName | LeafName | TimeCreated | TimeModified | Size | author | editor
        /// </summary>
        // store blob to item metadata mapping
        private Hashtable m_hStoreBlobToItemMetadata = new Hashtable();

        /// <summary>
        /// Owner group membership. This is to cache group membership for siteId and user id combination.
        /// </summary>
        // owner group membership mapping
        private Hashtable m_hGroupOwnerMembership = new Hashtable();

        /// <summary>
        /// Groups containing all the web ids for which we are going to run sp_StubFile sp.
        /// This is needed to find out all the doclib which need stubbing.
        /// </summary>
        // web ids for which we are going to stub
        private HashSet<String> m_hWebIds = new HashSet<string>();

        // constructor
        public RALNEREXRbsSqlWrapper()
        {
        }

        // initilialize
        public bool Initialize(string sUserName, string sPassword)
        {
            // Returns true without replacing anything once a wrapper exists, so calling it a
            // second time keeps the first user name and password.
            string sMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // if allready done return
                if (m_pRALNEREXSqlWrapper != null)
                {
                    return true;
                }
                // create object for sql wrapper
                m_pRALNEREXSqlWrapper = new CVSPSQLWrapper();
                // The credentials are kept only so that Open can build a connection string; Open
                // must come after a successful Initialize, or the wrapper field is null.
                m_sUserName = sUserName;
                m_sPassword = sPassword;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodName, "Failed to intialize error {0}", e.Message);
                return false;
            }
            return true;
        }

        // open
        public bool Open(string sDbServer, string sDbName)
        {
            string sMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            try
            {
                string sConnectionString = string.Empty;
                // The returned connection string is discarded, so this relies on the wrapper
                // keeping it for OpenConnection.
                m_pRALNEREXSqlWrapper.GetConnectionString(sDbServer, sDbName, m_sUserName, m_sPassword);
                // open connection
                if (!m_pRALNEREXSqlWrapper.OpenConnection())
                {
                    // On failure m_sCurrentContentDB keeps whatever database was opened before, so
                    // later queries would still target that one.
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to connect to db {0} on server {1}", sDbName, sDbServer);
                    return false;
                }
                // save current content db
                m_sCurrentContentDB = sDbName;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodName, "Failed to open connection error {0}", e.Message);
                return false;
            }
            return true;
        }

        // close
        public void Close()
        {
            string sMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                string sConnectionString = String.Empty;
                // close connection
                if (m_pRALNEREXSqlWrapper != null)
                {
                    // Close is safe to call before Initialize because of this null check, and it
                    // leaves the wrapper in place so Open can be called again.
                    m_pRALNEREXSqlWrapper.CloseConnection();
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodName, "Failed to close connection error {0}", e.Message);
            }
        }

        // content db name escaped for use inside [ ]
        private string EscapedContentDB()
        {
            // Doubling "]" keeps a database name such as "a]b" inside the brackets of "USE [{0}]"
            // as "a]]b". A null name stays null and formats as an empty name.
            return m_sCurrentContentDB == null ? null : m_sCurrentContentDB.Replace("]", "]]");
        }


        /// <summary>
        /// Query the database and fetch meta information associated with blobs.
        /// This meta information is used during migration/deletion time to determine
        /// whether the blob is eligible for migration or deletion.
        /// In addtion to this call during migration it gets the owner group membership also 
        /// from database and caches the information. 
        /// </summary>
        /// <param name="lCurrentStoreBlobIds"></param>
        /// <returns></returns>
        public bool FetchBlobItemInfo(ArrayList lCurrentStoreBlobIds)
        {
            // Fills the metadata and membership caches for the given store ids. It returns false
            // on a query failure, on zero rows, or on the first owner whose memberships cannot be
            // read; rows handled before that failure stay cached.
            DataTable pDataTable = null;
            // tag
            string sMethodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // Ids that are not "0x" followed by hex digits are dropped silently, since the
                // list is pasted straight into the IN ( ) clause of the query.
                string sInputBlobIds = String.Empty;
                // convert all prcessed blob ids to comma delimeted list
                foreach (string sBlobId in lCurrentStoreBlobIds)
                {
                    // only hex literals are accepted in the query
                    if (sBlobId == null || !System.Text.RegularExpressions.Regex.IsMatch(sBlobId, "^0x[0-9A-Fa-f]+$"))
                    {
                        continue;
                    }
                    // This yields "0xAB ,0xCD ,", and TrimEnd removes only the final comma. If
                    // every id was dropped the list is empty and the query text has "in ()".
                    sInputBlobIds += sBlobId + " ,";
                }
                // triming the , at end
                sInputBlobIds = sInputBlobIds.TrimEnd(new char[] { ',' });
                // forming the query
                String sQuery =
                    string.Format(
                        RALNEREXRbsQueries.K_GetItemExportMetadataUsingBlobID,
                        EscapedContentDB(), sInputBlobIds);
                // fire the query to database
                bool bRetval = m_pRALNEREXSqlWrapper.ExecuteDataReader(sQuery, ref pDataTable);
                if (!bRetval)
                {
                    CVSPLogger.Error(sMethodname, "Failed to fetch metaInfo.");
                    return false;
                }
                // Zero rows counts as failure, so a batch where no blob matches a document yields
                // no metadata at all.
                if (pDataTable.Rows.Count == 0)
                {
                    CVSPLogger.Error(sMethodname, "Failed to find matching data.");
                    return false;
                }
                /////////////////////////
                // Output columns for rbs version 14 (SP2013)
                //store_blob_id|SiteId|Id|Version|WebId|DirName|LeafName|TimeCreated|TimeModified|Size|author|editor|author_login|editor_login 
                //
                // Output columns for rbs version 15 (SP2016)
                //Store_blob_id	SiteId	Id	Version	WebId	DirName	LeafName	TimeCreated	TimeModified	Size	author	editor	sp2016_owner
                // for every returned data store into the hashtable.
                // added for validation
                string sMembers = String.Empty;
                // The v14 and v15 result sets order their columns differently, so every value is
                // read by column name, never by position.
                foreach (DataRow pRow in pDataTable.Rows)
                {
                    // The store_blob_id cast below throws on a DB NULL, and the exception ends the
                    // whole batch in the catch.
                    string sSiteId = pRow["SiteId"].ToString();
                    Byte[] nStoreblobId = (Byte[])pRow["store_blob_id"];
                    // convert the byte buffer into string
                    String nStringStoreBlobId = "0x" + BitConverter.ToString(nStoreblobId);
                    // remove '-'
                    nStringStoreBlobId = nStringStoreBlobId.Replace("-", ""); ;
                    // get doc id 
                    string sDocumentId = pRow["Id"].ToString();
                    // item version
                    string sVersion = pRow["Version"].ToString();
                    // web id itself has {} format - use it as is?
                    string sWebGUID = pRow["WebId"].ToString();
                    // populate these web ids.
                    if (!m_hWebIds.Contains(sWebGUID))
                    {
                        // The web ids are gathered across every batch and never cleared.
                        m_hWebIds.Add(sWebGUID);
                    }
                    // build the path
                    string sDirLeafName = pRow["DirName"].ToString() + "/" + pRow["LeafName"].ToString();
                    // time created
                    string sCreationTime = pRow["TimeCreated"].ToString();
                    // time modified
                    string sModifiedTime = pRow["TimeModified"].ToString();
                    // size
                    string sSize = pRow["Size"].ToString();
                    // author
                    string sAuthor = pRow["author"].ToString();
                    // editor
                    string sEditor = pRow["editor"].ToString();
                    // get author user id
                    string sAuthorId = pRow["tp_ID"].ToString();
                    //
                    sMembers = String.Empty;
                    // append a consolidated key to fetch the group membership for the owner.
                    string sKeyForOwnerGroupMembership = string.Format("{0}|{1}", sSiteId, sAuthorId);
                    // check if this key is present in the hash table
                    if (m_hGroupOwnerMembership.ContainsKey(sKeyForOwnerGroupMembership))
                    {
                        // if the key is present, just retrieve the group membership
                        sMembers = (string)m_hGroupOwnerMembership[sKeyForOwnerGroupMembership];
                    }
                    else
                    {
                        // else fetch the owner group membership from database and cache it.
                        if (!FetchOwnerGroupMembership(sKeyForOwnerGroupMembership))
                        {
                            // The owner key is "siteId|tp_ID". If the author join found no user,
                            // tp_ID is empty, the lookup fails, and this whole batch returns
                            // false.
                            CVSPLogger.Error(sMethodname, "Failed to fetch owner group membership.");
                            return false;
                        }
                    }
                    // document blob to associate information mapping
                    string sStoreBlobToItemInfo = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", sDocumentId, sVersion, sDirLeafName, sCreationTime, sModifiedTime, sSize, sAuthor, sEditor);
                    // add to hash table
                    m_hStoreBlobToItemMetadata.Add(nStringStoreBlobId, sStoreBlobToItemInfo);
                }
                // Each cached owner key and its membership string is written to the log, even when
                // the fetch succeeded.
                foreach(String sOwnerGroupKey in  m_hGroupOwnerMembership.Keys) 
                {                
                    // This goes to the error log, so a successful fetch still writes error-level
                    // entries.
                    CVSPLogger.Error(sMethodname, "key {0} - ownerGrp - {1}", sOwnerGroupKey, (String)m_hGroupOwnerMembership[sOwnerGroupKey]);
                }
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodname, "Failed to fetch blob metaInfo with error {0}", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Fetch owner group memberships for the given site and item
        /// Execute the statement only if v15 - v14 we will use just contrlled permissions.
        /// </summary>
        /// <param name="sOwnerGroupMembershipKey"></param>
        /// <returns></returns>
        public bool FetchOwnerGroupMembership(String sOwnerGroupMembershipKey)
        {
            // Returns true with nothing cached when the user has no group memberships. Because
            // only non-empty results are cached, such users are queried again for every row they
            // own.
            DataTable pDataTable = null;
            // tag
            string sMethodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                String[] sOwnerGrpSplit = sOwnerGroupMembershipKey.Split(new char[] { '|' });
                // A key with no "|" falls through to return false without logging.
                if (sOwnerGrpSplit.Length > 1)
                {
                    // the user id must be numeric
                    int nUserId;
                    // Parsing the user id as int means only a number, never the raw text, is put
                    // into the query.
                    if (!int.TryParse(sOwnerGrpSplit[1], out nUserId))
                    {
                        CVSPLogger.Error(sMethodname, "Failed to fetch owner group membership.");
                        return false;
                    }
                    // the key has the format sSiteId|userId 
                    // forming the query
                    String sQuery =
                        string.Format(
                            RALNEREXRbsQueries.K_GetOwnerGroupMembership,
                            EscapedContentDB(), sOwnerGrpSplit[0].Replace("'", "''"), nUserId);
                    // fire the query to database
                    bool bRetval = m_pRALNEREXSqlWrapper.ExecuteDataReader(sQuery, ref pDataTable);
                    if (!bRetval)
                    {
                        CVSPLogger.Error(sMethodname, "Failed to fetch owner group membership.");
                        return false;
                    }
                    if (pDataTable.Rows.Count == 0)
                    {
                        // does not have any membership 
                        return true;
                    }
                    // for every group owners membership store the name as a | delimited string.
                    String sOwnerGroupmemberships = String.Empty;
                    foreach (DataRow pRow in pDataTable.Rows)
                    {
                        // Each title ends with "|", so {"A","B"} is stored as "A|B|". A title that
                        // contains "|" cannot be told apart when the string is split later.
                        String sMemberShip = pRow["Title"].ToString();
                        // append group name into | delimited string.
                        sOwnerGroupmemberships += sMemberShip + "|";
                    }
                    // store this information in the hash table
                    if (sOwnerGroupmemberships != String.Empty)
                    {
                        m_hGroupOwnerMembership[sOwnerGroupMembershipKey] = sOwnerGroupmemberships;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodname, "Failed to fetch owner group membership with error {0}", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Get the meta information hash table. This information contains item --metadata mapping
        /// </summary>
        /// <returns></returns>
        public Hashtable RetrieveBlobToItemMetaInfoMap()
        {
            // Returns the live cache, not a copy, so callers see every entry added by later
            // fetches.
            return m_hStoreBlobToItemMetadata;
        }
        // get rbs path for current db
        public bool GetRBSPath(out string sRBSCacheLocation)
        {
            // Exactly one store must match K_CV_RBS_ID; zero or several rows are treated as
            // failure.
            DataTable pDataTable = null;
            sRBSCacheLocation = string.Empty;
            // tag
            string sMethodname = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // forming the query
                String sQuery = String.Format(RALNEREXRbsQueries.K_GetRbsStoreLocation, EscapedContentDB(), RALNEREXRbsQueries.K_CV_RBS_ID);
                // fire the query to database
                bool bRetval = m_pRALNEREXSqlWrapper.ExecuteDataReader(sQuery, ref pDataTable);
                if (!bRetval)
                {
                    CVSPLogger.Error(sMethodname, "Failed to get RBS cache location ");
                    return false;
                }
                if (pDataTable.Rows.Count != 1)
                {
                    CVSPLogger.Error(sMethodname, "Failed to find matching RBS location. Row count {0}", pDataTable.Rows.Count);
                    return false;
                }
                DataRow pRow = pDataTable.Rows[0];
                sRBSCacheLocation = pRow["blob_store_location"].ToString();
                // debug
                CVSPLogger.Trace(sMethodname, "RBS location for database [{0}] is {1}", m_sCurrentContentDB, sRBSCacheLocation);
                return true;
            }
            catch (Exception e)
            {
                CVSPLogger.Error(sMethodname, "Failed to get RBS cache location for {0}. Error: {1}", m_sCurrentContentDB, e.ToString());
            }
            return false;
        }
    }

}
