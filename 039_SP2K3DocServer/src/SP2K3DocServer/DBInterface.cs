/*
 * Keeps a single SQLite file with one ItemInfo row per item, identified by job, virtual server and
 * file URL, and one ItemVersion row per version of that item, linked by the item's ID.
 * OpenDatabase must succeed before any other call; it creates both tables for a new file or adds
 * missing columns to an older one. Callers fill a parameter table with SetParameter, then
 * InsertVersion reads those values, finds or creates the item row and replaces the version row
 * inside one transaction. Query and ExecuteNonQuery run each statement under the shared CVMutex.
 * Values are placed in the SQL text in quotes after EscapeSql doubles their single quotes.
 */
namespace SP2K3DocServer
{
    using Finisar.SQLite;
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;

    public class DBInterface : IDisposable, ICloneable
    {
        /// <summary>
        /// Table and column names. The same strings serve as parameter keys for SetParameter and
        /// InsertVersion.
        /// </summary>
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
        /// Passed as Version= in the connection string.
        /// </summary>
        public const int kSQLiteVersoin = 3;
        /// <summary>
        /// Maps a column name to the value for the next InsertVersion. The values stay until
        /// ClearParameters runs, so they carry over to later inserts.
        /// </summary>
        private Hashtable m_pParamaters;
        /// <summary>
        /// Built once in the constructor. ID is INTEGER PRIMARY KEY, so SQLite assigns it when a
        /// row is inserted without it.
        /// </summary>
        private readonly string sCreateTableItem;
        /// <summary>
        /// Primary key (ID, Version), so there is one row per item and version. ID refers to
        /// ItemInfo.ID.
        /// </summary>
        private readonly string sCreateTableVersion;
        /// <summary>
        /// Folder that holds the database file. It is set only after OpenDatabase succeeds, and
        /// Clone reopens from it.
        /// </summary>
        private string m_sDBPath;
        private SQLiteConnection m_pDBConnection;
        /// <summary>
        /// True once Open has succeeded. Dispose closes the connection only in that case.
        /// </summary>
        private bool bConnectionOpen = false;
        private bool is_disposed = false;
        /// <summary>
        /// The transaction in progress, or null. Commit and RollBack both clear it.
        /// </summary>
        private SQLiteTransaction m_pTran = null;

        public DBInterface()
        {
            this.m_pParamaters = new Hashtable();
            object[] args = new object[] { "ItemInfo", "ID", "JobId", "Name", "ListGuid", "VirtualServerUrl", "FileUrl", "FolderUrl", "WebUrl", "FilePath" };
            this.sCreateTableItem = string.Format("CREATE TABLE {0}({1} INTEGER PRIMARY KEY, \r\n                                              {2} varchar(32),    \r\n                                              {3} varchar(256),\r\n                                              {4} varchar(128),\r\n                                              {5} varchar(256),\r\n                                              {6} varchar(256),\r\n                                              {7} varchar(256),\r\n                                              {8} varchar(256),\r\n                                              {9} varchar(512))", args);
            args = new object[] { "ItemVersion", "ID", "Version", "IsStubbed", "FromVersionHistory", "ModifiedTime", "Size", "CommCellId", "CommCellNumber", "GroupNumber", "AFileId", "Offset", "CheckinComment", "ID", "Version", "ID", "ItemInfo", "ID" };
            this.sCreateTableVersion = string.Format("CREATE TABLE {0}({1},\r\n                                              {2} varchar(32),\r\n                                              {3} INT(1),\r\n                                              {4} INT(1),\r\n                                              {5} varchar(64),\r\n                                              {6} varchar(32),\r\n                                              {7} varchar(32),\r\n                                              {8} varchar(32),\r\n                                              {9} varchar(32),\r\n                                              {10} varchar(32),\r\n                                              {11} varchar(32),\r\n                                              {12} varchar(512),\r\n                                              PRIMARY KEY ({13}, {14}),\r\n                                              FOREIGN KEY({15}) REFERENCES {16}({17}))", args);
        }

        /// <summary>
        /// Starts a new transaction on the open connection. A transaction still pending on this
        /// object is rolled back first, so its uncommitted work is lost. Returns false when the
        /// connection is not open or SQLite throws.
        /// </summary>
        public bool BeginTransaction ()
		{
			var rc = false;
			if (m_pDBConnection == null || m_pDBConnection.State != ConnectionState.Open)
				return false;
			try
			{
				if (m_pTran != null)
					m_pTran.Rollback();
				m_pTran = m_pDBConnection.BeginTransaction();
				rc = true;
			}
			catch(SQLiteException ex)
			{
				var err = ex.ToString ();
				m_pTran = null;
			}

			return rc;
		}

		/// <summary>
		/// Returns false when there is no transaction. After any attempt, successful or not, the
		/// transaction is dropped, so the next BeginTransaction starts fresh.
		/// </summary>
		public bool Commit ()
		{
			var rc = false;
			if (m_pDBConnection == null || m_pDBConnection.State != ConnectionState.Open)
				return false;
			if (m_pTran == null)
				return false;
			try
			{
				m_pTran.Commit ();
				rc = true;
			}
			catch (SQLiteException ex1)
			{
				var tmp = ex1.ToString ();
			}
			m_pTran = null;
			return rc;
		}

		public bool RollBack ()
		{
			var rc = false;
			if (m_pDBConnection == null || m_pDBConnection.State != ConnectionState.Open)
				return false;
			if (m_pTran == null)
				return false;
			try
			{
				m_pTran.Rollback ();
				rc = true;
			}
			catch (SQLiteException ex1)
			{
				var tmp = ex1.ToString ();
			}
			m_pTran = null;
			return rc;
		}

        protected virtual void Dispose(bool disposing)
        {
            if (!this.is_disposed && disposing)
            {
                // Closes only a connection that OpenDatabase opened.
                if (this.bConnectionOpen)
                {
                    this.m_pDBConnection.Close();
                    this.bConnectionOpen = false;
                }
                this.is_disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Opens "SPDAStubDatabase.db" under sDBpath, joined with a backslash, or creates it when
        /// bCreate is set. Returns 0 on success and -2 when the file is missing and bCreate is
        /// false. Returns -1 on an SQLite error or a failed column upgrade, or the nonzero code
        /// from a failed CREATE TABLE. errExceptionMsg carries the message.
        /// </summary>
        public int OpenDatabase(ref string errExceptionMsg, string sDBpath, bool bCreate)
        {
            string source = string.Format("{0}\\{1}", sDBpath, "SPDAStubDatabase.db");
            bool flag = File.Exists(source);
            if (!bCreate && !flag)
            {
                return -2;
            }
            try
            {
                // New=True only when the file does not exist yet, so an existing file is opened,
                // not replaced. Example: a missing file with bCreate true gives New=True and then
                // runs both CREATE TABLE statements below.
                string connectionString = string.Format("Data Source={0};Version={1};New={2};Compress=True;", source, 3, (!flag).ToString());
                this.m_pDBConnection = new SQLiteConnection(connectionString);
                SQLiteCommand cmd = this.m_pDBConnection.CreateCommand();
                this.m_pDBConnection.Open();
                this.bConnectionOpen = true;
                if (bCreate && !flag)
                {
                    int num = this.ExecuteNonQuery(ref errExceptionMsg, this.sCreateTableItem);
                    if (num != 0)
                    {
                        return num;
                    }
                    num = this.ExecuteNonQuery(ref errExceptionMsg, this.sCreateTableVersion);
                    if (num != 0)
                    {
                        return num;
                    }
                }
                else if (flag)
                {
                    object[] args = new object[] { "FilePath", "ItemInfo" };
                    string sSelectStatement = string.Format("SELECT {0} FROM {1}", args);
                    // Probes for a column that older files may lack: the SELECT fails when
                    // FilePath is missing, and the column is then added. A failed probe leaves its
                    // message in errExceptionMsg even when 0 is returned in the end.
                    if (this.ExecuteNonQuery(ref errExceptionMsg, sSelectStatement) != 0)
                    {
                        object[] objArray2 = new object[] { "ItemInfo", "FilePath" };
                        string str3 = string.Format("ALTER TABLE {0} ADD COLUMN {1} varchar(512)", objArray2);
                        if (this.ExecuteNonQuery(ref errExceptionMsg, str3) != 0)
                        {
                            return -1;
                        }
                    }
                    // Same probe and upgrade for the CheckinComment column of ItemVersion.
                    object[] objArray3 = new object[] { "CheckinComment", "ItemVersion" };
                    string str4 = string.Format("SELECT {0} FROM {1}", objArray3);
                    if (this.ExecuteNonQuery(ref errExceptionMsg, str4) != 0)
                    {
                        object[] objArray4 = new object[] { "ItemVersion", "CheckinComment" };
                        string str5 = string.Format("ALTER TABLE {0} ADD COLUMN {1} varchar(512)", objArray4);
                        if (this.ExecuteNonQuery(ref errExceptionMsg, str5) != 0)
                        {
                            return -1;
                        }
                    }
                }
                this.m_sDBPath = sDBpath;
            }
            catch (SQLiteException exception)
            {
                errExceptionMsg = string.Format("SQLite Error: '{0}'", exception.ToString());
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns a new DBInterface with its own connection to the same file; parameters and the
        /// transaction are not copied. The open result is not checked, so a clone of an object that
        /// never opened has a null connection, and its Query and ExecuteNonQuery calls return -1.
        /// </summary>
        public object Clone()
        {
            DBInterface interface2 = new DBInterface();
            string errExceptionMsg = "";
            interface2.OpenDatabase(ref errExceptionMsg, this.m_sDBPath, false);
            return interface2;
        }

        /// <summary>
        /// Uses Hashtable.Add, so setting a column that is already present returns -1 and keeps the
        /// old value; ClearParameters empties the table between items. The int overload below
        /// overwrites instead.
        /// </summary>
        public int SetParameter(ref string errExceptionMsg, string sColumn, string sValue)
        {
            try
            {
                this.m_pParamaters.Add(sColumn, sValue);
            }
            catch (Exception exception)
            {
                errExceptionMsg = exception.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Assigns through the indexer, so it replaces any earlier value for the column instead of
        /// failing on a duplicate.
        /// </summary>
        public int SetParameter(ref string errExceptionMsg, string sColumn, int iValue)
        {
            try
            {
                this.m_pParamaters[sColumn] = iValue;
            }
            catch (Exception exception)
            {
                errExceptionMsg = exception.ToString();
                return -1;
            }
            return 0;
        }

        public void ClearParameters()
        {
            try
            {
                this.m_pParamaters.Clear();
            }
            catch (Exception exception)
            {
                string str = exception.ToString();
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside '...' in the SQL text: O'Neil becomes
        /// 'O''Neil'. A null stays null, and string.Format writes it as an empty string.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            return (sValue == null) ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Records one version of a file; missing parameters default to "" or 0. Under the mutex it
        /// looks up the ItemInfo ID for JobId, VirtualServerUrl and FileUrl. If there is none, it
        /// inserts the item and reads back its new ID. It then deletes any ItemVersion row with the
        /// same ID and Version, inserts the version row and commits. Returns 0 on success and -1 on
        /// failure, rolling back in most failure paths.
        /// </summary>
        public int InsertVersion(ref string errExceptionMsg)
        {
            uint num = 0;
            int num2 = 0;
            string sValues = null;
            string sDelete = null;
            // ToString lets values stored as int by the other SetParameter overload be used as
            // text.
            string str = this.m_pParamaters.ContainsKey("JobId") ? this.m_pParamaters["JobId"].ToString() : "";
            string sName = this.m_pParamaters.ContainsKey("Name") ? this.m_pParamaters["Name"].ToString() : "";
            // IsStubbed and FromVersionHistory become ints and are written unquoted below.
            int iFromVersionHistory = this.m_pParamaters.ContainsKey("FromVersionHistory") ? Convert.ToInt32(this.m_pParamaters["FromVersionHistory"]) : 0;
            string sListGuid = this.m_pParamaters.ContainsKey("ListGuid") ? this.m_pParamaters["ListGuid"].ToString() : "";
            string str2 = this.m_pParamaters.ContainsKey("VirtualServerUrl") ? this.m_pParamaters["VirtualServerUrl"].ToString() : "";
            string str3 = this.m_pParamaters.ContainsKey("FileUrl") ? this.m_pParamaters["FileUrl"].ToString() : "";
            string sFolderUrl = this.m_pParamaters.ContainsKey("FolderUrl") ? this.m_pParamaters["FolderUrl"].ToString() : "";
            string sWebUrl = this.m_pParamaters.ContainsKey("WebUrl") ? this.m_pParamaters["WebUrl"].ToString() : "";
            string sFilePath = this.m_pParamaters.ContainsKey("FilePath") ? this.m_pParamaters["FilePath"].ToString() : "";
            string sVersion = this.m_pParamaters.ContainsKey("Version") ? this.m_pParamaters["Version"].ToString() : "";
            string sModifiedTime = this.m_pParamaters.ContainsKey("ModifiedTime") ? this.m_pParamaters["ModifiedTime"].ToString() : "";
            string sSize = this.m_pParamaters.ContainsKey("Size") ? this.m_pParamaters["Size"].ToString() : "";
            string sCommCellId = this.m_pParamaters.ContainsKey("CommCellId") ? this.m_pParamaters["CommCellId"].ToString() : "";
            string sCommCellNumber = this.m_pParamaters.ContainsKey("CommCellNumber") ? this.m_pParamaters["CommCellNumber"].ToString() : "";
            string sGroupNumber = this.m_pParamaters.ContainsKey("GroupNumber") ? this.m_pParamaters["GroupNumber"].ToString() : "";
            string sArchiveFileId = this.m_pParamaters.ContainsKey("AFileId") ? this.m_pParamaters["AFileId"].ToString() : "";
            string sOffset = this.m_pParamaters.ContainsKey("Offset") ? this.m_pParamaters["Offset"].ToString() : "";
            int iIsStubbed = this.m_pParamaters.ContainsKey("IsStubbed") ? Convert.ToInt32(this.m_pParamaters["IsStubbed"]) : 0;
            string sCheckinComment = this.m_pParamaters.ContainsKey("CheckinComment") ? this.m_pParamaters["CheckinComment"].ToString() : "";
            object[] args = new object[] { "ID", "ItemInfo", "JobId", EscapeSql(str), "VirtualServerUrl", EscapeSql(str2), "FileUrl", EscapeSql(str3) };
            string sSelectStatement = string.Format("SELECT {0} FROM {1} WHERE {2}='{3}' AND\r\n                                                    {4}='{5}' AND\r\n                                                    {6}='{7}'", args);
            // Held for the whole lookup-insert-commit sequence, so other holders of the same named
            // mutex cannot run statements between the lookup and the insert. Query and
            // ExecuteNonQuery take the same mutex again; it is recursive for the owning thread, so
            // those nested waits succeed at once.
            CVMutex mutex = new CVMutex();
            try
            {
                if (!mutex.GetMutex())
                {
                    return -1;
                }
                SQLiteDataReader sqlDataReader = null;
                try
                {
                    if (this.Query(ref errExceptionMsg, sSelectStatement, out sqlDataReader) == 0)
                    {
                        if (sqlDataReader.Read())
                        {
                            // SQLite's auto-assigned rowids start at 1, so num still at 0 means
                            // there is no item row yet.
                            num = Convert.ToUInt32(sqlDataReader["ID"]);
                        }
                        sqlDataReader.Close();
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
                // The transaction starts after the read, so the first lookup runs outside it.
                if (!this.BeginTransaction())
                {
                    return -1;
                }
                try
                {
                    if (num == 0)
                    {
                        object[] objArray2 = new object[] { "ItemInfo", "JobId", "Name", "ListGuid", "VirtualServerUrl", "FileUrl", "FolderUrl", "WebUrl", "FilePath" };
                        // The column list leaves out ID, so SQLite assigns it; the eight values
                        // follow the same order as the columns.
                        sValues = string.Format("INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})", objArray2);
                        string sCmd = sValues;
                        object[] objArray3 = new object[8];
                        objArray3[0] = EscapeSql(str);
                        objArray3[1] = EscapeSql(sName);
                        objArray3[2] = EscapeSql(sListGuid);
                        objArray3[3] = EscapeSql(str2);
                        objArray3[4] = EscapeSql(str3);
                        objArray3[5] = EscapeSql(sFolderUrl);
                        objArray3[6] = EscapeSql(sWebUrl);
                        objArray3[7] = EscapeSql(sFilePath);
                        sValues = sCmd + string.Format(" Values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}')", objArray3);
                        num2 = this.ExecuteNonQuery(ref errExceptionMsg, sValues);
                        if (num2 != 0)
                        {
                            this.RollBack();
                            return -1;
                        }
                        object[] objArray4 = new object[8];
                        objArray4[0] = "ID";
                        objArray4[1] = "ItemInfo";
                        objArray4[2] = "JobId";
                        objArray4[3] = EscapeSql(str);
                        objArray4[4] = "VirtualServerUrl";
                        objArray4[5] = EscapeSql(str2);
                        objArray4[6] = "FileUrl";
                        objArray4[7] = EscapeSql(str3);
                        // Reads back the ID just assigned, using the same three columns as the
                        // first lookup. The new row is visible because the read runs on the same
                        // connection inside the transaction.
                        sSelectStatement = string.Format("SELECT {0} FROM {1} WHERE {2}='{3}' AND\r\n                                                            {4}='{5}' AND\r\n                                                            {6}='{7}'", objArray4);
                        sqlDataReader = null;
                        try
                        {
                            if (this.Query(ref errExceptionMsg, sSelectStatement, out sqlDataReader) == 0)
                            {
                                if (sqlDataReader.Read())
                                {
                                    num = Convert.ToUInt32(sqlDataReader["ID"]);
                                }
                                sqlDataReader.Close();
                            }
                            else
                            {
                                this.RollBack();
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
                    try
                    {
                        // Removes any earlier row for this item and version, so the insert below
                        // replaces it instead of breaking the (ID, Version) primary key.
                        object[] objArray5 = new object[] { "ItemVersion", "ID", num, "Version", EscapeSql(sVersion) };
                        sDelete = string.Format("DELETE FROM {0} WHERE {1}={2} AND {3}='{4}'", objArray5);
                        num2 = this.ExecuteNonQuery(ref errExceptionMsg, sDelete);
                        if (num2 != 0)
                        {
                            this.RollBack();
                            return -1;
                        }
                    }
                    catch (Exception exception)
                    {
                        Exception exception1 = exception;
                        this.RollBack();
                        string str8 = exception1.ToString();
                    }
                    object[] objArray6 = new object[13];
                    objArray6[0] = "ItemVersion";
                    objArray6[1] = "ID";
                    objArray6[2] = "Version";
                    objArray6[3] = "IsStubbed";
                    objArray6[4] = "FromVersionHistory";
                    objArray6[5] = "ModifiedTime";
                    objArray6[6] = "Size";
                    objArray6[7] = "CommCellId";
                    objArray6[8] = "CommCellNumber";
                    objArray6[9] = "GroupNumber";
                    objArray6[10] = "AFileId";
                    objArray6[11] = "Offset";
                    objArray6[12] = "CheckinComment";
                    sValues = string.Format("INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12})", objArray6);
                    string str10 = sValues;
                    object[] objArray7 = new object[12];
                    objArray7[0] = num;
                    objArray7[1] = EscapeSql(sVersion);
                    objArray7[2] = iIsStubbed;
                    objArray7[3] = iFromVersionHistory;
                    objArray7[4] = EscapeSql(sModifiedTime);
                    objArray7[5] = EscapeSql(sSize);
                    objArray7[6] = EscapeSql(sCommCellId);
                    objArray7[7] = EscapeSql(sCommCellNumber);
                    objArray7[8] = EscapeSql(sGroupNumber);
                    objArray7[9] = EscapeSql(sArchiveFileId);
                    objArray7[10] = EscapeSql(sOffset);
                    objArray7[11] = EscapeSql(sCheckinComment);
                    // ID, IsStubbed and FromVersionHistory are numbers and go in unquoted; every
                    // other value is quoted text. Example: ID 5, Version "2.0", IsStubbed 1 and no
                    // FromVersionHistory give Values (5, '2.0', 1, 0, ...).
                    sValues = str10 + string.Format(" Values ({0}, '{1}', {2}, {3}, '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}', '{11}')", objArray7);
                    num2 = this.ExecuteNonQuery(ref errExceptionMsg, sValues);
                    if (num2 != 0)
                    {
                        this.RollBack();
                        return -1;
                    }
                    // A failed commit still clears the transaction and returns -1.
                    if (!this.Commit())
                    {
                        return -1;
                    }
                }
                catch (Exception exception2)
                {
                    Exception exception3 = exception2;
                    // Exceptions that reach this point leave m_pTran set; the next
                    // BeginTransaction on this object rolls it back.
                    errExceptionMsg = exception3.ToString();
                    return -1;
                }
            }
            finally
            {
                // Releases the outer hold on the mutex on every exit path, including the early
                // returns.
                if (mutex != null)
                {
                    ((IDisposable) mutex).Dispose();
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs a SELECT and hands back an open reader, which the caller must close and dispose.
        /// The mutex is released once the reader is created, before any row is read. Returns -1
        /// with a message when the connection is not open or SQLite throws, and -1 without a
        /// message when the mutex wait times out; sqlDataReader is null in those cases.
        /// </summary>
        public int Query(ref string errExceptionMsg, string sSelectStatement, out SQLiteDataReader sqlDataReader)
        {
            sqlDataReader = null;
            if (this.m_pDBConnection == null || this.m_pDBConnection.State != ConnectionState.Open)
            {
                errExceptionMsg = "Connection to Database Not Open";
                return -1;
            }
            try
            {
                CVMutex mutex = new CVMutex();
                try
                {
                    if (!mutex.GetMutex())
                    {
                        return -1;
                    }
                    SQLiteCommand command = this.m_pDBConnection.CreateCommand();
                    command.CommandText = sSelectStatement;
                    sqlDataReader = command.ExecuteReader();
                }
                finally
                {
                    if (mutex != null)
                    {
                        mutex.Dispose();
                    }
                }
            }
            catch (SQLiteException exception)
            {
                errExceptionMsg = exception.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Runs one statement and returns 0, or -1 with the exception text. The count of affected
        /// rows is discarded, so an UPDATE or DELETE that matches no row still returns 0. Only a
        /// null connection is checked up front; a closed one fails inside the try.
        /// </summary>
        public int ExecuteNonQuery(ref string errExceptionMsg, string sSelectStatement)
        {
            if (this.m_pDBConnection == null)
            {
                errExceptionMsg = "Connection to Database Not Open";
                return -1;
            }
            try
            {
                CVMutex mutex = new CVMutex();
                try
                {
                    SQLiteCommand command = this.m_pDBConnection.CreateCommand();
                    command.CommandText = sSelectStatement;
                    if (!mutex.GetMutex())
                    {
                        return -1;
                    }
                    int num = command.ExecuteNonQuery();
                }
                finally
                {
                    if (mutex != null)
                    {
                        mutex.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                errExceptionMsg = exception.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Renames a stored version: the ItemVersion row with ID iRowID and Version sCurrentVersion
        /// gets Version sNewVersion. Example: ID 7, changing "1.0" to "1.0.1", runs UPDATE
        /// ItemVersion SET Version = '1.0.1' WHERE ID = 7 AND Version = '1.0'. A row that does not
        /// match still counts as success.
        /// </summary>
        public int UpdateDatabaseWithNewRestoreVersion(ref string errExceptionMsg, string sCurrentVersion, int iRowID, string sNewVersion)
        {
            try
            {
                object[] args = new object[] { "ItemVersion", "Version", EscapeSql(sNewVersion), "ID", iRowID, EscapeSql(sCurrentVersion) };
                string sSelectStatement = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = {4}\r\n                                                                           AND {1} = '{5}'", args);
                if (this.ExecuteNonQuery(ref errExceptionMsg, sSelectStatement) < 0)
                {
                    return -1;
                }
            }
            catch (Exception exception)
            {
                errExceptionMsg = exception.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Gives direct access to the underlying connection. Assigning one does not mark it as
        /// opened by this object, so Dispose does not close it.
        /// </summary>
        public SQLiteConnection Connection
        {
            get => 
                this.m_pDBConnection;
            set => 
                this.m_pDBConnection = value;
        }
    }
}
