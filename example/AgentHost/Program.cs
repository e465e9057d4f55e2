/*
 * Turns the command line into one call to a subcommand handler. Main looks the first argument up
 * in a table of names to handlers, passes on the arguments after it, and returns the handler's
 * integer as the process exit code. The handlers shown keep one convention: 0 when the job
 * succeeds, 1 when a call fails, 2 on a usage error. Main returns 2 for its own usage error and 1
 * for an exception, so a caller can read any run's exit code the same way. A subcommand is
 * reachable only through its entry in this table, so a new handler also needs its name added here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AgentHost
{
    /// <summary>
    /// Does the native agent's part and no more: each subcommand creates the classes the agent would
    /// create, calls them with the command line's input and prints what comes back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The static table is built once, before Main first reads it. Each handler takes only the
        /// arguments after the subcommand name and returns the exit code. OrdinalIgnoreCase makes
        /// "SITE-BACKUP" and "site-backup" the same key. The index-initializer syntax assigns
        /// through the indexer, so a name entered twice does not throw: the later entry silently
        /// replaces the earlier handler.
        /// </summary>
        private static readonly Dictionary<string, Func<string[], int>> Commands =
            new Dictionary<string, Func<string[], int>>(StringComparer.OrdinalIgnoreCase)
            {
                ["docfactory"] = DocFactoryCommands.Load,
                ["backupsql-instances"] = SqlCommands.BackupSqlInstances,
                ["backupsql-databases"] = SqlCommands.BackupSqlDatabases,
                ["backupsql-query"] = SqlCommands.BackupSqlQuery,
                ["backupsql-history"] = SqlCommands.BackupSqlHistory,
                ["backupsql-status"] = SqlCommands.BackupSqlStatus,
                ["backupsql-changes"] = SqlCommands.BackupSqlChanges,
                ["backupsql-truncatelog"] = SqlCommands.BackupSqlTruncateLog,
                ["smo-connect"] = SqlCommands.SmoConnect,
                ["smo-verifyuser"] = SqlCommands.SmoVerifyUser,
                ["smo-database"] = SqlCommands.SmoDatabase,
                ["smo-changes"] = SqlCommands.SmoChanges,
                ["smo-query"] = SqlCommands.SmoQuery,
                ["smo-name"] = SqlCommands.SmoName,
                ["spv3-query"] = SqlCommands.Spv3Query,
                ["olap-instances"] = SqlCommands.OlapInstances,
                ["olap-databases"] = SqlCommands.OlapDatabases,
                ["olap-backup"] = SqlCommands.OlapBackup,
                ["olap-restore"] = SqlCommands.OlapRestore,
                ["olap-partitions"] = SqlCommands.OlapPartitions,
                ["olap-verifyuser"] = SqlCommands.OlapVerifyUser,
                ["sqlserver-info"] = SqlCommands.SqlServerInfo,
                ["smobridge-databases"] = SqlCommands.BridgeDatabases,
                ["smobridge-backupset"] = SqlCommands.BridgeBackupSet,
                ["smobridge-logmarks"] = SqlCommands.BridgeLogMarks,
                ["smobridge-history"] = SqlCommands.BridgeHistory,
                ["smobridge-changes"] = SqlCommands.BridgeChanges,
                ["smobridge-shrink"] = SqlCommands.BridgeShrink,
                ["smobridge-contents"] = SqlCommands.BridgeContents,
                ["smobridge-query"] = SqlCommands.BridgeQuery,
                ["smobridge-states"] = SqlCommands.BridgeStates,
                ["bridge-topology"] = BridgeCommands.Topology,
                ["bridge-backup-site"] = BridgeCommands.BackupSite,
                ["bridge-restore-site"] = BridgeCommands.RestoreSite,
                ["bridge-farm-command"] = BridgeCommands.FarmCommand,
                ["exch-servers"] = ExchangeCommands.Servers,
                ["exch-storagegroups"] = ExchangeCommands.StorageGroups,
                ["exch-mailboxdbs"] = ExchangeCommands.MailboxDatabases,
                ["exch-publicdbs"] = ExchangeCommands.PublicDatabases,
                ["exch-publicfolders"] = ExchangeCommands.PublicFolders,
                ["exch-mailboxes"] = ExchangeCommands.Mailboxes,
                ["exch-journal"] = ExchangeCommands.JournalMailboxes,
                ["exch-recoverysgs"] = ExchangeCommands.RecoverySGs,
                ["exch-ccr"] = ExchangeCommands.CCRInfo,
                ["exch-ccr-active"] = ExchangeCommands.CCRActiveNode,
                ["exch-ccr-passive"] = ExchangeCommands.CCRPassiveNodes,
                ["exch-ccr-isactive"] = ExchangeCommands.IsNodeActive,
                ["exch-ccr-enabled"] = ExchangeCommands.IsCCREnabled,
                ["exch-localrepl"] = ExchangeCommands.IsLocalReplication,
                ["exch-sgcopystatus"] = ExchangeCommands.SGCopyStatus,
                ["exch-sgguid"] = ExchangeCommands.StorageGroupGUID,
                ["exch-copystatus"] = ExchangeCommands.CopyStatus,
                ["exch-copystatus-servers"] = ExchangeCommands.CopyStatusFromServers,
                ["exch-mount"] = ExchangeCommands.Mount,
                ["exch-dismount"] = ExchangeCommands.Dismount,
                ["exch-snapbackups"] = ExchangeCommands.SnapBackups,
                ["exch-snapbackups-sql"] = ExchangeCommands.SnapBackupsSQL,
                ["dd-offline"] = DirectDipCommands.Offline,
                ["dd-offline-helper"] = DirectDipCommands.OfflineHelper,
                ["search-index-locations"] = SearchCommands.IndexLocations,
                ["search-context"] = SearchCommands.ContextName,
                ["search-settings"] = SearchCommands.Settings,
                ["search-restore-settings"] = SearchCommands.RestoreSettings,
                ["search-pause-crawls"] = SearchCommands.PauseCrawls,
                ["search-resume-crawls"] = SearchCommands.ResumeCrawls,
                ["portal-lock"] = PortalCommands.Lock,
                ["portal-release"] = PortalCommands.Release,
                ["portal-restore"] = PortalCommands.Restore,
                ["portal-delete"] = PortalCommands.Delete,
                ["portal-prepare"] = PortalCommands.Prepare,
                ["portal-index-backup"] = PortalCommands.IndexBackup,
                ["portal-index-restore"] = PortalCommands.IndexRestore,
                ["udf-resultitem-to9"] = ConsoleCommands.ResultItemTo9,
                ["udf-legalhold-to9"] = ConsoleCommands.LegalHoldTo9,
                ["udf-owner"] = ConsoleCommands.Owner,
                ["udf-xmlchars"] = ConsoleCommands.XmlChars,
                ["records-submit"] = ConsoleCommands.RecordsSubmit,
                ["records-fields"] = ConsoleCommands.RecordsFields,
                ["doc-browse"] = DocServerCommands.Browse,
                ["doc-backup"] = DocServerCommands.BackupItem,
                ["doc-restore"] = DocServerCommands.Restore,
                ["doc-users"] = DocServerCommands.Users,
                ["peldavel-menu"] = LayoutsCommands.Menu,
                ["peldavel-page"] = LayoutsCommands.Page,
                ["rbs-feature-activate"] = RbsCommands.FeatureActivate,
                ["rbs-feature-deactivate"] = RbsCommands.FeatureDeactivate,
                ["rbs-timerjob-run"] = RbsCommands.TimerJobRun,
                ["rbs-configure"] = RbsCommands.Configure,
                ["rbs-list"] = RbsCommands.List,
                ["rbs-stublist"] = RbsCommands.StubList,
                ["db-browse"] = RenteRoCommands.Browse,
                ["db-backup"] = RenteRoCommands.Backup,
                ["db-restore"] = RenteRoCommands.Restore,
                ["site-browse"] = MileRelCommands.SiteBrowse,
                ["site-backup"] = MileRelCommands.SiteBackup,
                ["site-restore"] = MileRelCommands.SiteRestore,
                ["dd-backup"] = DirectDipCommands.Backup,
                ["webconsole-dbinfo"] = WebConsoleCommands.DbInfo,
                ["webconsole-search-convert"] = WebConsoleCommands.SearchConvert,
                ["webconsole-search-keyword"] = WebConsoleCommands.SearchKeyword,
                ["remote-browse"] = RemoteBrowseCommands.Browse,
                ["mining-restore"] = MileRelCommands.MiningRestore,
                ["rbs-page"] = RbsPageCommands.Page,
                ["rbs-page-apply"] = RbsPageCommands.Apply,
                ["portal-add-workspaces"] = PortalCommands.AddWorkspaces,
                ["portal-add-teamsite"] = PortalCommands.AddTeamsite,
                ["wss2-add-teamsite"] = PortalCommands.WssAddTeamsite,
                ["search-wrapper"] = SearchWrapperCommands.Run,
                ["site-restore-old"] = OldFormatCommands.SiteRestoreOld,
                ["doc-archive-scan"] = DocJobCommands.ArchiveScan,
                ["doc-largefile"] = DocJobCommands.LargeFile,
                ["doc-archive-stub"] = DocJobCommands.ArchiveStub,
                // subcommands: one line each, added with the part that brings the job
            };

        /// <summary>
        /// The int Main returns becomes the process exit code.
        /// </summary>
        public static int Main(string[] args)
        {
            // The length test comes first so that args[0] is never read from an empty array. An
            // empty command line and an unknown name both end in the usage line. The out variable
            // holds a handler only when TryGetValue returns true.
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out var command))
            {
                // Lists every registered name, joined by commas. The usage line goes to standard
                // error, so standard output carries only what handlers print. The listing follows
                // the dictionary's enumeration order, which is not promised to match the order of
                // the entries above.
                Console.Error.WriteLine("usage: AgentHost <subcommand> [args]; subcommands: " + string.Join(", ", Commands.Keys));
                // 2 is the same code the handlers return for too few arguments, so a caller cannot
                // tell an unknown subcommand from a short argument list by the exit code alone.
                return 2;
            }
            // Only the handler call is guarded. Anything a handler throws lands in the catch
            // below. An input mistake is one example: portal-lock with "x" makes int.Parse throw
            // FormatException. Another is a failure inside a job that the job does not catch
            // itself.
            try
            {
                return command(args.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                // a mistake in the input (or a failure the job does not catch) ends in one error line
                Console.Error.WriteLine(args[0] + ": " + e.GetType().Name + ": " + e.Message);
                // The line carries only the exception's type name and message, with no stack
                // trace. It goes to standard error, so anything the handler already printed to
                // standard output stays as it was. The exit code 1 matches the code a handler
                // returns for a failed call, so a thrown exception and a reported failure look the
                // same to a caller checking only the code.
                return 1;
            }
        }
    }
}
