// Stands in for the document server (Microsoft.SharePoint.dll): the 2003 rights model. A web or list keeps
// <role name=".." mask=".." description=".."><member login=".."/></role> elements and <permission login=".." mask=".."/>
// elements; a user's alerts are <alert/> elements of the web.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPRights : long
    {
        EmptyMask = 0, ViewListItems = 0x1, AddListItems = 0x2, EditListItems = 0x4, DeleteListItems = 0x8,
        CancelCheckout = 0x100, ManagePersonalViews = 0x200, ManageListPermissions = 0x400, ManageLists = 0x800,
        ViewPages = 0x20000, AddAndCustomizePages = 0x40000, ApplyThemeAndBorder = 0x80000, ApplyStyleSheets = 0x100000,
        ViewUsageData = 0x200000, CreateSSCSite = 0x400000, ManageSubwebs = 0x800000, CreatePersonalGroups = 0x1000000,
        ManageRoles = 0x2000000, BrowseDirectories = 0x4000000, BrowseUserInfo = 0x8000000, AddDelPrivateWebParts = 0x10000000,
        UpdatePersonalWebParts = 0x20000000, ManageWeb = 0x40000000, UseRemoteInterfaces = 0x1000000000, ManageAlerts = 0x4000000000,
        CreateAlerts = 0x8000000000, EditPersonalUserInformation = 0x10000000000, EnumeratePermissions = 0x4000000000000000,
        FullMask = 0x7FFFFFFFFFFFFFFF
    }

    // a role, user or group: numbered by its place among its kind
    public abstract class SPMember
    {
        internal abstract XElement Element { get; }

        /// <summary>
        /// The ID is the element's 1-based place among its same-named siblings: the third
        /// &lt;user&gt; of a site is 3, and it becomes 2 when an earlier one is removed. In
        /// SharePoint a member's ID is a stored number that does not shift.
        /// </summary>
        public int ID { get { return Element.Parent.Elements(Element.Name).ToList().IndexOf(Element) + 1; } }
    }

    public partial class SPRole : SPMember
    {
        internal readonly XElement X;

        internal SPRole(XElement x) { X = x; }

        internal override XElement Element { get { return X; } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Description { get { return FarmStore.Get(X, "description"); } set { FarmValue.Set(X, "description", value); } }

        public SPRights PermissionMask { get { long m; return (SPRights)(long.TryParse(FarmStore.Get(X, "mask"), out m) ? m : 0); } set { FarmValue.Set(X, "mask", (long)value); } }

        public SPUserCollection Users
        {
            get { XElement site = X.Ancestors("site").First(); return new SPUserCollection(() => X.Elements("member").Select(m => site.Elements("user").FirstOrDefault(u => string.Compare(FarmStore.Get(u, "login"), FarmStore.Get(m, "login"), true) == 0)).Where(u => u != null)); }
        }

        public void AddUser(SPUser user) { AddUser(user.LoginName, user.Email, user.Name, ""); }

        public void AddUser(string loginName, string email, string name, string notes)
        {
            new SPUserCollection(X.Ancestors("site").First()).Add(loginName, email, name, notes);
            if (!X.Elements("member").Any(m => string.Compare(FarmStore.Get(m, "login"), loginName, true) == 0))
                X.Add(new XElement("member", new XAttribute("login", loginName)));
            FarmStore.Save();
        }

        public void Update() { FarmStore.Save(); }
    }

    public class SPRoleCollection : SPElementCollection<SPRole>
    {
        readonly XElement owner;

        internal SPRoleCollection(XElement owner) : base(() => owner.Elements("role"), r => new SPRole(r)) { this.owner = owner; }

        public SPRole this[string name]
        {
            get
            {
                XElement r = Find("name", name);
                if (r == null) throw new SPException("Cannot find the specified role " + name + ".");
                return new SPRole(r);
            }
        }

        public void Add(string name, string description, SPRights permissionMask)
        {
            owner.Add(new XElement("role", new XAttribute("name", name), new XAttribute("description", description ?? ""), new XAttribute("mask", (long)permissionMask)));
            FarmStore.Save();
        }
    }

    // rights given on a web or list to a member (a role or user)
    public class SPPermission
    {
        internal readonly XElement X;

        internal SPPermission(XElement x) { X = x; }

        public SPRights PermissionMask { get { long m; return (SPRights)(long.TryParse(FarmStore.Get(X, "mask"), out m) ? m : 0); } set { FarmValue.Set(X, "mask", (long)value); } }
    }

    public partial class SPPermissionCollection : SPElementCollection<SPPermission>
    {
        readonly XElement owner;

        internal SPPermissionCollection(XElement owner) : base(() => owner.Elements("permission"), p => new SPPermission(p)) { this.owner = owner; }

        public bool RequestAccess { get { return FarmValue.Bool(owner, "requestaccess"); } set { FarmValue.Set(owner, "requestaccess", value); } }

        public string RequestAccessEmail { get { return FarmStore.Get(owner, "requestaccessemail"); } set { FarmValue.Set(owner, "requestaccessemail", value); } }

        public string Xml
        {
            get { return "<Permissions>" + string.Concat(owner.Elements("permission").Select(p => "<Permission MemberName=\"" + System.Security.SecurityElement.Escape(FarmStore.Get(p, "member")) + "\" Mask=\"" + FarmStore.Get(p, "mask") + "\" />")) + "</Permissions>"; }
        }

        public void Add(SPMember member, SPRights permissionMask)
        {
            string name = member is SPUser ? ((SPUser)member).LoginName : FarmStore.Get(member.Element, "name");
            XElement p = owner.Elements("permission").FirstOrDefault(e => FarmStore.Get(e, "member") == name);
            if (p == null) owner.Add(p = new XElement("permission", new XAttribute("member", name)));
            p.SetAttributeValue("mask", (long)permissionMask);
            FarmStore.Save();
        }
    }

    public enum SPEventType { Add = 1, Modify = 2, Delete = 4, Discussion = 16, All = -1 }

    public enum SPAlertFrequency { Immediate, Daily, Weekly }

    public enum SPAlertType { Item, List }

    public partial class SPAlert
    {
        internal readonly XElement X;

        internal SPAlert(XElement x) { X = x; }

        public string Title { get { return FarmStore.Get(X, "title"); } set { FarmValue.Set(X, "title", value); } }

        /// <summary>
        /// The setter acts only on List, by clearing the item attribute, and setting Item changes
        /// nothing, unlike SharePoint, where the alert type is set directly. The getter reads the
        /// type back from whether item is empty.
        /// </summary>
        public SPAlertType AlertType { get { return FarmStore.Get(X, "item") == "" ? SPAlertType.List : SPAlertType.Item; } set { if (value == SPAlertType.List) FarmValue.Set(X, "item", ""); } }

        public SPEventType EventType { get { return (SPEventType)FarmValue.Int(X, "event", -1); } set { FarmValue.Set(X, "event", (int)value); } }

        public SPAlertFrequency AlertFrequency { get { return (SPAlertFrequency)FarmValue.Int(X, "frequency"); } set { FarmValue.Set(X, "frequency", (int)value); } }

        XElement Web { get { return X.Parent; } }

        public SPList List { get { return SPList.Wrap(Web.Elements("list").First(l => FarmStore.Id(l).ToString() == FarmStore.Get(X, "list"))); } set { MoveTo(value.X); } }

        public SPListItem Item { get { return AlertType == SPAlertType.List ? null : List.GetItemById(FarmValue.Int(X, "item")); } set { MoveTo(value.X.Ancestors("list").First()); FarmValue.Set(X, "item", value.ID); } }

        public SPUser User { get { return new SPWeb(Web).SiteUsers[FarmStore.Get(X, "user")]; } set { FarmValue.Set(X, "user", value.LoginName); } }

        public void Update() { FarmStore.Save(); }
    }

    public partial class SPAlertCollection : SPElementCollection<SPAlert>
    {
        readonly XElement site;
        readonly string login;

        internal SPAlertCollection(XElement site, string login)
            : base(() => site.Descendants("alert").Where(a => login == null || string.Compare(FarmStore.Get(a, "user"), login, true) == 0), a => new SPAlert(a))
        {
            this.site = site;
            this.login = login;
        }

        public Guid Add(SPList list, SPEventType eventType, SPAlertFrequency alertFrequency) { return Add(list.X, "", eventType, alertFrequency); }

        public Guid Add(SPListItem item, SPEventType eventType, SPAlertFrequency alertFrequency) { return Add(item.X.Ancestors("list").First(), item.ID.ToString(), eventType, alertFrequency); }

        Guid Add(XElement list, string item, SPEventType eventType, SPAlertFrequency frequency)
        {
            XElement a = new XElement("alert", new XAttribute("id", Guid.NewGuid()), new XAttribute("user", login), new XAttribute("list", FarmStore.Id(list)),
                new XAttribute("item", item), new XAttribute("title", FarmStore.Get(list, "title")), new XAttribute("event", (int)eventType), new XAttribute("frequency", (int)frequency));
            list.Parent.Add(a);
            FarmStore.Save();
            return FarmStore.Id(a);
        }
    }

    public partial class SPUser : SPPrincipal
    {
        internal override XElement Element { get { return X; } }

        public string Notes { get { return FarmStore.Get(X, "notes"); } set { FarmValue.Set(X, "notes", value); } }

        public string Sid { get { return FarmStore.Get(X, "sid"); } }

        XElement SiteX { get { return X.Ancestors("site").First(); } }

        public SPGroupCollection Groups
        {
            get { string login = LoginName; return new SPGroupCollection(() => SiteX.Elements("group").Where(g => g.Elements("member").Any(m => string.Compare(FarmStore.Get(m, "login"), login, true) == 0))); }
        }

        /// <summary>
        /// Gives every role of the root web, whether or not the user is a member of it, unlike
        /// SharePoint, which gives only the roles the user belongs to.
        /// </summary>
        public SPRoleCollection Roles { get { return new SPRoleCollection(SiteX.Element("web")); } }

        public SPAlertCollection Alerts { get { return new SPAlertCollection(SiteX, LoginName); } }
    }

    public partial class SPUserCollection
    {
        public SPUser GetByID(int id)
        {
            XElement u = select().FirstOrDefault(x => new SPUser(x).ID == id);
            if (u == null) throw new SPException("User cannot be found.");
            return new SPUser(u);
        }
    }

    public partial class SPGroupCollection
    {
        internal SPGroupCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select) : base(select, g => new SPGroup(g)) { }
    }

    public partial class SPGroup : SPPrincipal
    {
        internal override XElement Element { get { return X; } }

        public string Description { get { return FarmStore.Get(X, "description"); } }

        public SPUser Owner { get { return new SPUserCollection(X.Parent)[FarmStore.Get(X, "owner") == "" ? FarmStore.Get(X.Parent, "owner") : FarmStore.Get(X, "owner")]; } }
    }
}
