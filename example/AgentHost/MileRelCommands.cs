using System;
using System.IO;
using System.Linq;
using CVSPUtilsNamespace;
using DalriNia;
using MileRelInterfaceNamespace;
using QuaneTra;
using XmlManagedMsg;
using ZenriVio;

namespace AgentHost
{
    /// <summary>
    /// 059 (with 058, 013): the native agent's calls into the site-level MileRel document server BrilaFen on the farm
    /// SHAREPOINT_FARM names. Browse walks the farm through Scan/GetNextForScan; backup exports an object to a staging
    /// folder (PreBackup), streams what the export holds (Backup, GetNextForBackup, OpenForBackup, Read) into one
    /// file; restore writes that file's streams back to staging (OpenForRestore, Write) and imports them (PostRestore).
    /// The file keeps what the agent keeps: the selected object's path, then each object's path, type, export metadata
    /// and streams; restore hands them back as the job's selection and each object's properties.
    /// The agent hands staging folders over as shares of this machine (\\host\share\...), and the export parser
    /// rebuilds paths in that form; under Mono a file call maps \\host\x to /host/x while an xml reader's uri drops
    /// the host, so the folder is given as \\host\..\full path, which both resolve to the same local folder.
    /// A first argument 2007 to site-backup and site-restore takes 013's LormeVik instead, the server the agent
    /// creates for a 2007 farm.
    /// </summary>
    public static class MileRelCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        internal static int Failed(MileRel server, string what)
        {
            Console.WriteLine(what + " failed: " + server.GetLastError());
            return 1;
        }

        internal static BrilaFen Create(string staging, bool v2007 = false)
        {
            BrilaFen server = v2007 ? new TorviRio.LormeVik() : new BrilaFen();
            server.Initialize();
            server.SetScanProperties(CVSPBrowseLevel.None, false);
            if (staging != null)
            {
                Directory.CreateDirectory(staging);
                server.SetProperty("networkShareStaged", Share(staging));
            }
            return server;
        }

        private static string Share(string staging)
        {
            return "\\\\" + Environment.MachineName + "\\.." + Path.GetFullPath(staging).Replace('/', '\\');
        }

        // the object the agent names by its web url and, below it, a list or folder url relative to the web
        private static string PathXml(string webUrl, string subPath)
        {
            string webApp = WebApplicationOf(webUrl, out string site);
            CVSPObject o = new CVSPObject(webUrl.TrimEnd('/') + (subPath == "" ? "" : "/" + subPath), subPath == "" ? webUrl : subPath, webApp, site, webUrl.TrimEnd('/'),
                new CVSPPath(webApp, site, webUrl.TrimEnd('/'), subPath).GetSPPath(), subPath == "" ? CVSPObjectType.Web : CVSPObjectType.List);
            return o.SerialzeToXml();
        }

        // the default-zone url of the web application that holds the web, and the url of its site collection
        internal static string WebApplicationOf(string webUrl, out string siteUrl)
        {
            using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(webUrl))
            {
                siteUrl = site.Url;
                return site.WebApplication.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString().TrimEnd('/');
            }
        }

        // walks the tree below pathXml through Scan/GetNextForScan, as the remote-browse module does too
        internal static void Browse(MileRelInterface server, string pathXml, int depth)
        {
            object handle;
            if (!server.Scan(pathXml, out handle)) { Console.WriteLine(new string(' ', depth * 2) + "scan failed: " + server.GetLastError()); return; }
            string child;
            while (server.GetNextForScan(handle, out child))
            {
                CVSPObject o = CVSPObject.GetSPObjectFromXml(child);
                Console.WriteLine(new string(' ', depth * 2) + o.ObjType + " " + o.sFullPath);
                if (o.ObjType != CVSPObjectType.ListItem)
                    Browse(server, child, depth + 1);
            }
        }

        // site-browse [web url [list or folder url]]: the farm's tree, or what is below the web or folder
        public static int SiteBrowse(string[] args)
        {
            BrilaFen server = Create(null);
            string root = args.Length == 0 ? new CVSPObject() { sRelativePath = "Farm", ObjType = CVSPObjectType.Farm, sContentPath = new CVSPPath("", "", "", "") }.SerialzeToXml()
                : PathXml(args[0], args.Length > 1 ? args[1] : "");
            Browse(server, root, 0);
            return 0;
        }

        // site-backup [2007] <web url> <list or folder url | -> <staging folder> <backup file>
        public static int SiteBackup(string[] args)
        {
            bool v2007 = args.Length > 0 && args[0] == "2007";
            if (v2007) args = args.Skip(1).ToArray();
            if (Usage(args, 4, "site-backup [2007] <web url> <list or folder url | -> <staging folder> <backup file>")) return 2;
            BrilaFen server = Create(args[2], v2007);
            string pathXml = PathXml(args[0], args[1] == "-" ? "" : args[1]);
            if (!server.PreBackup(pathXml)) return Failed(server, "PreBackup");
            if (!server.Backup(pathXml)) return Failed(server, "Backup");
            int objects = 0;
            using (BinaryWriter file = new BinaryWriter(File.Create(args[3])))
            {
                file.Write(CVSPObject.GetSPObjectFromXml(pathXml).sContentPath.GetSPPath());
                string spPath;
                CVSPObjectInfo info;
                while (server.GetNextForBackup(out spPath, out info))
                {
                    if (!server.OpenForBackup(spPath)) return Failed(server, "OpenForBackup " + spPath);
                    file.Write(spPath);
                    file.Write((int)info.type);
                    file.Write(info.spExportObjectMetadata ?? "");
                    file.Write(info.isParent ? "" : info.version ?? "");
                    int type, size;
                    string name;
                    byte[] buffer;
                    long bytes = 0;
                    while (server.Read(out type, out name, out size, out buffer) && size > 0)
                    {
                        file.Write(type);
                        file.Write(name ?? "");
                        file.Write(size);
                        file.Write(buffer, 0, size);
                        bytes += size;
                    }
                    file.Write(-1);
                    server.Close();
                    Console.WriteLine(info.type + " " + spPath + " " + bytes);
                    objects++;
                }
            }
            if (!server.PostBackup(pathXml)) return Failed(server, "PostBackup");
            server.CleanUp();
            Console.WriteLine("backed up " + objects + " objects to " + args[3]);
            return 0;
        }

        // site-restore [2007] <backup file> <staging folder> <Replace|SkipExisting|Merge|...> [destination web url [folder url]]
        public static int SiteRestore(string[] args)
        {
            bool v2007 = args.Length > 0 && args[0] == "2007";
            if (v2007) args = args.Skip(1).ToArray();
            if (Usage(args, 3, "site-restore [2007] <backup file> <staging folder> <restore option> [destination web url [list or folder url]]")) return 2;
            BrilaFen server = Create(args[1], v2007);
            server.SetProperty("RestoreOption", args[2]);
            // the agent hears of each object that failed through the server's event
            int objects = 0, failed = 0;
            server.RestoreObjectFailed += e => { failed++; Console.WriteLine("restore failed: " + e.SPPath + ": " + e.ErrorReason); };
            using (BinaryReader file = new BinaryReader(File.OpenRead(args[0])))
            {
                server.AppendPropertyList("RestoreSelectedItems", file.ReadString());
                while (file.BaseStream.Position < file.BaseStream.Length)
                {
                    string spPath = file.ReadString();
                    server.SetProperty("ObjectType", file.ReadInt32());
                    server.SetProperty("ExportMetadata", file.ReadString());
                    string version = file.ReadString();
                    if (version != "") spPath += "\\" + version;
                    if (!server.PreRestore(spPath)) return Failed(server, "PreRestore");
                    if (!server.OpenForRestore(spPath)) return Failed(server, "OpenForRestore " + spPath);
                    int type;
                    while ((type = file.ReadInt32()) != -1)
                    {
                        string name = file.ReadString();
                        int size = file.ReadInt32();
                        byte[] data = file.ReadBytes(size);
                        // the export's log is kept for diagnosis only: the import writer has no file for it
                        if (type == (int)CVSPBufferType.VALIDATION_ERROR) continue;
                        if (!server.Write(type, name, size, data)) return Failed(server, "Write " + spPath);
                    }
                    server.Close();
                    objects++;
                }
            }
            string dest = args.Length > 3 ? PathXml(args[3], args.Length > 4 ? args[4] : "") : "";
            if (!server.PostRestore(dest)) return Failed(server, "PostRestore");
            server.CleanUp();
            Console.WriteLine("restored " + objects + " objects" + (dest == "" ? " in place" : " to " + args[3]) + (failed > 0 ? ", " + failed + " failed" : ""));
            return failed > 0 ? 1 : 0;
        }

        // mining-restore <sql instance> <content database> <web url> <list or folder url | -> <staging folder>
        // <restore option> <destination web url> [list or folder url]: 051's offline mining, an object exported from
        // a content database that is not attached (PreBackup) and imported into the farm (PostRestore)
        public static int MiningRestore(string[] args)
        {
            if (Usage(args, 7, "mining-restore <sql instance> <content database> <web url> <list or folder url | -> <staging folder> <restore option> <destination web url> [list or folder url]")) return 2;
            CVSPMiningServer2010 server = new CVSPMiningServer2010();
            if (!server.Initialize()) return Failed(server, "Initialize");
            Directory.CreateDirectory(args[4]);
            server.SetProperty("networkShareStaged", Share(args[4]));
            server.SetProperty("RestoreOption", args[5]);
            server.SetProperty("OfflineMiningOptionsXML", XMLEncoder.encode(new TMMsgMsg.OfflineMiningRestoreOptions { sqlInstance = args[0], configDatabase = args[1] }));
            string source = CVSPObject.GetSPObjectFromXml(PathXml(args[2], args[3] == "-" ? "" : args[3])).sContentPath.GetSPPath();
            server.AppendPropertyList("RestoreSelectedItems", source);
            if (!server.PreBackup(source)) return Failed(server, "PreBackup");
            string dest = CVSPObject.GetSPObjectFromXml(PathXml(args[6], args.Length > 7 ? args[7] : "")).sContentPath.GetSPPath();
            if (!server.PostRestore(XMLEncoder.encode(new EVGuiMsg.SharePointItem { contentPath = dest, relativePath = dest }))) return Failed(server, "PostRestore");
            server.CleanUp();
            Console.WriteLine("restored " + args[2] + (args[3] == "-" ? "" : "/" + args[3]) + " from " + args[1] + " to " + args[6]);
            return 0;
        }
    }
}
