using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DM2WebLib;

namespace DM2WebDB
{
	/// <summary>
	/// Keeps a per-instance copy of the caller's keys and resolves them to a connection string
	/// through a process-wide map built once per AppDomain.
	/// </summary>
	public class connectionMap : dbBase
	{
		// This is the static member of all connection strings.
		// In this context, we are mapping <DB>, <Identifier> to the specific SQL DB Connection String
		private static Dictionary<string, Dictionary<string, string>> DBList = null;

		/// <summary>
		/// Runs once, on first use of the type; if the stored procedure returns no rows, DBList
		/// stays null and every lookup returns null.
		/// </summary>
		static connectionMap()
		{
			// query to get DB Connection String
			string sqlDBConfig = "exec sp_dm2_GetConnectionConfig ";
            DataTable rawConnFromDB = DM2WebDB.SQL2005.sqlBase.execStoredProcWithNoArgs(sqlDBConfig);
			if ((rawConnFromDB != null) && (rawConnFromDB.Rows.Count > 0))
			{
				foreach (DataRow dr in rawConnFromDB.Rows)
				{
					var sqlConnBuilder = new SQL2005.sqlConnectionBuilder(dr);
					string dbconnectionStr = sqlConnBuilder.determineConnectionString();
					string dbName = sqlConnBuilder.getDBName();
					// Only the first row creates DBList; later rows either add an identifier to an
					// existing database entry or add a new database entry.
					if ((DBList != null) && (DBList.Count > 0))
					{
						// OK, we have already existing entries
						// Check if we have the Key by the name [dbName]
						if (DBList.ContainsKey(dbName.ToString()))
						{
							// If we have the Key, then the value corresponding to it
							// would be another Dictionary. Get the Dictionary
							var dicVals = DBList[dbName.ToString()];
							Dictionary<string, string> connMap = dicVals;
							if ((connMap != null) && (connMap.Count > 0))
							{
								// See if the entry also contains the Identifier as its sub key
								if (!connMap.ContainsKey(sqlConnBuilder.getIdentifier()))
								{
									// A duplicate database and identifier pair keeps the first
									// connection string seen; later rows for the same pair are
									// ignored.
									connMap.Add(Convert.ToString(sqlConnBuilder.determineIdentifier()), Convert.ToString(dbconnectionStr));
								}
							}
						}
						else
						{
							// We do not have the Key for connection string at all
							var connMap = new Dictionary<string, string>();
							connMap.Add(Convert.ToString(sqlConnBuilder.getIdentifier()), Convert.ToString(dbconnectionStr));
							DBList.Add(Convert.ToString(dbName), connMap);
						}
					}
					else
					{
						DBList = new Dictionary<string, Dictionary<string, string>>();
						var connMap = new Dictionary<string, string>();
						connMap.Add(Convert.ToString(sqlConnBuilder.getIdentifier()), Convert.ToString(dbconnectionStr));
						DBList.Add(Convert.ToString(dbName), connMap);
					}
				}
			}
		}

		// Constructor on base and make a copy
		public connectionMap(dbBase mydict)
		{
			// Copies every key and value from the source so lookups use the caller's database and
			// identifier selection.
			foreach (string key in mydict.dmKeys())
			{
				this[key] = mydict[key];
			}
		}

		/// <summary>
		/// Returns the connection string for the first key whose value is a List&lt;string&gt; with
		/// a mapped identifier, or null when none matches.
		/// </summary>
		public string GetDBConnectionString()
		{
			var loggerWrapper = DM2WebLib.Utils.LogUtil.getLogger();

			string dbName = null;
			foreach (string key in dmKeys())
			{
				dbName = key;
				object DBVal = dmKeyValue(dbName.ToString());
				if ((DBVal != null) && (DBVal is List<string>))
				{
					if ((DBList != null) && (DBList.Count > 0))
					{
						// Check if we already have DB in our list of DBConnection String Map
						if (DBList.ContainsKey(dbName.ToString()))
						{
							// Only the first identifier in the list is used; an empty list throws
							// when it is indexed.
							List<string> identifierList = (List<string>)DBVal;
							object DBVals = DBList[dbName.ToString()];
							Dictionary<string, string> connMap = (Dictionary<string, string>)DBVals;
							if ((connMap != null) && (connMap.Count > 0))
							{
								// We have to further determine weather we have the Map for the Identifier key
								if (connMap.ContainsKey(identifierList[0].ToString()))
								{
									// Now we can return the ConnString
									return connMap[identifierList[0].ToString()];
								}
								else
								{
									// A key with no mapped identifier is logged and the search
									// moves on to the next key instead of failing.
									loggerWrapper.Error("connectionMap::GetDBConnectionString"
															, "No connString exists for DB [{0}] and Identifier [{1}]"
															, dbName.ToString()
															, identifierList[0].ToString());
								}
							}
						}
					}
				}
			}

			return null;
		}
	}
}
