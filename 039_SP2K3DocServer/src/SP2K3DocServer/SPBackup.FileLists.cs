/*
 * Builds listing files for a backup or migration agent. GetFileList picks a fresh output file
 * under the agent directory and reopens the cached site and web whenever the site or web URL
 * changes. Outside DM mode it first lets CheckAndGetViews decide whether to continue. It then
 * dispatches on the folder path to one of four listings: web-level files, area listings, a
 * non-library list through GetFilesInList, or a document library folder through
 * GetFilesInDocLibrary. Each listing writes one UTF-8 line per entry and returns 0, or a negative
 * status on error. GetMiscellaneousProperties appends an issue-list setting to an XML string.
 */
using System;
using System.Collections;            // For ArrayList
using System.Collections.Generic;            // For List
using System.Collections;            // For HashTable
using System.Globalization;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Web;
using SP2K3DocServer.DataMigration;
using System.Linq;
using WClient = System.Net.WebClient;
using Microsoft.SharePointPortalServer.WebQueryService;

namespace SP2K3DocServer
{
    public partial class SPBackup : SPDocInterface.ISPBackup, IDisposable
    {
        //
        // Get the list of files in a list (NON-Document Library).  This includes Task lists, Calendar lists, Lists and Discussion lists.
        //
        // Return 0 if success. Otherwise failure.
        //
        protected virtual int GetFilesInList( ref string errExceptionMsg, ref string filename, string sWebUrl, string sFolderPathCombo )
        {
            // A backslash means the path names a folder inside the list, so success is reported
            // and no file is written for this request.
            if ( sFolderPathCombo.IndexOf('\\') != -1 )     // This means it has a folder inside the list.  Do not write to log.
                return (0);

            string fieldName = "";
            string title     = "";
            string listURL   = "";
            string itemID    = "";
            string picName   = "";
            // The four flags record, per item, whether the ID and the template's key field have
            // been seen. An entry is added once both have been seen, whichever comes first in the
            // field order.
            bool   foundID    = false;
            bool   foundTitle = false;
            bool   foundURL   = false;
            bool   foundPic   = false;
            // Collects "key:ID" strings for every item. They are sorted before being written.
            ArrayList fieldNamesArray = new ArrayList();

            // This site and web are opened just for this call, apart from the cached m_spSite and
            // m_spWeb, and are disposed in the finally blocks below.
            Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(sWebUrl );
            try {
                Microsoft.SharePoint.SPWeb myWeb = site.OpenWeb();
                try {
                    Microsoft.SharePoint.SPList myList = null;
                    try
                    {
                        // The list is looked up by title first. If the indexer throws, the lookup
                        // is retried with the folder-name form of the same path, and a second
                        // failure propagates to the caller.
                        myList = myWeb.Lists[GetFolderNameOrTitleFromPath(sFolderPathCombo, PDBStruct.URLFolderType.eSPFolderTitle) ];
                    }
                    catch
                    {
                        myList = myWeb.Lists[GetFolderNameOrTitleFromPath(sFolderPathCombo, PDBStruct.URLFolderType.eSPFolder) ];
                    }

                    Microsoft.SharePoint.SPQuery myQuery = new Microsoft.SharePoint.SPQuery();
                    myQuery.ViewAttributes = "ModerationType='Moderator'";

                    Microsoft.SharePoint.SPListItemCollection itemColl = null;
                    bool pass = false;
                    // The do-while tries reading Items at least once, even when the retry count is
                    // zero or less. It sleeps 20 seconds after each failure. With a count of 3 and
                    // three failures, that is three attempts and 60 seconds of waiting.
                    int retryCountLeft = m_iGetItemCollRetryCount;
                    do
                    {
                        retryCountLeft--;
                        try
                        {
                            itemColl = myList.Items;
                            pass = true;
                        }
                        catch (Exception)
                        {
                            // Sleep for 20 s
                            System.Threading.Thread.Sleep(20000);
                        }
                    } while (!pass && retryCountLeft > 0);

                    // Items is read again after the loop. An exception here propagates to
                    // GetFileList, whose catch returns -1.
                    itemColl = myList.Items;
                    foreach (Microsoft.SharePoint.SPListItem itemObj in itemColl)
                    {
                        // Only the flags are reset per item. The stored strings are read only
                        // after their flag has been set for the current item, so stale values from
                        // the previous item are not used.
                        foundID    = false;
                        foundTitle = false;
                        foundURL   = false;
                        foundPic = false;

                        // The key field depends on the list template: URL for Links lists,
                        // FileLeafRef for supported galleries and Title for everything else. The
                        // break ends the field scan as soon as the pair is complete.
                        foreach (Microsoft.SharePoint.SPField obj in itemObj.Fields)
                        {
                            fieldName = obj.InternalName;
                            // Any exception while handling one field is swallowed, and scanning
                            // continues with the next field. An item whose key field or ID never
                            // appears adds no entry.
                            try
                            {
                                if (myList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Links)
                                {
                                    if (fieldName == "URL")
                                    {
                                        foundURL = true;
                                        try
                                        {
                                            // A missing value makes ToString throw, and the catch
                                            // substitutes an empty string. For example, a Links
                                            // item with no URL and ID 7 yields ":7".
                                            listURL = itemObj[fieldName].ToString();
                                        }
                                        catch (Exception)
                                        {
                                            listURL = "";
                                        }
                                        if (foundID == true)
                                        {
                                            fieldNamesArray.Add(listURL + ":" + itemID);
                                            break;
                                        }
                                    }
                                }
                                else if (IsSupportedGallery(myList.BaseTemplate) == true)
                                {
                                    if (fieldName == "FileLeafRef")
                                    {
                                        foundPic = true;
                                        try
                                        {
                                            picName = itemObj[fieldName].ToString();
                                        }
                                        catch (Exception)
                                        {
                                            picName = "";
                                        }
                                        if (foundID == true)
                                        {
                                            fieldNamesArray.Add(picName + ":" + itemID);
                                            break;
                                        }
                                    }
                                }
                                else
                                if (fieldName == "Title")
                                {
                                    foundTitle = true;
                                    try
                                    {
                                        title = itemObj[fieldName].ToString();
                                    }
                                    catch (Exception)
                                    {
                                        title = "";
                                    }
                                    if (foundID == true)
                                    {
                                        fieldNamesArray.Add(title + ":" + itemID);
                                        break;
                                    }
                                }

                                // The ID test runs for every template and applies to the same
                                // field after the key-field test.
                                if (fieldName == "ID")
                                {
                                    foundID = true;
                                    try
                                    {
                                        itemID = itemObj[fieldName].ToString();
                                    }
                                    catch (Exception)
                                    {
                                        itemID = "";
                                    }
                                    // If the key field was already seen, the pair is completed
                                    // here. Otherwise the entry waits for the key field to arrive
                                    // later in the field order.
                                    if (myList.BaseTemplate == Microsoft.SharePoint.SPListTemplateType.Links) 
                                    {
                                        if (foundURL == true)
                                        {
                                            fieldNamesArray.Add(listURL + ":" + itemID);
                                            break;
                                        }
                                    }
                                    else if (IsSupportedGallery(myList.BaseTemplate) == true)
                                    {
                                        if (foundPic == true)
                                        {
                                            fieldNamesArray.Add(picName + ":" + itemID);
                                            break;
                                        }
                                    }
                                    else if (foundTitle == true)
                                    {
                                        fieldNamesArray.Add(title + ":" + itemID);
                                        break;
                                    }
                                    // Other cases, do nothing, waiting for the other field.
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                } finally {
                    if (myWeb != null) ((IDisposable)myWeb).Dispose();
                };
            } finally {
                if (site != null) ((IDisposable)site).Dispose();
            };

            // Now sort the array.  Write to file.
            fieldNamesArray.Sort();

            // These three characters are removed from each line before writing: backslash, line
            // feed and carriage return.
            char[] charsToTrim;
            charsToTrim = new char[3];
            charsToTrim[0] = '\\';
            charsToTrim[1] = '\n';
            charsToTrim[2] = '\r';
            

            // The file is overwritten (append is false) and written as UTF-8 with the encoding's
            // byte-order mark.
            System.IO.StreamWriter writeFile = new System.IO.StreamWriter( filename, false, System.Text.Encoding.UTF8);
            foreach(Object fname in fieldNamesArray)
            {
                // The escaped characters form one regex character class, so every occurrence is
                // removed anywhere in the string, not just at the ends. For example, "Q1\Plan:12"
                // becomes "Q1Plan:12".
                string trimmedname = System.Text.RegularExpressions.Regex.Replace(fname.ToString(), "[" + System.Text.RegularExpressions.Regex.Escape(new string(charsToTrim)) + "]", String.Empty);
                writeFile.WriteLine(trimmedname);
            }
            
            writeFile.Flush();
            writeFile.Close();

            fieldNamesArray.Clear();

            // Reaching this point always returns 0. Failures leave this method only as exceptions.
            return (0);
        }

        //
        // Get the list of files in a document library - We need to know if the file is checked Out or not to filter it out later, maybeS
        //
        // Return (-1) if error.  0 if success.
        //
        protected virtual int GetFilesInDocLibrary(ref string errExceptionMsg, ref string filename, Microsoft.SharePoint.SPFolder folderFromUI, Microsoft.SharePoint.SPWeb srcWeb, string sWebUrl, string sFolderPathComboFromUI)
        {
            // Holds either plain file names or "name" plus m_asciiSepFileNameVersionString plus a
            // version string, depending on the branch taken. The entries are written unsorted, in
            // collection order.
            ArrayList outputDataArray = new ArrayList();
            // Now go to each document library and get the meta data.
            string folderPathRelWeb = "";
            Microsoft.SharePoint.SPDocumentLibrary tgtDocLibrary = null;

            // Get the target Doc Library first.
            if (GetFolderPathRelativeToWeb(ref errExceptionMsg, srcWeb, sFolderPathComboFromUI, ref folderPathRelWeb, ref tgtDocLibrary) < 0 )
            {
                return (-1);
            }

            Microsoft.SharePoint.SPFolder tgtFolder = srcWeb.GetFolder(folderPathRelWeb);
            Microsoft.SharePoint.SPFileCollection tgtFileCol = tgtFolder.Files;

            // Outside the DM mode, a path containing "Forms" is taken as the library's forms
            // folder. Its .aspx view pages are left out and other files are listed by name only,
            // with no version or rule filtering. The test matches a whole path segment named
            // "Forms", so any folder at or below such a segment takes this branch.
            if (!m_bIsDM && Array.IndexOf(folderPathRelWeb.Split('/', '\\'), "Forms") >= 0)
            {
                foreach (Microsoft.SharePoint.SPFile childFile in tgtFileCol)
                {
                    string childfilename = childFile.Name;
                    try
                    {
                        string sFileExtension = GetFileExtension(childfilename);
                        if (sFileExtension.ToLower() != "aspx")
                        {
                            outputDataArray.Add(childFile.Name);
                        }
                    }
                    catch (Exception fe)
                    {
                        string strEx = fe.ToString();
                    }
                }
            }
            else
            {
                // Versions are listed only when m_bBackupAllVersions is set and the library
                // reports versioning. If reading EnableVersioning throws, it stays false and only
                // current files are listed.
                bool   enableVersioning = false;
                if (m_bBackupAllVersions == true)
                {
                    try
                    {
                        enableVersioning = tgtDocLibrary.EnableVersioning;
                    }
                    catch
                    { // Ignore this.  Do As we normally do.
                    }
                }
                string fileExtensionFilter = "";
                foreach (Microsoft.SharePoint.SPFile childFile in tgtFileCol)
                {
                    // The library's ID is passed to the DM handler for every file and version in
                    // this folder.
                    string spItemUniqueId = tgtDocLibrary.ID.ToString();
                    if (enableVersioning)
                    {
                        try
                        {
                            // The loop below walks the file's earlier versions. The current
                            // version is handled after it, using the file itself.
                            Microsoft.SharePoint.SPFileVersionCollection childFileVersions = childFile.Versions;
                            string filename1 = childFile.Name;
                            fileExtensionFilter = GetFileExtension(filename1);

                            ArrayList ItemsToBeDeleted = new ArrayList();

                            foreach (Microsoft.SharePoint.SPFileVersion versionCheck in childFileVersions)
                            {
                                // For a version, a negative DM status aborts the whole listing
                                // with that status and writes no file. Status 0 makes the version
                                // a candidate for the rules, and status 3 queues it for deletion.
                                // Any other status leaves the version out.
                                if (m_bIsDM)
                                {
                                    // As FPSE DM API don't support the file version, in the ShouldMigrateFile
                                    // api, we set the lastModifierLoginName as "1", if the file is a version file.
                                    // and set the lastModifierLoginName as "0", if the file is a current version.
                                    // Here we use this rule to make the decision that we should migrate the 
                                    // version file for now.
                                    int mig_status = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg,
                                                              null, versionCheck, "1",
                                                              GetVersionString(versionCheck),
                                                              versionCheck.Created.ToString("yyyy-MM-dd HH:mm:ss"),
                                                              versionCheck.File.ServerRelativeUrl,
                                                              versionCheck.File.ParentFolder.ParentWeb.Url,
                                                              spItemUniqueId);
                                    if (mig_status < 0)
                                        return mig_status;

                                    if (mig_status == 0)
                                    {
                                        Rules.FileInformation fi = new Rules.FileInformation(childFile, versionCheck, m_spWeb);
                                        fi.SharePointVersion = GetSPVersion();
                                        // If m_pRules is null, nothing is listed even when the DM
                                        // handler returns 0.
                                        if (m_pRules != null && m_pRules.Evaluate(fi) == true)
                                        {
                                            outputDataArray.Add(filename1 + m_asciiSepFileNameVersionString + GetVersionString(versionCheck));
                                        }
                                    }

                                    // need to delete those version files, the DM FPSE API should not migrate!
                                    if (mig_status == 3)
                                    {
                                        ItemsToBeDeleted.Add(versionCheck.ID);
                                    }
                                }
                                else
                                {
                                    outputDataArray.Add(filename1 + m_asciiSepFileNameVersionString + GetVersionString(versionCheck));
                                }
                            }

                            // Deletions are applied only after the version enumeration has
                            // finished, so the collection is not changed while it is being walked.
                            foreach (int itemdelID in ItemsToBeDeleted)
                            {
                                // This removes the version from the server library itself, not
                                // just from the listing.
                                childFileVersions.DeleteByID(itemdelID);
                            }

                            // In DM mode, a current file other than .aspx goes through the DM
                            // handler. An .aspx file, or any file outside DM mode, is listed with
                            // its version string without further checks.
                            if (m_bIsDM && fileExtensionFilter.ToLower() != "aspx")
                            {
                                int mig_status = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg,
                                                          childFile, null, "0",
                                                          GetVersionString(childFile),
                                                          childFile.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss"),
                                                          childFile.ServerRelativeUrl,
                                                          childFile.ParentFolder.ParentWeb.Url,
                                                          spItemUniqueId);
                                // Status 0 sends the file through the rules, and status 2 leaves
                                // it out. Any other non-negative status, such as 1 or 3, lists it
                                // directly.
                                if (mig_status < 0)
                                    return mig_status;

                                if (mig_status == 0)
                                {
                                    Rules.FileInformation fi = new Rules.FileInformation(childFile, true, m_spWeb);
                                    fi.SharePointVersion = GetSPVersion();
                                    if (m_pRules != null && m_pRules.Evaluate(fi) == true)
                                    {
                                        outputDataArray.Add(filename1 + m_asciiSepFileNameVersionString + GetVersionString(childFile));
                                    }
                                }
                                else if (mig_status == 2)
                                {
                                    // do nothing, we will do delete operation from our side.
                                }
                                else
                                {
                                    outputDataArray.Add(filename1 + m_asciiSepFileNameVersionString + GetVersionString(childFile));
                                }
                            }
                            else
                            {
                                outputDataArray.Add(filename1 + m_asciiSepFileNameVersionString + GetVersionString(childFile));
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception in the versioned path aborts the listing with -1 and
                            // the full exception text. No file is written.
                            errExceptionMsg = e.ToString();
                            return (-1);
                        }
                    }
                    else
                    {
                        // We check current version only
                        string filename1 = childFile.Name;
                        fileExtensionFilter = GetFileExtension(filename1);
                        
                        // Without versioning, the rules are evaluated before the DM handler is
                        // asked, the reverse of the versioned order. Files that fail the rules
                        // never reach the handler.
                        if (m_bIsDM && fileExtensionFilter.ToLower() != "aspx")
                        {
                            Rules.FileInformation fi = new Rules.FileInformation(childFile, false, m_spWeb);
                            fi.SharePointVersion = GetSPVersion();
                            if (m_pRules != null && m_pRules.Evaluate(fi) == true)
                            {
                                int mig_status = m_DMHandler.ShouldMigratePublic(ref errExceptionMsg,
                                                          childFile, null, "0",
                                                          GetVersionString(childFile),
                                                          childFile.TimeLastModified.ToString("yyyy-MM-dd HH:mm:ss"),
                                                          childFile.ServerRelativeUrl,
                                                          childFile.ParentFolder.ParentWeb.Url,
                                                          spItemUniqueId);
                                // Only status 0 lists the file, and by name only, with no version
                                // suffix. A positive status drops it.
                                if (mig_status == 0)
                                   outputDataArray.Add(childFile.Name);

                                if (mig_status < 0)
                                   return mig_status; // failed!
                            }
                        }
                        else
                        {
                            // Files outside DM mode, and .aspx files in DM mode, are listed by
                            // name without rules or DM checks.
                            outputDataArray.Add(childFile.Name);
                        }
                    }
                }
            }

            // Write to file.
            System.IO.StreamWriter writeFile = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8);
            foreach(Object fname in outputDataArray)
            {
                writeFile.WriteLine(fname.ToString());
            }
            // The running count adds every entry written by this call, including version entries,
            // and accumulates across calls.
            if(m_bIsV2DocumentLibrary)
                m_nNoOfFilesInV2DocumentLibrary += outputDataArray.Count;
            
            writeFile.Flush();
            writeFile.Close();

            return (0);
        }

        //
        // Get the list of files for a given WebID and FolderID (path possibly). Writes them to the working location.
        // Return (-1) if error.  0 if success.
        //
        public virtual int GetFileList(ref string errExceptionMsg, ref string filename, string sVirtualServerUrl, string sSiteUrl, string sWebUrl, string sFolderPathCombo)
        {
            try
            {
                // The sequence grows on every call, so each call gets its own name. For example,
                // job 42 with the sequence moving from 6 to 7 gives "42_7.spv2" in the agent
                // directory.
                mFileSequence++;
                filename = m_sAgentDirectory + '\\' + m_nJobId.ToString() + "_" + mFileSequence.ToString() + ".spv2";
                // A leftover file is removed first, so a request that returns without writing
                // leaves no stale listing behind.
                if (System.IO.File.Exists(filename)) // Delete the same file name if it already exists - Hack for now, as data is collected slowly
                {
                    System.IO.File.Delete(filename);
                }

                
                // dt is passed by reference to CheckAndGetViews, which may read or update it.
                DateTime dt = DateTime.Now;
                // The cached site and web are reopened only when the site or web URL differs from
                // the previous call. Errors while closing the old objects are ignored. The new
                // site is opened from the web URL.
                if ((m_previousSite != sSiteUrl) || (m_previousWeb != sWebUrl))
                {
                    try
                    { // Ignore any SPDisposed Exception or just other error at amy time.
                        if (m_spWeb != null)
                        {
                             m_spWeb.Close();  // This closes the parent site also.

                             // dispose here, so the following activity can be garanteed to get
                             // fresh data.
                             m_spWeb.Dispose();
                        }
                        // Close the site object also.
                        if (m_spSite != null)
                        {
                            m_spSite.Close();
                            m_spSite.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // m_spWeb is the web later handed to Rules.FileInformation when building file
                    // details for rule checks.
                    m_spSite = new Microsoft.SharePoint.SPSite(sWebUrl);
                    m_spWeb = m_spSite.OpenWeb();
                }


                // Both previous values are updated on every call, even when the objects were not
                // reopened.
                m_previousSite = sSiteUrl;
                m_previousWeb  = sWebUrl;

                int status;

                // Outside DM mode, CheckAndGetViews decides the outcome. A negative status returns
                // -1, zero returns 0 with no further listing, and a positive status continues to
                // the checks below.
                if (!m_bIsDM)
                {
                    // Check for views, if Views are not to be backed up, then return
                    status = CheckAndGetViews(ref errExceptionMsg, filename, sWebUrl, sFolderPathCombo, null, ref dt);
                    if (status < 0)                         // which means it is error.
                    {
                        return (-1);
                    }
                    else if (status == 0)                              // which means it is not a view and we will not backupa
                    {
                        return (0);
                    }
                }

                // A separate site and web are opened for this call and disposed in the finally
                // blocks. The listing methods receive this web, not the cached one.
                Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(sWebUrl);
                try {
                    Microsoft.SharePoint.SPWeb myWeb = site.OpenWeb();
                    try {
                        // Check for Metadata
                        try
                        {
                            // The token "WebMetaDataFiles" lists the web's root files by name,
                            // sorted. If anything here throws, the exception is swallowed and the
                            // later checks run instead.
                            if (sFolderPathCombo == "WebMetaDataFiles")
                            {
                                ArrayList fieldNamesArray = new ArrayList();

                                Microsoft.SharePoint.SPFileCollection itemColl1 = myWeb.Files;

                                // List all fields
                                foreach (Microsoft.SharePoint.SPFile itemObj1 in itemColl1)
                                {
                                    fieldNamesArray.Add(itemObj1.Name);
                                }

                                fieldNamesArray.Sort();

                                System.IO.StreamWriter wObj = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8);
                                foreach (Object fname in fieldNamesArray)
                                {
                                    wObj.WriteLine(fname.ToString());
                                }

                                wObj.Flush();
                                wObj.Close();
                                fieldNamesArray.Clear();
                                return (0);
                            }
                        }
                        catch (Exception) { };

                        // Check for Area Listings
                        try
                        {
                            // The token "AreaListings" writes one listing GUID per line. If the
                            // web is no longer an area, 0 is returned with no file. Exceptions
                            // fall through to the list checks below.
                            if (sFolderPathCombo == "AreaListings")
                            {
                                if (CVArea.Instance.IsArea(myWeb, sVirtualServerUrl) == false)
                    return (0);         // possible that was deleted subsequent to enumeration or other reasons. Don't return error.

                                AreaData data = CVArea.Instance.GetAreaData(myWeb.Url);
                                Guid guid1 = data.AreaID;
                                Guid[] thelistings =  CVArea.Instance.GetAreaListings(guid1);
                                System.IO.StreamWriter wObj = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8);
                                foreach (Guid guid in thelistings)
                                {
                                    wObj.WriteLine(guid.ToString());
                                }
                                wObj.Flush();
                                wObj.Close();
                                return (0);
                            }
                        }
                        catch (Exception) { };

                        // The list is named by the text before the first backslash. For example,
                        // "Shared Documents\Reports" gives "Shared Documents". Because idx must be
                        // greater than 0, a leading backslash keeps the whole string.
                        string sListPathCombo = sFolderPathCombo;
                        int idx =  sFolderPathCombo.IndexOf('\\');
                        if (idx > 0)
                        {
                            sListPathCombo = sFolderPathCombo.Substring(0, idx);
                        }

                        // So we don't break any bucket.
                        Microsoft.SharePoint.SPList listInfo = null;
                        // The lookup tries the title form first and falls back to the folder-name
                        // form if that throws.
                        try 
                        {
                            listInfo = myWeb.Lists[GetFolderNameOrTitleFromPath(sListPathCombo, PDBStruct.URLFolderType.eSPFolderTitle) ];
                        }
                        catch
                        {
                            listInfo = myWeb.Lists[GetFolderNameOrTitleFromPath(sListPathCombo, PDBStruct.URLFolderType.eSPFolder) ];
                        }

                        // A list that is not a document library gets the full path. GetFilesInList
                        // then returns 0 without writing if the path contains a subfolder.
                        if (IsDocumentLibrary(listInfo) == false)
                        {
                            return (GetFilesInList(ref errExceptionMsg, ref filename, sWebUrl, sFolderPathCombo));
                        }


                        // OK.  We are a document library
                        Microsoft.SharePoint.SPFolder folderInfo = myWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPathCombo, PDBStruct.URLFolderType.eSPFolder));
                        // The document library branch resolves the full path, including any
                        // subfolder, before listing the files.
                        return (GetFilesInDocLibrary(ref errExceptionMsg, ref filename, folderInfo, myWeb, sWebUrl, sFolderPathCombo));
                    } finally {
                        if (myWeb != null) ((IDisposable)myWeb).Dispose();
                    };
                } finally {
                    if (site != null) ((IDisposable)site).Dispose();
                };

            }
            catch (Exception e)
            {
                // Any exception from the steps above, including the helper methods, is printed to
                // the console and returned as -1 with its full text in errExceptionMsg.
                Console.WriteLine(e.ToString());
                errExceptionMsg = e.ToString();
                return (-1);
            }
        }

        //
        // Method to get the Advanced Properties for a document library. E.g - Check Out Behaviour, Force Checkout, Draft Versions, Content Types
        //
        protected virtual void GetDocLibAdvancedProperties(ref string xmlDataString, Microsoft.SharePoint.SPDocumentLibrary docLibrary)
        {
        }

        //
        // Method to get the minor versioning status of a list. E.g - Version History, Draft Versions
        //
        protected virtual void GetMinorVersioningStatus(ref string xmlDataString, Microsoft.SharePoint.SPList list)
        {
        }

        /// <summary>
        /// The XML string is left unchanged here. Being virtual, a subclass can add elements to it.
        /// </summary>
        protected virtual void GetListAdvancedProperties(ref string xmlDataString, Microsoft.SharePoint.SPList list)
        {
        }

        //
        // Method to get the audience targeting setting of a list.
        //
        protected virtual void GetAudienceTargetingSetting(ref string xmlDataString, Microsoft.SharePoint.SPList list)
        {
        }

        //
        // Method to get the Advanced Properties for a list. E.g - Announcements that expire
        //
        protected virtual void GetMiscellaneousProperties(ref string xmlDataString, Microsoft.SharePoint.SPList list)
        {
            // Only issue-tracking lists add anything, and the template is compared by its integer
            // value.
            if((int)list.BaseTemplate == (int)Microsoft.SharePoint.SPListTemplateType.IssueTracking)
            {
                try
                {
                    // If the cast or the property read throws, the error is logged at debug level
                    // 3 and xmlDataString keeps its previous contents.
                    Microsoft.SharePoint.SPIssueList issueLibrary = (Microsoft.SharePoint.SPIssueList)list;
                    // The boolean is written as "True" or "False", the .NET ToString form.
                    xmlDataString = xmlDataString + "<EnableAssignedToEmail>" + issueLibrary.EnableAssignedToEmail.ToString() + "</EnableAssignedToEmail>" ;
                }
                catch (Exception e)
                {
                    ManagedLogging.EvEventLogger.Instance.DebugLvl(3, ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), e.ToString());
                }
            }
        }
    }
}
