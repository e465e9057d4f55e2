using System;
using System.IO;

namespace AgentHost
{
    /// <summary>
    /// 027, 029, 053, 054: the native agent's calls into the bridge servers. The first argument picks the bridge
    /// as the agent does by the farm's generation: v3 (InterfaceImplementation_MOSSDB), wss3 (the same class through
    /// 001's IManagedInterface_WSSV3DB), v4
    /// (InterfaceImplementation_MOSSV4DB), wss4 (InterfaceImplementation_WSSV4DB), wss2 (InterfaceImplementation_WSSDB), v2 (046 InterfaceImplementation).
    /// The farm is the one SHAREPOINT_FARM names.
    /// </summary>
    public static class BridgeCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        private static int Result(int ret, string what, string error)
        {
            Console.WriteLine(what + ": " + ret);
            if (ret != 0) Console.WriteLine("error: " + error);
            return ret == 0 ? 0 : 1;
        }

        // the bridge object; its event logger needs the agent instance's registry keys, which are not here, so
        // InitializeEventLogger is not called and the bridge logs nothing
        private static object Create(string version)
        {
            object bridge;
            switch (version)
            {
                case "v3": bridge = new SPV3BridgeServer.InterfaceImplementation_MOSSDB(); break;
                case "wss3": bridge = (SPV3WSSBridgeServer.IManagedInterface_WSSV3DB)new SPV3BridgeServer.InterfaceImplementation_MOSSDB(); break;
                case "v4": bridge = new SPV4BridgeServer.InterfaceImplementation_MOSSV4DB(); break;
                case "wss4": bridge = new SPV4WSSBridgeServer.InterfaceImplementation_WSSV4DB(); break;
                case "wss2": bridge = new SPV2WSSBridgeServer.InterfaceImplementation_WSSDB(); break;
                case "v2": bridge = new SPV2BridgeServer.InterfaceImplementation(); break;
                default: throw new ArgumentException("unknown bridge " + version + "; use v3, wss3, v4, wss4, wss2 or v2");
            }
            return bridge;
        }

        // bridge-topology <v3|wss3|v4|wss4|wss2|v2> <xml file> [agent dir]
        public static int Topology(string[] args)
        {
            if (Usage(args, 2, "bridge-topology <v3|wss3|v4|wss4|wss2|v2> <xml file> [agent dir]")) return 2;
            string error = "";
            string agentDir = args.Length > 2 ? args[2] : Path.GetTempPath();
            dynamic bridge = Create(args[0]);
            int ret = args[0] == "wss2" || args[0] == "v2" ? bridge.GetXmlTopology(args[1], ref error) : bridge.GetXmlMOSSTopology(args[1], agentDir, ref error);
            if (ret == 0) Console.WriteLine(File.ReadAllText(args[1]));
            return Result(ret, "GetXmlTopology", error);
        }

        // bridge-backup-site <v3|wss3|v4|wss4|wss2|v2> <web application or virtual server url> <site url> <backup file>
        public static int BackupSite(string[] args)
        {
            if (Usage(args, 4, "bridge-backup-site <v3|wss3|v4|wss4|wss2|v2> <web application> <site url> <backup file>")) return 2;
            string error = "";
            long size = 0;
            dynamic bridge = Create(args[0]);
            int ret = bridge.BackupSite(args[1], args[2], args[3], ref size, ref error);
            Console.WriteLine("size: " + size);
            return Result(ret, "BackupSite", error);
        }

        // bridge-restore-site <v3|wss3|v4|wss4|wss2|v2> <web application or virtual server url> <site url> <backup file> <overwrite 1|0>
        public static int RestoreSite(string[] args)
        {
            if (Usage(args, 5, "bridge-restore-site <v3|wss3|v4|wss4|wss2|v2> <web application> <site url> <backup file> <overwrite 1|0>")) return 2;
            string error = "";
            dynamic bridge = Create(args[0]);
            int ret;
            if (args[0] == "v3" || args[0] == "wss3")
            {
                bool hostHeader = false;
                ((SPV3BridgeServer.InterfaceImplementation_MOSSDB)bridge).GetHostHeaderEnabled(args[1], args[2], ref hostHeader, ref error);
                ret = bridge.RestoreSite(args[2], args[1], args[3], args[4], hostHeader, ref error);
            }
            else
                ret = bridge.RestoreSite(args[2], args[1], args[3], args[4], ref error);
            return Result(ret, "RestoreSite", error);
        }

        // bridge-farm-command <v4|wss4> <parameter xml file>: Backup-/Restore-SPFarm or -SPSite through PowerShell
        public static int FarmCommand(string[] args)
        {
            if (Usage(args, 2, "bridge-farm-command <v4|wss4> <parameter xml file>")) return 2;
            string error = "";
            dynamic bridge = Create(args[0]);
            bool ok = bridge.Invoke2k10PowerShellCmd(File.ReadAllText(args[1]), ref error);
            return Result(ok ? 0 : -1, "Invoke2k10PowerShellCmd", error);
        }
    }
}
