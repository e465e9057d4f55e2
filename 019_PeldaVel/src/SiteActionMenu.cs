/*
 * Web control that renders a single menu entry pointing at the GarvaRio page: CreateChildControls
 * calls CreateMenu and adds the returned template as its child. The submenu and feature-menu
 * helpers build other template kinds, and CreateSubMenu also appends its result to SubMenus.
 */
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;

namespace PeldaVel
{
    public class SiteActionMenu : WebControl
    {
        private List<SubMenuTemplate> SubMenus { get; set; }
        private Dictionary<string, FeatureMenuTemplate> FeatureMenus { get; set; }
        protected override void CreateChildControls()
        {
            var newmenu = CreateMenu("");
            Controls.Add(newmenu);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
        }

        private SubMenuTemplate CreateSubMenu()
        {
            var submenu = new SubMenuTemplate
            {
                Text = "Custom Menu",
                Description = "Custom menu with submenu Dana",
                ImageUrl = "/_layouts/images/settingsIcon.png",
                MenuGroupId = 90,
                Sequence = 100
            };
            SubMenus.Add(submenu);
            return submenu;

        }

        private MenuItemTemplate CreateMenu(string param)
        {
            // MenuGroupId and Sequence decide where this entry is placed relative to the other
            // items in the same menu.
            var menuItemTemplate = new MenuItemTemplate
            {
                Text = "PelveVel WebConsole",
                Description = "Download Protected Documents",
                ImageUrl = "~site/_layouts/images/PelveVel/ObtaLor_32x32.gif",
                MenuGroupId = 2000,
                Sequence = 2000
            };
            // The ~site prefix is resolved against the current site when rendered, so the link
            // points at the page under whichever site shows the menu.
            string url = string.Format("~site/_layouts/PelveVel/GarvaRio.aspx");
            menuItemTemplate.ClientOnClickNavigateUrl = url;
            return menuItemTemplate;
        }

        private FeatureMenuTemplate CreateFeatureMenu(string groupId)
        {
            // Location and GroupId select which registered custom actions this template pulls into
            // the menu.
            return new FeatureMenuTemplate { Location = "MANSoftDev.CustomMenu", GroupId = groupId };
        }

    }
}
