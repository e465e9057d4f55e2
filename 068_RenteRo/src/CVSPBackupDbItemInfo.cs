using System;
using MileRelInterfaceNamespace;
using Microsoft.SharePoint.Administration.Backup;

namespace RenteRo
{

    // Struct for backup database
    internal struct CVSPBackupDbItemInfo
    {
        /// <summary>
        /// CVSP object information
        /// </summary>
        public CVSPObjectInfo cvSPObjectInfo;

        /// <summary>
        /// Specifies the actual staging folder path for a given backup restore item.
        /// </summary>        
        public String sStagingFolderPath;

        /// <summary>
        /// Specifies the staging subfolder path for a given backup restore item.
        /// This subfolder path should be relative to CVSPBackupFolderPath admin setting folder path.
        /// </summary>
        public String sStagingSubFolderPath;

        /// <summary>
        /// Set to true if CVSPDBBackup.GetNext was invoked for this item.
        /// </summary>
        public Boolean bGetNextForBackupInvoked;
    }

}
