/*
 * Command-line entry points that call the SQL Server (SMO) and Analysis Services (AMO) helpers.
 * Each subcommand creates its own helper objects, so no state is shared between subcommands. Most
 * follow the same order: check the argument count, connect where the helper needs it, make the
 * calls, read the helper's error string, release the connection, and turn the outcome into an exit
 * code through Result. Usage failures give 2, success 0 and failure 1; several subcommands count a
 * call as failed when the helper's stored error string is not empty, even if the call itself
 * returned true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using AlneRen;
using AlvoRia;
using LorroRix;
using SolreRen;

namespace AgentHost
{
    /// <summary>
    /// 017, 052, 071, 073: the native SQL agent's calls into the SQL Server (SMO) and Analysis Services
    /// (AMO) helpers. Each subcommand takes the instance name first.
    /// </summary>
    public static class SqlCommands
    {
        /// <summary>
        /// Returns true after printing usage when fewer than count arguments are given; every
        /// caller then returns 2.
        /// </summary>
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        /// <summary>
        /// Prints the outcome under the given name and adds the error line only on failure, so an
        /// error string that comes with success is never shown.
        /// </summary>
        private static int Result(bool ok, string what, string error)
        {
            Console.WriteLine(what + ": " + ok);
            if (!ok) Console.WriteLine("error: " + error);
            return ok ? 0 : 1;
        }

        /// <summary>
        /// Prints every row of every table with tab-separated values and no column headers;
        /// string.Join prints a DBNull value as empty text.
        /// </summary>
        private static void PrintTables(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(string.Join("\t", row.ItemArray));
        }

        // ---- 017 MyBackupSql ----

        /// <summary>backupsql-instances [server]: lists the SQL Server instances the browser service reports.</summary>
        public static int BackupSqlInstances(string[] args)
        {
            try
            {
                // An empty string is passed when no server argument is given.
                bool ok = new MyBackupSql().discoverSQLInstances(args.Length > 0 ? args[0] : "", out string error);
                return Result(ok, "discoverSQLInstances", error);
            }
            catch (Exception e)
            {
                // discoverSQLInstances catches nothing: the browse error reaches the caller.
                return Result(false, "discoverSQLInstances", e.GetBaseException().Message);
            }
        }

        /// <summary>backupsql-databases &lt;instance&gt;: connects and lists the databases.</summary>
        public static int BackupSqlDatabases(string[] args)
        {
            if (Usage(args, 1, "backupsql-databases <instance>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            // getDatabases returns its own error, and the helper's stored error string is read
            // separately; both are reported together.
            bool ok = sql.getDatabases(args[0], out string error);
            sql.getErrorString(out string connectError);
            // The return value of getServerVersion is printed before the major.minor.build parts,
            // and its own error counts toward failure.
            Console.WriteLine("server version: " + sql.getServerVersion(args[0], out string major, out string minor, out string build, out string versionError) + " " + major + "." + minor + "." + build);
            // Success needs getDatabases to return true and the version error to be empty;
            // connectError is shown but does not decide the result.
            return Result(ok && versionError == "", "getDatabases", error + connectError + versionError);
        }

        /// <summary>backupsql-query &lt;instance&gt; &lt;sql&gt;: runs one statement.</summary>
        public static int BackupSqlQuery(string[] args)
        {
            if (Usage(args, 2, "backupsql-query <instance> <sql>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            // Connect signals success with 1 and RunSqlQuery is called only then; otherwise ok
            // stays 0. The user and password are empty.
            int ok = sql.Connect(args[0], "", "") == 1 ? sql.RunSqlQuery(args[1]) : 0;
            // Disconnect runs even when Connect failed; its error is not reported.
            sql.Disconnect(out string disconnectError);
            sql.getErrorString(out string error);
            return Result(ok == 1, "RunSqlQuery", error);
        }

        /// <summary>backupsql-history &lt;instance&gt; &lt;database&gt;: the last backup set and restore times from msdb.</summary>
        public static int BackupSqlHistory(string[] args)
        {
            if (Usage(args, 2, "backupsql-history <instance> <database>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            // The backup set id comes back as an int and is cast to ulong for the next call.
            bool ok = sql.getLastBackupsetid(args[0], args[1], "msdb", out int backupsetId, out ulong finish);
            Console.WriteLine("last backup set: " + backupsetId + " finished " + finish);
            // The &= operator does not short-circuit, so each history call runs even after an
            // earlier one fails; the start and end values are overwritten by the restore call
            // below, so only the restore time is printed.
            ok &= sql.getBackupStartAndEndTime(args[0], args[1], (ulong)backupsetId, "msdb", out int unixTime, out string display);
            ok &= sql.getLastDatabaseRestoreTime(args[0], args[1], "msdb", out unixTime, out display);
            Console.WriteLine("last restore: " + unixTime + " " + display);
            sql.getErrorString(out string error);
            return Result(ok && error == "", "backup history", error);
        }

        /// <summary>backupsql-status &lt;instance&gt; &lt;database&gt;: state and recovery model.</summary>
        public static int BackupSqlStatus(string[] args)
        {
            if (Usage(args, 2, "backupsql-status <instance> <database>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            bool ok = sql.getDatabaseStatus(args[0], args[1], out int status, out string stateName);
            Console.WriteLine("status: " + status + " " + stateName);
            // The recovery model call returns its own error, which is appended to the helper's
            // stored string.
            ok &= sql.getRecoveryModel(args[0], args[1], out string model, out string modelError);
            Console.WriteLine("recovery model: " + model);
            sql.getErrorString(out string error);
            return Result(ok && error == "", "database status", error + modelError);
        }

        /// <summary>backupsql-changes &lt;instance&gt; &lt;database&gt;: files, filegroups and full-text catalogs added since the last backup.</summary>
        public static int BackupSqlChanges(string[] args)
        {
            if (Usage(args, 2, "backupsql-changes <instance> <database>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            // The two checks' results are printed directly, and success rests only on the helper's
            // error string being empty.
            Console.WriteLine("file or filegroup added: " + sql.isFileOrFileGroupAdded(args[0], args[1]));
            Console.WriteLine("full-text catalog added: " + sql.isFullTextCatalogAdded(args[0], args[1]));
            sql.getErrorString(out string error);
            return Result(error == "", "changes", error);
        }

        /// <summary>backupsql-truncatelog &lt;instance&gt; &lt;database&gt;: shrinks the log files.</summary>
        public static int BackupSqlTruncateLog(string[] args)
        {
            if (Usage(args, 2, "backupsql-truncatelog <instance> <database>")) return 2;
            MyBackupSql sql = new MyBackupSql();
            // Success needs both truncateDatabaseLog's result and an empty stored error string.
            bool ok = sql.truncateDatabaseLog(args[0], args[1], out string error);
            sql.getErrorString(out string connectError);
            return Result(ok && connectError == "", "truncateDatabaseLog", error + connectError);
        }

        // ---- 052 CvSmoServer, CvSPV3SmoServer ----

        /// <summary>smo-connect &lt;instance&gt; [user password]: connects and reads the instance version.</summary>
        public static int SmoConnect(string[] args)
        {
            if (Usage(args, 1, "smo-connect <instance> [user password]")) return 2;
            CvSmoServer smo = new CvSmoServer();
            string error;
            // User and password are used only when both are given; with exactly two arguments the
            // one-argument Connect runs and the second argument is ignored.
            bool ok = args.Length > 2 ? smo.Connect(args[0], args[1], args[2], out error) : smo.Connect(args[0], out error);
            if (ok)
            {
                // The version is read only after a successful connect, and its result replaces ok.
                ok = smo.getInstanceVersion(args[0], out string version, out string level, out string edition);
                Console.WriteLine("version: " + version + " " + level + " " + edition + " (major " + smo.getInstanceMajorVersion(args[0]) + ")");
            }
            // The message reported is the helper's stored error string, which replaces the one
            // Connect returned.
            error = smo.getErrorString();
            // Released after both outcomes of Connect, before the result is printed.
            smo.releaseSqlConnection();
            return Result(ok, "Connect", error);
        }

        /// <summary>smo-verifyuser &lt;domain\user&gt; &lt;password&gt; &lt;instance&gt;: whether the login has the sa role.</summary>
        public static int SmoVerifyUser(string[] args)
        {
            if (Usage(args, 3, "smo-verifyuser <domain\\user> <password> <instance>")) return 2;
            CvSmoServer smo = new CvSmoServer();
            // No Connect comes first; verifyUser takes user, password and instance in that order.
            return Result(smo.verifyUser(args[0], args[1], args[2]), "verifyUser", smo.getErrorString());
        }

        /// <summary>smo-database &lt;instance&gt; &lt;database&gt;: id and state of one database.</summary>
        public static int SmoDatabase(string[] args)
        {
            if (Usage(args, 2, "smo-database <instance> <database>")) return 2;
            CvSmoServer smo = new CvSmoServer();
            // The id is printed whether or not the lookup succeeded.
            bool ok = smo.getDatabaseId(args[0], args[1], out ulong id);
            Console.WriteLine("id: " + id);
            // Taken after the first call; the final message joins it with the string read again
            // after the status call.
            string error = smo.getErrorString();
            // The &= operator does not short-circuit, so the status call runs even when the id
            // lookup failed.
            ok &= smo.getDatabaseStatus(args[0], args[1], out int status, out string stateName);
            Console.WriteLine("status: " + status + " " + stateName);
            return Result(ok, "database", error + smo.getErrorString());
        }

        /// <summary>smo-changes &lt;instance&gt; &lt;database&gt; &lt;last backup unix time&gt; [filegroup [file]]: what was added since the last backup.</summary>
        public static int SmoChanges(string[] args)
        {
            if (Usage(args, 3, "smo-changes <instance> <database> <last backup unix time> [filegroup [file]]")) return 2;
            CvSmoServer smo = new CvSmoServer();
            // When Connect fails, the command returns with Connect's error and makes no other
            // call.
            if (!smo.Connect(args[0], out string error)) return Result(false, "Connect", error);
            // The last backup time must parse as an unsigned integer; a negative or non-numeric
            // value throws.
            ulong lastBackup = ulong.Parse(args[2]);
            Console.WriteLine("file or filegroup added: " + smo.isFileOrFileGroupAdded(args[1], lastBackup));
            Console.WriteLine("full-text catalog added: " + smo.isFullTextCatalogAdded(args[1], lastBackup));
            // The existence check runs only when a filegroup is given; the file name defaults to
            // an empty string.
            if (args.Length > 3)
                Console.WriteLine("filegroup/file exists: " + smo.isFileorFileGroupsExists(args[1], args[3], args.Length > 4 ? args[4] : ""));
            error = smo.getErrorString();
            smo.releaseSqlConnection();
            // Success is judged only by an empty error string after all checks.
            return Result(error == "", "changes", error);
        }

        /// <summary>smo-query &lt;instance&gt; &lt;sql&gt;: runs a query and prints its rows and PRINT messages.</summary>
        public static int SmoQuery(string[] args)
        {
            if (Usage(args, 2, "smo-query <instance> <sql>")) return 2;
            CvSmoServer smo = new CvSmoServer();
            if (!smo.Connect(args[0], out string error)) return Result(false, "Connect", error);
            // The DataSet is printed only when the query succeeded.
            bool ok = smo.runQueryWithResults(args[1], out DataSet ds);
            if (ok) PrintTables(ds);
            // The PRINT messages the helper collected are written as they are, with no newline
            // added.
            smo.getInfoMessages(out string messages);
            Console.Write(messages);
            error = smo.getErrorString();
            smo.releaseSqlConnection();
            return Result(ok, "runQueryWithResults", error);
        }

        /// <summary>smo-name &lt;instance&gt; &lt;1|2|3&gt; &lt;id&gt; [database]: name of a database, filegroup or file by id.</summary>
        public static int SmoName(string[] args)
        {
            if (Usage(args, 3, "smo-name <instance> <1 database|2 filegroup|3 file> <id> [database]")) return 2;
            CvSmoServer smo = new CvSmoServer();
            if (!smo.Connect(args[0], out string error)) return Result(false, "Connect", error);
            // The second argument picks the kind and the third is the id, while getNameFromId
            // takes the id before the kind: smo-name SQL1 2 5 db asks for filegroup 5 in db.
            bool ok = smo.getNameFromId(out string name, ulong.Parse(args[2]), int.Parse(args[1]), args[0], args.Length > 3 ? args[3] : "");
            Console.WriteLine("name: " + name);
            error = smo.getErrorString();
            smo.releaseSqlConnection();
            return Result(ok, "getNameFromId", error);
        }

        /// <summary>spv3-query &lt;instance&gt; &lt;sql&gt;: the plain SqlClient helper's query.</summary>
        public static int Spv3Query(string[] args)
        {
            if (Usage(args, 2, "spv3-query <instance> <sql>")) return 2;
            CvSPV3SmoServer sql = new CvSPV3SmoServer();
            // Same order as smo-query, except that the error string is read after
            // releaseSqlConnection, and no PRINT messages are collected.
            if (!sql.Connect(args[0], out string error)) return Result(false, "Connect", error);
            bool ok = sql.runQueryWithResults(args[1], out DataSet ds);
            if (ok) PrintTables(ds);
            sql.releaseSqlConnection();
            return Result(ok, "runQueryWithResults", sql.getErrorString());
        }

        // ---- 071 CvSQLAMOServer ----

        /// <summary>olap-instances: the Analysis Services instances installed on this machine.</summary>
        public static int OlapInstances(string[] args)
        {
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // The xml is printed even when getInstances fails.
            bool ok = amo.getInstances(out string xml);
            Console.WriteLine(xml);
            return Result(ok, "getInstances", amo.getErrorString());
        }

        /// <summary>olap-databases &lt;instance&gt;: connects and lists the OLAP databases.</summary>
        public static int OlapDatabases(string[] args)
        {
            if (Usage(args, 1, "olap-databases <instance>")) return 2;
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // The third argument is passed as an empty string.
            bool ok = amo.getDatabases(args[0], out string xml, "");
            Console.WriteLine(xml);
            amo.releaseServerConnection();
            return Result(ok, "getDatabases", amo.getErrorString());
        }

        /// <summary>olap-backup &lt;instance&gt; &lt;database&gt; &lt;folder&gt; &lt;job id&gt; [remote folder]: backs up a database and describes the backup set.</summary>
        public static int OlapBackup(string[] args)
        {
            if (Usage(args, 4, "olap-backup <instance> <database> <folder> <job id> [remote folder]")) return 2;
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // All options are set before doBackup, and overwriting is always allowed.
            amo.setbackupLocation(args[2]);
            amo.setJobID(int.Parse(args[3]));
            amo.setbkpOptionAllowOverWrite(1);
            // Remote partitions are backed up only when a remote folder is given; otherwise the
            // remote location falls back to the local folder, so with four arguments remote
            // partitions are off and both locations are args[2].
            amo.setbackupRemotePartitions(args.Length > 4 ? 1 : 0);
            amo.setRemoteBackupLocation(args.Length > 4 ? args[4] : args[2]);
            // doBackup takes the database before the instance, the reverse of the argument order.
            bool ok = amo.doBackup(args[1], args[0], out string remoteXml, out string file);
            Console.WriteLine("backup file: " + file);
            Console.WriteLine(remoteXml);
            // The backup set is described only after a successful backup; remoteXml is overwritten
            // by that call.
            if (ok)
            {
                ok = amo.updateBackupSetInfo(args[0], args[1], 0, out remoteXml, out string setXml, out string filesXml);
                Console.WriteLine(setXml);
                Console.WriteLine(filesXml);
            }
            amo.releaseServerConnection();
            return Result(ok, "doBackup", amo.getErrorString());
        }

        /// <summary>olap-restore &lt;instance&gt; &lt;database&gt; &lt;backup file&gt; &lt;RestoreFoldersInfo xml file&gt;: restores a database.</summary>
        public static int OlapRestore(string[] args)
        {
            if (Usage(args, 4, "olap-restore <instance> <database> <backup file> <RestoreFoldersInfo xml file>")) return 2;
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // The restore location is set to the backup file's path.
            amo.setrestoreLocation(args[2]);
            amo.setrstOptionAllowFileOverWrite(1);
            // The RestoreFoldersInfo xml is read from the file before doRestore, so a missing file
            // throws before any restore starts.
            bool ok = amo.doRestore(args[0], args[1], File.ReadAllText(args[3]));
            amo.releaseServerConnection();
            return Result(ok, "doRestore", amo.getErrorString());
        }

        /// <summary>olap-partitions &lt;instance&gt; &lt;database&gt;: the remote partitions of a database.</summary>
        public static int OlapPartitions(string[] args)
        {
            if (Usage(args, 2, "olap-partitions <instance> <database>")) return 2;
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // getRemotePartitionInfo takes the database first, while isDatabaseExists below takes
            // the instance first.
            bool ok = amo.getRemotePartitionInfo(args[1], args[0], out string xml);
            Console.WriteLine(xml);
            Console.WriteLine("database exists: " + amo.isDatabaseExists(args[0], args[1]));
            amo.releaseServerConnection();
            return Result(ok, "getRemotePartitionInfo", amo.getErrorString());
        }

        /// <summary>olap-verifyuser &lt;domain\user&gt; &lt;password&gt; &lt;instance&gt;: whether the user is in a server role.</summary>
        public static int OlapVerifyUser(string[] args)
        {
            if (Usage(args, 3, "olap-verifyuser <domain\\user> <password> <instance>")) return 2;
            CvSQLAMOServer amo = new CvSQLAMOServer();
            // As with smo-verifyuser, no connection is made first.
            return Result(amo.verifyUser(args[0], args[1], args[2]), "verifyUser", amo.getErrorString());
        }

        // ---- 073 CVSQLServer, CVSMOBridgeServer ----

        /// <summary>
        /// The agent connects a CVSQLServer with the Windows login, then hands it to each bridge call.
        /// InitLogger is left out: 034's logger reads its folder from the agent's registry keys.
        /// </summary>
        private static CVSQLServer Connected(string instance, CVSMOBridgeServer bridge)
        {
            // The server is connected with empty user and password and returned even when the
            // connect fails, so the bridge calls that follow report their own errors.
            CVSQLServer server = new CVSQLServer(instance);
            string error = "";
            Console.WriteLine("Connect: " + server.Connect(instance, "", "", ref error));
            // Only the first line of the connect error is printed.
            if (!server.IsConnected) Console.WriteLine("error: " + error.Split('\n')[0]);
            return server;
        }

        /// <summary>sqlserver-info &lt;instance&gt;: the instance's InstanceInfo message.</summary>
        public static int SqlServerInfo(string[] args)
        {
            if (Usage(args, 1, "sqlserver-info <instance>")) return 2;
            string xml = "";
            // A CVSQLServer made without an instance and never connected is used; Result gets an
            // empty error because this call returns none.
            bool ok = new CVSQLServer().GetXMLInstanceInfo(args[0], ref xml, "");
            Console.WriteLine(xml);
            return Result(ok, "GetXMLInstanceInfo", "");
        }

        /// <summary>smobridge-databases &lt;instance&gt; [database]: the DatabaseList message, or one DatabaseInfo.</summary>
        public static int BridgeDatabases(string[] args)
        {
            if (Usage(args, 1, "smobridge-databases <instance> [database]")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string xml = "", error = "";
            // With a database name the single-database call is made, though the result is still
            // reported under GetDatabases.
            bool ok = args.Length > 1 ? bridge.GetDatabaseInfo(server, args[1], ref xml, ref error) : bridge.GetDatabases(server, ref xml, ref error);
            Console.WriteLine(xml);
            return Result(ok, "GetDatabases", error);
        }

        /// <summary>smobridge-backupset &lt;instance&gt; &lt;SQLDBBackupInfoRequest xml&gt;: the files of the last backup set from msdb.</summary>
        public static int BridgeBackupSet(string[] args)
        {
            if (Usage(args, 2, "smobridge-backupset <instance> <SQLDBBackupInfoRequest xml>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string error = "";
            // The xml comes back as an out value and is printed even on failure.
            bool ok = bridge.GetBackupSetInfo(server, args[1], out string xml, ref error);
            Console.WriteLine(xml);
            return Result(ok, "GetBackupSetInfo", error);
        }

        /// <summary>smobridge-logmarks &lt;instance&gt; &lt;SQLLogMarkRequest xml&gt;: the log marks after a time and LSN.</summary>
        public static int BridgeLogMarks(string[] args)
        {
            if (Usage(args, 2, "smobridge-logmarks <instance> <SQLLogMarkRequest xml>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string xml = "", error = "";
            bool ok = bridge.GetLogMarkInfo(server, args[1], ref xml, ref error);
            Console.WriteLine(xml);
            return Result(ok, "GetLogMarkInfo", error);
        }

        /// <summary>smobridge-history &lt;instance&gt; &lt;BackupTypeRequest xml&gt;: backups taken outside the agent and the last restore.</summary>
        public static int BridgeHistory(string[] args)
        {
            if (Usage(args, 2, "smobridge-history <instance> <BackupTypeRequest xml>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            bool output = false;
            int backupType = 0;
            long backupSetId = 0;
            string error = "";
            // One output flag and one error string pass by ref through every call; &= runs each
            // call even after an earlier one fails, and the value printed after a call is whatever
            // the flag holds at that point.
            bool ok = bridge.IsLogBackupPerformedOutsideGalaxy(server, args[1], ref output, ref error);
            Console.WriteLine("log backup outside: " + ok + " " + output);
            ok &= bridge.IsAnyBackupPerformedOutsideGalaxy(server, args[1], ref output, ref backupType, ref backupSetId, ref error);
            Console.WriteLine("any backup outside: " + output + " type " + backupType + " set " + backupSetId);
            ok &= bridge.IsPreviousBackupTypedoneusingGalaxy(server, args[1], ref output, ref error);
            Console.WriteLine("previous backup by agent: " + output);
            // The restore time comes back as an unsigned out value.
            ok &= bridge.GetLastDatabaseRestoreTime(server, args[1], out ulong restoreTime, ref error);
            Console.WriteLine("last restore: " + restoreTime);
            return Result(ok, "backup history", error);
        }

        /// <summary>smobridge-changes &lt;instance&gt; &lt;database&gt; &lt;last backup unix time&gt; [filegroup [file]]: whether a differential or log backup is still safe.</summary>
        public static int BridgeChanges(string[] args)
        {
            if (Usage(args, 3, "smobridge-changes <instance> <database> <last backup unix time> [filegroup [file]]")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            ulong lastBackup = ulong.Parse(args[2]);
            bool output = false;
            string error = "";
            // The checks always run in this order, each one writing the shared output flag before
            // it is printed.
            bool ok = bridge.IsRecoveryModelSimple(server, args[1], ref output, ref error);
            Console.WriteLine("simple recovery: " + output);
            ok &= bridge.IsDatabaseNewThanLastBackup(server, args[1], lastBackup, ref output, ref error);
            Console.WriteLine("database newer than backup: " + output);
            ok &= bridge.IsFileOrFileGroupAdded(server, args[1], lastBackup, ref output, ref error);
            Console.WriteLine("file or filegroup added: " + output);
            ok &= bridge.IsFullTextCatalogAdded(server, args[1], lastBackup, ref output, ref error);
            Console.WriteLine("full-text catalog added: " + output);
            // The existence check is added only when a filegroup is given, with an empty file name
            // by default.
            if (args.Length > 3)
            {
                ok &= bridge.IsFileorFileGroupsExists(server, args[1], args[3], args.Length > 4 ? args[4] : "", ref output, ref error);
                Console.WriteLine("filegroup/file exists: " + output);
            }
            return Result(ok, "changes", error);
        }

        /// <summary>smobridge-shrink &lt;instance&gt; &lt;ShrinkTruncateDatabaseRequest xml&gt;: shrinks the listed databases.</summary>
        public static int BridgeShrink(string[] args)
        {
            if (Usage(args, 2, "smobridge-shrink <instance> <ShrinkTruncateDatabaseRequest xml>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string error = "";
            // The shrink result and its error go straight to Result; nothing else is printed.
            return Result(bridge.ShrinkTruncateDatabase(server, args[1], ref error), "ShrinkTruncateDatabase", error);
        }

        /// <summary>smobridge-contents &lt;instance&gt; &lt;database&gt;: id, files and filegroups of a database.</summary>
        public static int BridgeContents(string[] args)
        {
            if (Usage(args, 2, "smobridge-contents <instance> <database>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string error = "";
            // The id is printed before the contents call and whether or not the lookup succeeded.
            bool ok = bridge.GetDatabaseId(server, args[1], out ulong id, ref error);
            Console.WriteLine("id: " + id);
            ok &= bridge.GetDatabaseContents(server, args[1], out string xml, ref error);
            Console.WriteLine(xml);
            return Result(ok, "GetDatabaseContents", error);
        }

        /// <summary>smobridge-query &lt;instance&gt; &lt;sql&gt;: an ad-hoc query.</summary>
        public static int BridgeQuery(string[] args)
        {
            if (Usage(args, 2, "smobridge-query <instance> <sql>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            CVSQLServer server = Connected(args[0], bridge);
            string error = "";
            // Rows are printed only when the query succeeded.
            bool ok = bridge.RunQueryWithResults(server, args[1], out DataSet ds, ref error);
            if (ok) PrintTables(ds);
            return Result(ok, "RunQueryWithResults", error);
        }

        /// <summary>smobridge-states &lt;state;state;...&gt;: the states a job skips, and whether each counts as online.</summary>
        public static int BridgeStates(string[] args)
        {
            if (Usage(args, 1, "smobridge-states <state;state;...>")) return 2;
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            // Empty list that the parse call fills through ref; no server connection is needed
            // here.
            List<Microsoft.SqlServer.Management.Smo.DatabaseStatus> states = new List<Microsoft.SqlServer.Management.Smo.DatabaseStatus>();
            string error = "";
            // The state string is split into SMO DatabaseStatus values, one for each ';'-separated
            // part.
            bool ok = bridge.ParseStateStringtoGetStates(args[0], ref states, ref error);
            foreach (Microsoft.SqlServer.Management.Smo.DatabaseStatus state in states)
            {
                bool online = false;
                // Each parsed state is checked even when an earlier check failed, since &= does
                // not short-circuit; the online flag is reset to false before each call.
                ok &= bridge.IsDatabaseOnline(state, ref online, ref error);
                Console.WriteLine(state + ": online " + online);
            }
            return Result(ok, "ParseStateStringtoGetStates", error);
        }
    }
}
