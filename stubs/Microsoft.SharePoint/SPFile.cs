// Stands in for the document server (Microsoft.SharePoint.dll): folders, list items, files and their versions.
// A <folder name=".."> nests inside a <list> (which is the list's root folder) or another folder; an
// <item id=".." name=".." file=".." author=".." created=".." modified=".."> holds <field name=".." value=".."/>
// values and <version label=".." file=".." author=".." created=".." comment=".."/> elements, the last of which is the
// current one. A file's content is kept under the farm folder at the path in its file attribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Folders, list items, files and versions are views over XML elements of the farm document, so
    /// every getter reads the element's attributes at the time it is called. Most changes call
    /// FarmStore.Save straight away. Item field values, new items from SPListItemCollection.Add and
    /// attachments only change the tree and stay unsaved until a later call such as
    /// SPListItem.Update.
    /// </summary>
    public enum SPFileSystemObjectType { Invalid = -1, File = 0, Folder = 1, Web = 2 }

    public enum SPModerationStatusType { Approved, Denied, Pending, Draft, Scheduled }

    public partial class SPModerationInformation
    {
        public SPModerationStatusType Status { get; set; }
    }

    public partial class SPFolder
    {
        internal readonly XElement X;

        internal SPFolder(XElement x) { X = x; }

        internal XElement WebX { get { return X == null ? null : X.AncestorsAndSelf("web").First(); } }

        internal XElement ListX { get { return X == null ? null : X.AncestorsAndSelf("list").FirstOrDefault(); } }

        public bool Exists { get { return X != null; } }

        public string Name { get { return X.Name == "list" ? SPFolder.ListName(X) : FarmStore.Get(X, "name"); } }

        internal static string ListName(XElement list)
        {
            return FarmStore.Get(list, "name") == "" ? FarmStore.Get(list, "title") : FarmStore.Get(list, "name");
        }

        // the url relative to its web
        public string Url
        {
            get { return string.Join("/", X.AncestorsAndSelf().TakeWhile(a => a.Name != "web").Reverse().Select(a => a.Name == "list" ? ListName(a) : FarmStore.Get(a, "name"))); }
        }

        public string ServerRelativeUrl { get { return new SPWeb(WebX).ServerRelativeUrl.TrimEnd('/') + "/" + Url; } }

        public SPWeb ParentWeb { get { return new SPWeb(WebX); } }

        public SPFolder ParentFolder { get { return new SPFolder(X.Name == "list" ? null : X.Parent); } }

        public Guid ContainingDocumentLibrary { get { return ListX == null ? Guid.Empty : FarmStore.Id(ListX); } }

        public SPFolderCollection SubFolders { get { return new SPFolderCollection(X); } }

        public SPFileCollection Files { get { return new SPFileCollection(X); } }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public class SPFolderCollection : SPElementCollection<SPFolder>
    {
        readonly XElement parent;

        internal SPFolderCollection(XElement parent) : base(() => parent.Name == "web" ? parent.Elements("list") : parent.Elements("folder"), f => new SPFolder(f)) { this.parent = parent; }

        public SPFolder this[string url]
        {
            get { return new SPFolder(parent.Name == "web" ? new SPWeb(parent).FindFolder(url) : Resolve(parent, url)); }
        }

        internal static XElement Resolve(XElement from, string url)
        {
            foreach (string part in url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (from == null) return null;
                from = from.Elements("folder").FirstOrDefault(f => string.Compare(FarmStore.Get(f, "name"), part, true) == 0);
            }
            return from;
        }

        // adds a folder (a list when added to a web) and the folders on its way
        public SPFolder Add(string url)
        {
            XElement at = parent;
            if (parent.Name == "web")
            {
                string[] parts = url.Split(new[] { '/' }, 2, StringSplitOptions.RemoveEmptyEntries);
                at = parent.Elements("list").FirstOrDefault(l => string.Compare(SPFolder.ListName(l), parts[0], true) == 0);
                if (at == null)
                {
                    at = new XElement("list", new XAttribute("id", Guid.NewGuid()), new XAttribute("title", parts[0]), new XAttribute("type", "DocumentLibrary"), new XAttribute("hidden", "true"));
                    parent.Add(at);
                }
                url = parts.Length > 1 ? parts[1] : "";
            }
            foreach (string part in url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XElement next = at.Elements("folder").FirstOrDefault(f => string.Compare(FarmStore.Get(f, "name"), part, true) == 0);
                if (next == null) at.Add(next = new XElement("folder", new XAttribute("name", part)));
                at = next;
            }
            FarmStore.Save();
            return new SPFolder(at);
        }
    }

    public partial class SPListItem
    {
        internal readonly XElement X;

        internal SPListItem(XElement x) { X = x; }

        public int ID { get { return FarmValue.Int(X, "id"); } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Title { get { return this["Title"] as string ?? Name; } }

        public SPList ParentList { get { return SPList.Wrap(X.Ancestors("list").First()); } }

        /// <summary>
        /// Every item reports File here, folder items included, whereas the server returns Folder
        /// for an item that is a folder.
        /// </summary>
        public SPFileSystemObjectType FileSystemObjectType { get { return SPFileSystemObjectType.File; } }

        public SPFile File { get { return FarmStore.Get(X, "file") == "" ? null : new SPFile(X); } }

        public SPFieldCollection Fields { get { return ParentList.Fields; } }

        /// <summary>
        /// This always gives an object, with the status Approved unless a moderation attribute
        /// parses. The server instead returns null when the list does not use content approval.
        /// </summary>
        public SPModerationInformation ModerationInformation
        {
            get { SPModerationStatusType s; return new SPModerationInformation { Status = Enum.TryParse(FarmStore.Get(X, "moderation"), out s) ? s : SPModerationStatusType.Approved }; }
        }

        public SPAttachmentCollection Attachments { get { return new SPAttachmentCollection(X); } }

        // a field value by display or internal name; the item's own attributes stand for the built-in fields
        public object this[string fieldName]
        {
            get
            {
                XElement f = X.Elements("field").FirstOrDefault(e => string.Compare(FarmStore.Get(e, "name"), fieldName, true) == 0);
                if (f != null) return FarmStore.Get(f, "value");
                switch (fieldName)
                {
                    case "ID": return ID;
                    case "FileLeafRef": case "Name": return Name;
                    case "Author": case "Created By": return FarmStore.Get(X, "author");
                    case "Editor": case "Modified By": return FarmStore.Get(X, "editor") == "" ? FarmStore.Get(X, "author") : FarmStore.Get(X, "editor");
                    case "Created": return FarmValue.Time(X, "created");
                    case "Modified": return FarmValue.Time(X, "modified");
                }
                return null;
            }
            set
            {
                XElement f = X.Elements("field").FirstOrDefault(e => string.Compare(FarmStore.Get(e, "name"), fieldName, true) == 0);
                if (f == null) X.Add(f = new XElement("field", new XAttribute("name", fieldName)));
                f.SetAttributeValue("value", value is DateTime ? ((DateTime)value).ToString("o") : Convert.ToString(value));
            }
        }

        public object this[int index]
        {
            get { return this[ParentList.Fields[index].InternalName]; }
            set { this[ParentList.Fields[index].InternalName] = value; }
        }

        public void Update()
        {
            FarmValue.Set(X, "modified", DateTime.UtcNow);
            FarmStore.Save();
        }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPListItemCollection : SPElementCollection<SPListItem>
    {
        readonly XElement list;

        internal SPListItemCollection(Func<IEnumerable<XElement>> select, XElement list) : base(select, i => new SPListItem(i)) { this.list = list; }

        // a new item of the list, kept once Update is called on it
        public SPListItem Add()
        {
            int id = list.Descendants("item").Select(i => FarmValue.Int(i, "id")).DefaultIfEmpty(0).Max() + 1;
            XElement x = new XElement("item", new XAttribute("id", id), new XAttribute("created", DateTime.UtcNow.ToString("o")));
            list.Add(x);
            return new SPListItem(x);
        }

        public void Delete(int index)
        {
            select().ElementAt(index).Remove();
            FarmStore.Save();
        }
    }

    public class SPAttachmentCollection : SPElementCollection<string>
    {
        readonly XElement item;

        internal SPAttachmentCollection(XElement item) : base(() => item.Elements("attachment"), a => FarmStore.Get(a, "name")) { this.item = item; }

        public string UrlPrefix
        {
            get { SPListItem i = new SPListItem(item); return new SPWeb(item.Ancestors("web").First()).Url.TrimEnd('/') + "/" + i.ParentList.RootFolder.Url + "/Attachments/" + i.ID + "/"; }
        }

        // the content goes under the farm folder beside the list's files
        public void Add(string leafName, byte[] data)
        {
            string file = "files/attachments/" + FarmStore.Id(item.Ancestors("list").First()) + "/" + FarmStore.Get(item, "id") + "/" + leafName;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FarmStore.ContentPath(file)));
            System.IO.File.WriteAllBytes(FarmStore.ContentPath(file), data);
            item.Add(new XElement("attachment", new XAttribute("name", leafName), new XAttribute("file", file)));
        }
    }

    public partial class SPFile
    {
        internal readonly XElement X;

        internal SPFile(XElement x) { X = x; }

        public enum SPCheckOutStatus { None, ShortTerm, LongTerm }

        public bool Exists { get { return X != null; } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Title { get { return Item["Title"] as string ?? ""; } }

        internal SPFolder Folder { get { return new SPFolder(X.Parent); } }

        public SPFolder ParentFolder { get { return Folder; } }

        public string Url { get { return Folder.Url + "/" + Name; } }

        public string ServerRelativeUrl { get { return Folder.ServerRelativeUrl + "/" + Name; } }

        public bool InDocumentLibrary { get { return SPList.Wrap(Folder.ListX) is SPDocumentLibrary; } }

        public SPListItem Item { get { return new SPListItem(X); } }

        internal string ContentFile { get { return FarmStore.ContentPath(FarmStore.Get(X, "file")); } }

        public long Length { get { return System.IO.File.Exists(ContentFile) ? new FileInfo(ContentFile).Length : 0; } }

        public long TotalLength { get { return Length + Versions.Cast<SPFileVersion>().Sum(v => (long)v.Size); } }

        public DateTime TimeCreated { get { return FarmValue.Time(X, "created"); } }

        public DateTime TimeLastModified { get { return FarmStore.Get(X, "modified") == "" ? TimeCreated : FarmValue.Time(X, "modified"); } }

        public SPUser Author { get { return new SPWeb(Folder.WebX).EnsureUser(FarmStore.Get(X, "author")); } }

        public SPUser ModifiedBy { get { string e = FarmStore.Get(X, "editor"); return new SPWeb(Folder.WebX).EnsureUser(e == "" ? FarmStore.Get(X, "author") : e); } }

        public string CheckInComment { get { return Current == null ? "" : FarmStore.Get(Current, "comment"); } }

        /// <summary>
        /// Only None or LongTerm can come out, because any checkedoutby value counts as a long-term
        /// check-out. The server can also report ShortTerm.
        /// </summary>
        public SPCheckOutStatus CheckOutStatus { get { return FarmStore.Get(X, "checkedoutby") == "" ? SPCheckOutStatus.None : SPCheckOutStatus.LongTerm; } }

        // major version * 512 + minor, as the server counts them
        public int UIVersion
        {
            get
            {
                string[] label = (Current == null ? "1.0" : FarmStore.Get(Current, "label")).Split('.');
                return int.Parse(label[0]) * 512 + (label.Length > 1 ? int.Parse(label[1]) : 0);
            }
        }

        XElement Current { get { return X.Elements("version").LastOrDefault(); } }

        // the earlier versions; the current one is the file itself
        public SPFileVersionCollection Versions { get { return new SPFileVersionCollection(this); } }

        /// <summary>
        /// This holds only the item's field elements, while the server's property bag also carries
        /// the file's built-in metadata properties.
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                Hashtable h = new Hashtable();
                foreach (XElement f in X.Elements("field")) h[FarmStore.Get(f, "name")] = FarmStore.Get(f, "value");
                return h;
            }
        }

        public byte[] OpenBinary() { return System.IO.File.ReadAllBytes(ContentFile); }

        // writes new content: with versioning on, the content so far is kept as a version under _v/
        public void SaveBinary(byte[] data)
        {
            SPFileCollection.Write(X, data, SPList.Wrap(Folder.ListX).EnableVersioning, null);
            FarmStore.Save();
        }

        public void CheckOut()
        {
            X.SetAttributeValue("checkedoutby", System.Security.Principal.WindowsIdentity.GetCurrent().Name);
            FarmStore.Save();
        }

        public void CheckIn(string checkInComment)
        {
            X.SetAttributeValue("checkedoutby", null);
            if (Current != null) Current.SetAttributeValue("comment", checkInComment);
            FarmStore.Save();
        }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }

        /// <summary>
        /// The storage argument is ignored, so asking for shared or personal parts gives the same
        /// collection.
        /// </summary>
        public WebPartPages.SPWebPartCollection GetWebPartCollection(WebPartPages.Storage storage)
        {
            return new WebPartPages.SPWebPartCollection(X);
        }
    }

    public class SPFileCollection : SPElementCollection<SPFile>
    {
        readonly XElement folder;

        internal SPFileCollection(XElement folder) : base(() => folder.Elements("item").Where(i => FarmStore.Get(i, "file") != ""), i => new SPFile(i)) { this.folder = folder; }

        public SPFile this[string url]
        {
            get
            {
                XElement i = Find("name", url.Substring(url.LastIndexOf('/') + 1));
                if (i == null) throw new ArgumentException("The file " + url + " does not exist.");
                return new SPFile(i);
            }
        }

        public SPFile Add(string urlOfFile, byte[] file) { return Add(urlOfFile, file, false); }

        public SPFile Add(string urlOfFile, byte[] file, bool overwrite)
        {
            return Add(urlOfFile, file, null, null, DateTime.UtcNow, DateTime.UtcNow, overwrite);
        }

        public SPFile Add(string urlOfFile, byte[] file, SPUser createdBy, SPUser modifiedBy, DateTime timeCreated, DateTime timeLastModified)
        {
            return Add(urlOfFile, file, createdBy, modifiedBy, timeCreated, timeLastModified, true);
        }

        SPFile Add(string urlOfFile, byte[] file, SPUser createdBy, SPUser modifiedBy, DateTime timeCreated, DateTime timeLastModified, bool overwrite)
        {
            string name = urlOfFile.Substring(urlOfFile.LastIndexOf('/') + 1);
            XElement i = Find("name", name);
            if (i != null && !overwrite)
                throw new SPException("A file with the name " + urlOfFile + " already exists.");
            XElement list = folder.AncestorsAndSelf("list").First();
            if (i == null)
            {
                int id = list.Descendants("item").Select(e => FarmValue.Int(e, "id")).DefaultIfEmpty(0).Max() + 1;
                string web = new Uri(FarmStore.Get(folder.AncestorsAndSelf("web").First(), "url")).GetComponents(UriComponents.Host | UriComponents.Path, UriFormat.Unescaped).TrimEnd('/');
                i = new XElement("item", new XAttribute("id", id), new XAttribute("name", name),
                    new XAttribute("file", "files/" + web + "/" + new SPFolder(folder).Url + "/" + name), new XAttribute("created", timeCreated.ToString("o")));
                folder.Add(i);
            }
            string user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            i.SetAttributeValue("author", createdBy == null ? (FarmStore.Get(i, "author") == "" ? user : FarmStore.Get(i, "author")) : createdBy.LoginName);
            i.SetAttributeValue("editor", modifiedBy == null ? user : modifiedBy.LoginName);
            i.SetAttributeValue("modified", timeLastModified.ToString("o"));
            Write(i, file, SPList.Wrap(list).EnableVersioning, modifiedBy == null ? user : modifiedBy.LoginName);
            FarmStore.Save();
            return new SPFile(i);
        }

        // stores content as the file's current version; with versioning the earlier content moves to _v/<name>.<label>
        internal static void Write(XElement item, byte[] data, bool versioning, string user)
        {
            string file = FarmStore.Get(item, "file");
            XElement current = item.Elements("version").LastOrDefault();
            string label = "1.0";
            if (current != null && versioning && System.IO.File.Exists(FarmStore.ContentPath(file)))
            {
                string old = FarmStore.Get(current, "label");
                string kept = file.Substring(0, file.LastIndexOf('/') + 1) + "_v/" + FarmStore.Get(item, "name") + "." + old;
                Directory.CreateDirectory(Path.GetDirectoryName(FarmStore.ContentPath(kept)));
                System.IO.File.Copy(FarmStore.ContentPath(file), FarmStore.ContentPath(kept), true);
                current.SetAttributeValue("file", kept);
                label = (int.Parse(old.Split('.')[0]) + 1) + ".0";
            }
            else if (current != null)
                current.Remove();
            item.Add(new XElement("version", new XAttribute("label", label), new XAttribute("file", file),
                new XAttribute("author", user ?? FarmStore.Get(item, "author")), new XAttribute("created", DateTime.UtcNow.ToString("o"))));
            Directory.CreateDirectory(Path.GetDirectoryName(FarmStore.ContentPath(file)));
            System.IO.File.WriteAllBytes(FarmStore.ContentPath(file), data);
        }

        public void Delete(string urlOfFile)
        {
            this[urlOfFile].Delete();
        }
    }

    public partial class SPFileVersion
    {
        internal readonly XElement X;

        private readonly XElement file;

        // a version keeps its file once deleted, as the server's version object does
        internal SPFileVersion(XElement x) { X = x; file = x.Parent; }

        public SPFile File { get { return new SPFile(file); } }

        public int ID
        {
            get { string[] l = VersionLabel.Split('.'); return int.Parse(l[0]) * 512 + (l.Length > 1 ? int.Parse(l[1]) : 0); }
        }

        public string VersionLabel { get { return FarmStore.Get(X, "label"); } }

        public string Url { get { return "_vti_history/" + ID + "/" + File.Url; } }

        public DateTime Created { get { return FarmValue.Time(X, "created"); } }

        public SPUser CreatedBy { get { return new SPWeb(X.Ancestors("web").First()).EnsureUser(FarmStore.Get(X, "author")); } }

        public string CheckInComment { get { return FarmStore.Get(X, "comment"); } }

        public int Size { get { string f = FarmStore.ContentPath(FarmStore.Get(X, "file")); return System.IO.File.Exists(f) ? (int)new FileInfo(f).Length : 0; } }

        public Hashtable Properties { get { return File.Properties; } }

        public byte[] OpenBinary() { return System.IO.File.ReadAllBytes(FarmStore.ContentPath(FarmStore.Get(X, "file"))); }
    }

    public partial class SPFileVersionCollection : SPElementCollection<SPFileVersion>
    {
        internal SPFileVersionCollection(SPFile file) : base(() => file.X.Elements("version").Reverse().Skip(1).Reverse(), v => new SPFileVersion(v)) { }

        public SPFileVersion GetVersionFromID(int id) { XElement v = select().FirstOrDefault(x => new SPFileVersion(x).ID == id); return v == null ? null : new SPFileVersion(v); }

        public void DeleteByID(int vid)
        {
            XElement v = select().FirstOrDefault(x => new SPFileVersion(x).ID == vid);
            if (v != null) v.Remove();
            FarmStore.Save();
        }
    }
}
