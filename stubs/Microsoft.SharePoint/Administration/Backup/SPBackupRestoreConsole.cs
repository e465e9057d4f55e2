// Stands in for the document server (Microsoft.SharePoint.dll): the farm backup and restore console. A backup or
// restore operation walks the farm's tree of components (the farm, its configuration database, the web services
// with their web applications and content databases, the shared services providers, the search service); running it
// on one component writes that component's element of farm.xml (a content database's with its site collections, and
// the contents of their files) to <directory>/<id>.xml, or reads it back into the farm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration.Backup
{
    // a farm object that takes part in backup and restore
    public partial interface IBackupRestore
    {
    }

    public enum SPBackupMethodType
    {
        Full,
        Differential
    }

    public enum SPRestoreMethodType
    {
        New,
        Overwrite
    }

    public partial class SPBackupRestoreSettings
    {
        public string Directory { get; set; }

        public string IndividualItem { get; set; }

        public bool IsVerbose { get; set; }

        public int UpdateProgress { get; set; }

        internal bool IsBackup { get { return this is SPBackupSettings; } }

        public static SPBackupSettings GetBackupSettings(string directory, string backupMethod)
        {
            return new SPBackupSettings { Directory = directory, Method = (SPBackupMethodType)Enum.Parse(typeof(SPBackupMethodType), backupMethod, true) };
        }

        public static SPRestoreSettings GetRestoreSettings(string directory, string restoreMethod)
        {
            return new SPRestoreSettings { Directory = directory, RestoreMethod = (SPRestoreMethodType)Enum.Parse(typeof(SPRestoreMethodType), restoreMethod, true) };
        }
    }

    public partial class SPBackupSettings : SPBackupRestoreSettings
    {
        /// <summary>
        /// Run ignores this, so a differential backup writes the component's whole element just as
        /// a full one does. The document server's differential backup holds only what changed since
        /// the last full backup.
        /// </summary>
        public SPBackupMethodType Method { get; set; }
    }

    public class SPRestoreSettings : SPBackupRestoreSettings
    {
        /// <summary>
        /// Run ignores this. It always replaces the component's element, and it applies the SPName
        /// parameter whenever that is set. The document server restores a New restore under new
        /// names and an Overwrite restore over the existing component.
        /// </summary>
        public SPRestoreMethodType RestoreMethod { get; set; }
    }

    public partial class SPBackupRestoreInformation
    {
        readonly SPBackupRestoreParameterCollection parameters = new SPBackupRestoreParameterCollection();

        public SPBackupRestoreParameterCollection Parameters { get { return parameters; } }
    }

    public partial class SPBackupRestoreParameter
    {
        public string Name { get; internal set; }

        public bool ForceInputLtr { get; set; }

        public string InputValue { get; set; }
    }

    // SPName and SPLocation: the new name and database folder a restored component takes
    public partial class SPBackupRestoreParameterCollection
    {
        readonly Dictionary<string, SPBackupRestoreParameter> items = new Dictionary<string, SPBackupRestoreParameter>(StringComparer.OrdinalIgnoreCase)
        {
            { "SPName", new SPBackupRestoreParameter { Name = "SPName" } },
            { "SPLocation", new SPBackupRestoreParameter { Name = "SPLocation" } }
        };

        // null for a name the component does not hold
        public SPBackupRestoreParameter this[string name] { get { SPBackupRestoreParameter p; return items.TryGetValue(name, out p) ? p : null; } }
    }

    public partial class SPBackupRestoreObject
    {
        internal readonly XElement X;
        readonly IBackupRestore component;
        readonly string name;
        readonly List<SPBackupRestoreObject> children;
        readonly SPBackupRestoreInformation information = new SPBackupRestoreInformation();

        internal SPBackupRestoreObject(XElement x, IBackupRestore component, string name, IEnumerable<SPBackupRestoreObject> children)
        {
            X = x;
            this.component = component;
            this.name = name;
            this.children = children.ToList();
            foreach (SPBackupRestoreObject c in this.children) c.parent = this;
            FullPath = name;
            foreach (SPBackupRestoreObject o in this.children.SelectMany(c => c.Tree))
                o.FullPath = name + "\\" + o.FullPath;
        }

        public Guid Id { get { return X == null ? Guid.Empty : FarmStore.Id(X); } }

        public string Name { get { return name; } }

        // the component's place in the tree: Farm\<parent>\<name>
        public string FullPath { get; internal set; }

        public IBackupRestore IBackupRestore { get { return component; } }

        public SPBackupRestoreInformation Information { get { return information; } }

        public SPBackupRestoreObjectCollection Children { get { return new SPBackupRestoreObjectCollection(children); } }

        internal IEnumerable<SPBackupRestoreObject> Tree { get { return new[] { this }.Concat(children.SelectMany(c => c.Tree)); } }
    }

    public partial class SPBackupRestoreObjectCollection : System.Collections.ObjectModel.ReadOnlyCollection<SPBackupRestoreObject>
    {
        internal SPBackupRestoreObjectCollection(IList<SPBackupRestoreObject> items) : base(items) { }
    }

    public partial class SPBackupRestoreHistoryObject
    {
        public string FailureMessage { get; internal set; }
    }

    public static partial class SPBackupRestoreConsole
    {
        class Operation
        {
            internal SPBackupRestoreSettings Settings;
            internal bool Active;
            internal readonly SPBackupRestoreHistoryObject History = new SPBackupRestoreHistoryObject();
        }

        static readonly Dictionary<Guid, Operation> operations = new Dictionary<Guid, Operation>();

        public static Guid CreateBackupRestore(SPBackupRestoreSettings settings)
        {
            Guid id = Guid.NewGuid();
            operations[id] = new Operation { Settings = settings };
            return id;
        }

        // the farm's component tree, or the components named so (a name or a path like Farm\Web Application\..)
        public static SPBackupRestoreObjectCollection FindItems(Guid id, string name)
        {
            SPBackupRestoreObject farm = FarmTree();
            if (string.IsNullOrEmpty(name))
                return new SPBackupRestoreObjectCollection(new[] { farm });
            string last = name.TrimEnd('\\').Substring(name.TrimEnd('\\').LastIndexOf('\\') + 1);
            return new SPBackupRestoreObjectCollection(farm.Tree.Where(o => string.Compare(o.Name, last, true) == 0).ToList());
        }

        public static bool SetActive(Guid id)
        {
            if (operations.Values.Any(o => o.Active)) return false;
            operations[id].Active = true;
            return true;
        }

        public static SPBackupRestoreHistoryObject Get(Guid id)
        {
            return operations[id].History;
        }

        public static bool Remove(Guid id)
        {
            return operations.Remove(id);
        }

        /// <summary>
        /// This writes or reads one XML file of farm elements and file contents. The document
        /// server backs up and restores the component's databases and files through its own backup
        /// writers.
        /// </summary>
        public static bool Run(Guid id, SPBackupRestoreObject item)
        {
            Operation op = operations[id];
            string file = Path.Combine(op.Settings.Directory, item.Id.ToString() + ".xml");
            try
            {
                if (op.Settings.IsBackup)
                {
                    System.IO.Directory.CreateDirectory(op.Settings.Directory);
                    Saved(item).Save(file);
                    return true;
                }
                XElement saved = XElement.Load(file);
                // the file contents and (for a content database) the site collections it held go back to the farm
                foreach (XElement content in saved.Elements("content").ToList())
                {
                    string to = FarmStore.ContentPath(FarmStore.Get(content, "file"));
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.WriteAllBytes(to, Convert.FromBase64String(content.Value));
                    content.Remove();
                }
                List<XElement> sites = saved.Elements("site").ToList();
                SPContentDatabase database = item.IBackupRestore as SPContentDatabase;
                if (database != null)
                {
                    XElement webApp = item.X.Parent;
                    database.Sites.Cast<SPSite>().Select(s => s.X).ToList().ForEach(s => s.Remove());
                    sites.ForEach(s => s.Remove());
                    webApp.Add(sites);
                }
                string newName = item.Information.Parameters["SPName"].InputValue;
                if (!string.IsNullOrEmpty(newName)) saved.SetAttributeValue("name", newName);
                item.X.ReplaceWith(saved);
                FarmStore.Save();
                return true;
            }
            catch (Exception e)
            {
                op.History.FailureMessage = e.Message;
                return false;
            }
        }

        // what a backup of the component holds: its element, a content database's site collections with it, and the
        // contents of the files they keep
        static XElement Saved(SPBackupRestoreObject item)
        {
            XElement saved = new XElement(item.X);
            SPContentDatabase database = item.IBackupRestore as SPContentDatabase;
            if (database != null) saved.Add(database.Sites.Cast<SPSite>().Select(s => new XElement(s.X)));
            foreach (string content in saved.DescendantsAndSelf().Select(x => FarmStore.Get(x, "file")).Where(f => f != "").Distinct().ToList())
                if (File.Exists(FarmStore.ContentPath(content)))
                    saved.Add(new XElement("content", new XAttribute("file", content), Convert.ToBase64String(File.ReadAllBytes(FarmStore.ContentPath(content)))));
            return saved;
        }

        // a component of the shared-services assembly (Microsoft.Office.Server.Administration), made from its element
        static IBackupRestore SharedServices(string type, XElement x)
        {
            Type t = Type.GetType("Microsoft.Office.Server.Administration." + type + ", Microsoft.Office.Server");
            return t == null ? null : (IBackupRestore)Activator.CreateInstance(t, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { x }, null);
        }

        static SPBackupRestoreObject FarmTree()
        {
            SPFarm farm = SPFarm.Local;
            List<SPBackupRestoreObject> children = new List<SPBackupRestoreObject>();
            foreach (XElement db in FarmStore.Root.Elements("server").Elements("dbinstance").Elements("database").Where(d => FarmStore.Get(d, "type") == "config"))
                children.Add(new SPBackupRestoreObject(db, new SPConfigurationDatabase(db), FarmStore.Get(db, "name"), new SPBackupRestoreObject[0]));
            foreach (SPWebService service in new[] { SPWebService.ContentService, SPWebService.AdministrationService })
                children.Add(new SPBackupRestoreObject(null, service, service.Name == "" ? "Microsoft SharePoint Foundation Web Application" : service.Name,
                    service.WebApplications.Cast<SPWebApplication>().Select(w => new SPBackupRestoreObject(w.X, w, w.Name,
                        w.ContentDatabases.Cast<SPContentDatabase>().Select(d => new SPBackupRestoreObject(d.X, d, d.Name, new SPBackupRestoreObject[0]))))));
            // the shared services providers, components of the shared-services assembly when it is there, each with its database
            foreach (XElement ssp in FarmStore.Root.Elements("ssp"))
            {
                IBackupRestore provider = SharedServices("SharedResourceProvider", ssp);
                if (provider == null) continue;
                children.Add(new SPBackupRestoreObject(ssp, provider, FarmStore.Get(ssp, "name"), FarmStore.Root.Elements("server").Elements("dbinstance").Elements("database")
                    .Where(d => FarmStore.Get(d, "name") == FarmStore.Get(ssp, "database")).Select(d => new SPBackupRestoreObject(d, SharedServices("SharedDatabase", d), FarmStore.Get(d, "name"), new SPBackupRestoreObject[0]))));
            }
            if (FarmStore.Root.Elements("server").Elements("spsearchserviceinstance").Any())
                children.Add(new SPBackupRestoreObject(null, new Microsoft.SharePoint.Search.Administration.SPSearchService(), "SPSearch4", new SPBackupRestoreObject[0]));
            return new SPBackupRestoreObject(FarmStore.Root, farm, "Farm", children);
        }
    }
}
