using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;

using System.Xml;
using System.IO;

using CommonMsg;
using System.Xml.Serialization;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;
using XmlManagedMsg;
using TMMsgMsg;

using CVSPManagedLibNameSpace;

namespace RenteRo
{
    /// <summary>
    /// This class contains functions to restore Content Databases to SharePoint
    /// </summary>
    public class CVSPDBRestore : CVSPDbBackupRestore
    {
        /// <summary>
        /// Similar to SPRestoreSettings from MOSS backup
        /// </summary>
        protected Microsoft.SharePoint.Administration.Backup.SPRestoreSettings m_spRestoreSettings;

        /// <summary>
        /// The list of items that were selected by the user
        /// </summary>
        protected ArrayList  m_arrayRestoreSelectedItems;

        /// <summary>
        /// The list of items that were selected by the user
        /// </summary>
        public ArrayList RestoreSelectedItems
        {
            set
            {
                m_arrayRestoreSelectedItems = value;
            }
        }

        /// <summary>
        /// Overwrite actual databases
        /// </summary>
        public bool m_bOverwrite=false;

        /// <summary>
        /// Indicates whether this item was selected by the user
        /// </summary>
        private bool m_bItemSelectedByUserForRestore = true;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CVSPDBRestore()
        {

        }

        public CVSPDBRestore(string sRestoreLocation) 
        {
            m_sStagingLocation = sRestoreLocation;
        }

        /// <summary>
        /// Initialize the restore settings for the item
        /// </summary>
        /// <param name="sStagingLocation">The staging location of the backup data</param>
        /// <param name="sItemPath">The path of the item to restore</param>
        /// <returns></returns>
        public bool Initialize(string sStagingLocation,string sItemPath)
        {
            m_sStagingLocation = sStagingLocation;
            m_sItemPathInFarm = sItemPath;
            m_sOperationType = "Restore";

            // The child-item map is created only on the first call; later calls keep and extend
            // the same map, so items already found stay known across Initialize calls.
            if (!m_bInitialized)
                m_BackupRestoreChildItemsMap = new Dictionary<string, Microsoft.SharePoint.Administration.Backup.SPBackupRestoreObject> ();

            SPBackupRestoreObject spBackupRestoreObject = null;
            m_bItemBackupRestoreNeeded = IsItemBackupRestoreNeeded (sItemPath,ref spBackupRestoreObject);
            // Returning true here means "nothing to do", not "restored"; RestoreDbItem later
            // checks m_bItemBackupRestoreNeeded and decides success or failure from the parent's
            // result.
            if (!m_bItemBackupRestoreNeeded)
                return true;

            // The staging folder must be switched before the base Initialize runs, because
            // GetFarmSettings reads m_sStagingLocation when building the restore settings.
            ModifyStagingFolderForRestoreItem ();
            
            return (Initialize() );
        }

        #region Functions for SharePoint Restore/Backup 
        /// <summary>
        /// Get the Settings for the restore operation
        /// </summary>
        /// <returns></returns>
        protected override SPBackupRestoreSettings   GetFarmSettings()
        {
            string sMethod = MethodBase.GetCurrentMethod().Name;
            // An empty staging location returns null settings, which the caller must treat as a
            // failure.
            if (m_sStagingLocation.Length == 0)
            {
                CVSPLogger.Error(sMethod, "Staging location is not provided");
                return null;
            }

            // Only "New" or "Overwrite" is passed to SPRestoreSettings; m_bOverwrite must be set
            // before this call to have any effect.
            string sRestoreMode = "New";
            if (m_bOverwrite)
                sRestoreMode = "Overwrite";

            m_spRestoreSettings = Microsoft.SharePoint.Administration.Backup.SPRestoreSettings.GetRestoreSettings(m_sStagingLocation, sRestoreMode);
            return  m_spRestoreSettings;
        }


        /// <summary>
        /// Performs the Database Restore
        /// </summary>
        /// <returns></returns>
        virtual public bool RestoreDbItem()
        {
            if (!m_bItemBackupRestoreNeeded)
            {
                // A child that was not run on its own is reported as failed only when the user
                // picked it and the parent job did not succeed; an item pulled in by its parent,
                // or one of an unsupported type, counts as restored.
                if (!m_bJobSucceededForParent && m_bItemSelectedByUserForRestore )
                {
                    //Since the parent failed , update the status of the child accordingly
                    CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Restore for parent object for Item {0} had failed. Marking the child item as failed");
                    GetErrorMessageFromSPXML(false);
                    return (false);
                }
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Item {0} was already restored.", m_sItemPathInFarm);
                return (true);
            }

            // Cleared before the run so that a failure inside RunBackupRestore leaves children of
            // this item marked as failed.
            m_bJobSucceededForParent = false;      
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Restoring item {0}", m_sItemPathInFarm);
            // PreRestoreActions runs through this delegate inside RunBackupRestore, after the item
            // is located and before the restore starts, so renames and credentials apply to this
            // run.
            m_delegatePreBackupRestore = new ExecPreBackupRestoreActions(PreRestoreActions);   
            if (!RunBackupRestore(m_sItemPathInFarm))
                return (false);

            // Restore WebApp from CVDATA.XML instead of SPBRCAT.XML , since SPBRCAT.XML 
            // contains GUIDs of the webapplications at the restore farm.
            if (m_spBackupRestoreItem.IBackupRestore is Microsoft.SharePoint.Administration.SPWebApplication)
                if (!RestoreWebAppMetaData())
                    return (false);

            return (true);
        }

        /// <summary>
        /// Renames the backup item
        /// </summary>
        /// <param name="spBackupRestoreItem"> the SP item to rename</param>
        /// <param name="sServer">the new server</param>
        /// <param name="sLocation">the new location</param>
        /// <param name="sName">the new name</param>
        protected virtual bool SetParameterValue(ref SPBackupRestoreObject spBackupRestoreItem, string sServer, string sLocation, string sName)
        {
            spBackupRestoreItem.Rename(sServer, sLocation, sName);
            return (true);
        }


        /// <summary>
        /// Sets the credentials for the backup item
        /// </summary>
        /// <param name="spBackupRestoreItem"> the SP item to set the credentials for</param>
        /// <param name="userAcct">the user account to be set</param>
        protected virtual bool SetUserCredentialsParam(ref SPBackupRestoreObject spBackupRestoreItem, UserPassword userAcct)
        {
            string sUserName= userAcct.userName;
            string sEncryptedPassword = "";
            if (userAcct.password != null)
                sEncryptedPassword = userAcct.password.ToString();
            
            // Credentials are set only when both user name and password are present; otherwise the
            // item keeps its existing account and the method still returns true.
            if (!String.IsNullOrEmpty(sUserName) && !String.IsNullOrEmpty(sEncryptedPassword))
            {
                // decrypt the password and set it
                CVManagedPwd managedPassword= new CVManagedPwd();
                // The password bytes are read as UTF-8 text before being decrypted; the plain
                // password lives only in a local string.
                sEncryptedPassword = UTF8Encoding.UTF8.GetString (userAcct.password );
                string sPassword="";
                managedPassword.DecryptText(sEncryptedPassword,ref sPassword);
                spBackupRestoreItem.Information.SetUserNamePassword(userAcct.userName, sPassword);                
            }
            return (true);
        }

        protected virtual bool SetRestoreParams()
        {
            // Passing true fills the shared child map so FindChildItemInFarm can match each
            // restore option against items under the restore item.
            GetChildItems(m_spBackupRestoreItem, ref m_BackupRestoreChildItemsMap,true);
            for (int i = 0; i < m_arrayRestoreOptions.Count; i++)
            {
                TMMsgMsg.SharePointMetaData SpMetadata = new TMMsgMsg.SharePointMetaData();
                // Each entry of m_arrayRestoreOptions is XML describing one SharePointMetaData;
                // the source item path in it picks which farm object is changed.
                XMLDecoder.ReadXml(m_arrayRestoreOptions[i].ToString(), SpMetadata);

                CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "xml = {0}", m_arrayRestoreOptions[i].ToString());
                SPBackupRestoreObject spBackupRestoreObj=null;
                bool bFound = false;
                CVSPDBPath dbPath = new CVSPDBPath(SpMetadata.sourceItem);
                FindChildItemInFarm(m_spBackupRestoreObjectFarm, dbPath.GetFarmPath(), ref spBackupRestoreObj, ref bFound);
                if (!bFound)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Could not locate item {0} in farm", dbPath.GetFarmPath());
                    // One option whose item is missing stops the whole restore: PreRestoreActions
                    // fails and RunBackupRestore is not continued.
                    return (false);
                }

                if (SpMetadata.sharePointMetaDataType == SharePointMetaDataType.WEBAPPLICATION || 
                    SpMetadata.sharePointMetaDataType == SharePointMetaDataType.PASSWORD)
                {
                    // Credentials are applied before the overwrite check, so web application and
                    // password options still set accounts in overwrite mode.
                    SetUserCredentialsParam(ref spBackupRestoreObj, SpMetadata.credentials);                
                }

                // In overwrite mode no rename is applied, so items keep their backed-up names and
                // locations.
                if (m_bOverwrite) // do not allow renaming during overwrite
                    continue;

                switch (SpMetadata.sharePointMetaDataType)
                {
                    case SharePointMetaDataType.WEBAPPLICATION:
                        SetParameterValue(ref spBackupRestoreObj, SpMetadata.newWebApplicationURL, null, SpMetadata.newWebApplicationName);     
                        break;
                    case SharePointMetaDataType.DATABASE:
                        SetParameterValue(ref spBackupRestoreObj, SpMetadata.newDatabaseServerName,SpMetadata.newDirectoryName,SpMetadata.newDatabaseName);  
                        break;
                    case SharePointMetaDataType.WEBAPPLICATIONAPPPOOL:
                        // The application pool takes both a new name and an account, so
                        // credentials are set again after the rename.
                        SetParameterValue(ref spBackupRestoreObj, null, null, SpMetadata.newServiceName);  
                        SetUserCredentialsParam(ref spBackupRestoreObj, SpMetadata.credentials);                
                        break;
                    case SharePointMetaDataType.WINSERVICE:
                        SetParameterValue(ref spBackupRestoreObj, null, null, SpMetadata.newServiceName);  
                        break;
                    case SharePointMetaDataType.CENTRALADMIN:
                        SetParameterValue(ref spBackupRestoreObj, null, null, SpMetadata.newServiceName);  
                        break;
                    case SharePointMetaDataType.PASSWORD:
                        break;
                    case SharePointMetaDataType.CONFIGURATIONDATABASE:
                    case SharePointMetaDataType.CENTRALADMINCONFIG:
                    case SharePointMetaDataType.CONFIGSERVICEINSTANCE:
                    case SharePointMetaDataType.CENTRALADMIN_CONTENT:
                        // Configuration and central admin items may move to another server or
                        // folder, but a null name keeps their original name.
                        SetParameterValue(ref spBackupRestoreObj, SpMetadata.newDatabaseServerName, SpMetadata.newDirectoryName, null);  
                        break;
                    default:
                        // An unknown type is only logged; the loop goes on and the method still
                        // returns true.
                        CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Invalid object type {0} received", (int)SpMetadata.sharePointMetaDataType);   
                        break;
                }
        
            }

            return (true);
        }

        /// <summary>
        /// Set the restore options for the item
        /// </summary>
        /// <returns></returns>
        private bool PreRestoreActions()
        {
            if (m_spBackupRestoreItem == null)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "m_spBackupRestoreItem is not initialized");
                return (false);
            }
            
            if (!SetRestoreParams())
                return (false);
            return (true);
        }
        #endregion

        /// <summary>
        /// Gets the Guid of the backup item from the CVData.xml
        /// </summary>
        /// <param name="sBackupId"> The backup Id of the item</param>
        /// <returns></returns>
        protected bool GetBackupIdFromXml(out string sBackupId)
        {
            sBackupId = "";
            try
            {
                string sStagingLocation = CVSPUtils.AppendPath(m_sStagingLocation, CV_SP_BACKUP_XML_FILE);
                m_xmlDocumentCVData = new System.Xml.XmlDocument();
                try
                {
                    m_xmlDocumentCVData.Load(sStagingLocation);
                }
                catch
                {
                    // If the data file is not at the root of the staging folder, the "spbr0000"
                    // subfolder is tried; a failure there falls to the outer catch.
                    string sOldLoc = String.Format("{0}\\{1}\\{2}", m_sStagingLocation, "spbr0000", CV_SP_BACKUP_XML_FILE);
                    m_xmlDocumentCVData.Load(sOldLoc);
                }
                
                // The second child node is used as the backup element, on the assumption that the
                // first is the XML declaration.
                XmlNode nodeBackup = m_xmlDocumentCVData.ChildNodes[1];

                foreach (XmlNode node in nodeBackup.ChildNodes)
                {
                    String nodename = node.Attributes[BACKUP_OBJECT_NAME].Value;

                    // The match is exact and case-sensitive; the first matching node wins.
                    if (nodename.CompareTo(m_sItemPathInFarm) == 0)
                    {
                        sBackupId = node.Attributes[BACKUP_OBJECT_ID].Value;
                        return (true);
                    }
                }

            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exception {0}", e.ToString());
                ClearLastBackupRestoreError();
                // Any exception is logged and recorded as the last error, then the method returns
                // false like a not-found item.
                m_lastbackuprestoreerror.MessageID = 452985045;
                m_lastbackuprestoreerror.AddArguments(e.Message); 
            }
            CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Could not locate the backup id for {0}", m_sItemPathInFarm);
            return (false);
        }

        /// <summary>
        /// Check if the item selected for restore was backed up together with its parent
        /// </summary>
        /// <returns></returns>
        virtual public bool IsItemBackedUpWithParent()
        {
            string sHistFile = CVSPUtils.AppendPath(m_sStagingLocation, SP_BACKUP_RESTORE_HIST_FILE);
            // A history file in the staging folder means the item was backed up alone; its absence
            // means it was backed up with its parent and the staging folder must be changed.
            if (File.Exists(sHistFile))
                return(false);

            return(true);
        }

       /// <summary>
        /// Reparents the matching content or config database objects of the farm under the restore item
        /// </summary>
        /// <param name="sRestoreObjectName">The object to be reparented</param>
        /// <returns></returns>
        virtual protected bool RestoreObjectHierArchy(String sRestoreObjectName)
        {
            try
            {
                // The loop walks every child from the last index down to zero. For four children,
                // indices 3, 2, 1 and 0 are checked.
                int iCounter = m_spBackupRestoreObjectFarm.Children.Count - 1;
 
                Microsoft.SharePoint.Administration.Backup.SPBackupRestoreObject spBackupRestoreFarmChildObject;
                while (iCounter >= 0)
                {
                    spBackupRestoreFarmChildObject = m_spBackupRestoreObjectFarm.Children[iCounter--];
                    if (!CVSPUtils.IsContentOrConfigDb(spBackupRestoreFarmChildObject.IBackupRestore))
                        continue;
                    // The name match is case-sensitive and every matching content or config
                    // database is moved under the restore item.
                    if (String.Compare(sRestoreObjectName, spBackupRestoreFarmChildObject.Name, false) == 0)
                    {
                        CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Reparenting {0}", sRestoreObjectName);
                        spBackupRestoreFarmChildObject.Reparent(m_spBackupRestoreItem);
                    }

                }

            }
            catch (Exception e)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}", e.Message, e.StackTrace);
                ClearLastBackupRestoreError();
                m_lastbackuprestoreerror.MessageID = 452985043;
                m_lastbackuprestoreerror.AddArguments(e.Message);
                return(false);
            }
            return (true);
        }

        
        /// <summary>
        /// Restore the metadata of the web application object in the CVDATA.xml
        /// </summary>
        /// <returns></returns>
        virtual protected bool RestoreWebAppMetaData()
        {
            try
            {
                // As in the other readers, the data file is read from the root of the staging
                // folder, where the backup saves it, and else from the "spbr0000" subfolder.
                string sStagingLocation = CVSPUtils.AppendPath(m_sStagingLocation, CV_SP_BACKUP_XML_FILE);
                m_xmlDocumentCVData = new System.Xml.XmlDocument();
                try
                {
                    m_xmlDocumentCVData.Load(sStagingLocation);
                }
                catch
                {
                    string sOldLoc = String.Format("{0}\\{1}\\{2}", m_sStagingLocation, "spbr0000", CV_SP_BACKUP_XML_FILE);
                    m_xmlDocumentCVData.Load(sOldLoc);
                }
                XmlNodeList nodeList=null;
                string sQuery = String.Format("{0}/{1}/{2}", BACKUP_OBJECT_OBJECTS, BACKUP_ITEM_WEB_APP, BACKUP_ITEM_DB);
                try
                {
                    nodeList = m_xmlDocumentCVData.SelectNodes(sQuery);
                }
                catch (Exception e)
                {
                    CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "Could not find node {0}. Exception. Error {1}. StackTrace {2}",
                                sQuery, e.Message, e.StackTrace);
                    return (false);
                }
                if (nodeList == null)
                    return (false);

                string sWebAppId = m_spBackupRestoreItem.IBackupRestore.Id.ToString();
                SPWebApplication spWebApp = null;

                // The restored web application is found again by the Id of the restored object,
                // walking every web service of the local farm.
                SPWebServiceCollection spWebServiceCollection = new SPWebServiceCollection(SPFarm.Local);
                foreach (SPWebService spWebVs in spWebServiceCollection)
                {
                    // The outer loop stops once the inner loop has found the web application.
                    if (spWebApp != null)
                        break;

                    foreach (SPWebApplication spLocalWebApp in spWebVs.WebApplications)
                    {
                        if (String.Compare(spLocalWebApp.Id.ToString(), sWebAppId, true) == 0)
                        {
                            spWebApp = spLocalWebApp;
                            break;
                        }

                    }


                }
                if (spWebApp == null)
                    return (false); 

                foreach (XmlNode nodeContentDbItem in nodeList)
                {
                    string sItemName = nodeContentDbItem.Attributes[BACKUP_OBJECT_NAME].Value;
                    string sDbServerOnBackup = nodeContentDbItem.Attributes[BACKUP_ITEM_DB_SERVER].Value;
                    // A missing or non-numeric count attribute throws and is caught below, which
                    // stops work on all remaining databases.
                    int iWarningSiteCount = Convert.ToInt32(nodeContentDbItem.Attributes[BACKUP_ITEM_WARN_SITE].Value);
                    int iMaximumSiteCount = Convert.ToInt32(nodeContentDbItem.Attributes[BACKUP_ITEM_MAX_SITE].Value);
                    Guid guidContentDb = new Guid(Convert.ToString(nodeContentDbItem.Attributes[BACKUP_OBJECT_ID].Value));
           

                    // Only databases not yet attached to the web application are added, so running
                    // this again adds nothing twice.
                    if (spWebApp.ContentDatabases[guidContentDb] == null)
                    {
                        // The database is added under its backup name on the server recorded at
                        // backup time, with the backed-up warning and maximum site counts.
                        spWebApp.ContentDatabases.Add(sDbServerOnBackup, sItemName, null,null,iWarningSiteCount, iMaximumSiteCount, 0);
                    }

                }


            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exception {0}", e.ToString());
                ClearLastBackupRestoreError();
                m_lastbackuprestoreerror.MessageID = 452985045;
                m_lastbackuprestoreerror.AddArguments(e.Message); 
                return (false);
            }
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Restored web app metadata {0}", m_sItemPathInFarm);
            return (true);
        }


        /// <summary>
        /// Gets the value of an attribute of the backup item from the CVData.xml
        /// </summary>
        /// <param name="sAttributeName"> The name of the attribute</param>
        /// <param name="sAttributeValue"> The value of the attribute</param>
        /// <returns></returns>
        virtual public  bool GetAttributeValueFromXml(string sAttributeName, out string sAttributeValue)
        {
            sAttributeValue = "";
            try
            {
                string sMethod = MethodBase.GetCurrentMethod().Name;
                CVSPLogger.TraceLow(sMethod, "Getting value for attribute  {0}", sAttributeName);
                string sStagingLocation = CVSPUtils.AppendPath(m_sStagingLocation, CV_SP_BACKUP_XML_FILE);
                m_xmlDocumentCVData = new System.Xml.XmlDocument();
                try
                {
                    m_xmlDocumentCVData.Load(sStagingLocation);
                }
                catch
                {
                    string sOldLoc = String.Format("{0}\\{1}\\{2}", m_sStagingLocation, "spbr0000", CV_SP_BACKUP_XML_FILE);
                    m_xmlDocumentCVData.Load(sOldLoc);
                }
                XmlNode nodeBackup = m_xmlDocumentCVData.ChildNodes[1];
                // Only the first object node is read, so the attribute always comes from the top
                // item in the data file.
                XmlNode nodeObjectNode = nodeBackup.ChildNodes[0];

                String sXMLValue = nodeObjectNode.Attributes[sAttributeName].Value;
                // Attribute values are stored XML-encoded and are decoded here before being
                // returned.
                sAttributeValue = System.Xml.XmlConvert.DecodeName(sXMLValue);
            }
            catch (Exception e)
            {
                string sMethod = MethodBase.GetCurrentMethod().Name;
                CVSPLogger.TraceLow(sMethod, "Caught exception {0}", e.ToString());
                return (false); 
            }
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Found attribute value {0}", sAttributeValue);
            return (true);
        }

        /// <summary>
        /// This overloads the base class function. Allows further checking for restore based on the selected restore items. 
        /// </summary>
        /// <param name="sItemPath">The item path which the base will take a look at</param>
        /// <param name="spBackupRestoreObject">IF the base returns true, this will  return the backup object</param>
        /// <returns></returns>
        override protected bool IsItemBackupRestoreNeeded (string sItemPath, ref SPBackupRestoreObject spBackupRestoreObject)
        {
            // Reset on every call so an earlier skipped item does not mark this one as not
            // selected.
            m_bItemSelectedByUserForRestore=true;

            if (!base.IsItemBackupRestoreNeeded(sItemPath, ref spBackupRestoreObject))
                return (false); // return false if the base returns a false

            CVSPDBPath dbPath = new CVSPDBPath(sItemPath);
            // The selection list holds paths in the form from GetSimpanaPath, so the item path is
            // converted before the lookup.
            int iIndex = m_arrayRestoreSelectedItems.IndexOf(dbPath.GetSimpanaPath());
            if (iIndex == -1)
            {   // this restore could be due to a parent Item getting restored, return false
                // so that the individual restore job is skipped
                m_bItemSelectedByUserForRestore = false;
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Item not selected for restore by user, skipping {0}", sItemPath);
                return (false);
            }

            if (!IsItemTypeRestoreSupported())
            { // This restore could be due to Restored module failing. 
                // Unsupported types are treated as if the parent succeeded, so RestoreDbItem
                // reports them as restored, not failed.
                m_bJobSucceededForParent = true;
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Item is already restored or restore is not required, skipping {0}", sItemPath);
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// This functions determines whether cross db restore is to be run for a given item type
        /// </summary>
        /// <returns></returns>
        private bool IsItemTypeRestoreSupported()
        {
            string sObjectType = "";
            // If the type cannot be read, restore is allowed.
            if (!GetAttributeValueFromXml(BACKUP_OBJECT_TYPE, out sObjectType))
                return (true);
            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Item type selected for restore: {0}", sObjectType);
            switch (sObjectType)
            {
                case "SPSolutionLanguagePack":
                case "SPBackupRestoreSharedServices":
                case "SPWebService":
                case "SPBackupRestoreSharedServicesApplications":
                    return (false);
                default:
                    break;
            
            }
            return (true);
        }

        private bool ModifyStagingFolderForRestoreItem()
        {
            string sRestoreObjectName;
            // When the item was backed up alone, the staging folder given by the caller is used as
            // is.
            if (!IsItemBackedUpWithParent())
                return (true);

            if (!GetAttributeValueFromXml(BACKUP_OBJECT_NAME, out sRestoreObjectName))
            {
                ClearLastBackupRestoreError();
                m_lastbackuprestoreerror.MessageID = 452985045;
                m_lastbackuprestoreerror.AddArguments(" "); 
                return (false);

            }
            CVSPDBPath restoreObjectPath = new CVSPDBPath(sRestoreObjectName);
            // The staging folder is rebuilt from the backed-up object name and the network share,
            // pointing the restore at the parent's backup data.
            m_sStagingLocation = restoreObjectPath.GenerateStagingLocation(m_sNetworkShare);
            return (true);
            
        }

        /// <summary>
        /// Moves the staging folder where all the backup data was saved to the correct location as expected by the RestoreConsole
        /// </summary>
        /// <param name="sStagingLocation"></param>
        /// <param name="sBackupLocation"></param>
        /// <returns></returns>
        private bool MoveStagingFolderToBackupLocation(string sStagingLocation, ref string sBackupLocation)
        {
            try
            {
                SPBackupRestoreHistoryList history = Microsoft.SharePoint.Administration.Backup.SPBackupRestoreConsole.GetHistory(sStagingLocation, true);
                if (history == null || history.Count < 1)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to get the restore information from staged folder {0}", sStagingLocation);
                    return (false);
                }
                sBackupLocation = history[0].Directory;
                string sBackupName = history[0].Name;
                // The backup name is cut from the end of the history directory, leaving its parent
                // folder. For "X\\Backup1" named "Backup1", the result is "X".
                int i = sBackupLocation.LastIndexOf(sBackupName);
                sBackupLocation = sBackupLocation.Remove(i);
                sBackupLocation = sBackupLocation.TrimEnd(new char[]{'\\'});
                // Directory.Delete without recursion throws if the folder is not empty, and the
                // exception is recorded as the last error.
                if (Directory.Exists(sBackupLocation))
                    Directory.Delete(sBackupLocation);
                Directory.CreateDirectory(sBackupLocation);
                DirectoryInfo dInfo = new DirectoryInfo (sStagingLocation);
                // MoveTo needs a target that does not exist, so the folder made just above makes
                // the move throw unless it is gone again by this point.
                dInfo.MoveTo(sBackupLocation);
            }
            catch (Exception e)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Caught exception {0}, {1}", e.Message, e.StackTrace);
                ClearLastBackupRestoreError();
                m_lastbackuprestoreerror.MessageID = 452985045;
                m_lastbackuprestoreerror.AddArguments(e.Message);
                return (false);
            }
            return (true);
        }

    }

    /// <summary>
    /// This class is used to store the Database Scanner's context.
    /// </summary>
    public class CVSPSDBcannerHandle
    {

        public CVSPDBScannerMode m_dbScanmode = CVSPDBScannerMode.Invalid;
        public CVSPDBPath m_scanDBPath = null;
        public XmlDocument m_xmlDocument = null;
        public HashSet<XmlNode> m_hashResultSet = new HashSet<XmlNode>();
        public IEnumerator m_iEnumerator = null;

        public CVSPSDBcannerHandle(CVSPDBScannerMode mode, CVSPDBPath path)
        {
            m_dbScanmode = mode;
            m_scanDBPath = path;

        }

    }

}
