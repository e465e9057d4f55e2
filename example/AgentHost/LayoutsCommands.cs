using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace AgentHost
{
    /// <summary>
    /// 019: the site-actions menu control and the layouts page, started as the document server starts them: the
    /// feature's custom action puts the control into the site-actions menu of a web, and a request for
    /// &lt;web&gt;/_layouts/PelveVel/GarvaRio.aspx runs the page. The web is looked up in the farm SHAREPOINT_FARM
    /// names; the server's _layouts folder is the farm folder's layouts/.
    /// </summary>
    public static class LayoutsCommands
    {
        // the web of the farm that a request url falls in, as the server opens it for the request
        private static SPWeb OpenWeb(string url)
        {
            return new SPSite(url).AllWebs
                .Where(w => url.TrimEnd('/').StartsWith(w.Url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(w => w.Url.Length).First();
        }

        // the compiled GarvaRio.aspx: the page class with the form its master page brings
        private class GarvaRioPage : PeldaVel.Layouts.PeldaVel.GarvaRio
        {
            protected override void FrameworkInitialize()
            {
                base.FrameworkInitialize();
                Controls.Add(new HtmlForm { ID = "aspnetForm" });
            }
        }

        // peldavel-menu <web url>: the site-actions menu of the web with the control's items, "~site" resolved
        public static int Menu(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AgentHost peldavel-menu <web url>");
                return 2;
            }
            SPWeb web;
            try { web = OpenWeb(args[0]); }
            catch (FileNotFoundException e) { Console.WriteLine(e.Message); return 1; }
            FeatureMenuTemplate menu = new FeatureMenuTemplate { Location = "Microsoft.SharePoint.StandardMenu", GroupId = "SiteActions" };
            menu.Controls.Add(new PeldaVel.SiteActionMenu());
            foreach (Control control in menu.Controls)
            {
                control.FindControl("_"); // makes the control create its child controls, as the menu's rendering does
                foreach (MenuItemTemplate item in control.Controls.OfType<MenuItemTemplate>())
                    Console.WriteLine(item.MenuGroupId + "/" + item.Sequence + " " + item.Text + " (" + item.Description + ") -> "
                        + item.ClientOnClickNavigateUrl.Replace("~site", web.Url) + " image " + item.ImageUrl.Replace("~site", web.Url));
            }
            return 0;
        }

        // peldavel-page <web url>: requests <web url>/_layouts/PelveVel/GarvaRio.aspx and prints the page it renders
        public static int Page(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AgentHost peldavel-page <web url>");
                return 2;
            }
            SPWeb web;
            try { web = OpenWeb(args[0]); }
            catch (FileNotFoundException e) { Console.WriteLine(e.Message); return 1; }
            // the server maps _layouts/PelveVel of every web to one folder; Mono's hosting reads the mapping from these
            string folder = Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? ".", "layouts", "PelveVel");
            AppDomain.CurrentDomain.SetData(".appPath", folder + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", new Uri(web.Url).AbsolutePath.TrimEnd('/') + "/_layouts/PelveVel");
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new SimpleWorkerRequest("GarvaRio.aspx", "", output));
            HttpContext.Current = context;
            ((IHttpHandler)new GarvaRioPage()).ProcessRequest(context);
            context.Response.Flush();
            Console.WriteLine(output.ToString());
            return 0;
        }
    }
}
