/*
 * Loads a document-server module through the shared factory for a numeric app type and bin folder,
 * using LoadAssembly when no version is given or the matching versioned loader for 2003, 2007 or
 * 2010. It then prints the detected version, the load result, the version in use and the concrete
 * types of the backup, restore and user-scanner objects. Bad arguments exit with 2, a failed load
 * with 1, and a successful load with 0.
 */
using System;
using SPDocFactory;

namespace AgentHost
{
    /// <summary>063: the agent asks the factory for the document-server module of the installed version.</summary>
    public static class DocFactoryCommands
    {
        /// <summary>docfactory &lt;apptype&gt; &lt;bindir&gt; [2003|2007|2010]</summary>
        public static int Load(string[] args)
        {
            // A non-numeric app type is treated as a usage error, just like a missing bin folder.
            if (args.Length < 2 || !int.TryParse(args[0], out int appType))
            {
                Console.Error.WriteLine("usage: AgentHost docfactory <apptype 78|89|607> <bindir> [2003|2007|2010]");
                return 2;
            }
            DocServerFactory factory = DocServerFactory.Instance;
            // Without a third argument the version is null, so the switch takes the LoadAssembly
            // case.
            string version = args.Length > 2 ? args[2] : null;
            bool loaded;
            switch (version)
            {
                case null: loaded = factory.LoadAssembly(appType, args[1]); break;
                case "2003": loaded = factory.Load2003Assembly(appType, args[1]); break;
                case "2007": loaded = factory.Load2007Assembly(appType, args[1]); break;
                case "2010": loaded = factory.Load2010Assembly(appType, args[1]); break;
                default:
                    Console.Error.WriteLine("unknown version " + version);
                    return 2;
            }
            Console.WriteLine("detected version: " + DocServerFactory.GetSharePointVersion(factory));
            Console.WriteLine("loaded: " + loaded);
            Console.WriteLine("version in use: " + factory.SharePointVersion);
            Console.WriteLine("backup: " + Describe(factory.BackupObject));
            Console.WriteLine("restore: " + Describe(factory.RestoreObject));
            Console.WriteLine("user scanner: " + Describe(factory.UserScanner));
            // The exit code depends only on the load result; any of the printed objects may still
            // be null and shows as "none".
            return loaded ? 0 : 1;
        }

        private static string Describe(object o) => o == null ? "none" : o.GetType().FullName;
    }
}
