// Stands in for the document server (Microsoft.SharePoint.dll): content deployment. Export writes a package folder
// from the farm's objects: Manifest.xml (one SPObject per web, list, folder, file and item, in the deployment
// manifest schema), ExportSettings.xml, Requirements.xml, RootObjectMap.xml, SystemData.xml, UserGroup.xml,
// ViewFormsList.xml, LookupListMap.xml and the files' contents as numbered .dat files. Import reads such a package
// back into the farm, under the site (and parent web) it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Deployment
{
    public enum SPDeploymentObjectType { Invalid, Site, Web, List, ListItem, File, Folder }

    public enum SPExportMethodType { ExportAll, ExportChanges }

    public enum SPIncludeVersions { LastMajor, CurrentVersion, LastMajorAndMinor, All }

    public enum SPIncludeSecurity { None, WssOnly, All }

    public enum SPIncludeDescendants { None, Content, All }

    public enum SPUpdateVersions { Append, Overwrite, Ignore }

    public enum SPImportUserInfoDateTimeOption { ImportAll, ReplaceAll }

    public enum SPDeploymentErrorType { Warning, Error, FatalError }

    public class SPDeploymentSettings
    {
        public string SiteUrl { get; set; }

        public string FileLocation { get; set; }

        public string BaseFileName { get; set; }

        public bool FileCompression { get; set; }

        public bool CommandLineVerbose { get; set; }

        public string LogFilePath { get; set; }

        public SPIncludeSecurity IncludeSecurity { get; set; }

        public bool HaltOnNonfatalError { get; set; }

        public bool HaltOnWarning { get; set; }
    }

    public partial class SPExportSettings : SPDeploymentSettings
    {
        readonly List<SPExportObject> exportObjects = new List<SPExportObject>();

        public SPExportMethodType ExportMethod { get; set; }

        public bool ExcludeDependencies { get; set; }

        public bool OverwriteExistingDataFile { get; set; }

        public SPIncludeVersions IncludeVersions { get; set; }

        public string ExportChangeToken { get; set; }

        public string CurrentChangeToken { get; internal set; }

        public List<SPExportObject> ExportObjects { get { return exportObjects; } }
    }

    public class SPExportObject
    {
        public Guid Id { get; set; }

        public SPDeploymentObjectType Type { get; set; }

        public SPIncludeDescendants IncludeDescendants { get; set; }
    }

    public class SPImportSettings : SPDeploymentSettings
    {
        public string WebUrl { get; set; }

        public bool RetainObjectIdentity { get; set; }

        public SPUpdateVersions UpdateVersions { get; set; }

        public SPImportUserInfoDateTimeOption UserInfoDateTime { get; set; }
    }

    public class SPImportObject
    {
        public Guid Id { get; set; }

        public SPDeploymentObjectType Type { get; set; }

        public string SourceUrl { get; set; }

        public Guid ParentId { get; set; }

        public string TargetParentUrl { get; set; }

        public string TargetName { get; set; }
    }

    public class SPDeploymentEventArgs : EventArgs
    {
        public int ObjectsTotal { get; internal set; }

        public int ObjectsProcessed { get; internal set; }

        public List<SPImportObject> RootObjects { get; internal set; }
    }

    public class SPObjectImportedEventArgs : EventArgs
    {
        public SPDeploymentObjectType Type { get; internal set; }

        public string SourceUrl { get; internal set; }

        public string TargetUrl { get; internal set; }
    }

    public class SPDeploymentErrorEventArgs : EventArgs
    {
        public object DeploymentObject { get; internal set; }

        public string Recommendation { get; internal set; }

        public SPDeploymentErrorType ErrorType { get; internal set; }

        public string ErrorMessage { get; internal set; }
    }

    // names and namespaces of the package's files
    internal static class Package
    {
        internal static readonly XNamespace Manifest = "urn:deployment-manifest-schema";
        internal static readonly XNamespace RootObjects = "urn:deployment-rootobjectmap-schema";
        internal static readonly XNamespace UserGroups = "urn:deployment-usergroupmap-schema";

        internal static string ServerRelative(string url)
        {
            return new Uri(url).AbsolutePath.TrimEnd('/') == "" ? "/" : new Uri(url).AbsolutePath.TrimEnd('/');
        }

        internal static string Leaf(string url)
        {
            return url.TrimEnd('/').Substring(url.TrimEnd('/').LastIndexOf('/') + 1);
        }
    }

    public class SPExport
    {
        readonly SPExportSettings settings;
        int nextFile;

        public SPExport(SPExportSettings settings) { this.settings = settings; }

        public event EventHandler<SPDeploymentEventArgs> ProgressUpdated;

        public void Run()
        {
            XElement site = new SPSite(settings.SiteUrl).X;
            DateTime since = DateTime.MinValue;
            // In this stub ExportChanges only skips list items modified at or before the time in
            // the token's fourth field, which is where CurrentChangeToken below writes the ticks.
            // Webs, lists and folders still go out in full. SharePoint instead reads the content
            // database's change log from the token.
            if (settings.ExportMethod == SPExportMethodType.ExportChanges && settings.ExportChangeToken != null)
            {
                string[] token = settings.ExportChangeToken.Split(';');
                long ticks;
                if (token.Length > 3 && long.TryParse(token[3], out ticks)) since = new DateTime(ticks, DateTimeKind.Utc);
            }
            // This stub ignores FileCompression and BaseFileName and always writes the package as
            // loose files in FileLocation. SharePoint packs the package into a compressed .cmp
            // file when FileCompression is set.
            Directory.CreateDirectory(settings.FileLocation);
            XElement manifest = new XElement(Package.Manifest + "SPObjects");
            XElement roots = new XElement(Package.RootObjects + "RootObjects");
            foreach (SPExportObject o in settings.ExportObjects)
            {
                XElement x = o.Type == SPDeploymentObjectType.Site ? site.Element("web")
                    : site.Descendants(o.Type == SPDeploymentObjectType.List ? "list" : "web").FirstOrDefault(w => FarmStore.Id(w) == o.Id);
                if (x == null) throw new SPException("The object " + o.Id + " was not found in " + settings.SiteUrl + ".");
                XElement web = x.AncestorsAndSelf("web").First();
                roots.Add(new XElement(Package.RootObjects + "RootObject", new XAttribute("Id", FarmStore.Id(x)),
                    new XAttribute("Type", x.Name == "list" ? "List" : "Web"), new XAttribute("ParentId", FarmStore.Id(x.Parent)),
                    new XAttribute("WebUrl", Package.ServerRelative(FarmStore.Get(web, "url"))), new XAttribute("Url", UrlOf(x)), new XAttribute("IsDependency", "false")));
                // In this stub a web's lists are exported even when IncludeDescendants is None,
                // and only All adds its subwebs. SharePoint with None exports the web object
                // alone, without its lists or content.
                if (x.Name == "web") AddWeb(manifest, x, o.IncludeDescendants == SPIncludeDescendants.All, since);
                else AddList(manifest, x, since);
            }
            if (ProgressUpdated != null) ProgressUpdated(this, new SPDeploymentEventArgs { ObjectsTotal = manifest.Elements().Count() });
            manifest.Save(Path.Combine(settings.FileLocation, "Manifest.xml"));
            roots.Save(Path.Combine(settings.FileLocation, "RootObjectMap.xml"));
            new XElement(Package.Manifest + "ExportSettings", new XAttribute("SiteUrl", settings.SiteUrl),
                new XAttribute("IncludeVersions", settings.IncludeVersions), new XAttribute("ExportMethod", settings.ExportMethod))
                .Save(Path.Combine(settings.FileLocation, "ExportSettings.xml"));
            new XElement(Package.Manifest + "Requirements").Save(Path.Combine(settings.FileLocation, "Requirements.xml"));
            new XElement(Package.Manifest + "SystemData", new XElement(Package.Manifest + "SchemaVersion", new XAttribute("Version", "14.0.0.0")))
                .Save(Path.Combine(settings.FileLocation, "SystemData.xml"));
            XNamespace viewForms = "urn:deployment-viewformlist-schema";
            new XElement(viewForms + "ViewFormsList", manifest.Descendants(Package.Manifest + "Views").Elements().Concat(manifest.Descendants(Package.Manifest + "Forms").Elements())
                .Select(v => new XElement(viewForms + "ViewForm", new XAttribute("Id", FarmStore.Get(v, "Name")), new XAttribute("Type", v.Name.LocalName))))
                .Save(Path.Combine(settings.FileLocation, "ViewFormsList.xml"));
            new XElement(Package.Manifest + "LookupListMap").Save(Path.Combine(settings.FileLocation, "LookupListMap.xml"));
            new XElement(Package.UserGroups + "UserGroupMap", new XElement(Package.UserGroups + "Users",
                site.Elements("user").Select((u, i) => new XElement(Package.UserGroups + "User", new XAttribute("Id", i + 1), new XAttribute("Name", FarmStore.Get(u, "name")),
                    new XAttribute("Login", FarmStore.Get(u, "login")), new XAttribute("Email", FarmStore.Get(u, "email")),
                    new XAttribute("IsSiteAdmin", FarmStore.Get(u, "siteadmin") == "true" ? "true" : "false"), new XAttribute("SystemId", SystemId(FarmStore.Get(u, "login"))), new XAttribute("IsDeleted", "false")))))
                .Save(Path.Combine(settings.FileLocation, "UserGroup.xml"));
            // This stub ignores LogFilePath and CommandLineVerbose and always puts a one-line
            // export.log in FileLocation. SharePoint writes its deployment log to LogFilePath.
            File.WriteAllText(Path.Combine(settings.FileLocation, "export.log"), "Exported " + manifest.Elements().Count() + " objects from " + settings.SiteUrl + Environment.NewLine);
            settings.CurrentChangeToken = "1;3;" + FarmStore.Id(site) + ";" + DateTime.UtcNow.Ticks + ";" + manifest.Elements().Count();
            if (ProgressUpdated != null) ProgressUpdated(this, new SPDeploymentEventArgs { ObjectsTotal = manifest.Elements().Count(), ObjectsProcessed = manifest.Elements().Count() });
        }

        // a SID in the binary form the user map carries, made from the login the farm knows
        static string SystemId(string login)
        {
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(login.ToLowerInvariant()));
            byte[] sid = new byte[] { 1, 4, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0 }.Concat(hash).ToArray();
            return Convert.ToBase64String(sid);
        }

        // items carry their number in "id", so their guid is kept in "uniqueid"
        static Guid UniqueId(XElement x)
        {
            return x.Name != "item" ? FarmStore.Id(x) : new SPListItem(x).UniqueId;
        }

        static string UrlOf(XElement x)
        {
            if (x.Name == "web") return Package.ServerRelative(FarmStore.Get(x, "url"));
            XElement web = x.Ancestors("web").First();
            return Package.ServerRelative(FarmStore.Get(web, "url")).TrimEnd('/') + "/" + new SPFolder(x).Url;
        }

        XElement SPObject(XElement x, string type, XElement body)
        {
            XElement web = x.AncestorsAndSelf("web").First();
            XElement parentWeb = x.Name == "web" ? x.Parent.Name == "web" ? x.Parent : null : web;
            XElement o = new XElement(Package.Manifest + "SPObject", new XAttribute("Id", UniqueId(x)), new XAttribute("ObjectType", type),
                new XAttribute("ParentId", FarmStore.Id(x.Parent)), new XAttribute("Url", UrlOf(x)), body);
            if (parentWeb != null)
            {
                o.Add(new XAttribute("ParentWebId", FarmStore.Id(parentWeb)));
                o.Add(new XAttribute("ParentWebUrl", Package.ServerRelative(FarmStore.Get(parentWeb, "url"))));
            }
            return o;
        }

        void AddWeb(XElement manifest, XElement web, bool withSubWebs, DateTime since)
        {
            manifest.Add(SPObject(web, "SPWeb", new XElement(Package.Manifest + "Web", new XAttribute("Id", FarmStore.Id(web)),
                new XAttribute("Title", FarmStore.Get(web, "title")), new XAttribute("ServerRelativeUrl", UrlOf(web)),
                new XAttribute("WebTemplate", FarmStore.Get(web, "template") == "" ? "STS" : FarmStore.Get(web, "template")))));
            foreach (XElement list in web.Elements("list")) AddList(manifest, list, since);
            if (withSubWebs)
                foreach (XElement sub in web.Elements("web")) AddWeb(manifest, sub, true, since);
        }

        void AddList(XElement manifest, XElement list, DateTime since)
        {
            bool library = FarmStore.Get(list, "type") != "GenericList";
            // its views, and the display, edit and new forms every list has (a library's under Forms/)
            string forms = new SPFolder(list).Url + (library ? "/Forms/" : "/");
            manifest.Add(SPObject(list, library ? "SPDocumentLibrary" : "SPList", new XElement(Package.Manifest + "List", new XAttribute("Id", FarmStore.Id(list)),
                new XAttribute("Title", FarmStore.Get(list, "title")), new XAttribute("BaseTemplate", library ? "DocumentLibrary" : "GenericList"),
                new XAttribute("RootFolderUrl", new SPFolder(list).Url),
                new XElement(Package.Manifest + "Views", list.Elements("view").Select(v => new XElement(Package.Manifest + "View", new XAttribute("Name", FarmStore.Id(v).ToString("B").ToUpperInvariant()),
                    new XAttribute("DisplayName", FarmStore.Get(v, "title"))))),
                new XElement(Package.Manifest + "Forms", new[] { "DisplayForm:DispForm", "EditForm:EditForm", "NewForm:NewForm" }.Select(f => new XElement(Package.Manifest + "Form",
                    new XAttribute("Name", f.Split(':')[1]), new XAttribute("Type", f.Split(':')[0]), new XAttribute("Url", forms + f.Split(':')[1] + ".aspx")))))));
            AddContent(manifest, list, since);
        }

        void AddContent(XElement manifest, XElement folder, DateTime since)
        {
            foreach (XElement sub in folder.Elements("folder"))
            {
                manifest.Add(SPObject(sub, "SPFolder", new XElement(Package.Manifest + "Folder", new XAttribute("Id", FarmStore.Id(sub)),
                    new XAttribute("Name", FarmStore.Get(sub, "name")), new XAttribute("Url", new SPFolder(sub).Url))));
                AddContent(manifest, sub, since);
            }
            foreach (XElement item in folder.Elements("item"))
            {
                DateTime modified = FarmValue.Time(item, "modified");
                if (since != DateTime.MinValue && modified.ToUniversalTime() <= since) continue;
                string url = UrlOf(folder).TrimEnd('/') + "/" + FarmStore.Get(item, "name");
                // the item's versions, oldest first and the current one last, as its version collection holds them
                List<XElement> versions = item.Elements("version").ToList();
                string current = versions.Count == 0 ? "1.0" : FarmStore.Get(versions.Last(), "label");
                // In this stub LastMajor, CurrentVersion and LastMajorAndMinor are treated alike:
                // only the newest version entry is kept, whatever its label. SharePoint tells
                // these options apart by major and minor versions.
                if (settings.IncludeVersions != SPIncludeVersions.All) versions = versions.Skip(versions.Count - 1).ToList();
                Func<XElement, XElement> fields = x => new XElement(Package.Manifest + "Fields", x.Elements("field").Select(f => new XElement(Package.Manifest + "Field",
                    new XAttribute("Name", FarmStore.Get(f, "name")), new XAttribute("Value", FarmStore.Get(f, "value")))));
                XElement listItem = new XElement(Package.Manifest + "ListItem", new XAttribute("Id", UniqueId(item)), new XAttribute("IntId", FarmStore.Get(item, "id")),
                    new XAttribute("DocType", FarmStore.Get(item, "file") == "" ? "Item" : "File"), new XAttribute("Name", FarmStore.Get(item, "name")),
                    new XAttribute("Author", FarmStore.Get(item, "author")), new XAttribute("TimeLastModified", modified.ToString("s", CultureInfo.InvariantCulture)),
                    new XAttribute("Version", current), FarmStore.Get(item, "file") == "" ? null : new XAttribute("DocId", UniqueId(item)),
                    new XElement(Package.Manifest + "Versions", (versions.Count == 0 ? new[] { item } : versions.ToArray()).Select(v => new XElement(Package.Manifest + "ListItem",
                        new XAttribute("Id", UniqueId(item)), new XAttribute("IntId", FarmStore.Get(item, "id")), new XAttribute("Version", v == item ? current : FarmStore.Get(v, "label")),
                        new XAttribute("Author", FarmStore.Get(v, "author") == "" ? FarmStore.Get(item, "author") : FarmStore.Get(v, "author")),
                        fields(v.Elements("field").Any() && v != versions.LastOrDefault() ? v : item)))),
                    fields(item));
                if (FarmStore.Get(item, "file") != "")
                {
                    XElement file = FileElement(item, FarmStore.Get(item, "file"), current, url);
                    file.Add(new XElement(Package.Manifest + "Versions", versions.Count == 0 ? new[] { new XElement(file) }
                        : versions.Select(v => v == versions.Last() ? new XElement(file) : FileElement(item, FarmStore.Get(v, "file"), FarmStore.Get(v, "label"), url))));
                    // the current content is named once, by the current version's entry in Versions
                    file.Attribute("FileValue").Remove();
                    file.Add(new XAttribute("ListItemIntId", FarmStore.Get(item, "id")));
                    manifest.Add(SPObject(item, "SPFile", file));
                }
                manifest.Add(SPObject(item, "SPListItem", listItem));
            }
        }

        // a <File> element whose FileValue names the .dat file that holds the content
        XElement FileElement(XElement item, string content, string version, string url)
        {
            string dat = (++nextFile).ToString("00000000") + ".dat";
            string source = FarmStore.ContentPath(content);
            if (File.Exists(source)) File.Copy(source, Path.Combine(settings.FileLocation, dat), true);
            else File.WriteAllBytes(Path.Combine(settings.FileLocation, dat), new byte[0]);
            return new XElement(Package.Manifest + "File", new XAttribute("Url", url), new XAttribute("Id", UniqueId(item)),
                new XAttribute("Name", FarmStore.Get(item, "name")), new XAttribute("FileValue", dat), new XAttribute("Version", version),
                new XAttribute("Author", FarmStore.Get(item, "author")), new XAttribute("TimeLastModified", FarmValue.Time(item, "modified").ToString("s", CultureInfo.InvariantCulture)));
        }
    }

    public class SPImport
    {
        readonly SPImportSettings settings;

        public SPImport(SPImportSettings settings) { this.settings = settings; }

        public event EventHandler<SPDeploymentEventArgs> ProgressUpdated;

        public event EventHandler<SPDeploymentEventArgs> Started;

        public event EventHandler<SPObjectImportedEventArgs> ObjectImported;

        public event EventHandler<SPDeploymentErrorEventArgs> Error;

        static SPDeploymentObjectType TypeOf(string objectType)
        {
            switch (objectType)
            {
                case "SPWeb": return SPDeploymentObjectType.Web;
                case "SPList": case "SPDocumentLibrary": return SPDeploymentObjectType.List;
                case "SPFolder": return SPDeploymentObjectType.Folder;
                case "SPFile": return SPDeploymentObjectType.File;
                case "SPListItem": return SPDeploymentObjectType.ListItem;
            }
            return SPDeploymentObjectType.Invalid;
        }

        public void Run()
        {
            // Like export, import in this stub reads only loose files from FileLocation and
            // ignores FileCompression and BaseFileName. SharePoint, when FileCompression is set,
            // unpacks the .cmp file named by BaseFileName.
            XElement manifest = XElement.Load(Path.Combine(settings.FileLocation, "Manifest.xml"));
            SPSite spSite = new SPSite(settings.SiteUrl);
            XElement site = spSite.X;
            Uri host = new Uri(spSite.Url);
            List<XElement> objects = manifest.Elements(Package.Manifest + "SPObject").ToList();
            if (ProgressUpdated != null) ProgressUpdated(this, new SPDeploymentEventArgs { ObjectsTotal = objects.Count });

            // the root objects: those RootObjectMap.xml names by id (with the url it gives them), else the objects whose parent is not in the package
            string rootMap = Path.Combine(settings.FileLocation, "RootObjectMap.xml");
            HashSet<string> ids = new HashSet<string>(objects.Select(o => FarmStore.Get(o, "Id")));
            IEnumerable<XElement> rootEntries = File.Exists(rootMap)
                ? XElement.Load(rootMap).Elements(Package.RootObjects + "RootObject")
                : objects.Where(o => !ids.Contains(FarmStore.Get(o, "ParentId")));
            List<SPImportObject> roots = new List<SPImportObject>();
            Dictionary<string, string> mapped = new Dictionary<string, string>();
            foreach (XElement entry in rootEntries)
            {
                XElement o = objects.FirstOrDefault(x => string.Compare(FarmStore.Get(x, "Id"), FarmStore.Get(entry, "Id"), true) == 0);
                if (o == null || roots.Any(r => string.Compare(r.Id.ToString(), FarmStore.Get(o, "Id"), true) == 0)) continue;
                string url = FarmStore.Get(o, "Url");
                mapped[url] = FarmStore.Get(entry, "Url");
                string parentWebUrl = FarmStore.Get(o, "ParentWebUrl");
                roots.Add(new SPImportObject { Id = new Guid(FarmStore.Get(o, "Id")), Type = TypeOf(FarmStore.Get(o, "ObjectType")), SourceUrl = url,
                    ParentId = FarmStore.Get(o, "ParentId") == "" ? Guid.Empty : new Guid(FarmStore.Get(o, "ParentId")), TargetName = Package.Leaf(url),
                    TargetParentUrl = settings.WebUrl ?? (parentWebUrl == "" ? null : new Uri(host, parentWebUrl).ToString()) });
            }
            if (Started != null) Started(this, new SPDeploymentEventArgs { ObjectsTotal = objects.Count, RootObjects = roots });

            // where each root lands: under its target parent, or in place of it when it is that web itself
            Dictionary<string, string> moves = new Dictionary<string, string>();
            foreach (SPImportObject root in roots)
            {
                string target;
                if (root.Type != SPDeploymentObjectType.Web && !FarmStore.Same(mapped[root.SourceUrl], root.SourceUrl))
                    target = mapped[root.SourceUrl];
                else if (root.TargetParentUrl == null)
                    target = root.SourceUrl;
                else if (root.Type == SPDeploymentObjectType.Web
                    && (FarmStore.Same(Package.ServerRelative(root.TargetParentUrl), root.SourceUrl) || root.SourceUrl == "/"))
                    target = Package.ServerRelative(root.TargetParentUrl);
                else
                    target = Package.ServerRelative(root.TargetParentUrl).TrimEnd('/') + "/" + root.TargetName;
                moves[root.SourceUrl.TrimEnd('/')] = target;
            }

            int processed = 0;
            foreach (XElement o in objects)
            {
                SPDeploymentObjectType type = TypeOf(FarmStore.Get(o, "ObjectType"));
                string source = FarmStore.Get(o, "Url");
                // the object an error names carries its url relative to its web (059 matches it as the tail of the manifest's url)
                SPImportObject importObject = new SPImportObject { Type = type, SourceUrl = source.Substring(FarmStore.Get(o, "ParentWebUrl").TrimEnd('/').Length).TrimStart('/'), TargetName = Package.Leaf(source) };
                try
                {
                    string target = Move(moves, source);
                    importObject.TargetParentUrl = target.Substring(0, target.TrimEnd('/').LastIndexOf('/') + 1);
                    // the web the object lands in: the deepest web of the site whose url starts its target
                    string parentWeb = site.Descendants("web").Select(w => Package.ServerRelative(FarmStore.Get(w, "url")))
                        .Where(w => (target.TrimEnd('/') + "/").StartsWith(w.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase)).OrderByDescending(w => w.Length).FirstOrDefault() ?? "/";
                    ImportObject(site, host, o, type, target, parentWeb);
                    if (ObjectImported != null) ObjectImported(this, new SPObjectImportedEventArgs { Type = type, SourceUrl = source, TargetUrl = target });
                }
                catch (Exception e)
                {
                    if (Error != null) Error(this, new SPDeploymentErrorEventArgs { DeploymentObject = importObject, ErrorType = SPDeploymentErrorType.Error, ErrorMessage = e.Message });
                    if (settings.HaltOnNonfatalError) throw;
                }
                processed++;
            }
            FarmStore.Save();
            if (ProgressUpdated != null) ProgressUpdated(this, new SPDeploymentEventArgs { ObjectsTotal = objects.Count, ObjectsProcessed = processed });
        }

        static string Move(Dictionary<string, string> moves, string url)
        {
            foreach (KeyValuePair<string, string> m in moves.OrderByDescending(m => m.Key.Length))
                if (url.TrimEnd('/') == m.Key || url.StartsWith(m.Key + "/") || m.Key == "")
                {
                    string moved = m.Value.TrimEnd('/') + url.TrimEnd('/').Substring(m.Key.Length);
                    return moved == "" ? "/" : moved;
                }
            return url;
        }

        XElement Web(XElement site, Uri host, string serverRelative)
        {
            string url = new Uri(host, serverRelative).ToString();
            XElement web = site.Descendants("web").FirstOrDefault(w => FarmStore.Same(FarmStore.Get(w, "url"), url));
            if (web == null) throw new SPException("The web " + url + " does not exist.");
            return web;
        }

        void ImportObject(XElement site, Uri host, XElement o, SPDeploymentObjectType type, string target, string parentWebUrl)
        {
            XElement body = o.Elements().First();
            Func<XElement, string, string> newId = (x, id) => settings.RetainObjectIdentity ? id : FarmStore.Get(x, "id") != "" ? FarmStore.Get(x, "id") : Guid.NewGuid().ToString();
            if (type == SPDeploymentObjectType.Web)
            {
                string url = new Uri(host, target).ToString().TrimEnd('/');
                XElement web = site.Descendants("web").FirstOrDefault(w => FarmStore.Same(FarmStore.Get(w, "url"), url));
                if (web == null)
                {
                    XElement parent = site.Descendants("web").Where(w => url.StartsWith(FarmStore.Get(w, "url").TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(w => FarmStore.Get(w, "url").Length).FirstOrDefault() ?? site;
                    parent.Add(web = new XElement("web", new XAttribute("url", url)));
                }
                web.SetAttributeValue("id", newId(web, FarmStore.Get(o, "Id")));
                web.SetAttributeValue("title", FarmStore.Get(body, "Title"));
                return;
            }
            XElement owner = Web(site, host, parentWebUrl);
            string webRelative = target.Substring(Package.ServerRelative(FarmStore.Get(owner, "url")).TrimEnd('/').Length).Trim('/');
            string[] parts = webRelative.Split('/');
            XElement list = owner.Elements("list").FirstOrDefault(l => string.Compare(SPFolder.ListName(l), parts[0], true) == 0);
            if (type == SPDeploymentObjectType.List)
            {
                if (list == null) owner.Add(list = new XElement("list", new XAttribute("title", FarmStore.Get(body, "Title"))));
                list.SetAttributeValue("id", newId(list, FarmStore.Get(o, "Id")));
                list.SetAttributeValue("type", FarmStore.Get(body, "BaseTemplate"));
                if (parts[0] != FarmStore.Get(body, "Title")) list.SetAttributeValue("name", parts[0]);
                return;
            }
            if (list == null) throw new SPException("The list " + parts[0] + " does not exist in " + FarmStore.Get(owner, "url") + ".");
            XElement folder = list;
            foreach (string part in parts.Skip(1).Take(parts.Length - 2))
            {
                XElement next = folder.Elements("folder").FirstOrDefault(f => string.Compare(FarmStore.Get(f, "name"), part, true) == 0);
                if (next == null) folder.Add(next = new XElement("folder", new XAttribute("name", part)));
                folder = next;
            }
            string name = parts.Last();
            if (type == SPDeploymentObjectType.Folder)
            {
                if (!folder.Elements("folder").Any(f => string.Compare(FarmStore.Get(f, "name"), name, true) == 0))
                    folder.Add(new XElement("folder", new XAttribute("name", name), new XAttribute("id", newId(folder, FarmStore.Get(o, "Id")))));
                return;
            }
            XElement item = folder.Elements("item").FirstOrDefault(i => string.Compare(FarmStore.Get(i, "name"), name, true) == 0);
            if (item == null)
            {
                int id = list.Descendants("item").Select(i => FarmValue.Int(i, "id")).DefaultIfEmpty(0).Max() + 1;
                folder.Add(item = new XElement("item", new XAttribute("id", id), new XAttribute("name", name)));
            }
            if (type == SPDeploymentObjectType.ListItem)
            {
                // the fields of the item, else (as a package split into its versions holds them) of its current version
                XElement fields = body.Element(Package.Manifest + "Fields") ?? body.Elements(Package.Manifest + "Versions").Elements()
                    .Where(v => FarmStore.Get(v, "Version") == FarmStore.Get(body, "Version")).Elements(Package.Manifest + "Fields").LastOrDefault();
                item.Elements("field").Remove();
                if (fields != null) item.Add(fields.Elements().Select(f => new XElement("field", new XAttribute("name", FarmStore.Get(f, "Name")), new XAttribute("value", FarmStore.Get(f, "Value")))));
                if (FarmStore.Get(body, "Author") != "") item.SetAttributeValue("author", FarmStore.Get(body, "Author"));
                return;
            }
            // a file: its content, and its versions before it
            string stored = "files/" + host.Host + Uri.UnescapeDataString(new Uri(host, target).AbsolutePath);
            // In this stub only Overwrite is handled differently. Under Ignore the package's
            // versions are added just as under Append, whereas SharePoint leaves a file that
            // already exists at the destination untouched under Ignore.
            if (settings.UpdateVersions == SPUpdateVersions.Overwrite) item.Elements("version").Remove();
            foreach (XElement v in body.Elements(Package.Manifest + "Versions").Elements().Where(v => FarmStore.Get(v, "Version") != FarmStore.Get(body, "Version")))
                item.Add(new XElement("version", new XAttribute("label", FarmStore.Get(v, "Version")), new XAttribute("file", Store(v, stored + "._v" + FarmStore.Get(v, "Version"))), new XAttribute("author", FarmStore.Get(v, "Author"))));
            // the current content: the File's own, else its version's entry in Versions
            item.SetAttributeValue("file", Store(FarmStore.Get(body, "FileValue") != "" ? body
                : body.Elements(Package.Manifest + "Versions").Elements().Last(v => FarmStore.Get(v, "Version") == FarmStore.Get(body, "Version")), stored));
            item.Add(new XElement("version", new XAttribute("label", FarmStore.Get(body, "Version")), new XAttribute("file", stored), new XAttribute("author", FarmStore.Get(body, "Author"))));
            if (FarmStore.Get(body, "Author") != "") item.SetAttributeValue("author", FarmStore.Get(body, "Author"));
        }

        // copies a package file into the farm's contents and gives the farm-relative name
        string Store(XElement file, string stored)
        {
            string from = Path.Combine(settings.FileLocation, FarmStore.Get(file, "FileValue"));
            string to = FarmStore.ContentPath(stored);
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(from, to, true);
            return stored;
        }
    }
}
