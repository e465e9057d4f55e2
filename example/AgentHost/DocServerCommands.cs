using System;
using System.IO;
using System.Linq;
using SPDocFactory;
using SPDocInterface;

namespace AgentHost
{
    /// <summary>
    /// 039: the 2003 document-server module (SP2K3DocServer.DLL beside AgentHost.exe), loaded through 063's factory
    /// for apptype 78 and driven through 011's interfaces as the agent does. A folder path is the browse output's
    /// "title&lt;0x0E&gt;name" form; "-" stands for no file (the folder or web itself).
    /// A first argument 2007 or 2010 loads that version's module (SP2k7DocServer.DLL / SP2k10DocServer.DLL) instead.
    /// </summary>
    public static class DocServerCommands
    {
        private const int AppType = 78;
        private static string Version = "2003";

        // takes a leading 2003/2007/2010 off the arguments
        internal static string[] TakeVersion(string[] args)
        {
            if (args.Length == 0 || (args[0] != "2003" && args[0] != "2007" && args[0] != "2010")) return args;
            Version = args[0];
            return args.Skip(1).ToArray();
        }

        // the module of the version taken off the arguments, for backup (78) or data migration (89)
        internal static DocServerFactory Load(int appType = AppType)
        {
            DocServerFactory factory = DocServerFactory.Instance;
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            bool loaded = Version == "2010" ? factory.Load2010Assembly(appType, bin) : Version == "2007" ? factory.Load2007Assembly(appType, bin) : factory.Load2003Assembly(appType, bin);
            if (!loaded)
            {
                Console.Error.WriteLine("cannot load the " + Version + " document-server module for app type " + appType + " from " + bin);
                return null;
            }
            return factory;
        }

        // a browse runs without a job (job id 0), so the engine rebuilds its listing file each time
        private static ISPBackup Backup(string agentDir, out string err, long jobId = 1)
        {
            err = "";
            DocServerFactory factory = Load();
            if (factory == null) return null;
            ISPBackup backup = factory.BackupObject;
            return backup.Initialize(ref err, agentDir, agentDir, "Instance001", "SP2K3DocServer", AppType, jobId, 0, true, false, long.MaxValue, "", "") == 0 ? backup : null;
        }

        internal static string Arg(string[] args, int i) => args.Length > i && args[i] != "-" ? args[i] : "";

        internal static int Fail(string what, int ret, string err)
        {
            Console.Error.WriteLine(what + " returned " + ret + (string.IsNullOrEmpty(err) ? "" : ": " + err));
            return 1;
        }

        /// <summary>doc-browse [virtual server url] [site url] [web url] [folder path]: the next level down, one per line</summary>
        public static int Browse(string[] args)
        {
            args = TakeVersion(args);
            string agentDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "docserver-browse")).FullName;
            ISPBackup backup = Backup(agentDir, out string err, 0);
            if (backup == null) return Fail("Initialize", -1, err);
            string file = "";
            int ret = backup.GetBrowseInfo(ref err, ref file, Arg(args, 0), Arg(args, 1), Arg(args, 2), Arg(args, 3));
            if (ret != 0 || err.Length > 0) return Fail("GetBrowseInfo", ret, err);
            Console.Write(File.ReadAllText(file.Replace('\\', '/')));
            return 0;
        }

        /// <summary>doc-backup &lt;vs&gt; &lt;site&gt; &lt;web&gt; &lt;folder&gt; &lt;file|-&gt; &lt;out&gt;: the item's metadata and content (or the folder's data) into out</summary>
        public static int BackupItem(string[] args)
        {
            args = TakeVersion(args);
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: AgentHost doc-backup <vs url> <site url> <web url> <folder path|-> <file name|-> <out file>");
                return 2;
            }
            ISPBackup backup = Backup(Path.GetDirectoryName(Path.GetFullPath(args[5])), out string err);
            if (backup == null) return Fail("Initialize", -1, err);
            DateTime modified = DateTime.MinValue;
            int ret = backup.GetTimeInfo(ref err, ref modified, args[0], args[1], args[2], Arg(args, 3), Arg(args, 4));
            if (ret != 0) return Fail("GetTimeInfo", ret, err);
            if (Arg(args, 4).Length == 0)
            {
                byte[] folderData = null;
                ret = backup.BackupFolder(ref err, ref folderData);
                if (ret != 0) return Fail("BackupFolder", ret, err);
                File.WriteAllBytes(args[5], folderData);
                Console.WriteLine("folder: " + folderData.Length + " bytes");
                return 0;
            }
            string attributes = "", sid = "";
            byte[] meta = null, data = null;
            ret = backup.BackupItem(ref err, ref attributes, ref meta, ref data, ref sid);
            if (ret != 0) return Fail("BackupItem", ret, err);
            using (FileStream stream = File.Create(args[5]))
            {
                stream.Write(meta, 0, meta.Length);
                if (data != null) stream.Write(data, 0, data.Length);
            }
            Console.WriteLine("modified: " + modified.ToString("o"));
            Console.WriteLine("attributes: " + attributes);
            Console.WriteLine("metadata: " + meta.Length + " bytes, content: " + (data == null ? 0 : data.Length) + " bytes");
            return 0;
        }

        /// <summary>doc-restore &lt;staged file&gt; &lt;vs&gt; &lt;site&gt; &lt;web&gt; &lt;folder&gt; &lt;file|-&gt; [outofplace]: RestoreFile, or RestoreFolder for "-"</summary>
        public static int Restore(string[] args)
        {
            args = TakeVersion(args);
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: AgentHost doc-restore <staged file> <vs url> <site url> <web url> <folder path|-> <file name|-> [outofplace]");
                return 2;
            }
            DocServerFactory factory = Load();
            if (factory == null) return 1;
            ISPRestore restore = factory.RestoreObject;
            string staging = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "docserver-staging")).FullName;
            restore.Initialize(false, args.Length > 6 && args[6] == "outofplace", true, false, "SP2K3DocServer", staging, "Instance001", AppType, 1, 0,
                true, long.MaxValue, staging, "", "");
            string err = "";
            int ret = Arg(args, 5).Length == 0
                ? restore.RestoreFolder(ref err, args[0], args[1], args[2], args[3], Arg(args, 4), 0)
                : restore.RestoreFile(ref err, args[0], args[1], args[2], args[3], Arg(args, 4), args[5]);
            // 1000/1001: the list or web must be restored (RestoreFolder) first
            if (ret < 0 || ret == 1000 || ret == 1001) return Fail("Restore", ret, err);
            Console.WriteLine(ret == 1 ? "skipped: exists" : "restored");
            return 0;
        }

        /// <summary>doc-users: the groups, roles and users of all sites, as the user scanner reports them</summary>
        public static int Users(string[] args)
        {
            args = TakeVersion(args);
            DocServerFactory factory = Load();
            if (factory == null) return 1;
            Console.WriteLine(factory.UserScanner.GetGroupsAndUsers());
            return 0;
        }
    }
}
