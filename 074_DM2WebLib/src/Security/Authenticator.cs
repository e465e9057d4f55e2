/*
 * Authenticates users against Active Directory through a wrapped ADAuthenticator, and can add a
 * two-factor step driven by SQL tables and stored procedures. ADServerName must be set first: most
 * public members either throw ApplicationException or dereference _adAuthenticator directly.
 * AuthenticateUserAgainstAD reads the global TFA flag and looks up the user's id. When TFA
 * applies, it hands off to TFA_AuthenticateUserAgainstAD. That method either mails PIN details
 * after a plain-password bind succeeds and returns false, or accepts a password whose last six
 * characters match a stored PIN. Successful logins record the alias in _searchUserName unless one
 * is already set, and the remaining properties forward identity data to and from the wrapped
 * ADAuthenticator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using DM2WebLib.Security.utils;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using System.Data;

namespace DM2WebLib.Security
{
    /// <summary>
    /// Holds one ADAuthenticator plus the current search user and domain; instance state is not
    /// synchronized, so one instance serves one login flow at a time.
    /// </summary>
    public class Authenticator
    {
        /// <summary>
        /// Number of trailing password characters treated as the PIN: they are compared with the
        /// stored PINs and then stripped off before the second directory bind.
        /// </summary>
        private static int TFA_PIN_SIZE = 6;

        /// <summary>
        /// The enum member names in these enums are used as text: prefixed with "@" they become
        /// stored procedure parameter names, and through ToString they become result column names,
        /// so renaming a member changes the SQL contract.
        /// </summary>
        private enum InputColumns_TFA_GetPinsForEncodedSecret
        {
            /// <summary>
            //  Parameter name : secret
            //  Data type      : varchar
            /// </summary>
            secret = 0,
        }

        private enum InputColumns_TFA_GetPinsForSecret
        {
            /// <summary>
            //  Parameter name : i_secret
            //  Data type      : varchar
            /// </summary>
            i_secret = 0,
        }

        private enum Columns_TFA_GetPinsForEncodedSecret
        {
            /// <summary>
            //  Column name    : pins
            //  Data type      : varchar
            /// </summary>
            pins = 0,
        }

        private enum Columns_TFA_GetPinsForSecret
        {
            /// <summary>
            //  Column name    : pins
            //  Data type      : varchar
            /// </summary>
            pins = 0,
        }

        private enum Columns_TFA_GetOneSecret
        {
            /// <summary>
            //  Column name    : secret
            //  Data type      : varchar
            /// </summary>
            secret = 0,
        }

        /// <summary>
        /// Shared logger; the static helpers below take it as a parameter because they cannot reach
        /// this instance field.
        /// </summary>
        private EvDebugDM2Wrapper debug = DM2WebLib.Utils.LogUtil.getLogger();
        
        /// <summary>
        /// Null until ADServerName is assigned; each assignment replaces it with a new instance.
        /// </summary>
        private ADAuthenticator _adAuthenticator;
        /// <summary>
        /// Domain part split off by the SearchUserName setter; null when the assigned name has no
        /// domain prefix.
        /// </summary>
        private string _searchDomainName;
        private string _searchUserName;
        /// <summary>
        /// Starts as notSet; only notSet and endUser let the SID lookups reach the directory.
        /// </summary>
        private UserType _typeOfUser;
        /// <summary>
        /// Only stored and returned through isMailAuthenticator.
        /// </summary>
        private bool isMailDomainAuthenticator;

        //  constructor
        public Authenticator()
        {
            _adAuthenticator = null;
            _typeOfUser = UserType.notSet;
        }

        /// <summary>
        /// Binds with the long-lived _adAuthenticator and skips the TFA check entirely, unlike
        /// AuthenticateUserAgainstAD, which binds with a fresh ADAuthenticator.
        /// </summary>
        public bool AuthenticateAgainstAD(string userAlias, string pwd,string domain, bool bUseSecureLDAP)
        {
            string functionName = "Authenticator:AuthenticateAgainstAD";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            if (_searchUserName == null)
            {
                // The alias is recorded before the bind, so it is kept even when authentication
                // fails.
                _searchUserName = userAlias;
            }

            return _adAuthenticator.AuthenticateUser(userAlias, pwd, domain, bUseSecureLDAP);
        }

        /// <summary>
        /// Runs a SELECT with up to five attempts, rebuilding the adapter each time and raising the
        /// timeout after each failure: 120s, then 130, 150, 180 and 220s. The fifth failure is
        /// logged and rethrown. On success it returns the filled table, which is empty rather than
        /// null when no row matches.
        /// </summary>
        private static DataTable doSafeSelect(string sel, EvDebugDM2Wrapper debug, params SqlParameter[] parameters)
        {
            int tries = 0;
            int CommandTime = 120;

            DataTable resultset = new DataTable();

            // The connection is not opened explicitly; SqlDataAdapter.Fill opens and closes it
            // around each attempt.
            using (var connection = new SqlConnection(dmConf.GetDorneNiaDBConnectionString()))
            {
                bool bQueryFailedOnce = false;

                while(true)
                {
                    // Drops any rows a failed Fill may have left, so a retry does not return
                    // duplicates.
                    resultset.Clear();

                    SqlDataAdapter sda = new SqlDataAdapter(sel, connection);
                    sda.SelectCommand.CommandTimeout = CommandTime;

                    if (parameters != null)
                    {
                        foreach (SqlParameter parameter in parameters)
                        {
                            // A SqlParameter can belong to only one command's collection, so each
                            // retry adds clones of the callers' parameters to the new command.
                            sda.SelectCommand.Parameters.Add(((ICloneable)parameter).Clone());
                        }
                    }

                    try
                    {
                        sda.Fill(resultset);

                        // query succeeded. return to caller.
                        break;
                    }
                    catch (Exception ex)
                    {
                        tries++;

                        if (tries < 5)
                        {
                            // this is the try that failed. adjust command timeout for next.
                            CommandTime = CommandTime + tries * 10;
                            
                            debug.DebugLvl("Authenticator::doSafeSelect", 3, "Retrying the sql command for [{0}] time.", tries);
                            debug.DebugLvl("Authenticator::doSafeSelect", 1, "CommandTime increased to [{0}]sec.", CommandTime);

                            // The SQL text and first exception are logged only once per call;
                            // later retries log just the attempt count.
                            if (!bQueryFailedOnce)
                            {
                                debug.Error("Authenticator::doSafeSelect", "SQL Query: [{0}]", sel);
                                debug.Error("Authenticator::doSafeSelect", "Exception [{0}]. Error message ...\n\t{1}", ex.GetType(), ex.Message);
                                bQueryFailedOnce = true;
                            }

                            continue;
                        }

                        // we are here because the sql has failed for 5 times. 
                        // return failure from here.
                        debug.DebugLvl("Authenticator::doSafeSelect", 3, "Returning failure after retrying the SQL command for 5 times...");                    
    
                        debug.logException("Authenticator::doSafeSelect", ex);
                    
                        connection.Close();

                        throw ex;
                    }
                }
            }

            return resultset;
        }

        /// <summary>
        /// True only when the global parameter parses as an integer above zero. For example "1" or
        /// "2" enable TFA, while "0", "yes", a missing row or a NULL value (mapped to '0') disable
        /// it. Query failures from doSafeSelect propagate.
        /// </summary>
        private static bool IsTFAEnabled(EvDebugDM2Wrapper debug)
        {
            string functionName = "Authenticator::IsTFAEnabled";
            int parsedval = 0;

            string sqlcmd = "SELECT ISNULL(value, '0') as value FROM GXGlobalParam WHERE name = 'EnableTwoFactorAuthentication'";
            DataTable Result = Authenticator.doSafeSelect(sqlcmd, debug);

            if (Result != null && Result.Rows.Count > 0)
            {
                string val = Convert.ToString(Result.Rows[0]["value"]);

                if (!Int32.TryParse(val, out parsedval))
                {
                    debug.DebugLvl(functionName, 1, "TryParse failed.");
                }
            }

            return parsedval > 0;
        }

        /// <summary>
        /// Uses the first row matching login and returns true only for a non-zero id. An unparsable
        /// id returns false with mailTo left empty, and a missing user returns false with id 0.
        /// </summary>
        private static bool GetIdForLogin(string login, EvDebugDM2Wrapper debug, out int id, out string mailTo)
        {
            string functionName = "Authenticator::GetIdForLogin";
            id = 0;
            mailTo = "";

            string sqlcmd = "SELECT ISNULL(id, '0') as id, ISNULL(email, '') as email FROM UMUsers WHERE login = @login";
            DataTable Result = Authenticator.doSafeSelect(sqlcmd, debug, new SqlParameter("@login", login));

            if (Result != null && Result.Rows.Count > 0)
            {
                string strId = Convert.ToString(Result.Rows[0]["id"]);
                if (!Int32.TryParse(strId, out id))
                {
                    debug.DebugLvl(functionName, 1, "TryParse failed.");
                    return false;
                }
                mailTo = Convert.ToString(Result.Rows[0]["email"]);
            }

            return (id != 0);
        }

        /// <summary>
        /// Reads one attribute row for the user, binding the attribute name as a parameter while
        /// embedding the integer id directly. For "OTP" the value is returned only if its created
        /// column, read as epoch seconds, is no more than 1800 seconds old. Returns true only when
        /// a non-empty value results.
        /// </summary>
        private static bool GetFromUsersPropDB(int id, string attr, EvDebugDM2Wrapper debug, out string attrVal)
        {
            string functionName = "Authenticator::GetFromUsersPropDB";
            attrVal = "";
            
            string sqlcmd = "SELECT ISNULL(attrVal, '') as value, ISNULL(created, '0') as created FROM UMUsersProp WHERE componentNameId = " + id + " AND attrName = @attrName";
            DataTable Result = Authenticator.doSafeSelect(sqlcmd, debug, new SqlParameter("@attrName", attr ?? ""));

            if (Result != null && Result.Rows.Count > 0)
            {
                debug.DebugLvl(functionName, 5, "doSafeSelect returned successfully");

                if (attr.CompareTo("OTP") == 0)
                {
                    UInt64 created = 0;
                    string strCreatedTime = Convert.ToString(Result.Rows[0]["created"]);
                    if (!UInt64.TryParse(strCreatedTime, out created))
                    {
                        debug.DebugLvl(functionName, 1, "TryParse failed for id={0}", id);
                        return false;
                    }

                    //  epoch time in seconds
                    TimeSpan epochTimeObj = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);

                    debug.DebugLvl(functionName, 5, "now={0}", (UInt64)epochTimeObj.TotalSeconds);
                    debug.DebugLvl(functionName, 5, "created={0}", created);

                    //  OTP timeout 1800s
                    if (created >= ((UInt64)epochTimeObj.TotalSeconds - 1800))
                    {
                        debug.DebugLvl(functionName, 5, "Found valid OTP in DB");
                        attrVal = Convert.ToString(Result.Rows[0]["value"]);
                    }
                }
                else
                {
                    attrVal = Convert.ToString(Result.Rows[0]["value"]);
                }
            }
            else
            {
                debug.DebugLvl(functionName, 1, "Query failed for id={0}", id);
            }

            return (attrVal != "");
        }

        /// <summary>
        /// Calls TFA_GetPinsForEncodedSecret through AuthUtils.doSelectCommand and accepts only a
        /// result of exactly one row. Any exception is swallowed and reported as false. The
        /// returned pins string is comma-separated, and callers read its first entry as a
        /// timestamp.
        /// </summary>
        private static bool GetPinsForEncodedSecret(string encodedSecret, EvDebugDM2Wrapper debug, out string pins)
        {
            string functionName = "Authenticator::GetPinsForEncodedSecret";
            string sproc = "TFA_GetPinsForEncodedSecret";
            DataTable DBResult = new DataTable();
            pins = "";

            try
            {
                SqlCommand cmd = new SqlCommand(sproc);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@" + Authenticator.InputColumns_TFA_GetPinsForEncodedSecret.secret ,  encodedSecret);

                DBResult = AuthUtils.doSelectCommand(cmd, debug);
                if (DBResult != null && DBResult.Rows != null && DBResult.Rows.Count == 1)
                {
                    pins = Convert.ToString(DBResult.Rows[0][Columns_TFA_GetPinsForEncodedSecret.pins.ToString()]);
                }
            }
            catch
            {
                debug.DebugLvl(functionName, 1, "Unable to get PINs for encoded secret");
                pins = "";
            }

            return (pins != "");
        }

        /// <summary>
        /// Same pattern as GetPinsForEncodedSecret, but passes a plain secret to
        /// TFA_GetPinsForSecret under the i_secret parameter name.
        /// </summary>
        private static bool GetPinsForSecret(string secret, EvDebugDM2Wrapper debug, out string pins)
        {
            string functionName = "Authenticator::GetPinsForSecret";
            string sproc = "TFA_GetPinsForSecret";
            DataTable DBResult = new DataTable();
            pins = "";

            try
            {
                SqlCommand cmd = new SqlCommand(sproc);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@" + Authenticator.InputColumns_TFA_GetPinsForSecret.i_secret, secret);

                DBResult = AuthUtils.doSelectCommand(cmd, debug);
                if (DBResult != null && DBResult.Rows != null && DBResult.Rows.Count == 1)
                {
                    pins = Convert.ToString(DBResult.Rows[0][Columns_TFA_GetPinsForSecret.pins.ToString()]);
                }
            }
            catch
            {
                debug.DebugLvl(functionName, 1, "Unable to get PINs for secret");
                pins = "";
            }

            return (pins != "");
        }

        /// <summary>
        /// Asks TFA_GetOneSecret for a secret to hand out; needs exactly one row, and errors become
        /// false.
        /// </summary>
        private static bool GetOneSecret(EvDebugDM2Wrapper debug, out string secret)
        {
            string functionName = "Authenticator::GetOneSecret";
            string sproc = "TFA_GetOneSecret";
            DataTable DBResult = new DataTable();
            secret = "";

            try
            {
                SqlCommand cmd = new SqlCommand(sproc);
                cmd.CommandType = CommandType.StoredProcedure;

                DBResult = AuthUtils.doSelectCommand(cmd, debug);
                if (DBResult != null && DBResult.Rows != null && DBResult.Rows.Count == 1)
                {
                    secret = Convert.ToString(DBResult.Rows[0][Columns_TFA_GetOneSecret.secret.ToString()]);
                }
            }
            catch
            {
                debug.DebugLvl(functionName, 1, "Unable to get one secret");
                secret = "";
            }

            return (secret != "");
        }

        /// <summary>
        /// Takes the last TFA_PIN_SIZE characters of the password and compares them, using
        /// culture-sensitive CompareTo, with each comma-separated entry. Example: "Passw0rd123456"
        /// with pins "1700000000,123456,654321" yields suffix "123456" and returns true. The
        /// leading timestamp entry is compared too. Passwords shorter than six characters return
        /// false.
        /// </summary>
        private static bool PasswordHasValidPin(string password, string pins, EvDebugDM2Wrapper debug)
        {
            string functionName = "Authenticator::PasswordHasValidPin";

            if (password == null || password.Length < TFA_PIN_SIZE || pins == null)
            {
                return false;
            }

            string[] arrPins = pins.Split(',');
            for (int i = 0; i < arrPins.Length; i++)
            {
                if (0 == arrPins[i].CompareTo(password.Substring(password.Length - TFA_PIN_SIZE)))
                {
                    debug.DebugLvl(functionName, 1, "Valid PIN found");
                    return true;
                }
            }

            debug.DebugLvl(functionName, 1, "No valid PIN found");
            return false;
        }

        /// <summary>
        /// Three stages. First, a stored secret is resolved to its PINs, any recent OTP is
        /// appended, and the first entry is kept as a timestamp. Second, a bind with the whole
        /// password means no PIN was typed: PIN details are mailed and the method returns false.
        /// Third, if that bind fails or throws, the password's last six characters are checked
        /// against the PINs and the rest is bound on its own.
        /// </summary>
        public bool TFA_AuthenticateUserAgainstAD(int id, string login, string mailTo, string userAlias, string pwd,string domain, bool bUseSecureLDAP)
        {
            string functionName = "Authenticator::TFA_AuthenticateUserAgainstAD";
            string lastserror = "";
            string secret = "";
            string pins = "";
            string timeStamp = "";

            // A user with no stored secret skips this block and keeps pins empty, so the later PIN
            // check cannot succeed for them in this call.
            if (GetFromUsersPropDB(id, "secret", debug, out secret))
            {
                // A stored secret whose PINs cannot be fetched ends the attempt at once, without
                // trying the directory.
                if (!GetPinsForEncodedSecret(secret, debug, out pins))
                {
                    debug.DebugLvl(functionName, 1, "Could not fetch PINs for the secret");
                    return false;
                }

                string otp = "";
                if (GetFromUsersPropDB(id, "OTP", debug, out otp))
                {
                    // The unexpired OTP becomes one more acceptable PIN entry after the secret's
                    // PINs.
                    pins += ",";
                    pins += otp;
                }
                timeStamp = pins.Split(',')[0];                
            }

            try
            {
                string errorString = "";
                int errorCode = 0;
       
                // A fresh ADAuthenticator is used for each bind, so the probe does not change the
                // identity state held in _adAuthenticator.
                ADAuthenticator pADAuthenticator = new ADAuthenticator(_adAuthenticator.ServerName);
                if (pADAuthenticator.AuthenticateUser(userAlias, pwd, domain, bUseSecureLDAP))
                {
                    // user is already authenticated, need to email secret or OTP
                    if (secret != "")
                    {
                        // An existing secret is not sent again; null is passed for it and only the
                        // timestamp goes out.
                        DM2WebLib.Security.utils.AuthUtils.EmailTFADetails(id, login, null, timeStamp, mailTo, ref errorString, ref errorCode, debug);
                        if (errorCode > 0)
                        {
                            debug.DebugLvl(functionName, 1, "secret exists. errorCode=[{0}], errorString=[{1}]", errorCode, errorString);
                        }
                    }
                    else
                    {
                        //  get one new secret at random, email it OR get pins for a secret and then email secret.
                        if (GetOneSecret(debug, out secret))
                        {
                            if (GetPinsForSecret(secret, debug, out pins))
                            {
                                timeStamp = pins.Split(',')[0];
                                DM2WebLib.Security.utils.AuthUtils.EmailTFADetails(id, login, secret, timeStamp, mailTo, ref errorString, ref errorCode, debug);
                                if (errorCode > 0)
                                {
                                    debug.DebugLvl(functionName, 1, "secret doesn't exists. errorCode=[{0}], errorString=[{1}]", errorCode, errorString);
                                }
                            }
                            else
                            {
                                debug.DebugLvl(functionName, 1, "Could not get pins for secret");  
                            }
                        }
                        else
                        {
                            debug.DebugLvl(functionName, 1, "Could not get a secret");    
                        }
                    }
                    // Every path through a successful plain-password bind returns false, so the
                    // caller must log in again with password plus PIN.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the first bind are only recorded, so the PIN check still runs
                // afterwards.
                lastserror = ex.ToString();
            }

            if (PasswordHasValidPin(pwd, pins, debug))
            {
                try
                {
                    ADAuthenticator pADAuthenticator = new ADAuthenticator(_adAuthenticator.ServerName);
                    // Example: "Passw0rd123456" is bound as "Passw0rd", its six-character PIN
                    // removed.
                    if (pADAuthenticator.AuthenticateUser(userAlias, pwd.Remove(pwd.Length-TFA_PIN_SIZE), domain, bUseSecureLDAP))
                    {
                        if (_searchUserName == null)
                        {
                            _searchUserName = userAlias;
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    lastserror = ex.ToString();
                }
            }

            // Only the last recorded exception is logged, because the second catch overwrites the
            // first.
            if (lastserror != "")
            {
                debug.DebugLvl(functionName, 1, "exception: {0}", lastserror);
            }

            {
                return false;
            }
        }

        /// <summary>
        /// Entry point for login. With TFA globally enabled and the user found and not exempt, the
        /// result is whatever TFA_AuthenticateUserAgainstAD returns. Otherwise it falls through to
        /// a single plain bind.
        /// </summary>
        public bool AuthenticateUserAgainstAD(string userAlias, string pwd,string domain, bool bUseSecureLDAP)
        {
            string functionName = "Authenticator:AuthenticateUserAgainstAD";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            if (IsTFAEnabled(debug))
            {
                int id = 0; 
                string login = "";
                if ((domain != null) && domain != "" && !userAlias.Contains(@"\")) login = domain + @"\" + userAlias;
                else login = userAlias;
                string mailTo = "";

                if (GetIdForLogin(login, debug, out id, out mailTo))
                {
                    if (!AuthUtils.IsTFADisabledForUser(id, debug))
                    {
                        return TFA_AuthenticateUserAgainstAD(id, login, mailTo, userAlias, pwd, domain, bUseSecureLDAP);
                    }
                    else
                    {
                        debug.DebugLvl(functionName, 5, "TFA is disabled for user with id={0}", id);
                    }
                }
                else
                {
                    // A login with no UMUsers row is treated as a first login and gets no second
                    // factor.
                    debug.DebugLvl(functionName,1, "GetIdForLogin failed. Could be first time login. Do not enable TFA for this first attempt.");
                }
            }

            ADAuthenticator pADAuthenticator = new ADAuthenticator(_adAuthenticator.ServerName);
            if (pADAuthenticator.AuthenticateUser(userAlias, pwd, domain, bUseSecureLDAP))
            {
                if (_searchUserName == null)
                {
                    _searchUserName = userAlias;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    
        /// <summary>
        /// Assigns the field directly, not through SearchUserName, so no domain part is split off
        /// and neither _searchDomainName nor the wrapped authenticator's SearchUserName changes.
        /// </summary>
        public bool IsUserPresentinAD(string userAlias)
        {
            string functionName = "Authenticator:IsUserPresentinAD";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            _searchUserName = userAlias;

            return _adAuthenticator.IsUserPresentinDIT(userAlias);
        }

        //  returns user and group SIDList
        private string[] GetUserandGroupSIDS(string userAlias,ref string semicolonDelimitedSIDs)
        {
            // Delegates only for notSet or endUser; for any other TypeOfUser it returns null and
            // leaves semicolonDelimitedSIDs untouched.
            string functionName = "Authenticator:GetUserandGroupSIDS";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            if (_typeOfUser == UserType.notSet || _typeOfUser == UserType.endUser)
            {
                return _adAuthenticator.GetUserandGroupSIDS(userAlias, ref semicolonDelimitedSIDs);
            }
            else
            {
                return null;
            }
        }

        //  returns user and group SIDList
        private string[] GetUserandGroupSIDS(ref string semicolonDelimitedSIDs)
        {
            // Same rule as the overload above, but lets ADAuthenticator pick the user from its own
            // state instead of an alias.
            string functionName = "Authenticator:GetUserandGroupSIDS";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            if (_typeOfUser == UserType.notSet || _typeOfUser == UserType.endUser)
            {
                return _adAuthenticator.GetUserandGroupSIDS(ref semicolonDelimitedSIDs);
            }
            else
            {
                return null;
            }
        }

        public List<string> GetUserAliases(string user)
        {
            string functionName = "Authenticator:GetUserAliases";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            return _adAuthenticator.GetUserAliases(user);
        }

        /// <summary>
        /// Returns true when any objectClass value of the account equals ADAuthenticator.USERCLASS,
        /// ignoring case.
        /// </summary>
        public bool IsUserObject(string userSamName)
        {
            string functionName = "Authenticator:IsUserObject";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }

            List<string> allClasses = _adAuthenticator.GetObjectClass(userSamName);

            foreach (string strObjecClass in allClasses)
            {
                if (strObjecClass.Equals(ADAuthenticator.USERCLASS, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as IsUserObject, but against ADAuthenticator.GROUPCLASS.
        /// </summary>
        public bool IsGroupObject(string groupSamName)
        {
            string functionName = "Authenticator:IsGroupObject";

            if (_adAuthenticator == null)
            {
                debug.DebugLvl(functionName, 1, "Active Directory Server is not specified, Please set the server name");

                throw new ApplicationException("Active Directory Server is not specified, Please set the server name");
            }


            List<string> allClasses = _adAuthenticator.GetObjectClass(groupSamName);

            foreach (string strObjecClass in allClasses)
            {
                if (strObjecClass.Equals(ADAuthenticator.GROUPCLASS, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the guarded methods above, this dereferences _adAuthenticator directly, so
        /// ADServerName must already be set.
        /// </summary>
        public string GetResourceDomainUserDisplayName(string adminDomainADUserSID)
        {
            return _adAuthenticator.GetResourceDomainUserDisplayName(adminDomainADUserSID);
        }

        public string ADServerName
        {
            set
            {
                // Values set earlier through the forwarding properties below lived on the previous
                // instance, and they, along with _searchUserName, are not copied into the new one.
                _adAuthenticator = new ADAuthenticator(value);
            }
            get
            {
                if (_adAuthenticator == null)
                {
                    return null;
                }
                else return _adAuthenticator.ServerName;
            }
        }

        /// <summary>
        /// Null until a server is set; otherwise reports the fully qualified name the wrapped
        /// authenticator logged in with.
        /// </summary>
        public string ServiceUserName
        {
            get
            {
                if (_adAuthenticator == null)
                {
                    return null;
                }
                else
                {
                    return _adAuthenticator.CurrentLoginFQUserName;
                }
            }
        }

        public string SearchUserName
        {
            set
            {
                if ((value != null) && (value.Length > 0))
                {
                    _searchUserName = value.Substring(value.LastIndexOf('\\') + 1);
                    if (value.LastIndexOf('\\') > 0)
                    {
                        _searchDomainName = value.Substring(0, value.LastIndexOf('\\'));
                    }
                    else
                    {
                        _searchDomainName = null;
                    }
                    // The name reaches the wrapped authenticator only if it already exists;
                    // setting ADServerName afterwards does not pass it on.
                    if (_adAuthenticator != null)
                    {
                        _adAuthenticator.SearchUserName = _searchUserName;
                    }
                }
            }
            get { return _searchUserName; }
        }
        
        public string FullyQualifiedSearchUserName
        {
            get
            {
                if ((_searchDomainName == null) || (_searchDomainName.Length == 0))
                {
                    if ((_searchUserName == null) || (_searchUserName.Length == 0)) return "";
                    else  return _searchUserName;
                }
                else
                {
                    if ((_searchUserName == null) || (_searchUserName.Length == 0)) return "";
                    else 
                        return _searchDomainName + "\\" + _searchUserName;
                }
            }
        }

        /// <summary>
        /// Returns the address ADAuthenticator found; the log records only whether that result was
        /// non-empty.
        /// </summary>
        public string DoesADContainSmtpAddress(string smtp)
        {
            string functionName = "Authenticator:DoesADContainSmtpAddress";

            string smtpaddressfound = string.Empty;
            smtpaddressfound = _adAuthenticator.DoesADContainSMTPAddress(smtp);

            debug.DebugLvl(functionName, 4, "Smtp:[{0}], SmtpFound?:[{1}]", smtp, !string.IsNullOrEmpty(smtpaddressfound));

            return smtpaddressfound;
        }

        public void SetDummyValues(string user)
        {
            SearchUserName = user;
            SIDsCommaDelimitedList = "S-1-0-0";
            UserDisplayName = SearchUserName;
            SMTPAddress = SearchUserName;
            ADUserGUID = Guid.Empty.ToString();
            ADUserAndGroupGUIDs = Guid.Empty.ToString();
            SidCommaDelimitedStringWithGrpMembers = "S-1-0-0";
            SMTPHistory = "";
            UserSID = "S-1-0-0"; 
        }

        /// <summary>
        /// This and the following properties forward straight to _adAuthenticator without a null
        /// check, except where a getter tests it explicitly.
        /// </summary>
        public string SIDsCommaDelimitedList
        {
            set { _adAuthenticator.SidCommaDelimitedString = value; }
            get { return _adAuthenticator.SidCommaDelimitedString; }
        }

        public string SIDsCommaDelimitedListExclWKSids
        {
            get { return _adAuthenticator.SidCommaDelimitedStringExclWKSids; }
        }


        public string SidCommaDelimitedStringWithGrpMembers
        {
            set { _adAuthenticator.SidCommaDelimitedStringWithGrpMembers = value; }
            
            get { return _adAuthenticator.SidCommaDelimitedStringWithGrpMembers; }
        }

        public string SidCommaDelimitedStringWithGrpMembersExclWKSids
        {
            get { return _adAuthenticator.SidCommaDelimitedStringWithGrpMembersExclWKSids; }
        }



        public string ADUserGUID
        {
            // The getter tolerates an unset server and returns null, but the setter does not.
            get
            {
                if (_adAuthenticator != null)
                    return _adAuthenticator.ADUserGUID;
                return null;
            }
            set
            {
                _adAuthenticator.ADUserGUID = value;
            }
        }

        public string ADUserSID
        {
            get
            {
                if (_adAuthenticator != null)
                    return _adAuthenticator.ADUserSID;
                return null;
            }
            set
            {
                _adAuthenticator.ADUserSID = value;
            }
        }

        public string ADUserAndGroupGUIDs
        {
            get
            {
                if (_adAuthenticator != null)
                    return _adAuthenticator.GuidCommaDelimitedString;
                return null;
            }
            set
            {
                _adAuthenticator.GuidCommaDelimitedString = value;
            }
        }

        public string ADGroupMembersGUIDs
        {
            get
            {
                if (_adAuthenticator != null)
                    return _adAuthenticator.GuidMembersCommaDelimitedString;
                return null;
            }
            set
            {
                _adAuthenticator.GuidMembersCommaDelimitedString = value;
            }
        }

        public string UserSID
        {
            // Writes the same underlying value as the ADUserSID setter.
            set { _adAuthenticator.ADUserSID = value; }

            get
            {
                // With no cached SID, it asks the directory for the SID of _searchUserName.
                if ((_adAuthenticator.ADUserSID == null))
                {
                    return _adAuthenticator.GetUserSID(_searchUserName);
                }
                else return _adAuthenticator.ADUserSID;
            }
        }

        public string UserDisplayName
        {
            set { _adAuthenticator.UserDisplayName = value; }
            get { return _adAuthenticator.UserDisplayName; }
        }

        public string SMTPAddress
        {
            set { _adAuthenticator.SMTPAddress = value; }
            get { return _adAuthenticator.SMTPAddress; }
        }

        public string SMTPHistory
        {
            set { _adAuthenticator.SMTPHistory = value; }
            get { return _adAuthenticator.SMTPHistory; }
        }

        /// <summary>
        /// Array form of the SIDs, read from the wrapped authenticator.
        /// </summary>
        public string[] SIDList
        {
            get { return _adAuthenticator.SidArrayList; }
        }

        /// <summary>
        /// Read by the private SID lookups; anything other than notSet or endUser makes them return
        /// null.
        /// </summary>
        public UserType TypeOfUser
        {
            set { _typeOfUser = value; }
            get { return _typeOfUser; }
        }

        public string[] DirectoryUserGroupNames
        {
            get { return _adAuthenticator.ADUserGroupCommonNames; }
        }

        public bool isMailAuthenticator
        {
            set { isMailDomainAuthenticator = value; }
            get { return isMailDomainAuthenticator; }
        }

    }
}
