// Stands in for the document server (Microsoft.SharePoint.dll): the farm itself. farm.xml in the folder named by
// SHAREPOINT_FARM is read on first use and written back after each change; file contents sit beside it.
// Every object of the model is a thin view of one element of that document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class FarmStore
    {
        static XDocument doc;
        static string loadedFrom;

        internal static string Folder { get { return Environment.GetEnvironmentVariable("SHAREPOINT_FARM"); } }

        internal static XElement Root
        {
            get
            {
                string folder = Folder;
                if (doc == null || folder != loadedFrom)
                {
                    string file = folder == null ? null : Path.Combine(folder, "farm.xml");
                    doc = file != null && File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("farm"));
                    loadedFrom = folder;
                }
                return doc.Root;
            }
        }

        internal static void Save()
        {
            if (Folder == null || doc == null) return;
            Directory.CreateDirectory(Folder);
            doc.Save(Path.Combine(Folder, "farm.xml"));
        }

        // where the content of a file kept in the farm lives
        internal static string ContentPath(string relative)
        {
            return Path.Combine(Folder ?? Path.GetTempPath(), relative.Replace('\\', '/'));
        }

        internal static string Get(XElement x, string name)
        {
            return (string)x.Attribute(name) ?? "";
        }

        internal static Guid Id(XElement x)
        {
            if (x.Attribute("id") == null) x.SetAttributeValue("id", Guid.NewGuid());
            return new Guid((string)x.Attribute("id"));
        }

        internal static bool Same(string a, string b)
        {
            return string.Compare(a.TrimEnd('/'), b.TrimEnd('/'), StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    // a collection that lists the elements its owner picks, each wrapped as T
    public abstract class SPBaseCollection : IEnumerable
    {
        internal abstract IList Items { get; }

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public abstract class SPElementCollection<T> : SPBaseCollection, IEnumerable<T>
    {
        internal readonly Func<IEnumerable<XElement>> select;
        internal readonly Func<XElement, T> wrap;

        internal SPElementCollection(Func<IEnumerable<XElement>> select, Func<XElement, T> wrap)
        {
            this.select = select;
            this.wrap = wrap;
        }

        internal override IList Items { get { return select().Select(wrap).ToList(); } }

        public T this[int index] { get { return wrap(select().ElementAt(index)); } }

        internal XElement Find(string attribute, string value)
        {
            return select().FirstOrDefault(x => string.Compare(FarmStore.Get(x, attribute), value, true) == 0);
        }

        internal XElement Find(Guid id)
        {
            return select().FirstOrDefault(x => FarmStore.Id(x) == id);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return select().Select(wrap).ToList().GetEnumerator(); }
    }
}
