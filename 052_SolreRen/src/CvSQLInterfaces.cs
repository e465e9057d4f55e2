/*
 * Declares the COM contracts native code uses to drive SQL Server work in .NET. One broad
 * interface connects, runs queries and looks up database ids, versions, status and names, and a
 * smaller one also runs prepared SqlCommand objects. Most members return a bool and hand their
 * results back through out parameters, so callers test the flag before reading them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace CvSQLInterfaces
{
    /// <summary>
    /// The COM interface through which the native SQL agent calls CvSmoServer: its public
    /// instance methods.
    /// </summary>
    public interface ICvSmoServer
    {
        /// <summary>
        /// Member order fixes the COM dispatch slots that early-bound native callers use, so
        /// reordering or inserting members shifts every slot after that point.
        /// </summary>
        string getErrorString();
        void SetSMOVersion(short version);
        short GetSMOVersion();
        int GetConnectionTimeOut();
        bool Connect(string sInstanceName, out string errorMessage);
        /// <summary>
        /// COM has no overloading, so the type library exporter gives this second Connect a
        /// decorated name (Connect_2); the second getDatabaseId is handled the same way.
        /// </summary>
        bool Connect(string sInstanceName, string sUserName, string sPasswd, out string errorMessage);
        bool releaseSqlConnection();
        bool getDatabaseId(string databaseName, out ulong dbId);
        bool verifyUser(string sDomainUserName, string sPwd, string sInstance);
        bool getDatabaseId(string sInstance, string databaseName, out ulong databaseId);
        bool getInstanceVersion(string sInstance, out string sVersion, out string productLevel, out string edition);
        ulong getInstanceMajorVersion(string sInstance);
        bool getDatabaseStatus(string sInstance, string sDatabaseName, out int status, out string stateName);
        bool isDatabaseExists(string databaseName);
        bool isFileOrFileGroupAdded(string sDatabaseName, ulong nlLastDatabaseBackupTime);
        bool isFullTextCatalogAdded(string databaseName, ulong nlLastDatabaseBackupTime);
        bool isFileorFileGroupsExists(string databaseName, string groupName, string fileName);
        bool runQueryWithResults(string sQuery, out DataSet oDataSet);
        bool runQueryWithoutResults(string sQuery);
        bool getInfoMessages(out string sInfoMessage);
        bool getNameFromId(out string sDBName, ulong ulDBId, int nType, string sInstance, string sUseDBName);
        /// <summary>
        /// MarshalAs U8 passes the key across COM as an unsigned 64-bit integer.
        /// </summary>
        bool setPooledConnectionKey([MarshalAs(UnmanagedType.U8)] UInt64 uPoolkey);
        bool setSQLQueryTimeoutKey([MarshalAs(UnmanagedType.U8)] UInt64 nSQLQueryTimeout);
    }

    /// <summary>
    /// The COM interface of CvSPV3SmoServer, the plain SqlClient variant: its public instance
    /// methods.
    /// </summary>
    public interface ICvSPV3SmoServer
    {
        string getErrorString();
        bool Connect(string instanceName, out string errorMessage);
        bool runQueryWithResults(string sQuery, out DataSet oDataSet);
        bool runQueryWithoutResults(string sQuery);
        /// <summary>
        /// The two runCommand overloads are also exported under decorated names, since COM cannot
        /// tell them apart by parameters.
        /// </summary>
        bool runCommand(SqlCommand cmd, out DataSet oDataSet);
        bool runCommand(SqlCommand cmd);
        bool releaseSqlConnection();
    }
}
