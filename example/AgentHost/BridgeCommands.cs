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

        // the bridge object, its event logger set up as the agent does first: the sample registry's instance, whose
        // keys the bridge then reads (its log folder, and e.g. 053's bUseSPAdminAPI), the bridge's name and the job
        private static object Create(string version)
        {
            const string instance = "Instance001";
            const int jobId = 1;
            switch (version)
            {
                case "v3":
                    SPV3BridgeServer.IManagedInterface_MOSSDB v3 = new SPV3BridgeServer.InterfaceImplementation_MOSSDB();
                    v3.InitializeEventLogger(instance, "SPV3BridgeServer", jobId);
                    return v3;
                case "wss3":
                    SPV3WSSBridgeServer.IManagedInterface_WSSV3DB wss3 = new SPV3BridgeServer.InterfaceImplementation_MOSSDB();
                    wss3.InitializeEventLogger(instance, "SPV3WSSBridgeServer", jobId);
                    return wss3;
                case "v4":
                    SPV4BridgeServer.IManagedInterface_MOSSV4DB v4 = new SPV4BridgeServer.InterfaceImplementation_MOSSV4DB();
                    v4.InitializeEventLogger(instance, "SPV4BridgeServer", jobId);
                    return v4;
                case "wss4":
                    SPV4WSSBridgeServer.IManagedInterface_WSSV4DB wss4 = new SPV4WSSBridgeServer.InterfaceImplementation_WSSV4DB();
                    wss4.InitializeEventLogger(instance, "SPV4WSSBridgeServer", jobId);
                    return wss4;
                case "wss2":
                    SPV2WSSBridgeServer.IManagedInterface_WSSDB wss2 = new SPV2WSSBridgeServer.InterfaceImplementation_WSSDB();
                    wss2.InitializeEventLogger(instance, "SPV2WSSBridgeServer", jobId);
                    return wss2;
                case "v2":
                    SPV2BridgeServer.IManagedInterface v2 = new SPV2BridgeServer.InterfaceImplementation();
                    v2.InitializeEventLogger(instance, "SPV2BridgeServer", jobId);
                    return v2;
                default: throw new ArgumentException("unknown bridge " + version + "; use v3, wss3, v4, wss4, wss2 or v2");
            }
        }

        // wss3: 027's class held through 001's interface, as the agent holds it; null for the other bridges
        private static SPV3WSSBridgeServer.IManagedInterface_WSSV3DB Wss3(string version, object bridge)
        {
            return version == "wss3" ? (SPV3WSSBridgeServer.IManagedInterface_WSSV3DB)bridge : null;
        }

        // bridge-topology <v3|wss3|v4|wss4|wss2|v2> <xml file> [agent dir]
        public static int Topology(string[] args)
        {
            if (Usage(args, 2, "bridge-topology <v3|wss3|v4|wss4|wss2|v2> <xml file> [agent dir]")) return 2;
            string error = "";
            string agentDir = args.Length > 2 ? args[2] : Path.GetTempPath();
            object bridge = Create(args[0]);
            SPV3WSSBridgeServer.IManagedInterface_WSSV3DB wss3 = Wss3(args[0], bridge);
            int ret = wss3 != null ? wss3.GetXmlMOSSTopology(args[1], agentDir, ref error)
                : args[0] == "wss2" || args[0] == "v2" ? ((dynamic)bridge).GetXmlTopology(args[1], ref error) : ((dynamic)bridge).GetXmlMOSSTopology(args[1], agentDir, ref error);
            if (ret == 0) Console.WriteLine(File.ReadAllText(args[1]));
            return Result(ret, "GetXmlTopology", error);
        }

        // bridge-backup-site <v3|wss3|v4|wss4|wss2|v2> <web application or virtual server url> <site url> <backup file>
        public static int BackupSite(string[] args)
        {
            if (Usage(args, 4, "bridge-backup-site <v3|wss3|v4|wss4|wss2|v2> <web application> <site url> <backup file>")) return 2;
            string error = "";
            long size = 0;
            object bridge = Create(args[0]);
            SPV3WSSBridgeServer.IManagedInterface_WSSV3DB wss3 = Wss3(args[0], bridge);
            int ret = wss3 != null ? wss3.BackupSite(args[1], args[2], args[3], ref size, ref error)
                : ((dynamic)bridge).BackupSite(args[1], args[2], args[3], ref size, ref error);
            Console.WriteLine("size: " + size);
            return Result(ret, "BackupSite", error);
        }

        // bridge-restore-site <v3|wss3|v4|wss4|wss2|v2> <web application or virtual server url> <site url> <backup file> <overwrite 1|0>
        public static int RestoreSite(string[] args)
        {
            if (Usage(args, 5, "bridge-restore-site <v3|wss3|v4|wss4|wss2|v2> <web application> <site url> <backup file> <overwrite 1|0>")) return 2;
            string error = "";
            object bridge = Create(args[0]);
            SPV3WSSBridgeServer.IManagedInterface_WSSV3DB wss3 = Wss3(args[0], bridge);
            int ret;
            bool hostHeader = false;
            if (wss3 != null)
            {
                wss3.GetHostHeaderEnabled(args[1], args[2], ref hostHeader, ref error);
                ret = wss3.RestoreSite(args[2], args[1], args[3], args[4], hostHeader, ref error);
            }
            else if (args[0] == "v3")
            {
                SPV3BridgeServer.InterfaceImplementation_MOSSDB v3 = (SPV3BridgeServer.InterfaceImplementation_MOSSDB)bridge;
                v3.GetHostHeaderEnabled(args[1], args[2], ref hostHeader, ref error);
                ret = v3.RestoreSite(args[2], args[1], args[3], args[4], hostHeader, ref error);
            }
            else
                ret = ((dynamic)bridge).RestoreSite(args[2], args[1], args[3], args[4], ref error);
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
