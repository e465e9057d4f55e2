/*
 * Wraps four stored procedures that pin or unpin jobs and media and list media or jobs, each
 * driven by a caller-supplied list string. Every method resolves its procedure through
 * GetSPToExecute and builds a SqlCommand with parameter names taken from private enums or
 * literals. Exceptions are caught without logging. The pin methods then return false, and the list
 * methods return the table they already held.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DM2WebLib;
using DM2WebLib.Utils;


namespace DM2WebDB.DorneNia
{
	internal sealed class csMedia : csBase
	{
		internal csMedia() : base() {}
		internal csMedia(dbBase dbStruct)
		{
			foreach (string key in dbStruct.dmKeys())
				this[key] = dbStruct[key];
		}

		private enum Columns_PinJob
		{
			i_pinOrUnpin,
			i_pinEndTime,
			i_jobList
		}

		private enum Columns_PinMedia
		{
			i_expirationTime,
			i_mediaList,
			i_pinUnpin,
		}

		/// <summary>
		/// The procedure name is resolved before the list is checked, so a failed lookup returns
		/// false even for a valid list. A null or empty jobList also returns false, and doPin is
		/// sent as 1 or 0.
		/// </summary>
		internal bool PinJob(string jobList, DateTime expirationTime, bool doPin)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			logger.DebugLvl ("csMedia::PinJob", 5,
				"Received input param: jobList [{0}], expirationTime[{1}]",
				jobList == null ? "null" : jobList, expirationTime.ToLongDateString());

			string spName = "";
			if (!GetSPToExecute("archPinJobsByCopyPrecedenceWrapper", "99999999999999999999", ref spName)) 
				return false;

			if (jobList == null || jobList.Length <= 0)
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@" + Columns_PinJob.i_jobList, jobList);
				cmd.Parameters.AddWithValue("@" + Columns_PinJob.i_pinEndTime, expirationTime);
				cmd.Parameters.AddWithValue("@" + Columns_PinJob.i_pinOrUnpin, (doPin ? 1 : 0));
				
				doCommand(cmd, null);
			}
			catch 
			{
				return false;
			}

			return true;
		}

		internal bool PinMedia(string mediaList, DateTime expirationTime, bool doPin)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			logger.DebugLvl ("csMedia::PinMedia", 5,
				"Received input param: mediaList [{0}], expirationTime[{1}]",
				mediaList == null ? "null" : mediaList, expirationTime.ToLongDateString());

			string spName = "";
			if (!GetSPToExecute("MMPinMedia", "99999999999999999999", ref spName)) 
				return false;

			if (mediaList == null || mediaList.Length <= 0)
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@" + Columns_PinMedia.i_mediaList, mediaList);
				cmd.Parameters.AddWithValue("@" + Columns_PinMedia.i_expirationTime, expirationTime);
				// Unlike PinJob, doPin is passed as a bool here, and AddWithValue infers a bit
				// parameter from it rather than an int.
				cmd.Parameters.AddWithValue("@" + Columns_PinMedia.i_pinUnpin, doPin);
				
				doCommand(cmd, null);
			}
			catch 
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns null for a null or empty mediaList. It returns an empty DataTable when the
		/// procedure is not resolved or the query throws, so callers must handle both cases.
		/// includeAgedData is sent as 1 or 0.
		/// </summary>
		internal DataTable GetMediaList(int copyPrecedence, bool includeAgedData, string mediaList)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			logger.DebugLvl ("csMedia::GetMediaList", 5,
				"Received input param: copyPrecedence [{0}], includeAgedData[{1}], mediaList[{2}]",
				copyPrecedence, (includeAgedData ? "true" : "false"), mediaList == null ? "null" : mediaList);

			DataTable retDT = new DataTable();

			if (mediaList == null || mediaList.Length <= 0)
				return null;

			string spName = "";
			if (!GetSPToExecute("archFileMediaByOffsetWrapper", "99999999999999999999", ref spName)) 
				return retDT;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@i_copyPrecedence", copyPrecedence);
				cmd.Parameters.AddWithValue("@i_includeAgedData", (includeAgedData ? 1 : 0));
				cmd.Parameters.AddWithValue("@i_mediaList", mediaList);
				retDT = doSelectCommand(cmd);
			}
			catch 
			{
			}

			return retDT;
		}

		/// <summary>
		/// Same pattern as GetMediaList: null for a missing jobList, an empty table on lookup
		/// failure or exception, and otherwise the rows from the resolved procedure.
		/// </summary>
		internal DataTable GetJobList(string jobList)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			logger.DebugLvl ("csMedia::GetJobList", 5,
				"Received input param: jobList [{0}]",
				jobList == null ? "null" : jobList);

			DataTable retDT = new DataTable();

			if (jobList == null || jobList.Length <= 0)
				return null;

			string spName = "";
			if (!GetSPToExecute("archViewSearchedJobsWrapper", "99999999999999999999", ref spName)) 
				return retDT;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@i_jobList", jobList);
				retDT = doSelectCommand(cmd);
			}
			catch 
			{
			}

			return retDT;
		}
	}
}
