/*
 * Loads search parameter definitions as a DataTable through sqlSearchParameter, passing this
 * object so the SQL layer gets the keys copied in by the dbBase constructor. Columns numbers the
 * expected columns from Id = 0 to DefaultValue = 5.
 */
#region --- Using directives ------------------------
using System;
using System.Data;
using DM2WebLib.Utils;
using DM2WebDB.SQL2005;
#endregion

namespace DM2WebDB{
    public class dmSearchParameter : dbBase{
        #region --- Constants and Enums --------------
        /// <summary>
        /// Order should not be changed
        /// because we are depending upon
        /// these indices to retrieve column
        /// </summary>
        public enum Columns : int {
            Id = 0,
            Name,
            DataType,
            Delimiter,
            PossibleValues,
            DefaultValue
        }
        #endregion

        #region --- Constructors and Destructors -----

        public dmSearchParameter() { }

        public dmSearchParameter(dbBase v) {
            foreach (String key in v.dmKeys())
                this[key] = v[key];
        }

        #endregion

        /// <summary>
        /// No filtering is applied; whatever SelectSearchParameter returns, including null, is
        /// passed back unchanged.
        /// </summary>
        public DataTable GetSearchParameter() {
            return new sqlSearchParameter(this).SelectSearchParameter();
        }

    }
}
