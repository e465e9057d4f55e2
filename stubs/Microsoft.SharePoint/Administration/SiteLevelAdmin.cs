// Stands in for the document server (Microsoft.SharePoint.dll): what the site-level restore asks of the farm's
// administration model: a web application's public urls and IIS bindings (taken from its url), the default
// database instance, look-ups by name, and site-collection creation with a secondary contact.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        public SPAlternateUrlCollection AlternateUrls { get { return new SPAlternateUrlCollection(X); } }

        // one IIS site, in the default zone, bound to the port of the web application's url
        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get { return new Dictionary<SPUrlZone, SPIisSettings> { { SPUrlZone.Default, new SPIisSettings(new Uri(FarmStore.Get(X, "url"))) } }; }
        }
    }

    public class SPAlternateUrl
    {
        internal SPAlternateUrl(Uri uri, SPUrlZone zone) { Uri = uri; UrlZone = zone; }

        public Uri Uri { get; private set; }

        public SPUrlZone UrlZone { get; private set; }
    }

    public partial class SPAlternateUrlCollection
    {
        readonly XElement webApp;

        internal SPAlternateUrlCollection(XElement webApp) { this.webApp = webApp; }

        public SPAlternateUrl GetResponseUrl(SPUrlZone urlZone) { return new SPAlternateUrl(new Uri(FarmStore.Get(webApp, "url")), urlZone); }

        // the farm keeps one url per web application, in the default zone
        public SPAlternateUrl this[int index]
        {
            get { if (index != 0) throw new ArgumentOutOfRangeException("index"); return GetResponseUrl(SPUrlZone.Default); }
        }
    }

    public partial class SPIisSettings
    {
        internal SPIisSettings(Uri url)
        {
            SecureBindings = new List<SPSecureBinding>();
            ServerBindings = new List<SPServerBinding>();
            if (url.Scheme == Uri.UriSchemeHttps) SecureBindings.Add(new SPSecureBinding { Port = url.Port });
            else ServerBindings.Add(new SPServerBinding { Port = url.Port, HostHeader = url.Host });
        }

        public List<SPSecureBinding> SecureBindings { get; private set; }

        public List<SPServerBinding> ServerBindings { get; private set; }
    }

    public class SPServerBinding
    {
        public int Port { get; set; }

        public string HostHeader { get; set; }
    }

    public class SPSecureBinding
    {
        public int Port { get; set; }
    }

    public partial class SPWebService
    {
        // the first database instance of the farm's servers
        public SPDatabaseServiceInstance DefaultDatabaseInstance
        {
            get
            {
                XElement x = FarmStore.Root.Elements("server").Elements("dbinstance").FirstOrDefault();
                return x == null ? null : new SPDatabaseServiceInstance(x);
            }
        }
    }

    public partial class SPDatabaseServiceInstance
    {
        public string NormalizedDataSource { get { return DisplayName; } }
    }

    public partial class SPServerCollection
    {
        public T GetValue<T>(string name) where T : SPServer
        {
            XElement x = Find("name", name);
            return x == null ? null : (T)wrap(x);
        }
    }

    public partial class SPServiceInstanceCollection
    {
        // a database instance by its instance name ("" for the default instance)
        public T GetValue<T>(string name) where T : SPServiceInstance
        {
            XElement x = Find("instance", name);
            return x == null ? null : wrap(x) as T;
        }
    }

    public partial class SPDatabaseCollection
    {
        public T GetValue<T>(string name) where T : SPDatabase
        {
            XElement x = Find("name", name);
            return x == null ? null : (x.Name == "database" && FarmStore.Get(x, "type") != "config" ? new SPContentDatabase(x) : wrap(x)) as T;
        }
    }

    public partial class SPContentDatabase
    {
        // a content database of the farm by its SQL server and name; the farm keeps no SQL logins, so the account is not asked
        public static SPContentDatabase CreateUnattachedContentDatabase(string databaseServer, string databaseName, string username, string password)
        {
            XElement x = FarmStore.Root.Descendants("database").FirstOrDefault(d => FarmStore.Get(d, "type") != "config" && string.Compare(FarmStore.Get(d, "name"), databaseName, true) == 0
                && string.Compare(new System.Data.SqlClient.SqlConnectionStringBuilder(FarmStore.Get(d, "connection")).DataSource, databaseServer, true) == 0);
            if (x == null) throw new SPException("Cannot open the database " + databaseName + " on " + databaseServer + ".");
            return new SPContentDatabase(x);
        }
    }

    public partial class SPSiteCollection
    {
        // a new site collection whose secondary contact is added as a user and named on the site
        public SPSite Add(string siteUrl, string title, string description, uint nLCID, string webTemplate, string ownerLogin, string ownerName, string ownerEmail,
            string secondaryContactLogin, string secondaryContactName, string secondaryContactEmail, bool useHostHeaderAsSiteName)
        {
            SPSite site = Add(siteUrl, title, description, nLCID, webTemplate, ownerLogin, ownerName, ownerEmail);
            if (!string.IsNullOrEmpty(secondaryContactLogin))
            {
                site.RootWeb.SiteUsers.Add(secondaryContactLogin, secondaryContactEmail ?? "", secondaryContactName ?? "", "");
                site.X.SetAttributeValue("secondarycontact", secondaryContactLogin);
            }
            if (useHostHeaderAsSiteName) site.X.SetAttributeValue("hostheader", "true");
            FarmStore.Save();
            return site;
        }
    }
}

namespace Microsoft.SharePoint.Deployment
{
    public partial class SPExportSettings
    {
        // the content database the export reads from instead of the farm's attached one
        public Microsoft.SharePoint.Administration.SPContentDatabase UnattachedContentDatabase { get; set; }
    }
}
