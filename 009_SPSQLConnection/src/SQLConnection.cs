/*
 * Wraps one SQL Server connection that uses Windows integrated authentication: Connect opens it,
 * and the query and transaction methods then reuse it. Before each query, CheckConnection reopens
 * the connection if it is closed or broken, attaches the current transaction, and fills a new
 * DataSet through a SqlDataAdapter. The methods catch exceptions instead of throwing them, store
 * the message for getErrorString, and return false or null. Connect must succeed before any other
 * call, and BeginTransaction must come before CommitTransaction or RollBackTransaction.
 */
using System;

using System.Data.SqlClient;
using System.Data.Sql;
using System.Data;
namespace SPSQLConnection
{
    public interface ISPSQLConnection
    {
        String getErrorString();
        Boolean Connect(String instanceName, out String errorMessage);
        Boolean runQueryWithResults(String sQuery, out DataSet oDataSet);
        Boolean runQueryWithoutResults(String sQuery);
        Boolean runCommand(SqlCommand cmd);
        Boolean runCommand(SqlCommand cmd, ref DataSet oDataSet);
        Boolean releaseSqlConnection();
    }

    /// <summary>
    /// The static readonly field is created once and the constructor is private, so every
    /// GetInstance caller shares one connection, error string and transaction.
    /// </summary>
    public sealed class CSingletonSPSQLConnection : CSPSQLConnection
    {
        private CSingletonSPSQLConnection() 
        {
        }

        public static CSingletonSPSQLConnection GetInstance()
        {
            return Instance;
        }

        private static readonly CSingletonSPSQLConnection Instance = new CSingletonSPSQLConnection();
    }

    public class CSPSQLConnection : ISPSQLConnection
    {
        String m_sSQLServerInstance;
        String m_sConnectionString;
        String m_sError;
        SqlConnection m_SqlConnection;
        SqlTransaction m_transaction;

        /// <summary>
        /// Requires a non-null m_SqlConnection, so Connect must have run first. A closed or broken
        /// connection is replaced with a new one built from the stored connection string. Other
        /// states, such as Connecting or Executing, leave it as is.
        /// </summary>
        protected void CheckConnection()
        {
            // if we are not connected, create a new connection
            if (m_SqlConnection.State == ConnectionState.Closed || m_SqlConnection.State == ConnectionState.Broken)
            {
                m_SqlConnection.Dispose();
                m_SqlConnection = new SqlConnection(m_sConnectionString);
                m_SqlConnection.Open();
            }
        }

        public String getErrorString()
        {
            return m_sError;
        }

        public Boolean Connect(String instanceName, out String errorMessage)
        {
            m_sError = "";
            errorMessage = "";
            String sStringToCompare = "SERVER=" + instanceName + ";Integrated Security=SSPI;";
            try
            {
                // If the instance is the same and the connection is open, it returns at once. If
                // the instance is the same but not open, control falls through and opens a new
                // connection from the string already stored. If the instance differs, the stored
                // instance and string are replaced first.
                if (m_SqlConnection != null && m_SqlConnection.ConnectionString.CompareTo(sStringToCompare) == 0)
                {
                    if (m_SqlConnection.State == ConnectionState.Open)
                        return true;
                }
                else
                {
                    m_sSQLServerInstance = instanceName;
                    m_sConnectionString = "SERVER=" + m_sSQLServerInstance + ";Integrated Security=SSPI;";
                }
                m_SqlConnection = new SqlConnection(m_sConnectionString);
                m_SqlConnection.Open();
            }
            catch (Exception e)
            {
                // The outer and inner exception messages are joined by a newline. The out
                // parameter gets the same text that getErrorString returns.
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                errorMessage = m_sError;
                return false;
            }
            return true;            
        }

        public Boolean runQueryWithResults(String sQuery, out DataSet oDataSet)
        {
            // The out DataSet is assigned before the try, so callers never receive an unassigned
            // value, even when the call fails.
            oDataSet = new DataSet();
            try
            {
                CheckConnection();

                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = sQuery;
                cmd.Connection = m_SqlConnection;
                // This is null until BeginTransaction succeeds. Once a transaction exists, every
                // command carries it, because SqlClient rejects commands that lack the pending
                // local transaction of their connection.
                cmd.Transaction = m_transaction;

                SqlDataAdapter oDataAdapter = new SqlDataAdapter(cmd);
                oDataAdapter.Fill(oDataSet);
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }

        public Boolean runQueryWithoutResults(String sQuery)
        {
            return true;
        }

        public Boolean runCommand(SqlCommand cmd, ref DataSet oDataSet)
        {
            // Clears any earlier error, so after a true result getErrorString returns an empty
            // string.
            m_sError = "";
            // The caller's DataSet is replaced, not filled, so data it already held is not kept.
            oDataSet = new DataSet();
            try
            {
                CheckConnection();

                // Overwrites any Connection and Transaction the caller set on cmd.
                cmd.Connection = m_SqlConnection;
                cmd.Transaction = m_transaction;

                SqlDataAdapter oDataAdapter = new SqlDataAdapter(cmd);
                oDataAdapter.Fill(oDataSet);
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return false;
            }            
            return true;            
        }

        public Boolean runCommand(SqlCommand cmd)
        {
            return true;
        }

        public Boolean releaseSqlConnection()
        {
            try
            {
                // Closing leaves the object reusable, because the next query sees the Closed state
                // and CheckConnection opens a fresh connection.
                m_SqlConnection.Close();
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return false;
            }
            
            return true;
        }

        public SqlTransaction BeginTransaction(String transactionName)
        {
            try
            { 
                // The transaction stays in m_transaction, so later run calls enlist in it. On
                // failure it returns null and sets m_sError.
                m_transaction = m_SqlConnection.BeginTransaction(transactionName);
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return null;
            }
            return m_transaction;
        }

        public Boolean CommitTransaction()
        {
            try
            {
                // Requires an earlier successful BeginTransaction. A failed commit returns false
                // and sets m_sError.
                m_transaction.Commit();
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }

        public Boolean RollBackTransaction()
        {
            try
            {
                // Like CommitTransaction, this depends on m_transaction from BeginTransaction and
                // reports failure through m_sError.
                m_transaction.Rollback();
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError += "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }
    }
}
