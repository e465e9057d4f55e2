/*
 * Restore-side counterpart for the 2010 object model. It builds the same bracketed group path as
 * the backup item. It also writes server, location and name overrides into an item's restore
 * parameters.
 */
using System;
using Microsoft.SharePoint.Administration.Backup;

namespace RenteRo
{
    class CVSPDBRestore2010 : CVSPDBRestore
    {
        protected override string GetItemGroupName(SPBackupRestoreObject spBackupRestoreObject)
        {
            // Same rule as the backup item: ungrouped items give an empty string, and grouped ones
            // have their display name replaced by "[group]" in the full path.
            if (spBackupRestoreObject.Information.ObjectGroup.Length == 0)
                return string.Empty;

            string sObjectGroup = "[" + spBackupRestoreObject.Information.ObjectGroup + "]";
            string sPath = spBackupRestoreObject.FullPath;
            sPath = sPath.Replace(spBackupRestoreObject.DisplayName, sObjectGroup);
            return sPath;
        }

        protected override bool SetParameterValue(ref SPBackupRestoreObject spBackupRestoreItem, string sServer, string sLocation, string sName)
        {
            // A null argument means no override, so that parameter is left as it is; the method
            // reports true in every case.
            if (sServer != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPServer", sServer);
            if (sLocation != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPLocation", sLocation);
            if (sName != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPName", sName);

            return true;
        }
        protected bool SetParameterValueLocal(ref SPBackupRestoreObject spBackupRestoreItem, string sValue, string sData)
        {
            SPBackupRestoreParameterCollection spParameterCollection;
            spParameterCollection = spBackupRestoreItem.Information.Parameters;

            SPBackupRestoreParameter spParameter;
            spParameter = spParameterCollection[sValue];
            // Empty data is ignored as well, so only a non-empty value replaces the parameter's
            // input, with ForceInputLtr set alongside it.
            if (string.IsNullOrEmpty(sData) == false)
            {
                spParameter.ForceInputLtr = true;
                spParameter.InputValue = sData;
            }
            return true;
        }
    }
}
