using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DM2WebDB;
using DM2WebLib.Utils;
using DM2ContentIndexingDataContract;
using System.IO;
using DM2WebLib.DM2Cache;
using System.Linq;
using DM2ContentIndexingMsg;

namespace DM2WebDB
{
    /// <summary>
    /// dmSecurity ---- Data access layer to retrieve security
    /// information from Database.
    /// </summary>
    public class dmSecurity: dbBase, dmInterface.IdmSecurity
    {

        /// <summary>
        /// Shared across all instances, this guards the creation of the per-user login lock
        /// objects.
        /// </summary>
        public static object LoginLockObj = new object();

        public enum Columns_GetProviders
        {
            id = 0,
            domainName,
            hostName,
            description,
            login,
            password,
            flags,
            enabled,
            serviceType,
            modified,
            useSecureLdap,
            port,
            resourceId,
        }

        public enum Columns_GetUsersByUserGuid
        {
            UserGuid = 0,
            id,
            UserName,
        }

        public enum Columns_GetADUserLogin
        {
            commcellNumber = 0,
            clientId,
            clientName,
            appTypeId,
            subclientId,
            isPrimary,
            isSecondary,
        }

        /// <summary>
        /// These values are the capability ids passed to the login and analytics lookups. The
        /// analytics site modes map onto 13 and 25.
        /// </summary>
        public enum UsersCapability
        {
            EV_ANY_CAPABILITY = 0,
            EV_SCHEDULE_ADMIN = 1,
            EV_BROWSE = 13,
            FAST_ENDUSER_SEARCH_CAPABILITY = 24,
            FAST_COMPLIANCE_SEARCH_CAPABILITY = 25,
        }

        public enum Columns_UMDSProviders
        {
            id = 0,
            domainName = 1,
            hostName = 2,
            description = 3,
            login = 4
        }

        public enum Columns_UMUsers
        {
            id = 0,
            name = 1,
            description = 2,
            login = 3,
            password = 4,
            email = 5,
            datePasswordSet = 6,
            dateExpires = 7,
            policy = 8,
            enabled = 9,
            flags = 10,
            modified = 11,
            pVer = 12,
            Pager = 13,
            lastLogInTime = 14,
            credSetTime = 15,
            umDSproviderId = 16,
            userGuid = 17,
            origUserGuid = 18,
            origCCId = 19,
        }

        /// <summary>
        /// Columns_APP_GUID: output enum for the stored proc, 
        /// umspGetCommcellGuidsFromAppGuid
        /// </summary>
        public enum Columns_APP_GUID
        {
            GUID = 0,
            name,
            status
        }

        public enum OutColumns_GetUserInfoFromDNName
        {
            userGuid = 0,
            login = 1,
            domainName = 2,
        }


        public dmSecurity()
        {
        }

        /// <summary>
        /// This copies every key from the given dbBase so the new instance uses the same settings
        /// as the source.
        /// </summary>
        public dmSecurity(dbBase db)
        {
            foreach (string key in db.dmKeys())
            {
                this[key] = db[key];
            }
        }


        public bool CanUserManageAnnotation(string userGuid)
        {
            return new DorneNia.csSecurity(this).CanUserManageAnnotation(userGuid);
        }

        public bool IsValidGalaxyUser(string userId, string userPswd, int localeId, ref int id,
                                      ref string userGuid, ref string errorString, ref int errorCode)
        {
            return new DorneNia.csSecurity(this).IsValidGalaxyUser(userId, userPswd, localeId, ref id,
                                                                   ref userGuid, ref errorString, ref errorCode);
        }


        /// <summary>
        /// </summary>
        /// <param name="userGuid">
        /// 
        ///  use one of the below three combinations for the required
        ///  parameters:
        /// 
        /// a) username, domainName
        /// b) username, domainName, groupList
        /// c) userGuid only
        /// 
        ///  set isDominoLogin to true if external authentication
        ///  is Lotus Notes. If so pass "" for groupList and domainName.
        ///  
        /// </param>
        public DataTable GetADUserLogin(string username, string domainName, string groupList, int capability,
                                        bool isDominoLogin, ref long bitMaskCapability, string userGuid,string email, ref int userId)
        {

            //
            // Mitigate the deadlock issue on EVSEARCH table to some extent so that
            // logins for the same user are serialized, not overlapped. Multiple users
            // continue to interleave for login and database queries issues are minimized 
            // to some extent. More improvements are possible at the stored procedure level.
            //
            object lockobj = null;

            string DeadLockKeyName = string.IsNullOrEmpty(domainName) ? username :  string.Format("{0}\\{1}", domainName,username);
            lockobj = DM2WebLib.DM2Cache.CacheImpl.Get( "galaxy_sec_avoid_deadlock", DeadLockKeyName);

            // Creating the per-user lock object is guarded by the shared LoginLockObj, so two
            // first-time logins cannot each add their own object to the cache.
            if( lockobj == null)
            {
                lock( LoginLockObj)
                {
                    lockobj = DM2WebLib.DM2Cache.CacheImpl.Get("galaxy_sec_avoid_deadlock");

                    if (lockobj == null)
                    {
                        DM2WebLib.DM2Cache.CacheImpl.AddToCustomEntity("galaxy_sec_avoid_deadlock", lockobj = new object(), DeadLockKeyName);
                    }
                }
            }

            // The stored-procedure call runs under the per-user object. Logins for one user run
            // one at a time, while different users still proceed in parallel.
            lock (lockobj)
            {
                return new DorneNia.csSecurity(this).GetADUserLogin(username, domainName, groupList, capability, isDominoLogin, ref bitMaskCapability, userGuid,email, ref userId);
            }

    }

        public DataTable GetClientId_ADUserLogin(DataTable dtADUserLogin)
        {
            string[] uniqueColumnName = new string[] { Columns_GetADUserLogin.clientId.ToString() };

            DataView view = dtADUserLogin.DefaultView;
            // ToTable with distinct set to true returns each clientId once, across all rows of the
            // login table.
            return view.ToTable(true, uniqueColumnName);
        }

        public DataTable GetAppTypeId_ADUserLogin(DataTable dtADUserLogin, String clientId)
        {
            string[] uniqueColumnName = new string[] { Columns_GetADUserLogin.appTypeId.ToString() };

            DataView view = dtADUserLogin.DefaultView;
            // Setting RowFilter changes the shared DefaultView of the passed table, and the filter
            // stays in place after this method returns.
            view.RowFilter = Columns_GetADUserLogin.clientId.ToString() + " = " + clientId;
            return view.ToTable(true, uniqueColumnName);
        }

        public DataTable GetSubClientId_ADUserLogin(DataTable dtADUserLogin, String clientId, String appTypeId)
        {
            string[] uniqueColumnName = new string[] { Columns_GetADUserLogin.subclientId.ToString() };

            DataView view = dtADUserLogin.DefaultView;
            // Both values are inserted into the filter unquoted, so they are compared as numbers.
            // Non-numeric input makes the filter expression fail.
            view.RowFilter = Columns_GetADUserLogin.clientId.ToString() + " = " + clientId + " and " + Columns_GetADUserLogin.appTypeId.ToString() + " = " + appTypeId;
            return view.ToTable(true, uniqueColumnName);
        }



        public DataTable GetProviders()
        {
            return new DorneNia.csSecurity(this).GetProviders();
        }


        /// <summary>
        /// To add entries in user management database (UMS) when user logins using the Active Directory or 
        /// Domino credential.
        /// </summary>
        /// <param name="userGuid">Unique User Guid</param>
        /// <param name="userName">UserName</param>
        /// <param name="login">Login name of the user</param>
        /// <returns></returns>
        public int createUser(string userGuid, string userName, string login)
        {
            return new DorneNia.csSecurity(this).createUser(userGuid, userName, login);
        }



        /// <summary>
        /// Get User IDs for the given list of user names
        /// </summary>
        /// <param name="userNames">List of user names.</param>
        /// <param name="userGuids">List of user guids.</param>
        /// <returns>DataTable whose Rows are user IDs.</returns>
        public DataTable GetUserIdForUsers(List<string> userNames, List<string> userGuids)
        {
            // A null is returned when both lists are null or empty. With at least one non-empty
            // list, the database is queried.
            if ((userNames != null && userNames.Count > 0) || (userGuids != null && userGuids.Count > 0)) // Check for parameter validity.
            {
                return new DorneNia.csSecurity(this).GetUsers(userNames, userGuids);
            }

            return null;
        }

        public int GetCommCellNumber()
        {
            return new DorneNia.csSecurity(this).GetCommCellNumber();
        }

        // ========================================================================
        //
        //  Given a provider name, find the data row corresponding to it
        //
        // ========================================================================
        public DataRow[] GetProvider(string providerName)
        {
            // The full provider list is fetched each time, and the domain name is matched in
            // memory.
            DataTable dt = this.GetProviders();
            // Single quotes are doubled so the provider name is read as one string literal in the
            // DataTable filter expression.
            string filter = String.Format("{0}='{1}'",
                                           Columns_GetProviders.domainName.ToString(),
                                           providerName.Replace("'", "''")    // for security
                                         );

            return dt.Select(filter);
        }

        public Boolean AddUserGUID(string userName, string canonicalName, ref string userGUID, ref string errorStr)
        {
            return new DorneNia.csSecurity(this).AddUserGUID(userName, canonicalName, ref userGUID, ref errorStr);
        }

        public GetAllUserAndGroupListResp getDiscoveryComplianceUsersAndGroups(GetAllUserAndGroupListReq userAndGroupsReq)
        {
            GetAllUserAndGroupListResp response = new GetAllUserAndGroupListResp();

            DorneNia.csSecurity csSecurity = new DorneNia.csSecurity(this);
            response = (GetAllUserAndGroupListResp)csSecurity.getDiscoveryComplianceUsersAndGroups(userAndGroupsReq);

            return response;
        }

        public string getGroupsForUserAndServiceType(string userGuid, out int serviceType)
        {
            string groupList = string.Empty;

            // The out parameter is set to zero first, so every return path leaves it defined even
            // when the dataset is null or empty.
            serviceType = 0;
            DataSet ds = new DorneNia.csSecurity().getGroupsForUser(userGuid);

            DataTable dtGroups = null;

            if (ds != null && ds.Tables.Count > 0)
            {
                DataTable service;
                dtGroups = ds.Tables[0];

                if (ds != null && ds.Tables.Count > 1)
                    service = ds.Tables[1];
                else
                    service = null;

                if (dtGroups != null && dtGroups.Rows.Count > 0)
                {

                    // This is a performance hack.. 
                    // Most customers will have user as part of PC or domain group.. In such case we dont need get group name
                    // with CommCell Data.
                    //Suppose if user guid does not have group membership from commcell, then system will use the commcell connection below
                    // to collect group name and then append the guids (which are coming from database, but name from commcell)

                    var rows = dtGroups.Select();
                    // Each group row's name is mapped to its CommCell group guid, and the results
                    // are joined with semicolons. Rows whose name lookup returns empty contribute
                    // an empty value.
                    groupList = StringUtil.ToSemiColonSepValue(rows,drow=>GetCommCellGroupGuid(Convert.ToString(drow["name"])));
                }

                if (service != null && service.Rows.Count > 0)
                {
                    // serviceType is read from the first row of the second table only. A DBNull
                    // there, or a missing table, leaves it at zero.
                    serviceType = service.Rows[0][Columns_GetProviders.serviceType.ToString()] != DBNull.Value ? Convert.ToInt32(service.Rows[0][Columns_GetProviders.serviceType.ToString()]) : 0;
                }
            }

            return groupList;
        }

        public string GetCommCellGroupGuid(string groupName)
        {

            // This starting value is overwritten at 363, so the method never returns the name
            // itself. It returns either the cached guid or whatever the CommCell lookup gives
            // back.
            string retVal =  groupName ;

            #region check in cache

            string cacheKey = string.Format("COMMCELL_GROUP_GUID_BY_NAME_{0}", groupName);
            string groupGUID = Convert.ToString(
                                        CacheImpl.Get(cacheKey, CacheImpl.CacheEntity.CommcellGroup_7_0 )
                                                );
            // Convert.ToString of the cached object yields null when there is no entry.
            // Normalising it to empty lets the IsNullOrEmpty check below decide whether to query.
            groupGUID = groupGUID == null ? string.Empty : groupGUID;//Incase there is no entry in the cache Convert.ToString(Returns null
            retVal = groupGUID;
            // On a cache miss the group name is sent to the CommCell. An empty result is returned
            // as is and is not cached, so a lookup that finds nothing is repeated each time.
            if (string.IsNullOrEmpty(groupGUID))
            {
                #region create a new cache  at commcell login level

                retVal = new DorneNia.csSecurity(this).GetCommCellGroupGuid(groupName);

                if (!string.IsNullOrEmpty(retVal))
                {
                    // The key is removed before it is added so the add replaces any entry that
                    // other code stored in the meantime.
                    CacheImpl.Remove(cacheKey, CacheImpl.CacheEntity.CommcellGroup_7_0);
                    CacheImpl.Add(cacheKey, retVal, CacheImpl.CacheEntity.CommcellGroup_7_0);

                    DM2WebLib.Utils.LogUtil.getLogger().DebugLvl("dmSecurity::GetCommCellGroupGuid", 4,
                           "Added CommCellGroup Guid into Cache:[{0}] for name:[{1}]", retVal, groupName);

                }

                #endregion
            }
            #endregion


            return retVal;
        }

        public DataTable getBrowseClientsContents(string userGuid, int fromTime, int toTime,
                                                  int clientId, int serviceType, string mailBoxOrNFS, int mode)
        {
            return new DorneNia.csSecurity().getBrowseClientsContents(userGuid, 
                                                                    fromTime, 
                                                                    toTime,
                                                                    clientId, 
                                                                    serviceType, 
                                                                    mailBoxOrNFS, 
                                                                    mode);
        }

        public GetBrowseIndexingPathResp getBrowseIndexingPath(GetBrowseIndexingPathReq request)
        {
            // The overload passes an empty format guid.
            return getBrowseIndexingPath(request, String.Empty);
        }

        public GetBrowseIndexingPathResp getBrowseIndexingPath(GetBrowseIndexingPathReq request, string exchFormatGuid)
        {
            // Invoke stored procedure to return Indexign Path and Cloudid for given Request
            object response = new DorneNia.csSecurity().getBrowseIndexingPath(request, exchFormatGuid);
            // A result that is not a GetBrowseIndexingPathResp is returned as null after being
            // logged.
            GetBrowseIndexingPathResp resp = response as GetBrowseIndexingPathResp;

            if (request != null)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getBrowseIndexingPath()", 5,
                    "Received request for File: [{0}] Client: [{1}] ",
                    request.nsfFileOrGUID, request.clientName);
            }
            else
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getBrowseIndexingPath()", 1,
                    "Received NULL request");
            }

            if (resp == null)
            {
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getBrowseIndexingPath()", 1,
                    "Unable to obtain response object of type DM2ContentIndexingDataContract.GetBrowseIndexingPathResp ");
            }

            return resp;
        }

        public AnalyticsGroupResp getGroupForAnalytics(string userGuid, int siteMode,int analyticsReqType)
        {
                        
            DM2WebLib.EvDebugDM2Wrapper log = DM2WebLib.Utils.LogUtil.getLogger();
            DM2ContentIndexingDataContract.AnalyticsGroupResp response = new DM2ContentIndexingDataContract.AnalyticsGroupResp();
            DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getGroupForAnalytics", 5,
                    "Received request for UserGuid : [{0}] SiteMode: [{1}] ",
                     userGuid,siteMode);
            int siteModeId = 0;
            try
            {
                // An empty guid returns error 10202 before any query is made.
                if (string.IsNullOrEmpty(userGuid))
                {
                    response.err = new Error();
                    response.err.errorCode = 10202;
                    response.err.errLogMessage = "Received NULL request for UserGuid";
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getGroupForAnalytics", 1,
                    "Invalid userGuid [{0}]", userGuid);
                    return response;
                }
                // Only site modes 4 and 2 are accepted. They map to the capability ids 13 and 25,
                // the same values as EV_BROWSE and FAST_COMPLIANCE_SEARCH_CAPABILITY. Any other
                // mode returns error 10204 without querying.
                if (siteMode == 4)
                {
                    siteModeId = (int)UsersCapability.EV_BROWSE;
                }
                else if (siteMode == 2)
                {
                    siteModeId = (int)UsersCapability.FAST_COMPLIANCE_SEARCH_CAPABILITY;
                }
                else
                {
                    DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getGroupForAnalytics", 1,
                        "Invalid Sitemode [{0}]", siteMode);
                    response.err = new Error();
                    response.err.errorCode = 10204;
                    response.err.errLogMessage = "Invalid SiteMode";
                    return response;
                }

                if (siteModeId > 0)
                {
                    object res = new DorneNia.csSecurity().getAnalyticsGroups(userGuid, siteModeId, analyticsReqType);
                    AnalyticsGroupResp resp = res as AnalyticsGroupResp;
                    if (resp != null)
                    {
                        response = resp;
                    }
                    else
                    {
                        // A result of the wrong type, or a null result, becomes error 10203 on the
                        // default response rather than a null return.
                        DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:getGroupForAnalytics", 1,
                            "Unable to obtain response object of type DM2ContentIndexingDataContract.AnalyticsGroupResp ");
                        response.err = new Error();
                        response.err.errorCode = 10203;
                        response.err.errLogMessage = "Unable to obtain response object of type DM2ContentIndexingDataContract.AnalyticsGroupResp";
                    }
                }               
            }
            catch (Exception ex)
            {
                log.logException("dmSecurity:getGroupForAnalytics", ex);
                response.err = new Error();
                response.err.errorCode = 1003;
                response.err.errLogMessage = ex.Message;
            }

            return response;
        }

        public static DM2WebDB.dmInterface.IdmSecurity instance()
        {
            return new dmSecurity();
        }
       
        /// <summary>
        /// Each of these helpers fills a single value through GetUserInfo. It returns an empty
        /// string or zero when the user cannot be resolved.
        /// </summary>
        public static string getUserName(string userGuid)
        {
            string userName = string.Empty;
            int userId = 0;

            GetUserInfo(ref userId, ref userGuid, ref userName);

            return userName;

        }
        public static string getUserGuid(string userName)
        {
            string userGuid = string.Empty;
            int userId = 0;

            GetUserInfo(ref userId, ref userGuid, ref userName);
            
            return userGuid;

        }
        public static string getUserGuidFromUserId(int userId)
        {
            string userName = string.Empty;
            string userGuid = string.Empty;

            GetUserInfo(ref userId, ref userGuid, ref userName);

            return userGuid;
        }
        public static int getUserIdFromUserName(string userName)
        {
            string userGuid = string.Empty;
            int userId = 0;

            GetUserInfo(ref userId, ref userGuid, ref userName);

            return userId;
        }
        public static int getUserIdFromUserGuid(string userGuid)
        {
            string userName = string.Empty;
            int userId = 0;

            GetUserInfo(ref userId, ref userGuid, ref userName);

            return userId;
        }
        /// <summary>
        /// This resolves any missing members of the id, guid and name triple from whichever members
        /// are supplied, using the cache first and the CommCell second. It returns true on a cache
        /// hit even though no call is made.
        /// </summary>
        public static bool GetUserInfo(ref int userId, ref string userGuid, ref string userName)
        {

            /*scenario
1) try to get the info from the cache. userGuid is preferred; if it is not passed, it is looked up
  in the cache from userName or userId.
 the user info is cached under the userGuid key, since it is the primary key in the system


2) if the cached info is missing or incomplete, the info is retrieved from the CommCell
3) after API call from call, we are constructing
    a) new list of User information with all three attributes.
    b) putting cache for the new user info
    c) putting cache for userName, userGuid
    d) putting cache for userId, userGuid
 */
           
            object info = null;
            bool callCommCell = true;
            bool bRet = true;
            List<string> userInfo = null;

            // The guid is the cache's primary key. When it is missing, it is resolved first from
            // the name cache and then from the id cache. The name is preferred, and an id of zero
            // or less is ignored.
            if( string.IsNullOrWhiteSpace( userGuid))
            {
                // userguid is preferred. get guid from either id or name
                if( !string.IsNullOrWhiteSpace( userName))
                {
                    userGuid = (string) CacheImpl.Get( string.Format("UserGUID_FOR_{0}",userName), CacheImpl.CacheEntity.UserGUID_7_0);;
                }
                else if (userId > 0)
                {
                    userGuid = (string)CacheImpl.Get(string.Format("UserGUID_FOR_{0}", userId), CacheImpl.CacheEntity.UserGUID_7_0); ;
                }
            }

            // A cached entry is used only when it holds exactly three items, its first item
            // matches the guid case-insensitively, and its second item parses to a positive id.
            // Anything else falls through to the CommCell call, so a partial or stale entry is
            // never returned.
            if( !string.IsNullOrWhiteSpace(userGuid) && (info = CacheImpl.Get(string.Format("USERINFO_FOR_{0}", userGuid), CacheImpl.CacheEntity.UserGUID_7_0)) != null
                )
            {
                userInfo = info as List<string>;
                if( userInfo != null    &&
                    userInfo.Count() == 3 &&
                    userInfo[0].Equals( userGuid, StringComparison.InvariantCultureIgnoreCase) &&
                    Int32.TryParse( userInfo[1].ToString(), out userId)&&
                    userId > 0 
                   )
                {
                    callCommCell = false;
                    userGuid = userInfo[0];
                    userName = userInfo[2];
                }
            }

            if( callCommCell)
            {
                DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
                try
                {
                    bRet = new DorneNia.csSecurity().GetUserInfo(ref userId, ref userGuid, ref userName);

                    // The result is cached only when all three values are present and the id is
                    // positive. An incomplete answer is returned to the caller but never cached,
                    // so the next call queries again.
                    if (bRet && userId > 0 && !string.IsNullOrWhiteSpace(userGuid) && !string.IsNullOrWhiteSpace(userName))
                    {
                        // The list order is guid, id, name, matching the index reads in the cache
                        // check above. Changing it would make every cached entry fail the check,
                        // or return swapped fields.
                        userInfo = new List<string>() { userGuid, userId.ToString(), userName }; // DO NOT CHANGE THE  ORDER WITHOUT CHANGING THE INDEX READS ABOVE

                        logger.DebugLvl("dmClient::GetUserInfo", 1,
                                           "User Information: userId-[{0}],userName-[{1}],userGuid-[{2}] added to cache",
                                           ( object)userId, userName, userGuid);


                        // Three keys are written so a later lookup starting from a name or an id
                        // can find the guid, and from the guid the full record. For example, guid
                        // G, id 42 and name N give USERINFO_FOR_G, UserGUID_FOR_N and
                        // UserGUID_FOR_42.
                        CacheImpl.Add(string.Format("USERINFO_FOR_{0}", userGuid), userInfo, CacheImpl.CacheEntity.UserGUID_7_0);
                        CacheImpl.Add(string.Format("UserGUID_FOR_{0}", userName), userGuid, CacheImpl.CacheEntity.UserGUID_7_0);
                        CacheImpl.Add(string.Format("UserGUID_FOR_{0}", userId), userGuid, CacheImpl.CacheEntity.UserGUID_7_0);

                    }
                    else
                    {
                        logger.DebugLvl("dmClient::GetUserInfo", 2,
                                           "UserInformation is not complete or no match found. Info: userId-[{0}],userName-[{1}],userGuid-[{2}] and returnd value [{3}]",
                                            (object)userId, userName, userGuid, bRet);

                    }
                }
                catch (Exception ex)
                {
                    logger.logException( "dmClient::GetUserInfo", ex);
                    // An exception becomes a false return, and the ref values keep whatever the
                    // call had set before it threw.
                    bRet = false;// so that the return value is returned as false
                }
            }

            return bRet;
        }

        public bool GetProviderIdOfUser(int userId, ref int umDSproviderId)
        {
            bool retVal = false;
            string cacheKey = string.Format("umDSproviderId_For_UserId_{0}", userId);
            object providerId = CacheImpl.Get(cacheKey);
            // A cache hit is trusted as an int. The cache entry is written only after a successful
            // lookup, so a failed lookup is retried on every call.
            if (providerId != null)
            {
                umDSproviderId = (int)providerId;
                return true;
            }

            retVal = new DorneNia.csSecurity(this).GetProviderIdOfUser(userId, ref umDSproviderId);
            if (retVal)
            {
                CacheImpl.Add(cacheKey, umDSproviderId);
            }

            return retVal;
        }

        public UserInfo GetMasterUserCredentialForBrowse()
        {
            UserInfo userInfo = null;
            object res = new DorneNia.csSecurity().GetMasterUserCredentialForBrowse();
            
            // A missing or mistyped result is replaced by an empty UserInfo, so the caller never
            // receives null from this method.
            UserInfo response = res as UserInfo;
            if (response != null)
            {
                userInfo = response;
            }
            else
            {
                userInfo = new UserInfo();
                DM2WebLib.EvDebugHelper.getLogger().DebugLvl("dmSecurity:GetMasterUserCredentialForBrowse()", 1,
                            "Unable to obtain response object of type DM2ContentIndexingDataContract.UserInfo or the response may be null");
            }

            return userInfo;

        }
        public Boolean updateUserCredential(int userId, bool force)
        {
            return new DorneNia.csSecurity().updateUserCredential(userId, force);
        }

        public bool updateUserGuid(string exUserGuid, string newUserGuid)
        {
            try
            {
                return new DorneNia.csSecurity(this).updateUserGuid(exUserGuid, newUserGuid);
            }
            catch(Exception ex)
            {
                LogUtil.getLogger().logException("dmSecurity.updateUserGuid()", ex);
            }

            return false;
        }

        public List<string> GetCanonicalNames( string newCanonicalName, bool includeNewName)
        {
            List<string> oldCanonicalNames = new List<string>();

            string methodName = "dmSecurity:GetCanonicalNames";
            DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();

            try
            {
                logger.DebugLvl(methodName, 5, "Received params: newCanonicalName[{0}],includeNewName : [{1}]", newCanonicalName, includeNewName);

                // Ignore users without CanonicalNameDN.
                if (string.IsNullOrEmpty(newCanonicalName) || newCanonicalName.Trim().Length == 0)
                {
                    logger.DebugLvl(methodName, 2, "The input canonical name is empty.");
                    return oldCanonicalNames;
                }

                // Get list of old canonical names which are map to the new canonical name.
                // result structure :
                //          user_guid | name
                DataTable result = new DorneNia.csSecurity().GetOldCanonicalNames(newCanonicalName);

                // Need to add new CanonicalNames to the first item in the list.
                if (includeNewName)
                {
                    oldCanonicalNames.Add(newCanonicalName);
                }

                if (result != null && result.Rows != null && result.Rows.Count > 0)
                {
                    // Rows whose first column is null or empty are skipped. Values are taken from
                    // column 0, the old name, in the order the table returns them.
                    var names = from DataRow row in result.Rows
                                select new { row = row, Name = row[0] } into e where e.Name != null && e.Name.ToString().Length > 0
                                select e.row[0].ToString();

                    if (names.Count() > 0) oldCanonicalNames.AddRange(names.AsEnumerable());
                }
            }
            catch (Exception ex)
            {
                logger.logException(methodName, ex);
            }

            return oldCanonicalNames;
        }
        /// <summary>
        /// Checks if passed userId/userGuid ia member of AdminGroup 
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool isUserAdmin(int userId,string userGuid)
        {
            // A guid is used only when the id is not positive. If neither gives a positive id, the
            // method answers false without querying.
            if ( userId <= 0 && !string.IsNullOrWhiteSpace(userGuid))
            {
                userId = getUserIdFromUserGuid(userGuid);
            }
            if (userId > 0)
            {
                return new DorneNia.csSecurity().isUserAdmin(userId);
            }
            return false;
        }

        public bool isUserDisabled(string userName, ref int enabled)
        {
            return new DorneNia.csSecurity(this).isUserDisabled(userName,ref enabled);
        }

       
        /// <summary>
        /// to get Users EULA flag Values
        /// </summary>
        /// <param name="userName"></param>
        public bool getEULAflag(int userName, ref int EULAflag)
        {
            return new DorneNia.csSecurity(this).getEULAflag(userName,ref EULAflag);
        }
 
    
        /// <summary>
        /// Method that takes as arg an archiveFile Id and returns the cloudId
        /// </summary>
        /// <param name="aFileId"></param>
        /// <returns></returns>
        public static int GetCloudIdForArchFile(long aFileId)
        {
            int cloudId = 0;
            // An id of zero or less returns zero without touching the cache or the database.
            if( aFileId <= 0)
                return cloudId;

            //
            // sample query: to see what all columns are required on client
            // select  cloudId from vault_schema_6_1.Archfileloc_V where afilid = 3419326584726052900;
            // 
            string archFileCloudIDForArchID = string.Format("CloudId_For_AfileID_{0}",aFileId);

            // A missing cache entry is read as "-1", and any unparsable value also fails, so both
            // cases go to the database. A cached value is used only when it parses and is not -1.
            if( !Int32.TryParse((CacheImpl.Get(archFileCloudIDForArchID, CacheImpl.CacheEntity.CloudId_7_0) ?? "-1").ToString(), out cloudId) || cloudId == -1)
            {

                cloudId = new DorneNia.csSecurity().GetCloudIdForArchFile(aFileId);

                //clean up
                if (cloudId < 0) cloudId = 0;
                else
                {
                    CacheImpl.Add(archFileCloudIDForArchID, cloudId, CacheImpl.CacheEntity.CloudId_7_0);
                }
            }
            

            return cloudId;
        }


        //
        // BrowseClient.DirectoryTreeProvider::getDiscoveryUserGuid function
        // calls a DB function that searches the DDSUsers table for the
        // passed userName (AD account name) and the passed DN.
        // From an earlier fix, the DN that is passed now is the
        // GNM-DN combined name. The old fix is retained in this case. 
        //
        // For earlier DDSUsers entries where the Ingestion service wrote
        // the CanonicalName instead of the common DN name, the SP will search
        // using CanonicalName as before.
        //
        public string ValidateDDSUser(string userName, string domainName, string inputCanonicalName)
        {
            return new DorneNia.csSecurity().ValidateDDSUser(userName, domainName, inputCanonicalName);
        }

        public DataTable GetSuggestion(string name, int offset, int pageSize)
        {
            return new DorneNia.csSecurity().GetSuggestion(name, offset, pageSize);
        }

        public DataTable GetUserInfoFromDNName(string canonicalName)
        {
            return new DorneNia.csSecurity().GetUserInfoFromDNName(canonicalName);
        }

        #region Canonical Name for Az.dll plugin secured by azauthorization.config
        /// <summary>
        /// Added to support Azman.dll plugin to retrieve canonical name 
        /// from GUID after canonical name is obtained at login stage.
        /// </summary>
        /// <param name="userGuid">User GUID</param>
        /// <returns>Canonical name</returns>
        public static string GetCanonicalName(string userGuid)
        {
            DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            string canonicalName = string.Empty;

            // A blank guid returns null, not the empty string that the other paths return.
            if (string.IsNullOrWhiteSpace(userGuid))
            {
                logger.DebugLvl("dmSecurity::GetCanonicalName", 1, " UserGuid is null or empty");
                return null;
            }

            object cachedCanonN = DM2WebLib.DM2Cache.CacheImpl.Get("CANONICAL_NAME", userGuid);

            // Only non-blank names are cached, so a guid with no canonical name is looked up again
            // on every call.
            if (cachedCanonN == null)
            {
                canonicalName = new DorneNia.csSecurity().GetCanonicalName(userGuid);
                if (!string.IsNullOrWhiteSpace(canonicalName))
                {
                    logger.DebugLvl("dmSecurity::GetCanonicalName", 1
                                                    , string.Format(" Adding canonical name [{0}] for userguid [{1}] ", canonicalName, userGuid));

                    DM2WebLib.DM2Cache.CacheImpl.AddToCustomEntity("CANONICAL_NAME", canonicalName, userGuid);
                }
            }
            else
            {
                canonicalName = Convert.ToString(cachedCanonN);
            }

            return canonicalName;
        }
        #endregion


        public int GetUserNameForEmail(string email, ref string userName)
        {
            return new DorneNia.csSecurity().GetUserNameForEmail(email, ref userName);
        }

        /// <summary>
        /// This function get list of primary smtp addresses associated with user guid 
        /// from the large APP_GUID field stored in the database.
        /// </summary>
        /// <param name="userGUID">user guid.</param>
        /// <returns>List of Primary SMTP addresses of user</returns>
        public List<string> getPrimarySMTPAddresses(string userGUID)
        {
            DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
            logger.DebugLvl("dmSecurity::getPrimarySMTPAddresses", 4, "Received request to get list of primary SMTP for user:[{0}]", userGUID);

            string cacheKey = string.Format("PRIMARY_SMTP_ADDRESSES_BY_USERGUID_{0}", userGUID);
            object cachedPrimarySMTPAddresses = DM2WebLib.DM2Cache.CacheImpl.Get(cacheKey);

            List<string> primarySMTPAddresses = null;

            // The cached value is used only when it really is a List<string>. Any other object
            // counts as a miss.
            if (cachedPrimarySMTPAddresses != null)
            {
                primarySMTPAddresses = cachedPrimarySMTPAddresses as List<string>;
            }

            if (primarySMTPAddresses == null)
            {
                logger.DebugLvl("dmSecurity::getPrimarySMTPAddresses", 4, "List of primary SMTP not found in cache for user:[{0}].", userGUID);

                // We need to get those primary SMTP addresses which conform to 
                // "PrimarySMTPAddress" = 'Y'
                primarySMTPAddresses = new DorneNia.csSecurity().getPrimarySMTPAddresses(userGUID);

                // The stale entry is removed before the fresh query result is stored. An empty or
                // null result is not cached, so it removes the entry and is then re-queried next
                // time.
                DM2WebLib.DM2Cache.CacheImpl.Remove(cacheKey);
                if (primarySMTPAddresses != null && primarySMTPAddresses.Count > 0)
                {
                    DM2WebLib.DM2Cache.CacheImpl.Add(cacheKey, primarySMTPAddresses);

                    //This is very costly as it will involve lot of string appending from the indivitual list.
                    // We are doing this only for debugging purpose where we have log level greater than 3 and other db functions are calling getPrimarysmtpaddress.
                    if (DM2WebLib.Utils.LogUtil.getLogger().GetLogLevel() >= 4)
                    {
                        logger.DebugLvl("dmSecurity::getPrimarySMTPAddresses", 4,
                            "Found list of primary SMTP from APP_GUID table:[{0}]", string.Join(";", primarySMTPAddresses));
                    }
                }
            }
            else
            {
                if (DM2WebLib.Utils.LogUtil.getLogger().GetLogLevel() >= 4)
                {
                    logger.DebugLvl("dmSecurity::getPrimarySMTPAddresses", 4, 
                                                                    "Found list of primary SMTP from Cache:[{0}]", string.Join(";", primarySMTPAddresses));
                }
            }

            return primarySMTPAddresses;
        }

        public DataTable getAllFLAServersList(List<int> clientIdList)
        {
            string methodName = "dmsecurity:getAllFLAServersList";
            DataTable res = null;
            DM2WebLib.EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();

            try
            {
                res = new dmFastServer().GetFLAServers(clientIdList);
                return res;
            }
            catch (Exception ex)
            {
                logger.logException(methodName, ex);
            }
            return null;
        }
    }
}
