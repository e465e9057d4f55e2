using System;
using System.IO;
using CVSPUtilsNamespace;
using MileRelInterfaceNamespace;
using ZenriVio;

namespace AgentHost
{
    /// <summary>
    /// 059 with 002: the native agent's old-format restore through the site-level server BrilaFen. With the
    /// IsOldDataFormat property set, each item's staged file (as doc-backup wrote it) is written to staging as one data
    /// file (OpenForRestore, Write, Close), and PostRestore hands each one to 002, which loads SP2k7DocServer.DLL or
    /// SP2k10DocServer.DLL from its own folder and restores it into the farm. The web is opened and closed first, as
    /// the server closes an item only after its web.
    /// </summary>
    public static class OldFormatCommands
    {
        // site-restore-old <2007|2010> <staging dir> <restore option> <web url> {<list or folder url|-> <file|-> <staged file>}...
        public static int SiteRestoreOld(string[] args)
        {
            if (args.Length < 7 || (args.Length - 4) % 3 != 0 || (args[0] != "2007" && args[0] != "2010"))
            {
                Console.Error.WriteLine("usage: AgentHost site-restore-old <2007|2010> <staging dir> <restore option> <web url> {<list or folder url|-> <file name|-> <staged file>}...");
                return 2;
            }
            // the agent's job logger: 002 hands its application, instance and job on to the module
            CVSPLogger.Initialize("SP2K3DocServer", "Instance001", 1);
            BrilaFen server = MileRelCommands.Create(args[1]);
            server.SetRestoreProperties(Path.GetFullPath(args[1]), (CVSPRestoreOptionType)Enum.Parse(typeof(CVSPRestoreOptionType), args[2], true),
                (int)(args[0] == "2010" ? CVSPBase.SPVersion.SP2010 : CVSPBase.SPVersion.SP2007));
            server.SetProperty("IsOldDataFormat", true);
            server.RestoreObjectSucceeded += e => Console.WriteLine("restored: " + CVSPPath.GetDecodedPath(e.SPPath));
            server.RestoreObjectSkipped += e => Console.WriteLine("skipped: " + CVSPPath.GetDecodedPath(e.SPPath));
            int failed = 0;
            server.RestoreObjectFailed += e => { failed++; Console.WriteLine("failed: " + CVSPPath.GetDecodedPath(e.SPPath) + ": " + e.ErrorReason); };
            string web = args[3].TrimEnd('/'), webApp = MileRelCommands.WebApplicationOf(web, out string site);
            string webPath = new CVSPPath(webApp, site, web, "", true).GetSPPath();
            if (!server.PreRestore(webPath) || !server.OpenForRestore(webPath)) return MileRelCommands.Failed(server, "OpenForRestore " + web);
            server.Close();
            for (int i = 4; i < args.Length; i += 3)
            {
                string sub = args[i] == "-" ? "" : args[i].Trim('/');
                if (args[i + 1] != "-") sub = (sub == "" ? "" : sub + "/") + args[i + 1];
                string spPath = new CVSPPath(webApp, site, web, sub, true).GetSPPath();
                server.AppendPropertyList("RestoreSelectedItems", spPath);
                if (!server.PreRestore(spPath) || !server.OpenForRestore(spPath)) return MileRelCommands.Failed(server, "OpenForRestore " + sub);
                byte[] data = File.ReadAllBytes(args[i + 2]);
                for (int at = 0; at < data.Length; at += 131072)
                {
                    byte[] chunk = new byte[Math.Min(131072, data.Length - at)];
                    Array.Copy(data, at, chunk, 0, chunk.Length);
                    if (!server.Write(0, "", chunk.Length, chunk)) return MileRelCommands.Failed(server, "Write " + sub);
                }
                server.Close();
            }
            if (!server.PostRestore("")) return MileRelCommands.Failed(server, "PostRestore");
            server.CleanUp();
            return failed == 0 ? 0 : 1;
        }
    }
}
