/*
 * Wraps a non-empty user GUID in braces and hands the lookup to DorneNia.csDelegate, which is
 * given this object and the key values copied into it.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

using DM2WebLib;

namespace DM2WebDB
{
    public class dmDelegate : dbBase
    {
        #region "enums"
        
        public enum Column
        {
            folder,
            mailboxUserGUID,
            mailboxUserName,
            rights
        }

        #endregion

        public dmDelegate()
        {
        }

        public dmDelegate(dbBase v)
        {
            foreach (string k in v.dmKeys())
            {
                this[k] = v[k];
            }
        }

        public DataTable GetDelegateInfo(string userGUID)
        {
            if(!string.IsNullOrEmpty(userGUID))
            {
                // Example: abc becomes {abc}; a null or empty GUID skips this step and is passed
                // on unchanged.
                userGUID = "{" + userGUID +"}";
            }
            return new DorneNia.csDelegate(this).GetDelegateInfo(userGUID);
        }
    }
}
