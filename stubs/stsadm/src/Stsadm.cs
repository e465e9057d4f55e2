// Stands in for the document server's command-line admin tool (stsadm.exe), with the two operations the
// agent runs: "-o enumsites -url <web application url>" prints the site collections as XML, and
// "-o adduser -url <site> -userlogin .. -useremail .. -username .. -role .. [-siteadmin]" adds a user.
// Both work on the farm of the stand-in object model (SHAREPOINT_FARM). Failures print and exit with -1.
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Stsadm
{
    static class Program
    {
        static int Main(string[] args)
        {
            // "-name value" pairs; a name with no value after it (e.g. -siteadmin) maps to ""
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-")) continue;
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                options[args[i].Substring(1)] = hasValue ? args[++i] : "";
            }
            string operation, url;
            if (!options.TryGetValue("o", out operation) || !options.TryGetValue("url", out url) || url == "")
            {
                Console.WriteLine("Usage: stsadm -o enumsites -url <url> | -o adduser -url <url> -userlogin <login> -useremail <email> -username <name> -role <role> [-siteadmin]");
                return -1;
            }
            try
            {
                if (operation.ToLower() == "enumsites")
                    return EnumSites(url);
                if (operation.ToLower() == "adduser")
                    return AddUser(url, options);
                Console.WriteLine("Command line error. Unknown operation '{0}'.", operation);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return -1;
        }

        static int EnumSites(string url)
        {
            SPWebApplication webApp = SPWebApplication.Lookup(new Uri(url));
            if (webApp == null)
            {
                Console.WriteLine("The Web application at {0} could not be found.", url);
                return -1;
            }
            Console.WriteLine("<Sites Count=\"{0}\">", webApp.Sites.Count);
            foreach (SPSite site in webApp.Sites)
                Console.WriteLine("  <Site Url=\"{0}\" Owner=\"{1}\" />", SecurityElement.Escape(site.Url), SecurityElement.Escape(site.Owner.LoginName));
            Console.WriteLine("</Sites>");
            return 0;
        }

        static int AddUser(string url, Dictionary<string, string> options)
        {
            string login, email, name;
            options.TryGetValue("userlogin", out login);
            options.TryGetValue("useremail", out email);
            options.TryGetValue("username", out name);
            if (string.IsNullOrEmpty(login))
            {
                Console.WriteLine("Command line error. Missing -userlogin.");
                return -1;
            }
            using (SPSite site = new SPSite(url))
            {
                SPWeb web = site.RootWeb;
                web.AllUsers.Add(login, email ?? "", name ?? "", "");
                SPUser user = web.SiteUsers[login];
                if (options.ContainsKey("siteadmin"))
                {
                    user.IsSiteAdmin = true;
                    user.Update();
                }
            }
            Console.WriteLine("Operation completed successfully.");
            return 0;
        }
    }
}
