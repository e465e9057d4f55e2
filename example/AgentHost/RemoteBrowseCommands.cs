using System;
using CVSPUtilsNamespace;
using EVGuiMsg;
using MileRelInterfaceNamespace;
using XmlManagedMsg;
using ZenriVio;

namespace AgentHost
{
    /// <summary>
    /// 035 with its factory FenriMex: the native agent's remote browse. As the remote-browse module does, it has
    /// the factory create the MileRel server of an instance type (Module1.CreateServerInstance: scan properties,
    /// then Initialize) and browses the farm SHAREPOINT_FARM names through Scan/GetNextForScan.
    /// </summary>
    public static class RemoteBrowseCommands
    {
        // remote-browse <Document|SiteCollection|Database|OfflineMiningServer> [browse level] [path: \MB\Farm (Database), \MB
        // (OfflineMiningServer)] [SQL instance and name of the detached content database (OfflineMiningServer)]
        public static unsafe int Browse(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine("usage: AgentHost remote-browse <Document|SiteCollection|Database|OfflineMiningServer> [browse level] [path [SQL instance database]]"); return 2; }
            MileRelInstanceType type = (MileRelInstanceType)Enum.Parse(typeof(MileRelInstanceType), args[0], true);
            bool database = type == MileRelInstanceType.Database, mining = type == MileRelInstanceType.OfflineMiningServer;
            CVSPBrowseLevel level = args.Length > 1 ? (CVSPBrowseLevel)Enum.Parse(typeof(CVSPBrowseLevel), args[1], true)
                : database ? CVSPBrowseLevel.COMBINED_DB_LEVEL : CVSPBrowseLevel.None;
            // the native browse object is not here; CreateServerInstance does not touch it
            MileRelInterface server = Module1.CreateServerInstance(null, type, level);
            if (server == null) { Console.WriteLine("no " + type + " server"); return 1; }
            Console.WriteLine(type + " server " + server.GetType().FullName + " ready");
            if (!database && !mining)
            {
                MileRelCommands.Browse(server, new CVSPObject() { sRelativePath = "Farm", ObjType = CVSPObjectType.Farm, sContentPath = new CVSPPath("", "", "", "") }.SerialzeToXml(), 0);
                return 0;
            }
            // the agent hands the mining server the browse request's database as a RemoteBrowseInitReq
            if (args.Length > 4)
                server.SetProperty("OfflingMiningBrowseXML", XMLEncoder.encode(new RemoteBrowseInitReq { spdocSQLInstanceName = args[3], spdocConfigDBName = args[4] }));
            object handle;
            string path = args.Length > 2 ? args[2] : mining ? "\\MB" : "\\MB\\Farm";
            if (!server.Scan(mining ? path : XMLEncoder.encode(new SharePointItem { contentPath = path, relativePath = path }), out handle)) { Console.WriteLine("Scan failed: " + server.GetLastError()); return 1; }
            string item;
            while (server.GetNextForScan(handle, out item))
                Console.WriteLine(mining ? item : new CVSPDBPath(((SharePointItem)XMLDecoder.ReadXml(item, new SharePointItem())).contentPath).GetSPPath());
            return 0;
        }
    }
}
