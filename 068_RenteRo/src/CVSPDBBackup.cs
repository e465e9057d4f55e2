/*
 * Backs up one SharePoint farm item with the SharePoint backup/restore console into a staging
 * folder, then writes a descriptor XML and publishes the backup history file to a network share.
 * Initialize records the item path, decides whether the item needs its own run, and for
 * differential levels rebuilds the staging folder layout from a matching history file.
 * BackupDbItem either runs the job itself or, for an item already covered by its parent, only
 * records that parent's location. During a run, the PreBackupActions callback moves unwanted
 * children to the farm object, points the settings at this item and checks disk space. After the
 * run, the settings and the moved children are put back, whatever the result. The same instance is
 * reused item after item, so the parent path, the success flag, the filtered collection and the
 * metadata carry over between calls.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;
using MsgDef = TMMsgMsg;
using TMMsgMsg;

namespace RenteRo
{
    /// <summary>
    /// Backup side of CVSPDbBackupRestore; the staging location, backup level, settings object,
    /// error record and the run itself are inherited and are not declared here. This class
    /// overrides the settings and job-creation hooks and adds child filtering, the disk-space check
    /// and the descriptor XML.
    /// </summary>
    public class CVSPDBBackup : CVSPDbBackupRestore 
    {
        // For SPBackup specific types
        protected MileRelInterfaceNamespace.CVSPObjectInfo m_cvSPObjectInfo;

        ///<summary>
        ///collection of SPBackupRestoreObject items to be backed up.  this collection is a filtered collection of child items of m_spBackupRestoreItem.
        ///</summary>
        protected SPBackupRestoreObjectCollection m_spBackupRestoreObjectCollectFiltered;

        //Determines if backup logic gets skipped for webDB if it is present on remote SQL server.
        public bool SqlOnRemoteServer
        { set { m_bSqlOnRemoteServer = value; } }

        /// <summary>
        /// Write-only. The string constructor and Initialize set the same field, so whichever of
        /// them runs last decides the location.
        /// </summary>
        public string StagingLocation
        { set { m_sStagingLocation = value; } }

        /// <summary>
        /// Only holds item data once GetItemMetaData or GetBasicItemMetaData has filled it during a
        /// backup or a child save.
        /// </summary>
        public CVSPObjectInfo cvSPObjectInfo
         { get { return m_cvSPObjectInfo; } }

        //size of the item to be backed up.
        protected UInt64 m_nItemSize = 0;
        //whether data DB is on remote server.
        protected bool m_bSqlOnRemoteServer = false;

        /// <summary>
        /// Leaves the staging location to be supplied later through StagingLocation or Initialize.
        /// </summary>
        public CVSPDBBackup()
        {
        }

        public CVSPDBBackup(String sBackupLocation)
        {
            this.m_sStagingLocation = sBackupLocation;
        }

        /// <summary>
        /// This functions initializes member variables and opens up the list of SPBackupRestore items.
        /// Input: 
        ///         sStagingLocation: SharePoint backup location of this backup.
        ///         sItemPath: SharePoint path of the item to be backed up.
        /// Output:
        ///         true evaluation indicates successful Initialization
        /// </summary>
        public bool Initialize(String sStagingLocation, String sItemPath)
        {
            // These are assigned even when the item turns out to need no own run, so a later child
            // save still has the item path and the staging folder.
            this.m_sStagingLocation = sStagingLocation;
            this.m_sOperationType = "Backup";
            this.m_sItemPathInFarm = sItemPath;
            // The child map is allocated only while the object is not initialized, so a repeated
            // call keeps the entries already collected.
            if(!m_bInitialized)
            {
                m_BackupRestoreChildItemsMap = new Dictionary<String, SPBackupRestoreObject>();
            }

            // Check if item is backed up
            m_bItemBackupRestoreNeeded = this.IsItemBackupRestoreNeeded(sItemPath, ref m_spBackupRestoreItem);
            // If item is not present then just return success since there is no work to be done
            if(!m_bItemBackupRestoreNeeded)
                return true;

            // This must run before the inherited Initialize. For a differential it copies the
            // matching history file and creates the folders it names; for a full backup it returns
            // true at once.
            if(!this.CreateSubFoldersForBackup())
               return false;

            // Inherited parameterless Initialize; it runs only for items that need their own
            // backup.
            if(!Initialize())
                return false;

            return true;
        }

        /// <summary>
        /// This function creates the SPBackupRestore object that would be used to backup/restore SharePoint for given iBackupRestore
        /// Input: 
        ///     spBackupRestoreSettings: SPBackupRestoreSettings object with settings to perform Backup. 
        /// Output:
        ///     guidBackupRestoreItem: SPBackupRestore  item created
        /// </summary>
        protected override bool GetBackupRestoreGuid(ref SPBackupRestoreSettings spBackupRestoreSettings, 
            ref Guid guidBackupRestoreItem)
        {
            // If creation fails on a differential request, the catch below retries once as a full
            // backup. Any exception from that retry is not caught here and reaches the caller.
            try
            {
                // Create job for backup with given setting.
                guidBackupRestoreItem = SPBackupRestoreConsole.CreateBackupRestore(spBackupRestoreSettings);
            }
            catch (Exception ex)
            {
                // Only the message is logged. The backup level then decides between failing and
                // converting.
                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Caught exception {0}", ex.Message);

                // This exception will occur when differential backup is asked for but an earlier full backup does not exist.
                if (this.m_nBackupLevel == (Int32)MsgDef.Msg.CVSPBackupJobType.BackupFull)
                    return false;

                // Before the retry, every staging subfolder whose name starts with "spbr" is
                // deleted recursively, so the full job starts without the folders prepared for the
                // differential.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Converting differential to full backup");
                SPBackupSettings spBackupSettings = null;

                DirectoryInfo dInfo = new DirectoryInfo(this.m_sStagingLocation);
                foreach(DirectoryInfo toDelete in dInfo.GetDirectories())
                {
                    if(toDelete.Name.StartsWith("spbr"))
                        toDelete.Delete(true);;
                }
                spBackupSettings = SPBackupRestoreSettings.GetBackupSettings(this.m_sStagingLocation, "Full");
                // The method is switched on the caller's own settings object, so the caller keeps
                // a Full setting after this returns.
                spBackupRestoreSettings.BackupMethod = SPBackupMethodType.Full;
                guidBackupRestoreItem = SPBackupRestoreConsole.CreateBackupRestore(spBackupRestoreSettings);
            }
            // Reached both when the first creation succeeded and when the full retry succeeded.
            return true;
        }

        /// <summary>
        /// This function prepares the SharePoint settings to backup entire farm
        /// Output:
        ///     SPBackupRestoreSettings: Settings to backup entire farm
        /// </summary>
        protected override SPBackupRestoreSettings GetFarmSettings()
        {
            // Only an empty string is handled here. In that case no settings are built and the
            // caller gets null.
            if (this.m_sStagingLocation.Length == 0)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Staging location is not provided");
                return null;
            }

            // Any level other than BackupFull maps to "Differential". For example, an incremental
            // level also asks SharePoint for a differential backup.
            String sSettingsKey = "Full";
            if (this.m_nBackupLevel != (int)MsgDef.Msg.CVSPBackupJobType.BackupFull)
                sSettingsKey = "Differential";

            SPBackupSettings spBackupSettings = null;
            spBackupSettings = SPBackupRestoreSettings.GetBackupSettings(this.m_sStagingLocation, sSettingsKey);
            // SharePoint backup is asked to use three worker threads for this item.
            spBackupSettings.BackupThreads = 3;
            return spBackupSettings;
        }

        /**
         * Internal helper function, not a protected virtual member.
         */
        private bool SaveChildItemInfoBackedUpWithParent(out String sBackupLocationForItem)
        {
             // Starts empty, so a failed child reports no backup location.
             sBackupLocationForItem = "";
             // Items that Initialize found need no own run depend on the outcome of the earlier
             // parent run recorded in m_bJobSucceededForParent. A false value fails the child and
             // pulls its error text from the SharePoint XML.
             if(!this.m_bJobSucceededForParent)
             {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, 
                    "Parent object for Item {0} had failed. Marking the child item as failed");
                this.GetErrorMessageFromSPXML(false);
                return false;
             }

             // Metadata is collected before the null check; with no SharePoint object it holds
             // only the basic defaults.
             this.GetItemMetaData(out m_cvSPObjectInfo);

            // No SharePoint object for this path means there is nothing to describe, so it
            // succeeds with an empty location.
            if (m_spBackupRestoreItem == null)
                return true;

             // The child is reported at the staging location where the parent's backup was made.
             sBackupLocationForItem = m_sStagingLocation;

             // The descriptor's name attribute gets the parent's path. SetItemInformationInXml
             // adds this child's own path as the current child node, so the descriptor ties the
             // child to the parent's backup.
             CVSPDBPath path = new CVSPDBPath(m_sParentItemPathInFarm);
             // Populate the XML file with the fixed info mentioned below
             if (!this.SetItemInformationInXml(path.GetXmlPath(), sBackupLocationForItem))
                 return false;

             CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Item {0} was already backed up.",
                     this.m_sItemPathInFarm);
             return true;
        }

        /// <summary>
        /// This function backs up the given item. Items already processed as part of their parent
        /// only get their information saved.
        /// Input: 
        ///         No input for this function. 
        /// Output:
        ///         sBackupLocationForItem: Item path where backup was created.
        ///     true evaluation signifies successful DB backup   
        /// </summary>
        public virtual bool BackupDbItem(out String sBackupLocationForItem)
        {
            // Empty until the run yields a location, so every early false leaves the caller
            // without a path.
            sBackupLocationForItem = "";
            //Don't backup separately
            if (!this.m_bItemBackupRestoreNeeded)
                return this.SaveChildItemInfoBackedUpWithParent(out sBackupLocationForItem);

            //This covers the item itself and all children that did not fail.
            //Here, set flag to false so only child items  failing explicitly,
            //will be marked as not backed up.
            this.m_bJobSucceededForParent = false;
            // Cleared here and set again only after a successful run and XML write. Children
            // handled after a failed run therefore see no parent path.
            this.m_sParentItemPathInFarm = "";

            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Backing up item {0}", m_sItemPathInFarm);
                
            //Register pre-backup action callback
            m_delegatePreBackupRestore = new ExecPreBackupRestoreActions(this.PreBackupActions);

            // The result is checked only after the block below. That way the farm settings and any
            // reparented children are restored even when the run failed.
            bool bRetVal = this.RunBackupRestore(m_sItemPathInFarm);
            if (m_spBackupRestoreItem != null)
            {
                // Get the meta data of item
                if (!this.GetItemMetaData(out m_cvSPObjectInfo))
                    return false;
                // The backup location is read back from the farm's backup configuration after the
                // run, not from the staging field.
                SPBackupRestoreConfigurationSettings configureSettings = 
                    SPBackupRestoreConfigurationSettings.CreateSettings(SPFarm.Local);
                sBackupLocationForItem = configureSettings.CurrentBackupLocation;
                // Points IndividualItem back at the farm, so the shared settings are not left
                // aimed at this item.
                ResetConfigureItemSettings();

                // Rebuilt from scratch so children of a previously backed-up item do not carry
                // over into this item's map.
                m_BackupRestoreChildItemsMap = new Dictionary<String, SPBackupRestoreObject>();
                this.GetChildItems(m_spBackupRestoreItem, ref m_BackupRestoreChildItemsMap, true);
                // Moves every child that PreBackupActions filtered to the farm back under this
                // item.
                if(!ResetChildItems())
                    return false;
            }

            if (bRetVal == false)
                return false;

            // The descriptor is named after this item's own path, since it was backed up in its
            // own run.
            CVSPDBPath path = new CVSPDBPath(this.m_sItemPathInFarm);
            // Remembered so that later items on this same instance, which need no own run, can
            // point their descriptor at this item.
            this.m_sParentItemPathInFarm = this.m_sItemPathInFarm;
            // Populate the XML file with the fixed info mentioned below
            if (!this.SetItemInformationInXml(path.GetXmlPath(), sBackupLocationForItem))
                return false;

            // Upload SPBackup history file
            // Make a copy with a new Guid which acts as a unique name for the file
            String sBackupLogFile = this.m_sStagingLocation + "\\spbrtoc.xml";
            // A new GUID prefixes each copy, so repeated backups never overwrite each other on the
            // share, giving names of the form "<guid>_spbrtoc.xml".
            String sTargetFileName = m_sNetworkShare + "\\" + Guid.NewGuid().ToString() + "_spbrtoc.xml";
            // The third argument allows overwriting an existing target file.
            File.Copy(sBackupLogFile, sTargetFileName, true);
            // The share copy's path is handed on through the object info so the history file can
            // be indexed with the item.
            this.m_cvSPObjectInfo.uploadFileToIndexing = sTargetFileName;

            // The change token is the current job id written as a string.
            this.m_cvSPObjectInfo.changeToken = CVSPLogger.GetJobId().ToString();

            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "SharePoint Backup for item {0} succeeded.", 
                m_sItemPathInFarm);
            return true;
        }

        /// <summary>
        /// This function is called by the SharePoint backup worker thread just before starting the 
        /// backup process so that scenarios like a full disk can be handled.
        /// </summary>
        private bool PreBackupActions()
        {
            // Cleared first so that a false return here carries only the reason set below.
            this.ClearLastBackupRestoreError();

            // Every later step reads this item's tree, so there is no point going on without it.
            if(this.m_spBackupRestoreItem == null)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "m_spBackupRestoreItem is not initialized");
                return false;
            }

            // ShouldFilterChildItems also replaces the filtered collection with an empty one.
            // ResetChildItems later puts back only what this pass moves.
            bool bOnlySkipContentDB;
            if (this.ShouldFilterChildItems(out bOnlySkipContentDB))
            {
                if (!this.FilterChildItems(bOnlySkipContentDB))
                    return false;
            }
            // Override settings to provide individual server backup
            if (!this.ConfigureItemSettings())
                return false;

            // Runs after filtering and item configuration, so the size needed is computed on the
            // item with its filtered children already moved to the farm.
            if (!HasEnoughDiskSpace())
            {
                // This text goes with the STIMoreInfoForError message ID set below.
                m_sBackupRestoreErrorMsg = "Not enough space on the disk";
                this.m_lastbackuprestoreerror.MessageID = (Int32)Msg.MessageID.STIMoreInfoForError;
                return false;
            }
            return true ;
        }

        /// <summary>
        /// Helper function that evaluates SPBackupRestore item tree to determine if (and if so, how) items should be filtered.
        /// </summary>
        /// <returns>
        /// true:   items should be filtered
        /// false:  items should not be filtered
        /// parameter bOnlySkipContentDB paramater instructs how items should be filtered: 
        ///     true - only filter out content and config dbs
        ///     false - filter out all child items without a group name
        /// </returns>
        protected virtual bool ShouldFilterChildItems(out bool bOnlySkipContentDB)
         { 
            // The default answer is to filter nothing, and when filtering happens to move every
            // ungrouped child.
            bOnlySkipContentDB = false;

            // A fresh collection on every call. When no filtering follows it stays empty, and
            // ResetChildItems then has nothing to move back.
            m_spBackupRestoreObjectCollectFiltered = new SPBackupRestoreObjectCollection();
            // A web application backed up with its SQL on a remote server always filters, whatever
            // its child count or root status. Only its content and config databases are moved out.
            if(m_bSqlOnRemoteServer)
            {
                if (m_spBackupRestoreItem.IBackupRestore.GetType().Name.CompareTo("SPWebApplication") == 0)
                {
                    bOnlySkipContentDB = true;
                    return true;
                }
            }

            // Without children there is nothing to filter.
            if (m_spBackupRestoreItem.Children.Count <= 0)
                return false;
        
            //don't filter if current item is root object
            if (m_spBackupRestoreItem.IsRoot)
                return false;

            // Only these three container types filter, and they move out every child without a
            // group name. All other types keep their children.
            switch (m_spBackupRestoreItem.IBackupRestore.GetType().Name)
            {
                case "SPBackupRestoreSharedServices":
                case "SPWebService":
                case "SPBackupRestoreSharedServicesApplications":
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// Helper function that moves the child items of m_spBackupRestoreItem to be filtered out 
        /// to the farm object and collects them in m_spBackupRestoreObjectCollectFiltered.
        /// </summary>
        protected virtual bool FilterChildItems (bool bOnlySkipContentDB)
        {
               //filter m_spBackupRestoreItem.Children for items to be backed up
               try
               {
                    // The index is not advanced after a move. The loop relies on Reparent taking
                    // the child out of this item's Children, which brings the next child to the
                    // same index. For example, with children [A, B] where A is moved, B is then
                    // examined at index 0.
                    for(Int32 i = 0; m_spBackupRestoreItem.Children.Count > 0;)
                    {
                        CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, 
                            "Child Count = {0}, index = {1}", m_spBackupRestoreItem.Children.Count, i);
                        // Stops once the index passes the children that are being kept.
                        if(i >= m_spBackupRestoreItem.Children.Count) 
                            break;

                        SPBackupRestoreObject spBackupRestoreChild = m_spBackupRestoreItem.Children[i];
                        // A child with a group name always stays under the item; only the index
                        // moves on.
                        if (this.GetItemGroupName(spBackupRestoreChild).Length > 0)
                        {
                                i++;
                                if(i >= m_spBackupRestoreItem.Children.Count)
                                    break;
                                continue;
                        }

                        // In the content-DB-only mode, children that are neither content nor
                        // config databases also stay.
                        if (bOnlySkipContentDB)
                        {
                             if (!CVSPUtils.IsContentOrConfigDb(spBackupRestoreChild.IBackupRestore))
                             { 
                                 i++; 
                                 continue; 
                             }
                        }

                        // The child is moved under the farm object so it drops out of this item's
                        // job, and it is recorded for ResetChildItems.
                        spBackupRestoreChild.Reparent(m_spBackupRestoreObjectFarm);
                        m_spBackupRestoreObjectCollectFiltered.Add(spBackupRestoreChild);
                   }

               }
               catch (Exception ex)
               {
                   // Any exception, from the collection or from Reparent, stops filtering. It is
                   // reported as a SharePoint error with the exception text as its argument.
                   CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}",
                   ex.Message, ex.StackTrace);
                   ClearLastBackupRestoreError();
                   this.m_lastbackuprestoreerror.MessageID = (Int32)Msg.MessageID.STIMoreInfoForSPErrors;
                   this.m_lastbackuprestoreerror.AddArguments(ex.Message);
                   return false;
               }

            return true;
        }

        /// <summary>
        /// This function sets the staging location and the item to be backed up individually.
        /// </summary>
        protected virtual bool ConfigureItemSettings()
        {
            // The staging folder becomes the backup device, and the item path makes the job back
            // up this item alone rather than the whole farm.
            this.m_spBackupRestoreSettings.BackupDevice = this.m_sStagingLocation;
            this.m_spBackupRestoreSettings.IndividualItem = this.m_sItemPathInFarm;
            return true;
        }

        /// <summary>
        /// Called after every run, so the shared settings never stay aimed at the item that was
        /// just backed up.
        /// </summary>
        protected virtual bool ResetConfigureItemSettings()
        {
            // Point the individual item back to the farm
            this.m_spBackupRestoreSettings.IndividualItem = SPFarm.Local.TypeName;
            return true;
        }

        protected virtual bool ResetChildItems()
        { 
            // Restore the original parent of the filtered child objects
            try 
            {
                // Only children recorded in the filtered collection of the last pass are moved
                // back under this item.
                foreach(SPBackupRestoreObject spBackupRestoreChild in m_spBackupRestoreObjectCollectFiltered)
                    spBackupRestoreChild.Reparent(m_spBackupRestoreItem);
            }
            catch (Exception ex)
            {
                // A failure here leaves the remaining filtered children under the farm object and
                // reports a SharePoint error.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}",
                ex.Message, ex.StackTrace);
                ClearLastBackupRestoreError();
                this.m_lastbackuprestoreerror.MessageID = (Int32)Msg.MessageID.STIMoreInfoForSPErrors;
                this.m_lastbackuprestoreerror.AddArguments(ex.Message);
                return false;
            }
             return true;
        }

        /// <summary>
        /// This function returns the SharePoint item type with respect to GALLANIX SP server.
        /// </summary>
        protected virtual CVSPObjectType GetBackupRestoreObjectTypeVersionBased()
        {
            // The match is made on the runtime type name without namespace, and it is exact and
            // case-sensitive.
            String sSpType = this.m_spBackupRestoreItem.IBackupRestore.GetType().Name;
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Type Name for {0} in SharePoint is {1}", 
                m_sItemPathInFarm, sSpType);

            // Three type names map to fixed object types. Any other name returns UNKNOWN, so that
            // GetBackupRestoreObjectType tries its own rules.
            if(0 == String.Compare(sSpType, "SharedResourceProvider"))
                return CVSPObjectType.STI_OBJECT_TYPE_USER_PROFILE_REGISTRY;
            else if(0 == String.Compare(sSpType, "SearchSharedApplication"))
                return CVSPObjectType.STI_OBJECT_TYPE_SHARED_SEARCH_SERVICE;
            else if(0 == String.Compare(sSpType, "UserProfileApplication"))
                return CVSPObjectType.STI_OBJECT_TYPE_USER_PROFILE_APPLICATION_PROXY;
            else
                return CVSPObjectType.STI_OBJECT_TYPE_UNKNOWN;
        }

        /// <summary> This function returns the SharePoint item type with respect to GALLANIX SP server.
        /// </summary>
        protected virtual CVSPObjectType GetBackupRestoreObjectType()
        {
            // The order is: the version-specific names first, then any SPDatabase, then a name
            // match against SharePointMetaDataType.
            CVSPObjectType eCVSPObject = GetBackupRestoreObjectTypeVersionBased();
            if (eCVSPObject != CVSPObjectType.STI_OBJECT_TYPE_UNKNOWN)
                return eCVSPObject;

            // Any SPDatabase object, whatever its kind, is reported as the farm object type.
            if (m_spBackupRestoreItem.IBackupRestore is SPDatabase)
            {
                return CVSPObjectType.STI_OBJECT_TYPE_SHAREPOINT_FARM;
            }

            // A member matches when its name equals the runtime type name. The cast keeps the
            // numeric value, so the result is the CVSPObjectType with the same number as the
            // matched SharePointMetaDataType member.
            foreach (SharePointMetaDataType eType in Enum.GetValues(typeof(SharePointMetaDataType)))
            {
                // Check if item type in sharepoint is supported by GALLANIX SP solution
                if (String.Compare(m_spBackupRestoreItem.IBackupRestore.GetType().Name, eType.ToString()) == 0)
                {
                    return (CVSPObjectType)eType;
                }
            }
            return CVSPObjectType.STI_OBJECT_TYPE_UNKNOWN;
        }

        protected bool GetBasicItemMetaData(out CVSPObjectInfo cvSPObjectInfo)
        {
            // These defaults are what a caller gets for a path with no SharePoint object: an
            // unknown type with size zero.
            cvSPObjectInfo = new CVSPObjectInfo();
            cvSPObjectInfo.isParent = true;
            cvSPObjectInfo.type = CVSPObjectType.STI_OBJECT_TYPE_UNKNOWN;
            cvSPObjectInfo.created = DateTime.UtcNow;
            cvSPObjectInfo.owner = "Administrator";
            cvSPObjectInfo.size = 0;

            if (m_spBackupRestoreItem == null)
                return true;

            // A path ending in "]" is treated as an array entry. Its title is the child name taken
            // from the path, and the type is fixed without looking at the SharePoint object.
            if(this.m_sItemPathInFarm.EndsWith("]"))
            {
                CVSPDBPath path = new CVSPDBPath(this.m_sItemPathInFarm);
                cvSPObjectInfo.title = path.GetChildName();
                cvSPObjectInfo.type = CVSPObjectType.STI_OBJECT_TYPE_VERITAS_VSS_ARRAY_ITEM;
                return true;
            }
            else
            {
                // Otherwise the title is the SharePoint object's name and the type comes from the
                // lookup chain.
                cvSPObjectInfo.title = m_spBackupRestoreItem.Name;
                cvSPObjectInfo.type = GetBackupRestoreObjectType();
                m_cvSPObjectInfo.size = this.m_nItemSize;
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Returning item data as {0} {1}", 
                    cvSPObjectInfo.type.ToString(), (Int32)cvSPObjectInfo.type);
                return true;
            }
        }

        /// <summary>
        /// Takes the SelfId of the first entry in the SharePoint backup history list as the backup
        /// id.
        /// </summary>
        private bool GetBackupId(out String sBackupId)
        {
             sBackupId = "";
                SPBackupRestoreHistoryList spBackupRestoreHistoryList = GetSPBackupistoryList();

                // A missing or empty history list returns false and leaves the id empty.
                if(null == spBackupRestoreHistoryList || spBackupRestoreHistoryList.Count <= 0)
                {
                    CVSPLogger.TraceLow(MethodBase.GetCurrentMethod().Name, "Backup history file does not exist");
                    return false;
                }
                
                sBackupId = spBackupRestoreHistoryList[0].SelfId.ToString();

            return true;
        }

        /// <summary>
        /// Writes the current descriptor XML into the given folder under the fixed file name.
        /// </summary>
        private bool SaveCvXmlToDisk(String sBackupLocationForItem)
        {
            try
            {
                // An empty location means there is nowhere to write, and this counts as success,
                // not as failure.
                if(String.IsNullOrEmpty(sBackupLocationForItem))
                {
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Skipping save xml");
                    return true;
                }
                
                // save the xml file
                String sXmlFile = CVSPUtils.AppendPath(sBackupLocationForItem, CV_SP_BACKUP_XML_FILE);
                // An existing descriptor is deleted first and then replaced by the new save.
                File.Delete(sXmlFile);
                this.m_xmlDocumentCVData.Save(sXmlFile);
            }
            catch (Exception ex)
            {
                // A failed delete or save is recorded as a SharePoint error carrying the exception
                // text.
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exeption. Error {0}. StackTrace {1}",
                     ex.Message, ex.StackTrace);
                ClearLastBackupRestoreError();
                this.m_lastbackuprestoreerror.MessageID = (Int32)Msg.MessageID.STIMoreInfoForSPErrors;
                this.m_lastbackuprestoreerror.AddArguments(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a fresh document: a declaration, one top element and one item element holding
        /// name, child path, backup id, type, selectability and location. Web applications add a
        /// sibling element listing each content database.
        /// </summary>
        private bool SetItemInformationInXml(String sParentItemPath, String sBackupLocationForItem)
        {
            try
            {
                // A new document on every call, so nothing from the previous item's descriptor
                // remains.
                m_xmlDocumentCVData = new XmlDocument();

                XmlDeclaration xmldecl = m_xmlDocumentCVData.CreateXmlDeclaration("1.0", "utf-8", null);
                m_xmlDocumentCVData.InsertBefore(xmldecl, m_xmlDocumentCVData.DocumentElement);
                XmlNode xmlTopNode = m_xmlDocumentCVData.CreateNode(XmlNodeType.Element, BACKUP_OBJECT_OBJECTS, "");
                xmlTopNode = m_xmlDocumentCVData.AppendChild(xmlTopNode);
                XmlNode itemNode = m_xmlDocumentCVData.CreateNode(XmlNodeType.Element, BACKUP_OBJECT_NODE, "");
                itemNode = xmlTopNode.AppendChild(itemNode);

                XmlNode itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_NAME, "");
                itemProperty.Value = sParentItemPath;
                itemNode.Attributes.SetNamedItem(itemProperty);

                itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_CUR_CHILD_NODE_NAME, "");
                CVSPDBPath path = new CVSPDBPath(this.m_sItemPathInFarm);
                itemProperty.Value = path.GetXmlPath();
                itemNode.Attributes.SetNamedItem(itemProperty);

                String sBackupId = "";
                // The result is ignored. Without a history list the id attribute is written empty.
                this.GetBackupId(out sBackupId);
                
                itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_ID, "");
                itemProperty.Value = sBackupId;
                itemNode.Attributes.SetNamedItem(itemProperty);

                itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_TYPE, "");
                // The type is the runtime type name of the SharePoint object, the same name the
                // filtering and type lookup use.
                itemProperty.Value = m_spBackupRestoreItem.IBackupRestore.GetType().Name;
                itemNode.Attributes.SetNamedItem(itemProperty);

                itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_BACKUP_SELECTABLE, "");
                itemProperty.Value = m_spBackupRestoreItem.IBackupRestore.CanSelectForBackup.ToString();
                itemNode.Attributes.SetNamedItem(itemProperty);

                itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_ITEM_LOCATION, "");
                itemProperty.Value = sBackupLocationForItem;
                itemNode.Attributes.SetNamedItem(itemProperty);

                // Only web applications get the extra content-database list.
                if (m_spBackupRestoreItem.IBackupRestore is SPWebApplication)
                {
                    XmlNode webAppNode = m_xmlDocumentCVData.CreateNode(XmlNodeType.Element, BACKUP_ITEM_WEB_APP, "");
                    xmlTopNode.AppendChild(webAppNode);

                    SPWebApplication webApp = (SPWebApplication)m_spBackupRestoreItem.IBackupRestore;
                    foreach (SPContentDatabase contentDB in webApp.ContentDatabases)
                    {
                        XmlNode contentDBNode = m_xmlDocumentCVData.CreateNode(XmlNodeType.Element, BACKUP_ITEM_DB, "");
                        webAppNode.AppendChild(contentDBNode);

                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_ID, "");
                        // One element per content database records its id, name, server and the
                        // warning and maximum site counts.
                        itemProperty.Value = contentDB.Id.ToString();
                        contentDBNode.Attributes.SetNamedItem(itemProperty);
                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_OBJECT_NAME, "");
                        itemProperty.Value = contentDB.Name;
                        contentDBNode.Attributes.SetNamedItem(itemProperty);
                        
                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_ITEM_DB_SERVER, "");
                        itemProperty.Value = contentDB.Server;
                        contentDBNode.Attributes.SetNamedItem(itemProperty);
                        
                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_ITEM_WARN_SITE, "");
                        itemProperty.Value = contentDB.WarningSiteCount.ToString();
                        contentDBNode.Attributes.SetNamedItem(itemProperty);
                        
                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_ITEM_MAX_SITE, "");
                        itemProperty.Value = contentDB.MaximumSiteCount.ToString();
                        contentDBNode.Attributes.SetNamedItem(itemProperty);

                        itemProperty = m_xmlDocumentCVData.CreateNode(XmlNodeType.Attribute, BACKUP_ITEM_SKIP_CONTENT_DB, "");
                        // Every content database carries the remote-SQL setting as its skip flag,
                        // so all entries of one web application hold the same value.
                        itemProperty.Value = m_bSqlOnRemoteServer.ToString();
                        contentDBNode.Attributes.SetNamedItem(itemProperty);
                    }
                }

                // With an empty location nothing is written, yet the method still succeeds.
                if(!this.SaveCvXmlToDisk(sBackupLocationForItem))
                    return false;
            }
            catch (Exception ex)
            {
                // Any other exception fails the descriptor without setting an error record.
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Caught exeption. Error {0}. StackTrace {1}",
                    ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }

        private bool SetUnicodeFieMapping(String sItemPath, String sAssciiFileName, String sUnicodeFileName)
        {
            try
            {
                String sFileMap = CVSPUtils.AppendPath(this.m_sBackupRestoreFolder, CV_SP_FILE_MAP_XML);
                XmlDocument mapDocument = new XmlDocument();
                mapDocument.XmlResolver = null;
                XmlNode xmlTopNode = null;
                if(File.Exists(sFileMap))
                {
                    mapDocument.Load(sFileMap);
                    xmlTopNode = mapDocument.ChildNodes[1];
                }
                else
                {
                    XmlDeclaration xmldecl = mapDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                    xmlTopNode = mapDocument.InsertBefore(xmldecl, mapDocument.DocumentElement);
                    xmlTopNode = mapDocument.CreateNode(XmlNodeType.Element, FILE_MAP, "");
                    xmlTopNode = mapDocument.AppendChild(xmlTopNode);
                }

                XmlNode itemNode = mapDocument.CreateNode(XmlNodeType.Element, sItemPath, "");
                xmlTopNode.AppendChild(itemNode);
                
                XmlNode itemProperty = mapDocument.CreateNode(XmlNodeType.Attribute, ASCI_FILE_NAME, "");
                itemProperty.Value = XmlConvert.EncodeLocalName(sAssciiFileName);
                itemNode.Attributes.SetNamedItem(itemProperty);

                itemProperty = mapDocument.CreateNode(XmlNodeType.Attribute, UNICODE_FILE_NAME, "");
                itemProperty.Value = XmlConvert.EncodeLocalName(sUnicodeFileName);
                itemNode.Attributes.SetNamedItem(itemProperty);

                File.Delete(sFileMap);
                mapDocument.Save(sFileMap);
            }
            catch (Exception ex)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Caught exeption. Error {0}. StackTrace {1}",
                    ex.Message, ex.StackTrace);
                return false;
            }
            return true;

        }

        /// <summary>
        /// This function checkes if there is enough space to hold the given item's data on local disk
        /// </summary>
        protected bool HasEnoughDiskSpace()
        {
            // Both stay zero unless the console call fills them in, and a zero total marks the
            // size as unknown below.
            UInt64 nTotalSpace = 0;
            UInt64 nFreeSpace = 0;

            bool bHasSpace = true;
            try
            {
                // The required size is kept in m_nItemSize, where the item metadata also reads it.
                m_nItemSize = SPBackupRestoreConsole.DiskSizeRequired(m_GuidBackupRestore , m_spBackupRestoreItem);
                SPBackupRestoreConsole.DiskSize(m_sStagingLocation, out nTotalSpace, out nFreeSpace);
            }
            catch(Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exception while checking for disk space. Error {0}", 
                    ex.ToString());
                // When either call fails, free and total space are treated as unlimited, so the
                // size comparison below cannot fail and the check passes.
                nFreeSpace = UInt64.MaxValue;
                nTotalSpace = UInt64.MaxValue;
            }

            // The required size is compared with the free space on the staging disk.
            if (m_nItemSize > nFreeSpace)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, 
                    "{0} MB of space is needed but staging directory {1} has only {2} MB free.",
                        m_nItemSize/1024/1024, m_sStagingLocation, nFreeSpace/1024/1024);
                bHasSpace = false;
            }

            else if(m_nItemSize == UInt64.MaxValue || nTotalSpace == 0)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, 
                    "Cannot check if location {0} has enough disk space.",
                    m_sStagingLocation);
                    bHasSpace = true;
            }

            return bHasSpace;
        }

        protected String GetMatchingSPBackupHistoryFile()
        {
           try
           {
                // Scans only the top level of the network share for XML files that earlier backups
                // copied there.
                DirectoryInfo dInfo = new DirectoryInfo(m_sNetworkShare);
                //Get all xml files
                FileInfo[] allFiles = dInfo.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
                //For each file , load it and check if the file has the given SP item
                foreach (FileInfo file in allFiles)
                {
                     String sFile = m_sNetworkShare + "\\" + file.Name;
                     XmlDocument document = new XmlDocument();
                     document.XmlResolver = null;
                     document.Load(sFile);
                     // The XPath below is absolute, so it searches from the document root
                     // whichever node it is called on.
                     XmlNode xmlTopNode = document.ChildNodes[1];
                     XmlNodeList compNodes = xmlTopNode.SelectNodes("/SPBackupRestoreHistory/SPHistoryObject/SPTopComponent");
                     foreach (XmlNode node in compNodes)
                     {
                         // The first file, in directory listing order, whose top component exactly
                         // matches the item path, with case counted, is used.
                         if (String.Compare(node.InnerText, m_sItemPathInFarm, false) == 0)
                         {
                             CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, 
                                 "Found matching file {0} to use for diff backup", sFile);
                             return sFile;
                         }
                     }
                }
                return "";
           }
           catch (Exception ex)
           {
                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Caught exception {0}", ex.ToString());
                // Any failure, such as an unreadable file or share, yields an empty name, so the
                // caller treats it as having no history.
                return "";
           }
        }

        protected bool CreateSubFoldersForBackup()
        { 
            // A full backup needs no earlier history, so no folders are prepared.
            if(m_nBackupLevel == (Int32)MsgDef.Msg.CVSPBackupJobType.BackupFull)
                return true;

            try 
            {

                // Get the matching SPBackup history file where the item was backed up
                String sHistorySrcFile = GetMatchingSPBackupHistoryFile();
                // Without an earlier backup of this item the differential cannot be prepared, and
                // Initialize fails.
                if(String.IsNullOrEmpty(sHistorySrcFile))
                {
                    return false;
                }


                // Copy this file to backup staging location
                String sBackupLogFile = m_sStagingLocation + "\\spbrtoc.xml";
                // The matched history file is copied into the staging folder as spbrtoc.xml before
                // the history list is read below.
                File.Copy(sHistorySrcFile, sBackupLogFile, true);

                // Create the folders that will needed for Diff job. Get the history folder names in file
                // sBackupLogFile
                SPBackupRestoreHistoryList spBackupRestoreHistoryList = GetSPBackupistoryList();
                if(null == spBackupRestoreHistoryList || spBackupRestoreHistoryList.Count <= 0)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to get the backup history for file {0} ",
                        sBackupLogFile);
                    return false;
                }

                // One folder is created per history entry. For example, entries whose
                // DirectoryName values are A and B give <staging>\A and <staging>\B.
                for (Int32 nCount = 0; nCount < spBackupRestoreHistoryList.Count; ++nCount)
                {
                    // the folder name can be obtained from sBackupLogFile
                    String sFolderPath = m_sStagingLocation + "\\" + 
                        spBackupRestoreHistoryList[nCount].DirectoryName;
                    CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "Creating folder {0}", sFolderPath);
                    CVSPUtils.CreatePath(sFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exeption. Error {0}. StackTrace {1}",
                     ex.Message, ex.StackTrace);
                ClearLastBackupRestoreError();
                this.m_lastbackuprestoreerror.MessageID = (Int32)Msg.MessageID.STIMoreInfoForSPErrors;
                this.m_lastbackuprestoreerror.AddArguments(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function collects the metadata of the item from the sharepoint DB. Called only for backup
        /// </summary>
        /// <returns>
        /// True: If item info was collected
        /// False: On failure
        /// </returns>
        protected virtual bool GetItemMetaData(out CVSPObjectInfo cvSPObjectInfo)
        {
            try
            {
                // The basic defaults come first. The SharePoint parameters below only overwrite
                // fields they actually supply.
                if (!this.GetBasicItemMetaData(out cvSPObjectInfo))
                    return false;

                if (m_spBackupRestoreItem == null)
                    return true;

                String sItem = "";
                // Each parameter is applied only when present. SPName, when given, replaces the
                // title taken from the object name.
                sItem = m_spBackupRestoreItem.Information.GetParameter("SPDescription");
                if(null != sItem)
                    cvSPObjectInfo.spDescription = sItem;

                sItem = m_spBackupRestoreItem.Information.GetParameter("SPLocation");
                if(null != sItem)
                    cvSPObjectInfo.spLocation = sItem;

                sItem = m_spBackupRestoreItem.Information.GetParameter("SPName");
                if(null != sItem)
                    cvSPObjectInfo.title = sItem;

                sItem = m_spBackupRestoreItem.Information.GetParameter("SPServer");
                if(null != sItem)
                    cvSPObjectInfo.spServer = sItem;
                
                sItem = m_spBackupRestoreItem.Information.GetParameter("SPTypeName");
                if(null != sItem)
                    cvSPObjectInfo.spTypeName = sItem;
                
                sItem = m_spBackupRestoreItem.Information.GetParameter("SPUserName");
                if(null != sItem)
                    cvSPObjectInfo.spUserName = sItem;
                
                sItem = m_spBackupRestoreItem.Information.GetParameter("WebApplicationId");
                if(null != sItem)
                    cvSPObjectInfo.spWebApplicationId = sItem;
            }
            catch (Exception ex)
            {
                // On any exception, a blank info replaces the partly filled one and the method
                // reports failure.
                cvSPObjectInfo = new CVSPObjectInfo();

                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}",
                 ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }
    }
}
