using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using System.Data;
using System.Data.SqlClient;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Taxonomy;


using ManagedLogging;

using SP2K3DocServer;
using SP2K3DocServer.Common;
using SP2K3DocServer.XMLUtil;

namespace MOSS2007
{
    /// <summary>
    /// Restore implementation for version 3 (GetSPVersion returns 3). It overrides the SPRestore
    /// hooks, and the fixed Guid keeps its COM identity stable.
    /// </summary>
    [Guid("6E8904D4-FF70-4c60-B637-74A136201935")]
    public class SPRestoreV3 : SPRestore
    {
        private const int StatusIndicatorListTemplateId = 432;
        private const int TranslatorsListTemplateId = 1301;
        private const int SlideLibraryTemplateId = 2100;
        private const int ReportLibraryTemplateId = 433;
        private const int TranslationManagementLibraryTemplateId = 1300;
        private const int PagesLibraryTemplateId = 850;

        /// <summary>
        /// Maps backed-up list type names to template IDs, for names the base table does not know.
        /// getListTemplateType scans it in order and stops at the first exact name match.
        /// </summary>
        public static SharePointListTemplateType[] SPListTypesV3 = new SharePointListTemplateType[]
		{
			new SharePointListTemplateType((int)SPListTemplateType.MasterPageCatalog, "MasterPageCatalog"),
			new SharePointListTemplateType((int)SPListTemplateType.GanttTasks, "GanttTasks"),
			new SharePointListTemplateType((int)SPListTemplateType.DataConnectionLibrary, "DataConnectionLibrary"),
			new SharePointListTemplateType((int)SPListTemplateType.WebPageLibrary, "WikiPageLibrary"),
			new SharePointListTemplateType((int)SPListTemplateType.WebPageLibrary, "WebPageLibrary"),
			new SharePointListTemplateType(140, "WorkflowHistory"),
			new SharePointListTemplateType((int)SPListTemplateType.DataSources, "DataSources"),
			new SharePointListTemplateType(112, "UserInformation"),
			new SharePointListTemplateType((int)SPListTemplateType.XMLForm, "XMLForm"),
			new SharePointListTemplateType((int)SPListTemplateType.MasterPageCatalog, "MasterPageCatalog"),
			new SharePointListTemplateType(117, "NoCodeWorkflows"),
			new SharePointListTemplateType(118, "WorkflowProcess"),
			new SharePointListTemplateType((int)SPListTemplateType.WebPageLibrary, "WebPageLibrary"),
			new SharePointListTemplateType((int)SPListTemplateType.DataConnectionLibrary, "DataConnectionLibrary"),
			new SharePointListTemplateType(140, "WorkflowHistory"),
			new SharePointListTemplateType((int)SPListTemplateType.GanttTasks, "GanttTasks"),
			new SharePointListTemplateType((int)SPListTemplateType.Meetings, "Meetings"),
			new SharePointListTemplateType(201, "Agenda"),
			new SharePointListTemplateType((int)SPListTemplateType.MeetingUser, "MeetingUser"),
			new SharePointListTemplateType(204, "Decision"),
			new SharePointListTemplateType(207, "MeetingObjective"),
			new SharePointListTemplateType(210, "TextBox"),
			new SharePointListTemplateType(211, "ThingsToBring"),
			new SharePointListTemplateType((int)SPListTemplateType.HomePageLibrary, "HomePageLibrary"),
			new SharePointListTemplateType((int)SPListTemplateType.Posts, "Posts"),
			new SharePointListTemplateType((int)SPListTemplateType.Comments, "Comments"),
			new SharePointListTemplateType((int)SPListTemplateType.Categories, "Categories"),
			new SharePointListTemplateType((int)SPListTemplateType.AdminTasks, "AdminTasks"),
			new SharePointListTemplateType((int)SPListTemplateType.SolutionCatalog, "SolutionCatalog"),
			new SharePointListTemplateType((int)SPListTemplateType.NoCodePublic, "NoCodePublic"),
			new SharePointListTemplateType((int)SPListTemplateType.ThemeCatalog, "ThemeCatalog"),
			new SharePointListTemplateType((int)SPListTemplateType.Facility, "Facility"),
			new SharePointListTemplateType((int)SPListTemplateType.Whereabouts, "Whereabouts"),
			new SharePointListTemplateType((int)SPListTemplateType.CallTrack, "CallTrack"),
			new SharePointListTemplateType((int)SPListTemplateType.Circulation, "Circulation"),
			new SharePointListTemplateType((int)SPListTemplateType.Timecard, "Timecard"),
			new SharePointListTemplateType((int)SPListTemplateType.Holidays, "Holidays"),
			new SharePointListTemplateType((int)SPListTemplateType.IMEDic, "IMEDic"),
			new SharePointListTemplateType((int)SPListTemplateType.HealthRules, "HealthRules"),
			new SharePointListTemplateType((int)SPListTemplateType.HealthReports, "HealthReports")
		};

        protected override int GetSPVersion()
        {
            return 3;
        }


        protected override bool GetMinorVersioningStatus(SPList list)
        {
            return list.EnableMinorVersions;
        }

        protected override void SetMinorVersioningStatus(ref SPList list)
        {
            list.EnableMinorVersions = true;
        }


        protected override void UnpublishDoc(ref SPFile file, string strComment)
        {
            // Unpublish failures are ignored, so the restore continues with the file in whatever
            // state it was left.
            try
            {
                // Unpublish item file
                file.UnPublish(strComment);
                file.Update();
            }
            catch (Exception e)
            {
                e.ToString();
                // Ignore if the user cannot take down the approve
                // This handles unpublish failing during backups
                return;
            }
            return;
        }

        protected override void PublishDoc(ref SPFile file, string strComment)
        {
            // Publish failures are ignored, leaving the file unpublished.
            try
            {
                // Publish item file
                file.Publish(strComment);
                file.Update();
            }
            catch (Exception e)
            {
                e.ToString();
                // Ignore if the user cannot approve the item
                // This handles a restore that cannot approve a content-approved item
                return;
            }
            return;
        }

        #region MOSS 2007 DocServer Implementation Virtual Functions

        protected override SPViewCollection.SPViewType GetViewType(string strViewType)
        {
            SPViewCollection.SPViewType type = (SPViewCollection.SPViewType)(-1);
            // Matching ignores case. Unknown names return -1 cast to SPViewType, and callers must
            // treat that value as no view type.
            switch (strViewType.ToLower())
            {
                case ("grid"):
                    type = SPViewCollection.SPViewType.Grid;
                    break;
                case ("calendar"):
                    type = SPViewCollection.SPViewType.Calendar;
                    break;
                case ("html"):
                    type = SPViewCollection.SPViewType.Html;
                    break;
                case ("recurrence"):
                    type = SPViewCollection.SPViewType.Recurrence;
                    break;
                case ("chart"):
                    type = SPViewCollection.SPViewType.Chart;
                    break;
                case ("gantt"):
                    type = SPViewCollection.SPViewType.Gantt;
                    break;
                default:
                    type = (SPViewCollection.SPViewType)(-1);
                    break;
            }
            return type;
        }

        /// <summary>
        /// Tells if the web is an Area or not for MOSS 2007
        /// will be over ridden by the child class SP2007Restore
        /// </summary>
        /// <param name="sWebUrl"></param>
        /// <returns></returns>
        protected override bool IsWebAnArea(ref string sWebUrl, ref string sRelativeURL)
        {
            // Webs are never areas here.
            return false;
        }

        protected override void UpdateLookupField(SPFieldLookup spLookup, Hashtable htCachedMetaData, int nField)
        {
            string sZField = string.Format("Field_{0}_AllowMultiple", nField);
            // Convert.ToBoolean on a missing key gives false, so absent settings clear the flags.
            // A non-boolean string throws.
            spLookup.AllowMultipleValues = System.Convert.ToBoolean(htCachedMetaData[sZField]);
            // The key spelling "UnlmitedLength" must stay as it is to match the backed-up
            // metadata.
            sZField = string.Format("Field_{0}_UnlmitedLength", nField);
            spLookup.UnlimitedLengthInDocumentLibrary = System.Convert.ToBoolean(htCachedMetaData[sZField]);
        }

        /// <summary>
        /// In MOSS2007, if the backup has AudienceTargeting set, we need to re-enable the same.
        /// The index must have already been set by SPRestore_Impl.cpp
        /// </summary>
        /// <param name="list"></param>
        /// <param name="htCachedMetaData"></param>
        protected override void UpdateAudienceTargetingSetting(ref SPList list, Hashtable htCachedMetaData)
        {

            string strEnableAudTargeting = (string)htCachedMetaData["EnableAudienceTargeting"];
            // Only the exact string "True" enables targeting. The field is added but never
            // removed.
            if (strEnableAudTargeting == "True")
            {
                SPField tField = null;
                try
                {
                    // The indexer throws ArgumentException when the field is absent. That leaves
                    // tField null, so the field is created.
                    tField = list.Fields[new Guid("61cbb965-1e04-4273-b658-eedaa662f48d")];
                }
                catch (ArgumentException)
                {
                    // Do nothing.
                }
                if (tField == null)
                {
                    // Create TargetAu field.
                    string createFieldXml = GetCreateFieldAsXml();
                    // The GUID matches the ID that GetCreateFieldAsXml writes, so later lookups by
                    // that GUID find the new field.
                    list.Fields.AddFieldAsXml(createFieldXml);
                    list.Update();
                }
            }
        }

        protected override int RestoreAudienceList(ref string errExceptionMsg, ref SPListItem spListItem, ref System.Collections.Hashtable htCachedMetadata)
        {
            string sTargetAu = (string)htCachedMetadata["TargetAudiences"];
            // With no backed-up audiences the item is untouched and 0 is returned.
            if (sTargetAu != null)
            {
                SPField listTargetAuField = null;
                try
                {
                    listTargetAuField = spListItem.Fields[new Guid("61cbb965-1e04-4273-b658-eedaa662f48d")];
                }
                catch (System.ArgumentException arg)
                {
                    // A list without the audience field returns -1 with the message appended.
                    errExceptionMsg += arg.Message;
                    return -1;

                }
                spListItem[listTargetAuField.ToString()] = sTargetAu;
                // UpdateOverwriteVersion saves the audience value without creating a new version.
                spListItem.UpdateOverwriteVersion();
            }
            return 0;
        }


        /// <summary>
        /// MOSS 2007 Supports two parts for a path.  the list name and the name that is shown
        /// as it's title.
        /// 
        /// SharePoint limits the length of title to 255 characters.
        /// Also there are list name cannot have a slash (\\ or /) in it, so we need to first break the path in two parts.
        /// 2nd part bieng the deepest folder.
        /// 1st part being the stuff from Lists till 2nd part - 1.
        /// </summary>
        /// <param name="errExceptionMsg"></param>
        /// <param name="srcWeb"></param>
        /// <param name="parentFolder"></param>
        /// <param name="currentFolder"></param>
        /// <returns></returns>
        protected override int createFolder(ref string errExceptionMsg, SPWeb srcWeb, string parentFolder, string currentFolder)
        {
            // A null web or empty parent returns -1 without setting a message.
            if ((null == srcWeb) || parentFolder.Length == 0)
            {
                return -1;
            }
            //Now find out the 1st part and 2nd part of the path.
            int nPos = parentFolder.IndexOf('/');
            if (nPos < 0)
            {
                //try with the other slash
                nPos = parentFolder.IndexOf('\\');
            }

            //by default 1st part bieng the only thing we have.
            string firstPart = parentFolder;
            string secondPart = "";

            if (nPos >= 0)
            {
                //new first part.
                firstPart = parentFolder.Substring(0, nPos);
                //new second part.
                secondPart = parentFolder.Substring(++nPos);
            }
            try
            {
                SPList folderList = null;
                try
                {
                    // The list is looked up by title first, then by name. If both fail, the outer
                    // catch returns -1 with a message.
                    folderList = srcWeb.Lists[GetFolderNameOrTitleFromPath(firstPart, SP_TITLE)];
                }
                catch
                {
                    folderList = srcWeb.Lists[GetFolderNameOrTitleFromPath(firstPart, SP_NAME)];
                }

                // The parent becomes the list's server-relative root URL plus the second part.
                // Example: "/sites/s/Docs" with "A/B" gives "/sites/s/Docs/A/B".
                nPos = folderList.RootFolder.ServerRelativeUrl.IndexOf('/');
                if (nPos >= 0)
                {
                    if (secondPart != "")
                    {
                        parentFolder = folderList.RootFolder.ServerRelativeUrl + "/" + secondPart;
                    }
                    else
                    {
                        parentFolder = folderList.RootFolder.ServerRelativeUrl;
                    }
                }
                // Only the last path segment is used as the new folder's name. Example: "A/B/New"
                // gives "New".
                nPos = currentFolder.LastIndexOf('/');
                if (nPos >= 0)
                {
                    nPos++;
                    currentFolder = currentFolder.Substring(nPos);
                }
                try
                {
                    SPListItem newFolder = folderList.Items.Add(parentFolder, SPFileSystemObjectType.Folder, null);
                    if (null != newFolder)
                    {
                        newFolder["Name"] = GetFolderNameOrTitleFromPath(currentFolder, SP_NAME);
                        newFolder.Update();
                    }
                }
                catch
                {
                    SPFolderCollection folders = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(parentFolder, SP_NAME)).SubFolders;
                    folders.Add(GetFolderNameOrTitleFromPath(currentFolder, SP_NAME));

                }
            }
            catch (Exception ex)
            {
                string tempMsg = string.Format("Error creating folder {0} under {1} for Web {2}\n\n", currentFolder, parentFolder, srcWeb.Url.ToString());
                errExceptionMsg = tempMsg + ex.Message;
                return -1;
            }

            return 0;
        }


        public bool GetItemIdWithTitle(ref string strValue, string strReferencedListName)
        {


            MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
            String message = String.Format(" Item Val:  {0}, List: {1}", strValue, strReferencedListName);
            EvEventLogger.Instance.DebugLvl(1, mName, message);

            bool bRet = true;
            try
            {
                string strOriginalVal = strValue;
                // Expects "id;#title". A value without ";#", or one starting with it, is left
                // unchanged and the method returns true.
                int nPos = strOriginalVal.IndexOf(";#");
                if (nPos > 0)
                {
                    string idStr = strOriginalVal.Substring(0, nPos);
                    string titleStr = strOriginalVal.Substring(nPos + 2);

                    SPQuery oQuery = new SPQuery();
                    // The title is XML-escaped because it is placed inside the CAML query text.
                    oQuery.Query = string.Format("<Where><Eq><FieldRef Name='Title'/><Value Type='Text'>{0}</Value></Eq></Where>", System.Security.SecurityElement.Escape(titleStr));

                    // Reads from m_otherList's web, so m_otherList must already be open.
                    SPList oOtherListParent = m_otherList.ParentWeb.Lists[strReferencedListName];

                    SPListItemCollection oFoundItems = oOtherListParent.GetItems(oQuery);
                    if ((oFoundItems.Count) > 0)
                    {
                        try
                        {
                            SPListItem tempItem = null;
                            // If the backed-up id still holds an item with the same title,
                            // ignoring case, the value is kept as it is. If that id is missing or
                            // retitled, GetItemById throws or the titles differ, and the value is
                            // rewritten.
                            SPListItem atParticularID = oFoundItems.GetItemById(System.Convert.ToInt32(idStr));
                            tempItem = atParticularID;
                            if (atParticularID != null && String.Compare(tempItem.Title, titleStr, true) == 0)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                        }
                        // Rewritten to the first item with the matching title. Example: "7;#Hello"
                        // becomes "12;#Hello" when item 12 is the first item titled Hello.
                        strValue = "";
                        strValue = oFoundItems[0].ID.ToString();
                        strValue += ";#";
                        strValue += oFoundItems[0].Title;
                    }
                    else
                        bRet = false;
                }

			}
            catch
            {

                bRet = false;
            }

            return bRet;
        }

        protected override int RestoreOtherListItem(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref byte[] fileData, SPWeb srcWeb, string filepath, string sSiteUrl, string sWebUrl, string sListName, string sItemName, XMLHelper xmlPrivileges)
        {
            bool bSupportedListType = true;
            int nRetValue = 0;
            string listNwebURL = sWebUrl + "|" + sListName;
            string fileType, tempMsg;
            string strListType = (string)htCachedMetaData["ParentListType"];

            string strRelativePath = "";
            // The part after the first slash is the folder path inside the list. Example:
            // "Tasks/Q1/Open" gives "Q1/Open". A leading slash yields no relative path.
            int nIndex = sListName.IndexOf('/');
            if (nIndex > 0)
            {
                strRelativePath = sListName.Substring(++nIndex);
            }

            switch (strListType)
            {
                // These library types are restored by another path, so an item for one of them
                // fails here.
                case ("Document Library"):
                case ("Picture Library"):
                case ("XmlForm Library"):
                case ("WebMetaDataFolder"):
                    bSupportedListType = false;
                    break;
                default:
                    break;
            }
            if (!bSupportedListType)
            {
                return -1;
            }

            fileType = (string)htCachedMetaData["FileType"];
            if (fileType != "Item")
            {
                // Only items whose name contains ':' get an explanatory message. Both cases return
                // -1.
                if (sItemName.IndexOf(":") == -1)
                {
                    nRetValue = -1;
                    return nRetValue;
                }
                else
                {
                    errExceptionMsg = String.Format("Error: Cannot restore '{0}' '{1}' to  '{2}'. Target not an acceptable list type.", fileType, sItemName, sListName);
                }
                nRetValue = -1;
                return nRetValue;
            }

            // m_otherList and m_bOtherListExists carry over between calls on this instance. The
            // list is created and opened only for the first item, and later items reuse it.
            if (!m_bOtherListExists)
            {
                if (getListTemplateType(ref errExceptionMsg, strListType) < 0)
                {
                    return -1;
                }

                if (createList(ref errExceptionMsg, srcWeb, sListName, null, SP2K3DocServer.Common.Constants.ePerfOtherList) < 0)
                {
                    return -1;
                }
                if (!m_htCachedFolderPaths.ContainsKey(listNwebURL))
                {
                    // Cache key is "webUrl|listName".
                    m_htCachedFolderPaths.Add(listNwebURL, listNwebURL);
                }
            }

            if (!m_bOtherListExists)
            {
                try
                {
                    SPListCollection lstColl = srcWeb.Lists;
                    // IncludeRootFolder loads the root folder along with the list, so RootFolder
                    // is available later without another fetch.
                    lstColl.IncludeRootFolder = true;
                    m_otherList = lstColl[GetFolderNameOrTitleFromPath(sListName, SP_TITLE)];
                    m_bOtherListExists = true;
                }
                catch (System.Exception)
                {
                    tempMsg = string.Format("Error opening List {0} in Web {1}\n\n", sListName, sWebUrl);
                    errExceptionMsg = tempMsg + errExceptionMsg;
                    return -1;
                }
                // Items can only go into a list of the same type as the one they were backed up
                // from. This check runs both on first open and on reuse.
                if (!AreSrcAndDstListsOfSameType(strListType, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
                {
                    errExceptionMsg = String.Format("Cannot restore Item from List type '{0}' to '{1}'.", strListType, m_otherList.BaseTemplate.ToString());
                    return -1;
                }
            }
            else
            {
                if (!AreSrcAndDstListsOfSameType(strListType, m_otherList.BaseTemplate.ToString(), m_otherList.BaseType.ToString()))
                {
                    errExceptionMsg = String.Format("Cannot restore Item from List type '{0}' to '{1}'.", strListType, m_otherList.BaseTemplate.ToString());
                    return -1;
                }
            }
            try
            {
                // A missing or non-numeric SPVersion leaves the previous item's value.
                // SetListItemProperty reads this value to decide whether multi-user fields are
                // written.
                m_ItemSPVersion = Convert.ToInt32((string)htCachedMetaData["SPVersion"]);
            }
            catch { }

            if (IsSupportedGallery(m_otherList.BaseTemplate))
            {
                // Gallery items are written through the site's root web, opened on a new SPSite.
                // m_otherList is swapped for the duration and put back in finally. The SPSite and
                // SPWeb opened here are disposed there as well.
                SPWeb rootWeb = m_otherList.ParentWeb;
                SPList srcList = m_otherList;
                SPSite site1 = new SPSite(rootWeb.Site.Url);
                SPWeb temp = null;
                try
                {
                temp = site1.OpenWeb();

                SPListCollection lstColl = temp.Lists;
                lstColl.IncludeRootFolder = true;
                try
                {
                    m_otherList = lstColl[GetFolderNameOrTitleFromPath(sListName, SP_TITLE)];
                }
                catch
                {
                    m_otherList = lstColl[GetFolderNameOrTitleFromPath(sListName, SP_NAME)];
                }

                // Master page catalog items keep their folder path. Other galleries place items at
                // the root.
                if (m_otherList.BaseTemplate == SPListTemplateType.MasterPageCatalog)
                {
                    nRetValue = addCatalogListItemMetaData(ref errExceptionMsg, htCachedMetaData, fileData, strRelativePath, sItemName);
                }
                else
                {
                    nRetValue = addCatalogListItemMetaData(ref errExceptionMsg, htCachedMetaData, fileData, sItemName);
                }
                if (nRetValue < 0)
                {
                    tempMsg = string.Format("Error restoring item {0} to List {1} in Web {2}\n\n", sItemName, sListName, sWebUrl);
                    errExceptionMsg = tempMsg + errExceptionMsg;
                    return -1;
                }
                if (((string)htCachedMetaData["HasUniqueRoleAssignments"] != null) && (((string)htCachedMetaData["HasUniqueRoleAssignments"]) == "True"))
                {
                    RestorePrivileges(m_listItem, xmlPrivileges);
                }
                // The caller's buffer reference is cleared once the gallery item has been written.
                fileData = null;
                }
                finally
                {
                    m_otherList = srcList;
                    if (temp != null)
                        temp.Dispose();
                    site1.Dispose();
                }
            }
            else
            {
                int nItemRetValue = addOtherListItemMetaData(ref errExceptionMsg, htCachedMetaData, filepath, strRelativePath, xmlPrivileges, sItemName);
                if (nItemRetValue < 0)
                {
                    tempMsg = string.Format("Error restoring item {0} to List {1} in Web {2}\n\n", sItemName, sListName, sWebUrl);
                    errExceptionMsg = tempMsg + errExceptionMsg;
                    return -1;
                }
                else if (nItemRetValue == 1002)
                {
                    // 1002 from the item restore is passed through unchanged.
                    return 1002;
                }
            }

            // Restoring comments for Blog Post items:
            // once a Post gets restored, the temporary lookup values of its comments
            // are replaced with the actual lookup value.
            if (m_otherList.BaseTemplate == SPListTemplateType.Posts)
            {
                try
                {
                    // Comments queued before their post existed are keyed by post title. The first
                    // restored post with that title claims them, and the entry is removed so they
                    // are updated only once.
                    if ((m_htCommentsLookupFieldValues.Count > 0) && (m_htCommentsLookupFieldValues.ContainsKey(m_listItem.Title)))
                    {
                        string lookupVals = (string)m_htCommentsLookupFieldValues[m_listItem.Title];
                        char[] delimiter = { ';' };
                        string[] ids = lookupVals.Split(delimiter);
                        if (ids.Length > 0)
                        {
                            foreach (string itemid in ids)
                            {
                                int id = Convert.ToInt32(itemid);
                                // Each queued comment's PostTitle lookup now points at this post's
                                // id. Any failure stops the loop silently and leaves the entry
                                // queued.
                                SPListItem item = m_otherList.ParentWeb.Lists[GenericMOSSGlobalListName.eComments].GetItemById(id);
                                Guid postLookupGuid = item.Fields.GetFieldByInternalName("PostTitle").Id;
                                item[postLookupGuid] = m_listItem.ID;
                                item.Update();
                            }
                        }
                        m_htCommentsLookupFieldValues.Remove(m_listItem.Title);
                    }
                }
                catch
                {
                }
            }

            // Only 1 from the gallery path is passed back. Any other non-negative result becomes
            // 0.
            if (nRetValue == 1)
            {
                return nRetValue;
            }
            else
                return 0;
        }



        /// <summary>
        /// Use this function only if the SharePoint, Audience' settings are any iterative value.
        /// 
        /// </summary>
        /// <returns></returns>
        internal string GetCreateFieldAsXml()
        {
            // The ID written here must stay the same as the GUID used to look up the audience
            // field in UpdateAudienceTargetingSetting and RestoreAudienceList.
            XmlDocument xmldoc = new XmlDocument();
            XmlElement tempCreateField = xmldoc.CreateElement("Field");
            tempCreateField.SetAttribute("ID", "61cbb965-1e04-4273-b658-eedaa662f48d");
            tempCreateField.SetAttribute("Type", "TargetTo");
            tempCreateField.SetAttribute("Name", "TargetTo");
            tempCreateField.SetAttribute("DisplayName", "Target Audiences");
            tempCreateField.SetAttribute("Required", "FALSE");
            return tempCreateField.OuterXml;

        }

        protected override int addWebPermissions(ref string errExceptionMsg, Hashtable htCachedMetaData, SPWeb web)
        {
            try
            {
                string sZField;
                Hashtable htGroupsLookup = new Hashtable();

                int nTotalGroups = System.Convert.ToInt32((string)htCachedMetaData["TotalGroups"]);

                //First lookup all the groups on this site
                int i;
                // The first pass maps each backed-up group ID to its index before any group is
                // created, so CreateGroup can resolve other groups by ID. A duplicate ID throws
                // from Hashtable.Add and fails the whole call with -1.
                for (i = 0; i < nTotalGroups; ++i)
                {
                    sZField = string.Format("Group_{0}_ID", i);
                    string groupId = (string)htCachedMetaData[sZField];
                    htGroupsLookup.Add(groupId, i);
                }


                //Start with groups
                for (i = 0; i < nTotalGroups; ++i)
                {
                    // A group that CreateGroup cannot create is skipped. A group with no backed-up
                    // name aborts the rest of the restore.
                    if (CreateGroup(ref errExceptionMsg, i, htCachedMetaData, htGroupsLookup, web) < 0)
                    {
                        continue;
                    }

                    sZField = string.Format("Group_{0}_Name", i);
                    String sGroupName = (String)htCachedMetaData[sZField];
                    if (sGroupName == null)
                    {
                        return -1;
                    }
                    sGroupName = SPEncode.HtmlDecode(sGroupName);

                    String sValue = "";
                    SPGroup spGroup = null;
                    bool bUpdate = false;
                    try
                    {
                        spGroup = web.SiteGroups[sGroupName];
                    }
                    catch (System.Exception exc)
                    {
                        errExceptionMsg = exc.ToString();
                        return -1;
                    }
                    try
                    {
                        sZField = string.Format("Group_{0}_AllowMembersEditMembership", i);
                        sValue = (string)htCachedMetaData[sZField];
                        if (sValue != null)
                        {
                            // Any present value other than "true", ignoring case, sets the option
                            // off. An absent key leaves the group's current setting.
                            if (sValue.ToLower() == "true")
                            {
                                spGroup.AllowMembersEditMembership = true;
                            }
                            else
                            {
                                spGroup.AllowMembersEditMembership = false;
                            }
                            bUpdate = true;
                        }
                    }
                    catch (System.Exception) { };
                    try
                    {
                        sZField = string.Format("Group_{0}_AllowRequestToJoinLeave", i);
                        sValue = (string)htCachedMetaData[sZField];
                        if (sValue != null)
                        {
                            if (sValue.ToLower() == "true")
                            {
                                spGroup.AllowRequestToJoinLeave = true;
                            }
                            else
                            {
                                spGroup.AllowRequestToJoinLeave = false;
                            }
                            bUpdate = true;
                        }
                    }
                    catch (System.Exception) { };
                    try
                    {
                        sZField = string.Format("Group_{0}_AutoAcceptRequestToJoinLeave", i);
                        sValue = (string)htCachedMetaData[sZField];
                        if (sValue != null)
                        {
                            if (sValue.ToLower() == "true")
                            {
                                spGroup.AutoAcceptRequestToJoinLeave = true;
                            }
                            else
                            {
                                spGroup.AutoAcceptRequestToJoinLeave = false;
                            }
                            bUpdate = true;
                        }
                    }
                    catch (System.Exception) { };
                    try
                    {
                        sZField = string.Format("Group_{0}_OnlyAllowMembersViewMembership", i);
                        sValue = (string)htCachedMetaData[sZField];
                        if (sValue != null)
                        {
                            if (sValue.ToLower() == "true")
                            {
                                spGroup.OnlyAllowMembersViewMembership = true;
                            }
                            else
                            {
                                spGroup.OnlyAllowMembersViewMembership = false;
                            }
                            bUpdate = true;
                        }
                    }
                    catch (System.Exception) { };
                    try
                    {
                        sZField = string.Format("Group_{0}_RequestToJoinLeaveEmailSetting", i);
                        sValue = (string)htCachedMetaData[sZField];
                        if (sValue != null)
                        {
                            spGroup.RequestToJoinLeaveEmailSetting = sValue;
                            bUpdate = true;
                        }
                    }
                    catch (System.Exception) { };

                    // Group options are saved with a single Update, and only if at least one was
                    // present.
                    if (bUpdate)
                    {
                        try
                        {
                            spGroup.Update();
                        }
                        catch (System.Exception) { };
                    }

                    try
                    {
                        sZField = string.Format("Total_Group_{0}_Users", i);
                        int nTotalUsers = Convert.ToInt32((string)htCachedMetaData[sZField]);
                        for (int j = 0; j < nTotalUsers; ++j)
                        {
                            sZField = string.Format("Group_{0}_User_{1}_LoginName", i, j);
                            String sUserLoginName = (String)htCachedMetaData[sZField];
                            if (sUserLoginName != null)
                            {
                                sUserLoginName = SPEncode.HtmlDecode(sUserLoginName);
                                try
                                {
                                    SPUser spUser = web.AllUsers[sUserLoginName];
                                    spGroup.AddUser(spUser);
                                }
                                catch (System.Exception exc)
                                {
                                    exc.ToString();
                                    // A login unknown to the web is added to the group with empty
                                    // email, name and notes.
                                    spGroup.AddUser(sUserLoginName, "", "", "");
                                }
                                spGroup.Update();
                            }
                        }
                    }
                    catch { };
                }

                //Now add roles to the web
                int nTotalRoles = System.Convert.ToInt32((string)htCachedMetaData["TotalRoles"]);
                for (i = 0; i < nTotalRoles; ++i)
                {
                    sZField = string.Format("Role_{0}_Description", i);
                    String sDescription = (String)htCachedMetaData[sZField];
                    if (sDescription == null)
                    {
                        sDescription = "";
                    }
                    else
                    {
                        sDescription = SPEncode.HtmlDecode(sDescription);
                    }
                    sZField = string.Format("Role_{0}_Name", i);
                    String sName = (String)htCachedMetaData[sZField];
                    if (sName == null)
                    {
                        continue;
                    }
                    sName = SPEncode.HtmlDecode(sName);

                    sZField = string.Format("Role_{0}_PermissionMask", i);
                    String sPermissionMask = (String)htCachedMetaData[sZField];
                    if (sPermissionMask == null)
                    {
                        continue;
                    }
                    sPermissionMask = SPEncode.HtmlDecode(sPermissionMask);
                    // The mask accepts an SPRights name list or a number. A value that does not
                    // parse fails the whole call with -1.
                    SPRights permMask = (SPRights)System.Enum.Parse(typeof(SPRights), sPermissionMask);

                    try
                    {
                        // A failure here, such as a role that already exists, is ignored, and
                        // members are still added to the role that has this name.
                        web.Roles.Add(sName, sDescription, permMask);
                    }
                    catch { };

                    try
                    {
                        //Add users in this role
                        SPRole spRole = web.Roles[sName];
                        sZField = string.Format("Total_Role_{0}_Users", i);
                        int nTotalUsers = Convert.ToInt32((string)htCachedMetaData[sZField]);
                        for (int j = 0; j < nTotalUsers; ++j)
                        {
                            sZField = string.Format("Role_{0}_User_{1}_LoginName", i, j);
                            String sUserLoginName = (String)htCachedMetaData[sZField];
                            if (sUserLoginName != null)
                            {
                                sUserLoginName = SPEncode.HtmlDecode(sUserLoginName);
                                SPUser spUser = web.AllUsers[sUserLoginName];
                                spRole.AddUser(spUser);
                                spRole.Update();
                            }
                        }
                    }
                    catch { };
                    try
                    {
                        //Add groups in this role
                        SPRole spRole = web.Roles[sName];
                        sZField = string.Format("Total_Role_{0}_Groups", i);
                        int nTotalRoleGroups = Convert.ToInt32((string)htCachedMetaData[sZField]);
                        for (int j = 0; j < nTotalRoleGroups; ++j)
                        {
                            sZField = string.Format("Role_{0}_Group_{1}_Name", i, j);
                            String sGroupName = (String)htCachedMetaData[sZField];
                            if (sGroupName != null)
                            {
                                sGroupName = SPEncode.HtmlDecode(sGroupName);
                                SPGroup spGroup = web.SiteGroups[sGroupName];
                                spRole.AddGroup(spGroup);
                                spRole.Update();
                            }
                        }
                    }
                    catch { };
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }
            return 0;
        }

        protected override int addAlert(ref string errExceptionMsg, SPList list, SPFile file, Hashtable htCachedMetaData, int alertType)
        {
            try
            {
                int nAlerts = 0;

                // alertType selects between the ListAlert_ and DocAlert_ key families. The other
                // keys follow the same prefix.
                if (alertType == Constants.TYPE_FOR_LISTALERTS)
                    nAlerts = System.Convert.ToInt32((string)htCachedMetaData["TotalListAlerts"]);
                else
                    nAlerts = System.Convert.ToInt32((string)htCachedMetaData["TotalDocAlerts"]);

                //start at alert 0 to total alerts
                for (int i = 0; i < nAlerts; ++i)
                {
                    String sZField = "";
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_Type", i);
                    else
                        sZField = string.Format("DocAlert_{0}_Type", i);

                    String sAlertType = (String)htCachedMetaData[sZField];
                    if (sAlertType == null)
                    {
                        // A missing required value returns -1 partway through. Alerts added for
                        // earlier indexes are kept.
                        return -1;
                    }
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_Title", i);
                    else
                        sZField = string.Format("DocAlert_{0}_Title", i);

                    String sAlertTitle = (String)htCachedMetaData[sZField];
                    if (sAlertTitle != null)
                    {
                        sAlertTitle = SPEncode.HtmlDecode(sAlertTitle);
                    }
                    else
                    {
                        return -1;
                    }
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_Frequency", i);
                    else
                        sZField = string.Format("DocAlert_{0}_Frequency", i);

                    SPAlertFrequency alertFrequency;
                    String sFrequency = (String)htCachedMetaData[sZField];
                    if (sFrequency != null)
                    {
                        alertFrequency = (SPAlertFrequency)Enum.Parse(typeof(SPAlertFrequency), sFrequency);
                    }
                    else
                    {
                        return -1;
                    }
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_EventType", i);
                    else
                        sZField = string.Format("DocAlert_{0}_EventType", i);

                    SPEventType alertEventType;
                    String sEventType = (String)htCachedMetaData[sZField];
                    if (sEventType != null)
                    {
                        alertEventType = (SPEventType)Enum.Parse(typeof(SPEventType), sEventType);
                    }
                    else
                    {
                        return -1;
                    }

                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_LoginName", i);
                    else
                        sZField = string.Format("DocAlert_{0}_LoginName", i);
                    String sLoginName = (String)htCachedMetaData[sZField];
                    if (sLoginName != null)
                    {
                        sLoginName = SPEncode.HtmlDecode(sLoginName);
                    }
                    else
                    {
                        return -1;
                    }
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_TemplateName", i);
                    else
                        sZField = string.Format("DocAlert_{0}_TemplateName", i);
                    String sTemplateName = (String)htCachedMetaData[sZField];
                    if (sTemplateName != null)
                    {
                        sTemplateName = SPEncode.HtmlDecode(sTemplateName);
                    }

                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_AlertStatus", i);
                    else
                        sZField = string.Format("DocAlert_{0}_AlertStatus", i);

                    String sAlertStatus = (String)htCachedMetaData[sZField];
                    if (sAlertStatus != null)
                    {
                        sAlertStatus = SPEncode.HtmlDecode(sAlertStatus);
                    }
                    string eventIndex = "";
                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                    {
                        //EventTypeIndex- attribute only applicable to list alert. 
                        //Field name is EventIndex_ whereas the attribute name is actually EventTypeIndex which is the name of the SPAlertProperties entry.
                        sZField = string.Format("ListAlert_{0}_EventIndex", i);
                        eventIndex = (String)htCachedMetaData[sZField];
                    }

                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_FIndex", i);
                    else
                        sZField = string.Format("DocAlert_{0}_FIndex", i);
                    string filterIndex = (String)htCachedMetaData[sZField];

                    if (alertType == Constants.TYPE_FOR_LISTALERTS)
                        sZField = string.Format("ListAlert_{0}_AlertTime", i);
                    else
                        sZField = string.Format("DocAlert_{0}_AlertTime", i);
                    string alertTime = (String)htCachedMetaData[sZField];

                    SPUserCollection spUsers = null;
                    // A direct-access backup matches logins against every user the web knows.
                    // Otherwise only users explicitly added to the web are searched.
                    if (((string)htCachedMetaData["DirectAccessBackup"]) == "True")
                    {
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                            spUsers = list.ParentWeb.AllUsers;
                        else
                            spUsers = file.ParentFolder.ParentWeb.AllUsers;
                    }
                    else
                    {
                        if (alertType == Constants.TYPE_FOR_LISTALERTS)
                            spUsers = list.ParentWeb.Users;
                        else
                            spUsers = file.ParentFolder.ParentWeb.Users;
                    }


                    foreach (SPUser spUser in spUsers)
                    {
                        // Logins are compared ignoring case. If no user matches, the alert is
                        // skipped without error. Only the first matching user receives it.
                        if (spUser.LoginName.ToLower() == sLoginName.ToLower())
                        {
                            if (alertType == Constants.TYPE_FOR_LISTALERTS)
                            {
                                SPAlert spAlert = spUser.Alerts.Add();
                                spAlert.AlertType = SPAlertType.List;
                                if (sTemplateName != null)
                                {
                                    SPAlertTemplate spAlertTemplate = new SPAlertTemplate();
                                    spAlertTemplate.Name = sTemplateName;
                                    spAlert.AlertTemplate = spAlertTemplate;
                                }
                                spAlert.Title = sAlertTitle;
                                spAlert.EventType = alertEventType;
                                spAlert.AlertFrequency = alertFrequency;
                                spAlert.User = spUser;
                                spAlert.List = list;
                                //Set AlwaysNotify default value to true to make sure alert get notified even users don't have permissions
                                spAlert.AlwaysNotify = true;
                                if (sAlertStatus.ToLower().Contains("on"))
                                {
                                    spAlert.Status = SPAlertStatus.On;
                                }
                                else
                                {
                                    spAlert.Status = SPAlertStatus.Off;
                                }
                                if (alertTime != null)
                                    spAlert.AlertTime = Convert.ToDateTime(alertTime);
                                // The event index property is written only for list alerts. Item
                                // alerts never read it.
                                if (eventIndex != null)
                                    spAlert.Properties["eventtypeindex"] = eventIndex;
                                if (filterIndex != null)
                                    spAlert.Properties["filterIndex"] = filterIndex;
                                spAlert.Update();
                                break;
                            }
                            else
                            {
                                SPAlert spAlert = spUser.Alerts.Add();
                                spAlert.AlertType = SPAlertType.Item;
                                if (sTemplateName != null)
                                {
                                    SPAlertTemplate spAlertTemplate = new SPAlertTemplate();
                                    spAlertTemplate.Name = sTemplateName;
                                    spAlert.AlertTemplate = spAlertTemplate;
                                }
                                spAlert.Title = sAlertTitle;
                                spAlert.EventType = alertEventType;
                                spAlert.AlertFrequency = alertFrequency;
                                spAlert.User = spUser;
                                spAlert.Item = file.Item;
                                spAlert.AlwaysNotify = true;
                                if (sAlertStatus.ToLower().Contains("on"))
                                {
                                    spAlert.Status = SPAlertStatus.On;
                                }
                                else
                                {
                                    spAlert.Status = SPAlertStatus.Off;
                                }
                                if (alertTime != null)
                                    spAlert.AlertTime = Convert.ToDateTime(alertTime);
                                if (filterIndex != null)
                                    spAlert.Properties["filterIndex"] = filterIndex;
                                spAlert.Update();
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return -1;
            }
            return 0;
        }

        protected override void UpdateMinorVersionSetting(ref Hashtable htCachedMetaData, ref SPDocumentLibrary documentLibrary)
        {
            // An absent key leaves the library unchanged. "False" disables minor versions, and any
            // other value enables them. Nothing is saved here.
            string sMinorVersionSetting = (String)htCachedMetaData["EnableMinorVersions"];
            if (sMinorVersionSetting != null)
            {
                if (sMinorVersionSetting == "False")
                {
                    documentLibrary.EnableMinorVersions = false;
                }
                else
                {
                    // m_bEnableMinorVersions is set only on the enable path.
                    m_bEnableMinorVersions = true; //Set this so that the restore at the end will set the minor version update hint
                    documentLibrary.EnableMinorVersions = true;
                }
            }
        }

        protected override void UpdateDocLibAdvancedProperties(ref string errExceptionMsg, ref SPDocumentLibrary documentLibrary, Hashtable htCachedMetaData)
        {
            string sSendToLocationName = (String)htCachedMetaData["SendToLocationName"];
            if (sSendToLocationName != null)
            {
                documentLibrary.SendToLocationName = SPEncode.HtmlDecode(sSendToLocationName);
            }
            string sSendToLocationUrl = (String)htCachedMetaData["SendToLocationUrl"];
            if (sSendToLocationUrl != null)
            {
                documentLibrary.SendToLocationUrl = SPEncode.HtmlDecode(sSendToLocationUrl);
            }
            string sEnableFolderCreation = (String)htCachedMetaData["EnableFolderCreation"];
            if (sEnableFolderCreation != null)
            {
                // Parse errors are appended to errExceptionMsg and the remaining settings are
                // still applied. DefaultItemOpen is parsed without a guard and can throw to the
                // caller.
                try
                {
                    documentLibrary.EnableFolderCreation = Convert.ToBoolean(sEnableFolderCreation);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }
            string sNoCrawl = (String)htCachedMetaData["NoCrawl"];
            if (sNoCrawl != null)
            {
                try
                {
                    documentLibrary.NoCrawl = Convert.ToBoolean(sNoCrawl);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }

            string sContentTypesEnabled = (String)htCachedMetaData["ContentTypesEnabled"];
            if (sContentTypesEnabled != null)
            {
                try
                {
                    documentLibrary.ContentTypesEnabled = Convert.ToBoolean(sContentTypesEnabled);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }

            string sDefaultItemOpen = (String)htCachedMetaData["DefaultItemOpen"];
            if (sDefaultItemOpen != null)
            {
                documentLibrary.DefaultItemOpen = (DefaultItemOpen)Convert.ToInt32(sDefaultItemOpen);
            }
        }

        protected override void UpdateRMSProperties(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
        {
            try
            {
                string sIrmMetaData;
                SPFolder rootFolder = list.RootFolder;
                bool irmEnabled = false;

                sIrmMetaData = (String)htCachedMetaData["IrmEnabled"];
                if (sIrmMetaData != null)
                {
                    try
                    {
                        list.IrmEnabled = Convert.ToBoolean(sIrmMetaData);
                        irmEnabled = Convert.ToBoolean(sIrmMetaData);
                    }
                    catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
                }

                // The detailed IRM settings are written only when IrmEnabled parsed as true. They
                // live in the root folder's property bag.
                if (irmEnabled)
                {
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmPrint"];
                    if (sIrmMetaData != null)
                    {
                        // A non-numeric value throws to the outer catch. The remaining settings
                        // are skipped and the failure is only logged.
                        rootFolder.Properties["vti_irm_IrmPrint"] = Convert.ToInt32(sIrmMetaData);
                    }
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmVBA"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmVBA"] = Convert.ToInt32(sIrmMetaData);
                    }
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmOffline"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmOffline"] = Convert.ToInt32(sIrmMetaData);
                    }
                    sIrmMetaData = (String)htCachedMetaData["IrmReject"];
                    if (sIrmMetaData != null)
                    {
                        try
                        {
                            list.IrmReject = Convert.ToBoolean(sIrmMetaData);
                        }
                        catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
                    }
                    sIrmMetaData = (String)htCachedMetaData["IrmExpire"];
                    if (sIrmMetaData != null)
                    {
                        try
                        {
                            list.IrmExpire = Convert.ToBoolean(sIrmMetaData);
                        }
                        catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
                    }

                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmOfflineDays"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmOfflineDays"] = Convert.ToInt32(sIrmMetaData);
                    }
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmExpireDate"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmExpireDate"] = sIrmMetaData;
                    }
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmTitle"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmTitle"] = SPEncode.HtmlDecode(sIrmMetaData);
                    }
                    sIrmMetaData = (String)htCachedMetaData["vti_irm_IrmDescription"];
                    if (sIrmMetaData != null)
                    {
                        rootFolder.Properties["vti_irm_IrmDescription"] = SPEncode.HtmlDecode(sIrmMetaData);
                    }
                    // The folder and the list are saved only on the enabled path.
                    rootFolder.Update();
                    list.Update();
                }
            }
            catch (System.Exception e)
            {
                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                String message = String.Format(" Failed to retrieve advanced IRM Properties {0}", e.Message);
                EvEventLogger.Instance.DebugLvl(3, mName, message);
            }
        }

        protected override void UpdateListAdvancedProperties(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData)
        {
            string sEnableFolderCreation = (String)htCachedMetaData["EnableFolderCreation"];
            if (sEnableFolderCreation != null)
            {
                try
                {
                    list.EnableFolderCreation = Convert.ToBoolean(sEnableFolderCreation);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }
            string sNoCrawl = (String)htCachedMetaData["NoCrawl"];
            if (sNoCrawl != null)
            {
                try
                {
                    list.NoCrawl = Convert.ToBoolean(sNoCrawl);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }
            string sIrmEnabled = (String)htCachedMetaData["IrmEnabled"];
            if (sIrmEnabled != null)
            {
                try
                {
                    list.IrmEnabled = Convert.ToBoolean(sIrmEnabled);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }
            string sContentTypesEnabled = (String)htCachedMetaData["ContentTypesEnabled"];
            if (sContentTypesEnabled != null)
            {
                try
                {
                    list.ContentTypesEnabled = Convert.ToBoolean(sContentTypesEnabled);
                }
                catch (System.Exception exception) { errExceptionMsg += exception.ToString(); }
            }
        }

        protected override int SetMultiLineTextFieldProperties(ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPField spField, int nField)
        {
            try
            {
                // Base properties are applied first. The cast throws for a field that is not
                // multi-line text, and the method then returns -1.
                base.SetMultiLineTextFieldProperties(ref errExceptionMsg, htCachedMetaData, ref spField, nField);

                SPFieldMultiLineText multiLineTextField = (SPFieldMultiLineText)spField;
                string sZField = string.Format("Field_{0}_RichTextMode", nField);

                string sValue = (string)htCachedMetaData[sZField];
                if (sValue != null)
                {
                    // The stored value is the numeric SPRichTextMode.
                    multiLineTextField.RichTextMode = (SPRichTextMode)Convert.ToInt32(sValue);
                }

                // Shares the "UnlmitedLength" key spelling used by UpdateLookupField.
                sZField = string.Format("Field_{0}_UnlmitedLength", nField);
                string sUnlmited = (string)htCachedMetaData[sZField];
                if (sUnlmited != null)
                {
                    if (sUnlmited == "False")
                    {
                        multiLineTextField.UnlimitedLengthInDocumentLibrary = false;
                    }
                    else
                    {
                        multiLineTextField.UnlimitedLengthInDocumentLibrary = true;
                    }
                }
                sZField = string.Format("Field_{0}_AppendOnly", nField);
                string sAppendOnly = (string)htCachedMetaData[sZField];
                if (sAppendOnly != null)
                {
                    if (sAppendOnly == "False")
                    {
                        multiLineTextField.AppendOnly = false;
                    }
                    else
                    {
                        multiLineTextField.AppendOnly = true;
                    }
                }
                multiLineTextField.Update();
            }
            catch (Exception exc)
            {
                string tempMsg = string.Format("Error accessing properties of MultiLineText field.\n\n");
                errExceptionMsg = tempMsg + exc.ToString();
                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                EvEventLogger.Instance.DebugLvl(1, mName, errExceptionMsg);
                return -1;
            }

            return 0;
        }

        protected override int CreateListSubFolder(ref string errExceptionMsg, SPList list, string parentFolder, string currentFolder)
        {
            // Create the Sub Folder under the Document Library
            try
            {
                // Creates the folder under parentFolder with the name taken from the last part of
                // currentFolder's path.
                SPListItem spLIsubFolder = list.Folders.Add(parentFolder, SPFileSystemObjectType.Folder, GetFolderNameOrTitleFromPath(currentFolder, SP_NAME));
                spLIsubFolder.Update();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }
            return 0;
        }

        protected override ItemStatus ListItemExists(ref string errExceptionMsg, Hashtable htCachedMetaData, out SPListItem item)
        {
            String sZField;
            String sFieldValue;
            String sFieldDisplayName;
            Guid idGuid = default(Guid);
            String sItemTitle = "";
            bool bIdMatched = false;
            bool bTitleMatched = false;
            item = null;
            // A missing TotalFields converts to 0, so no field is inspected and None is returned.
            int nTotalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
            for (int i = 0; i < nTotalFields; ++i)
            {
                sZField = string.Format("Field_{0}_Title", i);
                sFieldDisplayName = (String)htCachedMetaData[sZField];
                if (sFieldDisplayName != null)
                {
                    // The Unique Id match is checked before the title. Neither check depends on
                    // the order of the backed-up fields, because both flags accumulate across
                    // iterations.
                    if (sFieldDisplayName.CompareTo("Unique Id") == 0)
                    {
                        sZField = string.Format("Field_{0}_Value", i);
                        sFieldValue = (String)htCachedMetaData[sZField];
                        if (sFieldValue != null)
                        {
                            // A malformed GUID throws out of the method, because it is parsed
                            // outside the try.
                            idGuid = new Guid(sFieldValue);
                            try
                            {
                                item = m_otherList.Items[idGuid];
                                if (item.UniqueId == idGuid)
                                {//Item exists
                                    // In overwrite mode the existing item is deleted only when the
                                    // list has no versioning. Either way None is returned, so the
                                    // caller creates the item, and on a versioned list the
                                    // existing item is kept.
                                    if (!m_bSkipIfExist)
                                    {
                                        //delete the item since caller wants to overwrite
                                        // Restrore failes if try to overwrite the Master page Catalog after
                                        // changing the name of it, to handle this delete the item
                                        // only if versioning is not enabled for that list
                                        if (!m_otherList.EnableVersioning)
                                            m_otherList.Items.DeleteItemById(item.ID);
                                        return ItemStatus.None;
                                    }
                                    else
                                    {
                                        return ItemStatus.Exists;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A lookup failure is recorded, but the search continues with the
                                // title check.
                                errExceptionMsg = exc.ToString();
                            }
                            bIdMatched = true;
                        }
                    }
                    // With the title check disabled, the title always counts as matched. Once the
                    // Unique Id field has been seen, the method returns None.
                    if (!m_bIsEnableItemTitleCheck)
                    {
                        bTitleMatched = true;
                    }
                    else
                    {
                        if (sFieldDisplayName.CompareTo("Title") == 0)
                        {
                            sZField = string.Format("Field_{0}_Value", i);
                            sFieldValue = (String)htCachedMetaData[sZField];
                            if (sFieldValue != null)
                            {
                                sItemTitle = SPEncode.HtmlDecode(sFieldValue);
                                if (sItemTitle != "")
                                {
                                    try
                                    {
                                        SPQuery titleQuery = new SPQuery();
                                        titleQuery.Query = "<Where><Eq><FieldRef Name='Title'/><Value Type='Text'>" + System.Security.SecurityElement.Escape(sItemTitle) + "</Value></Eq></Where>";
                                        SPListItemCollection allItemsColl = m_otherList.GetItems(titleQuery);
                                        // A title match needs exactly one item with that title.
                                        // Zero or several matches are treated as no match.
                                        if (allItemsColl.Count == 1)
                                        {
                                            item = allItemsColl[0];
                                            //Item exists
                                            if (!m_bSkipIfExist)
                                            {
                                                //delete the item since caller wants to overwrite
                                                // Restrore failes if try to overwrite the Master page Catalog after
                                                // changing the name of it, to handle this delete the item
                                                // only if versioning is not enabled for that list
                                                if (!m_otherList.EnableVersioning)
                                                    m_otherList.Items.DeleteItemById(item.ID);
                                                return ItemStatus.None;
                                            }
                                            else
                                            {
                                                // set the item status to add version if versioning is enabled 
                                                // for that list
                                                if (m_otherList.EnableVersioning)
                                                    return ItemStatus.None;
                                                else
                                                    return ItemStatus.Exists;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    bTitleMatched = true;
                                }
                            }
                        }
                    }
                    if (bIdMatched)
                    {
                        if (bTitleMatched)
                        {
                            return ItemStatus.None;
                        }
                    }
                }
            }
            return ItemStatus.None;
        }

        protected override ItemStatus LinkListItemExists(ref string errExceptionMsg, Hashtable htCachedMetaData, out SPListItem item)
        {
            String sZField;
            String sFieldValue;
            String sFieldDisplayName;
            Guid idGuid = default(Guid);
            String sItemTitle = "";
            bool bIdMatched = false;
            bool bUrlMatched = false;
            item = null;
            int nTotalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
            for (int i = 0; i < nTotalFields; ++i)
            {
                sZField = string.Format("Field_{0}_Title", i);
                sFieldDisplayName = (String)htCachedMetaData[sZField];
                if (sFieldDisplayName != null)
                {
                    if (sFieldDisplayName.CompareTo("Unique Id") == 0)
                    {
                        sZField = string.Format("Field_{0}_Value", i);
                        sFieldValue = (String)htCachedMetaData[sZField];
                        if (sFieldValue != null)
                        {
                            idGuid = new Guid(sFieldValue);
                            try
                            {
                                // A match on Unique Id returns VersionExists with item set to the
                                // existing link.
                                item = m_otherList.Items[idGuid];
                                if (item.UniqueId == idGuid)
                                {
                                    return ItemStatus.VersionExists;
                                }
                            }
                            catch
                            {
                            }
                            bIdMatched = true;
                        }
                    }
                    if (sFieldDisplayName.CompareTo("URL") == 0)
                    {
                        sZField = string.Format("Field_{0}_Value", i);
                        sFieldValue = (String)htCachedMetaData[sZField];
                        char[] delimiter = { ',' };
                        string[] strTokens1 = sFieldValue.Split(delimiter);
                        string cmpStr = "";
                        if (strTokens1.Length > 0)
                        {
                            cmpStr = strTokens1[0];
                        }
                        if (sFieldValue != null)
                        {
                            sItemTitle = SPEncode.HtmlDecode(sFieldValue);
                            if (sItemTitle != "")
                            {
                                try
                                {

                                    // Every item in the list is scanned until one's URL matches.
                                    // The first match is returned as VersionExists.
                                    SPListItemCollection allItemsColl = m_otherList.Items;

                                    foreach (SPListItem spItem in allItemsColl)
                                    {
                                        SPFieldUrlValue urlValue = new SPFieldUrlValue(spItem["URL"].ToString());
                                        if (urlValue.Url == cmpStr)
                                        {
                                            item = spItem;
                                            return ItemStatus.VersionExists;

                                        }
                                    }
                                }
                                catch
                                {
                                }
                                bUrlMatched = true;
                            }
                        }
                    }
                    if (bIdMatched)
                    {
                        if (bUrlMatched)
                        {
                            return ItemStatus.None;
                        }
                    }
                }
            }
            return ItemStatus.None;
        }

        protected override int SetListVersioning(SPList list, bool bEnable)
        {
            // Only sets the flag. The caller saves the list.
            list.EnableVersioning = bEnable;
            return 0;
        }

        protected override int getListTemplateType(ref string errExceptionMsg, string strListType)
        {
            if (base.getListTemplateType(ref errExceptionMsg, strListType) == 0)
            {
                return 0;
            }

            // The base table is tried first. In this table the first entry whose name matches
            // exactly, case included, decides the template type.
            for (int i = 0; i < SPListTypesV3.GetLength(0); ++i)
            {
                if (SPListTypesV3[i].sListName.CompareTo(strListType) == 0)
                {
                    m_otherListTemplateType = (SPListTemplateType)SPListTypesV3[i].iListType;
                    return 0;
                }
            }

            return -1;
        }

        public override bool IsStandardTemplateGallery(string sName)
        {
            if (base.IsStandardTemplateGallery(sName))
            {
                return true;
            }
            // Compared against the enum's name, "MasterPageCatalog".
            if (sName == SPListTemplateType.MasterPageCatalog.ToString())
            {
                return true;
            }
            return false;
        }

        protected override int createList(ref string errExceptionMsg, SPWeb srcWeb, string docLibName, Hashtable htCachedMetaData, int type)
        {
            string workflowAssociation = "";
            // An empty association makes SetSPWorkFlows skip the database path.
            return createList(ref errExceptionMsg, srcWeb, docLibName, htCachedMetaData, type, workflowAssociation);
        }

        protected override int createList(ref string errExceptionMsg, SPWeb srcWeb, string docLibName, Hashtable htCachedMetaData, int type, string workflowAssociation)
        {
            bool bListExists = false;
            string listName = "";
            string folderName = "";
            bool bAreaDocLib = false;
            string folderNameToCheck="";

            try
            {
                // The name part is preferred for creation because the string passed to Lists.Add
                // becomes the list's URL name. When the title part differs, it is applied
                // afterwards.
                listName = GetFolderNameOrTitleFromPath(docLibName, SP_NAME);
                folderName = GetFolderNameOrTitleFromPath(docLibName, SP_TITLE);
                if (listName != "")
                {
                    folderNameToCheck = listName;
                }
                else
                {
                    folderNameToCheck = folderName;
                }

            }
            catch { }
            // A document, form or picture library path containing a slash or backslash is not
            // created here. The method returns success without touching the web.
            if (type != Constants.ePerfOtherList)
            {
                if ((docLibName.IndexOf('/') != -1) || (docLibName.IndexOf('\\') != -1))
                {
                    return 0;
                }
                try
                {
                    // Existence is checked by title, then by name. The indexer throws when the
                    // list is absent.
                    if (srcWeb.Lists[folderName] != null)
                    {
                        bListExists = true;
                    }
                }
                catch
                {
                    try
                    {
                        if (srcWeb.Lists[listName] != null)
                        {
                            bListExists = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // For other lists, existence comes from the instance cache, not from the web.
                bListExists = m_bOtherListExists;
            }
            Guid docLibGuid = new Guid();
            MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
            String message = String.Format("ListExists: {0}   and type: {1} FolderName {2} ",
               bListExists.ToString(), type.ToString(), listName);
            EvEventLogger.Instance.Debug(1, mName, message);
            try
            {
                switch (type)
                {
                    //****Document Libraries****
                    case (Constants.ePerfDocLib):
                        {
                            if (!bListExists)
                            {
                                string sDescription = null;
                                sDescription = (string)htCachedMetaData["Description"];
                                if (sDescription == null)
                                {
                                    sDescription = "PelveVel Created";
                                }
                                //DocServer needs to get the StsUrl
                                string rootFolderUrl = (string)htCachedMetaData["RootFolderUrl"];
                                if (rootFolderUrl != null)
                                {
                                    // A root folder under "Lists/" marks the library for creation
                                    // with its backed-up URL, using the explicit-URL overload
                                    // below.
                                    if (rootFolderUrl.Contains("/Lists/") || rootFolderUrl.StartsWith("Lists/"))
                                        bAreaDocLib = true;
                                }

                                string docLibTypeStr = (string)htCachedMetaData["ListTemplateFeatureID"];
                                int iBaseType = -1;
                                string sDocTemplate = "101";
                                if (htCachedMetaData["AreaDocumentLibrary"] != null)
                                {
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.DocumentLibrary);
                                }
                                else if (htCachedMetaData["WikiPageLibrary"] != null)
                                {
                                    iBaseType = (int)SPListTemplateType.WebPageLibrary;
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.WebPageLibrary);
                                    }
                                }
                                else if (htCachedMetaData["DataConnectionLibrary"] != null)
                                {
                                    iBaseType = (int)SPListTemplateType.DataConnectionLibrary;
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.DataConnectionLibrary);
                                    }
                                }
                                else if (htCachedMetaData["SlideLibrary"] != null)
                                {
                                    sDocTemplate = "100";
                                    iBaseType = SlideLibraryTemplateId;
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, rootFolderUrl, docLibTypeStr, iBaseType, sDocTemplate);
                                    }
                                }
                                else if (htCachedMetaData["ReportLibrary"] != null)
                                {
                                    sDocTemplate = "100";
                                    iBaseType = ReportLibraryTemplateId;
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, rootFolderUrl, docLibTypeStr, iBaseType, sDocTemplate);
                                    }
                                }
                                else if (htCachedMetaData["TranslationManagementLibrary"] != null)
                                {
                                    sDocTemplate = "100";
                                    iBaseType = TranslationManagementLibraryTemplateId;
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, rootFolderUrl, docLibTypeStr, iBaseType, sDocTemplate);
                                    }
                                }
                                else if (htCachedMetaData["PagesLibrary"] != null)
                                {
                                    if (!bAreaDocLib)
                                    {
                                        docLibGuid = srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, SP_TITLE), sDescription, (SPListTemplateType)PagesLibraryTemplateId);
                                    }
                                }
                                else
                                {
                                    SPListTemplate foundTemplate = null;
                                    string foundTemplateName = (string)htCachedMetaData["BaseTemplate"];
                                    if (foundTemplateName != null)
                                    {
                                        foreach (SPListTemplate templateItem in srcWeb.ListTemplates)
                                        {
                                            if (templateItem.Type.ToString() == foundTemplateName)
                                            {
                                                foundTemplate = templateItem;
                                                break;
                                            }
                                        }
                                    }
                                    // If the web has no template of the backed-up type, the
                                    // backed-up feature is activated and the search repeated. When
                                    // that fails, a plain document library is created.
                                    if ((foundTemplate == null) && (docLibTypeStr != null)) //Not found, activate the feature in the web
                                    {
                                        try
                                        {
                                            srcWeb.Features.Add(new Guid(docLibTypeStr));
                                            srcWeb.Update();
                                            foreach (SPListTemplate templateItem in srcWeb.ListTemplates)
                                            {
                                                if (templateItem.Type.ToString() == foundTemplateName)
                                                {
                                                    foundTemplate = templateItem;
                                                    EvEventLogger.Instance.Debug(1, mName, String.Format("List Template found under web: {0}", foundTemplate.Type.ToString()));
                                                    break;
                                                }
                                            }

                                            // Deactivate feature if matching template was not found
                                            if (foundTemplate != null && foundTemplate.Type.ToString() != foundTemplateName)
                                            {
                                                srcWeb.Features.Remove(new Guid(docLibTypeStr));
                                                srcWeb.Update();
                                                foundTemplate = null;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            EvEventLogger.Instance.Debug(1, mName, String.Format("List {0} Template {1} not found: {0} error {2}", docLibName, foundTemplateName, e.ToString()));
                                            EvEventLogger.Instance.Debug(1, mName, String.Format("List {0} Template {1} not found: {0}. Try restoring with generic template {2}", docLibName, foundTemplateName, SPListTemplateType.DocumentLibrary.ToString()));
                                            foundTemplate = null;
                                        }
                                    }
                                    if (foundTemplate != null)
                                    {
                                        if (!bAreaDocLib)
                                            docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, foundTemplate);
                                    }
                                    else
                                    {
                                        // Add as List - Generic
                                        docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.DocumentLibrary);
                                    }
                                }
                                if (bAreaDocLib)
                                {
                                    string absRootFolderUrl = rootFolderUrl;
                                    // StsAdm does not write the leading / for the rootfolder element
                                    if (absRootFolderUrl.StartsWith("/"))
                                        absRootFolderUrl = absRootFolderUrl.Substring(1);
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, absRootFolderUrl, docLibTypeStr, iBaseType, sDocTemplate);
                                }
                                // check if the folder name is different from the list name.
                                if (folderName != listName)
                                {
                                    CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                                    bool allowUnsafeUpdatesOriginal = srcWeb.AllowUnsafeUpdates;

                                    // The title is set while the thread UI culture equals the
                                    // web's language. That only happens outside a request context.
                                    // The original culture and AllowUnsafeUpdates are restored in
                                    // finally.
                                    try
                                    {
                                        // Check if it is being executed on cloudapps context..
                                        if (SPContext.Current == null)
                                        {
                                            CultureInfo newLang = new CultureInfo((int)srcWeb.Language);
                                            if (newLang != oldCulture)
                                            {
                                                System.Threading.Thread.CurrentThread.CurrentUICulture = newLang;
                                                srcWeb.AllowUnsafeUpdates = true;

                                                SPList tempList = srcWeb.Lists[docLibGuid];
                                                tempList.Title = folderName;
                                                tempList.Update();
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        srcWeb.AllowUnsafeUpdates = allowUnsafeUpdatesOriginal;

                                        if (SPContext.Current == null)
                                        {
                                            System.Threading.Thread.CurrentThread.CurrentUICulture = oldCulture;
                                        }
                                    }

                                }
                            }

                            // Set the DocLib Meta-Data
                            if (htCachedMetaData != null)
                            {
                                // Metadata and alerts are applied whether the library was just
                                // created or already existed.
                                SPList spDocLib = null;
                                try
                                {
                                    spDocLib = srcWeb.Lists[folderName];
                                }
                                catch
                                {
                                    spDocLib = srcWeb.Lists[listName];
                                }
                                SPDocumentLibrary documentLibrary = (SPDocumentLibrary)spDocLib;

                                if (addDocumentLibraryMetaData(ref errExceptionMsg, documentLibrary, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string tempMsg = string.Format("Error adding meta-data to Document Library {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                                    errExceptionMsg = tempMsg + errExceptionMsg;
                                    return -1;
                                }
                                //else it was created and we need to set the meta data
                                //Add alerts if any
                                addAlert(ref errExceptionMsg, spDocLib, null, htCachedMetaData, Constants.TYPE_FOR_LISTALERTS);
                            }

                            break;

                        }
                    //****XmlForm Libraries****
                    case (Constants.ePerfInfoPath):
                        {
                            if (!bListExists)
                            {
                                string sDescription = null;
                                sDescription = (string)htCachedMetaData["Description"];
                                if (sDescription == null)
                                {
                                    sDescription = "PelveVel Created";
                                }
                                string xmlFormFeature;
                                //Features
                                try
                                {
                                    Guid xmlFormGuid = srcWeb.ListTemplates["Form Library"].FeatureId;
                                    xmlFormFeature = xmlFormGuid.ToString();
                                }
                                catch
                                {
                                    // Fallback feature ID, used when the web has no template named
                                    // "Form Library".
                                    xmlFormFeature = "00bfea71-1e1d-4562-b56a-f05371bb0115";
                                }

                                //DocServer needs to get the StsUrl
                                string rootFolderUrl = (string)htCachedMetaData["RootFolderUrl"];
                                if (rootFolderUrl != null)
                                {
                                    if (rootFolderUrl.Contains("/Lists/") || rootFolderUrl.StartsWith("Lists/"))
                                        bAreaDocLib = true;
                                }

                                if (bAreaDocLib)
                                {
                                    string absRootFolderUrl = rootFolderUrl;
                                    // StsAdm does not write the leading / for the rootfolder element
                                    if (absRootFolderUrl.StartsWith("/"))
                                        absRootFolderUrl = absRootFolderUrl.Substring(1);
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, absRootFolderUrl, xmlFormFeature, 115, "101");
                                }
                                else
                                {
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.XMLForm);
                                }


                                SPList spInfoPathLib = srcWeb.Lists[docLibGuid];
                                // check if the folder name is different from the list name.
                                if (folderName != listName)
                                {
                                    CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                                    bool allowUnsafeUpdatesOriginal = srcWeb.AllowUnsafeUpdates;

                                    try
                                    {
                                        // Check if it is being executed on cloudapps context..
                                        if (SPContext.Current == null)
                                        {
                                            CultureInfo newLang = new CultureInfo((int)srcWeb.Language);
                                            if (newLang != oldCulture)
                                            {
                                                System.Threading.Thread.CurrentThread.CurrentUICulture = newLang;
                                                srcWeb.AllowUnsafeUpdates = true;

                                                spInfoPathLib.Title = folderName;
                                                spInfoPathLib.Update();
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        srcWeb.AllowUnsafeUpdates = allowUnsafeUpdatesOriginal;

                                        if (SPContext.Current == null)
                                        {
                                            System.Threading.Thread.CurrentThread.CurrentUICulture = oldCulture;
                                        }
                                    }
                                }
                                // Set the InfoPathDL Meta-Data
                                if (htCachedMetaData != null)
                                {
                                    if (addXMLFormLibraryMetaData(ref errExceptionMsg, spInfoPathLib, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        String tempMsg = String.Format("Error adding meta-data to XMLForm Library {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                                        errExceptionMsg = tempMsg + errExceptionMsg;
                                        return (-1);
                                    }
                                    //else it was created and we need to set the meta data
                                    addAlert(ref errExceptionMsg, spInfoPathLib, null, htCachedMetaData, Constants.TYPE_FOR_LISTALERTS);
                                }
                            }
                            break;
                        }
                    //****Picture Libraries****
                    case (Constants.ePerfPicLib):
                        {
                            if (!bListExists)
                            {
                                string sDescription = null;
                                sDescription = (string)htCachedMetaData["Description"];
                                if (sDescription == null)
                                {
                                    sDescription = "PelveVel Created";
                                }
                                string picLibFeature;
                                //Features
                                try
                                {
                                    Guid picLibGuid = srcWeb.ListTemplates["Picture Library"].FeatureId;
                                    picLibFeature = picLibGuid.ToString();
                                }
                                catch
                                {
                                    // Fallback feature ID, used when the web has no template named
                                    // "Picture Library".
                                    picLibFeature = "00bfea71-52d4-45b3-b544-b1c71b620109";
                                }

                                //DocServer needs to get the StsUrl
                                string rootFolderUrl = (string)htCachedMetaData["RootFolderUrl"];
                                if (rootFolderUrl != null)
                                {
                                    if (rootFolderUrl.Contains("/Lists/") || rootFolderUrl.StartsWith("Lists/"))
                                        bAreaDocLib = true;
                                }

                                if (bAreaDocLib)
                                {
                                    string absRootFolderUrl = rootFolderUrl;
                                    // StsAdm does not write the leading / for the rootfolder element
                                    if (absRootFolderUrl.StartsWith("/"))
                                        absRootFolderUrl = absRootFolderUrl.Substring(1);
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, absRootFolderUrl, picLibFeature, 109, "100");
                                }
                                else
                                {
                                    docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.PictureLibrary);
                                }


                                SPList spPicLib = srcWeb.Lists[docLibGuid];
                                // check if the folder name is different from the list name.
                                if (folderName != listName)
                                {
                                    CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                                    bool allowUnsafeUpdatesOriginal = srcWeb.AllowUnsafeUpdates;

                                    try
                                    {
                                        // Check if it is being executed on cloudapps context..
                                        if (SPContext.Current == null)
                                        {
                                            CultureInfo newLang = new CultureInfo((int)srcWeb.Language);
                                            if (newLang != oldCulture)
                                            {
                                                System.Threading.Thread.CurrentThread.CurrentUICulture = newLang;
                                                srcWeb.AllowUnsafeUpdates = true;

                                                spPicLib.Title = folderName;
                                                spPicLib.Update();
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        srcWeb.AllowUnsafeUpdates = allowUnsafeUpdatesOriginal;

                                        if (SPContext.Current == null)
                                        {
                                            System.Threading.Thread.CurrentThread.CurrentUICulture = oldCulture;
                                        }
                                    }
                                }
                                // Set the NonDocLib Meta-Data
                                if (htCachedMetaData != null)
                                {
                                    SPPictureLibrary pictureLibrary = (SPPictureLibrary)spPicLib;

                                    if (addPictureLibraryMetaData(ref errExceptionMsg, pictureLibrary, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        String tempMsg = String.Format("Error adding meta-data to Picture Library {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                                        errExceptionMsg = tempMsg + errExceptionMsg;
                                        return (-1);
                                    }
                                    //else it was created and we need to set the meta data
                                    addAlert(ref errExceptionMsg, spPicLib, null, htCachedMetaData, Constants.TYPE_FOR_LISTALERTS);
                                }
                            }
                            break;
                        }
                    //**Regular List**
                    default:
                        {
                            if (!bListExists)
                            {
                                string sDescription = null;
                                sDescription = (string)htCachedMetaData["Description"];
                                if (sDescription == null)
                                {
                                    sDescription = "PelveVel Created";
                                }
                                //First create the list
                                switch (m_otherListTemplateType)
                                {
                                    case (SPListTemplateType)StatusIndicatorListTemplateId:
                                        {
                                            docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, (SPListTemplateType)StatusIndicatorListTemplateId);
                                        }
                                        break;
                                    case SPListTemplateType.GenericList:
                                        {
                                            docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.GenericList);
                                        }
                                        break;
                                    case SPListTemplateType.CustomGrid:
                                        {
                                            docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, SPListTemplateType.CustomGrid);
                                        }
                                        break;
                                    case (SPListTemplateType)TranslatorsListTemplateId:
                                        {
                                            docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, (SPListTemplateType)TranslatorsListTemplateId);
                                        }
                                        break;
                                    default:
                                        {
                                            SPListTemplate foundTemplate = null;
                                            foreach (SPListTemplate templateItem in srcWeb.ListTemplates)
                                            {
                                                if (templateItem.Type == m_otherListTemplateType)
                                                {
                                                    foundTemplate = templateItem;
                                                    break;
                                                }
                                            }
                                            if (foundTemplate != null)
                                            {
                                                docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, foundTemplate);
                                            }
                                            else
                                            {
                                                // Add as List - Generic
                                                docLibGuid = srcWeb.Lists.Add(folderNameToCheck, sDescription, m_otherListTemplateType);
                                            }
                                            
                                        }
                                        break;
                                }
                            }

                            if (htCachedMetaData != null)
                            {
                                if (bListExists)
                                {
                                    // Metadata on an existing list is reapplied only when it is
                                    // not a standard gallery, or when it is the master page
                                    // catalog. It uses the already-open m_otherList.
                                    if (!IsStandardTemplateGallery(listName) || (m_otherList.BaseTemplate == SPListTemplateType.MasterPageCatalog))
                                    {
                                        if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                        {
                                            String tempMsg = String.Format("Error adding meta-data to List {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                                            errExceptionMsg = tempMsg + errExceptionMsg;
                                            return (-1);
                                        }
                                        //else it was created and we need to set the meta data
                                        addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, Constants.TYPE_FOR_LISTALERTS);
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // The newly created list is opened by the GUID Lists.Add
                                        // returned and cached for later items.
                                        m_otherList = srcWeb.Lists[docLibGuid];
                                        m_bOtherListExists = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        m_bOtherListExists = false;
                                        String tempMsg = String.Format("Error opening List '{0}' of type '{1}' under Web '{2}'\n\n", docLibName, m_otherListTemplateType.ToString(), srcWeb.Url.ToString());
                                        errExceptionMsg = tempMsg + errExceptionMsg;
                                        return (-1);
                                    }

                                    // check if the folder name is different from the list name.
                                    if (folderName != listName)
                                    {
                                        CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                                        bool allowUnsafeUpdatesOriginal = srcWeb.AllowUnsafeUpdates;

                                        try
                                        {
                                            // Check if it is being executed on cloudapps context..
                                            if (SPContext.Current == null)
                                            {
                                                CultureInfo newLang = new CultureInfo((int)srcWeb.Language);
                                                if (newLang != oldCulture)
                                                {
                                                    System.Threading.Thread.CurrentThread.CurrentUICulture = newLang;
                                                    srcWeb.AllowUnsafeUpdates = true;

                                                    m_otherList.Title = folderName;
                                                    m_otherList.Update();
                                                }
                                                else
                                                {
                                                    m_otherList.Title = folderName;
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            srcWeb.AllowUnsafeUpdates = allowUnsafeUpdatesOriginal;

                                            if (SPContext.Current == null)
                                            {
                                                System.Threading.Thread.CurrentThread.CurrentUICulture = oldCulture;
                                            }
                                        }
                                    }



                                    try
                                    {
                                        if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                        {
                                            String tempMsg = String.Format("Error adding meta-data to List {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                                            errExceptionMsg = tempMsg + errExceptionMsg;
                                            return (-1);
                                        }
                                        //else it was created and we need to set the meta data
                                        addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, Constants.TYPE_FOR_LISTALERTS);
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                        break;
                }
            }
            catch (System.Exception exc)
            {
                String tempMsg = String.Format("Error creating List {0} under Web {1}\n\n", docLibName, srcWeb.Url.ToString());
                // Only the exception message is kept, not the stack trace.
                errExceptionMsg = tempMsg + exc.Message;
                return (-1);
            }

            return 0;
        }

        protected override bool IsSupportedGallery(SPListTemplateType iType)
        {
            // Adds the master page, theme and solution catalogs to the base class's galleries.
            if (base.IsSupportedGallery(iType))
            {
                return true;
            }
            switch (iType)
            {
                case SPListTemplateType.MasterPageCatalog:
                case SPListTemplateType.ThemeCatalog:
                case SPListTemplateType.SolutionCatalog:
                    return true;
                default:
                    break;
            }

            return false;
        }

        protected override int SetSPUserProperties(ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPField spFI, int nField)
        {
            String sValue = "";
            string sZField = "";
            try
            {
                // The cast throws for a non-user field, and the method returns -1.
                SPFieldUser spFieldUser = (SPFieldUser)spFI;
                sZField = string.Format("Field_{0}_Mult", nField);
                sValue = (String)htCachedMetaData[sZField];
                if (sValue != null)
                {
                    if (sValue == "False")
                    {
                        spFieldUser.AllowMultipleValues = false;
                    }
                    else
                    {
                        spFieldUser.AllowMultipleValues = true;
                    }
                }
                sZField = string.Format("Field_{0}_LookupField", nField);
                sValue = (String)htCachedMetaData[sZField];
                if (sValue != null)
                {
                    spFieldUser.LookupField = sValue;
                }
                sZField = string.Format("Field_{0}_UserSelectionMode", nField);
                sValue = (String)htCachedMetaData[sZField];
                if (sValue != null)
                {
                    // The mode is parsed as an enum name or number. A bad value returns -1.
                    SPFieldUserSelectionMode userSelectionMode = (SPFieldUserSelectionMode)Enum.Parse(typeof(SPFieldUserSelectionMode), sValue);
                    spFieldUser.SelectionMode = userSelectionMode;
                }
                sZField = string.Format("Field_{0}_SelectionGroup", nField);
                sValue = (String)htCachedMetaData[sZField];
                if (sValue != null)
                {
                    spFieldUser.SelectionGroup = Convert.ToInt32(sValue);
                }
                try
                {
                    spFieldUser.Update();
                }
                catch (System.Exception exc)
                {
                    errExceptionMsg = exc.ToString();
                    return -1;
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }
            return 0;
        }

        protected override int AddContentTypes(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData, int nField)
        {
            string sValue = "";
            string sZField = "";
            int nTotalChoices = 0;
            sZField = string.Format("Field_{0}_TotalChoices", nField);
            sValue = (String)htCachedMetaData[sZField];
            if (sValue != null)
            {
                nTotalChoices = Convert.ToInt32(sValue);
            }
            else
            {
                errExceptionMsg = String.Format("No Non-Default Content Types configured on List '{0}'.", list.Title);
                // With no choice count in the backup, nothing on the list is changed.
                return -1;
            }
            //From V3 onwards; we need to establish a way so that after restore, the order or priority of the content types is maintained.
            //However, default content type will always remain default.If it is different, we don't need to do much.
            //But if it is the same, after the restore, other than the default CT, there will be 2 default CT's for the list.
            sZField = string.Format("Field_{0}_DefaultValue", nField);
            string sDefaultValue = (String)htCachedMetaData[sZField];
            sDefaultValue = SPEncode.HtmlDecode(sDefaultValue);
            List<string> presentCTList = new List<string>();
            try
            {
                // Visible content types other than the backed-up default are collected, then
                // deleted. The backed-up choices can then be re-added in their backed-up order.
                // Example: the list has Document and Memo, the default is Document, and the
                // choices are Memo and Report. Memo is deleted, Document is kept, and Memo then
                // Report are added.
                List<SPContentTypeId> contentTypeIDList = new List<SPContentTypeId>();
                foreach (SPContentType contentType in list.ContentTypes)
                {
                    if (contentType.Hidden == true)
                    {
                        continue;
                    }
                    if (sDefaultValue == contentType.Name)
                    {
                        continue;
                    }
                    else
                    {
                        contentTypeIDList.Add(contentType.Id);
                    }
                }
                // The last collected content type is remembered so it can be checked against the
                // default once the backed-up choices have been added.
                SPContentTypeId defaultcontenttypeid = contentTypeIDList.Count > 0 ? contentTypeIDList[contentTypeIDList.Count - 1] : SPContentTypeId.Empty;
                //Delete all the existing content types
                try
                {
                    // Deleting stops at the first content type that cannot be removed, and the
                    // rest stay on the list.
                    foreach (SPContentTypeId id in contentTypeIDList)
                    {
                        list.ContentTypes.Delete(id);
                    }
                }
                catch
                {
                }
                //Add default content type
                try
                {
                    // The default comes from the web's available content types and is added only
                    // when the list lacks it. A failure here is logged and the method goes on.
                    if (list.ContentTypes[sDefaultValue] == null)
                    {
                        SPContentType defaultContentType = list.ParentWeb.AvailableContentTypes[sDefaultValue];
                        list.ContentTypes.Add(defaultContentType);
                    }
                }
                catch (System.Exception exc)
                {
                    errExceptionMsg = String.Format(
                       "Error setting default content type: '{0}' : '{1}", sDefaultValue, exc.ToString());
                    MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                    String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                    EvEventLogger.Instance.DebugLvl(1, mName, errExceptionMsg);
                }

                //Now add the remaining non-default content types
                for (int nIndx = 0; nIndx < nTotalChoices; ++nIndx)
                {
                    sZField = string.Format("Field_{0}_Choice_{1}", nField, nIndx);
                    sValue = (String)htCachedMetaData[sZField];
                    if (sValue == null)
                    {
                        errExceptionMsg = String.Format("Cannot set Content Type number '{0}' for List '{1}'. Cannot find XML element '{2}'.", nIndx, list.Title, sZField);
                        return -1;
                    }
                    sValue = SPEncode.HtmlDecode(sValue);
                    //add the content type
                    bool ctPresent = false;
                    foreach (SPContentType currentCT in list.ContentTypes)
                    {
                        if (currentCT.Name == sValue)
                        {
                            ctPresent = true;
                            presentCTList.Add(currentCT.Name);
                            break;

                        }
                    }
                    // A choice already on the list is recorded in presentCTList instead of being
                    // added again. A choice equal to the default, ignoring case, is never added
                    // twice.
                    if (ctPresent == false && (sDefaultValue == "" || sValue.ToLower() != sDefaultValue.ToLower()))
                    {
                        try
                        {
                            SPContentType currentContentType = list.ParentWeb.AvailableContentTypes[sValue];
                            list.ContentTypes.Add(currentContentType);
                        }
                        catch (System.Exception exc)
                        {
                            errExceptionMsg = String.Format(
                               "Error setting content type: '{0}' : '{1}", sValue, exc.ToString());
                            MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                            String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                            EvEventLogger.Instance.DebugLvl(1, mName, errExceptionMsg);
                        }
                    }
                }
                // If the remembered content type is not the backed-up default, it is deleted. It
                // is re-added from the web only when the backup listed it among the choices.
                if (sDefaultValue != "")
                {
                    try
                    {
                        SPContentType defcontenttype = list.ContentTypes[defaultcontenttypeid];
                        string testvar = defcontenttype.Name;
                        if (sDefaultValue != testvar)
                        {
                            list.ContentTypes.Delete(defaultcontenttypeid);
                            if (presentCTList.Contains(testvar))
                            {
                                list.ContentTypes.Add(list.ParentWeb.AvailableContentTypes[testvar]);
                            }
                        }
                    }
                    catch
                    {
                        //In case the default content type from the backup is same for the content type originally applied to list, delete would fail w
                        //with this exception
                    }
                }
                // Restoring content types turns the list's content type support on, even if it was
                // off.
                if(list.ContentTypesEnabled != true)
                {
                    list.ContentTypesEnabled = true;
                    list.Update();
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = String.Format(
                   "Error setting content type: '{0}'", exc.ToString());
                return -1;
            }

            return 0;
        }

        protected override int SetSPWorkFlows(ref string errExceptionMsg, ref SPList list, Hashtable htCachedMetaData, int listType, string workflowAssociation)
        {
            // The direct database restore is tried first. Only its success (0) ends the method.
            // Both 1 (not applicable) and -1 fall through to recreating associations through the
            // object model.
            if (workflowAssociation.Length > 0)
            {
                if (RestoreWorkflowAssociationWithDD(ref errExceptionMsg, list, workflowAssociation) == 0)
                    return 0;
            }

            int nTotalWorkFlows = 0;
            String sTitle = "";
            String sName = "";
            String sDescription = "";
            String sTemplateId = "";
            String sTaskList = "";
            String sHistoryList = "";
            string sValue = "";
            string sZField = "";

            SPList spTaskList = null;
            SPList spHistoryList = null;
            Microsoft.SharePoint.Workflow.SPWorkflowTemplate spWorkFlowTemplate = null;
            String assData = "";
            String isDirectAccess = "";

            sValue = (String)htCachedMetaData["TotalWorkFlows"];
            if (sValue != null)
            {
                nTotalWorkFlows = Convert.ToInt32(sValue);
            }
            else
            {
                errExceptionMsg = String.Format("Cannot set Workflows for List '{0}'. Cannot find XML element 'TotalWorkFlows'.", list.Title);
                return -1;
            }

            for (int nIndx = 0; nIndx < nTotalWorkFlows; ++nIndx)
            {
                sZField = string.Format("WorkFlow_{0}_Title", nIndx);
                sTitle = (String)htCachedMetaData[sZField];
                if (sTitle == null)
                {
                    errExceptionMsg = String.Format("Cannot set Workflow number '{0}' for List '{1}'. No title backed up.", nIndx, list.Title);
                    return -1;
                }
                sTitle = SPEncode.HtmlDecode(sTitle);

                sZField = string.Format("WorkFlow_{0}_InternalName", nIndx);
                sName = (String)htCachedMetaData[sZField];
                if (sName == null)
                {
                    errExceptionMsg = String.Format("Cannot set Workflow '{0}' for List '{1}'. No internal name backed up.", sTitle, list.Title);
                    return -1;
                }
                sName = SPEncode.HtmlDecode(sName);

                sZField = string.Format("WorkFlow_{0}_Description", nIndx);
                sDescription = (String)htCachedMetaData[sZField];
                if (sDescription == null)
                {
                    sDescription = "";
                }
                else
                {
                    sDescription = SPEncode.HtmlDecode(sDescription);
                }
                //Integrated workflow BaseId is sent along with templateId.
                sZField = string.Format("WorkFlow_{0}_DirectAccess", nIndx);
                isDirectAccess = (String)htCachedMetaData[sZField];
                // When DirectAccess is present, the template is found by base ID, and a missing
                // template value fails the whole call. Otherwise it is found by name in the
                // current culture, and a missing value skips just this workflow.
                if (isDirectAccess != null)
                {
                    sZField = string.Format("WorkFlow_{0}_Template", nIndx);
                    sTemplateId = (String)htCachedMetaData[sZField];
                    if (sTemplateId == null)
                    {
                        errExceptionMsg = String.Format("Cannot set Workflow '{0}' for List '{1}'. No Template type backed up.", sTitle, list.Title);
                        return -1;
                    }
                    sTemplateId = SPEncode.HtmlDecode(sTemplateId);
                    try
                    {
                        spWorkFlowTemplate = list.ParentWeb.WorkflowTemplates.GetTemplateByBaseID(new Guid(sTemplateId));
                    }
                    catch (System.Exception exc)
                    {
                        errExceptionMsg = String.Format("Error getting template '{0}': {1}.", sTemplateId, exc.ToString());
                        return -1;
                    }
                }
                else
                {
                    sZField = string.Format("WorkFlow_{0}_Template", nIndx);
                    sTemplateId = (String)htCachedMetaData[sZField];
                    if (sTemplateId == null)
                    {
                        errExceptionMsg = String.Format("Cannot set Workflow '{0}' for List '{1}'. No Template type backed up.", sTitle, list.Title);
                        continue;
                    }
                    sTemplateId = SPEncode.HtmlDecode(sTemplateId);
                    try
                    {
                        spWorkFlowTemplate = list.ParentWeb.WorkflowTemplates.GetTemplateByName(sTemplateId, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (System.Exception exc)
                    {
                        errExceptionMsg = String.Format("Error getting template '{0}': {1}.", sTemplateId, exc.ToString());
                        return -1;
                    }
                }
                sZField = string.Format("WorkFlow_{0}_TaskListTitle", nIndx);
                sTaskList = (String)htCachedMetaData[sZField];
                if (sTaskList == null)
                {
                    errExceptionMsg = String.Format("Cannot set Workflow '{0}' for List '{1}'. No Task List backed up.", sTitle, list.Title);
                    return -1;
                }
                sTaskList = SPEncode.HtmlDecode(sTaskList);
                try
                {
                    // Task and history lists must already exist in the web under their backed-up
                    // titles. A missing one aborts the remaining workflows.
                    spTaskList = list.ParentWeb.Lists[sTaskList];
                }
                catch (System.Exception exc)
                {
                    errExceptionMsg = String.Format("Error getting task list '{0}': {1}.", sTaskList, exc.ToString());
                    return -1;
                }
                sZField = string.Format("WorkFlow_{0}_HistoryListTitle", nIndx);
                sHistoryList = (String)htCachedMetaData[sZField];
                if (sHistoryList == null)
                {
                    errExceptionMsg = String.Format("Cannot set Workflow '{0}' for List '{1}'. No History List backed up.", sTitle, list.Title);
                    return -1;
                }
                sHistoryList = SPEncode.HtmlDecode(sHistoryList);
                try
                {
                    spHistoryList = list.ParentWeb.Lists[sHistoryList];
                }
                catch (System.Exception exc)
                {
                    errExceptionMsg = String.Format("Error getting history list '{0}': {1}.", sHistoryList, exc.ToString());
                    return -1;
                }

                sZField = string.Format("WorkFlow_{0}_AssociationData", nIndx);
                assData = (String)htCachedMetaData[sZField];
                if (assData == null)
                {
                    assData = "";
                }
                else
                {
                    assData = SPEncode.HtmlDecode(assData);
                }

                try
                {
                    Microsoft.SharePoint.Workflow.SPWorkflowAssociation spWorkFlowAssociation;
                    spWorkFlowAssociation = SPWorkflowAssociation.CreateListAssociation(spWorkFlowTemplate, sTitle, spTaskList, spHistoryList);
                    sZField = string.Format("WorkFlow_{0}_AllowAsyncManualStart", nIndx);
                    sValue = (String)htCachedMetaData[sZField];
                    if (sValue != null)
                    {
                        if (sValue == "False")
                        {
                            spWorkFlowAssociation.AllowAsyncManualStart = false;
                        }
                        else
                        {
                            spWorkFlowAssociation.AllowAsyncManualStart = true;
                        }
                    }
                    sZField = string.Format("WorkFlow_{0}_AllowManual", nIndx);
                    sValue = (String)htCachedMetaData[sZField];
                    if (sValue != null)
                    {
                        if (sValue == "False")
                        {
                            spWorkFlowAssociation.AllowManual = false;
                        }
                        else
                        {
                            spWorkFlowAssociation.AllowManual = true;
                        }
                    }
                    sZField = string.Format("WorkFlow_{0}_AutoStartChange", nIndx);
                    sValue = (String)htCachedMetaData[sZField];
                    if (sValue != null)
                    {
                        if (sValue == "False")
                        {
                            spWorkFlowAssociation.AutoStartChange = false;
                        }
                        else
                        {
                            spWorkFlowAssociation.AutoStartChange = true;
                        }
                    }
                    sZField = string.Format("WorkFlow_{0}_AutoStartCreate", nIndx);
                    sValue = (String)htCachedMetaData[sZField];
                    if (sValue != null)
                    {
                        if (sValue == "False")
                        {
                            spWorkFlowAssociation.AutoStartCreate = false;
                        }
                        else
                        {
                            spWorkFlowAssociation.AutoStartCreate = true;
                        }
                    }
                    spWorkFlowAssociation.Description = sDescription;
                    // Association data that the template rejects is dropped. The association is
                    // still created.
                    try
                    {
                        spWorkFlowAssociation.AssociationData = assData;
                    }
                    catch (System.Exception exc)
                    { exc.ToString(); /* For debugging */ }

                    // Each association is saved as soon as it is built, so an error in a later
                    // workflow leaves the earlier ones in place.
                    list.AddWorkflowAssociation(spWorkFlowAssociation);
                    list.Update();
                }
                catch (System.Exception exc)
                {
                    errExceptionMsg = String.Format("Error assosiating Workflow '{0}' to list '{1}': {2}.", sTitle, list.Title, exc.ToString());
                    return -1;
                }
            }
            return 0;
        }

        protected int RestoreWorkflowAssociationWithDD(
            ref string errExceptionMsg,
            SPList list, string workflowAssociation)
        {
            int status = 0;
            try
            {
                // Returns 1, not 0, when the database path does not apply: no data, the default
                // marker, or the option switched off. SetSPWorkFlows then falls back to the
                // object-model path.
                if (workflowAssociation.Length == 0
                    || workflowAssociation.StartsWith(Constants.eDefaultValue)
                    || m_bDDRestoreWorkflowAssoc == false)
                    return 1;

                String listId = list.ID.ToString(); //listID
                String server = list.ParentWeb.Site.ContentDatabase.Server;
                String contentDatabaseName = list.ParentWeb.Site.ContentDatabase.Name;
                String siteId = list.ParentWeb.Site.ID.ToString();
                String webId = list.ParentWeb.ID.ToString();

                List<String> listOfTables = new List<String>();
                SQLQueries.loadTableInfo();

                SPSQLConnection.CSingletonSPSQLConnection con = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                String errMsg = "";
                // The connection is a singleton shared with InsertWorkFlowEntries and
                // DeleteWorkFlowAssociation. Those methods run their statements inside the
                // transaction begun here.
                bool ret = con.Connect(server, out errMsg);
                if (ret == false)
                {
                    errExceptionMsg = errMsg;
                    return -1;
                }

                // All inserts for the list run in one transaction, so a failing row leaves none of
                // the list's association rows behind.
                con.BeginTransaction(Constants.RESTORE_TRANSACTION_NAME);
                status = InsertWorkFlowEntries(list, workflowAssociation, ref errExceptionMsg);
                if (status < 0)
                {
                    con.RollBackTransaction();
                    return status;
                }

                con.CommitTransaction();
                con.releaseSqlConnection();
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                status = -1;
            }
            return status;
        }

        protected int DeleteWorkFlowAssociation(SPList list, String siteId, String Id,
            String workflowAssociation, ref String errExceptionMsg)
        {
            int status = 0;
            try
            {
                String listId = list.ID.ToString(); //listID
                String server = list.ParentWeb.Site.ContentDatabase.Server;
                String contentDatabaseName = list.ParentWeb.Site.ContentDatabase.Name;
                String webId = list.ParentWeb.ID.ToString();

                // Only well formed identifiers are put into the query
                Guid parsedId;
                if (!Guid.TryParse(Id, out parsedId))
                {
                    errExceptionMsg = "Invalid workflow association id";
                    return -1;
                }

                SPSQLConnection.CSingletonSPSQLConnection con = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                // The template takes the content database name, the association Id and the site
                // Id, in that order.
                String dropQuery = String.Format(SQLQueries.dropWorkFlowQuery, contentDatabaseName, Id, siteId);
                DataSet results = null;
                {
                    bool retVal = con.runQueryWithResults(dropQuery, out results);
                    if (retVal == false)
                    {
                        errExceptionMsg = "Failed to Delete existing table entries";
                        status = -1;
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                status = -1;
            }
            return status;
        }

        protected int InsertWorkFlowEntries(
            SPList list,
            String workflowAssociation,
            ref String errExceptionMsg)
        {

            int status = 0;
            System.IO.FileStream file = null;
            String sqlfile = SPRestore.INSERTDOCQUERYFILE;

            try
            {
                file = new System.IO.FileStream(sqlfile, System.IO.FileMode.Append);

                String listId = list.ID.ToString(); //listID
                String server = list.ParentWeb.Site.ContentDatabase.Server;
                String contentDatabaseName = list.ParentWeb.Site.ContentDatabase.Name;
                String siteId = list.ParentWeb.Site.ID.ToString();
                String webId = list.ParentWeb.ID.ToString();

                SPSQLConnection.CSingletonSPSQLConnection con = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();

                // Association data is split on newline, then splitQueryOutput splits each piece
                // into row lines. Empty lines and lines starting with a NUL character are skipped.
                foreach (String defaultLine in workflowAssociation.Split('\n'))
                {
                    if (defaultLine.Length == 0
                        || defaultLine.StartsWith("\0"))
                        continue;

                    String[] lines = splitQueryOutput(defaultLine);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        String tableName = "";
                        String line = lines[i];
                        if (line.Length == 0 || line.StartsWith("\0"))
                            continue;

                        List<string> attributesOrder = new List<string>();
                        Hashtable attributes = new Hashtable();
                        bool retval = getTableNameAndAttributes(line, ref tableName,
                            ref attributesOrder, ref attributes);

                        if (retval == false)
                        {
                            return -1;
                        }

                        //Get Id to Be deleted and remove id sites and dependencies
                        //delete it from requirements table
                        String Id = (String)attributes["Id"];
                        String SiteId = (String)attributes["SiteId"];
                        // A row backed up from another site collection aborts the whole insert.
                        // The comparison is exact and case-sensitive, so the stored SiteId must be
                        // in the same form as Guid.ToString() produces.
                        if (SiteId.CompareTo(siteId) != 0)
                        {
                            return -1;
                        }

                        // Before a WorkflowAssociation row is inserted, any row with the same Id
                        // is dropped. ListId and WebId are then rewritten to the target list and
                        // web. Those two go through the SQL base64 conversion, while SiteId is
                        // written as the plain GUID string. If a conversion fails, the backed-up
                        // value stays in the row.
                        if (tableName.ToLower() == "workflowassociation")
                        {
                            int iRetVal = DeleteWorkFlowAssociation(list, SiteId, Id,
                                workflowAssociation, ref errExceptionMsg);
                            if (iRetVal < 0)
                            {
                                return -1;
                            }

                            String uniqueListId = "";
                            String uniqueWebId = "";

                            if (
                                ConvertUniqueIdentifierToBase64(listId, ref uniqueListId, errExceptionMsg) == 0)
                                attributes["ListId"] = uniqueListId;
                            attributes["SiteId"] = siteId;
                            if (
                                ConvertUniqueIdentifierToBase64(webId, ref uniqueWebId, errExceptionMsg) == 0)
                                attributes["WebId"] = uniqueWebId;
                        }
                        else if (tableName.ToLower() == "workflow")
                        {
                            // Workflow rows take the target ids as plain GUID strings, with no
                            // conversion.
                            attributes["ListId"] = listId;
                            attributes["SiteId"] = siteId;
                            attributes["WebId"] = webId;
                        }

                        String updatedQuery = getInsertIntoQuery(contentDatabaseName, tableName, attributesOrder, attributes, line);
                        Byte[] avalue = new System.Text.UTF8Encoding(true).GetBytes(updatedQuery);

                        // Each generated statement is appended to the insert query file before it
                        // runs. The file therefore also lists the statement that failed.
                        file.Write(avalue, 0, avalue.Length);
                        DataSet result = null;
                        // Statements run one at a time on the shared connection. The first failure
                        // returns -1, and the caller rolls back the open transaction.
                        bool retVal = con.runQueryWithResults(updatedQuery, out result);
                        if (retVal == false)
                        {
                            errExceptionMsg = "Failed to Delete existing table entries";
                            status = -1;
                            return status;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                status = -1;
            }
            finally
            {
                // The query file is closed on every exit path, including the early returns.
                if (file != null)
                    file.Close();
            }
            return status;
        }

        protected int ConvertUniqueIdentifierToBase64(String id, ref String value, String errExceptionMsg)
        {
            int status = 0;

            // Returns -1 when the query fails. value is changed only when the query returns at
            // least one row.
            String newQuery = String.Format(SQLQueries.uniqueIdentifierToBase64, id);

            SPSQLConnection.CSingletonSPSQLConnection con = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
            DataSet query_determinedId = null;
            bool retVal = con.runQueryWithResults(newQuery, out query_determinedId);
            if (retVal == false)
            {
                errExceptionMsg = "Failed to Delete existing table entries";
                status = -1;
            }

            if (query_determinedId.Tables[0].Rows.Count > 0)
                value = query_determinedId.Tables[0].Rows[0][0].ToString();

            return status;
        }

        public override int RestorePrivileges(SPListItem item, XMLHelper xmlPrivileges)
        {
            try
            {
                // Handles the User Interface coming up with the strangest permission for a user
                XmlNode root = xmlPrivileges.GetRootNode();
                XmlNodeList ndListPermissions = root.SelectNodes("Permissions/SPRoleAssignment");

                // Breaking inheritance with true copies the parent's assignments. The pruning pass
                // below then removes the copied ones that the backup does not contain.
                if (item.HasUniqueRoleAssignments == false)
                {
                    item.BreakRoleInheritance(true);
                }

                Hashtable hashMemberNames = new Hashtable();
                SPRoleAssignmentCollection spAssignments = item.RoleAssignments;
                // Existing assignments are keyed by member name, exact case. Only the first
                // assignment per name is kept for matching.
                foreach (SPRoleAssignment elem in spAssignments)
                {
                    if (hashMemberNames.ContainsKey(elem.Member.Name) == false)
                        hashMemberNames.Add(elem.Member.Name, elem); // Hashing for faster performance
                }
                SPRoleDefinition spRD = null;
                bool bRAMatched = false;
                foreach (XmlNode ndRoleAssignment in ndListPermissions)
                {
                    // Newly added user should be inserted as User not as a Group 
                    // Declaring within the loop to avoid previously added user for next iteration
                    bool bNewUserAdded = false;

                    string sOwnerName = ndRoleAssignment.Attributes["Name"].Value;
                    SPRoleAssignment spRA = null;
                    if (hashMemberNames.ContainsKey(sOwnerName) == true)
                    {
                        spRA = (SPRoleAssignment)hashMemberNames[sOwnerName];
                    }
                    else
                    {
                        // A principal not yet on the item is resolved as a site group first. It
                        // then falls back to a site user whose display name matches
                        // case-insensitively. Principals found in neither place are skipped, not
                        // created.
                        SPPrincipal member = null;
                        try
                        {
                            member = item.ParentList.ParentWeb.SiteGroups[sOwnerName];
                            bNewUserAdded = true;
                        }
                        catch
                        {
                            try
                            {
                                bool foundUser = false;
                                foreach (SPUser user in item.ParentList.ParentWeb.SiteUsers)
                                {
                                    if (user.Name.ToLower() == sOwnerName.ToLower())
                                    {
                                        member = user;
                                        bNewUserAdded = true;
                                        foundUser = true;
                                        break;
                                    }
                                }
                                if (foundUser == false)
                                {
                                    continue; //Ignore this group or user and try with others
                                }
                            }
                            catch
                            {
                                continue;   //Try Next Group or User
                            }
                        }
                        if (member == null)
                            continue;
                        spRA = new SPRoleAssignment(member);
                    }

                    XmlNodeList ndRoleDefinitions = ndRoleAssignment.ChildNodes;
                    bRAMatched = false;
                    foreach (XmlNode ndRole in ndRoleDefinitions)
                    {
                        string sRDName = ndRole.Attributes["Name"].Value;
                        if (sRDName == null || sRDName.Length == 0)
                        {
                            continue;
                        }
                        // Limited Access is never bound from the backup.
                        if (sRDName.ToUpper() == "LIMITED ACCESS")   //Get Rid of limited access
                        {
                            continue;
                        }

                        // GetSPRoleDefinition returns non-zero when the definition is not yet
                        // bound to this assignment. Only then is it looked up among the web's
                        // definitions and added, which keeps bindings from being duplicated.
                        if (GetSPRoleDefinition(sRDName, spRA, ref spRD) != 0)
                        {
                            if (GetSPRoleDefinition(sRDName, item.ParentList.ParentWeb.RoleDefinitions, ref spRD) == 0)
                            {
                                spRA.RoleDefinitionBindings.Add(spRD);
                                bRAMatched = true;
                            }
                        }
                    }

                    if (bRAMatched)
                    {
                        // A new assignment is added to the item. An existing one only needs
                        // Update, since its bindings changed in place.
                        if (bNewUserAdded)
                        {
                            item.RoleAssignments.Add(spRA);
                        }
                        else
                        {
                            spRA.Update();
                        }
                    }
                }

                int ndListCount = 0;
                bool bIsNodeFound = true;
                int raCounter = spAssignments.Count;
                // Pruning pass. Every backed-up assignment has been applied, so now drop what the
                // backup does not list. Removing an entry shifts the collection's indices and
                // breaks the foreach. Each pass therefore removes at most one assignment, or one
                // binding, and starts over. The loop ends once the live count is no larger than
                // the backup count. raCounter also bounds it by the number of assignments that
                // existed when the pass began. Example: 5 live assignments and 3 backup nodes need
                // at least two passes, each removing one member that the backup does not name.
                do
                {
                    ndListCount = 0;
                    bIsNodeFound = true;
                    foreach (SPRoleAssignment spRA in spAssignments)
                    {
                        bIsNodeFound = true;
                        foreach (XmlNode ndRoleAssignment in ndListPermissions)
                        {
                            if (ndRoleAssignment.Attributes["Name"].Value == spRA.Member.Name)
                            {
                                bIsNodeFound = false; // found it so no need to remove, as node is found
                                XmlNodeList ndRoleDefinitions = ndRoleAssignment.ChildNodes;
                                int rdCounter = spRA.RoleDefinitionBindings.Count;
                                // Removes bindings that the backup does not list for this member,
                                // one per pass, because Remove(count1) shifts the later bindings
                                // down. rdCounter counts down with each removal, so the loop stops
                                // once the binding count reaches the number of backup role nodes.
                                do
                                {
                                    bool bIsRDNodeFound = true; //assume the xml node doesnt exist in RoleDefBindings that we read

                                    int count1;
                                    for (count1 = 0; count1 < spRA.RoleDefinitionBindings.Count; count1++)    //Store the count before coz the counter value decreases later
                                    {

                                        SPRoleDefinition spBoundRD = spRA.RoleDefinitionBindings[count1];
                                        foreach (XmlNode ndRoleDefinition in ndRoleDefinitions)
                                        {

                                            string roldDefName = ndRoleDefinition.Attributes["Name"].Value;

                                            if (roldDefName == null || roldDefName.Length == 0)
                                            {
                                                bIsRDNodeFound = false;
                                            }
                                            else
                                            {


                                                bIsRDNodeFound = true; //assume the xml node doesnt exist in RoleDefBindings that we read
                                                // The backup stores role definition names
                                                // HTML-encoded, so the live name is encoded before
                                                // comparing. The comparison is exact and
                                                // case-sensitive.
                                                if (roldDefName.CompareTo(SPEncode.HtmlEncode(spBoundRD.Name)) == 0)
                                                {
                                                    bIsRDNodeFound = false;
                                                    break;
                                                }
                                            }
                                        }


                                        //if xml pDef not found in the RoleDefBinds collection already present in SPRoleAssignment remove from spRA
                                        if (bIsRDNodeFound == true)
                                        {
                                            rdCounter--;
                                            spRA.RoleDefinitionBindings.Remove(count1);
                                            spRA.Update();
                                            break;
                                        }
                                    }   // for loop to go over the pDefList in RoleDefBindings
                                    if (spRA.RoleDefinitionBindings.Count <= ndRoleDefinitions.Count)
                                        break;
                                } while (rdCounter > ndRoleDefinitions.Count);
                                break;
                            }
                        }
                        if (bIsNodeFound == true)
                        {
                            raCounter--;
                            // Removes by position. ndListCount counts the assignments already kept
                            // in this pass, so it is the index of the current one.
                            spAssignments.Remove(ndListCount);
                            break;
                        }
                        ndListCount++;

                    }
                } while (spAssignments.Count > ndListPermissions.Count && raCounter > ndListPermissions.Count);

                // Just to make sure that the permissions will be persisted
                if (bRAMatched)
                {
                    // Versioning is switched off around this Update and switched back on in
                    // finally, so the permission change is written without adding a version.
                    bool oldMinorVersioning = item.ParentList.EnableVersioning;
                    try
                    {
                        if (oldMinorVersioning)
                            item.ParentList.EnableVersioning = false;

                        item.Update();
                    }
                    finally
                    {
                        if (oldMinorVersioning)
                            item.ParentList.EnableVersioning = true;
                    }

                }
            }
            catch (Exception ex)
            {


                string dbg = "Failed to restore item Permissions with error: ";

                if (ex.Message != null)
                {
                    dbg += ex.Message;
                }

                if (ex.StackTrace != null)
                {
                    dbg += ex.StackTrace;
                }

                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                EvEventLogger.Instance.DebugLvl(2, mName, dbg);
            }
            // Failures are logged, and the method still returns 0, so callers cannot tell a
            // partial permission restore from a full one.
            return 0;
        }

        public override int RestorePrivileges(SPList list, XmlNodeList assignments)
        {
            try
            {
                if (list.HasUniqueRoleAssignments == false)
                {
                    list.BreakRoleInheritance(true);
                }

                // Same flow as the item overload, except member names are lower-cased on both
                // sides, so matching here ignores case.
                Hashtable hashMemberNames = new Hashtable();
                SPRoleAssignmentCollection spAssignments = list.RoleAssignments;
                String email = null;
                foreach (SPRoleAssignment elem in spAssignments)
                {
                    email = elem.Member.Name.ToLower();
                    if (hashMemberNames.ContainsKey(email) == false)
                        hashMemberNames.Add(email, elem); // Hashing for faster performance
                }
                SPRoleDefinition spRD = null;
                bool bRAMatched = false;
                foreach (XmlNode ndRoleAssignment in assignments)
                {
                    // Newly added user should be inserted as User not as a Group 
                    // Declaring within the loop to avoid previously added user for next iteration
                    bool bNewUserAdded = false;

                    // Lower-cased to match the keys built above. The same lower-cased name is then
                    // used for the group lookup.
                    String sOwnerName = ndRoleAssignment.Attributes["Name"].Value.ToLower();
                    SPRoleAssignment spRA = null;
                    if (hashMemberNames.ContainsKey(sOwnerName) == true)
                    {
                        spRA = (SPRoleAssignment)hashMemberNames[sOwnerName];
                    }
                    else
                    {
                        SPPrincipal member = null;
                        try
                        {
                            member = list.ParentWeb.SiteGroups[sOwnerName];
                            bNewUserAdded = true;
                        }
                        catch
                        {
                            try
                            {
                                bool foundUser = false;
                                foreach (SPUser user in list.ParentWeb.SiteUsers)
                                {
                                    if (user.Name.ToLower() == sOwnerName.ToLower())
                                    {
                                        member = user;
                                        bNewUserAdded = true;
                                        foundUser = true;
                                        break;
                                    }
                                }
                                if (foundUser == false)
                                {
                                    continue; //Ignore this group or user and try with others
                                }
                            }
                            catch
                            {
                                continue;   //Try Next Group or User
                            }
                        }
                        if (member == null)
                            continue;
                        spRA = new SPRoleAssignment(member);
                    }

                    XmlNodeList ndRoleDefinitions = ndRoleAssignment.ChildNodes;
                    bRAMatched = false;
                    foreach (XmlNode ndRole in ndRoleDefinitions)
                    {
                        String sRDName = ndRole.Attributes["Name"].Value;
                        if (sRDName == null || sRDName.Length == 0)
                        {
                            continue;
                        }
                        if (sRDName.ToUpper() == "LIMITED ACCESS")   //Get Rid of limited access
                        {
                            continue;
                        }

                        if (GetSPRoleDefinition(sRDName, spRA, ref spRD) != 0)
                        {
                            if (GetSPRoleDefinition(sRDName, list.ParentWeb.RoleDefinitions, ref spRD) == 0)
                            {
                                spRA.RoleDefinitionBindings.Add(spRD);
                                bRAMatched = true;
                            }
                        }
                    }

                    if (bRAMatched)
                    {
                        if (bNewUserAdded)
                        {

                            list.RoleAssignments.Add(spRA);
                        }
                        else
                        {
                            spRA.Update();
                        }
                    }
                }

                //Positve Check
                int ndListCount = 0;
                bool bIsNodeFound = true;
                int raCounter = spAssignments.Count;
                do
                {
                    ndListCount = 0;
                    bIsNodeFound = true;
                    foreach (SPRoleAssignment spRA in spAssignments)
                    {
                        bIsNodeFound = true;
                        foreach (XmlNode ndRoleAssignment in assignments)
                        {
                            // Case-insensitive here, unlike the item overload, to match the keys
                            // built above.
                            if (ndRoleAssignment.Attributes["Name"].Value.ToLower() == spRA.Member.Name.ToLower())
                            {
                                bIsNodeFound = false;
                                XmlNodeList ndRoleDefinitions = ndRoleAssignment.ChildNodes;
                                int rdCounter = spRA.RoleDefinitionBindings.Count;
                                do
                                {
                                    bool bIsRDNodeFound = true;
                                    //Now run thru the spRA role defs
                                    int count1;
                                    for (count1 = 0; count1 < spRA.RoleDefinitionBindings.Count; count1++)
                                    {
                                        SPRoleDefinition spBoundRD = spRA.RoleDefinitionBindings[count1];
                                        foreach (XmlNode ndRoleDefinition in ndRoleDefinitions)
                                        {
                                            String roldDefName = ndRoleDefinition.Attributes["Name"].Value;
                                            if (roldDefName == null || roldDefName.Length == 0)
                                            {
                                                bIsRDNodeFound = false;
                                            }
                                            else
                                            {
                                                bIsRDNodeFound = true;
                                                if (roldDefName.CompareTo(SPEncode.HtmlEncode(spBoundRD.Name)) == 0)
                                                {
                                                    bIsRDNodeFound = false;
                                                    break;
                                                }
                                            }
                                        }

                                        if (bIsRDNodeFound == true)
                                        {
                                            rdCounter--;
                                            spRA.RoleDefinitionBindings.Remove(count1);
                                            spRA.Update();
                                            break;
                                        }
                                    }
                                    if (spRA.RoleDefinitionBindings.Count <= ndRoleDefinitions.Count)
                                        break;
                                } while (rdCounter > ndRoleDefinitions.Count);
                                break;
                            }
                        }
                        if (bIsNodeFound == true)
                        {
                            raCounter--;
                            spAssignments.Remove(ndListCount);
                            break;
                        }
                        ndListCount++;

                    }
                } while (spAssignments.Count > assignments.Count && raCounter > assignments.Count);
            }
            catch (Exception ex)
            {
                string dbg = "Failed to restore list Permissions with error: ";

                if (ex.Message != null)
                {
                    dbg += ex.Message;
                }

                if (ex.StackTrace != null)
                {
                    dbg += ex.StackTrace;
                }

                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                EvEventLogger.Instance.DebugLvl(2, mName, dbg);
            }
            return 0;
        }

        public override int RestorePrivileges(SPWeb web, XmlNodeList assignments)
        {
            SPRoleDefinitionCollection rdc = web.RoleDefinitions;
            SPRoleAssignmentCollection rac = web.RoleAssignments;
            // Web permissions are applied only when the web already has unique permissions. An
            // inheriting web is left untouched.
            if (web.HasUniquePerm)
            {
                web.AllowUnsafeUpdates = true;
                bool bNewUserAdded = true;
                try
                {
                    foreach (XmlNode ndRoleAssignment in assignments)
                    {
                        String sOwnerName = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["Name"].Value);
                        String sOwnerTitle = null;
                        String sOwnerIsUser = null;
                        // A node carrying OwnerTitle and OwnerIsUser describes a group assignment.
                        // A node without them is a direct user assignment, and its attributes are
                        // read from UserName, UserEmail and UserNotes instead.
                        try
                        {
                            sOwnerTitle = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["OwnerTitle"].Value);
                            sOwnerIsUser = ndRoleAssignment.Attributes["OwnerIsUser"].Value;
                            bNewUserAdded = true;
                        }
                        catch
                        {
                            bNewUserAdded = false;
                        }
                        if (bNewUserAdded == false)
                        {
                            String sName = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["UserName"].Value);
                            String sEmail = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["UserEmail"].Value);
                            String sDescription = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["UserNotes"].Value);
                            SPUser spNewUser = null;
                            try
                            {
                                spNewUser = web.EnsureUser(sOwnerName);
                                SPRoleAssignment roleAssignment = new SPRoleAssignment(spNewUser);
                                SPRoleDefinitionBindingCollection bindings = roleAssignment.RoleDefinitionBindings;
                                XmlNodeList ndRoleDefinitions = ndRoleAssignment.ChildNodes;
                                // A user whose only backed-up role is Limited Access, or who has
                                // none, is given Read. The assignment then has at least one
                                // binding to add.
                                if (ndRoleDefinitions.Count == 0 || 
                                    (ndRoleDefinitions.Count == 1 && ndRoleDefinitions[0].Attributes["Name"].Value == "Limited Access"))
                                {
                                    try
                                    {
                                        bindings.Add(rdc["Read"]);
                                    } 
                                    catch { }
                                }

                                foreach (XmlNode ndRoleDefinition in ndRoleDefinitions)
                                {
                                    String sPDefName = SPEncode.HtmlDecode(ndRoleDefinition.Attributes["Name"].Value);
                                    if (sPDefName != null && sPDefName.Length != 0)
                                    {
                                        try
                                        {
                                            bindings.Add(rdc[sPDefName]);
                                        }
                                        catch { }
                                    }
                                }
                                try { rac.Add(roleAssignment); }
                                catch { }

                                continue;
                            }
                            catch (Exception exc)
                            {
                                String dbg = "";

                                dbg += "User Permissions Failed [" + sOwnerName + "] " + exc.Message;
                                if (exc.InnerException != null)
                                {
                                    dbg += exc.InnerException;
                                }
                                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                                EvEventLogger.Instance.DebugLvl(1, mName, dbg);
                                continue;
                            }
                        }

                        //Get the group this user was a part of
                        SPPrincipal owner = null;
                        // The group owner is looked up as a user or a group, depending on
                        // OwnerIsUser. If that lookup fails, the current user becomes the owner.
                        try
                        {
                            if (sOwnerIsUser.ToLower() == "true")
                            {
                                owner = web.AllUsers[sOwnerTitle];
                            }
                            else
                            {
                                owner = web.SiteGroups[sOwnerTitle];
                            }
                        }
                        catch
                        {
                            owner = web.CurrentUser;
                        }

                        String sGroupDescription = "";
                        try
                        {
                            sGroupDescription = SPEncode.HtmlDecode(ndRoleAssignment.Attributes["Description"].Value);
                        }
                        catch { }
                        SPGroup group = EnsureGroup(web, owner, sOwnerName, sGroupDescription);
                        SPRoleAssignment ra = new SPRoleAssignment(group);
                        SPRoleDefinitionBindingCollection bds = ra.RoleDefinitionBindings;
                        XmlNodeList ndRoleDefs = ndRoleAssignment.ChildNodes;
                        bool bNewSPRoleDefBindingFound = false;
                        // A child node with a BasePermissions attribute is a role definition to
                        // bind to the group. Any other child is a member user, which is created in
                        // AllUsers when unknown and then added to the group.
                        foreach (XmlNode ndNewRoleDef in ndRoleDefs)
                        {
                            try
                            {
                                String sBasePermissions = ndNewRoleDef.Attributes["BasePermissions"].Value;
                                bNewSPRoleDefBindingFound = true;
                            }
                            catch
                            {
                                bNewSPRoleDefBindingFound = false;
                            }
                            if (bNewSPRoleDefBindingFound == true)
                            {
                                String sPerDefName = SPEncode.HtmlDecode(ndNewRoleDef.Attributes["Name"].Value);
                                if (sPerDefName != null && sPerDefName.Length != 0)
                                {
                                    try
                                    {
                                        bds.Add(rdc[sPerDefName]);
                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                try
                                {
                                    String sUserLoginName = SPEncode.HtmlDecode(ndNewRoleDef.Attributes["Name"].Value);
                                    String sUsrName = SPEncode.HtmlDecode(ndNewRoleDef.Attributes["Title"].Value);
                                    String sUsrEmail = SPEncode.HtmlDecode(ndNewRoleDef.Attributes["Email"].Value);
                                    String sUserDescription = SPEncode.HtmlDecode(ndNewRoleDef.Attributes["Notes"].Value);
                                    try
                                    {
                                        SPUser spUser = web.AllUsers[sUserLoginName];
                                    }
                                    catch (System.Exception exc)
                                    {
                                        try
                                        {
                                            web.AllUsers.Add(sUserLoginName, sUsrEmail, sUsrName, sUserDescription);
                                            web.Update();
                                        }
                                        catch (System.Exception exc1)
                                        {
                                            String dbg = "";

                                            dbg += "Failed to add User [" + sUserLoginName + "] " + exc1.Message;
                                            if (exc.InnerException != null)
                                            {
                                                dbg += exc.InnerException;
                                            }
                                            MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                                            String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                                            EvEventLogger.Instance.DebugLvl(1, mName, dbg);
                                            continue;
                                        }

                                    }
                                    try
                                    {
                                        group.AddUser(web.AllUsers[sUserLoginName]);
                                    }
                                    catch (System.Exception exc1)
                                    {
                                        String dbg = "";

                                        dbg += "Failed to add User in Group [" + sUserLoginName + "] " + exc1.Message;
                                        if (exc1.InnerException != null)
                                        {
                                            dbg += exc1.InnerException;
                                        }
                                        MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                                        String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                                        EvEventLogger.Instance.DebugLvl(1, mName, dbg);

                                    }

                                    group.Update();
                                }
                                catch { }
                            }
                        }
                        // Adding the group's assignment is attempted even when none of its role
                        // definitions resolved. Any failure is ignored.
                        try { rac.Add(ra); }
                        catch { }
                    }
                }
                catch (System.Exception exc1)
                {
                    string dbg = "";
                    dbg = "Failed to add the permission";
                    dbg += exc1.ToString();
                    MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                    String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                    EvEventLogger.Instance.DebugLvl(1, mName, dbg);
                }
            }
            return 0;
        }

        private int GetSPRoleDefinition(String sName, SPRoleAssignment spRA2, ref SPRoleDefinition spRD2)
        {
            // Returns 0 and sets spRD2 when the encoded name is already bound to spRA2. Otherwise
            // returns -1 and leaves spRD2 null.
            spRD2 = null;
            foreach (SPRoleDefinition pDef2 in spRA2.RoleDefinitionBindings)
            {
                if (sName.CompareTo(SPEncode.HtmlEncode(pDef2.Name)) == 0)
                {
                    spRD2 = pDef2;
                    return 0;
                }
            }

            return -1;
        }

        private SPGroup EnsureGroup(SPWeb web, SPMember ownr, String name, String description)
        {
            // first we need to see if the group exists
            SPGroupCollection grps = web.SiteGroups;
            SPGroup grp = null;
            String grpName = name;
            bool bGrpFound = true;
            // The indexer throws when the group is absent. In that case the group is created with
            // the given owner and no default user, then fetched again.
            try { grp = grps[grpName]; }
            catch { bGrpFound = false; }	// if group isn't found, grp result is undefined.
            if (bGrpFound == false)
            {
                grps.Add(grpName, ownr, null, description);
                grp = grps[grpName];
            }
            return grp;
        }

        private int GetSPRoleDefinition(String sName, SPRoleDefinitionCollection coll, ref SPRoleDefinition spRD2)
        {
            // Same encoded, case-sensitive comparison as the assignment overload, but over a whole
            // definition collection.
            spRD2 = null;
            foreach (SPRoleDefinition pDef2 in coll)
            {
                if (sName.CompareTo(SPEncode.HtmlEncode(pDef2.Name)) == 0)
                {
                    spRD2 = pDef2;
                    return 0;
                }
            }

            return -1;
        }

        /// <summary>
        /// Enables or disables minor versions on the document library.
        /// </summary>
        /// <param name="docLib"></param>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        protected override int SetMinorVersionUpdate(SPDocumentLibrary docLib, bool bEnable)
        {
            try
            {
                // Update runs only when the setting actually changes. Errors are ignored and 0 is
                // always returned.
                if (docLib.EnableMinorVersions != bEnable)
                {

                    docLib.EnableMinorVersions = bEnable;
                    docLib.Update();
                }
            }
            catch
            { }

            return 0;
        }

        /// <summary>
        /// Check if virtual server (web application) supports MOSS 2007 or not
        /// </summary>
        /// <param name="sVirtualServer">URL to check in the plan</param>
        /// <returns>true if 2007 Server, false otherwise</returns>
        public override bool Is2007VirtualServer(string sVirtualServer)
        {
            SPWebApplicationCollection webApps = SPWebService.ContentService.WebApplications;
            foreach (SPWebApplication webApp in webApps)
            {
                // Central administration and web applications without site collections are
                // ignored.
                if ((webApp.IsAdministrationWebApplication == false) && (webApp.Sites.Count > 0))
                {
                    string strVS = webApp.GetResponseUri(SPUrlZone.Default).ToString();
                    // The default-zone response URI must match exactly, including case and any
                    // trailing slash.
                    if (strVS.CompareTo(sVirtualServer) == 0)
                    {
                        return true;
                    }

                }
            }

            return false;
        }

		protected override int SetListItemProperty(SPListItem spListItem, string Field, string strListItemFieldType, string Value, string strFieldInternalName)
        {
            int ret = 0;
            // An empty internal name falls back to the display name, which is then used as the
            // field key.
            if (strFieldInternalName == null || strFieldInternalName == "")
            {
                strFieldInternalName = Field;
            }
            try
            {
                switch (strListItemFieldType)
                {
                    case ("ContentTypeId"):
                        spListItem["ContentTypeId"] = new SPContentTypeId(Value);
                        break;
                    case ("UserMulti"):
                        {
                            // Multi-user values are written only when the backed-up item came from
                            // version 3. For any other version the field is left unset.
                            if (m_ItemSPVersion != 3)
                            {
                                break;
                            }
                            SPFieldUserValueCollection userValueCollection = new SPFieldUserValueCollection();
                            // Tokens are split on ';'. Only tokens beginning with '#' carry a
                            // name, and numeric ones, which are IDs, are skipped. Example:
                            // "1;#alice;#2;#Team" yields the names "alice" and "Team".
                            StringTokenizer tokens = new StringTokenizer(Value, ";");
                            while (tokens.hasMoreTokens())
                            {
                                string strCurrentToken = "";
                                try
                                {
                                    // Changed to handle runtime exceptions
                                    String nextVal = tokens.nextToken();
                                    if (nextVal[0] == '#')
                                    {
                                        strCurrentToken = nextVal.Substring(1);
                                    }

									int result = 0;
                                    if (strCurrentToken != "" && !int.TryParse(strCurrentToken, out result))
                                    {
                                        // Take only User Names after ensure the user
                                        SPUser spUser1 = m_otherList.ParentWeb.EnsureUser(strCurrentToken);
                                        userValueCollection.Add(new SPFieldUserValue(m_otherList.ParentWeb, spUser1.ID, spUser1.Name));
                                    }
                                }
                                catch (Exception e)
                                {
                                    ManagedLogging.EvEventLogger.Instance.Debug(0, "Failed for User: {0}", strCurrentToken);
                                    ManagedLogging.EvEventLogger.Instance.Debug(0, "Message: {0}", e.ToString());
                                    try
                                    {
                                        SPGroup spGroup = m_otherList.ParentWeb.SiteGroups[strCurrentToken];
                                        userValueCollection.Add(new SPFieldUserValue(m_otherList.ParentWeb, spGroup.ID, spGroup.Name));
                                    }
                                    catch { }

                                }
                            }
                            // The field is overwritten only when at least one user or group
                            // resolved, so an all-unresolved value leaves the existing value in
                            // place.
                            if (userValueCollection.Count > 0)
                            {
                                spListItem[strFieldInternalName] = userValueCollection;
                            }
                            break;
                        }
                    case ("Lookup"):
                        // as per old behaviour.. we want to ignore the failure and proceed.
                        try
                        {
                            // Lookup values have the form "id;#text", and only the id before ";#"
                            // is written. Example: "5;#My Post" sets 5.
                            int colonposn = Value.IndexOf(";#");
                            if (m_otherList.BaseTemplate == SPListTemplateType.Comments && String.Compare(strFieldInternalName, "PostTitle", true) == 0)
                            {
                                // A comment's PostTitle is remapped to the target post's id. If
                                // the post has not been restored yet, this item's id is queued
                                // under the post title. RestoreOtherListItem then fixes the lookup
                                // once that post is restored.
                                if (GetItemIdWithTitle(ref Value, GenericMOSSGlobalListName.ePosts) == false)
                                {
                                    // There is a possibility that the post under which comments are there
                                    // might be restored after. So we have to restore lookup value later.
                                    string postTitle = Value.Substring(colonposn + 2);
                                    // The second condition takes care of multiple comments associated with the same post
                                    if (m_htCommentsLookupFieldValues.ContainsKey(postTitle))
                                    {
                                        // Several comments on the same post are kept as one
                                        // ';'-separated id list.
                                        string newval = (string)m_htCommentsLookupFieldValues[postTitle] + ";" + spListItem.ID.ToString();
                                        m_htCommentsLookupFieldValues[postTitle] = newval;
                                    }
                                    else
                                        m_htCommentsLookupFieldValues.Add(postTitle, spListItem.ID.ToString());
                                }
                                // GetItemIdWithTitle may have rewritten Value, so the delimiter
                                // position is found again.
                                colonposn = Value.IndexOf(";#");
                            }
                            else if (m_otherList.BaseTemplate == SPListTemplateType.Posts &&
                                String.Compare(strFieldInternalName, "PostCategory", true) == 0)
                            {
                                // The second argument represents the list to be searched. We may change it when dealing
                                // with Category Hierarchy feature introduced in soleares sp2.
                                // It is better to return true rather than false to benefit the caller.
                                if (GetItemIdWithTitle(ref Value, GenericMOSSGlobalListName.eCategories) == false)
                                {
                                    MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                                    String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                                    ManagedLogging.EvEventLogger.Instance.DebugLvl(1, mName, "Failed to update Blog Category for Item: {0}",
                                        spListItem.Name);
                                }
                                colonposn = Value.IndexOf(";#");
                            }
                            else if (Value.EndsWith(";"))
                                // This condition takes care of the case where the lookup field contains just the id and the last character will be a
                                // lookup delimiter. For this scenario we MUST remove the delimiter, if not the setitem will fail.
                            {
                                // A value of just "7;" sets id 7. A value with neither delimiter
                                // is not written at all.
                                colonposn = Value.IndexOf(";");
                            }

                            if (colonposn > -1)
                            {
                                int ID = Int32.Parse(Value.Substring(0, colonposn));
                                spListItem[strFieldInternalName] = ID;
                            }
                        }
                        catch (Exception exc)
                        {
                            MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                            String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(1, mName, exc.ToString());
                        }
                        break;

                    case ("TaxonomyFieldType"):
                        {
                            // Taxonomy values go to UpdateTaxonomyField, which does nothing in
                            // this class.
                            UpdateTaxonomyField(spListItem, Field, strFieldInternalName, Value);
                            break;
                        }

                    default:
                        {
                            ret = base.SetListItemProperty(spListItem, Field, strListItemFieldType, Value, strFieldInternalName);
                            break;
                        }
                }
            }
            catch(System.Exception)
            {
                ret = -1;
            }
            return ret;
        }

        protected override void SetRegionalSettings(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref SPWeb web)
        {
            try
            {
                // Base settings are applied first. Any failure sets the message and is rethrown to
                // the caller.
                base.SetRegionalSettings(ref errExceptionMsg, ref htCachedMetaData, ref web);

                string sValue = "";

                sValue = (String)htCachedMetaData["AlternateCalendarType"];
                if (sValue != null)
                {
                    web.RegionalSettings.AlternateCalendarType = Convert.ToInt16(sValue);
                }

                sValue = (String)htCachedMetaData["FirstDayOfWeek"];
                if (sValue != null)
                {
                    web.RegionalSettings.FirstDayOfWeek = Convert.ToUInt32(sValue);
                }

                sValue = (String)htCachedMetaData["FirstWeekOfYear"];
                if (sValue != null)
                {
                    web.RegionalSettings.FirstWeekOfYear = Convert.ToInt16(sValue);
                }

                sValue = (String)htCachedMetaData["ShowWeeks"];
                if (sValue != null)
                {
                    // Only the exact string "True" turns weeks on. Any other present value turns
                    // them off.
                    web.RegionalSettings.ShowWeeks = (sValue == "True") ? true : false;
                }

                sValue = (String)htCachedMetaData["WorkDayEndHour"];
                if (sValue != null)
                {
                    web.RegionalSettings.WorkDayEndHour = Convert.ToInt16(sValue);
                }

                sValue = (String)htCachedMetaData["WorkDays"];
                if (sValue != null)
                {
                    web.RegionalSettings.WorkDays = Convert.ToInt16(sValue);
                }

                sValue = (String)htCachedMetaData["WorkDayStartHour"];
                if (sValue != null)
                {
                    web.RegionalSettings.WorkDayStartHour = Convert.ToInt16(sValue);
                }
            }
            catch (System.Exception exc)
            {
                string tempMsg = string.Format("Error Restoring V3 Regional Settings properties for Web.\n\n");
                errExceptionMsg = tempMsg + exc.ToString();
                throw exc;
            }

            return;
        }
        protected override void CreateDicussionBoardItem(bool bTopic, string sDisplayName, out SPListItem spListItem)
        {
            if (bTopic)
            {
                spListItem = SPUtility.CreateNewDiscussion(m_otherList.Items, sDisplayName);
            }
            else
            {
                SPListItem parentItem = null;
                // The reply goes under the last topic folder whose title matches, since the loop
                // does not stop at the first.
                foreach (SPListItem folderItem in m_otherList.Folders)
                {
                    if (sDisplayName == folderItem.Title)
                    {
                        parentItem = folderItem;
                    }
                }
                spListItem = SPUtility.CreateNewDiscussionReply(parentItem);
            }
            return;
        }

        protected override bool RestoreDocLibForceCheckout(ref SPList list)
        {

            // For V3
            try
            {
                // Force checkout is only ever turned on here, never off.
                if (list.ForceCheckout != true)
                {
                    list.ForceCheckout = true;
                    list.Update();
                }
            }
            catch (System.Exception exc)
            {
                string tempMsg = string.Format("Error Restoring Force checkout property of list.\n\n");
                throw exc;
            }

            return true;
        }

        protected override bool SetWebNavigationProperties(ref SPWeb oWeb, ref Hashtable htCachedMetaData, ref string sErrException)
        {
            try
            {
                // web navigation properties would have to be set only if the feature was activated
                // earlier.
                string sValue = (String)htCachedMetaData["WebNavigationProperties"];
                // Navigation is restored only when the backup recorded navigation properties.
                if (sValue != null && sValue == "True")
                {
                    sValue = (String)htCachedMetaData["InParentQuickLaunch"];
                    if (sValue != null && sValue == "True")
                    {
                        SPNavigationNodeCollection oNavQuickLaunch;
                        oNavQuickLaunch = oWeb.ParentWeb.Navigation.QuickLaunch;

                        sValue = (String)htCachedMetaData["QuickLaunchIsHeader"];
                        if (sValue == "True")
                        {
                            String strTitle = (String)htCachedMetaData["QuickLaunchTitle"];

                            bool isExternal = false;
                            if (((string)htCachedMetaData["QuickLaunchIsExternal"] == "True"))
                            {
                                isExternal = true;
                            }
                            else
                            {
                                isExternal = false;
                            }

                            bool isVisible = false;
                            if (((string)htCachedMetaData["QuickLaunchIsVisible"] == "True"))
                            {
                                isVisible = true;
                            }
                            else
                            {
                                isVisible = false;
                            }

                            SPNavigationNode oTempNavigationNode;
                            // The node points at the web's default.aspx. AddAsLast appends it
                            // without checking for an existing node of the same title.
                            oTempNavigationNode = new SPNavigationNode(strTitle, oWeb.ServerRelativeUrl + "/default.aspx", isExternal);
                            oTempNavigationNode = oNavQuickLaunch.AddAsLast(oTempNavigationNode);
                            oTempNavigationNode.IsVisible = isVisible;
                            oTempNavigationNode.Update();
                        }
                        else
                        {
                            String strHeaderTitle = (String)htCachedMetaData["QuickLaunchHeaderTitle"];
                            // The entry goes under the first quick launch header whose title
                            // matches. With no match, nothing is added.
                            foreach (SPNavigationNode quickNode in oNavQuickLaunch)
                            {
                                if (quickNode.Title == strHeaderTitle)
                                {
                                    String strTitle = (String)htCachedMetaData["QuickLaunchTitle"];

                                    bool isExternal = false;
                                    if (((string)htCachedMetaData["QuickLaunchIsExternal"] == "True"))
                                    {
                                        isExternal = true;
                                    }
                                    bool isVisible = false;
                                    if (((string)htCachedMetaData["QuickLaunchIsVisible"] == "True"))
                                    {
                                        isVisible = true;
                                    }

                                    SPNavigationNode oTempNavigationNode = new SPNavigationNode(strTitle, oWeb.ServerRelativeUrl + "/default.aspx", isExternal);
                                    oTempNavigationNode = quickNode.Children.AddAsLast(oTempNavigationNode);
                                    quickNode.Update();
                                    oTempNavigationNode.IsVisible = isVisible;
                                    oTempNavigationNode.Update();
                                    quickNode.Update();
                                    break;
                                }
                            }
                        }
                    }

                    sValue = (String)htCachedMetaData["InParentTopNavigationBar"];
                    if (sValue != null && sValue == "True")
                    {
                        SPNavigationNodeCollection oNavTopNavBar;

                        oNavTopNavBar = oWeb.ParentWeb.Navigation.TopNavigationBar;

                        String strTitle = (String)htCachedMetaData["TopNavigationBarTitle"];

                        bool isExternal = false;
                        if (((string)htCachedMetaData["TopNavigationBarIsExternal"] == "True"))
                        {
                            isExternal = true;
                        }
                        bool isVisible = false;
                        if (((string)htCachedMetaData["TopNavigationBarIsVisible"] == "True"))
                        {
                            isVisible = true;
                        }

                        SPNavigationNode oTempNavigationNode;
                        oTempNavigationNode = new SPNavigationNode(strTitle, oWeb.ServerRelativeUrl + "/default.aspx", isExternal);
                        oTempNavigationNode = oNavTopNavBar.AddAsLast(oTempNavigationNode);
                        // IsVisible is set on the node returned by AddAsLast before Update saves
                        // it.
                        oTempNavigationNode.IsVisible = isVisible;

                        // Update() is failing when isVisible is set to false earlier due to
                        // an empty heading associated with it. For now we will set the isvisible
                        // property after the update
                        oTempNavigationNode.Update();
                    }

                    // Any value other than "True", including an absent key, turns shared
                    // navigation off.
                    if (((string)htCachedMetaData["InheritNavigationWithParent"] == "True"))
                    {
                        oWeb.Navigation.UseShared = true;
                    }
                    else
                    {
                        oWeb.Navigation.UseShared = false;
                    }
                }

                sValue = (String)htCachedMetaData["IsTreeView"];
                if (sValue != null)
                {
                    bool treeViewEnabled = false;
                    if ((String)htCachedMetaData["IsTreeView"] == "True")
                        treeViewEnabled = true;
                    // A tree view setting the web rejects is ignored.
                    try
                    {
                        oWeb.TreeViewEnabled = treeViewEnabled;
                    }
                    catch { }
                }
            }
            catch (System.Exception exc)
            {
                string tempMsg = string.Format("Error Restoring webNavigation properties for Web.\n\n");
                sErrException = tempMsg + exc.ToString();
                throw exc;
            }

            return true;
        }

        #endregion /* MOSS 2007 DocServer Implementation Virtual Functions */


        protected override bool GetAuthenticationMode(ref System.Web.Configuration.AuthenticationMode authenticationMode, ref bool allowAnonymous, ref bool useBasicAuth, ref bool useIntegratedWindowsAuth, ref string errExceptionMsg)
        {
            try
            {
                SPWeb rootWeb = new SPSite(m_otherList.ParentWeb.Site.Url).RootWeb; // different from cloud version
                SPWebApplication webApp = rootWeb.Site.WebApplication;
                // The zone is found from the alternate URL that matches the root web's URL.
                SPAlternateUrl alternateUrl = webApp.AlternateUrls[rootWeb.Url];

                SPIisSettings iis = SPIisSettings.CreateFromExistingWebSite(webApp.Name);
                authenticationMode = webApp.IisSettings[alternateUrl.UrlZone].AuthenticationMode;
                allowAnonymous = iis.AllowAnonymous;
                // The basic and integrated flags are filled only for Windows authentication.
                // Otherwise they keep the caller's values.
                if (System.Web.Configuration.AuthenticationMode.Windows == authenticationMode)
                {
                    useBasicAuth = iis.UseBasicAuthentication;
                    useIntegratedWindowsAuth = iis.UseWindowsIntegratedAuthentication;
                }
            }
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.Message;
                errExceptionMsg += exc.StackTrace;
                return false;
            }
            return true;
        }

        protected override int RestoreRssViewProperties(ref SPWeb spWeb, Hashtable htCachedMetaData, ref string sErrException)
        {
            int retValue = 0;
            try
            {
                // RSS settings are restored only when the list already allows feeds. They are
                // stored in the root folder's property bag.
                if (m_viewList.AllowRssFeeds == true)
                {
                    SPFolder spFolder = m_viewList.RootFolder;
                    string sValue = (String)htCachedMetaData["vti_rss_LimitDescriptionLength"];
                    if (sValue != null)
                    {
                        // A non-numeric value makes the method return -1 with the message.
                        // Settings applied before it keep their values but are not saved.
                        spFolder.Properties["vti_rss_LimitDescriptionLength"] = Convert.ToInt32(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_DocumentAsEnclosure"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_DocumentAsEnclosure"] = Convert.ToInt32(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_DocumentAsLink"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_DocumentAsLink"] = Convert.ToInt32(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_ChannelTitle"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_ChannelTitle"] = SPEncode.HtmlDecode(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_ChannelDescription"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_ChannelDescription"] = SPEncode.HtmlDecode(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_ChannelImageUrl"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_ChannelImageUrl"] = SPEncode.HtmlDecode(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_ItemLimit"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_ItemLimit"] = Convert.ToInt32(sValue);
                    }
                    sValue = (String)htCachedMetaData["vti_rss_DayLimit"];
                    if (sValue != null)
                    {
                        spFolder.Properties["vti_rss_DayLimit"] = Convert.ToInt32(sValue);
                    }
                    spFolder.Update();
                }
            }
            catch (System.Exception exc)
            {
                string tempMsg = string.Format("Error Restoring Rss View for the list.\n\n");
                sErrException = tempMsg + exc.ToString();
                return -1;
            }
            return retValue;
        }

        protected override void RestoreMiscellaneousProperties(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData)
        {
            try
            {
                string sEnableAssignToEmail = (String)htCachedMetaData["EnableAssignToEmail"];
                if (sEnableAssignToEmail != null)
                {
                    // Only "False" disables. Any other present value enables, and nothing is saved
                    // here.
                    if (sEnableAssignToEmail == "False")
                    {
                        list.EnableAssignToEmail = false;
                    }
                    else
                    {
                        list.EnableAssignToEmail = true;
                    }
                }
            }
            catch (Exception exc)
            {
                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                EvEventLogger.Instance.DebugLvl(3, mName, exc.ToString());
            }
        }

        protected override void RestoreRequestAccessOption(ref string errExceptionMsg, SPList list, Hashtable htCachedMetaData)
        {
            try
            {
                string sRequestAccess = (String)htCachedMetaData["RequestAccess"];
                // Request access is restored only on lists with their own permissions.
                if (sRequestAccess != null && list.Permissions.Inherited == false)
                {
                    if (sRequestAccess == "False")
                    {
                        list.RequestAccessEnabled = false;
                    }
                    else
                    {
                        list.RequestAccessEnabled = true;
                    }
                }
            }
            catch (Exception exc)
            {
                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
                EvEventLogger.Instance.DebugLvl(3, mName, exc.ToString());
            }
        }

        protected override void RestoreAnonymousProperties(ref SPWeb web, ref Hashtable htCachedMetaData)
        {
            try
            {
                // Anonymous settings apply only to webs with unique permissions. Each setting is
                // tried and logged separately.
                if(!web.HasUniquePerm)
                {
                    return;
                }
                try
                {
                    // A missing key converts to 0, so an absent state sets enum value 0 and does
                    // not leave the current state.
                    web.AnonymousState = (SPWeb.WebAnonymousState)System.Convert.ToInt32((string)htCachedMetaData["AnonymousState"]);
                }
                catch(System.Exception exc)
                {
                    MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                    String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
					EvEventLogger.Instance.DebugLvl(1, mName, "Failed to restore anonymous state for web [" + web.Url + "]. Error : " + exc.Message + "\n" + exc.StackTrace);
                }

                try
                {
                    // An absent mask likewise becomes 0.
                    web.AnonymousPermMask64 = (SPBasePermissions)System.Convert.ToInt64((string)htCachedMetaData["AnonymousPermMask64"]);
                }
                catch (System.Exception exc)
                {
                    MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                    String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
					EvEventLogger.Instance.DebugLvl(1, mName, "Failed to restore anonymous permission mask for web [" + web.Url + "]. Error : " + exc.Message + "\n" + exc.StackTrace);
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected override void RestoreAnonymousProperties(ref SPList list, ref Hashtable htCachedMetaData)
        {
            try
            {
                if (!list.HasUniqueRoleAssignments)
                {
                    return;
                }
                // An absent key converts to 0, which writes an empty anonymous mask.
                list.AnonymousPermMask64 = (SPBasePermissions)System.Convert.ToInt64((string)htCachedMetaData["AnonymousPermMask64"]);
            }
            catch (System.Exception exc)
            {
                MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
                String mName = EvEventLogger.Instance.GetMethodName(mb.ReflectedType.FullName, mb.Name);
				EvEventLogger.Instance.DebugLvl(1, mName, "Failed to restore anonymous permission for list [" + list.Title + "]. Error : " + exc.Message + "\n" + exc.StackTrace);
            }
        }

        protected override void UpdateItemSystemProperties(ref SPListItem item, int nModifiedUserId, int nCreatedUserId, DateTime dModified, DateTime dCreated, ref string sErrException)
        {
            try
            {
                // Author and Editor take user IDs. UpdateOverwriteVersion saves them, and the
                // given Modified value, without a new version.
                item["Author"] = nCreatedUserId;
                item["Editor"] = nModifiedUserId;
                item["Created"] = dCreated;
                item["Modified"] = dModified;
                item.UpdateOverwriteVersion();
            }
            catch (System.Exception exc)
            {
                EvEventLogger.Instance.Debug(1, "Failed to update system properties: ", exc.ToString());
            }
        }

        protected override void UpdateItemProperty(ref SPListItem item)
        {
            // in V3, update is not the correct function to use to make it a hidden version..
            // updateOverWrite is the right one
            item.UpdateOverwriteVersion();
        }

        protected override int addDocumentVersionMetaData (ref string errExceptionMsg, Hashtable htCachedMetaData, ref SPListItem spListItem)
        {
            int retValue=0;

            try
			{

				// A missing count converts to 0, so only the fixed properties below are restored.
				int nTotalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
				string strPropertyName;
				string sValue;
                strPropertyName = "vti_title";
				sValue = (String)htCachedMetaData[strPropertyName];
				if(sValue != null)
				{
					// Absent or empty values are skipped, and a property the item rejects is
					// ignored.
					if(sValue.Length > 0)
					{
						try
						{
							spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
						}
						catch
						{
						}
					}
				}
                strPropertyName = "SPSDescription";
				sValue = (String)htCachedMetaData[strPropertyName];
				if(sValue != null)
				{
					if(sValue.Length > 0)
					{
						try
						{
							spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
						}
						catch
						{
						}
					}
				}
                strPropertyName = "CheckinComment";
				sValue = (String)htCachedMetaData[strPropertyName];
				if(sValue != null)
				{
					if(sValue.Length > 0)
					{
						try
						{
							spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
						}
						catch
						{
						}
					}
				}
                strPropertyName = "Owner";
				sValue = (String)htCachedMetaData[strPropertyName];
				if(sValue != null)
				{
					if(sValue.Length > 0)
					{
						try
						{
							spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
						}
						catch
						{
						}
					}
				}
                strPropertyName = "Status";
				sValue = (String)htCachedMetaData[strPropertyName];
				if(sValue != null)
				{
					if(sValue.Length > 0)
					{
						try
						{
							spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
						}
						catch
						{
						}
					}
				}
				
				//
				// If the Parent list is a picture library
				// restore Picture Properties also
				//

				sValue = (String)htCachedMetaData["ParentListType"];
				if (sValue != null && sValue == "Picture Library") 
				{
                    strPropertyName = "vti_imgdate";
					sValue = (String)htCachedMetaData[strPropertyName];
					if(sValue != null)
					{
						if(sValue.Length > 0)
						{
							try
							{
                                DateTime tempDateTime = Convert.ToDateTime(sValue);
                                // The picture date is stored as local time, formatted with the
                                // current culture.
                                sValue = tempDateTime.ToLocalTime().ToString();
								spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
							}
							catch
							{
							}
						}
					}

                    strPropertyName = "vti_keywords";
					sValue = (String)htCachedMetaData[strPropertyName];
					if(sValue != null)
					{
						if(sValue.Length > 0)
						{
							try
							{
								spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
							}
							catch
							{
							}
						}
					}

                    strPropertyName = "vti_description";
					sValue = (String)htCachedMetaData[strPropertyName];
					if(sValue != null)
					{
						if(sValue.Length > 0)
						{
							try
							{
								spListItem.Properties[strPropertyName] = SPEncode.HtmlDecode(sValue);
							}
							catch
							{
							}
						}
					}
				}

				// This takes care of content type properties
                Hashtable properties = new Hashtable();
                Hashtable fields = new Hashtable();
				for(int nIndex = 0; nIndex < nTotalFields ; nIndex ++)
				{
					strPropertyName = "";

					strPropertyName = string.Format("Field_{0}_Title", nIndex);
					
					string strName = (String)htCachedMetaData[strPropertyName];
                    if (strName != null)
					{
						strPropertyName = string.Format("Field_{0}_Value", nIndex);
						sValue = (String)htCachedMetaData[strPropertyName];
						if(sValue != null)
						{
							// A field with an FPRPC type goes to the property bag. A field with a
							// Type or TypeAsString goes to the item itself. A field with neither
							// is dropped.
							strPropertyName = string.Format("Field_{0}_FPRPC_Type", nIndex);
							string sValueel1 = (String)htCachedMetaData[strPropertyName];

							if(sValueel1 != null)
							{
                                properties[strName] = sValue;
							}
							else
							{
								strPropertyName = string.Format("Field_{0}_Type", nIndex);
								sValueel1 = (String)htCachedMetaData[strPropertyName];
								if(sValueel1 == null)
								{
									strPropertyName = string.Format("Field_{0}_TypeAsString", nIndex);
									sValueel1 = (String)htCachedMetaData[strPropertyName];
								}
								if(sValueel1 != null)
								{
                    				fields[strName] = sValue;
								}
							}
						}
					}
				}

				foreach(string strPropertyName1 in fields.Keys)
				{
					try 
					{
						string sValue1 = "";
						// A name present in both tables, from two backed-up fields with the same
						// title, is written to the property bag, not the item field.
						if (properties.ContainsKey(strPropertyName1))
						{
							sValue1 = (string)properties[strPropertyName1];
							spListItem.Properties[strPropertyName1] = SPEncode.HtmlDecode(sValue1);
						}
						else
						{
							sValue1 = (string)fields[strPropertyName1];
							spListItem[strPropertyName1] = SPEncode.HtmlDecode(sValue1);
						}

						// Each value is saved separately, so one rejected value does not stop the
						// others.
						spListItem.Update();
					}
					catch{}
				}

				foreach(string strPropertyName2 in properties.Keys)
				{
					try 
					{
						string sValue1 = "";
						if (fields.ContainsKey(strPropertyName2) == false)
						{
							sValue1 = (string)properties[strPropertyName2];
							spListItem.Properties[strPropertyName2] = SPEncode.HtmlDecode(sValue1);
						}
						
						spListItem.Update();
					}
					catch{}
				}
				fields.Clear();
				properties.Clear();
			}
            catch (System.Exception exc)
            {
                errExceptionMsg = exc.ToString();
                return -1;
            }
            return retValue;
        }

        protected override bool IsNewField(SPList list, string strDisplayName, string strInternalName)
        {
            foreach (SPField tempField in list.Fields)
            {
                // A field counts as existing only when the title matches and either the internal
                // or the static name matches. Titles are compared with case.
                if (tempField.Title == strDisplayName)
                {
                    if ((tempField.InternalName == strInternalName) || (tempField.StaticName == strInternalName))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override void DelinkFieldFromContentType(ref SPList list, string strDisplayName)
        {
            // Title is part of SPSPersonalItem and SPListItem content types
            try
            {
                // Only the list's first content type loses the link. Failures are ignored.
                SPContentType cType = list.ContentTypes[0];
                cType.FieldLinks.Delete(strDisplayName);
                cType.Update();
            }
            catch (System.Exception exc)
            {
                exc.ToString();     // Do nothing
            }
        }

        protected virtual void UpdateTaxonomyField(SPListItem listItem, String strDisplayName, String strInternalName, String value)
        {
            // Overridden by the 2010 implementation.
        }

    }
}
