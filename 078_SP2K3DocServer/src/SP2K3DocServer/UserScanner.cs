using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Security.Principal;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using SPDocInterface;

namespace SP2K3DocServer
{
    /// <summary>
    /// The fixed GUID keeps the COM identity of this class stable, so COM clients bound to it keep
    /// resolving it; changing it breaks them.
    /// </summary>
    [GuidAttribute("1E5ED137-CA2C-420b-A1F3-CE67CE4138C3")]
    public class UserScanner : IUserScanner
    {
        #region Constructors and Destructors



        /// <summary>
        /// Each of the three tables is keyed by name (groups, roles) or login name (users), so a
        /// name seen on several sites is stored once.
        /// </summary>
        public UserScanner()
        {
            //  If member collections are not initialized, then
            //  we'll end up with multiple copies of the same data because
            //  we re-use this class multiple times - only want one copy of the data.
            this.htGroups = new Hashtable();
            this.htRoles = new Hashtable();
            this.htUsers = new Hashtable();
        }



        #endregion
        #region Public methods



        /// <summary>
        /// Returns one string of records separated by the 0x12 byte: groups and roles as
        /// "G&lt;name&gt;", users as "U&lt;login&gt;" or "U&lt;login&gt; \"&lt;display&gt;\"". An
        /// empty string means nothing was found.
        /// </summary>
        public string GetGroupsAndUsers()
        {            
             string mystr = "";

            // get list of web applications to follow

            SPGlobalAdmin globalAdmin = new SPGlobalAdmin();

            SPVirtualServerCollection vss = globalAdmin.VirtualServers;
            
            // iterate thru all sites to get groups and roles

            for (int i = 0, j = vss.Count; i < j; i++)
            {
                SPVirtualServer vS = vss[i];

                // Web applications being unprovisioned, deleted or upgraded are skipped, because
                // reading their sites during those states is not dependable.
                if ( vS.State != SPVirtualServerState.Unprovisioning &&
                     vS.State != SPVirtualServerState.Deleting &&
                     vS.State != SPVirtualServerState.Upgrading )
                    GetGroupAndRolesFromVirtualServers (vS);
            }
            
            // The separator is a control byte rather than a comma or space because names and
            // display names may contain ordinary punctuation and spaces.
            byte [] aByteRecdSeparator = {0x12 }; // Record separator ACSII value
            char [] achRecdSeparator = new char[System.Text.Encoding.ASCII.GetCharCount(aByteRecdSeparator, 0, aByteRecdSeparator.Length)];

            System.Text.Encoding.ASCII.GetChars(aByteRecdSeparator, 0, aByteRecdSeparator.Length, achRecdSeparator, 0);

            string recdSeparator = new string(achRecdSeparator); // Record separator char string

            StringBuilder sbGroupsNUsers = new StringBuilder();

            //
            //  Add all the SP Groups
            //
            foreach (string szKey in htGroups.Values)
            {
                string szGroupNamePrefix = String.Format("G{0}", szKey);

                // A separator goes before every record but the first, so the output never begins
                // or ends with one. Example: groups A and B give "GA", 0x12, "GB".
                if (sbGroupsNUsers.Length > 0)
                    sbGroupsNUsers.Append(recdSeparator);

                sbGroupsNUsers.Append(szGroupNamePrefix);
            }

            //
            //  Add all the SP Roles
            //
            foreach (string szKey in htRoles.Values)
            {
                // Roles get the same "G" prefix as groups, so a consumer cannot tell them apart,
                // and a role and group with the same name appear twice.
                string szGroupNamePrefix = String.Format("G{0}", szKey);

                if (sbGroupsNUsers.Length > 0)
                    sbGroupsNUsers.Append(recdSeparator);

                sbGroupsNUsers.Append(szGroupNamePrefix);
            }       

            //
            //  Now add all the users
            //  We may have more than one user instance that resolves to
            //  a single user.  Ex: we have users with different cases in
            //  the user name.  We need to filter out duplicates.
            //
            {
                // Upper-cased login names are the keys here, so "DOMAIN\bob" and "domain\BOB" give
                // one record; the first one met in the table wins, and the table's order is not
                // fixed.
                Hashtable htUniqueUsers = new Hashtable();
                
                foreach (DictionaryEntry de in htUsers)
                {
                    string szDisplayName  = de.Value.ToString();
                    string szUserLoginName = de.Key.ToString();

                    //  Make sure we have unique users
                    //  NOTE: apparently there can be users with the same
                    //  login name but with a different case in the user name.
                    if (htUniqueUsers.ContainsKey( szUserLoginName.ToUpper() ) == false)
                    {
                        htUniqueUsers.Add( szUserLoginName.ToUpper(), szUserLoginName);

                        // Display name is added only when it is non-empty and differs from the
                        // login name exactly, by case-sensitive comparison.
                        if (szDisplayName.Length > 0 && szDisplayName.CompareTo(szUserLoginName) != 0)
                        {
                            // Add both displayname and username

                            szUserLoginName = String.Format("U{0} \"{1}\"", szUserLoginName, szDisplayName);
                        }
                        else
                        {
                            szUserLoginName = String.Format("U{0}", szUserLoginName);
                        }                        
                        
                        if (sbGroupsNUsers.Length > 0)
                            sbGroupsNUsers.Append(recdSeparator);

                        sbGroupsNUsers.Append(szUserLoginName);
                    }
                }
            }     

            mystr = sbGroupsNUsers.ToString();    

            return mystr;
        }


        #endregion
        #region Helper methods
        /// <summary>
        /// Returns false only for a null argument. A web application whose site count throws is
        /// skipped as if it had no sites and still returns true.
        /// </summary>
        private Boolean GetGroupAndRolesFromVirtualServers(SPVirtualServer vS)
        {
            if (vS == null)
            {
                return false;
            }

            int i, j;

            SPSiteCollection vsSites = vS.Sites;

            int vsSitesCount = 0;
            
            try
            {
                vsSitesCount = vsSites.Count;
            }

            catch (Exception ex)
            {
                //for some reason throw exception on sites without any content database
                return true;
            }

            for (i = 0, j = vsSitesCount; i < j; i++)
            {
                SPSite site = vsSites[i];

                // Each root web and its site are disposed in the finally block, so a throw from one
                // of the three readers does not leave them open; such an exception still escapes to
                // the caller.
                SPWeb rootWeb = null;

                try
                {
                    rootWeb = site.OpenWeb();

                    GetRolesFromWeb(rootWeb);

                    GetGroupsFromWeb(rootWeb);

                    GetUsersFromWeb(rootWeb);
                }
                finally
                {
                    if (rootWeb != null)
                        rootWeb.Dispose();
                    site.Dispose();
                }
            }

            return true;
        }

        private Boolean GetRolesFromWeb(SPWeb site)
        {
            // The Count read is wrapped because the collection can throw on access; a failure
            // counts as no roles and the web is skipped without an error.
            SPRoleCollection siteRoles = site.Roles;

            int FileCounter, FileCount;

            int siteRolesCount = 0;

            try
            {
                siteRolesCount = siteRoles.Count;
            }

            catch (Exception ex)
            {
                return true;
            }

            SPRole siteRole;

            for (FileCounter = 0, FileCount = siteRolesCount; FileCounter < FileCount; FileCounter++)
            {
                siteRole = siteRoles[FileCounter];

                string szName = siteRole.Name;

                if (htRoles.ContainsKey(szName) == false)
                {
                    htRoles.Add(szName, szName);
                }
            }

            return true;
        }

        private Boolean GetGroupsFromWeb(SPWeb site)
        {
            SPGroupCollection siteGroups = site.SiteGroups;
            int FileCounter, FileCount;

            int siteGroupsCount = 0;

            try
            {
                siteGroupsCount = siteGroups.Count;
            }

            catch (Exception ex)
            {
                return true;
            }

            SPGroup siteGroup;

            for (FileCounter = 0, FileCount = siteGroupsCount; FileCounter < FileCount; FileCounter++)
            {
                siteGroup = siteGroups[FileCounter];
                string szName = siteGroup.Name;

                if (htGroups.ContainsKey(szName) == false)
                {
                    htGroups.Add(szName, szName);
                }
            }

            return true;
        }

        private Boolean GetUsersFromWeb(SPWeb site)
        {
            SPUserCollection siteUsers = site.AllUsers;
            int FileCounter, FileCount;

            int siteUsersCount = 0;

            try
            {
                siteUsersCount = siteUsers.Count;
            }

            catch (Exception ex)
            {
                return true;
            }

            SPUser siteUser;

            for (FileCounter = 0, FileCount = siteUsersCount; FileCounter < FileCount; FileCounter++)
            {
                siteUser = siteUsers[FileCounter];
                string szName      = siteUser.Name;
                string szLoginName = siteUser.LoginName;

                // The first display name seen for a login name is kept; later sites cannot replace
                // it.
                if (htUsers.ContainsKey(szLoginName) == false)
                {
                    htUsers.Add(szLoginName, szName);
                }
            }            

            return true;
        } 

        #endregion
        #region Private Members



        private Hashtable htGroups;
		private Hashtable htRoles;
		private Hashtable htUsers;



        #endregion
    }
}
