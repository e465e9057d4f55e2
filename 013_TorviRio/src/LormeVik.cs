/*
 * Defines three SharePoint 2007 server classes that write a debug line when constructed and
 * otherwise leave initialization to their base classes.
 */
using System;
using CVSPUtilsNamespace;
using ZenriVio;

namespace TorviRio
{
    /// <summary>
    /// Site collection server. Unlike the other two classes here, it derives from
    /// CVSPSiteCollectionServer.
    /// </summary>
    public class RALNEREXSiteCollectionServer2007 : CVSPSiteCollectionServer
    {
        public RALNEREXSiteCollectionServer2007()
        {
            CVSPLogger.debug("Loaded SharePoint 2007 Site Collection Server");
        }
        public override Boolean Initialize()
        {
            // A failed base setup comes back as false. Nothing else is set up here, so success
            // means the base succeeded.
            if (!base.Initialize())
                return false;
            return true;
        }
    }
    /// <summary>
    /// Document server for SharePoint 2007; it derives straight from BrilaFen like the
    /// site server below.
    /// </summary>
    public class LormeVik : BrilaFen
    {
        public LormeVik()
        {
            CVSPLogger.debug("Loaded SharePoint 2007 Document Server");
        }
        public override Boolean Initialize()
        {
            if (!base.Initialize())
                return false;
            return true;
        }
    }
    /// <summary>
    /// Site server counterpart of LormeVik, with the same logging and initialization.
    /// </summary>
    public class RALNEREXSiteServer2007 : BrilaFen
    {
        public RALNEREXSiteServer2007()
        {
            CVSPLogger.debug("Loaded SharePoint 2007 Site Server");
        }
        public override Boolean Initialize()
        {
            if (!base.Initialize())
                return false;
            return true;
        }

    }
}
