// Stands in for WMI's client (System.Management): a query of the class Win32_Service lists the
// <windowsservice name=".." state=".." startname=".."/> elements of farm.xml in the folder named by SHAREPOINT_FARM,
// the farm that the document-server stand-in keeps; a property of a result is the attribute of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
        internal string className;
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className) { this.className = className; }
    }

    public class ManagementObject
    {
        readonly XElement element;

        internal ManagementObject(XElement element) { this.element = element; }

        // WMI property names ignore case
        public object this[string propertyName]
        {
            get { return (string)element.Attributes().FirstOrDefault(a => string.Compare(a.Name.LocalName, propertyName, true) == 0); }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query) { this.query = query; }

        public ManagementObjectCollection Get()
        {
            if (string.Compare(query.className, "Win32_Service", true) != 0)
                throw new ArgumentException("Invalid class " + query.className);
            string file = Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? ".", "farm.xml");
            IEnumerable<XElement> services = File.Exists(file) ? XDocument.Load(file).Root.Elements("windowsservice") : Enumerable.Empty<XElement>();
            return new ManagementObjectCollection(services.Select(x => new ManagementObject(x)).ToList());
        }

        public void Dispose() { }
    }
}
