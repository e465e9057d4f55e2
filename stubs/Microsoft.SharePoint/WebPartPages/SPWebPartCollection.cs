// Stands in for the document server (Microsoft.SharePoint.dll): the web parts of a page, kept as
// <webpart key=".." zone=".." included="..">XML of the part</webpart> elements of the page's <item>.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.WebPartPages
{
    public enum Storage { None, Personal, Shared }

    public class WebPart
    {
        internal readonly XElement X;

        internal WebPart(XElement x) { X = x; }

        public Guid StorageKey { get { return new Guid(FarmStore.Get(X, "key")); } }

        public string ZoneID { get { return FarmStore.Get(X, "zone"); } set { X.SetAttributeValue("zone", value); } }

        public bool IsIncluded { get { return FarmStore.Get(X, "included") != "false"; } set { X.SetAttributeValue("included", value ? "true" : "false"); } }

        // the part as the web-part pages service hands it out
        internal string Xml
        {
            get { XElement part = X.Elements().FirstOrDefault(); return part == null ? "" : part.ToString(SaveOptions.DisableFormatting); }
        }
    }

    public class SPWebPartCollection : SPElementCollection<WebPart>
    {
        readonly XElement page;

        internal SPWebPartCollection(XElement page) : base(() => page == null ? Enumerable.Empty<XElement>() : page.Elements("webpart"), w => new WebPart(w)) { this.page = page; }

        public Storage Storage { get { return Storage.Shared; } }

        public WebPart this[Guid storageKey]
        {
            get
            {
                XElement w = Find("key", storageKey.ToString());
                if (w == null) throw new ArgumentException("The web part " + storageKey + " is not on this page.");
                return new WebPart(w);
            }
        }

        // adds a part from its XML, with the zone that the XML names
        public Guid Add(string webPartXml)
        {
            if (page == null) throw new SPException("The page does not exist.");
            XElement part = XElement.Parse(webPartXml);
            XElement zone = part.Descendants().FirstOrDefault(e => e.Name.LocalName == "ZoneID");
            Guid key = Guid.NewGuid();
            page.Add(new XElement("webpart", new XAttribute("key", key), new XAttribute("zone", zone == null ? "" : zone.Value), part));
            FarmStore.Save();
            return key;
        }

        public void SaveChanges(Guid storageKey) { FarmStore.Save(); }
    }
}

namespace Microsoft.SharePoint.SoapServer
{
    using Microsoft.SharePoint.WebPartPages;

    public class SoapServerException : Exception
    {
        public SoapServerException(string message) : base(message) { }

        public System.Xml.XmlNode Detail { get; set; }
    }

    // the web-part pages web service, called in process on a web
    public class WebPartPagesWebService
    {
        readonly SPWeb web;

        public WebPartPagesWebService(SPWeb web) { this.web = web; }

        public string GetWebPart(string pageUrl, Guid storageKey, Storage storage)
        {
            return web.GetWebPartCollection(pageUrl, storage)[storageKey].Xml;
        }

        public Guid AddWebPart(string pageUrl, string webPartXml, Storage storage)
        {
            return web.GetWebPartCollection(pageUrl, storage).Add(webPartXml);
        }
    }
}
