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
                // subcommands: one line each, added with the part that brings the job
            };

        public static int Main(string[] args)
        {
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out var command))
            {
                Console.Error.WriteLine("usage: AgentHost <subcommand> [args]; subcommands: " + string.Join(", ", Commands.Keys));
                return 2;
            }
            return command(args.Skip(1).ToArray());
        }
    }
}
