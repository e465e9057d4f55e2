// Stands in for the document server's 2003 portal assembly (Microsoft.SharePoint.Portal.dll): a portal site's
// search index on an index server, kept as <searchindex server=".." site="site id" location="..">content</searchindex>
// inside <portaltopology>; a backup file holds the element.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Portal.Topology;

namespace Microsoft.SharePoint.Portal.Admin.Search
{
    public class SearchSite
    {
        XElement index;

        static XElement Find(string server, string siteId)
        {
            return TopologyManager.Portal.Elements("searchindex").FirstOrDefault(i => string.Compare(FarmStore.Get(i, "server"), server, true) == 0 && string.Compare(FarmStore.Get(i, "site"), siteId, true) == 0);
        }

        public void Connect(string server, string siteId)
        {
            index = Find(server, siteId);
            if (index == null) throw new ArgumentException("The index server " + server + " has no search index for site " + siteId + ".");
        }

        public void BackUp(string file, string options)
        {
            new XDocument(index).Save(file);
        }

        // puts the index of the file in place for the site, in the given folder
        public void Restore(string server, string siteId, string file, string location, string options)
        {
            XElement restored = XDocument.Load(file).Root;
            restored.SetAttributeValue("server", server);
            restored.SetAttributeValue("site", siteId);
            restored.SetAttributeValue("location", location);
            XElement old = Find(server, siteId);
            if (old != null) old.Remove();
            TopologyManager.Portal.Add(restored);
            FarmStore.Save();
        }
    }
}
