/*
 * Keeps a per-job SQLite file that maps each item string to its latest change token, using one
 * connection for reads and a separate one for writes. A caller opens the database with openDb,
 * with bReadOnly true for the read connection and false for the write connection, before calling
 * queryDb to look a token up or updateDb to insert or replace one. cloneDb seeds a new job's file
 * by copying another job's file and renaming its table to match. Query and ExecuteNonQuery run all
 * SQL under static locks shared by every instance, and Dispose closes whichever connections were
 * opened.
 */
using System;
using System.Linq;
using Finisar.SQLite;
using System.Data;

namespace CVSPUtilsNamespace
{
    public class CVSPSqliteChangeTokenWrapper : IDisposable
    {
        private bool is_disposed = false;
        /// <summary>
        /// File and table names both take the form prefix_jobId; for jobId 42 the file is
        /// "&lt;path&gt;\CVChgTokenDB_42" and it holds table CVChgTokenDB_42 with columns Item and
        /// ChangeToken.
        /// </summary>
        public const string kItem = "Item";
        public const string kCurrentChangeToken = "ChangeToken";
        public const string kItemChangedTokensTable = "CVChgTokenDB";
        /// <summary>
        /// Passed as Version in every connection string this class builds.
        /// </summary>
        public const int kSQLiteVersoin = 3;
        private SQLiteConnection m_pDBReadDbConnection;
        private bool bReadConnectionOpen = false;
        private SQLiteConnection m_pDBWriteDbConnection;
        private bool bWriteConnectionOpen = false;
        /// <summary>
        /// Static, so reads are serialized across all instances, not just within one object;
        /// m_writeObjLock does the same for writes.
        /// </summary>
        private static object m_readObjLock = new object();
        private static object m_writeObjLock = new object();
        /// <summary>
        /// openDb appends exception messages here and nothing clears them, so it accumulates across
        /// failed opens.
        /// </summary>
        private CMessageInfo m_sqllasterror = new CMessageInfo();

        /// <summary>
        /// Closes only the connections flagged as open, and is_disposed makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!is_disposed && disposing)
            {
                if (bReadConnectionOpen)
                {
                    m_pDBReadDbConnection.Close();
                    bReadConnectionOpen = false;
                }
                if (bWriteConnectionOpen)
                {
                    m_pDBWriteDbConnection.Close();
                    bWriteConnectionOpen = false;
                }
                is_disposed = true;
            }
        }

        public CMessageInfo GetSqliteLastError()
        {
            return m_sqllasterror;
        }

        public void Dispose()
        {
            // Call the protected Dispose method
            Dispose(true);
            // Tell the garbage collector not to call the finalizer
            // because all necessary cleanup has been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns false at once when bCreate is false and the file is missing. Otherwise it opens
        /// either the read or the write connection, and it sets that connection's open flag even if
        /// the later table check fails, so Dispose still closes it. A new file gets its table
        /// created; an existing file is checked by selecting from the table, and -1 from
        /// ExecuteNonQuery means failure.
        /// </summary>
        public bool openDb(string sDBpath, long jobId, bool bCreate, bool bReadOnly)
        {
            string errExceptionMsg = "";
            string sDbFileName = String.Format("{0}\\{1}_{2}", sDBpath, kItemChangedTokensTable, jobId);
            bool bDbExists = System.IO.File.Exists(sDbFileName);

            if (!bCreate && !bDbExists)
                return false;
            try
            {
                // New is True only when the file did not exist; for a missing file the string ends
                // "New=True;Compress=True".
                string connectionString = String.Format("Data Source={0};Version={1};New={2};Compress=True", sDbFileName, kSQLiteVersoin, (!bDbExists).ToString());
                CVSPLogger.debug("Opening Database [{0}] [{1}]", sDbFileName, connectionString);

                if (bReadOnly)
                {
                    m_pDBReadDbConnection = new SQLiteConnection(connectionString);
                    m_pDBReadDbConnection.Open();
                    bReadConnectionOpen = true;
                    string sSelectStatement = String.Format("SELECT {0} FROM {1}_{2}", kItem, kItemChangedTokensTable, jobId);
                    int nRetStmt = ExecuteNonQuery(ref errExceptionMsg, sSelectStatement, m_pDBReadDbConnection, bReadOnly);
                    if (nRetStmt == -1)
                    {
                        return false;
                    }

                }
                else
                {
                    m_pDBWriteDbConnection = new SQLiteConnection(connectionString);
                    m_pDBWriteDbConnection.Open();
                    bWriteConnectionOpen = true;
                    // Item is the primary key, so each item has at most one row, which is what
                    // updateDb's update-or-insert relies on.
                    if (bCreate && !bDbExists)
                    {
                        // You are connected, now create a table.
                        string sCreateDbStatement = String.Format("CREATE TABLE {0}_{1} ({2} varchar(512) PRIMARY KEY, {3} varchar(512))", kItemChangedTokensTable, jobId, kItem, kCurrentChangeToken);
                        int nRetCreateStmt = ExecuteNonQuery(ref errExceptionMsg, sCreateDbStatement, m_pDBWriteDbConnection, bReadOnly);
                        if (nRetCreateStmt == -1)
                            return false;
                    }
                    else if ((bCreate && bDbExists) || (!bCreate && bDbExists))
                    {
                        // Determine That our Database is Valid
                        string sSelectStatement = String.Format("SELECT {0} FROM {1}_{2}", kItem, kItemChangedTokensTable, jobId);
                        int nRetStmt = ExecuteNonQuery(ref errExceptionMsg, sSelectStatement, m_pDBWriteDbConnection, bReadOnly);
                        if (nRetStmt == -1)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (SQLiteException E)
            {
                CVSPLogger.error("SQLite Exception opening database {0} - {1}", sDbFileName, E.ToString());
                m_sqllasterror.AddArguments(E.Message);
                return false;
            }
            catch (Exception f)
            {
                CVSPLogger.error("Exception opening database {0} - {1}", sDbFileName, f.ToString());
                m_sqllasterror.AddArguments(f.Message);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false if the source job's file is missing. If the target file already exists it
        /// does nothing and returns true. Otherwise it copies the file, then renames the table
        /// inside so its name matches the new job ID.
        /// </summary>
        public bool cloneDb(string sDBLocation, long jobId, long cloneJobId)
        {
            bool bRet = true;
            SQLiteConnection productConnection = null;
            string sCopiedDbName = null;
            try
            {
                string sCloneDbName = String.Format("{0}\\{1}_{2}", sDBLocation, kItemChangedTokensTable, cloneJobId);
                string sDbName = String.Format("{0}\\{1}_{2}", sDBLocation, kItemChangedTokensTable, jobId);

                if (System.IO.File.Exists(sCloneDbName))
                {
                    if (!System.IO.File.Exists(sDbName))
                    {
                        CVSPLogger.debug("Cloning Database {0} to {1}", sCloneDbName, sDbName);
                        System.IO.File.Copy(sCloneDbName, sDbName);
                        sCopiedDbName = sDbName;

                        // open up the clone database
                        string connectionString = String.Format("Data Source={0};Version={1};New={2};Compress=True", sDbName, kSQLiteVersoin, "false");
                        productConnection = new SQLiteConnection(connectionString);
                        productConnection.Open();

                        string errExceptionMsg = "";
                        // For cloneJobId 7 and jobId 9, table CVChgTokenDB_7 inside the copied
                        // file becomes CVChgTokenDB_9, so openDb for job 9 finds its table.
                        string sAlterDbStatment = String.Format("Alter table {0}_{1} rename to {2}_{3}", kItemChangedTokensTable, cloneJobId, kItemChangedTokensTable, jobId);
                        int nCreateRet = ExecuteNonQuery(ref errExceptionMsg, sAlterDbStatment, productConnection, false);
                        if (nCreateRet == -1)
                        {
                            productConnection.Close();
                            bRet = false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                CVSPLogger.error("Exception cloning database {0}", e.ToString());
                bRet = false;
            }
            finally
            {
                if (productConnection != null)
                {
                    productConnection.Close();
                }
                // The file is deleted only when this call made the copy, so a target file that
                // already existed is never removed.
                if (!bRet && sCopiedDbName != null)
                {
                    try
                    {
                        System.IO.File.Delete(sCopiedDbName);
                    }
                    catch (Exception d)
                    {
                        CVSPLogger.error("Exception removing cloned database {0}", d.ToString());
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Reads through the read connection, so openDb with bReadOnly true must have run first.
        /// changeToken is left unchanged when no row matches. The return value turns false only on
        /// SQLiteException; a -1 from Query sets errExceptionMsg but leaves bRet true.
        /// </summary>
        public bool queryDb(string item, long jobId, ref string changeToken, ref string errExceptionMsg)
        {
            bool bRet =true;
            string dbName = String.Format("{0}_{1}", kItemChangedTokensTable, jobId);
            // Single quotes are doubled before the value is embedded, so an item O'Brien is
            // written as 'O''Brien' in the statement.
            string sSelectStatement = String.Format("select {0} from {1} where item = '{2}'", kCurrentChangeToken, dbName, EscapeSqlValue(item));

            SQLiteDataReader sqlDataReader=null;
            try
            {
                if (Query(ref errExceptionMsg, sSelectStatement, m_pDBReadDbConnection, true, out sqlDataReader) == 0)
                {
                    if (sqlDataReader.Read())
                        changeToken = sqlDataReader[kCurrentChangeToken].ToString();
                    sqlDataReader.Close();
                }
            }
            catch (SQLiteException e)
            {
                errExceptionMsg = e.ToString();
                bRet = false;
            }
            finally
            {
                if (sqlDataReader != null)
                {
                    sqlDataReader.Dispose();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Works as an upsert over the write connection: it selects the item first, then runs an
        /// UPDATE if a row was found and an INSERT if not. The primary key on Item keeps at most
        /// one row per item. The SELECT reader is still open while the UPDATE or INSERT runs on the
        /// same connection.
        /// </summary>
        public bool updateDb(string item, long jobId, string changeToken, ref string errExceptionMsg)
        {
            bool bRet = true;
            string dbName = String.Format("{0}_{1}", kItemChangedTokensTable, jobId);
            string sSelectStatement = String.Format("SELECT {0} FROM {1} WHERE {2}='{3}'", kCurrentChangeToken, dbName, kItem, EscapeSqlValue(item));
            SQLiteDataReader sqlDataReader = null;
            try
            {
                if (Query(ref errExceptionMsg, sSelectStatement, m_pDBWriteDbConnection, false, out sqlDataReader) == 0)
                {
                    if (sqlDataReader.Read()) // Existing SQL Query, must do an Update
                    {

                        string sUpdateDbStatement = String.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = '{4}'", dbName, kCurrentChangeToken, EscapeSqlValue(changeToken), kItem, EscapeSqlValue(item));

                        int nRetStmt = ExecuteNonQuery(ref errExceptionMsg, sUpdateDbStatement, m_pDBWriteDbConnection, false);
                        if (nRetStmt == -1)
                        {
                            return false;
                        }
                    }
                    else    // No SQL Exists.  Must do an insert.
                    {
                        // For item "a" and token "t" the full statement is INSERT INTO
                        // CVChgTokenDB_<jobId> (Item, ChangeToken) Values ('a', 't').
                        string sInsertDbStatement = String.Format("INSERT INTO {0} ({1}, {2})", dbName, kItem, kCurrentChangeToken);
                        sInsertDbStatement += String.Format(" Values ('{0}', '{1}')", EscapeSqlValue(item), EscapeSqlValue(changeToken));
                        int nRetStmt = ExecuteNonQuery(ref errExceptionMsg, sInsertDbStatement, m_pDBWriteDbConnection, false);
                        if (nRetStmt == -1)
                        {
                            return false;
                        }
                    }
                    sqlDataReader.Close();
                }
                else
                {
                    bRet = false;
                }
            }
            catch (SQLiteException e)
            {
                errExceptionMsg = e.ToString();
                bRet = false;
            }
            finally
            {
                if (sqlDataReader != null)
                {
                    sqlDataReader.Dispose();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns 0 and an open reader, which the caller must close or dispose. Returns -1 with a
        /// message when the connection is null or not Open, or when a SQLiteException is thrown.
        /// bReadOnly only picks which static lock to take.
        /// </summary>
        public int Query(ref string errExceptionMsg, string sSelectStatement, SQLiteConnection sqliteConnection, bool bReadOnly, out SQLiteDataReader sqlDataReader)
        {
            sqlDataReader = null;
            if (sqliteConnection == null || sqliteConnection.State != System.Data.ConnectionState.Open)
            {
                errExceptionMsg = "Connection to Database Not Open";
                return -1;
            }
            try
            {
                SQLiteCommand cmd;
                if (bReadOnly)
                {
                    // The lock covers creating the command and starting the reader, not the later
                    // Read calls made by the caller.
                    lock (m_readObjLock)
                    {
                        cmd = sqliteConnection.CreateCommand();
                        cmd.CommandText = sSelectStatement;
                        sqlDataReader = cmd.ExecuteReader();
                    }
                }
                else
                {
                    lock (m_writeObjLock)
                    {
                        cmd = sqliteConnection.CreateCommand();
                        cmd.CommandText = sSelectStatement;
                        sqlDataReader = cmd.ExecuteReader();
                    }
                }
            }
            catch (SQLiteException e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the provider's affected-row count, or -1 on any exception or a null connection.
        /// Unlike Query, it checks only for null and not for the Open state, so a closed connection
        /// fails inside the try and also yields -1.
        /// </summary>
        public int ExecuteNonQuery(ref string errExceptionMsg, string sStatement, SQLiteConnection sqliteConnection, bool bReadOnly)
        {
            int nRetNumRecords = 0;
            if (sqliteConnection == null)
            {
                errExceptionMsg = "Connection to Database Not Open";
                return -1;
            }
            try
            {
                SQLiteCommand cmd;
                if (bReadOnly)
                {
                    lock (m_readObjLock)
                    {
                        cmd = sqliteConnection.CreateCommand();
                        cmd.CommandText = sStatement;
                        nRetNumRecords = cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    lock (m_writeObjLock)
                    {
                        cmd = sqliteConnection.CreateCommand();
                        cmd.CommandText = sStatement;
                        nRetNumRecords = cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception e)
            {
                errExceptionMsg = e.ToString();
                return -1;
            }

            return nRetNumRecords;
        }

        /// <summary>
        /// Null passes through as null, which String.Format writes as an empty string, so a null
        /// item or token becomes '' in the SQL.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }
    };
}
