// Stands in for the document server's 2003 administration model (Microsoft.SharePoint.dll): what the backup
// engine asks of the global admin object and of a virtual server, and site-collection creation.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPGlobalAdmin
    {
        // the 2003 object model
        public Version Version { get { return new Version(6, 0, 2, 6411); } }

        // the user running the agent administers the stand-in farm when the farm names it, or names nobody
        public bool IsCurrentUserGlobalAdmin()
        {
            string admins = FarmStore.Get(FarmStore.Root, "admins");
            return admins == "" || admins.Split(';').Any(a => string.Compare(a, System.Security.Principal.WindowsIdentity.GetCurrent().Name, true) == 0);
        }
    }

    public partial class SPVirtualServer
    {
        public SPWebTemplateCollection GetWebTemplates(uint lcid) { return new SPWebTemplateCollection(lcid); }
    }

    public partial class SPSiteCollection
    {
        // a new site collection with its root web, its owner as first user and site administrator
        public SPSite Add(string siteUrl, string title, string description, uint nLCID, string webTemplate, string ownerLogin, string ownerName, string ownerEmail)
        {
            string url = siteUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? siteUrl : FarmStore.Get(webApp, "url").TrimEnd('/') + "/" + siteUrl.TrimStart('/');
            if (webApp.Elements("site").Any(s => FarmStore.Same(FarmStore.Get(s, "url"), url)))
                throw new SPException("Another site already exists at " + url + ".");
            string[] template = (webTemplate ?? "STS#0").Split('#');
            XElement site = new XElement("site", new XAttribute("id", Guid.NewGuid()), new XAttribute("url", url), new XAttribute("owner", ownerLogin ?? ""),
                new XElement("user", new XAttribute("login", ownerLogin ?? ""), new XAttribute("name", ownerName ?? ""), new XAttribute("email", ownerEmail ?? ""), new XAttribute("siteadmin", "true")),
                new XElement("web", new XAttribute("id", Guid.NewGuid()), new XAttribute("url", url), new XAttribute("title", title ?? ""), new XAttribute("description", description ?? ""),
                    new XAttribute("language", nLCID), new XAttribute("template", template[0]), new XAttribute("configuration", template.Length > 1 ? template[1] : "0")));
            webApp.Add(site);
            FarmStore.Save();
            return new SPSite(site);
        }
    }
}
