// Stands in for the document server's web front end (the web server of the farm's web applications): an HTTP GET
// of a document's url answers with the document's content. The web applications' urls are registered with
// WebRequest when the model first hands out a file; a request for a document of the farm goes to a listener on the
// loopback address that sends that document's content, any other request goes out as before.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFile
    {
        static SPFile() { WebFrontEnd.Register(); }
    }

    internal class WebFrontEnd : IWebRequestCreate
    {
        static HttpListener listener;
        static string prefix;

        internal static void Register()
        {
            foreach (XElement app in FarmStore.Root.Elements("webapp"))
                WebRequest.RegisterPrefix(FarmStore.Get(app, "url").TrimEnd('/') + "/", new WebFrontEnd());
        }

        public WebRequest Create(Uri uri)
        {
            string file = null;
            try
            {
                SPFile document = new SPSite(uri.AbsoluteUri).OpenWeb().GetFile(uri.AbsoluteUri);
                if (document.Exists) file = document.ContentFile;
            }
            catch (Exception)
            {
            }
            if (file == null) return WebRequest.CreateDefault(uri);
            lock (typeof(WebFrontEnd))
                if (listener == null) Start();
            return WebRequest.CreateDefault(new Uri(prefix + "?" + Uri.EscapeDataString(file)));
        }

        static void Start()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static void Serve()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (FileStream content = File.OpenRead(Uri.UnescapeDataString(context.Request.Url.Query.TrimStart('?'))))
                {
                    context.Response.ContentLength64 = content.Length;
                    content.CopyTo(context.Response.OutputStream);
                }
                // Close, not Dispose, which would cut the connection before the client has read it all
                context.Response.Close();
            }
        }
    }
}
