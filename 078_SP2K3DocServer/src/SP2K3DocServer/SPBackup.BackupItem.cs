/*
 * Backs up one SharePoint item per call. Flags set before the call pick the kind of item: a view,
 * an item from another list, a document from version history, a web metadata file, an area
 * listing, or an ordinary library file. For an ordinary file it builds an XML metadata string from
 * file properties, permissions, list type, selected document properties, writable field values,
 * property-bag entries, web parts, moderation, audience and alert data, and stores it in
 * fileMetaData as a length-prefixed UTF-16 block. File content goes to fileData in one of three
 * ways: read whole, read in chunks through FPSEPublish for large files, or, for .aspx pages when
 * that option is on, as a zip of a content-deployment export. itemAttributes receives a
 * separator-joined summary of version, author, name and size; the result is 0 on success, 1 when
 * chunked or version backup reports 1, and -1 on error with the text in errExceptionMsg.
 */
using System;
using System.Data;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.DirectoryServices;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Threading;
using System.Xml.XPath;
using System.Reflection;
using System.Diagnostics;

using ManagedLogging;

using SP = Microsoft.SharePoint;
using SPU = Microsoft.SharePoint.Utilities;
using SPDM = Microsoft.SharePoint.Deployment;

namespace SP2K3DocServer
{
    /// <remarks/>
    public partial class SPBackup : SPDocInterface.ISPBackup, IDisposable
    {
        /// <summary>
        /// List template numbers compared with m_currentListType. They decide which branches below
        /// run, such as export, web part backup, picture properties and alerts, and which
        /// ParentListType name is written into the metadata.
        /// </summary>
        private const int LIST_TYPE_DOCUMENT_LIBRARY = 0;
        private const int LIST_TYPE_PICTURE_LIBRARY = 1;
        private const int LIST_TYPE_XMLFORM_LIBRARY = 3;
        private const int LIST_TYPE_CUSTOM = 4;
        private const int LIST_TYPE_WIKI_PAGE_LIBRARY = 119;
        private const int LIST_TYPE_DATA_CONNECTION_LIBRARY = 130;
        private const int LIST_TYPE_HOME_PAGE_LIBRARY = 212;
        private const int LIST_TYPE_REPORT_LIBRARY = 433;
        private const int LIST_TYPE_PAGES_LIBRARY = 850;
        private const int LIST_TYPE_KNOWLEDGE_BASE = 1010;
        private const int LIST_TYPE_TRANSLATION_MANAGEMENT_LIBRARY = 1300;
        private const int LIST_TYPE_SLIDE_LIBRARY = 2100;

        /// <summary>
        /// Value of GetSPVersion() for which the HasUniqueRoleAssignments element is added to the
        /// file metadata.
        /// </summary>
        private const int SP_VERSION_2010 = 3;

        /// <remarks/>
        public int BackupItem(ref string errExceptionMsg, ref string itemAttributes, ref byte[] fileMetaData, ref byte[] fileData, ref string sUserSID)
        {
            // Set to 1 only after a large file was read in chunks successfully. It is checked
            // after the outer try block to return 1 instead of 0.
            int isLargeFileBackedUp = 0;

            // Any exception that no inner handler catches lands in the catch at the end, which
            // returns -1 and puts the exception text in errExceptionMsg.
            try
            {
                // The special-item flags are checked in a fixed order and the first one set wins.
                // Every one of them except m_bIsOtherList is cleared before returning, on success
                // or failure, so the next call falls through to the ordinary file backup unless a
                // flag is set again.
                if (m_bIsView)
                {
                    if (BackupView(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIsView = false;
                        return -1;
                    }

                    m_bIsView = false;
                    return 0;
                }

                // This flag is not cleared here, so other-list items keep taking this branch on
                // later calls for as long as it stays set.
                if (m_bIsOtherList)
                {
                    if (BackupOtherListItem(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }

                if (m_bIsDocFromVersionHistory)
                {
                    // Back up document from version history 
                    int retVal = BackupVersion(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData, ref sUserSID);

                    // BackupVersion can return -1, 1 or another value. Only -1 is treated as an
                    // error.
                    if (retVal == -1)
                    {
                        m_bIsDocFromVersionHistory = false;
                        return -1;
                    }

                    m_bIsDocFromVersionHistory = false;

                    // 1 is passed through to the caller and any other non-error value becomes 0.
                    return (retVal == 1) ? 1 : 0;
                }

                if ( m_bIsWebMetaDataFilesFolder )
                {
                    // Backup web metadata files  
                    if (BackupWebMetaDataFile(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIsWebMetaDataFilesFolder = false;
                        return -1;
                    }
                    m_bIsWebMetaDataFilesFolder = false;
                    return 0;
                }

                if (m_bIAreaListingFilesFolder)
                {
                    // Backup area listing file  
                    if (BackupAreaListing(ref errExceptionMsg, ref itemAttributes, ref fileMetaData, ref fileData) != 0)
                    {
                        m_bIAreaListingFilesFolder = false;
                        return -1;
                    }
                    m_bIAreaListingFilesFolder = false;
                    return 0;
                }

                // Placeholders kept when a login name cannot be found. The author value also ends
                // up in itemAttributes, so a failed lookup still gives a complete attribute
                // string.
                string author = "NOT_AVAILABLE";
                string lastModifiedBy = "NOT_AVAILABLE";

                try
                {
                    // When Author is null, the login is recovered from the raw Author field, which
                    // holds a user id before a ';'. For '12;#login', IndexOf gives 2, Substring(0,
                    // 2) is '12', and user 12 is looked up in AllUsers. A value with no ';' makes
                    // IndexOf return -1, Substring throws, and the catch restores the placeholder.
                    if (m_spFile.Author != null)
                    {
                        author = m_spFile.Author.LoginName;
                    }
                    else
                    {
                        author = m_spFile.Item["Author"].ToString();
                        int nSplitLoc = author.IndexOf(';');
                        int authorId = int.Parse(author.Substring(0, nSplitLoc));
                        SP.SPUser cachedUser = m_spFile.ParentFolder.ParentWeb.AllUsers.GetByID(authorId);
                        author = cachedUser.LoginName;
                    }
                }
                catch (Exception)
                {
                    author = "NOT_AVAILABLE";

                }

                // Set only when the .aspx export and zip both finish. While it is false the
                // ordinary metadata and content path below runs, so an export that throws falls
                // back to a normal file backup.
                bool bIsExportedWithInterface = false;

                if  (m_bIsUseExportInterfaceForASPXFileBackup)
                {
                    // Export is tried only for document libraries and home page libraries, and
                    // further down only for files whose extension is aspx in any letter case.
                    if ((m_currentListType == LIST_TYPE_DOCUMENT_LIBRARY)
                        ||(m_currentListType == LIST_TYPE_HOME_PAGE_LIBRARY) )
                    {
                        #region UseExportInterfaceForASPXFileBackup
                        // The dependency setting is read once and cached for later calls through
                        // the Specified flag.
                        if (!m_bIsIncludeExportDependencySpecified)
                        {
                            m_bIsIncludeExportDependency = IsIncludeExportDependency();
                            m_bIsIncludeExportDependencySpecified = true;
                        }
                        
                        EvEventLogger.Instance.DebugLvl(2, "BackupItem", "ExcludeDependency {0}", !m_bIsIncludeExportDependency);
                        
                        string sFileName = m_spFile.Name;
                        // For 'Home.aspx', LastIndexOf gives 4. After the increment below,
                        // Substring(5) is 'aspx' and the zip name uses Substring(0, 4), which is
                        // 'Home'. A name with no '.' skips the export entirely.
                        int nFileExtIndex = sFileName.LastIndexOf(".");

                        if (nFileExtIndex  > -1)
                        {
                            try
                            {
                                nFileExtIndex++; // sFileName.LastIndexOf(".") will give the position of '.'

                                string sFileExtension = sFileName.Substring(nFileExtIndex);

                                if (sFileExtension.ToLower() == "aspx")
                                {
                                    // The export folder and the zip both go in the agent
                                    // directory. The export folder takes the file's full name and
                                    // the zip takes the name without its extension plus '.zip'.
                                    string ExportPath = m_sAgentDirectory + "\\" + m_spFile.Name;
                                    string ZipPath = m_sAgentDirectory + "\\" + sFileName.Substring(0, nFileExtIndex - 1) + ".zip";

                                    EvEventLogger.Instance.DebugLvl(2, "BackupItem", "Create zip file {0}", ZipPath);

                                    // The paths are passed quoted to the zip process
                                    if (ZipPath.IndexOf('"') > -1 || ExportPath.IndexOf('"') > -1)
                                    {
                                        // Rejecting '"' keeps each path a single quoted argument
                                        // for zip.exe. The exception goes to the catch that logs
                                        // it and skips the export.
                                        throw new ArgumentException("Export path contains invalid characters.");
                                    }

                                    // A separate SPSite/SPWeb is opened for the export. Both
                                    // are disposed once the export is done.
                                    SP.SPSite site = new SP.SPSite(m_spWeb.Site.Url);

                                    // The export runs on a web opened from a new SPSite built from
                                    // the current site collection URL, not on m_spWeb itself.
                                    SP.SPWeb webSelected = site.OpenWeb();

                                    try
                                    {
                                        // Unsafe updates are allowed only for the export and are
                                        // switched off again once the export thread has finished.
                                        webSelected.AllowUnsafeUpdates = true;

                                        // Uncompressed output into ExportPath lets the zip step
                                        // below pack the folder. Only the current version is
                                        // exported, with all security. Dependencies follow the
                                        // cached setting, and non-fatal errors do not halt the
                                        // export.
                                        SPDM.SPExportSettings exportSettings = new SPDM.SPExportSettings();
                                        exportSettings.SiteUrl = webSelected.Url;
                                        exportSettings.ExportMethod = SPDM.SPExportMethodType.ExportAll;
                                        exportSettings.FileCompression = false;
                                        exportSettings.BaseFileName = "caltano.cmp";
                                        exportSettings.CommandLineVerbose = false;
                                        exportSettings.ExcludeDependencies = !m_bIsIncludeExportDependency;
                                        exportSettings.OverwriteExistingDataFile = true;
                                        exportSettings.IncludeVersions = SPDM.SPIncludeVersions.CurrentVersion;
                                        exportSettings.IncludeSecurity = SPDM.SPIncludeSecurity.All;
                                        exportSettings.FileLocation = ExportPath;
                                        // The log file sits inside the export folder, so it is
                                        // removed with that folder after zipping.
                                        exportSettings.LogFilePath = ExportPath + "\\export.log";
                                        exportSettings.HaltOnNonfatalError = false;

                                        // Validate runs before the export object is added and
                                        // before the thread starts. Invalid settings therefore
                                        // throw here, into the catch that skips the export.
                                        exportSettings.Validate();

                                        // Exports the single file named by the list item's
                                        // UniqueId, together with its content descendants.
                                        SPDM.SPExportObject exportObject = new SPDM.SPExportObject();
                                        exportObject.Id = m_spFile.Item.UniqueId;
                                        exportObject.Type = SPDM.SPDeploymentObjectType.File;
                                        exportObject.IncludeDescendants = SPDM.SPIncludeDescendants.Content;

                                        exportSettings.ExportObjects.Add(exportObject);

                                        // The settings reach ExportThread only through this field,
                                        // so it is assigned before the thread starts.
                                        m_exportSettings = exportSettings;

                                        // Join blocks this call until the export thread ends, so
                                        // the export folder is complete before zip runs.
                                        Thread exportThread = new Thread(new ThreadStart(ExportThread));
                                        exportThread.Start();
                                        exportThread.Join();

                                        webSelected.AllowUnsafeUpdates = false;
                                    }
                                    finally
                                    {
                                        // Runs even when export setup throws, so both objects
                                        // opened for the export are released.
                                        if (webSelected != null)
                                        {
                                            webSelected.Dispose();
                                        }
                                        site.Dispose();
                                    }

                                    // zip.exe from the base directory packs the export folder
                                    // recursively into ZipPath. For the example above, the
                                    // arguments read -r "<agent>\Home.zip" "<agent>\Home.aspx".
                                    Process zipProcess = new Process();
                                    zipProcess.StartInfo.FileName = m_sBaseDirectory + "\\zip.exe";
                                    zipProcess.StartInfo.Arguments = string.Format("-r \"{0}\" \"{1}\"", ZipPath, ExportPath);
                                    zipProcess.StartInfo.CreateNoWindow = true;  //  Don't display console
                                    zipProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                                    // A failed start and a non-zero exit code are only logged
                                    // here. The steps that follow still run.
                                    if (!zipProcess.Start())
                                    {
                                        EvEventLogger.Instance.DebugLvl(1, "BackupItem", "Failed to start zip process.");
                                    }

                                    zipProcess.WaitForExit();

                                    if (zipProcess.ExitCode != 0)
                                    {
                                        EvEventLogger.Instance.DebugLvl(1, "BackupItem", "zip process returned exit code {0}", zipProcess.ExitCode);
                                    }

                                    EvEventLogger.Instance.DebugLvl(1, "BackupItem", "zip process returned.");

                                    // Delete exported  file
                                    if (Directory.Exists(ExportPath))
                                    {
                                        // The export folder is deleted recursively before the zip
                                        // is read, so only the zip is left on disk.
                                        Directory.Delete(ExportPath, true);
                                    }

                                    System.Text.StringBuilder metaStr2 = new System.Text.StringBuilder();
                                    string isUseExportInterface = "true";
                                    // ContainingDocumentLibrary gives the library GUID, written in
                                    // its default string form.
                                    string listId = m_spFile.ParentFolder.ContainingDocumentLibrary.ToString();

                                    // The export case writes a short metadata block holding only
                                    // the export flag and the library GUID.
                                    metaStr2.Append("<FileMetaData>" +
                                        "<IsUseExportInterface>" + isUseExportInterface + "</IsUseExportInterface>" +
                                        "<ListId>" + listId + "</ListId>" +
                                        "</FileMetaData>");

                                    // Framed like the ordinary metadata: a 4-byte uint length in
                                    // the machine's byte order, then the UTF-16 bytes. A
                                    // 30-character string gives 60 bytes, so the array is 64 bytes
                                    // long with 60 in the prefix.
                                    byte[] metaData = new UnicodeEncoding().GetBytes(metaStr2.ToString());
                                    byte[] tempMetaDataLen = BitConverter.GetBytes((uint)metaData.Length);

                                    fileMetaData = new byte[tempMetaDataLen.Length + metaData.Length];
                                    tempMetaDataLen.CopyTo(fileMetaData, 0);
                                    metaData.CopyTo(fileMetaData, tempMetaDataLen.Length);

                                    // The zip file's whole content becomes fileData. If the zip is
                                    // missing, ReadAllBytes throws, the catch below logs it, and
                                    // bIsExportedWithInterface stays false.
                                    int nLargeFileSizeThreshold = File.ReadAllBytes(ZipPath).Length;
                                    fileData = new byte[nLargeFileSizeThreshold];
                                    File.ReadAllBytes(ZipPath).CopyTo(fileData, 0);

                                    // Delete the zip file after everything is read
                                    if (File.Exists(ZipPath))
                                    {
                                        // The zip is removed only after its bytes are in fileData.
                                        File.Delete(ZipPath);
                                    }

                                    tempMetaDataLen = null;
                                    metaData = null;

                                    bIsExportedWithInterface = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure in the export block is logged and swallowed, and the
                                // ordinary backup below then runs.
                                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Error exporting item:" + ex.ToString());
                            }
                        }
                        #endregion
                    }
                }//if(m_bIsUseExportInterfaceForASPXFileBackup)

                // These stay null on the export path, since that path has already filled
                // fileMetaData and fileData.
                StringBuilder metaStr = null;
                byte[] fileMCbyte = null;
                byte[] fileMClen = null;

                if (!bIsExportedWithInterface)
                {
                    try
                    {
                        // Same recovery as for the author, but from the Editor field. For example,
                        // '7;#login' gives id 7, and a value with no ';' falls to the placeholder.
                        if (m_spFile.ModifiedBy != null)
                        {
                            lastModifiedBy = m_spFile.ModifiedBy.LoginName;
                        }
                        else
                        {
                            lastModifiedBy = m_spFile.Item["Editor"].ToString();
                            int nSplitLoc = lastModifiedBy.IndexOf(';');
                            int modifiedById = int.Parse(lastModifiedBy.Substring(0, nSplitLoc));
                            SP.SPUser cachedUser = m_spFile.ParentFolder.ParentWeb.AllUsers.GetByID(modifiedById);
                            lastModifiedBy = cachedUser.LoginName;
                        }
                    }
                    catch (Exception)
                    {
                        lastModifiedBy = "NOT_AVAILABLE";
                    }

                    metaStr = new StringBuilder();
                    // Author and ModifiedBy are HTML-encoded. Name, the URLs, size, version,
                    // times, check-out status and the user's e-mail are appended as they are.
                    metaStr.Append("<FileMetaData>"
                    + "<Name>" + m_spFile.Name + "</Name>"
                    + "<Author>" + SPU.SPEncode.HtmlEncode(author) + "</Author>"
                    + "<ModifiedBy>" + SPU.SPEncode.HtmlEncode(lastModifiedBy) + "</ModifiedBy>"
                    + "<Size>" + m_spFile.TotalLength + "</Size>"
                    + "<Url>" + m_spFile.Url + "</Url>"
                    + "<ServerRelativeUrl>" + m_spFile.ServerRelativeUrl + "</ServerRelativeUrl>"
                    + "<Version>" + GetVersionString(m_spFile) + "</Version>"
                    + "<TimeCreated>" + m_spFile.TimeCreated + "</TimeCreated>"
                    + "<TimeLastModified>" + m_spFile.TimeLastModified + "</TimeLastModified>"
                    + "<CheckOutStatus>" + m_spFile.CheckOutStatus + "</CheckOutStatus>"
                    + "<UserEmail>" + m_spDocUser.Email.ToString() + "</UserEmail>"
                    );

                    // The SharePoint version is always written. Role assignment state is added
                    // only when that version equals SP_VERSION_2010.
                    metaStr.Append("<SPVersion>" + GetSPVersion() + "</SPVersion>");

                    if (GetSPVersion() == SP_VERSION_2010)
                    {
                        metaStr.Append("<HasUniqueRoleAssignments>" + IsListItemHasUniqueRoleAssignments(m_spFile.Item).ToString() + "</HasUniqueRoleAssignments>");
                    }

                    string strUserXML = "";

                    // GetPermissions fills strUserXML with permission XML for the item and file.
                    // An empty result adds nothing.
                    GetPermissions(ref errExceptionMsg, m_spFile.Item, m_spFile, ref strUserXML);

                    if (strUserXML.Length != 0)
                    {
                        metaStr.Append(strUserXML);
                    }

                    try
                    {
                        // A null check-in comment adds no element. Any exception while reading it
                        // is ignored, so the rest of the metadata is still built.
                        string strCheckinComment = m_spFile.CheckInComment;
                        if (strCheckinComment != null)
                            metaStr.AppendFormat("<CheckinComment>{0}</CheckinComment>", SPU.SPEncode.HtmlEncode(strCheckinComment));
                    }
                    catch (Exception)
                    {
                        // failed to back up check-in comment
                    }

                    // bList marks list types for which the parent folder name is written below.
                    // Home page and custom lists get a type name but keep bList false. A type not
                    // in the switch keeps the 'Document Library' default, also with bList false.
                    bool bList = false;
                    string strListType = "Document Library";

                    switch (m_currentListType)
                    {
                        case LIST_TYPE_DOCUMENT_LIBRARY:
                            {
                                strListType = "Document Library";
                                bList = true;
                                break;
                            }
                        case LIST_TYPE_WIKI_PAGE_LIBRARY:
                            {
                                strListType = "Wiki Page Library";
                                bList = true;
                                break;
                            }
                        case LIST_TYPE_TRANSLATION_MANAGEMENT_LIBRARY:
                            {
                                strListType = "Translation Management Library";
                                bList = true;
                                break;
                            }
                        case LIST_TYPE_SLIDE_LIBRARY:
                            {
                                strListType = "Slide Library";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_PAGES_LIBRARY:
                            {
                                strListType = "Pages Library";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_REPORT_LIBRARY:
                            {
                                strListType = "Report Library";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_DATA_CONNECTION_LIBRARY:
                            {
                                strListType = "Data Connection Library";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_PICTURE_LIBRARY:
                            {
                                strListType = "Picture Library";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_XMLFORM_LIBRARY:
                            {
                                strListType = "XmlForm Library";
                                bList = true;
                                break;
                            } 

                        case LIST_TYPE_HOME_PAGE_LIBRARY:
                            {
                                strListType = "HomePageLibrary";
                                break;
                            }

                        case LIST_TYPE_KNOWLEDGE_BASE:
                            {
                                strListType = "KnowledgeBase";
                                bList = true;
                                break;
                            }

                        case LIST_TYPE_CUSTOM:
                            {
                                // Custom lists take their type name from
                                // m_currentOtherListTypeName instead of a fixed string.
                                strListType = m_currentOtherListTypeName;
                                break;
                            }

                    }

                    //Parent list type
                    metaStr.AppendFormat("<ParentListType>{0}</ParentListType>", strListType);

                    try
                    {
                        // Only for files in a folder named 'Forms' is the library's
                        // DocumentTemplateUrl added, written as 'NONE' when it is null. If the
                        // list is not a document library the cast throws and the whole block is
                        // skipped.
                        if (bList) 
                        {
                            metaStr.AppendFormat("<ParentFolderName>{0}</ParentFolderName>", m_spFile.ParentFolder.Name);

                            if (m_spFile.ParentFolder.Name == "Forms")
                            {
                                // get template Url atched to the list
                                Guid listGuid = m_spFile.ParentFolder.ContainingDocumentLibrary;
                                SP.SPDocumentLibrary list = (SP.SPDocumentLibrary)m_spFile.ParentFolder.ParentWeb.Lists.GetList(listGuid, false);

                                string strListDocumentTemplateUrl;
                                if (list.DocumentTemplateUrl == null)
                                {
                                    strListDocumentTemplateUrl = "NONE";
                                }
                                else
                                {
                                    strListDocumentTemplateUrl = list.DocumentTemplateUrl;
                                }

                                metaStr.AppendFormat("<ListDocumentTemplateUrl>{0}</ListDocumentTemplateUrl>", SPU.SPEncode.HtmlEncode(strListDocumentTemplateUrl));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // failed to get parent info for file
                    }

                    // Selected properties of the file
                    Hashtable docProperties = m_spFile.Properties;

                    ICollection itemKeys = docProperties.Keys;

                    // Each selected property is written as an element named after its key. A key
                    // missing from the Hashtable yields null, ToString throws, and the catch
                    // leaves that element out.
                    string key = "vti_title";

                    try
                    {
                        string metaInfo = (docProperties[key]).ToString();

                        if (metaInfo != null)
                        {
                            metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                        }
                    }
                    catch (Exception)
                    {
                        // failed to back up title
                    }


                    key = "SPSDescription";

                    try
                    {
                        string metaInfo = (docProperties[key]).ToString();

                        if (metaInfo != null)
                        {
                            metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                        }
                    }
                    catch (Exception)
                    {
                        // failed to back up custom description
                    }

                    key = "Owner";

                    try
                    {
                        string metaInfo = (docProperties[key]).ToString();

                        if (metaInfo != null)
                        {
                            metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                        }
                    }
                    catch (Exception)
                    {
                        // failed to back up owner
                    }

                    key = "Status";

                    try
                    {
                        string metaInfo = (docProperties[key]).ToString();

                        if (metaInfo != null)
                        {
                            metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                        }
                    }
                    catch (Exception)
                    {
                        // failed to back up status
                    }

                    // Picture libraries also record image date, keywords and description, each
                    // with the same missing-key behaviour.
                    if (m_currentListType == LIST_TYPE_PICTURE_LIBRARY)
                    {
                        key = "vti_imgdate";

                        try
                        {
                            string metaInfo = (docProperties[key]).ToString();

                            if (metaInfo != null)
                            {
                                // Convert back to UTC for datebase insertion
                                DateTime utcDateTime = Convert.ToDateTime(metaInfo);
                                metaInfo = utcDateTime.ToUniversalTime().ToString();

                                metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                            }
                        }
                        catch (Exception)
                        {
                            // failed to back up image date
                        }

                        key = "vti_keywords";

                        try
                        {
                            string metaInfo = (docProperties[key]).ToString();

                            if (metaInfo != null)
                            {
                                metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                            }
                        }
                        catch (Exception)
                        {
                            // failed to back up keywords
                        }

                        key = "vti_description";

                        try
                        {
                            string metaInfo = (docProperties[key]).ToString();

                            if (metaInfo != null)
                            {
                                metaStr.AppendFormat("<{0}>{1}</{2}>", key, SP.Utilities.SPEncode.HtmlEncode(metaInfo), key);
                            }
                        }
                        catch (Exception)
                        {
                            // failed to back up image description
                        }
                    }

                    // Metadata for file type
                    metaStr.Append("<FileType>Document</FileType>");

                    // Back up extended metadata
                    SP.SPListItem item = m_spFile.Item;
                    // Field entries are numbered from 0 with itemNum, which grows only when an
                    // entry is appended. The Field_n elements therefore stay contiguous and
                    // TotalFields equals their count.
                    if (null != item)
                    {
                        int itemNum = 0;
                        for (int i = 0; i < item.Fields.Count; i++)
                        {
                            string strTmp = "";

                            SP.SPField field = item.Fields[i];

                            // Read-only fields are never written.
                            if (!field.ReadOnlyField)
                            {
                                String title = field.Title;
                                String internalName = field.InternalName;

                                if (null != title && null != internalName)
                                {
                                    // The property-bag field is matched without regard to case on
                                    // both title and internal name. Its entries are written as
                                    // separate FPRPC fields, not as one column value.
                                    if (title.ToUpper() == "PROPERTY BAG" && internalName.ToUpper() == "METAINFO")
                                    {
                                        string metaInfo = null;

                                        try
                                        {
                                            // If the internal-name lookup throws, the title is
                                            // tried. An exception there goes to the outer catch
                                            // and fails the whole call with -1.
                                            metaInfo = Convert.ToString(item[field.InternalName]);
                                        }
                                        catch
                                        {
                                            metaInfo = Convert.ToString(item[field.Title]);
                                        }

                                        // metaInfo is never null here. Both lookups use
                                        // Convert.ToString, so a null value reads as empty.
                                        if (metaInfo.Length != 0)
                                        {
                                            ArrayList alProps = new ArrayList(50);

                                            // ParsePropertyBagProperties fills alProps with
                                            // PropertyInformation entries. Any non-zero result
                                            // skips the whole property bag.
                                            if (ParsePropertyBagProperties(ref errExceptionMsg, metaInfo, alProps) == 0)
                                            {
                                                for (int j = 0; j < alProps.Count; j++)
                                                {
                                                    if (((SPDocInterface.PropertyInformation)alProps[j]).IsReadonly)
                                                    {
                                                        continue;
                                                    }

                                                    if (((SPDocInterface.PropertyInformation)alProps[j]).Name == "WikiField")
                                                    {
                                                    /* Ignore the Wikifield it may cause trouble during restore */
                                                        continue;
                                                    }
                                                    
                                                    // Look up title
                                                    try
                                                    {
                                                        // item.Fields[name] throws when no field has that
                                                        // name, and only such names reach the code below. A
                                                        // property that is also a column is therefore
                                                        // written once, as a column.
                                                        string sFieldTitle = item.Fields[((SPDocInterface.PropertyInformation)alProps[j]).Name].Title;
                                                        continue; // skip if exists in column metadata
                                                    }
                                                    catch
                                                    {
                                                        // not a column of the item
                                                    }

                                                    // A property 'DocCode' with itemNum 3 yields
                                                    // Field_3_Title, Field_3_FPRPC_Type and
                                                    // Field_3_Value. An entry whose Value is null is
                                                    // dropped and itemNum stays the same.
                                                    strTmp = string.Format("<Field_{0}_Title>{1}</Field_{0}_Title>", itemNum, SP.Utilities.SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)alProps[j]).Name));

                                                    // Type FPRPC
                                                    strTmp += string.Format("<Field_{0}_FPRPC_Type>{1}</Field_{0}_FPRPC_Type>", itemNum, SP.Utilities.SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)alProps[j]).Type));

                                                    // Value
                                                    if ((((SPDocInterface.PropertyInformation)alProps[j]).Value != null))
                                                    {
                                                        strTmp += string.Format("<Field_{0}_Value>{1}</Field_{0}_Value>", itemNum, SP.Utilities.SPEncode.HtmlEncode(((SPDocInterface.PropertyInformation)alProps[j]).Value));

                                                        itemNum++;

                                                        metaStr.Append(strTmp);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The WikiField column is written with 'WikiField' as its
                                        // title, whatever its display title is.
                                        if (internalName == "WikiField")
                                        {
                                            title = "WikiField";
                                        }

                                        strTmp = string.Format("<Field_{0}_Title>{1}</Field_{2}_Title>", itemNum, SP.Utilities.SPEncode.HtmlEncode(title), itemNum);
                                        strTmp += string.Format("<Field_{0}_InternalName>{1}</Field_{2}_InternalName>", itemNum, SP.Utilities.SPEncode.HtmlEncode(internalName), itemNum);

                                        // Description
                                        String desc = field.Description;

                                        if (null != desc)
                                        {
                                            strTmp += string.Format("<Field_{0}_Description>{1}</Field_{2}_Description>", itemNum, SP.Utilities.SPEncode.HtmlEncode(desc), itemNum);
                                        }

                                        // Type
                                        string strType = (field.Type).ToString();

                                        // Fields of an unsupported type are skipped entirely. The
                                        // title, name and description built in strTmp are
                                        // discarded and itemNum does not move.
                                        if (IsSupportedProppertyType(strType))
                                        {
                                            strTmp += string.Format("<Field_{0}_Type>{1}</Field_{2}_Type>", itemNum, strType, itemNum);

                                            // Value
                                            try
                                            {
                                                // A null value or a read error also skips the field
                                                // with continue, before anything is appended.
                                                if ((item[field.InternalName]) == null)
                                                {
                                                    continue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ex.ToString();

                                                // error reading column. Skip column.
                                                continue;
                                            }

                                            // Date values are parsed from their text with the
                                            // server culture as web-local time, then converted to
                                            // UTC with the web's regional time zone.
                                            if (strType.ToUpper() == "DATETIME")
                                            {
                                                // Convert back to UTC for datebase insertion
                                                DateTime utcDateTime = Convert.ToDateTime(((item[field.InternalName]).ToString()));
                                                utcDateTime = (item.ParentList.ParentWeb.RegionalSettings.TimeZone).LocalTimeToUTC(utcDateTime);

                                                strTmp += string.Format("<Field_{0}_Value>{1}</Field_{2}_Value>", itemNum, SP.Utilities.SPEncode.HtmlEncode(utcDateTime.ToString()), itemNum);
                                            }
                                            else
                                            {
                                                strTmp += string.Format("<Field_{0}_Value>{1}</Field_{2}_Value>", itemNum, SP.Utilities.SPEncode.HtmlEncode((item[field.InternalName]).ToString()), itemNum);
                                            }

                                            itemNum++;

                                            metaStr.Append(strTmp);
                                        }
                                    }
                                } // analyze returned types
                            }
                        } // for each 
                        // Written after the loop, so it equals the number of Field_n groups
                        // appended above.
                        metaStr.AppendFormat("<TotalFields>{0}</TotalFields>", itemNum.ToString());

                        // Attempt to back up list web parts
                        if ((m_currentListType == LIST_TYPE_DOCUMENT_LIBRARY)
                            ||(m_currentListType == LIST_TYPE_HOME_PAGE_LIBRARY) )
                        {
                            // Web parts are backed up for .aspx files in document or home page
                            // libraries, using the same extension test as the export branch.
                            string sFileName = m_spFile.Name;
                            int nFileExtIndex = sFileName.LastIndexOf(".");

                            if (nFileExtIndex > -1)
                            {
                                try
                                {
                                    nFileExtIndex++; // sFileName.LastIndexOf(".") will give the position of '.'

                                    string sFileExtension = sFileName.Substring(nFileExtIndex);

                                    if (sFileExtension.ToLower() == "aspx")
                                    {
                                        SP.SPWeb web = m_spFile.ParentFolder.ParentWeb;

                                        string pageViewUrl = m_spFile.Url;
                                        SP.SPWebPartCollection spWebPartCollection = null;
                                        
                                        try
                                        {
                                            // Reads the page's web parts in shared scope. A
                                            // failure here is logged and the collection stays
                                            // null.
                                            spWebPartCollection = web.GetWebPartCollection(pageViewUrl, SP.WebPartPages.Storage.Shared);
                                        }
                                        catch (Exception ex)
                                        {
                                            EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), ex.ToString());
                                            string strErrMsg = ex.Message;
                                            EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), strErrMsg);
                                        }

                                        SP.WebPartPages.Storage eStorageKind = spWebPartCollection.Storage;

                                        string fileUrl = web.Url + "/" + pageViewUrl;
                                        
                                        System.Web.Configuration.AuthenticationMode Authentication = System.Web.Configuration.AuthenticationMode.None;
                                        
                                        bool bIsSharePointOnline = false;
                                        bool bAddNegotiateAuthType = false;
                                        bool bPersistNTLMConnection = false;
                                        
                                        // A failed mode lookup is only logged. The FPSE client is
                                        // then set up with whatever values the lookup left,
                                        // starting from None and false.
                                        if (!GetAuthenticationMode(ref Authentication, ref bPersistNTLMConnection, ref bAddNegotiateAuthType, ref bIsSharePointOnline, ref errExceptionMsg))
                                        {
                                            EvEventLogger.Instance.Debug(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", errExceptionMsg);
                                        }

                                        int nWebPartCount = 0;

                                        FPSEHandler.FPSEPublish fpsePublish;
                                        fpsePublish = new FPSEHandler.FPSEPublish();

                                        // The FPSE client gets the job's identity, credentials and
                                        // authentication options before any web part is fetched.
                                        fpsePublish.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_nJobId, m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(Authentication), bPersistNTLMConnection, bAddNegotiateAuthType, bIsSharePointOnline);

                                        foreach (SP.WebPartPages.WebPart spWebPart in spWebPartCollection)
                                        {
                                            string storageKey = spWebPart.StorageKey.ToString();
                                            string sXML = "";
                                            string sError = "";

                                            int nFPSEStatus;
                                            // Each part's XML is fetched by its storage key
                                            // through FPSE. A negative status skips that part
                                            // without advancing nWebPartCount, so WebPart_n
                                            // numbering stays contiguous and TotalWebParts counts
                                            // only stored parts.
                                            nFPSEStatus = fpsePublish.GetWebPart(storageKey, fileUrl, web.Url, ref sXML, ref sError);
                                            
                                            if (nFPSEStatus < 0)
                                            {
                                                EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), sError);

                                                continue;
                                            }

                                            string strTmpGuid = string.Format("<WebPart_{0}_GUID>{1}</WebPart_{2}_GUID>", nWebPartCount, storageKey, nWebPartCount);
                                            // The web part XML is HTML-encoded so it sits as text
                                            // inside the metadata element.
                                            string strTmpXML = string.Format("<WebPart_{0}_DATA>{1}</WebPart_{2}_DATA>", nWebPartCount, SP.Utilities.SPEncode.HtmlEncode(sXML), nWebPartCount);

                                            metaStr.Append(strTmpGuid);
                                            metaStr.Append(strTmpXML);

                                            nWebPartCount++;
                                        }

                                        metaStr.AppendFormat("<TotalWebParts>{0}</TotalWebParts>", nWebPartCount);
                                    }
                                }
                                catch (Exception)
                                {
                                    // WebPart XML not stored in document library item. However, it may be a Wiki or
                                    // another list that doesnt contain SPWebPartCollection's.
                                }
                            }

                        }

                        // Moderation and audience data are appended only when the file has a list
                        // item.
                        BackupListItemModerationInfo(ref metaStr, ref item);

                        BackupAudienceList(ref metaStr, ref item);

                    }

                    // Alerts of the parent list are gathered only when m_bIsDM is not set, and
                    // only for document and picture libraries. If GetAlerts throws, nothing is
                    // appended.
                    if (!m_bIsDM)
                    {
                        if ((m_currentListType == LIST_TYPE_DOCUMENT_LIBRARY)
                            || (m_currentListType == LIST_TYPE_PICTURE_LIBRARY))
                        {
                            string strAlertXML = "";

                            try
                            {
                                GetAlerts(ref errExceptionMsg, ref strAlertXML, m_spFile.Item.ParentList, m_currentListType, 1001);
                                metaStr = metaStr.Append(strAlertXML);
                            }
                            catch (Exception)
                            {
                                // failed to back up alerts
                            }
                        }
                    }

                    if (UseSPDirectDip)
                    {
                        // Appended last, just before the closing tag, when UseSPDirectDip is set.
                        metaStr.Append("<spdirectdip>1</spdirectdip>");
                    }

                    metaStr.Append("</FileMetaData>");

                    // Same framing as the export metadata: a 4-byte length of the UTF-16 bytes,
                    // followed by those bytes.
                    fileMCbyte = new UnicodeEncoding().GetBytes(metaStr.ToString());
                    fileMClen = BitConverter.GetBytes((uint)fileMCbyte.Length);

                    fileMetaData = new byte[fileMClen.Length + fileMCbyte.Length];
                    fileMClen.CopyTo(fileMetaData, 0);
                    fileMCbyte.CopyTo(fileMetaData, fileMClen.Length);

                    // Files at or above m_nLargeFileSizeThresholdVal bytes are read in chunks
                    // through FPSEPublish from the file's absolute URL. When m_bIsDM is set, every
                    // file is loaded whole instead.
                    if ((!m_bIsDM) && (m_spFile.Length >= m_nLargeFileSizeThresholdVal))
                    {
                        string strSrcFileUrl = m_spFile.ParentFolder.ParentWeb.Url + "/" + m_spFile.Url;
                        
                        System.Web.Configuration.AuthenticationMode Authentication = System.Web.Configuration.AuthenticationMode.None;

                        bool bIsSharePointOnline = false;
                        bool bAddNegotiateAuthType = false;
                        bool bPersistNTLMConnection = false;
                        
                        if (!GetAuthenticationMode(ref Authentication, ref bPersistNTLMConnection, ref bAddNegotiateAuthType, ref bIsSharePointOnline, ref errExceptionMsg))
                        {
                            EvEventLogger.Instance.Debug(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to retrieve Authentication Mode: {0}", errExceptionMsg);
                        }

                        FPSEHandler.FPSEPublish fpsePublish = new FPSEHandler.FPSEPublish();

                        fpsePublish.Initialize(m_iAppTypeId, m_sAppName, m_sInstance, m_sBaseDirectory, m_nJobId, m_iDebugLevel, m_sUserName, m_sPassword, Convert.ToInt32(Authentication), bPersistNTLMConnection, bAddNegotiateAuthType, bIsSharePointOnline);

                        int nLargeFileStatus;

                        // ReadFileDataInChunks fills fileData using m_FileInStream. A -1 passes
                        // its own error up, a 1 is turned into a read error naming the file, and
                        // any other value marks the large-file backup, so the call returns 1.
                        nLargeFileStatus = fpsePublish.ReadFileDataInChunks(ref errExceptionMsg, ref fileData, ref strSrcFileUrl, true, ref m_FileInStream);

                        if (nLargeFileStatus == -1)
                        {
                            return -1;
                        }
                        else if (nLargeFileStatus == 1)
                        {
                            errExceptionMsg = "Error reading file. Could not read data for file...." + "[" + m_spFile.Url + "]";
                            isLargeFileBackedUp = 0;
                            return -1;
                        }
                        isLargeFileBackedUp = 1;

                    }
                    else
                    {
                        // Smaller files, and every file when m_bIsDM is set, are loaded whole into
                        // fileData.
                        fileData = new byte[m_spFile.OpenBinary().Length];
                        m_spFile.OpenBinary().CopyTo(fileData, 0);
                    }
                }

                byte[] SepByte = { 0x12 };		// DC2
                // This one-character separator joins the parts of itemAttributes below.
                char[] SepChar = new char[Encoding.ASCII.GetCharCount(SepByte, 0, SepByte.Length)];	// SepChar is converted from SepByte
                Encoding.ASCII.GetChars(SepByte, 0, SepByte.Length, SepChar, 0);
                string strSep = new string(SepChar);

                // A failure reading the list's versioning flag counts as versioning off.
                bool isVersioningEnabled = false;
                try
                {
                    if (m_spFile.Item.ParentList.EnableVersioning)
                    {
                        isVersioningEnabled = true;
                    }
                }
                catch (Exception)
                {
                }

                // The two formats differ only by a '!' after the version when versioning is off:
                // '1.0<sep>author<sep>a.docx<sep>2048' versus
                // '1.0!<sep>author<sep>a.docx<sep>2048'. On the export path the size is still the
                // file's TotalLength, not the zip's size.
                if (isVersioningEnabled)
                {
                    itemAttributes = string.Format("{0}{1}{2}{3}{4}{5}{6}",
                        GetVersionString(m_spFile),
                        strSep,
                        author,
                        strSep,
                        m_spFile.Name,
                        strSep,
                        m_spFile.TotalLength
                        );
                }
                else
                {
                    itemAttributes = string.Format("{0}!{1}{2}{3}{4}{5}{6}",
                        GetVersionString(m_spFile),
                        strSep,
                        author,
                        strSep,
                        m_spFile.Name,
                        strSep,
                        m_spFile.TotalLength
                        );
                }
                
                try
                {
                    // Returns the author's SID when it can be read. If reading it throws, sUserSID
                    // keeps the value the caller passed in.
                    sUserSID = m_spFile.Author.Sid;
                }
                catch (Exception se)
                {
                    se.ToString();
                }

                SepByte = null;
                SepChar = null;
                strSep = null;
                fileMCbyte = null;
                fileMClen = null;
                metaStr = null;
            }
            catch (Exception ex)
            {
                // The exception text is printed and returned in errExceptionMsg. fileMetaData and
                // fileData may already hold partial output at this point.
                Console.WriteLine(ex.ToString());
                errExceptionMsg = ex.ToString();
                return -1;
            }

            // 1 reports a chunked large-file read. Every other successful ordinary backup,
            // including .aspx exports, returns 0.
            if (1 == isLargeFileBackedUp)
            {
                return 1;
            }

            return 0;
        }

    }
}
