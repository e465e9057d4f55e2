/*
 * Fetches advanced-search field rows for a site mode and group. It logs the inputs, then hands the
 * query to SQL2005.sqlAdvSearchFieldData built from this object.
 */
using System.Linq;
using System.Data;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB
{
    public class dmAdvSearchFieldData : dbBase 
    {
        public enum Columns
        {
            FieldName=0,
		    FieldLabel = 1,
		    DataType = 2,
            Container = 3,
        	IntraFieldOperators = 4,
		    UIControlType = 5,
		    DefaultValues = 6,
            IdxFieldId = 7,
            Id = 8
        }

        public dmAdvSearchFieldData()
        {

        }

        /// <summary>
        /// Copies every key of another dbBase, so the SQL layer sees the same values.
        /// </summary>
        public dmAdvSearchFieldData(dbBase t)
        {
			foreach (string key in t.dmKeys())
			{
				this[key] = t[key];
			}
        }

		public DataTable GetAdvSearchFieldData(string siteMode, int groupId)
		{
			EvDebugDM2Wrapper logger = LogUtil.getLogger();

			// Logged at level 5, with both parameters echoed for tracing.
			logger.DebugLvl(
				 "dmAdvSearchGroupData::GetAdvSearchFieldData",
				 5,
				 "Received Parameters : siteMode[{0}], groupId[{1}]",
				 siteMode,
				 groupId);

			var sqlDB = new DM2WebDB.SQL2005.sqlAdvSearchFieldData(this);
			return sqlDB.Select(siteMode, groupId);
		}
    }
}
