using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SPDocFactory;
using SPDocInterface;
using static AgentHost.DocServerCommands;

namespace AgentHost
{
    /// <summary>
    /// The document engines' remaining jobs (039 for 2003, 078 for 2007/2010), loaded through 063's factory and
    /// driven through 011's interfaces as the agent does: the archiving scan with rules (app type 89), large files
    /// read in chunks (app type 78), and archive-and-stub (89). A first argument 2007 or 2010 picks that version.
    /// Folder paths and "-" are as in doc-backup.
    /// </summary>
    public static class DocJobCommands
    {
        private const long JobId = 13;

        private static uint Now => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // one rule per term kind=value; '&' joins terms with CreateLogicalANDRule, '|' joins those with CreateLogicalORRule
        private static IRule Rules(DocServerFactory factory, string text)
        {
            ILogicalOperation or = factory.CreateLogicalORRule();
            foreach (string part in text.Split('|'))
            {
                ILogicalOperation and = factory.CreateLogicalANDRule();
                foreach (string term in part.Split('&'))
                {
                    string[] kv = term.Split(new[] { '=' }, 2);
                    string value = kv.Length > 1 ? kv[1] : "";
                    switch (kv[0].Trim().ToLowerInvariant())
                    {
                        case "age": and.AddRule(factory.CreateAgeRule(uint.Parse(value))); break;
                        case "size": and.AddRule(factory.CreateSizeRule(long.Parse(value))); break;
                        case "versions": and.AddRule(factory.CreateVersionRule(uint.Parse(value))); break;
                        case "owner": and.AddRule(factory.CreateOwnerRule(value)); break;
                        case "group": and.AddRule(factory.CreateOwnerOfGroupRule(value)); break;
                        case "type": and.AddRule(factory.CreateDocumentTypeRule(value)); break;
                        default: throw new ArgumentException("unknown rule " + term + " (age|size|versions|owner|group|type=value)");
                    }
                }
                or.AddRule(and);
            }
            return or;
        }

        // the entry as a file name: the version separator (0x14) becomes ';'
        private static string Staged(string entry) => entry.Replace('\u0014', ';');

        /// <summary>
        /// doc-archive-scan [version] &lt;rules&gt; &lt;vs&gt; &lt;site&gt; &lt;web&gt; &lt;folder|-&gt; &lt;staging dir&gt;: the archiver's
        /// scan, with the rules handed over by SetRules; each listed entry (an older version is its own entry) is
        /// backed up into the staging folder.
        /// </summary>
        public static int ArchiveScan(string[] args)
        {
            args = TakeVersion(args);
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: AgentHost doc-archive-scan [2003|2007|2010] <rules, e.g. owner=CORP\\bob&type=txt|age=30> <vs url> <site url> <web url> <folder path|-> <staging dir>");
                return 2;
            }
            DocServerFactory factory = Load(89);
            if (factory == null) return 1;
            string staging = Directory.CreateDirectory(args[5]).FullName, err = "";
            ISPBackup backup = factory.BackupObject;
            int ret = backup.Initialize(ref err, staging, staging, "Instance001", "SP2K3DocServer", 89, JobId, 0, true, false, 0, "", "");
            if (ret != 0) return Fail("Initialize", ret, err);
            backup.SetDMFlag();
            ret = backup.InitializeDM(ref err, staging, staging, "Instance001", "SP2K3DocServer", 89, JobId, 0, staging, true, false, Now, "", "");
            if (ret != 0) return Fail("InitializeDM", ret, err);
            backup.SetRules(Rules(factory, args[0]));

            List<string> folders = new List<string>();
            if (Arg(args, 4).Length > 0) folders.Add(args[4]);
            else
            {
                string browse = "";
                ret = backup.GetBrowseInfo(ref err, ref browse, args[1], args[2], args[3], "");
                if (ret != 0 || err.Length > 0) return Fail("GetBrowseInfo", ret, err);
                folders.AddRange(File.ReadAllLines(browse.Replace('\\', '/')).Where(l => l.Length > 0));
            }
            int count = 0;
            foreach (string folder in folders)
            {
                string list = "";
                ret = backup.GetFileList(ref err, ref list, args[1], args[2], args[3], folder);
                if (ret != 0) return Fail("GetFileList " + folder, ret, err);
                if (!File.Exists(list.Replace('\\', '/'))) continue;
                foreach (string entry in File.ReadAllLines(list.Replace('\\', '/')).Where(l => l.Length > 0))
                {
                    DateTime modified = DateTime.MinValue;
                    ret = backup.GetTimeInfo(ref err, ref modified, args[1], args[2], args[3], folder, entry);
                    if (ret != 0) return Fail("GetTimeInfo " + entry, ret, err);
                    string attributes = "", sid = "";
                    byte[] meta = null, data = null;
                    ret = backup.BackupItem(ref err, ref attributes, ref meta, ref data, ref sid);
                    if (ret != 0) return Fail("BackupItem " + entry, ret, err);
                    string target = Path.Combine(staging, Staged(folder + "/" + entry).Replace('\u000e', '_'));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (FileStream stream = File.Create(target))
                    {
                        stream.Write(meta, 0, meta.Length);
                        if (data != null) stream.Write(data, 0, data.Length);
                    }
                    Console.WriteLine(Staged(entry) + "\t" + modified.ToString("o") + "\t" + (data == null ? 0 : data.Length) + " bytes");
                    count++;
                }
            }
            backup.CloseDatabase();
            Console.WriteLine(count + " item(s) staged in " + staging);
            return 0;
        }

        /// <summary>
        /// doc-largefile [version] &lt;threshold bytes&gt; &lt;vs&gt; &lt;site&gt; &lt;web&gt; &lt;folder&gt; &lt;file&gt; &lt;out&gt;: backs a document up
        /// with Initialize's large-file threshold; at or over it, BackupItem hands the first chunk and the rest comes
        /// from ReadFileDataInChunks until its last chunk, then large attachments the same way (written to out.N).
        /// </summary>
        public static int LargeFile(string[] args)
        {
            args = TakeVersion(args);
            if (args.Length < 7)
            {
                Console.Error.WriteLine("usage: AgentHost doc-largefile [2003|2007|2010] <threshold bytes> <vs url> <site url> <web url> <folder path> <file name> <out file>");
                return 2;
            }
            DocServerFactory factory = Load(78);
            if (factory == null) return 1;
            string agentDir = Path.GetDirectoryName(Path.GetFullPath(args[6])), err = "";
            ISPBackup backup = factory.BackupObject;
            int ret = backup.Initialize(ref err, agentDir, agentDir, "Instance001", "SP2K3DocServer", 78, JobId, 0, true, false, long.Parse(args[0]), "", "");
            if (ret != 0) return Fail("Initialize", ret, err);
            DateTime modified = DateTime.MinValue;
            ret = backup.GetTimeInfo(ref err, ref modified, args[1], args[2], args[3], Arg(args, 4), Arg(args, 5));
            if (ret != 0) return Fail("GetTimeInfo", ret, err);
            string attributes = "", sid = "", url = "";
            byte[] meta = null, data = null;
            ret = backup.BackupItem(ref err, ref attributes, ref meta, ref data, ref sid);
            if (ret < 0) return Fail("BackupItem", ret, err);
            int chunks = 1;
            long bytes = data == null ? 0 : data.Length;
            using (FileStream stream = File.Create(args[6]))
            {
                stream.Write(meta, 0, meta.Length);
                if (data != null) stream.Write(data, 0, data.Length);
                // 1: a large file, whose further chunks come from the stream the engine opened until it returns 1
                for (bool more = ret == 1; more; )
                {
                    ret = backup.ReadFileDataInChunks(ref err, ref data, ref url, false);
                    if (ret < 0) return Fail("ReadFileDataInChunks", ret, err);
                    if (more = ret == 0)
                    {
                        stream.Write(data, 0, data.Length);
                        bytes += data.Length;
                        chunks++;
                    }
                }
            }
            Console.WriteLine("content: " + bytes + " bytes in " + chunks + " chunk(s)");
            for (int n = 1; backup.HasLargeAttachments() == 1; n++)
            {
                byte[] size = null;
                ret = backup.GetNextLargeAttachmentFileInfo(ref err, ref url, ref size);
                if (ret < 0) return Fail("GetNextLargeAttachmentFileInfo", ret, err);
                if (ret == 1) break;
                chunks = 0;
                using (FileStream stream = File.Create(args[6] + "." + n))
                    while ((ret = backup.ReadFileDataInChunks(ref err, ref data, ref url, chunks == 0)) == 0)
                    {
                        stream.Write(data, 0, data.Length);
                        chunks++;
                    }
                if (ret < 0) return Fail("ReadFileDataInChunks", ret, err);
                Console.WriteLine("attachment " + url + ": " + BitConverter.ToInt64(size, 0) + " bytes in " + chunks + " chunk(s) to " + args[6] + "." + n);
            }
            return 0;
        }

        /// <summary>
        /// doc-archive-stub [version] &lt;stub db dir&gt; &lt;vs&gt; &lt;site&gt; &lt;web&gt; &lt;folder&gt; &lt;file&gt; &lt;version|-&gt; &lt;afile id&gt; [prune days]:
        /// after an archive job, SetDMFlag and InitializeDM with stubs on, MigrateDocument replaces the archived
        /// document (or deletes the archived older version) and records it in the stub database; then
        /// PruneStubsOlderThan.
        /// </summary>
        public static int ArchiveStub(string[] args)
        {
            args = TakeVersion(args);
            if (args.Length < 8)
            {
                Console.Error.WriteLine("usage: AgentHost doc-archive-stub [2003|2007|2010] <stub db dir> <vs url> <site url> <web url> <folder path> <file name> <version|-> <afile id> [prune days]");
                return 2;
            }
            DocServerFactory factory = Load(89);
            if (factory == null) return 1;
            string db = Directory.CreateDirectory(args[0]).FullName, err = "";
            ISPBackup backup = factory.BackupObject;
            backup.SetDMFlag();
            int ret = backup.InitializeDM(ref err, db, db, "Instance001", "SP2K3DocServer", 89, JobId, 0, db, true, true, Now, "", "");
            if (ret != 0) return Fail("InitializeDM", ret, err);
            ret = backup.MigrateDocument(ref err, args[1], args[2], args[3], args[4], args[5], Arg(args, 6), "2", "1", "1", args[7], "0", "");
            if (ret != 0) return Fail("MigrateDocument", ret, err);
            Console.WriteLine("migrated: " + args[5] + (Arg(args, 6).Length > 0 ? " version " + args[6] : ""));
            if (args.Length > 8)
            {
                ret = backup.PruneStubsOlderThan(ref err, int.Parse(args[8]));
                if (ret != 0) return Fail("PruneStubsOlderThan", ret, err);
                Console.WriteLine("pruned stub records older than " + args[8] + " day(s)");
            }
            backup.CloseDatabase();
            return 0;
        }
    }
}
