/*
 * Provides three console commands. Each takes the DocServerFactory singleton, loads a module from
 * the bin folder and calls that module in the order it needs: Initialize first, then listings,
 * then browse and backup calls. Result files written by a module are echoed with File.ReadAllText.
 * Each command returns 2 for bad usage, 1 for a failed step and 0 otherwise.
 */
using System;
using System.IO;
using SPDirectDipInterfaces;
using SPDocFactory;

namespace AgentHost
{
    /// <summary>The DirectDip family: the agent asks 063's factory for the module by file name and runs its jobs.</summary>
    public static class DirectDipCommands
    {
        /// <summary>dd-offline &lt;bindir&gt; &lt;sqlinstance&gt; &lt;configdb&gt; [virtualserver [site [web [folder]]]]</summary>
        public static int Offline(string[] args)
        {
            // Only the bin folder, SQL instance and config database are needed; arguments 3 to 6
            // optionally narrow the browse.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AgentHost dd-offline <bindir> <sqlinstance> <configdb> [virtualserver [site [web [folder]]]]");
                return 2;
            }
            DocServerFactory factory = DocServerFactory.Instance;
            bool loaded = factory.LoadOfflineDirectDipAssembly(args[0], args[1], args[2]);
            Console.WriteLine("loaded: " + loaded);
            Console.WriteLine("database version: " + factory.SharePointVersion);
            // the version probe needs the database; the agent goes on with the 2003 reader it loaded for the probe
            ISPOffline offline = factory.OfflineDirectDip ?? factory.OfflineDirectDipV2;
            Console.WriteLine("offline reader: " + (offline == null ? "none" : offline.GetType().FullName));
            if (offline == null)
                return 1;
            string err = "";
            // The temp folder serves as the working folder, and "Instance001" matches the instance
            // name used by the other commands. A nonzero result stops the command before any
            // browse.
            int rc = offline.Initialize(ref err, args[0], Path.GetTempPath(), "Instance001", "AgentHost", 78, 1, 0, false, args[1], args[2], false);
            Console.WriteLine("Initialize: " + rc + (rc == 0 ? "" : " " + err));
            if (rc != 0)
                return 1;
            string file = "";
            // Missing scope arguments reach the module as null through Arg.
            rc = offline.GetOffLineBrowseInfo(ref err, ref file, Arg(args, 3), Arg(args, 4), Arg(args, 5), Arg(args, 6), 0);
            Console.WriteLine("GetOffLineBrowseInfo: " + rc + (rc == 0 ? " " + file : " " + err));
            if (rc == 0)
                Console.Write(File.ReadAllText(file));
            return rc == 0 ? 0 : 1;
        }

        /// <summary>dd-offline-helper &lt;bindir&gt; &lt;11|12&gt; &lt;unix seconds&gt; [weburl list view webpartpage webpartid]</summary>
        public static int OfflineHelper(string[] args)
        {
            long seconds;
            // The version only has to parse as an integer and is not checked against 11 or 12; the
            // seconds must parse as a long.
            if (args.Length < 3 || !int.TryParse(args[1], out int version) || !long.TryParse(args[2], out seconds))
            {
                Console.Error.WriteLine("usage: AgentHost dd-offline-helper <bindir> <11|12> <unix seconds> [weburl list view webpartpage webpartid]");
                return 2;
            }
            DocServerFactory factory = DocServerFactory.Instance;
            bool loaded = factory.LoadOfflineBackupAssembly(args[0], version);
            Console.WriteLine("loaded: " + loaded);
            ISPOfflineBackupHelper helper = factory.OfflineBackupObject;
            // Both the load result and the helper object must be present.
            if (!loaded || helper == null)
                return 1;
            string err = "";
            Console.WriteLine("Initialize: " + helper.Initialize(ref err));
            Console.WriteLine("GetSPVersion: " + helper.GetSPVersion());
            Console.WriteLine("GetShortDateString: " + helper.GetShortDateString(seconds));
            Console.WriteLine("GetCalendarEventDate(all day): " + helper.GetCalendarEventDate(seconds, true));
            Console.WriteLine("GetCalendarEndDate(recurring, 1h): " + helper.GetCalendarEndDate(seconds, seconds, true, true, 3600));
            // The view and web-part calls need five more arguments (indices 3 to 7). With fewer,
            // the command stops after the date calls and returns 0.
            if (args.Length < 8)
                return 0;
            string fields, query, rowLimit, aggr, style, gHeader, gFooter, vHeader, vBody, vFooter, vEmpty, script, paged, pagedCb, pagedRec, toolbar, xml;
            // args[3], args[4] and args[5] are the web URL, list and view. Of the sixteen outputs,
            // only the fields are printed.
            bool got = helper.GetViewPropertiesUsingWebRequest(args[3], args[4], args[5], out fields, out query, out rowLimit, out aggr, out style,
                out gHeader, out gFooter, out vHeader, out vBody, out vFooter, out vEmpty, out script, out paged, out pagedCb, out pagedRec, out toolbar, out err);
            Console.WriteLine("GetViewPropertiesUsingWebRequest: " + got + (got ? " " + fields : " " + err));
            int rc = helper.BackupWebPart(args[3], args[6], args[7], out xml, out err);
            Console.WriteLine("BackupWebPart: " + rc + (rc == 0 ? " " + xml : " " + err));
            // Succeeds only if both the view lookup and the web-part backup succeed.
            return got && rc == 0 ? 0 : 1;
        }

        /// <summary>dd-backup &lt;bindir&gt; &lt;2003|2007&gt; [virtualserver site web [folder [file]]]</summary>
        public static int Backup(string[] args)
        {
            if (args.Length < 2 || (args[1] != "2003" && args[1] != "2007"))
            {
                Console.Error.WriteLine("usage: AgentHost dd-backup <bindir> <2003|2007> [virtualserver site web [folder [file]]]");
                return 2;
            }
            DocServerFactory factory = DocServerFactory.Instance;
            // the agent lets the factory choose by the installed object model; 2007 is asked for by name
            bool loaded = args[1] == "2003" ? factory.LoadDirectDipAssembly(78, args[0]) : factory.Load2007DirectDipAssembly(78, args[0]);
            ISPDirectDipBackup dd = factory.DirectDipBackupObject;
            Console.WriteLine("loaded: " + loaded + " " + (dd == null ? "none" : dd.GetType().FullName + " SPVersion " + dd.GetSPVersion()));
            if (dd == null)
                return 1;
            string err = "";
            int rc = dd.Initialize(ref err, Path.GetTempPath(), Path.GetTempPath(), Path.GetTempPath(), "Instance001", "AgentHost", 78, 1, 0, true, true, 1 << 20);
            Console.WriteLine("Initialize: " + rc + " " + err);
            string file = "";
            bool webConfigModified = false, recallMenuAdded = false;
            // The virtual server list is always fetched. Browsing goes on only if that call
            // succeeded and a virtual server, site and web were given, meaning args.Length is at
            // least 5.
            rc = dd.GetVirtualServers(ref err, ref file, false, "", args[0], "Instance001", false, ref webConfigModified, ref recallMenuAdded);
            Console.WriteLine("GetVirtualServers: " + rc + (rc == 0 ? "" : " " + err));
            if (rc == 0)
                Console.Write(File.ReadAllText(file));
            if (rc != 0 || args.Length < 5)
                return rc == 0 ? 0 : 1;
            // file is cleared so that GetBrowseInfo does not receive the previous call's path
            // through the ref.
            file = "";
            rc = dd.GetBrowseInfo(ref err, ref file, args[2], args[3], args[4], Arg(args, 5));
            Console.WriteLine("GetBrowseInfo: " + rc + (rc == 0 ? "" : " " + err));
            if (rc == 0)
                Console.Write(File.ReadAllText(file));
            // A failed GetBrowseInfo does not stop the command, but a failed GetTimeInfo does. The
            // time prints in the sortable "s" form.
            DateTime modified = DateTime.MinValue;
            rc = dd.GetTimeInfo(ref err, ref modified, args[2], args[3], args[4], Arg(args, 5), Arg(args, 6));
            Console.WriteLine("GetTimeInfo: " + rc + (rc == 0 ? " " + modified.ToString("s") : " " + err));
            if (rc != 0)
                return 1;
            byte[] data = null;
            // Without a file argument the folder is backed up; with one, the single item is.
            if (Arg(args, 6) == null)
            {
                rc = dd.BackupFolder(ref err, ref data);
                Console.WriteLine("BackupFolder: " + rc + (rc == 0 ? " " + Record(data) : " " + err));
                return rc == 0 ? 0 : 1;
            }
            string attrs = "", sid = "";
            byte[] meta = null;
            rc = dd.BackupItem(ref err, ref attrs, ref meta, ref data, ref sid);
            Console.WriteLine("BackupItem: " + rc + (rc < 0 ? " " + err : " " + attrs + " " + Record(meta) + " " + (data == null ? 0 : data.Length) + " bytes"));
            // For BackupItem only a negative code is a failure, and positive codes print as
            // success, unlike the nonzero checks on the other calls.
            return rc < 0 ? 1 : 0;
        }

        // a folder or item record: a 4-byte length and UTF-16 XML
        private static string Record(byte[] data) => data == null || data.Length < 4 ? "" : System.Text.Encoding.Unicode.GetString(data, 4, data.Length - 4).TrimEnd('\0');

        /// <summary>
        /// Returns null rather than throwing for an absent argument, so optional scope arguments
        /// pass through as null.
        /// </summary>
        private static string Arg(string[] args, int i) => args.Length > i ? args[i] : null;
    }
}
