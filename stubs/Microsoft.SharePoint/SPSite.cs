// Stands in for the document server (Microsoft.SharePoint.dll): site collections and webs of the farm.
// A <site url=".."> element holds its users, groups and root <web>; webs nest.
using System;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        internal readonly XElement X;

        // the url the site was opened with, whose web OpenWeb opens
        readonly string requestUrl;

        internal SPSite(XElement x) { X = x; }

        // opens the site collection whose url is the longest start of the given url
        public SPSite(string requestUrl)
        {
            this.requestUrl = requestUrl;
            X = FarmStore.Root.Descendants("site")
                .Where(s => requestUrl.TrimEnd('/').StartsWith(FarmStore.Get(s, "url").TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => FarmStore.Get(s, "url").Length).FirstOrDefault();
            if (X == null)
                throw new System.IO.FileNotFoundException("The site " + requestUrl + " could not be found in the Web application.");
        }

        public string Url { get { return FarmStore.Get(X, "url"); } }

        public Guid ID { get { return FarmStore.Id(X); } }

        public SPWeb RootWeb { get { return new SPWeb(X.Element("web")); } }

        public SPWebCollection AllWebs { get { return new SPWebCollection(() => X.Descendants("web"), w => new SPWeb(w)); } }

        public SPWebApplication WebApplication { get { return new SPWebApplication(X.Parent); } }

        public SPUser Owner
        {
            get { return RootWeb.SiteUsers[FarmStore.Get(X, "owner")]; }
        }

        public void Dispose() { }
    }

    public partial class SPWeb : IDisposable
    {
        internal readonly XElement X;

        internal SPWeb(XElement x) { X = x; }

        XElement SiteX { get { return X.Ancestors("site").First(); } }

        public SPSite Site { get { return new SPSite(SiteX); } }

        public string Url { get { return FarmStore.Get(X, "url"); } }

        public string Title { get { return FarmStore.Get(X, "title"); } }

        public bool AllowUnsafeUpdates { get; set; }

        public SPUserCollection SiteUsers { get { return new SPUserCollection(SiteX); } }

        public SPUserCollection AllUsers { get { return SiteUsers; } }

        public SPUserCollection SiteAdministrators
        {
            get { return new SPUserCollection(SiteX, u => FarmStore.Get(u, "siteadmin") == "true"); }
        }

        public SPGroupCollection SiteGroups { get { return new SPGroupCollection(SiteX); } }

        public SPGroupCollection Groups { get { return SiteGroups; } }

        // the user this process runs as, added to the site collection on first use
        public SPUser CurrentUser { get { return EnsureUser(WindowsIdentity.GetCurrent().Name); } }

        public SPUser EnsureUser(string logonName)
        {
            SPUserCollection users = SiteUsers;
            if (users.Find("login", logonName) == null)
                users.Add(logonName, "", logonName, "");
            return users[logonName];
        }

        public void Dispose() { }
    }

    public partial class SPWebCollection : SPElementCollection<SPWeb>
    {
        internal SPWebCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select, Func<XElement, SPWeb> wrap) : base(select, wrap) { }
    }
}
