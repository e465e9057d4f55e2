// Stands in for the document server's own search (Microsoft.SharePoint.Search.dll): the farm's search service and
// its instance on a server, kept as <spsearchserviceinstance indexlocation=".." database=".." status=".."
// paused="true|false"/> inside the <server> element.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Backup;

namespace Microsoft.SharePoint.Search.Administration
{
    public class SPSearchService : SPService, IBackupRestore
    {
        internal SPSearchService() : base("SPSearch4") { }
    }

    public class SPSearchServiceInstance : SPServiceInstance
    {
        internal SPSearchServiceInstance(XElement x) : base(x) { }

        public string IndexLocation { get { return FarmStore.Get(X, "indexlocation"); } }

        // the search database, read by the agent through reflection as the server does not make it public
        SPDatabase SearchDatabase
        {
            get
            {
                XElement db = FarmStore.Root.Descendants("database").FirstOrDefault(d => FarmStore.Get(d, "name") == FarmStore.Get(X, "database"));
                return db == null ? null : new SPDatabase(db);
            }
        }

        public void PauseBackgroundActivity() { SetPaused(true); }

        public void ResumeBackgroundActivity() { SetPaused(false); }

        void SetPaused(bool paused)
        {
            X.SetAttributeValue("paused", paused ? "true" : "false");
            FarmStore.Save();
        }
    }
}
