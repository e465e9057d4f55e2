// Stands in for the document server (Microsoft.SharePoint.dll): what the backup agent's bridges use of the farm
// objects. Site-collection backup writes the <site> element with the contents of its files into one XML file;
// restore reads it back into a web application under the url it is given. Prefixes are <prefix name=".."
// type=".."/> elements of a web application; a content database holds the sites whose database="" attribute
// names it (the web application's first database holds the sites that name none).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration.Backup;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm : IBackupRestore
    {
        public string Name { get { return DisplayName; } }

        // the farm whose configuration database the connection string names
        public static SPFarm Open(string connectionString)
        {
            // Only the database name in the string is checked, and the data source it names is
            // ignored. The document server connects to the configuration database on that server.
            string name = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString).InitialCatalog;
            if (!FarmStore.Root.Elements("server").Elements("dbinstance").Elements("database").Any(d => FarmStore.Get(d, "type") == "config" && string.Compare(FarmStore.Get(d, "name"), name, true) == 0))
                throw new SPException("Cannot connect to the configuration database " + name + ".");
            return Local;
        }

        // adds this machine to the farm's servers
        public void Join()
        {
            if (SPServer.Local != null) return;
            FarmStore.Root.Add(new XElement("server", new XAttribute("name", Environment.MachineName), new XAttribute("role", "WebFrontEnd")));
            FarmStore.Save();
        }
    }

    public partial class SPWebService : IBackupRestore
    {
    }

    public partial class SPDatabase : IBackupRestore
    {
        // the farm server whose database instance holds it, or the one its connection string names
        public SPServer Server
        {
            get
            {
                if (X.Parent != null && X.Parent.Name == "dbinstance") return new SPServer(X.Parent.Parent);
                string host = new System.Data.SqlClient.SqlConnectionStringBuilder(DatabaseConnectionString).DataSource.Split('\\')[0];
                return new SPServer(FarmStore.Root.Elements("server").FirstOrDefault(s => string.Compare(FarmStore.Get(s, "name"), host, true) == 0) ?? new XElement("server", new XAttribute("name", host)));
            }
        }

        public bool Exists { get { return X.Document != null; } }
    }

    // a service application of the farm; the farm of this stand-in holds none
    public partial class SPServiceApplication : IBackupRestore
    {
    }

    public partial class SPApplicationPool
    {
        public Guid Id { get { return FarmStore.Id(webApp); } }
    }

    public partial class SPWebApplication : IBackupRestore
    {
        public SPObjectStatus Status { get { return FarmStore.Get(X, "state") == "" ? SPObjectStatus.Online : SPObjectStatus.Disabled; } }

        public SPPrefixCollection Prefixes { get { return new SPPrefixCollection(X); } }
    }

    public partial class SPServiceInstance
    {
        public SPServer Server { get { return new SPServer(X.Parent); } }

        public SPObjectStatus Status
        {
            get
            {
                SPObjectStatus status;
                return Enum.TryParse(FarmStore.Get(X, "status"), true, out status) ? status : SPObjectStatus.Online;
            }
        }
    }

    public partial class SPServiceInstanceCollection
    {
        // the server whose instances these are (a server may hold no database instance)
        internal XElement Server;

        // the instance of that kind on the server: a <T's name in lower case> element beside the database instances
        public T GetValue<T>() where T : SPServiceInstance
        {
            XElement x = (Server != null ? new[] { Server } : select().Select(i => i.Parent).Distinct()).Elements(typeof(T).Name.ToLowerInvariant()).FirstOrDefault();
            return x == null ? null : (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { x }, null);
        }
    }

    public partial class SPServiceCollection
    {
        // a farm-wide service kept as <service name=".."/>, made as T
        public T GetValue<T>(string name) where T : SPService
        {
            XElement x = FarmStore.Root.Elements("service").FirstOrDefault(s => FarmStore.Get(s, "name") == name);
            return x == null ? null : (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { x }, null);
        }
    }

    public partial class SPContentDatabase
    {
        XElement WebApp { get { return X.Parent; } }

        public SPSiteCollection Sites
        {
            get
            {
                XElement webApp = WebApp;
                bool first = webApp.Elements("database").First() == X;
                return new SPSiteCollection(webApp, () => webApp.Elements("site").Where(s => FarmStore.Get(s, "database") == Name || (first && FarmStore.Get(s, "database") == "")));
            }
        }

        public int WarningSiteCount { get { return Count("warnsites"); } }

        public int MaximumSiteCount { get { return Count("maxsites"); } }

        int Count(string name)
        {
            int count;
            return int.TryParse(FarmStore.Get(X, name), out count) ? count : 0;
        }

        // the farm keeps no database snapshots
        public SPDatabaseSnapshotCollection Snapshots { get { return new SPDatabaseSnapshotCollection(); } }

        public static SPContentDatabase CreateUnattachedContentDatabase(string connectionString)
        {
            XElement x = FarmStore.Root.Descendants("database").FirstOrDefault(d => FarmStore.Get(d, "connection") == connectionString);
            if (x == null) throw new SPException("Cannot open the database " + connectionString + ".");
            return new SPContentDatabase(x);
        }
    }

    public class SPDatabaseSnapshotCollection
    {
        /// <summary>
        /// This is fixed at false here, and CreateSnapshot always throws. The document server
        /// reports whether the database server can take snapshots, which depends on its edition.
        /// </summary>
        public bool IsSnapshotSupported { get { return false; } }

        public SPDatabaseSnapshot CreateSnapshot()
        {
            throw new NotSupportedException("Database snapshots are not supported by this database server.");
        }
    }

    public class SPDatabaseSnapshot
    {
        public string ConnectionString { get { return ""; } }

        /// <summary>
        /// This is an empty body here. In the document server, Delete drops the snapshot database.
        /// </summary>
        public void Delete() { }
    }

    public partial class SPContentDatabaseCollection
    {
        XElement owner;

        internal SPContentDatabaseCollection(XElement webApp, bool attach) : this(webApp) { owner = webApp; }

        public SPContentDatabase this[int index] { get { return (SPContentDatabase)Items[index]; } }

        // attaches a database of that server to the web application
        public SPContentDatabase Add(string databaseServer, string databaseName, string username, string password, int warningSiteCount, int maximumSiteCount, int status)
        {
            XElement webApp = select().Select(d => d.Parent).FirstOrDefault() ?? owner;
            // Here username, password and status are ignored, and the connection string always
            // uses integrated security. The document server connects with SQL authentication when
            // a user name is given.
            XElement x = new XElement("database", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", databaseName),
                new XAttribute("connection", "Data Source=" + databaseServer + ";Initial Catalog=" + databaseName + ";Integrated Security=True"),
                new XAttribute("warnsites", warningSiteCount), new XAttribute("maxsites", maximumSiteCount));
            webApp.Add(x);
            FarmStore.Save();
            return new SPContentDatabase(x);
        }
    }

    public enum SPPrefixType
    {
        WildcardInclusion,
        ExplicitInclusion
    }

    public class SPPrefix
    {
        internal readonly XElement X;

        internal SPPrefix(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public SPPrefixType PrefixType { get { return (SPPrefixType)Enum.Parse(typeof(SPPrefixType), FarmStore.Get(X, "type"), true); } }
    }

    public class SPPrefixCollection : SPElementCollection<SPPrefix>
    {
        readonly XElement webApp;

        internal SPPrefixCollection(XElement webApp) : base(() => webApp.Elements("prefix"), p => new SPPrefix(p)) { this.webApp = webApp; }

        public bool Contains(string name) { return Find("name", name) != null; }

        public SPPrefix Add(string name, SPPrefixType type)
        {
            XElement x = new XElement("prefix", new XAttribute("name", name), new XAttribute("type", type));
            webApp.Add(x);
            FarmStore.Save();
            return new SPPrefix(x);
        }
    }

    public partial class SPSiteCollection
    {
        internal SPSiteCollection(XElement webApp, Func<System.Collections.Generic.IEnumerable<XElement>> sites) : base(sites, s => new SPSite(s)) { this.webApp = webApp; }

        public SPSite this[string url]
        {
            get
            {
                XElement s = Find("url", url) ?? Find("url", new Uri(new Uri(FarmStore.Get(webApp, "url")), url).ToString().TrimEnd('/'));
                if (s == null) throw new FileNotFoundException("The site " + url + " could not be found in the Web application.");
                return new SPSite(s);
            }
        }

        // writes the site collection with the contents of its files into one file
        public void Backup(string siteUrl, string filename, bool overwrite)
        {
            SPSite site = this[siteUrl];
            if (File.Exists(filename) && !overwrite) throw new SPException("The file " + filename + " already exists.");
            XElement backup = new XElement("sitebackup", new XElement(site.X));
            foreach (string file in site.X.Descendants().Select(e => FarmStore.Get(e, "file")).Where(f => f != "").Distinct())
                if (File.Exists(FarmStore.ContentPath(file)))
                    backup.Add(new XElement("content", new XAttribute("file", file), Convert.ToBase64String(File.ReadAllBytes(FarmStore.ContentPath(file)))));
            backup.Save(filename);
        }

        public void Restore(string siteUrl, string filename, bool overwrite, bool hostHeaderAsSiteName)
        {
            // Here hostHeaderAsSiteName is ignored, and the site is always restored under a path
            // of the web application's url. The document server makes a host-named site collection
            // when it is true.
            Restore(siteUrl, filename, overwrite);
        }

        // reads a backup file into this web application as the site collection at siteUrl
        public void Restore(string siteUrl, string filename, bool overwrite)
        {
            XElement backup = XElement.Load(filename);
            XElement site = new XElement(backup.Element("site"));
            string url = new Uri(new Uri(FarmStore.Get(webApp, "url")), siteUrl).ToString().TrimEnd('/');
            XElement existing = Find("url", url);
            if (existing != null && !overwrite) throw new SPException("Another site already exists at " + url + ". Delete this site before attempting to restore.");
            string oldUrl = FarmStore.Get(site, "url");
            foreach (XElement e in new[] { site }.Concat(site.Descendants("web")))
                e.SetAttributeValue("url", url + FarmStore.Get(e, "url").Substring(oldUrl.Length));
            if (existing != null) existing.Remove();
            else if (Find(FarmStore.Id(site)) != null) site.SetAttributeValue("id", Guid.NewGuid());
            webApp.Add(site);
            foreach (XElement content in backup.Elements("content"))
            {
                string path = FarmStore.ContentPath(FarmStore.Get(content, "file"));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Convert.FromBase64String(content.Value));
            }
            FarmStore.Save();
        }
    }

    public partial class SPGlobalAdmin
    {
        public SPConfigurationDatabase ConfigDatabase { get { return ConfigDatabaseElement == null ? null : new SPConfigurationDatabase(ConfigDatabaseElement); } }

        public SPVirtualServer OpenVirtualServer(Uri url)
        {
            XElement w = FarmStore.Root.Elements("webapp").FirstOrDefault(a => FarmStore.Same(FarmStore.Get(a, "url"), url.GetLeftPart(UriPartial.Authority)));
            return w == null ? null : new SPVirtualServer(w);
        }

        // extends the virtual server at url (adding it to the farm when it is not there) with that application pool
        public SPVirtualServer ExtendVirtualServer(Uri url, bool createApplicationPool, string applicationPoolId, bool useWindowsAuthentication, string applicationPoolUser, System.Security.SecureString applicationPoolPassword)
        {
            SPVirtualServer vs = OpenVirtualServer(url);
            XElement w = vs == null ? new XElement("webapp", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", url.Host), new XAttribute("url", url.GetLeftPart(UriPartial.Authority))) : vs.X;
            if (vs == null) FarmStore.Root.Add(w);
            // Here createApplicationPool, useWindowsAuthentication and the pool's user and
            // password are ignored, and only the pool id is recorded. The document server creates
            // the web site and application pool with them.
            w.SetAttributeValue("apppool", applicationPoolId);
            w.SetAttributeValue("state", null);
            FarmStore.Save();
            return new SPVirtualServer(w);
        }

        /// <summary>
        /// This does nothing here. In the document server, Close releases the object's resources.
        /// </summary>
        public void Close() { }
    }

    public partial class SPVirtualServer
    {
        public string ApplicationPoolId { get { return FarmStore.Get(X, "apppool"); } }

        public SPVirtualServerConfig Config { get { return new SPVirtualServerConfig(X); } }

        public SPContentDatabaseCollection ContentDatabases { get { return new SPContentDatabaseCollection(X, true); } }
    }

    public class SPVirtualServerConfig
    {
        readonly XElement X;

        internal SPVirtualServerConfig(XElement x) { X = x; }

        public SPPrefixCollection Prefixes { get { return new SPPrefixCollection(X); } }
    }

    public partial class SPConfigurationDatabase
    {
        public string Server { get { return ServiceInstance.DisplayName; } }

        public override string ToString() { return Id.ToString(); }
    }
}

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        public Microsoft.SharePoint.Administration.SPContentDatabase ContentDatabase
        {
            get
            {
                string name = FarmStore.Get(X, "database");
                XElement db = X.Parent.Elements("database").FirstOrDefault(d => name == "" || FarmStore.Get(d, "name") == name);
                return new Microsoft.SharePoint.Administration.SPContentDatabase(db);
            }
        }

        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }

        public bool HostHeaderIsSiteName { get { return FarmStore.Get(X, "hostheader") == "true"; } }

        public UsageInfo Usage { get { return new UsageInfo(X); } }

        /// <summary>
        /// This does nothing here. In the document server, SPSite.Close frees the site's resources,
        /// as Dispose does.
        /// </summary>
        public void Close() { }

        // the web of the url the site was opened with: the deepest web whose url starts it (the root web without one)
        public SPWeb OpenWeb()
        {
            string url = (requestUrl ?? "").TrimEnd('/') + "/";
            XElement web = X.Descendants("web").Where(w => url.StartsWith(FarmStore.Get(w, "url").TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(w => FarmStore.Get(w, "url").Length).FirstOrDefault();
            return web == null ? RootWeb : new SPWeb(web);
        }

        // the bytes the site's files take in the farm
        public struct UsageInfo
        {
            readonly XElement site;

            internal UsageInfo(XElement site) { this.site = site; }

            public long Storage
            {
                get
                {
                    return site.Descendants().Select(e => FarmStore.Get(e, "file")).Where(f => f != "").Distinct()
                        .Select(FarmStore.ContentPath).Where(File.Exists).Sum(f => new FileInfo(f).Length);
                }
            }
        }
    }

    public partial class SPWeb
    {
        public Guid ID { get { return FarmStore.Id(X); } }

        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }

        public int WebTemplateId { get { int id; return int.TryParse(FarmStore.Get(X, "templateid"), out id) ? id : 1; } }

        public void Delete()
        {
            if (X.Elements("web").Any()) throw new SPException("Error deleting Web site \"" + ServerRelativeUrl + "\". You can't delete a site that has subsites.");
            X.Remove();
            FarmStore.Save();
        }
    }
}
