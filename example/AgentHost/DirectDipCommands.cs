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
            int rc = offline.Initialize(ref err, args[0], Path.GetTempPath(), "Instance001", "AgentHost", 78, 1, 0, false, args[1], args[2], false);
            Console.WriteLine("Initialize: " + rc + (rc == 0 ? "" : " " + err));
            if (rc != 0)
                return 1;
            string file = "";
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
            if (args.Length < 3 || !int.TryParse(args[1], out int version) || !long.TryParse(args[2], out seconds))
            {
                Console.Error.WriteLine("usage: AgentHost dd-offline-helper <bindir> <11|12> <unix seconds> [weburl list view webpartpage webpartid]");
                return 2;
            }
            DocServerFactory factory = DocServerFactory.Instance;
            bool loaded = factory.LoadOfflineBackupAssembly(args[0], version);
            Console.WriteLine("loaded: " + loaded);
            ISPOfflineBackupHelper helper = factory.OfflineBackupObject;
            if (!loaded || helper == null)
                return 1;
            string err = "";
            Console.WriteLine("Initialize: " + helper.Initialize(ref err));
            Console.WriteLine("GetSPVersion: " + helper.GetSPVersion());
            Console.WriteLine("GetShortDateString: " + helper.GetShortDateString(seconds));
            Console.WriteLine("GetCalendarEventDate(all day): " + helper.GetCalendarEventDate(seconds, true));
            Console.WriteLine("GetCalendarEndDate(recurring, 1h): " + helper.GetCalendarEndDate(seconds, seconds, true, true, 3600));
            if (args.Length < 8)
                return 0;
            string fields, query, rowLimit, aggr, style, gHeader, gFooter, vHeader, vBody, vFooter, vEmpty, script, paged, pagedCb, pagedRec, toolbar, xml;
            bool got = helper.GetViewPropertiesUsingWebRequest(args[3], args[4], args[5], out fields, out query, out rowLimit, out aggr, out style,
                out gHeader, out gFooter, out vHeader, out vBody, out vFooter, out vEmpty, out script, out paged, out pagedCb, out pagedRec, out toolbar, out err);
            Console.WriteLine("GetViewPropertiesUsingWebRequest: " + got + (got ? " " + fields : " " + err));
            int rc = helper.BackupWebPart(args[3], args[6], args[7], out xml, out err);
            Console.WriteLine("BackupWebPart: " + rc + (rc == 0 ? " " + xml : " " + err));
            return got && rc == 0 ? 0 : 1;
        }

        private static string Arg(string[] args, int i) => args.Length > i ? args[i] : null;
    }
}
