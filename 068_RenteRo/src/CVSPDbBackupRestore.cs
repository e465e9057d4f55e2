/*
 * Runs SharePoint farm backup and restore for one item at a time through SPBackupRestoreConsole,
 * and records any failure as a message id plus arguments. Initialize takes farm settings from the
 * derived class, creates a console operation and keeps its id and the farm root object.
 * RunBackupRestore then searches that root's tree for the item's full path, runs the optional
 * pre-action delegate, limits the operation to the item and runs it synchronously. Failures go
 * through GetErrorMessageFromSPXML, which keeps the console's failure message so that child items
 * can reuse it. Derived classes supply the settings and the staging location, and may override the
 * hooks that skip items or collect children.
 */
namespace RenteRo
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.Administration.Backup;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// Base class for item-level farm backup and restore; Initialize must succeed before
    /// RunBackupRestore does any work.
    /// </summary>
    public abstract class CVSPDbBackupRestore
    {
        public const string CV_SP_BACKUP_XML_FILE = "CVSPInfo.Xml";
        public const string SP_BACKUP_RESTORE_HIST_FILE = "spbrtoc.xml";
        protected const string BACKUP_OBJECT_ID = "Id";
        protected const string BACKUP_OBJECT_NAME = "Name";
        protected const string BACKUP_OBJECT_NODE = "BackupObject";
        protected const string BACKUP_OBJECT_OBJECTS = "SPBackupObjects";
        protected const string BACKUP_OBJECT_TYPE = "Type";
        protected const string BACKUP_OBJECT_BACKUP_SELECTABLE = "BackupSelectable";
        protected const string BACKUP_OBJECT_CUR_CHILD_NODE_NAME = "CurrentNodeName";
        protected const string BACKUP_ITEM_LOCATION = "Location";
        protected const string BACKUP_ITEM_WEB_APP = "WebApplication";
        protected const string BACKUP_ITEM_DB = "Database";
        protected const string BACKUP_ITEM_DB_SERVER = "DatabaseServer";
        protected const string BACKUP_ITEM_WARN_SITE = "WarningSiteCount";
        protected const string BACKUP_ITEM_MAX_SITE = "MaxSiteCount";
        protected const string BACKUP_ITEM_SKIP_CONTENT_DB = "SkipContentDBBackup";
        public const string CV_SP_FILE_MAP_XML = "FarmFileMap.Xml";
        protected const string FILE_MAP = "FileMap";
        protected const string ASCI_FILE_NAME = "AsciiFileName";
        protected const string UNICODE_FILE_NAME = "UnicodeFileName";
        /// <summary>
        /// Reads detailed errors from the staging location; it is pointed at the current item
        /// before each read.
        /// </summary>
        private CVSPDBErrorParser m_cvSPDBErrorParser = new CVSPDBErrorParser();
        protected bool m_bInitialized;
        /// <summary>
        /// Exposed read-only through ItemBackupRestoreNeeded; starts as true.
        /// </summary>
        protected bool m_bItemBackupRestoreNeeded = true;
        /// <summary>
        /// Set true after a successful run, or when IsItemBackupRestoreNeeded meets the farm root,
        /// so callers can tell the parent item's job has already succeeded.
        /// </summary>
        protected bool m_bJobSucceededForParent = false;
        /// <summary>
        /// Zero makes GetOperationtype report "Restore"; any other value makes it report "Backup".
        /// </summary>
        protected int m_nBackupLevel = 0;
        /// <summary>
        /// Items already covered, keyed by FullPath; IsItemBackupRestoreNeeded skips any path found
        /// here and treats a null map as "nothing covered yet".
        /// </summary>
        protected Dictionary<string, SPBackupRestoreObject> m_BackupRestoreChildItemsMap;
        protected System.Guid m_GuidBackupRestore;
        /// <summary>
        /// Last error as a message id with arguments; error paths fill in the operation type first,
        /// then the message text.
        /// </summary>
        protected CVSPUtilsNamespace.CMessageInfo m_lastbackuprestoreerror = new CVSPUtilsNamespace.CMessageInfo();
        protected ArrayList m_arrayRestoreOptions = null;
        /// <summary>
        /// Optional hook run after the item is found but before the operation is made active; if it
        /// returns false, the console entry is removed and the run fails.
        /// </summary>
        protected ExecPreBackupRestoreActions m_delegatePreBackupRestore = null;
        protected SPBackupRestoreObject m_spBackupRestoreItem = null;
        protected SPBackupRestoreObject m_spBackupRestoreObjectFarm;
        protected SPBackupRestoreSettings m_spBackupRestoreSettings;
        /// <summary>
        /// Holds a human-readable failure text; GetBackupRestoreErrorMsg returns it.
        /// </summary>
        protected string m_sBackupRestoreErrorMsg = "";
        /// <summary>
        /// Failure message read from the console for a parent item, kept after the console entry is
        /// removed so that its children can report the same text.
        /// </summary>
        protected string m_sConsoleFailureMessage = "";
        protected string m_sBackupRestoreFolder = "";
        protected string m_sItemPathInFarm = "";
        protected string m_sNetworkShare = "";
        protected string m_sOperationType = "";
        protected string m_sParentItemPathInFarm;
        /// <summary>
        /// Folder holding the spbr… run folders; the error parser, the history lookup and
        /// PreserveBackupRestoreFiles all read from it.
        /// </summary>
        protected string m_sStagingLocation = "";
        protected System.Xml.XmlDocument m_xmlDocumentCVData = null;

        protected CVSPDbBackupRestore()
        {
        }

        /// <summary>
        /// Builds the settings, creates the console operation and finds the farm root object; sets
        /// m_bInitialized only when all of this works.
        /// </summary>
        protected bool Initialize()
        {
            // The derived class supplies the settings; they are kept and changed again by each
            // RunBackupRestore.
            m_spBackupRestoreSettings = GetFarmSettings();
            // Naming the farm's type name as the individual item makes FindItems return the farm
            // object, which becomes the root for later searches.
            m_spBackupRestoreSettings.IndividualItem = SPFarm.Local.TypeName;
            m_spBackupRestoreSettings.IsVerbose = true;
            // Fills m_GuidBackupRestore and m_spBackupRestoreObjectFarm; on failure the last error
            // is already set and the object stays uninitialized.
            if (!GetSPBackupRestoreFarmObject(m_spBackupRestoreSettings,
                                              ref m_GuidBackupRestore,
                                              ref m_spBackupRestoreObjectFarm))
                return false;
            m_bInitialized = true;
            return true;
        }

        /// <summary>
        /// Does no cleanup; it always returns true.
        /// </summary>
        public bool Finalize()
        {
            return true;
        }

        /// <summary>
        /// Depth-first, pre-order search for the first descendant whose FullPath equals
        /// sItemFullPath; the shared bItemFound flag stops every level of the recursion once a
        /// match is set.
        /// </summary>
        protected void FindChildItemInFarm(SPBackupRestoreObject spBackupRestoreParent, String sItemFullPath,
                                           ref SPBackupRestoreObject spBackupRestoreChild, ref bool bItemFound)
        {
            // A match found by an earlier sibling's subtree ends this call at once, so no later
            // match can overwrite the result.
            if (bItemFound == true)
                return;
            try
            {
                foreach (SPBackupRestoreObject spBackupRestoreChild1 in spBackupRestoreParent.Children)
                {
                    // if item is found, return from here
                    if (bItemFound == true)
                        return;
                    // match the item full name with the one passed
                    if (spBackupRestoreChild1.FullPath == sItemFullPath)
                    {
                        // Example: with root farm → web application → content database, a search
                        // for the database path first checks the web application, finds no match,
                        // recurses into it and stops here.
                        spBackupRestoreChild = spBackupRestoreChild1;
                        bItemFound = true;
                        return;
                    }
                    // recursively do for all the children
                    if (spBackupRestoreChild1.Children.Count > 0)
                    {
                        FindChildItemInFarm(spBackupRestoreChild1, sItemFullPath,
                                            ref spBackupRestoreChild, ref bItemFound);
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the flag stays as it was, so the caller sees "not found" unless
                // a match was already recorded; the error is kept as the last error.
                CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                    "Caught Exception  {0}",
                                                    e.ToString());
                ClearLastBackupRestoreError();
                m_sBackupRestoreErrorMsg = e.Message;
                m_lastbackuprestoreerror.MessageID = 452985044;
                m_lastbackuprestoreerror.AddArguments(GetOperationtype());
                m_lastbackuprestoreerror.AddArguments(e.Message);
            }
        }

        /// <summary>
        /// Example: BackupLevel set to 2 gives "Backup"; left at its default 0 gives "Restore".
        /// </summary>
        public string GetOperationtype()
        {
            string sOpernType = "";
            if (m_nBackupLevel == 0)
                sOpernType = "Restore";
            else
                sOpernType = "Backup";
            return sOpernType;
        }

        /// <summary>
        /// Returns false when not initialized, when the item is missing, when the pre-action fails,
        /// when another operation is active, when the run fails or when an exception occurs; every
        /// failure after the item is found removes the console entry.
        /// </summary>
        public bool RunBackupRestore(String sItemPath)
        {
            CVSPUtilsNamespace.CVSPLogger.Trace(MethodBase.GetCurrentMethod().Name, "Running operation for item {0}", sItemPath);
            // Resets the kept error state, so errors from an earlier item don't mix with this one.
            ClearLastBackupRestoreError();
            m_sConsoleFailureMessage = "";
            try
            {
                bool bChildFound = false;
                m_spBackupRestoreItem = null;
                m_sItemPathInFarm = sItemPath;
                // No last error is recorded on this path, only a log entry.
                if (m_bInitialized == false)
                {
                    CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Backup/Restore operation called with initializing the object");
                    return false;
                }
                // Restores the farm-wide scope that an earlier run narrowed to a single item,
                // before the tree is searched.
                m_spBackupRestoreSettings.IndividualItem = SPFarm.Local.TypeName;
                // The search always starts at the farm root kept by Initialize, whatever item was
                // run before.
                FindChildItemInFarm(m_spBackupRestoreObjectFarm, sItemPath, ref m_spBackupRestoreItem, ref bChildFound);
                if (bChildFound == false)
                {
                    m_sBackupRestoreErrorMsg = string.Format("Could not find item {0}.", sItemPath);
                    // The removal hint is added only when m_sOperationType is exactly "Backup";
                    // the comparison is case-sensitive.
                    if (string.Compare(m_sOperationType, "Backup") == 0)
                        m_sBackupRestoreErrorMsg += " Please remove the item from the subclient contents, if it no longer exists";
                    CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                        "Could not locate item {0} in farm",
                                                        sItemPath);
                    return false;
                }

                // call pre backup and restore if it is set
                if (m_delegatePreBackupRestore != null)
                {
                    // The hook runs before SetActive, so a refused pre-action never makes the
                    // operation active.
                    if (!m_delegatePreBackupRestore())
                    {
                        SPBackupRestoreConsole.Remove(m_GuidBackupRestore);
                        return false;
                    }
                }

                // Narrows the settings and the console operation to just the found item, so its
                // siblings are left out of the run.
                m_spBackupRestoreSettings.IndividualItem = sItemPath;
                SPBackupRestoreConsole.SetOnlyBackupRestoreItem(m_GuidBackupRestore, m_spBackupRestoreItem);
                // SetActive returns false while another backup or restore holds the farm; the
                // entry is removed and the caller gets false.
                if (false == SPBackupRestoreConsole.SetActive(m_GuidBackupRestore))
                {
                    CVSPUtilsNamespace.CVSPLogger.Error(
                        MethodBase.GetCurrentMethod().Name,
                        "Another backup or restore operation is already underway. Please try later");
                    SPBackupRestoreConsole.Remove(m_GuidBackupRestore);
                    return false;
                }

                CVSPUtilsNamespace.CVSPLogger.debugLow(MethodBase.GetCurrentMethod().Name, "Item type is {0}", m_spBackupRestoreItem.IBackupRestore.GetType().Name);

                // Synchronous run; the call returns only when the item's operation has finished or
                // failed.
                if (false == SPBackupRestoreConsole.Run(m_GuidBackupRestore,
                                                        m_spBackupRestoreItem)) // not enabling async, since it causes contention in DRPg draranor
                {
                    GetErrorMessageFromSPXML(true);
                    SPBackupRestoreConsole.Remove(m_GuidBackupRestore);
                    return false;
                }
                // The console entry is removed on success and on failure; on a failed run it is
                // removed only after GetErrorMessageFromSPXML has read the failure message from it
                // and kept it for the children backed up or restored with this item.
                SPBackupRestoreConsole.Remove(m_GuidBackupRestore);
                // Lets callers learn through JobSucceededForParent that the parent item has
                // already succeeded.
                m_bJobSucceededForParent = true;
            }
            catch (Exception Ex)
            {
                CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                    "Caught Exception {0}",
                                                    Ex.Message);
                m_sBackupRestoreErrorMsg = Ex.Message;
                m_lastbackuprestoreerror.MessageID = 452985044;
                m_lastbackuprestoreerror.AddArguments(GetOperationtype());
                m_lastbackuprestoreerror.AddArguments(Ex.Message);
                // Both message arguments are appended to whatever the error already holds; the
                // clear at the start of this method keeps it to this run's failure.
                SPBackupRestoreConsole.Remove(m_GuidBackupRestore);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds m_sBackupRestoreErrorMsg, preferring the parser's detailed message and falling
        /// back to the console's failure message, then records it as the last error; the result is
        /// always true.
        /// </summary>
        protected bool GetErrorMessageFromSPXML(bool bParentItem)
        {
            // A single space marks "no detail found yet"; the length check below treats any
            // message of one character or less as empty.
            m_sBackupRestoreErrorMsg = " ";
            string sResult;
            try
            {
                m_cvSPDBErrorParser.SetItemPath(m_sItemPathInFarm);
                if (bParentItem == true)
                {
                    // Only a parent item reads the parser output; the parser is set up with the
                    // staging folder and the current operation type.
                    if (m_cvSPDBErrorParser.Initialize(m_sStagingLocation, GetOperationtype()) == true)
                        m_cvSPDBErrorParser.GetErrorFromXML(out m_sBackupRestoreErrorMsg);
                }

                //  get the response from Sp API; children read the message kept from their parent's
                //  run, whose console entry has been removed by then
                if (bParentItem == true)
                    m_sConsoleFailureMessage = SPBackupRestoreConsole.Get(m_GuidBackupRestore).FailureMessage;
                // For a child item this is the message kept from the parent's failed run, or empty
                // if the parent never failed.
                sResult = m_sConsoleFailureMessage;
                // Example: if the parser gives nothing (length 1) and the console says "Access
                // denied", the message becomes "Access denied" and the failure is logged with the
                // item's FullPath.
                if (m_sBackupRestoreErrorMsg.Length <= 1 && !string.IsNullOrEmpty(sResult))
                {
                    m_sBackupRestoreErrorMsg = sResult;
                    CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                        "Failed to execute operation for {0}, Error {1}",
                                                        m_spBackupRestoreItem.FullPath,
                                                        m_sBackupRestoreErrorMsg);
                }
            }
            catch (Exception e)
            {
                m_sBackupRestoreErrorMsg = e.Message;
                CVSPUtilsNamespace.CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name,
                                                       "Caught exception {0}, {1}",
                                                       e.Message,
                                                       e.StackTrace
                                                      );
            }
            // Earlier arguments are not cleared here; RunBackupRestore clears them at its start
            // before this method is called.
            m_lastbackuprestoreerror.MessageID = 452985044;
            m_lastbackuprestoreerror.AddArguments(GetOperationtype());
            m_lastbackuprestoreerror.AddArguments(m_sBackupRestoreErrorMsg);

            return true;
        }

        /// <summary>
        /// Reads the operation history from the staging folder; returns null both for an empty
        /// history and on an exception, and only the exception case records a last error.
        /// </summary>
        protected SPBackupRestoreHistoryList GetSPBackupistoryList()
        {
            SPBackupRestoreHistoryList spHistList = null;

            try
            {
                // The history is read from the same staging folder the error parser and
                // PreserveBackupRestoreFiles use.
                spHistList = SPBackupRestoreConsole.GetHistory(m_sStagingLocation, true);
                // A missing or empty history is logged at trace level only and leaves the last
                // error as it was.
                if ((spHistList == null) || (spHistList.Count < 1))
                {
                    CVSPUtilsNamespace.CVSPLogger.TraceLow(MethodBase.GetCurrentMethod().Name, "Backup/restore file does not contain history information under folder {0}", m_sStagingLocation);
                    return null;
                }
            }
            catch (Exception e)
            {
                CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                    "Caught exception {0}, {1}",
                                                    e.Message,
                                                    e.StackTrace
                                                   );
                ClearLastBackupRestoreError();
                m_sBackupRestoreErrorMsg = e.Message;
                m_lastbackuprestoreerror.MessageID = 452985044;
                m_lastbackuprestoreerror.AddArguments(GetOperationtype());
                m_lastbackuprestoreerror.AddArguments(e.Message);
                return null;
            }

            return spHistList;
        }

        /// <summary>
        /// Hook called for each child that GetChildItems collects; the base version returns an
        /// empty string.
        /// </summary>
        protected virtual string GetItemGroupName(SPBackupRestoreObject spBackupRestoreObject)
        {
            return string.Empty;
        }

        /// <summary>
        /// Decides whether an item still needs its own run; on return the ref object may hold the
        /// map entry that covers it.
        /// </summary>
        protected virtual bool IsItemBackupRestoreNeeded(string sItemPath, ref SPBackupRestoreObject spBackupRestoreObject)
        {
            CVSPUtilsNamespace.CVSPDBPath cvspDBPath;
            cvspDBPath = new CVSPUtilsNamespace.CVSPDBPath(sItemPath);
            // The farm root is never run as an item; meeting it counts as parent success.
            if (cvspDBPath.IsFarmRoot())
            {
                m_bJobSucceededForParent = true;
                return false;
            }
            // Paths that end in "]" are always skipped.
            if (sItemPath.EndsWith("]"))
                return false;
            // With no map of covered children, every other path needs a run, and
            // spBackupRestoreObject is left untouched.
            if (m_BackupRestoreChildItemsMap == null)
                return true;
            // TryGetValue sets the ref object to the covering entry when found and to null
            // otherwise.
            spBackupRestoreObject = null;
            if (m_BackupRestoreChildItemsMap.TryGetValue(sItemPath, out spBackupRestoreObject) == true)
            {
                CVSPUtilsNamespace.CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Item {0} was already backed up or restored", sItemPath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds each child of the parent to the map, keyed by FullPath, and recurses into
        /// grandchildren only when bRecrusive is true.
        /// </summary>
        protected virtual bool GetChildItems(SPBackupRestoreObject spBackupRestoreParent,
                                             ref Dictionary<string, SPBackupRestoreObject> backupRestoreChildItemsMap, bool bRecrusive)
        {
            try
            {
                string sItemGroupName = "";
                foreach (SPBackupRestoreObject spBackupRespFile in spBackupRestoreParent.Children)
                {
                    // Calls the overridable hook for each child before the child is added.
                    sItemGroupName = GetItemGroupName(spBackupRespFile);
                    // Dictionary.Add throws on a FullPath that is already in the map; the catch
                    // below then returns false, leaving the map with the entries added so far.
                    backupRestoreChildItemsMap.Add(spBackupRespFile.FullPath, spBackupRespFile);
                    if (bRecrusive == true)
                        GetChildItems(spBackupRespFile, ref backupRestoreChildItemsMap, true);
                }
            }
            catch (Exception e)
            {
                // The map is passed by ref and filled in place, so entries added before the
                // exception stay in it.
                CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                                                    "Caught Exception  {0}",
                                                    e.ToString());
                ClearLastBackupRestoreError();
                m_sBackupRestoreErrorMsg = e.Message;
                m_lastbackuprestoreerror.MessageID = 452985044;
                m_lastbackuprestoreerror.AddArguments(GetOperationtype());
                m_lastbackuprestoreerror.AddArguments(e.Message);
                return false;
            }
            return true;
        }

        protected abstract SPBackupRestoreSettings GetFarmSettings();

        public CVSPUtilsNamespace.CMessageInfo GetLastBackupRestoreError()
        {
            return m_lastbackuprestoreerror;
        }

        /// <summary>
        /// Resets the id to 0 and gives the error a new, empty argument list.
        /// </summary>
        public void ClearLastBackupRestoreError()
        {
            m_lastbackuprestoreerror.MessageID = 0;
            m_lastbackuprestoreerror.arguments.Clear();
            m_lastbackuprestoreerror.arguments = null;
            m_lastbackuprestoreerror.arguments = new List<string>();
        }

        public string GetBackupRestoreErrorMsg()
        {
            return m_sBackupRestoreErrorMsg;
        }

        public ArrayList RestoreOptions
        {
            set { m_arrayRestoreOptions = value; }
        }

        /// <summary>
        /// Write-only; drives GetOperationtype, which names the operation in every last-error
        /// entry.
        /// </summary>
        public int BackupLevel
        {
            set { m_nBackupLevel = value; }
        }

        public string BackupRestoreFolder
        {
            set { m_sBackupRestoreFolder = value; }
        }

        public string NetWorkShare
        {
            set { m_sNetworkShare = value; }
        }

        public bool JobSucceededForParent
        {
            get
            {
                return m_bJobSucceededForParent;
            }
        }

        public bool ItemBackupRestoreNeeded
        {
            get
            {
                return m_bItemBackupRestoreNeeded;
            }
        }

        /// <summary>
        /// The only property here with both a getter and a setter; nothing else in this class reads
        /// it.
        /// </summary>
        public string ParentItemPathInFarm
        {
            set { m_sParentItemPathInFarm = value; }
            get { return m_sParentItemPathInFarm; }
        }

        /// <summary>
        /// Creates the console operation for the given settings, then takes the first item that
        /// FindItems returns for the settings' individual item as the farm root.
        /// </summary>
        private bool GetSPBackupRestoreFarmObject(
            SPBackupRestoreSettings spBackupRestoreSettings,
            ref Guid guidBackupRestoreItem, ref SPBackupRestoreObject spBackupRestoreObject)
        {
            if (GetBackupRestoreGuid(ref spBackupRestoreSettings, ref guidBackupRestoreItem) == false)
            {
                return false;
            }
            // Initialize has set IndividualItem to the farm type name, so this looks up the farm
            // object.
            SPBackupRestoreObjectCollection collSPBackupRestoreObjects =
                SPBackupRestoreConsole.FindItems(guidBackupRestoreItem, spBackupRestoreSettings.IndividualItem);
            // An empty result is a failure with a recorded last error; the ref outputs are then
            // not updated.
            if (collSPBackupRestoreObjects.Count <= 0)
            {
                CVSPUtilsNamespace.CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to get collection of backup and restore entities in local farm");
                ClearLastBackupRestoreError();
                m_sBackupRestoreErrorMsg = "Failed to get collection of backup and restore entities in local farm";
                m_lastbackuprestoreerror.MessageID = 452985044;
                m_lastbackuprestoreerror.AddArguments(GetOperationtype());
                m_lastbackuprestoreerror.AddArguments("Failed to get collection of backup and restore entities in local farm");
                return false;
            }
            // Only the first match is used; any further matches are ignored.
            spBackupRestoreObject = collSPBackupRestoreObjects[0];
            return true;
        }

        /// <summary>
        /// Virtual so derived classes can choose how the operation id is obtained; the base version
        /// always creates a new one and returns true.
        /// </summary>
        protected virtual bool GetBackupRestoreGuid(ref SPBackupRestoreSettings spBackupRestoreSettings, ref Guid guidBackupRestoreItem)
        {
            // BugBug - SP API and PS - GetBackupRestore guid does not work for this. Need to create a new guid all the time.
            guidBackupRestoreItem = SPBackupRestoreConsole.CreateBackupRestore(spBackupRestoreSettings);
            return true;
        }

        /// <summary>
        /// Copies the spbackup.* and spRestore.* files of the most recent run folder into the
        /// parent of m_sBackupRestoreFolder, adding a component suffix to each name; on an
        /// exception it sets the error message and returns false.
        /// </summary>
        public virtual bool PreserveBackupRestoreFiles(string sLocationForItem, string sComponentName)
        {
            try
            {
                string sComponentAbvName = "";
                // With a component name, the suffix comes from its ASCII child name joined with
                // "_"; with an empty name, the suffix is taken from the first file found.
                if (sComponentName.Length > 0)
                {
                    CVSPUtilsNamespace.CVSPDBPath cvSPDbItem;
                    cvSPDbItem = new CVSPUtilsNamespace.CVSPDBPath(sComponentName);
                    sComponentAbvName = cvSPDbItem.GetChildNameAscii("_");
                }
                // Copies land in the folder that contains the backup/restore folder, not in the
                // folder itself.
                string sFileNameCopy = System.IO.Directory.GetParent(m_sBackupRestoreFolder).FullName;
                string sDestFlleName = "";

                // We have all the spbrxxxxx folder, needs to go through them and find the entire 
                System.IO.DirectoryInfo dirInfoStagingLoc = new DirectoryInfo(m_sStagingLocation);
                System.IO.DirectoryInfo[] dirArray = dirInfoStagingLoc.GetDirectories();

                // Starts at "spbr0000", so a staging folder with no run folder that sorts above it
                // leaves "spbr0000" as the choice.
                string sLatestFolderLoc = "spbr0000";
                foreach (System.IO.DirectoryInfo dirInfo in dirArray)
                {
                    // Case-insensitive string ordering; example: of spbr0000, spbr0001 and
                    // spbr0003, spbr0003 is chosen.
                    if (string.Compare(sLatestFolderLoc, dirInfo.Name, true) < 0)
                        sLatestFolderLoc = dirInfo.Name;
                }
                // All copying comes from this one run folder and its subfolders.
                dirInfoStagingLoc = new DirectoryInfo(m_sStagingLocation + "\\" + sLatestFolderLoc);
                System.IO.FileInfo[] dbFileInfoAll;
                // Searches every subfolder, so files at any depth under the run folder are copied.
                dbFileInfoAll = dirInfoStagingLoc.GetFiles("spbackup.*", SearchOption.AllDirectories);
                foreach (System.IO.FileInfo fileInfo in dbFileInfoAll)
                {
                    // The first file's grandparent folder name becomes the suffix, and it then
                    // stays the same for every later file, including the spRestore files.
                    if (sComponentAbvName.Length == 0)
                        sComponentAbvName = fileInfo.Directory.Parent.Name;
                    // Example: spbackup.log with suffix "X" becomes "spbackup.log_X" in the parent
                    // folder, replacing any file of that name.
                    sDestFlleName = sFileNameCopy + "\\" + fileInfo.Name + "_" + sComponentAbvName;
                    System.IO.File.Copy(fileInfo.FullName, sDestFlleName, true);
                }

                dbFileInfoAll = null;
                dirInfoStagingLoc = new DirectoryInfo(m_sStagingLocation + "\\" + sLatestFolderLoc);
                // The same run folder is searched again, this time for restore files, using the
                // suffix already chosen.
                dbFileInfoAll = dirInfoStagingLoc.GetFiles("spRestore.*", SearchOption.AllDirectories);
                foreach (System.IO.FileInfo fileInfo in dbFileInfoAll)
                {
                    if (sComponentAbvName.Length == 0)
                        sComponentAbvName = fileInfo.Directory.Parent.Name;

                    sDestFlleName = sFileNameCopy + "\\" + fileInfo.Name + "_" + sComponentAbvName;
                    System.IO.File.Copy(fileInfo.FullName, sDestFlleName, true);
                }
            }
            catch (Exception e)
            {
                CVSPUtilsNamespace.CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name,
                                                        "Caught Exception  {0}",
                                                        e.ToString());
                m_sBackupRestoreErrorMsg = e.Message;
                return false;
            }
            return true;
        }
    }
}
