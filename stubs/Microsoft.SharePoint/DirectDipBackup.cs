// Stands in for the document server (Microsoft.SharePoint.dll): the look-ups by id that the DirectDip backup
// engines (060, 038) make on site collections, webs and lists.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        public SPSite(Guid id)
        {
            X = FarmStore.Root.Descendants("site").FirstOrDefault(s => FarmStore.Id(s) == id);
            if (X == null)
                throw new System.IO.FileNotFoundException("The site with the id " + id + " could not be found.");
        }

        public SPWeb OpenWeb(Guid gWebId)
        {
            XElement w = X.Descendants("web").FirstOrDefault(x => FarmStore.Id(x) == gWebId);
            if (w == null) throw new System.IO.FileNotFoundException("There is no Web with the id " + gWebId + ".");
            return new SPWeb(w);
        }
    }

    public partial class SPList
    {
        public SPListItem GetItemByUniqueId(Guid uniqueId)
        {
            XElement i = X.Descendants("item").FirstOrDefault(e => new SPListItem(e).UniqueId == uniqueId);
            if (i == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(i);
        }
    }
}
