// Stands in for the document server (Microsoft.SharePoint.dll): the site and web of the current web request.
// Outside a request there is none, as on the server.
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        readonly string url;

        SPContext(string url) { this.url = url; }

        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : new SPContext(HttpContext.Current.Request.Url.ToString()); }
        }

        public SPWeb Web { get { return new SPSite(url).RootWeb; } }
    }
}
