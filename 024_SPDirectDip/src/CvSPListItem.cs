/*
 * Models one list item, or one older version of it, read straight from the content database named
 * in m_sContentDB, and loads what hangs off it: its file, versions, attachments, author, editor,
 * role-holding users and groups, alerts and metadata. The long constructor sets storage-level
 * values, SetAllUserData adds the row's user data, and SetFields then SetFieldValue attach and
 * fill private field copies. GetFile, GetVersions, GetAuthor and GetEditor cache their first
 * successful result. Every query runs through the shared CSingletonSPSQLConnection instance, and
 * the querying methods catch exceptions and signal failure with null, false or a count, mostly
 * with m_sError set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Specialized;

using SPSQLConnection;

namespace SPDirectDip
{
    /// <summary>
    /// Class containing all properties of list item.
    /// Latest version, as well as older versions are share same structure.
    ///  Version beside 0 (latest) has following properties stored in DocStreams, 
    /// all other properties comes from UserData.
    /// maintains link to
    /// Files
    /// CvSPUser
    /// CvSPField
    /// </summary>
    public class CvSPListItem
    {
        /// <summary>
        /// Builds an item with every identifier set to Guid.Empty and most strings empty. Fields
        /// not listed here keep their defaults: m_s_nSize, m_s_nDocFlags, m_sExtension,
        /// m_sExtensionForFile and all user-data strings stay null, m_dtTimeLastModified stays
        /// DateTime.MinValue, and m_nFileSystemObjectType keeps -1 from its initializer. With
        /// m_s_nAuthor null, GetAuthor on such an item reports "No user found." without running a
        /// query.
        /// </summary>
        public CvSPListItem() 
        {
            m_gSiteGuid = Guid.Empty;
            m_gWebGuid = Guid.Empty;
            m_gListGuid = Guid.Empty;
            m_sContentDB = "";
            m_gItemGuid = Guid.Empty;
            m_sDirName = "";
            m_sLeafName = "";
            m_s_nDoclibRowId = "";
            m_nUIVersion = 0; // receive from DocStreams table
            m_iSetupPathVersion = 0;  // receive from DocStreams table
            m_sSetupPath = "";  // receive from DocStreams table
            m_sSetupPathUser = ""; // receive from DocStreams table 
            m_s_nVirusVendorID = "";  // receive from DocStreams table
            m_s_nVirusStatus = ""; // receive from DocStreams table
            m_sVirusInfo = ""; // receive from doc stream table only 
            m_sWelcomePageUrl = ""; // receive from DocStreams table
            m_sWelcomePageParameters = ""; // receive from DocStreams table
            m_bIsCurrentVersion = false; // receive from DocStreams table
            m_iLevel = 0;// receive from DocStreams table
            m_sCheckinComment = ""; // receive from DocStreams table
            m_sUIVersionString = ""; // receive from DocStreams table
            m_gParentId = Guid.Empty;
            m_gScopeId = Guid.Empty;
            m_bHasUniquePermission = false;
        }

        /// <summary>
        /// Sets the storage-level state of an item: identity GUIDs, content database name, dir and
        /// leaf name, row id, size, version numbers, setup path, virus fields, level, check-in
        /// comment, parent and scope ids, and extension data. None of the user-data fields (author,
        /// editor, moderation status, content type and so on) are touched; they stay null or
        /// default until SetAllUserData runs. The version getters use this constructor to clone the
        /// current item before overwriting its per-version values.
        /// </summary>
        public CvSPListItem(Guid gSiteId, Guid gWebId, Guid gListGuid, string sContentDB,
                            Guid gItemGuid, string sDirName, string sLeafName, string s_nDoclibRowId,
                            string s_nSize, int nUIVersion, string s_nDocFlags, DateTime dtTimeLastModified,
                            short iSetupPathVersion, string sSetupPath, string sSetupPathUser, string s_nVirusVendorID,
                            string s_nVirusStatus, string sVirusInfo, string sWelcomePageUrl, string sWelcomePageParameters,
                            bool bIsCurrentVersion ,
                            short iLevel, string sCheckinComment, string sUIVersionString, 
                            Guid gParentId, Guid gScopeId, bool bHasUniquePermission, 
                            string sExtension, string sExtensionForFile, int nFileSystemObjectType)
        {
            m_gSiteGuid = gSiteId;
            m_gWebGuid = gWebId;
            m_gListGuid = gListGuid;
            m_sContentDB = sContentDB;
            m_gItemGuid = gItemGuid;
            m_sDirName = sDirName;
            m_sLeafName = sLeafName;
            m_s_nDoclibRowId = s_nDoclibRowId;
            m_s_nSize = s_nSize;
            m_nUIVersion = nUIVersion; // receive from DocStreams table
            m_s_nDocFlags = s_nDocFlags; // receive from DocStreams table
            m_dtTimeLastModified = dtTimeLastModified;
            m_iSetupPathVersion = iSetupPathVersion;  // receive from DocStreams table
            m_sSetupPath = sSetupPath;  // receive from DocStreams table
            m_sSetupPathUser = sSetupPathUser; // receive from DocStreams table 
            m_s_nVirusVendorID = s_nVirusVendorID;  // receive from DocStreams table
            m_s_nVirusStatus = s_nVirusStatus; // receive from DocStreams table
            m_sVirusInfo = sVirusInfo; // receive from doc stream table only 
            m_sWelcomePageUrl = sWelcomePageUrl; // receive from DocStreams table
            m_sWelcomePageParameters = sWelcomePageParameters; // receive from DocStreams table
            m_bIsCurrentVersion = bIsCurrentVersion; // receive from DocStreams table
            m_iLevel = iLevel;// receive from DocStreams table
            m_sCheckinComment = sCheckinComment; // receive from DocStreams table
            m_sUIVersionString = sUIVersionString; // receive from DocStreams table
            m_gParentId = gParentId;
            m_gScopeId = gScopeId;
            m_bHasUniquePermission = bHasUniquePermission;
            m_sExtension = sExtension;
            m_sExtensionForFile = sExtensionForFile;
            m_nFileSystemObjectType = nFileSystemObjectType;
        }
        /// <summary>
        /// takes set of data members deriving from Alldocs while querying all list item or 
        /// query an individual file with file ref id
        /// </summary>
        /// <param name="RowOrdinal"></param>
        /// <param name="s_nAuthor"></param>
        /// <param name="s_nEditor"></param>
        /// <param name="s_dtModified"></param>
        /// <param name="s_dtCreated"></param>
        /// <param name="sOrdering"></param>
        /// <param name="bHasAttachment"></param>
        /// <param name="nModerationStatus"></param>
        /// <param name="s_fItemOrder"></param>
        /// <param name="s_nInstanceID"></param>
        /// <param name="gGUID"></param>
        /// <param name="sCopySource"></param>
        /// <param name="s_bHasCopyDestinations" ></param>
        /// <param name="s_nSize"></param>
        /// <param name="s_nWorkflowVersion"></param>
        /// <param name="s_gWorkflowInstanceID"></param>
        /// <returns></returns>
        public void SetAllUserData(int RowOrdinal, string s_nAuthor, string s_nEditor, string s_dtModified, 
                                          string s_dtCreated, string sOrdering, bool bHasAttachment, 
                                          int nModerationStatus, bool bIsCurrent, string s_fItemOrder, 
                                          string s_nInstanceID, Guid gGUID, string sCopySource, 
                                          string s_bHasCopyDestinations, string s_nSize, string s_nWorkflowVersion, 
                                          string s_gWorkflowInstanceID , string sDirName, string sLeafName,
                                          string sContentType, short iLevel , bool bIsCurrentVersion,
                                          int nUIVersion , int nCalculatedVersion , string sUIVersionString, 
                                          string s_nDraftOwnerId , string s_nCheckoutUserId )
        {
            // Stores one user-data row. It runs after construction and overwrites several values
            // the constructor already set (size, dir and leaf name, level, IsCurrentVersion, UI
            // version and its string), so the row's values win. The callers in this class pass the
            // clone's own dir and leaf name back in, leaving those two unchanged.
            m_RowOrdinal = RowOrdinal;
            m_s_nAuthor = s_nAuthor;
            m_s_nEditor = s_nEditor;
            // The modification time is replaced only when a non-empty string arrives, so an empty
            // tp_Modified keeps the time given to the constructor. Convert.ToDateTime parses with
            // the current culture, the same culture the callers' ToString calls used to produce
            // the text; a malformed string throws FormatException out of this method, which has no
            // catch of its own.
            if ( s_dtModified.Length > 0 )
            {
                m_dtTimeLastModified = System.Convert.ToDateTime(s_dtModified);
            }
            m_s_dtCreated = s_dtCreated;
            m_sOrdering = sOrdering;
            m_bHasAttachment = bHasAttachment;
            m_nModerationStatus = nModerationStatus;
            m_bIsCurrent = bIsCurrent;
            m_s_fItemOrder = s_fItemOrder;
            m_s_nInstanceID = s_nInstanceID;
            m_gGUID = gGUID;
            m_sCopySource = sCopySource;
            m_s_bHasCopyDestinations = s_bHasCopyDestinations;
            m_s_nSize = s_nSize;
            m_s_nWorkflowVersion = s_nWorkflowVersion;
            m_s_gWorkflowInstanceID = s_gWorkflowInstanceID;
            m_sDirName = sDirName;
            m_sLeafName = sLeafName;
            m_sContentType = sContentType;
            m_iLevel = iLevel;
            m_bIsCurrentVersion = bIsCurrentVersion;
            m_nUIVersion = nUIVersion;
            m_nCalculatedVersion = nCalculatedVersion;
            m_sUIVersionString = sUIVersionString;
            m_s_nDraftOwnerId = s_nDraftOwnerId;
            m_s_nCheckoutUserId = s_nCheckoutUserId;
        }
        /// <summary>
        /// This function finds all users and roles related under the scope it belongs to
        /// </summary>
        /// <param name="listCvSPUser"></param>
        /// <returns></returns>
 
        public bool GetUsersWithRoles(out List<CvSPUser> listCvSPUser)
        {
            // Fills listCvSPUser with the users holding a role assignment in this item's scope
            // within the site, each carrying the roles assigned to it in that scope. Returns false
            // with m_sError set when the query fails, yields other than two tables, or a row
            // conversion throws. Returns true with a null list when there are no such users or no
            // such roles, so callers must check the list as well as the result.
            DataSet dataSet = null;

            listCvSPUser = null;

            try
            {
                string sQuery = "";
                
                // The first result set selects UserInfo rows of this site whose tp_ID appears as a
                // PrincipalId in RoleAssignment for the site and scope. Column order matters: the
                // loop below reads these columns by position, 0 as the id, 1 the domain group
                // flag, 2 the GUID, and so on up to 8 for the notes.
                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from ["
                                    + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from ["
                                    + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                // The second result set joins Roles to RoleAssignment on RoleId for the same site
                // and scope, keeping only principals that are users in the first set, so every
                // role row can be matched to a user by PrincipalId in column 1. Both SELECT
                // statements go out as one batch and come back as two tables of one DataSet.
                sQuery +=
                "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from ["
                                + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString()
                                + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString()
                                + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select tp_ID from ["
                                + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from ["
                                + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                // runQueryWithResults returns the whole batch in one DataSet; on failure the
                // connection object's error string is copied into m_sError before returning false.
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return false;
                }

                // Exactly two tables are required because the loops index Tables[0] for users and
                // Tables[1] for roles; any other count is treated as failure, and the message
                // includes the full query text.
                if (dataSet.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + dataSet.Tables.Count + "] received from query [" + sQuery + "].";
                    return false;
                }

                int nUserCount = dataSet.Tables[0].Rows.Count;
                // No users means there is nothing to attach roles to, so success is reported with
                // listCvSPUser still null.
                if (nUserCount == 0)
                {
                    return true;
                }
                int nRoleCount = dataSet.Tables[1].Rows.Count;
                // Unlike the parameterless overload, this one also stops when no roles come back,
                // returning true with a null list rather than users with empty role lists.
                if (nRoleCount == 0)
                {
                    return true;
                }

                CvSPUser cvSPUser = null;
                List<CvSPRole> listCvSPRole = null;
                CvSPRole cvSPRole = null;

                listCvSPUser = new List<CvSPUser>();
                int i, j;
                // A nested scan pairs each user row with every role row whose PrincipalId (column
                // 1) equals the user's tp_ID (column 0); 3 users and 4 role rows make 12
                // comparisons. A user assigned two roles in the scope receives two CvSPRole
                // objects, and each user gets a fresh role list.
                for (i = 0; i < nUserCount; i++)
                {
                    listCvSPRole = new List<CvSPRole>();
                    for (j = 0; j < nRoleCount; j++)
                    {
                        if ((int)dataSet.Tables[0].Rows[i][0] == (int)dataSet.Tables[1].Rows[j][1])
                        {
                            // Role columns are read by position: 0 RoleId, 2 Title, 3 Description,
                            // 4 PermMask and 5 PermMaskDeny as text, 6 Hidden through
                            // Convert.ToBoolean of its text ("True" or "False"), 7 Type as Int16,
                            // and 8 WebGroupId and 9 RoleOrder unboxed as int. The (int) casts
                            // throw InvalidCastException when a column arrives as DBNull or
                            // another type, which the catch turns into a false result.
                            cvSPRole = new CvSPRole((int)dataSet.Tables[1].Rows[j][0], dataSet.Tables[1].Rows[j][2].ToString(), dataSet.Tables[1].Rows[j][3].ToString(), 
                                                    dataSet.Tables[1].Rows[j][4].ToString(), dataSet.Tables[1].Rows[j][5].ToString(),
                                                    System.Convert.ToBoolean(dataSet.Tables[1].Rows[j][6].ToString()), System.Convert.ToInt16(dataSet.Tables[1].Rows[j][7].ToString()), 
                                                    (int)dataSet.Tables[1].Rows[j][8], (int)dataSet.Tables[1].Rows[j][9], 
                                                    null);
                            
                            listCvSPRole.Add(cvSPRole);
                        }
                    }

                    // Each user is tied to this item's m_gItemGuid and takes the role list built
                    // for it just above; boolean columns 1, 3 and 4 go through Convert.ToBoolean
                    // of their text, and column 2 is parsed into a Guid.
                    cvSPUser = new CvSPUser((int)dataSet.Tables[0].Rows[i][0], System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][1].ToString()), new Guid(dataSet.Tables[0].Rows[i][2].ToString()), 
                                            System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][3].ToString()), System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][4].ToString()), 
                                            dataSet.Tables[0].Rows[i][5].ToString(), dataSet.Tables[0].Rows[i][6].ToString(), dataSet.Tables[0].Rows[i][7].ToString(), dataSet.Tables[0].Rows[i][8].ToString(),
                                            this.m_gItemGuid, listCvSPRole);
                    listCvSPUser.Add(cvSPUser);
                }
                return true;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                // The DataSet is disposed on every exit path, including the early returns, because
                // finally runs after each return statement.
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the groups holding a role assignment in this item's scope, each with its roles,
        /// or null. Null covers a failed query or wrong table count and an exception, both with
        /// m_sError set, and also the case of no groups at all, where m_sError is not written.
        /// Groups get a null member list here; GetGroupsWithRolesAndUser fills members as well.
        /// </summary>
        public List<CvSPGroup> GetGroupsWithRoles()
        {
            DataSet dataSet = null;

            try
            {
                string sQuery = "";

                // Group columns are read by position: 0 ID, 1 Title, 2 Description, 3 Owner as
                // int, 4 OwnerIsUser through Convert.ToBoolean, 5 Flags as int. The IN subquery
                // limits groups to principals with a RoleAssignment row for this site and scope.
                sQuery = "select ID, Title, Description, Owner, OwnerIsUser, Flags from ["
                                    + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from ["
                                    + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery +=
                "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from ["
                                + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString()
                                + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString()
                                + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select ID from ["
                                + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from ["
                                + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                if (dataSet.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + dataSet.Tables.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                int nGroupCount = dataSet.Tables[0].Rows.Count;
                if (nGroupCount == 0)
                {
                    return null;
                }
                // There is no early return on zero roles: the inner loop then runs zero times and
                // each group is returned with an empty role list.
                int nRoleCount = dataSet.Tables[1].Rows.Count;
                
                List<CvSPRole> listCvSPRole = null;
                List<CvSPGroup> listCvSPGroup = new List<CvSPGroup>();
                CvSPRole cvSPRole = null;
                CvSPGroup cvSPGroup = null;
                int i, j;
                for (i = 0; i < nGroupCount; i++)
                {
                    listCvSPRole = new List<CvSPRole>();
                    for (j = 0; j < nRoleCount; j++)
                    {
                        if ((int)dataSet.Tables[0].Rows[i][0] == (int)dataSet.Tables[1].Rows[j][1])
                        {
                            cvSPRole = new CvSPRole((int)dataSet.Tables[1].Rows[j][0], dataSet.Tables[1].Rows[j][2].ToString(), dataSet.Tables[1].Rows[j][3].ToString(),
                                                    dataSet.Tables[1].Rows[j][4].ToString(), dataSet.Tables[1].Rows[j][5].ToString(),
                                                    System.Convert.ToBoolean(dataSet.Tables[1].Rows[j][6].ToString()), System.Convert.ToInt16(dataSet.Tables[1].Rows[j][7].ToString()),
                                                    (int)dataSet.Tables[1].Rows[j][8], (int)dataSet.Tables[1].Rows[j][9],
                                                    null);

                            listCvSPRole.Add(cvSPRole);
                        }
                    }

                    // Roles are matched to a group the same way as to users, comparing the group
                    // ID in column 0 with PrincipalId in role column 1; the final null leaves the
                    // group's member list unset.
                    cvSPGroup = new CvSPGroup((int)dataSet.Tables[0].Rows[i][0], dataSet.Tables[0].Rows[i][1].ToString(), dataSet.Tables[0].Rows[i][2].ToString(),
                                              (int)dataSet.Tables[0].Rows[i][3], System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][4].ToString()), (int)dataSet.Tables[0].Rows[i][5],
                                              listCvSPRole,
                                              null);

                    listCvSPGroup.Add(cvSPGroup);
                }
                return listCvSPGroup;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs the same two queries and row mapping as the out-parameter overload but reports
        /// through its return value: null on failure (m_sError set) or when no users come back,
        /// otherwise the list of users.
        /// </summary>
        public List<CvSPUser> GetUsersWithRoles()
        {
            DataSet dataSet = null;

            try
            {
                string sQuery = "";

                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from ["
                                    + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from ["
                                    + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery +=
                "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from ["
                                + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString()
                                + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString()
                                + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select tp_ID from ["
                                + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (select distinct PrincipalId from ["
                                + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "' )) ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                if (dataSet.Tables.Count != 2)
                {
                    m_sError = "Invalid no of tables [" + dataSet.Tables.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                int nUserCount = dataSet.Tables[0].Rows.Count;
                if (nUserCount == 0)
                {
                    return null;
                }
                // Zero roles does not stop this overload: users are still returned, each with an
                // empty role list, where the out overload would return a null list.
                int nRoleCount = dataSet.Tables[1].Rows.Count;

                CvSPUser cvSPUser = null;
                List<CvSPUser> listCvSPUser = new List<CvSPUser>();
                CvSPRole cvSPRole = null;
                List<CvSPRole> listCvSPRole = null;

                int i, j;
                for (i = 0; i < nUserCount; i++)
                {
                    listCvSPRole = new List<CvSPRole>();

                    for (j = 0; j < nRoleCount; j++)
                    {
                        if ((int)dataSet.Tables[0].Rows[i][0] == (int)dataSet.Tables[1].Rows[j][1])
                        {
                            cvSPRole = new CvSPRole((int)dataSet.Tables[1].Rows[j][0], dataSet.Tables[1].Rows[j][2].ToString(), dataSet.Tables[1].Rows[j][3].ToString(),
                                                    dataSet.Tables[1].Rows[j][4].ToString(), dataSet.Tables[1].Rows[j][5].ToString(),
                                                    System.Convert.ToBoolean(dataSet.Tables[1].Rows[j][6].ToString()), System.Convert.ToInt16(dataSet.Tables[1].Rows[j][7].ToString()),
                                                    (int)dataSet.Tables[1].Rows[j][8], (int)dataSet.Tables[1].Rows[j][9],
                                                    null);

                            listCvSPRole.Add(cvSPRole);
                        }
                    }

                    cvSPUser = new CvSPUser((int)dataSet.Tables[0].Rows[i][0], System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][1].ToString()), new Guid(dataSet.Tables[0].Rows[i][2].ToString()),
                                            System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][3].ToString()), System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][4].ToString()),
                                            dataSet.Tables[0].Rows[i][5].ToString(), dataSet.Tables[0].Rows[i][6].ToString(), dataSet.Tables[0].Rows[i][7].ToString(), dataSet.Tables[0].Rows[i][8].ToString(),
                                            this.m_gItemGuid, listCvSPRole);
                    listCvSPUser.Add(cvSPUser);
                }
                return listCvSPUser;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }
        /// <summary>
        /// Three result sets are expected: the groups holding a role assignment in this scope,
        /// their roles, and their members. If there are no groups or no roles, the method returns
        /// true with a null list; groups without members come back with an empty user list.
        /// </summary>
        public bool GetGroupsWithRolesAndUser(out List<CvSPGroup> listCvSPGroup)
        {
            // Groups and their roles are built exactly as in GetGroupsWithRoles; what this method
            // adds is the third query and, for each group, a scan of the member rows. On failure
            // it returns false with m_sError set and listCvSPGroup null.
            DataSet dataSet = null;

            listCvSPGroup = null;

            try
            {
                string sQuery = "";

                sQuery = "select ID, Title, Description, Owner, OwnerIsUser, Flags from ["
                                    + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from ["
                                    + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "') ";

                sQuery +=
                "\nselect Roles.RoleId, PrincipalId, Title, Description, PermMask, PermMaskDeny, Hidden, Type, WebGroupId, RoleOrder from ["
                                + m_sContentDB + "].dbo.Roles, [" + m_sContentDB + "].dbo.RoleAssignment where Roles.SiteId = '" + m_gSiteGuid.ToString()
                                + "' and RoleAssignment.SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString()
                                + "' and Roles.RoleId = RoleAssignment.RoleId and PrincipalId in (select ID from ["
                                + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from ["
                                + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "')) ";

                // The third result set lists the members of the same scoped groups:
                // GroupMembership rows of this site joined to UserInfo on MemberId = tp_ID within
                // the site, with the group id prepended as column 0 so user columns shift to
                // positions 1 through 9. The ORDER BY sorts by group, though the loop below scans
                // all member rows for each group and does not depend on that order.
                sQuery +=
                "\nselect GroupIdMemberIdMapTable.GroupId, tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from ["
                                + m_sContentDB + "].dbo.UserInfo, (select GroupId, MemberId, SiteId from ["
                                + m_sContentDB + "].dbo.GroupMembership where SiteId = '" + m_gSiteGuid.ToString()
                                + "' and GroupId in (select ID from [" + m_sContentDB + "].dbo.Groups where SiteId = '" + m_gSiteGuid.ToString() + "' and ID in (select distinct PrincipalId from ["
                                + m_sContentDB + "].dbo.RoleAssignment where SiteId = '" + m_gSiteGuid.ToString() + "' and ScopeId = '" + m_gScopeId.ToString() + "')) ) "
                                + "GroupIdMemberIdMapTable where GroupIdMemberIdMapTable.MemberId = UserInfo.tp_ID and GroupIdMemberIdMapTable.SiteId = UserInfo.tp_SiteId and UserInfo.tp_SiteId = '" + m_gSiteGuid.ToString() + "' "
                                + "order by GroupIdMemberIdMapTable.GroupId ASC ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return false;
                }

                // Three tables are required, one per SELECT in the batch; an empty member table
                // only leaves every group with an empty user list.
                if (dataSet.Tables.Count != 3)
                {
                    m_sError = "Invalid no of tables [" + dataSet.Tables.Count + "] received from query [" + sQuery + "].";
                    return false;
                }

                int nGroupCount = dataSet.Tables[0].Rows.Count;
                if (nGroupCount == 0)
                {
                    return true;
                }
                int nRoleCount = dataSet.Tables[1].Rows.Count;
                // When groups exist but no role rows come back, the method still reports success
                // with a null list, and member rows are never read.
                if (nRoleCount == 0)
                {
                    return true;
                }
                int nUserCount = dataSet.Tables[2].Rows.Count;

                CvSPGroup cvSPGroup = null;
                CvSPRole cvSPRole = null;
                CvSPUser cvSPUser = null;
                List<CvSPRole> listCvSPRole = null;
                List<CvSPUser> listCvSPUser = null;

                listCvSPGroup = new List<CvSPGroup>();
                int i, j, k;
                for (i = 0; i < nGroupCount; i++)
                {
                    listCvSPRole = new List<CvSPRole>();
                    for (j = 0; j < nRoleCount; j++)
                    {
                        if ((int)dataSet.Tables[0].Rows[i][0] == (int)dataSet.Tables[1].Rows[j][1])
                        {
                            cvSPRole = new CvSPRole((int)dataSet.Tables[1].Rows[j][0], dataSet.Tables[1].Rows[j][2].ToString(), dataSet.Tables[1].Rows[j][3].ToString(),
                                                    dataSet.Tables[1].Rows[j][4].ToString(), dataSet.Tables[1].Rows[j][5].ToString(),
                                                    System.Convert.ToBoolean(dataSet.Tables[1].Rows[j][6].ToString()), System.Convert.ToInt16(dataSet.Tables[1].Rows[j][7].ToString()),
                                                    (int)dataSet.Tables[1].Rows[j][8], (int)dataSet.Tables[1].Rows[j][9],
                                                    null);

                            listCvSPRole.Add(cvSPRole);
                        }
                    }

                    listCvSPUser = new List<CvSPUser>();
                    // this is done to execute joins in client
                    for (k = 0; k < nUserCount; k++)
                    {
                        // Members are paired with a group by comparing GroupId (member column 0)
                        // with the group's ID; 2 groups and 10 member rows make 20 comparisons,
                        // and a user in both groups appears as two separate CvSPUser objects.
                        if ((int)dataSet.Tables[2].Rows[k][0] == (int)dataSet.Tables[0].Rows[i][0])
                        {
                            // Member booleans are unboxed with (bool) casts rather than converted
                            // from text, so a DBNull in tp_DomainGroup, tp_SiteAdmin or
                            // tp_IsActive throws InvalidCastException and the whole call returns
                            // false. Each member's role list is null; roles are held by the group.
                            cvSPUser = new CvSPUser((int)dataSet.Tables[2].Rows[k][1], (bool)dataSet.Tables[2].Rows[k][2], new Guid(dataSet.Tables[2].Rows[k][3].ToString()),
                                                        (bool)dataSet.Tables[2].Rows[k][4], (bool)dataSet.Tables[2].Rows[k][5], dataSet.Tables[2].Rows[k][6].ToString(),
                                                        dataSet.Tables[2].Rows[k][7].ToString(), dataSet.Tables[2].Rows[k][8].ToString(), dataSet.Tables[2].Rows[k][9].ToString(),
                                                        this.m_gItemGuid, null);

                            listCvSPUser.Add(cvSPUser);
                        }
                    }

                    cvSPGroup = new CvSPGroup((int)dataSet.Tables[0].Rows[i][0], dataSet.Tables[0].Rows[i][1].ToString(), dataSet.Tables[0].Rows[i][2].ToString(),
                                              (int)dataSet.Tables[0].Rows[i][3], System.Convert.ToBoolean(dataSet.Tables[0].Rows[i][4].ToString()), (int)dataSet.Tables[0].Rows[i][5],
                                              listCvSPRole, listCvSPUser);
                    
                    listCvSPGroup.Add(cvSPGroup);
                }
                return true;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return false;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }
 
 
        /// <summary>
        /// Maps a SQL column type name to CvSPDataType by ordinal, case-sensitive prefix, so
        /// "nvarchar(255)" gives DT_VARCHAR and "datetime2" gives DT_DATETIME, while "Int",
        /// "bigint" or "tinyint" fall through to DT_UNKNOWN. No branch returns DT_BYTEARRAY. A null
        /// argument throws NullReferenceException, as there is no catch.
        /// </summary>
        public static CvSPDataType CheckAndReturnDataType(string sColumnDataType)
        {
            // Tests run in order and the first matching prefix wins; none of the listed prefixes
            // is a prefix of another, so the order does not change any result for the current
            // list.
            if (sColumnDataType.StartsWith("int", StringComparison.Ordinal))
                return CvSPDataType.DT_INT;
            else if (sColumnDataType.StartsWith("bit", StringComparison.Ordinal))
                return CvSPDataType.DT_BOOLEAN;
            else if (sColumnDataType.StartsWith("short", StringComparison.Ordinal))
                return CvSPDataType.DT_SHORT;
            else if (sColumnDataType.StartsWith("float", StringComparison.Ordinal))
                return CvSPDataType.DT_FLOAT;
            else if (sColumnDataType.StartsWith("ntext", StringComparison.Ordinal))
                return CvSPDataType.DT_TEXT;
            else if (sColumnDataType.StartsWith("nvarchar", StringComparison.Ordinal))
                return CvSPDataType.DT_VARCHAR;
            else if (sColumnDataType.StartsWith("datetime", StringComparison.Ordinal))
                return CvSPDataType.DT_DATETIME;
            else if (sColumnDataType.StartsWith("sql_variant", StringComparison.Ordinal))
                return CvSPDataType.DT_STRING;
            else if (sColumnDataType.StartsWith("uniqueidentifier", StringComparison.Ordinal))
                return CvSPDataType.DT_GUID;
            else
                return CvSPDataType.DT_UNKNOWN;
        }
        /// <summary>
        /// this function retuns current version appropriate file.
        /// </summary>
        /// <returns></returns>
        public CvSPFile GetFile()
        {
            // Returns the file behind this item or version, building it once and caching it in
            // m_File; a failure before the file is constructed leaves m_File null, so the next
            // call tries again. There are three paths: a non-empty setup path builds the file from
            // in-memory values alone, the current version reads its stream row, and an older
            // version reads its version row.
            if (m_File != null)
            {
                return m_File;
            }

            DataSet dataSet = null;
            try
            {
              // With a setup path set no query runs: the parent id is Guid.Empty, size comes from
              // m_s_nSize, and only m_sSetupPath is copied across. Convert.ToInt32 of a null
              // m_s_nDocFlags returns 0, while a non-numeric value throws and ends in the catch.
              if (m_sSetupPath != "")
              {
                m_File = new CvSPFile(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, Guid.Empty, m_s_nSize, m_sLeafName, m_bIsCurrentVersion, m_nUIVersion, m_iLevel, System.Convert.ToInt32(m_s_nDocFlags), m_sCheckinComment);
                m_File.m_sSetupPath = m_sSetupPath;
                return m_File;
              }

              // For the current version the statement text and its declarations come from
              // CDirectAccessQuery.GetFileById_AllDocStreams; the item GUID and level travel as
              // typed parameters, not inside the statement text.
              if (m_bIsCurrentVersion)
              {
                   string sStatement , sDecalarations;
                   CDirectAccessQuery.GetFileById_AllDocStreams(out sStatement , out sDecalarations);

                   System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                     command.CommandType = CommandType.StoredProcedure;
                     // The command calls the content database's own sp_executesql as a stored
                     // procedure, passing the built statement and its declarations first and the
                     // typed @i_ values after them; the version and attachment getters below use
                     // the same arrangement.
                     command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";
                   
                     System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                      param_Stmt.Value = sStatement;
                     command.Parameters.Add(param_Stmt);
                   
                     System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                     param_Declrs.Value = sDecalarations; 
                     command.Parameters.Add(param_Declrs);
                     
                   System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_ItemGuid", System.Data.SqlDbType.UniqueIdentifier);
                   param1.Value = m_gItemGuid;
                   command.Parameters.Add(param1);

                   System.Data.SqlClient.SqlParameter param5 = new System.Data.SqlClient.SqlParameter("@i_Level", System.Data.SqlDbType.TinyInt);
                   param5.Value = m_iLevel;
                   command.Parameters.Add(param5);

                   SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                   // runCommand fills dataSet through its ref argument; when it reports failure,
                   // the connection's error string becomes m_sError and null is returned.
                   if (!spDBInstance.runCommand(command, ref dataSet))
                   {
                     m_sError = spDBInstance.getErrorString();
                     return null;
                   }

                   // Exactly one row is required; zero or several rows return null with the row
                   // count and statement in m_sError.
                   if (dataSet.Tables[0].Rows.Count != 1)
                   {
                     m_sError = "Query [" + sStatement + "] returned [" + dataSet.Tables[0].Rows.Count + "] invalid no of result.";
                     return null;
                   }

                   // This needs to be done only is version 0
                   m_File = new CvSPFile(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, new Guid(dataSet.Tables[0].Rows[0]["ParentId"].ToString()), 
                                         dataSet.Tables[0].Rows[0]["Size"].ToString(), m_sLeafName, m_bIsCurrentVersion, m_nUIVersion, m_iLevel, System.Convert.ToInt32(m_s_nDocFlags), m_sCheckinComment);
              }
              else
              {
                // Older versions are read through GetFileById_AllDocVersions, keyed by site, item
                // GUID and this item's UI version number. The file starts with an empty size and a
                // Guid.Empty parent and then takes its size, flags, level, creation time, comment,
                // draft owner and virus fields from the version row.
                string sStatement, sDecalarations;
                CDirectAccessQuery.GetFileById_AllDocVersions(out sStatement, out sDecalarations);

                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                 command.CommandType = CommandType.StoredProcedure;
                 command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                    System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                          param_Stmt.Value = sStatement;
                    command.Parameters.Add(param_Stmt);
                   
                    System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                    param_Declrs.Value = sDecalarations; 
                    command.Parameters.Add(param_Declrs);

                   System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                   param1.Value = m_gSiteGuid;
                   command.Parameters.Add(param1);

                   System.Data.SqlClient.SqlParameter param2 = new System.Data.SqlClient.SqlParameter("@i_ItemGuid", System.Data.SqlDbType.UniqueIdentifier);
                   param2.Value = m_gItemGuid;
                   command.Parameters.Add(param2);

                   System.Data.SqlClient.SqlParameter param3 = new System.Data.SqlClient.SqlParameter("@i_UIVersion", System.Data.SqlDbType.Int);
                   param3.Value = m_nUIVersion;
                   command.Parameters.Add(param3);

                   dataSet = null;
                   SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                   if (!spDBInstance.runCommand(command, ref dataSet))
                   {
                     m_sError = spDBInstance.getErrorString();
                     return null;
                   }

                   if (dataSet.Tables[0].Rows.Count != 1)
                   {
                     m_sError = "Query [" + sStatement + "] returned [" + dataSet.Tables[0].Rows.Count + "] rows.";
                     return null;
                   }

                   DataRow dr = dataSet.Tables[0].Rows[0];
                   m_File = new CvSPFile(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, Guid.Empty, "", m_sLeafName, m_bIsCurrentVersion, m_nUIVersion, m_iLevel, System.Convert.ToInt32(m_s_nDocFlags), m_sCheckinComment);

                   // DocFlags is unboxed as int and Level goes through Convert.ToInt16 of its
                   // text; the UI version passed is this item's own m_nUIVersion, not a column of
                   // the row.
                   m_File.SetAllDocVersionMembers(m_nUIVersion, dr["TimeCreated"].ToString(), (int)dr["DocFlags"], dr["Size"].ToString(), dr["CheckinComment"].ToString(), System.Convert.ToInt16(dr["Level"].ToString()),
                                                                dr["DraftOwnerId"].ToString(),
                                                                dr["VirusVendorID"].ToString(), dr["VirusStatus"].ToString(), dr["VirusInfo"].ToString());
              }
              
              // The attachment flag set by GetAttachments is carried onto the file for both the
              // current and the older version path.
              if (m_bIsAttachment)
              {
                m_File.m_bIsAttachment = true;
              }

              return m_File;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the version of this item whose UI version string equals sUIVersion, as a new
        /// CvSPListItem with its own field copies and the user data of that version's row. Returns
        /// null with m_sError left as it was when nothing matches, and null with m_sError set when
        /// the query fails, throws or several rows match.
        /// </summary>
        public CvSPListItem GetVersionFromLabel(string sUIVersion)
        {
            // The early exit needs both an empty row id and an empty label; with only one of them
            // empty the method goes on to build the query.
            if (m_s_nDoclibRowId == "" && sUIVersion.Length == 0)
            {
                return null;
            }
            DataSet dataSet = null;
            try
            {
                string sStatement, sDecalarations;
                // m_sVariableFields is handed to the statement builder; the returned row is later
                // read both by fixed tp_ column names and, through SetFieldValue, by each field's
                // own column name.
                CDirectAccessQuery.GetListItemVesionByUIVersionString(m_sVariableFields, out sStatement, out sDecalarations);

                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                param_Stmt.Value = sStatement;
                command.Parameters.Add(param_Stmt);

                System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                param_Declrs.Value = sDecalarations;
                command.Parameters.Add(param_Declrs);

                System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                param1.Value = m_gSiteGuid;
                command.Parameters.Add(param1);

                System.Data.SqlClient.SqlParameter param2 = new System.Data.SqlClient.SqlParameter("@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                param2.Value = m_gListGuid;
                command.Parameters.Add(param2);

                System.Data.SqlClient.SqlParameter param3 = new System.Data.SqlClient.SqlParameter("@i_DoclibRowId", System.Data.SqlDbType.Int);
                // m_s_nDoclibRowId is stored as text and converted here; a value that is not an
                // integer throws FormatException, which the catch turns into a null result with
                // the message in m_sError.
                param3.Value = System.Convert.ToInt32(m_s_nDoclibRowId);
                command.Parameters.Add(param3);

                System.Data.SqlClient.SqlParameter param4 = new System.Data.SqlClient.SqlParameter("@i_UIVersionString", System.Data.SqlDbType.NVarChar);
                param4.Value = sUIVersion;
                command.Parameters.Add(param4);

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runCommand(command, ref dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }
                if (dataSet.Tables[0].Rows.Count == 0)
                {
                    return null;
                }


                if (dataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid number of rows [" + dataSet.Tables[0].Rows.Count + "] returned by query [" + sStatement + "].";
                    return null;
                }

                // The new item starts as a copy of this item's storage-level values; only the
                // user-data row applied below makes it a different version.
                CvSPListItem cvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_sDirName, m_sLeafName, m_s_nDoclibRowId,
                                                        m_s_nSize, m_nUIVersion, m_s_nDocFlags, m_dtTimeLastModified,
                                                        m_iSetupPathVersion, m_sSetupPath, m_sSetupPathUser, m_s_nVirusVendorID,
                                                        m_s_nVirusStatus, m_sVirusInfo, m_sWelcomePageUrl , m_sWelcomePageParameters,
                                                        m_bIsCurrentVersion, m_iLevel, m_sCheckinComment, m_sUIVersionString,
                                                        m_gParentId, m_gScopeId, m_bHasUniquePermission , m_sExtension ,  m_sExtensionForFile , m_nFileSystemObjectType);
                DataRow dataRow = dataSet.Tables[0].Rows[0];
                // Each tp_ column is read from the version row. Unboxing casts such as (int) for
                // tp_RowOrdinal and (bool) for tp_HasAttachment throw on DBNull, and new Guid
                // throws on an empty tp_GUID text; both end in the catch with null returned.
                cvSPListItem.SetAllUserData((int)dataRow["tp_RowOrdinal"], dataRow["tp_Author"].ToString(), dataRow["tp_Editor"].ToString(),
                                           dataRow["tp_Modified"].ToString(), dataRow["tp_Created"].ToString(), dataRow["tp_Ordering"].ToString(), (bool)dataRow["tp_HasAttachment"],
                                           (int)dataRow["tp_ModerationStatus"], (bool)dataRow["tp_IsCurrent"], dataRow["tp_ItemOrder"].ToString(),
                                           dataRow["tp_InstanceID"].ToString(), new Guid(dataRow["tp_GUID"].ToString()), dataRow["tp_CopySource"].ToString(),
                                           dataRow["tp_HasCopyDestinations"].ToString(), dataRow["tp_Size"].ToString(), dataRow["tp_WorkFlowVersion"].ToString(),
                                           dataRow["tp_WorkFlowInstanceID"].ToString(), cvSPListItem.m_sDirName, cvSPListItem.m_sLeafName,
                                           dataRow["tp_ContentType"].ToString(), System.Convert.ToInt16(dataRow["tp_Level"].ToString()),
                                           (bool)dataRow["tp_IsCurrentVersion"],(int)dataRow["tp_UIVersion"] , (int)dataRow["tp_CalculatedVersion"] 
                                           , dataRow["tp_UIVersionString"].ToString() ,dataRow["tp_DraftOwnerId"].ToString()  , dataRow["tp_CheckoutUserId"].ToString() );

                // The parent list reference is shared with the version, not copied. Fields must be
                // set before SetFieldValue, because SetFieldValue returns at once when m_Fields is
                // null; when this item has no fields the version ends up with none.
                cvSPListItem.m_ParentList = m_ParentList;
                // This is here to just to copy fields. SetFieldValue is done later
                if (m_Fields != null)
                    cvSPListItem.SetFields(m_Fields);
                cvSPListItem.SetFieldValue(dataRow);
                return cvSPListItem;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the version whose UI version number equals nUIVersion, following the same steps as
        /// GetVersionFromLabel. It differs in two ways: an empty row id alone returns null before
        /// any query, and zero matching rows count as an error with m_sError set, since anything
        /// but exactly one row fails.
        /// </summary>
        public CvSPListItem GetVersionFromID(int nUIVersion)
        {
            if (m_s_nDoclibRowId == "")
            {
                return null;
            }
            DataSet dataSet = null;
            try
            {
                string sStatement, sDecalarations;
                CDirectAccessQuery.GetListItemVesionByUIVersion(m_sVariableFields, out sStatement, out sDecalarations);
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                param_Stmt.Value = sStatement;
                command.Parameters.Add(param_Stmt);

                System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                param_Declrs.Value = sDecalarations;
                command.Parameters.Add(param_Declrs);

                System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                param1.Value = m_gSiteGuid;
                command.Parameters.Add(param1);

                System.Data.SqlClient.SqlParameter param2 = new System.Data.SqlClient.SqlParameter("@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                param2.Value = m_gListGuid;
                command.Parameters.Add(param2);

                System.Data.SqlClient.SqlParameter param3 = new System.Data.SqlClient.SqlParameter("@i_DoclibRowId", System.Data.SqlDbType.Int);
                param3.Value = System.Convert.ToInt32(m_s_nDoclibRowId);
                command.Parameters.Add(param3);

                System.Data.SqlClient.SqlParameter param4 = new System.Data.SqlClient.SqlParameter("@i_UIVersion", System.Data.SqlDbType.Int);
                param4.Value = nUIVersion;
                command.Parameters.Add(param4);

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runCommand(command, ref dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                if (dataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of rows returned by query [" + sStatement + "].";
                    return null;
                }

                // Storage-level values, including m_nUIVersion, are copied from this item;
                // SetAllUserData then replaces the UI version, its string, level and
                // IsCurrentVersion with those of the requested version's row.
                CvSPListItem cvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_sDirName, m_sLeafName, m_s_nDoclibRowId,
                                                        m_s_nSize, m_nUIVersion, m_s_nDocFlags, m_dtTimeLastModified,
                                                        m_iSetupPathVersion, m_sSetupPath, m_sSetupPathUser, m_s_nVirusVendorID,
                                                        m_s_nVirusStatus, m_sVirusInfo, 
                                                        m_sWelcomePageUrl, m_sWelcomePageParameters, 
                                                        m_bIsCurrentVersion,
                                                        m_iLevel , m_sCheckinComment, m_sUIVersionString ,
                                                        m_gParentId, m_gScopeId, m_bHasUniquePermission, m_sExtension , m_sExtensionForFile, m_nFileSystemObjectType);
                // This is done here for Author and Editor
                DataRow dataRow = dataSet.Tables[0].Rows[0];
                cvSPListItem.SetAllUserData((int)dataRow["tp_RowOrdinal"], dataRow["tp_Author"].ToString(), dataRow["tp_Editor"].ToString(),
                                           dataRow["tp_Modified"].ToString(), dataRow["tp_Created"].ToString(), dataRow["tp_Ordering"].ToString(), (bool)dataRow["tp_HasAttachment"],
                                           (int)dataRow["tp_ModerationStatus"], (bool)dataRow["tp_IsCurrent"], dataRow["tp_ItemOrder"].ToString(),
                                           dataRow["tp_InstanceID"].ToString(), new Guid(dataRow["tp_GUID"].ToString()), dataRow["tp_CopySource"].ToString(),
                                           dataRow["tp_HasCopyDestinations"].ToString(), dataRow["tp_Size"].ToString(), dataRow["tp_WorkFlowVersion"].ToString(),
                                           dataRow["tp_WorkFlowInstanceID"].ToString(), cvSPListItem.m_sDirName, cvSPListItem.m_sLeafName,
                                           dataRow["tp_ContentType"].ToString(), System.Convert.ToInt16(dataRow["tp_Level"].ToString()),
                                           (bool)dataRow["tp_IsCurrentVersion"],(int)dataRow["tp_UIVersion"] , (int)dataRow["tp_CalculatedVersion"] 
                                           , dataRow["tp_UIVersionString"].ToString() , dataRow["tp_DraftOwnerId"].ToString() , dataRow["tp_CheckoutUserId"].ToString() );

                cvSPListItem.m_ParentList = m_ParentList;
                // This is here to just to copy fields. SetFieldValue is done later
                if (m_Fields != null)
                    cvSPListItem.SetFields(m_Fields);
                cvSPListItem.SetFieldValue(dataRow);
                return cvSPListItem;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }
        /// <summary>
        ///  this function retuns all versions.
        /// </summary>
        /// <returns></returns>
        public List<CvSPListItem> GetVersions()
        {
            // Returns every version row for this item as CvSPListItem objects and caches the list
            // in m_Items, so later calls return the same objects without another query. An empty
            // row id returns null before any query.
            if (m_Items != null)
            {
                return m_Items;
            }
            if (m_s_nDoclibRowId == "")
            {
                m_Items = null;
                return m_Items;
            }

            DataSet dataSet = null;
            try
            {

                string sStatement, sDecalarations;
                // @i_UIVersion below receives this item's own m_nUIVersion; which rows it selects
                // is decided by the statement CDirectAccessQuery.GetListItemVesions builds.
                CDirectAccessQuery.GetListItemVesions(m_sVariableFields, out sStatement, out sDecalarations);

                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                param_Stmt.Value = sStatement;
                command.Parameters.Add(param_Stmt);

                System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                param_Declrs.Value = sDecalarations;
                command.Parameters.Add(param_Declrs);

                System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                param1.Value = m_gSiteGuid;
                command.Parameters.Add(param1);

                System.Data.SqlClient.SqlParameter param2 = new System.Data.SqlClient.SqlParameter("@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                param2.Value = m_gListGuid;
                command.Parameters.Add(param2);

                System.Data.SqlClient.SqlParameter param3 = new System.Data.SqlClient.SqlParameter("@i_DoclibRowId", System.Data.SqlDbType.Int);
                param3.Value = System.Convert.ToInt32(m_s_nDoclibRowId);
                command.Parameters.Add(param3);

                System.Data.SqlClient.SqlParameter param4 = new System.Data.SqlClient.SqlParameter("@i_UIVersion", System.Data.SqlDbType.Int);
                param4.Value = m_nUIVersion;
                command.Parameters.Add(param4);

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runCommand(command, ref dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }


                // No rows returns null and leaves m_Items null, so the next call queries again.
                if (dataSet.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                CvSPListItem cvSPListItem = null;
                m_Items = new List<CvSPListItem>();
                string sSize;
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    cvSPListItem = new CvSPListItem( m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, m_gItemGuid, m_sDirName, m_sLeafName, m_s_nDoclibRowId, 
                                                        m_s_nSize, this.m_nUIVersion, m_s_nDocFlags, m_dtTimeLastModified,
                                                        this.m_iSetupPathVersion, m_sSetupPath, this.m_sSetupPathUser, m_s_nVirusVendorID, 
                                                        m_s_nVirusStatus, m_sVirusInfo, m_sWelcomePageUrl, m_sWelcomePageParameters,
                                                        m_bIsCurrentVersion, 
                                                        this.m_iLevel, m_sCheckinComment, m_sUIVersionString,
                                                        m_gParentId, m_gScopeId, m_bHasUniquePermission , m_sExtension , m_sExtensionForFile, m_nFileSystemObjectType);

                    // This is done here for Author and Editor
    				sSize = "";
    				// The empty check runs first, so Convert.ToInt32 is never called on an empty
    				// size. When this item's size is empty or zero, every version is given the
    				// tp_Size of the first row in the result; otherwise every version takes this
    				// item's m_s_nSize. With m_s_nSize "0" and a first row whose tp_Size is 2048,
    				// each version gets the size "2048". A non-numeric m_s_nSize throws and ends
    				// in the catch.
    				if( m_s_nSize.Length == 0 || (System.Convert.ToInt32(m_s_nSize) == 0))
    				{
    				  sSize = dataSet.Tables[0].Rows[0]["tp_Size"].ToString();
    				}
                    else
    				{
                      sSize = m_s_nSize ;
    				}
                    cvSPListItem.SetAllUserData((int)dataRow["tp_RowOrdinal"], dataRow["tp_Author"].ToString(), dataRow["tp_Editor"].ToString(),
                                               dataRow["tp_Modified"].ToString(), dataRow["tp_Created"].ToString(), dataRow["tp_Ordering"].ToString(), (bool)dataRow["tp_HasAttachment"],
                                                (int)dataRow["tp_ModerationStatus"], (bool)dataRow["tp_IsCurrent"], dataRow["tp_ItemOrder"].ToString(),
                                               dataRow["tp_InstanceID"].ToString(), new Guid(dataRow["tp_GUID"].ToString()), dataRow["tp_CopySource"].ToString(),
											   dataRow["tp_HasCopyDestinations"].ToString(), sSize , dataRow["tp_WorkFlowVersion"].ToString(),
                                               dataRow["tp_WorkFlowInstanceID"].ToString(), cvSPListItem.m_sDirName, cvSPListItem.m_sLeafName,
                                                dataRow["tp_ContentType"].ToString(), System.Convert.ToInt16(dataRow["tp_Level"].ToString()),
                                                (bool)dataRow["tp_IsCurrentVersion"] , (int)dataRow["tp_UIVersion"] , (int)dataRow["tp_CalculatedVersion"] 
                                                ,dataRow["tp_UIVersionString"].ToString() ,  dataRow["tp_DraftOwnerId"].ToString() , dataRow["tp_CheckoutUserId"].ToString()    );
                    
                    
                    // As in the single-version getters, each version shares m_ParentList and
                    // receives its own copies of the fields before SetFieldValue fills them from
                    // that version's row.
                    cvSPListItem.m_ParentList = m_ParentList;
                    if (m_Fields != null)
                        cvSPListItem.SetFields(m_Fields);
                    cvSPListItem.SetFieldValue(dataRow);
                    m_Items.Add(cvSPListItem);
                }
                return m_Items;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// This functions returns the attachments associated to a doc if it is a clld or return null.
        /// </summary>
        /// <returns></returns>
        public int GetAttachments(out List<CvSPListItem> Attachments)
        {
            // Loads this item's attachments as CvSPListItem objects and returns how many there
            // are. Attachments stays null and 0 is returned when m_bHasAttachment is false, when
            // no rows come back, or when an exception is caught (m_sError then holds the message);
            // -1 means the query itself failed.
            Attachments = null;
           // m_bHasAttachment is written in this class only by SetAllUserData, so an item that
           // never received user data counts as having no attachments and no query runs.
           if (!m_bHasAttachment)
           {
               return 0;
           }

            DataSet dataSet = null;
            try
            {
                string sStatement, sDecalarations;
                CDirectAccessQuery.GetListItems(m_sVariableFields, out sStatement, out sDecalarations);

                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[" + m_sContentDB + "].dbo.sp_executesql";

                System.Data.SqlClient.SqlParameter param_Stmt = new System.Data.SqlClient.SqlParameter("@statement", System.Data.SqlDbType.NVarChar);
                param_Stmt.Value = sStatement;
                command.Parameters.Add(param_Stmt);

                System.Data.SqlClient.SqlParameter param_Declrs = new System.Data.SqlClient.SqlParameter("@Declarations", System.Data.SqlDbType.NVarChar);
                param_Declrs.Value = sDecalarations;
                command.Parameters.Add(param_Declrs);

                System.Data.SqlClient.SqlParameter param1 = new System.Data.SqlClient.SqlParameter("@i_SiteGuid", System.Data.SqlDbType.UniqueIdentifier);
                param1.Value = m_gSiteGuid;
                command.Parameters.Add(param1);

                System.Data.SqlClient.SqlParameter param2 = new System.Data.SqlClient.SqlParameter("@i_ListGuid", System.Data.SqlDbType.UniqueIdentifier);
                param2.Value = m_gListGuid;
                command.Parameters.Add(param2);

                System.Data.SqlClient.SqlParameter param3 = new System.Data.SqlClient.SqlParameter("@i_DirName", System.Data.SqlDbType.NVarChar);
                // Attachments are looked up by directory: the item's DirName, then
                // "/Attachments/", then its row id, so DirName "Lists/Tasks" and row id "7" give
                // "Lists/Tasks/Attachments/7".
                param3.Value = m_sDirName + "/Attachments/" + m_s_nDoclibRowId;
                command.Parameters.Add(param3);

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runCommand(command, ref dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return -1;
                }

                int nRows = dataSet.Tables[0].Rows.Count;
                if (nRows == 0)
                {
                    return 0;
                }

                Attachments = new List<CvSPListItem>(nRows);
                CvSPListItem cvSPListItem = null;
                bool bCheckString = false;
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    bCheckString = false;
                    // An attachment whose ScopeId differs from this item's scope is marked as
                    // having unique permissions; the comparison is made between the text forms of
                    // the two values.
                    if ((this.m_gScopeId).ToString() != dataRow["ScopeId"].ToString())
                    {
                        bCheckString = true;
                    }
                    else
                    {
                        bCheckString = false;
                    }
                    // Each attachment is built from its document row alone: its own GUID,
                    // location, size, UI version, flags, time, setup, virus and welcome page
                    // fields, with m_nFileSystemObjectType fixed at 0. No user data is set, so its
                    // author and editor ids stay null and m_bHasAttachment stays false.
                    cvSPListItem = new CvSPListItem(m_gSiteGuid, m_gWebGuid, m_gListGuid, m_sContentDB, new Guid(dataRow["Id"].ToString()), dataRow["DirName"].ToString(), dataRow["LeafName"].ToString(), dataRow["DoclibRowId"].ToString(),
                                                        dataRow["Size"].ToString(), (int)dataRow["UIVersion"], dataRow["DocFlags"].ToString(), System.Convert.ToDateTime(dataRow["TimeLastModified"].ToString()),
                                                        System.Convert.ToInt16(dataRow["SetupPathVersion"].ToString()), dataRow["SetupPath"].ToString(), dataRow["SetupPathUser"].ToString(), dataRow["VirusVendorID"].ToString(),
                                                        dataRow["VirusStatus"].ToString(), dataRow["VirusInfo"].ToString(), dataRow["WelcomePageUrl"].ToString(), dataRow["WelcomePageParameters"].ToString(),
                                                        (bool)dataRow["IsCurrentVersion"], System.Convert.ToInt16(dataRow["Level"].ToString()), dataRow["CheckinComment"].ToString(), dataRow["UIVersionString"].ToString(),
                                                        new Guid(dataRow["ParentId"].ToString()), new Guid(dataRow["ScopeId"].ToString()), bCheckString, dataRow["Extension"].ToString(), dataRow["ExtensionForFile"].ToString() , 0);
                    // The flag travels into GetFile, which sets m_bIsAttachment on the file it
                    // returns for this attachment.
                    cvSPListItem.m_bIsAttachment = true;
                    Attachments.Add(cvSPListItem);
                }
                return nRows;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return 0;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the time given to the constructor, or the tp_Modified value if SetAllUserData
        /// later received a non-empty one.
        /// </summary>
        public DateTime GetLastModifiedTime()
        {
          return m_dtTimeLastModified;
        }

        /// <summary>
        /// Strips the extension from the leaf name: with m_sLeafName "report.docx" and
        /// m_sExtensionForFile ".docx", LastIndexOf returns 6 and Remove(6) gives "report". When
        /// the extension does not occur, LastIndexOf returns -1 and Remove throws; a null extension
        /// throws as well; both cases return an empty string with the message in m_sError.
        /// </summary>
        public string GetDisplayName()
        {
            try
            {
              return m_sLeafName.Remove(m_sLeafName.LastIndexOf(m_sExtensionForFile));
			}
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return "";
            }
        }

        /// <summary>
        /// Loads the user whose tp_ID is this item's author id and caches it in m_Author; any
        /// failure leaves m_Author null, so a later call tries again.
        /// </summary>
        public CvSPUser GetAuthor()
        {
            if (m_Author != null)
            {
              return m_Author;
            }
            DataSet dataSet = null;
            try
            {
                // m_s_nAuthor stays null until SetAllUserData runs, which is reported as "No user
                // found." without a query.
                if (this.m_s_nAuthor == null)
                {
                  m_sError = "No user found.";
                  return null;
                }

                int nAuthorId;
                // Parsing first means the id is written into the query text as an int value; an
                // empty or non-numeric author string, such as the text of a DBNull column, stops
                // here with an error.
                if (!int.TryParse(m_s_nAuthor, out nAuthorId))
                {
                  m_sError = "Invalid Author id [" + m_s_nAuthor + "].";
                  return null;
                }

                string sQuery = "";

                // Only the nine UserInfo columns are selected, in the positional order the
                // CvSPUser constructor call below reads them.
                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from ["
                                    + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID = "
                                    + nAuthorId.ToString() + " ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                // Zero rows, meaning no user with that id in this site, and duplicate rows are
                // both treated as failure.
                if (dataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of Author rows [" + dataSet.Tables[0].Rows.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                // Unlike the scope queries, which tie users to m_gItemGuid, the author is tied to
                // m_gWebGuid and gets a null role list.
                m_Author = new CvSPUser((int)dataSet.Tables[0].Rows[0][0], System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][1].ToString()), new Guid(dataSet.Tables[0].Rows[0][2].ToString()),
                                            System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][3].ToString()), System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][4].ToString()),
                                            dataSet.Tables[0].Rows[0][5].ToString(), dataSet.Tables[0].Rows[0][6].ToString(), dataSet.Tables[0].Rows[0][7].ToString(), dataSet.Tables[0].Rows[0][8].ToString(),
                                            this.m_gWebGuid, null);
                return m_Author;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
	    }

        /// <summary>
        /// Mirrors GetAuthor for m_s_nEditor, caching in m_Editor, with the same checks: a null id,
        /// a non-numeric id, or anything but exactly one UserInfo row in the site returns null with
        /// m_sError set.
        /// </summary>
        public CvSPUser GetEditor()
        {
            if (m_Editor != null)
            {
              return m_Editor;
            }
            DataSet dataSet = null;
            try
            {
                if (this.m_s_nEditor == null)
                {
                    m_sError = "No user found.";
                    return null;
                }

                int nEditorId;
                if (!int.TryParse(m_s_nEditor, out nEditorId))
                {
                    m_sError = "Invalid Editor id [" + m_s_nEditor + "].";
                    return null;
                }

                string sQuery = "";

                sQuery = "select tp_ID, tp_DomainGroup, tp_GUID, tp_SiteAdmin, tp_IsActive, tp_Login, tp_Title, tp_Email, tp_Notes from ["
                                    + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID = "
                                    + nEditorId.ToString() + " ";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                if (dataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of Author rows [" + dataSet.Tables[0].Rows.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                m_Editor = new CvSPUser((int)dataSet.Tables[0].Rows[0][0], System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][1].ToString()), new Guid(dataSet.Tables[0].Rows[0][2].ToString()),
                                            System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][3].ToString()), System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][4].ToString()),
                                            dataSet.Tables[0].Rows[0][5].ToString(), dataSet.Tables[0].Rows[0][6].ToString(), dataSet.Tables[0].Rows[0][7].ToString(), dataSet.Tables[0].Rows[0][8].ToString(),
                                            this.m_gWebGuid, null);
                return m_Editor;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the item's MetaInfo blob from AllDocs and splits it into property records. Returns
        /// null when the query fails, when not exactly one row matches, when the decoded text is
        /// empty, or on any exception; otherwise an ArrayList of MetaInfoPropertyInformation
        /// objects, which is empty when no line parses or validates. The result is not cached.
        /// </summary>
        public ArrayList GetMetaInfo()
        {        
            DataSet dataSet = null;
            try
            {
                // The item GUID is written into the filter text, and the Type and
                // DeleteTransactionId conditions narrow which AllDocs row of that item matches.
                string sQuery = "SELECT MetaInfoSize, MetaInfo from [" + m_sContentDB + "].dbo.Alldocs where Id = '" + m_gItemGuid.ToString() + "' and Type = 0 and DeleteTransactionId = ''";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                if (dataSet.Tables[0].Rows.Count != 1)
                {
                    m_sError = "Invalid no of MetaInfo rows [" + dataSet.Tables[0].Rows.Count + "] received from query [" + sQuery + "].";
                    return null;
                }

                string s = "";
                byte[] x = new byte[(int)dataSet.Tables[0].Rows[0]["MetaInfoSize"]];
                x = (byte[])dataSet.Tables[0].Rows[0]["MetaInfo"];
                // The MetaInfo column is cast to a byte array and decoded as UTF-8; a DBNull value
                // makes the cast throw, so the method returns null with the message in m_sError.
                s = Encoding.UTF8.GetString(x);
                if (s.Length == 0)
                {
                    return null;
                }

                // First Split with "\r\n" and then split with Property:Type|Value
                string[] sLineDelimitor = { "\r\n" };
                // Lines are split on CRLF only and empty lines are dropped; a blob using bare LF
                // line breaks arrives here as a single line.
                string[] lines = s.Split(sLineDelimitor, StringSplitOptions.RemoveEmptyEntries);

                int index = 0;
                int typeIndex = 0;
                ArrayList alMetaInfoPropInfo = new ArrayList(lines.GetLength(0));
                MetaInfoPropertyInformation MetaInfoInfo = null;

                for (int i = 0; i < lines.GetLength(0); i++)
                {
                    string line = lines[i];
                    // Each line is split at its first ':' and then at the first '|' after it, so
                    // "Title:X|a:b|c" gives Property "Title", Type "X" and Value "a:b|c". Lines
                    // lacking either separator are skipped without error.
                    index = line.IndexOf(':');
                    if (index >= 0)
                    {
                        string Property = line.Substring(0, index);
                        typeIndex = line.IndexOf('|', index + 1);
                        if (typeIndex >= 0)
                        {
                            string Type = line.Substring(index + 1, typeIndex - (index + 1));
                            string Value = line.Substring(typeIndex + 1);
                            MetaInfoInfo = new MetaInfoPropertyInformation(Property, Value, Type);

                            // this is required as the case sensitivity for Keywords Valuetype='Note' to Valuetype='note'
                            if (MetaInfoInfo.ValidateType())
                            {
                                alMetaInfoPropInfo.Add(MetaInfoInfo);
                            }
                        }
                    }
                }
                return alMetaInfoPropInfo;
            }
            catch (System.Exception e)
            {
                m_sError = e.Message;
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Turns one column of a row into text according to the field's data type. Text, numeric
        /// and GUID columns use the value's own ToString, which gives an empty string for DBNull.
        /// Dates and booleans are parsed and printed again, so a date comes back in the current
        /// culture's format and a bit as "True" or "False". A column name the row does not have
        /// throws ArgumentException to the caller.
        /// </summary>
        private string ConvertColumnToString(DataRow Row, string column, CvSPDataType dataType)
        {
            switch (dataType)
            {
                case CvSPDataType.DT_TEXT:
                case CvSPDataType.DT_VARCHAR:
                case CvSPDataType.DT_STRING:
                    return Row[column].ToString();
                case CvSPDataType.DT_SHORT:
                    return Row[column].ToString();
                case CvSPDataType.DT_INT:
                    return Row[column].ToString();
                case CvSPDataType.DT_FLOAT:
                    return Row[column].ToString();
                case CvSPDataType.DT_DATETIME:
                    // The empty-string check catches DBNull before Convert.ToDateTime, which would
                    // throw FormatException on an empty string; the same guard protects the
                    // boolean case below.
                    if (Row[column].ToString() == "")
                    {
                        return "";
                    }
                    return System.Convert.ToDateTime(Row[column].ToString()).ToString();
                case CvSPDataType.DT_BOOLEAN:
                    if (Row[column].ToString() == "")
                    {
                        return "";
                    }
                    return System.Convert.ToBoolean(Row[column].ToString()).ToString();
                case CvSPDataType.DT_GUID:
                    return Row[column].ToString();
                case CvSPDataType.DT_BYTEARRAY:
                    // Byte array columns are decoded as UTF-16 little-endian; the cast throws when
                    // the column holds anything else, including DBNull. CheckAndReturnDataType
                    // never produces this type, so the case is reached only for fields whose
                    // DataType was set by other means.
                    Byte[] arrayBytes = (byte[])Row[column];
                    return System.Text.Encoding.Unicode.GetString(arrayBytes);
                // DT_UNKNOWN and any unlisted type give an empty string, so an unrecognised column
                // type yields an empty value rather than an exception.
                default:
                    return "";
            }
        }
        /// <summary>
        /// Replaces m_Fields with a new list holding a copy of each given field in the same order;
        /// a null argument throws NullReferenceException, and the callers in this class check
        /// m_Fields for null before passing it.
        /// </summary>
        public void SetFields(List<CvSPField> fields)
        {
            m_Fields = new List<CvSPField>();
            // Each field is copied, so SetFieldValue on this item leaves the source's values as
            // they were.
            foreach (CvSPField CvSpF in fields)
            {
                m_Fields.Add(CvSpF.Copy());
            }
        }

        /// <summary>
        /// Collects the immediate and scheduled alert subscriptions on this item and fills each
        /// alert's login name from UserInfo. Returns null when the row id is not an integer, when a
        /// query fails, when there are no subscriptions, or on an exception; otherwise the list,
        /// immediate alerts first.
        /// </summary>
        public List<CvSPAlert> GetAlerts()
        {
            DataSet dataSet = null;
            List<CvSPAlert> listCvSPAlert = null;
            try
            {
                int nDoclibRowId;
                // The row id must parse as an integer because it is written into both SELECT
                // statements as ItemId.
                if (!int.TryParse(m_s_nDoclibRowId, out nDoclibRowId))
                {
                    m_sError = "Invalid item id [" + m_s_nDoclibRowId + "].";
                    return null;
                }

                // One batch holds two SELECTs, giving Tables[0] for ImmedSubscriptions and
                // Tables[1] for SchedSubscriptions; only the scheduled statement selects
                // NotifyFreq and NotifyTimeUTC, which the second loop reads. Rows whose Deleted
                // column equals '1' are excluded from both.
                string sQuery = "select Id, EventType, UserId, UserEmail, WebLanguage, WebLocale, WebCalendarType, ListTitle, ListServerTemplate, AlertTitle, AlertType, AlertTemplateName, Filter, BinaryFilter, Properties, status  from [" + m_sContentDB
                                + "].dbo.ImmedSubscriptions where ImmedSubscriptions.ListId = '" + m_gListGuid.ToString() + "' and ItemId = " + nDoclibRowId.ToString()
                                + "  and Deleted != '1' "
                                + "\nselect Id, NotifyFreq, NotifyTimeUTC, EventType, UserId, UserEmail, WebLanguage, WebLocale, WebCalendarType, ListTitle, ListServerTemplate, AlertTitle, AlertType, AlertTemplateName, Filter, BinaryFilter, Properties, status "
                                + " from [" + m_sContentDB + "].dbo.SchedSubscriptions " + " where ListId = '" + m_gListGuid.ToString() + "' and ItemId = " + nDoclibRowId.ToString()
                                + "  and Deleted != '1'";

                SPSQLConnection.CSingletonSPSQLConnection spDBInstance = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                {
                    m_sError = spDBInstance.getErrorString();
                    return null;
                }

                int nImmed = dataSet.Tables[0].Rows.Count;
                int nSched = dataSet.Tables[1].Rows.Count;
                // Null, not an empty list, signals that the item has no alerts of either kind.
                if (nImmed == 0 && nSched == 0)
                {
                    return null;
                }
                
                listCvSPAlert = new List<CvSPAlert>();
                DataRow dataRow = null;
                string sUserIdList = "";
                bool bFirstUserId = true;

                int i;
                CvSPAlert alert;
                for (i = 0; i < nImmed; i++)
                {
                    alert = null;
                    dataRow = dataSet.Tables[0].Rows[i];
                    alert = new CvSPAlert(new Guid(dataRow["Id"].ToString()), m_gSiteGuid, m_gListGuid, m_s_nDoclibRowId, 
                                          (int)dataRow["EventType"], (int)dataRow["UserId"], dataRow["AlertTitle"].ToString(), 
                                          (int)dataRow["AlertType"], dataRow["AlertTemplateName"].ToString(), dataRow["Filter"].ToString(),
                                          dataRow["Properties"].ToString(), (byte)dataRow["Status"]);
                    listCvSPAlert.Add(alert);
                    // sUserIdList becomes a comma-separated list of ids for the IN clause below,
                    // and bFirstUserId keeps the leading comma off whichever id comes first.
                    // Immediate user ids 5 and 9 plus a scheduled id 5 give "5,9,5"; the repeat
                    // does no harm, because the lookup selects distinct rows and the table skips
                    // ids it already holds.
                    if ( i == 0 && bFirstUserId !=false)
                    {
                      sUserIdList = ((int)dataRow["UserId"]).ToString();
                      bFirstUserId = false;
                    }
                    else
                    {
                      sUserIdList = sUserIdList + "," + ((int)dataRow["UserId"]).ToString();
                    }
                }

                for (i = 0; i < nSched; i++)
                {
                    CvSPAlert alert2 = null;
                    dataRow = dataSet.Tables[1].Rows[i];
                    alert2 = new CvSPAlert(new Guid(dataRow["Id"].ToString()), m_gSiteGuid, m_gListGuid, m_s_nDoclibRowId, 
                                          (int)dataRow["EventType"], (int)dataRow["UserId"], dataRow["AlertTitle"].ToString(), 
                                          (int)dataRow["AlertType"], dataRow["AlertTemplateName"].ToString(), dataRow["Filter"].ToString(),
                                          dataRow["Properties"].ToString(), (byte)dataRow["Status"], (int)dataRow["NotifyFreq"] ,
                                          System.Convert.ToDateTime(dataRow["NotifyTimeUTC"].ToString()));
                    listCvSPAlert.Add(alert2);
                    // When there are no immediate alerts this branch starts the list with the
                    // first scheduled id; otherwise bFirstUserId is already false and every
                    // scheduled id is appended after a comma.
                    if (i == 0 && bFirstUserId != false)
                    {
                      sUserIdList += (int)dataRow["UserId"];
                      bFirstUserId = false;
                    }
                    else
                    {
                      sUserIdList = sUserIdList + "," + ((int)dataRow["UserId"]).ToString();
                    }
                }

                if (sUserIdList != "")
                {
                    // This lookup is limited to the site, like the other UserInfo queries.
                    // The Hashtable keeps the first login seen for each id.
                    sQuery = "select distinct tp_ID, tp_Login from [" + m_sContentDB + "].dbo.UserInfo where tp_SiteId = '" + m_gSiteGuid.ToString() + "' and tp_ID in (" + sUserIdList + ") ";
                    dataSet = null;
                    if (!spDBInstance.runQueryWithResults(sQuery, out dataSet))
                    {
                        m_sError = spDBInstance.getErrorString();
                        return null;
                    }
                    
                    int nRows = dataSet.Tables[0].Rows.Count;
                    if (nRows == 0)
                    {
                        return null;
                    }
                    // The Hashtable maps tp_ID to tp_Login; an alert whose user id has no entry
                    // gets a null m_sLoginName, since the Hashtable indexer returns null for a
                    // missing key.
                    Hashtable ht = new Hashtable(nRows);
                    for (i = 0; i < nRows; i++)
                    {
                        dataRow = dataSet.Tables[0].Rows[i];
                        if (!ht.ContainsKey((int)dataRow["tp_ID"]))
                        {
                            ht.Add((int)dataRow["tp_ID"], dataRow["tp_Login"].ToString());
                        }
                    }

                    foreach (CvSPAlert cvSPAlert in listCvSPAlert)
                    {
                      string sLogin = (string)ht[cvSPAlert.m_nUserId];
                      cvSPAlert.m_sLoginName = sLogin;
                    }
                }
            }
            catch (Exception e)
            {                            
                e.Message.ToString();
                return null;
            }
            finally
            {
                if (dataSet != null)
                {
                    dataSet.Dispose() ;
                } 
            }
            // Reached only when the try block completes without returning; the list holds one
            // CvSPAlert per subscription row.
            return listCvSPAlert;
         }

        /// <summary>
        /// Fills each field copy in m_Fields from the given row, using the column name and data
        /// type stored on the field, and does nothing when no fields are attached. Reference fields
        /// take their value from their own column and then skip the URL handling below.
        /// </summary>
        public void SetFieldValue(DataRow Row)
        {
            if (m_Fields == null)
            {
                return;
            }
            foreach (CvSPField cvSPField in m_Fields)
            {
                // if it is Reffield and ReffieldType is ContentType, then populate Content Type ID only as the Content Type itself is already populated
                if (cvSPField.bIsRefField)
                {
                    if (cvSPField.sType == "ContentTypeId")
                    {
                        cvSPField.sValue = ConvertColumnToString(Row, cvSPField.sColumnName, cvSPField.DataType);
                    }
                    else
                    {
                        cvSPField.sValue = ConvertColumnToString(Row, cvSPField.sColumnName, cvSPField.DataType);
                    }
                    continue;
                }

                // A field with no column name keeps its previous value, but it is still checked
                // for the URL type below.
                if (cvSPField.sColumnName != null)
                {
                    cvSPField.sValue = ConvertColumnToString(Row, cvSPField.sColumnName, cvSPField.DataType);
                }
                // URL fields carry a second column, read into sCol2Value with its own data type.
                // The cast requires every field whose sType is "URL" to be a CvSPFieldLink;
                // otherwise InvalidCastException leaves the fields before it filled and the rest
                // untouched.
                if (cvSPField.sType == "URL")
                {
                    CvSPFieldLink cvSpfl;
                    cvSpfl = (CvSPFieldLink)cvSPField;
                    cvSpfl.sCol2Value = ConvertColumnToString(Row, cvSpfl.sCol2Name, cvSpfl.col2DataType);
                }
            }
            return;
        }

        /// <summary>
        /// Linear search of m_Fields by exact, case-sensitive name; returns the first match, or
        /// null when there are no fields or no match. The object returned is this item's own copy,
        /// so changing it leaves the fields of other versions as they are.
        /// </summary>
        public CvSPField GetField(string sName)
        {
            if (m_Fields == null)
            {
                return null;
            }
            foreach (CvSPField cvSPField in m_Fields)
            {
                if (cvSPField.sName == sName)
                {
                    return cvSPField;
                }
            }
            return null;
        }


        private Guid m_gSiteGuid;
        private Guid m_gWebGuid;
        public Guid m_gListGuid;
        /// <summary>
        /// Name of the content database; it is placed inside square brackets in every query text
        /// and in the sp_executesql command name, so all lookups for this item go to that database.
        /// </summary>
        private string m_sContentDB;
        public Guid m_gItemGuid;
        public string m_sDirName;
        public string m_sLeafName;

        /// <summary>
        /// Row id kept as text. An empty value makes GetVersions and GetVersionFromID return null
        /// without a query, and the other uses convert it to an int, so it must hold a decimal
        /// integer when those methods run.
        /// </summary>
        public string m_s_nDoclibRowId;
        public string m_s_nSize;
        public int m_nUIVersion; // receive from DocStreams table
        public string m_s_nDocFlags; // receive from DocStreams table
        public DateTime m_dtTimeLastModified;
        private short m_iSetupPathVersion;  // receive from DocStreams table
        /// <summary>
        /// A non-empty value makes GetFile build the file from in-memory values without querying.
        /// </summary>
        private string m_sSetupPath;  // receive from DocStreams table
        private string m_sSetupPathUser; // receive from DocStreams table 
        private string m_s_nVirusVendorID;  // receive from DocStreams table
        private string m_s_nVirusStatus; // receive from DocStreams table
        private string m_sVirusInfo; // receive from doc stream table only 
        private string m_sWelcomePageUrl; // receive from DocStreams table
        private string m_sWelcomePageParameters; // receive from DocStreams table
        /// <summary>
        /// Chooses between GetFile's two query paths when no setup path is set: true reads the
        /// stream row by item and level, false reads the version row by UI version.
        /// </summary>
        private bool m_bIsCurrentVersion; // receive from DocStreams table
        private bool m_bIsCurrent;
        private short m_iLevel;// receive from DocStreams table
        public string m_sCheckinComment; // receive from DocStreams table
        public string m_sUIVersionString; // receive from DocStreams table
        private Guid m_gParentId;
        /// <summary>
        /// Permission scope of the item; the user, group and role queries select RoleAssignment
        /// rows for this scope, and GetAttachments compares each attachment's ScopeId against it.
        /// </summary>
        private Guid m_gScopeId;
        private string m_sExtension;
        private string m_sExtensionForFile;
        public bool m_bHasUniquePermission;
        /// <summary>
        /// The initializer sets -1, which the parameterless constructor leaves in place; the long
        /// constructor overwrites it, and GetAttachments passes 0.
        /// </summary>
        public int m_nFileSystemObjectType = -1;
        public string m_sDisplayName = "";

        /// <summary>
        /// The fields from here to m_s_nCheckoutUserId are written in this class only by
        /// SetAllUserData.
        /// </summary>
        private int m_RowOrdinal;
        private string m_s_nAuthor;
        private string m_s_nEditor;
        public string m_s_dtCreated;
        private string m_sOrdering;
        public bool m_bHasAttachment;
        public int m_nModerationStatus;
        private string m_s_fItemOrder;
        private string m_s_nInstanceID;
        public Guid m_gGUID;
        public string m_sCopySource;
        public string m_s_bHasCopyDestinations;
        public string m_s_nWorkflowVersion;
        public string m_s_gWorkflowInstanceID;
        public string m_sContentType;
        public int m_nCalculatedVersion;
        private string m_s_nDraftOwnerId;
        private string m_s_nCheckoutUserId;
        /// <summary>
        /// Set true by GetAttachments on each item it creates and copied onto the file by GetFile.
        /// </summary>
        public bool m_bIsAttachment;

        /// <summary>
        /// Cache for GetFile, set on the first successful build and returned by every later call.
        /// </summary>
        private CvSPFile m_File;
        /// <summary>
        /// Cached by GetVersions. Each version holds its own copies of this item's CvSPField objects.
        /// </summary>
        private List<CvSPListItem> m_Items;

        /// <summary>
        /// Shared, not copied, with every version built by GetVersions, GetVersionFromID and
        /// GetVersionFromLabel.
        /// </summary>
        public CvSPList m_ParentList;

        /// <summary>
        /// Caches for GetAuthor and GetEditor; each is set only after exactly one UserInfo row was
        /// read.
        /// </summary>
        private CvSPUser m_Author;
        private CvSPUser m_Editor;
        /// <summary>
        /// Message of the most recent failure in any method of this item; successful calls do not
        /// clear it, so it is meaningful only right after a call reports failure.
        /// </summary>
        public string m_sError;
        /// <summary>
        /// This item's own field copies, filled by SetFieldValue; while null, SetFieldValue does
        /// nothing and GetField returns null.
        /// </summary>
        public List<CvSPField> m_Fields;
        /// <summary>
        /// Passed unchanged to the CDirectAccessQuery statement builders used for versions and
        /// attachments.
        /// </summary>
        public StringCollection m_sVariableFields;
    }
}
