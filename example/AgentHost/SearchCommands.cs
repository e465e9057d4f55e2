/*
 * Each subcommand packs its arguments into an object array and passes it, with a job name, to the
 * bridge's Process, which runs in the folder the bridge assembly was loaded from. The same array
 * carries inputs and results: callers read outputs back from it after the call. Call checks the
 * argument count first, so a subcommand can put a null placeholder where a missing argument would
 * go and never have it used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SharepointXmlEntities;

namespace AgentHost
{
    /// <summary>
    /// 004: the 2007 shared-services search jobs. The agent's v3 bridge (027) loads SPOfficeServerSearch.dll from
    /// its own folder and calls the job by name (InterfaceImplementation_MOSSDB.Process); these subcommands make
    /// the same call, on the farm that SHAREPOINT_FARM names.
    /// </summary>
    public static class SearchCommands
    {
        /// <summary>
        /// Returns 2 after printing usage when fewer than count arguments are given, before Process
        /// is called; otherwise 0 when Process returns 0 and 1 for any other value.
        /// </summary>
        private static int Call(string method, object[] values, string usage, int count, string[] args)
        {
            if (args.Length < count)
            {
                Console.Error.WriteLine("usage: AgentHost " + usage);
                return 2;
            }
            // Passed by ref so Process can hand back its message; it stays empty unless the job
            // sets it.
            string error = "";
            // Process is given the directory of the loaded bridge assembly, not the current
            // directory.
            string folder = Path.GetDirectoryName(typeof(SPV3BridgeServer.InterfaceImplementation_MOSSDB).Assembly.Location);
            int ret = SPV3BridgeServer.InterfaceImplementation_MOSSDB.Process(folder, method, values, ref error);
            Console.WriteLine(method + ": " + ret);
            // The last array element is printed right after the error text; every caller puts a
            // string or an empty slot there.
            if (ret != 0) Console.WriteLine("error: " + error + values[values.Length - 1]);
            return ret == 0 ? 0 : 1;
        }

        // search-index-locations
        public static int IndexLocations(string[] args)
        {
            // Slot 0 is a dictionary keyed by string for the job to fill and slot 1 is the
            // trailing string; the values are listed even when the call fails, which prints
            // nothing if the dictionary stayed empty.
            object[] values = { new Dictionary<string, SearchApplicationInformation>(), "" };
            // A count of 0 means the usage check never fails for this subcommand.
            int ret = Call("GetIndexLocations", values, "search-index-locations", 0, args);
            foreach (SearchApplicationInformation info in ((Dictionary<string, SearchApplicationInformation>)values[0]).Values)
                Console.WriteLine(info.SearchAppGuid + " " + info.ServerName + " " + info.IndexLocation);
            return ret;
        }

        // search-context <shared services provider>
        public static int ContextName(string[] args)
        {
            // The first argument is guarded because the array is built before Call checks the
            // count; slot 1 starts null and is printed only when the job returns 0.
            object[] values = { args.Length > 0 ? args[0] : null, null, "" };
            int ret = Call("GetSearchContextName", values, "search-context <shared services provider>", 1, args);
            if (ret == 0) Console.WriteLine("search context: " + values[1]);
            return ret;
        }

        // search-settings <ini file>: the farm-wide crawler settings, written as the agent keeps them
        public static int Settings(string[] args)
        {
            // With no ini file the one-slot array exists only so that Call prints usage and
            // returns 2; Process is never reached.
            if (args.Length < 1) return Call("GetGlobalSearchSettings", new object[1], "search-settings <ini file>", 1, args);
            int ret;
            // The writer is disposed after the call, so the file is flushed and closed before it
            // is read back for printing.
            using (StreamWriter writer = new StreamWriter(args[0]))
                ret = Call("GetGlobalSearchSettings", new object[] { writer, "" }, "", 1, args);
            if (ret == 0) Console.Write(File.ReadAllText(args[0]));
            return ret;
        }

        // search-restore-settings <ini file>
        public static int RestoreSettings(string[] args)
        {
            // The null placeholder is never used, because Call rejects an empty argument list
            // before calling Process.
            return Call("RestoreGlobalSearchSettings", new object[] { args.Length > 0 ? args[0] : null, "" }, "search-restore-settings <ini file>", 1, args);
        }

        // search-pause-crawls <shared services provider>
        public static int PauseCrawls(string[] args)
        {
            return Call("PauseSSPCrawls", new object[] { args.Length > 0 ? args[0] : null, "" }, "search-pause-crawls <shared services provider>", 1, args);
        }

        // search-resume-crawls <shared services provider>
        public static int ResumeCrawls(string[] args)
        {
            return Call("ResumeSSPCrawls", new object[] { args.Length > 0 ? args[0] : null, "" }, "search-resume-crawls <shared services provider>", 1, args);
        }
    }
}
