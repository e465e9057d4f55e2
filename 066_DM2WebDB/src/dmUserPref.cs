/*
 * Holds one user preference row as named column values and reads, deletes and pages preferences
 * and sessions through a sqlUserPrefs built from this object. getUserPreference narrows the paged
 * select to a single value.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using DM2WebLib.Utils;
using DM2WebLib;
using DM2WebDB.SQL2005;

namespace DM2WebDB
{
    public class dmUserPref : dbBase
    {

        public enum Columns
        {
            UserPrefName = 0,
            UserGUID,
            UserPrefValue,
            CreateTime,
            ViewName,
            UserName,
            Setting,
            LastModifiedTime,
            IpAddress
        };

        /// <summary>
        /// CreateTime defaults to the current UTC time, and the copy constructor replaces it when
        /// the source has one.
        /// </summary>
        public dmUserPref()
        {
            this[Columns.CreateTime.ToString()] = System.DateTime.UtcNow;
        }

        public dmUserPref(dbBase v) : this()
        {
            Array a = Enum.GetNames(typeof(Columns));
            foreach (string col in a)
            {
                if (v[col] != null)
                    this[col] = v[col];
            }
        }

        /// <summary>
        /// The enum member's name is used as the stored preference name.
        /// </summary>
        public bool Delete(EDMUserPreference userPrefName, string userGUID)
        {            
            return new sqlUserPrefs(this).Delete(userPrefName.ToString(), userGUID);
        }

        public DataTable getUserPreferences(string userGUID,  string viewId, string preferenceList, string siteMode, int offset, int limit, string orderByClause, ref long totalCount)
        {
            return new sqlUserPrefs(this).Select(userGUID, viewId, preferenceList, siteMode, offset, limit, orderByClause, ref totalCount);
        }

        /// <summary>
        /// Requests one row, offset 0 and limit 1, passing the name as the preference list with no
        /// site mode or ordering, and discards the total count. Returns the first row's
        /// UserPrefValue, or an empty string when no row matches or the value is DBNull.
        /// </summary>
        public string getUserPreference(string userGUID, string viewId, string preferenceName)
        {
            String preferenceValue = String.Empty;
            long totalCount = 0;
            DataTable tbl = getUserPreferences(userGUID, viewId, preferenceName, "", 0, 1, String.Empty, ref totalCount);
            if (tbl != null && tbl.Rows != null && tbl.Rows.Count > 0)
            {
                if (tbl.Rows[0][dmUserPref.Columns.UserPrefValue.ToString()] != DBNull.Value)
                {
                    preferenceValue = Convert.ToString(tbl.Rows[0][dmUserPref.Columns.UserPrefValue.ToString()]);
                }
            }
            return preferenceValue;
        }

        public DataTable getAllUsersSession(Int32 offset, Int32 limit, string orderByClause, ref long totalCount)
        {
            return new sqlUserPrefs(this).SelectSession(offset, limit, orderByClause, ref totalCount);
        }
    }
}
