using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Data.SqlClient;
using CVSPUtilsNamespace;

namespace CVSPSQLWrapperNamespace
{
    #region CLASS_DEFINITIONS

    public class CVSPSQLWrapper : IDisposable
    {
        private SqlConnection m_pDBConnection;    
        private SqlDataReader m_sqlReader;      
        private SqlCommand m_sqlCmd;
        private string m_sConnectionString;
        private bool m_bDisposed = false;

        #region "Constructors"

        public CVSPSQLWrapper(string sConnectionString)
        {
            Initialize(sConnectionString);
        }       

        public CVSPSQLWrapper(string sDatabaseName, string sDatabaseServer)
        {           
             Initialize(sDatabaseName,sDatabaseServer);     
        }

        public CVSPSQLWrapper()
        {
            m_sqlCmd = new SqlCommand();
            m_pDBConnection = new SqlConnection();
            m_sqlReader = null;
        }

        private void Initialize(string sConnectionString)
        {
            m_sConnectionString = sConnectionString;
            m_pDBConnection = new SqlConnection(m_sConnectionString);
            m_sqlCmd = new SqlCommand();
            m_sqlCmd.CommandType = CommandType.Text;
            m_sqlCmd.Connection = m_pDBConnection;
        }

        public void GetConnectionString(string sDatabaseServer, string sDatabaseName)
        {
            // With a null or empty database name the Initial Catalog part is left out entirely,
            // rather than written as an empty value.
            if (!String.IsNullOrEmpty(sDatabaseName))
            {
                m_sConnectionString = String.Format(CultureInfo.InvariantCulture,
                    "Data Source={0};Initial Catalog={1};Integrated Security=true", sDatabaseServer, sDatabaseName);
            }
            else
            {
                m_sConnectionString = String.Format(CultureInfo.InvariantCulture,
                    "Data Source={0};Integrated Security=true", sDatabaseServer);
            }

        }

        public void GetConnectionString(string sDatabaseServer, string sDatabaseName, string sUserId, string sPassword)
        {
            // A null or empty user id selects Windows authentication and ignores sPassword; any
            // other value switches to a SQL login with Integrated Security=false.
            if (!String.IsNullOrEmpty(sUserId))
            {
                //user-supplied db user and pass
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = sDatabaseServer ?? String.Empty;
                builder.InitialCatalog = sDatabaseName ?? String.Empty;
                builder.UserID = sUserId;
                builder.Password = sPassword ?? String.Empty;
                builder.IntegratedSecurity = false;
                m_sConnectionString = builder.ConnectionString;
            }
            else
            {
                //standard windows authentication
                m_sConnectionString = String.Format(CultureInfo.InvariantCulture,
                    "Data Source={0};Initial Catalog={1};" +
                        "Integrated Security=true", 
                        sDatabaseServer, sDatabaseName);
            }
        }

        public void Initialize(string sDatabaseName, string sDatabaseServer)
        {
            // Unlike the constructor taking a full connection string, this always builds a Windows
            // authentication string for the given server and database.
            m_sConnectionString = String.Format(CultureInfo.InvariantCulture,
                        "Data Source={0};Initial Catalog={1};Integrated Security=true", sDatabaseServer, sDatabaseName);

            m_pDBConnection = new SqlConnection(m_sConnectionString);
            m_sqlCmd = new SqlCommand();
            m_sqlCmd.CommandType = CommandType.Text;
            m_sqlCmd.Connection = m_pDBConnection;
        }


        #endregion

        #region "Destructor"
        protected virtual void Dispose(bool bDisposing)
        {
            if (!this.m_bDisposed)
            {
                // Cleanup runs only from Dispose(), not from a finalizer, and the disposed flag is
                // set only on that path.
                if (bDisposing)
                {//closing the db connection should get called irrespective of whether the caller 
                 //explicitly calls close connection or not
                    CloseConnection();
                    m_bDisposed = true;
                }
            }
        }
        #endregion

        public string Getversion(string sDatabaseServer)
        {
            // Passing an empty database name makes GetConnectionString build a string with no
            // Initial Catalog, so the login's default database is used.
            this.GetConnectionString(sDatabaseServer, "");

            if (!this.OpenConnection())
                return "";

            string sVersion = "";

            // The connection is never null after OpenConnection has run, so this check always
            // passes.
            if (m_pDBConnection != null)
            {
                // ServerVersion is read from the connection just opened by OpenConnection.
                sVersion = m_pDBConnection.ServerVersion;                        
            }
            
            return sVersion;
        }

        public void Dispose()
        {
            // SuppressFinalize is called after cleanup so the object is not queued for
            // finalization once its resources are released.
            Dispose(true); 
            //let the garbage collector know that the clean up has been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Determines whether the SQL connection is open
        /// </summary>
        /// <returns>true if connection is open otherwise false</returns>
        public bool IsConnectionOpen()
        {
            // This only checks that a connection object exists, not its ConnectionState.
            if (m_pDBConnection != null )
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Opens the sql connection
        /// </summary>
        /// <returns> true if sql connection is succesfully opened , otherwise returns false</returns>
        public bool OpenConnection()
        {
            //by default set the return value to be true, as a workaround: 
            //if we start returning false by default, then some exceptions are getting raised
            //during the invocation of member methods for fetching the results. Since, there are
            //various places where this component is getting invoked, it is not possible at this 
            //point to determine why this issue exists.
            //There is no harm in keeping the return value as true as open connection fails, then
            //we get the default error - "Execution timeout already expired"
            bool bIsConnectionOpened = true; 
            //try to close an existing connection
            if (IsConnectionOpen())
                CloseConnection();

            //dispose of the existing sql connection
            //ideally we should not be doing this as it destroys the connection pool
            m_pDBConnection.Dispose();
            //open a new sql connection
            m_pDBConnection = new SqlConnection(m_sConnectionString);
            try
            {
                m_pDBConnection.Open();
                bIsConnectionOpened = true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Failed to open connection  Error {0}", ex.Message);
                bIsConnectionOpened = false;
            }
            
            return bIsConnectionOpened;
        }

        /// <summary>
        /// Closes the SQL connection
        /// </summary>
        public void CloseConnection()
        {
            try
            {   //close the SQL command
                m_sqlCmd.Dispose();
                //close the sql reader as the ConnectionState is always coming as open
                CloseReader();
                // A null connection means there is nothing to close, so the method stops after the
                // command and reader are released.
                if (!IsConnectionOpen())
                    return;
                
                //close the sql connection
                m_pDBConnection.Close();
                //dispose of the connection
                m_pDBConnection.Dispose();
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Failed to close connection  ", "Error {0}", ex.Message);
            }

        }

        /// <summary>
        ///Closes the sql reader
        /// </summary>
        private void CloseReader()
        {
            try
            {    
                // The reader is closed only while still open; closing it again is skipped to avoid
                // repeated work on a finished reader.
                if (m_sqlReader != null && !m_sqlReader.IsClosed)
                {
                    m_sqlReader.Close();
                    m_sqlReader.Dispose();

                }
                    
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                     "Failed to close SQL reader. Error {0}", ex.Message);
            }

        }

        private bool ChangeDataBaseName(string sDatabaseName)
        {
            try
            {

                // The comparison ignores case, so "Sales" and "sales" count as the same database
                // and no switch is made.
                if (string.Compare(m_pDBConnection.Database, sDatabaseName, true) ==0) //ignore case
                {    
                    return true;
                }   
                //Before changing the data base name close the reader.
                CloseReader();
                //Change the database
                m_pDBConnection.ChangeDatabase(sDatabaseName);
                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, 
                    "Failed to change database name to {0}. Error {1}",ex.Message);
                return false;
            }

        }

        public SqlDataReader ExecuteReadCommand(string sDatabaseName, string sQuery)
        {
            try
            {
                //open connection
                if (false == OpenConnection())
                {
                    return null;

                }
                //change the database
                if (!ChangeDataBaseName(sDatabaseName))
                {
                    return null;
                }
                m_sqlCmd.Connection = m_pDBConnection;
                m_sqlCmd.CommandText = sQuery;
                // The reader is kept in m_sqlReader so that CloseReader can close it before the
                // connection or database changes.
                m_sqlReader = m_sqlCmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name,
                    "Failed to change database name to {0}. Error {1}", ex.Message);
                return null;
            }
            return m_sqlReader;
        }

        /// <summary>
        /// executes the given command passed as an argument.
        /// Note this method internally creates a sql command and executes the command sSqlCommand via
        /// the ExecuteNonQuery method. This method closes the sql command after its completion. It also
        /// closes the sql connection.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {
            try
            {
                // Each call rebuilds the connection string from the server and database given
                // here, replacing whatever the instance was constructed with.
                GetConnectionString(sDatabaseServer, sDatabaseName);

                if (false == OpenConnection())
                {
                    return false;
                }
                //close the command if it is already pointing to some other connection
                m_sqlCmd.Dispose();

                // The using block disposes this command on exit, and the finally block disposes it
                // again; disposing twice is harmless for SqlCommand.
                using (m_sqlCmd = new SqlCommand(sSqlCommand, m_pDBConnection))
                {
                    int iErrorCode = m_sqlCmd.ExecuteNonQuery();
                    // ExecuteNonQuery returns -1 for statements that report no row count, so any
                    // result above -2 counts as success; only an exception yields false.
                    return iErrorCode > -2 ? true : false; 
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                return false;
            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }

        }

        public bool ExecuteNonQuery(SqlCommand sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {            
            try
            {

                GetConnectionString(sDatabaseServer, sDatabaseName);

                if (false == OpenConnection())
                {
                    return false;
                }

                try
                {
                    // The caller's command is bound to the freshly opened connection, which is
                    // closed in the finally block, so the command cannot be reused on it
                    // afterwards.
                    sSqlCommand.Connection = m_pDBConnection ;                   
                    int iErrorCode = sSqlCommand.ExecuteNonQuery();
                    // Same rule as the string overload: -1 (no row count) and any row count are
                    // success, exceptions return false.
                    return iErrorCode > -2 ? true : false;
                }
                catch (Exception ex)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());
                return false;
            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }

        }

        /// <summary>
        /// Execute sql command and load the results into a data table.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public DataTable ExecuteDataReader(string sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {
            CVSPLogger.DebugLow(MethodBase.GetCurrentMethod().Name, "command {0} databasename {1} server {2}",
                sSqlCommand, sDatabaseName, sDatabaseServer);

            SqlDataReader dr = null;
            // The table is created up front so the caller always gets a non-null, possibly empty,
            // table named "Results", even when opening or running fails.
            DataTable dt = new DataTable("Results");
            try
            {
                GetConnectionString(sDatabaseServer, sDatabaseName);

                if (false == OpenConnection())
                {
                    // An unopened connection returns the empty table, so callers cannot tell a
                    // failure from a query that returned no rows.
                    return dt;
                }
                //close the command if it is already pointing to some other connection
                m_sqlCmd.Dispose();

                using (m_sqlCmd = new SqlCommand(sSqlCommand, m_pDBConnection))
                {
                    dr = m_sqlCmd.ExecuteReader();
                    // DataTable.Load reads the reader to the end, so the rows are buffered in
                    // memory before the connection is closed in the finally block.
                    dt.Load(dr);
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }
            return dt;
        }

        /// <summary>
        /// Execute sql command and load the results into a data table.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public DataTable ExecuteDataReader(SqlCommand sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {
            SqlDataReader dr = null;
            DataTable dt = new DataTable("Results");
            try
            {
                GetConnectionString(sDatabaseServer, sDatabaseName);

                if (false == OpenConnection())
                {
                    return dt;
                }            

                try
                {
                    sSqlCommand.Connection = m_pDBConnection;                    
                    // The reader is not disposed here; closing the connection in the finally block
                    // leaves it unusable afterwards.
                    dr = sSqlCommand.ExecuteReader(); 
                    dt.Load(dr);
                }
                catch (Exception ex)
                {
                    CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

                }

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }
            return dt;
        }


        /// <summary>
        /// Execute sql command on the current connection and load the results into a data table.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public bool ExecuteDataReader(string sSqlCommand, ref DataTable resultsTable)
        {
            resultsTable = new DataTable("Results");


            SqlDataReader dr = null;

            try
            {
                // This overload neither opens nor closes the connection; it runs on whatever
                // m_pDBConnection currently is, so an earlier OpenConnection must have succeeded.
                m_sqlCmd = new SqlCommand(sSqlCommand, m_pDBConnection);
               
                using (m_sqlCmd)
                {

                    dr = m_sqlCmd.ExecuteReader();
                    resultsTable.Load(dr);
                }

                return true;
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

            }
            finally
            {
                // The reader is disposed before the command so that both are released even when
                // Load throws part way through.
                if (dr != null)
                    dr.Dispose();
                m_sqlCmd.Dispose();
            }
            // Reached only after an exception; the out table is then empty but not null.
            return false;
        }

    

        /// <summary>
        /// Execute sql command and get the first column and first row as a string value and return it.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public string ExecuteScalar(SqlCommand sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {
            try
            {
                GetConnectionString(sDatabaseServer, sDatabaseName);


                if (false == OpenConnection())
                {
                    // "-2" is the failure value shared by both ExecuteScalar overloads, returned
                    // when the connection cannot be opened or the command throws.
                    return "-2";
                }

                

                sSqlCommand.Connection = m_pDBConnection;
                
                // Convert.ToInt32 turns a null or DBNull result into 0, so an empty result set
                // returns "0", while a non-numeric first cell throws and returns "-2".
                int iErrorCode = Convert.ToInt32( sSqlCommand.ExecuteScalar());

                return Convert.ToString(iErrorCode);

            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

                return "-2";
            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }
        }

        /// <summary>
        /// Execute sql command and get the first column and first row as a string value and return it.
        /// </summary>
        /// <param name="sSqlCommand"></param>
        /// <returns></returns>
        public string ExecuteScalar(string sSqlCommand, string sDatabaseName, string sDatabaseServer)
        {
            try
            {
                GetConnectionString(sDatabaseServer, sDatabaseName);
                

                if (false == OpenConnection())
                {
                    return "-2";
                }

                //close the command if it is already pointing to some other connection
                m_sqlCmd.Dispose();

                using (m_sqlCmd = new SqlCommand(sSqlCommand, m_pDBConnection))
                {
                    // A null or DBNull first cell becomes "0" here as well; a value that cannot
                    // convert to an int lands in the catch and returns "-2".
                    int iErrorCode = Convert.ToInt32( m_sqlCmd.ExecuteScalar());

                    return Convert.ToString(iErrorCode);
                }
            }
            catch (Exception ex)
            {
                CVSPLogger.Error(MethodBase.GetCurrentMethod().Name, "Exception {0}", ex.ToString());

                return "-2";
            }
            finally
            {
                //clean the command
                m_sqlCmd.Dispose();

                //close connection 
                CloseConnection();
            }

        }

    }
    #endregion
}
