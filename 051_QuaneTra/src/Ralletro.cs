/*
 * Ralletro is a BrilaFen whose constructor installs RALNEREXContentDeployment2010 as its content
 * deployment component and which adds only debug logging to base initialization.
 */
using System.Data.SqlClient;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

using XmlManagedMsg;
using MileRelInterfaceNamespace;
using ZenriVio;
using CVSPUtilsNamespace;

namespace QuaneTra
{
    public class Ralletro : BrilaFen
    {
        public Ralletro()
        {
            CVSPLogger.debug("Loaded SharePoint 2010 Document Server");

            // Initialise 12hive version specific class
            m_contentDeployment = new RALNEREXContentDeployment2010();
        }
        /// <summary>
        /// Returns false without logging when base initialization fails; otherwise logs and
        /// succeeds.
        /// </summary>
        public override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }
            CVSPLogger.debug("Initialising SharePoint 2010 Document Server");
            return true;
        }
    }
}
