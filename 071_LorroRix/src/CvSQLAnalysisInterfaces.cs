/*
 * Declares the logon type passed to LogonUser and the method set of the analysis server helper;
 * most methods report success as a bool and return their data as XML strings through out
 * parameters, with a separate getErrorString that returns a string.
 */
using System;

namespace CvSQLAnalysisInterfaces
{
    /// <summary>
    /// Logon types for LogonUser.
    /// </summary>
    public enum eLogonType
    {
        /// <summary>
        /// 2 is the Windows value for an interactive logon in LogonUser.
        /// </summary>
        LOGON32_LOGON_INTERACTIVE = 2
    }

    /// <summary>
    /// The COM interface through which the native SQL agent calls CvSQLAMOServer: its public
    /// instance methods.
    /// </summary>
    public interface ICvSQLAMOServer
    {
        bool getInstances(out string sXmlInstanceInfo);
        short GetAMOVersion();
        void SetAMOVersion(short version);
        string getErrorString();
        bool getDatabases(string sInstance, out string sXmlDatabaseInfo);
        /// <summary>
        /// Differs from the overload above by a where clause and an out value named as an
        /// auto-discover request; both take the instance name first, so a caller picks one by
        /// argument count.
        /// </summary>
        bool getDatabases(string sInstance, out string sXmlSQLAutoDiscoverReq, string sWhereClause);
        bool Connect(string sInstanceName, out string errorMessage);
        /// <summary>
        /// Takes the user name and password as plain strings; the overload above has no
        /// credentials.
        /// </summary>
        bool Connect(string sInstanceName, string sUserName, string sPasswd, out string errorMessage);
        /// <summary>
        /// databaseId is an unsigned 64-bit value, so copying it into a signed long needs a range
        /// check.
        /// </summary>
        bool getDatabaseId(string sInstance, string databaseName, out UInt64 databaseId);
        bool updateBackupSetInfo(string sServerName, string sDatabaseName, int backupType, out string sXmlRemotePartitionsInfo, out string sXmlAnalysisBackupSetInfo, out string sXmlAnalysisBackupFilesInfo);
        bool doBackup(string databaseName, string sInstanceName, out string sXmlAnalysisRemotePartitionInfo, out string sBackupFile);
        bool doRestore(string sInstanceName, string sDatabaseName, string sRestoreFolderInfoString);
        bool getRemotePartitionInfo(string databaseName, string sInstanceName, out string sXmlAnalysisRemotePartitionInfo);
        bool releaseServerConnection();
        bool isDatabaseExists(string sServerName, string databaseName);
        bool verifyUser(string sDomainUserName, string sPwd, string sInstance);
        /// <summary>
        /// The option setters take their switches as int, not bool, and each returns a bool.
        /// </summary>
        bool setbkpOptionAllowOverWrite(int nAllowOverWrite);
        bool setbkpOptionAllowCompression(int nAllowCompression);
        bool setbkpOptionAllowBackupFileEncryption(int nEncryptBackupFile);
        bool setbkpOptionFileEncryptPassword(string sFileEncryptPassword);
        bool setbackupLocation(string sBackupLocation);
        bool setRemoteBackupLocation(string sRemoteBackupLocation);
        bool setJobID(int jobID);
        bool setbackupRemotePartitions(int nbkpRemotePartitions);
        bool setrestoreLocation(string sRestoreLocation);
        bool setrstOptionAllowFileOverWrite(int nAllowOverWrite);
        bool setrstOptionEncryptPassword(string sEncryptPassword);
        bool setrstOptionRestoreSecurity(int restoreSecurity);
    }
}
