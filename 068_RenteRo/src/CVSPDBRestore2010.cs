using System;
using MileRelInterfaceNamespace;
using DalriNia;
using CVSPUtilsNamespace;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;


namespace RenteRo
{
	/// <summary>
	/// Restore for version 2010; groups items the same way as CVSPDBBackup2010 so that backup and
	/// restore paths match.
	/// </summary>
	class CVSPDBRestore2010 : CVSPDBRestore
	{
        /// <summary>
        /// Get the name of the group for Backup Restore item to belong to
        /// </summary>
        /// <param name="spBackupRestoreObject"></param>
        /// <returns></returns>
        override protected string GetItemGroupName(SPBackupRestoreObject spBackupRestoreObject)
        {
            // If nothing return empty string
            if (spBackupRestoreObject.Information.ObjectGroup.Length == 0)
                return string.Empty;

            // This must stay the same as GetItemGroupName in CVSPDBBackup2010, or restore paths
            // will not match backup paths.
            string sGroupName = "[" + spBackupRestoreObject.Information.ObjectGroup + "]";
            string sFullPath = spBackupRestoreObject.FullPath;
            sFullPath = sFullPath.Replace(spBackupRestoreObject.DisplayName, sGroupName);

            return sFullPath;
        }

        /// <summary>
        ///  Sets the value of restore item serve name or location or name of objects
        ///  Make function generic to be supported by all 3 versions!
        /// </summary>
        /// <param name="spBackupRestoreItem"></param>
        /// <param name="sServer"></param>
        /// <param name="sLocation"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
	    protected override Boolean SetParameterValue(ref SPBackupRestoreObject spBackupRestoreItem,
            String sServer, String sLocation, String sName)
	    {
            // A null argument leaves that parameter unchanged; this method always returns true.
            if (sServer != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPServer", sServer);

            if (sLocation != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPLocation", sLocation);

            if (sName != null)
                SetParameterValueLocal(ref spBackupRestoreItem, "SPName", sName);

	        return true;
	    }

        /// <summary>
        /// Sets paramater value
        /// </summary>
        /// <param name="spBackupRestoreItem"></param>
        /// <param name="sValue"></param>
        /// <param name="sData"></param>
        /// <returns></returns>
        protected Boolean SetParameterValueLocal(ref SPBackupRestoreObject spBackupRestoreItem, String sValue, String sData)
        {
            // Returns the value for given parameter key
            SPBackupRestoreParameterCollection sParamWF = spBackupRestoreItem.Information.Parameters;
            SPBackupRestoreParameter sConfigurationItem = sParamWF[sValue];

            // An empty string also leaves the value unchanged. A key missing from the collection
            // gives a null item, which would throw on assignment.
            if (!string.IsNullOrEmpty(sData))
            {
                // To work against render character set
                sConfigurationItem.ForceInputLtr = true;

                // Set new value to RESTORE!!
                sConfigurationItem.InputValue = sData;
            }

            return true;
        }
    }

}
