/*
 * Exercises the search wrapper's search manager and its command entry point against a stub search
 * service that records every request and answers with a set total-hit count. NewSearchManager
 * builds the manager type by reflection and writes the stub and a fresh processing-info node into
 * its private fields, so PerformSearch, GetNextPage and IsThisLastPage run with no real server.
 * The paging tests decode or count the captured requests to check offsets and how many pages were
 * fetched. Two tests go through the command path instead: one with no client endpoint configured,
 * and one against a local HTTP listener that replays a stub answer inside a SOAP envelope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using CVInfoMgmt.Service;
using CVSearchAndDBWrapper;
using Xunit;

namespace Tests.SearchWrapper
{
    public class SearchWrapperTests
    {
        /// <summary>
        /// Keyword search for "report" in online mode, given as raw XML; tests that set p.XMLString
        /// use it, while the others set p.Keywords instead.
        /// </summary>
        private const string Request = "<DM2ContentIndexing_SearchRequest><cFieldsAllUsers keyWords=\"report\"/><searchReq90 mode=\"ONLINE\"><advSearchGrp modeOfQuerying=\"keyword\"><cvSearchKeyword keyword=\"report\"/></advSearchGrp></searchReq90></DM2ContentIndexing_SearchRequest>";

        // The search service: answers every request with the given number of hits.
        private class SearchService : CVInfoMgmtService.ICVSearchSvc
        {
            /// <summary>
            /// Copied into totalHits of every response, so it sets how many results the manager
            /// believes exist and therefore how many pages it can fetch.
            /// </summary>
            public long Hits;
            /// <summary>
            /// Each raw request string in arrival order; tests decode entries to see what was sent
            /// and count them to see how many pages were asked for.
            /// </summary>
            public List<string> Requests = new List<string>();

            /// <summary>
            /// Only records the request and never parses it, so a null request (used by the
            /// listener thread) is accepted and still gets a full answer.
            /// </summary>
            public string processMessage(string request)
            {
                Requests.Add(request);
                // Failing after ten calls turns a paging loop that never stops into a test failure
                // instead of a hang.
                Assert.True(Requests.Count <= 10, "paging did not stop");
                DM2ContentIndexingDataContract.CVSearchResp resp = new DM2ContentIndexingDataContract.CVSearchResp();
                resp.proccessingInfo = new DM2ContentIndexingDataContract.SearchRespProcessingInfo();
                resp.proccessingInfo.totalHits = Hits;
                // The response is nested: the CVSearchResp is encoded to XML text, that text
                // becomes genericRespObject, and the GenericResp is then encoded again.
                DM2ContentIndexingDataContract.GenericResp generic = new DM2ContentIndexingDataContract.GenericResp();
                generic.genericRespObject = XmlManagedMsg.XMLEncoder.encode(resp);
                return XmlManagedMsg.XMLEncoder.encode(generic);
            }
        }

        // A search manager as CreateSearchObject leaves it, talking to the given service.
        private static object NewSearchManager(CVSearchAndDBParams p, SearchService service)
        {
            new Logger(new global::DM2WebLib.EvDebugDM2Wrapper());
            // The type is looked up by full name in the wrapper's assembly, and the binding flags
            // let Activator also find a non-public constructor taking the params object.
            Type t = typeof(CVWebServerSearchAPI).Assembly.GetType("CVSearchAndDBWrapper.SearchResultsManager");
            object mgr = Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { p }, null);
            // The stub replaces the manager's service connection, and piNode gets an empty
            // ProccessingInformation, so the manager has a node to fill in.
            t.GetField("searchServiceInst", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, service);
            t.GetField("piNode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mgr, new global::DM2WebLib.Result_XML_Classes.ProccessingInformation());
            return mgr;
        }

        private static object Call(object mgr, string method)
        {
            // Finds a public instance method by name and invokes it with no arguments; an
            // exception thrown inside it arrives wrapped in TargetInvocationException.
            return mgr.GetType().GetMethod(method).Invoke(mgr, null);
        }

        [Fact]
        public void OperationsEndAtTheMissingSearchServiceEndpoint()
        {
            // Console output is redirected to capture the error text and is restored in finally,
            // even if Run throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int rc;
            try { rc = AgentHost.SearchWrapperCommands.Run(new[] { "ops", "report", "Focus=Instance001", "JobID=5" }); }
            finally { Console.SetOut(console); }
            // With no client endpoint configured, the WCF error text reaches the console and Run
            // returns 1.
            Assert.Equal(1, rc);
            Assert.Contains("Client endpoint configuration '*' was not found", output.ToString());
        }

        [Fact]
        public void SourceFlagsTakeValuesOnlyWhileTheirSearchIsOn()
        {
            // The archive flags hold true only once their search is on: the first two sets are
            // dropped, not remembered for later.
            BasicSearchOptions opt = new BasicSearchOptions();
            opt.ExEMailArchived = true;
            opt.FileArchived = true;
            Assert.False(opt.ExEMailArchived);
            Assert.False(opt.FileArchived);
            opt.SearchEmails = true;
            opt.SearchFiles = true;
            opt.ExEMailArchived = true;
            opt.FileArchived = true;
            Assert.True(opt.ExEMailArchived);
            Assert.True(opt.FileArchived);
        }

        [Fact]
        public void FirstPageOfManyIsNotTheLast()
        {
            CVSearchAndDBParams p = new CVSearchAndDBParams();
            p.XMLString = Request;
            // With 2500 hits the first page cannot hold everything, so IsThisLastPage must report
            // false after the first search.
            object mgr = NewSearchManager(p, new SearchService { Hits = 2500 });
            Assert.True((bool)Call(mgr, "PerformSearch"));
            Assert.Equal(2500, (int)mgr.GetType().GetProperty("NumResults").GetValue(mgr, null));
            Assert.False((bool)Call(mgr, "IsThisLastPage"));
        }

        [Fact]
        public void KeywordSearchSendsTheKeyword()
        {
            CVSearchAndDBParams p = new CVSearchAndDBParams();
            p.Keywords = "report";
            SearchService service = new SearchService { Hits = 5 };
            object mgr = NewSearchManager(p, service);
            Assert.True((bool)Call(mgr, "PerformSearch"));
            // Assert.Single also proves PerformSearch sent exactly one request; the inner request
            // text is then searched for the keyword attribute.
            DM2ContentIndexingDataContract.GenericReq sent = (DM2ContentIndexingDataContract.GenericReq)XmlManagedMsg.XMLDecoder.ReadXml(Assert.Single(service.Requests), new DM2ContentIndexingDataContract.GenericReq());
            Assert.Contains("keyword=\"report\"", sent.genericReqObject);
        }
        [Fact]
        public void OperationsFetchEachPageOnceAndStopAtTheLast()
        {
            CVSearchAndDBParams p = new CVSearchAndDBParams();
            p.XMLString = Request;
            p.Focus = "Instance001";
            p.ApplicationName = "CVSearchAndDBWrapper";
            p.ERMConnectorInformation = string.Empty;
            SearchService service = new SearchService { Hits = 2500 };
            CVWebServerSearchAPI api = new CVWebServerSearchAPI(p);
            // Results processing is turned off so that doOperations is only expected to page
            // through the search.
            api.EnableResultsProcessing = false;
            // The prepared manager goes into the private m_searchMgr field, so doOperations talks
            // to the stub.
            typeof(CVWebServerSearchAPI).GetField("m_searchMgr", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, NewSearchManager(p, service));
            Assert.True(api.doOperations());
            // Three requests for 2500 hits means the first search plus two more pages, so a page
            // holds between 834 and 1249 results.
            Assert.Equal(3, service.Requests.Count);
        }

        [Fact]
        public void NextPageStartsRightAfterTheFirst()
        {
            CVSearchAndDBParams p = new CVSearchAndDBParams();
            p.Keywords = "report";
            SearchService service = new SearchService { Hits = 2500 };
            object mgr = NewSearchManager(p, service);
            Assert.True((bool)Call(mgr, "PerformSearch"));
            Assert.True((bool)Call(mgr, "GetNextPage"));
            DM2ContentIndexingDataContract.GenericReq first = (DM2ContentIndexingDataContract.GenericReq)XmlManagedMsg.XMLDecoder.ReadXml(service.Requests[0], new DM2ContentIndexingDataContract.GenericReq());
            DM2ContentIndexingDataContract.GenericReq next = (DM2ContentIndexingDataContract.GenericReq)XmlManagedMsg.XMLDecoder.ReadXml(service.Requests[1], new DM2ContentIndexingDataContract.GenericReq());
            // Each request is decoded twice, the GenericReq first and then its inner CVSearchReq,
            // to reach the paging fields.
            DM2ContentIndexingMsg.SearchProcessingInfo firstPage = ((DM2ContentIndexingMsg.CVSearchReq)XmlManagedMsg.XMLDecoder.ReadXml(first.genericReqObject, new DM2ContentIndexingMsg.CVSearchReq())).searchProcessingInfo;
            DM2ContentIndexingMsg.SearchProcessingInfo nextPage = ((DM2ContentIndexingMsg.CVSearchReq)XmlManagedMsg.XMLDecoder.ReadXml(next.genericReqObject, new DM2ContentIndexingMsg.CVSearchReq())).searchProcessingInfo;
            // Pages must be contiguous: if the first page were offset 0 with size 1000, the next
            // offset must be 1000, with no gap or overlap.
            Assert.Equal(firstPage.resultOffset + firstPage.pageSize, nextPage.resultOffset);
        }

        [Fact]
        public void OperationsFailWhenTheReviewSetCannotBeCreated()
        {
            // the search service at AgentHost's endpoint; the console database is not here, so no review set is made
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:15100/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        // SecurityElement.Escape turns the stub's XML into escaped text, so it
                        // travels as the string value of processMessageResult.
                        byte[] body = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><processMessageResponse xmlns=\"http://tempuri.org/\"><processMessageResult>"
                            + SecurityElement.Escape(new SearchService { Hits = 5 }.processMessage(null)) + "</processMessageResult></processMessageResponse></s:Body></s:Envelope>");
                        c.Response.ContentType = "text/xml; charset=utf-8";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            string output;
            // AgentHost runs as a separate process on a new farm copy, and its console output is
            // returned in output.
            try { Tests.CVAddSiteAdmin.FarmProgram.Run("AgentHost.exe", Tests.CVAddSiteAdmin.FarmProgram.NewFarm(), out output, "search-wrapper", "ops", "report", "Focus=Instance001"); }
            finally { listener.Close(); }
            // The listener's answer of five hits lets the search succeed, so the False printed
            // comes from the later step that cannot reach the console database.
            Assert.Equal("result: False", output.Trim());
        }
    }
}
