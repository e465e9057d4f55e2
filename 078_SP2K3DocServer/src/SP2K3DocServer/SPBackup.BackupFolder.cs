/*
 * Builds the backup metadata record for whatever the backup cursor currently points at: a site or
 * area, a list view, a special metadata folder, a list or library, or a plain folder. Instance
 * flags (m_bIsWeb, m_bIsView, m_bIsWebMetaDataFilesFolder, m_bIAreaListingFilesFolder) are tested
 * first, in that order, and each one is cleared once its record is produced, so it affects only
 * one call. Otherwise m_folderPath decides: a path without '/' is matched to a list on m_spWeb,
 * classified by parent web template and list template, and described as FolderMetaData XML by many
 * helpers elsewhere in the partial class. The result goes into folderData as a 4-byte length
 * followed by UTF-16 XML and, for lists, a workflow-association string. It returns 0 on success
 * and -1 with errExceptionMsg set on failure.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Services;

using System.Data;
using System.Data.SQLite;

using SPDocInterface;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ManagedLogging;
using CVContainers;
using System.Reflection;
using Microsoft.SharePoint.Taxonomy;


namespace SP2K3DocServer
{
    public partial class SPBackup : ISPBackup, IDisposable
	{
        /// <summary>
        /// Returns 0 and fills folderData on success, or -1 with errExceptionMsg set. Both
        /// arguments are ref, so the caller sees the buffer and message written here. The branch
        /// taken depends on flags and fields set by earlier calls on this instance, not on the
        /// arguments.
        /// </summary>
        public int BackupFolder(ref string errExceptionMsg, ref byte[] folderData)
        {
            EvEventLogger.Instance.DebugLvl(2, "BackupFolder", "In BackupFolder..");
            // Every exception raised below, including ones from SharePoint object access, ends up
            // in the outer catch and becomes a -1 result with the full exception text.
            try
            {
                // retStr collects the FolderMetaData XML that sits under the length prefix.
                // wfRetStr collects workflow association markup that is written after it without a
                // prefix of its own.
                string retStr = "";
                string wfRetStr = "";

                // Web-level entries are checked before any list lookup, so while m_bIsWeb is set,
                // m_folderPath is ignored.
                if (m_bIsWeb == true)
                {
                    // backup area here
                    if (GetSPVersion() == 2)
                    {
                        // Resolves the virtual server that hosts the current web so its URL can be
                        // handed to the area test below. This only runs when GetSPVersion()
                        // returns 2.
                        SPVirtualServer vs = m_globalAdmin.OpenVirtualServer(new Uri(m_spWeb.Url));
                        // Area handling is skipped when m_bIsDM is set. In that case, and for webs
                        // that are not areas, control falls through to BackupWeb.
                        if (m_bIsDM == false && CVArea.Instance.IsArea(m_spWeb, vs.Url.ToString()))
                        {
                            // Get the area
                            AreaData areaData = CVArea.Instance.GetAreaData(m_spWeb.Url);

                            //if the ID has at least been set AND the area is a valid one
                            Guid targetAreaId = areaData.ParentID;
                            // The parent area is opened through the site collection's AllWebs by
                            // its GUID. An area whose ParentID is Guid.Empty gets no area record
                            // and is backed up as an ordinary web below.
                            SPSite site = m_spWeb.Site;
                            //Open a copy of the parent so we can extract the Url
                            if (targetAreaId.CompareTo(Guid.Empty) != 0)
                            {
                                string parentAreaUrl;
                                // The using block disposes the parent SPWeb as soon as its URL is
                                // read. Only the URL string is kept for BackupArea.
                                using (SPWeb parentArea = site.AllWebs[targetAreaId])
                                    parentAreaUrl = parentArea.Url;
                                // The area branch returns BackupArea's result directly, and
                                // folderData and errExceptionMsg are whatever it wrote.
                                return (BackupArea(areaData, parentAreaUrl, ref errExceptionMsg, ref folderData));
                            }
                        }
                    }

                    // BackupWeb produces the record for ordinary webs. This also covers version 2
                    // webs that are areas without a parent ID. The flag is cleared afterwards so
                    // the next call moves on to folder or list handling.
                    int ret = BackupWeb(ref errExceptionMsg, ref folderData);
                    m_bIsWeb = false;
                    return (ret);
                }
                else if (m_bIsView == true)
                {
                    // List views carry no list properties, only a type tag and the SharePoint
                    // version number.
                    retStr = "<FolderMetaData><Type>List View</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                    // Here the NUL terminator is appended before encoding, so it is counted in the
                    // length prefix. List records below put the NUL on the workflow string
                    // instead.
                    retStr = retStr + '\u0000'; // add guard
                    // UnicodeEncoding produces little-endian UTF-16 with no byte order mark from
                    // GetBytes, so each character takes two bytes. For example, a 70-character
                    // string plus the NUL gives 142 bytes.
                    byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                    // The prefix is the byte count of the encoded XML, not its character count.
                    // BitConverter writes it in the machine's byte order.
                    byte[] iSize = BitConverter.GetBytes((UInt32)(bReturn.Length));
                    // The buffer layout is 4 length bytes followed by the XML bytes. With the
                    // example above this is 4 + 142 = 146 bytes, and the XML starts at offset 4.
                    folderData = new byte[iSize.Length + bReturn.Length];
                    iSize.CopyTo(folderData, 0);
                    bReturn.CopyTo(folderData, iSize.Length);

                    // Clearing the flag means the next call on this instance is no longer treated
                    // as a view.
                    m_bIsView = false;
                    return (0);
                }
                else if (m_bIsWebMetaDataFilesFolder == true)
                {
                    // Same framing as the view record, with the WebMetaDataFilesFolder type tag.
                    // Only the type name differs.
                    retStr = "<FolderMetaData><Type>WebMetaDataFilesFolder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                    retStr = retStr + '\u0000'; // add guard
                    byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                    byte[] iSize = BitConverter.GetBytes((UInt32)(bReturn.Length));
                    folderData = new byte[iSize.Length + bReturn.Length];
                    iSize.CopyTo(folderData, 0);
                    bReturn.CopyTo(folderData, iSize.Length);

                    // Reset so the flag applies to exactly one call.
                    m_bIsWebMetaDataFilesFolder = false;
                    return (0);
                }
                else if (m_bIAreaListingFilesFolder == true)
                {
                    // Same framing again, with the AreaListingsFolder type tag.
                    retStr = "<FolderMetaData><Type>AreaListingsFolder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                    retStr = retStr + '\u0000'; // add guard
                    byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                    byte[] iSize = BitConverter.GetBytes((UInt32)(bReturn.Length));
                    folderData = new byte[iSize.Length + bReturn.Length];
                    iSize.CopyTo(folderData, 0);
                    bReturn.CopyTo(folderData, iSize.Length);

                    // Reset so the flag applies to exactly one call.
                    m_bIAreaListingFilesFolder = false;
                    return (0);
                }

                // Find the matching list
                if (m_folderPath.IndexOf('/') == -1)
                {
                    // Set before enumerating m_spWeb.Lists so that the collection is loaded with
                    // root folder data. The list properties read below, such as RootFolder.Url,
                    // come from that data.
                    m_spWeb.Lists.IncludeRootFolder = true; // include root folders
                    SPList theList = null;
                    bool foundMatch = false;
                    string listTitle = "";
                    // The search is linear over every list in the web and stops at the first
                    // match. If two lists normalize to the same name, the earlier one in
                    // enumeration order wins.
                    foreach (SPList myList in m_spWeb.Lists)
                    {
                        // Supported galleries are compared by their Title. All other lists use the
                        // name built by GetFolderPathCombo.
                        if (IsSupportedGallery(myList.BaseTemplate))
                        {
                            listTitle = myList.Title;
                        }
                        else
                        {
                            listTitle = GetFolderPathCombo(myList);
                        }
                        // Both sides go through the same GetFolderNameOrTitleFromPath call with
                        // the same second argument. This keeps the comparison symmetric, so a list
                        // is found only when both normalize to the same string.
                        if (GetFolderNameOrTitleFromPath(listTitle,101) == GetFolderNameOrTitleFromPath(m_folderPath,101))
                        {
                            foundMatch = true;
                            theList = myList;
                            break;
                        }
                    }
                    // If no list matches, nothing is written to folderData and the call fails with
                    // a message naming the path.
                    if (foundMatch == false)
                    {
                        errExceptionMsg = "Could not locate list " + m_folderPath;
                        return (-1);
                    }

                    string parentWebTemplateId = "";
                    // The template comes from the list's parent web. It selects a text label that
                    // is stored as ParentWebTemplateId in every list record below.
                    int parentWebTemplateIdNumeric = theList.ParentWeb.WebTemplateId;

                    switch(parentWebTemplateIdNumeric)
                    {
                    // An ID of -1 aborts the backup of this list with an error that names the web
                    // URL.
                    case (-1):
                        errExceptionMsg = string.Format("Invalid WebTemplate ID '{0}' for web '{1}'", parentWebTemplateIdNumeric.ToString(), m_spWeb.Url.ToString());
                        return (-1);
                    case (1):  
                        parentWebTemplateId = "TeamSite";
                        break;
                    // Meeting workspaces get special handling. Any list that is not in the library
                    // set below gets a reduced record and returns early.
                    case (2): 
                        parentWebTemplateId = "Meetings";
                        // This condition is true only when BaseTemplate matches none of the ten
                        // listed library templates.
                        if (theList.BaseTemplate != SPListTemplateType.DocumentLibrary &&    // Document libraries
                            theList.BaseTemplate != SPListTemplateType.PictureLibrary &&  // Picture libraries
                            theList.BaseTemplate != SPListTemplateType.XMLForm &&  // Form libraries
                            theList.BaseTemplate != SPListTemplateType.WebPageLibrary &&     // Wiki page libraries
                            theList.BaseTemplate != (SPListTemplateType) 2100 && // slide library
                            theList.BaseTemplate != (SPListTemplateType) 433 && // report library
                            theList.BaseTemplate != (SPListTemplateType) 1300 && // translation management library
                            theList.BaseTemplate != (SPListTemplateType) 850 && // page library
                            theList.BaseTemplate != (SPListTemplateType) 130 && // DataConnectionLibrary
                            theList.BaseTemplate != (SPListTemplateType) 212)   // HomePageLibrary
                        {
                            // m_currentListType and m_currentOtherListTypeName are instance state
                            // that this method sets. In this branch both the numeric code and the
                            // template name are recorded.
                            m_currentListType = 4;
                            m_currentOtherListTypeName = theList.BaseTemplate.ToString();
                            retStr = "<FolderMetaData>";
                            retStr = retStr + "<Type>" + theList.BaseTemplate.ToString() + "</Type>";
                            retStr = retStr + "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
                            retStr = retStr + "<ParentWebTemplateId>" + parentWebTemplateId + "</ParentWebTemplateId>";

                            // The last argument matches the list type code just stored (4). The
                            // library branches below pass other codes.
                            GetUserDefinedListProperties(ref errExceptionMsg, ref retStr, theList, 4);

                            // Workflow 
                            GetListWorkFlowAssociations(ref errExceptionMsg, ref wfRetStr, theList, 4);

                            retStr = retStr + "</FolderMetaData>";
                            // The NUL closes the workflow block, which lies outside the length
                            // prefix. A reader finds the workflow text by skipping 4 + prefix
                            // bytes.
                            wfRetStr = wfRetStr + '\u0000'; // add guard

                            // Layout: [4-byte length of XML][UTF-16 XML][UTF-16 workflow text +
                            // NUL]. For example, 300 bytes of XML and 20 bytes of workflow text
                            // give a 324-byte buffer, with the workflow text starting at offset
                            // 304.
                            byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                            byte[] bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                            byte[] bReturn2 = new UnicodeEncoding().GetBytes(wfRetStr);

                            folderData = new byte[bLength.Length + bReturn.Length + bReturn2.Length];

                            bLength.CopyTo(folderData, 0);
                            bReturn.CopyTo(folderData, bLength.Length);
                            bReturn2.CopyTo(folderData, bLength.Length + bReturn.Length);

                            return (0);
                        }
                        // Libraries in a meeting workspace leave the switch and are handled below
                        // like libraries on any other web.
                        break;
                    default: 
                        // Any template other than -1, 1 or 2 is stored as its decimal number. For
                        // example, a web template of 53 is written as "53".
                        parentWebTemplateId = parentWebTemplateIdNumeric.ToString();
                        break;
                    }

                    // These flags are written only when GetSPVersion() returns 2. On other
                    // versions they keep whatever value they already had.
                    if (GetSPVersion() == 2)
                    {
                        if (theList.BaseTemplate == SPListTemplateType.DocumentLibrary) // Look for document libraries
                        {
                            m_bIsV2DocumentLibrary = true;
                            m_sDocumentLibName = theList.Title;
                        }
                        else
                        {
                            m_sDocumentLibName = "";
                            m_bIsV2DocumentLibrary = false;
                        }
                    }
                    // The per-library file counter is reset for every list, whatever its version
                    // or type.
                    m_nNoOfFilesInV2DocumentLibrary = 0;

                    //Enumerate the list type
                    if (IsDocumentLibrary(theList))
                    {
                        // Inside the library path the template picks the record layout: picture
                        // library, form library, invalid, or the general document library layout
                        // for everything else.
                        switch (theList.BaseTemplate)
                        {
                        case (SPListTemplateType.PictureLibrary):
                            m_currentListType = 1;
                            // The cast gives access to picture-specific settings such as
                            // ThumbnailSize, WebImageHeight and WebImageWidth. Title and
                            // Description are HTML-encoded so that characters like '<' or '&' in
                            // them cannot break the XML.
                            SPPictureLibrary pl = (SPPictureLibrary)theList;    // picture library
                            retStr = "<FolderMetaData><Type>Picture Library</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion>" + 
                                "<ParentWebTemplateId>" + parentWebTemplateId + "</ParentWebTemplateId>" +
                                "<ThumbnailSize>" + pl.ThumbnailSize.ToString() + "</ThumbnailSize><WebImageHeight>" + 
                                pl.WebImageHeight.ToString() + "</WebImageHeight><WebImageWidth>" + 
                                pl.WebImageWidth.ToString() + "</WebImageWidth><Title>" + 
                                SPEncode.HtmlEncode(pl.Title.ToString()) + "</Title><Description>" + 
                                SPEncode.HtmlEncode(pl.Description.ToString()) + "</Description>" + 
                                "<Direction>" + pl.Direction.ToString() + "</Direction>" + 
                                "<ReadSecurity>" + pl.ReadSecurity.ToString() + "</ReadSecurity>" + 
                                "<WriteSecurity>" + pl.WriteSecurity.ToString() + "</WriteSecurity>" + 
                                "<EnableVersioning>" + pl.EnableVersioning.ToString() + "</EnableVersioning>" + 
                                "<AllowMultipleResponses>" + pl.AllowMultiResponses.ToString() + 
                                "</AllowMultipleResponses>" + 
                                "<EnableAttachments>" + pl.EnableAttachments.ToString() + "</EnableAttachments>" + 
                                "<EnableModeration>" + pl.EnableModeration.ToString() + "</EnableModeration>" + 
                                "<Hidden>" + pl.Hidden.ToString() + "</Hidden>" +
                                "<MultipleDataList>" + pl.MultipleDataList.ToString() + "</MultipleDataList>" + 
                                "<Ordered>" + pl.Ordered.ToString() + "</Ordered>" +
                                "<ShowUser>" + pl.ShowUser.ToString() + "</ShowUser>" +
                                "<Created>" + pl.Created.ToString() + "</Created>" +
                                "<ParentWebUrl>" + pl.ParentWeb.Url.ToString() + "</ParentWebUrl>" +
                                "<RequestAccess>" + pl.Permissions.RequestAccess.ToString() + 
                                "</RequestAccess>" +
                                "<RootFolderUrl>" + pl.RootFolder.Url + "</RootFolderUrl>";


                            // The helpers below each append their own elements to retStr in call
                            // order. Workflow markup alone goes to wfRetStr.
                            GetMinorVersioningStatus(ref retStr, theList);

                            GetUserDefinedListProperties(ref errExceptionMsg, ref retStr, theList, 1);

                            // Workflow 
                            GetListWorkFlowAssociations(ref errExceptionMsg, ref wfRetStr, theList, 1);

                            // Anonymous file permission mask
                            try
                            {
                                // Casting to Int64 writes the permission mask as a decimal number.
                                // If reading the mask throws, the element is simply left out.
                                Int64 i64_temp = (Int64)theList.AnonymousPermMask;
                                retStr = retStr + "<AnonymousPermissionMask>" + i64_temp.ToString() + "</AnonymousPermissionMask>";
                            }
                            catch (System.Exception) { }

                            // Alerts
                            GetAlerts(ref errExceptionMsg, ref retStr, theList, 0, 1000);

                            // On Quick Launch
                            if (GetQuickLaunchProperty(theList) == true)
                                retStr = retStr + "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

                            // When GetSPVersion() returns 3, permissions are collected into a
                            // separate string and appended only if it is non-empty. Otherwise
                            // GetListPermissions appends directly to retStr.
                            if (GetSPVersion() == 3)
                            {
                                string temp = "";
                                GetPermissions(ref errExceptionMsg, theList, ref temp);
                                if (temp.Length != 0)
                                    retStr = retStr + temp;
                            }
                            else
                            {
                                GetListPermissions(ref errExceptionMsg, ref retStr, theList, 0);
                            }

                            GetListRssProperties(ref retStr, theList);

                            GetListAdvancedSettings(ref retStr, theList);

                            retStr = retStr + "</FolderMetaData>";
                            // As in every list branch, the NUL goes on the workflow string, so it
                            // is not counted in the length prefix.
                            wfRetStr = wfRetStr + '\u0000'; // add guard

                            byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                            byte[] bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                            byte[] bReturn2 = new UnicodeEncoding().GetBytes(wfRetStr);

                            // Same three-part buffer as the meeting-workspace branch: length,
                            // metadata XML, workflow text.
                            folderData = new byte[bLength.Length + bReturn.Length + bReturn2.Length];

                            bLength.CopyTo(folderData, 0);
                            bReturn.CopyTo(folderData, bLength.Length);
                            bReturn2.CopyTo(folderData, bLength.Length + bReturn.Length);

                            // Breaking here leads to the final return 0 at the end of the method.
                            break;

                        case (SPListTemplateType.XMLForm):
                            // Form libraries record their default view URL in addition to the
                            // shared set of list properties.
                            m_currentListType = 3;
                            retStr = "<FolderMetaData><Type>XMLForm Library</Type><SPVersion>" 
                                + GetSPVersion().ToString() + "</SPVersion>"
                                + "<ParentWebTemplateId>" + parentWebTemplateId + "</ParentWebTemplateId>"
                                + "<DefaultViewUrl>" + theList.DefaultViewUrl + "</DefaultViewUrl>"
                                + "<Title>" + SPEncode.HtmlEncode(theList.Title.ToString()) + "</Title>"
                                + "<Description>" + SPEncode.HtmlEncode(theList.Description.ToString()) + "</Description>"
                                + "<Direction>" + SPEncode.HtmlEncode(theList.Direction.ToString()) + "</Direction>"
                                + "<ReadSecurity>" + theList.ReadSecurity.ToString() + "</ReadSecurity>"
                                + "<WriteSecurity>" + theList.WriteSecurity.ToString() + "</WriteSecurity>"
                                + "<EnableVersioning>" + theList.EnableVersioning.ToString() + "</EnableVersioning>"
                                + "<AllowMultipleResponses>" + theList.AllowMultiResponses.ToString() + "</AllowMultipleResponses>"
                                + "<EnableAttachments>" + theList.EnableAttachments.ToString() + "</EnableAttachments>"
                                + "<EnableModeration>" + theList.EnableModeration.ToString() + "</EnableModeration>"
                                + "<Hidden>" + theList.Hidden.ToString() + "</Hidden>"
                                + "<MultipleDataList>" + theList.MultipleDataList.ToString() + "</MultipleDataList>"
                                + "<Ordered>" + theList.Ordered.ToString() + "</Ordered>"
                                + "<ShowUser>" + theList.ShowUser.ToString() + "</ShowUser>"
                                + "<Created>" + theList.Created.ToString() + "</Created>"
                                + "<ParentWebUrl>" + theList.ParentWeb.Url.ToString() + "</ParentWebUrl>"
                                + "<RequestAccess>" + theList.Permissions.RequestAccess.ToString() + "</RequestAccess>"
                                + "<RootFolderUrl>" + theList.RootFolder.Url + "</RootFolderUrl>";

                            // Email Inserts Folder
                            try
                            {
                                // If the cast or the property read fails, the EmailInsertsFolder
                                // element is omitted and the backup continues.
                                SPDocumentLibrary formLib = (SPDocumentLibrary)theList;
                                string temp1 = "<EmailInsertsFolder>" + formLib.EmailInsertsFolder + "</EmailInsertsFolder>";
                                retStr = retStr + temp1;
                            }
                            catch (System.Exception) { }

                            GetMinorVersioningStatus(ref retStr, theList);

                            GetUserDefinedListProperties(ref errExceptionMsg, ref retStr, theList, 0);

                            // Workflow 
                            GetListWorkFlowAssociations(ref errExceptionMsg, ref wfRetStr, theList, 0);

                            // Event Sink
                            try
                            {
                                string temp2 = "";
                                // All three event sink values are built into temp2 before anything
                                // is appended. If any of them is null and ToString throws, none of
                                // the three elements appear, so the record never holds a partial
                                // set.
                                temp2 = "<EventSinkAssembly>"
                                        + theList.EventSinkAssembly.ToString()
                                        + "</EventSinkAssembly>"
                                        + "<EventSinkClass>"
                                        + theList.EventSinkClass.ToString()
                                        + "</EventSinkClass>"
                                        + "<EventSinkData>"
                                        + theList.EventSinkData.ToString()
                                        + "</EventSinkData>";
                                retStr = retStr + temp2;
                            }
                            catch (System.Exception) { }

                            // Anonymous file permission mask
                            try
                            {
                                Int64 i64_temp = (Int64)theList.AnonymousPermMask;
                                retStr = retStr + "<AnonymousPermissionMask>" + i64_temp.ToString() + "</AnonymousPermissionMask>";
                            }
                            catch (System.Exception) { }

                            // Alerts
                            GetAlerts(ref errExceptionMsg, ref retStr, theList, 3, 1000);

                            // On Quick Launch
                            if (GetQuickLaunchProperty(theList) == true)
                                retStr = retStr + "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

                            if (GetSPVersion() == 3)
                            {
                                string temp = "";
                                GetPermissions(ref errExceptionMsg, theList, ref temp);
                                if (temp.Length != 0)
                                    retStr = retStr + temp;
                            }
                            else
                            {
                                GetListPermissions(ref errExceptionMsg, ref retStr, theList, 3);
                            }

                            GetListRssProperties(ref retStr, theList);

                            GetListAdvancedSettings(ref retStr, theList);

                            retStr = retStr + "</FolderMetaData>";
                            wfRetStr = wfRetStr + '\u0000'; // add guard

                            // bReturn, bLength and bReturn2 were declared in the picture-library
                            // section. Variables declared in a switch section are in scope for the
                            // whole switch block, so this section only assigns them.
                            bReturn = new UnicodeEncoding().GetBytes(retStr);
                            bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                            bReturn2 = new UnicodeEncoding().GetBytes(wfRetStr);

                            folderData = new byte[bLength.Length + bReturn.Length + bReturn2.Length];

                            bLength.CopyTo(folderData, 0);
                            bReturn.CopyTo(folderData, bLength.Length);
                            bReturn2.CopyTo(folderData, bLength.Length + bReturn.Length);
                            break;

                        // An invalid template inside the library path fails the call with the
                        // template, path and web URL in the message.
                        case (SPListTemplateType.InvalidType):
                            // Error condition
                            errExceptionMsg = string.Format("Invalid list type '{0}' for item '{1}' in web '{2}'", theList.BaseTemplate.ToString(), m_folderPath, m_spWeb.Url.ToString());
                            return (-1);

                        // These labels share the default section, so listed and unlisted library
                        // templates all get the same document library record.
                        case ((SPListTemplateType)101): // doc lib
                        case ((SPListTemplateType)119): // wiki lib
                        case ((SPListTemplateType)130): // data connection lib
                        case ((SPListTemplateType)150):
                        case ((SPListTemplateType)200): // area document lib
                        case ((SPListTemplateType)212): // home page lib
                        case ((SPListTemplateType)433): // report lib
                        case ((SPListTemplateType)850): // pages lib
                        case ((SPListTemplateType)1010): // knowledge base lib
                        case ((SPListTemplateType)1300): // translation management lib
                        case ((SPListTemplateType)2100): // slide lib
                        default:
                            // The type code starts at 0 and is overwritten below for the specific
                            // library templates that are tested.
                            m_currentListType = 0;

                            // A failed cast ends the call with -1 and a message giving the title,
                            // template, base type and exception. Nothing is written to folderData.
                            SPDocumentLibrary dl = null;
                            try
                            {
                                dl = (SPDocumentLibrary)theList;
                            }
                            catch (Exception e)
                            {
                                errExceptionMsg = string.Format("SPDocumentLibrary conversion failed for {0} BaseTemplate = {1} BaseType = {2} - {3}",
                                    theList.Title, theList.BaseTemplate.ToString(), theList.BaseType.ToString(), e.ToString());
                                return (-1);
                            }

                            // feature ID
                            string featureID = null;

                            // A missing feature ID is logged at debug level 2 and is not treated
                            // as an error. featureID then stays null.
                            try
                            {
                                featureID = theList.TemplateFeatureId.ToString();

                            }
                            catch (Exception e)
                            {
                                EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Failed to retrieve feature id of library {0} with error {1}", theList.Title.ToString(), e.ToString());
                            }

                            // A null featureID concatenates as an empty string, which yields an
                            // empty ListTemplateFeatureID element.
                            retStr = "<FolderMetaData><Type>Document Library</Type>"
                                    + "<BaseType>" + dl.BaseType.ToString() + "</BaseType>"
                                    + "<BaseTemplate>" + dl.BaseTemplate.ToString() + "</BaseTemplate>"
                                    + "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>"
                                    + "<ParentWebTemplateId>" + parentWebTemplateId + "</ParentWebTemplateId>"
                                    + "<ListTemplateFeatureID>" + featureID + "</ListTemplateFeatureID>" // restore the right ListTemplateFeatureID while creating a Doc-lib.
                                    + "<DefaultViewUrl>" + dl.DefaultViewUrl + "</DefaultViewUrl>"
                                    + "<EmailInsertsFolder>" + dl.EmailInsertsFolder + "</EmailInsertsFolder>"
                                    + "<IsCatalog>" + dl.IsCatalog.ToString() + "</IsCatalog>"
                                    + "<Title>" + SPEncode.HtmlEncode(dl.Title.ToString()) + "</Title>"
                                    + "<Description>" + SPEncode.HtmlEncode(dl.Description.ToString()) + "</Description>"
                                    + "<Direction>" + dl.Direction.ToString() + "</Direction>"
                                    + "<ReadSecurity>" + dl.ReadSecurity.ToString() + "</ReadSecurity>"
                                    + "<WriteSecurity>" + dl.WriteSecurity.ToString() + "</WriteSecurity>"
                                    + "<EnableVersioning>" + dl.EnableVersioning.ToString() + "</EnableVersioning>"
                                    + "<AllowMultipleResponses>" + dl.AllowMultiResponses.ToString() + "</AllowMultipleResponses>"
                                    + "<EnableAttachments>" + dl.EnableAttachments.ToString() + "</EnableAttachments>"
                                    + "<EnableModeration>" + dl.EnableModeration.ToString() + "</EnableModeration>"
                                    + "<Hidden>" + dl.Hidden.ToString() + "</Hidden>"
                                    + "<MultipleDataList>" + dl.MultipleDataList.ToString() + "</MultipleDataList>"
                                    + "<Ordered>" + dl.Ordered.ToString() + "</Ordered>"
                                    + "<ShowUser>" + dl.ShowUser.ToString() + "</ShowUser>"
                                    + "<Created>" + dl.Created.ToString() + "</Created>"
                                    + "<ParentWebUrl>" + dl.ParentWeb.Url.ToString() + "</ParentWebUrl>"
                                    + "<RequestAccess>" + dl.Permissions.RequestAccess.ToString() + "</RequestAccess>"
                                    + "<RootFolderUrl>" + dl.RootFolder.Url + "</RootFolderUrl>";

                            // The general library layout adds document-library advanced properties
                            // and audience targeting before the template markers.
                            GetMinorVersioningStatus(ref retStr, dl);

                            GetDocLibAdvancedProperties(ref retStr, dl);

                            GetAudienceTargetingSetting(ref retStr, dl);

                            // BaseTemplate holds one value, so at most one of these checks
                            // matches. That one adds a marker element and replaces the 0 type code
                            // with the template number; for example, a template of 850 gives
                            // m_currentListType 850.
                            if (theList.BaseTemplate == ((SPListTemplateType)200))
                            {
                                retStr = retStr + "<AreaDocumentLibrary>yes</AreaDocumentLibrary>";
                                m_currentListType = 200;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)119))
                            {
                                retStr = retStr + "<WikiPageLibrary>yes</WikiPageLibrary>";
                                m_currentListType = 119;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)1300))
                            {
                                retStr = retStr + "<TranslationManagementLibrary>yes</TranslationManagementLibrary>";
                                m_currentListType = 1300;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)130))
                            {
                                retStr = retStr + "<DataConnectionLibrary>yes</DataConnectionLibrary>";
                                m_currentListType = 130;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)1010))
                            {
                                retStr = retStr + "<KnowledgeBase>yes</KnowledgeBase>";
                                m_currentListType = 1010;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)2100))
                            {
                                retStr = retStr + "<SlideLibrary>yes</SlideLibrary>";
                                m_currentListType = 2100;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)433))
                            {
                                retStr = retStr + "<ReportLibrary>yes</ReportLibrary>";
                                m_currentListType = 433;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)850))
                            {
                                retStr = retStr + "<PagesLibrary>yes</PagesLibrary>";
                                m_currentListType = 850;
                            }
                            if (theList.BaseTemplate == ((SPListTemplateType)212))
                            {
                                retStr = retStr + "<HomePageLibrary>yes</HomePageLibrary>";
                                m_currentListType = 212;
                            }

                            // The user-defined properties and workflow associations are requested
                            // with code 0 here, even when a marker above changed
                            // m_currentListType.
                            GetUserDefinedListProperties(ref errExceptionMsg, ref retStr, theList, 0);

                            // Workflow 
                            GetListWorkFlowAssociations(ref errExceptionMsg, ref wfRetStr, theList, 0);



                            // Event Sink
                            try
                            {
                                // Same all-or-nothing handling of the event sink elements as in
                                // the form library branch.
                                string temp2 = "";
                                temp2 = "<EventSinkAssembly>"
                                        + theList.EventSinkAssembly.ToString()
                                        + "</EventSinkAssembly>"
                                        + "<EventSinkClass>"
                                        + theList.EventSinkClass.ToString()
                                        + "</EventSinkClass>"
                                        + "<EventSinkData>"
                                        + theList.EventSinkData.ToString()
                                        + "</EventSinkData>";
                                retStr = retStr + temp2;
                            }
                            catch (System.Exception) { }

                            // Anonymous file permission mask
                            try
                            {
                                // Omitted silently if the mask cannot be read.
                                Int64 i64_temp = (Int64)theList.AnonymousPermMask;
                                retStr = retStr + "<AnonymousPermissionMask>" + i64_temp.ToString() + "</AnonymousPermissionMask>";
                            }
                            catch (System.Exception) { }

                            // Alerts
                            GetAlerts(ref errExceptionMsg, ref retStr, theList, 0, 1000);

                            // On Quick Launch
                            if (GetQuickLaunchProperty(theList) == true)
                                retStr = retStr + "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

                            // Only when GetSPVersion() returns 3 do libraries record the
                            // ForceCheckout setting, after the permission markup.
                            if (GetSPVersion() == 3)
                            {
                                string temp = "";
                                GetPermissions(ref errExceptionMsg, theList, ref temp);
                                if (temp.Length != 0)
                                    retStr = retStr + temp;

                                // Force checkout setting
                                retStr = retStr + "<ForceCheckout>" + IsDocLibEnabledForceCheckout(ref theList).ToString() + "</ForceCheckout>";

                            }
                            else
                            {
                                // Other versions use the list-permission helper with code 0 and
                                // write no ForceCheckout element.
                                GetListPermissions(ref errExceptionMsg, ref retStr, theList, 0);
                            }

                            GetListRssProperties(ref retStr, theList);

                            GetListAdvancedSettings(ref retStr, theList);

                            retStr = retStr + "</FolderMetaData>";
                            wfRetStr = wfRetStr + '\u0000'; // add guard

                            bReturn = new UnicodeEncoding().GetBytes(retStr);
                            bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                            bReturn2 = new UnicodeEncoding().GetBytes(wfRetStr);

                            // Same three-part buffer layout as the other list branches.
                            folderData = new byte[bLength.Length + bReturn.Length + bReturn2.Length];

                            bLength.CopyTo(folderData, 0);
                            bReturn.CopyTo(folderData, bLength.Length);
                            bReturn2.CopyTo(folderData, bLength.Length + bReturn.Length);
                            break;
                        }
                    }
                    else
                    {
                        // Generic list
                        if (theList.BaseTemplate == SPListTemplateType.InvalidType)
                        {
                            // Error condition
                            errExceptionMsg = string.Format("Invalid list type '{0}' for item '{1}' in web '{2}'", theList.BaseTemplate.ToString(), m_folderPath, m_spWeb.Url.ToString());
                            // Non-library lists with an invalid template fail the call in the same
                            // way as libraries do.
                            return (-1);
                        }
                        // Every non-library list type shares code 4. The template name stored
                        // beside it tells them apart.
                        m_currentListType = 4; // CURRENT_LIST_OTHER;
                        m_currentOtherListTypeName = theList.BaseTemplate.ToString();

                        retStr = "<FolderMetaData>";
                        retStr = retStr + "<Type>" + theList.BaseTemplate.ToString() + "</Type>";
                        retStr = retStr + "<SPVersion>" + GetSPVersion().ToString() + "</SPVersion>";
                        // BaseTemplate and BaseType are concatenated without an explicit ToString,
                        // which gives the same enum names as calling ToString.
                        retStr = retStr + "<BaseTemplate>" + theList.BaseTemplate + "</BaseTemplate>";
                        retStr = retStr + "<BaseType>" + theList.BaseType + "</BaseType>";
                        retStr = retStr + "<ParentWebTemplateId>" + parentWebTemplateId + "</ParentWebTemplateId>";
                        retStr = retStr + "<ReadSecurity>" + theList.ReadSecurity.ToString() + "</ReadSecurity>";
                        retStr = retStr + "<WriteSecurity>" + theList.WriteSecurity.ToString() + "</WriteSecurity>";
                        retStr = retStr + "<AllowMultipleResponses>" + theList.AllowMultiResponses.ToString() + "</AllowMultipleResponses>";
                        // EnableVersioning is written only when GetListVersioning returns true.
                        // Its absence means versioning is off. OnQuickLaunch below follows the
                        // same rule.
                        if (GetListVersioning(theList) == true)
                            retStr = retStr + "<EnableVersioning>" + true.ToString() + "</EnableVersioning>";
                        retStr = retStr + "<EnableAttachments>" + theList.EnableAttachments.ToString() + "</EnableAttachments>";
                        retStr = retStr + "<EnableModeration>" + theList.EnableModeration.ToString() + "</EnableModeration>";
                        retStr = retStr + "<Hidden>" + theList.Hidden.ToString() + "</Hidden>";
                        retStr = retStr + "<MultipleDataList>" + theList.MultipleDataList.ToString() + "</MultipleDataList>";
                        retStr = retStr + "<Ordered>" + theList.Ordered.ToString() + "</Ordered>";
                        retStr = retStr + "<ShowUser>" + theList.ShowUser.ToString() + "</ShowUser>";
                        retStr = retStr + "<Direction>" + theList.Direction.ToString() + "</Direction>";
                        retStr = retStr + "<RequestAccess>" + theList.Permissions.RequestAccess.ToString() + "</RequestAccess>";
                        retStr = retStr + "<Description>" + SPEncode.HtmlEncode(theList.Description.ToString()) + "</Description>";

                        // Generic lists get list advanced properties, audience targeting and
                        // miscellaneous properties in place of the document-library specific
                        // helpers.
                        GetListAdvancedProperties(ref retStr, theList);

                        GetAudienceTargetingSetting(ref retStr, theList);

                        GetMiscellaneousProperties(ref retStr, theList);

                        // Anonymous file permission mask
                        try
                        {
                            // Omitted if the mask cannot be read, as in the library branches.
                            Int64 i64_temp = (Int64)theList.AnonymousPermMask;
                            retStr = retStr + "<AnonymousPermissionMask>" + i64_temp.ToString() + "</AnonymousPermissionMask>";
                        }
                        catch (System.Exception) { }

                        // User properties, workflow, alerts and the permission fallback are all
                        // requested with code 4, matching m_currentListType.
                        GetUserDefinedListProperties(ref errExceptionMsg, ref retStr, theList, 4);

                        // Workflow 
                        GetListWorkFlowAssociations(ref errExceptionMsg, ref wfRetStr, theList, 4);

                        // Alerts
                        GetAlerts(ref errExceptionMsg, ref retStr, theList, 4, 1000);

                        // On Quick Launch
                        if (GetQuickLaunchProperty(theList) == true)
                            retStr = retStr + "<OnQuickLaunch>" + true.ToString() + "</OnQuickLaunch>";

                        // When GetSPVersion() returns 3, permission markup is appended only if
                        // GetPermissions produced any text.
                        if (GetSPVersion() == 3)
                        {
                            string temp = "";
                            GetPermissions(ref errExceptionMsg, theList, ref temp);
                            if (temp.Length != 0)
                                retStr = retStr + temp;
                        }
                        else
                        {
                            GetListPermissions(ref errExceptionMsg, ref retStr, theList, 4);
                        }

                        GetListRssProperties(ref retStr, theList);

                        GetListAdvancedSettings(ref retStr, theList);

                        retStr = retStr + "</FolderMetaData>";
                        // As with the libraries, the NUL terminates the unprefixed workflow block.
                        wfRetStr = wfRetStr + '\u0000'; // add guard

                        byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                        byte[] bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                        byte[] bReturn2 = new UnicodeEncoding().GetBytes(wfRetStr);

                        // The buffer is length + XML + workflow bytes, and the method then falls
                        // through to the final return 0.
                        folderData = new byte[bLength.Length + bReturn.Length + bReturn2.Length];

                        bLength.CopyTo(folderData, 0);
                        bReturn.CopyTo(folderData, bLength.Length);
                        bReturn2.CopyTo(folderData, bLength.Length + bReturn.Length);
                    }
                }
                else
                {
                    // A path containing '/' is treated as a folder inside a list. It gets only a
                    // type tag and version, with no list lookup.
                    retStr = "<FolderMetaData><Type>Folder</Type><SPVersion>" + GetSPVersion().ToString() + "</SPVersion></FolderMetaData>";
                    // The NUL is part of the prefixed data here, as in the view and special-folder
                    // records.
                    retStr = retStr + '\u0000'; // add guard

                    byte[] bReturn = new UnicodeEncoding().GetBytes(retStr);
                    byte[] bLength = BitConverter.GetBytes((UInt32)(bReturn.Length));

                    // Folder records have no workflow block, so the buffer is just the 4-byte
                    // length plus the XML.
                    folderData = new byte[bLength.Length + bReturn.Length];
                    bLength.CopyTo(folderData, 0);
                    bReturn.CopyTo(folderData, bLength.Length);
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type, message and stack trace. folderData
                // keeps whatever value it had before the failure.
                errExceptionMsg = ex.ToString();
                return (-1);
            }
            // Reached by the library switch breaks, the generic list path and the folder path.
            // Branches that return early never get here.
            return (0);
        }
	}
}
