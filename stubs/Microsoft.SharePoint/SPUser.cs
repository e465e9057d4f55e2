// Stands in for the document server (Microsoft.SharePoint.dll): users and groups of a site collection,
// kept as <user login=".." name=".." email=".." siteadmin=".."/> and <group name=".."><member login=".."/></group>.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPUser
    {
        internal readonly XElement X;

        internal SPUser(XElement x) { X = x; }

        public string LoginName { get { return FarmStore.Get(X, "login"); } }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        public string Email { get { return FarmStore.Get(X, "email"); } }

        public bool IsSiteAdmin { get; set; }

        public void Update()
        {
            X.SetAttributeValue("siteadmin", IsSiteAdmin ? "true" : "false");
            FarmStore.Save();
        }
    }

    public partial class SPUserCollection : SPElementCollection<SPUser>
    {
        readonly XElement site;

        internal SPUserCollection(XElement site, Func<XElement, bool> filter = null)
            : base(() => site.Elements("user").Where(filter ?? (u => true)), Wrap)
        {
            this.site = site;
        }

        internal SPUserCollection(Func<System.Collections.Generic.IEnumerable<XElement>> select) : base(select, Wrap) { }

        static SPUser Wrap(XElement u)
        {
            return new SPUser(u) { IsSiteAdmin = FarmStore.Get(u, "siteadmin") == "true" };
        }

        public SPUser this[string loginName]
        {
            get
            {
                XElement u = Find("login", loginName);
                if (u == null) throw new SPException("User cannot be found.");
                return Wrap(u);
            }
        }

        /// <summary>
        /// The notes argument is never stored, unlike SharePoint, which keeps it with the user. A
        /// login that is already present, compared case-insensitively, returns with no change.
        /// </summary>
        public void Add(string loginName, string email, string name, string notes)
        {
            if (site.Elements("user").Any(u => string.Compare(FarmStore.Get(u, "login"), loginName, true) == 0)) return;
            site.Add(new XElement("user", new XAttribute("login", loginName), new XAttribute("name", name), new XAttribute("email", email)));
            FarmStore.Save();
        }
    }

    public partial class SPGroup
    {
        internal readonly XElement X;

        internal SPGroup(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        // the members, looked up among the site collection's users
        public SPUserCollection Users
        {
            get
            {
                XElement site = X.Parent;
                return new SPUserCollection(() => X.Elements("member")
                    .Select(m => site.Elements("user").FirstOrDefault(u => string.Compare(FarmStore.Get(u, "login"), FarmStore.Get(m, "login"), true) == 0)
                                 ?? new XElement("user", new XAttribute("login", FarmStore.Get(m, "login")))));
            }
        }

        public void AddUser(SPUser user)
        {
            AddUser(user.LoginName, user.Email, user.Name, "");
        }

        public void AddUser(string loginName, string email, string name, string notes)
        {
            new SPUserCollection(X.Parent).Add(loginName, email, name, notes);
            if (!X.Elements("member").Any(m => string.Compare(FarmStore.Get(m, "login"), loginName, true) == 0))
                X.Add(new XElement("member", new XAttribute("login", loginName)));
        }

        public void Update()
        {
            FarmStore.Save();
        }
    }

    public partial class SPGroupCollection : SPElementCollection<SPGroup>
    {
        internal SPGroupCollection(XElement site) : base(() => site.Elements("group"), g => new SPGroup(g)) { this.site = site; }

        public SPGroup this[string name]
        {
            get
            {
                XElement g = Find("name", name);
                if (g == null) throw new SPException("Group cannot be found.");
                return new SPGroup(g);
            }
        }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }
}
