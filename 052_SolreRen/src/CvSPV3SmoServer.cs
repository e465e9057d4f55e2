/*
 * Runs SQL queries and commands against one SQL Server instance over a single ADO.NET
 * SqlConnection that uses Windows integrated security. Connect builds the connection string and
 * opens the connection, and it must be called first because the other methods use m_SqlConnection.
 * Before each query, CheckConnection reopens a closed or broken connection, and a SqlDataAdapter
 * then fills the caller's DataSet. Failures return false and leave the exception text, plus any
 * inner exception text, in m_sError, which getErrorString returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Security.Permissions;

namespace SolreRen
{
    public class CvSPV3SmoServer : CvSQLInterfaces.ICvSPV3SmoServer
    {
        private string m_sSQLServerInstance;
        private string m_sConnectionString;
        private string m_sError;
        private SqlConnection m_SqlConnection;

        /// <summary>
        /// Replaces the connection when it is Closed or Broken, using the stored connection string,
        /// so queries still work after releaseSqlConnection or a dropped link. Any other state,
        /// such as Open, is left as is.
        /// </summary>
        protected void CheckConnection()
        {
            if (m_SqlConnection.State == ConnectionState.Broken ||
                m_SqlConnection.State == ConnectionState.Closed)
            {
                m_SqlConnection.Dispose();
                m_SqlConnection = new SqlConnection(m_sConnectionString);
                m_SqlConnection.Open();
            }
        }

        public string getErrorString()
        {
            return m_sError;
        }

        public bool Connect(string instanceName, out string errorMessage)
        {
            m_sError = "";
            errorMessage = "";
            m_sSQLServerInstance = instanceName;
            // For an instance "HOST\INST" this yields "SERVER=HOST\INST;Integrated
            // Security=SSPI;", so the login is the Windows identity of the calling thread.
            m_sConnectionString = "SERVER=" + m_sSQLServerInstance + ";Integrated Security=SSPI;";
            try
            {
                m_SqlConnection = new SqlConnection(m_sConnectionString);
                m_SqlConnection.Open();
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError = m_sError + "\n" + e.InnerException.Message;
                errorMessage = m_sError;
                return false;
            }
            return true;
        }

        /// <summary>
        /// On failure oDataSet is an empty DataSet rather than null.
        /// </summary>
        public bool runQueryWithResults(string sQuery, out DataSet oDataSet)
        {
            oDataSet = new DataSet();
            try
            {
                CheckConnection();
                SqlDataAdapter da = new SqlDataAdapter(sQuery, m_SqlConnection);
                da.Fill(oDataSet);
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError = m_sError + "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }
        public bool runQueryWithoutResults(string sQuery)
        {
            return true;
        }
        public bool runCommand(SqlCommand cmd, out DataSet oDataSet)
        {
            m_sError = "";
            oDataSet = new DataSet();
            try
            {
                CheckConnection();
                // Binds the caller's command to the shared connection, replacing any connection it
                // already had, so the adapter runs it on this instance.
                cmd.Connection = m_SqlConnection;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);

                adapter.Fill(oDataSet);
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError = m_sError + "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }
        public bool runCommand(SqlCommand cmd)
        {
            return true;
        }
        /// <summary>
        /// Only closes the connection and does not dispose it. A later query reopens it through
        /// CheckConnection, because its state is then Closed.
        /// </summary>
        public bool releaseSqlConnection()
        {
            try
            {
                m_SqlConnection.Close();
            }
            catch (Exception e)
            {
                m_sError = e.Message;
                if (e.InnerException != null)
                    m_sError = m_sError + "\n" + e.InnerException.Message;
                return false;
            }
            return true;
        }
    }
}
