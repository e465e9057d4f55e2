using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FPSEHandler;
using Xunit;

namespace Tests.FPSEHandler
{
    // A local web server plays the document server: the RPC endpoints answer that every URL lives in the web
    // "/sites/a", the two web services answer a successful login and a web part. Each request's path and body are kept.
    public class FPSEPublishTests : IDisposable
    {
        private const string Unreachable = "http://127.0.0.1:1";
        private const string Reply = "<html>\nwebUrl=/sites/a\n</html>\n";
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly string root;
        private readonly FPSEPublish publish = new FPSEPublish();
        private string webReply = Reply;

        public FPSEPublishTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(root + "/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
            publish.Initialize(FPSEPublish.CV_APPTYPE_MS_SHAREPOINTV2_DOC, "", "", "", 0, 0, "user1", "pwd1", 0, false, false, false);
        }

        private void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); } catch (Exception) { return; }
            listener.BeginGetContext(Serve, null);
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            lock (requests) requests.Add(path + " " + body);
            string reply = webReply;
            if (path.EndsWith(".asmx"))
            {
                context.Response.ContentType = "text/xml; charset=utf-8";
                reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + (path.EndsWith("authentication.asmx")
                        ? "<LoginResponse xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><LoginResult><ErrorCode>NoError</ErrorCode></LoginResult></LoginResponse>"
                        : "<GetWebPart2Response xmlns=\"http://microsoft.com/sharepoint/webpartpages\"><GetWebPart2Result>&lt;WebPart /&gt;</GetWebPart2Result></GetWebPart2Response>")
                    + "</soap:Body></soap:Envelope>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private string Last { get { lock (requests) return requests[requests.Count - 1]; } }

        [Fact]
        public void UrlToWebUrlSplitsOffTheWebAndEscapesTheFilePath()
        {
            publish.UrlToWebUrl(root + "/sites/a/Docs/a;b.doc", out string webUrl, out string fileUrl);
            Assert.Equal("/sites/a", webUrl);
            Assert.Equal("Docs%2fa%5c%3bb.doc", fileUrl);
            Assert.Equal("/_vti_bin/shtml.dll/_vti_rpc method=url+to+web+url&url=%2fsites%2fa%2fDocs%2fa%5c%3bb.doc&flags=0", Last);
        }

        [Fact]
        public void UrlToWebUrlStripsADecodedWebUrl()
        {
            webReply = Reply.Replace("/sites/a", "/sites/my%20site");
            publish.UrlToWebUrl(root + "/sites/my%20site/Docs/x.doc", out string webUrl, out string fileUrl);
            Assert.Equal("/sites/my site", webUrl);
            Assert.Equal("Docs%2fx.doc", fileUrl);
        }

        [Fact]
        public void PutWithMigrationSemanticsPostsTheRpcHeaderThenTheFile()
        {
            Assert.True(publish.PutDocumentWithMigrationSematics(root + "/sites/a/Docs/x.doc", Encoding.ASCII.GetBytes("DATA"), null, "c1"));
            Assert.Equal("/sites/a/_vti_bin/_vti_aut/author.dll method=put+document:6.0.2.5523&service_name=/sites/a"
                + "&document=[document_name=Docs%2fx.doc;meta_info=[]]&put_option=overwrite,migrationsemantics&comment=c1&keep_checked_out=false\nDATA", Last);
        }

        [Fact]
        public void PutReportsADocumentThatWasNotStored()
        {
            Assert.False(publish.PutDocument(Unreachable + "/sites/a/Docs/x.doc", new byte[1], "", null));
        }

        [Fact]
        public void DocumentJobsSendTheirRpcMethodToTheWeb()
        {
            string uri = root + "/sites/a/Docs/x.doc";
            var jobs = new Dictionary<string, Action>
            {
                ["put+document:6.0.2.5523&service_name=/sites/a&document=[document_name=Docs%2fx.doc;meta_info=[m]]&put_option=overwrite&comment=&"] = () => publish.PutDocument(uri, new byte[0], "m", null),
                ["set+document+meta-info:6.0.2.5523&service_name=/sites/a&document_name=Docs%2fx.doc&meta_info=[m]"] = () => Assert.True(publish.SetDocsMetaInfo(uri, "m")),
                ["set+document+meta-info:6.0.2.5523&service_name=/sites/a&document_name=Docs%2fx.doc&meta_info=[c]"] = () => publish.SetDocsCheckinComment(uri, "c"),
                ["remove+documents:6.0.2.5523&service_name=/sites/a&url_list=[Docs%2fx.doc]"] = () => publish.RemoveDocument(uri),
                ["checkin+document:6.0.2.5523&service_name=/sites/a&document_name=Docs%2fx.doc&comment=&"] = () => publish.CheckinDocument(uri),
                ["list+versions:6.0.2.5523&service_name=/sites/a&document_name=Docs%2fx.doc"] = () => publish.GetDocMetaData(uri),
                ["list+documents&service_name=&"] = () => publish.ListDocuments(uri),
            };
            foreach (var job in jobs)
            {
                job.Value();
                Assert.StartsWith("/sites/a/_vti_bin/_vti_aut/author.dll method=" + job.Key, Last);
            }
        }

        [Fact]
        public void VersionMetaDataKeepsTheReplyUpToItsHtmlEnd()
        {
            Assert.True(publish.GetDocVersionMetaData(root + "/sites/a/Docs/x.doc", "-1"));
            Assert.Contains("&doc_version=&timeout=0", Last);
            Assert.Equal("<html>\r\nwebUrl=/sites/a\r\n</html>\r\n", publish.ResponseStub);
            Assert.True(publish.GetDocVersionMetaData(root + "/sites/a/Docs/x.doc", "3"));
            Assert.Contains("&doc_version=3&timeout=0", Last);
        }

        [Fact]
        public void GetWebPartLogsInWithFormsThenReturnsThePartXml()
        {
            string xml = "", error = "";
            Assert.Equal(0, publish.GetWebPart(Guid.NewGuid().ToString(), "default.aspx", root + "/sites/a", ref xml, ref error));
            Assert.Equal("<WebPart />", xml);
            lock (requests)
            {
                Assert.Contains("<username>user1</username>", requests[0]);
                Assert.StartsWith("/sites/a/_vti_bin/webpartpages.asmx ", requests[1]);
            }
            Assert.Equal(-1, publish.GetWebPart("not-a-guid", "default.aspx", root + "/sites/a", ref xml, ref error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void FileDataIsReadIn50KBChunksUntilTheStreamEnds()
        {
            string error = "", url = root + "/sites/a/Docs/x.doc";
            byte[] data = null;
            Stream stream = null;
            Assert.Equal(0, publish.ReadFileDataInChunks(ref error, ref data, ref url, true, ref stream));
            Assert.Equal(Reply, Encoding.UTF8.GetString(data));
            Assert.Equal(1, publish.ReadFileDataInChunks(ref error, ref data, ref url, false, ref stream));
            Assert.Null(data);

            stream = new MemoryStream(new byte[60000]);
            Assert.Equal(0, publish.ReadFileDataInChunks(ref error, ref data, ref url, false, ref stream));
            Assert.Equal(51200, data.Length);
            Assert.Equal(0, publish.ReadFileDataInChunks(ref error, ref data, ref url, false, ref stream));
            Assert.Equal(8800, data.Length);
            Assert.Equal(1, publish.ReadFileDataInChunks(ref error, ref data, ref url, false, ref stream));
            Assert.Equal("", error);
        }

        [Fact]
        public void JobsEndInTheirErrorPathWhenTheServerCannotBeReached()
        {
            string uri = Unreachable + "/sites/a/Docs/x.doc", xml = "", error = "";
            Assert.Equal(-1, publish.GetWebPart(Guid.NewGuid().ToString(), "default.aspx", Unreachable, ref xml, ref error));
            Assert.NotEqual("", error);
            Assert.False(publish.PutDocumentWithMigrationSematics(uri, new byte[1], "", null));
            Assert.False(publish.SetDocsMetaInfo(uri, "m"));
            Assert.False(publish.GetDocVersionMetaData(uri, "-1"));
            Assert.Null(publish.SendRequest(uri, "method=list+documents"));
            error = "";
            Stream stream = null;
            byte[] data = null;
            Assert.Equal(-1, publish.ReadFileDataInChunks(ref error, ref data, ref uri, true, ref stream));
            Assert.StartsWith("System.Net.WebException", error);
        }
    }
}
