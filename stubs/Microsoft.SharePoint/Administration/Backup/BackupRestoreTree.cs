// Stands in for the document server (Microsoft.SharePoint.dll): what the database-level agent uses of the farm
// backup and restore console beyond SPBackupRestoreConsole.cs.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration.Backup
{
    public interface IBackupRestoreTreeFormatter
    {
    }

    public class SPBackupRestoreHistoryList
    {
    }
}
