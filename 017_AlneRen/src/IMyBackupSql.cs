/*
 * Declares the calls the native agent makes into the managed SQL helper: instance discovery,
 * connecting, running queries, and lookups of backup, restore, status, recovery-model and version
 * data for each instance and database. Most calls report success as a bool and return their
 * details through out parameters, so an implementation must assign every out value on every return
 * path.
 */
using System;

namespace AlneRen
{
    /// <summary>
    /// The COM interface through which the native SQL agent calls MyBackupSql: its public
    /// instance methods.
    /// </summary>
    public interface IMyBackupSql
    {
        bool discoverSQLInstances(string serverName, out string errorString);
        int Connect(string sInstanceName, string sUserName, string sPasswd);
        bool Disconnect(out string sErrorString);
        int RunSqlQuery(string sQuery);
        bool getLastDatabaseRestoreTime(string sInstance, string sDatabaseName, String msdbName, out int unixTime, out string strDisplayTime);
        bool getBackupStartAndEndTime(string sInstance, string sDatabaseName, ulong backupsetId, String msdbName, out int unixTime, out string strDisplayTime);
        /// <summary>
        /// backupsetId comes out as an int, but the other calls take it as a ulong. C# has no
        /// implicit conversion between the two, so a caller must cast, and a negative int wraps to
        /// a large ulong.
        /// </summary>
        bool getLastBackupsetid(string sInstance, string sDatabaseName, string msdbName, out int backupsetId, out ulong unixTime);
        bool getDatabaseRestoreTimeForBackupset(string sInstance, string sDatabaseName, ulong backupsetId, String msdbName, out int unixTime, out string strDisplayTime);
        bool truncateDatabaseLog(string sInstance, string sDatabaseName, out string strErrorString);
        bool getDatabaseStatus(string sInstance, string sDatabaseName, out int status, out string stateName);
        bool getRecoveryModel(string sInstance, string sDatabaseName, out String srecoveryModel, out String errorString);
        bool getDatabases(string sInstance, out String errorString);
        bool getServerVersion(string sInstance, out string sMajorVersion, out string sMinorVersion, out string sBuildNumber, out string errorString);
        bool isFileOrFileGroupAdded(string sInstanceName, string sDatabaseName);
        bool isFullTextCatalogAdded(string sInstanceName, string databaseName);
        bool getErrorString(out string sErrorString);
    }
}
