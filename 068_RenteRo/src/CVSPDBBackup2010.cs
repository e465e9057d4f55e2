/*
 * Specializes the database backup item handler for one platform release by overriding hooks of
 * CVSPDBBackup. It maps a grouped item's path to its bracketed group name, stops child filtering
 * at the farm root, and classifies an item by its runtime type name or by its service-application
 * base type. It also fills object metadata from the item's backup parameters. Each override reads
 * m_spBackupRestoreItem, held by the base class. GetItemMetaData first calls GetBasicItemMetaData
 * and then overwrites only the fields whose parameters are found. BackupDbItem passes straight
 * through to the base.
 */
using System;
using CVSPUtilsNamespace;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using MileRelInterfaceNamespace;

namespace RenteRo
{
    public class CVSPDBBackup2010 : CVSPDBBackup
    {
        /// <summary>
        /// Backup SPBackupRestoreItem by executing appStoreBackup.Backup()
        /// </summary>
        /// <param name="sBackupLocationForItem"></param>
        /// <returns></returns>
           public override Boolean BackupDbItem(out String sBackupLocationForItem)
           {
               return base.BackupDbItem(out sBackupLocationForItem);
 
           }

        /// <summary>
        /// Get the name of the groups the backup/restore item belong to
        /// </summary>
        /// <param name="spBackupRestoreObject"></param>
        /// <returns></returns>
        protected override string GetItemGroupName(SPBackupRestoreObject spBackupRestoreObject)
        {
            // If nothing return empty string
            if (spBackupRestoreObject.Information.ObjectGroup.Length == 0)
                return string.Empty;

            // Builds the bracketed group name, then replaces the item's display name in its full
            // path with it; for ObjectGroup "G", FullPath "Farm\Svc\Item" and DisplayName "Item",
            // the result is "Farm\Svc\[G]". Replace changes every occurrence, so a display name
            // that also appears in an ancestor segment is replaced there too.
            string sGroupName = "[" + spBackupRestoreObject.Information.ObjectGroup + "]";
            string sFullPath = spBackupRestoreObject.FullPath;
            sFullPath = sFullPath.Replace(spBackupRestoreObject.DisplayName, sGroupName);

            return sFullPath;
        }

        /// <summary>
        /// Returns true for the farm root without consulting the base filter, otherwise the base
        /// result; an exception from either step is logged and yields false.
        /// </summary>
        protected override Boolean FilterChildItems(Boolean bOnlySkipContentDB)
        {
            try
            {
                if (m_spBackupRestoreItem.IsRoot == true)
                    return true;

                return base.FilterChildItems(bOnlySkipContentDB);
            }
            catch (System.Exception ex)
            {
                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}",
                ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Override this function in order to apply VERSION Specific logic to identify backup restore item.
        /// </summary>
        /// <returns></returns>
        override protected CVSPObjectType GetBackupRestoreObjectTypeVersionBased()
        {
             // Only the short type name, without namespace, is compared below, and it is logged
             // together with the item's farm path.
             var typeName = this.m_spBackupRestoreItem.IBackupRestore.GetType().Name;

            CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, 
                            "Type Name for {0} in SharePoint is {1}",
                            m_sItemPathInFarm, typeName);

             // 2010                        
             //================================================================
             if ( 0 == string.Compare(typeName, "SearchSharedApplication"))
                 return CVSPObjectType.CVSP_OBJECT_SEARCH_SHAREDAPPLICATION;

             // Exact type-name checks run before the inheritance checks, so types named
             // SearchSharedApplication or SPServiceApplicationProxy are classified by name; any
             // other subclass of SPServiceApplication or SPServiceApplicationProxy is classified
             // by the is tests that follow.
             if (0 == string.Compare(typeName, "SPServiceApplicationProxy"))
                 return CVSPObjectType.CVSP_OBJECT_SERVICE_APPLICATION_PROXY;

            if (this.m_spBackupRestoreItem.IBackupRestore is SPServiceApplication)
                 return CVSPObjectType.CVSP_OBJECT_SERVICE_APPLICATION;

            if (this.m_spBackupRestoreItem.IBackupRestore is SPServiceApplicationProxy)
                 return CVSPObjectType.CVSP_OBJECT_SERVICE_APPLICATION_PROXY;

            // Items matching none of the checks are reported as unknown.
            return CVSPObjectType.CVSP_OBJECT_UNKNOWN;
 
        }


        /// <summary>
        /// Get item parameter list to populate meta data
        /// </summary>
        /// <param name="cvSPObjectInfo"></param>
        /// <returns></returns>
        override protected Boolean GetItemMetaData(out CVSPObjectInfo cvSPObjectInfo)
        {
            try
            {
                // Get handle for rertieving parameters
                SPBackupRestoreParameter backupParam;
                SPBackupRestoreParameterCollection backupParams;

                // Base Class method call for internal object structure population
                if (GetBasicItemMetaData(out cvSPObjectInfo) == false)
                    return false;

                // With no current item, the basic metadata from the base class is returned as
                // success without any parameter lookups.
                if (m_spBackupRestoreItem == null)
                    return true;

                backupParam = null;

                // Get The Parameter List
                backupParams = m_spBackupRestoreItem.Information.Parameters;

                // Get SPDescription
                backupParam = backupParams["SPDescription"];
                // When a parameter lookup yields null, the field keeps the value set by
                // GetBasicItemMetaData; note that SPName is stored in title, not in a name field.
                if (backupParam != null)
                    cvSPObjectInfo.spDescription = backupParam.Value;

                // Get SPLocation
                backupParam = backupParams["SPLocation"];
                if (backupParam != null)
                    cvSPObjectInfo.spLocation = backupParam.Value;

                // Get SPName
                backupParam = backupParams["SPName"];
                if (backupParam != null)
                    cvSPObjectInfo.title = backupParam.Value;

                // Get SPServer
                backupParam = backupParams["SPServer"];
                if (backupParam != null)
                    cvSPObjectInfo.spServer = backupParam.Value;

                // Get SPTypeName
                backupParam = backupParams["SPTypeName"];
                if (backupParam != null)
                    cvSPObjectInfo.spTypeName = backupParam.Value;

                // Get SPUserName
                backupParam = backupParams["SPUserName"];
                if (backupParam != null)
                    cvSPObjectInfo.spUserName = backupParam.Value;

                // Get WebApplicationId
                backupParam = backupParams["WebApplicationId"];
                if (backupParam != null)
                    cvSPObjectInfo.spWebApplicationId = backupParam.Value;


            }
            catch (System.Exception ex)
            {
                // On any exception the out value is reset to a new default object, dropping fields
                // already filled, and false is returned.
                cvSPObjectInfo = new CVSPObjectInfo();

                CVSPLogger.Debug(MethodBase.GetCurrentMethod().Name, "Exception caught {0}. Trace {1}",
                ex.Message, ex.StackTrace);
                return false;
            }
            return true;

        }


    }
}
