// Stands in for the document server (Microsoft.SharePoint.dll): what the site-level backup and restore engine asks
// of a site collection, web, list, folder and item. A site's recycle bin is a <recyclebin> element of the <site>,
// each <recycled id=".." dirname=".." leafname=".." list=".." folder=".."> holding the <item> it took away; the
// rights given on a list or web are <roleassignment member=".."><binding role=".."/></roleassignment> elements,
// the role definitions are the web's <role name=".." mask=".."/> elements (the nearest web that has them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    // the server's resource texts: the stand-in has none, so a text is its name and arguments
    public static class SPResource
    {
        public static string GetString(string name, params object[] values)
        {
            return values.Length == 0 ? name : name + ": " + string.Join(", ", values);
        }
    }

    public partial class SPSite
    {
        public SPUser SecondaryContact
        {
            get { string login = FarmStore.Get(X, "secondarycontact"); return login == "" ? null : RootWeb.SiteUsers[login]; }
        }

        public bool WriteLocked
        {
            get { return FarmValue.Bool(X, "writelocked"); }
            set { FarmValue.Set(X, "writelocked", value); FarmStore.Save(); }
        }

        // the latest change of any item in the site, else its creation
        public DateTime LastContentModifiedDate
        {
            get { return X.Descendants("item").Select(i => FarmValue.Time(i, "modified")).DefaultIfEmpty(FarmValue.Time(X, "created")).Max(); }
        }

        public SPRecycleBinItemCollection RecycleBin { get { return new SPRecycleBinItemCollection(X); } }
    }

    public class SPRecycleBinItem
    {
        internal readonly XElement X;

        internal SPRecycleBinItem(XElement x) { X = x; }

        public Guid ID { get { return FarmStore.Id(X); } }

        public string DirName { get { return FarmStore.Get(X, "dirname"); } }

        public string LeafName { get { return FarmStore.Get(X, "leafname"); } }

        // puts the item back into its folder (made again when gone); a file whose name is taken there stays in the bin
        public void Restore()
        {
            XElement site = X.Ancestors("site").First();
            XElement list = site.Descendants("list").FirstOrDefault(l => FarmStore.Id(l).ToString() == FarmStore.Get(X, "list"));
            if (list == null) throw new SPException("The list of " + LeafName + " no longer exists.");
            XElement folder = new SPFolderCollection(list).Add(FarmStore.Get(X, "folder")).X;
            if (X.Elements("item").Any(i => FarmStore.Get(i, "file") != "") && folder.Elements("item").Any(i => string.Compare(FarmStore.Get(i, "name"), LeafName, true) == 0))
                throw new SPException("A file with the name " + DirName + "/" + LeafName + " already exists.");
            folder.Add(X.Elements("item"));
            X.Remove();
            FarmStore.Save();
        }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    public class SPRecycleBinItemCollection : SPElementCollection<SPRecycleBinItem>
    {
        readonly XElement site;

        internal SPRecycleBinItemCollection(XElement site) : base(() => site.Elements("recyclebin").Elements("recycled"), r => new SPRecycleBinItem(r)) { this.site = site; }

        public SPRecycleBinItem GetItemById(Guid id)
        {
            XElement r = Find(id);
            if (r == null) throw new ArgumentException("The item " + id + " is not in the recycle bin.");
            return new SPRecycleBinItem(r);
        }

        internal Guid Add(XElement item)
        {
            XElement bin = site.Element("recyclebin");
            if (bin == null) site.Add(bin = new XElement("recyclebin"));
            SPFolder folder = new SPFolder(item.Parent);
            XElement r = new XElement("recycled", new XAttribute("id", Guid.NewGuid()), new XAttribute("dirname", folder.ServerRelativeUrl.TrimStart('/')),
                new XAttribute("leafname", FarmStore.Get(item, "name")), new XAttribute("list", FarmStore.Id(folder.ListX)),
                new XAttribute("folder", folder.X.Name == "list" ? "" : folder.Url.Substring(folder.Url.IndexOf('/') + 1)), new XAttribute("deleted", DateTime.UtcNow.ToString("o")));
            item.Remove();
            r.Add(item);
            bin.Add(r);
            FarmStore.Save();
            return FarmStore.Id(r);
        }
    }

    public partial class SPWeb
    {
        public bool Exists { get { return X != null; } }

        // the latest change of an item in this web's own lists, else the web's creation
        public DateTime LastItemModifiedDate
        {
            get { return X.Elements("list").Descendants("item").Select(i => FarmValue.Time(i, "modified")).DefaultIfEmpty(FarmValue.Time(X, "created")).Max(); }
        }

        // the list that holds the given url (the list's own url or one inside it)
        public SPList GetList(string strUrl)
        {
            XElement folder = FindFolder(strUrl);
            if (folder == null) throw new System.IO.FileNotFoundException("The list " + strUrl + " does not exist.");
            return SPList.Wrap(folder.AncestorsAndSelf("list").First());
        }

        public SPListItem GetListItem(string strUrl)
        {
            SPFile file = GetFile(strUrl);
            return file.Exists ? file.Item : null;
        }

        public SPRoleDefinitionCollection RoleDefinitions
        {
            get { return new SPRoleDefinitionCollection(X.AncestorsAndSelf("web").FirstOrDefault(w => w.Elements("role").Any()) ?? X); }
        }

        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(X); } }
    }

    public partial class SPList
    {
        public bool HasUniqueRoleAssignments { get { return X.Elements("roleassignment").Any(); } }

        public SPRoleAssignmentCollection RoleAssignments { get { return new SPRoleAssignmentCollection(X); } }

        // gives the list its own assignments, copied from its web's when asked
        public void BreakRoleInheritance(bool copyRoleAssignments)
        {
            if (HasUniqueRoleAssignments) return;
            if (copyRoleAssignments) X.Add(X.Parent.Elements("roleassignment").Select(a => new XElement(a)));
            FarmStore.Save();
        }
    }

    public partial class SPListItem
    {
        // the url relative to its web
        public string Url { get { return new SPFolder(X.Parent).Url + "/" + Name; } }

        // items carry their number in "id", so their guid is kept in "uniqueid"; where the farm holds none, an item's
        // is made from its list's id (a recycled one's names it) and its number, so it stays the same from run to run
        public Guid UniqueId
        {
            get
            {
                if (X.Attribute("uniqueid") == null)
                {
                    string list = X.Ancestors("list").Select(l => FarmStore.Id(l).ToString()).FirstOrDefault() ?? FarmStore.Get(X.Parent, "list");
                    X.SetAttributeValue("uniqueid", X.Name != "item" ? Guid.NewGuid()
                        : new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(list + "/" + FarmStore.Get(X, "id")))));
                }
                return new Guid((string)X.Attribute("uniqueid"));
            }
        }

        // the farm keeps folders as <folder> elements, never as items
        public SPFolder Folder { get { return null; } }

        // moves the item into its site's recycle bin and gives the bin entry's id
        public Guid Recycle() { return new SPSite(X.Ancestors("site").First()).RecycleBin.Add(X); }
    }

    public partial class SPFile
    {
        public Guid UniqueId { get { return Item.UniqueId; } }
    }

    public partial class SPFolder
    {
        public Guid ParentListId { get { return ListX == null ? Guid.Empty : FarmStore.Id(ListX); } }

        public Guid UniqueId { get { return FarmStore.Id(X); } }

        // a list's root folder has no item of its own; other folders stand for theirs
        public SPListItem Item { get { return X.Name == "list" ? null : new SPListItem(X); } }
    }

    public partial class SPQuery
    {
        public SPFolder Folder { get; set; }
    }

    // a user or group that rights are given to
    public abstract class SPPrincipal : SPMember
    {
        public string Name { get { return FarmStore.Get(Element, "name"); } }

        // the name a role assignment keeps: a user's login, a group's name
        internal string Key { get { return Element.Name == "user" ? FarmStore.Get(Element, "login") : FarmStore.Get(Element, "name"); } }
    }

    public class SPRoleDefinition
    {
        internal readonly XElement X;

        internal SPRoleDefinition(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Description { get { return FarmStore.Get(X, "description"); } }

        public SPRights BasePermissions { get { long m; return (SPRights)(long.TryParse(FarmStore.Get(X, "mask"), out m) ? m : 0); } }
    }

    public class SPRoleDefinitionCollection : SPElementCollection<SPRoleDefinition>
    {
        readonly XElement web;

        internal SPRoleDefinitionCollection(XElement web) : base(() => web.Elements("role"), r => new SPRoleDefinition(r)) { this.web = web; }

        public SPRoleDefinition this[string name]
        {
            get { XElement r = Find("name", name); return r == null ? null : new SPRoleDefinition(r); }
        }

        public void Add(SPRoleDefinition role)
        {
            web.Add(new XElement("role", new XAttribute("name", role.Name), new XAttribute("description", role.Description), new XAttribute("mask", (long)role.BasePermissions)));
            FarmStore.Save();
        }
    }

    public partial class SPRoleDefinitionBindingCollection : IEnumerable<SPRoleDefinition>
    {
        readonly List<SPRoleDefinition> roles = new List<SPRoleDefinition>();

        public int Count { get { return roles.Count; } }

        public bool Contains(SPRoleDefinition role) { return roles.Any(r => r.Name == role.Name); }

        public void Add(SPRoleDefinition role) { roles.Add(role); }

        public string Xml
        {
            get { return "<RoleDefinitions>" + string.Concat(roles.Select(r => "<Role Name=\"" + System.Security.SecurityElement.Escape(r.Name) + "\" />")) + "</RoleDefinitions>"; }
        }

        public IEnumerator<SPRoleDefinition> GetEnumerator() { return roles.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class SPRoleAssignment
    {
        readonly SPRoleDefinitionBindingCollection bindings = new SPRoleDefinitionBindingCollection();

        public SPRoleAssignment(SPPrincipal principal) { Member = principal; }

        public SPPrincipal Member { get; private set; }

        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get { return bindings; } }

        public void ImportRoleDefinitionBindings(SPRoleDefinitionBindingCollection roleDefinitionBindings)
        {
            foreach (SPRoleDefinition r in roleDefinitionBindings)
                if (!bindings.Contains(r)) bindings.Add(r);
        }
    }

    public class SPRoleAssignmentCollection : SPElementCollection<SPRoleAssignment>
    {
        readonly XElement owner;

        internal SPRoleAssignmentCollection(XElement owner) : base(() => owner.Elements("roleassignment"), a => Read(owner, a)) { this.owner = owner; }

        // the assignment of the site's user or group named by the element, with the roles it binds
        static SPRoleAssignment Read(XElement owner, XElement a)
        {
            XElement site = owner.AncestorsAndSelf("site").First();
            string member = FarmStore.Get(a, "member");
            XElement u = site.Elements("user").FirstOrDefault(x => string.Compare(FarmStore.Get(x, "login"), member, true) == 0);
            XElement g = site.Elements("group").FirstOrDefault(x => string.Compare(FarmStore.Get(x, "name"), member, true) == 0);
            if (u == null && g == null) throw new SPException("The member " + member + " of a role assignment cannot be found.");
            SPRoleAssignment assignment = new SPRoleAssignment(u != null ? (SPPrincipal)new SPUser(u) : new SPGroup(g)) { Owner = owner };
            SPRoleDefinitionCollection roles = new SPWeb(owner.AncestorsAndSelf("web").First()).RoleDefinitions;
            foreach (XElement b in a.Elements("binding"))
                if (roles[FarmStore.Get(b, "role")] != null) assignment.RoleDefinitionBindings.Add(roles[FarmStore.Get(b, "role")]);
            return assignment;
        }

        XElement Of(SPPrincipal principal) { return Find("member", principal.Key); }

        public SPRoleAssignment GetAssignmentByPrincipal(SPPrincipal principal)
        {
            XElement a = Of(principal);
            if (a == null) throw new ArgumentException("The principal " + principal.Key + " has no role assignment here.");
            return wrap(a);
        }

        public void Add(SPRoleAssignment roleAssignment)
        {
            XElement a = Of(roleAssignment.Member);
            if (a != null) a.Remove();
            owner.Add(new XElement("roleassignment", new XAttribute("member", roleAssignment.Member.Key),
                roleAssignment.RoleDefinitionBindings.Select(r => new XElement("binding", new XAttribute("role", r.Name)))));
            FarmStore.Save();
        }

        public void Remove(int index)
        {
            select().ElementAt(index).Remove();
            FarmStore.Save();
        }

        public void Remove(SPPrincipal principal)
        {
            XElement a = Of(principal);
            if (a != null) a.Remove();
            FarmStore.Save();
        }
    }
}
