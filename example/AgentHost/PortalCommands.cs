using System;

namespace AgentHost
{
    /// <summary>
    /// 046: the native agent's calls into the 2003 portal bridge (SPV2BridgeServer.InterfaceImplementation) for the
    /// portal topology, portal sites and their search indexes, on the farm that SHAREPOINT_FARM names.
    /// </summary>
    public static class PortalCommands
    {
        private static int Run(string[] args, int count, string usage, Func<SPV2BridgeServer.InterfaceImplementation, string[], int> job, string what)
        {
            if (args.Length < count)
            {
                Console.Error.WriteLine("usage: AgentHost " + usage);
                return 2;
            }
            int ret = job(new SPV2BridgeServer.InterfaceImplementation(), args);
            Console.WriteLine(what + ": " + ret);
            if (ret != 0) Console.WriteLine("error: " + error);
            return ret == 0 ? 0 : 1;
        }

        private static string error;

        // portal-lock <force 1|0>: takes the topology lock, as the agent does before a portal job, and keeps it
        public static int Lock(string[] args)
        {
            return Run(args, 1, "portal-lock <force 1|0>", (b, a) => b.LockTopologyManager(0, int.Parse(a[0]), ref error), "LockTopologyManager");
        }

        // portal-release: gives the topology lock back
        public static int Release(string[] args)
        {
            return Run(args, 0, "portal-release", (b, a) => { b.ReleaseToplogyManager(); return 0; }, "ReleaseToplogyManager");
        }

        // portal-restore <portal url> <virtual server url> <site db server> <site db> <profile db server> <profile db> <service db server> <service db>
        public static int Restore(string[] args)
        {
            return Run(args, 8, "portal-restore <portal url> <virtual server url> <site db server> <site db> <profile db server> <profile db> <service db server> <service db>",
                (b, a) => b.RestorePortalSite(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7], "1", "", 1, ref error), "RestorePortalSite");
        }

        // portal-delete <portal url>
        public static int Delete(string[] args)
        {
            return Run(args, 1, "portal-delete <portal url>", (b, a) => b.DeletePortalSite(a[0], "", "1", 0, ref error), "DeletePortalSite");
        }

        // portal-prepare <portal url>: readies the portal for the backup of its databases
        public static int Prepare(string[] args)
        {
            return Run(args, 1, "portal-prepare <portal url>", (b, a) => b.PreparePortalSiteForBackup(a[0], ref error), "PreparePortalSiteForBackup");
        }

        // portal-index-backup <index server> <site url> <site id> <backup file>
        public static int IndexBackup(string[] args)
        {
            return Run(args, 4, "portal-index-backup <index server> <site url> <site id> <backup file>", (b, a) => b.BackupSiteIndex(a[0], a[1], a[2], a[3], ref error), "BackupSiteIndex");
        }

        // portal-index-restore <index server> <site url> <backup file> <index folder>
        public static int IndexRestore(string[] args)
        {
            return Run(args, 4, "portal-index-restore <index server> <site url> <backup file> <index folder>", (b, a) => b.RestoreSiteIndex(a[0], a[1], a[2], a[3], ref error), "RestoreSiteIndex");
        }

        // portal-add-workspaces <ini>: adds the document workspaces of the ini's [Workspaces] to the topology
        public static int AddWorkspaces(string[] args)
        {
            return Run(args, 1, "portal-add-workspaces <ini>", (b, a) => b.AddWorkspacesToConfigurationDatabase(a[0], ref error), "AddWorkspacesToConfigurationDatabase");
        }

        // portal-add-teamsite <ini> <virtual server url> <db server> <db name> <db type 1=portal content|0=teamsite> <extend 1|0>
        public static int AddTeamsite(string[] args)
        {
            return Run(args, 6, "portal-add-teamsite <ini> <virtual server url> <db server> <db name> <db type 1|0> <extend 1|0>",
                (b, a) => b.AddTeamsiteToConfigurationDatabase(a[0], a[1], a[2], a[3], int.Parse(a[4]), a[5], ref error), "AddTeamsiteToConfigurationDatabase");
        }

        // wss2-add-teamsite <ini> <virtual server url> <db server> <db name> <db type 1|0> <extend 1|0>: the same on the 2003 team services bridge (029)
        public static int WssAddTeamsite(string[] args)
        {
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: AgentHost wss2-add-teamsite <ini> <virtual server url> <db server> <db name> <db type 1|0> <extend 1|0>");
                return 2;
            }
            int ret = new SPV2WSSBridgeServer.InterfaceImplementation_WSSDB().AddTeamsiteToConfigurationDatabase(args[0], args[1], args[2], args[3], int.Parse(args[4]), args[5], ref error);
            Console.WriteLine("AddTeamsiteToConfigurationDatabase: " + ret);
            if (ret != 0) Console.WriteLine("error: " + error);
            return ret == 0 ? 0 : 1;
        }
    }
}
