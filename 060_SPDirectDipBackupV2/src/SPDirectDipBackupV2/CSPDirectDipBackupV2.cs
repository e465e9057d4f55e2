/*
 * Backs up SharePoint webs, areas, lists, views, list items, document versions and web-part pages.
 * Each object becomes a UTF-16 XML metadata block with a 4-byte length prefix, usually paired with
 * a file-data buffer and an attribute string of fields joined by a one-character separator. Mode
 * flags and the current web, list, item and version objects are inherited from the base class, and
 * they decide which builder BackupFolder and BackupItem call. Most of these flags are cleared
 * after one use. Files at or above the configured size threshold are not loaded whole: BackupItem
 * or BackupVersion returns 1 after ReadFileDataInChunks opens an HTTP stream, and later calls keep
 * reading that shared stream in 51200-byte pieces. The public helpers for web parts, user logins,
 * calculated formulas, view HTML, quick-launch flags and dates cache their SPSite, SPWeb or
 * web-service objects between calls and reopen them only when the requested GUID or URL changes.
 */
#undef __USING_VS2003__
#define __COPYBROWSEDATA__

#define __ENABLE_EXCEPTION_HANDLING__

using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Security;
using System.Threading;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Text;
using System.Reflection;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.Win32;
using System.Collections.Generic;

using SPDirectDip;
using FPSEHandler;
using SPV2DirectDipHelper;
using Microsoft.SharePointPortalServer.WebQueryService;

using SPDirectDipBackupV2.Views;

namespace SPDirectDipBackupV2
{
    /// <summary>
    /// Extends CSPDocOfflineV2 and implements ISPDirectDipBackup. The three explicit interface
    /// members at the end answer the SQL instance, configuration database and machine name queries
    /// by forwarding to the base class, while the public Backup and Get methods produce the
    /// metadata and data buffers.
    /// </summary>
    public class CSPDirectDipBackupV2:SPDocOfflineV2.CSPDocOfflineV2,SPDirectDipInterfaces.ISPDirectDipBackup
    {
        // For Encoding Strings:
        protected String m_sEncoded;                                        // temp storage for encoded string
        /// <summary>
        /// Title of the most recent discussion-board folder that BackupOtherListItem handled, or
        /// "N/A" when reading that item's title threw; only that method writes it.
        /// </summary>
        protected String m_sDiscussionBoardTopicTitle = "";
        /// <summary>
        /// Response stream opened by ReadFileDataInChunks on a first call and read again by later
        /// calls. It is closed when a read returns no bytes or fails, so one instance can follow
        /// only one chunked download at a time.
        /// </summary>
        private System.IO.Stream m_FileInStream;
        /// <summary>
        /// Size in bytes at or above which BackupItem, and BackupVersion when m_bUseOffline is
        /// false, stream a file through ReadFileDataInChunks instead of loading it whole.
        /// Initialize sets it; before that it is 0, so any file with a known size would take the
        /// chunked path.
        /// </summary>
        private long m_nLargeFileSizeThresholdVal;
        /// <summary>
        /// Value reported by HasLargeAttachments; GetNextLargeAttachmentFileInfo resets it to false
        /// once the two queues below are empty.
        /// </summary>
        private bool m_bHasLargeAttachments;
        /// <summary>
        /// Queue of attachment URLs consumed from the front by GetNextLargeAttachmentFileInfo;
        /// position i here belongs with position i of m_alistLargeAttachmentSize.
        /// </summary>
        private System.Collections.ArrayList m_alistLargeAttachmentFileUrls = new System.Collections.ArrayList();  
        /// <summary>
        /// Sizes matching the URLs above, kept in the same order; each element is unboxed as a long
        /// when read, so entries must be stored as long values or the read fails with -1.
        /// </summary>
        private System.Collections.ArrayList m_alistLargeAttachmentSize = new System.Collections.ArrayList();

        /// <summary>
        /// Site cached by BackupWebPartsForDD, GetUserLoginName and GetCalculateFieldFormula; it is
        /// disposed and reopened only when a call names a different site GUID string.
        /// </summary>
        private SPSite m_SPSite;
        /// <summary>
        /// Web cached together with m_SPSite under the same rule, compared against the requested
        /// web GUID string.
        /// </summary>
        private SPWeb m_SPWeb;
        /// <summary>
        /// Views web-service proxy reused by GetViewPropertiesUsingWebRequest for as long as the
        /// target web URL stays the same.
        /// </summary>
        private Views.Views m_ViewsService;
        /// <summary>
        /// Holds the last string produced by the epoch-seconds date helpers; each of them also
        /// returns it.
        /// </summary>
        protected string m_sDateTime = "";
        /// <summary>
        /// Web opened by GetQuickLaunchProperty for the URL in m_sQLFUrl and reused while later
        /// calls pass the same URL, compared without regard to case.
        /// </summary>
        private SPWeb m_SPQuickWeb;
        /// <summary>
        /// URL that m_SPQuickWeb was opened for; null until GetQuickLaunchProperty first runs.
        /// </summary>
        protected string m_sQLFUrl;

        /// <summary>
        /// Win32 INI reader: copies the value of key in section of the file at filePath into
        /// retVal, at most size characters, or def when the key is absent, and returns the number
        /// of characters copied.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
		private static extern int GetPrivateProfileString(
			string section, 
			string key,
			string def, 
			System.Text.StringBuilder retVal,
            int  size, string filePath);

        // ========================================================================================
        // PUBLIC FUNCTIONS
        // ========================================================================================
        public CSPDirectDipBackupV2()
        {
            // Offline mode is off for this class, which lets BackupVersion choose the chunked
            // download for versions at or above the threshold.
            m_bUseOffline = false;
        }

        /// <summary>
        /// Delegates to DirectDipHelperClass.GetSPConfig with the target file path; the helper's
        /// boolean comes back unchanged and any message it writes arrives through sError.
        /// </summary>
        protected bool BuildCvSPMachine(string sFile, out string sError)
        {
            // Assigned first because sError is an out parameter and must hold a value before it is
            // passed on by reference.
            sError = "";
            DirectDipHelperClass helperObj = new DirectDipHelperClass();
            return helperObj.GetSPConfig(ref sError, sFile);
        }

        /// <summary>
        /// Three steps run in order, and the first failure stops the chain with its message in
        /// sError. The helper handles CvSPMachine.ini under the agent directory,
        /// SetConfigurationEnv then receives that same path, and only after both succeed is the SQL
        /// Server connection opened for m_sSQLServerInstance.
        /// </summary>
        protected override bool InitializeDirectDipEnv(out string sError)
        {
            // Joins the agent directory and the file name with a backslash; a directory of
            // C:\Agent gives C:\Agent\CvSPMachine.ini.
            string sFile = m_sAgentDirectory + "\\CvSPMachine.ini";
            sError = "";
            if (BuildCvSPMachine(sFile, out sError) == false)
                return false;

            if (SetConfigurationEnv(sFile, ref sError) == false)
                return false;

            if (SPDirectDip.CInitSQLServer.InitializeSQLServerConnection(m_sSQLServerInstance, out sError) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Returns false for every list title and template.
        /// </summary>
        protected override bool FilterList(string sListTitle, SPDirectDip.CvSPListTemplateType listTemplate)
        {
            return false;
        }

        /// <summary>
        /// Overload with a trailing sScope output. It sets every output to an empty string and
        /// returns true without contacting any server. The overload without sScope further down is
        /// the one that queries the Views web service.
        /// </summary>
        public bool GetViewPropertiesUsingWebRequest(string sWebURL, string sListName, string sViewGUID, out string sViewFields, out string sQuery, out string sRowLimit,
                    out string sAggregations, out string sViewStyle, out string sGroupByHeader, out string sGroupByFooter, out string sViewHeader, out string sViewBody, out string sViewFooter, 
                    out string sViewEmpty, out string sScript, out string sPagedRowset, out string sPagedClientCallbackRowset, out string sPagedRecurrenceRowset, 
                    out string sToolbar, out string sScope, out string sError)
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
            return true;
        }

        /// <summary>
        /// Returns 0 with empty content types and an empty error for any input; no SharePoint
        /// object is opened.
        /// </summary>
        public int GetContentTypesConfigured(string sSiteGuid, string sWebGuid, string sListGuid, int nFieldId, 
            out string sContentTypes, out string sError)
        {
            sContentTypes = "";
            sError = "";
            return 0;
        }

        /// <summary>
        /// Maps a URL to the full virtual-server link listed by DirectDipHelperClass. The helper
        /// writes one link per line into a temporary file, and each line is keyed by its text up to
        /// and including the last '/'. sURL has to equal one of those keys exactly. sURL_Name
        /// starts out as sURL, so a caller that ignores the false result still holds the input.
        /// </summary>
        protected override bool GetVirtualServer(string sURL, out string sURL_Name, out string sErrException)
        {
            sErrException = "";
            sURL_Name = sURL;
            try
            {
                string sAbsoluteVRLink = "";
                string sServerRelativeURL = "";
                string sTmpFileName="";
                // The base class supplies a temporary path derived from sURL; "DeleteMe" is
                // appended to it, and the file at that name is removed after a successful lookup.
                this.GetTempFileName(ref sErrException, ref sTmpFileName, sURL, null, null, null);
                sTmpFileName += "DeleteMe";

                DirectDipHelperClass helper = new DirectDipHelperClass();
                // A helper failure returns false, with the helper's own message already in
                // sErrException.
                if (!helper.GetSPVirtualServers(ref sErrException, sTmpFileName))
                    return false;

                Hashtable h = new Hashtable();
                System.IO.FileStream fs = new System.IO.FileStream(sTmpFileName, System.IO.FileMode.Open);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                // Peek returns -1 at end of stream, so the loop reads every line, including a last
                // line without a line break.
                while (sr.Peek() >= 0)
                {
                    sAbsoluteVRLink = sr.ReadLine();
                    // The key is the line up to and including its last '/': a line "A/B/c" is
                    // stored under "A/B/". A line with no '/' makes LastIndexOf return -1, so its
                    // key is the empty string.
                    sServerRelativeURL = sAbsoluteVRLink.Substring(0, sAbsoluteVRLink.LastIndexOf('/') + 1);
                    // Two lines with the same key make Hashtable.Add throw, and the outer catch
                    // turns that into false with the exception message.
                    h.Add(sServerRelativeURL, sAbsoluteVRLink);
                }
                fs.Flush();
                fs.Close();

                try
                {
                    // For a key that is not present the indexer returns null and ToString throws;
                    // the inner catch reports that as false.
                    sURL_Name = h[sURL].ToString();
                }
                catch (Exception e1)
                {
                    sErrException = e1.Message;
                    return false;
                }

                if (System.IO.File.Exists(sTmpFileName))
                    System.IO.File.Delete(sTmpFileName);
                return true;

            }
            catch (Exception eX)
            {
                sErrException = eX.Message;
                return false;
            }
        }

        /// <summary>
        /// Appends every line of the helper's listing file to arrServers, after whatever the list
        /// already holds. The helper's third argument is true here, unlike GetVirtualServer.
        /// Returns 0 on success, or -1 with the exception text appended to errExceptionMsg.
        /// </summary>
        protected override int GetAllVirtualServers(ref string errExceptionMsg, ref System.Collections.ArrayList arrServers)
        {
            try
            {
                string sFilename = "";
                // The temporary name is requested with empty strings instead of a URL.
                GetTempFileName(ref errExceptionMsg, ref sFilename, "", "", "", "");

                DirectDipHelperClass helper = new DirectDipHelperClass();

                // A false result is turned into an exception so that the single catch below sets
                // the -1 result.
                if (helper.GetSPVirtualServers(ref errExceptionMsg, sFilename, true) == false)
                {
                    throw new Exception(errExceptionMsg);
                }

                System.IO.FileStream fs = new System.IO.FileStream(sFilename, System.IO.FileMode.Open);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                while(sr.Peek()>=0)
                {
                    arrServers.Add(sr.ReadLine()); 
                }
                fs.Flush();
                fs.Close();

                return 0;
            }
            catch (Exception e) 
            {
                errExceptionMsg += e.Message; return -1;
            }
        }

        /// <summary>
        /// Expects a name ending in ":&lt;GUID&gt;". It looks up that list item in m_otherList, or
        /// the subfolder with that GUID when no item matches, and returns the item's created time
        /// in modifyTime. On success it also stores the item in m_OtherListItem and sets
        /// m_bIsOtherList, which makes the next BackupItem call go to BackupOtherListItem.
        /// </summary>
        protected override int GetTimeInfoForListItem(ref string errExceptionMsg, ref System.DateTime modifyTime, string sFileName)
        {
            // The last colon is used, so only the text after it counts: "Topic:Part:<guid>" yields
            // "<guid>". A name with no colon returns -1 with a message.
            int nIdAt = sFileName.LastIndexOf(":");
            string sId = "";
            if (nIdAt > -1)
            {
                // Skips past the colon. A name ending in ':' gives an empty substring, which the
                // GUID constructor below rejects, so that case also returns -1.
                ++nIdAt;
                try
                {
                    sId = sFileName.Substring(nIdAt);
                }
                catch (Exception)
                {
                    errExceptionMsg = "Error parsing '" + sFileName + "' to get the ID.";
                    return -1;
                }
            }
            else
            {
                errExceptionMsg = "Cannot find ID in '" + sFileName + "'";
                return -1;
            }
            CvSPListItem item = null;
            try
            {
                // A malformed GUID throws FormatException here and ends in the catch with -1.
                item = m_otherList.GetListItem(new Guid(sId));
                if (item == null)
                {
                    // Folders are not returned by GetListItem, so they are fetched as a CvSPFolder
                    // and then viewed as a list item, which gives both cases the same fields.
                    CvSPFolder subFolder = null;
                    if (m_otherList.GetListSubFolder(new Guid(sId), out subFolder) == false)
                    {
                        throw new Exception(m_otherList.GetError());
                    }
                    item = subFolder.GetFolderAsListItem();
                    if (item == null)
                    {
                        throw new Exception(m_otherList.GetError());
                    }
                }
            }
            catch(Exception ex)
            {
                errExceptionMsg = String.Format("Failed to get the List Item : {0}",
                    ex.ToString());
                return -1;
            }

            // The creation time, not a modification time, fills modifyTime. Convert.ToDateTime
            // parses the stored value with the current culture, and a null value gives
            // DateTime.MinValue.
            modifyTime = Convert.ToDateTime(item.m_s_dtCreated);
            // These two assignments are the state that BackupItem and BackupOtherListItem read on
            // the next call.
            m_OtherListItem = item;
            m_bIsOtherList = true;
            return 0;
        }

        /// <summary>
        /// The template numbers follow the inline comments. Usage reports, web templates and web
        /// parts count as galleries, while the master page gallery falls into the false branch with
        /// every other type. BackupOtherListItem uses this answer to refuse attachments and to back
        /// up the item's file content as its data.
        /// </summary>
        protected override bool IsSupportedGallery(SPDirectDip.CvSPListTemplateType iType)
        {
            bool bReturn = false;
            switch (iType)
            {
                case CvSPListTemplateType.cvUsageReportsLibrary:        // 111
                case CvSPListTemplateType.WebTemplateCatalog :        // 113
                case CvSPListTemplateType.WebPartCatalog:                // 114
                    bReturn = true;
                    break;
                case CvSPListTemplateType.MasterPageCatalog :         // 112
                default:
                    bReturn = false;
                    break;
            }
            return bReturn;
        }


        /// <summary>
        /// Builds the folder block for a list view: a short XML string with the type and SharePoint
        /// version, NUL-terminated, encoded as UTF-16 and preceded by its byte length. Returns 0,
        /// or -1 with the message appended to sErrExceptionMsg.
        /// </summary>
        int BackupView(ref string sErrExceptionMsg, ref byte[] folderData)
        {
            int nStatus = 0;
            try
            {
                string sTemp;
                sTemp = "<FolderMetaData><Type>List View</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                // The appended '\0' becomes two zero bytes after UTF-16 encoding and is counted in
                // the length prefix, like the NUL ending every folder block built in this class.
                sTemp += '\0';
                UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();
                byte[] metaDataPrime = sUTF8Enc2.GetBytes(sTemp);
                // A string of 100 characters, NUL included, encodes to 200 bytes, so the prefix
                // holds 200 and folderData is 204 bytes long. BitConverter writes the four prefix
                // bytes in the machine's byte order.
                byte[] metaDataSize = BitConverter.GetBytes((UInt32) metaDataPrime.Length);
                folderData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(folderData, 0);
                metaDataPrime.CopyTo(folderData, metaDataSize.Length);
                metaDataPrime = null;
                metaDataSize = null;
            }
            catch (Exception e1)
            {
                sErrExceptionMsg = sErrExceptionMsg + e1.Message;
                nStatus = -1;
            }

            return nStatus;
        }

        /// <summary>
        /// Gets the Web Regional Settings Object for the specified web and settings
        /// </summary>
        /// <param name="errExceptionMsg">Any Error Message Returned</param>
        /// <param name="xmlDataString">Output string containing Regional Setting Output in XML Format</param>
        /// <returns>Void</returns>
        protected virtual void GetRegionalSettings(ref string errExceptionMsg, ref StringBuilder xmlDataString)
        {
            // Appends tags straight into the caller's builder with no wrapper element. Locale,
            // Collation and TimeZone are written whenever no exception occurs, while Time24,
            // AdjustHijriDays and CalendarType are written only when their strings are non-empty.
            try
            {

                //Get Information from CvSPWeb object (See SPHelper for the descriptions of these properties!)
                xmlDataString.AppendFormat("<Locale>{0}</Locale>", m_CvSPWeb.m_nLocale.ToString());
                xmlDataString.AppendFormat("<Collation>{0}</Collation>", m_CvSPWeb.m_iCollation.ToString());
                // A null string here throws NullReferenceException, which goes to the catch below.
                if(m_CvSPWeb.m_s_bTime24.Length>0)
                    xmlDataString.AppendFormat("<Time24>{0}</Time24>", m_CvSPWeb.m_s_bTime24);
                xmlDataString.AppendFormat("<TimeZone>{0}</TimeZone>", m_CvSPWeb.m_iTimeZone.ToString());
                if(m_CvSPWeb.m_s_iAdjustHijriDays.Length>0)
                    xmlDataString.AppendFormat("<AdjustHijriDays>{0}</AdjustHijriDays>", m_CvSPWeb.m_s_iAdjustHijriDays);
                if(m_CvSPWeb.m_s_iCalendarType.Length>0)
                    xmlDataString.AppendFormat("<CalendarType>{0}</CalendarType>", m_CvSPWeb.m_s_iCalendarType);

            }
            catch (Exception e1)
            {
                //Return error...
                string strError;
                // The message is stored and the exception is rethrown, so the caller's catch
                // decides the final status; BackupWeb's catch replaces errExceptionMsg with its
                // own text.
                strError = string.Format("Error Reading Regional Settings information for website '{0}'.\n\n", m_CvSPWeb.m_sFullUrl);
                errExceptionMsg = strError + e1.ToString();
                throw e1;
            }
        }


        /// <summary>
        /// Appends one numbered group of tags per web user, then TotalUsers. For user 0 with roles
        /// R1 and R2 the output holds User_0_LoginName, User_0_Email, User_0_Name and User_0_Notes,
        /// then User_0_RoleType_0 = R1, User_0_RoleType_1 = R2 and Total_User_0_RoleTypes = 2. A
        /// null list still writes TotalUsers 0. Returns 0, or -1 with the exception text.
        /// </summary>
        private int GetWebUsers(ref string errExceptionMsg, ref StringBuilder xmlDataString)
        {
            int userIndex = 0;
            int nStatus;
            int appRoleIndex;
            List<CvSPUser> arrWebUsers = null;

            try
            {
                if (m_CvSPWeb.GetUsersWithRoles(out arrWebUsers) == false)
                {
                    throw new Exception(m_CvSPWeb.GetError());
                }

                if (arrWebUsers != null)
                {
                    
                    foreach (CvSPUser item in arrWebUsers)
                    {
                        // Login, email, title and notes are HTML-encoded so that characters such
                        // as < and & become entities; role titles below are written as stored.
                        xmlDataString.AppendFormat("<User_{0}_LoginName>{1}</User_{2}_LoginName>",
                            userIndex, SPEncode.HtmlEncode(item.m_sLogin), userIndex);
                        
                        xmlDataString.AppendFormat("<User_{0}_Email>{1}</User_{2}_Email>",
                            userIndex, SPEncode.HtmlEncode(item.m_sEmail), userIndex);

                        xmlDataString.AppendFormat("<User_{0}_Name>{1}</User_{2}_Name>",
                            userIndex, SPEncode.HtmlEncode(item.m_sTitle), userIndex);

                        xmlDataString.AppendFormat("<User_{0}_Notes>{1}</User_{2}_Notes>",
                            userIndex, SPEncode.HtmlEncode(item.m_sNotes), userIndex);

                        //get all roles for user
                        appRoleIndex = 0;
                        // The role index restarts at 0 for each user, so RoleType numbers are
                        // local to their user.
                        foreach (CvSPRole role in item.m_listCvSPRole)
                        {
                            xmlDataString.AppendFormat("<User_{0}_RoleType_{1}>{2}</User_{3}_RoleType_{4}>",
                                                    userIndex, appRoleIndex, role.m_sTitle, userIndex, appRoleIndex);
                            appRoleIndex++;
                        }
                        xmlDataString.AppendFormat("<Total_User_{0}_RoleTypes>{1}</Total_User_{2}_RoleTypes>", userIndex, appRoleIndex, userIndex);
                        userIndex++;
                    }
                }
                // An exception before this point leaves the tags already written in the builder
                // but no TotalUsers tag.
                xmlDataString.AppendFormat("<TotalUsers>{0}</TotalUsers>", userIndex);
                nStatus = 0;
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                nStatus = -1;
            }
            return nStatus;
        }


        /// <summary>
        /// Writes two numbered sections into the caller's builder. The first covers groups
        /// (description, ID, name, member logins and a per-group user total) and ends with
        /// TotalGroups. The second covers role definitions (description, ID, name, permission mask,
        /// assigned logins and a per-role total) and ends with TotalRoles. Returns 0, or -1 with
        /// the exception text, in which case the remaining tags are missing.
        /// </summary>
        protected virtual int  GetWebPermissions(ref string errExceptionMsg, ref StringBuilder xmlDataString)
        {
            int roleIndex;
            int nStatus;
            int userRoleIndex;
            int groupIndex = 0;
            int appUserIndex;
            List<CvSPGroup> arrGroups = null;
            List<CvSPRole> arrRoles = null;

            try
            {
                //Group Loop
                if (m_CvSPWeb.GetGroupsWithUser(out arrGroups) == false)
                {
                    // A failed group query aborts both sections, because roles are listed after
                    // groups.
                    throw new Exception(m_CvSPWeb.GetError());
                }

                if (arrGroups != null)
                {
                    groupIndex = 0;
                    foreach (CvSPGroup group in arrGroups)
                    {
                        xmlDataString.AppendFormat("<Group_{0}_Description>{1}</Group_{2}_Description>",
                            groupIndex, SPEncode.HtmlEncode(group.m_sDescription), groupIndex);

                        xmlDataString.AppendFormat("<Group_{0}_ID>{1}</Group_{2}_ID>",
                            groupIndex, group.m_nGroupId.ToString(), groupIndex);

                        xmlDataString.AppendFormat("<Group_{0}_Name>{1}</Group_{2}_Name>",
                            groupIndex, SPEncode.HtmlEncode(group.m_sTitle), groupIndex);

                        //Get users of each group
                        appUserIndex = 0;
                        // A group without a member list still gets a Total_Group_N_Users tag of 0.
                        if (group.m_listCvSPUser != null)
                        {
                            foreach(CvSPUser cvspUser in group.m_listCvSPUser)
                            {
                                xmlDataString.AppendFormat("<Group_{0}_User_{1}_LoginName>{2}</Group_{3}_User_{4}_LoginName>",
                                groupIndex, appUserIndex, SPEncode.HtmlEncode(cvspUser.m_sLogin), groupIndex, appUserIndex);
                                appUserIndex++;
                            }
                        }

                        xmlDataString.AppendFormat("<Total_Group_{0}_Users>{1}</Total_Group_{2}_Users>", groupIndex, appUserIndex, groupIndex);
                        groupIndex++;

                    }//groups
                }
                //Closing group collection
                xmlDataString.AppendFormat("<TotalGroups>{0}</TotalGroups>", groupIndex);


                //Role Definition Loop
                roleIndex = 0;
                // Roles come from a call that has no failure flag; a null result simply writes
                // TotalRoles 0.
                arrRoles = m_CvSPWeb.GetRolesWithUsers();

                if (arrRoles != null)
                {
                    foreach (CvSPRole role in arrRoles)
                    {
                        xmlDataString.AppendFormat("<Role_{0}_Description>{1}</Role_{2}_Description>",
                            roleIndex, SPEncode.HtmlEncode(role.m_sDescription), roleIndex);

                        xmlDataString.AppendFormat("<Role_{0}_ID>{1}</Role_{2}_ID>",
                            roleIndex, role.m_nRoleId, roleIndex);

                        xmlDataString.AppendFormat("<Role_{0}_Name>{1}</Role_{2}_Name>",
                            roleIndex, SPEncode.HtmlEncode(role.m_sTitle), roleIndex);

                        // The permission mask is copied as its stored string, without encoding.
                        xmlDataString.AppendFormat("<Role_{0}_PermissionMask>{1}</Role_{2}_PermissionMask>",
                            roleIndex, role.m_s_lPermMask, roleIndex);

                        //roleDefinition users
                        userRoleIndex = 0;
                        if (role.m_listCvSPUser != null)
                        {
                            foreach (CvSPUser user in role.m_listCvSPUser)
                            {
                                xmlDataString.AppendFormat("<Role_{0}_User_{1}_LoginName>{2}</Role_{3}_User_{4}_LoginName>",
                                roleIndex, userRoleIndex, SPEncode.HtmlEncode(user.m_sLogin), roleIndex, userRoleIndex);
                                userRoleIndex++;
                            }
                        }

                        xmlDataString.AppendFormat("<Total_Role_{0}_Users>{1}</Total_Role_{2}_Users>", roleIndex, userRoleIndex, roleIndex);
                        roleIndex++;
                    }
                }
                xmlDataString.AppendFormat("<TotalRoles>{0}</TotalRoles>", roleIndex);
                nStatus = 0;
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                nStatus = -1;
            }
            return nStatus;
        }

        // subsites, etc... (but virtual server?)
        private int BackupWeb(ref string sErrExceptionMsg, ref byte[] folderData)
        {
            // Builds the NUL-terminated folder block for a web. In order it writes URL, version,
            // parent site URL, leaf name, optional title and description, anonymous state, locale,
            // unique-permission flag, language, template, configuration, regional settings, theme,
            // author, access-request email, root flag and portal link, followed by the group/role
            // and user sections. The order of the Append calls is the order of the tags. Returns
            // 0, or -1 with the web URL prefixed to the exception.
            int nStatus = 0;
            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                string sType = "<FolderMetaData><Type>Web</Type>";
                xmlDataString.Append(sType);
                xmlDataString.AppendFormat("<Url>{0}</Url>", m_CvSPWeb.m_sFullUrl);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                // GetParentSite() is dereferenced directly; if it throws or returns null, the
                // whole web block ends in the catch with -1.
                xmlDataString.AppendFormat("<ParentSiteUrl>{0}</ParentSiteUrl>", m_CvSPWeb.GetParentSite().m_sFullUrl);
                // The leaf name is the text after the last '/' of m_sUrl: "/sites/team/sub" gives
                // "sub", and a URL with no '/' is used whole because LastIndexOf returns -1.
                xmlDataString.AppendFormat("<Name>{0}</Name>", m_CvSPWeb.m_sUrl.Substring(m_CvSPWeb.m_sUrl.LastIndexOf('/')+1));

                // Title and description are written only when non-empty, and they are
                // HTML-encoded; a null value would throw and fail the block.
                if (m_CvSPWeb.m_sTitle.Length > 0)
                {
                    xmlDataString.AppendFormat("<Title>{0}</Title>", SPEncode.HtmlEncode(m_CvSPWeb.m_sTitle));
                }
                if (m_CvSPWeb.m_sDescription.Length > 0)
                {
                    xmlDataString.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(m_CvSPWeb.m_sDescription));
                }
                if (m_CvSPWeb.m_sAlternateHeaderUrl.Length > 0)
                {
                    xmlDataString.AppendFormat("<AlternateHeader>{0}</AlternateHeader>", m_CvSPWeb.m_sAlternateHeaderUrl);
                }
                // Anonymous access is written as the word Enabled or Disabled rather than as a
                // boolean.
                if(m_CvSPWeb.m_bAnonymousAccess)
                {
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", "Enabled");
                }
                else
                {
                    xmlDataString.AppendFormat("<AnonymousState>{0}</AnonymousState>", "Disabled");
                }
                if (m_CvSPWeb.m_nLocale.ToString() != null)
                {
                    xmlDataString.AppendFormat("<CurrencyLocaleID>{0}</CurrencyLocaleID>", m_CvSPWeb.m_nLocale.ToString());
                }
                xmlDataString.AppendFormat("<HasUniquePerm>{0}</HasUniquePerm>", m_CvSPWeb.HasUniquePermission().ToString());
                xmlDataString.AppendFormat("<Language>{0}</Language>", m_CvSPWeb.m_nLanguage.ToString());

                // The template number is written twice: once as the CvSPWebTemplate name, where a
                // number with no named member prints as the number itself, and once as the raw
                // number.
                xmlDataString.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode( ((CvSPWebTemplate) m_CvSPWeb.m_nWebTemplate).ToString()));
                xmlDataString.AppendFormat("<WebTemplateId>{0}</WebTemplateId>", m_CvSPWeb.m_nWebTemplate.ToString());

                string cfg = m_CvSPWeb.m_iProvisionConfig.ToString();
                xmlDataString.AppendFormat("<Configuration>{0}</Configuration>", cfg);

                // Regional Settings
                GetRegionalSettings(ref sErrExceptionMsg, ref xmlDataString);

                if (m_CvSPWeb.m_sDefTheme.Length > 0)
                {
                    xmlDataString.AppendFormat("<Theme>{0}</Theme>", m_CvSPWeb.m_sDefTheme);                    
                }
                
                // Author details are optional. An exception in any of these three lines is
                // swallowed, and the tags appended before it stay in the output.
                try
                {
                    xmlDataString.AppendFormat("<LoginName>{0}</LoginName>", m_CvSPWeb.GetWebAuthor().m_sLogin);
                    xmlDataString.AppendFormat("<DisplayName>{0}</DisplayName>", m_CvSPWeb.GetWebAuthor().m_sTitle);
                    xmlDataString.AppendFormat("<Email>{0}</Email>", m_CvSPWeb.GetWebAuthor().m_sEmail);
                }
                catch (System.Exception)
                {
                    // some access denied... but we shouldn't halt the backup for it
                }

                // Only null is excluded; an empty string still produces an empty
                // RequestAccessEmail tag.
                if(m_CvSPWeb.m_sRequestAccessEmail != null)
                {
                    xmlDataString.AppendFormat("<RequestAccessEmail>{0}</RequestAccessEmail>", m_CvSPWeb.m_sRequestAccessEmail);
                }
                xmlDataString.AppendFormat("<IsRootWeb>{0}</IsRootWeb>", m_CvSPWeb.IsRootWeb().ToString());
                // Portal tags need a portal web with both a non-empty URL and a non-empty title;
                // GetPortalWeb is called again for every use.
                if (m_CvSPWeb.GetPortalWeb() != null && m_CvSPWeb.GetPortalWeb().m_sFullUrl != "" && m_CvSPWeb.GetPortalWeb().m_sTitle != "")
                {
                    xmlDataString.AppendFormat("<PortalUrl>{0}</PortalUrl>", SPEncode.HtmlEncode( m_CvSPWeb.GetPortalWeb().m_sFullUrl ) );
                    xmlDataString.AppendFormat("<PortalName>{0}</PortalName>", SPEncode.HtmlEncode( m_CvSPWeb.GetPortalWeb().m_sTitle ) );
                }

                // Group and role tags come before the user tags in the output.
                GetWebPermissions(ref sErrExceptionMsg, ref xmlDataString);

                GetWebUsers(ref sErrExceptionMsg, ref xmlDataString);

                xmlDataString.Append("</FolderMetaData>");
                // NUL terminator, encoded and counted in the length prefix like the other folder
                // blocks.
                xmlDataString.Append('\0');
                UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();

                byte[] metaDataPrime = sUTF8Enc2.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                folderData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(folderData, 0);
                metaDataPrime.CopyTo(folderData, metaDataSize.Length);
                metaDataPrime = null;
                metaDataSize = null;
            }
            catch (Exception e1)
            {
                string strError;
                // Every failure ends here, including one rethrown from GetRegionalSettings, with
                // the web URL put in front of the exception text.
                strError = string.Format("Error backing up Web '{0}'.\n\n", m_CvSPWeb.m_sFullUrl);
                sErrExceptionMsg = strError + e1.ToString();
                nStatus = -1;
            }

            return nStatus;
        }

        /// <summary>
        /// Backs up one historical version of the current document, the version in
        /// m_CvSPListItemVersion of m_OtherListItem. It asks FPSEPublish for that version's
        /// metadata, turns the meta_info part of the reply into numbered Field tags, puts the
        /// version content into fileData and builds itemAttributes. Returns 0 when fileData holds
        /// the whole file, 1 when it holds only the first chunk of a streamed download, and -1 on
        /// error.
        /// </summary>
        protected int BackupVersion(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData, 
            ref string sUserSID)
        {
            // Becomes 1 only after the chunked download has started; it selects the 1 or 0 result
            // after the try.
            long nWhileLoop = 0; // default of 0: do not enter loop    

            try
            {
                string sUIVersion = m_CvSPListItemVersion.m_sUIVersionString;

                FPSEHandler.FPSEPublish fpseObj = new FPSEPublish();

                string sUrl = m_CvSPVirtualServer.m_sUrl;
                // The document URL is the virtual server URL followed by the item's directory, a
                // '/', and the leaf name; a directory "/sites/a/Docs" and leaf "x.doc" give server
                // URL + "/sites/a/Docs/x.doc".
                sUrl = sUrl + m_OtherListItem.m_sDirName + "/" + m_OtherListItem.m_sLeafName;

                // The version is requested as "V" plus the UI version string, so version "3.0" is
                // asked for as "V3.0".
                if (fpseObj.GetDocVersionMetaData(sUrl, string.Format("V{0}", sUIVersion)) == false)
                {
                    string strError;
                    strError = string.Format("Error getting meta-data for version '{0}' of file '{1}'.\n\n", sUIVersion, sUrl);
                    errExceptionMsg = strError;
                    return -1;
                }
                
                // Prep Meta Info...
                StringBuilder xmlDataString = new StringBuilder();
                string sVersionXML = "<FileMetaData><VersionHistoryID>" + sUIVersion + "</VersionHistoryID>";
                xmlDataString.Append(sVersionXML);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.AppendFormat("<ParentFileName>{0}</ParentFileName>", m_OtherListItem.m_sLeafName);
                string sParentListType = "Document Library";
                // BackupFolder sets m_currentListType while it backs up the parent list. Only the
                // library templates listed here are accepted, and any other type ends the method
                // with -1 before the file data is read.
                switch (m_currentListType)
                {
                    case (int)CvSPListTemplateType.DocumentLibrary:
                        sParentListType = "Document Library";
                        break;
                    case (int)CvSPListTemplateType.WebPageLibrary:
                        sParentListType = "Wiki Page Library";
                        break;
                    case (int)CvSPListTemplateType.TransMgmtLib:
                        sParentListType = "Translation Management Library";
                        break;
                    case (int)CvSPListTemplateType.SlideLibrary:
                        sParentListType = "Slide Library";
                        break;
                    case (int)CvSPListTemplateType.PagesLibrary:
                        sParentListType = "Pages Library";
                        break;
                    case (int)CvSPListTemplateType.ReportLibrary:
                        sParentListType = "Report Library";
                        break;
                    case (int)CvSPListTemplateType.DataConnectionLibrary:
                        sParentListType = "Data Connection Library";
                        break;
                    case (int)CvSPListTemplateType.PictureLibrary:
                        sParentListType = "Picture Library";
                        break;
                    case (int)CvSPListTemplateType.XMLForm:
                        sParentListType = "XmlForm Library";
                        break;
                    default:
                        sParentListType = ((CvSPListTemplateType)m_otherList.m_nServerTemplate).ToString();
                        errExceptionMsg = string.Format("Error: Version History backup isn't for List type '{0}'", sParentListType);
                        return -1;
                }
                xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", sParentListType);
                xmlDataString.Append("<FileType>DocumentFromVersionHistory</FileType>");
                // Convert.ToDateTime parses the stored creation value with the current culture,
                // and the result is written in the default DateTime text form.
                xmlDataString.AppendFormat("<TimeCreated>{0}</TimeCreated>",
                    Convert.ToDateTime(m_CvSPListItemVersion.m_s_dtCreated) );
                
                // NOT_AVAILABLE remains when the version has no author or when reading the author
                // throws.
                string sAuthor = "NOT_AVAILABLE";
                try
                {
                    if (m_CvSPListItemVersion.GetAuthor() != null)
                        sAuthor = m_CvSPListItemVersion.GetAuthor().m_sLogin;
                }
                catch (Exception e1)
                {
                }
                xmlDataString.AppendFormat("<Author>{0}</Author>", sAuthor);

                // Get Delimiter character
                byte[] delimiter = new byte[] { 20 };
                // A one-byte array holding 20, decoded as ASCII, gives a one-character string.
                // That character replaces semicolons inside values while the reply is split on
                // ';'.
                Byte[] bytes = delimiter;
                Encoding encAscii = Encoding.ASCII;

                char[] aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                string delimiterChar = new String(aChars);
                // Only the text before the first "</html>" is parsed; a reply without that tag is
                // an error.
                int meta_infoEndIndex = fpseObj.ResponseStub.IndexOf("</html>");
                string regExNew = "";
                if (meta_infoEndIndex > -1)
                {
                    regExNew = fpseObj.ResponseStub.Substring(0, meta_infoEndIndex);
                }
                else
                {
                    string strError = string.Format("Error backing version '{0}' of file '{1}'.\n\n", m_CvSPListItemVersion.m_nUIVersion, m_CvSPListItemVersion.m_sLeafName);
                    errExceptionMsg = strError + "Cannot find proper HTML tags.";
                    return -1;
                }
                // Splitting on "meta_info=" gives the text before the first marker plus one piece
                // per marker; bFirst makes the loop skip that first piece.
                string[] queryResult = Regex.Split(regExNew, "meta_info=");
                string singleLineChar = "[\\r\\n]+";
                bool bFirst = true;
                foreach (string allMetaInfos in queryResult)
                {
                    if (bFirst == false)
                    {
                        // Each piece is cleaned in three steps: tags are removed (non-greedy,
                        // across lines), runs of ';' become the substitute character, then runs of
                        // CR/LF become ';'. A piece "a\r\nb;c\r\n" thus turns into "a;b<x>c;",
                        // where <x> is the substitute, and splits into "a", "b<x>c" and "". The
                        // value is restored to "b;c" when it is written, but ";;" had already
                        // collapsed to a single substitute.
                        Regex rg = new Regex("\\<.*?>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
                        string curMetaStringTemp = rg.Replace(allMetaInfos, "");
                        //regular expressions here
                        string curMetaStringDelimiter = Regex.Replace(curMetaStringTemp, "[;]+", delimiterChar);
                        string curMetaString = Regex.Replace(curMetaStringDelimiter, singleLineChar, ";");
                        string[] fieldLists = Regex.Split(curMetaString, ";");
                        bool bAlready = false;
                        string fieldName = "";
                        int index = 0;
                        int num_fields = 0;

                        // Tokens are paired by a running count. A pair is written when the count
                        // is odd and a previous token exists, and that previous token is the name.
                        // Tokens t1 to t5 produce (t2, t3) and (t4, t5), and t1 is never written.
                        // A token starting "document_name=" is not counted and clears bAlready, so
                        // no pair can span it.
                        foreach (string singleField in fieldLists)
                        {
                            ++index;

                            if (singleField.StartsWith("document_name="))
                            {
                                --index;
                                bAlready = false;      // we hit the end of the list ...
                            }
                            else
                            {
                                if (bAlready && (index % 2) != 0) // namee == valuee !!!
                                {
                                    xmlDataString.AppendFormat("<Field_{0}_Name>{1}</Field_{2}_Name>", num_fields, fieldName, num_fields);
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", num_fields, singleField.Replace(delimiterChar, ";"), num_fields);
                                    ++num_fields;
                                }
                                bAlready = true;
                                fieldName = singleField;
                            }
                        }
                        // num_fields restarts at 0 for each meta_info piece, so each piece writes
                        // its own Field_0 onward and its own TotalFields.
                        xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", num_fields.ToString());
                    }
                    bFirst = false;
                }

                xmlDataString.Append("</FileMetaData>");
                UnicodeEncoding sUTF8Enc = new UnicodeEncoding();

                // FileMetaData blocks carry no NUL terminator, unlike the folder blocks; the
                // 4-byte prefix holds the UTF-16 byte count.
                byte[] metaDataPrime = sUTF8Enc.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32) metaDataPrime.Length);

                fileMetaData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(fileMetaData, 0);
                metaDataPrime.CopyTo(fileMetaData, metaDataSize.Length);


                // FILE DATA
                if (m_bUseOffline == false && (Convert.ToInt32(m_CvSPListItemVersion.GetFile().m_s_nSize) >= m_nLargeFileSizeThresholdVal))
                {
                    // This path is taken when offline mode is off and the version's size, parsed
                    // as a 32-bit integer, reaches the threshold. A size of 5000000 against a
                    // threshold of 1048576 streams, and a size of 1000 does not. A size string
                    // that is not an integer throws and ends in the catch.
                    string strFileUrl = sUrl;
                    // On success fileData holds at most 51200 bytes, and m_FileInStream stays open
                    // for further calls with bFirstTime false.
                    int nResult = ReadFileDataInChunks(ref errExceptionMsg, ref fileData, ref strFileUrl, true);

                    if (-1 == nResult)
                    {
                        return -1;
                    }
                    else if (1 == nResult)
                    {
                        // A result of 1 on the first read means the stream ended before any byte
                        // arrived, which is reported as an unreadable file.
                        errExceptionMsg = "Error reading file. Could not read data for file....[" + strFileUrl + "]";
                        nWhileLoop = 0;
                        return -1;
                    }
                    else
                    {
                        nWhileLoop = 1;
                    }
                }
                else
                {
                    // Below the threshold, or in offline mode, the whole version content is loaded
                    // into fileData at once.
                    m_CvSPListItemVersion.GetFile().GetFileContent(ref fileData);
                }


                // Prep Attribute Info...
                delimiter = new byte[] { 18 };
                // The attribute string uses a different one-character separator, built from the
                // byte 18 in the same way.
                bytes = delimiter;
                aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                delimiterChar = new String(aChars);

                // Four fields joined by that separator: UI version, author login, file name and
                // size string. Written with | as the separator, this reads
                // "3.0|login|report.docx|5120".
                itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                    sUIVersion, delimiterChar, sAuthor, delimiterChar, m_CvSPListItemVersion.GetFile().m_sName, delimiterChar, m_CvSPListItemVersion.GetFile().m_s_nSize);
                try
                {
                    // A NullReferenceException or SPException leaves sUserSID as the caller passed
                    // it; any other exception type goes to the outer catch.
                    sUserSID = m_CvSPListItemVersion.GetAuthor().m_nUserId.ToString();
                }
                catch(NullReferenceException ex)
                {
                    ex.ToString();
                }
                catch(SPException ex1)
                {
                    ex1.ToString();
                }
                metaDataPrime = null;
                delimiter = null;
                delimiterChar = null;
                metaDataSize = null;
                xmlDataString = null;
                bytes = null;
            }
            catch (Exception e1)
            {
                string strError;
                strError = string.Format("Error backing version '{0}' of file '{1}'.\n\n", m_CvSPListItemVersion.m_nUIVersion, m_CvSPListItemVersion.m_sLeafName);
                errExceptionMsg = strError + e1.ToString(); 
                return -1;
            }
            // Reached only when the try finished; 1 tells BackupItem that more chunks follow.
            if (nWhileLoop == 1)
            {
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Backs up a file kept in a web's metadata folder. It writes the file facts, list and file
        /// type markers, and every web part on the page as encoded XML, then loads the file content
        /// and builds an attribute string. Author and editor are resolved before the try, so an
        /// exception there escapes this method. Returns 0 or -1.
        /// </summary>
        protected int BackupWebMetaDataFile(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            string author = "NOT_AVAILABLE", modifiedBy = "NOT_AVAILABLE";
            if (m_OtherListItem.GetAuthor() != null)
                author = m_OtherListItem.GetAuthor().m_sLogin;
            if (m_OtherListItem.GetEditor()!= null)
                modifiedBy = m_OtherListItem.GetEditor().m_sLogin;

            try
            {
                // Make new ListItem Info
                StringBuilder xmlDataString = new StringBuilder();
                // These tags are concatenated without HTML encoding, so the name, logins and
                // directory go into the XML as stored; ServerRelativeUrl here is the directory
                // only.
                string sFileMetaInfo = "<FileMetaData><Name>" + m_OtherListItem.m_sLeafName + "</Name>" +
                    "<Author>" + author + "</Author>" +
                    "<ModifiedBy>" + modifiedBy + "</ModifiedBy>" +
                    "<Size>" + m_OtherListItem.m_s_nSize +
                    "</Size><ServerRelativeUrl>" + m_OtherListItem.m_sDirName + 
                        "</ServerRelativeUrl>" + 
                    "<Version>" + m_OtherListItem.m_nUIVersion.ToString() +
                    "</Version>" +
                    "<TimeCreated>" + Convert.ToDateTime(m_OtherListItem.m_s_dtCreated).ToString() +
                    "</TimeCreated>" + "<TimeLastModified>" + m_OtherListItem.m_dtTimeLastModified.ToString() +
                    "</TimeLastModified>";                
                xmlDataString.Append(sFileMetaInfo);
                xmlDataString.Append("<ParentListType>WebMetaDataFolder</ParentListType>");
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                xmlDataString.Append("<FileType>WebMetaDataDocument</FileType>");

                // num_WebParts counts only the parts whose XML was fetched; BackupWebParts adds to
                // it.
                int num_WebParts = 0;
                // WebPart Enum 
                BackupWebParts(ref xmlDataString, ref num_WebParts);
                xmlDataString.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", num_WebParts);
                xmlDataString.Append("</FileMetaData>");
                UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                byte[] metaDataPrime = sUTF8Enc.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                fileMetaData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(fileMetaData, 0);
                metaDataPrime.CopyTo(fileMetaData, metaDataSize.Length);
                // FILE DATA
                m_OtherListItem.GetFile().GetFileContent(ref fileData);
                //Prep Attribute Info...
                byte[] delimiter = new byte[] { 18 };
                byte[] bytes = delimiter;
                Encoding encAscii = Encoding.ASCII;
                char[] aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                string delimiterChar = new String(aChars);
                // The version is followed by "!" before the first separator, for example
                // "4!<sep>login<sep>home.aspx<sep>2048".
                itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                    m_OtherListItem.m_nUIVersion.ToString(), delimiterChar, author, delimiterChar, m_OtherListItem.m_sLeafName, delimiterChar, m_OtherListItem.m_s_nSize);

                metaDataPrime = null;
                delimiter = null;
                delimiterChar = null;
                metaDataSize = null;
                xmlDataString = null;
                bytes = null;
            }
            catch (Exception e1)
            {
                errExceptionMsg = "Error backing up web meta-data file.\n\n" +  e1.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Opens the current site and web by GUID and appends a GUID tag and an HTML-encoded data
        /// tag for each shared web part on the page named after m_OtherListItem's file. The SPSite
        /// and SPWeb are disposed when the using blocks end. If the collection cannot be read,
        /// nothing is appended and nWebParts is unchanged.
        /// </summary>
        private void BackupWebParts(ref StringBuilder xmlDataString, ref int nWebParts)
        {
            using (SPSite parent = new SPSite(this.m_CvSPSite.m_gSiteGuid))
            using (SPWeb childWeb = parent.OpenWeb(m_CvSPWeb.m_gWebGuid))
            {

            SPWebPartCollection spWebPartCollection = null;
            try
            {
                spWebPartCollection = childWeb.GetWebPartCollection(m_OtherListItem.GetFile().m_sName, Storage.Shared);
            }
            catch(Exception)
            {
                return;
            }
            Storage storage = spWebPartCollection.Storage;
            // Page URL passed to the web service: the web URL, a '/', and the file name.
            string url = childWeb.Url + "/" + m_OtherListItem.GetFile().m_sName;
            foreach(WebPart spWebPart in spWebPartCollection)
            {
                Guid t = spWebPart.StorageKey;
                string guid = t.ToString();
                string webpart="";
                try
                {
                    // A part whose XML cannot be fetched is skipped without taking an index, so
                    // the numbering stays contiguous: with parts A, B and C and B failing, A is
                    // WebPart_0 and C is WebPart_1.
                    webpart = GetWebPart(guid, url, childWeb);
                }
                catch(Exception)
                {
                    continue;
                }
                string webPartGuid = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>", nWebParts, guid, nWebParts);
                string webPartXml = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>", nWebParts, SPEncode.HtmlEncode(webpart), nWebParts);
                xmlDataString.Append(webPartGuid);
                xmlDataString.Append(webPartXml);
                nWebParts++;
            }
            }
        }

        /// <summary>
        /// Produces the same tags as BackupWebParts for any site, web and page given by GUID
        /// strings and a file name, returned as one string plus a count. Each part's encoded XML is
        /// cached in the subclient directory, so a later call for the same site and part reads that
        /// file instead of calling the web service. Returns 0 even when some parts were skipped,
        /// with sError then holding the last failure, and -1 when the site, web or collection
        /// cannot be opened.
        /// </summary>
        public int BackupWebPartsForDD(string sSiteGuid, string sWebGuid, string sFileName,
            out string sXmlDataString, out int nWebParts, out string sError)
        {
            sXmlDataString = "";
            nWebParts = 0;
            sError = "";

            try
            {
                // The cached site is kept only if its ID, formatted by Guid.ToString as lowercase
                // hex with hyphens, equals sSiteGuid exactly; a GUID passed in upper case or in
                // braces never matches and forces a reopen on every call.
                if (m_SPSite != null && m_SPSite.ID.ToString() == sSiteGuid)
                {
                }
                else
                {
                    // The old site is disposed before the new one is opened. An invalid GUID
                    // string throws in the Guid constructor and returns -1 with the message and
                    // any inner exception.
                    if (m_SPSite != null)
                        m_SPSite.Dispose();

                    m_SPSite = new SPSite(new System.Guid(sSiteGuid));
                }

                // Same rule for the web, which is opened from whichever site m_SPSite holds at
                // this point.
                if (m_SPWeb != null && m_SPWeb.ID.ToString() == sWebGuid)
                { }
                else
                {
                    if (m_SPWeb != null)
                        m_SPWeb.Dispose();

                    m_SPWeb = m_SPSite.OpenWeb(new System.Guid(sWebGuid));
                }
            }
            catch (Exception e1)
            {
                sError = e1.Message;
                if (e1.InnerException != null)
                    sError = sError + "\n" + e1.InnerException;

                return -1;
            }

            SPWebPartCollection spWebPartCollection = null;
            try
            {
                spWebPartCollection = m_SPWeb.GetWebPartCollection(sFileName, Storage.Shared);
            }
            catch(Exception e1)
            {
                sError = e1.Message;
                return -1;
            }
            // Checked after the collection call, which has already used m_SPWeb.
            if (m_SPSite == null || m_SPWeb == null || spWebPartCollection == null)
            {
                sError = "Null Site/Web/WebpartCollection";
                return -1;
            }
            Storage storage = spWebPartCollection.Storage;

            string url = m_SPWeb.Url + "/" + sFileName;
            StringBuilder sb = new StringBuilder();
            foreach (WebPart spWebPart in spWebPartCollection)
            {
                Guid t = spWebPart.StorageKey;
                string guid = t.ToString();
                string webpart = "";

                // Cache file path: "<subclient dir>\WebPartXml_<site GUID as passed>_<part GUID>".
                // The file holds the part already HTML-encoded, so both branches below leave
                // webpart in the same encoded form.
                string WebPartFileName = m_sSubClientDirectory;
                WebPartFileName += "\\";
                WebPartFileName += "WebPartXml_";
                WebPartFileName += sSiteGuid;
                WebPartFileName += "_";     
                WebPartFileName += guid;

                // A cached file is read whole; on a read error the part is skipped.
                if (File.Exists(WebPartFileName))
                {
                    try
                    {
                        TextReader tr = new StreamReader(WebPartFileName);
                        webpart = tr.ReadToEnd();
                        tr.Close();
                    }
                    catch (Exception e1)
                    {
                        sError = e1.Message;
                        // A read or fetch error skips this part, records the message in sError and
                        // continues. Numbering stays contiguous because nWebParts rises only for
                        // parts that are written.
                        continue;
                    }
                }
                else
                {
                    try
                    {
                        // empty webpart will cause empty <webpart_data> node, which will fail at SPInsert
                        webpart = GetWebPart(guid, url, m_SPWeb);
                        webpart = SPEncode.HtmlEncode(webpart);

                        // The encoded text is written with StreamWriter's default UTF-8 encoding
                        // and read back by StreamReader's default detection.
                        TextWriter tw = new StreamWriter(WebPartFileName);
                        tw.Write(webpart);
                        tw.Flush();
                        tw.Close();
                    }
                    catch (Exception e1)
                    {
                        sError = e1.Message;
                        continue;
                    }
                }

                // Only a non-empty result takes an index and is appended; an empty cache file is
                // also left out.
                if (webpart.Length > 0)
                {
                    string webPartGuid = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>", nWebParts, guid, nWebParts);
                    string webPartXml = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>", nWebParts, webpart, nWebParts);
                    sb.Append(webPartGuid);
                    sb.Append(webPartXml);
                    nWebParts++;
                }
            }
            sXmlDataString = sb.ToString();
            return 0;
        }

        /// <summary>
        /// Returns 0 with an empty value and error for any input.
        /// </summary>
        public int GetUserFieldValue(string sSiteGuid, string sWebGuid, string sListGuid, string sItemGuid
            , string sFieldDisplayName, out string sFieldValue, out string sError)
        {
            sFieldValue = "";
            sError = "";
            return 0;
        }

        /// <summary>
        /// Resolves a site user's login from a numeric user ID, reusing the cached site and web
        /// under the same GUID-string rule as BackupWebPartsForDD. Errors while opening return -1,
        /// but errors from the user lookup are not caught here and reach the caller as exceptions.
        /// </summary>
        public int GetUserLoginName(string sSiteGuid, string sWebGuid, int Id, out string sLogin, out string sError)
        {
            sError = "";
            sLogin = "";

            try
            {
                if (m_SPSite != null && m_SPSite.ID.ToString() == sSiteGuid)
                {
                }
                else
                {
                    if (m_SPSite != null)
                        m_SPSite.Dispose();

                    m_SPSite = new SPSite(new System.Guid(sSiteGuid));
                }

                if (m_SPWeb != null && m_SPWeb.ID.ToString() == sWebGuid)
                { }
                else
                {
                    if (m_SPWeb != null)
                        m_SPWeb.Dispose();

                    m_SPWeb = m_SPSite.OpenWeb(new System.Guid(sWebGuid));
                }
            }
            catch (Exception e1)
            {
                sError = e1.Message;
                if (e1.InnerException != null)
                    sError = sError + "\n" + e1.InnerException;

                return -1;
            }

            // SiteUsers covers the users of the whole site collection, not only those of this web.
            SPUser u = m_SPWeb.SiteUsers.GetByID(Id);
            sLogin = u.LoginName;
            return 0;
        }

        /// <summary>
        /// Returns the formula of a calculated column, found by list GUID and field display name,
        /// using the same site and web caching. The list lookup, field lookup and cast are outside
        /// any try, so a missing list or field, or a field that is not calculated
        /// (InvalidCastException), surfaces as an exception.
        /// </summary>
        public int GetCalculateFieldFormula(string sSiteGuid, string sWebGuid, string sListGuid, string sDisplayName, out string sFormula, 
            out string sError)
        {
            sError = "";
            sFormula = "";

            try
            {
                if (m_SPSite != null && m_SPSite.ID.ToString() == sSiteGuid)
                {
                }
                else
                {
                    if (m_SPSite != null)
                        m_SPSite.Dispose();

                    m_SPSite = new SPSite(new System.Guid(sSiteGuid));
                }

                if (m_SPWeb != null && m_SPWeb.ID.ToString() == sWebGuid)
                { }
                else
                {
                    if (m_SPWeb != null)
                        m_SPWeb.Dispose();

                    m_SPWeb = m_SPSite.OpenWeb(new System.Guid(sWebGuid));
                }
            }
            catch (Exception e1)
            {
                sError = e1.Message;
                if (e1.InnerException != null)
                    sError = sError + "\n" + e1.InnerException;

                return -1;
            }

            SPList List = m_SPWeb.Lists[new System.Guid(sListGuid)];
            // Fields is indexed by display name here, not by internal name.
            SPFieldCalculated Field1 = (SPFieldCalculated)List.Fields[sDisplayName];
            sFormula = Field1.Formula;
            return 0;
        }

        /// <summary>
        /// Returns 0 with empty fields and error for any input.
        /// </summary>
        public int ParseFields(string sHexValue, out string sFields, out string errExceptionMsg)
        {
            sFields = "";
            errExceptionMsg = "";
            return 0;
        }

        /// <summary>
        /// Returns -1 with empty outputs for any input; BackupWebPartsForDD is where web-part XML
        /// is produced.
        /// </summary>
        public int BackupWebPart(string sWebURL, string sFileName, string sWebPartID, out string sXmlDataString, out string sError)
        {
            sXmlDataString = "";
            sError = "";
            return -1;
        }



        /// <summary>
        /// Reads the HTML-related pieces of one view through the Views web service of the web at
        /// sWebURL. Each direct child of the returned node whose name matches a case below is
        /// copied with OuterXml, so the output keeps the element's own tags; other children are
        /// ignored and missing ones stay empty. Returns false with the message, plus any inner
        /// exception, on failure.
        /// </summary>
        public bool GetViewPropertiesUsingWebRequest(string sWebURL, string sListName, string sViewGUID, out string sViewFields, out string sQuery, out string sRowLimit,
                    out string sAggregations, out string sViewStyle, out string sGroupByHeader, out string sGroupByFooter, out string sViewHeader, out string sViewBody, out string sViewFooter, 
                    out string sViewEmpty, out string sScript, out string sPagedRowset, out string sPagedClientCallbackRowset, out string sPagedRecurrenceRowset, 
                    out string sToolbar, out string sError)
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
            sError = "";
            XmlNode viewsDOM;

            try
            {
                // The proxy is created on first use and replaced only when the endpoint URL
                // changes; default credentials make the calls run as the process identity.
                if (m_ViewsService == null)
                {
                    m_ViewsService = new Views.Views();
                    m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    // A web URL ending in "/sites/a" gives ".../sites/a/_vti_bin/Views.asmx"; a
                    // trailing '/' on sWebURL would produce a double slash and a different cached
                    // URL.
                    m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
                }
                else
                {
                    if (m_ViewsService.Url != (sWebURL + "/_vti_bin/Views.asmx"))
                    {
                        m_ViewsService.Dispose();

                        m_ViewsService = new Views.Views();
                        m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
                    }
                }

                viewsDOM = m_ViewsService.GetViewHtml(sListName, sViewGUID);

                foreach (XmlNode item in viewsDOM.ChildNodes)
                {
                    // Names are matched case-sensitively, since the switch compares XmlNode.Name
                    // with the exact strings below.
                    switch (item.Name)
                    {
                        case "ViewFields":
                            sViewFields = item.OuterXml;
                            break;
                        case "Query":
                            sQuery = item.OuterXml;
                            break;
                        case "RowLimit":
                            sRowLimit = item.OuterXml;
                            break;
                        case "Aggregations":
                            sAggregations = item.OuterXml;
                            break;
                        case "ViewStyle":
                            sViewStyle = item.OuterXml;
                            break;
                        case "GroupByHeader":
                            sGroupByHeader = item.OuterXml;
                            break;
                        case "GroupByFooter":
                            sGroupByFooter = item.OuterXml;
                            break;
                        case "ViewHeader":
                            sViewHeader = item.OuterXml;
                            break;
                        case "ViewBody":
                            sViewBody = item.OuterXml;
                            break;
                        case "ViewFooter":
                            sViewFooter = item.OuterXml;
                            break;
                        case "ViewEmpty":
                            sViewEmpty = item.OuterXml;
                            break;
                        case "Script":
                            sScript = item.OuterXml;
                            break;
                        case "PagedRowset":
                            sPagedRowset = item.OuterXml;
                            break;
                        case "PagedClientCallbackRowset":
                            sPagedClientCallbackRowset = item.OuterXml;
                            break;
                        case "PagedRecurrenceRowset":
                            sPagedRecurrenceRowset = item.OuterXml;
                            break;
                        case "Toolbar":
                            sToolbar = item.OuterXml;
                            break;
                    }
                }
            }
            catch (Exception e1)
            {
                sError = e1.Message;
                if (e1.InnerException != null)
                    sError = sError + "\n" + e1.InnerException;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches one web part's XML from a WebPartPagesWebService bound to web, from shared
        /// storage. guidVal must parse as a GUID or FormatException is thrown; every caller here
        /// catches it and skips the part.
        /// </summary>
        private string GetWebPart(String guidVal, String pageUrl, SPWeb web)
        {
            Microsoft.SharePoint.SoapServer.WebPartPagesWebService ws = new Microsoft.SharePoint.SoapServer.WebPartPagesWebService(web);
            Guid guid = new Guid(guidVal);
            return ws.GetWebPart(pageUrl, guid, Storage.Shared);
        }

        /// <summary>
        /// Adds nothing to xmlDataString; BackupFolder calls it at a fixed point in the
        /// document-library tag order.
        /// </summary>
        protected void GetDocLibAdvancedProperties(ref string xmlDataString, CvSPList docLibrary)
        {
        }

        /// <summary>
        /// Adds nothing to xmlDataString; BackupFolder calls it at a fixed point in the
        /// generic-list tag order.
        /// </summary>
        protected void GetListAdvancedProperties(ref string xmlDataString, CvSPList list)
        {
        }

        /// <summary>
        /// Appends numbered Field_N tags for the list's columns, then TotalFields. A field is
        /// skipped without taking an index when it is ContentTypeId, has no display name, or has
        /// neither a static name nor a plain name. Type-specific tags follow for choice, link,
        /// lookup, calculated, currency, number, text, note, date and person fields. Returns 0, or
        /// -1 on any exception, which leaves the finished fields in xmlDataString but no
        /// TotalFields tag.
        /// </summary>
        int GetUserDefinedListProperties(ref string errExceptionMsg, ref string xmlDataString, SPDirectDip.CvSPList list, int listType)
        {
            int iFieldCount = 0;
            try
            {
                // Columns
                List<CvSPField> lField = list.GetListFields();
                if (lField != null)
                {
                    for (int ndxField = 0; ndxField < lField.Count; ndxField++)
                    {
                        // Each field is built in tempString and added to xmlDataString only at the
                        // end, so a field that throws halfway contributes none of its tags.
                        string tempString = "";
                        CvSPField field = lField[ndxField];
                        // Needed for Folder Creation in GetTargetPath when Content Type moves out of System as default Content Type...
                        if (field.sName == "ContentTypeId")
                            continue;

                        // Need Display Name
                        string sTitle = field.sDisplayName;
                        if (sTitle != null)
                        {
                            tempString = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", iFieldCount, SPEncode.HtmlEncode(sTitle), iFieldCount);
                        }
                        else
                            continue;

                        // Then Something Approaching Name
                        string sInternalName = field.sStaticName;
                        // The static name is preferred for the InternalName tag, and the plain
                        // name is the fallback.
                        if (sInternalName == null)
                        {
                            sInternalName = field.sName;
                            if (sInternalName == null)
                                continue;
                        }
                        tempString += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>",
                            iFieldCount, SPEncode.HtmlEncode(sInternalName), iFieldCount);

                        // Optional Description
                        string sDescription = field.sDescription;
                        if (sDescription != null)
                        {
                            tempString += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", iFieldCount, SPEncode.HtmlEncode(sDescription), iFieldCount);
                        }

                        // Then required general stuff
                        string sType = field.sType;
                        if (sType != null)
                        {
                            // Type, default value and default formula are written without HTML
                            // encoding, unlike title, internal name and description.
                            tempString += string.Format("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", iFieldCount, sType, iFieldCount);
                        }

                        string sDefault = field.sDefault;
                        if (sDefault != null)
                        {
                            tempString += string.Format("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", iFieldCount, sDefault, iFieldCount);
                        }

                        if (field.bRequired.ToString() != null)
                        {
                            tempString += string.Format("<Field_{0}_Required>{1}</Field_{2}_Required>", iFieldCount, field.bRequired.ToString(), iFieldCount);
                        }
                        if (field.bReadOnly.ToString() != null)
                        {
                            tempString += string.Format("<Field_{0}_ReadOnly>{1}</Field_{2}_ReadOnly>", iFieldCount, field.bReadOnly.ToString(), iFieldCount);
                        }

                        if (field.sDefaultFormula != null)
                        {
                            tempString += string.Format("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", iFieldCount,
                                field.sDefaultFormula, iFieldCount);
                        }

                        if(field.sRowOrdinal!=null)
                        {
                            tempString += string.Format("<Field_{0}RowOrdinal>{1}</Field_{2}RowOrdinal>", iFieldCount,
                                field.sRowOrdinal, iFieldCount);
                        }

                        if (field.sFieldPropertyXml != null)
                        {
                            tempString += string.Format("<Field_{0}_PropertiesXml>{1}</Field_{2}_PropertiesXml>", iFieldCount,
                                field.sFieldPropertyXml, iFieldCount);
                        }

                        // now specific fields
                        if(sType=="Choice" || sType == "MultiChoice")
                        {
                            // The cast expects every Choice or MultiChoice field to be a
                            // CvSPFieldChoice; any other runtime class throws InvalidCastException
                            // and ends the whole method with -1.
                            CvSPFieldChoice fieldChoice = (CvSPFieldChoice)field;
                            if (fieldChoice.Choices != null)
                            {
                                // EditFormat is written only when a choice list exists; the
                                // encoded choice values follow, then their count.
                                tempString += string.Format("<Field_{0}_EditFormat >{1}</Field_{2}_EditFormat>", iFieldCount, fieldChoice.sFormat, iFieldCount);
                            }
                            if (fieldChoice.bFillInChoice.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_FillInChoice >{1}</Field_{2}_FillInChoice>", iFieldCount, fieldChoice.bFillInChoice.ToString(), iFieldCount);
                            }

                            StringCollection choiceValues = fieldChoice.Choices;
                            int ndxChoice = 0;
                            for (; ndxChoice < choiceValues.Count; ndxChoice++)
                            {
                                tempString += string.Format("<Field_{0}_Choice_{1}>{2}</Field_{3}_Choice_{4}>", iFieldCount, ndxChoice,
                                    SPEncode.HtmlEncode(choiceValues[ndxChoice]), iFieldCount, ndxChoice);
                            }
                            // ndxChoice++ passes the value before the increment, which is the
                            // number of choices: three choices write TotalChoices 3.
                            tempString += string.Format("<Field_{0}_TotalChoices>{1}</Field_{2}_TotalChoices>", iFieldCount, ndxChoice++, iFieldCount);
                        }

                        if (sType == "URL")
                        {
                            CvSPFieldLink fieldLink = (CvSPFieldLink)field;
                            if (fieldLink.sFormat != null)
                            {
                                tempString += string.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>", iFieldCount, fieldLink.sFormat, iFieldCount);
                            }
                        }

                        if (sType == "Lookup")
                        {
                            // Lookup fields record the shown field, the target list GUID, the
                            // multi-value flag and the unlimited-length flag.
                            CvSPFieldLookup fieldLookup = (CvSPFieldLookup)field;
                            if (fieldLookup.sShowField != null)
                            {
                                tempString += string.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>", iFieldCount, fieldLookup.sShowField, iFieldCount);
                            }
                            if (fieldLookup.gList.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_LookupList>{1}</Field_{2}_LookupList>", iFieldCount, fieldLookup.gList.ToString(), iFieldCount);
                            }
                            if (fieldLookup.bMulti.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_AllowMultiple>{1}</Field_{2}_AllowMultiple>", iFieldCount, fieldLookup.bMulti.ToString(), iFieldCount);
                            }

                            if (fieldLookup.bUnlimitedLengthInDocumentLibrary.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_UnlmitedLength>{1}</Field_{2}_UnlmitedLength>", iFieldCount, fieldLookup.bUnlimitedLengthInDocumentLibrary.ToString(), iFieldCount);
                            }
                        }

                        if (sType == "Calculated")
                        {
                            // Calculated fields record formula, locale number, format, result type
                            // and percentage flag, then each referenced field name, with a count
                            // written the same way as for choices.
                            CvSPFieldCalculated fieldCalculated = (CvSPFieldCalculated)field;
                            
                            if (fieldCalculated.sFormula != null)
                            {
                                tempString += string.Format("<Field_{0}_Formula>{1}</Field_{2}_Formula>",
                                    iFieldCount, fieldCalculated.sFormula, iFieldCount);
                            }
                            // The calculated field's locale number is written under the Currency
                            // tag name, the same tag the Currency branch uses.
                            if (fieldCalculated.nLCID.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>",
                                    iFieldCount, fieldCalculated.nLCID.ToString(), iFieldCount);
                            }
                            if (fieldCalculated.sFormat != null)
                            {
                                tempString += string.Format("<Field_{0}_DateFormat>{1}</Field_{2}_DateFormat>",
                                    iFieldCount, fieldCalculated.sFormat, iFieldCount);
                            }
                            if (fieldCalculated.sResultType != null)
                            {
                                tempString += string.Format("<Field_{0}_OutputType>{1}</Field_{2}_OutputType>",
                                    iFieldCount, fieldCalculated.sResultType, iFieldCount);
                            }
                            if (fieldCalculated.bPercentage.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>",
                                    iFieldCount, fieldCalculated.bPercentage.ToString(), iFieldCount);
                            }

                            StringCollection fieldRefsArr = fieldCalculated.FieldRefs;
                            int ndxRefs = 0;
                            for (; ndxRefs < fieldRefsArr.Count; ndxRefs++)
                            {
                                tempString += string.Format("<Field_{0}_FieldRef_{1}>{2}</Field_{3}_FieldRef_{4}>",
                                    iFieldCount, ndxRefs, SPEncode.HtmlEncode(fieldRefsArr[ndxRefs]), iFieldCount, ndxRefs );
                            }
                            tempString += string.Format("<Field_{0}_TotalFieldRef>{1}</Field_{2}_TotalFieldRef>", iFieldCount, ndxRefs++, iFieldCount);
                        }

                        if (sType == "Currency")
                        {
                            CvSPFieldCurrency fieldCurrency = (CvSPFieldCurrency)field;
                            if (fieldCurrency.nLCID.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_Currency>{1}</Field_{2}_Currency>", iFieldCount, fieldCurrency.nLCID.ToString(), iFieldCount);
                            }
                            string dtemp = fieldCurrency.dMin.ToString();
                            if (dtemp != null)
                            {
                                // A bound whose text contains "E" is left out, as in
                                // "-1.79769313486232E+308" for exponent notation, so only bounds
                                // printed in plain digits such as "0" or "100.5" are written.
                                if (dtemp.IndexOf("E") == -1)
                                {
                                    tempString += string.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", iFieldCount, dtemp, iFieldCount);
                                }
                            }
                            dtemp = fieldCurrency.dMax.ToString();
                            if (dtemp != null)
                            {
                                if (dtemp.IndexOf("E") == -1)
                                {
                                    tempString += string.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>",
                                        iFieldCount, dtemp, iFieldCount);
                                }
                            }
                        }

                        if (sType == "Number")
                        {
                            CvSPFieldNumber fieldNumber = (CvSPFieldNumber)field;
                            string dtemp = fieldNumber.dMin.ToString();
                            if (dtemp != null)
                            {
                                if (dtemp.IndexOf("E") == -1)
                                {
                                    tempString += string.Format("<Field_{0}_MinimumValue>{1}</Field_{2}_MinimumValue>", iFieldCount, dtemp, iFieldCount);
                                }
                            }
                            dtemp = fieldNumber.dMax.ToString();
                            if (dtemp != null)
                            {
                                if (dtemp.IndexOf("E") == -1)
                                {
                                    tempString += string.Format("<Field_{0}_MaximumValue>{1}</Field_{2}_MaximumValue>", iFieldCount, dtemp, iFieldCount);
                                }
                            }
                            if (fieldNumber.bPercentage.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_ShowAsPercentage>{1}</Field_{2}_ShowAsPercentage>",
                                    iFieldCount, fieldNumber.bPercentage.ToString(), iFieldCount);
                            }
                        }

                        if (sType == "Text")
                        {
                            CvSPFieldText fieldText = (CvSPFieldText)field;
                            if (fieldText.nMaxLength.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_MaxLength>{1}</Field_{2}_MaxLength>",
                                    iFieldCount, fieldText.nMaxLength.ToString(), iFieldCount);
                            }
                        }

                        if (sType == "Note")
                        {
                            CvSPFieldNote fieldNote = (CvSPFieldNote)field;
                            if (fieldNote.nNumLines.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_NumberOfLines>{1}</Field_{2}_NumberOfLines>",
                                    iFieldCount, fieldNote.nNumLines, iFieldCount);
                            }
                            // IsRichText is added only when bMultiLineField is true; single-line
                            // notes carry just the line count.
                            if (fieldNote.bMultiLineField == true)
                            {
                                tempString += string.Format("<Field_{0}_IsRichText>{1}</Field_{2}_IsRichText>",
                                    iFieldCount, fieldNote.bIsRichText.ToString(), iFieldCount);
                            }
                        }

                        if (sType == "DateTime")
                        {
                            CvSPFieldDateTime fieldDateTime = (CvSPFieldDateTime)field;
                            // A null format makes ToString throw; the exception is swallowed and
                            // the DisplayFormat tag is left out.
                            try
                            {
                                string sFormat = fieldDateTime.sFormat.ToString();
                                if (sFormat != null)
                                {
                                    tempString += string.Format("<Field_{0}_DisplayFormat>{1}</Field_{2}_DisplayFormat>",
                                        iFieldCount, sFormat, iFieldCount);
                                }
                            }
                            catch(Exception ex)
                            {
                                ex.ToString();
                            }
                        }

                        if (sType == "User")
                        {
                            // Person fields record the multi-value flag, the shown field, the
                            // selection mode and the selection scope.
                            CvSPFieldPersonOrGroup fieldPersonOrGroup = (CvSPFieldPersonOrGroup)field;
                            if (fieldPersonOrGroup.bMulti.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_Mult>{1}</Field_{2}_Mult>", iFieldCount, fieldPersonOrGroup.bMulti.ToString(), iFieldCount);
                            }
                            if (fieldPersonOrGroup.sShowField != null)
                            {
                                tempString += string.Format("<Field_{0}_LookupField>{1}</Field_{2}_LookupField>",
                                    iFieldCount, fieldPersonOrGroup.sShowField, iFieldCount);
                            }
                            if (fieldPersonOrGroup.sUserSelectionMode != null)
                            {
                                tempString += string.Format("<Field_{0}_UserSelectionMode>{1}</Field_{2}_UserSelectionMode>",
                                    iFieldCount, fieldPersonOrGroup.sUserSelectionMode, iFieldCount);
                            }
                            if (fieldPersonOrGroup.nUserSelectionScope.ToString() != null)
                            {
                                tempString += string.Format("<Field_{0}_SelectionGroup>{1}</Field_{2}_SelectionGroup>",
                                    iFieldCount, fieldPersonOrGroup.nUserSelectionScope.ToString(), iFieldCount);
                            }
                        }

                        // Only here does a field count toward TotalFields, after all of its tags
                        // were built.
                        ++iFieldCount;
                        xmlDataString += tempString;
                    }
                }
                xmlDataString += "<TotalFields>";
                xmlDataString += iFieldCount.ToString();
                xmlDataString += "</TotalFields>";
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Tests sType against eleven type names without regard to case; BackupItem writes a
        /// field's type and value only when this returns true. A null sType throws, so callers
        /// check for null first.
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
            if (sType.ToUpper() == "FILE")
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
        /// Builds the item backup of a list view. fileMetaData holds the view's XML: parent list
        /// type, title, GUID, paging, row limit, default and personal flags, type, aggregation flag
        /// and view field names. fileData ends up holding eight length-prefixed UTF-16 sections in
        /// fixed order: aggregations, row-limit-exceeded text, formats, query, body, header,
        /// footer, empty text and toolbar. Returns 0, or -1 with the message.
        /// </summary>
        private int BackupView(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                string value = "";
                // PopulateViewFields is called first, and a false result turns the view's m_sError
                // into the exception text.
                if (m_CvSPView.PopulateViewFields() == false)
                {
                    throw new Exception(m_CvSPView.m_sError);
                }
                value = "<FileMetaData><ParentListType>" + ((CvSPListTemplateType)m_CvSPView.m_ParentList.m_nServerTemplate).ToString() + "</ParentListType>";
                xmlDataString.Append(value);
                xmlDataString.Append("<FileType>View</FileType>");
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                // A null view name returns -1 before fileMetaData and fileData are assigned.
                value = m_CvSPView.m_sViewName;
                if (value != null)
                {
                    xmlDataString.AppendFormat("<Title>{0}</Title>", value);
                }
                else
                {
                    errExceptionMsg = "Null 'Title' property";
                    return -1;
                }

                if (m_CvSPView.m_gViewGuid.ToString() != null)
                {
                    xmlDataString.AppendFormat("<ID>{0}</ID>", m_CvSPView.m_gViewGuid.ToString());
                }

                if (m_CvSPView.m_s_bIsPaged != null)
                {
                    xmlDataString.AppendFormat("<Paged>{0}</Paged>", m_CvSPView.m_s_bIsPaged);
                }

                if (m_CvSPView.m_s_nRowLimit != null)
                {
                    xmlDataString.AppendFormat("<RowLimit>{0}</RowLimit>", m_CvSPView.m_s_nRowLimit);
                }

                xmlDataString.AppendFormat("<DefaultView>{0}</DefaultView>", m_CvSPView.IsDefaultView().ToString());
                xmlDataString.AppendFormat("<PersonalView>{0}</PersonalView>", m_CvSPView.IsPersonalView().ToString());

                value = m_CvSPView.GetViewType().ToString();
                // Type is omitted when the view type equals the CvSPViewtype value -1, compared
                // through its string form.
                if (value != ((CvSPViewtype)(-1)).ToString())
                {
                    xmlDataString.AppendFormat("<Type>{0}</Type>", value);
                }

                if (m_CvSPView.m_bAggregationStatus.ToString() != null)
                {
                    xmlDataString.AppendFormat("<AggregationsStatus>{0}</AggregationsStatus>", m_CvSPView.m_bAggregationStatus.ToString());
                }

                int nIndex = 0;
                StringCollection colView = m_CvSPView.m_ViewFieldsStringCollection;
                if (m_CvSPView.m_ViewFieldsStringCollection != null)
                {
                    for (nIndex = 0; nIndex < colView.Count; ++nIndex)
                    {
                        xmlDataString.AppendFormat("<ViewField_{0}>{1}</ViewField_{2}>", nIndex, SPEncode.HtmlEncode(colView[nIndex]), nIndex);
                    }
                    // Clear empties the view's own collection once its names are written.
                    colView.Clear();
                }


                // nIndex++ passes the count of names written; without a collection it is 0.
                xmlDataString.AppendFormat("<TotalViewFields>{0}</TotalViewFields>", nIndex++);
                xmlDataString.Append("</FileMetaData>");

                // binary data fields
                UInt64 uBufferSize = 0;
                // Each section costs 4 bytes of length plus its data, and an absent or empty
                // section still costs 4 bytes holding zero. If only a 4-character query (8 bytes
                // in UTF-16) is present, the total is 7 × 4 + (4 + 8) = 40 bytes.
                byte[] bytesAggs = null;
                byte[] sizeAggs = null;
                byte[] bytesRowLimit = null;
                byte[] sizeRowLimit = null;
                byte[] bytesFormats = null;
                byte[] sizeFormats = null;
                byte[] bytesQuery = null;
                byte[] sizeQuery = null;
                byte[] bytesViewBody = null;
                byte[] sizeViewBody = null;
                byte[] bytesViewHeader = null;
                byte[] sizeViewHeader = null;
                byte[] bytesViewFooter = null;
                byte[] sizeViewFooter = null;
                byte[] bytesViewEmpty = null;
                byte[] sizeViewEmpty = null;
                byte[] bytesToolbar = null;
                byte[] sizeToolbar = null;

                // Aggregations are included only when the status flag is true and the collection
                // exists; the collection's ToString result is what gets encoded.
                if (m_CvSPView.m_bAggregationStatus.ToString() != null && m_CvSPView.m_bAggregationStatus == true && m_CvSPView.m_sAggregatioinStringCollection != null)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesAggs = sUTF8Enc.GetBytes(m_CvSPView.m_sAggregatioinStringCollection.ToString());
                    sizeAggs = BitConverter.GetBytes((UInt32)bytesAggs.Length);
                    uBufferSize += (UInt64)(bytesAggs.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sRowLimitExceeded != null && m_CvSPView.m_sRowLimitExceeded.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesRowLimit = sUTF8Enc.GetBytes(m_CvSPView.m_sRowLimitExceeded);
                    sizeRowLimit = BitConverter.GetBytes((UInt32)bytesRowLimit.Length);
                    uBufferSize += (UInt64)(bytesRowLimit.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sFormats != null && m_CvSPView.m_sFormats.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesFormats = sUTF8Enc.GetBytes(m_CvSPView.m_sFormats);
                    sizeFormats = BitConverter.GetBytes((UInt32)bytesFormats.Length);
                    uBufferSize += (UInt64)(bytesFormats.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sQuery != null && m_CvSPView.m_sQuery.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesQuery = sUTF8Enc.GetBytes(m_CvSPView.m_sQuery);
                    sizeQuery = BitConverter.GetBytes((UInt32)bytesQuery.Length);
                    uBufferSize += (UInt64)(bytesQuery.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sViewBody != null && m_CvSPView.m_sViewBody.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesViewBody = sUTF8Enc.GetBytes(m_CvSPView.m_sViewBody);
                    sizeViewBody = BitConverter.GetBytes((UInt32)bytesViewBody.Length);
                    uBufferSize += (UInt64)(bytesViewBody.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sViewHeader != null && m_CvSPView.m_sViewHeader.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesViewHeader = sUTF8Enc.GetBytes(m_CvSPView.m_sViewHeader);
                    sizeViewHeader = BitConverter.GetBytes((UInt32)bytesViewHeader.Length);
                    uBufferSize += (UInt64)(bytesViewHeader.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sViewFooter != null && m_CvSPView.m_sViewFooter.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesViewFooter = sUTF8Enc.GetBytes(m_CvSPView.m_sViewFooter);
                    sizeViewFooter = BitConverter.GetBytes((UInt32)bytesViewFooter.Length);
                    uBufferSize += (UInt64)(bytesViewFooter.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sViewEmpty != null && m_CvSPView.m_sViewEmpty.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesViewEmpty = sUTF8Enc.GetBytes(m_CvSPView.m_sViewEmpty);
                    sizeViewEmpty = BitConverter.GetBytes((UInt32)bytesViewEmpty.Length);
                    uBufferSize += (UInt64)(bytesViewEmpty.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }

                if (m_CvSPView.m_sToolbar != null && m_CvSPView.m_sToolbar.Length > 0)
                {
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    bytesToolbar = sUTF8Enc.GetBytes(m_CvSPView.m_sToolbar);
                    sizeToolbar = BitConverter.GetBytes((UInt32)bytesToolbar.Length);
                    uBufferSize += (UInt64)(bytesToolbar.Length + 4);
                }
                else
                {
                    uBufferSize += 4;
                }


                UnicodeEncoding sUTF8Enc1 = new UnicodeEncoding();
                byte[] metaDataPrime = sUTF8Enc1.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                fileMetaData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(fileMetaData, 0);
                metaDataPrime.CopyTo(fileMetaData, metaDataSize.Length);

                UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();
                byte[] stubBytes = sUTF8Enc2.GetBytes("N/A");
                byte[] stubSize = BitConverter.GetBytes((UInt32)stubBytes.Length);
                fileData = new byte[stubSize.Length + stubBytes.Length];
                stubSize.CopyTo(fileData, 0);
                stubBytes.CopyTo(fileData, stubSize.Length);
                stubBytes = null;
                stubSize = null;

                // The buffer sized above. Sections are copied in the same order as the size sum,
                // each as a 4-byte length followed by its data, or as four zero bytes.
                fileData = new byte[uBufferSize];
                // BitConverter.GetBytes(0) gives the four zero bytes used for each empty section.
                byte[] x0 = BitConverter.GetBytes(0);
                // offset advances through the buffer; after all eight sections it equals
                // uBufferSize.
                UInt32 offset = 0;
                if (bytesAggs != null)
                {
                    sizeAggs.CopyTo(fileData, 0);
                    offset += (UInt32)sizeAggs.Length;
                    bytesAggs.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesAggs.Length;
                }
                else
                {
                    x0.CopyTo(fileData, 0);
                    offset += (UInt32)x0.Length;
                }

                if (bytesRowLimit != null)
                {
                    sizeRowLimit.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeRowLimit.Length;
                    bytesRowLimit.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesRowLimit.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesFormats != null)
                {
                    sizeFormats.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeFormats.Length;
                    bytesFormats.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesFormats.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesQuery != null)
                {
                    sizeQuery.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeQuery.Length;
                    bytesQuery.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesQuery.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesViewBody != null)
                {
                    sizeViewBody.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeViewBody.Length;
                    bytesViewBody.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesViewBody.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesViewHeader != null)
                {
                    sizeViewHeader.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeViewHeader.Length;
                    bytesViewHeader.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesViewHeader.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesViewFooter != null)
                {
                    sizeViewFooter.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeViewFooter.Length;
                    bytesViewFooter.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesViewFooter.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                if (bytesViewEmpty != null)
                {
                    sizeViewEmpty.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeViewEmpty.Length;
                    bytesViewEmpty.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesViewEmpty.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }


                if (bytesToolbar != null)
                {
                    sizeToolbar.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)sizeToolbar.Length;
                    bytesToolbar.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)bytesToolbar.Length;
                }
                else
                {
                    x0.CopyTo(fileData, (Int32)offset);
                    offset += (UInt32)x0.Length;
                }

                // release memory
                bytesAggs = null;
                sizeAggs = null;
                bytesRowLimit = null;
                sizeRowLimit = null;
                bytesFormats = null;
                sizeFormats = null;
                bytesQuery = null;
                sizeQuery = null;
                bytesViewBody = null;
                sizeViewBody = null;
                bytesViewHeader = null;
                sizeViewHeader = null;
                bytesViewFooter = null;
                sizeViewFooter = null;
                bytesViewEmpty = null;
                sizeViewEmpty = null;
                bytesToolbar = null;
                sizeToolbar = null;

                byte[] delimiter = new byte[] { 18 };
                Byte[] bytes = delimiter;
                Encoding encAscii = Encoding.ASCII;

                char[] aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                string delimiterChar = new String(aChars);

                // Attribute string: the view GUID, "!", separator, "N/A", separator, view name,
                // separator, and the combined length of fileData and fileMetaData.
                itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                    m_CvSPView.m_gViewGuid.ToString(), delimiterChar, "N/A", delimiterChar, m_CvSPView.m_sViewName, delimiterChar, fileData.Length + fileMetaData.Length);

                bytes = null;
                encAscii = null;
                delimiterChar = null;
                metaDataPrime = null;
                metaDataSize = null;

                return 0;
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Appends the moderation status name and the moderation comment of spLI when available.
        /// Each is read in its own try, so a failure with one still lets the other through, and
        /// errors are not reported.
        /// </summary>
        protected void BackupListItemModerationInfo(ref StringBuilder xmlDataString, ref CvSPListItem spLI)
        {
            try
            {
                // A status number with no named member prints as the number itself.
                string sCvSPModerationStatusType = ((CvSPModerationStatusType)spLI.m_nModerationStatus).ToString();
                if (sCvSPModerationStatusType != null)
                {
                    xmlDataString.AppendFormat("<ModerationInfo_Status>{0}</ModerationInfo_Status>", sCvSPModerationStatusType);
                }
            }
            catch (Exception e1)
            {
            }

            try
            {
                // A null result from GetField throws here and drops only the comment tag.
                string sCvSPModerationCommentInfot = spLI.GetField("ModerationComments").sValue;
                if (sCvSPModerationCommentInfot != null)
                {
                    xmlDataString.AppendFormat("<ModerationInfo_Comment>{0}</ModerationInfo_Comment>", sCvSPModerationCommentInfot);
                }
            }
            catch (Exception e1)
            {
            }

            return;
        }

        /// <summary>
        /// Appends alert tags. alertType 1000 reads the list's alerts and writes ListAlert_N_* tags
        /// with TotalListAlerts; any other value reads m_OtherListItem's alerts and writes
        /// DocAlert_N_* tags with TotalDocAlerts. Each alert gives type, encoded title, frequency,
        /// event type and encoded login.
        /// </summary>
        protected int GetAlerts(ref string errExceptionMsg, ref string xmlDataString, CvSPList list, int alertType)
        {
            int alertCount = 0;

            // When alert backup is off, only a total of 0 is written and 0 is returned.
            if (m_bBackupAlerts)
            {
                try
                {
                    List<CvSPAlert> alerts = null;

                    // Get Alerts...
	                if(alertType == 1000)
                        alerts = list.GetAlerts();
                    else
                        alerts = m_OtherListItem.GetAlerts();

                    if (alerts != null)
                    {
                        foreach(CvSPAlert alert in alerts)
                        {
                            CvSPAlert currentAlert = alert;
                            string tempString1 = "";

                            if (alertType == 1000)
                                tempString1 = string.Format("<ListAlert_{0}_Type>{1}</ListAlert_{2}_Type>", alertCount, currentAlert.m_eAlertType.ToString(), alertCount);
                            else
                                tempString1 = string.Format("<DocAlert_{0}_Type>{1}</DocAlert_{2}_Type>", alertCount, currentAlert.m_eAlertType.ToString(), alertCount);

                            xmlDataString += tempString1;

                            if (alertType == 1000)
                                tempString1 = string.Format("<ListAlert_{0}_Title>{1}</ListAlert_{2}_Title>", alertCount, SPEncode.HtmlEncode(currentAlert.m_sAlertTitle), alertCount);
                            else
                                tempString1 = string.Format("<DocAlert_{0}_Title>{1}</DocAlert_{2}_Title>", alertCount, SPEncode.HtmlEncode(currentAlert.m_sAlertTitle), alertCount);

                            xmlDataString += tempString1;

                            if (alertType == 1000)
                                tempString1 = string.Format("<ListAlert_{0}_Frequency>{1}</ListAlert_{2}_Frequency>", alertCount, currentAlert.m_eNotifyFreq.ToString(), alertCount);
                            else
                                tempString1 = string.Format("<DocAlert_{0}_Frequency>{1}</DocAlert_{2}_Frequency>", alertCount, currentAlert.m_eNotifyFreq.ToString(), alertCount);

                            xmlDataString += tempString1;

                            if (alertType == 1000)
                                tempString1 = string.Format("<ListAlert_{0}_EventType>{1}</ListAlert_{2}_EventType>", alertCount, currentAlert.m_eEventType.ToString(), alertCount);
                            else
                                tempString1 = string.Format("<DocAlert_{0}_EventType>{1}</DocAlert_{2}_EventType>", alertCount, currentAlert.m_eEventType.ToString(), alertCount);

                            xmlDataString += tempString1;

                            if (alertType == 1000)
                                tempString1 = string.Format("<ListAlert_{0}_LoginName>{1}</ListAlert_{2}_LoginName>", alertCount, SPEncode.HtmlEncode(currentAlert.m_sLoginName), alertCount);
                            else
                                tempString1 = string.Format("<DocAlert_{0}_LoginName>{1}</DocAlert_{2}_LoginName>", alertCount, SPEncode.HtmlEncode(currentAlert.m_sLoginName), alertCount);

                            xmlDataString += tempString1;

                            alertCount++;
                        }
                    }

                    if (alertType == 1000)
                        xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", alertCount);
                    else
                        xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", alertCount);
                }
                catch (Exception e1)
                {

                    // On an exception the total still closes the section with the count reached,
                    // -1 is returned, and the alerts already written stay in the string.
                    if (alertType == 1000)
                        xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", alertCount);
                    else
                        xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", alertCount);

                    return -1;
                }
            }
            else
            {
                if (alertType == 1000)
                    xmlDataString += string.Format("<TotalListAlerts>{0}</TotalListAlerts>", 0);
                else
                    xmlDataString += string.Format("<TotalDocAlerts>{0}</TotalDocAlerts>", 0);
            }

            return 0;
        }


        /// <summary>
        /// Returns 0 and leaves sPermissionString empty, so the callers skip their permission
        /// block.
        /// </summary>
        protected int GetPermissions(ref string errExceptionMsg, CvSPListItem item, ref string sPermissionString)
        {
            return 0;
        }

        /// <summary>
        /// Backs up one item of a list handled item by item. It writes parent template and base
        /// type, display name, version, file type, field tags, moderation info and attachment names
        /// and sizes into fileMetaData. fileData holds the attachments, the encoded text "N/A" when
        /// there are none, or the file content for galleries and document-library base types.
        /// Returns 0, or -1 with the exception text.
        /// </summary>
        protected virtual int BackupOtherListItem(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData)
        {
            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                int totalFields = 0;
                int totalAttachments = 0;
                
                // Allowable single/non-populated values should be "N/A"
                string strItemTitle = "N/A";
                // These defaults go into itemAttributes when the real values cannot be read.
                string strCreatedBy = "N/A";
		string strModifiedBy = "N/A";
                string listItemValue = "";
                bool bIsGallery = false;

                listItemValue = "<FileMetaData><ParentListType>" + ((CvSPListTemplateType)m_otherList.m_nServerTemplate).ToString() + "</ParentListType>";
                xmlDataString.Append(listItemValue);
                xmlDataString.Append("<BaseType>" + ((CvSPBaseType)m_otherList.m_nBaseType).ToString() + "</BaseType>");
                try
                {
                    // On discussion boards a folder, the topic, uses its display name and is
                    // remembered in m_sDiscussionBoardTopicTitle, while a reply uses its Title
                    // field. Either way ":" and the item GUID are appended, as in
                    // "Welcome:<guid>", the same shape GetTimeInfoForListItem splits at its last
                    // colon.
                    if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard) // DB
                    {
                        if (m_OtherListItem.m_nFileSystemObjectType == 1) // folder
                        {
                            strItemTitle = m_OtherListItem.m_sDisplayName;
                            m_sDiscussionBoardTopicTitle = strItemTitle;
                        }
                        else
                        {
                            strItemTitle = m_OtherListItem.GetField("Title").sValue;
                        }
                        strItemTitle = string.Format("{0}:{1}", strItemTitle, m_OtherListItem.m_gGUID.ToString());
                        xmlDataString.Append("<DisplayName>" + SPEncode.HtmlEncode(strItemTitle) + "</DisplayName>");
                    }
                    else
                    {
                        // For other lists the Title field is written only when non-empty; a
                        // missing Title field throws, and the catch sets "N/A".
                        strItemTitle = m_OtherListItem.GetField("Title").sValue;
                        if (strItemTitle.Length > 0)
                        {
                            xmlDataString.Append("<DisplayName>" + SPEncode.HtmlEncode(strItemTitle) + "</DisplayName>");
                        }
                        else
                        {
                            strItemTitle = "N/A";
                        }
                    }
                }
                catch (Exception e1)
                {
                    m_sDiscussionBoardTopicTitle = "N/A";
                    strItemTitle = "N/A";
                }

                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");

                xmlDataString.Append("<FileType>Item</FileType>");
                // Only discussion boards record whether the item is a file or a folder.
                if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DiscussionBoard) // DB
                {
                    xmlDataString.Append("<SPFileSystemObjectType>" + ((CvSPFileSystemObjectType)m_OtherListItem.m_nFileSystemObjectType).ToString() + "</SPFileSystemObjectType>");
                }

                //read createdby and modifiedby info
                try
                {
                    if (m_OtherListItem.GetAuthor() != null)
                        strCreatedBy = m_OtherListItem.GetAuthor().m_sLogin;
				}
                catch (Exception e1)
                {
                }
                
                try
                {
                    if (m_OtherListItem.GetEditor() != null)
                        strModifiedBy = m_OtherListItem.GetEditor().m_sLogin;
                }
                catch (Exception e1)
                {
                }

                //get permissions
                string sPermissionString = "";
                GetPermissions(ref errExceptionMsg, m_OtherListItem, ref sPermissionString);
                if (sPermissionString.Length > 0)
                {
                    xmlDataString.Append(sPermissionString);
                }

                // any fields ...
                if (m_OtherListItem.m_Fields != null)
                {
                    // Every field except ContentTypeId takes an index, even when some of its tags
                    // are missing, so TotalFields equals the number of fields visited.
                    foreach (CvSPField spField in m_OtherListItem.m_Fields)
                    {
                        // skip the content type id
                        if (spField.sName == "ContentTypeId")
                            continue;

                        listItemValue = spField.sDisplayName;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Title>{1}</Field_{2}_Title>", totalFields, SPEncode.HtmlEncode(listItemValue), totalFields);
                        }

                        listItemValue = spField.sStaticName;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", totalFields, SPEncode.HtmlEncode(listItemValue), totalFields);
                        }

                        listItemValue = spField.sType;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_TypeAsString>{1}</Field_{2}_TypeAsString>", totalFields, listItemValue, totalFields);
                        }

                        if(spField.sValue != null && spField.sValue != "")
                        {
                            // In announcement lists the Title value replaces the item title used
                            // in itemAttributes.
                            if (m_OtherListItem.m_ParentList.m_nServerTemplate == (int)CvSPListTemplateType.Announcements && spField.sDisplayName == "Title")
					{
					    strItemTitle = spField.sValue;
					}
                           
                            try
                            {
                                // Date values are converted to local time and written in the
                                // default format. If parsing fails, the encoded raw text is
                                // written instead, and empty or null values are written as N/A.
                                if (listItemValue.ToUpper() == "DATETIME")
                                {
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", totalFields, Convert.ToDateTime(spField.sValue).ToLocalTime().ToString(), totalFields);
                                }
                                else
                                {
                                    xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", totalFields, SPEncode.HtmlEncode(spField.sValue), totalFields);
                                }
                            }
                            catch (Exception e1)
                            {
                                xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", totalFields, SPEncode.HtmlEncode(spField.sValue), totalFields);
                            }
                        }
                        else
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Value>N/A</Field_{1}_Value>", totalFields, totalFields);
                        }

                        listItemValue = spField.sDescription;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Description>{1}</Field_{2}_Description>", totalFields, SPEncode.HtmlEncode(listItemValue), totalFields);
                        }
                        
                        listItemValue = spField.sDefault;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_DefaultValue>{1}</Field_{2}_DefaultValue>", totalFields, listItemValue, totalFields);
                        }

                        listItemValue = spField.sDefaultFormula;
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_DefaultFormula>{1}</Field_{2}_DefaultFormula>", totalFields, SPEncode.HtmlEncode(listItemValue), totalFields);
                        }

                        // Read-only and required flags are written as True or False.
                        listItemValue = spField.bReadOnly.ToString();
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_ReadOnlyField>{1}</Field_{2}_ReadOnlyField>", totalFields, listItemValue, totalFields);
                        }

                        listItemValue = spField.bRequired.ToString();
                        if (listItemValue != null)
                        {
                            xmlDataString.AppendFormat("<Field_{0}_Required>{1}</Field_{2}_Required>", totalFields, listItemValue, totalFields);
                        }

                        totalFields++;
                    }//foreach
                }

                xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", totalFields.ToString());
                BackupListItemModerationInfo(ref xmlDataString, ref m_OtherListItem);

                //Retrieve Attachment information
                List<CvSPListItem> listAttachments = null;
                try
                {
                    // GetAttachments returns the count; -1 becomes 0, and an exception leaves the
                    // count at 0 with no list.
                    totalAttachments = m_OtherListItem.GetAttachments(out listAttachments);
                    if (totalAttachments == -1)
                        totalAttachments = 0;
                }
                catch (Exception)
                {
                }
                // Galleries and document-library base types must not carry attachments, and
                // finding one returns -1; for them the file content becomes fileData further down.
                if (IsSupportedGallery((CvSPListTemplateType)m_otherList.m_nServerTemplate)
                    || m_otherList.m_nBaseType == (int)CvSPBaseType.DocumentLibrary)
                {
                    bIsGallery = true;
                    if (totalAttachments > 0)
                    {
                        errExceptionMsg = string.Format("Error: Attachment found. Catalog List type '{0}' cannot have attachments.", 
                            m_otherList.m_nServerTemplate.ToString());
                        return -1;
                   }
                }
                if (totalAttachments > 0)
                {
                    {
                        // Buffer layout: for each attachment, 4 bytes of size and then its
                        // content. Two attachments of 10 and 20 bytes need 10 + 4 + 20 + 4 = 38
                        // bytes, with sizes at offsets 0 and 14 and data at 4 and 18.
                        UInt64 uTotalBufferSize = 0;

                        for (int i = 0; i < totalAttachments; i++)
                        {
                            CvSPListItem attachedItem = listAttachments[i];
                            // Sizes come from the stored size strings parsed as Int32; content
                            // longer than its stored size makes CopyTo throw ArgumentException,
                            // which ends in the catch.
                            uTotalBufferSize += (UInt64)Convert.ToInt32(attachedItem.m_s_nSize) + 4;
                        }

                        fileData = new byte[uTotalBufferSize];
                        uTotalBufferSize = 0;

                        for (int i = 0; i < totalAttachments; i++)
                        {
                            CvSPListItem attachedItem = listAttachments[i];
                            xmlDataString.AppendFormat("<Attachment_{0}_Name>{1}</Attachment_{2}_Name>", i, attachedItem.m_sLeafName, i);
                            xmlDataString.AppendFormat("<Attachment_{0}_Size>{1}</Attachment_{2}_Size>", i, attachedItem.m_s_nSize, i);

                            byte[] sizeAttachment = BitConverter.GetBytes(Convert.ToInt32(attachedItem.m_s_nSize));

                            // The first attachment is written at offset 0, and the others continue
                            // at the running offset.
                            if (i == 0)
                            {
                                sizeAttachment.CopyTo(fileData, 0);
                                uTotalBufferSize += (UInt64)sizeAttachment.Length;
                                byte[] DataFile = null;
                                attachedItem.GetFile().GetFileContent(ref DataFile);
                                DataFile.CopyTo(fileData, sizeAttachment.Length);
                                uTotalBufferSize += (UInt64)DataFile.Length;
                                sizeAttachment = null;
                                DataFile = null;
                            }
                            else
                            {
                                sizeAttachment.CopyTo(fileData, (int)uTotalBufferSize);
                                uTotalBufferSize += (UInt64)sizeAttachment.Length;
                                byte[] DataFile = null;
                                attachedItem.GetFile().GetFileContent(ref DataFile);
                                DataFile.CopyTo(fileData, (int)uTotalBufferSize);
                                uTotalBufferSize += (UInt64)DataFile.Length;
                                sizeAttachment = null;
                                DataFile = null;
                            }
                        }
                    }
                }
                else
                {
                    //stubs
                    UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();
                    // Without attachments fileData is a 4-byte length followed by "N/A" in UTF-16,
                    // 10 bytes in all.
                    byte[] stubBytes = sUTF8Enc2.GetBytes("N/A");
                    byte[] stubSize = BitConverter.GetBytes((UInt32)stubBytes.Length);
                    fileData = new byte[stubSize.Length + stubBytes.Length];
                    stubSize.CopyTo(fileData, 0);
                    stubBytes.CopyTo(fileData, stubSize.Length);
                    stubBytes = null;
                    stubSize = null;
                }

                // The attachment tags were written inside the loop above, so they come before this
                // total.
                xmlDataString.AppendFormat("<TotalAttachments>{0}</TotalAttachments>", totalAttachments);
                //end point...
                xmlDataString.Append("</FileMetaData>");

                UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                byte[] metaDataPrime = sUTF8Enc.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                fileMetaData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(fileMetaData, 0);
                metaDataPrime.CopyTo(fileMetaData, metaDataSize.Length);

                // FILE DATA
                long nWhileLoop = 0;
                // Galleries and library base types replace fileData with the item's file content;
                // the earlier check guarantees no attachment buffer is lost here.
                if (bIsGallery)
                {
                    nWhileLoop = Convert.ToInt32(m_OtherListItem.m_s_nSize);
                    fileData = new byte[nWhileLoop];
                    m_OtherListItem.GetFile().GetFileContent(ref fileData);
                }

                // With versioning on, the attributes read "rowId<sep>creator<sep>title<sep>size";
                // with it off the string starts with "-1!" before the row ID. The size is the sum
                // of the fileData and fileMetaData lengths.
                byte[] delimiter = new byte[] { 18 };
                Byte[] bytes = delimiter;
                Encoding encAscii = Encoding.ASCII;

                char[] aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                string delimiterChar = new String(aChars);

                // need to write DocVersion/UIVersion...m_sLeafName...m_s_nSize as stream info here...
                if (m_OtherListItem.m_ParentList.IsEnabledVersioning())
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}", 
                        m_OtherListItem.m_s_nDoclibRowId, delimiterChar, strCreatedBy, delimiterChar, strItemTitle, delimiterChar, fileData.Length + fileMetaData.Length);
                else
                    itemAttributes = string.Format("-1!{0}{1}{2}{3}{4}{5}{6}",
                        m_OtherListItem.m_s_nDoclibRowId, delimiterChar, strCreatedBy, delimiterChar, strItemTitle, delimiterChar, fileData.Length + fileMetaData.Length);

                bytes = null;
                delimiterChar = null;
                encAscii = null;
                metaDataPrime = null;
                metaDataSize = null;
                xmlDataString = null;
                return 0;
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                return -1;
            }
        }


        /// <summary>
        /// Returns 0 without adding to xmlDataString.
        /// </summary>
        int GetPermissions(ref string errExceptionMsg, CvSPList list, ref string xmlDataString)
        {
            return 0;
        }

        /// <summary>
        /// HTML-encodes through SPEncode, keeps the result in m_sEncoded and returns it.
        /// </summary>
        public string SPEncodeString(string sInput)
        {
            m_sEncoded = SPEncode.HtmlEncode(sInput);
            return m_sEncoded;
        }

        /// <summary>
        /// Reverses SPEncodeString, with the same effect on m_sEncoded.
        /// </summary>
        public string SPDecodeString(string sInput)
        {
            m_sEncoded = SPEncode.HtmlDecode(sInput);
            return m_sEncoded;
        }

        /// <summary>
        /// Treats Input as seconds after the Unix epoch and formats the date with the current
        /// culture's short date pattern, without converting to local time; 86400 gives the day
        /// after the epoch.
        /// </summary>
        public string GetShortDateString(long Input)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dt = epoch.AddSeconds((double)Input);
            m_sDateTime = dt.ToShortDateString();
            return m_sDateTime;
        }

        /// <summary>
        /// Same conversion, but the epoch value has unspecified kind, so ToLocalTime treats it as
        /// UTC and shifts it into the machine's time zone before formatting.
        /// </summary>
        public string GetLocalDateTimeObject(long Input)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dt = epoch.AddSeconds((double)Input);
            m_sDateTime = dt.ToLocalTime().ToString();
            return m_sDateTime;
        }

        /// <summary>
        /// All-day events are formatted with no time-zone shift; other events are shifted to local
        /// time as in GetLocalDateTimeObject.
        /// </summary>
        public string GetCalendarEventDate(long value, bool bAllDayEvent)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dt = epoch.AddSeconds((double)value);

            if (bAllDayEvent)
                m_sDateTime = dt.ToString();
            else
                m_sDateTime = dt.ToLocalTime().ToString();
            return m_sDateTime;
        }

        /// <summary>
        /// Computes a calendar event's end. For a recurrence the end is start plus duration
        /// seconds, so start 0 with duration 3600 gives one hour after the epoch; otherwise
        /// EndInput is used. Convert.ToInt32 throws OverflowException for a duration above
        /// Int32.MaxValue seconds, and all-day events skip the local-time shift.
        /// </summary>
        public string GetCalendarEndDate(long StartInput, long EndInput, bool bRecurrence, bool bAllDayEvent, long duration)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dtStart = epoch.AddSeconds((double)StartInput);
            DateTime dtEnd = epoch.AddSeconds((double)EndInput);
            if (bRecurrence)
            {
                dtEnd = dtStart + new TimeSpan(0, 0, Convert.ToInt32(duration));
            }
            else
            {
                dtEnd = Convert.ToDateTime(dtEnd);
            }

            if (bAllDayEvent)
                m_sDateTime = dtEnd.ToString();
            else
                m_sDateTime = dtEnd.ToLocalTime().ToString();

            return m_sDateTime;
        }

        /// <summary>
        /// Returns "True" or "False" for whether the named list appears on the quick launch of the
        /// web at sWebFullUrl. A missing list or any lookup error gives "False".
        /// </summary>
        public string GetQuickLaunchProperty(string sWebFullUrl, string sListName)
        {
            string sOut = "";

            // The web is reopened only on first use or when the URL differs, compared without
            // regard to case.
            if (m_sQLFUrl == null || m_SPQuickWeb == null || m_sQLFUrl.ToLower() != sWebFullUrl.ToLower())
            {
                SPSite spSite = new SPSite(sWebFullUrl);
                m_SPQuickWeb = spSite.OpenWeb();
                m_sQLFUrl = sWebFullUrl;
            }

            try
            {
                SPList spList = m_SPQuickWeb.Lists[sListName];
                sOut = spList.OnQuickLaunch.ToString();
            }
            catch
            {
                sOut = "False";
            }
            return sOut;
        }

        /// <summary>
        /// Returns false for every virtual server.
        /// </summary>
        public bool Is2007VirtualServer(string sVirtualServer)
        {
            return false;
        }

        /// <summary>
        /// Stores the alert flag, large-file threshold and subclient directory before calling the
        /// base initializer, so they are set even when the base call throws and -1 is returned.
        /// </summary>
        public int Initialize(ref string errExceptionMsg, string sSubClientDirectory, string sAgentDirectory, string sBaseDirectory, 
            string sInstance, string sAppName, int nAppType, long nJobId, 
            int nDebugLevel, bool bBackupAllVersions, bool bBackupAlerts, long nLargeFileSizeThresholdVal)
        {
            m_bBackupAlerts = bBackupAlerts;
            m_nLargeFileSizeThresholdVal = (int)nLargeFileSizeThresholdVal;
            m_sSubClientDirectory = sSubClientDirectory;
            try
            {
                base.Initialize(ref errExceptionMsg, sAgentDirectory, sBaseDirectory, sInstance, sAppName, nAppType,
                    nJobId, nDebugLevel, bBackupAllVersions);
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Writes the browsable virtual servers to filename in UTF-8. In append mode the existing
        /// lines are read first and kept, and on SharePoint version 2 or below only servers that
        /// were not already listed are added. Above version 2, every server is written.
        /// </summary>
        public int GetVirtualServers(ref string errExceptionMsg, ref string filename, bool bAppendToFile, 
            string sFocusClientName, string sBinDir, string sInstance, bool bUpdateRecallMenu, 
            ref bool bWebConfigModified, ref bool bRecallMenuAdded)
        {
            // m_nFileSequence is incremented first, even when browsing then fails.
            ++m_nFileSequence;
            int retCode = 0;
            ArrayList virtualSvrs = new ArrayList();
            Hashtable oldVsHt = new Hashtable();
            // A negative code is returned before the file is touched; other codes become the
            // method's result.
            retCode = GetBrowseArray(ref errExceptionMsg, ref virtualSvrs, null, null, null, null, false);
            if (retCode < 0)
                return retCode;

            string sLine;
            if (bAppendToFile == false)
            {
                // In replace mode filename receives a new temporary path through the ref
                // parameter, and any file already at that path is deleted.
                GetTempFileName(ref errExceptionMsg, ref filename, null, null, null, null);
                if (System.IO.File.Exists(filename))
                    System.IO.File.Delete(filename);
            }
            else
            {
                // read old one in
                using (StreamReader Tmpfile = File.OpenText(filename))
                {
                    while ((sLine = Tmpfile.ReadLine()) != null)
                    {
                        // Lines are trimmed before use as keys, and a repeated line makes
                        // Hashtable.Add throw; this method has no catch, so the exception reaches
                        // the caller.
                        oldVsHt.Add(sLine.Trim(), sLine.Trim());
                    }
                    Tmpfile.Close();
                }
            }
            StreamWriter Opfile = new StreamWriter(filename, bAppendToFile, System.Text.Encoding.UTF8);
            foreach (object virtualSvr in virtualSvrs)
            {
                // Old lines were trimmed, while new values are compared as returned.
                if(GetSPVersion() > 2 || oldVsHt.ContainsKey(virtualSvr.ToString())==false)
                    Opfile.WriteLine(virtualSvr.ToString());
            }

            Opfile.Flush();
            Opfile.Close();
            
            return retCode;
        }

        /// <summary>
        /// Backs up the current folder. BackupCommonFolder handles the web, view and
        /// web-metadata-folder modes first. Otherwise a path without '/' names a list, whose block
        /// depends on the web and list templates, and any deeper path is an ordinary folder with a
        /// minimal block. Returns 0, the list-lookup code, or -1.
        /// </summary>
        public int BackupFolder(ref string errExceptionMsg, ref byte[] folderData)
        {

            try
            {
                string metaDataString = "";
                int retCode = 0;

                // When BackupCommonFolder handled the call, its retCode is returned unchanged.
                if (BackupCommonFolder(ref errExceptionMsg, ref retCode, ref folderData) == true)
                {
                    return retCode;
                }

                // We Are in the List
                if (m_sFolderPath.IndexOf('/') == -1)
                {
                    CvSPList list = null;
                    // A non-zero code from the base list lookup is returned as is.
                    retCode = base.CheckIfListExist(ref errExceptionMsg, m_sFolderPath, ref list);
                    if (retCode != 0)
                    {
                        return retCode;
                    }

                    int nWebTemplateId = m_CvSPWeb.m_nWebTemplate;
                    string sWebTemplateName="";
                    // This switch sets the template name written as ParentWebTemplateId. In
                    // template 2 webs, lists that are not one of the nine library types get a
                    // short block and return at once, while libraries fall through with the name
                    // "Meetings". Template -1 is an error, and other templates use their enum
                    // name.
                    switch(nWebTemplateId)
                    {
                        case 2:         // STS#2
                            sWebTemplateName = "Meetings";
                            if (list.m_nServerTemplate != (int)CvSPListTemplateType.DocumentLibrary && 
                                list.m_nServerTemplate != (int)CvSPListTemplateType.PictureLibrary &&
                                list.m_nServerTemplate != (int)CvSPListTemplateType.XMLForm && 
                                list.m_nServerTemplate != (int)CvSPListTemplateType.WebPageLibrary &&
                                list.m_nServerTemplate != (int)CvSPListTemplateType.SlideLibrary && 
                                list.m_nServerTemplate != (int)CvSPListTemplateType.ReportLibrary &&
                                list.m_nServerTemplate != (int)CvSPListTemplateType.TransMgmtLib &&
                                list.m_nServerTemplate != (int)CvSPListTemplateType.PagesLibrary &&
                                list.m_nServerTemplate != (int)CvSPListTemplateType.DataConnectionLibrary)
                            {
                                // m_currentListType records the list template for the items that
                                // follow; BackupVersion and BackupItem read it to name the parent
                                // list type.
                                m_currentListType = list.m_nServerTemplate;
                                metaDataString = "<FolderMetaData>";
                                metaDataString += "<Type>" + ((CvSPListTemplateType)list.m_nServerTemplate).ToString() + "</Type>";
                                metaDataString += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
                                metaDataString += "<ParentWebTemplateId>" + sWebTemplateName + "</ParentWebTemplateId>";
                                // Column tags go between ParentWebTemplateId and the closing tag.
                                this.GetUserDefinedListProperties(ref errExceptionMsg, ref metaDataString, list, list.m_nServerTemplate);
                                metaDataString += "</FolderMetaData>";
                                metaDataString += '\0';
                                UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                                byte[] mPrime = sUTF8Enc.GetBytes(metaDataString);
                                byte[] mLength = BitConverter.GetBytes((UInt32)mPrime.Length);
                                folderData = new byte[mLength.Length + mPrime.Length];
                                mLength.CopyTo(folderData, 0);
                                mPrime.CopyTo(folderData, mLength.Length);

                                return 0;
                            }
                            break;
                        case 1:         // STS#1
                            sWebTemplateName = "TeamSite";
                            break;
                        case -1:
                            errExceptionMsg = string.Format("Invalid WebTemplate ID '{0}' for web '{1}'", nWebTemplateId.ToString(), m_CvSPWeb.m_sFullUrl);
                            return -1;
                        default:
                            sWebTemplateName = ((CvSPWebTemplate)nWebTemplateId).ToString();
                            break;
                    }

                    // Seven library templates share one block with library-specific marker tags;
                    // picture libraries and XML form libraries have their own blocks, InvalidType
                    // is an error, and all other lists get a generic block.
                    switch ((CvSPListTemplateType)list.m_nServerTemplate)
                    {
                        case CvSPListTemplateType.DocumentLibrary:
                        case CvSPListTemplateType.WebPageLibrary:
                        case CvSPListTemplateType.TransMgmtLib:
                        case CvSPListTemplateType.SlideLibrary:
                        case CvSPListTemplateType.ReportLibrary:
                        case CvSPListTemplateType.PagesLibrary:
                        case CvSPListTemplateType.DataConnectionLibrary:
                            m_currentListType = list.m_nServerTemplate;
                            CvSPList docLibrary = list;
                            // Title and description are encoded, while the email folder,
                            // direction, dates and URLs are written as stored.
                            string sVersionXML = "<FolderMetaData><Type>Document Library</Type><SPVersion>" + this.GetSPVersion().ToString() + 
                                "</SPVersion><ParentWebTemplateId>" + sWebTemplateName + "</ParentWebTemplateId><EmailInsertsFolder>" + 
                                docLibrary.m_sEmailInsertsFolder + "</EmailInsertsFolder><Title>" + SPEncode.HtmlEncode(docLibrary.m_sTitle) + 
                                "</Title><Description>" + SPEncode.HtmlEncode(docLibrary.m_sDescription) + "</Description><Direction>" + 
                                docLibrary.m_s_nDirection + "</Direction><ReadSecurity>" + docLibrary.m_nReadSecurity.ToString() + 
                                "</ReadSecurity><WriteSecurity>" + docLibrary.m_nWriteSecurity.ToString() + "</WriteSecurity>" + 
                                "<EnableVersioning>" + docLibrary.IsEnabledVersioning().ToString() + 
                                "</EnableVersioning><EnableAttachments>" + docLibrary.IsAttchmentsEnabled().ToString() + 
                                "</EnableAttachments><EnableModeration>" + docLibrary.IsEnabledModeration().ToString() + 
                                "</EnableModeration><Created>" + docLibrary.m_dtCreated.ToString() + 
                                "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + "</ParentWebUrl>";
                            metaDataString = sVersionXML; 

                            GetDocLibAdvancedProperties(ref metaDataString, docLibrary);

                            // Six of the seven library templates get a marker tag, and
                            // m_currentListType is set again to the same value; plain document
                            // libraries get no marker.
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.WebPageLibrary)
                            {
                                metaDataString += "<WikiPageLibrary>yes</WikiPageLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.WebPageLibrary;
                            }
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.TransMgmtLib)
                            {
                                metaDataString += "<TranslationManagementLibrary>yes</TranslationManagementLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.TransMgmtLib;
                            }
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.DataConnectionLibrary)
                            {
                                metaDataString += "<DataConnectionLibrary>yes</DataConnectionLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.DataConnectionLibrary;
                            }
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.SlideLibrary)
                            {
                                metaDataString += "<SlideLibrary>yes</SlideLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.SlideLibrary;
                            }
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.ReportLibrary)
                            {
                                metaDataString += "<ReportLibrary>yes</ReportLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.ReportLibrary;
                            }
                            if (list.m_nServerTemplate == (int)CvSPListTemplateType.PagesLibrary)
                            {
                                metaDataString += "<PagesLibrary>yes</PagesLibrary>";
                                m_currentListType = (int)CvSPListTemplateType.PagesLibrary;
                            }

                            this.GetUserDefinedListProperties(ref errExceptionMsg, ref metaDataString, list, list.m_nServerTemplate);

                            //EventSink.... (document library only)
                            if (docLibrary.m_sEventSinkAssembly != "" && docLibrary.m_sEventSinkClass != "" && docLibrary.m_sEventSinkData != "")
                            {
                                // Event-sink tags are written only when assembly, class and data
                                // are all non-empty; picture and XML form libraries write them in
                                // every case.
                                metaDataString += "<EventSinkAssembly>" + docLibrary.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" + 
                                    docLibrary.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + 
                                    docLibrary.m_sEventSinkData + "</EventSinkData>";
                            }

                            //Anon Permissions
                            metaDataString += "<AnonymousPermissionMask>" + docLibrary.m_s_lAnonymousPermMask + "</AnonymousPermissionMask>";

                            // Alerts
                            this.GetAlerts(ref errExceptionMsg, ref metaDataString, list, 1000);

                            // Unique Role Assignments
                            metaDataString += "<HasUniqueRoleAssignments>" + list.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";

                            // Force Checkout
                            metaDataString += "<ForceCheckout>" + list.IsRequireCheckout().ToString() + "</ForceCheckout>";

                            //Permissions
                            GetPermissions(ref errExceptionMsg, list, ref metaDataString);

                            // Tag order for libraries: columns, event sink, anonymous mask, list
                            // alerts, unique assignments, forced checkout, then the closing tag
                            // followed by a NUL.
                            metaDataString += "</FolderMetaData>";
                            metaDataString += '\0';
                            UnicodeEncoding sUTF8Enc1 = new UnicodeEncoding();
                            byte[] metaDataPrime1 = sUTF8Enc1.GetBytes(metaDataString);
                            byte[] metaDataSize1 = BitConverter.GetBytes((UInt32)metaDataPrime1.Length);
                            folderData = new byte[metaDataSize1.Length + metaDataPrime1.Length];
                            metaDataSize1.CopyTo(folderData, 0);
                            metaDataPrime1.CopyTo(folderData, metaDataSize1.Length);
                            
                            break;
                        case CvSPListTemplateType.PictureLibrary:
                            m_currentListType = (int)CvSPListTemplateType.PictureLibrary;
                            CvSPList picLibrary = list;

                            // Picture libraries add thumbnail size and web image height and width
                            // to the common list settings.
                            sVersionXML = "<FolderMetaData><Type>Picture Library</Type><SPVersion>" + GetSPVersion().ToString() +
                                "</SPVersion><ParentWebTemplateId>" + sWebTemplateName + "</ParentWebTemplateId>" + 
                                "<ThumbnailSize>" + picLibrary.m_s_nThumbnailSize + "</ThumbnailSize><WebImageHeight>" + 
                                picLibrary.m_s_nWebImageHeight + "</WebImageHeight><WebImageWidth>" + 
                                picLibrary.m_s_nWebImageWidth + "</WebImageWidth><Title>" + SPEncode.HtmlEncode(picLibrary.m_sTitle) + 
                                "</Title><Description>" + SPEncode.HtmlEncode(picLibrary.m_sDescription) + 
                                "</Description><Direction>" + picLibrary.m_s_nDirection + "</Direction><ReadSecurity>" + picLibrary.m_nReadSecurity.ToString() + 
                                "</ReadSecurity><WriteSecurity>" + picLibrary.m_nWriteSecurity.ToString() + "</WriteSecurity>" + 
                                "<EnableVersioning>" + picLibrary.IsEnabledVersioning().ToString() + "</EnableVersioning><EventSinkAssembly>" + 
                                picLibrary.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" + 
                                picLibrary.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + 
                                picLibrary.m_sEventSinkData + "</EventSinkData><EnableAttachments>" + 
                                picLibrary.IsAttchmentsEnabled().ToString() + "</EnableAttachments><EnableModeration>" + 
                                picLibrary.IsEnabledModeration().ToString() + "</EnableModeration><Created>" + 
                                picLibrary.m_dtCreated.ToString() + "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + 
                                "</ParentWebUrl>";
                            metaDataString = sVersionXML;
							
                            this.GetUserDefinedListProperties(ref errExceptionMsg, ref metaDataString, list, (int)CvSPListTemplateType.PictureLibrary);

                            // Anon Permissions
                            metaDataString += "<AnonymousPermissionMask>" + picLibrary.m_s_lAnonymousPermMask + "</AnonymousPermissionMask>";
                            GetAlerts(ref errExceptionMsg, ref metaDataString, list, 1000);
                            metaDataString += "<HasUniqueRoleAssignments>" + picLibrary.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";
                            GetPermissions(ref errExceptionMsg, list, ref metaDataString);
                            metaDataString += "</FolderMetaData>";
                            metaDataString += '\0';
                            UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();
                            byte[] metaDataPrime2 = sUTF8Enc2.GetBytes(metaDataString);
                            byte[] metaDataSize2 = BitConverter.GetBytes((UInt32)metaDataPrime2.Length);
                            folderData = new byte[metaDataSize2.Length + metaDataPrime2.Length];
                            metaDataSize2.CopyTo(folderData, 0);
                            metaDataPrime2.CopyTo(folderData, metaDataSize2.Length);

                            break;
                        case CvSPListTemplateType.XMLForm:             // e.g. InfoPath
                            m_currentListType = list.m_nServerTemplate;
                            // XML form libraries put EmailInsertsFolder after ParentWebUrl and
                            // always include the event-sink tags.
                            sVersionXML = "<FolderMetaData><Type>XMLForm Library</Type><SPVersion>" + GetSPVersion().ToString() +
                                "</SPVersion><ParentWebTemplateId>" + sWebTemplateName + "</ParentWebTemplateId><Title>" +
                                SPEncode.HtmlEncode(list.m_sTitle) + "</Title><Description>" + SPEncode.HtmlEncode(list.m_sDescription) +
                                "</Description><Direction>" + SPEncode.HtmlEncode(list.m_s_nDirection.ToString()) + "</Direction>" +
                                "<ReadSecurity>" + list.m_nReadSecurity.ToString() + "</ReadSecurity><WriteSecurity>" +
                                list.m_nWriteSecurity.ToString() + "</WriteSecurity><EnableVersioning>" + list.IsEnabledVersioning().ToString() +
                                "</EnableVersioning><EnableAttachments>" + list.IsAttchmentsEnabled().ToString() + "</EnableAttachments>" +
                                "<EnableModeration>" + list.IsEnabledModeration().ToString() + "</EnableModeration><Created>" +
                                list.m_dtCreated.ToString() + "</Created><ParentWebUrl>" + m_CvSPWeb.m_sUrl + "</ParentWebUrl>";
                            metaDataString = sVersionXML;

                            metaDataString += "<EmailInsertsFolder>" + list.m_sEmailInsertsFolder + "</EmailInsertsFolder>";                            
                            
                            GetUserDefinedListProperties(ref errExceptionMsg, ref metaDataString, list, list.m_nServerTemplate);

                            // EventSink....
                            metaDataString += "<EventSinkAssembly>" + list.m_sEventSinkAssembly + "</EventSinkAssembly><EventSinkClass>" +
                                list.m_sEventSinkClass + "</EventSinkClass><EventSinkData>" + list.m_sEventSinkData + "</EventSinkData>";

                            // Anon Permissions
                            metaDataString += "<AnonymousPermissionMask>" + list.m_s_lAnonymousPermMask + "</AnonymousPermissionMask>";

                            // Alerts
                            GetAlerts(ref errExceptionMsg, ref metaDataString, list, 1000);

                            // Unique Permissions
                            metaDataString += "<HasUniqueRoleAssignments>" + list.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";

                            // Permissions
                            GetPermissions(ref errExceptionMsg, list, ref metaDataString);

                            metaDataString += "</FolderMetaData>";
                            metaDataString += '\0';
                            UnicodeEncoding sUTF8Enc3 = new UnicodeEncoding();
                            byte[] metaDataPrime3 = sUTF8Enc3.GetBytes(metaDataString);
                            byte[] metaDataSize3 = BitConverter.GetBytes((UInt32)metaDataPrime3.Length);
                            folderData = new byte[metaDataSize3.Length + metaDataPrime3.Length];
                            metaDataSize3.CopyTo(folderData, 0);
                            metaDataPrime3.CopyTo(folderData, metaDataSize3.Length);

                            break;
                        // InvalidType returns -1 with the list type, folder path and web URL in
                        // the message.
                        case CvSPListTemplateType.InvalidType:
                            errExceptionMsg = string.Format("Invalid list type '{0}' for item '{1}' in web '{2}'", list.m_nServerTemplate.ToString(), m_sFolderPath, m_CvSPWeb.m_sUrl);
                            return -1;
                        default:
                            m_currentListType = list.m_nServerTemplate;
                            // Generic lists write the template name twice, as Type and as
                            // BaseTemplate, followed by base type, security, versioning,
                            // attachment, moderation, direction and description before the column
                            // tags.
                            metaDataString = "<FolderMetaData>";
                            metaDataString += "<Type>" + ((CvSPListTemplateType)list.m_nServerTemplate).ToString() + "</Type>";
                            metaDataString += "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
                            metaDataString += "<BaseTemplate>" + ((CvSPListTemplateType)list.m_nServerTemplate).ToString() + "</BaseTemplate>";
                            metaDataString += "<BaseType>" + ((CvSPBaseType)list.m_nBaseType).ToString() + "</BaseType>";
                            metaDataString += "<ParentWebTemplateId>" + sWebTemplateName + "</ParentWebTemplateId>";
                            metaDataString += "<ReadSecurity>" + list.m_nReadSecurity.ToString() + "</ReadSecurity>";
                            metaDataString += "<WriteSecurity>" + list.m_nWriteSecurity.ToString() + "</WriteSecurity>";
                            metaDataString += "<EnableVersioning>" + list.IsEnabledVersioning().ToString() + "</EnableVersioning>";
                            metaDataString += "<EnableAttachments>" + list.IsAttchmentsEnabled().ToString() + "</EnableAttachments>";
                            metaDataString += "<EnableModeration>" + list.IsEnabledModeration().ToString() + "</EnableModeration>";
                            metaDataString += "<Direction>" + list.m_s_nDirection.ToString() + "</Direction>";
                            metaDataString += "<Description>" + SPEncode.HtmlEncode(list.m_sDescription.ToString()) + "</Description>";

                            GetListAdvancedProperties(ref metaDataString, list);

                            // Anon Permission
                            metaDataString += "<AnonymousPermissionMask>" + list.m_s_lAnonymousPermMask + "</AnonymousPermissionMask>";

                            GetUserDefinedListProperties(ref errExceptionMsg, ref metaDataString, list, list.m_nServerTemplate);

                            GetAlerts(ref errExceptionMsg, ref metaDataString, list, 1000);

                            metaDataString += "<HasUniqueRoleAssignments>" + list.m_bHasUniquePermission.ToString() + "</HasUniqueRoleAssignments>";

                            GetPermissions(ref errExceptionMsg, list, ref metaDataString);

                            metaDataString += "</FolderMetaData>";
                            metaDataString += '\0';
                            UnicodeEncoding sUTF8Enc4 = new UnicodeEncoding();
                            byte[] metaDataPrime4 = sUTF8Enc4.GetBytes(metaDataString);
                            byte[] metaDataSize4 = BitConverter.GetBytes((UInt32)metaDataPrime4.Length);
                            folderData = new byte[metaDataSize4.Length + metaDataPrime4.Length];
                            metaDataSize4.CopyTo(folderData, 0);
                            metaDataPrime4.CopyTo(folderData, metaDataSize4.Length);
                            break;
                    }
                }
                else // folder
                {
                    // A path containing '/' is a folder inside a list and gets only its type and
                    // version.
                    metaDataString = "<FolderMetaData><Type>Folder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                    metaDataString += '\0';
                    UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                    byte[] metaDataPrime = sUTF8Enc.GetBytes(metaDataString);
                    byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                    folderData = new byte[metaDataSize.Length + metaDataPrime.Length];
                    metaDataSize.CopyTo(folderData, 0);
                    metaDataPrime.CopyTo(folderData, metaDataSize.Length);
                }
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Handles the modes that need no list lookup. It returns true when one of them ran, with
        /// that mode's status in retCode, and false when BackupFolder must carry on. The first set
        /// flag wins, in the order web, view, web metadata folder, and that flag is cleared.
        /// </summary>
        protected bool BackupCommonFolder(ref string errExceptionMsg, ref int retCode, ref byte[] folderData)
        {
            if (m_bIsWeb == true)
            {
                // Site and web are opened by GUID and disposed when the using blocks end.
                using (SPSite spsite = new SPSite(m_CvSPSite.m_gSiteGuid))
                using (SPWeb web = spsite.OpenWeb(this.m_CvSPWeb.m_gWebGuid))
                {
                // A web that CVArea reports as an area with a non-empty parent ID is written as an
                // area block that includes the parent's URL; areas without a parent and ordinary
                // webs go through BackupWeb.
                if (SP2K3DocServer.CVArea.Instance.IsArea(web, this.m_CvSPVirtualServer.m_sUrl))
                {
                    AreaData data = SP2K3DocServer.CVArea.Instance.GetAreaData(web.Url);
                    if (data.ParentID.CompareTo(Guid.Empty) != 0)
                    {
                        string sParentURL;
                        // The parent web comes from AllWebs by ID and is disposed as soon as its
                        // URL is read.
                        using (SPWeb parentWeb = spsite.AllWebs[data.ParentID])
                        {
                            sParentURL = parentWeb.Url;
                        }

                        retCode = BackupArea(web, data,
                            sParentURL, ref errExceptionMsg, ref folderData);
                        m_bIsWeb = false;
                        return true;
                    }
                    else
                    {
                        retCode = BackupWeb(ref errExceptionMsg, ref folderData);
                        m_bIsWeb = false;
                        return true;
                    }
                }
                else
                {
                    retCode = BackupWeb(ref errExceptionMsg, ref folderData);
                    m_bIsWeb = false;
                    return true;
                }
                }

            }
            else if (m_bIsView == true)
            {
                // The two-argument BackupView writes only the short List View folder block.
                retCode = BackupView(ref errExceptionMsg, ref folderData);
                m_bIsView = false;
                return true;
            }
            else if (m_bIsWebMetaDataFilesFolder == true)
            {
                retCode = this.BackupWebMetaDataFolder(ref errExceptionMsg, ref folderData);
                m_bIsWebMetaDataFilesFolder = false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes an area's properties as a NUL-terminated folder block. Every property is read and
        /// appended in its own try, so a property that throws is left out while the rest are
        /// written. String properties are HTML-encoded except Owner, OwnerEmail, OwnerPicture and
        /// ParentURL. Returns 0, or -1 with the web URL when the surrounding steps fail.
        /// </summary>
        private int BackupArea(SPWeb web, AreaData data, string sParentURL, ref string errExceptionMsg, ref byte[] folderData)
        {
            try
            {
                StringBuilder xmlDataString = new StringBuilder();
                string sType = "<FolderMetaData><Type>Area</Type>";
                xmlDataString.Append(sType);
                xmlDataString.AppendFormat("<Url>{0}</Url>", data.WebUrl);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");
                try
                {
                    sType = data.AppearanceDate.ToString();
                    xmlDataString.AppendFormat("<AppearanceDate>{0}</AppearanceDate>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.AreaID.ToString();
                    xmlDataString.AppendFormat("<AreaID>{0}</AreaID>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.AreaName;
                    xmlDataString.AppendFormat("<AreaName>{0}</AreaName>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Bool1.ToString();
                    xmlDataString.AppendFormat("<Bool1>{0}</Bool1>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Bool2.ToString();
                    xmlDataString.AppendFormat("<Bool2>{0}</Bool2>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Bool3.ToString();
                    xmlDataString.AppendFormat("<Bool3>{0}</Bool3>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.CreationDate.ToString();
                    xmlDataString.AppendFormat("<CreationDate>{0}</CreationDate>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Datetime1.ToString();
                    xmlDataString.AppendFormat("<Datetime1>{0}</Datetime1>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Depth.ToString();
                    xmlDataString.AppendFormat("<Depth>{0}</Depth>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Description;
                    xmlDataString.AppendFormat("<Description>{0}</Description>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.ExpirationDate.ToString();
                    xmlDataString.AppendFormat("<ExpirationDate>{0}</ExpirationDate>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.HonorOrder.ToString();
                    xmlDataString.AppendFormat("<HonorOrder>{0}</HonorOrder>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.InheritUrl.ToString();
                    xmlDataString.AppendFormat("<InheritUrl>{0}</InheritUrl>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Int1.ToString();
                    xmlDataString.AppendFormat("<Int1>{0}</Int1>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Int2.ToString();
                    xmlDataString.AppendFormat("<Int2>{0}</Int2>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Int3.ToString();
                    xmlDataString.AppendFormat("<Int3>{0}</Int3>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.IsPublicNav.ToString();
                    xmlDataString.AppendFormat("<IsPublicNav>{0}</IsPublicNav>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.LargeIconUrl;
                    xmlDataString.AppendFormat("<LargeIconUrl>{0}</LargeIconUrl>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.LastModified.ToString();
                    xmlDataString.AppendFormat("<LastModified>{0}</LastModified>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.ListingCount.ToString();
                    xmlDataString.AppendFormat("<ListingCount>{0}</ListingCount>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Navigation.ToString();
                    xmlDataString.AppendFormat("<Navigation>{0}</Navigation>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.NText1;
                    xmlDataString.AppendFormat("<NText1>{0}</NText1>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.NVarChar1;
                    xmlDataString.AppendFormat("<NVarChar1>{0}</NVarChar1>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.NVarChar2;
                    xmlDataString.AppendFormat("<NVarChar2>{0}</NVarChar2>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.NVarChar3;
                    xmlDataString.AppendFormat("<NVarChar3>{0}</NVarChar3>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.NVarChar4;
                    xmlDataString.AppendFormat("<NVarChar4>{0}</NVarChar4>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Order.ToString();
                    xmlDataString.AppendFormat("<Order>{0}</Order>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.Owner;
                    xmlDataString.AppendFormat("<Owner>{0}</Owner>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.OwnerEmail;
                    xmlDataString.AppendFormat("<OwnerEmail>{0}</OwnerEmail>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.OwnerGuid.ToString();
                    xmlDataString.AppendFormat("<OwnerGuid>{0}</OwnerGuid>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.OwnerPicture;
                    xmlDataString.AppendFormat("<OwnerPicture>{0}</OwnerPicture>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.ParentID.ToString();
                    xmlDataString.AppendFormat("<ParentID>{0}</ParentID>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    xmlDataString.AppendFormat("<ParentURL>{0}</ParentURL>", sParentURL);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.SmallIconUrl;
                    xmlDataString.AppendFormat("<SmallIconUrl>{0}</SmallIconUrl>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.System.ToString();
                    xmlDataString.AppendFormat("<System>{0}</System>", sType);
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.UrlNavigation;
                    xmlDataString.AppendFormat("<UrlNavigation>{0}</UrlNavigation>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    sType = data.UrlOverride;
                    xmlDataString.AppendFormat("<UrlOverride>{0}</UrlOverride>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                try
                {
                    // The template name is taken from the SPWeb itself, not from the area data.
                    sType = web.WebTemplate;
                    xmlDataString.AppendFormat("<WebTemplate>{0}</WebTemplate>", SPEncode.HtmlEncode(sType));
                }
                catch (Exception e1)
                {
                }
                xmlDataString.Append("</FolderMetaData>");
                // NUL terminator, counted in the length prefix as in the other folder blocks.
                xmlDataString.Append('\0');

                UnicodeEncoding sUTF8Enc2 = new UnicodeEncoding();

                byte[] metaDataPrime = sUTF8Enc2.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                folderData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(folderData, 0);
                metaDataPrime.CopyTo(folderData, metaDataSize.Length);
                metaDataPrime = null;
                metaDataSize = null;
            }
            catch (Exception e1)
            {
                string strError;
                strError = string.Format("Error backing up Web '{0}'.\n\n", web.Url);
                errExceptionMsg = strError + e1.ToString();
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Dispatches on the mode flags set while browsing: view, other list item, version history,
        /// web metadata file, and otherwise document. Each flag is cleared after one use, except
        /// m_bIsOtherList, which stays set for the following items. A result of 1 comes from the
        /// version-history and document paths. It means fileData holds the first chunk of a
        /// streamed file.
        /// </summary>
        public int BackupItem(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData, ref string sUserSID)
        {
            // Set to 1 only when the document is streamed; the final return uses it.
            int nWhileLoop = 0; // default of 0: do not enter loop

            try
            {
                if (m_bIsView == true)
                {
                    if (this.BackupView(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIsView = false;
                        return -1;
                    }

                    m_bIsView = false;
                    return 0;
                }
                else if (m_bIsOtherList == true)
                {
                    if (this.BackupOtherListItem(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        return -1;
                    }
                    return 0;
                }
                else if (m_bIsDocFromVersionHistory == true)
                {
                    int nReturn = this.BackupVersion(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData, ref sUserSID);

                    if (-1 == nReturn)
                    {
                        m_bIsDocFromVersionHistory = false;
                        return -1;
                    }
                    m_bIsDocFromVersionHistory = false;
                    // Passes 1 through from BackupVersion, meaning more chunks follow.
                    return (1 == nReturn) ? 1 : 0;
                }
                else if (m_bIsWebMetaDataFilesFolder == true)
                {
                    if (BackupWebMetaDataFile(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIsWebMetaDataFilesFolder = false;
                        return -1;
                    }
                    m_bIsWebMetaDataFilesFolder = false;
                    return 0;
                }

                // Make new ListItem Info
                string author = "NOT_AVAILABLE", modifiedBy = "NOT_AVAILABLE";

                // Document path: author and editor logins default to NOT_AVAILABLE when missing or
                // unreadable.
                try
                {
                    author = "NOT_AVAILABLE";
                    if (m_OtherListItem.GetAuthor() != null)
                        author = m_OtherListItem.GetAuthor().m_sLogin;
                }
                catch (Exception e1)
                {
                    author = "NOT_AVAILABLE";
                }

                try
                {
                    modifiedBy = "NOT_AVAILABLE";
                    if (m_OtherListItem.GetEditor() != null)
                        modifiedBy = m_OtherListItem.GetEditor().m_sLogin;
                }
                catch (Exception e1)
                {
                    modifiedBy = "NOT_AVAILABLE";
                }

                StringBuilder xmlDataString = new StringBuilder();
                // ServerRelativeUrl here includes the leaf name, unlike BackupWebMetaDataFile,
                // which writes only the directory; none of these values is HTML-encoded.
                string sFileMetaInfo = "<FileMetaData><Name>" + m_OtherListItem.m_sLeafName + "</Name>" +
                    "<Author>" + author + "</Author>" +
                    "<ModifiedBy>" + modifiedBy + "</ModifiedBy>" +
                    "<Size>" + m_OtherListItem.m_s_nSize +
                    "</Size><ServerRelativeUrl>" + m_OtherListItem.m_sDirName + "/" +
                    m_OtherListItem.m_sLeafName + "</ServerRelativeUrl>" + "<Version>" +
                    m_OtherListItem.m_sUIVersionString + "</Version>" + "<TimeCreated>" +
                    Convert.ToDateTime(m_OtherListItem.m_s_dtCreated).ToString() +
                    "</TimeCreated>" + "<TimeLastModified>" + m_OtherListItem.m_dtTimeLastModified.ToString() +
                    "</TimeLastModified>";
                xmlDataString.Append(sFileMetaInfo);
                xmlDataString.Append("<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>");

                //Permissions
                string sPermissionString = "";
                GetPermissions(ref errExceptionMsg, m_OtherListItem, ref sPermissionString);
                if (sPermissionString.Length > 0)
                {
                    xmlDataString.Append(sPermissionString);
                }

                bool bFound = false;

                string sParentListType = "Document Library";
                // Names the parent library from m_currentListType as BackupVersion does, but an
                // unknown type is named after m_otherList's template instead of causing an error.
                switch (m_currentListType)
                {
                    case (int)CvSPListTemplateType.DocumentLibrary:
                        sParentListType = "Document Library";
                        if (bFound == false)
                            bFound = true;
                        break;
                    case (int)CvSPListTemplateType.WebPageLibrary:
                        sParentListType = "Wiki Page Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.TransMgmtLib:
                        sParentListType = "Translation Management Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.SlideLibrary:
                        sParentListType = "Slide Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.PagesLibrary:
                        sParentListType = "Pages Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.ReportLibrary:
                        sParentListType = "Report Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.DataConnectionLibrary:
                        sParentListType = "Data Connection Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.PictureLibrary:
                        sParentListType = "Picture Library";
                        bFound = true;
                        break;
                    case (int)CvSPListTemplateType.XMLForm:
                        sParentListType = "XmlForm Library";
                        break;
                    default:
                        sParentListType = ((CvSPListTemplateType)m_otherList.m_nServerTemplate).ToString();
                        break;
                }
                xmlDataString.AppendFormat("<ParentListType>{0}</ParentListType>", sParentListType);

                // m_CvSPFile is set here and used below for the content, the size and the file
                // name.
                m_CvSPFile = m_OtherListItem.GetFile();

                xmlDataString.Append("<FileType>Document</FileType>");
                
                CvSPListItem spli = m_OtherListItem;
                if (spli != null)
                {
                    int iCnt = 0;
                    bool bFirstCvSPMetaInfo = true;

                    if (spli.m_Fields != null)
                    {
                        for (int fieldIndex = 0; fieldIndex < spli.m_Fields.Count; fieldIndex++)
                        {
                            string tempString = "";
                            CvSPField spFieldCur = spli.m_Fields[fieldIndex];

                            // only deal with editable fields w/well-defined names
                            if (spFieldCur.bReadOnly == false && spFieldCur.sName != "ContentTypeId"
                                && spFieldCur.sName != null && spFieldCur.sStaticName != null)
                            {
                                // The first editable field triggers a single pass over
                                // GetMetaInfo. Entries that are neither read-only nor WikiField
                                // are written first, sharing the field index counter.
                                if (bFirstCvSPMetaInfo)
                                {
                                    bFirstCvSPMetaInfo = false;
                                    ArrayList l = spli.GetMetaInfo();
                                    if (l != null)
                                    {
                                        for (int i = 0; i < l.Count; i++)
                                        {
                                            if (!(((MetaInfoPropertyInformation)l[i]).IsReadonly || ((MetaInfoPropertyInformation)l[i]).Name == "WikiField"))
                                            {
                                                tempString = string.Format("<Field_{0}_Title>{1}</Field_{0}_Title>", iCnt, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)l[i]).Name));
                                                tempString += string.Format("<Field_{0}_FPRPC_Type>{1}</Field_{0}_FPRPC_Type>", iCnt, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)l[i]).Type));
                                                // A property with a null value is dropped and takes
                                                // no index.
                                                if (((MetaInfoPropertyInformation)l[i]).Value != null)
                                                {
                                                    tempString += string.Format("<Field_{0}_Value>{1}</Field_{0}_Value>", iCnt, SPEncode.HtmlEncode(((MetaInfoPropertyInformation)l[i]).Value));
                                                    ++iCnt;//totalFields++;
                                                    xmlDataString.Append(tempString);
                                                }
                                            }
                                        }
                                    }
                                }
                                {
                                    string sFieldName = spFieldCur.sName;
                                    // The Title tag uses the field's name, except that a field
                                    // whose static name is WikiField is titled WikiField.
                                    if (spFieldCur.sStaticName == "WikiField")
                                        sFieldName = "WikiField";

                                    tempString = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", iCnt, SPEncode.HtmlEncode(sFieldName),
                                        iCnt);

                                    tempString += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", iCnt,
                                        SPEncode.HtmlEncode(spFieldCur.sStaticName), iCnt);

                                    // Description
                                    string sDescription = spFieldCur.sDescription;
                                    if (sDescription != null)
                                    {
                                        tempString += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", iCnt,
                                            SPEncode.HtmlEncode(sDescription), iCnt);
                                    }

                                    string sType = spFieldCur.sType;
                                    // Only types accepted by IsSupportedProppertyType are written;
                                    // for any other type the tags built so far are discarded and
                                    // no index is used.
                                    if (sType != null && IsSupportedProppertyType(sType))
                                    {
                                        tempString += string.Format("<Field_{0}_Type>{1}</Field_{2}_Type>", iCnt, sType, iCnt);

                                        string fieldValue = spFieldCur.sValue;

                                        // The Value tag goes straight into the builder before
                                        // tempString, so for field 2 the output reads
                                        // Field_2_Value and then Field_2_Title, InternalName,
                                        // Description and Type. An empty value writes no Value
                                        // tag, but the field still takes an index.
                                        if (fieldValue != null && fieldValue != "")
                                        {
                                            // Dates are converted to local time; a value that
                                            // cannot be parsed throws and ends the whole item in
                                            // the outer catch.
                                            if (sType.ToUpper() == "DATETIME")
                                            {
                                                xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", iCnt,
                                                    Convert.ToDateTime(fieldValue).ToLocalTime().ToString(), iCnt);
                                            }
                                            else
                                            {
                                                xmlDataString.AppendFormat("<Field_{0}_Value>{1}</Field_{2}_Value>", iCnt,
                                                    SPEncode.HtmlEncode(fieldValue), iCnt);
                                            }
                                        }
                                        ++iCnt;//totalFields++;
                                        xmlDataString.Append(tempString);
                                    }

                                }
                            }
                        }
                    }

                    xmlDataString.AppendFormat("<TotalFields>{0}</TotalFields>", iCnt.ToString());
                    BackupListItemModerationInfo(ref xmlDataString, ref spli);
                }


                // BACKUP ALERT INFORMATION
                if (m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.DocumentLibrary ||
                    m_otherList.m_nServerTemplate == (int)CvSPListTemplateType.PictureLibrary)
                {

                    // Document alerts are added only for document and picture libraries. GetAlerts
                    // catches its own errors and still closes the section with a total, and that
                    // text is appended either way.
                    string tempString1 = "";
                    try
                    {
                        GetAlerts(ref errExceptionMsg, ref tempString1, m_otherList, 1001);
                        xmlDataString = xmlDataString.Append(tempString1);
                    }
                    catch (Exception)
                    {

                    }
                }

                xmlDataString.Append("</FileMetaData>");

                UnicodeEncoding sUTF8Enc = new UnicodeEncoding();
                byte[] metaDataPrime = sUTF8Enc.GetBytes(xmlDataString.ToString());
                byte[] metaDataSize = BitConverter.GetBytes((UInt32)metaDataPrime.Length);
                fileMetaData = new byte[metaDataSize.Length + metaDataPrime.Length];
                metaDataSize.CopyTo(fileMetaData, 0);
                metaDataPrime.CopyTo(fileMetaData, metaDataSize.Length);

                // FILE DATA
                // if at or above the large file threshold, read in chunks 
                if (m_CvSPFile.m_s_nSize != null && (Convert.ToInt32(m_CvSPFile.m_s_nSize) >= m_nLargeFileSizeThresholdVal))
                {
                    // This path is taken when the size string is present and reaches the
                    // threshold. At most 51200 bytes go into fileData now, and the rest stays in
                    // m_FileInStream for later ReadFileDataInChunks calls with bFirstTime false.
                    string strFileUrl = m_CvSPVirtualServer.m_sUrl;
                    strFileUrl = strFileUrl + m_OtherListItem.m_sDirName + "/" + m_OtherListItem.m_sLeafName;

                    int nResult = ReadFileDataInChunks(ref errExceptionMsg, ref fileData, ref strFileUrl, true);

                    if (-1 == nResult)
                    {
                        return -1;
                    }
                    else if (1 == nResult)
                    {
                        // An empty stream on the first read returns -1, and ReadFileDataInChunks
                        // leaves errExceptionMsg unchanged in that case.
                        nWhileLoop = 0;
                        return -1;
                    }
                    else
                    {
                        nWhileLoop = 1;
                    }
                }
                else
                {
                    // Whole-file path: a null buffer is turned into an exception carrying the file
                    // object's own error text.
                    m_CvSPFile.GetFileContent(ref fileData);
                    if (fileData == null)
                    {
                        throw new Exception(m_CvSPFile.GetError());
                    }
                    m_CvSPFile.m_s_nSize = "";
                    // The stored size is replaced with the actual byte count, which then goes into
                    // itemAttributes.
                    m_CvSPFile.m_s_nSize = fileData.Length.ToString();
                }

                byte[] delimiter = new byte[] { 18 };
                Byte[] bytes = delimiter;
                Encoding encAscii = Encoding.ASCII;

                char[] aChars = new char[encAscii.GetCharCount(bytes, 0, bytes.Length)];
                encAscii.GetChars(bytes, 0, bytes.Length, aChars, 0);
                string delimiterChar = new String(aChars);

                // need to write DocVersion/UIVersion...m_sLeafName...m_s_nSize as stream info here...
                bool bWikiField = false;
                // bWikiField holds the list's versioning setting. True gives
                // "version<sep>author<sep>name<sep>size"; false, or an exception while reading the
                // setting, adds "!" after the version, as in "1.0!<sep>...".
                try
                {
                    if (m_otherList.IsEnabledVersioning())
                        bWikiField = true;
                }
                catch (Exception)
                {
                }
                if (bWikiField)
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}", m_OtherListItem.m_sUIVersionString, delimiterChar, author, 
                        delimiterChar, m_CvSPFile.m_sName, delimiterChar, m_CvSPFile.m_s_nSize);
                else
                    itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}", m_OtherListItem.m_sUIVersionString, delimiterChar, author, 
                        delimiterChar, m_CvSPFile.m_sName, delimiterChar, m_CvSPFile.m_s_nSize);

                try
                {
                    // Any exception here leaves sUserSID as the caller passed it.
                    sUserSID = m_OtherListItem.GetAuthor().m_nUserId.ToString();
                }
                catch (Exception e1)
                {
                    e1.ToString();
                }
                bytes = null;
                delimiterChar = null;
                encAscii = null;
                metaDataPrime = null;
                metaDataSize = null;
                xmlDataString = null;
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                return -1;
            }
            // 1 tells the caller that fileData holds only the first chunk.
            if (nWhileLoop != 1)
            {
                return 0;
            }
            return 1;
        }



        /// <summary>
        /// Returns 1 while m_bHasLargeAttachments is set, otherwise 0.
        /// </summary>
        public int HasLargeAttachments()
        {
            if (m_bHasLargeAttachments == false)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Takes the next URL and size from the front of the two queues and returns 0; the size
        /// comes back as the 8 bytes of a long in machine byte order. With both queues empty it
        /// returns 1 and clears m_bHasLargeAttachments. An exception, for example a size not stored
        /// as a long, returns -1.
        /// </summary>
        public int GetNextLargeAttachmentFileInfo(ref string errExceptionMsg, ref string strFileUrl, ref byte[] fileSize)
        {
            int nReturn = 0;
            try
            {
                if (m_alistLargeAttachmentFileUrls.Count > 0)
                {
                    strFileUrl = (string)m_alistLargeAttachmentFileUrls[0];
                    m_alistLargeAttachmentFileUrls.RemoveAt(0);

                    long lSize = (long)m_alistLargeAttachmentSize[0];
                    byte[] lSizeBytes = BitConverter.GetBytes(lSize);
                    fileSize = new byte[lSizeBytes.Length];
                    lSizeBytes.CopyTo(fileSize, 0);

                    m_alistLargeAttachmentSize.RemoveAt(0);
                }
                else
                {
                    nReturn = 1;
                    m_bHasLargeAttachments = false;
                }
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                nReturn = -1;
            }
            return nReturn;
        }

        /// <summary>
        /// Streams a file over HTTP in pieces. When bFirstTime is true it opens a GET on fileUrl
        /// and keeps the response stream in m_FileInStream; every call then reads one piece into a
        /// new fileData array. Returns 0 with data, 1 with fileData null once the stream is
        /// exhausted and closed, and -1 on error.
        /// </summary>
        public int ReadFileDataInChunks(ref string errExceptionMsg, ref byte[] fileData, ref string fileUrl, bool bFirstTime)
        {
            // 51200 bytes per piece. A 120000-byte file read in full pieces arrives as 51200,
            // 51200 and 17600 bytes, and the fourth call returns 1.
            int nBufferSize = 51200;//50Kb; //*** to compare with client buf size***
            int nNumBytesRead;
            int nReturn = 0;
            try
            {
                if (bFirstTime)
                {
                    Uri uFileUri = new Uri(fileUrl);
                    WebRequest wrFileRequest = WebRequest.Create(uFileUri);
                    wrFileRequest.Method = "GET";
                    // A timeout of -1 means the request waits without limit; the credentials are
                    // those of the process.
                    wrFileRequest.Timeout = -1;
                    wrFileRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                    WebResponse wrFileResponse = wrFileRequest.GetResponse();
                    m_FileInStream = wrFileResponse.GetResponseStream();
                }

                fileData = new byte[nBufferSize];
                // A call with bFirstTime false before any first call, or after the stream was
                // closed, throws and returns -1 with the exception text.
                nNumBytesRead = m_FileInStream.Read(fileData, 0, nBufferSize);

                if (nNumBytesRead == 0)
                {
                    m_FileInStream.Close();
                    fileData = null;
                    nReturn = 1;
                }
                else if (nBufferSize != nNumBytesRead)
                {
                    // A short read is not the end of the stream, since Stream.Read may return
                    // fewer bytes than requested. The piece is trimmed to the bytes actually read
                    // and 0 is returned; only a read of 0 bytes ends the file.
                    if (nNumBytesRead < nBufferSize && nNumBytesRead > 0)
                    {
                        byte[] copyBuffer = new byte[nNumBytesRead];
                        Array.Copy(fileData, copyBuffer, nNumBytesRead);
                        fileData = null;
                        fileData = new byte[nNumBytesRead];
                        copyBuffer.CopyTo(fileData, 0);
                    }
                    else
                    {
                        // Any count outside 1 to 51200 counts as a failure and closes the stream.
                        fileData = null;
                        nReturn = -1;
                        m_FileInStream.Close();
                        errExceptionMsg = "Stream read returned < 0 no of bytes as ret val.";
                    }
                }
            }
            catch (Exception e1)
            {
                errExceptionMsg = e1.ToString();
                nReturn = -1;
            }
            return nReturn;
        }

        /// <summary>
        /// The three explicit interface members return the base class's values unchanged.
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
    }
}
