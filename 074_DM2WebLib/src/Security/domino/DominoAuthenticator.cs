/*
 * Authenticates a user against a Domino server through QsdkApiWrapper and keeps the resulting NSF
 * file name and canonical name on the instance. DominoLogin checks its arguments and calls
 * AuthenticateDominoUser with output buffers. It counts as success only when the return code is
 * zero and the canonical name is non-empty, and it stores that outcome in isAuthenticated.
 * RetrieveCanonicalName looks the canonical name up by user and domain and overwrites
 * CanonicalName only on a successful, non-empty result.
 */
using System;
using System.Text;
using DM2WebLib.Utils;
using QSDKApiCsWrapper.QSDKApi;

namespace DM2WebLib.Security.domino
{
    public class DominoAuthenticator
    {
        /// <summary>
        /// Capacity of the StringBuilder buffers that the native calls fill with path and name
        /// output.
        /// </summary>
        private const int SIZE = 1024;

        private EvDebugDM2Wrapper debug;

        /// <summary>
        /// Written only at the end of a DominoLogin call that completes without throwing.
        /// </summary>
        private bool isAuthenticated = false;

        private string userName = string.Empty;

        private string domainName = string.Empty;

        private string fileName;

        private string canonicalName;

        public DominoAuthenticator() 
        {
            debug = LogUtil.getLogger();
        }

        public bool DominoLogin(string userName, string password, string hostName, string domainName, int port)
        {
            string functionname = "DominoAuthenticator:DominoLogin";
            uint returnCode = 0;

            // Any empty string or a port of zero or below throws ArgumentException, and the
            // password appears in the message only as "XXX" or "Null/Empty".
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(hostName) && !string.IsNullOrEmpty(domainName) &&
                port > 0)
            {
                this.userName = userName;
                this.domainName = domainName;

                StringBuilder nsfPath = new StringBuilder(SIZE);
                StringBuilder cName = new StringBuilder(SIZE);

                try
                {
                    // The native call is made while a QsdkWrapper instance is alive, and that
                    // instance is disposed right afterwards.
                    using (QsdkWrapper qsdkWrap = new QsdkWrapper())
                    {
                        returnCode = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.AuthenticateDominoUser(userName, userName.Length, password,
                                     password.Length, hostName, domainName, port, nsfPath, cName, dmConf.getInstanceName());
                    }

                    
                    if (returnCode == 0)
                    {
                        NSFFileName = nsfPath.ToString();
                        CanonicalName = cName.ToString();

                        // A zero return code with no canonical name is downgraded to failure by
                        // setting returnCode to 1.
                        if (string.IsNullOrEmpty(CanonicalName))
                        {
                            returnCode = 1;
                            debug.DebugLvl(functionname, 1, "Login failed to domino server for User:[{0}], HostName:[{1}] DomainName:[{2}] CanonicalName:[{3}] NSF FileName:[{4}]",
                                                        userName, hostName, domainName, CanonicalName, NSFFileName);
                        }
                        else
                            debug.DebugLvl(functionname, 2, "Login succeeded to domino server for User:[{0}], HostName:[{1}] DomainName:[{2}] CanonicalName:[{3}] NSF FileName:[{4}]",
                                                        userName, hostName, domainName, CanonicalName, NSFFileName);
                    }
                    else
                        debug.DebugLvl(functionname, 1, "Unable to login to domino server for User:[{0}], HostName:[{1}] and DomainName:[{2}]",
                        userName, hostName, domainName);
                }
                catch (Exception e)
                {
                    debug.logException(functionname, e);
                    // The exception is logged and rethrown, so isAuthenticated keeps whatever
                    // value it had before.
                    throw e;
                }
            }
            else
                throw new ArgumentException(String.Format("One of the Arguments supplied was invalid.UserName[{0}], Pass:[{1}], HostName:[{2}], DomainName:[{3}]",
                    userName, String.IsNullOrEmpty(password) ? "Null/Empty" : "XXX", hostName, domainName));

            isAuthenticated = returnCode == 0 ? true : false;

            return returnCode == 0 ? true : false;            
        }

        //This function can be invoked Only when the user is Authenticated.
        public void RetrieveCanonicalName(string userName, string domainName)
        {
            string functionname = "DominoAuthenticator:GetCanonicalName";
            uint returnCode = 0;

            // Only the arguments are checked here; isAuthenticated is not consulted, and invalid
            // input is logged rather than thrown.
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(domainName))
            {

                try
                {
                    StringBuilder cName = new StringBuilder(SIZE);

                    using (QsdkWrapper qsdkWrap = new QsdkWrapper())
                    {
                        returnCode = QSDKApiCsWrapper.QSDKApi.QsdkApiWrapper.LookupNotesUserInfo(userName, domainName, cName);
                    }

                    // A failed or empty lookup leaves the previous CanonicalName in place.
                    if (returnCode == 0 && cName != null && !string.IsNullOrEmpty(cName.ToString()))
                    {
                        CanonicalName = cName.ToString();
                    }
                }
                catch (Exception e)
                {
                    debug.logException(functionname, e);
                    throw e;
                }
            }
            else
                debug.DebugLvl(functionname, 1, "Unable to service the request as the User is not Authenticated");

        }

        public string NSFFileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public string CanonicalName
        {
            get
            {
                return canonicalName;
            }
            set
            {
                canonicalName = value;
            }
        }
    }
}
