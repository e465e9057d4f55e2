/*
 * Checks whether the current Windows user and the service accounts tied to a configured instance
 * hold the rights the program needs: local administrator, SharePoint farm and site administration,
 * content database ownership, a writable registry key, and read-write access to two folders whose
 * paths come from the registry. CheckPermissions runs the checks in a fixed order and appends a
 * code to the caller's list for each failure. Every folder check goes through
 * IsFullPermissionToFolderAccess, which reads the job results and event log directories from
 * registry keys for the instance named by the static m_sFocus, then walks each folder's ACL.
 * SharePoint queries run inside RunWithElevatedPrivileges delegates that write their outcome into
 * captured local flags. Errors are logged to the console and become false.
 */
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.SharePoint.Administration;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Threading;
using Microsoft.SharePoint;
using System.DirectoryServices;
using CVSPUtilsNamespace;


namespace QualeRel
{
    /// <summary>
    /// Instances hold no state of their own; every instance reads and writes the one static
    /// m_sFocus.
    /// </summary>
    class RALNEREXPermissionCheck
    {
        /// <summary>
        /// Static, so one instance name is shared by all objects. It forms the WMI service name
        /// "GxCVD(&lt;instance&gt;)" and the path segment after Galaxy in the registry lookups.
        /// </summary>
        static string m_sFocus = "Instance001";

        public RALNEREXPermissionCheck()
        {
        }

        /// <summary>
        /// Overwrites the static instance name, so building one object with an argument retargets
        /// every other object, including ones later built with the parameterless constructor.
        /// </summary>
        public RALNEREXPermissionCheck(string instance_number)
        {
            m_sFocus = instance_number;
        }

        /// <summary>
        /// Always returns true; the outcome is in checkResult, which gains one code per failed
        /// check. The list is never cleared, so a list reused across calls accumulates codes. An
        /// empty list after the call means every check passed. isDB set to true skips only the site
        /// administrator check. Every other check runs whatever the earlier ones returned.
        /// </summary>
        public bool CheckPermissions(ref List<int> checkResult, bool isDB = false)
        {
            string curUsername = WindowsIdentity.GetCurrent().Name;
            
            //if not localAdmin, result add 0
            if(!IsLocalAdmin())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.Local);
            }

            //if not Farm Admin, result add 1
            if(!IsFarmAdmin())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.Farm);
            }
            
            //if no permission in registry HKEY_CURRENT_USER/Software/PelveVel Systems/, result add 3
            if(!IsFullPermissionToRegistryKey())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.Registrykey);
            }

            // The instance service's logon account must have read and write access to both the job
            // results folder and the event log folder.
            if(!CheckFolderAcessSimpanaAccount())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.StagingFolder);
            }
            
            //if not DB Owner, result add 2
            if(!IsDBOwner(curUsername))
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.Sql);
            }
            // Checks the logon account of each SQL Server Agent found on the farm's database
            // servers against the same two folders.
            if(!CheckSharePointSQLServerAccount())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.SQLAccountStagingFolder);
            }
            
            if(!isDB)
            {
                //if the site Administrator is not the current User, result add 4
                if(!IsUserSiteAdmin(curUsername))
                {
                    checkResult.Add((int)RALNEREXPermissionCheckType.Siteadmin);
                }
            }

            // Same folder test, for the account the SharePoint Timer service runs as.
            if(!CheckFolderAcessSPTimerAccount())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.SPTimerAccount);
            }
            
            // Same folder test, for the identity of each web application's application pool.
            if(!GetAndCheckAccessForAppPoolAccount())
            {
                checkResult.Add((int)RALNEREXPermissionCheckType.SPAppPoolAccount);
            }

            return true;
        }

        /// <summary>
        /// Enumerates every Win32_Service through WMI and takes the logon account (startname) of
        /// the first one named "GxCVD(&lt;m_sFocus&gt;)", compared without regard to case. Returns
        /// empty when no such service exists. A service running as LocalSystem is reported as the
        /// current process's domain and user name, so the later ACL and group lookups get an
        /// account name rather than that keyword.
        /// </summary>
        public string GetSimpanaUser()
        {
            string sUsername = string.Empty;
            ManagementObjectSearcher query = null;
            ObjectQuery oq = new SelectQuery("Win32_Service");
            using (query = new ManagementObjectSearcher(oq))
            {
                string sServiceName = "GxCVD(" + m_sFocus + ")";
                foreach (ManagementObject envVar in query.Get())
                {
                    string servicename = envVar["Name"].ToString();
                    if (string.Compare(servicename, sServiceName, true) == 0)
                    {
                        sUsername = envVar["startname"].ToString();
                        break;
                    }
                }
            }
            if (sUsername == "LocalSystem")
                sUsername = Environment.UserDomainName + "\\" + Environment.UserName;
            return sUsername;
        }

        /// <summary>
        /// Both directories must pass. Both checks run even when the first fails, so each one logs
        /// its own message. An empty path read from the registry makes Directory.GetAccessControl
        /// throw, and CheckFolderAccess turns that into false.
        /// </summary>
        public bool IsFullPermissionToFolderAccess(string susername)
        {
            bool bRet = false;
            string sJOBRESULTSDIR = GetJobResultsDir();
            bool bRetJobResultsDir = CheckFolderAccess(susername, sJOBRESULTSDIR);

            string sLOGDIR = GetLogDir();
            bool bRetEventLogDir = CheckFolderAccess(susername, sLOGDIR);
            bRet = (bRetJobResultsDir && bRetEventLogDir);

            return bRet;
        }

        /// <summary>
        /// Tests membership in this machine's Administrators group through the WinNT ADSI provider.
        /// Each member's short name is prefixed with the current process's domain before a
        /// case-insensitive compare, so with process domain CORP a member "svc" matches "CORP\svc".
        /// Any failure is logged and returns false.
        /// </summary>
        public bool IsDomainAdmin(string username)
        {
            bool bRet = false;

            try
            {
                // get local admin group members here     
                string computerName = Environment.MachineName;
                DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + computerName + "/Administrators");
                object members = localMachine.Invoke("Members", null);
                foreach (object groupMember in (System.Collections.IEnumerable)members)
                {
                    DirectoryEntry member = new DirectoryEntry(groupMember);
                    if (string.Compare(Environment.UserDomainName + "\\" + member.Name, username, true) == 0)
                    {
                        bRet = true;
                        break;
                    }
                }        
            }
            catch (Exception ex)
            {
                bRet = false;
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Tests the current process token for the built-in Administrators role; both handlers log
        /// and return false.
        /// </summary>
        public bool IsLocalAdmin()
        {
            bool bRet = false;
            try
            {
                WindowsIdentity wi = WindowsIdentity.GetCurrent();
                WindowsPrincipal wp = new WindowsPrincipal(wi);
                bRet = wp.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (System.UnauthorizedAccessException ex)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
                bRet = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Succeeds only if the instance service's logon account is in the "Farm Administrators"
        /// group. The group is read from the first web of the first site collection of the Central
        /// Administration web application. The current user's name appears only in log messages.
        /// The elevated delegate writes bRet through the closure, and bRet stays false when Central
        /// Administration cannot be reached. Login names are compared ignoring case, so the service
        /// lookup's form must match SharePoint's LoginName apart from case.
        /// </summary>
        public bool IsFarmAdmin()
        {
            SPSecurity.CodeToRunElevated cree = null;
            bool bRet = false;

            string CurrentUser = WindowsIdentity.GetCurrent().Name;
            string sLoginName = GetSimpanaUser();
            // An empty name means the service was not found; returning here avoids running the
            // elevated block at all.
            if (sLoginName == string.Empty)
            {
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, "failed to get login username");
                return false;
            }
            try
            {
                if (cree == null)
                    cree = new SPSecurity.CodeToRunElevated(delegate
                    {
                        bool bAccessFarm = false;
                        try
                        {
                            SPAdministrationWebApplication spwa = SPAdministrationWebApplication.Local;
                            if (spwa != null)
                            {
                                bAccessFarm = true;
                            }
                            else
                                Console.WriteLine("{0} -- User:{1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, CurrentUser);
                            
                        }
                        catch
                        {
                            bRet = false;
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, CurrentUser);
                        }
                        if (bAccessFarm)
                        {
                            //first get farm administrator group
                            SPGroup farmGroup = SPAdministrationWebApplication.Local.Sites[0].AllWebs[0].SiteGroups["Farm Administrators"];
                            foreach (SPUser userinGroup in farmGroup.Users)
                            {
                                string uname = userinGroup.LoginName;
                                if (string.Compare(uname, sLoginName, true) == 0)
                                {
                                    //check if the username equals to the login account of simpana instance
                                    bRet = true;
                                    break;
                                }
                            }
                        }
                    });
                SPSecurity.RunWithElevatedPrivileges(cree);
            }
            catch (Exception ex)
            {
                bRet = false;
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Opens the vendor key under HKEY_CURRENT_USER for writing. A security exception from that
        /// open lands in the handler and gives false.
        /// </summary>
        public static bool IsFullPermissionToRegistryKey()
        {
            bool bRet = false;
            try
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\PelveVel Systems", true);
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Walks the folder's access rules, explicit and inherited, in the order they are stored.
        /// The first Deny rule, or Allow rule granting read and write (the rights that
        /// AssignFolderAccess grants), that names the user or a group the user belongs to decides the result.
        /// Because of this, an earlier Allow rule wins over a later Deny rule. If no rule matches,
        /// the result is false.
        /// </summary>
        public bool CheckFolderAccess(string username, string path)
        {
            bool bRet = false;
            try
            {
                // Passing true, true returns explicit and inherited rules, with each identity
                // translated to an NTAccount name in DOMAIN\name form so it can be compared with
                // the username string.
                AuthorizationRuleCollection authRules = Directory.GetAccessControl(path).GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                foreach (FileSystemAccessRule rule in authRules)
                {
                    // A direct match needs the full account name, ignoring case. "DOMAIN\svc" does
                    // not match a plain "svc".
                    if (rule.IdentityReference.Value.Equals(username, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            bRet = false;
                            break;
                        }
                        else if (rule.AccessControlType == AccessControlType.Allow && (rule.FileSystemRights & (FileSystemRights.Read | FileSystemRights.Write)) == (FileSystemRights.Read | FileSystemRights.Write))
                        {
                            bRet = true;
                            break;
                        }
                    }

                    // The group test runs for every rule, including one that named the user
                    // directly without deciding. It queries the account store, so each rule costs
                    // one lookup. A lookup exception reaches the outer handler and fails the whole
                    // folder.
                    if (IsInGroup(username, rule.IdentityReference.ToString()))
                    {
                        if (rule.AccessControlType == AccessControlType.Deny)
                        {
                            bRet = false;
                            break;
                        }
                        else if (rule.AccessControlType == AccessControlType.Allow && (rule.FileSystemRights & (FileSystemRights.Read | FileSystemRights.Write)) == (FileSystemRights.Read | FileSystemRights.Write))
                        {
                            bRet = true;
                            break;
                        }
                    }
                }
                if (!bRet)
                {
                    Console.WriteLine("user:{0},doesnt have permissions to access : {1}", username, path);
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                Console.WriteLine("{0} -- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Starts true and turns false if any site collection's root web lacks the user among its
        /// site administrators, if a web application's sites cannot be enumerated, or if the
        /// content service is unreachable. The loops do not stop at the first failure, so every
        /// non-admin site is logged. With no site collections, the result stays true.
        /// </summary>
        public bool IsUserSiteAdmin(string username)
        {
            bool bRet = true;
            string sMHname = string.Empty;
            bool bcheckifadmin = false;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(delegate
                {
                    bool bAccessFarm = false;
                    SPWebService service = null;
                    try
                    {
                        service = SPWebService.ContentService;
                        if (service != null)
                        {
                            bAccessFarm = true;
                        }
                        else
                        {
                            bRet = false;
                            Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                        }
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                    }
                    if (bAccessFarm)
                    {
                        service = SPWebService.ContentService;
                        SPWebApplicationCollection webApps = service.WebApplications;
                        foreach (SPWebApplication webApp in webApps)
                        {
                            SPSiteCollection siteCollections = webApp.Sites;
                            try
                            {
                                foreach (SPSite site in siteCollections)
                                {
                                    string strSiteURL = site.Url;
                                    SPWeb web = site.RootWeb;
                                    SPUser thisUser = web.EnsureUser(username);
                                    bcheckifadmin = false;

                                    foreach (SPUser su in web.SiteAdministrators)
                                    {
                                        // Ordinal, case-sensitive comparison; both sides come from
                                        // SharePoint user records.
                                        bcheckifadmin = su.LoginName.Equals(thisUser.LoginName);
                                        if (bcheckifadmin)
                                        {
                                            break;
                                        }
                                    }
                                    if (!bcheckifadmin)
                                    {
                                        bRet = false;
                                        Console.WriteLine("current user {0} is not admin of {1}", username, strSiteURL);
                                    }
                                }
                            }
                            catch
                            {
                                // An exception anywhere in this web application's site loop skips
                                // its remaining sites and marks the result false. The next web
                                // application is still checked.
                                Console.WriteLine("Access Denied - {0}", webApp);
                                bRet = false;
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                string sMessage = ex.Message;
                sMessage = sMessage.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sMHname, sMessage);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Same WMI lookup and LocalSystem substitution as the instance service lookup, for the
        /// fixed service name SPTimerV4.
        /// </summary>
        public string GetSharePointTimerAccount()
        {
            string sUsername = string.Empty;
            ManagementObjectSearcher query = null;
            ObjectQuery oq = new SelectQuery("Win32_Service");
            using (query = new ManagementObjectSearcher(oq))
            {
                string sServiceName = "SPTimerV4";
                foreach (ManagementObject envVar in query.Get())
                {
                    string servicename = envVar["Name"].ToString();
                    if (string.Compare(servicename, sServiceName, true) == 0)
                    {
                        sUsername = envVar["startname"].ToString();
                        break;
                    }
                }
            }
            if (sUsername == "LocalSystem")
                sUsername = Environment.UserDomainName + "\\" + Environment.UserName;
            return sUsername;
        }
        
        /// <summary>
        /// Checks each web application's application pool identity against both folders. bRet is
        /// overwritten for each web application, so bcheck latches any failure. Combining the two
        /// after the elevated block gives false when any pool fails or when the content service was
        /// unreachable. Example: pools A pass, B fail, C pass leaves bRet true and bcheck false, so
        /// the result is false. With no web applications, the result is true.
        /// </summary>
        public bool GetAndCheckAccessForAppPoolAccount()
        {
            bool bRet = true;
            string sMHname = string.Empty;
            bool bcheck = true;
            string sUserName = WindowsIdentity.GetCurrent().Name;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(delegate
                {
                    bool bAccessFarm = false;
                    SPWebService service = null;
                    try
                    {
                        service = SPWebService.ContentService;
                        if (service != null)
                        {
                            bAccessFarm = true;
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
                    if (bAccessFarm)
                    {
                        service = SPWebService.ContentService;
                        SPWebApplicationCollection webApps = service.WebApplications;
                        foreach (SPWebApplication webApp in webApps)
                        {
                            SPApplicationPool appPool = webApp.ApplicationPool;
                            // The pool account as configured in SharePoint, passed straight to the
                            // folder ACL checks.
                            string strAccessId = appPool.Username;
                            bRet = IsFullPermissionToFolderAccess(strAccessId);
                            if (!bRet)
                            {
                                bcheck = false;
                            }
                        }
                    }
                }));
                bRet = bcheck && bRet;
            }
            catch (Exception ex)
            {
                string sMessage = ex.Message;
                sMessage = sMessage.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sMHname, sMessage);
                bRet = false;
            }

            return bRet;
        }
        
        public bool CheckFolderAcessSPTimerAccount()
        {
            bool bRet = false;
            // An empty name from the WMI lookup still goes through the folder checks.
            string strTimerServiceName = GetSharePointTimerAccount();
            bRet = IsFullPermissionToFolderAccess(strTimerServiceName);

            return bRet;
        }
        
        public bool CheckFolderAcessSimpanaAccount()
        {
            bool bRet = false;
            // The logon account of the "GxCVD(<m_sFocus>)" service, LocalSystem already replaced
            // by the process user.
            string strLoginName = GetSimpanaUser();
            bRet = IsFullPermissionToFolderAccess(strLoginName);

            return bRet;
        }

        /// <summary>
        /// IS_ROLEMEMBER with no principal argument tests the login that each content database's
        /// connection string uses, not the username argument, which appears only in log messages.
        /// This method runs without elevation. Every content database of every web application must
        /// report db_owner; the first that does not ends both loops with false. With no web
        /// applications or databases, the initial false is returned.
        /// </summary>
        public bool IsDBOwner(string username)
        {
            bool bRet = false;
            string sMHname = string.Empty;
            try
            {
                bool bAccessFarm = false;
                //check if the currentUser is Database Owner or not
                try
                {
                    SPWebService service = SPWebService.ContentService;
                    if (service != null)
                    {
                        bAccessFarm = true;
                    }
                    else
                        Console.WriteLine("{0} -- User :{1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                }
                catch
                {
                    bRet = false;
                    Console.WriteLine("{0} -- User - {1} cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name, username);
                }
                if (bAccessFarm)
                {
                    SPWebService service = SPWebService.ContentService;
                    SPWebApplicationCollection webApps = service.WebApplications;
                    SPFarm thisfarm = SPFarm.Local;
                    foreach (SPWebApplication webApp in webApps)
                    {
                        foreach (SPContentDatabase db in webApp.ContentDatabases)
                        {
                            int result = 0;
                            // Records the web application name so the catch block can say which
                            // one failed.
                            sMHname = webApp.Name;
                            SqlConnection conn = new SqlConnection(db.DatabaseConnectionString.ToString());
                            conn.Open();
                            // USE switches to the content database. Closing brackets in its name
                            // are doubled so the bracketed identifier stays intact: a database
                            // named a]b becomes [a]]b]. The batch returns 1 or 0 as one scalar.
                            string sqlCmd = "USE [" + db.Name.Replace("]", "]]") + "] DECLARE @MyVar int IF IS_ROLEMEMBER ('db_owner') = 1 SET @MyVar = 1 " +
                            "  else SET @MyVar = 0 \n SELECT @MyVar;";
                            using (SqlCommand cmd = new SqlCommand(sqlCmd, conn))
                            {
                                result = (int)cmd.ExecuteScalar();
                                if (result == 1)
                                    bRet = true;
                                else
                                {
                                    bRet = false;
                                    break;
                                }
                                    
                            }
                        }
                        // Carries a database failure out of the web application loop as well.
                        if(!bRet)
                        {
                            break;
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                string sMessage = ex.Message;
                sMessage = sMessage.Replace("\r\n", " ");
                Console.WriteLine("{0} -- {1} : {2}", System.Reflection.MethodBase.GetCurrentMethod().Name, sMHname, sMessage);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// For each SQL database service instance on each farm server, reads the SQL Server Agent
        /// logon account from that server's registry through xp_regread. That account is then
        /// checked against the two folders resolved on this machine. The first database of the
        /// instance only supplies a connection string; instances without a database are skipped.
        /// bcheck latches any failure across instances. bRet starts false, so the result is false
        /// if no instance gets checked.
        /// </summary>
        public bool CheckSharePointSQLServerAccount()
        {
            SPFarm thisfarm = null;
            bool bRet = false;
            string sServerName = string.Empty;
            bool bcheck = true;
            try
            {
                SPSecurity.RunWithElevatedPrivileges(new SPSecurity.CodeToRunElevated(delegate
                {
                    thisfarm = SPFarm.Local;
                    bool bAccessFarm = false;
                    //first to get local farm
                    try
                    {
                        thisfarm = SPFarm.Local;
                        if (thisfarm != null)
                            bAccessFarm = true;
                        else
                            Console.WriteLine("{0} -- Current User cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                    catch
                    {
                        bRet = false;
                        Console.WriteLine("{0} -- Current User cannot access the Farm", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                    if (bAccessFarm)
                    {
                        foreach (SPServer lclServer in SPFarm.Local.Servers)
                        {
                            foreach (SPServiceInstance serviceInstnc in lclServer.ServiceInstances)
                            {
                                if (serviceInstnc is SPDatabaseServiceInstance)
                                {
                                    string sSQLServerID = string.Empty;
                                    SPDatabaseServiceInstance serInstEventLog = serviceInstnc as SPDatabaseServiceInstance;
                                    sServerName = lclServer.DisplayName + "\\" + serInstEventLog.Instance;
                                    SPDatabase DBInstEventLog = null;
                                    foreach (SPDatabase db in serInstEventLog.Databases)
                                    {
                                        DBInstEventLog = db;
                                        break;
                                    }
                                    if (DBInstEventLog != null)
                                    {
                                        SqlConnection sconn = new SqlConnection(DBInstEventLog.DatabaseConnectionString.ToString());
                                        sconn.Open();
                                        string sAgentServiceIdentityCommand = string.Empty;
                                        // A blank instance name means the default instance, whose
                                        // Agent service key is SQLSERVERAGENT. A named instance
                                        // uses SQLAgent$<instance>: instance SHAREPOINT reads
                                        // SQLAgent$SHAREPOINT. Single quotes in the name are
                                        // doubled so the T-SQL string literal stays closed.
                                        if (string.IsNullOrEmpty(serInstEventLog.Instance))
                                        {
                                            sAgentServiceIdentityCommand = "DECLARE @sn NVARCHAR(128) EXEC master.dbo.xp_regread " +
                                            "'HKEY_LOCAL_MACHINE'," +
                                            "'SYSTEM\\CurrentControlSet\\services\\SQLSERVERAGENT'," +
                                            "'ObjectName',@sn OUTPUT " +
                                            "\n SELECT @sn;";
                                        }
                                        else
                                        sAgentServiceIdentityCommand = "DECLARE @sn NVARCHAR(128) EXEC master.dbo.xp_regread " +
                                            "'HKEY_LOCAL_MACHINE'," +
                                            "'SYSTEM\\CurrentControlSet\\services\\SQLAgent$" + serInstEventLog.Instance.Replace("'", "''") + "'," +
                                            "'ObjectName',@sn OUTPUT " +
                                            "\n SELECT @sn;";
                                        using (SqlCommand cmdEvent = new SqlCommand(sAgentServiceIdentityCommand, sconn))
                                        {
                                            // The Agent service's ObjectName value is its logon
                                            // account, which becomes the user tested against both
                                            // folders.
                                            sSQLServerID = (string)cmdEvent.ExecuteScalar();
                                            bRet = IsFullPermissionToFolderAccess(sSQLServerID);
                                            if (!bRet)
                                                bcheck = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }));
                // As in the application pool check, bRet holds only the last instance's result, so
                // bcheck is needed to keep earlier failures.
                bRet = bcheck && bRet;
            }
            catch (Exception ex)
            {
                string sMHname = ex.Message;
                sMHname = sMHname.Replace("\r\n", " ");
                Console.WriteLine("{0} : {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, sMHname);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Reads dJOBRESULTSDIR from the first machine subkey. For the default instance the path is
        /// SOFTWARE\PelveVel Systems\Galaxy\Instance001\Machines\&lt;first subkey&gt;. If the key
        /// is missing or has no subkey, the result is empty, as for a missing value.
        /// </summary>
        public string GetJobResultsDir()
        {
            RegistryKey regkey;
            string key = string.Empty;
            string value = string.Empty;
            string serverName = string.Empty;

            key = string.Format("SOFTWARE\\PelveVel Systems\\Galaxy\\{0}\\Machines", m_sFocus);

            //Open the base registry key for reading
            regkey = CVSPUtils.OpenRegistryKey(key);
            if (regkey == null || regkey.SubKeyCount == 0)
                return value;

            //Get the subkey names from the open registry key
            //This will represent the server name, as that is how the Simpana
            //installer writes the registry key values.
            serverName = regkey.GetSubKeyNames()[0];

            //Construct and open the key component
            key = key + "\\" + serverName;
            value = CVSPUtils.GetRegistryValue(key, "dJOBRESULTSDIR");

            return value;
        }

        /// <summary>
        /// Reads dEVLOGDIR from the instance's EventManager key by path. Unlike GetJobResultsDir,
        /// no machine subkey is involved.
        /// </summary>
        public string GetLogDir()
        {
            RegistryKey regkey;
            string key = string.Empty;
            string value = string.Empty;
            string serverName = string.Empty;

            key = string.Format("SOFTWARE\\PelveVel Systems\\Galaxy\\{0}\\EventManager", m_sFocus);

            //Open the base registry key for reading
            regkey = CVSPUtils.OpenRegistryKey(key);

            value = CVSPUtils.GetRegistryValue(key, "dEVLOGDIR");

            return value;
        }

        /// <summary>
        /// Chooses the account store by whether the user string contains this machine's name.
        /// "SRV01\svc" on SRV01 is searched among local accounts; anything else is resolved in the
        /// domain. The Contains test is case-sensitive and matches the name anywhere in the string.
        /// </summary>
        private bool IsInGroup(string user, string group)
        {
            PrincipalContext principalContext = null;
            if (user.Contains(Environment.MachineName))
            {
                using (var ctx = new PrincipalContext(ContextType.Machine))
                using (var userPrincipal = new UserPrincipal(ctx) { SamAccountName = user })
                using (var searcher = new PrincipalSearcher(userPrincipal))
                using (var principal = searcher.FindOne() as UserPrincipal)
                {
                    // SamAccountName is set to the whole user string, machine prefix included. The
                    // result is false when the search finds no user.
                    return principal != null && principal.IsMemberOf(ctx, IdentityType.SamAccountName, group);
                }
            }
            else
            {
                principalContext = new PrincipalContext(ContextType.Domain);
                UserPrincipal u = UserPrincipal.FindByIdentity(principalContext, user);
                var userUPN = u.UserPrincipalName;
                // Building a WindowsIdentity from a UPN performs an S4U logon, which needs a
                // Kerberos domain. IsInRole then tests the groups in that token, including nested
                // ones.
                using (WindowsIdentity windowsIdentity = new WindowsIdentity(userUPN))
                {
                    WindowsPrincipal windowsPrincipal = new WindowsPrincipal(windowsIdentity);
                    return windowsPrincipal.IsInRole(group);
                }
            }
        }
    }
}
