/*
 * Fetches advanced search group rows for a site mode and group id by handing this object to
 * sqlAdvSearchGroupData, whose Select produces the DataTable. The constructor taking a dbBase
 * copies every key that dmKeys reports, so the SQL helper sees the caller's values. Columns
 * numbers the result columns from Id = 0 to AllowedCount = 4.
 */
#region --- Using directives ------------------------
using System;
using System.Data;
using DM2WebLib.Utils;
using DM2WebDB.SQL2005;
using DM2WebLib;
#endregion

namespace DM2WebDB {
    public class dmAdvSearchGroupData : dbBase {
        #region --- Constants and Enums --------------
        /// <summary>
        /// Order should not be changed
        /// because we are depending upon
        /// these indices to retrieve column
        /// </summary>
        public enum Columns : int {
            Id = 0,
            Name,
            IntraGroupOperators,
            InterFieldOperators,
            AllowedCount
        }
        #endregion

        #region --- Constructors and Destructors -----

        public dmAdvSearchGroupData() {
        }

        /// <summary>
        /// Copies each key/value pair that v lists through dmKeys into this instance; keys that v
        /// does not list keep their default.
        /// </summary>
        public dmAdvSearchGroupData(dbBase v) {
            foreach (String key in v.dmKeys())
                this[key] = v[key];
        }

        #endregion

        public DataTable GetAdvSearchGroupData(String siteMode, int groupId) {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            // Only the site mode is logged, at level 5; the group id goes straight to the query.
            Logger.DebugLvl("dmAdvSearchGroupData::GetAdvSearchGroupData", 5, "Received Parameters : SiteMode[{0}]", siteMode);
            return new sqlAdvSearchGroupData(this).Select(siteMode, groupId);
        }
    }
}
