// Stands in for the document server (Microsoft.SharePoint.dll): the menu templates that pages and controls add
// to the site-actions menu, and the base of pages under _layouts.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public class MenuItemTemplate : WebControl
    {
        public string Text { get; set; }

        public string Description { get; set; }

        public string ImageUrl { get; set; }

        public int MenuGroupId { get; set; }

        public int Sequence { get; set; }

        public string ClientOnClickNavigateUrl { get; set; }
    }

    public class SubMenuTemplate : MenuItemTemplate
    {
    }

    public class FeatureMenuTemplate : WebControl
    {
        public string Location { get; set; }

        public string GroupId { get; set; }
    }

    public class LayoutsPageBase : Page
    {
    }
}
