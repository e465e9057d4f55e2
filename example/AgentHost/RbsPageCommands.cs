using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace AgentHost
{
    /// <summary>
    /// 065: the remote-blob-storage layouts page, requested as a browser uses it on Central Administration
    /// (&lt;admin url&gt;/_layouts/CVSPRBSWebPart/CVSPRBSWebPart.aspx): a first GET, a postback of the web
    /// application selector, and for rbs-page-apply the postback of the button with the values typed into a
    /// database's row. All requests of one command share one session, as the server's in-process session state
    /// does. The farm is the one SHAREPOINT_FARM names; the page's folder is the farm folder's layouts/.
    /// </summary>
    public static class RbsPageCommands
    {
        // the compiled CVSPRBSWebPart.aspx: the page class with the controls its markup declares
        private class RbsPage : CVSPRBSWebPart.Layouts.CVSPRBSWebPart.RBSWebPart
        {
            protected override void FrameworkInitialize()
            {
                base.FrameworkInitialize();
                HtmlForm form = new HtmlForm { ID = "aspnetForm" };
                webAppSelector = new WebApplicationSelector { ID = "webAppSelector" };
                webAppSelector.ContextChange += webAppSelector_ContextChange;
                TableHeaderRow1 = new TableHeaderRow { ID = "TableHeaderRow1" };
                foreach (string header in new[] { "Database", "RBS", "Minimum Blob storage size (KB)", "UNC RBS Cachelocation", "Status" })
                    TableHeaderRow1.Cells.Add(new TableHeaderCell { Text = header });
                table = new Table { ID = "table", Visible = false };
                table.Rows.Add(TableHeaderRow1);
                TextHelp = new Label { ID = "TextHelp" };
                button = new Button { ID = "button", Text = "OK" };
                CancelButton = new Button { ID = "CancelButton", Text = "Cancel" };
                foreach (System.Web.UI.Control control in new System.Web.UI.Control[] { webAppSelector, table, TextHelp, button, CancelButton })
                    form.Controls.Add(control);
                Controls.Add(form);
            }
        }

        // a browser's request for the page: GET, or POST of url-encoded form fields
        private class PageRequest : SimpleWorkerRequest
        {
            private readonly Uri url;
            private readonly byte[] body;

            public PageRequest(Uri url, byte[] body, TextWriter output) : base(Path.GetFileName(url.AbsolutePath), "", output)
            {
                this.url = url;
                this.body = body;
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

            public override string GetServerName() { return url.Host; }

            public override int GetLocalPort() { return url.Port; }

            public override string GetKnownRequestHeader(int index)
            {
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                if (index == HeaderHost) return url.Authority;
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody() { return body; }

            public override bool IsEntireEntityBodyIsPreloaded() { return body != null; }
        }

        private static readonly HttpSessionStateContainer Session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
            new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

        // one request for the page: the html it renders, or where it redirects the browser
        private static string Request(Uri page, IDictionary<string, string> form)
        {
            byte[] body = form == null ? null : Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new PageRequest(page, body, output));
            HttpContext.Current = context;
            SessionStateUtility.AddHttpSessionStateToContext(context, Session);
            ((IHttpHandler)new RbsPage()).ProcessRequest(context);
            context.Response.Flush();
            return context.Response.RedirectLocation != null ? "redirect: " + context.Response.RedirectLocation : output.ToString();
        }

        // the hidden fields (view state and the selector's value) a browser posts back
        private static Dictionary<string, string> HiddenFields(string html)
        {
            return Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\"(?: id=\"[^\"]*\")? value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
        }

        // GET, then the selector's postback naming the web application; returns the page the postback renders
        private static string PickWebApplication(Uri page, string webApp)
        {
            Dictionary<string, string> form = HiddenFields(Request(page, null));
            form["__EVENTTARGET"] = "webAppSelector";
            form["webAppSelector"] = webApp;
            return Request(page, form);
        }

        private static Uri PageUrl()
        {
            // the server maps _layouts/CVSPRBSWebPart to one folder; Mono's hosting reads the mapping from these
            string folder = Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? ".", "layouts", "CVSPRBSWebPart");
            AppDomain.CurrentDomain.SetData(".appPath", folder + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/_layouts/CVSPRBSWebPart");
            return new Uri(SPAdministrationWebApplication.Local.GetResponseUri(SPUrlZone.Default), "/_layouts/CVSPRBSWebPart/CVSPRBSWebPart.aspx");
        }

        // rbs-page <web app url>: the page with the web application picked, its content databases and RBS state
        public static int Page(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AgentHost rbs-page <web app url>");
                return 2;
            }
            Console.WriteLine(PickWebApplication(PageUrl(), args[0]));
            return 0;
        }

        // rbs-page-apply <web app url> <db> <minimum blob size KB> <cache location>: ticks the database's row, types
        // the two values and clicks the button
        public static int Apply(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: AgentHost rbs-page-apply <web app url> <db> <minimum blob size KB> <cache location>");
                return 2;
            }
            Uri page = PageUrl();
            string html = PickWebApplication(page, args[0]);
            Dictionary<string, string> form = HiddenFields(html);
            Match row = Regex.Match(html, "<td>" + Regex.Escape(args[1]) + "</td>.*?</tr>", RegexOptions.Singleline);
            List<Match> inputs = Regex.Matches(row.Value, "<input[^>]* name=\"([^\"]*)\"[^>]*>").Cast<Match>().ToList();
            if (inputs.Count < 3 || inputs[0].Value.Contains("disabled"))
            {
                Console.WriteLine("no editable row for " + args[1]);
                return 1;
            }
            // the row's checkbox script enables the two boxes, so the browser posts them
            form[inputs[0].Groups[1].Value] = "on";
            form[inputs[1].Groups[1].Value] = args[2];
            form[inputs[2].Groups[1].Value] = args[3];
            form["button"] = "OK";
            Console.WriteLine(Request(page, form));
            return 0;
        }
    }
}
