/*
 * Defines the scanner's mode values, with zero marking an invalid setting, and a delegate type for
 * a pre-backup or pre-restore step that returns a Boolean.
 */
using System;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;
using Microsoft.SharePoint.Utilities;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;

namespace RenteRo
{
    /// <summary>
    /// Available settings for the scanner class.
    /// </summary>
    public enum CVSPDBScannerMode
    {
        Invalid = 0,
        Farm = 1,
        Servers = 2
    }

    public delegate Boolean ExecPreBackupRestoreActions();
}
