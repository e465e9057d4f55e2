/*
 * Looks up object-server clients for a user GUID and service type through one stored procedure and
 * returns its rows. An unresolved procedure name or a failed query yields an empty table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;


namespace DM2WebDB.DorneNia
{
	internal sealed class csObjectServer : csBase
	{
		internal csObjectServer() : base() {}
		internal csObjectServer(dbBase dbStruct)
		{
			foreach (string key in dbStruct.dmKeys())
				this[key] = dbStruct[key];
		}

		/* Gets object servers for a user GUID and service type
		 */
		public DataTable GetObjectServers(string userGUID, int serviceType)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			DataTable retDT = new DataTable();

			string spName = string.Empty;
			string query = string.Empty; //For logging
			if (!GetSPToExecute("DM2GetObjectServerClients", "99999999999999999999", ref spName)) return retDT;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@UserGuid", userGUID);
				cmd.Parameters.AddWithValue("@ServiceType", serviceType);
				logger.DebugLvl("csObjectServer::GetObjectServers", 5, "Query Object server. Query=[{0}]", query); //Log the query
				retDT = doSelectCommand(cmd); // Executes the query

			}
			catch (Exception e)
			{
				// On failure the exception goes to LogCommandError and the table created at the
				// start is returned, so callers see the same zero-row result as an empty lookup.
				LogCommandError(query, e, logger, "csObjectServer::GetObjectServers"); //this handles error logging
				return retDT;
			}

			return retDT;

		}
	}
}
