using System;
using ManagedLogging;
using System.Web;
using ManagedUtils;
using System.Timers;
using System.Reflection;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Security.Principal;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint;

using System.Security.Policy;
using Microsoft.Win32;
using System.Security.Permissions;
using Microsoft.SharePoint.Administration;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Microsoft.SharePoint.Taxonomy;
using System.Diagnostics.Eventing;
using System.Security;
namespace SP2K3DocServer.DataMigration
{
    public class DMHandlerV3 : DMHandler
    {
        private bool m_BackupMetaData;
        /// <summary>
        /// Read by BackupFileMetaData, AddItemToSharePoint and RestoreFileMetaData. When true, a
        /// failed checkout still lets stubbing go on, the file is re-added from a zero-filled
        /// buffer, moderation info is not reapplied, and restore errors are logged at level 4
        /// instead of 1.
        /// </summary>
        private bool m_CalledFromMigrationUtility;

        /// <summary>
        /// Passes the job ID, stub-creation switch and reference time to DMHandler unchanged. Both
        /// flags start as false until a caller sets them.
        /// </summary>
        public DMHandlerV3(Int64 nJobID, bool createStubs, uint referenceTime)
            : base(nJobID, createStubs, referenceTime)
        {
        }
        public bool CalledFromMigrationUtility
        {
            get
            {
                return m_CalledFromMigrationUtility;
            }
            set
            {
                m_CalledFromMigrationUtility = value;
            }
        }
        public bool BackupMetaData
        {
            get
            {
                return m_BackupMetaData;
            }
            set
            {
                m_BackupMetaData = value;
            }
        }
        /// <summary>
        /// Other methods read this before editing an item. When it is true they check the file out,
        /// and unpublish it if needed, before the edit, then check it in and republish afterwards.
        /// </summary>
        public static bool IsDocLibSetToForceCheckOut(Microsoft.SharePoint.SPDocumentLibrary docLib)
        {
            return docLib.ForceCheckout;
        }

        /// <summary>
        /// Returns the label of the current file, such as "3.0" or "2.1". GetSPFileVersion resolves
        /// the same label form through GetVersionFromLabel.
        /// </summary>
        public override string  GetVersionString(Microsoft.SharePoint.SPFile file)
        {
            return file.UIVersionLabel;
        }
        /// <summary>
        /// Returns the stored label of a historical version, in the same form as UIVersionLabel for
        /// the current file.
        /// </summary>
        public override string GetVersionString(Microsoft.SharePoint.SPFileVersion file)
        {
            return file.VersionLabel;
        }
        /// <summary>
        /// Returns DMRET_SUCCESS when the default view already shows "LinkFilename" or once it has
        /// been added. A list that is not a picture library fails the cast, and the catch turns
        /// that into DMRET_ERROR.
        /// </summary>
        protected override int CheckAndEnableRecallMenuForPicLib(ref string errExceptionMsg, ref SPList list)
        {
            bool bUpdateNeeded = false;
            bool bLinkFilenameExist = false;

            try
            {
                Microsoft.SharePoint.SPPictureLibrary piclib = (Microsoft.SharePoint.SPPictureLibrary)list;
                Microsoft.SharePoint.SPView defaultView = piclib.DefaultView;
                // Stops at the first match. For view fields "Title", "FileSize" the loop finds
                // nothing, so "LinkFilename" is appended and the view is saved.
                for (int j = 0; j < defaultView.ViewFields.Count; ++j)
                {
                    if (defaultView.ViewFields[j] == "LinkFilename")
                    {
                        bLinkFilenameExist = true;
                        break;
                    }
                }
                if (bLinkFilenameExist == false)
                {
                    defaultView.ViewFields.Add("LinkFilename");
                    bUpdateNeeded = true;
                }
                // The view is written back only when a column was added, so a view that already
                // has the column is left untouched.
                if (bUpdateNeeded == true)
                {
                    defaultView.Update();
                }
            }
            catch (Exception e)
            {
                // Keeps the full exception text, including the stack trace, for the caller.
                errExceptionMsg = e.ToString();
                return (int)DocMigrationRetCodes.DMRET_ERROR;
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }
        //END OF FUNCTION - CheckAndEnableRecallMenuForPicLib

        protected override int EnableArchivedCheckBoxForFile(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, string strFolderUrl, string strFileUrl)
        {
            string methodname = "EnableArchivedCheckBoxForFile";
            // Read here but not used in the rest of this method.
            bool bVersioningEnabled = docLib.EnableVersioning;
            bool isCheckoutrequired = false;
            bool isPublishRequired = false;
            string comment;
            try
            {
                comment = spFile.CheckInComment;
                // In a force-checkout library the item can only be edited while checked out. A
                // published file is unpublished first, and the two flags record what has to be
                // undone after the edit.
                if (IsDocLibSetToForceCheckOut(docLib))
                {
                    if (spFile.Level == Microsoft.SharePoint.SPFileLevel.Published)
                    {
                        spFile.UnPublish(comment);
                        isPublishRequired = true;
                    }
                    // CheckOut is called only when no checkout exists. isCheckoutrequired is set
                    // either way, so a file that was already checked out is also checked in at the
                    // end.
                    if (spFile.CheckOutStatus == Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
                    {
                        spFile.CheckOut();  //If it is already checked out.....it will always give an exception...hence the flag
                    }
                    isCheckoutrequired = true;
                }

                Microsoft.SharePoint.SPField archivedField = docLib.Fields["Archived"];
                // The field is made writable, the value is set, and it is locked again.
                // SystemUpdate(false) saves without a new version and without changing Modified or
                // Editor. If the unlock fails the value is skipped, but the relock is still tried.
                if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, false) == true)
                {
                    spFile.Item["Archived"] = true;
                    spFile.Item.SystemUpdate(false);
                }
                if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, true) != true)
                {
                    EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));
                }

                // Check-in comes before publish, because a checked-out file cannot be published.
                // OverwriteCheckIn keeps the edit from adding a version.
                if (isCheckoutrequired == true)
                {
                    spFile.CheckIn(comment,Microsoft.SharePoint.SPCheckinType.OverwriteCheckIn);
                }
                if (isPublishRequired == true)
                {
                    spFile.Publish(comment);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing "Archived" field, is only logged at level 2.
                // The method returns DMRET_SUCCESS on both paths, so the caller continues.
                EvEventLogger.Instance.DebugLvl(2, methodname, "Cannot add 'Archived' field to document '{0}' because: '{1}'", spFile.Url, e.Message);
                return (int)DocMigrationRetCodes.DMRET_SUCCESS;
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }
        //END OF FUNCTION - EnableArchivedCheckBoxForFile

        protected void GetFileModerationInfo(ref  Microsoft.SharePoint.SPListItem spListItem, ref CItemMetaData itemMetaData)
        {
            string methodname = "GetFileModerationInfo";
            try
            {
                // Keeps a reference to the item's moderation object. Without content approval this
                // can be null, and RestoreFileMetaData tests for that. On an exception the field
                // keeps its earlier value.
                itemMetaData.m_spModerationInfo = spListItem.ModerationInformation;
            }
            catch
            {
                EvEventLogger.Instance.DebugLvl(4, methodname, "Could not not get file moderation information");
            }
        }
        /// <summary>
        /// Returns true when there is nothing to apply or the status was written, and false when an
        /// exception occurs. If the item now has no moderation object, nothing is changed.
        /// </summary>
        protected bool SetFileModerationInfo(ref SPFile spFile, ref CItemMetaData itemMetaData)
        {
            string methodname = "SetFileModerationInfo";
            try
            {
                SPListItem spListItem = spFile.Item;
                SPModerationInformation modInfo = spListItem.ModerationInformation;
                if (modInfo != null)
                {
                    // A saved Draft status is left alone. Returning here keeps the item in the
                    // state that check-in and publish left it in.
                    if (itemMetaData.m_spModerationInfo.Status == SPModerationStatusType.Draft)
                    {
                        return true;
                    }
                    // An empty or null saved comment does not overwrite the current one.
                    if (itemMetaData.m_spModerationInfo.Comment != null && itemMetaData.m_spModerationInfo.Comment.Length > 0)
                    {
                        modInfo.Comment = itemMetaData.m_spModerationInfo.Comment;
                    }

                    // Approved is saved with UpdateOverwriteVersion, which rewrites the current
                    // version. Any other status, for example Pending, goes through
                    // SystemUpdate(true), which adds a list item version.
                    modInfo.Status = itemMetaData.m_spModerationInfo.Status;
                    if (itemMetaData.m_spModerationInfo.Status == SPModerationStatusType.Approved)
                    {
                        spListItem.UpdateOverwriteVersion();
                    }
                    else
                    {
                        spListItem.SystemUpdate(true);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(1, methodname, "Could not recover  file moderation information. Exception {0}", ex.Message);
                return false;
            }
            return true;
        }
        protected void GetUserAndModifiedTimeInfo(ref  Microsoft.SharePoint.SPListItem spListItem, ref CItemMetaData itemMetaData)
        {
            string methodname = "GetUserAndModifiedTimeInfo";
            try
            {
                int nPos = 0;
                // Editor and Author lookup values look like "12;#Some User". The text before the
                // first ';' is parsed as the user ID, which gives 12 here.
                string sModifiedBy = spListItem["Editor"].ToString();
                string sCreatedBy = spListItem["Author"].ToString();
                nPos = sModifiedBy.IndexOf(';');
                // When there is no ';', IndexOf returns -1 and Substring throws. The catch then
                // leaves the IDs and dates in itemMetaData as they were.
                itemMetaData.m_nModifiedUserId = Int32.Parse(sModifiedBy.Substring(0, nPos));
                nPos = sCreatedBy.IndexOf(';');
                itemMetaData.m_nCreatedByUserId = Int32.Parse(sCreatedBy.Substring(0, nPos));
                itemMetaData.m_CreatedDate = (DateTime)spListItem["Created"];
                itemMetaData.m_ModifiedDate = (DateTime)spListItem["Modified"];
            }
            catch
            {
                EvEventLogger.Instance.DebugLvl(2, methodname, "Could not not get file user account and file creation date information");
            }
        }
        protected void SetUserAndModifiedTimeInfo(ref  SPFile spFile, ref CItemMetaData itemMetaData)
        {
            string methodname = "SetUserAndModifiedTimeInfo";
            try
            {
                Microsoft.SharePoint.SPListItem spListItem = spFile.Item;
                // -1 marks a user ID that was never captured, and that column is left as it is.
                // The dates are always written.
                if (itemMetaData.m_nModifiedUserId != -1)
                {
                    spListItem["Editor"] = itemMetaData.m_nModifiedUserId;
                }
                if (itemMetaData.m_nCreatedByUserId != -1)
                {
                    spListItem["Author"] = itemMetaData.m_nCreatedByUserId;
                }
                spListItem["Created"] = itemMetaData.m_CreatedDate;
                spListItem["Modified"] = itemMetaData.m_ModifiedDate;
                // Writes the edits over the current version, so restoring the author and dates
                // adds no extra version.
                spListItem.UpdateOverwriteVersion();
            }
            catch
            {
                EvEventLogger.Instance.DebugLvl(1, methodname, "Could not not set file user account and file creation date information");
            }
        }
        protected void RestoreFileMetaData(ref SPFile spFile, ref CItemMetaData itemMetaData)
        {
            string methodname = "RestoreFileMetaData";

            try
            {
                // Expects the file to be checked out, as BackupFileMetaData leaves it, and runs
                // after the new content has been added.
                EvEventLogger.Instance.DebugLvl(4, methodname, "Restoring meta data for file {0}", spFile.Name);
                // Move away from versioning checkin if user does not request versioning
                try
                {
                    EvEventLogger.Instance.DebugLvl(4, methodname, "Checking in file {0} with overwrite flag", spFile.Name);
                    // An overwrite check-in keeps the re-added content from appearing as a
                    // separate version. When SharePoint rejects it, a plain check-in is used
                    // instead, which may create a new version.
                    spFile.CheckIn(itemMetaData.m_sCheckinComment, Microsoft.SharePoint.SPCheckinType.OverwriteCheckIn);
                }
                catch (Exception e)
                {
                    EvEventLogger.Instance.DebugLvl(4, methodname, "caught error {0}. So checking in file {1} as a new version", e.Message, spFile.Name);
                    spFile.CheckIn(itemMetaData.m_sCheckinComment);
                }
                // Together with the next condition, this publishes whenever m_bPublished was set
                // during backup, with or without captured moderation info.
                if(itemMetaData.m_spModerationInfo!=null && itemMetaData.m_bPublished == true)
                {

                    spFile.Publish(itemMetaData.m_sCheckinComment);
                   
                }
                if(itemMetaData.m_spModerationInfo == null && itemMetaData.m_bPublished == true)
                {

                    spFile.Publish(itemMetaData.m_sCheckinComment);
                }
                // Moderation is applied last, after check-in and publish, so the saved status ends
                // up on the final item. The boolean result is ignored.
                if (m_CalledFromMigrationUtility == false)
                {
                    // Metadata for migrated files (status, dates):
                    // pass or fail, migration proceeds and meta data fix is logged.
                    EvEventLogger.Instance.DebugLvl(4, methodname, "Setting file moderation information");
                    SetFileModerationInfo(ref spFile, ref itemMetaData);
                }
                EvEventLogger.Instance.DebugLvl(4, methodname, "Finished restoring meta data for file {0}", spFile.Name);
            }
            catch (Exception ex)
            {
                // Failures are only logged. In utility mode they drop to level 4.
                int level = 1;
                if (m_CalledFromMigrationUtility == true)
                {
                    level = 4;
                }
                EvEventLogger.Instance.DebugLvl(level, methodname, "Could not not restore file meta data. Error {0} ",
                    ex.Message);
            }
        }
        /// <summary>
        /// Returns false to make AddItemToSharePoint abort, and true to let stubbing go on. In
        /// utility mode every failure is turned into true. It fills the check-in comment,
        /// moderation info, m_bPublished or m_majorVersionEnabled, and m_bCheckedOut.
        /// </summary>
        protected bool BackupFileMetaData(ref Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, ref CItemMetaData itemMetaData)
        {
            string methodname = "BackupFileMetaData";

            try
            {
                SPListItem spListItem = spFile.Item;
                EvEventLogger.Instance.DebugLvl(4, methodname, "Backing up meta data for file {0}", spFile.Name);
                try
                {
                    itemMetaData.m_sCheckinComment = spFile.CheckInComment;
                    // Get and store the moderation info
                    GetFileModerationInfo(ref spListItem, ref itemMetaData);

                    // Only a published file in a library with minor versions is unpublished, and
                    // m_bPublished tells the restore step to publish again. With major versions
                    // only, just m_majorVersionEnabled is recorded. With versioning off, neither
                    // flag is set.
                    if (docLib.EnableVersioning == true)
                    {
                        if (docLib.EnableMinorVersions == true && spFile.Level == SPFileLevel.Published)
                        {
                            spFile.UnPublish(itemMetaData.m_sCheckinComment);
                            itemMetaData.m_bPublished = true;
                        }
                        else if (docLib.EnableMinorVersions == false)
                        {
                            itemMetaData.m_majorVersionEnabled = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures reading the comment or unpublishing are only logged, and the
                    // checkout below is still tried.
                    EvEventLogger.Instance.DebugLvl(2, methodname, "Exception trying to unpublish {0} - {1}", spFile.Url, e.ToString());
                }

                try
                {
                    spFile.CheckOut();//Required to be checked out for setting new values via item
                    itemMetaData.m_bCheckedOut = true;
                }
                catch (Exception e)
                {
                    // In utility mode a checkout failure returns true, so stubbing goes on with
                    // m_bCheckedOut left false. Otherwise it is logged at level 1 and the caller
                    // stops with DMRET_ERROR.
                    if (m_CalledFromMigrationUtility == true)
                    {
                        EvEventLogger.Instance.DebugLvl(2, methodname, "Could not checkout {0} ", spFile.Url);
                        EvEventLogger.Instance.DebugLvl(5, methodname, "Exception trying to checkout {0} - {1}", spFile.Url, e.ToString());
                        return true;
                    }
                    EvEventLogger.Instance.DebugLvl(1, methodname, "Exception trying to checkout {0} - {1}", spFile.Url, e.ToString());
                    return false;
                }
                EvEventLogger.Instance.DebugLvl(4, methodname, "Finished backing up meta data for file {0}", spFile.Name);
            }
            catch
            {
                if (m_CalledFromMigrationUtility == false)
                {
                    EvEventLogger.Instance.DebugLvl(2, methodname, "Could not not backup file meta data ");
                    return false;
                }
                else
                {
                    EvEventLogger.Instance.DebugLvl(5, methodname, "Could not not backup file meta data ");
                    return true;
                }
            }
            return true;
        }
        //END OF FUNCTION - BackupFileMetaData
        public override int AddItemToSharePoint(ref string errExceptionMsg, Microsoft.SharePoint.SPWeb web, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, ref string sPrevVersion, string strListGuid, string strWebUrl, string strFolderUrl, string strFileUrl, string strDecodedFileName, string strVersion, string strIsVersioned, string strMigrateData, int nGivenFileSize)
        {
            // Returns DMRET_SUCCESS for skipped versioned entries, for files under the size
            // threshold and for completed stubs. It returns DMRET_ERROR when backup or the
            // upload-info call fails or when any exception occurs.
            string methodname = "AddItemToSharePoint";
            Microsoft.SharePoint.SPFolder folder = spFile.ParentFolder;
            bool exceptionThrown = false;
            int saveremoteStorageflags = 0;
            // A given size of 0 means "use the file's own length", which is read inside the try
            // below.
            int nFileSize = nGivenFileSize;
            string strLocalFilename = "";
            CItemMetaData itemMetaData = new CItemMetaData();

            // no point duplicating the version content if this is a major version on version history.
            if (strIsVersioned == "1")
            {
                // When strIsVersioned is "1", the method returns before any SharePoint or EBS
                // state is touched.
                EvEventLogger.Instance.DebugLvl(4, methodname, "Skpping versioned file {0}", spFile.Name);
                return (int)DocMigrationRetCodes.DMRET_SUCCESS;
            }
            try
            {
                if (nFileSize == 0)
                {
                    // The long length is cast to int.
                    nFileSize = (int)spFile.Length;
                }

                // The threshold is 2048 bytes. A 1500-byte file clears m_bPopulateSqlLiteDb and
                // returns success without stubbing, while a file of exactly 2048 bytes goes on.
                if (nFileSize < 2048)//Not an error. So just log a warning message
                {
                    m_bPopulateSqlLiteDb = false;
                    EvEventLogger.Instance.DebugLvl(2, methodname, "File {0} size is {1}, which is less than EBS threshold limit of 2K", spFile.Name, nFileSize);
                    return (int)DocMigrationRetCodes.DMRET_SUCCESS;
                }

                EvEventLogger.Instance.DebugLvl(5, methodname, "Stubbing {0}", spFile.Name);
                // Must run before the file is re-added, because it captures the comment and
                // publish state of the existing file and checks it out.
                if (BackupFileMetaData(ref docLib, ref spFile, ref itemMetaData) == false)
                {
                    return (int)DocMigrationRetCodes.DMRET_ERROR;
                }
                EvEventLogger.Instance.DebugLvl(4, "Setting the stubContent as {0}", strMigrateData);
                // The value read here is written back after the catch.
                saveremoteStorageflags = ManagedUtils.Utils.WrapGetEBSArchiveFlag();
                // The archive flag is read, extended and written back before the upload info is
                // set; the original value kept in saveremoteStorageflags is written again after
                // the stub is added.
                int archiveFlags = saveremoteStorageflags | 32;
                ManagedUtils.Utils.WrapSetEBSArchiveFlag(archiveFlags);
                // A nonzero result means the EBS provider did not accept the stub data and size.
                if (ManagedUtils.Utils.WrapSetUploadedFileInfo(strMigrateData, nFileSize) != 0)
                {
                    EvEventLogger.Instance.DebugLvl(1, methodname, "Failed to set stub contents for EBS provider {0}", strMigrateData);
                    return (int)DocMigrationRetCodes.DMRET_ERROR;
                }
                // Picture libraries get one more bit on top of the flags already set.
                if (docLib.BaseTemplate == SPListTemplateType.PictureLibrary)
                {
                    archiveFlags |= 16;
                    ManagedUtils.Utils.WrapSetEBSArchiveFlag(archiveFlags);
                }

                // In utility mode the buffer stays zero-filled with nFileSize bytes. Otherwise the
                // current bytes are copied into it. Files.Add with overwrite true replaces the
                // file at strFileUrl, and spFile now refers to the new file.
                if (m_CalledFromMigrationUtility == true)
                {
                    EvEventLogger.Instance.DebugLvl(4, "For  migration utility adding file contents to EBS for {0}", spFile.Name);
                    Byte[] cont = new Byte[nFileSize];
                    spFile = folder.Files.Add(strFileUrl, cont, true);
                }
                else
                {
                    EvEventLogger.Instance.DebugLvl(4, "For SharePoint 2010 migrating contents to EBS for {0}", spFile.Name);
                    Byte[] cont = new Byte[nFileSize];
                    spFile.OpenBinary().CopyTo(cont, 0);
                    spFile = folder.Files.Add(strFileUrl, cont, true);
                }
                // Runs only when the add succeeded, and works on the replaced spFile, not the
                // original.
                RestoreFileMetaData(ref spFile, ref itemMetaData);
            }

            catch (Exception ex)
            {
                // Only a flag is set here, so the cleanup below still runs before the error is
                // returned.
                EvEventLogger.Instance.DebugLvl(2, methodname, "Exception adding stub data {0} - {1}", spFile.Url, ex.Message);
                exceptionThrown = true;
            }

            // The wrapper reports where the uploaded content was placed temporarily. An empty or
            // null path skips the delete, and a failed delete is ignored.
            ManagedUtils.Utils.WrapGetFileLocationOnNetShare(ref strLocalFilename);
            // call the API to get the temporary storage location for the file contents.
            // delete the file contents.
            if (strLocalFilename != null && strLocalFilename.Length > 0)
            {
                try
                {
                    System.IO.File.Delete(strLocalFilename);
                }
                catch { }
            }


            // We didnt commit anything in db so - no need to rollback. But reset the ebs operation.
            ManagedUtils.Utils.WrapSetEBSArchiveFlag(saveremoteStorageflags);

            // Resets the uploaded-file info to an empty name and zero size. Together with the
            // archive flag reset above, this puts the EBS settings back whether the add succeeded
            // or failed.
            ManagedUtils.Utils.WrapSetUploadedFileInfo("", 0);
            if (exceptionThrown == true)
            {
                return (int)DocMigrationRetCodes.DMRET_ERROR;
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }

        //END OF FUNCTION AddItemToSharePoint
        public static int DisableCheckBoxV3(ref string errExceptionMsg, ref Microsoft.SharePoint.SPFile spFile)
        {
            // Static, so it finds the library from the file itself. It returns 1 when the main
            // update fails and DMRET_SUCCESS otherwise. A failure while removing stub versions
            // only sets errExceptionMsg.
            string methodname = "DisableCheckBoxV3";
            bool isCheckoutRequired = false;
            // The comment is taken from the file object that was passed in, before the fresh copy
            // is fetched below, and is reused for the check-in in the finally block.
            string comment = spFile.CheckInComment; ;
            bool bVersioningEnabled = false;

            try
            {
                // ContainingDocumentLibrary gives the list ID, and GetList with false looks it up
                // in the parent web.
                Guid listGuid = spFile.ParentFolder.ContainingDocumentLibrary;
                Microsoft.SharePoint.SPDocumentLibrary docLib = (Microsoft.SharePoint.SPDocumentLibrary)spFile.ParentFolder.ParentWeb.Lists.GetList(listGuid, false);//Get associated Document library
                string strFolderUrl = spFile.ParentFolder.ServerRelativeUrl;					//Required to get the web folder
                string strFileUrl = spFile.ServerRelativeUrl;								//Required to get the latest web file
                Microsoft.SharePoint.SPFieldCollection fieldCol = docLib.Fields;			//required for setting values for columns in the source list
                bVersioningEnabled = docLib.EnableVersioning;
                Microsoft.SharePoint.SPFolder webFolder = docLib.ParentWeb.GetFolder(strFolderUrl);
                Microsoft.SharePoint.SPFileCollection files = webFolder.Files;
                // Replaces the caller's object with the current file from its folder, so edits
                // apply to the latest state, and the caller sees the new object through ref.
                spFile = files[strFileUrl];// Get the latest file
                // When IsDocLibSetToForceCheckOutV3 returns true, the file is checked out unless
                // it already is, and it is always checked in during the finally block.
                if (IsDocLibSetToForceCheckOutV3(docLib))//Set the FORCE_CHECKOUT flag based on doc lib setting
                {
                    /*
                    * In SharePoint 2007, the checkout could also be done using the following method
                    * spFile.CheckOut();
                    * However, while checkout in WSS3.0 we have a overload: 
                    * spFile.CheckOut(true), where true implies force checkout.
                    * But in SharePoint 2007, this method was only available to the administrators.
                    * Hence this code was changed to use the SPFile Property: CheckOutStatus.
                    * Following is the link for this property.
                    * http://msdn.microsoft.com/en-us/library/microsoft.sharepoint.spfile.spcheckoutstatus.aspx
                    */
                    if (spFile.CheckOutStatus == Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
                    {
                        spFile.CheckOut();
                    }
                    isCheckoutRequired = true;
                }
                Microsoft.SharePoint.SPField stubField;
                Microsoft.SharePoint.SPField archivedField;
                try
                {
                    // Stub is cleared through the same unlock, set and relock sequence. An
                    // exception, such as a missing field, is swallowed and processing continues
                    // with Archived.
                    stubField = fieldCol["Stub"];
                    bool req = stubField.Required;
                    if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref stubField, false) == true)
                    {
                        spFile.Item["Stub"] = false;
                    }
                    if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref stubField, true) != true)
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Cannot update 'Stub' field property: '{0}'", errExceptionMsg));
                    }
                }
                catch (Exception E1)
                {
                    E1.ToString();
                }
                // Archived is set to the versioning state. With versioning off it becomes false.
                // With versioning on it becomes true, and the stub versions are deleted further
                // down.
                if (bVersioningEnabled == false)
                {
                    try
                    {
                        archivedField = fieldCol["Archived"];
                        bool req = archivedField.Required;
                        if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, false) == true)
                        {
                            spFile.Item["Archived"] = false;
                        }
                        if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, true) != true)
                        {
                            EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));
                        }
                    }
                    catch (Exception E1)
                    {
                        E1.ToString();
                    }
                }
                else
                {
                    try
                    {
                        archivedField = fieldCol["Archived"];
                        bool req = archivedField.Required;
                        if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, false) == true)
                        {
                            spFile.Item["Archived"] = true;
                        }
                        if (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, true) != true)
                        {
                            EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Cannot update 'Archived' field property: '{0}'", errExceptionMsg));
                        }
                    }
                    catch (Exception E1)
                    {
                        E1.ToString();
                    }
                }
                // Runs just before the save, so the Stub and Archived values and whatever
                // SetSPModifiedByUser sets are written in one SystemUpdate(false), without a new
                // version.
                SetSPModifiedByUser(ref errExceptionMsg, ref spFile);
                spFile.Item.SystemUpdate(false);									// Update values to source list
            }
            catch (Exception e)
            {
                EvEventLogger.Instance.DebugLvl(2, methodname, "Exception while removing stub from {0} - {1}", spFile.Url, e.ToString());
                // Returns 1 here, but the finally block still checks the file in first.
                return 1;
            }
            finally
            {
                // This is a plain check-in, unlike the overwrite check-ins elsewhere, so it may
                // add a version.
                if (isCheckoutRequired == true)
                {
                    spFile.CheckIn(comment);
                }
            }
            try
            {
                // For each version whose "Stub" value is true, the version is deleted by its
                // label. A version that fails the bool cast throws, and the catch logs it and ends
                // the loop.
                if (bVersioningEnabled == true)
                {
                    // update all of the versions.
                    foreach (SPListItemVersion vv in spFile.Item.Versions)
                    {
                        /*
                       * In order to obtain the Stub field in the list, 
                       * we are obtaining item from the version
                       * and then extracting the stub field value from that item.
                       **/
                        bool bState = (bool)vv["Stub"];
                        if (bState == true)
                        {
                            // just delete this version since it was stub.
                            spFile.Versions.DeleteByLabel(vv.VersionLabel);
                        }
                        // Version comment already contains the state of the file.
                        // Do not touch the version that contains the archived file.
                    }
                }
            }
            catch (Exception e)
            {
                // The error goes to errExceptionMsg, but the method still returns DMRET_SUCCESS.
                EvEventLogger.Instance.DebugLvl(2, methodname, "Exception while removing stub versions from {0} - {1}", spFile.Url, e.ToString());
                errExceptionMsg = e.ToString();
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }
        //END OF FUNCTION DisableCheckBox		

        public override int SetArchivingFieldValues(ref string errExceptionMsg, Microsoft.SharePoint.SPDocumentLibrary docLib, ref Microsoft.SharePoint.SPFile spFile, Microsoft.SharePoint.SPFileVersion spVersion, bool bStubValue, bool bUseModifiedItemDate, string strVersion, bool bCheckOutIfRequired)
        {
            // Sets both "Archived" and "Stub" to bStubValue on the current item. It returns
            // DMRET_ERROR when the requested version is not current, when a field cannot be
            // unlocked or relocked, or when an exception occurs.
            string methodname = "SetArchivingFieldValues";
            bool bVersioningEnabled = docLib.EnableVersioning;
            bool isCheckoutrequired = false;
            bool isPublishRequired = false;
            try
            {
                SPListItem spListItem = null;
                string comment;
                comment = spFile.CheckInComment;
                // Checkout happens only when the caller allows it and the library forces checkout.
                // Unpublishing is tried only with minor versions on a published file, and its
                // failures are ignored.
                if (bCheckOutIfRequired && IsDocLibSetToForceCheckOut(docLib))
                {
                    try
                    {
                        if (docLib.EnableMinorVersions == true && spFile.Level == Microsoft.SharePoint.SPFileLevel.Published)
                        {
                            spFile.UnPublish(comment);
                            isPublishRequired = true;
                        }
                    }
                    catch
                    {
                    }
                    if (spFile.CheckOutStatus == Microsoft.SharePoint.SPFile.SPCheckOutStatus.None)
                    {
                        // As in EnableArchivedCheckBoxForFile, the flag is set even when the file
                        // was already checked out.
                        spFile.CheckOut();  //If it is already checked out.....it will always give an exception...hence the flag
                    }
                    isCheckoutrequired = true;
                }
                // An empty strVersion targets the current item. Otherwise spVersion must be the
                // current version; its File then replaces spFile. A version that is not current
                // leaves spListItem null.
                if (strVersion == "")
                {
                    spListItem = spFile.Item;
                }
                else
                {
                    if (spVersion != null)
                    {
                        if (true == spVersion.IsCurrentVersion)
                        {
                            spFile = spVersion.File;
                            spListItem = spFile.Item;
                        }
                    }
                }
                if (spListItem == null)
                {
                    // Before returning the error, the file is checked in and republished as
                    // needed, so it is not left in the state the code above put it in.
                    errExceptionMsg = String.Format("migration fields were not updated, version '{0}' is not the current version", strVersion);
                    if (isCheckoutrequired == true)
                    {
                        spFile.CheckIn(comment,Microsoft.SharePoint.SPCheckinType.OverwriteCheckIn);
                    }
                    if (isPublishRequired == true)
                    {
                        spFile.Publish(comment);
                    }
                    return (int)DocMigrationRetCodes.DMRET_ERROR;
                }
                Microsoft.SharePoint.SPField archivedField, stubField;
                try
                {
                    archivedField = docLib.Fields["Archived"];
                    stubField = docLib.Fields["Stub"];
                    // Both fields must become writable. Because || short-circuits, when Archived
                    // fails, Stub is not tried.
                    if ((UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, false) != true) || (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref stubField, false) != true))
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), String.Format("Failed to mark the migration fields as writable'{0}'", errExceptionMsg));
                        return (int)DocMigrationRetCodes.DMRET_ERROR;
                    }
                    // Both columns always get the same value. SystemUpdate(false) writes them
                    // without a new version and without changing Modified or Editor.
                    spListItem["Archived"] = bStubValue;
                    spListItem["Stub"] = bStubValue;
                    spListItem.SystemUpdate(false);
                    // After the values are saved, both fields are locked again, and either relock
                    // failing is reported as DMRET_ERROR.
                    if ((UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref archivedField, true) != true) || (UpdateFieldReadOnlyProperty(ref errExceptionMsg, ref stubField, true) != true))
                    {
                        EvEventLogger.Instance.DebugLvl(1, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Failed to mark the migration fields as read only {0}", errExceptionMsg);
                        return (int)DocMigrationRetCodes.DMRET_ERROR;
                    }
                }
                catch (Exception e)
                {
                    // Field errors are logged at level 3 with a message saying the values may be
                    // partly applied.
                    errExceptionMsg = String.Format("migration fields might not have been updated. {0}", e.Message);
                    EvEventLogger.Instance.DebugLvl(3, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod
().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), errExceptionMsg);
                    return (int)DocMigrationRetCodes.DMRET_ERROR;
                }
                // As in EnableArchivedCheckBoxForFile, OverwriteCheckIn comes before Publish so
                // the update adds no version and the published level comes back.
                if (isCheckoutrequired == true)
                {
                    spFile.CheckIn(comment,Microsoft.SharePoint.SPCheckinType.OverwriteCheckIn);
                }
                if (isPublishRequired == true)
                {
                    spFile.Publish(comment);
                }
            }
            catch (Exception e)
            {
                // Errors from unpublishing, checkout or version lookup outside the inner try end
                // here with DMRET_ERROR.
                EvEventLogger.Instance.DebugLvl(2, methodname, "Cannot update field to document '{0}' because: '{1}'", spFile.Url, e.Message);
                return (int)DocMigrationRetCodes.DMRET_ERROR;
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }
        //END OF FUNCTION - SetArchivingFieldValues
        public override int ActivateEventHandlerFeature(ref string errExceptionMsg, string sWebUrl)
        {
            try
            {
                // Looks up a fixed feature ID among m_spSite's active features. A null result
                // means it is not active, so it is added with force set to true.
                Guid FeatureID = new Guid("9C669A5A-366A-48d3-A338-365A7D1C33D4");
                SPFeature feature = m_spSite.Features[FeatureID];
                if (feature == null)
                {
                    m_spSite.Features.Add(FeatureID, true);//forceActive flag = TRUE
                    // After activation, the site and web are opened again for sWebUrl through
                    // OpenSiteAndWeb. This runs only when the feature was just added.
                    OpenSiteAndWeb(sWebUrl);
                }
            }
            catch (Exception ex)
            {
                EvEventLogger.Instance.DebugLvl(2, EvEventLogger.Instance.GetMethodName(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name), "Error activating feature to update item {0}", ex.ToString());
                // Any failure, from either the lookup or the activation, is logged at level 2 and
                // reported as DMRET_ERROR.
                return (int)DocMigrationRetCodes.DMRET_ERROR;
            }
            return (int)DocMigrationRetCodes.DMRET_SUCCESS;
        }
        protected override SPFileVersion GetSPFileVersion(ref SPFileVersionCollection spVersions, string  sVersion)
        {
            // Takes labels of the form GetVersionString produces, such as "1.0" or "2.3", and
            // looks up the matching version in the collection.
            return spVersions.GetVersionFromLabel(sVersion);
        }
    }
}
