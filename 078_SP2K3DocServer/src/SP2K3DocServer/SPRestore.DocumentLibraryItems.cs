/*
 * Restores one backed-up document into a SharePoint document library, and on a separate path
 * writes backed-up version rows straight into the content database. RestoreDocumentLibraryItem
 * finds the target folder and library and decides whether to skip the file. It then adds the file
 * either through addDocumentMetaData or through SPFileCollection.Add, and reapplies authors,
 * dates, privileges, field values, audiences, moderation, versioning settings, web parts and
 * alerts, all driven by string entries in the cached metadata hashtable. RestoreVersionWithDD
 * opens a transaction on the shared SQL connection singleton; insertFileVersionEntries then
 * decodes the payload as XML rows, deletes matching rows and runs one generated insert per row,
 * appending each query to a file. Several virtual members here return fixed values so that derived
 * classes can supply the real behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Security.Cryptography;
using System.Resources;
using System.Xml;
using System.Reflection;
using System.Web.Configuration;
using Microsoft.Win32;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;
using System.Runtime.InteropServices;
using Microsoft.SharePoint.Taxonomy;

namespace SP2K3DocServer
{
	 public partial class SPRestore:SPDocInterface.ISPRestore
	{
        /// <summary>
        /// Restores one file into the folder named by sFolderPath within srcWeb, which is the web
        /// being written to despite its name. Metadata comes from string values in
        /// htCachedMetaData, such as FileType, Author, ModifiedBy, Version and CheckinComment, and
        /// newSPFile receives the resulting SPFile when one is produced. Returns 1 when the file is
        /// skipped, 0 when it is restored or when RestoreVersion cancels it, and -1 on error, with
        /// errExceptionMsg holding the text.
        /// </summary>
        protected virtual int RestoreDocumentLibraryItem(ref string errExceptionMsg, ref Hashtable htCachedMetaData, ref SPWeb srcWeb,
                                                  ref Byte[] fileData, string sWebURL, string sFilename, string filepath,
                                                  string sFolderPath, XMLUtil.XMLHelper xmlPrivileges, ref SPFile newSPFile)
        {
            //Skip if it was an offline snapshot backup and content is empty
            try
            {
                // An empty payload from an offline snapshot backup is skipped with result 1. A
                // missing OfflineBackup entry makes the comparison false. An exception from this
                // check, such as one from a null fileData, is swallowed and the restore goes on.
                if (fileData.Length == 0 && 
                    (string)htCachedMetaData["OfflineBackup"] == "true")
                {
                     ManagedLogging.EvEventLogger.Instance.DebugLvl(2,
                          ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                          System.Reflection.MethodBase.GetCurrentMethod().Name),
                          "Skipping File with Empty Data.");
                    return 1; // skip this file
                }
            }
            catch(System.Exception ex) {
                ex.ToString();
            }

            // GetFolderNameOrTitleFromPath, called with 100, turns sFolderPath into a folder path
            // within srcWeb. The same call is repeated later whenever a fresh SPFolder is needed
            // after the file has been added.
            SPFolder srcFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, 100));
            Guid    listGuid = srcFolder.ContainingDocumentLibrary;
            SPDocumentLibrary destDocLibrary   = null;
            // When the folder's containing library ID has the all-zero GUID form, the library is
            // taken from m_otherList instead of being looked up by ID. The cast throws if that
            // list is not a document library.
            if( listGuid.ToString() == "00000000-0000-0000-0000-000000000000" ) 
            {
                ManagedLogging.EvEventLogger.Instance.DebugLvl(1,
                        ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                        System.Reflection.MethodBase.GetCurrentMethod().Name),
                        string.Format("Fetch list using web lists property."));
                destDocLibrary = (SPDocumentLibrary) m_otherList;
            }
            else
            {
                // Otherwise the library is looked up by ID in the folder's parent web. The false
                // argument is GetList's fetchMetadata flag.
                destDocLibrary   = (SPDocumentLibrary) srcFolder.ParentWeb.Lists.GetList(listGuid, false);
            }

               

            bool bDocLibForceCheckOut = false;
            // Read up front because the library's force-checkout setting decides two later steps:
            // whether an existing checked-out file is checked in before the overwrite, and whether
            // a file is checked out before the fallback Add.
            bDocLibForceCheckOut = DataMigration.DMHandler.IsDocLibSetToForceCheckOutV3(destDocLibrary);

            bool isPublishingSite = false; // WSS 6.0
            SPFileCollection destColl  = srcFolder.Files;
            string lstFilePath = "";
            // Libraries whose root folder URL starts with Lists/ take the publishing-site path.
            // The file path gets a Lists/ prefix, and files are later fetched with srcWeb.GetFile
            // instead of the folder's file collection. Example: folder URL Docs/Sub and file a.doc
            // give Docs/Sub/a.doc normally, or Lists/Docs/Sub/a.doc on this path.
            if (destDocLibrary.RootFolder.Url.StartsWith("Lists/"))
            {
                isPublishingSite = true;
                lstFilePath = "Lists/"+srcFolder.Url+"/"+sFilename;
            }
            else
            {
                lstFilePath = srcFolder.Url+"/"+sFilename;
            }
            // restoreFile joins sWebURL and the relative path with a slash. It is the URL that
            // addDocumentMetaData receives.
            string restoreFile = sWebURL +"/"+lstFilePath;   
            
            bool bExists = false;
            bool bIsStubbed = false;
            SPFile destFile = null;
            try
            {
                if (isPublishingSite) // WSS 6.0
                {
                    // On the publishing path the existing file is found through the web, and its
                    // Exists property decides bExists.
                    destFile = srcWeb.GetFile(lstFilePath);
                    if (destFile.Exists)
                    {
                       bExists = true;
                    }
                }
                else
                {
                    // On the normal path the file is looked up in the folder's collection. If the
                    // lookup throws, control goes to the catch below with bExists still false.
                    destFile = destColl[lstFilePath];
                    if (destFile.Exists == true)
                    {
                        bExists = true;
                    }
                }

                // An existing file is skipped with result 1 only when m_bSkipIfExist is set, its
                // list has versioning off and the file is not a stub. With versioning on, the
                // restore continues and adds a new version instead. SetListTemplateUrl still runs
                // on the skip so the folder is treated as it is for a restored file.
                if( bExists == true ) {
                    bool bVersioningEnabled = false;
                    try
                    {
                        // Any failure while reading the item's list or its versioning flag leaves
                        // bVersioningEnabled false.
                        if (destFile.InDocumentLibrary && destFile.Item.ParentList.EnableVersioning)
                            bVersioningEnabled = true;
                    }
                    catch (Exception)
                    {
                    }

                    // IsFileStubbed receives both the existing file and the payload. Its result
                    // later decides whether the real content is fetched through
                    // GetFileContentsDataForStubbedFile before the add.
                    bIsStubbed = IsFileStubbed(ref destFile, ref fileData);
                    if (m_bSkipIfExist && bVersioningEnabled == false && !bIsStubbed)
                    {
                        // Need to setListTemplateurl similar to other document library behavior
                        SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, srcFolder);

                        return 1; // skip this file
                    }
                }
            }
            catch
            {
                // If the existence check threw before any file was found, the stub test still
                // runs, with a null file reference, so bIsStubbed is set for a file that is not
                // yet present.
                if (!bExists)
                {
                    SPFile missingFile = null;
                    bIsStubbed = IsFileStubbed(ref missingFile, ref fileData);
                }
            }

            // Set only in m_bDMMode when the web template is SPSTOC, compared after upper-casing.
            // It is passed to RestoreVersion, skips the author and editor lookup below, and makes
            // the content go in through the plain overwrite Add.
            bool bIsDMModeAndParentTopicArea = false;  // this flag is used to restore version in old Restore fashion (FPRPC)
            if (m_bDMMode && srcWeb.WebTemplate.Length > 0 && srcWeb.WebTemplate.ToUpper() == "SPSTOC")
            {
                bIsDMModeAndParentTopicArea = true;
            }

            //To determine versionHistory or a document
            string sItemType = (string)htCachedMetaData["FileType"];

            // Views and list items cannot be restored into a document library, so these types fail
            // at once with -1 and a message naming the file and folder.
            if (sItemType == "View" || sItemType == "Item")
            {
                errExceptionMsg = string.Format("Error: Cannot restore View/Item '{0}' to  '{1}'. Target not an acceptable list type.", sFilename, sFolderPath);
                return -1;
            }

            string sCreatedBy = "";
            string sModifiedBy = "";
            string sTimeCreated = "";
            string sTimeLastModified = "";
            string sTitle = (string)htCachedMetaData["Name"];
            // Both timestamps default to the current UTC time. Each is replaced only when its
            // metadata entry is present, parsed by GetDateTime with its flag set to true.
            DateTime dttimeCreated = DateTime.UtcNow;
            DateTime dttimeModified = DateTime.UtcNow;

            // NOT_AVAILABLE marks an unknown author or editor and is mapped to null, so the
            // restoring user stays in place. Any other login is HTML-decoded before it is used to
            // look up a user.
            sCreatedBy = (string)htCachedMetaData["Author"];
            if(sCreatedBy == "NOT_AVAILABLE")
                sCreatedBy = null;
            else
                sCreatedBy = SPEncode.HtmlDecode(sCreatedBy);

            sModifiedBy = (string)htCachedMetaData["ModifiedBy"];
            if(sModifiedBy == "NOT_AVAILABLE")
                sModifiedBy = null;
            else
                sModifiedBy = SPEncode.HtmlDecode(sModifiedBy);

            sTimeCreated = (string)htCachedMetaData["TimeCreated"];
            if( sTimeCreated != null ) 
                dttimeCreated = GetDateTime(sTimeCreated, true);

            sTimeLastModified = (string)htCachedMetaData["TimeLastModified"];
            if (sTimeLastModified != null)
                dttimeModified = GetDateTime(sTimeLastModified, true);

            // Version-history entries first go through RestoreVersion. A result of 0 means its
            // version-number check cancelled the entry, and 0 is returned as is. A result of -1
            // gets a prefix naming the file and folder. Any other result falls through, so the
            // content is then added by the code below as well.
            if (sItemType == "DocumentFromVersionHistory")
            {
                // Allows the object-model updates made during the restore without SharePoint's
                // form-digest validation rejecting them.
                if (srcWeb.AllowUnsafeUpdates == false)
                    srcWeb.AllowUnsafeUpdates = true;

                int iRestoreVersionCode = RestoreVersion( ref errExceptionMsg, ref srcWeb, srcFolder, sFolderPath, sFilename, bExists, fileData, htCachedMetaData, ref newSPFile, bIsDMModeAndParentTopicArea);
                if (iRestoreVersionCode == 0)   //  it's canceled, due to the corrected version # checking
                    return iRestoreVersionCode;
                if (iRestoreVersionCode == -1)  //  it failed due to bad error
                {
                    string sError = string.Format("Error restoring file/version {0} to folder {1}\n\n", sFilename, sFolderPath);
                    errExceptionMsg = sError + errExceptionMsg;
                    return -1;
                }
            }

            // A non-zero minor part sets bIsCheckedInItem, which later sends the file through
            // UnpublishDoc once minor versioning is restored. Example: 3.2 gives the dot at index
            // 1, Substring returns 2 and the flag is set, while 3.0 or a version with no dot
            // leaves it false. A null or non-numeric version throws into the catch and leaves the
            // flag false.
            string itemVersionNumber = (string)htCachedMetaData["Version"];
            bool bIsCheckedInItem = false;

            try
            {
                int iDelimLocation = itemVersionNumber.IndexOf(".");
                if (iDelimLocation > -1)
                {
                    string itemMinorVersion = itemVersionNumber.Substring(iDelimLocation + 1);
                    int iMinorVersion = System.Convert.ToInt32(itemMinorVersion);
                    if (iMinorVersion != 0)
                    {
                        bIsCheckedInItem = true;
                    }
                }
            }
            catch (System.Exception)
            {
                // Unable to parse version number. Legacy.
            }

            //Check to see if the user exists on the destination server, or add the user to the destination server
            SPUser userCreatedBy                          = srcWeb.CurrentUser;
            // Both users default to the restoring user and change only when the backed-up login
            // can be resolved on this web.
            SPUser userModifiedBy                         = srcWeb.CurrentUser;

            if (bIsDMModeAndParentTopicArea == false)
            {
                // A login missing from AllUsers makes the indexer throw. The login is then added
                // to the Contribute role, with its full name and e-mail taken from
                // SPUtility.GetNTFullNameandEmailfromLogin, and looked up again. If that also
                // fails, the default user is kept; for the editor, the failure is also logged at
                // level 0.
                if(sCreatedBy != null) {
                    try {
                        userCreatedBy = srcWeb.AllUsers[sCreatedBy];
                    }
                    catch {
                        try
                        {
                            string strFullName = null;
                            string strEmail = null;
                            SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sCreatedBy, out strFullName, out strEmail);
                            srcWeb.Roles["Contribute"].AddUser(sCreatedBy, strEmail, strFullName, "");
                            userCreatedBy = srcWeb.AllUsers[sCreatedBy];
                        }
                        catch (System.Exception)
                        {
                            // userCreatedBy is backed up from the frontend server in case the Active Directory information has changed since
                            // the backup was taken. If this fails, we just default to the currently restoring user.
                        }
                    }
                }
                if(sModifiedBy != null) {
                    try {
                        userModifiedBy = srcWeb.AllUsers[sModifiedBy];
                    }
                    catch {
                        try
                        {
                            string strFullName = null;
                            string strEmail = null;
                            SPUtility.GetNTFullNameandEmailfromLogin(srcWeb, sModifiedBy, out strFullName, out strEmail);
                            srcWeb.Roles["Contribute"].AddUser(sModifiedBy, strEmail, strFullName, "");
                            userModifiedBy = srcWeb.AllUsers[sModifiedBy];
                        }
                        catch (System.Exception ex)
                        {
                           ManagedLogging.EvEventLogger.Instance.DebugLvl(0, 
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                                string.Format("Could not add user '{0}': '{1}'", sModifiedBy, ex.Message));
                        }
                    }
                }
            }

            // The short add path is taken only when the backed-up ListDocumentTemplateUrl is NONE
            // and the parent folder name is Forms, both compared exactly.
            bool bBypassDocSet_ListTemplateUrl = false;
            string sListDocumentTemplateUrlBackedUp = (string)htCachedMetaData["ListDocumentTemplateUrl"];
            if( sListDocumentTemplateUrlBackedUp != null && sListDocumentTemplateUrlBackedUp.CompareTo("NONE") == 0 ) {
                string sParentFolderName = (string)htCachedMetaData["ParentFolderName"];
                if( sParentFolderName != null && sParentFolderName.CompareTo("Forms") == 0 ) 
                    bBypassDocSet_ListTemplateUrl = true;
            }

            if( bBypassDocSet_ListTemplateUrl ) {
                bool bAddedOk = false;
                // Clearing the table also empties the caller's hashtable, because the same object
                // is shared.
                htCachedMetaData.Clear();
                try {
                    // The first Add keeps the original authors and dates. If it throws, a plain
                    // overwrite Add is tried, and only that failure returns -1. On success this
                    // path returns 0 and skips the field value, web-part, alert and list-template
                    // steps that follow.
                    destColl.Add(lstFilePath, fileData, userCreatedBy, userModifiedBy, dttimeCreated, dttimeModified);
                    bAddedOk = true;
                }
                catch (System.Exception){
                    // dun bother about the exception
                }
                if( bAddedOk == false ) {
                    try {
                        destColl.Add(lstFilePath, fileData, true);
                    }
                    catch (System.Exception ex) {
                        errExceptionMsg = ex.ToString();
                        return -1;
                    }
                }
                return 0;
            }
            else {
                AuthenticationMode srcAuthenticationMode = AuthenticationMode.None;
                bool isOnPrepAction  = false;
                bool isFpPrepAction  = false;
                bool isWss3PrepAction  = false;
                GetAuthenticationMode(ref srcAuthenticationMode, ref isWss3PrepAction, ref isOnPrepAction, ref isFpPrepAction, ref errExceptionMsg);

                // When the library does not force checkout, an existing file that is checked out
                // is checked in with an empty comment before it is overwritten. Any error in this
                // step is ignored.
                if (bDocLibForceCheckOut == false)
                { 
                    if (bExists)
                    {
                        try {
                            SPFile existingFile = srcFolder.Files[lstFilePath];
                            if (existingFile.CheckOutStatus != SPFile.SPCheckOutStatus.None)
                                existingFile.CheckIn("");
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // Is2003or2007ListContainer records that list versioning was switched off.
                // bCanMinorVersion keeps the earlier minor-versioning setting so it can be put
                // back.
                bool Is2003or2007ListContainer = false;
                bool bCanMinorVersion = false;
                SPListItem item = null;

                // Holds the SetWebParts result. A negative value turns the whole restore into -1
                // at the end, but only when an item was obtained.
                int wpExceptionOccurred = 0;
                try
                {  
                    SPFile file = null;

                    if ( srcWeb.AllowUnsafeUpdates == false)
                        srcWeb.AllowUnsafeUpdates = true;
                    // With m_bAddDocWithFPRPC, addDocumentMetaData adds the content and metadata.
                    // The file is then looked up again so authors, dates and moderation flags can
                    // be set on its item, and a failed moderation step is only logged.
                    if (m_bAddDocWithFPRPC)
                    {
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(0,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "ADDING DOCUMENT USING FPRPC...");

                        addDocumentMetaData(ref errExceptionMsg, restoreFile, htCachedMetaData, ref fileData);
                        if (isPublishingSite)
                        {
                            newSPFile = srcWeb.GetFile(lstFilePath);
                        }
                        else
                        {
                            // A fresh folder object is fetched before the new file is looked up in
                            // its Files collection.
                            srcFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, 100));
                            newSPFile = srcFolder.Files[lstFilePath];
                        }
                        item = newSPFile.Item;

                        // The IDs come from the resolved users, so the restoring user's ID is used
                        // when a backed-up login could not be resolved.
                        int userModifiedById = userModifiedBy.ID;
                        int userCreatedById = userCreatedBy.ID;

                        // Update both the date and author information on list items with empty files (i.e. InfoPath forms)
                        UpdateItemSystemProperties(ref item, userModifiedById, userCreatedById, dttimeModified,
                            dttimeCreated, ref errExceptionMsg);

                        // List item moderation flags
                        if (RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData) != 0)
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(0,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                string.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));
                        }
                    }
                    else
                    {
                        bool bWeCheckedItOut = false;
                        // When the library forces checkout, the existing file is checked out
                        // first. bWeCheckedItOut records success so that only this checkout is
                        // undone after the add, using the backed-up CheckinComment. A failed
                        // checkout is ignored.
                        if (destDocLibrary.ForceCheckout)
                        {
                            try
                            {
                                SPFile file1 = null;
                                if (isPublishingSite)
                                {
                                    file1 = srcWeb.GetFile(lstFilePath);
                                }
                                else
                                {
                                    file1 = srcFolder.Files[lstFilePath];
                                }
                                file1.CheckOut();
                                bWeCheckedItOut = true;
                            }
                            catch
                            {
                            }
                        }

                        // The Add that keeps authors and dates is tried only outside the SPSTOC
                        // case and only when the current user is a global admin. Otherwise, or on
                        // UnauthorizedAccessException, file stays null and the plain overwrite Add
                        // below is used.
                        if (!bIsDMModeAndParentTopicArea)
                        {
                            // Fix for First Chance SPUnauthorizedAccess Exception
                            SPGlobalAdmin sgaInstance = new SPGlobalAdmin();
                            if (sgaInstance.IsCurrentUserGlobalAdmin())
                            {
                                try
                                {

                                    // In m_bEBSMode without m_bDMMode, a stub payload is replaced
                                    // with the real content before the add. A -1 from that fetch
                                    // ends the restore with -1.
                                    if (bIsStubbed && m_bEBSMode && !m_bDMMode)
                                    {
                                        if (GetFileContentsDataForStubbedFile(ref htCachedMetaData, ref fileData) == -1)
                                            return -1;
                                    }

                                    file = destColl.Add(lstFilePath, fileData, userCreatedBy, userModifiedBy, dttimeCreated, dttimeModified);
                                }
                                catch (UnauthorizedAccessException ex)
                                {
                                    ex.ToString();
                                    file = null;
                                }
                            }
                            else
                            {
                                file = null;
                            }
                        }
                        else
                        {
                            file = null;
                        }
                        if (file == null)
                        {
                            //Enable Force Checkin before to honor current doc-lib settings ---  For WSS3 DMM
                            //This will workaround the "This library does not allow adding overwriting files. The file 'XXX' may already exist in this library"
                            //exception to hit for non office documents. In this scenario,don't user the add(.) method as online doc did.
                            if (bDocLibForceCheckOut)
                            {
                                SPFile f = srcWeb.GetFile(lstFilePath);
                                if (f.Exists && f.CheckOutStatus == SPFile.SPCheckOutStatus.None)
                                    f.CheckOut();
                            }


                            // This overwrite Add keeps neither authors nor dates.
                            // UpdateItemSystemProperties sets them on the item later.
                            file = destColl.Add(lstFilePath, fileData, true);

                            
                        }
                        newSPFile = file;
                        if (bWeCheckedItOut == true)
                        {
                            string sCheckinComment = (string)htCachedMetaData["CheckinComment"];
                           
                               newSPFile.CheckIn(sCheckinComment);
                               ManagedLogging.EvEventLogger.Instance.DebugLvl(0, 
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, 
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                string.Format("Checked in document"));
                            
                            
                        }      
                        // A file with no list item returns 0 after the list-template step. An
                        // exception while reading Item returns 0 without that step.
                        try
                        {
                            item = file.Item;
                            if (item == null)
                            {
                                SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, srcFolder);  //7.0.7
                                return 0;
                            }
                        }
                        catch (System.Exception)
                        {
                             return 0;
                         }
                        // Versioning is switched off and saved only when the list had it on. From
                        // here on, the audience-failure return and the catch call
                        // RestoreVersioningState to switch it back, using the saved
                        // minor-versioning state.
                        bCanMinorVersion = false;
                        // Disable versioning temporarily to not screw shadows version numbering
                        if (item.ParentList.EnableVersioning == true)
                        {
                            //Save MinorVersioning Existing State.
                            bCanMinorVersion = GetMinorVersioningStatus(file.Item.ParentList);

                            Is2003or2007ListContainer = true;
                            item.ParentList.EnableVersioning = false;
                            item.ParentList.Update();
                        }

                        //CHECKPOINT 1.0  CHECKS OUT ITEM TO ASSURE ITEM RESTORE GOES WITHOUT VERSION CHANGES
                        // if the parent list's base template is 850
                        if (file.Item.ParentList.BaseTemplate.ToString() == "850") 
                        {
                          // CheckOut file
                          file.CheckOut(); 
                        }

                        // Restore item privileges.
                        if ((string)htCachedMetaData["HasUniqueRoleAssignments"] != null && (string)htCachedMetaData["HasUniqueRoleAssignments"] == "True")
                        {
                            // Unique permissions are reapplied from xmlPrivileges only when
                            // HasUniqueRoleAssignments is exactly True. RestorePrivileges in this
                            // class returns 0 without changes unless a derived class overrides it.
                            RestorePrivileges(item, xmlPrivileges);
                        }

                        //if the flag is set, add doc metadata using OM API methods, else use file.Properties
                        if (m_bIsUseOMAPIForRestore && (string)htCachedMetaData["DirectAccessBackup"] != "True")
                        {
                            // With m_bIsUseOMAPIForRestore set and no DirectAccessBackup value of
                            // True, field values are written through the list item. Otherwise
                            // addDocumentMetaData writes them against restoreFile.
                            addDocumentVersionMetaData(ref errExceptionMsg, htCachedMetaData, ref item);
                        }
                        else
                        {
                            addDocumentMetaData(ref errExceptionMsg, restoreFile , htCachedMetaData, ref fileData);
                        }

                        // CHECKPOINT1.1  Checking back in item that was tampered with above
                        // if the parent list's base template is 850
                        if (file.Item.ParentList.BaseTemplate.ToString() == "850") 
                        {
                            // A failed check-in after the field values are written is ignored.
                            try
                            {
                                // CheckIn file
                                file.CheckIn("");
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        
                        // The file and item are fetched again after the field values are written.
                        // On the normal path, lstFilePath is also rebuilt from the fresh folder
                        // URL and the file name.
                        if (isPublishingSite) // WSS 6.0
                        {
                            file = srcWeb.GetFile(lstFilePath);
                        }
                        else
                        {
                            srcFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, 100));
                            lstFilePath = srcFolder.Url+"/"+sFilename;
                            file = srcFolder.Files[lstFilePath];
                        }
                        item = file.Item;


                        // Apply Column Default Values for Document Library items
                        ApplyColmnDfltValSettings(ref errExceptionMsg, ref item);


                        // Restore Audience list , restore for document library items
                        if (RestoreAudienceList(ref errExceptionMsg, ref item, ref htCachedMetaData) != 0)
                        {
                            if (Is2003or2007ListContainer == true)
                            {
                                try { RestoreVersioningState(item.ParentList, bCanMinorVersion); }
                                catch (System.Exception) { }
                            }
                            return -1;
                        }
                        // The authors and dates are written after every other change to the item,
                        // so later updates do not overwrite them.
                        int userModifiedById = userModifiedBy.ID;
                        int userCreatedById = userCreatedBy.ID;

                        //CHECKPOINT2.0  Restoring Modified information - always come after op that modifies item properties
                        // Update both the date and author information on list items with empty files (i.e. InfoPath forms)
                        UpdateItemSystemProperties(ref item, userModifiedById, userCreatedById, dttimeModified, dttimeCreated, ref errExceptionMsg);

                        // List item moderation flags
                        if (RestoreListItemModerationInfo(ref errExceptionMsg, ref item, ref htCachedMetaData) != 0)
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(0,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().Name),
                                string.Format("Failed to update item Moderation Info: {0}", errExceptionMsg));
                        }

                        // Versioning is switched back on only if it was switched off above. Minor
                        // versioning is turned on again through SetMinorVersioningStatus when the
                        // list had it, and in that case a version with a non-zero minor part goes
                        // through UnpublishDoc with the backed-up comment.
                        string sCheckinComment2 = (string)htCachedMetaData["CheckinComment"];
                        if (Is2003or2007ListContainer == true)
                        {
                            // Restore versioning state on list container
                            file.Item.ParentList.EnableVersioning = true;
                            if (bCanMinorVersion == true)
                            {
                                //Call the helper function
                                SPList parentList = file.Item.ParentList;
                                SetMinorVersioningStatus(ref parentList);
                                file.Item.ParentList.Update();
                                

                                if (bIsCheckedInItem)
                                {
                                    // Unpublish doc if its checked-in in published and major version only wss library
                                    UnpublishDoc(ref file, sCheckinComment2);
                                }
                            }
                            else
                            {
                                file.Item.ParentList.Update();
                            }
                        }

                        // newSPFile receives the file object fetched after the field values were
                        // written.
                        newSPFile = file;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception in the add or field-value steps returns -1, with a message
                    // naming the file, folder and web. Versioning is switched back on only when it
                    // had been switched off and an item was obtained.
                    string sError = string.Format("Error restoring file {0} to folder {1} in Web {2}\n\n", sFilename, sFolderPath, sWebURL);
                    errExceptionMsg = sError + ex.Message;
                    if (Is2003or2007ListContainer == true && null != item)
                    {
                        try { RestoreVersioningState(item.ParentList, bCanMinorVersion); }
                        catch (System.Exception) { }
                    }
                    return -1;
                }

                // Web parts are restored only for items from a Document Library or HomePageLibrary
                // whose name ends in aspx, in any case. Example: Home.ASPX puts the last dot at
                // index 4, the extension becomes ASPX and is lowered to aspx, while a name with no
                // dot is skipped.
                string sParentListType = (string)htCachedMetaData["ParentListType"];
                if (sParentListType == "Document Library" || sParentListType == "HomePageLibrary")
                {
                    // check if filename ends with aspx
                    int iFileExtnDelim = sFilename.LastIndexOf(".");
                    if (iFileExtnDelim > -1)
                    {
                        iFileExtnDelim++;
                        string sFileExtn = sFilename.Substring(iFileExtnDelim);
                        if (sFileExtn.ToLower() == "aspx")
                        {
                            // The folder and file are fetched again, and newSPFile is updated to
                            // the object that SetWebParts then works on.
                            srcFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, 100));
                            destColl = srcFolder.Files;
                            SPFile file = null; 
                            if (isPublishingSite) // WSS 6.0
                            {
                                file = srcWeb.GetFile(lstFilePath);
                            }
                            else
                            {
                               file = destColl[lstFilePath];
                            }
                            newSPFile = file;
                            //Restore web parts.
                             
                            wpExceptionOccurred = SetWebParts(ref errExceptionMsg, ref file, ref htCachedMetaData, false);                                
                        }
                    }
                }

                // Restore item alerts if needed.
                try
                {
                    // Alerts are restored through addAlert, with 1001 as its last argument, only
                    // when TotalDocAlerts parses to a positive count. A missing entry skips this,
                    // and any error, including a non-numeric count, is ignored.
                    string sTotalDocAlerts = (string)htCachedMetaData["TotalDocAlerts"];
                    if (sTotalDocAlerts != null)
                    {
                        int iTotalDocAlerts = System.Convert.ToInt32(sTotalDocAlerts);
                        if (iTotalDocAlerts > 0)
                        {
                            srcFolder = srcWeb.GetFolder(GetFolderNameOrTitleFromPath(sFolderPath, 100));
                            SPFile file = null;
                            if (isPublishingSite) // WSS 6.0
                            {
                                file = srcWeb.GetFile(lstFilePath);
                            }
                            else
                            {
                                 file = srcFolder.Files[lstFilePath];
                            }
                            addAlert(ref errExceptionMsg, null, file, htCachedMetaData, 1001);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                // Runs after web parts and alerts on every path that gets this far. srcFolder may
                // have been refreshed by the steps above.
                SetListTemplateUrl(ref errExceptionMsg, htCachedMetaData, srcFolder);

                // A negative SetWebParts result turns an otherwise finished restore into -1.
                if (item != null && wpExceptionOccurred < 0) //ERR_SPUTILITY_PARSEFIELDDDATA
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// Switches versioning back on for a list, turns minor versions back on when
        /// isMinorVersionState is true, and saves the list with Update.
        /// </summary>
        private void RestoreVersioningState(SPList list, bool isMinorVersionState)
        {
            list.EnableVersioning = true;
            if (isMinorVersionState)
                SetMinorVersioningStatus(ref list);
            list.Update();
        }


        /// <summary>
        /// True when sName matches the string form of the list-template, web-template or web-part
        /// catalog type, or any of sSiteTemplateGallery, sWebPartGallery, sMasterPageGallery and
        /// sListTemplateGallery. The comparison is exact and case-sensitive.
        /// </summary>
        public virtual bool IsStandardTemplateGallery(string sName)
        {
            if (sName == SPListTemplateType.ListTemplateCatalog.ToString() || sName == SPListTemplateType.WebTemplateCatalog.ToString()
                || sName == SPListTemplateType.WebPartCatalog.ToString() || sName == sSiteTemplateGallery
                || sName == sWebPartGallery || sName == sMasterPageGallery || sName == sListTemplateGallery)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the list-template, web-template and web-part catalogs are supported.
        /// UserInformation and every other template type return false.
        /// </summary>
        protected virtual bool IsSupportedGallery(SPListTemplateType iType)
        {
            switch (iType)
            {
                case SPListTemplateType.ListTemplateCatalog:
                case SPListTemplateType.WebTemplateCatalog:
                case SPListTemplateType.WebPartCatalog:
                    return true;

                case SPListTemplateType.UserInformation:
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Removes the first element named sNodeId whose inner text compares equal to sValue, using
        /// String.CompareTo, and rewrites sXMLString from the changed document. Returns false and
        /// leaves the string unchanged when an argument is empty, nothing matches or the XML does
        /// not parse. A null argument throws, because this check is outside the try. Example:
        /// removing Id 7 from r containing Id 5 and Id 7 keeps only Id 5.
        /// </summary>
        public bool RemoveXMLNodeWithValue(ref string sXMLString, string sNodeId, string sValue)
        {
            if( sXMLString.Length == 0 || sNodeId.Length == 0 || sValue.Length == 0 )
                return false;

            try {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the string is
                // loaded.
                doc.XmlResolver = null;
                doc.LoadXml(sXMLString);

                bool bFound = false;

                XmlNodeList lstNodes = doc.GetElementsByTagName(sNodeId);
                // The break right after RemoveChild stops enumerating the live node list, so at
                // most one element is removed.
                foreach (XmlNode node in lstNodes) {
                    string sInnerText = node.InnerText;
                    if( sInnerText.CompareTo(sValue) == 0 ) 	{
                        XmlNode nodeParent = node.ParentNode;
                        nodeParent.RemoveChild(node);
                        bFound = true;
                        break;
                    }
                }

                // The document is written back through XmlTextWriter into a StringWriter. The
                // result replaces sXMLString only on this path.
                if( bFound == true ) {
                    // Reconstruct the xml doc
                    StringWriter outWriter = new System.IO.StringWriter();   
                    XmlTextWriter writer = new XmlTextWriter(outWriter);
                    doc.WriteTo(writer);
                    sXMLString = outWriter.ToString();

                    return true;
                }
            }
            catch (System.Exception ) {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns false in this class. A derived class may override it.
        /// </summary>
        public virtual bool Is2007VirtualServer(string sVirtualServer)
        {            
            return false;
        }
        /// <summary>
        /// Returns 0 without changing the item's permissions. The overloads below for a web and a
        /// list do the same.
        /// </summary>
        public virtual int RestorePrivileges(SPListItem item, XMLUtil.XMLHelper xmlPrivileges)
        {            
            return 0;
        }
        public virtual int RestorePrivileges(SPWeb web, System.Xml.XmlNodeList assignments)
        {
            return 0; 
        }
        public virtual int RestorePrivileges(Microsoft.SharePoint.SPList list, System.Xml.XmlNodeList assignments)
        {            
            return 0; 
        }

        /// <summary>
        /// Returns true without changing the list.
        /// </summary>
        protected virtual bool RestoreDocLibForceCheckout(ref SPList list) {
            return true;
        }

        /// <summary>
        /// Returns true, meaning no failure, without touching the web's navigation.
        /// </summary>
        protected virtual bool SetWebNavigationProperties(ref SPWeb oWeb, ref Hashtable htCachedMetaData, ref string sErrException)
        {
            return true; // no failure
        }

        // Abtract method to restore rss web properties. Only relevant to V3 and greater mode.
        protected virtual int RestoreRssViewProperties(ref SPWeb oWeb, Hashtable htCachedMetaData, ref string sErrException)
        {
            return 0; // no failure
        }

        #region Helper Functions

        // gets table name and attribute strings from the given xmlRow
        public bool getTableNameAndAttributes(string xmlRow, ref string tableName, ref List<string> attributes, ref Hashtable attributeMap)
        {
            // Records the name of each element read in tableName, so the last element wins. Each
            // attribute name is appended to attributes, and each name-value pair is added to
            // attributeMap. Example: T with A=1 and B=20 gives tableName T, attributes A and B,
            // and a map from A to 1 and B to 20. Returns false on malformed XML or when an
            // attribute name repeats across elements, since Hashtable.Add throws on a duplicate
            // key; entries added before the failure stay in the outputs.
            try
            {
                XmlTextReader texttreader = new XmlTextReader(new StringReader(xmlRow));
                // Whitespace nodes are dropped, and the null resolver keeps external DTDs and
                // entities from being fetched.
                texttreader.WhitespaceHandling = WhitespaceHandling.None;
                texttreader.XmlResolver = null;

                while (texttreader.Read())
                {
                    switch (texttreader.NodeType)
                    {
                        case XmlNodeType.Element:
                            tableName = texttreader.Name;
                            while (texttreader.MoveToNextAttribute())
                            {
                                string attributeName = texttreader.Name;
                                string attributeValue = texttreader.Value;
                                attributes.Add(attributeName);
                                attributeMap.Add(attributeName, attributeValue);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// this API restores versions using DD fashion, must be called if  m_bIsUseOMAPIForRestore  = false
        /// This API obtains versions by brute force and inserts entries of tables in to the database. only works with Full-Backup of Document Folders  
        /// RestoreDocument should not call this API body RestoreVersion
        /// </summary>
        private bool RestoreVersionWithDD(ref string errExceptionMsg, ref SPWeb srcWeb, SPFolder destFolder, string sFolderpath, 
                                            string sFilename, bool fileExists, byte[] fileData, Hashtable htCachedMetaData, ref SPFile newSPFile, bool isDMModeAndParentTopicArea)
        {
            
            // versionId comes from VersionHistoryID when that key exists, and from Version
            // otherwise. The site, web and list IDs and the content database server and name are
            // all read from the destination folder.
            try
            {
                string temp_output = "";
                // get the version
                string versionId = "";
                if ( htCachedMetaData.ContainsKey("VersionHistoryID") )
                    versionId = (string)htCachedMetaData["VersionHistoryID"];
                else
                    versionId = (string)htCachedMetaData["Version"];
                // The server-relative folder URL loses its leading slash below. Example:
                // /sites/a/Docs becomes sites/a/Docs, which is the form passed to
                // insertFileVersionEntries.
                string dirName = (destFolder.ServerRelativeUrl);
                string leafName = sFilename;
                string webId = "";
                string siteId = "";
                string listId = "";
                string sqlServer = "";
                string databaseName = "";
               
                webId = destFolder.ParentWeb.ID.ToString();
                siteId = destFolder.ParentWeb.Site.ID.ToString();
                listId = destFolder.ParentListId.ToString();
                sqlServer = destFolder.ParentWeb.Site.ContentDatabase.Server;
                databaseName = destFolder.ParentWeb.Site.ContentDatabase.Name;

                // strip the leading slash from the server relative folder url
                if( dirName.StartsWith("/") )
                    dirName = dirName.Remove(0,1);
               
                //get sql connection
                SPSQLConnection.CSingletonSPSQLConnection sqlConn = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                bool bIsOK = true;
                temp_output = "";
                // Connects the shared connection singleton to the content database's server. A
                // failed connect returns false with the connection's message in errExceptionMsg.
                bIsOK = sqlConn.Connect(sqlServer, out temp_output);
                if (bIsOK == false) //failed to connect to SQLDB
                {
                    errExceptionMsg = temp_output;
                    return false;
                }

                // query table info
                SQLQueries.loadTableInfo();

                // ------------ BEGIN TRANSACTION ---------------   
                sqlConn.BeginTransaction("DDRestore");

                // insert file entry
                bIsOK = insertFileVersionEntries(ref errExceptionMsg, dirName, leafName, webId, siteId, listId, versionId, sqlServer, databaseName, fileData);
                // All inserts for this version run inside the DDRestore transaction. A false
                // result rolls back and returns false, and success commits and then releases the
                // connection.
                if (bIsOK == false)
                {
                    sqlConn.RollBackTransaction();
                    return false; // roll back since this operation didn't wotk
                }
                else
                {
                    sqlConn.CommitTransaction();
                }
                sqlConn.releaseSqlConnection();
                
            }// parsing insert.
            catch (System.Exception ex)
            {
                // Any exception returns false with the full exception text.
                errExceptionMsg = ex.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the existing table entries of a document version from the content database.
        /// The delete query is also appended to the delete query file.
        /// </summary>
        public bool deleteFileVersionEntries(ref string errExceptionMsgString, string dirName, string leafName, string webId, string siteId, 
                                                string listId, string UIVersionString, string sqlServer, string databaseName, byte[] fileData)
        {
            try
            {
                // Single quotes in the folder and leaf names are doubled before they go into the
                // deleteDocumentQuery format. Example: it's.doc becomes it''s.doc inside the SQL
                // literal. Site, list and version values are inserted as given.
                string deleteQuery = string.Format(SQLQueries.deleteDocumentQuery, databaseName, dirName.Replace("'", "''"), leafName.Replace("'", "''"), siteId, listId, UIVersionString);
                // write the query to the delete query file.
                FileStream file1 = new FileStream(SPRestore.DELETEDOCQUERYFILE, FileMode.Append);
                // The query is appended to DELETEDOCQUERYFILE as UTF-8 before it runs, so the file
                // keeps a record even when the delete then fails. GetBytes adds no byte-order
                // mark.
                byte[] queryStringBytes = new System.Text.UTF8Encoding(true).GetBytes(deleteQuery);
                file1.Write(queryStringBytes, 0, queryStringBytes.Length);
                file1.Close();

                // Delete the existing file.
                SPSQLConnection.CSingletonSPSQLConnection sqlConn = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();
                DataSet queryResultset;
                // A false result from the query call returns false with a fixed message. An
                // exception returns false with the exception text.
                bool bIsOK = sqlConn.runQueryWithResults(deleteQuery, out queryResultset);
                if (bIsOK == false)
                {
                    errExceptionMsgString = "Failed to Delete existing table entries";
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                errExceptionMsgString = ex.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Inserts the backed-up table entries of a document version into the content database.
        /// Each insert query is also appended to the insert query file.
        /// </summary>
        public bool insertFileVersionEntries(ref string errExceptionMsgString, string dirName, string leafName, string webId, string siteId, 
                                                string listId, string UIVersionString, string sqlServer, string databaseName, byte[] fileData)
        {
            // Declared outside the try so the catch can close the query file.
            FileStream file1 = null;
            try
            {
                System.Text.Encoding encodingVal = System.Text.Encoding.Unicode;
                // fileData is decoded as UTF-16 text and split on line feeds. Empty lines are
                // skipped, and splitQueryOutput breaks each remaining line into individual XML
                // rows.
                string tableInfo = encodingVal.GetString(fileData, 0, fileData.Length);
                string[] tableRowsArray = tableInfo.Split('\n');
                file1 = new FileStream(SPRestore.INSERTDOCQUERYFILE, FileMode.Append);
                SPSQLConnection.CSingletonSPSQLConnection sqlConn = SPSQLConnection.CSingletonSPSQLConnection.GetInstance();

                for (int i = 0; i < tableRowsArray.Length; i++)
                {
                    string curRow = tableRowsArray[i];
                    if (curRow.Length == 0)
                        continue;
                    string[] queries = splitQueryOutput(curRow);
                    // split each line in to individual queries.
                    foreach (string insertQuery in queries)
                    {
                        string outTableName = "";   // use this variable to get the tableName and run a query to delete duplicate entries first.
                        // A fresh list and map are made for each row, so attributes keeps the
                        // column order that getInsertIntoQuery uses with the map.
                        List<string> outAttributes = new List<string>(); // note: must use the same list
                        Hashtable attributeMap = new Hashtable();

                        // parse the xml data and generate table names and attributes.
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Parsing xml");
                        // A row that does not parse stops the whole batch and returns false.
                        // Earlier inserts are left to the caller's transaction to roll back.
                        bool bIsOk = getTableNameAndAttributes(insertQuery, ref outTableName, ref outAttributes, ref attributeMap);
                        if (bIsOk == false)
                        {
                            file1.Close();
                            return false;
                        }

                        // check if we can perform the DDI or not. i.e. if we cannot perform DDI then we do this
                        // though OM and return false.
                        if (CanPerformDBRestore(attributeMap, databaseName, outTableName, webId, siteId, listId, dirName, leafName) == false)
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "Restore Through OM");
                            file1.Close();
                            return false;
                        }

                        // Existing rows matching this row's attributes are deleted through
                        // DeleteTableEntries before the insert. A false result stops the batch and
                        // returns false.
                        if (DeleteTableEntries(databaseName, outTableName, attributeMap, ref errExceptionMsgString) == false)
                        {
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "DeleteTableEntries failed restore will be done through OM");
                            file1.Close();
                            return false;
                        }
                        
                        // ReplaceContainerIDs receives the map by reference, together with the
                        // destination database, table, web, site, list, folder and leaf, before
                        // the insert is built from that map.
                        ReplaceContainerIDs(ref attributeMap, databaseName, outTableName, webId, siteId, listId, dirName, leafName);

                        // generate a single insert statement & execute it.
                        ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                            ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                            "Parsing xml completed");

                        // Each generated insert is appended to INSERTDOCQUERYFILE as UTF-8 before
                        // it runs. A failed query returns false with a fixed message.
                        string completeInsertQuery = getInsertIntoQuery(databaseName, outTableName, outAttributes, attributeMap, curRow);
                        byte[] bytesToWrite = new System.Text.UTF8Encoding(true).GetBytes(completeInsertQuery);
                        file1.Write(bytesToWrite, 0, bytesToWrite.Length);
                        // Run the insert Query.
                        DataSet queryResultset;
                        bIsOk = sqlConn.runQueryWithResults(completeInsertQuery, out queryResultset);
                        if (bIsOk == false)
                        {
                            errExceptionMsgString = "Failed to insert entries.";
                            file1.Close();
                            return false;
                        }
                        else
                        {                            
                            ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                                ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                                "Successfully completed running insert Query");
                        }
                    
                        // end of executing a single insert query.
                    }            
                }
                file1.Close();
            }// parsing insert.
            catch (System.Exception ex)
            {
                // Any exception is logged at level 3 and returns false with its text, after the
                // query file is closed if it had been opened.
                errExceptionMsgString = ex.ToString();
                ManagedLogging.EvEventLogger.Instance.DebugLvl(3,
                    ManagedLogging.EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name),
                    errExceptionMsgString);
                if (file1 != null)
                    file1.Close();
                return false;
            }
            return true;
        }
        #endregion
    }
}
