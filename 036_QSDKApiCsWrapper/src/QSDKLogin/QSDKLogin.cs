/*
 * Wraps the SDK session calls. qLogin calls initialize and then login, and qLogout calls logout
 * and then deinitialize; each stops at the first call that does not return Success. Both store the
 * last status in mQsdkErrorCode and a message in mQsdkErrorString. Callers read these once through
 * ErrorCode and ErrorString, and each read clears the value.
 */
using System;
using QSDKApiCsWrapper.QSDKApi;
using QSDKApiCsWrapper.QSDKDefs;
using QSDKApiCsWrapper.QSDKEnum;
using System.Runtime.InteropServices;

namespace QSDKApiCsWrapper.QSDKLogin
{
    public class QSDKLogin
    {
        private static int SIZE = 100000;
        private uint mQsdkErrorCode;
        private string mQsdkErrorString;
        /// <summary>
        /// Reading clears the code to 0, so a second read after a failure returns 0; save the value
        /// the first time.
        /// </summary>
        public uint ErrorCode { get { uint ret = mQsdkErrorCode; mQsdkErrorCode = 0; return ret; } }

        /// <summary>
        /// A null message comes back as an empty string, and each read resets the stored message to
        /// empty.
        /// </summary>
        public string ErrorString { get { string ret = new string((mQsdkErrorString ?? "").ToCharArray()); mQsdkErrorString = ""; return ret; } }
       

        /// <summary>
        /// Returns true only if both native calls return Success; if initialize fails, login is
        /// skipped. Exceptions are caught and turned into a false result.
        /// </summary>
        public bool qLogin(ref QInitializeParameters initParams, ref QLoginParameters loginParams, bool loginFlag, [In][Out] ref String token)
        {
            try
            {

                // Null strings are passed as string.Empty, so the native side never receives a
                // null for these four arguments.
                mQsdkErrorCode = QsdkApiWrapper.QSDKInitialize_NOSTL(initParams.draraNor == null ? string.Empty : initParams.draraNor, initParams.vmName == null ? string.Empty : initParams.vmName, initParams.tokenFileLocation == null ? string.Empty : initParams.tokenFileLocation, initParams.tokenString == null ? string.Empty : initParams.tokenString, initParams.useTokenFile, initParams.useTokenString, initParams.useSessionFile);
                if (mQsdkErrorCode != (uint)QsdkStatus.Success)
                {
                    this.mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                    return false;
                }

                mQsdkErrorCode = QsdkApiWrapper.QSDKLoginApi_NOSTL(
                    (loginParams.user == null ? string.Empty : loginParams.user),
                    (loginParams.password == null ? string.Empty : loginParams.password),
                    (loginParams.principalName == null ? string.Empty : loginParams.principalName),
                    (loginParams.domainName == null ? string.Empty : loginParams.domainName),
                    (loginParams.tokenFile == null ? string.Empty : loginParams.tokenFile),
                    (loginParams.tokenString == null ? string.Empty : loginParams.tokenString),
                    loginParams.providerId,
                    loginParams.flags,
                    loginParams.forceLogin,
                    loginParams.isTokenFile,
                    loginParams.giveToken);

                if (mQsdkErrorCode != (uint)QsdkStatus.Success)
                {
                    this.mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Uses the inner exception's text when there is one. ErrorCode is not set here, so
                // it holds whatever status was stored last.
                this.mQsdkErrorString = (e.InnerException != null) ? e.InnerException.ToString() : e.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no try/catch, so exceptions from the native calls reach the caller. Deinitialize
        /// runs only after logout succeeds.
        /// </summary>
        public bool qLogout(ref QLogoutParameters logoutParams)
        {
            mQsdkErrorCode = QsdkApiWrapper.QSDKLogout_NOSTL(logoutParams.logoutALL, (logoutParams.tokenFile == null ? string.Empty : logoutParams.tokenFile), (logoutParams.tokenString == null ? string.Empty : logoutParams.tokenString), logoutParams.isTokenFile, logoutParams.isTokenString);
            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                this.mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }
            mQsdkErrorCode = QsdkApiWrapper.QSDKDeInitialize();
            if (mQsdkErrorCode != (uint)QsdkStatus.Success)
            {
                this.mQsdkErrorString = QsdkApiWrapper.GetErrorString(mQsdkErrorCode);
                return false;
            }
            return true;
        }
    }
}
