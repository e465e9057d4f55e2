/*
 * Pairs a login name with a SID string, storing each exactly as the constructor receives it.
 */
using System;
using XmlManagedMsg;

namespace ZenriVio
{
    class RALNEREXSecurityObject
    {
        public String LoginName;
        public String SID;
        public RALNEREXSecurityObject(String loginName, String sid)
        {
            LoginName = loginName;
            SID = sid;
        }
    }
}
