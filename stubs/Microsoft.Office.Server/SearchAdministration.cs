// Stands in for the document server's shared-services search (Microsoft.Office.Server.Search.dll): the farm's
// search service <service name="OSearch" contactemail=".." connectiontimeout=".." acknowledgementtimeout=".."
// ignoresslwarnings=".." proxytype=".." proxybypasslocal=".." proxyserver=".." proxybypassaddresses="a;b"
// rulesites="a;b" rulehitrates="1;2" internetidentity=".." performancelevel=".."/>, its instance on a server
// <searchserviceinstance role=".."><indexlocation searchapplication="guid" path=".."/></searchserviceinstance>,
// and the search context and content sources of a shared services provider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Office.Server.Search;

namespace Microsoft.Office.Server.Search
{
    public enum ProxyType
    {
        Default,
        Direct,
        Proxy
    }

    public enum SearchPerformanceLevel
    {
        Reduced,
        PartlyReduced,
        Maximum
    }
}

namespace Microsoft.Office.Server.Search.Administration
{
    public enum Role
    {
        Index,
        Query,
        IndexQuery
    }

    public class SearchService : SPService
    {
        readonly XElement X;

        // the proxy and crawler-rule settings the server keeps to itself
        object proxyBypassLocal;
        object proxyServer;
        string[] proxyBypassAddresses;
        string[] ruleSites;
        int[] ruleHitRates;

        internal SearchService(XElement x) : base(FarmStore.Get(x, "name"))
        {
            X = x;
            proxyBypassLocal = FarmStore.Get(x, "proxybypasslocal");
            proxyServer = x.Attribute("proxyserver") == null ? null : FarmStore.Get(x, "proxyserver");
            proxyBypassAddresses = List(x, "proxybypassaddresses");
            ruleSites = List(x, "rulesites");
            ruleHitRates = List(x, "rulehitrates").Select(int.Parse).ToArray();
            ContactEmail = FarmStore.Get(x, "contactemail");
            ConnectionTimeout = int.Parse(FarmStore.Get(x, "connectiontimeout"));
            AcknowledgementTimeout = int.Parse(FarmStore.Get(x, "acknowledgementtimeout"));
            IgnoreSSLWarnings = FarmStore.Get(x, "ignoresslwarnings") == "true";
            ProxyType = (ProxyType)Enum.Parse(typeof(ProxyType), FarmStore.Get(x, "proxytype"), true);
            InternetIdentity = FarmStore.Get(x, "internetidentity");
            PerformanceLevel = (SearchPerformanceLevel)Enum.Parse(typeof(SearchPerformanceLevel), FarmStore.Get(x, "performancelevel"), true);
        }

        static string[] List(XElement x, string name)
        {
            return FarmStore.Get(x, name).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string ContactEmail { get; set; }

        public int ConnectionTimeout { get; set; }

        public int AcknowledgementTimeout { get; set; }

        public bool IgnoreSSLWarnings { get; set; }

        public ProxyType ProxyType { get; set; }

        public string InternetIdentity { get; set; }

        public SearchPerformanceLevel PerformanceLevel { get; set; }

        // writes the settings back to the farm
        public void Update(bool ensure)
        {
            X.SetAttributeValue("contactemail", ContactEmail);
            X.SetAttributeValue("connectiontimeout", ConnectionTimeout);
            X.SetAttributeValue("acknowledgementtimeout", AcknowledgementTimeout);
            X.SetAttributeValue("ignoresslwarnings", IgnoreSSLWarnings ? "true" : "false");
            X.SetAttributeValue("proxytype", ProxyType);
            X.SetAttributeValue("internetidentity", InternetIdentity);
            X.SetAttributeValue("performancelevel", PerformanceLevel);
            X.SetAttributeValue("proxybypasslocal", Convert.ToString(proxyBypassLocal));
            X.SetAttributeValue("proxyserver", proxyServer == null ? null : Convert.ToString(proxyServer));
            X.SetAttributeValue("proxybypassaddresses", string.Join(";", proxyBypassAddresses));
            X.SetAttributeValue("rulesites", string.Join(";", ruleSites));
            X.SetAttributeValue("rulehitrates", string.Join(";", ruleHitRates));
            FarmStore.Save();
        }
    }

    public class SearchServiceInstance : SPServiceInstance
    {
        internal SearchServiceInstance(XElement x) : base(x) { }

        public Role Role { get { return (Role)Enum.Parse(typeof(Role), FarmStore.Get(X, "role"), true); } }

        public IndexLocationCollection IndexLocations { get { return new IndexLocationCollection(X.Elements("indexlocation").ToList()); } }
    }

    // the index folders of a search instance, by search application
    public class IndexLocationCollection
    {
        readonly List<XElement> locations;

        internal IndexLocationCollection(List<XElement> locations) { this.locations = locations; }

        public int Count { get { return locations.Count; } }

        public string this[int index] { get { return FarmStore.Get(locations[index], "path"); } }

        public IList<string> Keys { get { return locations.Select(l => FarmStore.Get(l, "searchapplication")).ToList(); } }
    }

    public class SearchContext
    {
        readonly XElement ssp;

        SearchContext(XElement ssp) { this.ssp = ssp; }

        public static SearchContext GetContext(ServerContext context)
        {
            if (FarmStore.Get(context.Provider.X, "searchapplication") == "")
                throw new InvalidOperationException("The shared services provider " + context.Provider.Name + " has no search application.");
            return new SearchContext(context.Provider.X);
        }

        // the search application's id
        public string Name { get { return FarmStore.Get(ssp, "searchapplication"); } }

        internal XElement Provider { get { return ssp; } }
    }

    public class Content
    {
        readonly XElement ssp;

        public Content(SearchContext context) { ssp = context.Provider; }

        public ContentSourceCollection ContentSources { get { return new ContentSourceCollection(ssp); } }

        public void PauseBackgroundActivity() { SearchFarm.SetPaused(ssp, true); }

        public void ResumeBackgroundActivity() { SearchFarm.SetPaused(ssp, false); }
    }

    public class ContentSourceCollection : IEnumerable<ContentSource>
    {
        readonly XElement ssp;

        internal ContentSourceCollection(XElement ssp) { this.ssp = ssp; }

        public IEnumerator<ContentSource> GetEnumerator()
        {
            return ssp.Elements("contentsource").Select(c => new ContentSource(c)).ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ContentSource
    {
        readonly XElement X;

        internal ContentSource(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public void PauseCrawl() { SearchFarm.SetPaused(X, true); }

        public void ResumeCrawl() { SearchFarm.SetPaused(X, false); }
    }

    static class SearchFarm
    {
        internal static void SetPaused(XElement x, bool paused)
        {
            x.SetAttributeValue("paused", paused ? "true" : "false");
            FarmStore.Save();
        }
    }
}
