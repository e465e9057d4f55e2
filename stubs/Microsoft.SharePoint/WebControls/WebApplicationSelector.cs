// Stands in for the document server (Microsoft.SharePoint.dll): the web application picker of administration
// pages. CurrentName is the web application the user picked, as the page posted it.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class WebApplicationSelector : WebControl
    {
        public string CurrentName { get; set; }

        public string ClearSelectionText { get; set; }

        public string NoSelectionText { get; set; }
    }
}
