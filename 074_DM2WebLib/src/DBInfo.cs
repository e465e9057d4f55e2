/*
 * Plain holder of three public string fields, sUser, sCred and sServer, which start as null; the
 * constructor sets none of them.
 */
using System.Xml.XPath;
using System.Security.Policy;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.SqlClient;

namespace DM2WebLib
{
    public class DBInfo
    {
        public string sUser;
        public string sCred;
        public string sServer;
        public DBInfo()
        {
        }
    }

};
