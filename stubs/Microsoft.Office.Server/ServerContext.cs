// Stands in for the document server's shared services (Microsoft.Office.Server.dll): a shared services provider,
// kept in farm.xml as <ssp id="guid" name=".." database=".." searchapplication="guid" paused="true|false"><contentsource
// name=".." paused="true|false"/></ssp>.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.Office.Server.Administration;

namespace Microsoft.Office.Server
{
    public class ServerContext
    {
        internal readonly SharedResourceProvider Provider;

        ServerContext(SharedResourceProvider provider) { Provider = provider; }

        // the context of the shared services provider of that name
        public static ServerContext GetContext(string sharedResourceProviderName)
        {
            XElement ssp = FarmStore.Root.Elements("ssp").FirstOrDefault(s => string.Compare(FarmStore.Get(s, "name"), sharedResourceProviderName, true) == 0);
            if (ssp == null) throw new ArgumentException("The shared services provider " + sharedResourceProviderName + " does not exist.");
            return new ServerContext(new SharedResourceProvider(ssp));
        }
    }
}

namespace Microsoft.Office.Server.Administration
{
    // a component of the farm's backup tree, which makes it (with its database) from its <ssp> element
    public class SharedResourceProvider : Microsoft.SharePoint.Administration.Backup.IBackupRestore
    {
        internal readonly XElement X;

        internal SharedResourceProvider(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public Guid Id { get { return FarmStore.Id(X); } }

        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    // the database of a shared services provider: the <database> of a SQL instance that its <ssp database=".."> names
    public class SharedDatabase : Microsoft.SharePoint.Administration.SPDatabase
    {
        internal SharedDatabase(XElement x) : base(x) { }
    }
}
