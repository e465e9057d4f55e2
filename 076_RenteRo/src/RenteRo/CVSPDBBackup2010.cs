/*
 * Specializes the database backup item for the 2010 object model. It overrides how an item's group
 * path, child filtering, object type and metadata are read from a SharePoint backup/restore
 * object. Each override works either on the object passed in or on m_spBackupRestoreItem, the
 * current item held by the base class. Failures during filtering and metadata reading are logged
 * at debug level and returned as false instead of being thrown. BackupDbItem adds no behavior and
 * defers to the base.
 */
using System;
using System.Reflection;
using MileRelInterfaceNamespace;
using CVSPUtilsNamespace;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Administration;

namespace RenteRo
{
    public class CVSPDBBackup2010 :CVSPDBBackup
    {
        public override bool BackupDbItem(out string sBackupLocationForItem)
        {
            return base.BackupDbItem(out sBackupLocationForItem);
        }

        protected override string GetItemGroupName(SPBackupRestoreObject spBackupRestoreObject)
        {
            // An empty ObjectGroup means the item is not grouped, so the caller gets an empty
            // string instead of a path.
            if (spBackupRestoreObject.Information.ObjectGroup.Length == 0)
                return string.Empty;

            string sObjectGroup = "[" + spBackupRestoreObject.Information.ObjectGroup + "]";
            string sPath = spBackupRestoreObject.FullPath;
            // The display name in the full path is swapped for the bracketed group, e.g. FullPath
            // "Farm/Apps/Search", DisplayName "Search" and ObjectGroup "Search Group" give
            // "Farm/Apps/[Search Group]".
            sPath = sPath.Replace(spBackupRestoreObject.DisplayName, sObjectGroup);
            return sPath;
        }

        protected override bool FilterChildItems(bool bOnlySkipContentDB)
        {
            try
            {
                // The root is accepted without consulting the base filter.
                if (m_spBackupRestoreItem.IsRoot)
                    return true;
                return base.FilterChildItems(bOnlySkipContentDB);
            }
            catch (Exception Ex)
            {
                CVSPLogger.Debug(MethodInfo.GetCurrentMethod().Name,
                    "Exception caught {0}. Trace {1}",
                    Ex.Message, Ex.StackTrace);
                // Any exception while filtering is logged, and the method returns false instead of
                // propagating it.
                return false;
            }
        }

        /// <summary>
        /// Maps the concrete SharePoint type to an item type. Order matters: the exact name checks
        /// run before the broader is-checks, so a search application named here gets its own type
        /// instead of the generic service app type; the base proxy class and its derived proxies
        /// get the proxy type.
        /// </summary>
        protected override CVSPObjectType GetBackupRestoreObjectTypeVersionBased()
        {
            string sTypeName = m_spBackupRestoreItem.IBackupRestore.GetType().Name;

            // The runtime type name is logged because the exact-name checks below depend on it.
            CVSPLogger.Debug(MethodInfo.GetCurrentMethod().Name,
                "Type Name for {0} in SharePoint is {1}",
                m_sItemPathInFarm, sTypeName);

            if (string.Compare(sTypeName, "SearchSharedApplication") == 0)
                return CVSPObjectType.SPObjectTypeSearchServiceApplication;
            if (string.Compare(sTypeName, "SPServiceApplicationProxy") == 0)
                return CVSPObjectType.SPObjectTypeServiceAppProxy;
            if (m_spBackupRestoreItem.IBackupRestore is SPServiceApplication)
                return CVSPObjectType.SPObjectTypeServiceApp;
            if (m_spBackupRestoreItem.IBackupRestore is SPServiceApplicationProxy)
                return CVSPObjectType.SPObjectTypeServiceAppProxy;
            return CVSPObjectType.SPObjectTypeWebService;
        }

        protected override bool GetItemMetaData(out CVSPObjectInfo ralneRexObjectInfo)
        {
            // Assigned first so the out parameter has a value on every return path, including the
            // early returns.
            ralneRexObjectInfo = new CVSPObjectInfo();
            try
            {
                if (!GetBasicItemMetaData(ref ralneRexObjectInfo))
                    return false;
                // With no current item, only the basic metadata is returned, and the call still
                // counts as a success.
                if (m_spBackupRestoreItem == null)
                    return true;
                SPBackupRestoreParameter spParameter = null;
                SPBackupRestoreParameterCollection spParameterCollecotion;
                spParameterCollecotion = m_spBackupRestoreItem.Information.Parameters;

                // Each parameter is looked up by name, and a missing one leaves its field at the
                // default; note that SPName fills the title field.
                spParameter = spParameterCollecotion["SPDescription"];
                if (spParameter != null)
                    ralneRexObjectInfo.spDescription = spParameter.Value;
                spParameter = spParameterCollecotion["SPLocation"];
                if (spParameter != null)
                    ralneRexObjectInfo.spLocation = spParameter.Value;
                spParameter = spParameterCollecotion["SPName"];
                if (spParameter != null)
                    ralneRexObjectInfo.title = spParameter.Value;
                spParameter = spParameterCollecotion["SPServer"];
                if (spParameter != null)
                    ralneRexObjectInfo.spServer = spParameter.Value;
                spParameter = spParameterCollecotion["SPTypeName"];
                if (spParameter != null)
                    ralneRexObjectInfo.spTypeName = spParameter.Value;
                spParameter = spParameterCollecotion["SPUserName"];
                if (spParameter != null)
                    ralneRexObjectInfo.spUserName = spParameter.Value;
                spParameter = spParameterCollecotion["WebApplicationId"];
                if (spParameter != null)
                    ralneRexObjectInfo.spWebApplicationId = spParameter.Value;
            }
            catch (Exception Ex)
            {
                // Reset to an empty object so fields filled before the exception are not handed
                // back along with the failure.
                ralneRexObjectInfo = new CVSPObjectInfo();

                CVSPLogger.Debug(MethodInfo.GetCurrentMethod().Name,
                    "Exception caught {0}. Trace {1}",
                    Ex.Message, Ex.StackTrace);
                return false;
            }

            return true;
        }

    }
}
