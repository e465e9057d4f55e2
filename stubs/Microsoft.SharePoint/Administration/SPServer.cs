// Stands in for the document server (Microsoft.SharePoint.dll): the farm's servers and the database service
// instances on them, kept as <server name=".." role=".."><dbinstance instance=".."><database .../></dbinstance></server>.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public enum SPServerRole
    {
        Application,
        WebFrontEnd,
        SingleServer,
        Invalid
    }

    public partial class SPServer
    {
        internal readonly XElement X;

        internal SPServer(XElement x) { X = x; }

        // the farm server this process runs on
        public static SPServer Local
        {
            get
            {
                XElement x = FarmStore.Root.Elements("server").FirstOrDefault(s => string.Compare(FarmStore.Get(s, "name"), Environment.MachineName, true) == 0);
                return x == null ? null : new SPServer(x);
            }
        }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string DisplayName { get { return Name; } }

        public SPServerRole Role
        {
            get
            {
                SPServerRole role;
                return Enum.TryParse(FarmStore.Get(X, "role"), true, out role) ? role : SPServerRole.Invalid;
            }
        }

        public SPServiceInstanceCollection ServiceInstances
        {
            get { return new SPServiceInstanceCollection(() => X.Elements("dbinstance")) { Server = X }; }
        }
    }

    public partial class SPServerCollection : SPElementCollection<SPServer>
    {
        internal SPServerCollection() : base(() => FarmStore.Root.Elements("server"), s => new SPServer(s)) { }
    }

    public partial class SPServiceInstance
    {
        internal readonly XElement X;

        internal SPServiceInstance(XElement x) { X = x; }
    }

    public partial class SPServiceInstanceCollection : SPElementCollection<SPServiceInstance>
    {
        /// <summary>
        /// Every instance is wrapped as a database service instance in this stub, whereas a real
        /// server's instances come in many service types.
        /// </summary>
        internal SPServiceInstanceCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select)
            : base(select, i => new SPDatabaseServiceInstance(i)) { }
    }

    public partial class SPDatabaseServiceInstance : SPServiceInstance
    {
        internal SPDatabaseServiceInstance(XElement x) : base(x) { }

        public string Instance { get { return FarmStore.Get(X, "instance"); } }

        public string DisplayName
        {
            get { return FarmStore.Get(X.Parent, "name") + (Instance == "" ? "" : "\\" + Instance); }
        }

        public SPDatabaseCollection Databases
        {
            get { return new SPDatabaseCollection(() => X.Elements("database"), d => FarmStore.Get(d, "type") == "config" ? new SPConfigurationDatabase(d) : new SPDatabase(d)); }
        }
    }

    public partial class SPDatabase
    {
        internal readonly XElement X;

        internal SPDatabase(XElement x) { X = x; }

        public Guid Id { get { return FarmStore.Id(X); } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string DisplayName { get { return Name; } }

        public string TypeName
        {
            get { return this is SPConfigurationDatabase ? "Configuration Database" : this is SPContentDatabase ? "Content Database" : "Database"; }
        }

        public string DatabaseConnectionString { get { return FarmStore.Get(X, "connection"); } }

        public SPDatabaseServiceInstance ServiceInstance { get { return new SPDatabaseServiceInstance(X.Parent); } }
    }

    public partial class SPConfigurationDatabase : SPDatabase
    {
        internal SPConfigurationDatabase(XElement x) : base(x) { }
    }

    public partial class SPDatabaseCollection : SPElementCollection<SPDatabase>
    {
        internal SPDatabaseCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select, Func<XElement, SPDatabase> wrap) : base(select, wrap) { }
    }
}
