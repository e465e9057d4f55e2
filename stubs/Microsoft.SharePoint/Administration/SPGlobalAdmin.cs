// Stands in for the document server's 2003 administration model (Microsoft.SharePoint.dll): the global admin
// object and its virtual servers, which are the farm's <webapp> elements seen the 2003 way
// (state="Ready|Disabled|SoftDeleted|..." on the element, Ready when absent).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPGlobalAdmin : IDisposable
    {
        // the configuration database: the first database of type "config" on the farm's servers
        XElement ConfigDatabaseElement
        {
            get { return FarmStore.Root.Elements("server").Elements("dbinstance").Elements("database").FirstOrDefault(d => FarmStore.Get(d, "type") == "config"); }
        }

        public string ConfigDatabaseServer
        {
            get { return ConfigDatabaseElement == null ? "" : new SPDatabaseServiceInstance(ConfigDatabaseElement.Parent).DisplayName; }
        }

        public string ConfigDatabaseName
        {
            get { return ConfigDatabaseElement == null ? "" : FarmStore.Get(ConfigDatabaseElement, "name"); }
        }

        public SPVirtualServerCollection VirtualServers
        {
            get { return new SPVirtualServerCollection(); }
        }

        /// <summary>
        /// Dispose does nothing in this stub, while the public SPGlobalAdmin releases its resources
        /// here.
        /// </summary>
        public void Dispose() { }
    }

    public enum SPVirtualServerState
    {
        Ready,
        NeedExtend,
        NeedUpgrade,
        Disabled,
        SoftDeleted,
        Upgrading,
        Deleted,
        Orphaned,
        Unprovisioning,
        Unsupported
    }

    public partial class SPVirtualServer
    {
        internal readonly XElement X;

        internal SPVirtualServer(XElement x) { X = x; }

        public Uri Url { get { return new Uri(FarmStore.Get(X, "url")); } }

        public int Port { get { return Url.Port; } }

        public string HostName { get { return Url.Host; } }

        public string Description { get { return FarmStore.Get(X, "name"); } }

        public Guid VirtualServerId { get { return FarmStore.Id(X); } }

        public SPVirtualServerState State
        {
            get
            {
                SPVirtualServerState state;
                return Enum.TryParse(FarmStore.Get(X, "state"), true, out state) ? state : SPVirtualServerState.Ready;
            }
        }

        public SPSiteCollection Sites { get { return new SPSiteCollection(X); } }
    }

    public class SPVirtualServerCollection : SPElementCollection<SPVirtualServer>
    {
        internal SPVirtualServerCollection() : base(() => FarmStore.Root.Elements("webapp").Where(w => FarmStore.Get(w, "admin") != "true"), w => new SPVirtualServer(w)) { }
    }
}
