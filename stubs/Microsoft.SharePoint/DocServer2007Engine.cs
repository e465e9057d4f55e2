// Stands in for the document server (Microsoft.SharePoint.dll), 2007/2010 generations: the further members that
// the 2007/2010 engine (078's MOSS2007/MOSS2010/DMHandlerV3) backs up and restores: alerts with their status, time
// and properties (<property name=".." value=".."/> of the <alert>), field and library settings, regional and
// navigation settings of a web, items and folders by id, role bindings and groups. Settings are attributes of
// the object's element; a new object is added to the element that the farm keeps it in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    // a case-blind property bag kept as <property/> children of its owner
    public class SPPropertyBag
    {
        readonly XElement owner;
        internal SPPropertyBag(XElement owner) { this.owner = owner; }
        XElement Of(string key) { return owner.Elements("property").FirstOrDefault(p => string.Compare(FarmStore.Get(p, "name"), key, true) == 0); }
        public string this[string key]
        {
            get { XElement p = Of(key); return p == null ? null : FarmStore.Get(p, "value"); }
            set { XElement p = Of(key); if (p == null) owner.Add(p = new XElement("property", new XAttribute("name", key.ToLowerInvariant()))); p.SetAttributeValue("value", value); }
        }
    }

    public class SPAlertTemplate
    {
        public string Name { get; set; }
    }

    public partial class SPAlert
    {
        public SPAlertStatus Status { get { return FarmStore.Get(X, "status") == "off" ? SPAlertStatus.Off : SPAlertStatus.On; } set { FarmValue.Set(X, "status", value == SPAlertStatus.Off ? "off" : "on"); } }
        public DateTime AlertTime { get { return FarmValue.Time(X, "time"); } set { FarmValue.Set(X, "time", value); } }
        public bool AlwaysNotify { get { return FarmValue.Bool(X, "alwaysnotify"); } set { FarmValue.Set(X, "alwaysnotify", value); } }
        public SPPropertyBag Properties { get { return new SPPropertyBag(X); } }
        public string AlertTemplateName { get { return FarmStore.Get(X, "template"); } }
        public SPAlertTemplate AlertTemplate { get { return new SPAlertTemplate { Name = AlertTemplateName }; } set { FarmValue.Set(X, "template", value.Name); } }

        // an alert lives in the web of the list it watches
        void MoveTo(XElement list)
        {
            if (X.Parent != list.Parent) { X.Remove(); list.Parent.Add(X); }
            FarmValue.Set(X, "list", FarmStore.Id(list));
            FarmValue.Set(X, "title", FarmStore.Get(X, "title") == "" ? FarmStore.Get(list, "title") : FarmStore.Get(X, "title"));
        }
    }

    public partial class SPAlertCollection
    {
        // a new alert of the user, on the site's top web until its list or item is set; kept by Update
        public SPAlert Add()
        {
            XElement a = new XElement("alert", new XAttribute("id", Guid.NewGuid()), new XAttribute("user", login ?? ""), new XAttribute("item", ""));
            site.Element("web").Add(a);
            return new SPAlert(a);
        }
    }

    public partial class SPRole
    {
        XElement SiteX { get { return X.Ancestors("site").First(); } }
        public SPGroupCollection Groups
        {
            get { return new SPGroupCollection(() => SiteX.Elements("group").Where(g => X.Elements("member").Any(m => string.Compare(FarmStore.Get(m, "group"), FarmStore.Get(g, "name"), true) == 0))); }
        }
        public void AddGroup(SPGroup group)
        {
            if (!X.Elements("member").Any(m => string.Compare(FarmStore.Get(m, "group"), group.Name, true) == 0))
                X.Add(new XElement("member", new XAttribute("group", group.Name)));
            FarmStore.Save();
        }
    }

    public partial class SPPermissionCollection
    {
        // a web or list without rights of its own takes its parent's
        public bool Inherited { get { return !owner.Elements("permission").Any() && !owner.Elements("roleassignment").Any(); } }
    }

    public partial class SPGroupCollection
    {
        readonly XElement site;
        public void Add(string name, SPMember owner, SPUser defaultUser, string description)
        {
            if (site.Elements("group").Any(g => string.Compare(FarmStore.Get(g, "name"), name, true) == 0)) throw new SPException("The specified name is already in use.");
            XElement g = new XElement("group", new XAttribute("name", name), new XAttribute("owner", owner is SPPrincipal ? ((SPPrincipal)owner).Key : ""), new XAttribute("description", description ?? ""));
            if (defaultUser != null) g.Add(new XElement("member", new XAttribute("login", defaultUser.LoginName)));
            site.Add(g);
            FarmStore.Save();
        }
    }

    public partial class SPField
    {
        public Guid Id { get { return FarmStore.Id(X); } }
        public string StaticName { get { return InternalName; } }
        // the field's definition as the server's schema writes it
        public string SchemaXml
        {
            get { return new XElement("Field", new XAttribute("ID", Id), new XAttribute("Name", InternalName), new XAttribute("DisplayName", Title), new XAttribute("Type", FarmStore.Get(X, "type")), new XAttribute("Required", Required ? "TRUE" : "FALSE")).ToString(); }
        }
    }

    public partial class SPFieldCollection
    {
        public SPField this[Guid id]
        {
            get { XElement f = Find(id); if (f == null) throw new ArgumentException("Value does not fall within the expected range."); return SPField.Wrap(f); }
        }
        /// <summary>
        /// Both addToDefaultView and op are ignored here and the field is only added to the list,
        /// whereas the server puts the new field into the default view when addToDefaultView is
        /// true.
        /// </summary>
        public string AddFieldAsXml(string schemaXml, bool addToDefaultView, SPAddFieldOptions op) { return AddFieldAsXml(schemaXml); }
    }

    public partial class SPFieldMultiLineText
    {
        public SPRichTextMode RichTextMode { get { return (SPRichTextMode)FarmValue.Int(X, "richtextmode"); } set { FarmValue.Set(X, "richtextmode", (int)value); } }
        public bool UnlimitedLengthInDocumentLibrary { get { return FarmValue.Bool(X, "unlimited"); } set { FarmValue.Set(X, "unlimited", value); } }
        public bool AppendOnly { get { return FarmValue.Bool(X, "appendonly"); } set { FarmValue.Set(X, "appendonly", value); } }
    }

    public partial class SPFieldLookup
    {
        public bool AllowMultipleValues { get { return FarmValue.Bool(X, "mult"); } set { FarmValue.Set(X, "mult", value); } }
        public bool UnlimitedLengthInDocumentLibrary { get { return FarmValue.Bool(X, "unlimited"); } set { FarmValue.Set(X, "unlimited", value); } }
    }

    public partial class SPFieldUser
    {
        public SPFieldUserSelectionMode SelectionMode { get { return (SPFieldUserSelectionMode)FarmValue.Int(X, "selectionmode"); } set { FarmValue.Set(X, "selectionmode", (int)value); } }
        public int SelectionGroup { get { return FarmValue.Int(X, "selectiongroup"); } set { FarmValue.Set(X, "selectiongroup", value); } }
    }

    public partial class SPFieldUserValue
    {
        public SPUser User { get; internal set; }
    }

    public partial class SPListItem
    {
        public object this[Guid fieldId]
        {
            get { return this[Fields[fieldId].InternalName]; }
            set { this[Fields[fieldId].InternalName] = value; }
        }
    }

    public partial class SPDocumentLibrary
    {
        public DefaultItemOpen DefaultItemOpen { get { return (DefaultItemOpen)FarmValue.Int(X, "defaultitemopen"); } set { FarmValue.Set(X, "defaultitemopen", (int)value); } }
        public string SendToLocationName { get { return FarmStore.Get(X, "sendtoname"); } set { FarmValue.Set(X, "sendtoname", value); } }
        public string SendToLocationUrl { get { return FarmStore.Get(X, "sendtourl"); } set { FarmValue.Set(X, "sendtourl", value); } }
    }

    public partial class SPListCollection
    {
        // a list of the template numbered templateType whose root folder is the last part of url
        public Guid Add(string title, string description, string url, string featureId, int templateType, string docTemplateType)
        {
            Guid id = Add(title, description, (SPListTemplateType)templateType);
            XElement l = Find(id);
            l.SetAttributeValue("name", url.TrimEnd('/').Split('/').Last());
            l.SetAttributeValue("documenttemplate", docTemplateType);
            FarmStore.Save();
            return id;
        }
    }

    public partial class SPListTemplate
    {
        // the feature that installs the template, numbered after it
        public Guid FeatureId { get { return new Guid((int)Type, 0, 0, new byte[8]); } }
    }

    public partial class SPListItemCollection
    {
        XElement ById(int id) { return list.Descendants("item").FirstOrDefault(e => FarmValue.Int(e, "id") == id); }

        public SPListItem GetItemById(int id)
        {
            XElement i = ById(id);
            if (i == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(i);
        }

        public void DeleteItemById(int id)
        {
            XElement i = ById(id);
            if (i == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            i.Remove();
            FarmStore.Save();
        }

        public SPListItem this[Guid uniqueId]
        {
            get { XElement i = Find(uniqueId); if (i == null) throw new ArgumentException("Item does not exist. It may have been deleted by another user."); return new SPListItem(i); }
        }

        // a folder named leafName in the folder at folderUrl (the list's own folder when the url does not reach into the list)
        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType, string leafName)
        {
            List<string> parts = (folderUrl ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int at = parts.FindIndex(p => string.Compare(p, SPFolder.ListName(list), true) == 0);
            XElement parent = at < 0 ? list : SPFolderCollection.Resolve(list, string.Join("/", parts.Skip(at + 1))) ?? list;
            XElement f = new XElement(underlyingObjectType == SPFileSystemObjectType.Folder ? "folder" : "item", new XAttribute("name", leafName ?? ""), new XAttribute("created", DateTime.UtcNow.ToString("o")));
            // A new item gets one more than the highest id now in the list, so deleting the top
            // item lets its id be given out again, unlike the server, which never reuses an item
            // id in a list.
            if (underlyingObjectType != SPFileSystemObjectType.Folder) f.SetAttributeValue("id", list.Descendants("item").Select(i => FarmValue.Int(i, "id")).DefaultIfEmpty(0).Max() + 1);
            parent.Add(f);
            return new SPListItem(f);
        }
    }

    public partial class SPListItemVersionCollection
    {
        public SPListItemVersion GetVersionFromLabel(string versionLabel) { XElement v = Find("label", versionLabel); return v == null ? null : wrap(v); }
        public SPListItemVersion GetVersionFromID(int versionId) { XElement v = select().FirstOrDefault(x => wrap(x).VersionId == versionId); return v == null ? null : wrap(v); }
    }

    public partial class SPFileVersion
    {
        // the version whose label the file shows now
        public bool IsCurrentVersion { get { return VersionLabel == File.UIVersionLabel; } }
    }

    public partial class SPFileVersionCollection
    {
        public SPFileVersion GetVersionFromLabel(string versionLabel) { XElement v = Find("label", versionLabel); return v == null ? null : wrap(v); }
        public void DeleteByLabel(string versionLabel)
        {
            XElement v = Find("label", versionLabel);
            if (v != null) v.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPContentTypeCollection
    {
        public SPContentType this[SPContentTypeId id] { get { XElement c = Find("id", id.ToString()); return c == null ? null : new SPContentType(c); } }
        public void Delete(SPContentTypeId id)
        {
            XElement c = Find("id", id.ToString());
            if (c == null) throw new SPException("The content type does not exist.");
            c.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPFieldLinkCollection
    {
        public void Delete(string fieldName)
        {
            XElement l = Find("name", fieldName);
            if (l != null) l.Remove();
        }
    }

    public partial class SPFeatureCollection
    {
        /// <summary>
        /// The force flag is ignored here, whereas on the server force lets a feature be activated
        /// again where it already is.
        /// </summary>
        public SPFeature Add(Guid featureId, bool force) { return Add(featureId); }
        public void Remove(Guid featureId)
        {
            XElement f = Find(featureId);
            if (f == null) throw new ArgumentException("Feature '" + featureId + "' is not activated at this scope.");
            f.Remove();
            FarmStore.Save();
        }
    }

    public partial class SPRegionalSettings
    {
        public short AlternateCalendarType { get { return (short)FarmValue.Int(web, "altcalendar"); } set { FarmValue.Set(web, "altcalendar", value); } }
        public uint FirstDayOfWeek { get { return (uint)FarmValue.Int(web, "firstday"); } set { FarmValue.Set(web, "firstday", value); } }
        public short FirstWeekOfYear { get { return (short)FarmValue.Int(web, "firstweek"); } set { FarmValue.Set(web, "firstweek", value); } }
        public bool ShowWeeks { get { return FarmValue.Bool(web, "showweeks"); } set { FarmValue.Set(web, "showweeks", value); } }
        public short WorkDayStartHour { get { return (short)FarmValue.Int(web, "workstart", 480); } set { FarmValue.Set(web, "workstart", value); } }
        public short WorkDayEndHour { get { return (short)FarmValue.Int(web, "workend", 1020); } set { FarmValue.Set(web, "workend", value); } }
        public short WorkDays { get { return (short)FarmValue.Int(web, "workdays", 62); } set { FarmValue.Set(web, "workdays", value); } }
    }

    public partial class SPQuery
    {
        public int MeetingInstanceId { get; set; }
    }

    public partial class SPRoleDefinitionBindingCollection
    {
        public SPRoleDefinition this[int index] { get { return roles[index]; } }
        public void Remove(int index) { roles.RemoveAt(index); }
    }

    public partial class SPRoleAssignment
    {
        // the web, list or item whose assignment this is
        internal XElement Owner;
        public void Update()
        {
            if (Owner == null) throw new InvalidOperationException("The role assignment has not been added yet.");
            new SPRoleAssignmentCollection(Owner).Add(this);
        }
    }
}

namespace Microsoft.SharePoint.Navigation
{
    public partial class SPNavigation
    {
        public bool UseShared { get { return FarmValue.Bool(web, "useshared"); } set { FarmValue.Set(web, "useshared", value); } }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public partial class SPUtility
    {
        // a new discussion (an item of the board) titled subject
        public static SPListItem CreateNewDiscussion(SPListItemCollection items, string subject)
        {
            SPListItem discussion = items.Add();
            discussion["Title"] = subject;
            return discussion;
        }

        // a new reply, kept inside the discussion it answers
        public static SPListItem CreateNewDiscussionReply(SPListItem parent)
        {
            XElement list = parent.X.Ancestors("list").First();
            // As in SPListItemCollection.Add, the reply's id is one more than the highest id now
            // in the list, so a deleted top id can come back, unlike the server, which never
            // reuses item ids.
            XElement reply = new XElement("item", new XAttribute("id", list.Descendants("item").Select(i => FarmValue.Int(i, "id")).DefaultIfEmpty(0).Max() + 1), new XAttribute("created", DateTime.UtcNow.ToString("o")));
            parent.X.Add(reply);
            return new SPListItem(reply);
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public partial class SPAlternateUrlCollection
    {
        // the farm keeps one url per web application, in the default zone
        public SPAlternateUrl this[string url]
        {
            get { return FarmStore.Same(new Uri(url).GetLeftPart(UriPartial.Authority), FarmStore.Get(webApp, "url")) ? GetResponseUrl(SPUrlZone.Default) : null; }
        }
    }

    // a web application's authentication settings are attributes of its <webapp>: auth="Windows|Forms|..", anonymous, basic, ntlm
    public partial class SPIisSettings
    {
        int Port { get { return ServerBindings.Count > 0 ? ServerBindings[0].Port : SecureBindings[0].Port; } }
        XElement WebApp { get { return FarmStore.Root.Elements("webapp").FirstOrDefault(a => new Uri(FarmStore.Get(a, "url")).Port == Port); } }
        string Setting(string name) { XElement a = WebApp; return a == null ? "" : FarmStore.Get(a, name); }

        public static SPIisSettings CreateFromExistingWebSite(string webSiteName)
        {
            XElement a = FarmStore.Root.Elements("webapp").FirstOrDefault(w => FarmStore.Get(w, "name") == webSiteName);
            if (a == null) throw new ArgumentException("The IIS web site " + webSiteName + " does not exist.");
            return new SPIisSettings(new Uri(FarmStore.Get(a, "url")));
        }

        // the site's folder under the farm's virtual directories
        public System.IO.DirectoryInfo Path { get { return new System.IO.DirectoryInfo(FarmStore.ContentPath("inetpub/wss/VirtualDirectories/" + Port)); } }
        public System.Web.Configuration.AuthenticationMode AuthenticationMode
        {
            get { System.Web.Configuration.AuthenticationMode m; return Enum.TryParse(Setting("auth"), out m) ? m : System.Web.Configuration.AuthenticationMode.Windows; }
        }
        public bool AllowAnonymous { get { return Setting("anonymous") == "true"; } }
        public bool UseBasicAuthentication { get { return Setting("basic") == "true"; } }
        public bool UseWindowsIntegratedAuthentication { get { return Setting("ntlm") != "false"; } }
    }
}
