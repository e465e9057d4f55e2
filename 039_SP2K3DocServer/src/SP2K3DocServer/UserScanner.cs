/*
 * Collects the names of site groups, roles and users from every usable virtual server on the local
 * farm and returns them as one delimited string. GetGroupsAndUsers walks the virtual servers and
 * hands each one to a helper. The helper opens the root web of every site collection and fills
 * three instance hash tables through the role, group and user scanners. The tables are then
 * serialized: groups and roles are prefixed with G, and users with U. The tables live as long as
 * the instance and are never cleared, so repeated calls accumulate entries.
 */
namespace SP2K3DocServer
{
    using System;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using System.Text;
    using System.Collections;
    using System.Runtime.InteropServices;
    using SPDocInterface;

    /// <summary>
    /// The fixed GUID gives this class a stable identity when it is exposed to COM.
    /// </summary>
    [Guid("1E5ED137-CA2C-420b-A1F3-CE67CE4138C3")]
    public class UserScanner : IUserScanner
    {
        /// <summary>
        /// Group name mapped to itself; keys are case-sensitive, so names differing only in case
        /// are both kept.
        /// </summary>
        private Hashtable htGroups = null;
        private Hashtable htRoles = null;
        /// <summary>
        /// Login name mapped to the first display name seen for it across all webs.
        /// </summary>
        private Hashtable htUsers = null;

        public UserScanner()
        {
            this.htGroups = new Hashtable();
            this.htRoles = new Hashtable();
            this.htUsers = new Hashtable();
        }

        #region API Helpers

        private bool GetGroupAndRolesFromVirtualServers(SPVirtualServer vS)
        {
            // A null server is the only case that yields false.
            if (null == vS) return false;

            SPSiteCollection sC = vS.Sites;
            int iNumSite = 0;
            try
            {
                // Reading Count is the only guarded step. Any exception here counts the server as
                // handled with nothing collected, while exceptions inside the loop propagate to
                // the caller.
                iNumSite = sC.Count;
            }
            catch (Exception)
            {
                // assume this to be an IIS giving an access denial error on the virtual site and hence return as true
                return true;
            }
            SPSite Site;
            for (int i = 0; i < iNumSite; i++)
            {
                Site = sC[i];

                SPWeb oWeb = null;
                try
                {
                    oWeb = Site.OpenWeb();
                    // Roles, groups and users are taken from the root web of each site collection
                    // only; subwebs are not visited.
                    GetRolesFromWeb(oWeb);
                    GetGroupsFromWeb(oWeb);
                    GetUsersFromWeb(oWeb);
                }
                finally
                {
                    // The web and its SPSite are disposed even if a scan throws.
                    if (oWeb != null)
                        oWeb.Dispose();
                    // Both the web and the site are disposed in finally even if a scan throws, and
                    // that exception then aborts GetGroupsAndUsers.
                    Site.Dispose();
                }
            }

            return true;
        }

        private bool GetRolesFromWeb(SPWeb site)
        {
            SPRoleCollection colRoles = site.Roles;

            int iCount = 0;
            try
            {
                iCount = colRoles.Count;
            }
            catch (Exception)
            {
                // assume this to be an IIS giving an access denial error on the virtual site and hence return as true
                return true;
            }
            SPRole spRole;
            for (int i = 0; i < iCount; i++)
            {
                spRole = colRoles[i];
                string strName = spRole.Name;
                if(! this.htRoles.ContainsKey(strName) )
                    this.htRoles.Add(strName, strName);
            }

            return true;
        }

        private bool GetGroupsFromWeb(SPWeb site)
        {
            SPGroupCollection colgrps = site.SiteGroups;
            int iCount = 0;
            try
            {
                iCount = colgrps.Count;
            }
            catch (Exception)
            {
                // assume this to be an IIS giving an access denial error on the virtual site and hence return as true
                return true;
            }
            SPGroup grp;
            for (int i = 0; i < iCount; i++)
            {
                grp = colgrps[i];
                string strName = grp.Name;
                if( ! htGroups.ContainsKey(strName) )
                    this.htGroups.Add(strName, strName);
            }

            return true;
        }

        private bool GetUsersFromWeb(SPWeb site)
        {
            SPUserCollection colUsers = site.AllUsers;

            int iNoOfUsers = 0;
            try
            {
                iNoOfUsers = colUsers.Count;
            }
            catch (Exception)
            {
                // assume this to be an IIS giving an access denial error on the virtual site and hence return as true
                return true;
            }
            SPUser spUser;
            for (int i = 0; i < iNoOfUsers; i++)
            {
                spUser = colUsers[i];
                string strName = spUser.Name;
                string strLoginName = spUser.LoginName;
                // The first occurrence of a login wins, so a later web with a different display
                // name for the same login does not change the stored name.
                if (!this.htUsers.ContainsKey(strLoginName))
                    this.htUsers.Add(strLoginName, strName);
            }
            return true;
        }
        #endregion

        public string GetGroupsAndUsers()
        {
            string strGroupsAndUserNames = null;
            SPGlobalAdmin oGlobalAdmin = new SPGlobalAdmin();
            SPVirtualServerCollection vSC = oGlobalAdmin.VirtualServers;
            SPVirtualServer vS;
            int iNumVirtualDirs = vSC.Count;
            for (int i = 0; i < iNumVirtualDirs; i++)
            {
                vS = vSC[i];
                // Servers that are not extended, or that need or are undergoing an upgrade, are
                // skipped without being scanned.
                if (SPVirtualServerState.NeedExtend == vS.State ||
                    SPVirtualServerState.NeedUpgrade == vS.State ||
                    SPVirtualServerState.Upgrading == vS.State)
                {
                    continue;
                }
                if (false == this.GetGroupAndRolesFromVirtualServers(vS))
                    continue;
            }

            // The single byte is decoded through ASCII into a one-character string that is placed
            // between entries, never before the first one.
            byte[] separator = { 0x12 }; // NOT A TYPO
            char[] chars = new char[System.Text.Encoding.ASCII.GetCharCount(separator, 0, separator.Length)];
            System.Text.Encoding.ASCII.GetChars(separator, 0, separator.Length, chars, 0);
            string strSeparator = new string(chars);

            StringBuilder sbGroupsAndUsers = new StringBuilder();
            string strOutStuff;

            // Hash table order is unspecified, so entries within each section can come out in any
            // order between runs.
            foreach (string strGroupName in this.htGroups.Values)
            {
                strOutStuff = string.Format("G{0}", strGroupName);
                if (sbGroupsAndUsers.Length > 0)
                    sbGroupsAndUsers.Append(strSeparator);
                sbGroupsAndUsers.Append(strOutStuff);
            }

            // Roles use the same G prefix as groups, so the output does not distinguish them, and
            // a name that is both a group and a role appears twice.
            foreach (string strRoleName in this.htRoles.Values)
            {
                strOutStuff = string.Format("G{0}", strRoleName);
                if (sbGroupsAndUsers.Length > 0)
                    sbGroupsAndUsers.Append(strSeparator);
                sbGroupsAndUsers.Append(strOutStuff);
            }

            Hashtable htAlreadyIncludedUsers = new Hashtable();
            foreach (System.Collections.DictionaryEntry de in this.htUsers)
            {
                string strName = de.Value.ToString();
                string strLoginName = de.Key.ToString();
                // Logins are deduplicated here by their uppercase form, so two keys differing only
                // in case yield one entry.
                if (htAlreadyIncludedUsers.ContainsKey(strLoginName.ToUpper()))
                    continue;
                htAlreadyIncludedUsers.Add(strLoginName.ToUpper(), strLoginName);
                if (strName.Length != 0 && strName.CompareTo(strLoginName) != 0)
                    strOutStuff = string.Format("U{0} \"{1}\"", strLoginName, strName);
                else
                    strOutStuff = string.Format("U{0}", strLoginName);
                if (sbGroupsAndUsers.Length > 0)
                    sbGroupsAndUsers.Append(strSeparator);
                sbGroupsAndUsers.Append(strOutStuff);
            }

            // If nothing was collected, the result is an empty string rather than null.
            strGroupsAndUserNames = sbGroupsAndUsers.ToString();
            return strGroupsAndUserNames;
        }
    }
}
