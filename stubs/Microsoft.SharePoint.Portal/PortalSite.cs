// Stands in for the document server's 2003 portal assembly (Microsoft.SharePoint.Portal.dll): the portal sites of
// the topology, each a <portal> element of <portaltopology> (see Topology.cs) with its three databases as
// <portaldb role="site|service|profile" id=".." connection=".."/>, and a portal's application context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Portal.Topology;

namespace Microsoft.SharePoint.Portal.Topology
{
    public class PortalSite
    {
        internal readonly XElement X;

        internal PortalSite(XElement x) { X = x; }

        public Guid ID { get { return FarmStore.Id(X); } }

        public string Url { get { return FarmStore.Get(X, "url"); } }

        public bool IsCentral { get { return FarmStore.Get(X, "central") == "true"; } }

        public bool IsFederated { get { return FarmStore.Get(X, "federated") == "true"; } }

        public VirtualServer VirtualServer { get { return new VirtualServer(FarmStore.Get(X, "virtualserver")); } }

        public Database SiteDatabase { get { return Db("site"); } }

        public Database ServiceDatabase { get { return Db("service"); } }

        public Database UserProfileDatabase { get { return Db("profile"); } }

        Database Db(string role)
        {
            XElement db = X.Elements("portaldb").First(d => FarmStore.Get(d, "role") == role);
            return new Database(FarmStore.Id(db), FarmStore.Get(db, "connection"));
        }

        public TopologyStatus Status
        {
            get { return (TopologyStatus)Enum.Parse(typeof(TopologyStatus), FarmStore.Get(X, "status")); }
            set { X.SetAttributeValue("status", value); }
        }

        // a portal over restored databases, registered in the topology once committed
        public static PortalSite Restore(string url, Uri virtualServerUrl, string siteDatabaseServer, string siteDatabaseName,
            string profileDatabaseServer, string profileDatabaseName, string serviceDatabaseServer, string serviceDatabaseName)
        {
            if (new PortalSiteCollection().Find(url) != null) throw new ArgumentException("A portal site already exists at " + url + ".");
            if (new SPGlobalAdmin().OpenVirtualServer(virtualServerUrl) == null) throw new ArgumentException("The virtual server " + virtualServerUrl + " does not exist.");
            XElement x = new XElement("portal", new XAttribute("id", Guid.NewGuid()), new XAttribute("url", url),
                new XAttribute("virtualserver", virtualServerUrl), new XAttribute("status", TopologyStatus.Pending),
                PortalDb("site", siteDatabaseServer, siteDatabaseName), PortalDb("service", serviceDatabaseServer, serviceDatabaseName),
                PortalDb("profile", profileDatabaseServer, profileDatabaseName));
            return new PortalSite(x);
        }

        static XElement PortalDb(string role, string server, string name)
        {
            return new XElement("portaldb", new XAttribute("role", role), new XAttribute("id", Guid.NewGuid()),
                new XAttribute("connection", "Data Source=" + server + ";Initial Catalog=" + name + ";Integrated Security=True"));
        }

        // marks the portal as ready for its databases to be backed up
        public void PrepareForBackup()
        {
            X.SetAttributeValue("preparedforbackup", DateTime.Now.ToString("o"));
            FarmStore.Save();
        }

        public void Commit(bool force)
        {
            if (X.Parent == null) TopologyManager.Portal.Add(X);
            FarmStore.Save();
        }
    }

    public class PortalSiteCollection : SqlCollectionBase
    {
        internal override IEnumerable<object> Items { get { return TopologyManager.Portal.Elements("portal").Select(x => new PortalSite(x)); } }

        internal PortalSite Find(string url)
        {
            XElement x = TopologyManager.Portal.Elements("portal").FirstOrDefault(p => FarmStore.Same(FarmStore.Get(p, "url"), url));
            return x == null ? null : new PortalSite(x);
        }

        // takes the portal out of the topology; its databases stay on the SQL server either way
        public void Delete(PortalSite portal, bool deleteDatabases)
        {
            portal.X.Remove();
            FarmStore.Save();
        }
    }

    // the virtual server that hosts a portal
    public class VirtualServer
    {
        readonly string url;

        internal VirtualServer(string url) { this.url = url; }

        public Guid ID { get { return GetSPVirtualServer().VirtualServerId; } }

        public SPVirtualServer GetSPVirtualServer() { return new SPGlobalAdmin().OpenVirtualServer(new Uri(url)); }
    }
}

namespace Microsoft.SharePoint.Portal
{
    public class PortalContext
    {
        internal PortalContext(PortalSite site) { this.site = site; }

        readonly PortalSite site;

        public string JobServerAddress { get { return new GlobalProperties().JobServer.Address; } }

        public string SearchApplicationName { get { return FarmStore.Get(site.X, "searchapplication"); } }
    }

    public static class PortalApplication
    {
        public static PortalContext GetContext(PortalSite site) { return new PortalContext(site); }
    }
}
