/*
 * Grants the rights that a set of failed permission checks reported as missing, mostly to the
 * current Windows account and in some cases to service accounts. AssignPermissions walks the
 * caller's list of RALNEREXPermissionCheckType values, sends each one to one Assign method, and
 * takes the ones that succeed out of the list. The Assign methods act on SharePoint (the farm
 * administrators group, site collection administrators and the db_owner role in content
 * databases), on the local Administrators group, on a registry key's access list, and on two
 * folders whose paths come from the spcheck field. Several of them run under
 * SPSecurity.RunWithElevatedPrivileges, and the folder grant is reused for the SQL Agent, timer
 * and application pool accounts. Most Assign methods catch exceptions, write a console line and
 * return false.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SqlClient;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using System.Runtime.ExceptionServices;

namespace QualeRel
{
    /// <summary>
    /// Holds no state of its own besides spcheck, which supplies folder paths, account names and
    /// folder-permission checks. Each Assign method can be called on its own, and AssignPermissions
    /// links them to check results.
    /// </summary>
    class RALNEREXPermissionAssign
    {
        /// <summary>
        /// Each entry in checkresult is a RALNEREXPermissionCheckType value. Entries that get
        /// resolved are taken out of the caller's list, so the ref list keeps only what is still
        /// unresolved. An empty list returns true and changes nothing.
        /// </summary>
        public bool AssignPermissions(ref List<int> checkresult, bool isDB = false)
        {
            // Starts true and is AND-ed with each case's outcome after every flag, so one failing
            // case makes the whole call return false.
            bool bRet = true;
            if (checkresult.Count == 0)
            {
                bRet = true;
            }
            else
            {
                bool bIncRet = true;
                // This is the name of the process's Windows identity. The Local, Sql, Registrykey,
                // StagingFolder and Siteadmin grants all go to this account, while the Farm and
                // service-account cases look up their own account names.
                String welmelixUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

                //Creater a list of result flags, which are now resolved and can be removed from the main flag list
                List<int> CheckedList = new List<int>();

                // Resolved flags are collected in CheckedList and removed only after this loop,
                // because removing from checkresult while enumerating it would throw
                // InvalidOperationException.
                foreach (int flag in checkresult)
                {
                    // A value that matches no case falls through the switch and stays in
                    // checkresult.
                    switch ((RALNEREXPermissionCheckType)flag)
                    {
                        case RALNEREXPermissionCheckType.Farm:
                            // The farm grant takes no argument, because AssignFarmAdmin reads its
                            // account name from spcheck rather than using welmelixUser.
                            if (AssignFarmAdmin())
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.Farm);
                                bIncRet = true;
                            }
                            else
                                bIncRet = false;
                            break;

                        case RALNEREXPermissionCheckType.Local:
                            if (AssignLocalAdmin(welmelixUser))
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.Local);
                                bIncRet = true;
                            }
                            else
                                bIncRet = false;
                            break;

                        case RALNEREXPermissionCheckType.Sql:
                            // Adds welmelixUser as db_owner in the content databases whose
                            // connection user is not already db_owner.
                            if (AssignDBOwner(welmelixUser))
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.Sql);
                                bIncRet = true;
                            }
                            else
                                bIncRet = false;
                            break;

                        case RALNEREXPermissionCheckType.Registrykey:
                            if (AssignRegistryPermissions(welmelixUser))
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.Registrykey);
                                bIncRet = true;
                            }
                            else
                                bIncRet = false;
                            break;

                        case RALNEREXPermissionCheckType.StagingFolder:
                            // Grants welmelixUser rights on both the job results folder and the
                            // log folder.
                            if (AssignFolderAccess(welmelixUser))
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.StagingFolder);
                                bIncRet = true;
                            }
                            else
                                bIncRet = false;
                            break;
                        case RALNEREXPermissionCheckType.Siteadmin:
                            // When isDB is true the site administrator grant is skipped and the
                            // Siteadmin flag stays in the list, so the caller sees it as still
                            // unresolved.
                            if (!isDB)
                            {
                                if (AssignSiteAdmin(welmelixUser))
                                {
                                    CheckedList.Add((int)RALNEREXPermissionCheckType.Siteadmin);
                                    bIncRet = true;
                                }
                                else
                                    bIncRet = false;
                            }
                            break;
                        case RALNEREXPermissionCheckType.SQLAccountStagingFolder:
                            // If this fails, bIncRet is still set to true, so the flag stays in
                            // the list but the call does not return false for it.
                            if (AssignAccessToSqlUserAccount())
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.SQLAccountStagingFolder);
                                bIncRet = true;
                            }
                            else

                                bIncRet = true;
                            break;

                        case RALNEREXPermissionCheckType.SPTimerAccount:
                            if (AssignAccessToSPTimerAccount())
                            {
                                CheckedList.Add((int)RALNEREXPermissionCheckType.SPTimerAccount);
                            }
                            //On fail do not return fail. condition remains untouched.
                            else
                                bIncRet = true;
                            break;

                        case RALNEREXPermissionCheckType.SPAppPoolAccount:
                            // Only the list is updated in this case; bIncRet is not assigned.
                            if (AssignAccessToAppPoolAccounts())
                                CheckedList.Add((int)RALNEREXPermissionCheckType.SPAppPoolAccount);
                            break;
                    }

                    // Each assign needs to succeed. bIncRet is initialized at true.  
                    // It becomes false only if an assign returns false
                    bRet &= bIncRet;
                }

                // Each success added one entry, and List.Remove takes out one matching occurrence
                // per call. A flag listed twice and resolved twice is therefore removed twice.
                foreach (int item in CheckedList)
                {
                    checkresult.Remove(item);
                }
            }

            return bRet;
        }

        public bool AssignRegistryPermissions(String username)
        {
            bool bRet = false;
            try
            {
                // The true argument opens the key for writing, because the changed access list is
                // written back to the same key.
                using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PelveVel Systems", true))
                {
                    RegistrySecurity rSecurity = subkey.GetAccessControl();
                    // This rule is added to the key's current access list, which is written back.
                    // ContainerInherit carries the rule down to subkeys. If the key is missing,
                    // subkey is null and the resulting exception makes the method return false.
                    rSecurity.AddAccessRule(new RegistryAccessRule(username, RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                    // Without this write-back the new rule exists only in the in-memory
                    // RegistrySecurity object.
                    subkey.SetAccessControl(rSecurity);

                    bRet = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Works like AssignLocalAdmin, but on the Administrators group of the domain named by
        /// Environment.UserDomainName instead of the local machine.
        /// </summary>
        public bool AssignDomaindmin(String username)
        {
            bool bRet = false;
            try
            {
                String Domain = System.Environment.UserDomainName;
                using (PrincipalContext dContext = new PrincipalContext(ContextType.Domain, Domain))
                {
                    // FindByIdentity returns null when no group matches. Reading Members then
                    // throws, and the catch turns that into false.
                    GroupPrincipal adminGroup = GroupPrincipal.FindByIdentity(dContext, "Administrators");

                    // Membership is checked first, so an account that is already a member leads
                    // straight to success with no Save.
                    if (!adminGroup.Members.Contains(dContext, IdentityType.SamAccountName, username))
                    {
                        adminGroup.Members.Add(dContext, IdentityType.SamAccountName, username);
                        adminGroup.Save();
                    }
                    adminGroup.Dispose();
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Puts username in the Administrators group of this machine and returns true if the
        /// account was already a member or was added. Any failure in finding the group, checking
        /// membership or saving is caught and returns false.
        /// </summary>
        public bool AssignLocalAdmin(String username)
        {
            bool bRet = false;
            try
            {
                String Machine = System.Environment.MachineName;
                // ContextType.Machine with the machine name targets the local account store, not
                // the domain.
                using (PrincipalContext dContext = new PrincipalContext(ContextType.Machine, Machine))
                {
                    GroupPrincipal adminGroup = GroupPrincipal.FindByIdentity(dContext, "Administrators");

                    if (!adminGroup.Members.Contains(dContext, IdentityType.SamAccountName, username))
                    {
                        adminGroup.Members.Add(dContext, IdentityType.SamAccountName, username);
                        adminGroup.Save();
                    }
                    adminGroup.Dispose();
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Goes through every content database of every web application and makes username a
        /// db_owner where the connection's own user is not one yet. Returns true only when at least
        /// one sp_addrolemember call runs; any exception aborts the remaining databases.
        /// </summary>
        public bool AssignDBOwner(String username)
        {
            bool bRet = false;
            // Holds the web application being processed, so the catch can name it in its message.
            string sWebAppName = String.Empty;
            try
            {
                // An exception not caught by the inner try propagates out of the delegate to the
                // outer catch of this method.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    bool bContinue = false;
                    SPWebService service = null;
                    // Reading ContentService serves as the farm-access check. A null result or an
                    // exception leaves bContinue false, and the method returns with bRet still
                    // false.
                    try
                    {
                        //Check if the user has access to the Farm
                        service = SPWebService.ContentService;
                        
                        if (service != null)
                        {
                            bContinue = true;   
                        }
                        else
                            Console.WriteLine("{0} -- User :{1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                    }

                    if (bContinue)
                    {
                        service = SPWebService.ContentService;
                        SPWebApplicationCollection webApps = service.WebApplications;
                        SPFarm farm = SPFarm.Local;

                        foreach (SPWebApplication webApp in webApps)
                        {
                            foreach (SPContentDatabase contentDB in webApp.ContentDatabases)
                            {
                                int result = 0;
                                sWebAppName = webApp.Name;

                                // The connection is opened here. The using statement below owns it
                                // and closes it, including when continue skips to the next
                                // database.
                                SqlConnection connection = new SqlConnection(contentDB.DatabaseConnectionString.ToString());
                                connection.Open();

                                // Wraps the database name in brackets and doubles any ] inside it,
                                // so a name like a]b becomes [a]]b]. IS_ROLEMEMBER without a
                                // principal tests the connection's own database user, and the
                                // batch returns 1 for a member and 0 otherwise.
                                String queryString = "USE [" + contentDB.Name.Replace("]", "]]") + "] DECLARE @MyVar int IF IS_ROLEMEMBER ('db_owner') = 1 SET @MyVar = 1   else SET @MyVar = 0 \n SELECT @MyVar;";

                                using (connection)
                                using (SqlCommand cmd = new SqlCommand(queryString, connection))
                                {
                                    result = (int)cmd.ExecuteScalar();

                                    if (result == 1)
                                    {
                                        // The connection's user is already db_owner, so nothing is
                                        // added and bRet is not changed for this database.
                                        continue;
                                    }

                                    // The account name is passed as the @username parameter rather
                                    // than pasted into the SQL text.
                                    queryString = "USE [" + contentDB.Name.Replace("]", "]]") + "] EXEC sp_addrolemember N'db_owner', @username";

                                    using (SqlCommand cmd2 = new SqlCommand(queryString, connection))
                                    {
                                        cmd2.Parameters.AddWithValue("@username", username);
                                        cmd2.ExecuteNonQuery();
                                        bRet = true;
                                    }
                                }
                            }

                        }
                    }
                });
            }
            catch (Exception e)
            {
                string stack = e.Message;
                // Removes line breaks so the SQL error message prints on one console line.
                stack = stack.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sWebAppName, stack);

                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Grants username read, write, append and attribute rights, first on the job results
        /// folder and then on the log folder. If the first grant throws, the second is never
        /// attempted and the method returns false.
        /// </summary>
        public bool AssignFolderAccess(String username)
        {
            bool bRet = false;

            try
            {
                String stagingFolder = spcheck.GetJobResultsDir();
                String logsDir = spcheck.GetLogDir();
                DirectoryInfo sInfo = new DirectoryInfo(stagingFolder);

                DirectorySecurity sSecurity = sInfo.GetAccessControl();
                // This constructor sets no inheritance flags, so the rule covers the folder object
                // itself and is not passed on to the files and subfolders inside it.
                sSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Read | FileSystemRights.Write | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, AccessControlType.Allow));
                sInfo.SetAccessControl(sSecurity);

                sInfo = new DirectoryInfo(logsDir);

                sSecurity = sInfo.GetAccessControl();
                sSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Read | FileSystemRights.Write | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, AccessControlType.Allow));
                sInfo.SetAccessControl(sSecurity);

                bRet = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Adds the account named by spcheck to the Farm Administrators group of Central
        /// Administration. Returns false if the administration application cannot be reached or if
        /// the group update throws.
        /// </summary>
        public bool AssignFarmAdmin()
        {
            bool bRet = false;
            // The name is read before elevation, so the lookup runs in the caller's own context.
            string sUserName = spcheck.GetSimpanaUser();

            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    bool bContinue = false;
                    SPAdministrationWebApplication adminWebSite = null;
                    try
                    {
                        //Check if the user has access to the Farm
                        adminWebSite = SPAdministrationWebApplication.Local;
                        // A null or throwing SPAdministrationWebApplication.Local ends the method
                        // with bRet false and the group unchanged.
                        if (adminWebSite != null)
                        {
                            bContinue = true;
                        }
                        else
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, sUserName);
                    }
                    catch
                    {
                        bRet = false;

                        Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, sUserName);
                    }

                    if (bContinue)
                    {
                        // A second, nested elevation wraps the group edit, after the outer check
                        // has confirmed that the administration application is reachable.
                        SPSecurity.RunWithElevatedPrivileges(delegate()
                        {
                            // The group is taken from the first web of the first site collection
                            // of the Central Administration application.
                            SPGroup farmAdminGp = SPAdministrationWebApplication.Local.Sites[0].AllWebs[0].SiteGroups["Farm Administrators"];
                            // GetSPUser searches the groups of every web in the farm. A user
                            // object it finds is added directly; otherwise the group gets the bare
                            // login name with empty email, display name and notes.
                            SPUser farmUser = GetSPUser(sUserName);
                            if (farmUser != null)
                            {
                                farmAdminGp.AddUser(farmUser);
                            }
                            else
                            {
                                farmAdminGp.AddUser(sUserName, "", "", "");
                            }

                            // Update saves the membership change. Without it, the group stays
                            // unchanged.
                            farmAdminGp.Update();
                            bRet = true;
                        });
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Makes username a site collection administrator on the root web of each site collection
        /// in each web application. It stops at the first site collection where the check after the
        /// change comes back false.
        /// </summary>
        public bool AssignSiteAdmin(String username)
        {
            bool bRet = false;
            String sUrl = String.Empty;
            bool bcheckifadmin = false;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    bool bContinue = false;
                    SPWebService service = null;
                    try
                    {
                        //Check if the user has access to the Farm
                        service = SPWebService.ContentService;
                        if (service != null)
                        {
                            bContinue = true;
                        }
                        else
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                    }

                    if (bContinue)
                    {
                        service = SPWebService.ContentService;
                        SPWebApplicationCollection webApps = service.WebApplications;

                        foreach (SPWebApplication webApp in webApps)
                        {
                            SPSiteCollection allSites = webApp.Sites;

                            foreach (SPSite site in allSites)
                            using (site)
                            {
                                SPWeb web = site.RootWeb;
                                // EnsureUser resolves the login and adds it to the site's users
                                // when it is missing. This gives the login name used in the
                                // comparison and in the grant below.
                                SPUser s_user = web.EnsureUser(username);

                                bcheckifadmin = false;

                                // Checks the current site administrators for an exact,
                                // case-sensitive login-name match with s_user.
                                foreach (SPUser admin in web.SiteAdministrators)
                                {
                                    bcheckifadmin = admin.LoginName.Equals(s_user.LoginName);
                                    if (bcheckifadmin)
                                        break;
                                }

                                if (!bcheckifadmin)
                                {
                                    // Unsafe updates are switched on only around the writes that
                                    // follow and switched off again afterwards.
                                    web.AllowUnsafeUpdates = true;
                                    web.AllUsers.Add(s_user.LoginName, "", "", "");
                                    // The user is fetched again from SiteUsers before IsSiteAdmin
                                    // is set and saved with Update.
                                    s_user = web.SiteUsers[s_user.LoginName];
                                    s_user.IsSiteAdmin = true;
                                    s_user.Update();
                                    web.AllowUnsafeUpdates = false;
                                }
                                
                                // bRet comes from web.CurrentUser, not from s_user. A false value
                                // ends this site loop and, through the check below, the web
                                // application loop too.
                                bRet = web.CurrentUser.IsSiteAdmin;
                                if (!bRet)
                                    break;
                            }
                            if (!bRet)
                                break;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                string stack = e.Message;
                stack = stack.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sUrl, stack);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// For each database service instance in the farm, reads the logon account of that SQL
        /// Server's Agent service and grants it the folder rights through AssignFolderAccess. The
        /// result is the outcome of the last grant attempted, or false when the farm is unreachable
        /// or an exception occurs.
        /// </summary>
        public bool AssignAccessToSqlUserAccount()
        {
            bool bRet = false;
            string sServerName = string.Empty;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    // SPFarm.Local is read again inside the try, so a failure while reading it is
                    // logged rather than escaping.
                    SPFarm thisfarm = SPFarm.Local;
                    bool bContinue = false;
                    try
                    {
                        //Check if the user has access to the Farm
                        thisfarm = SPFarm.Local;
                        if (thisfarm != null)
                        {
                            bContinue = true;
                        }
                        else
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, sServerName);
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- Current User cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }

                    if (bContinue)
                    {
                        foreach (SPServer dbServer in SPFarm.Local.Servers)
                        {
                            foreach (SPServiceInstance dbInst in dbServer.ServiceInstances)
                            {
                                // Only database service instances are used; other services on each
                                // server are skipped.
                                if (dbInst is SPDatabaseServiceInstance)
                                {
                                    String userName = string.Empty;
                                    SPDatabaseServiceInstance db = dbInst as SPDatabaseServiceInstance;
                                    sServerName = dbServer.DisplayName + @"\" + db.Instance;
                                    SPDatabase dbEntry = null;

                                    // Only the first database registered with the instance is
                                    // needed, just to get a connection string that reaches that
                                    // SQL Server.
                                    foreach (SPDatabase database in db.Databases)
                                    {
                                        dbEntry = database;
                                        break;
                                    }

                                    if (dbEntry != null)
                                    {
                                        SqlConnection connection = new SqlConnection(dbEntry.DatabaseConnectionString.ToString());
                                        connection.Open();
                                        String queryString = string.Empty; ;
                                        
                                        // An empty instance name means the default instance, whose
                                        // Agent service key is SQLSERVERAGENT. A named instance
                                        // uses SQLAgent$ plus its name, with single quotes doubled
                                        // to fit the T-SQL string literal.
                                        if(string.IsNullOrEmpty(db.Instance))
                                        {
                                            // xp_regread reads the service's ObjectName value, its
                                            // logon account, from the registry of the SQL Server
                                            // machine, not from the machine running this code.
                                            queryString = "DECLARE @sn NVARCHAR(128) EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE','SYSTEM\\CurrentControlSet\\services\\SQLSERVERAGENT','ObjectName',@sn OUTPUT \n SELECT @sn;";
                                        }
                                        else
                                            queryString = "DECLARE @sn NVARCHAR(128) EXEC master.dbo.xp_regread 'HKEY_LOCAL_MACHINE','SYSTEM\\CurrentControlSet\\services\\SQLAgent$" + db.Instance.Replace("'", "''") + "','ObjectName',@sn OUTPUT \n SELECT @sn;";

                                        using (connection)
                                        using (SqlCommand cmd = new SqlCommand(queryString, connection))
                                        {
                                            userName = (string)cmd.ExecuteScalar();

                                            // The account name read from the SQL Server registry
                                            // is passed straight to AssignFolderAccess.
                                            bRet = AssignFolderAccess(userName);

                                            // A failed grant stops the scan of this server's
                                            // remaining service instances.
                                            if (!bRet)
                                                break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                string stack = e.Message;
                stack = stack.Replace("\r\n", " ");
                Console.WriteLine("{0} : {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, stack);

                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Grants the folder rights to the account that spcheck.GetSharePointTimerAccount returns.
        /// An exception from that lookup is not caught in this method.
        /// </summary>
        public bool AssignAccessToSPTimerAccount()
        {
            bool bRet = false;
            string userName = string.Empty;

            userName = spcheck.GetSharePointTimerAccount();

            bRet = AssignFolderAccess(userName);

            return bRet;
        }

        /// <summary>
        /// For each web application, asks spcheck whether its application pool account already has
        /// full access to the folders, and grants the folder rights when it does not. A failed
        /// grant is only written to the console and does not change bRet.
        /// </summary>
        public bool AssignAccessToAppPoolAccounts()
        {
            bool bRet = true;
            string sServerName = string.Empty;
            bool bIsFarmAccess = false;
            bool bcheck = true;
            // This name appears only in the console messages when the farm cannot be reached.
            string sUserName = WindowsIdentity.GetCurrent().Name;

            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    //Check if the user has access to the Farm
                    bIsFarmAccess = false;

                    SPWebService service = null;
                    try
                    {
                        //Check if the user has access to the Farm
                        service = SPWebService.ContentService;
                        // Unlike the other methods, this one sets bRet to false explicitly,
                        // because bRet starts true here.
                        if (service != null)
                        {
                            bIsFarmAccess = true;
                        }
                        else
                        {
                            bRet = false;
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, sUserName);
                        }
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, sUserName);
                    }


                    if (bIsFarmAccess)
                    {
                        service = SPWebService.ContentService;
                        SPWebApplicationCollection webApps = service.WebApplications;

                        foreach (SPWebApplication webApp in webApps)
                        {
                            // The pool's Username is the account the web application runs under,
                            // and that account is what gets checked and granted.
                            SPApplicationPool appPool = webApp.ApplicationPool;
                            String username = appPool.Username;

                            // bRet is overwritten by the check for each web application in turn.
                            bRet = spcheck.IsFullPermissionToFolderAccess(username);

                            if (!bRet)
                            {
                                bcheck = AssignFolderAccess(username);
                                if (!bcheck)
                                    Console.WriteLine("Failed to Assign Folder Access to user :{0}", username);
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                string stack = e.Message;
                stack = stack.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sServerName, stack);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Searches the groups of every web in every site collection of the local farm for a user
        /// whose login matches loginname, ignoring case. Returns null when there is no match or
        /// when the search throws.
        /// </summary>
        public SPUser GetSPUser(String loginname)
        {
            SPUser spUser = null;
            try
            {
                // Starts from the web services of the local farm and walks down through web
                // applications, site collections and webs.
                SPWebServiceCollection webservicecollection = new SPWebServiceCollection(SPFarm.Local);

                foreach (SPWebService mywebservice in webservicecollection)
                {
                    foreach (SPWebApplication mywebapp in mywebservice.WebApplications)
                    {
                        foreach (SPSite mysite in mywebapp.Sites)
                        using (mysite)
                        {
                            foreach (SPWeb myWeb in mysite.AllWebs)
                            using (myWeb)
                            {
                                SPGroupCollection mygroups = myWeb.Groups;
                                foreach (SPGroup mygroup in mygroups)
                                {
                                    foreach (SPUser user in mygroup.Users)
                                    {
                                        String userlogin = user.LoginName.ToString();
                                        if (String.Compare(userlogin, loginname, true) == 0)
                                        {
                                            spUser = user;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                spUser = null;
            }

            return spUser;
        }

        /// <summary>
        /// Created with each instance and used by the Assign methods for folder paths, account
        /// names and folder-permission checks.
        /// </summary>
        private RALNEREXPermissionCheck spcheck = new RALNEREXPermissionCheck();
    }
}
