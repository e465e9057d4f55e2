/*
 * Lists every application-type map row together with the resource key and friendly name of the
 * group it belongs to.
 */
using System;
using System.Data;
using DM2WebLib.Utils;
using System.Data.SqlClient;
using DM2WebLib;

namespace DM2WebDB.SQL2005
{
    internal class sqlAppTypeData : sqlBase, IAppTypeData
    {
        internal sqlAppTypeData()
        {
        }

        internal sqlAppTypeData(dbBase b)
        {
            foreach (string s in Enum.GetNames(typeof(dmAdvSearchGroupData.Columns)))
                if (b[s] != null)
                    this[s] = b[s];
        }

        public DataTable Select()
        {
            // Because this is an inner join, map rows whose AppTypeGroupId has no matching group
            // row are left out; G.FriendlyName comes back under the column name GroupName.
            string query = "SELECT M.*, G.GroupNameResourceKey, G.FriendlyName AS GroupName FROM DMUIAppTypeMap M " +
                "JOIN DMUIAppTypeGroup G ON M.AppTypeGroupId = G.Id";
            return sqlBase.doSafeSelect(query);
        }            
    }
}
