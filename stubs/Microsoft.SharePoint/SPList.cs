// Stands in for the document server (Microsoft.SharePoint.dll): lists and document libraries of a web, kept as
// <list id=".." title=".." type="DocumentLibrary|GenericList|.."> inside a <web>, with their <field/>, <view/>,
// <role/> and <permission/> elements; list settings are attributes of the element. Folders and items are in SPFile.cs.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    // reads and writes the settings of a farm object kept as attributes of its element
    internal static class FarmValue
    {
        /// <summary>
        /// The settings of lists and libraries live as string attributes of their XML elements.
        /// They are read through FarmValue, which falls back to a default when an attribute is
        /// absent or does not parse. Wrap picks the subclass from the type attribute. Property
        /// setters only change the element; they stay unsaved until Update, Delete or a
        /// collection's Add or Delete calls FarmStore.Save.
        /// </summary>
        internal static int Int(XElement x, string name, int dflt = 0)
        {
            int v; return int.TryParse(FarmStore.Get(x, name), out v) ? v : dflt;
        }

        internal static bool Bool(XElement x, string name)
        {
            return FarmStore.Get(x, name) == "true";
        }

        internal static DateTime Time(XElement x, string name)
        {
            DateTime v; return DateTime.TryParse(FarmStore.Get(x, name), null, System.Globalization.DateTimeStyles.RoundtripKind, out v) ? v : new DateTime(2003, 1, 1);
        }

        internal static void Set(XElement x, string name, object value)
        {
            x.SetAttributeValue(name, value is bool ? ((bool)value ? "true" : "false") : value is DateTime ? ((DateTime)value).ToString("o") : value);
        }
    }

    public enum SPListTemplateType
    {
        InvalidType = -1, GenericList = 100, DocumentLibrary = 101, Survey = 102, Links = 103, Announcements = 104,
        Contacts = 105, Events = 106, Tasks = 107, DiscussionBoard = 108, PictureLibrary = 109, DataSources = 110,
        WebTemplateCatalog = 111, WebPartCatalog = 113, ListTemplateCatalog = 114, XMLForm = 115, WebPageLibrary = 119,
        CustomGrid = 120, DataConnectionLibrary = 130, GanttTasks = 150, Meetings = 200, HomePageLibrary = 212,
        IssueTracking = 1100, TranslationManagementLibrary = 1300, MasterPageCatalog = 116, SolutionCatalog = 121, NoCodePublic = 122, ThemeCatalog = 123, MeetingUser = 202, Posts = 301, Comments = 302, Categories = 303, Facility = 402, Whereabouts = 403, CallTrack = 404, Circulation = 405, Timecard = 420, Holidays = 421, IMEDic = 499, AdminTasks = 1200, HealthRules = 1220, HealthReports = 1221
    }

    public enum SPBaseType { UnspecifiedBaseType = -1, GenericList = 0, DocumentLibrary = 1, Unused = 2, DiscussionBoard = 3, Survey = 4, Issue = 5 }

    public enum SPListTypes { GenericList, DocumentLibrary }

    public partial class SPList
    {
        internal readonly XElement X;

        internal SPList(XElement x) { X = x; }

        internal static SPList Wrap(XElement x)
        {
            switch (FarmStore.Get(x, "type"))
            {
                case "PictureLibrary": return new SPPictureLibrary(x);
                case "DocumentLibrary": case "XMLForm": case "WebPageLibrary": case "DataConnectionLibrary": case "HomePageLibrary": case "TranslationManagementLibrary":
                    return new SPDocumentLibrary(x);
                case "IssueTracking": return new SPIssueList(x);
                default: return new SPList(x);
            }
        }

        public Guid ID { get { return FarmStore.Id(X); } }

        public string Title { get { return FarmStore.Get(X, "title"); } set { FarmValue.Set(X, "title", value); } }

        public string Description { get { return FarmStore.Get(X, "description"); } set { FarmValue.Set(X, "description", value); } }

        public string Direction { get { return FarmStore.Get(X, "direction") == "" ? "none" : FarmStore.Get(X, "direction"); } set { FarmValue.Set(X, "direction", value); } }

        public DateTime Created { get { return FarmValue.Time(X, "created"); } }

        public SPListTemplateType BaseTemplate
        {
            get { SPListTemplateType t; return Enum.TryParse(FarmStore.Get(X, "type"), out t) ? t : SPListTemplateType.GenericList; }
        }

        public SPBaseType BaseType
        {
            get { return this is SPDocumentLibrary ? SPBaseType.DocumentLibrary : BaseTemplate == SPListTemplateType.DiscussionBoard ? SPBaseType.DiscussionBoard : BaseTemplate == SPListTemplateType.Survey ? SPBaseType.Survey : SPBaseType.GenericList; }
        }

        public SPWeb ParentWeb { get { return new SPWeb(X.Parent); } }

        public bool IsCatalog { get { return FarmValue.Bool(X, "catalog") || BaseTemplate == SPListTemplateType.WebPartCatalog || BaseTemplate == SPListTemplateType.ListTemplateCatalog || BaseTemplate == SPListTemplateType.WebTemplateCatalog; } set { FarmValue.Set(X, "catalog", value); } }

        public bool Hidden { get { return FarmValue.Bool(X, "hidden"); } set { FarmValue.Set(X, "hidden", value); } }

        public bool OnQuickLaunch { get { return FarmValue.Bool(X, "onquicklaunch"); } set { FarmValue.Set(X, "onquicklaunch", value); } }

        public bool EnableAttachments { get { return FarmValue.Bool(X, "enableattachments"); } set { FarmValue.Set(X, "enableattachments", value); } }

        public bool EnableModeration { get { return FarmValue.Bool(X, "enablemoderation"); } set { FarmValue.Set(X, "enablemoderation", value); } }

        public bool EnableVersioning { get { return FarmValue.Bool(X, "enableversioning"); } set { FarmValue.Set(X, "enableversioning", value); } }

        public bool AllowMultiResponses { get { return FarmValue.Bool(X, "allowmultiresponses"); } set { FarmValue.Set(X, "allowmultiresponses", value); } }

        public bool MultipleDataList { get { return FarmValue.Bool(X, "multipledatalist"); } set { FarmValue.Set(X, "multipledatalist", value); } }

        public bool Ordered { get { return FarmValue.Bool(X, "ordered"); } set { FarmValue.Set(X, "ordered", value); } }

        public bool ShowUser { get { return !FarmValue.Bool(X, "hideuser"); } set { FarmValue.Set(X, "hideuser", !value); } }

        public int ReadSecurity { get { return FarmValue.Int(X, "readsecurity", 1); } set { FarmValue.Set(X, "readsecurity", value); } }

        public int WriteSecurity { get { return FarmValue.Int(X, "writesecurity", 1); } set { FarmValue.Set(X, "writesecurity", value); } }

        public SPRights AnonymousPermMask { get { return (SPRights)FarmValue.Int(X, "anonymousmask"); } set { FarmValue.Set(X, "anonymousmask", (long)value); } }

        public string EventSinkAssembly { get { return FarmStore.Get(X, "eventsinkassembly"); } set { FarmValue.Set(X, "eventsinkassembly", value); } }

        public string EventSinkClass { get { return FarmStore.Get(X, "eventsinkclass"); } set { FarmValue.Set(X, "eventsinkclass", value); } }

        public string EventSinkData { get { return FarmStore.Get(X, "eventsinkdata"); } set { FarmValue.Set(X, "eventsinkdata", value); } }

        /// <summary>
        /// For every list this gives the fixed page Forms/AllItems.aspx under the root folder. The
        /// server gives the default view's own page, which for plain lists does not lie under
        /// Forms.
        /// </summary>
        public string DefaultViewUrl { get { return RootFolder.ServerRelativeUrl + "/Forms/AllItems.aspx"; } }

        // the list's own folder: the <list> element seen as a folder named after the list
        public SPFolder RootFolder { get { return new SPFolder(X); } }

        public SPFieldCollection Fields { get { return new SPFieldCollection(X); } }

        public SPViewCollection Views { get { return new SPViewCollection(X); } }

        public SPView DefaultView { get { return Views.Count == 0 ? null : Views[0]; } }

        public SPPermissionCollection Permissions { get { return new SPPermissionCollection(X); } }

        public SPListItemCollection Items { get { return new SPListItemCollection(() => X.Descendants("item"), X); } }

        // the items below the query's folder (the whole list without one)
        public SPListItemCollection GetItems(SPQuery query) { return query.Folder == null ? Items : new SPListItemCollection(() => query.Folder.X.Descendants("item"), X); }

        public SPListItem GetItemById(int id)
        {
            XElement i = X.Descendants("item").FirstOrDefault(e => FarmStore.Get(e, "id") == id.ToString());
            if (i == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(i);
        }

        public void Update() { FarmStore.Save(); }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(XElement x) : base(x) { }

        public string DocumentTemplateUrl { get { return FarmStore.Get(X, "documenttemplate"); } set { FarmValue.Set(X, "documenttemplate", value); } }

        public string EmailInsertsFolder { get { return FarmStore.Get(X, "emailinsertsfolder"); } set { FarmValue.Set(X, "emailinsertsfolder", value); } }
    }

    public class SPPictureLibrary : SPDocumentLibrary
    {
        internal SPPictureLibrary(XElement x) : base(x) { }

        public int ThumbnailSize { get { return FarmValue.Int(X, "thumbnailsize", 160); } set { FarmValue.Set(X, "thumbnailsize", value); } }

        public int WebImageHeight { get { return FarmValue.Int(X, "webimageheight", 448); } set { FarmValue.Set(X, "webimageheight", value); } }

        public int WebImageWidth { get { return FarmValue.Int(X, "webimagewidth", 448); } set { FarmValue.Set(X, "webimagewidth", value); } }
    }

    public class SPIssueList : SPList
    {
        internal SPIssueList(XElement x) : base(x) { }

        public bool EnableAssignedToEmail { get { return FarmValue.Bool(X, "assignedtoemail"); } set { FarmValue.Set(X, "assignedtoemail", value); } }
    }

    public partial class SPListCollection : SPElementCollection<SPList>
    {
        readonly XElement web;

        internal SPListCollection(XElement web) : base(() => web.Elements("list"), SPList.Wrap) { this.web = web; }

        /// <summary>
        /// The value is stored but never read here, whereas the server uses it to load each list's
        /// root folder along with the list.
        /// </summary>
        public bool IncludeRootFolder { get; set; }

        public SPList this[string title]
        {
            get
            {
                XElement l = Find("title", title);
                if (l == null) throw new ArgumentException("List '" + title + "' does not exist at site with URL '" + FarmStore.Get(web, "url") + "'.");
                return SPList.Wrap(l);
            }
        }

        public SPList this[Guid id]
        {
            get
            {
                XElement l = Find(id);
                if (l == null) throw new SPException("List does not exist.");
                return SPList.Wrap(l);
            }
        }

        /// <summary>
        /// The fetchMetadata argument is ignored, so this behaves exactly like the Guid indexer.
        /// </summary>
        public SPList GetList(Guid id, bool fetchMetadata) { return this[id]; }

        public SPList TryGetList(string title)
        {
            XElement l = Find("title", title);
            return l == null ? null : SPList.Wrap(l);
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            XElement l = new XElement("list", new XAttribute("id", Guid.NewGuid()), new XAttribute("title", title),
                new XAttribute("type", templateType.ToString()), new XAttribute("description", description ?? ""), new XAttribute("created", DateTime.UtcNow.ToString("o")));
            web.Add(l);
            FarmStore.Save();
            return FarmStore.Id(l);
        }

        public Guid Add(string title, string description, SPListTemplate template)
        {
            return Add(title, description, template.Type);
        }

        public void Delete(Guid id)
        {
            XElement l = Find(id);
            if (l != null) l.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPListTemplate
    {
        internal SPListTemplate(SPListTemplateType type) { Type = type; }

        public SPListTemplateType Type { get; private set; }

        public string Name { get { return Type.ToString(); } }
    }

    public class SPListTemplateCollection : SPElementCollection<SPListTemplate>
    {
        /// <summary>
        /// Every name in the enum is offered for any web, not just the templates a web actually
        /// has, as on the server.
        /// </summary>
        internal SPListTemplateCollection()
            : base(() => Enum.GetNames(typeof(SPListTemplateType)).Select(n => new XElement("template", new XAttribute("name", n))),
                   t => new SPListTemplate((SPListTemplateType)Enum.Parse(typeof(SPListTemplateType), FarmStore.Get(t, "name")))) { }

        public SPListTemplate this[string name]
        {
            get
            {
                XElement t = Find("name", name);
                if (t == null) throw new ArgumentException("List template " + name + " does not exist.");
                return wrap(t);
            }
        }
    }
}
