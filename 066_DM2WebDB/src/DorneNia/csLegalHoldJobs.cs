/*
 * Wraps the stored-procedure calls for legal-hold backup jobs. Two overloads fetch job status from
 * an XML request, one fetches backup history for a backup set, and three send a slice of a
 * LegalHoldBackupJobList to pin, unpin or prune. Each method first resolves its procedure name
 * through GetSPToExecute, and bails out with an empty table or false if that fails. Queries hand
 * their XML to doSelectCommandWithXmlTextInput as "@xmlText". Actions build a SqlCommand and run
 * it through doCommand. Exceptions are logged with any inner exception and then swallowed, so
 * callers see an empty DataTable or false instead of a throw.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DM2WebLib;
using DM2WebLib.Utils;


namespace DM2WebDB.DorneNia
{
	/// <summary>
	/// Holds its state in the string-keyed indexer inherited from csBase; the methods below read
	/// nothing else from the instance.
	/// </summary>
	internal sealed class csLegalHoldJobs : csBase
	{
		internal csLegalHoldJobs() : base() {}
		/// <summary>
		/// Copies every key listed by dbStruct.dmKeys() into this instance's indexer, so the new
		/// object carries the same keyed entries as the source structure; the parameterless base
		/// constructor still runs implicitly first.
		/// </summary>
		internal csLegalHoldJobs(dbBase dbStruct)
		{
			foreach (string key in dbStruct.dmKeys())
				this[key] = dbStruct[key];
		}

		/// <summary>
		/// Status query by user name only. The result is an empty DataTable with no columns when
		/// the procedure name cannot be resolved or the call throws, so callers must handle a
		/// zero-row table.
		/// </summary>
		internal DataTable getLegalHoldBackupJobStatus(string userName, int dstClientId)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			// A null user name becomes empty, so the escape call and the log below get a string
			// and the attribute is sent as userName="".
			if (userName == null)	userName = "";
			logger.DebugLvl ("csLegalHoldJobs::getLegalHoldBackupJobStatus", 5, 
				"Received input param: userName [{0}], dstClientId [{1}]", userName, dstClientId.ToString ());

			DataTable retDT = new DataTable();
			string xmlTextStr = "";
			// Example: userName "bob" and dstClientId 7 give <CVGui_GetLegalHoldFromBackuSetReq
			// userName="bob" webServerClientId="7"/>. The user name goes through
			// dbBase.EscapeInvalidXMLChar before it is placed inside the quoted attribute; the
			// integer needs no escaping.
			xmlTextStr += @"<CVGui_GetLegalHoldFromBackuSetReq  userName=""" + dbBase.EscapeInvalidXMLChar(userName) + 
						@""" webServerClientId=""" + dstClientId + @"""/>";
			string spName = "";
			// If the procedure name is not resolved, the empty table is returned without any
			// database call.
			if (!GetSPToExecute("JMGetJobStatusForLegalHoldJobs", "99999999999999999999", ref spName))	return retDT;

			try
			{
				// retDT is replaced only when the call returns, so after an exception the original
				// empty table is what gets returned.
				retDT = doSelectCommandWithXmlTextInput(spName, xmlTextStr, "@xmlText");
			}
			catch (Exception e)
			{ 
				// Error level records the failing procedure and message; the stack trace is logged
				// only at debug level 3, and the inner exception gets the same two-level
				// treatment.
				logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::getLegalHoldBackupJobStatus", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::getLegalHoldBackupJobStatus", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
			}

			return retDT;
		}

		/// <summary>
		/// Status query that adds a domain and group memberships to the request. The user name is
		/// qualified with the domain, and each group becomes a child element.
		/// </summary>
		internal DataTable getLegalHoldBackupJobStatus(string userName, string domainName, List<string> groupList,  int dstClientId)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			if (userName == null)	userName = "";
			if (domainName == null)	domainName = "";
			// Qualifies a bare user name with the domain: "bob" with domain "CORP" becomes
			// "CORP\bob". "CORP\bob" is left as is, and an empty domain gives "\bob".
			if (userName.IndexOf("\\") == -1)
				userName = domainName + @"\" + userName;
			// Formatting runs after qualification, so the combined name is what gets formatted;
			// the log line below shows the formatted values.
			userName = Utilities.FormatXMLString(userName);
			domainName = Utilities.FormatXMLString(domainName);
			logger.DebugLvl ("csLegalHoldJobs::getLegalHoldBackupJobStatus", 5,
				"Received input param: userName [{0}], domainName [{1}], dstClientId [{2}]", userName, domainName, dstClientId.ToString ());

			DataTable retDT = new DataTable();
			string xmlTextStr = "";
			// The quote that closes webServerClientId is added at the start of the next line.
			// Together the two lines give, for example, <CVGui_GetLegalHoldFromBackuSetReq
			// userName="CORP\bob" webServerClientId="7" domainName="CORP" >.
			xmlTextStr += @"<CVGui_GetLegalHoldFromBackuSetReq userName=""" + userName + @""" webServerClientId=""" + dstClientId;
			xmlTextStr += @"""" + @" domainName=""" + domainName + @""" " + ">";
			// Adds one <groups val="..."/> child per entry, each passed through FormatXMLString.
			// groupList must not be null, because Count is read outside the try block. An empty
			// list yields an element with no children.
			for (int i=0; i<groupList.Count; i++)
			{
				xmlTextStr += @"<groups val=""" + Utilities.FormatXMLString(groupList[i].ToString()) + @"""/>";
			}
			// The closing tag is required here because the opening tag was written with ">" rather
			// than self-closed as in the other overload.
			xmlTextStr += @"</CVGui_GetLegalHoldFromBackuSetReq>";
			string spName = "";
			if (!GetSPToExecute("JMGetJobStatusForLegalHoldJobs", "99999999999999999999", ref spName))	return retDT;

			try
			{
				retDT = doSelectCommandWithXmlTextInput(spName, xmlTextStr, "@xmlText");
			}
			catch (Exception e)	
			{ 
				logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::getLegalHoldBackupJobStatus", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::getLegalHoldBackupJobStatus", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::getLegalHoldBackupJobStatus", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
			}

			return retDT;
		}
		
		/// <summary>
		/// Fetches backup history for one backup set. For example, 42 sends
		/// &lt;CVGui_GetBackupHistoryReq backupSetId="42" /&gt;. Failure handling is the same as in
		/// the status queries.
		/// </summary>
		internal DataTable getLegalHoldJobs(int backupSetID)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			DataTable retDT = new DataTable();

			string xmlTextStr = "";
			xmlTextStr += @"<CVGui_GetBackupHistoryReq backupSetId=""" + backupSetID + @""" />";
			string spName = "";
			if (!GetSPToExecute("JMGetBackupHistory", "99999999999999999999", ref spName))		return retDT;

			try
			{
				retDT = doSelectCommandWithXmlTextInput(spName, xmlTextStr, "@xmlText");
			}
			catch (Exception e)	
			{
				logger.Error("csLegalHoldJobs::getLegalHoldJobs", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::getLegalHoldJobs", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::getLegalHoldJobs", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::getLegalHoldJobs", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::getLegalHoldJobs", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
			}

			return retDT;
		}
		
		/// <summary>
		/// Pins the jobs that LHBackupJobList.ToXml(startIndex, endIndex) serializes, with
		/// expirationTime as the pin end time and 1 as the pin/unpin flag. Returns false for a null
		/// or empty list, an unresolved procedure or a thrown exception, and true otherwise.
		/// </summary>
		internal bool PinLegalHoldJobs(int startIndex, int endIndex, LegalHoldBackupJobList LHBackupJobList, DateTime expirationTime)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			if (LHBackupJobList == null || LHBackupJobList.BackupJobCount <= 0)
				return false;

			// The job-list XML is built for logging only when the log level is at least 5, so
			// lower levels avoid serializing it twice.
			if (logger.GetLogLevel () >= 5)
			{
				logger.DebugLvl ("csLegalHoldJobs::PinLegalHoldJobs", 5,
					"Received input param: jobListXML [{0}]]", 
					dbBase.FormatSQLStringForLogging(LHBackupJobList.ToXml(startIndex, endIndex)));
			}

			string spName = "";
			if (!GetSPToExecute("archPinJobsOnPrimaryCopyWrapper", "99999999999999999999", ref spName))
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				// The list is serialized again here rather than reused from the log step, so both
				// calls must produce the same XML for the same indices.
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_jobList, LHBackupJobList.ToXml(startIndex, endIndex));
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_pinEndTime, expirationTime);
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_pinOrUnpin, 1);  //1 specifies Pin job request
				doCommand(cmd, null);
			}
			catch (Exception e) 
			{
				logger.Error("csLegalHoldJobs::PinLegalHoldJobs", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::PinLegalHoldJobs", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::PinLegalHoldJobs", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::PinLegalHoldJobs", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::PinLegalHoldJobs", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Unpins a slice of the list through the same procedure used for pinning, with the flag
		/// set to 0. Return values follow PinLegalHoldJobs.
		/// </summary>
		internal bool UnPinLegalHoldJobs(int startIndex, int endIndex, LegalHoldBackupJobList LHBackupJobList)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			if (LHBackupJobList == null || LHBackupJobList.BackupJobCount <= 0)
				return false;

			if (logger.GetLogLevel () >= 5)
			{
				logger.DebugLvl ("csLegalHoldJobs::UnPinLegalHoldJobs", 5,
					"Received input param: jobListXML [{0}]]", 
					dbBase.FormatSQLStringForLogging(LHBackupJobList.ToXml(startIndex, endIndex)));
			}

			string spName = "";
			if (!GetSPToExecute("archPinJobsOnPrimaryCopyWrapper", "99999999999999999999", ref spName))
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_jobList, LHBackupJobList.ToXml(startIndex, endIndex));
				// The unpin call still supplies the end-time parameter, set to the current local
				// time, since the command carries the same three parameters as a pin.
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_pinEndTime, DateTime.Now);
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PinJob_Columns.i_pinOrUnpin, 0);  //0 specifies Unpin job request
				doCommand(cmd, null);
			}
			catch (Exception e) 
			{
				logger.Error("csLegalHoldJobs::UnPinLegalHoldJobs", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::UnPinLegalHoldJobs", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::UnPinLegalHoldJobs", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::UnPinLegalHoldJobs", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::UnPinLegalHoldJobs", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sends the job-list XML slice to the procedure resolved from
		/// "deleteBackupByJobsOnAllCopy", with no time or flag parameter. It returns false on a
		/// null or empty list, an unresolved name or an exception.
		/// </summary>
		internal bool PruneLegalHoldJobs(int startIndex, int endIndex, LegalHoldBackupJobList LHBackupJobList)
		{
			EvDebugDM2Wrapper logger = DM2WebLib.Utils.LogUtil.getLogger();
			if (LHBackupJobList == null || LHBackupJobList.BackupJobCount <= 0)
				return false;

			if (logger.GetLogLevel () >= 5)
			{
				logger.DebugLvl ("csLegalHoldJobs::PruneLegalHoldJobs", 5,
					"Received input param: jobListXML [{0}]]", 
					dbBase.FormatSQLStringForLogging(LHBackupJobList.ToXml(startIndex, endIndex)));
			}

			string spName = "";
			if (!GetSPToExecute("deleteBackupByJobsOnAllCopy", "99999999999999999999", ref spName))
				return false;

			try
			{
				SqlCommand cmd = new SqlCommand(spName);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@" + dmLegalHoldJobs.PruneJobs_Columns.i_jobList, LHBackupJobList.ToXml(startIndex, endIndex));
				doCommand(cmd, null);
			}
			catch (Exception e) 
			{
				logger.Error("csLegalHoldJobs::PruneLegalHoldJobs", "Failed to execute the command [" + spName + "].");
				logger.Error("csLegalHoldJobs::PruneLegalHoldJobs", "Exception [{0}]. Error message ...\n\t{1}", e.GetType(), e.Message);
				logger.DebugLvl("csLegalHoldJobs::PruneLegalHoldJobs", 3, "Exception [{0}] stack trace \n{1}", e.GetType(), e.StackTrace);
				if (e.InnerException != null)
				{
					logger.Error("csLegalHoldJobs::PruneLegalHoldJobs", "InnerException is [{0}]. Error message ...\n\t{1}", e.InnerException.GetType(), e.InnerException.Message);
					logger.DebugLvl("csLegalHoldJobs::PruneLegalHoldJobs", 3, "InnerException [{0}] stack trace \n{1}", e.InnerException.GetType(), e.InnerException.StackTrace);
				}
				return false;
			}

			return true;
		}
	}
}
