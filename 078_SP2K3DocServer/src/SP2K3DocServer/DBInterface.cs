/*
 * Keeps a SQLite database file of stubbed document items and their versions. OpenDatabase creates
 * the ItemInfo and ItemVersion tables, or adds missing columns to existing ones, and holds one
 * open connection. Callers stage column values with SetParameter and then call InsertVersion,
 * which finds or inserts the ItemInfo row and replaces the matching ItemVersion row inside one
 * transaction. Query and ExecuteNonQuery run SQL text on the shared connection under a CVMutex and
 * report failure as -1, with the exception text in the ref message. Staged parameters stay until
 * ClearParameters is called, and BeginTransaction, Commit and RollBack share the single m_pTran
 * field.
 */
using System;
using Finisar.SQLite;

namespace SP2K3DocServer
{
	/// <summary>
	/// Each instance owns its own connection, and Clone opens another one, so every instance must
	/// be disposed to close its connection.
	/// </summary>
	public class DBInterface : IDisposable, ICloneable
	{
		#region Constructors and Destructors
		/// <summary>
		/// Only builds the CREATE TABLE text; nothing touches the database until OpenDatabase runs.
		/// </summary>
		public DBInterface() 
		{
			m_pParamaters = new System.Collections.Hashtable();
			// ItemInfo.ID is an INTEGER PRIMARY KEY, which SQLite fills in automatically when an
			// INSERT leaves it out; InsertVersion relies on this.
			sCreateTableItem = String.Format
				(
				@"CREATE TABLE {0}({1} INTEGER PRIMARY KEY, 
                                              {2} varchar(32),    
                                              {3} varchar(256),
                                              {4} varchar(128),
                                              {5} varchar(256),
                                              {6} varchar(256),
                                              {7} varchar(256),
                                              {8} varchar(256),
                                              {9} varchar(512))",
				kItemTable, kID, kJobID, kFileName, kListGuid, kVirtualServerURL, kFileURL, kFolderURL, kWebURL, kFilePath
				); 

			// The composite key (ID, Version) allows one row per version of an item, and ID refers
			// back to ItemInfo.ID. The first column is declared without a type.
			sCreateTableVersion = String.Format(
				@"CREATE TABLE {0}({1},
                                              {2} varchar(32),
                                              {3} INT(1),
                                              {4} INT(1),
                                              {5} varchar(64),
                                              {6} varchar(32),
                                              {7} varchar(32),
                                              {8} varchar(32),
                                              {9} varchar(32),
                                              {10} varchar(32),
                                              {11} varchar(32),
                                              {12} varchar(512),
                                              PRIMARY KEY ({13}, {14}),
                                              FOREIGN KEY({15}) REFERENCES {16}({17}))",
				kVersionTable, kID, kVersion, kIsStubbed, kFromVersionHistory,
				kModifiedTime, kFileSize, kCommCellID, kCommCellNumber, kGroupNumber,
				kArchiveFileID, kFileOffset, kCheckinComment, kID, kVersion, kID, kItemTable, kID
				);
		}
        #endregion
        #region Public members, properties, methods
        public const string kJobID = "JobId";
		public const string kFileURL = "FileUrl";
		public const string kWebURL = "WebUrl";
		public const string kFolderURL = "FolderUrl";
		public const string kVirtualServerURL = "VirtualServerUrl";
		public const string kFileName = "Name";        
		public const string kVersion = "Version";        
		public const string kModifiedTime = "ModifiedTime";        
		public const string kFromVersionHistory = "FromVersionHistory";
		public const string kIsStubbed = "IsStubbed";        
		public const string kCommCellID = "CommCellId";
		public const string kCommCellNumber = "CommCellNumber";
		public const string kGroupNumber = "GroupNumber";
		public const string kFileOffset = "Offset";        
		public const string kFileSize = "Size";        
		public const string kArchiveFileID = "AFileId";
		public const string kListGuid = "ListGuid"; 
		public const string kID = "ID";
		public const string kClientName = "ClientName";
        public const string kItemTable = "ItemInfo";
        public const string kVersionTable = "ItemVersion";
		public const string kFilePath = "FilePath";
		public const string kCheckinComment = "CheckinComment";
		/// <summary>
		/// Passed as the Version value in the connection string built by OpenDatabase.
		/// </summary>
		public const int kSQLiteVersoin = 3;

		/// <summary>
		/// Returns 0 on success, -2 when the file is missing and bCreate is false, and -1 or an
		/// ExecuteNonQuery code on failure. The file is always named SPDAStubDatabase.db inside
		/// sDBpath, so "C:\Data" gives "C:\Data\SPDAStubDatabase.db".
		/// </summary>
		public int OpenDatabase(ref string errExceptionMsg, string sDBpath, bool bCreate)
		{
			string sDBFile = String.Format("{0}\\{1}", sDBpath, "SPDAStubDatabase.db");
			bool bDataBaseExists = System.IO.File.Exists(sDBFile);

			// if there is no Database file and the user does not want to create it...

			if ((!bCreate) && (!bDataBaseExists))
			{
				return -2;
			}

			//  otherwise, open it

			try
			{				
				// New is True only when the file did not exist, so an existing database is opened
				// rather than recreated.
				string sConnectionString = String.Format("Data Source={0};Version={1};New={2};Compress=True;",
					sDBFile, kSQLiteVersoin, (!bDataBaseExists).ToString());
				m_pDBConnection = new SQLiteConnection(sConnectionString);
				m_pDBConnection.CreateCommand();
                m_pDBConnection.Open();
				bConnectionOpen = true;

				// A new file gets both tables; if either CREATE fails, that error code is returned
				// at once.
				if (bCreate && !bDataBaseExists)
				{
					//  create the tables in the Database
					int iSuccess = ExecuteNonQuery(ref errExceptionMsg, sCreateTableItem);
					if (iSuccess != 0)
						return iSuccess;

					iSuccess = ExecuteNonQuery(ref errExceptionMsg, sCreateTableVersion);
					if (iSuccess != 0)
						return iSuccess;
				}
				else if ((bCreate && bDataBaseExists) || (!bCreate && bDataBaseExists))
				{
					//  add the filePath & CheckinComment field to the ItemInfo & ItemVersion tables if they don't already exist
					string sSelectItemPathStatement = String.Format("SELECT {0} FROM {1}",
						kFilePath, kItemTable);
					int iSelectItemPathSuccess = ExecuteNonQuery(ref errExceptionMsg, sSelectItemPathStatement);

					if (iSelectItemPathSuccess != 0)
					{
						string sAlterItemInfoStatement = String.Format("ALTER TABLE {0} ADD COLUMN {1} varchar(512)",
						kItemTable, kFilePath);
						iSelectItemPathSuccess = ExecuteNonQuery(ref errExceptionMsg, sAlterItemInfoStatement);

						if (iSelectItemPathSuccess != 0)
							return -1;
					}

					string sSelectCheckinCommentStatement = String.Format("SELECT {0} FROM {1}",
						kCheckinComment, kVersionTable);
					int iSelectCheckinCommentSuccess = ExecuteNonQuery(ref errExceptionMsg, sSelectCheckinCommentStatement);

					if (iSelectCheckinCommentSuccess != 0)
					{
						string sAlterItemVersionStatement = String.Format("ALTER TABLE {0} ADD COLUMN {1} varchar(512)",
						kVersionTable, kCheckinComment);
						iSelectCheckinCommentSuccess = ExecuteNonQuery(ref errExceptionMsg, sAlterItemVersionStatement);

						if (iSelectCheckinCommentSuccess != 0)
							return -1;
					}					
				}

				// The folder is stored only after a successful open, and Clone reuses it.
				m_sDBPath = sDBpath;
			}
			catch (SQLiteException se)
			{
				// Only SQLiteException is caught here; any other exception propagates to the
				// caller.
				errExceptionMsg = String.Format("SQLite Error: '{0}'", se.ToString());

				return -1;
			}

			return 0;
		}

		/// <summary>
		/// The clone reopens without create and ignores the result. If the file is gone, its
		/// connection stays null and its Query calls return -1.
		/// </summary>
		public object Clone()
		{
			DBInterface iClone = new DBInterface();

			string sError = "";

			iClone.OpenDatabase(ref sError, m_sDBPath, false);

			return iClone;
		}

		/// <summary>
		/// Hashtable.Add throws when the key is already present. A second string value for the same
		/// column therefore returns -1 and the first value is kept until ClearParameters.
		/// </summary>
		public int SetParameter(ref string errExceptionMsg, string sColumn, string sValue)
		{
			try
			{
				m_pParamaters.Add(sColumn, sValue);
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// The indexer overwrites any existing value, so unlike the string overload this can be
		/// called repeatedly for one column.
		/// </summary>
		public int SetParameter(ref string errExceptionMsg, string sColumn, int iValue)
		{
			try
			{
				m_pParamaters[sColumn] = iValue;
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				return -1;
			}

			return 0;
		}

        /// <summary>
        /// Call this between InsertVersion calls, because string parameters cannot be replaced
        /// while still staged.
        /// </summary>
        public void ClearParameters()
        {
             try
            {
                m_pParamaters.Clear();
            }
            catch (Exception e)
            {
                e.ToString();
            }        
        }

		/// <summary>
		/// Reads every staged parameter, defaulting missing ones to "" or 0. It looks up the item
		/// by JobId, VirtualServerUrl and FileUrl, inserts it if absent, deletes any ItemVersion
		/// row with the same ID and Version, then inserts the new version and commits. Returns 0 or
		/// -1.
		/// </summary>
		public int InsertVersion(ref string errExceptionMsg)
		{
			UInt32 uRowID = 0;
			int iResult = 0;
			string sSQLItem = null;
			string sSQLVersion = null;

			//  load the parameters separately

			string sJobID = m_pParamaters.ContainsKey(kJobID) ? EscapeSqlValue(m_pParamaters[kJobID].ToString()) : "";
			string sName = m_pParamaters.ContainsKey(kFileName) ? EscapeSqlValue(m_pParamaters[kFileName].ToString()) : "";
			// FromVersionHistory and IsStubbed go through Convert.ToInt32 and are written
			// unquoted. Every other value is escaped and placed inside quotes.
			int iFromVersionHistory = m_pParamaters.ContainsKey(kFromVersionHistory) ? Convert.ToInt32(m_pParamaters[kFromVersionHistory]) : 0;
            string sListGuid = m_pParamaters.ContainsKey(kListGuid) ? EscapeSqlValue(m_pParamaters[kListGuid].ToString()) : "";
			string sVirtualServerURL = m_pParamaters.ContainsKey(kVirtualServerURL) ? EscapeSqlValue(m_pParamaters[kVirtualServerURL].ToString()) : "";
			string sFileURL = m_pParamaters.ContainsKey(kFileURL) ? EscapeSqlValue(m_pParamaters[kFileURL].ToString()) : "";
			string sFolderURL = m_pParamaters.ContainsKey(kFolderURL) ? EscapeSqlValue(m_pParamaters[kFolderURL].ToString()) : "";
			string sWebURL = m_pParamaters.ContainsKey(kWebURL) ? EscapeSqlValue(m_pParamaters[kWebURL].ToString()) : "";
			string sFilePath = m_pParamaters.ContainsKey(kFilePath) ? EscapeSqlValue(m_pParamaters[kFilePath].ToString()) : "";
			string sVersion = m_pParamaters.ContainsKey(kVersion) ? EscapeSqlValue(m_pParamaters[kVersion].ToString()) : "";
			string sModifiedTime = m_pParamaters.ContainsKey(kModifiedTime) ? EscapeSqlValue(m_pParamaters[kModifiedTime].ToString()) : "";
			string sFileSize = m_pParamaters.ContainsKey(kFileSize) ? EscapeSqlValue(m_pParamaters[kFileSize].ToString()) : "";
			string sCommCellID = m_pParamaters.ContainsKey(kCommCellID) ? EscapeSqlValue(m_pParamaters[kCommCellID].ToString()) : "";
			string sCommCellNumber = m_pParamaters.ContainsKey(kCommCellNumber) ? EscapeSqlValue(m_pParamaters[kCommCellNumber].ToString()) : "";
			string sGroupNumber = m_pParamaters.ContainsKey(kGroupNumber) ? EscapeSqlValue(m_pParamaters[kGroupNumber].ToString()) : "";
			string sAFileID = m_pParamaters.ContainsKey(kArchiveFileID) ? EscapeSqlValue(m_pParamaters[kArchiveFileID].ToString()) : "";
			string sFileOffset = m_pParamaters.ContainsKey(kFileOffset) ? EscapeSqlValue(m_pParamaters[kFileOffset].ToString()) : "";
			int iIsStubbed = m_pParamaters.ContainsKey(kIsStubbed) ? Convert.ToInt32(m_pParamaters[kIsStubbed]) : 0;
			string sCheckinComment = m_pParamaters.ContainsKey(kCheckinComment) ? EscapeSqlValue(m_pParamaters[kCheckinComment].ToString()) : "";

			//  delete any previous version of this item

			string sSelectStatement = String.Format(
				@"SELECT {0} FROM {1} WHERE {2}='{3}' AND
                                                    {4}='{5}' AND
                                                    {6}='{7}'",
				kID, kItemTable, kJobID, sJobID, kVirtualServerURL, sVirtualServerURL, kFileURL, sFileURL);

			// GetMutex is called before the lookup, and the mutex is released only in the outer
			// finally, so it spans the lookup and the whole transaction. If GetMutex returns
			// false, -1 is returned before anything is read.
			CVMutex mut = new CVMutex();
			try
			{
				if (!mut.GetMutex())
					return -1;

				SQLiteDataReader sqlDataReader = null;

				try
				{
					// If this Query fails, uRowID stays 0 and the item is treated as new.
					if (Query(ref errExceptionMsg, sSelectStatement, out sqlDataReader) == 0)
					{
						if (sqlDataReader.Read())
						{
							uRowID = Convert.ToUInt32(sqlDataReader[kID]);
						}

						sqlDataReader.Close();
					}
				}
				finally
				{
					// Disposes the reader even if Read or the conversion throws.
					if (sqlDataReader != null)
					{
						sqlDataReader.Dispose();
						sqlDataReader = null;
					}
				}

				//  start a transaction before doing inserts and deletes

				if (!BeginTransaction())
					return -1;

				// BeginTransaction has already started the transaction, so every failure below
				// rolls back before returning -1.
				try
				{
					// A uRowID of 0 stands for no matching ItemInfo row.
					if (uRowID == 0)
					{
						// ID is left out so SQLite assigns it. The new value is read back by the
						// same lookup below.
						sSQLItem = String.Format
							(@"INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})",
							kItemTable, kJobID, kFileName, kListGuid, kVirtualServerURL, kFileURL, kFolderURL, kWebURL, kFilePath);
						sSQLItem = sSQLItem + String.Format(
							@" Values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}')",
							sJobID, sName, sListGuid, sVirtualServerURL, sFileURL, sFolderURL, sWebURL, sFilePath);
						iResult = ExecuteNonQuery(ref errExceptionMsg, sSQLItem);
						if (iResult != 0)
						{
							RollBack();
							return -1;
						}

						//  need to select the ROWID to update the ItemVersion table

						string sRowIDQuery = String.Format(
							 @"SELECT {0} FROM {1} WHERE {2}='{3}' AND
                                                            {4}='{5}' AND
                                                            {6}='{7}'",
							kID, kItemTable, kJobID, sJobID, kVirtualServerURL, sVirtualServerURL, kFileURL, sFileURL);


						// This runs on the same connection inside the uncommitted transaction, so
						// it finds the row just inserted.
						sqlDataReader = null;
						try
						{
							if (Query(ref errExceptionMsg, sRowIDQuery, out sqlDataReader) == 0)
							{
								if (sqlDataReader.Read())
								{
									uRowID = Convert.ToUInt32(sqlDataReader[kID]);
								}

								sqlDataReader.Close();
							}
							else
							{
								// A failed read-back rolls back the item insert, so no ItemInfo
								// row is left without its version.
								RollBack();
								return -1;
							}
						}
						finally
						{
							if (sqlDataReader != null)
							{
								sqlDataReader.Dispose();
								sqlDataReader = null;
							}
						}
					}

					//  always "delete" if there is a version in there.  Ugh, this isn't optimal...

					try
					{
						// Removing any row with the same ID and Version keeps the INSERT below
						// clear of the (ID, Version) primary key. Re-recording version "2.0" of
						// item 7 thus replaces that row.
						string sDeleteStatement = String.Format(
						@"DELETE FROM {0} WHERE {1}={2} AND {3}='{4}'",
							kVersionTable, kID, uRowID, kVersion, sVersion);
						iResult = ExecuteNonQuery(ref errExceptionMsg, sDeleteStatement);

						if (iResult != 0)
						{
							RollBack();
							return -1;
						}
					}
					catch (Exception e)
					{
						// if 'delete' fails, we must be inserting a new version.
						RollBack();
						e.ToString();
					}

					// ID and the two integer flags are written unquoted; all other columns are
					// quoted text.
					sSQLVersion = String.Format(
						@"INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12})",
						kVersionTable, kID, kVersion, kIsStubbed, kFromVersionHistory,
						kModifiedTime, kFileSize, kCommCellID, kCommCellNumber, kGroupNumber,
						kArchiveFileID, kFileOffset, kCheckinComment);
					sSQLVersion = sSQLVersion + String.Format(
						@" Values ({0}, '{1}', {2}, {3}, '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}', '{11}')",
						uRowID, sVersion, iIsStubbed, iFromVersionHistory, sModifiedTime, sFileSize,
						sCommCellID, sCommCellNumber, sGroupNumber,
						sAFileID, sFileOffset, sCheckinComment);
					iResult = ExecuteNonQuery(ref errExceptionMsg, sSQLVersion);
					if (iResult != 0)
					{
						RollBack();
						return -1;
					}

					// A failed commit returns -1.
					if (!Commit())
					{
						// Commit has already cleared m_pTran, so there is nothing left to roll
						// back here.
						errExceptionMsg = "Commit failed";
						return -1;
					}
				}
				catch (Exception exc)
				{
					// Exception text is passed back through errExceptionMsg.
					errExceptionMsg = exc.ToString();
					return -1;
				}
			}
			finally
			{
				// Runs on every exit path, including the early returns, so the mutex is always
				// disposed.
				if (mut != null)
					mut.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// On success, returns 0 and an open reader that the caller must Close and Dispose. On
		/// failure, the reader is null and -1 is returned. The mutex is disposed once the reader is
		/// created, so the reader is used after it is released.
		/// </summary>
		public int Query(ref string errExceptionMsg, string sSelectStatement, out SQLiteDataReader sqlDataReader)
		{
			sqlDataReader = null;
			// Unlike ExecuteNonQuery, this also requires the connection to be in the Open state.
			if ((m_pDBConnection == null) || (m_pDBConnection.State != System.Data.ConnectionState.Open))
			{
				errExceptionMsg = "Connection to Database Not Open";
				return -1;
			}
			try
			{
				using (CVMutex mut = new CVMutex())
				{
					if (!mut.GetMutex())
						return -1;

					SQLiteCommand dbCmd = m_pDBConnection.CreateCommand();
					dbCmd.CommandText = sSelectStatement;
					sqlDataReader = dbCmd.ExecuteReader();
				}
			}
			catch (SQLiteException se)
			{
				errExceptionMsg = se.ToString();
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Catches every exception and returns -1, which lets OpenDatabase use a failing SELECT as
		/// a probe for a missing column.
		/// </summary>
		public int ExecuteNonQuery(ref string errExceptionMsg, string sSelectStatement)
		{
			if (m_pDBConnection == null)
			{
				errExceptionMsg = "Connection to Database Not Open";
				return -1;
			}

			try
			{
				using (CVMutex mut = new CVMutex())
				{
					// The command is created before the mutex is taken; only the execution waits
					// for it.
					SQLiteCommand dbCmd = m_pDBConnection.CreateCommand();
					dbCmd.CommandText = sSelectStatement;

					if (!mut.GetMutex())
						return -1;

					dbCmd.ExecuteNonQuery();
				}
			}
			catch (Exception e)
			{
				errExceptionMsg = e.ToString();
				return -1;
			}
			return 0;
		}


		/// <summary>
		/// Any transaction still held in m_pTran is rolled back first, so uncommitted work from an
		/// earlier begin is discarded. Returns false, leaving m_pTran null, if the database throws.
		/// </summary>
		public bool BeginTransaction()
		{
			bool bRtn = false;

			//  can't proceed if there's no database

			if ((m_pDBConnection == null) || (m_pDBConnection.State != System.Data.ConnectionState.Open))
			{
				return false;
			}

			//  clean up current transaction if it exists

			try
			{
				if (m_pTran != null)
				{
					m_pTran.Rollback();
				}

				m_pTran = m_pDBConnection.BeginTransaction();

				bRtn = true;
			}
			catch (SQLiteException se)
			{
				se.ToString();
				m_pTran = null;
			}

			return bRtn;
		}

		/// <summary>
		/// Returns false without a connection in the Open state or without a current transaction.
		/// m_pTran is cleared whether or not the commit succeeded, so a failed commit cannot be
		/// rolled back through this object.
		/// </summary>
		public bool Commit()
		{
			bool bRtn = false;

			//  can't proceed if there's no database

			if ((m_pDBConnection == null) || (m_pDBConnection.State != System.Data.ConnectionState.Open))
			{
				return false;
			}

			//  can't proceed if there's no transaction

			if (m_pTran == null)
			{
				return false;
			}

			//  call commit and clean up

			try
			{
				m_pTran.Commit();
				bRtn = true;
			}
			catch (SQLiteException se)
			{
				se.ToString();
			}

			m_pTran = null;

			return bRtn;
		}

		/// <summary>
		/// Has the same preconditions as Commit, and it also clears m_pTran after any attempt.
		/// </summary>
		public bool RollBack()
		{
			bool bRtn = false;

			//  can't proceed if there's no database

			if ((m_pDBConnection == null) || (m_pDBConnection.State != System.Data.ConnectionState.Open))
			{
				return false;
			}

			//  can't proceed if there's no transaction

			if (m_pTran == null)
			{
				return false;
			}

			//  call RollBack and clean up

			try
			{
				m_pTran.Rollback();
				bRtn = true;
			}
			catch (SQLiteException se)
			{
				se.ToString();
			}

			m_pTran = null;

			return bRtn;
		}

		#endregion
		#region Private members, properties, methods, constructors, destructors

        #region Private Members


		private readonly string sCreateTableItem;
		private readonly string sCreateTableVersion;
		/// <summary>
		/// Maps column names to string or int values. InsertVersion reads it, and only
		/// ClearParameters empties it.
		/// </summary>
		private System.Collections.Hashtable m_pParamaters;
		/// <summary>
		/// Holds the folder, not the full file path. It is set only after a successful
		/// OpenDatabase.
		/// </summary>
		private string m_sDBPath;
		private bool is_disposed;
		/// <summary>
		/// Set only once Open succeeds; Dispose closes the connection only when this is true.
		/// </summary>
		private bool bConnectionOpen = false;
		private SQLiteConnection m_pDBConnection;
		/// <summary>
		/// The single current transaction, shared by BeginTransaction, Commit and RollBack.
		/// </summary>
		private SQLiteTransaction m_pTran;

		/// <summary>
		/// Doubles single quotes so a value stays inside its SQL quotes: "O'Neil" becomes
		/// "O''Neil". A null value becomes "".
		/// </summary>
		private static string EscapeSqlValue(string sValue)
		{
			return sValue == null ? "" : sValue.Replace("'", "''");
		}

        #endregion
        #region Destructors/Constructors/Destruct

		/// <summary>
		/// Closes the connection at most once. A call with disposing false changes nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.is_disposed)
			{
				if (disposing)
				{
					if (bConnectionOpen)
					{
						this.m_pDBConnection.Close();
						bConnectionOpen = false;
					}

					// leave this outside of the if
					this.is_disposed = true;
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}



        #endregion
        #endregion

		/// <summary>
		/// Setting this replaces the connection used by Query and ExecuteNonQuery but leaves
		/// bConnectionOpen unchanged, so Dispose closes the new connection only if OpenDatabase had
		/// opened one.
		/// </summary>
		public SQLiteConnection Connection
		{
			get { return m_pDBConnection; ; }
			set { m_pDBConnection = value; }
		}

		/// <summary>
		/// Renames one version in place: the ItemVersion row with ID iRowID and Version
		/// sCurrentVersion gets sNewVersion. It runs outside any transaction, and it returns 0 even
		/// when no row matched.
		/// </summary>
		public int UpdateDatabaseWithNewRestoreVersion(ref string errExceptionMsg,
			string sCurrentVersion, int iRowID, string sNewVersion)
		{
			// update the db with the restore version
			const string updateFormat = @"UPDATE {0} SET {1} = '{2}' WHERE {3} = {4}
                                                                           AND {1} = '{5}'";
			string sUpdateQuery;
			try
			{
				sUpdateQuery = string.Format(updateFormat,
					kVersionTable, kVersion, EscapeSqlValue(sNewVersion), kID, iRowID, EscapeSqlValue(sCurrentVersion));

				if (ExecuteNonQuery(ref errExceptionMsg, sUpdateQuery) < 0)
					return -1;
			}
			catch (Exception ex)
			{
				errExceptionMsg = ex.ToString();
				return -1;
			}
			return 0;
		}
	}
}
