/*
 * Finds archive file ids flagged invalid and records them, except when the restore-offset sync
 * setting equals SYNC_FORCE_ALL. In that case every id in the comma list is echoed back as
 * invalid, and the record step reports success without writing anything.
 */
using System;
using System.Data;
using DM2WebLib;
using DM2WebLib.Utils;

namespace DM2WebDB
{
	public class dmArchiveFile
	{
		public enum Columns
		{
			ArchFileId = 0
		}

		private DataTable makeInvalidArchFileSchema()
		{
			DataTable schema = new DataTable()
			{
				Columns = { new DataColumn(Columns.ArchFileId.ToString(), typeof(int)) }
			};

			return schema;
		}

		private DataTable populateTable(string values)
		{
			// Empty entries are dropped, so "3,,7," gives rows 3 and 7; a non-numeric entry makes
			// int.Parse throw, and a null string throws on Split.
			var itemIds = values.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
			DataRow dr = null;
			DataTable dt = makeInvalidArchFileSchema();
			foreach (string itemId in itemIds)
			{
				dr = dt.NewRow();
				dr[Columns.ArchFileId.ToString()] = int.Parse(itemId);
				dt.Rows.Add(dr);
			}
			return dt;
		}

		private bool isForceSyncOn()
		{
			bool forceSync = false;
			// A missing setting defaults to 0, so force sync stays off unless the setting holds
			// the SYNC_FORCE_ALL value.
			int restoreOffset = dmSetting.GetSettingIntValue(EDMSetting.RESTORE_OFFSET_SYNC_OPTION.ToString(), 0);
			return forceSync = (restoreOffset == (int)EDMRestoreOffsetSyncOption.SYNC_FORCE_ALL);
		}

		public DataTable GetInvalidArchiveFileIds(string input)
		{
			//----------------------------------------------------------------------------
			// the force sync check is put in so that we can have all those values to be
			// marked as invalid, this is done for faster QA against actual bug runtime
			//	----------------------------------------------------------------------------
				EvDebugDM2Wrapper logger = LogUtil.getLogger();

			string methodName = "dmArchiveFile::GetInvalidArchiveFileIds";
			if(isForceSyncOn())
			{
				logger.DebugLvl(methodName, 5, "Assuming all entries as invalid:[{0}] for test purpose", input);
				return populateTable(input);
			}
				return (new DorneNia.csArchiveFile()).GetInvalidArchiveFileIds(input);
			
		}

		public bool AddInvalidArchiveFilesToDM2DB(DataTable tblItems)
		{
			return isForceSyncOn()?true:(new SQL2005.sqlArchiveFile()).AddInvalidArchiveFilesToDM2DB(tblItems);
		}
	}
}
