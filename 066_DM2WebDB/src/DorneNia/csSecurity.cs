/*
 * Gives the web layer database access for user security: password and two-factor login checks,
 * directory-based login, lookups of users, groups and canonical names, user creation and GUID
 * updates, and creating, reading and deleting sessions. Each method builds its own SqlCommand,
 * usually for a stored procedure whose presence is first checked with GetSPToExecute, and runs it
 * through csBase's static helpers (doSelectCommand, doSafeSelect, doCommand, executeXMLOnSP).
 * Methods share no fields. Most of them catch and log exceptions and return a neutral value such
 * as false, 0, an empty string or null, so callers see failures mostly through return values.
 * IsValidGalaxyUser hands off to TFA_IsValidGalaxyUser when two-factor login applies.
 * CreateSession must finish its procedure call before ConstructToken builds the token from the
 * session GUID that call returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Text;
using DM2WebLib;
using DM2WebLib.Utils;
using System.Collections;

namespace DM2WebDB.DorneNia
{
    internal sealed class csSecurity : csBase
    {
        enum Columns_GetADUserLogin
        {
            clientId,
            appTypeId,
            subclientId,
            isPrimary,
            isSecondary
        };

        /// <summary>
        /// GetADUserLogin prefixes each member name with "@" to form a stored-procedure parameter
        /// name. Renaming a member therefore renames the parameter it binds to, and the procedure
        /// would reject it.
        /// </summary>
        enum InputColumns_GetADUserLogin
        {
            i_userName,
            i_domainName,
            i_groupList,
            i_capability,
            i_isDominoLogin,
            o_userCap,
            i_xmlText,
            i_userGuid,
            i_userEMail,
            o_userId
        };

        enum Columns_GetProviders
        {
            id,
            domainName,
            hostName,
            description,
            login,
            password,
            flags,
            enabled,
            serviceType,
            modified
        };

        /// <summary>
        /// IsValidGalaxyUser reads result columns by each member's ToString(). A member that does
        /// not match a column makes the DataRow indexer throw, and the method's bare catch turns
        /// that into a false result.
        /// </summary>
        enum Columns_IsValidGalaxyUser
        {
            retVal,
            userId,
            userGuid,
            errorString,
            errorCode
        };

        /// <summary>
        /// These are column names in the TFA_IsValidGalaxyUser result row. login, secret, OTP and
        /// mailTo are read only so they can be handed to the mail helper; they never reach the
        /// caller.
        /// </summary>
        enum Columns_TFA_IsValidGalaxyUser
        {
            retVal,
            userId,
            userGuid,
            login,
            secret,
            OTP,
            mailTo,
            errorString,
            errorCode
        };

        /// <summary>
        /// Each name becomes an "@"-prefixed input parameter of the password-check procedure, so it
        /// must match that procedure's parameter list exactly.
        /// </summary>
        enum InputColumns_IsValidGalaxyUser
        {
            userId,
            userPswd,
            localeId
        };

        /// <summary>
        /// The two-factor procedure names its first parameter loginName, but TFA_IsValidGalaxyUser
        /// binds the caller's userId argument to it.
        /// </summary>
        enum InputColumns_TFA_IsValidGalaxyUser
        {
            loginName,
            userPswd,
            localeId
        };

        /// <summary>
        /// AddUserGUID reads both columns by name. When errorCode is 0, the errorString column may
        /// carry a GUID instead of a message, and AddUserGUID then copies it back to the caller.
        /// </summary>
        enum Columns_AddUserGUID
        {
            errorCode = 0,
            errorString
        }

        private const int DOMAIN_NAME = 0;
        private const int USER_NAME = 1;

        internal csSecurity()
        { }

        /// <summary>
        /// Copies every key returned by v.dmKeys() into this instance through the indexer inherited
        /// from csBase, so the new object starts with the same key/value pairs as v. A key already
        /// present is overwritten.
        /// </summary>
        internal csSecurity(dbBase v)
        {
            foreach (string key in v.dmKeys())
            {
                this[key] = v[key];
            }
        }

        /// <summary>
        /// Validates if given user can manage (create/View/Modify/Delete) annotation.
        /// </summary>
        /// <param name="userGuid">User guid to be validated.</param>
        /// <returns></returns>
        internal bool CanUserManageAnnotation(string userGuid)
        {
            // Level-5 logging records the raw userGuid. The result starts as false and changes
            // only when the scalar function returns a usable positive value.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csSecurity::CanUserManageAnnotation", 5, "Received params: userGuid[{0}]", userGuid);

            bool isAllowed = false;
            DataTable dt = new DataTable();
            string commandText = string.Empty;

            try
            {
                // The function call is parameterized. commandText is a formatted copy of the same
                // statement and is used only to label a failure passed to LogCommandError.
                SqlCommand sqlCmd =  new SqlCommand("SELECT dbo.canUserAnnotate(@userGuid) AS IsAllowed");

                sqlCmd.Parameters.AddWithValue("@userGuid", userGuid);
                commandText = string.Format("SELECT dbo.canUserAnnotate('{0}') AS IsAllowed", userGuid);

                dt = csBase.doSelectCommand(sqlCmd);

                // A null table, zero rows or zero columns leaves isAllowed false and logs at level
                // 4. A DBNull value in the first cell also leaves it false, without that log line.
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
                {
                    if (!(dt.Rows[0][0] is DBNull))
                    {
                        // Any positive integer grants permission: 1 or 5 gives true, while 0 or -1
                        // gives false. A non-numeric value makes Convert throw, and the catch
                        // below keeps false.
                        isAllowed = (Convert.ToInt32(dt.Rows[0][0]) > 0);
                    }
                }
                else
                {
                    logger.DebugLvl("csSecurity::CanUserManageAnnotation", 4, "No rows obtained for canUserAnnotate call.");
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so a failed query reads to the caller the
                // same as "not allowed".
                LogCommandError(commandText, e, logger, "csSecurity::CanUserManageAnnotation");
            }

            logger.DebugLvl("csSecurity::CanUserManageAnnotation", 3, "Response sent with value : [{0}]", isAllowed);
            return isAllowed;
        }

        internal bool IsValidGalaxyUser(string userId, string userPswd, int localeId, ref int Id, ref string userGuid,
            ref string errorString, ref int errorCode)
        {

            // TFA check goes here
            if (QSDKSessionHelper.IsTFAEnabled() && (QSDKSessionHelper.IsTFADisabledForUser(userId) == false))
                return TFA_IsValidGalaxyUser(userId, userPswd, localeId, ref Id, ref userGuid,
                      ref errorString, ref errorCode);

            // This point is reached only when two-factor login is switched off globally or for
            // this user; otherwise the TFA path has already returned. The ref outputs are written
            // only when the procedure returns exactly one row.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csSecurity::IsValidGalaxyUser", 5,
                "Received params: userId[{0}], userPswd[****](masked for security purpose)", (userId == null) ? "null" : userId);

            bool retVal = false;
            DataTable dataTbl = new DataTable();
            string spName = "";

            // If GetSPToExecute fails, the method returns false before any ref argument is
            // touched. spName, as left by that call, names the command below.
            if (!GetSPToExecute("IsValidGalaxyUser", "99999999999999999999", ref spName))
            {
                logger.Error("csSecurity::IsValidGalaxyUser", "GetSPToExecute failed");
                return false;
            }
            try
            {
                SqlCommand cmd1 = new SqlCommand(spName);
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                cmd1.Parameters.AddWithValue("@" + InputColumns_IsValidGalaxyUser.userId, userId);
                cmd1.Parameters.AddWithValue("@" + InputColumns_IsValidGalaxyUser.userPswd, userPswd);
                cmd1.Parameters.AddWithValue("@" + InputColumns_IsValidGalaxyUser.localeId, localeId);

                dataTbl = csBase.doSelectCommand(cmd1);
                // Exactly one row is required. Zero or several rows leave retVal false and every
                // ref argument as the caller passed it.
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    // Columns are read in order. If a later conversion throws (for example
                    // Convert.ToInt32 on a DBNull errorCode), the earlier ref values such as Id
                    // and userGuid stay written, yet the method returns false.
                    retVal = (Convert.ToInt32(dataTbl.Rows[0][Columns_IsValidGalaxyUser.retVal.ToString()]) > 0);
                    Id = Convert.ToInt32(dataTbl.Rows[0][Columns_IsValidGalaxyUser.userId.ToString()]);
                    userGuid = Convert.ToString(dataTbl.Rows[0][Columns_IsValidGalaxyUser.userGuid.ToString()]);
                    errorString = Convert.ToString(dataTbl.Rows[0][Columns_IsValidGalaxyUser.errorString.ToString()]);
                    errorCode = Convert.ToInt32(dataTbl.Rows[0][Columns_IsValidGalaxyUser.errorCode.ToString()]);

                    logger.DebugLvl("csSecurity::IsValidGalaxyUser", 5,
                        "User validated [{3}], userId[{0}], id[{1}], guid[{2}]", (userId == null) ? "null" : userId, Id,
                        (userGuid == null) ? "null" : userGuid, retVal.ToString());

                }
            }
            catch
            {
                // The bare catch covers SQL failures, missing columns and DBNull numeric columns
                // alike. The log line cannot tell them apart, because the exception itself is not
                // written.
                logger.DebugLvl("csSecurity::IsValidGalaxyUser", 5, "User validation failed, userId[{0}]", (userId == null) ? "null" : userId);
                retVal = false;
            }

            return retVal;
        }

        internal bool TFA_IsValidGalaxyUser(string userId, string userPswd, int localeId, ref int Id, ref string userGuid,
                ref string errorString, ref int errorCode)
        {
            // Uses the same row shape as the password check plus four two-factor columns. A true
            // result means the procedure accepted the login outright. A false result with
            // errorCode 0 leads to mailing the one-time code.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csSecurity::TFA_IsValidGalaxyUser", 5,
                "Received params: userId[{0}], userPswd[****](masked for security purpose)", (userId == null) ? "null" : userId);

            bool retVal = false;
            DataTable dataTbl = new DataTable();

            // These locals stay empty unless the single result row is read. They are passed only
            // to EmailTFADetails.
            string login = "", secret = "", OTP = "", mailTo = "";
            // The procedure name is fixed here rather than looked up through GetSPToExecute, so a
            // missing procedure surfaces as an exception in the catch below.
            string spName = "TFA_IsValidGalaxyUser";
            try
            {
                SqlCommand cmd1 = new SqlCommand(spName);
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                // The caller's userId argument is sent as @loginName, so this path matches on the
                // login name string.
                cmd1.Parameters.AddWithValue("@" + InputColumns_TFA_IsValidGalaxyUser.loginName, userId);
                cmd1.Parameters.AddWithValue("@" + InputColumns_TFA_IsValidGalaxyUser.userPswd, userPswd);
                cmd1.Parameters.AddWithValue("@" + InputColumns_TFA_IsValidGalaxyUser.localeId, localeId);

                dataTbl = csBase.doSelectCommand(cmd1);
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    retVal = (Convert.ToInt32(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.retVal.ToString()]) > 0);
                    Id = Convert.ToInt32(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.userId.ToString()]);
                    userGuid = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.userGuid.ToString()]);
                    login = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.login.ToString()]);
                    secret = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.secret.ToString()]);
                    OTP = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.OTP.ToString()]);
                    mailTo = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.mailTo.ToString()]);
                    errorString = Convert.ToString(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.errorString.ToString()]);
                    errorCode = Convert.ToInt32(dataTbl.Rows[0][Columns_TFA_IsValidGalaxyUser.errorCode.ToString()]);

                    logger.DebugLvl("csSecurity::TFA_IsValidGalaxyUser", 5,
                        "User validated [{3}], userId[{0}], id[{1}], guid[{2}]", (userId == null) ? "null" : userId, Id,
                        (userGuid == null) ? "null" : userGuid, retVal.ToString());

                }
            }
            catch (Exception ex)
            {
                logger.DebugLvl("csSecurity::TFA_IsValidGalaxyUser", 5, "User validation failed, userId[{0}]", (userId == null) ? "null" : userId);
                logger.DebugLvl("csSecurity::TFA_IsValidGalaxyUser", 1, "Exception: {0}", ex.ToString());
                // An exception returns false at once and skips the mail step, and logs the full
                // exception at level 1. The ref arguments may already be partly written if the
                // failure came after the row was read.
                return false;
            }

            // On success nothing is mailed. When the result is false, the caller's errorString and
            // errorCode may still be changed by EmailTFADetails through its ref arguments, but the
            // return value stays false. If the procedure gave no single row, errorCode keeps the
            // caller's value, so a caller passing 0 reaches the mail step with empty login,
            // secret, OTP and mailTo and an unchanged Id.
            if (retVal) return retVal;

            // emailing OTP only if the username/pass are successfully validated, 
            // but there was some other error - eg, secret is empty
            if (errorCode == 0)
                DM2WebLib.Security.utils.AuthUtils.EmailTFADetails(Id, login, secret, OTP, mailTo,
                    ref errorString, ref errorCode, logger);

            // return the original retVal
            return retVal;
        }

        internal DataTable GetADUserLogin(string userName, string domainName, string groupList, int capability,
            bool isDominoLogin, ref long bitMaskCapability, string userGuid, string email, ref int userId)
        {
            // userName, domainName and groupList are turned from null into "" before binding.
            // userGuid and email are bound exactly as given.
            if (userName == null)
                userName = "";

            if (domainName == null)
                domainName = "";

            if (groupList == null)
                groupList = "";

            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            logger.DebugLvl("csSecurity::GetADUserLogin", 5,
                "Received params: userName[{0}], domainName[{1}], groupList[{2}], capability[{3}], userGuid[{4}]",
                userName, domainName, groupList, capability, userGuid);

            DataTable dataTbl = null;

            try
            {
                string procName = "";
                // If the procedure check fails, the method returns null, since dataTbl is still
                // null here. GetProviders returns an empty table in the same situation.
                if (!GetSPToExecute("sec_ADUserLogin", "99999999999999999999", ref procName))
                    return dataTbl;

                SqlCommand cmd1 = new SqlCommand("sec_ADUserLogin");
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_userName, userName);
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_domainName, domainName);
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_groupList, groupList);
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_capability, capability);
                // The bool goes to the procedure as the integer 1 or 0.
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_isDominoLogin, isDominoLogin ? 1 : 0);
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_userGuid, userGuid);
                cmd1.Parameters.AddWithValue("@" + InputColumns_GetADUserLogin.i_userEMail, email);

                SqlParameter bitCapability = null;
                // Both output parameters are added after all inputs. Their Value is read only
                // after doSelectCommand has run the command.
                bitCapability = cmd1.Parameters.Add("@" + InputColumns_GetADUserLogin.o_userCap, SqlDbType.BigInt);
                bitCapability.Direction = ParameterDirection.Output;

                SqlParameter userIdOutputParam = null;
                userIdOutputParam = cmd1.Parameters.Add("@" + InputColumns_GetADUserLogin.o_userId, SqlDbType.Int);
                userIdOutputParam.Direction = ParameterDirection.Output;

                dataTbl = csBase.doSelectCommand(cmd1);
                // The cast to long throws InvalidCastException if the procedure leaves the output
                // as DBNull. The catch then logs it, bitMaskCapability keeps the caller's value,
                // userId is never read, and the already-filled dataTbl is still returned.
                if (bitCapability != null)
                    bitMaskCapability = (long)bitCapability.Value;

                // The cast works only for a non-null Int32 value. A DBNull output sends control to
                // the catch with userId unchanged.
                if (userIdOutputParam != null)
                    userId = (int)userIdOutputParam.Value;

                logger.DebugLvl("csSecurity::GetADUserLogin", 3, "BitMaskcapability - [{0}], userId - [{1}]", bitMaskCapability, userId);
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetADUserLogin", e);
            }

            return dataTbl;
        }

        internal DataTable GetProviders()
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // The table starts empty, so a missing procedure or a thrown exception both hand the
            // caller a table with no rows.
            DataTable dataTbl = new DataTable();
            string procName = "";
            if (!GetSPToExecute("sec_getProviderList", "99999999999999999999", ref procName))
                return dataTbl;

            try
            {
                // The statement is plain text: "exec <procName> 1". procName comes from
                // GetSPToExecute, not from caller input, and the single argument is fixed.
                string execQuery = "exec " + procName + " 1";
                dataTbl = csBase.doSafeSelect(execQuery);
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetProviders", e);
            }

            return dataTbl;
        }

        internal int createUser(string userGuid, string userName, string login)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // Returns the new user's id, or 0 when the procedure is missing, doCommand reports
            // failure, the output parameter is DBNull, or an exception is thrown.
            int retVal = 0;
            DataTable dataTbl = new DataTable();

            try
            {
                string procName = "";
                if (!GetSPToExecute("sec_createUserFromGUID", "99999999999999999999", ref procName))
                    return 0;

                SqlCommand cmd = new SqlCommand(procName);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@i_userGUID", userGuid);
                cmd.Parameters.AddWithValue("@i_userName", userName);
                cmd.Parameters.AddWithValue("@i_userLogin", login);

                // The id comes only from the @o_userId output parameter. No result set is read,
                // which is why doCommand is used instead of a select helper.
                SqlParameter outputParam = new SqlParameter("@o_userId", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(outputParam);


                if (csBase.doCommand(cmd))
                {
                    // A returned 42 gives 42, and DBNull gives 0. The outer Convert.ToInt32
                    // receives an int already, so it changes nothing.
                    retVal = Convert.ToInt32((outputParam.Value != DBNull.Value) ? Convert.ToInt32(outputParam.Value) : 0);
                }
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::createUser", e);
            }

            return retVal;
        }

        internal DataTable GetUsers(List<string> userNames, List<string> userGuids)
        {
            // Selects the same four columns whatever filters apply. Conditions from both lists are
            // joined with OR, so a row matching either a name or a GUID is returned.
            string sqlText = "SELECT UserGUID, Id, login as UserName, umDSproviderId as ProviderId FROM UmUsers";
            SqlCommand command = new SqlCommand(sqlText);
            List<string> whereList = new List<string>();
            // Both calls share one whereList and one command. Parameter names carry the field
            // name, so @login0 and @UserGuid0 cannot collide.
            buildWhereClauseForUsers(userNames, "login", whereList, command);
            buildWhereClauseForUsers(userGuids, "UserGuid", whereList, command);
            // Example: names ["u1","u2"] and guids null give "WHERE ( login IN
            // (@login0,@login1))". If both lists are null, the filter " 1 = 0 " matches nothing,
            // so an empty table comes back instead of every user.
            sqlText = sqlText + " WHERE " + (whereList.Count > 0 ? string.Join(" OR ", whereList): " 1 = 0 ");
            command.CommandText = sqlText;
            return doSelectCommand(command);
        }

        /// <summary>
        /// Adds one parameter per list entry, named from fieldName plus the entry's index, and one
        /// "( field IN (...))" condition to whereList. A null list adds nothing.
        /// </summary>
        private void buildWhereClauseForUsers(List<string> users, string fieldName, List<string> whereList, SqlCommand command)
        {
            string condition = null;
            string[] userParams = users != null ? new String[users.Count] : null;

            if (userParams != null)
            {
                for (int i = 0; i < users.Count; i++)
                {
                    userParams[i] = string.Format("@{0}{1}", fieldName, i);
                    // Values are bound as parameters. Only fieldName, which both callers pass as a
                    // literal, is placed into the SQL text.
                    command.Parameters.AddWithValue(userParams[i], users[i]);
                }
                condition = string.Join(",", userParams);
                string where = string.Format("( {0} IN ({1}))", fieldName, condition);
                if (!string.IsNullOrEmpty(where))
                {
                    whereList.Add(where);
                }
            }
        }

        internal DataTable GetUserName(string userGuid)
        {
            // isNull turns a NULL login into "". An unknown GUID gives a table with zero rows
            // rather than a null value.
            string sqlText = "SELECT isNull(login, '') as login FROM UMUsers where userGuid = @userGuid";
            SqlCommand command = new SqlCommand(sqlText);
            command.Parameters.AddWithValue("@userGuid", userGuid);
            return doSelectCommand(command);
        }

        internal DataTable GetUserGuid(string userName)
        {
            // Matches on login exactly as stored. If several rows share the login, all their GUIDs
            // are returned.
            string sqlText = "SELECT isNull(UserGUID, '') as UserGUID FROM UMUsers where login = @login";
            SqlCommand command = new SqlCommand(sqlText);
            command.Parameters.AddWithValue("@login", userName);
            return doSelectCommand(command);
        }


        internal int GetCommCellNumber()
        {
            // Returns 0 when no row exists, when number is NULL (through IsNull), or when anything
            // throws, because the empty catch discards every exception.
            int commCellNumber = 0;
            try
            {
                string sqlCommand = "SELECT IsNull(number, 0) FROM APP_CommCell WHERE id = 2";
                DataTable dt = csBase.doSafeSelect(sqlCommand);
                if (dt != null && dt.Rows.Count > 0)
                {
                    commCellNumber = Convert.ToInt32(dt.Rows[0][0]);
                }
            }
            catch
            {
            }
            return commCellNumber;

        }
        /// <summary>
        /// Adds a new user entry in UMUsers along with the USERGUID or returns the existing user entry details if it exists.
        /// </summary>
        /// <param name="userName">The username to be added to CommandServeDB-UMUsers table.</param>
        /// <param name="userGUID">The userGUID pre-calculated to be checked against the CommandServeDB-UMUsers table entries.</param>
        /// <param name="errorStr">If there is an error while executing DM2AddUserGUID SP, this would have
        /// the error message which was obtained in the SP execution response.</param>
        /// <returns></returns>
        internal bool AddUserGUID(string userName, string canonicalName, ref string userGUID, ref string errorStr)
        {
            // Returns true on success even when userGUID is left unchanged. Returns false for an
            // empty userName, a missing procedure, an empty result, a non-zero errorCode or an
            // exception. errorStr is set only in the non-zero errorCode case.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            bool retVal = false;
            string errorMessage = "";

            // Null inputs become "" so the length test and the XML formatting below never see
            // null.
            if (string.IsNullOrEmpty(userName))
                userName = string.Empty;

            if (string.IsNullOrEmpty(userGUID))
                userGUID = string.Empty;

            if (string.IsNullOrEmpty(canonicalName))
                canonicalName = string.Empty;

            // Log error, without endlessly populating log. Just use lvl 5
            if (userName.Length == 0)
            {
                logger.DebugLvl("csSecurity::AddUserGUID", 5, "UserName is not provided : userName[{0}]", userName);
                return false;
            }


            logger.DebugLvl("csSecurity::AddUserGUID", 5,
                "Received params: userName[{0}], userGUID[{1}], canonicalName : [{2}]", userName, userGUID, canonicalName);

            DataTable dataTbl = new DataTable();
            string spName = "";

            try
            {
                // A missing procedure returns false without logging or setting errorStr.
                if (!GetSPToExecute("DM2AddUserGUID", "99999999999999999999", ref spName))
                    return false;

                string xmlText = string.Empty;
                // Placeholders in order are GUID, login, domain and canonical name. All except the
                // GUID go through EscapeInvalidXMLChar so quotes or angle brackets cannot break
                // the attribute values.
                xmlText = @"<DM2ContentIndexing_AddUserGUIReq  userGUID=""{0}"" userLogin=""{1}"" domainName=""{2}"" canonicalName=""{3}"" />";

                if (userName.IndexOf(@"\") > -1)
                {
                    string[] userNameParams = userName.Split(@"\".ToCharArray());
                    xmlText = string.Format(xmlText, userGUID, dbBase.EscapeInvalidXMLChar(userNameParams[1]), dbBase.EscapeInvalidXMLChar(userNameParams[0]), 
                        dbBase.EscapeInvalidXMLChar(canonicalName));
                }
                else
                {
                    //If Domain is not valid then Use this DDS without Domain
                    retVal = true;
                    // The no-domain branch sets retVal before this line. That flag is used only at
                    // the GUID check below, where it lets a returned GUID replace userGUID even
                    // when no canonical name was given.
                    xmlText = string.Format(xmlText, userGUID, dbBase.EscapeInvalidXMLChar(userName), string.Empty, dbBase.EscapeInvalidXMLChar(canonicalName));
                }

                SqlCommand cmd = new SqlCommand(spName);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@i_userId", 1);
                // The whole request travels as one XML string in @i_xmlText; @i_userId is a fixed
                // value.
                cmd.Parameters.AddWithValue("@i_xmlText", xmlText);

                dataTbl = csBase.doSelectCommand(cmd);

                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count > 0))
                {
                    // Only the first row is read. A non-zero code copies the procedure's message
                    // into errorStr and returns false.
                    int errorCode = Convert.ToInt32(dataTbl.Rows[0][Columns_AddUserGUID.errorCode.ToString()]);
                    errorMessage = Convert.ToString(dataTbl.Rows[0][Columns_AddUserGUID.errorString.ToString()]);
                    if (errorCode != 0)
                    {
                        logger.Error("csSecurity::AddUserGUID", string.Format("Failed to execute the command [ {0} ].With errorString : [{1}]", spName, errorMessage));
                        errorStr = errorMessage;
                        return false;
                    }
                    // userGUID is replaced only when a canonical name was given or the name had no
                    // domain, and the message column holds text that Utilities.isValidGUID
                    // accepts. A domain user with no canonical name keeps the caller's GUID even
                    // if one is returned.
                    if ((!string.IsNullOrEmpty(canonicalName) || retVal)
                        && !string.IsNullOrEmpty(errorMessage) && Utilities.isValidGUID(errorMessage))
                    {
                        logger.DebugLvl("csSecurity::AddUserGUID", 5, "User GUID returned from CS DB :[{0}]", errorMessage);
                        userGUID = errorMessage;
                    }
                }
                else
                {
                    // Zero rows are treated as a failed command, and errorStr is not set.
                    logger.Error("csSecurity::AddUserGUID", "Failed to execute the command [" + spName + "].");
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Error("csSecurity::AddUserGUID", "Failed to execute the command [" + spName + "].");
                logger.Error("csSecurity::AddUserGUID", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
                logger.DebugLvl("csSecurity::AddUserGUID", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);

                // The inner exception is logged separately because driver errors are often
                // wrapped, and its message would otherwise be lost.
                if (e.InnerException != null)
                {
                    logger.Error("csSecurity::AddUserGUID", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
                    logger.DebugLvl("csSecurity::AddUserGUID", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
                }
                
                retVal = false;
                return false;
            }

            // Reached only after errorCode 0. userGUID holds either the caller's value or the GUID
            // returned by the procedure.
            return true;
        }

        internal object getBrowseIndexingPath(object input, string exchFormatGuid)
        {
            // paramHash stays null unless a non-blank exchFormatGuid is given, so the extra
            // parameter is sent only on request. Its key must match the procedure's parameter name
            // exactly as spelled.
            Hashtable paramHash = null;
            //Prepare params for SP if exchFormatGuid is passed in the request.
            if (!string.IsNullOrWhiteSpace(exchFormatGuid))
            {
                paramHash = new Hashtable();
                paramHash.Add("@i_newExchFormarGuid", exchFormatGuid);
            }
            return csBase.executeXMLOnSP(input, "GetBrowseIndexingPath", paramHash);
        }

        internal object getAnalyticsGroups(string userGuid, int capability, int analyticsReqType)
        {
            Hashtable paramHash = null;

            // The hash is always created. @i_userGuid is left out for a blank GUID, while
            // capability and request type are always sent.
            paramHash = new Hashtable();
            if (!string.IsNullOrWhiteSpace(userGuid))
                paramHash.Add("@i_userGuid", userGuid);

            paramHash.Add("@i_capability", capability);
            paramHash.Add("@i_analyticsReqType", analyticsReqType);
            // This overload passes no input object, only the procedure name and the named
            // parameters.
            return csBase.executeXMLOnSP("APPGetFLAClientGroupList", paramHash);
        }

        internal object GetMasterUserCredentialForBrowse()
        {
            return csBase.executeXMLOnSP("GetMasterUserInfo", null);
        }

        /// <summary>
        /// Updates CommandServeDB-UmUsers column UserGuid with given new userguid value if exUserGuid exists.In case
        /// userGuid col is updated, also updates the useraccess table for the given userguid
        /// </summary>
        /// <param name="exUserGuid">The existing userGuid that needs to be changed.</param>
        /// <param name="newUserGuid">The new userguid value that needs to be updated</param>
        /// <returns></returns>
        internal bool updateUserGuid(string exUserGuid, string newUserGuid)
        {
            // Every row whose UserGUID equals exUserGuid gets the new value. The result is
            // whatever doCommand reports for this single UPDATE.
            string sqlCommand = "UPDATE UmUsers SET UserGUID = @newUserGuid WHERE UserGUID = @exUserGuid";
            SqlCommand command = new System.Data.SqlClient.SqlCommand(sqlCommand);
            command.CommandType = System.Data.CommandType.Text;

            command.Parameters.AddWithValue("@newUserGuid", newUserGuid);
            command.Parameters.AddWithValue("@exUserGuid", exUserGuid);

            return csBase.doCommand(command);
        }

        /// <summary>
        /// Calls stored procedure sec_getSecureComplianceUsersAndGroupsList and gets users and groups in the form of XML.
        /// </summary>
        /// <param name="userAndGroupsReq">Parameter containing XML text to call the stored procedure.</param>
        /// <returns></returns>
        internal object getDiscoveryComplianceUsersAndGroups(object userAndGroupsReq)
        {
            return csBase.executeXMLOnSP(userAndGroupsReq, "sec_getSecureComplianceUsersAndGroupsList");
        }

        internal DataSet getGroupsForUser(string userGuid)
        {
            // There is no try/catch here, so any exception doSelectSet lets through reaches the
            // caller. The result is a DataSet rather than a single table.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            DataSet ds = null;

            logger.DebugLvl("csSecurity::getGroupsForUser", 4, "User Guid given:{0}", userGuid);

            SqlCommand cmd = new SqlCommand("DCGetCommCellGroups");

            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@i_userGuid", userGuid);

            ds = doSelectSet(cmd);

            return ds;
        }


        /// <summary>
        /// Used to reset the account lock status of the given user.
        /// </summary>
        /// <param name="userId">The user id whose account lock status needs to be reset.</param>
        /// <param name="force">Should a force reset be performed.</param>
        /// <returns></returns>
        internal bool updateUserCredential(int userId, bool force)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Returns false when the procedure is missing (logged at level 2), when doCommand
            // fails, or when an exception is thrown.
            bool sucess = false;

            try
            {
                logger.DebugLvl("csSecurity::updateUserCredential", 4, "Param: userId : [{0}],force : [{1}]", userId, force);

                // SP could not be found, dont throw error, but log it and move on
                string spName = "";
                if (csBase.GetSPToExecute("sec_updateUserCredentials", "99999999999999999999", ref spName))
                {
                    SqlCommand cmd = new SqlCommand(spName);

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@userId", userId);
                    // force is sent as 1 or 0.
                    cmd.Parameters.AddWithValue("@force", (force ? 1 : 0));

                    if (csBase.doCommand(cmd))
                        sucess = true;
                }
                else
                {
                    logger.DebugLvl("csSecurity::updateUserCredential", 2, "sec_updateUserCredentials is not executed");
                }

            }
            catch (Exception e)
            {
                logger.logException("csSecurity::updateUserCredential", e);
            }
            return sucess;
        }

        internal DataTable GetOldCanonicalNames(string newCanonicalName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            DataTable dt = null;
            // Returns null for null, empty or whitespace-only input, and also when the procedure
            // call throws.
            if (string.IsNullOrEmpty(newCanonicalName) || newCanonicalName.Trim().Length == 0)
            {
                logger.DebugLvl("csSecurity::newCanonicalName", 2, "The input canonical name is empty.");
            }
            else
            {
                // commandText is never filled, so LogCommandError receives an empty command text
                // alongside the exception.
                string commandText = string.Empty;
                try
                {
                    SqlCommand sqlCmd = new SqlCommand("DM2GetOldCanonicalNames");
                    sqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
                    sqlCmd.Parameters.AddWithValue("@i_newCanonicalName", newCanonicalName);
                    dt = csBase.doSelectCommand(sqlCmd);
                }
                catch (Exception e)
                {
                    LogCommandError(commandText, e, logger, "csSecurity::newCanonicalName");
                }
            }

            return dt;

        }

        /// <summary>
        /// Validates DDS user that is passed as input. With given user and domain if any record is found in app_user will be returned.
        /// </summary>
        /// <param name="userName">login name of user.</param>
        /// <param name="domainName">domain name of user.</param>
        /// <param name="inputCanonicalName">canonical name of user.</param>
        /// <returns>It returns a string containing the domain login name.</returns>
        internal string ValidateDDSUser(string userName, string domainName, string inputCanonicalName)
        {
            // Returns the first column of the procedure's single row, or "" on bad input, a
            // missing procedure, a row count other than one, or an exception.
            string retVal = string.Empty;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            try
            {
                logger.DebugLvl("csSecurity::ValidateDDSUser", 5,
                    "Received params: userName: [{0}],domanName:[{1}], newCanonicalName[{2}]", userName, domainName, inputCanonicalName);
                // A blank canonical name or an empty userName stops the call. An empty domainName
                // is allowed and sent as "".
                if (string.IsNullOrEmpty(inputCanonicalName) || inputCanonicalName.Trim().Length == 0
                    || string.IsNullOrEmpty(userName))
                {
                    logger.DebugLvl("csSecurity::ValidateDDSUser", 2, "Invalid input .");
                }
                else
                {
                    if (string.IsNullOrEmpty(domainName))
                        domainName = string.Empty;

                    string procName = "DM2ValidateDDSUSer";
                    // procName is preset to the literal name and then passed to GetSPToExecute,
                    // which may change it. Failure is logged at level 2 instead of throwing.
                    if (csBase.GetSPToExecute("DM2ValidateDDSUSer", "99999999999999999999", ref procName))
                    {
                        SqlCommand cmd = new SqlCommand(procName);
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@i_userName", userName);
                        cmd.Parameters.AddWithValue("@i_domainName", domainName);
                        cmd.Parameters.AddWithValue("@i_canonicalName", inputCanonicalName);

                        DataTable dataTbl = csBase.doSelectCommand(cmd);
                        // Exactly one row is required. Several matches are treated like none.
                        if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                        {
                            retVal = Convert.ToString(dataTbl.Rows[0][0]);
                            logger.DebugLvl("csSecurity::ValidateDDSUser", 5, "Output: {0}", retVal);
                        }
                        else
                            logger.DebugLvl("csSecurity::ValidateDDSUser", 2, "Sp returnd 0 rows");
                    }
                    else
                        logger.DebugLvl("csSecurity::ValidateDDSUser", 2, "Sp DM2ValidateDDSUSer doesnt exists in the DB");
                }
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::ValidateDDSUser", e);
            }
            return retVal;
        }

        internal DataTable getBrowseClientsContents(string userGuid, int fromTime, int toTime,
            int clientId, int serviceType, string mailBoxOrNFS, int mode)
        {
            // The table starts empty, so a missing procedure returns a table with no rows. After
            // an exception, dt holds whatever it had before the failing call.
            DataTable dt = new DataTable();
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            try
            {
                logger.DebugLvl("csSecurity::getBrowseClientsContents", 3,
                    string.Format(@"Input --> userGuid : [{0}], fromTime : [{1}], toTime : [{2}]
                                                          clientId : [{3}, serviceType : [{4}], mailBoxorNFS : [{5}],mode = [{6}]",
                    userGuid, fromTime, toTime, clientId, serviceType, mailBoxOrNFS, mode));

                string procName = string.Empty;
                if (!csBase.GetSPToExecute("DM2GetCVBrowseClients", "99999999999999999999", ref procName))
                {
                    logger.DebugLvl("csSecurity::getBrowseClientsContents", 3, "DM2GetCVBrowseClients doesnt exists");
                    return dt;
                }
                SqlCommand cmd = new SqlCommand(procName);
                cmd.CommandType = CommandType.StoredProcedure;

                // All seven arguments are passed through unchanged. The procedure receives the
                // time range and mode values with no range checks here.
                cmd.Parameters.AddWithValue("@i_UserGuid", userGuid);
                cmd.Parameters.AddWithValue("@i_FromTime", fromTime);
                cmd.Parameters.AddWithValue("@i_ToTime", toTime);
                cmd.Parameters.AddWithValue("@i_ClientId", clientId);
                cmd.Parameters.AddWithValue("@i_Mode", mode);

                cmd.Parameters.AddWithValue("@i_ServiceType", serviceType);
                cmd.Parameters.AddWithValue("@i_mailBoxOrNFS", mailBoxOrNFS);


                dt = csBase.doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::getBrowseClientsContents", e);
            }
            return dt;
        }

        internal DataTable GetSuggestion(string name, int offset, int pageSize)
        {
            // Stays null if the procedure call throws, so callers must handle null as well as an
            // empty table.
            DataTable suggestedListDataTable = null;

            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            try
            {
                logger.DebugLvl("csSecurity::GetSuggestion", 5, "Received params: name: [{0}], offset: [{1}], pageSize: [{2}]", name, offset, pageSize);
                SqlCommand cmd = new SqlCommand("DM2GetSMTPAddressSuggestion");
                cmd.CommandType = CommandType.StoredProcedure;
                // offset and pageSize are passed to the procedure for paging without validation;
                // for example offset 20 and pageSize 10 ask for the third page of ten.
                cmd.Parameters.AddWithValue("@inputVal", name);
                cmd.Parameters.AddWithValue("@offset", offset);
                cmd.Parameters.AddWithValue("@pageSize", pageSize);
                suggestedListDataTable = csBase.doSelectCommand(cmd);
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetSuggestion", e);
            }
            return suggestedListDataTable;
        }

        internal DataTable GetUserInfoFromDNName(string canonicalName)
        {
            DataTable dataTbl = null;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                // Blank input returns null immediately, the same value that an exception produces.
                if (string.IsNullOrWhiteSpace(canonicalName))
                {
                    logger.DebugLvl("csSecurity::GetUserInfoFromDNName", 3, " Input canonical name is empty");
                    return null;
                }

                SqlCommand cmd1 = new SqlCommand("DM2GetLoginNameFromDNName");
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                cmd1.Parameters.AddWithValue("@i_dnName", canonicalName);
                dataTbl = csBase.doSelectCommand(cmd1);
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetUserInfoFromDNName", e);
            }
            return dataTbl;
        }
        /// <summary>
        /// Based on Userid, userGuid and UserName the remaining parameters will be populated.
        /// </summary>
        /// <param name="userId">User id of the user.</param>
        /// <param name="userGuid">user guid of the user</param>
        /// <param name="userName">user name</param>
        /// <returns>Returns true if any rows are obtained in the query execution else returnsfalse.
        /// </returns>
        internal bool GetUserInfo(ref int userId, ref string userGuid, ref string userName)
        {
            // Fills the three ref values from one UMUsers row. A non-empty GUID is the first
            // lookup key, then a positive id, then a non-empty name. Example: guid "", id 7, name
            // "x" queries id = 7, and on success userName is overwritten with the stored login.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            bool retVal = false;

            // The caller's values are normalized even when the method later returns false: null
            // becomes "" and a negative id becomes 0.
            if (string.IsNullOrEmpty(userGuid))
                userGuid = "";
            if (string.IsNullOrEmpty(userName))
                userName = "";
            if (userId < 0)
                userId = 0;


            logger.DebugLvl("csClient::GetUserInfo", 5, "Received input param: userId : [{0}] userName :[{1}] userGuid :[{2}]", userId, userName, userGuid);

            SqlCommand cmd1 = null;

            string selectStatement = "select top 1 id as UserId,userGuid as UserGuid,login as UserName from umusers where ";
            if (userGuid.Length > 0)
            {
                cmd1 = new SqlCommand(selectStatement + " userGuid = @userGuid");
                cmd1.Parameters.AddWithValue("@userGuid", userGuid);
            }
            else if (userId > 0)
            {
                cmd1 = new SqlCommand(selectStatement + " id = @userId");
                cmd1.Parameters.AddWithValue("@userId", userId);
            }
            else if (userName.Length > 0)
            {
                cmd1 = new SqlCommand(selectStatement + " login = @userName");
                cmd1.Parameters.AddWithValue("@userName", userName);
            }
            else
            {
                // With no usable key at all, no query runs.
                return false;
            }

            try
            {
                DataTable dataTbl = csBase.doSelectCommand(cmd1);
                // TOP 1 caps the result at one row, so Count == 1 simply means a match was found.
                // All three ref values are then overwritten together.
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    userName = Convert.ToString(dataTbl.Rows[0]["UserName"]);
                    userId = Convert.ToInt32(dataTbl.Rows[0]["UserId"]);
                    userGuid = Convert.ToString(dataTbl.Rows[0]["UserGuid"]);
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                logger.logException("csClient::GetUserInfo", e);
                retVal = false;
            }

            return retVal;
        }

        internal bool GetProviderIdOfUser(int userId, ref int umDSproviderId)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            umDSproviderId = 0;
            bool retval = false;

            // userId is an int, so the formatted text holds only its decimal form; for example id
            // 15 gives "where id = 15".
            string sqlText = string.Format("SELECT TOP 1 umDSproviderId FROM UMUsers where id = {0}", userId);

            try
            {
                DataTable dataTbl = csBase.doSafeSelect(sqlText);
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    // A DBNull provider id makes Convert throw. The catch then returns false with
                    // umDSproviderId still at the 0 set above.
                    umDSproviderId = Convert.ToInt32(dataTbl.Rows[0]["umDSproviderId"]);
                    retval = true;
                }
            }
            catch (Exception e)
            {
                logger.logException("csClient::GetProviderIdOfUser", e);
                retval = false;
            }

            return retval;


        }

        internal int GetCloudIdForArchFile(long aFileId)
        {
            int cloudId = 0;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            try
            {
                // Ids of zero or less skip the query and return 0.
                if (aFileId <= 0)
                {
                    logger.DebugLvl("csSecurity:GetCloudIdForArchFile", 5, "Input afileId [{0}] is invalid", aFileId);
                }
                else
                {
                    // Only rows with cloudId > 0 qualify, so a file stored without a cloud id
                    // returns no row. The read uses nolock.
                    string sqlText = string.Format("SELECT TOP 1 cloudId FROM archfile with (nolock) WHERE id= {0} AND cloudId > 0",
                        aFileId);

                    DataTable dt = csBase.doSafeSelect(sqlText);
                    // No row, or a value that does not parse as Int32, gives 0. Callers can tell
                    // "no cloud id" (0) apart from "query failed" (-1, set in the catch).
                    if (dt == null || dt.Rows == null || dt.Rows.Count < 1 || !Int32.TryParse(dt.Rows[0][0].ToString(), out cloudId))
                    {
                        cloudId = 0;
                    }

                    logger.DebugLvl("csSecurity:GetCloudIdForArchFile", 5, "Fetched CloudId [{0}] for input afileId [{1}",
                        cloudId, aFileId);
                }
            }
            catch (Exception e)
            {
                logger.logException("csSecurity:GetCloudIdForArchFile", e);
                cloudId = -1;
            }

            return cloudId;
        }

        internal bool isUserAdmin(int userId)
        {
            bool isAdmin = false;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                SqlCommand cmd = new SqlCommand("sec_isUserAdmin");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@i_userid", userId);
                SqlParameter isUserAdminOutputParam = null;
                // Only the output parameter decides the result. The returned table is not
                // inspected.
                isUserAdminOutputParam = cmd.Parameters.Add("@o_isUserAdmin", SqlDbType.Int);
                isUserAdminOutputParam.Direction = ParameterDirection.Output;
                DataTable dt = csBase.doSelectCommand(cmd);

                // Admin only when the output is exactly 1; 2 or 0 give false. A DBNull output
                // makes the int cast throw, and the catch keeps false.
                if (isUserAdminOutputParam != null && (int)(isUserAdminOutputParam.Value) == 1)
                    isAdmin = true;

                logger.DebugLvl("csSecurity::isUserAdmin", 5, " isAdmin = [{0}] for userId [{1}]", isAdmin.ToString(), userId);
            }
            catch (Exception e)
            {
                logger.DebugLvl("csSecurity::isUserAdmin", 1, " Error while executing [sec_isUserAdmin] sp with userId: [{0}]", userId);
                logger.logException("csSecurity::isUserAdmin", e);
            }
            return isAdmin;
        }

        internal bool isUserDisabled(string userName, ref int enabled)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // The bool reports whether a row was found, not whether the user is disabled. The flag
            // itself comes back through enabled, which stays untouched when no row matches or the
            // input is blank.
            bool retVal = false;

            if (string.IsNullOrWhiteSpace(userName))
            {
                logger.DebugLvl("csClient::IsUserDisabled", 1, "Received empty user name.");
                return false;
            }


            logger.DebugLvl("csClient::IsUserDisabled", 5, "Received input param: userName :[{0}]", userName);

            SqlCommand cmd1 = null;

            // TOP 1 keeps the row count at most one, so any existing login counts as found.
            cmd1 = new SqlCommand("select top 1 enabled from umusers where login = @userName");
            cmd1.Parameters.AddWithValue("@userName", userName);

            try
            {
                DataTable dataTbl = csBase.doSelectCommand(cmd1);
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    enabled = Convert.ToInt32(dataTbl.Rows[0][0]);
                    logger.DebugLvl("csClient::IsUserDisabled", 5, "User enable flag: [{0}]", dataTbl.Rows[0][0]);
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                logger.logException("csClient::IsUserDisabled", e);
                retVal = false;
            }

            return retVal;
        }

        internal string GetSessionIdFromToken(string token)
        {
            // The native call writes the session id into this builder, with its capacity as the
            // size limit. Any non-zero return code yields "" instead of a partial value.
            StringBuilder agGuidOut = new StringBuilder(1024);
            uint retCode = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.QSDKGetSessionIdFromToken_NOSTL(token, agGuidOut, agGuidOut.Capacity);

            if (0 != retCode)
            {
                return string.Empty;
            }

            return agGuidOut.ToString();
        }

        internal bool ConstructToken(string csName, string clientHostName, string userName, string sessionGUID, out string token)
        {
            token = string.Empty;
            // Capacity is 1025 characters. A non-zero return code leaves token as "", and the
            // method returns false.
            StringBuilder tokenSb = new StringBuilder(1024 + 1);
            uint retCode = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.QSDKConstructTokenWrapper_NOSTL(
                csName, clientHostName, userName, sessionGUID, tokenSb, tokenSb.Capacity);

            if (0 != retCode)
            {
                return false;
            }

            token = tokenSb.ToString();
            return true;
        }


        internal bool CreateSession(string sessionGUID, int userId, string userName, string clientHostName, int timeout, out string token)
        {
            // Order matters: the procedure must create the session and return errorCode 0 before
            // the token is built. Any failed step returns false with token left as "".
            token = string.Empty;
            try
            {
                int consoleType = 19;
                // errorCode starts at -1, so a DBNull errorCode column still counts as failure. A
                // missing column makes the indexer throw, which the catch also turns into false.
                int errorCode = -1;

                SqlCommand cmd = new SqlCommand("QSDK_CreateSession");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@guid", sessionGUID);
                cmd.Parameters.AddWithValue("@userId", userId);
                cmd.Parameters.AddWithValue("@clientHostName", clientHostName);
                // consoleType is a fixed value sent with every session this method creates.
                cmd.Parameters.AddWithValue("@consoleType", consoleType);
                cmd.Parameters.AddWithValue("@timeout", timeout);

                DataTable resultTbl = csBase.doSelectCommand(cmd);

                if (resultTbl == null || resultTbl.Rows == null || resultTbl.Rows.Count != 1)
                {
                    return false;
                }

                DataRow resultRow = resultTbl.Rows[0];
                object tmpObj = null;
                tmpObj = resultRow["errorCode"];
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) errorCode = Convert.ToInt32(tmpObj);

                if (0 != errorCode)
                    return false;

                tmpObj = resultRow["guidOut"];
                // If the procedure returns a non-null guidOut, that GUID replaces the caller's
                // sessionGUID and is the one built into the token. userName is never sent to the
                // procedure; only the token uses it.
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) sessionGUID = Convert.ToString(tmpObj);

                // The token embeds the DorneNia host name taken from configuration, together with
                // the client host, user name and session GUID.
                string csName = dmConf.getDorneNiaHostName();
                if (false == ConstructToken(csName, clientHostName, userName, sessionGUID, out token)){
                    return false;
                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("csSecurity::CreateSession", e);
                return false;
            }
            return true;
        }


        internal bool GetSessionInfo(string sessionGUID, bool bUpdateLastAccessedTime,
            out int userId, out string userName, out string clientHostName)
        {
            // The out values are set first so that every early return, including the catch, hands
            // back 0 or "" instead of leaving them unassigned.
            userId = 0;
            userName = string.Empty;
            clientHostName = string.Empty;
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            try
            {
                int errorCode = -1;

                SqlCommand cmd = new SqlCommand("QSDK_GetSessionInfo");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@guid", sessionGUID);
                // The flag is sent as 1 or 0. Whether the procedure refreshes the session's
                // last-access time depends only on this value.
                cmd.Parameters.AddWithValue("@updateLastAccessedTime", bUpdateLastAccessedTime ? 1 : 0);

                DataTable resultTbl = csBase.doSelectCommand(cmd);

                // A row count other than one, for example for an unknown GUID, returns false with
                // the defaults above.
                if (resultTbl == null || resultTbl.Rows == null || resultTbl.Rows.Count != 1)
                {
                    return false;
                }

                DataRow resultRow = resultTbl.Rows[0];
                object tmpObj = null;
                tmpObj = resultRow["errorCode"];
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) errorCode = Convert.ToInt32(tmpObj);

                // errorCode keeps -1 when its column is DBNull, so only an explicit 0 lets the
                // fields be read.
                if (0 != errorCode)
                    return false;

                // Each field is copied only when it is non-null. A DBNull userId leaves 0 while
                // the method still returns true.
                tmpObj = resultRow["userId"];
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) userId = Convert.ToInt32(tmpObj);

                tmpObj = resultRow["userName"];
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) userName = Convert.ToString(tmpObj);

                tmpObj = resultRow["clientHostName"];
                if (tmpObj != null && !System.DBNull.Value.Equals(tmpObj)) clientHostName = Convert.ToString(tmpObj);
            }
            catch (Exception e)
            {
                logger.logException("GetSessionInfo", e);
                return false;
            }
            return true;
        }


        internal bool RemoveSession(string sessionGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            try
            {
                // Deletes every UMQSDKSessions row with this GUID. The result is doCommand's
                // report; an exception gives false.
                string sqlText = "DELETE UMQSDKSessions WHERE GUID = @sessionGUID";
                SqlCommand cmd = new SqlCommand(sqlText);

                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.AddWithValue("@sessionGUID", sessionGUID);

                return csBase.doCommand(cmd);
            }
            catch (Exception e)
            {
                logger.logException("RemoveSession", e);
                return false;
            }
        }

        internal List<string> getPrimarySMTPAddresses(string userGUID)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // Always returns a list, never null. On any failure it is empty, or holds whatever
            // addresses were collected before an exception.
            List<string> primarySMTPAddresses = new List<string>();
            string email = string.Empty;
            try
            {
                logger.DebugLvl("RemoveSession", 4, "Invoking stored procedure DM2GetPrimarySMTPAddresses for user:[{0}].", userGUID);
                SqlCommand cmd = new SqlCommand("DM2GetPrimarySMTPAddresses");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@userGuid", userGUID);
                DataTable dataTbl = csBase.doSelectCommand(cmd);
                if ((dataTbl != null) && (dataTbl.Rows.Count > 0))
                {
                    foreach (DataRow dr in dataTbl.Rows)
                    {
                        // The column is named by dmSecurity.Columns_APP_GUID.name. DBNull and
                        // whitespace-only values are skipped, so the list holds only non-blank
                        // strings.
                        if (dr[dmSecurity.Columns_APP_GUID.name.ToString()] != System.DBNull.Value)
                        {
                            email = Convert.ToString(dr[dmSecurity.Columns_APP_GUID.name.ToString()]);
                            if (!string.IsNullOrWhiteSpace(email))
                                primarySMTPAddresses.Add(email);
                        }

                    }

                }
            }
            catch (Exception e)
            {
                logger.logException("RemoveSession", e);
            }
            return primarySMTPAddresses;
        }

        internal bool getEULAflag(int userId, ref int EULAflag)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // Returns true unless an exception is thrown. No matching row still returns true with
            // EULAflag 0, so callers cannot tell "flag not set" from "flag is 0".
            bool retval = true;
            EULAflag = 0;
            logger.DebugLvl("csSecurity::getEULAflag", 5, "Received input param: userId :[{0}]", userId);

            // userId is an int formatted into the text. Only rows with modified = 0 and the
            // attribute name 'EULA Flag' are considered, and the read uses nolock.
            string sqlText = string.Format("SELECT top 1 attrVal FROM UMUsersProp with (nolock) WHERE componentNameId = {0} AND modified = 0 AND attrName='EULA Flag'", userId);
            try
            {
                DataTable dataTbl = csBase.doSelect(sqlText);
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    EULAflag = Convert.ToInt32(dataTbl.Rows[0][0]);
                    logger.DebugLvl("csSecurity::getEULAflag", 5, "User EULA flag: [{0}]", EULAflag);
                }
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::getEULAflag", e);
                retval = false;
            }

            return retval;
        }


        internal string GetCommCellGroupGuid(string name)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            // Returns the first matching group's GUID, or "" when there is no match, the stored
            // guid is NULL (through ISNULL), or the query throws.
            string guid = string.Empty;

            try
            {
                string command = "SELECT ISNULL(guid, '') from UMGroups WITH(NOLOCK) where name = @name";
                SqlCommand cmd = new System.Data.SqlClient.SqlCommand(command);
                cmd.Parameters.AddWithValue("@name", name);

                DataTable dt = csBase.doSelectCommand(cmd);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    guid = Convert.ToString(dt.Rows[0][0]);
                }
            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetCommCellGroupGuid", e);
            }

            return guid;
        }

        internal string GetCanonicalName(string userGuid, string userName)
        {
            EvDebugDM2Wrapper logger = LogUtil.getLogger();

            // Returns null when both inputs are blank, but "" when the lookup finds no single row
            // or throws. Callers must check for both.
            string canonicalName = string.Empty;

            if (string.IsNullOrWhiteSpace(userGuid) && string.IsNullOrWhiteSpace(userName))
            {
                logger.DebugLvl("csClient::GetCanonicalName", 5, " Both username and userguid are null");
                return null;
            }


            logger.DebugLvl("csClient::GetCanonicalName", 5, "Received input param: userName :[{0}] userGuid :[{1}]", userName, userGuid);
            string selectStatement = "select origUserGuid from UMUsers where  ";
            SqlCommand cmd = new SqlCommand();

            // The GUID takes priority. userName is used only when no non-blank GUID is given.
            if (!string.IsNullOrWhiteSpace(userGuid))
            {
                cmd.CommandText = selectStatement + " userGuid = @userGuid";
                cmd.Parameters.AddWithValue("@userGuid", userGuid);
            }
            else if (!string.IsNullOrWhiteSpace(userName))
            {
                cmd.CommandText = selectStatement + " login = @userName";
                cmd.Parameters.AddWithValue("@userName", userName);
            }
            try
            {
                DataTable dataTbl = csBase.doSelectCommand(cmd);
                // There is no TOP 1 here, so a login shared by two rows gives a row count of two
                // and the method returns "".
                if ((dataTbl != null) && (dataTbl.Rows != null) && (dataTbl.Rows.Count == 1))
                {
                    canonicalName = Convert.ToString(dataTbl.Rows[0][0]);
                }
            }
            catch (Exception e)
            {
                logger.logException("csClient::GetCanonicalName", e);
            }

            return canonicalName;
        }

        internal string GetCanonicalName(string userGuid)
        {
            // Passes a null name, so a blank GUID makes the two-argument overload return null.
            return GetCanonicalName(userGuid, null);
        }

        /// <summary>
        /// Gets the user name with the given email
        /// </summary>
        /// <param name="email">email for which username has to be found</param>
        /// <returns></returns>
        public int GetUserNameForEmail(string email, ref string userName)
        {
            // Returns the number of logins found for the email, or -1 when the procedure gives no
            // single row or throws. userName is replaced only when the count is 1; for example a
            // count of 2 returns 2 and leaves userName unchanged.
            EvDebugDM2Wrapper logger = LogUtil.getLogger();
            int record_count = -1;
            try
            {
                logger.DebugLvl("csSecurity::GetUserNameForEmail", 4, "Param: email : [{0}]", email);

                string spName = "sec_getLoginForEmail";
                SqlCommand cmd = new SqlCommand(spName);

                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@i_email", email);

                DataTable dataTable = csBase.doSelectCommand(cmd);

                /**
                 * Stored procedure 
                 * 1. fetches the number of login for given email address
                 * 2. if there is only one login/hence one output record, it fetches the username for given login
                 * 3. Output will be two columns. One containing the count of no of records.
                 *    other column (empty for count 0 or more than 1) containing the username for given login (only if there is only one record)
                 */
                if ((dataTable != null) && (dataTable.Rows != null) && (dataTable.Rows.Count == 1))
                {
                    record_count = Convert.ToInt32(dataTable.Rows[0][0]);

                    // Only if the count is 1, username has meaning, hence account for that
                    if (record_count == 1)
                    {
                        userName = Convert.ToString(dataTable.Rows[0][1]);
                        logger.Debug("csSecurity::GetUserNameForEmail", "Replacing email login {0} with username {1}", email, userName);
                    }
                    else
                    {
                        logger.Debug("csSecurity::GetUserNameForEmail", "Received {0} number of usernames for email {1}, hence erroring out", record_count, email);
                    }
                }
                else
                {
                    logger.Error("csSecurity::GetUserNameForEmail", "Error in executing stored procedure sec_getLoginForEmail for input {0}", email);
                }

            }
            catch (Exception e)
            {
                logger.logException("csSecurity::GetUserNameForEmail", e);
            }
            return record_count;
        }

    }
}
