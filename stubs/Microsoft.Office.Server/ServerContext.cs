// Stands in for the document server's shared services (Microsoft.Office.Server.dll): a shared services provider,
// kept in farm.xml as <ssp name=".." searchapplication="guid" paused="true|false"><contentsource name=".."
// paused="true|false"/></ssp>.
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
    public class SharedResourceProvider
    {
        internal readonly XElement X;

        internal SharedResourceProvider(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }
    }
}
