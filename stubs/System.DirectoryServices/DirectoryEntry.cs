// Stands in for IIS's ADSI provider behind System.DirectoryServices.DirectoryEntry: an object IIS://host/W3SVC/AppPools/<pool>
// is the <apppool name=".." state=".." started=".."/> element of farm.xml in the folder named by SHAREPOINT_FARM (the pools
// that the web applications' apppool attribute names); Start and Recycle start a new worker (state Running, started now)
// and write it back to that file.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        // the metabase's AppPoolState values
        enum AppPoolState
        {
            Starting = 1,
            Running = 2,
            Stopping = 3,
            Stopped = 4
        }

        readonly string path;

        public DirectoryEntry(string path) { this.path = path; }

        static string File { get { return Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_FARM") ?? ".", "farm.xml"); } }

        XElement Find(XDocument doc)
        {
            const string pools = "/W3SVC/AppPools/";
            int at = path.IndexOf(pools, StringComparison.OrdinalIgnoreCase);
            string name = at < 0 ? null : path.Substring(at + pools.Length);
            XElement pool = doc.Root.Elements("apppool").FirstOrDefault(x => string.Compare((string)x.Attribute("name"), name, true) == 0);
            if (pool == null)
                throw new COMException("The system cannot find the path specified.", unchecked((int)0x80070003));
            return pool;
        }

        public object InvokeGet(string propertyName)
        {
            if (propertyName != "AppPoolState")
                throw new COMException("The directory property cannot be found in the cache.", unchecked((int)0x8000500D));
            return (int)(AppPoolState)Enum.Parse(typeof(AppPoolState), (string)Find(XDocument.Load(File)).Attribute("state"), true);
        }

        public object Invoke(string methodName, params object[] args)
        {
            if (methodName != "Start" && methodName != "Recycle")
                throw new COMException("Unknown name.", unchecked((int)0x80020006));
            XDocument doc = XDocument.Load(File);
            XElement pool = Find(doc);
            pool.SetAttributeValue("state", AppPoolState.Running.ToString());
            pool.SetAttributeValue("started", DateTime.Now.ToString("o"));
            doc.Save(File);
            return null;
        }

        public void Dispose() { }
    }
}
