using System;
using System.Linq;
using System.Xml;
using System.Threading;
using System.Collections.Generic;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;
using DalriNia;
using EVGuiMsg;
using XmlManagedMsg;
namespace RenteRo
{
    /// <summary>
    /// This class extends the base class MileRel and provides the implementation of the Abstract methods to provide SharePoint DB backup and restore.
    /// </summary>
    public class GarreVex : MileRel
    {
        #region Enum Definations
        /// <summary>
        /// Enum specifying the mode of operation
        /// </summary>
        private enum GarreVexMode
        {
            INVALID,
            BACKUP,
            RESTORE
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// Member variable to hold the DB scanner object.
        /// </summary>
        protected CVSPDBScanner m_spDbScanner;

        /// <summary>
        ///  This object holds the CVSPDBBackup object
        /// </summary>
        protected CVSPDBBackup m_cvSPDBBackupItem = null;

        /// <summary>
        /// Member variable to hold the CVSPDBStagedFilesHandler object.
        /// </summary>
        CVSPDBStagedFilesHandler m_cvspdbStagedFilesHandler = new CVSPDBStagedFilesHandler();

        /// <summary>
        /// Lock object for accessing the backup Items map.
        /// </summary>
        private object m_backupItemMapLock = new object();

        /// <summary>
        /// Holds the Map of backup items (db path - spName) to info
        /// </summary>
        private Dictionary<string, CVSPBackupDbItemInfo> m_backupItemMap = new Dictionary<string, CVSPBackupDbItemInfo>();

        /// <summary>
        /// This object holds the CVSPDBRestore object
        /// </summary>
        protected CVSPDBRestore m_cvSPDBRestore = null;

        /// <summary>
        /// Holds the staged files writer for restore.
        /// </summary>
        RALNEREXStageFilesWriter m_cvSPStageFilesWriter;

        /// <summary>
        /// Lock object for accessing the restore item DB RALNEREXStageFilesWriter map.
        /// </summary>
        private object m_restoreItemMapLock = new object();

        /// <summary>
        /// Holds the Map of restore items (db path - RALNEREXStageFilesWriter.)
        /// </summary>
        private Dictionary<string, RALNEREXStageFilesWriter> m_restoreItemMap = new Dictionary<string, RALNEREXStageFilesWriter>();

        /// <summary>
        /// This object holds the path of the currently open backup item.
        /// </summary>
        CVSPDBPath m_spDBPathCurrentItem = null;

        /// <summary>
        /// Holds the desired mode of operation.
        /// </summary>
        private GarreVexMode m_dbServermode = GarreVexMode.INVALID;

        private Boolean m_bCheckForDeletedContent = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GarreVex()
        {
            m_spDbScanner = new CVSPDBScanner();
        }
        #endregion

        #region MileRel Abstract Method Implementations

        public override bool CleanUp()
        {
            String CVStageDir = GetNetworkShareDir();

            CVSPLogger.Debug("Cleanup", "CleanUp Initialized Successfully {0} ", GetNetworkShareDir());
            if (CVSPUtils.GetKeepStagedFiles() == false)
                CVSPUtils.CleanStagedFolder(CVStageDir, ".cvf");
            return true;
        }

        /// <summary>
        /// This method initializes the server.
        /// </summary>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool Initialize()
        {
            CVSPLogger.Trace("Initialize", "GarreVex Initialized Successfully");
            return true;
        }

        /// <summary>
        /// This method initializes scanning of the content defined by cvsharepointpathxml.
        /// </summary>
        /// <param name="spPathXml">Serialized XML string defining the content to be scanned.</param>
        /// <param name="scanHandle">OUT PARAM.On success, holds the handle to a scan iterator. By which the scan Iterator is uniquely identified.</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool Scan(String spPathXml, out object scanHandle)
        {
            scanHandle = null;
            String sContentPath = GetContentPath(spPathXml);

            try
            {

                ClearLastError();
                
                if (m_bCheckForDeletedContent == false)
                {
                    if (GetScanLevel() == CVSPBrowseLevel.COMBINED_DB_LEVEL) 
                        m_spDbScanner.SqlOnRemoteServer = GetProperty("sqlDBOnRemoteServer", true);

                    if (CVSPDBPath.IsPathValid(sContentPath) == false)
                    {
                        CVSPLogger.Error("Scan", "Please reconfigure subclient content, path {0} is not of a valid format", sContentPath);
                        SetLastError("Please reconfigure subclient contents. Subclient contents configured from older Welmelix release are not supported.");
                        SetMessageId(452985051);
                        return false;
                    }
                }

                CVSPDBPath sPDbPath = new CVSPDBPath(sContentPath);
                if (!m_spDbScanner.Scan(sPDbPath, out scanHandle))
                {
                    SetLastError(m_spDbScanner.GetLastDBError());
                    SetServerLastError(m_spDbScanner.GetLastDBScannerError());
                    return false;
                }

                return true;
            }
            catch (System.UnauthorizedAccessException e)
            {
                CVSPLogger.Error("Scan", "Exception - {0}", e.ToString());
                SetLastError("Current user has insufficient privileges.");
                SetMessageId(452985035);
                Addarguments(e.Message);
                return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error("Scan", "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED);
                Addarguments(ex.Message);
                return false;
            }
        }

        public override bool GetNextForScan(object scanHandle, out string spPathStr)
        {
            spPathStr = "";

            try
            {
                if (scanHandle == null)
                {
                    return false;
                }

                CVSPDBPath spDBPath;
                String sDBPathRelative;

                bool returnStatus = m_spDbScanner.GetNext(scanHandle, out spDBPath, out sDBPathRelative);
                if (returnStatus == false)
                {
                    return false;
                }

                spPathStr = FillSharePointItem(spDBPath.GetSPPath(), sDBPathRelative);

                //Outside the combined DB level, items ending with "]" are skipped.
                if (GetScanLevel() != CVSPBrowseLevel.COMBINED_DB_LEVEL)
                {
                    // A path ending in "]" is not returned outside the combined DB level; the
                    // method recurses to the next scan result instead, so a long run of such items
                    // deepens the call stack by one frame each.
                    if (spDBPath.GetSPPath().EndsWith("]"))
                        return GetNextForScan(scanHandle, out spPathStr);
                }
            }
            catch (Exception svEx)
            {
                CVSPLogger.Error("GetNextForScan", "Exception - {0}", svEx.ToString());
                SetLastError(svEx.Message);
                Addarguments(svEx.Message);
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED);
                return false;
            }
            return true;
        }

        public override bool CheckIfObjectExists(String spPathXml)
        {
            ClearLastError();
            String sContentPath = GetContentPath(spPathXml);
            CVSPDBPath sPDbPath = new CVSPDBPath(sContentPath);

            if (sPDbPath.IsFarmRoot())
                return true;

            // A path that fails validation is reported as existing rather than deleted, as is the
            // farm root above.
            if (CVSPDBPath.IsPathValid(sContentPath) == false)
                return true;

            String xpath = sPDbPath.GetXmlPath();
            // Setting this flag makes Scan skip the remote-server property and the path format
            // check, so the "\MB" filter below is accepted; it is reset before returning.
            m_bCheckForDeletedContent = true;
            Object scanHandle;
            Boolean bFound = true;

            // Both arguments are "\MB", which GetContentPath returns unchanged, so the scan covers
            // the whole tree and the lookup below is done against the full scanned XML.
            string filterXML = FillSharePointItem("\\MB", "\\MB");

            if (Scan(filterXML, out scanHandle) == true)
            {
                XmlDocument xmlScanedResults = m_spDbScanner.xmlScanedResults;

                XmlNode node = null;
                try
                {
                    node = xmlScanedResults.SelectSingleNode(xpath);
                    if (node == null)
                        bFound = false;
                }
                catch (Exception)
                {
                        CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Could not find path {0}", xpath);
                        bFound = false;

                }
            }
            // The scanner handle is dropped so this existence check leaves no open iterator
            // behind, whether or not the scan succeeded.
            m_spDbScanner.DBcannerHandle = null;
            m_bCheckForDeletedContent = false;
            // Stays true when Scan itself fails, so a failed scan never reports the object as
            // missing.
            return bFound;

        }


        #region Backup APIs

        /// <summary>
        /// This method initializes the backup and also allows streaming out of objects that can be considered as pre-requisites to the backup i.e. header file, CA Catalogs. This call is guranteed to be executed before the very first open call.
        /// </summary>
        /// <param name="spPathXml">Serialized XML string defining the content to be streamed out as pre-requisite.</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool PreBackup(String spPathXml)
        {
            String sContentPath = GetContentPath(spPathXml);

            String sBackupItemVirtualPath;
            try
            {
                CVSPDBPath sPDBPath = new CVSPDBPath(sContentPath);
                ClearLastError();
                String sStagingLocation = sPDBPath.GenerateStagingLocation(GetNetworkShareDir());
                if (m_cvSPDBBackupItem == null)
                    m_cvSPDBBackupItem = new CVSPDBBackup();

                String SPDbPath = sPDBPath.GetFarmPath();

                
                m_cvSPDBBackupItem.SqlOnRemoteServer = GetProperty("sqlDBOnRemoteServer", true);
                m_cvSPDBBackupItem.BackupLevel = GetProperty("BackupMethod", 1);
                m_cvSPDBBackupItem.BackupRestoreFolder = GetStagingDir();
                m_cvSPDBBackupItem.NetWorkShare = GetNetworkShareDir();
                bool bRetVal = m_cvSPDBBackupItem.Initialize(sStagingLocation, SPDbPath);
                if(bRetVal == false)
                {
                    CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Backup initialization failed");
                    SetServerLastError(m_cvSPDBBackupItem.GetLastBackupRestoreError());
                    return false;
                }

                bool retStatus = m_cvSPDBBackupItem.BackupDbItem(out sBackupItemVirtualPath);

                // Staged files are preserved before the return status is checked, so they are kept
                // even when BackupDbItem fails.
                if (m_cvSPDBBackupItem.ItemBackupRestoreNeeded == true)
                {
                    m_cvSPDBBackupItem.PreserveBackupRestoreFiles("", SPDbPath);
                }

                if (retStatus == false)
                {
                    ClearLastServerError();
                    SetLastError(m_cvSPDBBackupItem.GetBackupRestoreErrorMsg());
                    SetServerLastError(m_cvSPDBBackupItem.GetLastBackupRestoreError());
                    return false;
                }

                //Add the item to the backup items map
                CVSPBackupDbItemInfo cvSPBackupDbItemInfo = default(CVSPBackupDbItemInfo);
                cvSPBackupDbItemInfo.cvSPObjectInfo = m_cvSPDBBackupItem.cvSPObjectInfo;
                cvSPBackupDbItemInfo.bGetNextForBackupInvoked = false;
                cvSPBackupDbItemInfo.sStagingFolderPath = sStagingLocation;
                cvSPBackupDbItemInfo.sStagingSubFolderPath = sBackupItemVirtualPath;
                // The key is the XML path, and Dictionary.Add throws on a duplicate, so a second
                // PreBackup of the same path before PostBackup lands in the generic exception
                // handler.
                AddBkpItemToMap(sPDBPath, cvSPBackupDbItemInfo);
            }
            catch (ThreadAbortException exThread)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Thread Abort Exception - {0}", exThread.ExceptionState);
                SetLastError(exThread.Message);
                Addarguments(exThread.Message);
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED);
                // ResetAbort cancels the abort so the thread survives and the failure is reported
                // as a normal false return.
                Thread.ResetAbort();
                return false;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED);
                return false;
            }
            return true;
        }

        public override bool Backup(String spPathXml)
        {
            string METHOD_NAME = System.Reflection.MethodBase.GetCurrentMethod().Name;
            String sContentPath = GetContentPath(spPathXml);

            ClearLastError();

            try
            {
                // Only records the current path; the database backup itself already ran in
                // PreBackup, and OpenForBackup looks up the map with this path.
                m_spDBPathCurrentItem = new CVSPDBPath(sContentPath);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(METHOD_NAME, "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                Addarguments(GetStagingDir());
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED_TO_BACKUP_COMPONENT);
                return false;
            }

        }

        /// <summary>
        /// This method initializes streaming out of an individual object.
        /// </summary>
        /// <param name="spPathStr">String defining the SharePointPath of the object to be backed up.</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool OpenForBackup(String spPathStr)
        {
            String METHOD_NAME = System.Reflection.MethodBase.GetCurrentMethod().Name;
            CVSPLogger.DebugLow(METHOD_NAME, "Opening {0}", spPathStr);

            CVSPDBPath sPDBPath = new CVSPDBPath(spPathStr);

            CVSPBackupDbItemInfo cvSPBackupDbItemInfo;
            // The lookup uses the path set by Backup, not spPathStr; on success the current path
            // is then replaced with spPathStr, so later calls key on the opened item.
            if (GetBkpItemFromMap(m_spDBPathCurrentItem, out cvSPBackupDbItemInfo) == false)
            {
                CVSPLogger.Error(METHOD_NAME, "There is no backup for {0}", spPathStr);
                return false;
            }

            m_cvspdbStagedFilesHandler.BufferType = CVSPBufferType.BUFFER_TYPE_CONTENT;
            // An empty sub-folder path means the item's data is held by its parent, so only a
            // virtual-path buffer is served and no files are opened; the mode is also left
            // unchanged, so Close does nothing for this item.
            if (cvSPBackupDbItemInfo.sStagingSubFolderPath.Length == 0)
            {
                m_cvspdbStagedFilesHandler.BufferType = CVSPBufferType.BUFFER_TYPE_VIRTUAL_PATH;
                CVSPLogger.DebugLow(METHOD_NAME, "Data for Item {0} is linked to its parent", sPDBPath.GetFarmPath());
                return true;
            }

            List<string> fileList;
            if (m_cvspdbStagedFilesHandler.GetFileList(cvSPBackupDbItemInfo.sStagingFolderPath, FileExtension.DATA_FILE_EXTENSION, out fileList) == false)
            {
                return false;
            }

            if (m_cvspdbStagedFilesHandler.Open(fileList) == false)
            {
                return false;
            }
            m_spDBPathCurrentItem = sPDBPath; //Replace with the current path
            m_dbServermode = GarreVexMode.BACKUP;
            return true;
        }

        public override bool GetNextForBackup(out String spPath, out CVSPObjectInfo cvSPObjectInfo)
        {
            String METHOD_NAME = System.Reflection.MethodBase.GetCurrentMethod().Name;
            ClearLastError();
            spPath = "";
            cvSPObjectInfo = new CVSPObjectInfo();

            CVSPBackupDbItemInfo cvSPBackupDbItemInfo;
            if (GetBkpItemFromMap(m_spDBPathCurrentItem, out cvSPBackupDbItemInfo) == false)
            {
                CVSPLogger.Error(METHOD_NAME, "There is no backup for {0}", m_spDBPathCurrentItem.GetSPPath());
                return false;
            }

            // The flag makes this a one-shot iterator per item: the first call returns the single
            // object, every later call returns false to end the loop.
            if (cvSPBackupDbItemInfo.bGetNextForBackupInvoked == true)
                return false;

            // The info is a value copied out of the map, so the changed flag must be written back
            // or the next call would return the item again.
            cvSPBackupDbItemInfo.bGetNextForBackupInvoked = true;
            if (UpdateBkpItemMap(m_spDBPathCurrentItem, cvSPBackupDbItemInfo) == false)
            {
                CVSPLogger.Error(METHOD_NAME, "Failed to update backup map for item {0}", m_spDBPathCurrentItem.GetSPPath());
                return false;
            }
            // all objects are backed up with one call, so to tell the caller that backup is finished we always return false for second call
            spPath = m_spDBPathCurrentItem.GetSPPath();
            cvSPObjectInfo = cvSPBackupDbItemInfo.cvSPObjectInfo;
            return true;
        }


        /// <summary>
        /// This method performs any cleanup and finalization activity required for a particular content once the backup has finished.
        /// </summary>
        /// <param name="spPathXml">Serialized XML string defining the content that is being backed up.</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool PostBackup(String spPathXml)
        {
            String METHOD_NAME = System.Reflection.MethodBase.GetCurrentMethod().Name;
            String sContentPath = GetContentPath(spPathXml);
            CVSPBackupDbItemInfo cvSPBackupDbItemInfo;

            ClearLastError();

            try
            {
                //Perform finalization activities if required.
                m_cvSPDBBackupItem.Finalize();

                if (GetBkpItemFromMap(m_spDBPathCurrentItem, out cvSPBackupDbItemInfo) == false)
                {
                    CVSPLogger.Error(METHOD_NAME, "There is no backup for {0}", sContentPath);
                    return false;
                }

                if (GetKeepFiles() == false)
                    m_cvspdbStagedFilesHandler.Cleanup(cvSPBackupDbItemInfo.sStagingFolderPath);

                // Removing the entry lets the same path be backed up again without a duplicate-key
                // exception from AddBkpItemToMap.
                RemoveBkpItemFromMap(m_spDBPathCurrentItem);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(METHOD_NAME, "Exception - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_BACKUP_FAILED);
                return false;
            }
        }
        #endregion

        #region Restore APIs

        /// <summary>
        /// This method initializes the restore of a SharePoint content and also optionally allows to perform pre-restore activities as required.
        /// </summary>
        /// <param name="spPath">String defining the SharePoint path of the content to be restored.</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool PreRestore(String spPath)
        {
            CVSPDBPath sPDBPath = new CVSPDBPath(spPath);
            ClearLastError();
            return true;
        }
        
        public override bool Restore(String spPath)
        {
            return true;
        }


        /// <summary>
        /// This method initializes restore of an individual SharePoint object.
        /// </summary>
        /// <param name="spPathStr">String defining the SharePoint path of the SharePoint object to be restored.</param>
        /// <returns>>True on success, false on error/failure.</returns>
        public override bool OpenForRestore(String spPathStr)
        {
            try
            {
                CVSPLogger.debugLow("Opening {0}", spPathStr);

                CVSPDBPath sPDBPath = new CVSPDBPath(spPathStr);

                //Form the SPContent DB path
                String SPDbPath = sPDBPath.GetFarmPath();

                //Attempt to get the stage file writer corresponding to this path if any.
                m_cvSPStageFilesWriter = GetStagedFilesWriterFromMap(sPDBPath);

                // Writers are kept per farm path for the whole restore, so reopening a path
                // appends to the same staging location instead of creating a second writer.
                if (m_cvSPStageFilesWriter == null)
                {
                    //First time we have been called to open this path.
                    string sStagingLocation = sPDBPath.GenerateStagingLocation(GetNetworkShareDir());
                    m_cvSPStageFilesWriter = new RALNEREXStageFilesWriter(sStagingLocation);
                    AddStagedFilesWriterToMap(sPDBPath, m_cvSPStageFilesWriter);
                }

                //Replace with the current path
                m_spDBPathCurrentItem = sPDBPath;
                m_dbServermode = GarreVexMode.RESTORE;
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception opening for restore - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_RESTORE_OPEN_ERROR);
                return false;
            }
        }

        /// <summary>
        /// This method allows to perform post-restore activities as required.
        /// </summary>
        /// <param name="spDestPathStr">String defining the SharePoint path where the SharePoint content has been restored.</param>
        /// <returns></returns>
        public override bool PostRestore(String spDestPathStr)
        {
            if (m_cvSPDBRestore == null)
                m_cvSPDBRestore = new CVSPDBRestore();

            // Case-insensitive comparison against the enum name; any other option string means no
            // overwrite.
            bool overWriteOptions = (0 == string.Compare(CVSPRestoreOptionType.OVERWRITE.ToString(), GetRestoreOption(), true));

            CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Overwrite [{0}]", overWriteOptions);
            m_cvSPDBRestore.m_bOverwrite = overWriteOptions;

            m_cvSPDBRestore.BackupRestoreFolder = GetStagingDir();
            m_cvSPDBRestore.NetWorkShare = GetNetworkShareDir();

            // All databases are restored here, in one pass after every item has been streamed to
            // staging through Write.
            m_totalobjectstoberestored = m_restoreItemMap.Keys.Count();

            foreach(string sContentPath in m_restoreItemMap.Keys)
            {
                String sStagingLocation = m_restoreItemMap[sContentPath].GetStagedLocation();
                CVSPDBPath sPDBPath = new CVSPDBPath(sContentPath);

                //Form the SPContent DB path
                String SPDbPath = sPDBPath.GetFarmPath();

                    m_cvSPDBRestore.RestoreSelectedItems = GetPropertyList("RestoreSelectedItems");
                CVSPLogger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name, "Processing {0} from location {1}", sContentPath, sStagingLocation);

                    // An initialization failure aborts the loop and returns false, leaving later
                    // items unrestored, while a failed RestoreDbItem below only reports that item
                    // and continues.
                    bool bRetResult = m_cvSPDBRestore.Initialize(sStagingLocation, SPDbPath);
                    if (bRetResult == false)
                {
                    CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Restore initialization failed");
                        OnRestoreObjectFailed(sPDBPath.GetSPPath(), m_cvSPDBRestore.GetBackupRestoreErrorMsg());
                    Addarguments("");
                    SetMessageId(CVSPErrorDefs.SP_RESTORE_OPEN_ERROR);
                    return false;
                }

                m_cvSPDBRestore.RestoreOptions = GetPropertyList("RestoreOptionsXML");
                    bool bRestoreStatus = m_cvSPDBRestore.RestoreDbItem();

                    // Staged files are preserved whatever the restore result was.
                    m_cvSPDBRestore.PreserveBackupRestoreFiles("", sPDBPath.GetFarmPath());

                if (bRestoreStatus == false)
                    {
                        OnRestoreObjectFailed(sPDBPath.GetSPPath(), m_cvSPDBRestore.GetBackupRestoreErrorMsg());
                        SetServerLastError(m_cvSPDBRestore.GetLastBackupRestoreError());

                }
                else
                    {
                        m_objectsrestored += 1;
                        OnRestoreObjectSucceeded(sPDBPath.GetSPPath());
                }

            }
                // Returns true even when individual databases failed; those failures are reported
                // per item through OnRestoreObjectFailed.
                return true;
           

        }

        /// <summary>
        /// This method reads an individual SharePoint object, which was opened for restore using OpenForRestore call.
        /// </summary>
        /// <param name="nBufferType">OUT PARAM. On success holds the type of buffer read. E.g. METADATA or DATA. Type of buffer reqd for future backwards compatibility.</param>
        /// <param name="sBufferName">OUT PARAM. On success, buffer name</param>
        /// <param name="nBufferSize">OUT PARAM. On success, buffer size read</param>
        /// <param name="byteArrayBuffer">OUT PARAM. On success, buffer to restore</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool Read(out int nBufferType, out string sBufferName, out int nBufferSize, out byte[] byteArrayBuffer)
        {
            nBufferType = 0;
            sBufferName = "";
            nBufferSize = 0;
            byteArrayBuffer = null;

            try
            {
                // A fresh buffer of the default I/O size is allocated per call; nBufferSize tells
                // the caller how much of it holds data.
                byteArrayBuffer = new byte[CVSPConstants.CV_COMPUTE_DEFAULT_IO_SIZE];
                if (m_cvspdbStagedFilesHandler.Read(out nBufferType, out sBufferName, out nBufferSize, ref byteArrayBuffer) == false)
                        return false;
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception reading - {0}", ex.ToString());
                Addarguments(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_RESTORE_FAILED_READ_WRITE_ERROR);
                return false;
            }
        }

        /// <summary>
        /// This method writes an individual SharePoint object, which was opened for restore using OpenForRestore call.
        /// </summary>
        /// <param name="bufferType">IN PARAM. Type of buffer being written. METADATA or DATA</param>
        /// <param name="bufferName">IN PARAM. Buffer name</param>
        /// <param name="bufferSize">IN PARAM. Buffer size</param>
        /// <param name="buffer">IN PARAM. Buffer</param>
        /// <returns>True on success, false on error/failure.</returns>
        public override bool Write(int bufferType, string bufferName, int bufferSize, byte[] buffer)
        {
            try
            {
                // Open is called with the buffer name on every write, so one opened item can
                // spread its buffers over several staged files.
                if (m_cvSPStageFilesWriter.Open(bufferName) == false)
                    return false;

                if (m_cvSPStageFilesWriter.Write((CVSPBufferType)bufferType, bufferName, bufferSize, buffer) == false)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exception writing - {0}", ex.ToString());
                SetLastError(ex.Message);
                Addarguments(ex.Message);
                SetMessageId(CVSPErrorDefs.SP_RESTORE_OPEN_ERROR);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Obtains the content path to be backed up. The implementation must decide what needs to be done and return the path.
        /// </summary>
        /// <param name="spPathXml">Serialized XML string defining the complete DB path.</param>
        /// <returns>String defining the DB path to be backed up.</returns>
        public override string GetContentPath(string spPathXml)
        {
            String sContentPath = "";
            try
            {
                // "\MB" is passed through as-is because it is a filter marker, not serialized XML.
                if (spPathXml == "\\MB")
                    return "\\MB";

                SharePointItem sharePointItem = new SharePointItem();
                sharePointItem = (SharePointItem)XMLDecoder.ReadXml(spPathXml, sharePointItem);
                sContentPath = sharePointItem.contentPath;
            }
            catch (Exception e)
            {
                // On a parse failure the empty path is returned; callers then build a CVSPDBPath
                // from it.
                CVSPLogger.Error("GetContentPath", "Exception Getting ContentPath - {0}", e.Message);
            }

            return sContentPath;
        }

        /// <summary>
        /// This method fills up objectInfo struct we are passing
        /// to CV from here..
        /// </summary>
        /// <param name="spPath">Serialized XML string defining the objects name</param>
        /// <param name="relativePath">Serialized XML string defining the objets path</param>
        /// <returns></returns>
        private String FillSharePointItem(String spPath, String relativePath)
        {
            String retXml = "";
            try
            {
                // make sure that we are not sending any empty strings down
                if (String.IsNullOrEmpty(relativePath))
                    return retXml;

                SharePointItem sharePointItem = new SharePointItem();
                sharePointItem.contentPath = spPath;
                sharePointItem.relativePath = relativePath;
                retXml = XMLEncoder.encode(sharePointItem);
            }
            catch (Exception ex)
            {
                CVSPLogger.Error("FillSharePointItem", "Exception serializing to Xml Message - {0}", ex.Message);
            }
            return retXml;
        }


        /// <summary>
        /// This method closes the read or write file opened by the corresponding open call.
        /// </summary>
        /// <returns>True on  success and false on failure</returns>
        public override bool Close()
        {
            // The mode is set only by a successful open; in INVALID mode nothing is closed.
            switch (m_dbServermode)
            {
                case GarreVexMode.BACKUP:
                    m_cvspdbStagedFilesHandler.Close();
                    break;

                case GarreVexMode.RESTORE:
                    m_cvSPStageFilesWriter.Close();
                    break;
            }

            return true;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// This method attempts to get the RALNEREXStageFilesWriter corresponding to a cvSPPath. 
        /// The RALNEREXStageFilesWriter will be null if this call is being made first time for this path.
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        /// <returns>Returns RALNEREXStageFilesWriter if one exists corresponding to this path.</returns>
        private RALNEREXStageFilesWriter GetStagedFilesWriterFromMap(CVSPDBPath cvSPDBPath)
        {
            RALNEREXStageFilesWriter cvSPStageFilesWriter = null;

            // Restore writers are keyed by farm path, while backup items are keyed by XML path.
            String sKeyPath = cvSPDBPath.GetFarmPath();

            lock (m_restoreItemMapLock)
            {
                m_restoreItemMap.TryGetValue(sKeyPath, out cvSPStageFilesWriter);
            }

            return cvSPStageFilesWriter;
        }

        /// <summary>
        /// This method will add a RALNEREXStageFilesWriter to the map of such objects.
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        private void AddStagedFilesWriterToMap(CVSPDBPath cvSPDBPath, RALNEREXStageFilesWriter cvSPStageFilesWriter)
        {
            String sKeyPath = cvSPDBPath.GetFarmPath();

            lock (m_restoreItemMapLock)
            {
                // Throws on a duplicate key; OpenForRestore checks for an existing writer first,
                // but that check and this add are not done under a single lock.
                m_restoreItemMap.Add(sKeyPath, cvSPStageFilesWriter);
            }
        }

        /// <summary>
        /// This method will add a backup item to the map of such objects.
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        private void AddBkpItemToMap(CVSPDBPath cvSPDBPath, CVSPBackupDbItemInfo cvSPBackupDbItemInfo)
        {
            String sKeyPath = cvSPDBPath.GetXmlPath();

            lock (m_backupItemMapLock)
            {
                m_backupItemMap.Add(sKeyPath, cvSPBackupDbItemInfo);
            }
        }

        /// <summary>
        /// This method will remove a backup item from the map
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        private void RemoveBkpItemFromMap(CVSPDBPath cvSPDBPath)
        {
            String sKeyPath = cvSPDBPath.GetXmlPath();
            lock (m_backupItemMapLock)
            {
                m_backupItemMap.Remove(sKeyPath);
            }
        }

        /// <summary>
        /// This method will get info of a backup item from the map
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        /// <param name="cvSPBackupDbItemInfo"></param>
        /// <returns></returns>
        private bool GetBkpItemFromMap(CVSPDBPath cvSPDBPath, out CVSPBackupDbItemInfo cvSPBackupDbItemInfo)
        {
            bool status = false;
            String sKeyPath = cvSPDBPath.GetXmlPath();
            lock (m_backupItemMapLock)
            {
                if (m_backupItemMap.TryGetValue(sKeyPath, out cvSPBackupDbItemInfo) == true)
                {
                    status = true;
                }
            }
            return status;
        }


        /// <summary>
        /// This method will update a backup item to the map of such objects.
        /// </summary>
        /// <param name="cvSPDBPath"></param>
        /// <returns>True on success, false on error/failure.</returns>
        private bool UpdateBkpItemMap(CVSPDBPath cvSPDBPath, CVSPBackupDbItemInfo cvSPBackupDbItemInfo)
        {
            String sKeyPath = cvSPDBPath.GetXmlPath();

            lock (m_backupItemMapLock)
            {
                // The indexer adds the entry when the key is missing, so this always returns true.
                m_backupItemMap[sKeyPath] = cvSPBackupDbItemInfo;
            }
            
            return true;
        }
        #endregion

    }
}
