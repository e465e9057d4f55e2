using System;
using System.IO;
using CVSPUtilsNamespace;
using DalriNia;
using EVGuiMsg;
using MileRelInterfaceNamespace;
using XmlManagedMsg;

namespace AgentHost
{
    /// <summary>
    /// 068/049/016/041: the database-level MileRel server. As the native agent does, it creates the server
    /// (016's GarreVex2007 for 2007, 068's EvneLio for 2010), passes each path as a SharePointItem message and
    /// streams the staged backup through Read, and back through Write for a restore. The farm is the one
    /// SHAREPOINT_FARM names.
    /// </summary>
    public static class RenteRoCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        private static MileRel Server(string version, string share)
        {
            MileRel server = version == "2010" ? (MileRel)new DaldaRen.EvneLio() : new GarreVex2007Namespace.GarreVex2007();
            server.Initialize();
            Directory.CreateDirectory(share);
            server.SetProperty("networkShareStaged", share);
            server.SetProperty("StagingDir", share);
            return server;
        }

        private static string Item(string path)
        {
            return XMLEncoder.encode(new SharePointItem { contentPath = path, relativePath = path });
        }

        private static int Fail(MileRel server, string job)
        {
            CMessageInfo error = server.GetLastServerError();
            Console.WriteLine(job + " failed: " + server.GetLastError() + " (message " + error.MessageID + " " + string.Join(", ", error.arguments) + ")");
            return 1;
        }

        // db-browse <2007|2010> <path, e.g. \MB\Farm> [sql on remote server: true|false]: the farm's backup
        // components under the path (the databases only when SQL Server is local)
        public static int Browse(string[] args)
        {
            if (Usage(args, 2, "db-browse <2007|2010> <path> [true|false]")) return 2;
            MileRel server = Server(args[0], Path.GetTempPath());
            if (args.Length > 2) server.SetProperty("sqlDBOnRemoteServer", bool.Parse(args[2]));
            server.SetScanProperties(CVSPBrowseLevel.COMBINED_DB_LEVEL, false);
            object handle;
            if (!server.Scan(Item(args[1]), out handle)) return Fail(server, "Scan");
            string item;
            while (server.GetNextForScan(handle, out item))
                Console.WriteLine(new CVSPDBPath(((SharePointItem)XMLDecoder.ReadXml(item, new SharePointItem())).contentPath).GetSPPath());
            return 0;
        }

        // db-backup <2007|2010> <path> <share folder> <backup folder>: stages the component and streams it into the backup folder
        public static int Backup(string[] args)
        {
            if (Usage(args, 4, "db-backup <2007|2010> <path> <share folder> <backup folder>")) return 2;
            MileRel server = Server(args[0], args[2]);
            server.SetProperty("BackupMethod", 1);
            if (!server.PreBackup(Item(args[1])) || !server.Backup(Item(args[1]))) return Fail(server, "Backup");
            if (!server.OpenForBackup(args[1])) return Fail(server, "OpenForBackup");
            string path;
            CVSPObjectInfo info;
            while (server.GetNextForBackup(out path, out info))
                Console.WriteLine("object: " + path + " type " + info.type + " title " + info.title);
            int type, size;
            string name, last = null;
            byte[] buffer;
            while (server.Read(out type, out name, out size, out buffer) && size > 0)
            {
                string file = Path.Combine(args[3], name.TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (FileStream stream = new FileStream(file, FileMode.Append)) stream.Write(buffer, 0, size);
                if (name != last) File.AppendAllText(Path.Combine(args[3], "buffers.txt"), type + "\t" + name + Environment.NewLine);
                last = name;
                Console.WriteLine("buffer " + type + " " + name + " " + size);
            }
            server.Close();
            if (!server.PostBackup(Item(args[1]))) return Fail(server, "PostBackup");
            return 0;
        }

        // db-restore <2007|2010> <path> <share folder> <backup folder> [overwrite]: streams the backup back and restores it
        public static int Restore(string[] args)
        {
            if (Usage(args, 4, "db-restore <2007|2010> <path> <share folder> <backup folder> [overwrite]")) return 2;
            MileRel server = Server(args[0], args[2]);
            server.SetRestoreProperties(args[2], args.Length > 4 ? CVSPRestoreOptionType.overwrite : CVSPRestoreOptionType.New, 14);
            server.AppendPropertyList("RestoreSelectedItems", new CVSPDBPath(args[1]).GetSimpanaPath());
            System.Collections.ArrayList options = new System.Collections.ArrayList();
            server.SetPropertyList("RestoreOptionsXML", ref options);
            server.RestoreObjectFailed += e => Console.WriteLine("restore failed: " + e.SPPath + ": " + e.ErrorReason);
            server.RestoreObjectSucceeded += e => Console.WriteLine("restored: " + e.SPPath);
            if (!server.PreRestore(args[1]) || !server.OpenForRestore(args[1])) return Fail(server, "OpenForRestore");
            foreach (string line in File.ReadAllLines(Path.Combine(args[3], "buffers.txt")))
            {
                string[] buffer = line.Split('\t');
                string file = Path.Combine(args[3], buffer[1].TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
                byte[] data = File.ReadAllBytes(file);
                // the agent's buffer names are Windows paths; under Mono the staged names come with '/'
                if (!server.Write(int.Parse(buffer[0]), buffer[1].Replace('/', '\\'), data.Length, data)) return Fail(server, "Write");
            }
            server.Close();
            if (!server.PostRestore(args[1])) return Fail(server, "PostRestore");
            return server.GetFailedObjects() > 0 ? 1 : 0;
        }
    }
}
