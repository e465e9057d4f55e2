using System;
using System.Collections.Generic;
using System.Timers;
using ManagedLogging;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Data.SqlClient;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Services;
using System.Web.Configuration;
using System.Xml.XPath;
using System.Xml.Xsl;
using SPDocInterface;

namespace SP2K3DocServer {
    public partial class SPBackup : ISPBackup, IDisposable {
        /// <summary>
        /// One logger instance is shared by every SPBackup object because the field is static.
        /// </summary>
        private static ManagedLogger logger = new ManagedLogger();

        /// <summary>
        /// Hook for adding RSS view properties to list settings XML
        /// </summary>
        /// <param name="errExceptionMsg">Error message to be returned to the UI</param>
        /// <param name="xmlDataString">List settings XML data</param>
        protected virtual void BackupRssViewProperties(ref string errExceptionMsg,
                                    ref StringBuilder xmlDataString)
        {
        }

        /// <summary>
        /// Method used for tracking whether authentication mode has been enquired
        /// due to get the authentication mode of the target web application
        /// </summary>
        /// <returns>true</returns>
        protected virtual bool GetAuthenticationMode(
                        ref AuthenticationMode authenticationMode, ref bool allowAnonymous,
                        ref bool useBasicAuth, ref bool useIntegratedWindowsAuth, ref string errExceptionMsg)
        {
            // The base version leaves every ref argument unchanged and always reports success, so
            // callers keep whatever values they passed in.
            return true;
        }

        /// <summary>
        /// Method implementation for enquiring if version metadata backup functionality
        /// needs to use Managed API
        /// </summary>
        /// <returns>true/false based on whether Managed API is to be used or not respectively</returns>
        /// <remarks>true, since version metadata uses OMAPI</remarks>
        protected virtual bool GetVersionMetaDataUsingOMAPI(ref string errExceptionMsg, ref StringBuilder xmlDataString)
        {
            // The base version always returns true, so version metadata takes the object model
            // path unless a subclass overrides this.
            return true;
        }
        public void setUseSPDirectDip(bool value)
        {
            // This only sets the flag; it takes effect for later operations that read
            // UseSPDirectDip.
            UseSPDirectDip = value;
        }
    }

    //Type definition
    public struct SharePointListTemplateType
    {
        /// <summary>
        /// Holds the numeric list template type that sListName is paired with.
        /// </summary>
        public int iListType;
        public string sListName;

        /// <summary>
        /// Neither argument is checked, so a null name or any integer type is stored as given.
        /// </summary>
        public SharePointListTemplateType(int iType, string sName)
        {
            iListType = iType;
            sListName = sName;
        }
    }
}
