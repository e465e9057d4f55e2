/*
 * Wraps admin preference data access: each instance method builds a fresh SQL2005.sqlAdminPref,
 * hands it this object and returns its DataTable unchanged. No state is kept between calls. The
 * enums number, from zero, the fields of preference values, default fields and filter conditions.
 */
using System.Data;
using DM2WebDB.dmInterface;

namespace DM2WebDB
{
    public class dmAdminPref : dmBase
    {

        public enum columns
        {
            PreferenceValue = 0,
            FilterCondition = 1
        }
        public enum ePreferenceValue
        {
            ViewName=0,
            PrefName=1,
            PrefValue=2,
            CreatedBy=3,
            CreatedTime=4,
            ModifiedBy=5,
            ModifiedTime=6
        }

		public enum eDefaultFields
		{
			FieldLabel = 0,
			DataType = 1,
			UIControlType = 2,
			DefaultValues = 3,
            InitialDefaultValue = 4,
        }
        public enum eFilterCondition
        {
            ViewNames=0,
            IsCustom=1,
            PrefNames=2
        }

        public dmAdminPref()
        {
        }

		public DataTable getDefaultAdminPref(string prefNames, bool isCustom, string siteMode)
		{
            // A new SQL object is made on every call and given this instance, so calls share
            // nothing through it.
            SQL2005.sqlAdminPref db = new  SQL2005.sqlAdminPref(this);
            return db.getDefaultAdminPref(prefNames, isCustom, siteMode);
		}

        public DataTable getAdminPref()
        {
            SQL2005.sqlAdminPref db = new SQL2005.sqlAdminPref(this);
            return db.getAdminPref();
        }

        /// <summary>
        /// The raw XML goes straight to select; no null or empty check is done here.
        /// </summary>
        public DataTable adminPrefOperation(string iXml)
        {
            SQL2005.sqlAdminPref db = new SQL2005.sqlAdminPref(this);
            return db.select(iXml);
        }
        public DataTable getViewNames(string notEqual)
        {
            SQL2005.sqlAdminPref db = new SQL2005.sqlAdminPref(this);
            return db.selectViewName(notEqual);
        }

        /// <summary>
        /// Static, so it needs no instance; it forwards to the static method of the same name and
        /// adds no logic.
        /// </summary>
        public static string getViewId(int binaryWeightage)
        {
            return SQL2005.sqlAdminPref.getViewId(binaryWeightage);
        }

        public DataTable getUserNames()
        {
            SQL2005.sqlAdminPref db = new SQL2005.sqlAdminPref(this);
            return db.selectUserName();
        }
    }
}
