/*
 * Reads one folder of a list, together with its subfolders, its items, its own item record and the
 * users and groups assigned at its scope, straight from a content database by SQL. Each query
 * method builds a command: most take their statement text from CDirectAccessQuery and run it
 * through the database's sp_executesql, while the folder's user-data lookup and both permission
 * listings are built inline as plain SQL text. All of them go through the singleton connection.
 * Failures never escape: each method stores a message in m_sError and returns false or null. Every
 * child folder or item built here copies this folder's site, web, list and database identifiers
 * and shares its m_ParentList, m_sVariableFields and m_Fields references, so those should be set
 * on a folder before its methods are called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;

using SPSQLConnection;

namespace SPDirectDip
{
    /// <summary>
    /// One folder row plus the identifiers needed for further queries; the field values come from
    /// the long constructor, while the parent list, variable-field names and field list are set
    /// afterwards by whoever creates the folder.
    /// </summary>
    public class CvSPFolder
    {
        private Guid m_gSiteGuid;
        private Guid m_gWebGuid;
        /// <summary>
        /// The list identifier is kept as text, and each query parses it with new Guid. A malformed
        /// or empty value therefore throws inside the try block and ends up in m_sError instead of
        /// propagating.
        /// </summary>
        private string m_s_gListGuid;
        /// <summary>
        /// Database name, placed inside square brackets in front of dbo.sp_executesql and in front
        /// of every table name in the inline SQL, so all queries run against this database.
        /// </summary>
        private string m_sContentDB;

        // Folder Attributes
        public Guid m_gFolderGuid;
        /// <summary>
        /// Parent path of the folder; GetListItems joins it with m_sLeafName to get the folder's
        /// own full path.
        /// </summary>
        public string m_sDirName; // DirName
        public string m_sLeafName; // LeafName
        /// <summary>
        /// Row id in the list, kept as text exactly as the query returned it.
        /// </summary>
        public string m_s_nDoclibRowId; // DoclibRowId
        private string m_s_nVersion; // Version
        private Int32 m_nUIVersion; // UIVersion
        /// <summary>
        /// The default constructor never assigns this, so on such a folder it keeps
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime m_dtTimeLastModified; // TimeLastModified
        private System.Int16 m_iSetupPathVersion; // SetupPathVersion
        private string m_sSetupPath; // SetupPath
        private string m_sSetupPathUser; // SetupPathUser
        private string m_s_nVirusVendorID; // VirusVendorID
        private string m_s_nVirusStatus;   // VirusStatus
        private string m_sVirusInfo;      // VirusInfo
        private string m_sWelcomePageUrl; // WelcomePageUrl
        private string m_sWelcomePageParameters; // WelcomePageParameters
        private bool m_bIsCurrentVersion; // IsCurrentVersion
        private System.Int16 m_iLevel; // Level
        private Guid m_gParentId;
        /// <summary>
        /// Scope identifier; the user and group queries select role assignments with this ScopeId,
        /// and the item methods compare each item's ScopeId with it.
        /// </summary>
        private Guid m_gScopeId;
        private Int32 m_nItemChildCount;     // ItemChildCount
        private Int32 m_nFolderChildCount;   // FolderChildCount
        /// <summary>
        /// Passed unchanged as the unique-permission flag of the item built by GetFolderAsListItem.
        /// </summary>
        private bool m_bHasUniquePermission; // HasUniquePermission

        /// <summary>
        /// Last failure message. GetListItem, GetListItems, GetFolderAsListItem, GetUsersWithRoles
        /// and GetGroupsWithRolesAndUser clear it on entry; GetSubFolder and GetSubFolders do not,
        /// so after their success it may still hold an earlier message.
        /// </summary>
        public string m_sError;
        /// <summary>
        /// Field list handed by reference to every child folder and item built here, so all of them
        /// see the same list object.
        /// </summary>
        public List < CvSPField > m_Fields;
        /// <summary>
        /// Cache for GetFolderAsListItem: set on the first successful call and cleared again
        /// whenever that call fails partway.
        /// </summary>
        private CvSPListItem m_FolderAsListItem;

        /// <summary>
        /// Must be set before GetSubFolder, which reads m_ParentWeb.m_sUrl and GetListAsFolder from
        /// it, and before the item methods, which read m_nServerTemplate; a null here throws and is
        /// caught into m_sError.
        /// </summary>
        public CvSPList m_ParentList;
        /// <summary>
        /// Passed to the CDirectAccessQuery item-query builders and shared with every child folder
        /// and item.
        /// </summary>
        public StringCollection m_sVariableFields;


        /// <summary>
        /// Gives an empty folder: empty strings, Guid.Empty and zero counts, with m_sError,
        /// m_Fields, m_ParentList and m_sVariableFields left null. Such a folder cannot run a
        /// query, because new Guid on the empty list identifier throws, and every method catches
        /// that into m_sError.
        /// </summary>
        public CvSPFolder() 
        {
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_s_gListGuid = "";
            m_sContentDB = "";

            // Folder
            m_gFolderGuid = Guid.Empty; // Id
            m_sDirName = "";
            m_sLeafName = "";
            m_s_nDoclibRowId = "";
            m_s_nVersion = "";
            m_nUIVersion = 0;
            m_iSetupPathVersion = 0;
            m_sSetupPath = "";
            m_sSetupPathUser = "";
            m_s_nVirusVendorID = "";
            m_s_nVirusStatus = "";
            m_sVirusInfo = "";
            m_sWelcomePageUrl = "";
            m_sWelcomePageParameters = "";
            m_bIsCurrentVersion = false;
            m_iLevel = 0;
            m_gParentId = Guid.Empty;
            m_gScopeId = Guid.Empty;
            m_nItemChildCount = 0;
            m_nFolderChildCount = 0;
            m_bHasUniquePermission = false; 

        }

        /// <summary>
        /// Copies each argument into its field and does nothing else. m_ParentList,
        /// m_sVariableFields, m_Fields and the cache stay null; GetSubFolder and GetSubFolders set
        /// the first three right after they call this.
        /// </summary>
        public CvSPFolder(
            Guid gSiteId,
            Guid gWebId,
            string s_gListGuid,
            string sContentDB,

            // Folder
            Guid gFolderGuid, // Id
            string sDirName, 
            string sLeafName, 
            string s_nDoclibRowId, 
            string s_nVersion, 
            Int32 nUIVersion, 
            DateTime dtTimeLastModified, 
            System.Int16 iSetupPathVersion, 
            string sSetupPath, 
            string sSetupPathUser, 
            string s_nVirusVendorID, 
            string s_nVirusStatus, 
            string sVirusInfo, 
            string sWelcomePageUrl, 
            string sWelcomePageParameters, 
            bool bIsCurrentVersion, 
            System.Int16 iLevel, 
            Guid gParentId,
            Guid gScopeId,
            Int32 nItemChildCount,   
            Int32 nFolderChildCount, 
            bool bHasUniquePermission) 
        {
            // These four identifiers pass unchanged from a folder to the children it builds, so a
            // whole tree of folders queries the same site, list and database.
            m_gSiteGuid = gSiteId;
            m_gWebGuid = gWebId;
            m_s_gListGuid = s_gListGuid;
            m_sContentDB = sContentDB;
        
            m_gFolderGuid = gFolderGuid; // Id
            m_sDirName = sDirName; 
            m_sLeafName = sLeafName; 
            m_s_nDoclibRowId = s_nDoclibRowId; 
            m_s_nVersion = s_nVersion; 
            m_nUIVersion = nUIVersion; 
            m_dtTimeLastModified = dtTimeLastModified; 
            m_iSetupPathVersion = iSetupPathVersion; 
            m_sSetupPath = sSetupPath; 
            m_sSetupPathUser = sSetupPathUser; 
            m_s_nVirusVendorID = s_nVirusVendorID; 
            m_s_nVirusStatus = s_nVirusStatus; 
            m_sVirusInfo = sVirusInfo; 
            m_sWelcomePageUrl = sWelcomePageUrl; 
            m_sWelcomePageParameters = sWelcomePageParameters; 
            m_bIsCurrentVersion = bIsCurrentVersion; 
            m_iLevel = iLevel; 
            m_gParentId = gParentId;
            m_gScopeId = gScopeId;
            m_nItemChildCount = nItemChildCount;   
            m_nFolderChildCount = nFolderChildCount; 
            m_bHasUniquePermission = bHasUniquePermission; 
        }

        /// <summary>
        /// Returns the message left by the last failing call; see m_sError for which methods reset
        /// it first.
        /// </summary>
        public string GetError()
        {
            return m_sError;
        }

        // Get the Subfolder from the given URL
        public bool GetSubFolder(string sUrl, out CvSPFolder folder)
        {
            // The out folder is set to null first, so every failure path, including an exception,
            // returns false with a null folder.
            folder = null;

            // Declared outside the try block so the finally block can dispose whatever result set
            // was filled.
            DataSet dSet = null;

            try
            {
                int nIndex = -1;
                int nWebUrlLength = 0;
                int nSubPathIndex = -1;

                string sDirName = "";
                string sLeafName = "";
                string sSubPath = "";
                string sRelativeUrl = "";

                string sSQLStatement = "";
                string sDeclarationList = "";

                // Position of the last slash in the full URL; the text after it becomes the
                // subfolder's leaf name.
                nIndex = sUrl.LastIndexOf('/');
                // The URL is assumed to start with the parent web's URL; that prefix plus the
                // slash after it is cut off to give a URL relative to the web.
                nWebUrlLength = m_ParentList.m_ParentWeb.m_sUrl.Length;
                sRelativeUrl = sUrl.Substring(nWebUrlLength + 1);
                // The first slash of the relative URL ends the list segment; everything from that
                // slash on is the path inside the list, here "/A/B". Without a slash, sSubPath
                // stays empty.
                nSubPathIndex = sRelativeUrl.IndexOf('/');
                if (nSubPathIndex > -1)
                {
                    sSubPath = sRelativeUrl.Substring(nSubPathIndex);
                }

                sDirName = m_ParentList.m_ParentWeb.m_sUrl + "/" + m_ParentList.GetListAsFolder().m_sLeafName;
                sDirName += sSubPath.Substring(0, sSubPath.LastIndexOf('/'));
                // The leaf is whatever follows the last slash of the full URL, "B" in the example,
                // so the pair (dir, leaf) names the requested folder.
                sLeafName = sUrl.Substring(nIndex + 1);

                // The builder fills in both the statement text and its parameter declaration text;
                // the parameters added below supply the values.
                CDirectAccessQuery.GetSubFolder(out sSQLStatement, out sDeclarationList);

                // Same command shape as every statement-based query here: the database's
                // dbo.sp_executesql is called as a stored procedure, with the generated statement
                // and declaration text first and then the named values.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                // Site, list, directory and leaf are the values that pick the single folder row.
                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                SqlParameter param5 = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                param5.Value = sDirName;
                cmd.Parameters.Add(param5);

                SqlParameter param6 = new SqlParameter("@i_LeafName", SqlDbType.NVarChar);
                param6.Value = sLeafName;
                cmd.Parameters.Add(param6);

                // runCommand fills dSet; on a false return the connection's own error string
                // becomes this folder's message.
                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return false;
                }

                // Exactly one row is accepted. Zero rows (no such folder) or several rows both
                // fail, and the message includes the statement text.
                int nCount = dSet.Tables[0].Rows.Count;
                if (nCount != 1)
                {
                    m_sError = "Query [" + sSQLStatement + "] returned invalied number of rows.";
                    return false;
                }

                DataRow row = dSet.Tables[0].Rows[0];

                bool bHasUniquePerm = false;

                if (row["ParentScopeId"].ToString() != row["ScopeId"].ToString())
                {
                    bHasUniquePerm = false;
                }
                else
                {
                    bHasUniquePerm = true;
                }

                // Builds the child from the row, passing down this folder's site, web, list and
                // database identifiers. Values go through ToString and are parsed again, so a
                // DBNull in Id, ParentId, ScopeId, Level or SetupPathVersion throws on parsing, as
                // does a DBNull in the Convert.ToInt32 or Convert.ToBoolean columns, and the catch
                // block turns that into a false return.
                folder = new CvSPFolder(
                    m_gSiteGuid,
                    m_gWebGuid,
                    m_s_gListGuid,
                    m_sContentDB,
                    new Guid(row["Id"].ToString()),
                    row["DirName"].ToString(),
                    row["LeafName"].ToString(),
                    row["DoclibRowId"].ToString(),
                    row["Version"].ToString(),
                    Convert.ToInt32(row["UIVersion"]),
                    Convert.ToDateTime(row["TimeLastModified"].ToString()),
                    Convert.ToInt16(row["SetupPathVersion"].ToString()),
                    row["SetupPath"].ToString(),
                    row["SetupPathUser"].ToString(),
                    row["VirusVendorID"].ToString(),
                    row["VirusStatus"].ToString(),
                    row["VirusInfo"].ToString(),
                    row["WelcomePageUrl"].ToString(),
                    row["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(row["IsCurrentVersion"]),
                    Convert.ToInt16(row["Level"].ToString()),
                    new Guid(row["ParentId"].ToString()),
                    new Guid(row["ScopeId"].ToString()),
                    Convert.ToInt32(row["ItemChildCount"]),
                    Convert.ToInt32(row["FolderChildCount"]),
                    bHasUniquePerm);

                // The child receives the same list, variable-field and field references rather
                // than copies, so a change through one folder is seen by all of them.
                folder.m_ParentList = m_ParentList;
                folder.m_sVariableFields = m_sVariableFields;
                folder.m_Fields = m_Fields;

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a bad URL, a missing column or a failed parse, is
                // reduced to its message and the method returns false.
                m_sError = e.Message;
                return false;
            }
            finally
            {
                // Runs on every exit path, after the return value has been chosen.
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }

        // Get the Subfolders present in the folder
        public bool GetSubFolders(out List < CvSPFolder > listCvSPFolder)
        {
            // The out list starts null and stays null both on failure and when the folder has no
            // subfolders.
            listCvSPFolder = null;

            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";
                string sDeclarationList = "";

                // This builder takes no inputs; the values that pick the rows are the site, the
                // list and this folder's own GUID below.
                CDirectAccessQuery.GetSubFolders(out sSQLStatement, out sDeclarationList);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                // This folder's own identifier is the value the query filters children by.
                SqlParameter param5 = new SqlParameter("@i_FolderGuid", SqlDbType.UniqueIdentifier);
                param5.Value = m_gFolderGuid;
                cmd.Parameters.Add(param5);

                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return false;
                }

                int nCount = dSet.Tables[0].Rows.Count;
                // No rows still counts as success, so callers must check the out list for null
                // even when the method returned true.
                if (nCount == 0)
                {
                    // No data returned.
                    return true;
                }

                // Capacity is set to the row count, since exactly one folder is added per row.
                listCvSPFolder = new List < CvSPFolder >(nCount);
                CvSPFolder subfolder = null;
                
                DataRow row = null;
                
                for(int i = 0; i < nCount; ++i)
                {
                    row = dSet.Tables[0].Rows[i];
                    
                    bool bHasUniquePerm = false;
                    
                    if (m_gScopeId.ToString() != row["ScopeId"].ToString())
                    {
                        bHasUniquePerm = false;
                    }
                    else
                    {
                        bHasUniquePerm = true;
                    }

                    // Same row-to-folder mapping as in GetSubFolder, with the same identifiers
                    // copied down; a single bad row throws and the whole call fails with no
                    // partial list returned.
                    subfolder = new CvSPFolder(
                    m_gSiteGuid,
                    m_gWebGuid,
                    m_s_gListGuid,
                    m_sContentDB,
                    new Guid(row["Id"].ToString()),
                    row["DirName"].ToString(),
                    row["LeafName"].ToString(),
                    row["DoclibRowId"].ToString(),
                    row["Version"].ToString(),
                    Convert.ToInt32(row["UIVersion"]),
                    Convert.ToDateTime(row["TimeLastModified"].ToString()),
                    Convert.ToInt16(row["SetupPathVersion"].ToString()),
                    row["SetupPath"].ToString(),
                    row["SetupPathUser"].ToString(),
                    row["VirusVendorID"].ToString(),
                    row["VirusStatus"].ToString(),
                    row["VirusInfo"].ToString(),
                    row["WelcomePageUrl"].ToString(),
                    row["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(row["IsCurrentVersion"]),
                    Convert.ToInt16(row["Level"].ToString()),
                    new Guid(row["ParentId"].ToString()),
                    new Guid(row["ScopeId"].ToString()),
                    Convert.ToInt32(row["ItemChildCount"]),
                    Convert.ToInt32(row["FolderChildCount"]),
                    bHasUniquePerm);

                    // Each subfolder shares this folder's list, variable-field and field
                    // references.
                    subfolder.m_ParentList = m_ParentList;
                    subfolder.m_sVariableFields = m_sVariableFields;
                    subfolder.m_Fields = m_Fields;

                    // Subfolders keep the order in which the query returned them.
                    listCvSPFolder.Add(subfolder);
                }

                return true;
            
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }

        // Get the Listitem with the given unique SharePoint Id
        public CvSPListItem GetListItem(Guid gID)
        {
            // Clearing the message first means a successful call leaves m_sError empty.
            m_sError = "";

            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";
                string sDeclarationList = "";

                // The item builder receives m_sVariableFields as input, so the statement depends
                // on the names set on this folder before the call.
                CDirectAccessQuery.GetListItemByGuid(m_sVariableFields, out sSQLStatement, out sDeclarationList);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                // The requested item's GUID is the value that picks the row, together with site
                // and list.
                SqlParameter param5 = new SqlParameter("@i_ItemGuid", SqlDbType.UniqueIdentifier);
                param5.Value = gID;
                cmd.Parameters.Add(param5);

                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return null;
                }

                // Anything other than exactly one row fails with the statement text in the message
                // and a null return.
                if (dSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sSQLStatement + "].";
                    return null;
                }

                bool bHasUniquePerm = false;
                CvSPListItem item = null;
                                
                // An item counts as having unique permission when its ScopeId text differs from
                // this folder's scope identifier; both sides are compared as strings.
                if (m_gScopeId.ToString() != dSet.Tables[0].Rows[0]["ScopeId"].ToString())
                {
                    bHasUniquePerm = true;
                }
                else
                {
                    bHasUniquePerm = false;
                }

                // The item's identifier is the requested gID itself rather than the row's Id
                // column. The final 0 here differs from the 1 that GetFolderAsListItem passes for
                // the folder's own item.
                item = new CvSPListItem(
                    m_gSiteGuid,
                    m_gWebGuid,
                    new Guid(m_s_gListGuid),
                    m_sContentDB,                    
                    gID,
                    dSet.Tables[0].Rows[0]["DirName"].ToString(),
                    dSet.Tables[0].Rows[0]["LeafName"].ToString(),
                    dSet.Tables[0].Rows[0]["DoclibRowId"].ToString(),
                    dSet.Tables[0].Rows[0]["Size"].ToString(),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["UIVersion"]),
                    dSet.Tables[0].Rows[0]["DocFlags"].ToString(),
                    Convert.ToDateTime(dSet.Tables[0].Rows[0]["TimeLastModified"].ToString()),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["SetupPathVersion"].ToString()),
                    dSet.Tables[0].Rows[0]["SetupPath"].ToString(),
                    dSet.Tables[0].Rows[0]["SetupPathUser"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusVendorID"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusStatus"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusInfo"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageUrl"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["IsCurrentVersion"]),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["Level"].ToString()),
                    dSet.Tables[0].Rows[0]["CheckinComment"].ToString(),
                    dSet.Tables[0].Rows[0]["UIVersionString"].ToString(),
                    new Guid(dSet.Tables[0].Rows[0]["ParentId"].ToString()),
                    new Guid(dSet.Tables[0].Rows[0]["ScopeId"].ToString()),
                    bHasUniquePerm,
                    dSet.Tables[0].Rows[0]["Extension"].ToString(),
                    dSet.Tables[0].Rows[0]["ExtensionForFile"].ToString(),
                    0);

                // The item shares this folder's list and variable-field references.
                item.m_ParentList = m_ParentList;
                item.m_sVariableFields = m_sVariableFields;
                
                // In a discussion board list the item's display name is set to this folder's leaf
                // name, not to the item's own name.
                if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                {
                    item.m_sDisplayName = m_sLeafName;
                }

                // The tp_-prefixed user-data columns come from the same result row; the directory
                // and leaf arguments are taken from the item just built.
                item.SetAllUserData(
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_RowOrdinal"]),
                    dSet.Tables[0].Rows[0]["tp_Author"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Editor"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Modified"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Created"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_HasAttachment"]),                    
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_ModerationStatus"]),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrent"]), // This is for published page
                    dSet.Tables[0].Rows[0]["tp_ItemOrder"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                    new Guid(dSet.Tables[0].Rows[0]["tp_GUID"].ToString()),
                    dSet.Tables[0].Rows[0]["tp_CopySource"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_HasCopyDestinations"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Size"].ToString(), // Passing size read from Listitem table as it is more accurate.
                    dSet.Tables[0].Rows[0]["tp_WorkFlowVersion"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_WorkFlowInstanceID"].ToString(),
                    item.m_sDirName,
                    item.m_sLeafName,
                    dSet.Tables[0].Rows[0]["tp_ContentType"].ToString(),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["tp_Level"].ToString()),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrentVersion"]), // This is for doc version
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_UIVersion"]),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_CalculatedVersion"]),
                    dSet.Tables[0].Rows[0]["tp_UIVersionString"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_DraftOwnerId"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_CheckoutUserId"].ToString());


                item.m_Fields = m_Fields; // Assingn all Fields, later read from DataSet and populate

                // Set Field values
                item.SetFieldValue(dSet.Tables[0].Rows[0]);

                return item;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }



        // Get the Listitem with the given unique SharePoint URL
        // The URL will be <folder-url>/<file-name>.<ext>
        public CvSPListItem GetListItem(string sFileName)
        {
            // Clearing the message first means a successful call leaves m_sError empty.
            m_sError = "";

            DataSet dSet = null;
            try
            {
                // The path is split at its last slash. Example: "Docs/A/file.txt" gives the
                // directory "Docs/A" and the leaf "file.txt". With no slash, Substring(0, -1)
                // throws and the call returns null; a null argument throws as well and ends the
                // same way.
                string sDirName = sFileName.Substring(0, sFileName.LastIndexOf("/"));
                string sLeafName = sFileName.Substring(sFileName.LastIndexOf("/")+1);

                string sSQLStatement = "";
                string sDeclarationList = "";

                // Name-based variant of the item query; like the GUID variant, its statement
                // depends on m_sVariableFields.
                CDirectAccessQuery.GetListItemByName(m_sVariableFields, out sSQLStatement, out sDeclarationList);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                SqlParameter param5 = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                param5.Value = sDirName;
                cmd.Parameters.Add(param5);

                SqlParameter param6 = new SqlParameter("@i_LeafName", SqlDbType.NVarChar);
                param6.Value = sLeafName;
                cmd.Parameters.Add(param6);

                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return null;
                }

                if (dSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sSQLStatement + "].";
                    return null;
                }

                bool bHasUniquePerm = false;
                CvSPListItem item = null;

                if (m_gScopeId.ToString() != dSet.Tables[0].Rows[0]["ScopeId"].ToString())
                {
                    bHasUniquePerm = true;
                }
                else
                {
                    bHasUniquePerm = false;
                }

                // Here the identifier is read from the row's Id column, while the directory and
                // leaf are the pieces split from the argument rather than the values in the row.
                item = new CvSPListItem(
                    m_gSiteGuid,
                    m_gWebGuid,
                    new Guid(m_s_gListGuid),
                    m_sContentDB,
                    new Guid(dSet.Tables[0].Rows[0]["Id"].ToString()),
                    sDirName,
                    sLeafName,
                    dSet.Tables[0].Rows[0]["DoclibRowId"].ToString(),
                    dSet.Tables[0].Rows[0]["Size"].ToString(),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["UIVersion"]),
                    dSet.Tables[0].Rows[0]["DocFlags"].ToString(),
                    Convert.ToDateTime(dSet.Tables[0].Rows[0]["TimeLastModified"].ToString()),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["SetupPathVersion"].ToString()),
                    dSet.Tables[0].Rows[0]["SetupPath"].ToString(),
                    dSet.Tables[0].Rows[0]["SetupPathUser"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusVendorID"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusStatus"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusInfo"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageUrl"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["IsCurrentVersion"]),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["Level"].ToString()),
                    dSet.Tables[0].Rows[0]["CheckinComment"].ToString(),
                    dSet.Tables[0].Rows[0]["UIVersionString"].ToString(),
                    new Guid(dSet.Tables[0].Rows[0]["ParentId"].ToString()),
                    new Guid(dSet.Tables[0].Rows[0]["ScopeId"].ToString()),
                    bHasUniquePerm,
                    dSet.Tables[0].Rows[0]["Extension"].ToString(),
                    dSet.Tables[0].Rows[0]["ExtensionForFile"].ToString(),
                    0);

                // Same sharing and discussion-board naming as in the GUID lookup.
                item.m_ParentList = m_ParentList;
                item.m_sVariableFields = m_sVariableFields;

                if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                {
                    item.m_sDisplayName = m_sLeafName;
                }

                // Chooses the size handed to SetAllUserData: the item's own size when it is a
                // non-zero number, otherwise the row's tp_Size.
                string nToBeUsedSize = "";
                // The length test runs first, so Convert.ToInt32 never sees an empty string.
                // Example: "" or "0" selects tp_Size, while "2048" keeps "2048". Text that is not
                // a number, or a number beyond Int32, throws and the call returns null.
                if (item.m_s_nSize.Length == 0 || Convert.ToInt32(item.m_s_nSize) == 0)
                {
                    nToBeUsedSize = dSet.Tables[0].Rows[0]["tp_Size"].ToString();
                }
                else
                {
                    nToBeUsedSize = item.m_s_nSize;
                }

                // The user-data record takes the split directory and leaf, plus the chosen size.
                item.SetAllUserData(
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_RowOrdinal"]),
                    dSet.Tables[0].Rows[0]["tp_Author"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Editor"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Modified"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Created"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_HasAttachment"]),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_ModerationStatus"]),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrent"]),
                    dSet.Tables[0].Rows[0]["tp_ItemOrder"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                    new Guid(dSet.Tables[0].Rows[0]["tp_GUID"].ToString()),
                    dSet.Tables[0].Rows[0]["tp_CopySource"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_HasCopyDestinations"].ToString(),
                    nToBeUsedSize,
                    dSet.Tables[0].Rows[0]["tp_WorkFlowVersion"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_WorkFlowInstanceID"].ToString(),
                    sDirName,
                    sLeafName,
                    dSet.Tables[0].Rows[0]["tp_ContentType"].ToString(),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["tp_Level"].ToString()),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrentVersion"]),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_UIVersion"]),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_CalculatedVersion"]),
                    dSet.Tables[0].Rows[0]["tp_UIVersionString"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_DraftOwnerId"].ToString(),
                    dSet.Tables[0].Rows[0]["tp_CheckoutUserId"].ToString());

                // The field list is shared before SetFieldValue reads the field values out of the
                // same row.
                item.m_Fields = m_Fields; 
                
                // Set Field values
                item.SetFieldValue(dSet.Tables[0].Rows[0]);

                return item;            
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }


        // Get the Listitems present in the Folder
        public bool GetListItems(out List < CvSPListItem > listCvSPListItem)
        {
            // Clears the message and the out list, so a failure leaves the list null and only a
            // failure sets a message.
            m_sError = "";

            listCvSPListItem = null;

            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";
                string sDeclarationList = "";

                // Same variable-field-dependent builder pattern as the single-item lookups.
                CDirectAccessQuery.GetListItems(m_sVariableFields, out sSQLStatement, out sDeclarationList);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                SqlParameter param5 = new SqlParameter("@i_DirName", SqlDbType.NVarChar);
                // The directory value is this folder's full path, its parent path plus "/" plus
                // its own leaf name. Example: "s/Docs" and "A" give "s/Docs/A".
                param5.Value = m_sDirName + "/" + m_sLeafName;
                cmd.Parameters.Add(param5);

                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return false;
                }

                // No rows still counts as success, with the out list left null.
                int nCount = dSet.Tables[0].Rows.Count;
                if (nCount == 0)
                {
                    // No data returned.
                    return true;
                }

                listCvSPListItem = new List < CvSPListItem >(nCount);
                CvSPListItem item = null;

                // Each row becomes one item, using the same mapping, scope rule, discussion-board
                // naming and size fallback as GetListItem(string); one bad row fails the whole
                // call.
                foreach (DataRow row in dSet.Tables[0].Rows)
                {
                    bool bHasUniquePerm = false;

                    if (m_gScopeId.ToString() != row["ScopeId"].ToString())
                    {
                        bHasUniquePerm = true;
                    }
                    else
                    {
                        bHasUniquePerm = false;
                    }

                    item = new CvSPListItem(
                        m_gSiteGuid,
                        m_gWebGuid,
                        new Guid(m_s_gListGuid),
                        m_sContentDB,
                        new Guid(row["Id"].ToString()),
                        row["DirName"].ToString(),
                        row["LeafName"].ToString(),
                        row["DoclibRowId"].ToString(),
                        row["Size"].ToString(),
                        Convert.ToInt32(row["UIVersion"]),
                        row["DocFlags"].ToString(),
                        Convert.ToDateTime(row["TimeLastModified"].ToString()),
                        Convert.ToInt16(row["SetupPathVersion"].ToString()),
                        row["SetupPath"].ToString(),
                        row["SetupPathUser"].ToString(),
                        row["VirusVendorID"].ToString(),
                        row["VirusStatus"].ToString(),
                        row["VirusInfo"].ToString(),
                        row["WelcomePageUrl"].ToString(),
                        row["WelcomePageParameters"].ToString(),
                        Convert.ToBoolean(row["IsCurrentVersion"].ToString()),
                        Convert.ToInt16(row["Level"].ToString()),
                        row["CheckinComment"].ToString(),
                        row["UIVersionString"].ToString(),
                        new Guid(row["ParentId"].ToString()),
                        new Guid(row["ScopeId"].ToString()),
                        bHasUniquePerm,
                         row["Extension"].ToString(),
                        row["ExtensionForFile"].ToString(),
                        0);

                    // Every item shares this folder's list and variable-field references.
                    item.m_ParentList = m_ParentList;
                    item.m_sVariableFields = m_sVariableFields;

                    if (m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                    {
                        item.m_sDisplayName = m_sLeafName;
                    }
                                                            
                    // Per-row size choice: the item's size when it is non-zero, otherwise tp_Size.
                    // An empty size string never reaches Convert.ToInt32 because the length test
                    // comes first.
                    string nToBeUsedSize = "";
                    if (item.m_s_nSize.Length == 0 || Convert.ToInt32(item.m_s_nSize) == 0)
                    {
                        nToBeUsedSize = row["tp_Size"].ToString();
                    }
                    else
                    {
                        nToBeUsedSize = item.m_s_nSize;
                    }
                                        
                    // The directory and leaf passed here come from the item's own columns, not
                    // from this folder.
                    item.SetAllUserData(
                        Convert.ToInt32(row["tp_RowOrdinal"]),
                        row["tp_Author"].ToString(),
                        row["tp_Editor"].ToString(),
                        row["tp_Modified"].ToString(),
                        row["tp_Created"].ToString(),
                        row["tp_Ordering"].ToString(),
                        Convert.ToBoolean(row["tp_HasAttachment"]),
                        Convert.ToInt32(row["tp_ModerationStatus"]),
                        Convert.ToBoolean(row["tp_IsCurrent"]),
                        row["tp_ItemOrder"].ToString(),
                        row["tp_InstanceID"].ToString(),
                        new Guid(row["tp_GUID"].ToString()),
                        row["tp_CopySource"].ToString(),
                        row["tp_HasCopyDestinations"].ToString(),
                        nToBeUsedSize,
                        row["tp_WorkFlowVersion"].ToString(),
                        row["tp_WorkFlowInstanceID"].ToString(),
                        item.m_sDirName,
                        item.m_sLeafName,
                        row["tp_ContentType"].ToString(),
                        Convert.ToInt16(row["tp_Level"].ToString()),
                        Convert.ToBoolean(row["tp_IsCurrentVersion"]),
                        Convert.ToInt32(row["tp_UIVersion"]),
                        Convert.ToInt32(row["tp_CalculatedVersion"]),
                        row["tp_UIVersionString"].ToString(),
                        row["tp_DraftOwnerId"].ToString(),
                        row["tp_CheckoutUserId"].ToString());
                 
                    // Assingn all Fields, later read from DataSet and populate
                    item.m_Fields = m_Fields;

                    // Set Field values
                    item.SetFieldValue(row);

                    // Items are added in the order the query returned the rows.
                    listCvSPListItem.Add(item);
                }
                
                return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }

        // Get the Folder as an listitem.
        // The folder may have field scustom fields that are
        // to be brought in. 
        public CvSPListItem GetFolderAsListItem()
        {
            // Builds this folder's own item record in two steps: the folder row, then its
            // user-data row. The first successful result is kept for later calls.
            m_sError = "";

            // Once cached, the same object is returned with no further query, so later changes in
            // the database are not seen through this folder.
            if (m_FolderAsListItem != null)
            {
                // Already once it has been obtained.
                return m_FolderAsListItem;
            }

            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";
                string sDeclarationList = "";

                // The builder takes no inputs; site, list and this folder's GUID select the row.
                CDirectAccessQuery.GetFolderAsListItem(out sSQLStatement, out sDeclarationList);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[" + m_sContentDB + @"].dbo.sp_executesql";

                SqlParameter param1 = new SqlParameter("@statement", SqlDbType.NVarChar);
                param1.Value = sSQLStatement;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@Declarations", SqlDbType.NVarChar);
                param2.Value = sDeclarationList;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@i_SiteGuid", SqlDbType.UniqueIdentifier);
                param3.Value = m_gSiteGuid;
                cmd.Parameters.Add(param3);

                SqlParameter param4 = new SqlParameter("@i_ListGuid", SqlDbType.UniqueIdentifier);
                param4.Value = new Guid(m_s_gListGuid);
                cmd.Parameters.Add(param4);

                SqlParameter param5 = new SqlParameter("@i_FolderGuid", SqlDbType.UniqueIdentifier);
                param5.Value = m_gFolderGuid;
                cmd.Parameters.Add(param5);

                var instance = CSingletonSPSQLConnection.GetInstance();
                if (!instance.runCommand(cmd, ref dSet))
                {
                    m_sError = instance.getErrorString();
                    return null;
                }

                // Exactly one folder row is required; otherwise the call returns null and the
                // cache is never set.
                if (dSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sSQLStatement + "].";
                    return null;
                }

                // The cache field is assigned before the user-data query. If that query fails,
                // the cache is cleared and this call returns null.
                m_FolderAsListItem = new CvSPListItem(
                    m_gSiteGuid,
                    m_gWebGuid,
                    new Guid(m_s_gListGuid),
                    m_sContentDB,
                    new Guid(dSet.Tables[0].Rows[0]["Id"].ToString()),
                    dSet.Tables[0].Rows[0]["DirName"].ToString(),
                    dSet.Tables[0].Rows[0]["LeafName"].ToString(),
                    dSet.Tables[0].Rows[0]["DoclibRowId"].ToString(),
                    dSet.Tables[0].Rows[0]["Size"].ToString(),
                    Convert.ToInt32(dSet.Tables[0].Rows[0]["UIVersion"]),
                    dSet.Tables[0].Rows[0]["DocFlags"].ToString(),
                    Convert.ToDateTime(dSet.Tables[0].Rows[0]["TimeLastModified"].ToString()),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["SetupPathVersion"].ToString()),
                    dSet.Tables[0].Rows[0]["SetupPath"].ToString(),
                    dSet.Tables[0].Rows[0]["SetupPathUser"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusVendorID"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusStatus"].ToString(),
                    dSet.Tables[0].Rows[0]["VirusInfo"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageUrl"].ToString(),
                    dSet.Tables[0].Rows[0]["WelcomePageParameters"].ToString(),
                    Convert.ToBoolean(dSet.Tables[0].Rows[0]["IsCurrentVersion"]),
                    Convert.ToInt16(dSet.Tables[0].Rows[0]["Level"].ToString()),
                    dSet.Tables[0].Rows[0]["CheckinComment"].ToString(),
                    dSet.Tables[0].Rows[0]["UIVersionString"].ToString(),
                    new Guid(dSet.Tables[0].Rows[0]["ParentId"].ToString()),
                    new Guid(dSet.Tables[0].Rows[0]["ScopeId"].ToString()),
                    m_bHasUniquePermission,
                    dSet.Tables[0].Rows[0]["Extension"].ToString(),
                    dSet.Tables[0].Rows[0]["ExtensionForFile"].ToString(),
                    1); // IsFolderObject

                // The folder item's display name is always the folder's leaf name.
                m_FolderAsListItem.m_sDisplayName = m_sLeafName;

                // The user-data step runs only when the folder row carries a DoclibRowId. Without
                // one, the item is returned with no user data and no field values set.
                if (m_FolderAsListItem.m_s_nDoclibRowId.Length != 0)
                {
                    // Inline query for the current, undeleted user-data row with this list and the
                    // folder's row id. Convert.ToInt32 makes a non-numeric row id throw, and the
                    // catch block then clears the cache.
                    sSQLStatement = "select * from [" + m_sContentDB + "].dbo.AllUserData where tp_ListId = '" + new Guid(m_s_gListGuid).ToString() + "' and tp_ID = " + Convert.ToInt32(m_FolderAsListItem.m_s_nDoclibRowId).ToString() + " and tp_IsCurrent = 1 and tp_DeleteTransactionId = 0";
                    dSet = null;
                    // A plain text query this time, not sp_executesql; its result set replaces
                    // dSet.
                    if (!instance.runQueryWithResults(sSQLStatement, out dSet))
                    {
                        m_sError = instance.getErrorString();
                        m_FolderAsListItem = null;
                        return null;
                    }

                    // Anything other than exactly one user-data row fails the call and clears the
                    // cache.
                    if (dSet.Tables[0].Rows.Count != 1)
                    {
                        m_sError = "Invalid no of rows returned by query [" + sSQLStatement + "].";
                        m_FolderAsListItem = null;
                        return null;
                    }
                    
                    // Unlike the item methods, the directory and leaf passed here come from the
                    // user-data row's tp_DirName and tp_LeafName columns.
                    m_FolderAsListItem.SetAllUserData(
                        Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_RowOrdinal"]),
                        dSet.Tables[0].Rows[0]["tp_Author"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_Editor"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_Modified"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_Created"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_Ordering"].ToString(),
                        Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_HasAttachment"]),
                        Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_ModerationStatus"]),
                        Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrent"]),
                        dSet.Tables[0].Rows[0]["tp_ItemOrder"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_InstanceID"].ToString(),
                        new Guid(dSet.Tables[0].Rows[0]["tp_GUID"].ToString()),
                        dSet.Tables[0].Rows[0]["tp_CopySource"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_HasCopyDestinations"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_Size"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_WorkFlowVersion"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_WorkFlowInstanceID"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_DirName"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_LeafName"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_ContentType"].ToString(),
                        Convert.ToInt16(dSet.Tables[0].Rows[0]["tp_Level"].ToString()),
                        Convert.ToBoolean(dSet.Tables[0].Rows[0]["tp_IsCurrentVersion"]),
                        Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_UIVersion"]),
                        Convert.ToInt32(dSet.Tables[0].Rows[0]["tp_CalculatedVersion"]),
                        dSet.Tables[0].Rows[0]["tp_UIVersionString"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_DraftOwnerId"].ToString(),
                        dSet.Tables[0].Rows[0]["tp_CheckoutUserId"].ToString());

                    // Assingn all Fields, later read from DataSet and populate
                    m_FolderAsListItem.m_Fields = m_Fields;

                    // Set Field values
                    m_FolderAsListItem.SetFieldValue(dSet.Tables[0].Rows[0]);
                }

                // The parent list is set on both paths; m_sVariableFields is never copied onto the
                // folder item.
                m_FolderAsListItem.m_ParentList = m_ParentList;

                return m_FolderAsListItem;
            }
            catch (Exception e)
            {
                // Any exception also clears the cache, so the next call starts again from the
                // first query.
                m_sError = e.Message;
                m_FolderAsListItem = null;
                return null;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
        }


        // Get a listing of the users with the roles
        public bool GetUsersWithRoles(out List < CvSPUser > listCvSPUser)
        {
            // Lists the users that hold role assignments at this folder's scope, each user with
            // their own roles. Two statements run in one batch, and the results are joined in
            // memory.
            m_sError = "";
            listCvSPUser = null;
            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";

                // Get the users with their roles
                sSQLStatement = "";
                // First result set: users of this site whose id appears as a principal in a role
                // assignment at m_gScopeId. Column positions tp_ID 0, tp_DomainGroup 1, tp_GUID 2,
                // tp_SiteAdmin 3, tp_IsActive 4, tp_Login 5, tp_Title 6, tp_Email 7 and tp_Notes 8
                // are the indexes the loop below reads.
                sSQLStatement = sSQLStatement + "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                // Second result set, separated by a newline in the same batch: one row per role
                // assignment at this scope, limited to principals found in UserInfo. Positions are
                // RoleId 0, PrincipalId 1, Title 2, Description 3, PermMask 4, PermMaskDeny 5,
                // Hidden 6, Type 7, WebGroupId 8 and RoleOrder 9.
                sSQLStatement = sSQLStatement + "\n" +
                                 "select Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select tp_ID from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";


                var instance = CSingletonSPSQLConnection.GetInstance();
                // The two statements come back as Tables[0] (users) and Tables[1] (roles) of one
                // DataSet.
                if (!instance.runQueryWithResults(sSQLStatement, out dSet))
                {
                    m_sError = instance.getErrorString();
                    return false;
                }
            
                // Any table count other than two fails the call, and the message includes both the
                // count and the SQL text.
                int nCountRoles = dSet.Tables.Count;
                if (nCountRoles != 2)
                {
                    m_sError = "Invalid no of tables [" + dSet.Tables.Count + "] received from query [" + sSQLStatement + "].";
                    return false;
                }
             
                // With no users the call succeeds and leaves the out list null.
                int nCountUsers = dSet.Tables[0].Rows.Count;
                if (nCountUsers == 0)
                {
                    // No data returned.
                    return true;
                }
            
                // With users but no role rows the call also succeeds with a null list, so users
                // are returned only when at least one role row exists.
                int nCountRole = dSet.Tables[1].Rows.Count;
                if (nCountRole == 0)
                {
                    // No data returned.
                    return true;
                }
                                
                CvSPUser user = null;
                List<CvSPRole> listRole = null;
                CvSPRole role = null;

                listCvSPUser = new List<CvSPUser>();

                // Nested scan over users and role rows. Example: if user 7 has two role rows with
                // PrincipalId 7, that user gets two roles.
                for (int i = 0; i < nCountUsers; ++i)
                {
                    // A fresh role list for each user, so no two users share a list.
                    listRole = new List<CvSPRole>();

                    for (int j = 0; j < nCountRole; ++j)
                    {
                        // Matches the role's PrincipalId (position 1) against the user's tp_ID
                        // (position 0). The (int) casts unbox directly, so columns of any other
                        // type throw and the call fails.
                        if ((int)dSet.Tables[0].Rows[i][0] == (int)dSet.Tables[1].Rows[j][1])
                        {
                            // PermMask and PermMaskDeny are passed as text, Hidden is parsed from
                            // its string form, and Type is converted to Int16; the last argument
                            // is null.
                            role = new CvSPRole(
                                (int)dSet.Tables[1].Rows[j][0],
                                dSet.Tables[1].Rows[j][2].ToString(),
                                dSet.Tables[1].Rows[j][3].ToString(),
                                dSet.Tables[1].Rows[j][4].ToString(),
                                dSet.Tables[1].Rows[j][5].ToString(),
                                Convert.ToBoolean(dSet.Tables[1].Rows[j][6].ToString()),
                                Convert.ToInt16(dSet.Tables[1].Rows[j][7].ToString()),
                                (int)dSet.Tables[1].Rows[j][8],
                                (int)dSet.Tables[1].Rows[j][9],
                                null);
                        
                            listRole.Add(role);
                        }
                    }

                    // Constructor arguments are read by column position from the user select
                    // above; the parent is this folder.
                    user = new CvSPUser(
                        (int)dSet.Tables[0].Rows[i][0],
                        Convert.ToBoolean(dSet.Tables[0].Rows[i][1].ToString()),
                        new Guid(dSet.Tables[0].Rows[i][2].ToString()),
                        Convert.ToBoolean(dSet.Tables[0].Rows[i][3].ToString()),
                        Convert.ToBoolean(dSet.Tables[0].Rows[i][4].ToString()),
                        dSet.Tables[0].Rows[i][5].ToString(),
                        dSet.Tables[0].Rows[i][6].ToString(),
                        dSet.Tables[0].Rows[i][7].ToString(),
                        dSet.Tables[0].Rows[i][8].ToString(),
                        m_gFolderGuid,
                        listRole);

                    // Users keep the order of the first result set.
                    listCvSPUser.Add(user);
                }

               return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
                        
        }

        // Get a listing of the groups with the roles and user
        public bool GetGroupsWithRolesAndUser(out List < CvSPGroup > listCvSPGroup)
        {
            // The error is cleared on entry, and the out list stays null unless there are groups
            // and role rows.
            m_sError = "";
            // The DataSet is declared outside the try block so the finally block can dispose it.
            listCvSPGroup = null;
            DataSet dSet = null;

            try
            {
                string sSQLStatement = "";

                sSQLStatement = "";
                // First result set: groups of this site that hold role assignments at m_gScopeId,
                // with ID 0, Title 1, Description 2, Owner 3, OwnerIsUser 4 and Flags 5 by
                // position.
                sSQLStatement = sSQLStatement + "select ID, Title, Description, Owner, OwnerIsUser, Flags from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                // Second result set: role rows for those groups, with the same ten-column layout
                // as in GetUsersWithRoles, PrincipalId at position 1.
                sSQLStatement = sSQLStatement + "\n" +
                                 "select Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from [" + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString() + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select ID from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";

                // Third result set: one row per membership of those groups, GroupId at position 0
                // followed by the user columns at positions 1 to 9, one place later than in the
                // user listing. Rows are ordered by GroupId, but the loop below scans all of them
                // anyway.
                sSQLStatement = sSQLStatement + "\n" +
                                 "select GroupIdMemberIdMapTable.GroupId, tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from [" + m_sContentDB + "].dbo.UserInfo, (select GroupId, MemberId, SiteId from [" + m_sContentDB + "].dbo.GroupMembership where SiteId = '" + m_gSiteGuid.ToString() + "' and GroupId in (select ID from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from [" + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "')) ) GroupIdMemberIdMapTable where GroupIdMemberIdMapTable.MemberId = UserInfo.tp_ID and GroupIdMemberIdMapTable.SiteId = UserInfo.tp_SiteId and UserInfo.tp_SiteId = '" + m_gSiteGuid.ToString() + "' order by GroupIdMemberIdMapTable.GroupId ASC ";
                
                var instance = CSingletonSPSQLConnection.GetInstance();
                // The three statements come back as three tables of one DataSet.
                if (!instance.runQueryWithResults(sSQLStatement, out dSet))
                {
                    m_sError = instance.getErrorString();
                    return false;
                }
            
                // Any table count other than three fails the call, and the message includes the
                // count and the SQL text.
                int nCountGroups = dSet.Tables.Count;
                if (nCountGroups != 3)
                {
                    m_sError = "Invalid no of tables [" + dSet.Tables.Count + "] received from query [" + sSQLStatement + "].";
                    return false;
                }
             
                // No groups means success with a null out list.
                int nCountGroup = dSet.Tables[0].Rows.Count;
                if (nCountGroup == 0)
                {
                    // No data returned.
                    return true;
                }

                // Groups with no role rows also mean success with a null out list.
                int nCountGroupRoles = dSet.Tables[1].Rows.Count;
                if (nCountGroupRoles == 0)
                {
                    // No data returned.
                    return true;
                }
            
                // Groups without members are kept, with an empty user list.
                int nCountGroupUsers = dSet.Tables[2].Rows.Count;
                                
                CvSPGroup group = null;
                CvSPRole role = null;
                CvSPUser user = null;
                
                List<CvSPRole> listRole = null;
                List<CvSPUser> listUser = null;

                // Allocated only once groups and roles are both known to exist.
                listCvSPGroup = new List<CvSPGroup>();

                // Each group collects its roles by PrincipalId and its members by GroupId, each
                // time with a full scan of the other table.
                for (int i = 0; i < nCountGroup; ++i)
                {
                    // A fresh role list for each group, so no two groups share one.
                    listRole = new List<CvSPRole>();
                    for (int j = 0; j < nCountGroupRoles; ++j)
                    {
                        if ((int)dSet.Tables[0].Rows[i][0] == (int)dSet.Tables[1].Rows[j][1])
                        {
                            role = new CvSPRole(
                                (int)dSet.Tables[1].Rows[j][0],
                                dSet.Tables[1].Rows[j][2].ToString(),
                                dSet.Tables[1].Rows[j][3].ToString(),
                                dSet.Tables[1].Rows[j][4].ToString(),
                                dSet.Tables[1].Rows[j][5].ToString(),
                                Convert.ToBoolean(dSet.Tables[1].Rows[j][6].ToString()),
                                Convert.ToInt16(dSet.Tables[1].Rows[j][7].ToString()),
                                (int)dSet.Tables[1].Rows[j][8],
                                (int)dSet.Tables[1].Rows[j][9],
                                null);
                        
                            listRole.Add(role);
                        }
                    }

                    // Example: two membership rows with GroupId 12, for users 3 and 5, give group
                    // 12 a two-user list.
                    listUser = new List<CvSPUser>();
                    for (int j = 0; j < nCountGroupUsers; ++j)
                    {
                        // Compares the membership GroupId (position 0) with the group ID; both are
                        // unboxed as int.
                        if ((int)dSet.Tables[2].Rows[j][0] == (int)dSet.Tables[0].Rows[i][0])
                        {
                            // Here the flag columns are unboxed with (bool) rather than parsed
                            // from text as in GetUsersWithRoles, so a DBNull in them throws. Each
                            // member gets a null role list and this folder's GUID.
                            user = new CvSPUser(
                                (int)dSet.Tables[2].Rows[j][1],
                                (bool)dSet.Tables[2].Rows[j][2],
                                new Guid(dSet.Tables[2].Rows[j][3].ToString()),
                                (bool)dSet.Tables[2].Rows[j][4],
                                (bool)dSet.Tables[2].Rows[j][5],
                                dSet.Tables[2].Rows[j][6].ToString(),
                                dSet.Tables[2].Rows[j][7].ToString(),
                                dSet.Tables[2].Rows[j][8].ToString(),
                                dSet.Tables[2].Rows[j][9].ToString(), 
                                m_gFolderGuid,
                                null);                        
                            listUser.Add(user);
                        }
                    }                    

                    // Owner and Flags are unboxed as int, while OwnerIsUser is parsed from its
                    // string form.
                    group = new CvSPGroup(
                        (int)dSet.Tables[0].Rows[i][0],
                        dSet.Tables[0].Rows[i][1].ToString(),
                        dSet.Tables[0].Rows[i][2].ToString(),
                        (int)dSet.Tables[0].Rows[i][3],
                        Convert.ToBoolean(dSet.Tables[0].Rows[i][4].ToString()),
                        (int)dSet.Tables[0].Rows[i][5],
                        listRole, listUser);

                    // Groups keep the order of the first result set.
                    listCvSPGroup.Add(group);
                }

               return true;
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (dSet != null)
                {
                    dSet.Dispose();
                }
            }
                        
        }

        // Get the LastModifiedTime of the Folder
        public DateTime GetLastModifiedTime() 
        { 
            // Returns the value set at construction, or DateTime.MinValue for a folder built with
            // the default constructor.
            return m_dtTimeLastModified;
        }

    }

    
}
