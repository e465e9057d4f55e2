// Stands in for the document server (Microsoft.SharePoint.dll), 2007/2010 generations: what the 2007/2010 engine
// classes (078's MOSS2007/MOSS2010/DMHandlerV3) ask of lists, items, folders, files, webs, groups and sites.
// Settings are attributes of the object's element; a content type is a <contenttype id=".." name=".."/> of its
// list, an item version is the <version label=".."/> of its item (as for files), a navigation node a <navnode/>
// of its web's <quicklaunch> or <topnav>, a workflow association a <workflow/> of its list, a feature a
// <feature id=".."/> of its web or site.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPFileLevel { Published = 1, Draft = 2, Checkout = 255 }
    public enum SPCheckinType { MinorCheckIn = 0, MajorCheckIn = 1, OverwriteCheckIn = 2 }
    public enum SPAddFieldOptions { Default = 0, AddToDefaultContentType = 1, AddToNoContentType = 2, AddToAllContentTypes = 4, AddFieldInternalNameHint = 8, AddFieldToDefaultView = 16, AddFieldCheckDisplayName = 32 }
    public enum SPFieldUserSelectionMode { PeopleOnly = 0, PeopleAndGroups = 1 }
    public enum SPRichTextMode { Compatible = 0, FullHtml = 1, HtmlAsXml = 2, ThemeHtml = 3 }
    public enum SPAlertStatus { On = 0, Off = 1 }
    public enum DefaultItemOpen { PreferClient = 0, Browser = 1 }

    public struct SPContentTypeId
    {
        readonly string id;
        public static readonly SPContentTypeId Empty = new SPContentTypeId("");
        public SPContentTypeId(string id) { this.id = id; }
        public override string ToString() { return id ?? ""; }
    }

    public class SPContentType
    {
        internal readonly XElement X;
        internal SPContentType(XElement x) { X = x; }
        public SPContentTypeId Id { get { return new SPContentTypeId(FarmStore.Get(X, "id")); } }
        public string Name { get { return FarmStore.Get(X, "name"); } set { FarmValue.Set(X, "name", value); } }
        public bool Hidden { get { return FarmValue.Bool(X, "hidden"); } set { FarmValue.Set(X, "hidden", value); } }
        public SPFieldLinkCollection FieldLinks { get { return new SPFieldLinkCollection(X); } }
        public void Update() { FarmStore.Save(); }
    }

    public class SPFieldLink
    {
        internal readonly XElement X;
        internal SPFieldLink(XElement x) { X = x; }
        public string Name { get { return FarmStore.Get(X, "name"); } }
    }

    public partial class SPFieldLinkCollection : SPElementCollection<SPFieldLink>
    {
        internal SPFieldLinkCollection(XElement type) : base(() => type.Elements("fieldlink"), l => new SPFieldLink(l)) { }
    }

    public partial class SPContentTypeCollection : SPElementCollection<SPContentType>
    {
        readonly XElement owner;
        internal SPContentTypeCollection(XElement owner) : base(() => owner.Elements("contenttype"), c => new SPContentType(c)) { this.owner = owner; }
        public SPContentType this[string name] { get { XElement c = Find("name", name); return c == null ? null : new SPContentType(c); } }
        /// <summary>
        /// Adds a copy even when a content type with the same name is already there; SharePoint
        /// refuses a duplicate name with an SPException.
        /// </summary>
        public SPContentType Add(SPContentType contentType)
        {
            XElement c = new XElement(contentType.X);
            owner.Add(c);
            FarmStore.Save();
            return new SPContentType(c);
        }
    }

    public class SPListItemVersion
    {
        internal readonly XElement X;
        internal SPListItemVersion(XElement x) { X = x; }
        public SPListItem ListItem { get { return new SPListItem(X.Parent); } }
        public string VersionLabel { get { return FarmStore.Get(X, "label"); } }
        public int VersionId { get { string[] l = VersionLabel.Split('.'); return int.Parse(l[0]) * 512 + (l.Length > 1 ? int.Parse(l[1]) : 0); } }
        public DateTime Created { get { return FarmValue.Time(X, "created"); } }
        public SPFieldUserValue CreatedBy { get { SPUser u = new SPWeb(X.Ancestors("web").First()).EnsureUser(FarmStore.Get(X, "author")); return new SPFieldUserValue(null, u.ID, u.Name) { User = u }; } }
        public SPFieldCollection Fields { get { return ListItem.Fields; } }
        // a field's value as this version kept it, else the item's
        public object this[string fieldName]
        {
            get { XElement f = X.Elements("field").FirstOrDefault(e => string.Compare(FarmStore.Get(e, "name"), fieldName, true) == 0); return f != null ? FarmStore.Get(f, "value") : ListItem[fieldName]; }
        }
    }

    public partial class SPListItemVersionCollection : SPElementCollection<SPListItemVersion>
    {
        internal SPListItemVersionCollection(XElement item) : base(() => item.Elements("version").Reverse(), v => new SPListItemVersion(v)) { }
    }

    public partial class SPFieldUserValue
    {
        public SPFieldUserValue(SPWeb web, int lookupId, string lookupValue) { LookupId = lookupId; LookupValue = lookupValue; }
        public int LookupId { get; private set; }
        public string LookupValue { get; private set; }
        public override string ToString() { return LookupId + ";#" + LookupValue; }
    }

    public class SPFieldUserValueCollection : List<SPFieldUserValue>
    {
        public override string ToString() { return string.Join(";#", this.Select(v => v.ToString())); }
    }

    public class SPFieldUrlValue
    {
        // "url, description" as the list keeps it
        public SPFieldUrlValue(string fieldValue)
        {
            int comma = fieldValue.IndexOf(", ");
            Url = comma < 0 ? fieldValue : fieldValue.Substring(0, comma);
            Description = comma < 0 ? "" : fieldValue.Substring(comma + 2);
        }
        public string Url { get; set; }
        public string Description { get; set; }
        public override string ToString() { return Url + ", " + Description; }
    }

    public class SPFeature
    {
        internal readonly XElement X;
        internal SPFeature(XElement x) { X = x; }
        public Guid DefinitionId { get { return FarmStore.Id(X); } }
    }

    public partial class SPFeatureCollection : SPElementCollection<SPFeature>
    {
        readonly XElement owner;
        internal SPFeatureCollection(XElement owner) : base(() => owner.Elements("feature"), f => new SPFeature(f)) { this.owner = owner; }
        public SPFeature this[Guid featureId] { get { XElement f = Find(featureId); return f == null ? null : new SPFeature(f); } }
        /// <summary>
        /// Returns the feature already on the web or site; SharePoint throws when the feature is
        /// already activated at that scope.
        /// </summary>
        public SPFeature Add(Guid featureId)
        {
            XElement f = Find(featureId);
            if (f == null) owner.Add(f = new XElement("feature", new XAttribute("id", featureId)));
            FarmStore.Save();
            return new SPFeature(f);
        }
    }

    public partial class SPList
    {
        bool B(string name) { return FarmValue.Bool(X, name); }
        public bool AllowRssFeeds { get { return FarmStore.Get(X, "rss") != "false"; } set { FarmValue.Set(X, "rss", value); } }
        public bool ContentTypesEnabled { get { return B("contenttypes"); } set { FarmValue.Set(X, "contenttypes", value); } }
        public bool DisableGridEditing { get { return B("nogridedit"); } set { FarmValue.Set(X, "nogridedit", value); } }
        public bool EnableAssignToEmail { get { return B("assigntoemail"); } set { FarmValue.Set(X, "assigntoemail", value); } }
        public bool EnableFolderCreation { get { return B("foldercreation"); } set { FarmValue.Set(X, "foldercreation", value); } }
        public bool EnableMinorVersions { get { return B("minorversions"); } set { FarmValue.Set(X, "minorversions", value); } }
        public bool ExcludeFromOfflineClient { get { return B("nooffline"); } set { FarmValue.Set(X, "nooffline", value); } }
        public bool ForceCheckout { get { return B("forcecheckout"); } set { FarmValue.Set(X, "forcecheckout", value); } }
        public bool IrmEnabled { get { return B("irm"); } set { FarmValue.Set(X, "irm", value); } }
        public bool IrmExpire { get { return B("irmexpire"); } set { FarmValue.Set(X, "irmexpire", value); } }
        public bool IrmReject { get { return B("irmreject"); } set { FarmValue.Set(X, "irmreject", value); } }
        public bool NavigateForFormsPages { get { return B("navforms"); } set { FarmValue.Set(X, "navforms", value); } }
        public bool NoCrawl { get { return B("nocrawl"); } set { FarmValue.Set(X, "nocrawl", value); } }
        public bool RequestAccessEnabled { get { return B("requestaccess"); } set { FarmValue.Set(X, "requestaccess", value); } }
        public string ValidationFormula { get { return FarmStore.Get(X, "validationformula"); } set { FarmValue.Set(X, "validationformula", value); } }
        public string ValidationMessage { get { return FarmStore.Get(X, "validationmessage"); } set { FarmValue.Set(X, "validationmessage", value); } }
        public SPBasePermissions AnonymousPermMask64 { get { return (SPBasePermissions)FarmValue.Int(X, "anonmask"); } set { FarmValue.Set(X, "anonmask", (long)value); } }
        public SPContentTypeCollection ContentTypes { get { return new SPContentTypeCollection(X); } }
        // the folders of the list, as items
        public SPListItemCollection Folders { get { return new SPListItemCollection(() => X.Descendants("folder"), X); } }
    }

    [Flags]
    public enum SPBasePermissions : long
    {
        EmptyMask = 0, ViewListItems = 0x1, AddListItems = 0x2, EditListItems = 0x4, DeleteListItems = 0x8, ApproveItems = 0x10,
        OpenItems = 0x20, ViewVersions = 0x40, DeleteVersions = 0x80, CancelCheckout = 0x100, ManagePersonalViews = 0x200,
        ManageLists = 0x800, ViewFormPages = 0x1000, Open = 0x10000, ViewPages = 0x20000, FullMask = 0x7FFFFFFFFFFFFFFF
    }

    public partial class SPListItem
    {
        public string DisplayName { get { return this["Title"] as string ?? Name; } }
        public Hashtable Properties
        {
            // Builds a new Hashtable from the item's property elements, so writing to it changes
            // nothing stored; SharePoint returns the item's live property bag, which Update saves.
            get { Hashtable h = new Hashtable(); foreach (XElement p in X.Elements("property")) h[FarmStore.Get(p, "name")] = FarmStore.Get(p, "value"); return h; }
        }
        public SPListItemVersionCollection Versions { get { return new SPListItemVersionCollection(X); } }
        public bool HasUniqueRoleAssignments { get { return X.Elements("roleassignment").Any(); } }
        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(X); } }
        public void BreakRoleInheritance(bool copyRoleAssignments)
        {
            // Unique assignments are judged only by roleassignment elements being present, so
            // after a call with copyRoleAssignments false the item still reports inheriting;
            // SharePoint records the break itself.
            if (HasUniqueRoleAssignments) return;
            if (copyRoleAssignments) X.Add(X.Ancestors().First(a => a.Elements("roleassignment").Any() || a.Name == "web").Elements("roleassignment").Select(a => new XElement(a)));
            FarmStore.Save();
        }
        // keeps the change without touching the modified time or version
        public void SystemUpdate() { FarmStore.Save(); }
        /// <summary>
        /// Ignores incrementListItemVersion and never adds a version; SharePoint makes a new
        /// version when it is true.
        /// </summary>
        public void SystemUpdate(bool incrementListItemVersion) { FarmStore.Save(); }
        public void UpdateOverwriteVersion() { FarmStore.Save(); }
    }

    public partial class SPFolder
    {
        public Hashtable Properties
        {
            // Builds a new Hashtable from the folder's property elements, so writing to it changes
            // nothing stored; SharePoint returns the folder's live property bag.
            get { Hashtable h = new Hashtable(); foreach (XElement p in X.Elements("property")) h[FarmStore.Get(p, "name")] = FarmStore.Get(p, "value"); return h; }
        }
        public void Update() { FarmStore.Save(); }
    }

    public partial class SPFile
    {
        public SPFileLevel Level { get { return FarmStore.Get(X, "level") == "draft" ? SPFileLevel.Draft : FarmStore.Get(X, "checkedout") != "" ? SPFileLevel.Checkout : SPFileLevel.Published; } }
        public string UIVersionLabel { get { XElement v = X.Elements("version").LastOrDefault(); return v == null ? "1.0" : FarmStore.Get(v, "label"); } }
        /// <summary>
        /// The comment is dropped and no version is added; SharePoint keeps the comment with the
        /// published version.
        /// </summary>
        public void Publish(string comment) { FarmValue.Set(X, "level", "published"); FarmStore.Save(); }
        public void UnPublish(string comment) { FarmValue.Set(X, "level", "draft"); FarmStore.Save(); }
        public void Update() { FarmStore.Save(); }
        /// <summary>
        /// Ignores checkinType, so minor, major and overwrite check-ins all behave alike;
        /// SharePoint makes a minor or major version or overwrites the current one.
        /// </summary>
        public void CheckIn(string checkInComment, SPCheckinType checkinType) { CheckIn(checkInComment); }
    }

    public partial class SPGroup
    {
        public bool AllowMembersEditMembership { get { return FarmValue.Bool(X, "membersedit"); } set { FarmValue.Set(X, "membersedit", value); } }
        public bool AllowRequestToJoinLeave { get { return FarmValue.Bool(X, "requestjoin"); } set { FarmValue.Set(X, "requestjoin", value); } }
        public bool AutoAcceptRequestToJoinLeave { get { return FarmValue.Bool(X, "autoaccept"); } set { FarmValue.Set(X, "autoaccept", value); } }
        public bool OnlyAllowMembersViewMembership { get { return FarmValue.Bool(X, "membersview"); } set { FarmValue.Set(X, "membersview", value); } }
        public string RequestToJoinLeaveEmailSetting { get { return FarmStore.Get(X, "requestemail"); } set { FarmValue.Set(X, "requestemail", value); } }
    }

    public partial class SPWeb
    {
        public bool QuickLaunchEnabled { get { return FarmStore.Get(X, "quicklaunch") != "false"; } set { FarmValue.Set(X, "quicklaunch", value); } }
        public bool TreeViewEnabled { get { return FarmValue.Bool(X, "treeview"); } set { FarmValue.Set(X, "treeview", value); } }
        public SPBasePermissions AnonymousPermMask64 { get { return (SPBasePermissions)FarmValue.Int(X, "anonmask"); } set { FarmValue.Set(X, "anonmask", (long)value); } }
        /// <summary>
        /// Returns only this web's own content types; SharePoint also includes those of the parent
        /// webs.
        /// </summary>
        public SPContentTypeCollection AvailableContentTypes { get { return new SPContentTypeCollection(X); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(X); } }
        /// <summary>
        /// Returns only this web's own fields; SharePoint also includes those of the parent webs.
        /// </summary>
        public SPFieldCollection AvailableFields { get { return Fields; } }
        public SPFeatureCollection Features { get { return new SPFeatureCollection(X); } }
        public Navigation.SPNavigation Navigation { get { return new Navigation.SPNavigation(X); } }
    }

    public partial class SPSite
    {
        public SPFeatureCollection Features { get { return new SPFeatureCollection(X); } }
    }
}

namespace Microsoft.SharePoint.Navigation
{
    public partial class SPNavigation
    {
        readonly XElement web;
        internal SPNavigation(XElement web) { this.web = web; }
        XElement Bar(string name) { XElement b = web.Element(name); if (b == null) web.Add(b = new XElement(name)); return b; }
        public SPNavigationNodeCollection QuickLaunch { get { return new SPNavigationNodeCollection(Bar("quicklaunch")); } }
        public SPNavigationNodeCollection TopNavigationBar { get { return new SPNavigationNodeCollection(Bar("topnav")); } }
    }

    public class SPNavigationNode
    {
        internal XElement X;
        public SPNavigationNode(string title, string url, bool isExternal)
        {
            X = new XElement("navnode", new XAttribute("title", title), new XAttribute("url", url), new XAttribute("external", isExternal ? "true" : "false"));
        }
        internal SPNavigationNode(XElement x) { X = x; }
        public string Title { get { return FarmStore.Get(X, "title"); } set { FarmValue.Set(X, "title", value); } }
        public string Url { get { return FarmStore.Get(X, "url"); } set { FarmValue.Set(X, "url", value); } }
        public bool IsExternal { get { return FarmValue.Bool(X, "external"); } }
        public bool IsVisible { get { return FarmStore.Get(X, "visible") != "false"; } set { FarmValue.Set(X, "visible", value); } }
        public SPNavigationNodeCollection Children { get { return new SPNavigationNodeCollection(X); } }
        public void Update() { FarmStore.Save(); }
    }

    public class SPNavigationNodeCollection : SPElementCollection<SPNavigationNode>
    {
        readonly XElement parent;
        internal SPNavigationNodeCollection(XElement parent) : base(() => parent.Elements("navnode"), n => new SPNavigationNode(n)) { this.parent = parent; }
        public SPNavigationNode AddAsLast(SPNavigationNode node)
        {
            parent.Add(node.X);
            node.X = parent.Elements("navnode").Last();
            FarmStore.Save();
            return node;
        }
    }
}
