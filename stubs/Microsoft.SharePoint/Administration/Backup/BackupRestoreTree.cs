// Stands in for the document server (Microsoft.SharePoint.dll): what the database-level agent uses of the farm
// backup and restore console beyond SPBackupRestoreConsole.cs. The console walks its component tree for a tree
// formatter, moves components between parents, and keeps the history of the backups made into a directory in
// <directory>/spbrtoc.xml, each backup with its own spbr#### folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration.Backup
{
    public partial interface IBackupRestore
    {
        Guid Id { get; }

        bool CanSelectForBackup { get; }

        bool CanSelectForRestore { get; }
    }

    // called for each component of the tree, parents before their children
    public interface IBackupRestoreTreeFormatter
    {
        string PreObject(SPBackupRestoreObject obj, int depth);

        string Object(SPBackupRestoreObject obj, int depth);

        string PreChildren(SPBackupRestoreObject obj, int depth);

        string PostChildren(SPBackupRestoreObject obj, int depth);

        string PostObject(SPBackupRestoreObject obj, int depth);
    }

    public partial class SPBackupRestoreSettings
    {
        public SPBackupMethodType BackupMethod
        {
            get { return ((SPBackupSettings)this).Method; }
            set { ((SPBackupSettings)this).Method = value; }
        }

        // the folder the backup is written to
        public string BackupDevice
        {
            get { return Directory; }
            set { Directory = value; }
        }
    }

    public partial class SPBackupSettings
    {
        public int BackupThreads { get; set; }
    }

    public partial class SPBackupRestoreParameter
    {
        public string Value { get { return InputValue; } }
    }

    public partial class SPBackupRestoreParameterCollection
    {
        internal void Set(string name, string value)
        {
            if (!items.ContainsKey(name)) items[name] = new SPBackupRestoreParameter { Name = name };
            items[name].InputValue = value;
        }
    }

    public partial class SPBackupRestoreInformation
    {
        // the farm of this stand-in puts no component into a backup group
        public string ObjectGroup { get { return ""; } }

        public string GetParameter(string name)
        {
            SPBackupRestoreParameter p = parameters[name];
            return p == null ? "" : p.InputValue ?? "";
        }

        public void SetUserNamePassword(string userName, string password)
        {
            parameters.Set("SPUserName", userName);
            parameters.Set("SPPassword", password);
        }
    }

    public partial class SPBackupRestoreObject
    {
        SPBackupRestoreObject parent;

        public string DisplayName { get { return name; } }

        public SPBackupRestoreObject Parent { get { return parent; } }

        public bool IsRoot { get { return parent == null; } }

        public bool CanBackup { get { return component.CanSelectForBackup; } }

        public bool CanRestore { get { return component.CanSelectForRestore; } }

        public bool MustRename { get { return false; } }

        // moves the component with its subtree under another parent
        public void Reparent(SPBackupRestoreObject newParent)
        {
            int oldPrefix = FullPath.Length - name.Length;
            if (parent != null) parent.children.Remove(this);
            newParent.children.Add(this);
            parent = newParent;
            foreach (SPBackupRestoreObject o in Tree)
                o.FullPath = newParent.FullPath + "\\" + o.FullPath.Substring(oldPrefix);
        }

        // the server, folder and name the component takes when it is restored
        public void Rename(string server, string location, string newName)
        {
            information.Parameters.Set("SPServer", server);
            information.Parameters.Set("SPLocation", location);
            information.Parameters.Set("SPName", newName);
        }
    }

    public partial class SPBackupRestoreObjectCollection
    {
        public SPBackupRestoreObjectCollection() : base(new List<SPBackupRestoreObject>()) { }

        public void Add(SPBackupRestoreObject item) { Items.Add(item); }
    }

    public partial class SPBackupRestoreHistoryObject
    {
        public Guid SelfId { get; internal set; }

        public string Name { get; internal set; }

        public string DirectoryName { get; internal set; }

        // the full path of the backup's own folder
        public string Directory { get; internal set; }
    }

    public class SPBackupRestoreHistoryList : List<SPBackupRestoreHistoryObject>
    {
    }

    // the farm's backup settings: where the last backup went
    public class SPBackupRestoreConfigurationSettings
    {
        public string CurrentBackupLocation { get { return FarmStore.Get(FarmStore.Root, "backuplocation"); } }

        public static SPBackupRestoreConfigurationSettings CreateSettings(SPFarm farm)
        {
            return new SPBackupRestoreConfigurationSettings();
        }
    }

    public static partial class SPBackupRestoreConsole
    {
        const string HistoryFile = "spbrtoc.xml";

        // hands the operation's tree, from the item its settings name, to the formatter
        public static void FormatTree(Guid id, IBackupRestoreTreeFormatter formatter)
        {
            foreach (SPBackupRestoreObject o in FindItems(id, operations[id].Settings.IndividualItem))
                Format(o, formatter, 0);
        }

        static void Format(SPBackupRestoreObject o, IBackupRestoreTreeFormatter formatter, int depth)
        {
            formatter.PreObject(o, depth);
            formatter.Object(o, depth);
            formatter.PreChildren(o, depth);
            foreach (SPBackupRestoreObject child in o.Children)
                Format(child, formatter, depth + 1);
            formatter.PostChildren(o, depth);
            formatter.PostObject(o, depth);
        }

        // makes the item the one component the operation runs on. A backup opens its spbr#### folder, which
        // Run then writes to, and its entry at the top of the directory's history; a restore reads from the
        // folder of the latest backup in that history.
        public static void SetOnlyBackupRestoreItem(Guid id, SPBackupRestoreObject item)
        {
            SPBackupRestoreSettings settings = operations[id].Settings;
            settings.IndividualItem = item.FullPath;
            if (!settings.IsBackup)
            {
                SPBackupRestoreHistoryList backups = GetHistory(settings.Directory, true);
                if (backups.Count > 0) settings.Directory = backups[0].Directory;
                return;
            }
            System.IO.Directory.CreateDirectory(settings.Directory);
            string file = Path.Combine(settings.Directory, HistoryFile);
            XElement history = File.Exists(file) ? XElement.Load(file) : new XElement("SPBackupRestoreHistory");
            string folder = "spbr" + history.Elements("SPHistoryObject").Count().ToString("0000");
            string directory = Path.Combine(settings.Directory, folder);
            System.IO.Directory.CreateDirectory(directory);
            history.AddFirst(new XElement("SPHistoryObject", new XElement("SelfId", id), new XElement("IsBackup", true),
                new XElement("Method", ((SPBackupSettings)settings).Method), new XElement("TopComponent", item.FullPath),
                new XElement("DirectoryName", folder), new XElement("Directory", directory)));
            history.Save(file);
            FarmStore.Root.SetAttributeValue("backuplocation", settings.Directory);
            FarmStore.Save();
            settings.Directory = directory;
        }

        public static SPBackupRestoreHistoryList GetHistory(string directory, bool ignoreErrors)
        {
            SPBackupRestoreHistoryList list = new SPBackupRestoreHistoryList();
            string file = Path.Combine(directory, HistoryFile);
            if (!File.Exists(file))
            {
                if (ignoreErrors) return list;
                throw new FileNotFoundException("The backup history " + file + " does not exist.", file);
            }
            foreach (XElement h in XElement.Load(file).Elements("SPHistoryObject"))
                list.Add(new SPBackupRestoreHistoryObject
                {
                    SelfId = new Guid((string)h.Element("SelfId")),
                    Name = (string)h.Element("DirectoryName"),
                    DirectoryName = (string)h.Element("DirectoryName"),
                    Directory = (string)h.Element("Directory")
                });
            return list;
        }

        // the bytes the component's part of the farm takes, as Run writes it
        public static ulong DiskSizeRequired(Guid id, SPBackupRestoreObject item)
        {
            return item.X == null ? 0 : (ulong)Encoding.UTF8.GetByteCount(Saved(item).ToString());
        }

        public static void DiskSize(string path, out ulong totalBytes, out ulong freeBytes)
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
            totalBytes = (ulong)drive.TotalSize;
            freeBytes = (ulong)drive.AvailableFreeSpace;
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        public Guid Id { get { return FarmStore.Id(FarmStore.Root); } }

        // the name the farm goes by in the backup tree
        public string TypeName { get { return "Farm"; } }

        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    public partial class SPService
    {
        // a service keeps no element of its own, so its id comes from its name
        public Guid Id { get { return new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name))); } }

        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    public partial class SPDatabase
    {
        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    public partial class SPWebApplication
    {
        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    public partial class SPServiceApplication
    {
        readonly Guid id = Guid.NewGuid();

        public Guid Id { get { return id; } }

        public bool CanSelectForBackup { get { return true; } }

        public bool CanSelectForRestore { get { return true; } }
    }

    // the proxy through which a web application reaches a service application; the farm of this stand-in holds none
    public class SPServiceApplicationProxy
    {
    }

    public partial class SPContentDatabaseCollection
    {
        public SPContentDatabase this[Guid id]
        {
            get
            {
                XElement x = Find(id);
                return x == null ? null : new SPContentDatabase(x);
            }
        }
    }
}
