// Stands in for the document server (Microsoft.SharePoint.dll): what a web holds and its settings. A <web> element
// keeps its lists, sub-webs, <role name=".." mask=".."><member login=".."/></role> elements, <alert/> elements
// and settings (title, description, author, language, template, configuration, theme, ...) as attributes.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        string A(string name) { return FarmStore.Get(X, name); }

        public string Name { get { return IsRootWeb ? "" : Url.Substring(Url.TrimEnd('/').LastIndexOf('/') + 1); } }

        public string Description { get { return A("description"); } set { FarmValue.Set(X, "description", value); } }

        public bool IsRootWeb { get { return X.Parent.Name == "site"; } }

        public SPWeb ParentWeb { get { return IsRootWeb ? null : new SPWeb(X.Parent); } }

        public SPUser Author { get { return EnsureUser(A("author") == "" ? FarmStore.Get(SiteX, "owner") : A("author")); } }

        public uint Language { get { return (uint)FarmValue.Int(X, "language", 1033); } }

        public CultureInfo Locale { get { return new CultureInfo(FarmValue.Int(X, "locale", 1033)); } set { FarmValue.Set(X, "locale", value.LCID); } }

        public int CurrencyLocaleID { get { return FarmValue.Int(X, "currencylocale", 1033); } set { FarmValue.Set(X, "currencylocale", value); } }

        public string WebTemplate { get { return A("template") == "" ? "STS" : A("template"); } }

        public short Configuration { get { return (short)FarmValue.Int(X, "configuration"); } }

        public string Theme { get { return A("theme"); } }

        public void ApplyTheme(string strNewTheme) { FarmValue.Set(X, "theme", strNewTheme); }

        public string AlternateHeader { get { return A("alternateheader"); } set { FarmValue.Set(X, "alternateheader", value); } }

        public string PortalName { get { return A("portalname"); } set { FarmValue.Set(X, "portalname", value); } }

        public string PortalUrl { get { return A("portalurl"); } set { FarmValue.Set(X, "portalurl", value); } }

        public bool PresenceEnabled { get { return FarmValue.Bool(X, "presence"); } set { FarmValue.Set(X, "presence", value); } }

        /// <summary>
        /// The setter writes an uniqueperm attribute that the getter never reads. The getter is
        /// true only for the root web or a web with role elements of its own, so setting the
        /// property changes nothing it reports, unlike SharePoint, where setting it breaks or
        /// restores permission inheritance.
        /// </summary>
        public bool HasUniquePerm { get { return IsRootWeb || X.Elements("role").Any(); } set { FarmValue.Set(X, "uniqueperm", value); } }

        public WebAnonymousState AnonymousState { get { return (WebAnonymousState)FarmValue.Int(X, "anonymous"); } set { FarmValue.Set(X, "anonymous", (int)value); } }

        public enum WebAnonymousState { Disabled, Enabled, On }

        public SPRegionalSettings RegionalSettings { get { return new SPRegionalSettings(X); } }

        public SPListCollection Lists { get { return new SPListCollection(X); } }

        public SPListTemplateCollection ListTemplates { get { return new SPListTemplateCollection(); } }

        public SPWebCollection Webs { get { return new SPWebCollection(() => X.Elements("web"), w => new SPWeb(w)) { parent = X }; } }

        public SPFolderCollection Folders { get { return new SPFolderCollection(X); } }

        public SPFileCollection Files { get { return new SPFileCollection(X); } }

        public SPRoleCollection Roles { get { return new SPRoleCollection(X); } }

        public SPPermissionCollection Permissions { get { return new SPPermissionCollection(X); } }

        public SPUserCollection Users { get { return new SPUserCollection(() => X.Elements("role").Elements("member").Select(m => SiteX.Elements("user").FirstOrDefault(u => string.Compare(FarmStore.Get(u, "login"), FarmStore.Get(m, "login"), true) == 0)).Where(u => u != null).Distinct()); } }

        public bool IncludeSupportingFolders { get; set; }

        /// <summary>
        /// A null login gives the alerts of every web in the site collection, not only this one,
        /// unlike SharePoint, where a web's Alerts holds that web's alerts.
        /// </summary>
        public SPAlertCollection Alerts { get { return new SPAlertCollection(SiteX, null); } }

        // a folder by its url relative to the web (or server-relative): the list first, then its folders
        internal XElement FindFolder(string url)
        {
            string rel = url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(url).AbsolutePath : url;
            string own = ServerRelativeUrl.TrimEnd('/');
            if (own != "" && rel.StartsWith(own + "/", StringComparison.OrdinalIgnoreCase)) rel = rel.Substring(own.Length);
            string[] parts = Uri.UnescapeDataString(rel).Split(new[] { '/' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            XElement list = X.Elements("list").FirstOrDefault(l => string.Compare(SPFolder.ListName(l), parts[0], true) == 0);
            return list == null || parts.Length == 1 ? list : SPFolderCollection.Resolve(list, parts[1]);
        }

        public SPFolder GetFolder(string strUrl) { return new SPFolder(FindFolder(strUrl)); }

        public SPFile GetFile(string strUrl)
        {
            int cut = strUrl.TrimEnd('/').LastIndexOf('/');
            XElement folder = cut < 0 ? null : FindFolder(strUrl.Substring(0, cut));
            string name = Uri.UnescapeDataString(strUrl.Substring(cut + 1));
            XElement item = folder == null ? null : folder.Elements("item").FirstOrDefault(i => string.Compare(FarmStore.Get(i, "name"), name, true) == 0);
            return new SPFile(item);
        }

        public WebPartPages.SPWebPartCollection GetWebPartCollection(string strUrl, WebPartPages.Storage storage)
        {
            return GetFile(strUrl).GetWebPartCollection(storage);
        }

        public void Close() { }

        public void Update() { FarmStore.Save(); }
    }

    public partial class SPWebCollection
    {
        internal XElement parent;

        public SPWeb this[string url]
        {
            get { XElement w = select().FirstOrDefault(x => FarmStore.Same(new SPWeb(x).Name, url) || FarmStore.Same(FarmStore.Get(x, "url"), url)); return new SPWeb(w); }
        }

        // a sub-web at the given url (relative to its parent web) with the template "NAME#configuration"
        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, string strWebTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            // useUniquePermissions and bConvertIfThere are ignored, unlike SharePoint, which uses
            // them for permission inheritance and for converting an existing folder. The template
            // is split on '#', so STS#1 is stored as template STS with configuration 1.
            string url = strWebUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? strWebUrl : FarmStore.Get(parent, "url").TrimEnd('/') + "/" + strWebUrl.TrimStart('/');
            if (parent.Descendants("web").Any(w => FarmStore.Same(FarmStore.Get(w, "url"), url)))
                throw new SPException("The web site address \"" + url + "\" is already in use.");
            string[] template = (strWebTemplate ?? "STS#0").Split('#');
            XElement w2 = new XElement("web", new XAttribute("id", Guid.NewGuid()), new XAttribute("url", url), new XAttribute("title", strTitle),
                new XAttribute("description", strDescription ?? ""), new XAttribute("language", nLCID), new XAttribute("template", template[0]),
                new XAttribute("configuration", template.Length > 1 ? template[1] : "0"));
            parent.Add(w2);
            FarmStore.Save();
            return new SPWeb(w2);
        }
    }

    public partial class SPSite
    {
        public string PortalName { get { return RootWeb.PortalName; } set { RootWeb.PortalName = value; } }

        public string PortalUrl { get { return RootWeb.PortalUrl; } set { RootWeb.PortalUrl = value; } }

        public SPWebTemplateCollection GetWebTemplates(uint lcid) { return new SPWebTemplateCollection(lcid); }

        public SPWeb OpenWeb(string strUrl)
        {
            string url = strUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? strUrl : new Uri(new Uri(Url), strUrl).ToString();
            XElement w = X.Descendants("web").FirstOrDefault(x => FarmStore.Same(FarmStore.Get(x, "url"), url));
            if (w == null) throw new System.IO.FileNotFoundException("There is no Web named \"" + strUrl + "\".");
            return new SPWeb(w);
        }
    }

    public class SPWebTemplate
    {
        internal SPWebTemplate(string name, int id) { Name = name; ID = id; }

        public string Name { get; private set; }

        public int ID { get; private set; }
    }

    // the site definitions the farm offers: those that its webs use, and the team site
    public class SPWebTemplateCollection : SPElementCollection<SPWebTemplate>
    {
        /// <summary>
        /// The lcid is ignored, and every template gets ID 1 and the suffix #0, unlike SharePoint,
        /// where each site definition has its own ID.
        /// </summary>
        internal SPWebTemplateCollection(uint lcid)
            : base(() => FarmStore.Root.Descendants("web").Select(w => FarmStore.Get(w, "template") == "" ? "STS" : FarmStore.Get(w, "template")).Concat(new[] { "STS" })
                        .Distinct().Select(t => new XElement("template", new XAttribute("name", t + "#0"))),
                   t => new SPWebTemplate(FarmStore.Get(t, "name"), 1)) { }
    }

    public partial class SPRegionalSettings
    {
        readonly XElement web;

        internal SPRegionalSettings(XElement web) { this.web = web; }

        public short AdjustHijriDays { get { return (short)FarmValue.Int(web, "hijri"); } set { FarmValue.Set(web, "hijri", value); } }

        public short CalendarType { get { return (short)FarmValue.Int(web, "calendar", 1); } set { FarmValue.Set(web, "calendar", value); } }

        public short Collation { get { return (short)FarmValue.Int(web, "collation"); } set { FarmValue.Set(web, "collation", value); } }

        public bool Time24 { get { return FarmValue.Bool(web, "time24"); } set { FarmValue.Set(web, "time24", value); } }

        public SPTimeZone TimeZone { get { return new SPTimeZone(web); } }
    }

    public class SPTimeZone
    {
        readonly XElement web;

        internal SPTimeZone(XElement web) { this.web = web; }

        public ushort ID { get { return (ushort)FarmValue.Int(web, "timezone"); } set { FarmValue.Set(web, "timezone", value); } }

        // the farm keeps times in UTC
        public DateTime LocalTimeToUTC(DateTime date) { return date; }

        /// <summary>
        /// Both conversions return the date unchanged, whatever the time zone ID holds, while
        /// SharePoint converts through the web's time zone.
        /// </summary>
        public DateTime UTCToLocalTime(DateTime date) { return date; }
    }
}
