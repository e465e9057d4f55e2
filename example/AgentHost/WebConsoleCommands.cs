using System;
using System.Collections.Generic;
using System.IO;
using DM2WebLib;

namespace AgentHost
{
    /// <summary>
    /// 074: the web console library's jobs that a host process calls. A service host hands dmConf
    /// its database settings (SetDBInfo) and reads them back; the search page turns an old search
    /// request, or a keyword, into the content index's CVSearchReq.
    /// </summary>
    public static class WebConsoleCommands
    {
        // webconsole-dbinfo <csdb connect string> <dm2 connect string> <staging path> <client host> <instance>
        public static int DbInfo(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: AgentHost webconsole-dbinfo <csdb> <dm2db> <staging path> <client host> <instance>");
                return 2;
            }
            dmConf.SetDBInfo(args[0], args[1], args[2], args[3], args[4]);
            Console.WriteLine("csdb: " + dmConf.GetDorneNiaDBConnectionString());
            Console.WriteLine("dm2db: " + dmConf.GetDBConnectionString());
            Console.WriteLine("srmdb: " + dmConf.GetSRMDBConnectionString());
            return 0;
        }

        // webconsole-search-convert <SearchRequest xml file>: the old request as the content index's CVSearchReq
        public static int SearchConvert(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AgentHost webconsole-search-convert <SearchRequest xml file>");
                return 2;
            }
            DM2ContentIndexingMsg.SearchRequest old = (DM2ContentIndexingMsg.SearchRequest)XMLHelper.ReadXml(File.ReadAllText(args[0]), new DM2ContentIndexingMsg.SearchRequest());
            if (old == null)
            {
                Console.Error.WriteLine("not a search request: " + args[0]);
                return 1;
            }
            Console.WriteLine(XMLHelper.encode(new SearchRequestConverter(old).getNewRequest()));
            return 0;
        }

        // webconsole-search-keyword <keyword> <user guid> <start> <page size> [client [path]] [param=value ...]
        public static int SearchKeyword(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: AgentHost webconsole-search-keyword <keyword> <user guid> <start> <page size> [client [path]] [param=value ...]");
                return 2;
            }
            SearchRequestConverter converter = new SearchRequestConverter(args[0], DM2ContentIndexingMsg.SiteMode.ONLINE, args[1], int.Parse(args[2]), int.Parse(args[3]));
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            List<string> rest = new List<string>();
            for (int i = 4; i < args.Length; i++)
            {
                int eq = args[i].IndexOf('=');
                if (eq > 0) queryParams[args[i].Substring(0, eq)] = args[i].Substring(eq + 1);
                else rest.Add(args[i]);
            }
            if (rest.Count > 0) converter.AddFilePath(rest[0], rest.Count > 1 ? rest[1] : null);
            converter.AddQueryParameters(queryParams);
            Console.WriteLine(XMLHelper.encode(converter.getNewRequest()));
            return 0;
        }
    }
}
