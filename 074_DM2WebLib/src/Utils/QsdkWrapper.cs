/*
 * Opens a QSDK session for one instance when constructed and closes it in Dispose. Callers should
 * wrap it in using so that each initialize is paired with a deinitialize.
 */
using System;
using QSDKApiCsWrapper.QSDKApi;
using QSDKApiCsWrapper.QSDKEnum;
using QSDKApiCsWrapper.QSDKDefinitions;

namespace DM2WebLib.Utils
{
    //This custom Search wrapper
    public class QsdkWrapper : QsdkApiWrapper, IDisposable
    {
        public QsdkWrapper()
        {
            uint res = QSDKInitialize_NOSTL("", dmConf.getFocus(), "", "", false, false, false);
        }

        public QsdkWrapper(string instanceName)
        {
            // A null or empty instance name falls back to the configured focus instance, the same
            // one the parameterless constructor uses.
            if (String.IsNullOrEmpty(instanceName))
                instanceName = dmConf.getFocus();

            uint res = QSDKInitialize_NOSTL("", instanceName, "", "", false, false, false);
        }


        #region IDisposable Members

        /// <summary>
        /// Implement IDisposable
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Errors while deinitializing are logged, not rethrown, so Dispose never
                // propagates an exception.
                try
                {
                    QSDKDeInitialize();
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().logException("QsdkWrapper::Dispose()", ex);
                }
            }
        }
        #endregion
    }
}
