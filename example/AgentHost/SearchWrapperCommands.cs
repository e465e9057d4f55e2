/*
 * Runs one operation of the headless search API from the command line. The method fills a
 * parameter object with defaults and the keyword, then sets any public property named in
 * Property=value arguments through reflection, builds the API on those parameters and calls the
 * chosen operation. It returns 2 for bad usage or an unknown parameter or operation, 1 when the
 * operation returns false or throws, and 0 on success.
 */
using System;
using System.Collections;
using System.Reflection;
using CVSearchAndDBWrapper;

namespace AgentHost
{
    /// <summary>
    /// 064: the headless search job as its web-services caller drives it: fill CVSearchAndDBParams,
    /// create CVWebServerSearchAPI and call one of its operations.
    /// </summary>
    public static class SearchWrapperCommands
    {
        // search-wrapper <ops|search|refcopy> <keyword> [Property=value ...]
        // Property is any CVSearchAndDBParams property (e.g. FastServer=host BasePort=13000
        // DM2ConnectionString=... JobID=7 TagListAdd=a,b DoLegalHold=true LegalHoldName=x).
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AgentHost search-wrapper <ops|search|refcopy> <keyword> [Property=value ...]");
                return 2;
            }
            // Defaults are set before the argument loop, so a Property=value argument with the
            // same name overrides them.
            CVSearchAndDBParams p = new CVSearchAndDBParams();
            p.ApplicationName = "CVSearchAndDBWrapper";
            p.OpFlags = 1; // CV_SEARCHDBOP_SEARCH
            p.ERMConnectorInformation = string.Empty;
            p.Keywords = args[1];
            for (int i = 2; i < args.Length; i++)
            {
                // Only the first '=' splits name from value, so DM2ConnectionString=Server=x gives
                // the name DM2ConnectionString and the value Server=x.
                int eq = args[i].IndexOf('=');
                // Names match case-insensitively (jobid=7 finds JobID); an argument without '='
                // gets a null property and is reported as unknown.
                PropertyInfo prop = eq < 0 ? null : typeof(CVSearchAndDBParams).GetProperty(args[i].Substring(0, eq),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (prop == null)
                {
                    Console.Error.WriteLine("unknown parameter: " + args[i]);
                    return 2;
                }
                string value = args[i].Substring(eq + 1);
                // ArrayList properties take a comma list (TagListAdd=a,b becomes two items), enums
                // parse by name ignoring case, and everything else goes through
                // Convert.ChangeType; a value that does not convert throws here, before the try
                // below.
                object v = prop.PropertyType == typeof(ArrayList) ? new ArrayList(value.Split(','))
                    : prop.PropertyType.IsEnum ? Enum.Parse(prop.PropertyType, value, true)
                    : Convert.ChangeType(value, prop.PropertyType);
                prop.SetValue(p, v, null);
            }
            // The try covers the constructor and the operation: any exception prints its type and
            // message and returns 1.
            try
            {
                CVWebServerSearchAPI api = new CVWebServerSearchAPI(p);
                bool ok;
                // The operation name is case-insensitive, and an unknown one is rejected only
                // after the API object has been constructed.
                switch (args[0].ToLowerInvariant())
                {
                    case "ops": ok = api.doOperations(); break;
                    case "search": ok = api.PerformSearch(); break;
                    case "refcopy": ok = api.SubmitItemsForReferenceCopy(); break;
                    default:
                        Console.Error.WriteLine("unknown operation: " + args[0]);
                        return 2;
                }
                Console.WriteLine("result: " + ok);
                return ok ? 0 : 1;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }
    }
}
