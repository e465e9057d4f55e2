using System;
using System.Data;
using System.Linq;
using DM2WebLib;
using DM2WebLib.Security.utils;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
    /// <summary>
    /// Stateless wrappers around csSecurity, plus reads of global settings; each call creates a
    /// fresh csSecurity.
    /// </summary>
    public class QSDKSessionHelper
    {
        //Variable to keep track of the current session time out
        private static int keepAliveSessionTimeout = -1;

        /// <summary>
        /// Method to get user info.
        /// </summary>
        /// <param name="userId">Input to Method. UserId of the user.</param>
        /// <param name="userGuid">OUTPUT of Method. Guid of the user.</param>
        /// <param name="userName">OUTPUT of Method. Name of the user.</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool GetUserInfo(ref int userId, ref string userGuid, ref string userName)
        {
            csSecurity csSecurity = new csSecurity();
            return csSecurity.GetUserInfo(ref userId, ref userGuid, ref userName);
        }

        /// <summary>
        /// Method to get the session id from token.
        /// </summary>
        /// <param name="token">Input to Method. Token.</param>
        /// <returns>Session id.</returns>
        public static string GetSessionIdFromToken(string token)
        {
            csSecurity csSecurity = new csSecurity();
            return csSecurity.GetSessionIdFromToken(token);
        }

        /// <summary>
        /// Method to construct a token.
        /// </summary>
        /// <param name="csName">Input to Method. Name of the CS</param>
        /// <param name="clientHostName">Input to Method. Host name of the client</param>
        /// <param name="userName">Input to Method. Name of the user</param>
        /// <param name="sessionGUID">Input to Method. GUID of the session</param>
        /// <param name="token">OUTPUT of Method. Token </param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool ConstructToken(string csName, string clientHostName, string userName, string sessionGUID, out string token)
        {
            csSecurity csSecurity = new csSecurity();
            return csSecurity.ConstructToken(csName, clientHostName, userName, sessionGUID, out token);
        }

        /// <summary>
        /// Method to save session in database.
        /// </summary>
        /// <param name="sessionGUID">Input to Method. sessionGUID of the user</param>
        /// <param name="userGuid">Input to Method. Guid of the user</param>
        /// <param name="clientHostName">Input to Method. Client Host Name.</param>
        /// <param name="timeout">Input to Method. Timeout value in minutes</param>
        /// <param name="token">OUTPUT of Method. Token</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool CreateSession(string sessionGUID, string userGuid, string clientHostName, int timeout, out string token)
        {
            token = string.Empty;
            int userId = 0;
            string userName = string.Empty;
            // The user is looked up through the passed userGuid, and its id and name are the
            // values stored with the session.
            if (GetUserInfo(ref userId, ref userGuid, ref userName))
            {
                csSecurity csSecurity = new csSecurity();
                return csSecurity.CreateSession(sessionGUID, userId, userName, clientHostName, timeout, out token);
            }
            // Returns false when the user lookup fails, so no session is created and token stays
            // empty.
            return false;
        }

        /// <summary>
        /// Method to get session info.
        /// </summary>
        /// <param name="sessionGUID">Input to Method. sessionGUID of user.</param>
        /// <param name="bUpdateLastAccessedTime">Input to Method. Flag to indicate if last accessed time should be updated</param>
        /// <param name="userId">OUTPUT of Method. Id of user.</param>
        /// <param name="userName">OUTPUT of Method. Name of the user.</param>
        /// <param name="clientHostName">OUTPUT of Method. Host name of the client.</param> 
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool GetSessionInfo(string sessionGUID, bool bUpdateLastAccessedTime, out int userId, out string userName, out string clientHostName)
        {
            csSecurity csSecurity = new csSecurity();
            return csSecurity.GetSessionInfo(sessionGUID, bUpdateLastAccessedTime, out userId, out userName, out clientHostName);
        }

        /// <summary>
        /// Method to update session.
        /// </summary>
        /// <param name="sessionGUID">Input to Method. sessionGUID of user.</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool UpdateSession(string sessionGUID)
        {
            int userId = 0;
            string userName = string.Empty;
            string clientHostName = string.Empty;
            // The session is refreshed by reading it with the last-accessed-time flag set; the
            // returned user details are discarded.
            return GetSessionInfo(sessionGUID, true, out userId, out userName, out clientHostName);
        }

        /// <summary>
        /// Method to remove session.
        /// </summary>
        /// <param name="sessionGUID">Input to Method. sessionGUID of user.</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool RemoveSession(string sessionGUID)
        {
            csSecurity csSecurity = new csSecurity();
            return csSecurity.RemoveSession(sessionGUID);
        }

        /// <summary>
        /// Method to get user information for the particular user token.
        /// </summary>
        /// <param name="token">Input to Method. Token.</param>
        /// <param name="userGUID">OUTPUT of Method. Guid of the user.</param>
        /// <param name="userId">OUTPUT of Method. Id of the user.</param>
        /// <param name="userName">OUTPUT of Method. Name of the user.</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool GetUserInfoForToken(string token, out string userGUID, out int userId, out string userName)
        {
            userId = 0;
            userName = string.Empty;
            userGUID = string.Empty;
            string sessionGUID = GetSessionIdFromToken(token);
            string clientHostName = string.Empty;
            // The read passes false, so resolving a token does not extend the session's last
            // access time.
            if (!GetSessionInfo(sessionGUID, false, out userId, out userName, out clientHostName))
            {
                return false;
            }
            // The user id from the session is fed into GetUserInfo to fill in the user's guid and
            // name.
            return GetUserInfo(ref userId, ref userGUID, ref userName);
        }

        /// <summary>
        /// Method to get token for the particular user session.
        /// </summary>
        /// <param name="sessionGUID">Input to Method. SessionGUID.</param>
        /// <param name="token">OUTPUT of Method. Token.</param>
        /// <returns>boolean: success (true)/ failure (false).</returns>
        public static bool GetTokenForSession(string sessionGUID, out string token)
        {
            token = string.Empty;
            // Building a token for an existing session is a read only and does not count as
            // activity on that session.
            bool bUpdateLastAccessedTime = false;
            // The token names the host read from configuration, not the host stored in the
            // session.
            string csName = dmConf.getDorneNiaHostName();
            int userId = 0;
            string userName = string.Empty;
            string clientHostName = string.Empty;
            if (!GetSessionInfo(sessionGUID, bUpdateLastAccessedTime, out userId, out userName, out clientHostName))
                return false;
            return ConstructToken(csName, clientHostName, userName, sessionGUID, out token);
        }

        public static int GetKeepAliveSessionTimeout()
        {
            // The value -1 marks "not yet read". Once a positive value is read, it is cached for
            // the life of the process and later changes to the setting are not picked up.
            if(keepAliveSessionTimeout == -1)
            {
                // Only an unmodified row is read, and a null value falls back to 10080 (7 days in
                // minutes).
                string query = "SELECT TOP 1 ISNULL(value, '10080') as value FROM GXGlobalParam WHERE " +
                 " modified = 0 AND name = 'QSDKPersistSessionTimeOut'";
                DataTable resultTable = csBase.doSafeSelect(query);
                // With no matching row, the field stays -1 and is returned as -1; the next call
                // queries again.
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    string timeOutSetting = Convert.ToString(resultTable.Rows[0]["value"]);
                    // TryParse writes 0 into the cached field when it fails, and a parsed value of
                    // 0 or less is also kept. In both cases the field is no longer -1, so the
                    // query is never repeated, and callers receive that non-positive value.
                    if (!Int32.TryParse(timeOutSetting, out keepAliveSessionTimeout) || keepAliveSessionTimeout <= 0)
                    {
                        LogUtil.getLogger().DebugLvl("QSDKSessionHelper::GetKeepAliveSessionTimeout()", 
                                                 1,
                                                 "QSDKPersistSessionTimeOut setting not found in GxGlobalParam." );
                    }
                }

            }
            return keepAliveSessionTimeout;
        }
        
        public static bool IsTFAEnabled()
        {
            int enableTFA = 0;
            string query = "SELECT ISNULL(value, '0') as value FROM GXGlobalParam WHERE " +
                           "name = 'EnableTwoFactorAuthentication'";
            DataTable resultTable = csBase.doSafeSelect(query);
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                string enableTFASetting = Convert.ToString(resultTable.Rows[0]["value"]);
                if (!Int32.TryParse(enableTFASetting, out enableTFA))
                {
                    LogUtil.getLogger().DebugLvl("QSDKSessionHelper::IsTFAEnabled()",
                                                1,
                                                "TryParse failed.");
                }
            }
            // Any positive number turns two-factor sign-in on. A missing row, a null value (0) or
            // text that fails to parse all give false. This setting is read on every call and is
            // not cached.
            return enableTFA > 0 ? true : false;
        }

        private static bool GetIdForLogin(string login, DM2WebLib.EvDebugDM2Wrapper debug, out int id)
        {
            string method = "QSDKSessionHelper::GetIdForLogin";
            id = 0;
            string query = "SELECT ISNULL(id, '0') as id FROM UMUsers WHERE " +
                           "login = " + login;
            DataTable resultTable = csBase.doSafeSelect(query);
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                string IdSetting = Convert.ToString(resultTable.Rows[0]["id"]);
                if (!Int32.TryParse(IdSetting, out id))
                {
                    debug.DebugLvl(method,
                                                1,
                                                "TryParse failed.");
                    // A parse failure is thrown, as a database error is, so the caller cannot take
                    // it for a login with no user; an empty result falls through to the id check
                    // below with id still 0.
                    throw new FormatException("The id [" + IdSetting + "] of the login is not a number.");
                }
            }
            // An id of 0 counts as not found, whether no row was returned or the stored id was
            // null.
            return id == 0 ? false : true;
        }

        public static bool IsTFADisabledForUser(string login)
        {
            string method = "QSDKSessionHelper::IsTFADisabledForUser";

            //Wrap in string
            if(GetIdForLogin("'" + (login ?? string.Empty).Replace("'", "''") + "'", LogUtil.getLogger(), out int userId))
            {
                return AuthUtils.IsTFADisabledForUser(userId, LogUtil.getLogger());
            }
            else
            {
                // A login with no matching user id returns true, so two-factor sign-in is treated
                // as off for that attempt; a failed lookup throws instead and never gets here.
                LogUtil.getLogger().DebugLvl(method,
                                                1,
                                                "GetIdForLogin failed. Could be first time login. Do not enable TFA for this first attempt.");
                return true;
            }
        }
    }
}
