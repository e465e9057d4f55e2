/*
 * Holds values copied from another dbBase and hands out the SQL-backed IAppTypeData
 * implementation.
 */
using System;
using DM2WebLib;

namespace DM2WebDB
{
	public class dmAppTypeData : dbBase
	{
		public dmAppTypeData()
		{
		}

		public dmAppTypeData(dbBase t)
		{
			// Only keys named by dmAdvSearchGroupData.Columns are copied, and null values are
			// skipped, leaving those keys unset.
			string[] keySet = Enum.GetNames(typeof(dmAdvSearchGroupData.Columns));
			foreach (string key in keySet)
			{
				if (t[key] != null)
					this[key] = t[key];
			}
		}

		public IAppTypeData GetAppTypeDataInstace()
		{
			return new DM2WebDB.SQL2005.sqlAppTypeData();
		}
	}
}
