using System;
using System.IO;
using CVSPUtilsNamespace;
using DalriNia;
using MileRelInterfaceNamespace;
using ZenriVio;

namespace AgentHost
{
    /// <summary>
    /// 059 (with 058, 013): the native agent's calls into the site-level MileRel document server BrilaFen on the farm
    /// SHAREPOINT_FARM names. Browse walks the farm through Scan/GetNextForScan; backup exports an object to a staging
    /// folder (PreBackup), streams what the export holds (Backup, GetNextForBackup, OpenForBackup, Read) into one
    /// file; restore writes that file's streams back to staging (OpenForRestore, Write) and imports them (PostRestore).
    /// The agent hands staging folders over as shares, so the folder is given rooted with "//".
    /// </summary>
    public static class MileRelCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        private static int Failed(MileRel server, string what)
        {
            Console.WriteLine(what + " failed: " + server.GetLastError());
            return 1;
        }

        private static BrilaFen Create(string staging)
        {
            BrilaFen server = new BrilaFen();
            server.Initialize();
            server.SetScanProperties(CVSPBrowseLevel.None, false);
            if (staging != null)
            {
                Directory.CreateDirectory(staging);
                server.SetProperty("networkShareStaged", "//." + Path.GetFullPath(staging));
            }
            return server;
        }

        // the object the agent names by its web url and, below it, a list or folder url relative to the web
        private static string PathXml(string webUrl, string subPath)
        {
            using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(webUrl))
            {
                string webApp = site.WebApplication.GetResponseUri(Microsoft.SharePoint.Administration.SPUrlZone.Default).ToString().TrimEnd('/');
                CVSPObject o = new CVSPObject(webUrl.TrimEnd('/') + (subPath == "" ? "" : "/" + subPath), subPath == "" ? webUrl : subPath, webApp, site.Url, webUrl.TrimEnd('/'),
                    new CVSPPath(webApp, site.Url, webUrl.TrimEnd('/'), subPath).GetSPPath(), subPath == "" ? CVSPObjectType.Web : CVSPObjectType.List);
                return o.SerialzeToXml();
            }
        }

        private static void Browse(BrilaFen server, string pathXml, int depth)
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

        // site-backup <web url> <list or folder url | -> <staging folder> <backup file>
        public static int SiteBackup(string[] args)
        {
            if (Usage(args, 4, "site-backup <web url> <list or folder url | -> <staging folder> <backup file>")) return 2;
            BrilaFen server = Create(args[2]);
            string pathXml = PathXml(args[0], args[1] == "-" ? "" : args[1]);
            if (!server.PreBackup(pathXml)) return Failed(server, "PreBackup");
            if (!server.Backup(pathXml)) return Failed(server, "Backup");
            int objects = 0;
            using (BinaryWriter file = new BinaryWriter(File.Create(args[3])))
            {
                string spPath;
                CVSPObjectInfo info;
                while (server.GetNextForBackup(out spPath, out info))
                {
                    if (!server.OpenForBackup(spPath)) return Failed(server, "OpenForBackup " + spPath);
                    file.Write(spPath);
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

        // site-restore <backup file> <staging folder> <Replace|SkipExisting|Merge|...> [destination web url [folder url]]
        public static int SiteRestore(string[] args)
        {
            if (Usage(args, 3, "site-restore <backup file> <staging folder> <restore option> [destination web url [list or folder url]]")) return 2;
            BrilaFen server = Create(args[1]);
            server.SetProperty("RestoreOption", args[2]);
            int objects = 0;
            using (BinaryReader file = new BinaryReader(File.OpenRead(args[0])))
            {
                while (file.BaseStream.Position < file.BaseStream.Length)
                {
                    string spPath = file.ReadString();
                    if (!server.PreRestore(spPath)) return Failed(server, "PreRestore");
                    if (!server.OpenForRestore(spPath)) return Failed(server, "OpenForRestore " + spPath);
                    int type;
                    while ((type = file.ReadInt32()) != -1)
                    {
                        string name = file.ReadString();
                        int size = file.ReadInt32();
                        if (!server.Write(type, name, size, file.ReadBytes(size))) return Failed(server, "Write " + spPath);
                    }
                    server.Close();
                    objects++;
                }
            }
            string dest = args.Length > 3 ? PathXml(args[3], args.Length > 4 ? args[4] : "") : "";
            if (!server.PostRestore(dest)) return Failed(server, "PostRestore");
            server.CleanUp();
            Console.WriteLine("restored " + objects + " objects" + (dest == "" ? " in place" : " to " + args[3]));
            return 0;
        }
    }
}
