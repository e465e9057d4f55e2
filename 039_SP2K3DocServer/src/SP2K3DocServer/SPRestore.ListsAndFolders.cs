/*
 * Restores SharePoint lists, libraries and folders onto a target web from backup metadata.
 * checkAndCreateFolder reads a metadata file made of a 4-byte length, that many bytes of UTF-16
 * XML and an optional trailing workflow-association string. It flattens the XML into a hashtable
 * with GetXmlData and dispatches on its "Type" value to createList. For other list types it first
 * sets m_otherListTemplateType through getListTemplateType, and m_otherList and
 * m_bOtherListExists, which createList then reads, so those fields must be set before that call.
 * When there is no metadata, it walks the folder path with doesFolderExist and createFolder,
 * creating missing subfolders. The view and item helpers delete existing entries unless
 * m_bSkipIfExist is set, and report 0 when deleted, 1 when kept and 2 when absent.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Web;
using Microsoft.Win32;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data;

// to get the xml from metadata xml file
using SP2K3DocServer.XMLUtil;

using ManagedLogging;

namespace SP2K3DocServer
{
    public partial class SPRestore : SPDocInterface.ISPRestore
    {
        /// <summary>
        /// Creates the list named by docLibName on srcWeb when it does not already exist, choosing
        /// the template from type and the cached metadata, then applies the metadata and alerts.
        /// Returns 0 on success or when nothing needs doing, and -1 on failure with errExceptionMsg
        /// filled. The OTHER type depends on m_bOtherListExists, m_otherList and
        /// m_otherListTemplateType, which the caller must set first.
        /// </summary>
        protected virtual int createList(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb srcWeb, string docLibName, System.Collections.Hashtable htCachedMetaData, int type, string workflowAssociation)
        {
            bool bFolderExists = false;
            try
            {
                // Library types check existence by folder on the web; OTHER uses the flag the
                // caller set from a display-name lookup instead.
                if (type != (int)METADATA_TYPE.OTHER)
                {
                    // A name containing a path separator is a nested folder, not a top-level list,
                    // so the method returns 0 without creating anything.
                    if (docLibName.IndexOf('/') != -1 || docLibName.IndexOf('\\') != -1)
                    {
                        return 0;
                    }
                    else
                    {
                        try
                        {
                            // The Folders indexer throws for an unknown name, so the catch below
                            // treats any lookup failure as "does not exist".
                            bFolderExists = srcWeb.Folders[GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME)].Exists;
                        }
                        catch
                        {
                            bFolderExists = false;
                        }
                    }
                }
                else
                {
                    bFolderExists = m_bOtherListExists;
                }
                switch (type)
                {
                    case (int)METADATA_TYPE.DOCUMENT_LIBRARY:

                        // An existing document library is left as it is: no metadata and no alerts
                        // are applied to it.
                        if (!bFolderExists)
                        {
                            // The marker keys are checked for presence only, not for value, and
                            // the first one found wins, so their order decides the template when
                            // several are present.
                            if (htCachedMetaData["AreaDocumentLibrary"] != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                       "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.DocumentLibrary);
                            }
                            else if (htCachedMetaData["AreaDocumentLibrary150"] != null)
                            {
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                       "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.GanttTasks);
                            }
                            else if (htCachedMetaData["WikiPageLibrary"] != null)
                            {
                                //create the wiki page library.
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                       "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.WebPageLibrary);
                            }
                            else if (htCachedMetaData["PagesLibrary"] != null)
                            {
                                //create the pages library.
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                       "PelveVel Created", (Microsoft.SharePoint.SPListTemplateType)850);
                            }
                            else
                            {
                                Microsoft.SharePoint.SPListTemplate listTemplate = null;
                                // BaseTemplate holds the template type as text and is compared
                                // with each target template's Type.ToString(), so a value such as
                                // "DocumentLibrary" matches by enum name. A numeric string would
                                // match only an undefined enum value, whose ToString is the number
                                // itself.
                                string strListTemplateType = (string)htCachedMetaData["BaseTemplate"];
                                if (strListTemplateType != null)
                                {
                                    foreach (Microsoft.SharePoint.SPListTemplate lTemplate in srcWeb.ListTemplates)
                                    {
                                        // Now that we know the library template used at the source, we find the same
                                        // template on the target farm
                                        if (lTemplate.Type.ToString() == strListTemplateType)
                                        {
                                            listTemplate = lTemplate;
                                            break;
                                        }
                                    }
                                }
                                // When no template on the target matches, or BaseTemplate is
                                // absent, a plain document library is created instead.
                                if (listTemplate != null)
                                    // create with proper settings as found in metadata
                                    srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                        "PelveVel Created", listTemplate);
                                else
                                    // create a default Document Library with no base secified
                                    srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                        "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.DocumentLibrary);

                            }
                            if (htCachedMetaData != null)
                            {
                                // The list is fetched again by its folder name because that is the
                                // name it was created under.
                                Microsoft.SharePoint.SPList list = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME)];
                                // If the chosen template does not produce an SPDocumentLibrary,
                                // this cast throws and the outer catch turns it into -1.
                                Microsoft.SharePoint.SPDocumentLibrary docLib = (Microsoft.SharePoint.SPDocumentLibrary)list;
                                // On failure the context line is put before the detail that
                                // addDocumentLibraryMetaData already wrote into errExceptionMsg.
                                if (addDocumentLibraryMetaData(ref errExceptionMsg, docLib, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strTempErrExceptionMsg = string.Format("Error adding meta-data to Document Library {0}" +
                                        " under Web {1}\n\n", docLibName, srcWeb.Url);
                                    errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                                    return -1;
                                }
                                //set file name for alert files
                                addAlert(ref errExceptionMsg, list, null, htCachedMetaData, 1000);
                            }
                        }
                        break;

                    case (int)METADATA_TYPE.XMLFORM_LIBRARY:
                        // XML form libraries are applied as a plain SPList, so no cast can fail
                        // here.
                        if (!bFolderExists)
                        {
                            // create a default XML Form Library with no base secified
                            srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                   "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.XMLForm);
                            if (htCachedMetaData != null)
                            {
                                Microsoft.SharePoint.SPList list = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME)];
                                if (addXMLFormLibraryMetaData(ref errExceptionMsg, list, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strTempErrExceptionMsg = string.Format("Error adding meta-data to XMLForm Library {0}" +
                                        " under Web {1}\n\n", docLibName, srcWeb.Url);
                                    errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                                    return -1;
                                }
                                //set file name for alert files
                                addAlert(ref errExceptionMsg, list, null, htCachedMetaData, 1000);
                            }
                        }
                        break;
                    case (int)METADATA_TYPE.PICTURE_LIBRARY:

                        if (!bFolderExists)
                        {
                            // create a default Picture Library with no base secified
                            srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                   "PelveVel Created", Microsoft.SharePoint.SPListTemplateType.PictureLibrary);
                            if (htCachedMetaData != null)
                            {
                                Microsoft.SharePoint.SPList list = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME)];
                                // Picture metadata needs the SPPictureLibrary view of the list;
                                // any other list type makes the cast throw into the outer catch.
                                Microsoft.SharePoint.SPPictureLibrary picLib = (Microsoft.SharePoint.SPPictureLibrary)list;
                                if (addPictureLibraryMetaData(ref errExceptionMsg, picLib, htCachedMetaData, workflowAssociation) < 0)
                                {
                                    string strTempErrExceptionMsg = string.Format("Error adding meta-data to Picture Library {0}" +
                                        " under Web {1}\n\n", docLibName, srcWeb.Url);
                                    errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                                    return -1;
                                }

                                //set file name for alert files
                                addAlert(ref errExceptionMsg, list, null, htCachedMetaData, 1000);
                            }
                        }
                        break;

                    // Unrecognised type values fall into the same branch as OTHER and use
                    // m_otherListTemplateType.
                    case (int)METADATA_TYPE.OTHER:
                    default:
                        if (!bFolderExists)
                        {
                            Microsoft.SharePoint.SPListTemplate listTemplate = null;
                            // Now that we know the library template used at the source, we find the same
                            // template on the target farm
                            foreach (Microsoft.SharePoint.SPListTemplate lTemplate in srcWeb.ListTemplates)
                            {
                                // Here the enum values are compared directly, unlike the string
                                // comparison used for document libraries.
                                if (lTemplate.Type == m_otherListTemplateType)
                                {
                                    listTemplate = lTemplate;
                                    break;
                                }
                            }
                            // create with proper settings as found in metadata
                            if (listTemplate != null)
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                    "PelveVel Created", listTemplate);
                            else
                                srcWeb.Lists.Add(GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME),
                                    "PelveVel Created", m_otherListTemplateType);
                        }

                        if (htCachedMetaData != null)
                        {
                            // Unlike the library branches, an existing OTHER list still has its
                            // metadata and alerts reapplied, through the m_otherList the caller
                            // resolved, unless its name is a standard template gallery.
                            if (bFolderExists)
                            {
                                string strListDisplayName = GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME);
                                if (!IsStandardTemplateGallery(strListDisplayName))
                                {
                                    if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        string strTempErrExceptionMsg = string.Format("Error adding meta-data to List {0}" +
                                            " under Web {1}\n\n", docLibName, srcWeb.Url);
                                        errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                                        return -1;
                                    }
                                    addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, 1000);
                                }
                            }
                            else
                            {
                                //set the m_otherList
                                try
                                {
                                    // After creation the list is read back so that m_otherList and
                                    // m_bOtherListExists describe the new list for the metadata
                                    // calls below.
                                    m_otherList = srcWeb.Lists[GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME)];
                                    m_bOtherListExists = true;
                                }
                                catch (Exception)
                                {
                                    // The flag is cleared so later steps do not treat the missing
                                    // list as present.
                                    m_bOtherListExists = false;
                                    string strTempSE = "Error opening List '{0}' of type '{1}' under Web '{2}'\n\n";

                                    string strTmpErrExceptionMsg = string.Format(strTempSE,
                                        docLibName, m_otherListTemplateType.ToString(), srcWeb.Url);
                                    errExceptionMsg = strTmpErrExceptionMsg + errExceptionMsg;
                                    return -1;
                                }
                                //The list is created with the folder name; give it the display name when the two differ
                                if (GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.FOLDER_NAME) !=
                                    GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.DISPLAY_NAME))
                                {
                                    // For example, with a folder name of "MyList" and a display
                                    // name of "My List", the list keeps "MyList" as its URL and
                                    // its Title becomes "My List".
                                    m_otherList.Title = GetFolderNameOrTitleFromPath(docLibName, (int)METADATA_PATH_TYPE.DISPLAY_NAME);
                                }
                                
                                // Any exception from metadata or alert restore is swallowed here,
                                // so the method still returns 0.
                                try
                                {
                                    if (addOtherListMetaData(ref errExceptionMsg, m_otherList, htCachedMetaData, workflowAssociation) < 0)
                                    {
                                        string strTempErrExceptionMsg = string.Format("Error adding meta-data to List {0}" +
                                            " under Web {1}\n\n", docLibName, srcWeb.Url);
                                        errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                                        return -1;
                                    }
                                    addAlert(ref errExceptionMsg, m_otherList, null, htCachedMetaData, 1000);
                                }
                                catch
                                {
                                }
                            }
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // The outer catch replaces errExceptionMsg instead of prefixing it, so detail
                // written by earlier calls is dropped in favour of ex.Message.
                string strTempSE = "Error creating List {0} under Web {1} type {2} template {3}\n\n";

                string strTmpErrExceptionMsg = string.Format(strTempSE,
                    docLibName, srcWeb.Url, type, m_otherListTemplateType);
                errExceptionMsg = strTmpErrExceptionMsg + ex.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Creates currentFolder under parentFolder, whose first path segment names the list.
        /// Returns -1 for a null web, an empty parentFolder or any SharePoint error, and 0
        /// otherwise.
        /// </summary>
        protected virtual int createFolder(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb srcWeb, string parentFolder, string currentFolder)
        {
            if (srcWeb == null || parentFolder.Length == 0)
            {
                return -1;
            }
            // A forward slash is searched for first; a backslash is used only when the path has no
            // forward slash at all.
            int nSlashPos = parentFolder.IndexOf('/');
            if (nSlashPos < 0) nSlashPos = parentFolder.IndexOf('\\');
            string strDocLibPath = parentFolder;
            string strParentFolder = "";
            if (nSlashPos >= 0)
            {
                // For example, "Shared Documents/A/B" splits into the library "Shared Documents"
                // and the remainder "A/B"; a path with no separator leaves the remainder empty.
                strDocLibPath = parentFolder.Substring(0, nSlashPos);
                strParentFolder = parentFolder.Substring(nSlashPos += 1);
            }
            try
            {
                // The list is looked up by the display-name form of the first segment; an unknown
                // name throws into the catch below.
                Microsoft.SharePoint.SPList list = srcWeb.Lists[GetFolderNameOrTitleFromPath(strDocLibPath, (int)METADATA_PATH_TYPE.DISPLAY_NAME)];
                // Lists that are not document libraries are handed to CreateListSubFolder with a
                // server-relative parent URL built from the list's root folder.
                if (list.BaseType != Microsoft.SharePoint.SPBaseType.DocumentLibrary)
                {
                    if (strParentFolder != "") parentFolder = list.RootFolder.ServerRelativeUrl + "/" + strParentFolder;
                    else parentFolder = list.RootFolder.ServerRelativeUrl;
                    if (CreateListSubFolder(ref errExceptionMsg, list, parentFolder, currentFolder) < 0)
                        return -1;
                }
                else
                {
                    // For document libraries, the parent folder is resolved from the folder-name
                    // form of the full parent path, and the new subfolder is added under it.
                    Microsoft.SharePoint.SPFolderCollection sPFolderCollection = srcWeb.GetFolder(
                        GetFolderNameOrTitleFromPath(parentFolder, (int)METADATA_PATH_TYPE.FOLDER_NAME)).SubFolders;
                    sPFolderCollection.Add(GetFolderNameOrTitleFromPath(currentFolder, (int)METADATA_PATH_TYPE.FOLDER_NAME));
                }
            }
            catch (Exception ex)
            {
                // The message replaces any earlier errExceptionMsg content.
                string strTempSE = "Error creating folder {0} under {1} for Web {2}\n\n";
                string strTmpErrExceptionMsg = string.Format(strTempSE,
                    currentFolder, parentFolder, srcWeb.Url);
                errExceptionMsg = strTmpErrExceptionMsg + ex.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 without creating anything; being virtual, it can be overridden to add folders
        /// to non-library lists.
        /// </summary>
        protected virtual int CreateListSubFolder(ref string errExceptionMsg, Microsoft.SharePoint.SPList list, string parentFolder, string currentFolder)
        {
            return 0;
        }

        /// <summary>
        /// Reports whether a list, or a folder inside one, exists on srcWeb. Any exception,
        /// including a list that cannot be found by either name, yields false, and errExceptionMsg
        /// is never written.
        /// </summary>
        private bool doesFolderExist(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb srcWeb, string folderName, int folderType)
        {
            try
            {
                Microsoft.SharePoint.SPFolder spFile;
                bool bExist = false;
                Microsoft.SharePoint.SPList list = null;
                if (folderType == (int)FOLDER_TYPE.SUB_FOLDER)
                {
                    //look the list up by display name first, then by folder name
                    try
                    {
                        // Tries the display name first; if that throws, the folder-name lookup
                        // below is tried, and if that also throws the outer catch returns false.
                        list = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, (int)METADATA_PATH_TYPE.DISPLAY_NAME)];
                    }
                    catch
                    {
                        list = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, (int)METADATA_PATH_TYPE.FOLDER_NAME)];
                    }
                    if (list.ID == Guid.Empty)
                        bExist = false;
                    else
                        bExist = true;
                    // Backslash is checked before forward slash here, the opposite order to
                    // createFolder.
                    int nPos = folderName.IndexOf("\\");
                    if (nPos < 0)
                    {
                        nPos = folderName.IndexOf("/");
                    }
                    if (nPos > -1)
                    {
                        // For example, "Shared Documents/A/B" gives "A/B", which is resolved under
                        // the list root's server-relative URL; the result then depends only on
                        // that folder's Exists.
                        string strFolder = folderName.Substring(nPos += 1);
                        spFile = srcWeb.GetFolder(list.RootFolder.ServerRelativeUrl + "/" + strFolder);
                        bExist = spFile.Exists;
                    }
                }
                else
                {
                    //first check for regular folder check,second for document library,
                    //for document library need to take care of issues list folder name vs list name.
                    //for document library, folder name = list name and for folders folder name = folder name
                    Microsoft.SharePoint.SPList listLib = null;
                    // A root folder counts as existing only when a list found by display name has
                    // a root folder whose Name equals the folder-name form of the path.
                    try
                    {
                        listLib = srcWeb.Lists[GetFolderNameOrTitleFromPath(folderName, (int)METADATA_PATH_TYPE.DISPLAY_NAME)];
                    }
                    catch
                    {
                        listLib = null;
                    }
                    if (listLib != null)
                    {
                        spFile = listLib.RootFolder;
                        if (spFile != null)
                        {
                            // A list whose title matches but whose URL folder name differs is
                            // therefore reported as missing.
                            if (spFile.Name == GetFolderNameOrTitleFromPath(folderName, (int)METADATA_PATH_TYPE.FOLDER_NAME))
                                bExist = spFile.Exists;
                        }
                    }
                }
                if (bExist)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Convenience overload that discards any workflow association read from the metadata file.
        /// </summary>
        private int checkAndCreateFolder(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb srcWeb, string folderPath,
            string folderMetaDataPath)
        {
            string strWorkFlowAssoc = "";
            return checkAndCreateFolder(ref errExceptionMsg, srcWeb, folderPath, folderMetaDataPath, ref strWorkFlowAssoc);
        }
        /// <summary>
        /// This function is used to 
        /// 1. parse the metadata file
        /// 2. check if folders in the path exist, if not create it
        /// 3. restore folder
        /// </summary>
        private int checkAndCreateFolder(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb srcWeb, string folderPath,
            string folderMetaDataPath, ref string workflowAssociation)
        {
            // Returns 0 on success, -1 on error, 2 for Area or Web metadata, and 1000 when the
            // first path segment names a library that does not exist.
            try
            {
                // Without a metadata path, control skips straight to the folder walk below.
                if (folderMetaDataPath != null)
                {
                    System.IO.Stream stream = new System.IO.FileStream(folderMetaDataPath, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read);
                    // The total length is kept so the size of the trailing workflow-association
                    // block can be worked out later.
                    long lStreamLength = stream.Length;
                    if (stream.Length > 0)
                    {
                        byte[] bString = new byte[4];
                        stream.Read(bString, 0, 4);
                        // The first 4 bytes give the XML length in bytes, read in the machine's
                        // byte order.
                        uint unStringLength = System.BitConverter.ToUInt32(bString, 0);
                        byte[] bData = new byte[unStringLength];
                        stream.Read(bData, 0, (int)unStringLength);
                        // The XML is decoded as UTF-16 little-endian, matching how the length is
                        // counted in bytes.
                        Encoding enc = Encoding.Unicode;
                        string strSPItemData = enc.GetString(bData, 0, bData.Length);

                        // get the xml from metadata file
                        XMLHelper xmlDoc = new XMLHelper();
                        // The XML is loaded into an XMLHelper as well so the permission nodes can
                        // be selected from its root.
                        if (xmlDoc.Load(strSPItemData) == false)
                            return -1;

                        // Permission assignments are cached only when GetSPVersion reports 3.
                        if (GetSPVersion() == 3)
                        {
                            XmlNode eleXMLMetaData = xmlDoc.GetRootNode();
                            m_listPermissions = eleXMLMetaData.SelectNodes("Permissions_List/SPRoleAssignment");
                        }

                        Hashtable htCachedMetaData = new Hashtable();

                        // The same XML string is flattened into element-name/text pairs for the
                        // type switch and createList.
                        if (GetXmlData(ref errExceptionMsg, strSPItemData, ref htCachedMetaData) < 0)
                        {
                            string strTempErrExceptionMsg = string.Format("Error restoring folder {0} to Web {1} from {2}\n\n", folderPath,
                                srcWeb.Url, folderMetaDataPath);
                            errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                            return -1;
                        }
                        bData = null;
                        strSPItemData = null;
                        // The "Type" entry decides which kind of list, if any, is restored.
                        string strType = (string)htCachedMetaData["Type"];
                        if (strType == null)
                        {
                            string strTempErrExceptionMsg = string.Format("Cannot obtain  folder type. Error restoring folder {0} to Web {1} from {2}\n\n", folderPath,
                                srcWeb.Url, folderMetaDataPath);
                            errExceptionMsg = strTempErrExceptionMsg + errExceptionMsg;
                            htCachedMetaData.Clear();
                            return -1;
                        }
                        else
                        {
                            // Once set, m_bDDRestoreWorkflowAssoc is not cleared in this method,
                            // so later files also read a trailing association block.
                            if (htCachedMetaData.ContainsKey("spdirectdip"))
                            {
                                m_bDDRestoreWorkflowAssoc = true;
                            }

                            if (m_bDDRestoreWorkflowAssoc)
                            {
                                // The buffer size is the file length minus the XML length and
                                // the 4 header bytes.
                                long lBufferSize = lStreamLength - unStringLength - 4;
                                // For example, a 1000-byte file whose header gives 600 holds the
                                // XML in bytes 4 to 603, and the remaining 396 bytes are decoded
                                // as the workflow association.
                                byte[] bAssoc = new byte[lBufferSize];
                                stream.Read(bAssoc, 0, (int)lBufferSize);
                                workflowAssociation = enc.GetString(bAssoc, 0, bAssoc.Length);
                            }
                        }
                        // The stream is closed before any list is created so the file is released
                        // while SharePoint work runs.
                        stream.Close();

                        switch (strType)
                        {
                            // A home page library is restored exactly like a document library, and
                            // these two types are the only ones that receive the workflow
                            // association.
                            case "HomePageLibrary":
                            case "Document Library":
                                {
                                    if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData,
                                        (int)METADATA_TYPE.DOCUMENT_LIBRARY, workflowAssociation) < 0)
                                    {
                                        htCachedMetaData.Clear();
                                        return -1;
                                    }
                                    break;
                                }
                            case "Picture Library":
                                {
                                    if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData,
                                         (int)METADATA_TYPE.PICTURE_LIBRARY) < 0)
                                    {
                                        htCachedMetaData.Clear();
                                        return -1;
                                    }
                                    break;
                                }
                            case "XMLForm Library":
                                {
                                    if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData,
                                        (int)METADATA_TYPE.XMLFORM_LIBRARY) < 0)
                                    {
                                        htCachedMetaData.Clear();
                                        return -1;
                                    }
                                    break;
                                }
                            // "Folder" metadata creates nothing here, and because this branch
                            // returns at the end of the block, the folder walk below does not run
                            // either.
                            case "Folder":
                                htCachedMetaData.Clear();
                                break;
                            // Area and Web metadata return 2 so the caller can tell them apart
                            // from a restored list.
                            case "Area":
                            case "Web":
                                htCachedMetaData.Clear();
                                return 2;

                            // Metadata for these container folders is read but not applied, and
                            // the method returns 0.
                            case "AreaListingsFolder":
                            case "WebMetaDataFilesFolder":
                                //metadata of the listings and web meta-data folders is ignored
                                htCachedMetaData.Clear();
                                return 0;

                            // Any other type is treated as a list template name or number, which
                            // sets m_otherListTemplateType; an unrecognised name returns -1.
                            default:
                                {
                                    //get the list type
                                    if (getListTemplateType(ref errExceptionMsg, strType) < 0)
                                        return -1;
                                    bool bIsStaticTemplateList = false;
                                    Microsoft.SharePoint.SPWeb tempWeb = null;
                                    Microsoft.SharePoint.SPSite tempSite = null;
                                    try
                                    {
                                        // For standard template galleries, a separate SPSite is
                                        // opened from the web's site URL for the lookup, and it is
                                        // released in the finally block.
                                        if (IsStandardTemplateGallery(strType))
                                        {
                                            tempSite = new Microsoft.SharePoint.SPSite(srcWeb.Site.Url);
                                            tempWeb = tempSite.OpenWeb();
                                            bIsStaticTemplateList = true;
                                        }
                                        else
                                        {
                                            tempWeb = srcWeb;
                                        }

                                        // The flag is set first and cleared only if the
                                        // display-name lookup throws, so createList sees whether
                                        // the list already existed.
                                        m_bOtherListExists = true;
                                        //Set the boolean "m_bOtherListExists" for checking "other" list type
                                        try
                                        {
                                            m_otherList = tempWeb.Lists[GetFolderNameOrTitleFromPath(folderPath, (int)METADATA_PATH_TYPE.DISPLAY_NAME)];
                                        }
                                        catch
                                        {
                                            m_bOtherListExists = false;
                                        }
                                        // createList always receives srcWeb; tempWeb is used only
                                        // for the existence lookup above.
                                        if (createList(ref errExceptionMsg, srcWeb, folderPath, htCachedMetaData,
                                            (int)METADATA_TYPE.OTHER) < 0)
                                        {
                                            htCachedMetaData.Clear();
                                            return -1;
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                        // Errors here are swallowed, so control reaches the end of
                                        // the block and the method returns 0.
                                        m_bOtherListExists = false;
                                        // will reach here if some list has been deleted by user intentionaly after the backup but before restore task.
                                    }
                                    finally
                                    {
                                        if (bIsStaticTemplateList)
                                        {
                                            //dispose tempweb
                                            tempWeb.Close();
                                            tempSite.Dispose();
                                        }
                                    }
                                    break;
                                }
                        }

                        // The hashtable is emptied before returning so the parsed metadata is not
                        // kept.
                        htCachedMetaData.Clear();
                        return 0;
                    }
                }
                // the file name does not have data
                // this is the case of locked empty file or empty file
                // else check each folder
                bool bGetRoot = false;
                string[] parseFldArry = null;
                string pathBeforeCurFolder = "";

                // Only forward slashes split the path here. For example, "Docs/A/B" checks the
                // library "Docs", then creates "Docs/A" under "Docs" and "Docs/A/B" under "Docs/A"
                // if they are missing.
                parseFldArry = folderPath.Split('/');
                foreach (string curFolder in parseFldArry)
                {
                    //check from the first folder to the final folder
                    if (bGetRoot == false)
                    {
                        //the first folder in the folder name --> this is doclibrary
                        string docLibFolder = string.Copy(curFolder);

                        bGetRoot = true;

                        // The first segment must already exist as a library; if it does not,
                        // nothing is created and 1000 is returned.
                        if (doesFolderExist(ref errExceptionMsg, srcWeb, docLibFolder, (int)FOLDER_TYPE.ROOT_FOLDER) == true)
                        {
                        }
                        else
                        {
                            // the doclib does not exist
                            return 1000;
                        }
                        //outputPath should be "doclib name". For example, shared documents
                        pathBeforeCurFolder = string.Copy(curFolder);
                    }
                    else
                    {
                        //this is a sub folder, not root element

                        string newFolder = pathBeforeCurFolder + "/" + curFolder;

                        // Each subfolder is checked by its full path from the library down; a
                        // missing one is created under the path built so far.
                        if (doesFolderExist(ref errExceptionMsg, srcWeb, newFolder, (int)FOLDER_TYPE.SUB_FOLDER) == true)
                        {
                        }
                        else
                        {
                            // the sub folder does not exist
                            if (createFolder(ref errExceptionMsg, srcWeb, pathBeforeCurFolder, newFolder) < 0)
                            {
                                return -1;
                            }
                        }
                        // The accumulated path grows by one segment per loop, so deeper folders
                        // are always created after their parents.
                        pathBeforeCurFolder = newFolder;
                    }
                }

            }
            catch (System.Exception exp)
            {
                // The message replaces any text already in errExceptionMsg.
                string strTempErrExceptionMsg = string.Format("Error checking folder {0}\n\n", folderPath);
                errExceptionMsg = strTempErrExceptionMsg + exp.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Turns every bare '&amp;' into "&amp;amp;" while leaving the seven recognised entities
        /// untouched, so the text can be parsed as XML. If an exception occurs it is logged and the
        /// original string is returned.
        /// </summary>
        private string EscapeXMLData(string xmlData)
        {
            try
            {
                string eszcapedXmlData = xmlData;
                EvEventLogger.Instance.Debug(0, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Escaping XML string as dwEnableXmlModification is set.", new object[0]);
                // Only the ampersand is handled; '<' and '>' in text are not escaped here.
                char[] charArr = { '&' };
                int searchIdx = 0, i = 0;
                while ((i = eszcapedXmlData.IndexOfAny(charArr, searchIdx)) != -1)
                {
                    if (eszcapedXmlData[i].ToString().CompareTo(charArr[0].ToString()) == 0)
                    {
                        // Each recognised entity moves the search past the '&'. Because no entity
                        // name contains '&', moving 4 characters ahead never skips another
                        // ampersand.
                        if (eszcapedXmlData.Substring(i + 1).StartsWith("amp;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("quot;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("#39;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("apos;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("#34;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("lt;"))
                        {
                            searchIdx = i + 4;
                        }
                        else if (eszcapedXmlData.Substring(i + 1).StartsWith("gt;"))
                        {
                            searchIdx = i + 4;
                        }
                        else
                        {
                            // For example, "a & b" becomes "a &amp; b". Numeric references other
                            // than "#39;" and "#34;", such as "&#60;", also get "amp;" inserted.
                            eszcapedXmlData = eszcapedXmlData.Insert(i + 1, "amp;");
                            searchIdx = i + 4;
                        }
                    }
                }
                xmlData = eszcapedXmlData;
            }
            catch (System.Exception ex)
            {
                EvEventLogger.Instance.Debug(1, EvEventLogger.Instance.GetMethodName(MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name), "Error escaping XML data {0}", new object[] { ex.Message });
            }
            return xmlData;
        }

        /// <summary>
        /// This function gets the xml data from the xml string of sharepoint item meta data
        /// </summary>
        private int GetXmlData(ref string errExceptionMsg, string xmlData, ref Hashtable htCachedMetaData)
        {
            // Flattens the XML into htCachedMetaData as element name to text value, returning 0 on
            // success or -1 with the exception message. Attributes and empty elements add nothing,
            // and a repeated element name makes Hashtable.Add throw, which ends in -1.
            try
            {
                //create the delimitter string
                byte[] bSplitter = { (byte)'\u0014' };
                Encoding enc = Encoding.ASCII;
                char[] chars = new char[enc.GetCharCount(bSplitter, 0, bSplitter.Length)];
                enc.GetChars(bSplitter, 0, bSplitter.Length, chars, 0);
                // The 0x14 control character is not allowed in XML 1.0, so every occurrence is
                // replaced with ';' before parsing.
                string strSplitter = new string(chars);

                //if dwEnableXmlModification is set, escape XML before creating StringReader object with XML data
                if (m_bIsEnableXmlModification)
                {
                    // Escaping runs only when m_bIsEnableXmlModification is set; otherwise a bare
                    // '&' makes the reader throw and the method return -1.
                    xmlData = EscapeXMLData(xmlData);
                }

                //prepare to open the xml file
                XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(xmlData.Replace(strSplitter, ";")));
                // With no resolver, external DTDs and entities are not fetched while reading.
                reader.XmlResolver = null;

                //format the xml file
                reader.WhitespaceHandling = WhitespaceHandling.None;
                string strFieldName = "";
                //begin to read the xml file
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        // The most recent element name is remembered so the next text node can be
                        // stored under it; parent elements are not part of the key.
                        case XmlNodeType.Element:
                            // get the data type
                            strFieldName = reader.Name;
                            break;
                        // For example, "<Type>Document Library</Type>" stores "Type" mapped to
                        // "Document Library". CDATA nodes have no case here, so their content is
                        // not stored.
                        case XmlNodeType.Text:
                            //get the data values
                            htCachedMetaData.Add(strFieldName, reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                reader.Close();
            }
            catch (System.Exception ex)
            {
                // Only the exception message is kept; entries added before the failure stay in
                // htCachedMetaData.
                errExceptionMsg = ex.Message;
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Resolves a list type into m_otherListTemplateType, first by exact name in the
        /// SPListTypes table, then as a decimal template number. Returns 0 when a value was set and
        /// -1 otherwise.
        /// </summary>
        protected virtual int getListTemplateType(ref string errExceptionMsg, string strListType)
        {
            int i = 0;
            for (; i < SPListTypes.GetLength(0); i++)
            {
                if (SPListTypes[i].sListName.CompareTo(strListType) == 0)
                {
                    m_otherListTemplateType = (Microsoft.SharePoint.SPListTemplateType)SPListTypes[i].iListType;
                    return 0;
                }
            }
            i = 0;
            // Any non-digit character, including a sign, rejects the string before conversion.
            for (; i < strListType.Length; i++)
            {
                if (!char.IsDigit(strListType, i))
                    return -1;
            }
            try
            {
                // An empty string, a value above Int32.MaxValue, or non-ASCII digits that
                // char.IsDigit accepts all throw here and return -1. Any in-range number is cast,
                // even if the enum defines no member for it.
                m_otherListTemplateType = (Microsoft.SharePoint.SPListTemplateType)System.Convert.ToInt32(strListType);
            }
            catch (ArgumentException)
            {
                return -1;
            }
            catch (OverflowException)
            {
                return -1;
            }
            catch (FormatException)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Finds views in m_views by title and deletes them unless m_bSkipIfExist is set. Returns 0
        /// when deleted, 1 when found but kept, 2 when not found, and -1 on a parse error or
        /// exception.
        /// </summary>
        private int checkAndDeleteViewIfNeeded(ref string errExceptionMsg, Hashtable htCachedMetaData, string sView, bool isRssView)
        {
            string sName, sID;
            bool bFound = false;
            bool bViewDeleted = false;
            try
            {
                if (!isRssView)
                {
                    // The name is split at the last colon, so a name that itself contains colons
                    // stays whole; for example, "A:B:{id}" gives the name "A:B".
                    int idx = sView.LastIndexOf(':');
                    if (idx > -1)
                    {
                        try
                        {
                            sName = sView.Substring(0, idx);
                            idx++;
                            sID = sView.Substring(idx);
                        }
                        catch (Exception)
                        {
                            errExceptionMsg = "Error parsing '" + sView + "'";
                            return -1;
                        }
                    }
                    else
                    {
                        errExceptionMsg = String.Format("View '{0}' is not in <Name>:<ID> format.", sView);
                        return -1;
                    }

                    // Every view with a matching title is removed, not just the first.
                    List<Guid> viewToDelete = new List<Guid>();//Keep track of views to be deleted
                    foreach (Microsoft.SharePoint.SPView view in m_views)
                    {
                        if (view.Title == sName)
                        {
                            bFound = true;
                            if (m_bSkipIfExist == false)
                            {
                                bViewDeleted = true;
                                viewToDelete.Add(view.ID);//Cannot remove while iterating
                            }
                        }
                    }
                    // Deletion happens after the loop because changing the collection while
                    // enumerating it would throw.
                    foreach(Guid viewId in viewToDelete)//Remove from view collection outside foreach loop
                    {
                        m_views.Delete(viewId);
                    }
                }
                else
                {
                    // The RSS view is matched case-insensitively by title and is deleted even when
                    // m_bSkipIfExist is set.
                    foreach (Microsoft.SharePoint.SPView view in m_views)
                    {
                        if (view.Title.ToLower() == "rssview")
                        {
                            bFound = true;
                            bViewDeleted = true;
                            m_views.Delete(view.ID);
                            // Leaving the loop right after the delete also avoids enumerating the
                            // collection after it has changed.
                            break; //There should not be more than one Rss View
                        }
                    }
                }
                //Return boolean
                if (bFound && bViewDeleted) return 0;
                else if (bFound && !bViewDeleted) return 1;
                else if (!bFound) return 2;
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes into errExceptionMsg.
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Finds the item's ID field in the flattened metadata, queries m_otherList for that ID,
        /// and deletes the match unless m_bSkipIfExist is set. Returns 0 when deleted, 1 when found
        /// but kept, 2 when absent, and -1 on missing metadata or a failed delete.
        /// </summary>
        private int checkAndDeleteItemIfNeeded(ref string errExceptionMsg, Hashtable htCachedMetaData, string sItemName)
        {
            bool bIDFound = false;
            bool bValueEmpty = false;
            bool bTypeEmpty = false;
            string sIntName = "";
            string sName = "";
            string sInternalName = "";
            string sValue = "";
            string sType = "";
            // A missing "TotalFields" converts to 0, so the loop is skipped and "Cannot find
            // property 'ID'" is returned; a non-numeric value throws out of this method.
            int nTotalFields = Convert.ToInt32((string)htCachedMetaData["TotalFields"]);
            for (int i = 0; i < nTotalFields; i++)
            {
                // Fields are stored under indexed keys such as "Field_3_Title",
                // "Field_3_InternalName", "Field_3_TypeAsString" and "Field_3_Value".
                sIntName = string.Format("Field_{0}_Title", i);
                sName = (string)htCachedMetaData[sIntName];
                if (sName == null)
                {//This might happen if Task Outcome does not exist
                    continue;
                }
                sIntName = string.Format("Field_{0}_InternalName", i);
                sInternalName = (string)htCachedMetaData[sIntName];
                if (sInternalName == null)
                {
                    continue;
                }

                // The first field whose title or internal name is "ID" is used, and the search
                // stops there.
                if (sName == "ID" || sInternalName == "ID")
                {
                    bIDFound = true;
                    sIntName = string.Format("Field_{0}_TypeAsString", i);
                    sType = (string)htCachedMetaData[sIntName];
                    if (sType == null)
                    {
                        bTypeEmpty = true;
                    }
                    sIntName = string.Format("Field_{0}_Value", i);
                    sValue = (string)htCachedMetaData[sIntName];
                    if (sValue == null)
                    {
                        bValueEmpty = true;
                    }
                    break;
                }
            }
            if (!bIDFound)
            {
                errExceptionMsg = "Cannot find property 'ID' in the Item meta-data.";
                return -1;
            }
            else
            {
                if (bValueEmpty)
                {
                    errExceptionMsg = "Property 'ID' has empty value in the Item meta-data.";
                    return -1;
                }
                else
                {
                    if (bTypeEmpty)
                    {
                        errExceptionMsg = "Property 'ID' has empty type in the Item meta-data.";
                        return -1;
                    }
                    else
                    {
                        // For example, a type of "Counter" and a value of "17" produce "<Value
                        // Type='Counter'>17</Value>"; both are XML-escaped before going into the
                        // CAML.
                        Microsoft.SharePoint.SPQuery query = new Microsoft.SharePoint.SPQuery();
                        string sCamlQuery = String.Format("<Where><Eq><FieldRef Name='ID'/><Value Type='{0}'>{1}</Value></Eq></Where>",
                            System.Security.SecurityElement.Escape(sType), System.Security.SecurityElement.Escape(sValue));
                        query.Query = sCamlQuery;
                        // Errors from the query itself are not caught in this method and reach the
                        // caller.
                        Microsoft.SharePoint.SPListItemCollection listItemCol = m_otherList.GetItems(query);

                        bool bFoundList = false;
                        bool bDeletedList = false;
                        // Only the first returned item is deleted, even if the query matches more
                        // than one.
                        if (listItemCol.Count > 0)
                        {
                            bFoundList = true;
                            if (m_bSkipIfExist == false)
                            {

                                try
                                {
                                    //Delete the record with the existing ID, there should be only one.
                                    listItemCol.Delete(0);
                                    bDeletedList = true;
                                }
                                catch (Exception e)
                                {
                                    errExceptionMsg = e.ToString();
                                    return -1;
                                }
                            }
                        }
                        if (bFoundList && bDeletedList) { return 0; }
                        else if (bFoundList && !bDeletedList) { return 1; }
                        else if (!bFoundList) { return 2; }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns whether the destination list matches the kind of the source list. Document
        /// libraries are checked against the destination base type, other known kinds against a
        /// template name or its numeric string, and anything else by case-insensitive name
        /// equality.
        /// </summary>
        protected bool AreSrcAndDstListsOfSameType(string strSrcList, string strDstList, string strDstListBaseType)
        {
            bool bRet = true;
            // Source names are upper-cased, so for example "Slide Library" matches when the
            // destination is "SlideLibrary" in any case or exactly "2100".
            switch (strSrcList.ToUpper())
            {
                // Only this case uses strDstListBaseType; every other case ignores it.
                case "DOCUMENT LIBRARY":
                    if (strDstListBaseType.ToUpper() != "DOCUMENTLIBRARY")
                    {
                        bRet = false;
                    }
                    break;
                case "WIKI PAGE LIBRARY":
                    if (!(strDstList.ToUpper() == "WIKIPAGELIBRARY" || strDstList.ToUpper() == "WEBPAGELIBRARY"))
                    {
                        bRet = false;
                    }
                    break;
                case "DATA CONNECTION LIBRARY":
                    if (!(strDstList.ToUpper() == "DATACONNECTIONLIBRARY" || strDstList.CompareTo("130") == 0))
                    {
                        bRet = false;
                    }
                    break;
                case "TRANSLATION MANAGEMENT LIBRARY":
                    if (!(strDstList.ToUpper() == "TRANSLATIONMANAGEMENTLIBRARY" || strDstList.CompareTo("1300") == 0))
                    {
                        bRet = false;
                    }
                    break;
                case "SLIDE LIBRARY":
                    if (!(strDstList.ToUpper() == "SLIDELIBRARY" || strDstList.CompareTo("2100") == 0))
                    {
                        bRet = false;
                    }
                    break;
                case "REPORT LIBRARY":
                    if (!(strDstList.ToUpper() == "REPORTLIBRARY" || strDstList == "433"))
                    {
                        bRet = false;
                    }
                    break;
                case "PAGES LIBRARY":
                    // Pages libraries accept only the exact string "850"; no template name is
                    // accepted.
                    if (strDstList != "850")
                    {
                        bRet = false;
                    }
                    break;
                case "PICTURE LIBRARY":
                    if (strDstList.ToUpper() != "PICTURELIBRARY")
                    {
                        bRet = false;
                    }
                    break;
                case "XMLFORM LIBRARY":
                    if (strDstList.ToUpper() != "XMLFORM")
                    {
                        bRet = false;
                    }
                    break;
                case "KNOWLEDGEBASE":
                    if (!(strDstList.ToUpper() == "KNOWLEDGEBASE" || strDstList.CompareTo("1010") == 0))
                    {
                        bRet = false;
                    }
                    break;
                case "LANGUAGESANDTRANSLATORS":
                    if (!(strDstList.ToUpper() == "LANGUAGESANDTRANSLATORS" || strDstList.CompareTo("1301") == 0))
                    {
                        bRet = false;
                    }
                    break;
                // Any source kind not listed above falls through to this case-insensitive name
                // comparison.
                default:
                    //For all other lists, the display name and the folder name are identical
                    if (strSrcList.ToUpper() != strDstList.ToUpper())
                    {
                        bRet = false;
                    }
                    break;
            }
            return bRet;
        }

    }
}
