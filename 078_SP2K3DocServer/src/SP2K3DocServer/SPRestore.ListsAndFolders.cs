/*
 * Restores SharePoint lists, libraries, folders, views, list items and web parts from backed-up
 * metadata. checkAndCreateFolder reads a metadata file made of a length-prefixed UTF-16 XML block
 * and, when needed, trailing workflow association text. GetXmlData flattens that XML into a
 * hashtable. By its Type value, checkAndCreateFolder then either creates a list through createList
 * or walks the folder path, checking each level with doesFolderExist and creating missing ones
 * with createFolder. The fields m_otherListTemplateType, m_otherList and m_bOtherListExists are
 * set by getListTemplateType and checkAndCreateFolder and must be set before createList runs with
 * type 4. The view and item helpers delete existing matches unless m_bSkipIfExist is set.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.Security;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Meetings;
using Microsoft.SharePoint.SoapServer;

using ManagedLogging;

using PelvevelLimited.CVManaged.Utility;

using SP2K3DocServer.XMLUtil;

using SPDocInterface;

using FPSEHandler;

using System.Text;
using Microsoft.SharePoint.WebPartPages;

#endregion

namespace SP2K3DocServer
{
    /// <summary>
    /// The SPRestore class.
    /// </summary>
    public partial class SPRestore : ISPRestore
    {
        #region Private Methods

        /// <summary>
        /// Creates the list named by docLibName when it is absent, then applies the cached metadata
        /// and alerts. type selects the kind: 0 is a document library, 1 a picture library and 3 an
        /// XMLForm library. Any other value goes to the default branch, which uses
        /// m_otherListTemplateType. Returns 0 on success, including when nothing had to be done,
        /// and -1 with a message prepended to errExceptionMsg on failure.
        /// </summary>
        protected virtual int createList(ref string errExceptionMsg, SPWeb srcWeb,
                         string docLibName, Hashtable htCachedMetaData, int type, string workflowAssociation)
        {
            bool bListExists = false;

            try
            {
                // Check if the document library already exists.
                if (type != 4)
                {
                    // A name that still holds a path separator is not treated as a list, and the
                    // method returns 0 without creating anything. The folder walk in
                    // checkAndCreateFolder handles such paths instead.
                    if (docLibName.IndexOf('/') != -1 || docLibName.IndexOf('\\') != -1)
                    {
                        return 0;
                    }

                    try
                    {
                        // Existence is probed through the web's folder collection under the 100
                        // form of the name. Any exception from the lookup counts as "does not
                        // exist", so the list is then created.
                        bListExists = srcWeb.Folders[GetFolderNameOrTitleFromPath(docLibName, 100)].Exists;
                    }
                    catch
                    {
                        bListExists = false;
                    }
                }
                else
                {
                    // For type 4 the caller has already looked the list up and recorded the result
                    // in m_bOtherListExists, so no probe is made here.
                    bListExists = m_bOtherListExists;
                }

                switch (type)
                {
                    //document library
                    case 0:
                        if (!bListExists)
                        {
                            // The metadata keys are checked in a fixed order: AreaDocumentLibrary,
                            // AreaDocumentLibrary150, WikiPageLibrary, PagesLibrary, then
                            // BaseTemplate. The first key that is present decides the template,
                            // and later keys are ignored.
                            if (htCachedMetaData["AreaDocumentLibrary"] != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.DocumentLibrary);
                            }
                            else if (htCachedMetaData["AreaDocumentLibrary150"] != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.GanttTasks);
                            }
                            else if (htCachedMetaData["WikiPageLibrary"] != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.WebPageLibrary);
                            }
                            else if (htCachedMetaData["PagesLibrary"] != null)
                            {
                                // The raw value 850 is cast straight to the enum, so no named
                                // member is needed. AreSrcAndDstListsOfSameType accepts the same
                                // string "850" for a PAGES LIBRARY source.
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", (SPListTemplateType)850);
                            }
                            else
                            {
                                // SPListTemplate
                                SPListTemplate template = null;
                                // BaseTemplate is compared with each web template's
                                // Type.ToString(), so it must hold the enum member name exactly,
                                // case included. If it is missing or nothing matches, a plain
                                // document library is created.
                                string sBaseTemplate = (string)htCachedMetaData["BaseTemplate"];
                                if (sBaseTemplate != null)
                                {
                                    foreach (SPListTemplate t in srcWeb.ListTemplates)
                                    {
                                        if (t.Type.ToString() == sBaseTemplate)
                                        {
                                            template = t;
                                            break;
                                        }
                                    }
                                }

                                if (template != null)
                                {
                                    srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", template);
                                }
                                else
                                {
                                    srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.DocumentLibrary);
                                }
                            }

                            if (htCachedMetaData != null)
                            {
                                // The new list is fetched again by the same name so the metadata
                                // can be applied to the live object.
                                SPList spList = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, 100)];
                                SPDocumentLibrary docLibrary = (SPDocumentLibrary)spList;
                                // When the metadata step fails, its message is kept after a line
                                // naming the library and web, and the alert step is skipped.
                                if (addDocumentLibraryMetaData(ref errExceptionMsg, docLibrary, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strRestoreErrMsg = string.Format("Error adding meta-data to Document Library {0} under Web {1}\n\n",
                                                                        docLibName, srcWeb.Url.ToString());
                                    errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                    return -1;
                                }

                                // Alerts are added only after the metadata has been applied; the
                                // return value of addAlert is not checked.
                                addAlert(ref errExceptionMsg, spList, null, htCachedMetaData, 1000);
                            }
                        }

                        break;
                    //XMLForm Library
                    case 3:
                        if (!bListExists)
                        {
                            // XMLForm libraries always use the fixed XMLForm template, whatever
                            // BaseTemplate holds.
                            srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.XMLForm);

                            if (htCachedMetaData != null)
                            {
                                SPList spList = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, 100)];
                                if (addXMLFormLibraryMetaData(ref errExceptionMsg, spList, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strRestoreErrMsg = string.Format("Error adding meta-data to XMLForm Library {0} under Web {1}\n\n",
                                                                        docLibName, srcWeb.Url.ToString());
                                    errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                    return -1;
                                }

                                addAlert(ref errExceptionMsg, spList, null, htCachedMetaData, 1000);
                            }
                        }

                        break;
                    //Picture Library
                    case 1:
                        if (!bListExists)
                        {
                            // Picture libraries always use the fixed PictureLibrary template; the
                            // metadata step gets the list cast to SPPictureLibrary.
                            srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", SPListTemplateType.PictureLibrary);

                            if (htCachedMetaData != null)
                            {
                                SPList spList = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, 100)];
                                SPPictureLibrary picLibrary = (SPPictureLibrary)spList;
                                if (addPictureLibraryMetaData(ref errExceptionMsg, picLibrary, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strRestoreErrMsg = string.Format("Error adding meta-data to Picture Library {0} under Web {1}\n\n",
                                                                        docLibName, srcWeb.Url.ToString());
                                    errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                    return -1;
                                }

                                addAlert(ref errExceptionMsg, spList, null, htCachedMetaData, 1000);
                            }
                        }

                        break;
                    // This is the path for lists whose template type was resolved by
                    // getListTemplateType into m_otherListTemplateType.
                    default:
                        if (!bListExists)
                        {
                            SPListTemplate template = null;
                            // The web's template collection is searched first, so a template
                            // object from the web is preferred. When none has that type, the enum
                            // value itself is passed to Lists.Add.
                            foreach (SPListTemplate t in srcWeb.ListTemplates)
                            {
                                if (t.Type == m_otherListTemplateType)
                                {
                                    template = t;
                                    break;
                                }
                            }

                            if (template != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", template);
                            }
                            else
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, 100), "PelveVel Created", m_otherListTemplateType);
                            }
                        }

                        // Unlike cases 0, 1 and 3, this branch applies metadata even when the list
                        // already existed. That lets a restore update lists that are present.
                        if (htCachedMetaData != null)
                        {
                            if (bListExists)
                            {
                                String title = GetFolderNameOrTitleFromPath(docLibName, 100);
                                // Lists whose title IsStandardTemplateGallery recognises get no
                                // metadata or alerts when they already exist.
                                if (!IsStandardTemplateGallery(title))
                                {
                                    // m_otherList here is the list the caller found in
                                    // checkAndCreateFolder. For gallery types it may come from the
                                    // site collection's root web rather than srcWeb.
                                    if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        string strRestoreErrMsg = string.Format("Error adding meta-data to List {0} under Web {1}\n\n",
                                                                            docLibName, srcWeb.Url.ToString());
                                        errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                        return -1;
                                    }

                                    addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, 1000);
                                }
                            }
                            else
                            {
                                // Make sure we have an existing list
                                try
                                {
                                    // After a fresh create, m_otherList and m_bOtherListExists are
                                    // refreshed from srcWeb, so later calls see the list as
                                    // existing. A failed lookup clears the flag and returns -1.
                                    m_otherList = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, 100)];
                                    m_bOtherListExists = true;
                                }
                                catch (System.Exception)
                                {
                                    m_bOtherListExists = false;

                                    string strRestoreErrMsg = string.Format("Error opening List '{0}' of type '{1}' under Web '{2}'\n\n", docLibName,
                                                                                m_otherListTemplateType.ToString(), srcWeb.Url.ToString());
                                    errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                    return -1;
                                }

                                // Apply meta-data from XML file
                                if (GetFolderNameOrTitleFromPath(docLibName, 100) != GetFolderNameOrTitleFromPath(docLibName, 101))
                                {
                                    m_otherList.Title = GetFolderNameOrTitleFromPath(docLibName, 101);
                                }

                                try
                                {
                                    // Exceptions thrown while applying metadata or alerts to a
                                    // newly created list are swallowed, so the method still
                                    // returns 0. A -1 from addOtherListMetaData is still reported.
                                    if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        string strRestoreErrMsg = string.Format("Error adding meta-data to List {0} under Web {1}\n\n",
                                                                            docLibName, srcWeb.Url.ToString());
                                        errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                                        return -1;
                                    }

                                    addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, 1000);
                                }
                                catch { }
                            }
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception returns -1. The message names the list, the web, the numeric
                // type and the current m_otherListTemplateType; the exception text replaces any
                // earlier errExceptionMsg.
                string strRestoreErrMsg = string.Format("Error creating List {0} under Web {1} type {2} template {3}\n\n",
                                                        docLibName, srcWeb.Url.ToString(), type, m_otherListTemplateType);
                errExceptionMsg = strRestoreErrMsg + ex.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Creates the folder currentFolder beneath parentFolder. parentFolder is a path whose
        /// first segment names the list. Returns -1 when srcWeb is null, parentFolder is empty or
        /// any step throws; otherwise it returns 0.
        /// </summary>
        protected virtual int createFolder(ref string errExceptionMsg, SPWeb srcWeb,
                                   string parentFolder, string currentFolder)
        {
            if (srcWeb == null || parentFolder.Length == 0)
                return -1;

            // The path is split at its first '/', or at its first '\\' only when it has no '/'.
            // For example, "Docs/A/B" gives tmpParentFolder "Docs" and subSubFolder "A/B".
            int iSlashIndex = parentFolder.IndexOf('/');
            if (iSlashIndex < 0) iSlashIndex = parentFolder.IndexOf('\\');

            string tmpParentFolder = parentFolder;
            string subSubFolder = "";
            if (iSlashIndex >= 0)
            {
                tmpParentFolder = parentFolder.Substring(0, iSlashIndex);
                subSubFolder = parentFolder.Substring(iSlashIndex = iSlashIndex + 1);
            }

            SPList list;
            try
            {
                // The owning list is found by the 101 form of the first segment. A missing list
                // throws, and the catch below reports it.
                list = srcWeb.Lists[GetFolderNameOrTitleFromPath(tmpParentFolder, 101)];
                if (list.BaseType != SPBaseType.DocumentLibrary)
                {
                    // For lists that are not document libraries, the parent is rewritten as a
                    // server-relative URL under the list's root folder. For example,
                    // "/sites/x/Lists/L/A/B" is built from a root of "/sites/x/Lists/L" and the
                    // rest "A/B". The work is then handed to CreateListSubFolder.
                    if (subSubFolder != "")
                    {
                        parentFolder = list.RootFolder.ServerRelativeUrl + "/" + subSubFolder;
                    }
                    else
                    {
                        parentFolder = list.RootFolder.ServerRelativeUrl;
                    }

                    if (CreateListSubFolder(ref errExceptionMsg, list, parentFolder, currentFolder) < 0)
                        return -1;
                }
                else
                {
                    // Document libraries are handled through the web's folder API. The new
                    // subfolder is added under the 100 form of the full parent path, using the 100
                    // form of currentFolder as its name.
                    SPFolderCollection folders = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(parentFolder, 100)).SubFolders;
                    folders.Add(GetFolderNameOrTitleFromPath(currentFolder, 100));
                }
            }
            catch (System.Exception ex)
            {
                string strRestoreErrMsg = string.Format("Error creating folder {0} under {1} for Web {2}\n\n",
                    currentFolder, parentFolder, srcWeb.Url.ToString());
                errExceptionMsg = strRestoreErrMsg + ex.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Hook for folders inside lists that are not document libraries. Here it does nothing and
        /// returns 0, so createFolder reports success unless an override does the work.
        /// </summary>
        protected virtual int CreateListSubFolder(ref string errExceptionMsg, SPList list, string parentFolder, string currentFolder)
        {
            // subclass
            return 0;
        }

        // returns true if folder exists, false if not
        private bool doesFolderExist(ref string errExceptionMsg, SPWeb srcWeb, string folderName, int folderType)
        {
            try
            {
                // folderType 2 means folderName is "library" or "library/sub/path". Any other
                // value checks only whether the name matches a list's root folder. Any exception
                // makes the method return false.
                bool fFolderExists = false;
                // could be either a library name or folder path
                if (folderType == 2)
                {
                    // first try library name
                    SPList newDocLibList = null;
                    try
                    {
                        // The list is looked up first by the 101 form. If that throws, the 100
                        // form is tried; a second failure reaches the outer catch and yields
                        // false.
                        newDocLibList = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, 101)];
                    }
                    catch
                    {
                        // try title name if we couldn't find doc library using title (in case the doc library advanced setting Web Address name has been changed)
                        newDocLibList = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, 100)];
                    }

                    // An empty list ID is treated as "not found". Otherwise the library alone
                    // counts as existing until a subpath is checked.
                    if (newDocLibList.ID == Guid.Empty)
                    {
                        fFolderExists = false;
                    }
                    else
                    {
                        fFolderExists = true;
                    }

                    // A backslash is searched for before a forward slash, so "Docs/A/B" splits
                    // after "Docs". The folder checked is then RootFolder.ServerRelativeUrl +
                    // "/A/B", and its Exists value replaces the library result.
                    int slashIdx = folderName.IndexOf("\\");
                    if (slashIdx <= -1)
                    {
                        slashIdx = folderName.IndexOf("/");
                    }

                    if (slashIdx > -1)
                    {
                        slashIdx++;

                        String newFolderName = folderName.Substring(slashIdx);

                        SPFolder folder = srcWeb.GetFolder(newDocLibList.RootFolder.ServerRelativeUrl + "/" + newFolderName);

                        fFolderExists = folder.Exists;
                    }
                }
                // could also be a Area.files, Web.files path, etc.
                else
                {
                    SPList foundList = null;

                    try
                    {
                        // For other folder types, a failed lookup leaves foundList null and the
                        // result false.
                        foundList = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, 101)];
                    }
                    catch
                    {
                        foundList = null;
                    }

                    if (foundList != null)
                    {
                        SPFolder folder = foundList.RootFolder;

                        // The folder exists only if the list's root folder Name equals the 100
                        // form of folderName; a list found under a different root name gives
                        // false.
                        if (folder != null && folder.Name == GetFolderNameOrTitleFromPath(folderName, 100))
                        {
                            fFolderExists = folder.Exists;
                        }
                    }
                }

                if (fFolderExists)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private int checkAndCreateFolder(ref string errExceptionMsg, SPWeb srcWeb,
                                      string folderPath, string folderMetaDataPath)
        {
            string workflowAssociation = "";
            return checkAndCreateFolder(ref errExceptionMsg, srcWeb, folderPath, folderMetaDataPath, ref workflowAssociation);
        }

        /// <summary>
        /// Restores one backed-up folder or list. folderMetaDataPath, when not null, names the
        /// metadata file that drives list creation. Returns 0 when done, 2 for Area or Web metadata
        /// and 1000 when the first path segment does not exist. It returns -1 on any error.
        /// workflowAssociation receives the trailing association text when one is read.
        /// </summary>
        private int checkAndCreateFolder(ref string errExceptionMsg, SPWeb srcWeb,
                                      string folderPath, string folderMetaDataPath, ref string workflowAssociation)
        {
            try
            {
                // With no metadata file, the method goes straight to the path walk below.
                if (folderMetaDataPath != null)
                {
                    // File layout: a 4-byte length N, then N bytes of UTF-16 XML, then,
                    // optionally, workflow association text up to the end of the file. An empty
                    // file skips parsing and goes to the path walk.
                    System.IO.Stream stream = new System.IO.FileStream(folderMetaDataPath, FileMode.Open, FileAccess.Read);

                    long streamLength = stream.Length;

                    if (stream.Length > 0)
                    {
                        // Read swBackupBlkHdr.dwBlkLen (1 DWORD)
                        byte[] hd_len = new byte[4];
                        stream.Read(hd_len, 0, 4);

                        // BitConverter reads the length in the machine's byte order. On
                        // little-endian hosts, the bytes 58 02 00 00 give 600.
                        uint dwBackupBlkHdrLength = BitConverter.ToUInt32(hd_len, 0);

                        byte[] xmlData = new byte[dwBackupBlkHdrLength];
                        stream.Read(xmlData, 0, (int)dwBackupBlkHdrLength);

                        // The block is decoded with Encoding.Unicode (UTF-16), so N counts bytes,
                        // normally two per character.
                        System.Text.Encoding ascii = System.Text.Encoding.Unicode;
                        String restoreData = ascii.GetString(xmlData, 0, xmlData.Length);

                        XMLHelper xmlHelper = new XMLHelper();
                        // The XML is loaded once here only to validate it and reach the
                        // permissions. Invalid XML returns -1 without a message.
                        if (!xmlHelper.Load(restoreData))
                        {
                            return -1;
                        }

                        // Only when GetSPVersion() returns 3 are the role assignments under
                        // Permissions_List stored in m_listPermissions for later use.
                        if (GetSPVersion() == 3)
                        {
                            XmlNode rootNode = xmlHelper.GetRootNode();

                            // Get the permissions
                            m_listPermissions = rootNode.SelectNodes("Permissions_List/SPRoleAssignment");
                        }

                        Hashtable htCachedMetaData = new Hashtable();
                        // The metadata becomes a flat element-name-to-text hashtable. A parse
                        // failure keeps GetXmlData's message after a line naming the folder, web
                        // and file.
                        if (GetXmlData(ref errExceptionMsg, restoreData, ref htCachedMetaData) < 0)
                        {
                            string strRestoreErrMsg = string.Format("Error restoring folder {0} to Web {1} from {2}\n\n",
                                                                    folderPath, srcWeb.Url.ToString(), folderMetaDataPath);
                            errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                            return -1;
                        }

                        // Dispose used vars
                        xmlData = null;
                        restoreData = null;

                        // Type decides everything below. Without it the restore cannot tell a list
                        // from a folder, so it fails.
                        string strType = (string)htCachedMetaData["Type"];

                        if (strType == null)
                        {
                            string strRestoreErrMsg = string.Format("Cannot obtain  folder type. Error restoring folder {0} to Web {1} from {2}\n\n",
                                                                    folderPath, srcWeb.Url.ToString(), folderMetaDataPath);
                            errExceptionMsg = strRestoreErrMsg + errExceptionMsg;
                            htCachedMetaData.Clear();

                            return -1;
                        }

                        // Check if this requires DD restore
                        if (htCachedMetaData.ContainsKey("spdirectdip"))
                        {
                            // Once the spdirectdip key has been seen, m_bDDRestoreWorkflowAssoc
                            // stays true. This method never clears it, so later files also have
                            // their trailing data read as association text.
                            m_bDDRestoreWorkflowAssoc = true;
                        }

                        // Read workflow associations if required
                        if (m_bDDRestoreWorkflowAssoc)
                        {
                            // Everything after the XML block is the association text. Example: a
                            // 1,004-byte file whose header says 600 leaves 1,004 - 600 - 4 = 400
                            // bytes, without the 4 header bytes.
                            ulong ulDataLength = (ulong)streamLength - dwBackupBlkHdrLength - 4;

                            // The whole remainder is read in one call and decoded as UTF-16, like
                            // the XML block.
                            byte[] association = new byte[ulDataLength];
                            stream.Read(association, 0, (int)ulDataLength);

                            workflowAssociation = ascii.GetString(association, 0, association.Length);
                        }

                        stream.Close();

                        // Library types create the list and return 0 or -1. "Folder" breaks out to
                        // the path walk. "Area" and "Web" return 2, and the two listings-folder
                        // types return 0 with no work. Any other type is treated as a list
                        // template name or number.
                        switch (strType)
                        {
                            //document library
                            case "HomePageLibrary":
                            case "Document Library":
                                // Only document libraries receive the association text read above;
                                // the picture and XMLForm calls pass none.
                                if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData, 0, workflowAssociation) < 0)
                                {
                                    htCachedMetaData.Clear();
                                    return -1;
                                }
                                htCachedMetaData.Clear();

                                return 0;
                            //Picture Library
                            case "Picture Library":
                                if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData, 1) < 0)
                                {
                                    htCachedMetaData.Clear();
                                    return -1;
                                }
                                htCachedMetaData.Clear();

                                return 0;
                            //XMLForm Library
                            case "XMLForm Library":
                                if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData, 3) < 0)
                                {
                                    htCachedMetaData.Clear();
                                    return -1;
                                }
                                htCachedMetaData.Clear();

                                return 0;
                            // A plain folder has no list to create, so control leaves the switch
                            // and the folder path is walked and created level by level.
                            case "Folder":
                                htCachedMetaData.Clear();
                                break;
                            case "Area":
                            case "Web":  // For some reason, Form Library could have such type
                                htCachedMetaData.Clear();
                                return 2;
                            case "AreaListingsFolder":
                            case "WebMetaDataFilesFolder":
                                htCachedMetaData.Clear();
                                return 0;
                            default:
                                // getListTemplateType sets m_otherListTemplateType, which
                                // createList's default branch reads. An unknown type returns -1
                                // without a message, and the hashtable is not cleared.
                                if (getListTemplateType(ref errExceptionMsg, strType) < 0)
                                {
                                    return -1;
                                }

                                bool isWeb = false;
                                SPWeb targetWeb = null;
                                SPSite site = null;
                                try
                                {
                                    // For gallery types, the web at the site collection's URL is
                                    // opened and the list is looked up there instead of in srcWeb.
                                    // isWeb records that this web must be closed afterwards.
                                    if (IsStandardTemplateGallery(strType))
                                    {
                                        site = new SPSite(srcWeb.Site.Url);
                                        targetWeb = site.OpenWeb();
                                        isWeb = true;
                                    }
                                    else
                                    {
                                        targetWeb = srcWeb;
                                    }

                                    // The existence flag is set to true and reset if the lookup
                                    // throws. createList reads it for type 4, and m_otherList
                                    // keeps the found list for the metadata step.
                                    m_bOtherListExists = true;
                                    try
                                    {
                                        m_otherList = targetWeb.Lists[GetFolderNameOrTitleFromPath(folderPath, 101)];
                                    }
                                    catch
                                    {
                                        m_bOtherListExists = false;
                                    }
                                    if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData, 4) < 0)
                                    {
                                        htCachedMetaData.Clear();
                                        return -1;
                                    }

                                }
                                catch (System.Exception)
                                {
                                    m_bOtherListExists = false;
                                }
                                finally
                                {
                                    // Only a web opened here is closed, so a caller-owned srcWeb
                                    // is never closed. The SPSite created for a gallery is
                                    // disposed as well.
                                    if (isWeb)
                                    {
                                        targetWeb.Close();
                                    }
                                    if (site != null)
                                    {
                                        site.Dispose();
                                    }
                                }
                                htCachedMetaData.Clear();

                                return 0;
                        }
                    }
                }

                // Path walk: the first segment must already exist; the deeper levels are created
                // when missing. For "Docs/A/B", "Docs" is checked, then "Docs/A" and "Docs/A/B"
                // are each created under their parent if absent.
                bool bProcessFolder = false;

                string[] folderArray = null;
                string tempStr2 = "";
                // Only '/' splits the path here. A backslash stays inside a segment.
                folderArray = folderPath.Split("/".ToCharArray());

                string tempStr = null;

                foreach (string s in folderArray)
                {
                    if (!bProcessFolder)
                    {
                        tempStr = string.Copy(s);
                        bProcessFolder = true;

                        // A first segment that does not exist stops the walk with 1000 rather than
                        // -1, so the caller can tell this case from an error.
                        if (!doesFolderExist(ref errExceptionMsg, srcWeb, tempStr, 0))
                        {
                            return 1000;
                        }

                        tempStr2 = string.Copy(s);

                        continue;
                    }
                    else
                    {
                        // tempStr3 is the path so far plus the current segment. It becomes the
                        // parent for the next level.
                        String tempStr3 = tempStr2 + "/" + s;

                        // Thanks to &&, createFolder runs only when doesFolderExist reports the
                        // level missing. Creation failure returns -1, with createFolder's message.
                        if (!doesFolderExist(ref errExceptionMsg, srcWeb, tempStr3, 2) &&
                            createFolder(ref errExceptionMsg, srcWeb, tempStr2, tempStr3) < 0)
                        {
                            return -1;
                        }

                        tempStr2 = tempStr3;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including file I/O, becomes -1. The message names the folder and
                // holds the exception text.
                string strRestoreErrMsg = string.Format("Error checking folder {0}\n\n", folderPath);
                errExceptionMsg = strRestoreErrMsg + ex.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Escapes each bare '&amp;' as "&amp;amp;" so the backup XML can be parsed. Only
        /// "&amp;amp;", "&amp;quot;", "&amp;#39;", "&amp;apos;", "&amp;#34;", "&amp;lt;" and
        /// "&amp;gt;" are left alone. Any other '&amp;', including other numeric references, is
        /// escaped; "a&amp;b&amp;amp;c" becomes "a&amp;amp;b&amp;amp;c".
        /// </summary>
        private string EscapeXMLData(string xmlData)
        {
            try
            {
                string tempData = xmlData;
                char[] searchString = { '&' };
                int index = 0;
                int indexOf;

                EvEventLogger.Instance.Debug(0, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Escaping XML string as dwEnableXmlModification is set.");

                while (true)
                {
                    // The search restarts from index each time and ends when no '&' remains after
                    // it.
                    indexOf = tempData.IndexOfAny(searchString, index);

                    if (indexOf == -1)
                    {
                        break;
                    }

                    if (tempData[indexOf].ToString().CompareTo("&") == 0)
                    {
                        // For a known entity, the scan resumes 4 characters on. That lands inside
                        // the entity text, which holds no '&', so nothing is skipped or rescanned.
                        if (tempData.Substring(indexOf + 1).StartsWith("amp;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("quot;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("#39;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("apos;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("#34;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("lt;"))
                        {
                            index = indexOf + 4;
                        }
                        else if (tempData.Substring(indexOf + 1).StartsWith("gt;"))
                        {
                            index = indexOf + 4;
                        }
                        else
                        {
                            // Inserting "amp;" after the '&' turns it into "&amp;"; for "a&b" the
                            // result is "a&amp;b" and the search resumes inside the inserted text,
                            // which holds no '&'.
                            tempData = tempData.Insert(indexOf + 1, "amp;");
                            index = indexOf + 4;
                        }
                    }
                }

                // xmlData is replaced only after the whole scan succeeds. If an exception occurs,
                // it is logged and the input is returned unchanged.
                xmlData = tempData;
            }
            catch (Exception e)
            {
                EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Error escaping XML data {0}", e.Message);
            }

            return xmlData;
        }

        /// <summary>
        /// Turns the backup XML into name/value pairs. Each text node is stored under the name of
        /// the most recent start element, so nesting is flattened.
        /// `&lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;/a&gt;` gives b="1", and a gets no entry. Attributes
        /// are never stored. Returns 0, or -1 with the exception message.
        /// </summary>
        private int GetXmlData(ref string errExceptionMsg, String xmlData,
                               ref Hashtable htCachedMetaData)
        {
            try
            {
                // Chr(20) Decimal == 4sp Integer; Chr(20)==";"
                // This is done to prevent the xmlParser from interpreting ";" as a
                // end attribute mark
                // This needs to be done due to the values associated with sp:number=" "

                Byte[] byteArray = { 20 };
                // The one-byte array {20} is decoded as ASCII into a one-character string, the
                // control character with code 20. Every such character in the XML is replaced by
                // ';' before parsing.
                byte[] hd_len = byteArray;
                Encoding ascii = Encoding.ASCII;

                Char[] charArray2 = new Char[ascii.GetCharCount(hd_len, 0, hd_len.Length)];
                ascii.GetChars(hd_len, 0, hd_len.Length, charArray2, 0);
                //  Next statement converts encoded bytes to Unicode characters
                String sSpecialChar = new string(charArray2);

                // Escaping, when m_bIsEnableXmlModification is set, runs before the replacement
                // and before parsing, so stray '&' characters do not make the reader throw.
                if (m_bIsEnableXmlModification)
                {
                    xmlData = EscapeXMLData(xmlData);
                }

                XmlTextReader reader = new XmlTextReader(new StringReader(xmlData.Replace(sSpecialChar, ";")));

                // Whitespace-only nodes are dropped, so indentation between elements never
                // produces a Text entry.
                reader.WhitespaceHandling = WhitespaceHandling.None;

                var string_name = "";

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string_name = reader.Name;
                            break;

                        case XmlNodeType.Text:
                            // Hashtable.Add throws on a repeated key, so two elements with the
                            // same name and text fail the whole parse with -1. Element names must
                            // therefore be unique, for example Field_0_Title and Field_1_Title.
                            htCachedMetaData.Add(string_name, reader.Value);
                            break;

                        case XmlNodeType.Attribute:
                            break;

                        case XmlNodeType.EndElement:
                            break;
                    }
                }

                reader.Close();
            }
            catch (Exception e)
            {
                errExceptionMsg = e.Message;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Resolves strListType into m_otherListTemplateType. Returns 0 on success and -1
        /// otherwise, without setting errExceptionMsg. An exact, case-sensitive name in the
        /// SPListTypes table wins first.
        /// </summary>
        protected virtual int getListTemplateType(ref string errExceptionMsg, string strListType)
        {
            for (int i = 0; i < SPListTypes.GetLength(0); i++)
            {
                if (SPListTypes[i].sListName.CompareTo(strListType) == 0)
                {
                    m_otherListTemplateType = (SPListTemplateType)SPListTypes[i].iListType;
                    return 0;
                }
            }

            // Otherwise the text must consist only of digits, so "-1" or "1 0" return -1.
            for (int i = 0; i < strListType.Length; i++)
            {
                if (!char.IsDigit(strListType, i))
                {
                    return -1;
                }
            }

            try
            {
                // The digit string is converted and cast to the enum, so numbers without a named
                // member are accepted. An empty string passes the digit loop, but Convert.ToInt32
                // throws FormatException and the method returns -1. "99999999999" overflows and
                // also returns -1.
                m_otherListTemplateType = (SPListTemplateType)System.Convert.ToInt32(strListType);
            }
            catch (System.FormatException)
            {
                return -1;
            }
            catch (System.OverflowException)
            {
                return -1;
            }
            catch (System.ArgumentException)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Prepares one view for restore by deleting any existing view with the same title from
        /// m_views, unless m_bSkipIfExist is set. Returns 0 if it deleted, 1 if a match was kept, 2
        /// if none matched and -1 on error.
        /// </summary>
        private int checkAndDeleteViewIfNeeded(ref string errExceptionMsg, Hashtable htCachedMetaData, string sView, bool isRssView)
        {
            bool fViewWithSameIDAndTitleExists = false;
            bool fDeleted = false;

            try
            {
                if (!isRssView)
                {
                    // sView is "<Name>:<ID>", split at the last colon, so "My:View:12" gives the
                    // title "My:View". Only the title is compared below.
                    int iColon = sView.LastIndexOf(":");

                    string sTitle;
                    string sID;

                    if (iColon > -1)
                    {
                        try
                        {
                            sTitle = sView.Substring(0, iColon);
                            iColon++;
                            sID = sView.Substring(iColon);
                        }
                        catch (Exception)
                        {
                            errExceptionMsg = "Error parsing '" + sView + "'";
                            return -1;
                        }
                    }
                    else
                    {
                        // Text with no colon is rejected with -1 before any view is touched.
                        errExceptionMsg = string.Format("View '{0}' is not in <Name>:<ID> format.", sView);
                        return -1;
                    }

                    // store ids of views to be deleted since we can't delete the view while enumerating the collection
                    List<Guid> idsOfViews = new List<Guid>();
                    foreach (SPView view in m_views)
                    {
                        if (view.Title == sTitle)
                        {
                            fViewWithSameIDAndTitleExists = true;

                            // Every view with the matching title is collected, so duplicates are
                            // all removed. With m_bSkipIfExist set, a match is only noted and the
                            // result is 1.
                            if (m_bSkipIfExist == false)
                            {
                                fDeleted = true;
                                idsOfViews.Add(view.ID);
                            }
                        }
                    }

                    // delete the views by ID
                    foreach (Guid ID in idsOfViews)
                    {
                        // Deletion happens after the enumeration has finished, because deleting
                        // changes the collection being enumerated.
                        m_views.Delete(ID);
                    }
                }
                else
                {
                    // For an RSS view, the first view titled "rssview" (any case) is deleted even
                    // when m_bSkipIfExist is set. The loop stops straight after the delete.
                    foreach (SPView view in m_views)
                    {
                        if (view.Title.ToLower() == "rssview")
                        {
                            fViewWithSameIDAndTitleExists = true;
                            fDeleted = true;

                            m_views.Delete(view.ID);

                            break;
                        }
                    }
                }

                if (fViewWithSameIDAndTitleExists)
                {
                    if (fDeleted)
                    {
                        return 0;
                    }
                }

                if (fViewWithSameIDAndTitleExists && !fDeleted)
                {
                    return 1;
                }

                if (!fViewWithSameIDAndTitleExists)
                {
                    return 2;
                }
            }
            catch (Exception ex)
            {
                errExceptionMsg = ex.ToString();
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Looks up the list item whose ID is recorded in the cached metadata and deletes it from
        /// m_otherList unless m_bSkipIfExist is set. Returns 0 if deleted, 1 if kept, 2 if absent
        /// and -1 on error.
        /// </summary>
        private int checkAndDeleteItemIfNeeded(ref string errExceptionMsg, Hashtable htCachedMetaData, string sItemName)
        {
            bool fFoundIdProperty = false;
            bool fEmptyIdValue = false;
            bool fEmptyIdType = false;

            string sKey = "";
            string sTitle = "";
            string sInternalName = "";
            string sValue = "";
            string sType = "";

            // A missing TotalFields converts to 0, so no field is scanned and the "Cannot find
            // property 'ID'" error is returned.
            int iTotalFields = System.Convert.ToInt32((string)htCachedMetaData["TotalFields"]);

            for (int iFieldIndex = 0; iFieldIndex < iTotalFields; iFieldIndex++)
            {
                sKey = string.Format("Field_{0}_Title", iFieldIndex);
                sTitle = (string)htCachedMetaData[sKey];

                if (sTitle != null)
                {
                    sKey = string.Format("Field_{0}_InternalName", iFieldIndex);
                    sInternalName = (string)htCachedMetaData[sKey];

                    if (sInternalName != null)
                    {
                        // A field counts as the ID when either its title or its internal name is
                        // "ID". The scan stops at the first such field, whether or not it has a
                        // value.
                        if (sTitle == "ID" || sInternalName == "ID")
                        {
                            fFoundIdProperty = true;

                            sKey = string.Format("Field_{0}_TypeAsString", iFieldIndex);
                            sType = (string)htCachedMetaData[sKey];

                            if (sType == null)
                            {
                                fEmptyIdType = true;
                            }

                            sKey = string.Format("Field_{0}_Value", iFieldIndex);
                            sValue = (string)htCachedMetaData[sKey];
                            if (sValue != null)
                            {
                                break;
                            }
                            else
                            {
                                fEmptyIdValue = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Errors are checked in order: missing ID field, then missing value, then missing
            // type. A field lacking both value and type reports the empty value.
            if (!fFoundIdProperty)
            {
                errExceptionMsg = "Cannot find property 'ID' in the Item meta-data.";
                return -1;
            }

            if (fEmptyIdValue)
            {
                errExceptionMsg = "Property 'ID' has empty value in the Item meta-data.";
                return -1;
            }

            if (fEmptyIdType)
            {
                errExceptionMsg = "Property 'ID' has empty type in the Item meta-data.";
                return -1;
            }

            SPQuery query = new SPQuery();
            // Both parts are XML-escaped before going into CAML. For type "Counter" and value "7",
            // the query is `<Where><Eq><FieldRef Name='ID'/><Value
            // Type='Counter'>7</Value></Eq></Where>`.
            string strQuery = string.Format("<Where><Eq><FieldRef Name='ID'/><Value Type='{0}'>{1}</Value></Eq></Where>",
                                            System.Security.SecurityElement.Escape(sType), System.Security.SecurityElement.Escape(sValue));
            query.Query = strQuery;

            SPListItemCollection items = m_otherList.GetItems(query);

            bool fExists = false;
            bool fDeletionAttempted = false;
            if (items.Count > 0)
            {
                fExists = true;

                if (m_bSkipIfExist == false)
                {
                    try
                    {
                        // Only the first returned item is deleted. A failed delete returns -1 with
                        // the full exception text.
                        items.Delete(0);
                        fDeletionAttempted = true;
                    }
                    catch (Exception ex)
                    {
                        errExceptionMsg = ex.ToString();
                        return -1;
                    }
                }
            }

            if (fExists)
            {
                if (fDeletionAttempted)
                {
                    return 0;
                }
            }

            if (fExists && !fDeletionAttempted)
            {
                return 1;
            }

            if (!fExists)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Reports whether a backed-up list type name strSrcList (matched case-insensitively) fits
        /// the destination's template name strDstList. For document libraries, it checks the
        /// destination base type strDstListBaseType instead. For example, "Wiki Page Library" with
        /// "WebPageLibrary" is true.
        /// </summary>
        protected bool AreSrcAndDstListsOfSameType(string strSrcList, string strDstList, string strDstListBaseType)
        {
            bool sameTypes = true;

            String strSrcListUpper = strSrcList.ToUpper();

            switch (strSrcListUpper)
            {
                case "DOCUMENT LIBRARY":
                    // Any destination whose base type is DocumentLibrary matches, whatever its
                    // template name.
                    if (strDstListBaseType.ToUpper() != "DOCUMENTLIBRARY")
                    {
                        sameTypes = false;
                    }
                    break;
                case "WIKI PAGE LIBRARY":
                    if (strDstList.ToUpper() != "WIKIPAGELIBRARY" && strDstList.ToUpper() != "WEBPAGELIBRARY")
                    {
                        sameTypes = false;
                    }
                    break;
                case "DATA CONNECTION LIBRARY":
                    // These types accept either the template name in any case or the exact numeric
                    // string shown.
                    if (strDstList.ToUpper() != "DATACONNECTIONLIBRARY" && strDstList.CompareTo("130") != 0)
                    {
                        sameTypes = false;
                    }
                    break;
                case "TRANSLATION MANAGEMENT LIBRARY":
                    if (strDstList.ToUpper() != "TRANSLATIONMANAGEMENTLIBRARY" && strDstList.CompareTo("1300") != 0)
                    {
                        sameTypes = false;
                    }
                    break;
                case "SLIDE LIBRARY":
                    if (strDstList.ToUpper() != "SLIDELIBRARY" && strDstList.CompareTo("2100") != 0)
                    {
                        sameTypes = false;
                    }
                    break;
                case "REPORT LIBRARY":
                    if (strDstList.ToUpper() != "REPORTLIBRARY" && strDstList != "433")
                    {
                        sameTypes = false;
                    }
                    break;
                case "PAGES LIBRARY":
                    // Pages libraries match only the exact string "850"; no name form is accepted.
                    if (strDstList != "850")
                    {
                        sameTypes = false;
                    }
                    break;
                case "PICTURE LIBRARY":
                    if (strDstList.ToUpper() != "PICTURELIBRARY")
                    {
                        sameTypes = false;
                    }
                    break;
                case "XMLFORM LIBRARY":
                    if (strDstList.ToUpper() != "XMLFORM")
                    {
                        sameTypes = false;
                    }
                    break;
                case "KNOWLEDGEBASE":
                    if (strDstList.ToUpper() != "KNOWLEDGEBASE" && strDstList.CompareTo("1010") != 0)
                    {
                        sameTypes = false;
                    }
                    break;
                case "LANGUAGESANDTRANSLATORS":
                    if (strDstList.ToUpper() != "LANGUAGESANDTRANSLATORS" && strDstList.CompareTo("1301") != 0)
                    {
                        sameTypes = false;
                    }
                    break;
                default:
                    // Unlisted types match when the two names are equal ignoring case, so
                    // "Announcements" matches "ANNOUNCEMENTS".
                    if (strSrcListUpper != strDstList.ToUpper())
                    {
                        sameTypes = false;
                    }
                    break;
            }

            return sameTypes;
        }

        /// <summary>
        /// Adds the cached web parts WebPart_0_DATA through WebPart_{TotalWebParts-1}_DATA to
        /// spFile. Returns 0, or -1 when any part failed. Missing entries are skipped without
        /// counting as errors.
        /// </summary>
        private int SetWebParts(ref string errExceptionMsg, ref SPFile spFile, ref Hashtable htCachedMetaData, bool isWebMetaDataFile)
        {
            SPWeb spWeb = spFile.ParentFolder.ParentWeb;

            // A missing TotalWebParts converts to 0, so nothing is added and 0 is returned.
            int iNumWebPartsToSet = System.Convert.ToInt32((string)htCachedMetaData["TotalWebParts"]);

            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService(spWeb);

            int iNumErrors = 0;

            for (int iWebPartToSet = 0; iWebPartToSet < iNumWebPartsToSet; iWebPartToSet++)
            {
                string strKey = string.Format("WebPart_{0}_DATA", iWebPartToSet);
                string strWebPartData = (string)htCachedMetaData[strKey];

                if (strWebPartData != null)
                {
                    if (isWebMetaDataFile)
                    {
                        string strWebPartPath = spWeb.Url + "/" + spFile.Name;

                        try
                        {
                            webPartPagesService.AddWebPart(strWebPartPath, strWebPartData, Storage.Shared);
                        }
                        catch (Microsoft.SharePoint.SoapServer.SoapServerException e)
                        {
                            ++iNumErrors;

                            // Each SOAP failure replaces errExceptionMsg rather than appending to
                            // it, so only the last failure's detail remains.
                            errExceptionMsg = "The List has a different GUID than that was at the backup time, ignore the below error\n\n" + ((SoapException)e).Detail.InnerText;
                        }
                    }
                    else
                    {
                        // Other files get their parts added to the file's shared web part
                        // collection.
                        SPWebPartCollection webParts = spFile.GetWebPartCollection(Storage.Shared);

                        try
                        {
                            // Backup the Titlebar setting
                            bool fTitleBarStatus = RemoveXMLNodeWithValue(ref strWebPartData, "ZoneID", "TitleBar");

                            // RemoveXMLNodeWithValue runs on strWebPartData before the add, with
                            // "ZoneID" and "TitleBar". When it returns true, the added part is set
                            // to zone "TitleBar", marked included and saved again.
                            Guid webPartId = webParts.Add(strWebPartData);

                            if (fTitleBarStatus)
                            {
                                WebPart webpart = webParts[webPartId];

                                webpart.ZoneID = "TitleBar";
                                webpart.IsIncluded = true;

                                webParts.SaveChanges(webpart.StorageKey);
                            }
                        }
                        catch (Exception ex)
                        {
                            ++iNumErrors;
                            // Errors here are appended, so every failure's text is kept.
                            errExceptionMsg = errExceptionMsg + "\n\n" + ex.ToString();
                        }
                    }
                }
            }

            // A failure does not stop the loop. The count of failed parts and the file URL are
            // prepended once, after all parts were tried.
            if (iNumErrors > 0)
            {
                string strCVErrMsg = string.Format("Error setting '{0}' WebPart(s) in file '{1}'.", iNumErrors, spFile.Url);
                errExceptionMsg = strCVErrMsg + errExceptionMsg;

                return -1;
            }

            return 0;
        }

        #endregion
    }
}
