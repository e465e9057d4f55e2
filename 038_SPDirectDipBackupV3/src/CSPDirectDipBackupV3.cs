/*
 * Produces backup records for SharePoint webs, lists, views, folders, list items, historical
 * document versions and web-part pages. Each record is an XML description encoded as UTF-16 and
 * preceded by its byte count, returned with the content bytes and an attribute string whose parts
 * are joined by a one-character separator. The caller first points the inherited fields at the
 * current web, list and item and sets one of the inherited kind flags (m_bIsWeb, m_bIsView,
 * m_bIsOtherList, m_bIsDocFromVersionHistory, m_bIsWebMetaDataFilesFolder). It then calls
 * BackupFolder or BackupItem, which route to the matching builder. Files at or above a size
 * threshold are not loaded whole: ReadFileDataInChunks streams them over HTTP through a stream
 * kept in a field between calls. A second group of public methods answers single lookups by GUID
 * through site, web and list objects cached in fields and reopened only when the requested ID
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using SPDirectDip;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Net;
using SPDocOfflineV3;
using SPDirectDipInterfaces;
using SPDirectDipBackupV3.Views;
using SPEncode = Microsoft.SharePoint.Utilities.SPEncode;

namespace SPDirectDipBackupV3
{


	/// <summary>
	/// Extends CSPDocOfflineV3, which supplies the current site, web, list, item, flag and
	/// configuration fields read throughout this class. It also implements ISPDirectDipBackup,
	/// whose three members at the end forward to the base class.
	/// </summary>
	public class CSPDirectDipBackupV3 : SPDocOfflineV3.CSPDocOfflineV3, SPDirectDipInterfaces.ISPDirectDipBackup
    {
        /// <summary>
        /// Holds the result of the latest SPEncodeString or SPDecodeString call; each call
        /// overwrites it.
        /// </summary>
        protected string m_sEncoded;
        /// <summary>
        /// Response stream of the HTTP download opened by ReadFileDataInChunks on its first call.
        /// Later calls keep reading from it until a read returns 0 bytes, which closes it, so only
        /// one chunked download can be in progress per instance.
        /// </summary>
        private System.IO.Stream m_FileInStream = null;

        /// <summary>
        /// Size in bytes at or above which BackupItem and BackupVersion download a file through
        /// ReadFileDataInChunks instead of loading it whole; set by Initialize.
        /// </summary>
        private long m_nLargeFileSizeThresholdVal;
        /// <summary>
        /// Reported by HasLargeAttachments; GetNextLargeAttachmentFileInfo clears it once the
        /// queues are drained.
        /// </summary>
        private bool m_bHasLargeAttachments = false;
		/// <summary>
		/// m_SPSite, m_SPWeb and m_SPList are shared by the GUID-based lookup methods
		/// (BackupWebPartsForDD, GetUserLoginName, GetUserFieldValue, GetCalculateFieldFormula).
		/// Each call reuses them when the requested GUIDs match their IDs and replaces them
		/// otherwise, so one call's objects serve the next.
		/// </summary>
		private Microsoft.SharePoint.SPSite m_SPSite=null;
		private Microsoft.SharePoint.SPWeb m_SPWeb=null;
		private Microsoft.SharePoint.SPList m_SPList=null;
		/// <summary>
		/// Proxy for the Views.asmx web service, kept between GetViewPropertiesUsingWebRequest
		/// calls and rebuilt when the web URL changes.
		/// </summary>
		private Views.Views m_ViewsService=null;
		/// <summary>
		/// Title of the last discussion-board folder item handled by BackupOtherListItem. Reply
		/// items processed afterwards reuse it as their display name, so it carries state from one
		/// call to the next.
		/// </summary>
		protected string m_sDiscussionBoardTopicTitle="";

        /// <summary>
        /// Parallel queues: entry i of the URL list belongs to entry i of the size list, and
        /// GetNextLargeAttachmentFileInfo removes index 0 from both together. Sizes must be stored
        /// as boxed long values, because they are read back with a (long) unboxing cast.
        /// </summary>
        private ArrayList m_alistLargeAttachmentFileUrls = new ArrayList();
        private ArrayList m_alistLargeAttachmentSize = new ArrayList();

        /// <summary>
        /// Holds the text of the latest date conversion; the date helpers overwrite it and return
        /// it.
        /// </summary>
        protected string m_sDateTime = "";

		/// <summary>
		/// Web opened by GetQuickLaunchProperty and reused while m_sQLFUrl matches the requested
		/// web URL, compared without regard to case.
		/// </summary>
		SPWeb m_SPQuickWeb = null;
		protected string  m_sQLFUrl = "";

        /// <summary>
        /// Win32 call that copies the value of key in section of the INI-style file at filePath
        /// into retVal, writing at most size characters and using def when the key is absent. It
        /// returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint="GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public CSPDirectDipBackupV3()
        {
            // With offline mode off, BackupVersion uses the chunked HTTP download for versions
            // whose size reaches the large-file threshold.
            m_bUseOffline = false;
        }

		/// <summary>
		/// Returns the result of the helper's GetSPConfig for sFile; sError is passed by reference
		/// so the helper can fill in the failure text.
		/// </summary>
		protected bool BuildCvSPMachine(string sFile, out string sError)
		{
			SPV3DirectDipHelper.DirectDipHelperClass helper=new SPV3DirectDipHelper.DirectDipHelperClass();
			sError = "";
			return helper.GetSPConfig(ref sError, sFile);
		}

        /// <summary>
        /// Prepares the environment in three steps that must all succeed, in order. It first builds
        /// the configuration for CvSPMachine.ini in the agent directory, then loads that file
        /// through the base class, and finally opens the SQL Server connection for the instance the
        /// base class read. The first failing step's message comes back in sError and the method
        /// returns false.
        /// </summary>
        protected override bool InitializeDirectDipEnv(out string sError)
        {
			string sFile;
			sFile = m_sAgentDirectory + "\\" + "CvSPMachine.ini";
			sError = "";
			if(!this.BuildCvSPMachine(sFile, out sError))
				return false;
			if(!base.SetConfigurationEnv(sFile, ref sError))
				return false;
            return SPDirectDip.CInitSQLServer.InitializeSQLServerConnection(m_sSQLServerInstance, out sError);
        }

        /// <summary>
        /// Returns true when the list is one of the built-in system lists, identified by both its
        /// title and its template; a title match with a different template returns false. For
        /// example 'Workflow History' with the WorkflowHistory template is filtered, but a generic
        /// list with the same title is not. Any exception leaves the result false.
        /// </summary>
        protected override bool FilterList(string sListTitle, CvSPListTemplateType listTemplate)
        {
            bool bIsSystemList = false;

            try
            {
                // Lower-casing the title makes 'USER INFORMATION LIST' and 'User Information List'
                // reach the same case.
                switch (sListTitle.ToLower())
                {
                    case "converted forms":
                        // This compares the template's string form with digits. Enum ToString
                        // returns bare digits only when the value has no named member, so this
                        // case and the one for '1210' match only in that situation.
                        if (listTemplate.ToString() == "10102")
                            bIsSystemList = true;
                        break;
                    case "reporting metadata":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "reporting templates":
                        if (listTemplate == CvSPListTemplateType.DocumentLibrary)
                            bIsSystemList = true;
                        break;
                    case "user information list":
                        if (listTemplate == CvSPListTemplateType.UserInformation)
                            bIsSystemList = true;
                        break;
                    case "workflow history":
                        if (listTemplate == CvSPListTemplateType.WorkflowHistory)
                            bIsSystemList = true;
                        break;
                    case "form templates":
                        if (listTemplate == CvSPListTemplateType.DocumentLibrary)
                            bIsSystemList = true;
                        break;
                    case "administrator tasks":
                        if (listTemplate == CvSPListTemplateType.AdminTasks)
                            bIsSystemList = true;
                        break;
                    case "content deployment jobs":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "content deployment paths":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "job reports":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "distribution groups":
                        if (listTemplate.ToString() == "1210")
                            bIsSystemList = true;
                        break;
                    case "resources":
                        if (listTemplate == CvSPListTemplateType.Links)
                            bIsSystemList = true;
                        break;
                    case "helpfold":
                        if (listTemplate == CvSPListTemplateType.DocumentLibrary)
                            bIsSystemList = true;
                        break;
                    case "migration profile list":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "cache profiles":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "content and structure reports":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "long running operation status":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "notification list":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "quick deploy items":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "relationships list":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "reusable content":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "variation labels":
                        if (listTemplate == CvSPListTemplateType.GenericList)
                            bIsSystemList = true;
                        break;
                    case "workflow tasks":
                        if (listTemplate == CvSPListTemplateType.Tasks)
                            bIsSystemList = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            return bIsSystemList;
        }

        /// <summary>
        /// Asks the helper to write the virtual server list to a fresh temporary file, then reads
        /// that file back into arrServers one line per server. Lines are appended, so entries
        /// already in arrServers stay. Returns 0 on success, and -1 when the helper reports failure
        /// or reading throws, with the exception text appended to errExceptionMsg.
        /// </summary>
        protected override int GetAllVirtualServers(ref string errExceptionMsg, ref ArrayList arrServers)
        {
            try
            {
                string sTempFile = "";
                GetTempFileName(ref errExceptionMsg, ref sTempFile, "", "", "", "");

                SPV3DirectDipHelper.DirectDipHelperClass helper = new SPV3DirectDipHelper.DirectDipHelperClass();
                // A false result from the helper becomes an exception carrying the helper's
                // message, which the catch below appends to errExceptionMsg.
                bool bRet=helper.GetSPVirtualServers(ref errExceptionMsg, sTempFile, true);
                if(bRet==false)
                    throw new Exception(errExceptionMsg);

                FileStream fileStream = new FileStream(sTempFile, FileMode.Open);
                StreamReader streamReader = new StreamReader(fileStream);

                // Peek returns -1 only at end of file, so every line, including an empty one, is
                // added.
                while (streamReader.Peek() >= 0)
                {
                    arrServers.Add(streamReader.ReadLine());
                }
                fileStream.Flush();
                fileStream.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = errExceptionMsg + e.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Locates the list item named by a backup file name and records it for BackupItem. The
        /// name is split on the first character of m_sAsciiSepFileNameVersionString: part 1 is the
        /// version label and part 2 the item's unique ID. For example a name, '2.0' and a GUID
        /// select version 2.0 of that item, while '-1' or an empty label selects the current item.
        /// On success modifyTime gets the chosen version's creation time and m_bIsOtherList is set,
        /// so the next BackupItem call goes to BackupOtherListItem.
        /// </summary>
        protected override int GetTimeInfoForListItem(ref string errExceptionMsg, ref DateTime modifyTime, string sFileName)
        {
            string sVersion = "";
            string sItemId = "";
            char[] delimiters = { m_sAsciiSepFileNameVersionString[0] };
            string[] strArrayTemp = sFileName.Split(delimiters);

            if (strArrayTemp.Length > 1)
            {
                sVersion = strArrayTemp[1];
            }
            if (strArrayTemp.Length > 2)
            {
                sItemId = strArrayTemp[2];
            }

            // The ID part must parse as a GUID. This constructor runs before the try, so a
            // malformed or absent ID throws to the caller instead of producing -1.
            System.Guid m_backupItemId = new Guid(sItemId);

            SPDirectDip.CvSPListItem listItem = null;
            SPDirectDip.CvSPListItem modifyListItem = null;
            try
            {
                listItem = m_otherList.GetListItem(m_backupItemId);
                // An ID that is not a plain item may be a folder, whose list-item form is used
                // instead. Failure in either lookup becomes an exception carrying the list's error
                // text, reported as -1.
                if (listItem == null)
                {
                    SPDirectDip.CvSPFolder subFolder = null;
                    if (!m_otherList.GetListSubFolder(m_backupItemId, out subFolder))
                        throw new Exception(m_otherList.GetError());
                    listItem = subFolder.GetFolderAsListItem();
                    if (listItem == null)
                        throw new Exception(m_otherList.GetError());
                }
                // Only a non-empty label other than '-1' asks for a specific version.
                if (sVersion.Length > 0 && sVersion.Trim().CompareTo("-1") != 0)
                    modifyListItem = listItem.GetVersionFromLabel(sVersion);
                else
                    modifyListItem = listItem;
            }
            catch (Exception e)
            {
                errExceptionMsg = string.Format("Failed to get the List Item : {0}", e.ToString());
                return -1;
            }
            // Convert.ToDateTime parses the stored creation-time text using the current culture.
            modifyTime = Convert.ToDateTime(modifyListItem.m_s_dtCreated);
            // m_nVersion is read later by BackupOtherListItem, which fetches this version again by
            // its ID.
            m_nVersion = modifyListItem.m_nUIVersion;
            m_OtherListItem = modifyListItem;
			m_bIsOtherList=true;
            return 0;
        }

        /// <summary>
        /// Master page galleries are accepted in addition to whatever the base class supports.
        /// </summary>
        protected override bool IsSupportedGallery(SPDirectDip.CvSPListTemplateType iType)
        {
            if(base.IsSupportedGallery(iType))
                return true;

            switch (iType)
            {
                case CvSPListTemplateType.MasterPageCatalog:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds the folder record for a list view: a fixed FolderMetaData text with type 'List
        /// View' and the SharePoint version, ended by a NUL character, encoded as UTF-16 and
        /// preceded by its byte count as a four-byte unsigned value. For example, if GetSPVersion
        /// returns 3 the text is 80 characters including the NUL. The record is then 4 + 160 = 164
        /// bytes, with the prefix holding 160.
        /// </summary>
        private int BackupView(ref string sErrExceptionMsg, ref byte[] folderData)
        {
            try
            {
                string refAttics = "<FolderMetaData><Type>List View</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                // The trailing NUL is encoded with the text and counted in the length prefix.
                refAttics += "\0";
                UnicodeEncoding convertFolder = new UnicodeEncoding();
                byte[] foldeValue = convertFolder.GetBytes(refAttics);

                byte[] folderLength = BitConverter.GetBytes((uint)foldeValue.Length);
                folderData = new byte[folderLength.Length + foldeValue.Length];
                folderLength.CopyTo(folderData, 0);
                foldeValue.CopyTo(folderData, folderLength.Length);

                foldeValue = null;
                folderLength = null;
            }
            catch (Exception e)
            {
                sErrExceptionMsg = sErrExceptionMsg + e.Message;
                return -1;
            }
            return 0;
        }


        /// <summary>
        /// Appends locale, collation and time zone unconditionally, and Time24, AdjustHijriDays and
        /// CalendarType only when their stored strings are non-empty. On failure it sets
        /// errExceptionMsg with the web URL and rethrows, so BackupWeb's catch turns the failure
        /// into a -1 result.
        /// </summary>
        protected virtual void GetRegionalSettings(ref string errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            try
            {
                xmlDataString.AppendFormat("<Locale>{0}</Locale>", m_CvSPWeb.m_nLocale.ToString());
                xmlDataString.AppendFormat("<Collation>{0}</Collation>", m_CvSPWeb.m_iCollation.ToString());
                if (m_CvSPWeb.m_s_bTime24.Length != 0)
                    xmlDataString.AppendFormat("<Time24>{0}</Time24>", m_CvSPWeb.m_s_bTime24);
                xmlDataString.AppendFormat("<TimeZone>{0}</TimeZone>", m_CvSPWeb.m_iTimeZone.ToString());
                if (m_CvSPWeb.m_s_iAdjustHijriDays.Length != 0)
                    xmlDataString.AppendFormat("<AdjustHijriDays>{0}</AdjustHijriDays>", m_CvSPWeb.m_s_iAdjustHijriDays);
                if (m_CvSPWeb.m_s_iCalendarType.Length != 0)
                    xmlDataString.AppendFormat("<CalendarType>{0}</CalendarType>", m_CvSPWeb.m_s_iCalendarType);
            }
            catch (Exception e)
            {
                string msg = string.Format("Error Reading Regional Settings information for website '{0}'.\n\n",
                                m_CvSPWeb.m_sFullUrl);
                errExceptionMsg = msg + e.ToString();
                throw e;
            }
        }

        /// <summary>
        /// Appends one numbered block per user with roles: HTML-encoded login, email, name and
        /// notes, then one RoleType element per role and a per-user role count, then TotalUsers.
        /// For example, user 0 with roles Read and Contribute yields User_0_RoleType_0,
        /// User_0_RoleType_1 and Total_User_0_RoleTypes of 2. Returns -1 with the exception text if
        /// the web cannot list its users; elements appended before a failure stay in the buffer.
        /// </summary>
        private int GetWebUsers(ref string errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            try
            {
                int nUserCount = 0;
                List<CvSPUser> users = null;
                if (!m_CvSPWeb.GetUsersWithRoles(out users))
                    throw new Exception(m_CvSPWeb.GetError());
                if (users != null)
                {
                    foreach (CvSPUser user in users)
                    {
                        // HTML encoding turns markup characters in these values into entities, so
                        // they stay inside their element.
                        xmlDataString.AppendFormat("<User_{0}_LoginName>{1}</User_{2}_LoginName>", nUserCount, SPEncode.HtmlEncode(user.m_sLogin), nUserCount);
                        xmlDataString.AppendFormat("<User_{0}_Email>{1}</User_{2}_Email>", nUserCount, SPEncode.HtmlEncode(user.m_sEmail), nUserCount);
                        xmlDataString.AppendFormat("<User_{0}_Name>{1}</User_{2}_Name>", nUserCount, SPEncode.HtmlEncode(user.m_sTitle), nUserCount);
                        xmlDataString.AppendFormat("<User_{0}_Notes>{1}</User_{2}_Notes>", nUserCount, SPEncode.HtmlEncode(user.m_sNotes), nUserCount);
                        int nRoles = 0;
                        foreach (CvSPRole role in user.m_listCvSPRole)
                        {
                            xmlDataString.AppendFormat("<User_{0}_RoleType_{1}>{2}</User_{3}_RoleType_{4}>", nUserCount, nRoles, role.m_sTitle, nUserCount, nRoles);
                            nRoles++;
                        }
                        xmlDataString.AppendFormat("<Total_User_{0}_RoleTypes>{1}</Total_User_{2}_RoleTypes>", nUserCount, nRoles, nUserCount);
                        nUserCount++;
                    }
                }
                xmlDataString.AppendFormat("<TotalUsers>{0}</TotalUsers>", nUserCount);
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Writes two numbered sections in order. The first lists groups, each with its owner and
        /// member logins, and ends with TotalGroups. The second lists roles, each with its
        /// permission masks, member users and member groups, and ends with TotalRoles. Indexes
        /// restart at 0 in each section and in each nested member list, so every Total element
        /// equals the number of entries written before it. Any exception returns -1 with its text
        /// and leaves the appended part in the buffer.
        /// </summary>
        private int GetWebPermissions(ref string errExceptionMsg, ref System.Text.StringBuilder xmlDataString)
        {
            try
            {
                int nGroupCount = 0;
                List<CvSPGroup> groups = null;
                if (!m_CvSPWeb.GetGroupsWithRolesAndUser(out groups))
                    throw new Exception(m_CvSPWeb.GetError());
                if (groups != null)
                {
                    foreach (CvSPGroup group in groups)
                    {
                        xmlDataString.AppendFormat("<Group_{0}_Description>{1}</Group_{2}_Description>", nGroupCount, SPEncode.HtmlEncode(group.m_sDescription), nGroupCount);
                        xmlDataString.AppendFormat("<Group_{0}_ID>{1}</Group_{2}_ID>", nGroupCount, group.m_nGroupId.ToString(), nGroupCount);
                        xmlDataString.AppendFormat("<Group_{0}_Name>{1}</Group_{2}_Name>", nGroupCount, SPEncode.HtmlEncode(group.m_sTitle), nGroupCount);
                        // The owner is tagged by kind: OwnerGroupID when the owner is a group and
                        // OwnerUser when it is a user. Both hold m_nOwner.
                        if (!group.m_bOwnerIsUser)
                            xmlDataString.AppendFormat("<Group_{0}_OwnerGroupID>{1}</Group_{2}_OwnerGroupID>", nGroupCount, group.m_nOwner, nGroupCount);
                        else
                            xmlDataString.AppendFormat("<Group_{0}_OwnerUser>{1}</Group_{2}_OwnerUser>", nGroupCount, group.m_nOwner, nGroupCount);
                        int nUserCount = 0;
                        if (group.m_listCvSPUser != null)
                        {
                            foreach (CvSPUser user in group.m_listCvSPUser)
                            {
                                xmlDataString.AppendFormat("<Group_{0}_User_{1}_LoginName>{2}</Group_{3}_User_{4}_LoginName>", nGroupCount, nUserCount, SPEncode.HtmlEncode(user.m_sLogin), nGroupCount, nUserCount);
                                nUserCount++;
                            }
                        }
                        xmlDataString.AppendFormat("<Total_Group_{0}_Users>{1}</Total_Group_{2}_Users>", nGroupCount, nUserCount, nGroupCount);
                        nGroupCount++;
                    }
                }
                xmlDataString.AppendFormat("<TotalGroups>{0}</TotalGroups>", nGroupCount);

                int nRoleCount = 0;
                List<CvSPRole> roles = m_CvSPWeb.GetRolesWithUsersAndGroups();
                if (roles != null)
                {
                    foreach (CvSPRole role in roles)
                    {
                        xmlDataString.AppendFormat("<Role_{0}_Description>{1}</Role_{2}_Description>", nRoleCount, SPEncode.HtmlEncode(role.m_sDescription), nRoleCount);
                        xmlDataString.AppendFormat("<Role_{0}_ID>{1}</Role_{2}_ID>", nRoleCount, role.m_nRoleId, nRoleCount);
                        xmlDataString.AppendFormat("<Role_{0}_Name>{1}</Role_{2}_Name>", nRoleCount, SPEncode.HtmlEncode(role.m_sTitle), nRoleCount);
                        xmlDataString.AppendFormat("<Role_{0}_PermissionMask>{1}</Role_{2}_PermissionMask>", nRoleCount, role.m_s_lPermMask, nRoleCount);
                        xmlDataString.AppendFormat("<Role_{0}_PermissionMaskDeny>{1}</Role_{2}_PermissionMaskDeny>", nRoleCount, role.m_s_lPermMaskDeny, nRoleCount);

                        int nUserCount = 0;
                        if (role.m_listCvSPUser != null)
                        {
                            foreach (CvSPUser user in role.m_listCvSPUser)
                            {
                                xmlDataString.AppendFormat("<Role_{0}_User_{1}_LoginName>{2}</Role_{3}_User_{4}_LoginName>", nRoleCount, nUserCount, SPEncode.HtmlEncode(user.m_sLogin), nRoleCount, nUserCount);
                                nUserCount++;
                            }
                        }
                        xmlDataString.AppendFormat("<Total_Role_{0}_Users>{1}</Total_Role_{2}_Users>", nRoleCount, nUserCount, nRoleCount);

                        int nGroupCount2 = 0;
                        if (role.m_listCvSPGroup != null)
                        {
                            foreach (CvSPGroup group in role.m_listCvSPGroup)
                            {
                                xmlDataString.AppendFormat("<Role_{0}_Group_{1}_Name>{2}</Role_{3}_Group_{4}_Name>", nRoleCount, nGroupCount2, SPEncode.HtmlEncode(group.m_sTitle), nRoleCount, nGroupCount2);
                                nGroupCount2++;
                            }
                        }
                        xmlDataString.AppendFormat("<Total_Role_{0}_Groups>{1}</Total_Role_{2}_Groups>", nRoleCount, nGroupCount2, nRoleCount);
                        nRoleCount++;
                    }
                }
                xmlDataString.AppendFormat("<TotalRoles>{0}</TotalRoles>", nRoleCount);
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Builds the folder record for a web. It holds URLs, name, title, description, access and
        /// template settings, regional settings, author, portal link, groups, roles and users, and
        /// is closed with a NUL and framed like the other folder records. Returns -1, with the web
        /// URL in the message, if any step outside the guarded author block throws.
        /// </summary>
        private int BackupWeb(ref string sErrExceptionMsg, ref byte[] folderData)
        {
            try
            {
                System.Text.StringBuilder xmlDataString = new System.Text.StringBuilder();
                string refAttics = "<FolderMetaData><Type>Web</Type>";
                xmlDataString.Append(refAttics);
                xmlDataString.AppendFormat("<Url>{0}</Url>", m_CvSPWeb.m_sFullUrl);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.AppendFormat("<ParentSiteUrl>{0}</ParentSiteUrl>", m_CvSPWeb.GetParentSite().m_sFullUrl);
                // The name is the text after the last '/' of the web's URL: '/sites/team/sub'
                // gives 'sub', and a URL without '/' is used whole because LastIndexOf returns -1.
                xmlDataString.AppendFormat("<Name>{0}</Name>", m_CvSPWeb.m_sUrl.Substring(m_CvSPWeb.m_sUrl.LastIndexOf('/') + 1));
                if (m_CvSPWeb.m_sTitle.Length != 0)
                    xmlDataString.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(m_CvSPWeb.m_sTitle));
                if (m_CvSPWeb.m_sDescription.Length != 0)
                    xmlDataString.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(m_CvSPWeb.m_sDescription));
                if (m_CvSPWeb.m_sAlternateHeaderUrl.Length != 0)
                    xmlDataString.AppendFormat("<AlternateHeader>{0}</AlternateHeader>", m_CvSPWeb.m_sAlternateHeaderUrl);
                // AnonymousState holds the text Enabled or Disabled.
                if (m_CvSPWeb.m_bAnonymousAccess)
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", "Enabled");
                else
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", "Disabled");
                if (m_CvSPWeb.m_nLocale.ToString() != null)
                    xmlDataString.AppendFormat("<CurrencyLocaleID>{0}</CurrencyLocaleID>", m_CvSPWeb.m_nLocale.ToString());
                xmlDataString.AppendFormat("<HasUniquePerm>{0}</HasUniquePerm>", m_CvSPWeb.HasUniquePermission().ToString());
                xmlDataString.AppendFormat("<Language>{0}</Language>", m_CvSPWeb.m_nLanguage.ToString());
                // WebTemplate holds the enum name for the template number, and WebTemplateId holds
                // the number itself.
                xmlDataString.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode(((CvSPWebTemplate)m_CvSPWeb.m_nWebTemplate).ToString()));
				xmlDataString.AppendFormat("<WebTemplateId>{0}</WebTemplateId>", m_CvSPWeb.m_nWebTemplate.ToString());
                refAttics = m_CvSPWeb.m_iProvisionConfig.ToString();
                xmlDataString.AppendFormat("<Configuration>{0}</Configuration>", refAttics);
                // GetRegionalSettings rethrows on failure, which ends this method through the
                // outer catch.
                GetRegionalSettings(ref sErrExceptionMsg, ref xmlDataString);
                if (m_CvSPWeb.m_sDefTheme.Length != 0)
                    xmlDataString.AppendFormat("<Theme>{0}</Theme>", m_CvSPWeb.m_sDefTheme);
                // Author details are optional: if reading them throws, elements written before the
                // throw remain and the rest are skipped, without failing the record.
                try
                {
                    xmlDataString.AppendFormat("<LoginName>{0}</LoginName>", m_CvSPWeb.GetWebAuthor().m_sLogin);
                    xmlDataString.AppendFormat("<DisplayName>{0}</DisplayName>", m_CvSPWeb.GetWebAuthor().m_sTitle);
                    xmlDataString.AppendFormat("<Email>{0}</Email>", m_CvSPWeb.GetWebAuthor().m_sEmail);
                }
                catch (Exception)
                {
                }
                if (m_CvSPWeb.m_sRequestAccessEmail != null)
                    xmlDataString.AppendFormat("<RequestAccessEmail>{0}</RequestAccessEmail>", m_CvSPWeb.m_sRequestAccessEmail);
                xmlDataString.AppendFormat("<IsRootWeb>{0}</IsRootWeb>", m_CvSPWeb.IsRootWeb().ToString());
                // Portal elements are written only when a portal web exists and both its URL and
                // title are non-empty.
                if (m_CvSPWeb.GetPortalWeb() != null)
                {
                    if (m_CvSPWeb.GetPortalWeb().m_sFullUrl != "" && m_CvSPWeb.GetPortalWeb().m_sTitle != "")
                    {
                        xmlDataString.AppendFormat("<PortalUrl>{0}</PortalUrl>", SPEncode.HtmlEncode(m_CvSPWeb.GetPortalWeb().m_sFullUrl));
                        xmlDataString.AppendFormat("<PortalName>{0}</PortalName>", SPEncode.HtmlEncode(m_CvSPWeb.GetPortalWeb().m_sTitle));
                    }
                }
                // These two return -1 on failure without throwing. The web record is still
                // produced with whatever they appended, and errExceptionMsg holds their exception
                // text.
                GetWebPermissions(ref sErrExceptionMsg, ref xmlDataString);
                GetWebUsers(ref sErrExceptionMsg, ref xmlDataString);
                xmlDataString.Append("</FolderMetaData>");
                xmlDataString.Append("\0");
                // The closing NUL is encoded with the text, and the four-byte prefix counts the
                // UTF-16 bytes including it.
                UnicodeEncoding convertFolder = new UnicodeEncoding();
                byte[] foldeValue = convertFolder.GetBytes(xmlDataString.ToString());
                byte[] folderLength = BitConverter.GetBytes((uint)foldeValue.Length);
                folderData = new byte[folderLength.Length + foldeValue.Length];
                folderLength.CopyTo(folderData, 0);
                foldeValue.CopyTo(folderData, folderLength.Length);
                foldeValue = null;
                folderLength = null;
            }
            catch (Exception e)
            {
                string msg = string.Format("Error backing up Web '{0}'.\n\n", m_CvSPWeb.m_sFullUrl);
                sErrExceptionMsg = msg + e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Backs up one historical version of a document. It asks the FPSEPublish object for that
        /// version's metadata at the virtual server URL followed by the item's folder and file
        /// name, and turns the meta_info entries of the reply into numbered Field elements. It then
        /// fetches the version's content, either whole or as the first chunk of an HTTP download
        /// when the size reaches the large-file threshold. Returns -1 on failure, 1 when the
        /// content is being streamed in chunks, and 0 otherwise; sUserSID receives the author's
        /// user ID.
        /// </summary>
        private int BackupVersion(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData, ref string sUserSID)
        {
            long fileNotFound=0;
            try
            {
                string version = m_CvSPListItemVersion.m_sUIVersionString;
                FPSEHandler.FPSEPublish cFPSEHandler = new FPSEHandler.FPSEPublish();
                string strUrl = m_CvSPVirtualServer.m_sUrl;
                strUrl += m_OtherListItem.m_sDirName + "/" + m_OtherListItem.m_sLeafName;
                // The version label is sent with a 'V' prefix, so label '3.0' is requested as
                // 'V3.0'.
                if (cFPSEHandler.GetDocVersionMetaData(strUrl, "V" + version))
                {
                    StringBuilder xmlDataString = new StringBuilder();
                    string refAttics = "<FileMetaData><VersionHistoryID>" + version + "</VersionHistoryID>";
                    xmlDataString.Append(refAttics);
                    xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                    xmlDataString.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_OtherListItem.m_sLeafName);
                    string ParentListType = "Document Library";
                    // Only the library types listed here can be backed up from version history.
                    // Any other current list type ends the method with -1 and the list's template
                    // name in the message.
                    switch (m_currentListType)
                    {
                        case (int)CvSPListTemplateType.DocumentLibrary:
                            ParentListType = "Document Library";
                            break;
                        case (int)CvSPListTemplateType.WebPageLibrary:
                            ParentListType = "Wiki Page Library";
                            break;
                        case (int)CvSPListTemplateType.TransMgmtLib:
                            ParentListType = "Translation Management Library";
                            break;
                        case (int)CvSPListTemplateType.SlideLibrary:
                            ParentListType = "Slide Library";
                            break;
                        case (int)CvSPListTemplateType.PagesLibrary:
                            ParentListType = "Pages Library";
                            break;
                        case (int)CvSPListTemplateType.ReportLibrary:
                            ParentListType = "Report Library";
                            break;
                        case (int)CvSPListTemplateType.DataConnectionLibrary:
                            ParentListType = "Data Connection Library";
                            break;
                        case (int)CvSPListTemplateType.PictureLibrary:
                            ParentListType = "Picture Library";
                            break;
                        case (int)CvSPListTemplateType.XMLForm:
                            ParentListType = "XmlForm Library";
                            break;
                        default:
                            ParentListType = ((CvSPListTemplateType)m_otherList.m_nServerTemplate).ToString();
                            errExceptionMsg = string.Format("Error: Version History backup isn't for List type '{0}'", ParentListType);
                            return -1;
                    }
                    xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", ParentListType);
                    xmlDataString.Append("<FileType>DocumentFromVersionHistory</FileType>");
                    // TimeCreated is the version's creation time, parsed and written in the
                    // current culture's format.
                    xmlDataString.AppendFormat("<TimeCreated>{0}</TimeCreated>", Convert.ToDateTime(m_CvSPListItemVersion.m_s_dtCreated));
                    // The author falls back to NOT_AVAILABLE when the version has none or reading
                    // it throws.
                    string sAuthor = "NOT_AVAILABLE";
                    try
                    {
                        if (m_CvSPListItemVersion.GetAuthor() != null)
                            sAuthor = m_CvSPListItemVersion.GetAuthor().m_sLogin;
                    }
                    catch (Exception)
                    {
                    }
                    xmlDataString.AppendFormat("<Author>{0}</Author>", sAuthor);
                    // The check-in comment is HTML-encoded and written only when present and
                    // non-empty.
                    if (m_CvSPListItemVersion.GetFile().m_sCheckinComment != null && m_CvSPListItemVersion.GetFile().m_sCheckinComment.Length != 0)
                        xmlDataString.AppendFormat("<CheckinComment>{0}</CheckinComment>", SPEncode.HtmlEncode(m_CvSPListItemVersion.GetFile().m_sCheckinComment));
                    // asciiString here is the one-character string made from this byte. It stands
                    // in for semicolons inside metadata values while the text is split on ';', and
                    // is turned back into ';' when each value is written.
                    byte[] byteArray = new byte[] { 0x14 };
                    Encoding encoding = System.Text.Encoding.ASCII;
                    char[] asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                    encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                    string asciiString = new string(asciiChars);
                    // Only the reply text before '</html>' is parsed; a reply without that tag
                    // ends the method with -1.
                    int nStringEnd = cFPSEHandler.ResponseStub.IndexOf("</html>");
                    string sMetaStr = "";
                    if (nStringEnd > -1)
                        sMetaStr = cFPSEHandler.ResponseStub.Substring(0, nStringEnd);
                    else
                    {
                        string msg2 = string.Format("Error backing version '{0}' of file '{1}'.\n\n",
                            m_CvSPListItemVersion.m_nUIVersion, m_CvSPListItemVersion.m_sLeafName);
                        errExceptionMsg = msg2 + "Cannot find proper HTML tags.";
                        return -1;
                    }
                    // Splitting on 'meta_info=' leaves the text before the first marker in element
                    // 0, which bFlag skips. Each later element is parsed as one metadata block.
                    string[] arrMetaInfo = System.Text.RegularExpressions.Regex.Split(sMetaStr, "meta_info=");
                    string strPatternCRLF = @"[\r\n]+";
                    bool bFlag = true;
                    foreach (string strVal in arrMetaInfo)
                    {
                        if (bFlag == false)
                        {
                            // Each block is reduced to plain lines. Tags are removed, existing
                            // runs of ';' become the placeholder character, and runs of CR/LF
                            // become ';', so splitting on ';' yields one entry per line.
                            string strMetaInfo1 = System.Text.RegularExpressions.Regex.Replace(strVal, @"\<.*?>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
                            string strMetaInfo2 = System.Text.RegularExpressions.Regex.Replace(strMetaInfo1, @"[;]+", asciiString);
                            string strMetaInfo3 = System.Text.RegularExpressions.Regex.Replace(strMetaInfo2, strPatternCRLF, ";");
                            string[] strMetaInfoArray = System.Text.RegularExpressions.Regex.Split(strMetaInfo3, ";");
                            // Names and values alternate, and a value is emitted at odd positions
                            // of the running count nIndex, paired with the entry before it.
                            // Tracing ';name1;val1;name2;val2' gives entries '', name1, val1,
                            // name2 and val2 at nIndex 1 to 5, so (name1,val1) and (name2,val2)
                            // are written at 3 and 5, and TotalFields is 2. A 'document_name='
                            // entry does not advance nIndex and resets bNameFlag, so it is skipped
                            // without shifting the pairing. Each block restarts nVal at 0 and ends
                            // with its own TotalFields.
                            bool bNameFlag = false;
                            string strName = "";
                            int nIndex = 0;
                            int nVal = 0;
                            foreach (string strVal1 in strMetaInfoArray)
                            {
                                nIndex++;
                                if (strVal1.StartsWith("document_name="))
                                {
                                    nIndex--;
                                    bNameFlag = false;
                                }
                                else
                                {
                                    if (bNameFlag == true && nIndex % 2 != 0)
                                    {
                                        xmlDataString.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", nVal, strName, nVal);
                                        xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nVal, strVal1.Replace(asciiString, ";"), nVal);
                                        nVal++;
                                    }
                                    bNameFlag = true;
                                    strName = strVal1;
                                }
                            }
                            xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", nVal.ToString());
                        }
                        bFlag = false;
                    }
                    xmlDataString.Append("</FileMetaData>");
                    // Unlike the folder records, this metadata text has no trailing NUL. It is
                    // still preceded by its UTF-16 byte count.
                    UnicodeEncoding convertString = new UnicodeEncoding();
                    byte[] stringValue = convertString.GetBytes(xmlDataString.ToString());
                    byte[] stringLength = BitConverter.GetBytes((uint)stringValue.Length);
                    fileMetaData = new byte[stringLength.Length + stringValue.Length];
                    stringLength.CopyTo(fileMetaData, 0);
                    stringValue.CopyTo(fileMetaData, stringLength.Length);

                    // Large versions are streamed: fileData receives only the first chunk of up to
                    // 51,200 bytes, the download stays open in m_FileInStream, and the method
                    // returns 1. The remaining chunks are read by further ReadFileDataInChunks
                    // calls on the open stream. A stream that yields nothing on the first read is
                    // reported as -1 with the URL.
                    if (!m_bUseOffline && Convert.ToInt32(m_CvSPListItemVersion.GetFile().m_s_nSize) >= m_nLargeFileSizeThresholdVal)
                    {
                        string fileUrl = strUrl.ToString();
                        int nRetVal = ReadFileDataInChunks(ref errExceptionMsg, ref fileData, ref fileUrl, true);
                        if (-1 == nRetVal)
                            return -1;
                        else if (1 == nRetVal)
                        {
                            errExceptionMsg = "Error reading file. Could not read data for file....[" + fileUrl + "]";
                            fileNotFound = 0;
                            return -1;
                        }
                        else
                            fileNotFound = 1;
                    }
                    else
                    {
                        m_CvSPListItemVersion.GetFile().GetFileContent(ref fileData);
                    }

                    // The attribute separator is the one-character string made from this byte. The
                    // result reads version, separator, author, separator, file name, separator,
                    // size.
                    byteArray = new byte[] { 0x12 };
                    encoding = System.Text.Encoding.ASCII;
                    asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                    encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                    asciiString = new string(asciiChars);
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                        version, asciiString, sAuthor,
                        asciiString, m_CvSPListItemVersion.GetFile().m_sName, asciiString, m_CvSPListItemVersion.GetFile().m_s_nSize);
                    // A missing author or a SharePoint error leaves sUserSID as the caller passed
                    // it.
                    try
                    {
                        sUserSID=m_CvSPListItemVersion.GetAuthor().m_nUserId.ToString();
                    }
                    catch (NullReferenceException nullRefEx)
                    {
                        nullRefEx.ToString();
                    }
                    catch (Microsoft.SharePoint.SPException spEx)
                    {
                        spEx.ToString();
                    }
                    byteArray = null;
                    asciiChars = null;
                    asciiString = null;
                    stringValue = null;
                    stringLength = null;
                    xmlDataString = null;
                }
                else
                {
                    string msg = string.Format("Error getting meta-data for version '{0}' of file '{1}'.\n\n",
                            version, strUrl);
                    errExceptionMsg = msg;
                    return -1;
                }
            }
            catch (Exception e)
            {
                string msg = string.Format("Error backing version '{0}' of file '{1}'.\n\n",
                        m_CvSPListItemVersion.m_nUIVersion, m_CvSPListItemVersion.m_sLeafName);
                errExceptionMsg = msg + e.ToString();
                return -1;
            }

            if (1 != fileNotFound)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Builds the record for a file in the web's meta-data folder. FileMetaData holds name,
        /// author, editor, size, folder URL, version and times, plus every shared web part on that
        /// page gathered by BackupWebParts, and fileData holds the file's full content.
        /// itemAttributes always carries the '!' marker after the version number.
        /// </summary>
        protected int BackupWebMetaDataFile(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            string sAuthor = "NOT_AVAILABLE";
            string sEditor = "NOT_AVAILABLE";

            // These author and editor lookups sit outside the try, so an exception from them
            // leaves this method instead of becoming -1.
            if (m_OtherListItem.GetAuthor() != null)
                sAuthor = m_OtherListItem.GetAuthor().m_sLogin;
            if (m_OtherListItem.GetEditor() != null)
                sEditor = m_OtherListItem.GetEditor().m_sLogin;

            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                string refAtt = "<FileMetaData><Name>" + m_OtherListItem.m_sLeafName + "</Name><Author>" + sAuthor + "</Author><ModifiedBy>" + sEditor + "</ModifiedBy><Size>" + m_OtherListItem.m_s_nSize + "</Size><ServerRelativeUrl>" + m_OtherListItem.m_sDirName + "</ServerRelativeUrl><Version>" + m_OtherListItem.m_nUIVersion.ToString() + "</Version><TimeCreated>" + (Convert.ToDateTime(m_OtherListItem.m_s_dtCreated)).ToString() + "</TimeCreated><TimeLastModified>" + m_OtherListItem.m_dtTimeLastModified + "</TimeLastModified>";
                xmlDataString.Append(refAtt);
                xmlDataString.Append("<ParentListType>WebMetaDataFolder</ParentListType>");
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.Append("<FileType>WebMetaDataDocument</FileType>");
                int nWebParts = 0;
                BackupWebParts(ref xmlDataString, ref nWebParts);
                xmlDataString.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", nWebParts);
                xmlDataString.Append("</FileMetaData>");
                UnicodeEncoding convertString = new UnicodeEncoding();
                byte[] stringValue = convertString.GetBytes(xmlDataString.ToString());
                byte[] stringLength = BitConverter.GetBytes((uint)stringValue.Length);
                fileMetaData = new byte[stringLength.Length + stringValue.Length];
                stringLength.CopyTo(fileMetaData, 0);
                stringValue.CopyTo(fileMetaData, stringLength.Length);
                // The whole file is loaded into memory; this record type does not use the chunked
                // download.
                m_OtherListItem.GetFile().GetFileContent(ref fileData);

                byte[] byteArray = new byte[] { 0x12 };
                Encoding encoding = System.Text.Encoding.ASCII;
                char[] asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                string asciiString = new string(asciiChars);
                itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}", m_OtherListItem.m_nUIVersion.ToString(), asciiString, sAuthor,
                                                    asciiString, m_OtherListItem.m_sLeafName, asciiString, m_OtherListItem.m_s_nSize);
                byteArray = null;
                asciiChars = null;
                asciiString = null;
                stringValue = null;
                stringLength = null;
                xmlDataString = null;
            }
            catch (Exception e)
            {
                string msg4 = "Error backing up web meta-data file.\n\n";
                errExceptionMsg = msg4 + e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Opens its own site and web from the current GUIDs and reads the shared-scope web part
        /// collection of the current item's page. For each part whose XML can be fetched it appends
        /// a WebPart_n_GUID element and an HTML-encoded WebPart_n_DATA element. Parts that fail are
        /// skipped without using an index, so indexes stay contiguous and nWebParts ends equal to
        /// the number written. If the collection cannot be read, nothing is appended and nWebParts
        /// keeps its value.
        /// </summary>
        private void BackupWebParts(ref System.Text.StringBuilder xmlDataString, ref int nWebParts)
        {
			SPSite spSite=new Microsoft.SharePoint.SPSite(m_CvSPSite.m_gSiteGuid);
			SPWeb spWeb=spSite.OpenWeb(m_CvSPWeb.m_gWebGuid);
            Microsoft.SharePoint.WebPartPages.SPWebPartCollection wpcol=null;
			try
			{
				// Only the shared scope is read, so per-user customisations of the page are not
				// included.
				wpcol=spWeb.GetWebPartCollection(m_OtherListItem.GetFile().m_sName,Microsoft.SharePoint.WebPartPages.Storage.Shared);
			}
			catch(Exception)
			{
				spWeb.Dispose();
				spSite.Dispose();
				return;
			}

            wpcol.Storage.ToString();

            // The page URL passed to the web service is the web URL, a slash and the file name.
            string strUrl = spWeb.Url + "/" + m_OtherListItem.GetFile().m_sName;
                foreach (Microsoft.SharePoint.WebPartPages.WebPart webpart in wpcol)
                {
                    string guidVal = webpart.StorageKey.ToString();
                    string webPartData = "";
                    try
                    {
                        webPartData = GetWebPart(guidVal, strUrl, spWeb);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    string xmlDataStringGUID = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>",
                               nWebParts, guidVal, nWebParts);
                    string webPartData1 = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>",
                               nWebParts, SPEncode.HtmlEncode(webPartData), nWebParts);

                    xmlDataString.Append(xmlDataStringGUID);
                    xmlDataString.Append(webPartData1);
                    nWebParts++;
                }
            // Both objects are opened by this method, so it disposes them on both exit paths.
            spWeb.Dispose();
            spSite.Dispose();
        }

		/// <summary>
		/// Produces the same elements as BackupWebParts for any page named by site and web GUIDs,
		/// returning the text and count instead of appending. Site and web are kept in m_SPSite and
		/// m_SPWeb and reopened only when the GUID strings differ from their IDs. The comparison
		/// uses Guid.ToString, so the arguments must be in its lowercase hyphenated form, or every
		/// call reopens them. Each part's encoded XML is also cached on disk, so later calls for
		/// the same site and part read the file instead of calling the web service.
		/// </summary>
		public int BackupWebPartsForDD(string sSiteGuid, string sWebGuid, string sFileName, out string sXmlDataString, out int nWebParts, out string sError)
		{
			sXmlDataString="";
			nWebParts=0;
			sError="";

			try
			{
				if(m_SPSite==null || m_SPSite.ID.ToString()!=sSiteGuid)
				{
					// Changing site first disposes the cached web, which belongs to the old site,
					// and nulls it so the next block opens a web in the new site.
					if(m_SPWeb!=null)
					{
						m_SPWeb.Dispose();
						m_SPWeb=null;
					}
					if(m_SPSite!=null)
						m_SPSite.Dispose();
					System.GC.Collect();
					m_SPSite=new SPSite(new Guid(sSiteGuid));
				}
				if(m_SPWeb==null || m_SPWeb.ID.ToString()!=sWebGuid)
				{
					if(m_SPWeb!=null)
						m_SPWeb.Dispose();
					System.GC.Collect();
					m_SPWeb=m_SPSite.OpenWeb(new Guid(sWebGuid));
				}
			}
			catch(Exception e)
			{
				sError=e.Message;
				if(e.InnerException!=null)
					sError=sError + "\n" + e.InnerException.ToString();
				return -1;
			}

			Microsoft.SharePoint.WebPartPages.SPWebPartCollection wpcol=null;
			try
			{
				wpcol=m_SPWeb.GetWebPartCollection(sFileName,Microsoft.SharePoint.WebPartPages.Storage.Shared);
			}
			catch(Exception e)
			{
				sError=e.Message;
				return -1;
			}
			// If any of the three objects is missing, the method returns -1 with a fixed message.
			if(m_SPSite==null || m_SPWeb==null || wpcol==null)
			{
				sError="Null Site/Web/WebpartCollection";
				return -1;
			}

            wpcol.Storage.ToString();

            string strUrl = m_SPWeb.Url + "/" + sFileName;
			StringBuilder xmlSB=new StringBuilder();
				foreach (Microsoft.SharePoint.WebPartPages.WebPart webpart in wpcol)
				{
					string guidVal = webpart.StorageKey.ToString();
					string webPartData = "";
					// Cache file path: the subclient directory, then 'WebPartXml_', the site GUID,
					// '_' and the web part's storage key. The file holds XML that is already
					// HTML-encoded, which is why cache hits are appended without encoding.
					string wpCacheFile=base.m_sSubClientDirectory;
					wpCacheFile=wpCacheFile + "\\";
					wpCacheFile=wpCacheFile + "WebPartXml_";
					wpCacheFile=wpCacheFile + sSiteGuid;
					wpCacheFile=wpCacheFile + "_";
					wpCacheFile=wpCacheFile + guidVal;
					if(File.Exists(wpCacheFile))
					{
						try
						{
							TextReader tr=new StreamReader(wpCacheFile);
							webPartData=tr.ReadToEnd();
							tr.Close();
						}
						catch(Exception e)
						{
							// A part whose cache file or service call fails is skipped and its
							// error kept in sError, while the method still returns 0. sError
							// therefore holds only the last such message.
							sError=e.Message;
							continue;
						}

					}
					else
					{
						try
						{
							// Service XML is HTML-encoded before caching, so fresh and cached text
							// reach the output in the same form.
							webPartData = GetWebPart(guidVal, strUrl, m_SPWeb);
							webPartData = SPEncode.HtmlEncode(webPartData);
							TextWriter tw=new StreamWriter(wpCacheFile);
							tw.Write(webPartData);
							tw.Flush();
							tw.Close();
						}
						catch(Exception e)
						{
							sError=e.Message;
							continue;
						}

					}
					// Empty XML, whether from the cache or the service, is skipped without using
					// an index.
					if(webPartData.Length==0)
						continue;

					string xmlDataStringGUID = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>",
							   nWebParts, guidVal, nWebParts);
					string webPartData1 = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>",
							   nWebParts, webPartData, nWebParts);

					xmlSB.Append(xmlDataStringGUID);
					xmlSB.Append(webPartData1);
					nWebParts++;
				}
			sXmlDataString=xmlSB.ToString();
			return 0;
		}

		public int BackupWebPart(string sWebURL, string sFileName, string sWebPartID, out string sXmlDataString,  out string sError)
		{
			sXmlDataString="";
			sError="";
			Uri webUri = null;
			try
			{
				webUri = new Uri(sWebURL);
				if (webUri.Scheme.ToLower() == Uri.UriSchemeHttps)
				{
					try
					{
						System.Net.ServicePointManager.ServerCertificateValidationCallback =
							new System.Net.Security.RemoteCertificateValidationCallback(this.myCertificateValidation);
					}
					catch { }
				}

			}
			catch(System.Web.Services.Protocols.SoapException e)
			{
				sError = e.Message;
				if(e.Detail!=null && e.Detail.InnerText!=null)
				{
					sError+="\n";
					sError+=e.Detail.InnerText;
				}
				return -1;
			}
			catch(Exception e)
			{
				sError=e.Message;
				if(e.InnerException!=null)
					sError=sError + e.InnerException.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Returns the login name of the site user with the given numeric ID, reusing or reopening
		/// m_SPSite and m_SPWeb by GUID as BackupWebPartsForDD does. Only opening the site and web
		/// is guarded; the user lookup sits outside the try, so its exceptions reach the caller.
		/// </summary>
		public int GetUserLoginName(string sSiteGuid, string sWebGuid, int Id, out string sLogin, out string sError)
		{
			sError="";
			sLogin="";

			try
			{
				if(m_SPSite==null || m_SPSite.ID.ToString()!=sSiteGuid)
				{
					if(m_SPSite!=null)
						m_SPSite.Dispose();
					m_SPSite=new SPSite(new Guid(sSiteGuid));
				}
				if(m_SPWeb==null || m_SPWeb.ID.ToString()!=sWebGuid)
				{
					if(m_SPWeb!=null)
						m_SPWeb.Dispose();
					m_SPWeb=m_SPSite.OpenWeb(new Guid(sWebGuid));
				}
			}
			catch(Exception e)
			{
				sError=e.Message;
				if(e.InnerException!=null)
					sError=sError + "\n" + e.InnerException.ToString();
				return -1;
			}

			SPUser spUser=m_SPWeb.SiteUsers.GetByID(Id);
			sLogin=spUser.LoginName;

			return 0;
		}

		/// <summary>
		/// Returns one item's field value as text, finding the item by its unique ID in the list
		/// given by GUID. The list is cached in m_SPList alongside the site and web and reloaded
		/// when its ID differs. A null field value makes ToString throw inside the try, so it comes
		/// back as -1 with the message rather than as an empty string.
		/// </summary>
		public int GetUserFieldValue(string sSiteGuid, string sWebGuid, string sListGuid, string sItemGuid, string sFieldDisplayName, out string sFieldValue, out string sError)
		{
			sFieldValue="";
			sError="";

			try
			{
				if(m_SPSite==null || m_SPSite.ID.ToString()!=sSiteGuid)
				{
					if(m_SPSite!=null)
						m_SPSite.Dispose();
					m_SPSite=new SPSite(new Guid(sSiteGuid));
				}
				if(m_SPWeb==null || m_SPWeb.ID.ToString()!=sWebGuid)
				{
					if(m_SPWeb!=null)
						m_SPWeb.Dispose();
					m_SPWeb=m_SPSite.OpenWeb(new Guid(sWebGuid));
				}
				if(m_SPList==null || m_SPList.ID.ToString()!=sListGuid)
				{
					m_SPList=m_SPWeb.Lists[new Guid(sListGuid)];
				}
				SPListItem item=m_SPList.GetItemByUniqueId(new Guid(sItemGuid));
                sFieldValue = item[sFieldDisplayName].ToString();
			}
			catch(Exception e)
			{
				sError=e.Message;
				if(e.InnerException!=null)
					sError=sError + "\n" + e.InnerException.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// Returns the formula of a calculated column found by display name in the list given by
		/// GUID. The lookup and cast run after the guarded block, so an unknown name or a column of
		/// another type throws to the caller.
		/// </summary>
		public int GetCalculateFieldFormula(string sSiteGuid, string sWebGuid, string sListGuid, string sDisplayName, out string sFormula,  out string sError)
		{
			sError="";
			sFormula="";

			try
			{
				if(m_SPSite==null || m_SPSite.ID.ToString()!=sSiteGuid)
				{
					if(m_SPSite!=null)
						m_SPSite.Dispose();
					m_SPSite=new SPSite(new Guid(sSiteGuid));
				}
				if(m_SPWeb==null || m_SPWeb.ID.ToString()!=sWebGuid)
				{
					if(m_SPWeb!=null)
						m_SPWeb.Dispose();
					m_SPWeb=m_SPSite.OpenWeb(new Guid(sWebGuid));
				}
			}
			catch(Exception e)
			{
				sError=e.Message;
				if(e.InnerException!=null)
					sError=sError + "\n" + e.InnerException.ToString();
				return -1;
			}

			SPList list=m_SPWeb.Lists[new Guid(sListGuid)];
			SPFieldCalculated field=(SPFieldCalculated)list.Fields[sDisplayName];
			sFormula=field.Formula;

			return 0;
		}

		public int GetContentTypesConfigured(string sSiteGuid, string sWebGuid, string sListGuid, int nFieldId, out string sContentTypes, out string sError)
		{
			sContentTypes="";
			sError="";
			return 0;
		}

		public int ParseFields(string sHexValue, out string sFields, out string errExceptionMsg)
		{
			sFields="";
			errExceptionMsg="";
			return 0;
		}

        /// <summary>
        /// Certificate callback for HTTPS web service calls: it accepts a certificate only when no
        /// SSL policy error was reported.
        /// </summary>
        public bool myCertificateValidation(object sender,System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain,System.Net.Security.SslPolicyErrors Errors)
        {
            return Errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Fetches a view's rendering definition through the web's Views.asmx service. It returns
        /// the outer XML of each known child element of the reply, plus the Scope attribute.
        /// Outputs start empty, so an element absent from the reply comes back as an empty string.
        /// Returns false with the SOAP detail text or exception message on failure.
        /// </summary>
        public bool GetViewPropertiesUsingWebRequest(string sWebURL, string sListName, string sViewGUID, out string sViewFields, out string sQuery, out string sRowLimit, out string sAggregations, out string sViewStyle, out string sGroupByHeader, out string sGroupByFooter, out string sViewHeader, out string sViewBody, out string sViewFooter, out string sViewEmpty, out string sScript, out string sPagedRowset, out string sPagedClientCallbackRowset, out string sPagedRecurrenceRowset, out string sToolbar, out string sScope, out string sError)
		{
			sViewFields = "";
			sQuery = "";
			sRowLimit = "";
			sAggregations = "";
			sViewStyle = "";
			sGroupByHeader = "";
			sGroupByFooter = "";
			sViewHeader = "";
			sViewBody = "";
			sViewFooter = "";
			sViewEmpty = "";
			sScript = "";
			sPagedRowset = "";
			sPagedClientCallbackRowset = "";
			sPagedRecurrenceRowset = "";
			sToolbar = "";
			sScope = "";
			sError = "";
            
            Uri webUri = null;

			XmlNode viewNode = null;


			try
			{
                webUri = new Uri(sWebURL);
                if (webUri.Scheme.ToLower() == Uri.UriSchemeHttps)
                {
                    try
                    {
                        // The callback is set on ServicePointManager, so it applies to every HTTPS
                        // request made by the process from then on.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback =
                            new System.Net.Security.RemoteCertificateValidationCallback(this.myCertificateValidation);
                    }
                    catch { }
                }
				// The proxy is built once and rebuilt only when the target URL changes; it
				// authenticates with the process's default credentials.
				if(m_ViewsService==null)
				{
					m_ViewsService = new Views.Views();
					m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
					m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
				}
				else if (m_ViewsService.Url != sWebURL + "/_vti_bin/Views.asmx")
				{
					m_ViewsService.Dispose();
					m_ViewsService = new Views.Views();
					m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
					m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
				}
				viewNode = m_ViewsService.GetViewHtml(sListName, sViewGUID);

				// Scope is optional in the reply; without it sScope stays empty.
				if(viewNode.Attributes["Scope"]!=null)
					sScope=viewNode.Attributes["Scope"].Value;

				// Child elements with other names are ignored, and if a name occurs twice the last
				// one wins.
				foreach (XmlNode xn in viewNode.ChildNodes)
				{
					switch(xn.Name)
					{
						case "ViewFields":
							sViewFields=xn.OuterXml;
							break;
						case "Query":
							sQuery=xn.OuterXml;
							break;
						case "RowLimit":
							sRowLimit=xn.OuterXml;
							break;
						case "Aggregations":
							sAggregations=xn.OuterXml;
							break;
						case "ViewStyle":
							sViewStyle=xn.OuterXml;
							break;
						case "GroupByHeader":
							sGroupByHeader=xn.OuterXml;
							break;
						case "GroupByFooter":
							sGroupByFooter=xn.OuterXml;
							break;
						case "ViewHeader":
							sViewHeader=xn.OuterXml;
							break;
						case "ViewBody":
							sViewBody=xn.OuterXml;
							break;
						case "ViewFooter":
							sViewFooter=xn.OuterXml;
							break;
						case "ViewEmpty":
							sViewEmpty=xn.OuterXml;
							break;
						case "Script":
							sScript=xn.OuterXml;
							break;
						case "PagedRowset":
							sPagedRowset=xn.OuterXml;
							break;
						case "PagedClientCallbackRowset":
							sPagedClientCallbackRowset=xn.OuterXml;
							break;
						case "PagedRecurrenceRowset":
							sPagedRecurrenceRowset=xn.OuterXml;
							break;
						case "Toolbar":
							sToolbar=xn.OuterXml;
							break;
					}
				}
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
				// For SOAP faults the detail text comes first when present, followed by the full
				// exception text.
				if(e.Detail!=null && e.Detail.InnerText!=null)
				{
					sError="\n" + e.Detail.InnerText + "\n";
				}
                sError = sError + e.ToString();
                return false;
            }
            catch (Exception e)
            {
                sError = e.Message;
                if (e.InnerException != null)
                    sError = sError + "\n" + e.InnerException.ToString();
                return false;
            }

            return true;
		}

        /// <summary>
        /// Asks the WebPartPages web service object bound to the given web for the XML of one
        /// shared-scope web part; guidVal must parse as a GUID.
        /// </summary>
        private string GetWebPart(string guidVal, String pageUrl, Microsoft.SharePoint.SPWeb web)
        {
			Microsoft.SharePoint.SoapServer.WebPartPagesWebService wPartPageService=new Microsoft.SharePoint.SoapServer.WebPartPagesWebService(web);
			Guid gWebPartId=new System.Guid(guidVal);
			return wPartPageService.GetWebPart(pageUrl,gWebPartId,Microsoft.SharePoint.WebPartPages.Storage.Shared);
        }

        /// <summary>
        /// Appends the document library's advanced settings. The send-to location is stored as
        /// 'name|url' and split at the first '|', so 'Archive|/sites/records' gives name 'Archive'
        /// and URL '/sites/records'. A value without '|' makes Substring throw; the exception is
        /// caught, so both send-to elements are left out.
        /// </summary>
        protected void GetDocLibAdvancedProperties(ref string xmlDataString, SPDirectDip.CvSPList docLibrary)
        {
            string sendTo = docLibrary.m_sSendToLocation;
            if (sendTo.Length != 0)
            {
                try
                {
                    xmlDataString += "<SendToLocationName>" + SPEncode.HtmlEncode(sendTo.Substring(0, sendTo.IndexOf('|'))) + "</SendToLocationName><SendToLocationUrl>" + SPEncode.HtmlEncode(sendTo.Substring(sendTo.IndexOf('|') + 1)) + "</SendToLocationUrl>";
                }
                catch (Exception)
                {
                }
            }
            // NoCrawl holds IsCrawl()'s result, and DefaultItemOpen holds the numeric value of the
            // default-open setting.
            xmlDataString += "<NoCrawl>" + docLibrary.IsCrawl().ToString() + "</NoCrawl><EnableFolderCreation>" + docLibrary.IsEnabledFolderCreation().ToString() + "</EnableFolderCreation><ContentTypesEnabled>" + docLibrary.IsAllowContentTypes().ToString() + "</ContentTypesEnabled><DefaultItemOpen>"+((int)docLibrary.IsDefaultItemOpenClientApplication()).ToString()+"</DefaultItemOpen>";
        }

        protected void GetListAdvancedProperties(ref string xmlDataString, SPDirectDip.CvSPList list)
        {
            xmlDataString += "<EnableFolderCreation>" + list.IsEnabledFolderCreation().ToString() + "</EnableFolderCreation><NoCrawl>" + list.IsCrawl().ToString() + "</NoCrawl><ContentTypesEnabled>" + list.IsAllowContentTypes().ToString() + "</ContentTypesEnabled>";
        }

        /// <summary>
        /// Audience targeting counts as enabled when the list has a Target_x0020_Audiences field. A
        /// lookup that throws ArgumentException or returns null gives False.
        /// </summary>
        protected void GetAudienceTargetingSetting(ref string xmlDataString, SPDirectDip.CvSPList list)
        {
            CvSPField myAudienceField = null;
            try
            {
                myAudienceField = list.GetField("Target_x0020_Audiences");
            }
            catch (ArgumentException)
            {
            }
            if (myAudienceField != null)
            {
                xmlDataString += "<EnableAudienceTargeting>True</EnableAudienceTargeting>";
                return;
            }
            xmlDataString += "<EnableAudienceTargeting>False</EnableAudienceTargeting>"; 
        }

        /// <summary>
        /// The first GetField call only probes for the audience field: if it throws
        /// ArgumentException the item has no targeting and nothing is written. Otherwise the value
        /// is written without encoding when it is non-null, and any other failure is ignored.
        /// </summary>
        protected void BackupAudienceList(ref System.Text.StringBuilder xmlDataString, ref SPDirectDip.CvSPListItem spLI)
        {
            try
            {
                spLI.GetField("Target_x0020_Audiences");
            }
            catch (ArgumentException)
            {
                return;
            }
            try
            {
                string audTargets = spLI.GetField("Target_x0020_Audiences").sValue;
                if (audTargets != null)
                    xmlDataString.AppendFormat("<TargetAudiences>{0}</TargetAudiences>", audTargets);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends a numbered description of each list column: title, internal name, description,
        /// type, default, flags, property XML and type-specific settings. It then writes
        /// TotalFields and adds the list's workflows through GetSPWorkFlows. Columns named
        /// ContentTypeId, without a display name, or with neither a static nor an internal name are
        /// skipped without using an index, so TotalFields matches the blocks written. Any exception
        /// returns -1 without a message, keeping only the columns already appended.
        /// </summary>
        private int GetUserDefinedListProperties(ref string errExceptionMsg, ref string xmlDataString, SPDirectDip.CvSPList list, int listType)
        {
            int nFields = 0;
            try
            {
                List<SPDirectDip.CvSPField> fields = list.GetListFields();
                if (fields != null)
                {
                    for (int ctr = 0; ctr < fields.Count; ctr++)
                    {
                        string fPropStr = "";
                        CvSPField field = fields[ctr];
                        if (field.sName == "ContentTypeId")
                            continue;
                        string sTitle = field.sDisplayName;
                        if (sTitle != null)
                        {
                            fPropStr = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", nFields, SPEncode.HtmlEncode(sTitle), nFields);
                            string sInternalName = field.sStaticName;
                            // The static name is preferred, with the internal name as the
                            // fallback.
                            if (sInternalName == null)
                            {
                                sInternalName = field.sName;
                                if (sInternalName == null)
                                    continue;
                            }
                            fPropStr += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", nFields, SPEncode.HtmlEncode(sInternalName), nFields);
                            string sDescription = field.sDescription;
                            if (sDescription != null)
                                fPropStr += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", nFields, SPEncode.HtmlEncode(sDescription), nFields);
                            string sType = field.sType;
                            if (sType != null)
                                fPropStr += string.Format("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", nFields, sType, nFields);
                            string sDefault = field.sDefault;
                            if (sDefault != null)
                                fPropStr += string.Format("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", nFields, sDefault, nFields);
                            string smpReq = field.bRequired.ToString();
                            if (smpReq != null)
                                fPropStr += string.Format("<Field_{0}_Required>{1}</Field_{2}_Required>", nFields, field.bRequired.ToString(), nFields);
                            string bReadOnly = field.bReadOnly.ToString();
                            if (bReadOnly != null)
                                fPropStr += string.Format("<Field_{0}_ReadOnly>{1}</Field_{2}_ReadOnly>", nFields, field.bReadOnly.ToString(), nFields);
                            string defFormula = field.sDefaultFormula;
                            if (defFormula != null)
                                fPropStr += string.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", nFields, field.sDefaultFormula, nFields);
                            string defRowOrd = field.sRowOrdinal;
                            if (defRowOrd != null)
                                fPropStr += string.Format("<Field_{0}RowOrdinal>{1}</Field_{2}RowOrdinal>", nFields, field.sRowOrdinal, nFields);

                            string defFieldPropStr = field.sFieldPropertyXml;
                            if (defFieldPropStr != null)
                                fPropStr += string.Format("<Field_{0}_PropertiesXml>{1}</Field_{2}_PropertiesXml>", nFields, field.sFieldPropertyXml, nFields);

                            // Choice columns list each choice HTML-encoded, then TotalChoices. The
                            // postfix i++ writes the count before incrementing, so three choices
                            // give Field_n_Choice_0 to _2 and TotalChoices 3. EditFormat is
                            // written only when the choice collection is non-null.
                            if (sType == "Choice" || sType == "MultiChoice")
                            {
                                CvSPFieldChoice choiceField = (CvSPFieldChoice)field;
                                if (choiceField.Choices != null)
                                    fPropStr += string.Format("<Field_{0}_EditFormat >{1}</Field_{2}_EditFormat>", nFields, choiceField.sFormat, nFields);
                                string fillinChoice = choiceField.bFillInChoice.ToString();
                                if (fillinChoice != null)
                                    fPropStr += string.Format("<Field_{0}_FillInChoice >{1}</Field_{2}_FillInChoice>", nFields, choiceField.bFillInChoice.ToString(), nFields);
                                StringCollection choices = choiceField.Choices;
                                int i;
                                for (i = 0; i < choices.Count; i++)
                                {
                                    fPropStr += string.Format("<Field_{0}_Choice_{1}>{2}</Field_{3}_Choice_{4}>", nFields, i, SPEncode.HtmlEncode(choices[i]), nFields, i);
                                }
                                fPropStr += string.Format("<Field_{0}_TotalChoices>{1}</Field_{2}_TotalChoices>", nFields, i++, nFields);
                            }

                            if (sType == "URL")
                            {
                                CvSPFieldLink urlField = (CvSPFieldLink)field;
                                if ( urlField.sFormat != null )
                                    fPropStr += string.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", nFields, urlField.sFormat, nFields);
                            }
                            // Lookup columns record the shown field, the target list GUID, and the
                            // multi-value and unlimited-length flags.
                            if (sType == "Lookup")
                            {
                                CvSPFieldLookup lookupField = (CvSPFieldLookup)field;
                                if (lookupField.sShowField != null)
                                    fPropStr += string.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", nFields, lookupField.sShowField, nFields);
                                if (lookupField.gList.ToString() != null)
                                    fPropStr += string.Format("<Field_{0}_LookupList>{1}</Field_{2}_LookupList>", nFields, lookupField.gList.ToString(), nFields);
                                string sMulti = lookupField.bMulti.ToString();
                                if (sMulti != null)
                                    fPropStr += string.Format("<Field_{0}_AllowMultiple>{1}</Field_{2}_AllowMultiple>", nFields, lookupField.bMulti.ToString(), nFields);
                                string sUnlimitedLen = lookupField.bUnlimitedLengthInDocumentLibrary.ToString();
                                if (sUnlimitedLen != null)
                                    fPropStr += string.Format("<Field_{0}_UnlmitedLength>{1}</Field_{2}_UnlmitedLength>", nFields, lookupField.bUnlimitedLengthInDocumentLibrary.ToString(), nFields);
                            }
                            // Calculated columns record the formula, the locale ID under the
                            // Currency element, the date format, the output type and the
                            // percentage flag. They then list each referenced field and the count
                            // of those fields, counted the same way as choices.
                            if (sType == "Calculated")
                            {
                                CvSPFieldCalculated calField = (CvSPFieldCalculated)field;
                                if (calField.sFormula != null)
                                    fPropStr += string.Format("<Field_{0}_Formula>{1}</Field_{2}_Formula>", nFields, calField.sFormula, nFields);
                                if (calField.nLCID.ToString() != null)
                                    fPropStr += string.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", nFields, calField.nLCID.ToString(), nFields);
                                if (calField.sFormat != null)
                                    fPropStr += string.Format("<Field_{0}_DateFormat>{1}</Field_{2}_DateFormat>", nFields, calField.sFormat, nFields);
                                if (calField.sResultType != null)
                                    fPropStr += string.Format("<Field_{0}_OutputType>{1}</Field_{2}_OutputType>", nFields, calField.sResultType, nFields);
                                string sPercentage = calField.bPercentage.ToString();
                                if (sPercentage != null)
                                    fPropStr += string.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", nFields, calField.bPercentage.ToString(), nFields);
                                StringCollection fieldRefsCol = calField.FieldRefs;
                                int cnt;
                                for (cnt = 0; cnt < fieldRefsCol.Count; cnt++)
                                {
                                    fPropStr += string.Format("<Field_{0}_FieldRef_{1}>{2}</Field_{3}_FieldRef_{4}>", nFields, cnt, SPEncode.HtmlEncode(fieldRefsCol[cnt]), nFields, cnt);
                                }
                                fPropStr += string.Format("<Field_{0}_TotalFieldRef>{1}</Field_{2}_TotalFieldRef>", nFields, cnt++, nFields);
                            }
                            // Currency and Number columns store minimum and maximum only in plain
                            // decimal form. Currency adds its locale ID and Number its percentage
                            // flag.
                            if (sType == "Currency")
                            {
                                CvSPFieldCurrency curField = (CvSPFieldCurrency)field;
                                string s1 = curField.nLCID.ToString();
                                if (s1 != null)
                                    fPropStr += string.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", nFields, curField.nLCID.ToString(), nFields);
                                string minVal = curField.dMin.ToString();
                                if (minVal != null)
                                {
                                    // double.ToString switches to exponent form for very large or
                                    // small values, for example double.MaxValue gives
                                    // '1.79769313486232E+308'. Such bounds are left out, so only
                                    // plain decimals are stored.
                                    if (minVal.IndexOf("E") == -1)//don't store scientific notation
                                        fPropStr += string.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", nFields, minVal, nFields);
                                }
                                string maxVal = curField.dMax.ToString();
                                if (maxVal != null)
                                {
                                    if (maxVal.IndexOf("E") == -1)//don't store scientific notation
                                        fPropStr += string.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", nFields, maxVal, nFields);
                                }
                            }
                            if (sType == "Number")
                            {
                                CvSPFieldNumber numField = (CvSPFieldNumber)field;
                                string minVal = numField.dMin.ToString();
                                if (minVal != null)
                                {
                                    if (minVal.IndexOf("E") == -1)//don't store scientific notation
                                        fPropStr += string.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", nFields, minVal, nFields);
                                }
                                string maxVal = numField.dMax.ToString();
                                if (maxVal != null)
                                {
                                    if (maxVal.IndexOf("E") == -1)//don't store scientific notation
                                        fPropStr += string.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", nFields, maxVal, nFields);
                                }
                                string sPercentage = numField.bPercentage.ToString();
                                if (sPercentage != null)
                                    fPropStr += string.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>", nFields, numField.bPercentage.ToString(), nFields);
                            }
                            if (sType == "Text")
                            {
                                // Text columns record MaxLength only when it is non-zero.
                                CvSPFieldText textField = (CvSPFieldText)field;
                                if (textField.nMaxLength != 0)
                                    fPropStr += string.Format("<Field_{0}_MaxLength>{1}</Field_{2}_MaxLength>", nFields, textField.nMaxLength.ToString(), nFields);
                            }
                            // Note columns always record the line count. Rich-text, mode,
                            // unlimited-length and append-only settings follow only for multi-line
                            // fields, with the mode stored as its integer value.
                            if (sType == "Note")
                            {
                                CvSPFieldNote noteField = (CvSPFieldNote)field;
                                if (noteField.nNumLines.ToString() != null)
                                    fPropStr += string.Format("<Field_{0}_NumberOfLines>{1}</Field_{2}_NumberOfLines>", nFields, noteField.nNumLines, nFields);
                                if (noteField.bMultiLineField)
                                {
                                    fPropStr += string.Format("<Field_{0}_IsRichText>{1}</Field_{2}_IsRichText>", nFields, noteField.bIsRichText.ToString(), nFields);
                                    int nRTFMode = Convert.ToInt32(noteField.cvRichTextMode);
                                    fPropStr += string.Format("<Field_{0}_RichTextMode>{1}</Field_{2}_RichTextMode>", nFields, nRTFMode.ToString(), nFields);
                                    fPropStr += string.Format("<Field_{0}_UnlmitedLength>{1}</Field_{2}_UnlmitedLength>", nFields, noteField.bUnlimitedLengthInDocumentLibrary.ToString(), nFields);
                                    fPropStr += string.Format("<Field_{0}_AppendOnly>{1}</Field_{2}_AppendOnly>", nFields, noteField.bAppendOnly.ToString(), nFields);
                                }
                            }
                            if (sType == "DateTime")
                            {
                                CvSPFieldDateTime dtField = (CvSPFieldDateTime)field;
                                // A DateTime column without a format makes ToString on the null
                                // format throw; the catch then just leaves DisplayFormat out.
                                try
                                {
                                    string sFormat = dtField.sFormat.ToString();
                                    if (sFormat != null)
                                        fPropStr += string.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", nFields, sFormat, nFields);
                                }
                                catch (Exception ex2)
                                {
                                    ex2.ToString();
                                }
                            }
                            // Person-or-group columns record multi-value, shown field, selection
                            // mode and selection scope.
                            if (sType == "User")
                            {
                                CvSPFieldPersonOrGroup uField = (CvSPFieldPersonOrGroup)field;
                                string uMulti = uField.bMulti.ToString();
                                if (uMulti != null)
                                    fPropStr += string.Format("<Field_{0}_Mult>{1}</Field_{2}_Mult>", nFields, uField.bMulti.ToString(), nFields);
                                if (uField.sShowField != null)
                                    fPropStr += string.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", nFields, uField.sShowField, nFields);
                                if (uField.sUserSelectionMode != null)
                                    fPropStr += string.Format("<Field_{0}_UserSelectionMode>{1}</Field_{2}_UserSelectionMode>", nFields, uField.sUserSelectionMode, nFields);
                                if (uField.nUserSelectionScope.ToString() != null)
                                    fPropStr += string.Format("<Field_{0}_SelectionGroup>{1}</Field_{2}_SelectionGroup>", nFields, uField.nUserSelectionScope.ToString(), nFields);
                            }
                            // The counter advances and the block is appended only after the whole
                            // column has been described, so an exception never leaves half a
                            // column in the output.
                            nFields++;
                            xmlDataString += fPropStr;
                        }
                    }
                }
                xmlDataString += "<TotalFields>";
                xmlDataString += nFields.ToString();
                xmlDataString += "</TotalFields>";

                // Add Workflow related XML 
                GetSPWorkFlows(ref errExceptionMsg, ref xmlDataString, list); 
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Appends one numbered WorkFlow block per workflow association, then TotalWorkFlows. Each
        /// block holds the title, internal name and template, the description and the task and
        /// history list titles when non-empty, and the three start flags. An exception ends the
        /// method silently, keeping the completed blocks but without the TotalWorkFlows element.
        /// </summary>
        private void GetSPWorkFlows(ref string errExceptionMsg, ref string xmlDataString, SPDirectDip.CvSPList list)
        {
            try
            {
                int nFields = 0;
                List<SPDirectDip.CvSPWorkflowAssociation> fields = list.GetWorkflows(); 
                if (fields != null)
                {
                    foreach (SPDirectDip.CvSPWorkflowAssociation field in fields)
                    {
                        string fPropStr = ""; 
   						fPropStr = string.Format("<WorkFlow_{0}_Title>{1}</WorkFlow_{2}_Title>", nFields, SPEncode.HtmlEncode(field.m_sName), nFields);
						fPropStr += string.Format("<WorkFlow_{0}_InternalName>{1}</WorkFlow_{2}_InternalName>", nFields, SPEncode.HtmlEncode(field.m_sInternalName), nFields);
						fPropStr += string.Format("<WorkFlow_{0}_Template>{1}</WorkFlow_{2}_Template>", nFields, SPEncode.HtmlEncode(field.m_sTemplateName), nFields);						
						string sDescription = ""; 
						try
						{
							sDescription = field.m_sDescription;
							if (sDescription != "")
								fPropStr += string.Format("<WorkFlow_{0}_Description>{1}</WorkFlow_{2}_Description>", nFields, SPEncode.HtmlEncode(sDescription), nFields);
						}
						catch
						{
						}
						string sTaskTitle = "";
						try
						{
							sTaskTitle = field.m_sTaskTitle; 
							if (sTaskTitle != "")
								fPropStr += string.Format("<WorkFlow_{0}_TaskListTitle>{1}</WorkFlow_{2}_TaskListTitle>", nFields, SPEncode.HtmlEncode(sTaskTitle), nFields);
						}
						catch
						{
						}
						string sHistory = "";
						try
						{
							sHistory = field.m_sHistoryTitle; 
							if (sHistory != "")
								fPropStr += string.Format("<WorkFlow_{0}_HistoryListTitle>{1}</WorkFlow_{2}_HistoryListTitle>", nFields, SPEncode.HtmlEncode(sHistory), nFields);
						}
						catch
						{
						}
						fPropStr += string.Format("<WorkFlow_{0}_AllowManual>{1}</WorkFlow_{2}_AllowManual>", nFields, field.m_bAllowManual.ToString(), nFields);
						fPropStr += string.Format("<WorkFlow_{0}_AutoStartChange>{1}</WorkFlow_{2}_AutoStartChange>", nFields, field.m_bAutoStartChange.ToString(), nFields);
						fPropStr += string.Format("<WorkFlow_{0}_AutoStartCreate>{1}</WorkFlow_{2}_AutoStartCreate>", nFields, field.m_bAutoStartCreate.ToString(), nFields);
						
                        nFields++;
                        xmlDataString += fPropStr;
                    }
                }
                xmlDataString += "<TotalWorkFlows>";
                xmlDataString += nFields.ToString();
                xmlDataString += "</TotalWorkFlows>";
            }
            catch
            {
            }
            return;
        }

        /// <summary>
        /// Case-insensitive check against the ten field types whose values BackupItem writes: Text,
        /// Number, Boolean, DateTime, URL, Lookup, Note, MultiChoice, Choice and Currency. sType
        /// must not be null.
        /// </summary>
        protected bool IsSupportedProppertyType(string sType)
        {
            if (sType.ToUpper() == "TEXT")
                return true;
            if (sType.ToUpper() == "NUMBER")
                return true;
            if (sType.ToUpper() == "BOOLEAN")
                return true;
            if (sType.ToUpper() == "DATETIME")
                return true;
            if (sType.ToUpper() == "URL")
                return true;
            if (sType.ToUpper() == "LOOKUP")
                return true;
            if (sType.ToUpper() == "NOTE")
                return true;
            if (sType.ToUpper() == "MULTICHOICE")
                return true;
             if (sType.ToUpper() == "CHOICE")
                return true;
            if (sType.ToUpper() == "CURRENCY")
                return true;
            return false;
        }

        /// <summary>
        /// Builds the item record for a list view. fileMetaData is the length-prefixed UTF-16
        /// FileMetaData XML with the view's title, ID, paging, flags, type and fields. fileData is
        /// a run of nine length-prefixed UTF-16 sections in fixed order: aggregations,
        /// row-limit-exceeded text, formats, query, body, header, footer, empty text and toolbar.
        /// An absent or empty section is written as a bare four-byte zero. Returns -1 when the view
        /// fields cannot be loaded, the title is null, or anything throws.
        /// </summary>
        private int BackupView(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            try
            {
				StringBuilder xmlDataString = new StringBuilder();
                string refAttics="";
                // PopulateViewFields must run first, because it fills the view properties read
                // below. Its failure becomes an exception carrying the view's error text.
                if (!m_CvSPView.PopulateViewFields())
                {
                    throw new Exception(m_CvSPView.m_sError);
                }

                // ParentListType is the enum name of the view's parent list template.
                refAttics = "<FileMetaData><ParentListType>" + ((CvSPListTemplateType)m_CvSPView.m_ParentList.m_nServerTemplate).ToString() + "</ParentListType>";
                xmlDataString.Append(refAttics);
                xmlDataString.Append("<FileType>View</FileType>");
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                refAttics = m_CvSPView.m_sViewName;
                if (refAttics != null)
                {
                    xmlDataString.AppendFormat("<Title>{0}</Title>", refAttics);
                }
                else
                {
                    errExceptionMsg = "Null 'Title' property";
                    return -1;
                }
                if (m_CvSPView.m_gViewGuid.ToString() != null)
                    xmlDataString.AppendFormat("<ID>{0}</ID>", m_CvSPView.m_gViewGuid.ToString());
                if (m_CvSPView.m_s_bIsPaged != null)
                    xmlDataString.AppendFormat("<Paged>{0}</Paged>", m_CvSPView.m_s_bIsPaged);
                if (m_CvSPView.m_s_nRowLimit != null)
                    xmlDataString.AppendFormat("<RowLimit>{0}</RowLimit>", m_CvSPView.m_s_nRowLimit);
                xmlDataString.AppendFormat("<DefaultView>{0}</DefaultView>", m_CvSPView.IsDefaultView().ToString());
                xmlDataString.AppendFormat("<PersonalView>{0}</PersonalView>", m_CvSPView.IsPersonalView().ToString());
                refAttics = m_CvSPView.GetViewType().ToString();
                // The Type element is left out when the view type is Unknow.
                if (refAttics != CvSPViewtype.Unknow.ToString())
                    xmlDataString.AppendFormat("<Type>{0}</Type>", refAttics);
                if (m_CvSPView.m_bAggregationStatus.ToString() != null)
                    xmlDataString.AppendFormat("<AggregationsStatus>{0}</AggregationsStatus>", m_CvSPView.m_bAggregationStatus.ToString());

                StringCollection viewFields = m_CvSPView.m_ViewFieldsStringCollection;
                int nLoop = 0;
                if (m_CvSPView.m_ViewFieldsStringCollection != null)
                {
                    for (nLoop = 0; nLoop < viewFields.Count; nLoop++)
                        xmlDataString.AppendFormat("<ViewField_{0}>{1}</ViewField_{2}>", nLoop, SPEncode.HtmlEncode(viewFields[nLoop]), nLoop);
                    viewFields.Clear();
                }
                // nLoop equals the number of view fields written, or 0 when the collection is
                // null; the postfix increment does not change the value written.
                xmlDataString.AppendFormat("<TotalViewFields>{0}</TotalViewFields>", nLoop++);
                xmlDataString.Append("</FileMetaData>");

                //AttributeRecordAggregation
                ulong dataAllocSize = 0;
                byte[] aggregationLength = null;
                byte[] aggregationValue = null;
                byte[] rowLimitExceededString = null;
                byte[] rowLimitExceededLength = null;
                byte[] formatsString = null;
                byte[] formatsLength = null;
                byte[] queryString = null;
                byte[] queryLength = null;
                byte[] viewBodyString = null;
                byte[] viewBodyLength = null;
                byte[] viewHeaderString = null;
                byte[] viewHeaderLength = null;
                byte[] viewFooterString = null;
                byte[] viewFooterLength = null;
                byte[] viewEmptyString = null;
                byte[] viewEmptyLength = null;
                byte[] viewToolbarString = null;
                byte[] viewToolbarLength = null;

                // dataAllocSize adds four bytes per section plus the encoded size of each section
                // present. For example, with only a query of 8 characters it is 9 × 4 + 16 = 52
                // bytes.
                if (m_CvSPView.m_bAggregationStatus.ToString() != null && true == m_CvSPView.m_bAggregationStatus && null != m_CvSPView.m_sAggregatioinStringCollection)
                {
                    aggregationValue = new UnicodeEncoding().GetBytes(m_CvSPView.m_sAggregatioinStringCollection.ToString());
                    aggregationLength = BitConverter.GetBytes((uint)aggregationValue.Length);
                    dataAllocSize += (ulong)(aggregationValue.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                if (m_CvSPView.m_sRowLimitExceeded != null && m_CvSPView.m_sRowLimitExceeded.Length > 0)
                {
                    rowLimitExceededString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sRowLimitExceeded);
                    rowLimitExceededLength = BitConverter.GetBytes((uint)rowLimitExceededString.Length);
                    dataAllocSize += (ulong)(rowLimitExceededString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordFormats
                if (m_CvSPView.m_sFormats != null && m_CvSPView.m_sFormats.Length > 0)
                {
                    formatsString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sFormats);
                    formatsLength = BitConverter.GetBytes((uint)formatsString.Length);
                    dataAllocSize += (ulong)(formatsString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordQuery
                if (m_CvSPView.m_sQuery != null && m_CvSPView.m_sQuery.Length > 0)
                {
                    queryString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sQuery);
                    queryLength = BitConverter.GetBytes((uint)queryString.Length);
                    dataAllocSize += (ulong)(queryString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordViewBody
                if (m_CvSPView.m_sViewBody != null && m_CvSPView.m_sViewBody.Length > 0)
                {
                    viewBodyString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sViewBody);
                    viewBodyLength = BitConverter.GetBytes((uint)viewBodyString.Length);
                    dataAllocSize += (ulong)(viewBodyString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordViewHeader
                if (m_CvSPView.m_sViewHeader != null && m_CvSPView.m_sViewHeader.Length > 0)
                {
                    viewHeaderString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sViewHeader);
                    viewHeaderLength = BitConverter.GetBytes((uint)viewHeaderString.Length);
                    dataAllocSize += (ulong)(viewHeaderString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordViewFooter
                if (m_CvSPView.m_sViewFooter != null && m_CvSPView.m_sViewFooter.Length > 0)
                {
                    viewFooterString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sViewFooter);
                    viewFooterLength = BitConverter.GetBytes((uint)viewFooterString.Length);
                    dataAllocSize += (ulong)(viewFooterString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordViewEmpty
                if (m_CvSPView.m_sViewEmpty != null && m_CvSPView.m_sViewEmpty.Length > 0)
                {
                    viewEmptyString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sViewEmpty);
                    viewEmptyLength = BitConverter.GetBytes((uint)viewEmptyString.Length);
                    dataAllocSize += (ulong)(viewEmptyString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }
                //AttributeRecordToolbar
                if (m_CvSPView.m_sToolbar != null && m_CvSPView.m_sToolbar.Length > 0)
                {
                    viewToolbarString = new UnicodeEncoding().GetBytes(m_CvSPView.m_sToolbar);
                    viewToolbarLength = BitConverter.GetBytes((uint)viewToolbarString.Length);
                    dataAllocSize += (ulong)(viewToolbarString.Length + 4);
                }
                else
                {
                    dataAllocSize += (ulong)(4);
                }

                // The metadata record carries no trailing NUL.
                byte[] attributeValue = new UnicodeEncoding().GetBytes(xmlDataString.ToString());
                byte[] fileMetaDataLength = BitConverter.GetBytes((uint)attributeValue.Length);
                fileMetaData = new byte[fileMetaDataLength.Length + attributeValue.Length];
                fileMetaDataLength.CopyTo(fileMetaData, 0);
                attributeValue.CopyTo(fileMetaData, fileMetaDataLength.Length);
                byte[] wssFileData = new UnicodeEncoding().GetBytes("N/A");
                byte[] wssFileSize = BitConverter.GetBytes((uint)(wssFileData.Length));
                fileData = new byte[wssFileSize.Length + wssFileData.Length];
                wssFileSize.CopyTo(fileData, 0);
                wssFileData.CopyTo(fileData, wssFileSize.Length);
                wssFileData = null;
                wssFileSize = null;
                // fileData is sized exactly to dataAllocSize, so the sections below must be
                // written in the same order and with the same presence tests as the sizing code
                // above.
                fileData = new byte[dataAllocSize];
                // A four-byte zero marks an absent section.
                byte[] tempZeroLength = BitConverter.GetBytes(0);
                uint offset = 0;
                if (aggregationValue != null)
                {
                    aggregationLength.CopyTo(fileData, 0);
                    offset += (uint)aggregationLength.Length;
                    aggregationValue.CopyTo(fileData, (int)offset);
                    offset += (uint)aggregationValue.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, 0);
                    offset += (uint)tempZeroLength.Length;
                }
                if (rowLimitExceededString != null)
                {
                    rowLimitExceededLength.CopyTo(fileData, (int)offset);
                    offset += (uint)rowLimitExceededLength.Length;
                    rowLimitExceededString.CopyTo(fileData, (int)offset);
                    offset += (uint)rowLimitExceededString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (formatsString != null)
                {
                    formatsLength.CopyTo(fileData, (int)offset);
                    offset += (uint)formatsLength.Length;
                    formatsString.CopyTo(fileData, (int)offset);
                    offset += (uint)formatsString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (queryString != null)
                {
                    queryLength.CopyTo(fileData, (int)offset);
                    offset += (uint)queryLength.Length;
                    queryString.CopyTo(fileData, (int)offset);
                    offset += (uint)queryString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (viewBodyString != null)
                {
                    viewBodyLength.CopyTo(fileData, (int)offset);
                    offset += (uint)viewBodyLength.Length;
                    viewBodyString.CopyTo(fileData, (int)offset);
                    offset += (uint)viewBodyString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (viewHeaderString != null)
                {
                    viewHeaderLength.CopyTo(fileData, (int)offset);
                    offset += (uint)viewHeaderLength.Length;
                    viewHeaderString.CopyTo(fileData, (int)offset);
                    offset += (uint)viewHeaderString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (viewFooterString != null)
                {
                    viewFooterLength.CopyTo(fileData, (int)offset);
                    offset += (uint)viewFooterLength.Length;
                    viewFooterString.CopyTo(fileData, (int)offset);
                    offset += (uint)viewFooterString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (viewEmptyString != null)
                {
                    viewEmptyLength.CopyTo(fileData, (int)offset);
                    offset += (uint)viewEmptyLength.Length;
                    viewEmptyString.CopyTo(fileData, (int)offset);
                    offset += (uint)viewEmptyString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                if (viewToolbarString != null)
                {
                    viewToolbarLength.CopyTo(fileData, (int)offset);
                    offset += (uint)viewToolbarLength.Length;
                    viewToolbarString.CopyTo(fileData, (int)offset);
                    offset += (uint)viewToolbarString.Length;
                }
                else
                {
                    tempZeroLength.CopyTo(fileData, (int)offset);
                    offset += (uint)tempZeroLength.Length;
                }
                aggregationLength = null;
                aggregationValue = null;
                rowLimitExceededString = null;
                rowLimitExceededLength = null;
                formatsString = null;
                formatsLength = null;
                queryString = null;
                queryLength = null;
                viewBodyString = null;
                viewBodyLength = null;
                viewHeaderString = null;
                viewHeaderLength = null;
                viewFooterString = null;
                viewFooterLength = null;
                viewEmptyString = null;
                viewEmptyLength = null;
                viewToolbarString = null;
                viewToolbarLength = null;

                byte[] byteArray = new byte[] { 0x12 };
                Encoding encoding = System.Text.Encoding.ASCII;
                char[] asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                string asciiString = new string(asciiChars);
                // The size in itemAttributes is the combined length of the section data and the
                // metadata record.
                itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                        m_CvSPView.m_gViewGuid.ToString(), asciiString, "N/A",
                        asciiString, m_CvSPView.m_sViewName, asciiString, (fileData.Length+fileMetaData.Length));
                byteArray = null;
                asciiChars = null;
                asciiString = null;
                xmlDataString = null;
                refAttics = null;
                attributeValue = null;
                fileMetaDataLength = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Appends the item's approval status as the moderation enum's name, and the
        /// ModerationComments value without encoding; each is skipped if reading it throws.
        /// </summary>
        protected void BackupListItemModerationInfo(ref System.Text.StringBuilder xmlDataString, ref SPDirectDip.CvSPListItem spLI)
        {
            try
            {
                string moderationStatus = ((CvSPModerationStatusType)spLI.m_nModerationStatus).ToString();
                if (moderationStatus != null)
                    xmlDataString.AppendFormat("<ModerationInfo_Status>{0}</ModerationInfo_Status>", moderationStatus);
            }
            catch (Exception)
            {
            }
            try
            {
                string comment = spLI.GetField("ModerationComments").sValue;
                if (comment != null)
                    xmlDataString.AppendFormat("<ModerationInfo_Comment>{0}</ModerationInfo_Comment>", comment);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serialises the item's role assignments to an indented XML string. The Permissions root
        /// holds one SPRoleAssignment per group and then per user, each with one SPRoleDefinition
        /// per role carrying Name, BasePermissions (the mask as an unsigned 64-bit number) and
        /// Description. Names and descriptions are HTML-encoded before being set as attributes and
        /// the XML writer escapes them again, so a title 'A&amp;B' is written as 'A&amp;amp;amp;B'.
        /// Always returns 0; exceptions reach the caller.
        /// </summary>
        protected int GetPermissions(ref string errExceptionMsg, SPDirectDip.CvSPListItem item, ref string sPermissionString)
        {
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootOfXml = xDoc.CreateElement("Permissions");
            xDoc.AppendChild(rootOfXml);

            List<CvSPGroup> sppGroups = item.GetGroupsWithRoles();
            List<SPDirectDip.CvSPUser> sppUsers = item.GetUsersWithRoles();

            if (sppGroups != null)
            {
                foreach (CvSPGroup sppGroup in sppGroups)
                {
                    System.Xml.XmlNode xNode1 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
                    rootOfXml.AppendChild(xNode1);

                    System.Xml.XmlNode xAttrib = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                    xAttrib.Value = SPEncode.HtmlEncode(sppGroup.m_sTitle);
                    xNode1.Attributes.SetNamedItem(xAttrib);

                    if (sppGroup.m_listCvSPRole != null)
                    {
                        foreach (CvSPRole sppRole in sppGroup.m_listCvSPRole)
                        {
                            System.Xml.XmlNode xNode2 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
                            xNode1.AppendChild(xNode2);

                            System.Xml.XmlNode xAttrib1 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                            xAttrib1.Value = SPEncode.HtmlEncode(sppRole.m_sTitle);
                            xNode2.Attributes.SetNamedItem(xAttrib1);

                            System.Xml.XmlNode xAttrib2 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
                            // Convert.ToUInt64 parses the stored mask text, so a non-numeric mask
                            // throws.
                            ulong permMask = Convert.ToUInt64(sppRole.m_s_lPermMask);
                            xAttrib2.Value = permMask.ToString();
                            xNode2.Attributes.SetNamedItem(xAttrib2);

                            System.Xml.XmlNode xAttrib3 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
                            xAttrib3.Value = SPEncode.HtmlEncode(sppRole.m_sDescription);
                            xNode2.Attributes.SetNamedItem(xAttrib3);
                        }
                    }
                }
            }
            if (sppUsers != null)
            {
                foreach (CvSPUser sppUser in sppUsers)
                {
                    System.Xml.XmlNode xNode1 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
                    rootOfXml.AppendChild(xNode1);

                    System.Xml.XmlNode xAttrib = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                    xAttrib.Value = SPEncode.HtmlEncode(sppUser.m_sTitle);
                    xNode1.Attributes.SetNamedItem(xAttrib);

                    if (sppUser.m_listCvSPRole != null)
                    {
                        foreach (CvSPRole sppRole in sppUser.m_listCvSPRole)
                        {
                            System.Xml.XmlNode xNode2 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
                            xNode1.AppendChild(xNode2);

                            System.Xml.XmlNode xAttrib1 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
                            xAttrib1.Value = SPEncode.HtmlEncode(sppRole.m_sTitle);
                            xNode2.Attributes.SetNamedItem(xAttrib1);

                            System.Xml.XmlNode xAttrib2 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
                            ulong permMask = Convert.ToUInt64(sppRole.m_s_lPermMask);
                            xAttrib2.Value = permMask.ToString();
                            xNode2.Attributes.SetNamedItem(xAttrib2);

                            System.Xml.XmlNode xAttrib3 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
                            xAttrib3.Value = SPEncode.HtmlEncode(sppRole.m_sDescription);
                            xNode2.Attributes.SetNamedItem(xAttrib3);
                        }
                    }
                }
            }

            // No XML declaration is written because the document has none; the string is just the
            // indented element tree.
            System.IO.StringWriter xResultWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xformattedWriter = new System.Xml.XmlTextWriter(xResultWriter);
            xformattedWriter.Formatting = System.Xml.Formatting.Indented;
            xDoc.WriteTo(xformattedWriter);

            sPermissionString = xResultWriter.ToString();

            return 0;
        }

        /// <summary>
        /// Builds the record for an item of a non-library list, or of a gallery or document-library
        /// base type whose file is kept with the item. FileMetaData holds list type, base type,
        /// display name, permissions, each field with value and settings, moderation, audience, and
        /// attachment names and sizes. fileData holds the attachments, each a four-byte size
        /// followed by its bytes, or the framed text 'N/A' when there are none, or the item's own
        /// file for galleries and libraries. itemAttributes carries version, author, display name
        /// and total size, joined by the separator.
        /// </summary>
        protected virtual int BackupOtherListItem(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                int nLoop = 0;
				int nAttachments=0;
                string sAuthor = "N/A";
                string sEditor = "N/A";
                string refAtt = "";
                bool bBackupFileForTypeGallery = false;

                // m_nVersion was set by GetTimeInfoForListItem; this version supplies only the
                // version number in itemAttributes.
                SPDirectDip.CvSPListItem itemToBackup = m_OtherListItem.GetVersionFromID(m_nVersion);

                refAtt = "<FileMetaData><ParentListType>" + ((CvSPListTemplateType)m_otherList.m_nServerTemplate).ToString() + "</ParentListType>";
                xmlDataString.Append(refAtt);
                // BaseType is the enum name of the list's base type.
                xmlDataString.Append("<BaseType>" + ((CvSPBaseType)m_otherList.m_nBaseType).ToString() + "</BaseType>");
                try
                {
                    // Discussion-board folders are topics: their display name is stored in
                    // m_sDiscussionBoardTopicTitle, and each non-folder item handled afterwards
                    // reuses it. Replies are therefore named after the most recent topic
                    // processed. The name gets ':' and the item's GUID appended, for example
                    // 'Kickoff:' followed by the GUID.
                    if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                    {
                        if (m_OtherListItem.m_nFileSystemObjectType == (int)CvSPFileSystemObjectType.Folder)
                        {
                            sEditor = m_OtherListItem.m_sDisplayName;
                            m_sDiscussionBoardTopicTitle = sEditor;
                        }
                        else
                            sEditor = m_sDiscussionBoardTopicTitle;
                        sEditor = string.Format("{0}:{1}", sEditor, m_OtherListItem.m_gGUID.ToString());
                        xmlDataString.Append("<DisplayName>" + SPEncode.HtmlEncode(sEditor) + "</DisplayName>");
                    }
                    else
                    {
                        // Other lists use the Title field; an empty title leaves DisplayName out
                        // and puts 'N/A' in itemAttributes. Any exception resets both names to
                        // 'N/A'.
                        sEditor = m_OtherListItem.GetField("Title").sValue;
                        if (sEditor.Length != 0)
                            xmlDataString.Append("<DisplayName>" + SPEncode.HtmlEncode(sEditor) + "</DisplayName>");
                        else
                            sEditor = "N/A";
                    }
                }
                catch
                {
                    m_sDiscussionBoardTopicTitle = "N/A";
                    sEditor = "N/A";
                }
                if (m_OtherListItem.GetAuthor() != null)
                    sAuthor = m_OtherListItem.GetAuthor().m_sLogin;
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                refAtt = "Item";
                xmlDataString.Append("<FileType>" + refAtt + "</FileType>");
                if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard)
                    xmlDataString.Append("<SPFileSystemObjectType>" + ((CvSPFileSystemObjectType)m_OtherListItem.m_nFileSystemObjectType).ToString() + "</SPFileSystemObjectType>");
                xmlDataString.Append("<HasUniqueRoleAssignments>" + m_OtherListItem.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>");
                string sPermissionString="";
                GetPermissions(ref errExceptionMsg, m_OtherListItem, ref sPermissionString);
                if (sPermissionString.Length != 0)
                    xmlDataString.Append(sPermissionString);

                // Indexes are contiguous, because only ContentTypeId is skipped and nLoop advances
                // once for every other field.
                if (m_OtherListItem.m_Fields != null)
                {
                    for (int i=0; i<m_OtherListItem.m_Fields.Count; i++)
                    {
                        SPDirectDip.CvSPField field = m_OtherListItem.m_Fields[i];
                        if (field.sName == "ContentTypeId")
                            continue;
                        string sTitle = field.sDisplayName;
                        if (sTitle != null)
                            xmlDataString.AppendFormat("<Field_{0}_Title>{1}</Field_{2}_Title>", nLoop, SPEncode.HtmlEncode(sTitle), nLoop);
                        string sInternalName = field.sStaticName;
                        if (sInternalName != null)
                            xmlDataString.AppendFormat("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", nLoop, SPEncode.HtmlEncode(sInternalName), nLoop);
						string sType=field.sType;
                        if (sType != null)
                            xmlDataString.AppendFormat("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", nLoop, sType, nLoop);
                        // Empty values are written as N/A. DateTime values are parsed and
                        // converted to local time, and if parsing fails the raw text is written
                        // HTML-encoded instead. For announcements the Title value also becomes the
                        // display name in itemAttributes.
                        if (field.sValue != null && field.sValue != "")
                        {
                            if ((m_OtherListItem.m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.Announcements) && (field.sDisplayName == "Title"))
                                sEditor = field.sValue;
                            try
                            {
                                if (sType.ToUpper() == "DATETIME")
                                {
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nLoop, (Convert.ToDateTime(field.sValue)).ToLocalTime().ToString(), nLoop);
                                }
                                else
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nLoop, SPEncode.HtmlEncode(field.sValue), nLoop);
                            }
                            catch (Exception)
                            {
                                xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nLoop, SPEncode.HtmlEncode(field.sValue), nLoop);
                            }
                        }
                        else
                            xmlDataString.AppendFormat("<Field_{0}_Value>N/A</Field_{1}_Value>", nLoop, nLoop);
                        string sDescription = field.sDescription;
                        if (sDescription != null)
                            xmlDataString.AppendFormat("<Field_{0}_Description>{1}</Field_{2}_Description>", nLoop, SPEncode.HtmlEncode(sDescription), nLoop);
                        string sDef = field.sDefault;
                        if (sDef != null)
                            xmlDataString.AppendFormat("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", nLoop, sDef, nLoop);
                        string sDefFormula = field.sDefaultFormula;
                        if (sDefFormula != null)
                            xmlDataString.AppendFormat("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", nLoop, SPEncode.HtmlEncode(sDefFormula), nLoop);
                        string bReadOnly = field.bReadOnly.ToString();
                        if (bReadOnly != null)
                            xmlDataString.AppendFormat("<Field_{0}_ReadOnlyField>{1}</Field_{2}_ReadOnlyField>", nLoop, bReadOnly, nLoop);
                        string bReq = field.bRequired.ToString();
                        if (bReq != null)
                            xmlDataString.AppendFormat("<Field_{0}_Required>{1}</Field_{2}_Required>", nLoop, bReq, nLoop);

                        nLoop++;
                    }
                }
                xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", nLoop.ToString());
                BackupListItemModerationInfo(ref xmlDataString, ref m_OtherListItem);
                BackupAudienceList(ref xmlDataString, ref m_OtherListItem);

                List<SPDirectDip.CvSPListItem> allattachments = null;
                try
                {
                    // GetAttachments returns the count or -1; -1 or an exception leaves the count
                    // at 0, which produces the 'N/A' data below.
                    if ((nAttachments = m_OtherListItem.GetAttachments(out(allattachments))) == -1)
                        nAttachments = 0;
                }
                catch (Exception)
                {
                }
                // Galleries and document-library base types keep their content as the item's own
                // file. Attachments are therefore refused there, and the method ends with -1.
                if (IsSupportedGallery((CvSPListTemplateType)m_otherList.m_nServerTemplate) || m_otherList.m_nBaseType == (int)CvSPBaseType.DocumentLibrary)
                {
                    bBackupFileForTypeGallery = true;
                    if (nAttachments > 0)
                    {
                        errExceptionMsg = string.Format("Error: Attachment found. Catalog List type '{0}' cannot have attachments.", m_otherList.m_nServerTemplate.ToString());
                        return -1;
                    }
                }

                if (nAttachments > 0)
                {
                    // The buffer is sized as the sum of each attachment's size plus four. For
                    // attachments of 10 and 20 bytes it is 38 bytes, with the second size prefix
                    // at offset 14. The stored sizes must match the content lengths, since content
                    // is copied at the running offset.
                    ulong offset = 0;
                    int ctr;
                    for (ctr = 0; ctr < nAttachments; ctr++)
                    {
                        SPDirectDip.CvSPListItem attachItem = allattachments[ctr];
                        offset += (ulong)(Convert.ToInt32(attachItem.m_s_nSize) + 4);
                    }
                    fileData = new byte[offset];
                    offset = 0;
                    for (ctr = 0; ctr < nAttachments; ctr++)
                    {
                        SPDirectDip.CvSPListItem attachItem = allattachments[ctr];
                        xmlDataString.AppendFormat("<Attachment_{0}_Name>{1}</Attachment_{2}_Name>", ctr,
                            attachItem.m_sLeafName, ctr);
                        xmlDataString.AppendFormat("<Attachment_{0}_Size>{1}</Attachment_{2}_Size>", ctr,
                            attachItem.m_s_nSize, ctr);
                        byte[] sizeData = BitConverter.GetBytes(Convert.ToInt32(attachItem.m_s_nSize));
                        // Both branches perform the same copy; the first simply starts at offset
                        // 0, and offset then tracks the next free byte.
                        if (ctr == 0)
                        {
                            sizeData.CopyTo(fileData, 0);
                            offset += (ulong)(sizeData.Length);
                            byte[] fileArray = null;
                            attachItem.GetFile().GetFileContent(ref fileArray);
                            fileArray.CopyTo(fileData, sizeData.Length);
                            offset += (ulong)(fileArray.Length);
                            sizeData = null;
                            fileArray = null;
                        }
                        else
                        {
                            sizeData.CopyTo(fileData, (int)offset);
                            offset += (ulong)(sizeData.Length);
                            byte[] fileArray = null;
                            attachItem.GetFile().GetFileContent(ref fileArray);
                            fileArray.CopyTo(fileData, (int)offset);
                            offset += (ulong)(fileArray.Length);
                            sizeData = null;
                            fileArray = null;
                        }
                    }
                }
                else
                {
                    // 'N/A' encodes to six UTF-16 bytes, so the placeholder data is 10 bytes long.
                    byte[] attachmentString = new UnicodeEncoding().GetBytes("N/A");
                    byte[] attachmentLength = BitConverter.GetBytes((uint)attachmentString.Length);
                    fileData = new byte[attachmentLength.Length + attachmentString.Length];
                    attachmentLength.CopyTo(fileData, 0);
                    attachmentString.CopyTo(fileData, attachmentLength.Length);
                    attachmentString = null;
                    attachmentLength = null;
                }
                // TotalAttachments is written even when zero, after any attachment name and size
                // elements.
                xmlDataString.AppendFormat("<TotalAttachments>{0}</TotalAttachments>", nAttachments);

                xmlDataString.Append("</FileMetaData>");
                byte[] attributeValue = new UnicodeEncoding().GetBytes(xmlDataString.ToString());
                byte[] fileMetaDataLength = BitConverter.GetBytes((uint)attributeValue.Length);
                fileMetaData = new byte[fileMetaDataLength.Length + attributeValue.Length];
                fileMetaDataLength.CopyTo(fileMetaData, 0);
                attributeValue.CopyTo(fileMetaData, fileMetaDataLength.Length);
                long listItemSize = 0;
                // For galleries the attachment data is replaced by the item's own file content,
                // preallocated from the stored size.
                if (bBackupFileForTypeGallery)
                {
                    listItemSize = Convert.ToInt32(m_OtherListItem.m_s_nSize);
                    fileData = new byte[listItemSize];
                    m_OtherListItem.GetFile().GetFileContent(ref fileData);
                }

                byte[] byteArray = new byte[] { 0x12 };
                Encoding encoding = System.Text.Encoding.ASCII;
                char[] asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                string asciiString = new string(asciiChars);
                // With versioning the version part is the UI version up to the first dot, so '3.0'
                // becomes '3'. Without versioning it is the fixed text '-1!'.
                if (m_OtherListItem.m_ParentList.IsEnabledVersioning())
                {
                    string uiNumVersion = itemToBackup.m_sUIVersionString;
                    int dotPos = itemToBackup.m_sUIVersionString.IndexOf('.');
                    if (dotPos > 0)
                        uiNumVersion = itemToBackup.m_sUIVersionString.Substring(0, dotPos);
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                        uiNumVersion, asciiString, sAuthor,
                        asciiString, sEditor, asciiString, (fileData.Length + fileMetaData.Length));
                }
                else
                {
                    itemAttributes = string.Format("-1!{0}{1}{2}{3}{4}{5}",
                        asciiString, sAuthor,
                        asciiString, sEditor, asciiString, (fileData.Length+fileMetaData.Length));
                }

                byteArray = null;
                asciiChars = null;
                asciiString = null;
                attributeValue = null;
                fileMetaDataLength = null;
                xmlDataString = null;
                refAtt = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Appends numbered alert blocks, followed by a count. With kAlertList the alerts come from
        /// the list and use the prefix ListAlert; any other value reads them from the current item
        /// m_OtherListItem and uses DocAlert. The count element is written on every path. It is 0
        /// when alert backup is off, and after an exception it counts the blocks already appended,
        /// with -1 returned and the message in errExceptionMsg.
        /// </summary>
        protected int GetAlerts(ref string errExceptionMsg, ref string xmlDataString, SPDirectDip.CvSPList list, int alertType )
        {
            int nAlerts = 0;
            if (m_bBackupAlerts == true)
            {
                try
                {
                    List<SPDirectDip.CvSPAlert> AlertList = null;

                    if (alertType == VELTALINConstants.kAlertList)
                    {
                        AlertList = list.GetAlerts();
                    }
                    else
                    {
                        AlertList = m_OtherListItem.GetAlerts();
                    }

                    if (AlertList != null)
                    {
                        foreach (CvSPAlert nAlert in AlertList)
                        {
                            CvSPAlert spAlert1 = nAlert;
                            string sAlerts = "";
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_Type>{1}</ListAlert_{2}_Type>", nAlerts, spAlert1.m_eAlertType.ToString(), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_Type>{1}</DocAlert_{2}_Type>", nAlerts, spAlert1.m_eAlertType.ToString(), nAlerts);
                            }

                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_Title>{1}</ListAlert_{2}_Title>", nAlerts, SPEncode.HtmlEncode(spAlert1.m_sAlertTitle), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_Title>{1}</DocAlert_{2}_Title>", nAlerts, SPEncode.HtmlEncode(spAlert1.m_sAlertTitle), nAlerts);
                            }

                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_Frequency>{1}</ListAlert_{2}_Frequency>", nAlerts, spAlert1.m_eNotifyFreq.ToString(), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_Frequency>{1}</DocAlert_{2}_Frequency>", nAlerts, spAlert1.m_eNotifyFreq.ToString(), nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_EventType>{1}</ListAlert_{2}_EventType>", nAlerts, spAlert1.m_eEventType.ToString(), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_EventType>{1}</DocAlert_{2}_EventType>", nAlerts, spAlert1.m_eEventType.ToString(), nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_LoginName>{1}</ListAlert_{2}_LoginName>", nAlerts, SPEncode.HtmlEncode(spAlert1.m_sLoginName), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_LoginName>{1}</DocAlert_{2}_LoginName>", nAlerts, SPEncode.HtmlEncode(spAlert1.m_sLoginName), nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_TemplateName>{1}</ListAlert_{2}_TemplateName>", nAlerts, spAlert1.m_sAlertTemplateName.ToString(), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_TemplateName>{1}</DocAlert_{2}_TemplateName>", nAlerts, spAlert1.m_sAlertTemplateName.ToString(), nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_AlertStatus>{1}</ListAlert_{2}_AlertStatus>", nAlerts, spAlert1.m_eAlertStatus.ToString(), nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_AlertStatus>{1}</DocAlert_{2}_AlertStatus>", nAlerts, spAlert1.m_eAlertStatus.ToString(), nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            // A notify time that cannot be converted is skipped, and the rest of
                            // the block is still written.
                            try
                            {
                                if (alertType == VELTALINConstants.kAlertList)
                                {
                                    sAlerts = string.Format("<ListAlert_{0}_AlertTime>{1}</ListAlert_{2}_AlertTime>", nAlerts, spAlert1.m_sNotifyTime.ToLocalTime(), nAlerts);
                                }
                                else
                                {
                                    sAlerts = string.Format("<DocAlert_{0}_AlertTime>{1}</DocAlert_{2}_AlertTime>", nAlerts, spAlert1.m_sNotifyTime.ToLocalTime(), nAlerts);
                                }
                                xmlDataString = xmlDataString + sAlerts;
                            }
                            catch
                            {
                            }

                            // EventIndex is written only for list alerts; the document form has no
                            // such element.
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_EventIndex>{1}</ListAlert_{2}_EventIndex>", nAlerts, spAlert1.m_nEventTypeIndex, nAlerts);
                                xmlDataString = xmlDataString + sAlerts;
                            }
                            if (alertType == VELTALINConstants.kAlertList)
                            {
                                sAlerts = string.Format("<ListAlert_{0}_FIndex>{1}</ListAlert_{2}_FIndex>", nAlerts, spAlert1.m_nFilterIndex, nAlerts);
                            }
                            else
                            {
                                sAlerts = string.Format("<DocAlert_{0}_FIndex>{1}</DocAlert_{2}_FIndex>", nAlerts, spAlert1.m_nFilterIndex, nAlerts);
                            }
                            xmlDataString = xmlDataString + sAlerts;
                            nAlerts++;
                        }
                    }
                    if (alertType == VELTALINConstants.kAlertList)
                    {
                        xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nAlerts);
                    }
                    else
                    {
                        xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nAlerts);
                    }
                }
                catch (Exception e)
                {
                    errExceptionMsg = e.Message.ToString();
                    if (alertType == VELTALINConstants.kAlertList)
                    {
                        xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nAlerts);
                    }
                    else
                    {
                        xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nAlerts);
                    }
                    return -1;
                }

            }
            else  // As a workaround include <TotalListAlerts> element in the extracted xml.
            {
                // With alert backup off only the zero count is written.
                if (alertType == VELTALINConstants.kAlertList)
                {
                    xmlDataString = xmlDataString + string.Format("<TotalListAlerts>{0}</TotalListAlerts>", nAlerts);
                }
                else
                {
                    xmlDataString = xmlDataString + string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", nAlerts);
                }

            }
            return 0;
        }

        /// <summary>
        /// Appends EnableMinorVersions with the library's minor-versioning setting.
        /// </summary>
        protected void GetMinorVersioningStatus(ref string xmlDataString, SPDirectDip.CvSPList docLibrary)
        {
            xmlDataString = xmlDataString + "<EnableMinorVersions>" + docLibrary.IsEnabledMinorVersioning().ToString() + "</EnableMinorVersions>";
        }

        /// <summary>
        /// List-level counterpart of the item GetPermissions: the same assignment and role
        /// structure under a Permissions_List root, appended to xmlDataString. It catches
        /// exceptions, appends the message to errExceptionMsg and returns -1 with nothing appended,
        /// because the text is added only at the end.
        /// </summary>
        private int GetPermissions(ref string errExceptionMsg, SPDirectDip.CvSPList list, ref string xmlDataString)
        {
			try
			{
				XmlDocument xDoc=new XmlDocument();
				XmlElement rootOfXml = xDoc.CreateElement("Permissions_List");
				xDoc.AppendChild(rootOfXml);

				List<CvSPGroup> sppGroups = list.GetGroupsWithRoles();
				List<CvSPUser> sppUsers = list.GetUsersWithRoles();

				if (sppGroups != null)
				{
					foreach (CvSPGroup sppGroup in sppGroups)
					{
						System.Xml.XmlNode xNode1 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
						rootOfXml.AppendChild(xNode1);

						System.Xml.XmlNode xAttrib = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
						xAttrib.Value = SPEncode.HtmlEncode(sppGroup.m_sTitle);
						xNode1.Attributes.SetNamedItem(xAttrib);

						if (sppGroup.m_listCvSPRole != null)
						{
							foreach (CvSPRole sppRole in sppGroup.m_listCvSPRole)
							{
								System.Xml.XmlNode xNode2 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
								xNode1.AppendChild(xNode2);

								System.Xml.XmlNode xAttrib1 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
								xAttrib1.Value = SPEncode.HtmlEncode(sppRole.m_sTitle);
								xNode2.Attributes.SetNamedItem(xAttrib1);

								System.Xml.XmlNode xAttrib2 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
								ulong permMask = Convert.ToUInt64(sppRole.m_s_lPermMask);
								xAttrib2.Value = permMask.ToString();
								xNode2.Attributes.SetNamedItem(xAttrib2);

								System.Xml.XmlNode xAttrib3 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
								xAttrib3.Value = SPEncode.HtmlEncode(sppRole.m_sDescription);
								xNode2.Attributes.SetNamedItem(xAttrib3);
							}
						}
					}
				}
				if (sppUsers != null)
				{
					foreach (CvSPUser sppUser in sppUsers)
					{
						System.Xml.XmlNode xNode1 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleAssignment", "");
						rootOfXml.AppendChild(xNode1);

						System.Xml.XmlNode xAttrib = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
						xAttrib.Value = SPEncode.HtmlEncode(sppUser.m_sTitle);
						xNode1.Attributes.SetNamedItem(xAttrib);

						if (sppUser.m_listCvSPRole != null)
						{
							foreach (CvSPRole sppRole in sppUser.m_listCvSPRole)
							{
								System.Xml.XmlNode xNode2 = xDoc.CreateNode(System.Xml.XmlNodeType.Element, "SPRoleDefinition", "");
								xNode1.AppendChild(xNode2);

								System.Xml.XmlNode xAttrib1 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Name", "");
								xAttrib1.Value = SPEncode.HtmlEncode(sppRole.m_sTitle);
								xNode2.Attributes.SetNamedItem(xAttrib1);

								System.Xml.XmlNode xAttrib2 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "BasePermissions", "");
								ulong permMask = Convert.ToUInt64(sppRole.m_s_lPermMask);
								xAttrib2.Value = permMask.ToString();
								xNode2.Attributes.SetNamedItem(xAttrib2);

								System.Xml.XmlNode xAttrib3 = xDoc.CreateNode(System.Xml.XmlNodeType.Attribute, "Description", "");
								xAttrib3.Value = SPEncode.HtmlEncode(sppRole.m_sDescription);
								xNode2.Attributes.SetNamedItem(xAttrib3);
							}
						}
					}
				}

				System.IO.StringWriter xResultWriter = new System.IO.StringWriter();
				System.Xml.XmlTextWriter xformattedWriter = new System.Xml.XmlTextWriter(xResultWriter);
				xformattedWriter.Formatting = System.Xml.Formatting.Indented;
				xDoc.WriteTo(xformattedWriter);
				xmlDataString += xResultWriter.ToString();
				return 0;
			}
			catch(Exception e)
			{
				errExceptionMsg += e.Message;
				return -1;
			}
        }

        /// <summary>
        /// Encodes and decodes with SharePoint's HTML encoder, storing each result in m_sEncoded
        /// before returning it.
        /// </summary>
        public string SPEncodeString(string sInput)
        {
            m_sEncoded = SPEncode.HtmlEncode(sInput);
            return m_sEncoded;
        }
        public string SPDecodeString(string sInput)
        {
            m_sEncoded = SPEncode.HtmlDecode(sInput);
            return m_sEncoded;
        }
        /// <summary>
        /// Input is whole seconds since 1970-01-01 00:00, formatted with the current culture's
        /// short date pattern. For example, 86400 gives 2 January 1970.
        /// </summary>
        public string GetShortDateString(long Input)
        {
            System.DateTime dtMod = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            System.DateTime dtPdt = dtMod.AddSeconds(Input);
            m_sDateTime = dtPdt.ToShortDateString();
            return m_sDateTime;
        }
        /// <summary>
        /// The base DateTime has unspecified kind, and ToLocalTime treats such values as UTC. Input
        /// is therefore read as seconds since the Unix epoch in UTC and shown in the machine's time
        /// zone.
        /// </summary>
        public string GetLocalDateTimeObject(long Input)
        {
            System.DateTime dtMod = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            System.DateTime dtPdt = dtMod.AddSeconds(Input);

            m_sDateTime = dtPdt.ToLocalTime().ToString();
            return m_sDateTime;
        }

        /// <summary>
        /// All-day events keep the raw epoch-based value, while timed events are converted from UTC
        /// to local time as in GetLocalDateTimeObject.
        /// </summary>
        public string GetCalendarEventDate(long value, bool bAllDayEvent)
        {
            System.DateTime dtMod = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            System.DateTime dtPdt = dtMod.AddSeconds(value);

            if (bAllDayEvent == true)
            {
                m_sDateTime = dtPdt.ToString();
            } 
            else
            {
                m_sDateTime = dtPdt.ToLocalTime().ToString();
            }

            return m_sDateTime;
        }

        /// <summary>
        /// For recurring events the end is the start plus duration seconds and EndInput is ignored,
        /// so start 0 and duration 3600 give 01:00 on 1 January 1970. Otherwise EndInput is used.
        /// The all-day rule matches GetCalendarEventDate, and duration must fit in an int for
        /// Convert.ToInt32.
        /// </summary>
        public string GetCalendarEndDate(long StartInput, long EndInput, bool bRecurrence, bool bAllDayEvent, long duration)
        {
            System.DateTime dtMod = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            System.DateTime startDate = dtMod.AddSeconds(StartInput);
            System.DateTime endDate = dtMod.AddSeconds(EndInput);

            if (bRecurrence == true)
            {
                endDate = startDate + new TimeSpan(0, 0, Convert.ToInt32(duration));
            }
            else
            {
                endDate = Convert.ToDateTime(endDate);
            }
            if (bAllDayEvent == true)
            {
                m_sDateTime = endDate.ToString();
            }
            else
            {
                m_sDateTime = endDate.ToLocalTime().ToString();
            }

            return m_sDateTime;
        }
        
		/// <summary>
		/// Returns the list's OnQuickLaunch value as 'True' or 'False'. The web is reopened only
		/// when the URL differs, ignoring case, from the last one used. A list that cannot be
		/// found, or any other lookup error, gives 'False'.
		/// </summary>
		public string GetQuickLaunchProperty(string sWebFullUrl, string sListName)
		{
			string sQLFVal = "";
			if (m_sQLFUrl.ToLower() != sWebFullUrl.ToLower())
			{
				SPSite spSite = new SPSite(sWebFullUrl);
				m_SPQuickWeb = spSite.OpenWeb();
				m_sQLFUrl = sWebFullUrl;
			}
			try
			{
				SPList myList = m_SPQuickWeb.Lists[sListName];
				sQLFVal = myList.OnQuickLaunch.ToString();
			}
			catch
			{
				sQLFVal = "False";
			}
			return sQLFVal;
		}

        /// <summary>
        /// Returns true when the argument is null or empty, or when it equals the default-zone
        /// response URI of a non-administration web application in the farm. The comparison is
        /// against the Uri.ToString form, so details such as a trailing slash must match. Returns
        /// false when nothing matches or enumeration throws.
        /// </summary>
        public bool Is2007VirtualServer(string sVirtualServer)
        {
            try
            {
				Microsoft.SharePoint.Administration.SPWebApplicationCollection spWebApps=Microsoft.SharePoint.Administration.SPWebService.ContentService.WebApplications;
				if(sVirtualServer==null || sVirtualServer.Length==0)
					return true;
				foreach(Microsoft.SharePoint.Administration.SPWebApplication spWebApp in spWebApps)
				{
					if(spWebApp!=null && spWebApp.IsAdministrationWebApplication==false)
					{
						string sUri=spWebApp.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString();
						if(sUri.CompareTo(sVirtualServer)==0)
							return true;
					}
				}
            }
            catch
            {
                return false;
            }

            return false;
        }

		/// <summary>
		/// Stores the alert flag, the large-file threshold and the subclient directory, then
		/// delegates the rest to the base Initialize. A base exception yields -1, with
		/// errExceptionMsg as the base left it.
		/// </summary>
		public int Initialize(ref string errExceptionMsg, string sSubClientDirectory, string sAgentDirectory, string sBaseDirectory, string sInstance, string sAppName, int nAppType, long nJobId, int nDebugLevel, bool bBackupAllVersions, bool bBackupAlerts, long nLargeFileSizeThresholdVal)
        {
			m_bBackupAlerts = bBackupAlerts;
            m_nLargeFileSizeThresholdVal = (int)nLargeFileSizeThresholdVal;
			m_sSubClientDirectory=sSubClientDirectory;

            try
            {
                base.Initialize(ref errExceptionMsg, sAgentDirectory, sBaseDirectory, sInstance, sAppName, nAppType, nJobId, nDebugLevel, bBackupAllVersions);
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }


		/// <summary>
		/// Writes the browsable virtual servers to a file as UTF-8, one per line. Without append it
		/// picks a new temporary file name, deletes any existing file of that name and writes every
		/// server. With append it loads the existing file's trimmed lines into a table and adds
		/// only servers not already listed, unless GetSPVersion is above 2, in which case every
		/// server is written again. Returns GetBrowseArray's result, negative on failure.
		/// </summary>
		public int GetVirtualServers(ref string errExceptionMsg, ref string filename, bool bAppendToFile, string sFocusClientName, string sBinDir, string sInstance, bool bUpdateRecallMenu, ref bool bWebConfigModified,  ref bool bRecallMenuAdded)
		{
			m_nFileSequence++;

			int retCode = -1;
			ArrayList allServers = new ArrayList();
			
			Hashtable ht=new Hashtable();

			retCode = this.GetBrowseArray(ref errExceptionMsg, ref allServers, null, null, null, null, false);
			if (retCode < 0)
				return retCode;

			if (bAppendToFile == false)
			{
				this.GetTempFileName(ref errExceptionMsg, ref filename, null, null, null, null);
				if (File.Exists(filename))
				{
					File.Delete(filename);
				}
			}
			else
			{
				// In append mode the file must already exist, since OpenText is called on it.
				using (TextReader tTempReader = File.OpenText(filename))
				{
					string stemp;
					while ((stemp = tTempReader.ReadLine()) != null)
					{
						// Hashtable.Add throws on a repeated key, so an existing file with a
						// duplicated line makes this method throw.
						ht.Add(stemp.Trim(), stemp.Trim());
					}
					tTempReader.Close();
				}
			}
			TextWriter tw = new StreamWriter(filename, bAppendToFile, System.Text.Encoding.UTF8);
			foreach (object vsName in allServers)
			{
				if (this.GetSPVersion() > 2 || !ht.ContainsKey(vsName.ToString()))
				{
					tw.WriteLine(vsName.ToString());
				}
			}
			tw.Flush();
			tw.Close();

			return retCode;
        }

       /// <summary>
       /// Handles the folder kinds that do not depend on a list: web, view and web meta-data
       /// folder, checked in that order. The first flag found is cleared, its builder's result goes
       /// to retCode, and true tells BackupFolder to return it. False means none was set.
       /// </summary>
       protected bool BackupCommonFolder(ref string errExceptionMsg, ref int retCode, ref byte[] folderData)
        {
			if (m_bIsWeb)
			{
				retCode = BackupWeb(ref errExceptionMsg, ref folderData);
				m_bIsWeb = false;
				return true;
			}
			else if (m_bIsView)
			{
				retCode = BackupView(ref errExceptionMsg, ref folderData);
				m_bIsView = false;
				return true;
			}
			else if(m_bIsWebMetaDataFilesFolder)
			{
				retCode = base.BackupWebMetaDataFolder(ref errExceptionMsg, ref folderData);
				m_bIsWebMetaDataFilesFolder = false;
				return true;
			}
			return false;
        }

        /// <summary>
        /// Builds the folder record for the current m_sFolderPath. Web, view and web meta-data
        /// folders go to BackupCommonFolder. A path without '/' names a list and produces a
        /// FolderMetaData description chosen by list template, while a path with '/' is a plain
        /// folder with a fixed record. Records are NUL-terminated UTF-16 text preceded by a
        /// four-byte byte count. Returns 0, CheckIfListExist's non-zero result unchanged, or -1
        /// with a message for an invalid template or an exception.
        /// </summary>
        public int BackupFolder(ref string errExceptionMsg, ref byte[] folderData)
        {
			try
			{
				int retCode = 0;
				string xmlDataString="";
				if(BackupCommonFolder(ref errExceptionMsg, ref retCode, ref folderData))
				{
					return retCode;
				}

				// The absence of '/' is what marks the path as a list root rather than a folder
				// inside a list.
				if (m_sFolderPath.IndexOf('/') == -1) // we are backing-up a doc library
				{
					SPDirectDip.CvSPList otherList = null;
					if ((retCode = base.CheckIfListExist(ref errExceptionMsg, m_sFolderPath, ref otherList)) != 0)
					{
						return retCode;
					}

					// Now start the back-up process of a List or List-item.
					int WebTemplate = m_CvSPWeb.m_nWebTemplate;
					string szWebTemplate = "";
					switch (WebTemplate)
					{
						case (int)CvSPWebTemplate.STS:
							szWebTemplate = "TeamSite";
							break;
						case (int)CvSPWebTemplate.Meetings:
							szWebTemplate = "Meetings";
							// In a meeting workspace only the library types listed here get the
							// full description. Any other list gets a short record with type,
							// version, parent template and column definitions, and the method
							// returns at once.
							if (
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.DocumentLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.PictureLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.XMLForm) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.WebPageLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.SlideLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.ReportLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.TransMgmtLib) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.PagesLibrary) &&
								(otherList.m_nServerTemplate != (int)CvSPListTemplateType.DataConnectionLibrary)
								)
							{
								m_currentListType = otherList.m_nServerTemplate;
								xmlDataString = "<FolderMetaData>";
								xmlDataString += "<Type>" + ((CvSPListTemplateType)otherList.m_nServerTemplate).ToString() + "</Type>";
                                xmlDataString += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
								xmlDataString += "<ParentWebTemplateId>" + szWebTemplate + "</ParentWebTemplateId>";
								GetUserDefinedListProperties(ref errExceptionMsg, ref xmlDataString, otherList, otherList.m_nServerTemplate);
								xmlDataString += "</FolderMetaData>";
								xmlDataString += "\0";
								UnicodeEncoding convertString2 = new UnicodeEncoding();
								byte[] stringValue2 = convertString2.GetBytes(xmlDataString);
								byte[] stringLength2 = BitConverter.GetBytes((uint)stringValue2.Length);
								folderData = new byte[stringLength2.Length + stringValue2.Length];
								stringLength2.CopyTo(folderData, 0);
								stringValue2.CopyTo(folderData, stringLength2.Length);
								return 0;
							}
							break;
						case (int)CvSPWebTemplate.Invalid:
							errExceptionMsg = string.Format("Invalid WebTemplate ID '{0}' for web '{1}'", WebTemplate.ToString(), m_CvSPWeb.m_sFullUrl);
							return -1;
						default:
							szWebTemplate = ((CvSPWebTemplate)WebTemplate).ToString();
							break;
					}

					// Apart from the meeting-workspace shortcut, the list template selects one of
					// three library descriptions (document-style, picture, XML form) or the
					// generic description used for all other lists.
					switch (otherList.m_nServerTemplate)
					{
						case (int)CvSPListTemplateType.DocumentLibrary:
						case (int)CvSPListTemplateType.WebPageLibrary:
						case (int)CvSPListTemplateType.SlideLibrary:
						case (int)CvSPListTemplateType.ReportLibrary:
						case (int)CvSPListTemplateType.PagesLibrary:
						case (int)CvSPListTemplateType.DataConnectionLibrary:
						case (int)CvSPListTemplateType.TransMgmtLib:
						case (int)CvSPListTemplateType.HomePageLibrary:
						{
							m_currentListType = otherList.m_nServerTemplate;
							SPDirectDip.CvSPList docLibrary = otherList;
                            xmlDataString = "<FolderMetaData><Type>Document Library</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion><ParentWebTemplateId>" + szWebTemplate + "</ParentWebTemplateId><EmailInsertsFolder>" + docLibrary.m_sEmailInsertsFolder + "</EmailInsertsFolder><Title>" + SPEncode.HtmlEncode(docLibrary.m_sTitle) + "</Title><Description>" + SPEncode.HtmlEncode(docLibrary.m_sDescription) + "</Description><Direction>" + docLibrary.m_s_nDirection + "</Direction><ReadSecurity>" + (docLibrary.m_nReadSecurity).ToString() + "</ReadSecurity><WriteSecurity>" + (docLibrary.m_nWriteSecurity).ToString() + "</WriteSecurity><EnableVersioning>" + (docLibrary.IsEnabledVersioning()).ToString() + "</EnableVersioning><EnableAttachments>" + (docLibrary.IsAttchmentsEnabled()).ToString() + "</EnableAttachments><EnableModeration>" + (docLibrary.IsEnabledModeration()).ToString() + "</EnableModeration><Created>" + docLibrary.m_dtCreated.ToString() + "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + "</ParentWebUrl>";

							GetMinorVersioningStatus(ref xmlDataString, docLibrary);
							GetDocLibAdvancedProperties(ref xmlDataString, docLibrary);
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.WebPageLibrary)
							{
								xmlDataString += "<WikiPageLibrary>yes</WikiPageLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.WebPageLibrary;
							}
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.TransMgmtLib)
							{
								xmlDataString += "<TranslationManagementLibrary>yes</TranslationManagementLibrary>";
								m_currentListType = (int)CvSPListTemplateType.TransMgmtLib;
							}
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.DataConnectionLibrary)
							{
								xmlDataString += "<DataConnectionLibrary>yes</DataConnectionLibrary>";
								m_currentListType = (int)CvSPListTemplateType.DataConnectionLibrary;
							}
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.SlideLibrary)
							{
								xmlDataString += "<SlideLibrary>yes</SlideLibrary>";
								m_currentListType = (int)CvSPListTemplateType.SlideLibrary;
							}
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.ReportLibrary)
							{
								xmlDataString += "<ReportLibrary>yes</ReportLibrary>";
								m_currentListType = (int)CvSPListTemplateType.ReportLibrary;
							}
							if (otherList.m_nServerTemplate == (int)CvSPListTemplateType.PagesLibrary)
							{
								xmlDataString += "<PagesLibrary>yes</PagesLibrary>";
								m_currentListType = (int)CvSPListTemplateType.PagesLibrary;
							}
							GetUserDefinedListProperties(ref errExceptionMsg, ref xmlDataString, otherList, otherList.m_nServerTemplate);
							GetAudienceTargetingSetting(ref xmlDataString, docLibrary);
                            // Event sink elements are added only when assembly, class and data are
                            // all non-empty.
                            if ((docLibrary.m_sEventSinkAssembly != "") && (docLibrary.m_sEventSinkClass != "") && (docLibrary.m_sEventSinkData != ""))
							{
								xmlDataString += "<EventSinkAssembly>" + docLibrary.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" + docLibrary.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + docLibrary.m_sEventSinkData + "</EventSinkData>";
							}
                            
							xmlDataString += "<AnonymousPermissionMask>" + docLibrary.m_lAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
							// Results of the alert and permission helpers are not checked. On
							// failure their messages go to errExceptionMsg and the record is still
							// produced.
							GetAlerts(ref errExceptionMsg, ref xmlDataString, otherList, VELTALINConstants.kAlertList);
							xmlDataString += "<HasUniqueRoleAssignments>" + otherList.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";
							xmlDataString += "<ForceCheckout>" + otherList.IsRequireCheckout().ToString() + "</ForceCheckout>";
							GetPermissions(ref errExceptionMsg, otherList, ref xmlDataString);
							xmlDataString += "</FolderMetaData>";
							xmlDataString += "\0";
							break;
						}
						case (int)CvSPListTemplateType.PictureLibrary:
						{
                            m_currentListType = (int)CvSPListTemplateType.PictureLibrary;
							SPDirectDip.CvSPList docLibrary = otherList;
                                // Picture libraries add thumbnail and web image sizes, and write
                                // the event sink elements unconditionally, even when empty.
                                xmlDataString = "<FolderMetaData><Type>Picture Library</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion><ParentWebTemplateId>" + szWebTemplate + "</ParentWebTemplateId><ThumbnailSize>" + docLibrary.m_s_nThumbnailSize + "</ThumbnailSize><WebImageHeight>" + docLibrary.m_s_nWebImageHeight + "</WebImageHeight><WebImageWidth>" + docLibrary.m_s_nWebImageWidth + "</WebImageWidth><Title>" + SPEncode.HtmlEncode(docLibrary.m_sTitle) + "</Title><Description>" + SPEncode.HtmlEncode(docLibrary.m_sDescription) + "</Description><Direction>" + docLibrary.m_s_nDirection + "</Direction><ReadSecurity>" + (docLibrary.m_nReadSecurity).ToString() + "</ReadSecurity><WriteSecurity>" + (docLibrary.m_nWriteSecurity).ToString() + "</WriteSecurity><EnableVersioning>" + (docLibrary.IsEnabledVersioning()).ToString() + "</EnableVersioning><EventSinkAssembly>" + docLibrary.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" + docLibrary.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + docLibrary.m_sEventSinkData + "</EventSinkData><EnableAttachments>" + (docLibrary.IsAttchmentsEnabled()).ToString() + "</EnableAttachments><EnableModeration>" + (docLibrary.IsEnabledModeration()).ToString() + "</EnableModeration><Created>" + docLibrary.m_dtCreated.ToString() + "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + "</ParentWebUrl>";
							GetUserDefinedListProperties(ref errExceptionMsg, ref xmlDataString, otherList, (int)CvSPListTemplateType.PictureLibrary);
							xmlDataString += "<AnonymousPermissionMask>" + docLibrary.m_lAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
							GetAlerts(ref errExceptionMsg, ref xmlDataString, otherList, VELTALINConstants.kAlertList);
							xmlDataString += "<HasUniqueRoleAssignments>" + docLibrary.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";
							GetPermissions(ref errExceptionMsg, otherList, ref xmlDataString);
							xmlDataString += "</FolderMetaData>";
							xmlDataString += "\0";
							break;
						}
						case (int)CvSPListTemplateType.XMLForm:
						{
							m_currentListType = otherList.m_nServerTemplate;
							SPDirectDip.CvSPList docLibrary = otherList;
							// XML form libraries also write the event sink elements
							// unconditionally.
							xmlDataString = "<FolderMetaData><Type>XMLForm Library</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion><ParentWebTemplateId>" + szWebTemplate + "</ParentWebTemplateId><Title>" + SPEncode.HtmlEncode(docLibrary.m_sTitle) + "</Title><Description>" + SPEncode.HtmlEncode(docLibrary.m_sDescription) + "</Description><Direction>" + SPEncode.HtmlEncode(docLibrary.m_s_nDirection.ToString()) + "</Direction><ReadSecurity>" + (docLibrary.m_nReadSecurity).ToString() + "</ReadSecurity><WriteSecurity>" + (docLibrary.m_nWriteSecurity).ToString() + "</WriteSecurity><EnableVersioning>" + (docLibrary.IsEnabledVersioning()).ToString() + "</EnableVersioning><EnableAttachments>" + (docLibrary.IsAttchmentsEnabled()).ToString() + "</EnableAttachments><EnableModeration>" + (docLibrary.IsEnabledModeration()).ToString() + "</EnableModeration><Created>" + docLibrary.m_dtCreated.ToString() + "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + "</ParentWebUrl>";
							xmlDataString += "<EmailInsertsFolder>" + docLibrary.m_sEmailInsertsFolder + "</EmailInsertsFolder>";
							GetUserDefinedListProperties(ref errExceptionMsg, ref xmlDataString, otherList, otherList.m_nServerTemplate);
							xmlDataString += "<EventSinkAssembly>" + docLibrary.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" + docLibrary.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + docLibrary.m_sEventSinkData + "</EventSinkData>";
							xmlDataString += "<AnonymousPermissionMask>" + docLibrary.m_lAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
							GetAlerts(ref errExceptionMsg, ref xmlDataString, otherList, VELTALINConstants.kAlertList);
							xmlDataString += "<HasUniqueRoleAssignments>" + docLibrary.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";
							GetPermissions(ref errExceptionMsg, otherList, ref xmlDataString);
							xmlDataString += "</FolderMetaData>";
							xmlDataString += "\0";
							break;
						}
						case (int)CvSPListTemplateType.InvalidType:
						{
							// A list reporting InvalidType ends with -1, naming the template, the
							// folder path and the web.
							errExceptionMsg = string.Format("Invalid list type '{0}' for item '{1}' in web '{2}'",
								otherList.m_nServerTemplate.ToString(), m_sFolderPath, m_CvSPWeb.m_sUrl);
							return -1;
						}
						case (int)CvSPListTemplateType.Events:
						case (int)CvSPListTemplateType.Tasks:
						case (int)CvSPListTemplateType.Posts:
						case (int)CvSPListTemplateType.Links:
						case (int)CvSPListTemplateType.Categories:
						case (int)CvSPListTemplateType.Comments:
						case (int)CvSPListTemplateType.SPCatalogTaxonomy:												 
						case (int)CvSPListTemplateType.IssueTracking:
						case (int)CvSPListTemplateType.SPStorageManagementPolicy:
						case (int)CvSPListTemplateType.Announcements:
						case (int)CvSPListTemplateType.Contacts:
						case (int)CvSPListTemplateType.Survey:
						case (int)CvSPListTemplateType.GenericList:
						case (int)CvSPListTemplateType.CustomGrid:				
						case (int)CvSPListTemplateType.DiscussionBoard:
						case (int)CvSPListTemplateType.SPCustomList:
						// The named cases share the default branch, so every other template gets
						// this generic description, including base type, flags, advanced
						// properties and audience targeting.
						default:
						{
							m_currentListType = otherList.m_nServerTemplate;
							xmlDataString = "<FolderMetaData>";
   							xmlDataString += "<Type>" + ((CvSPListTemplateType)otherList.m_nServerTemplate).ToString() + "</Type>";
                            xmlDataString += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
							xmlDataString += "<BaseTemplate>" + ((CvSPListTemplateType)otherList.m_nServerTemplate).ToString() + "</BaseTemplate>";
							xmlDataString += "<BaseType>" + ((CvSPBaseType)otherList.m_nBaseType).ToString() + "</BaseType>";
							xmlDataString += "<ParentWebTemplateId>" + szWebTemplate + "</ParentWebTemplateId>";
							xmlDataString += "<ReadSecurity>" + (otherList.m_nReadSecurity).ToString() + "</ReadSecurity>";
							xmlDataString += "<WriteSecurity>" + (otherList.m_nWriteSecurity).ToString() + "</WriteSecurity>";
							xmlDataString += "<EnableVersioning>" + (otherList.IsEnabledVersioning()).ToString() + "</EnableVersioning>";
							xmlDataString += "<EnableAttachments>" + (otherList.IsAttchmentsEnabled()).ToString() + "</EnableAttachments>";
							xmlDataString += "<EnableModeration>" + (otherList.IsEnabledModeration()).ToString() + "</EnableModeration>";
							xmlDataString += "<Direction>" + otherList.m_s_nDirection.ToString() + "</Direction>";
							xmlDataString += "<Description>" + Microsoft.SharePoint.Utilities.SPEncode.HtmlEncode(otherList.m_sDescription.ToString()) + "</Description>";
							GetListAdvancedProperties(ref xmlDataString, otherList);
							xmlDataString += "<AnonymousPermissionMask>" + otherList.m_lAnonymousPermMask.ToString() + "</AnonymousPermissionMask>";
							GetUserDefinedListProperties(ref errExceptionMsg, ref xmlDataString, otherList, otherList.m_nServerTemplate);
							GetAudienceTargetingSetting(ref xmlDataString, otherList);
							GetAlerts(ref errExceptionMsg, ref xmlDataString, otherList, VELTALINConstants.kAlertList);
							xmlDataString += "<HasUniqueRoleAssignments>" + otherList.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";
							GetPermissions(ref errExceptionMsg, otherList, ref xmlDataString);
							xmlDataString += "</FolderMetaData>";
							xmlDataString += "\0";
							break;
						}
					}

					// Each branch reaching here has ended its XML with a NUL, which is framed here
					// with its UTF-16 byte count.
					UnicodeEncoding convertString = new UnicodeEncoding();
					byte[] stringValue = convertString.GetBytes(xmlDataString);
					byte[] stringLength = BitConverter.GetBytes((uint)stringValue.Length);
					folderData = new byte[stringLength.Length + stringValue.Length];
					stringLength.CopyTo(folderData, 0);
					stringValue.CopyTo(folderData, stringLength.Length);
					stringValue = null;
					stringLength = null;
				}
				else
				{
					// Paths containing '/' are folders inside a list and get only their type and
					// SharePoint version.
					byte[] attributeValue = new UnicodeEncoding().GetBytes("<FolderMetaData><Type>Folder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>" + "\0");
					byte[] attributeLength = BitConverter.GetBytes((uint)attributeValue.Length);
					folderData = new byte[attributeLength.Length + attributeValue.Length];
					attributeLength.CopyTo(folderData, 0);
					attributeValue.CopyTo(folderData, attributeLength.Length);
					attributeValue = null;
					attributeLength = null;
				}
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				return -1;
			}
            return 0;
        }

        /// <summary>
        /// Builds the item record for whatever the flags describe: a view, a non-library list item,
        /// a historical version, a web meta-data file, or, when none is set, the current document
        /// in a library. The view, version and meta-data flags are cleared after use; the list-item
        /// branch leaves m_bIsOtherList unchanged. For a document, FileMetaData holds properties,
        /// permissions, parent list type, writable fields, moderation, audience and document
        /// alerts. fileData holds the content, or the first chunk of an HTTP download for files at
        /// or above the large-file threshold.
        /// </summary>
        public int BackupItem(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData, ref string sUserSID)
        {
			string sAuthor = "NOT_AVAILABLE";
			string sEditor = "NOT_AVAILABLE";
            int fileNotFound=0;
			try
			{
				if(m_bIsView)
				{
					if(BackupView(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData)!=0)
					{
						m_bIsView=false;
						return -1;
					}
					else
					{
						m_bIsView = false;
						return 0;
					}
				}
				else if (m_bIsOtherList)
				{
					if (BackupOtherListItem(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
						return -1;
					return 0;
				}
                else if (m_bIsDocFromVersionHistory)
                {
                    int ret=BackupVersion(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData, ref sUserSID);
                    if (-1==ret)
                    {
                        m_bIsDocFromVersionHistory = false;
                        return -1;
                    }
                    else
                    {
                        m_bIsDocFromVersionHistory = false;
                        // BackupVersion returns 1 when it has started a chunked download, and that
                        // 1 is passed on; any other non-failure result becomes 0.
                        return 1==ret?1:0;
                    }
                }
                else if(m_bIsWebMetaDataFilesFolder == true)
                {
                    if (BackupWebMetaDataFile(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIsWebMetaDataFilesFolder = false;
                        return -1;
                    }
                    else
                    {
                        m_bIsWebMetaDataFilesFolder = false;
                        return 0;
                    }
                }
				try
				{
					// Author and editor fall back to NOT_AVAILABLE when absent or when reading
					// them throws.
					sAuthor = "NOT_AVAILABLE";
					if (m_OtherListItem.GetAuthor() != null)
						sAuthor = m_OtherListItem.GetAuthor().m_sLogin;
				}
				catch (Exception)
				{
					sAuthor ="NOT_AVAILABLE";
				}
				try
				{
					sEditor = "NOT_AVAILABLE";
					if (m_OtherListItem.GetEditor() != null)
						sEditor = m_OtherListItem.GetEditor().m_sLogin;
				}
				catch (Exception)
				{
					sEditor ="NOT_AVAILABLE";
				}

                StringBuilder xmlDataString = new StringBuilder();
                // ServerRelativeUrl is the folder, '/' and the file name, whereas the meta-data
                // file record stores only the folder.
                string refAtt = "<FileMetaData><Name>" + m_OtherListItem.m_sLeafName + "</Name><Author>" + sAuthor + "</Author><ModifiedBy>" + sEditor + "</ModifiedBy><Size>" + m_OtherListItem.m_s_nSize + "</Size><ServerRelativeUrl>" + m_OtherListItem.m_sDirName + "/" + m_OtherListItem.m_sLeafName + "</ServerRelativeUrl><Version>" + m_OtherListItem.m_sUIVersionString + "</Version><TimeCreated>" + (Convert.ToDateTime(m_OtherListItem.m_s_dtCreated)).ToString() + "</TimeCreated><TimeLastModified>" + m_OtherListItem.m_dtTimeLastModified + "</TimeLastModified>";
                // A check-in comment is added only when non-empty. m_sCheckinComment must not be
                // null, because its Length is read.
                if (m_OtherListItem.m_sCheckinComment != "" && m_OtherListItem.m_sCheckinComment.Length != 0)
                    refAtt = refAtt + "<CheckInComment>" + SPEncode.HtmlEncode(m_OtherListItem.m_sCheckinComment) + "</CheckInComment>";
                xmlDataString.Append(refAtt);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                string sPermissionString = "";
                xmlDataString.Append("<HasUniqueRoleAssignments>" + m_OtherListItem.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>");
                GetPermissions(ref errExceptionMsg, m_OtherListItem, ref sPermissionString);
                if (sPermissionString.Length != 0)
                    xmlDataString.Append(sPermissionString);
				bool bBackupFileForTypeGallery = false;
                string sBaseType = "Document Library";
                // ParentListType names the library kind from m_currentListType, which BackupFolder
                // set for this list; types not listed keep 'Document Library'.
                switch (m_currentListType)
                {
                    case (int)CvSPListTemplateType.DocumentLibrary:
                        sBaseType = "Document Library";
                        if (bBackupFileForTypeGallery == false)
                            bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.WebPageLibrary:
                        sBaseType = "Wiki Page Library";
                        bBackupFileForTypeGallery = true;
                        break;
					case (int)CvSPListTemplateType.TransMgmtLib:
						sBaseType = "Translation Management Library";
                        bBackupFileForTypeGallery = true;
						break;
                    case (int)CvSPListTemplateType.SlideLibrary:
                        sBaseType = "Slide Library";
                        bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.PagesLibrary:
                        sBaseType = "Pages Library";
                        bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.ReportLibrary:
                        sBaseType = "Report Library";
                        bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.DataConnectionLibrary:
                        sBaseType = "Data Connection Library";
                        bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.PictureLibrary:
                        sBaseType = "Picture Library";
                        bBackupFileForTypeGallery = true;
                        break;
                    case (int)CvSPListTemplateType.XMLForm:
                        sBaseType = "XmlForm Library";
                        break;
                    default:
                        break;
                }
                xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", sBaseType);

				// m_CvSPFile is the item's file and is read again below for its size and content.
				m_CvSPFile = m_OtherListItem.GetFile();
                xmlDataString.Append("<FileType>Document</FileType>");
                SPDirectDip.CvSPListItem spLI = m_OtherListItem;
                if (spLI != null)
                {
                    int nLoop = 0;
                    bool bFirst = true;
                    if (spLI.m_Fields != null)
                    {
                        for (int ctr = 0; ctr < spLI.m_Fields.Count; ctr++)
                        {
                            string fPropStr = "";
                            SPDirectDip.CvSPField field = spLI.m_Fields[ctr];
                            // Read-only fields and ContentTypeId are skipped, as are fields
                            // without a name or a static name.
                            if (field.bReadOnly || (field.sName == "ContentTypeId"))
                                continue;
                            string sXmlFieldName = field.sName;
                            if (sXmlFieldName != null)
                            {
                                string sXmlFieldStaticName = field.sStaticName;
                                if (sXmlFieldStaticName != null)
                                {
                                    // At the first field that is written, the document's metadata
                                    // properties from GetMetaInfo are added once, before the
                                    // regular fields. A property is included only when it is
                                    // writable, is not WikiField, is not a list field (GetField
                                    // returns null or throws), and has a value. Such properties
                                    // use an FPRPC_Type element instead of InternalName and Type.
                                    if (bFirst == true)
                                    {
										bFirst = false;
										ArrayList metaInfoMapList = spLI.GetMetaInfo();
										if (metaInfoMapList != null)
										{
											for (int ctrm = 0; ctrm < metaInfoMapList.Count; ctrm++)
											{
												// Ignore readonly properties
												if (((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).IsReadonly)
													continue;
												if (((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Name == "WikiField")
													continue;
												try
												{
													CvSPField ttField = spLI.GetField(((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Name);
													if (ttField != null)
													continue;
												}
												catch
												{
												}
                                                fPropStr = string.Format("<Field_{0}_Title>{1}</Field_{0}_Title>", nLoop, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Name));
												fPropStr += string.Format("<Field_{0}_FPRPC_Type>{1}</Field_{0}_FPRPC_Type>", nLoop, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Type));
												if (((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Value != null)
												{
													fPropStr += string.Format("<Field_{0}_Value>{1}</Field_{0}_Value>", nLoop, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)(metaInfoMapList[ctrm])).Value));
													nLoop++;
													xmlDataString.Append(fPropStr);
												}												
											}
										}
                                    }
                                    {
                                        // When the static name is WikiField, the title also
                                        // becomes 'WikiField'.
                                        if (sXmlFieldStaticName == "WikiField")
                                            sXmlFieldName = "WikiField";
                                        fPropStr = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", nLoop, SPEncode.HtmlEncode(sXmlFieldName), nLoop);
                                        fPropStr += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", nLoop, SPEncode.HtmlEncode(sXmlFieldStaticName), nLoop);
                                        string sDescription = field.sDescription;
                                        if (sDescription != null)
                                            fPropStr += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", nLoop, SPEncode.HtmlEncode(sDescription), nLoop);
                                        string xmlFieldType = field.sType;
                                        // Fields of unsupported types are dropped entirely, index
                                        // included. For supported types the value element is
                                        // appended to the buffer at once, before fPropStr, so in
                                        // the output Field_n_Value comes before Field_n_Title. An
                                        // empty value writes no Value element, and DateTime values
                                        // are converted to local time.
                                        if (xmlFieldType != null && IsSupportedProppertyType(xmlFieldType))
                                        {
                                            fPropStr += string.Format("<Field_{0}_Type>{1}</Field_{2}_Type>", nLoop, xmlFieldType, nLoop);
                                            if (field.sValue != null && field.sValue != "")
                                            {
                                                if (xmlFieldType.ToUpper() == "DATETIME")
                                                {
                                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nLoop, (Convert.ToDateTime(field.sValue)).ToLocalTime().ToString(), nLoop);
                                                }
                                                else
                                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", nLoop, SPEncode.HtmlEncode(field.sValue), nLoop);
                                            }
                                            nLoop++;
                                            xmlDataString.Append(fPropStr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", nLoop.ToString());

                    BackupListItemModerationInfo(ref xmlDataString, ref spLI);
                    BackupAudienceList(ref xmlDataString, ref spLI);
                }
                //Get alerts info for document library and document level
                if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DocumentLibrary || m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.PictureLibrary)
                {
                    string stra = "";
                    try
                    {
                        GetAlerts(ref errExceptionMsg, ref stra, m_otherList, VELTALINConstants.kAlertDoc);
                        xmlDataString = xmlDataString.Append(stra);
                    }
                    catch (Exception)
                    {
                    }
                }

                xmlDataString.Append("</FileMetaData>");
                byte[] attributeValue = new UnicodeEncoding().GetBytes(xmlDataString.ToString());
                byte[] fileMetaDataLength = BitConverter.GetBytes((uint)(attributeValue.Length));
                fileMetaData = new byte[fileMetaDataLength.Length + attributeValue.Length];
                fileMetaDataLength.CopyTo(fileMetaData, 0);
                attributeValue.CopyTo(fileMetaData, fileMetaDataLength.Length);

                // Files whose size reaches m_nLargeFileSizeThresholdVal are streamed: fileData
                // gets the first chunk and the download stays open for later ReadFileDataInChunks
                // calls. A stream that yields no data on the first read gives -1.
                if (m_CvSPFile.m_s_nSize != null && Convert.ToInt32(m_CvSPFile.m_s_nSize) >= m_nLargeFileSizeThresholdVal)
                {
                    string fileUrl = m_CvSPVirtualServer.m_sUrl;
                    fileUrl+=m_OtherListItem.m_sDirName + "/" + m_OtherListItem.m_sLeafName;
                    int nRetVal = ReadFileDataInChunks(ref errExceptionMsg, ref fileData, ref fileUrl, true);
                    if (-1 == nRetVal)
                        return -1;
                    else if (1 == nRetVal)
                    {
                        fileNotFound = 0;
                        return -1;
                    }
                    else
                        fileNotFound = 0;
                }
                else
                {
                    // A null fileData after GetFileContent becomes an exception carrying the
                    // file's error text.
                    m_CvSPFile.GetFileContent(ref fileData);
                    if(fileData == null)
						throw new Exception(m_CvSPFile.GetError());
                    // For whole-file reads the recorded size is replaced by the number of bytes
                    // actually read, so itemAttributes reports the real content length.
                    m_CvSPFile.m_s_nSize = "";
                    m_CvSPFile.m_s_nSize = fileData.Length.ToString();
                }

                byte[] byteArray = new byte[] { 0x12 };
                Encoding encoding = System.Text.Encoding.ASCII;
                char[] asciiChars = new char[encoding.GetCharCount(byteArray, 0, byteArray.Length)];
                encoding.GetChars(byteArray, 0, byteArray.Length, asciiChars, 0);
                string asciiString = new string(asciiChars);

                bool bIsEnabledVersion = false;
                try
                {
                    if (m_otherList.IsEnabledVersioning())
                        bIsEnabledVersion = true;
                }
                catch (Exception)
                {
                }
                // With versioning on, itemAttributes starts with the UI version. Without it the
                // version is followed by '!', for example '2.0!', and then by the separator,
                // author, separator, file name, separator and size.
                if (bIsEnabledVersion)
                {
					itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
						m_OtherListItem.m_sUIVersionString, asciiString, sAuthor,
						asciiString, m_CvSPFile.m_sName, asciiString, m_CvSPFile.m_s_nSize);
                }
                else
                {
					itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
						m_OtherListItem.m_sUIVersionString, asciiString, sAuthor,
						asciiString, m_CvSPFile.m_sName, asciiString, m_CvSPFile.m_s_nSize);
                }
                try
                {
                    // sUserSID gets the author's numeric user ID; if that fails it keeps the
                    // caller's value.
                    sUserSID=m_OtherListItem.GetAuthor().m_nUserId.ToString();
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                byteArray = null;
                asciiChars = null;
                asciiString = null;
                attributeValue = null;
                fileMetaDataLength = null;
                xmlDataString = null;
                refAtt = null;
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
			if(1!=fileNotFound)
				return 0;
			return 1;
		}

        /// <summary>
        /// Returns 1 while large attachments are flagged as pending and 0 otherwise.
        /// </summary>
        public int HasLargeAttachments()
        {
            if (false == m_bHasLargeAttachments)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Dequeues the next large attachment: strFileUrl gets its URL and fileSize the size as an
        /// eight-byte long in machine byte order. Returns 0 for an entry, 1 when the URL queue is
        /// empty (which also clears m_bHasLargeAttachments), or -1 with the exception text. The URL
        /// is removed before the size is read, so a missing size entry or one that is not a boxed
        /// long still drops that URL.
        /// </summary>
        public int GetNextLargeAttachmentFileInfo(ref string errExceptionMsg, ref string strFileUrl, ref byte[] fileSize)
        {
            int retVal = 0;

            try
            {
                if (0 != m_alistLargeAttachmentFileUrls.Count)
                {
                    strFileUrl = (string)m_alistLargeAttachmentFileUrls[0];
                    m_alistLargeAttachmentFileUrls.RemoveAt(0);

                    long lFileSize = (long)(m_alistLargeAttachmentSize[0]);
                    byte[] fileSizeData = BitConverter.GetBytes(lFileSize);

                    fileSize = new byte[fileSizeData.Length];
                    fileSizeData.CopyTo(fileSize, 0);
                    m_alistLargeAttachmentSize.RemoveAt(0);
                }
                else
                {
                    retVal = 1;//All files are backed up
                    m_bHasLargeAttachments = false;
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                retVal = -1;
            }
            
            return retVal;
        }
        
        /// <summary>
        /// Chunk size for ReadFileDataInChunks: 51,200 bytes.
        /// </summary>
        const int bufferSize = (1024 * 50);
        /// <summary>
        /// Reads the next chunk of a file over HTTP. With bFirstTime set it first sends a GET for
        /// fileUrl with the process's default credentials and keeps the response stream in
        /// m_FileInStream; calls with bFirstTime false continue that stream. Each call returns 0
        /// with up to 51,200 bytes in fileData, trimmed to the bytes read, or 1 with fileData null
        /// once the stream is exhausted and closed, or -1 with the exception text. For a
        /// 120,000-byte file whose reads fill the buffer, the chunks are 51,200, 51,200 and 17,600
        /// bytes, followed by 1.
        /// </summary>
        public int ReadFileDataInChunks(ref string errExceptionMsg, ref byte[] fileData, ref string fileUrl, bool bFirstTime)
        {
            int iBufferSize = bufferSize;
            int bytesRead;
            int retVal=0;
            try
            {
                if (bFirstTime == true)
                {
	                Uri olduri = new Uri(fileUrl);
					System.Net.WebRequest WebRequestObject = System.Net.WebRequest.Create(olduri);
					WebRequestObject.Method = "GET";
					// A Timeout of -1 makes the request wait indefinitely.
					WebRequestObject.Timeout = -1;
					WebRequestObject.Credentials = System.Net.CredentialCache.DefaultCredentials;
					System.Net.WebResponse Response = WebRequestObject.GetResponse();
					m_FileInStream = Response.GetResponseStream();
                }

                // A fresh buffer is allocated on every call, so the chunk handed out by the
                // previous call is not overwritten.
                fileData = new byte[iBufferSize]; 
                bytesRead = m_FileInStream.Read(fileData, 0, iBufferSize);
                if (bytesRead == 0)
                {
                    m_FileInStream.Close();
                    fileData = null;
                    retVal = 1;
                }
                else if (iBufferSize != bytesRead)
                {
                    if (bytesRead < iBufferSize && bytesRead > 0)
                    {
                        byte[] smallFileData = new byte[bytesRead];
                        Array.Copy(fileData, smallFileData, bytesRead);
                        fileData = null;
                        fileData = new byte[bytesRead];
                        smallFileData.CopyTo(fileData, 0);
                    }
                    else
                    {
                        fileData = null;
                        retVal = -1;
                        m_FileInStream.Close();
                        errExceptionMsg = "Stream read returned < 0 no of bytes as ret val.";
                    }
                }
            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                retVal = -1;
            }
            
            return retVal;
        }
		#region ISPDirectDipBackup Members
		/// <summary>
		/// These interface members forward to the base class implementations.
		/// </summary>
		string SPDirectDipInterfaces.ISPDirectDipBackup.GetSQLServerInstance()
		{
			return base.GetSQLServerInstance();
		}

		string SPDirectDipInterfaces.ISPDirectDipBackup.GetConfigDB()
		{
			return base.GetConfigDB();
		}

		string SPDirectDipInterfaces.ISPDirectDipBackup.GetMachineName()
		{
			return base.GetMachineName();
		}

		#endregion
	}
}
