// Stands in for the document server (Microsoft.SharePoint.dll): the web applications
// (<webapp name=".." url=".." apppool=".." apppooluser=".."> with <database/> and <site/> elements inside;
// admin="true" marks Central Administration), their content databases and site collections.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        internal readonly XElement X;

        internal SPWebApplication(XElement x) { X = x; }

        public Guid Id { get { return FarmStore.Id(X); } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string DisplayName { get { return Name; } }

        public bool IsAdministrationWebApplication { get { return FarmStore.Get(X, "admin") == "true"; } }

        /// <summary>
        /// In this stub the zone argument is ignored, and every zone gets the one url stored for
        /// the web application. SharePoint instead returns the alternate access mapping url set for
        /// the requested zone.
        /// </summary>
        public Uri GetResponseUri(SPUrlZone zone)
        {
            return new Uri(FarmStore.Get(X, "url"));
        }

        public SPApplicationPool ApplicationPool { get { return new SPApplicationPool(X); } }

        public SPSiteCollection Sites { get { return new SPSiteCollection(X); } }

        public SPContentDatabaseCollection ContentDatabases { get { return new SPContentDatabaseCollection(X); } }

        /// <summary>
        /// In this stub only the scheme, host and port of the request are matched against each web
        /// application's stored url. SharePoint also resolves the request through the alternate
        /// access mappings of the web application's zones.
        /// </summary>
        public static SPWebApplication Lookup(Uri requestUri)
        {
            XElement w = FarmStore.Root.Elements("webapp").FirstOrDefault(a => FarmStore.Same(FarmStore.Get(a, "url"), requestUri.GetLeftPart(UriPartial.Authority)));
            return w == null ? null : new SPWebApplication(w);
        }

        public override string ToString() { return Name; }
    }

    public class SPAdministrationWebApplication : SPWebApplication
    {
        SPAdministrationWebApplication(XElement x) : base(x) { }

        public static SPAdministrationWebApplication Local
        {
            get
            {
                XElement w = FarmStore.Root.Elements("webapp").FirstOrDefault(a => FarmStore.Get(a, "admin") == "true");
                return w == null ? null : new SPAdministrationWebApplication(w);
            }
        }
    }

    public class SPWebApplicationCollection : SPElementCollection<SPWebApplication>
    {
        internal SPWebApplicationCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select) : base(select, w => new SPWebApplication(w)) { }
    }

    public partial class SPApplicationPool
    {
        readonly XElement webApp;

        internal SPApplicationPool(XElement webApp) { this.webApp = webApp; }

        public string Name { get { return FarmStore.Get(webApp, "apppool"); } }

        public string Username { get { return FarmStore.Get(webApp, "apppooluser"); } }
    }

    public enum SPUrlZone
    {
        Default,
        Intranet,
        Internet,
        Custom,
        Extranet
    }

    public partial class SPSiteCollection : SPElementCollection<SPSite>
    {
        readonly XElement webApp;

        internal SPSiteCollection(XElement webApp) : base(() => webApp.Elements("site"), s => new SPSite(s)) { this.webApp = webApp; }

        public SPWebApplication WebApplication { get { return new SPWebApplication(webApp); } }
    }

    public partial class SPContentDatabase : SPDatabase
    {
        internal SPContentDatabase(XElement x) : base(x) { }

        // the SQL server named by the connection string
        public string Server { get { return new System.Data.SqlClient.SqlConnectionStringBuilder(DatabaseConnectionString).DataSource; } }

        public SPRemoteBlobStorageSettings RemoteBlobStorageSettings { get { return new SPRemoteBlobStorageSettings(X); } }
    }

    // remote blob storage of a content database, kept as rbs* attributes on its <database> element
    public class SPRemoteBlobStorageSettings
    {
        readonly XElement db;

        internal SPRemoteBlobStorageSettings(XElement db) { this.db = db; }

        public bool Installed() { return FarmStore.Get(db, "rbsinstalled") == "true"; }

        public bool Enabled { get { return FarmStore.Get(db, "rbsenabled") == "true"; } }

        public string ActiveProviderName { get { return FarmStore.Get(db, "rbsprovider"); } }

        public long MinimumBlobStorageSize
        {
            get { long size; return long.TryParse(FarmStore.Get(db, "rbsminsize"), out size) ? size : 0; }
            set { Set("rbsminsize", value.ToString()); }
        }

        public void Enable()
        {
            if (!Installed()) throw new InvalidOperationException("Remote blob storage is not installed on database " + FarmStore.Get(db, "name") + ".");
            Set("rbsenabled", "true");
        }

        public void SetActiveProviderName(string providerName)
        {
            Set("rbsprovider", providerName);
        }

        void Set(string name, string value)
        {
            db.SetAttributeValue(name, value);
            FarmStore.Save();
        }
    }

    public partial class SPContentDatabaseCollection : SPElementCollection<SPContentDatabase>
    {
        internal SPContentDatabaseCollection(XElement webApp) : base(() => webApp.Elements("database"), d => new SPContentDatabase(d)) { }
    }
}
