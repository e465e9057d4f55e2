using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace AgentHost
{
    /// <summary>
    /// 006, 048, 050: remote blob storage. The feature receiver and the timer job of 048 are started as the
    /// document server starts them (feature framework, timer service); 006's installer as its console would
    /// run it; 050's archiving rules as the archiver calls them. The farm is the one SHAREPOINT_FARM names.
    /// </summary>
    public static class RbsCommands
    {
        private static bool Usage(string[] args, int count, string usage)
        {
            if (args.Length >= count) return false;
            Console.Error.WriteLine("usage: AgentHost " + usage);
            return true;
        }

        private static void PrintJobs()
        {
            foreach (SPJobDefinition job in SPFarm.Local.TimerService.JobDefinitions)
                Console.WriteLine("timer job: " + job.Name + " (" + job.DisplayName + ")");
        }

        // rbs-feature-activate: the feature framework activating the RBS timer feature
        public static int FeatureActivate(string[] args)
        {
            new CVSPRBSTimerJobNamespace.Features.Feature1.Feature1EventReceiver().FeatureActivated(new SPFeatureReceiverProperties());
            PrintJobs();
            return 0;
        }

        // rbs-feature-deactivate: the feature framework deactivating it
        public static int FeatureDeactivate(string[] args)
        {
            new CVSPRBSTimerJobNamespace.Features.Feature1.Feature1EventReceiver().FeatureDeactivating(new SPFeatureReceiverProperties());
            PrintJobs();
            return 0;
        }

        // rbs-timerjob-run <job name>: the timer service running a registered job
        public static int TimerJobRun(string[] args)
        {
            if (Usage(args, 1, "rbs-timerjob-run <job name>")) return 2;
            SPJobDefinition job = SPFarm.Local.TimerService.JobDefinitions.FirstOrDefault(j => j.Name == args[0]);
            if (job == null)
            {
                Console.WriteLine("no timer job " + args[0]);
                return 1;
            }
            job.Execute(Guid.Empty);
            Console.WriteLine("Execute: " + job.DisplayName + " done");
            return 0;
        }

        // rbs-configure -database <db> -databaseserver <server> -webapp <url> -cachelocation <dir> [-minimumblobstoragesize <KB>]
        public static int Configure(string[] args)
        {
            DalreDex.BririVio installer = new DalreDex.BririVio();
            if (!installer.ParseArguments(args))
            {
                Console.Error.WriteLine("usage: AgentHost rbs-configure -database <db> -databaseserver <server> -webapp <url> -cachelocation <dir> [-minimumblobstoragesize <KB>]");
                return 2;
            }
            bool ret = installer.InstallRBSfromGui(installer.RBSPropertiesList);
            Console.WriteLine("InstallRBSfromGui: " + ret);
            return ret ? 0 : 1;
        }

        // rbs-list <web application url>: the content databases with their RBS state per web server
        public static int List(string[] args)
        {
            if (Usage(args, 1, "rbs-list <web application url>")) return 2;
            foreach (DalreDex.RBSProperties p in new DalreDex.BririVio().DatabaseListforWeb(args[0]))
            {
                Console.WriteLine(p.sDatabaseName + " on " + p.sDatabaseServer + ": " + p.bRBSEnabled + ", minimum " + p.nMinimumBlobStorageSize + " KB, cache " + p.sRBSCacheLocation);
                foreach (KeyValuePair<string, string> s in p.StatusList ?? new Dictionary<string, string>())
                    Console.WriteLine("  " + s.Key + ": " + s.Value);
            }
            return 0;
        }

        // rbs-stublist <sql server> <content db> <user> <password> <age days> <blob file>...: the blobs older than
        // the age that the archiving rules pick for stubbing
        public static int StubList(string[] args)
        {
            if (Usage(args, 6, "rbs-stublist <sql server> <content db> <user> <password> <age days> <blob file>...")) return 2;
            LorleVo.BelreZo archiver = new LorleVo.BelreZo();
            bool ret = archiver.Initialize(args[2], args[3]) && archiver.OpenSqlConnection(args[0], args[1]);
            Console.WriteLine("OpenSqlConnection: " + ret);
            if (ret)
            {
                LorleVo.LogicalANDRule rules = new LorleVo.LogicalANDRule();
                rules.AddRule(new LorleVo.AgeRule(uint.Parse(args[4])));
                archiver.Rules = rules;
                ret = archiver.QueryBlobMetainfo(new ArrayList(args.Skip(5).ToArray())) && archiver.ApplyMigrationRules();
                Console.WriteLine("QueryBlobMetainfo: " + ret);
                foreach (string blob in archiver.hStubList) Console.WriteLine("stub: " + blob);
            }
            archiver.Cleanup();
            return ret ? 0 : 1;
        }
    }
}
