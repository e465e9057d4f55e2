/*
 * Records a user's search query for auditing by calling one stored procedure with the user GUID
 * and the query text. The method returns true only when the command runs without throwing.
 */
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;


namespace DM2WebDB.DorneNia
{
	internal sealed class csQuery : csBase
	{
		internal csQuery() : base() {}
		internal csQuery(dbBase dbStruct)
		{
			foreach (string key in dbStruct.dmKeys())
				this[key] = dbStruct[key];
		}

		private enum Columns_AuditSearchQuery
		{
			i_userGUID,
			i_searchQuery,
		}

		internal bool AuditSearchQuery(string userGUID, string searchQuery)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			logger.DebugLvl ("csQuery::AuditSearchQuery", 5,
				"Received input param: userGUID [{0}], searchQuery[{1}]",
				userGUID == null ? "null" : userGUID, searchQuery == null ? "null" : searchQuery);

			string spName = "";
			if (!GetSPToExecute("DM2AuditSearchQuery", "99999999999999999999", ref spName)) 
				return false;

			// Either argument being null returns false, but only after the procedure name has been
			// resolved. Empty strings are still sent, as "@i_userGUID" and "@i_searchQuery", the
			// names taken from Columns_AuditSearchQuery.
			if (userGUID == null || searchQuery == null)
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@" + Columns_AuditSearchQuery.i_userGUID, userGUID);
				cmd.Parameters.AddWithValue("@" + Columns_AuditSearchQuery.i_searchQuery, searchQuery);
				
				doCommand(cmd, null);
			}
			catch 
			{
				return false;
			}

			return true;
		}
	}
}
