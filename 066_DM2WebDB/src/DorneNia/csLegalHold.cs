/*
 * Runs the legal-hold stored procedures: a hold is a row tied to an on-demand backup set, with its
 * grants and related lists read through other procedures. Every call maps a logical procedure name
 * to a real one with GetSPToExecute and turns name/value pairs into a StoredProcedure command in
 * buildCommand. Reads go through runSP and give rows; writes go through doCommand and give a bool.
 * The instance's own column values, copied in by the dbBase constructor and read through col,
 * supply CompPolicyID, UserGUID and other hold fields. Creating a hold makes the backup set before
 * the hold row, and deleting one removes the backup set before pruning the row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB.DorneNia
{
	/// <summary>
	/// Data access for legal holds; each method resolves its stored procedure through
	/// GetSPToExecute and passes every value as a parameter. Failures are logged and reported as
	/// false or an empty table.
	/// </summary>
	internal sealed class csLegalHold : csBase
	{
		internal csLegalHold() : base() {}
		/// <summary>
		/// Copies every key the source object lists, so later col() reads see the source's values;
		/// keys the source lacks stay unset here.
		/// </summary>
		internal csLegalHold(dbBase v)
		{
			foreach (string key in v.dmKeys())
				this[key] = v[key];
		}

		/// <summary>
		/// Resolves the procedure and runs it with the given parameters; an unresolved name or a
		/// failed call gives an empty table.
		/// </summary>
		private DataTable runSP(string spName, string revision, params object[] nameValues)
		{
			// Starting with an empty table lets every caller test Rows.Count alone, whether the
			// name went unresolved, the call threw, or the procedure returned nothing.
			DataTable retDT = new DataTable();
			string realSPName = "";
			// GetSPToExecute fills realSPName by ref; on false nothing is run and nothing is
			// logged here.
			if (!GetSPToExecute(spName, revision, ref realSPName)) return retDT;
			try
			{
				retDT = doSelectCommand(buildCommand(realSPName, nameValues));
			}
			catch (Exception e)
			{
				// The logical name is the log source, and the resolved name is in the message.
				LogUtil.getLogger().Error("csLegalHold::" + spName, "Failed to execute the command [" + realSPName + "].");
				LogUtil.getLogger().logException("csLegalHold::" + spName, e);
			}
			return retDT;
		}

		private static SqlCommand buildCommand(string spName, object[] nameValues)
		{
			SqlCommand cmd = new SqlCommand(spName);
			cmd.CommandType = CommandType.StoredProcedure;
			// Reads the array as name, value pairs; the condition i + 1 < Length drops a trailing
			// name that has no value, e.g. {"@a", 1, "@b"} adds only @a.
			for (int i = 0; i + 1 < nameValues.Length; i += 2)
				cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
			return cmd;
		}

		/// <summary>
		/// Groups are sent as one comma separated value, e.g. "g1,g2".
		/// </summary>
		private static string joinGroups(ArrayList groupList)
		{
			// A null list is sent as an empty string, not as NULL; each item goes through ToString
			// when joined.
			return groupList == null ? "" : string.Join(",", groupList.ToArray());
		}

		private object col(dmLegalHold.Columns c)
		{
			// The column key is the enum member's name, so instance keys must match those names
			// exactly.
			return this[c.ToString()];
		}

		/// <summary>
		/// Creates the hold's on-demand backup set first, then the hold row. backupSetId is set as
		/// soon as the backup set exists.
		/// </summary>
		internal bool Insert(string LHName, string LHDesc, DateTime retainDate, int storagePolicyId, int dstClientId, string UserGUID, string mailIds, int flags, ref int backupSetId, DbConnection conn)
		{
			EvDebugDM2Wrapper logger = LogUtil.getLogger();
			DataTable dt = runSP("AppCreateOnDemandBackupSet", dmConstants.CV_SP_REVISION_AppCreateOnDemandBackupSet,
				"@backupSetName", LHName, "@storagePolicyId", storagePolicyId, "@clientId", dstClientId);
			// No rows covers an unresolved procedure and a failed call as well; backupSetId is
			// left as the caller passed it.
			if (dt.Rows.Count == 0) return false;
			backupSetId = Convert.ToInt32(dt.Rows[0][dmLegalHold.CreateOnDemandBackupSet_Columns.backupSetId.ToString()]);
			// A non-positive id is the procedure's failure signal; backupSetId already holds that
			// value when false is returned.
			if (backupSetId <= 0)
			{
				logger.Error("csLegalHold::Insert", "Failed to create backup set: [{0}]", dt.Rows[0][dmLegalHold.CreateOnDemandBackupSet_Columns.errorString.ToString()]);
				return false;
			}

			string spName = "";
			// Returning false from here on leaves the backup set made above in place; this method
			// does not remove it.
			if (!GetSPToExecute("DM2AddLegalHold", dmConstants.CV_SP_REVISION_DM2AddLegalHold, ref spName)) return false;
			// CompPolicyID, Attribute, CreateTime and ModifiedTime come from this instance's
			// columns, so they must be set before Insert; name, description and dates come from
			// the arguments.
			SqlCommand cmd = buildCommand(spName, new object[] {
				"@CompPolicyID", col(dmLegalHold.Columns.CompPolicyID), "@CompPolicyName", LHName, "@CompPolicyDesc", LHDesc,
				"@RetainUntil", retainDate, "@BackupsetId", backupSetId, "@Attribute", col(dmLegalHold.Columns.Attribute),
				"@UserGUID", UserGUID, "@CreateTime", col(dmLegalHold.Columns.CreateTime), "@ModifiedTime", col(dmLegalHold.Columns.ModifiedTime),
				"@emailIds", mailIds, "@flags", flags });
			try
			{
				// Only the hold row runs on the caller's connection; the backup set was created
				// through runSP without it.
				return doCommand(cmd, conn);
			}
			catch (Exception e)
			{
				logger.logException("csLegalHold::Insert", e);
				return false;
			}
		}

		/// <summary>
		/// Updates the hold named by this instance's CompPolicyID; ModifiedTime is stamped with
		/// DateTime.UtcNow here, not read from the instance.
		/// </summary>
		internal bool UpdateLegalHold(string LegalHoldName, string LegalHoldDesc, DateTime RetainUntil, int Attribute, string userGUID, string emailIds, int flags)
		{
			string spName = "";
			if (!GetSPToExecute("DM2UpdateLegalHold", dmConstants.CV_SP_REVISION_DM2UpdateLegalHold, ref spName)) return false;
			SqlCommand cmd = buildCommand(spName, new object[] {
				"@CompPolicyID", col(dmLegalHold.Columns.CompPolicyID), "@CompPolicyName", LegalHoldName, "@CompPolicyDesc", LegalHoldDesc,
				"@RetainUntil", RetainUntil, "@Attribute", Attribute, "@UserGUID", userGUID, "@ModifiedTime", DateTime.UtcNow,
				"@emailIds", emailIds, "@flags", flags });
			try
			{
				return doCommand(cmd);
			}
			catch (Exception e)
			{
				LogUtil.getLogger().logException("csLegalHold::UpdateLegalHold", e);
				return false;
			}
		}

		/// <summary>
		/// Null filters are sent as NULL, so they match any hold.
		/// </summary>
		internal DataTable Select(string LegalHoldID, string LegalHoldName, string userGUID, int attributes)
		{
			// attributes is always sent, 0 included, since an int cannot be NULL.
			return runSP("DM2GetLegalHold", dmConstants.CV_SP_REVISION_DM2GetLegalHold,
				"@CompPolicyID", LegalHoldID, "@CompPolicyName", LegalHoldName, "@UserGUID", userGUID, "@Attribute", attributes);
		}

		/// <summary>
		/// Finds the hold by name and owner, deletes its backup set and then prunes the hold row.
		/// compPolicyId is the id of the hold that was removed.
		/// </summary>
		internal bool deleteLegalhold(string LegalHoldName, string userGUID, string userName, ref string errStr, ref string compPolicyId)
		{
			// Looks up by name and owner only; when several rows match, the first is used.
			DataTable dt = Select(null, LegalHoldName, userGUID, 0);
			if (dt.Rows.Count == 0)
			{
				errStr = string.Format("Legal hold [{0}] not found.", LegalHoldName);
				return false;
			}
			compPolicyId = Convert.ToString(dt.Rows[0][dmLegalHold.Columns.CompPolicyID.ToString()]);
			// A backup set id of 0 or below skips deletion and goes straight to pruning the row.
			int backupSetId = Convert.ToInt32(dt.Rows[0][dmLegalHold.Columns.BackupsetId.ToString()]);
			// A failed backup set deletion stops before the prune, with errStr set by
			// deleteBackupSet; compPolicyId is already filled in.
			if (backupSetId > 0 && !deleteBackupSet(backupSetId, userName, ref errStr)) return false;

			string spName = "";
			// An unresolved prune procedure returns false with errStr left as it was.
			if (!GetSPToExecute("DM2PruneLegalHold", dmConstants.CV_SP_REVISION_DM2PruneLegalHold, ref spName)) return false;
			try
			{
				return doCommand(buildCommand(spName, new object[] { "@CompPolicyID", compPolicyId }));
			}
			catch (Exception e)
			{
				LogUtil.getLogger().logException("csLegalHold::deleteLegalhold", e);
				errStr = string.Format("Failed to delete legal hold [{0}].", LegalHoldName);
				return false;
			}
		}

		/// <summary>
		/// Reads JobId from the first returned row into LHRestJobId and succeeds only when it is
		/// above 0; backupSetId is sent as the string given.
		/// </summary>
		internal bool RestoreLegalHold(string backupSetId, string ContainerID, int destClientId, string UserGuid, ref int LHRestJobId)
		{
			DataTable dt = runSP("SchedLHIndexFreeRestore", dmConstants.CV_SP_REVISION_SchedLHIndexFreeRestore,
				"@backupSetId", backupSetId, "@containerId", ContainerID, "@destClientId", destClientId, "@userGuid", UserGuid);
			// With no rows, LHRestJobId keeps the caller's value.
			if (dt.Rows.Count == 0) return false;
			LHRestJobId = Convert.ToInt32(dt.Rows[0][dmLegalHold.RestoreLegalHold_Columns.JobId.ToString()]);
			return LHRestJobId > 0;
		}

		internal DataTable getLegalHoldDetails(int BackupSetID)
		{
			return runSP("SchedLHGetUGroupsFromBackupSet", dmConstants.CV_SP_REVISION_SchedLHGetUGroupsFromBackupSet, "@backupSetId", BackupSetID);
		}

		/// <summary>
		/// A non-zero errorCode, or no reply, fails and leaves the reason in errStr.
		/// </summary>
		internal bool deleteBackupSet(int backupsetid, string userName, ref string errStr)
		{
			DataTable dt = runSP("AppDeleteBackupSet", dmConstants.CV_SP_REVISION_AppDeleteBackupSet, "@backupSetId", backupsetid, "@userName", userName);
			if (dt.Rows.Count == 0)
			{
				errStr = string.Format("Failed to delete backup set [{0}].", backupsetid);
				return false;
			}
			// Any non-zero errorCode fails, and errStr takes the procedure's own errorString text.
			if (Convert.ToInt32(dt.Rows[0][dmLegalHold.deleteBackupSet_Columns.errorCode.ToString()]) != 0)
			{
				errStr = Convert.ToString(dt.Rows[0][dmLegalHold.deleteBackupSet_Columns.errorString.ToString()]);
				return false;
			}
			return true;
		}

		internal DataTable GetLegalHoldStoragePolicy(string userName)
		{
			return runSP("SchedLHGetStoragePolicyList", dmConstants.CV_SP_REVISION_SchedLHGetStoragePolicyList, "@userName", userName);
		}

		internal DataTable GetLegalHoldStoragePolicy(string userName, string domainName, ArrayList groupList)
		{
			return runSP("SchedLHGetStoragePolicyList", dmConstants.CV_SP_REVISION_SchedLHGetStoragePolicyList,
				"@userName", userName, "@domainName", domainName, "@groupList", joinGroups(groupList));
		}

		internal DataTable GetLegalHoldList(string userName, int dstClientId)
		{
			return runSP("SchedLHGetLegalHoldFromBackuSet", dmConstants.CV_SP_REVISION_SchedLHGetLegalHoldFromBackuSet,
				"@userName", userName, "@webServerClientId", dstClientId);
		}

		internal DataTable GetLegalHoldList(string userName, string domainName, ArrayList groupList, int dstClientId)
		{
			return runSP("SchedLHGetLegalHoldFromBackuSet", dmConstants.CV_SP_REVISION_SchedLHGetLegalHoldFromBackuSet,
				"@userName", userName, "@domainName", domainName, "@groupList", joinGroups(groupList), "@webServerClientId", dstClientId);
		}

		/// <summary>
		/// Hands the request object unchanged to executeXMLOnSP under this name, with no revision
		/// and no runSP.
		/// </summary>
		internal object GetLegalHoldList(object getLHReq)
		{
			return executeXMLOnSP(getLHReq, "DM2GetLegalHoldList");
		}

		internal DataTable checkAdminCapability(int backupsetid, string userName, int dstClientId)
		{
			return runSP("SchedLHGetAdminLegalHoldFromBackuSet", dmConstants.CV_SP_REVISION_SchedLHGetAdminLegalHoldFromBackuSet,
				"@backupSetId", backupsetid, "@userName", userName, "@webServerClientId", dstClientId);
		}

		internal DataTable checkAdminCapability(int backupsetid, string userName, string domainName, ArrayList groupList, int dstClientId)
		{
			return runSP("SchedLHGetAdminLegalHoldFromBackuSet", dmConstants.CV_SP_REVISION_SchedLHGetAdminLegalHoldFromBackuSet,
				"@backupSetId", backupsetid, "@userName", userName, "@domainName", domainName, "@groupList", joinGroups(groupList), "@webServerClientId", dstClientId);
		}

		/// <summary>
		/// Asks the management database; any non-zero retVal counts as valid. Zero, DBNull, no rows,
		/// an unresolved procedure and a failed call all count as invalid.
		/// </summary>
		internal bool IsLegalHoldLicenseValid()
		{
			// Called with no pairs, so buildCommand adds no parameters.
			DataTable dt = runSP("IsValidLegalHoldLicense", dmConstants.CV_SP_REVISION_IsValidLegalHoldLicense);
			bool isLicenseValid = false;
			if (dt.Rows.Count > 0)
			{
				object cellVal = dt.Rows[0][dmLegalHold.IsLegalHoldLicenseValid_Columns.retVal.ToString()];
				// DBNull is tested before conversion; e.g. retVal 2 gives true, retVal 0 gives
				// false.
				isLicenseValid = !cellVal.Equals(DBNull.Value) && Convert.ToInt32(cellVal) != 0;
			}
			if (!isLicenseValid)
				LogUtil.getLogger().DebugLvl("csLegalHold::IsLegalHoldLicenseValid", 5, "Legal Hold Licence Validation failed.");
			return isLicenseValid;
		}

		internal string getStatesXML()
		{
			return firstCell(runSP("DM2GetStateXML", dmConstants.CV_SP_REVISION_DM2GetStateXML));
		}

		internal string getTagsXML()
		{
			return firstCell(runSP("DM2GetTagsXML", dmConstants.CV_SP_REVISION_DM2GetTagsXML));
		}

		private static string firstCell(DataTable dt)
		{
			// Takes the first cell of the first row; an empty table gives "", and Convert.ToString
			// of DBNull also gives "".
			return dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0][0]) : string.Empty;
		}

		/// <summary>
		/// Sets the owner of this hold from its UserGUID column.
		/// </summary>
		internal bool setOwnerIdByUserGuid()
		{
			string spName = "";
			// Passes a fixed revision string instead of a dmConstants value; unlike the other
			// writers, this method and the next let an exception from doCommand reach the caller.
			if (!GetSPToExecute("DM2SetLegalHoldOwnerByUserGUID", "99999999999999999999", ref spName)) return false;
			// Both values come from this instance's columns, so CompPolicyID and UserGUID must be
			// set first.
			return doCommand(buildCommand(spName, new object[] { "@CompPolicyID", col(dmLegalHold.Columns.CompPolicyID), "@UserGUID", col(dmLegalHold.Columns.UserGUID) }));
		}

		/// <summary>
		/// Grants every hold's owner its owner permissions on that hold.
		/// </summary>
		internal bool ensureOwnerPermissionsOnLegalHolds()
		{
			string spName = "";
			if (!GetSPToExecute("DM2EnsureLegalHoldOwnerPermissions", "99999999999999999999", ref spName)) return false;
			// An empty array makes a command with no parameters.
			return doCommand(buildCommand(spName, new object[0]));
		}
	}
}
