/*
 * Reads and saves a user's preferred value for a search parameter through sqlSearchParameter. A
 * null or empty user GUID is turned away before any query. Reading takes PreferredValue from the
 * first returned row. Saving counts as successful whenever the SQL layer returns a table.
 */
#region --- Using directives ------------------------
using System;
using System.Data;
using DM2WebLib.Utils;
using DM2WebDB.SQL2005;
using DM2WebLib;
#endregion

namespace DM2WebDB {
    public class dmSearchParamPreference : dbBase {
        #region --- Constants and Enums --------------
        /// <summary>
        /// Order should not be changed
        /// because we are depending upon
        /// these indices to retrieve column
        /// </summary>
        public enum Columns : int {
            /// <summary>
            /// Unnumbered, so Name is 0, UserGuid 1 and PreferredValue 2.
            /// </summary>
            Name,
            UserGuid,
            PreferredValue
        }
        #endregion

        #region --- Constructors and Destructors -----

        public dmSearchParamPreference() { }

        public dmSearchParamPreference(dbBase v) {
            foreach (String key in v.dmKeys())
                this[key] = v[key];
        }

        #endregion

        /// <summary>
        /// Returns null for an empty GUID or when no row is found; when several rows come back,
        /// only the first is used, and a database null comes back as whatever the DataRow holds.
        /// </summary>
        public Object GetSearchParamPreference(int paramId, String userGuid) {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            Logger.DebugLvl("dmSearchParamPreference::GetSearchParamPreference", 5, "Received Parameters : ParamID[{0}], UserGuid[{1}]", paramId, userGuid);
            Object value = null;
            if (userGuid != null && userGuid.Length > 0) {
                DataTable dt = new sqlSearchParameter(this).SelectSearchParamPreference(paramId, userGuid);
                if (dt != null && dt.Rows != null && dt.Rows.Count > 0) {
                    // The column is found by the enum member's name, "PreferredValue", not by its
                    // position.
                    value = dt.Rows[0][dmSearchParamPreference.Columns.PreferredValue.ToString()];
                }
            }
            return value;
        }
        /// <summary>
        /// True only when the SQL layer returns a non-null DataTable, even an empty one; false for
        /// an empty GUID or a null result.
        /// </summary>
        public Boolean SaveParamPreference(String paramName, String userGuid, String preferredValue) {
            EvDebugDM2Wrapper Logger = LogUtil.getLogger();
            Logger.DebugLvl("dmSearchParamPreference::SaveParamPreference", 5, "Received Parameters : ParamName[{0}], UserGuid[{1}], PreferredValue[{2}]", paramName, userGuid, preferredValue);
            if (userGuid != null && userGuid.Length > 0) {
                DataTable dt = null;
                dt = new sqlSearchParameter(this).SaveSearchParamPreference(paramName, userGuid, preferredValue);
                
                if (dt != null) {
                    return true;
                }
            }
            return false;
        }
    }
}
