/*
 * Represents one folder of a list in a content database and reads its subfolders and items
 * straight from that database, running parameterized statements through the sp_executesql of the
 * database named by m_sContentDB. Each lookup builds a command, runs it on the shared
 * CSingletonSPSQLConnection instance and checks the row count. It then turns rows into new
 * CvSPFolder or CvSPListItem objects that inherit this folder's site, web, list, database, parent
 * list and field list. Item lookups fill Docs columns first, then user-data columns (from a second
 * UserData query or from the same row), then hand the row to SetFieldValue. Lookup methods catch
 * every exception, set m_sError and return false or null, so GetError should be read right after a
 * failed call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using SPSQLConnection;

namespace SPDirectDip
{
    /// <summary>
    /// Record for SPFolder
    /// </summary>
    public class CvSPFolder
    {
        private Guid m_gSiteGuid;   // SiteId
        private Guid m_gWebGuid;    // WebId

        /// <summary>
        /// List id kept as text and parsed with new Guid on every query; an empty or malformed
        /// value makes that parse throw FormatException, so the lookup fails with that message in
        /// m_sError.
        /// </summary>
        private string m_s_gListGuid;    //ListId

        /// <summary>
        /// Name of the content database whose sp_executesql runs each statement; GetContentDBName
        /// quotes it before use.
        /// </summary>
        private string m_sContentDB;

        public Guid m_gFolderGuid; // Folder GUID
        /// <summary>
        /// DirName and LeafName joined with '/' give the folder's full path, which the child
        /// lookups match against the DirName column; e.g. DirName "A/B" and LeafName "C" select
        /// rows whose DirName is "A/B/C".
        /// </summary>
        public string m_sDirName;  // Folder DirName
        public string m_sLeafName; // Folder LeafName
        public string m_s_nDoclibRowId;// Folder DoclibRowId
        private string m_s_nVersion;   // Folder Version
        private int m_nUIVersion;   // Folder UIVersion
        private System.DateTime m_dtTimeLastModified; // Folder TimeLastModified
        private string m_sSetupPath;    // Folder SetupPath
        private string m_s_nVirusVendorID;// Folder VirusVendorID
        private string m_s_nVirusStatus;// Folder VirusStatus
        private string m_sVirusInfo;       // Folder VirusInfo
        private System.Guid m_gParentId;  // Folder's Parent-Folder GUID

        /// <summary>
        /// Last error
        /// </summary>
        public string m_sError;

        /// <summary>
        /// List containing the user defined fields defined for this list
        /// </summary>
        public List<CvSPField> m_Fields; // fields

        /// <summary>
        /// Cache for GetFolderAsListItem: filled on the first successful call, returned unchanged
        /// on later calls, and reset to null whenever that call fails.
        /// </summary>
        CvSPListItem m_FolderAsListItem;

        /// <summary>
        /// Must be set before GetListItem or GetListItems, which read its m_nServerTemplate; if it
        /// is null those lookups throw inside their try and return null or false. Copied by
        /// reference into every folder and item built here.
        /// </summary>
        public CvSPList m_ParentList;

        public CvSPFolder()
        {
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            // With this constructor the list id is empty, so every lookup on such an instance
            // fails at the new Guid parse; m_sError, m_Fields and m_ParentList stay null and the
            // modified time stays DateTime.MinValue.
            m_s_gListGuid = "";
            m_sContentDB = "";
            m_gFolderGuid = Guid.Empty;
            m_sDirName = "";
            m_sLeafName = "";
            m_s_nDoclibRowId = "";
            m_s_nVersion = "";
            m_nUIVersion = 0;
            m_sSetupPath = "";
            m_s_nVirusVendorID = "";
            m_s_nVirusStatus = "";
            m_sVirusInfo = "";
            m_gParentId = Guid.Empty;
        }

        /// <param name="gSiteId"></param>
        /// <param name="gWebId"></param>
        /// <param name="s_gListGuid"></param>
        /// <param name="sContentDB"></param>
        /// <param name="gFolderGuid"></param>
        /// <param name="sDirName"></param>
        /// <param name="sLeafName"></param>
        /// <param name="s_nDoclibRowId"></param>
        /// <param name="s_nVersion"></param>
        /// <param name="nUIVersion"></param>
        /// <param name="dtTimeLastModified"></param>
        /// <param name="sSetupPath"></param>
        /// <param name="s_nVirusVendorID"></param>
        /// <param name="s_nVirusStatus"></param>
        /// <param name="sVirusInfo"></param>
        /// <param name="gParentId"></param>
        public CvSPFolder(Guid gSiteId, Guid gWebId, string s_gListGuid, string sContentDB, Guid gFolderGuid, string sDirName, string sLeafName,
            string s_nDoclibRowId, string s_nVersion, int nUIVersion, System.DateTime dtTimeLastModified, string sSetupPath, string s_nVirusVendorID, string s_nVirusStatus,
            string sVirusInfo, Guid gParentId)
        {
            // Copies every argument as given, without checks; s_gListGuid must be a parsable Guid
            // string for lookups to succeed, and m_Fields and m_ParentList stay null until the
            // caller sets them.
            m_gSiteGuid = gSiteId;
            m_gWebGuid = gWebId;
            m_s_gListGuid = s_gListGuid;
            m_sContentDB = sContentDB;
            m_gFolderGuid = gFolderGuid;
            m_sDirName = sDirName;
            m_sLeafName = sLeafName;
            m_s_nDoclibRowId = s_nDoclibRowId;
            m_s_nVersion = s_nVersion;
            m_nUIVersion = nUIVersion;
            m_dtTimeLastModified = dtTimeLastModified;
            m_sSetupPath = sSetupPath;
            m_s_nVirusVendorID = s_nVirusVendorID;
            m_s_nVirusStatus = s_nVirusStatus;
            m_sVirusInfo = sVirusInfo;
            m_gParentId = gParentId;
        }

        /// <summary>
        /// Returns the last error
        /// </summary>
        /// <returns></returns>
        public string GetError()
        {
            // Reflects only the latest lookup, because each lookup clears m_sError on entry; it is
            // null before any lookup, since neither constructor sets it.
            return m_sError;
        }

        private string GetContentDBName()
        {
            // Wraps the database name in brackets and doubles every closing bracket so the name
            // stays one quoted identifier; e.g. Content]A becomes [Content]]A].
            return "[" + m_sContentDB.Replace("]", "]]") + "]";
        }

        private SqlCommand CreateStatementCommand(string sStatement, string sDeclarations)
        {
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.StoredProcedure;
            // Running the content database's own sp_executesql executes the statement in that
            // database's context, so table names such as Docs and UserData need no database
            // prefix.
            sqlCommand.CommandText = GetContentDBName() + ".dbo.sp_executesql";
            // The statement and its declaration list are added first because sp_executesql takes
            // them ahead of the parameter values that callers append afterwards.
            AddParameter(sqlCommand, "@statement", SqlDbType.NVarChar, sStatement);
            AddParameter(sqlCommand, "@Declarations", SqlDbType.NVarChar, sDeclarations);
            return sqlCommand;
        }

        private static void AddParameter(SqlCommand sqlCommand, string sName, SqlDbType type, object value)
        {
            SqlParameter sqlParameter = new SqlParameter(sName, type);
            sqlParameter.Value = value;
            sqlCommand.Parameters.Add(sqlParameter);
        }

        /// <summary>
        /// Returns the sub-folder given the folder path (DirName + '/' + LeafName) seperated by '/'
        /// </summary>
        /// <param name="sUrl"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool GetSubFolder(string sUrl, out CvSPFolder folder)
        {
            folder = null;
            m_sError = "";

            DataSet ds = null;
            try
            {
                // Splits at the last '/': "A/B/C" gives DirName "A/B" and LeafName "C". With no
                // '/', nI is -1 and Substring throws, so the call returns false with that message;
                // a null sUrl fails the same way.
                int nI = sUrl.LastIndexOf('/');

                string DirName = sUrl.Substring(0, nI);
                string LeafName = sUrl.Substring(nI + 1);

                // Only the column list comes from CDirectAccessQuery; the list id and both path
                // parts are bound as parameters rather than placed in the statement text.
                string sQuery = "SELECT " + CDirectAccessQuery.sQueryGetSubFolder + " from Docs where ListId = @i_ListGuid and DirName = @i_DirName and LeafName = @i_LeafName and Type = 1 ";

                SqlCommand sqlCommand = CreateStatementCommand(sQuery, "@i_ListGuid uniqueidentifier, @i_DirName nvarchar(4000), @i_LeafName nvarchar(4000)");
                AddParameter(sqlCommand, "@i_ListGuid", SqlDbType.UniqueIdentifier, new Guid(m_s_gListGuid));
                AddParameter(sqlCommand, "@i_DirName", SqlDbType.NVarChar, DirName);
                AddParameter(sqlCommand, "@i_LeafName", SqlDbType.NVarChar, LeafName);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                // runCommand fills ds; when it returns false, the connection's error text is
                // copied and no folder is built.
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return false;
                }

                int count = ds.Tables[0].Rows.Count;
                // Anything other than exactly one matching row, whether zero or several, counts as
                // failure, and the message quotes the query text.
                if (count != 1)
                {
                    m_sError = "Query [" + sQuery + "] returned invalied number of rows.";
                    return false;
                }

                DataRow dr = ds.Tables[0].Rows[0];

                // The new folder inherits this folder's site, web, list and database, and its
                // parent id is Guid.Empty rather than this folder's id. The (int) unboxing needs
                // an int UIVersion column, so a null or differently typed value throws and the
                // call returns false.
                folder = new CvSPFolder(m_gSiteGuid, m_gWebGuid, m_s_gListGuid, m_sContentDB,
                    new Guid(dr["Id"].ToString()), dr["DirName"].ToString(), dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Version"].ToString(),
                    (int)dr["UIVersion"], System.Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(),
                    dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), Guid.Empty);

                folder.m_ParentList = m_ParentList;
                // The subfolder gets the same CvSPField list instance as this folder, so a change
                // to that list shows through both.
                folder.m_Fields = m_Fields;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                // Disposing in finally covers success, early return and exception alike.
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a list of CvSPFolder containing the sub-folders of this folder.
        /// </summary>
        /// <param name="listCvSPFolder"></param>
        /// <returns></returns>
        public bool GetSubFolders(out List<CvSPFolder> listCvSPFolder)
        {
            listCvSPFolder = null;
            m_sError = "";

            DataSet ds = null;
            try
            {
                // Selects rows of this list with Type 1 whose DirName equals this folder's full
                // path, leaving out rows whose DoclibRowId is 0.
                string sQuery = "SELECT " + CDirectAccessQuery.sQueryGetSubFolders
                    + " from Docs where ListId = @i_ListGuid and DirName = @i_DirName"
                    + " and DoclibRowId <> 0 and Type = 1 ";

                SqlCommand sqlCommand = CreateStatementCommand(sQuery, "@i_ListGuid uniqueidentifier, @i_DirName nvarchar(4000)");
                AddParameter(sqlCommand, "@i_ListGuid", SqlDbType.UniqueIdentifier, new Guid(m_s_gListGuid));
                // Children are matched by this folder's full path: DirName "A" and LeafName "B"
                // match rows whose DirName is "A/B". Only direct children match, since deeper rows
                // carry a longer DirName.
                AddParameter(sqlCommand, "@i_DirName", SqlDbType.NVarChar, m_sDirName + "/" + m_sLeafName);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return false;
                }

                int count = ds.Tables[0].Rows.Count;
                // Finding no children counts as success, but listCvSPFolder stays null rather than
                // empty, so callers must test for null before iterating.
                if (count == 0)
                {
                    return true;
                }

                listCvSPFolder = new List<CvSPFolder>(count);
                CvSPFolder folder = null;

                DataRow dr = null;
                for (int i = 0; i < count; ++i)
                {
                    dr = ds.Tables[0].Rows[i];

                    // Unlike GetSubFolder, each child records this folder's Guid as its parent id.
                    folder = new CvSPFolder(m_gSiteGuid, m_gWebGuid, m_s_gListGuid, m_sContentDB,
                        new Guid(dr["Id"].ToString()), dr["DirName"].ToString(), dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Version"].ToString(),
                        (int)dr["UIVersion"], System.Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(), dr["VirusVendorID"].ToString(),
                        dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), m_gFolderGuid);

                    folder.m_ParentList = m_ParentList;
                    folder.m_Fields = m_Fields;

                    listCvSPFolder.Add(folder);
                }
            }
            catch (Exception e)
            {
                // If a row fails to convert, the method returns false while the out list already
                // holds the folders built before that row, so callers should go by the return
                // value.
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the List Item given the ID.
        /// </summary>
        /// <param name="gID"></param>
        /// <returns></returns>
        public CvSPListItem GetListItem(Guid gID)
        {
            m_sError = "";

            DataSet ds = null;
            try
            {
                // Looks for a Type 0 row with the given Id whose DirName is this folder's path, so
                // an Id that lives in another folder is not found.
                string sQuery = " SELECT " + CDirectAccessQuery.sQueryGetListItem + " from Docs where ListId = @i_ListGuid"
                                + " and DirName = @i_DirName and ID = @i_Id and DoclibRowId <> 0 and Type = 0 ";

                SqlCommand sqlCommand = CreateStatementCommand(sQuery, "@i_ListGuid uniqueidentifier, @i_DirName nvarchar(4000), @i_Id uniqueidentifier");
                AddParameter(sqlCommand, "@i_ListGuid", SqlDbType.UniqueIdentifier, new Guid(m_s_gListGuid));
                AddParameter(sqlCommand, "@i_DirName", SqlDbType.NVarChar, m_sDirName + "/" + m_sLeafName);
                AddParameter(sqlCommand, "@i_Id", SqlDbType.UniqueIdentifier, gID);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return null;
                }

                // Zero or several matching rows both return null, with the query text in m_sError.
                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                    return null;
                }

                CvSPListItem item = null;

                // Get Item

                item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, new Guid(m_s_gListGuid), m_sContentDB, new Guid(ds.Tables[0].Rows[0]["Id"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(),
                      ds.Tables[0].Rows[0]["LeafName"].ToString(), ds.Tables[0].Rows[0]["DoclibRowId"].ToString(), ds.Tables[0].Rows[0]["Size"].ToString(), (int)ds.Tables[0].Rows[0]["UIVersion"],
                      ds.Tables[0].Rows[0]["DocFlags"].ToString(), System.Convert.ToDateTime(ds.Tables[0].Rows[0]["TimeLastModified"].ToString()), ds.Tables[0].Rows[0]["SetupPath"].ToString(),
                      ds.Tables[0].Rows[0]["VirusVendorID"].ToString(), ds.Tables[0].Rows[0]["VirusStatus"].ToString(), ds.Tables[0].Rows[0]["VirusInfo"].ToString(), m_gFolderGuid, "", 0);
                // The item is built first from Docs columns only, with this folder's Guid as its
                // parent and an empty extension; user data is added below.
                item.m_ParentList = m_ParentList;

                // Items of a discussion board take the folder's LeafName as their display name.
                // m_ParentList must be non-null here, or the lookup throws and returns null.
                if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                {
                    // 108 = Discussions List
                    item.m_sDisplayName = m_sLeafName;
                }

                // User data is read only when the Docs row carries a DoclibRowId; otherwise the
                // item is returned with just its Docs values and no field values set.
                if (item.m_s_nDoclibRowId.Length != 0)
                {
                    // Reads the current UserData row for that row id. The id is converted to int,
                    // so a non-numeric DoclibRowId throws and the lookup returns null.
                    sQuery = " select * from UserData where tp_ListId = @i_ListGuid and tp_ID = @i_RowId and tp_IsCurrent = 1 ";
                    SqlCommand userDataCommand = CreateStatementCommand(sQuery, "@i_ListGuid uniqueidentifier, @i_RowId int");
                    AddParameter(userDataCommand, "@i_ListGuid", SqlDbType.UniqueIdentifier, new Guid(m_s_gListGuid));
                    AddParameter(userDataCommand, "@i_RowId", SqlDbType.Int, System.Convert.ToInt32(item.m_s_nDoclibRowId));
                    // ds is cleared so runCommand fills a new DataSet for the second query; the
                    // finally block disposes whichever DataSet ds refers to at exit.
                    ds = null;
                    if (false == objCSPSQLConnection.runCommand(userDataCommand, ref ds))
                    {
                        m_sError = objCSPSQLConnection.getErrorString();
                        return null;
                    }

                    if (ds.Tables[0].Rows.Count != 1)
                    {
                        m_sError = "Invalid no of rows returned by query [" + sQuery + "].";
                        return null;
                    }

                    string sFileSize = "";

                    // Size falls back to UserData's tp_Size when the Docs size is empty or zero:
                    // Docs "0" with tp_Size "2048" gives "2048", while Docs "512" is kept. The
                    // empty check runs first, so ToInt32 never sees "", but a non-numeric size
                    // throws and the lookup returns null.
                    if (item.m_s_nSize.Length == 0 || System.Convert.ToInt32(item.m_s_nSize) == 0)
                    {
                        sFileSize = ds.Tables[0].Rows[0]["tp_Size"].ToString();
                    }
                    else
                    {
                        sFileSize = item.m_s_nSize;
                    }

                    // This overload passes tp_Version as the first argument, as the
                    // name-based and folder lookups do.
                    item.SetAllUserData((int)ds.Tables[0].Rows[0]["tp_Version"], ds.Tables[0].Rows[0]["tp_Author"].ToString(), ds.Tables[0].Rows[0]["tp_Editor"].ToString(), ds.Tables[0].Rows[0]["tp_Modified"].ToString(), ds.Tables[0].Rows[0]["tp_Created"].ToString(),
                        ds.Tables[0].Rows[0]["tp_Ordering"].ToString(), (bool)ds.Tables[0].Rows[0]["tp_HasAttachment"], (int)ds.Tables[0].Rows[0]["tp_ModerationStatus"], (bool)ds.Tables[0].Rows[0]["tp_IsCurrent"], ds.Tables[0].Rows[0]["tp_ItemOrder"].ToString(), ds.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                        new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), sFileSize.ToString());

                    item.m_Fields = m_Fields;
                    // Set Value for SharePointNativeFields and CustomFields
                    item.SetFieldValue(ds.Tables[0].Rows[0]);
                }

                // The item is returned even when no UserData row was read; every failure returns
                // null with the reason in m_sError.
                return item;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the list item for the given file name
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public CvSPListItem GetListItem(string sFileName)
        {
            m_sError = "";
            DataSet ds = null;
            try
            {
                // Splits sFileName at its last '/': "A/B/f.txt" gives directory "A/B" and leaf
                // "f.txt". The directory comes from the argument, not from this folder's path, and
                // a name without '/' makes Substring throw, so the call returns null.
                string sDirName = sFileName.Substring(0, sFileName.LastIndexOf("/"));
                string sListName = sFileName.Substring(sFileName.LastIndexOf("/") + 1);

                string strStatement = "";
                string strDeclarations = "";
                // The statement and its declarations come from CDirectAccessQuery; the four values
                // bound below must use the names those declarations define.
                CDirectAccessQuery.GetListItemByName(out strStatement, out strDeclarations);

                // Get the value for all fields
                SqlCommand sqlCommand = new SqlCommand();
                // Built by hand in the same shape CreateStatementCommand produces: statement and
                // declarations first, then the values.
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = GetContentDBName() + ".dbo.sp_executesql";

                SqlParameter sqlParameter = new SqlParameter("@statement", SqlDbType.NVarChar);
                sqlParameter.Value = strStatement;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                sqlParameter.Value = strDeclarations;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = m_gSiteGuid;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = new Guid(m_s_gListGuid);
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                sqlParameter.Value = sDirName;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_LeafName", SqlDbType.NVarChar);
                sqlParameter.Value = sListName;
                sqlCommand.Parameters.Add(sqlParameter);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return null;
                }

                // One row is expected, and it must carry both Docs and UserData columns, since the
                // size fallback, SetAllUserData and SetFieldValue all read tp_ columns from this
                // same row.
                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + strStatement + "].";
                    return null;
                }

                CvSPListItem item = null;

                // Get Item
                item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, new Guid(m_s_gListGuid), m_sContentDB, new Guid(ds.Tables[0].Rows[0]["Id"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(),
                      ds.Tables[0].Rows[0]["LeafName"].ToString(), ds.Tables[0].Rows[0]["DoclibRowId"].ToString(), ds.Tables[0].Rows[0]["Size"].ToString(), (int)ds.Tables[0].Rows[0]["UIVersion"],
                      ds.Tables[0].Rows[0]["DocFlags"].ToString(), System.Convert.ToDateTime(ds.Tables[0].Rows[0]["TimeLastModified"].ToString()), ds.Tables[0].Rows[0]["SetupPath"].ToString(),
                      ds.Tables[0].Rows[0]["VirusVendorID"].ToString(), ds.Tables[0].Rows[0]["VirusStatus"].ToString(), ds.Tables[0].Rows[0]["VirusInfo"].ToString(), m_gFolderGuid, "", 0);
                item.m_ParentList = m_ParentList;

                if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                {
                    // 108 = Discussions List
                    item.m_sDisplayName = m_sLeafName;
                }

                string sFileSize = "";

                // Same size fallback as the lookup by id: an empty or zero Docs size is replaced
                // by tp_Size.
                if (item.m_s_nSize.Length == 0 || System.Convert.ToInt32(item.m_s_nSize) == 0)
                {
                    sFileSize = ds.Tables[0].Rows[0]["tp_Size"].ToString();
                }
                else
                {
                    sFileSize = item.m_s_nSize;
                }

                // Unlike the lookup by id, user data is always applied here, because the single
                // row already holds it; a null DoclibRowId is not checked first.
                item.SetAllUserData((int)ds.Tables[0].Rows[0]["tp_Version"], ds.Tables[0].Rows[0]["tp_Author"].ToString(), ds.Tables[0].Rows[0]["tp_Editor"].ToString(), ds.Tables[0].Rows[0]["tp_Modified"].ToString(), ds.Tables[0].Rows[0]["tp_Created"].ToString(),
                    ds.Tables[0].Rows[0]["tp_Ordering"].ToString(), (bool)ds.Tables[0].Rows[0]["tp_HasAttachment"], (int)ds.Tables[0].Rows[0]["tp_ModerationStatus"], (bool)ds.Tables[0].Rows[0]["tp_IsCurrent"], ds.Tables[0].Rows[0]["tp_ItemOrder"].ToString(), ds.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                    new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), sFileSize.ToString()); ;
                // try to publish DataTabale ds.Tables[0] to all columns(SharePointNativeField+CustomField) of list
                item.m_Fields = m_Fields;
                item.SetFieldValue(ds.Tables[0].Rows[0]);


                return item;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns a list of list items. Fills the provided list with CvSPListItems. Files and folders in the current folder.
        /// </summary>
        /// <param name="listCvSPListItem"></param>
        /// <returns></returns>
        public bool GetListItems(out List<CvSPListItem> listCvSPListItem)
        {
            listCvSPListItem = null;

            m_sError = "";

            DataSet ds = null;
            try
            {
                string strStatement = "";
                string strDeclarations = "";
                // One statement returns all item rows of this folder, each carrying Docs and
                // UserData columns together, so no second query runs per item.
                CDirectAccessQuery.GetListItems(out strStatement, out strDeclarations);

                // Get the value for all fields
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = GetContentDBName() + ".dbo.sp_executesql";

                SqlParameter sqlParameter = new SqlParameter("@statement", SqlDbType.NVarChar);
                sqlParameter.Value = strStatement;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                sqlParameter.Value = strDeclarations;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = m_gSiteGuid;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = new Guid(m_s_gListGuid);
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                // Matches items by this folder's full path, the same way GetSubFolders matches
                // child folders.
                sqlParameter.Value = m_sDirName + "/" + m_sLeafName;
                sqlCommand.Parameters.Add(sqlParameter);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return false;
                }

                int count = ds.Tables[0].Rows.Count;
                if (count == 0)
                {
                    // No items in this list. Not an error.
                    return true;
                }

                // Capacity equals the row count, and each row yields one item in the order the
                // query returns them.
                listCvSPListItem = new List<CvSPListItem>(count);

                CvSPListItem item = null;

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Get Item
                    item = new CvSPListItem(m_gSiteGuid, m_gWebGuid, new Guid(m_s_gListGuid), m_sContentDB, new Guid(dr["Id"].ToString()), dr["DirName"].ToString(),
                       dr["LeafName"].ToString(), dr["DoclibRowId"].ToString(), dr["Size"].ToString(), (int)dr["UIVersion"],
                       dr["DocFlags"].ToString(), System.Convert.ToDateTime(dr["TimeLastModified"].ToString()), dr["SetupPath"].ToString(),
                       dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString(), m_gFolderGuid, "", 0);
                    // Each item gets this folder's Guid as parent and shares this folder's parent
                    // list and field list instances.
                    item.m_ParentList = m_ParentList;

                    if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                    {
                        // 108 = Discussions List
                        item.m_sDisplayName = m_sLeafName;
                    }

                    string sFileSize = "";

                    // Per-row size fallback: an empty or zero Docs size takes that row's tp_Size.
                    if (item.m_s_nSize.Length == 0 || System.Convert.ToInt32(item.m_s_nSize) == 0)
                    {
                        sFileSize = dr["tp_Size"].ToString();
                    }
                    else
                    {
                        sFileSize = item.m_s_nSize;
                    }

                    item.SetAllUserData((int)dr["tp_Version"], dr["tp_Author"].ToString(), dr["tp_Editor"].ToString(), dr["TimeLastModified"].ToString(), dr["tp_Created"].ToString(),
                                                        dr["tp_Ordering"].ToString(), (bool)dr["tp_HasAttachment"], (int)dr["tp_ModerationStatus"], (bool)dr["tp_IsCurrent"], dr["tp_ItemOrder"].ToString(), dr["tp_InstanceID"].ToString(),
                                                        new Guid(dr["tp_GUID"].ToString()), sFileSize.ToString()); ;
                    // try to publish DataTabale ds.Tables[0] to all columns(SharePointNativeField+CustomField) of list
                    item.m_Fields = m_Fields;
                    item.SetFieldValue(dr);

                    listCvSPListItem.Add(item);
                }
            }
            catch (Exception e)
            {
                // A failing row aborts the whole call; the out list may already hold the earlier
                // items, so the return value, not the list, tells whether the call succeeded.
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns this folder as a list item
        /// </summary>
        /// <returns></returns>
        public CvSPListItem GetFolderAsListItem()
        {
            m_sError = "";
            // Returns the cached item without querying again. It is never refreshed, so later
            // changes in the database do not show through this instance.
            if (m_FolderAsListItem != null)
            {
                return m_FolderAsListItem;
            }

            DataSet ds = null;
            try
            {
                // Get the value for this folder
                string strStatement = "";
                string strDeclarations = "";
                // The statement is bound to the site id, the list id and this folder's own Guid,
                // so it reads the folder's own row rather than its contents.
                CDirectAccessQuery.GetFolderAsListItem(out strStatement, out strDeclarations);

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = GetContentDBName() + ".dbo.sp_executesql";

                SqlParameter sqlParameter = new SqlParameter("@statement", SqlDbType.NVarChar);
                sqlParameter.Value = strStatement;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                sqlParameter.Value = strDeclarations;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = m_gSiteGuid;
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = new Guid(m_s_gListGuid);
                sqlCommand.Parameters.Add(sqlParameter);

                sqlParameter = new SqlParameter("@i_FolderGuid", SqlDbType.UniqueIdentifier);
                sqlParameter.Value = m_gFolderGuid;
                sqlCommand.Parameters.Add(sqlParameter);

                CSingletonSPSQLConnection objCSPSQLConnection = CSingletonSPSQLConnection.GetInstance();
                if (false == objCSPSQLConnection.runCommand(sqlCommand, ref ds))
                {
                    m_sError = objCSPSQLConnection.getErrorString();
                    return null;
                }

                if (ds.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + strStatement + "].";
                    return null;
                }

                // Following are the folder level fields.
                m_FolderAsListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, new Guid(m_s_gListGuid), m_sContentDB,
                    new Guid(ds.Tables[0].Rows[0]["Id"].ToString()), ds.Tables[0].Rows[0]["DirName"].ToString(), ds.Tables[0].Rows[0]["LeafName"].ToString(),
                    ds.Tables[0].Rows[0]["DoclibRowId"].ToString(), ds.Tables[0].Rows[0]["Size"].ToString(), (int)ds.Tables[0].Rows[0]["UIVersion"],
                    ds.Tables[0].Rows[0]["DocFlags"].ToString(), System.Convert.ToDateTime(ds.Tables[0].Rows[0]["TimeLastModified"].ToString()), ds.Tables[0].Rows[0]["SetupPath"].ToString(),
                    ds.Tables[0].Rows[0]["VirusVendorID"].ToString(), ds.Tables[0].Rows[0]["VirusStatus"].ToString(), ds.Tables[0].Rows[0]["VirusInfo"].ToString(), Guid.Empty,
                    ds.Tables[0].Rows[0]["Extension"].ToString(), 1);

                // The display name is always this folder's LeafName, whatever the list template.
                m_FolderAsListItem.m_sDisplayName = m_sLeafName;

                // Without a DoclibRowId the cached item keeps only its Docs values.
                if (m_FolderAsListItem.m_s_nDoclibRowId.Length != 0)
                {
                    strStatement = " select * from UserData where tp_ListId = @i_ListGuid and tp_ID = @i_RowId and tp_IsCurrent = 1 ";
                    SqlCommand userDataCommand = CreateStatementCommand(strStatement, "@i_ListGuid uniqueidentifier, @i_RowId int");
                    AddParameter(userDataCommand, "@i_ListGuid", SqlDbType.UniqueIdentifier, new Guid(m_s_gListGuid));
                    AddParameter(userDataCommand, "@i_RowId", SqlDbType.Int, System.Convert.ToInt32(m_FolderAsListItem.m_s_nDoclibRowId));
                    ds = null;
                    if (false == objCSPSQLConnection.runCommand(userDataCommand, ref ds))
                    {
                        m_sError = objCSPSQLConnection.getErrorString();
                        m_FolderAsListItem = null;
                        return null;
                    }

                    if (ds.Tables[0].Rows.Count != 1)
                    {
                        m_sError = "Invalid no of rows returned by query [" + strStatement + "].";
                        m_FolderAsListItem = null;
                        return null;
                    }

                    // Here tp_Size is passed directly, with no fallback to the Docs size.
                    m_FolderAsListItem.SetAllUserData((int)ds.Tables[0].Rows[0]["tp_Version"], ds.Tables[0].Rows[0]["tp_Author"].ToString(), ds.Tables[0].Rows[0]["tp_Editor"].ToString(), ds.Tables[0].Rows[0]["tp_Modified"].ToString(), ds.Tables[0].Rows[0]["tp_Created"].ToString(),
                                                                ds.Tables[0].Rows[0]["tp_Ordering"].ToString(), (bool)ds.Tables[0].Rows[0]["tp_HasAttachment"], (int)ds.Tables[0].Rows[0]["tp_ModerationStatus"], (bool)ds.Tables[0].Rows[0]["tp_IsCurrent"], ds.Tables[0].Rows[0]["tp_ItemOrder"].ToString(), ds.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                                                                new Guid(ds.Tables[0].Rows[0]["tp_GUID"].ToString()), ds.Tables[0].Rows[0]["tp_Size"].ToString());
                    // try to publish DataTabale ds.Tables[0] to all columns(SharePointNativeField+CustomField) of list
                    m_FolderAsListItem.m_Fields = m_Fields;
                    m_FolderAsListItem.SetFieldValue(ds.Tables[0].Rows[0]);
                }

                // The parent list is attached last, after every step that can fail.
                m_FolderAsListItem.m_ParentList = m_ParentList;

                return m_FolderAsListItem;
            }
            catch (Exception e)
            {
                // Any exception also clears the cache, so the next call queries the database
                // again.
                m_sError = e.Message;
                m_FolderAsListItem = null;
                return null;
            }
            finally
            {
                if (ds != null)
                {
                    ds.Dispose();
                }
            }
        }
    }
}
