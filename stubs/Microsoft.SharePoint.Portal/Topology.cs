// Stands in for the document server's 2003 portal assembly (Microsoft.SharePoint.Portal.dll): the portal farm's
// topology, kept in farm.xml as <portaltopology id="guid" central="true|false" federated="true|false"
// jobserver=".." ssodatabase="connection string" masterfarm=".." masterconfigdb=".." masterportal="guid">
// with <topologylock client=".." owner=".." date=".."/>, <documentservice server=".." active="true|false"/>,
// <indexservice server=".." active="true|false"/>, <workspace name=".." url=".."/> and <portal id=".." url=".."
// virtualserver="url" central=".." federated=".." status=".." sitedb=".." servicedb=".." profiledb=".."
// searchapplication=".."/> (the databases are connection strings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Portal.Topology
{
    public enum TopologyStatus
    {
        Pending,
        Provisioned,
        Deleting
    }

    public class TopologyManager
    {
        internal static XElement Portal
        {
            get
            {
                XElement x = FarmStore.Root.Element("portaltopology");
                if (x == null) FarmStore.Root.Add(x = new XElement("portaltopology", new XAttribute("id", Guid.NewGuid())));
                return x;
            }
        }

        public static string DefaultApplicationPoolName { get { return "MSSharePointPortalAppPool"; } }

        public bool IsSupportedTopology { get { return FarmStore.Get(Portal, "supported") != "false"; } }

        public TopologyLock Lock { get { return new TopologyLock(); } }

        public GlobalProperties GlobalProperties { get { return new GlobalProperties(); } }

        public ConfigurationDatabase ConfigurationDatabase
        {
            get
            {
                XElement db = FarmStore.Root.Elements("server").Elements("dbinstance").Elements("database").FirstOrDefault(d => FarmStore.Get(d, "type") == "config");
                return db == null ? null : new ConfigurationDatabase(FarmStore.Id(db), FarmStore.Get(db, "connection"));
            }
        }

        public ServerCollection Servers { get { return new ServerCollection(); } }

        public PortalSiteCollection PortalSites { get { return new PortalSiteCollection(); } }

        public IndexServiceCollection IndexServices { get { return new IndexServiceCollection(); } }

        public DocumentWorkspaceCollection DocumentWorkspaces { get { return new DocumentWorkspaceCollection(); } }
    }

    // the topology's edit lock, kept while a client changes the topology
    public class TopologyLock
    {
        static XElement Held { get { return TopologyManager.Portal.Element("topologylock"); } }

        public bool Acquire() { return Acquire(false); }

        public bool Acquire(bool force)
        {
            if (Held != null && !force) return false;
            if (Held != null) Held.Remove();
            TopologyManager.Portal.Add(new XElement("topologylock", new XAttribute("client", Environment.MachineName),
                new XAttribute("owner", Environment.UserName), new XAttribute("date", DateTime.Now.ToString("o"))));
            FarmStore.Save();
            return true;
        }

        public void Release()
        {
            if (Held == null) return;
            Held.Remove();
            FarmStore.Save();
        }

        public string Client { get { return FarmStore.Get(Held, "client"); } }

        public string Owner { get { return FarmStore.Get(Held, "owner"); } }

        public DateTime DateTime { get { return DateTime.Parse(FarmStore.Get(Held, "date")); } }
    }

    public class GlobalProperties
    {
        static XElement X { get { return TopologyManager.Portal; } }

        static string Optional(string name) { return X.Attribute(name) == null ? null : FarmStore.Get(X, name); }

        public Guid ID { get { return FarmStore.Id(X); } }

        public bool IsCentral { get { return FarmStore.Get(X, "central") == "true"; } }

        public bool IsFederated { get { return FarmStore.Get(X, "federated") == "true"; } }

        public string MasterFarmConnectionString { get { return Optional("masterfarm"); } }

        public string MasterConfigurationDatabase { get { return Optional("masterconfigdb"); } }

        public DocumentService DefaultDocumentService
        {
            get
            {
                XElement x = X.Element("documentservice");
                return x == null ? null : new DocumentService(x);
            }
        }

        // the server named as job server, else the farm's first server
        public Server JobServer
        {
            get
            {
                XElement first = FarmStore.Root.Element("server");
                string name = Optional("jobserver") ?? (first == null ? null : FarmStore.Get(first, "name"));
                return name == null ? null : new Server(name);
            }
        }

        public SqlConnectionString SSODatabaseConnectionString
        {
            get { return Optional("ssodatabase") == null ? null : new SqlConnectionString(Optional("ssodatabase")); }
        }

        public PortalSite MasterPortalSite
        {
            set
            {
                X.SetAttributeValue("masterportal", value.ID);
                FarmStore.Save();
            }
        }
    }

    public class SqlConnectionString
    {
        readonly string text;

        internal SqlConnectionString(string text) { this.text = text; }

        public static explicit operator string(SqlConnectionString s) { return s.text; }

        public override string ToString() { return text; }
    }

    public class Database
    {
        internal Database(Guid id, string connection)
        {
            ID = id;
            SqlConnectionString = new SqlConnectionString(connection);
        }

        public Guid ID { get; private set; }

        public SqlConnectionString SqlConnectionString { get; private set; }
    }

    public class ConfigurationDatabase : Database
    {
        internal ConfigurationDatabase(Guid id, string connection) : base(id, connection) { }
    }

    public class Server
    {
        internal Server(string name) { Name = name; }

        public string Name { get; private set; }

        public string Address { get { return Name; } }
    }

    public class ServerCollection
    {
        // the farm server this process runs on
        public Server Current
        {
            get { return SPServer.Local == null ? null : new Server(SPServer.Local.Name); }
        }
    }

    public abstract class ServiceBase
    {
        internal readonly XElement X;

        internal ServiceBase(XElement x) { X = x; }

        public Server Server { get { return new Server(FarmStore.Get(X, "server")); } }

        public bool IsActive() { return FarmStore.Get(X, "active") != "false"; }
    }

    public class DocumentService : ServiceBase
    {
        internal DocumentService(XElement x) : base(x) { }
    }

    public class IndexService : ServiceBase
    {
        internal IndexService(XElement x) : base(x) { }
    }

    // a collection read from the topology; its enumerator is the one the topology hands out
    public abstract class SqlCollectionBase : IEnumerable
    {
        internal abstract IEnumerable<object> Items { get; }

        public IEnumerator GetEnumerator() { return new SqlEnumerator(Items.ToList()); }

        public class SqlEnumerator : IEnumerator, IDisposable
        {
            readonly List<object> items;
            int index = -1;

            internal SqlEnumerator(List<object> items) { this.items = items; }

            public object Current { get { return items[index]; } }

            public bool MoveNext() { return ++index < items.Count; }

            public void Reset() { index = -1; }

            public void Dispose() { }
        }
    }

    public class IndexServiceCollection : SqlCollectionBase
    {
        internal override IEnumerable<object> Items { get { return TopologyManager.Portal.Elements("indexservice").Select(x => new IndexService(x)); } }
    }

    public class DocumentWorkspace
    {
        internal readonly XElement X;

        public DocumentWorkspace(string name, string url, DocumentService service)
        {
            X = new XElement("workspace", new XAttribute("name", name), new XAttribute("url", url), new XAttribute("service", FarmStore.Get(service.X, "server")));
        }

        internal DocumentWorkspace(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Url { get { return FarmStore.Get(X, "url"); } }
    }

    public class DocumentWorkspaceCollection : SqlCollectionBase
    {
        internal override IEnumerable<object> Items { get { return TopologyManager.Portal.Elements("workspace").Select(x => new DocumentWorkspace(x)); } }

        public void Add(DocumentWorkspace workspace)
        {
            TopologyManager.Portal.Add(workspace.X);
            FarmStore.Save();
        }
    }
}
