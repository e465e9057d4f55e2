// Stands in for the document server (Microsoft.SharePoint.dll): what the 2003 portal bridge uses of a virtual
// server's sites and content databases.
using System;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPSiteCollection
    {
        // the sites' paths below the virtual server, e.g. sites/projects
        public string[] Names
        {
            get { return this.Select(s => new Uri(s.Url).AbsolutePath.Trim('/')).ToArray(); }
        }

        public SPSite Add(string siteUrl, string ownerLogin, string ownerEmail)
        {
            return Add(siteUrl, "", "", 0, null, ownerLogin, "", ownerEmail);
        }
    }

    public partial class SPContentDatabase
    {
        public Guid ID { get { return Id; } }
    }
}
